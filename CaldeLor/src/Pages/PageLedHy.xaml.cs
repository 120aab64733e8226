/*
 * Drives the lighting page for one device: a button and region page per lighting region, an effect
 * page chosen by device type, and a colour panel with custom-colour buttons, a mode combo box, a
 * picker and eight preset blocks. Device events (effect, brightness, speed, direction, profile
 * switch) arrive through static events that are subscribed in Loaded and removed in Unloaded, and
 * they update the region pages and the colour panel. User colour actions all pass through
 * ColorChanged or ColorSelectedModeChanged, which edit _obscCustomColor (the current region's
 * colours), rebuild the colour buttons and write the list back through SaveColorToDevice as RGB
 * bytes. _currentRegionId and _currentColorId are the shared cursor into the profile's LED
 * parameters and that list, and must be valid before those methods run. The third column of gdMain
 * holds the colour panel and is animated open or shut depending on the device type and the
 * region's LedType.
 */
using CaldeLor.Dialogs;
using CaldeLor.Pages.PageModule;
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
using System.Windows.Threading;
using UiLibrary;
using BelteTor;

namespace CaldeLor.Pages
{
    public partial class PageLedHy : PageLed
    {
        /// <summary>
        /// Custom-colour button that the picker previews into and that carries the selected
        /// highlight; it is null whenever the buttons are cleared or rebuilt, or when no button
        /// matches the selected index.
        /// </summary>
        private Button _currenCustomButton;

        /// <summary>
        /// Position where the left button went down on the effect frame; drag scrolling measures
        /// its horizontal offset from this point.
        /// </summary>
        private Point _clickPoint = new Point(0, 0);

        #region Construct PageLed

        public PageLedHy(MainWindow mainWindow, DeviceBase device)
            :base()
        {
            // The named controls are created here, and InitPage fills them, so InitializeComponent
            // has to run before InitPage.
            InitializeComponent();
            InitParam(mainWindow, device);
            this.InitPage();

            // Event wiring waits for Loaded because Unloaded removes it again; pairing the two
            // keeps a page that is loaded more than once from holding duplicate handlers.
            this.Loaded += PageLed_Loaded;
            this.Unloaded += PageLed_Unloaded;
        }

        /// <summary>
        /// Typed view of the base window reference; as-cast yields null if the stored window is not
        /// a MainWindow.
        /// </summary>
        MainWindow _mainWindow
        {
            get
            {
                return _mainWnd as MainWindow;
            }
        }

