/*
 * Lets the user assign a keyboard key or combination to the device's current button, optionally
 * with a turbo repeat rate, and undo the last assignment. Keys come from one of two places. In
 * capture mode, raw keyboard data arrives while tbKeyInput has focus, and ParseKeyboardData fills
 * dictKeys and mirrors them into dictCurrentKeys. In list mode, the user picks from fixed tables
 * through cmbbKeySource and cmbbKeys. btnSave_Click packs dictCurrentKeys into a five-byte Data
 * block holding a modifier bitmask plus either key usages or a repeat interval, and
 * SetTurboController unpacks such a block back into the same dictionary and controls. ReLoad takes
 * the backup that Save refreshes and Cancel writes back.
 */
using BelteTor;
using LangLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using UiLibrary;

namespace CaldeLor.Pages.FunctionMenu
{
    /// <summary>
    /// MenuKeyBoard.xaml 的交互逻辑
    /// </summary>
    public partial class MenuKeyboardLd : MenuBase
    {

        /// <summary>
        /// Last saved or loaded turbo rate in repeats per second, since the stored interval is 1000
        /// / rate ms. The turbo editors enable Save only when the entered rate differs from it.
        /// </summary>
        private double turboPre = 0;
        /// <summary>
        /// Upper bound of the turbo rate. The lower bound of 1 is written inline wherever the rate
        /// is clamped.
        /// </summary>
        const int maxTurbo = 100;
        /// <summary>
        /// Set by ReLoad when a mouse button with KeyId 0x0A to 0x0D is loaded. While it is true,
        /// CheckTurboIsEnabled keeps the turbo checkbox disabled.
        /// </summary>
        private bool isWheel = false;
        /// <summary>
        /// Works like isWheel, but for mouse KeyIds 0x10 to 0x13.
        /// </summary>
        private bool isGustureKey = false;
        // 某些按键不能同时按下，不能生效
        private bool keyExsit = false;

        // 修饰键的 usage id
        private const int KEY_LEFT_CTRL = 0xE0;
        /// <summary>
        /// btnSave_Click turns the eight modifier usages 0xE0 to 0xE7, in this order, into bits
        /// 0x01, 0x02, 0x04, 0x08, 0x10, 0x20, 0x40 and 0x80 of Data[0], matching the HID modifier
        /// byte. It keeps them out of the key bytes.
        /// </summary>
        private const int KEY_LEFT_SHIFT = 0xE1;
        private const int KEY_LEFT_ALT = 0xE2;
        private const int KEY_LEFT_WIN = 0xE3;
        private const int KEY_RIGHT_CTRL = 0xE4;
        private const int KEY_RIGHT_SHIFT = 0xE5;
        private const int KEY_RIGHT_ALT = 0xE6;
        private const int KEY_RIGHT_WIN = 0xE7;

        // 按键功能类型
        private const byte FUNCTION_KEY = 6;
        /// <summary>
        /// FunctionId values written by btnSave_Click. SetTurboController decodes Data as a key
        /// combination for FUNCTION_KEY, as one key plus an interval for FUNC_KEY_TURBO, and not at
        /// all for any other id.
        /// </summary>
        private const byte FUNC_KEY_TURBO = 11;

        /// <summary>
        /// Each row pairs a HID usage with its label and an optional modifier usage. cmbbKeys lists
        /// the labels in table order, and btnSave_Click reads the row at the selected position, so
        /// reordering a table changes what a given position saves. This table is source index 2.
        /// </summary>
        private STRUCT_KEY[] Table_FunctionKeys = new STRUCT_KEY[]
        {
            new STRUCT_KEY(0x3A, "F1", 0), new STRUCT_KEY(0x3B, "F2", 0), new STRUCT_KEY(0x3C, "F3", 0), new STRUCT_KEY(0x3D, "F4", 0),
            new STRUCT_KEY(0x3E, "F5", 0), new STRUCT_KEY(0x3F, "F6", 0), new STRUCT_KEY(0x40, "F7", 0), new STRUCT_KEY(0x41, "F8", 0),
            new STRUCT_KEY(0x42, "F9", 0), new STRUCT_KEY(0x43, "F10", 0), new STRUCT_KEY(0x44, "F11", 0), new STRUCT_KEY(0x45, "F12", 0),
        };

        /// <summary>
        /// Source index 3. Num Lock appears here and in Table_AssistanceKeys with the same usage.
        /// </summary>
        private STRUCT_KEY[] Table_NumberKeys = new STRUCT_KEY[]
        {
            new STRUCT_KEY(0x53, "Num Lock", 0), new STRUCT_KEY(0x62, "Num 0", 0), new STRUCT_KEY(0x59, "Num 1", 0), new STRUCT_KEY(0x5A, "Num 2", 0),
            new STRUCT_KEY(0x5B, "Num 3", 0), new STRUCT_KEY(0x5C, "Num 4", 0), new STRUCT_KEY(0x5D, "Num 5", 0), new STRUCT_KEY(0x5E, "Num 6", 0),
            new STRUCT_KEY(0x5F, "Num 7", 0), new STRUCT_KEY(0x60, "Num 8", 0), new STRUCT_KEY(0x61, "Num 9", 0), new STRUCT_KEY(0x54, "Num /", 0),
            new STRUCT_KEY(0x55, "Num *", 0), new STRUCT_KEY(0x56, "Num -", 0), new STRUCT_KEY(0x57, "Num +", 0), new STRUCT_KEY(0x63, "Num .", 0),
            new STRUCT_KEY(0x58, "Num Enter", 0),
        };

        /// <summary>
        /// Source index 4. Every row is a plain usage with no modifier.
        /// </summary>
        private STRUCT_KEY[] Table_ContrlKeys = new STRUCT_KEY[]
        {
            new STRUCT_KEY(0x52, "Up", 0), new STRUCT_KEY(0x51, "Down", 0), new STRUCT_KEY(0x50, "Left", 0), new STRUCT_KEY(0x4F, "Right", 0),
            new STRUCT_KEY(0x4B, "Page Up", 0), new STRUCT_KEY(0x4E, "Page Down", 0), new STRUCT_KEY(0x2A, "Backspace", 0), new STRUCT_KEY(0x2B, "Tab", 0),
            new STRUCT_KEY(0x2C, "Space", 0), new STRUCT_KEY(0x28, "Enter", 0), new STRUCT_KEY(0x29, "Esc", 0), new STRUCT_KEY(0x49, "Insert", 0),
            new STRUCT_KEY(0x4A, "Home", 0), new STRUCT_KEY(0x4C, "Delete", 0), new STRUCT_KEY(0x4D, "End", 0), new STRUCT_KEY(0x46, "PrintScreen", 0),
            new STRUCT_KEY(0x48, "Pause", 0),
        };

