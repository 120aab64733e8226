/*
 * Shows and toggles the sensor's motion sync flag for the current profile. Loaded and SetByProfile
 * copy IsMotionSyncOn into chkbMotionSync. A focused click sends the new state through
 * SetSensorMotionSync on either a JmMouse or an LdMouse. Language, theme and checkbox handlers are
 * attached in Loaded and detached in Unloaded. ShowStatus turns the checkbox state into the status
 * label after each read, each language change and each successful write.
 */
using BelteTor;
using System.Windows;
using System.Windows.Controls;

namespace CaldeLor.Pages
{
    public partial class PageMotionSyncModule : PageParamModule
    {
        public PageMotionSyncModule(MainWindow mainWindow, DeviceBase device, bool isMinAble = true)
        {
            InitializeComponent();
            InitPage(mainWindow, device, isMinAble);

            Loaded += PageLiftedModule_Loaded;
            Unloaded += PageLiftedModule_Unloaded;
        }

        private void PageLiftedModule_Loaded(object sender, RoutedEventArgs e)
        {
            // The box is synced before the Checked and Unchecked handlers are attached, so this
            // read does not write back, and every reload re-reads the current profile.
            chkbMotionSync.IsChecked = _currentDevice.CurrentProfile.DpiParam.SensorParam.IsMotionSyncOn;
            LanguageChanged();
            ThemeChanged();
            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;

            chkbMotionSync.Checked += ChkbMotionSync_CheckeChanged;
            chkbMotionSync.Unchecked += ChkbMotionSync_CheckeChanged;
        }

        private void PageLiftedModule_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;

            chkbMotionSync.Checked -= ChkbMotionSync_CheckeChanged;
            chkbMotionSync.Unchecked -= ChkbMotionSync_CheckeChanged;
        }

        /// <summary>
        /// 设备
        /// </summary>
        private MainWindow _mainWindow;
        /// <summary>
        /// The device is used as a plain DeviceBase for reads; writes first test for the concrete
        /// mouse types.
        /// </summary>
        private DeviceBase _currentDevice;
        private void InitPage(MainWindow mainWindow, DeviceBase devie, bool isMinAble)
        {
            _mainWindow = mainWindow;
            _currentDevice = devie;

            btnMin.Tag = "/Images/Minimized.png";

            btnMin.DataContext = this;
            btnTip.DataContext = this;

            IsMinSizeAble = isMinAble ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// 根据profile来设置显示信息
        /// </summary>
        public override void SetByProfile()
        {
            // The status label is refreshed here because it follows the checkbox only through
            // ShowStatus calls.
            chkbMotionSync.IsChecked = _currentDevice.CurrentProfile.DpiParam.SensorParam.IsMotionSyncOn;
            ShowStatus();
        }



        private void LanguageChanged()
        {
            lbTitle.Content = Global.CurrentLang.GetString(LangLibrary.LangIndex.MotionSynchronousTitle);
            btnTip.ToolTip = Global.CurrentLang.GetString(LangLibrary.LangIndex.MotionSynchronousTitleTips);
            // The checkbox has no text; lbStatus shows its state.
            chkbMotionSync.Content = "";

            ShowStatus();
        }

        private void ThemeChanged()
        {
            if (Global.theme.Mode == UiLibrary.ThemeColorIndex.Dark)
            {
                lbTitle.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_THEME);
                lbStatus.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_WHITE);
                btnTip.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_WHITE);
                btnTip.Tag = "#313131";
                btnTip.BorderBrush = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(224, 224, 224));
            }
            else
            {
                lbTitle.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_SECONDARY);
                lbStatus.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_BLACK);
                btnTip.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_BLACK);
                btnTip.Tag = "#F0F0F0";
                btnTip.BorderBrush = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(49, 49, 49));
            }
        }

        private void ShowStatus()
        {
            // Comparing with true makes a null IsChecked show the Disable text.
            lbStatus.Content = (chkbMotionSync.IsChecked == true) ?
                Global.CurrentLang.GetString(LangLibrary.LangIndex.Enabled) : Global.CurrentLang.GetString(LangLibrary.LangIndex.Disable);
        }

        private void ChkbMotionSync_CheckeChanged(object sender, RoutedEventArgs e)
        {
            // Only a focused checkbox, meaning a user click, writes; changes made from code
            // without focus are ignored here.
            if (sender is CheckBox checkBox && checkBox.IsFocused)
            {
                // A JmMouse write also posts the save notification, while an LdMouse write only
                // refreshes the status; for any other device type nothing is written.
                if (_currentDevice is JmMouse)
                {
                    var device = _currentDevice as JmMouse;
                    // Both branches pass the current profile, the sensor id and the new checked
                    // state, and the status updates only when the call reports success.
                    if (device.SetSensorMotionSync(_currentDevice.CurrentProfile, device.SensorParam.Id, checkBox.IsChecked == true))
                    {
                        _mainWindow.ShowNotification(Global.CurrentLang.GetString(LangLibrary.LangIndex.WaitForSave), true, NotificationIndex.WaitForSave, 1000);
                        ShowStatus();
                    }
                }
                else if (_currentDevice is LdMouse)
                {
                    var device = _currentDevice as LdMouse;
                    if (device.SetSensorMotionSync(_currentDevice.CurrentProfile, device.SensorParam.Id, checkBox.IsChecked == true))
                    {
                        ShowStatus();
                    }
                }

            }
        }

        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            SwitchSize();

            // Because IsMinSize is read after SwitchSize, it reflects the new state: the tip
            // button goes from opacity 1 to 0 when minimised and from 0 to 1 when restored.
            if (IsMinSize)
            {
                UiLibrary.AnimationEffect.OpacityAnimationShow(btnTip, 1, 0, 200);
            }
            else
            {
                UiLibrary.AnimationEffect.OpacityAnimationShow(btnTip, 0, 1, 200);
            }
        }
    }
}
