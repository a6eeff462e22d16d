using UnityEngine;

namespace ObteNex
{
	/// <summary>
	/// Store account subscription information retrieved from the Learn And Play account information
	/// at a given URL.  The user starts ObteNex through a custom URL from the desktop launcher that includes
	/// their account number.  We use this information to retrieve account details including subscription
	/// expire date from the account API.  Once a date is available we persist it for future use
	/// in case the user doesn't have Wi-Fi connection after that.
	/// </summary>
	public class LearnAndPlaySubscription : MonoBehaviour
	{
		/// <summary>
		/// Primary instance of this class.  Created on Awake.
		/// </summary>
		public static LearnAndPlaySubscription Instance { get { return instance; }}

		private static LearnAndPlaySubscription instance = null;

		private const string PersistenceKey = "LearnAndPlayExpireDate";
		
		/// <summary>
		/// Here so we can use the backend from the inspector.
		/// </summary>
		[SerializeField]
		private LearnAndPlayBackend backend;

		/// <summary>
		/// Set a test account ID (get the account id from the URL if not assigned).
		/// </summary>
		[SerializeField]
		private string testAccountID = string.Empty;

		/// <summary>
		/// Account subscription expire date retrieved from Learn And Play Backend.
		/// If no valid date is available, year = 1.  You should check for that year
		/// if you don't want allow a user access to your subscription content.
		/// </summary>
		private System.DateTime expireDate = System.DateTime.MinValue;
		
		/// <summary>
		/// Determines if the current user is subscribed.  Returns false until we
		/// have a valid subscription expiration date.
		/// </summary>
		/// <value><c>true</c> if this instance is subscribed; otherwise, <c>false</c>.</value>
		public bool IsSubscribed { get { return System.DateTime.Now < expireDate; }}

		private void Awake()
        {
			// The first instance survives scene loads. Any later one destroys its own GameObject.
			if (ReferenceEquals(null, instance)) {
				DontDestroyOnLoad(gameObject);
				instance = this;
			} else if (!ReferenceEquals(this, instance)) {
				// Already assigned, self-destruct
				Destroy(gameObject);
			}
		}

		// Use this for initialization
		void Start () {
			// The stored date is loaded before any lookup, so IsSubscribed works offline until a
			// fresh date arrives.
			backend.OnSubscriptionExpireDateResult += Backend_OnSubscriptionExpireDateResult;

			// Check if we already have an assigned expire date in player prefs that
			// is still valid.
			expireDate = GetExpireTimeFromPlayerPrefs();

			// A test account ID set in the inspector overrides the launcher message. With neither,
			// no lookup is made and only the stored date is used.
			if (!string.IsNullOrEmpty(testAccountID)) {
				backend.GetSubscriptionExpireDate(testAccountID);
			} else {
				string accountID = GetAccountIdFromLauncherMessage();
				if (!string.IsNullOrEmpty(accountID)) {
					backend.GetSubscriptionExpireDate(accountID);
				}
			}
		}

		private void OnDestroy()
        {
			if (backend != null) {
				backend.OnSubscriptionExpireDateResult -= Backend_OnSubscriptionExpireDateResult;
			}

			// Only the primary instance clears the static reference; a destroyed duplicate leaves
			// it in place.
			if (ReferenceEquals(this, instance)) {
				instance = null;
			}
		}

		private void Backend_OnSubscriptionExpireDateResult(bool successful, System.DateTime expireDate)
        {
			if (successful) {
				Debug.LogFormat("Retrieved subscription expire date: {0}", expireDate);
				this.expireDate = expireDate;

				// Written with DateTime.ToString and read back with TryParse, both in the current
				// culture. Stored text that does not parse reads back as MinValue.
				string value = expireDate.ToString();
				PlayerPrefs.SetString(PersistenceKey, value);
				PlayerPrefs.Save();
			} else {
				Debug.LogErrorFormat("Couldn't retrieve subscription expire date.");
			}
		}

		private System.DateTime GetExpireTimeFromPlayerPrefs()
        {
			System.DateTime expireDate = System.DateTime.MinValue;

			if (PlayerPrefs.HasKey(PersistenceKey)) {
				string value = PlayerPrefs.GetString(PersistenceKey);
				if (!string.IsNullOrEmpty(value)) {
					System.DateTime.TryParse(value, out expireDate);
				}
			}

			return expireDate;
		}

		/// <summary>
		/// Retrieves the account ID from the last desktop launcher message.
		/// </summary>
		/// <returns></returns>
		private string GetAccountIdFromLauncherMessage() {
			string accountId = string.Empty;

			// Parse account ID from the launcher URL
			// Example: com.galdevel.learnandplay.launcher://LaunchObteNex?accid
			string url = UrlSchemePlugin.UrlScheme.GetLauncherMessage();
			if (!string.IsNullOrEmpty(url)) {
				string[] parts = url.Split('?');
				if (parts.Length < 2) {
					// We don't have a valid message from the launcher
					return accountId;
				}
				accountId = parts[1];
			}

			return accountId;
		}
	}
}
