/*
 * Lets the user assign one of twelve multimedia functions to the device's current button by
 * picking an entry in a list. ReLoad backs up the current button and turns its two data bytes into
 * the list index to preselect. A mouse release on the list turns the picked index back into a byte
 * pair and a localized name, and writes that to the device only if it differs from what the button
 * already has. The list is rebuilt with localized names and themed icons whenever the language or
 * theme changes, and the remembered index is applied again afterward. Global and shared list
 * events are attached on Loaded and removed on Unloaded.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using BelteTor;
using LangLibrary;

namespace CaldeLor.Pages.FunctionMenu
{
    /// <summary>
    /// MenuMultiMediaJmKeyboard.xaml 的交互逻辑
    /// </summary>
    public partial class MenuMultiMediaJmKeyboard : MenuBase
    {
        // 上一次选择的条目
        private int _selectedId = -1;

        /// <summary>
        /// Only per-instance setup happens here; the subscriptions to static events wait for
        /// Loaded, so the page is not reachable from those events before it is shown or after it is
        /// unloaded.
        /// </summary>
        public MenuMultiMediaJmKeyboard(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();

            // InitParam runs after InitializeComponent, so the named controls such as
            // lvFunctionDetail already exist when the device and window are stored.
            InitParam(mainWindow, device);
            InitPage();

            // Loaded and Unloaded can fire more than once if the page is removed and added again,
            // and each pair of handlers adds and removes the same delegates.
            Loaded += MenuMultiMedia_Loaded;
            Unloaded += MenuMultiMedia_Unloaded;
        }

        /// <summary>
        /// Calls both refresh handlers once before subscribing, so the list shows the current
        /// language, theme and selection even if neither setting changes while the page is open.
        /// </summary>
        private void MenuMultiMedia_Loaded(object sender, RoutedEventArgs e)
        {
            // 语言变更处理函数
            LanguageChanged();
            // 主题变更处理函数
            ThemeChanged();

            // 向Global中注册语言更改事件
            Global.LanguageChanged += LanguageChanged;
            // Global's events are static, so each subscription added here keeps this page
            // referenced until the matching removal in MenuMultiMedia_Unloaded runs.
            Global.ThemeChanged += ThemeChanged;

            lvFunctionDetail.SelectionChanged += LvFunctionDetail_SelectionChanged;

            // This event is shared by list views across pages, so LvMouseLeftButtonDownEvent has
            // to check which list raised it.
            ControlEventSetter.lvMouseButtonEvent += LvMouseLeftButtonDownEvent;
        }

        /// <summary>
        /// Removes exactly the handlers added in MenuMultiMedia_Loaded; a handler left attached
        /// would still refresh or write settings while the page is hidden.
        /// </summary>
        private void MenuMultiMedia_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;
            lvFunctionDetail.SelectionChanged -= LvFunctionDetail_SelectionChanged;

            ControlEventSetter.lvMouseButtonEvent -= LvMouseLeftButtonDownEvent;
        }

        /// <summary>
        /// Builds a new multimedia setting from the clicked row and sends it to the device. The row
        /// index is cast straight to MultiMedia, so the list built in LanguageChanged must keep the
        /// enum's order.
        /// </summary>
        public void LvMouseLeftButtonDownEvent(object sender, MouseButtonEventArgs e)
        {
            // Ignores events from any other ListView that raises the shared event.
            if (!(sender is ListView lv) || lv != lvFunctionDetail) return;

            // Acts only on the button release, which happens after the click has already updated
            // SelectedIndex.
            if (e.ButtonState == MouseButtonState.Released)
            {
                // 获取ListView控件当前选择的条目下标
                int selectedId = lv.SelectedIndex;
                // With no row selected there is nothing to assign, so the device is left
                // untouched.
                if (selectedId == -1) return;

                // Starts from the backup taken in ReLoad rather than the live button, so the
                // comparison and the change notice below measure against the state the page opened
                // with.
                KeyButtonParamBase keyButtonParam = new KeyButtonParamBase(_currentDevice);
                keyButtonParam.Copy(buttonParamBackup);
                keyButtonParam.IsCustom = true;
                // A fresh zeroed buffer means only the bytes set in the case below are nonzero.
                // The single-code functions leave Data[0] at zero, and ReLoad depends on that when
                // it rebuilds the value.
                keyButtonParam.Data = new byte[5];

                // Each case writes the same two-byte pair that ReLoad recognizes, so an assignment
                // made here is preselected the next time the page loads.
                switch ((MultiMedia)selectedId)
                {
                    case MultiMedia.VolumeUp:
                        {
                            keyButtonParam.Data[1] = 0xE9;
                            keyButtonParam.Name = LangLibrary.Language.GetText(LangKey.M1);
                            break;
                        }
                    case MultiMedia.VolumeDown:
                        {
                            keyButtonParam.Data[1] = 0xEA;
                            keyButtonParam.Name = LangLibrary.Language.GetText(LangKey.M2);
                            break;
                        }
                    case MultiMedia.Mute:
                        {
                            keyButtonParam.Data[1] = 0xE2;
                            keyButtonParam.Name = LangLibrary.Language.GetText(LangKey.M3);
                            break;
                        }
                    // The three microphone entries use 0xFF as the high byte, which ReLoad reads
                    // as 0xFF01 to 0xFF03 and maps to indexes 3 to 5.
                    case MultiMedia.MicroPhoneVolumeUp:
                        {
                            keyButtonParam.Data[0] = 0xFF;
                            keyButtonParam.Data[1] = 0x01;
                            keyButtonParam.Name = LangLibrary.Language.GetText(LangKey.M4);
                            break;
                        }
                    case MultiMedia.MicroPhoneVolumeDown:
                        {
                            keyButtonParam.Data[0] = 0xFF;
                            keyButtonParam.Data[1] = 0x02;
                            keyButtonParam.Name = LangLibrary.Language.GetText(LangKey.M5);
                            break;
                        }
                    case MultiMedia.MicroPhoneMute:
                        {
                            keyButtonParam.Data[0] = 0xFF;
                            keyButtonParam.Data[1] = 0x03;
                            keyButtonParam.Name = LangLibrary.Language.GetText(LangKey.M6);
                            break;
                        }
                    case MultiMedia.PlayPause:
                        {
                            keyButtonParam.Data[1] = 0xCD;
                            keyButtonParam.Name = LangLibrary.Language.GetText(LangKey.M7);
                            break;
                        }
                    case MultiMedia.Stop:
                        {
                            keyButtonParam.Data[1] = 0xB7;
                            keyButtonParam.Name = LangLibrary.Language.GetText(LangKey.M8);
                            break;
                        }
                    case MultiMedia.Presong:
                        {
                            keyButtonParam.Data[1] = 0xB6;
                            keyButtonParam.Name = LangLibrary.Language.GetText(LangKey.M9);
                            break;
                        }
                    case MultiMedia.NextSong:
                        {
                            keyButtonParam.Data[1] = 0xB5;
                            keyButtonParam.Name = LangLibrary.Language.GetText(LangKey.M10);
                            break;
                        }
                    // The Calculator and EMail entries use 0x01 as the high byte; for example 0x01
                    // and 0x92 combine in ReLoad to 0x192, which maps back to index 10.
                    case MultiMedia.Calculator:
                        {
                            keyButtonParam.Data[0] = 0x01;
                            keyButtonParam.Data[1] = 0x92;
                            keyButtonParam.Name = LangLibrary.Language.GetText(LangKey.M11);
                            break;
                        }
                    case MultiMedia.EMail:
                        {
                            keyButtonParam.Data[0] = 0x01;
                            keyButtonParam.Data[1] = 0x8A;
                            keyButtonParam.Name = LangLibrary.Language.GetText(LangKey.M12);
                            break;
                        }
                    default:
                        break;
                }
                // The function id is set after the switch, so every path, the default one
                // included, is tagged as a multimedia assignment.
                keyButtonParam.FunctionId = (byte)KeyButtonFunctionId.Multimedia;

                // 数据有更改时，刷新UI
                if (!_currentDevice.CurrentButton.CompareFunction(keyButtonParam))
                {
                    // 设置键值
                    if (_currentDevice.SetKeyButtonFunction(keyButtonParam, true))
                    {
                        // 当修改操作成功时，通知Main窗口刷新UI
                        KeyButtonFunctionChanged(keyButtonParam, buttonParamBackup);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the list's items with names in the current language. The third constructor
        /// argument is false for the three microphone entries (IDs 3 to 5) and true for the rest.
        /// </summary>
        private void LanguageChanged()
        {
            // Each ID equals the item's position and the matching MultiMedia value; ThemeChanged
            // finds icons by ID, and the click handler and ReLoad work by position.
            var items = new List<MenuItemData>
            {
                new MenuItemData(0, LangLibrary.Language.GetText(LangKey.M1), true),
                new MenuItemData(1, LangLibrary.Language.GetText(LangKey.M2), true),
                new MenuItemData(2, LangLibrary.Language.GetText(LangKey.M3), true),
                new MenuItemData(3, LangLibrary.Language.GetText(LangKey.M4), false),
                new MenuItemData(4, LangLibrary.Language.GetText(LangKey.M5), false),
                new MenuItemData(5, LangLibrary.Language.GetText(LangKey.M6), false),
                new MenuItemData(6, LangLibrary.Language.GetText(LangKey.M7), true),
                new MenuItemData(7, LangLibrary.Language.GetText(LangKey.M8), true),
                new MenuItemData(8, LangLibrary.Language.GetText(LangKey.M9), true),
                new MenuItemData(9, LangLibrary.Language.GetText(LangKey.M10), true),
                new MenuItemData(10, LangLibrary.Language.GetText(LangKey.M11), true),
                new MenuItemData(11, LangLibrary.Language.GetText(LangKey.M12), true)
            };

            // Assigning a new list creates new MenuItemData objects without icons and clears the
            // previous selection, which is why the theme is applied again and the selection
            // restored next.
            lvFunctionDetail.ItemsSource = items;
            // Must run after ItemsSource is replaced, because ThemeChanged only updates items it
            // finds in the current ItemsSource.
            ThemeChanged();

            // Restores the row chosen in ReLoad; -1 leaves no row selected.
            lvFunctionDetail.SelectedIndex = _selectedId;
        }

        // 亮暗色主题变更
        private void ThemeChanged()
        {
            // Dark mode uses white text and the plain Normal icons; any other mode uses black text
            // and the _Light_Normal icons. Both modes share the same Hover icons.
            if (Global.theme.Mode == UiLibrary.ThemeColorIndex.Dark)
            {
                lvFunctionDetail.Foreground = new SolidColorBrush(Global.COLOR_WHITE);

                // If ItemsSource is not yet a List of MenuItemData, only the foreground brush
                // changes and no icons are set.
                if (lvFunctionDetail.ItemsSource is List<MenuItemData> items)
                {
                    foreach (var item in items)
                    {
                        // Items are matched by ID rather than position; an ID outside 0 to 11
                        // keeps whatever icon it already had.
                        if (item.ID == 0)
                        {
                            item.SetImage("/Images/ButtonFunction/MultiMedia/VolumeUp_Normal.png", "/Images/ButtonFunction/MultiMedia/VolumeUp_Hover.png");
                        }
                        else if (item.ID == 1)
                        {
                            item.SetImage("/Images/ButtonFunction/MultiMedia/VolumeDown_Normal.png", "/Images/ButtonFunction/MultiMedia/VolumeDown_Hover.png");
                        }
                        else if (item.ID == 2)
                        {
                            item.SetImage("/Images/ButtonFunction/MultiMedia/Mute_Normal.png", "/Images/ButtonFunction/MultiMedia/Mute_Hover.png");
                        }
                        else if (item.ID == 3)
                        {
                            item.SetImage("/Images/ButtonFunction/MultiMedia/MicroPhoneVolumeUp_Normal.png", "/Images/ButtonFunction/MultiMedia/MicroPhoneVolumeUp_Hover.png");
                        }
                        else if (item.ID == 4)
                        {
                            item.SetImage("/Images/ButtonFunction/MultiMedia/MicroPhoneVolumeDown_Normal.png", "/Images/ButtonFunction/MultiMedia/MicroPhoneVolumeDown_Hover.png");
                        }
                        else if (item.ID == 5)
                        {
                            item.SetImage("/Images/ButtonFunction/MultiMedia/MicroPhone_Mute_Normal.png", "/Images/ButtonFunction/MultiMedia/MicroPhone_Mute_Hover.png");
                        }
                        else if (item.ID == 6)
                        {
                            item.SetImage("/Images/ButtonFunction/MultiMedia/PlayPause_Normal.png", "/Images/ButtonFunction/MultiMedia/PlayPause_Hover.png");
                        }
                        else if (item.ID == 7)
                        {
                            item.SetImage("/Images/ButtonFunction/MultiMedia/Stop_Normal.png", "/Images/ButtonFunction/MultiMedia/Stop_Hover.png");
                        }
                        else if (item.ID == 8)
                        {
                            item.SetImage("/Images/ButtonFunction/MultiMedia/PreSong_Normal.png", "/Images/ButtonFunction/MultiMedia/PreSong_Hover.png");
                        }
                        else if (item.ID == 9)
                        {
                            item.SetImage("/Images/ButtonFunction/MultiMedia/NextSong_Normal.png", "/Images/ButtonFunction/MultiMedia/NextSong_Hover.png");
                        }
                        else if (item.ID == 10)
                        {
                            item.SetImage("/Images/ButtonFunction/MultiMedia/Calculator_Normal.png", "/Images/ButtonFunction/MultiMedia/Calculator_Hover.png");
                        }
                        else if (item.ID == 11)
                        {
                            item.SetImage("/Images/ButtonFunction/MultiMedia/Email_Normal.png", "/Images/ButtonFunction/MultiMedia/Email_Hover.png");
                        }
                    }
                }
            }
            else
            {
                lvFunctionDetail.Foreground = new SolidColorBrush(Global.COLOR_BLACK);

                // Same ID-to-icon mapping as the dark branch, using the light Normal images.
                if (lvFunctionDetail.ItemsSource is List<MenuItemData> items)
                {
                    foreach (var item in items)
                    {
                        if (item.ID == 0)
                        {
                            item.SetImage("/Images/ButtonFunction/MultiMedia/VolumeUp_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/VolumeUp_Hover.png");
                        }
                        else if (item.ID == 1)
                        {
                            item.SetImage("/Images/ButtonFunction/MultiMedia/VolumeDown_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/VolumeDown_Hover.png");
                        }
                        else if (item.ID == 2)
                        {
                            item.SetImage("/Images/ButtonFunction/MultiMedia/Mute_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/Mute_Hover.png");
                        }
                        else if (item.ID == 3)
                        {
                            item.SetImage("/Images/ButtonFunction/MultiMedia/MicroPhoneVolumeUp_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/MicroPhoneVolumeUp_Hover.png");
                        }
                        else if (item.ID == 4)
                        {
                            item.SetImage("/Images/ButtonFunction/MultiMedia/MicroPhoneVolumeDown_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/MicroPhoneVolumeDown_Hover.png");
                        }
                        else if (item.ID == 5)
                        {
                            item.SetImage("/Images/ButtonFunction/MultiMedia/MicroPhone_Mute_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/MicroPhone_Mute_Hover.png");
                        }
                        else if (item.ID == 6)
                        {
                            item.SetImage("/Images/ButtonFunction/MultiMedia/PlayPause_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/PlayPause_Hover.png");
                        }
                        else if (item.ID == 7)
                        {
                            item.SetImage("/Images/ButtonFunction/MultiMedia/Stop_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/Stop_Hover.png");
                        }
                        else if (item.ID == 8)
                        {
                            item.SetImage("/Images/ButtonFunction/MultiMedia/PreSong_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/PreSong_Hover.png");
                        }
                        else if (item.ID == 9)
                        {
                            item.SetImage("/Images/ButtonFunction/MultiMedia/NextSong_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/NextSong_Hover.png");
                        }
                        else if (item.ID == 10)
                        {
                            item.SetImage("/Images/ButtonFunction/MultiMedia/Calculator_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/Calculator_Hover.png");
                        }
                        else if (item.ID == 11)
                        {
                            item.SetImage("/Images/ButtonFunction/MultiMedia/Email_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/Email_Hover.png");
                        }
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
        /// Called to sync the page with the device's current button. It saves a copy for later
        /// comparison and works out which row should be selected. If there is no current button,
        /// the backup, the remembered index and the selection are all left unchanged.
        /// </summary>
        public override void ReLoad()
        {
            if (_currentDevice.CurrentButton != null)
            {
                // 备份按键设置
                buttonParamBackup = new KeyButtonParamBase(_currentDevice);
                // This backup is the baseline the click handler copies from and passes to
                // KeyButtonFunctionChanged.
                buttonParamBackup.Copy(_currentDevice.CurrentButton);

                // Reset first, so any non-multimedia function, or a byte pair that matches no
                // case, ends with no row selected.
                _selectedId = -1;
                if (_currentDevice.CurrentButton.FunctionId == (byte)KeyButtonFunctionId.Multimedia)
                {
                    // Joins the first two data bytes into one value with Data[0] as the high byte.
                    // For example 0xFF and 0x02 give 0xFF02 (index 4), and 0x00 and 0xE9 give 0xE9
                    // (index 0).
                    var dat = (_currentDevice.CurrentButton.Data[0] << 8) | _currentDevice.CurrentButton.Data[1];

                    // The case order here differs from the list order, so each value is mapped to
                    // its index explicitly. The indexes must match the positions in
                    // LanguageChanged and the MultiMedia enum.
                    switch (dat)
                    {
                        case 0xE9:
                            {
                                _selectedId = 0;
                                break;
                            }
                        case 0xEA:
                            {
                                _selectedId = 1;
                                break;
                            }
                        case 0xE2:
                            {
                                _selectedId = 2;
                                break;
                            }
                        case 0xCD:
                            {
                                _selectedId = 6;
                                break;
                            }
                        case 0xB7:
                            {
                                _selectedId = 7;
                                break;
                            }
                        case 0xB6:
                            {
                                _selectedId = 8;
                                break;
                            }
                        case 0xB5:
                            {
                                _selectedId = 9;
                                break;
                            }
                        case 0xFF01:
                            {
                                _selectedId = 3;
                                break;
                            }
                        case 0xFF02:
                            {
                                _selectedId = 4;
                                break;
                            }
                        case 0xFF03:
                            {
                                _selectedId = 5;
                                break;
                            }
                        case 0x192:
                            {
                                _selectedId = 10;
                                break;
                            }
                        case 0x18A:
                            {
                                _selectedId = 11;
                                break;
                            }
                    }
                }

                // Setting the index here selects the row at once; LanguageChanged applies
                // _selectedId again whenever it rebuilds the list.
                lvFunctionDetail.SelectedIndex = _selectedId;
            }
        }

        /// <summary>
        /// The members are numbered 0 to 11 in list order, so a SelectedIndex can be cast to this
        /// type directly; adding or reordering members needs the same change in LanguageChanged,
        /// ThemeChanged and ReLoad.
        /// </summary>
        private enum MultiMedia
        {
            VolumeUp = 0,
            VolumeDown,
            Mute,
            MicroPhoneVolumeUp,
            MicroPhoneVolumeDown,
            MicroPhoneMute,
            PlayPause,
            Stop,
            Presong,
            NextSong,
            Calculator,
            EMail,
        }
    }
}
