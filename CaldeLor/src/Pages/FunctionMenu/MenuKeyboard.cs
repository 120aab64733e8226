/*
 * A WPF menu page that assigns a keyboard key or key chord, optionally repeated as a turbo output,
 * to the device's current button. Keys arrive either by live capture into a read-only text box,
 * fed from MainWindow.KbdDataArrived into dictKeys and dictCurrentKeys, or by picking from a
 * category combo box backed by the STRUCT_KEY tables. btnSave_Click packs dictCurrentKeys into a
 * five-byte Data payload and sends it through SetKeyButtonFunction. ReLoad and SetTurboController
 * run the other way, decoding the button's stored payload back into the dictionaries, the text box
 * and the combo selections. buttonParamBackup keeps the setting replaced by the last save so
 * btnCancel_Click can write it back. Event handlers are attached in Loaded and detached in
 * Unloaded, so the page only reacts to keyboard data while it is loaded.
 */
using BelteTor;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using UiLibrary;

namespace CaldeLor.Pages.FunctionMenu
{
    public partial class MenuKeyboard : MenuBase
    {
        private PageProduct _pageProduct;

        /// <summary>
        /// One selectable key entry. usageId is the key code sent to the device, str is the text
        /// shown in cmbbKeys, and ctrlCode is a modifier that must be held with the key, with 0
        /// meaning none. Shifted symbols reuse the plain key's usageId and set ctrlCode to
        /// VK_SHIFT_L, so "~" is stored as the grave key plus left shift.
        /// </summary>
        private struct STRUCT_KEY
        {
            public string str;
            public int usageId;
            public int ctrlCode;
            /// <summary>
            /// Parameter order is code, text, modifier, which differs from the field order above.
            /// </summary>
            public STRUCT_KEY(int _code, string _str, int _ctrl = 0)
            {
                usageId = _code;
                str = _str;
                ctrlCode = _ctrl;
            }
        };

        /// <summary>
        /// Upper bound of the turbo rate; the lower bound of 1 is written inline wherever the rate
        /// is clamped. Saving turns the rate into an interval of 1000 divided by the rate, so 100
        /// gives 10 and 1 gives 1000.
        /// </summary>
        const int maxTurbo = 100;

        /// <summary>
        /// Turbo rate of the setting on the device, compared with the edited value so Save is only
        /// enabled on a change. It is set by btnSave_Click and SetTurboController and recomputed
        /// from the current button's data bytes 2 and 3 by the turbo text box and slider handlers.
        /// </summary>
        private double turboPre = 0;
        /// <summary>
        /// Set by ReLoad; while true, CheckTurboIsEnabled keeps the turbo checkbox disabled.
        /// </summary>
        private bool isWheel = false;
        /// <summary>
        /// Set by ReLoad for mouse gesture buttons; while true, CheckTurboIsEnabled keeps the turbo
        /// checkbox disabled.
        /// </summary>
        private bool isGustureKey = false;

        /// <summary>
        /// Usage id of the last key-down accepted during capture, used to drop repeated key-down
        /// events for a key that is still held. 0xFF means none and is restored on every key-up.
        /// </summary>
        private int preUsageId = 0xFF;
        /// <summary>
        /// Keys physically held during live capture, keyed by usage id with their display text.
        /// Entries are added on key-down and removed on key-up by ParseKeyboardData.
        /// </summary>
        public Dictionary<int, string> dictKeys = new Dictionary<int, string>();
        /// <summary>
        /// The chord that Save writes, keyed by usage id with display text. It is filled from
        /// capture on each key-down, rebuilt from the combo choice inside btnSave_Click, or decoded
        /// from the device in SetTurboController.
        /// </summary>
        public Dictionary<int, string> dictCurrentKeys = new Dictionary<int, string>();
        /// <summary>
        /// Becomes true once two non-modifier keys are held during capture; while it is set, only
        /// modifier keys are added, which limits a captured chord to two plain keys. Releasing any
        /// held key clears it.
        /// </summary>
        private bool keyExsit = false;

        /// <summary>
        /// Each table's order must match the item order of cmbbKeys, because btnSave_Click reads
        /// tab[cmbbKeys.SelectedIndex] and SetSelectFunction turns a key back into an index by
        /// walking the same table.
        /// </summary>
        STRUCT_KEY[] Table_FunctionKeys = new STRUCT_KEY[]
        {
            new STRUCT_KEY(Keys.VK_F1,"F1",0),
            new STRUCT_KEY(Keys.VK_F2,"F2",0),
            new STRUCT_KEY(Keys.VK_F3,"F3",0),
            new STRUCT_KEY(Keys.VK_F4,"F4",0),
            new STRUCT_KEY(Keys.VK_F5,"F5",0),
            new STRUCT_KEY(Keys.VK_F6,"F6",0),
            new STRUCT_KEY(Keys.VK_F7,"F7",0),
            new STRUCT_KEY(Keys.VK_F8,"F8",0),
            new STRUCT_KEY(Keys.VK_F9,"F9",0),
            new STRUCT_KEY(Keys.VK_F10,"F10",0),
            new STRUCT_KEY(Keys.VK_F11,"F11",0),
            new STRUCT_KEY(Keys.VK_F12,"F12",0),
        };

        /// <summary>
        /// Num Lock is in this table and in Table_AssistanceKeys; SetSelectFunction searches this
        /// table first, so a stored Num Lock reselects category 3 at index 0.
        /// </summary>
        STRUCT_KEY[] Table_NumberKeys = new STRUCT_KEY[]
        {
            new STRUCT_KEY(Keys.VK_NUM_LOCK,"Num Lock",0),
            new STRUCT_KEY(Keys.VK_NUM_0,"Num 0",0),
            new STRUCT_KEY(Keys.VK_NUM_1,"Num 1",0),
            new STRUCT_KEY(Keys.VK_NUM_2,"Num 2",0),
            new STRUCT_KEY(Keys.VK_NUM_3,"Num 3",0),
            new STRUCT_KEY(Keys.VK_NUM_4,"Num 4",0),
            new STRUCT_KEY(Keys.VK_NUM_5,"Num 5",0),
            new STRUCT_KEY(Keys.VK_NUM_6,"Num 6",0),
            new STRUCT_KEY(Keys.VK_NUM_7,"Num 7",0),
            new STRUCT_KEY(Keys.VK_NUM_8,"Num 8",0),
            new STRUCT_KEY(Keys.VK_NUM_9,"Num 9",0),
            new STRUCT_KEY(Keys.VK_NUM_DIVIDE,"Num /",0),
            new STRUCT_KEY(Keys.VK_NUM_MULTIPLY,"Num *",0),
            new STRUCT_KEY(Keys.VK_NUM_MINUS,"Num -",0),
            new STRUCT_KEY(Keys.VK_NUM_PLUS,"Num +",0),
            new STRUCT_KEY(Keys.VK_NUM_DOT,"Num .",0),
            new STRUCT_KEY(Keys.VK_NUM_ENTER,"Num Enter",0),
        };

        /// <summary>
        /// Tab is listed here and can also be captured live, since MenuKeyboard_PreviewKeyDown
        /// stops it from moving focus.
        /// </summary>
        STRUCT_KEY[] Table_ContrlKeys = new STRUCT_KEY[]
        {
            new STRUCT_KEY(Keys.VK_UP,"Up",0),
            new STRUCT_KEY(Keys.VK_DOWN,"Down",0),
            new STRUCT_KEY(Keys.VK_LEFT,"Left",0),
            new STRUCT_KEY(Keys.VK_RIGHT,"Right",0),

            new STRUCT_KEY(Keys.VK_PRIOR,"Page Up",0),
            new STRUCT_KEY(Keys.VK_NEXT,"Page Down",0),
            new STRUCT_KEY(Keys.VK_BACK,"Backspace",0),
            new STRUCT_KEY(Keys.VK_TAB,"Tab",0),
            new STRUCT_KEY(Keys.VK_SPACE,"Space",0),
            new STRUCT_KEY(Keys.VK_RETURN,"Enter",0),
            new STRUCT_KEY(Keys.VK_ESCAPE,"Esc",0),

            new STRUCT_KEY(Keys.VK_INSERT,"Insert",0),
            new STRUCT_KEY(Keys.VK_HOME,"Home",0),
            new STRUCT_KEY(Keys.VK_DELETE,"Delete",0),
            new STRUCT_KEY(Keys.VK_END,"End",0),

            new STRUCT_KEY(Keys.VK_PRINT_SCREEN,"PrintScreen",0),
            new STRUCT_KEY(Keys.VK_PAUSE,"Pause",0),
        };

