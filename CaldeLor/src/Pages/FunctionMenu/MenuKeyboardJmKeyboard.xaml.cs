/*
 * Lets the user assign a keyboard key or key combination, optionally repeated at a turbo rate, to
 * the device's current button. A combination comes from one of two paths. It can be captured live
 * from MainWindow.KbdDataArrived while the read-only input box has focus, or picked from a lookup
 * table through the two combo boxes. Both paths fill dictCurrentKeys with usage IDs. btnSave_Click
 * packs that dictionary into a five-byte Data array and writes it to the device, and
 * SetTurboController decodes the same layout back into the UI. ReLoad refreshes buttonParamBackup,
 * which Save and Cancel swap to give one step of undo.
 */
using LangLibrary;
using BelteTor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Resources;
using static BelteTor.DataSource;
using static BelteTor.KeysOperator;

namespace CaldeLor.Pages.FunctionMenu
{
    public partial class MenuKeyboardJmKeyboard : MenuBase
    {
        /// <summary>
        /// One selectable key: the usage ID that is sent, the text shown in cmbbKeys, and an
        /// optional modifier usage ID that must be sent along with it. btnSave_Click adds the
        /// modifier to dictCurrentKeys before the key itself.
        /// </summary>
        struct STRUCT_KEY
        {
            public string str;
            public int usageId;
            public int ctrlCode;

            /// <summary>
            /// A _ctrl of 0 means no modifier, which btnSave_Click tests for with ctrlCode != 0.
            /// </summary>
            public STRUCT_KEY(int _code, string _str, int _ctrl = 0x00)
            {
                usageId = _code;
                str = _str;
                ctrlCode = _ctrl;
            }
        }

        /// <summary>
        /// The order of every table matters. CmbbKeySource_SelectionChanged lists the str values in
        /// array order, and btnSave_Click maps cmbbKeys.SelectedIndex straight back to
        /// table[selectIndex]. Reordering a table without rebuilding the list would save the wrong
        /// key.
        /// </summary>
        STRUCT_KEY[] Table_FunctionKeys = new STRUCT_KEY[]
        {
            new STRUCT_KEY(0x3a, "F1"),
            new STRUCT_KEY(0x3b, "F2"),
            new STRUCT_KEY(0x3c, "F3"),
            new STRUCT_KEY(0x3d, "F4"),
            new STRUCT_KEY(0x3e, "F5"),
            new STRUCT_KEY(0x3f, "F6"),
            new STRUCT_KEY(0x40, "F7"),
            new STRUCT_KEY(0x41, "F8"),
            new STRUCT_KEY(0x42, "F9"),
            new STRUCT_KEY(0x43, "F10"),
            new STRUCT_KEY(0x44, "F11"),
            new STRUCT_KEY(0x45, "F12"),
        };

        /// <summary>
        /// Num Lock (0x53) also appears in Table_AssistanceKeys, so the same usage ID can be
        /// reached from two sources.
        /// </summary>
        STRUCT_KEY[] Table_NumberKeys = new STRUCT_KEY[]
        {
            new STRUCT_KEY(0x53, "Num Lock"),
            new STRUCT_KEY(0x62, "Num 0"),
            new STRUCT_KEY(0x59, "Num 1"),
            new STRUCT_KEY(0x5a, "Num 2"),
            new STRUCT_KEY(0x5b, "Num 3"),
            new STRUCT_KEY(0x5c, "Num 4"),
            new STRUCT_KEY(0x5d, "Num 5"),
            new STRUCT_KEY(0x5e, "Num 6"),
            new STRUCT_KEY(0x5f, "Num 7"),
            new STRUCT_KEY(0x60, "Num 8"),
            new STRUCT_KEY(0x61, "Num 9"),
            new STRUCT_KEY(0x54, "Num /"),
            new STRUCT_KEY(0x55, "Num *"),
            new STRUCT_KEY(0x56, "Num -"),
            new STRUCT_KEY(0x57, "Num +"),
            new STRUCT_KEY(0x63, "Num ."),
            new STRUCT_KEY(0x58, "Num Enter"),
        };

        STRUCT_KEY[] Table_ContrlKeys = new STRUCT_KEY[]
        {
            new STRUCT_KEY(0x52, "Up"),
            new STRUCT_KEY(0x51, "Down"),
            new STRUCT_KEY(0x50, "Left"),
            new STRUCT_KEY(0x4f, "Right"),
            new STRUCT_KEY(0x4b, "Page Up"),
            new STRUCT_KEY(0x4e, "Page Down"),
            new STRUCT_KEY(0x2a, "Backspace"),
            new STRUCT_KEY(0x2b, "Tab"),
            new STRUCT_KEY(0x2c, "Space"),
            new STRUCT_KEY(0x28, "Enter"),
            new STRUCT_KEY(0x29, "Esc"),
            new STRUCT_KEY(0x49, "Insert"),
            new STRUCT_KEY(0x4a, "Home"),
            new STRUCT_KEY(0x4c, "Delete"),
            new STRUCT_KEY(0x4d, "End"),
            new STRUCT_KEY(0x46, "PrintScreen"),
            new STRUCT_KEY(0x48, "Pause"),
        };

        /// <summary>
        /// The Ctrl/Shift/Alt/Windows entries use 0xe0–0xe6. When saved, btnSave_Click turns them
        /// into bits of Data[0] rather than key-code slots. For example, choosing "Right Alt"
        /// (0xe6) saves Data[0] = 0x40 and leaves Data[1] as 0.
        /// </summary>
        STRUCT_KEY[] Table_AssistanceKeys = new STRUCT_KEY[]
        {
            new STRUCT_KEY(0xe0, "Left Ctrl"),
            new STRUCT_KEY(0xe4, "Right Ctrl"),

            new STRUCT_KEY(0xe1, "Left Shift"),
            new STRUCT_KEY(0xe5, "Right Shift"),

            new STRUCT_KEY(0xe2, "Left Alt"),
            new STRUCT_KEY(0xe6, "Right Alt"),

            new STRUCT_KEY(0xe3, "Windows"),

            new STRUCT_KEY(0x39, "Caps Lock"),
            new STRUCT_KEY(0x53, "Num Lock"),
            new STRUCT_KEY(0x47, "Scroll Lock"),
        };

