/*
 * Lets the user bind one recorded macro to the device's current button and choose how it runs,
 * then write that choice to the device or roll it back. ReLoad snapshots the button into
 * buttonParamBackup and reflects its stored function in the combo box and radio buttons. Every
 * edit to the macro, the mode or the repeat count goes through SetSaveButtonEnable, which enables
 * Save only when the edit differs from the button's stored function. Save builds a new parameter
 * set from the backup and writes it through SetKeyButtonFunction. Cancel writes the backup back,
 * and both report the change through MenuBase.KeyButtonFunctionChanged.
 */
using System;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using BelteTor;

namespace CaldeLor.Pages.FunctionMenu;
/// <summary>
/// MenuMacroQf.xaml 的交互逻辑
/// </summary>
public partial class MenuMacroQf
{
    /// <summary>
    /// Upper bound for the repeat count, applied when the box loses focus and again on save; the
    /// two count bytes could hold up to 65535, but the count never goes above this.
    /// </summary>
    private readonly int MAX_LOOP = 250;
    /// <summary>
    /// InitParam must run before InitPage and before any event fires, because later code reads
    /// _currentDevice and RadioLoop.
    /// </summary>
    public MenuMacroQf(MainWindow mainWindow, DeviceBase device)
    {
        InitializeComponent();

        InitParam(mainWindow, device);
        InitPage();

        MouseDown += MenuMacro_MouseDown;

        Loaded += MenuMacro_Loaded;
        Unloaded += MenuMacro_Unloaded;
    }

    #region 加载或卸载

    /// <summary>
    /// The combo box lists only macros with at least one item, so an empty macro cannot be
    /// assigned. Handlers are attached here and removed on unload, so repeated navigation does not
    /// stack duplicate subscriptions.
    /// </summary>
    private void MenuMacro_Loaded(object sender, RoutedEventArgs e)
    {
        ObservableCollection<MacroInfo> macros = [];
        foreach (var macro in DeviceBase.ObscMacroInfo)
        {
            if (macro.ItemCount > 0)
            {
                macros.Add(macro);
            }
        }

        cmbbMacro.ItemsSource = macros;
        // The first load has no selection, so the first macro is picked; with an empty list this
        // sets index 0 on an empty source and the range check below skips SelectedText.
        if (cmbbMacro.SelectedIndex < 0)
            cmbbMacro.SelectedIndex = 0;
        if (cmbbMacro.SelectedIndex >= 0 && cmbbMacro.SelectedIndex < macros.Count)
            SelectedText = macros[cmbbMacro.SelectedIndex].Name;
        ThemeChanged();

        chkbLoop.Checked += chkbLoop_Checked;
        chkbLoop.Unchecked += ChkbLoop_Unchecked;
        chkbLoopUntilKeyDown.Checked += ChkbLoopUntilKeyDown_Checked;
        chkbLoopUntilKeyUp.Checked += ChkbLoopUntilKeyUp_Checked;
        chkbPressPlay.Checked += ChkbPressPlay_Checked;

        cmbbMacro.SelectionChanged += CmbbMacro_SelectionChanged;
        tbLoop.TextChanged += TbLoop_TextChanged;
        tbLoop.LostFocus += TbLoop_LostFocus;

        Global.ThemeChanged += ThemeChanged;
    }

    private void MenuMacro_Unloaded(object sender, RoutedEventArgs e)
    {
        chkbLoop.Checked -= chkbLoop_Checked;
        chkbLoop.Unchecked -= ChkbLoop_Unchecked;
        chkbLoopUntilKeyDown.Checked -= ChkbLoopUntilKeyDown_Checked;
        chkbLoopUntilKeyUp.Checked -= ChkbLoopUntilKeyUp_Checked;
        chkbPressPlay.Checked -= ChkbPressPlay_Checked;

        cmbbMacro.SelectionChanged -= CmbbMacro_SelectionChanged;
        tbLoop.TextChanged -= TbLoop_TextChanged;
        tbLoop.LostFocus -= TbLoop_LostFocus;
        Global.ThemeChanged -= ThemeChanged;
    }

    /// <summary>
    /// Clicking elsewhere on the page moves focus to the count radio button, which takes focus from
    /// tbLoop and so triggers TbLoop_LostFocus to clamp the typed value.
    /// </summary>
    private void MenuMacro_MouseDown(object sender, MouseButtonEventArgs e)
    {
        if (chkbLoop.IsChecked == true)
        {
            chkbLoop.Focus();
        }
    }

