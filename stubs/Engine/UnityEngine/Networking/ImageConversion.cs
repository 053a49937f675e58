// Stand-in for UnityEngine's ImageConversion: PNG/JPEG bytes to Texture2D pixels through StbImageSharp, and pixels to PNG/JPEG through StbImageWriteSharp (texture rows are bottom-up, image files top-down).
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public static class ImageConversion
    {
        /// <summary>
        /// Decodes the image into the texture, resizing it (PNG to RGBA32, JPEG to RGB24). Data that
        /// isn't an image leaves an 8x8 blank texture and gives false.
        /// </summary>
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
        {
            // markNonReadable is ignored, so the pixels always stay readable through GetPixels32;
            // Unity frees the CPU copy of the pixels when it is true.
            ImageResult image = null;
            try
            {
                if (data != null && data.Length > 0)
                {
                    image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                }
            }
            catch (System.Exception)
            {
                image = null;
            }
            if (image == null)
            {
                // On failure Unity fills the texture with an 8x8 image of a red question mark;
                // here all 64 pixels are zero, so the texture is transparent black.
                tex.SetData(8, 8, tex.format, new Color32[64]);
                return false;
            }
            int w = image.Width, h = image.Height;
            var pixels = new Color32[w * h];
            for (int y = 0; y < h; y++)
            {
                int source = (h - 1 - y) * w * 4;
                for (int x = 0; x < w; x++)
                {
                    int i = source + x * 4;
                    pixels[x + y * w] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
                }
            }
            bool jpeg = data.Length > 1 && data[0] == 0xFF && data[1] == 0xD8;
            tex.SetData(w, h, jpeg ? TextureFormat.RGB24 : TextureFormat.RGBA32, pixels);
            return true;
        }

        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            return LoadImage(tex, data, false);
        }

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            bool alpha = tex.format != TextureFormat.RGB24;
            var output = new MemoryStream();
            new ImageWriter().WritePng(TopDown(tex, alpha), tex.width, tex.height,
                alpha ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue, output);
            return output.ToArray();
        }

        public static byte[] EncodeToJPG(this Texture2D tex, int quality)
        {
            var output = new MemoryStream();
            new ImageWriter().WriteJpg(TopDown(tex, false), tex.width, tex.height,
                StbImageWriteSharp.ColorComponents.RedGreenBlue, output, Mathf.Clamp(quality, 1, 100));
            return output.ToArray();
        }

        public static byte[] EncodeToJPG(this Texture2D tex)
        {
            return EncodeToJPG(tex, 75);
        }

        // The texture's pixels as bytes, rows from the top down.
        private static byte[] TopDown(Texture2D tex, bool alpha)
        {
            int w = tex.width, h = tex.height, channels = alpha ? 4 : 3;
            Color32[] pixels = tex.GetPixels32();
            var bytes = new byte[w * h * channels];
            int o = 0;
            for (int y = h - 1; y >= 0; y--)
            {
                for (int x = 0; x < w; x++)
                {
                    Color32 c = pixels[x + y * w];
                    bytes[o++] = c.r;
                    bytes[o++] = c.g;
                    bytes[o++] = c.b;
                    if (alpha)
                    {
                        bytes[o++] = c.a;
                    }
                }
            }
            return bytes;
        }
    }
}
