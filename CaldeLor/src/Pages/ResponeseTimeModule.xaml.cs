/*
 * Lets the user choose a key response time from a list of millisecond values and writes it to the
 * device. The list starts at 0 ms or 1 ms, depending on IsSupport0Ms, and ends at 20 ms. List
 * index and value therefore differ by that start value in both directions.
 */
using BelteTor;
using LangLibrary;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using UiLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// ResponeseTimeModule.xaml 的交互逻辑
    /// </summary>
    public partial class ResponeseTimeModule : ParamModule
    {
        /// <summary>
        /// The value shown at list index 0; every conversion between index and milliseconds adds or
        /// subtracts it.
        /// </summary>
        private int _minResposTime = 1;

        public ResponeseTimeModule(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            InitControl(mainWindow, device);

            Loaded += ResponeseTimeModule_Loaded;
            Unloaded += ResponeseTimeModule_Unloaded;
        }

        private void ResponeseTimeModule_Loaded(object sender, RoutedEventArgs e)
        {
            SetByProfile();

            cmbbResponseTime.SelectionChanged += CmbbResponseTime_SelectionChanged;
        }

        private void ResponeseTimeModule_Unloaded(object sender, RoutedEventArgs e)
        {
            cmbbResponseTime.SelectionChanged -= CmbbResponseTime_SelectionChanged;
        }

        /// <summary>
        /// Runs from the constructor after InitializeComponent, so the combo box already exists.
        /// With 0 ms support the list holds 21 entries, otherwise 20.
        /// </summary>
        protected override void InitControl(MainWindow mainWindow, DeviceBase device)
        {
            base.InitControl(mainWindow, device);

            if (device.IsSupport0Ms)
                _minResposTime = 0;
            else
                _minResposTime = 1;

            List<string> lstItem = new List<string>();
            for (int i = _minResposTime; i <= 20; i++)
            {
                lstItem.Add(string.Format("{0} ms", i));
            }
            cmbbResponseTime.ItemsSource = lstItem;
        }

        /// <summary>
        /// 按配置文件设置控制界面初始状态。
        /// </summary>
        public override void SetByProfile()
        {
            // For example, a stored 5 ms with a 1 ms start gives index 4, the "5 ms" entry. A
            // stored value below the start is clamped to index 0.
            int responseIndex = _currentDevice.CurrentProfile.KeyResponseTime - _minResposTime;
            if (responseIndex < 0)
                responseIndex = 0;
            cmbbResponseTime.SelectedIndex = responseIndex;
        }

        private void CmbbResponseTime_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cmbb = sender as ComboBox;
            // Only picks made from the open drop-down are written, so the SetByProfile call made
            // on load does not send a change.
            if (cmbb != null && cmbb.IsDropDownOpen)
            {
                if (cmbb.SelectedIndex >= 0)
                    ResponseTimeChanged((byte)(cmbb.SelectedIndex + _minResposTime));
            }
        }

        private void ResponseTimeChanged(byte responseTime)
        {
            var profile = _currentDevice.CurrentProfile;
            byte oldValue = 0;
            // The device is written only when its current value can be read and differs from the
            // new one.
            if (_currentDevice.GetKeyResponseTime(profile, ref oldValue) && oldValue != responseTime)
            {
                if (_currentDevice.SetKeyResponseTime(profile, responseTime))
                {
                }
            }
        }

        private void ResponseTimeChanged(byte responseTime, int selectedId)
        {
            var profile = _currentDevice.ObscProfiles[selectedId];
            byte oldValue = 0;
            if (_currentDevice.GetKeyResponseTime(profile, ref oldValue) && oldValue != responseTime)
            {
                if (_currentDevice.SetKeyResponseTime(profile, responseTime))
                {
                    _mainWindow.ShowNotification(LangLibrary.Language.GetText(LangKey.ModifyProfileSuccessTip), true, NotificationIndex.WaitForSave, 1000);
                }
            }
        }

    }
}
