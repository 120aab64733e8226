/*
 * Drives the lighting page for one mouse or keyboard: a row of zone buttons picks which zone's
 * settings page is shown, a scrollable preview shows the device's lighting, and a side panel edits
 * that zone's colour list through a colour mode combo box, per-colour buttons, an eight-colour
 * palette and a colour picker. Every colour edit is written both into the zone's
 * ProfileLedParam.ColorList and to the device through _currentLed.SetLedEffect. Effect,
 * brightness, speed and profile changes arrive through static events, which rebuild the zone pages
 * and the colour controls from the stored profile. _obscCustomColor and _currentColorId hold the
 * zone's colour list and the selected entry, and most methods rebuild or read them in place.
 * Language, theme and battery events restyle the page, and a charging device pulls down a covering
 * overlay.
 */
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Documents;
using CaldeLor.Dialogs;
using CaldeLor.Pages.PageModule;
using LangLibrary;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using UiLibrary;
using Color = System.Windows.Media.Color;
using Brush = System.Windows.Media.Brush;
using CaldeLor.Pages.Keyboard;
using BelteTor;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageLedQF.xaml 的交互逻辑
    /// </summary>
    public partial class PageLedQf : PageLed
    {
        /// <summary>
        /// One generator shared by all instances, so colours made in quick succession do not come
        /// from generators seeded alike.
        /// </summary>
        private static readonly Random _random = new Random();
        /// <summary>
        /// Colour button that is currently highlighted and receives the picker's live preview; it
        /// is set by SetCustomColorButtonState and cleared whenever the colour buttons are rebuilt.
        /// </summary>
        private Button _currenCustomButton;
        /// <summary>
        /// Press position in frameLedEffect coordinates, used as the anchor for drag scrolling of
        /// the preview.
        /// </summary>
        private System.Windows.Point _clickPoint = new System.Windows.Point(0d, 0d);

        /// <summary>
        /// InitParam runs before InitPage because InitPage reads fm, _currentLed and
        /// _currentProfile. Event handlers are hooked on Loaded rather than here, so each load adds
        /// them and each unload removes them.
        /// </summary>
        public PageLedQf(MainWindow mainwindow, DeviceBase device)
        {
            InitializeComponent();
            InitParam(mainwindow, device);
            InitPage();
            Loaded += PageLed_Loaded;
            Unloaded += PageLed_Unloaded;
        }

        /// <summary>
        /// Typed view of the base class's window; it is null when _mainWnd is not a MainWindow.
        /// </summary>
        private MainWindow _mainWindow => _mainWnd as MainWindow;

        private void PageLed_Loaded(object sender, RoutedEventArgs e)
        {
            // Reference width for the preview zoom: the ratio passed to Zoom is ActualWidth
            // divided by this value.
            _normalWidth = 1110;
            // Brings the zone pages and the colour panel in line with the stored profile before
            // any change events are hooked.
            SetAllController();
            SizeChanged += PageLed_SizeChanged;

            // Every subscription made here has a matching removal in PageLed_Unloaded; the static
            // events would otherwise keep this page alive and keep it reacting after unload.
            fm.ProfileSelectedChanged += ProfileSelectedChanged;
            MainWindow.LedEffectChanged += LedEffectChaged;
            PageLedRegion.LedEffectChanged += LedEffectChaged;
            MainWindow.LedBrightnessChanged += LedBrightnessChanged;
            MainWindow.LedSpeedChanged += LedSpeedChanged;
            MainWindow.LedEffectNotification += LedEffectChagedNotification;
            cmbbColorMode.SelectionChanged += CmbbColorMode_SelectionChanged;

            this.scvLedEffect.PreviewMouseWheel += ScvLedEffect_PreviewMouseWheel;
            // Virtual effect updates from LedInterface are handed straight to the preview page,
            // which must already exist from InitPage.
            LedInterface.SetVirtualLedEffect += this._pageLedEffect.SetVirtualLedEffect;
            frameLedEffect.MouseDown += GdDevice_MouseDown;

            // Applies the current language and theme at once, and the current battery state when
            // the device reports one, before subscribing to later changes.
            this.LanguageChanged();
            ThemeChanged();
            if (this.fm is IBattery)
            {
                this.BatteryInfo(this.fm, ((IBattery)this.fm).BatteryStatus, ((IBattery)this.fm).BatteryLevel);
            }
            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;
            Global.BatteryCallback += BatteryInfo;

            // The worker thread only hands the zoom back to the UI thread, so it runs after the
            // current load work; with ActualWidth 1665 the ratio is 1665 / 1110 = 1.5.
            new Thread(() =>
            {
                Dispatcher.Invoke(() =>
                {
                    var radio = this.ActualWidth / this._normalWidth;
                    var sub = this.frameLedEffect.Content as PageLedEffect;
                    sub?.Zoom(radio);
                });
            })
            { IsBackground = true }.Start();
        }

        private void PageLed_Unloaded(object sender, RoutedEventArgs e)
        {
            // fm is checked here although the other removals are not; removing a handler that was
            // never added has no effect.
            if (this.fm != null)
            {
                this.fm.ProfileSelectedChanged -= ProfileSelectedChanged;
            }
            LedInterface.SetVirtualLedEffect -= this._pageLedEffect.SetVirtualLedEffect;
            SizeChanged -= PageLed_SizeChanged;
            MainWindow.LedEffectChanged -= LedEffectChaged;
            PageLedRegion.LedEffectChanged -= LedEffectChaged;
            MainWindow.LedBrightnessChanged -= LedBrightnessChanged;
            MainWindow.LedSpeedChanged -= LedSpeedChanged;
            MainWindow.LedEffectNotification -= LedEffectChagedNotification;
            cmbbColorMode.SelectionChanged -= CmbbColorMode_SelectionChanged;
            this.scvLedEffect.PreviewMouseWheel -= ScvLedEffect_PreviewMouseWheel;
            this.frameLedEffect.MouseDown -= GdDevice_MouseDown;
            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;
            Global.BatteryCallback -= BatteryInfo;
        }

        private void PageLed_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Rescales the preview on every resize; at ActualWidth 555 the ratio is 0.5.
            var radio = this.ActualWidth / this._normalWidth;
            var sub = this.frameLedEffect.Content as PageLedEffect;
            sub?.Zoom(radio);
        }

        // 返回是否成功的设置了参数
        private bool LedEffectChagedNotification(byte regionId, byte effect)
        {
            // Handles an effect notification: it stores the new effect in the zone's profile entry
            // and refreshes that zone's page. For the selected zone, if it is a multi-colour RGB zone,
            // it also reloads the colour list and sets the mode combo box, but unlike LedEffectChaged
            // it does not call ColorSelectedModeChanged, so no colours are written to the device here.
            bool handled = true;
            // Device region ids are mapped to the index used by LedParams, _pageRegions and
            // RegionList.
            int sel = _currentLed.RegionIdToSelectedId(regionId);
            ProfileLedParam currentLedParam = _currentProfile.LedParams[sel];
            currentLedParam.ActiveEffect = effect;
            this.SetLedRegionPageController(sel, currentLedParam);
            if (_currentLed.RegionList[sel].LedType == (byte)TgKeyboard.DeviceDefineLedType.DEVICE_LED_TYPE_RGB_MATRIX_LED
                && sel == this._currentRegionId)
            {
                this._obscCustomColor = this.ColorByteToCollection(currentLedParam.ColorList);
                this._currentColorId = 0;
                ColorSelecteMode mode =
                    currentLedParam.IsRandom ? ColorSelecteMode.Random : ColorSelecteMode.Custom;
                // This index change does not trigger a save, because
                // CmbbColorMode_SelectionChanged ignores changes made while the drop-down is
                // closed.
                this.cmbbColorMode.SelectedIndex = (int) mode;
                handled = true;
            }

            if (handled)
            {
                this._pageRegions[sel].SetSyncedButton();
            }
            // Focus returns to the preview frame after the zone page is updated.
            this.frameLedEffect.Focus();
            return handled;
        }

        private void GdDevice_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HideCustomColorParam();
        }

        private void InitPage()
        {
            // The profile combo box binds ObscProfiles, so its data context is the device itself.
            this.cmbbProfile.DataContext = this.fm;

            // Resource references let the expand button's images follow theme switches without
            // further code.
            this.btnExtand.SetResourceReference(ImageButton.NormalImageProperty, "Theme.Common.Contract.Normal");
            this.btnExtand.SetResourceReference(ImageButton.HoverImageProperty, "Theme.Common.Contract.Hover");
            this.btnExtand.SetResourceReference(ImageButton.PressedImageProperty, "Theme.Common.Contract.Normal");

            // Builds one settings page and one selector button per lighting zone; the button Tag
            // holds the index into _pageRegions.
            int cnt = _currentLed.RegionList.Count;
            this._pageRegions = new PageQfLedRegion[cnt];
            for (int index = 0; index < cnt; index++)
            {
                this._pageRegions[index] = new PageQfLedRegion(_mainWindow, this.fm, this, index);
                Button button = new Button();
                button.Style = (Style)this.FindResource("LedRegionButtonStyle");
                // The label is a resource reference to a language key, so it changes when the
                // language changes.
                button.SetResourceReference(ContentControl.ContentProperty, LangLibrary.Language.GetKeyString((LangKey)this._currentLed.RegionList[index].NameId));
                button.SetResourceReference(Control.ForegroundProperty, "Theme.Color.FontColor");
                button.SetResourceReference(Control.BorderBrushProperty, "Theme.Color.Foreground");
                // A single zone gets one wider button (160) and several zones get 120 each.
                button.Width = (double)((cnt == 1) ? 160 : 120);
                button.Height = 30;
                button.Tag = index;
                // The selected zone's button is the disabled one; zone 0 starts selected, matching
                // the page navigated to just below.
                button.IsEnabled = (index != 0);
                button.Click += this.RegionBtn_Click;
                this.spRegion.Children.Add(button);
            }
            frameRegion.Navigate(this._pageRegions[0]);


            // The preview page depends on the device type; for any other type _pageLedEffect stays
            // null.
            if (this.fm.DevType == DeviceType.Mouse)
            {
                // A mouse offers the front/side toggle only when the zone set has a side-off
                // image.
                this.InitFrontSideButtonState(this._currentLed.ImgSideLedOff != null);
                this._pageLedEffect = new PageMouseLedStatic(_mainWindow, this.fm);
            }
            else if (this.fm.DevType == DeviceType.Keyboard)
            {
                this.InitFrontSideButtonState(false);
                this._pageLedEffect = new PageKeyboardLedStatic(_mainWindow, this.fm);
            }
            this.frameLedEffect.Navigate(this._pageLedEffect);

            // Each pass replaces _obscCustomColor, so after the loop it holds the colour list of
            // the last entry in LedParams.
            foreach (var ledParam in this._currentProfile.LedParams)
            {
                this._obscCustomColor = this.ColorByteToCollection(ledParam.ColorList);
            }
            // With no stored colours the picker starts at the theme colour, otherwise at the first
            // stored colour.
            if (this._obscCustomColor.Count == 0)
            {
                this.CurrentColor = Global.COLOR_THEME;
            }
            else
            {
                this.CurrentColor = this._obscCustomColor[0];
            }
            // The first callback only repaints the highlighted colour button while the user drags
            // in the picker; the second commits the colour through ColorChanged with PickColor,
            // which saves it to the device.
            this._pageColorPicker = new PageColorPicker(this._mainWindow, this.CurrentColor,
                (Action<Color>)((color) =>
                {
                    if (this._currenCustomButton != null)
                        this._currenCustomButton.Background = new SolidColorBrush(color);
                }), (Action<Color>)((color) =>
                {
                    this.CurrentColor = color;
                    this.ColorChanged(color, ColorChangeCause.PickColor);
                }));
            frameColorPicker.Navigate(this._pageColorPicker);

            // Cell size for the per-colour buttons in wpColor.
            this.wpColor.ItemWidth = 36d;
            this.wpColor.ItemHeight = 32d;
            // Fixed quick palette of eight colours shown in wpColors; clicking one goes through
            // btnColorBlock_Click.
            Color[] colors = new Color[8]
            {
                Color.FromRgb(255, 0, 0),
                Color.FromRgb(255, 128, 0),
                Color.FromRgb(255, 255, 0),
                Color.FromRgb(0, 255, 0),
                Color.FromRgb(0, 255, 255),
                Color.FromRgb(0, 0, 255),
                Color.FromRgb(255, 0, 255),
                Color.FromRgb(255, 255, 255)
            };
            for (int index = 0; index < 8; ++index)
            {
                Button button = new Button();
                button.Width = 18d;
                button.Height = 18d;
                // The buttons are labelled 1 to 8 in palette order.
                button.Content = (object)string.Format("{0}", (object)(index + 1));
                button.Background = new SolidColorBrush(colors[index]);
                button.Click += btnColorBlock_Click;
                Style style = (Style)this.FindResource("ButtonColorBlockStyle");
                button.Style = style;
                this.wpColors.Children.Add(button);
            }
            this.HideCustomColorParam();
        }

        private void SetAllController()
        {
            // LedParams is indexed by each region's ID, so the region IDs are expected to equal
            // their positions in LedParams.
            foreach (TgLedRegion ledRegion in (IEnumerable<TgLedRegion>)this._currentLed.RegionList)
                this.SetLedRegionPageController(ledRegion.ID, this._currentProfile.LedParams[ledRegion.ID]);
            // The colour panel always reflects _currentRegionId, not every zone.
            this.SetCustomColorController();
        }

        private void SetLedRegionPageController(int sel, ProfileLedParam ledParam)
        {
            this._pageRegions[sel].SetEffectButtonState(ledParam.ActiveEffect);
            this._pageRegions[sel].SetLedParamControllerState(ledParam);
        }

        public void SetCustomColorController()
        {
            // Rebuilds the colour panel for the selected zone: colour buttons from the stored
            // bytes, the mode from IsRandom, then masking.
            ProfileLedParam ledParam = this._currentProfile.LedParams[this._currentRegionId];
            this.SetCustomColorControllerValue(ledParam.ActiveEffect, ledParam.ColorList);
            ColorSelecteMode mode = ledParam.IsRandom ? ColorSelecteMode.Random : ColorSelecteMode.Custom;
            this.cmbbColorMode.SelectedIndex = (int)mode;
            // When the active effect offers no custom colours, the mode is forced to None: buttons
            // are removed and every part of the panel is masked.
            if (this.IsNotSupportCustomColor(ledParam.ActiveEffect) == -1)
            {
                mode = ColorSelecteMode.None;
                this.wpColor.Children.Clear();
                this._currenCustomButton = (Button)null;
                this.cmbbColorMode.SelectedIndex = 0;
            }
            this.SetCustomColorControllerEnableState(mode);
        }

        private void SetCustomColorControllerValue(byte effectId, List<byte> colorList)
        {
            // Replaces the in-memory list and resets the selection to the first colour.
            this._obscCustomColor = this.ColorByteToCollection(colorList);
            this._currentColorId = 0;
            this.GenerateCustomColorButton(effectId, this._obscCustomColor.Count);
            // Shows CurrentColor in the picker; this list rebuild does not change CurrentColor.
            this._pageColorPicker.SetColor(this.CurrentColor);
        }

        private void SetCustomColorControllerEnableState(ColorSelecteMode mode)
        {
            // Random masks the whole panel but lifts the combo box above its mask (3 over 2), so
            // only the mode can still be changed.
            if (ColorSelecteMode.Random == mode)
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
                // Custom hides every mask; the combo box z-order no longer matters because its
                // mask is hidden.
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
                // None masks everything including the combo box, whose mask sits above it, so no
                // colour control can be used.
                this.gdMaskLabel.Visibility = Visibility.Visible;
                this.gdMaskWrapPanel.Visibility = Visibility.Visible;
                this.gdMaskMain.Visibility = Visibility.Visible;
                this.gdMaskCombobox.Visibility = Visibility.Visible;
                this.gdMaskBottom.Visibility = Visibility.Visible;
                Panel.SetZIndex(this.gdMaskCombobox, 3);
                Panel.SetZIndex(this.cmbbColorMode, 2);
            }
        }

        private void SetLedByProfileId(int selectedId)
        {
            LedController.StartLedEffect((ObservableCollection<DeviceBase>)null, (DeviceBase)null);

            // regionId counts the position in LedParams; only the selected zone's colour mode is
            // applied to the shared colour panel.
            int regionId = 0;
            foreach (ProfileLedParam ledParam in fm.ObscProfiles[selectedId].LedParams)
            {
                this.SetLedRegionPageController(regionId, ledParam);
                if (regionId == this._currentRegionId)
                {
                    this._obscCustomColor = this.ColorByteToCollection(ledParam.ColorList);
                    ColorSelecteMode mode =
                        ledParam.IsRandom ? ColorSelecteMode.Random : ColorSelecteMode.Custom;
                    this.cmbbColorMode.SelectedIndex = (int) mode;
                    // ColorSelectedModeChanged writes the zone's colours to the device, so a
                    // profile switch re-sends them.
                    this.ColorSelectedModeChanged(mode);
                }

                regionId++;
            }
        }

        private void RegionBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button button)
            {
                // The clicked button's Tag is the zone index set in InitPage.
                this._currentRegionId = (int) button.Tag;
                frameRegion.Navigate(this._pageRegions[this._currentRegionId]);
                // Only the newly chosen zone's button is disabled, marking it as selected.
                foreach (Button child in this.spRegion.Children)
                {
                    if (child != null)
                        child.IsEnabled = child != button;
                }

                this.SetCustomColorController();
            }
        }

        private void LanguageChanged()
        {
            // The speed labels and the two colour mode entries come from the language table by
            // key.
            this.Slow = LangLibrary.Language.GetText(LangKey.Slow);
            this.Normal = LangLibrary.Language.GetText(LangKey.Normal);
            this.Fast = LangLibrary.Language.GetText(LangKey.Fast);
            // Setting ItemsSource clears the selection, so the index is saved first and restored
            // afterwards.
            int selectedIndex = this.cmbbColorMode.SelectedIndex;
            List<string> stringList = new List<string>();
            stringList.Add(LangLibrary.Language.GetText((LangKey) 659));
            stringList.Add(LangLibrary.Language.GetText((LangKey) 660));
            // The list position is the index that the rest of the page casts to and from
            // ColorSelecteMode.
            this.cmbbColorMode.ItemsSource = stringList;
            if (selectedIndex != -1)
                this.cmbbColorMode.SelectedIndex = selectedIndex;
            foreach (PageQfLedRegion pageRegion in this._pageRegions)
            {
                if (pageRegion != null)
                    pageRegion.LanguageChanged();
            }
        }

        private void ThemeChanged()
        {
            // The masks are grey panels at 0.6 opacity; dark theme uses RGB 49,49,49 and light
            // theme RGB 224,224,224.
            if (Global.theme.Mode == ThemeColorIndex.Dark)
            {
                Brush brush = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                this.gdMaskBottom.Background = brush;
                this.gdMaskCombobox.Background = brush;
                this.gdMaskMain.Background = brush;
                this.gdMaskWrapPanel.Background = brush;
                this.gdMaskLabel.Background = brush;
            }
            else
            {
                Brush brush = new SolidColorBrush(Color.FromRgb((byte) 224, (byte) 224, (byte) 224));
                this.gdMaskBottom.Background = brush;
                this.gdMaskCombobox.Background = brush;
                this.gdMaskMain.Background = brush;
                this.gdMaskWrapPanel.Background = brush;
                this.gdMaskLabel.Background = brush;
            }
        }

        /// <summary>
        /// Ignores reports for other devices. Status 1 with a level below 100 shows the overlay and
        /// grows the bottom row of gdMain to 45; any other report hides it and shrinks the row to
        /// 0.
        /// </summary>
        public void BatteryInfo(DeviceBase device, byte status, byte level)
        {
            if (device != this.fm)
                return;
            if ((int) status == 1 && (int) level < 100)
            {
                // If the row is already at its target height the call returns, so repeated reports
                // do not restart the animation.
                if (this.gdMain.RowDefinitions[1].Height == new GridLength(45.0))
                    return;
                this.gdDisable.Visibility = Visibility.Visible;
                AnimationEffect.GridColumnHeightScale(this.gdMain.RowDefinitions[1], 45.0, 100.0, new EventHandler(this.GridColumnHeightScale_Completed));
            }
            else
            {
                if (this.gdMain.RowDefinitions[1].Height == new GridLength(0.0))
                    return;
                this.gdDisable.Visibility = Visibility.Hidden;
                AnimationEffect.GridColumnHeightScale(this.gdMain.RowDefinitions[1], 0.0, 100.0, new EventHandler(this.GridColumnHeightScale_Completed));
            }
        }

        /// <summary>
        /// When the height animation finishes, the handler unhooks itself and writes the
        /// animation's end value into RowDefinition.Height, so the height checks in BatteryInfo see
        /// the final size.
        /// </summary>
        public void GridColumnHeightScale_Completed(object sender, EventArgs e)
        {
            if (!(sender is System.Windows.Media.Animation.ClockGroup clockGroup))
                return;
            clockGroup.Completed -= new EventHandler(this.GridColumnHeightScale_Completed);
            GridLengthAnimation timeline = (GridLengthAnimation)clockGroup.Children[0].Timeline;
            (System.Windows.Media.Animation.Storyboard.GetTarget(timeline) as RowDefinition).Height = timeline.To;
        }

        private void ScvLedEffect_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            // Each wheel notch scrolls the preview two lines horizontally: up moves left, down
            // moves right.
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
            // Marking the event handled keeps the wheel from reaching other scroll handlers.
            e.Handled = true;
        }

        private bool LedEffectChaged(byte regionId, byte effect)
        {
            // Handles an effect change from the main window or a zone page: it stores the effect,
            // refreshes the zone page and, for the selected zone, reloads the colours and calls
            // ColorSelectedModeChanged, which also saves the colours to the device. The method
            // always returns true.
            bool handled = false;
            int sel = _currentLed.RegionIdToSelectedId(regionId);
            ProfileLedParam currentLedParam = _currentProfile.LedParams[sel];
            currentLedParam.ActiveEffect = effect;
            this.SetLedRegionPageController(sel, currentLedParam);
            // ColorSelectedModeChanged works on _currentRegionId, so the colour panel is only
            // reloaded when the effect changed on the selected zone.
            if (sel == this._currentRegionId)
            {
                this._obscCustomColor = this.ColorByteToCollection(currentLedParam.ColorList);
                this._currentColorId = 0;
                ColorSelecteMode mode =
                    currentLedParam.IsRandom ? ColorSelecteMode.Random : ColorSelecteMode.Custom;
                this.cmbbColorMode.SelectedIndex = (int) mode;
                this.ColorSelectedModeChanged(mode);
            }

            handled = true;
            if (handled)
                this._pageRegions[sel].SetSyncedButton();
            this.frameLedEffect.Focus();
            return handled;
        }

        private bool LedBrightnessChanged(byte regionId, byte level)
        {
            // Brightness is shown as received; only the region id is mapped to a page index.
            this._pageRegions[this._currentLed.RegionIdToSelectedId(regionId)].SetBrightnessSliderValue(level);
            return true;
        }

        private bool LedSpeedChanged(byte regionId, byte speed)
        {
            int selectedId = this._currentLed.RegionIdToSelectedId(regionId);
            // A speed of 0 is shown as slider value 2; any other speed is passed through.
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

        public void HideCustomColorParam()
        {
        }

        public void ShowCustomColorParam()
        {
            // Hides the expand control and shows the colour panel, putting gdDevice back in its
            // single column.
            this.gdExtand.Visibility = Visibility.Hidden;
            this.gdColorParam.Visibility = Visibility.Visible;
            Grid.SetColumnSpan(this.gdDevice, 1);
        }

        private void PickColorChanged(Color color)
        {
            // Same live preview as the picker's first callback: it repaints the highlighted colour
            // button only.
            if (this._currenCustomButton == null)
                return;
            this._currenCustomButton.Background = new SolidColorBrush(color);
        }

        private void PickColorComfirm(Color color)
        {
            // Same commit as the picker's second callback: it stores the colour and saves it as a
            // PickColor change.
            this.CurrentColor = color;
            this.ColorChanged(color, ColorChangeCause.PickColor);
        }

        private void ProfileSelectedChanged(byte profileID, int selectedId, int oldId)
        {
            // Profile events may come from other threads; the update always runs on the UI thread.
            if (Application.Current.Dispatcher.CheckAccess())
            {
                this.SetLedByProfileId(selectedId);
            }
            else
            {
                Application.Current.Dispatcher.Invoke((Action) (() =>
                {
                    this.SetLedByProfileId(selectedId);
                }));
            }
        }

        private void ColorSelectedModeChanged(ColorSelecteMode mode)
        {
            // Applies a colour mode to the selected zone and writes the result to the device.
            // IsNotSupportCustomColor returns -1 when the effect takes no custom colours, and 1
            // otherwise.
            ProfileLedParam ledParam = this._currentProfile.LedParams[this._currentRegionId];

            int isNotSupportCustomColor = this.IsNotSupportCustomColor(ledParam.ActiveEffect);
            // No custom colours: the buttons are removed, the panel is masked and the current list
            // is still sent to the device.
            if (isNotSupportCustomColor == -1)
            {
                this.wpColor.Children.Clear();
                this._currenCustomButton = (Button) null;
                this.SetCustomColorControllerEnableState(ColorSelecteMode.None);
                this.cmbbColorMode.SelectedIndex = 0;
                this.SaveColorToDevice(this._obscCustomColor);
                // When this zone is synced, every other lighting device re-applies its own
                // selected profile.
                if (LedController.IsLedSynced[ledParam.ID])
                {
                    foreach (DeviceBase allDevice in Global.AllDevices)
                    {
                        if (allDevice != this.fm && allDevice is ILed)
                            ((ILed)allDevice).SetLedEffectByProfile(allDevice.sel_profile_id);
                    }
                }
            }
            else
            {
                if (isNotSupportCustomColor != 1)
                    return;
                this.SetCustomColorControllerEnableState(mode);
                if (ColorSelecteMode.Random == mode)
                {
                    // Random shows no colour buttons and sends three new random colours with the
                    // random flag.
                    this.GenerateCustomColorButton(ledParam.ActiveEffect, 0);
                    Color color1 = GenerateRandomColor();
                    Color color2 = GenerateRandomColor();
                    Color color3 = GenerateRandomColor();
                    ObservableCollection<Color> listColor = new ObservableCollection<Color>();
                    listColor.Add(color1);
                    listColor.Add(color2);
                    listColor.Add(color3);
                    this.SaveColorToDevice(listColor, true);
                }
                else
                {
                    if (ColorSelecteMode.Custom != mode)
                        return;
                    // Custom rebuilds the buttons first, because SetCustomColorSelectMode can
                    // refill an empty list and keeps _currentColorId in range.
                    this.SetCustomColorSelectMode();
                    this.SaveColorToDevice(this._obscCustomColor);
                    // The picker shows the selected colour, which needs at least one entry in
                    // _obscCustomColor.
                    this._pageColorPicker.SetColor(this._obscCustomColor[this._currentColorId]);
                }
            }
        }

        private void ColorSelectedModeChanged_Old(ColorSelecteMode mode)
        {
            // Same flow as ColorSelectedModeChanged, except that Random mode sends an empty colour
            // list through the single-argument save instead of random colours.
            ProfileLedParam ledParam = this._currentProfile.LedParams[this._currentRegionId];

            int isNotSupportCustomColor = this.IsNotSupportCustomColor(ledParam.ActiveEffect);
            if (isNotSupportCustomColor == -1)
            {
                this.wpColor.Children.Clear();
                this._currenCustomButton = (Button) null;
                this.SetCustomColorControllerEnableState(ColorSelecteMode.None);
                this.cmbbColorMode.SelectedIndex = 0;
                this.SaveColorToDevice(this._obscCustomColor);
                if (LedController.IsLedSynced[ledParam.ID])
                {
                    foreach (DeviceBase allDevice in Global.AllDevices)
                    {
                        if (allDevice != this.fm && allDevice is ILed)
                            ((ILed)allDevice).SetLedEffectByProfile(allDevice.sel_profile_id);
                    }
                }
            }
            else
            {
                if (isNotSupportCustomColor != 1)
                    return;
                this.SetCustomColorControllerEnableState(mode);
                if (ColorSelecteMode.Random == mode)
                {
                    this.GenerateCustomColorButton(ledParam.ActiveEffect, 0);
                    this.SaveColorToDevice(new ObservableCollection<Color>());
                }
                else
                {
                    if (ColorSelecteMode.Custom != mode)
                        return;
                    this.SetCustomColorSelectMode();
                    this.SaveColorToDevice(this._obscCustomColor);
                    this._pageColorPicker.SetColor(this._obscCustomColor[this._currentColorId]);
                }
            }
        }

        public static Color GenerateRandomColor()
        {
            // Each of R, G and B is a separate random byte from 0 to 255.
            byte[] bytes = new byte[3];
            _random.NextBytes(bytes);
            return Color.FromRgb(bytes[0], bytes[1], bytes[2]);
        }

        private void SetCustomColorSelectMode()
        {
            // Rebuilds the custom colour buttons for the selected zone and keeps _currentColorId
            // inside the list.
            ProfileLedParam ledParam = this._currentProfile.LedParams[this._currentRegionId];

            int count = this._obscCustomColor.Count;
            // An empty in-memory list is reloaded from the profile, for example after a Random
            // save, which leaves the profile's ColorList empty.
            if (count == 0)
            {
                this._obscCustomColor = this.ColorByteToCollection(ledParam.ColorList);
                count = this._obscCustomColor.Count;
            }

            // If the profile is empty too, it is seeded with the theme colour and applied to the
            // device; one button is shown only when SetLedEffectByProfile succeeds, otherwise
            // count stays 0 and no button is built.
            if (count == 0)
            {
                ledParam.ColorList.Clear();
                ledParam.ColorList.Add(Global.COLOR_THEME.R);
                ledParam.ColorList.Add(Global.COLOR_THEME.G);
                ledParam.ColorList.Add(Global.COLOR_THEME.B);
                this._obscCustomColor = this.ColorByteToCollection(ledParam.ColorList);
                this._currentColorId = 0;
                if (this._currentLed.SetLedEffectByProfile(this.fm.sel_profile_id))
                    count = 1;
                if (LedController.IsLedSynced[ledParam.ID])
                {
                    foreach (DeviceBase allDevice in Global.AllDevices)
                    {
                        if (allDevice != this.fm && allDevice is ILed)
                            ((ILed)allDevice).SetLedEffectByProfile(allDevice.sel_profile_id);
                    }
                }
            }
            else
            {
                // A non-empty list is limited by effect: for effect 11 a list of 5 shows 2
                // buttons.
                count = this.CheckCustomColorCount(ledParam.ActiveEffect, count);
            }

            this.GenerateCustomColorButton(ledParam.ActiveEffect, count);
            // The selection is clamped to the last button; with count 0 it becomes -1 here and
            // then 0 below.
            if (this._currentColorId >= count)
                this._currentColorId = count - 1;
            if (this._currentColorId < 0)
                this._currentColorId = 0;
            this.SetCustomColorButtonState(this._currentColorId);
        }

        private void CmbbColorMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            // Only changes made with the drop-down open count as the user's choice; index changes
            // set in code arrive while it is closed and are ignored.
            if (!cb.IsDropDownOpen)
                return;

            int selectedIndex = cb.SelectedIndex;
            // SelectedIndex is -1 while ItemsSource is being replaced.
            if (selectedIndex < 0)
                return;
            this.ColorSelectedModeChanged((ColorSelecteMode)selectedIndex);
        }

        private void btnCustomColor_Click(object sender, RoutedEventArgs e)
        {
            // Tag -1 marks the add button, which appends CurrentColor; any other tag selects that
            // colour and shows it in the picker.
            int tag = Convert.ToInt32((sender as Button).Tag);
            if (-1 == tag)
            {
                this.ColorChanged(this.CurrentColor, ColorChangeCause.AddCustomColor);
            }
            else
            {
                this._currentColorId = tag;
                this.ColorChanged(this._obscCustomColor[this._currentColorId], ColorChangeCause.SelectCustomColor);
            }
        }

        private void btn_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The right-clicked colour becomes the current one, but the first colour (tag 0) gets
            // no menu, so it cannot be deleted this way.
            int tag = Convert.ToInt32((sender as Button).Tag);
            this._currentColorId = tag;
            if (tag == 0)
                return;
            this.SetCustomColorButtonState(tag);
            Win32.POINT pt = new Win32.POINT();
            Win32.GetCursorPos(out pt);
            System.Windows.Point point = new System.Windows.Point()
            {
                X = (double) (pt.X + 1),
                Y = (double) pt.Y
            };
            // GetCursorPos gives physical pixels while WPF positions use 96-DPI units: at 144 DPI
            // a cursor X of 1501 becomes 1501 * 96 / 144 ≈ 1000.7.
            float scalingFactor;
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
                scalingFactor = graphics.DpiX;
            point.X = point.X * 96.0 / (double) scalingFactor;
            point.Y = point.Y * 96.0 / (double) scalingFactor;


            // The menu has one entry keyed by the colour index; btnDeleteCustomColor_Click reads
            // the index from the Tag of the button it receives.
            var contextDic = new Dictionary<int, string>();
            contextDic.Add(tag, LangLibrary.Language.GetText(LangKey.common_delete));
            ContextMenuDlg menu = new ContextMenuDlg(point, contextDic, 130)
            {
                ShowInTaskbar = false,
                ButtonClick = this.btnDeleteCustomColor_Click
            };
            menu.Show();
        }

        public void btnDeleteCustomColor_Click(object sender, RoutedEventArgs e)
        {
            // A negative tag is ignored.
            int tag = Convert.ToInt32((sender as Button).Tag);
            if (0 > tag)
                return;
            this._obscCustomColor.RemoveAt(tag);
            this._currentColorId = tag;
            // Deleting the last entry moves the selection back by one: with 3 colours, deleting
            // index 2 leaves 2 colours and selects index 1.
            if (this._currentColorId == this._obscCustomColor.Count)
                --this._currentColorId;
            this.ColorChanged(this._obscCustomColor[this._currentColorId], ColorChangeCause.DeleteCustomColor);
        }

        private ObservableCollection<Color> ColorByteToCollection(List<byte> _colorList)
        {
            ObservableCollection<Color> observableCollection = new ObservableCollection<Color>();
            int index = 0;
            // Reads each group of three bytes as R, G, B: [255,0,0, 0,0,255] becomes red, then
            // blue.
            foreach (byte colorByte in _colorList)
            {
                if (index % 3 == 0)
                {
                    Color color = Color.FromRgb(_colorList[index], _colorList[index + 1], _colorList[index + 2]);
                    observableCollection.Add(color);
                }
                ++index;
            }
            return observableCollection;
        }

        private bool SaveColorToDevice(ObservableCollection<Color> listColor)
        {
            // Flattens the colours into the zone's ColorList as R, G, B triples, then sends
            // effect, flag, speed and that list to the device; the saving notice appears only when
            // the send succeeds.
            bool flag = false;
            ProfileLedParam regionParam = this._currentProfile.LedParams[this._currentRegionId];
            if (this._currentLed != null && regionParam != null)
            {
                regionParam.ColorList.Clear();
                foreach (Color color in listColor)
                {
                    regionParam.ColorList.Add(color.R);
                    regionParam.ColorList.Add(color.G);
                    regionParam.ColorList.Add(color.B);
                }
                flag = this._currentLed.SetLedEffect(regionParam.RegionId, regionParam.ActiveEffect, regionParam.Flag, regionParam.Speed, regionParam.ColorList, true);
                if (flag)
                    this._mainWindow.ShowNotification(LangLibrary.Language.GetText(LangKey.ledSaving), true, NotificationIndex.WaitForSave, 1000.0);
            }
            return flag;
        }

        private bool SaveColorToDevice(ObservableCollection<Color> listColor, bool isRandom)
        {
            bool handled = false;
            ProfileLedParam profileLedParam = this._currentProfile.LedParams[this._currentRegionId];
            if (this._currentLed != null && profileLedParam != null)
            {
                // The random overload clears the profile's ColorList but sends the colours in a
                // separate list, so the profile keeps no colours while the device receives them
                // with the random flag.
                profileLedParam.ColorList.Clear();
                List<byte> colorList = new List<byte>();
                foreach (Color color in listColor)
                {
                    colorList.Add(color.R);
                    colorList.Add(color.G);
                    colorList.Add(color.B);
                }
                handled = this._currentLed.SetLedEffect(profileLedParam.RegionId, profileLedParam.ActiveEffect,
                    profileLedParam.Flag, profileLedParam.Speed, colorList, true, isRandom);
                if (handled)
                    this._mainWindow.ShowNotification(LangLibrary.Language.GetText(LangKey.ledSaving), true, NotificationIndex.WaitForSave, 1000.0);
            }
            return handled;
        }

        private void GenerateCustomColorButton(byte effect, int count)
        {
            // Rebuilds the per-colour buttons; Tag is the index into _obscCustomColor, which must
            // have at least count entries.
            wpColor.Children.Clear();
            _currenCustomButton = null;
            if (count == 0)
                return;

            for (int index = 0; index < count; ++index)
            {
                Button button = new Button();
                button.Style = (Style)this.FindResource("LedCustomColorButtonStyle");
                button.Tag = index;
                button.Click += btnCustomColor_Click;
                button.MouseRightButtonDown += btn_MouseRightButtonDown;
                button.Background = new SolidColorBrush(this._obscCustomColor[index]);
                this.wpColor.Children.Add(button);
            }
            // An add button (Tag -1) is appended only while effect 2 or effect 11 has fewer than
            // two colours.
            if (effect == 2 && count < 2 || effect == 11 && count < 2)
            {
                Button button = new Button();
                button.Style = (Style)this.FindResource("LedCustomColorAddButtonStyle");
                button.Tag = (object)-1;
                button.Click += btnCustomColor_Click;
                button.Background = new SolidColorBrush(Global.COLOR_THEME);
                this.wpColor.Children.Add(button);
            }
        }

        private void SetCustomColorButtonState(int selectedId)
        {
            // Highlights the button whose Tag equals selectedId and stores it as
            // _currenCustomButton; every other colour button gets the plain border and text.
            this._currenCustomButton = (Button)null;
            foreach (Button child in this.wpColor.Children)
            {
                int tag = Convert.ToInt32(child.Tag);
                // The add button is always last, so the loop stops when it reaches it.
                if (-1 == tag)
                    return;
                if (tag == selectedId)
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

        private void ColorChanged(Color color, ColorChangeCause cause)
        {
            // Central colour update. Palette and picker changes replace the selected colour and
            // save; a palette click also moves the picker. Selecting only highlights and updates
            // the picker without saving. Add and delete rebuild the buttons and then save.
            if (cause == ColorChangeCause.ClickColorBlock)
            {
                this.SetSelectedCustomColor(color, this._currentColorId);
                this.SaveColorToDevice(this._obscCustomColor);
                this._pageColorPicker.SetColor(color);
            }
            else if (ColorChangeCause.PickColor == cause)
            {
                this.SetSelectedCustomColor(color, this._currentColorId);
                this.SaveColorToDevice(this._obscCustomColor);
            }
            else if (ColorChangeCause.SelectCustomColor == cause)
            {
                this.SetCustomColorButtonState(this._currentColorId);
                this._pageColorPicker.SetColor(color);
            }
            else if (ColorChangeCause.AddCustomColor == cause)
            {
                // The new colour is appended and selected; SetCustomColorSelectMode may build
                // fewer buttons than entries, but the save sends the whole list.
                this._obscCustomColor.Add(color);
                this._currentColorId = this._obscCustomColor.Count - 1;
                this.SetCustomColorSelectMode();
                this.SaveColorToDevice(this._obscCustomColor);
            }
            else
            {
                if (ColorChangeCause.DeleteCustomColor != cause)
                    return;
                this.SetCustomColorSelectMode();
                this.SaveColorToDevice(this._obscCustomColor);
                this._pageColorPicker.SetColor(color);
            }
        }

        private void SetSelectedCustomColor(Color color, int colorId)
        {
            // Replaces the colour at colorId without moving the others: with 3 colours and colorId
            // 1 it removes index 1, appends the new colour at index 2, then moves it back to index
            // 1.
            int count = this._obscCustomColor.Count;
            if (count <= 0 || colorId >= count)
                return;
            // An equal colour is left in place, but the button highlight is still refreshed.
            if (this._obscCustomColor[colorId] != color)
            {
                this._obscCustomColor.RemoveAt(colorId);
                this._obscCustomColor.Add(color);
                if (this._obscCustomColor.Count - 1 != colorId)
                    this._obscCustomColor.Move(this._obscCustomColor.Count - 1, colorId);
            }
            this.SetCustomColorButtonState(colorId);
        }

        private void btnColorBlock_Click(object sender, RoutedEventArgs e)
        {
            // The palette buttons always have a SolidColorBrush background from InitPage, so the
            // clicked colour is read from it.
            Color color1 = ((SolidColorBrush)(sender as Button).Background).Color;
            this.ColorChanged(color1, ColorChangeCause.ClickColorBlock);
        }

        private void btnFrontSide_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            // The XAML Tags "True" and "False" select front or side.
            this.SetFrontSideButtonState(Convert.ToBoolean(button.Tag));
        }

        private void InitFrontSideButtonState(bool isSelectAble)
        {
            // With no side image the toggle is hidden and the preview keeps its default side.
            if (isSelectAble)
                this.SetFrontSideButtonState(true);
            else
                this.gdFrontSide.Visibility = Visibility.Hidden;
        }

        private void SetFrontSideButtonState(bool bFront)
        {
            // The chosen side gets the theme colours and is disabled, so only the other side can
            // be clicked; the other button gets dark grey with white text.
            if (bFront)
            {
                this.btnFront.Background = new SolidColorBrush(Global.COLOR_THEME);
                this.btnFront.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnSide.Background = new SolidColorBrush(Color.FromRgb(33, 33, 33));
                this.btnSide.Foreground = new SolidColorBrush(Color.FromRgb(byte.MaxValue, byte.MaxValue, byte.MaxValue));
                this.btnFront.IsEnabled = false;
                this.btnSide.IsEnabled = true;
            }
            else
            {
                this.btnFront.Background = new SolidColorBrush(Color.FromRgb(33, 33, 33));
                this.btnFront.Foreground = new SolidColorBrush(Color.FromRgb(byte.MaxValue, byte.MaxValue, byte.MaxValue));
                this.btnSide.Background = new SolidColorBrush(Global.COLOR_THEME);
                this.btnSide.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.btnFront.IsEnabled = true;
                this.btnSide.IsEnabled = false;
            }
            // The preview is told the side only when it exists.
            if (this._pageLedEffect == null)
                return;
            this._pageLedEffect.SetFrontSide(bFront);
        }

        private int IsNotSupportCustomColor(byte effect)
        {
            // Returns 1 for effects 1, 2, 4, 6 and 9, which take custom colours, and -1 for every
            // other effect.
            int result = -1;
            if (effect == 1 || effect == 2)
                result = 1;
            else if (effect == 4 || effect == 6 || effect == 9)
                result = 1;
            return result;
        }

        private int IsNotSupportCustomColor_Old(byte effect)
        {
            // Same contract as IsNotSupportCustomColor but accepts only effects 1 and 2.
            int result = -1;
            if (effect == 1 || effect == 2)
                result = 1;
            return result;
        }

        private int CheckCustomColorCount(byte effect, int count)
        {
            // Number of colour buttons allowed per effect: 1 for effects 1, 4, 9, 20, 21 and 22;
            // at most 2 for effects 2 and 11; any other effect keeps the count given.
            switch (effect)
            {
                case 1:
                case 4:
                case 9:
                case 20:
                case 21:
                case 22:
                    count = 1;
                    break;
                default:
                    if (effect == 11 && count > 2)
                    {
                        count = 2;
                        break;
                    }
                    if (effect == 2 && count > 2)
                    {
                        count = 2;
                        break;
                    }
                    break;
            }
            return count;
        }

        private void UIElement_OnMouseMove(object sender, MouseEventArgs e)
        {
            // Drag scrolling applies only while the left button is held over the preview frame.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            var frame = (Frame)sender;
            double currentHorizontalOffset;

            System.Windows.Point point = e.MouseDevice.GetPosition(frame);
            // The offset moves by the distance between the press point and the pointer: pressing
            // at X 300 and dragging to X 250 scrolls 50 units right.
            currentHorizontalOffset = this._clickPoint.X - point.X;
            this.scvLedEffect.ScrollToHorizontalOffset(this.scvLedEffect.HorizontalOffset + currentHorizontalOffset);
        }

        private void Content_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Records the anchor for UIElement_OnMouseMove in the frame's coordinates.
            this._clickPoint = e.GetPosition(sender as Frame);
        }

        private void Content_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void btnExtand_Click(object sender, RoutedEventArgs e)
        {
            // Restores the colour panel from its collapsed state.
            this.ShowCustomColorParam();
        }
    }
}
