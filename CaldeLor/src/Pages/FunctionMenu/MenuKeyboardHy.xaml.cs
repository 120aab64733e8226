/*
 * Lets the user assign a key or key combination to the device's current button. The key can come
 * from presses caught while the read-only text box has focus, or from a pick in one of six
 * category lists built from the STRUCT_KEY tables. Captured presses arrive through
 * MainWindow.KbdDataArrived and collect in dictKeys, which is then mirrored into dictCurrentKeys;
 * btnSave_Click reads that dictionary and SetTurboController fills it from a stored button. Saving
 * packs the combination into a five-byte Data array: a modifier bitmask in byte 0 and up to two
 * usage ids in bytes 1 and 2. The button as it was before saving is kept in buttonParamBackup so
 * Cancel can send it back, and all event handlers are attached on Loaded and removed on Unloaded.
 */
using BelteTor;
using LangLibrary;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UiLibrary;

namespace CaldeLor.Pages.FunctionMenu
{

    public partial class MenuKeyboardHy : MenuBase
    {
        /// <summary>
        /// One pickable key: the usage id sent to the device, the text shown in cmbbKeys, and an
        /// optional extra code. btnSave_Click adds the extra code to the combination ahead of
        /// usageId when it is not zero. In every table here, a non-zero ctrlCode is 225.
        /// </summary>
        private struct STRUCT_KEY
        {
            public string str;
            public int usageId;
            public int ctrlCode;
            /// <summary>
            /// The ctrl code defaults to 0, so an entry built with two arguments stands for its
            /// usage id alone.
            /// </summary>
            public STRUCT_KEY(int _code, string _str, int _ctrl = 0)
            {
                usageId = _code;
                str = _str;
                ctrlCode = _ctrl;
            }
        };

        private const int maxTurbo = 100;
        /// <summary>
        /// Both flags are set by ReLoad from the current button's key id, and are only ever set for
        /// mouse devices.
        /// </summary>
        private bool isWheel = false;
        private bool isGustureKey = false;

        /// <summary>
        /// Set once two non-modifier keys are already held during capture. While it is set, further
        /// non-modifier presses are refused but modifiers are still accepted. It is cleared when
        /// any held key is released.
        /// </summary>
        private bool keyExsit = false;
        /// <summary>
        /// Usage id of the last accepted key-down during capture, with 255 meaning none. Every
        /// key-up in capture mode puts it back to 255, so a key can be accepted again after it is
        /// released.
        /// </summary>
        private int preUsageId = 255;


        /// <summary>
        /// In every table, the order of entries is also the order of the cmbbKeys items built from
        /// it, because btnSave_Click finds the chosen entry by cmbbKeys.SelectedIndex.
        /// </summary>
        private STRUCT_KEY[] Table_FunctionKeys = new STRUCT_KEY[12] {
            new STRUCT_KEY(KeyValues.F1,"F1"),              new STRUCT_KEY(KeyValues.F2,"F2"),
            new STRUCT_KEY(KeyValues.F3,"F3"),              new STRUCT_KEY(KeyValues.F4,"F4"),
            new STRUCT_KEY(KeyValues.F5,"F5"),              new STRUCT_KEY(KeyValues.F6,"F6"),
            new STRUCT_KEY(KeyValues.F7,"F7"),              new STRUCT_KEY(KeyValues.F8,"F8"),
            new STRUCT_KEY(KeyValues.F9,"F9"),              new STRUCT_KEY(KeyValues.F10,"F10"),
            new STRUCT_KEY(KeyValues.F11,"F11"),            new STRUCT_KEY(KeyValues.F12,"F12")};

        /// <summary>
        /// Num Lock is listed here and again in the modifier table, and both entries use the same
        /// usage id.
        /// </summary>
        private STRUCT_KEY[] Table_NumberKeys = new STRUCT_KEY[17] {
            new STRUCT_KEY(KeyValues.KEY_NUM_LOCK,"Num Lock"),   new STRUCT_KEY(KeyValues.KEY_NUM_0,"Num 0"),
            new STRUCT_KEY(KeyValues.KEY_NUM_1,"Num 1"),         new STRUCT_KEY(KeyValues.KEY_NUM_2,"Num 2"),
            new STRUCT_KEY(KeyValues.KEY_NUM_3,"Num 3"),         new STRUCT_KEY(KeyValues.KEY_NUM_4,"Num 4"),
            new STRUCT_KEY(KeyValues.KEY_NUM_5,"Num 5"),         new STRUCT_KEY(KeyValues.KEY_NUM_6,"Num 6"),
            new STRUCT_KEY(KeyValues.KEY_NUM_7,"Num 7"),         new STRUCT_KEY(KeyValues.KEY_NUM_8,"Num 8"),
            new STRUCT_KEY(KeyValues.KEY_NUM_9,"Num 9"),         new STRUCT_KEY(KeyValues.KEY_NUM_DIVIDE,"Num /"),
            new STRUCT_KEY(KeyValues.KEY_NUM_MULTIPLY,"Num *"),  new STRUCT_KEY(KeyValues.KEY_NUM_MINUS,"Num -"),
            new STRUCT_KEY(KeyValues.KEY_NUM_PLUS,"Num +"),      new STRUCT_KEY(KeyValues.KEY_NUM_DECIMAL,"Num ."),
            new STRUCT_KEY(KeyValues.KEY_NUM_ENTER,"Num Enter")};

        /// <summary>
        /// Navigation and editing keys, each taken as a single key with no ctrl code.
        /// </summary>
        private STRUCT_KEY[] Table_ContrlKeys = new STRUCT_KEY[17] {
            new STRUCT_KEY(KeyValues.KEY_UPARROW,"Up"),          new STRUCT_KEY(KeyValues.KEY_DOWNARROW,"Down"),     new STRUCT_KEY(KeyValues.KEY_LEFTARROW,"Left"),   new STRUCT_KEY(KeyValues.KEY_RIGHTARROW,"Right"),
            new STRUCT_KEY(KeyValues.KEY_PAGEUP,"Page Up"),      new STRUCT_KEY(KeyValues.KEY_PAGEDOWN,"Page Down"), new STRUCT_KEY(KeyValues.KEY_BACKSPACE,"Backspace"),
            new STRUCT_KEY(KeyValues.KEY_TAB,"Tab"),             new STRUCT_KEY(KeyValues.KEY_SPACE,"Space"),        new STRUCT_KEY(KeyValues.KEY_ENTERRETURN,"Enter"),new STRUCT_KEY(KeyValues.KEY_ESCAPE,"Esc"),
            new STRUCT_KEY(KeyValues.KEY_INSERT,"Insert"),       new STRUCT_KEY(KeyValues.KEY_HOME,"Home"),          new STRUCT_KEY(KeyValues.KEY_DELETE,"Delete"),    new STRUCT_KEY(KeyValues.KEY_END,"End"),
            new STRUCT_KEY(KeyValues.KEY_PRINT_SCREEN,"PrintScreen"),new STRUCT_KEY(KeyValues.KEY_PAUSE,"Pause") };