        private void PageLed_Loaded(object sender, RoutedEventArgs e)
        {
            // Reference width for zooming the effect page: at ActualWidth 1665 the zoom is 1665 /
            // 1110 = 1.5.
            _normalWidth = 1110;
            // Reads the device's current LED parameters into the profile and pushes them into the
            // region pages and colour panel before any device events are hooked.
            SetAllController();
            this.SizeChanged += PageLed_SizeChanged;
            fm.ProfileSelectedChanged += ProfileSelectedChanged;

            MainWindow.LedEffectChanged += LedEffectChaged;
            MainWindow.LedEffectNotification += LedEffectChagedNotification;
            PageLedRegion.LedEffectChanged += LedEffectChaged;
            MainWindow.LedBrightnessChanged += LedBrightnessChanged;
            MainWindow.LedSpeedChanged += LedSpeedChanged;
            MainWindow.HyDeviceLedReverseChanged += LedDirectionChaged;

            cmbbColorMode.SelectionChanged += CmbbColorMode_SelectionChanged;
            scvLedEffect.PreviewMouseWheel += ScvLedEffect_PreviewMouseWheel;

            // Binds the effect page created in InitPage to virtual effect updates; Unloaded
            // removes the same handler.
            LedInterface.SetVirtualLedEffect += _pageLedEffect.SetVirtualLedEffect;

            frameLedEffect.MouseDown += GdDevice_MouseDown;

            // Called once by hand so the texts and colours are right at once, then subscribed for
            // later changes.
            LanguageChanged();
            ThemeChanged();
            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;

            // The background thread only marshals back to the UI thread; the zoom therefore runs
            // after this Loaded handler has returned, and ActualWidth is read at that later point.
            new Thread(() =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    double zoom = this.ActualWidth / _normalWidth;
                    PageLedEffect page = frameLedEffect.Content as PageLedEffect;
                    if (page != null)
                    {
                        page.Zoom(zoom);
                    }
                });
            })
            { IsBackground = true }
            .Start();
        }

        private void PageLed_Unloaded(object sender, RoutedEventArgs e)
        {
            // The profile handler added in Loaded is removed whichever device is the global
            // current device.
            fm.ProfileSelectedChanged -= ProfileSelectedChanged;
            LedInterface.SetVirtualLedEffect -= _pageLedEffect.SetVirtualLedEffect;
            this.SizeChanged -= PageLed_SizeChanged;
            MainWindow.LedEffectChanged -= LedEffectChaged;
            MainWindow.LedEffectNotification -= LedEffectChagedNotification;
            PageLedRegion.LedEffectChanged -= LedEffectChaged;
            MainWindow.LedBrightnessChanged -= LedBrightnessChanged;
            MainWindow.LedSpeedChanged -= LedSpeedChanged;
            MainWindow.HyDeviceLedReverseChanged -= LedDirectionChaged;

            cmbbColorMode.SelectionChanged -= CmbbColorMode_SelectionChanged;
            scvLedEffect.PreviewMouseWheel -= ScvLedEffect_PreviewMouseWheel;

            frameLedEffect.MouseDown -= GdDevice_MouseDown;

            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;
        }

        /// <summary>
        /// Keeps the effect page scaled to the page width using the same ratio as the initial zoom
        /// in Loaded.
        /// </summary>
        private void PageLed_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double zoom = this.ActualWidth / _normalWidth;
            PageLedEffect page = frameLedEffect.Content as PageLedEffect;
            if (page != null)
            {
                page.Zoom(zoom);
            }
        }

        /// <summary>
        /// Any click on the effect area collapses the colour panel again.
        /// </summary>
        private void GdDevice_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HideCustomColorParam();
        }

        #endregion Construct PageLed

        #region Init Set Page

        /// <summary>
        /// Builds the page once per instance: region buttons and pages, the effect page for the
        /// device type, the initial custom colour, the picker and the eight preset colour blocks.
        /// </summary>
        private void InitPage()
        {
            // The profile combo box binds its items to ObscProfiles of the device.
            this.cmbbProfile.DataContext = fm;
            this.btnExtand.SetResourceReference(ImageButton.NormalImageProperty, "Theme.Common.Contract.Normal");
            this.btnExtand.SetResourceReference(ImageButton.HoverImageProperty, "Theme.Common.Contract.Hover");
            this.btnExtand.SetResourceReference(ImageButton.PressedImageProperty, "Theme.Common.Contract.Normal");

            // One region page and one button per region; a button's Tag is its index, and that
            // index is used for _pageRegions and for _currentRegionId.
            int cnt = _currentLed.RegionList.Count;
            _pageRegions = new PageHyLedRegion[cnt];
            for (int i = 0; i < cnt; i++)
            {
                _pageRegions[i] = new PageHyLedRegion(_mainWindow, fm, this, i);

                Button btn = new Button();
                btn.Style = (Style)this.FindResource("LedRegionButtonStyle");
                btn.SetResourceReference(ContentControl.ContentProperty, LangLibrary.Language.GetKeyString((LangKey)_currentLed.RegionList[i].NameId));
                btn.SetResourceReference(Control.ForegroundProperty, "Theme.Color.FontColor");
                btn.SetResourceReference(Control.BorderBrushProperty, "Theme.Color.Foreground");
                // A lone region button gets a wider face (160) than buttons in a row of several
                // (120).
                btn.Width = cnt == 1 ? 160 : 120;
                btn.Height = 30;
                btn.Tag = i;
                // A disabled button marks the selected region; region 0 is shown first, so it
                // starts disabled and the others enabled.
                btn.IsEnabled = (i != 0);
                btn.Click += RegionBtn_Click;//添加事件
                spRegion.Children.Add(btn);//添加按钮
            }

            //LED灯选择页面
            frameRegion.Navigate(_pageRegions[0]);
            //灯效模式选择页面
            // 设置左右区域
            if (fm.DevType == DeviceType.MOUSE)
            {
                // Only mice have the front and side switch; keyboards keep its space but hide it.
                gdFrontSide.Visibility = Visibility.Visible;
                _pageLedEffect = new PageMouseLedStatic(_mainWindow, fm);
            }
            else if (fm.DevType == DeviceType.KEYBOARD)
            {
                gdFrontSide.Visibility = Visibility.Hidden;
                _pageLedEffect = new Keyboard.PageKeyboardLedStatic(_mainWindow, fm);
            }
            frameLedEffect.Navigate(_pageLedEffect);

            //初始化时为前区
            SetFrontSideButtonState(true);

            // Seeds the custom colours from the parameter whose RegionId is 1; if several match,
            // the last one wins.
            foreach (ProfileLedParam param in _currentProfile.LedParams)
            {
                if (param.RegionId == 1)
                {
                    _obscCustomColor = ColorByteToCollection(param.ColorList);
                }
            }
            // With no stored colours the picker starts at the theme colour, otherwise at the first
            // stored colour.
            if (_obscCustomColor.Count == 0)
            {
                this.CurrentColor = Global.COLOR_THEME;
            }
            else
            {
                this.CurrentColor = _obscCustomColor[0];
            }
            // The picker reports live changes to PickColorChanged and confirmed choices to
            // PickColorComfirm.
            _pageColorPicker = new PageColorPicker(_mainWindow, this.CurrentColor, PickColorChanged, PickColorComfirm);
            frameColorPicker.Navigate(_pageColorPicker);
            this.wpColor.ItemWidth = 36;
            this.wpColor.ItemHeight = 32;
            Color[] colors = new Color[]{
                    Color.FromRgb(0xFF, 0, 0),          /*red */
                    Color.FromRgb(0xFF, 0x80, 0),          /*orange */
                    Color.FromRgb(0xFF, 0xFF, 0),          /*yellow */
                    Color.FromRgb(0, 0xFF, 0),          /*green */
                    Color.FromRgb(0, 0xFF, 0xFF),          /*aqua */
                    Color.FromRgb(0, 0, 0xFF),          /*blue */
                    Color.FromRgb(0xFF, 0, 0xFF),          /*purple */
                    Color.FromRgb(0xFF, 0xFF, 0xFF),          /*white */
            };
            // Preset blocks are numbered 1 to 8 through their content; btnColorBlock_Click reads
            // the colour back from the button's background brush.
            for (int i = 0; i < colors.Length; i++)
            {
                Button btn = new Button();
                btn.Width = 18;
                btn.Height = 18;
                btn.Content = string.Format("{0}", i + 1);
                btn.Background = new SolidColorBrush(colors[i]);
                btn.Click += btnColorBlock_Click;
                Style style = (Style)this.FindResource("ButtonColorBlockStyle");
                btn.Style = style;
                this.wpColors.Children.Add(btn);
            }

            // The colour panel starts collapsed or open according to the device type and the
            // LedType of region 0.
            this.HideCustomColorParam();
        }

        /// <summary>
        /// 初始设备Profile模式
        /// </summary>
        private void SetAllController()
        {
            // Only HyDevice instances are read back; for other device types the region pages keep
            // the state InitPage gave them.
            if (fm is HyDevice device)
            {
                //这步是防止设备参数上电第一次为显示亮度
                LedInterface.GetLedParam(device, _currentProfile.ProfileId, ref _currentProfile.LedParams);
                // Each region's parameters are looked up by the region's ID, so the IDs have to be
                // valid indexes into LedParams.
                foreach (TgLedRegion region in _currentLed.RegionList)
                {
                    SetLedRegionPageController(region.ID, _currentProfile.LedParams[region.ID]);
                }
                // Runs after all region pages are set so the colour panel reflects the current
                // region's parameters.
                SetCustomColorController();
            }
        }

        private void SetLedRegionPageController(int sel, ProfileLedParam ledParam)
        {
            // Selects the active effect button first, then sets the remaining controls of that
            // region page from the same parameters.
            _pageRegions[sel].SetEffectButtonState(ledParam.ActiveEffect);
            _pageRegions[sel].SetLedParamControllerState(ledParam);
        }

        /// <summary>
        /// Rebuilds the colour panel for the current region: colour buttons from the stored bytes,
        /// the combo index from IsRandom, then the masks.
        /// </summary>
        public void SetCustomColorController()
        {
            ProfileLedParam ledParam = _currentProfile.LedParams[_currentRegionId];

            SetCustomColorControllerValue(ledParam.ActiveEffect, ledParam.ColorList);

            ColorSelecteMode mode = ledParam.IsRandom ? ColorSelecteMode.Random : ColorSelecteMode.Custom;
            // The combo box lists the random text at index 0 and the custom text at index 1, so
            // the mode value is used directly as the index.
            cmbbColorMode.SelectedIndex = (int)mode;

            // For any effect other than 12 the colour buttons are cleared and every mask is shown,
            // whatever IsRandom says.
            if (-1 == IsNotSupportCustomColor(ledParam.ActiveEffect))
            {
                mode = ColorSelecteMode.None;
                wpColor.Children.Clear();
                this._currenCustomButton = null;
                cmbbColorMode.SelectedIndex = 0;
            }
            SetCustomColorControllerEnableState(mode);
        }

        /// <summary>
        /// Resets the selection to the first colour and rebuilds one button per stored colour; the
        /// picker is set to CurrentColor, not to a stored colour.
        /// </summary>
        private void SetCustomColorControllerValue(byte effectId, List<byte> colorList)
        {
            this._obscCustomColor = ColorByteToCollection(colorList);

            this._currentColorId = 0;

            GenerateCustomColorButton(effectId, this._obscCustomColor.Count);

            this._pageColorPicker.SetColor(CurrentColor);
        }

        /// <summary>
        /// Mask grids sit above the colour controls at ZIndex 3 and block input; Custom hides them
        /// all, while the other modes show them.
        /// </summary>
        private void SetCustomColorControllerEnableState(ColorSelecteMode mode)
        {
            if (mode != ColorSelecteMode.Custom)
            {
                this.gdMaskLabel.Visibility = Visibility.Visible;
                this.gdMaskWrapPanel.Visibility = Visibility.Visible;
                this.gdMaskMain.Visibility = Visibility.Visible;
                this.gdMaskCombobox.Visibility = Visibility.Visible;
                this.gdMaskBottom.Visibility = Visibility.Visible;

                // In Random mode the combo box is raised above its mask so the user can still
                // switch back to Custom; in None mode it stays covered.
                if (mode == ColorSelecteMode.Random)
                {
                    Panel.SetZIndex(gdMaskCombobox, 2);
                    Panel.SetZIndex(cmbbColorMode, 3);
                }
                else
                {
                    Panel.SetZIndex(gdMaskCombobox, 3);
                    Panel.SetZIndex(cmbbColorMode, 2);
                }
            }
            else
            {
                this.gdMaskLabel.Visibility = Visibility.Hidden;
                this.gdMaskWrapPanel.Visibility = Visibility.Hidden;
                this.gdMaskMain.Visibility = Visibility.Hidden;
                this.gdMaskCombobox.Visibility = Visibility.Hidden;
                this.gdMaskBottom.Visibility = Visibility.Hidden;
                // The normal stacking is restored so the next masking starts from the combo box
                // below its mask.
                Panel.SetZIndex(gdMaskCombobox, 3);
                Panel.SetZIndex(cmbbColorMode, 2);
            }
        }
        #endregion Init Set Page

        #region IPage Method

        /// <summary>
        /// 根据配置文件初始化当前页面
        /// </summary>
        /// <param name="selectedId"></param>
        private void SetLedByProfileId(int selectedId, bool setCmd)
        {
            // The null arguments are passed to LedController.StartLedEffect before the profile's
            // regions are applied.
            LedController.StartLedEffect(null, null);
            int region_sel = 0;
            // Walks the selected profile's parameters in order, so region_sel is the region index;
            // _obscCustomColor is loaded only for the region on screen.
            foreach (ProfileLedParam param in fm.ObscProfiles[selectedId].LedParams)
            {
                //设置右边页面
                SetLedRegionPageController(region_sel, param);
                // Only the region on screen drives the colour mode, and at that moment
                // _obscCustomColor holds that region's colours; setCmd is false when the same
                // profile is chosen again.
                if (region_sel == _currentRegionId)
                {
                    this._obscCustomColor = ColorByteToCollection(param.ColorList);
                    ColorSelecteMode mode = param.IsRandom ? ColorSelecteMode.Random : ColorSelecteMode.Custom;
                    cmbbColorMode.SelectedIndex = (int)mode;
                    ColorSelectedModeChanged(mode, setCmd);
                }
                region_sel++;
            }
        }

        #endregion IPage Method

        #region 页面控件事件

        // LED页面切换选区
        private void RegionBtn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                // The Tag set in InitPage is the index of this region in _pageRegions and in the
                // profile's LedParams.
                _currentRegionId = (int)btn.Tag;
                frameRegion.Navigate(_pageRegions[_currentRegionId]);
                // Disables only the clicked button and enables the rest, matching the
                // selected-region rule set in InitPage.
                foreach (Button select in spRegion.Children)
                {
                    if (select != null)
                    {
                        select.IsEnabled = (select != btn);
                    }
                }

                // The colour panel is rebuilt for the new region before its visibility is chosen
                // from that region's LedType.
                SetCustomColorController();
                HideCustomColorParam();
            }
        }

        #endregion 页面控件事件

        #region Event Fuction

        /// <summary>
        /// 语言改变时刷新页面
        /// </summary>
        private void LanguageChanged()
        {
            Slow = LangLibrary.Language.GetText(LangKey.Slow);
            Normal = LangLibrary.Language.GetText(LangKey.Normal);
            Fast = LangLibrary.Language.GetText(LangKey.Fast);

            // Replacing ItemsSource clears the selection, so the index is kept and restored;
            // CmbbColorMode_SelectionChanged ignores this change because the drop-down is closed.
            int sel = cmbbColorMode.SelectedIndex;
            lbLedColor.Content = LangLibrary.Language.GetText(LangKey.Color);

            List<string> _LedColorSelectTypes = new List<string>();
            _LedColorSelectTypes.Add(LangLibrary.Language.GetText(LangKey.RandomColor));
            _LedColorSelectTypes.Add(LangLibrary.Language.GetText(LangKey.CustomColor));
            cmbbColorMode.ItemsSource = _LedColorSelectTypes;

            if (sel != -1)
            {
                cmbbColorMode.SelectedIndex = sel;
            }
            // Region pages may still be null if the language changes before InitPage has filled
            // the array.
            foreach (PageHyLedRegion page in _pageRegions)
            {
                if (page != null)
                {
                    page.LanguageChanged();
                }
            }
        }

        private void ThemeChanged()
        {
            // Dark theme: controls and masks use grey 49; any other mode uses white controls and
            // light grey masks.
            if (Global.theme.Mode == ThemeColorIndex.Black)
            {
                cmbbProfile.Background = cmbbColorMode.Background = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                cmbbProfile.Foreground = cmbbColorMode.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                lbLedColor.Foreground = new SolidColorBrush(Global.COLOR_THEME);
                Brush brush;
                gdMaskLabel.Background = gdMaskWrapPanel.Background = gdMaskMain.Background = gdMaskCombobox.Background = gdMaskBottom.Background = brush = new SolidColorBrush(Color.FromRgb(49, 49, 49));
            }
            else
            {
                cmbbProfile.Background = cmbbColorMode.Background = new SolidColorBrush(Global.COLOR_WHITE);
                cmbbProfile.Foreground = cmbbColorMode.Foreground = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                lbLedColor.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                Brush brush;
                gdMaskLabel.Background = gdMaskWrapPanel.Background = gdMaskMain.Background = gdMaskCombobox.Background = gdMaskBottom.Background = brush = new SolidColorBrush(Color.FromRgb(224, 224, 224));
            }
        }

        /// <summary>
        /// Turns the vertical wheel into horizontal scrolling of the effect strip, two line steps
        /// per wheel event, and marks the event handled so the wheel does not also scroll outer
        /// containers.
        /// </summary>
        private void ScvLedEffect_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer svContent = sender as ScrollViewer;

            if (e.Delta > 0)
            {
                svContent.LineLeft();
                svContent.LineLeft();
            }
            else
            {
                svContent.LineRight();
                svContent.LineRight();
            }
            e.Handled = true;
        }

        // 切换灯效
        private bool LedEffectChaged(byte regionId, byte effect)
        {
            // Events carry device region IDs; RegionIdToSelectedId maps them to page and parameter
            // indexes.
            int sel = _currentLed.RegionIdToSelectedId(regionId);
            ProfileLedParam ledParam = _currentProfile.LedParams[sel];
            ledParam.ActiveEffect = effect;

            SetLedRegionPageController(sel, ledParam);

            if (sel == _currentRegionId)
            {
                this._obscCustomColor = ColorByteToCollection(ledParam.ColorList);

                this._currentColorId = 0;
                ColorSelecteMode mode = ledParam.IsRandom ? ColorSelecteMode.Random : ColorSelecteMode.Custom;
                cmbbColorMode.SelectedIndex = (int)mode;
                // Uses the default setCmd of true, so the colours are sent when this event is for
                // the shown region.
                ColorSelectedModeChanged(mode);
            }
            bool result = true;
            
            if (result)
            {
                _pageRegions[sel].SetSyncedButton();
            }
            // Focus returns to the effect frame after the colour panel has been rebuilt.
            frameLedEffect.Focus();
            return result;
        }

        /// <summary>
        /// Same refresh as LedEffectChaged, except the colours are sent only when bit 0 of the
        /// region's ControlByte is clear; for example, ControlByte 0x03 applies the change on
        /// screen without sending.
        /// </summary>
        private bool LedEffectChagedNotification(byte regionId, byte effect)
        {
            int sel = _currentLed.RegionIdToSelectedId(regionId);
            ProfileLedParam ledParam = _currentProfile.LedParams[sel];
            ledParam.ActiveEffect = effect;

            SetLedRegionPageController(sel, ledParam);

            if (sel == _currentRegionId)
            {
                this._obscCustomColor = ColorByteToCollection(ledParam.ColorList);

                this._currentColorId = 0;
                ColorSelecteMode mode = ledParam.IsRandom ? ColorSelecteMode.Random : ColorSelecteMode.Custom;
                cmbbColorMode.SelectedIndex = (int)mode;
                ColorSelectedModeChanged(mode, ((ledParam.HyLed.ControlByte & 0x01) == 0));
            }
            _pageRegions[sel].SetSyncedButton();
            frameLedEffect.Focus();
            return true;
        }

        // 切换亮度
        private bool LedBrightnessChanged(byte regionId, byte level)
        {
            int sel = _currentLed.RegionIdToSelectedId(regionId);
            _pageRegions[sel].SetBrightnessSliderValue(level);

            return true;
        }

        // 切换速度
        private bool LedSpeedChanged(byte regionId, byte speed)
        {
            int sel = _currentLed.RegionIdToSelectedId(regionId);
            _pageRegions[sel].SetSpeedSliderValue(speed);

            return true;
        }

        // 切换方向
        private bool LedDirectionChaged(byte regionId, byte dirct)
        {
            int sel = _currentLed.RegionIdToSelectedId(regionId);
            _pageRegions[sel].SetDirection(dirct);
            return true;
        }
        #endregion Event Fuction

        #region 颜色参数函数

        /// <summary>
        /// Mouse: the expand buttons are hidden; the panel column shuts for LedType 1 and opens to
        /// 250 for LedType 3. Keyboard: the column always shuts, and for LedType 3 the expand
        /// buttons are shown so the panel can be reopened. Other types leave the column as it is.
        /// </summary>
        public void HideCustomColorParam()
        {
            if (fm.DevType == DeviceType.MOUSE)
            {
                this.btnShowColorParam.Visibility = this.btnExtand.Visibility = Visibility.Hidden;
                if (_currentLed.RegionList[_currentRegionId].LedType == 1)
                {
                    AnimationEffect.GridColumnWidthScale(this.gdMain.ColumnDefinitions[2], 0, 200, GridColumnWidthScale_Completed);
                }
                else if (_currentLed.RegionList[_currentRegionId].LedType == 3)
                {
                    AnimationEffect.GridColumnWidthScale(this.gdMain.ColumnDefinitions[2], 250, 200, GridColumnWidthScale_Completed);
                }
            }
            else if (fm.DevType == DeviceType.KEYBOARD)
            {
                if (_currentLed.RegionList[_currentRegionId].LedType == 1)
                {
                    this.btnShowColorParam.Visibility = this.btnExtand.Visibility = Visibility.Hidden;
                    AnimationEffect.GridColumnWidthScale(this.gdMain.ColumnDefinitions[2], 0, 200, GridColumnWidthScale_Completed);
                }
                else if (_currentLed.RegionList[_currentRegionId].LedType == 3)
                {
                    this.btnShowColorParam.Visibility = this.btnExtand.Visibility = Visibility.Visible;
                    AnimationEffect.GridColumnWidthScale(this.gdMain.ColumnDefinitions[2], 0, 200, GridColumnWidthScale_Completed);
                }
            }
        }

        /// <summary>
        /// Only LedType 3 regions have a colour panel to open; it hides the expand buttons, since
        /// they are not needed while the panel is open.
        /// </summary>
        public void ShowCustomColorParam()
        {
            if (_currentLed.RegionList[_currentRegionId].LedType == 3)
            {
                this.btnShowColorParam.Visibility = this.btnExtand.Visibility = Visibility.Hidden;

                AnimationEffect.GridColumnWidthScale(this.gdMain.ColumnDefinitions[2], 250, 200, GridColumnWidthScale_Completed);
            }
        }

        /// <summary>
        /// The handler detaches itself and then writes the animation's target width straight into
        /// the column, so the column keeps that width after the animation.
        /// </summary>
        public void GridColumnWidthScale_Completed(object sender, EventArgs e)
        {
            ClockGroup clock = sender as ClockGroup;
            if (clock != null)
            {
                clock.Completed -= GridColumnWidthScale_Completed;
                GridLengthAnimation animation = (GridLengthAnimation)clock.Children[0].Timeline;
                (Storyboard.GetTarget(animation) as ColumnDefinition).Width = animation.To;
            }
        }

        #endregion 颜色参数函数

        #region 取色板事件
        /// <summary>
        /// Live preview only: the selected button is recoloured, but nothing is stored or sent
        /// until the picker confirms.
        /// </summary>
        private void PickColorChanged(System.Windows.Media.Color color)
        {
            if (this._currenCustomButton != null)
            {
                this._currenCustomButton.Background = new SolidColorBrush(color);
            }
        }

        /// <summary>
        /// A confirmed pick becomes CurrentColor, which later additions use, and replaces the
        /// selected custom colour.
        /// </summary>
        private void PickColorComfirm(System.Windows.Media.Color color)
        {
            this.CurrentColor = color;
            ColorChanged(color, ColorChangeCause.PickColor);
        }
        #endregion 取色板事件

        #region 切换配置回调
        /// <summary>
        /// profile情况下的回调函数
        /// </summary>
        /// <param name="profileID"></param>
        /// <param name="selectedId"></param>
        /// <param name="oldId"></param>
        private void ProfileSelectedChanged(byte profileID, int selectedId, int oldId)
        {
            // Re-selecting the same profile refreshes the screen without sending commands.
            bool setCmd = (selectedId != oldId);
            // The profile event may be raised off the UI thread; controls are touched only on the
            // dispatcher thread, so the call is marshalled there when needed.
            if (System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                SetLedByProfileId(selectedId, setCmd);
            }
            else
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    SetLedByProfileId(selectedId, setCmd);
                }));
            }
        }
        #endregion 切换配置回调

        #region 界面颜色事件回调

        /// <summary>
        /// Applies a colour mode to the current region and sends it unless setCmd is false; the
        /// region's effect decides whether custom colours apply at all.
        /// </summary>
        private void ColorSelectedModeChanged(ColorSelecteMode mode, bool setCmd = true)
        {
            ProfileLedParam ledParam = _currentProfile.LedParams[_currentRegionId];
            int mode_discard = IsNotSupportCustomColor(ledParam.ActiveEffect);

            // For effects other than 12, the colour panel is disabled and the stored colours are
            // resent unchanged; when this LED is synced, every other LED device reapplies its own
            // selected profile.
            if (mode_discard == -1)
            {
                wpColor.Children.Clear();
                this._currenCustomButton = null;
                SetCustomColorControllerEnableState(ColorSelecteMode.None);
                cmbbColorMode.SelectedIndex = 0;
                SaveColorToDevice(_obscCustomColor, setCmd);

                if (LedController.IsLedSynced[ledParam.ID])
                {
                    foreach (DeviceBase dev in Global.AllDevices)
                    {
                        if (dev != fm && dev is ILed ILed_dev)
                        {
                            ILed_dev.SetLedEffectByProfile(dev.sel_profile_id);
                        }
                    }
                }
            }
            else if (mode_discard == 1)
            {
                SetCustomColorControllerEnableState(mode);
                // Random is sent as an empty colour list; Custom rebuilds the buttons, sends the
                // list and moves the picker to the selected colour.
                if (mode == ColorSelecteMode.Random)
                {
                    GenerateCustomColorButton(ledParam.ActiveEffect, 0);
                    SaveColorToDevice(new ObservableCollection<Color>(), setCmd);
                }
                else if (ColorSelecteMode.Custom == mode)
                {
                    SetCustomColorSelectMode();
                    SaveColorToDevice(_obscCustomColor, setCmd);
                    this._pageColorPicker.SetColor(_obscCustomColor[_currentColorId]);
                }
            }
        }

        /// <summary>
        /// 切换为自定义模式之后，需要设置当前需要自定义模式
        /// </summary>
        private void SetCustomColorSelectMode()
        {
            ProfileLedParam param = _currentProfile.LedParams[_currentRegionId];
            int custom_color_count = _obscCustomColor.Count;
            if (custom_color_count == 0)
            {
                // 如果数量为0，先获取原始值
                _obscCustomColor = ColorByteToCollection(param.ColorList);

                custom_color_count = _obscCustomColor.Count;
            }

            // If both the observable list and ColorList are empty, ColorList is refilled from
            // HyLed.Colors by dropping every byte whose index is a multiple of four: bytes
            // [x,10,20,30,y,40,50,60] become [10,20,30,40,50,60], two colours.
            if (custom_color_count == 0)
            {
                // 如果还为0，直接记录到列表中
                param.ColorList.Clear();
                int i = 0;
                foreach (byte b in param.HyLed.Colors)
                {
                    if (i % 4 != 0)
                    {
                        param.ColorList.Add(b);
                    }
                    i++;
                }
                this._obscCustomColor = ColorByteToCollection(param.ColorList);

                this._currentColorId = 0;

                // The rebuilt colours are applied through the profile, and one button is shown
                // only if that call reports success; otherwise the count stays 0 and no buttons
                // are made.
                if (_currentLed.SetLedEffectByProfile(this.fm.sel_profile_id))
                {
                    custom_color_count = 1;
                }

                if (LedController.IsLedSynced[param.ID])
                {
                    foreach (DeviceBase dev in Global.AllDevices)
                    {
                        if (dev != fm && dev is ILed ILed_dev)
                        {
                            ILed_dev.SetLedEffectByProfile(dev.sel_profile_id);
                        }
                    }
                }
            }
            else
            {
                // Effect 12 is limited to one custom colour even if more are stored.
                custom_color_count = CheckCustomColorCount(param.ActiveEffect, custom_color_count);
            }
            GenerateCustomColorButton(param.ActiveEffect, custom_color_count);

            // Clamping keeps the selection in range: with 3 colours an index of 5 becomes 2, and
            // with none it becomes -1 and then 0.
            if (this._currentColorId >= custom_color_count)
            {
                this._currentColorId = custom_color_count - 1;
            }
            if (this._currentColorId < 0)
            {
                this._currentColorId = 0;
            }
            SetCustomColorButtonState(this._currentColorId);
        }

        private void CmbbColorMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            // Only a change made by the user in the open drop-down counts; setting SelectedIndex
            // in code elsewhere would otherwise send colours again.
            if (cb.IsDropDownOpen)
            {
                int selectId = cb.SelectedIndex;
                if (selectId >= 0)
                {
                    ColorSelectedModeChanged((ColorSelecteMode)selectId);
                }
            }
        }

        /// <summary>
        /// 选择颜色区域中按钮被单击
        /// </summary>
        private void btnCustomColor_Click(object sender, RoutedEventArgs e)
        {
            // Tag -1 marks the add button, which appends CurrentColor; any other Tag is the index
            // of an existing colour to select.
            int id = Convert.ToInt32((sender as Button).Tag);
            if (-1 == id)
            {
                ColorChanged(this.CurrentColor, ColorChangeCause.AddCustomColor);
            }
            else
            {
                this._currentColorId = id;
                ColorChanged(_obscCustomColor[_currentColorId], ColorChangeCause.SelectCustomColor);
            }
        }

        private void btn_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            int id = Convert.ToInt32((sender as Button).Tag);
            this._currentColorId = id;
            // Colour 0 can't be removed through this menu; the index is still stored as the
            // current colour.
            if (id == 0)
            {
                return;
            }
            else
            {
                this.SetCustomColorButtonState(id);
                // The cursor position comes in screen pixels and is converted to WPF units by 96 /
                // DPI: at 144 DPI a pixel X of 300 becomes 200. The horizontal DPI is used for
                // both axes.
                Win32.POINT pP = new Win32.POINT();
                Win32.GetCursorPos(out pP);
                Point pW = new Point();
                pW.X = pP.X + 1;
                pW.Y = pP.Y;
                float dx;
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                {
                    dx = g.DpiX;
                }
                pW.X = pW.X * 96 / dx;
                pW.Y = pW.Y * 96 / dx;
                // The menu's single entry is keyed by the colour index; the delete handler reads
                // that index back from the clicked button's Tag.
                Dictionary<int, string> buttonTexts = new Dictionary<int, string>();
                buttonTexts.Add(id, LangLibrary.Language.GetText(LangKey.Delete));

                ContextMenuDlg cd = new ContextMenuDlg(pW, buttonTexts, 130);
                cd.ShowInTaskbar = false;
                cd.ButtonClick += btnDeleteCustomColor_Click;
                cd.Show();//在鼠标右击时弹出删除提示窗口
            }
        }

        public void btnDeleteCustomColor_Click(object sender, RoutedEventArgs e)
        {
            int id = Convert.ToInt32((sender as Button).Tag);
            // After removal the selection stays at the same index unless that was the last colour:
            // deleting index 2 of [A,B,C] leaves [A,B] and selects index 1.
            if (0 <= id)
            {
                this._obscCustomColor.RemoveAt(id);
                this._currentColorId = id;
                if (_currentColorId == _obscCustomColor.Count)
                {
                    _currentColorId--;
                }
                ColorChanged(this._obscCustomColor[_currentColorId], ColorChangeCause.DeleteCustomColor);
            }
        }

        /// <summary>
        /// Packs every full RGB triple into a colour and ignores a trailing partial triple:
        /// [255,0,0,0,255,0,7] gives red and green, and 7 is dropped.
        /// </summary>
        private ObservableCollection<Color> ColorByteToCollection(List<byte> _colorList)
        {
            ObservableCollection<Color> listColor = new ObservableCollection<Color>();
            //将颜色字符转化为列表
            int sel = 0;
            foreach (byte dat in _colorList)
            {
                if ((sel % 3) == 0 && (_colorList.Count - sel) >= 3)
                {
                    Color color = Color.FromRgb(_colorList[sel], _colorList[sel + 1], _colorList[sel + 2]);
                    listColor.Add(color);
                }
                sel++;
            }
            return listColor;
        }

        /// <summary>
        /// 发送数组到驱动器
        /// 根据自定义列表获取信息，然后发送出去
        /// </summary>
        /// <param name="listColor"></param>
        private bool SaveColorToDevice(ObservableCollection<System.Windows.Media.Color> listColor, bool setCmd = true)
        {
            // Flattens the colours back to R,G,B bytes in the region's ColorList, the reverse of
            // ColorByteToCollection; an empty list leaves ColorList empty, which is how Random is
            // sent.
            bool result = false;
            ProfileLedParam param = _currentProfile.LedParams[_currentRegionId];
            if (_currentLed != null && param != null)
            {
                param.ColorList.Clear();
                foreach (System.Windows.Media.Color co in listColor)
                {
                    param.ColorList.Add(co.R);
                    param.ColorList.Add(co.G);
                    param.ColorList.Add(co.B);
                }

                // The result is whatever SetLedEffect reports; it stays false when there is no
                // current LED.
                result =_currentLed.SetLedEffect(param.RegionId, param.ActiveEffect, param.Flag, param.Speed, param.ColorList, setCmd);
            }
            return result;
        }

        /// <summary>
        /// 加载保存的自定义颜色按钮列表,通过盘点控制台中的值
        /// </summary>
        /// <param name="effect"></param>
        /// <param name="count"></param>
        private void GenerateCustomColorButton(byte effect, int count)
        {
            // Button i shows colour i and carries Tag i, so count must not exceed the number of
            // colours in _obscCustomColor.
            this.wpColor.Children.Clear();
            this._currenCustomButton = null;

            if (count == 0)
            {
                return;
            }
            for (int i = 0; i < count; i++)
            {
                Button btn = new Button();
                btn.Style = (Style)this.FindResource("LedCustomColorButtonStyle");
                btn.Tag = i;
                btn.Click += btnCustomColor_Click;
                btn.MouseRightButtonDown += btn_MouseRightButtonDown;
                btn.Background = new SolidColorBrush(_obscCustomColor[i]);
                this.wpColor.Children.Add(btn);
            }
            // Effects 2 and 11 get an add button (Tag -1) while they have fewer than two colours.
            if ((effect == 2 && count < 2)
                || (effect == 11 && count < 2))
            {
                Button btn = new Button();
                btn.Style = (Style)this.FindResource("LedCustomColorAddButtonStyle");
                btn.Tag = -1;
                btn.Click += btnCustomColor_Click;
                btn.Background = new SolidColorBrush(Global.COLOR_THEME);
                this.wpColor.Children.Add(btn);
            }
        }

        /// <summary>
        /// 设置被选中的按钮状态
        /// </summary>
        /// <param name="selectedId"></param>
        private void SetCustomColorButtonState(int selectedId)
        {
            // Highlights the button with the given index and makes it the picker's target; the add
            // button is always last, so stopping at it skips no colour buttons.
            this._currenCustomButton = null;
            foreach (Button child in this.wpColor.Children)
            {
                int id = Convert.ToInt32(child.Tag);
                if (-1 == id)
                {
                    //添加按钮不用操作
                    return;
                }
                if (id == selectedId)
                {
                    this._currenCustomButton = child;
                    child.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                    child.Foreground = new SolidColorBrush(Global.COLOR_THEME);
                }
                else
                {
                    child.BorderBrush = new SolidColorBrush(Global.COLOR_WHITE);
                    child.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                }
            }
        }

        /// <summary>
        /// 色板颜色回调事件
        /// </summary>
        /// <param name="color"></param>
        private void ColorChanged(System.Windows.Media.Color color, ColorChangeCause cause, bool setCmd = true)
        {
            // Block click and picker confirm replace the selected colour and send; selecting only
            // moves the highlight and picker; add and delete rebuild the buttons through
            // SetCustomColorSelectMode and then send.
            if (ColorChangeCause.ClickColorBlock == cause)
            {
                this.SetSelectedCustomColor(color, this._currentColorId);
                this.SaveColorToDevice(this._obscCustomColor, setCmd);
                this._pageColorPicker.SetColor(color);
            }
            else if (ColorChangeCause.PickColor == cause)
            {
                this.SetSelectedCustomColor(color, this._currentColorId);
                this.SaveColorToDevice(this._obscCustomColor, setCmd);
            }
            else if (ColorChangeCause.SelectCustomColor == cause)
            {
                this.SetCustomColorButtonState(this._currentColorId);
                this._pageColorPicker.SetColor(color);
            }
            else if (ColorChangeCause.AddCustomColor == cause)
            {
                this._obscCustomColor.Add(color);
                this._currentColorId = this._obscCustomColor.Count - 1;
                this.SetCustomColorSelectMode();
                this.SaveColorToDevice(this._obscCustomColor, setCmd);
            }
            else if (ColorChangeCause.DeleteCustomColor == cause)
            {
                this.SetCustomColorSelectMode();
                this.SaveColorToDevice(this._obscCustomColor, setCmd);
                this._pageColorPicker.SetColor(color);
            }
        }

        private void SetSelectedCustomColor(System.Windows.Media.Color color, int colorId)
        {
            int color_count = this._obscCustomColor.Count;
            // An out-of-range index or an empty list leaves the colours and highlight untouched.
            if (color_count > 0 && colorId < color_count)
            {
                if (this._obscCustomColor[colorId] != color)
                {
                    // Replaces in place through remove, append and move: with [A,B,C], index 1 and
                    // colour D, the list goes [A,C], [A,C,D], then [A,D,C].
                    this._obscCustomColor.RemoveAt(colorId);
                    this._obscCustomColor.Add(color);
                    if ((this._obscCustomColor.Count - 1) != colorId)
                    {
                        this._obscCustomColor.Move(this._obscCustomColor.Count - 1, colorId);
                    }
                }
                this.SetCustomColorButtonState(colorId);
            }
        }

        /// <summary>
        /// 底部自定义颜色列表被单击
        /// </summary>
        private void btnColorBlock_Click(object sender, RoutedEventArgs e)
        {
            // The colour comes from the block's background, the brush InitPage gave it.
            System.Windows.Media.Color color = ((System.Windows.Media.SolidColorBrush)(sender as Button).Background).Color;
            ColorChanged(color, ColorChangeCause.ClickColorBlock);
        }
        #endregion 界面颜色事件回调

        #region 界面前后侧选择
        private void btnFrontSide_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            // The button's Tag holds "True" for front and "False" for side.
            SetFrontSideButtonState(System.Convert.ToBoolean(button.Tag));
        }

        /// <summary>
        /// The selected side's button is shown in the theme colour and disabled, so only the other
        /// side can be clicked; the choice is passed on to the effect page.
        /// </summary>
        private void SetFrontSideButtonState(bool bFront)
        {
            if (bFront)
            {
                btnFront.Background = new SolidColorBrush(Global.COLOR_THEME);
                btnFront.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);

                btnSide.Background = new SolidColorBrush(Color.FromRgb(0x21, 0x21, 0x21));
                btnSide.Foreground = new SolidColorBrush(Color.FromRgb(0xFF, 0xFF, 0xFF));

                btnFront.IsEnabled = false;
                btnSide.IsEnabled = true;
            }
            else
            {
                btnFront.Background = new SolidColorBrush(Color.FromRgb(0x21, 0x21, 0x21));
                btnFront.Foreground = new SolidColorBrush(Color.FromRgb(0xFF, 0xFF, 0xFF));

                btnSide.Background = new SolidColorBrush(Global.COLOR_THEME);
                btnSide.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);

                btnFront.IsEnabled = true;
                btnSide.IsEnabled = false;
            }
            if (this._pageLedEffect != null)
            {
                this._pageLedEffect.SetFrontSide(bFront);
            }
        }
        #endregion 界面前后侧选择

        #region 限制部分颜色数量（常量函数）
        // 部分灯效模式限制颜色数量
        private int IsNotSupportCustomColor(byte effect)
        {
            int result = -1;

            if (effect == 12)
            {
                result = 1;
            }

            return result;
        }

        /// <summary>
        /// 部分灯效模式限制颜色数量
        /// 界限灯效是否显示自定义颜色，
        /// 如果没有，则直接输出原始数量
        /// </summary>
        private int CheckCustomColorCount(byte effect, int count)
        {
            if (effect == 12)
            {
                count = 1;
            }

            return count;
        }
        #endregion 限制部分颜色数量（常量函数）

        #region 滑动条函数

        /// <summary>
        /// Dragging with the left button scrolls the effect strip by the horizontal distance from
        /// the press point; dragging left moves the strip right.
        /// </summary>
        private void UIElement_OnMouseMove(object sender, MouseEventArgs e)
        {
            #region 页面滚动条
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Frame vw = (Frame)sender;
                Point point = e.MouseDevice.GetPosition(vw);
                double deltaX = _clickPoint.X - point.X;

                scvLedEffect.ScrollToHorizontalOffset(scvLedEffect.HorizontalOffset + deltaX);
            }
            #endregion

        }

        private void Content_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            #region 页面滚动条
            _clickPoint = e.GetPosition((Frame)sender);
            #endregion
        }

        private void Content_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }
        #endregion


        /// <summary>
        /// The expand button and the thin invisible strip at the device area's right edge both open
        /// the colour panel, which only takes effect for LedType 3 regions.
        /// </summary>
        private void btnExtand_Click(object sender, RoutedEventArgs e)
        {
            ShowCustomColorParam();
        }

        private void Grid_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ShowCustomColorParam();
        }

        /// <summary>
        /// Random is 0, the same as the random entry at index 0 of the colour mode combo box, and
        /// None is -1, below any index.
        /// </summary>
        protected enum AlexsaColorSelecteMode : int
        {
            None = -1,
            Random = 0,
            Red = 1,
            Green = 2,
            Yellow = 3,
            Blue = 4,
            Purple = 5,
            Aqua = 6,
            White = 7,
        }
    }
}