    /// <summary>
    /// Picks one of two fixed palettes from Global.theme.Mode. It runs once on load and again on
    /// every Global.ThemeChanged while the page is loaded.
    /// </summary>
    private void ThemeChanged()
    {
        if (Global.theme.Mode == UiLibrary.ThemeColorIndex.Light)
        {
            cmbbMacro.Background = new SolidColorBrush(
                Color.FromRgb(
                    49, 49, 49));
            tbLoop.Background = new SolidColorBrush(
                Color.FromRgb(
                    43, 43, 43));

            lbMacro.Foreground =
            lbItem.Foreground =
            cmbbMacro.Foreground =
            tbLoop.Foreground = new SolidColorBrush(Global.COLOR_WHITE);

            chkbLoop.Foreground =
            chkbLoopUntilKeyDown.Foreground =
            chkbLoopUntilKeyUp.Foreground =
            chkbPressPlay.Foreground =
            btnMacroConfig.Foreground=
            new SolidColorBrush(Global.COLOR_WHITE);

            chkbLoop.BorderBrush =
                chkbLoopUntilKeyDown.BorderBrush =
                chkbLoopUntilKeyUp.BorderBrush =
                chkbPressPlay.BorderBrush =
                new SolidColorBrush(Global.COLOR_THEME);

            btnSave.Background = btnCancel.Background = new SolidColorBrush(Color.FromRgb(67, 67, 67));
            btnSave.Foreground = btnCancel.Foreground = new SolidColorBrush(Global.COLOR_WHITE);

        }
        else
        {
            cmbbMacro.Background =
            tbLoop.Background =
                 new SolidColorBrush(Global.COLOR_WHITE);

            cmbbMacro.Foreground =
            chkbLoop.Foreground =
            chkbLoopUntilKeyDown.Foreground =
            chkbLoopUntilKeyUp.Foreground =
            chkbPressPlay.Foreground =
                new SolidColorBrush(Color.FromRgb(49, 49, 49));

            lbMacro.Foreground =
                    lbItem.Foreground = 
                btnMacroConfig.Foreground =
                tbLoop.Foreground = new SolidColorBrush(Global.COLOR_BLACK);

            chkbLoop.BorderBrush =
                chkbLoopUntilKeyDown.BorderBrush =
                chkbLoopUntilKeyUp.BorderBrush =
                chkbPressPlay.BorderBrush =
                new SolidColorBrush(Global.COLOR_SECONDARY);

            btnSave.Background = btnCancel.Background = new SolidColorBrush(Color.FromRgb(176, 176, 176));
            btnSave.Foreground = btnCancel.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
        }
    }

    #endregion

    #region 初始化

    /// <summary>
    /// RadioLoop is the shared DataContext of all four radio buttons, so setting RadioLoop.Mode
    /// elsewhere is what checks a radio. The press-and-play option starts hidden; Hidden keeps its
    /// layout space.
    /// </summary>
    private void InitPage()
    {
        tbLoop.DataContext = this;
        LoopTime = 1;
        chkbLoop.DataContext = RadioLoop;
        chkbLoopUntilKeyDown.DataContext = RadioLoop;
        chkbLoopUntilKeyUp.DataContext = RadioLoop;
        chkbPressPlay.DataContext = RadioLoop;

        chkbPressPlay.Visibility = Visibility.Hidden;
        cmbbMacro.DataContext = this;
    }

