/*
 * Gives access to the book's UI panels and canvas. When no serialized reference is set, each panel
 * is found among the children, inactive ones included. Awake sets which panels start visible, and
 * Update polls the screen size and raises OnScreenSizeChanged when it differs.
 */
using UnityEngine;

namespace Acronym
{
	public class UI : MonoBehaviour
	{
		[SerializeField]
		private Panel_ReadBook readBookPanel;
		[SerializeField]
		private Panel_Record recordPanel;
		[SerializeField]
		private Panel_Loading loadingPanel;
		[SerializeField]
		private Panel_InterstitialLoad interstitialLoadPanel;

		private Panel_Error errorPanel;
		private Canvas canvas;

		/// <summary>
		/// Both start at zero, so the first Update with a real screen size raises
		/// OnScreenSizeChanged.
		/// </summary>
		float lastScreenWidth;
		float lastScreenHeight;

		public Panel_ReadBook ReadBookPanel
		{
			get
			{
				if (readBookPanel == null)
				{
					readBookPanel = GetComponentInChildren<Panel_ReadBook>(true);
				}

				return readBookPanel;
			}
		}

		public Panel_Record RecordPanel
		{
			get
			{
				if (recordPanel == null)
				{
					recordPanel = GetComponentInChildren<Panel_Record>(true);
				}

				return recordPanel;
			}
		}

		public Panel_Loading LoadingPanel
		{
			get
			{
				if (loadingPanel == null)
				{
					loadingPanel = GetComponentInChildren<Panel_Loading>(true);
				}

				return loadingPanel;
			}
		}

		public Panel_InterstitialLoad InterstitialLoadPanel
		{
			get
			{
				interstitialLoadPanel = interstitialLoadPanel != null ? interstitialLoadPanel : GetComponentInChildren<Panel_InterstitialLoad>(true);
				return interstitialLoadPanel;
			}
		}

		public Panel_Error ErrorPanel
		{
			get
			{
				if (errorPanel == null)
				{
					errorPanel = GetComponentInChildren<Panel_Error>(true);
				}

				return errorPanel;
			}
		}

		public Canvas Canvas
		{
			get
			{
				if (canvas == null)
				{
					canvas = GetComponent<Canvas>();
				}

				return canvas;
			}
		}

		public Camera Camera
		{
			get { return Canvas.worldCamera; }
		}

		public float AspectRatio
		{
			// Width over height, for example 1920/1080 ≈ 1.78; the cast keeps the integer division
			// from truncating to 1.
			get { return (float)Screen.width / Screen.height; }
		}

		/// <summary>
		/// This is a plain delegate field, so an assignment with = replaces earlier subscribers.
		/// Update checks it for null before calling it.
		/// </summary>
		public UnityEngine.Events.UnityAction OnScreenSizeChanged;

		private void Awake()
		{
			ReadBookPanel.SetActive(true);
			LoadingPanel.SetActive(false);
			RecordPanel.SetActive(false);
			InterstitialLoadPanel.SetActive(false);
		}

		private void Update()
		{
			if (Screen.width != lastScreenWidth || Screen.height != lastScreenHeight)
			{
				lastScreenWidth = Screen.width;
				lastScreenHeight = Screen.height;
				if (OnScreenSizeChanged != null)
				{
					OnScreenSizeChanged();
				}
			}
		}
	}
}
