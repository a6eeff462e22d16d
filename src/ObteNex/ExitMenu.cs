/*
 * Handles the exit and launcher dialogs: Escape opens the exit dialog, and a second Escape quits,
 * except on iPhone and tvOS. The home button opens the launcher dialog when the launcher is
 * installed, and otherwise the exit dialog where quitting is allowed. Opening a dialog records the
 * current UI selection, and CloseDialog restores it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ObteNex
{
	/// <summary>
	/// Controls the exit menu. The user can press Escape to bring up the exit dialog.
	/// </summary>
	public class ExitMenu : MonoBehaviour
	{
		[SerializeField]
		private GameObject exitDialog;
		
		[SerializeField]
		private GameObject launcherDialog;

		[SerializeField]
		private Button homeButton;

		[SerializeField]
		private Selectable defaultExitSelectable;
		
		[SerializeField]
		private Selectable defaultLauncherSelectable;

		/// <summary>
		/// Selection that was active before a dialog opened. It is cleared once restored, so it is
		/// reselected only once.
		/// </summary>
		private Selectable previousSelectable = null;
		
		private bool exitDialogOpen = false;
		private bool launcherDialogOpen = false;

		static string LauncherUrlScheme = "com.galdevel.learnandplay.launcher";
		static string LauncherMessage = "Talk?";

		private bool AllowUserQuit {
			get {
				// Disable exit Escape dialog for iOS and tvOS
				return Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.tvOS;
			}
		}

		private void Awake()
		{
			UrlSchemePlugin.UrlScheme.Initialize();

			// The flags follow each dialog's initial active state, so a dialog left active in the
			// scene counts as open.
			exitDialogOpen = exitDialog.activeSelf;
			launcherDialogOpen = launcherDialog.activeSelf;

			// When neither launching nor quitting is possible, the button is disabled and its
			// listener is never added.
			if (!IsLauncherInstalled() && !AllowUserQuit) {
				// Disable the home button if not able to launch or quit.
				homeButton.interactable = false;
				return;
			}

			homeButton.onClick.AddListener(HomeButtonOnClick);
		}

		private void Update()
		{
			if (AllowUserQuit) {
				if (Input.GetKeyDown(KeyCode.Escape)) {
					if (!exitDialogOpen) {
						SavePreviousSelectable();
						DisplayExitDialog();
					} else {
						// A second Escape while the exit dialog is open quits at once.
						ExitApplication();
					}
				}
			}
		}

		public static bool IsLauncherInstalled()
        {
			return UrlSchemePlugin.UrlScheme.HasInstalled(LauncherUrlScheme);
		}
		
		private void HomeButtonOnClick()
        {
			if (IsLauncherInstalled()) {
				DisplayLauncherDialog();
			} else if (AllowUserQuit) {
				DisplayExitDialog();
			}
		}

		private void SavePreviousSelectable()
        {
			GameObject currentSelectedObject = EventSystem.current.currentSelectedGameObject;
			if (currentSelectedObject != null) {
				previousSelectable = currentSelectedObject.GetComponent<Selectable>();
			} else {
				previousSelectable = null;
			}
		}

		private void RestorePreviousSelectable()
        {
			if (previousSelectable != null) {
				// Causes warning in the Unity editor if the previous selectable cannot be selected.  Fix by making previous selectable selectable.
				previousSelectable.Select();
				previousSelectable = null;
			}
		}

		private void DisplayExitDialog()
        {
			// Saved before the default selection below replaces the current one.
			SavePreviousSelectable();
			exitDialog.SetActive(true);
			exitDialogOpen = true;

			if (defaultExitSelectable != null) {
                defaultExitSelectable.Select();
            }
        }

		private void DisplayLauncherDialog()
		{
			SavePreviousSelectable();
			launcherDialog.SetActive(true);
			launcherDialogOpen = true;

			if (defaultLauncherSelectable != null) {
				defaultLauncherSelectable.Select();
			}
		}

		public void RunLauncherApplication()
		{
            // The dialogs are closed and the selection restored before the launcher is opened.
            CloseDialog();

			UrlSchemePlugin.UrlScheme.OpenLauncher(LauncherUrlScheme, LauncherMessage);
		}

		public void ExitApplication() {
			// Callback when user confirms application quit
			Application.Quit();
		}
		
		/// <summary>
		/// Closes whichever dialogs are open, so it serves as the cancel callback for either
		/// dialog.
		/// </summary>
		public void CloseDialog() {
			if (exitDialogOpen) {
				exitDialog.SetActive(false);
				exitDialogOpen = false;
			}
			if (launcherDialogOpen) {
				launcherDialog.SetActive(false);
				launcherDialogOpen = false;
			}

			RestorePreviousSelectable();
		}
	}
}
