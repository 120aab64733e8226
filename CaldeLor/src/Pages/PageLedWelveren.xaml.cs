/*
 * Runs the lighting page for one device. It builds a tab button and a region page for each
 * lighting zone, hosts a mouse or keyboard effect preview, and keeps a colour panel for the
 * current region. The panel's state is a list of colours (_obscCustomColor) plus a selected index
 * (_currentColorId). Palette clicks, picker confirms and swatch add or delete all go through
 * ColorChanged, which edits that list and writes it into the profile's flat RGB byte list and onto
 * the LED through SaveColorToDevice. Effect, brightness and speed events from MainWindow and
 * PageLedRegion update the profile parameters and region pages. These handlers are attached in
 * Loaded and detached in Unloaded, so only a loaded page reacts to them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using CaldeLor.Dialogs;
using CaldeLor.Pages.Keyboard;
using CaldeLor.Pages.Mouse;
using CaldeLor.Pages.PageModule;
using BelteTor;
using LangLibrary;
using UiLibrary;
using TgLedRegion = BelteTor.TgLedRegion;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageLedWelveren.xaml 的交互逻辑
    /// </summary>
    public partial class PageLedWelveren : PageLed
    {
        /// <summary>
        /// The swatch in wpColor that is currently highlighted. PickColorChanged repaints its
        /// background while the picker moves. It is set by SetCustomColorButtonState and reset to
        /// null whenever swatches are rebuilt or cleared, so with no selection the picker changes
        /// no swatch.
        /// </summary>
        private Button _currenCustomButton;
        /// <summary>
        /// Left-button press position inside the effect frame, relative to that frame.
        /// Content_OnMouseLeftButtonDown writes it and UIElement_OnMouseMove reads it.
        /// </summary>
        private Point _clickPoint = new Point(0, 0);
        /// <summary>
        /// 防止自定义RGB灯效，点亮按键时数组清零导致后台闪灭
        /// </summary>
        private readonly object _lockLedColor = new object();

        #region Property

        /// <summary>
        /// Typed view of the base field _mainWnd. It yields null when that field isn't a
        /// MainWindow, and the null would then be handed to the region pages, effect pages and
        /// colour picker.
        /// </summary>
        private MainWindow _mainWindow
        {
            get { return this._mainWnd as MainWindow; }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// InitializeComponent must come first because InitPage fills the named controls. InitPage
        /// then reads _currentLed, _currentProfile and fm, which it never assigns itself, so it
        /// runs after InitParam.
        /// </summary>
        public PageLedWelveren(MainWindow mainWindow, DeviceBase device)
        {
            this.InitializeComponent();

            this.InitParam(mainWindow, device);
            this.InitPage();

            // All external subscriptions live in Loaded and are mirrored in Unloaded. Static
            // events on MainWindow, PageLedRegion, LedInterface and Global keep a delegate to this
            // page until they are removed.
            this.Loaded += PageLed_Loaded;
            this.Unloaded += PageLed_Unloaded;
        }


        /// <summary>
        /// Page_Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PageLed_Loaded(object sender, RoutedEventArgs e)
        {
            // Reference width for the preview zoom, which is ActualWidth / 1110. For example, a
            // page 1665 wide gives the preview a zoom of 1.5.
            this._normalWidth = 1110;

            // 初始化控制
            this.SetAllController();

            // Handlers are attached only after SetAllController has run. The SelectedIndex changes
            // it makes therefore never reach CmbbColorMode_SelectionChanged.
            this.SizeChanged += new SizeChangedEventHandler(this.PageLed_SizeChanged);
            this.fm.ProfileSelectedChanged += this.ProfileSelectedChanged;
            MainWindow.LedEffectChanged += this.LedEffectChaged;
            MainWindow.LedEffectNotification += this.LedEffectChagedNotification;
            PageLedRegion.LedEffectChanged += this.LedEffectChaged;
            MainWindow.LedBrightnessChanged += this.LedBrightnessChanged;
            MainWindow.LedSpeedChanged += this.LedSpeedChanged;
            this.cmbbColorMode.SelectionChanged += this.CmbbColorMode_SelectionChanged;
            this.scvLedEffect.PreviewMouseWheel += ScvLedEffect_PreviewMouseWheel;
            // Forwards the virtual-effect event straight to the preview page created in InitPage.
            // Unloaded removes the same delegate.
            LedInterface.SetVirtualLedEffect += this._pageLedEffect.SetVirtualLedEffect;
            this.frameLedEffect.MouseDown += GdDevice_MouseDown;

            // These are run once here to fill the texts and mask colours for the current settings,
            // and are then subscribed for later changes.
            this.LanguageChanged();
            this.ThemeChanged();

            // Passing false sets the performance row height directly instead of animating it on
            // first display.
            this.PerformanceChanged(false);
            Global.LanguageChanged += this.LanguageChanged;
            Global.ThemeChanged += this.ThemeChanged;
            this.fm.SwicthProfilesNotifty += this.SwitchProfileChanged;
            // The background thread only queues the work. Dispatcher.Invoke runs the zoom on the
            // UI thread, where ActualWidth and the frame content can be read, using the same
            // formula as PageLed_SizeChanged.
            new Thread(() =>
            {
                Dispatcher.Invoke(() =>
                {
                    double zoom = ActualWidth / this._normalWidth;
                    var content = frameLedEffect.Content as PageLedEffect;
                    if (content != null)
                    {
                        content.Zoom(zoom);
                    }
                });
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Page_Unloaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PageLed_Unloaded(object sender, RoutedEventArgs e)
        {
            // ProfileSelectedChanged is detached whichever device is now Global.CurrDevice.
            this.fm.ProfileSelectedChanged -= this.ProfileSelectedChanged;
            LedInterface.SetVirtualLedEffect -= this._pageLedEffect.SetVirtualLedEffect;
            this.SizeChanged -= this.PageLed_SizeChanged;

            MainWindow.LedEffectChanged -= this.LedEffectChaged;
            MainWindow.LedEffectNotification -= this.LedEffectChagedNotification;
            PageLedRegion.LedEffectChanged -= this.LedEffectChaged;
            MainWindow.LedBrightnessChanged -= this.LedBrightnessChanged;
            MainWindow.LedSpeedChanged -= this.LedSpeedChanged;
            this.cmbbColorMode.SelectionChanged -= this.CmbbColorMode_SelectionChanged;
            this.scvLedEffect.PreviewMouseWheel -= ScvLedEffect_PreviewMouseWheel;

            this.frameLedEffect.MouseDown -= GdDevice_MouseDown;
            Global.LanguageChanged -= this.LanguageChanged;
            Global.ThemeChanged -= this.ThemeChanged;
            this.fm.SwicthProfilesNotifty -= this.SwitchProfileChanged;
        }

        /// <summary>
        /// Rescales the preview on every resize with the load-time formula. For example, a width of
        /// 555 gives 555 / 1110 = 0.5.
        /// </summary>
        private void PageLed_SizeChanged(Object sender, SizeChangedEventArgs e)
        {
            var zoom = this.ActualWidth / this._normalWidth;
            var content = this.frameLedEffect.Content as PageLedEffect;
            if (content != null)
            {
                content.Zoom(zoom);
                var scrollableWidth = this.scvLedEffect.ScrollableWidth;
            }
        }

        /// <summary>
        /// Any press inside the preview frame collapses the colour column through
        /// HideCustomColorParam. For keyboard group regions this leaves the expand button visible
        /// so the column can be reopened.
        /// </summary>
        private void GdDevice_MouseDown(Object sender, MouseButtonEventArgs e)
        {
            this.HideCustomColorParam();
        }

        /// <summary>
        /// 初始化页面
        /// </summary>
        private void InitPage()
        {

            // Init combobox
            this.cmbbProfile.DataContext = this.fm;

            // The expand button's images are bound as resource references so they follow a theme
            // switch.
            this.btnExtand.SetResourceReference(ImageButton.NormalImageProperty, "Theme.Common.Contract.Normal");
            this.btnExtand.SetResourceReference(ImageButton.HoverImageProperty, "Theme.Common.Contract.Hover");
            this.btnExtand.SetResourceReference(ImageButton.PressedImageProperty, "Theme.Common.Contract.Normal");

            // Init Region
            int cnt = this._currentLed.RegionList.Count;
            // Creates one region page per RegionList entry. The page at index i and the spRegion
            // button whose Tag is i share that index, and RegionBtn_Click relies on this.
            this._pageRegions = new PageTgLedRegion[cnt];

            for (int i = 0; i < cnt; i++)
            {
                this._pageRegions[i] = new PageTgLedRegion(this._mainWindow, this.fm, this, i);

                // Button
                var button = new Button();
                button.Style = (Style)this.FindResource("LedRegionButtonStyle");
                // NameId is cast to a LangKey and bound as a resource key, so the caption follows
                // language changes.
                button.SetResourceReference(Button.ContentProperty, LangLibrary.Language.GetKeyString((LangKey)this._currentLed.RegionList[i].NameId));
                button.SetResourceReference(Button.ForegroundProperty, "Theme.Color.FontColor");
                button.SetResourceReference(Button.BorderBrushProperty, "Theme.Color.Foreground");
                // A single region gets a wider 160 button; with two or more regions each button is
                // 120.
                button.Width = cnt == 1 ? 160 : 120;
                button.Height = 30;
                // RegionBtn_Click reads this index back to pick the page and to set
                // _currentRegionId.
                button.Tag = i;
                // The disabled button marks the active region. Region 0 starts disabled because
                // its page is the one shown first.
                button.IsEnabled = i != 0;
                button.Click += this.RegionBtn_Click;

                this.spRegion.Children.Add(button);
            }

            // Sends each active region's stored brightness to the LED before the pages are shown.
            this.SetLedBrightnessWhenInit();

            this.frameRegion.Navigate(this._pageRegions[0]);

            // On mice the front/side switch appears only when the LED data has a side image, a
            // side mask and side path data. Keyboards always hide it. The device type also chooses
            // which preview page is built.
            if (fm.DevType == DeviceType.Mouse)
            {
                this.InitFrontSideButtonState(_currentLed.ImgSideLedOff != null && _currentLed.ImgSideMask != null && fm.toTgMouse().LedPathDataSide != null);
                this._pageLedEffect = new PageMouseLedEffect(_mainWindow, fm);
            }
            else if (fm.DevType == DeviceType.Keyboard)
            {
                this.InitFrontSideButtonState(false);
                this._pageLedEffect = new PageKeyboardLedEffect(this._mainWindow, this.fm);
            }
            this.frameLedEffect.Navigate(this._pageLedEffect);

            // Seeds the colour list from the LedParams entry whose RegionId is 1. If several
            // entries match, the last one wins.
            foreach (var ledParam in this._currentProfile.LedParams)
            {
                if (ledParam.RegionId == 1)
                {
                    this._obscCustomColor = this.ColorByteToCollection(ledParam.ColorList);
                }
            }
            // The picker's starting colour is the theme colour when no colours are stored, or else
            // the first stored colour. For example, ColorList [255,0,0,0,0,255] starts the picker
            // at pure red.
            if (this._obscCustomColor.Count == 0)
            {
                this.CurrentColor = Global.COLOR_THEME;
            }
            else
            {
                this.CurrentColor = this._obscCustomColor[0];
            }

            // Init color picker
            _pageColorPicker = new PageColorPicker(_mainWindow, this.CurrentColor, PickColorChanged, PickColorComfirm);
            // The picker calls PickColorChanged while the user drags, which only previews on the
            // selected swatch. PickColorComfirm commits the colour.
            frameColorPicker.Navigate(_pageColorPicker);

            // Init color block
            wpColor.ItemWidth = 36;
            // Swatches in wpColor are laid out in fixed 36 x 32 cells.
            wpColor.ItemHeight = 32;

            // These eight preset colours become numbered blocks in wpColors. btnColorBlock_Click
            // reads the colour back from each block's Background, so that brush must remain a
            // SolidColorBrush.
            Color[] colors = new Color[]
            {
                Color.FromRgb(255, 0, 0),
                Color.FromRgb(255, 128, 0),
                Color.FromRgb(255, 255, 0),
                Color.FromRgb(0, 255, 0),
                Color.FromRgb(0, 255, 255),
                Color.FromRgb(0, 0, 255),
                Color.FromRgb(255, 0, 255),
                Color.FromRgb(255, 255, 255),
            };

            for (int i = 0; i < colors.Length; ++i)
            {
                var btn = new Button();
                btn.Width = 18;
                btn.Height = 18;
                // Labels run 1 to 8, one per preset.
                btn.Content = string.Format("{0}", i + 1);
                btn.Background = new SolidColorBrush(colors[i]);
                btn.Click += this.btnColorBlock_Click;
                var style = (Style)this.FindResource("ButtonColorBlockStyle");
                btn.Style = style;
                wpColors.Children.Add(btn);
            }

            // Starts with the colour column sized for the first region's LED type.
            this.HideCustomColorParam();

        }

        /// <summary>
        /// ​初始化所有灯效控制器
        /// </summary>
        private void SetAllController()
        {
            // region.ID is used directly as an index into both LedParams and _pageRegions. IDs
            // therefore have to run 0..n-1 in list order.
            foreach (TgLedRegion region in this._currentLed.RegionList)
            {
                this.SetLedRegionPageController(region.ID, this._currentProfile.LedParams[region.ID]);
            }
            // Only the colour panel for _currentRegionId is rebuilt; the region pages are rebuilt
            // for all regions.
            this.SetCustomColorController();
        }

        /// <summary>
        /// 初始化时设置背光亮度
        /// </summary>
        public void SetLedBrightnessWhenInit()
        {
            // Regions whose ActiveEffect is 0 are skipped. The profile lookup uses region.ID,
            // while the device call uses region.LedId.
            foreach (TgLedRegion region in this._currentLed.RegionList)
            {
                ProfileLedParam ledParam = this._currentProfile.LedParams[region.ID];
                if (ledParam.ActiveEffect != 0)
                {
                    byte brightness = ledParam.Brightness;

                    this._currentLed.SetLedBrigtness(this.CurrentDevice.sel_profile, region.LedId, brightness);
                }
            }
        }

        /// <summary>
        /// Copies one region's stored effect and parameters into that region's page, selecting its
        /// effect button and setting its controls.
        /// </summary>
        private void SetLedRegionPageController(Int32 sel, ProfileLedParam ledParam)
        {
            this._pageRegions[sel].SetEffectButtonState(ledParam.ActiveEffect);
            this._pageRegions[sel].SetLedParamControllerState(ledParam);
        }

        /// <summary>
        /// Rebuilds the colour panel for the current region from the profile. It refreshes the
        /// swatches, sets the Random/Custom combo from IsRandom, and then uses the support level
        /// from CheckSupportCustomColor to choose the combo, key-paint and mask state.
        /// </summary>
        public void SetCustomColorController()
        {
            var ledParam = this._currentProfile.LedParams[this._currentRegionId];
            this.SetCustomColorControllerValue(ledParam.ActiveEffect, ledParam.ColorList);
            // The enum value is used directly as the combo index. Its order must match the Random,
            // Custom item order built in LanguageChanged.
            ColorSelecteMode colorMode = ledParam.IsRandom ? ColorSelecteMode.Random : ColorSelecteMode.Custom;
            this.cmbbColorMode.SelectedIndex = (int)colorMode;
            int effSupportCustomColor;
            // For these effect IDs the support check uses the effect found in AvsEffect at
            // AvsMode, not ActiveEffect itself.
            if (ledParam.ActiveEffect == 128 || ledParam.ActiveEffect == 147 || ledParam.ActiveEffect == 148 ||
                ledParam.ActiveEffect == 149 || ledParam.ActiveEffect == 150)
            {
                effSupportCustomColor =
                    CheckSupportCustomColor(
                        (byte)((ILedTg)_currentLed).AvsEffect[ledParam.AvsMode]);
            }
            else
            {
                effSupportCustomColor = CheckSupportCustomColor(ledParam.ActiveEffect);
            }
            // Level 0 means the effect takes no colours. Swatches are dropped, the combo goes back
            // to its first item and stays usable, the key-paint buttons hide, and mode None raises
            // every mask.
            if (effSupportCustomColor == 0)
            {
                colorMode = ColorSelecteMode.None;
                this.wpColor.Children.Clear();
                this._currenCustomButton = null;
                this.cmbbColorMode.SelectedIndex = 0;
                this.cmbbColorMode.IsEnabled = true;
                this.spSelectedKeyCustom.Visibility = Visibility.Hidden;
            }
            else if (effSupportCustomColor == 2)
            {
                colorMode = ColorSelecteMode.Custom;
                this._currenCustomButton = null;
                this.cmbbColorMode.SelectedIndex = 1;
                this.cmbbColorMode.IsEnabled = false;
                this.spSelectedKeyCustom.Visibility = Visibility.Visible;
                ShowCustomColorParam();
                if (this._currentColorId < this._obscCustomColor.Count)
                {
                    this._customColor = this._obscCustomColor[this._currentColorId];
                    this.SetCustomColorButtonState(this._currentColorId);
                }
                else
                {
                    this._customColor = Color.FromRgb(250, 185, 49);
                }
                _pageColorPicker.SetColorUiOnly(this._customColor);
            }
            else
            {
                this.cmbbColorMode.IsEnabled = true;
                this.spSelectedKeyCustom.Visibility = Visibility.Hidden;
                if (this._currentColorId < this._obscCustomColor.Count)
                {
                    this.SetCustomColorButtonState(this._currentColorId);
                }
            }

            // The masks follow the final mode, which levels 0 and 2 may have overridden above.
            this.SetCustomColorControllerEnableState(colorMode);
        }

        /// <summary>
        /// Only group-type regions carry a swatch list. For them the list is reloaded from the
        /// bytes, the first swatch is selected, one button is built per colour and CurrentColor is
        /// pushed to the picker. Other region types leave everything unchanged.
        /// </summary>
        private void SetCustomColorControllerValue(Byte effectId, List<Byte> colorList)
        {
            if (this._currentLed.RegionList[this._currentRegionId].LedType == (byte)ledType.AVSGroup)
            {
                this._obscCustomColor = this.ColorByteToCollection(colorList);
                this._currentColorId = 0;
                this.GenerateCustomColorButton(effectId, this._obscCustomColor.Count);
                this._pageColorPicker.SetColor(this.CurrentColor);
            }
        }

        /// <summary>
        /// The mask grids cover the panel rows and block input. Random and None show all masks, and
        /// Custom hides them. In Random the combo (z 3) sits above its mask (z 2) so the mode can
        /// still be switched back; in None the mask (z 3) covers the combo.
        /// </summary>
        private void SetCustomColorControllerEnableState(ColorSelecteMode mode)
        {
            if ((int)mode == (int)ColorSelecteMode.Random)
            {
                this.gdMaskLabel.Visibility = Visibility.Visible;
                this.gdMaskWrapPanel.Visibility = Visibility.Visible;
                this.gdMaskMain.Visibility = Visibility.Visible;
                this.gdMaskCombobox.Visibility = Visibility.Visible;
                this.gdMaskBottom.Visibility = Visibility.Visible;
                Panel.SetZIndex(this.gdMaskCombobox, 2);
                Panel.SetZIndex(this.cmbbColorMode, 3);
            }
            else if (ColorSelecteMode.Custom == mode)
            {
                this.gdMaskLabel.Visibility = Visibility.Hidden;
                this.gdMaskWrapPanel.Visibility = Visibility.Hidden;
                this.gdMaskMain.Visibility = Visibility.Hidden;
                this.gdMaskCombobox.Visibility = Visibility.Hidden;
                this.gdMaskBottom.Visibility = Visibility.Hidden;
                Panel.SetZIndex(this.gdMaskCombobox, 3);
                Panel.SetZIndex(this.cmbbColorMode, 2);
            }
            else
            {
                this.gdMaskLabel.Visibility = Visibility.Visible;
                this.gdMaskWrapPanel.Visibility = Visibility.Visible;
                this.gdMaskMain.Visibility = Visibility.Visible;
                this.gdMaskCombobox.Visibility = Visibility.Visible;
                this.gdMaskBottom.Visibility = Visibility.Visible;
                Panel.SetZIndex(this.gdMaskCombobox, 3);
                Panel.SetZIndex(this.cmbbColorMode, 2);
            }
        }

        /// <summary>
        /// Reapplies a newly selected profile. StartLedEffect(null, null) is called first, then
        /// every region page is rebuilt from that profile's LedParams, using each entry's position
        /// as the page index. _obscCustomColor is loaded only for the current region, and for the
        /// current group region ColorSelectedModeChanged runs with those colours.
        /// </summary>
        private void SetLedByProfileId(Int32 selectedId)
        {
            LedController.StartLedEffect(null, null);
            int regionId = 0;
            foreach (ProfileLedParam ledParam in this.fm.ObscProfiles[selectedId].LedParams)
            {
                if (regionId == this._currentRegionId)
                {
                    this._obscCustomColor = this.ColorByteToCollection(ledParam.ColorList);
                }
                this.SetLedRegionPageController(regionId, ledParam);
                if (this._currentLed.RegionList[this._currentRegionId].LedType == (byte)ledType.AVSGroup
                    && regionId == this._currentRegionId)
                {
                    var avsMode = ledParam.IsRandom ? ColorSelecteMode.Random : ColorSelecteMode.Custom;
                    this.cmbbColorMode.SelectedIndex = (int)avsMode;
                    this.ColorSelectedModeChanged(avsMode);
                }
                regionId++;
            }
        }

        /// <summary>
        /// Switches the visible region. Only the clicked button ends up disabled, which marks it as
        /// active. The colour panel is then rebuilt for the new region and the colour column is
        /// resized for its LED type.
        /// </summary>
        private void RegionBtn_Click(Object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn != null)
            {
                this._currentRegionId = (int)btn.Tag;
                this.frameRegion.Navigate(this._pageRegions[this._currentRegionId]);
                foreach (Button button in this.spRegion.Children)
                {
                    if (button != null)
                    {
                        button.IsEnabled = button != btn;
                    }
                }

                this.SetCustomColorController();
                this.HideCustomColorParam();
            }
        }

        #endregion
        #region Callback Function
        /// <summary>
        /// 语言切换
        /// </summary>
        private void LanguageChanged()
        {
            // Speed captions used by the region pages through the base class.
            this.Slow = LangLibrary.Language.GetText(LangKey.Slow);
            this.Normal = LangLibrary.Language.GetText(LangKey.Normal);
            this.Fast = LangLibrary.Language.GetText(LangKey.Fast);


            // Replacing ItemsSource clears the selection, so the old index is saved and restored
            // and the chosen mode survives a language switch. The restore raises SelectionChanged,
            // but the handler ignores it because the dropdown is closed.
            int index = -1;
            if (this.cmbbColorMode.SelectedIndex != -1) {
                index = this.cmbbColorMode.SelectedIndex;
            }
            this.cmbbColorMode.ItemsSource = new List<String>()
            {
                LangLibrary.Language.GetText(LangKey.Random), 
                LangLibrary.Language.GetText(LangKey.Custom), 
            };
            if (index != -1) {
                cmbbColorMode.SelectedIndex = (int)index;
            }

            // Entries that are still null are skipped.
            foreach (PageTgLedRegion child in this._pageRegions)
            {
                if (child != null)
                {
                    child.LanguageChanged();
                }
            }
        }

        /// <summary>
        /// 更换皮肤
        /// </summary>
        private void ThemeChanged()
        {
            // Gives the masks an opaque grey that matches the theme: (49,49,49) for dark and
            // (224,224,224) for light.
            if (Global.theme.Mode == ThemeColorIndex.Dark)
            {
                Brush bg = this.gdMaskLabel.Background = this.gdMaskWrapPanel.Background = this.gdMaskMain.Background =
                    this.gdMaskCombobox.Background = this.gdMaskBottom.Background = new SolidColorBrush(Color.FromRgb(49, 49, 49));
            }
            else
            {
                Brush bg = this.gdMaskLabel.Background = this.gdMaskWrapPanel.Background = this.gdMaskMain.Background =
                   this.gdMaskCombobox.Background = this.gdMaskBottom.Background = new SolidColorBrush(Color.FromRgb(224, 224, 224));
            }
        }

        /// <summary>
        /// 性能模式变化
        /// </summary>
        public void PerformanceChanged(bool isAnimation = true)
        {
            // A PerformaceStatus of 1 shows the gdDisable overlay and opens row 1, which holds
            // frameRegion, to 45. Any other value hides the overlay and collapses the row to 0.
            // When fm doesn't implement the interface, only the overlay is hidden and the row is
            // left as it is.
            IPerformaceInterface pi = this.fm as IPerformaceInterface;
            if (pi != null)
            {
                this.gdDisable.Visibility = pi.PerformaceStatus == 1 ? Visibility.Visible : Visibility.Hidden;
                if (isAnimation)
                {
                    // Animates over 100 to the target height. The completion handler then writes
                    // the final height onto the row.
                    AnimationEffect.GridColumnHeightScale(this.gdMain.RowDefinitions[1], pi.PerformaceStatus == 1 ? 45 : 0, 100, GridColumnHeightScale_Completed);
                }
                else
                {
                    this.gdMain.RowDefinitions[1].Height = pi.PerformaceStatus == 1 ? new GridLength(45) : new GridLength(0);
                }
            }
            else
            {
                this.gdDisable.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// 动画结束
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void GridColumnHeightScale_Completed(Object sender, EventArgs e)
        {
            // Detaches itself from the finished clock and writes the animation's To value onto the
            // target row, so the row keeps the target height after the animation.
            ClockGroup clockGroup = sender as ClockGroup;
            if (clockGroup != null)
            {
                clockGroup.Completed -= this.GridColumnHeightScale_Completed;
                GridLengthAnimation timeLine = clockGroup.Children[0].Timeline as GridLengthAnimation;
                (Storyboard.GetTarget(timeLine) as RowDefinition).Height = timeLine.To;
            }
        }
        #endregion
        #region Event Function
        /// <summary>
        /// 鼠标滚轮
        /// </summary>
        private void ScvLedEffect_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Turns the vertical wheel into horizontal scrolling of the preview, two line steps
            // per notch. A positive delta (wheel pushed away) scrolls left. Marking the event
            // handled stops the ScrollViewer's own wheel handling.
            var scrollViewer = sender as ScrollViewer;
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
            e.Handled = true;
        }


        /// <summary>
        /// 切换灯效
        /// </summary>
        /// <returns></returns>
        private bool LedEffectChaged(byte regionId, byte effect)
        {
            // Handles an effect change for the device region regionId, which is converted to a
            // list position. ActiveEffect is written into the current profile and the region page
            // is refreshed. The shown group region reloads its colours, resets the selection to 0
            // and re-runs the colour mode with device writes. Single regions and other group
            // regions reapply the whole profile and report the device result. Any other type
            // returns false. Note that ColorSelectedModeChanged works on _currentRegionId, not on
            // selectedId.
            bool result = false;
            int selectedId = this._currentLed.RegionIdToSelectedId(regionId);
            ProfileLedParam ledParam = this._currentProfile.LedParams[selectedId];
            ledParam.ActiveEffect = effect;
            this.SetLedRegionPageController(selectedId, ledParam);
            
            if (this._currentLed.RegionList[selectedId].LedType == (byte)ledType.AVSGroup
                && selectedId == this._currentRegionId)
            {
                this._obscCustomColor = this.ColorByteToCollection(ledParam.ColorList);
                this._currentColorId = 0;
                var avsMode = ledParam.IsRandom ? ColorSelecteMode.Random : ColorSelecteMode.Custom;
                this.cmbbColorMode.SelectedIndex = (int)avsMode;
                this.ColorSelectedModeChanged(avsMode);
                result = true;
            }
            else if (this._currentLed.RegionList[selectedId].LedType == (byte)ledType.AVSSingle
                || this._currentLed.RegionList[selectedId].LedType == (byte)ledType.AVSGroup)
            {
                result = this._currentLed.SetLedEffectByProfile(this.fm.sel_profile_id);
            }

            if (result)
            {
                this._pageRegions[selectedId].SetSyncedButton();
            }
            this.frameLedEffect.Focus();
            return result;
        }

        /// <summary>
        /// 切换灯效
        /// </summary>
        /// <returns></returns>
        private bool LedEffectChagedNotification(byte regionId, byte effect)
        {
            // Like LedEffectChaged, but it passes setCmd false to ColorSelectedModeChanged and
            // makes no device call for single regions or other group regions. Because result starts
            // true, the region is always marked as synced.
            bool result = true;
            int selectedId = this._currentLed.RegionIdToSelectedId(regionId);
            ProfileLedParam ledParam = this._currentProfile.LedParams[selectedId];
            ledParam.ActiveEffect = effect;
            this.SetLedRegionPageController(selectedId, ledParam);

            if (this._currentLed.RegionList[selectedId].LedType == (byte)ledType.AVSGroup
                && selectedId == this._currentRegionId)
            {
                this._obscCustomColor = this.ColorByteToCollection(ledParam.ColorList);
                this._currentColorId = 0;
                var avsMode = ledParam.IsRandom ? ColorSelecteMode.Random : ColorSelecteMode.Custom;
                this.cmbbColorMode.SelectedIndex = (int)avsMode;
                this.ColorSelectedModeChanged(avsMode, false);
                result = true;
            }

            if (result)
            {
                this._pageRegions[selectedId].SetSyncedButton();
            }

            this.frameLedEffect.Focus();

            return result;
        }

        /// <summary>
        /// 亮度变化
        /// </summary>
        /// <returns></returns>
        private bool LedBrightnessChanged(byte regionId, byte level)
        {
            // Only moves the region page's brightness slider. The profile and the device are not
            // touched here.
            int selectedId = this._currentLed.RegionIdToSelectedId(regionId);
            this._pageRegions[selectedId].SetBrightnessSliderValue(level);
            return true;
        }

        /// <summary>
        /// 速度变化
        /// </summary>
        /// <returns></returns>
        private bool LedSpeedChanged(byte regionId, byte speed)
        {
            int selectedId = this._currentLed.RegionIdToSelectedId(regionId);
            // A speed of 0 is shown on the slider as 2; other values pass through unchanged.
            if (speed == 0)
            {
                this._pageRegions[selectedId].SetSpeedSliderValue(2);
            }
            else
            {
                this._pageRegions[selectedId].SetSpeedSliderValue(speed);
            }
            return true;
        }

        /// <summary>
        /// 自定义颜色主区隐藏
        /// </summary>
        public void HideCustomColorParam()
        {
            // Sets the width of the colour column, animated over 200. On mice the reopen strip and
            // expand button always hide, single regions collapse to 0 and group regions stay open
            // at 250. On keyboards both types collapse to 0, but group regions show the strip and
            // button so the column can be reopened.
            if (this.fm.DevType == BelteTor.DeviceType.Mouse)
            {
                this.btnShowColorParam.Visibility = this.btnExtand.Visibility = Visibility.Hidden;
                if (this._currentLed.RegionList[this._currentRegionId].LedType == (byte)ledType.AVSSingle)
                {
                    AnimationEffect.GridColumnWidthScale(this.gdMain.ColumnDefinitions[2], 0, 200, this.GridColumnWidthScale_Completed);
                }
                else if (this._currentLed.RegionList[this._currentRegionId].LedType == (byte)ledType.AVSGroup)
                {
                    AnimationEffect.GridColumnWidthScale(this.gdMain.ColumnDefinitions[2], 250, 200, this.GridColumnWidthScale_Completed);
                }
            }
            else if (this.fm.DevType == BelteTor.DeviceType.Keyboard)
            {
                if (this._currentLed.RegionList[this._currentRegionId].LedType == (byte)ledType.AVSSingle)
                {
                    this.btnShowColorParam.Visibility = this.btnExtand.Visibility = Visibility.Hidden;
                    AnimationEffect.GridColumnWidthScale(this.gdMain.ColumnDefinitions[2], 0, 200, this.GridColumnWidthScale_Completed);
                }
                else if (this._currentLed.RegionList[this._currentRegionId].LedType == (byte)ledType.AVSGroup)
                {
                    this.btnShowColorParam.Visibility = this.btnExtand.Visibility = Visibility.Visible;
                    AnimationEffect.GridColumnWidthScale(this.gdMain.ColumnDefinitions[2], 0, 200, this.GridColumnWidthScale_Completed);
                }
            }
        }

        /// <summary>
        /// 自定义颜色主区显示
        /// </summary>
        public void ShowCustomColorParam()
        {
            // Only group regions have a colour column. It opens to 250 and the reopen controls
            // hide while it is open. btnExtand_Click, Grid_MouseEnter and per-key mode all call
            // this.
            if (this._currentLed.RegionList[this._currentRegionId].LedType == (byte)ledType.AVSGroup)
            {
                this.btnShowColorParam.Visibility = this.btnExtand.Visibility = Visibility.Hidden;
                AnimationEffect.GridColumnWidthScale(this.gdMain.ColumnDefinitions[2], 250, 200, this.GridColumnWidthScale_Completed);
            }
        }

        /// <summary>
        /// 动画结束
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void GridColumnWidthScale_Completed(Object sender, EventArgs e)
        {
            // The column version of GridColumnHeightScale_Completed: it detaches itself and writes
            // To as the final width of the target column.
            ClockGroup clockGroup = sender as ClockGroup;
            if (clockGroup != null)
            {
                clockGroup.Completed -= this.GridColumnWidthScale_Completed;
                GridLengthAnimation timeLine = clockGroup.Children[0].Timeline as GridLengthAnimation;
                (Storyboard.GetTarget(timeLine) as ColumnDefinition).Width = timeLine.To;
            }
        }

        /// <summary>
        /// 选择颜色
        /// </summary>
        /// <param name="color"></param>
        private void PickColorChanged(Color color)
        {
            // Live preview only. It repaints the selected swatch, but the stored list and the
            // device stay unchanged until the confirm callback.
            if (this._currenCustomButton != null)
            {
                this._currenCustomButton.Background = new SolidColorBrush(color);
            }
        }

        /// <summary>
        /// 点击确认
        /// </summary>
        /// <param name="color"></param>
        private void PickColorComfirm(Color color)
        {
            // In CUSTOM_SELECT the confirmed colour acts only when the keyboard preview is shown.
            // It becomes _customColor, the colour painted onto keys, and is also written into the
            // selected swatch. With a mouse preview in that effect nothing happens. For other
            // effects it becomes CurrentColor and replaces the selected swatch.
            if (_currentProfile.LedParams[_currentRegionId].ActiveEffect == (byte)LEDEffectType.CUSTOM_SELECT)
            {
                if (this.frameLedEffect.Content is PageKeyboardLedEffect)
                {
                    this._customColor = color;
                    this.ColorChanged(color, ColorChangeCause.PickColor);
                }
            }
            else
            {
                this.CurrentColor = color;
                this.ColorChanged(color, ColorChangeCause.PickColor);
            }
        }

        /// <summary>
        /// Profile变化
        /// </summary>
        /// <param name="profileID"></param>
        /// <param name="selectedId"></param>
        /// <param name="oldId"></param>
        private void ProfileSelectedChanged(Byte profileID, Int32 selectedId, Int32 oldId)
        {
            // The event can arrive off the UI thread. It is marshalled synchronously, so the
            // caller waits until the controls are rebuilt.
            if (Application.Current.Dispatcher.CheckAccess() == true)
            {
                this.SetLedByProfileId(selectedId);
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    this.SetLedByProfileId(selectedId);
                }));
            }
        }

        /// <summary>
        /// 选择模式
        /// </summary>
        /// <param name="mode"></param>
        private void ColorSelectedModeChanged(ColorSelecteMode mode, bool setCmd = true)
        {
            // Applies a Random/Custom choice for the current region, driven by the effect's
            // support level. Unlike SetCustomColorController, it checks ActiveEffect directly
            // without mapping it through AvsEffect. setCmd is passed through to SaveColorToDevice.
            ProfileLedParam ledParam = this._currentProfile.LedParams[this._currentRegionId];
            int effSupportCustomColor = CheckSupportCustomColor(ledParam.ActiveEffect);
            if (effSupportCustomColor == 0)
            {
                this.wpColor.Children.Clear();
                this._currenCustomButton = null;
                this.SetCustomColorControllerEnableState(ColorSelecteMode.None);
                this.cmbbColorMode.SelectedIndex = 0;
                this.cmbbColorMode.IsEnabled = true;
                this.spSelectedKeyCustom.Visibility = Visibility.Hidden;
                // The unchanged list is still written. When this region is synced, every other
                // ILed device then reapplies its own current profile so it mirrors the change.
                this.SaveColorToDevice(this._obscCustomColor, setCmd);
                if (LedController.IsLedSynced[ledParam.ID])
                {
                    foreach (DeviceBase device in Global.AllDevices)
                    {
                        if (device != this.fm && device is ILed)
                        {
                            ((ILed)device).SetLedEffectByProfile(device.sel_profile_id);
                        }
                    }
                }
            }
            else if (effSupportCustomColor == 2)
            {
                // Per-key effects force Custom whatever mode was passed. SetCustomColorSelectMode
                // runs first; it refills an empty list with the theme colour and clamps
                // _currentColorId, so the index read after it is in range.
                mode = ColorSelecteMode.Custom;
                this.cmbbColorMode.SelectedIndex = 1;
                this.cmbbColorMode.IsEnabled = false;
                this.spSelectedKeyCustom.Visibility = Visibility.Visible;
                this.SetCustomColorControllerEnableState(mode);
                this.SetCustomColorSelectMode();
                ShowCustomColorParam();
                this._pageColorPicker.SetColorUiOnly(this._obscCustomColor[this._currentColorId]);
                this._customColor = this._obscCustomColor[this._currentColorId];
            }
            else
            {
                this.cmbbColorMode.IsEnabled = true;
                this.spSelectedKeyCustom.Visibility = Visibility.Hidden;
                this.SetCustomColorControllerEnableState(mode);
                // Random is stored as an empty byte list, so the device gets no colours and the
                // swatches disappear. _obscCustomColor itself is kept, which lets a later switch
                // back to Custom restore the colours.
                if ((int)mode == (int)ColorSelecteMode.Random)
                {
                    this.GenerateCustomColorButton(ledParam.ActiveEffect, 0);
                    this.SaveColorToDevice(new ObservableCollection<Color>(), setCmd);
                }
                else if (ColorSelecteMode.Custom == mode)
                {
                    // Custom rebuilds the swatches, writes the whole list and shows the selected
                    // colour in the picker.
                    this.SetCustomColorSelectMode();
                    this.SaveColorToDevice(this._obscCustomColor, setCmd);
                    this._pageColorPicker.SetColorUiOnly(this._obscCustomColor[this._currentColorId]);
                }
            }
        }

        /// <summary>
        /// 设置自定义模式
        /// </summary>
        private void SetCustomColorSelectMode()
        {
            // Makes sure the current region has at least one colour and rebuilds its swatches. For
            // example, if the in-memory list is empty but ColorList holds 6 bytes, two colours are
            // reloaded from it.
            ProfileLedParam ledParam = this._currentProfile.LedParams[this._currentRegionId];
            int count = this._obscCustomColor.Count;

            // 用户选随机->关灯/关机->开启自定义后回填数据为空 获取数据确保数据不为空
            if (count == 0)
            {
                this._obscCustomColor = this.ColorByteToCollection(ledParam.ColorList);
                count = this._obscCustomColor.Count;
            }

            // Still empty: the theme colour is written as three bytes and the profile is
            // reapplied. count becomes 1 only if that device call succeeds. Synced devices then
            // reapply their own profiles.
            if (count == 0)
            {
                ledParam.ColorList.Clear();
                ledParam.ColorList.Add(Global.COLOR_THEME.R);
                ledParam.ColorList.Add(Global.COLOR_THEME.G);
                ledParam.ColorList.Add(Global.COLOR_THEME.B);

                this._obscCustomColor = this.ColorByteToCollection(ledParam.ColorList);
                this._currentColorId = 0;
                if (this._currentLed.SetLedEffectByProfile(this.fm.sel_profile_id))
                {
                    count = 1;
                }

                if (LedController.IsLedSynced[ledParam.ID])
                {
                    foreach (DeviceBase device in Global.AllDevices)
                    {
                        if (device != this.fm && device is ILed)
                        {
                            ((ILed)device).SetLedEffectByProfile(device.sel_profile_id);
                        }
                    }
                }
            }
            else
            {
                // Caps the number of visible swatches by effect. For example, CUSTOM_FADE with 3
                // stored colours shows 2. The list itself is not shortened.
                count = this.CheckCustomColorCount(ledParam.ActiveEffect, count);
            }

            this.GenerateCustomColorButton(ledParam.ActiveEffect, count);
            // Clamps the selection into the visible range. An index of 2 with count 1 becomes 0,
            // and count 0 gives -1, which the next check lifts to 0.
            if (this._currentColorId >= count)
            {
                this._currentColorId = count - 1;
            }
            if (this._currentColorId < 0)
            {
                this._currentColorId = 0;
            }
            this.SetCustomColorButtonState(this._currentColorId);
        }

        /// <summary>
        /// 选择模式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CmbbColorMode_SelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            // Only selections made from the open dropdown pass. Changes made from code, while the
            // dropdown is closed, are ignored. The index is cast straight to the enum.
            var cmbb = sender as ComboBox;
            if (!cmbb.IsDropDownOpen)
            {
                return;
            }
            var colorSelectedMode = cmbb.SelectedIndex;
            if (colorSelectedMode >= 0)
            {
                this.ColorSelectedModeChanged((ColorSelecteMode)colorSelectedMode);
            }
        }

        /// <summary>
        /// 单击选中 左键单击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCustomColor_Click(Object sender, RoutedEventArgs e)
        {
            // Tag -1 marks the add button, which appends CurrentColor. Any other tag selects that
            // swatch and loads its colour into the picker without writing to the device.
            int btnId = System.Convert.ToInt32((sender as Button).Tag);
            if (-1 == btnId)
            {
                this.ColorChanged(this.CurrentColor, ColorChangeCause.AddCustomColor);
            }
            else
            {
                this._currentColorId = btnId;
                this.ColorChanged(this._obscCustomColor[this._currentColorId], ColorChangeCause.SelectCustomColor);
            }
        }

        /// <summary>
        /// 多选颜色块 右键按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_MouseRightButtonDown(Object sender, MouseButtonEventArgs e)
        {
            // The right-clicked swatch becomes the current index even when it is swatch 0, but
            // swatch 0 gets no menu.
            int btnId = System.Convert.ToInt32((sender as Button).Tag);
            this._currentColorId = btnId;

            // 默认颜色不让删除
            if (0 == btnId)
            {
                return;
            }

            this.SetCustomColorButtonState(btnId);
            var wndUIGrand = Window.GetWindow(this);
            Win32.POINT p = new Win32.POINT();
            // The cursor position comes in physical pixels and is scaled to WPF units by 96 / DpiX
            // on both axes. For example, at 144 DPI a cursor at x 1500 gives (1500 + 1) * 96 / 144
            // ≈ 1000.7.
            Win32.GetCursorPos(out p);
            Point point = new Point();
            point.X = p.X + 1;
            point.Y = p.Y;

            var g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
            var dpiX = g.DpiX;
            g.Dispose();
            point.X = point.X * 96 / dpiX;
            point.Y = point.Y * 96 / dpiX;

            Dictionary<int, string> names = new Dictionary<int, string>();
            names.Add(btnId, LangLibrary.Language.GetText(LangKey.Delete));
            // The menu has one Delete entry keyed by the swatch index. btnDeleteCustomColor_Click
            // reads the index back from the sender's Tag.
            ContextMenuDlg dlg = new ContextMenuDlg(point, names, 130);
            dlg.ShowInTaskbar = false;
            dlg.Show();
            dlg.ButtonClick = btnDeleteCustomColor_Click;
        }

        /// <summary>
        /// 右键列表删除颜色响应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void btnDeleteCustomColor_Click(Object sender, RoutedEventArgs e)
        {
            // Removes the chosen colour and keeps the same index selected, so the next colour
            // moves into it. If the last colour was removed, the selection steps back one: with 3
            // colours, deleting index 2 leaves 2 and selects index 1. ColorChanged then rebuilds
            // the swatches and writes to the device.
            int btnId = System.Convert.ToInt32((sender as Button).Tag);
            if (0 <= btnId)
            {
                this._obscCustomColor.RemoveAt(btnId);
                this._currentColorId = btnId;

                // 删除最后一种颜色状态修改
                if (this._currentColorId == this._obscCustomColor.Count)
                {
                    this._currentColorId--;
                }
                this.ColorChanged(this._obscCustomColor[this._currentColorId], ColorChangeCause.DeleteCustomColor);
            }
        }

        /// <summary>
        /// Groups the flat byte list into colours, starting a new RGB triple at every third byte.
        /// For example, [255,0,0, 0,128,255] gives red and (0,128,255). An empty list gives an
        /// empty collection. The byte count is expected to be a multiple of three.
        /// </summary>
        private ObservableCollection<Color> ColorByteToCollection(List<Byte> _colorList)
        {
            ObservableCollection<Color> shCustomColor = new ObservableCollection<Color>();

            int index = 0;
            foreach (Byte b in _colorList)
            {
                if (index % 3 == 0)
                {
                    Color color = Color.FromRgb(_colorList[index], _colorList[index + 1], _colorList[index + 2]);
                    shCustomColor.Add(color);
                }
                index++;
            }
            return shCustomColor;
        }
        /// <summary>
        /// 返回值为true ,不用再发自定义参数
        /// </summary>
        /// <param name="listColor"></param>
        /// <returns></returns>
        private bool SaveColorToDevice(ObservableCollection<Color> listColor, bool setCmd = true)
        {
            // Flattens the colours into RGB bytes inside a 256-byte buffer, which holds up to 85
            // colours. For example, red and blue give i = 6 and [255,0,0,0,0,255].
            var result = false;
            ProfileLedParam ledParam = this._currentProfile.LedParams[this._currentRegionId];
            if (this._currentLed != null && ledParam != null)
            {
                byte[] tempArray = new byte[256];
                int i = 0;
                foreach (Color c in listColor)
                {
                    tempArray[i] = c.R;
                    tempArray[i + 1] = c.G;
                    tempArray[i + 2] = c.B;
                    i += 3;
                }

                byte[] colorArray = new byte[i];
                Buffer.BlockCopy(tempArray, 0, colorArray, 0, i);

                // ColorList is rewritten only when its length or content differs. SetLedEffect is
                // called either way with the region's current parameters and setCmd, and its
                // result is returned.
                if (ledParam.ColorList.Count != i || !ledParam.ColorList.SequenceEqual(colorArray))
                {
                    ledParam.ColorList.Clear();
                    foreach (Color color in listColor)
                    {
                        ledParam.ColorList.Add(color.R);
                        ledParam.ColorList.Add(color.G);
                        ledParam.ColorList.Add(color.B);
                    }
                }
                
                result = this._currentLed.SetLedEffect(ledParam.RegionId, ledParam.ActiveEffect, ledParam.Flag, ledParam.Speed, ledParam.ColorList, setCmd);
            }
            return result;
        }

        /// <summary>
        /// 添加自定义颜色列表
        /// </summary>
        /// <param name="effect"></param>
        /// <param name="count"></param>
        private void GenerateCustomColorButton(Byte effect, Int32 count)
        {
            // Rebuilds the swatches for the first count colours, so count must not exceed
            // _obscCustomColor.Count. A count of 0 leaves the panel empty with nothing selected.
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
                // 左键类似 看自定义颜色响应左键
                btn.Click += this.btnCustomColor_Click;

                btn.MouseRightButtonDown += btn_MouseRightButtonDown;
                btn.Background = new SolidColorBrush(this._obscCustomColor[i]);
                this.wpColor.Children.Add(btn);
            }

            // CUSTOM_TOGETHER and CUSTOM_FADE with fewer than 2 colours get a trailing add button
            // tagged -1. Once a second colour exists, the button no longer appears.
            if ((effect == (Byte)LEDEffectType.CUSTOM_TOGETHER && count < 2) || (effect == (Byte)LEDEffectType.CUSTOM_FADE && count < 2))
            {
                Button btn = new Button();
                btn.Style = (Style)this.FindResource("LedCustomColorAddButtonStyle");
                btn.Tag = -1;
                btn.Click += this.btnCustomColor_Click;
                btn.Background = new SolidColorBrush(Global.COLOR_THEME);
                this.wpColor.Children.Add(btn);
            }
        }

        /// <summary>
        /// 设置颜色选中状态函数
        /// </summary>
        /// <param name="selectedId"></param>
        private void SetCustomColorButtonState(int selectedId)
        {
            // Highlights the swatch whose Tag equals selectedId and resets the others. The loop
            // stops at the add button (Tag -1), which is always last.
            this._currenCustomButton = null;
            foreach (Button btn in this.wpColor.Children)
            {
                int btnId = System.Convert.ToInt32(btn.Tag);
                if (-1 == btnId)
                {
                    return;
                }
                if (btnId == selectedId)
                {

                    this._currenCustomButton = btn;
                    btn.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                    btn.Foreground = new SolidColorBrush(Global.COLOR_THEME);
                }
                else
                {
                    btn.BorderBrush = new SolidColorBrush(Global.COLOR_WHITE);
                    btn.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                }
            }
        }

        /// <summary>
        /// 颜色改变
        /// </summary>
        /// <param name="color"></param>
        /// <param name="cause"></param>
        private void ColorChanged(Color color, ColorChangeCause cause)
        {
            // Every colour edit lands here. A palette block replaces the selected swatch, saves
            // and syncs the picker. A picker confirm replaces and saves only, because the picker
            // already shows the colour. Selecting a swatch just highlights it and sets the picker,
            // with no device write. Adding appends the colour, selects it, rebuilds and saves.
            // Deleting rebuilds and saves, and shows the newly selected colour.
            if (ColorChangeCause.ClickColorBlock == cause)
            {
                this.SetSelectedCustomColor(color, this._currentColorId);
                this.SaveColorToDevice(this._obscCustomColor, true);
                this._pageColorPicker.SetColor(color);
            }
            else if (ColorChangeCause.PickColor == cause)
            {
                this.SetSelectedCustomColor(color, this._currentColorId);
                this.SaveColorToDevice(this._obscCustomColor, true);
            }
            else if (ColorChangeCause.SelectCustomColor == cause)
            {
                this.SetCustomColorButtonState(this._currentColorId);
                this._pageColorPicker.SetColor(color);
            }
            else if (ColorChangeCause.AddCustomColor == cause)
            {
                this._obscCustomColor.Add(color);

                // 选中添加颜色。
                this._currentColorId = this._obscCustomColor.Count - 1;

                this.SetCustomColorSelectMode();
                this.SaveColorToDevice(this._obscCustomColor, true);
            }
            else if (ColorChangeCause.DeleteCustomColor == cause)
            {
                this.SetCustomColorSelectMode();
                this.SaveColorToDevice(this._obscCustomColor, true);
                this._pageColorPicker.SetColor(color);
            }
        }

        /// <summary>
        /// Replaces the colour at colorId while keeping its position. For example, [A,B,C] with
        /// index 1 and X becomes [A,C,X], then X is moved back to index 1, giving [A,X,C]. When
        /// colorId is the last index the Move is skipped. An empty list or an index past the end
        /// changes nothing and highlights nothing.
        /// </summary>
        private void SetSelectedCustomColor(Color color, int colorId)
        {
            int tmpCnt = this._obscCustomColor.Count;
            if (tmpCnt > 0 && colorId < tmpCnt)
            {
                if (this._obscCustomColor[colorId] != color)
                {
                    this._obscCustomColor.RemoveAt(colorId);
                    this._obscCustomColor.Add(color);

                    if (this._obscCustomColor.Count - 1 != colorId)
                    {
                        this._obscCustomColor.Move(this._obscCustomColor.Count - 1, colorId);
                    }
                }

                this.SetCustomColorButtonState(colorId);
            }
        }

        /// <summary>
        /// 颜色块点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnColorBlock_Click(Object sender, RoutedEventArgs e)
        {
            // The preset's colour is read back from the block's own brush.
            var color = ((SolidColorBrush)(sender as Button).Background).Color;
            this.ColorChanged(color, ColorChangeCause.ClickColorBlock);
        }
        #endregion
        #region 前后灯

        /// <summary>
        /// 切换前后灯
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFrontSide_Click(Object sender, RoutedEventArgs e)
        {
            // The XAML Tags "True" and "False" are parsed into the front/side flag.
            var btn = sender as Button;
            this.SetFrontSideButtonState(Convert.ToBoolean(btn.Tag));
        }

        /// <summary>
        /// 初始化前后灯按钮状态
        /// </summary>
        private void InitFrontSideButtonState(bool isSelectAble)
        {
            // When the side lighting can't be selected, the button pair is hidden and the preview
            // is not switched.
            if (isSelectAble)
            {
                this.SetFrontSideButtonState(true);
            }
            else
            {
                this.gdFrontSide.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 设置前后灯按钮状态
        /// </summary>
        /// <param name="bFront"></param>
        private void SetFrontSideButtonState(bool bFront)
        {
            // The chosen side is shown in the theme colour and disabled; the other side is dark,
            // white-texted and clickable. The preview page is then told which side to draw.
            if (bFront)
            {
                this.btnFront.Background = new SolidColorBrush(Global.COLOR_THEME);
                this.btnFront.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                btnSide.Background = new SolidColorBrush(Color.FromRgb(33, 33, 33));
                btnSide.Foreground = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                this.btnFront.IsEnabled = false;
                this.btnSide.IsEnabled = true;
            }
            else
            {
                btnFront.Background = new SolidColorBrush(Color.FromRgb(33, 33, 33));
                btnFront.Foreground = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                this.btnSide.Background = new SolidColorBrush(Global.COLOR_THEME);
                this.btnSide.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnFront.IsEnabled = true;
                this.btnSide.IsEnabled = false;
            }
            if (this._pageLedEffect != null)
            {
                this._pageLedEffect.SetFrontSide(bFront);
            }
        }
        #endregion

        #region
        /// <summary>
        /// 确认灯效是否支持自定义颜色
        /// </summary>
        /// <param name="effect"></param>
        private int CheckSupportCustomColor(Byte effect)
        {
            // Returns the colour support level: 0 means no colours, 1 means Random or Custom
            // colours, and 2 means per-key colours with Custom forced. The listed IDs give 0, the
            // range from CUSTOM_UNIFY_COLOR to CUSTOM_BREATH_TWO_COMBINATION gives 2, and every
            // other ID gives 1.
            int res = 0;
            switch (effect)
            {
                case 0:
                case 3:
                case 5:
                case 6:
                case 10:
                case 28:
                case 29:
                case 129:
                case 130:
                case 133:
                case 134:
                case 135:
                case 145:
                case 146:

                    res = 0;
                    break;
                default:
                    if ((effect >= (Byte)LEDEffectType.CUSTOM_UNIFY_COLOR) && (effect <= (Byte)LEDEffectType.CUSTOM_BREATH_TWO_COMBINATION))
                    {//13--17
                        res = 2;
                    }
                    else
                    {
                        res = 1;
                    }
                    break;
            }
            return res;
        }

        /// <summary>
        /// Caps how many swatches an effect shows. The listed effects always show 1. CUSTOM_FADE
        /// and CUSTOM_TOGETHER show 2 once at least 2 colours exist, so 3 becomes 2 while 1 stays
        /// 1. Every other effect shows 1.
        /// </summary>
        private int CheckCustomColorCount(Byte effect, int count)
        {
            switch (effect)
            {
                case (Byte)LEDEffectType.CUSTOM_DOUDE:
                case (Byte)LEDEffectType.CUSTOM_WATER_TWO:
                case (Byte)LEDEffectType.CUSTOM_DRIVING:
                case (Byte)LEDEffectType.CUSTOM_LIMPIED_BLINK:
                case (Byte)LEDEffectType.CUSTOM_SNOW:
                case (Byte)LEDEffectType.CUSTOM_BREATH_PILE:
                case (Byte)LEDEffectType.CUSTOM_BREATH_ONE_COMBINATION:
                    {
                        count = 1;
                    }
                    break;

                default:
                    if (effect == (Byte)LEDEffectType.CUSTOM_FADE && count >= 2)
                    {
                        count = 2;
                    }
                    else if (effect == (Byte)LEDEffectType.CUSTOM_TOGETHER && count >= 2)
                    {
                        count = 2;
                    }
                    else
                    {
                        count = 1;
                    }
                    break;
            }
            return count;
        }
        #endregion

        #region Unused
        #region Mouse Move Event
        /// <summary>
        /// While the left button is held, reads the pointer position relative to the frame
        /// alongside the press position stored in _clickPoint.
        /// </summary>
        private void UIElement_OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Frame frame = (Frame)sender;
                Point currentPoint = e.MouseDevice.GetPosition(frame);

                double x = _clickPoint.X;
                double currentX = currentPoint.X;
            }
        }


        /// <summary>
        /// Stores where the left button went down, relative to the frame, for the move handler.
        /// </summary>
        private void Content_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Frame frame = (Frame)sender;
            _clickPoint = e.GetPosition(frame);
        }


        private void Content_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }
        #endregion

        /// <summary>
        /// Reopens the colour column. Only group regions react.
        /// </summary>
        private void btnExtand_Click(object sender, RoutedEventArgs e)
        {
            this.ShowCustomColorParam();
        }

        /// <summary>
        /// Hovering over the thin strip in column 1 reopens the colour column, just like the expand
        /// button.
        /// </summary>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            this.ShowCustomColorParam();
        }


        /// <summary>
        /// Turns the selected keys off. It acts only for ICustomLed devices in the per-key effect
        /// range with a keyboard preview that has a selection. Each selected key's RGB triple is
        /// zeroed, so key 5 clears bytes 15 to 17. Keys past the end of CustomColorList are
        /// skipped. The preview then redraws and the list is saved through TgDevice.
        /// </summary>
        private void btnSetSelectedLedOff_Click(object sender, RoutedEventArgs e)
        {
            ProfileLedParam ledParam = this._currentProfile.LedParams[this._currentRegionId];
            if(this.CurrentDevice is ICustomLed && ledParam != null && ledParam.ActiveEffect >= (byte)LEDEffectType.CUSTOM_UNIFY_COLOR && ledParam.ActiveEffect <= (byte)LEDEffectType.CUSTOM_BREATH_TWO_COMBINATION)
            {
                var page = this.frameLedEffect.Content as PageKeyboardLedEffect;
                if (page != null && page.SelectKeys.Count > 0)
                {
                    lock(this._lockLedColor)
                    {
                        foreach (int key in page.SelectKeys)
                        {
                            if (key < ledParam.CustomColorList.Count / 3)
                            {
                                ledParam.CustomColorList[key * 3] = 0;
                                ledParam.CustomColorList[key * 3 + 1] = 0;
                                ledParam.CustomColorList[key * 3 + 2] = 0;
                            }
                        }
                    }
                    

                    page.ShowCustomKeyColor(ledParam.CustomColorList);

                    ((TgDevice)this.fm).SaveCustomLed(ledParam);
                }
            }
        }

        /// <summary>
        /// Paints the selected keys with _customColor under the same conditions and lock as turning
        /// them off. _customColor comes from a picker confirm in CUSTOM_SELECT or from the selected
        /// swatch in per-key mode.
        /// </summary>
        private void btnSaveCustomColor_Click(object sender, RoutedEventArgs e)
        {
            ProfileLedParam ledParam = this._currentProfile.LedParams[this._currentRegionId];
            if (this.CurrentDevice is ICustomLed && ledParam != null && ledParam.ActiveEffect >= (byte)LEDEffectType.CUSTOM_UNIFY_COLOR && ledParam.ActiveEffect <= (byte)LEDEffectType.CUSTOM_BREATH_TWO_COMBINATION)
            {
                var page = this.frameLedEffect.Content as PageKeyboardLedEffect;
                if (page != null && page.SelectKeys.Count > 0)
                {
                    lock(this._lockLedColor)
                    {
                        foreach (int key in page.SelectKeys)
                        {
                            if (key < ledParam.CustomColorList.Count / 3)
                            {
                                ledParam.CustomColorList[key * 3] = this._customColor.R;
                                ledParam.CustomColorList[key * 3 + 1] = this._customColor.G;
                                ledParam.CustomColorList[key * 3 + 2] = this._customColor.B;
                            }
                        }
                    }

                    page.ShowCustomKeyColor(ledParam.CustomColorList);

                    ((TgDevice)this.fm).SaveCustomLed(ledParam);
                }
            }
        }
        #endregion

        #region Callback Function
        /// <summary>
        /// Shows a modal wait dialog while the device switches profiles. A background thread polls
        /// fm.IsSwitchProfileFinished and closes the dialog through its Dispatcher, because the
        /// dialog belongs to the UI thread. The thread is started before ShowDialog, which blocks
        /// this handler until the dialog closes.
        /// </summary>
        public void SwitchProfileChanged()
        {
            WndWait dlg = new WndWait(this._mainWindow, LangLibrary.Language.GetText(LangKey.switching), true);
            Thread thread = new Thread(() =>
            {
                do
                {

                } while (!this.fm.IsSwitchProfileFinished);

                dlg.Dispatcher.Invoke(new Action(() =>
                {
                    dlg.CloseWindow();

                }));
            })
            { IsBackground = true };
            // The apartment state has to be set before Start, or SetApartmentState throws.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            dlg.ShowDialog();
        }
        #endregion
    }
}
