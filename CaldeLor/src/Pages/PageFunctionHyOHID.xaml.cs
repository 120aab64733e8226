/*
 * Lets the user pick a button of a keyboard or mouse, shown both as a product picture
 * (pageProduct) and as the list lvDistribution, and give that button a new function from
 * lvBtnFunction. Selecting a row sets fm.CurrentButton and selects its current function. Choosing
 * a function either applies it at once (reset, LED switch, disable, Fn) or opens a sub-menu page
 * in frameDetailMenu. After a change, KeyButtonFunctionChanged updates the row, the picture and
 * the default/custom mode in _fuctionMode. fm.sel_fn_layer decides whether ObscKeyButtons or
 * ObscFnKeyButtons is shown, and a report-rate combo box appears only for a HyOHIDKeyboard with
 * IsSupportReport. Event subscriptions are made in Loaded and removed in Unloaded.
 */
using CaldeLor.Pages.FunctionMenu;
using CaldeLor.Pages.Keyboard;
using BelteTor;
using LangLibrary;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Threading;
using UiLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// HyOHID 页功能设置页
    /// </summary>
    public partial class PageFunctionHyOHID : PageFunction
    {
        /// <summary>
        /// The function list in the order LanguageChanged builds it; the list is indexed by these values.
        /// </summary>
        private enum FunctionItem
        {
            /// <summary>
            /// LanguageChanged adds these in declaration order, so each value equals its position
            /// in listBtnFuncData and lvBtnFunction, and the numeric cases 0, 4, 5, 9 and 10 used
            /// elsewhere match ResetFun, Macro, SwitchLed, Disable and FnFunction. Advanced (14) is
            /// never added to the list, so a selection in lvBtnFunction can never yield it; only a
            /// direct SetDetailMenu(14, ...) call reaches its case.
            /// </summary>
            ResetFun, KeyboardFun, MouseFun, DpiFun, Macro, SwitchLed, SwitchConfig, Media, WinLockKey, Disable, FnFunction, RunProgram, TextAutoSend, Digitizer, Advanced
        }

        /// <summary>
        /// Default/custom state shared by the page: InitPage makes it the DataContext of
        /// chkbxDefault and chkbxCustom, and its RadioModeChanged event runs the one-argument
        /// RaidoModeChanged. InitPage, ProfileSelectedChanged and KeyButtonFunctionChanged also set
        /// Mode from code.
        /// </summary>
        private UserMode _fuctionMode = new UserMode();
        /// <summary>
        /// InitParam receives the window and device before InitPage runs, and InitPage reads fm and
        /// _mainWindow. Handlers for shared and static events are attached in Loaded rather than
        /// here, so Unloaded can detach them and a page loaded again does not collect duplicate
        /// handlers.
        /// </summary>
        public PageFunctionHyOHID(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            //初始化参数
            InitParam(mainWindow, device);
            //初始化窗体
            InitPage();
            //页面加载时的处理事件
            Loaded += PageFunction_Loaded;
            //卸载页面时的处理事件
            Unloaded += PageFunction_Unloaded;
        }

        #region Properties

        /// <summary>
        /// Uses an "as" cast, so it yields null when _mainWnd is not a MainWindow. That null is
        /// then passed on to every sub-menu constructor in InitPage.
        /// </summary>
        private MainWindow _mainWindow
        {
            get { return _mainWnd as MainWindow; }
        }

        /// <summary>
        /// Backing list for the function menu. LanguageChanged replaces it as a whole, and callers
        /// index it by FunctionItem value, for example [10] and [4] in the layer buttons.
        /// </summary>
        private List<MenuItemData> _listBtnFuncData = new List<MenuItemData>();
        /// <summary>
        /// The setter raises NotifyPropertyChanged, so bindings to this property see the new list
        /// when LanguageChanged swaps it in. Adding to or editing items of the existing list raises
        /// nothing here.
        /// </summary>
        public List<MenuItemData> listBtnFuncData
        {
            get { return _listBtnFuncData; }
            set
            {
                _listBtnFuncData = value;
                NotifyPropertyChanged("listBtnFuncData");
            }
        }

        #region Private Properties

        /// <summary>
        /// Sub-menu pages are created once in InitPage and reused. Each SetDetailMenu call
        /// navigates frameDetailMenu to the same instance and calls its ReLoad.
        /// </summary>
        private MenuKeyboardHy _kbdMenu;
        private MenuButtonHy _btnMenu;
        private MenuDpi _dpiMenu;
        private MenuMacro _keyBindingMenu;
        private MenuProfile _profileMenu;
        private MenuProgram _programMenu;
        private MenuMultiMediaHy _multiMediaMenu;
        private MenuShortcut _shortcutMenu;
        private MenuText _textMenu;
        private MenuDigitizer _digitizerMenu;
        private MenuAdvance _advanceMenu;
        /// <summary>
        /// InitPage sets this to a PageMouse or a PageKeyboard according to fm.DevType. Most
        /// handlers below use it without a null check; only the two layer buttons check it.
        /// </summary>
        private PageProduct pageProduct;

        /// <summary>
        /// Set false while the pointer is over a product-picture checkbox or a ControlEventSetter
        /// control, and true when it leaves. scvProduct_PreviewMouseDown clears the selection only
        /// while this is true, so clicking a key in the picture does not deselect the row that
        /// click is selecting.
        /// </summary>
        private bool _isMouseClickEnable = true;

        /// <summary>
        /// Starts at LanguageIndex.MAX so the first LanguageChanged call always takes the full
        /// rebuild path. Later calls for the same language only refresh the data.
        /// </summary>
        private LanguageIndex _langIndex = LanguageIndex.MAX;                                     //多语言索引
        /// <summary>
        /// Press position relative to the product Frame, stored by Content_OnMouseLeftButtonDown
        /// and read by UIElement_OnMouseMove to drag-scroll scvProduct.
        /// </summary>
        private Point _clickPoint = new Point(0, 0);                                                  //拖动按钮起始坐标

        #endregion

        #endregion

        #region Page Events

        /// <summary>
        /// LanguageChanged runs before ThemeChanged, so lvBtnFunction.ItemsSource already holds the
        /// function list when ThemeChanged sets its icons. The handlers attached below are the same
        /// set that PageFunction_Unloaded removes, so the two lists must be edited together.
        /// </summary>
        private void PageFunction_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageChanged();
            ThemeChanged();

            //产品图片事件
            PageProduct.keyButtonClick += KeyButton_Click;
            //单选框事件
            PageProduct.ButtonMouseEnter += Chkb_MouseEnter;
            // The same two handlers also serve ControlEventSetter.MouseEnter and MouseLeave below,
            // so any of these controls suspends the click-to-deselect behaviour of
            // scvProduct_PreviewMouseDown.
            PageProduct.ButtonMouseLeave += Chkb_MouseLeave;
            //按键映射的变化
            MenuBase.KeyButtonFunctionChanged += KeyButtonFunctionChanged;
            //默认配置或者自定义配置的变化
            _fuctionMode.RadioModeChanged += RaidoModeChanged;
            //说明下拉框事件
            cmbbDistribution.SelectionChanged += CmbbDistribution_SelectionChanged;
            //按键说明ListView事件
            lvDistribution.SelectionChanged += LvDistribution_SelectionChanged;
            //按键功能左键事件
            ControlEventSetter.lvDiscription_PreviewMouseLeftButtonDown+= LvDefault_PreviewMouseLeftButtonDown;
            ControlEventSetter.MouseEnter += Chkb_MouseEnter;
            ControlEventSetter.MouseLeave += Chkb_MouseLeave;
            //下方功能选项ListView事件
            lvBtnFunction.SelectionChanged += LvBtnFunction_SelectionChanged;

            // A mouse press on gdFrame deselects the current row and collapses the detail column;
            // see FrameMouse_MouseDown.
            gdFrame.MouseDown += FrameMouse_MouseDown;
            //下方子页面事件
            frameDetailMenu.Navigating += FrameDetailMenu_Navigating;
            //PageEvent
            scvProduct.PreviewMouseWheel += ScvProduct_PreviewMouseWheel;
            //profile
            fm.ProfileSelectedChanged += ProfileSelectedChanged;
            //语言改变
            Global.LanguageChanged += LanguageChanged;
            //主题色改变
            Global.ThemeChanged += ThemeChanged;
            //改变按钮功能菜单映射
            ControlEventSetter.lvBtnFuncMouseButtonEvent += LvMouseLeftButtonDownEvent;
            //高速驱动
            MainWindow.HyOHIDReportRateChanged += ReportRateChanged;

            // Same check as at the end of InitPage. It is repeated here because Loaded can fire
            // again after the page has been shown before.
            if (fm is HyOHIDKeyboard kbdHy && kbdHy.IsSupportReport)
            {
                // ShowReportRateInfo leaves _isMausalReport false so that its own SelectedIndex
                // assignment is not written to the device.
                ShowReportRateInfo();
                // If the device reports the index the combo box already shows, no SelectionChanged
                // fires and nothing would reset the flag. Setting it true here keeps the user's
                // next pick from being silently skipped.
                _isMausalReport = true;
            }
            else
            {
                // Hides the report-rate controls and narrows the settings area for devices without
                // report-rate support.
                HiddenReportRate();
            }
        }

        /// <summary>
        /// Mirrors PageFunction_Loaded one for one. The static events on PageProduct, MenuBase,
        /// ControlEventSetter, Global and MainWindow would otherwise keep this page alive and keep
        /// calling it after it leaves the screen.
        /// </summary>
        private void PageFunction_Unloaded(object sender, RoutedEventArgs e)
        {
            //产品图片事件
            PageProduct.keyButtonClick -= KeyButton_Click;
            //单选框事件
            PageProduct.ButtonMouseEnter -= Chkb_MouseEnter;
            // Detached the same way as the matching ControlEventSetter.MouseEnter and MouseLeave
            // pair further down.
            PageProduct.ButtonMouseLeave -= Chkb_MouseLeave;
            //按键映射的变化
            MenuBase.KeyButtonFunctionChanged -= KeyButtonFunctionChanged;
            //默认配置或者自定义配置的变化
            _fuctionMode.RadioModeChanged -= RaidoModeChanged;
            //说明下拉框事件
            cmbbDistribution.SelectionChanged -= CmbbDistribution_SelectionChanged;
            //按键说明ListView事件
            lvDistribution.SelectionChanged -= LvDistribution_SelectionChanged;
            //按键功能左键事件
            ControlEventSetter.lvDiscription_PreviewMouseLeftButtonDown -= LvDefault_PreviewMouseLeftButtonDown;
            // Leaving these attached would keep resetting _isMouseClickEnable on a page that is no
            // longer shown.
            ControlEventSetter.MouseEnter -= Chkb_MouseEnter;
            ControlEventSetter.MouseLeave -= Chkb_MouseLeave;

            //下方功能选项ListView事件
            lvBtnFunction.SelectionChanged -= LvBtnFunction_SelectionChanged;
            // After this, a mouse press on gdFrame no longer clears the selection.
            gdFrame.MouseDown -= FrameMouse_MouseDown;
            //下方子页面事件
            frameDetailMenu.Navigating -= FrameDetailMenu_Navigating;
            //PageEvent
            scvProduct.PreviewMouseWheel -= ScvProduct_PreviewMouseWheel;
            //profile
            if (null != fm)
            {
                // Only this subscription is guarded against a null fm. Every other handler here is
                // attached to a control of this page or a static event.
                fm.ProfileSelectedChanged -= ProfileSelectedChanged;
            }
            //语言改变
            Global.LanguageChanged -= LanguageChanged;
            //主题色改变
            Global.ThemeChanged -= ThemeChanged;
            //改变按钮功能菜单映射
            ControlEventSetter.lvBtnFuncMouseButtonEvent -= LvMouseLeftButtonDownEvent;
            //高速驱动
            MainWindow.HyOHIDReportRateChanged -= ReportRateChanged;
        }
        #endregion
        #region Mouse Event

        /// <summary>
        /// Attached to ControlEventSetter.lvBtnFuncMouseButtonEvent and acts only when the sender
        /// is lvBtnFunction. Functions 0, 5, 9 and 10 are not applied by SetBtnFunctionItem; they
        /// are applied here when the mouse button is not pressed, that is on release. Clicking the
        /// already-selected item raises no SelectionChanged, so this is also what lets the user
        /// apply the same direct function again.
        /// </summary>
        public void LvMouseLeftButtonDownEvent(object sender, MouseButtonEventArgs e)
        {
            ListView lv = sender as ListView;
            if (null != lv && lv == lvBtnFunction)
            {
                int index = lv.SelectedIndex;
                // No function is selected, so the detail column is collapsed to width 0 over 200
                // ms and nothing is applied.
                if (index == -1)
                {
                    AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 0, 200, GridColumnWidthScale_Completed);
                    return;
                }
                //选中时的鼠标事件
                if (lvDistribution.SelectedIndex == -1)
                {
                    return;
                }
                // The key id is read from ObscKeyButtons at the selected row, whichever layer is
                // shown.
                int btnID = fm.ObscKeyButtons[lvDistribution.SelectedIndex].KeyId;
                if (e.ButtonState != MouseButtonState.Pressed)
                {
                    // Only the direct-action items appear here. Items with a sub-menu were already
                    // opened through LvBtnFunction_SelectionChanged when they were selected.
                    switch (index)
                    {
                        case 0:
                        case 5:
                        case 9:
                        case 10:
                            SetDetailMenu(index, btnID);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Only New navigations get through; back, forward and refresh are cancelled. The frame
        /// therefore always shows the page that SetDetailMenu last passed to Navigate, and journal
        /// history cannot bring back an earlier sub-menu.
        /// </summary>
        private void FrameDetailMenu_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            //禁止后退
            if (e.NavigationMode != NavigationMode.New)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Entering a picture checkbox or a ControlEventSetter control turns off the
        /// click-to-deselect behaviour of scvProduct.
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
        /// Setting SelectedIndex to -1 also raises LvDistribution_SelectionChanged, which clears
        /// the picture highlight and starts the same collapse animation.
        /// </summary>
        private void FrameMouse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            lvDistribution.SelectedIndex = -1;

            AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 0, 200, GridColumnWidthScale_Completed);

        }

        /// <summary>
        /// Clears the selection for clicks on empty parts of the product view. Clicks that land on
        /// a key checkbox are skipped because _isMouseClickEnable is false there.
        /// </summary>
        private void scvProduct_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_isMouseClickEnable)
            {
                lvDistribution.SelectedIndex = -1;

                AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 0, 200, GridColumnWidthScale_Completed);
            }
        }

        #endregion

        #region Public Method
        /// <summary>
        /// Called from Loaded and from Global.LanguageChanged. When the language index is unchanged
        /// it only reloads the button data and the picture, clears the row selection and sets the
        /// detail column to width 0 at once, without animation. On a new language it rebuilds the
        /// combo-box labels and the whole function list, keeping the earlier selections.
        /// </summary>
        public override void LanguageChanged()
        {
            IInputDevice inputDevice = fm as IInputDevice;
            int selectedIndex;
            // The same-language path runs on every Loaded after the first, so each return to the
            // page starts with no row selected and the detail panel closed.
            if (_langIndex == LangLibrary.Language.LangId)
            {
                selectedIndex = lvDistribution.SelectedIndex;
                inputDevice.GetFunctionParam();
                pageProduct.RefreshLabel(fm);
                pageProduct.InitButtonInfo(fm);
                //切换语言需要将按键说明及下拉菜单恢复到初始状态
                lvDistribution.SelectedIndex = -1;
                gdSub.ColumnDefinitions[0].Width = new GridLength(0);
                return;
            }

            // The index is stored before rebuilding, so a second call for the same language takes
            // the short path above.
            _langIndex = LangLibrary.Language.LangId;

            //更新说明的文字
            if (fm.DevType == DeviceType.Mouse)
            {
                lbKeyConfig.Content = LangLibrary.Language.GetText(LangKey.distribution_mouse);
            }
            else
            {
                lbKeyConfig.Content = LangLibrary.Language.GetText(LangKey.distribution_keyboard);
            }
            // Keeps the user's filter choice across the language switch. On the first build
            // SelectedIndex is -1 and is turned into 0, the first label.
            selectedIndex = cmbbDistribution.SelectedIndex;
            if (selectedIndex < 0)
            {
                selectedIndex = 0;
            }
            // Exactly two labels are added. CmbbDistribution_SelectionChanged treats index 0 as
            // "show every key" and index 1 as "show only customised keys".
            List<string> listCmbbLabels = new List<string>();
            if (fm.DevType == DeviceType.Mouse)
            {
                listCmbbLabels.Add(LangLibrary.Language.GetText(LangKey.distribution_mouse));
                listCmbbLabels.Add(LangLibrary.Language.GetText(LangKey.distribution_mouse_detail));
            }
            else
            {
                listCmbbLabels.Add(LangLibrary.Language.GetText(LangKey.distribution_keyboard));
                listCmbbLabels.Add(LangLibrary.Language.GetText(LangKey.distribution_keyboard_detail));
            }
            cmbbDistribution.ItemsSource = listCmbbLabels;
            cmbbDistribution.SelectedIndex = selectedIndex;

            //获取按键功能选项
            selectedIndex = lvBtnFunction.SelectedIndex;
            List<MenuItemData> listBtnName = new List<MenuItemData>();
            // The third argument is a fixed true or false for most entries. For DPI and LED it is
            // read from fm.IsSupportDpi or fm.IsSupportLed, and is false when fm is null.
            listBtnName.Add(new MenuItemData((int)FunctionItem.ResetFun, LangLibrary.Language.GetText(LangKey.default_function),true));
            listBtnName.Add(new MenuItemData((int)FunctionItem.KeyboardFun, LangLibrary.Language.GetText(LangKey.keyboard_function),true));
            listBtnName.Add(new MenuItemData((int)FunctionItem.MouseFun, LangLibrary.Language.GetText(LangKey.mouse_function), true));
            listBtnName.Add(new MenuItemData((int)FunctionItem.DpiFun, LangLibrary.Language.GetText(LangKey.dpi_function), fm != null ? fm.IsSupportDpi : false));
            listBtnName.Add(new MenuItemData((int)FunctionItem.Macro, LangLibrary.Language.GetText(LangKey.bind_keys), false));
            // 版本号9734版本不支持灯光, 库上传的是老的文件不支持，所以通过动态判断是否支持
            listBtnName.Add(new MenuItemData((int)FunctionItem.SwitchLed, LangLibrary.Language.GetText(LangKey.change_led), fm != null ? fm.IsSupportLed : false));
            listBtnName.Add(new MenuItemData((int)FunctionItem.SwitchConfig, LangLibrary.Language.GetText(LangKey.change_configuration), false));
            listBtnName.Add(new MenuItemData((int)FunctionItem.Media, LangLibrary.Language.GetText(LangKey.multi_media), true));
            listBtnName.Add(new MenuItemData((int)FunctionItem.WinLockKey, LangLibrary.Language.GetText(LangKey.windows_lock_button),false));
            listBtnName.Add(new MenuItemData((int)FunctionItem.Disable, LangLibrary.Language.GetText(LangKey.disable), true));
            listBtnName.Add(new MenuItemData((int)FunctionItem.FnFunction, LangLibrary.Language.GetText(LangKey.fn_mode), false));
            listBtnName.Add(new MenuItemData((int)FunctionItem.RunProgram, LangLibrary.Language.GetText(LangKey.application_allocated), false));
            listBtnName.Add(new MenuItemData((int)FunctionItem.TextAutoSend, LangLibrary.Language.GetText(LangKey.text_switch), false));
            listBtnName.Add(new MenuItemData((int)FunctionItem.Digitizer, LangLibrary.Language.GetText(LangKey.digitizer_menu), false));
            // Assigned through the property so NotifyPropertyChanged fires. The list has 14
            // entries, positions 0 to 13, each equal to its FunctionItem value.
            this.listBtnFuncData = listBtnName;

            // Picks the icon set by theme: the Light branch uses the *_Normal images and the other
            // branch the *_Light_Normal images, with the same hover image in both. ThemeChanged
            // uses the same pairs, so either path gives the same icons.
            if (Global.theme.Mode == ThemeColorIndex.Light)
            {
                foreach (var item in this.listBtnFuncData)
                {
                    if (item.ID == (int)FunctionItem.ResetFun) { item.SetImage("/Images/ButtonFunction/Default_Normal.png", "/Images/ButtonFunction/Default_Hover.png"); }
                    else if (item.ID == (int)FunctionItem.KeyboardFun) { item.SetImage("/Images/ButtonFunction/KbFunction_Normal.png", "/Images/ButtonFunction/KbFunction_Hover.png"); }
                    else if (item.ID == (int)FunctionItem.MouseFun) { item.SetImage("/Images/ButtonFunction/MouseFunction_Normal.png", "/Images/ButtonFunction/MouseFunction_Hover.png"); }
                    else if (item.ID == (int)FunctionItem.DpiFun) { item.SetImage("/Images/ButtonFunction/DPI_Normal.png", "/Images/ButtonFunction/DPI_Hover.png"); }
                    else if (item.ID == (int)FunctionItem.Macro) { item.SetImage("/Images/ButtonFunction/Macro_Normal.png", "/Images/ButtonFunction/Macro_Hover.png"); }
                    else if (item.ID == (int)FunctionItem.SwitchLed) { item.SetImage("/Images/ButtonFunction/ChangeLed_Normal.png", "/Images/ButtonFunction/ChangeLed_Hover.png"); }
                    else if (item.ID == (int)FunctionItem.SwitchConfig) { item.SetImage("/Images/ButtonFunction/ChangeConfig_Normal.png", "/Images/ButtonFunction/ChangeConfig_Hover.png"); }
                    else if (item.ID == (int)FunctionItem.Media) { item.SetImage("/Images/ButtonFunction/MultiMedia_Normal.png", "/Images/ButtonFunction/MultiMedia_Hover.png"); }
                    else if (item.ID == (int)FunctionItem.WinLockKey) { item.SetImage("/Images/ButtonFunction/WindowsKey_Normal.png", "/Images/ButtonFunction/WindowsKey_Hover.png"); }
                    else if (item.ID == (int)FunctionItem.Disable) { item.SetImage("/Images/ButtonFunction/Disable_Normal.png", "/Images/ButtonFunction/Disable_Hover.png"); }
                    else if (item.ID == (int)FunctionItem.FnFunction) { item.SetImage("/Images/ButtonFunction/Fn_Normal.png", "/Images/ButtonFunction/Fn_Hover.png"); }
                    else if (item.ID == (int)FunctionItem.RunProgram) { item.SetImage("/Images/ButtonFunction/RunProgram_Normal.png", "/Images/ButtonFunction/RunProgram_Hover.png"); }
                    else if (item.ID == (int)FunctionItem.TextAutoSend) { item.SetImage("/Images/ButtonFunction/TextFunction_Normal.png", "/Images/ButtonFunction/TextFunction_Hover.png"); }
                    else if (item.ID == (int)FunctionItem.Digitizer) { item.SetImage("/Images/ButtonFunction/Digitizer_Normal.png", "/Images/ButtonFunction/Digitizer_Hover.png"); }
                }
            }
            else
            {
                foreach (var item in this.listBtnFuncData)
                {
                    if (item.ID == (int)FunctionItem.ResetFun) { item.SetImage("/Images/ButtonFunction/Default_Light_Normal.png", "/Images/ButtonFunction/Default_Hover.png"); }
                    else if (item.ID == (int)FunctionItem.KeyboardFun) { item.SetImage("/Images/ButtonFunction/KbFunction_Light_Normal.png", "/Images/ButtonFunction/KbFunction_Hover.png"); }
                    else if (item.ID == (int)FunctionItem.MouseFun) { item.SetImage("/Images/ButtonFunction/MouseFunction_Light_Normal.png", "/Images/ButtonFunction/MouseFunction_Hover.png"); }
                    else if (item.ID == (int)FunctionItem.DpiFun) { item.SetImage("/Images/ButtonFunction/DPI_Light_Normal.png", "/Images/ButtonFunction/DPI_Hover.png"); }
                    else if (item.ID == (int)FunctionItem.Macro) { item.SetImage("/Images/ButtonFunction/Macro_Light_Normal.png", "/Images/ButtonFunction/Macro_Hover.png"); }
                    else if (item.ID == (int)FunctionItem.SwitchLed) { item.SetImage("/Images/ButtonFunction/ChangeLed_Light_Normal.png", "/Images/ButtonFunction/ChangeLed_Hover.png"); }
                    else if (item.ID == (int)FunctionItem.SwitchConfig) { item.SetImage("/Images/ButtonFunction/ChangeConfig_Light_Normal.png", "/Images/ButtonFunction/ChangeConfig_Hover.png"); }
                    else if (item.ID == (int)FunctionItem.Media) { item.SetImage("/Images/ButtonFunction/MultiMedia_Light_Normal.png", "/Images/ButtonFunction/MultiMedia_Hover.png"); }
                    else if (item.ID == (int)FunctionItem.WinLockKey) { item.SetImage("/Images/ButtonFunction/WindowsKey_Light_Normal.png", "/Images/ButtonFunction/WindowsKey_Hover.png"); }
                    else if (item.ID == (int)FunctionItem.Disable) { item.SetImage("/Images/ButtonFunction/Disable_Light_Normal.png", "/Images/ButtonFunction/Disable_Hover.png"); }
                    else if (item.ID == (int)FunctionItem.FnFunction) { item.SetImage("/Images/ButtonFunction/Fn_Light_Normal.png", "/Images/ButtonFunction/Fn_Hover.png"); }
                    else if (item.ID == (int)FunctionItem.RunProgram) { item.SetImage("/Images/ButtonFunction/RunProgram_Light_Normal.png", "/Images/ButtonFunction/RunProgram_Hover.png"); }
                    else if (item.ID == (int)FunctionItem.TextAutoSend) { item.SetImage("/Images/ButtonFunction/TextFunction_Light_Normal.png", "/Images/ButtonFunction/TextFunction_Hover.png"); }
                    else if (item.ID == (int)FunctionItem.Digitizer) { item.SetImage("/Images/ButtonFunction/Digitizer_Light_Normal.png", "/Images/ButtonFunction/Digitizer_Hover.png"); }
                }
            }

            // Restoring SelectedIndex after replacing ItemsSource puts back the highlighted
            // function. An index of -1 leaves nothing selected.
            lvBtnFunction.ItemsSource = listBtnFuncData;
            lvBtnFunction.SelectedIndex = selectedIndex;

            // The row selection is saved before GetFunctionParam and written back afterwards, so
            // the chosen key stays selected after the refresh.
            selectedIndex = lvDistribution.SelectedIndex;
            inputDevice.GetFunctionParam();
            lvDistribution.SelectedIndex = selectedIndex;

            //刷新产品界面信息
            pageProduct.InitButtonInfo(fm);
        }

        /// <summary>
        /// Called from Loaded and from Global.ThemeChanged. In the Light branch it sets translucent
        /// dark backgrounds and white text; in the other branch it sets E0 grey backgrounds and
        /// black text, then gives each function item its theme icons. btnTip.Tag receives a colour
        /// as a hex string.
        /// </summary>
        protected override void ThemeChanged()
        {
            // styleChange
            if (Global.theme.Mode == ThemeColorIndex.Light)
            {
                this.bdConfigArea.Background = new SolidColorBrush(Color.FromArgb(0x50, 0x00, 0x00, 0x00));
                // One brush instance is shared by gdDistrubution, gdFunction and gdDetail through
                // the chained assignment.
                this.gdDistrubution.Background = this.gdFunction.Background = this.gdDetail.Background = new SolidColorBrush(Color.FromArgb(0x80, 0x1A, 0x1A, 0x1A));
                this.gdProfile.Background = new SolidColorBrush(Color.FromArgb(0xFF, 0x21, 0x21, 0x21));
                this.lvDistribution.Foreground = this.lvBtnFunction.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                this.cmbbDistribution.Background = new SolidColorBrush(Color.FromArgb(0xFF, 0x31, 0x31, 0x31));
                this.cmbbDistribution.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                this.btnTip.Tag = "#313131";
                // The "as" cast gives null when no list has been assigned yet, and the null check
                // then skips the icon update. The brushes above are still applied.
                List<MenuItemData> btnNames = this.lvBtnFunction.ItemsSource as List<MenuItemData>;
                if (btnNames != null)
                {
                    foreach (var item in btnNames)
                    {
                        if (item.ID == (int)FunctionItem.ResetFun) { item.SetImage("/Images/ButtonFunction/Default_Normal.png", "/Images/ButtonFunction/Default_Hover.png"); }
                        else if (item.ID == (int)FunctionItem.KeyboardFun) { item.SetImage("/Images/ButtonFunction/KbFunction_Normal.png", "/Images/ButtonFunction/KbFunction_Hover.png"); }
                        else if (item.ID == (int)FunctionItem.MouseFun) { item.SetImage("/Images/ButtonFunction/MouseFunction_Normal.png", "/Images/ButtonFunction/MouseFunction_Hover.png"); }
                        else if (item.ID == (int)FunctionItem.DpiFun) { item.SetImage("/Images/ButtonFunction/DPI_Normal.png", "/Images/ButtonFunction/DPI_Hover.png"); }
                        else if (item.ID == (int)FunctionItem.Macro) { item.SetImage("/Images/ButtonFunction/Macro_Normal.png", "/Images/ButtonFunction/Macro_Hover.png"); }
                        else if (item.ID == (int)FunctionItem.SwitchLed) { item.SetImage("/Images/ButtonFunction/ChangeLed_Normal.png", "/Images/ButtonFunction/ChangeLed_Hover.png"); }
                        else if (item.ID == (int)FunctionItem.SwitchConfig) { item.SetImage("/Images/ButtonFunction/ChangeConfig_Normal.png", "/Images/ButtonFunction/ChangeConfig_Hover.png"); }
                        else if (item.ID == (int)FunctionItem.Media) { item.SetImage("/Images/ButtonFunction/MultiMedia_Normal.png", "/Images/ButtonFunction/MultiMedia_Hover.png"); }
                        else if (item.ID == (int)FunctionItem.WinLockKey) { item.SetImage("/Images/ButtonFunction/WindowsKey_Normal.png", "/Images/ButtonFunction/WindowsKey_Hover.png"); }
                        else if (item.ID == (int)FunctionItem.Disable) { item.SetImage("/Images/ButtonFunction/Disable_Normal.png", "/Images/ButtonFunction/Disable_Hover.png"); }
                        else if (item.ID == (int)FunctionItem.FnFunction) { item.SetImage("/Images/ButtonFunction/Fn_Normal.png", "/Images/ButtonFunction/Fn_Hover.png"); }
                        else if (item.ID == (int)FunctionItem.RunProgram) { item.SetImage("/Images/ButtonFunction/RunProgram_Normal.png", "/Images/ButtonFunction/RunProgram_Hover.png"); }
                        else if (item.ID == (int)FunctionItem.TextAutoSend) { item.SetImage("/Images/ButtonFunction/TextFunction_Normal.png", "/Images/ButtonFunction/TextFunction_Hover.png"); }
                        else if (item.ID == (int)FunctionItem.Digitizer) { item.SetImage("/Images/ButtonFunction/Digitizer_Normal.png", "/Images/ButtonFunction/Digitizer_Hover.png"); }
                    }
                }
            }
            else
            {
                // Same controls as the Light branch, with opaque E0 greys in place of the
                // translucent dark colours.
                this.bdConfigArea.Background = new SolidColorBrush(Color.FromArgb(0xFF, 0xE0, 0xE0, 0xE0));
                this.gdDistrubution.Background = this.gdFunction.Background = this.gdDetail.Background = new SolidColorBrush(Color.FromRgb(0xE0, 0xE0, 0xE0));
                this.gdProfile.Background = new SolidColorBrush(Color.FromArgb(0xFF, 0xE0, 0xE0, 0xE0));
                this.lvDistribution.Foreground = this.lvBtnFunction.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                this.cmbbDistribution.Background = new SolidColorBrush(Global.COLOR_WHITE);
                this.cmbbDistribution.Foreground = new SolidColorBrush(Color.FromRgb(0x31, 0x31, 0x31));
                this.btnTip.Tag = "#F0F0F0";
                // Same null guard as in the Light branch: without a function list only the brushes
                // change.
                List<MenuItemData> btnNames = this.lvBtnFunction.ItemsSource as List<MenuItemData>;
                if (btnNames != null)
                {
                    foreach (var item in btnNames)
                    {
                        if (item.ID == (int)FunctionItem.ResetFun) { item.SetImage("/Images/ButtonFunction/Default_Light_Normal.png", "/Images/ButtonFunction/Default_Hover.png"); }
                        else if (item.ID == (int)FunctionItem.KeyboardFun) { item.SetImage("/Images/ButtonFunction/KbFunction_Light_Normal.png", "/Images/ButtonFunction/KbFunction_Hover.png"); }
                        else if (item.ID == (int)FunctionItem.MouseFun) { item.SetImage("/Images/ButtonFunction/MouseFunction_Light_Normal.png", "/Images/ButtonFunction/MouseFunction_Hover.png"); }
                        else if (item.ID == (int)FunctionItem.DpiFun) { item.SetImage("/Images/ButtonFunction/DPI_Light_Normal.png", "/Images/ButtonFunction/DPI_Hover.png"); }
                        else if (item.ID == (int)FunctionItem.Macro) { item.SetImage("/Images/ButtonFunction/Macro_Light_Normal.png", "/Images/ButtonFunction/Macro_Hover.png"); }
                        else if (item.ID == (int)FunctionItem.SwitchLed) { item.SetImage("/Images/ButtonFunction/ChangeLed_Light_Normal.png", "/Images/ButtonFunction/ChangeLed_Hover.png"); }
                        else if (item.ID == (int)FunctionItem.SwitchConfig) { item.SetImage("/Images/ButtonFunction/ChangeConfig_Light_Normal.png", "/Images/ButtonFunction/ChangeConfig_Hover.png"); }
                        else if (item.ID == (int)FunctionItem.Media) { item.SetImage("/Images/ButtonFunction/MultiMedia_Light_Normal.png", "/Images/ButtonFunction/MultiMedia_Hover.png"); }
                        else if (item.ID == (int)FunctionItem.WinLockKey) { item.SetImage("/Images/ButtonFunction/WindowsKey_Light_Normal.png", "/Images/ButtonFunction/WindowsKey_Hover.png"); }
                        else if (item.ID == (int)FunctionItem.Disable) { item.SetImage("/Images/ButtonFunction/Disable_Light_Normal.png", "/Images/ButtonFunction/Disable_Hover.png"); }
                        else if (item.ID == (int)FunctionItem.FnFunction) { item.SetImage("/Images/ButtonFunction/Fn_Light_Normal.png", "/Images/ButtonFunction/Fn_Hover.png"); }
                        else if (item.ID == (int)FunctionItem.RunProgram) { item.SetImage("/Images/ButtonFunction/RunProgram_Light_Normal.png", "/Images/ButtonFunction/RunProgram_Hover.png"); }
                        else if (item.ID == (int)FunctionItem.TextAutoSend) { item.SetImage("/Images/ButtonFunction/TextFunction_Light_Normal.png", "/Images/ButtonFunction/TextFunction_Hover.png"); }
                        else if (item.ID == (int)FunctionItem.Digitizer) { item.SetImage("/Images/ButtonFunction/Digitizer_Light_Normal.png", "/Images/ButtonFunction/Digitizer_Hover.png"); }
                    }
                }
            }
        }
        #endregion
        #region Private Method

        /// <summary>
        /// Builds the page once, from the constructor: image resources, default visibility, the
        /// sub-menu pages, the product picture chosen by device type, the initial default/custom
        /// mode and the report-rate controls. It runs before Loaded, so LanguageChanged has not yet
        /// filled lvBtnFunction.
        /// </summary>
        private void InitPage()
        {
            IInputDevice funcDevice = fm as IInputDevice;
            //图片信息
            btnContract.SetResourceReference(ImageButton.NormalImageProperty, "Theme.Common.Contract.Normal");
            // SetResourceReference looks the key up again whenever resources change, so these
            // images follow a theme switch without further code.
            btnContract.SetResourceReference(ImageButton.HoverImageProperty, "Theme.Common.Contract.Hover");
            btnContract.SetResourceReference(ImageButton.PressedImageProperty, "Theme.Common.Contract.Normal");
            btnExtand.SetResourceReference(ImageButton.NormalImageProperty, "Theme.Common.Extand.Normal");
            btnExtand.SetResourceReference(ImageButton.HoverImageProperty, "Theme.Common.Extand.Hover");
            btnExtand.SetResourceReference(ImageButton.PressedImageProperty, "Theme.Common.Extand.Normal");
            //高速驱动
            cmbbxReportRate.SetResourceReference(ComboBox.ForegroundProperty, "Theme.Color.FontColor");
            cmbbxReportRate.SetResourceReference(ComboBox.BackgroundProperty, "Theme.Color.ThirdBackground");
            // btnExtand starts hidden, but btnContract_Click at the end of this method makes it
            // visible again.
            btnExtand.Visibility = Visibility.Hidden;
            btnTip.Visibility = Visibility.Hidden;
            // The page starts on the normal layer, so the normal-mode button is styled active and
            // disabled.
            SetFrontSideButtonState(true);
            // Both checkboxes share one UserMode instance, so a change made through either one is
            // seen by the other and by the code below.
            chkbxDefault.DataContext = _fuctionMode;
            chkbxCustom.DataContext = _fuctionMode;
            _kbdMenu = new MenuKeyboardHy(_mainWindow, fm);
            _btnMenu = new MenuButtonHy(_mainWindow, fm);
            // The fields are typed with base types (MenuDpi, MenuMacro) but hold the more specific
            // MenuDpiJm and MenuKeyBindingHy pages.
            _dpiMenu = new MenuDpiJm(_mainWindow, fm);
            _keyBindingMenu = new MenuKeyBindingHy(_mainWindow, fm);
            _profileMenu = new MenuProfile(_mainWindow, fm);
            _programMenu = new MenuProgram(_mainWindow, fm);
            _multiMediaMenu = new MenuMultiMediaHy(_mainWindow, fm);
            _shortcutMenu = new MenuShortcut(_mainWindow, fm);
            _textMenu = new MenuText(_mainWindow, fm);
            _digitizerMenu = new MenuDigitizer(_mainWindow, fm);
            _advanceMenu = new MenuAdvance();
            // The detail column starts collapsed, so no sub-menu shows until a key and a function
            // are chosen.
            gdSub.ColumnDefinitions[0].Width = new GridLength(0);
            funcDevice.GetFunctionParam();
            // The list starts on the normal-layer buttons, matching the Normal page mode set
            // below.
            lvDistribution.ItemsSource = fm.ObscKeyButtons;
            if (fm.DevType == DeviceType.Mouse)
            {
                // The scroll area is 500 high for a mouse picture and 400 for a keyboard.
                // pageProduct stays unset when DevType is neither.
                pageProduct = new PageMouse(_mainWindow, fm);
                scvProduct.Height = 500;
            }
            else if (fm.DevType == DeviceType.Keyboard)
            {
                pageProduct = new PageKeyboard(fm);
                scvProduct.Height = 400;
            }
            // Puts the picture in Normal mode to match SetFrontSideButtonState(true) above.
            pageProduct.FnModeChanged(PageProduct.PAGE_MODE.Normal);
            frameProduct.Navigate(pageProduct);

            _isMouseClickEnable = true;
            // checkFunction returning true gives Default mode, otherwise Custom.
            _fuctionMode.Mode = pageProduct.checkFunction() ? UserModeIndex.Default : UserModeIndex.Custom;
            // Called with null arguments, which the handler does not read. It collapses gdMain
            // column 0 and shows btnExtand.
            btnContract_Click(null,null);
            if (fm is HyOHIDKeyboard kbdHy && kbdHy.IsSupportReport)
            {
                ShowReportRateInfo();
            }
            else
            {
                HiddenReportRate();
            }

        }

        /// <summary>
        /// Turns the vertical wheel into horizontal scrolling of the product picture. A positive
        /// Delta, wheel away from the user, scrolls left two lines; any other value, including 0,
        /// scrolls right two lines.
        /// </summary>
        private void ScvProduct_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {

            var scrollViewer = (ScrollViewer)sender;

            if (e.Delta > 0)
            {
                scrollViewer.LineLeft();
                scrollViewer.LineLeft();
            }
            else
            {
                scrollViewer.LineRight();
                scrollViewer.LineRight();
            }
            // Marking the event handled stops the ScrollViewer from also scrolling vertically.
            e.Handled = true;
        }

        /// <summary>
        /// Dispatcher.Invoke runs the body on the UI thread and blocks the raising thread until it
        /// finishes. After a profile change it reloads the button data, sets the mode from the
        /// picture, applies that mode to the newly selected profile through the two-argument
        /// overload, and returns to the normal layer.
        /// </summary>
        private void ProfileSelectedChanged(byte profileID, int selectedId, int oldId)
        {
            //强制调回UI线程
            this.Dispatcher.Invoke(new Action(() =>
            {
                //检测当前的配置的自定义按键
                (fm as IInputDevice).GetFunctionParam();
                pageProduct.InitButtonInfo(fm);
                _fuctionMode.Mode = pageProduct.checkFunction() ? UserModeIndex.Default : UserModeIndex.Custom;
                // selectedId is used by that overload as an index into fm.ObscProfiles.
                RaidoModeChanged(_fuctionMode.Mode, selectedId);
                // Forces the normal layer after every profile change, even when the Fn layer was
                // shown.
                btnNormalMode_Click(null, null);
                // Report-rate support is checked again because the profile change may alter the
                // index the device reports.
                if (fm is HyOHIDKeyboard kbdHy && kbdHy.IsSupportReport)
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

        /// <summary>
        /// 默认配置或者自定义配置的变化事件
        /// </summary>
        /// <param name="mode"></param>
        private void RaidoModeChanged(UserModeIndex mode)
        {
            // Runs when the user flips the default/custom checkboxes. Default: if the current
            // profile's key mapping differs from fm.ProfileDefalut (response time ignored), it
            // calls fm.SetFunctionDefault. Custom: if the mapping equals the default, it calls
            // fm.SetFunctionBackup. Either way it then reloads the data, redraws the picture and
            // returns to the normal layer; when the mapping already matches the chosen mode,
            // nothing happens.
            IInputDevice inputDevice = fm as IInputDevice;
            //当前选择的配置项
            ProfileBase current = fm.CurrentProfile;
            //1、判断是否默认模式
            if (mode == UserModeIndex.Default)
            {
                //1.1、检测当前模式是否和鼠标默认模式冲突
                if (!current.CompareKeyButtonParamWithoutResponseTime(fm.ProfileDefalut))
                {
                    fm.SetFunctionDefault();
                    inputDevice.GetFunctionParam();
                    pageProduct.InitButtonInfo(fm);
                    btnNormalMode_Click(null, null);
                }
            }
            else if (mode == UserModeIndex.Custom)
            {
                bool hasDefb = current.CompareKeyButtonParamWithoutResponseTime(fm.ProfileDefalut);
                if (mode == UserModeIndex.Custom && hasDefb)
                {
                    fm.SetFunctionBackup();
                    inputDevice.GetFunctionParam();
                    pageProduct.InitButtonInfo(fm);
                    btnNormalMode_Click(null, null);
                }
            }
        }

        /// <summary>
        /// 默认配置或者自定义配置的变化事件
        /// </summary>
        /// <param name="mode"></param>
        private void RaidoModeChanged(UserModeIndex mode,int selectedId)
        {
            // Same rule as the one-argument overload, but it compares fm.ObscProfiles[selectedId]
            // instead of fm.CurrentProfile. It rebinds lvDistribution to the active layer instead
            // of switching to the normal layer, since ProfileSelectedChanged does that afterwards.
            IInputDevice inputDevice = fm as IInputDevice;
            //当前选择的配置项
            ProfileBase current = fm.ObscProfiles[selectedId];
            //1、判断是否默认模式
            if (mode == UserModeIndex.Default)
            {
                //1.1、检测当前模式是否和鼠标默认模式冲突
                if (!current.CompareKeyButtonParamWithoutResponseTime(fm.ProfileDefalut))
                {
                    fm.SetFunctionDefault();
                    inputDevice.GetFunctionParam();
                    // ItemsSource is cleared first because assigning the same collection again
                    // does not make the ListView re-read its rows.
                    lvDistribution.ItemsSource = null;
                    lvDistribution.ItemsSource = fm.sel_fn_layer == 0 ? fm.ObscKeyButtons : fm.ObscFnKeyButtons;
                    pageProduct.InitButtonInfo(fm);
                }
            }
            else if (mode == UserModeIndex.Custom)
            {
                bool hasDefb = current.CompareKeyButtonParamWithoutResponseTime(fm.ProfileDefalut);
                if (mode == UserModeIndex.Custom && hasDefb)
                {
                    fm.SetFunctionBackup();
                    inputDevice.GetFunctionParam();
                    lvDistribution.ItemsSource = null;
                    lvDistribution.ItemsSource = fm.sel_fn_layer == 0 ? fm.ObscKeyButtons : fm.ObscFnKeyButtons;
                    pageProduct.InitButtonInfo(fm);
                }
            }
        }

        /// <summary>
        /// 产品图片中按键的单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void KeyButton_Click(object sender, RoutedEventArgs e)
        {
            // The checkbox Tag is converted to an int key id. The first row in ObscKeyButtons with
            // that KeyId is selected and scrolled into view; for example a Tag of "7" matching the
            // fourth entry sets SelectedIndex to 3. With no match the selection is left unchanged.
            // The new selection then runs LvDistribution_SelectionChanged.
            int id = Convert.ToInt32((sender as CheckBox).Tag);
            switch (id)
            {
                default:
                    {
                        int index = 0;
                        foreach (var item in this.fm.ObscKeyButtons)
                        {
                            if (item.KeyId == id)
                            {
                                lvDistribution.SelectedIndex = index;
                                lvDistribution.ScrollIntoView(lvDistribution.SelectedItem);
                                break;
                            }
                            index++;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// 按键说明下拉菜单事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CmbbDistribution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A -1 index, for example while the ItemsSource is being swapped, changes nothing.
            int selectedIndex = (sender as ComboBox).SelectedIndex;
            if (selectedIndex >= 0)
            {
                var keyButtons = this.fm.sel_fn_layer == 0 ? this.fm.ObscKeyButtons : this.fm.ObscFnKeyButtons;
                foreach (var item in keyButtons)
                {
                    // Hides rows by height: with index 0 every row is 35 high. With index 1 a
                    // customised row is 35 and any other row is 0, so only customised keys stay
                    // visible.
                    item.ItemHight = selectedIndex == 0 || item.IsCustom ? 35 : 0;
                }
            }
        }

        /// <summary>
        /// 按键说明ListView左键事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void LvDefault_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //隐藏时抓的动画放开
            if (Grid.GetColumn(gdFrame) == 0)
            {
                int index = lvBtnFunction.SelectedIndex;
                if (index != -1)
                {
                    switch (index)
                    {
                        case 5:
                        case 0:
                        case 9:
                        case 10:
                            AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 174, 200, GridColumnWidthScale_Completed);
                            break;
                        default:
                            AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 350, 200, GridColumnWidthScale_Completed);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 按键说明ListView选择项的变化事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LvDistribution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A -1 selection clears the picture highlight and collapses the detail column.
            int index = (sender as ListView).SelectedIndex;
            if (-1 == index)
            {
                pageProduct.SetKeyButtonState(index);
                AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 0, 200, GridColumnWidthScale_Completed);
                return;
            }
            // The key id comes from ObscKeyButtons at this index, while CurrentButton below comes
            // from whichever layer is active.
            int keyID = fm.ObscKeyButtons[index].KeyId;
            // On the normal layer, keys with ids 0x0A to 0x0D disable item 10 (FnFunction).
            // Nothing here enables it again; the layer buttons only disable it too.
            if ((0x0A <= keyID && keyID <= 0x0D) && (this.fm.sel_fn_layer == 0))
            {
                listBtnFuncData[10].IsEnabled = false;
            }
            // IconID is used directly as a position in lvBtnFunction, so it must be 0 to 13 or -1.
            // Setting SelectedIndex from code raises LvBtnFunction_SelectionChanged, but that
            // handler acts only while the mouse is over the list, so SetBtnFunctionItem runs once,
            // from the next line.
            fm.CurrentButton = this.fm.sel_fn_layer == 0 ? this.fm.ObscKeyButtons[index] : this.fm.ObscFnKeyButtons[index];
            lvBtnFunction.SelectedIndex = fm.CurrentButton.IconID;
            SetBtnFunctionItem(index, this.fm.CurrentButton.IconID);
            pageProduct.SetKeyButtonState(keyID);
        }

        /// <summary>
        /// 设置按键映射后的事件
        /// </summary>
        /// <param name="paramNew"></param>
        private unsafe void KeyButtonFunctionChanged(KeyButtonParamBase paramNew, KeyButtonParamBase paramOld)
        {
            // Runs after a key's function changes, either from the static MenuBase event or
            // directly from the Set* methods once fm.SetKeyButtonFunction succeeds. It copies the
            // new parameters into fm.CurrentButton, sets the row height, recomputes the
            // default/custom mode and updates the picture. It may also undo a virtual function the
            // old mapping left active.
            IInputDevice inputDevice = fm as IInputDevice;
            //更新按键说明界面UI
            int index = cmbbDistribution.SelectedIndex;
            fm.CurrentButton.Copy(paramNew);
            // Row height 36 when the key is customised or the filter shows all keys, otherwise 0
            // so the row is hidden under the "customised only" filter.
            fm.CurrentButton.ItemHight = fm.CurrentButton.IsCustom || index == 0 ? 36 : 0;
            if (fm.CurrentButton.IsCustom)
            {
                _fuctionMode.Mode = UserModeIndex.Custom;
            }
            //检查是否使用了默认按键
            if (_fuctionMode.Mode == UserModeIndex.Custom)
            {
                bool b = true;
                var btnInfos = this.fm.sel_fn_layer == 0 ? this.fm.ObscKeyButtons : this.fm.ObscFnKeyButtons;
                var btnInfos2 = this.fm.sel_fn_layer == 0 ? this.fm.ObscFnKeyButtons : this.fm.ObscKeyButtons;
                foreach (var item in btnInfos)
                {
                    if (item.IsCustom)
                    {
                        b = false;
                        break;
                    }
                }
                // The second loop breaks at once when the first found a custom key, so each list
                // is scanned only as far as needed.
                foreach (var item in btnInfos2)
                {
                    if (!b)
                    {
                        break;
                    }
                    if (item.IsCustom)
                    {
                        b = false;
                        break;
                    }
                }
                _fuctionMode.Mode = b ? UserModeIndex.Default : UserModeIndex.Custom;
            }
            pageProduct.SetKeyButtonState(paramNew.KeyId);
            pageProduct.FunctionChanged(fm.CurrentButton);
            // Runs only while the key with paramNew.ID is currently held down, and only when the
            // old function is one of the listed ids.
            if (inputDevice.IsPressed[paramNew.ID])
            {
                int selectedDeviceId = Global.SelectedDeviceId;
                if (paramOld.FunctionId == (byte)KeysFunction.DpiSwitch || paramOld.FunctionId == (byte)KeysFunction.DPI || paramOld.FunctionId == (byte)KeysFunction.RotateDPI || paramOld.FunctionId == (byte)KeysFunction.DelayFireDpiSwitch || paramOld.FunctionId == (byte)KeysFunction.SwitchPollingRate ||
                    paramOld.FunctionId == (byte)KeysFunction.ReceiverDPI || paramOld.FunctionId == (byte)KeysFunction.KeyResponseTime || paramOld.FunctionId == (byte)KeysFunction.SwitchHighFrequency || paramOld.FunctionId == (byte)KeysFunction.DPIOnly || paramOld.FunctionId == (byte)KeysFunction.DPIFire || paramOld.FunctionId == 14 || paramOld.FunctionId == 15)
                {
                    if (fm is IMouse)
                    {
                        //mouse
                        BelteTor.VirtualFunctionParam virtualFuncParam = MainWindow.GetVirtualFunctionParam(paramOld, (uint)fm.Vid, (uint)fm.Pid, paramOld.Data[0], inputDevice.KeyFnState[paramOld.ID], selectedDeviceId);
                        // The address of a local struct is passed as an int, so it is valid only
                        // until this method returns. The mouse call passes the old Data[0]; the
                        // keyboard call passes 0 in that position.
                        DataSource.SetMouseVirturalFunction((int)(&virtualFuncParam), DataSource.callbackFunc);
                    }
                    else if (fm is IKeyboard)
                    {
                        //keyboard
                        BelteTor.VirtualFunctionParam virtualFuncParam = MainWindow.GetVirtualFunctionParam(paramOld, (uint)fm.Vid, (uint)fm.Pid, 0, inputDevice.KeyFnState[paramOld.ID], selectedDeviceId);
                        DataSource.SetKeyboardVirturalFunction((int)(&virtualFuncParam), DataSource.callbackFunc);
                    }
                }
            }
        }

        /// <summary>
        /// 按键功能ListView选择事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LvBtnFunction_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Acts only when the mouse is over the list, so programmatic selections such as the
            // one made in LvDistribution_SelectionChanged do not open a menu a second time.
            ListView lv = sender as ListView;
            if (lv != null && lv.IsMouseOver)
            {
                int btnIndex = lv.SelectedIndex;
                SetBtnFunctionItem(lvDistribution.SelectedIndex, btnIndex);
            }
        }

        /// <summary>
        /// 根据产品按键和功能选择选项打开相应的功能设置界面
        /// </summary>
        /// <param name="distriSel"></param>
        /// <param name="functionSel"></param>
        private void SetBtnFunctionItem(int distriSel, int functionSel)
        {
            // With no function selected the detail column is set to the narrow 174 width and
            // nothing is opened.
            if (-1 == functionSel)
            {
                AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 174, 200, GridColumnWidthScale_Completed);
                return;
            }
            // With no key selected nothing happens. The key id is read from
            // lvDistribution.SelectedIndex, not from distriSel.
            if (-1 != distriSel)
            {
                int btnID = fm.ObscKeyButtons[lvDistribution.SelectedIndex].KeyId;
                switch (functionSel)
                {
                    //恢复默认
                    case 0:
                    //切换灯光
                    case 5:
                    //禁用
                    case 9:
                    //Fn功能
                    case 10:
                        // Direct-action items are not applied here. They only open the narrow
                        // column, and LvMouseLeftButtonDownEvent applies them on mouse release.
                        break;
                    default:
                        SetDetailMenu(functionSel, btnID);
                        return;
                }
                AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 174, 200, GridColumnWidthScale_Completed);
            }
        }

        /// <summary>
        /// 设置详细界面
        /// 0 恢复默认
        /// 1 键盘
        /// 2 鼠标
        /// 3 DPI灵敏度
        /// 4 宏
        /// 5 灯光
        /// 6 配置方案
        /// 7 多媒体
        /// 8 快捷
        /// 9 禁用
        /// 10 Fn功能
        /// 11 启动程序
        /// 12 文本输出
        /// </summary>
        private void SetDetailMenu(int id, int keyId)
        {
            // Direct actions (reset, LED switch, disable, Fn) run at once and leave menu null. Any
            // other id whose case sets a page opens it at width 350, navigates to it and then
            // calls ReLoad. Macro (4) has no case, so it falls to the null branch like the direct
            // actions.
            MenuBase menu = null;
            switch (id)
            {
                case (int)FunctionItem.ResetFun://恢复默认
                    {
                        SetKeyButtonDefault();
                    }
                    break;
                case (int)FunctionItem.KeyboardFun://键盘设置
                    {
                        menu = _kbdMenu;
                    }
                    break;
                case (int)FunctionItem.MouseFun://鼠标
                    {
                        menu = _btnMenu;
                    }
                    break;
                case (int)FunctionItem.DpiFun://DPI灵敏度
                    {
                        menu = _dpiMenu;
                    }
                    break;
                case (int)FunctionItem.SwitchLed://切换灯光
                    {
                        SetButtonSwitchLed();
                    }
                    break;
                case (int)FunctionItem.SwitchConfig://配置方案
                    {
                        menu = _profileMenu;
                    }
                    break;
                case (int)FunctionItem.Media://多媒体
                    {
                        menu = _multiMediaMenu;
                    }
                    break;
                case (int)FunctionItem.WinLockKey://快捷
                    {
                        menu = _shortcutMenu;
                    }
                    break;
                case (int)FunctionItem.Disable://禁用
                    {
                        SetButtonDisable();
                    }
                    break;
                case (int)FunctionItem.FnFunction://Fn功能
                    {
                        SetButtonFnFunction();
                    }
                    break;
                case (int)FunctionItem.RunProgram:
                    {
                        menu = _programMenu;
                    }
                    break;
                case (int)FunctionItem.TextAutoSend:
                    {
                        menu = _textMenu;
                        break;
                    }
                case (int)FunctionItem.Digitizer:
                    {
                        menu = _digitizerMenu;
                        break;
                    }
                case (int)FunctionItem.Advanced:
                    {
                        menu = _advanceMenu;
                        break;
                    }
            }

            if (null != menu)
            {
                AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 350, 200, GridColumnWidthScale_Completed);
                this.frameDetailMenu.Navigate(menu);
                // ReLoad is called after Navigate, so the page is already the frame's content when
                // it refreshes.
                menu.ReLoad();
            }
            else
            {
                AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 174, 200, GridColumnWidthScale_Completed);
                // Navigating to a fresh, empty MenuBase removes the previous sub-menu from view;
                // FrameDetailMenu_Navigating lets this New navigation through.
                this.frameDetailMenu.Navigate(new MenuBase());
            }
        }

        /// <summary>
        /// 设置按键说明ListView为默认映射
        /// </summary>
        private void SetKeyButtonDefault()
        {
            //获取鼠标默认设置参数
            KeyButtonParamBase button = null;
            // Copies the current mapping before anything changes, so KeyButtonFunctionChanged can
            // compare the old function with the new one.
            KeyButtonParamBase curFuncPara = new KeyButtonParamBase(fm);
            curFuncPara.Copy(fm.CurrentButton);

            int fnLayer = this.fm.sel_fn_layer;
            int id = fm.CurrentButton.ID;
            // For a keyboard the mode flag is its IsMacMode; for other devices it is true whenever
            // the Fn layer is shown.
            bool isMacMode =  fm is IKeyboard ? ((IKeyboard)fm).IsMacMode : fnLayer != 0;
            ProfileKeyButtonParam buttonDefault = fm.ProfileDefalut.GetDefaultKeyButtonParam(id, isMacMode);
            // A mouse gets a ButtonParam and a keyboard a KeyParam, both from the profile default
            // with the last argument set for the Fn layer. Any other device type leaves button
            // null and nothing is sent.
            if (fm.DevType == DeviceType.Mouse)
            {
                button = new ButtonParam(id, buttonDefault.KeyId, buttonDefault.FunctionId, buttonDefault.Data, fm, false, fnLayer != 0);
            }
            else if (fm.DevType == DeviceType.Keyboard)
            {
                button = new KeyParam(id, buttonDefault.KeyId, buttonDefault.FunctionId, buttonDefault.Data, fm, false, fnLayer != 0);
            }
            // Nothing is sent when the key already has its default mapping, and the UI is updated
            // only when fm.SetKeyButtonFunction returns true.
            if (null != button && !button.Compare(fm.CurrentButton))
            {
                if (fm.SetKeyButtonFunction(button))
                {
                    KeyButtonFunctionChanged(button, curFuncPara);
                }
            }
        }

        /// <summary>
        /// 设置为切换灯光模式
        /// </summary>
        private void SetButtonSwitchLed()
        {
            // Assigns the LightMode function with five zero data bytes, marked custom and named
            // with the localised "change LED" text. A write is attempted only when this differs
            // from the current mapping, and the UI is updated only on success.
            KeyButtonParamBase param = new KeyButtonParamBase(fm);
            KeyButtonParamBase curFuncPara = new KeyButtonParamBase(fm);
            curFuncPara.Copy(fm.CurrentButton);
            param.ID = fm.CurrentButton.ID;
            param.KeyId = fm.CurrentButton.KeyId;
            param.IsCustom = true;
            param.Name = LangLibrary.Language.GetText(LangKey.change_led);
            param.Data = new byte[5];
            param.FunctionId = (byte)KeysFunction.LightMode;
            if (!param.Compare(fm.CurrentButton))
            {
                if (fm.SetKeyButtonFunction(param))
                {
                    KeyButtonFunctionChanged(param, curFuncPara);
                }
            }
        }

        /// <summary>
        /// 设置为禁用
        /// </summary>
        private void SetButtonDisable()
        {
            // Assigns the DISABLE function, keeping the current key's data bytes. The display name
            // comes from fm's key string for DISABLE.
            KeyButtonParamBase param = new KeyButtonParamBase(fm);
            KeyButtonParamBase curFuncPara = new KeyButtonParamBase(fm);
            curFuncPara.Copy(fm.CurrentButton);
            param.ID = fm.CurrentButton.ID;
            param.KeyId = fm.CurrentButton.KeyId;
            param.IsCustom = true;
            param.Name = string.Format("{0}", (fm as IInputDevice).GetKeyString((byte)KeysFunction.DISABLE));
            // Copies the first 5 bytes of the current data into the array the constructor put in
            // param.Data. Buffer.BlockCopy throws if either array is shorter than 5.
            Buffer.BlockCopy(fm.CurrentButton.Data, 0, param.Data, 0, 5);
            param.FunctionId = (byte)KeysFunction.DISABLE;
            if (!param.Compare(fm.CurrentButton))
            {
                if (fm.SetKeyButtonFunction(param))
                {
                    KeyButtonFunctionChanged(param, curFuncPara);
                }
            }
        }

        /// <summary>
        /// Assigns FnFunction with five data bytes. Only Data[0] is set, to a different fixed value
        /// for a mouse and for a keyboard; for any other device type all bytes stay 0.
        /// </summary>
        private void SetButtonFnFunction()
        {
            //设置为Fn功能
            KeyButtonParamBase param = new KeyButtonParamBase(fm);
            KeyButtonParamBase curFuncPara = new KeyButtonParamBase(fm);
            curFuncPara.Copy(fm.CurrentButton);
            param.ID = fm.CurrentButton.ID;
            param.KeyId = fm.CurrentButton.KeyId;
            param.IsCustom = true;
            param.Name = LangLibrary.Language.GetText(LangKey.fn_mode);
            param.Data = new byte[5];
            if (fm.DevType == DeviceType.Mouse)
            {
                param.Data[0] = Convert.ToByte(0x4D);
            }
            else if (fm.DevType == DeviceType.Keyboard)
            {
                param.Data[0] = Convert.ToByte(0x40);
            }
            param.FunctionId = (byte)KeysFunction.FnFunction;
            if (!param.Compare(fm.CurrentButton))
            {
                if (fm.SetKeyButtonFunction(param))
                {
                    KeyButtonFunctionChanged(param,curFuncPara);
                }
            }
        }

        /// <summary>
        /// 展开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExtand_Click(object sender, RoutedEventArgs e)
        {
            // Opens the left column of gdMain to 174 and hides btnExtand; btnContract_Click
            // reverses both.
            AnimationEffect.GridColumnWidthScale(gdMain.ColumnDefinitions[0], 174, 200, GridColumnWidthScale_Completed);
            btnExtand.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 收缩区域事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnContract_Click(object sender, RoutedEventArgs e)
        {
            // Also called from InitPage with null arguments to start with the left column
            // collapsed.
            AnimationEffect.GridColumnWidthScale(gdMain.ColumnDefinitions[0], 0, 200, GridColumnWidthScale_Completed);
            btnExtand.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 动画效果完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void GridColumnWidthScale_Completed(object sender, EventArgs e)
        {
            // Handler passed to every GridColumnWidthScale call. It detaches itself from the
            // finished clock, then reads the first child timeline as a GridLengthAnimation and
            // writes its To value into the target column's Width, so the end width remains as a
            // plain value after the animation. The cast throws if that first child is anything
            // else.
            System.Windows.Media.Animation.ClockGroup cg = sender as System.Windows.Media.Animation.ClockGroup;
            if (null != cg)
            {
                cg.Completed -= GridColumnWidthScale_Completed;
                GridLengthAnimation ga = (GridLengthAnimation)cg.Children[0].Timeline;
                ColumnDefinition cd = System.Windows.Media.Animation.Storyboard.GetTarget(ga) as ColumnDefinition;
                cd.Width = ga.To;
            }
        }        

        /// <summary>
        /// 产品界面普通模式的按键事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNormalMode_Click(object sender, RoutedEventArgs e)
        {
            // Switches to the normal key layer: disables items 10 and 4 (FnFunction and Macro),
            // shows the configuration areas, puts the picture in Normal mode and rebinds
            // lvDistribution. Row heights are then set from the filter (36 or 0). Also called with
            // null arguments from the mode and profile handlers.
            fm.sel_fn_layer = 0;
            this.btnTip.Visibility = Visibility.Hidden;
            this.listBtnFuncData[10].IsEnabled = this.listBtnFuncData[4].IsEnabled = false;
            this.gdConfigArea.Visibility = Visibility.Visible;
            SetFrontSideButtonState(true);
            if (null != pageProduct)
            {
                pageProduct.FnModeChanged(PageProduct.PAGE_MODE.Normal);
            }
            // Cleared before reassigning so the ListView rebuilds its rows even when the
            // collection is unchanged. With sel_fn_layer just set to 0, the ternary picks
            // ObscKeyButtons.
            lvDistribution.ItemsSource = null;
            lvDistribution.ItemsSource = fm.sel_fn_layer == 0 ? fm.ObscKeyButtons : fm.ObscFnKeyButtons;
            int index = cmbbDistribution.SelectedIndex;
            var keyButtons = this.fm.sel_fn_layer == 0 ? this.fm.ObscKeyButtons : this.fm.ObscFnKeyButtons;
            foreach (var item in keyButtons)
            {
                item.ItemHight = item.IsCustom || index == 0 ? 36 : 0;
            }
            this.bdConfigArea.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 产品界面Fn模式的按键事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFnMode_Click(object sender, RoutedEventArgs e)
        {
            // Switches to the Fn layer: shows btnTip, hides both configuration areas, disables the
            // same two function items and rebinds lvDistribution to ObscFnKeyButtons with the same
            // row-height rule.
            fm.sel_fn_layer = 1;
            this.btnTip.Visibility = Visibility.Visible;
            this.listBtnFuncData[10].IsEnabled = this.listBtnFuncData[4].IsEnabled = false;
            SetFrontSideButtonState(false);
            this.gdConfigArea.Visibility = Visibility.Hidden;
            if (null != pageProduct)
            {
                pageProduct.FnModeChanged(PageProduct.PAGE_MODE.Fn);
            }
            lvDistribution.ItemsSource = null;
            lvDistribution.ItemsSource = fm.sel_fn_layer == 0 ? fm.ObscKeyButtons : fm.ObscFnKeyButtons;
            int index = cmbbDistribution.SelectedIndex;
            var keyButtons = this.fm.sel_fn_layer == 0 ? this.fm.ObscKeyButtons : this.fm.ObscFnKeyButtons;
            foreach (var item in keyButtons)
            {
                item.ItemHight = item.IsCustom || index == 0 ? 36 : 0;
            }
            this.bdConfigArea.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 设置产品界面前侧面按钮状态
        /// </summary>
        private void SetFrontSideButtonState(bool bFront)
        {
            // The active layer button gets the theme colours and is disabled, so it cannot be
            // clicked again. The other gets a fixed dark grey with white text and is enabled.
            if (bFront)
            {
                btnNormalMode.Background = new SolidColorBrush(Global.COLOR_THEME);
                btnNormalMode.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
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
        private void UIElement_OnMouseMove(object sender, MouseEventArgs e)
        {
            // Drag-scroll while the left button is held. Each move adds the distance from the
            // press point to the current position, not the change since the last event: a press at
            // X=100 followed by moves to 90 and 80 scrolls right by 10 and then by 20 more.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Frame contentControl = sender as Frame;
                double xl = 0;
                Point current = e.MouseDevice.GetPosition(contentControl);
                xl = this._clickPoint.X - current.X;
                this.scvProduct.ScrollToHorizontalOffset(this.scvProduct.HorizontalOffset + xl);
            }
        }
        private void Content_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Stores the press position relative to the sending Frame as the reference point for
            // UIElement_OnMouseMove.
            this._clickPoint = e.GetPosition(sender as Frame);
        }
        private void Content_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void frameLedEffect_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void frameLedEffect_MouseEnter(object sender, MouseEventArgs e)
        {
        }


        #endregion
        #region 高速驱动 报告率设置
        /// <summary>
        /// Assumes fm is a HyOHIDKeyboard; callers check IsSupportReport first. It lists each
        /// DictHighSpeed value plus "Hz" in dictionary enumeration order, then selects the index
        /// the device reports, so a reported 2 selects the third entry. It never sets Visibility,
        /// so controls hidden by HiddenReportRate stay hidden.
        /// </summary>
        public void ShowReportRateInfo()
        {
            List<string> rateInfo = new List<string>();
            var keyboard = fm as HyOHIDKeyboard;
            foreach (var item in keyboard.DictHighSpeed)
            {
                rateInfo.Add(string.Format("{0}{1}", item.Value.ToString(), "Hz"));
            }
            cmbbxReportRate.ItemsSource = rateInfo;
            // Clearing the flag makes cmbbxReportRate_SelectionChanged skip the change caused by
            // the SelectedIndex assignment below instead of writing it back.
            _isMausalReport = false;
            byte rate = 0;
            keyboard.GetReportRate(out rate);
            cmbbxReportRate.SelectedIndex = rate;
        }
        //隐藏高速驱动控件
        public void HiddenReportRate()
        {
            // Hides the combo box and its label, narrows gdSetBox to 300, collapses column 1 of
            // gdConfigArea and moves the two mode checkboxes to left margins 50 and 140.
            cmbbxReportRate.Visibility = Visibility.Hidden;
            lbReportRate.Visibility = Visibility.Hidden;
            gdSetBox.Width = 300;
            gdConfigArea.ColumnDefinitions[1].Width = new GridLength(0);
            chkbxDefault.Margin = new Thickness(50, 0, 0, 0);
            chkbxCustom.Margin = new Thickness(140, 0, 0, 0);
        }
        /// <summary>
        /// True means the next report-rate selection change came from the user and is written to
        /// the device. False means it came from code; the handler then skips it and sets the flag
        /// back to true.
        /// </summary>
        private bool _isMausalReport = true;
        //报告率改变事件
        private void cmbbxReportRate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cmbbx = sender as ComboBox;
            if (null != cmbbx)
            {
                // The combo-box index is sent as the rate byte, so list positions must match the
                // device's rate numbering.
                int selectIndex = cmbbx.SelectedIndex;
                if (_isMausalReport)
                {
                    if ((fm as HyOHIDKeyboard).SetReportRate((byte)selectIndex))
                    {
                        // After a successful write of an index below 3, and only if
                        // Global.CheckNotificationFlag allows it for HighReportRate, a modal
                        // notice owned by the main window is shown.
                        if (selectIndex < 3 && Global.CheckNotificationFlag(NotificationIndex.HighReportRate))
                        {
                            string message = LangLibrary.Language.GetText(LangKey.Notice_High_Frequency_Drive);
                            new WndNoticeMsgBox(LangLibrary.Language.GetText(LangKey.Notice), message, NotificationIndex.HighReportRate)
                            {
                                Owner = _mainWnd
                            }.ShowDialog();
                        }
                    }
                }
                else
                {
                    // A skipped change re-arms the flag, so only one code-driven change is
                    // ignored.
                    _isMausalReport = true;
                }
            }
        }
        /// <summary>
        /// Handles MainWindow.HyOHIDReportRateChanged. A rate at or beyond the item count is
        /// ignored. The flag is cleared around the assignment so the change is not written back,
        /// and set to true afterwards even when no SelectionChanged fired.
        /// </summary>
        public void ReportRateChanged(byte rate)
        {
            if (cmbbxReportRate.Items.Count > rate)
            {
                _isMausalReport = false;
                cmbbxReportRate.SelectedIndex = rate;
                _isMausalReport = true;
            }
        }

        #endregion


    }
}