        /// <summary>
        /// Modifiers chosen from this table go through btnSave_Click like any key, but its modifier
        /// check turns them into bits of data byte 0 instead of key bytes. The single "Windows"
        /// entry maps to the left Windows key.
        /// </summary>
        STRUCT_KEY[] Table_AssistanceKeys = new STRUCT_KEY[]
        {
            new STRUCT_KEY(Keys.VK_LEFT_CTRL,"Left Ctrl",0),
            new STRUCT_KEY(Keys.VK_R_CTRL,"Right Ctrl",0),
            new STRUCT_KEY(Keys.VK_SHIFT_L,"Left Shift",0),
            new STRUCT_KEY(Keys.VK_SHIFT_R,"Right Shift",0),
            new STRUCT_KEY(Keys.VK_LMENU,"Left Alt",0),
            new STRUCT_KEY(Keys.VK_R_ALT,"Right Alt",0),
            new STRUCT_KEY(Keys.VK_WIN_LEFT,"Windows",0),

            new STRUCT_KEY(Keys.VK_CLE_LOCK,"Caps Lock",0),
            new STRUCT_KEY(Keys.VK_NUM_LOCK,"Num Lock",0),
            new STRUCT_KEY(Keys.VK_STOP,"Scroll Lock",0),
        };

        /// <summary>
        /// Default symbol layout. LanguageChanged, which runs on Loaded and on ReLoad, replaces
        /// this array with a layout picked by the current language, so the contents at save time
        /// depend on the language then in force.
        /// </summary>
        STRUCT_KEY[] Table_SymbolKeys = new STRUCT_KEY[]
        {
            new STRUCT_KEY(Keys.VK_KEY_GRAVE,"`",0),
            new STRUCT_KEY(Keys.VK_KEY_GRAVE,"~",Keys.VK_SHIFT_L),

            new STRUCT_KEY(Keys.VK_KEY_ONE,"!",Keys.VK_SHIFT_L),
            new STRUCT_KEY(Keys.VK_KEY_TWO,"@",Keys.VK_SHIFT_L),
            new STRUCT_KEY(Keys.VK_KEY_THREE,"#",Keys.VK_SHIFT_L),
            new STRUCT_KEY(Keys.VK_KEY_FOUR,"$",Keys.VK_SHIFT_L),
            new STRUCT_KEY(Keys.VK_KEY_FIVE,"%",Keys.VK_SHIFT_L),
            new STRUCT_KEY(Keys.VK_KEY_SIX,"^",Keys.VK_SHIFT_L),
            new STRUCT_KEY(Keys.VK_KEY_SEVEN,"&",Keys.VK_SHIFT_L),
            new STRUCT_KEY(Keys.VK_KEY_EIGHT,"*",Keys.VK_SHIFT_L),
            new STRUCT_KEY(Keys.VK_KEY_NINE,"(",Keys.VK_SHIFT_L),
            new STRUCT_KEY(Keys.VK_KEY_ZERO,")",Keys.VK_SHIFT_L),

            new STRUCT_KEY(Keys.VK_KEY_MINUS,"-",0),
            new STRUCT_KEY(Keys.VK_KEY_MINUS,"_",Keys.VK_SHIFT_L),
            new STRUCT_KEY(Keys.VK_KEY_EQUAL,"=",0),
            new STRUCT_KEY(Keys.VK_KEY_EQUAL,"+",Keys.VK_SHIFT_L),

            new STRUCT_KEY(Keys.VK_KEY_LEFT_BRACKET,"[",0),
            new STRUCT_KEY(Keys.VK_KEY_RIGHT_BRACKET,"]",0),
            new STRUCT_KEY(Keys.VK_KEY_LEFT_BRACKET,"{",Keys.VK_SHIFT_L),
            new STRUCT_KEY(Keys.VK_KEY_RIGHT_BRACKET,"}",Keys.VK_SHIFT_L),
            new STRUCT_KEY(Keys.VK_KEY_BACK_SLASH,"\\",0),
            new STRUCT_KEY(Keys.VK_KEY_BACK_SLASH,"|",Keys.VK_SHIFT_L),

            new STRUCT_KEY(Keys.VK_KEY_SEMLOCN,";",0),
            new STRUCT_KEY(Keys.VK_KEY_SEMLOCN,":",Keys.VK_SHIFT_L),
            new STRUCT_KEY(Keys.VK_KEY_CLEY,"'",0),
            new STRUCT_KEY(Keys.VK_KEY_CLEY,"\"",Keys.VK_SHIFT_L),

            new STRUCT_KEY(Keys.VK_KEY_COMMA,",",0),
            new STRUCT_KEY(Keys.VK_KEY_PERIOD,".",0),
            new STRUCT_KEY(Keys.VK_KEY_COMMA,"<",Keys.VK_SHIFT_L),
            new STRUCT_KEY(Keys.VK_KEY_PERIOD,">",Keys.VK_SHIFT_L),
            new STRUCT_KEY(Keys.VK_KEY_SLASH,"/",0),
            new STRUCT_KEY(Keys.VK_KEY_SLASH,"?",Keys.VK_SHIFT_L),

            new STRUCT_KEY(Keys.VK_NONUSSLASH,"<>",0),
        };

        /// <summary>
        /// InitPage must follow InitializeComponent because it sets named controls. dictCurrentKeys
        /// is still empty when InitPage calls chkbTurbo_CheckChanged, so that handler's &amp;&amp;
        /// stops before it reads the device's current button.
        /// </summary>
        public MenuKeyboard(MainWindow mainWindow, DeviceBase device, PageProduct pageProduct)
        {
            InitializeComponent();
            InitParam(mainWindow, device);
            InitPage();

            _pageProduct = pageProduct;

            this.MouseDown += MenuKeyboard_MouseDown;
            this.Loaded += MenuKeyboard_Loaded;
            this.Unloaded += MenuKeyboard_Unloaded;
        }

        /// <summary>
        /// A click anywhere on the page commits the turbo text box. The text is rounded and clamped
        /// to 1..maxTurbo, with blank or unparsable text becoming 1, the slider follows, and Save
        /// is enabled only if the result differs from turboPre. For example, "150" becomes 100,
        /// "0.4" rounds to 0 and becomes 1, and "2.5" rounds to 2 because Math.Round defaults to
        /// rounding halves to even.
        /// </summary>
        private void MenuKeyboard_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (chkbTurbo.IsChecked == true)
            {
                string turboStr = tbTurbo.Text;
                double turbo;
                if (turboStr != "" && double.TryParse(turboStr, out turbo))
                {

                    turbo = Math.Round(turbo);
                    if (turbo < 1)
                    {
                        tbTurbo.Text = "1";
                        turbo = 1;
                    }
                    if (turbo > maxTurbo)
                    {
                        tbTurbo.Text = maxTurbo.ToString();
                        turbo = maxTurbo;
                    }

                    sliderTurbo.Value = turbo;
                    btnSave.IsEnabled = turbo != turboPre;
                }
                else
                {
                    tbTurbo.Text = "1";
                    sliderTurbo.Value = 1;
                    btnSave.IsEnabled = 1 != turboPre;
                }
                // Moving focus to the slider takes it off the text box, so a later click does not
                // meet a half-typed value.
                sliderTurbo.Focus();
            }
        }

        /// <summary>
        /// Subscribes only while loaded, paired one to one with the removals in
        /// MenuKeyboard_Unloaded. GotFocus is attached before tbKeyInput.Focus is called, so
        /// focusing the capture box at once turns hot-key blocking on.
        /// </summary>
        private void MenuKeyboard_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageChanged();
            ThemeChanged();

            this.PreviewKeyDown += MenuKeyboard_PreviewKeyDown;
            MainWindow.KbdDataArrived += KeyboardDataArrived;
            tbKeyInput.GotFocus += TbKeyInput_GotFocus;
            tbKeyInput.LostFocus += TbKeyInput_LostFocus;

