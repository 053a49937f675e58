// Stand-in for UnityEngine (textures): Texture2D holds its pixels; RenderTexture, ReadPixels and screen captures give blank pixels of the right size.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24,
        RGBA32,
        RGBAHalf,
    }

    public enum RenderTextureFormat
    {
        ARGB32,
        ARGBHalf,
        Default,
        DefaultHDR,
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp,
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    /// <summary>
    /// Pixels are kept as Color32, row by row from the bottom row up (x + y * width), as Unity
    /// orders them; formats without alpha read alpha as 1.
    /// </summary>
    public class Texture2D : Texture
    {
        internal Color32[] pixels;
        int w, h;

        // A blank asset placeholder.
        internal Texture2D() : this(2, 2) { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Allocate(width, height);
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }

        public TextureFormat format { get; private set; }

        public override int width { get { return w; } set { throw new NotSupportedException("Texture2D width can't be set"); } }
        public override int height { get { return h; } set { throw new NotSupportedException("Texture2D height can't be set"); } }

        internal void Allocate(int width, int height)
        {
            w = Math.Max(width, 0);
            h = Math.Max(height, 0);
            pixels = new Color32[w * h];
        }

        // Replaces size, format and pixels (for decoders).
        internal void SetData(int width, int height, TextureFormat textureFormat, Color32[] data)
        {
            w = width;
            h = height;
            format = textureFormat;
            pixels = data;
        }

        bool HasAlpha => format != TextureFormat.RGB24;

        Color32 Read(int index)
        {
            Color32 c = pixels[index];
            if (!HasAlpha) c.a = 255;
            return c;
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= w || y >= h) return;
            pixels[x + y * w] = color;
        }

        public Color32[] GetPixels32()
        {
            var result = new Color32[pixels.Length];
            for (int i = 0; i < result.Length; i++) result[i] = Read(i);
            return result;
        }

        public void Apply() { }

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }

        /// <summary>Nothing is rendered: the region read becomes opaque black.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            int rw = (int)source.width, rh = (int)source.height;
            for (int y = destY; y < destY + rh && y < h; y++)
                for (int x = destX; x < destX + rw && x < w; x++)
                    if (x >= 0 && y >= 0) pixels[x + y * w] = new Color32(0, 0, 0, 255);
        }
    }

    public class RenderTexture : Texture
    {
        static RenderTexture activeTexture;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture active
        {
            get { return activeTexture; }
            set { activeTexture = value; }
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            return new RenderTexture(width, height, depthBuffer);
        }

        /// <summary>Nothing to free.</summary>
        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }

    public static class Graphics
    {
        /// <summary>Nothing is drawn.</summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
    }

    public static class ScreenCapture
    {
        /// <summary>An opaque black texture of the screen's size times superSize.</summary>
        public static Texture2D CaptureScreenshotAsTexture(int superSize = 1)
        {
            int s = Math.Max(superSize, 1);
            var texture = new Texture2D(Screen.width * s, Screen.height * s, TextureFormat.RGBA32, false);
            texture.ReadPixels(new Rect(0, 0, texture.width, texture.height), 0, 0);
            return texture;
        }
    }
}