        /// <summary>
        /// Source index 5. When saved, the modifier rows end up in the Data[0] bitmask with no key
        /// byte, while Caps Lock, Num Lock and Scroll Lock go into Data[1].
        /// </summary>
        private STRUCT_KEY[] Table_AssistanceKeys = new STRUCT_KEY[]
        {
            new STRUCT_KEY(0xE0, "Left Ctrl", 0), new STRUCT_KEY(0xE4, "Right Ctrl", 0), new STRUCT_KEY(0xE1, "Left Shift", 0), new STRUCT_KEY(0xE5, "Right Shift", 0),
            new STRUCT_KEY(0xE2, "Left Alt", 0), new STRUCT_KEY(0xE6, "Right Alt", 0), new STRUCT_KEY(0xE3, "Windows", 0), new STRUCT_KEY(0x39, "Caps Lock", 0),
            new STRUCT_KEY(0x53, "Num Lock", 0), new STRUCT_KEY(0x47, "Scroll Lock", 0),
        };

        /// <summary>
        /// Source index 6. Shifted symbols share the usage of their unshifted key and carry
        /// ctrlCode 225, which equals KEY_LEFT_SHIFT, so saving "~" stores Left Shift plus usage
        /// 0x35. LanguageChanged replaces this table on every load, so this initializer is in
        /// effect only before the first one.
        /// </summary>
        private STRUCT_KEY[] Table_SymbolKeys = new STRUCT_KEY[]
        {
            new STRUCT_KEY(0x35, "`", 0), new STRUCT_KEY(0x35, "~", 225), new STRUCT_KEY(0x1E, "!", 225), new STRUCT_KEY(0x1F, "@", 225),
            new STRUCT_KEY(0x20, "#", 225), new STRUCT_KEY(0x21, "$", 225), new STRUCT_KEY(0x22, "%", 225), new STRUCT_KEY(0x23, "^", 225),
            new STRUCT_KEY(0x24, "&", 225), new STRUCT_KEY(0x25, "*", 225), new STRUCT_KEY(0x26, "(", 225), new STRUCT_KEY(0x27, ")", 225),
            new STRUCT_KEY(0x2D, "-", 0), new STRUCT_KEY(0x2D, "_", 225), new STRUCT_KEY(0x2E, "=", 0), new STRUCT_KEY(0x2E, "+", 225),
            new STRUCT_KEY(0x2F, "[", 0), new STRUCT_KEY(0x30, "]", 0), new STRUCT_KEY(0x2F, "{", 225), new STRUCT_KEY(0x30, "}", 225),
            new STRUCT_KEY(0x31, "\\", 0), new STRUCT_KEY(0x31, "|", 225), new STRUCT_KEY(0x33, ";", 0), new STRUCT_KEY(0x33, ":", 225),
            new STRUCT_KEY(0x34, "'", 0), new STRUCT_KEY(0x34, "\"", 225), new STRUCT_KEY(0x36, ",", 0), new STRUCT_KEY(0x37, ".", 0),
            new STRUCT_KEY(0x36, "<", 225), new STRUCT_KEY(0x37, ">", 225), new STRUCT_KEY(0x38, "/", 0), new STRUCT_KEY(0x38, "?", 225),
        };

        /// <summary>
        /// InitParam runs before InitPage because InitPage calls chkbTurbo_CheckChanged, which
        /// reads _currentDevice. Keyboard data, focus and combo-box handlers are attached in Loaded
        /// so that Unloaded can detach them again.
        /// </summary>
        public MenuKeyboardLd(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            InitParam(mainWindow, device);
            InitPage();
            this.MouseDown += MenuKeyboard_MouseDown;
            this.Loaded += MenuKeyboard_Loaded;
            this.Unloaded += MenuKeyboard_Unloaded;
        }
        /// <summary>
        /// Last usage accepted as a press. A repeat of the same usage is ignored until a release
        /// resets it to 0xFF.
        /// </summary>
        int preUsageId = 0xFF;//记录之前的usage id
        /// <summary>
        /// Keys currently held during capture, keyed by usage. Releases remove entries.
        /// </summary>
        public Dictionary<int, string> dictKeys = new Dictionary<int, string>();//检测到的按键
        /// <summary>
        /// The combination that Save writes and the page displays. Each accepted press rebuilds it
        /// from dictKeys, but releases leave it alone, so the last combination stays after all keys
        /// are let go.
        /// </summary>
        public Dictionary<int, string> dictCurrentKeys = new Dictionary<int, string>();//保存的按键组合

        /// <summary>
        /// Clicking anywhere on the page commits a typed turbo rate the same way Enter does in
        /// tbTurbo_PreviewTextInput. The text is rounded, clamped to 1..100 and copied to the
        /// slider, and anything unparsable becomes 1. For example, "250" becomes 100, and "0.4"
        /// rounds to 0 and so becomes 1.
        /// </summary>
        private void MenuKeyboard_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (chkbTurbo.IsChecked == true)
            {
                string strInputTurbo = tbTurbo.Text;
                double val;
                if (strInputTurbo != "" && double.TryParse(strInputTurbo, out val))
                {
                    // Math.Round rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
                    val = Math.Round(val);
                    if (val < 1)
                    {
                        tbTurbo.Text = "1";
                        val = 1;
                    }
                    if (val > 100)
                    {
                        tbTurbo.Text = maxTurbo.ToString();
                        val = double.Parse(tbTurbo.Text);
                    }
                    sliderTurbo.Value = val;
                    // Save is offered only if the committed rate differs from the last saved one.
                    btnSave.IsEnabled = (val == turboPre) ? false : true;
                }
                else
                {
                    tbTurbo.Text = "1";
                    sliderTurbo.Value = 1;
                    btnSave.IsEnabled = (1 == turboPre) ? false : true;
                }

                // Moving focus to the slider takes it out of tbTurbo, so further typing does not
                // continue there.
                sliderTurbo.Focus();
            }
        }

        /// <summary>
        /// LanguageChanged runs before cmbbKeySource.SelectionChanged is hooked, so the reselection
        /// it performs does not reach CmbbKeySource_SelectionChanged on first load. Every handler
        /// added here is removed again in MenuKeyboard_Unloaded.
        /// </summary>
        private void MenuKeyboard_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageChanged();
            ThemeChanged();

            this.PreviewKeyDown += MenuKeyboard_PreviewKeyDown;

