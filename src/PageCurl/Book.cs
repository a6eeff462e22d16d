namespace PageCurl
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// A book of page textures whose corner can be dragged to curl a page. A drag is led by one
    /// Conductor at a time: a Teaser, or the book itself when a hotspot starts a user drag. The four
    /// page graphics show textures only while a curl is in progress. A release past the spine turns
    /// the page, otherwise the page falls back.
    /// </summary>
    public class Book : MonoBehaviour
    {
        /// <summary>
        /// Signature of DragRightPageToPoint and DragLeftPageToPoint.
        /// </summary>
        public delegate void DragPageToPointDelegate(Vector3 point);

        /// <summary>
        /// The page textures in reading order.
        /// </summary>
        public Texture[] bookPages = new Texture[0];

        /// <summary>
        /// Index of the right page of the open spread; the left page is the one before it.
        /// </summary>
        public int currentPage;

        /// <summary>
        /// Whether a user drag may start.
        /// </summary>
        public bool interactable = true;

        /// <summary>
        /// Seconds the released page takes to fall back or to finish turning.
        /// </summary>
        public float releaseTime = 0.3f;

        /// <summary>
        /// Curl graphics: the back and front of the turning page, and the pages beside and under it.
        /// </summary>
        public RawImage Left, LeftNext, Right, RightNext;

        private bool dragRight;
        private Vector3 corner;
        private Vector3 releaseFrom;
        private float releaseTimer;

        /// <summary>
        /// Who leads the current drag; null when nobody does.
        /// </summary>
        public MonoBehaviour Conductor { get; set; }

        /// <summary>
        /// Whether a page corner is being dragged.
        /// </summary>
        public bool IsPageDragging { get; private set; }

        /// <summary>
        /// Whether a released page is still falling back or turning.
        /// </summary>
        public bool IsActive { get; private set; }

        /// <summary>
        /// Number of pages in the book.
        /// </summary>
        public int TotalPageCount
        {
            get { return bookPages.Length; }
        }

        /// <summary>
        /// Bottom right corner of the book, in its local space.
        /// </summary>
        public Vector3 EndBottomRight
        {
            get { Rect r = ((RectTransform)transform).rect; return new Vector3(r.xMax, r.yMin); }
        }

        /// <summary>
        /// Bottom left corner of the book, in its local space.
        /// </summary>
        public Vector3 EndBottomLeft
        {
            get { Rect r = ((RectTransform)transform).rect; return new Vector3(r.xMin, r.yMin); }
        }

        /// <summary>
        /// Top of the spine, in the book's local space.
        /// </summary>
        public Vector3 SpineTop
        {
            get { Rect r = ((RectTransform)transform).rect; return new Vector3(r.center.x, r.yMax); }
        }

        /// <summary>
        /// Drags the corner of the right page to a point in the book's local space.
        /// </summary>
        public void DragRightPageToPoint(Vector3 point)
        {
            DragPageToPoint(true, point);
        }

        /// <summary>
        /// Drags the corner of the left page to a point in the book's local space.
        /// </summary>
        public void DragLeftPageToPoint(Vector3 point)
        {
            DragPageToPoint(false, point);
        }

        /// <summary>
        /// Starts a user drag of the right page, which follows the pointer; a hotspot's BeginDrag
        /// calls it.
        /// </summary>
        public void DragRightPageToPointer()
        {
            if (!interactable || IsActive)
            {
                return;
            }

            Conductor = this;
            DragPageToPoint(true, PointerPoint());
        }

        /// <summary>
        /// Lets go of the dragged page, which then turns or falls back.
        /// </summary>
        public void ReleasePage()
        {
            if (!IsPageDragging)
            {
                return;
            }

            IsPageDragging = false;
            IsActive = true;
            releaseFrom = corner;
            releaseTimer = 0f;
        }

        private void DragPageToPoint(bool right, Vector3 point)
        {
            if (!IsPageDragging)
            {
                if (IsActive || (right ? currentPage >= TotalPageCount : currentPage <= 0))
                {
                    return;
                }

                dragRight = right;
                IsPageDragging = true;
                Show(Right, right ? currentPage : currentPage - 2);
                Show(Left, right ? currentPage + 1 : currentPage - 1);
                Show(RightNext, right ? currentPage + 2 : currentPage);
                Show(LeftNext, right ? currentPage - 1 : currentPage - 3);
            }

            corner = point;
        }

        private void Show(RawImage graphic, int page)
        {
            if (graphic != null)
            {
                graphic.texture = (page >= 0 && page < bookPages.Length) ? bookPages[page] : null;
            }
        }

        private Vector3 PointerPoint()
        {
            return transform.InverseTransformPoint(Input.mousePosition);
        }

        private void Update()
        {
            if (IsPageDragging && Conductor == this)
            {
                corner = PointerPoint();
            }

            if (IsActive)
            {
                bool turns = dragRight ? corner.x < SpineTop.x : corner.x > SpineTop.x;
                Vector3 start = dragRight ? EndBottomRight : EndBottomLeft;
                Vector3 end = dragRight ? EndBottomLeft : EndBottomRight;
                releaseTimer += Time.deltaTime;
                corner = Vector3.Lerp(releaseFrom, turns ? end : start, releaseTimer / releaseTime);
                if (releaseTimer >= releaseTime)
                {
                    IsActive = false;
                    if (turns)
                    {
                        currentPage += dragRight ? 2 : -2;
                    }

                    Show(Left, -1);
                    Show(LeftNext, -1);
                    Show(Right, -1);
                    Show(RightNext, -1);
                    if (Conductor == this)
                    {
                        Conductor = null;
                    }
                }
            }
        }
    }
}
