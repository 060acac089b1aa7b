// Stand-in for UnityEngine (engine not available here): textures, render textures, sprites, AnimationClip, SystemInfo. Pixels are blank unless set.
using System;
using System.IO;
using System.IO.Compression;
namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] px;
        public TextureFormat format { get; private set; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        { this.width = width; this.height = height; this.format = format; }

        internal static Texture2D FromPng(string name, byte[] png)
        {
            Func<int, int> be = o => png[o] << 24 | png[o + 1] << 16 | png[o + 2] << 8 | png[o + 3];
            bool ok = png != null && png.Length >= 24 && png[1] == 'P' && png[2] == 'N' && png[3] == 'G';
            return new Texture2D(ok ? be(16) : 2, ok ? be(20) : 2) { name = name };
        }

        int Index(int x, int y) => Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1);
        public Color GetPixel(int x, int y) => px == null || width == 0 || height == 0 ? Color.clear : px[Index(x, y)];
        public void SetPixel(int x, int y, Color c)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            if (px == null) px = new Color[width * height];
            px[Index(x, y)] = c;
        }
        public void ReadPixels(Rect source, int destX, int destY)
        {
            // what is read (RenderTexture.active or the screen) holds no drawing here: the area becomes blank
            if (px == null) return;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    if (destX + x < width && destY + y < height) px[(destY + y) * width + destX + x] = Color.clear;
        }
        /// <summary>
        /// Apply has an empty body in this stub; in Unity it uploads pixel changes to the GPU,
        /// while here SetPixel already stores the colour in memory.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            bool alpha = format != TextureFormat.RGB24;
            int bpp = alpha ? 4 : 3, stride = width * bpp + 1;
            var raw = new byte[stride * height];
            if (px != null)
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                    {
                        Color c = px[(height - 1 - y) * width + x];
                        int o = y * stride + 1 + x * bpp;
                        raw[o] = B(c.r); raw[o + 1] = B(c.g); raw[o + 2] = B(c.b);
                        if (alpha) raw[o + 3] = B(c.a);
                    }
            var ms = new MemoryStream();
            ms.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new byte[13];
            Put(ihdr, 0, (uint)width); Put(ihdr, 4, (uint)height);
            ihdr[8] = 8; ihdr[9] = (byte)(alpha ? 6 : 2);
            Chunk(ms, "IHDR", ihdr);
            var z = new MemoryStream();
            z.WriteByte(0x78); z.WriteByte(0x9C);
            using (var d = new DeflateStream(z, CompressionLevel.Fastest, true)) d.Write(raw, 0, raw.Length);
            uint s1 = 1, s2 = 0;
            foreach (byte b in raw) { s1 = (s1 + b) % 65521; s2 = (s2 + s1) % 65521; }
            var ad = new byte[4]; Put(ad, 0, s2 << 16 | s1); z.Write(ad, 0, 4);
            Chunk(ms, "IDAT", z.ToArray());
            Chunk(ms, "IEND", new byte[0]);
            return ms.ToArray();
        }
        static byte B(float f) => (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255);
        static void Put(byte[] b, int o, uint v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
        static uint[] crcTable;
        static void Chunk(Stream s, string type, byte[] data)
        {
            if (crcTable == null)
            {
                crcTable = new uint[256];
                for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; crcTable[n] = c; }
            }
            var buf = new byte[data.Length + 12];
            Put(buf, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) buf[4 + i] = (byte)type[i];
            Array.Copy(data, 0, buf, 8, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < data.Length + 8; i++) crc = crcTable[(crc ^ buf[i]) & 0xFF] ^ (crc >> 8);
            Put(buf, data.Length + 8, crc ^ 0xFFFFFFFF);
            s.Write(buf, 0, buf.Length);
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public int depth;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        /// <summary>
        /// The pixelsPerUnit argument is ignored in this stub, whereas Unity keeps it on the sprite
        /// and uses it to size the sprite in world units.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(rect.width * pivot.x, rect.height * pivot.y) };
    }

    public class AnimationClip : Object { }

    public static class SystemInfo
    {
        /// <summary>
        /// These are fixed numbers in this stub, whereas Unity reports the memory size and
        /// processor frequency of the machine it runs on.
        /// </summary>
        public static int systemMemorySize => 4096;
        public static int processorFrequency => 2000;
    }
}
