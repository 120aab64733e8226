/*
 * Backs the button-assignment page: the user picks a button or key from the list or the drawn
 * product picture, then picks a function for it, and the choice is written to the device through
 * fm. InitPage builds the reusable detail menus and the product page, then binds lvDistribution to
 * fm.ObscKeyButtons. Selecting a key sets fm.CurrentButton and selects its function in
 * lvBtnFunction. Default, LED, Disable and Fn are applied at once; every other function opens a
 * menu in frameDetailMenu, and those menus report back through MenuBase.KeyButtonFunctionChanged.
 * fm.sel_fn_layer picks which key collection is in use, _fuctionMode mirrors the default/custom
 * radio buttons, and the width of gdSub's column (0, 174 or 350) hides or shows the function
 * panels. Loaded attaches mostly static events and Unloaded detaches exactly the same set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;


using LangLibrary;
using UiLibrary;
using ToolLibrary;
using BelteTor;
using CaldeLor.Pages.FunctionMenu;
using CaldeLor.Pages.Keyboard;

namespace CaldeLor.Pages
{
    public partial class PageFunctionHy : PageFunction
    {
        /// <summary>
        /// Shared by both radio buttons through DataContext. Its Mode is set from
        /// pageProduct.checkFunction() and from KeyButtonFunctionChanged, and its RadioModeChanged
        /// event is routed to RaidoModeChanged while the page is loaded.
        /// </summary>
        private UserMode _fuctionMode = new UserMode();

        /// <summary>
        /// The function list in the order LanguageChanged builds it; the list is indexed by these values.
        /// </summary>
        private enum FunctionItem
        {
            Default, KeyboardFunction, Mouse, Dpi, KeyBinding, ChangeLed, ChangeConfig, MultiMedia, Shortcut, Disable, FnFunction, RunProgram, Text, Digitizer, Advance
        }

        /// <summary>
        /// Each detail menu is built once in InitPage and reused. SetDetailMenu navigates
        /// frameDetailMenu to one of them and calls ReLoad so it shows fm.CurrentButton.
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
        /// Navigated into framProfile once in InitPage and kept for the page's lifetime.
        /// </summary>
        private PageProfileConfig _profileConfigPage;

        /// <summary>
        /// Set in InitPage to a PageMouse or a PageKeyboard according to fm.DevType. Every later
        /// redraw, key highlight and Fn-layer switch goes through it.
        /// </summary>
        private PageProduct pageProduct;

        /// <summary>
        /// 按鍵绑定列表
        /// </summary>
        private List<MenuItemData> _listBtnFuncData = new List<MenuItemData>();

        //页面菜单绑定源
        public List<MenuItemData> listBtnFuncData
        {
            get
            {
                return _listBtnFuncData;
            }
            // Code elsewhere indexes this list by (int)FunctionItem, for example
            // listBtnFuncData[(int)FunctionItem.FnFunction]. LanguageChanged therefore has to
            // build it in enum order, so that each item's position equals its ID.
            set
            {
                _listBtnFuncData = value;
                // 通知绑定属性更新
                NotifyPropertyChanged("listBtnFuncData");
            }
        }

        /// <summary>
        /// Set to false while the pointer is over a product button or a control registered with
        /// ControlEventSetter, and to true when it leaves. scvProduct_PreviewMouseDown only clears
        /// the selection while this is true, so a click on a drawn button selects that button
        /// instead of deselecting everything.
        /// </summary>
        private bool _isMouseClickEnable = true;

        //语言标识
        private LanguageIndex _langIndex = (LanguageIndex)0xff;

        //滑动点击点
        private Point _clickPoint = new Point(0.0, 0.0);

        /// <summary>
        /// The named controls exist only after InitializeComponent, and InitPage uses fm and
        /// _mainWindow, which come from InitParam, so these three calls must keep this order.
        /// </summary>
        public PageFunctionHy(MainWindow mainWindow, DeviceBase device)
		{
			// Must run first; InitPage and every handler below touch controls created by the
			// markup.
			InitializeComponent();

            //初始化参数
            InitParam(mainWindow, device);

            //初始化
            InitPage();

            //自定义事件
            this.Loaded += PageFunction_Loaded;
            // Handlers are attached in Loaded rather than here, so a page that leaves the visual
            // tree and comes back gets its subscriptions renewed instead of doubled.
            this.Unloaded += PageFunction_Unloaded;
        }


        /// <summary>
        /// Casts the base class's window reference. It yields null if that reference is not a
        /// MainWindow, and the menus and product page built in InitPage receive whatever this
        /// returns.
        /// </summary>
        private MainWindow _mainWindow
        {
            get
            {
                return _mainWnd as MainWindow;
            }
        }

        /// <summary>
        /// LanguageChanged and ThemeChanged run before any handler is attached, so the lists,
        /// images and colors already match the current settings. On a reload with an unchanged
        /// language, LanguageChanged takes its short refresh path instead of rebuilding the lists.
        /// </summary>
        private void PageFunction_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageChanged();
            ThemeChanged();

            // These events are static on PageProduct. Every Loaded adds one more handler, which is
            // why Unloaded must remove exactly the same ones, or a key click would be handled
            // several times.
            PageProduct.keyButtonClick += KeyButton_Click;
            PageProduct.ButtonMouseEnter += Chkb_MouseEnter;
            PageProduct.ButtonMouseLeave += Chkb_MouseLeave;
            // Detail menus raise this after they apply a function, which brings the change back
            // into fm.CurrentButton and the product drawing.
            MenuBase.KeyButtonFunctionChanged += KeyButtonFunctionChanged;
            // Clicking a radio button changes _fuctionMode.Mode, and that raises this event to
            // apply or undo the default key set.
            _fuctionMode.RadioModeChanged += RaidoModeChanged;

            cmbbDistribution.SelectionChanged += CmbbDistribution_SelectionChanged;
            lvDistribution.SelectionChanged += LvDistribution_SelectionChanged;

            // Static events from ControlEventSetter. The preview mouse-down reopens the function
            // panel, and enter/leave mark the same no-deselect zone as the product buttons.
            ControlEventSetter.lvDiscription_PreviewMouseLeftButtonDown += LvDefault_PreviewMouseLeftButtonDown;
            ControlEventSetter.MouseEnter += Chkb_MouseEnter;
            ControlEventSetter.MouseLeave += Chkb_MouseLeave;


            //视图状态
            lvBtnFunction.SelectionChanged += LvBtnFunction_SelectionChanged;
            // A bubbling MouseDown on the picture area. scvProduct_PreviewMouseDown, the
            // tunnelling event wired in the markup, runs before it for the same click.
            gdFrame.MouseDown += FrameMouse_MouseDown;

            // Keeps the detail frame from replaying its journal; see FrameDetailMenu_Navigating.
            frameDetailMenu.Navigating += FrameDetailMenu_Navigating;

            // 产品列表鼠标滚轮事件
            scvProduct.PreviewMouseWheel += ScvProduct_PreviewMouseWheel;
            // 切换Profile
            fm.ProfileSelectedChanged += ProfileSelectedChanged;

            // Global raises these when the user switches language or theme in another part of the
            // program.
            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;

            // ControlEventSetter forwards mouse-button events from lvBtnFunction here, so that
            // clicking an entry that is already selected still has an effect.
            ControlEventSetter.lvBtnFuncMouseButtonEvent += LvMouseLeftButtonDownEvent;
        }

        /// <summary>
        /// Mirrors Loaded one for one; any event added there must also be removed here.
        /// </summary>
        private void PageFunction_Unloaded(object sender, RoutedEventArgs e)
        {
            PageProduct.keyButtonClick -= KeyButton_Click;
            PageProduct.ButtonMouseEnter -= Chkb_MouseEnter;
            PageProduct.ButtonMouseLeave -= Chkb_MouseLeave;
            MenuBase.KeyButtonFunctionChanged -= KeyButtonFunctionChanged;
            _fuctionMode.RadioModeChanged -= RaidoModeChanged;

            cmbbDistribution.SelectionChanged -= CmbbDistribution_SelectionChanged;
            lvDistribution.SelectionChanged -= LvDistribution_SelectionChanged;

            ControlEventSetter.lvDiscription_PreviewMouseLeftButtonDown -= LvDefault_PreviewMouseLeftButtonDown;
            ControlEventSetter.MouseEnter -= Chkb_MouseEnter;
            ControlEventSetter.MouseLeave -= Chkb_MouseLeave;


            lvBtnFunction.SelectionChanged -= LvBtnFunction_SelectionChanged;
            gdFrame.MouseDown -= FrameMouse_MouseDown;

            frameDetailMenu.Navigating -= FrameDetailMenu_Navigating;

            // 产品列表鼠标滚轮事件
            scvProduct.PreviewMouseWheel -= ScvProduct_PreviewMouseWheel;

            // fm is the only object checked for null before its event is detached.
            if (fm != null)
            {
                fm.ProfileSelectedChanged -= ProfileSelectedChanged;
            }

            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;

            ControlEventSetter.lvBtnFuncMouseButtonEvent -= LvMouseLeftButtonDownEvent;
        }


        //内容区列表被点击
        public void LvMouseLeftButtonDownEvent(object sender, MouseButtonEventArgs e)
        {
            // The event is static and may come from other lists, so anything other than this
            // page's lvBtnFunction is ignored.
            ListView lv = sender as ListView;
            if (lv == null || lv != lvBtnFunction)
            {
                return;
            }

            // Clicking the entry that is already selected raises no SelectionChanged, so this
            // handler re-applies direct-action functions when the same entry is clicked again.
            int iFunID = lv.SelectedIndex;
            //当用户选中的列被选中后，再次点击时当前页面内容不会变化，因此用此方式解决重复点击列表时不触发事件问题

            if (iFunID == -1)
            {
                // No function selected: collapse the side panel column to 0 over 200 ms.
                AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 0, 200, GridColumnWidthScale_Completed);

                return;
            }

            // A function can only be applied when a key is selected in the distribution list.
            if (lvDistribution.SelectedIndex == -1)
            {
                return;
            }

            // The key is looked up by position in ObscKeyButtons, the normal-layer collection.
            int iKeyID = fm.ObscKeyButtons[lvDistribution.SelectedIndex].KeyId;

            // Acts only on the button release, so one click applies the function once.
            if (e.ButtonState == MouseButtonState.Released)
            {
                // Only the four functions that take effect without a menu are re-applied here.
                // Menu-based entries keep their menu open, and a second click on them changes
                // nothing.
                switch (iFunID)
                {
                    case (int)FunctionItem.Default:
                    case (int)FunctionItem.ChangeLed:
                    case (int)FunctionItem.Disable:
                    case (int)FunctionItem.FnFunction:
                        SetDetailMenu(iFunID, iKeyID);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// SetDetailMenu always calls Navigate, which is a New navigation. Back, Forward and
        /// Refresh are cancelled, so the frame cannot leave the menu that matches the current
        /// selection.
        /// </summary>
        private void FrameDetailMenu_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (e.NavigationMode != NavigationMode.New)
            {
                e.Cancel = true;
            }
        }

        //鼠标进入UI
        private void Chkb_MouseEnter(object sender, MouseEventArgs e)
        {
            _isMouseClickEnable = false;
        }

        //鼠标离开UI
        private void Chkb_MouseLeave(object sender, MouseEventArgs e)
        {
            _isMouseClickEnable = true;
        }

        //鼠标点击页面背景
        private void FrameMouse_MouseDown(object sender, MouseButtonEventArgs e)
        {

            // Setting SelectedIndex to -1 fires LvDistribution_SelectionChanged with -1, which
            // resets the product highlight and collapses the panel; the animation here collapses
            // it again.
            lvDistribution.SelectedIndex = -1;
            AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 0, 200, GridColumnWidthScale_Completed);

        }

        //鼠标点击Gdi+显示的按键图形列表
        private void scvProduct_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {

            // PreviewMouseDown tunnels, so it runs before the drawn buttons see the click. The
            // check on _isMouseClickEnable keeps a click on a button from wiping the selection
            // that the button's own click is about to make.
            if (_isMouseClickEnable)
            {
                lvDistribution.SelectedIndex = -1;

                AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 0, 200, GridColumnWidthScale_Completed);
            }
        }

        /// <summary>
        /// 界面语言改变时，界面所有控件文本重新刷新
        /// </summary>
        public override void LanguageChanged()
        {
            // Loaded calls this on every load, and Global calls it on every language change, so it
            // is both the first-time builder and the refresher.
            IInputDevice inputDev = fm as IInputDevice;
            // 相同语言无需重复刷新
            if (_langIndex == LangLibrary.Language.LangId)
            {
                // Same language, for example when the page is loaded again: re-read the key
                // parameters, refresh the product labels and button info, clear the key selection,
                // and snap the side column to 0 without animating.
                int iSel = lvDistribution.SelectedIndex;
                inputDev.GetFunctionParam();
                pageProduct.RefreshLabel(fm);
                pageProduct.InitButtonInfo(fm);
                lvDistribution.SelectedIndex = -1;
                gdSub.ColumnDefinitions[0].Width = new GridLength(0);
                return;
            }
            else
            {
                // Recorded before the rebuild; the next call with the same language takes the
                // short path above.
                _langIndex = LangLibrary.Language.LangId;
            }

            // The label and the filter texts depend on whether fm is a mouse or a keyboard.
            if (fm.DevType == DeviceType.Mouse)
            {
                lbKeyConfig.Content = LangLibrary.Language.GetText(LangKey.SettingMouseButtons);
            }
            else
            {
                lbKeyConfig.Content = LangLibrary.Language.GetText(LangKey.SettingKeyboardButtons);
            }

            // Keeps the current filter across languages. On the first call the combo box is empty
            // and returns -1, which is clamped to 0, the "show all" entry.
            int iSelectedIndex = cmbbDistribution.SelectedIndex;
            iSelectedIndex = iSelectedIndex < 0 ? 0 : iSelectedIndex;

            List<string> lsts = new List<string>();
            if (fm.DevType == DeviceType.Mouse)
            {
                lsts.Add(LangLibrary.Language.GetText(LangKey.ShowAllButton));
                lsts.Add(LangLibrary.Language.GetText(LangKey.ShowChangedButton));
            }
            else
            {
                lsts.Add(LangLibrary.Language.GetText(LangKey.ShowAllKeys));
                lsts.Add(LangLibrary.Language.GetText(LangKey.ShowChangedKeys));
            }

            // Replacing ItemsSource drops the selection, so the saved index is put back. This
            // fires CmbbDistribution_SelectionChanged only when it is already attached.
            cmbbDistribution.ItemsSource = lsts;
            cmbbDistribution.SelectedIndex = iSelectedIndex;

            // 切换语言
            int selId = lvBtnFunction.SelectedIndex;
            // Entries are added in FunctionItem order, so each item's index equals its ID. The
            // whole page relies on this: lvBtnFunction.SelectedIndex is cast straight to
            // FunctionItem, and fm.CurrentButton.IconID is used as an index into this list.
            List<MenuItemData> lstBtnFunc = new List<MenuItemData>();
            lstBtnFunc.Add(new MenuItemData((int)FunctionItem.Default, LangLibrary.Language.GetText(LangKey.Default), true));
            lstBtnFunc.Add(new MenuItemData((int)FunctionItem.KeyboardFunction, LangLibrary.Language.GetText(LangKey.FunctionKeyboard), true));
            lstBtnFunc.Add(new MenuItemData((int)FunctionItem.Mouse, LangLibrary.Language.GetText(LangKey.FunctionMouse), true));
            // The DPI and LED entries depend on the device reporting support through IsSupportDpi
            // and IsSupportLed; with fm null the flag is false.
            lstBtnFunc.Add(new MenuItemData((int)FunctionItem.Dpi, LangLibrary.Language.GetText(LangKey.FunctionDPI), fm != null && fm.IsSupportDpi));
            lstBtnFunc.Add(new MenuItemData((int)FunctionItem.KeyBinding, LangLibrary.Language.GetText(LangKey.FunctionMacro), false));
            lstBtnFunc.Add(new MenuItemData((int)FunctionItem.ChangeLed, LangLibrary.Language.GetText(LangKey.FunctionLed), fm != null && fm.IsSupportLed));
            lstBtnFunc.Add(new MenuItemData((int)FunctionItem.ChangeConfig, LangLibrary.Language.GetText(LangKey.FunctionChangeConfig), false));
            lstBtnFunc.Add(new MenuItemData((int)FunctionItem.MultiMedia, LangLibrary.Language.GetText(LangKey.FunctionMultimedia), true));
            lstBtnFunc.Add(new MenuItemData((int)FunctionItem.Shortcut, LangLibrary.Language.GetText(LangKey.FunctionShortcuts), false));
            lstBtnFunc.Add(new MenuItemData((int)FunctionItem.Disable, LangLibrary.Language.GetText(LangKey.FunctionDisable), true));
            lstBtnFunc.Add(new MenuItemData((int)FunctionItem.FnFunction, LangLibrary.Language.GetText(LangKey.FunctionFnKey), true));
            lstBtnFunc.Add(new MenuItemData((int)FunctionItem.RunProgram, LangLibrary.Language.GetText(LangKey.FunctionRunProgram), false));
            lstBtnFunc.Add(new MenuItemData((int)FunctionItem.Text, LangLibrary.Language.GetText(LangKey.FunctionTextFunction), false));
            lstBtnFunc.Add(new MenuItemData((int)FunctionItem.Digitizer, LangLibrary.Language.GetText(LangKey.FunctionDigitizer), false));

            // Assigned through the property so that the change is announced to bindings.
            this.listBtnFuncData = lstBtnFunc;

            // Only the normal image differs between the themes; both themes use the same hover
            // image. ThemeChanged holds the same mapping, so the two must be kept in step.
            if (Global.theme.Mode == ThemeColorIndex.Dark)
            {
                foreach (MenuItemData item in this.listBtnFuncData)
                {
                    if (item.ID == (int)FunctionItem.Default)
                    {
                        item.SetImage("/Images/ButtonFunction/Default_Normal.png", "/Images/ButtonFunction/Default_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.KeyboardFunction)
                    {
                        item.SetImage("/Images/ButtonFunction/KbFunction_Normal.png", "/Images/ButtonFunction/KbFunction_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.Mouse)
                    {
                        item.SetImage("/Images/ButtonFunction/MouseFunction_Normal.png", "/Images/ButtonFunction/MouseFunction_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.Dpi)
                    {
                        item.SetImage("/Images/ButtonFunction/DPI_Normal.png", "/Images/ButtonFunction/DPI_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.KeyBinding)
                    {
                        item.SetImage("/Images/ButtonFunction/Macro_Normal.png", "/Images/ButtonFunction/Macro_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.ChangeLed)
                    {
                        item.SetImage("/Images/ButtonFunction/ChangeLed_Normal.png", "/Images/ButtonFunction/ChangeLed_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.ChangeConfig)
                    {
                        item.SetImage("/Images/ButtonFunction/ChangeConfig_Normal.png", "/Images/ButtonFunction/ChangeConfig_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.MultiMedia)
                    {
                        item.SetImage("/Images/ButtonFunction/MultiMedia_Normal.png", "/Images/ButtonFunction/MultiMedia_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.Shortcut)
                    {
                        item.SetImage("/Images/ButtonFunction/WindowsKey_Normal.png", "/Images/ButtonFunction/WindowsKey_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.Disable)
                    {
                        item.SetImage("/Images/ButtonFunction/Disable_Normal.png", "/Images/ButtonFunction/Disable_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.FnFunction)
                    {
                        item.SetImage("/Images/ButtonFunction/Fn_Normal.png", "/Images/ButtonFunction/Fn_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.RunProgram)
                    {
                        item.SetImage("/Images/ButtonFunction/RunProgram_Normal.png", "/Images/ButtonFunction/RunProgram_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.Text)
                    {
                        item.SetImage("/Images/ButtonFunction/TextFunction_Normal.png", "/Images/ButtonFunction/TextFunction_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.Digitizer)
                    {
                        item.SetImage("/Images/ButtonFunction/Digitizer_Normal.png", "/Images/ButtonFunction/Digitizer_Hover.png");
                    }
                }
            }
            else
            {
                foreach (MenuItemData item in this.listBtnFuncData)
                {
                    if (item.ID == (int)FunctionItem.Default)
                    {
                        item.SetImage("/Images/ButtonFunction/Default_Light_Normal.png", "/Images/ButtonFunction/Default_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.KeyboardFunction)
                    {
                        item.SetImage("/Images/ButtonFunction/KbFunction_Light_Normal.png", "/Images/ButtonFunction/KbFunction_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.Mouse)
                    {
                        item.SetImage("/Images/ButtonFunction/MouseFunction_Light_Normal.png", "/Images/ButtonFunction/MouseFunction_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.Dpi)
                    {
                        item.SetImage("/Images/ButtonFunction/DPI_Light_Normal.png", "/Images/ButtonFunction/DPI_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.KeyBinding)
                    {
                        item.SetImage("/Images/ButtonFunction/Macro_Light_Normal.png", "/Images/ButtonFunction/Macro_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.ChangeLed)
                    {
                        item.SetImage("/Images/ButtonFunction/ChangeLed_Light_Normal.png", "/Images/ButtonFunction/ChangeLed_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.ChangeConfig)
                    {
                        item.SetImage("/Images/ButtonFunction/ChangeConfig_Light_Normal.png", "/Images/ButtonFunction/ChangeConfig_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.MultiMedia)
                    {
                        item.SetImage("/Images/ButtonFunction/MultiMedia_Light_Normal.png", "/Images/ButtonFunction/MultiMedia_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.Shortcut)
                    {
                        item.SetImage("/Images/ButtonFunction/WindowsKey_Light_Normal.png", "/Images/ButtonFunction/WindowsKey_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.Disable)
                    {
                        item.SetImage("/Images/ButtonFunction/Disable_Light_Normal.png", "/Images/ButtonFunction/Disable_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.FnFunction)
                    {
                        item.SetImage("/Images/ButtonFunction/Fn_Light_Normal.png", "/Images/ButtonFunction/Fn_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.RunProgram)
                    {
                        item.SetImage("/Images/ButtonFunction/RunProgram_Light_Normal.png", "/Images/ButtonFunction/RunProgram_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.Text)
                    {
                        item.SetImage("/Images/ButtonFunction/TextFunction_Light_Normal.png", "/Images/ButtonFunction/TextFunction_Hover.png");
                    }
                    else if (item.ID == (int)FunctionItem.Digitizer)
                    {
                        item.SetImage("/Images/ButtonFunction/Digitizer_Light_Normal.png", "/Images/ButtonFunction/Digitizer_Hover.png");
                    }
                }
            }

            // The new list replaces the old source, and the saved function index is put back on
            // it.
            lvBtnFunction.ItemsSource = listBtnFuncData;
            lvBtnFunction.SelectedIndex = selId;

            // Distribution区域的切换语言，这部分需要重新获取数据
            selId = lvDistribution.SelectedIndex;
            // GetFunctionParam reloads the key names in the new language. The distribution
            // selection is saved before it and restored after it, and InitButtonInfo then redraws
            // the product page.
            inputDev.GetFunctionParam();
            lvDistribution.SelectedIndex = selId;

            pageProduct.InitButtonInfo(fm);
        }

        /// <summary>
        /// 主题色改变时
        /// </summary>
        protected override void ThemeChanged()
        {
            // Only colors and images change here. Texts are handled in LanguageChanged.
            if (Global.theme.Mode == ThemeColorIndex.Dark)
            {
                bdConfigArea.Background = new SolidColorBrush(Color.FromArgb(80, 0, 0, 0));
                // One brush object is shared by the three panel grids.
                gdDistrubution.Background = gdFunction.Background = gdDetail.Background
                    = new SolidColorBrush( Color.FromArgb(128, 26, 26, 26) );

                gdProfile.Background = new SolidColorBrush(Color.FromRgb(33, 33, 33));
                lvDistribution.Foreground = lvBtnFunction.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                cmbbDistribution.Background = new SolidColorBrush( Color.FromRgb(49, 49, 49) );
                cmbbDistribution.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                // The tip button gets its color as a hex string in Tag instead of in Background.
                btnTip.Tag = "#313131";

                // Before LanguageChanged has filled lvBtnFunction this is null and the loop is
                // skipped; LanguageChanged then chooses the themed images itself.
                List<MenuItemData> lsts = lvBtnFunction.ItemsSource as List<MenuItemData>;
                if (lsts != null)
                {
                    foreach (MenuItemData item in lsts)
                    {
                        if (item.ID == (int)FunctionItem.Default)
                        {
                            item.SetImage("/Images/ButtonFunction/Default_Normal.png", "/Images/ButtonFunction/Default_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.KeyboardFunction)
                        {
                            item.SetImage("/Images/ButtonFunction/KbFunction_Normal.png", "/Images/ButtonFunction/KbFunction_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.Mouse)
                        {
                            item.SetImage("/Images/ButtonFunction/MouseFunction_Normal.png", "/Images/ButtonFunction/MouseFunction_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.Dpi)
                        {
                            item.SetImage("/Images/ButtonFunction/DPI_Normal.png", "/Images/ButtonFunction/DPI_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.KeyBinding)
                        {
                            item.SetImage("/Images/ButtonFunction/Macro_Normal.png", "/Images/ButtonFunction/Macro_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.ChangeLed)
                        {
                            item.SetImage("/Images/ButtonFunction/ChangeLed_Normal.png", "/Images/ButtonFunction/ChangeLed_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.ChangeConfig)
                        {
                            item.SetImage("/Images/ButtonFunction/ChangeConfig_Normal.png", "/Images/ButtonFunction/ChangeConfig_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.MultiMedia)
                        {
                            item.SetImage("/Images/ButtonFunction/MultiMedia_Normal.png", "/Images/ButtonFunction/MultiMedia_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.Shortcut)
                        {
                            item.SetImage("/Images/ButtonFunction/WindowsKey_Normal.png", "/Images/ButtonFunction/WindowsKey_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.Disable)
                        {
                            item.SetImage("/Images/ButtonFunction/Disable_Normal.png", "/Images/ButtonFunction/Disable_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.FnFunction)
                        {
                            item.SetImage("/Images/ButtonFunction/Fn_Normal.png", "/Images/ButtonFunction/Fn_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.RunProgram)
                        {
                            item.SetImage("/Images/ButtonFunction/RunProgram_Normal.png", "/Images/ButtonFunction/RunProgram_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.Text)
                        {
                            item.SetImage("/Images/ButtonFunction/TextFunction_Normal.png", "/Images/ButtonFunction/TextFunction_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.Digitizer)
                        {
                            item.SetImage("/Images/ButtonFunction/Digitizer_Normal.png", "/Images/ButtonFunction/Digitizer_Hover.png");
                        }
                    }
                }
            }
            else
            {
                // Light theme: a flat light grey for the panels, with the text colors reversed
                // from the dark branch.
                bdConfigArea.Background = new SolidColorBrush(Color.FromRgb(0xe0, 0xe0, 0xe0));
                gdDistrubution.Background = gdFunction.Background = gdDetail.Background 
                    = new SolidColorBrush(Color.FromRgb(0xe0, 0xe0, 0xe0));

                gdProfile.Background = new SolidColorBrush(Color.FromRgb(0xe0, 0xe0, 0xe0));
                lvDistribution.Foreground = lvBtnFunction.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                cmbbDistribution.Background = new SolidColorBrush(Global.COLOR_WHITE);
                cmbbDistribution.Foreground = new SolidColorBrush( Color.FromRgb(49, 49, 49) );
                btnTip.Tag = "#F0F0F0";

                List<MenuItemData> lsts = lvBtnFunction.ItemsSource as List<MenuItemData>;

                if (lsts != null)
                {
                    foreach (MenuItemData item in lsts)
                    {
                        if (item.ID == (int)FunctionItem.Default)
                        {
                            item.SetImage("/Images/ButtonFunction/Default_Light_Normal.png", "/Images/ButtonFunction/Default_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.KeyboardFunction)
                        {
                            item.SetImage("/Images/ButtonFunction/KbFunction_Light_Normal.png", "/Images/ButtonFunction/KbFunction_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.Mouse)
                        {
                            item.SetImage("/Images/ButtonFunction/MouseFunction_Light_Normal.png", "/Images/ButtonFunction/MouseFunction_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.Dpi)
                        {
                            item.SetImage("/Images/ButtonFunction/DPI_Light_Normal.png", "/Images/ButtonFunction/DPI_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.KeyBinding)
                        {
                            item.SetImage("/Images/ButtonFunction/Macro_Light_Normal.png", "/Images/ButtonFunction/Macro_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.ChangeLed)
                        {
                            item.SetImage("/Images/ButtonFunction/ChangeLed_Light_Normal.png", "/Images/ButtonFunction/ChangeLed_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.ChangeConfig)
                        {
                            item.SetImage("/Images/ButtonFunction/ChangeConfig_Light_Normal.png", "/Images/ButtonFunction/ChangeConfig_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.MultiMedia)
                        {
                            item.SetImage("/Images/ButtonFunction/MultiMedia_Light_Normal.png", "/Images/ButtonFunction/MultiMedia_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.Shortcut)
                        {
                            item.SetImage("/Images/ButtonFunction/WindowsKey_Light_Normal.png", "/Images/ButtonFunction/WindowsKey_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.Disable)
                        {
                            item.SetImage("/Images/ButtonFunction/Disable_Light_Normal.png", "/Images/ButtonFunction/Disable_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.FnFunction)
                        {
                            item.SetImage("/Images/ButtonFunction/Fn_Light_Normal.png", "/Images/ButtonFunction/Fn_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.RunProgram)
                        {
                            item.SetImage("/Images/ButtonFunction/RunProgram_Light_Normal.png", "/Images/ButtonFunction/RunProgram_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.Text)
                        {
                            item.SetImage("/Images/ButtonFunction/TextFunction_Light_Normal.png", "/Images/ButtonFunction/TextFunction_Hover.png");
                        }
                        else if (item.ID == (int)FunctionItem.Digitizer)
                        {
                            item.SetImage("/Images/ButtonFunction/Digitizer_Light_Normal.png", "/Images/ButtonFunction/Digitizer_Hover.png");
                        }
                    }
                }
            }
        }

        // 初始化页面
        private void InitPage()
        {
            //获取设备信息
            IInputDevice inputDev = fm as IInputDevice;


            // 初始化图形按键资源信息
            btnContract.SetResourceReference(ImageButton.NormalImageProperty, "Theme.Common.Contract.Normal");
            // Resource references, unlike fixed values, follow resource dictionary swaps, so the
            // theme can replace these images without code here.
            btnContract.SetResourceReference(ImageButton.HoverImageProperty, "Theme.Common.Contract.Hover");
            btnContract.SetResourceReference(ImageButton.PressedImageProperty, "Theme.Common.Contract.Normal");

            btnExtand.SetResourceReference(ImageButton.NormalImageProperty, "Theme.Common.Extand.Normal");
            btnExtand.SetResourceReference(ImageButton.HoverImageProperty, "Theme.Common.Extand.Hover");
            btnExtand.SetResourceReference(ImageButton.PressedImageProperty, "Theme.Common.Extand.Normal");

            // btnExtand stays hidden until the left list is collapsed; btnContract_Click at the
            // end of InitPage shows it.
            btnExtand.Visibility = Visibility.Hidden;

            // The tip button is shown only on the Fn layer; btnFnMode_Click makes it visible.
            btnTip.Visibility = Visibility.Hidden;
            // The page starts on the normal layer, so the Normal button is drawn active and
            // disabled.
            SetFrontSideButtonState(true);

            // Both radio buttons bind to the same UserMode object, so a Mode set in code updates
            // them, and a click on either one raises RadioModeChanged.
            chkbxDefault.DataContext = _fuctionMode;
            chkbxCustom.DataContext = _fuctionMode;

            // 初始化侧边菜单页面
            _kbdMenu = new MenuKeyboardHy(_mainWindow, fm);
            _btnMenu = new MenuButtonHy(_mainWindow, fm);
            _dpiMenu = new MenuDpiJm(_mainWindow, fm);
            _keyBindingMenu = new MenuKeyBindingHy(_mainWindow, fm);
            _profileMenu = new MenuProfile(_mainWindow, fm);
            _programMenu = new MenuProgram(_mainWindow, fm);
            _multiMediaMenu = new MenuMultiMediaHy(_mainWindow, fm);
            _shortcutMenu = new MenuShortcut(_mainWindow, fm);
            _textMenu = new MenuText(_mainWindow, fm);
            _digitizerMenu = new MenuDigitizer(_mainWindow, fm);
            _advanceMenu = new MenuAdvance();

            // The side panels start collapsed; a key has to be selected before they open.
            gdSub.ColumnDefinitions[0].Width = new System.Windows.GridLength(0);

            //ListBox文本从设备获取
            inputDev.GetFunctionParam();

            //鼠标按键串口显示绑定
            lvDistribution.ItemsSource = fm.ObscKeyButtons;

            //初始化Gdi+按键绘制
            if (fm.DevType == DeviceType.Mouse)
            {
                // The product page type and the picture height follow fm.DevType: 500 for a mouse,
                // 400 for a keyboard.
                pageProduct = new PageMouse(_mainWindow, fm);
                scvProduct.Height = 500;
            }
            else if (fm.DevType == DeviceType.Keyboard)
            {
                pageProduct = new PageKeyboard(fm);
                scvProduct.Height = 400;
            }
            // The drawing starts on the normal layer, to match fm.sel_fn_layer and the button
            // state set above.
            pageProduct.FnModeChanged(PageProduct.PAGE_MODE.Normal);

            // The product page lives in frameProduct, inside scvProduct, which scrolls
            // horizontally only.
            frameProduct.Navigate(pageProduct);

            _isMouseClickEnable = true;

            // The profile page appears under the config area. It raises fm.ProfileSelectedChanged,
            // which ends up in ProfileSelectedChanged.
            _profileConfigPage = new PageProfileConfig(_mainWindow, fm);
            framProfile.Navigate(_profileConfigPage);

            // The radio buttons start on Custom when the product page's checkFunction returns
            // true, and on Default otherwise.
            _fuctionMode.Mode = pageProduct.checkFunction() ? UserModeIndex.Custom : UserModeIndex.Default;

            // Called with nulls to collapse the left key list at startup; this also makes
            // btnExtand visible.
            btnContract_Click(null, null);
        }

        //产品窗口鼠标滚轮时
        private void ScvProduct_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // sender is scvProduct. Turning the wheel up (positive Delta) scrolls two lines left,
            // and turning it down scrolls two lines right.
            ScrollViewer sv = sender as ScrollViewer;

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

            // Marked handled, so the wheel does not also scroll a parent vertically.
            e.Handled = true;
        }

        // 切换Profile
        private void ProfileSelectedChanged(byte profileID, int selectedId, int oldId)
        {
            // Invoke runs the block on the page's UI thread and blocks the raising thread until it
            // finishes. This lets the event be raised from any thread.
            this.Dispatcher.Invoke(() =>
            {
                // 刷新当前页面
                (fm as IInputDevice).GetFunctionParam();
                // Re-reads all key parameters for the new profile and redraws the product page
                // before the mode is worked out.
                pageProduct.InitButtonInfo(fm);

                // 刷新当前页面的默认和自定义状态
                _fuctionMode.Mode = pageProduct.checkFunction() ? UserModeIndex.Custom : UserModeIndex.Default;

                // 刷新右侧菜单界面的默认和自定义状态
                RaidoModeChanged(_fuctionMode.Mode, selectedId);

                //修复切换配置文件时，所有按键都改变状态的问题
                btnNormalMode_Click(null, null);
            });
        }

        //改变按键功能
        private void RaidoModeChanged(UserModeIndex mode)
        {
            // Handles a radio-button change for the current profile. Default restores the factory
            // key set only when the profile differs from it; Custom calls SetFunctionBackup only
            // while the profile still equals the defaults. Response time is left out of both
            // comparisons.
            IInputDevice inputDev = fm as IInputDevice;

            ProfileBase profile = fm.CurrentProfile;

            if (mode == UserModeIndex.Default)
            {
                // Nothing is written when the profile already matches the defaults, so clicking
                // Default twice sends nothing to the device.
                if (!profile.CompareKeyButtonParamWithoutResponseTime(fm.ProfileDefalut))
                {
                    fm.SetFunctionDefault();
                    inputDev.GetFunctionParam();
                    pageProduct.InitButtonInfo(fm);

                    //修复切换配置文件时，所有按键都改变状态的问题
                    btnNormalMode_Click(null, null);
                }
            }
            else
            {
                // This branch runs only when the profile still matches the defaults. After
                // SetFunctionBackup the key parameters are re-read and the page returns to the
                // normal layer.
                int iFnLayer = 0;
                bool bIsCompare = profile.CompareKeyButtonParamWithoutResponseTime(fm.ProfileDefalut);
                if ((iFnLayer == 0 && bIsCompare) )
                {
                    fm.SetFunctionBackup();
                    inputDev.GetFunctionParam();
                    pageProduct.InitButtonInfo(fm);

                    //修复切换配置文件时，所有按键都改变状态的问题
                    btnNormalMode_Click(null, null);
                }
            }
        }

        //改变按键功能
        private void RaidoModeChanged(UserModeIndex mode, int selectedId)
        {
            // 模式： 0 - 默认； 1 - 自定义

            IInputDevice inputDev = fm as IInputDevice;

            // This variant compares fm.ObscProfiles[selectedId], the profile just chosen, not
            // CurrentProfile. selectedId must be a valid index into that collection.
            ProfileBase profile = fm.ObscProfiles[selectedId];

            if (mode == UserModeIndex.Default)
            {
                if (!profile.CompareKeyButtonParamWithoutResponseTime(fm.ProfileDefalut))
                {
                    fm.SetFunctionDefault();
                    inputDev.GetFunctionParam();
                    // Clearing the source before setting it again makes the ListView rebuild its
                    // items from whichever layer fm.sel_fn_layer selects.
                    lvDistribution.ItemsSource = null;

                    lvDistribution.ItemsSource = fm.sel_fn_layer == 0 ? fm.ObscKeyButtons : fm.ObscFnKeyButtons;
                    pageProduct.InitButtonInfo(fm);
                }
            }
            else
            {
                int iFnLayer = 0;
                bool bIsCompare = profile.CompareKeyButtonParamWithoutResponseTime(fm.ProfileDefalut);
                if ((iFnLayer == 0 && bIsCompare))
                {
                    fm.SetFunctionBackup();
                    inputDev.GetFunctionParam();
                    lvDistribution.ItemsSource = null;

                    lvDistribution.ItemsSource = fm.sel_fn_layer == 0 ? fm.ObscKeyButtons : fm.ObscFnKeyButtons;
                    pageProduct.InitButtonInfo(fm);
                }
            }
        }

        //鼠标按键图形被点击时
        private void KeyButton_Click(object sender, RoutedEventArgs e)
        {
            // The drawn CheckBox keeps the key id in Tag. A linear search finds its position in
            // ObscKeyButtons. For example, Tag 3 whose KeyId sits at index 2 sets SelectedIndex to
            // 2, and that fires LvDistribution_SelectionChanged. An id with no match changes
            // nothing.
            int iKeyID = Convert.ToInt32((sender as CheckBox).Tag);
            int iButtonCounts = 0;

            foreach (KeyButtonParamBase item in fm.ObscKeyButtons)
            {
                if (item.KeyId == iKeyID)
                {
                    lvDistribution.SelectedIndex = iButtonCounts;
                    lvDistribution.ScrollIntoView(lvDistribution.SelectedItem);
                    return;
                }

                iButtonCounts++;
            }
        }

        //当切换显示设定过的鼠标按键或显示所有按键时
        private void CmbbDistribution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 shows every key; any other index shows only keys whose IsCustom is set.
            // Hidden rows are collapsed by giving them a height of 0, so a custom key stays at 35
            // and a default key drops to 0 when index 1 is chosen.
            int cmbSel = (sender as ComboBox).SelectedIndex;
            if (cmbSel >= 0)
            {
                // Only the collection of the active layer is updated; the other layer is refreshed
                // when the layer buttons switch.
                foreach (KeyButtonParamBase item in (fm.sel_fn_layer == 0 ? fm.ObscKeyButtons : fm.ObscFnKeyButtons))
                {
                    item.ItemHight = (cmbSel == 0 || item.IsCustom) ? 35 : 0;
                }
            }
        }

        //未选中任何按键时
        public void LvDefault_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Reopens the function panel for the current function without navigating: 174 wide for
            // the four direct-action entries (list only) and 350 for the others (list plus detail
            // menu). Nothing happens while no function is selected.
            if (Grid.GetColumn(gdFrame) == 0)
            {
                int iFunID = lvBtnFunction.SelectedIndex;
                if (iFunID != -1)
                {
                    switch (iFunID)
                    {
                        case (int)FunctionItem.Default:
                        case (int)FunctionItem.ChangeLed:
                        case (int)FunctionItem.Disable:
                        case (int)FunctionItem.FnFunction:
                            AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 174, 200, GridColumnWidthScale_Completed);

                            break;
                        default:
                            AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 350, 200, GridColumnWidthScale_Completed);
                            break;
                    }
                }
            }
        }

        private void LvDistribution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // -1 means the selection was cleared, either by a background click or by a rebind. The
            // product page receives -1 and the panel column collapses to 0.
            int iKeySel = (sender as ListView).SelectedIndex;
            if (iKeySel == -1)
            {
                pageProduct.SetKeyButtonState(iKeySel);
                AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 0, 200, GridColumnWidthScale_Completed);

                return;
            }

            // The key id is read from the normal-layer collection at the same index, even when the
            // Fn layer is bound.
            int iKeyID = fm.ObscKeyButtons[iKeySel].KeyId;
            if (fm.sel_fn_layer == 0)
            {
                // On the normal layer, keys with ids 10 through 13 cannot be given the Fn
                // function, so that entry is disabled for them and enabled for every other key.
                if (iKeyID >= 10 && iKeyID <= 13)
                {
                    this.listBtnFuncData[(int)FunctionItem.FnFunction].IsEnabled = false;
                }
                else
                {
                    this.listBtnFuncData[(int)FunctionItem.FnFunction].IsEnabled = true;
                }
            }

            // fm.CurrentButton is the item that later menus and setters change. It comes from the
            // collection of the active layer.
            fm.CurrentButton = fm.sel_fn_layer == 0 ? fm.ObscKeyButtons[iKeySel] : fm.ObscFnKeyButtons[iKeySel];
            // IconID is used as an index into lvBtnFunction, which the list order makes equal to a
            // FunctionItem. LvBtnFunction_SelectionChanged ignores this change because the pointer
            // is not over that list, so SetBtnFunctionItem is called here directly.
            lvBtnFunction.SelectedIndex = fm.CurrentButton.IconID;
            SetBtnFunctionItem(iKeySel, fm.CurrentButton.IconID);

            // Highlights the selected key on the drawing, using its key id rather than its list
            // index.
            pageProduct.SetKeyButtonState(iKeyID);
        }

        //设定按键功能
        private unsafe void KeyButtonFunctionChanged(KeyButtonParamBase paramNew, KeyButtonParamBase paramOld)
        {
            // Receives every applied change: from detail menus through the static MenuBase event,
            // and from the direct-action setters below. paramNew is the new setting, and paramOld
            // is a copy taken before the change.
            IInputDevice inputDev = fm as IInputDevice;
            int iSelected = cmbbDistribution.SelectedIndex;

            // 这里需要将当前的参数值与默认值比较，如果相同，则为默认值；否则，为自定义值

            if (fm.IsWelverenDevice)
            {
                // 获取当前键的默认值
                KeyButtonUnit besEngKeyBtnUnit = (fm as IInputDevice).GetKeyDefaultFunction(paramNew.KeyId, 0);

                // 比较是否默认值
                paramNew.IsCustom = !paramNew.Compare(besEngKeyBtnUnit);
            }
            // For Miriren devices paramNew.IsCustom has just been recomputed against the key's
            // default function. Copy then writes paramNew into fm.CurrentButton, the object held
            // in the bound collection.
            fm.CurrentButton.Copy(paramNew);

            // Applies the filter of the combo box to the changed row: it stays visible when it is
            // custom or when "show all" (index 0) is chosen.
            fm.CurrentButton.ItemHight = (fm.CurrentButton.IsCustom || iSelected == 0) ? 36 : 0;

            // One custom key is enough to switch the radio buttons to Custom.
            if (fm.CurrentButton.IsCustom)
            {
                _fuctionMode.Mode = UserModeIndex.Custom;
            }
            else
            {
                // The key is back to its default and the mode reads Default. Both layers are
                // scanned for any remaining custom key; each loop stops at the first one it finds.
                if (_fuctionMode.Mode == UserModeIndex.Default)
                {
                    bool bDefault = true;
                    ObservableCollection<KeyButtonParamBase> lstKeyButton = fm.ObscKeyButtons;
                    ObservableCollection<KeyButtonParamBase> lstFnKeyButton = fm.ObscFnKeyButtons;
                    foreach (KeyButtonParamBase item in lstKeyButton)
                    {
                        if (item.IsCustom)
                        {
                            bDefault = false;
                            break;
                        }
                    }
                    foreach (KeyButtonParamBase item in lstFnKeyButton)
                    {
                        if (!bDefault)
                            break;
                        if (item.IsCustom)
                        {
                            bDefault = false;
                            break;
                        }
                    }

                    _fuctionMode.Mode = bDefault ? UserModeIndex.Default : UserModeIndex.Custom;
                }
            }

            // Redraws the changed key on the product page, then shows its new function there.
            pageProduct.SetKeyButtonState(paramNew.KeyId);
            pageProduct.FunctionChanged(fm.CurrentButton);

            // 如果是虚拟功能按键，则需要更新虚拟通道参数
            if (inputDev.IsPressed[paramNew.ID])
            {
                // This block runs only when inputDev.IsPressed is set for the button's ID. Whether
                // it sends anything then depends only on the old function id matching one of the
                // listed values.
                int iSelectedDeviceId = Global.SelectedDeviceId;
                if ((paramOld.FunctionId == 1)
                    || (paramOld.FunctionId == 3)
                    || (paramOld.FunctionId == 5)
                    || (paramOld.FunctionId == 32)
                    || (paramOld.FunctionId == 38)
                    || (paramOld.FunctionId == 6)
                    || (paramOld.FunctionId == 11)
                    || (paramOld.FunctionId == 45)
                    || (paramOld.FunctionId == 12)
                    || (paramOld.FunctionId == 13)
                    || (paramOld.FunctionId == 14)
                    || (paramOld.FunctionId == 15))
                {

                    if (fm is IMouse)
                    {
                        // A mouse passes the first data byte of the old setting, and a keyboard
                        // passes 0. Both pass the Fn state for the button's ID and the selected
                        // device id.
                        VirtualFunctionParam senParm = MainWindow.GetVirtualFunctionParam(paramOld, fm.Vid, fm.Pid, paramOld.Data[0], inputDev.KeyFnState[paramOld.ID], iSelectedDeviceId);
                        // The address of the local struct is passed as an int, which is why the
                        // method is marked unsafe. The struct lives on this method's stack.
                        DataSource.SetMouseVirturalFunction((int)&senParm, DataSource.callbackFunc);
                    }
                    else if (fm is IKeyboard)
                    {
                        VirtualFunctionParam senParm = MainWindow.GetVirtualFunctionParam(paramOld, fm.Vid, fm.Pid, 0, inputDev.KeyFnState[paramOld.ID], iSelectedDeviceId);
                        DataSource.SetKeyboardVirturalFunction((int)&senParm, DataSource.callbackFunc);
                    }
                }
            }
        }

        //按键功能列表
        private void LvBtnFunction_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reacts only when the pointer is over the list, meaning a user click. Selections set
            // in code by LvDistribution_SelectionChanged and LanguageChanged are skipped here.
            ListView lv = sender as ListView;
            if (lv != null && lv.IsMouseOver)
            {
                int iDistritutionSel = lvDistribution.SelectedIndex;
                int iFunID = lv.SelectedIndex;
                SetBtnFunctionItem(iDistritutionSel, iFunID);
            }
        }

        // 设置详细菜单（id）和默认（0）菜单
        private void SetBtnFunctionItem(int distriSel, int functionSel)
        {
            // With no function chosen, the panel opens at 174 so the function list is visible
            // without a detail menu.
            if (functionSel == -1)
            {
                AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 174, 200, GridColumnWidthScale_Completed);
            }
            else
            {
                if (distriSel != -1)
                {
                    // The key id comes from lvDistribution.SelectedIndex; every caller passes that
                    // same index as distriSel.
                    int iKeyID = fm.ObscKeyButtons[lvDistribution.SelectedIndex].KeyId;
                    // The four direct-action entries only resize the panel here; they are applied
                    // on the click release by LvMouseLeftButtonDownEvent. Every other entry opens
                    // its detail menu.
                    switch (functionSel)
                    {
                        case (int)FunctionItem.Default:
                        case (int)FunctionItem.ChangeLed:
                        case (int)FunctionItem.Disable:
                        case (int)FunctionItem.FnFunction:
                            AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 174, 200, GridColumnWidthScale_Completed);
                            break;
                        default:
                            SetDetailMenu(functionSel, iKeyID);
                            break;
                    }
                }
            }
        }

        // 使用id设置详细菜单
        private void SetDetailMenu(int id, int keyId)
        {
            // Direct actions (Default, LED, Disable, Fn) are applied at once and leave menu null.
            // Any id that has no case also leaves it null.
            MenuBase menu = null;

            switch ((FunctionItem)id)
            {
                case FunctionItem.Default:
                    SetKeyButtonDefault();
                    break;

                case FunctionItem.KeyboardFunction:
                    menu = _kbdMenu;
                    break;

                case FunctionItem.Mouse:
                    menu = _btnMenu;
                    break;

                case FunctionItem.Dpi:
                    menu = _dpiMenu;
                    break;

                case FunctionItem.ChangeLed:
                    SetButtonSwitchLed();
                    break;

                case FunctionItem.ChangeConfig:
                    menu = _profileMenu;
                    break;

                case FunctionItem.MultiMedia:
                    menu = _multiMediaMenu;
                    break;

                case FunctionItem.Shortcut:
                    menu = _shortcutMenu;
                    break;

                case FunctionItem.Disable:
                    SetButtonDisable();
                    break;

                case FunctionItem.FnFunction:
                    SetButtonFnFunction();
                    break;

                case FunctionItem.RunProgram:
                    menu = _programMenu;
                    break;

                case FunctionItem.Text:
                    menu = _textMenu;
                    break;

                case FunctionItem.Digitizer:
                    menu = _digitizerMenu;
                    break;
                case FunctionItem.Advance:
                    menu = _advanceMenu;
                    break;

            }

            // 350 is the function list (174) plus the detail column (176). ReLoad is called after
            // Navigate so the menu refreshes for fm.CurrentButton.
            if (menu != null)
            {
                AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 350, 200, GridColumnWidthScale_Completed);

                frameDetailMenu.Navigate(menu);
                menu.ReLoad();
            }
            else
            {
                // Without a menu the detail column is cut off and the frame shows an empty
                // MenuBase, so no earlier menu stays visible.
                AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 174, 200, GridColumnWidthScale_Completed);
                frameDetailMenu.Navigate(new MenuBase());
            }
        }



        private void SetKeyButtonDefault()
        {
            // Builds the default setting for fm.CurrentButton and sends it only when it differs
            // from the current one. ParmOld is copied before anything changes so
            // KeyButtonFunctionChanged can compare old and new.
            KeyButtonParamBase newKeyPac = null;
            KeyButtonParamBase ParmOld = new KeyButtonParamBase(fm);
            ParmOld.Copy(fm.CurrentButton);

            int iFnLayer = fm.sel_fn_layer;

            int id = fm.CurrentButton.ID;

            // Keyboards choose the default set by their IsMacMode flag, and mice by whether the Fn
            // layer (sel_fn_layer other than 0) is active.
            bool IsMacModeOrFnKey;
            // 鼠标参数是没有 isMacMode 这个值了，直到目前范围所有鼠标都是没有 MacMode 的，IKeyboard 无法匹配，于是需要这样分开写
            if ( fm is IKeyboard )
            {
                IsMacModeOrFnKey = (fm as IKeyboard).IsMacMode;
            }
            else
            {
                IsMacModeOrFnKey = iFnLayer != 0;
            }

            ProfileKeyButtonParam profabp = fm.ProfileDefalut.GetDefaultKeyButtonParam( id, IsMacModeOrFnKey );

            if (fm.DevType == DeviceType.Mouse)
            {
                // The default is rebuilt as the type that matches the device, with the original
                // ID, the default's key id, function id and data, and the Fn-layer flag.
                newKeyPac = new ButtonParam(id, profabp.KeyId, profabp.FunctionId, profabp.Data, fm, false, iFnLayer != 0);
            }
            else if (fm.DevType == DeviceType.Keyboard)
            {
                newKeyPac = new KeyParam(id, profabp.KeyId, profabp.FunctionId, profabp.Data, fm, false, iFnLayer != 0);
            }

            // Does nothing when the device type is neither mouse nor keyboard, or when the button
            // already has its default. KeyButtonFunctionChanged runs only when
            // SetKeyButtonFunction reports success.
            if ((newKeyPac != null) && (!newKeyPac.Compare(fm.CurrentButton)) )
            {
                if (fm.SetKeyButtonFunction(newKeyPac, true))
                {
                    // 菜单需要更新内存中的数据，不然会更新到设备中
                    KeyButtonFunctionChanged( newKeyPac, ParmOld );
                }
            }
        }

        private void SetButtonSwitchLed()
        {
            // The LED function is function id 30 with five zero data bytes, marked custom and
            // named with the localized LED text. It is sent only if it differs from the current
            // setting.
            KeyButtonParamBase newParm = new KeyButtonParamBase(fm);
            KeyButtonParamBase ParmOld = new KeyButtonParamBase(fm);
            ParmOld.Copy(fm.CurrentButton);

            newParm.ID = fm.CurrentButton.ID;
            newParm.KeyId = fm.CurrentButton.KeyId;
            newParm.IsCustom = true;
            newParm.Name = LangLibrary.Language.GetText(LangKey.FunctionLed);
            newParm.Data = new byte[5];
            newParm.FunctionId = 30;

            if (!newParm.Compare(fm.CurrentButton))
            {
                if (fm.SetKeyButtonFunction(newParm, true))
                {
                    // 菜单需要更新内存中的数据，不然会更新到设备中
                    KeyButtonFunctionChanged( newParm, ParmOld );
                }
            }
        }

        private void SetButtonDisable()
        {
            // Disable keeps the button's current five data bytes but sets the function id to the
            // byte value of FunctionItem.Default, with the name from GetKeyString(0).
            KeyButtonParamBase newParm = new KeyButtonParamBase(fm);
            KeyButtonParamBase ParmOld = new KeyButtonParamBase(fm);
            ParmOld.Copy( fm.CurrentButton );


            newParm.ID = fm.CurrentButton.ID;
            newParm.KeyId = fm.CurrentButton.KeyId;
            newParm.IsCustom = true;
            newParm.Name = $"{((IInputDevice)fm).GetKeyString(0)}";
            // BlockCopy needs at least five bytes in both arrays; it throws when either Data array
            // is null or shorter.
            Buffer.BlockCopy(fm.CurrentButton.Data, 0, newParm.Data, 0, 5);
            newParm.FunctionId = (byte)FunctionItem.Default;

            if (!newParm.Compare(fm.CurrentButton))
            {
                if (fm.SetKeyButtonFunction(newParm, true))
                {
                    // 菜单需要更新内存中的数据，不然会更新到设备中
                    KeyButtonFunctionChanged(newParm, ParmOld);
                }
            }
        }

        private void SetButtonFnFunction()
        {
            // The Fn function uses FunctionItem.FnFunction as its function id. Its first data byte
            // is 0x4d for a mouse and 0x40 for a keyboard, and the other four bytes are zero.
            KeyButtonParamBase newParm = new KeyButtonParamBase(fm);
            KeyButtonParamBase ParmOld = new KeyButtonParamBase(fm);
            ParmOld.Copy(fm.CurrentButton);

            newParm.ID = fm.CurrentButton.ID;
            newParm.KeyId = fm.CurrentButton.KeyId;
            newParm.IsCustom = true;
            newParm.Name = LangLibrary.Language.GetText(LangKey.FunctionFnKey);
            newParm.Data = new byte[5];

            if (fm.DevType == DeviceType.Mouse)
            {
                newParm.Data[0] = 0x4d;
            }
            else if (fm.DevType == DeviceType.Keyboard)
            {
                newParm.Data[0] = 0x40;
            }

            newParm.FunctionId = (byte)FunctionItem.FnFunction;

            if (!newParm.Compare(fm.CurrentButton))
            {
                if (fm.SetKeyButtonFunction(newParm, true))
                {
                    // 菜单需要更新内存中的数据，不然会更新到设备中
                    KeyButtonFunctionChanged(newParm, ParmOld);
                }
            }
        }



        // 产品按钮收合
        private void btnExtand_Click(object sender, RoutedEventArgs e)
        {
            // Expands the left key list to 174 over 200 ms and hides the expand button, which
            // btnContract_Click shows again.
            AnimationEffect.GridColumnWidthScale(gdMain.ColumnDefinitions[0], 174, 200, GridColumnWidthScale_Completed);
            btnExtand.Visibility = Visibility.Hidden;
        }

        private void btnContract_Click(object sender, RoutedEventArgs e)
        {
            // Collapses the left key list to 0, and shows btnExtand so the user can bring it back.
            AnimationEffect.GridColumnWidthScale(gdMain.ColumnDefinitions[0], 0, 200, GridColumnWidthScale_Completed);
            btnExtand.Visibility = Visibility.Visible;
        }

        public void GridColumnWidthScale_Completed(object sender, EventArgs e)
        {
            // Runs when a width animation ends. It detaches itself so handlers do not pile up on
            // the clock group, then writes the animation's To value into the column's Width so the
            // column keeps its end width. It expects the first child timeline to be a
            // GridLengthAnimation aimed at a ColumnDefinition; the cast throws otherwise.
            ClockGroup cg = sender as ClockGroup;
            if (cg != null)
            {
                cg.Completed -= GridColumnWidthScale_Completed;

                GridLengthAnimation gla = (GridLengthAnimation)(cg.Children[0].Timeline);
                ColumnDefinition cd = Storyboard.GetTarget(gla) as ColumnDefinition;
                cd.Width = gla.To;
            }
        }

        //切换页面前后层
        //正式版
        private void btnNormalMode_Click(object sender, RoutedEventArgs e)
        {

            // fm.sel_fn_layer is read by nearly every handler on the page to choose between
            // ObscKeyButtons and ObscFnKeyButtons, so it is set first.
            fm.sel_fn_layer = 0;
            btnTip.Visibility = Visibility.Hidden;
            // Re-enables the Fn entry that the Fn layer turned off. Key-specific limits are
            // applied again when a key is selected.
            this.listBtnFuncData[(int)FunctionItem.FnFunction].IsEnabled = true;
            gdConfigArea.Visibility = Visibility.Visible;
            SetFrontSideButtonState(true);
            if (pageProduct != null)
                pageProduct.FnModeChanged(PageProduct.PAGE_MODE.Normal);
            // Rebinds to the normal-layer collection. Clearing the source first makes the ListView
            // drop its old items and any selection.
            lvDistribution.ItemsSource = null;
            lvDistribution.ItemsSource = (fm.sel_fn_layer == 0) ? fm.ObscKeyButtons : fm.ObscFnKeyButtons;
            // The swapped collection may still hold heights from an earlier filter, so the combo
            // box filter is applied again: custom rows, or every row when index 0 is chosen, get a
            // height of 36.
            int iSelectedIndex = cmbbDistribution.SelectedIndex;
            foreach (KeyButtonParamBase item in (fm.sel_fn_layer == 0 ? fm.ObscKeyButtons : fm.ObscFnKeyButtons))
            {
                item.ItemHight = (item.IsCustom || iSelectedIndex == 0) ? 36 : 0;
            }

            // The default/custom area is offered only on the normal layer.
            bdConfigArea.Visibility = Visibility.Visible;
        }

        private void btnFnMode_Click(object sender, RoutedEventArgs e)
        {
            // Switches the whole page to the Fn layer: the list binds to ObscFnKeyButtons, the
            // drawing shows Fn mode, and the Fn and key-binding entries are turned off.
            fm.sel_fn_layer = 1;
            btnTip.Visibility = Visibility.Visible;
            this.listBtnFuncData[(int)FunctionItem.FnFunction].IsEnabled = this.listBtnFuncData[(int)FunctionItem.KeyBinding].IsEnabled = false;
            SetFrontSideButtonState(false);
            // The default/custom choice is not offered on the Fn layer, so the config area is
            // hidden.
            gdConfigArea.Visibility = Visibility.Hidden;
            if (pageProduct != null)
                pageProduct.FnModeChanged(PageProduct.PAGE_MODE.Fn);
            lvDistribution.ItemsSource = null;
            lvDistribution.ItemsSource = (fm.sel_fn_layer == 0) ? fm.ObscKeyButtons : fm.ObscFnKeyButtons;
            int iSelectedIndex = cmbbDistribution.SelectedIndex;
            foreach (KeyButtonParamBase item in (fm.sel_fn_layer == 0 ? fm.ObscKeyButtons : fm.ObscFnKeyButtons))
            {
                item.ItemHight = (item.IsCustom || iSelectedIndex == 0) ? 36 : 0;
            }

            bdConfigArea.Visibility = Visibility.Hidden;
        }

        private void SetFrontSideButtonState(bool bFront)
        {
            // The active layer button gets the theme colors and is disabled so it cannot be
            // clicked again; the other one is shown in dark grey with white text and stays
            // clickable.
            if (bFront)
            {
                btnNormalMode.Background = new SolidColorBrush(Global.COLOR_THEME);
                btnNormalMode.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                btnFnMode.Background = new SolidColorBrush(Color.FromRgb(33, 33, 33));
                btnFnMode.Foreground = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                btnNormalMode.IsEnabled = false;
                btnFnMode.IsEnabled = true;
            }
            else
            {
                btnNormalMode.Background = new SolidColorBrush(Color.FromRgb(33, 33, 33));
                btnNormalMode.Foreground = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                btnFnMode.Background = new SolidColorBrush(Global.COLOR_THEME);
                btnFnMode.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                btnNormalMode.IsEnabled = true;
                btnFnMode.IsEnabled = false;
            }
        }


        // 产品窗口滑动事件
        private void UIElement_OnMouseMove(object sender, MouseEventArgs e)
        {
            // Dragging with the left button pressed scrolls the picture horizontally. delta is the
            // press X minus the current X: with a press at 200 and the pointer now at 150, delta
            // is 50, so the offset grows by 50 and the picture follows the pointer to the left.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var obj = sender as Frame;

                double delta;

                var position = e.MouseDevice.GetPosition((IInputElement)obj);

                //点击的点与当前点的差值，即滑动的偏移量
                // 如果滑动偏移是正数向右滑动
                // 如果为负数向左滑动

                delta = _clickPoint.X - position.X;

                // 当前可滚动的偏移量 = 当前偏移量 +点击的点与当前点的差值
                scvProduct.ScrollToHorizontalOffset(scvProduct.HorizontalOffset + delta);
            }
        }

        // 记录鼠标点击时的位置
        private void Content_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Records the press position relative to the frame as the starting point for the drag
            // in UIElement_OnMouseMove.
            _clickPoint = e.GetPosition((Frame)sender);
        }

        // 松开鼠标后的处理事件
        private void Content_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void frameLedEffect_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void frameLedEffect_MouseEnter(object sender, MouseEventArgs e)
        {
        }
    }
}
