/*
 * Backs a dialog that sets the press and release travel for quick-trigger keys. It sizes two
 * sliders from the device's travel ranges and starts them at the device defaults. Each slider
 * movement is turned into a byte count in 0.02 steps and kept in PressTravel or ReleaseTravel.
 * Select-all, cancel-all and reset actions are handed to the virtual keyboard page and the stroke
 * page. OK and Cancel record DlgResult, play a shrink animation, and close the window when it
 * ends.
 */
using BelteTor;
using System;
using System.Windows;
using System.Windows.Controls;

namespace CaldeLor.Pages.PageHy
{
    /// <summary>
    /// SetQuickTriggerStrokeDlgOHID.xaml 的交互逻辑
    /// </summary>
    public partial class SetQuickTriggerStrokeDlgOHID : Window
    {
        /// <summary>
        /// Page that owns key selection; the select-all, cancel-all and reset buttons act on it
        /// rather than on the dialog.
        /// </summary>
        private PageVirtualKeyboardOHID _virtualKeyboard;
        private HyOHIDDevice _device;
        private PageStrokeHyOHID _strokePage;
        /// <summary>
        /// Stays readable after the window closes: true from OK, false from Cancel, and false by
        /// default if the window is closed some other way.
        /// </summary>
        public bool DlgResult;
        private bool _isManual;
        /// <summary>
        /// Press slider value in 0.02 steps, refreshed on every ValueChanged; ReleaseTravel below
        /// is kept the same way for the release slider.
        /// </summary>
        public byte PressTravel;
        public byte ReleaseTravel;

        public SetQuickTriggerStrokeDlgOHID( PageVirtualKeyboardOHID pageVirtualKeyboard,
                                            HyOHIDDevice device,PageStrokeHyOHID pageStrokeHy)
        {
            _virtualKeyboard = pageVirtualKeyboard;
            _device = device;
            _strokePage = pageStrokeHy;
            _isManual = false;
            // Must run before InitPage, because InitPage uses the slider and tips-grid elements
            // that the markup creates.
            InitializeComponent();

            InitPage();

            this.Loaded += new RoutedEventHandler(SetQuickTriggerStrokeDlg_Loaded);
            this.Unloaded += new RoutedEventHandler(SetQuickTriggerStrokeDlg_Unloaded);

            this.Background = new System.Windows.Media.SolidColorBrush(
               System.Windows.Media.Color.FromArgb(255, 37, 37, 37));  //窗口背景颜色
        }

        private void SetQuickTriggerStrokeDlg_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void SetQuickTriggerStrokeDlg_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 初始化界面
        /// </summary>
        public void InitPage()
        {
            sldPressStroke.TickFrequency = sldReleaseStroke.TickFrequency = .1;
            // Index 0 of each device travel array is used as the slider minimum and index 1 as the
            // maximum.
            sldPressStroke.Minimum = _device.PressTravel[0];
            sldReleaseStroke.Minimum = _device.ReleaseTravel[0];
            sldPressStroke.Maximum = _device.PressTravel[1];
            sldReleaseStroke.Maximum = _device.ReleaseTravel[1];

            // Defaults come from DefaultSensitivities: index 0 for press and index 1 for release.
            // The Reset buttons read the same indices.
            sldPressStroke.Value = _device.DefaultSensitivities[0];
            sldReleaseStroke.Value = _device.DefaultSensitivities[1];
            // Set only after the initial values are in place, so setting them does not pop up the
            // travel tips; from here on, user moves above 3 show the tips.
            _isManual = true;
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            _virtualKeyboard.SelectAllKey();
        }

        private void btnCancelAll_Click(object sender, RoutedEventArgs e)
        {
            _virtualKeyboard.CancelSelectAll();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DlgResult = false;    // 对话框结果，false为取消
            // The window is not closed here; Close runs in CloseWindowScaleAnimation_Completed
            // once the 200 ms shrink ends.
            UiLibrary.AnimationEffect.ScaleEasingAnimationShow(this,
                                             .5, .5, 1, 0, 5,
                                             new TimeSpan(0, 0, 0, 0, 200), CloseWindowScaleAnimation_Completed);
        }

