/*
 * Drives the button-assignment page: a list of physical buttons, a list of functions, a frame for
 * the detail menu and a picture of the product, all reading and writing through fm. Choosing a
 * button sets fm.CurrentButton and opens the menu for its function. Choosing a function either
 * applies it at once (Default, LED, Disable, Fn) or shows a menu whose edits come back through
 * MenuBase.KeyButtonFunctionChanged. Each applied change ends in KeyButtonFunctionChanged, which
 * updates the row, the default/custom mode and the product picture. fm.sel_fn_layer picks which
 * list is shown and edited: ObscKeyButtons or ObscFnKeyButtons. Handlers stay on the static events
 * only between Loaded and Unloaded.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using CaldeLor.Pages.FunctionMenu;
using CaldeLor.Pages.Keyboard;
using BelteTor;
using LangLibrary;
using UiLibrary;

namespace CaldeLor.Pages
{
    public partial class PageFunctionQf : PageFunction
    {
        /// <summary>
        /// The function list in the order LanguageChanged builds it; the list is indexed by these values.
        /// </summary>
        private enum FunctionItem
        {
            Default, Keyboard, MouseButton, DpiControl, Macro, LedEffect, Config, MultiMedia, Shortcut, Disable, Fn, RunProgram, TextFunction, Digitizer, Advance
        }

        /// <summary>
        /// InitParam runs before InitPage, and InitPage already reads fm and _mainWindow. The
        /// function list and its texts are built only on Loaded, through LanguageChanged, so
        /// listBtnFuncData stays empty until the page has loaded once.
        /// </summary>
        public PageFunctionQf(MainWindow mainWindow, DeviceBase device)
        {
            this.InitializeComponent();
            this.InitParam(mainWindow, device);
            this.InitPage();
            // Events are wired in the Loaded and Unloaded handlers rather than here. A page that
            // leaves the visual tree stops receiving the static events, and a page that comes back
            // gets each of them again exactly once.
            this.Loaded += this.PageFunction_Loaded;
            this.Unloaded += this.PageFunction_Unloaded;
        }

        /// <summary>
        /// Null when _mainWnd is not a MainWindow, because of the as cast; every menu built in
        /// InitPage receives this value.
        /// </summary>
        private MainWindow _mainWindow
        {
            get { return this._mainWnd as MainWindow; }
        }

        // 页面添加
        private MenuKeyboard _kbdMenu;
        /// <summary>
        /// Each menu is built once in InitPage and reused. SetDetailMenu navigates the frame to the
        /// same instance each time and calls ReLoad, so the menu shows the current button.
        /// </summary>
        private MenuButton _btnMenu;
        private MenuDpi _dpiMenu;
        private MenuMacro _macroMenu;
        private MenuProfile _profileMenu;
        private MenuProgram _programMenu;
        private MenuMultiMedia _multiMediaMenu;
        private MenuShortcut _shortcutMenu;
        private MenuText _textMenu;
        private MenuDigitizer _digitizerMenu;
        private MenuAdvance _advanceMenu;
        /// <summary>
        /// Hosted in framProfile under the key settings; created once in InitPage.
        /// </summary>
        private PageProfileConfig _profileConfigPage;

        //设备外观设置页面
        private PageProduct pageProduct;

        // 数据设置
        private UserMode _fuctionMode = new UserMode(); // 按键功能模式状态数据
        /// <summary>
        /// Every full LanguageChanged replaces this with a new list. The entry order is also the
        /// index used by lvBtnFunction.SelectedIndex: 0 Default, 5 LED, 9 Disable, 10 Fn.
        /// </summary>
        private List<MenuItemData> _listBtnFuncData = new List<MenuItemData>(); // 按键功能列表
        public List<MenuItemData> listBtnFuncData
        {
            get { return this._listBtnFuncData; }
            // Assigning raises NotifyPropertyChanged with the property name. lvBtnFunction itself
            // is fed through ItemsSource in LanguageChanged.
            set
            {
                this._listBtnFuncData = value;
                this.NotifyPropertyChanged("listBtnFuncData");
            }
        }

        // 主要功能
        private void PageFunction_Loaded(object sender, RoutedEventArgs e)
        {
            // Language runs before theme. LanguageChanged creates the function items, and
            // ThemeChanged then sets the icons on whatever list lvBtnFunction holds.
            this.LanguageChanged();
            this.ThemeChanged();

            // 页面事件
            PageProduct.keyButtonClick += this.KeyButton_Click;
            PageProduct.ButtonMouseEnter += this.Chkb_MouseEnter;
            PageProduct.ButtonMouseLeave += this.Chkb_MouseLeave;
            MenuBase.KeyButtonFunctionChanged += this.KeyButtonFunctionChanged;
            // RadioModeChanged calls the one-argument RaidoModeChanged. ProfileSelectedChanged
            // calls the two-argument form itself.
            this._fuctionMode.RadioModeChanged += this.RaidoModeChanged;
            this.cmbbDistribution.SelectionChanged += this.CmbbDistribution_SelectionChanged;
            this.lvDistribution.SelectionChanged += this.LvDistribution_SelectionChanged;
            // ControlEventSetter's shared events are used as follows: the preview click resizes
            // the side column, and enter and leave reuse the key check-box handlers that guard
            // clicks on the product picture.
            ControlEventSetter.lvDiscription_PreviewMouseLeftButtonDown += this.LvDefault_PreviewMouseLeftButtonDown;
            ControlEventSetter.MouseEnter += this.Chkb_MouseEnter;
            ControlEventSetter.MouseLeave += this.Chkb_MouseLeave;
            this.lvBtnFunction.SelectionChanged += this.LvBtnFunction_SelectionChanged;
            this.frameDetailMenu.Navigating += this.FrameDetailMenu_Navigating;
            this.scvProduct.PreviewMouseWheel += this.ScvProduct_PreviewMouseWheel;
            // ProfileSelectedChanged runs its work through Dispatcher.Invoke, so this subscription
            // works whichever thread raises the event.
            fm.ProfileSelectedChanged += this.ProfileSelectedChanged;
            Global.LanguageChanged += this.LanguageChanged;
            Global.ThemeChanged += this.ThemeChanged;
            ControlEventSetter.lvBtnFuncMouseButtonEvent += this.LvMouseLeftButtonDownEvent;
        }

        /// <summary>
        /// Removes exactly the handlers added in PageFunction_Loaded. A handler added there must
        /// also be removed here, or the static event keeps a reference to this page and keeps
        /// calling it after it is gone.
        /// </summary>
        private void PageFunction_Unloaded(object sender, RoutedEventArgs e)
        {
            PageProduct.keyButtonClick -= this.KeyButton_Click;
            PageProduct.ButtonMouseEnter -= this.Chkb_MouseEnter;
            PageProduct.ButtonMouseLeave -= this.Chkb_MouseLeave;
            MenuBase.KeyButtonFunctionChanged -= this.KeyButtonFunctionChanged;
            this._fuctionMode.RadioModeChanged -= this.RaidoModeChanged;
            this.cmbbDistribution.SelectionChanged -= this.CmbbDistribution_SelectionChanged;
            this.lvDistribution.SelectionChanged -= this.LvDistribution_SelectionChanged;
            ControlEventSetter.lvDiscription_PreviewMouseLeftButtonDown -= this.LvDefault_PreviewMouseLeftButtonDown;
            ControlEventSetter.MouseEnter -= this.Chkb_MouseEnter;
            ControlEventSetter.MouseLeave -= this.Chkb_MouseLeave;
            this.lvBtnFunction.SelectionChanged -= this.LvBtnFunction_SelectionChanged;
            this.frameDetailMenu.Navigating -= this.FrameDetailMenu_Navigating;
            this.scvProduct.PreviewMouseWheel -= this.ScvProduct_PreviewMouseWheel;
            if (fm != null) fm.ProfileSelectedChanged -= this.ProfileSelectedChanged;
            Global.LanguageChanged -= this.LanguageChanged;
            Global.ThemeChanged -= this.ThemeChanged;
            ControlEventSetter.lvBtnFuncMouseButtonEvent -= this.LvMouseLeftButtonDownEvent;
        }

        /// <summary>
        /// Handles mouse-button events that ControlEventSetter reports, and acts only when the
        /// sender is lvBtnFunction. Unlike SelectionChanged, this also runs when the
        /// already-selected item is clicked again, so Default, LED, Disable and Fn can be reapplied
        /// to the chosen button.
        /// </summary>
        public void LvMouseLeftButtonDownEvent(object sender, MouseButtonEventArgs e)
        {
            ListView lvFunc = sender as ListView;
            if (lvFunc != null && lvFunc == this.lvBtnFunction)
            {
                int btnFuncSel = lvFunc.SelectedIndex;      // 按键功能下拉框选项
                // No function is chosen, so the function/detail column is folded to 0.
                if (-1 == btnFuncSel)
                {
                    AnimationEffect.GridColumnWidthScale(this.gdSub.ColumnDefinitions[0], 0, 200, this.GridColumnWidthScale_Completed);
                    return;
                }
                // With no button chosen there is nothing to apply the function to.
                if (-1 == this.lvDistribution.SelectedIndex) return;
                int keyId = fm.ObscKeyButtons[this.lvDistribution.SelectedIndex].KeyId;
                // Only the release acts, so one click applies the function once.
                if ((e.ButtonState != MouseButtonState.Pressed) && (e.ButtonState == MouseButtonState.Released))
                {
                    // These four indexes are the functions without a detail menu, and
                    // SetDetailMenu applies them directly. The other indexes open their menu
                    // through LvBtnFunction_SelectionChanged instead.
                    switch (btnFuncSel)
                    {
                        // Default
                        case 0:
                        // Switch
                        case 5:
                        // Disable
                        case 9:
                        // Fn
                        case 10:
                            this.SetDetailMenu(btnFuncSel, keyId);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Only new navigations pass, so back, forward and refresh cannot bring an earlier menu
        /// back into frameDetailMenu. Its content changes only through the Navigate calls in
        /// SetDetailMenu.
        /// </summary>
        private void FrameDetailMenu_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (e.NavigationMode != NavigationMode.New)
            {
                e.Cancel = true;
            }
        }

        // 鼠标事件消除
        private bool _isMouseClickEnable = true;
        /// <summary>
        /// While the pointer is over a key check box, or over a control reported by
        /// ControlEventSetter, a click inside gdFrame must not clear the button selection.
        /// </summary>
        private void Chkb_MouseEnter(object sender, MouseEventArgs e)
        {
            this._isMouseClickEnable = false;
        }

        private void Chkb_MouseLeave(object sender, MouseEventArgs e)
        {
            this._isMouseClickEnable = true;
        }

        /// <summary>
        /// Clears the button selection and folds the function/detail column. The selection change
        /// also reaches LvDistribution_SelectionChanged, which clears the highlight on the picture.
        /// </summary>
        private void FrameMouse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.lvDistribution.SelectedIndex = -1;
            AnimationEffect.GridColumnWidthScale(this.gdSub.ColumnDefinitions[0], 0, 200, this.GridColumnWidthScale_Completed);
        }

        /// <summary>
        /// Runs as a preview on gdFrame, so it sees the click before any key check box does. A
        /// click on empty space around the product deselects the button and folds the side column.
        /// Clicks on a key are skipped through _isMouseClickEnable, which leaves KeyButton_Click to
        /// select that key instead.
        /// </summary>
        private void scvProduct_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this._isMouseClickEnable)
            {
                this.lvDistribution.SelectedIndex = -1;
                AnimationEffect.GridColumnWidthScale(this.gdSub.ColumnDefinitions[0], 0, 200, this.GridColumnWidthScale_Completed);
            }
        }

        #region 多语言切换
        // 实现多语言切换
        private LanguageIndex _langIndex = (LanguageIndex)255;  // 初始化后等于255
        /// <summary>
        /// _langIndex starts at 255, so the first call takes the full path unless LangLibrary.Language.LangId
        /// is 255. Later calls with an unchanged language take the short path below.
        /// </summary>
        public override void LanguageChanged()
        {
            var devInput = this.fm as IInputDevice;
            // Short path, used for example when Loaded fires again with the same language. It
            // reloads button data and labels, drops the button selection and closes the side
            // column at once, without animation.
            if (this._langIndex == LangLibrary.Language.LangId)
            {
                var index = this.lvDistribution.SelectedIndex;
                devInput.GetFunctionParam();
                this.pageProduct.RefreshLabel(this.fm);        // 页面按键提示框选中状态修改
                this.pageProduct.InitButtonInfo(this.fm);
                this.lvDistribution.SelectedIndex = -1;
                this.gdSub.ColumnDefinitions[0].Width = new GridLength(0);
                return;
            }
            this._langIndex = LangLibrary.Language.LangId;
            // Mouse and keyboard use different label keys, and anything that is not a mouse gets
            // the keyboard texts.
            if (this.fm.DevType == DeviceType.Mouse)
            {
                this.lbKeyConfig.Content = LangLibrary.Language.GetText(LangKey.MouseKeyConfig);
            }
            else
            {
                this.lbKeyConfig.Content = LangLibrary.Language.GetText(LangKey.KbdKeyConfig);
            }

            // The old mode selection is kept across the rebuild. With none yet (-1) it starts at
            // 0, the default mode, which CmbbDistribution_SelectionChanged reads as showing every
            // row.
            int cmbSel = this.cmbbDistribution.SelectedIndex;
            if (cmbSel < 0) cmbSel = 0;
            var strUserModes = new List<string>();
            if (this.fm.DevType == DeviceType.Mouse)
            {
                strUserModes.Add(LangLibrary.Language.GetText(LangKey.MouseModeDefault));
                strUserModes.Add(LangLibrary.Language.GetText(LangKey.MouseModeCustom));
            }
            else
            {
                strUserModes.Add(LangLibrary.Language.GetText(LangKey.KbdModeDefault));
                strUserModes.Add(LangLibrary.Language.GetText(LangKey.KbdModeCustom));
            }

            // The new source leaves no selection, so the saved index is put back on the next line.
            // That assignment raises SelectionChanged, which resets the row heights.
            this.cmbbDistribution.ItemsSource = strUserModes;
            this.cmbbDistribution.SelectedIndex = cmbSel;

            // Captured before the list is replaced, and restored once the new list is bound.
            int btnFunSel = this.lvBtnFunction.SelectedIndex;
            var btnFuncData = new List<MenuItemData>();         // 左侧按键栏 功能描述
            btnFuncData.Add(new MenuItemData((int)FunctionItem.Default, LangLibrary.Language.GetText(LangKey.BtnFuncTextDefault), true));
            btnFuncData.Add(new MenuItemData((int)FunctionItem.Keyboard, LangLibrary.Language.GetText(LangKey.BtnFuncTextKeyboard), true));
            btnFuncData.Add(new MenuItemData((int)FunctionItem.MouseButton, LangLibrary.Language.GetText(LangKey.BtnFuncTextMouseButton), true));
            // The DPI and LED entries are disabled when fm reports no support for them. They stay
            // in the list so that every later entry keeps its index.
            btnFuncData.Add(new MenuItemData((int)FunctionItem.DpiControl, LangLibrary.Language.GetText(LangKey.BtnFuncTextDpiControl), this.fm != null && this.fm.IsSupportDpi));
            btnFuncData.Add(new MenuItemData((int)FunctionItem.Macro, LangLibrary.Language.GetText(LangKey.BtnFuncTextMacro), true));
            btnFuncData.Add(new MenuItemData((int)FunctionItem.LedEffect, LangLibrary.Language.GetText(LangKey.BtnFuncTextLedEffect), this.fm != null && this.fm.IsSupportLed));
            btnFuncData.Add(new MenuItemData((int)FunctionItem.Config, LangLibrary.Language.GetText(LangKey.BtnFuncTextConfig), true));
            btnFuncData.Add(new MenuItemData((int)FunctionItem.MultiMedia, LangLibrary.Language.GetText(LangKey.BtnFuncTextMultiMedia), true));
            btnFuncData.Add(new MenuItemData((int)FunctionItem.Shortcut, LangLibrary.Language.GetText(LangKey.BtnFuncTextShortcut), true));
            btnFuncData.Add(new MenuItemData((int)FunctionItem.Disable, LangLibrary.Language.GetText(LangKey.BtnFuncTextDisable), true));
            btnFuncData.Add(new MenuItemData((int)FunctionItem.Fn, LangLibrary.Language.GetText(LangKey.BtnFuncTextFn), true));
            btnFuncData.Add(new MenuItemData((int)FunctionItem.RunProgram, LangLibrary.Language.GetText(LangKey.BtnFuncTextRunProgram), true));
            btnFuncData.Add(new MenuItemData((int)FunctionItem.TextFunction, LangLibrary.Language.GetText(LangKey.BtnFuncTextTextFunction), true));
            btnFuncData.Add(new MenuItemData((int)FunctionItem.Digitizer, LangLibrary.Language.GetText(LangKey.BtnFuncTextDigitizer), true));
            // Assigning through the property raises the change notification; the icons below are
            // then set on the new items.
            this.listBtnFuncData = btnFuncData;
            // Makes the same icon choice as ThemeChanged, done again because these items are new
            // objects. Dark and light use different normal images but share the hover images.
            if (Global.theme.Mode == ThemeColorIndex.Dark)
            {
                foreach (var item in this.listBtnFuncData)
                {
                    if (item.ID == (int)FunctionItem.Default) item.SetImage("/Images/ButtonFunction/Default_Normal.png", "/Images/ButtonFunction/Default_Hover.png");
                    else if (item.ID == (int)FunctionItem.Keyboard) item.SetImage("/Images/ButtonFunction/KbFunction_Normal.png", "/Images/ButtonFunction/KbFunction_Hover.png");
                    else if (item.ID == (int)FunctionItem.MouseButton) item.SetImage("/Images/ButtonFunction/MouseFunction_Normal.png", "/Images/ButtonFunction/MouseFunction_Hover.png");
                    else if (item.ID == (int)FunctionItem.DpiControl) item.SetImage("/Images/ButtonFunction/DPI_Normal.png", "/Images/ButtonFunction/DPI_Hover.png");
                    else if (item.ID == (int)FunctionItem.Macro) item.SetImage("/Images/ButtonFunction/Macro_Normal.png", "/Images/ButtonFunction/Macro_Hover.png");
                    else if (item.ID == (int)FunctionItem.LedEffect) item.SetImage("/Images/ButtonFunction/ChangeLed_Normal.png", "/Images/ButtonFunction/ChangeLed_Hover.png");
                    else if (item.ID == (int)FunctionItem.Config) item.SetImage("/Images/ButtonFunction/ChangeConfig_Normal.png", "/Images/ButtonFunction/ChangeConfig_Hover.png");
                    else if (item.ID == (int)FunctionItem.MultiMedia) item.SetImage("/Images/ButtonFunction/MultiMedia_Normal.png", "/Images/ButtonFunction/MultiMedia_Hover.png");
                    else if (item.ID == (int)FunctionItem.Shortcut) item.SetImage("/Images/ButtonFunction/WindowsKey_Normal.png", "/Images/ButtonFunction/WindowsKey_Hover.png");
                    else if (item.ID == (int)FunctionItem.Disable) item.SetImage("/Images/ButtonFunction/Disable_Normal.png", "/Images/ButtonFunction/Disable_Hover.png");
                    else if (item.ID == (int)FunctionItem.Fn) item.SetImage("/Images/ButtonFunction/Fn_Normal.png", "/Images/ButtonFunction/Fn_Hover.png");
                    else if (item.ID == (int)FunctionItem.RunProgram) item.SetImage("/Images/ButtonFunction/RunProgram_Normal.png", "/Images/ButtonFunction/RunProgram_Hover.png");
                    else if (item.ID == (int)FunctionItem.TextFunction) item.SetImage("/Images/ButtonFunction/TextFunction_Normal.png", "/Images/ButtonFunction/TextFunction_Hover.png");
                    else if (item.ID == (int)FunctionItem.Digitizer) item.SetImage("/Images/ButtonFunction/Digitizer_Normal.png", "/Images/ButtonFunction/Digitizer_Hover.png");
                }
            }
            else
            {
                foreach (var item in this.listBtnFuncData)
                {
                    if (item.ID == (int)FunctionItem.Default) item.SetImage("/Images/ButtonFunction/Default_Light_Normal.png", "/Images/ButtonFunction/Default_Hover.png");
                    else if (item.ID == (int)FunctionItem.Keyboard) item.SetImage("/Images/ButtonFunction/KbFunction_Light_Normal.png", "/Images/ButtonFunction/KbFunction_Hover.png");
                    else if (item.ID == (int)FunctionItem.MouseButton) item.SetImage("/Images/ButtonFunction/MouseFunction_Light_Normal.png", "/Images/ButtonFunction/MouseFunction_Hover.png");
                    else if (item.ID == (int)FunctionItem.DpiControl) item.SetImage("/Images/ButtonFunction/DPI_Light_Normal.png", "/Images/ButtonFunction/DPI_Hover.png");
                    else if (item.ID == (int)FunctionItem.Macro) item.SetImage("/Images/ButtonFunction/Macro_Light_Normal.png", "/Images/ButtonFunction/Macro_Hover.png");
                    else if (item.ID == (int)FunctionItem.LedEffect) item.SetImage("/Images/ButtonFunction/ChangeLed_Light_Normal.png", "/Images/ButtonFunction/ChangeLed_Hover.png");
                    else if (item.ID == (int)FunctionItem.Config) item.SetImage("/Images/ButtonFunction/ChangeConfig_Light_Normal.png", "/Images/ButtonFunction/ChangeConfig_Hover.png");
                    else if (item.ID == (int)FunctionItem.MultiMedia) item.SetImage("/Images/ButtonFunction/MultiMedia_Light_Normal.png", "/Images/ButtonFunction/MultiMedia_Hover.png");
                    else if (item.ID == (int)FunctionItem.Shortcut) item.SetImage("/Images/ButtonFunction/WindowsKey_Light_Normal.png", "/Images/ButtonFunction/WindowsKey_Hover.png");
                    else if (item.ID == (int)FunctionItem.Disable) item.SetImage("/Images/ButtonFunction/Disable_Light_Normal.png", "/Images/ButtonFunction/Disable_Hover.png");
                    else if (item.ID == (int)FunctionItem.Fn) item.SetImage("/Images/ButtonFunction/Fn_Light_Normal.png", "/Images/ButtonFunction/Fn_Hover.png");
                    else if (item.ID == (int)FunctionItem.RunProgram) item.SetImage("/Images/ButtonFunction/RunProgram_Light_Normal.png", "/Images/ButtonFunction/RunProgram_Hover.png");
                    else if (item.ID == (int)FunctionItem.TextFunction) item.SetImage("/Images/ButtonFunction/TextFunction_Light_Normal.png", "/Images/ButtonFunction/TextFunction_Hover.png");
                    else if (item.ID == (int)FunctionItem.Digitizer) item.SetImage("/Images/ButtonFunction/Digitizer_Light_Normal.png", "/Images/ButtonFunction/Digitizer_Hover.png");
                }
            }
            // Binds the fresh list and restores the old index. Restoring fires
            // LvBtnFunction_SelectionChanged, which acts only while the pointer is over the list.
            this.lvBtnFunction.ItemsSource = this.listBtnFuncData;
            this.lvBtnFunction.SelectedIndex = btnFunSel;

            // 刷新功能描述
            int distSel = this.lvDistribution.SelectedIndex;
            devInput.GetFunctionParam();
            this.lvDistribution.SelectedIndex = distSel;
            this.pageProduct.InitButtonInfo(this.fm);
            var listTrigger = new List<string>();
            listTrigger.Add(LangLibrary.Language.GetText(LangKey.BtnFuncTextDefault));
            listTrigger.Add(LangLibrary.Language.GetText(LangKey.BtnFuncTriggerPress));
            listTrigger.Add(LangLibrary.Language.GetText(LangKey.BtnFuncTriggerPressUp));
            listTrigger.Add(LangLibrary.Language.GetText(LangKey.BtnFuncTriggerPressAndHold));
            listTrigger.Add(LangLibrary.Language.GetText(LangKey.BtnFuncTriggerRepeat));
            listTrigger.Add(LangLibrary.Language.GetText(LangKey.BtnFuncTriggerClick));
        }

        /// <summary>
        /// Recolors the side panels, lists, combo box, config area and profile area for dark or
        /// light. It also swaps the normal icon of each function item in place. Until
        /// LanguageChanged has bound a list, ItemsSource is null and only the colors change.
        /// </summary>
        protected override void ThemeChanged()
        {
            if (Global.theme.Mode == ThemeColorIndex.Dark)
            {
                // Dark theme: the label takes the theme color, the panels get semi-transparent
                // dark fills, and the list text is white.
                this.lbKeyConfig.Foreground = new SolidColorBrush(Global.COLOR_THEME);
                this.bdConfigArea.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0x50, 0x00, 0x00, 0x00));
                Brush brush;
                // The three side panels share one brush instance.
                this.gdDistrubution.Background = this.gdFunction.Background = this.gdDetail.Background = brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0x80, 0x1A, 0x1A, 0x1A));
                this.gdProfile.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xff, 0x21, 0x21, 0x21));
                this.lvDistribution.Foreground = this.lvBtnFunction.Foreground = brush = new SolidColorBrush(Global.COLOR_WHITE);
                this.cmbbDistribution.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xff, 0x31, 0x31, 0x31));
                this.cmbbDistribution.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                this.btnTip.Tag = "#313131";
                // Icons are changed on the existing items rather than by rebuilding the list, so
                // the selection in lvBtnFunction survives a theme change.
                var listBtnFunc = this.lvBtnFunction.ItemsSource as List<MenuItemData>;
                if (listBtnFunc != null)
                {
                    foreach (var item in listBtnFunc)
                    {
                        if (item.ID == (int)FunctionItem.Default) item.SetImage("/Images/ButtonFunction/Default_Normal.png", "/Images/ButtonFunction/Default_Hover.png");
                        else if (item.ID == (int)FunctionItem.Keyboard) item.SetImage("/Images/ButtonFunction/KbFunction_Normal.png", "/Images/ButtonFunction/KbFunction_Hover.png");
                        else if (item.ID == (int)FunctionItem.MouseButton) item.SetImage("/Images/ButtonFunction/MouseFunction_Normal.png", "/Images/ButtonFunction/MouseFunction_Hover.png");
                        else if (item.ID == (int)FunctionItem.DpiControl) item.SetImage("/Images/ButtonFunction/DPI_Normal.png", "/Images/ButtonFunction/DPI_Hover.png");
                        else if (item.ID == (int)FunctionItem.Macro) item.SetImage("/Images/ButtonFunction/Macro_Normal.png", "/Images/ButtonFunction/Macro_Hover.png");
                        else if (item.ID == (int)FunctionItem.LedEffect) item.SetImage("/Images/ButtonFunction/ChangeLed_Normal.png", "/Images/ButtonFunction/ChangeLed_Hover.png");
                        else if (item.ID == (int)FunctionItem.Config) item.SetImage("/Images/ButtonFunction/ChangeConfig_Normal.png", "/Images/ButtonFunction/ChangeConfig_Hover.png");
                        else if (item.ID == (int)FunctionItem.MultiMedia) item.SetImage("/Images/ButtonFunction/MultiMedia_Normal.png", "/Images/ButtonFunction/MultiMedia_Hover.png");
                        else if (item.ID == (int)FunctionItem.Shortcut) item.SetImage("/Images/ButtonFunction/WindowsKey_Normal.png", "/Images/ButtonFunction/WindowsKey_Hover.png");
                        else if (item.ID == (int)FunctionItem.Disable) item.SetImage("/Images/ButtonFunction/Disable_Normal.png", "/Images/ButtonFunction/Disable_Hover.png");
                        else if (item.ID == (int)FunctionItem.Fn) item.SetImage("/Images/ButtonFunction/Fn_Normal.png", "/Images/ButtonFunction/Fn_Hover.png");
                        else if (item.ID == (int)FunctionItem.RunProgram) item.SetImage("/Images/ButtonFunction/RunProgram_Normal.png", "/Images/ButtonFunction/RunProgram_Hover.png");
                        else if (item.ID == (int)FunctionItem.TextFunction) item.SetImage("/Images/ButtonFunction/TextFunction_Normal.png", "/Images/ButtonFunction/TextFunction_Hover.png");
                        else if (item.ID == (int)FunctionItem.Digitizer) item.SetImage("/Images/ButtonFunction/Digitizer_Normal.png", "/Images/ButtonFunction/Digitizer_Hover.png");
                    }
                }
            }
            else
            {
                // Light theme: one light gray for the config area and all the panels, black list
                // text and a white combo box.
                this.lbKeyConfig.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.bdConfigArea.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0xE0, 0xE0, 0xE0));
                Brush brush;
                this.gdDistrubution.Background = this.gdFunction.Background = this.gdDetail.Background = brush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0xE0, 0xE0, 0xE0));
                this.gdProfile.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0xE0, 0xE0, 0xE0));
                this.lvDistribution.Foreground = this.lvBtnFunction.Foreground = brush = new SolidColorBrush(Global.COLOR_BLACK);
                this.cmbbDistribution.Background = new SolidColorBrush(Global.COLOR_WHITE);
                this.cmbbDistribution.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xff, 0x31, 0x31, 0x31));
                this.btnTip.Tag = "#F0F0F0";
                var listBtnFunc = this.lvBtnFunction.ItemsSource as List<MenuItemData>;
                if (listBtnFunc != null)
                {
                    foreach (var item in listBtnFunc)
                    {
                        if (item.ID == (int)FunctionItem.Default) item.SetImage("/Images/ButtonFunction/Default_Light_Normal.png", "/Images/ButtonFunction/Default_Hover.png");
                        else if (item.ID == (int)FunctionItem.Keyboard) item.SetImage("/Images/ButtonFunction/KbFunction_Light_Normal.png", "/Images/ButtonFunction/KbFunction_Hover.png");
                        else if (item.ID == (int)FunctionItem.MouseButton) item.SetImage("/Images/ButtonFunction/MouseFunction_Light_Normal.png", "/Images/ButtonFunction/MouseFunction_Hover.png");
                        else if (item.ID == (int)FunctionItem.DpiControl) item.SetImage("/Images/ButtonFunction/DPI_Light_Normal.png", "/Images/ButtonFunction/DPI_Hover.png");
                        else if (item.ID == (int)FunctionItem.Macro) item.SetImage("/Images/ButtonFunction/Macro_Light_Normal.png", "/Images/ButtonFunction/Macro_Hover.png");
                        else if (item.ID == (int)FunctionItem.LedEffect) item.SetImage("/Images/ButtonFunction/ChangeLed_Light_Normal.png", "/Images/ButtonFunction/ChangeLed_Hover.png");
                        else if (item.ID == (int)FunctionItem.Config) item.SetImage("/Images/ButtonFunction/ChangeConfig_Light_Normal.png", "/Images/ButtonFunction/ChangeConfig_Hover.png");
                        else if (item.ID == (int)FunctionItem.MultiMedia) item.SetImage("/Images/ButtonFunction/MultiMedia_Light_Normal.png", "/Images/ButtonFunction/MultiMedia_Hover.png");
                        else if (item.ID == (int)FunctionItem.Shortcut) item.SetImage("/Images/ButtonFunction/WindowsKey_Light_Normal.png", "/Images/ButtonFunction/WindowsKey_Hover.png");
                        else if (item.ID == (int)FunctionItem.Disable) item.SetImage("/Images/ButtonFunction/Disable_Light_Normal.png", "/Images/ButtonFunction/Disable_Hover.png");
                        else if (item.ID == (int)FunctionItem.Fn) item.SetImage("/Images/ButtonFunction/Fn_Light_Normal.png", "/Images/ButtonFunction/Fn_Hover.png");
                        else if (item.ID == (int)FunctionItem.RunProgram) item.SetImage("/Images/ButtonFunction/RunProgram_Light_Normal.png", "/Images/ButtonFunction/RunProgram_Hover.png");
                        else if (item.ID == (int)FunctionItem.TextFunction) item.SetImage("/Images/ButtonFunction/TextFunction_Light_Normal.png", "/Images/ButtonFunction/TextFunction_Hover.png");
                        else if (item.ID == (int)FunctionItem.Digitizer) item.SetImage("/Images/ButtonFunction/Digitizer_Light_Normal.png", "/Images/ButtonFunction/Digitizer_Hover.png");
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Builds everything once per page instance: the button images, the product picture, the
        /// menus, the button data, the profile page and the starting mode. pageProduct is created
        /// before MenuKeyboard, which takes it as an argument. GetFunctionParam runs before
        /// ObscKeyButtons is bound, so the list opens with loaded data.
        /// </summary>
        private void InitPage()
        {
            var devInput = this.fm as IInputDevice;

            //按键收起按键
            btnContract.SetResourceReference(ImageButton.NormalImageProperty, "Theme.Common.Contract.Normal");
            btnContract.SetResourceReference(ImageButton.HoverImageProperty, "Theme.Common.Contract.Hover");
            btnContract.SetResourceReference(ImageButton.PressedImageProperty, "Theme.Common.Contract.Normal");
            btnExtand.SetResourceReference(ImageButton.NormalImageProperty, "Theme.Common.Extand.Normal");
            btnExtand.SetResourceReference(ImageButton.HoverImageProperty, "Theme.Common.Extand.Hover");
            btnExtand.SetResourceReference(ImageButton.PressedImageProperty, "Theme.Common.Extand.Normal");
            // The expand button stays hidden until btnContract_Click folds the left column at the
            // end of InitPage.
            btnExtand.Visibility = Visibility.Hidden;
            this.btnTip.Visibility = Visibility.Hidden;
            // Starts on the normal layer: Normal is highlighted and disabled, and Fn can be
            // clicked.
            this.SetFrontSideButtonState(true);

            // 设置设备外观设置页面
            this.radioDefault.DataContext = this._fuctionMode;
            this.radioCustom.DataContext = this._fuctionMode;

            // Only Mouse and Keyboard get a product picture, and each sets the scroll viewer's
            // height (500 for a mouse, 400 for a keyboard).
            if (this.fm.DevType == DeviceType.Mouse)
            {
                this.pageProduct = new PageMouse(this._mainWindow, this.fm);
                this.scvProduct.Height = 500;
            }
            else if (this.fm.DevType == DeviceType.Keyboard)
            {
                this.pageProduct = new PageKeyboard(this.fm);
                this.scvProduct.Height = 400;
            }

            // 设置按键功能页面
            this._kbdMenu = new MenuKeyboard(this._mainWindow, this.fm, this.pageProduct);
            this._btnMenu = new MenuButtonV1(this._mainWindow, this.fm);
            this._dpiMenu = new MenuDpiQf(this._mainWindow, this.fm);
            this._macroMenu = new MenuMacroQf(this._mainWindow, this.fm);
            this._profileMenu = new MenuProfile(this._mainWindow, this.fm);
            this._programMenu = new MenuProgram(this._mainWindow, this.fm);
            this._multiMediaMenu = new MenuMultiMedia(this._mainWindow, this.fm);
            this._shortcutMenu = new MenuShortcut(this._mainWindow, this.fm);
            this._textMenu = new MenuText(this._mainWindow, this.fm);
            this._digitizerMenu = new MenuDigitizer(this._mainWindow, this.fm);
            // MenuAdvance takes no arguments. SetDetailMenu can reach it through
            // FunctionItem.Advance, although the function list built in LanguageChanged has no
            // entry for it.
            this._advanceMenu = new MenuAdvance();

            // 初始化鼠标按键配置
            this.gdSub.ColumnDefinitions[0].Width = new GridLength(0.0);
            devInput.GetFunctionParam();
            this.lvDistribution.ItemsSource = this.fm.ObscKeyButtons;

            // 重置页面状态
            this.pageProduct.FnModeChanged(PageProduct.PAGE_MODE.Normal);
            this.frameProduct.Navigate(this.pageProduct);
            this._isMouseClickEnable = true;

            // 初始化配置文件
            this._profileConfigPage = new PageProfileConfig(this._mainWindow, this.fm);
            this.framProfile.Navigate(this._profileConfigPage);

            // checkFunction on the loaded buttons picks the starting radio: Custom if it returns
            // true, Default otherwise.
            this._fuctionMode.Mode = this.pageProduct.checkFunction() ? UserModeIndex.Custom : UserModeIndex.Default;

            //默认进入功能界面
            this.btnContract_Click(null, null);
        }

        #region Scv
        /// <summary>
        /// Turns wheel notches into horizontal scrolling of the product picture. Up (Delta &gt; 0)
        /// moves left and down moves right, by two line steps per event. Marking the event handled
        /// stops the wheel from reaching parent controls.
        /// </summary>
        private void ScvProduct_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scv = sender as ScrollViewer;
            if (e.Delta > 0)
            {
                scv.LineLeft();  //LineLeft的效果位置上下滑动
                scv.LineLeft();
            }
            else
            {
                scv.LineRight();
                scv.LineRight();
            }
            e.Handled = true;
        }
        #endregion

        #region Profile
        /// <summary>
        /// Runs after a profile switch. It reloads the buttons, recomputes default/custom with
        /// checkFunction, applies that mode to the newly selected profile, then returns to the
        /// normal layer. Dispatcher.Invoke runs the block on the UI thread and waits for it to
        /// finish.
        /// </summary>
        private void ProfileSelectedChanged(byte profileID, int selectedId, int oldId)
        {
            this.Dispatcher.Invoke(() =>
            {
                var devInput = this.fm as IInputDevice;
                devInput.GetFunctionParam();
                this.pageProduct.InitButtonInfo(this.fm);
                this._fuctionMode.Mode = this.pageProduct.checkFunction() ? UserModeIndex.Custom : UserModeIndex.Default;
                this.RaidoModeChanged(this._fuctionMode.Mode, selectedId);
                this.btnNormalMode_Click(null, null);
            });
        }
        #endregion

        #region 配置模式切换
        // 配置模式修改
        private void RaidoModeChanged(UserModeIndex mode)
        {
            // Handler of _fuctionMode.RadioModeChanged, working on fm.CurrentProfile. The compare
            // ignores response time, so a profile that differs only there counts as equal to the
            // default.
            var devInput = this.fm as IInputDevice;
            ProfileBase profile = this.fm.CurrentProfile;
            // Default chosen: the defaults are written, the data reloaded and the view moved to
            // the normal layer only when the profile differs from ProfileDefalut. A profile that
            // is already the default is left untouched.
            if (mode == UserModeIndex.Default)
            {
                if (!profile.CompareKeyButtonParamWithoutResponseTime(this.fm.ProfileDefalut))
                {
                    this.fm.SetFunctionDefault();
                    devInput.GetFunctionParam();
                    this.pageProduct.InitButtonInfo(this.fm);
                    this.btnNormalMode_Click(null, null);
                }
            }
            else
            {   // 避免从默认状态切换到自定义状态配置数据状态错误，默认状态不显示时载入备份
                int cnt = 0;
                // Custom chosen: only a profile still equal to ProfileDefalut gets
                // SetFunctionBackup. A profile that already differs keeps its buttons as they are.
                bool sameAsDefault = profile.CompareKeyButtonParamWithoutResponseTime(this.fm.ProfileDefalut);
                if (cnt == 0 && sameAsDefault)
                {
                    this.fm.SetFunctionBackup();
                    devInput.GetFunctionParam();
                    this.pageProduct.InitButtonInfo(this.fm);
                    this.btnNormalMode_Click(null, null);
                }
            }
        }

        // 配置模式修改
        private void RaidoModeChanged(UserModeIndex mode, int selectedId)
        {
            // Follows the same rules as the one-argument form, with two differences. It tests
            // fm.ObscProfiles[selectedId], the profile just chosen, so selectedId must be a valid
            // index there. Instead of switching layers, it rebinds lvDistribution to the list of
            // the current layer.
            var devInput = this.fm as IInputDevice;
            ProfileBase profile = this.fm.ObscProfiles[selectedId];
            if (mode == UserModeIndex.Default)
            {
                if (!profile.CompareKeyButtonParamWithoutResponseTime(this.fm.ProfileDefalut))
                {
                    this.fm.SetFunctionDefault();
                    devInput.GetFunctionParam();
                    // Setting ItemsSource to null first forces the rows to be rebuilt. Assigning
                    // the same collection instance again would count as no change, and the rows
                    // would stay as they were.
                    this.lvDistribution.ItemsSource = null;
                    this.lvDistribution.ItemsSource = this.fm.sel_fn_layer == 0 ? this.fm.ObscKeyButtons : this.fm.ObscFnKeyButtons;
                    this.pageProduct.InitButtonInfo(this.fm);
                }
            }
            else
            {   // 避免从默认状态切换到自定义状态配置数据状态错误，默认状态不显示时载入备份
                int cnt = 0;
                bool sameAsDefault = profile.CompareKeyButtonParamWithoutResponseTime(this.fm.ProfileDefalut);
                if (cnt == 0 && sameAsDefault)
                {
                    this.fm.SetFunctionBackup();
                    devInput.GetFunctionParam();
                    this.lvDistribution.ItemsSource = null;
                    this.lvDistribution.ItemsSource = this.fm.sel_fn_layer == 0 ? this.fm.ObscKeyButtons : this.fm.ObscFnKeyButtons;
                    this.pageProduct.InitButtonInfo(this.fm);
                }
            }
        }
        #endregion

        #region 设备外观页面交互
        // 设备外观页面交互
        private void KeyButton_Click(object sender, RoutedEventArgs e)
        {
            // The check box's Tag carries the key id. It is matched against ObscKeyButtons by
            // linear search, and the first match is selected, which runs
            // LvDistribution_SelectionChanged. With no match the selection stays as it was.
            int keyId = Convert.ToInt32((sender as CheckBox).Tag);
            int index = 0;
            foreach (var item in this.fm.ObscKeyButtons)
            {
                if (item.KeyId == keyId)
                {
                    this.lvDistribution.SelectedIndex = index;
                    this.lvDistribution.ScrollIntoView(this.lvDistribution.SelectedItem);  // 显示条目
                    break;
                }
                index++;
            }
        }
        #endregion

        #region 设置 Distribution 状态
        // 设置按键/DPI/XY 按键分布状态
        private void CmbbDistribution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Row height 0 hides a row. In mode 0 (default) every row shows; otherwise only
            // IsCustom rows show. Example: with selection 1, a non-custom button gets 0 and
            // disappears, while a custom one keeps 35. A selection of -1, as while the source is
            // being replaced, changes nothing.
            int cmbSel = (sender as ComboBox).SelectedIndex;
            if (cmbSel >= 0)
            {
                foreach (var item in this.fm.sel_fn_layer == 0 ? this.fm.ObscKeyButtons : this.fm.ObscFnKeyButtons)
                {
                    item.ItemHight = item.IsCustom || cmbSel == 0 ? 35 : 0;
                }
            }
        }

        /// <summary>
        /// Runs for ControlEventSetter's preview click. While gdFrame is in grid column 0, it sizes
        /// the function/detail column for the selected function. 174 shows only the function list,
        /// whose column in gdSub is 174 wide. 350 leaves 350 − 174 = 176 for frameDetailMenu.
        /// </summary>
        public void LvDefault_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Grid.GetColumn(this.gdFrame) == 0)
            {
                int btnSel = this.lvBtnFunction.SelectedIndex; // 按键功能下拉框选项
                if (-1 != btnSel)
                {
                    switch (btnSel)
                    {
                        // Default, LED, Disable and Fn have no detail menu, so they need no room
                        // for the detail frame.
                        case 0:
                        case 5:
                        case 9:
                        case 10:
                            AnimationEffect.GridColumnWidthScale(this.gdSub.ColumnDefinitions[0], 174, 200, this.GridColumnWidthScale_Completed);
                            break;
                        default:
                            AnimationEffect.GridColumnWidthScale(this.gdSub.ColumnDefinitions[0], 350, 200, this.GridColumnWidthScale_Completed);
                            break;
                    }
                }
            }
        }
        #endregion

        #region ListView 子菜单交互
        // 设备外观页面按键选项响应
        private void LvDistribution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var lvDisti = sender as ListView; // 左上侧按键分布选项
            int distSel = lvDisti.SelectedIndex; // 按键分布选项
            // Nothing is selected: passing -1 clears the highlight on the product picture, and the
            // function/detail column folds.
            if (-1 == distSel)
            {
                this.pageProduct.SetKeyButtonState(distSel);
                AnimationEffect.GridColumnWidthScale(this.gdSub.ColumnDefinitions[0], 0, 200, this.GridColumnWidthScale_Completed);
                return;
            }
            // On the normal layer, key ids 10 to 13 get the Fn entry (index 10) disabled, and
            // every other key enables it. On the Fn layer, btnFnMode_Click has already disabled
            // that entry.
            int keyId = this.fm.ObscKeyButtons[distSel].KeyId;
            if (this.fm.sel_fn_layer == 0)//常规模式，XY为禁用功能
            {
                if (keyId >= 10 && keyId <= 13)
                {
                    this.listBtnFuncData[10].IsEnabled = false;
                }
                else
                {
                    this.listBtnFuncData[10].IsEnabled = true;
                }
            }
            this.fm.CurrentButton = this.fm.sel_fn_layer == 0 ? this.fm.ObscKeyButtons[distSel] : this.fm.ObscFnKeyButtons[distSel]; // 当前按键指针
            // The button's IconID is used directly as the function list index. This change made in
            // code normally fails LvBtnFunction_SelectionChanged's IsMouseOver test, so
            // SetBtnFunctionItem is called next to open the matching menu.
            this.lvBtnFunction.SelectedIndex = this.fm.CurrentButton.IconID;
            this.SetBtnFunctionItem(distSel, this.fm.CurrentButton.IconID);
            // Highlights the chosen key on the product picture.
            this.pageProduct.SetKeyButtonState(keyId);
        }

        // 鼠标按键页面按键功能变化响应
        private unsafe void KeyButtonFunctionChanged(KeyButtonParamBase paramNew, KeyButtonParamBase paramOld)
        {
            // Central update after a button's function changes. The menus raise it through
            // MenuBase, and the Set... methods call it directly, with the state before the change
            // in paramOld. It copies paramNew into fm.CurrentButton, so CurrentButton must be the
            // button that was edited.
            var devInput = this.fm as IInputDevice;
            int cmbSel = this.cmbbDistribution.SelectedIndex;               // 按键配置模式
            // For IsWelverenDevice, IsCustom is recomputed by comparing against the key's default
            // from GetKeyDefaultFunction(KeyId, 0). A button set back to its default therefore
            // counts as not custom.
            if (this.fm.IsWelverenDevice)
            {
                KeyButtonUnit defaultPar = ((IInputDevice)this.fm).GetKeyDefaultFunction(paramNew.KeyId, 0);
                paramNew.IsCustom = !paramNew.Compare(defaultPar);
            }
            this.fm.CurrentButton.Copy(paramNew);
            // The row shows (36) when it is custom or when the mode combo is on Default, and gets
            // 0 otherwise, in line with CmbbDistribution_SelectionChanged.
            this.fm.CurrentButton.ItemHight = this.fm.CurrentButton.IsCustom || cmbSel == (int)UserModeIndex.Default ? 36 : 0;

            // 设置功能配置模式
            if (this.fm.CurrentButton.IsCustom)
            {
                // Any custom button puts the page into Custom mode.
                this._fuctionMode.Mode = UserModeIndex.Custom;
            }
            else if (this._fuctionMode.Mode == UserModeIndex.Default)
            {
                bool allDefault = true;
                var kbt = this.fm.ObscKeyButtons;
                var fnKbt = this.fm.ObscFnKeyButtons;
                foreach (var button in kbt)
                {
                    if (button.IsCustom)
                    {
                        allDefault = false;
                        break;
                    }
                }
                foreach (var button in fnKbt)
                {
                    if (!allDefault) break;
                    if (button.IsCustom)
                    {
                        allDefault = false;
                        break;
                    }
                }
                this._fuctionMode.Mode = allDefault ? UserModeIndex.Default : UserModeIndex.Custom;
            }

            // Selects the key on the product picture and shows its new function there.
            this.pageProduct.SetKeyButtonState(paramNew.KeyId);
            this.pageProduct.FunctionChanged(this.fm.CurrentButton);

            // 按键功能变化导致设备按键按下抬起时仍处于同一功能
            if (devInput.IsPressed[paramNew.ID])
            {
                // A virtual function is sent only when two things hold: the physical button is
                // held (IsPressed[ID]), and its old function is one of the mouse functions listed.
                // It is built from paramOld, passing paramOld.Data[0] on mice and 0 on keyboards,
                // plus KeyFnState and Global.SelectedDeviceId. Any other old function sends
                // nothing.
                int selectedPro = Global.SelectedDeviceId;
                if (paramOld.FunctionId == (int)KeyFunctionIndex.MouseSingleClick
                    || paramOld.FunctionId == (int)KeyFunctionIndex.MouseHold
                    || paramOld.FunctionId == (int)KeyFunctionIndex.MouseAutoClick
                    || paramOld.FunctionId == (int)KeyFunctionIndex.MouseDoubleClick
                    || paramOld.FunctionId == (int)KeyFunctionIndex.MouseAdvanceDoubleClick
                    || paramOld.FunctionId == (int)KeyFunctionIndex.MouseKeyboardRepeat
                    || paramOld.FunctionId == (int)KeyFunctionIndex.MouseUp
                    || paramOld.FunctionId == (int)KeyFunctionIndex.MouseDown
                    || paramOld.FunctionId == (int)KeyFunctionIndex.MouseLeft
                    || paramOld.FunctionId == (int)KeyFunctionIndex.MouseRight
                    || paramOld.FunctionId == (int)KeyFunctionIndex.MouseScrollDown
                    || paramOld.FunctionId == (int)KeyFunctionIndex.MouseScrollUp)
                {
                    if (this.fm is IMouse)
                    {
                        // The address of the local par is cast to int and passed together with
                        // DataSource.callbackFunc.
                        VirtualFunctionParam par = MainWindow.GetVirtualFunctionParam(paramOld, this.fm.Vid, this.fm.Pid, paramOld.Data[0],
                            devInput.KeyFnState[paramOld.ID], selectedPro);
                        DataSource.SetMouseVirturalFunction((int)&par, DataSource.callbackFunc);
                    }
                    else if (this.fm is IKeyboard)
                    {
                        VirtualFunctionParam par = MainWindow.GetVirtualFunctionParam(paramOld, this.fm.Vid, this.fm.Pid, 0,
                            devInput.KeyFnState[paramOld.ID], selectedPro);
                        DataSource.SetKeyboardVirturalFunction((int)&par, DataSource.callbackFunc);
                    }

                }
            }
        }

        // 按键菜单选项响应
        private void LvBtnFunction_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Acts only while the pointer is over the list. Selections made in code, such as
            // LvDistribution_SelectionChanged setting IconID, therefore do not open the menu a
            // second time.
            var lvFunc = sender as ListView;
            if (lvFunc != null && lvFunc.IsMouseOver)
            {
                int btnFuncSel = lvFunc.SelectedIndex; // 按键功能下拉框选项
                this.SetBtnFunctionItem(this.lvDistribution.SelectedIndex, btnFuncSel);
            }
        }

        /// <summary>
        /// Sizes the side area for a chosen function. -1 shows just the function list (174).
        /// Default, LED, Disable and Fn also only show the list and are not applied here, because
        /// LvMouseLeftButtonDownEvent applies them on release. Any other index goes to
        /// SetDetailMenu. With no button selected, nothing changes.
        /// </summary>
        private void SetBtnFunctionItem(int distriSel, int functionSel)
        {
            // 按键功能未选中
            if (-1 == functionSel)
            {
                AnimationEffect.GridColumnWidthScale(this.gdSub.ColumnDefinitions[0], 174, 200, this.GridColumnWidthScale_Completed);
                return;
            }

            // 按键分布列表已选中
            if (-1 != distriSel)
            {
                int keyId = this.fm.ObscKeyButtons[this.lvDistribution.SelectedIndex].KeyId;
                switch (functionSel)
                {
                    case 0:     // Default
                    case 5:     // Switch
                    case 9:     // Disable
                    case 10:    // Fn
                        AnimationEffect.GridColumnWidthScale(this.gdSub.ColumnDefinitions[0], 174, 200, this.GridColumnWidthScale_Completed);
                        break;
                    default:
                        this.SetDetailMenu(functionSel, keyId);
                        break;
                }
            }
        }

        #region 按键设置菜单选项
        // id 对应选项位置
        private void SetDetailMenu(int id, int keyId)
        {
            // id is a function list index cast straight to FunctionItem, so the list order built
            // in LanguageChanged must match FunctionItem's values. Menu functions show their menu
            // in frameDetailMenu at width 350. Direct functions are applied at once, and a blank
            // MenuBase replaces any earlier menu at width 174.
            MenuBase menu = null;
            switch ((FunctionItem)id)
            {
                case FunctionItem.Default:
                    this.SetKeyButtonDefault(); break;
                case FunctionItem.Keyboard:
                    menu = this._kbdMenu; break;
                case FunctionItem.MouseButton:
                    menu = this._btnMenu; break;
                case FunctionItem.DpiControl:
                    menu = this._dpiMenu; break;
                case FunctionItem.Macro:
                    menu = this._macroMenu; break;
                case FunctionItem.LedEffect:
                    this.SetButtonSwitchLed(); break;
                case FunctionItem.Config:
                    menu = this._profileMenu; break;
                case FunctionItem.MultiMedia:
                    menu = this._multiMediaMenu; break;
                case FunctionItem.Shortcut:
                    menu = this._shortcutMenu; break;
                case FunctionItem.Disable:
                    this.SetButtonDisable(); break;
                case FunctionItem.Fn:
                    this.SetButtonFnFunction(); break;
                case FunctionItem.RunProgram:
                    menu = this._programMenu; break;
                case FunctionItem.TextFunction:
                    menu = this._textMenu; break;
                case FunctionItem.Digitizer:
                    menu = this._digitizerMenu; break;
                case FunctionItem.Advance:
                    menu = this._advanceMenu; break;
            }

            if (menu != null)
            {
                AnimationEffect.GridColumnWidthScale(this.gdSub.ColumnDefinitions[0], 350, 200, this.GridColumnWidthScale_Completed);
                this.frameDetailMenu.Navigate(menu);
                // ReLoad runs after Navigate, so the reused menu is refreshed each time it is
                // shown.
                menu.ReLoad();
            }
            else
            {
                AnimationEffect.GridColumnWidthScale(this.gdSub.ColumnDefinitions[0], 174, 200, this.GridColumnWidthScale_Completed);
                this.frameDetailMenu.Navigate(new MenuBase());
            }
        }

        #region 物理按键
        // 设置为默认按键
        private void SetKeyButtonDefault()
        {
            // Resets the selected button to the default profile's entry for the current layer.
            // kbpLast copies the button before the change, because KeyButtonFunctionChanged
            // overwrites CurrentButton and still needs the old function.
            KeyButtonParamBase kbp = null;
            var kbpLast = new KeyButtonParamBase(this.fm);
            kbpLast.Copy(this.fm.CurrentButton);
            int fnValue = this.fm.sel_fn_layer;
            int keyId = this.fm.CurrentButton.ID;
            // fnValue != 0 asks for the Fn-layer default.
            var priProDef = this.fm.ProfileDefalut.GetDefaultKeyButtonParam(keyId, fnValue != 0);
            if (this.fm.DevType == DeviceType.Mouse)
            {
                // A mouse gets a ButtonParam and a keyboard a KeyParam, both with IsCustom false.
                // Any other device type leaves kbp null, and nothing happens.
                kbp = new ButtonParam(keyId, priProDef.KeyId, priProDef.FunctionId, priProDef.Data, this.fm, false, fnValue != 0);
            }
            else if (this.fm.DevType == DeviceType.Keyboard)
            {
                kbp = new KeyParam(keyId, priProDef.KeyId, priProDef.FunctionId, priProDef.Data, this.fm, false, fnValue != 0);
            }
            // Short-circuit order: nothing is written when the button already has its default.
            // KeyButtonFunctionChanged runs only when SetKeyButtonFunction returns true.
            if (kbp != null && !kbp.Compare(this.fm.CurrentButton) && this.fm.SetKeyButtonFunction(kbp, false))
            {
                this.KeyButtonFunctionChanged(kbp, kbpLast);
            }
        }

        private void SetButtonSwitchLed()
        {
            // Sets the button to the LED function: five zero data bytes, IsCustom true, and the
            // LED text as its name. Nothing is written when the button already has this function,
            // and nothing is reported when the write fails.
            var priPar = new KeyButtonParamBase(this.fm);       // 预设属性值
            var kbpLast = new KeyButtonParamBase(this.fm);
            kbpLast.Copy(this.fm.CurrentButton);
            priPar.ID = this.fm.CurrentButton.ID;
            priPar.KeyId = this.fm.CurrentButton.KeyId;
            priPar.IsCustom = true;
            priPar.Name = LangLibrary.Language.GetText(LangKey.BtnFuncTextLedEffect);
            priPar.Data = new byte[5];
            priPar.FunctionId = (byte)KeyFunctionIndex.Led;

            if (!priPar.Compare(this.fm.CurrentButton))
            {
                if (this.fm.SetKeyButtonFunction(priPar, false))
                {
                    this.KeyButtonFunctionChanged(priPar, kbpLast);
                }
            }
        }

        private void SetButtonDisable()
        {
            // Disables the button with BanClick. It keeps the first five data bytes of the current
            // button and takes its name from GetKeyString(0).
            var kbp = new KeyButtonParamBase(this.fm);
            var kbpLast = new KeyButtonParamBase(this.fm);
            kbpLast.Copy(this.fm.CurrentButton);
            kbp.ID = this.fm.CurrentButton.ID;
            kbp.KeyId = this.fm.CurrentButton.KeyId;
            kbp.IsCustom = true;
            kbp.Name = $"{((IInputDevice)this.fm).GetKeyString(0)}";
            // Copies five bytes, so both Data arrays must hold at least five.
            Buffer.BlockCopy(this.fm.CurrentButton.Data, 0, kbp.Data, 0, 5);
            kbp.FunctionId = (byte)KeyFunctionIndex.BanClick;

            if (!kbp.Compare(this.fm.CurrentButton))
            {
                if (this.fm.SetKeyButtonFunction(kbp, false))
                {
                    this.KeyButtonFunctionChanged(kbp, kbpLast);
                }
            }
        }

        private void SetButtonFnFunction()
        {
            // Makes the button an Fn key: Data[0] is MouseButtonValue.ConfigKey on mice and
            // KeyButtonValue.Fn on keyboards, the other bytes are zero, and FunctionId is Fn.
            var kbp = new KeyButtonParamBase(this.fm);
            var kbpLast = new KeyButtonParamBase(this.fm);
            kbpLast.Copy(this.fm.CurrentButton);
            kbp.ID = this.fm.CurrentButton.ID;
            kbp.KeyId = this.fm.CurrentButton.KeyId;
            kbp.IsCustom = true;
            kbp.Name = LangLibrary.Language.GetText(LangKey.BtnFuncTextFn);
            kbp.Data = new byte[5];
            if (this.fm.DevType == DeviceType.Mouse)
            {
                kbp.Data[0] = (int)MouseButtonValue.ConfigKey;
            }
            else if (this.fm.DevType == DeviceType.Keyboard)
            {
                kbp.Data[0] = (int)KeyButtonValue.Fn;
            }
            kbp.FunctionId = (byte)KeyFunctionIndex.Fn;

            if (!kbp.Compare(this.fm.CurrentButton))
            {
                if (this.fm.SetKeyButtonFunction(kbp, false))
                {
                    this.KeyButtonFunctionChanged(kbp, kbpLast);
                }
            }
        }
        #endregion
        #endregion
        #endregion

        #region UI 侧边栏
        /// <summary>
        /// Reopens the left button list by animating gdMain's first column to 174, its layout
        /// width, with duration argument 200. The expand button then hides.
        /// </summary>
        private void btnExtand_Click(object sender, RoutedEventArgs e)
        {
            AnimationEffect.GridColumnWidthScale(this.gdMain.ColumnDefinitions[0], 174, 200, this.GridColumnWidthScale_Completed);
            this.btnExtand.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Folds the left button list to width 0 and shows the expand button so the list can be
        /// reopened. InitPage calls this once, so the page opens with the list folded.
        /// </summary>
        private void btnContract_Click(object sender, RoutedEventArgs e)
        {
            AnimationEffect.GridColumnWidthScale(this.gdMain.ColumnDefinitions[0], 0, 200, this.GridColumnWidthScale_Completed);
            this.btnExtand.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Completion handler shared by every column animation here. It detaches itself from the
        /// clock group, then writes the animation's To value into the target column's Width, so the
        /// column keeps that width as its own value. Example: after btnContract_Click, the gdMain
        /// column ends with Width 0.
        /// </summary>
        public void GridColumnWidthScale_Completed(object sender, EventArgs e)
        {
            var storyboard = sender as ClockGroup;
            if (storyboard != null)
            {
                storyboard.Completed -= this.GridColumnWidthScale_Completed;
                var timeline = storyboard.Children[0].Timeline as GridLengthAnimation;
                var cd = Storyboard.GetTarget(timeline) as ColumnDefinition;
                cd.Width = timeline.To;
            }
        }
        #endregion

        #region 常规模式，Fn模式
        //常规模式
        private void btnNormalMode_Click(object sender, RoutedEventArgs e)
        {
            // Switches editing to the normal layer (sel_fn_layer 0). listBtnFuncData must already
            // have been built by LanguageChanged, because index 10, the Fn entry, is read here.
            this.fm.sel_fn_layer = 0;
            this.btnTip.Visibility = Visibility.Hidden;
            this.listBtnFuncData[10].IsEnabled = true;//常规模式下脚机按键可选
            this.gdConfigArea.Visibility = Visibility.Visible;
            this.SetFrontSideButtonState(true);

            //切换到常规模式界面
            if (this.pageProduct != null) this.pageProduct.FnModeChanged(PageProduct.PAGE_MODE.Normal);
            //清空界面功能被Fn模式修改的按键数据
            this.lvDistribution.ItemsSource = null;
            this.lvDistribution.ItemsSource = this.fm.sel_fn_layer == 0 ? this.fm.ObscKeyButtons : this.fm.ObscFnKeyButtons;
            //切换分布模式
            var cmbSel = this.cmbbDistribution.SelectedIndex;
            foreach (var item in this.fm.sel_fn_layer == 0 ? this.fm.ObscKeyButtons : this.fm.ObscFnKeyButtons)
            {
                item.ItemHight = item.IsCustom || cmbSel == (int)UserModeIndex.Default ? 36 : 0;
            }
            this.bdConfigArea.Visibility = Visibility.Visible;
        }
        //Fn模式
        private void btnFnMode_Click(object sender, RoutedEventArgs e)
        {
            // Switches to the Fn layer (1). The Fn entry is disabled and the tip button shown, the
            // config area and its border are hidden, the product picture goes to Fn mode, and
            // lvDistribution is bound to ObscFnKeyButtons.
            this.fm.sel_fn_layer = 1;
            this.btnTip.Visibility = Visibility.Visible;
            this.listBtnFuncData[10].IsEnabled = false;//Fn模式下xy按键禁用，脚机功能也禁用
            this.SetFrontSideButtonState(false);
            this.gdConfigArea.Visibility = Visibility.Hidden;//Fn模式下隐藏配置方案

            //切换到Fn模式界面
            if (this.pageProduct != null) this.pageProduct.FnModeChanged(PageProduct.PAGE_MODE.Fn);

            //清空界面功能被Fn模式修改的按键数据
            this.lvDistribution.ItemsSource = null;
            this.lvDistribution.ItemsSource = this.fm.sel_fn_layer == 0 ? this.fm.ObscKeyButtons : this.fm.ObscFnKeyButtons;

            //切换分布模式
            var cmbSel = this.cmbbDistribution.SelectedIndex;
            foreach (var item in this.fm.sel_fn_layer == 0 ? this.fm.ObscKeyButtons : this.fm.ObscFnKeyButtons)
            {
                item.ItemHight = item.IsCustom || cmbSel == (int)UserModeIndex.Default ? 36 : 0;
            }
            this.bdConfigArea.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// true marks Normal as active: it takes the theme colors and is disabled, so it cannot be
        /// clicked again. false does the same for Fn. The inactive button gets fixed dark gray and
        /// white in both themes.
        /// </summary>
        private void SetFrontSideButtonState(bool bFront)
        {
            if (bFront)
            {
                this.btnNormalMode.Background = new SolidColorBrush(Global.COLOR_THEME);
                this.btnNormalMode.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnFnMode.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x21, 0x21, 0x21));
                this.btnFnMode.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0xFF, 0xFF, 0xFF));
                this.btnNormalMode.IsEnabled = false;
                this.btnFnMode.IsEnabled = true;
            }
            else
            {
                this.btnNormalMode.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x21, 0x21, 0x21));
                this.btnNormalMode.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0xFF, 0xFF, 0xFF));
                this.btnFnMode.Background = new SolidColorBrush(Global.COLOR_THEME);
                this.btnFnMode.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnNormalMode.IsEnabled = true;
                this.btnFnMode.IsEnabled = false;
            }
        }

        // LED灯光页面拖动功能
        private Point _clickPoint = new Point(0.0, 0.0);

        /// <summary>
        /// Drags the product picture sideways while the left button is held. dx is the press X
        /// minus the current X, in frame coordinates, and is added to the horizontal offset.
        /// Example: pressed at X 300 and now at 260 gives dx 40, so the view scrolls 40 to the
        /// right.
        /// </summary>
        private void UIElement_OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var frame = (Frame)sender;
                double dx = _clickPoint.X - e.MouseDevice.GetPosition(frame).X;
                this.scvProduct.ScrollToHorizontalOffset(this.scvProduct.HorizontalOffset + dx * 1);
            }
        }

        private void Content_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Stores the press point that UIElement_OnMouseMove measures from.
            _clickPoint = e.GetPosition((Frame)sender);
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

    }
}
