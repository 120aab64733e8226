/*
 * Lets the user assign one of fourteen media functions to the device's current key button by
 * picking it from a localized, themed list. ReLoad copies the current button into a backup and
 * turns its first two data bytes back into a list index, which it stores in _selectedId and
 * selects. LanguageChanged rebuilds the list, applies theme images and reapplies that index.
 * Releasing the mouse over an item builds a new parameter from the backup, writes that function's
 * code bytes and name, and sends it to the device. When the device accepts it, the page reports
 * the change together with the backup. List indexes, enum values and item IDs must stay equal,
 * because each step converts freely between them.
 */
using BelteTor;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace CaldeLor.Pages.FunctionMenu
{
    /// <summary>
    /// MenuMultiMediaJm.xaml 的交互逻辑
    /// </summary>
    public partial class MenuMultiMediaJm : MenuBase
    {
        /// <summary>
        /// Index to select in the list, or -1 for none. ReLoad sets it from the button's stored
        /// code, and LanguageChanged applies it again after it replaces the items.
        /// </summary>
        int _selectedId = -1;

        /// <summary>
        /// 枚举值只能从0开始，并且和显示列表的顺序一致（尽量一致），不能有空洞。
        /// </summary>
        enum MultiMedia
        {
            /// <summary>
            /// These values are cast directly to and from ListView.SelectedIndex and are also the
            /// MenuItemData IDs that ThemeChanged matches on. Reordering either the enum or the
            /// list would assign and highlight the wrong function.
            /// </summary>
            VolumeUp = 0,
            VolumeDown = 1,
            Mute = 2,
            MicroPhoneVolumeUp = 3,
            MicroPhoneVolumeDown = 4,
            MicroPhoneMute = 5,
            PlayPause = 6,
            Stop = 7,
            Presong = 8,
            NextSong = 9,
            BrightnessUp = 10,
            BrightnessDown = 11,
            Calculator = 12,
            EMail = 13
        }

        /// <summary>
        /// The list control has to exist before any handler touches it, so InitializeComponent runs
        /// first. Event subscriptions wait for Loaded so that they are tied to the page's time on
        /// screen.
        /// </summary>
        public MenuMultiMediaJm(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();

            InitParam(mainWindow, device);

            InitPage();

            // Loaded and Unloaded pair every subscription with its removal, so a page that is
            // shown again does not add duplicate handlers.
            this.Loaded += MenuMultiMedia_Loaded;
            this.Unloaded += MenuMultiMedia_Unloaded;
        }


        /// <summary>
        /// Brings the list up to the current language and theme before listening for later changes.
        /// LanguageChanged also calls ThemeChanged itself, so the items carry images whichever call
        /// runs.
        /// </summary>
        private void MenuMultiMedia_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageChanged();
            ThemeChanged();

            // These are global events, so the page stays referenced by them and keeps reacting
            // until Unloaded removes the handlers.
            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;

            lvFunctionDetail.SelectionChanged += LvFunctionDetail_SelectionChanged;

            //主列表双击鼠标按键的响应事件
            ControlEventSetter.lvMouseButtonEvent += LvMouseLeftButtonDownEvent;
        }

        /// <summary>
        /// Removes exactly the handlers that Loaded added. Without this, a page that is off screen
        /// would still rebuild its list and assign functions.
        /// </summary>
        private void MenuMultiMedia_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;

            lvFunctionDetail.SelectionChanged -= LvFunctionDetail_SelectionChanged;

            //取消主列表双击鼠标按键的响应事件
            ControlEventSetter.lvMouseButtonEvent -= LvMouseLeftButtonDownEvent;
        }


        /// <summary>
        /// 功能列表中鼠标按键事件（不同页面，对应的列表有不同的处理方式）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void LvMouseLeftButtonDownEvent(object sender, MouseButtonEventArgs e)
        {
            // The mouse event is shared with other pages' lists, so only events coming from this
            // page's own list are handled here.
            ListView lv = sender as ListView;
            if (lv == null || lv != lvFunctionDetail) return;

            //松开按键时进行动作。
            if (e.ButtonState != MouseButtonState.Released)
                return;

            //此刻选中的子菜单。
            int sel = lv.SelectedIndex;
            // A release with nothing selected, for example on empty space in the list, does
            // nothing.
            if (-1 == sel) return;

            // The new parameter starts as a copy of the backup taken in ReLoad, so it keeps every
            // setting except the fields overwritten below. The backup itself is left unchanged so
            // it can be passed on as the previous state.
            KeyButtonParamBase kbp = new KeyButtonParamBase(_currentDevice);
            kbp.Copy(buttonParamBackup);
            kbp.IsCustom = true;
            // Every function is encoded in a fresh five-byte array. Only bytes 0 and 1 are set,
            // and the rest stay zero. ReLoad reads the same two bytes back as a single number, so
            // the values written here must match the cases there.
            kbp.Data = new byte[5] { 0x00, 0x00, 0x00, 0x00, 0x00 };
            // The cast works only because list position equals enum value. For example, a selected
            // index of 6 becomes PlayPause, which writes 0xCD into byte 1 and leaves byte 0 at
            // zero.
            switch ((MultiMedia)sel)
            {
                case MultiMedia.VolumeUp:
                    kbp.Data[1] = 0xE9;
                    kbp.Name = LangLibrary.Language.GetText(LangLibrary.LangKey.MultiMediaController_VolumeUp);
                    break;
                case MultiMedia.VolumeDown:
                    kbp.Data[1] = 0xEA;
                    kbp.Name = LangLibrary.Language.GetText(LangLibrary.LangKey.MultiMediaController_VolumeDowm);
                    break;
                case MultiMedia.Mute:
                    kbp.Data[1] = 0xE2;
                    kbp.Name = LangLibrary.Language.GetText(LangLibrary.LangKey.MultiMediaController_Mute);
                    break;

                case MultiMedia.MicroPhoneVolumeUp:
                    // The microphone entries are the ones that use a high byte of 0xFF. ReLoad
                    // therefore sees them as 0xFF01, 0xFF02 and 0xFF03.
                    kbp.Data[0] = 0xFF;
                    kbp.Data[1] = 0x01;
                    kbp.Name = LangLibrary.Language.GetText(LangLibrary.LangKey.MultiMediaController_MicroPhoneVolumeUp);
                    break;
                case MultiMedia.MicroPhoneVolumeDown:
                    kbp.Data[0] = 0xFF;
                    kbp.Data[1] = 0x02;
                    kbp.Name = LangLibrary.Language.GetText(LangLibrary.LangKey.MultiMediaController_MicroPhoneVolumeDown);
                    break;
                case MultiMedia.MicroPhoneMute:
                    kbp.Data[0] = 0xFF;
                    kbp.Data[1] = 0x03;
                    kbp.Name = LangLibrary.Language.GetText(LangLibrary.LangKey.MultiMediaController_MicroPhoneMute);
                    break;

                case MultiMedia.PlayPause:
                    kbp.Data[1] = 0xCD;
                    kbp.Name = LangLibrary.Language.GetText(LangLibrary.LangKey.MultiMediaController_PlayPause);
                    break;
                case MultiMedia.Stop:
                    kbp.Data[1] = 0xB7;
                    kbp.Name = LangLibrary.Language.GetText(LangLibrary.LangKey.MultiMediaController_Stop);
                    break;
                case MultiMedia.Presong:
                    kbp.Data[1] = 0xB6;
                    kbp.Name = LangLibrary.Language.GetText(LangLibrary.LangKey.MultiMediaController_Presong);
                    break;
                case MultiMedia.NextSong:
                    kbp.Data[1] = 0xB5;
                    kbp.Name = LangLibrary.Language.GetText(LangLibrary.LangKey.MultiMediaController_NestSong);
                    break;

                case MultiMedia.BrightnessUp:
                    kbp.Data[1] = 0x6F;
                    kbp.Name = LangLibrary.Language.GetText(LangLibrary.LangKey.MultiMediaController_BrightnessUp);
                    break;
                case MultiMedia.BrightnessDown:
                    kbp.Data[1] = 0x70;
                    kbp.Name = LangLibrary.Language.GetText(LangLibrary.LangKey.MultiMediaController_BrightnessDown);
                    break;

                case MultiMedia.Calculator:
                    // Calculator and EMail use a high byte of 0x01. ReLoad reads them as 0x192 and
                    // 0x18A, which keeps them apart from the single-byte codes above.
                    kbp.Data[0] = 0x01;
                    kbp.Data[1] = 0x92;
                    kbp.Name = LangLibrary.Language.GetText(LangLibrary.LangKey.MultiMedia_Calculator);
                    break;
                case MultiMedia.EMail:
                    kbp.Data[0] = 0x01;
                    kbp.Data[1] = 0x8A;
                    kbp.Name = LangLibrary.Language.GetText(LangLibrary.LangKey.MultiMedia_Email);
                    break;
            }
            // The function ID marks this parameter as a media function. ReLoad checks this ID
            // before it tries to decode the data bytes.
            kbp.FunctionId = (int)KeyButtonFunctionIdV2.MultiMedia;

            //如果功能相同，不重复设置。
            if (_currentDevice.CurrentButton.CompareFunction(kbp))
                return;

            // If the device rejects the parameter, the method returns before reporting any change,
            // so nothing is announced for a function that was not set.
            if (false == _currentDevice.SetKeyButtonFunction(kbp, false))
            {
                return;
            }

            // Reports the change with both the new parameter and the state captured before it.
            KeyButtonFunctionChanged(kbp, buttonParamBackup);
        }

        /// <summary>
        /// Replaces the whole list because each display text is fetched once, when its item is
        /// built. Items are added in enum order so that each position matches its enum value.
        /// </summary>
        void LanguageChanged()
        {
            List<MenuItemData> items = new List<MenuItemData>();
            items.Add(new MenuItemData((int)MultiMedia.VolumeUp, LangLibrary.Language.GetText(LangLibrary.LangKey.MultiMediaController_VolumeUp), true));
            items.Add(new MenuItemData((int)MultiMedia.VolumeDown, LangLibrary.Language.GetText(LangLibrary.LangKey.MultiMediaController_VolumeDowm), true));
            items.Add(new MenuItemData((int)MultiMedia.Mute, LangLibrary.Language.GetText(LangLibrary.LangKey.MultiMediaController_Mute), true));

            items.Add(new MenuItemData((int)MultiMedia.MicroPhoneVolumeUp, LangLibrary.Language.GetText(LangLibrary.LangKey.MultiMediaController_MicroPhoneVolumeUp), true));
            items.Add(new MenuItemData((int)MultiMedia.MicroPhoneVolumeDown, LangLibrary.Language.GetText(LangLibrary.LangKey.MultiMediaController_MicroPhoneVolumeDown), true));
            items.Add(new MenuItemData((int)MultiMedia.MicroPhoneMute, LangLibrary.Language.GetText(LangLibrary.LangKey.MultiMediaController_MicroPhoneMute), true));

            items.Add(new MenuItemData((int)MultiMedia.PlayPause, LangLibrary.Language.GetText(LangLibrary.LangKey.MultiMediaController_PlayPause), true));
            items.Add(new MenuItemData((int)MultiMedia.Stop, LangLibrary.Language.GetText(LangLibrary.LangKey.MultiMediaController_Stop), true));
            items.Add(new MenuItemData((int)MultiMedia.Presong, LangLibrary.Language.GetText(LangLibrary.LangKey.MultiMediaController_Presong), true));
            items.Add(new MenuItemData((int)MultiMedia.NextSong, LangLibrary.Language.GetText(LangLibrary.LangKey.MultiMediaController_NestSong), true));
            // Both branches add both brightness entries and differ only in the third argument.
            // That keeps the item count at fourteen and leaves Calculator and EMail at indexes 12
            // and 13 for every device.
            if (_currentDevice is IMutiAppShortCut)
            {
                items.Add(new MenuItemData((int)MultiMedia.BrightnessUp, LangLibrary.Language.GetText(LangLibrary.LangKey.MultiMediaController_BrightnessUp), false));
                items.Add(new MenuItemData((int)MultiMedia.BrightnessDown, LangLibrary.Language.GetText(LangLibrary.LangKey.MultiMediaController_BrightnessDown), false));
            }
            else
            {
                items.Add(new MenuItemData((int)MultiMedia.BrightnessUp, LangLibrary.Language.GetText(LangLibrary.LangKey.MultiMediaController_BrightnessUp), true));
                items.Add(new MenuItemData((int)MultiMedia.BrightnessDown, LangLibrary.Language.GetText(LangLibrary.LangKey.MultiMediaController_BrightnessDown), true));
            }

            items.Add(new MenuItemData((int)MultiMedia.Calculator, LangLibrary.Language.GetText(LangLibrary.LangKey.MultiMedia_Calculator), true));
            items.Add(new MenuItemData((int)MultiMedia.EMail, LangLibrary.Language.GetText(LangLibrary.LangKey.MultiMedia_Email), true));

            // After the items are replaced, the new items have no images and the selection no
            // longer applies, so the next two lines restore both.
            lvFunctionDetail.ItemsSource = items;
            // ThemeChanged reads the items from ItemsSource, so it has to run after the assignment
            // above to give the new items their images.
            ThemeChanged();
            // Reapplies the index that ReLoad decoded. A value of -1 leaves nothing selected.
            lvFunctionDetail.SelectedIndex = _selectedId;
        }

        /// <summary>
        /// Sets the list text colour and every item's image pair from the current theme. Red mode
        /// uses white text with the plain normal images, and any other mode uses black text with
        /// the Light normal images. Both modes share the same hover images.
        /// </summary>
        void ThemeChanged()
        {
            if (Global.theme.Mode == UiLibrary.ThemeColorIndex.Red)
            {
                lvFunctionDetail.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                // Before LanguageChanged has run, ItemsSource is not a List<MenuItemData>, so only
                // the foreground changes.
                if (lvFunctionDetail.ItemsSource is List<MenuItemData> items)
                {
                    foreach (MenuItemData item in items)
                    {
                        //图片要另外设置。
                        if ((int)MultiMedia.VolumeUp == item.ID)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/VolumeUp_Normal.png", "/Images/ButtonFunction/MultiMedia/VolumeUp_Hover.png");
                        else if ((int)MultiMedia.VolumeDown == item.ID)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/VolumeDown_Normal.png", "/Images/ButtonFunction/MultiMedia/VolumeDown_Hover.png");
                        else if ((int)MultiMedia.Mute == item.ID)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/Mute_Normal.png", "/Images/ButtonFunction/MultiMedia/Mute_Hover.png");
                        else if ((int)MultiMedia.MicroPhoneVolumeUp == item.ID)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/MicroPhoneVolumeUp_Normal.png", "/Images/ButtonFunction/MultiMedia/MicroPhoneVolumeUp_Hover.png");
                        else if ((int)MultiMedia.MicroPhoneVolumeDown == item.ID)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/MicroPhoneVolumeDown_Normal.png", "/Images/ButtonFunction/MultiMedia/MicroPhoneVolumeDown_Hover.png");
                        else if ((int)MultiMedia.MicroPhoneMute == item.ID)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/MicroPhone_Mute_Normal.png", "/Images/ButtonFunction/MultiMedia/MicroPhone_Mute_Hover.png");
                        else if ((int)MultiMedia.PlayPause == item.ID)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/PlayPause_Normal.png", "/Images/ButtonFunction/MultiMedia/PlayPause_Hover.png");
                        else if ((int)MultiMedia.Stop == item.ID)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/Stop_Normal.png", "/Images/ButtonFunction/MultiMedia/Stop_Hover.png");
                        else if ((int)MultiMedia.Presong == item.ID)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/PreSong_Normal.png", "/Images/ButtonFunction/MultiMedia/PreSong_Hover.png");
                        else if ((int)MultiMedia.NextSong == item.ID)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/NextSong_Normal.png", "/Images/ButtonFunction/MultiMedia/NextSong_Hover.png");
                        else if ((int)MultiMedia.BrightnessUp == item.ID)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/BrightnessUp_Normal.png", "/Images/ButtonFunction/MultiMedia/BrightnessUp_Hover.png");
                        else if ((int)MultiMedia.BrightnessDown == item.ID)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/BrightnessDown_Normal.png", "/Images/ButtonFunction/MultiMedia/BrightnessDown_Hover.png");
                        else if ((int)MultiMedia.Calculator == item.ID)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/Calculator_Normal.png", "/Images/ButtonFunction/MultiMedia/Calculator_Hover.png");
                        else if ((int)MultiMedia.EMail == item.ID)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/Email_Normal.png", "/Images/ButtonFunction/MultiMedia/Email_Hover.png");
                    }
                }
            }
            else
            {
                lvFunctionDetail.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                // Items are matched by ID rather than by position, so an item whose ID is not one
                // of the enum values keeps the images it already had.
                if (lvFunctionDetail.ItemsSource is List<MenuItemData> items)
                {
                    foreach (MenuItemData item in items)
                    {
                        //图片要另外设置。
                        if ((int)MultiMedia.VolumeUp == item.ID)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/VolumeUp_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/VolumeUp_Hover.png");
                        else if ((int)MultiMedia.VolumeDown == item.ID)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/VolumeDown_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/VolumeDown_Hover.png");
                        else if ((int)MultiMedia.Mute == item.ID)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/Mute_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/Mute_Hover.png");
                        else if ((int)MultiMedia.MicroPhoneVolumeUp == item.ID)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/MicroPhoneVolumeUp_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/MicroPhoneVolumeUp_Hover.png");
                        else if ((int)MultiMedia.MicroPhoneVolumeDown == item.ID)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/MicroPhoneVolumeDown_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/MicroPhoneVolumeDown_Hover.png");
                        else if ((int)MultiMedia.MicroPhoneMute == item.ID)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/MicroPhone_Mute_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/MicroPhone_Mute_Hover.png");
                        else if ((int)MultiMedia.PlayPause == item.ID)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/PlayPause_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/PlayPause_Hover.png");
                        else if ((int)MultiMedia.Stop == item.ID)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/Stop_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/Stop_Hover.png");
                        else if ((int)MultiMedia.Presong == item.ID)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/PreSong_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/PreSong_Hover.png");
                        else if ((int)MultiMedia.NextSong == item.ID)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/NextSong_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/NextSong_Hover.png");
                        else if ((int)MultiMedia.BrightnessUp == item.ID)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/BrightnessUp_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/BrightnessUp_Hover.png");
                        else if ((int)MultiMedia.BrightnessDown == item.ID)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/BrightnessDown_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/BrightnessDown_Hover.png");
                        else if ((int)MultiMedia.Calculator == item.ID)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/Calculator_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/Calculator_Hover.png");
                        else if ((int)MultiMedia.EMail == item.ID)
                            item.SetImage("/Images/ButtonFunction/MultiMedia/Email_Light_Normal.png", "/Images/ButtonFunction/MultiMedia/Email_Hover.png");
                    }
                }
            }
        }

        void InitPage()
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
        /// Re-reads the device's current button so the page starts from its present state. If there
        /// is no current button, both the backup and the selection keep their previous values.
        /// </summary>
        public override void ReLoad()
        {
            if (_currentDevice.CurrentButton != null)
            {
                // The backup is a separate copy, so later edits made through the click handler do
                // not alter the state that gets reported as the previous one.
                buttonParamBackup = new KeyButtonParamBase(_currentDevice);
                buttonParamBackup.Copy(_currentDevice.CurrentButton);

                // Reset first, so that a button with any other function, or with an unrecognized
                // code, ends up with no list selection.
                _selectedId = -1;
                if (_currentDevice.CurrentButton.FunctionId == (int)KeyButtonFunctionIdV2.MultiMedia)
                {
                    // The shift binds tighter than the OR, so byte 0 becomes the high byte and
                    // byte 1 the low byte. For example, bytes 0xFF and 0x02 give 0xFF02, which is
                    // MicroPhoneVolumeDown, while bytes 0x00 and 0xE9 give 0xE9. Data must
                    // therefore hold at least two bytes.
                    int code = _currentDevice.CurrentButton.Data[0] << 8 | _currentDevice.CurrentButton.Data[1];
                    switch (code)
                    {
                        // Each case undoes one encoding from the click handler, with the cases
                        // grouped by code width rather than in list order. A code added there
                        // needs a matching case here, or the button will not be highlighted when
                        // the page is shown again.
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
                        // These values come from a high byte of 0x01, so 0x01 and 0x92 combine to
                        // 0x192.
                        case 0x192:
                            _selectedId = (int)MultiMedia.Calculator;
                            break;
                        case 0x18A:
                            _selectedId = (int)MultiMedia.EMail;
                            break;
                    }
                }
                // This highlights the current function immediately. The same value is also
                // reapplied whenever LanguageChanged rebuilds the list.
                lvFunctionDetail.SelectedIndex = _selectedId;
            }
        }
    }
}
