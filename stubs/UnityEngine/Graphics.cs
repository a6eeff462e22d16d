// Stand-in for Unity's Graphics: Blit copies a texture into a render target; render textures hold
// no pixels here, since nothing is drawn, so there is nothing to copy. Not Unity's code.
namespace UnityEngine
{
    public static partial class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
    }
}
