/*
 * Backs a dialog that sets the trigger travel of a single key with one slider. The slider range
 * comes from the device travel array, and its starting value is the key's stored sensitivity
 * scaled by 0.02. Moving the slider updates a millimetre label and shifts a top key image. OK
 * writes the slider value to the stroke page, and both OK and Cancel close the window after a
 * shrink animation.
 */
using BelteTor;
using System;
using System.Windows;
using System.Windows.Controls;

namespace CaldeLor.Pages.PageHy
{
    /// <summary>
    /// SetSingleKeyDlgOHID.xaml 的交互逻辑
    /// </summary>
    public partial class SetSingleKeyDlgOHID : Window
    {
        /// <summary>
        /// Also cast to HyOHIDDevice for travel ranges and defaults, so it must be that type at run
        /// time or the cast throws InvalidCastException.
        /// </summary>
        private HyOHIDKeyboard _keyboard;
        private PageStrokeHyOHID _pageStrokeHy;

        /// <summary>
        /// True only after OK; false after Cancel or by default.
        /// </summary>
        public bool DlgResult;


        public SetSingleKeyDlgOHID(HyOHIDKeyboard keyboard, PageStrokeHyOHID pageStrokeHy)
        {
            _keyboard = keyboard;
            _pageStrokeHy = pageStrokeHy;
            // Must run before InitWnd, which sets values on the sldStroke element created from the
            // markup.
            InitializeComponent();


            SourceInitialized += new EventHandler(SetSingleKeyDlg_SourceInitialized);

            this.Loaded += new RoutedEventHandler(SetSingleKeyDlg_Loaded);
            this.Unloaded += new RoutedEventHandler(SetSingleKeyDlg_Unloaded);
            InitWnd();
        }

        private void SetSingleKeyDlg_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void SetSingleKeyDlg_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void SetSingleKeyDlg_SourceInitialized(object sender, EventArgs e)
        {

        }

        private void LoadWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 初始化窗口
        /// </summary>
        public void InitWnd()
        {
            sldStroke.Maximum = ((HyOHIDDevice)_keyboard).TravelArray[1];
            sldStroke.Minimum = ((HyOHIDDevice)_keyboard).TravelArray[0];
            sldStroke.TickFrequency = 0.1;
            // Turns stored 0.02-unit steps back into slider units, e.g. Dt_dB 75 gives 1.5.
            sldStroke.Value = _keyboard.KeySensitivities.Dt_dB * 0.02;
        }

        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void sldStroke_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Offset runs from 0 at the slider maximum down to -30 at zero, e.g. half the maximum
            // gives -15.
            double tmpMTt = (sldStroke.Value / sldStroke.Maximum - 1) * 30;
            imgAxisTop.Margin = new Thickness(10, tmpMTt, 0, 0);     // 显示按键按压到最大值时顶部图片出现在底部图片区域内

            #region .修改Slider提示信息
            sldStroke.Tag = string.Format("{0:f1}mm", sldStroke.Value);
            #endregion
        }

        private void btnResetll_Click(object sender, RoutedEventArgs e)
        {
            // Resets the travel of every key through the stroke page, not only this key, and
            // leaves this dialog's slider unchanged.
            _pageStrokeHy.ResetAllKeyTravel();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DlgResult = false;    // 对话框结果，false为取消

            UiLibrary.AnimationEffect.ScaleEasingAnimationShow(this,
                                             .5, .5, 1, 0, 5,
                                             new TimeSpan(0, 0, 0, 0, 200), CloseWindowScaleAnimation_Completed);
        }

        private void btnSetOk_Click(object sender, RoutedEventArgs e)
        {
            DlgResult = true;

            // Stored in slider units, not in the 0.02-step byte form; any scaling is left to the
            // stroke page.
            _pageStrokeHy.SingTriggerTravel = sldStroke.Value;

            UiLibrary.AnimationEffect.ScaleEasingAnimationShow(this,
                                             .5, .5, 1, 0, 5,
                                             new TimeSpan(0, 0, 0, 0, 200), CloseWindowScaleAnimation_Completed);
        }

        private void btnResetSld_Click(object sender, RoutedEventArgs e)
        {
            // Index 2 of DefaultSensitivities holds the single-key default, next to the press and
            // release defaults at 0 and 1.
            sldStroke.Value = ((HyOHIDDevice)_keyboard).DefaultSensitivities[2];
        }

        private void CloseWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            Close();
        }

        
    }
}
