// Stand-in for the engine's textures and sprites: pixel arrays (bottom row first), PNG decode/encode, render textures, Sprite.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        Color32[] pixels;
        public int width { get; set; }
        public int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public float mipMapBias { get; set; }
        internal Color32[] Pixels { get => pixels ?? (pixels = new Color32[width * height]); set => pixels = value; }
    }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
        }

        /// <summary>
        /// Coordinates out of range are always clamped to the edge here, whatever wrapMode says,
        /// while Unity repeats them when the wrap mode is Repeat; a texture with no pixels gives
        /// clear.
        /// </summary>
        public Color GetPixel(int x, int y) =>
            width * height == 0 ? Color.clear : (Color)Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) Pixels[y * width + x] = color;
        }

        /// <summary>
        /// Empty in this stub because every read goes straight to the pixel array; Unity's Apply
        /// uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        // Copies from RenderTexture.active (black where there is none), origin at the bottom left.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            var src = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (dx < 0 || dy < 0 || dx >= width || dy >= height) continue;
                    bool inside = src != null && sx >= 0 && sy >= 0 && sx < src.width && sy < src.height;
                    Pixels[dy * width + dx] = inside ? src.Pixels[sy * src.width + sx] : new Color32(0, 0, 0, 255);
                }
        }

        /// <summary>
        /// Only PNG data loads here; Unity's LoadImage also decodes JPG, which this stub refuses
        /// with false.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (!Png.Decode(data, out int w, out int h, out var pixels)) return false;
            width = w;
            height = h;
            Pixels = pixels;
            return true;
        }

        public byte[] EncodeToPNG() => Png.Encode(width, height, Pixels, format != TextureFormat.RGB24);
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        /// <summary>
        /// The depth argument is ignored, so there is no depth buffer, unlike Unity's
        /// RenderTexture, which allocates one with that many bits.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        internal void Fill(Color color)
        {
            Color32 c = color;
            var p = Pixels;
            for (int i = 0; i < p.Length; i++) p[i] = c;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public Bounds bounds => new Bounds(
            new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit, 0f),
            new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) => new Sprite
        {
            texture = texture,
            rect = rect,
            pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
            pixelsPerUnit = pixelsPerUnit,
        };
    }

    // PNG: non-interlaced, grey/RGB/palette/grey+alpha/RGBA, bit depths 1-16; written as 8-bit RGB(A).
    static class Png
    {
        static readonly uint[] crcTable = Enumerable.Range(0, 256).Select(n =>
        {
            uint c = (uint)n;
            for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            return c;
        }).ToArray();

        static int BE(byte[] d, int at) => d[at] << 24 | d[at + 1] << 16 | d[at + 2] << 8 | d[at + 3];
        static byte[] Slice(byte[] d, int at, int length) { var s = new byte[length]; Array.Copy(d, at, s, 0, length); return s; }

        static void WriteBE(Stream s, uint v)
        {
            s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
        }

        internal static bool Decode(byte[] d, out int w, out int h, out Color32[] px)
        {
            w = h = 0;
            px = null;
            if (d == null || d.Length < 8 || d[0] != 0x89 || d[1] != 'P' || d[2] != 'N' || d[3] != 'G') return false;
            int depth = 0, type = 0, interlace = 0, pos = 8;
            byte[] palette = null, alpha = null;
            var idat = new MemoryStream();
            while (pos + 8 <= d.Length)
            {
                int length = BE(d, pos), at = pos + 8;
                string kind = Encoding.ASCII.GetString(d, pos + 4, 4);
                if (length < 0 || at + length > d.Length) return false;
                if (kind == "IHDR") { w = BE(d, at); h = BE(d, at + 4); depth = d[at + 8]; type = d[at + 9]; interlace = d[at + 12]; }
                else if (kind == "PLTE") palette = Slice(d, at, length);
                else if (kind == "tRNS") alpha = Slice(d, at, length);
                else if (kind == "IDAT") idat.Write(d, at, length);
                else if (kind == "IEND") break;
                pos = at + length + 4;
            }
            int channels = type == 0 || type == 3 ? 1 : type == 2 ? 3 : type == 4 ? 2 : type == 6 ? 4 : 0;
            if (w <= 0 || h <= 0 || channels == 0 || interlace != 0 || type == 3 && palette == null || idat.Length < 2) return false;
            byte[] raw;
            try
            {
                var z = idat.ToArray();
                using (var inflate = new DeflateStream(new MemoryStream(z, 2, z.Length - 2), CompressionMode.Decompress))
                {
                    var o = new MemoryStream();
                    inflate.CopyTo(o);
                    raw = o.ToArray();
                }
            }
            catch (Exception) { return false; }
            int bits = channels * depth, bpp = Math.Max(1, bits / 8), stride = (w * bits + 7) / 8;
            if (raw.Length < h * (stride + 1)) return false;
            var prev = new byte[stride];
            px = new Color32[w * h];
            for (int y = 0; y < h; y++)
            {
                int filter = raw[y * (stride + 1)];
                var row = Slice(raw, y * (stride + 1) + 1, stride);
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= bpp ? row[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
                    row[i] += (byte)(filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2 : filter == 4 ? Paeth(a, b, c) : 0);
                }
                for (int x = 0; x < w; x++) px[(h - 1 - y) * w + x] = Pixel(row, x, channels, depth, type, palette, alpha);
                prev = row;
            }
            return true;
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        static Color32 Pixel(byte[] row, int x, int channels, int depth, int type, byte[] palette, byte[] alpha)
        {
            int S(int channel)
            {
                int i = x * channels + channel;
                if (depth == 8) return row[i];
                if (depth == 16) return row[2 * i];
                int max = (1 << depth) - 1, v = (row[i * depth / 8] >> (8 - depth - i * depth % 8)) & max;
                return type == 3 ? v : v * 255 / max;
            }
            switch (type)
            {
                case 0: { var g = (byte)S(0); return new Color32(g, g, g, 255); }
                case 2: return new Color32((byte)S(0), (byte)S(1), (byte)S(2), 255);
                case 3:
                    {
                        int k = S(0);
                        if (3 * k + 2 >= palette.Length) return new Color32(0, 0, 0, 255);
                        return new Color32(palette[3 * k], palette[3 * k + 1], palette[3 * k + 2], alpha != null && k < alpha.Length ? alpha[k] : (byte)255);
                    }
                case 4: { var g = (byte)S(0); return new Color32(g, g, g, (byte)S(1)); }
                default: return new Color32((byte)S(0), (byte)S(1), (byte)S(2), (byte)S(3));
            }
        }

        internal static byte[] Encode(int w, int h, Color32[] px, bool withAlpha)
        {
            var raw = new MemoryStream();
            for (int y = h - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < w; x++)
                {
                    var c = px[y * w + x];
                    raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b);
                    if (withAlpha) raw.WriteByte(c.a);
                }
            }
            var data = raw.ToArray();
            var z = new MemoryStream();
            z.WriteByte(0x78); z.WriteByte(0x9C);
            using (var deflate = new DeflateStream(z, CompressionMode.Compress, true)) deflate.Write(data, 0, data.Length);
            uint s1 = 1, s2 = 0;
            foreach (var b in data) { s1 = (s1 + b) % 65521; s2 = (s2 + s1) % 65521; }
            WriteBE(z, s2 << 16 | s1);
            var header = new MemoryStream();
            WriteBE(header, (uint)w);
            WriteBE(header, (uint)h);
            header.Write(new byte[] { 8, (byte)(withAlpha ? 6 : 2), 0, 0, 0 }, 0, 5);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            Chunk(png, "IHDR", header.ToArray());
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string kind, byte[] data)
        {
            var k = Encoding.ASCII.GetBytes(kind);
            WriteBE(s, (uint)data.Length);
            s.Write(k, 0, 4);
            s.Write(data, 0, data.Length);
            uint c = 0xFFFFFFFF;
            foreach (var b in k.Concat(data)) c = crcTable[(c ^ b) & 0xFF] ^ (c >> 8);
            WriteBE(s, c ^ 0xFFFFFFFF);
        }
    }
}
