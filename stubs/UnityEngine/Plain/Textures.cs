// Stand-in for the Unity engine (UnityEngine): Texture, Texture2D and RenderTexture. A Texture2D keeps a real pixel
// buffer (SetPixel(s)/GetPixel(s); ReadPixels gives blank pixels, as nothing is drawn) and EncodeToPNG writes a real
// PNG of it; LoadImage reads the size from a PNG header and keeps the bytes. Render textures hold nothing.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public enum FilterMode { Point = 0, Bilinear = 1 }

    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

    public enum RenderTextureFormat { ARGB32 = 0, RGB565 = 4, Default = 7 }

    public enum RenderTextureReadWrite { Default = 0, Linear = 1 }

    /// <summary>A texture asset; a blank one (from a placeholder or Resources) is 1x1.</summary>
    public class Texture : Object
    {
        internal int m_Width = 1;
        internal int m_Height = 1;

        internal Texture() { }

        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; }

        /// <summary>There is no graphics device: no native texture.</summary>
        public IntPtr GetNativeTexturePtr() { return IntPtr.Zero; }
    }

    public class Texture2D : Texture
    {
        private Color[] m_Pixels;
        private TextureFormat m_Format = TextureFormat.RGBA32;
        /// <summary>The image that LoadImage was given, while the pixels are not changed after it.</summary>
        private byte[] m_LoadedImage;

        internal Texture2D() : this(1, 1) { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            m_Format = format;
            Allocate(width, height);
        }

        public TextureFormat format { get { return m_Format; } }

        private void Allocate(int w, int h)
        {
            m_Width = Math.Max(1, w);
            m_Height = Math.Max(1, h);
            m_Pixels = new Color[m_Width * m_Height];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            m_Pixels[y * m_Width + x] = color;
            m_LoadedImage = null;
        }

        public Color GetPixel(int x, int y)
        {
            x = Math.Min(Math.Max(x, 0), m_Width - 1);
            y = Math.Min(Math.Max(y, 0), m_Height - 1);
            return m_Pixels[y * m_Width + x];
        }

        /// <summary>Rows bottom to top, as Unity lays them out.</summary>
        public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != m_Pixels.Length)
                throw new UnityException("SetPixels: array size does not match the texture size");
            Array.Copy(colors, m_Pixels, colors.Length);
            m_LoadedImage = null;
        }

        /// <summary>Uploads to the graphics device: there is none, so nothing to do.</summary>
        public void Apply() { }

        /// <summary>Reads the active render target into the texture: nothing is drawn, so the pixels are blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            int w = (int)source.width, h = (int)source.height;
            for (int y = destY; y < destY + h; y++)
                for (int x = destX; x < destX + w; x++)
                    if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) m_Pixels[y * m_Width + x] = new Color(0f, 0f, 0f, 0f);
            m_LoadedImage = null;
        }

        /// <summary>Takes a PNG: the size comes from its header and the bytes are kept (the pixels are not decoded).</summary>
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (!Png.ReadSize(data, out w, out h)) return false;
            Allocate(w, h);
            m_LoadedImage = (byte[])data.Clone();
            return true;
        }

        /// <summary>A PNG of the pixels (or the image LoadImage was given, if unchanged since).</summary>
        public byte[] EncodeToPNG()
        {
            if (m_LoadedImage != null) return (byte[])m_LoadedImage.Clone();
            return Png.Encode(m_Pixels, m_Width, m_Height, m_Format != TextureFormat.RGB24);
        }
    }

    public class RenderTexture : Texture
    {
        private bool m_Created;

        internal RenderTexture() { }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
            : this(width, height, depth, format, RenderTextureReadWrite.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            m_Width = width;
            m_Height = height;
            this.format = format;
        }

        /// <summary>The render target that drawing and ReadPixels use (null = the screen).</summary>
        public static RenderTexture active { get; set; }

        public RenderTextureFormat format { get; set; }
        public bool useMipMap { get; set; }
        public bool isPowerOfTwo { get; set; }

        public bool Create() { m_Created = true; return true; }
        public bool IsCreated() { return m_Created; }
        public void DiscardContents() { }
        public void Release() { m_Created = false; }
    }

    /// <summary>CRC-32 (IEEE), as PNG chunks and Animator.StringToHash use it.</summary>
    internal static class Crc32
    {
        private static readonly uint[] s_Table = MakeTable();

        private static uint[] MakeTable()
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            return table;
        }

        public static uint Compute(byte[] data, int offset, int count)
        {
            uint c = 0xFFFFFFFFu;
            for (int i = offset; i < offset + count; i++) c = s_Table[(c ^ data[i]) & 0xFF] ^ (c >> 8);
            return c ^ 0xFFFFFFFFu;
        }
    }

    /// <summary>Just enough PNG: an 8-bit RGB(A) encoder and the size from a header.</summary>
    internal static class Png
    {
        private static readonly byte[] s_Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        public static bool ReadSize(byte[] data, out int width, out int height)
        {
            width = height = 0;
            if (data == null || data.Length < 24) return false;
            for (int i = 0; i < 8; i++) if (data[i] != s_Signature[i]) return false;
            if (Encoding.ASCII.GetString(data, 12, 4) != "IHDR") return false;
            width = ReadInt(data, 16);
            height = ReadInt(data, 20);
            return width > 0 && height > 0;
        }

        private static int ReadInt(byte[] d, int i) { return (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3]; }

        /// <summary>Pixels are bottom row first (Unity's layout); PNG rows go top to bottom.</summary>
        public static byte[] Encode(Color[] pixels, int width, int height, bool alpha)
        {
            int channels = alpha ? 4 : 3;
            byte[] raw = new byte[height * (1 + width * channels)];
            int o = 0;
            for (int row = height - 1; row >= 0; row--)
            {
                raw[o++] = 0; // filter: none
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[row * width + x];
                    raw[o++] = ToByte(c.r);
                    raw[o++] = ToByte(c.g);
                    raw[o++] = ToByte(c.b);
                    if (alpha) raw[o++] = ToByte(c.a);
                }
            }
            byte[] compressed;
            using (MemoryStream ms = new MemoryStream())
            {
                using (ZLibStream z = new ZLibStream(ms, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
                compressed = ms.ToArray();
            }
            using (MemoryStream png = new MemoryStream())
            {
                png.Write(s_Signature, 0, s_Signature.Length);
                byte[] header = new byte[13];
                WriteInt(header, 0, width);
                WriteInt(header, 4, height);
                header[8] = 8;                          // bit depth
                header[9] = (byte)(alpha ? 6 : 2);      // colour type: RGBA or RGB
                WriteChunk(png, "IHDR", header);
                WriteChunk(png, "IDAT", compressed);
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        private static byte ToByte(float v) { return (byte)Math.Round(Math.Min(Math.Max(v, 0f), 1f) * 255f); }

        private static void WriteInt(byte[] d, int i, int v)
        {
            d[i] = (byte)(v >> 24); d[i + 1] = (byte)(v >> 16); d[i + 2] = (byte)(v >> 8); d[i + 3] = (byte)v;
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] chunk = new byte[8 + data.Length + 4];
            WriteInt(chunk, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            Array.Copy(data, 0, chunk, 8, data.Length);
            WriteInt(chunk, 8 + data.Length, (int)Crc32.Compute(chunk, 4, 4 + data.Length));
            s.Write(chunk, 0, chunk.Length);
        }
    }
}
