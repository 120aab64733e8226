/*
 * Keeps three versions of one frame. ImageBackup is the frame as loaded or created at the big
 * size. ImagePreview is the working big image, which ResetImage sets back to the backup.
 * ImageSmall is produced from ImagePreview by BigImageToSmall. SetSizes must run before any
 * scaling or geometry, because Scale and ResetGeometry read the stored sizes. Images and geometry
 * are frozen, so Clone can share them between frames by reference, while the text and line lists
 * are copied.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace CaldeLor
{
    /// <summary>
    /// One frame of an LCD animation: the editing image at the big (editor) size, the untouched
    /// image behind it, the device-size image, the texts and pen lines not yet drawn into it and
    /// the area the eraser has left.
    /// </summary>
    public class GifImage : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private int _id;
        private BitmapSource _imageSmall;
        private double _smallWidth, _smallHeight, _bigWidth, _bigHeight;

        public int ID
        {
            get { return _id; }
            set { _id = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ID")); }
        }

        public BitmapSource ImagePreview { get; set; }
        public BitmapSource ImageBackup { get; set; }

        public BitmapSource ImageSmall
        {
            get { return _imageSmall; }
            set { _imageSmall = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ImageSmall")); }
        }

        public Geometry ImgGeometry { get; set; }
        public List<CheckBox> Chkboxs { get; private set; } = new List<CheckBox>();
        public List<Line> Lines { get; private set; } = new List<Line>();

        public GifImage()
        {
        }

        public GifImage(GifImage src)
        {
            Clone(src);
        }

        /// <summary> Loads a frame file, stretched to the editing size. </summary>
        public GifImage(int id, string file, double smallWidth, double smallHeight, double bigWidth, double bigHeight, double ratio)
        {
            // This assigns the field directly, so no PropertyChanged is raised for ID here.
            _id = id;
            SetSizes(bigWidth, bigHeight, smallWidth, smallHeight);
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            // OnLoad makes EndInit read the whole file into memory.
            image.CacheOption = BitmapCacheOption.OnLoad;
            // UriSource needs an absolute URI, so a relative path is expanded first.
            image.UriSource = new System.Uri(System.IO.Path.GetFullPath(file));
            image.EndInit();
            image.Freeze();
            // Both properties start as the same scaled instance. Only ImagePreview is meant to
            // receive edits.
            ImageBackup = ImagePreview = Scale(image, _bigWidth, _bigHeight);
            BigImageToSmall();
            ResetGeometry();
        }

        private void SetSizes(double bigWidth, double bigHeight, double smallWidth, double smallHeight)
        {
            _bigWidth = bigWidth;
            _bigHeight = bigHeight;
            _smallWidth = smallWidth;
            _smallHeight = smallHeight;
        }

        /// <summary> A blank (black) frame. </summary>
        public void Create(double bigWidth, double bigHeight, double smallWidth, double smallHeight)
        {
            SetSizes(bigWidth, bigHeight, smallWidth, smallHeight);
            DrawingVisual dv = new DrawingVisual();
            using (DrawingContext dc = dv.RenderOpen())
            {
                // The sizes are truncated to whole pixels so the rectangle matches the bitmap
                // created below.
                dc.DrawRectangle(Brushes.Black, null, new Rect(0, 0, (int)bigWidth, (int)bigHeight));
            }
            // At 96 DPI, pixels and WPF device-independent units are the same.
            RenderTargetBitmap rtb = new RenderTargetBitmap((int)bigWidth, (int)bigHeight, 96, 96, PixelFormats.Pbgra32);
            rtb.Render(dv);
            rtb.Freeze();
            ImageBackup = ImagePreview = rtb;
            BigImageToSmall();
            ResetGeometry();
        }

        /// <summary> Takes over src's images, sizes, texts, lines and eraser area. </summary>
        public void Clone(GifImage src)
        {
            // ID goes through its setter and notifies. The sizes are copied before anything that
            // depends on them.
            ID = src.ID;
            SetSizes(src._bigWidth, src._bigHeight, src._smallWidth, src._smallHeight);
            ImagePreview = src.ImagePreview;
            ImageBackup = src.ImageBackup;
            ImageSmall = src.ImageSmall;
            ImgGeometry = src.ImgGeometry;
            // New lists let the copy gain or lose texts and lines without touching src. The
            // CheckBox and Line objects themselves are still shared.
            Chkboxs = new List<CheckBox>(src.Chkboxs);
            Lines = new List<Line>(src.Lines);
        }

        /// <summary> Makes ImageSmall, the device-size copy of ImagePreview. </summary>
        public void BigImageToSmall()
        {
            // Requires ImagePreview and the sizes to be set. For example, big 480x480 scaled to
            // small 240x240 uses a factor of 0.5 on each axis.
            ImageSmall = Scale(ImagePreview, _smallWidth, _smallHeight);
        }

        public void ResetImage()
        {
            // ImageSmall still shows the edited image until BigImageToSmall runs again.
            ImagePreview = ImageBackup;
        }

        /// <summary> Nothing erased: the whole frame. </summary>
        public void ResetGeometry()
        {
            // The rectangle covers the whole big image, in editor units.
            ImgGeometry = new RectangleGeometry(new Rect(0, 0, _bigWidth, _bigHeight));
            ImgGeometry.Freeze();
        }

        public void Save(string file, BitmapSource image)
        {
            SaveBitmap(file, image);
        }

        public static void SaveBitmap(string file, BitmapSource image)
        {
            // The output is always BMP. FileMode.Create overwrites an existing file.
            BmpBitmapEncoder encoder = new BmpBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            using (FileStream stream = new FileStream(file, FileMode.Create))
            {
                encoder.Save(stream);
            }
        }

        /// <summary>
        /// A GDI+ frame fitted into width x height (whose width/height is ratio), keeping its
        /// proportions, centred on black.
        /// </summary>
        public static BitmapSource BitmapToBitmapSource(System.Drawing.Bitmap bitmap, double width, double height, double ratio)
        {
            int w = (int)width, h = (int)height;
            using (System.Drawing.Bitmap canvas = new System.Drawing.Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
            {
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(canvas))
                {
                    g.Clear(System.Drawing.Color.Black);
                    // Fits by the limiting side. For example, a 200x100 bitmap (ratio 2.0) into
                    // 240x240 (ratio 1): 2 > 1, so scale = 240/200 = 1.2, giving 240x120 drawn at
                    // (0,60), with black bands above and below.
                    double scale = (double)bitmap.Width / bitmap.Height > ratio ? width / bitmap.Width : height / bitmap.Height;
                    int dw = (int)(bitmap.Width * scale), dh = (int)(bitmap.Height * scale);
                    g.DrawImage(bitmap, (w - dw) / 2, (h - dh) / 2, dw, dh);
                }
                System.Drawing.Imaging.BitmapData data = canvas.LockBits(new System.Drawing.Rectangle(0, 0, w, h),
                    System.Drawing.Imaging.ImageLockMode.ReadOnly, canvas.PixelFormat);
                // Bgr24 matches the blue-green-red byte order of GDI+'s Format24bppRgb. The buffer
                // size is stride times rows, because stride includes row padding. The source is
                // created while Scan0 is still locked.
                BitmapSource source = BitmapSource.Create(w, h, 96, 96, PixelFormats.Bgr24, null, data.Scan0, data.Stride * h, data.Stride);
                canvas.UnlockBits(data);
                source.Freeze();
                return source;
            }
        }

        private static BitmapSource Scale(BitmapSource image, double width, double height)
        {
            // Each axis scales separately, so proportions are not kept. For example, 100x50 scaled
            // to 480x480 uses factors 4.8 and 9.6.
            TransformedBitmap scaled = new TransformedBitmap(image, new ScaleTransform(width / image.PixelWidth, height / image.PixelHeight));
            scaled.Freeze();
            return scaled;
        }
    }
}