        /// <summary>
        /// Shifted symbols reuse their base key's usage ID and add 0xe1 (Left Shift) as ctrlCode.
        /// For example, "!" saves dictCurrentKeys {0xe1, 0x1e}, which encodes to Data[0] = 0x02,
        /// Data[1] = 0x1e. LanguageChanged replaces this initial array with a layout-specific one.
        /// </summary>
        STRUCT_KEY[] Table_SymbolKeys = new STRUCT_KEY[]
        {
            new STRUCT_KEY(0x35, "`"),
            new STRUCT_KEY(0x35, "~", 0xe1),
            new STRUCT_KEY(0x1e, "!", 0xe1),
            new STRUCT_KEY(0x1f, "@", 0xe1),
            new STRUCT_KEY(0x20, "#", 0xe1),
            new STRUCT_KEY(0x21, "$", 0xe1),
            new STRUCT_KEY(0x22, "%", 0xe1),
            new STRUCT_KEY(0x23, "^", 0xe1),
            new STRUCT_KEY(0x24, "&", 0xe1),
            new STRUCT_KEY(0x25, "*", 0xe1),
            new STRUCT_KEY(0x26, "(", 0xe1),
            new STRUCT_KEY(0x27, ")", 0xe1),
            new STRUCT_KEY(0x2d, "-"),
            new STRUCT_KEY(0x2d, "_", 0xe1),
            new STRUCT_KEY(0x2e, "="),
            new STRUCT_KEY(0x2e, "+", 0xe1),
            new STRUCT_KEY(0x2f, "["),
            new STRUCT_KEY(0x30, "]"),
            new STRUCT_KEY(0x2f, "{", 0xe1),
            new STRUCT_KEY(0x30, "}", 0xe1),
            new STRUCT_KEY(0x31, "\\"),
            new STRUCT_KEY(0x31, "|", 0xe1),
            new STRUCT_KEY(0x33, ";"),
            new STRUCT_KEY(0x33, ":", 0xe1),
            new STRUCT_KEY(0x34, "'"),
            new STRUCT_KEY(0x34, "\"", 0xe1),
            new STRUCT_KEY(0x36, ","),
            new STRUCT_KEY(0x37, "."),
            new STRUCT_KEY(0x36, "<", 0xe1),
            new STRUCT_KEY(0x37, ">", 0xe1),
            new STRUCT_KEY(0x38, "/"),
            new STRUCT_KEY(0x38, "?", 0xe1),
        };

        /// <summary>
        /// Usage ID of the last key-down accepted during capture, with 0xff meaning none. It drops
        /// repeated key-down events while a key is held, and a key-up resets it.
        /// </summary>
        private int preUsageId = 0xff;

        /// <summary>
        /// Keys physically held right now during capture. Entries are added on key-down and removed
        /// on key-up in ParseKeyboardData.
        /// </summary>
        public Dictionary<int, string> dictKeys = new Dictionary<int, string>();

        /// <summary>
        /// The combination that is shown and saved. It is rebuilt from dictKeys on each accepted
        /// key-down and is not cleared on key-up, so the combination survives after every key is
        /// released. btnSave_Click and SetTurboController also fill it.
        /// </summary>
        public Dictionary<int, string> dictCurrentKeys = new Dictionary<int, string>();

        /// <summary>
        /// Turbo rates are clamped to 1..maxTurbo everywhere and stored as one byte in Data[2].
        /// </summary>
        const int maxTurbo = 100;

        /// <summary>
        /// FunctionId values written by btnSave_Click and compared in SetTurboController and
        /// chkbTurbo_CheckChanged to tell a plain combination from a turbo one.
        /// </summary>
        const byte CustomSingleFunction = 6;
        const byte CustomTurboFunction = 11;

        /// <summary>
        /// Set in ReLoad from the mouse button's KeyId. Either flag keeps the turbo checkbox
        /// disabled.
        /// </summary>
        bool isWheel = false;
        bool isGustureKey = false;
        /// <summary>
        /// Becomes true once dictKeys holds two non-modifier keys, after which only modifiers are
        /// accepted. It is cleared on the key-up of any held key.
        /// </summary>
        bool keyExsit = false;
        /// <summary>
        /// Rate of the last saved or loaded turbo setting, so a committed text value enables Save
        /// only when it differs.
        /// </summary>
        double turboPre;

        /// <summary>
        /// InitParam (from MenuBase) must run before InitPage, because InitPage's call to
        /// chkbTurbo_CheckChanged reads _currentDevice.
        /// </summary>
        public MenuKeyboardJmKeyboard(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            InitParam(mainWindow, device);
            InitPage();
            this.MouseDown += MenuKeyboard_MouseDown;
            this.Loaded += MenuKeyboard_Loaded;
            this.Unloaded += MenuKeyboard_Unloaded;
        }

        /// <summary>
        /// Clicking anywhere on the page commits the typed turbo rate, exactly as Enter does in
        /// tbTurbo_PreviewTextInput. One to three digits are clamped to 1..100, so "0" becomes 1
        /// and "250" becomes 100. Empty or other text resets to 1. Moving focus to the slider
        /// leaves the text box.
        /// </summary>
        private void MenuKeyboard_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (chkbTurbo.IsChecked == true)
            {
                string text = tbTurbo.Text;
                if (text != "" && System.Text.RegularExpressions.Regex.IsMatch(text, @"^[0-9]{1,3}$"))
                {
                    double v = System.Math.Round(double.Parse(text));
                    if(v < 1)
                    {
                        tbTurbo.Text = "1";
                        v = 1;
                    }

                    if(v > maxTurbo)
                    {
                        tbTurbo.Text = maxTurbo.ToString();
                        v = maxTurbo;
                    }

                    sliderTurbo.Value = v;

                    btnSave.IsEnabled = !(v == turboPre);
                }
                else
                {
                    tbTurbo.Text = "1";
                    sliderTurbo.Value = 1;
                    btnSave.IsEnabled = !(1 == turboPre);
                }
                sliderTurbo.Focus();
            }
        }

