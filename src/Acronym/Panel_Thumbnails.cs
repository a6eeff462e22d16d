/*
 * Shows a horizontal strip of page thumbnails that slides in with a position tween, pauses the
 * book while open and centres the current page. Initialize must run before Show, since Show walks
 * the thumbnail array that Initialize builds. Hide resumes the book and plays the tween backwards,
 * and the panel is deactivated only when that reverse tween finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Acronym
{
	public class Panel_Thumbnails : Panel_Base, IPointerClickHandler
	{
		[SerializeField]
		private GameObject thumbnailPrefab;
		[SerializeField]
		private ScrollRect scrollRect;
		[SerializeField]
		private RectTweenPosition positionTween;
		[SerializeField]
		private Image image;

		private RectTransform scrollRectTransform;
		private RectTransform gridRectTransform;
		private RectTransform contentRect;
		private GridLayoutGroup grid;

		private UIThumbnail[] thumbnails;
		private bool started = false;

		private void Start()
		{
			// Show or Initialize can call Start early, so the flag keeps the setup from running
			// twice.
			if (started)
			{
				return;
			}

			positionTween.Sample(0.0f);

			contentRect = scrollRect.content;
			grid = contentRect.GetComponent<GridLayoutGroup>();
			scrollRectTransform = scrollRect.GetComponent<RectTransform>();
			gridRectTransform = grid.GetComponent<RectTransform>();

			started = true;
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			Hide();
		}

		public void Show()
		{
			if (!started)
			{
				Start();
			}

			Book.Pause();

			SetActive(true);

			// A padding of half the viewport minus half a cell lets the first and last thumbnails
			// sit in the middle. For example, a 1000-wide viewport with 200-wide cells gives 400
			// on each side.
			grid.padding.left = (int)((scrollRectTransform.rect.width * 0.5f) - (grid.cellSize.x * 0.5f));
			grid.padding.right = grid.padding.left;
			grid.CalculateLayoutInputHorizontal();

			image.enabled = true;

			// Removed so that the end of the forward tween does not deactivate the panel that was
			// just shown.
			positionTween.onFinishedEvent.RemoveListener(OnTweenFinished);
			positionTween.PlayForward();

			scrollRect.horizontalNormalizedPosition = 0.0f;

			int currentPage = Book.Loader.CurrentPageIndex;
			for (int i = 0; i < thumbnails.Length; i++)
			{
				if (i == currentPage)
				{
					thumbnails[i].Highlight();

					RectTransform rect = thumbnails[i].GetComponent<RectTransform>();

					// widthSize is the scrollable span. The thumbnail's local x, from -widthSize/2
					// to +widthSize/2, is mapped to 0..widthSize and then to 0..1 to centre the
					// current page. With one page there is no span and the strip stays at 0.
					float widthSize = contentRect.rect.width - (grid.padding.left + grid.padding.right + grid.cellSize.x);
					// For example, a widthSize of 800 maps local x 0 to 400, giving a normalized
					// position of 0.5.
					float newValue = HelperExtensions.ConvertRange(rect.localPosition.x, -widthSize * 0.5f, widthSize * 0.5f, 0.0f, widthSize);
					scrollRect.horizontalNormalizedPosition = widthSize > 0.0f ? newValue / widthSize : 0.0f;
				}
				else
				{
					thumbnails[i].Unhighlight();
				}
			}
		}

		public void Hide()
		{
			Book.Resume();

			image.enabled = false;

			// Removing before adding keeps the handler registered only once, however often Hide is
			// called.
			positionTween.onFinishedEvent.RemoveListener(OnTweenFinished);
			positionTween.onFinishedEvent.AddListener(OnTweenFinished);
			positionTween.PlayReverse();
		}

		public void Initialize(Sprite[] sprites)
		{
			if (!started)
			{
				Start();
			}

			// The grid sits on the content rect, so this clears the same transform that the new
			// thumbnails are parented to.
			HelperExtensions.DestroyAllChildren(gridRectTransform);

			thumbnails = new UIThumbnail[sprites.Length];

			for (int i = 0; i < sprites.Length; i++)
			{
				GameObject thumbnailGo = Instantiate(thumbnailPrefab);
				thumbnailGo.name = "Thumbnail_" + i.ToString("00");
				RectTransform rectTransform = thumbnailGo.GetComponent<RectTransform>();
				rectTransform.SetParent(contentRect, false);
				rectTransform.localScale = Vector3.one;
				UIThumbnail uiThumbnail = thumbnailGo.GetComponent<UIThumbnail>();
				uiThumbnail.Initialize(sprites[i], i);
				thumbnails[i] = uiThumbnail;
			}
		}

		private void OnTweenFinished()
		{
			SetActive(false);
		}
	}
}
