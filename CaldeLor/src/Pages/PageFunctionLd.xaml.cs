/*
 * Connects three things: a list of the device's buttons (lvDistribution), a list of fourteen
 * function types (lvBtnFunction), and a detail frame that shows one of several menu pages built in
 * advance. A button is selected either in the list or by clicking it in the product picture
 * (pageProduct); it then becomes fm.CurrentButton, and its IconID preselects an entry in the
 * function list. Some functions apply at once (default, LED switch, disable, Fn); the others open
 * a detail menu. Every applied change ends in KeyButtonFunctionChanged, which updates the
 * Default/Custom state and the picture. The Normal and Fn buttons switch fm.sel_fn_layer and
 * rebind the button list, animated grid columns slide the panels open and closed, and handlers are
 * attached on Loaded and removed on Unloaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Threading;
using UiLibrary;
using LangLibrary;
using ToolLibrary;
using CaldeLor.Pages.FunctionMenu;
using CaldeLor.Pages.Keyboard;
using BelteTor;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageFunctionLd.xaml 的交互逻辑
    /// </summary>
    public partial class PageFunctionLd : PageFunction
    {
        /// <summary>
        /// The function list in the order LanguageChanged builds it; the list is indexed by these values.
        /// </summary>
        private enum FunctionItem
        {
            DEFAULT, WINDOWKEY, MOUSE, DPI, MACRO, SWITCHLED, PROFILE, MULTIMEDIA, SHORTCUT, DISABLE, FN, PROGRAM, TEXT, DIGITIZER, ADVANCE
        }

        #region 变量
        /// <summary>
        /// Width that a sliding column opens to when only the function list is shown. It equals the
        /// 174-pixel column that holds gdFunction in the markup. The same width is used for the
        /// distribution panel in gdMain.
        /// </summary>
        private const double FUNCTION_MENU_WIDTH = 174;
        /// <summary>
        /// Width of the sliding column when a detail menu is shown. The first 174 pixels hold the
        /// function list, which leaves 176 for frameDetailMenu.
        /// </summary>
        private const double DETAIL_MENU_WIDTH = 350;
        /// <summary>
        /// Duration argument passed to every AnimationEffect.GridColumnWidthScale call on this
        /// page, so all panel slides take the same time.
        /// </summary>
        private const double COLUMN_ANIMATION_DURATION = 200;

        /// <summary>
        /// The detail menus are built once in InitPage and reused for every button. SetDetailMenu
        /// navigates frameDetailMenu to one of them and calls ReLoad, so the menu shows whichever
        /// button is current.
        /// </summary>
        private MenuKeyboardLd _kbdMenu = null;
        private MenuButton _btnMenu = null;
        private MenuDpi _dpiMenu = null;
        private MenuMacro _macroMenu = null;
        private MenuProfile _profileMenu = null;
        private MenuProgram _programMenu = null;
        private MenuMultiMedia _multiMediaMenu = null;
        private MenuShortcut _shortcutMenu = null;
        private MenuText _textMenu = null;
        private MenuDigitizer _digitizerMenu = null;
        private MenuAdvance _advanceMenu = null;

        /// <summary>
        /// Profile configuration page shown in framProfile. It is created once in InitPage with the
        /// same window and fm as the menus.
        /// </summary>
        private PageProfileConfig _profileConfigPage = null;
        /// <summary>
        /// Picture of the device shown in frameProduct. InitPage creates a PageMouse or
        /// PageKeyboard depending on fm.DevType. Most handlers call into it to reload button info,
        /// mark the selected key, or switch its layer view.
        /// </summary>
        private PageProduct pageProduct = null;

        /// <summary>
        /// Data context of the Default and Custom radio buttons. Its RadioModeChanged event is
        /// handled by the one-argument RaidoModeChanged. Code here also sets Mode directly after a
        /// profile change or a function change.
        /// </summary>
        private UserMode _fuctionMode = new UserMode();
        /// <summary>
        /// 功能按键列表
        /// </summary>
        private List<MenuItemData> _listBtnFuncData = new List<MenuItemData>();
        /// <summary>
        /// Items of lvBtnFunction, rebuilt by LanguageChanged with IDs 0 to 13 that equal their
        /// positions. The normal/Fn buttons and the selected key toggle entry 10. The setter raises
        /// a property change, so bindings notice when the whole list is replaced.
        /// </summary>
        public List<MenuItemData> listBtnFuncData
        {
            get
            {
                return _listBtnFuncData;
            }
            set
            {
                _listBtnFuncData = value;
                this.NotifyPropertyChanged("listBtnFuncData");
            }
        }

        /// <summary>
        /// Cleared while the pointer is over a button in the product picture. The tunnelling
        /// PreviewMouseDown on gdFrame runs before the button's own click, so without this flag a
        /// click on a button would first clear the selection that the click is about to set.
        /// </summary>
        private bool _isMouseClickEnable = true;
        /// <summary>
        /// Language last applied by LanguageChanged. It starts at LanguageIndex.MAX, so the first
        /// call with any other LangId takes the full rebuild path instead of the light refresh.
        /// </summary>
        private LanguageIndex _langIndex = LanguageIndex.MAX;
        /// <summary>
        /// Cast of _mainWnd for the menu and page constructors. The result is null if _mainWnd is
        /// not a MainWindow.
        /// </summary>
        private MainWindow _mainWindow
        {
            get
            {
                return this._mainWnd as MainWindow;
            }
        }
        #endregion

        #region 构造
        /// <summary>
        /// 构造
        /// </summary>
        public PageFunctionLd(MainWindow mainWindow, DeviceBase device)
        {
            // InitializeComponent creates the named controls. InitParam then receives the window
            // and device before InitPage runs, and InitPage uses fm and _mainWindow throughout.
            this.InitializeComponent();

            InitParam(mainWindow, device);
            InitPage();

            // Subscriptions are made on Loaded and undone on Unloaded, so a page that has left the
            // visual tree stops reacting to the shared static events below.
            this.Loaded += PageFunction_Loaded;
            this.Unloaded += PageFunction_Unloaded;
        }

        /// <summary>
        /// 页面加载
        /// </summary>
        void PageFunction_Loaded(object sender, RoutedEventArgs e)
        {
            // Both run on every load. When the page is reloaded with the same language,
            // LanguageChanged only re-reads the parameters and clears the button selection.
            // Because it runs before the SelectionChanged handlers are attached, its own index
            // changes trigger none of them on load.
            LanguageChanged();
            ThemeChanged();


            // PageProduct, MenuBase, ControlEventSetter and Global events are reached through the
            // type, so they are static. Every loaded page instance receives them, which is why
            // each one has a matching removal in PageFunction_Unloaded.
            PageProduct.keyButtonClick += new PageProduct.ButtonClickEvent(KeyButton_Click);
            PageProduct.ButtonMouseEnter += Chkb_MouseEnter;
            PageProduct.ButtonMouseLeave += Chkb_MouseLeave;
            MenuBase.KeyButtonFunctionChanged += KeyButtonFunctionChanged;
            _fuctionMode.RadioModeChanged += RaidoModeChanged;
            cmbbDistribution.SelectionChanged += CmbbDistribution_SelectionChanged;
            lvDistribution.SelectionChanged += LvDistribution_SelectionChanged;
            // ControlEventSetter's list events are shared by any list that routes through it. The
            // handlers for them check the sender or the layout before acting.
            ControlEventSetter.lvDiscription_PreviewMouseLeftButtonDown += LvDefault_PreviewMouseLeftButtonDown;
            lvBtnFunction.SelectionChanged += LvBtnFunction_SelectionChanged;
            // Together with the PreviewMouseDown wired in the markup, a click in the picture area
            // deselects the button and closes the sliding column. The preview handler respects
            // _isMouseClickEnable; this bubbling one does not check it.
            this.gdFrame.MouseDown += FrameMouse_MouseDown;
            this.frameDetailMenu.Navigating += FrameDetailMenu_Navigating;
            scvProduct.PreviewMouseWheel += ScvProduct_PreviewMouseWheel;
            // The handler wraps its work in Dispatcher.Invoke, so it runs on the page's thread
            // whichever thread raises the event.
            fm.ProfileSelectedChanged += ProfileSelectedChanged;
            Global.LanguageChanged += new Global.LanguageSelectChangedEvent(LanguageChanged);
            Global.ThemeChanged += new Global.ThemeChangedEvent(ThemeChanged);
            ControlEventSetter.lvBtnFuncMouseButtonEvent += LvMouseLeftButtonDownEvent;
        }

        /// <summary>
        /// 页面卸载
        /// </summary>
        void PageFunction_Unloaded(object sender, RoutedEventArgs e)
        {
            // A new delegate with the same target and method compares equal to the one added in
            // PageFunction_Loaded, so this removes that handler.
            PageProduct.keyButtonClick -= new PageProduct.ButtonClickEvent(KeyButton_Click);
            PageProduct.ButtonMouseEnter -= Chkb_MouseEnter;
            PageProduct.ButtonMouseLeave -= Chkb_MouseLeave;
            MenuBase.KeyButtonFunctionChanged -= KeyButtonFunctionChanged;
            _fuctionMode.RadioModeChanged -= RaidoModeChanged;
            cmbbDistribution.SelectionChanged -= CmbbDistribution_SelectionChanged;
            lvDistribution.SelectionChanged -= LvDistribution_SelectionChanged;
            ControlEventSetter.lvDiscription_PreviewMouseLeftButtonDown -= LvDefault_PreviewMouseLeftButtonDown;
            lvBtnFunction.SelectionChanged -= LvBtnFunction_SelectionChanged;
            this.gdFrame.MouseDown -= FrameMouse_MouseDown;
            this.frameDetailMenu.Navigating -= FrameDetailMenu_Navigating;
            this.scvProduct.PreviewMouseWheel -= ScvProduct_PreviewMouseWheel;
            // fm is checked for null before its event is unsubscribed.
            if (fm != null)
            {
                fm.ProfileSelectedChanged -= ProfileSelectedChanged;
            }
            Global.LanguageChanged -= new Global.LanguageSelectChangedEvent(LanguageChanged);
            Global.ThemeChanged -= new Global.ThemeChangedEvent(ThemeChanged);
            ControlEventSetter.lvBtnFuncMouseButtonEvent -= LvMouseLeftButtonDownEvent;
        }





        /// <summary>
        /// Handles mouse button events that ControlEventSetter forwards for lvBtnFunction. With no
        /// function selected, it closes the sliding column. Otherwise, on the release half of a
        /// click, it applies the four immediate functions through SetDetailMenu. Clicking an item
        /// that is already selected raises no SelectionChanged, so this is how re-clicking, say,
        /// Default on another button still takes effect.
        /// </summary>
        public void LvMouseLeftButtonDownEvent(object sender, MouseButtonEventArgs e)
        {
            ListView lv = sender as ListView;
            // The event is shared with other lists, so anything not sent by lvBtnFunction is
            // ignored.
            if (null == lv || lv != lvBtnFunction)
            {
                return;
            }
            int functionSel = lv.SelectedIndex;
            if (-1 == functionSel)
            {
                AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 0, COLUMN_ANIMATION_DURATION, GridColumnWidthScale_Completed);
                return;
            }
            // A button must be selected. Its KeyId is read from fm.ObscKeyButtons at the list's
            // index.
            if (-1 == lvDistribution.SelectedIndex)
            {
                return;
            }
            int keyId = fm.ObscKeyButtons[lvDistribution.SelectedIndex].KeyId;
            // Only the released state acts, so a full press and release applies the function once.
            if (e.ButtonState != MouseButtonState.Pressed)
            {
                // Functions with a detail menu are opened on selection in SetBtnFunctionItem. Only
                // the four functions that apply at once are handled here.
                switch (functionSel)
                {
                    case (int)FunctionItem.DEFAULT:
                    case (int)FunctionItem.SWITCHLED:
                    case (int)FunctionItem.DISABLE:
                    case (int)FunctionItem.FN:
                        SetDetailMenu(functionSel, keyId);
                        break;
                    default:
                        break;
                }
            }
        }












        /// <summary>
        /// Only new navigations are allowed in frameDetailMenu. Back, forward and refresh are
        /// cancelled, so the frame shows only what SetDetailMenu last chose.
        /// </summary>
        private void FrameDetailMenu_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (e.NavigationMode != NavigationMode.New)
            {
                e.Cancel = true;
            }
        }




        /// <summary>
        /// Raised by the product picture when the pointer enters one of its buttons. Clearing the
        /// flag keeps scvProduct_PreviewMouseDown from undoing the selection that the button's
        /// click is about to make.
        /// </summary>
        private void Chkb_MouseEnter(object sender, MouseEventArgs e)
        {
            _isMouseClickEnable = false;
        }

        /// <summary>
        /// Leaving a picture button lets clicks on empty picture space deselect again.
        /// </summary>
        private void Chkb_MouseLeave(object sender, MouseEventArgs e)
        {
            _isMouseClickEnable = true;
        }

        /// <summary>
        /// Bubbling MouseDown on gdFrame. It deselects the button list and slides the sub-column
        /// shut. If a button was selected, the -1 also runs LvDistribution_SelectionChanged, which
        /// clears the key state in pageProduct.
        /// </summary>
        private void FrameMouse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            lvDistribution.SelectedIndex = -1;
            AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 0, COLUMN_ANIMATION_DURATION, GridColumnWidthScale_Completed);
        }

        /// <summary>
        /// 设备页面区域鼠标按下
        /// </summary>
        private void scvProduct_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Skipped while the pointer is over a picture button, so clicking a button goes
            // straight to KeyButton_Click.
            if (_isMouseClickEnable)
            {
                lvDistribution.SelectedIndex = -1;

                AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 0, COLUMN_ANIMATION_DURATION, GridColumnWidthScale_Completed);
            }
        }

        /// <summary>
        /// 语言切换改变
        /// </summary>
        public override void LanguageChanged()
        {
            // Chooses between a light refresh and a full rebuild by comparing
            // LangLibrary.Language.LangId with _langIndex. The page calls this from Loaded and
            // from Global.LanguageChanged.
            BelteTor.IInputDevice mDevice = this.fm as BelteTor.IInputDevice;
            if (_langIndex == LangLibrary.Language.LangId)
            {//用于设备插拔处理
             //此处不能从新构建btn功能列表，会导致选中项丢失,用于设备插拔处理
                mDevice.GetFunctionParam();

                // The picture's labels and button info are reloaded from the freshly read
                // parameters. The button list is deselected and the column width is set to 0
                // directly, without animating.
                this.pageProduct.RefreshLabel(fm);
                this.pageProduct.InitButtonInfo(fm);

                lvDistribution.SelectedIndex = -1;
                gdSub.ColumnDefinitions[0].Width = new GridLength(0);
                return;
            }
            // Store the language so that the next call with the same one takes the light path
            // above.
            _langIndex = LangLibrary.Language.LangId;
            btnTip.ToolTip = LangLibrary.Language.GetText(LangKey.LBKEY19);
            lbDistribution.Content = LangLibrary.Language.GetText(LangKey.LBKEY20);
            lbProfile.Content = LangLibrary.Language.GetText(LangKey.LBKEY103);
            // Mice and keyboards use different texts for this label and for the two combo items
            // below.
            if (this.fm.DevType == DeviceType.MOUSE)
            {
                lbKeyConfig.Content = LangLibrary.Language.GetText(LangKey.LBKEY98);
            }
            else
            {
                lbKeyConfig.Content = LangLibrary.Language.GetText(LangKey.LBKEY99);
            }
            chkbxDefault.Content = LangLibrary.Language.GetText(LangKey.LBKEY2);
            chkbxCustom.Content = LangLibrary.Language.GetText(LangKey.LBKEY3);


            btnNormalMode.Content = LangLibrary.Language.GetText(LangKey.LBKEY17);
            btnFnMode.Content = LangLibrary.Language.GetText(LangKey.LBKEY18);

            // Keep the combo's index across the rebuild. A -1 (first load) becomes 0, so item 0,
            // which shows every button row (see CmbbDistribution_SelectionChanged), is chosen
            // initially.
            int selected = cmbbDistribution.SelectedIndex;
            if (selected < 0)
            {
                selected = 0;
            }
            List<string> items = new List<string>();
            if (this.fm.DevType == DeviceType.MOUSE)
            {
                items.Add(LangLibrary.Language.GetText(LangKey.LBKEY111));
                items.Add(LangLibrary.Language.GetText(LangKey.LBKEY113));
            }
            else
            {
                items.Add(LangLibrary.Language.GetText(LangKey.LBKEY110));
                items.Add(LangLibrary.Language.GetText(LangKey.LBKEY112));
            }
            // Replacing ItemsSource drops the old selection, so the saved index is put back right
            // after.
            cmbbDistribution.ItemsSource = items;
            cmbbDistribution.SelectedIndex = selected;


            // The function list index is saved before rebuilding. Switches elsewhere cast a list
            // index straight to FunctionItem, and IconID is used as a list index, so each entry's
            // position must keep matching those values; the first MenuItemData argument is that
            // same position.
            selected = lvBtnFunction.SelectedIndex;
            List<MenuItemData> listBtnFuncData = new List<MenuItemData>();
            listBtnFuncData.Add(new MenuItemData(0, LangLibrary.Language.GetText(LangKey.LBKEY2), true));
            listBtnFuncData.Add(new MenuItemData(1, LangLibrary.Language.GetText(LangKey.LBKEY114), true));
            listBtnFuncData.Add(new MenuItemData(2, LangLibrary.Language.GetText(LangKey.LBKEY115), true));
            // Only the DPI entry (3) and the LED-switch entry (5) depend on fm: their third
            // argument is false when fm is null or lacks the feature. All other entries pass true.
            listBtnFuncData.Add(new MenuItemData(3, LangLibrary.Language.GetText(LangKey.LBKEY28), this.fm != null && this.fm.IsSupportDpi));
            listBtnFuncData.Add(new MenuItemData(4, LangLibrary.Language.GetText(LangKey.LBKEY34), true));
            listBtnFuncData.Add(new MenuItemData(5, LangLibrary.Language.GetText(LangKey.LBKEY116), this.fm != null && this.fm.IsSupportLed));
            listBtnFuncData.Add(new MenuItemData(6, LangLibrary.Language.GetText(LangKey.LBKEY117), true));
            listBtnFuncData.Add(new MenuItemData(7, LangLibrary.Language.GetText(LangKey.LBKEY118), true));
            listBtnFuncData.Add(new MenuItemData(8, LangLibrary.Language.GetText(LangKey.LBKEY119), true));
            listBtnFuncData.Add(new MenuItemData(9, LangLibrary.Language.GetText(LangKey.LBKEY120), true));
            listBtnFuncData.Add(new MenuItemData(10, LangLibrary.Language.GetText(LangKey.LBKEY122), true));
            listBtnFuncData.Add(new MenuItemData(11, LangLibrary.Language.GetText(LangKey.LBKEY167), true));
            listBtnFuncData.Add(new MenuItemData(12, LangLibrary.Language.GetText(LangKey.LBKEY148), true));
            listBtnFuncData.Add(new MenuItemData(13, LangLibrary.Language.GetText(LangKey.LBKEY123), true));
            // Assigned through the property, so the change notification fires for the new list.
            this.listBtnFuncData = listBtnFuncData;
            // The Black theme uses the plain *_Normal images and every other theme uses the
            // *_Light_Normal ones; hover images are the same for both. ThemeChanged repeats this
            // mapping on whatever list lvBtnFunction holds, so the two blocks must stay in step.
            if (Global.theme.Mode == ThemeColorIndex.Black)
            {
                foreach (MenuItemData data in this.listBtnFuncData)
                {
                    if (data.ID == 0)
                    {
                        data.SetImage("/Images/ButtonFunction/Default_Normal.png", "/Images/ButtonFunction/Default_Hover.png");
                    }
                    else if (data.ID == 1)
                    {
                        data.SetImage("/Images/ButtonFunction/KbFunction_Normal.png", "/Images/ButtonFunction/KbFunction_Hover.png");
                    }
                    else if (data.ID == 2)
                    {
                        data.SetImage("/Images/ButtonFunction/MouseFunction_Normal.png", "/Images/ButtonFunction/MouseFunction_Hover.png");
                    }
                    else if (data.ID == 3)
                    {
                        data.SetImage("/Images/ButtonFunction/DPI_Normal.png", "/Images/ButtonFunction/DPI_Hover.png");
                    }
                    else if (data.ID == 4)
                    {
                        data.SetImage("/Images/ButtonFunction/Macro_Normal.png", "/Images/ButtonFunction/Macro_Hover.png");
                    }
                    else if (data.ID == 5)
                    {
                        data.SetImage("/Images/ButtonFunction/ChangeLed_Normal.png", "/Images/ButtonFunction/ChangeLed_Hover.png");
                    }
                    else if (data.ID == 6)
                    {
                        data.SetImage("/Images/ButtonFunction/ChangeConfig_Normal.png", "/Images/ButtonFunction/ChangeConfig_Hover.png");
                    }
                    else if (data.ID == 7)
                    {
                        data.SetImage("/Images/ButtonFunction/MultiMedia_Normal.png", "/Images/ButtonFunction/MultiMedia_Hover.png");
                    }
                    else if (data.ID == 8)
                    {
                        data.SetImage("/Images/ButtonFunction/WindowsKey_Normal.png", "/Images/ButtonFunction/WindowsKey_Hover.png");
                    }
                    else if (data.ID == 9)
                    {
                        data.SetImage("/Images/ButtonFunction/Disable_Normal.png", "/Images/ButtonFunction/Disable_Hover.png");
                    }
                    else if (data.ID == 10)
                    {
                        data.SetImage("/Images/ButtonFunction/Fn_Normal.png", "/Images/ButtonFunction/Fn_Hover.png");
                    }
                    else if (data.ID == 11)
                    {
                        data.SetImage("/Images/ButtonFunction/RunProgram_Normal.png", "/Images/ButtonFunction/RunProgram_Hover.png");
                    }
                    else if (data.ID == 12)
                    {
                        data.SetImage("/Images/ButtonFunction/TextFunction_Normal.png", "/Images/ButtonFunction/TextFunction_Hover.png");
                    }
                    else if (data.ID == 13)
                    {
                        data.SetImage("/Images/ButtonFunction/Digitizer_Normal.png", "/Images/ButtonFunction/Digitizer_Hover.png");
                    }
                }
            }
            else
            {
                foreach (MenuItemData data in this.listBtnFuncData)
                {
                    if (data.ID == 0)
                    {
                        data.SetImage("/Images/ButtonFunction/Default_Light_Normal.png", "/Images/ButtonFunction/Default_Hover.png");
                    }
                    else if (data.ID == 1)
                    {
                        data.SetImage("/Images/ButtonFunction/KbFunction_Light_Normal.png", "/Images/ButtonFunction/KbFunction_Hover.png");
                    }
                    else if (data.ID == 2)
                    {
                        data.SetImage("/Images/ButtonFunction/MouseFunction_Light_Normal.png", "/Images/ButtonFunction/MouseFunction_Hover.png");
                    }
                    else if (data.ID == 3)
                    {
                        data.SetImage("/Images/ButtonFunction/DPI_Light_Normal.png", "/Images/ButtonFunction/DPI_Hover.png");
                    }
                    else if (data.ID == 4)
                    {
                        data.SetImage("/Images/ButtonFunction/Macro_Light_Normal.png", "/Images/ButtonFunction/Macro_Hover.png");
                    }
                    else if (data.ID == 5)
                    {
                        data.SetImage("/Images/ButtonFunction/ChangeLed_Light_Normal.png", "/Images/ButtonFunction/ChangeLed_Hover.png");
                    }
                    else if (data.ID == 6)
                    {
                        data.SetImage("/Images/ButtonFunction/ChangeConfig_Light_Normal.png", "/Images/ButtonFunction/ChangeConfig_Hover.png");
                    }
                    else if (data.ID == 7)
                    {
                        data.SetImage("/Images/ButtonFunction/MultiMedia_Light_Normal.png", "/Images/ButtonFunction/MultiMedia_Hover.png");
                    }
                    else if (data.ID == 8)
                    {
                        data.SetImage("/Images/ButtonFunction/WindowsKey_Light_Normal.png", "/Images/ButtonFunction/WindowsKey_Hover.png");
                    }
                    else if (data.ID == 9)
                    {
                        data.SetImage("/Images/ButtonFunction/Disable_Light_Normal.png", "/Images/ButtonFunction/Disable_Hover.png");
                    }
                    else if (data.ID == 10)
                    {
                        data.SetImage("/Images/ButtonFunction/Fn_Light_Normal.png", "/Images/ButtonFunction/Fn_Hover.png");
                    }
                    else if (data.ID == 11)
                    {
                        data.SetImage("/Images/ButtonFunction/RunProgram_Light_Normal.png", "/Images/ButtonFunction/RunProgram_Hover.png");
                    }
                    else if (data.ID == 12)
                    {
                        data.SetImage("/Images/ButtonFunction/TextFunction_Light_Normal.png", "/Images/ButtonFunction/TextFunction_Hover.png");
                    }
                    else if (data.ID == 13)
                    {
                        data.SetImage("/Images/ButtonFunction/Digitizer_Light_Normal.png", "/Images/ButtonFunction/Digitizer_Hover.png");
                    }
                }
            }
            // Bind the new list and restore the saved index. On first load that index is -1, so
            // nothing is selected.
            lvBtnFunction.ItemsSource = this.listBtnFuncData;
            lvBtnFunction.SelectedIndex = selected;

            // The button list's index is saved around GetFunctionParam and put back afterwards.
            // Then the picture reloads its button info from the new parameters.
            int distriSelected = lvDistribution.SelectedIndex;
            mDevice.GetFunctionParam();
            lvDistribution.SelectedIndex = distriSelected;
            this.pageProduct.InitButtonInfo(fm);
        }

        /// <summary>
        /// 主题切换改变
        /// </summary>
        protected override void ThemeChanged()
        {
            // Sets page brushes for the Black theme or the light one and re-applies the function
            // list images. The Normal/Fn button colours are set separately by
            // SetFrontSideButtonState.
            if (Global.theme.Mode == ThemeColorIndex.Black)
            {
                // Chained assignment: both labels share one brush instance.
                lbDistribution.Foreground = lbKeyConfig.Foreground = new SolidColorBrush(Global.COLOR_THEME);
                bdConfigArea.Background = new SolidColorBrush(Color.FromArgb(80, 0, 0, 0));
                chkbxDefault.Foreground = chkbxCustom.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                chkbxDefault.BorderBrush = chkbxCustom.BorderBrush = lbProfile.Foreground = new SolidColorBrush(Global.COLOR_THEME);
                // One semi-transparent brush is shared by the detail, function and distribution
                // panels.
                gdDetail.Background = gdFunction.Background = gdDistrubution.Background = new SolidColorBrush(Color.FromArgb(128, 26, 26, 26));
                gdProfile.Background = new SolidColorBrush(Color.FromRgb(33, 33, 33));
                lvDistribution.Foreground = lvBtnFunction.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                cmbbDistribution.Background = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                cmbbDistribution.Foreground = new SolidColorBrush(Global.COLOR_WHITE);

                btnTip.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                // btnTip.Tag receives a colour string alongside its brushes; the other theme
                // branch sets a lighter one.
                btnTip.Tag = @"#313131";
                btnTip.BorderBrush = new SolidColorBrush(Color.FromRgb(224, 224, 224));

                // Images are changed in place on the items already bound. The null check covers a
                // call made before LanguageChanged has set ItemsSource.
                List<MenuItemData> listBtnFuncData = lvBtnFunction.ItemsSource as List<MenuItemData>;
                if (listBtnFuncData != null)
                {
                    foreach (MenuItemData data in listBtnFuncData)
                    {
                        if (data.ID == 0)
                        {
                            data.SetImage("/Images/ButtonFunction/Default_Normal.png", "/Images/ButtonFunction/Default_Hover.png");
                        }
                        else if (data.ID == 1)
                        {
                            data.SetImage("/Images/ButtonFunction/KbFunction_Normal.png", "/Images/ButtonFunction/KbFunction_Hover.png");
                        }
                        else if (data.ID == 2)
                        {
                            data.SetImage("/Images/ButtonFunction/MouseFunction_Normal.png", "/Images/ButtonFunction/MouseFunction_Hover.png");
                        }
                        else if (data.ID == 3)
                        {
                            data.SetImage("/Images/ButtonFunction/DPI_Normal.png", "/Images/ButtonFunction/DPI_Hover.png");
                        }
                        else if (data.ID == 4)
                        {
                            data.SetImage("/Images/ButtonFunction/Macro_Normal.png", "/Images/ButtonFunction/Macro_Hover.png");
                        }
                        else if (data.ID == 5)
                        {
                            data.SetImage("/Images/ButtonFunction/ChangeLed_Normal.png", "/Images/ButtonFunction/ChangeLed_Hover.png");
                        }
                        else if (data.ID == 6)
                        {
                            data.SetImage("/Images/ButtonFunction/ChangeConfig_Normal.png", "/Images/ButtonFunction/ChangeConfig_Hover.png");
                        }
                        else if (data.ID == 7)
                        {
                            data.SetImage("/Images/ButtonFunction/MultiMedia_Normal.png", "/Images/ButtonFunction/MultiMedia_Hover.png");
                        }
                        else if (data.ID == 8)
                        {
                            data.SetImage("/Images/ButtonFunction/WindowsKey_Normal.png", "/Images/ButtonFunction/WindowsKey_Hover.png");
                        }
                        else if (data.ID == 9)
                        {
                            data.SetImage("/Images/ButtonFunction/Disable_Normal.png", "/Images/ButtonFunction/Disable_Hover.png");
                        }
                        else if (data.ID == 10)
                        {
                            data.SetImage("/Images/ButtonFunction/Fn_Normal.png", "/Images/ButtonFunction/Fn_Hover.png");
                        }
                        else if (data.ID == 11)
                        {
                            data.SetImage("/Images/ButtonFunction/RunProgram_Normal.png", "/Images/ButtonFunction/RunProgram_Hover.png");
                        }
                        else if (data.ID == 12)
                        {
                            data.SetImage("/Images/ButtonFunction/TextFunction_Normal.png", "/Images/ButtonFunction/TextFunction_Hover.png");
                        }
                        else if (data.ID == 13)
                        {
                            data.SetImage("/Images/ButtonFunction/Digitizer_Normal.png", "/Images/ButtonFunction/Digitizer_Hover.png");
                        }
                    }
                }
            }
            else
            {
                // Light theme: secondary-colour labels and light grey panels, the reverse of the
                // dark branch above.
                lbDistribution.Foreground = lbKeyConfig.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                bdConfigArea.Background = new SolidColorBrush(Color.FromRgb(224, 224, 224));
                chkbxDefault.Foreground = chkbxCustom.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                chkbxDefault.BorderBrush = chkbxCustom.BorderBrush = lbProfile.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                gdDetail.Background = gdFunction.Background = gdDistrubution.Background = new SolidColorBrush(Color.FromRgb(224, 224, 224));
                gdProfile.Background = new SolidColorBrush(Color.FromRgb(224, 224, 224));
                lvDistribution.Foreground = lvBtnFunction.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                cmbbDistribution.Background = new SolidColorBrush(Global.COLOR_WHITE);
                cmbbDistribution.Foreground = new SolidColorBrush(Color.FromRgb(49, 49, 49));

                btnTip.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                btnTip.Tag = @"#F0F0F0";
                btnTip.BorderBrush = new SolidColorBrush(Color.FromRgb(49, 49, 49));

                // Same item-by-item image update as the dark branch, using the *_Light_Normal
                // images.
                List<MenuItemData> listBtnFuncData = lvBtnFunction.ItemsSource as List<MenuItemData>;
                if (listBtnFuncData != null)
                {
                    foreach (MenuItemData data in listBtnFuncData)
                    {
                        if (data.ID == 0)
                        {
                            data.SetImage("/Images/ButtonFunction/Default_Light_Normal.png", "/Images/ButtonFunction/Default_Hover.png");
                        }
                        else if (data.ID == 1)
                        {
                            data.SetImage("/Images/ButtonFunction/KbFunction_Light_Normal.png", "/Images/ButtonFunction/KbFunction_Hover.png");
                        }
                        else if (data.ID == 2)
                        {
                            data.SetImage("/Images/ButtonFunction/MouseFunction_Light_Normal.png", "/Images/ButtonFunction/MouseFunction_Hover.png");
                        }
                        else if (data.ID == 3)
                        {
                            data.SetImage("/Images/ButtonFunction/DPI_Light_Normal.png", "/Images/ButtonFunction/DPI_Hover.png");
                        }
                        else if (data.ID == 4)
                        {
                            data.SetImage("/Images/ButtonFunction/Macro_Light_Normal.png", "/Images/ButtonFunction/Macro_Hover.png");
                        }
                        else if (data.ID == 5)
                        {
                            data.SetImage("/Images/ButtonFunction/ChangeLed_Light_Normal.png", "/Images/ButtonFunction/ChangeLed_Hover.png");
                        }
                        else if (data.ID == 6)
                        {
                            data.SetImage("/Images/ButtonFunction/ChangeConfig_Light_Normal.png", "/Images/ButtonFunction/ChangeConfig_Hover.png");
                        }
                        else if (data.ID == 7)
                        {
                            data.SetImage("/Images/ButtonFunction/MultiMedia_Light_Normal.png", "/Images/ButtonFunction/MultiMedia_Hover.png");
                        }
                        else if (data.ID == 8)
                        {
                            data.SetImage("/Images/ButtonFunction/WindowsKey_Light_Normal.png", "/Images/ButtonFunction/WindowsKey_Hover.png");
                        }
                        else if (data.ID == 9)
                        {
                            data.SetImage("/Images/ButtonFunction/Disable_Light_Normal.png", "/Images/ButtonFunction/Disable_Hover.png");
                        }
                        else if (data.ID == 10)
                        {
                            data.SetImage("/Images/ButtonFunction/Fn_Light_Normal.png", "/Images/ButtonFunction/Fn_Hover.png");
                        }
                        else if (data.ID == 11)
                        {
                            data.SetImage("/Images/ButtonFunction/RunProgram_Light_Normal.png", "/Images/ButtonFunction/RunProgram_Hover.png");
                        }
                        else if (data.ID == 12)
                        {
                            data.SetImage("/Images/ButtonFunction/TextFunction_Light_Normal.png", "/Images/ButtonFunction/TextFunction_Hover.png");
                        }
                        else if (data.ID == 13)
                        {
                            data.SetImage("/Images/ButtonFunction/Digitizer_Light_Normal.png", "/Images/ButtonFunction/Digitizer_Hover.png");
                        }
                    }
                }
            }
        }
        #endregion

        #region 页面功能
        /// <summary>
        /// 初始化
        /// </summary>
        private void InitPage()
        {
            // Runs once from the constructor, after InitParam. In order, it: sets themed button
            // images, hides the Extand and Tip buttons, shows the normal layer, binds the radios,
            // builds every menu, closes the sliding column, reads parameters, binds the button
            // list, creates the picture and profile pages, derives Default/Custom, and collapses
            // the distribution panel.
            IInputDevice mInput = this.fm as IInputDevice;
            // SetResourceReference works like a dynamic resource, so these images follow the theme
            // dictionary whenever it is swapped.
            btnContract.SetResourceReference(ImageButton.NormalImageProperty, @"Theme.Common.Contract.Normal");
            btnContract.SetResourceReference(ImageButton.HoverImageProperty, @"Theme.Common.Contract.Hover");
            btnContract.SetResourceReference(ImageButton.PressedImageProperty, @"Theme.Common.Contract.Normal");

            btnExtand.SetResourceReference(ImageButton.NormalImageProperty, @"Theme.Common.Extand.Normal");
            btnExtand.SetResourceReference(ImageButton.HoverImageProperty, @"Theme.Common.Extand.Hover");
            btnExtand.SetResourceReference(ImageButton.PressedImageProperty, @"Theme.Common.Extand.Normal");

            // btnExtand is made visible again by the btnContract_Click call at the end of this
            // method. btnTip is shown only in the Fn layer.
            btnExtand.Visibility = Visibility.Hidden;
            btnTip.Visibility = Visibility.Hidden;



            // The page always opens on the normal layer, with the Normal button highlighted and
            // disabled.
            SetFrontSideButtonState(true);
            this.chkbxDefault.DataContext = _fuctionMode;
            this.chkbxCustom.DataContext = _fuctionMode;

            _kbdMenu = new MenuKeyboardLd(this._mainWindow, fm);
            _btnMenu = new MenuButtonV1(this._mainWindow, fm);
            _dpiMenu = new MenuDpiJm(this._mainWindow, fm);
            _macroMenu = new MenuMacroJm(this._mainWindow, fm);
            _profileMenu = new MenuProfile(this._mainWindow, fm);
            _programMenu = new MenuProgram(this._mainWindow, fm);
            _multiMediaMenu = new MenuMultiMedia(this._mainWindow, fm);
            _shortcutMenu = new MenuShortcut(this._mainWindow, fm);
            _textMenu = new MenuText(this._mainWindow, fm);
            _digitizerMenu = new MenuDigitizer(this._mainWindow, fm);
            _advanceMenu = new MenuAdvance();

            // The sliding column starts closed until a button and a function are chosen.
            gdSub.ColumnDefinitions[0].Width = new GridLength(0);
            // GetFunctionParam runs before lvDistribution binds to fm.ObscKeyButtons and before
            // the picture page is built from fm.
            mInput.GetFunctionParam();
            lvDistribution.ItemsSource = this.fm.ObscKeyButtons;
            // Only MOUSE and KEYBOARD create a picture page. The calls on pageProduct that follow
            // expect one of these two types.
            if (this.fm.DevType == DeviceType.MOUSE)
            {
                pageProduct = new PageMouse(this._mainWindow, fm);
                // The scroll viewer's height depends on the device type: 500 for a mouse, 400 for
                // a keyboard.
                scvProduct.Height = 500;
            }
            else if (this.fm.DevType == DeviceType.KEYBOARD)
            {
                pageProduct = new PageKeyboard(fm);
                scvProduct.Height = 400;
            }
            pageProduct.FnModeChanged(PageProduct.PAGE_MODE.Normal);
            this.frameProduct.Navigate(pageProduct);

            _isMouseClickEnable = true;


            _profileConfigPage = new PageProfileConfig(this._mainWindow, fm);
            this.framProfile.Navigate(_profileConfigPage);



            // The initial radio state comes from the picture page: checkFunction returning true
            // selects Default, anything else selects Custom.
            _fuctionMode.Mode = (pageProduct.checkFunction() == true ? UserModeIndex.Default : UserModeIndex.Custom);
            // Called with null arguments, which the handler ignores. It animates the distribution
            // panel shut and shows btnExtand.
            btnContract_Click(null, null);
        }

        /// <summary>
        /// Scv鼠标滚动
        /// </summary>
        private void ScvProduct_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The wheel scrolls the picture sideways. A positive Delta (wheel forward) moves two
            // lines left, a negative one two lines right. Marking the event handled keeps
            // enclosing scrollers from also acting on it.
            ScrollViewer scv = sender as ScrollViewer;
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
        /// After a profile switch: re-read parameters, reload the picture, and recompute
        /// Default/Custom from checkFunction. Then run the two-argument RaidoModeChanged against
        /// the newly selected profile and return to the normal layer.
        /// </summary>
        private void ProfileSelectedChanged(Byte profileID, int selectedId, int oldId)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                IInputDevice mInput = fm as IInputDevice;
                mInput.GetFunctionParam();
                pageProduct.InitButtonInfo(fm);
                _fuctionMode.Mode = pageProduct.checkFunction() == true ?
                    UserModeIndex.Default : UserModeIndex.Custom;
                // The profile index is passed so that the comparison uses
                // fm.ObscProfiles[selectedId] instead of fm.CurrentProfile.
                RaidoModeChanged(_fuctionMode.Mode, selectedId);
                // Forces layer 0 after the switch, which rebinds the button list and resets row
                // heights.
                btnNormalMode_Click(null, null);
            }));
        }

        /// <summary>
        /// 功能模式改变
        /// </summary>
        private void RaidoModeChanged(UserModeIndex mode)
        {
            // Handler for the radio buttons. Default applies fm.SetFunctionDefault only if the
            // current profile's buttons differ from fm.ProfileDefalut (response time ignored).
            // Custom calls fm.SetFunctionBackup only if the profile still matches the default.
            // Choosing the mode the profile is already in changes nothing.
            IInputDevice mInput = this.fm as IInputDevice;
            ProfileBase profileCompare = fm.CurrentProfile;
            if (mode == UserModeIndex.Default)
            {
                if (false == profileCompare.CompareKeyButtonParamWithoutResponseTime(fm.ProfileDefalut))
                {
                    fm.SetFunctionDefault();
                    mInput.GetFunctionParam();
                    pageProduct.InitButtonInfo(fm);
                    btnNormalMode_Click(null, null);
                }
            }
            else
            {
                // ret stays 0 here, so only the comparison result decides whether the Custom
                // branch runs.
                int ret = 0;
                bool cmpDefault = profileCompare.CompareKeyButtonParamWithoutResponseTime(fm.ProfileDefalut);
                if (ret == 0 && cmpDefault == true)
                {
                    fm.SetFunctionBackup();
                    mInput.GetFunctionParam();
                    pageProduct.InitButtonInfo(fm);
                    btnNormalMode_Click(null, null);
                }
            }
        }

        /// <summary>
        /// 功能模式改变
        /// </summary>
        private void RaidoModeChanged(UserModeIndex mode, int selectedId)
        {
            // Same decision as the one-argument overload, but against fm.ObscProfiles[selectedId],
            // which must be a valid index. Instead of switching layers, it rebinds the button list
            // to the layer currently selected.
            IInputDevice mInput = this.fm as IInputDevice;
            ProfileBase profileCompare = fm.ObscProfiles[selectedId];
            if (mode == UserModeIndex.Default)
            {
                if (false == profileCompare.CompareKeyButtonParamWithoutResponseTime(fm.ProfileDefalut))
                {
                    fm.SetFunctionDefault();
                    mInput.GetFunctionParam();
                    // Clearing ItemsSource first makes the ListView rebuild its rows even when the
                    // same collection instance is assigned again.
                    lvDistribution.ItemsSource = null;
                    lvDistribution.ItemsSource = fm.sel_fn_layer == 0 ? fm.ObscKeyButtons : fm.ObscFnKeyButtons;
                    pageProduct.InitButtonInfo(fm);
                }
            }
            else
            {
                // As in the other overload, only cmpDefault decides whether the Custom branch
                // runs.
                int ret = 0;
                bool cmpDefault = profileCompare.CompareKeyButtonParamWithoutResponseTime(fm.ProfileDefalut);
                if (ret == 0 && cmpDefault == true)
                {
                    fm.SetFunctionBackup();
                    mInput.GetFunctionParam();
                    lvDistribution.ItemsSource = null;
                    lvDistribution.ItemsSource = fm.sel_fn_layer == 0 ? fm.ObscKeyButtons : fm.ObscFnKeyButtons;
                    pageProduct.InitButtonInfo(fm);
                }
            }
        }

        /// <summary>
        /// 按钮被单击
        /// </summary>
        private void KeyButton_Click(object sender, RoutedEventArgs e)
        {
            // Raised by the product picture. The sender's Tag holds a key id, which is matched
            // against KeyId in fm.ObscKeyButtons, and the matching row is selected and scrolled
            // into view. With no match, the selection is left as it was. The index found here is
            // used in either layer, so the normal and Fn collections are taken to share positions.
            int keyId = System.Convert.ToInt32((sender as CheckBox).Tag);
            int index = 0;
            foreach (KeyButtonParamBase btn in fm.ObscKeyButtons)
            {
                if (btn.KeyId == keyId)
                {
                    lvDistribution.SelectedIndex = index;
                    lvDistribution.ScrollIntoView(lvDistribution.SelectedItem);
                    break;
                }
                index++;
            }
        }
        #endregion

        #region 列表
        /// <summary>
        /// 配置方案改变
        /// </summary>
        private void CmbbDistribution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Row filter for the button list. Item 0 gives every row height 35. Item 1 keeps only
            // custom buttons: for example, a button with IsCustom false gets height 0 and
            // disappears. Only the collection of the active layer is touched.
            int selected = (sender as ComboBox).SelectedIndex;
            if (selected >= 0)
            {
                foreach (KeyButtonParamBase btn in fm.sel_fn_layer == 0 ? fm.ObscKeyButtons : fm.ObscFnKeyButtons)
                {
                    btn.ItemHight = selected == 0 || btn.IsCustom ? 35 : 0;
                }
            }
        }

        /// <summary>
        /// 列表选项移动
        /// </summary>
        public void LvDefault_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Preview click on the button list, forwarded by ControlEventSetter. When a function
            // is already selected, the sliding column reopens before the click changes the button:
            // 174 wide for the immediate functions, 350 for those with a detail menu. The check
            // reads gdFrame's Grid.Column.
            if (Grid.GetColumn(gdFrame) == 0)
            {
                int functionSel = lvBtnFunction.SelectedIndex;
                if (-1 != functionSel)
                {
                    switch (functionSel)
                    {
                        case (int)FunctionItem.DEFAULT:
                        case (int)FunctionItem.SWITCHLED:
                        case (int)FunctionItem.DISABLE:
                        case (int)FunctionItem.FN:
                            AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], FUNCTION_MENU_WIDTH, COLUMN_ANIMATION_DURATION, GridColumnWidthScale_Completed);
                            break;
                        default:
                            AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], DETAIL_MENU_WIDTH, COLUMN_ANIMATION_DURATION, GridColumnWidthScale_Completed);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 列表选项改变
        /// </summary>
        private void LvDistribution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Runs for user clicks and for code that sets SelectedIndex, including the -1 set by
            // the picture-area handlers.
            int distriSel = (sender as ListView).SelectedIndex;
            if (-1 == distriSel)
            {
                // Deselection passes -1 to pageProduct.SetKeyButtonState and animates the sliding
                // column shut.
                this.pageProduct.SetKeyButtonState(distriSel);
                AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], 0, COLUMN_ANIMATION_DURATION, GridColumnWidthScale_Completed);
                return;
            }

            // KeyId is read from the normal-layer collection at this index in both layers.
            int keyId = fm.ObscKeyButtons[distriSel].KeyId;
            // In the normal layer, the Fn entry (list index 10) is disabled for keys whose KeyId
            // is 10 to 13 and enabled for all others. For example, KeyId 12 disables it and KeyId
            // 14 enables it. In the Fn layer, btnFnMode_Click has already disabled it.
            if (fm.sel_fn_layer == 0)
            {
                if (keyId >= 10 && keyId <= 13)
                {
                    listBtnFuncData[10].IsEnabled = false;
                }
                else
                {
                    listBtnFuncData[10].IsEnabled = true;
                }
            }

            // CurrentButton is the object from the active layer's collection, so later in-place
            // copies update that row. Setting lvBtnFunction.SelectedIndex does not reach
            // SetBtnFunctionItem, because the pointer is not over that list, so SetBtnFunctionItem
            // is called explicitly.
            fm.CurrentButton = fm.sel_fn_layer == 0 ? fm.ObscKeyButtons[distriSel] : fm.ObscFnKeyButtons[distriSel];
            lvBtnFunction.SelectedIndex = fm.CurrentButton.IconID;
            SetBtnFunctionItem(distriSel, fm.CurrentButton.IconID);
            this.pageProduct.SetKeyButtonState(keyId);
        }
        #endregion


        /// <summary>
        /// Common follow-up to every function change: from the detail menus through the static
        /// MenuBase event, and from the four immediate setters below. It updates IsCustom and the
        /// row of CurrentButton, the Default/Custom state and the picture. If the key is currently
        /// pressed, it also hands over a virtual function built from the old setting.
        /// </summary>
        private void KeyButtonFunctionChanged(KeyButtonParamBase paramNew, KeyButtonParamBase paramOld)
        {
            IInputDevice mInput = this.fm as IInputDevice;

            // The combo index decides whether a non-custom row stays visible after the change.
            int selected = cmbbDistribution.SelectedIndex;

            if (fm.IsWelverenDevice)
            {
                //存在分层，将新的button参数与非分层的默认参数进行比较，判断新的功能修改模式是否是自定义模式
                KeyButtonUnit defaultButton = mInput.GetKeyDefaultFunction(paramNew.KeyId, 0);
                // Layer 0 is passed, so a button on either layer counts as custom whenever it
                // differs from the layer-0 default.
                paramNew.IsCustom = !(paramNew.Compare(defaultButton));
            }

            // Copying into the existing CurrentButton, rather than replacing it, updates the same
            // object the button list shows.
            fm.CurrentButton.Copy(paramNew);
            // The row stays visible if it is custom or if the combo shows everything. For example,
            // with combo index 1 and IsCustom false, the height becomes 0 and the row leaves the
            // filtered list.
            fm.CurrentButton.ItemHight = fm.CurrentButton.IsCustom == true || selected == 0 ?
                36 : 0;

            // Any custom button forces Custom. Otherwise Custom drops back to Default only if no
            // button in either layer is custom; an existing Default state is left alone.
            if (fm.CurrentButton.IsCustom == true)
            {
                _fuctionMode.Mode = UserModeIndex.Custom;
            }
            else
            {
                if (_fuctionMode.Mode == UserModeIndex.Custom)
                {
                    bool bStateDefault = true;
                    ObservableCollection<KeyButtonParamBase> obscKeyButtons = fm.ObscKeyButtons;
                    ObservableCollection<KeyButtonParamBase> obscFnKeyButtons = fm.ObscFnKeyButtons;
                    foreach (KeyButtonParamBase data in obscKeyButtons)
                    {
                        if (data.IsCustom == true)
                        {
                            bStateDefault = false;
                            break;
                        }
                    }
                    // If the normal layer already had a custom button, this loop stops at its
                    // first item.
                    foreach (KeyButtonParamBase data in obscFnKeyButtons)
                    {
                        if (bStateDefault == false)
                        {
                            break;
                        }
                        if (data.IsCustom == true)
                        {
                            bStateDefault = false;
                            break;
                        }
                    }
                    // For example, with IsCustom false on every button in both collections, the
                    // mode becomes Default.
                    this._fuctionMode.Mode = bStateDefault == true ?
                        UserModeIndex.Default : UserModeIndex.Custom;
                }
            }

            // Mark the changed key in the picture and show its new function there.
            this.pageProduct.SetKeyButtonState(paramNew.KeyId);
            this.pageProduct.FunctionChanged(fm.CurrentButton);

            // 鼠标键值按下的，需要下发虚拟功能到驱动
            if (mInput.IsPressed[paramNew.ID])
            {
                // A virtual function is built only when the old function is one of the types
                // listed. Vid and Pid are cast to uint, and the key's Fn state is read by
                // paramOld.ID.
                int deviceIndex = Global.SelectedDeviceId;
                if (paramOld.FunctionId == (int)FunctionItemType.MOUSE ||
                    paramOld.FunctionId == (int)FunctionItemType.DPI ||
                    paramOld.FunctionId == (byte)FunctionItemType.CHANGECONFIG ||
                    paramOld.FunctionId == (byte)FunctionItemType.SWITCHLEDEFFECT ||
                    paramOld.FunctionId == (byte)FunctionItemType.LCLICK_LOCK ||
                    paramOld.FunctionId == (int)FunctionItemType.MACRO ||
                    paramOld.FunctionId == (int)FunctionItemType.DISABLE ||
                    paramOld.FunctionId == (byte)FunctionItemType.TTANSLATE ||
                    paramOld.FunctionId == (byte)FunctionItemType.PROGRAM ||
                    paramOld.FunctionId == (byte)FunctionItemType.MULTIMEDIA ||
                    paramOld.FunctionId == (byte)FunctionItemType.WINDOWSLOCK ||
                    paramOld.FunctionId == (byte)FunctionItemType.WINDOWSMENU)
                {
                    // A mouse passes the first data byte of the old setting. A keyboard passes 0
                    // in that place. Any other device sends nothing.
                    if (this.fm is IMouse)
                    {
                        VirtualFunctionParam virtualFunc = MainWindow.GetVirtualFunctionParam(paramOld, (uint)this.fm.Vid, (uint)this.fm.Pid, paramOld.Data[0], mInput.KeyFnState[paramOld.ID], deviceIndex);
                        unsafe
                        {
                            // The address of the local virtualFunc is passed as an int together
                            // with DataSource.callbackFunc. That address is valid only while the
                            // call is running.
                            DataSource.SetMouseVirturalFunction((int)&virtualFunc, DataSource.callbackFunc);
                        }
                    }
                    else if (this.fm is IKeyboard)
                    {
                        VirtualFunctionParam virtualFunc = MainWindow.GetVirtualFunctionParam(paramOld, (uint)this.fm.Vid, (uint)this.fm.Pid, 0, mInput.KeyFnState[paramOld.ID], deviceIndex);
                        unsafe
                        {
                            DataSource.SetKeyboardVirturalFunction((int)&virtualFunc, DataSource.callbackFunc);
                        }
                    }
                }
            }
        }
        #region 按键功能列表
        /// <summary>
        /// 功能列表选项改变
        /// </summary>
        private void LvBtnFunction_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Acts only while the pointer is over the list. Index changes made in code by
            // LanguageChanged and LvDistribution_SelectionChanged therefore never apply or open
            // anything by themselves.
            ListView lvBtnFunction = sender as ListView;
            if (lvBtnFunction != null && lvBtnFunction.IsMouseOver)
            {
                int btnFunctionSel = lvBtnFunction.SelectedIndex;
                SetBtnFunctionItem(lvDistribution.SelectedIndex, btnFunctionSel);
            }
        }

        /// <summary>
        /// With no function selected, the column opens to the function list width. With a button
        /// selected, the immediate functions only size the column, because they are applied on
        /// mouse release in LvMouseLeftButtonDownEvent; every other function opens its detail menu
        /// through SetDetailMenu right away.
        /// </summary>
        private void SetBtnFunctionItem(int distriSel, int functionSel)
        {
            if (-1 == functionSel)
            {
                AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], FUNCTION_MENU_WIDTH, COLUMN_ANIMATION_DURATION, GridColumnWidthScale_Completed);
                return;
            }

            if (-1 != distriSel)
            {
                // Both callers pass lvDistribution.SelectedIndex as distriSel, so the two indexes
                // match here.
                int keyId = fm.ObscKeyButtons[lvDistribution.SelectedIndex].KeyId;
                switch (functionSel)
                {
                    case (int)FunctionItem.DEFAULT:
                    case (int)FunctionItem.SWITCHLED:
                    case (int)FunctionItem.DISABLE:
                    case (int)FunctionItem.FN:
                        AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], FUNCTION_MENU_WIDTH, COLUMN_ANIMATION_DURATION, GridColumnWidthScale_Completed);
                        break;
                    default:
                        SetDetailMenu(functionSel, keyId);
                        break;
                }
            }
        }

        /// <summary>
        /// 设置详情菜单
        /// </summary>
        private void SetDetailMenu(int id, int keyId)
        {
            // Each function either runs one of the four immediate setters or selects a reused menu
            // page. A menu opens the column to DETAIL_MENU_WIDTH. Anything else shrinks it to the
            // function list and clears the frame.
            MenuBase menuSub = null;
            switch ((FunctionItem)id)
            {
                case FunctionItem.DEFAULT://功能菜单默认
                    SetKeyButtonDefault();
                    break;
                case FunctionItem.WINDOWKEY://键盘功能
                    menuSub = _kbdMenu;
                    break;
                case FunctionItem.MOUSE://普通按键
                    menuSub = _btnMenu;
                    break;
                case FunctionItem.DPI://DPI控制
                    menuSub = _dpiMenu;
                    break;
                case FunctionItem.MACRO://宏|删除键
                    menuSub = _macroMenu;
                    break;
                case FunctionItem.SWITCHLED://LED
                    SetButtonSwitchLed();
                    break;
                case FunctionItem.PROFILE://配置方案
                    menuSub = _profileMenu;
                    break;
                case FunctionItem.MULTIMEDIA://多媒体
                    menuSub = _multiMediaMenu;
                    break;
                case FunctionItem.SHORTCUT://快捷键
                    menuSub = _shortcutMenu;
                    break;
                case FunctionItem.DISABLE://禁用
                    SetButtonDisable();
                    break;
                case FunctionItem.FN://FN
                    SetButtonFnFunction();
                    break;
                case FunctionItem.PROGRAM://运行程序
                    menuSub = _programMenu;
                    break;
                case FunctionItem.TEXT://输入文本
                    menuSub = _textMenu;
                    break;
                case FunctionItem.DIGITIZER://数位板
                    menuSub = _digitizerMenu;
                    break;
                case FunctionItem.ADVANCE://高级
                    menuSub = _advanceMenu;
                    break;
                default:
                    break;
            }
            if (null != menuSub)
            {
                AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], DETAIL_MENU_WIDTH, COLUMN_ANIMATION_DURATION, GridColumnWidthScale_Completed);
                frameDetailMenu.Navigate(menuSub);
                // ReLoad runs on every open, because the same menu instance serves every button
                // and must show the current one.
                menuSub.ReLoad();
            }
            else
            {
                AnimationEffect.GridColumnWidthScale(gdSub.ColumnDefinitions[0], FUNCTION_MENU_WIDTH, COLUMN_ANIMATION_DURATION, GridColumnWidthScale_Completed);
                // A fresh, empty MenuBase replaces whatever menu was showing.
                // FrameDetailMenu_Navigating allows it, since it is a new navigation.
                frameDetailMenu.Navigate(new MenuBase());
            }
        }

        //默认设置
        private void SetKeyButtonDefault()
        {
            // Rebuilds the current button from the default profile for the active layer. Nothing
            // happens if the result equals the current button, if DevType is neither MOUSE nor
            // KEYBOARD, or if fm.SetKeyButtonFunction returns false.
            KeyButtonParamBase paramNew = null;
            // The snapshot is taken before anything changes, because KeyButtonFunctionChanged
            // overwrites CurrentButton. The old function then decides whether a virtual function
            // is sent.
            KeyButtonParamBase paramOld = new KeyButtonParamBase(fm);
            paramOld.Copy(this.fm.CurrentButton);

            int sel_fn_layer = this.fm.sel_fn_layer;
            // The lookup uses CurrentButton.ID; the default's own KeyId is passed on separately to
            // the new parameter.
            int keyID = this.fm.CurrentButton.ID;
            ProfileKeyButtonParam defaultButton = this.fm.ProfileDefalut.GetDefaultKeyButtonParam(keyID, sel_fn_layer == 0 ? false : true);

            // A mouse gets a ButtonParam and a keyboard a KeyParam, both built from the default's
            // KeyId, FunctionId and Data. A non-zero sel_fn_layer marks the Fn layer.
            if (this.fm.DevType == DeviceType.MOUSE)
            {
                paramNew = new ButtonParam(keyID, defaultButton.KeyId, defaultButton.FunctionId, defaultButton.Data, fm, false, sel_fn_layer == 0 ? false : true);
            }
            else if (this.fm.DevType == DeviceType.KEYBOARD)
            {
                paramNew = new KeyParam(keyID, defaultButton.KeyId, defaultButton.FunctionId, defaultButton.Data, fm, false, sel_fn_layer == 0 ? false : true);
            }
            if (null != paramNew)
            {
                if (false == paramNew.Compare(this.fm.CurrentButton))
                {
                    if (true == this.fm.SetKeyButtonFunction(paramNew, false))
                    {
                        KeyButtonFunctionChanged(paramNew, paramOld);
                    }
                }
            }
        }

        //切换Led灯光
        private void SetButtonSwitchLed()
        {
            // Builds a custom SWITCHLED assignment for the current button, keeping its ID and
            // KeyId, with five zeroed data bytes. It is named with the same text as function list
            // entry 5 and applied only if it differs and fm accepts it.
            KeyButtonParamBase paramNew = new KeyButtonParamBase(fm);
            KeyButtonParamBase paramOld = new KeyButtonParamBase(fm);
            paramOld.Copy(this.fm.CurrentButton);

            paramNew.ID = fm.CurrentButton.ID;
            paramNew.KeyId = fm.CurrentButton.KeyId;
            paramNew.IsCustom = true;
            paramNew.Name = LangLibrary.Language.GetText(LangKey.LBKEY116);

            paramNew.Data = new byte[5];
            paramNew.FunctionId = (byte)FunctionItemType.SWITCHLED;

            if (false == paramNew.Compare(this.fm.CurrentButton))
            {
                if (true == this.fm.SetKeyButtonFunction(paramNew, false))
                {
                    KeyButtonFunctionChanged(paramNew, paramOld);
                }
            }
        }

        //禁用
        private void SetButtonDisable()
        {
            // Builds a custom assignment with FunctionId DEFAULT and a name from GetKeyString(0).
            // It keeps the current button's ID, KeyId and first five data bytes, and is applied
            // only if it differs and fm accepts it.
            KeyButtonParamBase paramNew = new KeyButtonParamBase(fm);
            KeyButtonParamBase paramOld = new KeyButtonParamBase(fm);
            paramOld.Copy(this.fm.CurrentButton);

            paramNew.ID = fm.CurrentButton.ID;
            paramNew.KeyId = fm.CurrentButton.KeyId;
            paramNew.IsCustom = true;
            paramNew.Name = string.Format("{0}", ((IInputDevice)this.fm).GetKeyString(0));

            // Buffer.BlockCopy needs both Data arrays to exist and hold at least five bytes.
            Buffer.BlockCopy(fm.CurrentButton.Data, 0, paramNew.Data, 0, 5);
            paramNew.FunctionId = (byte)FunctionItemType.DEFAULT;

            if (false == paramNew.Compare(this.fm.CurrentButton))
            {
                if (true == this.fm.SetKeyButtonFunction(paramNew, false))
                {
                    KeyButtonFunctionChanged(paramNew, paramOld);
                }
            }
        }

        //FN
        private void SetButtonFnFunction()
        {
            // Builds a custom FN assignment with the same text as function list entry 10. Its
            // first data byte depends on the device type and the other four are zero. It is
            // applied only if it differs and fm accepts it.
            KeyButtonParamBase paramNew = new KeyButtonParamBase(fm);
            KeyButtonParamBase paramOld = new KeyButtonParamBase(fm);
            paramOld.Copy(this.fm.CurrentButton);

            paramNew.ID = fm.CurrentButton.ID;
            paramNew.KeyId = fm.CurrentButton.KeyId;
            paramNew.IsCustom = true;
            paramNew.Name = LangLibrary.Language.GetText(LangKey.LBKEY122);

            paramNew.Data = new byte[5];
            if (this.fm.DevType == DeviceType.MOUSE)
            {
                paramNew.Data[0] = 0x4D;
            }
            else if (this.fm.DevType == DeviceType.KEYBOARD)
            {
                paramNew.Data[0] = 0x40;
            }
            paramNew.FunctionId = (byte)FunctionItemType.FN;

            if (false == paramNew.Compare(this.fm.CurrentButton))
            {
                if (true == this.fm.SetKeyButtonFunction(paramNew, false))
                {
                    KeyButtonFunctionChanged(paramNew, paramOld);
                }
            }
        }
        #endregion

        #region extand
        /// <summary>
        /// 扩展
        /// </summary>
        private void btnExtand_Click(object sender, RoutedEventArgs e)
        {
            // Opens the distribution panel (gdMain column 0) to FUNCTION_MENU_WIDTH and hides this
            // button until btnContract_Click shows it again.
            AnimationEffect.GridColumnWidthScale(gdMain.ColumnDefinitions[0], FUNCTION_MENU_WIDTH, COLUMN_ANIMATION_DURATION, GridColumnWidthScale_Completed);
            btnExtand.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 收缩
        /// </summary>
        private void btnContract_Click(object sender, RoutedEventArgs e)
        {
            // Closes the distribution panel and shows btnExtand so it can be reopened. InitPage
            // calls this with null arguments.
            AnimationEffect.GridColumnWidthScale(gdMain.ColumnDefinitions[0], 0, COLUMN_ANIMATION_DURATION, GridColumnWidthScale_Completed);
            btnExtand.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Completion handler shared by every column animation. It unhooks itself from the clock,
        /// then writes the animation's To value into its target column's Width, so the column's own
        /// value matches the final width. It expects the first child timeline to be a
        /// GridLengthAnimation that targets a ColumnDefinition.
        /// </summary>
        public void GridColumnWidthScale_Completed(object sender, EventArgs e)
        {
            System.Windows.Media.Animation.ClockGroup cg = sender as System.Windows.Media.Animation.ClockGroup;
            if (cg != null)
            {
                cg.Completed -= GridColumnWidthScale_Completed;

                UiLibrary.GridLengthAnimation animation = cg.Children[0].Timeline as UiLibrary.GridLengthAnimation;
                (System.Windows.Media.Animation.Storyboard.GetTarget(animation) as ColumnDefinition).Width = animation.To;
            }
        }
        #endregion

        /// <summary>
        /// Switches to layer 0: hides the tip, re-enables the Fn entry, and shows the
        /// Default/Custom area. It also rebinds the button list, which clears its selection, and
        /// resets row heights. Entry 10 must already exist, so LanguageChanged has to have built
        /// the list. ProfileSelectedChanged and RaidoModeChanged also call this with null
        /// arguments.
        /// </summary>
        private void btnNormalMode_Click(object sender, RoutedEventArgs e)
        {
            fm.sel_fn_layer = 0;
            btnTip.Visibility = Visibility.Hidden;
            listBtnFuncData[10].IsEnabled = true;
            gdConfigArea.Visibility = Visibility.Visible;
            SetFrontSideButtonState(true);
            if (pageProduct != null)
            {
                pageProduct.FnModeChanged(PageProduct.PAGE_MODE.Normal);
            }
            lvDistribution.ItemsSource = null;
            lvDistribution.ItemsSource = fm.sel_fn_layer == 0 ? fm.ObscKeyButtons : fm.ObscFnKeyButtons;
            int selected = cmbbDistribution.SelectedIndex;
            foreach (KeyButtonParamBase btn in fm.sel_fn_layer == 0 ? fm.ObscKeyButtons : fm.ObscFnKeyButtons)
            {
                // Rows are 36 high when custom or when the combo shows everything, and 0
                // otherwise.
                btn.ItemHight = btn.IsCustom || selected == 0 ? 36 : 0;
            }
            bdConfigArea.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Switches to layer 1: shows the tip and disables the Fn entry (index 10), so a button on
        /// the Fn layer cannot be given FN. It hides the Default/Custom area, which applies only in
        /// the normal layer, then rebinds the list to fm.ObscFnKeyButtons and resets row heights.
        /// </summary>
        private void btnFnMode_Click(object sender, RoutedEventArgs e)
        {
            fm.sel_fn_layer = 1;
            btnTip.Visibility = Visibility.Visible;
            listBtnFuncData[10].IsEnabled = false;
            SetFrontSideButtonState(false);
            gdConfigArea.Visibility = Visibility.Hidden;
            if (pageProduct != null)
            {
                pageProduct.FnModeChanged(PageProduct.PAGE_MODE.Fn);
            }
            lvDistribution.ItemsSource = null;
            lvDistribution.ItemsSource = fm.sel_fn_layer == 0 ? fm.ObscKeyButtons : fm.ObscFnKeyButtons;
            int selected = cmbbDistribution.SelectedIndex;
            foreach (KeyButtonParamBase btn in fm.sel_fn_layer == 0 ? fm.ObscKeyButtons : fm.ObscFnKeyButtons)
            {
                btn.ItemHight = btn.IsCustom || selected == 0 ? 36 : 0;
            }
            bdConfigArea.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Marks the active layer. Its button gets the theme colour and is disabled so it can't be
        /// clicked again; the other button gets a dark background and is enabled.
        /// </summary>
        private void SetFrontSideButtonState(bool bFront)
        {
            if (bFront)
            {
                btnNormalMode.Background = new SolidColorBrush(Global.COLOR_THEME);
                btnNormalMode.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                btnFnMode.Background = new SolidColorBrush(Color.FromRgb(33, 33, 33));
                btnFnMode.Foreground = new SolidColorBrush(Colors.White);
                btnNormalMode.IsEnabled = false;
                btnFnMode.IsEnabled = true;
            }
            else
            {
                btnNormalMode.Background = new SolidColorBrush(Color.FromRgb(33, 33, 33));
                btnNormalMode.Foreground = new SolidColorBrush(Colors.White);
                btnFnMode.Background = new SolidColorBrush(Global.COLOR_THEME);
                btnFnMode.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                btnNormalMode.IsEnabled = true;
                btnFnMode.IsEnabled = false;
            }
        }

        /// <summary>
        /// Point, relative to frameProduct, where the left button last went down. It is the anchor
        /// for drag scrolling.
        /// </summary>
        Point _clickPoint = new Point(0, 0);
        /// <summary>
        /// Drag-scrolls the picture while the left button is held, moving the offset by the click X
        /// minus the current X. For example, a press at 300 and a move to 280 adds 20 to the
        /// offset. The position is measured relative to the frame, which moves with the scrolling,
        /// so after that scroll the pointer maps back to about 300 and each move adds only the new
        /// movement.
        /// </summary>
        private void UIElement_OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Frame frame = sender as Frame;

                Point p = new Point(0, 0);

                p = e.MouseDevice.GetPosition(frame);
                double disX = _clickPoint.X - p.X;
                scvProduct.ScrollToHorizontalOffset(scvProduct.HorizontalOffset + disX);
            }
        }

        private void Content_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Records the press point that UIElement_OnMouseMove measures against.
            _clickPoint = e.GetPosition((Frame)sender);
        }

        /// <summary>
        /// Required by the markup. No action is needed on release, because dragging stops as soon
        /// as UIElement_OnMouseMove sees the left button no longer pressed.
        /// </summary>
        private void Content_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Wired to frameProduct's MouseLeave in the markup; nothing happens when the pointer
        /// leaves.
        /// </summary>
        private void frameLedEffect_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Wired to frameProduct's MouseEnter in the markup; nothing happens when the pointer
        /// enters.
        /// </summary>
        private void frameLedEffect_MouseEnter(object sender, MouseEventArgs e)
        {
        }
    }
}