        /// <summary>
        /// Subscriptions are made on Loaded and undone on Unloaded, so the static MainWindow and
        /// Global events do not keep calling this page after it leaves. LanguageChanged runs before
        /// the key-source handler is attached, so the first selection it sets does not trigger
        /// CmbbKeySource_SelectionChanged. GotFocus is attached before tbKeyInput.Focus(), so
        /// hot-key blocking starts at once.
        /// </summary>
        void MenuKeyboard_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageChanged();
            ThemeChanged();

            this.PreviewKeyDown += MenuKeyboard_PreviewKeyDown;
            MainWindow.KbdDataArrived += this.KeyboardDataArrived;

            tbKeyInput.GotFocus += TbKeyInput_GotFocus;
            tbKeyInput.LostFocus += TbKeyInput_LostFocus;
            tbKeyInput.Focus();
            tbKeyInput.SelectAll();
            cmbbKeySource.SelectionChanged += CmbbKeySource_SelectionChanged;
            cmbbKeys.SelectionChanged += CmbbKeys_SelectionChanged;
            Global.LanguageChanged += this.LanguageChanged;
            Global.ThemeChanged += this.ThemeChanged;
        }

        /// <summary>
        /// BlockHotKeys(false) is called explicitly because the LostFocus handler has just been
        /// detached and tbKeyInput may still hold focus.
        /// </summary>
        void MenuKeyboard_Unloaded(object sender, RoutedEventArgs e)
        {
            this.PreviewKeyDown -= MenuKeyboard_PreviewKeyDown;
            MainWindow.KbdDataArrived -= this.KeyboardDataArrived;

            tbKeyInput.GotFocus -= TbKeyInput_GotFocus;
            tbKeyInput.LostFocus -= TbKeyInput_LostFocus;
            BlockHotKeys(MainWindow.Handle, false);
            cmbbKeySource.SelectionChanged -= CmbbKeySource_SelectionChanged;
            cmbbKeys.SelectionChanged -= CmbbKeys_SelectionChanged;
            Global.LanguageChanged -= this.LanguageChanged;
            Global.ThemeChanged -= this.ThemeChanged;
        }

        /// <summary>
        /// Rebuilds the localized source names and the symbol table for the current language.
        /// Assigning ItemsSource resets the selection, so the old index is saved first and restored
        /// afterwards, with -1 falling back to 0 (custom capture). The KeysOperator shift list is
        /// static, so switching it affects every user of KeysOperator.
        /// </summary>
        private void LanguageChanged()
        {
            int selectedIndex = cmbbKeySource.SelectedIndex;
            if (selectedIndex < 0)
                selectedIndex = 0;
            List<string> source = new List<string> {
                    LangLibrary.Language.GetText(LangKey.Custom),
                    LangLibrary.Language.GetText(LangKey.Letter),
                    LangLibrary.Language.GetText(LangKey.FunctionKeys),
                    LangLibrary.Language.GetText(LangKey.NumKeys),
                    LangLibrary.Language.GetText(LangKey.ControlKeys),
                    LangLibrary.Language.GetText(LangKey.AssistKeys)
                    };
            // Spanish and Portuguese get a different symbol layout, including an extra 0x64 entry,
            // and the matching shift-string list.
            if (LangLibrary.Language.LangId == LanguageIndex.Spanish || LangLibrary.Language.LangId == LanguageIndex.Portuguese)
            {
                KeysOperator.usage_id_str_list_shift = KeysOperator.usage_id_str_list_shift_SP;
                Table_SymbolKeys = new STRUCT_KEY[]
                {
                    new STRUCT_KEY(0x35, "º"),
                    new STRUCT_KEY(0x35, "ª", 0xe1),
                    new STRUCT_KEY(0x1e, "!", 0xe1),
                    new STRUCT_KEY(0x1f, "\"", 0xe1),
                    new STRUCT_KEY(0x20, "·", 0xe1),
                    new STRUCT_KEY(0x21, "$", 0xe1),
                    new STRUCT_KEY(0x22, "%", 0xe1),
                    new STRUCT_KEY(0x23, "&", 0xe1),
                    new STRUCT_KEY(0x24, "/", 0xe1),
                    new STRUCT_KEY(0x25, "(", 0xe1),
                    new STRUCT_KEY(0x26, ")", 0xe1),
                    new STRUCT_KEY(0x27, "=", 0xe1),
                    new STRUCT_KEY(0x2d, "'"),
                    new STRUCT_KEY(0x2d, "?", 0xe1),
                    new STRUCT_KEY(0x2e, "¡"),
                    new STRUCT_KEY(0x2e, "¿", 0xe1),
                    new STRUCT_KEY(0x2f, "`"),
                    new STRUCT_KEY(0x2f, "^", 0xe1),
                    new STRUCT_KEY(0x30, "+"),
                    new STRUCT_KEY(0x30, "*", 0xe1),
                    new STRUCT_KEY(0x31, "ç"),
                    new STRUCT_KEY(0x31, "Ç", 0xe1),
                    new STRUCT_KEY(0x33, "ñ"),
                    new STRUCT_KEY(0x33, "Ñ", 0xe1),
                    new STRUCT_KEY(0x34, "´"),
                    new STRUCT_KEY(0x34, "¨", 0xe1),
                    new STRUCT_KEY(0x36, ","),
                    new STRUCT_KEY(0x36, ";", 0xe1),
                    new STRUCT_KEY(0x37, "."),
                    new STRUCT_KEY(0x37, ":", 0xe1),
                    new STRUCT_KEY(0x38, "-"),
                    new STRUCT_KEY(0x38, "_", 0xe1),
                    new STRUCT_KEY(0x64, "<>"),
                };
            }
            else
            {
                KeysOperator.usage_id_str_list_shift = KeysOperator.usage_id_str_list_shift_Most;
                Table_SymbolKeys = new STRUCT_KEY[]
                {
                    new STRUCT_KEY(0x35, "`"),
                    new STRUCT_KEY(0x35, "~", 0xe1),
                    new STRUCT_KEY(0x1e, "!", 0xe1),
                    new STRUCT_KEY(0x1f, "@", 0xe1),
                    new STRUCT_KEY(0x20, "#", 0xe1),
                    new STRUCT_KEY(0x21, "$", 0xe1),
                    new STRUCT_KEY(0x22, "%", 0xe1),
                    new STRUCT_KEY(0x23, "^", 0xe1),
                    new STRUCT_KEY(0x24, "&", 0xe1),
                    new STRUCT_KEY(0x25, "*", 0xe1),
                    new STRUCT_KEY(0x26, "(", 0xe1),
                    new STRUCT_KEY(0x27, ")", 0xe1),
                    new STRUCT_KEY(0x2d, "-"),
                    new STRUCT_KEY(0x2d, "_", 0xe1),
                    new STRUCT_KEY(0x2e, "="),
                    new STRUCT_KEY(0x2e, "+", 0xe1),
                    new STRUCT_KEY(0x2f, "["),
                    new STRUCT_KEY(0x30, "]"),
                    new STRUCT_KEY(0x2f, "{", 0xe1),
                    new STRUCT_KEY(0x30, "}", 0xe1),
                    new STRUCT_KEY(0x31, "\\"),
                    new STRUCT_KEY(0x31, "|", 0xe1),
                    new STRUCT_KEY(0x33, ";"),
                    new STRUCT_KEY(0x33, ":", 0xe1),
                    new STRUCT_KEY(0x34, "'"),
                    new STRUCT_KEY(0x34, "\"", 0xe1),
                    new STRUCT_KEY(0x36, ","),
                    new STRUCT_KEY(0x37, "."),
                    new STRUCT_KEY(0x36, "<", 0xe1),
                    new STRUCT_KEY(0x37, ">", 0xe1),
                    new STRUCT_KEY(0x38, "/"),
                    new STRUCT_KEY(0x38, "?", 0xe1),
                };
            }
            cmbbKeySource.ItemsSource = source;
            cmbbKeySource.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Recolors the inputs for the dark or light theme. Within each branch, later assignments
        /// override the shared one: in dark mode the two text boxes get a darker background, and in
        /// light mode their text is black.
        /// </summary>
        private void ThemeChanged()
        {
            if (Global.theme.Mode == UiLibrary.ThemeColorIndex.Dark)
            {
                cmbbKeySource.Background = cmbbKeys.Background = tbKeyInput.Background = tbTurbo.Background = 
                    sliderTurbo.Background = new SolidColorBrush(Color.FromRgb(0x31, 0x31, 0x31));

                cmbbKeySource.Foreground = cmbbKeys.Foreground = tbKeyInput.Foreground = tbTurbo.Foreground =
                    new SolidColorBrush(Global.COLOR_WHITE);
                tbKeyInput.Background = tbTurbo.Background = new SolidColorBrush(Color.FromRgb(0x2b, 0x2b, 0x2b));

                this.sliderTurbo.BorderBrush = new SolidColorBrush(Global.COLOR_THEME); ;

                // The Tag carries a color string for btnTip, matching the panel background of the
                // current theme.
                btnTip.Tag = "#313131";
            }
            else
            {
                cmbbKeySource.Background = cmbbKeys.Background = tbKeyInput.Background = tbTurbo.Background =
                    sliderTurbo.Background = new SolidColorBrush(Global.COLOR_WHITE);

                cmbbKeySource.Foreground = cmbbKeys.Foreground = tbKeyInput.Foreground = tbTurbo.Foreground =
                    new SolidColorBrush(Color.FromRgb(0x31, 0x31, 0x31));
                tbKeyInput.Foreground = tbTurbo.Foreground = new SolidColorBrush(Global.COLOR_BLACK);

                this.sliderTurbo.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY); ;

                btnTip.Tag = "#F0F0F0";
            }
        }

        /// <summary>
        /// Alt combinations arrive as Key.System, so the real key is taken from SystemKey.
        /// Swallowing Tab keeps focus where it is. This matters because capture in
        /// ParseKeyboardData requires tbKeyInput.IsFocused, and Tab would otherwise end it.
        /// </summary>
        private void MenuKeyboard_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            Key keyPre = e.Key == Key.System ? e.SystemKey : e.Key;

            if (keyPre == Key.Tab)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// BlockHotKeys is turned on only while the capture box has focus and is turned off again
        /// in TbKeyInput_LostFocus.
        /// </summary>
        private void TbKeyInput_GotFocus(object sender, RoutedEventArgs e)
        {
            BlockHotKeys(MainWindow.Handle, true);
        }

        private void TbKeyInput_LostFocus(object sender, RoutedEventArgs e)
        {
            BlockHotKeys(MainWindow.Handle, false);
        }

        /// <summary>
        /// The capture box is read-only, so its text only ever comes from ParseKeyboardData or
        /// SetTurboController. The checkbox handler is called directly so the layout starts in the
        /// unchecked state.
        /// </summary>
        private void InitPage()
        {
            tbKeyInput.Visibility = Visibility.Visible;
            tbKeyInput.IsReadOnly = true;
            cmbbKeys.Visibility = Visibility.Collapsed;
            chkbTurbo.IsChecked = false;
            chkbTurbo_CheckChanged(chkbTurbo, null);
            sliderTurbo.Maximum = maxTurbo;
        }

        private void CmbbKeys_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            btnSave.IsEnabled = true;
            cmbbKeys.Focus();
        }

        /// <summary>
        /// Index -1 occurs while ItemsSource is being replaced in LanguageChanged. Index 0 is live
        /// capture, where Save is allowed only if a combination already exists. Every other index
        /// shows a list, preselects its first item and enables Save.
        /// </summary>
        private void CmbbKeySource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int source = (sender as ComboBox).SelectedIndex;
            if (-1 == source)
            {
                btnSave.IsEnabled = false;
                tbKeyInput.Focus();
                return;
            }

            if (0 == source)
            {
                tbKeyInput.Visibility = Visibility.Visible;
                tbKeyInput.Focus();
                cmbbKeys.Visibility = Visibility.Collapsed;
                btnSave.IsEnabled = dictCurrentKeys.Count > 0;
            }
            else
            {
                tbKeyInput.Visibility = Visibility.Collapsed;
                cmbbKeys.Visibility = Visibility.Visible;
                List<string> strList = new List<string>();

                // Builds 36 entries: ASCII 0x41–0x5a gives "A"–"Z", then 0x30–0x39 gives "0"–"9".
                // btnSave_Click converts the chosen text back through its first ASCII byte.
                if (1 == source)//A~Z, 0~9
                {
                    for (byte c = 0x41; c <= 0x5a; ++c)
                    {
                        strList.Add(System.Text.Encoding.ASCII.GetString(new byte[] { c }));
                    }
                    for (byte c = 0x30; c <= 0x39; ++c)
                    {
                        strList.Add(System.Text.Encoding.ASCII.GetString(new byte[] { c }));
                    }
                }
                else if (2 == source)
                {
                    foreach (var item in Table_FunctionKeys)
                    {
                        strList.Add(item.str);
                    }
                }
                else if (3 == source)
                {
                    foreach (var item in Table_NumberKeys)
                    {
                        strList.Add(item.str);
                    }
                }
                else if (4 == source)
                {
                    foreach (var item in Table_ContrlKeys)
                    {
                        strList.Add(item.str);
                    }
                }
                else if (5 == source)
                {
                    foreach (var item in Table_AssistanceKeys)
                    {
                        strList.Add(item.str);
                    }
                }
                else if (6 == source)
                {
                    foreach (var item in Table_SymbolKeys)
                    {
                        strList.Add(item.str);
                    }
                }

                cmbbKeys.ItemsSource = strList;
                cmbbKeys.SelectedIndex = 0;
                cmbbKeys.Focus();
                btnSave.IsEnabled = true;
            }

            CheckTurboIsEnabled();

        }

        /// <summary>
        /// Disables turbo when the combination contains usage ID 227 or 231 (left or right Windows,
        /// per btnSave_Click), and also for wheel and gesture buttons. A checked box is unchecked
        /// first, so turbo cannot stay on with a Windows key. For list sources, dictCurrentKeys may
        /// still hold the previous combination at this point.
        /// </summary>
        public void CheckTurboIsEnabled()
        {
            bool enabled = true;
            foreach (var item in dictCurrentKeys)
            {
                if (item.Key == 227 || item.Key == 231)
                {
                    enabled = false;

                    break;
                }
            }
            if (enabled == false)
            {
                chkbTurbo.IsChecked = false;
            }
            chkbTurbo.IsEnabled = (enabled == false || isWheel || isGustureKey) ? false : true;
        }

        /// <summary>
        /// Fills dictCurrentKeys from the chosen source, encodes it into Data and writes it to the
        /// device. For live capture the dictionary is used as is, and an empty one just disables
        /// Save. For list sources it is cleared and refilled from the selected list item.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            int source = cmbbKeySource.SelectedIndex;
            if (source == 0)
            {
                if (dictCurrentKeys.Count <= 0)
                {
                    btnSave.IsEnabled = false;
                    return;
                }
            }
            else
            {
                dictCurrentKeys.Clear();
                if (1 == source)//A~Z, 0~9
                {
                    string str = cmbbKeys.Text;
                    // The first ASCII byte of "A"–"Z" or "0"–"9" equals the
                    // System.Windows.Forms.Keys value of that key, for example "A" gives 0x41,
                    // which is Keys.A. ASCallToUsageId then turns it into a usage ID.
                    byte chA = System.Text.Encoding.ASCII.GetBytes(str)[0];
                    int key = 0;
                    KeysOperator.ASCallToUsageId((System.Windows.Forms.Keys)chA, ref key, false);
                    dictCurrentKeys.Add(key, string.Format("{0}", (KeysOperator.GetKeyString((byte)key))));
                }
                else
                {
                    int selectIndex = cmbbKeys.SelectedIndex;
                    STRUCT_KEY[] table = null;
                    if (selectIndex >= 0)
                    {
                        if (2 == source)
                        {
                            table = Table_FunctionKeys;
                        }
                        else if (3 == source)
                        {
                            table = Table_NumberKeys;
                        }
                        else if (4 == source)
                        {
                            table = Table_ContrlKeys;
                        }
                        else if (5 == source)
                        {
                            table = Table_AssistanceKeys;
                        }
                        else if (6 == source)
                        {
                            table = Table_SymbolKeys;
                        }

                        if (table != null)
                        {
                            STRUCT_KEY key = table[selectIndex];
                            if(key.ctrlCode != 0)
                            {
                                dictCurrentKeys.Add(key.ctrlCode, string.Format("{0}", (KeysOperator.GetKeyString((byte)key.ctrlCode))));
                            }
                            dictCurrentKeys.Add(key.usageId, string.Format("{0}", (KeysOperator.GetKeyString((byte)key.usageId))));
                        }
                    }
                }
            }

            // The swap runs in this order so that buttonParamBackup ends up holding the button's
            // state from before this save, which btnCancel_Click restores. btnParam starts as a
            // copy of the old backup, and its Data is then replaced with a fresh zeroed five-byte
            // array.
            KeyButtonParamBase btnParam = new KeyButtonParamBase(_currentDevice);
            btnParam.Copy(buttonParamBackup);
            buttonParamBackup.Copy(_currentDevice.CurrentButton);
            btnParam.Data = new byte[5];

            bool supportTurbo = chkbTurbo.IsChecked == true;
            int f = 0;
            string keysText = "";
            int cnt = 0;
            List<int> codeList = new List<int>();

            // Joins the display texts with " + " and splits the keys into a bitmask and a code
            // list. Usage IDs 224–231 each set one bit of Data[0], from 0x01 for left Ctrl up to
            // 0x80 for right Windows. Every other key goes to codeList in dictionary order. For
            // example, {0xe1, 0x3a} gives f = 0x02 and codeList [0x3a].
            foreach (KeyValuePair<int, string> v in dictCurrentKeys)
            {
                if (cnt == 0)
                    keysText = v.Value;
                else
                {
                    keysText = keysText + " + " + v.Value;
                }

                if (v.Key == 224)//left ctrl
                {
                    f |= 0x01;
                }
                else if (v.Key == 225)//left shift
                {
                    f |= 0x02;
                }
                else if (v.Key == 226)//left alt
                {
                    f |= 0x04;
                }
                else if (v.Key == 227)//left win
                {
                    f |= 0x08;
                }
                else if (v.Key == 228)//right ctrl
                {
                    f |= 0x10;
                }
                else if (v.Key == 229)//right shift
                {
                    f |= 0x20;
                }
                else if (v.Key == 230)//right alt
                {
                    f |= 0x40;
                }
                else if (v.Key == 231)//right win
                {
                    f |= 0x80;
                }
                else
                {
                    codeList.Add(v.Key);
                }
                ++cnt;
            }
            btnParam.Data[0] = (byte)f;
            // In turbo mode, Data[1] takes only the first key code, so a second key is dropped,
            // and Data[2] holds the rate. Text that fails to parse gives 0, which is clamped up to
            // 1.
            if (supportTurbo)
            {
                if (codeList.Count > 0)
                {
                    btnParam.Data[1] = (byte)codeList[0];
                }

                double v;
                double.TryParse(tbTurbo.Text, out v);
                if(v > maxTurbo)
                {
                    v = maxTurbo;
                    tbTurbo.Text = maxTurbo.ToString();
                }
                else if(v < 1)
                {
                    v = 1;
                    tbTurbo.Text = "1";
                }
                sliderTurbo.Value = v;

                turboPre = v;
                btnParam.Data[2] = (byte)v;
            }
            else
            {
                // Without turbo, Data[1] and Data[2] hold up to two key codes. Live capture never
                // yields more than two. With only modifiers, both stay 0.
                if (codeList.Count == 1)
                {
                    btnParam.Data[1] = (byte)codeList[0];
                }
                else if (codeList.Count == 2)
                {
                    btnParam.Data[1] = (byte)codeList[0];
                    btnParam.Data[2] = (byte)codeList[1];
                }
            }
            btnParam.Name = keysText;
            btnParam.IsCustom = true;
            btnParam.FunctionId = (supportTurbo) ? CustomTurboFunction : CustomSingleFunction;

            // Save is disabled and Cancel enabled only when the device accepts the new setting. On
            // failure both buttons and the backup keep their values.
            if (_currentDevice.SetKeyButtonFunction(btnParam, true))
            {
                MenuBase.KeyButtonFunctionChanged(btnParam, this.buttonParamBackup);
                btnSave.IsEnabled = false;
                btnCancel.IsEnabled = true;
            }
        }

        /// <summary>
        /// Writes buttonParamBackup back to the device, reporting the restored and the replaced
        /// parameters. Cancel is then disabled and Save re-enabled, so only one step can be undone
        /// and the combination can be reapplied. SetTurboController redisplays the restored state.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            KeyButtonParamBase param = new KeyButtonParamBase(_currentDevice);
            param.Copy(_currentDevice.CurrentButton);
            if (_currentDevice.SetKeyButtonFunction(buttonParamBackup, true))
            {
                MenuBase.KeyButtonFunctionChanged(this.buttonParamBackup, param);
                btnSave.IsEnabled = true;
                btnCancel.IsEnabled = false;
                SetTurboController(buttonParamBackup);
            }
        }

        /// <summary>
        /// Reads the device's current button, keeps a copy as the undo backup and shows its stored
        /// combination. Only mouse buttons can be wheel (KeyId 10–13) or gesture (KeyId 16–19)
        /// buttons. Save starts enabled only for list sources, because in capture mode the
        /// displayed combination is the one already stored.
        /// </summary>
        public override void ReLoad()
        {
            if (_currentDevice.CurrentButton != null)
            {
                buttonParamBackup = new KeyButtonParamBase(_currentDevice);
                buttonParamBackup.Copy(_currentDevice.CurrentButton);

                if (_currentDevice.DevType == DeviceType.Mouse)
                {
                    isWheel = (_currentDevice.CurrentButton.KeyId == 10) || (_currentDevice.CurrentButton.KeyId == 11) ||
                               (_currentDevice.CurrentButton.KeyId == 12) || (_currentDevice.CurrentButton.KeyId == 13);
                    isGustureKey = (_currentDevice.CurrentButton.KeyId == 16) || (_currentDevice.CurrentButton.KeyId == 18) ||
                                                (_currentDevice.CurrentButton.KeyId == 17) || (_currentDevice.CurrentButton.KeyId == 19);
                }
                else
                {
                    isWheel = isGustureKey = false;
                }

                SetTurboController(buttonParamBackup);
                btnSave.IsEnabled = cmbbKeySource.SelectedIndex > 0;
            }
            else
            {
                tbKeyInput.Text = "";
            }
            btnCancel.IsEnabled = false;
        }

        /// <summary>
        /// Decodes a stored parameter into dictCurrentKeys and the UI, the reverse of
        /// btnSave_Click. Each set bit of Data[0] adds one modifier, in the order 0x01→0xe0 through
        /// 0x80→0xe7, followed by the key codes. For example, single-function Data {0x02, 0x3a, 0}
        /// gives {0xe1, 0x3a}. For any other FunctionId the dictionary stays empty and the text is
        /// blank.
        /// </summary>
        private void SetTurboController(KeyButtonParamBase param)
        {
            dictKeys.Clear();
            dictCurrentKeys.Clear();
            if (param.FunctionId == CustomSingleFunction)
            {
                byte controlKey = param.Data[0];
                if (controlKey > 0)
                {
                    int ctrlKey = 0;
                    if ((controlKey & 0x01) == 0x01)
                    {//left ctrl
                        ctrlKey = 0xe0;
                        string str = string.Format("{0}", (KeysOperator.GetKeyString((byte)ctrlKey)));
                        dictCurrentKeys.Add(ctrlKey, str);
                    }
                    if ((controlKey & 0x02) == 0x02)
                    {//left shift
                        ctrlKey = 0xe1;
                        string str = string.Format("{0}", (KeysOperator.GetKeyString((byte)ctrlKey)));
                        dictCurrentKeys.Add(ctrlKey, str);
                    }
                    if ((controlKey & 0x04) == 0x04)
                    {//left alt
                        ctrlKey = 0xe2;
                        string str = string.Format("{0}", (KeysOperator.GetKeyString((byte)ctrlKey)));
                        dictCurrentKeys.Add(ctrlKey, str);
                    }
                    if ((controlKey & 0x08) == 0x08)
                    {//left win
                        ctrlKey = 0xe3;
                        string str = string.Format("{0}", (KeysOperator.GetKeyString((byte)ctrlKey)));
                        dictCurrentKeys.Add(ctrlKey, str);
                    }
                    if ((controlKey & 0x10) == 0x10)
                    {//right ctrl
                        ctrlKey = 0xe4;
                        string str = string.Format("{0}", (KeysOperator.GetKeyString((byte)ctrlKey)));
                        dictCurrentKeys.Add(ctrlKey, str);
                    }
                    if ((controlKey & 0x20) == 0x20)
                    {//right shift
                        ctrlKey = 0xe5;
                        string str = string.Format("{0}", (KeysOperator.GetKeyString((byte)ctrlKey)));
                        dictCurrentKeys.Add(ctrlKey, str);
                    }
                    if ((controlKey & 0x40) == 0x40)
                    {//right alt
                        ctrlKey = 0xe6;
                        string str = string.Format("{0}", (KeysOperator.GetKeyString((byte)ctrlKey)));
                        dictCurrentKeys.Add(ctrlKey, str);
                    }
                    if ((controlKey & 0x80) == 0x80)
                    {//right win
                        ctrlKey = 0xe7;
                        string str = string.Format("{0}", (KeysOperator.GetKeyString((byte)ctrlKey)));
                        dictCurrentKeys.Add(ctrlKey, str);
                    }
                }
                if (param.Data[1] > 0)
                {//usageId
                    dictCurrentKeys.Add(param.Data[1], string.Format("{0}", (KeysOperator.GetKeyString(param.Data[1]))));
                }
                // Only the single-key function reads Data[2] as a key; the turbo branch below
                // treats it as the rate.
                if (param.Data[2] > 0)
                {//usageId
                    dictCurrentKeys.Add(param.Data[2], string.Format("{0}", (KeysOperator.GetKeyString(param.Data[2]))));
                }
            }
            else if (param.FunctionId == CustomTurboFunction)
            {
                if (param.Data[0] > 0)
                {
                    int ctrlKey = 0;
                    byte controlKey = param.Data[0];
                    if ((controlKey & 0x01) == 0x01)
                    {//left ctrl
                        ctrlKey = 0xe0;
                        string str = string.Format("{0}", (KeysOperator.GetKeyString((byte)ctrlKey)));
                        dictCurrentKeys.Add(ctrlKey, str);
                    }
                    if ((controlKey & 0x02) == 0x02)
                    {//left shift
                        ctrlKey = 0xe1;
                        string str = string.Format("{0}", (KeysOperator.GetKeyString((byte)ctrlKey)));
                        dictCurrentKeys.Add(ctrlKey, str);
                    }
                    if ((controlKey & 0x04) == 0x04)
                    {//left alt
                        ctrlKey = 0xe2;
                        string str = string.Format("{0}", (KeysOperator.GetKeyString((byte)ctrlKey)));
                        dictCurrentKeys.Add(ctrlKey, str);
                    }
                    if ((controlKey & 0x08) == 0x08)
                    {//left win
                        ctrlKey = 0xe3;
                        string str = string.Format("{0}", (KeysOperator.GetKeyString((byte)ctrlKey)));
                        dictCurrentKeys.Add(ctrlKey, str);
                    }
                    if ((controlKey & 0x10) == 0x10)
                    {//right ctrl
                        ctrlKey = 0xe4;
                        string str = string.Format("{0}", (KeysOperator.GetKeyString((byte)ctrlKey)));
                        dictCurrentKeys.Add(ctrlKey, str);
                    }
                    if ((controlKey & 0x20) == 0x20)
                    {//right shift
                        ctrlKey = 0xe5;
                        string str = string.Format("{0}", (KeysOperator.GetKeyString((byte)ctrlKey)));
                        dictCurrentKeys.Add(ctrlKey, str);
                    }
                    if ((controlKey & 0x40) == 0x40)
                    {//right alt
                        ctrlKey = 0xe6;
                        string str = string.Format("{0}", (KeysOperator.GetKeyString((byte)ctrlKey)));
                        dictCurrentKeys.Add(ctrlKey, str);
                    }
                    if ((controlKey & 0x80) == 0x80)
                    {//right win
                        ctrlKey = 0xe7;
                        string str = string.Format("{0}", (KeysOperator.GetKeyString((byte)ctrlKey)));
                        dictCurrentKeys.Add(ctrlKey, str);
                    }
                }
                if (param.Data[1] > 0)
                {//usageId
                    dictCurrentKeys.Add(param.Data[1], string.Format("{0}", (KeysOperator.GetKeyString(param.Data[1]))));
                }
            }
            string keysText = "";
            int cnt = 0;
            foreach (KeyValuePair<int, string> v in dictCurrentKeys)
            {
                if (cnt == 0)
                    keysText = v.Value;
                else
                {
                    keysText = keysText + " + " + v.Value;
                }
                ++cnt;
            }
            tbKeyInput.Text = keysText;

            // Turbo is offered when a combination exists or a list source is selected, except for
            // wheel and gesture buttons.
            chkbTurbo.IsEnabled = (cnt > 0 || cmbbKeySource.SelectedIndex > 0) && !isWheel && !isGustureKey;

            // A non-turbo button shows a default rate of 20 and leaves turboPre unchanged.
            if (param.FunctionId == CustomTurboFunction)
            {
                chkbTurbo.IsChecked = true;
                turboPre = param.Data[2];
                tbTurbo.Text = string.Format("{0}", turboPre);
                sliderTurbo.Value = turboPre;
            }
            else
            {
                chkbTurbo.IsChecked = false;
                tbTurbo.Text = string.Format("20");
                sliderTurbo.Value = 20;
            }
        }

        /// <summary>
        /// Handler for MainWindow.KbdDataArrived, attached only while the page is loaded. It always
        /// returns IntPtr.Zero.
        /// </summary>
        public IntPtr KeyboardDataArrived(int vk, int usageId, ushort flags)
        {
            ParseKeyboardData(vk, usageId, flags);

            return IntPtr.Zero;
        }

        /// <summary>
        /// Builds the combination from raw key events, but only in custom mode while the capture
        /// box has focus. Bit 0 of flags clear means key-down and set means key-up. For example,
        /// pressing Left Ctrl and then F1 gives dictKeys {0xe0, 0x3a}. Releasing both empties
        /// dictKeys but leaves dictCurrentKeys and the text, so the next new press starts a fresh
        /// combination.
        /// </summary>
        private void ParseKeyboardData(int correctedVKey, int usageId, ushort flags)
        {
            // A virtual key of 0 or 0xff is ignored before anything else is read.
            if (correctedVKey == 0xff || correctedVKey == 0)
            {
                return;
            }

            int source = cmbbKeySource.SelectedIndex;
            if (0 == source && tbKeyInput.IsFocused)
            {
                if ((flags & 0x01) != 0x01)//key down
                {
                    string str = string.Format("{0}", (KeysOperator.GetKeyString((byte)usageId)));

                    string keysText = "";
                    // Auto-repeat sends the same key-down again while a key is held; it and any
                    // key already in dictKeys leave the state untouched.
                    if (preUsageId == usageId)
                        return;

                    foreach (KeyValuePair<int, string> v in dictKeys)
                    {
                        if (v.Key == usageId)
                        {
                            return;
                        }
                    }

                    preUsageId = usageId;

                    // Counts the held non-modifier keys. Reaching a second one sets keyExsit, so a
                    // third non-modifier is refused while modifiers are still added. This caps the
                    // codes at the two slots that btnSave_Click can store.
                    int ctrlCount = 0;
                    foreach (KeyValuePair<int, string> v in dictKeys)
                    {
                        if ((v.Key != 224 && v.Key != 225 && v.Key != 226 && v.Key != 227 && v.Key != 228 && v.Key != 229 && v.Key != 230 && v.Key != 231))
                        {
                            if (ctrlCount >= 1)
                            {
                                keyExsit = true;
                            }
                            ++ctrlCount;
                        }
                    }
                    if (keyExsit == false)
                    {
                        dictKeys.Add(usageId, str);
                    }
                    else
                    {
                        if (usageId == 224 || usageId == 225 || usageId == 226 || usageId == 227 || usageId == 228 || usageId == 229 || usageId == 230 || usageId == 231)
                            dictKeys.Add(usageId, str);
                    }


                    // dictCurrentKeys is rebuilt from everything still held, so it always reflects
                    // the keys down at the latest accepted press.
                    int cnt = 0;
                    dictCurrentKeys.Clear();
                    foreach (KeyValuePair<int, string> v in dictKeys)
                    {
                        if (cnt == 0)
                            keysText = v.Value;
                        else
                        {
                            keysText = keysText + " + " + v.Value;
                        }
                        dictCurrentKeys.Add(v.Key, v.Value);
                        ++cnt;
                    }

                    tbKeyInput.Text = keysText;
                    btnSave.IsEnabled = true;
                }
                else if ((flags & 0x01) != 0)//key up
                {
                    // Releasing any held key clears keyExsit, so after releasing one of two held
                    // keys a new non-modifier is accepted again.
                    foreach (KeyValuePair<int, string> v in dictKeys)
                    {
                        if (v.Key == usageId)
                        {
                            keyExsit = false;
                        }
                    }

                    dictKeys.Remove(usageId);

                    // Resetting this lets the same key be pressed again right after release.
                    preUsageId = 0xff;
                }
            }
        }

        /// <summary>
        /// Moves gdButton between grid rows and shows the turbo panel only when checked. Save is
        /// enabled when a list source is selected, or when a combination exists and the button's
        /// stored function is not already the chosen mode.
        /// </summary>
        private void chkbTurbo_CheckChanged(object sender, RoutedEventArgs e)
        {
            var chk = sender as CheckBox;
            if (chk.IsChecked == true)
            {
                Grid.SetRow(gdButton, 1);
                Grid.SetRowSpan(gdButton, 1);
                gdTurboParam.Visibility = Visibility.Visible;
                btnSave.IsEnabled = (dictCurrentKeys.Count != 0 && _currentDevice.CurrentButton.FunctionId != CustomTurboFunction) || cmbbKeySource.SelectedIndex > 0;
            }
            else
            {
                Grid.SetRow(gdButton, 0);
                Grid.SetRowSpan(gdButton, 1);
                gdTurboParam.Visibility = Visibility.Collapsed;

                btnSave.IsEnabled = (dictCurrentKeys.Count != 0 && _currentDevice.CurrentButton.FunctionId != CustomSingleFunction) || cmbbKeySource.SelectedIndex > 0;
            }

            btnTip.Visibility = chkbTurbo.IsChecked == true ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Enter commits the text with the same clamping as MenuKeyboard_MouseDown. Any other input
        /// is allowed only if it is one digit and the text, after replacing the selection, is at
        /// most three digits. For example, "99" plus "9" gives "999", which is accepted and later
        /// clamped to 100, while a fourth digit is refused.
        /// </summary>
        private void tbTurbo_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var text = e.Text;
            var box = sender as TextBox;

            string str = box.Text;

            if (text == "\r")
            {
                if (str != "" && System.Text.RegularExpressions.Regex.IsMatch(str, @"^[0-9]{1,3}$"))
                {
                    double v = System.Math.Round(double.Parse(str));
                    if (v < 1)
                    {
                        tbTurbo.Text = "1";
                        v = 1;
                    }

                    if (v > maxTurbo)
                    {
                        tbTurbo.Text = maxTurbo.ToString();
                        v = maxTurbo;
                    }

                    sliderTurbo.Value = v;

                    btnSave.IsEnabled = !(v == turboPre);
                }
                else
                {
                    tbTurbo.Text = "1";
                    sliderTurbo.Value = 1;
                    btnSave.IsEnabled = !(1 == turboPre);
                }
                sliderTurbo.Focus();
            }
            else
            {
                var ret = System.Text.RegularExpressions.Regex.IsMatch(text, @"^[0-9]$");
                if (ret)
                {
                    ret = System.Text.RegularExpressions.Regex.IsMatch(
                        str.Remove(box.SelectionStart, box.SelectionLength).Insert(box.SelectionStart, text),
                        @"^[0-9]{0,3}$");
                }

                e.Handled = !ret;
            }
        }

        /// <summary>
        /// Copies the slider's rounded value into the text box on release and always enables Save,
        /// even if the value has not changed.
        /// </summary>
        private void sliderTurbo_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            tbTurbo.Text = System.Math.Round(sliderTurbo.Value).ToString();
            btnSave.IsEnabled = true;
        }
    }
}
