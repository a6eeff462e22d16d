/*
 * Hosts one BookPage under its own canvas and camera, and passes reading, restart and highlight
 * calls on to that page. As an IRenderTextureClient it reports its size and camera, and asks
 * Book.PageTurn to make a render texture before each turn and to release it before loading. When
 * the screen size changes, the canvas width is set again from its height and the UI aspect ratio.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using UnityEngine.Events;

namespace Acronym
{
    public class BookPageController : MonoBehaviour, IRenderTextureClient
    {
        public delegate void SetActivePageDelegate(BookPage page);
        /// <summary>
        /// Raised by SetActivePage after the page has been reparented and reset.
        /// </summary>
        public event SetActivePageDelegate OnSetActivePage;

        [SerializeField]
        Image bgImage;

        Camera cam;
        RectTransform rectTransform;
        Canvas canvas;
        BookPage activePage;
        bool available;

        const float ActivePageDepth = 3f;

        /// <summary>
        /// Refers to the child canvas's RectTransform, not this object's own, so the page and the
        /// size changes all apply to the canvas.
        /// </summary>
        public RectTransform RectTransform
        {
            get
            {
                if (rectTransform == null)
                {
                    rectTransform = Canvas.GetComponent<RectTransform>();
                }

                return rectTransform;
            }
        }

        public Camera Camera
        {
            get
            {
                if (cam == null)
                {
                    cam = GetComponentInChildren<Camera>();
                }

                return cam;
            }
        }

        public bool Available
        {
            get
            {
                return available;
            }
            set
            {
                available = value;
            }
        }

        public bool TutorialPage
        {
            get
            {
                return activePage.tutorialPage;
            }
        }

        /// <summary>
        /// The cast truncates the canvas rect width, so a width of 1023.7 gives 1023.
        /// </summary>
        int IRenderTextureClient.Width
        {
            get
            {
                return (int)Rect.width;
            }
        }

        int IRenderTextureClient.Height
        {
            get
            {
                return (int)Rect.height;
            }
        }

        Camera IRenderTextureClient.Camera
        {
            get
            {
                return Camera;
            }
        }

        Canvas Canvas
        {
            get
            {
                if (canvas == null)
                {
                    canvas = GetComponentInChildren<Canvas>();
                }

                return canvas;
            }
        }

        Rect Rect
        {
            get
            {
                return RectTransform.rect;
            }
        }

        /// <summary>
        /// Runs when the component is reset in the editor and makes the canvas RectTransform not
        /// editable.
        /// </summary>
        private void Reset()
        {
            RectTransform.hideFlags = HideFlags.NotEditable;
        }

        void Awake()
        {
            Book.UI.OnScreenSizeChanged += OnScreenSizeChangedListener;
        }

        /// <summary>
        /// Unsubscribes only when Book.UI still exists, then unloads and destroys the hosted page.
        /// </summary>
        private void OnDestroy()
        {
            if (Book.UI != null)
            {
                Book.UI.OnScreenSizeChanged -= OnScreenSizeChangedListener;
            }
            DestroyPage();
        }

        /// <summary>
        /// Places the page under the canvas at the origin with unit scale, whatever its earlier
        /// parent or transform was.
        /// </summary>
        public void SetActivePage(BookPage page)
        {
            activePage = page;
            activePage.RectTransform.SetParent(RectTransform);
            activePage.RectTransform.localScale = Vector3.one;
            activePage.RectTransform.localPosition = Vector3.zero;

            if (OnSetActivePage != null)
            {
                OnSetActivePage(page);
            }
        }

        public void SetBackgroundImage(Sprite sprite)
        {
            bgImage.sprite = sprite;
            bgImage.type = Image.Type.Tiled;
        }

        public void SetDepth(float depth)
        {
            Camera.depth = depth;
        }

        /// <summary>
        /// The render texture is created before the turn starts, for Book.PageTurn to use.
        /// </summary>
        public void TurnForward(float duration)
        {
            Book.PageTurn.CreateRenderTexture(this);
            Book.PageTurn.TurnForward(duration, null);
        }

        public void TurnBackward(float duration)
        {
            TurnBackward(duration, null);
        }

        public void TurnBackward(float duration, UnityAction onFinished)
        {
            Book.PageTurn.CreateRenderTexture(this);
            Book.PageTurn.TurnBackward(duration, onFinished);
        }

        public void DestroyPage()
        {
            if (activePage != null)
            {
                activePage.Unload();
                Destroy(activePage.gameObject);
            }
        }

        public void StartReading()
        {
            activePage.StartReading();
        }

        public void StopReading(float fadeDuration)
        {
            activePage.StopReading(fadeDuration, false);
        }

        public void Restart()
        {
            activePage.Restart();
        }

        public void RemoveRenderTexture()
        {
            Book.PageTurn.ReleaseRenderTexture(this);
        }

        public void ClearHighlights()
        {
            if (activePage != null)
            {
                activePage.ClearHighlights();
            }
        }

        public void SetCameraEnabled(bool state)
        {
            Camera.enabled = state;
        }

        public void Render()
        {
            Camera.Render();
        }

        /// <summary>
        /// Releases any render texture first, then runs the page's loader on this controller's
        /// layer and waits for it.
        /// </summary>
        public IEnumerator LoadAndInitialize(bool useResourcesInsteadOfAssetbundles)
        {
            RemoveRenderTexture();

            yield return StartCoroutine(activePage.LoadAndInitialize(gameObject.layer, useResourcesInsteadOfAssetbundles));
        }

        public bool ActivePageEquals(BookPage page)
        {
            return activePage == page;
        }

        private void OnScreenSizeChangedListener()
        {
            // Width follows height times the aspect ratio, so a height of 768 at an aspect ratio
            // of 1.5 gives a width of 1152.
            float newWidth = RectTransform.rect.height * Book.UI.AspectRatio;
            RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newWidth);
        }
    }
}
