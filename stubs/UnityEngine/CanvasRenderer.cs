// Stand-in for Unity's CanvasRenderer: it keeps the mesh and material handed to it.
// Nothing is drawn. Not Unity's code.
namespace UnityEngine
{
    public sealed partial class CanvasRenderer : Component
    {
        private Material canvasMaterial;

        /// <summary>Host side: the mesh last handed over with SetMesh.</summary>
        public Mesh currentMesh { get; private set; }

        public void SetMesh(Mesh mesh) { currentMesh = mesh; }

        public void SetMaterial(Material material, Texture texture) { canvasMaterial = material; }

        public Material GetMaterial() { return canvasMaterial; }
    }
}
