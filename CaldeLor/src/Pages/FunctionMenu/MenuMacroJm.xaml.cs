/*
 * Lets the user bind one of the device's recorded macros to the current button and choose how it
 * runs: a set number of times, until the key is pressed again, or until it is released. ReLoad
 * snapshots the button into buttonParamBackup and sets the combo box, run mode and loop count from
 * the button's FunctionId and Data bytes. Every control change calls SetSaveButtonEnable, which
 * compares the on-screen choice with the stored function, so Save is only enabled when something
 * differs. Save builds a new parameter from the backup and writes it to the device. Cancel writes
 * the backup back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelteTor;
using LangLibrary;
using UiLibrary;

namespace CaldeLor.Pages.FunctionMenu
{
    /// <summary>
    /// MenuMacroJm.xaml 的交互逻辑
    /// </summary>
    public partial class MenuMacroJm : MenuMacro
    {
        /// <summary>
        /// Upper bound for the loop count, applied in TbLoop_LostFocus and btnSave_Click. The two
        /// Data bytes could hold up to 65535, but the count is clamped to this value.
        /// </summary>
        readonly int MAX_LOOP = 250;
        /// <summary>
        /// The control handlers are attached in Loaded rather than here, so Unloaded can remove
        /// them and a page that is shown again does not subscribe twice.
        /// </summary>
        public MenuMacroJm(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();

            InitParam(mainWindow, device);
            InitPage();

            this.MouseDown += new MouseButtonEventHandler(MenuMacro_MouseDown);
            this.Loaded += new RoutedEventHandler(MenuMacro_Loaded);
            this.Unloaded += new RoutedEventHandler(MenuMacro_Unloaded);
        }

        /// <summary>
        /// Fills the combo box and then wires up the change handlers. Wiring them last means
        /// setting the initial selection here does not run SetSaveButtonEnable.
        /// </summary>
        private void MenuMacro_Loaded(object sender, RoutedEventArgs e)
        {
            ObservableCollection<MacroInfo> obscMacroInfo = new ObservableCollection<MacroInfo>();
            // Only macros with at least one item are listed, so an empty recorded macro can never
            // be assigned.
            foreach (MacroInfo info in DeviceBase.ObscMacroInfo)
            {
                if (info.ItemCount > 0)
                {
                    obscMacroInfo.Add(info);
                }
            }
            cmbbMacro.ItemsSource = obscMacroInfo;

            if (cmbbMacro.SelectedIndex < 0)
            {
                cmbbMacro.SelectedIndex = 0;
            }

            // The bounds check covers an empty filtered list, where there is no name to show.
            if ((cmbbMacro.SelectedIndex >= 0) && (cmbbMacro.SelectedIndex < obscMacroInfo.Count))
            {
                this.SelectedText = obscMacroInfo[cmbbMacro.SelectedIndex].Name;
            }

            ThemeChanged();

            this.chkbLoop.Checked += new RoutedEventHandler(chkbLoop_Checked);
            this.chkbLoop.Unchecked += new RoutedEventHandler(ChkbLoop_Unchecked);
            this.chkbLoopUntilKeyDown.Checked += new RoutedEventHandler(ChkbLoopUntilKeyDown_Checked);
            this.chkbLoopUntilKeyUp.Checked += new RoutedEventHandler(ChkbLoopUntilKeyUp_Checked);
            this.chkbPressPlay.Checked += new RoutedEventHandler(ChkbPressPlay_Checked);
            this.cmbbMacro.SelectionChanged += new SelectionChangedEventHandler(CmbbMacro_SelectionChanged);
            this.tbLoop.TextChanged += new TextChangedEventHandler(TbLoop_TextChanged);
            this.tbLoop.LostFocus += new RoutedEventHandler(TbLoop_LostFocus);
            Global.ThemeChanged += new Global.ThemeChangedEvent(ThemeChanged);
        }

        /// <summary>
        /// Unsubscribing from the static Global.ThemeChanged event stops it from keeping this page
        /// alive. Removing the control handlers keeps the next Loaded from adding second copies.
        /// </summary>
        private void MenuMacro_Unloaded(object sender, RoutedEventArgs e)
        {
            this.chkbLoop.Checked -= new RoutedEventHandler(chkbLoop_Checked);
            this.chkbLoop.Unchecked -= new RoutedEventHandler(ChkbLoop_Unchecked);
            this.chkbLoopUntilKeyDown.Checked -= new RoutedEventHandler(ChkbLoopUntilKeyDown_Checked);
            this.chkbLoopUntilKeyUp.Checked -= new RoutedEventHandler(ChkbLoopUntilKeyUp_Checked);
            this.chkbPressPlay.Checked -= new RoutedEventHandler(ChkbPressPlay_Checked);
            this.cmbbMacro.SelectionChanged -= new SelectionChangedEventHandler(CmbbMacro_SelectionChanged);
            this.tbLoop.TextChanged -= new TextChangedEventHandler(TbLoop_TextChanged);
            this.tbLoop.LostFocus -= new RoutedEventHandler(TbLoop_LostFocus);
            Global.ThemeChanged -= new Global.ThemeChangedEvent(ThemeChanged);
        }

        /// <summary>
        /// Clicking the page background moves focus to the loop radio button while it is checked,
        /// so tbLoop loses focus and TbLoop_LostFocus clamps the typed count.
        /// </summary>
        private void MenuMacro_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.chkbLoop.IsChecked == true)
            {
                chkbLoop.Focus();
            }
        }

        /// <summary>
        /// Recolours labels, inputs, radio buttons and buttons. Any theme mode other than Dark gets
        /// the light palette.
        /// </summary>
        private void ThemeChanged()
        {
            if (Global.theme.Mode == ThemeColorIndex.Dark)
            {
                lbMacro.Foreground = cmbbMacro.Foreground = lbItem.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_WHITE);
                tbLoop.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_WHITE);
                cmbbMacro.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(49, 49, 49));
                tbLoop.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(43, 43, 43));

                chkbLoop.Foreground = chkbLoopUntilKeyDown.Foreground = chkbLoopUntilKeyUp.Foreground = chkbPressPlay.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_WHITE);
                chkbLoop.BorderBrush = chkbLoopUntilKeyDown.BorderBrush = chkbLoopUntilKeyUp.BorderBrush =  chkbPressPlay.BorderBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_THEME);

                btnMacroConfig.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_WHITE);
                btnSave.Background = btnCancel.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(67, 67, 67));
                btnSave.Foreground = btnCancel.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_WHITE);
            }
            else
            {
                cmbbMacro.Background = tbLoop.Background = new System.Windows.Media.SolidColorBrush(Global.COLOR_WHITE);
                cmbbMacro.Foreground = chkbLoop.Foreground = chkbLoopUntilKeyDown.Foreground = chkbLoopUntilKeyUp.Foreground = chkbPressPlay.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(49, 49, 49));
                lbMacro.Foreground = lbItem.Foreground = btnMacroConfig.Foreground = tbLoop.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_BLACK);
                chkbLoop.BorderBrush = chkbLoopUntilKeyDown.BorderBrush = chkbLoopUntilKeyUp.BorderBrush = chkbPressPlay.BorderBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_SECONDARY);
                btnSave.Background = btnCancel.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(176, 176, 176));
                btnSave.Foreground = btnCancel.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_BLACK);
            }
        }

        /// <summary>
        /// Points tbLoop's LoopTime and EnableInput bindings at this page, and gives the four radio
        /// buttons the shared RadioLoop object as their DataContext.
        /// </summary>
        private void InitPage()
        {
            this.tbLoop.DataContext = this;
            this.LoopTime = 1;

            this.chkbLoop.DataContext = this.RadioLoop;
            this.chkbLoopUntilKeyDown.DataContext = this.RadioLoop;
            this.chkbLoopUntilKeyUp.DataContext = this.RadioLoop;
            this.chkbPressPlay.DataContext = this.RadioLoop;
            // With this radio button hidden, the press-to-play mode cannot be picked here, though
            // ReLoad can still show it for a button already set that way.
            this.chkbPressPlay.Visibility = Visibility.Collapsed;

            this.cmbbMacro.DataContext = this;
        }

        /// <summary>
        /// Called each time the page is shown for the current button. The copy taken here stays
        /// fixed until the next ReLoad, so Cancel always restores the state the button had before
        /// this page changed it.
        /// </summary>
        public override void ReLoad()
        {
            if (this._currentDevice.CurrentButton != null)
            {
                this.buttonParamBackup = new KeyButtonParamBase(this._currentDevice);
                this.buttonParamBackup.Copy(this._currentDevice.CurrentButton);
                // Save starts enabled, because a button that has no macro yet can take the first
                // one right away.
                this.btnSave.IsEnabled = true;

                if (DeviceBase.ObscMacroInfo.Count == 0)
                {
                    this.btnSave.IsEnabled = false;
                }
                else
                {
                    int index = 0;
                    // FunctionIds from LoopMacro through PressKeyPlayMacro are treated as the
                    // macro functions here and in SetSaveButtonEnable. For these, Data[0] holds
                    // the macro id.
                    if ((this._currentDevice.CurrentButton.FunctionId >= (byte)FunctionIndex.LoopMacro) && (this._currentDevice.CurrentButton.FunctionId <= (byte)FunctionIndex.PressKeyPlayMacro))
                    {
                        int cnt = 0;
                        foreach (MacroInfo info in DeviceBase.ObscMacroInfo)
                        {
                            // Empty macros are not listed in the combo box, so they are not counted.
                            if (info.ItemCount <= 0)
                            {
                                continue;
                            }
                            // index is the position of the first matching entry among the listed,
                            // non-empty macros. If none matches, it stays 0.
                            if (info.TheId == this._currentDevice.CurrentButton.Data[0])
                            {
                                index = cnt;
                                break;
                            }
                            cnt++;
                        }
                        // The button already holds a macro function, so the page starts with
                        // nothing to save.
                        this.btnSave.IsEnabled = false;
                    }
                    this.cmbbMacro.SelectedIndex = index;
                }


                switch (this._currentDevice.CurrentButton.FunctionId)
                {
                    case (byte)FunctionIndex.LoopMacro:
                        this.RadioLoop.Mode = MacroRunIndex.LoopTimes;
                        // The count is stored big-endian in Data[1] and Data[2]. For example,
                        // Data[1]=0x01 and Data[2]=0x02 give (1<<8)|2 = 258.
                        this.LoopTime = (this._currentDevice.CurrentButton.Data[1] << 8) | this._currentDevice.CurrentButton.Data[2];
                        break;
                    case (byte)FunctionIndex.LoopMacroPressKeyEnd:
                        this.RadioLoop.Mode = MacroRunIndex.LoopUntilKeyDown;
                        break;
                    case (byte)FunctionIndex.LoopMacroReleaseKeyEnd:
                        this.RadioLoop.Mode = MacroRunIndex.LoopUntilKeyUp;
                        break;
                    case (byte)FunctionIndex.PressKeyPlayMacro:
                        this.RadioLoop.Mode = MacroRunIndex.LoopWhilePressed;
                        break;
                    // Buttons without a macro function default to the fixed-count mode.
                    default:
                        this.RadioLoop.Mode = MacroRunIndex.LoopTimes;
                        break;
                }

            }

            // Nothing has been written from this page yet, so there is nothing to undo.
            this.btnCancel.IsEnabled = false;
        }

        /// <summary>
        /// Enables the count box and selects its whole text, so the next digits typed replace the
        /// old count.
        /// </summary>
        private void chkbLoop_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            if (rb != null)
            {
                EnableInput = rb.IsChecked == true;
            }
            this.tbLoop.Focus();
            this.tbLoop.SelectAll();
            this.btnSave.IsEnabled = SetSaveButtonEnable(sender);
        }

        /// <summary>
        /// Disables the count box when another mode is chosen.
        /// </summary>
        private void ChkbLoop_Unchecked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            if (rb != null)
            {
                EnableInput = rb.IsChecked == true;
            }
        }

        private void ChkbLoopUntilKeyDown_Checked(object sender, RoutedEventArgs e)
        {
            this.btnSave.IsEnabled = SetSaveButtonEnable(sender);
        }

        private void ChkbLoopUntilKeyUp_Checked(object sender, RoutedEventArgs e)
        {
            this.btnSave.IsEnabled = SetSaveButtonEnable(sender);
        }

        private void ChkbPressPlay_Checked(object sender, RoutedEventArgs e)
        {
            this.btnSave.IsEnabled = SetSaveButtonEnable(sender);
        }

        private void CmbbMacro_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.btnSave.IsEnabled = SetSaveButtonEnable(sender);
        }

        private void TbLoop_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.btnSave.IsEnabled = SetSaveButtonEnable(sender);
        }

        /// <summary>
        /// Clamps the count when editing ends. An empty box or a value below 1 becomes 1, and for
        /// example 999 becomes 250.
        /// </summary>
        private void TbLoop_LostFocus(object sender, RoutedEventArgs e)
        {
            if ((this.tbLoop.Text == "") || (this.LoopTime < 1))
            {
                this.LoopTime = 1;
            }

            if (this.LoopTime > MAX_LOOP)
            {
                this.LoopTime = MAX_LOOP;
            }
        }

        /// <summary>
        /// Decides whether Save should be enabled after a change from sender, by comparing the
        /// on-screen choice with the current button's FunctionId and Data. With an empty macro list
        /// it always returns false.
        /// </summary>
        private bool SetSaveButtonEnable(object sender)
        {
            bool enable = false;
            if(this.cmbbMacro.Items.Count <= 0)
            {
                return enable;
            }
            MacroInfo info = this.cmbbMacro.SelectedItem as MacroInfo;

            // A count edit counts as a change only when the text is 1 to 5 digits. If the button
            // already loops a fixed number of times, the count must also differ from the stored
            // one: a stored count of 5 with text "5" gives false, and text "6" gives true.
            if ((sender as TextBox) == this.tbLoop)
            {
                string sstr = this.tbLoop.Text;
                if (System.Text.RegularExpressions.Regex.IsMatch(sstr, "^[0-9]{1,5}$"))
                {
                    if (this._currentDevice.CurrentButton.FunctionId == (byte)FunctionIndex.LoopMacro)
                    {
                        if (((this._currentDevice.CurrentButton.Data[1] << 8) | this._currentDevice.CurrentButton.Data[2]) != Convert.ToInt32(sstr))
                        {
                            enable = true;
                        }
                        else
                        {
                            enable = false;
                        }
                    }
                    else
                    {
                        enable = true;
                    }
                }
                else
                {
                    enable = false;
                }
            }
            else if ((sender as ComboBox) == this.cmbbMacro)
            {
                // The button already loops a fixed number of times. With the same macro, only a
                // different count is a change. With another macro, any well-formed count is.
                if (this._currentDevice.CurrentButton.FunctionId == (byte)FunctionIndex.LoopMacro)
                {
                    if (info.TheId == this._currentDevice.CurrentButton.Data[0])
                    {
                        if (System.Text.RegularExpressions.Regex.IsMatch(this.tbLoop.Text, "^[0-9]{1,5}$") && (((this._currentDevice.CurrentButton.Data[1] << 8) | this._currentDevice.CurrentButton.Data[2]) != Convert.ToInt32(this.tbLoop.Text)))
                        {
                            enable = true;
                        }
                        else
                        {
                            enable = false;
                        }
                    }
                    else
                    {
                        enable = System.Text.RegularExpressions.Regex.IsMatch(this.tbLoop.Text, "^[0-9]{1,5}$");
                    }
                }
                else if ((this._currentDevice.CurrentButton.FunctionId >= (byte)FunctionIndex.LoopMacro) && (this._currentDevice.CurrentButton.FunctionId <= (byte)FunctionIndex.PressKeyPlayMacro))
                {
                    // The button uses one of the other macro modes, so picking another macro is
                    // the only change this sender can make.
                    if (info.TheId == this._currentDevice.CurrentButton.Data[0])
                    {
                        enable = false;
                    }
                    else
                    {
                        enable = true;
                    }
                }
                else if (this.RadioLoop.Mode == MacroRunIndex.LoopTimes)
                {
                    enable = System.Text.RegularExpressions.Regex.IsMatch(this.tbLoop.Text, "^[0-9]{1,5}$");
                }
                else
                {
                    enable = true;
                }
            }
            else if ((sender as RadioButton) == this.chkbLoop)
            {
                // Choosing a mode different from the stored function is always a change. Otherwise
                // Save depends on the count or the selected macro differing.
                if (this._currentDevice.CurrentButton.FunctionId != (byte)FunctionIndex.LoopMacro)
                {
                    enable = true;
                }
                else
                {
                    if (((this._currentDevice.CurrentButton.Data[1] << 8) | this._currentDevice.CurrentButton.Data[2]) != Convert.ToInt32(this.tbLoop.Text))
                    {
                        enable = true;
                    }
                    else if (this.cmbbMacro.SelectedIndex >= 0)
                    {
                        if (info.TheId == this._currentDevice.CurrentButton.Data[0])
                        {
                            enable = false;
                        }
                        else
                        {
                            enable = true;
                        }
                    }
                    else
                    {
                        enable = false;

                    }
                }
            }
            else if ((sender as RadioButton) == this.chkbLoopUntilKeyDown)
            {
                // Same rule as the other mode buttons: a different stored function enables Save,
                // and otherwise only a different selected macro does.
                if (this._currentDevice.CurrentButton.FunctionId != (byte)FunctionIndex.LoopMacroPressKeyEnd)
                {
                    enable = true;
                }
                else if (this.cmbbMacro.SelectedIndex >= 0)
                {
                    if (info.TheId == this._currentDevice.CurrentButton.Data[0])
                    {
                        enable = false;
                    }
                    else
                    {
                        enable = true;
                    }
                }
                else
                {
                    enable = false;
                }
            }
            else if ((sender as RadioButton) == this.chkbLoopUntilKeyUp)
            {
                if (this._currentDevice.CurrentButton.FunctionId != (byte)FunctionIndex.LoopMacroReleaseKeyEnd)
                {
                    enable = true;
                }
                else if (this.cmbbMacro.SelectedIndex >= 0)
                {
                    if (info.TheId == this._currentDevice.CurrentButton.Data[0])
                    {
                        enable = false;
                    }
                    else
                    {
                        enable = true;
                    }
                }
                else
                {
                    enable = false;
                }
            }
            else if ((sender as RadioButton) == this.chkbPressPlay)
            {
                if (this._currentDevice.CurrentButton.FunctionId != (byte)FunctionIndex.PressKeyPlayMacro)
                {
                    enable = true;
                }
                else if (this.cmbbMacro.SelectedIndex >= 0)
                {
                    if (info.TheId == this._currentDevice.CurrentButton.Data[0])
                    {
                        enable = false;
                    }
                    else
                    {
                        enable = true;
                    }
                }
                else
                {
                    enable = false;
                }
            }

            return enable;
        }

        /// <summary>
        /// Builds the new parameter from a copy of the backup, so fields this page does not set
        /// keep their pre-edit values. Data is then replaced with a fresh 5-byte array.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (this.cmbbMacro.SelectedIndex >= 0)
            {
                KeyButtonParamBase buttonParam = new KeyButtonParamBase(this._currentDevice);

                buttonParam.Copy(this.buttonParamBackup);
                buttonParam.IsCustom = true;
                buttonParam.Data = new byte[5];
                MacroInfo info = this.cmbbMacro.SelectedItem as MacroInfo;
                buttonParam.Data[0] = (byte)info.TheId;
                buttonParam.Name = string.Format("{0}", info.Name);
                switch (this.RadioLoop.Mode)
                {
                    case MacroRunIndex.LoopTimes:
                        // The count is clamped again here, because Save can be clicked while
                        // tbLoop still has focus and TbLoop_LostFocus has not run.
                        if ((this.tbLoop.Text == "") || (this.LoopTime == 0))
                        {
                            this.LoopTime = 1;
                        }
                        else if (this.LoopTime > MAX_LOOP)
                        {
                            this.LoopTime = MAX_LOOP;
                        }
                        // Packs the count big-endian into two bytes. For example, 250 gives
                        // Data[1]=0 and Data[2]=250, which ReLoad reads back as (0<<8)|250 = 250.
                        buttonParam.Data[1] = ((byte)((this.LoopTime >> 8) & 0xFF));
                        buttonParam.Data[2] = ((byte)((this.LoopTime) & 0xFF));
                        buttonParam.FunctionId = (byte)FunctionIndex.LoopMacro;
                        break;
                    case MacroRunIndex.LoopUntilKeyDown:
                        buttonParam.FunctionId = (byte)FunctionIndex.LoopMacroPressKeyEnd;
                        break;
                    case MacroRunIndex.LoopUntilKeyUp:
                        buttonParam.FunctionId = (byte)FunctionIndex.LoopMacroReleaseKeyEnd;
                        break;
                    case MacroRunIndex.LoopWhilePressed:
                        buttonParam.FunctionId = (byte)FunctionIndex.PressKeyPlayMacro;
                        break;
                    // An unknown mode leaves the FunctionId copied from the backup.
                    default:
                        break;
                }

                // When the new function equals what the button already has, nothing is written to
                // the device, but the buttons are set as after a save.
                if (this._currentDevice.CurrentButton.CompareFunction(buttonParam))
                {
                    this.btnSave.IsEnabled = false;
                    this.btnCancel.IsEnabled = true;
                    return;
                }

                bool ok = this._currentDevice.SetKeyButtonFunction(buttonParam, false);
                if (ok)
                {
                    // Handlers receive the new parameter first and the pre-edit backup second.
                    KeyButtonFunctionChanged(buttonParam, buttonParamBackup);
                    this.btnSave.IsEnabled = false;
                    this.btnCancel.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// The current button is copied before the backup is written back, so
        /// KeyButtonFunctionChanged can report the restored function together with the one it
        /// replaced. Save is re-enabled so the undone choice can be written again.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            KeyButtonParamBase button = new KeyButtonParamBase(this._currentDevice);

            button.Copy(this._currentDevice.CurrentButton);
            bool ok = this._currentDevice.SetKeyButtonFunction(this.buttonParamBackup, false);

            if (ok)
            {
                KeyButtonFunctionChanged(this.buttonParamBackup, button);
                this.btnSave.IsEnabled = true;
                this.btnCancel.IsEnabled = false;
            }
        }

        /// <summary>
        /// Opens the macro page for the same device, where macros are recorded and edited. Nothing
        /// happens without a main window.
        /// </summary>
        private void btnMacroConfig_Click(object sender, RoutedEventArgs e)
        {
            if (this._mainWindow != null)
            {
                this._mainWindow.SetCurrentPage(PageIndex.Macro, this._currentDevice);
            }
        }

        /// <summary>
        /// Filters typed characters before they reach tbLoop. Enter moves focus to the loop radio
        /// button, which runs the LostFocus clamp.
        /// </summary>
        private void tbLoop_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox tb = sender as TextBox;
            string s = e.Text;
            string orgstr = tb.Text;

            if(s == "\r")
            {
                this.chkbLoop.Focus();
                return;
            }

            bool input = System.Text.RegularExpressions.Regex.IsMatch(s, "^[0-9]$");

            if (input)
            {
                // Builds the text as it would look after the typed character replaces the current
                // selection. For example, with "12" and the caret at the end, typing "3" gives
                // "123" and is accepted, while another digit would give four digits and is
                // rejected.
                string sstr = orgstr.Remove(tb.SelectionStart, tb.SelectionLength).Insert(tb.SelectionStart, s);
                input = System.Text.RegularExpressions.Regex.IsMatch(sstr, "^[0-9]{0,3}$");
            }

            // Marking the event handled blocks the character from being inserted.
            e.Handled = !input;
        }
    }
}
