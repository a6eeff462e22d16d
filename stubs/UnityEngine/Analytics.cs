// Stand-in for Unity Analytics (UnityEngine.Analytics): the remote analytics service is not
// reached; every call answers Ok, and events and transactions are kept in the lists below, so a
// test can read what the game sent. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        NotInitialized,
        AnalyticsDisabled,
        TooManyItems,
        SizeLimitReached,
        TooManyRequests,
        InvalidData,
        UnsupportedPlatform
    }

    public enum Gender
    {
        Male,
        Female,
        Unknown
    }

    public static partial class Analytics
    {
        /// <summary>A custom event as the service received it (the parameters are copied).</summary>
        public sealed class SentEvent
        {
            public string Name;
            public Dictionary<string, object> Parameters;
        }

        /// <summary>A transaction as the service received it.</summary>
        public sealed class SentTransaction
        {
            public string ProductId;
            public decimal Amount;
            public string Currency;
            public string ReceiptPurchaseData;
            public string Signature;
        }

        /// <summary>Every custom event sent, oldest first.</summary>
        public static readonly List<SentEvent> Events = new List<SentEvent>();

        /// <summary>Every transaction sent, oldest first.</summary>
        public static readonly List<SentTransaction> Transactions = new List<SentTransaction>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Events.Add(new SentEvent { Name = customEventName, Parameters = eventData == null ? null : new Dictionary<string, object>(eventData) });
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
        {
            Transactions.Add(new SentTransaction { ProductId = productId, Amount = amount, Currency = currency, ReceiptPurchaseData = receiptPurchaseData, Signature = signature });
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult SetUserBirthYear(int birthYear) { return AnalyticsResult.Ok; }

        public static AnalyticsResult SetUserGender(Gender gender) { return AnalyticsResult.Ok; }

        /// <summary>Host call: forgets everything sent so far.</summary>
        public static void ClearSent()
        {
            Events.Clear();
            Transactions.Clear();
        }
    }
}
