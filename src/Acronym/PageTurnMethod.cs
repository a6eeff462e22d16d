/*
 * Switches a book reader between button navigation and a page-curl view, and routes page requests
 * to whichever one is active. Start runs a coroutine that waits each frame until Book.Loader
 * exists with pages and PageCurlDouble, when assigned, reports it is initialized. Only then is the
 * inspector Method applied and isInitialized set; after that, OnValidate re-applies inspector
 * edits during play. The ApplyMethod setter switches only when the value changes, and its getter
 * treats an unset value as Buttons.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Acronym
{
	public class PageTurnMethod : MonoBehaviour
	{
		public enum TurnMethod
		{
			Buttons,
			PageCurlDouble
		}

		[Header("Debug GUI")]
		[SerializeField]
		private bool ShowGui = true;

		[SerializeField]
		private Rect ScreenRect = new Rect(0, 0.35f, 0.2f, 0.1f);

		[SerializeField]
		private TurnMethod Method;

		[SerializeField]
		private Panel_ReadBook ReadBookPanel;

		[SerializeField]
		private BookPageCurlSupervisor PageCurlDouble;

		[SerializeField]
		private System.Collections.Generic.List<TurnMethod> AvailableMethods;

		private bool isInitialized;

		public void PreviousPage()
		{
			LoadPage(Book.Loader.CurrentPageIndex - 1);
		}

		public void NextPage()
		{
			LoadPage(Book.Loader.CurrentPageIndex + 1);
		}

		/// <summary>
		/// Does nothing for the current page index. Before initialization ApplyMethod reads as
		/// Buttons, so early calls go through the loader.
		/// </summary>
		public void LoadPage(int index)
		{
			if(index != Book.Loader.CurrentPageIndex)
			{
				switch(ApplyMethod)
				{
					case TurnMethod.Buttons:
						Book.Loader.LoadPageFromThumbnail(index);
						break;

					case TurnMethod.PageCurlDouble:
						PageCurlDouble.MoveToPage(index);
						break;
				}
			}
		}

		private void Reset()
		{
			foreach(TurnMethod method in System.Enum.GetValues(typeof(TurnMethod)))
			{
				AvailableMethods.Add(method);
			}
		}

		private void Start()
		{
			StartCoroutine(InitializeMethod());
		}

		private void OnValidate()
		{
			if(Application.isPlaying && isInitialized)
			{
				ApplyMethod = Method;
			}
		}

		private TurnMethod? __applyMethod;
		private TurnMethod ApplyMethod
		{
			get { return __applyMethod ?? TurnMethod.Buttons; }
			set
			{
				if(value != __applyMethod)
				{
					__applyMethod = value;

					switch(ApplyMethod)
					{
						// SHOW NAVIGATION BUTTONS
						case TurnMethod.Buttons:
							EnableButtons(true, true);
							EnablePageCurlDouble(false);
							break;

						// HIDE NAVIGATION BUTTONS
						case TurnMethod.PageCurlDouble:
							EnableButtons(false, false);
							EnablePageCurlDouble(true);
							break;
					}
				}
			}
		}

		private System.Collections.IEnumerator InitializeMethod()
		{
			while(Book.Loader == null || Book.Loader.PageCount <= 0 || (PageCurlDouble != null && !PageCurlDouble.IsInitialized))
			{
				yield return new WaitForEndOfFrame();
			}

			ApplyMethod = Method;
			isInitialized = true;
		}

		/// <summary>
		/// The two nav-button calls are ordered so that the last one matches the state
		/// NavButtonsEnabled reported, leaving that state as it was once the new disable flags are
		/// set.
		/// </summary>
		private void EnableButtons(bool prevButtonEnabled, bool nextButtonEnabled)
		{
			ReadBookPanel.DisablePreviousButton = !prevButtonEnabled;
			ReadBookPanel.DisableNextButton = !nextButtonEnabled;
			if(ReadBookPanel.NavButtonsEnabled)
			{
				ReadBookPanel.DisableNavButtons(true);
				ReadBookPanel.EnableNavButtons(true);
			}
			else
			{
				ReadBookPanel.EnableNavButtons(true);
				ReadBookPanel.DisableNavButtons(true);
			}
		}

		private void EnablePageCurlDouble(bool enabled)
		{
			if(PageCurlDouble != null)
			{
				PageCurlDouble.gameObject.SetActive(enabled);
			}
		}

	}
}
