// Stand-in for the engine's textures (Texture, Texture2D, RenderTexture, ImageConversion; the engine is not rebuilt
// here): RGBA pixels in memory, bottom row first as in the engine; EncodeToPNG writes a real PNG file image.
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        ARGB32 = 5
    }

    public class Texture : Object
    {
        internal int Width;
        internal int Height;
        internal byte[] Rgba;

        internal Texture(int width, int height)
        {
            Width = width;
            Height = height;
            Rgba = new byte[width * height * 4];
        }
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// The textureFormat and mipChain arguments are ignored: every texture here holds four
        /// bytes per pixel and has no mipmaps.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : base(width, height)
        {
        }

        // Copies the source rectangle of RenderTexture.active to (destX, destY), clipped to both.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            // The engine reads from the screen when no render texture is active; this stub has no
            // screen and leaves the pixels unchanged.
            if (from == null)
            {
                return;
            }
            int x0 = (int)source.x;
            int y0 = (int)source.y;
            int w = System.Math.Min((int)source.width, System.Math.Min(from.Width - x0, Width - destX));
            int h = System.Math.Min((int)source.height, System.Math.Min(from.Height - y0, Height - destY));
            for (int row = 0; w > 0 && row < h; row++)
            {
                System.Array.Copy(from.Rgba, ((y0 + row) * from.Width + x0) * 4, Rgba, ((destY + row) * Width + destX) * 4, w * 4);
            }
        }

        /// <summary>
        /// The engine uploads the pixels to the GPU here; this stub keeps pixels only in memory, so
        /// it has nothing to do.
        /// </summary>
        public void Apply()
        {
        }
    }

    public class RenderTexture : Texture
    {
        private static RenderTexture current;

        static RenderTexture()
        {
            Engine.Resetting += () => current = null;
        }

        // Stand-in-only: the engine's render textures are assets; this one holds opaque black pixels.
        public RenderTexture(int width, int height, int depth) : base(width, height)
        {
            // The depth argument is ignored; there is no depth buffer here.
            for (int i = 3; i < Rgba.Length; i += 4)
            {
                Rgba[i] = 255;
            }
        }

        public static RenderTexture active
        {
            get { return current; }
            set { current = value; }
        }
    }

    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            int stride = tex.Width * 4;
            byte[] raw = new byte[(stride + 1) * tex.Height];
            for (int row = 0; row < tex.Height; row++)
            {
                // PNG rows run top down; filter byte 0 (none) starts each row.
                System.Array.Copy(tex.Rgba, (tex.Height - 1 - row) * stride, raw, row * (stride + 1) + 1, stride);
            }
            MemoryStream packed = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(packed, CompressionLevel.Fastest, true))
            {
                zlib.Write(raw, 0, raw.Length);
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            WriteBigEndian(header, 0, (uint)tex.Width);
            WriteBigEndian(header, 4, (uint)tex.Height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", packed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteChunk(MemoryStream png, string type, byte[] data)
        {
            byte[] chunk = new byte[data.Length + 12];
            WriteBigEndian(chunk, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++)
            {
                chunk[4 + i] = (byte)type[i];
            }
            data.CopyTo(chunk, 8);
            WriteBigEndian(chunk, 8 + data.Length, Crc32.Compute(chunk, 4, data.Length + 4));
            png.Write(chunk, 0, chunk.Length);
        }

        private static void WriteBigEndian(byte[] buffer, int at, uint value)
        {
            buffer[at] = (byte)(value >> 24);
            buffer[at + 1] = (byte)(value >> 16);
            buffer[at + 2] = (byte)(value >> 8);
            buffer[at + 3] = (byte)value;
        }
    }

    // CRC-32 (polynomial 0xEDB88320), as PNG chunks need; also the Animator's name hash.
    internal static class Crc32
    {
        private static readonly uint[] Table = MakeTable();

        private static uint[] MakeTable()
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }

        internal static uint Compute(byte[] data)
        {
            return Compute(data, 0, data.Length);
        }

        internal static uint Compute(byte[] data, int offset, int count)
        {
            uint c = 0xFFFFFFFFu;
            for (int i = offset; i < offset + count; i++)
            {
                c = Table[(c ^ data[i]) & 0xFF] ^ (c >> 8);
            }
            return c ^ 0xFFFFFFFFu;
        }
    }
}
