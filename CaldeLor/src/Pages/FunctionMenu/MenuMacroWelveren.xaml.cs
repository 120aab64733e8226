/*
 * Lets the user bind one of the device's recorded macros to the current button and choose how it
 * repeats, then writes that choice to the device as a function id plus a data array. ReLoad copies
 * the button's current setting into buttonParamBackup and shows it on the page: the macro whose
 * TheId equals Data[0], the run mode taken from FunctionId, and, for counted loops, a count read
 * from Data[1] and Data[2]. Every control change runs SetSaveButtonEnable, which enables Save only
 * while the page differs from the stored setting. Save builds a new setting from the backup and
 * sends it to the device, and Cancel writes the backup back. Loaded and Unloaded attach and detach
 * the change handlers, so they run only while the page is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using System.Text.RegularExpressions;

using UiLibrary;
using BelteTor;
using UiLibrary;
using LangLibrary;

namespace CaldeLor.Pages.FunctionMenu
{
    /// <summary>
    /// MenuMacroWelveren.xaml 的互動邏輯
    /// </summary>
    public partial class MenuMacroWelveren : MenuMacro
    {
        /// <summary>
        /// Highest repeat count kept. LostFocus and Save both clamp LoopTime to it, so a typed 999
        /// becomes 255.
        /// </summary>
        private readonly int MAX_LOOP = 255;

        public MenuMacroWelveren(MainWindow mainWindow, DeviceBase device)
        {

            // This must run first, because InitPage and the handlers below use the named controls
            // that InitializeComponent creates.
            InitializeComponent();
            InitParam(mainWindow, device);
            InitPage();
            this.MouseDown += MenuMacro_MouseDown;
            this.Loaded += MenuMacro_Loaded;
            this.Unloaded += MenuMacro_Unloaded;
        }

        private void MenuMacro_Loaded(object sender, RoutedEventArgs e)
        {
            // Lists only macros whose ItemCount is above zero, so an empty macro can't be picked.
            // The list is rebuilt on every load, so it follows the current contents of
            // DeviceBase.ObscMacroInfo.
            ObservableCollection<MacroInfo> obscMacros = new ObservableCollection<MacroInfo>( );
            foreach(MacroInfo macro in DeviceBase.ObscMacroInfo )
            {
                if(macro.ItemCount > 0)
                {
                    obscMacros.Add(macro);
                };
            }
            cmbbMacro.ItemsSource = obscMacros;

            if(cmbbMacro.SelectedIndex < 0)
            {
                cmbbMacro.SelectedIndex = 0;
            }

            // The range check keeps SelectedText from reading past the filtered list when that
            // list is empty.
            if(cmbbMacro.SelectedIndex >=0 && cmbbMacro.SelectedIndex < obscMacros.Count)
            {
                SelectedText = obscMacros[cmbbMacro.SelectedIndex].Name;
            }

            // Handlers are attached only after the list and selection are in place, so the initial
            // selection does not run the save-button check. Unloaded removes them, so a later load
            // does not add them twice.
            ThemeChanged();
            chkbLoop.Checked += new RoutedEventHandler(chkbLoop_Checked);
            chkbLoop.Unchecked += new RoutedEventHandler(ChkbLoop_Unchecked);
            chkbLoopUntilKeyDown.Checked += new RoutedEventHandler(ChkbLoopUntilKeyDown_Checked);
            chkbLoopUntilKeyUp.Checked += new RoutedEventHandler(ChkbLoopUntilKeyUp_Checked);
            chkbPressPlay.Checked += new RoutedEventHandler(ChkbPressPlay_Checked);
            cmbbMacro.SelectionChanged += new SelectionChangedEventHandler(CmbbMacro_SelectionChanged);
            tbLoop.TextChanged += new TextChangedEventHandler(TbLoop_TextChanged);
            tbLoop.LostFocus += new RoutedEventHandler(TbLoop_LostFocus);
            Global.ThemeChanged += new Global.ThemeChangedEvent(ThemeChanged);
        }

        private void MenuMacro_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removes the handlers attached in Loaded. New delegates to the same instance method
            // compare equal, so each removal matches its earlier addition.
            chkbLoop.Checked -= new RoutedEventHandler(chkbLoop_Checked);
            chkbLoop.Unchecked -= new RoutedEventHandler(ChkbLoop_Unchecked);
            chkbLoopUntilKeyDown.Checked -= new RoutedEventHandler(ChkbLoopUntilKeyDown_Checked);
            chkbLoopUntilKeyUp.Checked -= new RoutedEventHandler(ChkbLoopUntilKeyUp_Checked);
            chkbPressPlay.Checked -= new RoutedEventHandler(ChkbPressPlay_Checked);
            cmbbMacro.SelectionChanged -= new SelectionChangedEventHandler(CmbbMacro_SelectionChanged);
            tbLoop.TextChanged -= new TextChangedEventHandler(TbLoop_TextChanged);
            tbLoop.LostFocus -= new RoutedEventHandler(TbLoop_LostFocus);
            Global.ThemeChanged -= new Global.ThemeChangedEvent(ThemeChanged);
        }

        private void MenuMacro_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking elsewhere on the page while counted looping is chosen moves focus to its
            // radio button. That takes focus from tbLoop and runs TbLoop_LostFocus, which clamps
            // the count.
            if(chkbLoop.IsChecked == true )
            {
                chkbLoop.Focus();
            }
        }

        private void ThemeChanged()
        {
            // Any mode other than Dark gets the light palette in the else branch. Only brushes are
            // set, so this can run again each time Global.ThemeChanged fires.
            if (Global.theme.Mode == ThemeColorIndex.Dark)
            {
                cmbbMacro.Background = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                tbLoop.Background = new SolidColorBrush(Color.FromRgb(43, 43, 43));
                lbMacro.Foreground = cmbbMacro.Foreground = tbLoop.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                lbItem.Foreground = btnMacroConfig.Foreground =  chkbLoop.Foreground = chkbLoopUntilKeyDown.Foreground = chkbLoopUntilKeyUp.Foreground = chkbPressPlay.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                chkbLoop.BorderBrush = chkbLoopUntilKeyDown.BorderBrush = chkbLoopUntilKeyUp.BorderBrush = chkbPressPlay.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                btnSave.Background = btnCancel.Background = new SolidColorBrush(Color.FromRgb(67, 67, 67));
                btnSave.Foreground = btnCancel.Foreground= new SolidColorBrush(Global.COLOR_WHITE);
            }
            else
            {
                cmbbMacro.Background = tbLoop.Background = new SolidColorBrush(Global.COLOR_WHITE);
                cmbbMacro.Foreground = chkbLoop.Foreground = chkbLoopUntilKeyDown.Foreground = chkbLoopUntilKeyUp.Foreground = chkbPressPlay.Foreground = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                lbMacro.Foreground = lbItem.Foreground = btnMacroConfig.Foreground = tbLoop.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                chkbLoop.BorderBrush = chkbLoopUntilKeyDown.BorderBrush = chkbLoopUntilKeyUp.BorderBrush = chkbPressPlay.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                btnSave.Background = btnCancel.Background = new SolidColorBrush(Color.FromRgb(176, 176, 176));
                btnSave.Foreground = btnCancel.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
            }
        }

        private void InitPage()
        {
            // tbLoop binds LoopTime and EnableInput on this page. The default count of 1 is shown
            // until ReLoad reads a stored one.
            tbLoop.DataContext = this;
            LoopTime = 1;
            // All four radio buttons share RadioLoop as their data context. RadioLoop.Mode is what
            // ReLoad sets and what Save reads to pick the function id.
            chkbLoop.DataContext = RadioLoop;
            chkbLoopUntilKeyDown.DataContext = RadioLoop;
            chkbLoopUntilKeyUp.DataContext = RadioLoop;
            chkbPressPlay.DataContext = RadioLoop;
            cmbbMacro.DataContext = this;
        }

        public override void ReLoad()
        {
            // With no current button, nothing is loaded and only Cancel is turned off.
            if (_currentDevice.CurrentButton != null)
            {
                // Snapshot of the button before any edit. Save starts from it and Cancel writes it
                // back.
                buttonParamBackup = new KeyButtonParamBase(_currentDevice);
                buttonParamBackup.Copy(_currentDevice.CurrentButton);

                btnSave.IsEnabled = true;
                // With no macros at all there is nothing to assign, so Save stays off.
                if (DeviceBase.ObscMacroInfo.Count == 0 ) 
                {
                    btnSave.IsEnabled = false;
                }
                else
                {
                    int foundIndex = 0;
                    // A range check: any FunctionId from LoopTimes through LoopWhilePressed is
                    // treated as a macro assignment, with the macro id in Data[0]. In that case
                    // Save starts off, because the page then matches the device. Otherwise Save
                    // stays on, because the default selection differs from what is stored.
                    if ( _currentDevice.CurrentButton.FunctionId >= (byte)BelteTor.FunctionIndex.LoopTimes && _currentDevice.CurrentButton.FunctionId <= (byte)BelteTor.FunctionIndex.LoopWhilePressed)
                    {
                        int i = 0;
                        // Searches the non-empty macros of DeviceBase.ObscMacroInfo (the ones the
                        // combo box lists) by TheId. If no macro matches, foundIndex stays 0 and
                        // the first entry is selected.
                        foreach(MacroInfo macro in DeviceBase.ObscMacroInfo)
                        {
                            if (macro.ItemCount <= 0) { continue; }
                            if (macro.TheId == _currentDevice.CurrentButton.Data[0])
                            {
                                foundIndex = i;
                                break;
                            }
                            i++;
                        }
                        btnSave.IsEnabled = false;
                    }
                    cmbbMacro.SelectedIndex = foundIndex;
                }

                switch ((BelteTor.FunctionIndex)_currentDevice.CurrentButton.FunctionId)
                {
                    case FunctionIndex.LoopTimes:
                        RadioLoop.Mode = MacroRunIndex.LoopTimes ;
                        // The count is stored big-endian over two bytes. For example, Data[1]=1
                        // and Data[2]=44 give (1<<8)|44 = 300.
                        LoopTime = (_currentDevice.CurrentButton.Data[1] << 8) | _currentDevice.CurrentButton.Data[2];
                        break;
                    case FunctionIndex.LoopUntilKeyDown:
                        RadioLoop.Mode = MacroRunIndex.LoopUntilKeyDown ;
                        break;
                    case FunctionIndex.LoopUntilKeyUp:
                        RadioLoop.Mode = MacroRunIndex.LoopUntilKeyUp ;
                        break;
                    case FunctionIndex.LoopWhilePressed:
                        RadioLoop.Mode = MacroRunIndex.LoopWhilePressed ;
                        break;
                    default:
                        // Non-macro functions start the page in counted looping mode.
                        RadioLoop.Mode = MacroRunIndex.LoopTimes;
                        break;
                }
            }
            // Nothing has been saved on this page yet, so there is nothing to undo.
            btnCancel.IsEnabled = false;
        }

        #region 畫面、爭件相關副程式

        private void chkbLoop_Checked(object sender, RoutedEventArgs e )
        {
            RadioButton rad = sender as RadioButton;
            if( rad != null )
            {
                // Checked and Unchecked both copy the radio state into EnableInput, which tbLoop's
                // IsEnabled is bound to. As a result, the count can be edited only in counted
                // mode.
                EnableInput = (rad.IsChecked == true ) ? true : false;
            }
            // Focusing the box and selecting its text lets the next keystrokes replace the count.
            tbLoop.Focus();
            tbLoop.SelectAll();

            btnSave.IsEnabled = SetSaveButtonEnable(sender);
        }

        private void ChkbLoop_Unchecked(object sender, RoutedEventArgs e )
        {
            RadioButton rad = sender as RadioButton;
            if( rad != null )
            {
                EnableInput = (rad.IsChecked == true ) ? true : false;
            }
        }

        private void tbLoop_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox input = sender as TextBox;
            string senderText = e.Text;
            string inputText = (input as TextBox).Text;

            // Enter moves focus off the box, which runs TbLoop_LostFocus to clamp the value. Enter
            // is not checked any further.
            if( senderText == "\r")
            {
                chkbLoop.Focus();
                return;
            }

            // Each input event must be exactly one digit, and then the text it would produce is
            // checked. The typed text replaces the selection, so with "25" and the caret at the
            // end, typing 6 gives "256" and is kept, while a fourth digit is refused. Setting
            // Handled keeps rejected input out of the box.
            bool isValid = Regex.IsMatch(senderText, @"^[0-9]$");

            if (isValid)
            {
                isValid = Regex.IsMatch((inputText.Remove(input.SelectionStart, input.SelectionLength).Insert(input.SelectionStart, senderText)),
                    @"^[0-9]{0,3}$");
            }
            e.Handled = !isValid;
        }

        private void ChkbLoopUntilKeyDown_Checked(object sender, RoutedEventArgs e)
        {
            btnSave.IsEnabled = SetSaveButtonEnable(sender);
        }

        private void ChkbLoopUntilKeyUp_Checked(object sender, RoutedEventArgs e)
        {
            btnSave.IsEnabled= SetSaveButtonEnable(sender);
        }

        private void ChkbPressPlay_Checked(object sender, RoutedEventArgs e )
        {
            btnSave.IsEnabled = SetSaveButtonEnable(sender);
        }

        private void CmbbMacro_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            btnSave.IsEnabled = SetSaveButtonEnable(sender);
        }

        private void TbLoop_TextChanged(object sender, TextChangedEventArgs e)
        {
            btnSave.IsEnabled = SetSaveButtonEnable(sender);
        }

        private void TbLoop_LostFocus(object sender,RoutedEventArgs e)
        {
            // Empty text or a count below 1 becomes 1, and anything over MAX_LOOP becomes
            // MAX_LOOP. So 0 shows as 1 and 999 shows as 255.
            if (tbLoop.Text == "" || LoopTime < 1)
            {
                LoopTime = 1;
            }
            if (LoopTime > MAX_LOOP)
            {
                LoopTime = MAX_LOOP;
            }
        }

        /// <summary>
        /// Returns whether the page differs from the button's stored function, judged from the
        /// control that raised the change. Each branch compares what that control can change
        /// against FunctionId and Data, using the other controls' current values where needed. It
        /// returns false when the macro list is empty.
        /// </summary>
        private bool SetSaveButtonEnable(object sender)
        {
            bool isEnable = false;
            if(cmbbMacro.Items.Count <= 0 )
            {
                return isEnable;
            }

            MacroInfo selectedItem = cmbbMacro.SelectedItem as MacroInfo ;
            // The count text must be 1 to 5 digits. For a stored counted loop, Save turns on only
            // when the number differs: with Data[1]=0 and Data[2]=10, typing 12 enables it and
            // typing 10 again disables it. For any other stored function, a valid count enables
            // Save.
            if( tbLoop == (sender as TextBox ))
            {
                string inputText = tbLoop.Text;
                if ( Regex.IsMatch(inputText, @"^[0-9]{1,5}$"))
                {
                    if (_currentDevice.CurrentButton.FunctionId == (byte)FunctionIndex.LoopTimes )
                    {
                        isEnable = !((_currentDevice.CurrentButton.Data[1] << 8 | _currentDevice.CurrentButton.Data[2]) == Convert.ToInt32(inputText));
                    }
                    else
                    {
                        isEnable = true;
                    }
                }
                else
                {
                    isEnable = false;
                }
            }
            else if( cmbbMacro == (sender as ComboBox ))
            {
                // Stored counted loop: with the same macro the count decides, and with another
                // macro any valid count enables Save. Stored non-counted macro modes enable Save
                // when the macro differs. For any other function the chosen mode decides, and a
                // valid count is needed only in counted mode.
                if (_currentDevice.CurrentButton.FunctionId == (byte)FunctionIndex.LoopTimes )
                {
                    if (selectedItem.TheId == _currentDevice.CurrentButton.Data[0])
                    {
                        isEnable = Regex.IsMatch(tbLoop.Text, @"^[0-9]{1,5}$") && !((_currentDevice.CurrentButton.Data[1] << 8 | _currentDevice.CurrentButton.Data[2]) == Convert.ToInt32(tbLoop.Text));
                    }
                    else
                    {
                        isEnable = Regex.IsMatch(tbLoop.Text, @"^[0-9]{1,5}$");
                    }
                }
                else if (_currentDevice.CurrentButton.FunctionId >= (byte)FunctionIndex.LoopUntilKeyDown && _currentDevice.CurrentButton.FunctionId <= (byte)FunctionIndex.LoopWhilePressed)
                {
                    isEnable = (selectedItem.TheId != _currentDevice.CurrentButton.Data[0]);
                }
                else
                {
                    if (RadioLoop.Mode == MacroRunIndex.LoopTimes )
                    {
                        isEnable = Regex.IsMatch(tbLoop.Text, @"^[0-9]{1,5}$");
                    }
                    else
                    {
                        isEnable = true;
                    }
                }
            }
            else if( chkbLoop == (sender as RadioButton ))
            {
                // Each radio branch enables Save when the stored function is a different mode.
                // With the same mode, it falls back to comparing the count (counted mode only) and
                // then the macro id.
                if (_currentDevice.CurrentButton.FunctionId != (byte)FunctionIndex.LoopTimes)
                {
                    isEnable = true;
                }
                else if ((_currentDevice.CurrentButton.Data[1] << 8 | _currentDevice.CurrentButton.Data[2]) != Convert.ToInt32(tbLoop.Text))
                {
                    isEnable = true;
                }
                else if (cmbbMacro.SelectedIndex >= 0 )
                {
                    isEnable = (selectedItem.TheId != _currentDevice.CurrentButton.Data[0]);
                }
                else
                {
                    isEnable = false;
                }
            }
            else if( chkbLoopUntilKeyDown == (sender as RadioButton ))
            {
                if (_currentDevice.CurrentButton.FunctionId !=  (byte)FunctionIndex.LoopUntilKeyDown)
                {
                    isEnable = true;
                }
                else if( cmbbMacro.SelectedIndex >= 0 )
                {
                    isEnable = (selectedItem.TheId != _currentDevice.CurrentButton.Data[0]);
                }
                else
                {
                    isEnable = false;
                }
            }
            else if( chkbLoopUntilKeyUp == (sender as RadioButton))
            {
                if (_currentDevice.CurrentButton.FunctionId !=  (byte)FunctionIndex.LoopUntilKeyUp)
                {
                    isEnable = true;
                }
                else if( cmbbMacro.SelectedIndex >= 0 )
                {
                    isEnable = (selectedItem.TheId != _currentDevice.CurrentButton.Data[0]);
                }
                else
                {
                    isEnable = false;
                }
            }
            else if( chkbPressPlay == (sender as RadioButton ))
            {
                if (_currentDevice.CurrentButton.FunctionId !=  (byte)FunctionIndex.LoopWhilePressed)
                {
                    isEnable = true;
                }
                else if( cmbbMacro.SelectedIndex >= 0 )
                {
                    isEnable = (selectedItem.TheId != _currentDevice.CurrentButton.Data[0]);
                }
                else
                {
                    isEnable = false;
                }
            }
            return isEnable;
        }

        #endregion

        #region "按鈕Cick相刼監器"

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens when no macro is selected.
            if (cmbbMacro.SelectedIndex >= 0 )
            {
                KeyButtonParamBase newKeyButtonSetting = new KeyButtonParamBase(_currentDevice);
                // Starts from a copy of the backup so the button's other fields keep their saved
                // values. Data is then replaced by a fresh five-byte array holding the macro id
                // and, in counted mode, the count.
                newKeyButtonSetting.Copy(buttonParamBackup);

                newKeyButtonSetting.IsCustom = true;
                newKeyButtonSetting.Data = new byte[5];
                MacroInfo selectItem = cmbbMacro.SelectedItem as MacroInfo;
                newKeyButtonSetting.Data[0] = (byte)selectItem.TheId;
                newKeyButtonSetting.Name = String.Format("{0}", selectItem.Name);

                switch(RadioLoop.Mode)
                {
                    case MacroRunIndex.LoopTimes:
                        // Repeats the LostFocus clamp, so an empty or zero count is written as 1
                        // and a larger one as MAX_LOOP.
                        if (tbLoop.Text == "" || LoopTime == 0)
                        {
                            LoopTime = 1;
                        }
                        else if (LoopTime > MAX_LOOP )
                        {
                            LoopTime = MAX_LOOP;
                        }
                        // The high byte goes to Data[1] and the low byte to Data[2], the layout
                        // ReLoad reads back. A count of 200 gives Data[1]=0 and Data[2]=200.
                        newKeyButtonSetting.Data[1] = (byte)((LoopTime >> 8 ) & 0xFF);
                        newKeyButtonSetting.Data[2] = (byte)(LoopTime & 0xFF);
                        newKeyButtonSetting.FunctionId = (byte)FunctionIndex.LoopTimes;
                    break;
                case MacroRunIndex.LoopUntilKeyDown:
                    newKeyButtonSetting.FunctionId = (byte)FunctionIndex.LoopUntilKeyDown;
                    break;
                case MacroRunIndex.LoopUntilKeyUp:
                    newKeyButtonSetting.FunctionId = (byte)FunctionIndex.LoopUntilKeyUp;
                    break;
                case MacroRunIndex.LoopWhilePressed:
                    newKeyButtonSetting.FunctionId = (byte)FunctionIndex.LoopWhilePressed;
                    break;
                }
                // The device is written only when the new setting differs. If it matches, the
                // buttons are still switched as after a save, so Cancel can restore the backup.
                if( !_currentDevice.CurrentButton.CompareFunction(newKeyButtonSetting) )
                {
                    // Only a successful write reports the change and swaps Save and Cancel. If the
                    // write fails, both buttons stay as they are.
                    if(_currentDevice.SetKeyButtonFunction(newKeyButtonSetting, false))
                    {
                        MenuBase.KeyButtonFunctionChanged(newKeyButtonSetting, buttonParamBackup);
                        btnSave.IsEnabled = false;
                        btnCancel.IsEnabled = true;
                    }
                }
                else
                {
                    btnSave.IsEnabled = false;
                    btnCancel.IsEnabled = true;
                }
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Keeps a copy of what the device holds now, so the change report can pass it as the
            // replaced setting alongside the restored backup.
            KeyButtonParamBase oldKeyButtonSetting = new KeyButtonParamBase(_currentDevice);
            oldKeyButtonSetting.Copy(_currentDevice.CurrentButton);

            if(_currentDevice.SetKeyButtonFunction(buttonParamBackup, false))
            {
                MenuBase.KeyButtonFunctionChanged(buttonParamBackup, oldKeyButtonSetting);
                btnSave.IsEnabled = true;
                btnCancel.IsEnabled = false;
            }
        }

        private void btnMacroConfig_Click(object sender, RoutedEventArgs e)
        {
            // Opens the macro editor page for the same device. Without a main window, nothing
            // happens.
            if (_mainWindow != null)
            {
                _mainWindow.SetCurrentPage(PageIndex.Macro, _currentDevice);
            }
        }

        #endregion
    }
}
