using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace ObteNex
{
	/// <summary>
	/// Two-step lookup: a login request returns a session, then an account info request with that
	/// session returns the expire date. Update polls the requests, and only one lookup runs at a
	/// time.
	/// </summary>
	public class LearnAndPlayBackend : MonoBehaviour
	{
		public delegate void SubscriptionExpireDateResult(bool successful, System.DateTime expireDate);

		/// <summary>
		/// Invoked whenever we have a new expiration date.  If no date is available successful will
		/// be false and expireDate will be DateTime.MinValue.
		/// </summary>
		public event SubscriptionExpireDateResult OnSubscriptionExpireDateResult = delegate { };

		/// <summary>
		/// The endpoint of the Learn and Play Server used to retrieve an account's subscription expiration date
		/// </summary>
		[SerializeField]
		private string learnAndPlayServerEndpoint = string.Empty;

		[System.Serializable]
		public class LearnAndPlayLoginRequest
        {
			public int msgType; //1201 for iOS 1203 for Android google
			public string accId;
        }

		[System.Serializable]
		public class LearnAndPlayInfoRequest
        {
			public int msgType;
			public string session;
        }

		[System.Serializable]
		public class LearnAndPlayLoginResult
        {
			public int msgType;
			public int errCode;
			public string email;
			public string session;
		}

		[System.Serializable]
		public class LearnAndPlayAccount
        {
			public string accId; //google account id
			public string email;
			public string currProf; //current profile id (we don't have multiple so it should be same as account)
			public string subsExpTm; //subscription expire date
			public int earnedStar;
			public int spentStar;
			public string createTm; //what time the account was created
			public int sysLang; //system language
			public int useCellular; //do they want to use their cellular data
		}

		[System.Serializable]
		public class LearnAndPlayInfoResult
        {
			public int msgType;
			public int errCode;
            public int subsRemainSec;
			public LearnAndPlayAccount account;
            public int subsRemainSecBooks;
            public int subsRemainSecSongs;
            public int subsRemainSecRhyme;
        }

		private enum RequestState
        {
			/// <summary>
			/// Not doing anything.
			/// </summary>
			None,

			/// <summary>
			/// Just performed a login request, waiting for its response.
			/// </summary>
			Login,

			/// <summary>
			/// Just performed an account information request, waiting for its response.
			/// </summary>
			AccountInfo
        }

		private const int RequestLoginGoogle = 1203;
		private const int RequestLoginApple = 1201;
		private const int RequestAccountInfo = 1205;
		
		private RequestState requestState = RequestState.None;

		/// <summary>
		/// Keeps track of the Login request.  Only non-null if requestState == RequestState.Login.
		/// </summary>
		private UnityWebRequest requestLogin = null;

		/// <summary>
		/// Keeps track of the Account information request.
		/// </summary>
		private UnityWebRequest requestInfo = null;

		/// <summary>
		/// Retrieves the account's subscription expire date.  OnSubscriptionExpireDateResult is sent
		/// with the result.
		/// </summary>
		/// <param name="accountID">Account identifier.</param>
		public void GetSubscriptionExpireDate(string accountID) {
			// A call made while a lookup is running is ignored, not queued, and gets no result
			// event of its own.
			if (requestState != RequestState.None) {
				Debug.LogWarningFormat("Already requesting subscription expire date.");
				return;
			}

			LearnAndPlayLoginRequest loginRequest = new LearnAndPlayLoginRequest();

			// Only the iPhone player sends the Apple login type. Every other platform, the editor
			// included, sends the Google one.
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				loginRequest.msgType = RequestLoginApple;
			} else {
				loginRequest.msgType = RequestLoginGoogle;
			}

			loginRequest.accId = accountID;

			string loginRequestJSON = JsonUtility.ToJson(loginRequest);
			requestLogin = SendPostRequest(loginRequestJSON);
			requestState = RequestState.Login;
		}

		private void SendAccountInfoRequest(string session)
        {
			string momlikesrequests = JsonUtility.ToJson(new LearnAndPlayInfoRequest()
			{
				msgType = RequestAccountInfo,
				session = session
			});

			requestInfo = SendPostRequest(momlikesrequests);
			requestState = RequestState.AccountInfo;
		}

		private UnityWebRequest SendPostRequest(string postData)
        {
			byte[] bodyRaw = new System.Text.UTF8Encoding().GetBytes(postData);
			UploadHandlerRaw uploadHandler = new UploadHandlerRaw(bodyRaw);
			uploadHandler.contentType = "application/json";

			// Posting an empty form and then swapping in a raw upload handler makes the body the
			// JSON text, sent as application/json instead of form data.
			UnityWebRequest request =  UnityWebRequest.Post(learnAndPlayServerEndpoint, string.Empty);
			request.uploadHandler = uploadHandler;
			request.SendWebRequest();

			return request;
		}

		/// <summary>
		/// Each finished request leads either to the next step or to one result event. Every
		/// failure path reports (false, DateTime.MinValue) and returns to None.
		/// </summary>
		private void Update()
        {
			if (requestState == RequestState.Login) {
				if (requestLogin != null) {
					if (requestLogin.isDone) {
						// Handle error
						if (requestLogin.isHttpError || requestLogin.isNetworkError) {
							Debug.LogErrorFormat("Login Error: {0}", requestLogin.error);
							OnSubscriptionExpireDateResult(false, System.DateTime.MinValue);
							requestState = RequestState.None;
						} else {
							string jsonResult = Encoding.UTF8.GetString(requestLogin.downloadHandler.data);
							LearnAndPlayLoginResult result = JsonUtility.FromJson<LearnAndPlayLoginResult>(jsonResult);
							if (result.errCode == 0) {
								// State moves to AccountInfo before the login request is disposed
								// below, so the next frame polls the info request.
								SendAccountInfoRequest(result.session);
							} else {
								Debug.LogErrorFormat("Login Error: {0}", result.errCode);
								OnSubscriptionExpireDateResult(false, System.DateTime.MinValue);
								requestState = RequestState.None;
							}
						}

						// Disposed and cleared on every finished response, so the next lookup
						// starts from a null field.
						requestLogin.Dispose();
						requestLogin = null;
					}
				} else {
					// If for some reason the request object has been disposed...
					requestState = RequestState.None;
				}
			} else if (requestState == RequestState.AccountInfo) {
				if (requestInfo != null) {
					if (requestInfo.isDone) {
						// Handle error
						if (requestInfo.isHttpError || requestInfo.isNetworkError) {
							Debug.LogErrorFormat("Info Error: {0}", requestInfo.error);

							OnSubscriptionExpireDateResult(false, System.DateTime.MinValue);
							requestState = RequestState.None;
						} else {
							string jsonResult = Encoding.UTF8.GetString(requestInfo.downloadHandler.data);
							LearnAndPlayInfoResult result = JsonUtility.FromJson<LearnAndPlayInfoResult>(jsonResult);
							if (result.errCode == 0) {

								// A response with errCode 0 must include account; a missing one
								// would throw here.
								string subsExpTm = result.account.subsExpTm;
								System.DateTime expireDate = System.DateTime.MinValue;

								// When parsing fails, TryParse leaves DateTime.MinValue, which is
								// still reported as success; IsSubscribed treats MinValue as not
								// subscribed.
								System.DateTime.TryParse(subsExpTm, out expireDate);
								OnSubscriptionExpireDateResult(true, expireDate);
								requestState = RequestState.None;
							} else {
								Debug.LogErrorFormat("Info Error: {0}", result.errCode);
								OnSubscriptionExpireDateResult(false, System.DateTime.MinValue);
								requestState = RequestState.None;
							}
						}

						requestInfo.Dispose();
						requestInfo = null;
					}
				} else {
					// If for some reason the request object has been disposed...
					requestState = RequestState.None;
				}
			}
		}
	}
}
