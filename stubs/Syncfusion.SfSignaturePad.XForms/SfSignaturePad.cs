// Stand-in for Syncfusion.SfSignaturePad.XForms (not served by NuGet here): a signature pad that
// keeps the drawn strokes. Drawing needs a person: the host adds strokes with AddStroke (its "draw N" command). Save()
// renders the strokes' bounding box as a greyscale PNG (black on white) into ImageSource, or sets
// ImageSource to null when nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace Syncfusion.XForms.SignaturePad
{
    public class SfSignaturePad : View
    {
        const int Margin = 4;
        /// <summary>
        /// The pen is fixed here: 3 px wide (radius 1) and black. Syncfusion takes the stroke
        /// colour and width from the pad's own properties.
        /// </summary>
        const int PenRadius = 1;
        readonly List<Point[]> _strokes = new List<Point[]>();

        public ImageSource ImageSource { get; private set; }

        // Host hook: how many strokes are drawn (the host's screen shows it).
        public int StrokeCount => _strokes.Count;

        // Host hook: one pen stroke through the given points, in pad coordinates.
        public void AddStroke(IEnumerable<Point> points)
        {
            var stroke = points.ToArray();
            if (stroke.Length > 0)
                _strokes.Add(stroke);
        }

        public void Clear()
        {
            _strokes.Clear();
        }

        public void Save()
        {
            if (_strokes.Count == 0)
            {
                ImageSource = null;
                return;
            }
            var all = _strokes.SelectMany(s => s).ToArray();
            double minX = all.Min(p => p.X), minY = all.Min(p => p.Y);
            int width = (int)Math.Ceiling(all.Max(p => p.X) - minX) + 2 * Margin + 1;
            int height = (int)Math.Ceiling(all.Max(p => p.Y) - minY) + 2 * Margin + 1;
            var pixels = new byte[width * height];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = 255;
            foreach (var stroke in _strokes)
            {
                for (int i = 0; i < stroke.Length; i++)
                {
                    var a = stroke[i];
                    var b = i + 1 < stroke.Length ? stroke[i + 1] : a;
                    int steps = (int)Math.Ceiling(Math.Max(Math.Abs(b.X - a.X), Math.Abs(b.Y - a.Y))) + 1;
                    for (int s = 0; s <= steps; s++)
                    {
                        int cx = (int)Math.Round(a.X + (b.X - a.X) * s / steps - minX) + Margin;
                        int cy = (int)Math.Round(a.Y + (b.Y - a.Y) * s / steps - minY) + Margin;
                        for (int y = cy - PenRadius; y <= cy + PenRadius; y++)
                            for (int x = cx - PenRadius; x <= cx + PenRadius; x++)
                                if (x >= 0 && y >= 0 && x < width && y < height)
                                    pixels[y * width + x] = 0;
                    }
                }
            }
            var png = EncodePng(pixels, width, height);
            ImageSource = ImageSource.FromStream(() => new MemoryStream(png));
        }

        // 8-bit greyscale PNG: signature, IHDR, one zlib-compressed IDAT, IEND.
        static byte[] EncodePng(byte[] pixels, int width, int height)
        {
            var raw = new byte[(width + 1) * height];
            for (int y = 0; y < height; y++)
                Buffer.BlockCopy(pixels, y * width, raw, y * (width + 1) + 1, width);

            var zlib = new MemoryStream();
            zlib.WriteByte(0x78);
            zlib.WriteByte(0x01);
            using (var deflate = new DeflateStream(zlib, CompressionLevel.Optimal, true))
                deflate.Write(raw, 0, raw.Length);
            uint a = 1, b = 0;
            foreach (var x in raw)
            {
                a = (a + x) % 65521;
                b = (b + a) % 65521;
            }
            WriteUInt(zlib, (b << 16) | a);

            var ihdr = new MemoryStream();
            WriteUInt(ihdr, (uint)width);
            WriteUInt(ihdr, (uint)height);
            ihdr.Write(new byte[] { 8, 0, 0, 0, 0 }, 0, 5);

            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            WriteChunk(png, "IHDR", ihdr.ToArray());
            WriteChunk(png, "IDAT", zlib.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteChunk(Stream output, string type, byte[] data)
        {
            var typeBytes = Encoding.ASCII.GetBytes(type);
            WriteUInt(output, (uint)data.Length);
            output.Write(typeBytes, 0, 4);
            output.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            foreach (var x in typeBytes.Concat(data))
            {
                crc ^= x;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            WriteUInt(output, crc ^ 0xFFFFFFFF);
        }

        static void WriteUInt(Stream output, uint value)
        {
            output.WriteByte((byte)(value >> 24));
            output.WriteByte((byte)(value >> 16));
            output.WriteByte((byte)(value >> 8));
            output.WriteByte((byte)value);
        }
    }
}
