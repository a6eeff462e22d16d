/*
 * Builds push-notification registration requests against the regional endpoint, all at a shared
 * priority of 80 and all requiring a signed-in session. Two methods send GET requests with query
 * parameters, and the other two POST JSON bodies to the same kakao/push/register and
 * kakao/push/deregister paths under different msg codes. Each method throws on a null session or
 * on null or empty string arguments. CheckAccountSession then decides whether the call is issued;
 * if it fails, the request is returned unsent. Only the register-and-update call parses a typed
 * result, KakaoPushRegisterResult.
 */
namespace BackendAPI
{
    using BradaRix;
    using BackendAPI.Helpers;
    using Utils;
    using System;

    /// <summary>
    /// Notification API.
    /// </summary>
    public static class KakaoPush
    {
        /// <summary>
        /// The notification API priority.
        /// </summary>
        const int KakaoPushPriority = 80;

        /// <summary>
        /// Gets the API endpoint.
        /// </summary>
        /// <value>
        /// The API endpoint.
        /// </value>
        static string APIEndpoint
        {
            // Regional endpoint, unlike the authentication endpoint used for Kakao login;
            // evaluated on each access.
            get { return Configuration.APIEndpoints.RegionalEndpoint; }
        }

        /// <summary>
        /// Try to register this device to Kakao Push notification service.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="doneAction">The done action.</param>
        /// <param name="userData">The user data.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">
        /// session
        /// </exception>
        /// <exception cref="ArgumentException">
        /// </exception>
        [Request(RequiresAccountAuth = true)]
        public static APIRequest KakaoPushRegister(Session session, APIRequest.RequestDoneDelegate doneAction = null, object userData = null)
        {
            // Only the session is checked, because this registration sends no device ID or token,
            // just the msg code as a query parameter.
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            var result = new APIRequest(session, doneAction, userData);
            // A false result returns the request as it is, before priority is set or the GET is
            // issued, so the caller gets the request back without an exception.
            if (!RequestHelper.CheckAccountSession(result))
            {
                return result;
            }
            result.Priority = KakaoPushPriority;

            var parameters = new QueryData();
            parameters.Add("msg", MsgType.KAKAO_PUSH_REGISTER_REQ);

            // No response callback is passed, so this method does not set a typed result.
            result.MakeGetRequest<Utils.JsonObject>(APIEndpoint, "kakao/push/register", parameters, null);

            return result;
        }

        /// <summary>
        /// Try to deregister this device from Kakao Pust notification servie.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="doneAction">The done action.</param>
        /// <param name="userData">The user data.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">
        /// session
        /// </exception>
        /// <exception cref="ArgumentException">
        /// </exception>
        [Request(RequiresAccountAuth = true)]
        public static APIRequest KakaoPushDeregister(Session session, string deviceID, string pushType, APIRequest.RequestDoneDelegate doneAction = null, object userData = null)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }
            // Device ID and push type are both required non-empty strings; they are sent as query
            // parameters alongside the msg code.
            if (deviceID == null)
            {
                throw new ArgumentNullException("deviceID");
            }
            if (deviceID.Length == 0)
            {
                throw new ArgumentException("The device ID cannot be empty.", "deviceID");
            }
            if (pushType == null)
            {
                throw new ArgumentNullException("pushType");
            }
            if (pushType.Length == 0)
            {
                throw new ArgumentException("The pushType cannot be empty.", "pushType");
            }

            var result = new APIRequest(session, doneAction, userData);
            if (!RequestHelper.CheckAccountSession(result))
            {
                return result;
            }
            result.Priority = KakaoPushPriority;

            var parameters = new QueryData();
            parameters.Add("msg", MsgType.KAKAO_PUSH_DEREGISTER_REQ);
            parameters.Add("deviceId", deviceID);
            parameters.Add("pushType", pushType);

            result.MakeGetRequest<Utils.JsonObject>(APIEndpoint, "kakao/push/deregister", parameters, null);

