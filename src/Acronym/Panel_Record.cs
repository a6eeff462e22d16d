/*
 * Drives the panel for recording a voice clip for one page and paragraph of a book. Open stores
 * that context and replaces the closed event with a new one. It then either shows the existing
 * recording or goes straight to RecordNewClip. RecordNewClip checks microphone permission and disk
 * space before handing off to the record widget, whose result comes back through
 * OnRecordWidgetFinished. Platform permission callbacks re-enter RecordNewClip. Saving writes the
 * clip to the path for the page and paragraph, and each exit runs through CloseWindow, which
 * resets state and raises the closed event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LibraryContent;
using UnityEngine.Events;
using UnityEngine.Serialization;
using Acronym.DevicePermissions;

namespace Acronym
{
	public class Panel_Record : Panel_Base
	{
		[Header("Audio Widgets")]
		[SerializeField]
		private GameObject m_existingAudioWidget;
		[SerializeField]
		private GameObject m_newAudioWidget;

		[Header("New Audio")]
		[SerializeField]
		private Text m_recordText;
		[SerializeField, FormerlySerializedAs("m_recordButton")]
		private Button m_recordNewButton;
		[SerializeField, FormerlySerializedAs("m_playButton")]
		private Button m_playNewButton;
		[SerializeField, FormerlySerializedAs("m_useNewButtonButton")]
		private Button m_useNewButton;
		[SerializeField]
		private Button m_dontUseButton;
		[SerializeField]
		private Text m_dontUseText;

		[Header("Popups")]
		[SerializeField]
		private GameObject m_oldNewPopup;
		[SerializeField]
		private RecordWidget m_recordWidget;
		[SerializeField]
		private RequestRecordWidget m_requestWidget;
		[SerializeField]
		private YesNoWidget m_overwriteWidget;
		[SerializeField]
		private YesNoWidget m_unsavedWidget;
		[SerializeField, FormerlySerializedAs("m_choiceWidget")]
		private YesNoWidget m_discardWidget;
		[SerializeField]
		private YesNoWidget m_diskFullWidget;
		[SerializeField]
		private GameObject m_cantCleanWidget;

		private int m_pageIndex = 0;
		private int m_paragraphIndex = 0;
		private int m_duration = 0;
		/// <summary>
		/// Set when RecordNewClip sends a permission request, so the permission callbacks restart
		/// recording only for that request; each callback clears it.
		/// </summary>
		private bool m_tryingToRecord = false;
		private string m_recordingText;
		private AudioClip m_originalClip = null;

		private AudioClip m_existingClip = null;
		private AudioClip m_recordedClip = null;

		/// <summary>
		/// Open recreates this event each time, so listeners must be added after Open; before the
		/// first Open it is null.
		/// </summary>
		private UnityEvent m_onWindowClosed = null;

		public void Open(int page, int paragraph, int duration, string text, AudioClip originalClip)
		{
			Book.Audio.StopAndClear();

			m_pageIndex = page;
			m_paragraphIndex = paragraph;
			m_duration = duration;
			m_recordingText = text;
			m_originalClip = originalClip;

			m_onWindowClosed = new UnityEvent();

			bool currentClipExists = Recording.RecordingExists(m_pageIndex, m_paragraphIndex);

			m_existingAudioWidget.SetActive(currentClipExists);

			m_recordText.text = GetLocalizedText("BOOKS_RECORD", "Record");

			m_recordNewButton.transform.parent.SetActive(true);
			m_playNewButton.transform.parent.SetActive(false);
			m_useNewButton.transform.parent.SetActive(false);
			// The Don't Use button is shown only when no recording exists yet, and in that case
			// its label is set to Cancel further down.
			m_dontUseButton.transform.parent.SetActive(!currentClipExists);

			m_recordWidget.SetActive(false);
			m_requestWidget.SetActive(false);
			m_overwriteWidget.SetActive(false);
			m_unsavedWidget.SetActive(false);
			m_discardWidget.SetActive(false);
			m_diskFullWidget.SetActive(false);

			SetActive(true);

			if (currentClipExists)
			{
				// An existing recording is loaded now so PlayExistingClip can play it; without
				// one, recording starts immediately.
				string recordingPath = Recording.GetFullRecordingPath(m_pageIndex, m_paragraphIndex);
				m_existingClip = AudioRecorder.instance.LoadFromFile(recordingPath);
				m_dontUseText.text = GetLocalizedText("BOOKS_DONT_USE", "Don't Use");
			}
			else
			{
				m_existingClip = null;
				m_dontUseText.text = GetLocalizedText("BUTTON_CANCEL", "Cancel");
				RecordNewClip();
			}
		}

		public void Close()
		{
			CloseWindow();
		}

		public void UseExistingClip()
		{
			CloseWindow();
		}

		public void DontUseExistingClip()
		{
			CloseWindow();
		}

		public void PlayExistingClip()
		{
			Book.Audio.PlaySentence(m_existingClip);
		}

		public void RecordNewClip()
		{
			if (Permissions.CheckRecordAudio())
			{
				int freq = AudioRecorder.instance.GetRecordingFrequency();
				int channels = AudioRecorder.instance.GetRecordingChannels();
				// The size is estimated from the paragraph duration and the recorder's frequency
				// and channel count. If it exceeds free space, the disk-full prompt opens instead
				// of the recorder.
				ulong clipSize = Recording.CalculateApproximateSizeInBytes(m_duration, freq, channels);
				ulong freeSpace = DiskUtils.GetFreeSpaceInBytes();

				Debug.Log("Approximate clip size: " + DiskUtils.ToMegabytes(clipSize).ToString("0.00") + " MB");

				if (clipSize > freeSpace)
				{
					m_diskFullWidget.Open(OnDiskFullChoiceMade);
				}
				else
				{
					m_existingAudioWidget.SetActive(false);
					m_newAudioWidget.SetActive(false);
					m_oldNewPopup.SetActive(false);

					m_recordWidget.Open(m_duration, m_recordingText, m_originalClip, OnRecordWidgetFinished);
				}
			}
			else if (Application.platform == RuntimePlatform.Android)
			{
				AndroidPermissions permissions = Permissions.GetPermissionsObject<AndroidPermissions>();
				// Once permission has been asked for on Android, no second request is sent. The
				// user is shown a message instead, and OnSettingsOpenedAndroid retries recording
				// after the user returns from settings.
				if (permissions.DidRequestPermission(Permissions.RecordAudioPermission))
				{
					Debug.Log("already asked for permission, displaying message to user");
					m_requestWidget.SetActive(true);
					m_requestWidget.SetCallback(OnSettingsOpenedAndroid);
				}
				else
				{
					Debug.Log("asking user for permission");
					m_tryingToRecord = true;
					Permissions.RequestRecordAudio(OnRecordAudioPermissionRequestedAndroid);
				}
			}
			else if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				IosPermissions permissions = Permissions.GetPermissionsObject<IosPermissions>();
				string result = permissions.CheckRecordAudioDetailed();
				// Denied shows the message widget without a callback, NotDetermined asks the
				// system, and any other string is logged as an error with no further action.
				if (result == "Denied")
				{
					Debug.Log("permission already denied, displaying message to user");
					m_requestWidget.SetActive(true);
				}
				else if (result == "NotDetermined")
				{
					Debug.Log("asking user for permission");
					m_tryingToRecord = true;
					permissions.RequestRecordAudio(OnRecordAudioPermissionRequestedIos);
				}
				else
				{
					Debug.LogError("Got a bad response: " + result);
				}
			}
		}

		public void UseNewClip()
		{
			SaveClipToDisk();
		}

		public void PlayNewClip()
		{
			Book.Audio.PlaySentence(m_recordedClip);
		}

		public void AddWindowClosedListener(UnityAction onClosed)
		{
			m_onWindowClosed.AddListener(onClosed);
		}

		public void RemoveWindowClosedListener(UnityAction onClosed)
		{
			m_onWindowClosed.RemoveListener(onClosed);
		}

		private void SaveClipToDisk()
		{
			try
			{
				string recordingPath = Recording.GetFullRecordingPath(m_pageIndex, m_paragraphIndex);
				AudioRecorder.instance.SaveToFile(recordingPath, m_recordedClip);

				// The saved clip becomes the existing one, and the book switches to the mixed
				// recordable mode before the panel closes.
				m_existingClip = m_recordedClip;

				if (Book.Mode != Book.ReadMode.RecordableMixed)
				{
					Book.Mode = Book.ReadMode.RecordableMixed;
				}

				CloseWindow();
			}
			catch (Exception e)
			{
				// On failure the panel stays open. The disk-full prompt appears only when the
				// estimated size of the recorded clip is at least the free space.
				Debug.LogError("Caught exception trying to save file.\n" + e);

				ulong clipSize = Recording.CalculateApproximateSizeInBytes(m_recordedClip);

				if (clipSize >= DiskUtils.GetFreeSpaceInBytes())
				{
					m_diskFullWidget.Open(OnDiskFullChoiceMade);
				}
			}
		}

		private void CloseWindow()
		{
			// Page, paragraph and both clips are reset; duration, text and the original clip keep
			// their values until the next Open.
			m_pageIndex = 0;
			m_paragraphIndex = 0;
			m_existingClip = null;
			m_recordedClip = null;

			SetActive(false);

			if (m_onWindowClosed != null)
			{
				m_onWindowClosed.Invoke();
			}
		}

		/// <summary>
		/// Receives the record widget's result. A null clip means nothing usable was recorded, so
		/// the play and use buttons are hidden. Otherwise the clip plays at once and the record
		/// label becomes Re-record; when a saved recording exists, the Don't Use button is hidden.
		/// </summary>
		private void OnRecordWidgetFinished(AudioClip clip)
		{
			if (m_existingClip != null)
			{
				m_existingAudioWidget.SetActive(true);
			}
			m_newAudioWidget.SetActive(true);
			m_oldNewPopup.SetActive(true);

			m_recordedClip = clip;
			if (m_recordedClip != null)
			{
				Book.Audio.PlaySentence(m_recordedClip);

				m_recordText.text = GetLocalizedText("BOOKS_RERECORD", "Re-record");
				m_dontUseText.text = GetLocalizedText("BOOKS_DONT_USE", "Don't Use");

				m_playNewButton.transform.parent.SetActive(true);
				m_useNewButton.transform.parent.SetActive(true);

				if (m_existingClip != null)
				{
					m_dontUseButton.transform.parent.SetActive(false);
				}
			}
			else
			{
				m_playNewButton.transform.parent.SetActive(false);
				m_useNewButton.transform.parent.SetActive(false);
			}
		}

		/// <summary>
		/// Recording is retried only when the request came from RecordNewClip. A refusal is only
		/// logged, and the pending flag is cleared either way.
		/// </summary>
		private void OnRecordAudioPermissionRequestedAndroid(bool result)
		{
			if (result && m_tryingToRecord)
			{
				RecordNewClip();
			}
			else if (!result)
			{
				Debug.Log("y u no give me record permissions?!");
			}

			m_tryingToRecord = false;
		}

		private void OnRecordAudioPermissionRequestedIos(bool result)
		{
			if (result && m_tryingToRecord)
			{
				RecordNewClip();
			}
			else if (!result)
			{
				Debug.Log("y u no give me record permissions?!");
			}

			m_tryingToRecord = false;
		}

		private void OnOverwriteSelected(bool choice)
		{
			if (choice)
			{
				SaveClipToDisk();
			}
		}

		private void OnDiscardChoiceMade(bool choice)
		{
			if (choice)
			{
				CloseWindow();
			}
		}

		private void OnNewOldChoiceMade(bool choice)
		{
			if (choice)
			{
				SaveClipToDisk();
			}
			else
			{
				CloseWindow();
			}
		}

		/// <summary>
		/// Yes asks Recording to free space. With an estimate of 10 MB, clipSize doubles to 20 MB
		/// and the call receives 40 MB, four times the estimate. A failed clean shows the
		/// cannot-clean widget, and recording is not retried here.
		/// </summary>
		private void OnDiskFullChoiceMade(bool choice)
		{
			if (choice)
			{
				Debug.Log("perform clean up operation now");
				int freq = AudioRecorder.instance.GetRecordingFrequency();
				int channels = AudioRecorder.instance.GetRecordingChannels();
				ulong clipSize = Recording.CalculateApproximateSizeInBytes(m_duration, freq, channels);
				clipSize *= 2; // double the size for some wiggle room
				bool success = Recording.CleanUpRecordings(clipSize * 2);

				if (!success)
				{
					m_cantCleanWidget.SetActive(true);
				}
				else
				{
					Debug.Log("clean successful");
				}
			}
		}

		/// <summary>
		/// Runs after the user returns from the settings page. If permission is now granted, the
		/// message is hidden and recording starts over.
		/// </summary>
		private void OnSettingsOpenedAndroid()
		{
			Debug.Log("callback from opened settings");

			if (Permissions.CheckRecordAudio())
			{
				m_requestWidget.SetActive(false);
				RecordNewClip();
			}
		}

		/// <summary>
		/// Falls back to defaultValue when the lookup returns text wrapped in braces, such as
		/// "{KEY}"; any other result is used as is.
		/// </summary>
		private string GetLocalizedText(string key, string defaultValue)
		{
			string result = ContentApplication.GetLocalizatedText(key);
			if (result.StartsWith("{") && result.EndsWith("}"))
			{
				result = defaultValue;
			}
			return result;
		}
	}
}
