// Stand-in for Unity's RenderTexture: a texture of a size that a camera can target. It holds no
// pixels, since nothing is drawn. Not Unity's code.
namespace UnityEngine
{
    public partial class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public bool Create() { return true; }
        public void Release() { }
    }
}
