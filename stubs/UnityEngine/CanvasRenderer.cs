// Stand-in for Unity's CanvasRenderer: it keeps the mesh, material and texture handed to it.
// Nothing is drawn. Not Unity's code.
namespace UnityEngine
{
    public sealed partial class CanvasRenderer : Component
    {
        private Material canvasMaterial;

        /// <summary>Host side: the mesh last handed over with SetMesh.</summary>
        public Mesh currentMesh { get; private set; }

        /// <summary>Host side: the texture last handed over with SetMaterial.</summary>
        public Texture currentTexture { get; private set; }

        public void SetMesh(Mesh mesh) { currentMesh = mesh; }

        public void SetMaterial(Material material, Texture texture) { canvasMaterial = material; currentTexture = texture; }

        public Material GetMaterial() { return canvasMaterial; }
    }
}
