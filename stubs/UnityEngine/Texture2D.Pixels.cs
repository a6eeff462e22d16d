// Stand-in for Unity's Texture2D pixel access: the texture keeps a colour per pixel (transparent
// black until set), and GetPixelBilinear filters between the four nearest pixels, wrapping or
// clamping by the texture's wrap mode, as Unity does. Not Unity's code.
namespace UnityEngine
{
    public partial class Texture2D
    {
        private Color[] pixels;

        private Color[] Pixels
        {
            get
            {
                if (pixels == null || pixels.Length != width * height) { pixels = new Color[width * height]; }
                return pixels;
            }
        }

        public void SetPixel(int x, int y, Color color) { Pixels[Index(y, height) * width + Index(x, width)] = color; }

        public Color GetPixel(int x, int y) { return Pixels[Index(y, height) * width + Index(x, width)]; }

        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f, y = v * height - 0.5f;
            int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
            float fx = x - x0, fy = y - y0;
            Color bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
            Color top = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Color.Lerp(bottom, top, fy);
        }

        private int Index(int i, int size)
        {
            if (wrapMode == TextureWrapMode.Repeat) { return ((i % size) + size) % size; }
            return Mathf.Clamp(i, 0, size - 1);
        }
    }
}
