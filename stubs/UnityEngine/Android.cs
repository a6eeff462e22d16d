// Stand-in for Unity's Android classes (AndroidJavaObject, AndroidJavaClass): there is no Java VM
// here. A plain device answers each call, static or instance, from a small table keyed by
// "class.member"; a member not in the table throws AndroidJavaException, as a missing Java member
// would. Settings.Secure.ANDROID_ID reads the setting UNITY_ANDROID_ID (null when unset); the URL
// scheme plugin reports no launcher installed and no launcher message. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class AndroidJavaObject : IDisposable
    {
        private const string ActivityClass = "com.unity3d.player.UnityPlayerActivity";
        private const string UrlSchemePluginClass = "com.galdevel.urlschemeplugin.UrlSchemePluginActivity";

        private static readonly Dictionary<string, Func<object[], object>> answers = new Dictionary<string, Func<object[], object>>
        {
            { "com.unity3d.player.UnityPlayer.currentActivity", args => new AndroidJavaObject(ActivityClass) },
            { ActivityClass + ".getContentResolver", args => new AndroidJavaObject("android.content.ContentResolver") },
            { "android.provider.Settings$Secure.ANDROID_ID", args => "android_id" },
            { "android.provider.Settings$Secure.getString", args => "android_id".Equals(args[1]) ? Environment.GetEnvironmentVariable("UNITY_ANDROID_ID") : null },
            { UrlSchemePluginClass + ".GetLauncherMessage", args => string.Empty },
            { UrlSchemePluginClass + ".IsInstalled", args => false },
            { UrlSchemePluginClass + ".OpenLauncher", args => false },
        };

        private readonly string javaClassName;

        public AndroidJavaObject(string className, params object[] args) { javaClassName = className; }

        public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(methodName, args); }
        public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName, new object[0]); }

        public void Dispose() { }

        /// <summary>Host call: sets how the device answers a member ("class", "member").</summary>
        public static void SetAnswer(string className, string member, Func<object[], object> answer) { answers[className + "." + member] = answer; }

        private T Answer<T>(string member, object[] args)
        {
            string key = javaClassName + "." + member;
            Func<object[], object> answer;
            if (!answers.TryGetValue(key, out answer)) { throw new AndroidJavaException("java.lang.NoSuchMethodError: " + key); }
            object value = answer(args ?? new object[0]);
            return value == null ? default(T) : (T)value;
        }
    }

    public partial class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public sealed partial class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }
}
