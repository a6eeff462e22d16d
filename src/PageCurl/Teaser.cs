/*
 * Periodically lifts a corner of the controlled Book's page to hint that it can be turned. Update
 * counts idle time while the book is interactable and no curl or drag is in progress, then
 * StartTeasing picks the right or left page according to Mode. The Tease coroutine takes the
 * book's Conductor slot, drags the corner out, holds it, releases it and gives the slot back. Each
 * phase of the coroutine checks Conductor, so another controller taking the slot cuts the tease
 * short.
 */
namespace PageCurl
{
    using System.Collections;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    [RequireComponent(typeof(Book))]
    public class Teaser : MonoBehaviour
    {
        public FlipMode Mode = FlipMode.RightToLeft;
        public Book ControlledBook;
        public float Timer;
        /// <summary>
        /// True from the start of a Tease coroutine until it finishes or the component is disabled.
        /// While set, it blocks a second tease and holds Timer at 0.
        /// </summary>
        private bool isTeasing;
        /// <summary>
        /// Set once a tease starts, so later waits use RepeatTime instead of IdleTime. Cleared
        /// whenever interaction is blocked.
        /// </summary>
        private bool idleTeasing;
        [Range(1, 30)]
        public float IdleTime = 5f;
        [Range(1, 30)]
        public float RepeatTime = 5f;
        [Range(0.1f, 2)]
        public float TeaseMoveTime = .5f;
        [Range(0.1f, 2)]
        public float TeaseHoldTime = .5f;
        [Range(0, 1)]
        public float PageTeaseX = .2f;
        [Range(0, 1)]
        public float PageTeaseY = .15f;

        [Header("Runtime Debug")]
        public bool IsActive = true;

        private void Reset()
        {
            this.ControlledBook = this.GetComponent<Book>();
        }

        private void Awake()
        {
            if (this.ControlledBook == null)
            {
                this.ControlledBook = this.GetComponent<Book>();
            }

            // IsActive is switched on at every wake, whatever value was saved in the inspector.
            this.IsActive = true;
        }

        private void OnDisable()
        {
            this.EnablePageRaycasting();
            this.Timer = 0;
            // The page is released and the slot cleared only when this teaser owns it, which
            // leaves another controller's drag alone.
            if (this.ControlledBook.Conductor == this)
            {
                this.ControlledBook.ReleasePage();
                this.ControlledBook.Conductor = null;
            }

            this.isTeasing = false;
        }

        private void Update()
        {
            // Interaction is blocked when the teaser is off, the book is not interactable, or
            // someone else is dragging. This branch also resets idleTeasing, so the next wait uses
            // IdleTime again.
            if (!this.IsActive || !this.ControlledBook.interactable || (this.ControlledBook.IsPageDragging && this.ControlledBook.Conductor != this))
            {
                this.Timer = 0;
                this.idleTeasing = false;
            }
            else if (this.IsPageCurlActive || this.isTeasing)
            {
                this.Timer = 0;
            }
            else
            {
                this.Timer += Time.deltaTime;
                if (this.Timer > (this.idleTeasing ? this.RepeatTime : this.IdleTime))
                {
                    this.StartTeasing();
                }
            }
        }

        public void StartTeasing()
        {
            switch (this.Mode)
            {
                case FlipMode.RightToLeft:
                    this.TeaseRightPage();
                    break;
                default:
                    this.TeaseLeftPage();
                    break;
            }
        }

        public void TeaseRightPage()
        {
            if (this.isTeasing)
            {
                return;
            }

            // There is nothing to lift once currentPage has reached TotalPageCount.
            if (this.ControlledBook.currentPage >= this.ControlledBook.TotalPageCount)
            {
                return;
            }

            this.idleTeasing = true;
            // The target lies PageTeaseX of the way from the bottom-right corner toward the
            // bottom-left, and PageTeaseY of the way up toward the spine top. With x running from
            // 400 to -400 and PageTeaseX 0.2, x is 240. With y running from -300 to 300 and
            // PageTeaseY 0.15, y is -210.
            var target = Mathf.Lerp(
                this.ControlledBook.EndBottomRight.x,
                this.ControlledBook.EndBottomLeft.x,
                this.PageTeaseX);

            var targetY = Mathf.Lerp(
                this.ControlledBook.EndBottomRight.y,
                this.ControlledBook.SpineTop.y,
                this.PageTeaseY);

            this.StartCoroutine(this.Tease(
                this.ControlledBook.EndBottomRight,
                new Vector3(target, targetY),
                this.TeaseMoveTime,
                this.ControlledBook.DragRightPageToPoint));
        }

