// Stand-in for Unity's ScrollRect: holds its content and its normalized scroll position, and keeps
// its drag state in the private field m_Dragging as Unity's does (code reads it by reflection).
// Dragging is delivered through the drag handlers. Not Unity's code.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class ScrollRect : UIBehaviour, IBeginDragHandler, IEndDragHandler
    {
        [SerializeField]
        private RectTransform m_Content;

        private bool m_Dragging;
        private float horizontalPosition;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }

        /// <summary>The horizontal scroll position, 0 (left edge of the content) to 1 (right edge).</summary>
        public float horizontalNormalizedPosition
        {
            get { return horizontalPosition; }
            set { horizontalPosition = Mathf.Clamp01(value); }
        }

        public virtual void OnBeginDrag(PointerEventData eventData) { m_Dragging = true; }
        public virtual void OnEndDrag(PointerEventData eventData) { m_Dragging = false; }
    }
}
