/*
 * Shows an image in a window sized to the image's pixel dimensions and centred on its owner. The
 * window scales in when its source is initialized and can be dragged with the left mouse button.
 * OK scales it out and then closes it, without setting a DialogResult.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using UiLibrary;
using BelteTor;

namespace CaldeLor.WpfWindows
{
    /// <summary>
    /// WndImageNotice.xaml 的交互逻辑
    /// </summary>
    public partial class WndImageNotice : Window
    {
        public WndImageNotice(string imgSource)
        {
            InitializeComponent();
            InitWindow(imgSource);
            SourceInitialized += WndImageNotice_SourceInitialized;
            Loaded += WndImageNotice_Loaded;
        }

        private void WndImageNotice_SourceInitialized(object sender, EventArgs e)
        {
            AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 0, 1, 5, new TimeSpan(0, 0, 0, 0, 250), null);
        }

        private void WndImageNotice_Loaded(object sender, RoutedEventArgs e)
        {
            // DragMove throws unless the left button is down, hence the check.
            MouseDown += (x, y) =>
            {
                if (y.LeftButton == MouseButtonState.Pressed)
                {
                    DragMove();
                }
            };
        }

        //初始化dialog
        private void InitWindow(string imgSource)
        {
            // new Uri throws for a relative path string, so callers must pass an absolute URI.
            // Pixel sizes are used directly as window units, which match one to one only at 96
            // DPI.
            BitmapImage image = new BitmapImage(new Uri(imgSource));
            Width = image.PixelWidth;
            Height = image.PixelHeight;
            imgNotice.Source = image;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        //确定：关闭窗口
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Close is deferred to the animation's completion so the shrink effect plays first.
            AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 1, 0, 5, new TimeSpan(0, 0, 0, 0, 250), CloseWindowScaleAnimation_Completed);
        }

        private void CloseWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            Close();
        }
    }
}
