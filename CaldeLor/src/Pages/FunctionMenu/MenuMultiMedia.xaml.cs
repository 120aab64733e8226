/*
 * Lets the user assign one of fifteen media and app-launch actions to the device's current button
 * through the lvFunctionDetail list. ReLoad copies the current button into buttonParamBackup,
 * decides from its KeyId whether it counts as an expand button, and maps its two stored data bytes
 * back to a list index kept in _selectedId. LanguageChanged rebuilds the list in enum order, and
 * ThemeChanged sets the text colour and icons for the current theme. Releasing the mouse on a list
 * item builds a new parameter from the backup with that item's byte pair and function id 0x08. It
 * sends this to the device only when it differs from what the button already holds.
 */
using BelteTor;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LangLibrary;
using UiLibrary;

namespace CaldeLor.Pages.FunctionMenu
{
    public partial class MenuMultiMedia : MenuBase
    {
        //菜单列表
        private enum MultiMedia
        {
            /// <summary>
            /// Values run from VolumeUp = 0 to Player = 14 in declaration order. They are the list
            /// positions, the literal MenuItemData IDs in LanguageChanged and the icon IDs in
            /// ThemeChanged, so reordering or inserting members breaks the match with those literal
            /// numbers.
            /// </summary>
            VolumeUp,
            VolumeDown,
            Mute,
            MicroPhoneVolumeUp,
            MicroPhoneVolumeDown,
            MicroPhoneMute,
            PlayPause,
            Stop,
            Presong,
            NextSong,
            BrightnessUp,
            BrightnessDown,
            Calculator,
            EMail,
            Player,
        }
        //已选中菜单
        private bool _isExpandButton = false;
        /// <summary>
        /// Holds a MultiMedia value used as a list index, or -1 for no selection. LanguageChanged
        /// reapplies it after replacing ItemsSource. _isExpandButton above is recomputed by ReLoad
        /// from the current button's KeyId.
        /// </summary>
        private int _selectedId = -1; 
        /// <summary>
        /// Handlers are attached on Loaded rather than here and detached on Unloaded, so a page
        /// that leaves and re-enters the visual tree is never subscribed twice.
        /// </summary>
        public MenuMultiMedia(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            InitParam(mainWindow, device);
            InitPage();
            this.Loaded += MenuMultiMedia_Loaded;
            this.Unloaded += MenuMultiMedia_Unloaded;
        }
        private void MenuMultiMedia_Loaded(object sender, RoutedEventArgs e)
        {
            // Builds the list first so the theme pass has items to put icons on. Both methods also
            // run again on every global language or theme change while the page is loaded.
            LanguageChanged();
            ThemeChanged();
            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;
            lvFunctionDetail.SelectionChanged += LvFunctionDetail_SelectionChanged;
            // This event is static and shared, so the handler itself has to filter out list views
            // other than lvFunctionDetail.
            ControlEventSetter.lvMouseButtonEvent += LvMouseLeftButtonDownEvent;
        }
        private void MenuMultiMedia_Unloaded(object sender, RoutedEventArgs e)
        {
            // Global events are static and would otherwise keep this page referenced and updating
            // its list after it has been unloaded.
            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;
            lvFunctionDetail.SelectionChanged -= LvFunctionDetail_SelectionChanged;
            ControlEventSetter.lvMouseButtonEvent -= LvMouseLeftButtonDownEvent;
        }
        public void LvMouseLeftButtonDownEvent(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The pattern match guarantees that lv is non-null past this point.
            if (!(sender is ListView lv))
                return;
            if (lv != null && lv != lvFunctionDetail)
                return;
            // Pressed events return here, so the assignment happens only on the button-up event.
            if (e.ButtonState == System.Windows.Input.MouseButtonState.Pressed)
                return;
            // The index equals the MultiMedia value because LanguageChanged adds the items in enum
            // order. A value of -1 means nothing is selected.
            int id = lv.SelectedIndex;
            if (id == -1)
                return;
            // Starting from a copy of buttonParamBackup keeps the button's other settings. Only
            // the custom flag, data, name and function id are replaced below.
            KeyButtonParamBase param = new KeyButtonParamBase(_currentDevice);
            param.Copy(buttonParamBackup);
            param.IsCustom = true;
            // A fresh five-byte buffer means every byte not set below is zero. For volume, mute,
            // play, stop, track and brightness only Data[1] is set, so Data[0] stays 0, which
            // ReLoad relies on when it reads the pair back.
            param.Data = new byte[5];
            // Each case writes a pair that ReLoad decodes as Data[0] << 8 | Data[1]. For example,
            // MicroPhoneVolumeUp writes 255 and 1, which reads back as 0xFF01, and Calculator
            // writes 0x01 and 0x92, which reads back as 0x192. Changing a pair here without
            // changing the matching case in ReLoad leaves that item unselected when the page
            // reloads.
            switch ((MultiMedia)id)
            {
                case MultiMedia.VolumeUp:
                    param.Data[1] = 0xE9;
                    param.Name = LangLibrary.Language.GetText(LangKey.VolumeUp);
                    break;
                case MultiMedia.VolumeDown:
                    param.Data[1] = 0xEA;
                    param.Name = LangLibrary.Language.GetText(LangKey.VolumeDown);
                    break;
                case MultiMedia.Mute:
                    param.Data[1] = 0xE2;
                    param.Name = LangLibrary.Language.GetText(LangKey.Mute);
                    break;
                case MultiMedia.MicroPhoneVolumeUp:
                    // 255 is the same byte as the 0xFF that ReLoad expects in the high position
                    // for all three microphone items.
                    param.Data[0] = 255;
                    param.Data[1] = 1;
                    param.Name = LangLibrary.Language.GetText(LangKey.MicroPhoneVolumeup);
                    break;
                case MultiMedia.MicroPhoneVolumeDown:
                    param.Data[0] = 255;
                    param.Data[1] = 2;
                    param.Name = LangLibrary.Language.GetText(LangKey.MicroPhoneVolumeDown);
                    break;
                case MultiMedia.MicroPhoneMute:
                    param.Data[0] = 255;
                    param.Data[1] = 3;
                    param.Name = LangLibrary.Language.GetText(LangKey.MicroPhoneMute);
                    break;
                case MultiMedia.PlayPause:
                    param.Data[1] = 0xCD;
                    param.Name = LangLibrary.Language.GetText(LangKey.PlayPause);
                    break;
                case MultiMedia.Stop:
                    param.Data[1] = 0xB7;
                    param.Name = LangLibrary.Language.GetText(LangKey.Stop);
                    break;
                case MultiMedia.Presong:
                    param.Data[1] = 0xB6;
                    param.Name = LangLibrary.Language.GetText(LangKey.Previous);
                    break;
                case MultiMedia.NextSong:
                    param.Data[1] = 0xB5;
                    param.Name = LangLibrary.Language.GetText(LangKey.Next);
                    break;
                case MultiMedia.BrightnessUp:
                    param.Data[1] = 0x6F;
                    param.Name = LangLibrary.Language.GetText(LangKey.BrightnessUp);
                    break;
                case MultiMedia.BrightnessDown:
                    param.Data[1] = 0x70;
                    param.Name = LangLibrary.Language.GetText(LangKey.BrightnessDown);
                    break;
                case MultiMedia.Calculator:
                    param.Data[0] = 0x01;
                    param.Data[1] = 0x92;
                    param.Name = LangLibrary.Language.GetText(LangKey.Calculator);
                    break;
                case MultiMedia.EMail:
                    param.Data[0] = 0x01;
                    param.Data[1] = 0x8A;
                    param.Name = LangLibrary.Language.GetText(LangKey.Email);
                    break;
                case MultiMedia.Player:
                    param.Data[0] = 0x01;
                    param.Data[1] = 0x83;
                    param.Name = LangLibrary.Language.GetText(LangKey.Player);
                    break;
            }
            // ReLoad decodes the data bytes only when the button's FunctionId equals this same
            // 0x08.
            param.FunctionId = 0x08;
            // If the button already holds an equal function, nothing is sent. Otherwise the device
            // is updated, and only when SetKeyButtonFunction reports success is
            // KeyButtonFunctionChanged given both the new parameter and the backup it started
            // from.
            if (!_currentDevice.CurrentButton.CompareFunction(param))
            {
                if (_currentDevice.SetKeyButtonFunction(param, false))
                    KeyButtonFunctionChanged(param, buttonParamBackup);
            }
        }
        /// <summary>
        /// Runs on Loaded, on every global language change, and from ReLoad for IMutiAppShortCut
        /// devices. It rebuilds all fifteen items with current-language text. Each item's ID equals
        /// its position and its MultiMedia value, which LvMouseLeftButtonDownEvent and ReLoad both
        /// depend on.
        /// </summary>
        private void LanguageChanged()
        {
            List<MenuItemData> menuItemDatas = new List<MenuItemData>();
            menuItemDatas.Add(new MenuItemData(0, LangLibrary.Language.GetText(LangKey.VolumeUp), true));
            menuItemDatas.Add(new MenuItemData(1, LangLibrary.Language.GetText(LangKey.VolumeDown), true));
            menuItemDatas.Add(new MenuItemData(2, LangLibrary.Language.GetText(LangKey.Mute), true));
            // For an expand button (KeyId 0x20 to 0x27, decided in ReLoad), the three microphone
            // items get false as their third argument instead of true. The two brightness items
            // below are treated the same way.
            if (_isExpandButton)
            {
                menuItemDatas.Add(new MenuItemData(3, LangLibrary.Language.GetText(LangKey.MicroPhoneVolumeup), false));
                menuItemDatas.Add(new MenuItemData(4, LangLibrary.Language.GetText(LangKey.MicroPhoneVolumeDown), false));
                menuItemDatas.Add(new MenuItemData(5, LangLibrary.Language.GetText(LangKey.MicroPhoneMute), false));
            }
            else
            {
                menuItemDatas.Add(new MenuItemData(3, LangLibrary.Language.GetText(LangKey.MicroPhoneVolumeup), true));
                menuItemDatas.Add(new MenuItemData(4, LangLibrary.Language.GetText(LangKey.MicroPhoneVolumeDown), true));
                menuItemDatas.Add(new MenuItemData(5, LangLibrary.Language.GetText(LangKey.MicroPhoneMute), true));
            }
            menuItemDatas.Add(new MenuItemData(6, LangLibrary.Language.GetText(LangKey.PlayPause), true));
            menuItemDatas.Add(new MenuItemData(7, LangLibrary.Language.GetText(LangKey.Stop), true));
            menuItemDatas.Add(new MenuItemData(8, LangLibrary.Language.GetText(LangKey.Previous), true));
            menuItemDatas.Add(new MenuItemData(9, LangLibrary.Language.GetText(LangKey.Next), true));
            if (_isExpandButton)
            {
                menuItemDatas.Add(new MenuItemData(10, LangLibrary.Language.GetText(LangKey.BrightnessUp), false));
                menuItemDatas.Add(new MenuItemData(11, LangLibrary.Language.GetText(LangKey.BrightnessDown), false));
            }
            else
            {
                menuItemDatas.Add(new MenuItemData(10, LangLibrary.Language.GetText(LangKey.BrightnessUp), true));
                menuItemDatas.Add(new MenuItemData(11, LangLibrary.Language.GetText(LangKey.BrightnessDown), true));
            }
            #region 多媒体-计算器。。
            // These three launcher items get true whatever _isExpandButton is.
            menuItemDatas.Add(new MenuItemData(12, LangLibrary.Language.GetText(LangKey.Calculator), true));
            menuItemDatas.Add(new MenuItemData(13, LangLibrary.Language.GetText(LangKey.Email), true));
            menuItemDatas.Add(new MenuItemData(14, LangLibrary.Language.GetText(LangKey.Player), true));
            #endregion
            // A new list is assigned each time, which clears the selection and the images. The
            // theme images are set again and the last line restores the selection from _selectedId.
            lvFunctionDetail.ItemsSource = menuItemDatas;
            ThemeChanged();
            lvFunctionDetail.SelectedIndex = _selectedId;
        }
        private void ThemeChanged()
        {
            // Only DeepBlack gets white text and the plain _Normal icons; every other mode gets
            // black text and the _Light_Normal icons. The hover icons are the same in both
            // branches.
            if (Global.theme.Mode == ThemeColorIndex.DeepBlack)
            {
                lvFunctionDetail.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                // Until LanguageChanged has first set ItemsSource, this test fails and only the
                // foreground changes. Items are matched by ID, so an item whose ID falls outside 0
                // to 14 keeps whatever images it had.
                if (lvFunctionDetail.ItemsSource is List<MenuItemData> menuItemDatas)
                {
                    foreach (MenuItemData menuItemData in menuItemDatas)
                    {
                        if (menuItemData.ID == 0)
                            menuItemData.SetImage("/Images/ButtonFunction/MultiMedia/VolumeUp_Normal.png", "/Images/ButtonFunction/MultiMedia/VolumeUp_Hover.png");
                        else if (menuItemData.ID == 1)
                            menuItemData.SetImage("/Images/ButtonFunction/MultiMedia/VolumeDown_Normal.png", "/Images/ButtonFunction/MultiMedia/VolumeDown_Hover.png");
                        else if (menuItemData.ID == 2)
                            menuItemData.SetImage("/Images/ButtonFunction/MultiMedia/Mute_Normal.png", "/Images/ButtonFunction/MultiMedia/Mute_Hover.png");
                        else if (menuItemData.ID == 3)
                            menuItemData.SetImage("/Images/ButtonFunction/MultiMedia/MicroPhoneVolumeUp_Normal.png", "/Images/ButtonFunction/MultiMedia/MicroPhoneVolumeUp_Hover.png");
                        else if (menuItemData.ID == 4)
                            menuItemData.SetImage("/Images/ButtonFunction/MultiMedia/MicroPhoneVolumeDown_Normal.png", "/Images/ButtonFunction/MultiMedia/MicroPhoneVolumeDown_Hover.png");
                        else if (menuItemData.ID == 5)
                            menuItemData.SetImage("/Images/ButtonFunction/MultiMedia/MicroPhone_Mute_Normal.png", "/Images/ButtonFunction/MultiMedia/MicroPhone_Mute_Hover.png");
                        else if (menuItemData.ID == 6)
                            menuItemData.SetImage("/Images/ButtonFunction/MultiMedia/PlayPause_Normal.png", "/Images/ButtonFunction/MultiMedia/PlayPause_Hover.png");
                        else if (menuItemData.ID == 7)
                            menuItemData.SetImage("/Images/ButtonFunction/MultiMedia/Stop_Normal.png", "/Images/ButtonFunction/MultiMedia/Stop_Hover.png");
                        else if (menuItemData.ID == 8)
                            menuItemData.SetImage("/Images/ButtonFunction/MultiMedia/PreSong_Normal.png", "/Images/ButtonFunction/MultiMedia/PreSong_Hover.png");
                        else if (menuItemData.ID == 9)
                            menuItemData.SetImage("/Images/ButtonFunction/MultiMedia/NextSong_Normal.png", "/Images/ButtonFunction/MultiMedia/NextSong_Hover.png");
                        else if (menuItemData.ID == 10)
                            menuItemData.SetImage("/Images/ButtonFunction/MultiMedia/BrightnessUp_Normal.png", "/Images/ButtonFunction/MultiMedia/BrightnessUp_Hover.png");
                        else if (menuItemData.ID == 11)
                            menuItemData.SetImage("/Images/ButtonFunction/MultiMedia/BrightnessDown_Normal.png", "/Images/ButtonFunction/MultiMedia/BrightnessDown_Hover.png");
                        else if (menuItemData.ID == 12)
                            menuItemData.SetImage("/Images/ButtonFunction/MultiMedia/Calculator_Normal.png", "/Images/ButtonFunction/MultiMedia/Calculator_Hover.png");
                        else if (menuItemData.ID == 13)
                            menuItemData.SetImage("/Images/ButtonFunction/MultiMedia/Email_Normal.png", "/Images/ButtonFunction/MultiMedia/Email_Hover.png");
                        else if (menuItemData.ID == 14)
                            menuItemData.SetImage("/Images/ButtonFunction/MultiMedia/Player_Normal.png", "/Images/ButtonFunction/MultiMedia/Player_Hover.png");
                    }
                }
            }
            else
            {
                // Same ID-to-icon mapping as the DeepBlack branch, using the light normal variants
                // with the shared hover images.
                lvFunctionDetail.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                if (lvFunctionDetail.ItemsSource is List<MenuItemData> menuItemDatas)
                {
                    foreach (MenuItemData menuItemData in menuItemDatas)
                    {
                        if (menuItemData.ID == 0)
                            menuItemData.SetImage("/Images/ButtonFunction/MultiMedia/VolumeUp_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/VolumeUp_Hover.png");
                        else if (menuItemData.ID == 1)
                            menuItemData.SetImage("/Images/ButtonFunction/MultiMedia/VolumeDown_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/VolumeDown_Hover.png");
                        else if (menuItemData.ID == 2)
                            menuItemData.SetImage("/Images/ButtonFunction/MultiMedia/Mute_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/Mute_Hover.png");
                        else if (menuItemData.ID == 3)
                            menuItemData.SetImage("/Images/ButtonFunction/MultiMedia/MicroPhoneVolumeUp_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/MicroPhoneVolumeUp_Hover.png");
                        else if (menuItemData.ID == 4)
                            menuItemData.SetImage("/Images/ButtonFunction/MultiMedia/MicroPhoneVolumeDown_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/MicroPhoneVolumeDown_Hover.png");
                        else if (menuItemData.ID == 5)
                            menuItemData.SetImage("/Images/ButtonFunction/MultiMedia/MicroPhone_Mute_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/MicroPhone_Mute_Hover.png");
                        else if (menuItemData.ID == 6)
                            menuItemData.SetImage("/Images/ButtonFunction/MultiMedia/PlayPause_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/PlayPause_Hover.png");
                        else if (menuItemData.ID == 7)
                            menuItemData.SetImage("/Images/ButtonFunction/MultiMedia/Stop_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/Stop_Hover.png");
                        else if (menuItemData.ID == 8)
                            menuItemData.SetImage("/Images/ButtonFunction/MultiMedia/PreSong_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/PreSong_Hover.png");
                        else if (menuItemData.ID == 9)
                            menuItemData.SetImage("/Images/ButtonFunction/MultiMedia/NextSong_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/NextSong_Hover.png");
                        else if (menuItemData.ID == 10)
                            menuItemData.SetImage("/Images/ButtonFunction/MultiMedia/BrightnessUp_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/BrightnessUp_Hover.png");
                        else if (menuItemData.ID == 11)
                            menuItemData.SetImage("/Images/ButtonFunction/MultiMedia/BrightnessDown_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/BrightnessDown_Hover.png");
                        else if (menuItemData.ID == 12)
                            menuItemData.SetImage("/Images/ButtonFunction/MultiMedia/Calculator_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/Calculator_Hover.png");
                        else if (menuItemData.ID == 13)
                            menuItemData.SetImage("/Images/ButtonFunction/MultiMedia/Email_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/Email_Hover.png");
                        else if (menuItemData.ID == 14)
                            menuItemData.SetImage("/Images/ButtonFunction/MultiMedia/Player_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/Player_Hover.png");
                    }
                }
            }
        }
        private void InitPage()
        {
            
        }
        private void LvFunctionDetail_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Does nothing when the device has no current button. Otherwise it replaces the backup,
        /// resets _selectedId to -1 and recomputes _isExpandButton before anything reads them, then
        /// derives the selection from the button's stored function.
        /// </summary>
        public override void ReLoad()
        {
            if (_currentDevice.CurrentButton != null)
            {
                // The backup is taken before any change, so LvMouseLeftButtonDownEvent can build
                // each new parameter from it and pass it to KeyButtonFunctionChanged as the
                // previous state.
                buttonParamBackup = new KeyButtonParamBase(_currentDevice);
                buttonParamBackup.Copy(_currentDevice.CurrentButton);
                _selectedId = -1;
                // Key ids 0x20 through 0x27, both ends included, count as expand buttons; for
                // example 0x27 does and 0x28 does not.
                if (_currentDevice.CurrentButton.KeyId >= 0x20 && _currentDevice.CurrentButton.KeyId <= 0x27)
                    _isExpandButton = true;
                else
                    _isExpandButton = false;
                #region 如果当前设备支持多应用快捷方式，独立重新加载列表
                // Only these devices rebuild the list here. For other devices, the new
                // _isExpandButton shows in the list the next time LanguageChanged runs, for
                // example on Loaded or on a language change. The selection restored inside
                // LanguageChanged is still -1 at this point; the real selection is applied at the
                // end of this method.
                if (_currentDevice is IMutiAppShortCut)
                {
                    LanguageChanged();
                    ThemeChanged();
                }
                #endregion
                if (_currentDevice.CurrentButton.FunctionId == 0x08)
                {
                    // The first two data bytes are joined into one 16-bit value: Data[0] 0x00 with
                    // Data[1] 0xE9 gives 0xE9, and Data[0] 0xFF with Data[1] 0x03 gives 0xFF03. A
                    // value matching no case, or a FunctionId other than 0x08, leaves _selectedId
                    // at -1.
                    switch (_currentDevice.CurrentButton.Data[0] << 8 | _currentDevice.CurrentButton.Data[1])
                    {
                        case 0xE9:
                            _selectedId = (int)MultiMedia.VolumeUp;
                            break;
                        case 0xEA:
                            _selectedId = (int)MultiMedia.VolumeDown;
                            break;
                        case 0xE2:
                            _selectedId = (int)MultiMedia.Mute;
                            break;
                        case 0xFF01:
                            _selectedId = (int)MultiMedia.MicroPhoneVolumeUp;
                            break;
                        case 0xFF02:
                            _selectedId = (int)MultiMedia.MicroPhoneVolumeDown;
                            break;
                        case 0xFF03:
                            _selectedId = (int)MultiMedia.MicroPhoneMute;
                            break;
                        case 0xCD:
                            _selectedId = (int)MultiMedia.PlayPause;
                            break;
                        case 0xB7:
                            _selectedId = (int)MultiMedia.Stop;
                            break;
                        case 0xB6:
                            _selectedId = (int)MultiMedia.Presong;
                            break;
                        case 0xB5:
                            _selectedId = (int)MultiMedia.NextSong;
                            break;
                        case 0x6F:
                            _selectedId = (int)MultiMedia.BrightnessUp;
                            break;
                        case 0x70:
                            _selectedId = (int)MultiMedia.BrightnessDown;
                            break;
                        #region 多媒体-计算器。。
                        // Data[0] 0x01 with Data[1] 0x92 gives 256 + 146 = 402, which is 0x192.
                        // Email (0x18A) and Player (0x183) follow the same rule.
                        case 0x192:
                            _selectedId = (int)MultiMedia.Calculator;
                            break;
                        case 0x18A:
                            _selectedId = (int)MultiMedia.EMail;
                            break;
                        case 0x183:
                            _selectedId = (int)MultiMedia.Player;
                            break;
                        #endregion
                    }
                }
                // A value of -1 clears the list selection. Any other value selects the item whose
                // position equals that MultiMedia value.
                lvFunctionDetail.SelectedIndex = _selectedId;

            }
        }

    }
}