    /// <summary>
    /// Runs whenever the page is shown for a button. It must run before Save or Cancel, because
    /// both depend on buttonParamBackup, a copy of the button as it was on entry.
    /// </summary>
    public override void ReLoad()
    {
        if (_currentDevice.CurrentButton != null)
        {
            buttonParamBackup = new KeyButtonParamBase(_currentDevice);
            buttonParamBackup.Copy(_currentDevice.CurrentButton);
            btnSave.IsEnabled = true;
            // With no macros there is nothing to assign, so Save stays off.
            if (DeviceBase.ObscMacroInfo.Count == 0)
            {
                btnSave.IsEnabled = false;
            }
            else
            {
                int index = 0;
                // The range check relies on the four macro function ids being contiguous from
                // MACRO_LOOP to MACRO_PRESSES. If the button already runs a macro, the matching
                // macro is preselected and Save starts off because nothing has changed yet. The
                // index counts positions among the non-empty macros the combo box lists and stays
                // 0 when no id matches.
                if (_currentDevice.CurrentButton.FunctionId >= (int)FunctionIndex.MACRO_LOOP
                    && _currentDevice.CurrentButton.FunctionId <= (int)FunctionIndex.MACRO_PRESSES)
                {
                    int i = 0;
                    foreach (MacroInfo macro in DeviceBase.ObscMacroInfo)
                    {
                        if (macro.ItemCount <= 0)
                            continue;
                        if (macro.TheId == _currentDevice.CurrentButton.Data[0])
                        {
                            index = i;
                            break;
                        }

                        i++;
                    }

                    btnSave.IsEnabled = false;
                }

                cmbbMacro.SelectedIndex = index;
            }

            switch ((FunctionIndex)_currentDevice.CurrentButton.FunctionId)
            {
                case FunctionIndex.MACRO_LOOP:
                    RadioLoop.Mode = MacroRunIndex.LoopTimes;
                    // The repeat count is stored big-endian in Data[1] and Data[2]; for example,
                    // Data[1]=1 and Data[2]=4 give (1<<8)|4 = 260.
                    LoopTime = (_currentDevice.CurrentButton.Data[1] << 8)
                        | _currentDevice.CurrentButton.Data[2];
                    break;
                case FunctionIndex.MACRO_KEYDOWN:
                    RadioLoop.Mode = MacroRunIndex.LoopUntilKeyDown;
                    break;
                case FunctionIndex.MACRO_KEYUP:
                    RadioLoop.Mode = MacroRunIndex.LoopUntilKeyUp;
                    break;
                case FunctionIndex.MACRO_PRESSES:
                    RadioLoop.Mode = MacroRunIndex.LoopWhilePressed;
                    break;
                // Non-macro functions default to the repeat mode, keeping the count of 1 set in
                // InitPage unless LoopTime was changed earlier.
                default:
                    RadioLoop.Mode = MacroRunIndex.LoopTimes;
                    break;
            }
        }

        // Nothing has been written yet, so there is nothing to revert.
        btnCancel.IsEnabled = false;
    }

    #endregion

    #region 单选框、输入框、下拉框事件

    /// <summary>
    /// Checking the repeat radio enables the count box and selects its text so that typing replaces
    /// the old number.
    /// </summary>
    private void chkbLoop_Checked(object sender, RoutedEventArgs e)
    {
        if (sender is RadioButton chkb)
        {
            EnableInput = chkb.IsChecked == true;
        }

        tbLoop.Focus();
        tbLoop.SelectAll();

        btnSave.IsEnabled = SetSaveButtonEnable(sender);
    }

