/*
 * Lets the user assign a function to each key of fm on a normal layer and an Fn layer:
 * lvDistribution lists the keys, lvBtnFunction lists the functions, and frameDetailMenu hosts the
 * chosen function's menu next to a product page. Picking a key makes it fm.CurrentButton and
 * enables the functions that key allows. Picking a function then opens a reusable menu, or writes
 * a one-shot function at once. Accepted changes reach KeyButtonFunctionChanged, which updates the
 * row, the Default/Custom mode and the product page. The constructor runs InitParam before
 * InitPage; Loaded subscribes events and rebuilds the texts and icons, and Unloaded removes the
 * subscriptions.
 */
using CaldeLor.Pages.FunctionMenu;
using CaldeLor.Pages.Keyboard;
using BelteTor;
using LangLibrary;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using ToolLibrary;
using UiLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageFunctionJm.xaml 的交互逻辑
    /// </summary>
    public partial class PageFunctionJm : PageFunction
    {
        /// <summary>
        /// The function list in the order LanguageChanged builds it; the list is indexed by these values.
        /// </summary>
        private enum FunctionItem
        {
            /// <summary>
            /// Values run from DEFAULT = 0 to ADVANCE = 14, so DISABLE is 9 and FN_FUNC is 10.
            /// LvDistribution_SelectionChanged uses a key's IconID directly as one of these values
            /// when it selects the function row, and SetDetailMenu casts the selected index back to
            /// this enum. Inserting or reordering a value shifts every later index: in the list, in
            /// the IsEnabled tables and in the icon mapping.
            /// </summary>
            DEFAULT, KB_FUNC, MOUSE_BTN, DPI_FUNC, MACRO, SWITCH_LED, PROFILE, MULTIMEDIA, SHORTCUT, DISABLE, FN_FUNC, PROGRAM, TEXT, DIGITIZER, ADVANCE
        }

        #region prop

        /// <summary>
        /// Re-casts _mainWnd on every read and yields null when it is not a MainWindow. InitPage
        /// passes the result to PageMouse, to PageProfileConfig and to every detail menu except
        /// MenuAdvance, so all of them receive the same window.
        /// </summary>
        private MainWindow _mainWindow
        {
            get { return _mainWnd as MainWindow; }
        }

        /// <summary>
        /// Raises a change notification on set. LanguageChanged assigns through this property and
        /// then works on the same list through the field.
        /// </summary>
        public List<MenuItemData> listBtnFuncData
        {
            get { return _listBtnFuncData; }
            set
            {
                _listBtnFuncData = value;
                // The string is the property's own name. Renaming the property means changing this
                // string too, or listeners keyed on that name stop hearing about new lists.
                NotifyPropertyChanged("listBtnFuncData");
            }
        }

        #endregion

        #region member vars
        /// <summary>
        /// The detail menus are built once in InitPage and then reused. SetDetailMenu navigates
        /// frameDetailMenu to the same instance and calls ReLoad each time, so whatever a menu
        /// keeps in its own fields lasts as long as this page.
        /// </summary>
        MenuKeyboard _kbdMenu;
        MenuButton _btnMenu;
        MenuDpi _dpiMenu;
        MenuMacro _macroMenu;
        MenuProfile _profileMenu;
        MenuProgram _programMenu;
        MenuMultiMedia _multiMediaMenu;
        MenuShortcut _shortcutMenu;
        MenuText _textMenu;
        MenuDigitizer _digitizerMenu;
        MenuAdvance _advanceMenu;
        /// <summary>
        /// Created once in InitPage and shown in framProfile. The page uses it nowhere else.
        /// </summary>
        PageProfileConfig _profileConfigPage;
        /// <summary>
        /// One UserMode object serves as DataContext for both radioDefault and radioCustom.
        /// InitPage, ProfileSelectedChanged and KeyButtonFunctionChanged write its Mode, and its
        /// RadioModeChanged event is subscribed only between Loaded and Unloaded.
        /// </summary>
        UserMode _fuctionMode = new UserMode();

        /// <summary>
        /// Starts empty, and LanguageChanged replaces it with fourteen items, IDs 0 to 13.
        /// LvDistribution_SelectionChanged, btnNormalMode_Click and btnFnMode_Click index it by
        /// FunctionItem up to 13, so they need LanguageChanged to have run first. Loaded calls
        /// LanguageChanged before it subscribes any handler that leads to them.
        /// </summary>
        List<MenuItemData> _listBtnFuncData = new List<MenuItemData>();
        /// <summary>
        /// InitPage sets this to a PageMouse or a PageKeyboard according to fm.DevType, and any
        /// other type leaves it null. Only btnNormalMode_Click and btnFnMode_Click test it for null
        /// before use.
        /// </summary>
        private PageProduct pageProduct;

        #endregion

        #region member Function

        /// <summary>
        /// InitPage reads fm, so it comes after InitParam. Event hooks wait for Loaded.
        /// </summary>
        public PageFunctionJm(MainWindow mainWindow, DeviceBase device)
        {
            // InitializeComponent creates the named controls from the XAML, so it must come before
            // InitPage, which styles and binds them.
            InitializeComponent();
            InitParam(mainWindow, device);
            InitPage();
            this.Loaded += PageFunction_Loaded;
            this.Unloaded += PageFunction_Unloaded;
        }

        private void PageFunction_Loaded(object sender, RoutedEventArgs e)
        {
            // On the first load LanguageChanged builds lvBtnFunction's items, and ThemeChanged
            // then restyles them. ThemeChanged skips the icons while ItemsSource is still null.
            LanguageChanged();
            ThemeChanged();
            // PageProduct, MenuBase, ControlEventSetter and Global events are reached through the
            // type, so they hold a reference to this page until Unloaded removes each one. Every
            // subscription added here needs its removal there, since Loaded can run again.
            PageProduct.keyButtonClick += KeyButton_Click;
            PageProduct.ButtonMouseEnter += Chkb_MouseEnter;
            PageProduct.ButtonMouseLeave += Chkb_MouseLeave;
            // Detail menus hosted in frameDetailMenu report a written function through this static
            // event. The one-shot setters further down call KeyButtonFunctionChanged directly
            // instead of raising it.
            MenuBase.KeyButtonFunctionChanged += new MenuBase.KeyButtonFunctionChangedEvent(KeyButtonFunctionChanged);
            // The delegate type declared in UserMode decides which RaidoModeChanged overload is
            // bound here. ProfileSelectedChanged calls the two-argument overload itself.
            _fuctionMode.RadioModeChanged += new UserMode.RadioModeChangedEvent(RaidoModeChanged);
            cmbbDistribution.SelectionChanged += CmbbDistribution_SelectionChanged;
            lvDistribution.SelectionChanged += LvDistribution_SelectionChanged;
            ControlEventSetter.lvDiscription_PreviewMouseLeftButtonDown += new ControlEventSetter.PreviewMouseLeftButtonDownEvent(LvDefault_PreviewMouseLeftButtonDown);
            ControlEventSetter.MouseEnter += Chkb_MouseEnter;
            ControlEventSetter.MouseLeave += Chkb_MouseLeave;
            // A selection change on lvBtnFunction acts only while the mouse is over the list.
            // Mouse button events on it also arrive separately, through
            // ControlEventSetter.lvBtnFuncMouseButtonEvent below.
            lvBtnFunction.SelectionChanged += LvBtnFunction_SelectionChanged;
            frameDetailMenu.Navigating += new NavigatingCancelEventHandler(FrameDetailMenu_Navigating);
            scvProduct.PreviewMouseWheel += ScvProduct_PreviewMouseWheel;
            // The handler for this event on fm rereads the key parameters. It may then write
            // defaults or the backup to the newly selected profile, so it must be removed in
            // Unloaded like the others.
            fm.ProfileSelectedChanged += new DeviceBase.ProfileSelectedChangedEvent(ProfileSelectedChanged);
            Global.LanguageChanged += new Global.LanguageSelectChangedEvent(LanguageChanged);
            Global.ThemeChanged += new Global.ThemeChangedEvent(ThemeChanged);
            ControlEventSetter.lvBtnFuncMouseButtonEvent += new ControlEventSetter.ListViewButtonFunctionMouseButtonEvent(LvMouseLeftButtonDownEvent);
        }
        private void PageFunction_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removing works with a new delegate instance, because delegates compare equal by
            // target and method.
            PageProduct.keyButtonClick -= KeyButton_Click;
            PageProduct.ButtonMouseEnter -= Chkb_MouseEnter;
            PageProduct.ButtonMouseLeave -= Chkb_MouseLeave;
            MenuBase.KeyButtonFunctionChanged -= new MenuBase.KeyButtonFunctionChangedEvent(KeyButtonFunctionChanged);
            _fuctionMode.RadioModeChanged -= new UserMode.RadioModeChangedEvent(RaidoModeChanged);
            cmbbDistribution.SelectionChanged -= CmbbDistribution_SelectionChanged;
            lvDistribution.SelectionChanged -= LvDistribution_SelectionChanged;
            ControlEventSetter.lvDiscription_PreviewMouseLeftButtonDown -= new ControlEventSetter.PreviewMouseLeftButtonDownEvent(LvDefault_PreviewMouseLeftButtonDown);
            ControlEventSetter.MouseEnter -= Chkb_MouseEnter;
            ControlEventSetter.MouseLeave -= Chkb_MouseLeave;
            lvBtnFunction.SelectionChanged -= LvBtnFunction_SelectionChanged;
            frameDetailMenu.Navigating -= FrameDetailMenu_Navigating;
            scvProduct.PreviewMouseWheel -= ScvProduct_PreviewMouseWheel;
            if (fm != null)
            {
                fm.ProfileSelectedChanged -= new DeviceBase.ProfileSelectedChangedEvent(ProfileSelectedChanged);
            }
            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;
            ControlEventSetter.lvBtnFuncMouseButtonEvent -= LvMouseLeftButtonDownEvent;
        }
        public void LvMouseLeftButtonDownEvent(object sender, MouseButtonEventArgs e)
        {
            // A sender that is not a ListView gives null, and the event is then ignored.
            ListView lv = sender as ListView;
            if (null != lv)
            {
                // This handler comes through ControlEventSetter for any list view, so only
                // lvBtnFunction is handled here.
                if (lv != lvBtnFunction)
                    return;
                // A SelectedIndex of -1 means the list holds no selection, and the detail column
                // is then animated shut to width 0.
                int sel = lv.SelectedIndex;
                if (sel == -1)
                {
                    UiLibrary.AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0],
                        0, 200, GridColumnWidthScale_Completed);
                    return;
                }
                else if(lvDistribution.SelectedIndex != -1)
                {             
                    // The key id comes from the normal-layer collection at the row shown in
                    // lvDistribution, even while the Fn layer is bound. The code therefore takes
                    // the same row index to mean the same key on both layers.
                    int keyID = fm.ObscKeyButtons[lvDistribution.SelectedIndex].KeyId;
                    if (e.ButtonState == MouseButtonState.Pressed)
                    {
                        return;
                    }
                    else
                    {
                        // DEFAULT, SWITCH_LED, DISABLE and FN_FUNC have no detail menu and are
                        // applied here, on button release, not on press. This path also runs when
                        // the clicked item is already selected, a case SelectionChanged never
                        // reports. The same function can be applied again that way.
                        switch (sel)
                        {
                            case (int)FunctionItem.DEFAULT:
                            case (int)FunctionItem.SWITCH_LED:
                            case (int)FunctionItem.DISABLE:
                            case (int)FunctionItem.FN_FUNC:
                                SetDetailMenu(sel, keyID);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only explicit Navigate calls change the detail menu. Back, forward and refresh through
        /// the frame journal are cancelled.
        /// </summary>
        private void FrameDetailMenu_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (e.NavigationMode != NavigationMode.New)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Chkb_MouseEnter clears it and Chkb_MouseLeave sets it; both are hooked to the
        /// PageProduct and ControlEventSetter hover events. InitPage sets it true again after the
        /// product page is shown, and only scvProduct_PreviewMouseDown reads it.
        /// </summary>
        private bool _isMouseClickEnable = true;
        /// <summary>
        /// Set while the pointer is over a key control. The preview mouse-down on the product area
        /// then leaves the key selection alone.
        /// </summary>
        private void Chkb_MouseEnter(object sender, MouseEventArgs e)
        {
            _isMouseClickEnable = false;
        }
        private void Chkb_MouseLeave(object sender, MouseEventArgs e)
        {
            _isMouseClickEnable = true;
        }
        /// <summary>
        /// Clears the key selection whenever the mouse goes down on the element this is wired to,
        /// without checking _isMouseClickEnable.
        /// </summary>
        private void FrameMouse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //绑定列表改变
            lvDistribution.SelectedIndex = -1;
		// When no key was selected, setting -1 changes nothing and raises no SelectionChanged. The
		// detail column is therefore collapsed here as well, not left to
		// LvDistribution_SelectionChanged.
		UiLibrary.AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 0, 200, GridColumnWidthScale_Completed);
        }
        /// <summary>
        /// Preview events tunnel from the outside in, so this runs before a key control under the
        /// pointer sees the press. The hover flag keeps a click on a key from clearing the
        /// selection that KeyButton_Click is about to set.
        /// </summary>
        private void scvProduct_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            //绑定列表改变
            if (_isMouseClickEnable)
            {
                lvDistribution.SelectedIndex = -1;
			UiLibrary.AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 0, 200, GridColumnWidthScale_Completed);
            }
        }
        /// <summary>
        /// Starts at a value cast from 0xFF, so the first call takes the full build path as long as
        /// LangLibrary.Language.LangId is not 0xFF.
        /// </summary>
        LanguageIndex _langIndex = (LanguageIndex)0xFF;
        /// <summary>
        /// Serves both as the Global language handler and as the refresh on each load. With a new
        /// language it relabels the page, refills cmbbDistribution, rebuilds the function list with
        /// icons for the current theme, rereads the key parameters and redraws the product buttons.
        /// The selections of all three lists are put back afterwards.
        /// </summary>
        public override void LanguageChanged()
        {
            // Both paths below call GetFunctionParam through this cast, so fm must implement
            // IInputDevice.
            IInputDevice inputDevice = fm as IInputDevice;
            // With the same language, only the device data and the product labels are refreshed,
            // and the lists are kept. Loaded calls LanguageChanged every time, so reopening the
            // page takes this path. It clears the key selection and collapses the detail column.
            if (_langIndex == LangLibrary.Language.LangId)
            {
                int distriSel = lvDistribution.SelectedIndex;
                inputDevice.GetFunctionParam();
                // GetFunctionParam runs first, so RefreshLabel and InitButtonInfo draw the values
                // just read. This short path refreshes the labels as well, and the full path below
                // calls only InitButtonInfo.
                pageProduct.RefreshLabel<DeviceBase>(fm);
                pageProduct.InitButtonInfo<DeviceBase>(fm);
                lvDistribution.SelectedIndex = -1;
                gdSub.ColumnDefinitions[0].Width = new GridLength(0);
                return;
            }
            else
            {
                // Recording the language before building sends the next call in the same language
                // down the short path above.
                _langIndex = LangLibrary.Language.LangId;
            }
            // Any DevType other than Mouse gets the keyboard caption.
            if (fm.DevType == DeviceType.Mouse)
            {
                lbKeyConfig.Content = (LangLibrary.Language.GetText(LangKey.MouseProperty));
            }
            else
            {
                lbKeyConfig.Content = (LangLibrary.Language.GetText(LangKey.KeyboardProperty));
            }
            #region 语言与UI分割线
            //绑定列表的改变
            int distriSel_1 = cmbbDistribution.SelectedIndex;
            // On the first build cmbbDistribution has no selection, so -1 becomes 0, the show-all
            // filter. Example: the first load reads -1 and stores 0, and
            // CmbbDistribution_SelectionChanged then gives every row its full height.
            if (distriSel_1 < 0)
            {
                distriSel_1 = 0;
            }
            // Always two entries. Index 0 shows all keys and index 1 only custom ones, matching
            // the index tests in CmbbDistribution_SelectionChanged and in the two layer buttons.
            List<string> strlist = new List<string>();
            if (fm.DevType == DeviceType.Mouse)
            {
                strlist.Add(LangLibrary.Language.GetText(LangKey.MouseButton));
                strlist.Add(LangLibrary.Language.GetText(LangKey.IsCustom));
            }                
            else
            {
                strlist.Add(LangLibrary.Language.GetText(LangKey.KeyButton));
                strlist.Add(LangLibrary.Language.GetText(LangKey.IsCustomKey));
            }           
            cmbbDistribution.ItemsSource = strlist;
            // A new ItemsSource resets the selection, so the saved index is put back.
            cmbbDistribution.SelectedIndex = distriSel_1;

            //smallButton
            int sel = lvBtnFunction.SelectedIndex;
            // The order of this list must match the numeric values of FunctionItem.
            // _listBtnFuncData is indexed by (int)FunctionItem, and lvBtnFunction.SelectedIndex is
            // compared against FunctionItem values elsewhere. ADVANCE has no entry, so it can
            // never be picked from the list. DPI and LED get false as the third argument when fm
            // lacks that support.
            listBtnFuncData = new List<MenuItemData>
            {
                new MenuItemData((int)FunctionItem.DEFAULT, LangLibrary.Language.GetText(LangKey.DefaultFunction)),
                new MenuItemData((int)FunctionItem.KB_FUNC, LangLibrary.Language.GetText(LangKey.KbFunction)),
                new MenuItemData((int)FunctionItem.MOUSE_BTN, LangLibrary.Language.GetText(LangKey.MouseFunction)),
                new MenuItemData((int)FunctionItem.DPI_FUNC, LangLibrary.Language.GetText(LangKey.DPI), fm != null && fm.IsSupportDpi),
                new MenuItemData((int)FunctionItem.MACRO, LangLibrary.Language.GetText(LangKey.Macro)),
                new MenuItemData((int)FunctionItem.SWITCH_LED, LangLibrary.Language.GetText(LangKey.LED), fm != null && fm.IsSupportLed),
                new MenuItemData((int)FunctionItem.PROFILE, LangLibrary.Language.GetText(LangKey.ChangeProfile)),
                new MenuItemData((int)FunctionItem.MULTIMEDIA, LangLibrary.Language.GetText(LangKey.MultiMedia)),
                new MenuItemData((int)FunctionItem.SHORTCUT, LangLibrary.Language.GetText(LangKey.WindowsShortcut)),
                new MenuItemData((int)FunctionItem.DISABLE, LangLibrary.Language.GetText(LangKey.Disable)),
                new MenuItemData((int)FunctionItem.FN_FUNC, LangLibrary.Language.GetText(LangKey.FnFunction)),
                new MenuItemData((int)FunctionItem.PROGRAM, LangLibrary.Language.GetText(LangKey.RUNPROGRAM)),
                new MenuItemData((int)FunctionItem.TEXT, LangLibrary.Language.GetText(LangKey.MakeText)),
                new MenuItemData((int)FunctionItem.DIGITIZER, LangLibrary.Language.GetText(LangKey.Digitizer)),
            };
            // Only the normal icon differs between themes, and the hover icon is the same.
            if (Global.theme.Mode == ThemeColorIndex.Black)
            {
                // Items are matched by ID, so the order of the branches does not matter, and each
                // ID from 0 to 13 has a branch. ThemeChanged holds the same mapping for an
                // existing list, so any icon change has to be made in both places.
                foreach (var item in _listBtnFuncData)
                {
                    if (item.ID == (int)FunctionItem.DEFAULT)
                    {
                        item.SetImage("/Images/ButtonFunction/Default_Normal.png",
                            "/Images/ButtonFunction/Default_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.KB_FUNC)
                    {
                        item.SetImage("/Images/ButtonFunction/KbFunction_Normal.png",
                            "/Images/ButtonFunction/KbFunction_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.MOUSE_BTN)
                    {
                        item.SetImage("/Images/ButtonFunction/MouseFunction_Normal.png",
                            "/Images/ButtonFunction/MouseFunction_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.DPI_FUNC)
                    {
                        item.SetImage("/Images/ButtonFunction/DPI_Normal.png",
                            "/Images/ButtonFunction/DPI_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.MACRO)
                    {
                        item.SetImage("/Images/ButtonFunction/Macro_Normal.png",
                            "/Images/ButtonFunction/Macro_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.SWITCH_LED)
                    {
                        item.SetImage("/Images/ButtonFunction/ChangeLed_Normal.png",
                            "/Images/ButtonFunction/ChangeLed_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.PROFILE)
                    {
                        item.SetImage("/Images/ButtonFunction/ChangeConfig_Normal.png",
                            "/Images/ButtonFunction/ChangeConfig_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.MULTIMEDIA)
                    {
                        item.SetImage("/Images/ButtonFunction/MultiMedia_Normal.png",
                            "/Images/ButtonFunction/MultiMedia_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.SHORTCUT)
                    {
                        item.SetImage("/Images/ButtonFunction/WindowsKey_Normal.png",
                            "/Images/ButtonFunction/WindowsKey_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.DISABLE)
                    {
                        item.SetImage("/Images/ButtonFunction/Disable_Normal.png",
                            "/Images/ButtonFunction/Disable_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.FN_FUNC)
                    {
                        item.SetImage("/Images/ButtonFunction/Fn_Normal.png",
                            "/Images/ButtonFunction/Fn_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.PROGRAM)
                    {
                        item.SetImage("/Images/ButtonFunction/RunProgram_Normal.png",
                            "/Images/ButtonFunction/RunProgram_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.TEXT)
                    {
                        item.SetImage("/Images/ButtonFunction/TextFunction_Normal.png",
                            "/Images/ButtonFunction/TextFunction_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.DIGITIZER)
                    {
                        item.SetImage("/Images/ButtonFunction/Digitizer_Normal.png",
                            "/Images/ButtonFunction/Digitizer_Hover.png");
                    }
                }
            }
            else
            {
                // Any theme mode other than Black uses the _Light_ normal icons.
                foreach (var item in _listBtnFuncData)
                {
                    if (item.ID == (int)FunctionItem.DEFAULT)
                    {
                        item.SetImage("/Images/ButtonFunction/Default_Light_Normal.png",
                            "/Images/ButtonFunction/Default_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.KB_FUNC)
                    {
                        item.SetImage("/Images/ButtonFunction/KbFunction_Light_Normal.png",
                            "/Images/ButtonFunction/KbFunction_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.MOUSE_BTN)
                    {
                        item.SetImage("/Images/ButtonFunction/MouseFunction_Light_Normal.png",
                            "/Images/ButtonFunction/MouseFunction_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.DPI_FUNC)
                    {
                        item.SetImage("/Images/ButtonFunction/DPI_Light_Normal.png",
                            "/Images/ButtonFunction/DPI_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.MACRO)
                    {
                        item.SetImage("/Images/ButtonFunction/Macro_Light_Normal.png",
                            "/Images/ButtonFunction/Macro_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.SWITCH_LED)
                    {
                        item.SetImage("/Images/ButtonFunction/ChangeLed_Light_Normal.png",
                            "/Images/ButtonFunction/ChangeLed_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.PROFILE)
                    {
                        item.SetImage("/Images/ButtonFunction/ChangeConfig_Light_Normal.png",
                            "/Images/ButtonFunction/ChangeConfig_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.MULTIMEDIA)
                    {
                        item.SetImage("/Images/ButtonFunction/MultiMedia_Light_Normal.png",
                            "/Images/ButtonFunction/MultiMedia_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.SHORTCUT)
                    {
                        item.SetImage("/Images/ButtonFunction/WindowsKey_Light_Normal.png",
                            "/Images/ButtonFunction/WindowsKey_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.DISABLE)
                    {
                        item.SetImage("/Images/ButtonFunction/Disable_Light_Normal.png",
                            "/Images/ButtonFunction/Disable_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.FN_FUNC)
                    {
                        item.SetImage("/Images/ButtonFunction/Fn_Light_Normal.png",
                            "/Images/ButtonFunction/Fn_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.PROGRAM)
                    {
                        item.SetImage("/Images/ButtonFunction/RunProgram_Light_Normal.png",
                            "/Images/ButtonFunction/RunProgram_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.TEXT)
                    {
                        item.SetImage("/Images/ButtonFunction/TextFunction_Light_Normal.png",
                            "/Images/ButtonFunction/TextFunction_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.DIGITIZER)
                    {
                        item.SetImage("/Images/ButtonFunction/Digitizer_Light_Normal.png",
                            "/Images/ButtonFunction/Digitizer_Hover.png");
                    }
                }
            }

            // The field is the same list object the property setter just stored. Assigning a new
            // ItemsSource drops the selection to -1.
            lvBtnFunction.ItemsSource = _listBtnFuncData;
            // Putting back the old index keeps the same function selected, because the rebuilt
            // list keeps FunctionItem order. A saved -1 stays -1.
            lvBtnFunction.SelectedIndex = sel;

            // The key selection is kept across the reload from the device.
            int distriSel_2 = lvDistribution.SelectedIndex;
            inputDevice.GetFunctionParam();

            // WPF raises LvDistribution_SelectionChanged here only if the value differs from the
            // current one. That handler then refreshes CurrentButton and the enabled functions.
            lvDistribution.SelectedIndex = distriSel_2;

            // The product buttons are redrawn from the freshly read parameters last, after all the
            // lists are in place.
            pageProduct.InitButtonInfo<DeviceBase>(fm);

            #endregion
        }
        /// <summary>
        /// Recolours the page for Black or for any other mode. Once the function list exists, it
        /// swaps only the normal-state icons and leaves texts and enabled states as they are.
        /// </summary>
        protected override void ThemeChanged()
        {
            if (Global.theme.Mode == ThemeColorIndex.Black)
            {
                lbKeyConfig.Foreground = new SolidColorBrush(Global.COLOR_THEME);
                // Alpha 0x50 makes this a partly transparent black layer over whatever lies behind
                // the config area.
                bdConfigArea.Background = new SolidColorBrush(Color.FromArgb(0x50, 0x00, 0x00, 0x00));
                // The chained assignment gives the three grids one shared brush object, so a later
                // change to that brush shows in all three.
                gdDistrubution.Background = gdFunction.Background = gdDetail.Background = new SolidColorBrush(Color.FromArgb(0x80, 0x1a, 0x1a, 0x1a));
                gdProfile.Background = new SolidColorBrush(Color.FromRgb(0x21, 0x21, 0x21));
                lvDistribution.Foreground = lvBtnFunction.Foreground = new SolidColorBrush(Global.COLOR_WHITE);

                cmbbDistribution.Background = new SolidColorBrush(Color.FromRgb(0x31, 0x31, 0x31));
                cmbbDistribution.Foreground = new SolidColorBrush(Global.COLOR_WHITE);

                // btnTip.Tag receives a hex colour string, one per theme.
                btnTip.Tag="#313131";

                // Null before LanguageChanged has built the list, and then only the colours
                // change.
                List<MenuItemData> itemSource = lvBtnFunction.ItemsSource as List<MenuItemData>;
                if (itemSource != null)
                {
                    // Same ID-to-icon mapping as the Black branch of LanguageChanged.
                    foreach (var item in itemSource)
                    {
                        if (item.ID == (int)FunctionItem.DEFAULT)
                        {
                            item.SetImage("/Images/ButtonFunction/Default_Normal.png",
                                "/Images/ButtonFunction/Default_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.KB_FUNC)
                        {
                            item.SetImage("/Images/ButtonFunction/KbFunction_Normal.png",
                                "/Images/ButtonFunction/KbFunction_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.MOUSE_BTN)
                        {
                            item.SetImage("/Images/ButtonFunction/MouseFunction_Normal.png",
                                "/Images/ButtonFunction/MouseFunction_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.DPI_FUNC)
                        {
                            item.SetImage("/Images/ButtonFunction/DPI_Normal.png",
                                "/Images/ButtonFunction/DPI_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.MACRO)
                        {
                            item.SetImage("/Images/ButtonFunction/Macro_Normal.png",
                                "/Images/ButtonFunction/Macro_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.SWITCH_LED)
                        {
                            item.SetImage("/Images/ButtonFunction/ChangeLed_Normal.png",
                                "/Images/ButtonFunction/ChangeLed_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.PROFILE)
                        {
                            item.SetImage("/Images/ButtonFunction/ChangeConfig_Normal.png",
                                "/Images/ButtonFunction/ChangeConfig_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.MULTIMEDIA)
                        {
                            item.SetImage("/Images/ButtonFunction/MultiMedia_Normal.png",
                                "/Images/ButtonFunction/MultiMedia_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.SHORTCUT)
                        {
                            item.SetImage("/Images/ButtonFunction/WindowsKey_Normal.png",
                                "/Images/ButtonFunction/WindowsKey_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.DISABLE)
                        {
                            item.SetImage("/Images/ButtonFunction/Disable_Normal.png",
                                "/Images/ButtonFunction/Disable_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.FN_FUNC)
                        {
                            item.SetImage("/Images/ButtonFunction/Fn_Normal.png",
                                "/Images/ButtonFunction/Fn_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.PROGRAM)
                        {
                            item.SetImage("/Images/ButtonFunction/RunProgram_Normal.png",
                                "/Images/ButtonFunction/RunProgram_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.TEXT)
                        {
                            item.SetImage("/Images/ButtonFunction/TextFunction_Normal.png",
                                "/Images/ButtonFunction/TextFunction_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.DIGITIZER)
                        {
                            item.SetImage("/Images/ButtonFunction/Digitizer_Normal.png",
                                "/Images/ButtonFunction/Digitizer_Hover.png");
                        }
                    }
                }
            }
            else
            {
                // Any theme mode other than Black takes this light branch.
                lbKeyConfig.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                bdConfigArea.Background = new SolidColorBrush(Color.FromRgb(0xe0, 0xe0, 0xe0));
                // Here too the three grids share one brush object.
                gdDistrubution.Background = gdFunction.Background = gdDetail.Background = new SolidColorBrush(Color.FromRgb(0xe0, 0xe0, 0xe0));
                gdProfile.Background = new SolidColorBrush(Color.FromRgb(0xe0, 0xe0, 0xe0));
                lvDistribution.Foreground = lvBtnFunction.Foreground = new SolidColorBrush(Global.COLOR_BLACK);

                cmbbDistribution.Background = new SolidColorBrush(Global.COLOR_WHITE);
                cmbbDistribution.Foreground = new SolidColorBrush(Color.FromRgb(0x31, 0x31, 0x31));

                btnTip.Tag="#F0F0F0";

                List<MenuItemData> itemSource = lvBtnFunction.ItemsSource as List<MenuItemData>;

                if (itemSource != null)
                {
                    // Same ID-to-icon mapping as the light branch of LanguageChanged.
                    foreach (var item in itemSource)
                    {
                        if (item.ID == (int)FunctionItem.DEFAULT)
                        {
                            item.SetImage("/Images/ButtonFunction/Default_Light_Normal.png",
                                "/Images/ButtonFunction/Default_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.KB_FUNC)
                        {
                            item.SetImage("/Images/ButtonFunction/KbFunction_Light_Normal.png",
                                "/Images/ButtonFunction/KbFunction_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.MOUSE_BTN)
                        {
                            item.SetImage("/Images/ButtonFunction/MouseFunction_Light_Normal.png",
                                "/Images/ButtonFunction/MouseFunction_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.DPI_FUNC)
                        {
                            item.SetImage("/Images/ButtonFunction/DPI_Light_Normal.png",
                                "/Images/ButtonFunction/DPI_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.MACRO)
                        {
                            item.SetImage("/Images/ButtonFunction/Macro_Light_Normal.png",
                                "/Images/ButtonFunction/Macro_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.SWITCH_LED)
                        {
                            item.SetImage("/Images/ButtonFunction/ChangeLed_Light_Normal.png",
                                "/Images/ButtonFunction/ChangeLed_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.PROFILE)
                        {
                            item.SetImage("/Images/ButtonFunction/ChangeConfig_Light_Normal.png",
                                "/Images/ButtonFunction/ChangeConfig_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.MULTIMEDIA)
                        {
                            item.SetImage("/Images/ButtonFunction/MultiMedia_Light_Normal.png",
                                "/Images/ButtonFunction/MultiMedia_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.SHORTCUT)
                        {
                            item.SetImage("/Images/ButtonFunction/WindowsKey_Light_Normal.png",
                                "/Images/ButtonFunction/WindowsKey_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.DISABLE)
                        {
                            item.SetImage("/Images/ButtonFunction/Disable_Light_Normal.png",
                                "/Images/ButtonFunction/Disable_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.FN_FUNC)
                        {
                            item.SetImage("/Images/ButtonFunction/Fn_Light_Normal.png",
                                "/Images/ButtonFunction/Fn_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.PROGRAM)
                        {
                            item.SetImage("/Images/ButtonFunction/RunProgram_Light_Normal.png",
                                "/Images/ButtonFunction/RunProgram_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.TEXT)
                        {
                            item.SetImage("/Images/ButtonFunction/TextFunction_Light_Normal.png",
                                "/Images/ButtonFunction/TextFunction_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.DIGITIZER)
                        {
                            item.SetImage("/Images/ButtonFunction/Digitizer_Light_Normal.png",
                                "/Images/ButtonFunction/Digitizer_Hover.png");
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Runs once, from the constructor. It sets up the collapse and expand buttons, picks the
        /// product page, builds every detail menu, reads the key parameters, binds the key list and
        /// derives the starting Default/Custom mode.
        /// </summary>
        private void InitPage()
        {
            IInputDevice inputDevice = fm as IInputDevice;

            // SetResourceReference behaves like a DynamicResource, so these images follow later
            // changes to the theme resources. The pressed image reuses the normal one.
            btnContract.SetResourceReference(ImageButton.NormalImageProperty, "Theme.Common.Contract.Normal");
            btnContract.SetResourceReference(ImageButton.HoverImageProperty, "Theme.Common.Contract.Hover");
            btnContract.SetResourceReference(ImageButton.PressedImageProperty, "Theme.Common.Contract.Normal");

            btnExtand.SetResourceReference(ImageButton.NormalImageProperty, "Theme.Common.Extand.Normal");
            btnExtand.SetResourceReference(ImageButton.HoverImageProperty, "Theme.Common.Extand.Hover");
            btnExtand.SetResourceReference(ImageButton.PressedImageProperty, "Theme.Common.Extand.Normal");
            // Hidden until btnContract_Click runs below.
            btnExtand.Visibility = Visibility.Hidden;
            btnTip.Visibility = Visibility.Hidden;
            // The page opens on the Normal layer, so the Normal layer button starts highlighted
            // and disabled.
            SetFrontSideButtonState(true);
            // Both radio buttons get the same UserMode object, so bindings on either one see the
            // same Mode.
            radioDefault.DataContext = _fuctionMode;
            radioCustom.DataContext = _fuctionMode;

            // PageMouse takes the window as well as fm, and PageKeyboard takes only fm. The scroll
            // viewer height follows the product type.
            if (fm.DevType == DeviceType.Mouse)
            {
                pageProduct = new PageMouse(_mainWindow, fm);
                scvProduct.Height = 500;
            }
            else if (fm.DevType == DeviceType.Keyboard)
            {
                pageProduct = new PageKeyboard(fm);
                scvProduct.Height = 400;
            }

            // MenuKeyboard takes pageProduct, so the product page must be created first.
            _kbdMenu = new FunctionMenu.MenuKeyboard(_mainWindow, fm, pageProduct);
            // MenuButtonV1, MenuDpiJmV2 and MenuMacroJm are the concrete menus stored in the
            // MenuButton, MenuDpi and MenuMacro fields.
            _btnMenu = new FunctionMenu.MenuButtonV1(_mainWindow, fm);
            _dpiMenu = new FunctionMenu.MenuDpiJmV2(_mainWindow, fm);
            _macroMenu = new FunctionMenu.MenuMacroJm(_mainWindow, fm);
            _profileMenu = new FunctionMenu.MenuProfile(_mainWindow, fm);
            _programMenu = new MenuProgram(_mainWindow, fm);
            _multiMediaMenu = new MenuMultiMedia(_mainWindow, fm);
            _shortcutMenu = new MenuShortcut(_mainWindow, fm);
            _textMenu = new MenuText(_mainWindow, fm);
            _digitizerMenu = new MenuDigitizer(_mainWindow, fm);
            _advanceMenu = new MenuAdvance();

            // The detail column starts closed, and later widths come from the animations.
            gdSub.ColumnDefinitions[0].Width = new GridLength(0);

            // Parameters are read from the device before ObscKeyButtons is bound to the list.
            inputDevice.GetFunctionParam();
            lvDistribution.ItemsSource = fm.ObscKeyButtons;

            // The product page is put into Normal mode before it is shown, matching the layer
            // button state set above.
            pageProduct.FnModeChanged(PageProduct.PAGE_MODE.Normal);
            frameProduct.Navigate(pageProduct);
            _isMouseClickEnable = true;

            _profileConfigPage = new PageProfileConfig(_mainWindow, fm);
            framProfile.Navigate(_profileConfigPage);

            // RadioModeChanged is hooked only in Loaded, so this assignment runs before
            // RaidoModeChanged is subscribed.
            _fuctionMode.Mode = pageProduct.checkFunction() ? UserModeIndex.Custom : UserModeIndex.Default;
            // The left key list starts collapsed, and btnContract_Click makes the expand button
            // visible in its place.
            btnContract_Click(null, null);

            // The cast means InitPage expects fm to be a JmMouse. The mode switch area is hidden
            // when IsSensorAdjustVisible is false.
            if (!(this.fm as JmMouse).IsSensorAdjustVisible)
            {
                gdModeChanged.Visibility = Visibility.Hidden;
            }

        }
        private void ScvProduct_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The handler is hooked on scvProduct, so sender is that ScrollViewer.
            ScrollViewer scv = sender as ScrollViewer;
            // Each wheel notch scrolls two lines sideways: up goes left, down goes right. Handled,
            // so the vertical scroll and any parent never see the wheel.
            if (e.Delta > 0)
            {
                scv.LineLeft();
                scv.LineLeft();
            }
            else
            {
                scv.LineRight();
                scv.LineRight();
            }

            e.Handled = true;
        }
        /// <summary>
        /// selectedId is passed on as the index into fm.ObscProfiles that the two-argument
        /// RaidoModeChanged reads.
        /// </summary>
        private void ProfileSelectedChanged(byte profileID, int selectedId, int oldId)
        {
            // Dispatcher.Invoke runs the body on the UI thread and blocks the caller until it
            // finishes, so the handler works from any thread. The order matters: read from the
            // device, redraw, derive the mode, apply it to the newly selected profile, then return
            // to the Normal layer.
            this.Dispatcher.Invoke(() =>
            {
                //从设备读取当前配置信息
                (fm as IInputDevice).GetFunctionParam();

                //显示配置信息
                pageProduct.InitButtonInfo<DeviceBase>(fm);

                // The mode is recomputed from the product page for the newly read profile before
                // RaidoModeChanged acts on it.
                _fuctionMode.Mode = pageProduct.checkFunction() ? UserModeIndex.Custom : UserModeIndex.Default;

                // Passing selectedId makes the comparison use the newly selected profile from
                // fm.ObscProfiles, not fm.CurrentProfile.
                RaidoModeChanged(_fuctionMode.Mode, selectedId);

                // Ends on the Normal layer, which rebinds lvDistribution and reapplies the row
                // filter.
                btnNormalMode_Click(null, null);
            });
        }
        /// <summary>
        /// Default: restores device defaults only when the current profile differs from the
        /// default, ignoring response time. Custom: restores the backup only while the profile
        /// still equals the default. Selecting a mode the profile already matches writes nothing.
        /// </summary>
        private void RaidoModeChanged(UserModeIndex mode)
        {
            IInputDevice inputDevice = fm as IInputDevice;
            // Compares fm.CurrentProfile, while the two-argument overload looks up a profile by
            // index instead.
            ProfileBase p = fm.CurrentProfile;
            if (mode == UserModeIndex.Default)
            {
                // Example: the user picks Default while one key differs from fm.ProfileDefalut, so
                // the defaults are written, reread and shown. If no key differs, nothing happens.
                if (!p.CompareKeyButtonParamWithoutResponseTime(fm.ProfileDefalut))
                {
                    //恢复默认,从设备重新加载
                    fm.SetFunctionDefault();

                    inputDevice.GetFunctionParam();

                    pageProduct.InitButtonInfo<DeviceBase>(fm);

                    btnNormalMode_Click(null, null);
                }
            }
            else
            {
                int ret = 0;
                // True when the profile's key settings equal the defaults apart from response
                // time. Only in that case is the backup restored.
                bool isDefaultBackup = p.CompareKeyButtonParamWithoutResponseTime(fm.ProfileDefalut);
                if (ret == 0 && isDefaultBackup)
                {
                    // The backup is written first, then SetSnipAssign receives fm itself, and only
                    // after that are the parameters reread and drawn. This cast needs fm to be a
                    // JmDeviceBase.
                    fm.SetFunctionBackup();
                    (fm as JmDeviceBase).SetSnipAssign(fm);
                    inputDevice.GetFunctionParam();
                    pageProduct.InitButtonInfo<DeviceBase>(fm);
                    btnNormalMode_Click(null, null);
                }
            }
        }
        /// <summary>
        /// Same as the overload above, but for the profile at selectedId and keeping the current
        /// layer. The other overload returns to the Normal layer instead.
        /// </summary>
        private void RaidoModeChanged(UserModeIndex mode, int selectedId)
        {
            IInputDevice inputDevice = fm as IInputDevice;
            // selectedId must be a valid index into fm.ObscProfiles. Example: selectedId 2
            // compares the third profile with fm.ProfileDefalut.
            ProfileBase p = fm.ObscProfiles[selectedId];
            if (mode == UserModeIndex.Default)
            {
                if (!p.CompareKeyButtonParamWithoutResponseTime(fm.ProfileDefalut))
                {
                    //恢复默认,从设备重新加载
                    fm.SetFunctionDefault();
                    inputDevice.GetFunctionParam();
                    // Clearing ItemsSource first makes the list rebind even when the same
                    // collection is assigned again.
                    lvDistribution.ItemsSource = null;
                    // Rebinds whichever layer collection sel_fn_layer names, so the list keeps
                    // showing the current layer.
                    lvDistribution.ItemsSource = fm.sel_fn_layer == 0 ? fm.ObscKeyButtons : fm.ObscFnKeyButtons;
                    pageProduct.InitButtonInfo<DeviceBase>(fm);
                }
            }
            else
            {
                int ret = 0;
                bool isDefaultBackup = p.CompareKeyButtonParamWithoutResponseTime(fm.ProfileDefalut);
                if (ret == 0 && isDefaultBackup)
                {
                    // Unlike the one-argument overload, no SetSnipAssign follows the backup here,
                    // and the layer is left as it is.
                    fm.SetFunctionBackup();
                    inputDevice.GetFunctionParam();
                    lvDistribution.ItemsSource = null;
                    lvDistribution.ItemsSource = fm.sel_fn_layer == 0 ? fm.ObscKeyButtons : fm.ObscFnKeyButtons;
                    pageProduct.InitButtonInfo<DeviceBase>(fm);
                }
            }
        }
        private void KeyButton_Click(object sender, RoutedEventArgs e)
        {
            // The checkbox's Tag holds the key id. When no normal-layer button matches, the
            // selection is left unchanged.
            int keyId = Convert.ToInt32((sender as CheckBox).Tag);
            // Convert.ToInt32 returns 0 for a null Tag and throws for a Tag that is not numeric.
            // The search covers only the normal-layer collection, and the index it finds is
            // applied to lvDistribution whichever layer that list shows.
            int i = 0;
            foreach (KeyButtonParamBase kbp in fm.ObscKeyButtons)
            {
                if (kbp.KeyId == keyId)
                {
                    lvDistribution.SelectedIndex = i;
                    // ScrollIntoView brings the selected row into view, so a key picked on the
                    // product page also appears in the list.
                    lvDistribution.ScrollIntoView(lvDistribution.SelectedItem);
                    break;
                }
                i++;
            }
        }
        /// <summary>
        /// Index 0 shows every button, and any other index shows only custom ones. Example: with
        /// index 1, a non-custom button gets height 0.
        /// </summary>
        private void CmbbDistribution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Wired to cmbbDistribution, so sender is that ComboBox.
            int index = (sender as ComboBox).SelectedIndex;
            // -1 occurs while ItemsSource is being replaced, and then no row heights change.
            if (index >= 0)
            {
                // Only the current layer's collection is filtered here. btnNormalMode_Click and
                // btnFnMode_Click reapply the filter to the newly bound collection when the layer
                // changes.
                ObservableCollection<KeyButtonParamBase> kbs = fm.sel_fn_layer == 0 ? fm.ObscKeyButtons : fm.ObscFnKeyButtons;
                foreach (KeyButtonParamBase kb in kbs)
                {
                    kb.ItemHight = index == 0 || kb.IsCustom ? 35 : 0;
                }
            }
        }
	  /// <summary>
	  /// Resizes the detail column for the function already selected in lvBtnFunction, but only
	  /// while gdFrame sits in grid column 0. With no function selected, the width stays as it is.
	  /// </summary>
	  public void LvDefault_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		//右侧绑定界面显示状态
		if (Grid.GetColumn(gdFrame) == 0)
		{
			int selectedIndex = lvBtnFunction.SelectedIndex;
			if (-1 != selectedIndex)
			{
				switch (selectedIndex)
				{
					case (int)FunctionItem.DEFAULT:
					case (int)FunctionItem.SWITCH_LED:
					case (int)FunctionItem.DISABLE:
					case (int)FunctionItem.FN_FUNC:
                  // 174 is exactly the function list column, so one-shot functions show no detail
                  // area. Everything else gets 350.
                  UiLibrary.AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 
                      174, 200, GridColumnWidthScale_Completed);
						break;
					default:
						UiLibrary.AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0],
						350, 200, GridColumnWidthScale_Completed);
						break;
				}
			}

		}
	}
        private void LvDistribution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int cmbbIndex = (sender as ListView).SelectedIndex;
            // No key selected: the highlight on the product page is cleared and the detail column
            // collapses to 0.
            if (-1 == cmbbIndex)
            {
                // SetKeyButtonState receives -1, the same value as the empty selection.
                pageProduct.SetKeyButtonState(cmbbIndex);
                UiLibrary.AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 0, 200, GridColumnWidthScale_Completed);
                return;
            }

            //设置功能选项的状态
            int keyId = fm.ObscKeyButtons[cmbbIndex].KeyId;
            // On layer 0, keys 10–13 allow everything except Fn, and key 14 allows only DPI. Keys
            // 32–39 allow default, keyboard, shortcut, disable and multimedia. All other keys
            // allow everything.
            if (fm.sel_fn_layer == 0)//通用
            {
                // Every branch below writes all thirteen items other than LED, and LED as well
                // when fm supports it. As a result nothing carries over from the previously
                // selected key. Example: key 12 falls in 10–13, so every item except Fn is turned
                // on.
                if (keyId >= 10 && keyId <= 13)
                {
                    _listBtnFuncData[(int)FunctionItem.DEFAULT].IsEnabled = true;
                    _listBtnFuncData[(int)FunctionItem.KB_FUNC].IsEnabled = true;
                    _listBtnFuncData[(int)FunctionItem.MOUSE_BTN].IsEnabled = true;
                    _listBtnFuncData[(int)FunctionItem.DPI_FUNC].IsEnabled = true;
                    _listBtnFuncData[(int)FunctionItem.MACRO].IsEnabled = true;
                    // The LED item is touched only when the device supports LED. Otherwise it
                    // keeps the disabled state it was created with.
                    if (fm.IsSupportLed)
                    {
                        _listBtnFuncData[(int)FunctionItem.SWITCH_LED].IsEnabled = true;
                    }
                    _listBtnFuncData[(int)FunctionItem.PROFILE].IsEnabled = true;
                    _listBtnFuncData[(int)FunctionItem.SHORTCUT].IsEnabled = true;
                    _listBtnFuncData[(int)FunctionItem.DISABLE].IsEnabled = true;
                    _listBtnFuncData[(int)FunctionItem.FN_FUNC].IsEnabled = false;
                    _listBtnFuncData[(int)FunctionItem.PROGRAM].IsEnabled = true;
                    _listBtnFuncData[(int)FunctionItem.TEXT].IsEnabled = true;
                    _listBtnFuncData[(int)FunctionItem.DIGITIZER].IsEnabled = true;
                    _listBtnFuncData[(int)FunctionItem.MULTIMEDIA].IsEnabled = true;
                }
                else if (keyId == 14)
                {
                    _listBtnFuncData[(int)FunctionItem.DEFAULT].IsEnabled = false;
                    _listBtnFuncData[(int)FunctionItem.KB_FUNC].IsEnabled = false;
                    _listBtnFuncData[(int)FunctionItem.MOUSE_BTN].IsEnabled = false;
                    _listBtnFuncData[(int)FunctionItem.DPI_FUNC].IsEnabled = true;
                    _listBtnFuncData[(int)FunctionItem.MACRO].IsEnabled = false;
                    if (fm.IsSupportLed)
                    {
                        _listBtnFuncData[(int)FunctionItem.SWITCH_LED].IsEnabled = false;
                    }
                    _listBtnFuncData[(int)FunctionItem.PROFILE].IsEnabled = false;
                    _listBtnFuncData[(int)FunctionItem.SHORTCUT].IsEnabled = false;
                    _listBtnFuncData[(int)FunctionItem.DISABLE].IsEnabled = false;
                    _listBtnFuncData[(int)FunctionItem.FN_FUNC].IsEnabled = false;
                    _listBtnFuncData[(int)FunctionItem.PROGRAM].IsEnabled = false;
                    _listBtnFuncData[(int)FunctionItem.TEXT].IsEnabled = false;
                    _listBtnFuncData[(int)FunctionItem.DIGITIZER].IsEnabled = false;
                    _listBtnFuncData[(int)FunctionItem.MULTIMEDIA].IsEnabled = false;
                }
                else if (keyId >= 32 && keyId <= 39)
                {
                    _listBtnFuncData[(int)FunctionItem.DEFAULT].IsEnabled = true;
                    _listBtnFuncData[(int)FunctionItem.KB_FUNC].IsEnabled = true;
                    _listBtnFuncData[(int)FunctionItem.MOUSE_BTN].IsEnabled = false;
                    _listBtnFuncData[(int)FunctionItem.DPI_FUNC].IsEnabled = false;
                    _listBtnFuncData[(int)FunctionItem.MACRO].IsEnabled = false;
                    if (fm.IsSupportLed)
                    {
                        _listBtnFuncData[(int)FunctionItem.SWITCH_LED].IsEnabled = false;
                    }
                    _listBtnFuncData[(int)FunctionItem.PROFILE].IsEnabled = false;
                    _listBtnFuncData[(int)FunctionItem.SHORTCUT].IsEnabled = true;
                    _listBtnFuncData[(int)FunctionItem.DISABLE].IsEnabled = true;
                    _listBtnFuncData[(int)FunctionItem.FN_FUNC].IsEnabled = false;
                    _listBtnFuncData[(int)FunctionItem.PROGRAM].IsEnabled = false;
                    _listBtnFuncData[(int)FunctionItem.TEXT].IsEnabled = false;
                    _listBtnFuncData[(int)FunctionItem.DIGITIZER].IsEnabled = false;
                    _listBtnFuncData[(int)FunctionItem.MULTIMEDIA].IsEnabled = true;
                }
                else
                {
                    _listBtnFuncData[(int)FunctionItem.DEFAULT].IsEnabled = true;
                    _listBtnFuncData[(int)FunctionItem.KB_FUNC].IsEnabled = true;
                    _listBtnFuncData[(int)FunctionItem.MOUSE_BTN].IsEnabled = true;
                    _listBtnFuncData[(int)FunctionItem.DPI_FUNC].IsEnabled = true;
                    _listBtnFuncData[(int)FunctionItem.MACRO].IsEnabled = true;
                    if (fm.IsSupportLed)
                    {
                        _listBtnFuncData[(int)FunctionItem.SWITCH_LED].IsEnabled = true;
                    }
                    _listBtnFuncData[(int)FunctionItem.PROFILE].IsEnabled = true;
                    _listBtnFuncData[(int)FunctionItem.SHORTCUT].IsEnabled = true;
                    _listBtnFuncData[(int)FunctionItem.DISABLE].IsEnabled = true;
                    _listBtnFuncData[(int)FunctionItem.FN_FUNC].IsEnabled = true;
                    _listBtnFuncData[(int)FunctionItem.PROGRAM].IsEnabled = true;
                    _listBtnFuncData[(int)FunctionItem.TEXT].IsEnabled = true;
                    _listBtnFuncData[(int)FunctionItem.DIGITIZER].IsEnabled = true;
                    _listBtnFuncData[(int)FunctionItem.MULTIMEDIA].IsEnabled = true;
                }
            }
            else if (keyId == 14)
            {
                // On the Fn layer, key 14 allows only Default and DPI.
                _listBtnFuncData[(int)FunctionItem.DEFAULT].IsEnabled = true;
                _listBtnFuncData[(int)FunctionItem.KB_FUNC].IsEnabled = false;
                _listBtnFuncData[(int)FunctionItem.MOUSE_BTN].IsEnabled = false;
                _listBtnFuncData[(int)FunctionItem.DPI_FUNC].IsEnabled = true;
                _listBtnFuncData[(int)FunctionItem.MACRO].IsEnabled = false;
                if (fm.IsSupportLed)
                {
                    _listBtnFuncData[(int)FunctionItem.SWITCH_LED].IsEnabled = false;
                }
                _listBtnFuncData[(int)FunctionItem.PROFILE].IsEnabled = false;
                _listBtnFuncData[(int)FunctionItem.SHORTCUT].IsEnabled = false;
                _listBtnFuncData[(int)FunctionItem.DISABLE].IsEnabled = false;
                _listBtnFuncData[(int)FunctionItem.FN_FUNC].IsEnabled = false;
                _listBtnFuncData[(int)FunctionItem.PROGRAM].IsEnabled = false;
                _listBtnFuncData[(int)FunctionItem.TEXT].IsEnabled = false;
                _listBtnFuncData[(int)FunctionItem.DIGITIZER].IsEnabled = false;
                _listBtnFuncData[(int)FunctionItem.MULTIMEDIA].IsEnabled = false;
            }
            else
            {
                // On the Fn layer every other key allows everything except Fn.
                _listBtnFuncData[(int)FunctionItem.DEFAULT].IsEnabled = true;
                _listBtnFuncData[(int)FunctionItem.KB_FUNC].IsEnabled = true;
                _listBtnFuncData[(int)FunctionItem.MOUSE_BTN].IsEnabled = true;
                _listBtnFuncData[(int)FunctionItem.DPI_FUNC].IsEnabled = true;
                _listBtnFuncData[(int)FunctionItem.MACRO].IsEnabled = true;
                if (fm.IsSupportLed)
                {
                    _listBtnFuncData[(int)FunctionItem.SWITCH_LED].IsEnabled = true;
                }
                _listBtnFuncData[(int)FunctionItem.PROFILE].IsEnabled = true;
                _listBtnFuncData[(int)FunctionItem.SHORTCUT].IsEnabled = true;
                _listBtnFuncData[(int)FunctionItem.DISABLE].IsEnabled = true;
                _listBtnFuncData[(int)FunctionItem.FN_FUNC].IsEnabled = false;
                _listBtnFuncData[(int)FunctionItem.PROGRAM].IsEnabled = true;
                _listBtnFuncData[(int)FunctionItem.TEXT].IsEnabled = true;
                _listBtnFuncData[(int)FunctionItem.DIGITIZER].IsEnabled = true;
                _listBtnFuncData[(int)FunctionItem.MULTIMEDIA].IsEnabled = true;
            }

            // The bound button is taken from the active layer at the same row index, and its
            // IconID selects the matching function item.
            fm.CurrentButton = fm.sel_fn_layer == 0 ? fm.ObscKeyButtons[cmbbIndex] : fm.ObscFnKeyButtons[cmbbIndex];
            // This sets SelectedIndex from code, which LvBtnFunction_SelectionChanged ignores
            // because the mouse is not over the list. SetBtnFunctionItem is therefore called
            // directly to update the right-hand panel.
            lvBtnFunction.SelectedIndex = fm.CurrentButton.IconID;
            //右侧绑定界面显示状态
            SetBtnFunctionItem(cmbbIndex, fm.CurrentButton.IconID);
            // The product page highlights the key last, once CurrentButton and the function list
            // match it.
            pageProduct.SetKeyButtonState(keyId);

        }
        /// <summary>
        /// Detail menus reach this handler through the MenuBase event. The one-shot setters call it
        /// only after fm.SetKeyButtonFunction has succeeded, and their paramOld is a copy taken
        /// before the write. The method is unsafe for the struct pointers passed to DataSource.
        /// </summary>
        private unsafe void KeyButtonFunctionChanged(KeyButtonParamBase paramNew, KeyButtonParamBase paramOld)
        {
            IInputDevice inputDevice = fm as IInputDevice;

            // The filter index is read first for the row height below, and 0 means show all.
            int distriSel = cmbbDistribution.SelectedIndex;

            // These devices recompute IsCustom by comparing the new function with the device's
            // default for this key on layer 0.
            if (fm.IsWelverenDevice)
            {
                KeyButtonUnit kbu = ((fm as IInputDevice).GetKeyDefaultFunction((int)paramNew.KeyId, 0));
                paramNew.IsCustom = !paramNew.Compare(kbu);
            }

            // CurrentButton is the row object that LvDistribution_SelectionChanged took from the
            // active layer collection. Copying into it therefore updates that row in place rather
            // than replacing it.
            fm.CurrentButton.Copy(paramNew);
            // A height of 0 hides the row through the ItemContainerStyle binding. Rows stay
            // visible when the filter shows all buttons (index 0) or the button is custom.
            fm.CurrentButton.ItemHight = fm.CurrentButton.IsCustom || distriSel == 0 ? 36 : 0;

            // A custom button always switches the mode to Custom. Going back to Default happens
            // only if the mode is already Default and no button on either layer is custom. A
            // non-custom change never moves Custom back to Default here.
            if (fm.CurrentButton.IsCustom)
            {
                _fuctionMode.Mode = UserModeIndex.Custom;
            }
            else if (_fuctionMode.Mode == UserModeIndex.Default)
            {
                // Example: the mode is Default and the new function is not custom, but one
                // Fn-layer key is custom. The second loop finds that key and the mode becomes
                // Custom.
                bool isDefault = true;
                foreach (KeyButtonParamBase kbp in fm.ObscKeyButtons)
                {
                    if (kbp.IsCustom)
                    {
                        isDefault = false;
                        break;
                    }
                }

                foreach (KeyButtonParamBase kbp in fm.ObscFnKeyButtons)
                {
                    // Skips the Fn-layer scan once the first loop has already found a custom key.
                    if (!isDefault)
                        break;
                    if (kbp.IsCustom)
                    {
                        isDefault = false;
                        break;
                    }
                }
                _fuctionMode.Mode = isDefault ? UserModeIndex.Default : UserModeIndex.Custom;
            }

            // The product page learns which key changed and then receives the updated
            // CurrentButton.
            pageProduct.SetKeyButtonState(paramNew.KeyId);
            pageProduct.FunctionChanged<KeyButtonParamBase>(fm.CurrentButton);

            //新设置的按键是否正被按下，如果是，需要同步更新关联按键
            if (inputDevice.IsPressed[paramNew.ID])
            {
                // Both paths below pass Global.SelectedDeviceId as the last argument of
                // GetVirtualFunctionParam.
                int pressedOfKeyRelated = Global.SelectedDeviceId;
                //旧参数为鼠标键 或 多媒体键 发送无线设备状态
                if((paramOld.FunctionId  == 1
                    ||  paramOld.FunctionId  == 3
                    ||  paramOld.FunctionId  == 5
                        || paramOld.FunctionId == 32
                        || paramOld.FunctionId == 38
                        || paramOld.FunctionId == 6
                        || paramOld.FunctionId == 11
                        || paramOld.FunctionId == 45
                        || paramOld.FunctionId == 12
                        || paramOld.FunctionId == 13
                        || paramOld.FunctionId == 14
                    || paramOld.FunctionId == 15))
                {
                    // Reached only when the key is pressed and its old FunctionId is one of the
                    // twelve listed values. fm is tested as IMouse first, so a type implementing
                    // both interfaces takes the mouse path, and one implementing neither sends
                    // nothing.
                    if (fm is IMouse)
                    {
                        // The mouse path passes the old Data[0]. The keyboard path passes 0 in
                        // that position.
                        VirtualFunctionParam virtualFunctionParam = MainWindow.GetVirtualFunctionParam(paramOld, (uint)fm.Vid, (uint)fm.Pid, paramOld.Data[0], inputDevice.KeyFnState[paramOld.ID], pressedOfKeyRelated);
                        // The struct lives on this method's stack, so the address is valid only
                        // until the method returns.
                        VirtualFunctionParam* pVf = &virtualFunctionParam;
                        // The struct's address goes to DataSource as an int, together with
                        // DataSource.callbackFunc. The keyboard path below does the same through
                        // SetKeyboardVirturalFunction.
                        DataSource.SetMouseVirturalFunction((int)pVf, DataSource.callbackFunc);
                    }
                    else if (fm is IKeyboard)
                    {
                        VirtualFunctionParam virtualFunctionParam = MainWindow.GetVirtualFunctionParam(paramOld, (uint)fm.Vid, (uint)fm.Pid, 0, inputDevice.KeyFnState[paramOld.ID], pressedOfKeyRelated);
                        VirtualFunctionParam* pVf = &virtualFunctionParam;
                        DataSource.SetKeyboardVirturalFunction((int)pVf, DataSource.callbackFunc);
                    }

                }

            }
        }
        private void LvBtnFunction_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView lv = sender as ListView;
            if (null != lv)
            {
                // Only a change the user makes with the mouse over the list acts. Selections
                // restored in LanguageChanged or set from LvDistribution_SelectionChanged open no
                // menu and apply no function.
                if (lv.IsMouseOver)
                {
                    // lvDistribution's current row is passed along so SetBtnFunctionItem can tell
                    // whether a key is selected.
                    int btnFuncSel = lv.SelectedIndex;
                    this.SetBtnFunctionItem(lvDistribution.SelectedIndex, btnFuncSel);
                }
            }
        }

        /// <summary>
        /// Handles a selection in the function list. With no function selected it shows only the
        /// list, and with no key selected it does nothing. Otherwise it widens the panel for a
        /// one-shot function or opens the detail menu.
        /// </summary>
        private void SetBtnFunctionItem(int distriSel, int functionSel)
        {

            //右侧绑定界面显示状态
            if (-1 == functionSel)
            {
                // With nothing chosen, only the function list is shown.
                UiLibrary.AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 174, 200, new EventHandler(GridColumnWidthScale_Completed));
                return;
            }
            if (-1 != distriSel)
            {
                // Both callers pass lvDistribution's own SelectedIndex as distriSel, so reading it
                // again here gives the same row.
                int keyID = fm.ObscKeyButtons[lvDistribution.SelectedIndex].KeyId;
                // One-shot functions only widen the panel to the function list here. They are
                // applied on mouse release in LvMouseLeftButtonDownEvent. Every other function
                // opens its detail menu.
                switch (functionSel)
                {
                    case (int)FunctionItem.DEFAULT:
                    case (int)FunctionItem.SWITCH_LED:
                    case (int)FunctionItem.DISABLE:
                    case (int)FunctionItem.FN_FUNC:
                        UiLibrary.AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0],
                        174, 200, new EventHandler(GridColumnWidthScale_Completed));
                        break;
                    default:
                        SetDetailMenu(functionSel, keyID);
                        break;
                }
            }
        }

        /// <summary>
        /// 根据当前功能情况设置详细菜单
        /// </summary>
        private void SetDetailMenu(int id, int keyId)
        {
            // Either applies a one-shot function through its setter and leaves menu null, or picks
            // the stored menu instance for the function. ADVANCE is handled here even though the
            // function list has no row for it.
            MenuBase menu = null;
            switch ((FunctionItem)id)
            {
                case FunctionItem.DEFAULT:
                    SetKeyButtonDefault();
                    break;
                case FunctionItem.KB_FUNC:
                    menu = _kbdMenu;
                    break;
                case FunctionItem.MOUSE_BTN:
                    menu = _btnMenu;
                    break;
                case FunctionItem.DPI_FUNC:
                    menu = _dpiMenu;
                    break;
                case FunctionItem.MACRO:
                    menu = _macroMenu;
                    break;
                case FunctionItem.SWITCH_LED:
                    SetButtonSwitchLed();
                    break;
                case FunctionItem.PROFILE:
                    menu = _profileMenu;
                    break;
                case FunctionItem.MULTIMEDIA:
                    menu = _multiMediaMenu;
                    break;
                case FunctionItem.SHORTCUT:
                    menu = _shortcutMenu;
                    break;
                case FunctionItem.DISABLE:
                    SetButtonDisable();
                    break;
                case FunctionItem.FN_FUNC:
                    SetButtonFnFunction();
                    break;
                case FunctionItem.PROGRAM:
                    menu = _programMenu;
                    break;
                case FunctionItem.TEXT:
                    menu = _textMenu;
                    break;
                case FunctionItem.DIGITIZER:
                    menu = _digitizerMenu;
                    break;
                case FunctionItem.ADVANCE:
                    menu = _advanceMenu;
                    break;
                default:
                    break;
            }

            // 350 shows the 174-wide function list plus 176 for the detail frame, and 174 shows
            // the function list alone.
            if (null != menu)
            {
                //右侧绑定界面显示状态
                UiLibrary.AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0],
                350, 200, new EventHandler(GridColumnWidthScale_Completed));

                // Navigate counts as a new navigation, which FrameDetailMenu_Navigating lets
                // through. ReLoad then runs on the same reused instance each time.
                frameDetailMenu.Navigate(menu);
                menu.ReLoad();
            }
            else
            {
                //右侧绑定界面显示状态
                UiLibrary.AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0],
                174, 200, new EventHandler(GridColumnWidthScale_Completed));

                // A fresh empty MenuBase replaces the previous menu in the frame, so no detail
                // menu stays visible after a one-shot function.
                frameDetailMenu.Navigate(new MenuBase());
            }
        }
        /// <summary>
        /// 设置KEY按键恢复默认
        /// </summary>
        private void SetKeyButtonDefault()
        {
            KeyButtonParamBase kbpNew = null;
            // kbpCopy is a snapshot of the button taken before any write, and it becomes paramOld
            // in KeyButtonFunctionChanged.
            KeyButtonParamBase kbpCopy = new KeyButtonParamBase(fm);
            kbpCopy.Copy(fm.CurrentButton);
            int fnLayer = fm.sel_fn_layer;
            int id = fm.CurrentButton.ID;
            // The default is taken for the active layer: Fn when sel_fn_layer is not 0.
            ProfileKeyButtonParam kbpDefault = fm.ProfileDefalut.GetDefaultKeyButtonParam(id, fnLayer != 0);
            if (fm.DevType == DeviceType.Mouse)
            {
                // A ButtonParam for mice and a KeyParam for keyboards are built from the same
                // default values. Any other device type leaves kbpNew null, and nothing is
                // written.
                kbpNew = new ButtonParam(id, kbpDefault.KeyId, kbpDefault.FunctionId, kbpDefault.Data, fm, false, fnLayer != 0);
            }
            else if (fm.DevType == DeviceType.Keyboard)
            {
                kbpNew = new KeyParam(id, kbpDefault.KeyId, kbpDefault.FunctionId, kbpDefault.Data, fm, false, fnLayer != 0);
            }
            // Example: choosing Default on a key already at its default makes Compare return true,
            // so nothing is written and no change is reported.
            if (kbpNew != null && !kbpNew.Compare(fm.CurrentButton))
            {
                //根据设备连接状态判断(设备存在则保存成功，不存在则保存失
                if (fm.SetKeyButtonFunction(kbpNew))
                {
                    KeyButtonFunctionChanged(kbpNew, kbpCopy);
                }
            }
        }
        /// <summary>
        /// 设置按键为切换灯效功能
        /// </summary>
        private void SetButtonSwitchLed()
        {
            // Same pattern as SetKeyButtonDefault: snapshot, build, write only on difference,
            // report only on success.
            KeyButtonParamBase kbp = new KeyButtonParamBase(fm);
            KeyButtonParamBase kbpCopy = new KeyButtonParamBase(fm);
            kbpCopy.Copy(fm.CurrentButton);

            kbp.ID = fm.CurrentButton.ID;
            kbp.KeyId = fm.CurrentButton.KeyId;
            // IsCustom is set to true, so KeyButtonFunctionChanged will switch the mode to Custom.
            kbp.IsCustom = true;
            kbp.Name = LangLibrary.Language.GetText(LangKey.LED);
            kbp.Data = new byte[] { 0x0,
                                        0x0,
                                        0x0,
                                        0x0,
                                        0x0 };
            kbp.FunctionId = (byte)InputFunction.FunType.FUN_TYPE_CHANGELED;

            if (!kbp.Compare(fm.CurrentButton))
            {
                //根据设备连接状态判断(设备存在则保存成功，不存在则保存失
                if (fm.SetKeyButtonFunction(kbp))
                {
                    KeyButtonFunctionChanged(kbp, kbpCopy);
                }
            }

        }
        /// <summary>
        /// 设置按键为禁用功能
        /// </summary>
        private void SetButtonDisable()
        {
            KeyButtonParamBase kbp = new KeyButtonParamBase(fm);
            KeyButtonParamBase kbpCopy = new KeyButtonParamBase(fm);
            kbpCopy.Copy(fm.CurrentButton);

            kbp.ID = fm.CurrentButton.ID;
            kbp.KeyId = fm.CurrentButton.KeyId;
            kbp.IsCustom = true;
            // The name is the string GetKeyString returns for 0.
            kbp.Name = $"{(fm as IInputDevice).GetKeyString(0)}";
            // All 5 data bytes are zero, so the key sends no key code.
            kbp.Data = new byte[] { 0x0,
                                        0x0,
                                        0x0,
                                        0x0,
                                        0x0 };
            kbp.FunctionId = (byte)InputFunction.FunType.FUNC_TYPE_KEYBOARD;

            if (!kbp.Compare(fm.CurrentButton))
            {
                //根据设备连接状态判断(设备存在则保存成功，不存在则保存失
                if (fm.SetKeyButtonFunction(kbp))
                {
                    KeyButtonFunctionChanged(kbp, kbpCopy);
                }
            }
        }
        /// <summary>
        /// 设置按键为功能切换
        /// </summary>
        private void SetButtonFnFunction()
        {
            KeyButtonParamBase kbp = new KeyButtonParamBase(fm);
            KeyButtonParamBase kbpCopy = new KeyButtonParamBase(fm);
            kbpCopy.Copy(fm.CurrentButton);

            kbp.ID = fm.CurrentButton.ID;
            kbp.KeyId = fm.CurrentButton.KeyId;
            // Like the LED and Disable setters, the Fn function is marked custom.
            kbp.IsCustom = true;
            kbp.Name = LangLibrary.Language.GetText(LangKey.FnFunction);
            kbp.Data = new byte[] { 0x0,
                                            0x0,
                                            0x0,
                                            0x0,
                                            0x0 };
            // Data[0] depends on device type, and any other type leaves all 5 bytes at zero.
            if (fm.DevType == DeviceType.Mouse)
            {
                kbp.Data[0] = 0x4D;//M
            }
            else if (fm.DevType == DeviceType.Keyboard)
            {
                kbp.Data[0] = 0x40;//@
            }
            kbp.FunctionId = (byte)InputFunction.FunType.FUN_TYPE_FN;
            if (!kbp.Compare(fm.CurrentButton))
            {
                //根据设备连接状态判断(设备存在则保存成功，不存在则保存失
                if (fm.SetKeyButtonFunction(kbp))
                {
                    KeyButtonFunctionChanged(kbp, kbpCopy);
                }
            }
        }
        /// <summary>
        /// Opens the left key column to 174 and hides the expand button, the reverse of
        /// btnContract_Click.
        /// </summary>
        private void btnExtand_Click(object sender, RoutedEventArgs e)
        {
            //绑定列表改变
            UiLibrary.AnimationEffect.GridColumnWidthScale(gdMain.ColumnDefinitions[0], 174, 200, GridColumnWidthScale_Completed);
            btnExtand.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// The expand button is visible only while the key list is collapsed.
        /// </summary>
        private void btnContract_Click(object sender, RoutedEventArgs e)
        {
            // Collapses the left key column to 0 and shows the expand button in its place.
            UiLibrary.AnimationEffect.GridColumnWidthScale(gdMain.ColumnDefinitions[0], 0, 200, GridColumnWidthScale_Completed);
            btnExtand.Visibility = Visibility.Visible;
        }
        public void GridColumnWidthScale_Completed(object sender, EventArgs e)
        {
            // Completed reports the animation's clock as sender; any other sender does nothing.
            ClockGroup cg = sender as ClockGroup;
            if (null != cg)
            {
                // Detaching here means this handler runs once per clock group, however many
                // animations have used it.
                cg.Completed -= GridColumnWidthScale_Completed;
                GridLengthAnimation ga = cg.Children[0].Timeline as GridLengthAnimation;
                // Writes the animation's end width into the column directly, so the column keeps
                // that width from here on without depending on the clock. Only runs when sender is
                // a ClockGroup whose first child's timeline is a GridLengthAnimation.
                Storyboard.GetTarget(ga).SetValue(ColumnDefinition.WidthProperty, ga.To);
            }
        }
        /// <summary>
        /// Switches to layer 0. The layer is stored first because every later choice of collection
        /// reads it. Then the Fn function is re-enabled, the config area returns, the layer buttons
        /// swap colours, the product page goes to Normal mode, and the key list is rebound and
        /// filtered.
        /// </summary>
        private void btnNormalMode_Click(object sender, RoutedEventArgs e)
        {
            fm.sel_fn_layer = 0;
            btnTip.Visibility = Visibility.Hidden;
            // The Fn function can be assigned only on the Normal layer. The Fn layer and the
            // default/custom area are hidden or disabled as a pair.
            _listBtnFuncData[(int)FunctionItem.FN_FUNC].IsEnabled = true;
            gdConfigArea.Visibility = Visibility.Visible;
            SetFrontSideButtonState(true);
            if (null != pageProduct)
            {
                pageProduct.FnModeChanged(PageProduct.PAGE_MODE.Normal);
            }
            // Clearing first forces the list to rebind even when the same collection is assigned
            // again.
            lvDistribution.ItemsSource = null;
            lvDistribution.ItemsSource = fm.sel_fn_layer == 0 ? fm.ObscKeyButtons : fm.ObscFnKeyButtons;
            // Row heights are reapplied to the newly bound collection with the current filter.
            // Example: filter 1 with a non-custom key gives height 0, and filter 0 gives 36 for
            // every row.
            int distriSel_1 = cmbbDistribution.SelectedIndex;
            ObservableCollection<KeyButtonParamBase> kbs = fm.sel_fn_layer == 0 ? fm.ObscKeyButtons : fm.ObscFnKeyButtons;
            foreach (KeyButtonParamBase kb in kbs)
            {
                kb.ItemHight = kb.IsCustom || distriSel_1 == 0 ? 36 : 0;
            }
            bdConfigArea.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Switches to layer 1, mirroring btnNormalMode_Click. The Fn function is turned off, the
        /// config areas are hidden, the tip is shown, the product page goes to Fn mode, and the
        /// Fn-layer collection is bound and filtered.
        /// </summary>
        private void btnFnMode_Click(object sender, RoutedEventArgs e)
        {
            // Stored first, so the collection choices below pick ObscFnKeyButtons.
            fm.sel_fn_layer = 1;
            btnTip.Visibility = Visibility.Visible;
            // No button can be given the Fn function on the Fn layer itself.
            _listBtnFuncData[(int)FunctionItem.FN_FUNC].IsEnabled = false;
            SetFrontSideButtonState(false);
            gdConfigArea.Visibility = Visibility.Hidden;
            if (null != pageProduct)
            {
                pageProduct.FnModeChanged(PageProduct.PAGE_MODE.Fn);
            }
            lvDistribution.ItemsSource = null;
            lvDistribution.ItemsSource = fm.sel_fn_layer == 0 ? fm.ObscKeyButtons : fm.ObscFnKeyButtons;
            int distriSel_1 = cmbbDistribution.SelectedIndex;
            ObservableCollection<KeyButtonParamBase> kbs = fm.sel_fn_layer == 0 ? fm.ObscKeyButtons : fm.ObscFnKeyButtons;
            foreach (KeyButtonParamBase kb in kbs)
            {
                // Same filter rule as in the Normal layer switch.
                kb.ItemHight = kb.IsCustom || distriSel_1 == 0 ? 36 : 0;
            }
            bdConfigArea.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// The active layer's button is disabled and drawn in the theme colour, so it can't be
        /// clicked again.
        /// </summary>
        private void SetFrontSideButtonState(bool bFront)
        {
            if (bFront)
            {
                btnNormalMode.Background = new SolidColorBrush(Global.COLOR_THEME);
                btnNormalMode.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                // The inactive layer button uses fixed colours, whatever the theme.
                btnFnMode.Background = new SolidColorBrush(Color.FromRgb(0x21, 0x21, 0x21));
                btnFnMode.Foreground = new SolidColorBrush(Color.FromRgb(0xFF, 0xFF, 0xFF));
                btnNormalMode.IsEnabled = false;
                btnFnMode.IsEnabled = true;
            }
            else
            {
                btnNormalMode.Background = new SolidColorBrush(Color.FromRgb(0x21, 0x21, 0x21));
                btnNormalMode.Foreground = new SolidColorBrush(Color.FromRgb(0xFF, 0xFF, 0xFF));
                btnFnMode.Background = new SolidColorBrush(Global.COLOR_THEME);
                btnFnMode.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                btnNormalMode.IsEnabled = true;
                btnFnMode.IsEnabled = false;
            }
        }
        /// <summary>
        /// Set on left button down over the frame and read by UIElement_OnMouseMove for drag
        /// scrolling. It keeps the press point for the whole drag.
        /// </summary>
        private Point _clickPoint = new Point(0, 0);

        private void UIElement_OnMouseMove(object sender, MouseEventArgs e)  
        {  
            // Scrolls only while the left button is held, so plain hovering does nothing.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Frame frame = sender as Frame;
                double sx;
                Point currentPoint = e.MouseDevice.GetPosition(frame);  
                // The frame moves with the scroll, so after scrolling by sx the point first
                // pressed is back under the pointer. Example: pressed at x=300, now at 280, so
                // sx=20. The offset grows by 20, the content shifts 20 left, and frame x=300 sits
                // under the pointer again. That is why _clickPoint is never updated while
                // dragging.
                sx = _clickPoint.X - currentPoint.X;
                scvProduct.ScrollToHorizontalOffset(scvProduct.HorizontalOffset + sx);
            }  
        }  
        private void Content_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)  
        {  
            // The position is taken relative to the frame, the same reference
            // UIElement_OnMouseMove uses.
            _clickPoint = e.GetPosition(sender as Frame);  
        }  
        private void Content_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)  
        {  
            return;
        } 
        
        
        private void frameLedEffect_MouseLeave(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {

            }
        }

        private void frameLedEffect_MouseEnter(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {

            }
        }

        #endregion
    }

}
