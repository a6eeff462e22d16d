// Stand-in for Unity's GridLayoutGroup and RectOffset: the grid lays its active children out in one
// row of cells (padding, cell size, spacing) when asked to calculate its horizontal layout, and sizes
// its own RectTransform to fit them, as a content size fitter beside it would. Not Unity's code.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [System.Serializable]
    public partial class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
    }
}

namespace UnityEngine.UI
{
    public partial class GridLayoutGroup : UIBehaviour
    {
        [SerializeField]
        private RectOffset m_Padding = new RectOffset();
        [SerializeField]
        private Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField]
        private Vector2 m_Spacing = Vector2.zero;

        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }

        /// <summary>Places the active children in one row from the left padding and fits the width to them.</summary>
        public virtual void CalculateLayoutInputHorizontal()
        {
            RectTransform self = transform as RectTransform;
            int count = 0;
            foreach (Transform child in transform) { if (child.gameObject.activeSelf) { count++; } }
            float width = padding.left + padding.right + count * cellSize.x + System.Math.Max(0, count - 1) * spacing.x;
            self.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            Rect r = self.rect;
            int i = 0;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf) { continue; }
                RectTransform rt = child as RectTransform;
                if (rt != null) { rt.sizeDelta = cellSize; }
                float x = r.xMin + padding.left + cellSize.x * 0.5f + i * (cellSize.x + spacing.x);
                child.localPosition = new Vector3(x, child.localPosition.y, child.localPosition.z);
                i++;
            }
        }
    }
}
