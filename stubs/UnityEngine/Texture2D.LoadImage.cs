// Stand-in for Unity's Texture2D.LoadImage: decodes PNG or JPEG bytes for real (StbImageSharp),
// resizes the texture to the image and fills its pixels, bottom row first as Unity stores them.
// Bytes that are no such image leave the texture as it was and return false. Not Unity's code.
using System;
using StbImageSharp;

namespace UnityEngine
{
    public partial class Texture2D
    {
        public bool LoadImage(byte[] data) { return LoadImage(data, false); }

        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length == 0) { return false; }
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            width = image.Width;
            height = image.Height;
            for (int row = 0; row < image.Height; row++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    int i = (row * image.Width + x) * 4;
                    Color32 c = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
                    SetPixel(x, image.Height - 1 - row, c);
                }
            }
            return true;
        }
    }
}
