/*
 * Writes and parses binary P6 images, so tests can build inputs pixel by pixel and inspect the
 * images written back. Read checks the magic number and a maximum value of 255, then keeps the raw
 * bytes after the header for the indexer.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace tests
{
    /// <summary>A binary 8-bit PPM (P6) image, which the tests write as input and read back as output.</summary>
    internal sealed class Ppm
    {
        private readonly byte[] _data;

        private Ppm(int width, int height, byte[] data)
        {
            Width = width;
            Height = height;
            _data = data;
        }

        public int Width { get; }

        public int Height { get; }

        public (byte R, byte G, byte B) this[int x, int y]
        {
            get
            {
                // Each pixel takes three bytes, in row order: at width 4, pixel (1, 2) starts at
                // (2 * 4 + 1) * 3 = 27.
                int i = (y * Width + x) * 3;
                return (_data[i], _data[i + 1], _data[i + 2]);
            }
        }

        public static string Write(string path, int width, int height, Func<int, int, (byte R, byte G, byte B)> pixel)
        {
            using var stream = File.Create(path);
            stream.Write(Encoding.ASCII.GetBytes($"P6\n{width} {height}\n255\n"));
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    var (r, g, b) = pixel(x, y);
                    stream.Write(new[] { r, g, b });
                }
            }

            return path;
        }

        public static Ppm Read(string path)
        {
            byte[] bytes = File.ReadAllBytes(path);
            int position = 0;
            // Skips leading whitespace and returns the next run of non-whitespace bytes, leaving
            // position on the byte after it.
            string Token()
            {
                while (char.IsWhiteSpace((char)bytes[position]))
                    position++;
                int start = position;
                while (!char.IsWhiteSpace((char)bytes[position]))
                    position++;
                return Encoding.ASCII.GetString(bytes, start, position - start);
            }

            Assert.Equal("P6", Token());
            int width = int.Parse(Token());
            int height = int.Parse(Token());
            Assert.Equal("255", Token());
            // Position rests on the single whitespace byte after 255, which the +1 skips before
            // the pixel data begins.
            return new Ppm(width, height, bytes[(position + 1)..]);
        }
    }
}
