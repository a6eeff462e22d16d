using System;

namespace Acronym.DevicePermissions
{
    /// <summary>
    /// iOS's view of the microphone permission.
    /// </summary>
    public class IosPermissions
    {
        /// <summary>
        /// "Granted", "Denied" (asked and refused) or "NotDetermined" (never asked).
        /// </summary>
        public string CheckRecordAudioDetailed()
        {
            if (Permissions.CheckRecordAudio())
            {
                return "Granted";
            }
            return Permissions.WasRequested(Permissions.RecordAudioPermission) ? "Denied" : "NotDetermined";
        }

        public void RequestRecordAudio(Action<bool> onResult)
        {
            Permissions.RequestRecordAudio(onResult);
        }
    }
}