        /// <summary>
        /// Modifier keys offered for picking. Only the left Windows key is listed, but the right
        /// one is still recognised when captured or when decoded by SetTurboController.
        /// </summary>
        private STRUCT_KEY[] Table_AssistanceKeys = new STRUCT_KEY[10] {
            new STRUCT_KEY(KeyValues.KEY_LEFT_CONTROL,"Left Ctrl"),  new STRUCT_KEY(KeyValues.KEY_RIGHT_CONTROL, "Right Ctrl"),
            new STRUCT_KEY(KeyValues.KEY_LEFT_SHIFT,"Left Shift"),   new STRUCT_KEY(KeyValues.KEY_RIGHT_SHIFT, "Right Shift"),
            new STRUCT_KEY(KeyValues.KEY_LEFT_ALT,"Left Alt"),       new STRUCT_KEY(KeyValues.KEY_RIGHT_ALT,"Right Alt"),
            new STRUCT_KEY(KeyValues.KEY_LEFT_GUI,"Windows"),        new STRUCT_KEY(KeyValues.KEY_CAPS_LOCK,"Caps Lock"),
            new STRUCT_KEY(KeyValues.KEY_NUM_LOCK,"Num Lock"),       new STRUCT_KEY(KeyValues.KEY_SCROLL_LOCK,"Scroll Lock") };
        /// <summary>
        /// Default symbol list; LanguageChanged replaces it each time it runs, which includes every
        /// load. Entries with ctrl code 225 reuse the usage id of a plain entry or of a digit key.
        /// For example, "`" and "~" both carry KEY_TACHES, and "!" carries KEY_ONE.
        /// </summary>
        private STRUCT_KEY[] Table_SymbolKeys = new STRUCT_KEY[32] {
            new STRUCT_KEY(KeyValues.KEY_TACHES,"`"),            new STRUCT_KEY(KeyValues.KEY_TACHES,"~",225),       new STRUCT_KEY(KeyValues.KEY_ONE,"!",225),          new STRUCT_KEY(KeyValues.KEY_TWO,"@",225),
            new STRUCT_KEY(KeyValues.KEY_THREE,"#",225),         new STRUCT_KEY(KeyValues.KEY_FOUR,"$",225),         new STRUCT_KEY(KeyValues.KEY_FIVE,"%",225),         new STRUCT_KEY(KeyValues.KEY_SIX,"^",225),
            new STRUCT_KEY(KeyValues.KEY_SEVEN,"&",225),         new STRUCT_KEY(KeyValues.KEY_EIGHT,"*",225),        new STRUCT_KEY(KeyValues.KEY_NINE,"(",225),         new STRUCT_KEY(KeyValues.KEY_ZERO,")",225),
            new STRUCT_KEY(KeyValues.KEY_MOINS,"-"),             new STRUCT_KEY(KeyValues.KEY_MOINS,"_",225),        new STRUCT_KEY(KeyValues.KEY_EGAL,"="),             new STRUCT_KEY(KeyValues.KEY_EGAL,"+",225),
            new STRUCT_KEY(KeyValues.KEY_CROCHET_LEFT,"["),      new STRUCT_KEY(KeyValues.KEY_CROCHET_RIGHT,"]"),    new STRUCT_KEY(KeyValues.KEY_CROCHET_LEFT,"{",225), new STRUCT_KEY(KeyValues.KEY_CROCHET_RIGHT,"}",225),
            new STRUCT_KEY(KeyValues.KEY_BACKSLASH,"\\"),        new STRUCT_KEY(KeyValues.KEY_BACKSLASH,"|",225),    new STRUCT_KEY(KeyValues.KEY_POINTVIRGULE,";"),     new STRUCT_KEY(KeyValues.KEY_POINTVIRGULE,":",225),
            new STRUCT_KEY(KeyValues.KEY_QUOTE,"'"),             new STRUCT_KEY(KeyValues.KEY_QUOTE,"\"",225),       new STRUCT_KEY(KeyValues.KEY_VIRGULE,","),          new STRUCT_KEY(KeyValues.KEY_POINT,"."),
            new STRUCT_KEY(KeyValues.KEY_VIRGULE,"<",225),       new STRUCT_KEY(KeyValues.KEY_POINT,">",225),        new STRUCT_KEY(KeyValues.KEY_SLASH,"/"),            new STRUCT_KEY(KeyValues.KEY_SLASH,"?",225) };

        /// <summary>
        /// Keys held right now during capture, keyed by usage id with the display text as value.
        /// Key-up events remove their entries.
        /// </summary>
        public Dictionary<int, string> dictKeys = new Dictionary<int, string>();
        /// <summary>
        /// The combination shown in tbKeyInput and written by btnSave_Click. During capture it is
        /// rebuilt from dictKeys on each accepted press but not on release, so the last full
        /// combination stays after the keys are let go.
        /// </summary>
        public Dictionary<int, string> dictCurrentKeys = new Dictionary<int, string> ();

        /// <summary>
        /// The window and device go to InitParam before InitPage runs. Event subscriptions are made
        /// in MenuKeyboard_Loaded rather than here, so each load and unload pair them up.
        /// </summary>
        public MenuKeyboardHy(MainWindow mainWindow, DeviceBase device)
        {
            this.InitializeComponent();

            InitParam(mainWindow, device);
            InitPage();

            this.Loaded += MenuKeyboard_Loaded;
            this.Unloaded += MenuKeyboard_Unloaded;
        }

