// Stand-in for Unity's Renderer, MeshRenderer, SkinnedMeshRenderer and MeshFilter: they keep their
// mesh, bones, material and flags. As in Unity, reading Renderer.material gives the renderer its
// own copy of the shared material the first time, and MeshFilter.mesh makes an empty mesh (or a copy
// of the shared one) for its filter. Nothing is drawn. Not Unity's code.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public partial class Renderer : Component
    {
        private Material shared;
        private Material instance;

        public bool enabled { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;

        public Material material
        {
            get
            {
                if (shared != null && !ReferenceEquals(shared, instance))
                {
                    instance = shared.Instance();
                    shared = instance;
                }
                return shared;
            }
            set { shared = value; }
        }
    }

    public partial class MeshRenderer : Renderer
    {
    }

    public partial class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public SkinQuality quality { get; set; }
    }

    public sealed partial class MeshFilter : Component
    {
        private Mesh filterMesh;
        private bool owned;

        public Mesh sharedMesh { get { return filterMesh; } set { filterMesh = value; owned = false; } }

        public Mesh mesh
        {
            get
            {
                if (!owned)
                {
                    filterMesh = filterMesh == null ? new Mesh() : Instantiate(filterMesh);
                    owned = true;
                }
                return filterMesh;
            }
            set { filterMesh = value; owned = true; }
        }
    }
}
