/*
 * Tracks whether the product license is unlocked and registers new keys through a serialized
 * LicensingBackend. RegisterLicenseKey sends the key with a device id to the backend. The
 * backend's OnFinished callback then reaches CompleteSecretKeyRegister, which saves a preference,
 * broadcasts OnLicenseUpdated on the Licensing script channel and raises OnCompleted. At Start the
 * unlocked state is restored from PlayerPrefs, where only the presence of the key counts. One
 * instance is kept across scene loads, either found in a scene or created on first access.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using CalmScript;

using RegExp = System.Text.RegularExpressions.Regex;
using RegExpOptions = System.Text.RegularExpressions.RegexOptions;
using ObteNex;

public class Licensing : MonoBehaviour
{
    /// <summary>
    /// Cleared in OnDestroy, so Instance builds a fresh object after the singleton has been
    /// destroyed.
    /// </summary>
    private static Licensing instance;

    public delegate void LicenseRegisterCompleted(bool successful, string message, int value);

    private ScriptChannel licensingChannel;
    [SerializeField]
    private LicensingBackend licensingBackend = null;

    private bool licenseUnlocked = false;

    private static string PreferenceKey = "DeviceRegInfo";
    /// <summary>
    /// Three groups of three uppercase letters or digits joined by hyphens, such as AB1-C2D-3EF;
    /// lowercase input fails because no case-insensitive option is passed.
    /// </summary>
    private const string LicenseKeyRegex = @"^([A-Z0-9]{3})-([A-Z0-9]{3})-([A-Z0-9]{3})$";

    /// <summary>
    /// Executed when license register process is competed
    /// </summary>
    public event LicenseRegisterCompleted OnCompleted
    {
        add { onCompleted += value; }
        remove { onCompleted -= value; }
    }

    /// <summary>
    /// Starts as an empty delegate so it can be invoked without a null check even when nobody has
    /// subscribed.
    /// </summary>
    private LicenseRegisterCompleted onCompleted = delegate { };

    /// <summary>
    /// Singleton access
    /// </summary>
    public static Licensing Instance
    {
        get
        {
            // ReferenceEquals tests for a true C# null and bypasses Unity's overloaded equality,
            // so a destroyed singleton is only replaced once OnDestroy has reset the field.
            if (object.ReferenceEquals(null, instance))
            {
                GameObject go = new GameObject("Licensing");
                DontDestroyOnLoad(go);
                // AddComponent runs Awake at once, and Awake has already stored this component as
                // instance before this assignment.
                instance = go.AddComponent<Licensing>();
            }

            return instance;
        }
    }

    /// <summary>
    /// Access state of product license
    /// </summary>
    public bool LicenseUnlocked
    {
        get { return licenseUnlocked; }
    }

    void Awake()
    {
        // The first instance wins; any later copy, such as one placed in a reloaded scene,
        // destroys its whole GameObject.
        if (object.ReferenceEquals(null, instance))
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
        }
        else if (!object.ReferenceEquals(this, instance))
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        // The channel must exist before RestoreKeyFromPreferences runs, because it broadcasts on
        // it when a saved license is found.
        licensingChannel = ScriptChannel.FindOrCreate("Licensing");
        licensingBackend.OnFinished += LicensingBackend_OnFinished;
        RestoreKeyFromPreferences();
    }

    void OnDestroy()
    {
        if (licensingBackend != null)
        {
            licensingBackend.OnFinished -= LicensingBackend_OnFinished;
        }

        if (object.ReferenceEquals(this, instance))
        {
            instance = null;
        }
    }

    /// <summary>
    /// Licensing is completed in the backend
    /// </summary>
    private void LicensingBackend_OnFinished(bool successful, string message)
    {
        licenseUnlocked = successful;
        // The backend gives no value, so listeners always receive 0 from this path.
        CompleteSecretKeyRegister(successful, message, 0);
    }

    private static string GetMD5Hash(string input)
    {
        // Null or empty input is returned unchanged, which lets GetDeviceId fall back to the Unity
        // identifier.
        if (string.IsNullOrEmpty(input))
            return input;

        using (var md5Provider = new MD5CryptoServiceProvider())
        {
            byte[] hash_value = md5Provider.ComputeHash(System.Text.Encoding.Default.GetBytes(input));
            
            StringBuilder sb = new StringBuilder(40);
            
            // Each of the 16 hash bytes becomes two lowercase hex digits, giving a 32-character
            // string.
            for (int i = 0; i < hash_value.Length; i++)
            {
                sb.Append(hash_value[i].ToString("x2"));
            }

            return sb.ToString();
        }

    }

    /// <summary>
    /// Getting device/hardcode information 
    /// </summary>
    /// <returns>Id of this device.</returns>
    private string GetDeviceId()
    {
        string strDeviceInfo = string.Empty;
        
        // Only Android has its own case; every other platform goes straight to the fallback below.
        switch (Application.platform)
        {
            case RuntimePlatform.Android:

                string Android_ID = null;
                
                // Each Java proxy sits in a using block so its JNI reference is released when the
                // lookup ends.
                using (AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    using (AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        using (AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure"))
                        {
                            using (AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver"))
                            {
                                var androidIdKeyField = secure.GetStatic<string>("ANDROID_ID");

                                Android_ID = secure.CallStatic<string>("getString", contentResolver, androidIdKeyField);
                            }
                        }
                    }
                }

                // 안드로이드 ID 를 해쉬로 변환
                strDeviceInfo = GetMD5Hash(Android_ID);

                break;
        }

        // Covers non-Android platforms and an Android ID that came back null or empty.
        if (string.IsNullOrEmpty(strDeviceInfo))
        {
            strDeviceInfo = SystemInfo.deviceUniqueIdentifier;
        }

        return strDeviceInfo;
    }

    /// <summary>
    /// Getting device name 
    /// </summary>
    /// <returns>Name of this device, or empty when unknown.</returns>
    private string GetDeviceName()
    {
        string deviceName = SystemInfo.deviceName;

        // Unity reports this placeholder when the name is not available; it is mapped to an empty
        // string.
        if (string.Equals(deviceName, "<unknown>"))
        {
            return string.Empty;
        }

        return deviceName;
    }

    /// <summary>
    /// Restore license state from the Preferences
    /// </summary>
    public void RestoreKeyFromPreferences()
    {
        // Only the presence of the key is checked; the stored value is never read.
        licenseUnlocked = PlayerPrefs.HasKey(PreferenceKey);

        if (licenseUnlocked)
        {
            // Listeners subscribed before this runs receive a success callback with an empty
            // message, the same as after a fresh registration.
            onCompleted(licenseUnlocked, string.Empty, 0);
            licensingChannel.Broadcast("OnLicenseUpdated");
        }
    }

    public bool ValidateLicenseKey(string licenseKey)
    {
        // Checks the format only; a null key makes Regex.IsMatch throw ArgumentNullException.
        return RegExp.IsMatch(licenseKey, LicenseKeyRegex, RegExpOptions.None);
    }

    public void RegisterLicenseKey(string licenseKey, int licenseType = 1)
    {
        string deviceId = GetDeviceId();
        // The result arrives later through LicensingBackend_OnFinished; if the backend already has
        // a request running, it logs and drops this one and no completion is raised.
        licensingBackend.SendLicenseRegisterRequest(licenseKey, deviceId);
    }

    /// <summary>
    /// Save licensing information to the Preferences
    /// </summary>
    /// <param name="licenseRegistration">Registration value to save.</param>
    private void SaveLicenseToPreferences(string licenseRegistration)
    {
        PlayerPrefs.SetString(PreferenceKey, licenseRegistration);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Completeing process of secret-key license
    /// </summary>
    /// <param name="success">Registration was successful.</param>
    /// <param name="message">Error message key.</param>
    /// <param name="value">Value passed to listeners.</param>
    private void CompleteSecretKeyRegister(bool success, string message, int value)
    {
        licenseUnlocked = success;

        if (success)
        {
            // Stores the text True. A failed registration leaves any earlier saved entry in place,
            // so the license is still restored as unlocked on the next Start.
            SaveLicenseToPreferences(success.ToString());
            licensingChannel.Broadcast("OnLicenseUpdated");
        }

        // Raised on both outcomes, after the preference is saved and the broadcast is sent.
        onCompleted(success, message, value);
    }
}