        private void MenuKeyboard_Loaded(object sender, RoutedEventArgs e)
        {
            // LanguageChanged runs before the combo box handlers are attached, so filling
            // cmbbKeySource here does not fire CmbbKeySource_SelectionChanged on any load.
            LanguageChanged();
            ThemeChanged();

            this.PreviewKeyDown += MenuKeyboard_PreviewKeyDown;

            // While capturing, key presses are read from this event rather than from WPF key
            // events; they go to ParseKeyboardData.
            MainWindow.KbdDataArrived += this.KeyboardDataArrived;

            // GotFocus is attached before tbKeyInput.Focus() is called, so hot-key blocking starts
            // as soon as the page is shown.
            tbKeyInput.GotFocus += this.TbKeyInput_GotFocus;
            tbKeyInput.LostFocus += this.TbKeyInput_LostFocus;
            tbKeyInput.Focus();    //  开始时，就获得焦点，以便键盘接收按键
            tbKeyInput.SelectAll();

            // The list handlers are attached only after LanguageChanged has filled the category
            // box.
            cmbbKeySource.SelectionChanged += this.CmbbKeySource_SelectionChanged;
            cmbbKeys.SelectionChanged += this.CmbbKeys_SelectionChanged;

            Global.LanguageChanged += this.LanguageChanged;
            Global.ThemeChanged += this.ThemeChanged;
        }

        private void MenuKeyboard_Unloaded(object sender, RoutedEventArgs e)
        {
            // Every subscription made in MenuKeyboard_Loaded is removed here, so reloading the
            // page does not stack duplicate handlers.
            this.PreviewKeyDown -= MenuKeyboard_PreviewKeyDown;

            MainWindow.KbdDataArrived -= this.KeyboardDataArrived;

            tbKeyInput.GotFocus -= this.TbKeyInput_GotFocus;
            tbKeyInput.LostFocus -= this.TbKeyInput_LostFocus;
            // Blocking is turned off here as well, so it does not outlast the page if the box
            // still had focus when the page was unloaded.
            DataSource.BlockHotKeys(MainWindow.Handle, false);

            cmbbKeySource.SelectionChanged -= this.CmbbKeySource_SelectionChanged;
            cmbbKeys.SelectionChanged -= this.CmbbKeys_SelectionChanged;

            Global.LanguageChanged -= this.LanguageChanged;
            Global.ThemeChanged -= this.ThemeChanged;
        }

        private void LanguageChanged()
        {
            // The current category is kept so that rebuilding the list does not move it. A value
            // of -1 means no item was selected yet and falls back to capture, index 0.
            int index = cmbbKeySource.SelectedIndex;
            if (index < 0)
                index = 0;

            // The order of these names is the index that CmbbKeySource_SelectionChanged and
            // btnSave_Click switch on: 0 capture, 1 letters and digits, 2 function, 3 numpad, 4
            // control, 5 modifiers, 6 symbols.
            List<string> source = new List<string>();
            source.Add(LangLibrary.Language.GetText(LangKey.KeyHyCustom));
            source.Add(LangLibrary.Language.GetText(LangKey.KeyHyLetter));
            source.Add(LangLibrary.Language.GetText(LangKey.Function));
            source.Add(LangLibrary.Language.GetText(LangKey.KeyHyNumber));
            source.Add(LangLibrary.Language.GetText(LangKey.KeyHyControl));
            source.Add(LangLibrary.Language.GetText(LangKey.KeyHyAssistant));
            source.Add(LangLibrary.Language.GetText(LangKey.SymbolKey));

            // Replacing ItemsSource clears the selection, so the saved index is set back right
            // after.
            cmbbKeySource.ItemsSource = source;
            cmbbKeySource.SelectedIndex = index;

            // Spanish and Portuguese get a 33-entry symbol table and the matching KeysOperator
            // shift list. Every other language gets the 32-entry default again, so switching back
            // undoes the change.
            if (LangLibrary.Language.LangId == LanguageIndex.Spanish || LangLibrary.Language.LangId == LanguageIndex.Portuguese)
            {
                KeysOperator.usage_id_str_list_shift = KeysOperator.usage_id_str_list_shift_SP;
                Table_SymbolKeys = new STRUCT_KEY[33] {
                    new STRUCT_KEY(KeyValues.KEY_TACHES,"º"),            new STRUCT_KEY(KeyValues.KEY_TACHES,"ª",225),               new STRUCT_KEY(KeyValues.KEY_ONE,"!",225),          new STRUCT_KEY(KeyValues.KEY_TWO,"\"",225),
                    new STRUCT_KEY(KeyValues.KEY_THREE,"·",225),         new STRUCT_KEY(KeyValues.KEY_FOUR,"$",225),             new STRUCT_KEY(KeyValues.KEY_FIVE,"%",225),         new STRUCT_KEY(KeyValues.KEY_SIX,"&",225),
                    new STRUCT_KEY(KeyValues.KEY_SEVEN,"/",225),         new STRUCT_KEY(KeyValues.KEY_EIGHT,"(",225),            new STRUCT_KEY(KeyValues.KEY_NINE,")",225),         new STRUCT_KEY(KeyValues.KEY_ZERO,"=",225),
                    new STRUCT_KEY(KeyValues.KEY_MOINS,"'"),             new STRUCT_KEY(KeyValues.KEY_MOINS,"?",225),            new STRUCT_KEY(KeyValues.KEY_EGAL,"¡"),             new STRUCT_KEY(KeyValues.KEY_EGAL,"¿",225),
                    new STRUCT_KEY(KeyValues.KEY_CROCHET_LEFT,"`"),      new STRUCT_KEY(KeyValues.KEY_CROCHET_LEFT,"^",225),     new STRUCT_KEY(KeyValues.KEY_CROCHET_RIGHT,"+"),    new STRUCT_KEY(KeyValues.KEY_CROCHET_RIGHT,"*",225),
                    new STRUCT_KEY(KeyValues.KEY_BACKSLASH,"ç"),         new STRUCT_KEY(KeyValues.KEY_BACKSLASH,"Ç",225),        new STRUCT_KEY(KeyValues.KEY_POINTVIRGULE,"ñ"),     new STRUCT_KEY(KeyValues.KEY_POINTVIRGULE,"Ñ",225),
                    new STRUCT_KEY(KeyValues.KEY_QUOTE,"´"),             new STRUCT_KEY(KeyValues.KEY_QUOTE,"¨",225),            new STRUCT_KEY(KeyValues.KEY_VIRGULE,","),          new STRUCT_KEY(KeyValues.KEY_VIRGULE,";",225),
                    new STRUCT_KEY(KeyValues.KEY_POINT,"."),             new STRUCT_KEY(KeyValues.KEY_POINT,":",225),            new STRUCT_KEY(KeyValues.KEY_SLASH,"-"),            new STRUCT_KEY(KeyValues.KEY_SLASH,"_",225),
                    new STRUCT_KEY(100,"<>") };
            }
            else
            {
                KeysOperator.usage_id_str_list_shift = KeysOperator.usage_id_str_list_shift_Most;
                Table_SymbolKeys = new STRUCT_KEY[32] {
                    new STRUCT_KEY(KeyValues.KEY_TACHES,"`"),            new STRUCT_KEY(KeyValues.KEY_TACHES,"~",225),       new STRUCT_KEY(KeyValues.KEY_ONE,"!",225),          new STRUCT_KEY(KeyValues.KEY_TWO,"@",225),
                    new STRUCT_KEY(KeyValues.KEY_THREE,"#",225),         new STRUCT_KEY(KeyValues.KEY_FOUR,"$",225),         new STRUCT_KEY(KeyValues.KEY_FIVE,"%",225),         new STRUCT_KEY(KeyValues.KEY_SIX,"^",225),
                    new STRUCT_KEY(KeyValues.KEY_SEVEN,"&",225),         new STRUCT_KEY(KeyValues.KEY_EIGHT,"*",225),        new STRUCT_KEY(KeyValues.KEY_NINE,"(",225),         new STRUCT_KEY(KeyValues.KEY_ZERO,")",225),
                    new STRUCT_KEY(KeyValues.KEY_MOINS,"-"),             new STRUCT_KEY(KeyValues.KEY_MOINS,"_",225),        new STRUCT_KEY(KeyValues.KEY_EGAL,"="),             new STRUCT_KEY(KeyValues.KEY_EGAL,"+",225),
                    new STRUCT_KEY(KeyValues.KEY_CROCHET_LEFT,"["),      new STRUCT_KEY(KeyValues.KEY_CROCHET_RIGHT,"]"),    new STRUCT_KEY(KeyValues.KEY_CROCHET_LEFT,"{",225), new STRUCT_KEY(KeyValues.KEY_CROCHET_RIGHT,"}",225),
                    new STRUCT_KEY(KeyValues.KEY_BACKSLASH,"\\"),        new STRUCT_KEY(KeyValues.KEY_BACKSLASH,"|",225),    new STRUCT_KEY(KeyValues.KEY_POINTVIRGULE,";"),     new STRUCT_KEY(KeyValues.KEY_POINTVIRGULE,":",225),
                    new STRUCT_KEY(KeyValues.KEY_QUOTE,"'"),             new STRUCT_KEY(KeyValues.KEY_QUOTE,"\"",225),       new STRUCT_KEY(KeyValues.KEY_VIRGULE,","),          new STRUCT_KEY(KeyValues.KEY_POINT,"."),
                    new STRUCT_KEY(KeyValues.KEY_VIRGULE,"<",225),       new STRUCT_KEY(KeyValues.KEY_POINT,">",225),        new STRUCT_KEY(KeyValues.KEY_SLASH,"/"),            new STRUCT_KEY(KeyValues.KEY_SLASH,"?",225) };
            }
        }