        public void TeaseLeftPage()
        {
            if (this.isTeasing)
            {
                return;
            }

            // The left page can only be lifted when currentPage is above 0.
            if (this.ControlledBook.currentPage <= 0)
            {
                return;
            }

            this.idleTeasing = true;
            var target = Mathf.Lerp(
                this.ControlledBook.EndBottomLeft.x,
                this.ControlledBook.EndBottomRight.x,
                this.PageTeaseX);

            var targetY = Mathf.Lerp(
                this.ControlledBook.EndBottomLeft.y,
                this.ControlledBook.SpineTop.y,
                this.PageTeaseY);

            this.StartCoroutine(this.Tease(
                this.ControlledBook.EndBottomLeft,
                new Vector3(target, targetY),
                this.TeaseMoveTime,
                this.ControlledBook.DragLeftPageToPoint));
        }

        private IEnumerator Tease(
            Vector3 start, 
            Vector3 target, 
            float duration,
            Book.DragPageToPointDelegate dragPageToPoint)
        {
            this.isTeasing = true;
            // The page graphics stop receiving raycasts during the tease, so pointer input cannot
            // land on them mid-animation.
            this.DisablePageRaycasting();
            float time = 0;
            this.ControlledBook.Conductor = this;
            // Moves the corner linearly from start to target over duration seconds, one step per
            // frame.
            while (time < duration && this.ControlledBook.Conductor == this)
            {
                time += Time.deltaTime;
                var t = Mathf.Clamp01(time / duration);
                var point = Vector3.Lerp(start, target, t);
                dragPageToPoint(point);
                yield return new WaitForEndOfFrame();
            }

            time = 0;
            while (time < this.TeaseHoldTime && this.ControlledBook.Conductor == this)
            {
                time += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            // After releasing, the next loop waits for as long as the book reports IsActive and
            // this teaser still owns the slot.
            if (this.ControlledBook.Conductor == this)
            {
                this.ControlledBook.ReleasePage();
            }

            while (this.ControlledBook.IsActive && this.ControlledBook.Conductor == this)
            {
                yield return new WaitForEndOfFrame();
            }

            this.EnablePageRaycasting();
            if (this.ControlledBook.Conductor == this)
            {
                this.ControlledBook.Conductor = null;
            }
            this.isTeasing = false;
        }

        /// <summary>
        /// True when any of the four page graphics is a RawImage that has a texture and is active
        /// and enabled. Other graphic types count as inactive.
        /// </summary>
        private bool IsPageCurlActive
        {
            get
            {
                return this.IsGraphicTextureActive(this.ControlledBook.LeftNext)
                    || this.IsGraphicTextureActive(this.ControlledBook.Left)
                    || this.IsGraphicTextureActive(this.ControlledBook.Right)
                    || this.IsGraphicTextureActive(this.ControlledBook.RightNext);
            }
        }

        private bool IsGraphicTextureActive(MaskableGraphic graphic)
        {
            var rawImage = graphic as RawImage;
            return rawImage != null
                && rawImage.texture != null
                && rawImage.isActiveAndEnabled;
        }

        private void DisablePageRaycasting()
        {
            this.ControlledBook.LeftNext.raycastTarget = false;
            this.ControlledBook.Left.raycastTarget = false;
            this.ControlledBook.Right.raycastTarget = false;
            this.ControlledBook.RightNext.raycastTarget = false;
        }

        private void EnablePageRaycasting()
        {
            this.ControlledBook.LeftNext.raycastTarget = true;
            this.ControlledBook.Left.raycastTarget = true;
            this.ControlledBook.Right.raycastTarget = true;
            this.ControlledBook.RightNext.raycastTarget = true;
        }
    }
}
