/*
 * Builds authentication requests for Kakao accounts. The two Authenticate overloads exchange a
 * Kakao access token plus device details for a refresh token, and KakaoUnlink posts an unlink
 * message for a signed-in session. Every method validates its arguments first, then creates an
 * APIRequest, gives it the shared priority of 200, fills a JsonObject body with a msg code and
 * fields, and posts it to the authentication endpoint. The two Authenticate overloads use the same
 * route and msg code and differ only in the adminRights field. Each method returns the request
 * object at once, and the request completes later through its callback.
 */
namespace BackendAPI
{
    using BradaRix;
    using BackendAPI.Helpers;
    using Utils;
    using System;

    /// <summary>
    /// Kakao Authentication API
    /// </summary>
    public static class KakaoAuth
    {
        /// <summary>
        /// The authentication API priority
        /// </summary>
        private const int AuthenticationPriority = 200;

        /// <summary>
        /// Gets the API endpoint.
        /// </summary>
        /// <value>
        /// The API endpoint.
        /// </value>
        private static string APIEndpoint
        {
            // Read from Configuration on every access rather than cached, so a change to the
            // configured endpoint affects every request built afterwards.
            get { return Configuration.APIEndpoints.AuthenticationEndpoint; }
        }

        /// <summary>
        /// Authenticate with Kakao account.
        /// </summary>
        /// <param name="kakaoAccessToken">The Kakao access token.</param>
        /// <param name="deviceID">The device ID for this device.</param>
        /// <param name="deviceName">Name this machine for user, such as "My Computer". If empty, Environment.MachineName is used.</param>
        /// <param name="deviceModel">Model of this machine. If empty, Environment.OSVersion is used.</param>
        /// <param name="doneAction">The done action.</param>
        /// <param name="userData">The user data.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException"></exception>
        /// <exception cref="System.ArgumentException"></exception>
        [Request(DisallowsAuth = true, IsVisibleInDeveloperTools = false)]
        public static APIRequest<Authentication.RefreshToken> Authenticate(string kakaoAccessToken, string deviceID, string deviceName, string deviceModel,
                                                                           APIRequest.RequestDoneDelegate<Authentication.RefreshToken> doneAction = null, object userData = null)
        {
            // Token and device ID are required: null throws ArgumentNullException and an empty
            // string throws ArgumentException, both before any request object exists, so bad input
            // surfaces as an exception rather than a failed request.
            if (kakaoAccessToken == null)
            {
                throw new ArgumentNullException("kakaoAccessToken");
            }
            if (kakaoAccessToken.Length == 0)
            {
                throw new ArgumentException("The API key cannot be empty.", "kakaoAccessToken");
            }

            if (deviceID == null)
            {
                throw new ArgumentNullException("deviceID");
            }
            if (deviceID.Length == 0)
            {
                throw new ArgumentException("The device ID cannot be empty.", "deviceID");
            }
            // Name and model are optional: null or empty falls back to the local machine name and
            // the OS version string.
            if (string.IsNullOrEmpty(deviceName))
            {
                deviceName = Environment.MachineName;
            }
            if (string.IsNullOrEmpty(deviceModel))
            {
                deviceModel = Environment.OSVersion.ToString();
            }

            // Seconds since the Unix epoch as an unsigned value, taken once just before the body
            // is built and sent as the date field.
            uint currentTime = TimeHelper.GetCurrentUnixTime();
            // No session is passed, matching the attribute that disallows auth; the done action
            // and user data are carried on the request.
            var result = new APIRequest<Authentication.RefreshToken>(null, doneAction, userData);
            result.Priority = AuthenticationPriority;

            var model = new JsonObject
            {
                { "msg",  MsgType.KAKAO_USER_ACCESS_TOKEN_INFO_GET_REQ },
                { "kakaoAccessToken", kakaoAccessToken },
                { "date", currentTime },
                { "deviceId", deviceID },
                { "deviceName", deviceName },
                { "deviceModel", deviceModel }
            };
            // The response is deserialized as RefreshToken, and the callback passes it straight to
            // SetResponse, which gives the returned request its result.
            result.MakePostRequest<Authentication.RefreshToken>(APIEndpoint, "kakao/user/access_token_info", model, null, (req, internalReq, response) =>
            {
                result.SetResponse(response);
                return true;
            });
            return result;
        }

         
        /// <summary>
        /// 관리자 킹가로 로그인N 카카오톡 계정으로 로그인
        /// </summary>
        [Request(DisallowsAuth = true, IsVisibleInDeveloperTools = false)]
        public static APIRequest<Authentication.RefreshToken> Authenticate(string kakaoAccessToken, string deviceID, string deviceName, string deviceModel, string[] adminRights,
                                                                           APIRequest.RequestDoneDelegate<Authentication.RefreshToken> doneAction = null, object userData = null)
        {
            // Same checks as the basic overload, plus adminRights, which must be non-null; an
            // empty array is not rejected.
            if (kakaoAccessToken == null)
            {
                throw new ArgumentNullException("kakaoAccessToken");
            }
            if (kakaoAccessToken.Length == 0)
            {
                throw new ArgumentException("The API key cannot be empty.", "kakaoAccessToken");
            }

            if (deviceID == null)
            {
                throw new ArgumentNullException("deviceID");
            }
            if (deviceID.Length == 0)
            {
                throw new ArgumentException("The device ID cannot be empty.", "deviceID");
            }
            if (adminRights == null)
            {
                throw new ArgumentNullException("adminRights");
            }

            if (string.IsNullOrEmpty(deviceName))
            {
                deviceName = Environment.MachineName;
            }
            if (string.IsNullOrEmpty(deviceModel))
            {
                deviceModel = Environment.OSVersion.ToString();
            }

            uint currentTime = TimeHelper.GetCurrentUnixTime();
            var result = new APIRequest<Authentication.RefreshToken>(null, doneAction, userData);
            result.Priority = AuthenticationPriority;

            // The body matches the basic overload field for field, with adminRights added last;
            // route and msg code are shared, so this field is the only difference in the request.
            var model = new JsonObject
            {
                { "msg",  MsgType.KAKAO_USER_ACCESS_TOKEN_INFO_GET_REQ },
                { "kakaoAccessToken", kakaoAccessToken },
                { "date", currentTime },
                { "deviceId", deviceID },
                { "deviceName", deviceName },
                { "deviceModel", deviceModel },
                { "adminRights", adminRights }
            };
            result.MakePostRequest<Authentication.RefreshToken>(APIEndpoint, "kakao/user/access_token_info", model, null, (req, internalReq, response) =>
            {
                result.SetResponse(response);
                return true;
            });
            return result;
        }
        /// <summary>
        /// Unlinks the Kakao account of a signed-in session. A null session throws; if
        /// CheckAccountSession rejects the session, the request is returned before priority or the
        /// POST is set up. The body carries only the msg code, and no response callback is given,
        /// so this method sets no typed result.
        /// </summary>
        [Request(RequiresAccountAuth = true)]
        public static APIRequest KakaoUnlink(Session session, APIRequest.RequestDoneDelegate doneAction = null, object userData = null)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            var result = new APIRequest(session, doneAction, userData);
            if (!RequestHelper.CheckAccountSession(result))
            {
                return result;
            }
            result.Priority = AuthenticationPriority;

            JsonObject model = new JsonObject
            {
                { "msg",  MsgType.KAKAO_USER_UNLINK_REQ }
            };
            result.MakePostRequest<Utils.JsonObject>(APIEndpoint, "kakao/user/unlink", model, null, null);

            return result;
        }

    }
}
