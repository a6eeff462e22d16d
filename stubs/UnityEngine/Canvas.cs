// Stand-in for Unity's Canvas: a component that keeps its render settings (the camera that a
// screen-space-camera canvas is seen through). Nothing is drawn. Not Unity's code.
namespace UnityEngine
{
    public sealed partial class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }
}