            tbKeyInput.Focus();
            tbKeyInput.SelectAll();
            cmbbKeys.SelectionChanged += CmbbKeys_SelectionChanged;

            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;
        }

        /// <summary>
        /// Hot keys are released explicitly because the LostFocus handler that would release them
        /// is detached first and can no longer run.
        /// </summary>
        private void MenuKeyboard_Unloaded(object sender, RoutedEventArgs e)
        {
            this.PreviewKeyDown -= MenuKeyboard_PreviewKeyDown;
            MainWindow.KbdDataArrived -= KeyboardDataArrived;
            tbKeyInput.GotFocus -= TbKeyInput_GotFocus;
            tbKeyInput.LostFocus -= TbKeyInput_LostFocus;
            DataSource.BlockHotKeys(MainWindow.Handle, false);
            cmbbKeys.SelectionChanged -= CmbbKeys_SelectionChanged;

            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;
        }

        /// <summary>
        /// Rebuilds the localized category list while keeping the current choice, then picks the
        /// symbol layout for the language. The category order 0 to 6 (capture, letters, function,
        /// number, control, assistance, symbol) must match the indexes tested in
        /// CmbbKeySource_SelectionChanged, btnSave_Click and SetSelectFunction.
        /// </summary>
        private void LanguageChanged()
        {
            int index = cmbbKeySource.SelectedIndex;
            // With no selection yet (-1), capture mode at index 0 is chosen.
            index = index < 0 ? 0 : index;

            List<string> items = new List<string>();
            items.Add(LangLibrary.Language.GetText(LangLibrary.LangKey.Input));
            items.Add(LangLibrary.Language.GetText(LangLibrary.LangKey.Letter));
            items.Add(LangLibrary.Language.GetText(LangLibrary.LangKey.FunctionKey));
            items.Add(LangLibrary.Language.GetText(LangLibrary.LangKey.NumberKey));
            items.Add(LangLibrary.Language.GetText(LangLibrary.LangKey.ControlKey));
            items.Add(LangLibrary.Language.GetText(LangLibrary.LangKey.AssistanceKey));
            items.Add(LangLibrary.Language.GetText(LangLibrary.LangKey.SymbolKey));
            cmbbKeySource.ItemsSource = items;
            cmbbKeySource.SelectedIndex = index;

            // Portuguese and Spanish use a layout with the same usage ids but different printed
            // characters, and the shifted-name list in KeysOperator is switched along with it.
            if(LangLibrary.Language.LangId == LangLibrary.LanguageIndex.Portuguese || LangLibrary.Language.LangId == LangLibrary.LanguageIndex.Spanish)
            {
                KeysOperator.usage_id_str_list_shift = KeysOperator.usage_id_str_list_shift_SP;
                // This layout has 33 entries including the "<>" key; the one built for other
                // languages has 32.
                Table_SymbolKeys = new STRUCT_KEY[]
                {
                    new STRUCT_KEY(Keys.VK_KEY_GRAVE,"º",0),
                    new STRUCT_KEY(Keys.VK_KEY_GRAVE,"ª",Keys.VK_SHIFT_L),

                    new STRUCT_KEY(Keys.VK_KEY_ONE,"!",Keys.VK_SHIFT_L),
                    new STRUCT_KEY(Keys.VK_KEY_TWO,"\"",Keys.VK_SHIFT_L),
                    new STRUCT_KEY(Keys.VK_KEY_THREE,"·",Keys.VK_SHIFT_L),
                    new STRUCT_KEY(Keys.VK_KEY_FOUR,"$",Keys.VK_SHIFT_L),
                    new STRUCT_KEY(Keys.VK_KEY_FIVE,"%",Keys.VK_SHIFT_L),
                    new STRUCT_KEY(Keys.VK_KEY_SIX,"&",Keys.VK_SHIFT_L),
                    new STRUCT_KEY(Keys.VK_KEY_SEVEN,"/",Keys.VK_SHIFT_L),
                    new STRUCT_KEY(Keys.VK_KEY_EIGHT,"(",Keys.VK_SHIFT_L),
                    new STRUCT_KEY(Keys.VK_KEY_NINE,")",Keys.VK_SHIFT_L),
                    new STRUCT_KEY(Keys.VK_KEY_ZERO,"=",Keys.VK_SHIFT_L),

                    new STRUCT_KEY(Keys.VK_KEY_MINUS,"'",0),
                    new STRUCT_KEY(Keys.VK_KEY_MINUS,"?",Keys.VK_SHIFT_L),
                    new STRUCT_KEY(Keys.VK_KEY_EQUAL,"¡",0),
                    new STRUCT_KEY(Keys.VK_KEY_EQUAL,"¿",Keys.VK_SHIFT_L),

                    new STRUCT_KEY(Keys.VK_KEY_LEFT_BRACKET,"`",0),
                    new STRUCT_KEY(Keys.VK_KEY_LEFT_BRACKET,"^",Keys.VK_SHIFT_L),
                    new STRUCT_KEY(Keys.VK_KEY_RIGHT_BRACKET,"+",0),
                    new STRUCT_KEY(Keys.VK_KEY_RIGHT_BRACKET,"*",Keys.VK_SHIFT_L),
                    new STRUCT_KEY(Keys.VK_KEY_BACK_SLASH,"ç",0),
                    new STRUCT_KEY(Keys.VK_KEY_BACK_SLASH,"Ç",Keys.VK_SHIFT_L),

                    new STRUCT_KEY(Keys.VK_KEY_SEMLOCN,"ñ",0),
                    new STRUCT_KEY(Keys.VK_KEY_SEMLOCN,"Ñ",Keys.VK_SHIFT_L),
                    new STRUCT_KEY(Keys.VK_KEY_CLEY,"´",0),
                    new STRUCT_KEY(Keys.VK_KEY_CLEY,"¨",Keys.VK_SHIFT_L),


                    new STRUCT_KEY(Keys.VK_KEY_COMMA,",",0),
                    new STRUCT_KEY(Keys.VK_KEY_COMMA,";",Keys.VK_SHIFT_L),
                    new STRUCT_KEY(Keys.VK_KEY_PERIOD,".",0),
                    new STRUCT_KEY(Keys.VK_KEY_PERIOD,":",Keys.VK_SHIFT_L),
                    new STRUCT_KEY(Keys.VK_KEY_SLASH,"-",0),
                    new STRUCT_KEY(Keys.VK_KEY_SLASH,"_",Keys.VK_SHIFT_L),

                    new STRUCT_KEY(Keys.VK_NONUSSLASH,"<>",0),
                };
            }
            else
            {
                KeysOperator.usage_id_str_list_shift = KeysOperator.usage_id_str_list_shift_Most;
                Table_SymbolKeys = new STRUCT_KEY[]
                {
                    new STRUCT_KEY(Keys.VK_KEY_GRAVE,"`",0),
                    new STRUCT_KEY(Keys.VK_KEY_GRAVE,"~",Keys.VK_SHIFT_L),

                    new STRUCT_KEY(Keys.VK_KEY_ONE,"!",Keys.VK_SHIFT_L),
                    new STRUCT_KEY(Keys.VK_KEY_TWO,"@",Keys.VK_SHIFT_L),
                    new STRUCT_KEY(Keys.VK_KEY_THREE,"#",Keys.VK_SHIFT_L),
                    new STRUCT_KEY(Keys.VK_KEY_FOUR,"$",Keys.VK_SHIFT_L),
                    new STRUCT_KEY(Keys.VK_KEY_FIVE,"%",Keys.VK_SHIFT_L),
                    new STRUCT_KEY(Keys.VK_KEY_SIX,"^",Keys.VK_SHIFT_L),
                    new STRUCT_KEY(Keys.VK_KEY_SEVEN,"&",Keys.VK_SHIFT_L),
                    new STRUCT_KEY(Keys.VK_KEY_EIGHT,"*",Keys.VK_SHIFT_L),
                    new STRUCT_KEY(Keys.VK_KEY_NINE,"(",Keys.VK_SHIFT_L),
                    new STRUCT_KEY(Keys.VK_KEY_ZERO,")",Keys.VK_SHIFT_L),

                    new STRUCT_KEY(Keys.VK_KEY_MINUS,"-",0),
                    new STRUCT_KEY(Keys.VK_KEY_MINUS,"_",Keys.VK_SHIFT_L),
                    new STRUCT_KEY(Keys.VK_KEY_EQUAL,"=",0),
                    new STRUCT_KEY(Keys.VK_KEY_EQUAL,"+",Keys.VK_SHIFT_L),

                    new STRUCT_KEY(Keys.VK_KEY_LEFT_BRACKET,"[",0),
                    new STRUCT_KEY(Keys.VK_KEY_RIGHT_BRACKET,"]",0),
                    new STRUCT_KEY(Keys.VK_KEY_LEFT_BRACKET,"{",Keys.VK_SHIFT_L),
                    new STRUCT_KEY(Keys.VK_KEY_RIGHT_BRACKET,"}",Keys.VK_SHIFT_L),
                    new STRUCT_KEY(Keys.VK_KEY_BACK_SLASH,"\\",0),
                    new STRUCT_KEY(Keys.VK_KEY_BACK_SLASH,"|",Keys.VK_SHIFT_L),

                    new STRUCT_KEY(Keys.VK_KEY_SEMLOCN,";",0),
                    new STRUCT_KEY(Keys.VK_KEY_SEMLOCN,":",Keys.VK_SHIFT_L),
                    new STRUCT_KEY(Keys.VK_KEY_CLEY,"'",0),
                    new STRUCT_KEY(Keys.VK_KEY_CLEY,"\"",Keys.VK_SHIFT_L),

                    new STRUCT_KEY(Keys.VK_KEY_COMMA,",",0),
                    new STRUCT_KEY(Keys.VK_KEY_PERIOD,".",0),
                    new STRUCT_KEY(Keys.VK_KEY_COMMA,"<",Keys.VK_SHIFT_L),
                    new STRUCT_KEY(Keys.VK_KEY_PERIOD,">",Keys.VK_SHIFT_L),
                    new STRUCT_KEY(Keys.VK_KEY_SLASH,"/",0),
                    new STRUCT_KEY(Keys.VK_KEY_SLASH,"?",Keys.VK_SHIFT_L),
                };
            }

            // Only when the symbol category is showing does cmbbKeys need new items. The old
            // selection is kept but clamped to the new count: index 32 ("<>" in the 33-item
            // layout) becomes 31 in the 32-item layout, and -1 stays -1.
            List<string> items1 = new List<string>();

            if (index == 6)
            {
                foreach (STRUCT_KEY s1 in Table_SymbolKeys)
                {
                    items1.Add(s1.str);
                }
                int keyIndex = cmbbKeys.SelectedIndex;
                cmbbKeys.ItemsSource = items1;
                cmbbKeys.SelectedIndex = Math.Min(keyIndex, items1.Count - 1);
            }
        }

        /// <summary>
        /// Colors the combo boxes, text boxes and slider for dark or light mode. btnTip.Tag
        /// receives the matching background as a hex string.
        /// </summary>
        private void ThemeChanged()
        {
            if (Global.theme.Mode == ThemeColorIndex.Dark)
            {
                cmbbKeySource.Background = new SolidColorBrush(Color.FromRgb(0x31, 0x31, 0x31));
                cmbbKeys.Background = new SolidColorBrush(Color.FromRgb(0x31, 0x31, 0x31));
                cmbbKeySource.Foreground = cmbbKeys.Foreground = tbKeyInput.Foreground = tbTurbo.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                tbKeyInput.Background = tbTurbo.Background = new SolidColorBrush(Color.FromRgb(0x2B, 0x2B, 0x2B));

                sliderTurbo.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                sliderTurbo.Background = new SolidColorBrush(Color.FromRgb(0x31, 0x31, 0x31));

                btnTip.Tag = "#313131";
            }
            else
            {
                cmbbKeySource.Foreground = cmbbKeys.Foreground = new SolidColorBrush(Color.FromRgb(0x31, 0x31, 0x31));
                cmbbKeySource.Background = cmbbKeys.Background = new SolidColorBrush(Global.COLOR_WHITE);
                tbKeyInput.Foreground = tbTurbo.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                tbKeyInput.Background = tbTurbo.Background = new SolidColorBrush(Global.COLOR_WHITE);

                sliderTurbo.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                sliderTurbo.Background = new SolidColorBrush(Global.COLOR_WHITE);

                btnTip.Tag = "#F0F0F0";
            }
        }

        /// <summary>
        /// Tab is swallowed so it cannot move focus off the capture box. The key is read from
        /// SystemKey when WPF reports Key.System, as it does while Alt is held, so Tab is caught
        /// with or without Alt.
        /// </summary>
        private void MenuKeyboard_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (key == Key.Tab) e.Handled = true;
        }

        /// <summary>
        /// While the capture box has focus, DataSource.BlockHotKeys is asked to block for the main
        /// window handle; LostFocus and Unloaded ask it to stop.
        /// </summary>
        private void TbKeyInput_GotFocus(object sender, RoutedEventArgs e)
        {
            DataSource.BlockHotKeys(MainWindow.Handle, true);
        }

        private void TbKeyInput_LostFocus(object sender, RoutedEventArgs e)
        {
            DataSource.BlockHotKeys(MainWindow.Handle, false);
        }

        /// <summary>
        /// Starting state is capture mode with a read-only text box, the key combo hidden and turbo
        /// off. The check-changed handler is called directly so the unchecked layout is applied
        /// even if no change event fires.
        /// </summary>
        private void InitPage()
        {
            tbKeyInput.Visibility = Visibility.Visible;
            tbKeyInput.IsReadOnly = true;
            cmbbKeys.Visibility = Visibility.Hidden;
            chkbTurbo.IsChecked = false;
            chkbTurbo_CheckChanged(chkbTurbo, null);
            sliderTurbo.Maximum = maxTurbo;
        }

        /// <summary>
        /// Any pick in the key combo counts as an edit worth saving.
        /// </summary>
        private void CmbbKeys_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            btnSave.IsEnabled = true;
            cmbbKeys.Focus();
        }

        /// <summary>
        /// Switches between capture mode (0) and the six list categories. For categories 1 to 6 the
        /// combo is refilled and its first item selected. dictCurrentKeys still holds the last
        /// capture here, because list choices only reach it inside btnSave_Click.
        /// </summary>
        private void CmbbKeySource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combobox = sender as ComboBox;
            int source = combobox.SelectedIndex;
            if (-1 == source)
            {
                btnSave.IsEnabled = false;
                tbKeyInput.Focus();
                return;
            }
            else if (0 == source)
            {
                tbKeyInput.Visibility = Visibility.Visible;
                tbKeyInput.Focus();
                cmbbKeys.Visibility = Visibility.Hidden;
                // In capture mode Save needs a chord already captured.
                btnSave.IsEnabled = dictCurrentKeys.Count > 0;
            }
            else
            {
                tbKeyInput.Visibility = Visibility.Hidden;
                cmbbKeys.Visibility = Visibility.Visible;
                List<string> items = new List<string>();
                if (1 == source)
                {
                    // Letters are built from ASCII 0x41..0x5A (A to Z, indexes 0 to 25), then
                    // 0x30..0x39 (0 to 9, indexes 26 to 35). SetSelectFunction relies on this: "0"
                    // is index 26 and "1" is 27.
                    for (byte i = 0x41; i <= 0x5A; ++i)
                    {
                        items.Add(Encoding.ASCII.GetString(new byte[] { i }));
                    }

                    for (byte i = 0x30; i <= 0x39; ++i)
                    {
                        items.Add(Encoding.ASCII.GetString(new byte[] { i }));
                    }
                }
                else if (2 == source)
                {
                    foreach (STRUCT_KEY s1 in Table_FunctionKeys)
                    {
                        items.Add(s1.str);
                    }
                }
                else if (3 == source)
                {
                    foreach (STRUCT_KEY s1 in Table_NumberKeys)
                    {
                        items.Add(s1.str);
                    }
                }
                else if (4 == source)
                {
                    foreach (STRUCT_KEY s1 in Table_ContrlKeys)
                    {
                        items.Add(s1.str);
                    }
                }
                else if (5 == source)
                {
                    foreach (STRUCT_KEY s1 in Table_AssistanceKeys)
                    {
                        items.Add(s1.str);
                    }
                }
                else if (6 == source)
                {
                    foreach (STRUCT_KEY s1 in Table_SymbolKeys)
                    {
                        items.Add(s1.str);
                    }
                }
                // Item 0 is selected and Save is enabled, so a category can be saved without an
                // explicit key pick.
                cmbbKeys.ItemsSource = items;
                cmbbKeys.SelectedIndex = 0;
                cmbbKeys.Focus();
                btnSave.IsEnabled = true;
            }
            // Runs for every category except -1, using whatever dictCurrentKeys holds at that
            // moment.
            CheckTurboIsEnabled();
        }

        /// <summary>
        /// Builds the chord to send, encodes it into a new key parameter and writes it to the
        /// device. In capture mode the captured dictCurrentKeys is used as is; in every other
        /// category it is cleared and rebuilt from the single combo choice.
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
                if (1 == source)
                {
                    // The letter combo's text is turned into its ASCII code, which for A–Z and 0–9
                    // equals the System.Windows.Forms.Keys value ('A' is 65, '0' is 48), and
                    // KeysOperator then maps that to a usage id.
                    string keyStr = cmbbKeys.Text;
                    byte[] asciiBytes = Encoding.ASCII.GetBytes(keyStr);
                    int keyCode = 0;
                    KeysOperator.ASCallToUsageId((System.Windows.Forms.Keys)(int)asciiBytes[0], ref keyCode);
                    dictCurrentKeys.Add(keyCode, string.Format("{0}", KeysOperator.GetKeyString((byte)keyCode)));
                }
                else
                {
                    int index = cmbbKeys.SelectedIndex;
                    if (index >= 0)
                    {
                        STRUCT_KEY[] tab = null;
                        if (2 == source)
                            tab = Table_FunctionKeys;
                        else if (3 == source)
                            tab = Table_NumberKeys;
                        else if (4 == source)
                            tab = Table_ContrlKeys;
                        else if (5 == source)
                            tab = Table_AssistanceKeys;
                        else if (6 == source)
                            tab = Table_SymbolKeys;

                        if (tab != null)
                        {
                            // A required modifier is added before the key, so the display text
                            // leads with it, for example the shift name followed by " + " and the
                            // key's name.
                            STRUCT_KEY keyStr = tab[index];

                            if (keyStr.ctrlCode != 0)
                            {
                                dictCurrentKeys.Add(keyStr.ctrlCode, string.Format("{0}", KeysOperator.GetKeyString((byte)keyStr.ctrlCode)));
                            }
                            dictCurrentKeys.Add(keyStr.usageId, string.Format("{0}", KeysOperator.GetKeyString((byte)keyStr.usageId)));
                        }
                    }
                }
            }

            // The new parameter starts as a copy of the backup. The backup is then refreshed from
            // the device's current button, so after a save it holds exactly the setting this save
            // replaces, which Cancel writes back.
            var keyButtonParam = new KeyButtonParamBase(_currentDevice);
            keyButtonParam.Copy(buttonParamBackup);
            buttonParamBackup.Copy(_currentDevice.CurrentButton);

            // Five zeroed bytes: byte 0 is the modifier mask, bytes 1 and 2 are key codes, or for
            // turbo byte 1 is the key and bytes 2–3 the interval. Byte 4 is not written here.
            keyButtonParam.Data = new byte[5];

            bool isTurbo = chkbTurbo.IsChecked == true;

            int ctrlValue = 0;
            string keyString = "";

            int count1 = 0;

            List<int> listKey = new List<int>();
            // Joins the display names with " + " and folds the eight modifiers into a bitmask:
            // 0x01 left Ctrl, 0x02 left Shift, 0x04 left Alt, 0x08 left Win, 0x10 right Ctrl, 0x20
            // right Shift, 0x40 right Alt, 0x80 right Win. Any other key goes to listKey. For
            // example, left Ctrl plus left Shift plus A gives a mask of 0x03 and listKey holding
            // A's usage id.
            foreach (KeyValuePair<int, string> p in dictCurrentKeys)
            {
                if (count1 == 0)
                    keyString = string.Format("{0}", p.Value);
                else
                    keyString += " + " + p.Value;

                if (p.Key == Keys.VK_LEFT_CTRL)
                    ctrlValue |= 0x01;
                else if (p.Key == Keys.VK_SHIFT_L)
                    ctrlValue |= 0x02;
                else if (p.Key == Keys.VK_LMENU)
                    ctrlValue |= 0x04;
                else if (p.Key == Keys.VK_WIN_LEFT)
                    ctrlValue |= 0x08;
                else if (p.Key == Keys.VK_R_CTRL)
                    ctrlValue |= 0x10;
                else if (p.Key == Keys.VK_SHIFT_R)
                    ctrlValue |= 0x20;
                else if (p.Key == Keys.VK_R_ALT)
                    ctrlValue |= 0x40;
                else if (p.Key == Keys.VK_WIN_RIGHT)
                    ctrlValue |= 0x80;
                else
                    listKey.Add(p.Key);

                count1++;
            }

            keyButtonParam.Data[0] = (byte)ctrlValue;
            //将参数写入系统
            if (isTurbo)
            {
                // Turbo repeats a single key, so only the first non-modifier key is stored.
                if (listKey.Count > 0)
                    keyButtonParam.Data[1] = (byte)(listKey[0]);
                // Unparsable text becomes 0 and is then clamped up to 1, with the box rewritten to
                // match.
                double turboValue;
                if (!double.TryParse(tbTurbo.Text, out turboValue))
                    turboValue = 0;
                if (turboValue > 100)
                {
                    turboValue = 100;
                    tbTurbo.Text = maxTurbo.ToString();
                }
                else if (turboValue < 1)
                {
                    turboValue = 1;
                    tbTurbo.Text = "1";
                }

                sliderTurbo.Value = turboValue;
                turboPre = turboValue;

                // The interval is 1000 divided by the rate, truncated and stored big-endian. Rate
                // 30 gives 33, so Data[2] is 0x00 and Data[3] is 0x21; rate 1 gives 1000, so
                // Data[2] is 0x03 and Data[3] is 0xE8.
                int timeout = (int)(1000 / turboValue);
                keyButtonParam.Data[2] = (byte)((timeout >> 8) & 0xFF);
                keyButtonParam.Data[3] = (byte)(timeout & 0xFF);
            }
            else if (listKey.Count == 1)
            {
                // Capture allows at most two plain keys and a list choice gives one, so a key
                // chord fills one or two key bytes.
                keyButtonParam.Data[1] = (byte)listKey[0];
            }
            else if (listKey.Count == 2)
            {
                keyButtonParam.Data[1] = (byte)listKey[0];
                keyButtonParam.Data[2] = (byte)listKey[1];
            }
            // The display text becomes the button's name. Only if the device accepts the parameter
            // are listeners told (new, previous) and the buttons switched so that Cancel becomes
            // available.
            keyButtonParam.Name = keyString;
            keyButtonParam.IsCustom = true;
            keyButtonParam.FunctionId = isTurbo ? (byte)KeyButtonParamBase.KeyFunctionIndex.Turbo : (byte)KeyButtonParamBase.KeyFunctionIndex.Key;
            bool ret = _currentDevice.SetKeyButtonFunction(keyButtonParam);
            if (ret)
            {
                KeyButtonFunctionChanged.Invoke(keyButtonParam, buttonParamBackup);
                btnSave.IsEnabled = false;
                btnCancel.IsEnabled = true;
            }
        }

        /// <summary>
        /// Writes the backup back to the device after snapshotting what it replaces. On success
        /// listeners get (restored, replaced), Save is enabled so the undone chord can be
        /// reapplied, and the page is redrawn from the backup.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            var current = new KeyButtonParamBase(_currentDevice);
            current.Copy(_currentDevice.CurrentButton);
            bool ret = _currentDevice.SetKeyButtonFunction(buttonParamBackup);
            if (ret)
            {
                KeyButtonFunctionChanged.Invoke(buttonParamBackup, current);
                btnSave.IsEnabled = true;
                btnCancel.IsEnabled = false;
                SetTurboController(buttonParamBackup);
            }
        }

        /// <summary>
        /// A Windows key in the chord forbids turbo, unchecking the box as well as disabling it.
        /// Otherwise turbo is disabled for wheel buttons and gesture buttons and enabled for
        /// everything else.
        /// </summary>
        public void CheckTurboIsEnabled()
        {
            bool hasWinKey = false;
            foreach (KeyValuePair<int, string> p in dictCurrentKeys)
            {
                if (p.Key == Keys.VK_WIN_LEFT || p.Key == Keys.VK_WIN_RIGHT)
                {
                    hasWinKey = true;
                    break;
                }
            }

            if (hasWinKey)
            {
                chkbTurbo.IsChecked = false;
            }

            chkbTurbo.IsEnabled = hasWinKey ? false : isWheel ? false : !isGustureKey;
        }

        /// <summary>
        /// Refreshes the page from the device's current button. LanguageChanged runs before
        /// SetTurboController because SetSelectFunction searches Table_SymbolKeys, which
        /// LanguageChanged chooses for the active language. With no current button, only the
        /// capture text is cleared; Cancel is disabled in both cases, since no save has yet been
        /// made for this button.
        /// </summary>
        public override void ReLoad()
        {
            if (_currentDevice.CurrentButton != null)
            {
                LanguageChanged();

                // The backup is taken before any edit, so a save and a later Cancel can restore
                // the button's setting as it was on entry.
                buttonParamBackup = new KeyButtonParamBase(_currentDevice);
                buttonParamBackup.Copy(_currentDevice.CurrentButton);
                btnSave.IsEnabled = cmbbKeySource.SelectedIndex > 0;

                SetTurboController(buttonParamBackup);

                // For buttons in the MultiSwitch range on devices implementing IMutiAppShortCut,
                // the turbo panel is hidden and the grid rows and margin are tightened. Other
                // buttons get the full layout back, but only if the panel had been hidden.
                if (_currentDevice.CurrentButton.KeyId >= (int)ButtonIndex.MultiSwitch
                    && _currentDevice.CurrentButton.KeyId <= (int)ButtonIndex.MultiSwith8)
                {
                    if (_currentDevice is IMutiAppShortCut)
                    {
                        spTurbo.Visibility = Visibility.Collapsed;
                        gdTurbo.RowDefinitions[3].Height = new GridLength(0);
                        gdTurbo.RowDefinitions[4].Height = new GridLength(45);
                        gdKeyParam.RowDefinitions[0].Height = new GridLength(30);
                        gdButton.Margin = new Thickness(0, -10, 0, 0);
                    }
                }
                else if (spTurbo.Visibility != Visibility.Visible)
                {
                    spTurbo.Visibility = Visibility.Visible;
                    gdTurbo.RowDefinitions[3].Height = new GridLength(40);
                    gdTurbo.RowDefinitions[4].Height = new GridLength(150);

                    gdKeyParam.RowDefinitions[0].Height = new GridLength(105);
                    gdButton.Margin = new Thickness(0, -35, 0, 0);
                }

                //不支持稳连功能
                if (_currentDevice.DevType == DeviceType.Mouse)
                {
                    // On a mouse, the four scroll directions count as wheel buttons and the four
                    // gesture directions as gesture buttons.
                    isWheel = _currentDevice.CurrentButton.KeyId == (int)ButtonIndex.ScrollUp
                        || _currentDevice.CurrentButton.KeyId == (int)ButtonIndex.ScrollDown
                        || _currentDevice.CurrentButton.KeyId == (int)ButtonIndex.ScrollLeft
                        || _currentDevice.CurrentButton.KeyId == (int)ButtonIndex.ScrollRight;

                    isGustureKey = _currentDevice.CurrentButton.KeyId == (int)ButtonIndex.Gestures_Up
                        || _currentDevice.CurrentButton.KeyId == (int)ButtonIndex.Gestures_Down
                        || _currentDevice.CurrentButton.KeyId == (int)ButtonIndex.Gestures_Left
                        || _currentDevice.CurrentButton.KeyId == (int)ButtonIndex.Gestures_Right;
                }
                else
                {
                    // On other devices the headset's next and previous keys count as wheel
                    // buttons, and only isWheel is set for them; any other key clears both flags.
                    if (_currentDevice.CurrentButton.KeyId == PageHeadsetNC550Pro.KeyIndex.ButtonNext
                        || _currentDevice.CurrentButton.KeyId == PageHeadsetNC550Pro.KeyIndex.ButtonPrevious)
                    {
                        isWheel = true;
                    }
                    else
                    {
                        isWheel = isGustureKey = false;
                    }
                }

                // This must come after SetTurboController, which may have enabled the checkbox
                // moments before.
                if (isWheel || isGustureKey)
                {
                    chkbTurbo.IsEnabled = false;
                }
            }
            else
            {
                tbKeyInput.Text = "";
            }
            btnCancel.IsEnabled = false;
        }

        /// <summary>
        /// Decodes a stored parameter into dictCurrentKeys, the capture text, the category and key
        /// combos, and the turbo controls. dictKeys is cleared too, so any capture in progress is
        /// dropped. Key mode reads the mask in byte 0 and keys in bytes 1 and 2; turbo mode reads
        /// the mask, the key in byte 1 and the interval in bytes 2–3. Any other function id leaves
        /// the chord empty.
        /// </summary>
        private void SetTurboController(KeyButtonParamBase param)
        {
            dictKeys.Clear();
            dictCurrentKeys.Clear();
            if (param.FunctionId == (int)KeyButtonParamBase.KeyFunctionIndex.Key)
            {
                // Bits are tested from 0x01 up, so modifiers are added in mask order and key ends
                // up as the one from the highest set bit.
                byte keyTemp = param.Data[0];
                if (keyTemp != 0)
                {
                    int key = 0;
                    if ((keyTemp & 0x01) == 0x01)
                    {
                        key = Keys.VK_LEFT_CTRL;
                        string str = string.Format("{0}", KeysOperator.GetKeyString((byte)key));
                        dictCurrentKeys.Add(key, str);
                    }
                    if ((keyTemp & 0x02) == 0x02)
                    {
                        key = Keys.VK_SHIFT_L;
                        string str = string.Format("{0}", KeysOperator.GetKeyString((byte)key));
                        dictCurrentKeys.Add(key, str);
                    }
                    if ((keyTemp & 0x04) == 0x04)
                    {
                        key = Keys.VK_LMENU;
                        string str = string.Format("{0}", KeysOperator.GetKeyString((byte)key));
                        dictCurrentKeys.Add(key, str);
                    }
                    if ((keyTemp & 0x08) == 0x08)
                    {
                        key = Keys.VK_WIN_LEFT;
                        string str = string.Format("{0}", KeysOperator.GetKeyString((byte)key));
                        dictCurrentKeys.Add(key, str);
                    }
                    if ((keyTemp & 0x10) == 0x10)
                    {
                        key = Keys.VK_R_CTRL;
                        string str = string.Format("{0}", KeysOperator.GetKeyString((byte)key));
                        dictCurrentKeys.Add(key, str);
                    }
                    if ((keyTemp & 0x20) == 0x20)
                    {
                        key = Keys.VK_SHIFT_R;
                        string str = string.Format("{0}", KeysOperator.GetKeyString((byte)key));
                        dictCurrentKeys.Add(key, str);
                    }
                    if ((keyTemp & 0x40) == 0x40)
                    {
                        key = Keys.VK_R_ALT;
                        string str = string.Format("{0}", KeysOperator.GetKeyString((byte)key));
                        dictCurrentKeys.Add(key, str);
                    }
                    if ((keyTemp & 0x80) == 0x80)
                    {
                        key = Keys.VK_WIN_RIGHT;
                        string str = string.Format("{0}", KeysOperator.GetKeyString((byte)key));
                        dictCurrentKeys.Add(key, str);
                    }

                    // Selects the combo entry for the last modifier found; with a mask of 0x03
                    // that is left Shift. If byte 1 holds a key, the call below then replaces that
                    // selection with the main key.
                    SetSelectFunction((byte)key, keyTemp);
                }

                if (param.Data[1] != 0)
                {
                    dictCurrentKeys.Add(param.Data[1], string.Format("{0}", KeysOperator.GetKeyString(param.Data[1])));
                    SetSelectFunction(param.Data[1], keyTemp);
                }
                // The second key is shown in the text but takes no part in the combo selection.
                if (param.Data[2] != 0)
                {
                    dictCurrentKeys.Add(param.Data[2], string.Format("{0}", KeysOperator.GetKeyString(param.Data[2])));
                }
            }
            else if (param.FunctionId == (int)KeyButtonParamBase.KeyFunctionIndex.Turbo)
            {
                // Same mask decoding as key mode; only one key byte is read, since turbo repeats a
                // single key.
                if (param.Data[0] != 0)
                {
                    int key = 0;
                    byte keyTemp = param.Data[0];
                    if ((keyTemp & 0x01) == 0x01)
                    {
                        key = Keys.VK_LEFT_CTRL;
                        string str = string.Format("{0}", KeysOperator.GetKeyString((byte)key));
                        dictCurrentKeys.Add(key, str);
                    }
                    if ((keyTemp & 0x02) == 0x02)
                    {
                        key = Keys.VK_SHIFT_L;
                        string str = string.Format("{0}", KeysOperator.GetKeyString((byte)key));
                        dictCurrentKeys.Add(key, str);
                    }
                    if ((keyTemp & 0x04) == 0x04)
                    {
                        key = Keys.VK_LMENU;
                        string str = string.Format("{0}", KeysOperator.GetKeyString((byte)key));
                        dictCurrentKeys.Add(key, str);
                    }
                    if ((keyTemp & 0x08) == 0x08)
                    {
                        key = Keys.VK_WIN_LEFT;
                        string str = string.Format("{0}", KeysOperator.GetKeyString((byte)key));
                        dictCurrentKeys.Add(key, str);
                    }
                    if ((keyTemp & 0x10) == 0x10)
                    {
                        key = Keys.VK_R_CTRL;
                        string str = string.Format("{0}", KeysOperator.GetKeyString((byte)key));
                        dictCurrentKeys.Add(key, str);
                    }
                    if ((keyTemp & 0x20) == 0x20)
                    {
                        key = Keys.VK_SHIFT_R;
                        string str = string.Format("{0}", KeysOperator.GetKeyString((byte)key));
                        dictCurrentKeys.Add(key, str);
                    }
                    if ((keyTemp & 0x40) == 0x40)
                    {
                        key = Keys.VK_R_ALT;
                        string str = string.Format("{0}", KeysOperator.GetKeyString((byte)key));
                        dictCurrentKeys.Add(key, str);
                    }
                    if ((keyTemp & 0x80) == 0x80)
                    {
                        key = Keys.VK_WIN_RIGHT;
                        string str = string.Format("{0}", KeysOperator.GetKeyString((byte)key));
                        dictCurrentKeys.Add(key, str);
                    }
                    SetSelectFunction((byte)key, keyTemp);
                }
                if (param.Data[1] != 0)
                {
                    dictCurrentKeys.Add(param.Data[1], string.Format("{0}", KeysOperator.GetKeyString(param.Data[1])));
                    SetSelectFunction(param.Data[1], param.Data[0]);
                }
            }

            // Rebuilds the display text the same way btnSave_Click builds the name, with parts
            // joined by " + ".
            string keysText = "";
            int count1 = 0;
            foreach (KeyValuePair<int, string> p in dictCurrentKeys)
            {
                if (count1 == 0)
                    keysText = p.Value;
                else
                    keysText += " + " + p.Value;

                count1++;
            }
            tbKeyInput.Text = keysText;
            // Turbo is offered when a chord was decoded or a list category is chosen; ReLoad may
            // disable it again afterwards for wheel and gesture buttons.
            chkbTurbo.IsEnabled = count1 > 0 || cmbbKeySource.SelectedIndex > 0;
            if (param.FunctionId == (int)KeyButtonParamBase.KeyFunctionIndex.Turbo)
            {
                chkbTurbo.IsChecked = true;
                // The rate is recovered from the big-endian interval: 33 gives 1000/33 = 30.3,
                // rounded to 30. Save is disabled because nothing has been edited yet.
                turboPre = Math.Round(1000.0 / ((param.Data[2] << 8) | param.Data[3]));
                tbTurbo.Text = string.Format("{0}", turboPre);
                sliderTurbo.Value = turboPre;
                btnSave.IsEnabled = false;
            }
            else
            {
                chkbTurbo.IsChecked = false;
                // Non-turbo buttons show a default rate of 20 for when turbo is switched on.
                tbTurbo.Text = string.Format("{0:D0}", 20);
                sliderTurbo.Value = 20;
            }
        }

        /// <summary>
        /// Finds which category and list index represent key under the modifier mask temp, then
        /// selects them in the combos; if none fits, capture mode is shown instead. The category
        /// list is rebuilt in the same order as LanguageChanged uses.
        /// </summary>
        private void SetSelectFunction(byte key, byte temp)
        {
            List<string> sourItems = new List<string>();
            sourItems.Add(LangLibrary.Language.GetText(LangLibrary.LangKey.Input));
            sourItems.Add(LangLibrary.Language.GetText(LangLibrary.LangKey.Letter));
            sourItems.Add(LangLibrary.Language.GetText(LangLibrary.LangKey.FunctionKey));
            sourItems.Add(LangLibrary.Language.GetText(LangLibrary.LangKey.NumberKey));
            sourItems.Add(LangLibrary.Language.GetText(LangLibrary.LangKey.ControlKey));
            sourItems.Add(LangLibrary.Language.GetText(LangLibrary.LangKey.AssistanceKey));
            sourItems.Add(LangLibrary.Language.GetText(LangLibrary.LangKey.SymbolKey));
            cmbbKeySource.ItemsSource = sourItems;

            bool result = false;
            int index = 0;
            int type = 0;

            //key1
            if (temp == 0x00)
            {
                // Letters and digits are only chosen from the letter list when no modifier is set,
                // with indexes that match the list built in CmbbKeySource_SelectionChanged: A is
                // 0, Z is 25, 0 is 26, and 1 to 9 are 27 to 35.
                if (key >= Keys.VK_KEY_AA && key <= Keys.VK_KEY_ZZ)
                {
                    result = true;
                    type = 1;
                    index = key - Keys.VK_KEY_AA;
                }
                else if (key >= Keys.VK_KEY_ONE && key <= Keys.VK_KEY_NINE)
                {
                    result = true;
                    type = 1;
                    index = 27 + key - Keys.VK_KEY_ONE;
                }
                else if (key == Keys.VK_KEY_ZERO)
                {
                    result = true;
                    type = 1;
                    index = 26;
                }
            }
            // Function, number and control keys are found regardless of the mask. index counts the
            // entries passed, and each later search resets it to 0 before starting.
            if (!result)
            {
                foreach (STRUCT_KEY s1 in Table_FunctionKeys)
                {
                    if (s1.usageId == key)
                    {
                        result = true;
                        type = 2;
                        break;
                    }
                    index += 1;
                }
            }

            if (!result)
            {
                index = 0;
                foreach (STRUCT_KEY s1 in Table_NumberKeys)
                {
                    if (s1.usageId == key)
                    {
                        result = true;
                        type = 3;
                        break;
                    }
                    index += 1;
                }
            }

            if (!result)
            {
                index = 0;
                foreach (STRUCT_KEY s1 in Table_ContrlKeys)
                {
                    if (s1.usageId == key)
                    {
                        result = true;
                        type = 4;
                        break;
                    }
                    index += 1;
                }
            }

            // Symbols depend on the mask. With none, the first entry with that usage id wins,
            // which is the unshifted character. With exactly one shift bit (0x02 or 0x20) only the
            // shifted entry matches, so the "1" key with mask 0x02 selects "!" at index 2. Any
            // other mask skips symbols.
            if (!result)
            {
                index = 0;
                if (temp == 0x00)
                {
                    foreach (STRUCT_KEY s1 in Table_SymbolKeys)
                    {
                        if (s1.usageId == key)
                        {
                            result = true;
                            type = 6;
                            break;
                        }
                        index += 1;
                    }
                }
                else if (temp == 0x02 || temp == 0x20)
                {
                    foreach (STRUCT_KEY s1 in Table_SymbolKeys)
                    {
                        if (s1.usageId == key && s1.ctrlCode == Keys.VK_SHIFT_L)
                        {
                            result = true;
                            type = 6;
                            break;
                        }
                        index += 1;
                    }
                }
            }

            // Modifiers and lock keys are searched last, so with the shift mask 0x02 the first
            // call from SetTurboController lands on "Left Shift" here, unless an earlier table
            // already matched that code.
            if (!result)
            {
                index = 0;
                foreach (STRUCT_KEY s1 in Table_AssistanceKeys)
                {
                    if (s1.usageId == key)
                    {
                        result = true;
                        type = 5;
                        break;
                    }
                    index += 1;
                }
            }

            // No list holds the key, so capture mode is selected and the chord stays visible only
            // as text.
            if (!result)
            {
                type = 0;
                cmbbKeySource.SelectedIndex = type;
                cmbbKeys.Visibility = Visibility.Hidden;
                tbKeyInput.Visibility = Visibility.Visible;
                return;
            }

            cmbbKeySource.SelectedIndex = type;
            cmbbKeys.Visibility = Visibility.Visible;
            tbKeyInput.Visibility = Visibility.Hidden;
            cmbbKeys.SelectedIndex = index;
        }

        /// <summary>
        /// Callback on MainWindow.KbdDataArrived while the page is loaded; it always returns
        /// IntPtr.Zero.
        /// </summary>
        public IntPtr KeyboardDataArrived(int vk/*hook vk value */, int usageId/*usage id */, ushort flags/* key down|key up */)
        {
            ParseKeyboardData(vk, usageId, flags);
            return IntPtr.Zero;
        }

        /// <summary>
        /// Live capture, active only in capture mode while the capture box has focus; vk values of
        /// 0 and 0xFF are ignored. Bit 0 of flags clear is a key-down and set is a key-up. A
        /// key-down adds the key to the held set and rebuilds dictCurrentKeys and the text from it;
        /// a key-up only removes it. The chord therefore stays shown and saveable after all keys
        /// are released: holding Ctrl, pressing C and letting go leaves "Ctrl + C" style text.
        /// </summary>
        private void ParseKeyboardData(int correctedVKey, int usageId, ushort flags)
        {
            if (correctedVKey == 0xFF || correctedVKey == 0/*Non-valid*/)
            {
                return;
            }
            int source = cmbbKeySource.SelectedIndex;
            if (source == 0 && tbKeyInput.IsFocused)
            {
                if ((flags & 0x01) != 0x01)
                {
                    string str = string.Format("{0}", KeysOperator.GetKeyString((byte)usageId));
                    string keysText = "";

                    // Repeats of the key just pressed, and keys already held, change nothing.
                    if (preUsageId == usageId) return;
                    foreach (KeyValuePair<int, string> p in dictKeys)
                    {
                        if (p.Key == usageId)
                        {
                            return;
                        }
                    }

                    preUsageId = usageId;

                    int count = 0;
                    // Counts held non-modifier keys and sets keyExsit on finding a second one.
                    // Holding A and B, a third key such as C is refused, while a modifier pressed
                    // then is still added.
                    foreach (KeyValuePair<int, string> p in dictKeys)
                    {
                        if (p.Key != Keys.VK_LEFT_CTRL
                            && p.Key != Keys.VK_SHIFT_L
                            && p.Key != Keys.VK_LMENU
                            && p.Key != Keys.VK_WIN_LEFT
                            && p.Key != Keys.VK_R_CTRL
                            && p.Key != Keys.VK_SHIFT_R
                            && p.Key != Keys.VK_R_ALT
                            && p.Key != Keys.VK_WIN_RIGHT)
                        {
                            if (count >= 1)
                            {
                                keyExsit = true;
                            }
                            count++;
                        }
                    }

                    if (!keyExsit)
                    {
                        dictKeys.Add(usageId, str);
                    }
                    else
                    {
                        if (usageId == Keys.VK_LEFT_CTRL || usageId == Keys.VK_SHIFT_L || usageId == Keys.VK_LMENU || usageId == Keys.VK_WIN_LEFT ||
                            usageId == Keys.VK_R_CTRL || usageId == Keys.VK_SHIFT_R || usageId == Keys.VK_R_ALT || usageId == Keys.VK_WIN_RIGHT)
                        {
                            dictKeys.Add(usageId, str);
                        }
                    }

                    int count1 = 0;
                    // dictCurrentKeys becomes a fresh copy of the held keys, so it always matches
                    // the text shown.
                    dictCurrentKeys.Clear();

                    foreach (KeyValuePair<int, string> p in dictKeys)
                    {
                        if (count1 == 0)
                            keysText = p.Value;
                        else
                            keysText += " + " + p.Value;
                        dictCurrentKeys.Add(p.Key, p.Value);
                        count1++;
                    }

                    tbKeyInput.Text = keysText;
                    btnSave.IsEnabled = true;
                    CheckTurboIsEnabled();
                }
                else if ((flags & 0x01) != 0)
                {
                    // Releasing any held key, modifier or not, lets a plain key be added again;
                    // resetting preUsageId accepts the next press even of the same key.
                    foreach (KeyValuePair<int, string> p in dictKeys)
                    {
                        if (p.Key == usageId)
                        {
                            keyExsit = false;
                        }
                    }
                    dictKeys.Remove(usageId);
                    preUsageId = 255;
                }
            }
        }

        /// <summary>
        /// Filters typing in the turbo box and commits it on Enter. turboPre is recomputed from
        /// bytes 2 and 3 of the current button's data. On Enter, text of one to three digits is
        /// clamped to 1..maxTurbo, and anything else becomes 1. Other input is accepted only as a
        /// single digit whose result, with any selected text replaced, has at most three digits:
        /// typing "3" after "12" gives "123", and a further "4" is refused.
        /// </summary>
        private void tbTurbo_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var initDpi = _currentDevice.CurrentButton;
            turboPre = Math.Round(1000.0 / ((initDpi.Data[2] << 8) | initDpi.Data[3]));

            var keyStr = e.Text;
            var inputBox = sender as TextBox;
            var inputStr = inputBox.Text;
            if (keyStr == "\r")
            {
                if (inputStr != "" && Regex.IsMatch(inputStr, @"^[0-9]{1,3}$"))
                {
                    double turbo = double.Parse(inputStr);

                    turbo = Math.Round(turbo);
                    if (turbo < 1)
                    {
                        tbTurbo.Text = "1";
                        turbo = 1;
                    }
                    if (turbo > maxTurbo)
                    {
                        tbTurbo.Text = maxTurbo.ToString();
                        turbo = maxTurbo;
                    }

                    sliderTurbo.Value = turbo;
                    btnSave.IsEnabled = turbo != this.turboPre;
                }
                else
                {
                    tbTurbo.Text = "1";
                    sliderTurbo.Value = 1;
                    btnSave.IsEnabled = 1 != turboPre;
                }
                sliderTurbo.Focus();
            }
            else
            {
                var isMatch = Regex.IsMatch(keyStr, @"^[0-9]$");
                if (isMatch)
                {
                    var newStr = inputStr.Remove(inputBox.SelectionStart, inputBox.SelectionLength)
                                .Insert(inputBox.SelectionStart, keyStr);

                    isMatch = Regex.IsMatch(newStr, @"^[0-9]{0,3}$");
                }
                e.Handled = !isMatch;
            }
        }

        /// <summary>
        /// Copies the rounded slider value into the text box. The Save comparison uses the
        /// unrounded slider value against turboPre, which is recomputed from the current button's
        /// data bytes 2 and 3.
        /// </summary>
        private void sliderTurbo_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            tbTurbo.Text = Math.Round(sliderTurbo.Value).ToString();

            var initDpi = _currentDevice.CurrentButton;
            turboPre = Math.Round(1000.0 / ((initDpi.Data[2] << 8) | initDpi.Data[3]));

            var currentValue = sliderTurbo.Value;
            btnSave.IsEnabled = currentValue != turboPre;
        }

        /// <summary>
        /// Checked moves the button grid to row 1 and shows the turbo settings; unchecked moves it
        /// back to row 0 and hides them. Save is enabled when a chord exists and the button's
        /// function differs from the mode just chosen, or whenever a list category is selected. The
        /// tip button is shown only while turbo is checked.
        /// </summary>
        private void chkbTurbo_CheckChanged(object sender, RoutedEventArgs e)
        {
            var checkbox = sender as CheckBox;
            if (checkbox.IsChecked == true)
            {
                Grid.SetRow(gdButton, 1);
                Grid.SetRowSpan(gdButton, 1);
                gdTurboParam.Visibility = Visibility.Visible;
                btnSave.IsEnabled = (dictCurrentKeys.Count != 0 && _currentDevice.CurrentButton.FunctionId != (int)KeyButtonParamBase.KeyFunctionIndex.Turbo) || cmbbKeySource.SelectedIndex > 0;
            }
            else
            {
                Grid.SetRow(gdButton, 0);
                Grid.SetRowSpan(gdButton, 1);
                gdTurboParam.Visibility = Visibility.Hidden;
                btnSave.IsEnabled = (dictCurrentKeys.Count != 0 && _currentDevice.CurrentButton.FunctionId != (int)KeyButtonParamBase.KeyFunctionIndex.Key) || cmbbKeySource.SelectedIndex > 0;
            }

            btnTip.Visibility = checkbox.IsChecked == true ? Visibility.Visible : Visibility.Hidden;
        }
    }
}
