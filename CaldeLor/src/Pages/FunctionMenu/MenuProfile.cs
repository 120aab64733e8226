using System.Windows;
using BelteTor;

namespace CaldeLor.Pages.FunctionMenu
{
    /// <summary>
    /// The detail menu of the function item ChangeConfig: the key switches to the profile picked
    /// here. The function is FunctionIndex.KeyProfileSwitch with Data[0] the profile's id on the
    /// device and Data[1] its place in the list, as PageProfileConfig.AnalysisKeyOnboard reads it.
    /// </summary>
    public partial class MenuProfile : MenuBase
    {
        public MenuProfile(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            InitParam(mainWindow, device);
        }

        public override void ReLoad()
        {
            buttonParamBackup = new KeyButtonParamBase(_currentDevice);
            buttonParamBackup.Copy(_currentDevice.CurrentButton);
            cmbbProfile.ItemsSource = _currentDevice.ObscProfiles;
            cmbbProfile.SelectedIndex = buttonParamBackup.FunctionId == (byte)FunctionIndex.KeyProfileSwitch ? buttonParamBackup.Data[1] : 0;
            btnCancel.IsEnabled = false;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            ProfileBase profile = cmbbProfile.SelectedItem as ProfileBase;
            if (profile == null)
            {
                return;
            }
            KeyButtonParamBase param = new KeyButtonParamBase(_currentDevice);
            param.Copy(_currentDevice.CurrentButton);
            param.FunctionId = (byte)FunctionIndex.KeyProfileSwitch;
            param.Data = new byte[] { profile.ProfileId, (byte)profile.ID, 0, 0, 0 };
            param.Context = null;
            param.Name = profile.Name;
            param.IsCustom = true;
            btnCancel.IsEnabled = SetFunction(param);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            btnCancel.IsEnabled = !SetFunction(buttonParamBackup);
        }
    }
}
