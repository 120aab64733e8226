/*
 * Lets the user attach one of the device's recorded macros to the selected key, choose how it
 * repeats, and write that choice to the device or put the earlier one back. ReLoad snapshots the
 * key's current parameters into buttonParamBackup and preselects the stored macro and run mode.
 * Save builds a new parameter set from that snapshot, and Cancel writes the snapshot back. Every
 * change to the macro list or to a run-mode radio goes through SetSaveButtonEnable, which compares
 * the on-screen choice with the key's stored function id and macro id. Handlers are attached on
 * Loaded and removed on Unloaded, and colours follow the global theme.
 */
using BelteTor;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CaldeLor.Pages.FunctionMenu
{
    /// <summary>
    /// Interaction logic for MenuMacroAlexsa.xaml
    /// </summary>
    public partial class MenuMacroAlexsa : MenuMacro
    {
        public MenuMacroAlexsa(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            // InitPage must come after InitializeComponent because it assigns to named controls
            // that only exist once the XAML has been loaded.
            InitParam(mainWindow, device);
            InitPage();

            this.MouseDown += MenuMacro_MouseDown;
            this.Loaded += MenuMacro_Loaded;
            this.Unloaded += MenuMacro_Unloaded;
        }

        /// <summary>
        /// Rebuilds the macro list every time the page is loaded. Only macros with at least one
        /// recorded item are offered, so an empty recording can never be bound to a key.
        /// </summary>
        private void MenuMacro_Loaded(object sender, RoutedEventArgs e)
        {
            ObservableCollection<MacroInfo> source = new ObservableCollection<MacroInfo>();
            foreach (MacroInfo mi in DeviceBase.ObscMacroInfo)
            {
                if (mi.ItemCount > 0)
                    source.Add(mi);
            }
            cmbbMacro.ItemsSource = source;

            // With nothing selected, the first entry is chosen and the loop count falls back to 1.
            // The range check below then copies that macro's name and PlayTime only if the index
            // really points into the list, which it does not when the list is empty.
            if (cmbbMacro.SelectedIndex < 0)
            {
                cmbbMacro.SelectedIndex = 0;
                this.LoopTime = 1;
            }

            if ((cmbbMacro.SelectedIndex >= 0) && (cmbbMacro.SelectedIndex < source.Count))
            {
                this.SelectedText = source[cmbbMacro.SelectedIndex].Name;
                this.LoopTime = source[cmbbMacro.SelectedIndex].PlayTime;
            }
            ThemeChanged();

            // Handlers are attached only after the initial selection is made, so the assignments
            // above do not run SetSaveButtonEnable.
            chkbLoop.Checked += chkbLoop_Checked;
            chkbLoop.Unchecked += ChkbLoop_Unchecked;
            chkbLoopUntilKeyDown.Checked += ChkbLoopUntilKeyDown_Checked;
            chkbLoopUntilKeyUp.Checked += ChkbLoopUntilKeyUp_Checked;
            chkbPressPlay.Checked += ChkbPressPlay_Checked;
            cmbbMacro.SelectionChanged += CmbbMacro_SelectionChanged;

            Global.ThemeChanged += ThemeChanged;
        }

        /// <summary>
        /// Detaches everything Loaded attached. Because Loaded can fire again, this keeps handlers
        /// from being added twice and stops theme changes from reaching a page that is off screen.
        /// </summary>
        private void MenuMacro_Unloaded(object sender, RoutedEventArgs e)
        {
            chkbLoop.Checked -= chkbLoop_Checked;
            chkbLoop.Unchecked -= ChkbLoop_Unchecked;
            chkbLoopUntilKeyDown.Checked -= ChkbLoopUntilKeyDown_Checked;
            chkbLoopUntilKeyUp.Checked -= ChkbLoopUntilKeyUp_Checked;
            chkbPressPlay.Checked -= ChkbPressPlay_Checked;
            cmbbMacro.SelectionChanged -= CmbbMacro_SelectionChanged;

            Global.ThemeChanged -= ThemeChanged;
        }

        /// <summary>
        /// A click anywhere on the page moves keyboard focus to chkbLoop while the loop-count mode
        /// is active, taking focus away from the control that held it.
        /// </summary>
        private void MenuMacro_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (chkbLoop.IsChecked == true)
            {
                chkbLoop.Focus();
            }
        }

        /// <summary>
        /// Runs once on Loaded so the page matches the theme in force when it appears, then on each
        /// Global.ThemeChanged. In light mode, the combo box and radios use dark grey text while
        /// the labels and the macro-config button use black.
        /// </summary>
        private void ThemeChanged()
        {
            if (Global.theme.Mode == UiLibrary.ThemeColorIndex.Dark)
            {
                cmbbMacro.Background = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                lbMacro.Foreground = lbItem.Foreground = cmbbMacro.Foreground = chkbLoop.Foreground =
                    chkbLoopUntilKeyDown.Foreground = chkbLoopUntilKeyUp.Foreground = chkbPressPlay.Foreground =
                    btnMacroConfig.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                chkbLoop.BorderBrush = chkbLoopUntilKeyDown.BorderBrush = chkbLoopUntilKeyUp.BorderBrush =
                    chkbPressPlay.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                btnSave.Background = btnCancel.Background = new SolidColorBrush(Color.FromRgb(67, 67, 67));
                btnSave.Foreground = btnCancel.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
            }
            else
            {
                cmbbMacro.Background = new SolidColorBrush(Global.COLOR_WHITE);
                cmbbMacro.Foreground = chkbLoop.Foreground = chkbLoopUntilKeyDown.Foreground =
                    chkbLoopUntilKeyUp.Foreground = chkbPressPlay.Foreground = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                lbMacro.Foreground = lbItem.Foreground = btnMacroConfig.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                chkbLoop.BorderBrush = chkbLoopUntilKeyDown.BorderBrush = chkbLoopUntilKeyUp.BorderBrush =
                    chkbPressPlay.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                btnSave.Background = btnCancel.Background = new SolidColorBrush(Color.FromRgb(176, 176, 176));
                btnSave.Foreground = btnCancel.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
            }
        }

        /// <summary>
        /// The radios share RadioLoop as their DataContext, and lbLoop and the combo box use the
        /// page itself. chkbPressPlay is hidden, although its StackPanel stays visible, so only
        /// three run modes can be picked on screen.
        /// </summary>
        private void InitPage()
        {
            lbLoop.DataContext = this;
            this.LoopTime = 1;
            chkbLoop.DataContext = this.RadioLoop;
            chkbLoopUntilKeyDown.DataContext = this.RadioLoop;
            chkbLoopUntilKeyUp.DataContext = this.RadioLoop;
            chkbPressPlay.DataContext = this.RadioLoop;
            chkbPressPlay.Visibility = Visibility.Hidden;
            cmbbMacro.DataContext = this;
        }

        /// <summary>
        /// Takes a fresh backup of the selected key for Save and Cancel to build on, then shows the
        /// key's current setting. Nothing is done when no key is selected, except that Cancel is
        /// disabled.
        /// </summary>
        public override void ReLoad()
        {
            if (_currentDevice.CurrentButton != null)
            {
                buttonParamBackup = new KeyButtonParamBase(_currentDevice);
                buttonParamBackup.Copy(_currentDevice.CurrentButton);

                btnSave.IsEnabled = true;

                // With no recorded macros at all, there is nothing to save.
                if (DeviceBase.ObscMacroInfo.Count == 0)
                {
                    btnSave.IsEnabled = false;
                }
                else
                {
                    int macro_index = 0;

                    // The check covers every function id from LooptimesMacro through
                    // LoopWhilePressedMacro. For such a key, macro_index becomes the position, among
                    // the non-empty macros the list offers, of the macro whose TheId equals Data[0],
                    // or stays 0 when none matches. Save is then disabled, because the key already
                    // holds a macro function.
                    if ((_currentDevice.CurrentButton.FunctionId >= (byte)FunctionIndex.LooptimesMacro) &&
                        (_currentDevice.CurrentButton.FunctionId <= (byte)FunctionIndex.LoopWhilePressedMacro))
                    {
                        int i = 0;
                        foreach (MacroInfo mi in DeviceBase.ObscMacroInfo)
                        {
                            if (mi.ItemCount <= 0)
                                continue;
                            if (mi.TheId == _currentDevice.CurrentButton.Data[0])
                            {
                                macro_index = i;
                                break;
                            }
                            ++i;
                        }

                        btnSave.IsEnabled = false;
                    }

                    cmbbMacro.SelectedIndex = macro_index;
                }

                // Any function id that is not one of the four macro ids falls back to the
                // loop-count mode.
                switch ((FunctionIndex)_currentDevice.CurrentButton.FunctionId)
                {
                    case FunctionIndex.LooptimesMacro: RadioLoop.Mode = MacroRunIndex.LoopTimes; break;
                    case FunctionIndex.LoopUntilKeyDownMacro: RadioLoop.Mode = MacroRunIndex.LoopUntilKeyDown; break;
                    case FunctionIndex.LoopUntilKeyUpMacro: RadioLoop.Mode = MacroRunIndex.LoopUntilKeyUp; break;
                    case FunctionIndex.LoopWhilePressedMacro: RadioLoop.Mode = MacroRunIndex.LoopWhilePressed; break;
                    default: RadioLoop.Mode = MacroRunIndex.LoopTimes; break;
                }
            }

            btnCancel.IsEnabled = false;
        }
        /// <summary>
        /// EnableInput is true exactly while the loop-count radio is checked. The Unchecked handler
        /// below clears it again.
        /// </summary>
        private void chkbLoop_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            if (rb != null) this.EnableInput = rb.IsChecked == true;
            btnSave.IsEnabled = SetSaveButtonEnable(sender);
        }

        private void ChkbLoop_Unchecked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            if (rb != null) this.EnableInput = rb.IsChecked == true;
        }

        private void ChkbLoopUntilKeyDown_Checked(object sender, RoutedEventArgs e)
        {
            btnSave.IsEnabled = SetSaveButtonEnable(sender);
        }
        private void ChkbLoopUntilKeyUp_Checked(object sender, RoutedEventArgs e)
        {
            btnSave.IsEnabled = SetSaveButtonEnable(sender);
        }
        private void ChkbPressPlay_Checked(object sender, RoutedEventArgs e)
        {
            btnSave.IsEnabled = SetSaveButtonEnable(sender);
        }
        private void CmbbMacro_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            btnSave.IsEnabled = SetSaveButtonEnable(sender);
        }

        // 设置保存按钮是否可用
        private bool SetSaveButtonEnable(object sender)
        {
            bool rtn = false;

            if (cmbbMacro.Items.Count <= 0)
            {
                return rtn;
            }

            MacroInfo selected_mi = cmbbMacro.SelectedItem as MacroInfo;

            // A new macro selection also loads that macro's PlayTime as the loop count. Save is
            // enabled when the key has no macro function, or when its stored macro id differs. All
            // four macro function ids are judged alike here, so only the macro id matters, not the
            // mode.
            if (cmbbMacro == sender as ComboBox)
            {
                this.LoopTime = selected_mi.PlayTime;

                if (_currentDevice.CurrentButton.FunctionId == (byte)FunctionIndex.LooptimesMacro)
                {
                    rtn = selected_mi.TheId != _currentDevice.CurrentButton.Data[0];
                }
                else if ((_currentDevice.CurrentButton.FunctionId >= (byte)FunctionIndex.LoopUntilKeyDownMacro) &&
                    (_currentDevice.CurrentButton.FunctionId <= (byte)FunctionIndex.LoopWhilePressedMacro))
                {
                    rtn = selected_mi.TheId != _currentDevice.CurrentButton.Data[0];
                }
                else
                {
                    rtn = true;
                }
            }
            else if (chkbLoop == sender as RadioButton)
            {
                // For each radio, a stored function different from that radio's mode always
                // enables Save. When the function matches, the result depends only on whether the
                // selected macro's id differs from Data[0].
                if (_currentDevice.CurrentButton.FunctionId != (byte)FunctionIndex.LooptimesMacro)
                {
                    rtn = true;
                }
                else
                {
                    if (cmbbMacro.SelectedIndex >= 0)
                    {
                        rtn = selected_mi.TheId != _currentDevice.CurrentButton.Data[0];
                    }
                    else
                    {
                        rtn = false;
                    }
                }
            }
            else if (chkbLoopUntilKeyDown == sender as RadioButton)
            {
                if (_currentDevice.CurrentButton.FunctionId != (byte)FunctionIndex.LoopUntilKeyDownMacro)
                {
                    rtn = true;
                }
                else
                {
                    if (cmbbMacro.SelectedIndex >= 0)
                    {
                        rtn = selected_mi.TheId != _currentDevice.CurrentButton.Data[0];
                    }
                    else
                    {
                        rtn = false;
                    }
                }
            }
            else if (chkbLoopUntilKeyUp == sender as RadioButton)
            {
                if (_currentDevice.CurrentButton.FunctionId != (byte)FunctionIndex.LoopUntilKeyUpMacro)
                {
                    rtn = true;
                }
                else
                {
                    if (cmbbMacro.SelectedIndex >= 0)
                    {
                        rtn = selected_mi.TheId != _currentDevice.CurrentButton.Data[0];
                    }
                    else
                    {
                        rtn = false;
                    }
                }
            }
            else if (chkbPressPlay == sender as RadioButton)
            {
                // chkbPressPlay stands for the LoopWhilePressedMacro function.
                if (_currentDevice.CurrentButton.FunctionId != (byte)FunctionIndex.LoopWhilePressedMacro)
                {
                    rtn = true;
                }
                else
                {
                    if (cmbbMacro.SelectedIndex >= 0)
                    {
                        rtn = selected_mi.TheId != _currentDevice.CurrentButton.Data[0];
                    }
                    else
                    {
                        rtn = false;
                    }
                }
            }

            return rtn;
        }

        /// <summary>
        /// Starts from the backup taken in ReLoad so the key's other fields carry over, then
        /// replaces Data with five zero bytes, puts the macro id in Data[0], and sets the function
        /// id from RadioLoop.Mode.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (cmbbMacro.SelectedIndex >= 0)
            {
                KeyButtonParamBase kbp = new KeyButtonParamBase(_currentDevice);
                kbp.Copy(buttonParamBackup);
                kbp.IsCustom = true;
                kbp.Data = new byte[] { 0, 0, 0, 0, 0 };

                MacroInfo mi = cmbbMacro.SelectedItem as MacroInfo;

                kbp.Data[0] = (byte)mi.TheId;
                kbp.Name = string.Format("{0}", mi.Name);
                switch (RadioLoop.Mode)
                {
                    case MacroRunIndex.LoopTimes:
                        //1:宏运行次数-高8位；2:宏运行次数-低8位
                        {
                            // For example, LoopTime 300 (0x012C) gives Data[1] = 1 and Data[2] =
                            // 44. Only the low 16 bits of the count are kept.
                            kbp.Data[1] = (byte)((LoopTime >> 8) & 0xFF);
                            kbp.Data[2] = (byte)(LoopTime & 0xFF);
                            kbp.FunctionId = (byte)FunctionIndex.LooptimesMacro;
                        }
                        break;
                    case MacroRunIndex.LoopUntilKeyDown:
                        kbp.FunctionId = (byte)FunctionIndex.LoopUntilKeyDownMacro;
                        break;
                    case MacroRunIndex.LoopUntilKeyUp:
                        kbp.FunctionId = (byte)FunctionIndex.LoopUntilKeyUpMacro;
                        break;
                    case MacroRunIndex.LoopWhilePressed:
                        kbp.FunctionId = (byte)FunctionIndex.LoopWhilePressedMacro;
                        break;
                }

                // If the key already holds exactly this function, nothing is written to the
                // device. The buttons still switch so that the user can cancel back to the backup.
                if (_currentDevice.CurrentButton.CompareFunction(kbp))
                {
                    btnSave.IsEnabled = false;
                    btnCancel.IsEnabled = true;

                    return;
                }

                // The buttons change only when the device accepts the write; on failure, both keep
                // their previous state. The new parameters are passed first and the replaced ones
                // second, matching the call in btnCancel_Click.
                if (_currentDevice.SetKeyButtonFunction(kbp, false))
                {
                    KeyButtonFunctionChanged(kbp, buttonParamBackup);

                    btnSave.IsEnabled = false;
                    btnCancel.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Copies the key's present parameters before overwriting them, so the change notification
        /// can report what was replaced. The backup is not refreshed after a save, so Cancel always
        /// returns to the state captured by the last ReLoad.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            KeyButtonParamBase kbp = new KeyButtonParamBase(_currentDevice);
            kbp.Copy(_currentDevice.CurrentButton);
            if (_currentDevice.SetKeyButtonFunction(buttonParamBackup, false))
            {
                KeyButtonFunctionChanged(buttonParamBackup, kbp);

                btnSave.IsEnabled = true;
                btnCancel.IsEnabled = false;
            }
        }

        /// <summary>
        /// Opens the macro page for the same device. It does nothing when no main window was
        /// supplied.
        /// </summary>
        private void btnMacroConfig_Click(object sender, RoutedEventArgs e)
        {
            if (_mainWindow != null)
                _mainWindow.SetCurrentPage(PageIndex.Macro, _currentDevice);
        }
    }
}