        private void btnSetOk_Click(object sender, RoutedEventArgs e)
        {
            DlgResult = true;    // 对话框结果，ture为创建
            UiLibrary.AnimationEffect.ScaleEasingAnimationShow(this,
                                             .5, .5, 1, 0, 5,
                                             new TimeSpan(0, 0, 0, 0, 200), CloseWindowScaleAnimation_Completed);
        }

        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                // DragMove lets a left-button press anywhere on the window surface drag the window
                // around.
                DragMove();
            }
        }

        private void CloseWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            Close();
        }

        private void btnPressStroke_Click(object sender, RoutedEventArgs e)
        {
            sldPressStroke.Value = _device.DefaultSensitivities[0];
        }

        private void btnReleaseStroke_Click(object sender, RoutedEventArgs e)
        {
            sldReleaseStroke.Value = _device.DefaultSensitivities[1];
        }
        /// <summary>
        /// 触发键-行程-滑块
        /// </summary>
        private void sldPressStroke_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            #region .获取自定义触发键灵敏度要更改的值
            Slider s = sender as Slider;
            // Converts the slider value to a byte count of 0.02 units, e.g. 1.5 gives
            // Math.Round(75.0) = 75.
            PressTravel = (byte)Math.Round(s.Value / 0.02);

            #endregion

            #region .修改Slider提示信息
            sldPressStroke.Tag = string.Format("{0:f1}mm", sldPressStroke.Value);
            #endregion

            #region .更改Tips值
            // The tips grid is shared with the release slider, so whichever slider moved last
            // decides whether it shows and where.
            if (sldPressStroke.Value > 3 && _isManual)
            {
                gridTravelTips.Visibility = Visibility.Visible;
                // Each 0.1 above 3 moves the tips 10 units right, e.g. 3.5 gives tmpI 5 and a left
                // margin of -75 + 50 = -25.
                int tmpI = (int)(sldPressStroke.Value * 10 - 30);
                gridTravelTips.Margin = new Thickness(-75 + tmpI * 10, -20, 0, 0);
            }
            else
                gridTravelTips.Visibility = Visibility.Collapsed;
            #endregion
        }

        private void sldPressStroke_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }

        private void sldReleaseStroke_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// 释放键-行程-滑块
        /// </summary>
        private void sldReleaseStroke_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            #region .获取自定义触发键灵敏度要更改的值
            Slider s = sender as Slider;
            // Same 0.02 scaling as the press slider, e.g. 0.6 gives 30.
            ReleaseTravel = (byte)Math.Round(s.Value / 0.02);

            #endregion

            #region .修改Slider提示信息
            sldReleaseStroke.Tag = string.Format("{0:f1}mm", sldReleaseStroke.Value);
            #endregion

            #region .更改Tips值
            // Uses the same 3 threshold and 10-units-per-0.1 placement as the press slider, moving
            // the one shared tips grid.
            if (sldReleaseStroke.Value > 3 && _isManual)
            {
                gridTravelTips.Visibility = Visibility.Visible;
                int i = (int)(sldReleaseStroke.Value * 10 - 30);
                gridTravelTips.Margin = new Thickness(-75 + i * 10, -20, 0, 0);
            }
            else
                gridTravelTips.Visibility = Visibility.Collapsed;

            #endregion
        }

        private void btnSetAllKeyDefault_Click(object sender, RoutedEventArgs e)
        {
            // Asks the keyboard page for the quick-trigger keys first, then has the stroke page
            // reset its selected keys to the global setting.
            _virtualKeyboard.GetQuickTriggerKeys();
            _strokePage.ResetSelectedKeyGlobal();
        }
    }
}
