namespace BackendAPI
{
    using Utils;
    using BackendAPI.Helpers;
    using BradaRix; 

    /// <summary>
    /// PromoCode API.
    /// </summary>
    public static class PromoCode
    {
        /// <summary>
        /// The PromoCode API priority.
        /// </summary>
        const int PromoCodePriority = 60;

        /// <summary>
        /// The promo code length.
        /// </summary>
        const int PromoCodeLength = 9;

        /// <summary>
        /// Gets the API endpoint.
        /// </summary>
        /// <value>
        /// The API endpoint.
        /// </value>
        static string APIEndpoint
        {
            // Promo codes use the accounts endpoint, the same as payment.
            get { return Configuration.APIEndpoints.AccountsEndpoint; }
        }


        /// <summary>
        /// 프로모션 코드를 활성화한다
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="promoCode">The promo code.</param>
        /// <param name="doneAction">The done action.</param>
        /// <param name="userData">The user data.</param>
        /// <returns></returns>
        [Request(RequiresAccountAuth = true)]
        public static APIRequest<PromoCodeActivationResult> ActivatePromoCode(Session session, string promoCode,
                                                                                  APIRequest.RequestDoneDelegate<PromoCodeActivationResult> doneAction = null,
                                                                                  object userData = null)
        {
            if (session == null)
            {
                throw new System.ArgumentNullException("session");
            }

            // A null code throws. A code of the wrong length does not throw; it is reported on the
            // returned request instead.
            if (promoCode == null)
            {
                throw new System.ArgumentNullException("promoCode");
            }

            var result = new APIRequest<PromoCodeActivationResult>(session, doneAction, userData);

            // The session check comes before the format check, so a bad session is what the caller
            // sees even if the code is malformed.
            if (!RequestHelper.CheckAccountSession(result))
            {
                return result;
            }

            // The code must be exactly 9 characters; its content is not checked here. On a
            // mismatch the request gets the "INVALID_PROMOCODE_FORMAT" error, and no HTTP call is
            // made.
            if (promoCode.Length != PromoCodeLength)
            {
                result.SetError("INVALID_PROMOCODE_FORMAT");
                return result;
            }

            result.Priority = PromoCodePriority;
              
            var body = new JsonObject {
                { "msg", MsgType.PROMOCODES_ACTIVATE_REQ },
                { "promoCode", promoCode }
            };

            // The reply is mapped straight onto PromoCodeActivationResult, and the handler always
            // returns true.
            result.MakePostRequest<PromoCodeActivationResult>(APIEndpoint, "promocodes/activate", body, null, (req, internalReq, response) =>
            {
                result.SetResponse(response);
                return true;
            });

            return result;

        }

        /// <summary>
        /// It holds the same fields as Payment.PaymentResult but is a separate type. A default
        /// instance has null purchased courses and DateTime.MinValue for both expiry dates.
        /// </summary>
        public struct PromoCodeActivationResult
        {
            private SubscriptionType subscriptionType;
            private int subscriptionPeriodType;
            private System.DateTime standardSubscriptionExpiryDate;
            private System.DateTime vipSubscriptionExpiryDate;
            private int courseMid;
            private System.Collections.Generic.Dictionary<string, System.DateTime> purchasedCourses;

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
            public System.DateTime StandardSubscriptionExpiryDate { get { return standardSubscriptionExpiryDate; } }

            /// <summary>
            /// Gets the vip subscription expiry date.
            /// </summary>
            /// <value>
            /// The vip subscription expiry date.
            /// </value>
            public System.DateTime VipSubscriptionExpiryDate { get { return vipSubscriptionExpiryDate; } }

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
            public System.Collections.Generic.Dictionary<string, System.DateTime> PurchasedCourses { get { return purchasedCourses; } }

            /// <summary>
            /// Only this constructor fills the fields, and the dictionary reference is stored as
            /// given.
            /// </summary>
            internal PromoCodeActivationResult(SubscriptionType subscriptionType, int subscriptionPeriodType, System.DateTime standardExpiryDate, System.DateTime vipExpiryDate, int courseMid, System.Collections.Generic.Dictionary<string, System.DateTime> purchasedCourses)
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
