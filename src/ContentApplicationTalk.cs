/*
 * Registers itself with ContentApplication while it exists. This lets loaded content show or hide
 * the overlay, resolve save paths per content, fetch localized text and hand control back to the
 * main menu when it finishes. A flag tracks the overlay state, so animators and objects are only
 * touched on a real change.
 */
using System.IO;
using LibraryContent;
using UnityEngine;

/// <summary>
/// Connects loaded library content to the application.
/// </summary>
public class ContentApplicationTalk : MonoBehaviour, IContentApplication
{
	[Tooltip("The book page loading type.")]
	[SerializeField]
	private BookPageLoadTypes bookPageLoadType;

	[Tooltip("The animators controlling the overlay for hiding and showing when animated.")]
	[SerializeField]
	private Animator[] overlayAnimators;

	[Tooltip("The game objects of the overlay for hiding and showing when not animated.")]
	[SerializeField]
	private GameObject[] overlayObjects;

	private bool contentFinishedLoading;

	[Tooltip("The showing animation bool parameter name.")]
	[SerializeField]
	private string showingAnimParamName = "IsShowing";

	/// <summary>
	/// Starts as false so that the ToggleOverlay(true) call in Awake actually runs and shows the
	/// overlay.
	/// </summary>
	private bool isOverlayShown = false;

	public bool IsOverlayShown
	{
		get
		{
			return isOverlayShown;
		}
	}

	public BookPageLoadTypes BookPageLoadType
	{
		get
		{
			return bookPageLoadType;
		}
	}

	public bool IsContentFinishedLoading
	{
		get
		{
			return contentFinishedLoading;
		}
		set
		{
			contentFinishedLoading = value;
		}
	}

	private string ContentPersistentRoot
	{
		get
		{
			return Path.Combine(Application.persistentDataPath, "Content");
		}
	}

	public IContentUserDataStore ContentUserDataStore
	{
		get
		{
			return null;
		}
	}

	private void Awake()
	{
		ContentApplication.SetImplementation(this);
		ToggleOverlay(true);
	}

	private void OnDestroy()
	{
		// Clears the registration so ContentApplication no longer refers to this destroyed
		// component.
		ContentApplication.SetImplementation(null);
	}

	private void ToggleOverlay(bool state)
	{
		// A repeated call with the same state returns here, so animator parameters and active
		// flags are set only once per change.
		if (isOverlayShown == state)
		{
			return;
		}

		isOverlayShown = state;
		if (overlayAnimators != null)
		{
			for (int i = 0; i < overlayAnimators.Length; i++)
			{
				if (overlayAnimators[i] != null)
				{
					overlayAnimators[i].SetBool(showingAnimParamName, state);
				}
			}
		}

		if (overlayObjects != null)
		{
			for (int i = 0; i < overlayObjects.Length; i++)
			{
				// Null entries are skipped, and objects already in the wanted state are left
				// alone.
				if (overlayObjects[i] != null && overlayObjects[i].activeSelf != state)
				{
					overlayObjects[i].SetActive(state);
				}
			}
		}
	}

	public bool ShowOverlay()
	{
		ToggleOverlay(true);
		return true;
	}

	public bool HideOverlay()
	{
		ToggleOverlay(false);
		return true;
	}

	public string GetPersistentDataPath(string filePath)
	{
		string contentName = ContentPlayer.ContentName;
		// A null or empty content name falls back to "unnamed". For example, "save.dat" with no
		// name resolves to the full path of persistentDataPath/Content/unnamed/save.dat.
		if (string.IsNullOrEmpty(contentName))
		{
			contentName = "unnamed";
		}
		string contentRoot = Path.Combine(ContentPersistentRoot, contentName);
		string combinedPath = Path.Combine(contentRoot, filePath);
		return Path.GetFullPath(combinedPath);
	}

	public void ReportRestart()
	{
	}

	public void ReportFinished()
	{
		// Sends the menu back to the page that ContentPlayer recorded before the content loaded.
		ObteNex.MainMenu.Instance.ChangePage(ContentPlayer.PageBeforeLoad);
	}

	public void ReportProgress(int progress, int maxProgress)
	{
	}

	public void ReportPerformance(float performance)
	{
	}

	public string GetLocalizatedText(string key)
	{
		return Localization.Localization.LT(key, true);
	}

	public void ReportSuccessful()
	{
	}

	public void ReportFailure()
	{
	}
}
