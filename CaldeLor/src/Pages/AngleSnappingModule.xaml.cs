/*
 * Shows and edits the sensor's angle-snapping switch for one device. On load the checkbox mirrors
 * the profile and is enabled only below a report rate of 8000. Loading also attaches the checkbox
 * handlers and the static report-rate event, and unloading detaches them. User toggles reach the
 * device through IDpi, and disabling the box on a TgMouse also turns the feature off on the
 * device.
 */
namespace CaldeLor.Pages
{
	public partial class AngleSnappingModule: ParamModule
    {
        public AngleSnappingModule(MainWindow mainWindow, BelteTor.DeviceBase device)
        {
            this.InitializeComponent();
            InitControl(mainWindow, device);

            this.Loaded += AngleSnappingModule_Loaded ;
            this.Unloaded += AngleSnappingModuleModule_Unloaded;
        }

        private void AngleSnappingModule_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The box is set before the Checked/Unchecked handlers are attached, so this value
            // isn't sent back to the device.
            chkbAngleSnapping.IsChecked = _currentDevice.CurrentProfile.DpiParam.SensorParam.IsAngleSnappingOn;
            // Enabled state follows the current report rate. A later report-rate change updates it.
            SetControllerStatus(GetReportRate() < 8000);
            ShowStatus();
            chkbAngleSnapping.Checked += ChkbMotionSync_CheckeChanged;
            chkbAngleSnapping.Unchecked += ChkbMotionSync_CheckeChanged;

            // The event is static, so the matching removal on unload stops it calling into a
            // module that is no longer shown.
            PageDpiModule.ReportRateChanged += ReportRateChanged;
        }

        private void AngleSnappingModuleModule_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            chkbAngleSnapping.Checked -= ChkbMotionSync_CheckeChanged;
            chkbAngleSnapping.Unchecked -= ChkbMotionSync_CheckeChanged;

            PageDpiModule.ReportRateChanged -= ReportRateChanged;
        }

        public override void  SetByProfile()
        {
            chkbAngleSnapping.IsChecked = _currentDevice.CurrentProfile.DpiParam.SensorParam.IsAngleSnappingOn;
            ShowStatus();
        }

        private void ShowStatus()
        {
            lbStatus.SetResourceReference(System.Windows.Controls.ContentControl.ContentProperty, chkbAngleSnapping.IsChecked == true ? "LangKey.ON" : "LangKey.OFF");
        }

        private void ChkbMotionSync_CheckeChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            var chkb = sender as System.Windows.Controls.CheckBox;
            // Only a focused box passes this test. IsChecked changes made in code while the box
            // lacks focus, as by SetByProfile or SetControllerStatus, are not written to the
            // device.
            if(chkb != null && chkb.IsFocused)
            {
                var currProfile = _currentDevice.CurrentProfile;
                if(_currentDevice is BelteTor.IDpi dpi)
                {
                    // The ON/OFF label only changes once the device call returns true, and a
                    // JmMouse also shows the settings-sent notification.
                    if(dpi.SetSensorAngleSnapping(currProfile, dpi.SensorParam.Id, chkb.IsChecked == true) == true)
                    {
                        if (_currentDevice is BelteTor.JmMouse jmMouse)
                        {
                            _mainWindow.ShowNotification(LangLibrary.Language.GetText(LangLibrary.LangKey.SettingsSentSucess), true,
                                NotificationIndex.WaitForSave);
                        }

                        ShowStatus();
                    }
                }
            }
        }

        private void SetControllerStatus(bool isEnable)
        {
            // This works only when the enabled state actually changes, so repeated events with the
            // same outcome send nothing. Disabling on a TgMouse clears the profile flag and sends
            // all three sensor flags at once, keeping motion sync and ripple control as the
            // profile stores them. The box is unchecked only if that write succeeds.
            if (isEnable != chkbAngleSnapping.IsEnabled)
            {
                Global.DebugString($"**** chkbchkbRippleControl.IsEnabled={chkbAngleSnapping.IsEnabled}");
                chkbAngleSnapping.IsEnabled = isEnable;

                if (isEnable == false && _currentDevice is BelteTor.TgMouse tgMouse)
                {
                    var currProfile = _currentDevice.CurrentProfile;
                    currProfile.DpiParam.SensorParam.IsAngleSnappingOn = false;

                    if (tgMouse.SetSensorFeatureControl(currProfile.ProfileId, tgMouse.SensorParam.Id,
                        currProfile.DpiParam.SensorParam.IsMotionSyncOn, currProfile.DpiParam.SensorParam.IsRippleControlOn, currProfile.DpiParam.SensorParam.IsAngleSnappingOn) == true)
                    {
                        chkbAngleSnapping.IsChecked = false;
                        ShowStatus();
                    }
                }
            }
        }

        private int GetReportRate()
        {
            // Non-TgMouse devices return 0, which is below 8000, so their box stays enabled. Speed
            // 0 looks Rate up in DictFullSpeed, and any other Speed uses DictHighSpeed.
            var reportRate = 0;
            if (_currentDevice is BelteTor.TgMouse tgMouse)
            {
                var profleBase = _currentDevice.CurrentProfile;
                if (profleBase.DpiParam.Speed == 0)
                {
                    reportRate = tgMouse.DictFullSpeed[(byte)profleBase.DpiParam.Rate];
                }
                else
                {
                    reportRate = tgMouse.DictHighSpeed[(byte)profleBase.DpiParam.Rate];
                }
            }

            return reportRate;
        }

        //刷新率被修改
        private void ReportRateChanged(int rate, bool isKey)
        {
            // With isKey true the rate is re-read from the profile; otherwise the passed rate
            // decides, so 8000 disables the box and 4000 enables it.
            if(isKey == true)
            {
                SetControllerStatus(GetReportRate() < 8000);
            }
            else
            {
                SetControllerStatus(rate < 8000);
            }
        }
    }
}
