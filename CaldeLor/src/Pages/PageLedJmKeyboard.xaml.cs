/*
 * Builds and runs a lighting settings page: one region page per lighting zone, a device preview,
 * and a side panel for choosing random or custom colours for the selected zone. The profile's
 * LedParams list is the shared state; region pages, swatch buttons and the colour picker are
 * refreshed from it, and every colour edit is written back into it and sent to the device through
 * SaveColorToDevice. _obscCustomColor holds the selected zone's colours as Color values and
 * _currentColorId indexes into it, so swatch buttons must be regenerated whenever either changes.
 * Event handlers hooked in Loaded are unhooked in Unloaded, including static events on MainWindow
 * and PageLedRegion.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using BelteTor;

using CaldeLor.Dialogs;
using CaldeLor.Pages.PageModule;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageLedJmKeyboard.xaml 的交互逻辑
    /// </summary>
    public partial class PageLedJmKeyboard : PageLed
    {
        #region 变量声明
        protected enum AlexsaColorSelecteMode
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

        /// <summary>
        /// Swatch currently highlighted by SetCustomColorButtonState; PickColorChanged repaints it
        /// live. It is reset to null whenever wpColor is cleared, so it never points at a removed
        /// button.
        /// </summary>
        private Button _currenCustomButton = null;
#endregion 变量声明
        public PageLedJmKeyboard(MainWindow mainwindow, DeviceBase device)
        {
            // InitParam runs first with the window and device; InitPage then reads fm, _currentLed
            // and _currentProfile.
            InitializeComponent();
            InitParam(mainwindow, device);
            InitPage();

            // Subscriptions are made in Loaded and dropped in Unloaded, so a page that is
            // navigated away from stops reacting to static MainWindow and PageLedRegion events.
            Loaded += PageLed_Loaded;
            Unloaded += PageLed_Unloaded;
        }
        /// <summary>
        /// Point of the last left-button press inside frameLedEffect, in frame coordinates;
        /// UIElement_OnMouseMove measures drag distance from it.
        /// </summary>
        Point _clickPoint = new Point(0, 0);
        /// <summary>
        /// Null when _mainWnd is not a MainWindow.
        /// </summary>
        MainWindow _mainWindow {
            get { return _mainWnd as MainWindow; }
        }
    #region 页面事件
    private void PageLed_Loaded(object sender, RoutedEventArgs e)
        {
            // Reference width for the preview scale: an ActualWidth of 1665 gives 1665 / 1110 =
            // 1.5.
            _normalWidth = 1110;
            // 初始化所有按键
            SetAllController();
            // 加载回调订阅
            this.SizeChanged += new SizeChangedEventHandler(PageLed_SizeChanged);
            // Profile changes may arrive on a worker thread; ProfileSelectedChanged marshals them
            // to the UI thread.
            fm.ProfileSelectedChanged += new DeviceBase.ProfileSelectedChangedEvent(ProfileSelectedChanged);                // profile 改变的通知
            MainWindow.LedEffectChanged += LedEffectChaged;    // 切换特效的通知
            PageLedRegion.LedEffectChanged += LedEffectChaged;    // 切换特效的通知
            MainWindow.LedBrightnessChanged += LedBrightnessChanged;    // 亮度改变的通知
            MainWindow.LedSpeedChanged += LedSpeedChanged;    // 速度改变的通知
            cmbbColorMode.SelectionChanged += CmbbColorMode_SelectionChanged;    // 下拉框选择改变事件
            scvLedEffect.PreviewMouseWheel += ScvLedEffect_PreviewMouseWheel;
            // Connects the static LedInterface event to the preview page created in InitPage; the
            // same instance is unhooked in Unloaded.
            LedInterface.SetVirtualLedEffect += _pageLedEffect.SetVirtualLedEffect;
            frameLedEffect.MouseDown += GdDevice_MouseDown;
            // Called once directly so labels and mask brushes are correct before the first Global
            // change event arrives.
            LanguageChanged();
            ThemeChanged();
            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;
            // 初始
            Thread zoomThread = new Thread(delegate ()
            {
                // Dispatcher.Invoke blocks this background thread until the UI thread has run the
                // zoom, so the scaling happens in a separate dispatcher call rather than inside
                // Loaded itself.
                Dispatcher.Invoke(new Action(() =>
                {
                    /// 调整界面大小
                    double scale = this.ActualWidth / _normalWidth;
                    var pageChild = frameLedEffect.Content as PageLedEffect;
                    if (null != pageChild)
                    {
                        pageChild.Zoom(scale);
                    }
                }));
            });
            zoomThread.IsBackground = true;
            zoomThread.Start();
        }

        private void PageLed_Unloaded(object sender, RoutedEventArgs e)
        {
            // fm is checked here, but the handlers below are removed unconditionally.
            if (null != fm)
            {
                fm.ProfileSelectedChanged -= ProfileSelectedChanged;
            }
            
            LedInterface.SetVirtualLedEffect -= _pageLedEffect.SetVirtualLedEffect;
            this.SizeChanged -= PageLed_SizeChanged;
            MainWindow.LedEffectChanged -= LedEffectChaged;
            PageLedRegion.LedEffectChanged -= LedEffectChaged;
            MainWindow.LedBrightnessChanged -= LedBrightnessChanged;
            MainWindow.LedSpeedChanged -= LedSpeedChanged;
            cmbbColorMode.SelectionChanged -= CmbbColorMode_SelectionChanged;
            scvLedEffect.PreviewMouseWheel -= ScvLedEffect_PreviewMouseWheel;
            frameLedEffect.MouseDown -= GdDevice_MouseDown;
            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;
        }
        private void PageLed_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Same scale rule as in Loaded: the preview is zoomed by ActualWidth / 1110 each time
            // the page is resized.
            double scale = this.ActualWidth / _normalWidth;
            var pageChild = frameLedEffect.Content as PageLedEffect;
            if (null != pageChild)
            {
                pageChild.Zoom(scale);
            }
        }
        private void GdDevice_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the device preview collapses the colour panel back to its 50-pixel handle
            // on keyboards.
            HideCustomColorParam();
        }

        #endregion
        #region 初始化页面
        private void InitPage()
        {

            // 绑定配置列表
            cmbbProfile.DataContext = fm;

            // 设置收缩按钮事件
            btnExtand.SetResourceReference(UiLibrary.ImageButton.NormalImageProperty, "Theme.Common.Contract.Normal");
            btnExtand.SetResourceReference(UiLibrary.ImageButton.HoverImageProperty, "Theme.Common.Contract.Hover");
            btnExtand.SetResourceReference(UiLibrary.ImageButton.PressedImageProperty, "Theme.Common.Contract.Normal");


            /// 动态添加region按钮并存储相关区域界面
            int regionCount = _currentLed.RegionList.Count;
            // One region page per zone; the array index is the same index stored in each region
            // button's Tag.
            _pageRegions = new PageJmKeyboardLedRegion[regionCount];
         
            for (int i = 0; i < regionCount; i++)
            {
                _pageRegions[i] = new PageJmKeyboardLedRegion(_mainWindow, fm, this, i);
                Button btnRegion = new Button();
                btnRegion.Style = (Style)FindResource("LedRegionButtonStyle");
                btnRegion.SetResourceReference(ContentProperty, LangLibrary.Language.GetKeyString((LangLibrary.LangKey)_currentLed.RegionList[i].NameId));
                btnRegion.SetResourceReference(ForegroundProperty, "Theme.Color.FontColor");
                btnRegion.SetResourceReference(Control.BorderBrushProperty, "Theme.Color.Foreground");
                // A single region gets a wider 160-pixel button; two or more get 120 pixels each.
                btnRegion.Width = (regionCount == 1) ? 160 : 120;
                btnRegion.Height = 30;
                btnRegion.Tag = i;
                // A disabled button marks the selected region, so the first one starts disabled to
                // match the navigation to _pageRegions[0] below.
                btnRegion.IsEnabled = (0 != i);
                btnRegion.Click += RegionBtn_Click;
                spRegion.Children.Add(btnRegion);
            }
            frameRegion.Navigate(_pageRegions[0]);
            if (this.fm.DevType == DeviceType.MOUSE)
            {
                // Mice show the front/side toggle only when a side image exists; keyboards always
                // hide it.
                InitFrontSideButtonState(null != _currentLed.ImgSideLedOff);
                _pageLedEffect = new PageMouseLedStatic(_mainWindow, fm);
            }
            else if (this.fm.DevType == DeviceType.KEYBOARD)
            {
                InitFrontSideButtonState(false);
                _pageLedEffect = new Keyboard.PageKeyboardLedStatic(_mainWindow, fm);
            }
            frameLedEffect.Navigate(_pageLedEffect);

            //  从预设中获取颜色
            foreach (var item in _currentProfile.LedParams)
            {
                // Each pass overwrites the list, so after the loop it holds the colours of the
                // last region in LedParams.
                _obscCustomColor = ColorByteToCollection(item.ColorList);
                
            }
            if (_obscCustomColor.Count == 0)
            {
                // With no stored colours the picker starts on the theme colour instead of indexing
                // an empty list.
                CurrentColor = Global.COLOR_THEME;
            }
            else
            {
                CurrentColor = _obscCustomColor[0];
            }

            // 初始化色选页面
            _pageColorPicker = new UiLibrary.PageColorPicker(_mainWindow,
                                                                CurrentColor,
                                                                PickColorChanged,
                                                                PickColorComfirm);

            // 添加色选页面
            frameColorPicker.Navigate(_pageColorPicker);

            // 添加色块按钮
            wpColor.ItemWidth = 36;
            // Eight fixed preset colours go into wpColors; clicking one copies its Background
            // colour into the selected custom swatch.
            wpColor.ItemHeight = 32;
            Color[] colors = {
                                        Color.FromRgb(0xff, 0x00, 0x00),
                                        Color.FromRgb(0xff, 0x80, 0x00),
                                        Color.FromRgb(0xff, 0xff, 0x00),
                                        Color.FromRgb(0x00, 0xff, 0x00),
                                        Color.FromRgb(0x00, 0xff, 0xff),
                                        Color.FromRgb(0x00, 0x00, 0xff),
                                        Color.FromRgb(0xff, 0x00, 0xff),
                                        Color.FromRgb(0xff, 0xff, 0xff),
                                    };
            for (int i = 0; i < colors.Length; i++)
            {
                Button btnColor = new Button();
                btnColor.Width = 18;
                btnColor.Height = 18;// 匯入配色方案的顏色按鈕都要改成18*18
                btnColor.Content = string.Format("{0}", i + 1);
                btnColor.Background = new SolidColorBrush(colors[i]);
                btnColor.Click += btnColorBlock_Click;
                Style btnStyle = (Style)FindResource("ButtonColorBlockStyle");
                btnColor.Style = btnStyle;
                wpColors.Children.Add(btnColor);
            }
            // Starts with the colour panel collapsed; on non-keyboard devices this call changes
            // nothing.
            HideCustomColorParam();
        }
        #endregion

        /// <summary>
        /// Refreshes every region page from the current profile, then the colour panel for the
        /// selected region.
        /// </summary>
        private void SetAllController()
        {
            foreach (var item in _currentLed.RegionList)
            {
                // Uses each region's ID as the index into both LedParams and _pageRegions, so IDs
                // must run 0..n-1 in page order.
                SetLedRegionPageController(item.ID, _currentProfile.LedParams[item.ID]);
            }
            SetCustomColorController();
        }

        #region 设置控制器状态
        private void SetLedRegionPageController(int sel, ProfileLedParam ledParam)
        {
            _pageRegions[sel].SetEffectButtonState(ledParam.ActiveEffect);
            _pageRegions[sel].SetLedParamControllerState(ledParam);
        }
        public void SetCustomColorController()
        {
            // Reads only the selected region; the other regions keep their own colours in
            // LedParams.
            ProfileLedParam ledParam = _currentProfile.LedParams[_currentRegionId];
            SetCustomColorControllerValue(ledParam.ActiveEffect, ledParam.ColorList);

            // Flag 7 is what SaveColorToDevice writes for an empty colour list, so it is read back
            // here as random mode.
            ColorSelecteMode mode = (ledParam.Flag == 7) ? ColorSelecteMode.Random :
                                                                                ColorSelecteMode.Custom;
            // The enum is cast straight to a combobox index, so its order must match the Custom,
            // Random item order built in LanguageChanged.
            cmbbColorMode.SelectedIndex = (int)mode;

            // For effects that take no custom colour, the swatches are removed and every mask is
            // shown, whatever the flag says.
            if (IsNotSupportCustomColor(ledParam.ActiveEffect) == -1)
            {
                mode = ColorSelecteMode.None;
                wpColor.Children.Clear();
                _currenCustomButton = null;
                cmbbColorMode.SelectedIndex = 0;
            }
            SetCustomColorControllerEnableState(mode);
        }
        private void SetCustomColorControllerValue(byte effectId, List<byte> colorList)
        {
            // _currentColorId resets to 0 so the first swatch is the one selected after a region
            // or effect change.
            _obscCustomColor = ColorByteToCollection(colorList);
            _currentColorId = 0;
            GenerateCustomColorButton(effectId, _obscCustomColor.Count);
            _pageColorPicker.SetColor(CurrentColor);
        }
        private void SetCustomColorControllerEnableState(ColorSelecteMode mode)
        {
            // Random mode masks the whole panel but lifts the mode combobox (z 3) above its mask
            // (z 2), so only the mode can still be changed.
            if (ColorSelecteMode.Random == mode)
            {
                gdMaskLabel.Visibility = Visibility.Visible;
                gdMaskWrapPanel.Visibility = Visibility.Visible;
                gdMaskMain.Visibility = Visibility.Visible;
                gdMaskCombobox.Visibility = Visibility.Visible;
                gdMaskBottom.Visibility = Visibility.Visible;
                Panel.SetZIndex(gdMaskCombobox, 2);
                Panel.SetZIndex(cmbbColorMode, 3);
            }
            else if (ColorSelecteMode.Custom == mode)
            {
                // Custom mode hides every mask; the combobox z-order goes back to the XAML default
                // below its mask.
                gdMaskLabel.Visibility = Visibility.Hidden;
                gdMaskWrapPanel.Visibility = Visibility.Hidden;
                gdMaskMain.Visibility = Visibility.Hidden;
                gdMaskCombobox.Visibility = Visibility.Hidden;
                gdMaskBottom.Visibility = Visibility.Hidden;
                Panel.SetZIndex(gdMaskCombobox, 3);
                Panel.SetZIndex(cmbbColorMode, 2);
            }
            else
            {
                // None masks everything including the combobox, so no colour setting can be
                // touched.
                gdMaskLabel.Visibility = Visibility.Visible;
                gdMaskWrapPanel.Visibility = Visibility.Visible;
                gdMaskMain.Visibility = Visibility.Visible;
                gdMaskCombobox.Visibility = Visibility.Visible;
                gdMaskBottom.Visibility = Visibility.Visible;
                Panel.SetZIndex(gdMaskCombobox, 3);
                Panel.SetZIndex(cmbbColorMode, 2);
            }
        }
        #endregion
        #region 事件回调
        private void SetLedByProfileId(int selectedId)
        {
            LedController.StartLedEffect(null, null);
            int regionId = 0;
            // Walks every region of the newly selected profile; regionId counts position and is
            // used as the region page index.
            foreach (ProfileLedParam ledParam in fm.ObscProfiles[selectedId].LedParams)
            {
                SetLedRegionPageController(regionId, ledParam);

                // 如果改变的区域正是当前选择的区域
                if (regionId == _currentRegionId)
                {
                    _obscCustomColor = ColorByteToCollection(ledParam.ColorList);
                    ColorSelecteMode mode = (ledParam.IsRandom == true) ?
                                                ColorSelecteMode.Random :
                                                    ColorSelecteMode.Custom;
                    cmbbColorMode.SelectedIndex = (int)mode;
                    // Besides refreshing the panel, ColorSelectedModeChanged writes the colours
                    // back to the device through SaveColorToDevice.
                    ColorSelectedModeChanged(mode);
                }
                regionId++;
            }
        }

        private void RegionBtn_Click(object sender, RoutedEventArgs e)
        {
            Button btnRegion = sender as Button;
            if (null != btnRegion)
            {
                // Tag holds the region's array index set in InitPage.
                _currentRegionId = (int)btnRegion.Tag;
                frameRegion.Navigate(_pageRegions[_currentRegionId]);
                foreach (Button item in spRegion.Children)
                {
                    if (null != item)
                    {
                        // Disables only the clicked button and re-enables the rest; every child of
                        // spRegion is cast to Button here.
                        item.IsEnabled = !(item == btnRegion);
                    }
                }
                // The colour panel is rebuilt for the newly selected region.
                SetCustomColorController();
            }
        }
        private void LanguageChanged()
        {
            Slow = LangLibrary.Language.GetText(LangLibrary.LangKey.Slow);
            Normal = LangLibrary.Language.GetText(LangLibrary.LangKey.Medium);
            Fast = LangLibrary.Language.GetText(LangLibrary.LangKey.Fast);
            // Assigning a new ItemsSource clears the selection, so the index is saved first and
            // restored after.
            int selectedId = cmbbColorMode.SelectedIndex;
            List<string> listItems = new List<string>();
            listItems.Add(LangLibrary.Language.GetText(LangLibrary.LangKey.Custom));
            listItems.Add(LangLibrary.Language.GetText(LangLibrary.LangKey.Random));
            cmbbColorMode.ItemsSource = listItems;
            if (-1 != selectedId)
            {
                cmbbColorMode.SelectedIndex = selectedId;
            }

            foreach (PageJmKeyboardLedRegion item in _pageRegions)
            {
                if (null != item)
                {
                    item.LanguageChanged();
                }
            }
        }
        private void ThemeChanged()
        {
            if (Global.theme.Mode == UiLibrary.ThemeColorIndex.Dark)
            {
                // Chained assignment gives all five masks the same brush instance.
                gdMaskLabel.Background =                                                                                           //Label
                gdMaskWrapPanel.Background =                                                                                       //积木复原色跟自定义颜色按钮
                gdMaskMain.Background =
                gdMaskCombobox.Background =
                gdMaskBottom.Background = new SolidColorBrush(Color.FromRgb(0x31, 0x31, 0x31));                                     //遮罩
            }
            else
            {
                gdMaskLabel.Background =                                                                                           //Label
                gdMaskWrapPanel.Background =                                                                                       //积木复原色跟自定义颜色按钮
                gdMaskMain.Background =
                gdMaskCombobox.Background =
                gdMaskBottom.Background = new SolidColorBrush(Color.FromRgb(0xe0, 0xe0, 0xe0));                                     //遮罩
            }
        }
        /// <summary>
        /// 电池状态通知事件
        /// </summary>
        /// <param name="device">设备</param>
        /// <param name="status">状态</param>
        /// <param name="level">电池电量</param>
        public void BatteryInfo(DeviceBase device, byte status, byte level)
        {
            // Notifications for other devices are ignored.
            if (device == fm)
            {
                // Status 1 with a level below 100 opens row 1 and shows gdDisable across all
                // columns; any other reading closes it.
                if ((1 == status) && (level < 100))
                {
                    // 动画框架：当电池为充电状态及电量小于100%时
                    if (gdMain.RowDefinitions[1].Height != new GridLength(45))
                    {
                        gdDisable.Visibility = Visibility.Visible;
                        // Animates row 1 to 45 with a duration argument of 100; the Completed
                        // handler below then writes the final height.
                        UiLibrary.AnimationEffect.GridColumnHeightScale(gdMain.RowDefinitions[1],
                                    45, 100, GridColumnHeightScale_Completed);
                    }
                }
                else
                {
                    if (gdMain.RowDefinitions[1].Height != new GridLength(0))
                    {
                        gdDisable.Visibility = Visibility.Hidden;
                        UiLibrary.AnimationEffect.GridColumnHeightScale(gdMain.RowDefinitions[1],
                                    0, 100, GridColumnHeightScale_Completed);
                    }
                }
            }
        }
        public void GridColumnHeightScale_Completed(Object sender, EventArgs e)
        {
            // Unhooks itself and copies the animation's To value into the RowDefinition's Height,
            // which BatteryInfo compares against on the next notification.
            var sbGroup = sender as System.Windows.Media.Animation.ClockGroup;
            if (null != sbGroup)
            {
                // 取消注册
                sbGroup.Completed -= GridColumnHeightScale_Completed;
                // 设值

                UiLibrary.GridLengthAnimation length = sbGroup.Children[0].Timeline as UiLibrary.GridLengthAnimation;
                // Assumes the animation was started on a RowDefinition, as BatteryInfo does.
                var sbTarget = System.Windows.Media.Animation.Storyboard.GetTarget(length) as RowDefinition;
                sbTarget.Height = length.To;
            }
        }
        private void ScvLedEffect_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollviewer = sender as ScrollViewer;
            // Wheel up scrolls left and wheel down scrolls right, two lines per notch, turning the
            // vertical wheel into horizontal scrolling of the preview.
            if (e.Delta > 0)
            {
                scrollviewer.LineLeft();
                scrollviewer.LineLeft();
            }
            else
            {
                scrollviewer.LineRight();
                scrollviewer.LineRight();
            }
            // Marked handled so the ScrollViewer does not also process the wheel itself.
            e.Handled = true;
        }
        /// <summary>
        /// 切换特效
        /// </summary>
        /// <param name="regionId"></param>
        /// <param name="effect"></param>
        /// <returns></returns>
        private bool LedEffectChaged(byte regionId, byte effect)
        {
            bool bSynced = false;
            // Maps the device region ID to the index used for LedParams and _pageRegions.
            int sel = _currentLed.RegionIdToSelectedId(regionId);
                ProfileLedParam ledParam = _currentProfile.LedParams[sel];
                JmKeyboard saMouse = CurrentDevice as JmKeyboard;
                if (null != saMouse)
                {
                    List<byte> colorList = new List<byte>();
                    // The ref arguments update ledParam's effect, brightness, flag and speed in
                    // place from the device.
                    bSynced = saMouse.GetLedEffect((byte)saMouse.sel_profile_id, ledParam.RegionId,
                                                                                      ref ledParam.ActiveEffect, ref ledParam.Brightness,
                                                                                      ref ledParam.Flag, ref ledParam.Speed, ref colorList);
                }

                SetLedRegionPageController(sel, ledParam);
                // For the selected region, the colour panel is rebuilt from ledParam.ColorList,
                // with the first colour selected.
                if (sel == _currentRegionId)
                {
                    _obscCustomColor = ColorByteToCollection(ledParam.ColorList);
                    _currentColorId = 0;

                    ColorSelecteMode mode = (ledParam.IsRandom == true) ?
                                                                ColorSelecteMode.Random :
                                                                ColorSelecteMode.Custom;
                    cmbbColorMode.SelectedIndex = (int)mode;
                    // Along with updating the panel this saves the colours back to the device for the
                    // selected region.
                    ColorSelectedModeChanged(mode);
                }
                // bSynced is forced true here, so the region's synced button is always set and the
                // method always returns true.
                bSynced = true;
            if (bSynced)
            {
                _pageRegions[sel].SetSyncedButton();
            }
            // Focus returns to the preview frame after the effect switch.
            frameLedEffect.Focus();
            return bSynced;
        }
       
        /// <summary>
        /// 亮度改变
        /// </summary>
        /// <param name="regionId"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        private bool LedBrightnessChanged(byte regionId, byte level)
        {
            int sel = _currentLed.RegionIdToSelectedId(regionId);
            _pageRegions[sel].SetBrightnessSliderValue(level);
            return true;
        }
        /// <summary>
        /// 速度改变
        /// </summary>
        /// <param name="regionId"></param>
        /// <param name="speed"></param>
        /// <returns></returns>
        private bool LedSpeedChanged(byte regionId, byte speed)
        {
            int sel = _currentLed.RegionIdToSelectedId(regionId);
            // 速度值为0的情况，处理为2（默认）
            if (0 == speed)
            {
                // A speed of 0 is shown as 2.
                _pageRegions[sel].SetSpeedSliderValue(2);
            }
            else
            {
                _pageRegions[sel].SetSpeedSliderValue(speed);
            }
            return true;
        }
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            ShowCustomColorParam();
        }
        public void HideCustomColorParam()
        {
            // Only keyboards collapse the panel; on other devices it stays as it is.
            if (fm.DevType == DeviceType.KEYBOARD)
            {
                gdExtand.Visibility = Visibility.Visible;
                gdColorParam.Visibility = Visibility.Hidden;
                btnExtand.Visibility = Visibility.Visible;
                // Shrinks column 2 to 50 with a duration argument of 200;
                // GridColumnWidthScale_Completed writes the final width.
                UiLibrary.AnimationEffect.GridColumnWidthScale(gdMain.ColumnDefinitions[2],
                                                    50, 200, GridColumnWidthScale_Completed);
            }
        }
        /// <summary>
        /// Triggered by hovering the transparent btnShowColorParam or clicking btnExtand; widens
        /// column 2 to 250.
        /// </summary>
        public void ShowCustomColorParam()
        {
            gdExtand.Visibility = Visibility.Hidden;
            gdColorParam.Visibility = Visibility.Visible;
            UiLibrary.AnimationEffect.GridColumnWidthScale(gdMain.ColumnDefinitions[2],
                                                250, 200, GridColumnWidthScale_Completed);
        }
        public void GridColumnWidthScale_Completed(Object sender, EventArgs e)
        {
            // Mirrors GridColumnHeightScale_Completed for the panel column: unhooks itself and
            // stores the animation's To value as the ColumnDefinition's Width.
            var sbGroup = sender as System.Windows.Media.Animation.ClockGroup;
            if (null != sbGroup)
            {
                // 取消注册
                sbGroup.Completed -= GridColumnWidthScale_Completed;
                // 设值
                
                UiLibrary.GridLengthAnimation length = sbGroup.Children[0].Timeline as UiLibrary.GridLengthAnimation;
                var sbTarget = System.Windows.Media.Animation.Storyboard.GetTarget(length) as ColumnDefinition;
                sbTarget.Width = length.To;
            }
        }
        /// <summary>
        /// 当颜色被选择改变时
        /// </summary>
        /// <param name="color"></param>
        private void PickColorChanged(Color color)
        {
            // Live preview only: repaints the selected swatch while picking, without touching the
            // colour list or the device.
            if (null != _currenCustomButton)
            {
                _currenCustomButton.Background = new SolidColorBrush(color);
            }
        }
        private void PickColorComfirm(Color color)
        {
            // Confirming commits the colour into the selected slot and writes it to the device.
            CurrentColor = color;
            ColorChanged(color, ColorChangeCause.PickColor);
        }
        /// <summary>
        /// 选择的配置方案改变时，所有控件都要重新获取参数进行设置
        /// </summary>
        /// <param name="selectedId"></param>
        private void ProfileSelectedChanged(byte profileID, int selectedId, int oldId)
        {

            // Runs directly on the UI thread, otherwise waits synchronously on Dispatcher.Invoke,
            // because SetLedByProfileId touches controls.
            if (Application.Current.Dispatcher.CheckAccess())
            {
                SetLedByProfileId(selectedId);

            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    SetLedByProfileId(selectedId);
                });
            }


        }
        /// <summary>
        /// 如果颜色控制模式选择改变，则切换按钮状态
        /// 
        /// 控制模式的选择分为：
        ///     不发光(no light) = -1:
        ///     渐变(random) = 0:
        ///     自定义（customer) = 1:
        /// </summary>
        /// <param name="index"></param>
        private void ColorSelectedModeChanged(ColorSelecteMode mode)
        {
            // Works on the selected region of the current profile.
            ProfileLedParam param = _currentProfile.LedParams[_currentRegionId];
            int flag = IsNotSupportCustomColor(param.ActiveEffect);
            if (-1 == flag)
            {
                // Effects without custom colours: swatches go, every mask is shown, and the
                // existing colours are still saved with the effect.
                this.wpColor.Children.Clear();
                this._currenCustomButton = null;
                SetCustomColorControllerEnableState(ColorSelecteMode.None);
                cmbbColorMode.SelectedIndex = 0;
                SaveColorToDevice(_obscCustomColor);

                // When the region is synced, every other ILed device reapplies its own selected
                // profile.
                if (LedController.IsLedSynced[param.ID])
                {
                    foreach (DeviceBase dev in Global.AllDevices)
                    {
                        if ((dev != this.fm) && dev is ILed)
                        {
                            (dev as ILed).SetLedEffectByProfile(dev.sel_profile_id);
                        }
                    }
                }
            }
            else if (1 == flag)
            {
                SetCustomColorControllerEnableState(mode);
                if (ColorSelecteMode.Random == mode)
                {
                    // Random mode shows no swatches and saves an empty list, which
                    // SaveColorToDevice stores as Flag 7.
                    GenerateCustomColorButton(param.ActiveEffect, 0);
                    SaveColorToDevice(new ObservableCollection<Color>());
                }
                else if (ColorSelecteMode.Custom == mode)
                {
                    // Ensures at least one colour and rebuilds the swatches before saving, so the
                    // index below is valid.
                    SetCustomColorSelectMode();

                    SaveColorToDevice(this._obscCustomColor);
                    // Moves the picker to the selected swatch's colour.
                    _pageColorPicker.SetColor(_obscCustomColor[_currentColorId]);
                }
            }
        }
        /// <summary>
        /// Rebuilds the custom swatches and keeps _currentColorId inside the number of buttons
        /// shown.
        /// </summary>
        private void SetCustomColorSelectMode()
        {
            ProfileLedParam param = _currentProfile.LedParams[_currentRegionId];
            int count = _obscCustomColor.Count;

            // 防止出现列表为空的状态
            if (0 == count)
            {
                _obscCustomColor = ColorByteToCollection(param.ColorList);
                count = _obscCustomColor.Count;
            }
            if (0 == count)
            {
                // Writes the theme colour into the profile as a single RGB triple with Flag 0 and
                // pushes the whole profile to the device.
                param.ColorList.Clear();
                param.ColorList.Add(Global.COLOR_THEME.R);
                param.ColorList.Add(Global.COLOR_THEME.G);
                param.ColorList.Add(Global.COLOR_THEME.B);
                param.Flag = 0;
                _obscCustomColor = ColorByteToCollection(param.ColorList);
                _currentColorId = 0;

                // count becomes 1 only if the push succeeds; otherwise no swatch is shown and the
                // index is clamped to 0 below.
                if (_currentLed.SetLedEffectByProfile(fm.sel_profile_id))
                {
                    count = 1;
                }

                // 更新同步的设备
                if (LedController.IsLedSynced[param.ID])
                {
                    foreach (var dev in Global.AllDevices)
                    {
                        if ((dev != this.fm) && dev is ILed)
                        {
                            (dev as ILed).SetLedEffectByProfile(dev.sel_profile_id);
                        }
                    }
                }
            }
            // 确定色块数量
            else
            {
                // Caps the swatch count per effect: effect 11 with 3 stored colours shows 2
                // swatches, and the extra colour stays in the list.
                count = CheckCustomColorCount(param.ActiveEffect, count);
            }
            GenerateCustomColorButton(param.ActiveEffect, count);

            // 确定色块选择范围
            if (_currentColorId >= count)
            {
                _currentColorId = count - 1;
            }
            if (_currentColorId < 0)
            {
                _currentColorId = 0;
            }
            SetCustomColorButtonState(_currentColorId);
        }
        private void CmbbColorMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cmbbSelecte = sender as ComboBox;
            // Only a change made from the open dropdown counts; the many code paths that set
            // SelectedIndex while it is closed are ignored, which keeps them from saving to the
            // device again.
            if (false == cmbbSelecte.IsDropDownOpen)
            {
                return;
            }
            int index = cmbbSelecte.SelectedIndex;
            if (-1 != index)
            {
                // The selected index is cast to the mode, relying on the same item order as in
                // SetCustomColorController.
                ColorSelectedModeChanged((ColorSelecteMode)index);
            }
        }
        private void btnCustomColor_Click(object sender, RoutedEventArgs e)
        {
            // Tag -1 marks the "+" button; any other value is the swatch's index in
            // _obscCustomColor.
            int tag = Convert.ToInt32((sender as Button).Tag);

            // add custom color
            if (-1 == tag)
            {
                // Adds the picker's last confirmed colour as a new swatch.
                ColorChanged(CurrentColor, ColorChangeCause.AddCustomColor);
            }
            // click custom color block
            else
            {
                _currentColorId = tag;
                // Selecting a swatch only highlights it and moves the picker; nothing is written
                // to the device.
                ColorChanged(_obscCustomColor[_currentColorId], ColorChangeCause.SelectCustomColor);
            }
        }
        /// <summary>
        /// 右键点击删除自定义颜色
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            int tag = Convert.ToInt32((sender as Button).Tag);
            // The index is recorded before the check, so a right-click on the first swatch still
            // selects it.
            _currentColorId = tag;
            // 防止把积木的基色差掉
            if (tag == 0)
            {
                // The first swatch cannot be deleted, so at least one colour always remains
                // through this menu.
                return;
            }
            SetCustomColorButtonState(tag);

            Window parent = Window.GetWindow(this);
            BelteTor.Win32.POINT pt = new BelteTor.Win32.POINT();
            BelteTor.Win32.GetCursorPos(out pt);
            Point pos = new Point();
            //这里可以不用+imgHeight，因为鼠标箭头的位置没有包含图片本身
            pos.X = pt.X + 1;
            pos.Y = pt.Y;

            // 转换成当前dpi下的x,y坐标
            float dpiX;
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                dpiX = graphics.DpiX;
            }
            // Converts to device-independent units: at 144 dpi a cursor at 300 becomes 300 * 96 /
            // 144 = 200.
            pos.X = pos.X * 96 / dpiX;
            pos.Y = pos.Y * 96 / dpiX;   // dpiX的id包含dpiY id，不用重复获取

            // The dictionary key is the swatch index; btnDeleteCustomColor_Click reads it back
            // from the clicked menu button's Tag.
            var dict = new Dictionary<int, string>();
            dict.Add(tag, LangLibrary.Language.GetText(LangLibrary.LangKey.Delete));
            ContextMenuDlg menu = new ContextMenuDlg(pos, dict, 130);
            menu.ButtonClick = btnDeleteCustomColor_Click;
            menu.ShowInTaskbar = false;
            menu.Show();
        }
        public void btnDeleteCustomColor_Click(object sender, RoutedEventArgs e)
        {
            int tag = Convert.ToInt32((sender as Button).Tag);
            // A negative Tag, as on the "+" button, deletes nothing.
            if (0 <= tag)
            {
                // RemoveAt drops the entry at tag.
                _obscCustomColor.RemoveAt(tag);
                _currentColorId = tag;
                // Deleting the last entry moves the selection back one: [A, B, C] with tag 2
                // becomes [A, B] with index 1.
                if (_currentColorId == _obscCustomColor.Count)
                {
                    _currentColorId--;
                }
                ColorChanged(_obscCustomColor[_currentColorId], ColorChangeCause.DeleteCustomColor);
            }
        }
        /// <summary>
        /// 转成集合
        /// 从path中读取的是已经转换成DirectX 色序的值了，因此不需要再次转换
        /// </summary>
        /// <returns></returns>
        private ObservableCollection<Color> ColorByteToCollection(List<byte> _colorList)
        {
            // Each index divisible by 3 starts a colour: [255, 0, 0, 0, 0, 255] gives red then
            // blue.
            ObservableCollection<Color> obscColor = new ObservableCollection<Color>();
            int i = 0;
            foreach (var item in _colorList)
            {
                if ((i % 3) == 0)
                {
                    Color color = Color.FromRgb(_colorList[i], _colorList[i + 1], _colorList[i + 2]);
                    obscColor.Add(color);
                }
                i++;
            }
            return obscColor;
        }
        /// <summary>
        /// 保存颜色到供驱动保存
        /// </summary>
        /// <param name="listColor"></param>
        /// <returns></returns>
        private bool SaveColorToDevice(ObservableCollection<Color> listColor)
        {
            bool bRst = false;
            // Always writes into the selected region's LedParams entry, whichever list is passed
            // in.
            ProfileLedParam param = _currentProfile.LedParams[_currentRegionId];
            if ((null != _currentLed) && (null != param))
            {
                // Flattens the colours back to R, G, B bytes in list order, the inverse of
                // ColorByteToCollection.
                param.ColorList.Clear();
                foreach (var item in listColor)
                {
                    param.ColorList.Add(item.R);
                    param.ColorList.Add(item.G);
                    param.ColorList.Add(item.B);
                }
                // 没有自定义颜色时取7，否则取0
                param.Flag = ((0 == listColor.Count) ? (byte)7 : (byte)0);

                // Sends region, effect, flag, speed and colours to the device; only a true result
                // raises the success notification.
                bRst = _currentLed.SetLedEffect(param.RegionId, param.ActiveEffect,
                                                                        param.Flag, param.Speed, param.ColorList, true);
                if (bRst)
                {
                    _mainWindow.ShowNotification(LangLibrary.Language.GetText(LangLibrary.LangKey.SettingSuccessfully), true, NotificationIndex.WaitForSave, 1000);
                }
            }
            return bRst;
        }
        /// <summary>
        /// 生成色块按钮
        /// </summary>
        /// <param name="count"></param>
        private void GenerateCustomColorButton(byte effect, int count)
        {
            // 清空按钮
            wpColor.Children.Clear();
            // The highlighted swatch is always a child of wpColor, so the reference is dropped
            // with it.
            _currenCustomButton = null;// 清空自定义颜色选择按钮的记录值
            // A count of 0 leaves the panel empty with no "+" button, which is how random mode is
            // shown.
            if (0 == count)
            {
                return;
            }
            // 添加可选的色块按钮
            for (int i = 0; i < count; i++)
            {
                Button btnColor = new Button();
                btnColor.Style = (Style)FindResource("LedCustomColorButtonStyle");
                // Tag is the swatch's index in _obscCustomColor and is read by the click and
                // right-click handlers.
                btnColor.Tag = i;
                btnColor.Click += btnCustomColor_Click;
                btnColor.MouseRightButtonDown += btn_MouseRightButtonDown;
                btnColor.Background = new SolidColorBrush(_obscCustomColor[i]);
                wpColor.Children.Add(btnColor);
            }

            // 添加 + 按钮
            if (((2 == effect) && (count < 2)) || ((11 == effect) && (count < 2)))
            {
                Button btnColor = new Button();
                btnColor.Style = (Style)FindResource("LedCustomColorAddButtonStyle");
                btnColor.Tag = -1;
                btnColor.Click += btnCustomColor_Click;
                btnColor.Background = new SolidColorBrush(Global.COLOR_THEME);
                wpColor.Children.Add(btnColor);
            }
        }
        private void SetCustomColorButtonState(int selectedId)
        {
            _currenCustomButton = null;
            // Highlights the swatch whose Tag equals selectedId with the theme colour and resets
            // the others.
            foreach (Button item in wpColor.Children)
            {
                int tag = Convert.ToInt32(item.Tag);
                if (-1 == tag)
                {
                    // The "+" button is always added last, so the loop stops on reaching it.
                    return;
                }
                if (tag == selectedId)
                {
                    _currenCustomButton = item;
                    item.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                    item.Foreground = new SolidColorBrush(Global.COLOR_THEME);
                }
                else
                {
                    item.BorderBrush = new SolidColorBrush(Global.COLOR_WHITE);
                    item.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                }
            }
        }
        /// <summary>
        /// 设置颜色
        /// </summary>
        private void ColorChanged(Color color, ColorChangeCause cause)
        {
            switch (cause)
            {
                case ColorChangeCause.ClickColorBlock:
                    {
                        // A preset colour replaces the selected swatch, is saved, and the picker
                        // follows it.
                        SetSelectedCustomColor(color, _currentColorId);
                        SaveColorToDevice(_obscCustomColor);
                        _pageColorPicker.SetColor(color);
                        break;
                    }
                case ColorChangeCause.PickColor:
                    {
                        // Same as a preset click, but the picker already shows the colour, so it
                        // is not updated.
                        SetSelectedCustomColor(color, _currentColorId);
                        SaveColorToDevice(_obscCustomColor);
                        break;
                    }
                case ColorChangeCause.SelectCustomColor:
                    {
                        SetCustomColorButtonState(_currentColorId);
                        _pageColorPicker.SetColor(color);
                        break;
                    }
                case ColorChangeCause.AddCustomColor:
                    {
                        // The new colour is appended and selected; SetCustomColorSelectMode
                        // rebuilds the swatches and may cap how many are shown for the effect.
                        _obscCustomColor.Add(color);
                        _currentColorId = _obscCustomColor.Count - 1;
                        SetCustomColorSelectMode();
                        SaveColorToDevice(_obscCustomColor);
                        break;
                    }
                case ColorChangeCause.DeleteCustomColor:
                    {
                        // The list was already shortened by the caller; this rebuilds the
                        // swatches, saves and moves the picker to the new selection.
                        SetCustomColorSelectMode();
                        SaveColorToDevice(_obscCustomColor);
                        _pageColorPicker.SetColor(color);
                        break;
                    }
                default:
                    break;
            }
        }
        /// <summary>
        /// 设置已选自定义颜色
        /// </summary>
        /// <param name="color"></param>
        private void SetSelectedCustomColor(Color color, int colorId)
        {
            // Out-of-range or empty-list calls change nothing, not even the highlight.
            int count = _obscCustomColor.Count;
            if ((0 < count) && (colorId < count))
            {
                // 防止多次改动颜色的情况
                if (_obscCustomColor[colorId] != color)
                {
                    // Replaces in place by remove, append and move back: [A, B, C] with colorId 1
                    // and D gives [A, C], then [A, C, D], then [A, D, C].
                    _obscCustomColor.RemoveAt(colorId);
                    _obscCustomColor.Add(color);
                    if (_obscCustomColor.Count - 1 != colorId)
                    {
                        _obscCustomColor.Move(_obscCustomColor.Count - 1, colorId);
                    }
                }
                SetCustomColorButtonState(colorId);
            }
        }

        /// <summary>
        /// 设置色块颜色
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnColorBlock_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            // Preset buttons always carry a SolidColorBrush set in InitPage, so this cast holds
            // for them.
            Color color = ((SolidColorBrush)button.Background).Color;
            ColorChanged(color, ColorChangeCause.ClickColorBlock);
        }

        /// <summary>
        /// 前置侧置按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFrontSide_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            // The XAML Tags are the strings "True" and "False", which Convert.ToBoolean parses.
            SetFrontSideButtonState(Convert.ToBoolean(button.Tag));
        }

        private void InitFrontSideButtonState(bool isSelectAble)
        {
            // When selectable, the page starts on the front view; otherwise the toggle grid is
            // hidden.
            if (isSelectAble)
            {
                SetFrontSideButtonState(true);
            }
            else
            {
                gdFrontSide.Visibility = Visibility.Hidden;
            }
        }
        private void SetFrontSideButtonState(bool bFront)
        {
            // The chosen button is painted with the theme colour and disabled, and the other is
            // enabled, so the current view cannot be chosen again.
            if (bFront)
            {
                btnFront.Background = new SolidColorBrush(Global.COLOR_THEME);
                btnFront.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                btnSide.Background = new SolidColorBrush(Color.FromRgb(0x21, 0x21, 0x21));
                btnSide.Foreground = new SolidColorBrush(Color.FromRgb(0xff, 0xff, 0xff));
                btnFront.IsEnabled = false;
                btnSide.IsEnabled = true;
            }
            else
            {
                btnFront.Background = new SolidColorBrush(Color.FromRgb(0x21, 0x21, 0x21));
                btnFront.Foreground = new SolidColorBrush(Color.FromRgb(0xff, 0xff, 0xff));
                btnSide.Background = new SolidColorBrush(Global.COLOR_THEME);
                btnSide.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                btnFront.IsEnabled = true;
                btnSide.IsEnabled = false;
            }

            if (null != _pageLedEffect)
            {
                // Tells the preview page which side to show.
                _pageLedEffect.SetFrontSide(bFront);
            }
        }
        #endregion
        #region 帮助方法
        /// <summary>
        /// Returns -1 for effects 3, 151 and 0x1d, which get no custom colour controls, and 1 for
        /// every other effect; callers test for exactly these two values.
        /// </summary>
        private int IsNotSupportCustomColor(byte effect)
        {
            int index = -1;
            switch (effect)
            {
                case 3:
                //呼吸，星光灿烂
                case 151:
                case 0x1d:           //心跳
                    break;
                default:
                    {
                        index = 1;
                    }
                    break;
            }
            return index;
        }
        /// <summary>
        /// Effects 1, 4, 9, 20, 21 and 22 always show one swatch; effects 2 and 11 show at most
        /// two; any other effect keeps the count it was given.
        /// </summary>
        private int CheckCustomColorCount(byte effect, int count)
        {
            switch (effect)
            {
                case 1:
                case 4:  //单色跳变
                case 9:
                case 20:
                case 21:
                case 22:
                    count = 1;
                  
                    break;
                default:
                    {
                        // Example: effect 2 with 5 colours returns 2, with 1 colour returns 1.
                        if ((11 == effect) && count > 2)
                        {
                            count = 2;
                        }
                        else if ((2 == effect) && count > 2)
                        {
                            count = 2;
                        }
                       
                    }
                    break;
            }
            return count;
        }


        private void UIElement_OnMouseMove(object sender, MouseEventArgs e)
        {
            // Only drags with the left button held scroll the preview.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Frame frame = (Frame)sender;
                Point scrnMousePos = e.MouseDevice.GetPosition(frame);
                // Distance is measured from the press point, so dragging to the right gives a
                // negative delta and scrolls toward the left end.
                var deltaX = _clickPoint.X - scrnMousePos.X;

                scvLedEffect.ScrollToHorizontalOffset(scvLedEffect.HorizontalOffset + deltaX);
            }
        }



     


        private void Content_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Records where the drag starts for UIElement_OnMouseMove.
            _clickPoint = e.GetPosition(sender as Frame);
        }

   

        private void Content_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {


        }
        #endregion

        private void btnExtand_Click(object sender, RoutedEventArgs e)
        {
            // Opens the colour panel the same way as hovering its hidden button.
            ShowCustomColorParam();
        }
    }
}
