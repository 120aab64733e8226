using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace CaldeLor
{
    /// <summary>
    /// One frame of a Gif89a: the picture and how long it shows (1/100 s). Every quality is
    /// GDI+'s own 256-colour palette.
    /// </summary>
    public class GifFrame
    {
        public Bitmap Image { get; private set; }
        public bool Transparent { get; private set; }
        public int Delay { get; private set; }
        public ColorQuantizationQuality Quality { get; private set; }

        public GifFrame(Bitmap image, bool transparent, int delay, ColorQuantizationQuality quality)
        {
            Image = image;
            Transparent = transparent;
            Delay = delay;
            Quality = quality;
        }
    }

    /// <summary>
    /// Writes an animated GIF (89a) to a stream when disposed: each frame is encoded by GDI+ as a
    /// one-frame GIF, whose palette becomes the frame's local palette. repeat 0 loops for ever;
    /// frames are written whole, whatever the optimization.
    /// </summary>
    public class Gif89a : IDisposable
    {
        private readonly Stream _stream;
        private readonly int _repeat;
        private readonly string _comment;
        private readonly List<GifFrame> _frames = new List<GifFrame>();

        public Gif89a(Stream stream, FrameOptimization optimization, int repeat, string comment)
        {
            _stream = stream;
            _repeat = repeat;
            _comment = comment;
        }

        public void AddFrame(GifFrame frame)
        {
            _frames.Add(frame);
        }

        public void Dispose()
        {
            BinaryWriter w = new BinaryWriter(_stream);
            w.Write(Encoding.ASCII.GetBytes("GIF89a"));
            w.Write((ushort)(_frames.Count > 0 ? _frames[0].Image.Width : 0));
            w.Write((ushort)(_frames.Count > 0 ? _frames[0].Image.Height : 0));
            w.Write(new byte[] { 0, 0, 0 });
            w.Write(new byte[] { 0x21, 0xFF, 11 });
            w.Write(Encoding.ASCII.GetBytes("NETSCAPE2.0"));
            w.Write(new byte[] { 3, 1 });
            w.Write((ushort)_repeat);
            w.Write((byte)0);
            if (_comment != null)
            {
                byte[] text = Encoding.ASCII.GetBytes(_comment.Length > 255 ? _comment.Substring(0, 255) : _comment);
                w.Write(new byte[] { 0x21, 0xFE, (byte)text.Length });
                w.Write(text);
                w.Write((byte)0);
            }
            foreach (GifFrame frame in _frames)
            {
                WriteFrame(w, frame);
            }
            w.Write((byte)0x3B);
            w.Flush();
        }

        private static void WriteFrame(BinaryWriter w, GifFrame frame)
        {
            byte[] gif;
            using (MemoryStream one = new MemoryStream())
            {
                frame.Image.Save(one, ImageFormat.Gif);
                gif = one.ToArray();
            }
            // Graphic control: leave the frame in place, its delay, colour 0 transparent if asked.
            w.Write(new byte[] { 0x21, 0xF9, 4, (byte)(0x04 | (frame.Transparent ? 1 : 0)) });
            w.Write((ushort)frame.Delay);
            w.Write(new byte[] { 0, 0 });

            int packed = gif[10];
            int tableSize = (packed & 0x80) != 0 ? 3 << ((packed & 7) + 1) : 0;
            int pos = 13 + tableSize;
            while (gif[pos] == 0x21)
            {
                pos += 2;
                while (gif[pos] != 0)
                    pos += gif[pos] + 1;
                pos++;
            }
            // Image descriptor: the global table moves in as a local one.
            byte[] descriptor = new byte[10];
            Array.Copy(gif, pos, descriptor, 0, 10);
            bool hasLocal = (descriptor[9] & 0x80) != 0;
            if (!hasLocal && tableSize > 0)
                descriptor[9] = (byte)(descriptor[9] & 0x40 | 0x80 | packed & 7);
            w.Write(descriptor);
            if (!hasLocal)
                w.Write(gif, 13, tableSize);
            // Local table (if any), LZW size and data blocks, up to the trailer.
            w.Write(gif, pos + 10, gif.Length - 1 - (pos + 10));
        }
    }
}
