/*
 * Shows an on/off checkbox for the current profile's sensor ripple control and writes user toggles
 * to the device through IDpi.SetSensorRippleControl. The checkbox is disabled while the report
 * rate is 8000 or more. On a TgMouse, disabling it also switches ripple control off in the profile
 * and on the device. Handlers, including the static PageDpiModule.ReportRateChanged, are attached
 * on Loaded and detached on Unloaded.
 */
using BelteTor;
using LangLibrary;
using System.Windows;
using System.Windows.Controls;

namespace CaldeLor.Pages
{
    public partial class RippleControlModule : ParamModule
    {
        public RippleControlModule(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            InitControl(mainWindow, device);

            Loaded += AngleSnappingModule_Loaded;
            Unloaded += AngleSnappingModuleModule_Unloaded;
        }

        private void AngleSnappingModule_Loaded(object sender, RoutedEventArgs e)
        {
            chkbRippleControl.IsChecked = _currentDevice.CurrentProfile.DpiParam.SensorParam.IsRippleControlOn;
            // The enabled state follows the current report rate; a later ReportRateChanged
            // updates it.
            SetControllerStatus(GetReportRate() < 8000);
            ShowStatus();
            chkbRippleControl.Checked += ChkbMotionSync_CheckeChanged;
            chkbRippleControl.Unchecked += ChkbMotionSync_CheckeChanged;

            PageDpiModule.ReportRateChanged += ReportRateChanged;
        }

        private void AngleSnappingModuleModule_Unloaded(object sender, RoutedEventArgs e)
        {
            chkbRippleControl.Checked -= ChkbMotionSync_CheckeChanged;
            chkbRippleControl.Unchecked -= ChkbMotionSync_CheckeChanged;

            // A static event holds on to its subscribers, so leaving this attached would keep the
            // page alive and still reacting after it is gone.
            PageDpiModule.ReportRateChanged -= ReportRateChanged;
        }

        public override void SetByProfile()
        {
            chkbRippleControl.IsChecked = _currentDevice.CurrentProfile.DpiParam.SensorParam.IsRippleControlOn;
            ShowStatus();
        }

        private void ShowStatus()
        {
            lbStatus.SetResourceReference(ContentControl.ContentProperty, (chkbRippleControl.IsChecked == true) ? "LangKey.ON" : "LangKey.OFF");
        }

        private void ChkbMotionSync_CheckeChanged(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            // Setting IsChecked in code, as SetByProfile and SetControllerStatus do, also raises
            // Checked and Unchecked; requiring focus limits device writes to clicks on the
            // checkbox.
            if (cb != null && cb.IsFocused == true)
            {
                ProfileBase profile = _currentDevice.CurrentProfile;
                if (_currentDevice is IDpi dpi)
                {
                    // The status label updates only on success, so after a failed write it can
                    // disagree with the checkbox.
                    if (dpi.SetSensorRippleControl(profile, dpi.SensorParam.Id, cb.IsChecked == true))
                    {
                        if (_currentDevice is JmMouse)
                        {
                            _mainWindow.ShowNotification(LangLibrary.Language.GetText(LangLibrary.LangKey.SavingDevice), true, NotificationIndex.WaitForSave, 1000);
                        }

                        ShowStatus();
                    }
                }
            }
        }

        private void SetControllerStatus(bool isEnable)
        {
            // Acts only when the enabled state actually changes, so repeated rate events with the
            // same outcome send nothing.
            if (isEnable != chkbRippleControl.IsEnabled)
            {
                Global.DebugString($"**** chkbRippleControl.IsEnabled={chkbRippleControl.IsEnabled}");
                chkbRippleControl.IsEnabled = isEnable;

                // The profile flag is cleared before the write and stays cleared even if
                // SetSensorFeatureControl fails, while the checkbox is cleared only on success.
                // All three sensor flags are sent together.
                if ((isEnable == false) && _currentDevice is TgMouse mouse)
                {
                    ProfileBase profile = _currentDevice.CurrentProfile;
                    profile.DpiParam.SensorParam.IsRippleControlOn = false;

                    if (mouse.SetSensorFeatureControl(profile.ProfileId, mouse.SensorParam.Id,
                        profile.DpiParam.SensorParam.IsMotionSyncOn,
                        profile.DpiParam.SensorParam.IsRippleControlOn,
                        profile.DpiParam.SensorParam.IsAngleSnappingOn))
                    {
                        chkbRippleControl.IsChecked = false;
                        ShowStatus();
                    }
                }
            }
        }

        /// <summary>
        /// Devices other than TgMouse return 0, which keeps the checkbox enabled. For a TgMouse,
        /// Speed 0 looks up Rate in DictFullSpeed and any other speed uses DictHighSpeed; a Rate
        /// missing from the chosen dictionary throws KeyNotFoundException.
        /// </summary>
        private int GetReportRate()
        {
            int reportRate = 0;

            if (_currentDevice is TgMouse mouse)
            {
                ProfileBase profile = _currentDevice.CurrentProfile;
                if (profile.DpiParam.Speed == 0)
                {
                    reportRate = mouse.DictFullSpeed[profile.DpiParam.Rate];
                }
                else
                {
                    reportRate = mouse.DictHighSpeed[profile.DpiParam.Rate];
                }
            }

            return reportRate;
        }

        private void ReportRateChanged(int rate, bool isKey)
        {
            // When isKey is true the supplied rate is ignored and the rate is recomputed from the
            // profile. Otherwise the supplied rate is used directly, so 8000 disables the checkbox
            // and 4000 enables it.
            if (isKey)
            {
                SetControllerStatus((GetReportRate() < 8000));
            }
            else
            {
                SetControllerStatus((rate < 8000));
            }
        }
    }
}
