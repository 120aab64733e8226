/*
 * Lets the user pick between a regular and a long-endurance sensor mode on a JmMouse. The combo
 * box items are rebuilt in the current language on load and on every language change, and the
 * selection is then taken from the profile's IsLpMode. A pick made from the open drop-down is sent
 * to the device with the flag set to true for index 0.
 */
using BelteTor;
using LangLibrary;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace CaldeLor.Pages
{
    /// <summary>
    /// ModelSelectedModule.xaml 的交互逻辑
    /// </summary>
    public partial class ModelSelectedModule : ParamModule
    {
        public ModelSelectedModule(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            InitControl(mainWindow, device);

            Loaded += ModelSelectedModule_Loaded;
            Unloaded += ModelSelectedModule_Unloaded;
        }

        private void ModelSelectedModule_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageChanged();

            Global.LanguageChanged += LanguageChanged;
            cmbbMode.SelectionChanged += CmbbMode_SelectionChanged;
        }

        private void ModelSelectedModule_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= LanguageChanged;
            cmbbMode.SelectionChanged -= CmbbMode_SelectionChanged;
        }

        private void LanguageChanged()
        {
            // Replacing ItemsSource drops the selection, so the index is set again from the
            // profile right after: IsLpMode true selects index 0, false selects index 1. Devices
            // other than JmMouse keep no selection.
            List<string> lstItem = new List<string>();
            lstItem.Add(LangLibrary.Language.GetText(LangKey.RegularMode));
            lstItem.Add(LangLibrary.Language.GetText(LangKey.LongEndurance));

            cmbbMode.ItemsSource = lstItem;

            var jmMouse = _currentDevice as JmMouse;
            if (jmMouse != null)
                cmbbMode.SelectedIndex = jmMouse.CurrentProfile.DpiParam.SensorParam.IsLpMode ? 0 : 1;
        }

        private void CmbbMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cmbb = sender as ComboBox;
            // Only a pick made with the drop-down open counts, so SelectedIndex set by code does
            // not write to the device. The >= 0 check skips a cleared selection.
            if (cmbb != null && cmbb.IsDropDownOpen)
            {
                if (cmbb.SelectedIndex >= 0)
                    ModeChanged(cmbb.SelectedIndex);
            }
        }

        /// <summary>
        /// 按配置文件设置控制界面初始状态。
        /// </summary>
        public override void SetByProfile()
        {
            var jmMouse = _currentDevice as JmMouse;
            if (jmMouse != null)
                cmbbMode.SelectedIndex = jmMouse.CurrentProfile.DpiParam.SensorParam.IsLpMode ? 0 : 1;
        }

        private void ModeChanged(int sel)
        {
            var jmMouse = _currentDevice as JmMouse;
            if (jmMouse != null)
            {
                var profile = _currentDevice.CurrentProfile;
                // sel == 0 passes true, matching the regular-mode item at index 0 that is selected
                // when IsLpMode is true.
                if (jmMouse.SetSensorMode(profile, jmMouse.SensorParam.Id ,sel == 0))
                {
                    _mainWindow.ShowNotification(LangLibrary.Language.GetText(LangKey.ModifyProfileSuccessTip), true, NotificationIndex.WaitForSave, 1000);
                }
            }
        }
    }
}
