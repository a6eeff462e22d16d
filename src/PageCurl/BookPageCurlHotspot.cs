/*
 * Raises BeginDrag when a touch that began inside this RectTransform moves farther than the
 * EventSystem drag threshold, and raises EndDrag when all touches lift. A two-state machine in
 * Update keeps the touch's starting position between frames.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace PageCurl
{
    /// <summary>
    /// Listen for "held-down" event over a UI rectangle for dragging a page curl
    /// </summary>
    public class BookPageCurlHotspot : MonoBehaviour
    {
        enum DragState { Off, Active }

        public UnityEvent BeginDrag, EndDrag;

        RectTransform rectTransform;
        DragState state;
        Vector3? touchStart;

        void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
        }

        /// <summary>
        /// Disabling drops any drag in progress without raising EndDrag, so a later enable starts
        /// from Off.
        /// </summary>
        void OnDisable()
        {
            state = DragState.Off;
            touchStart = null;
        }

        void Update()
        {
            switch (state)
            {
                case DragState.Off:
                    if (InputActive)
                    {
                        Vector3 position = Input.mousePosition;
                        // Only the first frame of a touch records the start point; later frames
                        // measure distance from it.
                        if (!touchStart.HasValue)
                        {
                            touchStart = position;
                        }

                        // Both conditions must hold: the touch must start inside the rect, and the
                        // current point must lie farther away than the threshold, so a threshold
                        // of 10 needs a move of more than 10 pixels.
                        if (IsInRect(touchStart.Value) &&
                           (Vector3.Magnitude(position - touchStart.Value) > EventSystem.current.pixelDragThreshold))
                        {
                            state = DragState.Active;
                            BeginDrag.Invoke();
                        }
                    }
                    else
                    {
                        touchStart = null;
                    }
                    break;
                case DragState.Active:
                    if (!InputActive)
                    {
                        touchStart = null;
                        state = DragState.Off;
                        EndDrag.Invoke();
                    }
                    break;

            }
        }

        bool InputActive
        {
            get
            {
                return Input.touchCount > 0;
            }
        }

        bool IsInRect(Vector3 position)
        {
            return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, position);
        }
    }
}
