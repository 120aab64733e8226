/*
 * Draws a front and a side preview of a mouse's LEDs as WPF shapes, then colours them from the
 * device's current LED frame. The constructor calls InitPage after InitParam, and InitPage reads
 * _currentDevice as a TgMouse to build one front shape and one side shape per LED.
 * SetVirtualLedEffect relies on the two arrays InitPage fills, and SetFrontSide switches which of
 * the two previews is on screen.
 */
using BelteTor;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace CaldeLor.Pages.Mouse
{
    /// <summary>
    /// PageMouseLedEffect.xaml 的交互逻辑
    /// </summary>
    public partial class PageMouseLedEffect : PageLedEffect
    {
        /// <summary>
        /// Front LED shapes indexed by LED position; ledSidePath runs in parallel, and both arrays
        /// have the same length.
        /// </summary>
        Path[] ledPath;
        Path[] ledSidePath;
        public PageMouseLedEffect(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            InitParam(mainWindow, device);
            InitPage();
            this.Loaded += PageLedEffect_Loaded;
            this.Unloaded += PageLedEffect_Unloaded;
        }

        private void PageLedEffect_Loaded(object sender, RoutedEventArgs e)
        {
        }
        private void PageLedEffect_Unloaded(object sender, RoutedEventArgs e)
        {
        }
        private void InitPage()
        {
            BelteTor.TgMouse mouse = _currentDevice as BelteTor.TgMouse;
            // The LED count is the Length of the first path table, and LED i is read from row 0,
            // column i of both the front and side tables.
            int count = mouse.LedPathData[0].Length;
            ledPath = new Path[count];
            ledSidePath = new Path[count];
            for (int i = 0; i < count; i++)
            {
                //正面路径
                Path path = new Path();
                string data = mouse.LedPathData[0][0, i];
                // The Geometry converter parses path-markup strings into Geometry objects.
                System.ComponentModel.TypeConverter Converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(System.Windows.Media.Geometry));
                path.Data = (Geometry)Converter.ConvertFrom(data);
                gdLed.Children.Add(path);
                ledPath[i] = path;

                //侧面路径
                Path pathSide = new Path();//path PATH_DATA_SIDE
                string dataSide = mouse.LedPathDataSide[0][0, i];
                System.ComponentModel.TypeConverter ConverterSide = System.ComponentModel.TypeDescriptor.GetConverter(typeof(System.Windows.Media.Geometry));
                pathSide.Data = (Geometry)ConverterSide.ConvertFrom(dataSide);
                gdSideLed.Children.Add(pathSide);
                ledSidePath[i] = pathSide;
            }

            // The front grid and its overlay images take the front picture size, so the shapes
            // line up with the images; the side parts use the side size.
            gdLed.Width = mouse.PicWidthFront;
            gdLed.Height = mouse.PicHeightFront;

            imgMask.Width = mouse.PicWidthFront;
            imgMask.Height = mouse.PicHeightFront;
            imgLedOff.Width = mouse.PicWidthFront;
            imgLedOff.Height = mouse.PicHeightFront;
            gdSide.Width = mouse.PicWidthSide;
            gdSide.Height = mouse.PicHeightSide;
            imgSideMask.Width = mouse.PicWidthSide;
            imgSideMask.Height = mouse.PicHeightSide;
            imgSideLedOff.Width = mouse.PicWidthSide;
            imgSideLedOff.Height = mouse.PicHeightSide;

            // The page opens on the front view, the same state SetFrontSide(true) gives.
            gdFront.Visibility = Visibility.Visible;
            gdSide.Visibility = Visibility.Hidden;
            imgMask.Source = mouse.ImgMask;
            imgLedOff.Source = mouse.ImgLedOff;
            imgSideMask.Source = mouse.ImgSideMask;
            imgSideLedOff.Source = mouse.ImgSideLedOff;
        }
        /// <summary>
        /// 設定虛擬LED光效
        /// </summary>
        public override void SetVirtualLedEffect(DeviceBase device)
        {
            // Maps brightness 0–255 to opacity 0–1; for example, 128 gives about 0.502.
            double brightness = device.CurrentProfile.LedParams[0].Brightness / 255d;
            for (int i = 0; i < ledPath.Length; i++)
            {
                ledPath[i].Opacity = brightness;
                ledSidePath[i].Opacity = brightness;

                int index = i;
                // If the frame has fewer colours than there are LEDs, the extra LEDs reuse the
                // last colour; with 5 LEDs and a Length of 3, LEDs 3 and 4 use index 2.
                if (index >= device.toTgMouse().MainRegion.LedFramMatrix.Length)
                {
                    index = device.toTgMouse().MainRegion.LedFramMatrix.Length - 1;
                }

                // The front and side shapes of one LED always get the same colour, and each call
                // makes new brushes.
                ledPath[i].Fill = new SolidColorBrush(
                    device.toTgMouse().MainRegion.LedFramMatrix[0, index]
                );

                ledSidePath[i].Fill = new SolidColorBrush(
                    device.toTgMouse().MainRegion.LedFramMatrix[0, index]
                );
            }
        }
        public override void SetFrontSide(bool setFront)
        {
            // Hidden, unlike Collapsed, keeps each grid's layout space, so switching views doesn't
            // reflow the page.
            if (setFront)
            {
                gdFront.Visibility = Visibility.Visible;
                gdSide.Visibility = Visibility.Hidden;
            }
            else
            {
                gdFront.Visibility = Visibility.Hidden;
                gdSide.Visibility = Visibility.Visible;
            }
        }
    }
}
