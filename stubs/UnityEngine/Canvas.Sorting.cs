// Stand-in for Unity's Canvas pixel-perfect and sorting settings: the canvas keeps them. Nothing is
// drawn. Not Unity's code. (The Canvas type itself belongs to the UI stand-in; this part adds only
// these settings.)
namespace UnityEngine
{
    public sealed partial class Canvas : Behaviour
    {
        public bool overridePixelPerfect { get; set; }
        public bool pixelPerfect { get; set; }
        public bool overrideSorting { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }
}
