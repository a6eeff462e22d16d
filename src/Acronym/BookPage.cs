/*
 * Shows one book page: its background image, its dynamic images and the ordered list of BookText
 * paragraphs that are read aloud in turn. A controller first runs LoadAndInitialize, which picks
 * the camera zoom, loads the page texture and the images, then initializes each text. StartReading
 * begins the first text and passes OnTextFinishedReading as the callback, so each finished text
 * starts the next until the last one ends the page. Every texture made while loading is kept in
 * one list so that Unload can destroy them all.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Acronym
{
    /// <summary>
    /// Page component that tracks which paragraph is active and owns the textures it loads.
    /// </summary>
    [RequireComponent(typeof(RawImage))]
    [ExecuteInEditMode]
    public class BookPage : MonoBehaviour
    {
        /// <summary>
        /// Read by BookPageController.TutorialPage for whichever page is active.
        /// </summary>
        public bool tutorialPage = false;
        public List<BookText> texts = new List<BookText>();
        public List<UIDynamicImage> images = new List<UIDynamicImage>();
        /// <summary>
        /// Source of the page's own image bytes, loaded either from Resources or from the
        /// "bookResources" asset bundle.
        /// </summary>
        public ResourceReference bytesAsset;
        /// <summary>
        /// Chooses whether LoadAndInitialize asks the BookCameraZoomer for the wide or the narrow
        /// zoom.
        /// </summary>
        public bool WideScreenZoom = false;

        /// <summary>
        /// Paragraph currently being read; OnTextFinishedReading uses its index in texts to find
        /// the next one.
        /// </summary>
        BookText activeText;
        /// <summary>
        /// Created on first use by AddLoadedTexture and emptied by Unload; holds every texture this
        /// page must destroy.
        /// </summary>
        List<Texture2D> loadedTextures;
        RawImage image;
        RectTransform rectTransform;

        public RectTransform RectTransform
        {
            get
            {
                if (rectTransform == null)
                {
                    rectTransform = GetComponent<RectTransform>();
                }

                return rectTransform;
            }
        }

        RawImage Image
        {
            get
            {
                if (image == null)
                {
                    image = GetComponent<RawImage>();
                }

                return image;
            }
        }

        /// <summary>
        /// A text that is not in this page's list is ignored, so activeText stays unchanged.
        /// Otherwise every other non-null text loses its highlights before the given one becomes
        /// active.
        /// </summary>
        public void SetActiveText(BookText bookText)
        {
            if (texts.Contains(bookText))
            {
                foreach (BookText text in texts)
                {
                    if (text != null)
                    {
                        if (text != bookText)
                        {
                            // go through and clear highlights except for the book text we're focusing on
                            text.ClearHighlights();
                        }
                    }
                }

                activeText = bookText;
            }
        }

        /// <summary>
        /// Resets activeText to the first entry, even when that entry is null, so the next reading
        /// pass starts from the top.
        /// </summary>
        public void ClearHighlights()
        {
            if (texts.Count > 0)
            {
                activeText = texts[0];
            }

            foreach (BookText text in texts)
            {
                if (text != null)
                {
                    text.ClearHighlights();
                }
            }
        }

        /// <summary>
        /// Does nothing when the list is empty or its first entry is null, and ReadingStarted is
        /// then not reported to the panel.
        /// </summary>
        public void StartReading()
        {
            if (texts.Count > 0 && texts[0] != null)
            {
                activeText = texts[0];
                activeText.StartReading(OnTextFinishedReading);
                Book.UI.ReadBookPanel.ReadingStarted();
            }
        }

        /// <summary>
        /// A fadeDuration of zero or less stops the sentence audio at once; a positive value fades
        /// it out instead. Passing forcePageEnd runs the same end-of-page path as finishing the
        /// last text.
        /// </summary>
        public void StopReading(float fadeDuration, bool forcePageEnd)
        {
            if (fadeDuration <= 0f)
            {
                Book.Audio.StopSentence();
            }
            else
            {
                Book.Audio.FadeOutSentence(fadeDuration);
            }
            
            Book.Audio.StopWord();

            foreach (BookText text in texts)
            {
                if (text != null)
                {
                    text.StopReading();
                }
            }
            if (forcePageEnd)
            {
                OnPageFinished();
            }
        }

        /// <summary>
        /// Returns the page to its starting state: audio stops, highlights clear, draggables go
        /// back to their positions and tweens stop. In Screening mode reading is not started again.
        /// </summary>
        public void Restart()
        {
            Book.Audio.StopSentence();
            Book.Audio.StopWord();
            Book.Audio.StopEffects();

            foreach (BookText text in texts)
            {
                if (text != null)
                {
                    text.ClearHighlights();
                }
            }

            UIDraggable[] draggables = GetComponentsInChildren<UIDraggable>();

            foreach (UIDraggable draggable in draggables)
            {
                draggable.ResetPosition();
            }

            UIPlayTween[] tweens = GetComponentsInChildren<UIPlayTween>();

            foreach (UIPlayTween tween in tweens)
            {
                tween.Stop();
            }

            UIRandomSparkle[] sparkles = GetComponentsInChildren<UIRandomSparkle>();

            foreach (UIRandomSparkle sparkle in sparkles)
            {
                // Turning an enabled sparkle off and on again restarts it through its disable and
                // enable handlers; disabled sparkles are left off.
                if (sparkle.enabled == true)
                {
                    sparkle.enabled = false;
                    sparkle.enabled = true;
                }
            }

            if (Book.Mode != Book.ReadMode.Screening)
            {
                foreach (BookText text in texts)
                {
                    if (text != null)
                    {
                        text.StopReading();
                    }
                }

                // With an empty list, activeText keeps its earlier value and reading resumes on
                // that text if it is not null.
                if (texts.Count > 0)
                {
                    activeText = texts[0];
                }
                if (activeText != null)
                {
                    activeText.StartReading(OnTextFinishedReading);
                }
            }
        }

        /// <summary>
        /// Each texture made during loading is destroyed here; the controller calls this before it
        /// destroys the page object.
        /// </summary>
        public void Unload()
        {
            if (loadedTextures != null)
            {
                foreach (Texture2D texture in loadedTextures)
                {
                    Destroy(texture);
                }

                loadedTextures.Clear();
            }
        }

        /// <summary>
        /// Coroutine that the controller must finish before reading starts, since texts are
        /// initialized only after all images have loaded. The BookCameraZoomer is found below this
        /// object's grandparent.
        /// </summary>
        public IEnumerator LoadAndInitialize(int layer, bool useResourcesInsteadOfAssetbundles)
        {

            if (WideScreenZoom == true)
            {
                this.gameObject.transform.parent.parent.gameObject.GetComponentInChildren<BookCameraZoomer>().CameraZoomWide();

            }
            else
            {
                this.gameObject.transform.parent.parent.gameObject.GetComponentInChildren<BookCameraZoomer>().CameraZoomNarrow();

            }

            if (useResourcesInsteadOfAssetbundles)
            {
                var request = bytesAsset.LoadAsync();
                // Yields one frame at a time until the asynchronous load completes.
                while (!request.isDone)
                {
                    yield return null;
                }

                TextAsset bytes = (TextAsset)request.asset;

                if (bytes != null)
                {
                    // The 2x2 size is only a starting size; LoadImage resizes the texture to the
                    // decoded image.
                    Texture2D texture = new Texture2D(2, 2, TextureFormat.RGB24, false);
                    if (texture.LoadImage(bytes.bytes))
                    {

                        Image.texture = texture;
                        AddLoadedTexture(texture);
                    }
                    else
                    {
                        Debug.LogWarning("Unable to load texture!");
                        // A texture that fails to decode is destroyed at once, because it never
                        // goes into loadedTextures for Unload to free.
                        Destroy(texture);
                    }
                }
            }
            else
            {
                var request = bytesAsset.LoadAsync_AB("bookResources", "bytes");
                while (!request.isDone)
                {
                    yield return null;
                }

                TextAsset bytes = (TextAsset)request.asset;

                if (bytes != null)
                {
                    Texture2D texture = new Texture2D(2, 2, TextureFormat.RGB24, false);
                    if (texture.LoadImage(bytes.bytes))
                    {

                        Image.texture = texture;
                        AddLoadedTexture(texture);
                    }
                    else
                    {
                        Debug.LogWarning("Unable to load texture!");
                        Destroy(texture);
                    }
                }
            }

            foreach (UIDynamicImage image in images)
            {
                if (image != null)
                {
                    // Images load one after another, each waiting for the previous coroutine to
                    // finish.
                    yield return StartCoroutine(image.LoadImage(useResourcesInsteadOfAssetbundles));
                    if (image.LoadedTexture != null)
                    {
                        AddLoadedTexture(image.LoadedTexture);
                    }
                }
            }

            foreach (BookText text in texts)
            {
                if (text != null)
                {
                    text.Initialize(this);
                }
            }

            // The layer is applied last so that objects created during loading are included too.
            RectTransform.SetLayerRecursively(layer);
            yield return null;
        }

        /// <summary>
        /// Returns the position of the first matching entry, or -1 when the text is not on this
        /// page.
        /// </summary>
        public int GetParagraphIndex(BookText text)
        {
            if (texts.Contains(text))
            {
                return texts.IndexOf(text);
            }

            return -1;
        }

        void AddLoadedTexture(Texture2D texture)
        {
            if (loadedTextures == null)
            {
                loadedTextures = new List<Texture2D>();
            }

            loadedTextures.Add(texture);
        }

        /// <summary>
        /// Callback handed to each text; it advances one entry. If activeText is not in the list,
        /// IndexOf gives -1, so entry 0 starts next. With 3 texts and index 2, 3 &lt; 3 fails and
        /// the page finishes. A null entry logs a warning and starts no further text, so the page
        /// end is not reached.
        /// </summary>
        private void OnTextFinishedReading()
        {
            int index = texts.IndexOf(activeText);

            if ((index + 1) < texts.Count)
            {
                activeText = texts[index + 1];
                if (activeText != null)
                {
                    activeText.StartReading(OnTextFinishedReading);
                }
                else
                {
                    Debug.LogWarning("Found a null BookText asset at index [" + (index + 1) + "] on page " +  gameObject.name + ". " + 
                        "Please remove the null reference from the" + "\"Texts\" field of this page.");
                }
            }
            else
            {
                OnPageFinished();
            }
        }

        //Book publishers want certain pages(usually first few pages) to be clearly connected with progress bar reaching full completion.
        public void ClickedCloseBook()
        {
            LibraryContent.ContentApplication.ReportFinished();
        }

        /// <summary>
        /// Marks reading done on the panel, highlights its next button and calls
        /// TurnOffForVideoCapture.NextPage.
        /// </summary>
        private void OnPageFinished()
        {
            Book.UI.ReadBookPanel.ReadingDone();
            Book.UI.ReadBookPanel.HighlightNextButton();

            TurnOffForVideoCapture.NextPage();
        }
    }
}
