using System;
using UnityEngine;

namespace Acronym.DevicePermissions
{
    /// <summary>
    /// The platform's permission for recording audio: whether it is granted, asking for it, and the
    /// platform's own permission object.
    /// </summary>
    public static class Permissions
    {
        internal const string RecordAudioPermission = "android.permission.RECORD_AUDIO";
        private const string RequestedKey = "DevicePermissions.Requested.";

        public static bool CheckRecordAudio()
        {
            return Application.HasUserAuthorization(UserAuthorization.Microphone);
        }

        /// <summary>
        /// Asks the user and reports the answer once the platform has it.
        /// </summary>
        public static void RequestRecordAudio(Action<bool> onResult)
        {
            PlayerPrefs.SetInt(RequestedKey + RecordAudioPermission, 1);
            PlayerPrefs.Save();
            AsyncOperation request = Application.RequestUserAuthorization(UserAuthorization.Microphone);
            request.completed += operation => onResult(CheckRecordAudio());
        }

        public static T GetPermissionsObject<T>() where T : new()
        {
            return new T();
        }

        /// <summary>
        /// Whether the app has asked for the permission before (the platform keeps that across runs).
        /// </summary>
        internal static bool WasRequested(string permission)
        {
            return PlayerPrefs.GetInt(RequestedKey + permission, 0) == 1;
        }
    }
}
