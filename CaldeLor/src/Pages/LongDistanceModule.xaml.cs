/*
 * Shows and toggles a device's long-distance mode for the current profile. On load and in
 * SetByProfile, the state is read from the device into a checkbox and an ON/OFF label. A user
 * toggle is written to the device; on success it may pop a notice, then shows the wait-for-save
 * notification and refreshes the label.
 */
using LangLibrary;
using System.Windows;
using System.Windows.Controls;

namespace CaldeLor.Pages
{
    /// <summary>
    /// LongDistanceModule.xaml 的交互逻辑
    /// </summary>
    public partial class LongDistanceModule : ParamModule
    {
        public LongDistanceModule(MainWindow mainWindow, BelteTor.DeviceBase device)
        {
            InitializeComponent();
            InitControl(mainWindow, device);

            Loaded += LiftedModule_Loaded;
            Unloaded += LiftedModule_Unloaded;

        }

        /// <summary>
        /// Always reads through to the device's current profile, so a profile switch is seen
        /// without resetting this module.
        /// </summary>
        protected BelteTor.ProfileBase _currentProfile
        {
            get { return _currentDevice.CurrentProfile; }
        }

        private void LiftedModule_Loaded(object sender, RoutedEventArgs e)
        {
            // The direct cast requires the HID device to be a JmUsbHidDevice, and a mismatch
            // throws InvalidCastException. The handlers are attached only after IsChecked is set,
            // so this initial value is not written back.
            bool isOn = false;
            ((UsbHidDevice.JmUsbHidDevice)_currentDevice.HidDevice).GetLongDistanceMode(_currentProfile.ProfileId, ref isOn);
            chkbLongDistance.IsChecked = isOn;

            ShowStatus();

            chkbLongDistance.Checked += ChkbxLongDistance_CheckeChanged;
            chkbLongDistance.Unchecked += ChkbxLongDistance_CheckeChanged;
        }

        private void LiftedModule_Unloaded(object sender, RoutedEventArgs e)
        {
            chkbLongDistance.Checked -= ChkbxLongDistance_CheckeChanged;
            chkbLongDistance.Unchecked -= ChkbxLongDistance_CheckeChanged;
        }

        /// <summary>
        /// The direct cast requires the device to be a JmDevice.
        /// </summary>
        public override void SetByProfile()
        {
            bool isOn = false;
            ((BelteTor.JmDevice)_currentDevice).GetLongDistanceMode(_currentProfile.ProfileId, ref isOn);
            chkbLongDistance.IsChecked = isOn;
            ShowStatus();
        }

        private void ShowStatus()
        {
            lbStatus.Content = (chkbLongDistance.IsChecked == true) ?
                LangLibrary.Language.GetText(LangKey.ON) : LangLibrary.Language.GetText(LangKey.OFF);
        }

        private void ChkbxLongDistance_CheckeChanged(object sender, RoutedEventArgs e)
        {
            CheckBox chkb = sender as CheckBox;
            // The IsFocused check keeps IsChecked changes made by code while the checkbox lacks
            // focus from being written to the device.
            if (chkb != null && chkb.IsFocused)
            {
                var jmDevice = _currentDevice as BelteTor.JmDevice;
                var profile = _currentDevice.CurrentProfile;
                if (jmDevice != null)
                {
                    bool isOn = (chkb.IsChecked == true);
                    if (jmDevice.SetLongDistanceMode(profile.ProfileId, isOn))
                    {
                        bool show = Global.CheckNotificationFlag(NotificationIndex.LongDistanceMode);
                        // The notice dialog appears only when the mode is turned on and the global
                        // flag for this notice allows it. ShowDialog blocks until the dialog
                        // closes, so the save notification comes after it.
                        if (isOn && show) // for notificaiton
                        {
                            WndNoticeMsgBox mb = new WndNoticeMsgBox(LangLibrary.Language.GetText(LangKey.Notice),
                                LangLibrary.Language.GetText(LangKey.LongDistanceMode_Tip), NotificationIndex.LongDistanceMode)
                            {
                                Owner = _mainWindow
                            };
                            mb.ShowDialog();
                        }

                        _mainWindow.ShowNotification(LangLibrary.Language.GetText(LangKey.ModifyProfileSuccessTip), true, NotificationIndex.WaitForSave, 1000);
                        ShowStatus();
                    }
                }
            }
        }
    }
}