        private void ThemeChanged()
        {
            // Under the LIGHT theme mode the inputs get dark grey backgrounds, RGB 49 or 43, with
            // white text. Under any other mode they get white backgrounds and dark text.
            if (Global.theme.Mode == ThemeColorIndex.LIGHT)
            {
                cmbbKeySource.Background = cmbbKeys.Background = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(49, 49, 49));
                cmbbKeySource.Foreground = cmbbKeys.Foreground = tbKeyInput.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_WHITE);
                tbKeyInput.Background = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(43, 43, 43));
            }
            else
            {
                cmbbKeySource.Background = cmbbKeys.Background = tbKeyInput.Background = new System.Windows.Media.SolidColorBrush(Global.COLOR_WHITE);
                cmbbKeySource.Foreground = cmbbKeys.Foreground = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(49, 49, 49));
                tbKeyInput.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_BLACK);

            }
        }

        //  the tab key will not be sent
        private void MenuKeyboard_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // When Alt is held, WPF reports Key.System and puts the real key in SystemKey, so Tab
            // pressed together with Alt is matched as well.
            Key key = (e.Key == Key.System ? e.SystemKey : e.Key);
            if(key == Key.Tab)
            {
                // Marking Tab handled stops WPF focus navigation, so focus stays on tbKeyInput and
                // capture keeps working.
                e.Handled = true;
            }
        }

        private void TbKeyInput_GotFocus(object sender, RoutedEventArgs e)
        {
            // Blocking is on only while tbKeyInput has focus; it is turned off in
            // TbKeyInput_LostFocus and again on unload.
            DataSource.BlockHotKeys(MainWindow.Handle, true);
        }

        private void TbKeyInput_LostFocus(object sender, RoutedEventArgs e)
        {
            DataSource.BlockHotKeys(MainWindow.Handle, false);
        }

        private void InitPage()
        {
            // The page starts in capture mode, category 0: the text box is shown and the key list
            // is hidden.
            tbKeyInput.Visibility = Visibility.Visible;
            tbKeyInput.IsReadOnly = true;    //  设置为只读，但可以获得焦点接收按键
            cmbbKeys.Visibility = Visibility.Hidden;
        }

        private void CmbbKeys_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any pick from the list can be saved. Focus stays on the list, and ParseKeyboardData
            // ignores raw presses outside category 0 anyway.
            btnSave.IsEnabled = true;
            cmbbKeys.Focus();
        }

        private void CmbbKeySource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // -1 comes from LanguageChanged replacing the ItemsSource. Save stays off until a
            // category is chosen again.
            int index = (sender as ComboBox).SelectedIndex;
            if (index == -1)
            {
                btnSave.IsEnabled = false;
                tbKeyInput.Focus();
                return;
            }

            // In capture mode, Save is allowed only if dictCurrentKeys already holds a
            // combination, for example one captured earlier or one decoded from the current button
            // by SetTurboController.
            if (index == 0)
            {
                tbKeyInput.Visibility = Visibility.Visible;
                tbKeyInput.Focus();
                cmbbKeys.Visibility = Visibility.Hidden;
                btnSave.IsEnabled = dictCurrentKeys.Count > 0;
                return;
            }

            tbKeyInput.Visibility = Visibility.Hidden;
            cmbbKeys.Visibility = Visibility.Visible;

            List<string> source = new List<string>();
            // Category 1 lists A to Z and then 0 to 9: 36 items built from ASCII codes 0x41–0x5A
            // and 0x30–0x39.
            if (1 == index)
            {
                for (byte b = 0x41; b <= 0x5A; b++)
                {
                    source.Add(Encoding.ASCII.GetString(new byte[1] { b }));
                }

                for (byte b = 0x30; b <= 0x39; b++)
                {
                    source.Add(Encoding.ASCII.GetString(new byte[1] { b }));
                }
            }
            else if (2 == index)
            {
                // Categories 2 to 6 list the text of their table in table order, which
                // btnSave_Click relies on when it maps the selected index back to an entry.
                foreach (STRUCT_KEY k in Table_FunctionKeys)
                {
                    source.Add(k.str);
                }
            }
            else if (3 == index)
            {
                foreach (STRUCT_KEY k in Table_NumberKeys)
                {
                    source.Add(k.str);
                }
            }
            else if (4 == index)
            {
                foreach (STRUCT_KEY k in Table_ContrlKeys)
                {
                    source.Add(k.str);
                }
            }
            else if (5 == index)
            {
                foreach (STRUCT_KEY k in Table_AssistanceKeys)
                {
                    source.Add(k.str);
                }
            }
            else if (6 == index)
            {
                foreach (STRUCT_KEY k in Table_SymbolKeys)
                {
                    source.Add(k.str);
                }
            }

            // The first item is preselected, so Save can be enabled before the user touches the
            // list.
            cmbbKeys.ItemsSource = source;
            cmbbKeys.SelectedIndex = 0;
            cmbbKeys.Focus();
            btnSave.IsEnabled = true;
        }


        /// <summary>
        /// Builds the new button from dictCurrentKeys or from the picked list item, sends it to the
        /// device, and keeps the button as it was before the send for btnCancel_Click.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            KeyButtonParamBase newParam;

            int index = cmbbKeySource.SelectedIndex;
            if (index == 0) //  自定义按键
            {
                // In capture mode the held combination is used as it is. With nothing captured,
                // Save is disabled and nothing is sent.
                if (dictCurrentKeys.Count <= 0)
                {
                    btnSave.IsEnabled = false;
                    return;
                }
            }
            else
            {
                // For list categories, the combination is replaced by the single picked key,
                // preceded by its ctrl code when that is not zero.
                dictCurrentKeys.Clear();

                if (1 == index) //  字母
                {
                    string selStr = cmbbKeys.Text;
                    // The first character's ASCII code is passed on as a Windows Forms Keys value.
                    // For letters and digits the two match: "A" is 0x41, which is Keys.A, and "0"
                    // is 0x30, which is Keys.D0.
                    Byte code = Encoding.ASCII.GetBytes(selStr)[0];

                    int usageId = 0;
                    // ASCallToUsageId writes the usage id through the ref argument; it stays 0 if
                    // nothing is written.
                    KeysOperator.ASCallToUsageId((System.Windows.Forms.Keys)code, ref usageId, false);
                    dictCurrentKeys.Add(usageId, String.Format("{0}", KeysOperator.GetKeyString((byte)usageId)));    //  "KEY_"
                }
                else
                {
                    int index2 = cmbbKeys.SelectedIndex;
                    if (index2 >= 0)
                    {
                        // Categories 2 to 6 map to the tables in the same order
                        // CmbbKeySource_SelectionChanged uses. With no table chosen,
                        // dictCurrentKeys stays empty.
                        STRUCT_KEY[] table = null;
                        if (2 == index)
                        {
                            table = Table_FunctionKeys;
                        }
                        else if (3 == index)
                        {
                            table = Table_NumberKeys;
                        }
                        else if (4 == index)
                        {
                            table = Table_ContrlKeys;
                        }
                        else if (5 == index)
                        {
                            table = Table_AssistanceKeys;
                        }
                        else if (6 == index)
                        {
                            table = Table_SymbolKeys;
                        }

                        if (table != null)
                        {
                            // index2 points at the right entry only because cmbbKeys was filled
                            // from this same table in the same order.
                            STRUCT_KEY table_key = table[index2];
                            // The ctrl code is added before the key itself, so it comes first in
                            // the saved name and is handled before the key in the packing loop
                            // below.
                            if(table_key.ctrlCode != 0)
                            {
                                dictCurrentKeys.Add(table_key.ctrlCode, String.Format("{0}", KeysOperator.GetKeyString((byte)table_key.ctrlCode)));
                            }
                            dictCurrentKeys.Add(table_key.usageId, String.Format("{0}", KeysOperator.GetKeyString((byte)table_key.usageId)));    //  "KEY_"
                        }
                    }
                }
            }


            newParam = new KeyButtonParamBase(_currentDevice);
            // newParam starts as a copy of the backup so fields not set below carry over. This
            // must happen before the next line, which overwrites buttonParamBackup with the button
            // as it is now; that is the value btnCancel_Click sends back.
            newParam.Copy(buttonParamBackup);    //  本地按键备份为原来的按键

            buttonParamBackup.Copy(_currentDevice.CurrentButton);    //  本地按键备份为提交前的值
            // A fresh five-byte buffer: byte 0 is the modifier bitmask, bytes 1 and 2 hold up to
            // two ordinary usage ids, and the remaining bytes stay 0.
            newParam.Data = new byte[5]; //   填充新值到 newParam
            // isFunction is never set to true in this method, so FunctionId always ends up as
            // BUTTON_FUNCTION_KEYBOARD.
            bool isFunction = false;

            //  从字典转换成 data和keyStr
            int value = 0;
            string keyStr = "";
            int count = 0;

            List<int> usageIds = new List<int>();

            // Each entry adds its text to the name, then either sets its modifier bit or is queued
            // as an ordinary key. For example, Left Ctrl + Left Shift + one letter gives value
            // 0x03 and a single queued usage id.
            foreach (KeyValuePair<int, string> kvp in dictCurrentKeys)
            {
                if (count == 0)
                {
                    keyStr = kvp.Value;
                }
                else
                {
                    keyStr = keyStr + " + " + kvp.Value;
                }

                // The bit layout matches the decoding in SetTurboController: left Ctrl, Shift, Alt
                // and GUI in bits 0, 1, 2 and 3, and the right ones in bits 4 to 7.
                if (kvp.Key == KeyValues.KEY_LEFT_CONTROL)
                {
                    value |= 0x01;
                }
                else if (kvp.Key == KeyValues.KEY_LEFT_SHIFT)
                {
                    value |= 0x02;
                }
                else if (kvp.Key == KeyValues.KEY_LEFT_ALT)
                {
                    value |= 0x04;
                }
                else if (kvp.Key == KeyValues.KEY_RIGHT_CONTROL)
                {
                    value |= 0x10;
                }
                else if (kvp.Key == KeyValues.KEY_RIGHT_SHIFT)
                {
                    value |= 0x20;
                }
                else if (kvp.Key == KeyValues.KEY_RIGHT_ALT)
                {
                    value |= 0x40;
                }
                else if (kvp.Key == KeyValues.KEY_LEFT_GUI)
                {
                    value |= 0x08;
                }
                else if (kvp.Key == KeyValues.KEY_RIGHT_GUI)
                {
                    value |= 0x80;
                }
                else
                {
                    usageIds.Add(kvp.Key);
                }

                count++;
            }

            newParam.Data[0] = (byte)value;
            // Only one or two ordinary keys are written. With none, or with three or more, bytes 1
            // and 2 stay 0, while the name still lists every key.
            if (usageIds.Count == 1)
            {
                newParam.Data[1] = (byte)usageIds[0];
            }
            else if (usageIds.Count == 2)
            {
                newParam.Data[1] = (byte)usageIds[0];
                newParam.Data[2] = (byte)usageIds[1];
            }

            newParam.Name = keyStr;
            newParam.IsCustom = true;

            newParam.FunctionId = (byte)(isFunction ? FunctionIndex.BUTTON_FUNCTION_MACRO : FunctionIndex.BUTTON_FUNCTION_KEYBOARD);

            // Whether or not the call succeeds, buttonParamBackup already holds the button as it
            // was before this save.
            bool success = _currentDevice.SetKeyButtonFunction(newParam, true);
            if (success)
            {
                // Listeners receive the new parameters together with the ones that were in effect
                // before saving; Save is then disabled and Cancel enabled.
                MenuBase.KeyButtonFunctionChanged(newParam, buttonParamBackup);

                btnSave.IsEnabled = false;
                btnCancel.IsEnabled = true;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Captures the button currently on the device so the change notice can name it as the
            // value being replaced.
            KeyButtonParamBase newParam = new KeyButtonParamBase(this._currentDevice);
            newParam.Copy(_currentDevice.CurrentButton);    //本地按键备份未来的按键

            // The backup is sent back, and in the notice the roles swap: the restored value is
            // reported as new and the just-saved one as old.
            if (_currentDevice.SetKeyButtonFunction(buttonParamBackup, true))
            {
                MenuBase.KeyButtonFunctionChanged(buttonParamBackup, newParam);

                btnSave.IsEnabled = true;
                btnCancel.IsEnabled = false;

                // dictCurrentKeys and the capture box are refreshed from the restored button, and
                // Save becomes available to apply the undone change again.
                SetTurboController(buttonParamBackup);
            }
        }

        /// <summary>
        /// Snapshots the device's current button as the Cancel target, shows its keys, and returns
        /// the page to capture mode.
        /// </summary>
        public override void ReLoad()
        {
            if (_currentDevice.CurrentButton != null)
            {
                buttonParamBackup = new KeyButtonParamBase(this._currentDevice);
                buttonParamBackup.Copy(_currentDevice.CurrentButton);    //本地按键备份未来的按键
                SetTurboController(buttonParamBackup);

                // This is computed before the category is reset. If the category was already 0, no
                // SelectionChanged follows and Save stays off; if it was, say, 3, Save is set here
                // and then the index-0 branch of CmbbKeySource_SelectionChanged decides from
                // dictCurrentKeys.
                btnSave.IsEnabled = cmbbKeySource.SelectedIndex > 0;
                // On a mouse, key ids 10 to 13 set the wheel flag and 16 to 19 set the gesture
                // flag. Any other device clears both flags.
                if (_currentDevice.DevType == DeviceType.MOUSE)
                {
                    isWheel = _currentDevice.CurrentButton.KeyId == 10
                        || _currentDevice.CurrentButton.KeyId == 11
                        || _currentDevice.CurrentButton.KeyId == 12
                        || _currentDevice.CurrentButton.KeyId == 13;

                    isGustureKey = _currentDevice.CurrentButton.KeyId == 16
                        || _currentDevice.CurrentButton.KeyId == 18
                        || _currentDevice.CurrentButton.KeyId == 17
                        || _currentDevice.CurrentButton.KeyId == 19;
                }
                else
                {
                    isWheel = isGustureKey = false;
                }

               
            }
            else
            {
                // With no current button, only the text is cleared; dictKeys and dictCurrentKeys
                // keep what they held.
                tbKeyInput.Text = "";
            }

            btnCancel.IsEnabled = false;
            cmbbKeys.Visibility = Visibility.Hidden;
            tbKeyInput.Visibility = Visibility.Visible;
            cmbbKeySource.SelectedIndex = 0;
        }


        /// <summary>
        /// Decodes a stored button into dictCurrentKeys and the capture box text. dictKeys is also
        /// cleared, so any partly captured press state is dropped.
        /// </summary>
        private void SetTurboController(KeyButtonParamBase param)
        {
            dictKeys.Clear();
            dictCurrentKeys.Clear();

            // A keyboard button contributes its modifier byte and up to two usage ids, taken from
            // bytes 1 and 2.
            if (param.FunctionId == (byte)FunctionIndex.BUTTON_FUNCTION_KEYBOARD)
            {
                // Each set bit adds one modifier, in the order left Ctrl, Shift, Alt, GUI, then
                // right Ctrl, Shift, Alt, GUI. For example, 0x11 gives Left Ctrl followed by Right
                // Ctrl.
                byte value = param.Data[0];
                if (value != 0)
                {
                    int correctedVKey = 0;

                    if ((value & 0x01) == 0x01)
                    {
                        correctedVKey = KeyValues.KEY_LEFT_CONTROL;
                        String keyStr = String.Format("{0}", KeysOperator.GetKeyString((byte)correctedVKey));    // "Left Ctrl"
                        dictCurrentKeys.Add(correctedVKey, keyStr);
                    }
                    if ((value & 0x02) == 0x02)
                    {
                        correctedVKey = KeyValues.KEY_LEFT_SHIFT;
                        String keyStr = String.Format("{0}", KeysOperator.GetKeyString((byte)correctedVKey));    // "Left Shift"
                        dictCurrentKeys.Add(correctedVKey, keyStr);
                    }
                    if ((value & 0x04) == 0x04)
                    {
                        correctedVKey = KeyValues.KEY_LEFT_ALT;
                        String keyStr = String.Format("{0}", KeysOperator.GetKeyString((byte)correctedVKey));    // "Left Alt"
                        dictCurrentKeys.Add(correctedVKey, keyStr);
                    }
                    if ((value & 0x08) == 0x08)
                    {
                        correctedVKey = KeyValues.KEY_LEFT_GUI;
                        String keyStr = String.Format("{0}", KeysOperator.GetKeyString((byte)correctedVKey));    // "Windows"
                        dictCurrentKeys.Add(correctedVKey, keyStr);
                    }
                    if ((value & 0x10) == 0x10)
                    {
                        correctedVKey = KeyValues.KEY_RIGHT_CONTROL;
                        String keyStr = String.Format("{0}", KeysOperator.GetKeyString((byte)correctedVKey));    // "Right Ctrl"
                        dictCurrentKeys.Add(correctedVKey, keyStr);
                    }
                    if ((value & 0x20) == 0x20)
                    {
                        correctedVKey = KeyValues.KEY_RIGHT_SHIFT;
                        String keyStr = String.Format("{0}", KeysOperator.GetKeyString((byte)correctedVKey));    // "Right Shift"
                        dictCurrentKeys.Add(correctedVKey, keyStr);
                    }
                    if ((value & 0x40) == 0x40)
                    {
                        correctedVKey = KeyValues.KEY_RIGHT_ALT;
                        String keyStr = String.Format("{0}", KeysOperator.GetKeyString((byte)correctedVKey));    // "Right Alt"
                        dictCurrentKeys.Add(correctedVKey, keyStr);
                    }
                    if ((value & 0x80) == 0x80)
                    {
                        correctedVKey = KeyValues.KEY_RIGHT_GUI;
                        String keyStr = String.Format("{0}", KeysOperator.GetKeyString((byte)correctedVKey));    // "Windows"
                        dictCurrentKeys.Add(correctedVKey, keyStr);
                    }
                }

                // A zero byte means the slot holds no key.
                if (param.Data[1] != 0)
                {
                    dictCurrentKeys.Add(param.Data[1], String.Format("{0}", KeysOperator.GetKeyString(param.Data[1])));    //param.Data 是 usageId
                }

                if (param.Data[2] != 0)
                {
                    dictCurrentKeys.Add(param.Data[2], String.Format("{0}", KeysOperator.GetKeyString(param.Data[2])));    //param.Data 是 usageId
                }
            }
            else if (param.FunctionId == (byte)FunctionIndex.BUTTON_FUNCTION_MACRO)
            {
                // A macro button is read the same way, except that only byte 1 is taken as a key.
                if (param.Data[0] != 0)
                {
                    int correctedVKey = 0;
                    byte value = param.Data[0];

                    if ((value & 0x01) == 0x01)
                    {
                        correctedVKey = KeyValues.KEY_LEFT_CONTROL;
                        String keyStr = String.Format("{0}", KeysOperator.GetKeyString((byte)correctedVKey));    // "Left Ctrl"
                        dictCurrentKeys.Add(correctedVKey, keyStr);
                    }
                    if ((value & 0x02) == 0x02)
                    {
                        correctedVKey = KeyValues.KEY_LEFT_SHIFT;
                        String keyStr = String.Format("{0}", KeysOperator.GetKeyString((byte)correctedVKey));    // "Left Shift"
                        dictCurrentKeys.Add(correctedVKey, keyStr);
                    }
                    if ((value & 0x04) == 0x04)
                    {
                        correctedVKey = KeyValues.KEY_LEFT_ALT;
                        String keyStr = String.Format("{0}", KeysOperator.GetKeyString((byte)correctedVKey));    // "Left Alt"
                        dictCurrentKeys.Add(correctedVKey, keyStr);
                    }
                    if ((value & 0x08) == 0x08)
                    {
                        correctedVKey = KeyValues.KEY_LEFT_GUI;
                        String keyStr = String.Format("{0}", KeysOperator.GetKeyString((byte)correctedVKey));    // "Windows"
                        dictCurrentKeys.Add(correctedVKey, keyStr);
                    }
                    if ((value & 0x10) == 0x10)
                    {
                        correctedVKey = KeyValues.KEY_RIGHT_CONTROL;
                        String keyStr = String.Format("{0}", KeysOperator.GetKeyString((byte)correctedVKey));    // "Right Ctrl"
                        dictCurrentKeys.Add(correctedVKey, keyStr);
                    }
                    if ((value & 0x20) == 0x20)
                    {
                        correctedVKey = KeyValues.KEY_RIGHT_SHIFT;
                        String keyStr = String.Format("{0}", KeysOperator.GetKeyString((byte)correctedVKey));    // "Right Shift"
                        dictCurrentKeys.Add(correctedVKey, keyStr);
                    }
                    if ((value & 0x40) == 0x40)
                    {
                        correctedVKey = KeyValues.KEY_RIGHT_ALT;
                        String keyStr = String.Format("{0}", KeysOperator.GetKeyString((byte)correctedVKey));    // "Right Alt"
                        dictCurrentKeys.Add(correctedVKey, keyStr);
                    }
                    if ((value & 0x80) == 0x80)
                    {
                        correctedVKey = KeyValues.KEY_RIGHT_GUI;
                        String keyStr = String.Format("{0}", KeysOperator.GetKeyString((byte)correctedVKey));    // "Windows"
                        dictCurrentKeys.Add(correctedVKey, keyStr);
                    }
                }

                if (param.Data[1] != 0)
                {
                    dictCurrentKeys.Add(param.Data[1], String.Format("{0}", KeysOperator.GetKeyString(param.Data[1])));    //param.Data 是 usageId
                }
            }

            // "Left Ctrl + Left Shift + KEY_R"
            string keysText = "";
            // For any other function id nothing was added, so the box ends up empty. Otherwise the
            // entries are joined with " + " in enumeration order.
            int count = 0;

            foreach (KeyValuePair<int, string> kvp in dictCurrentKeys)
            {
                if (count == 0)
                {
                    keysText = kvp.Value;
                }
                else
                {
                    keysText = keysText + " + " + kvp.Value;
                }

                count++;
            }

            tbKeyInput.Text = keysText;
        }


        /// <summary>
        /// Matches the MainWindow.KbdDataArrived handler shape. It passes the data on and always
        /// returns IntPtr.Zero.
        /// </summary>
        public IntPtr KeyboardDataArrived(int vk, int usageId, UInt16 flags)
        {
            ParseKeyboardData(vk, usageId, flags);

            return IntPtr.Zero;
        }

        /// <summary>
        /// 键盘数据
        /// </summary>
        private void ParseKeyboardData(int correctedVKey, int usageId, UInt16 flags)
        {
            // Overrun
            if (correctedVKey == 255 || correctedVKey == 0)
            {
                return;
            }

            // Raw data counts only in capture mode while tbKeyInput has focus; all other data is
            // dropped.
            int index = cmbbKeySource.SelectedIndex;
            if(index == 0 && tbKeyInput.IsFocused)
            {
                // Bit 0 of flags clear marks a key-down; set marks a key-up.
                if ((flags & 0x01) != 0x01)
                {
                    // A key that is already held is ignored. Other presses join the held
                    // combination.
                    if (dictKeys.ContainsKey(usageId))
                    {
                        return;
                    }
                    else
                    {

                        String valStrKey = String.Format("{0}", KeysOperator.GetKeyString((byte)usageId));   //  "KEY_"
                        string keyStr = "";

                        // The last accepted key is ignored until a key-up resets preUsageId, so
                        // repeated downs of it do not rebuild the combination.
                        if (preUsageId == usageId)
                        {
                            return;
                        }

                        foreach (KeyValuePair<int, string> kvp in dictKeys)
                        {
                            if (kvp.Key == usageId)
                            {
                                return;
                            }
                        }

                        preUsageId = usageId;


                        // Counts the non-modifier keys already held and sets keyExsit when a
                        // second one is found. For example, with A and B held, a third letter is
                        // refused but Shift is still added.
                        int countStr = 0;
                        foreach (KeyValuePair<int, string> kvp in dictKeys)
                        {
                            if (kvp.Key != KeyValues.KEY_LEFT_CONTROL 
                                && kvp.Key != KeyValues.KEY_LEFT_SHIFT 
                                && kvp.Key != KeyValues.KEY_LEFT_ALT
                                && kvp.Key != KeyValues.KEY_LEFT_GUI 
                                && kvp.Key != KeyValues.KEY_RIGHT_CONTROL 
                                && kvp.Key != KeyValues.KEY_RIGHT_SHIFT 
                                && kvp.Key != KeyValues.KEY_RIGHT_ALT 
                                && kvp.Key != KeyValues.KEY_RIGHT_GUI)
                            {
                                if (countStr >= 1)
                                {
                                    keyExsit = true;
                                }
                                countStr++;
                            }

                        }

                        // Below the two-key limit any key joins the held set; past it, only the
                        // eight modifier keys do.
                        if (!keyExsit)
                        {
                            // 加入字典，并头设置到 TextBox中
                            dictKeys.Add(usageId, valStrKey);
                        }
                        else if (usageId == KeyValues.KEY_LEFT_CONTROL
                            || usageId == KeyValues.KEY_LEFT_SHIFT
                            || usageId == KeyValues.KEY_LEFT_ALT
                            || usageId == KeyValues.KEY_LEFT_GUI
                            || usageId == KeyValues.KEY_RIGHT_CONTROL
                            || usageId == KeyValues.KEY_RIGHT_SHIFT
                            || usageId == KeyValues.KEY_RIGHT_ALT
                            || usageId == KeyValues.KEY_RIGHT_GUI)
                        {
                            // 加入字典，并头设置到 TextBox中
                            dictKeys.Add(usageId, valStrKey);
                        }


                        int count = 0;
                        // dictCurrentKeys is rebuilt to equal dictKeys, and the box shows the keys
                        // joined with " + ".
                        dictCurrentKeys.Clear();
                        foreach (KeyValuePair<int, string> kvp in dictKeys)
                        {
                            if (count == 0)
                            {
                                keyStr = kvp.Value;
                            }
                            else
                            {
                                keyStr = keyStr + " + " + kvp.Value;
                            }

                            dictCurrentKeys.Add(kvp.Key, kvp.Value);

                            count++;
                        }

                        tbKeyInput.Text = keyStr;
                        // Any accepted capture makes the combination saveable straight away.
                        btnSave.IsEnabled = true;
                    }
                }
                else
                {
                    if ((flags & 0x01) != 0)    // up
                    {
                        // Releasing any held key lifts the two-key limit.
                        foreach (KeyValuePair<int, string> kvp in dictKeys)
                        {
                            if (kvp.Key == usageId)
                            {
                                keyExsit = false;
                            }
                        }

                        // 删除字典中的项
                        dictKeys.Remove(usageId);
                        // Every key-up clears preUsageId, even for a key that was not held.
                        preUsageId = 255;
                    }
                }
            }
            
        }
    }
}