            return result;
        }


        /// <summary>
        /// Registers with a push token and receives a KakaoPushRegisterResult. All three strings
        /// must be non-empty; for example, a pushToken of "" throws ArgumentException before any
        /// request is created.
        /// </summary>
        [Request(RequiresAccountAuth = true)]
        public static APIRequest<KakaoPushRegisterResult> KakaoPushRegisterAndKakaoServerUpdate(Session session, string deviceID, string pushType, string pushToken, APIRequest.RequestDoneDelegate<KakaoPushRegisterResult> doneAction = null, object userData = null)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }
            if (deviceID == null)
            {
                throw new ArgumentNullException("deviceID");
            }
            if (deviceID.Length == 0)
            {
                throw new ArgumentException("The device ID cannot be empty.", "deviceID");
            }
            if (pushType == null)
            {
                throw new ArgumentNullException("pushType");
            }
            if (pushType.Length == 0)
            {
                throw new ArgumentException("The pushType cannot be empty.", "pushType");
            }
            if (pushToken == null)
            {
                throw new ArgumentNullException("pushToken");
            }
            if (pushToken.Length == 0)
            {
                throw new ArgumentException("The pushToken cannot be empty.", "pushToken");
            }

            var result = new APIRequest<KakaoPushRegisterResult>(session, doneAction, userData);
            if (!RequestHelper.CheckAccountSession(result))
            {
                return result;
            }
            result.Priority = KakaoPushPriority;

            // Same path as KakaoPushRegister, but sent as a POST body with its own msg code plus
            // the device ID, push type and token.
            JsonObject model = new JsonObject
            {
                { "msg",  MsgType.KAKAO_PUSH_REGISTER_AND_KAKAOSERVER_REQ },
                { "deviceId",  deviceID },
                { "pushType",  pushType },
                { "pushToken",  pushToken }
            };
            // The callback hands the deserialized KakaoPushRegisterResult to SetResponse, giving
            // the returned request its typed result.
            result.MakePostRequest<KakaoPushRegisterResult>(APIEndpoint, "kakao/push/register", model, null, (req, internalReq, response) =>
            {
                result.SetResponse(response);
                return true;
            });

            return result;
        }

        /// <summary>
        /// POST counterpart of KakaoPushDeregister: same validation and path, but the fields travel
        /// in a JSON body under a different msg code, and no response callback is given.
        /// </summary>
        [Request(RequiresAccountAuth = true)]
        public static APIRequest KakaoPushDeregisterAndKakaoServerUpdate(Session session, string deviceID, string pushType, APIRequest.RequestDoneDelegate doneAction = null, object userData = null)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }
            if (deviceID == null)
            {
                throw new ArgumentNullException("deviceID");
            }
            if (deviceID.Length == 0)
            {
                throw new ArgumentException("The device ID cannot be empty.", "deviceID");
            }
            if (pushType == null)
            {
                throw new ArgumentNullException("pushType");
            }
            if (pushType.Length == 0)
            {
                throw new ArgumentException("The pushType cannot be empty.", "pushType");
            }

            var result = new APIRequest(session, doneAction, userData);
            if (!RequestHelper.CheckAccountSession(result))
            {
                return result;
            }
            result.Priority = KakaoPushPriority;

            JsonObject model = new JsonObject
            {
                { "msg",  MsgType.KAKAO_PUSH_DEREGISTER_AND_KAKAOSERVER_REQ },
                { "deviceId",  deviceID },
                { "pushType",  pushType }
            };
            result.MakePostRequest<Utils.JsonObject>(APIEndpoint, "kakao/push/deregister", model, null, null);

            return result;
        }


        /// <summary>
        /// Result of register-and-update, holding only the push token expiry in days. The field is
        /// set only through the internal constructor, so outside code can read it but not change
        /// it; a default instance reports 0.
        /// </summary>
        [Serializable]
        public struct KakaoPushRegisterResult
        {
            private int pushTokenExpireDay;
            public int PushTokenExpireDay { get { return pushTokenExpireDay; } }

            internal KakaoPushRegisterResult( int pushTokenExpireDay)
            {
                this.pushTokenExpireDay = pushTokenExpireDay;
            }
        }
          
    }
}
