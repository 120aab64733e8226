/*
 * Lets the user pick a key or button of fm, either from the lvDistribution list or from the
 * product picture in frameProduct, and assign it a function from the fixed list in lvBtnFunction.
 * Simple functions are written at once, and the rest open a detail menu in frameDetailMenu. The
 * constructor runs InitParam and then InitPage, which builds the detail menus and the product page
 * and loads the key list. Loaded subscribes to page, static and global events, and Unloaded
 * removes that same set. Every applied change ends in KeyButtonFunctionChanged, which updates
 * fm.CurrentButton, the default/custom mode, the list rows and the product picture. The normal and
 * Fn buttons switch fm.sel_fn_layer and swap which key collection the list shows, and a
 * report-rate combo box reads and writes a rate index on JmKeyboard devices.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using UiLibrary;
using CaldeLor.Pages.FunctionMenu;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BelteTor;
using CaldeLor.Pages.Keyboard;
using LangLibrary;
using System.Windows.Threading;
using System.Windows.Navigation;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageFunction.xaml 的交互逻辑
    /// </summary>
    public partial class PageFunctionJmKeyboard : PageFunction
    {
        /// <summary>
        /// The function list in the order LanguageChanged builds it; the list is indexed by these values.
        /// </summary>
        private enum FunctionItem
        {
            /// <summary>
            /// Values run 0 to 15 and match the position of each entry that LanguageChanged adds,
            /// so casts such as (int)FunctionItem.FN double as indexes into listBtnFuncData and as
            /// lvBtnFunction.SelectedIndex values. A button's IconID is also assigned straight to
            /// that SelectedIndex. DEFAULT, SWITCH_LED, DISABLE and FN are applied at once, without
            /// a detail menu, while every other value opens one in SetDetailMenu. Inserting a
            /// member shifts every later index, so LanguageChanged has to add a matching entry at
            /// the same position.
            /// </summary>
            DEFAULT, KEY_FUNCTION, MOUSE_FUNCTION, DPI_CONFIG, MACRO, SWITCH_LED, PROFILE, MULTIMEDIA, SHORTCUT, DISABLE, FN, PROGRAM, TEXT, DIGITIZER, ADVANCE, SOCD
        }

        /// <summary>
        /// 功能菜单页面
        /// </summary>
        private MenuKeyboardJmKeyboard _kbdMenu = null;
        /// <summary>
        /// This menu is shown for FunctionItem.MOUSE_FUNCTION. It and each menu field below are
        /// created once in InitPage and reused, and SetDetailMenu navigates frameDetailMenu to the
        /// chosen one and calls ReLoad on it every time it is opened.
        /// </summary>
        private MenuButtonJmKeyboard  _btnMenu = null;
        /// <summary>
        /// Declared as MenuDpi but assigned a MenuDpiJm in InitPage, so that subclass is the one
        /// that actually appears for FunctionItem.DPI_CONFIG.
        /// </summary>
        private MenuDpi  _dpiMenu = null;
        private MenuMacroJm _macroMenu = null;
        private MenuProfile _profileMenu = null;
        private MenuProgram _programMenu = null;
        private MenuMultiMediaJmKeyboard _multiMediaMenu = null;
        private MenuShortcutJmKeyboard _shortcutMenu = null;
        private MenuText _textMenu = null;
        private MenuDigitizer _digitizerMenu = null;
        private MenuAdvance _advanceMenu = null;
        /// <summary>
        /// This is the only menu built with a reference to this page as well as the window and fm,
        /// and it is opened for FunctionItem.SOCD.
        /// </summary>
        private MenuSOCDJm _socdJmMenu = null;

        /// <summary>
        /// 添加的键盘鼠标界面显示
        /// </summary>
        private PageProduct pageProduct;

        /// <summary>
        /// 当前功能模式
        /// </summary>
        private UserMode _fuctionMode = new UserMode();

        /// <summary>
        /// 特殊功能列表
        /// </summary>
        private List<MenuItemData> _listBtnFuncData = new List<MenuItemData>();
        /// <summary>
        /// The setter raises NotifyPropertyChanged so that bindings to the list refresh when
        /// LanguageChanged replaces it. Other code changes single entries through their IsEnabled
        /// property by FunctionItem index rather than replacing the list.
        /// </summary>
        public List<MenuItemData> listBtnFuncData
        {
            get { return _listBtnFuncData; }
            set
            {
                _listBtnFuncData = value;
                // The string must match the property name exactly, or bound controls will not pick
                // up the new list.
                NotifyPropertyChanged("listBtnFuncData");
            }
        }

        /// <summary>
        /// 是否可以点击进入切换键哦按键及配置菜单
        /// </summary>
        private bool _isMouseClickEnable = true;

        /// <summary>
        /// 当前语言索引
        /// </summary>
        private LanguageIndex _langIndex = (LanguageIndex)255;

        /// <summary>
        /// sp9100页面点击位置
        /// </summary>
        private Point _clickPoint = new Point(0, 0);

        /// <summary>
        /// 是否需要手动触发回报率改变
        /// </summary>
        private bool _isMausalReport = true;

        /// <summary>
        /// Casts the window held by the base class; the `as` cast yields null if that window is not
        /// a MainWindow, and that null is then passed to every menu built in InitPage.
        /// </summary>
        private MainWindow _mainWindow
        {
            get
            {
                return _mainWnd as MainWindow;
            }
        }
     
        /// <summary>
        /// The page is built against one window and one device, and it cannot be repointed at
        /// another device after construction.
        /// </summary>
        public PageFunctionJmKeyboard(MainWindow mainWindow, DeviceBase device)
        {
            // Generated controls such as lvDistribution and gdSub must exist before InitPage
            // touches them, so this call comes first.
            InitializeComponent();
            
            //初始化页面
            InitParam(mainWindow, device);
            // InitPage comes after InitParam, which receives the window and device that InitPage's
            // menus, key list and product page are built from.
            InitPage();

            // Event wiring lives in Loaded and Unloaded rather than here, so that the static
            // events (PageProduct, MenuBase, ControlEventSetter, JmKeyboard, MainWindow, Global)
            // stop holding and calling this page while it is not shown.
            this.Loaded += PageFunction_Loaded;
            this.Unloaded += PageFunction_Unloaded;
        }

        /// <summary>
        /// On the first load _langIndex is 255, so LanguageChanged takes its full branch and builds
        /// the combo box and function list. On later loads in the same language it only reloads
        /// parameters and labels. ThemeChanged runs afterwards because it recolors the icons of the
        /// list LanguageChanged just built.
        /// </summary>
        private void PageFunction_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageChanged();
            ThemeChanged();

            //添加页面事件监听
            PageProduct.keyButtonClick += KeyButton_Click;
            PageProduct.ButtonMouseEnter += Chkb_MouseEnter;
            PageProduct.ButtonMouseLeave += Chkb_MouseLeave;
            // Every applied function change, from a detail menu or from this page, is reported
            // here so the page can refresh.
            MenuBase.KeyButtonFunctionChanged += KeyButtonFunctionChanged;      //按键功能改变通知
            this._fuctionMode.RadioModeChanged += RaidoModeChanged;             //出厂或自定义设置改变通知ss
            cmbbDistribution.SelectionChanged += CmbbDistribution_SelectionChanged;
            lvDistribution.SelectionChanged += LvDistribution_SelectionChanged;
            // ControlEventSetter exposes static events, so clicks and hovers from list items that
            // are styled elsewhere reach this page through them.
            ControlEventSetter.lvDiscription_PreviewMouseLeftButtonDown += LvDefault_PreviewMouseLeftButtonDown;
            ControlEventSetter.MouseEnter += Chkb_MouseEnter;
            ControlEventSetter.MouseLeave += Chkb_MouseLeave;
            lvBtnFunction.SelectionChanged += LvBtnFunction_SelectionChanged;
            // The product picture's labels are refreshed whenever JmKeyboard raises FreshLabel.
            JmKeyboard.FreshLabel += RefreshLabel;
            gdFrame.MouseDown += FrameMouse_MouseDown;
            // Non-New navigations in the detail frame are filtered by FrameDetailMenu_Navigating.
            frameDetailMenu.Navigating += FrameDetailMenu_Navigating;
            this.scvProduct.PreviewMouseWheel += ScvProduct_PreviewMouseWheel;

            fm.ProfileSelectedChanged += ProfileSelectedChanged;
            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;
            ControlEventSetter.lvBtnFuncMouseButtonEvent += LvMouseLeftButtonDownEvent;
            // The main window raises this event when the device's report rate changes, and the
            // combo box follows it without writing back.
            MainWindow.HyOHIDReportRateChanged += ReportRateChanged;

            //回报率初始化
            if (fm is JmKeyboard && ((JmKeyboard)fm).IsSupportReportRate)
            {
                // ShowReportRateInfo clears _isMausalReport before setting SelectedIndex. If the
                // index actually changes, the SelectionChanged handler consumes the flag and sets
                // it back to true. If the index is unchanged, no event fires and the flag would
                // stay false.
                ShowReportRateInfo();
                // Setting the flag here covers that unchanged case, so the user's next pick in the
                // combo box is written to the device.
                _isMausalReport = true;
            }
            else
            {
                // Hides the rate controls and compacts the layout for devices that are not
                // JmKeyboard or that report no rate support.
                HiddenReportRate();
            }
        }

        /// <summary>
        /// Each subscription made in PageFunction_Loaded is removed here. A handler added there
        /// without a matching removal here keeps the page reachable from a static event after it is
        /// unloaded.
        /// </summary>
        private void PageFunction_Unloaded(object sender, RoutedEventArgs e)
        {
            PageProduct.keyButtonClick -= KeyButton_Click;
            PageProduct.ButtonMouseEnter -= Chkb_MouseEnter;
            PageProduct.ButtonMouseLeave -= Chkb_MouseLeave;
            MenuBase.KeyButtonFunctionChanged -= KeyButtonFunctionChanged;      //按键功能改变通知
            this._fuctionMode.RadioModeChanged -= RaidoModeChanged;             //出厂或自定义设置改变通知ss
            cmbbDistribution.SelectionChanged -= CmbbDistribution_SelectionChanged;
            lvDistribution.SelectionChanged -= LvDistribution_SelectionChanged;
            ControlEventSetter.lvDiscription_PreviewMouseLeftButtonDown -= LvDefault_PreviewMouseLeftButtonDown;
            ControlEventSetter.MouseEnter -= Chkb_MouseEnter;
            ControlEventSetter.MouseLeave -= Chkb_MouseLeave;
            lvBtnFunction.SelectionChanged -= LvBtnFunction_SelectionChanged;
            JmKeyboard.FreshLabel -= RefreshLabel;
            gdFrame.MouseDown -= FrameMouse_MouseDown;
            frameDetailMenu.Navigating -= FrameDetailMenu_Navigating;
            this.scvProduct.PreviewMouseWheel -= ScvProduct_PreviewMouseWheel;


            // fm is checked for null only here; Loaded subscribes to fm without a check.
            if (fm != null)
                fm.ProfileSelectedChanged -= ProfileSelectedChanged;
            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;

            ControlEventSetter.lvBtnFuncMouseButtonEvent -= LvMouseLeftButtonDownEvent;

            MainWindow.HyOHIDReportRateChanged -= ReportRateChanged;
        }
        /// <summary>
        /// 下拉列表点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void LvMouseLeftButtonDownEvent(object sender, MouseButtonEventArgs e)
        {
            // The handler is fed by a shared static event, so it ignores every ListView except
            // this page's function list.
            ListView lv = sender as ListView;
            //鼠标点击处于按下时间 && 左侧菜单展开 && 鼠标点击子菜单  
            if (null == lv || lv != lvBtnFunction) 
                return;

            // The index is the FunctionItem value of the clicked function entry.
            int index = lv.SelectedIndex;
            
            //防止重复页面跳转
            if (-1 == index)
            {
                // With no function selected, the detail column is animated closed;
                // GridColumnWidthScale_Completed then fixes the final width.
                UiLibrary.AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 0, 200, GridColumnWidthScale_Completed);
                return;
            }

            // A function can only be applied when a key is selected in the key list.
            if (-1 == lvDistribution.SelectedIndex)
                return;
            
            //防止功能无法切换
            int distriButtonId = fm.ObscKeyButtons[lvDistribution.SelectedIndex].KeyId;
            // Runs on release rather than press. Clicking an entry that is already selected raises
            // no SelectionChanged event in WPF, so the button-up path is what lets DEFAULT,
            // SWITCH_LED, DISABLE and FN be applied again to the same key. The other items are
            // handled by LvBtnFunction_SelectionChanged.
            if (e.ButtonState != MouseButtonState.Pressed)
            {
                switch (index)
                {
                    case (int)FunctionItem.DEFAULT:
                    case (int)FunctionItem.SWITCH_LED:
                    case (int)FunctionItem.DISABLE:
                    case (int)FunctionItem.FN:
                        // The key id comes from the normal-layer collection at the list's selected
                        // index.
                        SetDetailMenu(index, distriButtonId);
                        break;
                }
            }
        }

        /// <summary>
        /// 为了避免从起始界面将frame的内容删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FrameDetailMenu_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Only NavigationMode.New, as issued by frameDetailMenu.Navigate in SetDetailMenu,
            // goes through. Back, Forward and Refresh are cancelled, so the frame keeps the menu
            // that SetDetailMenu last put in it.
            if (NavigationMode.New != e.NavigationMode)
            {
                e.Cancel = true; //取消本次转跳
            }
        }

        /// <summary>
        /// 针对sp9100画面不可点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Chkb_MouseEnter(object sender, MouseEventArgs e)
        {
            // While the pointer is over a product-picture key or a ControlEventSetter element,
            // scvProduct_PreviewMouseDown leaves the current key selection alone, because the
            // click belongs to that element.
            _isMouseClickEnable = false;
        }
        private void Chkb_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the element lets clicks on empty scroll-view space clear the selection
            // again.
            _isMouseClickEnable = true;
        }
        /// <summary>
        /// 鼠标按组件是关闭子界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FrameMouse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clearing the selection also raises LvDistribution_SelectionChanged with -1, which
            // clears the highlight on the product picture. The detail column is closed here as
            // well.
            lvDistribution.SelectedIndex = -1;
            UiLibrary.AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 0, 200, GridColumnWidthScale_Completed);
        }

        /// <summary>
        /// 点击空白区域时，如之前有选中按钮，则会取消选中状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void scvProduct_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The flag is false while the pointer is over a key button, so pressing a key in the
            // picture does not deselect it before KeyButton_Click selects it.
            if (_isMouseClickEnable)
            {
                lvDistribution.SelectedIndex = -1;
                UiLibrary.AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 0, 200, GridColumnWidthScale_Completed);
            }
        }

        /// <summary>
        /// 语言切换
        /// </summary>
        public override void LanguageChanged()
        {
            // fm is used as an IInputDevice for GetFunctionParam both in the early-return branch
            // and at the end of the full rebuild.
            IInputDevice device = fm as IInputDevice;
            // The language is unchanged, for example on a second Loaded. Parameters and labels are
            // reloaded, the key selection is cleared, and the detail column is set to zero width
            // immediately, without animation.
            if (_langIndex == LangLibrary.Language.LangId)
            {
                int selectOld = lvDistribution.SelectedIndex;
                device.GetFunctionParam();

                pageProduct.RefreshLabel(fm);
                pageProduct.InitButtonInfo(fm);
                lvDistribution.SelectedIndex = -1;
                this.gdSub.ColumnDefinitions[0].Width = new GridLength(0);
                return;
            }

            // The new language index is recorded so that the next call in this language takes the
            // short branch.
            this._langIndex = LangLibrary.Language.LangId;
            if (fm.DevType == DeviceType.MouseType)
                this.lbKeyConfig.Content = LangLibrary.Language.GetText(LangKey.Txt_KeyConfig);
            else this.lbKeyConfig.Content = LangLibrary.Language.GetText(LangKey.Txt_FunctionConfig);

            // Replacing ItemsSource resets the combo box selection, so it is saved first. A
            // negative value, as on the first build, falls back to DistributionId.DEFAULT, which
            // CmbbDistribution_SelectionChanged treats as show all rows.
            int selectIndex = cmbbDistribution.SelectedIndex;
            if (selectIndex < 0)
                selectIndex = (int)DistributionId.DEFAULT;
            // The two combo box entries depend on the device type: mouse button and scroll-down
            // texts for a mouse, key button and indicator texts otherwise.
            List<string> distribution = new List<string>();
            if (fm.DevType == DeviceType.MouseType)
            {
                distribution.Add(LangLibrary.Language.GetText(LangKey.Txt_MouseButton));
                distribution.Add(LangLibrary.Language.GetText(LangKey.Txt_ScrollDown));
            }
            else
            {
                distribution.Add(LangLibrary.Language.GetText(LangKey.Txt_KeyButton));
                distribution.Add(LangLibrary.Language.GetText(LangKey.Txt_Indicator));
            }

            this.cmbbDistribution.ItemsSource = distribution;
            this.cmbbDistribution.SelectedIndex = selectIndex;

            // This is null when fm does not implement IJmKbdMulitiHighFunction, and in that case
            // the PROGRAM entry gets false.
            IJmKbdMulitiHighFunction jmKbdMulitiHighFunction = fm as IJmKbdMulitiHighFunction;

            // The function list selection is saved here and restored after ItemsSource is
            // replaced.
            selectIndex = lvBtnFunction.SelectedIndex;

            // Entries are added in FunctionItem order, so each entry's ID equals its index. The
            // boolean argument is true for always-offered items, false for PROFILE, FN, TEXT,
            // DIGITIZER and ADVANCE, and the result of a support check for DPI, LED, PROGRAM and
            // SOCD.
            List<MenuItemData> data = new List<MenuItemData>();
            data.Add(new MenuItemData((int)FunctionItem.DEFAULT, LangLibrary.Language.GetText(LangKey.Txt_DefaultState), true));
            data.Add(new MenuItemData((int)FunctionItem.KEY_FUNCTION, LangLibrary.Language.GetText(LangKey.Txt_KeyFunction), true));
            data.Add(new MenuItemData((int)FunctionItem.MOUSE_FUNCTION, LangLibrary.Language.GetText(LangKey.Txt_MouseFunction), true));
            data.Add(new MenuItemData((int)FunctionItem.DPI_CONFIG, LangLibrary.Language.GetText(LangKey.Txt_DPIConfig), fm != null && fm.IsSupportDpi));
            data.Add(new MenuItemData((int)FunctionItem.MACRO, LangLibrary.Language.GetText(LangKey.Txt_Macro), true));
            data.Add(new MenuItemData((int)FunctionItem.SWITCH_LED, LangLibrary.Language.GetText(LangKey.Txt_SwitchLed), fm != null && fm.IsSupportLed));
            data.Add(new MenuItemData((int)FunctionItem.PROFILE, LangLibrary.Language.GetText(LangKey.Txt_ChangeConfig), false));
            data.Add(new MenuItemData((int)FunctionItem.MULTIMEDIA, LangLibrary.Language.GetText(LangKey.Txt_MultiMedia), true));
            data.Add(new MenuItemData((int)FunctionItem.SHORTCUT, LangLibrary.Language.GetText(LangKey.Txt_Shortcut), true));
            data.Add(new MenuItemData((int)FunctionItem.DISABLE, LangLibrary.Language.GetText(LangKey.Txt_Disable), true));
            data.Add(new MenuItemData((int)FunctionItem.FN, LangLibrary.Language.GetText(LangKey.Txt_Fn), false));

            //BLE有的设备不支持按键宏，需要判断下是否支持宏功能
            data.Add(new MenuItemData((int)FunctionItem.PROGRAM, LangLibrary.Language.GetText(LangKey.Txt_RunProgram), jmKbdMulitiHighFunction != null ? jmKbdMulitiHighFunction.IsSupportAppLink : false));
            data.Add(new MenuItemData((int)FunctionItem.TEXT, LangLibrary.Language.GetText(LangKey.Txt_Text), false));
            data.Add(new MenuItemData((int)FunctionItem.DIGITIZER, LangLibrary.Language.GetText(LangKey.Txt_digitizer), false));
            data.Add(new MenuItemData((int)FunctionItem.ADVANCE, LangLibrary.Language.GetText(LangKey.Txt_Advance), false));
            data.Add(new MenuItemData((int)FunctionItem.SOCD, LangLibrary.Language.GetText(LangKey.Txt_SOCD), fm is JmKeyboard && ((JmKeyboard)fm).IsSupportSOCD));

            // The list is assigned through the property so that bindings are notified.
            listBtnFuncData = data;

            // The icon mapping here is the same one ThemeChanged applies, so a change to an icon
            // path has to be made in both methods. Dark mode uses *_Normal.png, light mode uses
            // *_Light_Normal.png, and both share the *_Hover.png images. ADVANCE has no branch in
            // either loop.
            if (Global.theme.Mode == ThemeColorIndex.Dark)
            {
                foreach (var item in listBtnFuncData)
                {
                    if (item.ID == (int)FunctionItem.DEFAULT)
                        item.SetImage("/Images/ButtonFunction/Default_Normal.png", "/Images/ButtonFunction/Default_Hover.png");
                    else if (item.ID == (int)FunctionItem.KEY_FUNCTION)
                        item.SetImage("/Images/ButtonFunction/KbFunction_Normal.png", "/Images/ButtonFunction/KbFunction_Hover.png");
                    else if (item.ID == (int)FunctionItem.MOUSE_FUNCTION)
                        item.SetImage("/Images/ButtonFunction/MouseFunction_Normal.png", "/Images/ButtonFunction/MouseFunction_Hover.png");
                    else if (item.ID == (int)FunctionItem.DPI_CONFIG)
                        item.SetImage("/Images/ButtonFunction/DPI_Normal.png", "/Images/ButtonFunction/DPI_Hover.png");
                    else if (item.ID == (int)FunctionItem.MACRO)
                        item.SetImage("/Images/ButtonFunction/Macro_Normal.png", "/Images/ButtonFunction/Macro_Hover.png");
                    else if (item.ID == (int)FunctionItem.SWITCH_LED)
                        item.SetImage("/Images/ButtonFunction/ChangeLed_Normal.png", "/Images/ButtonFunction/ChangeLed_Hover.png");
                    else if (item.ID == (int)FunctionItem.PROFILE)
                        item.SetImage("/Images/ButtonFunction/ChangeConfig_Normal.png", "/Images/ButtonFunction/ChangeConfig_Hover.png");
                    else if (item.ID == (int)FunctionItem.MULTIMEDIA)
                        item.SetImage("/Images/ButtonFunction/MultiMedia_Normal.png", "/Images/ButtonFunction/MultiMedia_Hover.png");
                    else if (item.ID == (int)FunctionItem.SHORTCUT)
                        item.SetImage("/Images/ButtonFunction/WindowsKey_Normal.png", "/Images/ButtonFunction/WindowsKey_Hover.png");
                    else if (item.ID == (int)FunctionItem.DISABLE)
                        item.SetImage("/Images/ButtonFunction/Disable_Normal.png", "/Images/ButtonFunction/Disable_Hover.png");
                    else if (item.ID == (int)FunctionItem.FN)
                        item.SetImage("/Images/ButtonFunction/Fn_Normal.png", "/Images/ButtonFunction/Fn_Hover.png");
                    else if (item.ID == (int)FunctionItem.PROGRAM)
                        item.SetImage("/Images/ButtonFunction/RunProgram_Normal.png", "/Images/ButtonFunction/RunProgram_Hover.png");
                    else if (item.ID == (int)FunctionItem.TEXT)
                        item.SetImage("/Images/ButtonFunction/TextFunction_Normal.png", "/Images/ButtonFunction/TextFunction_Hover.png");
                    else if (item.ID == (int)FunctionItem.DIGITIZER)
                        item.SetImage("/Images/ButtonFunction/Digitizer_Normal.png", "/Images/ButtonFunction/Digitizer_Hover.png");
                    else if (item.ID == (int)FunctionItem.SOCD)
                        item.SetImage("/Images/ButtonFunction/SOCD_Normal.png", "/Images/ButtonFunction/SOCD_Hover.png");
                }
            }
            else
            {
                foreach (var item in listBtnFuncData)
                {
                    if (item.ID == (int)FunctionItem.DEFAULT)
                        item.SetImage("/Images/ButtonFunction/Default_Light_Normal.png", "/Images/ButtonFunction/Default_Hover.png");
                    else if (item.ID == (int)FunctionItem.KEY_FUNCTION)
                        item.SetImage("/Images/ButtonFunction/KbFunction_Light_Normal.png", "/Images/ButtonFunction/KbFunction_Hover.png");
                    else if (item.ID == (int)FunctionItem.MOUSE_FUNCTION)
                        item.SetImage("/Images/ButtonFunction/MouseFunction_Light_Normal.png", "/Images/ButtonFunction/MouseFunction_Hover.png");
                    else if (item.ID == (int)FunctionItem.DPI_CONFIG)
                        item.SetImage("/Images/ButtonFunction/DPI_Light_Normal.png", "/Images/ButtonFunction/DPI_Hover.png");
                    else if (item.ID == (int)FunctionItem.MACRO)
                        item.SetImage("/Images/ButtonFunction/Macro_Light_Normal.png", "/Images/ButtonFunction/Macro_Hover.png");
                    else if (item.ID == (int)FunctionItem.SWITCH_LED)
                        item.SetImage("/Images/ButtonFunction/ChangeLed_Light_Normal.png", "/Images/ButtonFunction/ChangeLed_Hover.png");
                    else if (item.ID == (int)FunctionItem.PROFILE)
                        item.SetImage("/Images/ButtonFunction/ChangeConfig_Light_Normal.png", "/Images/ButtonFunction/ChangeConfig_Hover.png");
                    else if (item.ID == (int)FunctionItem.MULTIMEDIA)
                        item.SetImage("/Images/ButtonFunction/MultiMedia_Light_Normal.png", "/Images/ButtonFunction/MultiMedia_Hover.png");
                    else if (item.ID == (int)FunctionItem.SHORTCUT)
                        item.SetImage("/Images/ButtonFunction/WindowsKey_Light_Normal.png", "/Images/ButtonFunction/WindowsKey_Hover.png");
                    else if (item.ID == (int)FunctionItem.DISABLE)
                        item.SetImage("/Images/ButtonFunction/Disable_Light_Normal.png", "/Images/ButtonFunction/Disable_Hover.png");
                    else if (item.ID == (int)FunctionItem.FN)
                        item.SetImage("/Images/ButtonFunction/Fn_Light_Normal.png", "/Images/ButtonFunction/Fn_Hover.png");
                    else if (item.ID == (int)FunctionItem.PROGRAM)
                        item.SetImage("/Images/ButtonFunction/RunProgram_Light_Normal.png", "/Images/ButtonFunction/RunProgram_Hover.png");
                    else if (item.ID == (int)FunctionItem.TEXT)
                        item.SetImage("/Images/ButtonFunction/TextFunction_Light_Normal.png", "/Images/ButtonFunction/TextFunction_Hover.png");
                    else if (item.ID == (int)FunctionItem.DIGITIZER)
                        item.SetImage("/Images/ButtonFunction/Digitizer_Light_Normal.png", "/Images/ButtonFunction/Digitizer_Hover.png");
                    else if (item.ID == (int)FunctionItem.SOCD)
                        item.SetImage("/Images/ButtonFunction/SOCD_Light_Normal.png", "/Images/ButtonFunction/SOCD_Hover.png");
                }
            }

            // ItemsSource is also set directly, and the saved selection is put back. Restoring the
            // index with the mouse away from the list does not reapply a function, because
            // LvBtnFunction_SelectionChanged requires IsMouseOver.
            lvBtnFunction.ItemsSource = listBtnFuncData;
            lvBtnFunction.SelectedIndex = selectIndex;

            // The key selection is kept around GetFunctionParam so that the same row stays
            // selected after the device parameters are reloaded.
            int selecteOld = lvDistribution.SelectedIndex;
            device.GetFunctionParam();
            lvDistribution.SelectedIndex = selecteOld;

            // The product picture is redrawn from the refreshed button data.
            pageProduct.InitButtonInfo(fm);
        }

        /// <summary>
        /// 主题改变
        /// </summary>
        protected override void ThemeChanged()
        {
            // The dark theme uses translucent panels: alpha 80 black for the config area and alpha
            // 128 dark gray (26,26,26) for the three list grids, with white list text.
            if (Global.theme.Mode == ThemeColorIndex.Dark)
            {
                this.bdConfigArea.Background = new SolidColorBrush(Color.FromArgb(80, 0, 0, 0));
                this.gdDistrubution.Background = this.gdFunction.Background = this.gdDetail.Background
                    = new SolidColorBrush(Color.FromArgb(128, 26, 26, 26));
                this.gdProfile.Background = new SolidColorBrush(Color.FromRgb(0x21, 0x21, 0x21));
                this.lvDistribution.Foreground = this.lvBtnFunction.Foreground
                    = new SolidColorBrush(Global.COLOR_WHITE);
                this.cmbbDistribution.Background = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                this.cmbbDistribution.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                // btnTip.Tag carries a color string, #313131 in dark mode and #F0F0F0 in light
                // mode.
                this.btnTip.Tag = "#313131";

                // Icons are swapped only when the function list already exists as a
                // List<MenuItemData>. On Loaded, LanguageChanged has built it by then, and a theme
                // event before that only recolors the panels.
                var menuInfo = this.lvBtnFunction.ItemsSource as List<MenuItemData>;
                if (menuInfo != null)
                {
                    foreach (var item in menuInfo)
                    {
                        if (item.ID == (int)FunctionItem.DEFAULT)
                            item.SetImage("/Images/ButtonFunction/Default_Normal.png", "/Images/ButtonFunction/Default_Hover.png");
                        else if (item.ID == (int)FunctionItem.KEY_FUNCTION)
                            item.SetImage("/Images/ButtonFunction/KbFunction_Normal.png", "/Images/ButtonFunction/KbFunction_Hover.png");
                        else if (item.ID == (int)FunctionItem.MOUSE_FUNCTION)
                            item.SetImage("/Images/ButtonFunction/MouseFunction_Normal.png", "/Images/ButtonFunction/MouseFunction_Hover.png");
                        else if (item.ID == (int)FunctionItem.DPI_CONFIG)
                            item.SetImage("/Images/ButtonFunction/DPI_Normal.png", "/Images/ButtonFunction/DPI_Hover.png");
                        else if (item.ID == (int)FunctionItem.MACRO)
                            item.SetImage("/Images/ButtonFunction/Macro_Normal.png", "/Images/ButtonFunction/Macro_Hover.png");
                        else if (item.ID == (int)FunctionItem.SWITCH_LED)
                            item.SetImage("/Images/ButtonFunction/ChangeLed_Normal.png", "/Images/ButtonFunction/ChangeLed_Hover.png");
                        else if (item.ID == (int)FunctionItem.PROFILE)
                            item.SetImage("/Images/ButtonFunction/ChangeConfig_Normal.png", "/Images/ButtonFunction/ChangeConfig_Hover.png");
                        else if (item.ID == (int)FunctionItem.MULTIMEDIA)
                            item.SetImage("/Images/ButtonFunction/MultiMedia_Normal.png", "/Images/ButtonFunction/MultiMedia_Hover.png");
                        else if (item.ID == (int)FunctionItem.SHORTCUT)
                            item.SetImage("/Images/ButtonFunction/WindowsKey_Normal.png", "/Images/ButtonFunction/WindowsKey_Hover.png");
                        else if (item.ID == (int)FunctionItem.DISABLE)
                            item.SetImage("/Images/ButtonFunction/Disable_Normal.png", "/Images/ButtonFunction/Disable_Hover.png");
                        else if (item.ID == (int)FunctionItem.FN)
                            item.SetImage("/Images/ButtonFunction/Fn_Normal.png", "/Images/ButtonFunction/Fn_Hover.png");
                        else if (item.ID == (int)FunctionItem.PROGRAM)
                            item.SetImage("/Images/ButtonFunction/RunProgram_Normal.png", "/Images/ButtonFunction/RunProgram_Hover.png");
                        else if (item.ID == (int)FunctionItem.TEXT)
                            item.SetImage("/Images/ButtonFunction/TextFunction_Normal.png", "/Images/ButtonFunction/TextFunction_Hover.png");
                        else if (item.ID == (int)FunctionItem.DIGITIZER)
                            item.SetImage("/Images/ButtonFunction/Digitizer_Normal.png", "/Images/ButtonFunction/Digitizer_Hover.png");
                        else if (item.ID == (int)FunctionItem.SOCD)
                            item.SetImage("/Images/ButtonFunction/SOCD_Normal.png", "/Images/ButtonFunction/SOCD_Hover.png");

                    }
                }
            }
            else
            {
                // The light theme uses opaque gray 224 panels with black list text and a white
                // combo box.
                this.bdConfigArea.Background = new SolidColorBrush(Color.FromRgb(0xE0, 0xE0, 0xE0));
                this.gdDistrubution.Background = this.gdFunction.Background = this.gdDetail.Background
                    = new SolidColorBrush(Color.FromRgb(224, 224, 224));
                this.gdProfile.Background = new SolidColorBrush(Color.FromRgb(0xE0, 0xE0, 0xE0));
                this.lvDistribution.Foreground = this.lvBtnFunction.Foreground
                    = new SolidColorBrush(Global.COLOR_BLACK);
                this.cmbbDistribution.Background = new SolidColorBrush(Global.COLOR_WHITE);
                this.cmbbDistribution.Foreground = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                this.btnTip.Tag = "#F0F0F0";

                var menuInfo = this.lvBtnFunction.ItemsSource as List<MenuItemData>;
                if (menuInfo != null)
                {
                    foreach (var item in menuInfo)
                    {
                        if (item.ID == (int)FunctionItem.DEFAULT)
                            item.SetImage("/Images/ButtonFunction/Default_Light_Normal.png", "/Images/ButtonFunction/Default_Hover.png");
                        else if (item.ID == (int)FunctionItem.KEY_FUNCTION)
                            item.SetImage("/Images/ButtonFunction/KbFunction_Light_Normal.png", "/Images/ButtonFunction/KbFunction_Hover.png");
                        else if (item.ID == (int)FunctionItem.MOUSE_FUNCTION)
                            item.SetImage("/Images/ButtonFunction/MouseFunction_Light_Normal.png", "/Images/ButtonFunction/MouseFunction_Hover.png");
                        else if (item.ID == (int)FunctionItem.DPI_CONFIG)
                            item.SetImage("/Images/ButtonFunction/DPI_Light_Normal.png", "/Images/ButtonFunction/DPI_Hover.png");
                        else if (item.ID == (int)FunctionItem.MACRO)
                            item.SetImage("/Images/ButtonFunction/Macro_Light_Normal.png", "/Images/ButtonFunction/Macro_Hover.png");
                        else if (item.ID == (int)FunctionItem.SWITCH_LED)
                            item.SetImage("/Images/ButtonFunction/ChangeLed_Light_Normal.png", "/Images/ButtonFunction/ChangeLed_Hover.png");
                        else if (item.ID == (int)FunctionItem.PROFILE)
                            item.SetImage("/Images/ButtonFunction/ChangeConfig_Light_Normal.png", "/Images/ButtonFunction/ChangeConfig_Hover.png");
                        else if (item.ID == (int)FunctionItem.MULTIMEDIA)
                            item.SetImage("/Images/ButtonFunction/MultiMedia_Light_Normal.png", "/Images/ButtonFunction/MultiMedia_Hover.png");
                        else if (item.ID == (int)FunctionItem.SHORTCUT)
                            item.SetImage("/Images/ButtonFunction/WindowsKey_Light_Normal.png", "/Images/ButtonFunction/WindowsKey_Hover.png");
                        else if (item.ID == (int)FunctionItem.DISABLE)
                            item.SetImage("/Images/ButtonFunction/Disable_Light_Normal.png", "/Images/ButtonFunction/Disable_Hover.png");
                        else if (item.ID == (int)FunctionItem.FN)
                            item.SetImage("/Images/ButtonFunction/Fn_Light_Normal.png", "/Images/ButtonFunction/Fn_Hover.png");
                        else if (item.ID == (int)FunctionItem.PROGRAM)
                            item.SetImage("/Images/ButtonFunction/RunProgram_Light_Normal.png", "/Images/ButtonFunction/RunProgram_Hover.png");
                        else if (item.ID == (int)FunctionItem.TEXT)
                            item.SetImage("/Images/ButtonFunction/TextFunction_Light_Normal.png", "/Images/ButtonFunction/TextFunction_Hover.png");
                        else if (item.ID == (int)FunctionItem.DIGITIZER)
                            item.SetImage("/Images/ButtonFunction/Digitizer_Light_Normal.png", "/Images/ButtonFunction/Digitizer_Hover.png");
                        else if (item.ID == (int)FunctionItem.SOCD)
                            item.SetImage("/Images/ButtonFunction/SOCD_Light_Normal.png", "/Images/ButtonFunction/SOCD_Hover.png");
                    }
                }
            }
        }

        /// <summary>
        /// 初始化面界
        /// </summary>
        private void InitPage()
        {
            // The device is read as an IInputDevice for the initial GetFunctionParam.
            IInputDevice device = fm as IInputDevice;
            //按钮样式
            this.btnContract.SetResourceReference(ImageButton.NormalImageProperty, "Theme.Common.Contract.Normal");
            // Resource references follow theme dictionary changes by themselves, so these button
            // images need no handling in ThemeChanged.
            this.btnContract.SetResourceReference(ImageButton.HoverImageProperty, "Theme.Common.Contract.Hover");
            this.btnContract.SetResourceReference(ImageButton.PressedImageProperty, "Theme.Common.Contract.Normal");
            this.btnExtand.SetResourceReference(ImageButton.NormalImageProperty, "Theme.Common.Extand.Normal");
            this.btnExtand.SetResourceReference(ImageButton.HoverImageProperty, "Theme.Common.Extand.Hover");
            this.btnExtand.SetResourceReference(ImageButton.PressedImageProperty, "Theme.Common.Extand.Normal");
            this.cmbbxReportRate.SetResourceReference(Control.ForegroundProperty, "Theme.Color.FontColor");
            this.cmbbxReportRate.SetResourceReference(Control.BackgroundProperty, "Theme.Color.ThirdBackground");

            // The expand button starts hidden, but btnContract_Click at the end of this method
            // shows it again. The tip button is only shown in Fn mode.
            this.btnExtand.Visibility = Visibility.Hidden;
            this.btnTip.Visibility = Visibility.Hidden;
            // The page opens on the normal layer, so the normal-mode button starts highlighted and
            // disabled.
            SetFrontSideButtonState(true);

            // Both mode checkboxes share one UserMode instance, and its Mode setter drives
            // RadioModeChanged.
            this.chkbxDefault.DataContext = _fuctionMode;
            this.chkbxCustom.DataContext = _fuctionMode;
            // All detail menus are built up front and reused. The advance menu takes no window or
            // device.
            this._kbdMenu = new MenuKeyboardJmKeyboard(_mainWindow, fm);
            this._btnMenu = new MenuButtonJmKeyboard(_mainWindow, fm);
            this._dpiMenu = new MenuDpiJm(_mainWindow, fm);
            this._macroMenu = new MenuMacroJm(_mainWindow, fm);
            this._profileMenu = new MenuProfile(_mainWindow, fm);
            this._programMenu = new MenuProgram(_mainWindow, fm);
            this._multiMediaMenu = new MenuMultiMediaJmKeyboard(_mainWindow, fm);
            this._shortcutMenu = new MenuShortcutJmKeyboard(_mainWindow, fm);
            this._textMenu = new MenuText(_mainWindow, fm);
            this._digitizerMenu = new MenuDigitizer(_mainWindow, fm);
            this._advanceMenu = new MenuAdvance();
            this._socdJmMenu = new MenuSOCDJm(_mainWindow, this, fm);

            // The detail column starts collapsed and opens only once a key and a function are
            // chosen.
            this.gdSub.ColumnDefinitions[0].Width = new GridLength(0);
            //下拉列表数据源赋值
            device.GetFunctionParam();

            // The key list starts on the normal-layer collection. Later code swaps it to
            // ObscFnKeyButtons when sel_fn_layer is nonzero.
            this.lvDistribution.ItemsSource = fm.ObscKeyButtons;

            //根据设备不同加载不同的事实图
            if (fm.DevType == DeviceType.MouseType)
            {
                this.pageProduct = new PageMouse(_mainWindow, fm);
                this.scvProduct.Height = 500;
            }
            else if (fm.DevType == DeviceType.KeyboardType)
            {
                this.pageProduct = new PageKeyboard(fm);
                this.scvProduct.Height = 400;
            }

            // The product view starts in normal mode, to match sel_fn_layer after
            // btnNormalMode_Click.
            pageProduct.FnModeChanged(PageProduct.PAGE_MODE.Normal);
            frameProduct.Navigate(pageProduct);
            _isMouseClickEnable = true;

            // The checkboxes show Custom when the product page's checkFunction returns true, and
            // Default otherwise.
            this._fuctionMode.Mode = this.pageProduct.checkFunction() ?
                UserModeIndex.Custom : UserModeIndex.Default;
            // Collapses the left column of gdMain through its animation and shows btnExtand, so
            // the page opens with that column contracted.
            btnContract_Click(null, null);
            /////////////////////页面操作ends////////////////////

            if (fm is JmKeyboard && ((JmKeyboard)fm).IsSupportReportRate)
            {
                ShowReportRateInfo();
            }
            else
            {
                HiddenReportRate();
            }
        }

        /// <summary>
        /// 平滑滚动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScvProduct_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The wheel scrolls the product picture sideways. A positive delta (wheel up) moves
            // two lines left, and zero or a negative delta moves two lines right.
            var sv = sender as ScrollViewer;
            if (e.Delta > 0)
            {
                sv.LineLeft();
                sv.LineLeft();
            }
            else
            {
                sv.LineRight();
                sv.LineRight();
            }
            // Marking the event handled stops the ScrollViewer's own vertical wheel scrolling.
            e.Handled = true;
        }
        #region profile
        /// <summary>
        /// profile修改
        /// </summary>
        /// <param name="profile">现在的profile</param>
        /// <param name="selectedId">现选择的profile</param>
        /// <param name="oldId">原选择的profile</param>
        private void ProfileSelectedChanged(byte profileID, int selectedId, int oldId)
        {
            // Invoke runs the body on the page's dispatcher thread and waits for it, because the
            // body touches controls whichever thread raises ProfileSelectedChanged.
            this.Dispatcher.Invoke(new Action(() =>
            {
                (fm as IInputDevice).GetFunctionParam();
                // The product picture is rebuilt from the newly loaded profile's buttons before
                // the mode is judged.
                pageProduct.InitButtonInfo(fm);

                //刷新画面上的显示按键
                this._fuctionMode.Mode = this.pageProduct.checkFunction() ?
                    UserModeIndex.Custom : UserModeIndex.Default;
                // Uses the overload that checks the profile at selectedId, not fm.CurrentProfile.
                RaidoModeChanged(this._fuctionMode.Mode, selectedId);
                // Every profile switch returns the page to the normal layer, resets the FN and
                // SOCD entries and rebuilds the key list.
                btnNormalMode_Click(null, null);

                // The rate list and the current rate are re-read for the new profile.
                if (fm is JmKeyboard && ((JmKeyboard)fm).IsSupportReportRate)
                {
                    ShowReportRateInfo();
                    _isMausalReport = true;
                }
                else
                {
                    HiddenReportRate();
                }
            }));
        }
        #endregion

        #region 功能设置
        /// <summary>
        /// 毕业或自定义选择回调
        /// </summary>
        /// <param name="mode">当前模式</param>
        private void RaidoModeChanged(UserModeIndex mode)
        {
            // Handles the Default/Custom checkbox. It acts only when the chosen mode disagrees
            // with the current profile. For example, choosing Default while the profile already
            // matches ProfileDefalut (ignoring response time) changes nothing.
            IInputDevice device = fm as IInputDevice;
            ProfileBase curProfile = fm.CurrentProfile;
            if (mode == UserModeIndex.Default)
            {
                // The profile differs from the defaults, so the defaults are applied and the page
                // reloads and returns to the normal layer.
                if (!curProfile.CompareKeyButtonParamWithoutResponseTime(fm.ProfileDefalut))
                {
                    fm.SetFunctionDefault();
                    device.GetFunctionParam();
                    pageProduct.InitButtonInfo(fm);
                    btnNormalMode_Click(null, null);
                }
            }
            else
            {
                // Choosing Custom while the profile equals the defaults restores the backup
                // through SetFunctionBackup.
                if (curProfile.CompareKeyButtonParamWithoutResponseTime(fm.ProfileDefalut))
                {
                    fm.SetFunctionBackup();
                    device.GetFunctionParam();
                    pageProduct.InitButtonInfo(fm);
                    btnNormalMode_Click(null, null);
                }
            }
        }

        /// <summary>
        /// Used by ProfileSelectedChanged with the newly selected profile. Unlike the one-argument
        /// overload, it refreshes the key list itself and leaves the layer reset to its caller.
        /// </summary>
        private void RaidoModeChanged(UserModeIndex mode, int selectedId)
        {
            IInputDevice device = fm as IInputDevice;
            ProfileBase curProfile = fm.ObscProfiles[selectedId];
            if (mode == UserModeIndex.Default)
            {
                if (!curProfile.CompareKeyButtonParamWithoutResponseTime(fm.ProfileDefalut))
                {
                    fm.SetFunctionDefault();
                    device.GetFunctionParam();

                    // Setting ItemsSource to null first forces the ListView to rebuild even when
                    // the same collection instance is assigned again.
                    lvDistribution.ItemsSource = null;
                    lvDistribution.ItemsSource = fm.sel_fn_layer == 0 ? fm.ObscKeyButtons : fm.ObscFnKeyButtons;

                    pageProduct.InitButtonInfo(fm);
                }
            }
            else
            {
                if (curProfile.CompareKeyButtonParamWithoutResponseTime(fm.ProfileDefalut))
                {
                    fm.SetFunctionBackup();
                    device.GetFunctionParam();

                    lvDistribution.ItemsSource = null;
                    lvDistribution.ItemsSource = fm.sel_fn_layer == 0 ? fm.ObscKeyButtons : fm.ObscFnKeyButtons;

                    pageProduct.InitButtonInfo(fm);

                }
            }
        }

        /// <summary>
        /// 按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void KeyButton_Click(object sender, RoutedEventArgs e)
        {
            // The clicked CheckBox's Tag holds a key id, and its position in the normal-layer
            // collection becomes the list selection. For example, with Tag 5 and the third item's
            // KeyId equal to 5, SelectedIndex becomes 2. An id with no match leaves the selection
            // unchanged.
            int id = System.Convert.ToInt32((sender as CheckBox).Tag);
            int index = 0; //PageFunction
            foreach (KeyButtonParamBase data in fm.ObscKeyButtons)
            {
                if (data.KeyId == id)
                {
                    lvDistribution.SelectedIndex = index;
                    lvDistribution.ScrollIntoView(lvDistribution.SelectedItem);
                    return;
                }
                ++index;
            }
        }

        /// <summary>
        /// 下拉列表枚举页面事件
        /// </summary>
        private void CmbbDistribution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A negative index, as while ItemsSource is being replaced, is ignored.
            int sel = (sender as ComboBox).SelectedIndex;
            if (sel >= 0)
            {
                ObservableCollection<KeyButtonParamBase> items_key = null;
                // Row heights are set on the collection of the layer being shown.
                if (fm.sel_fn_layer == 0)
                {
                    items_key = fm.ObscKeyButtons;
                }
                else
                {
                    items_key = fm.ObscFnKeyButtons;
                }
                foreach (KeyButtonParamBase data in items_key)
                {
                    //设置按键 与单键时只显示自定义和按钮，不显示恢复默认设置
                    data.ItemHight = sel == (int)DistributionId.DEFAULT || data.IsCustom ?
                        35 : 0;
                }
            }
        }

        /// <summary>
        /// Opens the detail column when an item in the list is pressed and gdFrame sits in grid
        /// column 0. The column is 174 wide for the four immediate functions and 350 for functions
        /// that show a menu.
        /// </summary>
        public void LvDefault_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //鼠标点击为执行列表里面的事件而不是
            if (Grid.GetColumn(gdFrame) == 0)
            {
                int index = lvBtnFunction.SelectedIndex;
                //防止重复页面跳转
                if (-1 != index)
                {
                    switch (index)
                    {
                        case (int)FunctionItem.DEFAULT:
                        case (int)FunctionItem.SWITCH_LED:
                        case (int)FunctionItem.DISABLE:
                        case (int)FunctionItem.FN:
                            UiLibrary.AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 174, 200, GridColumnWidthScale_Completed);
                            break;
                        default:
                            UiLibrary.AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 350, 200, GridColumnWidthScale_Completed);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 按键枚举页面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LvDistribution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Runs for user clicks and for programmatic changes from KeyButton_Click and
            // FrameMouse_MouseDown.
            int distriSel = (sender as ListView).SelectedIndex;

            // -1 is passed on to clear the picture's highlight, and the detail column closes.
            if (-1 == distriSel)
            {
                pageProduct.SetKeyButtonState(distriSel);
                UiLibrary.AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 0, 200, GridColumnWidthScale_Completed);
            }
            else
            {
                // The key id is read from the normal-layer collection at this index, whichever
                // layer is shown.
                int distriButtonId = fm.ObscKeyButtons[distriSel].KeyId;

                //不是第三层按键则屏蔽“fn设置”按钮
                if (fm.sel_fn_layer == 0 && distriButtonId >= 10 && distriButtonId <= 13)
                {
                    // This only disables the entry. btnNormalMode_Click and btnFnMode_Click also
                    // set it false, and only LanguageChanged rebuilds it.
                    listBtnFuncData[(int)FunctionItem.FN].IsEnabled = false;
                }


                // CurrentButton is what KeyButtonFunctionChanged and the Set* methods read and
                // overwrite, so it must point at the selected row's object before any function is
                // applied.
                fm.CurrentButton = fm.sel_fn_layer == 0 ? fm.ObscKeyButtons[distriSel] : fm.ObscFnKeyButtons[distriSel];
                // Selecting the entry with the pointer over the key list does not fire
                // LvBtnFunction_SelectionChanged's work, because that handler requires
                // IsMouseOver. The call below opens the matching menu instead.
                lvBtnFunction.SelectedIndex = fm.CurrentButton.IconID;
                SetBtnFunctionItem(distriSel, fm.CurrentButton.IconID);

                // Highlights the chosen key on the product picture.
                pageProduct.SetKeyButtonState(distriButtonId);
            }
        }
        /// <summary>
        /// 按键功能修改通知
        /// </summary>
        /// <param name="param"></param>
        private unsafe void KeyButtonFunctionChanged(KeyButtonParamBase paramNew, KeyButtonParamBase paramOld)
        {
            // The method is unsafe because it passes the address of a local VirtualFunctionParam
            // to DataSource.
            IInputDevice device = fm as IInputDevice;

            // The combo box index decides whether non-custom rows stay visible.
            int gearSel = cmbbDistribution.SelectedIndex;

            //设置按键切换界面按键状态
            fm.CurrentButton.Copy(paramNew);

            // Row height 36 shows the row. It stays visible when the button is custom or when the
            // combo box is on DistributionId.DEFAULT.
            fm.CurrentButton.ItemHight = fm.CurrentButton.IsCustom || gearSel == (int)DistributionId.DEFAULT ? 36 : 0;

            // One custom button is enough to switch the checkboxes to Custom.
            if (fm.CurrentButton.IsCustom)
                this._fuctionMode.Mode = UserModeIndex.Custom;

            //判断是否为默认设置
            if (this._fuctionMode.Mode == UserModeIndex.Default)
            {
                // In Default mode, both layers are scanned for any custom button. For example, if
                // only an Fn-layer key is custom, the first loop ends, the second finds it, and
                // Mode becomes Custom. If Mode was already Custom, this scan is skipped and Mode
                // stays Custom.
                bool isdefault = true;
                ObservableCollection<KeyButtonParamBase> data = fm.ObscKeyButtons;
                ObservableCollection<KeyButtonParamBase> dataFn = fm.ObscFnKeyButtons;
                foreach (KeyButtonParamBase info in data)
                {
                    if (info.IsCustom)
                    {
                        isdefault = false;
                        break;
                    }
                }

                foreach (KeyButtonParamBase info in dataFn)
                {
                    if (!isdefault)
                        break;

                    if (info.IsCustom)
                    {
                        isdefault = false;
                        break;
                    }
                }

                this._fuctionMode.Mode = isdefault ? UserModeIndex.Default : UserModeIndex.Custom;
            }

            //按键颜色改变
            pageProduct.SetKeyButtonState(paramNew.KeyId);
            // The picture shows the new function of CurrentButton after it has been updated above.
            pageProduct.FunctionChanged(fm.CurrentButton);

            //按键功能改变同时按键按下，保存之前功能 
            if (device.IsPressed[paramNew.ID])
            {
                // A key can have its function replaced while it is physically held down. In that
                // case, the old function of the listed types is sent as a virtual function for the
                // selected device.
                int selectedId = Global.SelectedDeviceId;

                if (paramOld.FunctionId == (int)ItemType.KB_BOARD
                    || paramOld.FunctionId == (int)ItemType.MOUSE_WHELL
                    || paramOld.FunctionId == (int)ItemType.MOUSE_CLICK
                    || paramOld.FunctionId == (int)ItemType.KEY_MACRO
                    || paramOld.FunctionId == (int)ItemType.HORIZONTAL_WHEEL
                    || paramOld.FunctionId == (int)ItemType.MACRO_LIST
                    || paramOld.FunctionId == (int)ItemType.CYCLE_MACRO
                    || paramOld.FunctionId == (int)ItemType.WINDOWS_SYSTEM_FUNCTION
                    || paramOld.FunctionId == (int)ItemType.PROGRAM_FULGENT
                    || paramOld.FunctionId == (int)ItemType.MULTI_MEDIA_BUTTON
                    || paramOld.FunctionId == (int)ItemType.TEXT_FUNCTION
                    || paramOld.FunctionId == (int)ItemType.DIGITIZER_FUNCTION)
                {
                    // A mouse passes the old Data[0] as the fourth argument, and a keyboard passes
                    // 0.
                    if (fm is IMouse)
                    {
                        VirtualFunctionParam param = MainWindow.GetVirtualFunctionParam(
                            paramOld, fm.Vid, fm.Pid, paramOld.Data[0],
                            device.KeyFnState[paramOld.ID], selectedId);
                        // The struct lives on this method's stack, and its address is cast to int
                        // for the call.
                        DataSource.SetMouseVirturalFunction((int)(&param), DataSource.callbackFunc);
                    }
                    else if (fm is IKeyboard)
                    {
                        VirtualFunctionParam param = MainWindow.GetVirtualFunctionParam(
                            paramOld, fm.Vid, fm.Pid, 0,
                            device.KeyFnState[paramOld.ID], selectedId);
                        DataSource.SetKeyboardVirturalFunction((int)(&param), DataSource.callbackFunc);
                    }
                }
            }

            // Called last; its body is empty.
            RefreshKeyboard();
        }
        /// <summary>
        /// 选择改变的时候
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LvBtnFunction_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only selections made with the pointer over the list apply a function, so index
            // changes made by code, as in LvDistribution_SelectionChanged or LanguageChanged, open
            // nothing.
            var sFunction = sender as ListView;
            //只有鼠标移动触发时则触发响应
            if (null != sFunction && sFunction.IsMouseOver)
            {
                int funcSel = sFunction.SelectedIndex;
                SetBtnFunctionItem(lvDistribution.SelectedIndex, funcSel);
            }
        }

        /// <summary>
        /// 根据揽下列表的选项页选择页面
        /// </summary>
        /// <param name="functionSel"></param>
        private void SetBtnFunctionItem(int distriSel, int functionSel)
        {
            // With no function selected, the detail column is set to the narrow 174 width.
            if (-1 == functionSel)
            {
                UiLibrary.AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 174, 200, GridColumnWidthScale_Completed);
            }
            else
            {
                if (-1 != distriSel)
                {
                    // The key id is read from the normal-layer collection at the current key-list
                    // index.
                    int DistriButtonId = fm.ObscKeyButtons[lvDistribution.SelectedIndex].KeyId;
                    switch (functionSel)
                    {
                        // These four are only sized here; their function is written on button
                        // release in LvMouseLeftButtonDownEvent.
                        case (int)FunctionItem.DEFAULT:
                        case (int)FunctionItem.SWITCH_LED:
                        case (int)FunctionItem.DISABLE:
                        case (int)FunctionItem.FN:
                            UiLibrary.AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 174, 200, GridColumnWidthScale_Completed);
                            break;
                        default:
                            {
                                // Every other item opens its detail menu for the selected key.
                                SetDetailMenu(functionSel, DistriButtonId);
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 设置菜单属性
        /// </summary>
        private void SetDetailMenu(int id, int keyId)
        {
            // menu stays null for the four immediate functions and for ids outside FunctionItem,
            // and that null selects the narrow layout below.
            MenuBase menu = null;

            switch ((FunctionItem)id)
            {
                // DEFAULT, SWITCH_LED, DISABLE and FN write the button directly and show no menu.
                case FunctionItem.DEFAULT:
                    SetKeyButtonDefault();
                    break;
                case FunctionItem.KEY_FUNCTION:
                    menu = _kbdMenu;
                    break;
                case FunctionItem.MOUSE_FUNCTION:
                    menu = _btnMenu;
                    break;
                case FunctionItem.DPI_CONFIG:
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
                case FunctionItem.FN:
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
                case FunctionItem.SOCD:
                    menu = _socdJmMenu;
                    break;
            }

            // A menu gets the wide 350 column. Navigate is a New navigation, so
            // FrameDetailMenu_Navigating lets it through, and ReLoad refreshes the menu for the
            // current button.
            if (null != menu)
            {
                UiLibrary.AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 350, 200, GridColumnWidthScale_Completed);
                frameDetailMenu.Navigate(menu);
                menu.ReLoad();
            }
            else
            {
                // Without a menu, the frame is given an empty MenuBase so the previous menu
                // disappears.
                UiLibrary.AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 174, 200, GridColumnWidthScale_Completed);
                frameDetailMenu.Navigate(new MenuBase());
            }

        }

        /// <summary>
        /// 设置按键功能为默认
        /// </summary>
        public void SetKeyButtonDefault()
        {
            // param stays null when DevType is neither mouse nor keyboard, and then nothing is
            // written.
            KeyButtonParamBase param = null;
            KeyButtonParamBase paramOld = new KeyButtonParamBase(fm);
            // A copy of the button before the change, passed to KeyButtonFunctionChanged for the
            // held-key handling.
            paramOld.Copy(fm.CurrentButton);

            int layer = fm.sel_fn_layer;
            int btid = fm.CurrentButton.ID;
            // A keyboard takes its IsMacMode flag. Any other device treats a nonzero layer as that
            // mode.
            bool isMacMode = fm is IKeyboard ? (fm as IKeyboard).IsMacMode : (0 != layer);
            // The default entry is looked up by the button's ID, not by its KeyId.
            ProfileKeyButtonParam defParam = fm.ProfileDefalut.GetDefaultKeyButtonParam(btid, isMacMode);

            if (fm.DevType == DeviceType.MouseType)
            {
                // The mouse and keyboard types get the same arguments. The last argument is true
                // for any layer other than 0.
                param = new ButtonParam(btid, defParam.KeyId, defParam.FunctionId, defParam.Data,
                    fm, false, layer != 0);
            }
            else if (fm.DevType == DeviceType.KeyboardType)
            {
                param = new KeyParam(btid, defParam.KeyId, defParam.FunctionId, defParam.Data,
                    fm, false, layer != 0);
            }

            // Skipped when the button already equals its default. The page is refreshed only if
            // SetKeyButtonFunction reports success.
            if (param != null && !param.Compare(fm.CurrentButton))
            {
                if (fm.SetKeyButtonFunction(param, true))
                {
                    KeyButtonFunctionChanged(param, paramOld);
                }
            }
        
        }
        /// <summary>
        /// 重置SOCD键值
        /// </summary>
        /// <returns></returns>
        private bool ResetSOCDKeyParam()
        {
            // Ids default to 0 for any value not found in KeyUnitArray, and rst stays false unless
            // a write succeeds.
            bool rst = false;
            byte[] Ids = new byte[2];
            // Each entry in KeyUnitArray whose Value equals CurrentButton.Data[1] or Data[2] gives
            // its Id to Ids[0] or Ids[1].
            JmKeyboard jmKeyboard = fm as JmKeyboard;

            //获取对应SOCD按键的ID
            foreach(var uniKey in jmKeyboard.KeyUnitArray)
            {
                if (uniKey.Value == fm.CurrentButton.Data[1])
                {
                    Ids[0] = (byte)uniKey.Id;
                }
                else if (uniKey.Value == fm.CurrentButton.Data[2])
                {
                    Ids[1] = (byte)uniKey.Id;
                }
            }

            //解决列表循环生成与SOCD重置按键问题
            //通过DataIndex0索引修改，若修改第二个按键则修改首位按键，若否则修改最后一位
            if (fm.CurrentButton.KeyId == Ids[0])
            {
                // When the current key is the pair's first key, the second key is reset to its
                // default. The else branch mirrors this for the other direction.
                KeyButtonParamBase paramTmp = new KeyButtonParamBase(fm);
                KeyButtonParamBase param = new KeyButtonParamBase(fm);
                // If no row has the partner id, param stays a fresh object, and its ID is then
                // used as the index below.
                foreach (var Key in fm.ObscKeyButtons)
                {
                    if (Key.KeyId == Ids[1])
                    {
                        param = Key;
                        paramTmp.Copy(Key);
                        break;
                    }
                }
                // The partner's default function, ids, texts and five data bytes are copied from
                // ProfileDefalut into a copy of its current row, and the result is marked not
                // custom.
                foreach (var item in fm.ProfileDefalut.ButtonsParam)
                {
                    if (item.KeyId == Ids[1])
                    {
                        paramTmp.FunctionId = item.FunctionId;
                        paramTmp.KeyId = item.KeyId;
                        // String.Format with "{0}" turns a null Context or Name into an empty
                        // string.
                        paramTmp.Context = String.Format("{0}", item.Context);
                        paramTmp.Name = String.Format("{0}", item.Name);
                        paramTmp.IsCustom = false;
                        Buffer.BlockCopy(item.Data, 0, paramTmp.Data, 0, 5);

                        break;
                    }
                }

                // A copy of the original current key, so that CurrentButton can be put back
                // afterwards.
                KeyButtonParamBase paramOld = new KeyButtonParamBase(fm);
                paramOld.Copy(fm.CurrentButton);

                //历遍按键获取对应功能的UI
                fm.CurrentButton = fm.ObscKeyButtons[param.ID];
                // CurrentButton is pointed at the partner's row, indexed by ID, because
                // KeyButtonFunctionChanged copies into fm.CurrentButton. The partner's previous
                // state is saved for that call.
                KeyButtonParamBase paramPrev = new KeyButtonParamBase(fm);
                paramPrev.Copy(fm.CurrentButton);
                rst = fm.SetKeyButtonFunction(paramTmp, true);
                if (rst)
                {
                    KeyButtonFunctionChanged(paramTmp, paramPrev);
                }
                // CurrentButton goes back to the originally selected key, again by indexing
                // ObscKeyButtons with ID.
                fm.CurrentButton = fm.ObscKeyButtons[paramOld.ID];
            }
            else if (fm.CurrentButton.KeyId == Ids[1])
            {
                KeyButtonParamBase paramTmp = new KeyButtonParamBase(fm);
                KeyButtonParamBase param = new KeyButtonParamBase(fm);
                foreach (var Key in fm.ObscKeyButtons)
                {
                    if (Key.KeyId == Ids[0])
                    {
                        param = Key;
                        paramTmp.Copy(Key);
                        break;
                    }
                }
                foreach (var item in fm.ProfileDefalut.ButtonsParam)
                {
                    if (item.KeyId == Ids[0])
                    {
                        paramTmp.FunctionId = item.FunctionId;
                        paramTmp.KeyId = item.KeyId;
                        paramTmp.Context = String.Format("{0}", item.Context);
                        paramTmp.Name = String.Format("{0}", item.Name);
                        paramTmp.IsCustom = false;
                        Buffer.BlockCopy(item.Data, 0, paramTmp.Data, 0, 5);

                        break;
                    }
                }

                KeyButtonParamBase paramOld = new KeyButtonParamBase(fm);
                paramOld.Copy(fm.CurrentButton);

                //历遍按键获取对应功能的UI
                fm.CurrentButton = fm.ObscKeyButtons[param.ID];
                KeyButtonParamBase paramPrev = new KeyButtonParamBase(fm);
                paramPrev.Copy(fm.CurrentButton);
                rst = fm.SetKeyButtonFunction(paramTmp, true);
                if (rst)
                {
                    KeyButtonFunctionChanged(paramTmp, paramPrev);
                }
                fm.CurrentButton = fm.ObscKeyButtons[paramOld.ID];
            }
            // Returns false when the current key is neither of the pair or the write fails.
            return rst;
        }
        /// <summary>
        /// 设置为开关灯
        /// </summary>
        private void SetButtonSwitchLed()
        {
            // Builds an LED on/off function for the current button: custom, localized name, five
            // zero data bytes.
            KeyButtonParamBase param = new KeyButtonParamBase(fm);
            KeyButtonParamBase paramOld = new KeyButtonParamBase(fm);
            paramOld.Copy(fm.CurrentButton);
            param.ID = fm.CurrentButton.ID;
            param.KeyId = fm.CurrentButton.KeyId;
            param.IsCustom = true;
            param.Name = LangLibrary.Language.GetText(LangKey.Txt_SwitchLed);
            param.Data = new byte[5];
            //开关灯特有！
            param.FunctionId = (int)ItemType.SWITCH_LEDEFFECT_ONOFF;

            // Written only when it differs from the current button, and the page is refreshed only
            // on success.
            if (!param.Compare(fm.CurrentButton))
            {
                if (fm.SetKeyButtonFunction(param, true))
                {
                    KeyButtonFunctionChanged(param, paramOld);
                }
            }
        }

        /// <summary>
        /// 设置为无效果（禁用）
        /// </summary>
        private void SetButtonDisable()
        {
            // Disabling keeps the button's five data bytes, uses GetKeyString(0) as the name, and
            // sets FunctionId to NO_MEANING.
            KeyButtonParamBase param = new KeyButtonParamBase(fm);
            KeyButtonParamBase paramOld = new KeyButtonParamBase(fm);
            paramOld.Copy(fm.CurrentButton);
            param.ID = fm.CurrentButton.ID;
            param.KeyId = fm.CurrentButton.KeyId;
            param.IsCustom = true;

            param.Name = String.Format("{0}", (fm as IInputDevice).GetKeyString(0));
            Buffer.BlockCopy(fm.CurrentButton.Data, 0, param.Data, 0, 5);
            param.FunctionId = (int)ItemType.NO_MEANING;

            // An already-disabled button with the same data is not written again.
            if (!param.Compare(fm.CurrentButton))
            {
                if (fm.SetKeyButtonFunction(param, true))
                {
                    KeyButtonFunctionChanged(param, paramOld);
                }
            }
        }

        /// <summary>
        /// 设置Fn功能按键
        /// </summary>
        private void SetButtonFnFunction()
        {
            // Builds the Fn function. Data[0] is MOUSE_NORMAL for a mouse and KB_NORMAL for a
            // keyboard, and any other DevType leaves it 0.
            KeyButtonParamBase param = new KeyButtonParamBase(fm);
            KeyButtonParamBase paramOld = new KeyButtonParamBase(fm);
            paramOld.Copy(fm.CurrentButton);
            param.ID = fm.CurrentButton.ID;
            param.KeyId = fm.CurrentButton.KeyId;
            param.IsCustom = true;
            param.Name = LangLibrary.Language.GetText(LangKey.Txt_Fn);
            param.Data = new byte[5];
            if (fm.DevType == DeviceType.MouseType)
            {
                param.Data[0] = (int)ItemType.MOUSE_NORMAL;
            }
            else if (fm.DevType == DeviceType.KeyboardType)
            {
                param.Data[0] = (int)ItemType.KB_NORMAL;
            }
            param.FunctionId = (int)ItemType.HIDDENFN_FUNC;

            // Written only when it differs from the current button.
            if (!param.Compare(fm.CurrentButton))
            {
                if (fm.SetKeyButtonFunction(param, true))
                {
                    KeyButtonFunctionChanged(param, paramOld);
                }
            }
        }
        #endregion

        /// <summary>
        /// 更改下拉列表　
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExtand_Click(object sender, RoutedEventArgs e)
        {
            // Opens gdMain's left column to 174 and hides the expand button until
            // btnContract_Click shows it again.
            UiLibrary.AnimationEffect.GridColumnWidthScale(gdMain.ColumnDefinitions[0], 174, 200, GridColumnWidthScale_Completed);
            this.btnExtand.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 动画播放完毕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void GridColumnWidthScale_Completed(object sender, EventArgs e)
        {
            // The animation's completion arrives with a ClockGroup as sender; any other sender is
            // ignored.
            var storyboard = sender as System.Windows.Media.Animation.ClockGroup;
            if (null != storyboard)
            {
                // The handler is detached from this clock so it runs once per animation.
                storyboard.Completed -= GridColumnWidthScale_Completed;

                // The first child's timeline is taken as the GridLengthAnimation, and its To value
                // is written as the target column's own Width, so the column keeps that size after
                // the animation ends.
                var animation = (GridLengthAnimation)storyboard.Children[0].Timeline;
                (System.Windows.Media.Animation.Storyboard.GetTarget(animation) as ColumnDefinition).Width = animation.To;
            }
        }

        /// <summary>
        /// 更改下拉列表　
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnContract_Click(object sender, RoutedEventArgs e)
        {
            // Collapses gdMain's left column to 0 and shows the expand button.
            UiLibrary.AnimationEffect.GridColumnWidthScale(gdMain.ColumnDefinitions[0], 0, 200, GridColumnWidthScale_Completed);
            this.btnExtand.Visibility = Visibility.Visible;
        }

        private void btnNormalMode_Click(object sender, RoutedEventArgs e)
        {
            // Layer 0 makes the key list, row heights and later lookups use ObscKeyButtons.
            fm.sel_fn_layer = 0;
            this.btnTip.Visibility = Visibility.Hidden;
            this.listBtnFuncData[(int)FunctionItem.FN].IsEnabled = false;
            // The SOCD entry is re-enabled from JmKeyboard support on the normal layer;
            // btnFnMode_Click turns it off.
            this.listBtnFuncData[(int)FunctionItem.SOCD].IsEnabled = (fm as JmKeyboard).IsSupportSOCD;
            // The default/custom and report-rate area is shown only on the normal layer.
            this.gdConfigArea.Visibility = Visibility.Visible;
            SetFrontSideButtonState(true);
            if (this.pageProduct != null)
            {
                this.pageProduct.FnModeChanged(PageProduct.PAGE_MODE.Normal);
            }
            //刷新下拉列表
            lvDistribution.ItemsSource = null;
            // Reassigning after null rebuilds the list for the layer.
            lvDistribution.ItemsSource = fm.sel_fn_layer == 0 ? fm.ObscKeyButtons : fm.ObscFnKeyButtons;

            //判断是否需要隐藏按钮
            int nSel = this.cmbbDistribution.SelectedIndex;
            // Rows get height 36 when custom or when the combo box shows all rows, and 0
            // otherwise.
            foreach (var item in fm.sel_fn_layer == 0 ? fm.ObscKeyButtons : fm.ObscFnKeyButtons)
            {
                item.ItemHight = item.IsCustom || nSel == (int)DistributionId.DEFAULT ? 36 : 0;
            }

            bdConfigArea.Visibility = Visibility.Visible;
        }

        private void btnFnMode_Click(object sender, RoutedEventArgs e)
        {
            // Layer 1 switches the list and lookups to ObscFnKeyButtons and shows the tip button.
            fm.sel_fn_layer = 1;
            this.btnTip.Visibility = Visibility.Visible;
            this.listBtnFuncData[(int)FunctionItem.FN].IsEnabled = false;
            // FN and SOCD cannot be assigned on the Fn layer.
            this.listBtnFuncData[(int)FunctionItem.SOCD].IsEnabled = false;
            SetFrontSideButtonState(false);
            // The mode and report-rate controls are hidden while editing the Fn layer.
            this.gdConfigArea.Visibility = Visibility.Hidden;
            if (this.pageProduct != null)
            {
                this.pageProduct.FnModeChanged(PageProduct.PAGE_MODE.Fn);
            }
            //刷新下拉列表
            lvDistribution.ItemsSource = null;
            lvDistribution.ItemsSource = fm.sel_fn_layer == 0 ? fm.ObscKeyButtons : fm.ObscFnKeyButtons;

            //判断是否需要隐藏按钮
            int nSel = this.cmbbDistribution.SelectedIndex;
            foreach (var item in fm.sel_fn_layer == 0 ? fm.ObscKeyButtons : fm.ObscFnKeyButtons)
            {
                item.ItemHight = item.IsCustom || nSel == (int)DistributionId.DEFAULT ? 36 : 0;
            }

            bdConfigArea.Visibility = Visibility.Hidden;
        }

        private void SetFrontSideButtonState(bool bFront)
        {
            // The active mode's button gets the theme colors and is disabled, so it cannot be
            // clicked again. The other button is dark gray (33,33,33) with white text and stays
            // enabled.
            if (bFront)
            {
                this.btnNormalMode.Background = new SolidColorBrush(Global.COLOR_THEME);
                this.btnNormalMode.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnFnMode.Background = new SolidColorBrush(Color.FromRgb(33, 33, 33));
                this.btnFnMode.Foreground = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                this.btnNormalMode.IsEnabled = false;
                this.btnFnMode.IsEnabled = true;
            }
            else
            {
                this.btnNormalMode.Background = new SolidColorBrush(Color.FromRgb(33, 33, 33));
                this.btnNormalMode.Foreground = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                this.btnFnMode.Background = new SolidColorBrush(Global.COLOR_THEME);
                this.btnFnMode.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnNormalMode.IsEnabled = true;
                this.btnFnMode.IsEnabled = false;
            }
        }

        /// <summary>
        /// 按需求这里只支持观察
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UIElement_OnMouseMove(object sender, MouseEventArgs e)
        {
            // Drags the product picture sideways while the left button is held. _clickPoint is set
            // only on button down, so each move adds the whole distance since the press. For
            // example, a press at X=300 and a move to 260 adds 40 to HorizontalOffset.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // This local fm shadows the field and is the sending Frame.
                var fm = sender as Frame;
                var currentPoint = e.MouseDevice.GetPosition(fm);
                var offset = _clickPoint.X - currentPoint.X;
                scvProduct.ScrollToHorizontalOffset((scvProduct.HorizontalOffset + offset));
            }
        }

        private void Content_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Records the press point relative to the frame, for UIElement_OnMouseMove.
            _clickPoint = e.GetPosition(sender as Frame);
        }

        private void Content_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        #region 添加的可点击按键

        private void frameLedEffect_MouseLeave(object sender, MouseEventArgs e)
        {
            var mousePut = e.LeftButton;


        }

        private void frameLedEffect_MouseEnter(object sender, MouseEventArgs e)
        {
            var mousePut = e.LeftButton;


        }

        #endregion

        #region 扩展灯扩展回报率

        /// <summary>
        /// 显示回报率相关
        /// </summary>
        public void ShowReportRateInfo()
        {
            // Each rate in DictHighSpeed becomes an item such as "1000Hz", in the dictionary's
            // enumeration order.
            List<string> lstRate = new List<string>();
            JmKeyboard jm = fm as JmKeyboard;
            foreach (var config in jm.DictHighSpeed)
                lstRate.Add(string.Format("{0}{1}", config.Value.ToString(), "Hz"));
            cmbbxReportRate.ItemsSource = lstRate;

            // The index from GetReportRate is used directly as SelectedIndex. The flag is cleared
            // first so that this selection is not sent back to the device.
            _isMausalReport = false;
            byte idx = 0;
            jm.GetReportRate(ref idx);
            cmbbxReportRate.SelectedIndex = idx;
        }

        /// <summary>
        /// 隐藏回报率相关
        /// </summary>
        public void HiddenReportRate()
        {
            // Hides the rate controls, narrows gdSetBox to 300, collapses the rate column and
            // moves the two checkboxes to left margins 50 and 140.
            cmbbxReportRate.Visibility = Visibility.Hidden;
            lbReportRate.Visibility = Visibility.Hidden;
            gdSetBox.Width = 300;
            gdConfigArea.ColumnDefinitions[1].Width = new GridLength(0);

            chkbxDefault.Margin = new Thickness(50, 0, 0, 0);
            chkbxCustom.Margin = new Thickness(140, 0, 0, 0);
        }

        /// <summary>
        /// 设置回报率
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbbxReportRate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cmb = sender as ComboBox;
            if (cmb != null)
            {
                // A cleared selection gives -1, which the (byte) cast turns into 255 in C#'s
                // default unchecked context.
                int idx = cmb.SelectedIndex;
                // A user pick is written to the device. When the flag is false, one change made by
                // code is skipped and the flag is set again.
                if (_isMausalReport)
                {
                    if ((fm as JmKeyboard).SetReportRate((byte)idx))
                    {
                        // After a successful write of an index below 3, a notice is shown as a
                        // modal dialog owned by the main window, if the HighReportRate
                        // notification flag allows it.
                        if (idx < 3 
                            && Global.CheckNotificationFlag(NotificationIndex.HighReportRate))
                        {
                            string msg1 = LangLibrary.Language.GetText(LangKey.Txt_Msg_HighReportRate);
                            WndNoticeMsgBox win = new WndNoticeMsgBox(LangLibrary.Language.GetText(LangKey.Txt_Title_Notice), msg1, NotificationIndex.HighReportRate);
                            win.Owner = _mainWnd;
                            win.ShowDialog();
                        }
                    }
                }
                else
                {
                    _isMausalReport = true;
                }
            }
        }

        /// <summary>
        /// 通知相关事件
        /// </summary>
        /// <param name="rate"></param>
        public void ReportRateChanged(byte rate)
        {
            // Indexes past the list are ignored. Clearing the flag around the assignment keeps the
            // device-reported rate from being written back, and it is restored even when no change
            // event fires.
            if (cmbbxReportRate.Items.Count > rate)
            {
                _isMausalReport = false;
                cmbbxReportRate.SelectedIndex = rate;
                _isMausalReport = true;
            }
        }

        #endregion        

        /// <summary>
        /// Handles JmKeyboard.FreshLabel, and is skipped when no product page was created.
        /// </summary>
        public void RefreshLabel()
        {
            if (pageProduct != null)
                pageProduct.RefreshLabel(fm);
        }

        /// <summary>
        /// KeyButtonFunctionChanged calls this after every applied change; its body is empty.
        /// </summary>
        public void RefreshKeyboard()
        {
        }
    }
}