            MainWindow.KbdDataArrived += KeyboardDataArrived;
            tbKeyInput.GotFocus += TbKeyInput_GotFocus;
            tbKeyInput.LostFocus += TbKeyInput_LostFocus;
            // GotFocus is hooked just above, so focusing the capture box here already blocks hot
            // keys through TbKeyInput_GotFocus.
            tbKeyInput.Focus();
            tbKeyInput.SelectAll();
            cmbbKeySource.SelectionChanged += CmbbKeySource_SelectionChanged;
            cmbbKeys.SelectionChanged += CmbbKeys_SelectionChanged;

            // Later language or theme changes repeat the same refresh while the page stays loaded.
            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;
        }

        private void MenuKeyboard_Unloaded(object sender, RoutedEventArgs e)
        {
            this.PreviewKeyDown -= MenuKeyboard_PreviewKeyDown;

            MainWindow.KbdDataArrived -= KeyboardDataArrived;
            tbKeyInput.GotFocus -= TbKeyInput_GotFocus;
            tbKeyInput.LostFocus -= TbKeyInput_LostFocus;
            // Hot keys are unblocked here too, so the block set by TbKeyInput_GotFocus is lifted
            // when the page unloads, whatever the focus state.
            BelteTor.DataSource.BlockHotKeys(MainWindow.Handle, false);
            cmbbKeySource.SelectionChanged -= CmbbKeySource_SelectionChanged;
            cmbbKeys.SelectionChanged -= CmbbKeys_SelectionChanged;

            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;
        }

        /// <summary>
        /// Rebuilds the localized source list while keeping the current selection. It also swaps
        /// the symbol table and KeysOperator's shift-label list between a Spanish/Portuguese layout
        /// and the layout used for every other language.
        /// </summary>
        private void LanguageChanged()
        {
            // Replacing ItemsSource loses the selection, so the index is read first. A value of -1
            // falls back to source 0, the capture mode.
            int source = cmbbKeySource.SelectedIndex;
            if (source < 0)
                source = 0;

            List<string> strListSource = new List<string>
            {
                LangLibrary.Language.GetText(LangKey.Keyboard),
                LangLibrary.Language.GetText(LangKey.Runlight),
                LangLibrary.Language.GetText(LangKey.Advanced),
                LangLibrary.Language.GetText(LangKey.MacroRecord),
                LangLibrary.Language.GetText(LangKey.Wsad),
                LangLibrary.Language.GetText(LangKey.Gesture),
                LangLibrary.Language.GetText(LangKey.Profiles)
            };

            cmbbKeySource.ItemsSource = strListSource;
            cmbbKeySource.SelectedIndex = source;

            // The Spanish/Portuguese table has 33 rows, one more than the other layout, for the
            // extra key at usage 0x64.
            if (LangLibrary.Language.LangId == LanguageIndex.Spanish || LangLibrary.Language.LangId == LanguageIndex.Portuguese)
            {
                // usage_id_str_list_shift is reached through the KeysOperator type, so this choice
                // applies to every caller of KeysOperator, not only this page.
                BelteTor.KeysOperator.usage_id_str_list_shift = BelteTor.KeysOperator.usage_id_str_list_shift_SP;
                // The entry 0x1e+0x04 is 0x22, the same usage that "%" has in the field
                // initializer.
                Table_SymbolKeys = new STRUCT_KEY[]
                {
                    new STRUCT_KEY(0x35, "º", 0), new STRUCT_KEY(0x35, "ª", 225), new STRUCT_KEY(0x1E, "!", 225), new STRUCT_KEY(0x1F, "\"", 225),
                    new STRUCT_KEY(0x20, "·", 225), new STRUCT_KEY(0x21, "$", 225), new STRUCT_KEY(0x1e+0x04, "%", 225), new STRUCT_KEY(0x23, "&", 225),
                    new STRUCT_KEY(0x24, "/", 225), new STRUCT_KEY(0x25, "(", 225), new STRUCT_KEY(0x26, ")", 225), new STRUCT_KEY(0x27, "=", 225),
                    new STRUCT_KEY(0x2D, "'", 0), new STRUCT_KEY(0x2D, "?", 225), new STRUCT_KEY(0x2E, "¡", 0), new STRUCT_KEY(0x2E, "¿", 225),
                    new STRUCT_KEY(0x2F, "`", 0), new STRUCT_KEY(0x2F, "^", 225), new STRUCT_KEY(0x30, "+", 0), new STRUCT_KEY(0x30, "*", 225),
                    new STRUCT_KEY(0x31, "ç", 0),new STRUCT_KEY(0x31, "Ç", 225), new STRUCT_KEY(0x33, "ñ", 0), new STRUCT_KEY(0x33, "Ñ", 225),
                    new STRUCT_KEY(0x34, "´", 0), new STRUCT_KEY(0x34, "¨", 225), new STRUCT_KEY(0x36, ",", 0), new STRUCT_KEY(0x36, ";", 225),
                    new STRUCT_KEY(0x37, ".", 0), new STRUCT_KEY(0x37, ":", 225), new STRUCT_KEY(0x38, "-", 0), new STRUCT_KEY(0x38, "_", 225),
                    new STRUCT_KEY(0x64, "<>", 0),
                };
            }
            else
            {
                BelteTor.KeysOperator.usage_id_str_list_shift = BelteTor.KeysOperator.usage_id_str_list_shift_Most;
                Table_SymbolKeys = new STRUCT_KEY[]
                {
                    new STRUCT_KEY(0x35, "`", 0), new STRUCT_KEY(0x35, "~", 225), new STRUCT_KEY(0x1E, "!", 225), new STRUCT_KEY(0x1F, "@", 225),
                    new STRUCT_KEY(0x20, "#", 225), new STRUCT_KEY(0x21, "$", 225), new STRUCT_KEY(0x1e+0x04, "%", 225), new STRUCT_KEY(0x23, "^", 225),
                    new STRUCT_KEY(0x24, "&", 225), new STRUCT_KEY(0x25, "*", 225), new STRUCT_KEY(0x26, "(", 225), new STRUCT_KEY(0x27, ")", 225),
                    new STRUCT_KEY(0x2D, "-", 0), new STRUCT_KEY(0x2D, "_", 225), new STRUCT_KEY(0x2E, "=", 0), new STRUCT_KEY(0x2E, "+", 225),
                    new STRUCT_KEY(0x2F, "[", 0), new STRUCT_KEY(0x30, "]", 0), new STRUCT_KEY(0x2F, "{", 225), new STRUCT_KEY(0x30, "}", 225),
                    new STRUCT_KEY(0x31, "\\", 0), new STRUCT_KEY(0x31, "|", 225), new STRUCT_KEY(0x33, ";", 0), new STRUCT_KEY(0x33, ":", 225),
                    new STRUCT_KEY(0x34, "'", 0), new STRUCT_KEY(0x34, "\"", 225), new STRUCT_KEY(0x36, ",", 0), new STRUCT_KEY(0x37, ".", 0),
                    new STRUCT_KEY(0x36, "<", 225), new STRUCT_KEY(0x37, ">", 225), new STRUCT_KEY(0x38, "/", 0), new STRUCT_KEY(0x38, "?", 225),
                };
            }
        }
        /// <summary>
        /// Applies dark or light brushes to the inputs. btnTip gets its colour as a hex string in
        /// Tag rather than as a brush.
        /// </summary>
        private void ThemeChanged()
        {
            if (Global.theme.Mode == ThemeColorIndex.Dark)
            {
                cmbbKeySource.Foreground = cmbbKeys.Foreground = tbKeyInput.Foreground = tbTurbo.Foreground = new SolidColorBrush(Global.COLOR_WHITE);

                tbKeyInput.Background = tbTurbo.Background = new SolidColorBrush(Color.FromRgb(43, 43, 43));

                sliderTurbo.Background = cmbbKeys.Background = cmbbKeySource.Background = new SolidColorBrush(Color.FromRgb(49, 49, 49));

                sliderTurbo.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);

                btnTip.Tag = "#313131";
            }
            else
            {
                cmbbKeySource.Background = cmbbKeys.Background = tbKeyInput.Background = tbTurbo.Background = sliderTurbo.Background = new SolidColorBrush(Global.COLOR_WHITE);
                cmbbKeySource.Foreground = cmbbKeys.Foreground = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                tbKeyInput.Foreground = tbTurbo.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                sliderTurbo.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);

                btnTip.Tag = "#F0F0F0";
            }
        }

        // 避免Tab键跳按钮
        private void MenuKeyboard_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // When Alt is involved, WPF reports Key.System and puts the real key in SystemKey, so
            // both are checked to catch Tab whether or not Alt is held.
            if ((e.Key == Key.System ? e.SystemKey : e.Key) == Key.Tab)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// 输入框获得焦点时，需要阻隔Alt键, 这样监听Sysytem键可以获取到
        /// </summary>
        private void TbKeyInput_GotFocus(object sender, RoutedEventArgs e)
        {
            BelteTor.DataSource.BlockHotKeys(MainWindow.Handle, true);
        }

        /// <summary>
        /// 输入框失去焦点，需要取消阻塞Alt键
        /// </summary>
        private void TbKeyInput_LostFocus(object sender, RoutedEventArgs e)
        {
            BelteTor.DataSource.BlockHotKeys(MainWindow.Handle, false);
        }

        /// <summary>
        /// Starts in capture mode, showing tbKeyInput and hiding the list. The box is read-only, so
        /// typed characters stay out of it while raw keyboard data fills it.
        /// </summary>
        private void InitPage()
        {
            tbKeyInput.Visibility = Visibility.Visible;
            tbKeyInput.IsReadOnly = true;
            cmbbKeys.Visibility = Visibility.Hidden;

            chkbTurbo.IsChecked = false;
            // Called directly so the turbo panel is hidden and gdButton is placed in row 0 even
            // when IsChecked was already false and no change event fires.
            chkbTurbo_CheckChanged(chkbTurbo, null);
            sliderTurbo.Maximum = 100;
        }

        /// <summary>
        /// Any pick in the list counts as a change worth saving.
        /// </summary>
        private void CmbbKeys_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            btnSave.IsEnabled = true;
            cmbbKeys.Focus();
        }

        /// <summary>
        /// Switches between capture mode (index 0) and list mode (1 to 6) and fills cmbbKeys for
        /// the chosen source. Index 1 lists A to Z and then 0 to 9, 36 entries in all. Indexes 2 to
        /// 6 list the labels of Table_FunctionKeys, Table_NumberKeys, Table_ContrlKeys,
        /// Table_AssistanceKeys and Table_SymbolKeys, in row order.
        /// </summary>
        private void CmbbKeySource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = (sender as ComboBox).SelectedIndex;

            // With nothing selected, Save is disabled and the turbo check at the end is skipped.
            if (-1 == index)
            {
                btnSave.IsEnabled = false;
                tbKeyInput.Focus();
                return;
            }
            else if (0 == index)
            {
                tbKeyInput.Visibility = Visibility.Visible;
                tbKeyInput.Focus();
                cmbbKeys.Visibility = Visibility.Hidden;
                // In capture mode, Save depends only on whether a combination has been captured.
                btnSave.IsEnabled = dictCurrentKeys.Count > 0 ? true : false;
            }
            else
            {
                tbKeyInput.Visibility = Visibility.Hidden;
                cmbbKeys.Visibility = Visibility.Visible;

                List<string> strListSource = new List<string>();
                if (1 == index)
                {
                    for (byte i = (byte)'A'; i <= (byte)'Z'; i++)
                    {
                        // Each byte from 'A' to 'Z' and '0' to '9' becomes a one-character string.
                        // btnSave_Click later turns that text back into the same byte.
                        strListSource.Add(Encoding.ASCII.GetString(new byte[] { i }));
                    }
                    for (byte i = (byte)'0'; i <= (byte)'9'; i++)
                    {
                        strListSource.Add(Encoding.ASCII.GetString(new byte[] { i }));
                    }
                }
                else if (2 == index)
                {
                    foreach (var item in Table_FunctionKeys)
                    {
                        strListSource.Add(item.str);
                    }
                }
                else if (3 == index)
                {
                    foreach (var item in Table_NumberKeys)
                    {
                        strListSource.Add(item.str);
                    }
                }
                else if (4 == index)
                {
                    foreach (var item in Table_ContrlKeys)
                    {
                        strListSource.Add(item.str);
                    }
                }
                else if (5 == index)
                {
                    foreach (var item in Table_AssistanceKeys)
                    {
                        strListSource.Add(item.str);
                    }
                }
                else if (6 == index)
                {
                    foreach (var item in Table_SymbolKeys)
                    {
                        strListSource.Add(item.str);
                    }
                }

                cmbbKeys.ItemsSource = strListSource;
                // The first entry is preselected so Save has a row to read right away.
                cmbbKeys.SelectedIndex = 0;
                cmbbKeys.Focus();
                btnSave.IsEnabled = true;
            }

            // Turbo availability is judged on dictCurrentKeys even in list mode, although
            // btnSave_Click replaces that dictionary from the list when saving.
            CheckTurboIsEnabled();
        }

        /// <summary>
        /// Builds a new key assignment from the current mode and turbo settings, sends it to the
        /// device, and on success refreshes the backup used by Cancel. Byte 0 of Data is the
        /// modifier bitmask. Without turbo, bytes 1 and 2 are key usages. With turbo, byte 1 is the
        /// key and bytes 2 and 3 hold the repeat interval in ms, high byte first.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            int source = cmbbKeySource.SelectedIndex;
            if (source == 0)
            {
                // Capture mode with nothing captured saves nothing and just disables Save.
                if (dictCurrentKeys.Count <= 0)
                {
                    btnSave.IsEnabled = false;
                    return;
                }
            }
            else
            {
                // List mode discards any captured combination and rebuilds the dictionary from the
                // selected row.
                dictCurrentKeys.Clear();
                if (1 == source)
                {
                    string strKey = cmbbKeys.Text;
                    // The label's ASCII code doubles as the matching System.Windows.Forms.Keys
                    // value: 65 to 90 for A to Z and 48 to 57 for D0 to D9. ASCallToUsageId
                    // converts that value and writes the usage into key.
                    byte m_asVKeyCode = Encoding.ASCII.GetBytes(strKey)[0];
                    int key = 0;
                    KeysOperator.ASCallToUsageId((System.Windows.Forms.Keys)m_asVKeyCode, ref key);
                    dictCurrentKeys.Add(key, string.Format("{0}", KeysOperator.GetKeyString((byte)key)));
                }
                else
                {
                    int index = cmbbKeys.SelectedIndex;
                    if (index >= 0)
                    {
                        STRUCT_KEY[] tableKey = null;
                        if (2 == source)
                        {
                            tableKey = Table_FunctionKeys;
                        }
                        else if (3 == source)
                        {
                            tableKey = Table_NumberKeys;
                        }
                        else if (4 == source)
                        {
                            tableKey = Table_ContrlKeys;
                        }
                        else if (5 == source)
                        {
                            tableKey = Table_AssistanceKeys;
                        }
                        else if (6 == source)
                        {
                            tableKey = Table_SymbolKeys;
                        }

                        if (tableKey != null)
                        {
                            // A row with a ctrlCode adds that modifier first. For example, "{"
                            // adds Left Shift (225) and then usage 0x2F, which gives Data[0] =
                            // 0x02 and Data[1] = 0x2F.
                            var oneStruct = tableKey[index];
                            if (oneStruct.ctrlCode != 0)
                            {
                                dictCurrentKeys.Add(oneStruct.ctrlCode, string.Format("{0}", KeysOperator.GetKeyString((byte)oneStruct.ctrlCode)));
                            }

                            dictCurrentKeys.Add((int)oneStruct.usageId, string.Format("{0}", KeysOperator.GetKeyString((byte)oneStruct.usageId)));
                        }
                    }
                }
            }

            // param starts as a copy of the previous backup. Only its Data, Name, IsCustom and
            // FunctionId are replaced below.
            KeyButtonParamBase param = new KeyButtonParamBase(_currentDevice);
            param.Copy(buttonParamBackup);

            // The backup now takes the assignment the button held before this save, which is what
            // Cancel restores.
            buttonParamBackup.Copy(_currentDevice.CurrentButton);

            // Bytes not written below stay zero, and byte 4 is not written in this method.
            param.Data = new byte[5];

            bool isTurbo = chkbTurbo.IsChecked == true;

            int modefierKey = 0;
            string strSetKeys = "";
            int i = 0;

            List<int> listKeys = new List<int>();

            // Walks the combination once. It builds the " + "-joined label, sets a bitmask bit for
            // each modifier and collects the other keys in listKeys. For example, Left Ctrl, Left
            // Shift and A give Data[0] = 0x03, with A's usage in listKeys.
            foreach (var item in dictCurrentKeys)
            {
                // 显示设置的工作模式的字符串
                if (i == 0)
                {
                    strSetKeys = item.Value;
                }
                else
                {
                    strSetKeys = strSetKeys + " + " + item.Value;
                }

                // 比较按键值，并放到正确的数组中
                if (item.Key == KEY_LEFT_CTRL)
                {
                    modefierKey |= 0x01;
                }
                else if (item.Key == KEY_LEFT_SHIFT)
                {
                    modefierKey |= 0x02;
                }
                else if (item.Key == KEY_LEFT_ALT)//Alt
                {
                    modefierKey |= 0x04;
                }
                else if (item.Key == KEY_LEFT_WIN)
                {
                    modefierKey |= 0x08;
                }
                else if (item.Key == KEY_RIGHT_CTRL)
                {
                    modefierKey |= 0x10;
                }
                else if (item.Key == KEY_RIGHT_SHIFT)
                {
                    modefierKey |= 0x20;
                }
                else if (item.Key == KEY_RIGHT_ALT)//Alt
                {
                    modefierKey |= 0x40;
                }
                else if (item.Key == KEY_RIGHT_WIN)
                {
                    modefierKey |= 0x80;
                }
                else
                {
                    listKeys.Add(item.Key);
                }
                i++;
            }

            param.Data[0] = (byte)modefierKey;
            if (isTurbo)
            {
                // Turbo repeats a single key, so only the first non-modifier key is kept. With no
                // such key, Data[1] stays 0 and only modifiers are stored.
                if (listKeys.Count > 0)
                {
                    param.Data[1] = (byte)listKeys[0];
                }

                // The typed rate may not have been committed yet, so it is clamped again here. It
                // then becomes turboPre. Empty or unparsable text reads as 0 and becomes 1.
                double value;
                Double.TryParse(tbTurbo.Text, out value);
                if (value > 100)
                {
                    value = 100;
                    tbTurbo.Text = maxTurbo.ToString();
                }
                else if (value < 1)
                {
                    value = 1;
                    tbTurbo.Text = "1";
                }

                sliderTurbo.Value = value;
                turboPre = value;
                // For a rate of 20, 1000 / 20 = 50 ms, so Data[2] = 0x00 and Data[3] = 0x32. A
                // rate of 1 gives 1000 ms, stored as 0x03 and 0xE8. Truncation means a rate of 3
                // gives 333 ms, which SetTurboController reads back as round(1000 / 333) = 3.
                int ms = (int)(1000 / value);
                param.Data[2] = (byte)((ms >> 8) & 0xFF);
                param.Data[3] = (byte)((ms >> 0) & 0xFF);
            }
            else
            {
                // Without turbo, one or two keys fill bytes 1 and 2. Capture mode admits at most
                // two non-modifier keys and list mode at most one. Any other count leaves both
                // bytes zero.
                if (listKeys.Count == 1)
                {
                    param.Data[1] = (byte)listKeys[0];
                }
                else if (listKeys.Count == 2)
                {
                    param.Data[1] = (byte)listKeys[0];
                    param.Data[2] = (byte)listKeys[1];
                }
            }

            param.Name = strSetKeys;
            param.IsCustom = true;
            // FunctionId tells SetTurboController which Data layout to decode when this assignment
            // is loaded again.
            param.FunctionId = isTurbo ? FUNC_KEY_TURBO : FUNCTION_KEY;

            
            // Listeners get the new assignment and the previous one. Save is disabled until
            // something changes again, and Cancel becomes available to undo.
            if (_currentDevice.SetKeyButtonFunction(param))
            {
                KeyButtonFunctionChanged?.Invoke(param, buttonParamBackup);

                btnSave.IsEnabled = false;
                btnCancel.IsEnabled = true;
            }
        }

        /// <summary>
        /// Writes buttonParamBackup back to the device, passes listeners the restored and the
        /// replaced assignment, and redraws the controls from the restored data. The backup itself
        /// is kept, so a Save right after Cancel starts from it again. If the device call fails,
        /// nothing on the page changes.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            KeyButtonParamBase currentBackup = new KeyButtonParamBase(_currentDevice);
            currentBackup.Copy(_currentDevice.CurrentButton);

            if (_currentDevice.SetKeyButtonFunction(buttonParamBackup))
            {
                KeyButtonFunctionChanged?.Invoke(buttonParamBackup, currentBackup);

                btnSave.IsEnabled = true;
                btnCancel.IsEnabled = false;

                SetTurboController(buttonParamBackup);
            }
        }

        /// <summary>
        /// A combination that holds either Windows key cannot be turbo, so turbo is unchecked and
        /// disabled. Turbo is also disabled while a wheel or gesture button is loaded. This runs
        /// after each captured press and each source change.
        /// </summary>
        public void CheckTurboIsEnabled()
        {
            bool isContainWinLock = false;
            foreach (var item in dictCurrentKeys)
            {
                if (item.Key == KEY_LEFT_WIN
                    || item.Key == KEY_RIGHT_WIN)
                {
                    isContainWinLock = true;
                    break;
                }
            }

            if (isContainWinLock)
            {
                chkbTurbo.IsChecked = false;
            }
            chkbTurbo.IsEnabled = (!isContainWinLock && !isWheel && !isGustureKey);
        }

        /// <summary>
        /// Prepares the page for the device's current button. It backs up the button's assignment
        /// for Cancel, redraws the controls from it, and records whether the button is a mouse
        /// wheel or gesture button. With no current button, only the text is cleared and the
        /// previous backup stays.
        /// </summary>
        public override void ReLoad()
        {
            if (_currentDevice.CurrentButton != null)
            {
                buttonParamBackup = new KeyButtonParamBase(_currentDevice);
                buttonParamBackup.Copy(_currentDevice.CurrentButton);

                SetTurboController(buttonParamBackup);

                // Save starts enabled only in list mode, where a row is already selected.
                btnSave.IsEnabled = (cmbbKeySource.SelectedIndex > 0);

                if (_currentDevice.DevType == DeviceType.Mouse)
                {
                    isWheel = (_currentDevice.CurrentButton.KeyId == 0x0A
                        || _currentDevice.CurrentButton.KeyId == 0x0B
                        || _currentDevice.CurrentButton.KeyId == 0x0C
                        || _currentDevice.CurrentButton.KeyId == 0x0D);

                    isGustureKey = (_currentDevice.CurrentButton.KeyId == 0x10
                        || _currentDevice.CurrentButton.KeyId == 0x12
                        || _currentDevice.CurrentButton.KeyId == 0x11
                        || _currentDevice.CurrentButton.KeyId == 0x13);
                }
                else
                {
                    isWheel = false;
                    isGustureKey = false;
                }

                // SetTurboController above may have enabled turbo, so it is disabled again for
                // these buttons.
                if (isWheel || isGustureKey)
                {
                    chkbTurbo.IsEnabled = false;
                }
            }
            else
            {
                tbKeyInput.Text = "";
            }

            // Nothing has been saved on this button yet, so there is nothing for Cancel to undo.
            btnCancel.IsEnabled = false;
        }

        /// <summary>
        /// Reverses btnSave_Click by decoding a saved assignment into dictCurrentKeys, the
        /// tbKeyInput text and the turbo controls. It also clears dictKeys, so a capture in
        /// progress starts over. Both layouts turn the Data[0] bits into modifier usages in bit
        /// order.
        /// </summary>
        private void SetTurboController(KeyButtonParamBase param)
        {
            dictKeys.Clear();
            dictCurrentKeys.Clear();

            // For example, Data[0] = 0x05 sets bits 0x01 and 0x04, which yields Left Ctrl and Left
            // Alt before any key byte is added.
            if (param.FunctionId == FUNCTION_KEY)
            {
                // 将组合键的修饰符放进dictCurrentKeys中
                byte modefierKey = param.Data[0];
                if (modefierKey != 0)
                {

                    int key = 0;
                    if ((modefierKey & 0x01) == 0x01)
                    {
                        key = KEY_LEFT_CTRL;
                        string str = string.Format("{0}", KeysOperator.GetKeyString((byte)key));
                        dictCurrentKeys.Add(key, str);
                    }
                    if ((modefierKey & 0x02) == 0x02)
                    {
                        key = KEY_LEFT_SHIFT;
                        string str = string.Format("{0}", KeysOperator.GetKeyString((byte)key));
                        dictCurrentKeys.Add(key, str);
                    }
                    if ((modefierKey & 0x04) == 0x04)
                    {
                        key = KEY_LEFT_ALT;
                        string str = string.Format("{0}", KeysOperator.GetKeyString((byte)key));
                        dictCurrentKeys.Add(key, str);
                    }
                    if ((modefierKey & 0x08) == 0x08)
                    {
                        key = KEY_LEFT_WIN;
                        string str = string.Format("{0}", KeysOperator.GetKeyString((byte)key));
                        dictCurrentKeys.Add(key, str);
                    }
                    if ((modefierKey & 0x10) == 0x10)
                    {
                        key = KEY_RIGHT_CTRL;
                        string str = string.Format("{0}", KeysOperator.GetKeyString((byte)key));
                        dictCurrentKeys.Add(key, str);
                    }
                    if ((modefierKey & 0x20) == 0x20)
                    {
                        key = KEY_RIGHT_SHIFT;
                        string str = string.Format("{0}", KeysOperator.GetKeyString((byte)key));
                        dictCurrentKeys.Add(key, str);
                    }
                    if ((modefierKey & 0x40) == 0x40)
                    {
                        key = KEY_RIGHT_ALT;
                        string str = string.Format("{0}", KeysOperator.GetKeyString((byte)key));
                        dictCurrentKeys.Add(key, str);
                    }
                    if ((modefierKey & 0x80) == 0x80)
                    {
                        key = KEY_RIGHT_WIN;
                        string str = string.Format("{0}", KeysOperator.GetKeyString((byte)key));
                        dictCurrentKeys.Add(key, str);
                    }
                }

                if (param.Data[1] != 0)
                {
                    dictCurrentKeys.Add(param.Data[1], string.Format("{0}", KeysOperator.GetKeyString(param.Data[1])));
                }

                // Zero marks an empty key byte, which is why btnSave_Click leaves unused bytes at
                // 0.
                if (param.Data[2] != 0)
                {
                    dictCurrentKeys.Add(param.Data[2], string.Format("{0}", KeysOperator.GetKeyString(param.Data[2])));
                }
            }
            else if (param.FunctionId == FUNC_KEY_TURBO)
            {
                if (param.Data[0] != 0)
                {
                    int key = 0;
                    byte modefierKey = param.Data[0];
                    if ((modefierKey & 0x01) == 0x01)
                    {
                        key = KEY_LEFT_CTRL;
                        string str = string.Format("{0}", KeysOperator.GetKeyString((byte)key));
                        dictCurrentKeys.Add(key, str);
                    }
                    if ((modefierKey & 0x02) == 0x02)
                    {
                        key = KEY_LEFT_SHIFT;
                        string str = string.Format("{0}", KeysOperator.GetKeyString((byte)key));
                        dictCurrentKeys.Add(key, str);
                    }
                    if ((modefierKey & 0x04) == 0x04)
                    {
                        key = KEY_LEFT_ALT;
                        string str = string.Format("{0}", KeysOperator.GetKeyString((byte)key));
                        dictCurrentKeys.Add(key, str);
                    }
                    if ((modefierKey & 0x08) == 0x08)
                    {
                        key = KEY_LEFT_WIN;
                        string str = string.Format("{0}", KeysOperator.GetKeyString((byte)key));
                        dictCurrentKeys.Add(key, str);
                    }
                    if ((modefierKey & 0x10) == 0x10)
                    {
                        key = KEY_RIGHT_CTRL;
                        string str = string.Format("{0}", KeysOperator.GetKeyString((byte)key));
                        dictCurrentKeys.Add(key, str);
                    }
                    if ((modefierKey & 0x20) == 0x20)
                    {
                        key = KEY_RIGHT_SHIFT;
                        string str = string.Format("{0}", KeysOperator.GetKeyString((byte)key));
                        dictCurrentKeys.Add(key, str);
                    }
                    if ((modefierKey & 0x40) == 0x40)
                    {
                        key = KEY_RIGHT_ALT;
                        string str = string.Format("{0}", KeysOperator.GetKeyString((byte)key));
                        dictCurrentKeys.Add(key, str);
                    }
                    if ((modefierKey & 0x80) == 0x80)
                    {
                        key = KEY_RIGHT_WIN;
                        string str = string.Format("{0}", KeysOperator.GetKeyString((byte)key));
                        dictCurrentKeys.Add(key, str);
                    }
                }

                // In this layout Data[2] and Data[3] hold the interval, so they are not read as
                // keys.
                if (param.Data[1] != 0)
                {
                    dictCurrentKeys.Add(param.Data[1], string.Format("{0}", KeysOperator.GetKeyString(param.Data[1])));
                }
            }

            string strKeys = "";
            int i = 0;
            foreach (var item in dictCurrentKeys)
            {
                // 显示设置的工作模式的字符串
                if (i == 0)
                {
                    strKeys = item.Value;
                }
                else
                {
                    strKeys = strKeys + " + " + item.Value;
                }
                i++;
            }
            tbKeyInput.Text = strKeys;

            // Turbo can be ticked if a combination was decoded or a list source is selected. Other
            // FunctionIds decode nothing and leave the text empty.
            chkbTurbo.IsEnabled = (i > 0 || cmbbKeySource.SelectedIndex > 0);

            if (param.FunctionId == FUNC_KEY_TURBO)
            {
                chkbTurbo.IsChecked = true;
                // Turns the interval back into a rate: bytes 0x00 and 0x32 give 50 ms, and 1000 /
                // 50 = 20. The result also becomes turboPre, so re-entering the same rate does not
                // enable Save.
                double value = Math.Round((double)1000 / ((param.Data[2] << 8) | (param.Data[3] << 0)));
                turboPre = value;
                tbTurbo.Text = $"{value}";
                sliderTurbo.Value = value;
            }
            else
            {
                chkbTurbo.IsChecked = false;
                // Non-turbo assignments show a default rate of 20 in case turbo is ticked, and
                // turboPre is left as it was.
                tbTurbo.Text = $"{20}";
                sliderTurbo.Value = 20;
            }
        }

        /// <summary>
        /// Handler for MainWindow.KbdDataArrived, subscribed only while the page is loaded. It
        /// returns IntPtr.Zero in every case.
        /// </summary>
        public IntPtr KeyboardDataArrived(int vk, int usageId, UInt16 flags)
        {
            ParseKeyboardData(vk, usageId, flags);
            return IntPtr.Zero;
        }

        /// <summary>
        /// Tracks held keys to build a combination. A sample with the FLAG_KEYDOWN bit clear is
        /// handled as a press and may extend the combination. A sample with the bit set is handled
        /// as a release and drops the key from dictKeys. Virtual keys 0 and 0xFF are ignored.
        /// </summary>
        private void ParseKeyboardData(int correctedVKey, int usageId, UInt16 flags)
        {
            if (correctedVKey == 0xFF || correctedVKey == 0)
            {
                return;
            }

            int source = cmbbKeySource.SelectedIndex;
            // Data is used only in capture mode with focus on tbKeyInput, so typing into tbTurbo
            // or browsing the lists is not recorded.
            if (source == 0 && tbKeyInput.IsFocused)
            {
                if ((flags & KeyBoardFlag.FLAG_KEYDOWN) != KeyBoardFlag.FLAG_KEYDOWN)
                {
                    // A key that is already held is not added again. Other keys pressed while it
                    // is held join the combination.
                    if (dictKeys.ContainsKey(usageId))
                    {
                        return;
                    }

                    string key = string.Format("{0}", KeysOperator.GetKeyString((byte)usageId));
                    string strKeys = "";

                    if (preUsageId == usageId)
                    {
                        return;
                    }

                    // 遍历已添加的按键, 有相同的就不放了
                    foreach (var item in dictKeys)
                    {
                        if (item.Key == usageId)
                        {
                            return;
                        }
                    }

                    preUsageId = usageId;

                    //遍历已保存在字典中的按键
                    int i = 0;
                    // Counts held non-modifier keys and sets keyExsit on reaching a second one. As
                    // a result, at most two non-modifier keys enter dictKeys, while modifiers are
                    // still accepted. With A and B held, pressing C is ignored but Left Shift is
                    // still added.
                    foreach (var item in dictKeys)
                    {
                        if (item.Key != KEY_LEFT_CTRL
                            && item.Key != KEY_LEFT_SHIFT
                            && item.Key != KEY_LEFT_ALT
                            && item.Key != KEY_LEFT_WIN
                            && item.Key != KEY_RIGHT_CTRL
                            && item.Key != KEY_RIGHT_SHIFT
                            && item.Key != KEY_RIGHT_ALT
                            && item.Key != KEY_RIGHT_WIN)
                        {
                            // 按键之前已存在
                            if (i >= 1)
                            {
                                keyExsit = true;
                            }
                            i++;
                        }
                    }

                    if (!keyExsit)
                    {
                        dictKeys.Add(usageId, key);
                    }
                    else
                    {
                        if (usageId == KEY_LEFT_CTRL
                            || usageId == KEY_LEFT_SHIFT
                            || usageId == KEY_LEFT_ALT
                            || usageId == KEY_LEFT_WIN
                            || usageId == KEY_RIGHT_CTRL
                            || usageId == KEY_RIGHT_SHIFT
                            || usageId == KEY_RIGHT_ALT
                            || usageId == KEY_RIGHT_WIN)
                        {
                            dictKeys.Add(usageId, key);
                        }
                    }

                    // 显示设置的工作模式的字符串
                    int j = 0;
                    // dictCurrentKeys is rebuilt from the held keys, so a press after everything
                    // was released starts a new combination instead of extending the old one.
                    dictCurrentKeys.Clear();
                    foreach (var item in dictKeys)
                    {
                        if (j == 0)
                        {
                            strKeys = item.Value;
                        }
                        else
                        {
                            strKeys = strKeys + " + " + item.Value;
                        }
                        dictCurrentKeys.Add(item.Key, item.Value);
                        j++;
                    }
                    tbKeyInput.Text = strKeys;

                    btnSave.IsEnabled = true;

                    CheckTurboIsEnabled();
                }
                else if ((flags & KeyBoardFlag.FLAG_KEYDOWN) != 0)
                {
                    // Releasing any held key clears keyExsit. The count on the next press sets it
                    // again if two non-modifier keys are still held.
                    foreach (var item in dictKeys)
                    {
                        if (item.Key == usageId)
                        {
                            keyExsit = false;
                        }
                    }

                    dictKeys.Remove(usageId);
                    // Resetting preUsageId lets the same key be captured again on its next press.
                    preUsageId = 0xFF;
                }
            }
        }

        /// <summary>
        /// Filters typing in the turbo box and commits the value on Enter. Other input is accepted
        /// only when it is a single digit and the text after replacing the selection stays at most
        /// three digits. For example, with "12" and the caret at the end, typing "5" gives "125"
        /// and is allowed, while a fourth digit is refused.
        /// </summary>
        private void tbTurbo_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string str = e.Text;

            TextBox tb = sender as TextBox;
            string strTurboInput = tb.Text;

            //范围限制 1~100
            if (str == "\r")
            {
                // On Enter, a one- to three-digit value is clamped to 1..100, so "0" becomes 1 and
                // "250" becomes 100. Empty text becomes 1.
                if (strTurboInput != "" && Regex.IsMatch(strTurboInput, "^[0-9]{1,3}$"))
                {
                    double val = Math.Round(double.Parse(strTurboInput));
                    if (val < 1)
                    {
                        tbTurbo.Text = "1";
                        val = 1;
                    }
                    if (val > 100)
                    {
                        tbTurbo.Text = $"{maxTurbo}";
                        val = 100;
                    }
                    sliderTurbo.Value = val;
                    btnSave.IsEnabled = (val == turboPre) ? false : true;
                }
                else
                {
                    tbTurbo.Text = "1";
                    sliderTurbo.Value = 1;
                    btnSave.IsEnabled = (1 == turboPre) ? false : true;
                }

                sliderTurbo.Focus();
            }
            else
            {
                bool result = Regex.IsMatch(str, "^[0-9]$");
                if (result)
                {
                    result = Regex.IsMatch(strTurboInput.Remove(tb.SelectionStart, tb.SelectionLength).Insert(tb.SelectionStart, str), "^[0-9]{0,3}$");
                }
                e.Handled = !result;
            }
        }

        /// <summary>
        /// Copies the rounded slider value into tbTurbo, which is the value btnSave_Click reads.
        /// Save is enabled even when the value did not change.
        /// </summary>
        private void sliderTurbo_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            tbTurbo.Text = Math.Round(sliderTurbo.Value).ToString();

            btnSave.IsEnabled = true;
        }

        /// <summary>
        /// Shows or hides the turbo panel and the tip, moves gdButton between grid rows 1 and 0,
        /// and decides whether the toggle itself is a change worth saving. For example, with a
        /// captured combination on a button already set to FUNCTION_KEY, ticking turbo enables Save
        /// but clearing it again does not, unless a list source is selected.
        /// </summary>
        private void chkbTurbo_CheckChanged(object sender, RoutedEventArgs e)
        {
            CheckBox chkb = sender as CheckBox;

            if (chkb.IsChecked == true)
            {
                Grid.SetRow(gdButton, 1);
                Grid.SetRowSpan(gdButton, 1);
                gdTurboParam.Visibility = Visibility.Visible;

                //非连发按钮时，勾选连发可保存
                btnSave.IsEnabled = ((dictCurrentKeys.Count > 0 && _currentDevice.CurrentButton.FunctionId != FUNC_KEY_TURBO) || cmbbKeySource.SelectedIndex > 0);
            }
            else
            {
                Grid.SetRow(gdButton, 0);
                Grid.SetRowSpan(gdButton, 1);
                gdTurboParam.Visibility = Visibility.Hidden;

                //非键盘按钮时，取消连发可保存
                bool isKeyboardMode = _currentDevice.CurrentButton.FunctionId == FUNCTION_KEY;
                btnSave.IsEnabled = ((dictCurrentKeys.Count > 0 && !isKeyboardMode) || cmbbKeySource.SelectedIndex > 0);
            }

            btnTip.Visibility = (chkb.IsChecked == true ? Visibility.Visible : Visibility.Hidden);
        }

        /// <summary>
        /// One selectable table row. It holds the label shown in cmbbKeys, the HID usage saved as a
        /// key byte, and a modifier usage saved along with it, where 0 means none.
        /// </summary>
        private struct STRUCT_KEY
        {
            public string str;
            public int usageId;
            public int ctrlCode;

            public STRUCT_KEY(int _code, string _str, int _ctrl = 0)
            {
                usageId = _code;
                str = _str;
                ctrlCode = _ctrl;
            }
        }
    }
}
