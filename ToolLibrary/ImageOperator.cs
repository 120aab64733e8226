/*
 * Converts between WPF bitmap sources, GDI+ bitmaps and RGB565 byte frames. Encoding first brings
 * a source into an unpadded Bgr24 buffer and then packs it with Bgr24ToRgb565. Decoding expands
 * RGB565 back into Bgr24 with Rgb565ToBgr24. CopyRows moves unpadded buffers into GDI+ bitmaps
 * whose rows may be padded. The public methods differ mainly in the type of image they take and in
 * the byte order of the two screen families.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ToolLibrary
{
    /// <summary>
    /// Image conversions for the LCD pages. Frames go to the screens as RGB565, two bytes per
    /// pixel (red in the top 5 bits, blue in the low 5): the Tg screens take the high byte first,
    /// the Jm screens the low byte first. Decoded frames are Bgr24 buffers, three bytes per pixel
    /// in B, G, R order without row padding, which is also the memory layout of GDI+'s
    /// Format24bppRgb.
    /// </summary>
    public static class ImageOperator
    {
        public static Bitmap BitmapFromSource(BitmapSource source)
        {
            // Converting to Bgra32 first gives four bytes per pixel whatever the source format,
            // and Bgra32 has the same byte order in memory as Format32bppArgb.
            FormatConvertedBitmap bgra = new FormatConvertedBitmap(source, PixelFormats.Bgra32, null, 0);
            int width = bgra.PixelWidth;
            int height = bgra.PixelHeight;
            byte[] pixels = new byte[width * height * 4];
            bgra.CopyPixels(pixels, width * 4, 0);

            Bitmap bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            CopyRows(bitmap, pixels, width * 4);
            return bitmap;
        }

        public static byte[] BitmapImageToRgb565Array(BitmapSource source)
        {
            FormatConvertedBitmap bgr = new FormatConvertedBitmap(source, PixelFormats.Bgr24, null, 0);
            // A stride of PixelWidth * 3 asks for rows without padding, so Bgr24ToRgb565 can step
            // exactly three bytes per pixel.
            byte[] pixels = new byte[bgr.PixelWidth * bgr.PixelHeight * 3];
            bgr.CopyPixels(pixels, bgr.PixelWidth * 3, 0);
            return Bgr24ToRgb565(pixels, true);
        }

        public static byte[] ConvertFrameToRgb565JmLcd(Bitmap bitmap)
        {
            int rowSize = bitmap.Width * 3;
            byte[] pixels = new byte[rowSize * bitmap.Height];
            // Locking as Format24bppRgb makes GDI+ deliver B, G, R bytes whatever the bitmap's own
            // format; Stride may exceed Width * 3, so rows are copied one by one to drop the
            // padding.
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            try
            {
                for (int y = 0; y < bitmap.Height; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, pixels, y * rowSize, rowSize);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            return Bgr24ToRgb565(pixels, false);
        }

        public static byte[] Rgb565ArrayToBgr24(byte[] rgb565, int width, int height)
        {
            return Rgb565ToBgr24(rgb565, width, height, true);
        }

        public static byte[] JmRgb565ArrayToBgr24(byte[] rgb565, int width, int height)
        {
            return Rgb565ToBgr24(rgb565, width, height, false);
        }

        public static Bitmap Rgb24ToBitmap(int width, int height, byte[] bgr24)
        {
            Bitmap bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            CopyRows(bitmap, bgr24, width * 3);
            return bitmap;
        }

        public static WriteableBitmap ImageBufferToWriteableBitmap(byte[] buffer, int width, int height, int stride, System.Drawing.Imaging.PixelFormat format)
        {
            // Any format other than Format24bppRgb is treated as Bgra32, and stride is passed on
            // unchanged, so it must be the buffer's real row length.
            System.Windows.Media.PixelFormat wpfFormat = format == System.Drawing.Imaging.PixelFormat.Format24bppRgb ? PixelFormats.Bgr24 : PixelFormats.Bgra32;
            WriteableBitmap bitmap = new WriteableBitmap(width, height, 96, 96, wpfFormat, null);
            bitmap.WritePixels(new Int32Rect(0, 0, width, height), buffer, stride, 0);
            return bitmap;
        }

        private static byte[] Bgr24ToRgb565(byte[] bgr24, bool highByteFirst)
        {
            // Three input bytes become two output bytes; for example a 2x2 frame of 12 bytes gives
            // 8, and leftover bytes short of a whole pixel are dropped by the integer division.
            byte[] rgb565 = new byte[bgr24.Length / 3 * 2];
            for (int i = 0, j = 0; j < rgb565.Length; i += 3, j += 2)
            {
                // Example: B=0, G=128, R=255 gives (31<<11)|(32<<5)|0 = 0xF800|0x400 = 0xFC00,
                // stored as FC 00 high byte first or 00 FC low byte first.
                int value = ((bgr24[i + 2] >> 3) << 11) | ((bgr24[i + 1] >> 2) << 5) | (bgr24[i] >> 3);
                rgb565[j] = (byte)(highByteFirst ? value >> 8 : value);
                rgb565[j + 1] = (byte)(highByteFirst ? value : value >> 8);
            }
            return rgb565;
        }

        private static byte[] Rgb565ToBgr24(byte[] rgb565, int width, int height, bool highByteFirst)
        {
            byte[] bgr24 = new byte[width * height * 3];
            for (int i = 0, j = 0; i < bgr24.Length; i += 3, j += 2)
            {
                // rgb565 must hold at least width * height * 2 bytes, laid out in the same byte
                // order that was used to encode it.
                int value = highByteFirst ? (rgb565[j] << 8 | rgb565[j + 1]) : (rgb565[j + 1] << 8 | rgb565[j]);
                int r = (value >> 11) & 0x1F;
                int g = (value >> 5) & 0x3F;
                int b = value & 0x1F;
                // Each field is widened by shifting it left and repeating its top bits at the
                // bottom, so 31 and 63 both become 255 and 0 stays 0; 0xFC00 decodes to R=255,
                // G=130, B=0, not the 128 it was encoded from.
                bgr24[i] = (byte)(b << 3 | b >> 2);
                bgr24[i + 1] = (byte)(g << 2 | g >> 4);
                bgr24[i + 2] = (byte)(r << 3 | r >> 2);
            }
            return bgr24;
        }

        /// <summary>
        /// Copies unpadded rows of rowSize bytes into the bitmap, whose rows may be padded.
        /// </summary>
        private static void CopyRows(Bitmap bitmap, byte[] pixels, int rowSize)
        {
            // Locking in the bitmap's own format avoids a conversion, so pixels must hold Height *
            // rowSize bytes already in that format.
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.WriteOnly, bitmap.PixelFormat);
            try
            {
                for (int y = 0; y < bitmap.Height; y++)
                {
                    Marshal.Copy(pixels, y * rowSize, data.Scan0 + y * data.Stride, rowSize);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }
    }
}
