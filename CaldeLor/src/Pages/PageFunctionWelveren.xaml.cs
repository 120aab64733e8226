/*
 * Drives the button and key assignment page. lvDistribution lists the key buttons of the active
 * layer: fm.ObscKeyButtons when fm.sel_fn_layer is 0, fm.ObscFnKeyButtons otherwise. lvBtnFunction
 * lists the function entries held in _listBtnFuncData, and a product page draws the device.
 * Picking a key sets fm.CurrentButton and selects its function entry; picking an entry either
 * opens a cached detail menu in frameDetailMenu or writes a fixed function at once through
 * fm.SetKeyButtonFunction. Every successful write, including those that detail menus report
 * through the static MenuBase.KeyButtonFunctionChanged event, ends in KeyButtonFunctionChanged,
 * which updates IsCustom, row heights, the Default/Custom mode and the product page. Handlers are
 * attached in Loaded and detached in Unloaded, _isManual stops programmatic report-rate selections
 * from being written back, and the width of gdSub's first column (0, 174 or 350) shows or hides
 * the detail area.
 */
namespace CaldeLor.Pages {
    using CaldeLor.Pages.FunctionMenu;
    using CaldeLor.Pages.Keyboard;
    using BelteTor;
    using LangLibrary;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Navigation;
    using System.Windows.Threading;
    using UiLibrary;

    public partial class PageFunctionWelveren : PageFunction
    {
        /// <summary>
        /// Detail menus are built once in InitPage and reused for every key. SetDetailMenu picks
        /// one by function entry ID, navigates frameDetailMenu to it and calls ReLoad, so the same
        /// menu instance serves whichever key is currently selected.
        /// </summary>
        private MenuKeyboard _kbdMenu;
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
        /// Created in InitPage and shown in framProfile; it is navigated to once and not replaced
        /// afterwards.
        /// </summary>
        private PageProfileConfig _profileConfigPage;
        /// <summary>
        /// Menu opened for function entry ID 15; InitPage creates it as a MenuSOCDTg.
        /// </summary>
        private MenuSOCD _menuSOCD;
        /// <summary>
        /// InitPage sets this to a PageMouse for DeviceType.MOUSE or a PageKeyboard for
        /// DeviceType.KEYBOARD and leaves it null for any other type. RaidoGestureShowChanged and
        /// the two layer buttons test it for null before use.
        /// </summary>
        private PageProduct pageProduct;
        /// <summary>
        /// Cleared around code that sets the report-rate combo or the SOCD radios.
        /// cmbbxReportRate_SelectionChanged only writes a rate to the device while this is true;
        /// the SOCD Checked handlers do not read it.
        /// </summary>
        private bool _isManual;
        /// <summary>
        /// Backing list of lvBtnFunction, rebuilt in LanguageChanged. Entry IDs 0 to 14 sit at list
        /// positions 0 to 14, and the optional chatbot (0x10) and SOCD (15) entries follow in that
        /// order. Code that goes from an ID to a position either uses FindIndex or, for the Fn
        /// entry, indexes position 10 directly.
        /// </summary>
        private List<MenuItemData> _listBtnFuncData;
        /// <summary>
        /// False while the pointer is over a key check box, so scvProduct_PreviewMouseDown does not
        /// clear the key selection and collapse the detail column when the press lands on a key.
        /// </summary>
        private bool _isMouseClickEnable;
        /// <summary>
        /// Language applied by the last full rebuild. It starts as Unkown, so the first
        /// LanguageChanged call takes the rebuild branch unless LangId is itself Unkown.
        /// </summary>
        private LanguageIndex _langIndex;
        /// <summary>
        /// DataContext of radioDefault and radioCustom; its RadioModeChanged event is wired in
        /// Loaded to the one-argument RaidoModeChanged.
        /// </summary>
        private UserMode fuctionMode;
        /// <summary>
        /// DataContext of radioButton and radioGesture; its RadioGestureShowChanged event switches
        /// the product page between its Fn and gesture layouts.
        /// </summary>
        private GestureShow gestureShow;
        /// <summary>
        /// Pointer position taken at left-button down in the product frame; UIElement_OnMouseMove
        /// measures the horizontal drag from it to scroll scvProduct.
        /// </summary>
        private Point _clickPoint;

        /// <summary>
        /// Sets opacity to 0, then runs a 10 ms animation to 0.01 whose Completed event calls
        /// FadeOutCompleted. That handler applies language and theme and then animates opacity to 1
        /// over 250 ms. PageFunction_Loaded queues this method through the dispatcher on every
        /// load.
        /// </summary>
        private void BeginFadeOut()
        {
            this.Opacity = 0;
            DoubleAnimation timeline = new DoubleAnimation(0.01, new Duration(TimeSpan.FromMilliseconds(10)));
            timeline.Completed += new EventHandler(this.FadeOutCompleted);
            base.BeginAnimation(UIElement.OpacityProperty, timeline);
        }

        /// <summary>
        /// Objects that InitPage binds as DataContext (fuctionMode, gestureShow) are created before
        /// InitializeComponent and InitPage. InitPage runs after InitParam and reads fm and
        /// _mainWnd. Subscriptions happen in Loaded rather than here, so a page that is unloaded
        /// and loaded again subscribes once per load.
        /// </summary>
        public PageFunctionWelveren(MainWindow mainWindow, DeviceBase device)
        {
            this.fuctionMode = new UserMode();
            this.gestureShow = new GestureShow();
            this._listBtnFuncData = new List<MenuItemData>();
            this._isMouseClickEnable = true;
            this._langIndex = LanguageIndex.Unkown;
            this._clickPoint = new Point(0.0, 0.0);
            this.InitializeComponent();
            base.InitParam(mainWindow, device);
            this.InitPage();
            base.Loaded += new RoutedEventHandler(this.PageFunction_Loaded);
            base.Unloaded += new RoutedEventHandler(this.PageFunction_Unloaded);
        }

        /// <summary>
        /// Typed view of the base _mainWnd field; it is null if _mainWnd is not a MainWindow. The
        /// menus and the product page receive this value in InitPage.
        /// </summary>
        private MainWindow _mainWindow
        {
            get { return this._mainWnd as MainWindow; }
        }

        /// <summary>
        /// The setter raises a change notification for bindings. LanguageChanged assigns the
        /// freshly built field back through this property only to raise that notification.
        /// </summary>
        public List<MenuItemData> listBtnFuncData
        {
            get { return this._listBtnFuncData; }
            set
            {
                this._listBtnFuncData = value;
                base.NotifyPropertyChanged("listBtnFuncData");
            }
        }

