using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

namespace Analytics
{
	/// <summary>
	/// Analytics API calls.
	/// </summary>
	public static class AnalyticsAPI
	{
		/// <summary>
		/// The object lock.
		/// </summary>
		private static object syncObject = new object();

		/// <summary>
		/// The pool of reusable events.
		/// </summary>
		private static Queue<AnalyticsEventData> eventPool = new Queue<AnalyticsEventData>();

		/// <summary>
		/// If if it a debug build.
		/// </summary>
		private static bool IsDebugBuild
		{
			get
			{
				return Debug.isDebugBuild;
			}
		}

		/// <summary>
		/// Sends a transaction event.
		/// </summary>
		/// <returns><c>true</c>, if the transaction was sent, <c>false</c> otherwise.</returns>
		/// <param name='productId'>Product identifier.</param>
		/// <param name='amount'>Amount.</param>
		/// <param name='currency'>Currency.</param>
		public static bool Transaction(string productId, decimal amount, string currency)
		{
			return Transaction(productId, amount, currency, null, null);
		}

		/// <summary>
		/// Sends a transaction event with a recepit and a signature.
		/// </summary>
		/// <returns><c>true</c>, if the transaction was sent, <c>false</c> otherwise.</returns>
		/// <param name='productId'>Product identifier.</param>
		/// <param name='amount'>Amount.</param>
		/// <param name='currency'>Currency.</param>
		/// <param name='receiptPurchaseData'>Receipt purchase data.</param>
		/// <param name='signature'>Signature.</param>
		public static bool Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
		{
			// Sending and pooling share one lock, so calls from several threads reach Analytics
			// one at a time.
			lock (syncObject)
			{
				AnalyticsResult transactionResult = UnityEngine.Analytics.Analytics.Transaction(productId, amount, currency, receiptPurchaseData, signature);
				// Results are logged only in debug builds; release builds return the bool and
				// nothing more.
				if (IsDebugBuild)
				{
					PrintResult(transactionResult, "Ignored transaction.");
				}
				// Any result other than Ok counts as failure, including disabled analytics and
				// unsupported platforms.
				return transactionResult == AnalyticsResult.Ok;
			}
		}

		/// <summary>
		/// Sends a custom event.
		/// </summary>
		/// <returns><c>true</c>, if the custom event has sent, <c>false</c> otherwise.</returns>
		/// <param name='eventName'>Event name.</param>
		/// <param name='eventData'>Event data.</param>
		public static bool SendEvent(string eventName, AnalyticsEventData eventData)
		{
			// A null event is rejected before the lock, so it is never sent or pooled.
			if (eventData == null)
			{
				return false;
			}
			lock (syncObject)
			{
				// The event's own dictionary is passed, not a copy, so its contents must stay
				// unchanged until this call returns.
				AnalyticsResult setEventResult = UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData.InternalData);
				if (IsDebugBuild)
				{
					PrintResult(setEventResult, "Ignored event: " + eventName);
				}
				// The event goes back to the pool whether or not it was sent, so a caller must not
				// keep or reuse it afterwards.
				lock (eventPool)
				{
					eventPool.Enqueue(eventData);
				}
				return setEventResult == AnalyticsResult.Ok;
			}
		}

		/// <summary>
		/// Gets a pooled event.
		/// </summary>
		/// <returns>The event.</returns>
		public static AnalyticsEventData GetEvent()
		{
			lock (eventPool)
			{
				if (eventPool.Count > 0)
				{
					// A pooled event is cleared when taken out, not when returned, so it may keep
					// old keys while it waits in the pool.
					AnalyticsEventData eventData = eventPool.Dequeue();
					eventData.Clear();
					return eventData;
				}
				return new AnalyticsEventData();
			}
		}

		/// <summary>
		/// Sets the user age.
		/// </summary>
		/// <param name="age">Age.</param>
		public static void SetUserAge(int age)
		{
			DateTime utcNow = DateTime.UtcNow;
			// Only the calendar year is used, so age 7 in 2030 gives 2023 whatever the birthday; a
			// negative age gives a future year and the check below throws.
			int birthYear = utcNow.Year - age;
			SetUserBirthYear(birthYear);
		}

		/// <summary>
		/// Sets the user birth year.
		/// </summary>
		/// <param name="birthYear">Birth year.</param>
		public static void SetUserBirthYear(int birthYear)
		{
			// Years after the current UTC year or before 1900 throw instead of being sent.
			if (birthYear > DateTime.UtcNow.Year)
			{
				throw new ArgumentOutOfRangeException("birthYear");
			}
			if (birthYear < 1900)
			{
				throw new ArgumentOutOfRangeException("birthYear");
			}
			UnityEngine.Analytics.Analytics.SetUserBirthYear(birthYear);
		}

		/// <summary>
		/// Sets the user gender.
		/// </summary>
		/// <param name="gender">Gender.</param>
		public static void SetUserGender(UserGenders gender)
		{
			// Unknown is the default, so values not listed below also map to Unknown.
			Gender ugender = Gender.Unknown;
			switch (gender)
			{
				case UserGenders.Male:
					ugender = Gender.Male;
					break;
				case UserGenders.Female:
					ugender = Gender.Female;
					break;
				case UserGenders.Other:
					ugender = Gender.Unknown;
					break;
			}
			UnityEngine.Analytics.Analytics.SetUserGender(ugender);
		}

		/// <summary>
		/// Prints the result.
		/// </summary>
		/// <param name="result">Result.</param>
		/// <param name="extraText">Extra text.</param>
		private static void PrintResult(AnalyticsResult result, string extraText)
		{
			// Checked again so the method logs nothing even if it is called from somewhere other
			// than the debug-only paths.
			if (IsDebugBuild)
			{
				switch (result)
				{
					case AnalyticsResult.AnalyticsDisabled:
						Debug.Log("[ANALYTICS] Analytics has is disabled. " + extraText);
						break;
					case AnalyticsResult.NotInitialized:
						Debug.Log("[ANALYTICS] Analytics has not yet been initialized. " + extraText);
						break;
					case AnalyticsResult.InvalidData:
						Debug.Log("[ANALYTICS] Invalid data was passed. " + extraText);
						break;
					case AnalyticsResult.SizeLimitReached:
						Debug.Log("[ANALYTICS] The data exceeded the size limit. " + extraText);
						break;
					case AnalyticsResult.TooManyItems:
						Debug.Log("[ANALYTICS] A field was longer than permitted. " + extraText);
						break;
					case AnalyticsResult.TooManyRequests:
						Debug.Log("[ANALYTICS] There are too many requests for Analytics right now. " + extraText);
						break;
					case AnalyticsResult.UnsupportedPlatform:
						Debug.Log("[ANALYTICS] The current platform is unsupported. " + extraText);
						break;
				}
			}
		}
	}
}
