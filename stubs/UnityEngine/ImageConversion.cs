// Stand-in for UnityEngine.ImageConversion (Texture2D.LoadImage): PNG, JPEG and the other formats StbImageSharp reads.
using System;
using StbImageSharp;

namespace UnityEngine
{
    public static class ImageConversion
    {
        /// <summary>
        /// Resizes the texture to the image and fills it with the image's pixels; false, with the
        /// texture left as it was, when the bytes are not an image.
        /// </summary>
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            tex.Reinitialize(image.Width, image.Height);
            var pixels = new Color[image.Width * image.Height];
            for (int y = 0; y < image.Height; y++)
            {
                // The image's rows run top first, the texture's bottom first.
                int row = (image.Height - 1 - y) * image.Width * 4;
                for (int x = 0; x < image.Width; x++)
                {
                    int i = row + x * 4;
                    pixels[y * image.Width + x] = new Color(image.Data[i] / 255f, image.Data[i + 1] / 255f, image.Data[i + 2] / 255f, image.Data[i + 3] / 255f);
                }
            }
            tex.SetPixels(pixels);
            return true;
        }
    }
}
