/*
 * Lets a RectTransform be dragged with the pointer and, optionally, glide on after release with
 * decaying momentum, kept inside a bounding RectTransform. Pointer down stores the grab offset and
 * the press camera. Update moves the object toward the pointer, or along its momentum, by at most
 * maxDelta per frame. Pointer up turns the last movement of the pointer into momentum. ApplyBounds
 * clamps after every move, using bounding corners cached in Start and refreshed when the bounding
 * rect changes.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Acronym
{
    [RequireComponent(typeof(RectTransform))]
    public class UIDraggable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Largest world-space step per frame, used for both dragging and momentum; frame time does
        /// not scale it.
        /// </summary>
        public float maxDelta = .5f;
        public bool useMomentum = true;
        /// <summary>
        /// Rate at which momentum is removed per second; Update shows the decay.
        /// </summary>
        public float dampening = 10f;
        public RectTransform boundingRectTransform;

        private Vector3 cachedOffset;
        private Vector3 momentum;
        private Vector3 lastWorldPosition;
        private Vector3 startPosition;

        private bool dragging = false;

        // cache components
        private RectTransform rectTransform;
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

        private Camera pressCamera;
        private Rect boundingRect;
        private Vector3[] boundingRectWorldCorners; // corners, starting with bottom-left and going clockwise
        private Vector3[] worldCorners;

        void Start()
        {
            // ResetPosition restores this position.
            startPosition = RectTransform.position;
            worldCorners = new Vector3[4];
            RectTransform.GetWorldCorners(worldCorners);

            if (boundingRectTransform != null)
            {
                boundingRect = boundingRectTransform.rect;
                boundingRectWorldCorners = new Vector3[4];
                boundingRectTransform.GetWorldCorners(boundingRectWorldCorners);
                ApplyBounds();
            }
        }

        void Update()
        {
            // need to keep checking to see if bounding rect has changed in case it's in a layout group
            if (boundingRectTransform != null && boundingRect != boundingRectTransform.rect)
            {
                if (boundingRectWorldCorners == null)
                {
                    boundingRectWorldCorners = new Vector3[4];
                }
                boundingRectTransform.GetWorldCorners(boundingRectWorldCorners);
                boundingRect = boundingRectTransform.rect;
                ApplyBounds();
            }

            if (dragging)
            {
                lastWorldPosition = pressCamera.ScreenToWorldPoint(Input.mousePosition);
                // MoveTowards caps the step, so a fast pointer is followed with a lag instead of
                // being jumped to.
                RectTransform.position = Vector3.MoveTowards(RectTransform.position, lastWorldPosition + cachedOffset, maxDelta);

                if (boundingRectTransform != null)
                {
                    ApplyBounds();
                }
            }
            else if (useMomentum && momentum.sqrMagnitude > .001f)
            {
                // Each frame keeps (1 - dampening * deltaTime) of the momentum. With dampening 10
                // at 60 fps that is about 0.83, so momentum of length 0.5 (squared 0.25) drops
                // below the 0.001 squared threshold, about 0.032 long, after 16 frames.
                momentum -= momentum * dampening * Time.deltaTime;
                RectTransform.position = Vector3.MoveTowards(RectTransform.position, RectTransform.position + momentum, maxDelta);

                if (boundingRectTransform != null)
                {
                    ApplyBounds();
                }
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            dragging = true;
            momentum = Vector3.zero;

            pressCamera = eventData.pressEventCamera;
            var pressWorldPosition = pressCamera.ScreenToWorldPoint(eventData.position);
            // Keeping this offset holds the object at the same place relative to the pointer
            // instead of snapping its pivot onto it.
            cachedOffset = RectTransform.position - pressWorldPosition;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            dragging = false;
            cachedOffset = Vector3.zero;

            if (useMomentum)
            {
                var releaseWorldPoint = pressCamera.ScreenToWorldPoint(eventData.position);
                // The direction runs from the pointer's position in the last Update to the release
                // point, with length maxDelta; if the two points coincide the normalized vector is
                // zero and no momentum is kept.
                momentum = (releaseWorldPoint - lastWorldPosition).normalized * maxDelta;
            }
            else
            {
                momentum = Vector3.zero;
            }
        }

        public void ResetPosition()
        {
            RectTransform.position = startPosition;
        }

        // clamp to bounds
        private void ApplyBounds()
        {
            // Compares local rect sizes; if the object is larger than the bounds on either axis it
            // is left unclamped.
            if (boundingRectTransform.rect.width < RectTransform.rect.width || boundingRectTransform.rect.height < RectTransform.rect.height)
            {
                Debug.LogWarning("Bounding rect is smaller than rect!");
                return;
            }

            // Corners come back as 0 bottom-left, 1 top-left, 2 top-right, 3 bottom-right; the
            // left and right checks exclude each other, as do top and bottom, since an object that
            // fits cannot overflow both sides at once.
            RectTransform.GetWorldCorners(worldCorners);

            // check left
            if (worldCorners[0].x < boundingRectWorldCorners[0].x)
            {
                // The distance from the pivot to the edge is kept: with the pivot at x 5, the left
                // edge at 3 and the bound's left edge at 4, the pivot moves to 6, so the left edge
                // lands on 4.
                float offset = Mathf.Abs(RectTransform.position.x - worldCorners[0].x);
                float x = boundingRectWorldCorners[0].x + offset;
                RectTransform.position = new Vector3(x, RectTransform.position.y, RectTransform.position.z);
            }
            // check right
            else if (worldCorners[2].x > boundingRectWorldCorners[2].x)
            {
                float offset = Mathf.Abs(RectTransform.position.x - worldCorners[2].x);
                float x = boundingRectWorldCorners[2].x - offset;
                RectTransform.position = new Vector3(x, RectTransform.position.y, RectTransform.position.z);
            }

            // check top
            if (worldCorners[1].y > boundingRectWorldCorners[1].y)
            {
                float offset = Mathf.Abs(RectTransform.position.y - worldCorners[1].y);
                float y = boundingRectWorldCorners[1].y - offset;
                RectTransform.position = new Vector3(RectTransform.position.x, y, RectTransform.position.z);
            }
            // check bottom
            else if (worldCorners[3].y < boundingRectWorldCorners[3].y)
            {
                float offset = Mathf.Abs(RectTransform.position.y - worldCorners[3].y);
                float y = boundingRectWorldCorners[3].y + offset;
                RectTransform.position = new Vector3(RectTransform.position.x, y, RectTransform.position.z);
            }
        }
    }
}
