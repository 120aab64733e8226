/*
 * Shows fourteen multimedia actions for the device's current key and writes the picked one to it
 * as a two-byte code. ReLoad copies the current button into buttonParamBackup, turns its first two
 * data bytes back into a row index, and selects that row. LanguageChanged rebuilds the list and
 * restores that row, and ThemeChanged sets text colour and icons. On a released click in the list,
 * the mouse handler builds a new button parameter from the backup with the picked row's code. It
 * applies that parameter only when it differs from the current function. Global and list event
 * subscriptions exist only between Loaded and Unloaded.
 */
using BelteTor;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LangLibrary;
using UiLibrary;

namespace CaldeLor.Pages.FunctionMenu
{
    /// <summary>
    /// MenuMultiMediaHy.xaml 的交互逻辑
    /// </summary>
    public partial class MenuMultiMediaHy : MenuBase
    {
        /// <summary>
        /// Values 0 to 13 act both as item IDs and as ListView indexes, because the mouse handler
        /// casts SelectedIndex straight to this enum; the order here must match the order in which
        /// LanguageChanged adds items.
        /// </summary>
        private enum MultiMedia
        {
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
        }

        /// <summary>
        /// Row to select, set by ReLoad and applied again by LanguageChanged after the list is
        /// rebuilt; -1 means no row, which is also the result when the current button holds a code
        /// ReLoad does not know.
        /// </summary>
        private int _selectedId = -1;

        /// <summary>
        /// The device and window pass to InitParam from MenuBase; the global subscriptions are made
        /// in Loaded rather than here, so they pair with their removal in Unloaded.
        /// </summary>
        public MenuMultiMediaHy(MainWindow mainWindow, DeviceBase device) :
            base()
        {
            InitializeComponent();
            InitParam(mainWindow, device);
            InitPage();
            Loaded += MenuMultiMedia_Loaded;
            Unloaded += MenuMultiMedia_Unloaded;
        }

        /// <summary>
        /// Text and icons are refreshed before subscribing, so a page that missed language or theme
        /// changes while unloaded shows current values; LanguageChanged itself already calls
        /// ThemeChanged, so the theme is applied twice here.
        /// </summary>
        private void MenuMultiMedia_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageChanged();
            ThemeChanged();
            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;
            lvFunctionDetail.SelectionChanged += LvFunctionDetail_SelectionChanged;
            ControlEventSetter.lvMouseButtonEvent += LvMouseLeftButtonDownEvent;
        }

