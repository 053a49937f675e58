// Stand-in for UnityEngine (textures): Texture2D holds its pixels; RenderTexture, ReadPixels and screen captures give blank pixels of the right size.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGBAHalf = 17,
        RGBAFloat = 20,
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        DefaultHDR = 9,
        Default = 7,
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp,
        Mirror,
        MirrorOnce,
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear,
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

        int Index(int x, int y)
        {
            // Out-of-range coordinates follow the wrap mode.
            if (wrapMode == TextureWrapMode.Repeat)
            {
                x = ((x % w) + w) % w;
                y = ((y % h) + h) % h;
            }
            else
            {
                x = Math.Clamp(x, 0, w - 1);
                y = Math.Clamp(y, 0, h - 1);
            }
            return x + y * w;
        }

        public Color GetPixel(int x, int y)
        {
            if (w == 0 || h == 0) return new Color(0f, 0f, 0f, 0f);
            return Read(Index(x, y));
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= w || y >= h) return;
            pixels[x + y * w] = color;
        }

        public Color[] GetPixels()
        {
            var result = new Color[pixels.Length];
            for (int i = 0; i < result.Length; i++) result[i] = Read(i);
            return result;
        }

        public Color32[] GetPixels32()
        {
            var result = new Color32[pixels.Length];
            for (int i = 0; i < result.Length; i++) result[i] = Read(i);
            return result;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length < pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < pixels.Length; i++) pixels[i] = colors[i];
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length < pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, pixels, pixels.Length);
        }

        public void Apply() { }

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }

        public bool Reinitialize(int width, int height)
        {
            Allocate(width, height);
            return true;
        }

        public bool Reinitialize(int width, int height, TextureFormat textureFormat, bool hasMipMap)
        {
            format = textureFormat;
            Allocate(width, height);
            return true;
        }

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

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }

        public static RenderTexture active
        {
            get { return activeTexture; }
            set { activeTexture = value; }
        }

        bool created;

        public bool Create()
        {
            created = true;
            return true;
        }

        public void Release()
        {
            created = false;
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            return new RenderTexture(width, height, depthBuffer, format);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            temp?.Release();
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