        /// <summary>
        /// Attaches handlers to static events on PageProduct, MenuBase, ControlEventSetter,
        /// MainWindow and Global, and to events of this page's own controls. Every += here has a
        /// matching -= in PageFunction_Unloaded; a static subscription left behind would keep this
        /// page reachable and running its handlers after it is gone.
        /// </summary>
        private void PageFunction_Loaded(object sender, RoutedEventArgs e)
        {
            PageProduct.keyButtonClick += new PageProduct.ButtonClickEvent(this.KeyButton_Click);
            PageProduct.ButtonMouseEnter += new PageProduct.ButtonMouseEnterLeaveEvent(this.Chkb_MouseEnter);
            PageProduct.ButtonMouseLeave += new PageProduct.ButtonMouseEnterLeaveEvent(this.Chkb_MouseLeave);
            MenuBase.KeyButtonFunctionChanged += new MenuBase.KeyButtonFunctionChangedEvent(this.KeyButtonFunctionChanged);
            this.fuctionMode.RadioModeChanged += new UserMode.RadioModeChangedEvent(this.RaidoModeChanged);
            this.gestureShow.RadioGestureShowChanged += new GestureShow.RadioGestureShowChangedEvent(this.RaidoGestureShowChanged);
            this.cmbbDistribution.SelectionChanged += new SelectionChangedEventHandler(this.CmbbDistribution_SelectionChanged);
            this.cmbbSensorFnMode.SelectionChanged += new SelectionChangedEventHandler(this.CmbbSensorFnMode_SelectionChanged);
            this.lvDistribution.SelectionChanged += new SelectionChangedEventHandler(this.LvDistribution_SelectionChanged);
            ControlEventSetter.lvDiscription_PreviewMouseLeftButtonDown += new ControlEventSetter.PreviewMouseLeftButtonDownEvent(this.LvDefault_PreviewMouseLeftButtonDown);
            ControlEventSetter.MouseEnter += new ControlEventSetter.MouseEnterEvent(this.Chkb_MouseEnter);
            ControlEventSetter.MouseLeave += new ControlEventSetter.MouseLeaveEvent(this.Chkb_MouseLeave);
            this.lvBtnFunction.SelectionChanged += new SelectionChangedEventHandler(this.LvBtnFunction_SelectionChanged);
            MainWindow.ReportRateChanged += new MainWindow.ReportRateChangedEvent(this.ReportRateChanged);
            this.frameDetailMenu.Navigating += new NavigatingCancelEventHandler(this.FrameDetailMenu_Navigating);
            this.scvProduct.PreviewMouseWheel += new MouseWheelEventHandler(this.ScvProduct_PreviewMouseWheel);
            // ProfileSelectedChanged is combined by assignment with Delegate.Combine rather than
            // with +=. Unloaded removes it with Delegate.Remove, which matches a new delegate by
            // target and method.
            this.fm.ProfileSelectedChanged = (DeviceBase.ProfileSelectedChangedEvent)Delegate.Combine(this.fm.ProfileSelectedChanged, new DeviceBase.ProfileSelectedChangedEvent(this.ProfileSelectedChanged));
            Global.LanguageChanged += new Global.LanguageSelectChangedEvent(this.LanguageChanged);
            Global.ThemeChanged += new Global.ThemeChangedEvent(this.ThemeChanged);
            ControlEventSetter.lvBtnFuncMouseButtonEvent += new ControlEventSetter.ListViewButtonFunctionMouseButtonEvent(this.LvMouseLeftButtonDownEvent);
            // Queued at DispatcherPriority.Loaded, so the fade starts after this handler returns
            // rather than inside it.
            base.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new ThreadStart(this.BeginFadeOut));
            // Re-reads the polling rate on each load. The rate code returned for the active
            // profile is looked up as a key in KeyboardReport, and the matching value becomes the
            // selected "NHz" item. For example, a pair (2, 500) with rate code 2 selects "500Hz".
            if (fm is TgKeyboard) {
                TgKeyboard keyboard = (TgKeyboard)fm;
                if (keyboard.IsSupportReport) {
                    byte speed = 0;
                    byte rate = 0;
                    byte nChlProfID = 0;
                    // The profile is the one HidDevice reports as active, not fm.sel_profile_id as
                    // in InitPage. If GetProfileActive leaves nChlProfID untouched, profile 0 is
                    // queried.
                    keyboard.HidDevice.GetProfileActive(ref nChlProfID);
                    if (keyboard.HidDevice.GetDevicePollingRate(nChlProfID, ref speed, ref rate)) {
                        // If no key equals the returned rate code, the combo keeps its previous
                        // selection.
                        foreach (KeyValuePair<int, int> pair in keyboard.KeyboardReport) {
                            if (pair.Key == rate) {
                                // _isManual is false during the assignment, so
                                // cmbbxReportRate_SelectionChanged does not send the same rate
                                // back to the device.
                                this._isManual = false;
                                this.cmbbxReportRate.SelectedItem = $"{pair.Value}Hz";
                                this._isManual = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Blocks the calling thread for 200 ms and does nothing else.
        /// </summary>
        public override void PreInit()
        {
            Thread.Sleep(200);
        }

        /// <summary>
        /// Empty override; page setup happens in InitPage (constructor) and in PageFunction_Loaded.
        /// </summary>
        public override void LoadPage()
        {
        }

        /// <summary>
        /// Runs once per BeginFadeOut, because the handler is removed from the completed clock
        /// first. The fade-in is queued at Loaded priority, while LanguageChanged and ThemeChanged
        /// run synchronously here. Text, lists and colors are therefore set while opacity is still
        /// 0.01, before the page fades back in.
        /// </summary>
        private void FadeOutCompleted(object sender, EventArgs e)
        {
            (sender as AnimationClock).Completed -= new EventHandler(this.FadeOutCompleted);
            base.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new ThreadStart(delegate () {
                DoubleAnimation timeline = new DoubleAnimation(1.0, new Duration(TimeSpan.FromMilliseconds(250)));
                base.BeginAnimation(UIElement.OpacityProperty, timeline);
            }));
            // On the first load this is what builds _listBtnFuncData and the combo lists, because
            // _langIndex starts as Unkown. On later loads with the same language it takes the
            // short refresh branch and clears the key selection.
            this.LanguageChanged();
            this.ThemeChanged();
        }

        /// <summary>
        /// Mirrors PageFunction_Loaded handler for handler. Each -= builds a new delegate, and
        /// removal works because delegates compare equal by target and method. Only the fm delegate
        /// removal is guarded by a null check.
        /// </summary>
        private void PageFunction_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.fm != null) {
                this.fm.ProfileSelectedChanged = (DeviceBase.ProfileSelectedChangedEvent)Delegate.Remove(this.fm.ProfileSelectedChanged, new DeviceBase.ProfileSelectedChangedEvent(this.ProfileSelectedChanged));
            }
            PageProduct.keyButtonClick -= new PageProduct.ButtonClickEvent(this.KeyButton_Click);
            PageProduct.ButtonMouseEnter -= new PageProduct.ButtonMouseEnterLeaveEvent(this.Chkb_MouseEnter);
            PageProduct.ButtonMouseLeave -= new PageProduct.ButtonMouseEnterLeaveEvent(this.Chkb_MouseLeave);
            MenuBase.KeyButtonFunctionChanged -= new MenuBase.KeyButtonFunctionChangedEvent(this.KeyButtonFunctionChanged);
            this.fuctionMode.RadioModeChanged -= new UserMode.RadioModeChangedEvent(this.RaidoModeChanged);
            this.gestureShow.RadioGestureShowChanged -= new GestureShow.RadioGestureShowChangedEvent(this.RaidoGestureShowChanged);
            this.cmbbDistribution.SelectionChanged -= new SelectionChangedEventHandler(this.CmbbDistribution_SelectionChanged);
            this.cmbbSensorFnMode.SelectionChanged -= new SelectionChangedEventHandler(this.CmbbSensorFnMode_SelectionChanged);
            this.lvDistribution.SelectionChanged -= new SelectionChangedEventHandler(this.LvDistribution_SelectionChanged);
            ControlEventSetter.lvDiscription_PreviewMouseLeftButtonDown -= new ControlEventSetter.PreviewMouseLeftButtonDownEvent(this.LvDefault_PreviewMouseLeftButtonDown);
            ControlEventSetter.MouseEnter -= new ControlEventSetter.MouseEnterEvent(this.Chkb_MouseEnter);
            ControlEventSetter.MouseLeave -= new ControlEventSetter.MouseLeaveEvent(this.Chkb_MouseLeave);
            this.lvBtnFunction.SelectionChanged -= new SelectionChangedEventHandler(this.LvBtnFunction_SelectionChanged);
            this.frameDetailMenu.Navigating -= new NavigatingCancelEventHandler(this.FrameDetailMenu_Navigating);
            this.scvProduct.PreviewMouseWheel -= new MouseWheelEventHandler(this.ScvProduct_PreviewMouseWheel);
            Global.LanguageChanged -= new Global.LanguageSelectChangedEvent(this.LanguageChanged);
            Global.ThemeChanged -= new Global.ThemeChangedEvent(this.ThemeChanged);
            ControlEventSetter.lvBtnFuncMouseButtonEvent -= new ControlEventSetter.ListViewButtonFunctionMouseButtonEvent(this.LvMouseLeftButtonDownEvent);
            MainWindow.ReportRateChanged -= new MainWindow.ReportRateChangedEvent(this.ReportRateChanged);
        }

        /// <summary>
        /// Raised through the static ControlEventSetter event and acts only for lvBtnFunction. With
        /// no entry selected it collapses the detail column to 0. With an entry and a key selected,
        /// it acts only when ButtonState is not Pressed, and re-runs the fixed action for the
        /// Default (0), LED (5), Disable (9), Fn (10) or chatbot (0x10) entry. It does so even if
        /// that entry was already selected.
        /// </summary>
        public void LvMouseLeftButtonDownEvent(object sender, MouseButtonEventArgs e)
        {
            ListView lv = sender as ListView;
            if ((lv != null) && (lv == this.lvBtnFunction)) {
                int selIndex = lv.SelectedIndex;
                if (-1 == selIndex) {
                    AnimationEffect.GridColumnWidthScale(this.gdSub.ColumnDefinitions[0], 0.0, 200, new EventHandler(this.GridColumnWidthScale_Completed));
                } else if (-1 != this.lvDistribution.SelectedIndex) {
                    // keyId is read from ObscKeyButtons at the selected position, whichever layer
                    // lvDistribution currently shows.
                    int keyId = fm.ObscKeyButtons[this.lvDistribution.SelectedIndex].KeyId;
                    if (e.ButtonState != MouseButtonState.Pressed) {
                        switch (this._listBtnFuncData[selIndex].ID) {
                            // Only action IDs are handled here; menu IDs open through
                            // SetBtnFunctionItem. For positions 0 to 14 the list position equals
                            // the item ID, but the chatbot (0x10) and SOCD (15) entries follow.
                            case 0:
                            case 5:
                            case 9:
                            case 10:
                            case 0x10:
                                this.SetDetailMenu(this._listBtnFuncData[selIndex].ID, keyId);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cancels back, forward and refresh navigations. frameDetailMenu then changes only through
        /// the Navigate calls in SetDetailMenu, and its journal cannot bring back an earlier menu.
        /// </summary>
        private void FrameDetailMenu_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (e.NavigationMode != NavigationMode.New) {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Shared by product-page and ControlEventSetter hover events; see _isMouseClickEnable.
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
        /// Unless the press is on a key, clears the key selection and animates the detail column to
        /// 0 over 200 ms. Setting SelectedIndex to -1 also raises LvDistribution_SelectionChanged,
        /// which resets the highlighted key on the product page.
        /// </summary>
        private void scvProduct_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this._isMouseClickEnable) {
                this.lvDistribution.SelectedIndex = -1;
                AnimationEffect.GridColumnWidthScale(this.gdSub.ColumnDefinitions[0], 0.0, 200, new EventHandler(this.GridColumnWidthScale_Completed));
            }
        }

        /// <summary>
        /// Takes one of two paths. If the language differs from _langIndex, it rebuilds every
        /// localized list and puts back each control's selection index. Otherwise it only re-reads
        /// function parameters, refreshes the product page labels and buttons, clears the key
        /// selection and snaps the detail column to 0. FadeOutCompleted calls this on every load,
        /// so a reload in the same language takes the second path.
        /// </summary>
        public override void LanguageChanged()
        {
            // device is dereferenced in both branches, so fm is expected to implement IInputDevice
            // whenever this runs.
            IInputDevice device = this.fm as IInputDevice;
            if (this._langIndex != LangLibrary.Language.LangId) {
                this._langIndex = LangLibrary.Language.LangId;
                if (base.fm.DevType == DeviceType.MOUSE) {
                    this.lbKeyConfig.Content = LangLibrary.Language.GetText(LangKey.KeySetting);
                } else {
                    this.lbKeyConfig.Content = LangLibrary.Language.GetText(LangKey.ButtonSetting);
                }
                // The index is saved before ItemsSource is replaced, and -1 becomes 0 so the first
                // build selects the first filter. Index 0 shows every key and index 1 only
                // customized ones; see CmbbDistribution_SelectionChanged.
                int selectedIndex = this.cmbbDistribution.SelectedIndex;
                if (selectedIndex < 0) {
                    selectedIndex = 0;
                }
                List<string> source = new List<string>();
                if (base.fm.DevType == DeviceType.MOUSE) {
                    source.Add(LangLibrary.Language.GetText(LangKey.Buttons));
                    source.Add(LangLibrary.Language.GetText(LangKey.CustomButtons));
                } else {
                    source.Add(LangLibrary.Language.GetText(LangKey.KeyboardKeys));
                    source.Add(LangLibrary.Language.GetText(LangKey.CustomKeys));
                }
                this.cmbbDistribution.ItemsSource = source;
                this.cmbbDistribution.SelectedIndex = selectedIndex;
                // The function selection is kept by list position, not by ID. It lands on the same
                // entry only if the set of optional entries is unchanged since the last build.
                selectedIndex = this.lvBtnFunction.SelectedIndex;
                // A new list is built on each language change. IDs 0 to 14 take positions 0 to 14,
                // then the chatbot entry (0x10, if IsSupportAiFunction) and the SOCD entry (15, if
                // fm is IMechanicalShaftSOCD). With both present, ID 0x10 is at position 15 and ID
                // 15 at position 16; with only SOCD, ID 15 is at position 15.
                this._listBtnFuncData = new List<MenuItemData>();
                this._listBtnFuncData.Add(new MenuItemData(0, LangLibrary.Language.GetText(LangKey.Default), true));
                this._listBtnFuncData.Add(new MenuItemData(1, LangLibrary.Language.GetText(LangKey.KeyboardFunctions), true));
                this._listBtnFuncData.Add(new MenuItemData(2, LangLibrary.Language.GetText(LangKey.MouseFunctions), true));
                // DPI and LED entries are enabled only when fm is non-null and reports support;
                // the other entries ignore such checks.
                bool isEnabled = (this.fm != null) && this.fm.IsSupportDpi;
                this._listBtnFuncData.Add(new MenuItemData(3, LangLibrary.Language.GetText(LangKey.Dpi), isEnabled));
                this._listBtnFuncData.Add(new MenuItemData(4, LangLibrary.Language.GetText(LangKey.Macro), true));
                isEnabled = (this.fm != null) && this.fm.IsSupportLed;
                this._listBtnFuncData.Add(new MenuItemData(5, LangLibrary.Language.GetText(LangKey.LedControl), isEnabled));
                // fm is cast to TgDeviceBase here and again for IsSupportAiFunction, so a device
                // that is not a TgDeviceBase would throw an InvalidCastException at this point.
                if (((TgDeviceBase)base.fm).IsSwicthProfilesEnabel) {
                    this._listBtnFuncData.Add(new MenuItemData(6, LangLibrary.Language.GetText(LangKey.SwitchingProfiles), true));
                } else {
                    this._listBtnFuncData.Add(new MenuItemData(6, LangLibrary.Language.GetText(LangKey.SwitchingProfiles), false));
                }
                this._listBtnFuncData.Add(new MenuItemData(7, LangLibrary.Language.GetText(LangKey.MultimediaControl), true));
                this._listBtnFuncData.Add(new MenuItemData(8, LangLibrary.Language.GetText(LangKey.WindowsKey), true));
                this._listBtnFuncData.Add(new MenuItemData(9, LangLibrary.Language.GetText(LangKey.Disable), true));
                // Enablement of the Fn entry comes from base.CurrentDevice rather than fm.
                // btnNormalMode_Click restores it from the same property, btnFnMode_Click disables
                // it, and LvDistribution_SelectionChanged can override it for some mouse keys.
                this._listBtnFuncData.Add(new MenuItemData(10, LangLibrary.Language.GetText(LangKey.Fn), ((TgDeviceBase)base.CurrentDevice).IsSuppportSetFnKey));
                this._listBtnFuncData.Add(new MenuItemData(11, LangLibrary.Language.GetText(LangKey.RunCommand), true));
                this._listBtnFuncData.Add(new MenuItemData(12, LangLibrary.Language.GetText(LangKey.TextOutput), true));
                this._listBtnFuncData.Add(new MenuItemData(13, LangLibrary.Language.GetText(LangKey.Digitizer), true));
                // The Advanced entry is always created disabled.
                this._listBtnFuncData.Add(new MenuItemData(14, LangLibrary.Language.GetText(LangKey.Advanced), false));
                if (((TgDeviceBase)base.fm).IsSupportAiFunction) {
                    this._listBtnFuncData.Add(new MenuItemData(0x10, LangLibrary.Language.GetText(LangKey.Chatbot), true));
                }
                if (base.fm is IMechanicalShaftSOCD) {
                    this._listBtnFuncData.Add(new MenuItemData(15, LangLibrary.Language.GetText(LangKey.ActuationFollowsKeyRelease), true));
                }
                // Assigns the field to itself through the property to raise the listBtnFuncData
                // change notification.
                this.listBtnFuncData = this._listBtnFuncData;
                // Icons depend on the theme. Light uses the *_Light_Normal images and every other
                // mode the plain *_Normal images, with the same hover images in both. ThemeChanged
                // repeats this ID-to-image mapping for theme switches, so an icon added or changed
                // here must be changed there too.
                if (Global.theme.Mode == ThemeColorIndex.Light) {
                    foreach (MenuItemData item in this._listBtnFuncData) {
                        switch (item.ID) {
                            case 0:
                                item.SetImage("/Images/ButtonFunction/Default_Light_Normal.png", "/Images/ButtonFunction/Default_Hover.png");
                                break;

                            case 1:
                                item.SetImage("/Images/ButtonFunction/KbFunction_Light_Normal.png", "/Images/ButtonFunction/KbFunction_Hover.png");
                                break;

                            case 2:
                                item.SetImage("/Images/ButtonFunction/MouseFunction_Light_Normal.png", "/Images/ButtonFunction/MouseFunction_Hover.png");
                                break;

                            case 3:
                                item.SetImage("/Images/ButtonFunction/DPI_Light_Normal.png", "/Images/ButtonFunction/DPI_Hover.png");
                                break;

                            case 4:
                                item.SetImage("/Images/ButtonFunction/Macro_Light_Normal.png", "/Images/ButtonFunction/Macro_Hover.png");
                                break;

                            case 5:
                                item.SetImage("/Images/ButtonFunction/ChangeLed_Light_Normal.png", "/Images/ButtonFunction/ChangeLed_Hover.png");
                                break;

                            case 6:
                                item.SetImage("/Images/ButtonFunction/ChangeConfig_Light_Normal.png", "/Images/ButtonFunction/ChangeConfig_Hover.png");
                                break;

                            case 7:
                                item.SetImage("/Images/ButtonFunction/MultiMedia_Light_Normal.png", "/Images/ButtonFunction/MultiMedia_Hover.png");
                                break;

                            case 8:
                                item.SetImage("/Images/ButtonFunction/WindowsKey_Light_Normal.png", "/Images/ButtonFunction/WindowsKey_Hover.png");
                                break;

                            case 9:
                                item.SetImage("/Images/ButtonFunction/Disable_Light_Normal.png", "/Images/ButtonFunction/Disable_Hover.png");
                                break;

                            case 10:
                                item.SetImage("/Images/ButtonFunction/Fn_Light_Normal.png", "/Images/ButtonFunction/Fn_Hover.png");
                                break;

                            case 11:
                                item.SetImage("/Images/ButtonFunction/RunProgram_Light_Normal.png", "/Images/ButtonFunction/RunProgram_Hover.png");
                                break;

                            case 12:
                                item.SetImage("/Images/ButtonFunction/TextFunction_Light_Normal.png", "/Images/ButtonFunction/TextFunction_Hover.png");
                                break;

                            case 13:
                                item.SetImage("/Images/ButtonFunction/Digitizer_Light_Normal.png", "/Images/ButtonFunction/Digitizer_Hover.png");
                                break;

                            case 0x10:
                                item.SetImage("/Images/ButtonFunction/Digitizer_Normal.png", "/Images/ButtonFunction/Digitizer_Hover.png");
                                break;

                            case 15:
                                item.SetImage("/Images/ButtonFunction/SOCD_Light_Normal.png", "/Images/ButtonFunction/SOCD_Hover.png");
                                break;
                        }
                    }
                } else {
                    foreach (MenuItemData data2 in this._listBtnFuncData) {
                        switch (data2.ID) {
                            case 0:
                                data2.SetImage("/Images/ButtonFunction/Default_Normal.png", "/Images/ButtonFunction/Default_Hover.png");
                                break;

                            case 1:
                                data2.SetImage("/Images/ButtonFunction/KbFunction_Normal.png", "/Images/ButtonFunction/KbFunction_Hover.png");
                                break;

                            case 2:
                                data2.SetImage("/Images/ButtonFunction/MouseFunction_Normal.png", "/Images/ButtonFunction/MouseFunction_Hover.png");
                                break;

                            case 3:
                                data2.SetImage("/Images/ButtonFunction/DPI_Normal.png", "/Images/ButtonFunction/DPI_Hover.png");
                                break;

                            case 4:
                                data2.SetImage("/Images/ButtonFunction/Macro_Normal.png", "/Images/ButtonFunction/Macro_Hover.png");
                                break;

                            case 5:
                                data2.SetImage("/Images/ButtonFunction/ChangeLed_Normal.png", "/Images/ButtonFunction/ChangeLed_Hover.png");
                                break;

                            case 6:
                                data2.SetImage("/Images/ButtonFunction/ChangeConfig_Normal.png", "/Images/ButtonFunction/ChangeConfig_Hover.png");
                                break;

                            case 7:
                                data2.SetImage("/Images/ButtonFunction/MultiMedia_Normal.png", "/Images/ButtonFunction/MultiMedia_Hover.png");
                                break;

                            case 8:
                                data2.SetImage("/Images/ButtonFunction/WindowsKey_Normal.png", "/Images/ButtonFunction/WindowsKey_Hover.png");
                                break;

                            case 9:
                                data2.SetImage("/Images/ButtonFunction/Disable_Normal.png", "/Images/ButtonFunction/Disable_Hover.png");
                                break;

                            case 10:
                                data2.SetImage("/Images/ButtonFunction/Fn_Normal.png", "/Images/ButtonFunction/Fn_Hover.png");
                                break;

                            case 11:
                                data2.SetImage("/Images/ButtonFunction/RunProgram_Normal.png", "/Images/ButtonFunction/RunProgram_Hover.png");
                                break;

                            case 12:
                                data2.SetImage("/Images/ButtonFunction/TextFunction_Normal.png", "/Images/ButtonFunction/TextFunction_Hover.png");
                                break;

                            case 13:
                                data2.SetImage("/Images/ButtonFunction/Digitizer_Normal.png", "/Images/ButtonFunction/Digitizer_Hover.png");
                                break;

                            case 0x10:
                                data2.SetImage("/Images/ButtonFunction/Digitizer_Normal.png", "/Images/ButtonFunction/Digitizer_Hover.png");
                                break;

                            case 15:
                                data2.SetImage("/Images/ButtonFunction/SOCD_Normal.png", "/Images/ButtonFunction/SOCD_Hover.png");
                                break;
                        }
                    }
                }
                // Restores the function entry by saved position. SetBtnFunctionItem runs from the
                // resulting selection change only if the pointer is over lvBtnFunction.
                this.lvBtnFunction.ItemsSource = this._listBtnFuncData;
                this.lvBtnFunction.SelectedIndex = selectedIndex;
                // The key selection index is read before GetFunctionParam and written back after
                // it.
                selectedIndex = this.lvDistribution.SelectedIndex;
                device.GetFunctionParam();
                this.lvDistribution.SelectedIndex = selectedIndex;
                // The rebuild branch calls InitButtonInfo, while the same-language branch only
                // calls RefreshLabel and RefreshButtonInfo.
                this.pageProduct.InitButtonInfo<DeviceBase>(base.fm);
                // If no sensor mode is chosen yet on an IGesture device, the stored
                // SensorParam.FnMode seeds the selection. fm is cast to TgMouse for that, so
                // IGesture devices must be TgMouse instances here and in
                // CmbbSensorFnMode_SelectionChanged.
                selectedIndex = this.cmbbSensorFnMode.SelectedIndex;
                if ((selectedIndex < 0) && (this.fm is IGesture)) {
                    selectedIndex = ((TgMouse)this.fm).SensorParam.FnMode;
                }
                // The position in this list is the value CmbbSensorFnMode_SelectionChanged passes
                // to SetSensorFnMode. Position 3, the SensorFnModeTips5 text, is the mode that
                // shows the gesture controls, so the order of these entries must not change.
                List<string> fnModes = new List<string>();
                fnModes.Add(LangLibrary.Language.GetText(LangKey.Default));
                fnModes.Add(LangLibrary.Language.GetText(LangKey.SensorFnModeTips1));
                fnModes.Add(LangLibrary.Language.GetText(LangKey.SensorFnModeTips2));
                fnModes.Add(LangLibrary.Language.GetText(LangKey.SensorFnModeTips5));
                fnModes.Add(LangLibrary.Language.GetText(LangKey.SensorFnModeTips3));
                fnModes.Add(LangLibrary.Language.GetText(LangKey.SensorFnModeTips4));
                this.cmbbSensorFnMode.ItemsSource = fnModes;
                this.cmbbSensorFnMode.SelectedIndex = selectedIndex;
            } else {
                // Same language: no lists are rebuilt. The key selection is cleared, and the
                // detail column width is set directly to 0 without animation.
                device.GetFunctionParam();
                this.pageProduct.RefreshLabel<DeviceBase>(base.fm);
                this.pageProduct.RefreshButtonInfo<DeviceBase>(base.fm);
                this.lvDistribution.SelectedIndex = -1;
                this.gdSub.ColumnDefinitions[0].Width = new GridLength(0.0);
            }
        }

        /// <summary>
        /// Sets explicit brushes on panels, lists, combo boxes and the two tip buttons. The dark
        /// scheme is used for every mode other than Light. It then swaps the icons of the list
        /// currently bound to lvBtnFunction in place, matching the mapping in LanguageChanged. Each
        /// pair of locals assigns one shared brush instance to two controls.
        /// </summary>
        protected override void ThemeChanged()
        {
            SolidColorBrush brush2;
            SolidColorBrush brush3;
            if (Global.theme.Mode != ThemeColorIndex.Light) {
                // Alpha 80 of 255 over black gives the config area a translucent dark background.
                this.bdConfigArea.Background = new SolidColorBrush(Color.FromArgb(80, 0, 0, 0));
                Grid border6 = this.gdDistrubution;
                Grid border5 = this.gdFunction;
                Grid border3 = this.gdDetail;
                brush2 = new SolidColorBrush(Color.FromArgb(0x80, 0x1a, 0x1a, 0x1a));
                brush3 = brush2;
                border3.Background = brush2;
                border5.Background = border6.Background = brush3;
                this.gdProfile.Background = new SolidColorBrush(Color.FromRgb(0x21, 0x21, 0x21));
                ListView view2 = this.lvDistribution;
                ListView view3 = this.lvBtnFunction;
                brush2 = new SolidColorBrush(Global.COLOR_WHITE);
                brush3 = brush2;
                view3.Foreground = brush2;
                view2.Foreground = brush3;
                ComboBox box = this.cmbbSensorFnMode;
                ComboBox box2 = this.cmbbDistribution;
                brush2 = new SolidColorBrush(Color.FromRgb(0x31, 0x31, 0x31));
                brush3 = brush2;
                box2.Background = brush2;
                box.Background = brush3;
                ComboBox box3 = this.cmbbSensorFnMode;
                ComboBox box4 = this.cmbbDistribution;
                brush2 = new SolidColorBrush(Global.COLOR_WHITE);
                brush3 = brush2;
                box4.Foreground = brush2;
                box3.Foreground = brush3;
                // Tag receives a color string for each tip button, set alongside its foreground
                // and border brush.
                this.btnTip.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                this.btnTip.Tag = "#313131";
                this.btnTip.BorderBrush = new SolidColorBrush(Color.FromRgb(0xe0, 0xe0, 0xe0));
                this.btnSOCDTip.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                this.btnSOCDTip.Tag = "#313131";
                this.btnSOCDTip.BorderBrush = new SolidColorBrush(Color.FromRgb(0xe0, 0xe0, 0xe0));
                // Only the icons of the list already bound are changed. If ItemsSource is not a
                // List<MenuItemData>, for example before the first LanguageChanged build, only the
                // colors are applied.
                List<MenuItemData> itemsSource = this.lvBtnFunction.ItemsSource as List<MenuItemData>;
                if (itemsSource != null) {
                    foreach (MenuItemData data2 in itemsSource) {
                        switch (data2.ID) {
                            case 0:
                                data2.SetImage("/Images/ButtonFunction/Default_Normal.png", "/Images/ButtonFunction/Default_Hover.png");
                                break;

                            case 1:
                                data2.SetImage("/Images/ButtonFunction/KbFunction_Normal.png", "/Images/ButtonFunction/KbFunction_Hover.png");
                                break;

                            case 2:
                                data2.SetImage("/Images/ButtonFunction/MouseFunction_Normal.png", "/Images/ButtonFunction/MouseFunction_Hover.png");
                                break;

                            case 3:
                                data2.SetImage("/Images/ButtonFunction/DPI_Normal.png", "/Images/ButtonFunction/DPI_Hover.png");
                                break;

                            case 4:
                                data2.SetImage("/Images/ButtonFunction/Macro_Normal.png", "/Images/ButtonFunction/Macro_Hover.png");
                                break;

                            case 5:
                                data2.SetImage("/Images/ButtonFunction/ChangeLed_Normal.png", "/Images/ButtonFunction/ChangeLed_Hover.png");
                                break;

                            case 6:
                                data2.SetImage("/Images/ButtonFunction/ChangeConfig_Normal.png", "/Images/ButtonFunction/ChangeConfig_Hover.png");
                                break;

                            case 7:
                                data2.SetImage("/Images/ButtonFunction/MultiMedia_Normal.png", "/Images/ButtonFunction/MultiMedia_Hover.png");
                                break;

                            case 8:
                                data2.SetImage("/Images/ButtonFunction/WindowsKey_Normal.png", "/Images/ButtonFunction/WindowsKey_Hover.png");
                                break;

                            case 9:
                                data2.SetImage("/Images/ButtonFunction/Disable_Normal.png", "/Images/ButtonFunction/Disable_Hover.png");
                                break;

                            case 10:
                                data2.SetImage("/Images/ButtonFunction/Fn_Normal.png", "/Images/ButtonFunction/Fn_Hover.png");
                                break;

                            case 11:
                                data2.SetImage("/Images/ButtonFunction/RunProgram_Normal.png", "/Images/ButtonFunction/RunProgram_Hover.png");
                                break;

                            case 12:
                                data2.SetImage("/Images/ButtonFunction/TextFunction_Normal.png", "/Images/ButtonFunction/TextFunction_Hover.png");
                                break;

                            case 13:
                                data2.SetImage("/Images/ButtonFunction/Digitizer_Normal.png", "/Images/ButtonFunction/Digitizer_Hover.png");
                                break;

                            case 0x10:
                                data2.SetImage("/Images/ButtonFunction/Digitizer_Normal.png", "/Images/ButtonFunction/Digitizer_Hover.png");
                                break;

                            case 15:
                                data2.SetImage("/Images/ButtonFunction/SOCD_Normal.png", "/Images/ButtonFunction/SOCD_Hover.png");
                                break;
                        }
                    }
                }
            } else {
                // Light scheme: the same controls get light backgrounds, and the list text turns
                // black.
                this.bdConfigArea.Background = new SolidColorBrush(Color.FromRgb(0xe0, 0xe0, 0xe0));
                Grid border2 = this.gdDistrubution;
                Grid border = this.gdFunction;
                Grid border7 = this.gdDetail;
                brush2 = new SolidColorBrush(Color.FromRgb(0xe0, 0xe0, 0xe0));
                brush3 = brush2;
                border7.Background = brush2;
                border.Background = border2.Background = brush3;
                this.gdProfile.Background = new SolidColorBrush(Color.FromRgb(0xe0, 0xe0, 0xe0));
                ListView view = this.lvDistribution;
                ListView view4 = this.lvBtnFunction;
                brush2 = new SolidColorBrush(Global.COLOR_BLACK);
                brush3 = brush2;
                view4.Foreground = brush2;
                view.Foreground = brush3;
                ComboBox box5 = this.cmbbSensorFnMode;
                ComboBox box6 = this.cmbbDistribution;
                brush2 = new SolidColorBrush(Global.COLOR_WHITE);
                brush3 = brush2;
                box6.Background = brush2;
                box5.Background = brush3;
                ComboBox box7 = this.cmbbSensorFnMode;
                ComboBox box8 = this.cmbbDistribution;
                brush2 = new SolidColorBrush(Color.FromRgb(0x31, 0x31, 0x31));
                brush3 = brush2;
                box8.Foreground = brush2;
                box7.Foreground = brush3;
                this.btnTip.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                this.btnTip.Tag = "#F0F0F0";
                this.btnTip.BorderBrush = new SolidColorBrush(Color.FromRgb(0x31, 0x31, 0x31));
                this.btnSOCDTip.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                this.btnSOCDTip.Tag = "#F0F0F0";
                this.btnSOCDTip.BorderBrush = new SolidColorBrush(Color.FromRgb(0x31, 0x31, 0x31));
                // Same icon update as the dark branch, using the *_Light_Normal images.
                List<MenuItemData> itemsSource = this.lvBtnFunction.ItemsSource as List<MenuItemData>;
                if (itemsSource != null) {
                    foreach (MenuItemData data in itemsSource) {
                        switch (data.ID) {
                            case 0:
                                data.SetImage("/Images/ButtonFunction/Default_Light_Normal.png", "/Images/ButtonFunction/Default_Hover.png");
                                break;

                            case 1:
                                data.SetImage("/Images/ButtonFunction/KbFunction_Light_Normal.png", "/Images/ButtonFunction/KbFunction_Hover.png");
                                break;

                            case 2:
                                data.SetImage("/Images/ButtonFunction/MouseFunction_Light_Normal.png", "/Images/ButtonFunction/MouseFunction_Hover.png");
                                break;

                            case 3:
                                data.SetImage("/Images/ButtonFunction/DPI_Light_Normal.png", "/Images/ButtonFunction/DPI_Hover.png");
                                break;

                            case 4:
                                data.SetImage("/Images/ButtonFunction/Macro_Light_Normal.png", "/Images/ButtonFunction/Macro_Hover.png");
                                break;

                            case 5:
                                data.SetImage("/Images/ButtonFunction/ChangeLed_Light_Normal.png", "/Images/ButtonFunction/ChangeLed_Hover.png");
                                break;

                            case 6:
                                data.SetImage("/Images/ButtonFunction/ChangeConfig_Light_Normal.png", "/Images/ButtonFunction/ChangeConfig_Hover.png");
                                break;

                            case 7:
                                data.SetImage("/Images/ButtonFunction/MultiMedia_Light_Normal.png", "/Images/ButtonFunction/MultiMedia_Hover.png");
                                break;

                            case 8:
                                data.SetImage("/Images/ButtonFunction/WindowsKey_Light_Normal.png", "/Images/ButtonFunction/WindowsKey_Hover.png");
                                break;

                            case 9:
                                data.SetImage("/Images/ButtonFunction/Disable_Light_Normal.png", "/Images/ButtonFunction/Disable_Hover.png");
                                break;

                            case 10:
                                data.SetImage("/Images/ButtonFunction/Fn_Light_Normal.png", "/Images/ButtonFunction/Fn_Hover.png");
                                break;

                            case 11:
                                data.SetImage("/Images/ButtonFunction/RunProgram_Light_Normal.png", "/Images/ButtonFunction/RunProgram_Hover.png");
                                break;

                            case 12:
                                data.SetImage("/Images/ButtonFunction/TextFunction_Light_Normal.png", "/Images/ButtonFunction/TextFunction_Hover.png");
                                break;

                            case 13:
                                data.SetImage("/Images/ButtonFunction/Digitizer_Light_Normal.png", "/Images/ButtonFunction/Digitizer_Hover.png");
                                break;

                            case 0x10:
                                data.SetImage("/Images/ButtonFunction/Digitizer_Normal.png", "/Images/ButtonFunction/Digitizer_Hover.png");
                                break;

                            case 15:
                                data.SetImage("/Images/ButtonFunction/SOCD_Light_Normal.png", "/Images/ButtonFunction/SOCD_Hover.png");
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs once, from the constructor. It ties static texts and theme colors to resource keys,
        /// creates the product page and every detail menu, loads key data and binds lvDistribution.
        /// It also sets the initial Default/Custom mode, then lays out the report-rate and SOCD
        /// controls according to what a TgKeyboard supports.
        /// </summary>
        private void InitPage()
        {
            IInputDevice device = this.fm as IInputDevice;
            // SetResourceReference keeps these properties linked to resource keys, so swapping the
            // language or theme resources updates them without code. lbKeyConfig and the combo
            // lists are instead set in LanguageChanged.
            this.btnTip.SetResourceReference(FrameworkElement.ToolTipProperty, "LangKey.FnTip");
            this.btnSOCDTip.SetResourceReference(FrameworkElement.ToolTipProperty, "LangKey.SOCDBtnTips");
            this.lbDistribution.SetResourceReference(ContentProperty, "LangKey.Assignment");
            this.lbProfile.SetResourceReference(ContentProperty, "LangKey.Profiles");
            this.radioDefault.SetResourceReference(ContentProperty, "LangKey.Default");
            this.radioCustom.SetResourceReference(ContentProperty, "LangKey.Custom");
            this.radioButton.SetResourceReference(ContentProperty, "LangKey.ShowButtonFunction");
            this.radioGesture.SetResourceReference(ContentProperty, "LangKey.ShowGestureFunction");
            this.btnNormalMode.SetResourceReference(ContentProperty, "LangKey.StandardMode");
            this.btnFnMode.SetResourceReference(ContentProperty, "LangKey.FnMode");
            this.lbSensorFnMode.SetResourceReference(ContentProperty, "LangKey.SensorFnMode");
            this.lbSocd.SetResourceReference(ContentProperty, "LangKey.SOCDTips");
            this.lbDistribution.SetResourceReference(ForegroundProperty, "Theme.Color.Foreground");
            this.lbKeyConfig.SetResourceReference(ForegroundProperty, "Theme.Color.Foreground");
            this.lbSocd.SetResourceReference(ForegroundProperty, "Theme.Color.Foreground");
            this.radioDefault.SetResourceReference(ForegroundProperty, "Theme.Color.FontColor");
            this.radioCustom.SetResourceReference(ForegroundProperty, "Theme.Color.FontColor");
            this.radioButton.SetResourceReference(ForegroundProperty, "Theme.Color.FontColor");
            this.radioGesture.SetResourceReference(ForegroundProperty, "Theme.Color.FontColor");
            this.lbSensorFnMode.SetResourceReference(ForegroundProperty, "Theme.Color.FontColor");
            this.radioSOCDOff.SetResourceReference(ForegroundProperty, "Theme.Color.FontColor");
            this.radioSOCDOn.SetResourceReference(ForegroundProperty, "Theme.Color.FontColor");
            this.lbProfile.SetResourceReference(ForegroundProperty, "Theme.Color.Foreground");
            this.radioDefault.SetResourceReference(Control.BorderBrushProperty, "Theme.Color.Foreground");
            this.radioCustom.SetResourceReference(Control.BorderBrushProperty, "Theme.Color.Foreground");
            this.radioButton.SetResourceReference(Control.BorderBrushProperty, "Theme.Color.Foreground");
            this.radioGesture.SetResourceReference(Control.BorderBrushProperty, "Theme.Color.Foreground");
            this.radioSOCDOff.SetResourceReference(Control.BorderBrushProperty, "Theme.Color.Foreground");
            this.radioSOCDOn.SetResourceReference(Control.BorderBrushProperty, "Theme.Color.Foreground");
            this.btnContract.SetResourceReference(ImageButton.NormalImageProperty, "Theme.Common.Contract.Normal");
            this.btnContract.SetResourceReference(ImageButton.HoverImageProperty, "Theme.Common.Contract.Hover");
            this.btnContract.SetResourceReference(ImageButton.PressedImageProperty, "Theme.Common.Contract.Normal");
            this.btnExtand.SetResourceReference(ImageButton.NormalImageProperty, "Theme.Common.Extand.Normal");
            this.btnExtand.SetResourceReference(ImageButton.HoverImageProperty, "Theme.Common.Extand.Hover");
            this.btnExtand.SetResourceReference(ImageButton.PressedImageProperty, "Theme.Common.Extand.Normal");
            this.cmbbxReportRate.SetResourceReference(Control.ForegroundProperty, "Theme.Color.FontColor");
            this.cmbbxReportRate.SetResourceReference(Control.BackgroundProperty, "Theme.Color.ThirdBackground");
            // Initial state: btnExtand and btnTip are hidden, the normal layer button is
            // highlighted, and the sensor-mode and gesture controls are hidden until
            // btnFnMode_Click shows them.
            this.btnExtand.Visibility = Visibility.Hidden;
            this.btnTip.Visibility = Visibility.Hidden;
            this.SetFrontSideButtonState(true);
            this.lbSensorFnMode.Visibility = Visibility.Hidden;
            this.cmbbSensorFnMode.Visibility = Visibility.Hidden;
            this.spGestureShow.Visibility = Visibility.Hidden;
            // Both radios of a pair share one mode object as DataContext, so the XAML bindings of
            // the pair read and write the same Mode.
            this.radioDefault.DataContext = this.fuctionMode;
            this.radioCustom.DataContext = this.fuctionMode;
            this.radioButton.DataContext = this.gestureShow;
            this.radioGesture.DataContext = this.gestureShow;
            // Only MOUSE and KEYBOARD create a product page, and scvProduct's height follows it:
            // 500 for the mouse page, 400 for the keyboard page.
            if (this.fm.DevType == DeviceType.MOUSE) {
                this.pageProduct = new PageMouse(this._mainWindow, this.fm);
                this.scvProduct.Height = 500.0;
            } else if (this.fm.DevType == DeviceType.KEYBOARD) {
                this.pageProduct = new PageKeyboard(this.fm);
                this.scvProduct.Height = 400.0;
            }
            // MenuKeyboard also receives pageProduct, unlike the other menus.
            this._kbdMenu = new MenuKeyboard(this._mainWindow, this.fm, this.pageProduct);
            // A TgMouseV2 gets MenuButtonV2; any other fm gets MenuButtonV1.
            if (this.fm is TgMouseV2) {
                this._btnMenu = new MenuButtonV2(this._mainWindow, this.fm);
            } else {
                this._btnMenu = new MenuButtonV1(this._mainWindow, this.fm);
            }
            this._dpiMenu = new MenuDpiWelveren(this._mainWindow, this.fm);
            this._macroMenu = new MenuMacroWelveren(this._mainWindow, this.fm);
            this._profileMenu = new MenuProfile(this._mainWindow, this.fm);
            this._programMenu = new MenuProgram(this._mainWindow, this.fm);
            this._multiMediaMenu = new MenuMultiMedia(this._mainWindow, this.fm);
            this._shortcutMenu = new MenuShortcut(this._mainWindow, this.fm);
            this._textMenu = new MenuText(this._mainWindow, this.fm);
            this._digitizerMenu = new MenuDigitizer(this._mainWindow, this.fm);
            this._advanceMenu = new MenuAdvance();
            this._menuSOCD = new MenuSOCDTg(this._mainWindow, this.fm);
            // The detail column starts collapsed; a key selection widens it.
            this.gdSub.ColumnDefinitions[0].Width = new GridLength(0.0);
            // Key data is loaded before lvDistribution binds to ObscKeyButtons and before
            // checkFunction decides the mode below.
            device.GetFunctionParam();
            this.lvDistribution.ItemsSource = this.fm.ObscKeyButtons;
            // The product page starts on the normal layer, matching the highlighted normal button.
            this.pageProduct.FnModeChanged(PageProduct.PAGE_MODE.Normal);
            this.frameProduct.Navigate(this.pageProduct);
            this._isMouseClickEnable = true;
            this._profileConfigPage = new PageProfileConfig(this._mainWindow, this.fm);
            this.framProfile.Navigate(this._profileConfigPage);
            // Default if checkFunction reports true, otherwise Custom. This runs before Loaded
            // attaches RaidoModeChanged to RadioModeChanged, so this assignment cannot reach that
            // handler.
            this.fuctionMode.Mode = this.pageProduct.checkFunction() ? UserModeIndex.Default : UserModeIndex.Custom;
            // Called with null arguments to collapse gdMain's first column to 0 and show
            // btnExtand.
            this.btnContract_Click(null, null);
            // Three keyboard layouts. Report rate only: report supported, and either not
            // ISOCDSingle or IWireless. SOCD only: report unsupported and ISOCDSingle. Both:
            // report supported, ISOCDSingle and not IWireless. Any other case keeps the layout set
            // so far.
            if (this.fm is TgKeyboard) {
                TgKeyboard keyboard = (TgKeyboard)this.fm;
                if (keyboard.IsSupportReport && (!(keyboard is ISOCDSingle) || (keyboard is IWireless))) {
                    this.lbReportRate.Visibility = Visibility.Visible;
                    this.cmbbxReportRate.Visibility = Visibility.Visible;
                    this.radioDefault.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    this.radioCustom.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    this.radioDefault.Margin = new Thickness(45.0, 0.0, 0.0, 0.0);
                    this.radioCustom.Margin = new Thickness(-120.0, 0.0, 0.0, 0.0);
                    // Items are "NHz" strings built from KeyboardReport values.
                    // cmbbxReportRate_SelectionChanged turns them back into numbers by cutting at
                    // the first 'H'.
                    List<string> list = new List<string>();
                    foreach (KeyValuePair<int, int> pair in keyboard.KeyboardReport) {
                        list.Add($"{pair.Value.ToString()}{"Hz"}");
                    }
                    this.cmbbxReportRate.ItemsSource = list;
                    byte speed = 0;
                    byte rate = 0;
                    // Here the profile comes from fm.sel_profile_id cast to byte. Loaded and
                    // ProfileSelectedChanged later reselect using the profile that HidDevice
                    // reports as active.
                    if (keyboard.HidDevice.GetDevicePollingRate((byte)this.fm.sel_profile_id, ref speed, ref rate)) {
                        foreach (KeyValuePair<int, int> pair2 in keyboard.KeyboardReport) {
                            if (pair2.Key == rate) {
                                this._isManual = false;
                                this.cmbbxReportRate.SelectedItem = $"{pair2.Value}Hz";
                                this._isManual = true;
                            }
                        }
                    }
                } else if (!keyboard.IsSupportReport && (keyboard is ISOCDSingle)) {
                    this.spLine1.Visibility = Visibility.Visible;
                    this.spLine1.Margin = new Thickness(0.0, 10.0, 0.0, 0.0);
                    this.lbReportRate.Visibility = Visibility.Collapsed;
                    this.cmbbxReportRate.Visibility = Visibility.Collapsed;
                    this.radioDefault.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    this.radioCustom.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    this.radioDefault.Margin = new Thickness(45.0, 0.0, 0.0, 0.0);
                    this.radioCustom.Margin = new Thickness(-75.0, 0.0, 0.0, 0.0);
                    this.btnSOCDTip.Visibility = Visibility.Visible;
                    this.btnSOCDTip.Margin = new Thickness(0.0, 7.0, 0.0, 0.0);
                    this.lbSocd.Visibility = Visibility.Visible;
                    this.radioSOCDOn.Visibility = Visibility.Visible;
                    this.radioSOCDOff.Visibility = Visibility.Visible;
                    this.radioSOCDOn.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
                    this.radioSOCDOff.Margin = new Thickness(40.0, 0.0, 0.0, 0.0);
                    this.gdFuncCol_2.Width = new GridLength(3.0, GridUnitType.Pixel);
                    // The SOCD state read from the device is mirrored in the radios, with
                    // _isManual cleared around the programmatic check.
                    ISOCDSingle single = (ISOCDSingle)keyboard;
                    bool param = false;
                    single.GetSOCDMode(ref param);
                    this._isManual = false;
                    if (param) {
                        this.radioSOCDOn.IsChecked = true;
                    } else {
                        this.radioSOCDOff.IsChecked = true;
                    }
                    this._isManual = true;
                } else if (keyboard.IsSupportReport && (keyboard is ISOCDSingle)) {
                    // Both-controls layout: gdCenter spans all three columns at 600 width, and
                    // negative margins pull the report-rate controls left to share the row with
                    // the SOCD controls.
                    Grid.SetColumn(this.gdCenter, 0);
                    Grid.SetColumnSpan(this.gdCenter, 3);
                    this.gdCenter.Width = 600.0;
                    this.btnSOCDTip.Visibility = Visibility.Visible;
                    this.btnSOCDTip.Margin = new Thickness(110.0, 7.0, 0.0, 0.0);
                    this.spLine1.Visibility = Visibility.Visible;
                    this.spLine1.Margin = new Thickness(-210.0, 10.0, 0.0, 0.0);
                    this.spLine2.Visibility = Visibility.Visible;
                    this.spLine2.Margin = new Thickness(-90.0, 10.0, 0.0, 0.0);
                    this.lbReportRate.Visibility = Visibility.Collapsed;
                    this.cmbbxReportRate.Visibility = Visibility.Collapsed;
                    this.radioDefault.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    this.radioCustom.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    this.radioDefault.Margin = new Thickness(45.0, 0.0, 0.0, 0.0);
                    this.radioCustom.Margin = new Thickness(-190.0, 0.0, 0.0, 0.0);
                    this.lbSocd.Visibility = Visibility.Visible;
                    this.radioSOCDOn.Visibility = Visibility.Visible;
                    this.radioSOCDOff.Visibility = Visibility.Visible;
                    this.lbSocd.Margin = new Thickness(120.0, 0.0, 0.0, 0.0);
                    this.radioSOCDOn.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
                    this.radioSOCDOff.Margin = new Thickness(150.0, 0.0, 0.0, 0.0);
                    this.gdFuncCol_2.Width = new GridLength(3.0, GridUnitType.Pixel);
                    ISOCDSingle single2 = (ISOCDSingle)keyboard;
                    bool socdOn = false;
                    single2.GetSOCDMode(ref socdOn);
                    this._isManual = false;
                    if (socdOn) {
                        this.radioSOCDOn.IsChecked = true;
                    } else {
                        this.radioSOCDOff.IsChecked = true;
                    }
                    this._isManual = true;
                    // The report-rate setup repeats the rate-only branch: fill the list, then
                    // select the entry for the rate code read for fm.sel_profile_id.
                    this.lbReportRate.Visibility = Visibility.Visible;
                    this.cmbbxReportRate.Visibility = Visibility.Visible;
                    this.lbReportRate.Margin = new Thickness(-90.0, 0.0, 0.0, 0.0);
                    this.cmbbxReportRate.Margin = new Thickness(-60.0, 0.0, 0.0, 0.0);
                    List<string> list = new List<string>();
                    foreach (KeyValuePair<int, int> pair3 in keyboard.KeyboardReport) {
                        list.Add($"{pair3.Value.ToString()}{"Hz"}");
                    }
                    this.cmbbxReportRate.ItemsSource = list;
                    byte speed = 0;
                    byte rate = 0;
                    if (keyboard.HidDevice.GetDevicePollingRate((byte)this.fm.sel_profile_id, ref speed, ref rate)) {
                        foreach (KeyValuePair<int, int> pair4 in keyboard.KeyboardReport) {
                            if (pair4.Key == rate) {
                                this._isManual = false;
                                this.cmbbxReportRate.SelectedItem = $"{pair4.Value}Hz";
                                this._isManual = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns wheel input into horizontal scrolling: a positive Delta scrolls two lines left, a
        /// zero or negative Delta two lines right.
        /// </summary>
        private void ScvProduct_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer viewer = sender as ScrollViewer;
            // Only Delta's sign is used, so a single event scrolls two lines whatever its size.
            if (e.Delta > 0) {
                viewer.LineLeft();
                viewer.LineLeft();
            } else {
                viewer.LineRight();
                viewer.LineRight();
            }
            // Marking the event handled stops the ScrollViewer's own vertical wheel scrolling.
            e.Handled = true;
        }

        /// <summary>
        /// Handler for fm.ProfileSelectedChanged. The work runs through Dispatcher.Invoke, so
        /// controls are touched on the UI thread whichever thread raised the event, and that thread
        /// waits until it finishes. It reloads key data, recomputes Default/Custom, runs the
        /// two-argument RaidoModeChanged for the profile at selectedId, returns to the normal layer
        /// and reselects the report rate.
        /// </summary>
        private void ProfileSelectedChanged(byte profileID, int selectedId, int oldId)
        {
            base.Dispatcher.Invoke(delegate () {
                ((IInputDevice)this.fm).GetFunctionParam();
                this.pageProduct.InitButtonInfo<DeviceBase>(this.fm);
                // The mode is recomputed from the product page's checkFunction after
                // InitButtonInfo has loaded the new profile's keys.
                this.fuctionMode.Mode = this.pageProduct.checkFunction() ? UserModeIndex.Default : UserModeIndex.Custom;
                this.RaidoModeChanged(this.fuctionMode.Mode, selectedId);
                // Called with null arguments to set sel_fn_layer to 0 and rebind lvDistribution to
                // the normal-layer keys.
                this.btnNormalMode_Click(null, null);
                // Same report-rate resync as PageFunction_Loaded, using the profile the device
                // reports as active.
                if (this.fm is TgKeyboard) {
                    TgKeyboard keyboard = (TgKeyboard)this.fm;
                    if (keyboard.IsSupportReport) {
                        byte speed = 0;
                        byte rate = 0;
                        byte nChlProfID = 0;
                        keyboard.HidDevice.GetProfileActive(ref nChlProfID);
                        if (keyboard.HidDevice.GetDevicePollingRate(nChlProfID, ref speed, ref rate)) {
                            foreach (KeyValuePair<int, int> pair in keyboard.KeyboardReport) {
                                if (pair.Key == rate) {
                                    this._isManual = false;
                                    this.cmbbxReportRate.SelectedItem = $"{pair.Value}Hz";
                                    this._isManual = true;
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Handler for fuctionMode.RadioModeChanged. Default calls SetFunctionDefault only if
        /// CurrentProfile's key settings differ from ProfileDefalut. Custom calls SetFunctionBackup
        /// only if they match. In both cases it then reloads data, rebuilds the product page and
        /// returns to the normal layer; if no call was needed, nothing else happens.
        /// </summary>
        private void RaidoModeChanged(UserModeIndex mode)
        {
            IInputDevice device = this.fm as IInputDevice;
            ProfileBase currentProfile = this.fm.CurrentProfile;
            if (mode == UserModeIndex.Default) {
                if (!currentProfile.CompareKeyButtonParam(this.fm.ProfileDefalut)) {
                    this.fm.SetFunctionDefault();
                    device.GetFunctionParam();
                    this.pageProduct.InitButtonInfo<DeviceBase>(this.fm);
                    this.btnNormalMode_Click(null, null);
                }
            } else {
                // profileID is a local set to 0, so this test rests on sameAsDefault alone.
                int profileID = 0;
                bool sameAsDefault = currentProfile.CompareKeyButtonParam(this.fm.ProfileDefalut);
                if ((profileID == 0) && sameAsDefault) {
                    this.fm.SetFunctionBackup();
                    device.GetFunctionParam();
                    this.pageProduct.InitButtonInfo<DeviceBase>(this.fm);
                    this.btnNormalMode_Click(null, null);
                }
            }
        }

        /// <summary>
        /// Same decision as the one-argument overload, but for ObscProfiles[selectedId], which must
        /// be a valid index. Instead of switching to the normal layer, it rebinds lvDistribution to
        /// the collection of the current sel_fn_layer.
        /// </summary>
        private void RaidoModeChanged(UserModeIndex mode, int selectedId)
        {
            IInputDevice device = this.fm as IInputDevice;
            ProfileBase base2 = this.fm.ObscProfiles[selectedId];
            if (mode == UserModeIndex.Default) {
                if (!base2.CompareKeyButtonParam(this.fm.ProfileDefalut)) {
                    this.fm.SetFunctionDefault();
                    device.GetFunctionParam();
                    // ItemsSource is set to null first because assigning the same collection
                    // instance again would not make the ListView reload its items.
                    this.lvDistribution.ItemsSource = null;
                    this.lvDistribution.ItemsSource = (this.fm.sel_fn_layer == 0) ? this.fm.ObscKeyButtons : this.fm.ObscFnKeyButtons;
                    this.pageProduct.InitButtonInfo<DeviceBase>(this.fm);
                }
            } else {
                int profileID = 0;
                bool sameAsDefault = base2.CompareKeyButtonParam(this.fm.ProfileDefalut);
                if ((profileID == 0) && sameAsDefault) {
                    this.fm.SetFunctionBackup();
                    device.GetFunctionParam();
                    this.lvDistribution.ItemsSource = null;
                    this.lvDistribution.ItemsSource = (this.fm.sel_fn_layer == 0) ? this.fm.ObscKeyButtons : this.fm.ObscFnKeyButtons;
                    this.pageProduct.InitButtonInfo<DeviceBase>(this.fm);
                }
            }
        }

        /// <summary>
        /// Acts only for IGesture devices that have a product page. Button shows the product page's
        /// Fn layout and Gesture its gesture layout; other GestureShowIndex values change nothing.
        /// </summary>
        private void RaidoGestureShowChanged(GestureShowIndex mode)
        {
            if ((this.fm is IGesture) && (this.pageProduct != null)) {
                switch (mode) {
                    case GestureShowIndex.Button:
                        this.pageProduct.FnModeChanged(PageProduct.PAGE_MODE.Fn);
                        break;

                    case GestureShowIndex.Gesture:
                        this.pageProduct.FnModeChanged(PageProduct.PAGE_MODE.Gesture);
                        break;
                }
            }
        }

        /// <summary>
        /// A product-page key carries its KeyId in Tag. The loop finds the first ObscKeyButtons
        /// entry with that KeyId and selects the same position in lvDistribution, which drives
        /// LvDistribution_SelectionChanged. With KeyIds [1, 2, 7] and Tag 7, position 2 is
        /// selected; with no match, the selection is unchanged.
        /// </summary>
        private void KeyButton_Click(object sender, RoutedEventArgs e)
        {
            int keyId = Convert.ToInt32((sender as CheckBox).Tag);
            int selectedIndex = 0;
            foreach (KeyButtonParamBase base2 in this.fm.ObscKeyButtons) {
                if (base2.KeyId == keyId) {
                    this.lvDistribution.SelectedIndex = selectedIndex;
                    this.lvDistribution.ScrollIntoView(this.lvDistribution.SelectedItem);
                    break;
                }
                selectedIndex++;
            }
        }

        /// <summary>
        /// Filters the visible rows of the current layer. Index 0 gives every row height 0x23 (35).
        /// Index 1 gives customized rows 35 and hides the rest with 0. Index -1, seen while
        /// ItemsSource is replaced, changes nothing.
        /// </summary>
        private void CmbbDistribution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = (sender as ComboBox).SelectedIndex;
            if (index >= 0) {
                foreach (KeyButtonParamBase base2 in (this.fm.sel_fn_layer == 0) ? this.fm.ObscKeyButtons : this.fm.ObscFnKeyButtons) {
                    base2.ItemHight = ((index == 0) || base2.IsCustom) ? 0x23 : 0;
                }
            }
        }

        /// <summary>
        /// For IGesture devices, position 3 on the Fn layer shows the gesture toggle and selects
        /// Gesture; any other choice hides it and selects Button. Rows with KeyId 0x10 to 0x13 (16
        /// to 19) are hidden unless position 3 is chosen, and every other row gets height 0x24.
        /// Then the key selection is cleared and the position goes to SetSensorFnMode: index 2
        /// hides keys 16 to 19 and sends 2.
        /// </summary>
        private void CmbbSensorFnMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = (sender as ComboBox).SelectedIndex;
            if ((index >= 0) && (this.fm is IGesture)) {
                if ((index == 3) && (this.fm.sel_fn_layer == 1)) {
                    this.spGestureShow.Visibility = Visibility.Visible;
                    this.gestureShow.Mode = GestureShowIndex.Gesture;
                } else {
                    this.spGestureShow.Visibility = Visibility.Hidden;
                    this.gestureShow.Mode = GestureShowIndex.Button;
                }
                // Walks whatever lvDistribution currently shows and casts each item to
                // KeyButtonParamBase. These heights replace the ones the cmbbDistribution filter
                // set.
                foreach (object item in this.lvDistribution.ItemsSource) {
                    KeyButtonParamBase base2 = item as KeyButtonParamBase;
                    if (((index != 3) && (base2.KeyId >= 0x10)) && (base2.KeyId <= 0x13)) {
                        base2.ItemHight = 0;
                    } else {
                        base2.ItemHight = 0x24;
                    }
                }
                this.lvDistribution.SelectedIndex = -1;
                ((TgMouse)this.fm).SetSensorFnMode((byte)index);
            }
        }

        /// <summary>
        /// Raised through ControlEventSetter. Only when gdFrame is in grid column 0, it widens the
        /// detail column: to 174 for the action entries and to 350 for entries with a menu. The
        /// switch tests the list position against entry IDs, which line up for positions 0 to 14.
        /// </summary>
        public void LvDefault_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Grid.GetColumn(this.gdFrame) == 0) {
                int index = this.lvBtnFunction.SelectedIndex;
                if (-1 != index) {
                    switch (index) {
                        case 0:
                        case 5:
                        case 9:
                        case 10:
                        case 0x10:
                            AnimationEffect.GridColumnWidthScale(this.gdSub.ColumnDefinitions[0], 174.0, 200, new EventHandler(this.GridColumnWidthScale_Completed));
                            break;

                        default:
                            AnimationEffect.GridColumnWidthScale(this.gdSub.ColumnDefinitions[0], 350.0, 200, new EventHandler(this.GridColumnWidthScale_Completed));
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Central key-selection handler. -1 clears the key highlight and collapses the detail
        /// column. Otherwise it sets fm.CurrentButton from the active layer's collection and
        /// selects the function entry matching the key's IconID. It also updates the detail area,
        /// highlights the key on the product page and, on a gesture device's Fn layer, switches
        /// gestureShow by KeyId.
        /// </summary>
        private void LvDistribution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int selectedIndex = (sender as ListView).SelectedIndex;
            if (-1 == selectedIndex) {
                this.pageProduct.SetKeyButtonState(selectedIndex);
                AnimationEffect.GridColumnWidthScale(this.gdSub.ColumnDefinitions[0], 0.0, 200, new EventHandler(this.GridColumnWidthScale_Completed));
            } else {
                // keyId is taken from ObscKeyButtons at this position on either layer, while
                // CurrentButton below comes from the active layer's collection at the same
                // position.
                int keyId = this.fm.ObscKeyButtons[selectedIndex].KeyId;
                // On the normal layer of an IMouse, keys with KeyId 10 to 13 cannot be given the
                // Fn entry, found at position 10. Every other key re-enables it, overriding the
                // IsSuppportSetFnKey value set elsewhere.
                if ((0 == this.fm.sel_fn_layer) && (this.fm is IMouse)) {
                    if ((keyId >= 10) && (keyId <= 13)) {
                        this._listBtnFuncData[10].IsEnabled = false;
                    } else {
                        this._listBtnFuncData[10].IsEnabled = true;
                    }
                }
                this.fm.CurrentButton = (this.fm.sel_fn_layer == 0) ? this.fm.ObscKeyButtons[selectedIndex] : this.fm.ObscFnKeyButtons[selectedIndex];
                // Setting the index here reaches SetBtnFunctionItem through
                // LvBtnFunction_SelectionChanged only if the pointer is over that list, hence the
                // explicit call below. IconID is mapped to its list position.
                this.lvBtnFunction.SelectedIndex = this._listBtnFuncData.FindIndex(item => item.ID == this.fm.CurrentButton.IconID);
                // SetBtnFunctionItem receives the IconID as the entry ID. A menu ID opens that
                // menu, an action ID only widens the column to 174, and an IconID with no entry
                // leaves lvBtnFunction at -1.
                this.SetBtnFunctionItem(selectedIndex, this.fm.CurrentButton.IconID);
                this.pageProduct.SetKeyButtonState(keyId);
                // On a gesture device's Fn layer, KeyIds 0x10 to 0x13 are the rows that
                // CmbbSensorFnMode_SelectionChanged hides outside mode 3. Selecting one switches
                // the product page to the gesture view, and any other key switches it back.
                if ((this.fm is IGesture) && (this.fm.sel_fn_layer == 1)) {
                    if ((this.fm.CurrentButton.KeyId < 0x10) || (this.fm.CurrentButton.KeyId > 0x13)) {
                        this.gestureShow.Mode = GestureShowIndex.Button;
                    } else {
                        this.gestureShow.Mode = GestureShowIndex.Gesture;
                    }
                }
            }
        }

        /// <summary>
        /// Follows every successful function write from the action methods below and, through the
        /// static MenuBase event, from detail menus. It sets IsCustom, copies the new values into
        /// CurrentButton, sets the row height, recomputes Default/Custom and updates the product
        /// page. If the key is being held, it passes a VirtualFunctionParam built from the old
        /// setting to DataSource.
        /// </summary>
        private unsafe void KeyButtonFunctionChanged(KeyButtonParamBase paramNew, KeyButtonParamBase paramOld)
        {
            IInputDevice device = this.fm as IInputDevice;
            int selectedIndex = this.cmbbDistribution.SelectedIndex;
            // For devices flagged IsWelverenDevice, IsCustom is true whenever paramNew differs
            // from GetKeyDefaultFunction for its KeyId. For other devices, the IsCustom value the
            // caller set is kept.
            if (this.fm.IsWelverenDevice) {
                KeyButtonUnit keyDefaultFunction = ((IInputDevice)this.fm).GetKeyDefaultFunction(paramNew.KeyId, 0);
                paramNew.IsCustom = !paramNew.Compare(keyDefaultFunction);
            }
            // paramOld stays a separate copy made by the callers, so it keeps the old values after
            // CurrentButton is overwritten here.
            this.fm.CurrentButton.Copy(paramNew);
            // The row stays visible when it is custom or the filter shows all keys (index 0).
            // Under the custom-only filter, resetting a key to its default hides its row by giving
            // it height 0.
            this.fm.CurrentButton.ItemHight = (this.fm.CurrentButton.IsCustom || (selectedIndex == 0)) ? 0x24 : 0;
            // Any custom key forces Custom. A non-custom change while in Custom scans both layers
            // and returns to Default only if no key on either is custom; in Default, a non-custom
            // change leaves the mode alone.
            if (this.fm.CurrentButton.IsCustom) {
                this.fuctionMode.Mode = UserModeIndex.Custom;
            } else if (this.fuctionMode.Mode == UserModeIndex.Custom) {
                // Example: if only an Fn-layer key is custom, the first loop finds nothing, the
                // second clears allDefault, and the mode stays Custom.
                bool allDefault = true;
                ObservableCollection<KeyButtonParamBase> obscKeyButtons = this.fm.ObscKeyButtons;
                ObservableCollection<KeyButtonParamBase> obscFnKeyButtons = this.fm.ObscFnKeyButtons;
                foreach (KeyButtonParamBase base3 in obscKeyButtons) {
                    if (base3.IsCustom) {
                        allDefault = false;
                        break;
                    }
                }
                foreach (KeyButtonParamBase base4 in obscFnKeyButtons) {
                    if (!allDefault) {
                        break;
                    }
                    if (base4.IsCustom) {
                        allDefault = false;
                        break;
                    }
                }
                this.fuctionMode.Mode = allDefault ? UserModeIndex.Default : UserModeIndex.Custom;
            }
            // The product page is updated with paramNew's KeyId and the CurrentButton just copied.
            this.pageProduct.SetKeyButtonState(paramNew.KeyId);
            this.pageProduct.FunctionChanged<KeyButtonParamBase>(this.fm.CurrentButton);
            // IsPressed and KeyFnState are indexed by the button's ID, not its KeyId.
            if (device.IsPressed[paramNew.ID]) {
                int selectedDeviceId = Global.SelectedDeviceId;
                // Only old FunctionId values in this list lead to the call. A mouse passes
                // paramOld.Data[0] in the fourth argument, and a keyboard passes 0 there.
                if (((((((paramOld.FunctionId == 1) || (paramOld.FunctionId == 3)) || ((paramOld.FunctionId == 5) || (paramOld.FunctionId == 0x20))) || ((paramOld.FunctionId == 0x26) || (paramOld.FunctionId == 6))) || (((paramOld.FunctionId == 11) || (paramOld.FunctionId == 0x2d)) || (paramOld.FunctionId == 12))) || ((paramOld.FunctionId == 13) || (paramOld.FunctionId == 14))) || (paramOld.FunctionId == 15)) {
                    if (this.fm is IMouse) {
                        VirtualFunctionParam param = MainWindow.GetVirtualFunctionParam(paramOld, (uint)this.fm.Vid, (uint)this.fm.Pid, paramOld.Data[0], device.KeyFnState[paramOld.ID], selectedDeviceId);
                        // The address of the stack-local struct is passed as an int, which is why
                        // the method is unsafe. The pointer refers to this frame and is meaningful
                        // only during the call.
                        DataSource.SetMouseVirturalFunction((int)(&param), DataSource.callbackFunc);
                    } else if (this.fm is IKeyboard) {
                        VirtualFunctionParam param2 = MainWindow.GetVirtualFunctionParam(paramOld, (uint)this.fm.Vid, (uint)this.fm.Pid, 0, device.KeyFnState[paramOld.ID], selectedDeviceId);
                        DataSource.SetKeyboardVirturalFunction((int)(&param2), DataSource.callbackFunc);
                    }
                }
            }
        }

        /// <summary>
        /// Acts only when the pointer is over the list. Selections set by code, in LanguageChanged
        /// or LvDistribution_SelectionChanged, therefore do not run SetBtnFunctionItem a second
        /// time.
        /// </summary>
        private void LvBtnFunction_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView view = sender as ListView;
            if ((view != null) && view.IsMouseOver) {
                // Translates the list position into the entry ID, or -1 for no selection, because
                // SetBtnFunctionItem works with IDs.
                int selectedIndex = (view.SelectedIndex >= 0) ? this._listBtnFuncData[view.SelectedIndex].ID : -1;
                this.SetBtnFunctionItem(this.lvDistribution.SelectedIndex, selectedIndex);
            }
        }

        /// <summary>
        /// functionSel is an entry ID. -1 widens the detail column to 174. With a key selected,
        /// action IDs (0, 5, 9, 10, 0x10) also only widen it to 174 without performing the action,
        /// and any other ID goes to SetDetailMenu. With no key selected, a non-negative ID does
        /// nothing.
        /// </summary>
        private void SetBtnFunctionItem(int distriSel, int functionSel)
        {
            if (-1 == functionSel) {
                AnimationEffect.GridColumnWidthScale(this.gdSub.ColumnDefinitions[0], 174.0, 200, new EventHandler(this.GridColumnWidthScale_Completed));
            } else if (-1 != distriSel) {
                // Reads lvDistribution.SelectedIndex again rather than distriSel, and always from
                // ObscKeyButtons.
                int keyId = this.fm.ObscKeyButtons[this.lvDistribution.SelectedIndex].KeyId;
                switch (functionSel) {
                    case 0:
                    case 5:
                    case 9:
                    case 10:
                    case 0x10:
                        AnimationEffect.GridColumnWidthScale(this.gdSub.ColumnDefinitions[0], 174.0, 200, new EventHandler(this.GridColumnWidthScale_Completed));
                        break;

                    default:
                        this.SetDetailMenu(functionSel, keyId);
                        break;
                }
            }
        }

        /// <summary>
        /// Maps an entry ID either to an immediate write (0 default, 5 LED, 9 disable, 10 Fn, 0x10
        /// chatbot) or to a cached menu. A menu widens the column to 350, is navigated to, then
        /// reloaded. Actions and unknown IDs widen to 174 and navigate to a new empty MenuBase, so
        /// the previous menu no longer shows.
        /// </summary>
        private void SetDetailMenu(int id, int keyId)
        {
            MenuBase menuItem = null;
            switch (id) {
                case 0:
                    this.SetKeyButtonDefault();
                    break;

                case 1:
                    menuItem = this._kbdMenu;
                    break;

                case 2:
                    menuItem = this._btnMenu;
                    break;

                case 3:
                    menuItem = this._dpiMenu;
                    break;

                case 4:
                    menuItem = this._macroMenu;
                    break;

                case 5:
                    this.SetButtonSwitchLed();
                    break;

                case 6:
                    menuItem = this._profileMenu;
                    break;

                case 7:
                    menuItem = this._multiMediaMenu;
                    break;

                case 8:
                    menuItem = this._shortcutMenu;
                    break;

                case 9:
                    this.SetButtonDisable();
                    break;

                case 10:
                    this.SetButtonFnFunction();
                    break;

                case 11:
                    menuItem = this._programMenu;
                    break;

                case 12:
                    menuItem = this._textMenu;
                    break;

                case 13:
                    menuItem = this._digitizerMenu;
                    break;

                case 14:
                    menuItem = this._advanceMenu;
                    break;

                case 0x10:
                    this.SetButtonAIFunction();
                    break;

                case 15:
                    menuItem = this._menuSOCD;
                    break;
            }
            if (menuItem != null) {
                AnimationEffect.GridColumnWidthScale(this.gdSub.ColumnDefinitions[0], 350.0, 200, new EventHandler(this.GridColumnWidthScale_Completed));
                this.frameDetailMenu.Navigate(menuItem);
                menuItem.ReLoad();
            } else {
                AnimationEffect.GridColumnWidthScale(this.gdSub.ColumnDefinitions[0], 174.0, 200, new EventHandler(this.GridColumnWidthScale_Completed));
                this.frameDetailMenu.Navigate(new MenuBase());
            }
        }

        /// <summary>
        /// Builds the default parameters for CurrentButton on the current layer from
        /// ProfileDefalut: a ButtonParam for mice, a KeyParam for keyboards, nothing for other
        /// types. It writes them only if they differ from the current values, and runs
        /// KeyButtonFunctionChanged only when SetKeyButtonFunction returns true.
        /// </summary>
        private void SetKeyButtonDefault()
        {
            KeyButtonParamBase item = null;
            // Snapshot of the current settings taken before any write, later passed as paramOld.
            KeyButtonParamBase paramOld = new KeyButtonParamBase(base.fm);
            paramOld.Copy(base.fm.CurrentButton);
            int sel_fn_layer = base.fm.sel_fn_layer;
            int buttonId = base.fm.CurrentButton.ID;
            // The second argument selects the Fn-layer default when sel_fn_layer is non-zero.
            ProfileKeyButtonParam param2 = base.fm.ProfileDefalut.GetDefaultKeyButtonParam(buttonId, sel_fn_layer != 0);
            if (base.fm.DevType == DeviceType.MOUSE) {
                item = new ButtonParam(buttonId, param2.KeyId, param2.FunctionId, param2.Data, base.fm, false, sel_fn_layer != 0);
            } else if (base.fm.DevType == DeviceType.KEYBOARD) {
                item = new KeyParam(buttonId, param2.KeyId, param2.FunctionId, param2.Data, base.fm, false, sel_fn_layer != 0);
            }
            if (((item != null) && !item.Compare(base.fm.CurrentButton)) && base.fm.SetKeyButtonFunction(item, false)) {
                this.KeyButtonFunctionChanged(item, paramOld);
            }
        }

        /// <summary>
        /// Writes the LED-control function for the current key. ILightModeV2 devices get FunctionId
        /// 0x35 with data {1, 1, 0, 0, 0}; others get FunctionId 30 with five zero bytes.
        /// </summary>
        private void SetButtonSwitchLed()
        {
            KeyButtonParamBase paramNew = new KeyButtonParamBase(base.fm);
            KeyButtonParamBase paramOld = new KeyButtonParamBase(base.fm);
            paramOld.Copy(base.fm.CurrentButton);
            paramNew.ID = base.fm.CurrentButton.ID;
            paramNew.KeyId = base.fm.CurrentButton.KeyId;
            paramNew.IsCustom = true;
            paramNew.Name = LangLibrary.Language.GetText(LangKey.LedControl);
            paramNew.Data = new byte[5];
            if (base.fm is ILightModeV2) {
                paramNew.Data = new byte[] { 1, 1, 0, 0, 0 };
                paramNew.FunctionId = 0x35;
            } else {
                paramNew.FunctionId = 30;
            }
            // Compare guards the write, so choosing the same action again sends nothing to the
            // device.
            if (!paramNew.Compare(base.fm.CurrentButton) && base.fm.SetKeyButtonFunction(paramNew, false)) {
                this.KeyButtonFunctionChanged(paramNew, paramOld);
            }
        }

        /// <summary>
        /// Writes FunctionId 0 for the current key, keeping its first five data bytes and taking
        /// its name from GetKeyString(0).
        /// </summary>
        private void SetButtonDisable()
        {
            KeyButtonParamBase paramNew = new KeyButtonParamBase(base.fm);
            KeyButtonParamBase paramOld = new KeyButtonParamBase(base.fm);
            paramOld.Copy(base.fm.CurrentButton);
            paramNew.ID = base.fm.CurrentButton.ID;
            paramNew.KeyId = base.fm.CurrentButton.KeyId;
            paramNew.IsCustom = true;
            paramNew.Name = $"{((IInputDevice)base.fm).GetKeyString(0)}";
            // BlockCopy needs both Data arrays to hold at least five bytes. paramNew.Data is
            // whatever the KeyButtonParamBase constructor provides, since it is not reassigned
            // here.
            Buffer.BlockCopy(base.fm.CurrentButton.Data, 0, paramNew.Data, 0, 5);
            paramNew.FunctionId = 0;
            if (!paramNew.Compare(base.fm.CurrentButton) && base.fm.SetKeyButtonFunction(paramNew, false)) {
                this.KeyButtonFunctionChanged(paramNew, paramOld);
            }
        }

        /// <summary>
        /// Writes FunctionId 10 for the current key, with Data[0] set to 0x4d for a mouse or 0x40
        /// for a keyboard and the other four bytes zero.
        /// </summary>
        private void SetButtonFnFunction()
        {
            KeyButtonParamBase paramNew = new KeyButtonParamBase(base.fm);
            KeyButtonParamBase paramOld = new KeyButtonParamBase(base.fm);
            paramOld.Copy(base.fm.CurrentButton);
            paramNew.ID = base.fm.CurrentButton.ID;
            paramNew.KeyId = base.fm.CurrentButton.KeyId;
            paramNew.IsCustom = true;
            paramNew.Name = LangLibrary.Language.GetText(LangKey.Fn);
            paramNew.Data = new byte[5];
            if (base.fm.DevType == DeviceType.MOUSE) {
                paramNew.Data[0] = 0x4d;
            } else if (base.fm.DevType == DeviceType.KEYBOARD) {
                paramNew.Data[0] = 0x40;
            }
            paramNew.FunctionId = 10;
            if (!paramNew.Compare(base.fm.CurrentButton) && base.fm.SetKeyButtonFunction(paramNew, false)) {
                this.KeyButtonFunctionChanged(paramNew, paramOld);
            }
        }

        /// <summary>
        /// Writes FunctionId 0x5f for the current key, keeping its first five data bytes.
        /// </summary>
        private void SetButtonAIFunction()
        {
            KeyButtonParamBase paramNew = new KeyButtonParamBase(base.fm);
            KeyButtonParamBase paramOld = new KeyButtonParamBase(base.fm);
            paramOld.Copy(base.fm.CurrentButton);
            paramNew.ID = base.fm.CurrentButton.ID;
            paramNew.KeyId = base.fm.CurrentButton.KeyId;
            paramNew.IsCustom = true;
            paramNew.Name = $"{((IInputDevice)base.fm).GetKeyString(0)}";
            Buffer.BlockCopy(base.fm.CurrentButton.Data, 0, paramNew.Data, 0, 5);
            // Name, first set from GetKeyString(0), is overwritten here together with Context by
            // fm.Ai_Website.
            paramNew.Context = paramNew.Name = base.fm.Ai_Website;
            paramNew.FunctionId = 0x5f;
            if (!paramNew.Compare(base.fm.CurrentButton) && base.fm.SetKeyButtonFunction(paramNew, false)) {
                this.KeyButtonFunctionChanged(paramNew, paramOld);
            }
        }

        /// <summary>
        /// Animates gdMain's first column to 174 over 200 ms and hides this button;
        /// btnContract_Click reverses both.
        /// </summary>
        private void btnExtand_Click(object sender, RoutedEventArgs e)
        {
            AnimationEffect.GridColumnWidthScale(this.gdMain.ColumnDefinitions[0], 174.0, 200, new EventHandler(this.GridColumnWidthScale_Completed));
            this.btnExtand.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Animates gdMain's first column to 0 and shows btnExtand; InitPage calls it with null
        /// arguments to start collapsed.
        /// </summary>
        private void btnContract_Click(object sender, RoutedEventArgs e)
        {
            AnimationEffect.GridColumnWidthScale(this.gdMain.ColumnDefinitions[0], 0.0, 200, new EventHandler(this.GridColumnWidthScale_Completed));
            this.btnExtand.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shared completion handler for every column animation here. It unhooks itself from the
        /// finished ClockGroup, then writes the animation's To value as the target column's Width.
        /// </summary>
        public void GridColumnWidthScale_Completed(object sender, EventArgs e)
        {
            ClockGroup group = sender as ClockGroup;
            if (group != null) {
                group.Completed -= new EventHandler(this.GridColumnWidthScale_Completed);
                // The first child of the group is expected to be a GridLengthAnimation whose
                // Storyboard target is a ColumnDefinition.
                GridLengthAnimation timeline = (GridLengthAnimation)group.Children[0].Timeline;
                (Storyboard.GetTarget(timeline) as ColumnDefinition).Width = timeline.To;
            }
        }

        /// <summary>
        /// Switches to the normal layer and is also called from code with null arguments.
        /// sel_fn_layer is set first because every later step picks its collection by it. The Fn
        /// entry is re-enabled from IsSuppportSetFnKey, lvDistribution is rebound with the filter
        /// heights reapplied, and the sensor and gesture controls are hidden.
        /// </summary>
        private void btnNormalMode_Click(object sender, RoutedEventArgs e)
        {
            base.fm.sel_fn_layer = 0;
            this.btnTip.Visibility = Visibility.Hidden;
            this._listBtnFuncData[10].IsEnabled = ((TgDeviceBase)base.CurrentDevice).IsSuppportSetFnKey;
            this.gdFunctionConfig.Visibility = Visibility.Visible;
            this.SetFrontSideButtonState(true);
            if (this.pageProduct != null) {
                this.pageProduct.FnModeChanged(PageProduct.PAGE_MODE.Normal);
            }
            // The null assignment makes the ListView reload even when the new source is the
            // collection it already had.
            this.lvDistribution.ItemsSource = null;
            this.lvDistribution.ItemsSource = (base.fm.sel_fn_layer == 0) ? base.fm.ObscKeyButtons : base.fm.ObscFnKeyButtons;
            // Visible rows get 0x24 here, the same rule KeyButtonFunctionChanged applies to a
            // single row.
            int filterIndex = this.cmbbDistribution.SelectedIndex;
            foreach (KeyButtonParamBase base2 in (base.fm.sel_fn_layer == 0) ? base.fm.ObscKeyButtons : base.fm.ObscFnKeyButtons) {
                base2.ItemHight = (base2.IsCustom || (filterIndex == 0)) ? 0x24 : 0;
            }
            this.lbSensorFnMode.Visibility = Visibility.Hidden;
            this.cmbbSensorFnMode.Visibility = Visibility.Hidden;
            this.spGestureShow.Visibility = Visibility.Hidden;
            this.bdConfigArea.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Switches to the Fn layer. The Fn entry at position 10 is disabled and the function
        /// config panel hidden. The product page shows its gesture layout only if sensor mode 3 and
        /// Gesture are both chosen, otherwise its Fn layout. Sensor controls and bdConfigArea
        /// become visible only for IGesture devices.
        /// </summary>
        private void btnFnMode_Click(object sender, RoutedEventArgs e)
        {
            base.fm.sel_fn_layer = 1;
            this.btnTip.Visibility = Visibility.Visible;
            this._listBtnFuncData[10].IsEnabled = false;
            this.SetFrontSideButtonState(false);
            this.gdFunctionConfig.Visibility = Visibility.Hidden;
            if (this.pageProduct != null) {
                if ((this.cmbbSensorFnMode.SelectedIndex == 3) && (this.gestureShow.Mode == GestureShowIndex.Gesture)) {
                    this.pageProduct.FnModeChanged(PageProduct.PAGE_MODE.Gesture);
                } else {
                    this.pageProduct.FnModeChanged(PageProduct.PAGE_MODE.Fn);
                }
            }
            this.lvDistribution.ItemsSource = null;
            this.lvDistribution.ItemsSource = (base.fm.sel_fn_layer == 0) ? base.fm.ObscKeyButtons : base.fm.ObscFnKeyButtons;
            int filterIndex = this.cmbbDistribution.SelectedIndex;
            foreach (KeyButtonParamBase base2 in (base.fm.sel_fn_layer == 0) ? base.fm.ObscKeyButtons : base.fm.ObscFnKeyButtons) {
                base2.ItemHight = (base2.IsCustom || (filterIndex == 0)) ? 0x24 : 0;
            }
            // The chained assignment gives lbSensorFnMode, bdConfigArea and cmbbSensorFnMode the
            // same visibility.
            this.lbSensorFnMode.Visibility = this.bdConfigArea.Visibility = this.cmbbSensorFnMode.Visibility = (this.fm is IGesture) ? Visibility.Visible : Visibility.Hidden;
            // The gesture toggle appears only when sensor mode 3 is selected, matching
            // CmbbSensorFnMode_SelectionChanged on this layer.
            this.spGestureShow.Visibility = (this.cmbbSensorFnMode.SelectedIndex == 3) ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// The active layer's button gets the theme colors and is disabled so it cannot be pressed
        /// again. The other gets fixed dark colors and is enabled. True means the normal layer.
        /// </summary>
        private void SetFrontSideButtonState(bool bFront)
        {
            if (bFront) {
                this.btnNormalMode.Background = new SolidColorBrush(Global.COLOR_THEME);
                this.btnNormalMode.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnFnMode.Background = new SolidColorBrush(Color.FromRgb(0x21, 0x21, 0x21));
                this.btnFnMode.Foreground = new SolidColorBrush(Color.FromRgb(0xff, 0xff, 0xff));
                this.btnNormalMode.IsEnabled = false;
                this.btnFnMode.IsEnabled = true;
            } else {
                this.btnNormalMode.Background = new SolidColorBrush(Color.FromRgb(0x21, 0x21, 0x21));
                this.btnNormalMode.Foreground = new SolidColorBrush(Color.FromRgb(0xff, 0xff, 0xff));
                this.btnFnMode.Background = new SolidColorBrush(Global.COLOR_THEME);
                this.btnFnMode.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnNormalMode.IsEnabled = true;
                this.btnFnMode.IsEnabled = false;
            }
        }

        /// <summary>
        /// Drag-to-scroll for the product frame while the left button is held. The offset is the
        /// press point minus the current pointer position, both relative to the sending Frame, so
        /// moving the pointer left scrolls right.
        /// </summary>
        private void UIElement_OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed) {
                Frame frame = sender as Frame;
                Point position = e.MouseDevice.GetPosition(frame);
                double offsetX = this._clickPoint.X - position.X;
                this.scvProduct.ScrollToHorizontalOffset(this.scvProduct.HorizontalOffset + offsetX);
            }
        }

        /// <summary>
        /// Stores the press position that UIElement_OnMouseMove measures against.
        /// </summary>
        private void Content_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this._clickPoint = e.GetPosition((Frame)sender);
        }

        /// <summary>
        /// Left empty; UIElement_OnMouseMove checks the button state itself, so releasing needs no
        /// cleanup.
        /// </summary>
        private void Content_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Empty handler, as is frameLedEffect_MouseLeave below.
        /// </summary>
        private void frameLedEffect_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void frameLedEffect_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Sends a user-chosen rate to the device: "NHz" is cut at the first 'H' and parsed to N.
        /// The KeyboardReport key whose value is N is looked up (0 if none) and written for the
        /// profile the device reports as active. "500Hz" becomes 500 and then the key paired with
        /// 500. Nothing is written while _isManual is false.
        /// </summary>
        private void cmbbxReportRate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is read before the _isManual check, so it must be non-null whenever the
            // event fires.
            string str = this.cmbbxReportRate.SelectedItem.ToString();
            TgDeviceBase fm = this.fm as TgDeviceBase;
            if ((fm != null) && this._isManual) {
                int length = str.IndexOf('H');
                str = str.Substring(0, length);
                int rateValue = int.Parse(str);
                int rateCode = 0;
                // fm is cast to TgKeyboard here, so the combo is expected to change only on
                // keyboard devices.
                foreach (KeyValuePair<int, int> pair in ((TgKeyboard)fm).KeyboardReport) {
                    if (pair.Value == rateValue) {
                        rateCode = pair.Key;
                        break;
                    }
                }
                byte nChlProfID = 0;
                fm.HidDevice.GetProfileActive(ref nChlProfID);
                // The second argument is 1 unless fm is ITgTravelV2 or ITgTravelV3, which get 0.
                if (!(fm is ITgTravelV2) && !(fm is ITgTravelV3)) {
                    fm.HidDevice.SetDevicePollingRate(nChlProfID, 1, (byte)rateCode);
                } else {
                    fm.HidDevice.SetDevicePollingRate(nChlProfID, 0, (byte)rateCode);
                }
            }
        }

        /// <summary>
        /// Subscribed to MainWindow.ReportRateChanged in Loaded, but its body is empty.
        /// </summary>
        public void ReportRateChanged(byte dpi, byte dpiY)
        {
        }

        /// <summary>
        /// Writes SOCD off to the device when this radio becomes checked; nothing happens if fm is
        /// not ISOCDSingle.
        /// </summary>
        private void radioSOCDOff_Checked(object sender, RoutedEventArgs e)
        {
            ISOCDSingle fm = this.fm as ISOCDSingle;
            if (fm != null) {
                fm.SetSOCDMode(false);
            }
        }

        /// <summary>
        /// Writes SOCD on to the device when this radio becomes checked; nothing happens if fm is
        /// not ISOCDSingle.
        /// </summary>
        private void radioSOCDOn_Checked(object sender, RoutedEventArgs e)
        {
            ISOCDSingle fm = this.fm as ISOCDSingle;
            if (fm != null) {
                fm.SetSOCDMode(true);
            }
        }

        /// <summary>
        /// Mirrors an SOCD state reported from elsewhere in the radios, clearing _isManual around
        /// the check as InitPage does.
        /// </summary>
        public void SOCDModeChanged(bool isOpen)
        {
            this._isManual = false;
            if (isOpen) {
                this.radioSOCDOn.IsChecked = true;
            } else {
                this.radioSOCDOff.IsChecked = true;
            }
            this._isManual = true;
        }
    }
}
