/*
 * Shows and toggles motion sync for the current profile and keeps the control disabled at report
 * rates of 8000 or more. On load the checkbox follows the profile, the enabled state comes from
 * the profile's report rate, and the module subscribes to report-rate changes from PageDpiModule.
 * Disabling on a TgMouse also turns motion sync off on the device, while a user toggle goes to any
 * IDpi device.
 */
using BelteTor;
using LangLibrary;
using System.Windows;
using System.Windows.Controls;
using UiLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// MotionSyncModule.xaml 的交互逻辑
    /// </summary>
    public partial class MotionSyncModule : ParamModule
    {

        public MotionSyncModule(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            InitControl(mainWindow, device);

            Loaded += MotionSyncModule_Loaded;
            Unloaded += MotionSyncModule_Unloaded;
        }

        private void MotionSyncModule_Loaded(object sender, RoutedEventArgs e)
        {
            chkbMotionSync.IsChecked = _currentDevice.CurrentProfile.DpiParam.SensorParam.IsMotionSyncOn;
            SetControllerStatus(GetReportRate() < 8000);
            ShowStatus();

            chkbMotionSync.Checked += ChkbMotionSync_CheckeChanged;
            chkbMotionSync.Unchecked += ChkbMotionSync_CheckeChanged;
            // ReportRateChanged is reached through the PageDpiModule type, so it is removed again
            // on unload to keep that event from calling into an unloaded module.
            PageDpiModule.ReportRateChanged += ReportRateChanged;
        }

        private void MotionSyncModule_Unloaded(object sender, RoutedEventArgs e)
        {
            chkbMotionSync.Checked -= ChkbMotionSync_CheckeChanged;
            chkbMotionSync.Unchecked -= ChkbMotionSync_CheckeChanged;
            PageDpiModule.ReportRateChanged -= ReportRateChanged;
        }

        /// <summary>
        /// 按配置文件设置控制界面初始状态。
        /// </summary>
        public override void SetByProfile()
        {
            chkbMotionSync.IsChecked = _currentDevice.CurrentProfile.DpiParam.SensorParam.IsMotionSyncOn;
            ShowStatus();
        }

        private void ShowStatus()
        {
            // A resource reference, rather than a fixed string, keeps the label in step with later
            // language changes.
            lbStatus.SetResourceReference(Label.ContentProperty,
                (chkbMotionSync.IsChecked == true) ? "LangKey.ON" : "LangKey.OFF");
        }

        private void ChkbMotionSync_CheckeChanged(object sender, RoutedEventArgs e)
        {
            CheckBox chkb = sender as CheckBox;
            if (chkb != null && chkb.IsFocused)
            {
                var profile = _currentDevice.CurrentProfile;

                var iDpi = _currentDevice as IDpi;
                if (iDpi != null)
                {
                    // The wait-for-save notification is shown only for JmMouse devices, and the
                    // label is refreshed after any successful write.
                    if (iDpi.SetSensorMotionSync(profile, iDpi.SensorParam.Id ,chkb.IsChecked == true))
                    {
                        if (_currentDevice is JmMouse)
                        {
                            _mainWindow.ShowNotification(LangLibrary.Language.GetText(LangKey.ModifyProfileSuccessTip), true, NotificationIndex.WaitForSave, 1000);
                        }
                        ShowStatus();
                    }
                }
            }
        }

        private void SetControllerStatus(bool isEnable)
        {
            // Acts only when the enabled state actually changes. For example, a rate moving from
            // 4000 to 8000 disables the control once, and further 8000 reports do nothing.
            if (isEnable != chkbMotionSync.IsEnabled)
            {
                Global.DebugString(string.Format("**** chkbMotionSync.IsEnabled={0}", chkbMotionSync.IsEnabled));
                chkbMotionSync.IsEnabled = isEnable;
                if (!isEnable)
                {
                    // 需要同时关闭 Motion Sync
                    // CheckBox.IsChecked=True 且 IsEnable=False 时外观与 IsChecked=False 并 IsEnable=False 不同。
                    // 前者Motion Sync 相关逻辑不执行，而达不到设置目的。
                    var tgMouse = _currentDevice as TgMouse;
                    if (tgMouse != null)
                    {
                        var profile = _currentDevice.CurrentProfile;
                        profile.DpiParam.SensorParam.IsMotionSyncOn = false;
                        // Ripple control and angle snapping are passed as stored, so only motion
                        // sync changes. The checkbox is cleared only when the device accepts the
                        // write.
                        if (tgMouse.SetSensorFeatureControl(profile.ProfileId, tgMouse.SensorParam.Id, profile.DpiParam.SensorParam.IsMotionSyncOn,
                            profile.DpiParam.SensorParam.IsRippleControlOn, profile.DpiParam.SensorParam.IsAngleSnappingOn))
                        {
                            chkbMotionSync.IsChecked = false;
                            ShowStatus();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns 0 for devices other than TgMouse, which keeps the control enabled. Speed 0 looks
        /// up the Rate index in DictFullSpeed, and any other speed uses DictHighSpeed; an index
        /// missing from the dictionary throws KeyNotFoundException.
        /// </summary>
        private int GetReportRate()
        {
            int rate = 0;
            var tgMouse = _currentDevice as TgMouse;
            if (tgMouse != null)
            {
                var profile = _currentDevice.CurrentProfile;
                if (profile.DpiParam.Speed == 0)
                {
                    rate = tgMouse.DictFullSpeed[profile.DpiParam.Rate];
                }
                else
                {
                    rate = tgMouse.DictHighSpeed[profile.DpiParam.Rate];
                }
            }
            return rate;
        }

        private void ReportRateChanged(int rate, bool isKey)
        {
            // When isKey is true the rate is read again from the profile; otherwise the passed
            // rate is used directly.
            if (isKey)
                SetControllerStatus(GetReportRate() < 8000);
            else
                SetControllerStatus(rate < 8000);
        }
    }
}
