using System;
using NAudio.CoreAudioApi;
using UnityEngine;

namespace VolumeControl
{
	/// <summary>
	/// Controls the system sound volume.
	/// </summary>
	public static class VolumeManager
	{
		/// <summary>
		/// Mutes all system sounds.
		/// </summary>
		public static void MuteSystemSounds()
		{
			// Failures are logged and swallowed, so a script calling this never sees an exception.
			if (IsSupported())
			{
				try
				{
					MuteSystemDevice(true);
				}
				catch (Exception exception)
				{
					Debug.LogWarning("Exception when trying to mute system sound!");
					Debug.LogException(exception);
				}
			}
		}

		/// <summary>
		/// Unmutes all system sounds.
		/// </summary>
		public static void UnmuteSystemSounds()
		{
			if (IsSupported())
			{
				try
				{
					MuteSystemDevice(false);
				}
				catch (Exception exception)
				{
					Debug.LogWarning("Exception when trying to unmute system sound!");
					Debug.LogException(exception);
				}
			}
		}

		/// <summary>
		/// Checks if muting is supported on the current platform.
		/// </summary>
		/// <returns><c>true</c>, if supported, <c>false</c> otherwise.</returns>
		private static bool IsSupported()
		{
			// Only the Windows editor and player are considered; every other platform is a silent
			// no-op.
			bool supported = Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer;
			if (supported)
			{
				string operatingSystem = SystemInfo.operatingSystem;
				// The OS is matched by substring of the reported name, so XP and Vista are
				// excluded whatever their edition.
				bool isWindowsXP = operatingSystem.Contains("Windows XP");
				bool isWindowsVista = operatingSystem.Contains("Windows Vista");
				supported = !isWindowsXP && !isWindowsVista;
			}
			return supported;
		}

		/// <summary>
		/// Mutes or unmutes the system audio device.
		/// </summary>
		/// <param name="mute">If set to <c>true</c> mutes the device.</param>
		private static void MuteSystemDevice(bool mute)
		{
			using (MMDeviceEnumerator enumerator = new MMDeviceEnumerator())
			using (MMDevice device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia))
			{
				device.AudioEndpointVolume.Mute = mute;
			}
		}
	}
}
