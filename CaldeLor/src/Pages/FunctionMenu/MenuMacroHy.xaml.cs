/*
 * Binds the selected key of the current device to a recorded macro. On load the page fills
 * cmbbMacro with non-empty macros, applies the theme and subscribes to selection and theme events,
 * which Unloaded removes again. ReLoad snapshots the key into buttonParamBackup and preselects its
 * macro. Save builds new parameters from that snapshot and writes them, and Cancel writes the
 * snapshot back. After each successful action exactly one of Save and Cancel is enabled.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using UiLibrary;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.Window;
using static CaldeLor.Global;
using System.Windows.Markup;
using BelteTor;
using System.Windows.Media.Animation;

namespace CaldeLor.Pages.FunctionMenu
{
    /// <summary>
    /// MenuMacroHy.xaml 的交互逻辑
    /// </summary>
    public partial class MenuMacroHy : MenuMacro
    {
        private DeviceBase _device;

        public MenuMacroHy(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            InitParam(mainWindow, device);
            _device = device;
            InitPage();

            MouseDown += MenuMacro_MouseDown;
            Loaded += MenuMacro_Loaded;
            Unloaded += MenuMacro_Unloaded;
        }

        private void MenuMacro_Loaded(object sender, RoutedEventArgs e)
        {
            // Macros with an ItemCount of zero never reach the combo box.
            ObservableCollection<MacroInfo> observableCollection = new ObservableCollection<MacroInfo>();
            foreach (MacroInfo macroInfo in DeviceBase.ObscMacroInfo)
            {
                if (macroInfo.ItemCount > 0)
                {
                    observableCollection.Add(macroInfo);
                }
            }
            cmbbMacro.ItemsSource = observableCollection;
            if (cmbbMacro.SelectedIndex < 0)
            {
                cmbbMacro.SelectedIndex = 0;
            }
            // The range check covers an empty list, where no index is valid, so SelectedText is
            // set only from a real entry.
            if (cmbbMacro.SelectedIndex >= 0 && cmbbMacro.SelectedIndex < observableCollection.Count)
            {
                SelectedText = observableCollection[cmbbMacro.SelectedIndex].Name;
            }

            // Covers the current theme; the handler below only sees later switches.
            ThemeChanged();
            // Subscribing after the selection is set keeps the initial pick from enabling Save
            // through CmbbMacro_SelectionChanged.
            cmbbMacro.SelectionChanged += CmbbMacro_SelectionChanged;
            Global.ThemeChanged += ThemeChanged;
        }

        private void MenuMacro_Unloaded(object sender, RoutedEventArgs e)
        {
            // Loaded and Unloaded can repeat, so each subscription made on load is removed here;
            // otherwise handlers would pile up and the static Global.ThemeChanged would keep
            // reaching this page.
            cmbbMacro.SelectionChanged -= CmbbMacro_SelectionChanged;
            Global.ThemeChanged -= ThemeChanged;
        }

        private void MenuMacro_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void ThemeChanged()
        {
            if (Global.theme.Mode == ThemeColorIndex.Dark)
            {
                cmbbMacro.Background = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                lbMacro.Foreground = cmbbMacro.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                btnMacroConfig.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                btnSave.Background = btnCancel.Background = new SolidColorBrush(Color.FromRgb(67, 67, 67));
                btnSave.Foreground = btnCancel.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
            }
            else
            {
                cmbbMacro.Background = new SolidColorBrush(Global.COLOR_WHITE);
                cmbbMacro.Foreground = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                lbMacro.Foreground = btnMacroConfig.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                btnSave.Background = btnCancel.Background = new SolidColorBrush(Color.FromRgb(176, 176, 176));
                btnSave.Foreground = btnCancel.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
            }
        }

        private void InitPage()
        {
            cmbbMacro.DataContext = this;

        }

        public override void ReLoad()
        {
            // With no selected key nothing is snapshotted and only Cancel is disabled.
            if (_currentDevice.CurrentButton != null)
            {
                // The snapshot is taken before any change: Save builds its new parameters from it
                // and Cancel writes it back.
                buttonParamBackup = new KeyButtonParamBase(_currentDevice);
                buttonParamBackup.Copy(_currentDevice.CurrentButton);
                btnSave.IsEnabled = true;
                if (DeviceBase.ObscMacroInfo.Count == 0)
                    btnSave.IsEnabled = false;
                else
                {
                    int defaultIndex = 0;
                    // For FunctionId 12 to 15, Data[0] is matched against the TheId of each
                    // non-empty macro (the ones the combo box lists) and the match's position
                    // becomes the selection, e.g. TheIds 4, 7, 9 with Data[0] = 7 give index 1; no
                    // match leaves 0.
                    if (_currentDevice.CurrentButton.FunctionId >= 12 && _currentDevice.CurrentButton.FunctionId <= 15)
                    {
                        int m = 0;
                        foreach (MacroInfo macro in DeviceBase.ObscMacroInfo)
                        {
                            if (macro.ItemCount <= 0)
                                continue;
                            if (macro.TheId == _currentDevice.CurrentButton.Data[0])
                            {
                                defaultIndex = m;
                                break;
                            }
                            m++;
                        }

                        // Save starts disabled for such a key; a selection change raised by the
                        // next line recomputes it through CmbbMacro_SelectionChanged.
                        btnSave.IsEnabled = false;
                    }
                    cmbbMacro.SelectedIndex = defaultIndex;
                }
            }
            btnCancel.IsEnabled = false;
        }

        private void CmbbMacro_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            btnSave.IsEnabled = SetSaveButtonEnable(sender);
        }

        /// <summary>
        /// True only when the combo box has items and the event came from cmbbMacro itself.
        /// </summary>
        bool SetSaveButtonEnable(object sender)
        {
            bool bRt = false;
            if (cmbbMacro.Items.Count > 0)
            {
                if (cmbbMacro == sender as ComboBox)
                    bRt = true;
            }
            return bRt;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (cmbbMacro.SelectedIndex < 0) return;

            // Starting from the snapshot keeps every field not overwritten below as the key had it
            // before.
            KeyButtonParamBase newButtonParam = new KeyButtonParamBase(_currentDevice);
            newButtonParam.Copy(buttonParamBackup);
            newButtonParam.IsCustom = true;
            // A fresh five-byte Data holds the macro's TheId at index 0, then 0x00 and 0x01; bytes
            // 3 and 4 stay zero.
            newButtonParam.Data = new byte[5];
            MacroInfo macroInfo = cmbbMacro.SelectedItem as MacroInfo;
            newButtonParam.Data[0] = (byte)macroInfo.TheId;
            newButtonParam.Name = $"{macroInfo.Name}";
            newButtonParam.Data[1] = 0x00;
            newButtonParam.Data[2] = 0x01;
            newButtonParam.FunctionId = (byte)FunctionIndex.BUTTON_FUNCTION_MACRO;
            // An identical function is not sent to the device, yet the buttons flip as after a
            // save.
            if (_currentDevice.CurrentButton.CompareFunction(newButtonParam))
            {
                btnSave.IsEnabled = false;
                btnCancel.IsEnabled = true;
            }
            else
            {
                // Only a successful write notifies listeners, with the new and previous
                // parameters, and flips the buttons; on failure both stay as they were.
                if (_currentDevice.SetKeyButtonFunction(newButtonParam, true))
                {
                    MenuBase.KeyButtonFunctionChanged(newButtonParam, buttonParamBackup);
                    btnSave.IsEnabled = false;
                    btnCancel.IsEnabled = true;
                }
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The current state is copied before restoring so KeyButtonFunctionChanged receives it
            // as the value being replaced; Save is re-enabled so the macro can be applied again.
            var backUp = new KeyButtonParamBase(_currentDevice);
            backUp.Copy(_currentDevice.CurrentButton);
            if (_currentDevice.SetKeyButtonFunction(buttonParamBackup, true))
            {
                MenuBase.KeyButtonFunctionChanged(buttonParamBackup,backUp);
                btnSave.IsEnabled = true;
                btnCancel.IsEnabled = false;
            }
        }

        private void btnMacroConfig_Click(object sender, RoutedEventArgs e)
        {
            // Opens the macro editor page for the same device.
            if (_mainWindow != null)
                _mainWindow.SetCurrentPage(PageIndex.Macro, _currentDevice);
        }
    }
}
