using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using BelteTor;
using UiLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// The keyboard picture of the Tg lighting page: one rectangle per key label (the device's
    /// ListLabelParams) under the LED-off image, filled from the region's frame or, for the custom
    /// effects, from the per-key colours; a click selects or deselects a key (SelectKeys, label
    /// order). cvMain is the custom effects' canvas, shown by the region page.
    /// </summary>
    public partial class PageKeyboardLedEffect : PageLedEffect
    {
        private readonly List<Rectangle> _keys = new List<Rectangle>();

        public List<int> SelectKeys { get; } = new List<int>();

        public PageKeyboardLedEffect(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            InitParam(mainWindow, device);
            ILed led = device as ILed;
            imgMask.Source = led.ImgMask;
            imgLedOff.Source = led.ImgLedOff;
            for (int i = 0; i < device.ListLabelParams.Count; i++)
            {
                LabelParamBase label = device.ListLabelParams[i];
                Rectangle key = new Rectangle { Width = label.Width, Height = label.Height, Tag = i, Fill = Brushes.Black, Stroke = Brushes.Transparent, StrokeThickness = 2 };
                Canvas.SetLeft(key, label.Left);
                Canvas.SetTop(key, label.Top);
                key.MouseLeftButtonDown += Key_MouseLeftButtonDown;
                cvKeys.Children.Add(key);
                _keys.Add(key);
            }
        }

        private void Key_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Rectangle key = (Rectangle)sender;
            int id = (int)key.Tag;
            if (SelectKeys.Remove(id))
            {
                key.Stroke = Brushes.Transparent;
            }
            else
            {
                SelectKeys.Add(id);
                key.Stroke = Brushes.White;
            }
        }

        /// <summary> Shows the key colours (three bytes each) </summary>
        public void ShowCustomKeyColor(List<byte> colors)
        {
            for (int i = 0; i < _keys.Count && i * 3 + 2 < colors.Count; i++)
            {
                _keys[i].Fill = new SolidColorBrush(Color.FromRgb(colors[i * 3], colors[i * 3 + 1], colors[i * 3 + 2]));
            }
        }

        /// <summary> Shows the main region's frame on the keys, row by row </summary>
        public override void SetVirtualLedEffect(DeviceBase device)
        {
            TgLedRegion region = device.MainRegion;
            if (region == null || region.MatrixY == 0)
            {
                return;
            }
            for (int i = 0; i < _keys.Count && i < region.LedFramMatrix.Length; i++)
            {
                _keys[i].Fill = new SolidColorBrush(region.LedFramMatrix[i / region.MatrixY, i % region.MatrixY]);
            }
        }

        public override void Zoom(double scale)
        {
            AnimationEffect.ScaleEasingAnimationShow(gdFront, 1, scale);
        }
    }
}
