/*
 * Drives the lighting page. InitPage builds one region tab per entry of _currentLed.RegionList, an
 * effect preview page chosen by device type, a colour picker and eight preset swatches. Loaded
 * then reads LED parameters back from a HyOHIDDevice and wires the LED, profile, language, theme
 * and mode events, which Unloaded removes again. The current region's custom colours live in
 * _obscCustomColor, indexed by _currentColorId and mirrored as buttons in wpColor. Every edit from
 * a colour button, swatch or the picker goes through ColorChanged, and SaveColorToDevice then
 * writes three bytes per colour into the region's ColorList and calls SetLedEffect. The mask grids
 * over the colour column show which colour controls can be used, and the colour column and the
 * disable row open and close through animations whose completion handlers fix the final size.
 */
#pragma warning disable CS0612, CS0618 // Type or member is obsolete
using CaldeLor.Dialogs;
using CaldeLor.Pages.Keyboard;
using CaldeLor.Pages.PageModule;
using BelteTor;
using LangLibrary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using UiLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// Interaction logic for PageLedHyOHID.xaml
    /// </summary>
    public partial class PageLedHyOHID : PageLed
    {
        protected enum AlexsaColorSelecteMode
        {
            None = -1,
            Random = 0,
            Red,
            Green,
            Yellow,
            Blue,
            Purple,
            Aqua,
            White,
        }

        /// <summary>
        /// The custom colour button that is currently selected. PickColorChanged paints its
        /// background as a live preview. It is reset to null whenever wpColor is rebuilt or
        /// cleared, so the preview then goes nowhere.
        /// </summary>
        private Button _currenCustomButton;

        /// <summary>
        /// Position of the last left-button press on frameLedEffect, relative to that frame.
        /// UIElement_OnMouseMove measures its drag scrolling from this point.
        /// </summary>
        private Point _clickPoint = new Point(0, 0);

        /// <summary>
        /// InitPage runs after InitParam and before any event is wired. The handlers subscribed in
        /// PageLed_Loaded are removed in PageLed_Unloaded, so they are attached only while the page
        /// is in the visual tree.
        /// </summary>
        public PageLedHyOHID(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            InitParam(mainWindow, device);
            InitPage();

            this.Loaded += new RoutedEventHandler(PageLed_Loaded);
            this.Unloaded += new RoutedEventHandler(PageLed_Unloaded);
        }

        /// <summary>
        /// Returns null when _mainWnd is not a MainWindow, because the property uses an as-cast.
        /// That null is then passed to the region, effect and picker pages built in InitPage.
        /// </summary>
        private MainWindow _mainWindow
        {
            get { return _mainWnd as MainWindow; }
        }

        /// <summary>
        /// Loaded can fire again after each Unloaded, for example when navigating back to the page.
        /// Every += here therefore has a matching -= in PageLed_Unloaded. Removing with a new
        /// delegate works because delegates compare equal by target and method.
        /// </summary>
        private void PageLed_Loaded(object sender, RoutedEventArgs e)
        {
            // Reference width for the preview zoom. For example, ActualWidth 1332 gives ratio 1332
            // / 1110 = 1.2.
            _normalWidth = 1110;
            SetAllController();
            this.SizeChanged += new System.Windows.SizeChangedEventHandler(this.PageLed_SizeChanged);
            fm.ProfileSelectedChanged += new DeviceBase.ProfileSelectedChangedEvent(ProfileSelectedChanged);
            MainWindow.LedEffectChanged += LedEffectChaged;
            MainWindow.LedEffectNotification += LedEffectChagedNotification;
            PageLedRegion.LedEffectChanged += LedEffectChaged;
            MainWindow.LedBrightnessChanged += LedBrightnessChanged;
            MainWindow.LedSpeedChanged += LedSpeedChanged;
            MainWindow.HyDeviceLedReverseChanged += LedDirectionChaged;
            cmbbColorMode.SelectionChanged += CmbbColorMode_SelectionChanged;
            scvLedEffect.PreviewMouseWheel += ScvLedEffect_PreviewMouseWheel;
            Global.KbModeChanged += KbModeChanged;

            LedInterface.SetVirtualLedEffect += new SetVirtualLedEffectEvent(_pageLedEffect.SetVirtualLedEffect);

            frameLedEffect.MouseDown += GdDevice_MouseDown;

            LanguageChanged();
            ThemeChanged();
            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;

            // The worker thread only marshals back through Dispatcher.Invoke, so the zoom itself
            // runs on the UI thread. It runs after Loaded returns, once the dispatcher picks up
            // the call, and applies the same ratio as PageLed_SizeChanged.
            new Thread(() =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    double ratio = this.ActualWidth / _normalWidth;
                    PageLedEffect content = this.frameLedEffect.Content as PageLedEffect;
                    if (content != null)
                    {
                        content.Zoom(ratio);
                    }
                });
            })
            { IsBackground = true }.Start();
            // Only devices that report IsSupportQueryMode are asked for their current mode. The
            // answer sets the disable overlay straight away through ModeChanged.
            if(fm is HyOHIDKeyboard && (fm as HyOHIDKeyboard).IsSupportQueryMode)
            {
                var mode = (fm as HyOHIDDevice).QueryOHIDDeviceMode();
                ModeChanged((int)mode, true);
            }
        }

        private void PageLed_Unloaded(object sender, RoutedEventArgs e)
        {
            // The profile handler and the other handlers are always removed.
            fm.ProfileSelectedChanged -= new DeviceBase.ProfileSelectedChangedEvent(ProfileSelectedChanged);

            LedInterface.SetVirtualLedEffect -= new SetVirtualLedEffectEvent(_pageLedEffect.SetVirtualLedEffect);

            this.SizeChanged -= new System.Windows.SizeChangedEventHandler(this.PageLed_SizeChanged);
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
            Global.KbModeChanged -= KbModeChanged;
        }

        /// <summary>
        /// Rescales the effect preview whenever the page is resized, using the same ratio to
        /// _normalWidth as on load. If the frame does not hold a PageLedEffect, nothing happens.
        /// </summary>
        private void PageLed_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            double ratio = this.ActualWidth / _normalWidth;
            PageLedEffect content = this.frameLedEffect.Content as PageLedEffect;
            if (content != null)
            {
                content.Zoom(ratio);
            }
        }

        /// <summary>
        /// Clicking anywhere on the effect preview folds the colour column back to the width its
        /// LED type allows.
        /// </summary>
        private void GdDevice_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HideCustomColorParam();
        }


        /// <summary>
        /// Builds the static parts of the page and seeds CurrentColor. It reads _currentLed and
        /// _currentProfile, so both must be set before the constructor calls it.
        /// </summary>
        private void InitPage()
        {
            this.cmbbProfile.DataContext = fm;
            btnExtand.SetResourceReference(ImageButton.NormalImageProperty, "Theme.Common.Contract.Normal");
            btnExtand.SetResourceReference(ImageButton.HoverImageProperty, "Theme.Common.Contract.Hover");
            btnExtand.SetResourceReference(ImageButton.PressedImageProperty, "Theme.Common.Contract.Normal");

            // One region page and one tab button are created for each region, and button i's Tag
            // holds index i. RegionBtn_Click uses that tag as _currentRegionId and as the index
            // into _pageRegions.
            int count = _currentLed.RegionList.Count;
            _pageRegions = new PageHyOHIDLedRegion[count];
            for (int i = 0; i < count; i++)
            {
                _pageRegions[i] = new PageHyOHIDLedRegion(_mainWindow, fm, this, i);
                Button btn = new Button();
                btn.Style = (Style)FindResource("LedRegionButtonStyle");
                btn.SetResourceReference(Button.ContentProperty, LangLibrary.Language.GetKeyString((LangKey)_currentLed.RegionList[i].NameId));
                btn.SetResourceReference(Button.ForegroundProperty, "Theme.Color.FontColor");
                btn.SetResourceReference(Button.BorderBrushProperty, "Theme.Color.Foreground");
                // A single region gets one wider tab of 160; several regions get 120 each.
                btn.Width = count == 1 ? 160 : 120;
                btn.Height = 30;
                btn.Tag = i;
                // The disabled tab marks the selected region. Region 0 starts selected, matching
                // frameRegion showing _pageRegions[0].
                btn.IsEnabled = i == 0 ? false : true;
                btn.Click += RegionBtn_Click;
                this.spRegion.Children.Add(btn);
            }

            frameRegion.Navigate(_pageRegions[0]);
            // Only Mouse and KEYBOARD get an effect page. For any other DevType, _pageLedEffect is
            // not assigned here.
            if (fm.DevType == DeviceType.Mouse)
            {
                gdFrontSide.Visibility = Visibility.Visible;
                _pageLedEffect = new PageMouseLedStatic(_mainWindow, fm);
            }
            else if (fm.DevType == DeviceType.KEYBOARD)
            {
                gdFrontSide.Visibility = Visibility.Collapsed;
                _pageLedEffect = new PageKeyboardLedStatic(_mainWindow, fm);
            }

            frameLedEffect.Navigate(_pageLedEffect);
            SetFrontSideButtonState(true);

            // Only the region whose RegionId is 0x01 supplies the starting colours. If several
            // such entries exist, the last one wins.
            foreach (ProfileLedParam ledParam in _currentProfile.LedParams)
            {
                if (ledParam.RegionId == 0x01)
                {
                    _obscCustomColor = ColorByteToCollection(ledParam.ColorList);
                }
            }
            // The first colour that is not black becomes CurrentColor. For example, [black, red,
            // blue] gives red. If there are no colours at all, the theme colour is used.
            if (_obscCustomColor.Count == 0)
            {
                CurrentColor = Global.COLOR_THEME;
            }
            else
            {
                CurrentColor = _obscCustomColor[0];
                var isHaveSpecifiedColor = false;
                foreach (var item in _obscCustomColor)
                {
                    if (item != Colors.Black)
                    {
                        isHaveSpecifiedColor = true;
                        CurrentColor = item;
                        break;
                    }
                }
                // All colours black: the theme colour is used instead and immediately saved
                // through PickColorComfirm. This runs before _pageColorPicker exists, which the
                // PickColor path does not touch.
                if (!isHaveSpecifiedColor)
                {
                    CurrentColor = Global.COLOR_THEME;
                    PickColorComfirm(CurrentColor);
                }
            }
            // The picker reports live changes to PickColorChanged and confirmed choices to
            // PickColorComfirm.
            _pageColorPicker = new PageColorPicker(_mainWindow, CurrentColor, PickColorChanged, PickColorComfirm);
            frameColorPicker.Navigate(_pageColorPicker);

            wpColor.ItemWidth = 36;
            wpColor.ItemHeight = 32;
            Color[] colors =
            {
                Color.FromRgb(255, 0, 0),
                Color.FromRgb(255, 128, 0),
                Color.FromRgb(255, 255, 0),
                Color.FromRgb(0, 255,0),
                Color.FromRgb(0, 255 , 255),
                Color.FromRgb(0, 0, 255),
                Color.FromRgb(255, 0, 255),
                Color.FromRgb(255, 255, 255),
            };

            // Eight preset swatches labelled 1 to 8. Their background brush is the colour that
            // btnColorBlock_Click reads back.
            for(int i = 0; i < colors.Length;i++)
            {
                Button btn = new Button();
                btn.Width = 18;
                btn.Height = 18;
                btn.Content = String.Format("{0}", i + 1);
                btn.Background = new SolidColorBrush(colors[i]);
                btn.Click += btnColorBlock_Click;
                Style style = (Style)FindResource("ButtonColorBlockStyle");
                btn.Style = style;
                wpColors.Children.Add(btn);
            }

            // Sets the colour column's starting width from the LED type of region 0.
            HideCustomColorParam();
        }

        /// <summary>
        /// Only for a HyOHIDDevice: the LED parameters of the current profile are read from the
        /// device into _currentProfile.LedParams. Each region page and the colour controls are then
        /// refreshed from them.
        /// </summary>
        private void SetAllController()
        {
            HyOHIDDevice dev = fm as HyOHIDDevice;
            if (dev != null)
            {
                LedInterface.GetLedParam(dev, _currentProfile.ProfileId, ref _currentProfile.LedParams);
                foreach (var item in _currentLed.RegionList)
                {
                    // LedParams is indexed by the region's ID, so region IDs must be valid indexes
                    // into both LedParams and _pageRegions.
                    SetLedRegionPageController(item.ID, _currentProfile.LedParams[item.ID]);
                }
                SetCustomColorController();
            }
        }

        /// <summary>
        /// Shows ledParam's active effect on the region page at index sel and sets that page's
        /// parameter controls from it.
        /// </summary>
        private void SetLedRegionPageController(int sel, ProfileLedParam ledParam)
        {
            _pageRegions[sel].SetEffectButtonState(ledParam.ActiveEffect);
            _pageRegions[sel].SetLedParamControllerState(ledParam);
        }

        /// <summary>
        /// Rebuilds the colour controls for the current region from its stored parameters. The mode
        /// becomes Random or Custom from IsRandom, and the combo box index is set to match.
        /// </summary>
        public void SetCustomColorController()
        {
            ProfileLedParam currentLedParam = _currentProfile.LedParams[_currentRegionId];
            SetCustomColorControllerValue(currentLedParam.ActiveEffect, currentLedParam.ColorList);

            ColorSelecteMode mode = currentLedParam.IsRandom ? ColorSelecteMode.Random : ColorSelecteMode.Custom;
            cmbbColorMode.SelectedIndex = (int)mode;
            // IsNotSupportCustomColor returns -1 for every effect except DigitalFlicker. For those
            // effects the colour buttons are removed, the combo box shows index 0, and the whole
            // colour column is masked.
            if (IsNotSupportCustomColor(currentLedParam.ActiveEffect) == -1)
            {
                mode = ColorSelecteMode.None;
                wpColor.Children.Clear();
                _currenCustomButton = null;
                cmbbColorMode.SelectedIndex = 0;
            }

            SetCustomColorControllerEnableState(mode);
        }

        /// <summary>
        /// Reloads _obscCustomColor from the packed bytes and selects the first colour.
        /// GenerateCustomColorButton needs the collection filled first, because it paints each
        /// button from it.
        /// </summary>
        private void SetCustomColorControllerValue(byte effectId, List<byte> colorList)
        {
            _obscCustomColor = ColorByteToCollection(colorList);
            _currentColorId = 0;

            GenerateCustomColorButton(effectId, _obscCustomColor.Count);
            _pageColorPicker.SetColor(CurrentColor);
        }

        /// <summary>
        /// The mask grids cover the colour column. Mode value 0 masks everything but lifts the
        /// combo box above its mask, so only the mode can still be changed. Custom hides all masks.
        /// Any other value, such as None, also puts gdMaskCombobox above the combo box, so nothing
        /// in the column can be used.
        /// </summary>
        private void SetCustomColorControllerEnableState(ColorSelecteMode mode)
        {
            if ((int)mode == 0)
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
                // Custom mode: all masks are hidden and the combo box is drawn above its mask
                // again.
                gdMaskLabel.Visibility = Visibility.Collapsed;
                gdMaskWrapPanel.Visibility = Visibility.Collapsed;
                gdMaskMain.Visibility = Visibility.Collapsed;
                gdMaskCombobox.Visibility = Visibility.Collapsed;
                gdMaskBottom.Visibility = Visibility.Collapsed;
                Panel.SetZIndex(gdMaskCombobox, 3);
                Panel.SetZIndex(cmbbColorMode, 2);
            }
            else
            {
                // Mode None (or any value other than 0 and Custom): every control in the colour
                // column is covered, including the combo box.
                gdMaskLabel.Visibility = Visibility.Visible;
                gdMaskWrapPanel.Visibility = Visibility.Visible;
                gdMaskMain.Visibility = Visibility.Visible;
                gdMaskCombobox.Visibility = Visibility.Visible;
                gdMaskBottom.Visibility = Visibility.Visible;
                Panel.SetZIndex(gdMaskCombobox, 3);
                Panel.SetZIndex(cmbbColorMode, 2);
            }
        }

        /// <summary>
        /// Applies the profile at position selectedId in fm.ObscProfiles to every region page.
        /// setCmd is passed on so the caller decides whether commands are sent to the device.
        /// </summary>
        private void SetLedByProfileId(int selectedId, bool setCmd)
        {
            // Called with null arguments before the regions are reapplied.
            LedController.StartLedEffect(null, null);
            int i = 0;
            // The position i of each LedParams entry is used as the region's selected index. The
            // colours loaded just before are the ones ColorSelectedModeChanged works with for the
            // current region.
            foreach (ProfileLedParam ledParam in fm.ObscProfiles[selectedId].LedParams)
            {
                SetLedRegionPageController(i, ledParam);
                if (i == _currentRegionId)
                {
                    _obscCustomColor = ColorByteToCollection(ledParam.ColorList);
                    ColorSelecteMode mode = ledParam.IsRandom ? ColorSelecteMode.Random : ColorSelecteMode.Custom;
                    cmbbColorMode.SelectedIndex = (int)mode;
                    ColorSelectedModeChanged(mode, setCmd);
                }
                i++;
            }
        }

        /// <summary>
        /// Switches the visible region. The clicked button is disabled and all others are enabled,
        /// so exactly one tab shows as selected. The colour controls are then rebuilt for the new
        /// region.
        /// </summary>
        private void RegionBtn_Click(Object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                _currentRegionId = (int)(btn.Tag);
                frameRegion.Navigate(_pageRegions[_currentRegionId]);
                foreach (Button item in spRegion.Children)
                {
                    if (item != null)
                    {
                        item.IsEnabled = item == btn ? false : true;
                    }
                }
                SetCustomColorController();
                HideCustomColorParam();
            }
        }

        /// <summary>
        /// Reloads the speed names, the colour label and the two colour-mode items in the current
        /// language, then lets each region page do the same.
        /// </summary>
        private void LanguageChanged()
        {
            Slow = LangLibrary.Language.GetText(LangKey.Slow);
            Normal = LangLibrary.Language.GetText(LangKey.Normal);
            Fast = LangLibrary.Language.GetText(LangKey.Fast);

            // Replacing ItemsSource clears the combo box selection, so the old index is saved and
            // put back. The combo box is closed at that point, so CmbbColorMode_SelectionChanged
            // does not change the colour mode.
            int colorModeSelectedIndex = cmbbColorMode.SelectedIndex;
            lbLedColor.Content = LangLibrary.Language.GetText(LangKey.LightColor);

            List<string> cmbbColorModeList = new List<string>();
            cmbbColorModeList.Add(LangLibrary.Language.GetText(LangKey.CmbbColorModeList0));
            cmbbColorModeList.Add(LangLibrary.Language.GetText(LangKey.CmbbColorModeList1));
            cmbbColorMode.ItemsSource = cmbbColorModeList;
            if (colorModeSelectedIndex != -1)
            {
                cmbbColorMode.SelectedIndex = colorModeSelectedIndex;
            }

            foreach (PageHyOHIDLedRegion item in _pageRegions)
            {
                if (item != null)
                {
                    item.LanguageChanged();
                }
            }
        }

        /// <summary>
        /// The light theme uses the dark grey (49, 49, 49) for the combo boxes, and the other theme
        /// uses white. The mask grids get the matching background so they blend with the column.
        /// </summary>
        private void ThemeChanged()
        {
            if (Global.theme.Mode == ThemeColorIndex.Light)
            {
                cmbbProfile.Background = cmbbColorMode.Background = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                cmbbProfile.Foreground = cmbbColorMode.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                lbLedColor.Foreground = new SolidColorBrush(Global.COLOR_THEME);
                gdMaskLabel.Background = gdMaskWrapPanel.Background = gdMaskMain.Background = gdMaskCombobox.Background = gdMaskBottom.Background = new SolidColorBrush(Color.FromRgb(49, 49, 49));
            }
            else
            {
                cmbbProfile.Background = cmbbColorMode.Background = new SolidColorBrush(Global.COLOR_WHITE);
                cmbbProfile.Foreground = cmbbColorMode.Foreground = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                lbLedColor.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                gdMaskLabel.Background = gdMaskWrapPanel.Background = gdMaskMain.Background = gdMaskCombobox.Background = gdMaskBottom.Background = new SolidColorBrush(Color.FromRgb(224, 224, 224));
            }
        }

        /// <summary>
        /// Turns the vertical mouse wheel into horizontal scrolling of the effect preview, two line
        /// steps per notch: wheel up goes left, wheel down goes right. Marking the event handled
        /// stops any outer scroller from also reacting.
        /// </summary>
        private void ScvLedEffect_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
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
        /// Handles an effect change for a region. regionId is mapped to its selected index, the new
        /// effect is stored, and for the shown region the colour mode is reapplied with setCmd at
        /// its default of true.
        /// The region's synced button is always refreshed, and the method returns true.
        /// </summary>
        private bool LedEffectChaged(byte regionId, byte effect)
        {
            
            bool bMemorySucceed;
            int sel = _currentLed.RegionIdToSelectedId(regionId);
            ProfileLedParam ledParam = _currentProfile.LedParams[sel];
            ledParam.ActiveEffect = effect;
            SetLedRegionPageController(sel, ledParam);

            if (sel == _currentRegionId)
            {
                _obscCustomColor = ColorByteToCollection(ledParam.ColorList);
                _currentColorId = 0;
                ColorSelecteMode mode = ledParam.IsRandom ? ColorSelecteMode.Random : ColorSelecteMode.Custom;
                cmbbColorMode.SelectedIndex = (int)mode;
                ColorSelectedModeChanged(mode);
            }

            bMemorySucceed = true;

            if (bMemorySucceed)
            {
                _pageRegions[sel].SetSyncedButton();
            }
            this.frameLedEffect.Focus();

            return bMemorySucceed;
        }

        /// <summary>
        /// Same flow as LedEffectChaged for an incoming notification. A device command is sent only
        /// when bit 0 of HyLed.ControlByte is clear: for example, 0x02 sends one and 0x03 does not.
        /// </summary>
        private bool LedEffectChagedNotification(byte regionId, byte effect)
        {
            int sel = _currentLed.RegionIdToSelectedId(regionId);
            ProfileLedParam ledParam = _currentProfile.LedParams[sel];
            ledParam.ActiveEffect = effect;
            SetLedRegionPageController(sel, ledParam);

            if (sel == _currentRegionId)
            {
                _obscCustomColor = ColorByteToCollection(ledParam.ColorList);
                _currentColorId = 0;
                ColorSelecteMode mode = ledParam.IsRandom ? ColorSelecteMode.Random : ColorSelecteMode.Custom;
                cmbbColorMode.SelectedIndex = (int)mode;
                ColorSelectedModeChanged(mode, (ledParam.HyLed.ControlByte & 1) == 0);
            }
            _pageRegions[sel].SetSyncedButton();
            this.frameLedEffect.Focus();

            return true;
        }

        /// <summary>
        /// The brightness, speed and direction handlers only map regionId to the region page's
        /// index and set its control. They always return true.
        /// </summary>
        private bool LedBrightnessChanged(byte regionId, byte level)
        {
            int sel = _currentLed.RegionIdToSelectedId(regionId);
            _pageRegions[sel].SetBrightnessSliderValue(level);

            return true;
        }

        private bool LedSpeedChanged(byte regionId, byte speed)
        {
            int sel = _currentLed.RegionIdToSelectedId(regionId);
            _pageRegions[sel].SetSpeedSliderValue(speed);

            return true;
        }

        private bool LedDirectionChaged(byte regionId, byte dirct)
        {
            int sel = _currentLed.RegionIdToSelectedId(regionId);
            _pageRegions[sel].SetDirection(dirct);

            return true;
        }

        /// <summary>
        /// Sets the colour column width from the current region's LED type. On a mouse, type 1
        /// collapses the column and type 3 keeps it at 250, with both reveal buttons hidden. On a
        /// keyboard, type 3 collapses the column but leaves btnExtand and btnShowColorParam visible
        /// so it can be reopened. Other LED types leave the width unchanged.
        /// </summary>
        public void HideCustomColorParam()
        {
            if (fm.DevType == DeviceType.Mouse)
            {
                btnShowColorParam.Visibility = btnExtand.Visibility = Visibility.Collapsed;
                if (_currentLed.RegionList[_currentRegionId].LedType == 1)
                {
                    AnimationEffect.GridColumnWidthScale(gdMain.ColumnDefinitions[2], 0, 200, GridColumnWidthScale_Completed);
                }
                else if (_currentLed.RegionList[_currentRegionId].LedType == 3)
                {
                    AnimationEffect.GridColumnWidthScale(gdMain.ColumnDefinitions[2], 250, 200, GridColumnWidthScale_Completed);
                }
            }
            else if (fm.DevType == DeviceType.KEYBOARD)
            {
                if (_currentLed.RegionList[_currentRegionId].LedType == 1)
                {
                    btnShowColorParam.Visibility = btnExtand.Visibility = Visibility.Collapsed;
                    AnimationEffect.GridColumnWidthScale(gdMain.ColumnDefinitions[2], 0, 200, GridColumnWidthScale_Completed);
                }
                else if (_currentLed.RegionList[_currentRegionId].LedType == 3)
                {
                    btnShowColorParam.Visibility = btnExtand.Visibility = Visibility.Visible;
                    AnimationEffect.GridColumnWidthScale(gdMain.ColumnDefinitions[2], 0, 200, GridColumnWidthScale_Completed);
                }
            }
        }

        /// <summary>
        /// Opens the colour column to 250 over 200 and hides the reveal buttons, but only for LED
        /// type 3. Any other type does nothing.
        /// </summary>
        public void ShowCustomColorParam()
        {
            if (_currentLed.RegionList[_currentRegionId].LedType == 3)
            {
                btnShowColorParam.Visibility = btnExtand.Visibility = Visibility.Collapsed;
                AnimationEffect.GridColumnWidthScale(gdMain.ColumnDefinitions[2], 250, 200, GridColumnWidthScale_Completed);
            }
        }

        /// <summary>
        /// Detaches itself from the animation clock and writes the animation's To value onto the
        /// target column. The column therefore keeps its final width as a plain value.
        /// </summary>
        public void GridColumnWidthScale_Completed(object sender, EventArgs e)
        {
            if (sender is System.Windows.Media.Animation.ClockGroup)
            {
                ((System.Windows.Media.Animation.ClockGroup)sender).Completed -= new EventHandler(this.GridColumnWidthScale_Completed);
                GridLengthAnimation animation = (GridLengthAnimation)(((System.Windows.Media.Animation.ClockGroup)sender).Children[0].Timeline);
                ColumnDefinition targetColumn = (ColumnDefinition)(System.Windows.Media.Animation.Storyboard.GetTarget(animation));
                targetColumn.Width = animation.To;
            }
        }

        /// <summary>
        /// Live preview while the picker moves: only the selected button's background changes.
        /// Nothing is stored or sent to the device.
        /// </summary>
        private void PickColorChanged(System.Windows.Media.Color color)
        {
            if (_currenCustomButton != null)
                _currenCustomButton.Background = new SolidColorBrush(color);
        }

        /// <summary>
        /// A confirmed pick becomes CurrentColor and replaces the selected custom colour, which is
        /// then saved to the device.
        /// </summary>
        private void PickColorComfirm(System.Windows.Media.Color color)
        {
            this.CurrentColor = color;
            ColorChanged(color, ColorChangeCause.PickColor);
        }

        /// <summary>
        /// Applies the newly selected profile on the application dispatcher, directly if already on
        /// it and otherwise by Invoke. A device command is sent only when the selected index
        /// actually changed.
        /// </summary>
        private void ProfileSelectedChanged(byte profileID, int selectedId, int oldId)
        {
            this.Dispatcher.Invoke(new Action(() => { }));
            if (Application.Current.Dispatcher.CheckAccess())
            {
                SetLedByProfileId(selectedId, selectedId != oldId);
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    SetLedByProfileId(selectedId, selectedId != oldId);
                }));
            }
        }

        /// <summary>
        /// Applies a colour mode to the current region. With result -1 (any effect other than
        /// DigitalFlicker), the stored colours are resent unchanged, and synced devices reapply
        /// their profiles. With result 1, mode 0 sends a single random colour and shows no colour
        /// buttons, while Custom rebuilds the buttons from the stored colours and resends them.
        /// </summary>
        private void ColorSelectedModeChanged(ColorSelecteMode mode, bool setCmd = true)
        {
            ProfileLedParam ledParam = _currentProfile.LedParams[_currentRegionId];
            int result = IsNotSupportCustomColor(ledParam.ActiveEffect);
            if (-1 == result)
            {
                wpColor.Children.Clear();
                _currenCustomButton = null;
                SetCustomColorControllerEnableState(ColorSelecteMode.None);
                cmbbColorMode.SelectedIndex = 0;
                SaveColorToDevice(_obscCustomColor, setCmd);

                // When this region is synced, every other ILed device in Global.AllDevices
                // reapplies the LED effect of its own selected profile.
                if (LedController.IsLedSynced[ledParam.ID])
                {
                    foreach (DeviceBase dev in Global.AllDevices)
                    {
                        if (dev != this.fm && dev is ILed)
                        {
                            (dev as ILed).SetLedEffectByProfile(dev.sel_profile_id);
                        }
                    }
                }
            }
            else if (result == 1)
            {
                SetCustomColorControllerEnableState(mode);
                if ((int)mode == 0)
                {
                    GenerateCustomColorButton(ledParam.ActiveEffect, 0);
                    Color color = GetRandomColor();
                    ObservableCollection<System.Windows.Media.Color> obscCustomColors = new ObservableCollection<Color>() { color };
                    SaveColorToDevice(obscCustomColors, setCmd);
                }
                else if (ColorSelecteMode.Custom == mode)
                {
                    SetCustomColorSelectMode();
                    SaveColorToDevice(_obscCustomColor, setCmd);
                    // SetCustomColorSelectMode has already kept _currentColorId inside the
                    // collection's range. The picker then shows the selected colour.
                    _pageColorPicker.SetColor(_obscCustomColor[_currentColorId]);
                }
            }
        }

        /// <summary>
        /// Each call produces a colour from the system's cryptographic random generator. Only the
        /// first three of the eight bytes are used, as R, G and B, and alpha is always 255.
        /// </summary>
        public Color GetRandomColor()
        {
            byte[] data = new byte[8];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(data);
            }
            return System.Windows.Media.Color.FromArgb(255, data[0], data[1], data[2]);
        }

        /// <summary>
        /// Rebuilds the custom colour buttons for the current region and selects one. If neither
        /// _obscCustomColor nor ColorList holds any colour, the colour bytes are rebuilt from
        /// HyLed.Colors first.
        /// </summary>
        private void SetCustomColorSelectMode()
        {
            ProfileLedParam ledParam = _currentProfile.LedParams[_currentRegionId];
            int count = _obscCustomColor.Count;
            if (count == 0)
            {
                _obscCustomColor = ColorByteToCollection(ledParam.ColorList);
                count = _obscCustomColor.Count;
            }
            if (count == 0)
            {
                var byteColors = ledParam.HyLed.Colors;
                ledParam.ColorList.Clear();
                int i = 0;
                foreach (var item in byteColors)
                {
                    // The first byte of each group of four is dropped. For example, [a, r, g, b,
                    // a, r, g, b] becomes [r, g, b, r, g, b], which ColorByteToCollection reads as
                    // two colours.
                    if ((i % 4) != 0)
                    {
                        ledParam.ColorList.Add(item);
                    }
                    i++;
                }
                _obscCustomColor = ColorByteToCollection(ledParam.ColorList);
                _currentColorId = 0;
                // Even after the rebuild, a single button is shown only if SetLedEffectByProfile
                // reports success. Otherwise count stays 0 and no button appears.
                if (_currentLed.SetLedEffectByProfile(fm.sel_profile_id))
                {
                    count = 1;
                }
                
                if (LedController.IsLedSynced[ledParam.ID])
                {
                    foreach (DeviceBase dev in Global.AllDevices)
                    {
                        if (dev != this.fm && dev is ILed)
                        {
                            (dev as ILed).SetLedEffectByProfile(dev.sel_profile_id);
                        }
                    }
                }
            }
            else
            {
                // For colours that already exist, the effect may cap how many are shown (see
                // CheckCustomColorCount).
                count = CheckCustomColorCount(ledParam.ActiveEffect, count);
            }

            GenerateCustomColorButton(ledParam.ActiveEffect, count);
            // Clamps the selection to 0 through count - 1. With count 0 the value first becomes -1
            // and then 0.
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

        /// <summary>
        /// Reacts only while the drop-down is open, meaning the user picked an item. The many
        /// places that set SelectedIndex from code therefore do not re-enter
        /// ColorSelectedModeChanged. The index is cast directly to ColorSelecteMode.
        /// </summary>
        private void CmbbColorMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox colorMode = sender as ComboBox;
            if (colorMode.IsDropDownOpen)
            {
                int selectedIndex = colorMode.SelectedIndex;
                if (selectedIndex >= 0)
                {
                    ColorSelectedModeChanged((ColorSelecteMode)selectedIndex);
                }
            }
        }

        /// <summary>
        /// Tag -1 is the add button: it appends CurrentColor as a new colour. Any other tag selects
        /// that colour and shows it in the picker.
        /// </summary>
        private void btnCustomColor_Click(object sender, RoutedEventArgs e)
        {
            int sel = Convert.ToInt32((sender as Button).Tag);
            if (-1 == sel)
            {
                ColorChanged(CurrentColor, ColorChangeCause.AddCustomColor);
            }
            else
            {
                _currentColorId = sel;
                ColorChanged(_obscCustomColor[_currentColorId], ColorChangeCause.SelectCustomColor);
            }
        }

        /// <summary>
        /// Right-clicking a colour selects it and opens a one-entry Delete menu at the cursor. The
        /// first colour (Tag 0) is never offered for deletion.
        /// </summary>
        private void btn_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            int sel = Convert.ToInt32((sender as Button).Tag);
            _currentColorId = sel;
            if (sel == 0)
            {
                return;
            }
            SetCustomColorButtonState(sel);

            Window wd = Window.GetWindow(this);

            //point.X Left
            //point.Y Top
            BelteTor.Win32.POINT p = new BelteTor.Win32.POINT();
            // GetCursorPos returns physical pixels, while the dialog is placed in WPF units of
            // 1/96 inch. At 144 DPI, for example, a cursor at X 1499 becomes (1499 + 1) * 96 / 144
            // = 1000. DpiX is used for both axes.
            BelteTor.Win32.GetCursorPos(out p);

            System.Windows.Point point = new System.Windows.Point();
            point.X = p.X + 1;
            point.Y = p.Y;
            float threshold;
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                threshold = graphics.DpiX;
            }
            point.X = point.X * 96 / threshold;
            point.Y = point.Y * 96 / threshold;
            Dictionary<int, string> colorDict = new Dictionary<int, string>();
            colorDict.Add(sel, LangLibrary.Language.GetText(LangKey.Delete));
            ContextMenuDlg ctxMenu = new ContextMenuDlg(point, colorDict, 130);
            ctxMenu.ShowInTaskbar = false;
            ctxMenu.ButtonClick = new ContextMenuDlg.ButtonClickEvent(btnDeleteCustomColor_Click);
            ctxMenu.Show();
        }

        /// <summary>
        /// Removes the colour at the tag's index. If that was the last position, the selection
        /// steps back one: deleting index 2 of three colours leaves two and selects index 1. The
        /// remaining list is then saved.
        /// </summary>
        public void btnDeleteCustomColor_Click(object sender, RoutedEventArgs e)
        {
            int sel = Convert.ToInt32((sender as Button).Tag);
            if (0 <= sel)
            {
                _obscCustomColor.RemoveAt(sel);
                _currentColorId = sel;
                if (_currentColorId == _obscCustomColor.Count)
                {
                    _currentColorId--;
                }
                ColorChanged(_obscCustomColor[_currentColorId], ColorChangeCause.DeleteCustomColor);
            }
        }

        /// <summary>
        /// Packs each three bytes into one RGB colour and ignores a trailing group shorter than
        /// three. For example, [r, g, b, r, g, b, x] gives two colours, and an empty list gives an
        /// empty collection.
        /// </summary>
        private ObservableCollection<Color> ColorByteToCollection(List<byte> _colorList)
        {
            ObservableCollection<Color> ledColorList = new ObservableCollection<Color>();
            int i = 0;
            foreach (byte item in _colorList)
            {
                if ((i % 3 == 0) && (_colorList.Count - i) >= 3)
                {
                    Color color = Color.FromRgb(_colorList[i], _colorList[i + 1], _colorList[i + 2]);
                    ledColorList.Add(color);
                }
                i++;
            }
            return ledColorList;
        }

        /// <summary>
        /// Reverse of ColorByteToCollection: the region's ColorList is rewritten as R, G, B for
        /// each colour, and the effect is sent with the region's current effect, flag and speed.
        /// Returns false when _currentLed is null, otherwise the result of SetLedEffect.
        /// </summary>
        private bool SaveColorToDevice(ObservableCollection<Color> listColor, bool setCmd = true)
        {
            bool result = false;
            ProfileLedParam ledParam = _currentProfile.LedParams[_currentRegionId];
            if (_currentLed != null && ledParam != null)
            {
                ledParam.ColorList.Clear();
                foreach (Color item in listColor)
                {
                    ledParam.ColorList.Add(item.R);
                    ledParam.ColorList.Add(item.G);
                    ledParam.ColorList.Add(item.B);
                }
                result = _currentLed.SetLedEffect(ledParam.RegionId, ledParam.ActiveEffect, ledParam.Flag, ledParam.Speed, ledParam.ColorList, setCmd);
            }
            return result;
        }

        /// <summary>
        /// Creates one button per colour, with Tag set to its index. _obscCustomColor must hold at
        /// least count colours, because each button is painted from it. A count of 0 leaves wpColor
        /// empty.
        /// </summary>
        private void GenerateCustomColorButton(byte effect, int count)
        {
            wpColor.Children.Clear();
            _currenCustomButton = null;
            if (count == 0)
            {
                return;
            }
            for (int i = 0; i < count; i++)
            {
                Button btn = new Button();
                btn.Style = (Style)FindResource("LedCustomColorButtonStyle");
                btn.Tag = i;
                btn.Click += btnCustomColor_Click;
                btn.MouseRightButtonDown += btn_MouseRightButtonDown;
                btn.Background = new SolidColorBrush(_obscCustomColor[i]);
                wpColor.Children.Add(btn);
            }
            // The add button (Tag -1) appears only for the SelfDefine and MergeHorse effects while
            // fewer than two colours exist. It is always the last child.
            if ((effect == (byte)KeyboardColorWayIndex.SelfDefine && count < 2) || (effect == (byte)KeyboardColorWayIndex.MergeHorse && count < 2))
            {
                Button btnAdd = new Button();
                btnAdd.Style = (Style)FindResource("LedCustomColorAddButtonStyle");
                btnAdd.Tag = -1;
                btnAdd.Click += btnCustomColor_Click;
                btnAdd.Background = new SolidColorBrush(Global.COLOR_THEME);
                wpColor.Children.Add(btnAdd);
            }
        }

        /// <summary>
        /// Highlights the button whose Tag matches selectedId and remembers it for the picker
        /// preview. The loop stops at the add button, which is always last.
        /// </summary>
        private void SetCustomColorButtonState(int selectedId)
        {
            _currenCustomButton = null;
            foreach (Button item in wpColor.Children)
            {
                int sel = Convert.ToInt32(item.Tag);
                if (-1 == sel)
                {
                    break;
                }
                if (sel == selectedId)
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
        /// Every colour edit ends here, and the cause decides the steps. Swatch and picker edits
        /// replace the selected colour and save; a swatch also updates the picker. Selecting a
        /// colour only changes the highlight and the picker, and is not saved. Add and delete
        /// rebuild the buttons before saving.
        /// </summary>
        private void ColorChanged(Color color, ColorChangeCause cause, bool setCmd = true)
        {
            if (ColorChangeCause.ClickColorBlock == cause)
            {
                SetSelectedCustomColor(color, _currentColorId);
                SaveColorToDevice(_obscCustomColor, setCmd);
                _pageColorPicker.SetColor(color);
            }
            else if (ColorChangeCause.PickColor == cause)
            {
                SetSelectedCustomColor(color, _currentColorId);
                SaveColorToDevice(_obscCustomColor, setCmd);
            }
            else if (ColorChangeCause.SelectCustomColor == cause)
            {
                SetCustomColorButtonState(_currentColorId);
                _pageColorPicker.SetColor(color);
            }
            else if (ColorChangeCause.AddCustomColor == cause)
            {
                // The new colour is selected before SetCustomColorSelectMode clamps the index and
                // rebuilds the buttons.
                _obscCustomColor.Add(color);
                _currentColorId = _obscCustomColor.Count - 1;
                SetCustomColorSelectMode();
                SaveColorToDevice(_obscCustomColor, setCmd);
            }
            else if (ColorChangeCause.DeleteCustomColor == cause)
            {
                SetCustomColorSelectMode();
                SaveColorToDevice(_obscCustomColor, setCmd);
                _pageColorPicker.SetColor(color);
            }
        }

        /// <summary>
        /// Replaces the colour at colorId in place, using remove, append and move. For example,
        /// with three colours and colorId 1: RemoveAt(1), then Add puts the new colour at index 2,
        /// and Move(2, 1) puts it back at 1. An out-of-range colorId changes nothing.
        /// </summary>
        private void SetSelectedCustomColor(Color color, int colorId)
        {
            int count = _obscCustomColor.Count;
            if (count > 0 && colorId < count)
            {
                if (_obscCustomColor[colorId] != color)
                {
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
        /// The preset's colour is read back from the swatch's background brush.
        /// </summary>
        private void btnColorBlock_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            Color color = ((SolidColorBrush)btn.Background).Color;
            ColorChanged(color, ColorChangeCause.ClickColorBlock);
        }

        /// <summary>
        /// The XAML Tags hold the strings "True" and "False", which Convert.ToBoolean turns into
        /// front or side.
        /// </summary>
        private void btnFrontSide_Click(Object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            SetFrontSideButtonState(Convert.ToBoolean(btn.Tag));
        }

        /// <summary>
        /// The chosen button is disabled and drawn in the theme colour, and the other is enabled,
        /// so exactly one side shows as active. The choice is then passed to the effect page.
        /// </summary>
        private void SetFrontSideButtonState(bool bFront)
        {
            if (bFront)
            {
                btnFront.Background = new SolidColorBrush(Global.COLOR_THEME);
                btnFront.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);

                btnSide.Background = new SolidColorBrush(Color.FromRgb(33, 33, 33));
                btnSide.Foreground = new SolidColorBrush(Color.FromRgb(255, 255, 255));

                btnFront.IsEnabled = false;
                btnSide.IsEnabled = true;
            }
            else
            {
                btnFront.Background = new SolidColorBrush(Color.FromRgb(33, 33, 33));
                btnFront.Foreground = new SolidColorBrush(Color.FromRgb(255, 255, 255));

                btnSide.Background = new SolidColorBrush(Global.COLOR_THEME);
                btnSide.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);

                btnFront.IsEnabled = true;
                btnSide.IsEnabled = false;
            }
            if (_pageLedEffect != null)
            {
                _pageLedEffect.SetFrontSide(bFront);
            }
        }

        /// <summary>
        /// Returns 1 only for DigitalFlicker and -1 for every other effect. Callers treat -1 as the
        /// case where the colour controls are disabled.
        /// </summary>
        private int IsNotSupportCustomColor(byte effect)
        {
            int mode = -1;

            if (effect == (byte)KeyboardColorWayIndex1.DigitalFlicker)
            {
                mode = 1;
            }
            return mode;
        }

        /// <summary>
        /// WaterWave always shows a single colour button, however many colours are stored. Other
        /// effects keep count.
        /// </summary>
        private int CheckCustomColorCount(byte effect, int count)
        {
            if (effect == (byte)KeyboardColorWayIndex.WaterWave)
            {
                count = 1;
            }
            return count;
        }

        #region 事件处理

        /// <summary>
        /// Drag scrolling: while the left button is held, the horizontal distance from the press
        /// point is added to the current offset on each move event. For example, pressing at X 200
        /// and moving to 180 scrolls right by 20.
        /// </summary>
        private void UIElement_OnMouseMove(object sender, MouseEventArgs e)
        {
            var element = sender as System.Windows.Controls.Frame;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                double x;
                Point p = e.MouseDevice.GetPosition(element);
                x = _clickPoint.X - p.X;
                scvLedEffect.ScrollToHorizontalOffset(scvLedEffect.HorizontalOffset + x);
            }
        }

        /// <summary>
        /// Records the press point that UIElement_OnMouseMove measures from.
        /// </summary>
        private void Content_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _clickPoint = e.GetPosition((System.Windows.Controls.Frame)sender);
        }

        private void Content_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }
        #endregion


        private void btnExtand_Click(object sender, RoutedEventArgs e)
        {
            ShowCustomColorParam();
        }

        /// <summary>
        /// Hovering over btnShowColorParam opens the colour column, just as clicking btnExtand
        /// does.
        /// </summary>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            ShowCustomColorParam();
        }

        public void KbModeChanged(int mode)
        {
            ModeChanged(mode);
        }

        /// <summary>
        /// Mode 0x02 shows the gdDisable overlay and grows row 1 to 45. Any other mode hides the
        /// overlay and shrinks the row to 0. When isAnimation is false, the height is set at once.
        /// </summary>
        public void ModeChanged(int mode, bool isAnimation = true)
        {
            gdDisable.Visibility = (mode == 0x02 ? Visibility.Visible : Visibility.Hidden);
            if (isAnimation)
            {
                AnimationEffect.GridColumnHeightScale(gdMain.RowDefinitions[1], mode == 0x02 ? 45 : 0, 100, GridColumnHeightScale_Completed);

            }
            else
            {
                gdMain.RowDefinitions[1].Height = new GridLength(mode == 0x02 ? 45 : 0);
            }
        }

        /// <summary>
        /// Detaches itself from the clock and writes the animation's To value onto the row, so the
        /// row keeps its final height as a plain value.
        /// </summary>
        public void GridColumnHeightScale_Completed(object sender, EventArgs e)
        {
            if (sender is System.Windows.Media.Animation.ClockGroup)
            {
                ((System.Windows.Media.Animation.ClockGroup)sender).Completed -= new EventHandler(this.GridColumnHeightScale_Completed);
                GridLengthAnimation animation = (GridLengthAnimation)(((System.Windows.Media.Animation.ClockGroup)sender).Children[0].Timeline);
                RowDefinition targetColumn = (RowDefinition)(System.Windows.Media.Animation.Storyboard.GetTarget(animation));
                targetColumn.Height = animation.To;
            }
        }
    }
}
