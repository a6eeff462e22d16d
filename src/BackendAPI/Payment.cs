namespace BackendAPI
{
    using Utils;
    using System;
    using System.Collections.Generic;
    using BackendAPI.Helpers;
    using BradaRix;

    /// <summary>
    /// Payment related APIs.
    /// </summary>
    public static class Payment
    {
        /// <summary>
        /// The payment API priority.
        /// </summary>
        private const int PaymentPriority = 70;

        /// <summary>
        /// Gets the API endpoint.
        /// </summary>
        /// <value>
        /// The API endpoint.
        /// </value>
        private static string APIEndpoint
        {
            // Payments go to the accounts endpoint, which promo codes share.
            get { return Configuration.APIEndpoints.AccountsEndpoint; }
        }

        /// <summary>
        /// Start to purchase a subscription.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="osType">Operating system type.</param>
        /// <param name="paymentService">The payment service.</param>
        /// <param name="subscriptionType">Type of the subscription.</param>
        /// <param name="subscriptionPeriod">The subscription period. 0 if no subscriptions.</param>
        /// <param name="doneAction">The done action.</param>
        /// <param name="userData">The user data.</param>
        /// <returns></returns>
        [Request(RequiresAccountAuth = true)]
        public static APIRequest<PaymentInfo> StartPayment(Session session, OsType osType, PaymentServiceType paymentService, SubscriptionType subscriptionType, int subscriptionPeriod, APIRequest.RequestDoneDelegate<PaymentInfo> doneAction = null, object userData = null)
        {
            // This passes courseMid 0. A subscriptionPeriod of 0 then fails the both-zero check
            // and throws.
            return StartPayment(session, osType, paymentService, subscriptionType, subscriptionPeriod, 0, doneAction, userData);
        }

        /// <summary>
        /// Start to purchase a subscription or a course.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="osType">Type of the operating system.</param>
        /// <param name="paymentService">The payment service.</param>
        /// <param name="subscriptionType">Type of the subscription.</param>
        /// <param name="subscriptionPeriod">The subscription period. 0 if no subscriptions.</param>
        /// <param name="courseMid">The course mid. 0 if no courses.</param>
        /// <param name="doneAction">The done action.</param>
        /// <param name="userData">The user data.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">session</exception>
        /// <exception cref="ArgumentException">
        /// The payment service type is not defined
        /// or
        /// The subscription type is not defined.
        /// </exception>
        [Request(RequiresAccountAuth = true)]
        public static APIRequest<PaymentInfo> StartPayment(Session session, OsType osType, PaymentServiceType paymentService, SubscriptionType subscriptionType, int subscriptionPeriod, int courseMid, APIRequest.RequestDoneDelegate<PaymentInfo> doneAction = null, object userData = null)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }
            // Enum.IsDefined rejects any integer cast to the enum that matches no declared member.
            // Combined flag values are rejected too.
            if (!Enum.IsDefined(typeof(OsType), osType))
            {
                throw new ArgumentException("The operating system type is not defined.", "osType");
            }
            if (!Enum.IsDefined(typeof(PaymentServiceType), paymentService))
            {
                throw new ArgumentException("The payment service type is not defined.", "paymentService");
            }
            if (!Enum.IsDefined(typeof(SubscriptionType), subscriptionType))
            {
                throw new ArgumentException("The subscription type is not defined.", "subscriptionType");
            }
            // Only both being zero is rejected. Negative values and both being non-zero pass. For
            // example, period 0 with courseMid 5 is accepted, while 0 and 0 throws and names
            // subscriptionPeriod.
            if (subscriptionPeriod == 0 && courseMid == 0)
            {
                throw new ArgumentException("The one of subscription period and course mid must be bigger than zero.", "subscriptionPeriod");
            }

            var result = new APIRequest<PaymentInfo>(session, doneAction, userData);
            if (!RequestHelper.CheckAccountSession(result))
            {
                return result;
            }
            result.Priority = PaymentPriority;

            // The enum values go into the body as JsonObject serializes them.
            var body = new JsonObject {
                            { "msg", MsgType.PAYMENT_START_REQ },
                            { "osType", osType },
                            { "paymentService", paymentService },
                            { "subscriptionType", subscriptionType },
                            { "subscriptionPeriod", subscriptionPeriod },
                            { "courseMid", courseMid }
                        };

            // The reply is read as a plain JsonObject, and only "paymentId" is taken from it.
            result.MakePostRequest<JsonObject>(APIEndpoint, "payment/start", body, null, (req, internalReq, response) =>
            {
                long paymentId;
                if (response.TryGet("paymentId", out paymentId))
                {
                    var payment = new PaymentInfo(paymentId);
                    result.SetResponse(payment);
                }
                else
                {
                    // A reply without paymentId marks the result invalid rather than throwing. The
                    // handler returns true on both paths.
                    result.SetInvalidResponse();
                }
               
                return true;
            });

            return result;
        }

        /// <summary>
        /// Finish the payment.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="paymentId">The payment ID.</param>
        /// <param name="receiptId">The platform specific validation receipt ID.</param>
        /// <param name="receipt">Base64 encoded validation receipt.</param>
        /// <param name="doneAction">The done action.</param>
        /// <param name="userData">The user data.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">
        /// session
        /// or
        /// receiptId
        /// or
        /// receipt
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">paymentId</exception>
        /// <exception cref="ArgumentException">
        /// The receipt ID cannot be empty. - receiptId
        /// or
        /// The receipt cannot be empty. - receipt
        /// </exception>
        [Request(RequiresAccountAuth = true)]
        public static APIRequest<PaymentResult> FinishPayment(Session session, long paymentId, string receiptId, string receipt, APIRequest.RequestDoneDelegate<PaymentResult> doneAction = null, object userData = null)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }
            // Zero is accepted; only a negative ID is out of range.
            if (paymentId < 0)
            {
                throw new ArgumentOutOfRangeException("paymentId");
            }
            if (receiptId == null)
            {
                throw new ArgumentNullException("receiptId");
            }
            if (receiptId.Length == 0)
            {
                throw new ArgumentException("The receipt ID cannot be empty.", "receiptId");
            }
            // Receipt ID and receipt must both be non-empty. Their content is not checked here.
            if (receipt == null)
            {
                throw new ArgumentNullException("receipt");
            }
            if (receipt.Length == 0)
            {
                throw new ArgumentException("The receipt cannot be empty.", "receipt");
            }

            var result = new APIRequest<PaymentResult>(session, doneAction, userData);
            if (!RequestHelper.CheckAccountSession(result))
            {
                return result;
            }
            result.Priority = PaymentPriority;

            var body = new JsonObject {
                            { "msg", MsgType.PAYMENT_FINISH_REQ },
                            { "paymentId", paymentId },
                            { "receiptId", receiptId },
                            { "receipt", receipt }
                        };

            result.MakePostRequest<PaymentResult>(APIEndpoint, "payment/finish", body, null, (req, internalReq, response) =>
            {
                result.SetResponse(response);
                return true;
            });
            
            return result;
        }

        /// <summary>
        /// List finished purchases.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="doneAction">The done action.</param>
        /// <param name="userData">The user data.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">session</exception>
        [Request(RequiresAccountAuth = true)]
        public static APIRequest<PaymentResult> ListPayment(Session session, APIRequest.RequestDoneDelegate<PaymentResult> doneAction = null, object userData = null)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            var result = new APIRequest<PaymentResult>(session, doneAction, userData);
            if (!RequestHelper.CheckAccountSession(result))
            {
                return result;
            }
            result.Priority = PaymentPriority;

            // No query parameters are sent. The reply is mapped onto a single PaymentResult.
            result.MakeGetRequest<PaymentResult>(APIEndpoint, "payment/list", null, (req, internalReq, response) =>
            {
                result.SetResponse(response);
                return true;
            });

            return result;
        }

        /// <summary>
        /// Information of pending payment.
        /// </summary>
        [Serializable]
        public struct PaymentInfo
        {
            /// <summary>
            /// Set only from "paymentId" in StartPayment's handler, so a default PaymentInfo
            /// reports ID 0.
            /// </summary>
            private long id;

            /// <summary>
            /// Gets the ID of the payment.
            /// </summary>
            /// <value>
            /// The ID.
            /// </value>
            public long ID { get { return id; } }

            internal PaymentInfo(long id)
            {
                this.id = id;
            }
        }

        /// <summary>
        /// Results the of a finished payment.
        /// </summary>
        [Serializable]
        public struct PaymentResult
        {
            private SubscriptionType subscriptionType;
            private int subscriptionPeriodType;
            private DateTime standardSubscriptionExpiryDate;
            private DateTime vipSubscriptionExpiryDate;
            private int courseMid;
            /// <summary>
            /// In a default PaymentResult this is null, and both expiry dates are
            /// DateTime.MinValue.
            /// </summary>
            private Dictionary<string, DateTime> purchasedCourses;

            /// <summary>
            /// Gets the type of the subscription.
            /// </summary>
            /// <value>
            /// The type of the subscription.
            /// </value>
            public SubscriptionType SubscriptionType { get { return subscriptionType; } }

            /// <summary>
            /// Gets the type of the subscription period.
            /// </summary>
            /// <value>
            /// The type of the subscription period.
            /// </value>
            public int SubscriptionPeriodType { get { return subscriptionPeriodType; } }

            /// <summary>
            /// Gets the standard subscription expiry date.
            /// </summary>
            /// <value>
            /// The standard subscription expiry date.
            /// </value>
            public DateTime StandardSubscriptionExpiryDate { get { return standardSubscriptionExpiryDate; } }

            /// <summary>
            /// Gets the vip subscription expiry date.
            /// </summary>
            /// <value>
            /// The vip subscription expiry date.
            /// </value>
            public DateTime VipSubscriptionExpiryDate { get { return vipSubscriptionExpiryDate; } }

            /// <summary>
            /// Gets the purchased course's MID. 0 if no course was purchased.
            /// </summary>
            /// <value>
            /// The course mid.
            /// </value>
            public int CourseMid { get { return courseMid; } }

            /// <summary>
            /// Gets the list of all purchased courses. Key is the mission ID, and value is expiry date.
            /// </summary>
            /// <value>
            /// The purchased courses.
            /// </value>
            public Dictionary<string, DateTime> PurchasedCourses { get { return purchasedCourses; } }

            internal PaymentResult(SubscriptionType subscriptionType, int subscriptionPeriodType, DateTime standardExpiryDate, DateTime vipExpiryDate, int courseMid, Dictionary<string, DateTime> purchasedCourses)
            {
                this.subscriptionType = subscriptionType;
                this.subscriptionPeriodType = subscriptionPeriodType;
                this.standardSubscriptionExpiryDate = standardExpiryDate;
                this.vipSubscriptionExpiryDate = vipExpiryDate;
                this.courseMid = courseMid;
                this.purchasedCourses = purchasedCourses;
            }
        }

    }
}