        /// <summary>
        /// Removes exactly the handlers added in Loaded; otherwise the global events would still
        /// hold this page and call its handlers after it leaves the view.
        /// </summary>
        private void MenuMultiMedia_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;
            lvFunctionDetail.SelectionChanged -= LvFunctionDetail_SelectionChanged;
            ControlEventSetter.lvMouseButtonEvent -= LvMouseLeftButtonDownEvent;
        }

        /// <summary>
        /// Receives mouse button events raised through ControlEventSetter for list views in
        /// general, so it first drops events whose sender is not this page's list.
        /// </summary>
        public void LvMouseLeftButtonDownEvent(object sender, MouseButtonEventArgs e)
        {
            var sourceLv = sender as ListView;
            if (sourceLv == null || sourceLv != lvFunctionDetail) return;
            // Only the release goes on, so one click gives one write to the device.
            if (e.ButtonState == MouseButtonState.Pressed || e.ButtonState != MouseButtonState.Released) return;
            var selectIndex = sourceLv.SelectedIndex;
            // A release while no row is selected writes nothing.
            if (-1 == selectIndex) return;
            // Starts from a copy of the backup taken in ReLoad, so every field not set below keeps
            // the button's earlier value.
            var bp = new KeyButtonParamBase(_currentDevice);
            bp.Copy(buttonParamBackup);
            bp.IsCustom = true;
            // A fresh five-byte array: each case sets byte 1 and, for some actions, byte 0; all
            // other bytes stay zero.
            bp.Data = new byte[5];
            // The cast holds because the list is built in enum order; for example, row 3 becomes
            // MicroPhoneVolumeUp and gets bytes FF 01.
            switch ((MultiMedia)selectIndex)
            {
                case MultiMedia.VolumeUp:
                    bp.Data[1] = 0xE9;
                    bp.Name = LangLibrary.Language.GetText(LangKey.VolumeUp);
                    break;
                case MultiMedia.VolumeDown:
                    bp.Data[1] = 0xEA;
                    bp.Name = LangLibrary.Language.GetText(LangKey.VolumeDown);
                    break;
                case MultiMedia.Mute:
                    bp.Data[1] = 0xE2;
                    bp.Name = LangLibrary.Language.GetText(LangKey.Mute);
                    break;
                case MultiMedia.MicroPhoneVolumeUp:
                    // Byte 0 is read by ReLoad as the high byte, so FF 01 here comes back as
                    // 0xFF01 and stays apart from the single-byte codes, whose byte 0 is zero.
                    bp.Data[0] = 0xff;
                    bp.Data[1] = 0x01;
                    bp.Name = LangLibrary.Language.GetText(LangKey.MicVolumeUp);
                    break;
                case MultiMedia.MicroPhoneVolumeDown:
                    bp.Data[0] = 0xff;
                    bp.Data[1] = 0x02;
                    bp.Name = LangLibrary.Language.GetText(LangKey.MicVolumeDown);
                    break;
                case MultiMedia.MicroPhoneMute:
                    bp.Data[0] = 0xff;
                    bp.Data[1] = 0x03;
                    bp.Name = LangLibrary.Language.GetText(LangKey.MicMute);
                    break;
                case MultiMedia.PlayPause:
                    bp.Data[1] = 0xCD;
                    bp.Name = LangLibrary.Language.GetText(LangKey.PlayPause);
                    break;
                case MultiMedia.Stop:
                    bp.Data[1] = 0xB7;
                    bp.Name = LangLibrary.Language.GetText(LangKey.Stop);
                    break;
                case MultiMedia.Presong:
                    bp.Data[1] = 0xB6;
                    bp.Name = LangLibrary.Language.GetText(LangKey.Presong);
                    break;
                case MultiMedia.NextSong:
                    bp.Data[1] = 0xB5;
                    bp.Name = LangLibrary.Language.GetText(LangKey.Nextsong);
                    break;
                case MultiMedia.BrightnessUp:
                    bp.Data[1] = 0x6F;
                    bp.Name = LangLibrary.Language.GetText(LangKey.BrightnessUp);
                    break;
                case MultiMedia.BrightnessDown:
                    bp.Data[1] = 0x70;
                    bp.Name = LangLibrary.Language.GetText(LangKey.BrightnessDown);
                    break;
                case MultiMedia.Calculator:
                    // With byte 0 set to 1, ReLoad reads these two as 0x192 and 0x18A.
                    bp.Data[0] = 0x01;
                    bp.Data[1] = 0x92;
                    bp.Name = LangLibrary.Language.GetText(LangKey.Calculator);
                    break;
                case MultiMedia.EMail:
                    bp.Data[0] = 0x01;
                    bp.Data[1] = 0x8A;
                    bp.Name = LangLibrary.Language.GetText(LangKey.EMail);
                    break;
                // An index outside the enum leaves Data all zero and keeps the name copied from
                // the backup.
                default:
                    break;
            }
            // ReLoad decodes a button only when its FunctionId is this same value, so the two must
            // stay equal or a saved action would not be selected again.
            bp.FunctionId = 8;
            // CompareFunction runs first so that clicking the action already assigned sends
            // nothing; KeyButtonFunctionChanged gets the new parameter and the backup only when
            // SetKeyButtonFunction reports success.
            if (!_currentDevice.CurrentButton.CompareFunction(bp) && _currentDevice.SetKeyButtonFunction(bp, true))
                KeyButtonFunctionChanged(bp, buttonParamBackup);
        }


        /// <summary>
        /// Rebuilds the whole item list with texts in the current language; each item's ID is its
        /// enum value and items are added in enum order, so list index and ID are the same number.
        /// </summary>
        private void LanguageChanged()
        {
            var itemsSource = new List<MenuItemData>();
            itemsSource.Add(new MenuItemData((int)MultiMedia.VolumeUp, LangLibrary.Language.GetText(LangKey.VolumeUp)));
            itemsSource.Add(new MenuItemData((int)MultiMedia.VolumeDown, LangLibrary.Language.GetText(LangKey.VolumeDown)));
            itemsSource.Add(new MenuItemData((int)MultiMedia.Mute, LangLibrary.Language.GetText(LangKey.Mute)));
            itemsSource.Add(new MenuItemData((int)MultiMedia.MicroPhoneVolumeUp, LangLibrary.Language.GetText(LangKey.MicVolumeUp), false));
            itemsSource.Add(new MenuItemData((int)MultiMedia.MicroPhoneVolumeDown, LangLibrary.Language.GetText(LangKey.MicVolumeDown), false));
            itemsSource.Add(new MenuItemData((int)MultiMedia.MicroPhoneMute, LangLibrary.Language.GetText(LangKey.MicMute), false));
            itemsSource.Add(new MenuItemData((int)MultiMedia.PlayPause, LangLibrary.Language.GetText(LangKey.PlayPause)));
            itemsSource.Add(new MenuItemData((int)MultiMedia.Stop, LangLibrary.Language.GetText(LangKey.Stop)));
            itemsSource.Add(new MenuItemData((int)MultiMedia.Presong, LangLibrary.Language.GetText(LangKey.Presong)));
            itemsSource.Add(new MenuItemData((int)MultiMedia.NextSong, LangLibrary.Language.GetText(LangKey.Nextsong)));
            itemsSource.Add(new MenuItemData((int)MultiMedia.BrightnessUp, LangLibrary.Language.GetText(LangKey.BrightnessUp)));
            itemsSource.Add(new MenuItemData((int)MultiMedia.BrightnessDown, LangLibrary.Language.GetText(LangKey.BrightnessDown)));
            itemsSource.Add(new MenuItemData((int)MultiMedia.Calculator, LangLibrary.Language.GetText(LangKey.Calculator)));
            itemsSource.Add(new MenuItemData((int)MultiMedia.EMail, LangLibrary.Language.GetText(LangKey.EMail)));
            // A new ItemsSource replaces the list's items and its selection, so icons and the
            // selected row are set again below.
            lvFunctionDetail.ItemsSource = itemsSource;
            // Icons must be set on the new item objects, which ThemeChanged reaches through
            // ItemsSource.
            ThemeChanged();
            // Setting SelectedIndex from code does not pass through the mouse handler, so
            // restoring the row never writes to the device.
            lvFunctionDetail.SelectedIndex = _selectedId;
        }

        /// <summary>
        /// Only the dark mode is tested; every other mode takes the light branch, which uses
        /// _Light_Normal images but the same hover images as dark.
        /// </summary>
        private void ThemeChanged()
        {
            if (Global.theme.Mode == ThemeColorIndex.DarkColor)
            {
                lvFunctionDetail.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_WHITE);
                // The pattern match skips the icon work when ItemsSource is not a MenuItemData
                // list, such as while it is still null.
                if (lvFunctionDetail.ItemsSource is List<MenuItemData> mi_Normal)
                {
                    foreach (var item in mi_Normal)
                    {
                        // File names do not always follow the enum names (PreSong, Email,
                        // MicroPhone_Mute), so paths cannot be built from the names; an item whose
                        // ID matches no branch keeps its images.
                        if (item.ID == (int)MultiMedia.VolumeUp)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/VolumeUp_Normal.png", "/Images/ButtonFunction/MultiMedia/VolumeUp_Hover.png");
                        else if (item.ID == (int)MultiMedia.VolumeDown)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/VolumeDown_Normal.png", "/Images/ButtonFunction/MultiMedia/VolumeDown_Hover.png");
                        else if (item.ID == (int)MultiMedia.Mute)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/Mute_Normal.png", "/Images/ButtonFunction/MultiMedia/Mute_Hover.png");
                        else if (item.ID == (int)MultiMedia.MicroPhoneVolumeUp)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/MicroPhoneVolumeUp_Normal.png", "/Images/ButtonFunction/MultiMedia/MicroPhoneVolumeUp_Hover.png");
                        else if (item.ID == (int)MultiMedia.MicroPhoneVolumeDown)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/MicroPhoneVolumeDown_Normal.png", "/Images/ButtonFunction/MultiMedia/MicroPhoneVolumeDown_Hover.png");
                        else if (item.ID == (int)MultiMedia.MicroPhoneMute)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/MicroPhone_Mute_Normal.png", "/Images/ButtonFunction/MultiMedia/MicroPhone_Mute_Hover.png");
                        else if (item.ID == (int)MultiMedia.PlayPause)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/PlayPause_Normal.png", "/Images/ButtonFunction/MultiMedia/PlayPause_Hover.png");
                        else if (item.ID == (int)MultiMedia.Stop)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/Stop_Normal.png", "/Images/ButtonFunction/MultiMedia/Stop_Hover.png");
                        else if (item.ID == (int)MultiMedia.Presong)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/PreSong_Normal.png", "/Images/ButtonFunction/MultiMedia/PreSong_Hover.png");
                        else if (item.ID == (int)MultiMedia.NextSong)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/NextSong_Normal.png", "/Images/ButtonFunction/MultiMedia/NextSong_Hover.png");
                        else if (item.ID == (int)MultiMedia.BrightnessUp)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/BrightnessUp_Normal.png", "/Images/ButtonFunction/MultiMedia/BrightnessUp_Hover.png");
                        else if (item.ID == (int)MultiMedia.BrightnessDown)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/BrightnessDown_Normal.png", "/Images/ButtonFunction/MultiMedia/BrightnessDown_Hover.png");
                        else if (item.ID == (int)MultiMedia.Calculator)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/Calculator_Normal.png", "/Images/ButtonFunction/MultiMedia/Calculator_Hover.png");
                        else if (item.ID == (int)MultiMedia.EMail)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/Email_Normal.png", "/Images/ButtonFunction/MultiMedia/Email_Hover.png");
                    }
                }
            }
            else
            {
                // Any mode other than dark gets black text.
                lvFunctionDetail.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_BLACK);
                if (lvFunctionDetail.ItemsSource is List<MenuItemData> mi_Light)
                {
                    foreach (var item in mi_Light)
                    {
                        // Same ID-to-image mapping as the dark branch, with _Light_Normal files
                        // for the normal state.
                        if (item.ID == (int)MultiMedia.VolumeUp)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/VolumeUp_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/VolumeUp_Hover.png");
                        else if (item.ID == (int)MultiMedia.VolumeDown)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/VolumeDown_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/VolumeDown_Hover.png");
                        else if (item.ID == (int)MultiMedia.Mute)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/Mute_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/Mute_Hover.png");
                        else if (item.ID == (int)MultiMedia.MicroPhoneVolumeUp)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/MicroPhoneVolumeUp_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/MicroPhoneVolumeUp_Hover.png");
                        else if (item.ID == (int)MultiMedia.MicroPhoneVolumeDown)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/MicroPhoneVolumeDown_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/MicroPhoneVolumeDown_Hover.png");
                        else if (item.ID == (int)MultiMedia.MicroPhoneMute)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/MicroPhone_Mute_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/MicroPhone_Mute_Hover.png");
                        else if (item.ID == (int)MultiMedia.PlayPause)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/PlayPause_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/PlayPause_Hover.png");
                        else if (item.ID == (int)MultiMedia.Stop)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/Stop_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/Stop_Hover.png");
                        else if (item.ID == (int)MultiMedia.Presong)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/PreSong_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/PreSong_Hover.png");
                        else if (item.ID == (int)MultiMedia.NextSong)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/NextSong_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/NextSong_Hover.png");
                        else if (item.ID == (int)MultiMedia.BrightnessUp)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/BrightnessUp_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/BrightnessUp_Hover.png");
                        else if (item.ID == (int)MultiMedia.BrightnessDown)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/BrightnessDown_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/BrightnessDown_Hover.png");
                        else if (item.ID == (int)MultiMedia.Calculator)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/Calculator_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/Calculator_Hover.png");
                        else if (item.ID == (int)MultiMedia.EMail)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/Email_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/Email_Hover.png");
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
        /// Resyncs the page with the device's current button: it stores a fresh backup, which the
        /// mouse handler copies from and reports as the old value, then maps the stored code to a
        /// row. When there is no current button it returns at once and keeps the earlier backup and
        /// selection.
        /// </summary>
        public override void ReLoad()
        {
            if (_currentDevice.CurrentButton == null) return;
            buttonParamBackup = new KeyButtonParamBase(_currentDevice);
            buttonParamBackup.Copy(_currentDevice.CurrentButton);
            // Reset first so that a button with another FunctionId, or with an unknown code, ends
            // with no row selected.
            _selectedId = -1;
            if (_currentDevice.CurrentButton.FunctionId == 8)
            {
                // Joins byte 0 as the high byte and byte 1 as the low byte, the reverse of the
                // mouse handler's encoding: bytes 00 E9 give 0xE9, and bytes 01 92 give 0x192.
                // Data must hold at least two bytes.
                int cmd = _currentDevice.CurrentButton.Data[0] << 8 | _currentDevice.CurrentButton.Data[1];
                switch (cmd)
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
                    case 0xFF01:
                        _selectedId = (int)MultiMedia.MicroPhoneVolumeUp;
                        break;
                    case 0xFF02:
                        _selectedId = (int)MultiMedia.MicroPhoneVolumeDown;
                        break;
                    case 0xFF03:
                        _selectedId = (int)MultiMedia.MicroPhoneMute;
                        break;
                    case 0x192:
                        _selectedId = (int)MultiMedia.Calculator;
                        break;
                    case 0x18A:
                        _selectedId = (int)MultiMedia.EMail;
                        break;
                    // Codes that this page does not write leave _selectedId at -1.
                    default:
                        break;
                }
            }
            // Setting the index from code does not pass through the mouse handler, so reloading
            // never writes to the device.
            lvFunctionDetail.SelectedIndex = _selectedId;
        }
    }
}