    private void ChkbLoop_Unchecked(object sender, RoutedEventArgs e)
    {
        if (sender is RadioButton chkb)
        {
            EnableInput = chkb.IsChecked == true;
        }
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

    private void TbLoop_TextChanged(object sender, TextChangedEventArgs e)
    {
        btnSave.IsEnabled = SetSaveButtonEnable(sender);
    }

    /// <summary>
    /// Clamps the count to 1..MAX_LOOP; for example, an empty box becomes 1 and "300" becomes 250.
    /// </summary>
    private void TbLoop_LostFocus(object sender, RoutedEventArgs e)
    {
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
    /// Returns true only when the edit named by sender differs from the button's current stored
    /// function, so Save stays off for a no-op. An empty macro list always returns false.
    /// </summary>
    private bool SetSaveButtonEnable(object sender)
    {
        bool canSave = false;
        if (cmbbMacro.Items.Count <= 0)
        {
            return false;
        }

        MacroInfo? macro = cmbbMacro.SelectedItem as MacroInfo;
        //当是循环次数修改
        if (tbLoop == (sender as TextBox))
        {
            string loop = tbLoop.Text;
            // One to five digits counts as a valid number. When the button already runs the repeat
            // function, Save enables only if the count changes; for example, stored 10 and typed
            // "10" give false. This branch does not look at the selected macro.
            if (Regex.IsMatch(loop, "^[0-9]{1,5}$"))
            {
                if (_currentDevice.CurrentButton.FunctionId == (int)FunctionIndex.MACRO_LOOP)
                {
                    canSave = ((_currentDevice.CurrentButton.Data[1] << 8) | _currentDevice.CurrentButton.Data[2]) != Convert.ToInt32(loop);
                }
                else
                {
                    canSave = true;
                }
            }
            else
            {
                canSave = false;
            }
        }
        //当是宏下拉选择修改
        else if (cmbbMacro == (sender as ComboBox))
        {
            // For a button already in repeat mode with the same macro, only a different count
            // enables Save; for a different macro, any valid count does.
            if (_currentDevice.CurrentButton.FunctionId == (int)FunctionIndex.MACRO_LOOP)
            {
                if (macro!.TheId == _currentDevice.CurrentButton.Data[0])
                {
                    canSave = Regex.IsMatch(tbLoop.Text, "^[0-9]{1,5}$") && ((_currentDevice.CurrentButton.Data[1] << 8) | _currentDevice.CurrentButton.Data[2]) != Convert.ToInt32(tbLoop.Text);
                }
                else
                {
                    canSave = Regex.IsMatch(tbLoop.Text, "^[0-9]{1,5}$");
                }
            }
            else if (_currentDevice.CurrentButton.FunctionId >= (int)FunctionIndex.MACRO_KEYDOWN
                   && _currentDevice.CurrentButton.FunctionId <= (int)FunctionIndex.MACRO_PRESSES)
            {
                // For the other three macro functions, only a change of macro counts as a change
                // here, regardless of the selected mode.
                canSave = macro!.TheId != _currentDevice.CurrentButton.Data[0];
            }
            else if (RadioLoop.Mode == MacroRunIndex.LoopTimes)
            {
                canSave = Regex.IsMatch(tbLoop.Text, "^[0-9]{1,5}$");
            }
            else
            {
                canSave = true;
            }
        }
        //当是执行一定次数选中执行
        else if (chkbLoop == (sender as RadioButton))
        {
            if (_currentDevice.CurrentButton.FunctionId != (int)FunctionIndex.MACRO_LOOP)
            {
                canSave = true;
            }
            else if (Regex.IsMatch(tbLoop.Text, "^[0-9]{1,5}$") && ((_currentDevice.CurrentButton.Data[1] << 8) | _currentDevice.CurrentButton.Data[2]) != Convert.ToInt32(tbLoop.Text))
            {
                canSave = true;
            }
            else if (cmbbMacro.SelectedIndex >= 0)
            {
                canSave = macro.TheId != _currentDevice.CurrentButton.Data[0];
            }
            else
            {
                canSave = false;
            }
        }//当是循环直到再次按下选中执行
        else if (chkbLoopUntilKeyDown == (sender as RadioButton))
        {
            if (_currentDevice.CurrentButton.FunctionId != (int)FunctionIndex.MACRO_KEYDOWN)
            {
                canSave = true;
            }
            else if (cmbbMacro.SelectedIndex >= 0)
            {
                canSave = macro.TheId != _currentDevice.CurrentButton.Data[0];
            }
            else
            {
                canSave = false;
            }
        }//当是循环直到松开选中执行
        else if (chkbLoopUntilKeyUp == (sender as RadioButton))
        {
            if (_currentDevice.CurrentButton.FunctionId != (int)FunctionIndex.MACRO_KEYUP)
            {
                canSave = true;
            }
            else if (cmbbMacro.SelectedIndex >= 0)
            {
                canSave = macro.TheId != _currentDevice.CurrentButton.Data[0];
            }
            else
            {
                canSave = false;
            }
        }//当是按下即启动和按住开始松开停止选中
        else if (chkbPressPlay == (sender as RadioButton))
        {
            if (_currentDevice.CurrentButton.FunctionId != (int)FunctionIndex.MACRO_PRESSES)
            {
                canSave = true;
            }
            else if (cmbbMacro.SelectedIndex >= 0)
            {
                canSave = macro.TheId != _currentDevice.CurrentButton.Data[0];
            }
            else
            {
                canSave = false;
            }
        }

        return canSave;
    }

    #endregion

    #region 保存、撤销、前往宏配置

    /// <summary>
    /// Starts from the backup so that fields this page does not edit keep their values from entry,
    /// then replaces Data with a fresh 5-byte array holding the macro id and, in repeat mode, the
    /// count.
    /// </summary>
    private void btnSave_Click(object sender, RoutedEventArgs e)
    {
        if (cmbbMacro.SelectedIndex >= 0)
        {
            KeyButtonParamBase info = new KeyButtonParamBase(_currentDevice);
            info.Copy(buttonParamBackup);
            info.IsCustom = true;
            info.Data = new byte[5];
            MacroInfo macro = cmbbMacro.SelectedItem as MacroInfo;
            info.Data[0] = (byte)macro.TheId;
            info.Name = string.Format("{0}", macro.Name);

            switch (RadioLoop.Mode)
            {
                case MacroRunIndex.LoopTimes:
                    // Clamps again, because the count can reach Save without the box losing focus.
                    // Only zero is raised to 1 here.
                    if (tbLoop.Text == "" || LoopTime == 0)
                    {
                        LoopTime = 1;
                    }
                    else if (LoopTime > MAX_LOOP)
                    {
                        LoopTime = MAX_LOOP;
                    }

                    // Encodes the count big-endian to match the decode in ReLoad; for example, 250
                    // gives Data[1]=0 and Data[2]=250.
                    info.Data[1] = (byte)((LoopTime >> 8) & 0xff);
                    info.Data[2] = (byte)(LoopTime & 0xff);
                    info.FunctionId = (int)FunctionIndex.MACRO_LOOP;
                    break;
                case MacroRunIndex.LoopUntilKeyDown:
                    info.FunctionId = (int)FunctionIndex.MACRO_KEYDOWN;
                    break;
                case MacroRunIndex.LoopUntilKeyUp:
                    info.FunctionId = (int)FunctionIndex.MACRO_KEYUP;
                    break;
                case MacroRunIndex.LoopWhilePressed:
                    info.FunctionId = (int)FunctionIndex.MACRO_PRESSES;
                    break;
                default:
                    break;
            }

            // When the built function equals the stored one, nothing is sent to the device, but
            // the buttons still switch as if a save happened.
            if (_currentDevice.CurrentButton.CompareFunction(
                     info))
            {
                btnSave.IsEnabled = false;
                btnCancel.IsEnabled = true;
                return;
            }

            //新增宏功能
            if (_currentDevice.SetKeyButtonFunction(info))
            {
                // Listeners are told the new function first and the previous one second. The
                // backup is not refreshed, so Cancel later reverts to the state from ReLoad, not
                // to the last save.
                MenuBase.KeyButtonFunctionChanged(info, buttonParamBackup);
                btnSave.IsEnabled = false;
                btnCancel.IsEnabled = true;
            }
        }
    }

    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
        // A snapshot of the current button is taken before the write, so listeners receive the
        // function being replaced.
        KeyButtonParamBase btnInfo = new KeyButtonParamBase(_currentDevice);
        btnInfo.Copy(_currentDevice.CurrentButton);

        // Save is re-enabled after a successful revert so the user can apply the same edit again.
        if (_currentDevice.SetKeyButtonFunction(buttonParamBackup))
        {
            MenuBase.KeyButtonFunctionChanged(buttonParamBackup, btnInfo);
            btnSave.IsEnabled = true;
            btnCancel.IsEnabled = false;
        }
    }

    /// <summary>
    /// Opens macro editing for the same device; nothing happens if no main window was supplied.
    /// </summary>
    private void btnMacroConfig_Click(object sender, RoutedEventArgs e)
    {
        if (_mainWindow != null)
        {
            _mainWindow.SetCurrentPage(PageIndex.Macro, _currentDevice);
        }
    }

    #endregion

    /// <summary>
    /// 限制输入的范围
    /// </summary>
    private void tbLoop_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        TextBox text = sender as TextBox;
        string strInput = e.Text;
        string strText = text.Text;

        // Enter moves focus away from the box, which runs the LostFocus clamp.
        if (strInput == "\r")
        {
            chkbLoop.Focus();
            return;
        }

        // Builds the text as it would be after the keystroke replaces the current selection, and
        // accepts only a single digit that leaves at most three digits. For example, "25" with the
        // caret at the end accepts "0" to make "250" but rejects a fourth digit, so the box holds
        // at most 999 before clamping.
        e.Handled = !(Regex.IsMatch(strInput, "^[0-9]$") &&
                      Regex.IsMatch(strText.Remove(text.SelectionStart, text.SelectionLength)
                          .Insert(text.SelectionStart, strInput), "^[0-9]{0,3}$"));
    }
}
