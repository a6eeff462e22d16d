/*
 * Reads the device's Settings.Secure ANDROID_ID through Unity's Java bridge, via the current
 * activity's content resolver. It outputs the value as a lowercase hex MD5 digest instead of the
 * raw id.
 */
using CalmScript;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

[ScriptNode("Actions/Android/Get Android ID", "Returns a unique ID for the Android device.")]
public class GetAndroidID : ScriptAction
{
    [ScriptPort("androidID", "The Android ID.")]
    private OutputPort<string> androidID = new OutputPort<string>();

    protected override void OnExecuted()
    {
        string id = null;
        // Each Java handle sits in a using block so its reference is released once the value has
        // been read.
        using (var actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (var currentActivity = actClass.GetStatic<AndroidJavaObject>("currentActivity"))
        using (var secureClass = new AndroidJavaClass("android.provider.Settings$Secure"))
        using (var resolverObject = currentActivity.Call<AndroidJavaObject>("getContentResolver"))
        {
            var fieldName = secureClass.GetStatic<string>("ANDROID_ID");
            id = secureClass.CallStatic<string>("getString", resolverObject, fieldName);
        }
        androidID.Value = GetMD5Hash(id);
        SetAsDone();
    }

    static string GetMD5Hash(string input)
    {
        // A null or empty id is passed through unchanged instead of being hashed.
        if (string.IsNullOrEmpty(input))
        {
            return input;
        }

        using (MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider())
        {
            byte[] data = md5Hasher.ComputeHash(Encoding.Default.GetBytes(input));
            // MD5 yields 16 bytes, so the result is 32 hex characters; "x2" pads each byte, so 10
            // becomes "0a".
            StringBuilder sBuilder = new StringBuilder(40);
            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }

            return sBuilder.ToString();
        }
    }
}
