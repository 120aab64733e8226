/*
 * Shows the device's mask image and its LEDs-off key image in a grid. The grid is eased in at 0.90
 * scale when the page loads and rescaled when Zoom is called. The constructor runs InitParam
 * before InitPage, because InitPage reads the device that InitParam stores.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using UiLibrary;
using System.Windows.Media.Animation;
using BelteTor;

namespace CaldeLor.Pages.Keyboard
{
    public partial class PageKeyboardLedStatic : PageLedEffect
    {
        public PageKeyboardLedStatic(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            // The device must implement ILed, because InitPage reads both images through that
            // cast.
            InitParam(mainWindow, device);
            InitPage();
            Loaded += PageKeyboardLedEffect_Loaded;
            Unloaded += PageKeyboardLedEffect_Unloaded;
        }

        private void PageKeyboardLedEffect_Loaded(object sender, RoutedEventArgs e)
        {
            // 初始页面添加动画效果
            AnimationEffect.ScaleEasingAnimationShow(gdFront, 1, 0.90);
        }

        private void PageKeyboardLedEffect_Unloaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void InitPage()
        {
            ILed ledFx = _currentDevice as ILed;
            gdFront.Visibility = Visibility.Visible;

            // 显示遮罩底部图片
            imgMask.Source = ledFx.ImgMask;

            // 显示LED关闭状态下按键图片
            imgLedOff.Source = ledFx.ImgLedOff;
        }

        public override void SetVirtualLedEffect(DeviceBase device)
        {

        }
        /// <summary>
        /// The requested scale is applied on top of the 0.90 load scale and clamped to between 0.75
        /// and 1.15. For example, 1.5 gives 1.35, which is cut to 1.15, while 1 gives 0.90.
        /// </summary>
        public override void Zoom(double scale)
        {
            scale = 0.90 * scale;
            if (scale > 1.15) scale = 1.15;
            if (scale < 0.75) scale = 0.75;
            AnimationEffect.ScaleEasingAnimationShow(gdFront, 1, scale);
        }
    }
}
