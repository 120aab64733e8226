/*
 * A WPF page for viewing and changing a keyboard's key travel settings: the global trigger stroke,
 * press and release stroke, per-key single-trigger travel, quick-trigger keys, a competitive flag
 * and a game-profile recommendation. InitPage casts the device and fills the sliders through
 * InitController. It then shows a PageVirtualKeyboardOHID in frameKeyStroke, and that page is
 * rebuilt after each change so the key view matches the device. Slider mouse-up handlers scale
 * millimetre values into KeySensitivities bytes, push them with SetDeviceSensitivity and persist
 * with SaveProfiles. Single-key and quick-trigger editing show a modeless dialog only when the
 * virtual keyboard page invokes a callback, and the dialog's Closed handler gathers the selection
 * and writes it. Event subscriptions added on Loaded are removed on Unloaded.
 */
using BelteTor;
using CaldeLor.Pages.PageHy;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using UiLibrary;
using System.Windows.Media.Animation;
using CaldeLor.WpfWindows;
using LangLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageStrokeHy.xaml 的交互逻辑
    /// </summary>
    public partial class PageStrokeHyOHID : PageStroke
    {
        /// <summary>
        /// Set with an `as` cast, so it is null when the device is not a HyOHIDDevice.
        /// Competitive-flag and profile-switch calls go through it without a null check.
        /// </summary>
        private HyOHIDDevice _hyDevice;
        /// <summary>
        /// Same device cast to HyOHIDKeyboard in InitPage. Nearly every handler dereferences it
        /// directly, so the page expects that type.
        /// </summary>
        private HyOHIDKeyboard _keyboard;
        /// <summary>
        /// False until InitController has assigned the initial slider values. The ValueChanged
        /// handlers show the over-3 mm travel tips only while this is true.
        /// </summary>
        private bool _isManual;
        private PageHy.PageGameRecommend _gameProfilePage;
        private PageVirtualKeyboardOHID _currentKeyboard;
        /// <summary>
        /// CheckSingTriggerKeys, QuickTriggerKeys and BackUpTriggerKeys are public because the
        /// virtual keyboard page and the dialogs receive this page. Each is replaced with an empty
        /// list before a selection round and read back afterwards.
        /// </summary>
        public List<byte> CheckSingTriggerKeys;
        public List<byte> QuickTriggerKeys;
        public List<byte> BackUpTriggerKeys;
        /// <summary>
        /// Travel in millimetres. SaveSingleKeyTriggerTravel compares it with Dt_dB * 0.02 and
        /// converts it back to a byte with / 0.02.
        /// </summary>
        public double SingTriggerTravel;
        private PageHy.SetSingleKeyDlgOHID _singleKeyDlg;
        private PageHy.SetQuickTriggerStrokeDlgOHID _quickTriggerStrokeDlg;
        /// <summary>
        /// Key names from GetAllChangeKeyString. SingleKeyStringShow joins them into
        /// tbkNotIncludedKeys.
        /// </summary>
        private List<string> _unIncluedKeys;

        /// <summary>
        /// InitializeComponent must run before InitPage, which touches named controls. _hyDevice
        /// must be set first as well, because InitController calls GetCompetitiveFlag on it.
        /// </summary>
        public PageStrokeHyOHID(MainWindow mainWindow, DeviceBase device) : base()
        {
            InitializeComponent();
            _hyDevice = device as HyOHIDDevice;
            _isManual = false;
            InitPage(mainWindow, device);
            Loaded += PageStrokeHy_Loaded;
            Unloaded += PageStrokeHy_Unloaded;
        }

        /// <summary>
        /// Typed view of the base field _mainWnd, which InitPage assigns.
        /// </summary>
        private MainWindow _mainWindow { get => _mainWnd as MainWindow; }

        /// <summary>
        /// Language and theme are reapplied on every load, and the subscriptions made here are
        /// undone in PageStrokeHy_Unloaded. Because of this pairing, a page that is unloaded and
        /// loaded again keeps a single handler per event.
        /// </summary>
        void PageStrokeHy_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageChanged();
            ThemeChanged();
            MainWindow.HyDeviceTravelModeChanged += DeviceParamChanged;
            Global.ThemeChanged += ThemeChanged;
            Global.LanguageChanged += LanguageChanged;
            SingleKeyStringShow(_unIncluedKeys);

            if (fm != null)
            {
                fm.ProfileSelectedChanged += ProfileSelectedChanged;
            }
        }

        /// <summary>
        /// Closing any open dialog raises its Closed handler, which clears the matching field and
        /// rebuilds the virtual keyboard view.
        /// </summary>
        void PageStrokeHy_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.ThemeChanged -= ThemeChanged;
            Global.LanguageChanged -= LanguageChanged;
            MainWindow.HyDeviceTravelModeChanged -= DeviceParamChanged;
            if (fm != null)
            {
                fm.ProfileSelectedChanged -= ProfileSelectedChanged;
            }
            if (_singleKeyDlg != null)
            {
                _singleKeyDlg.Close();
            }
            if (_quickTriggerStrokeDlg != null)
            {
                _quickTriggerStrokeDlg.Close();
            }
        }

        protected void frameKeyStroke_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Every rebuild in this page calls Navigate with a new instance, which is
            // NavigationMode.New. Cancelling the other modes stops journal back, forward or
            // refresh navigation from replacing the current virtual keyboard page.
            if (e.NavigationMode != NavigationMode.New)
                e.Cancel = true;   //  Will maintain the same content
        }

        /// <summary>
        /// Reloads layout, changed-key names and sensitivity from the device, then refreshes the
        /// sliders and rebuilds the view in Normal mode. The profile ids passed in are not used.
        /// The handler may run off the UI thread, so all control work is marshalled through a
        /// dispatcher.
        /// </summary>
        private void ProfileSelectedChanged(byte profileID, int selectedId, int oldId)
        {
            if (fm is HyOHIDKeyboard hyKbd)
            {
                hyKbd.ReadLayoutInfo(ref hyKbd.HyKeyParams);
                _unIncluedKeys = _keyboard.GetAllChangeKeyString();
                hyKbd.GetDeviceSensitivity();
                hyKbd.GetDeviceSensitivity();
                // InitController sets control properties, so it runs on this page's dispatcher.
                // Invoke blocks until it is done, so the view rebuild below sees the refreshed
                // state.
                Dispatcher.Invoke(() =>
                {
                    InitController();
                });
                Open_Type = PageStroke.OpenType.Normal;
                // Both branches do the same work. When the caller is already on the application UI
                // thread it runs directly, otherwise Invoke runs it there and waits.
                if (Application.Current.Dispatcher.CheckAccess())
                {
                    _currentKeyboard = new PageVirtualKeyboardOHID(hyKbd, (int)Open_Type, this);
                    frameKeyStroke.Navigate(_currentKeyboard);
                    SingleKeyStringShow(_unIncluedKeys);
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        _currentKeyboard = new PageVirtualKeyboardOHID(hyKbd, (int)Open_Type, this);
                        frameKeyStroke.Navigate(_currentKeyboard);
                        SingleKeyStringShow(_unIncluedKeys);
                    });
                }
            }
        }

        /// <summary>
        /// The mapping is inverted: a value of 1 selects TravelMode 0 and a value of 0 selects
        /// TravelMode 1. Any other value changes nothing.
        /// </summary>
        public void DeviceParamChanged(byte value)
        {
            if (value == 1)
            {
                chkbModeShow.IsChecked = false;
                _keyboard.TravelMode = 0;
                // Same colour scheme as ThemeChanged. The active label uses COLOR_THEME in dark
                // mode and COLOR_SECONDARY otherwise, and the inactive label uses COLOR_GRAY in
                // both themes.
                tbkNormalModeShow.Foreground = (Global.theme.Mode == ThemeColorIndex.Dark) ? new SolidColorBrush(Global.COLOR_THEME) : new SolidColorBrush(Global.COLOR_SECONDARY);
                tbkTravelModeShow.Foreground = (Global.theme.Mode == ThemeColorIndex.Dark) ? new SolidColorBrush(Global.COLOR_GRAY) : new SolidColorBrush(Global.COLOR_GRAY);
            }
            else if (value == 0)
            {
                chkbModeShow.IsChecked = true;
                _keyboard.TravelMode = 1;
                tbkNormalModeShow.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                tbkTravelModeShow.Foreground = new SolidColorBrush(Global.COLOR_THEME);
                // These two assignments run after the plain colours above, so they decide the
                // final label colours.
                tbkNormalModeShow.Foreground = (Global.theme.Mode == ThemeColorIndex.Dark) ? new SolidColorBrush(Global.COLOR_GRAY) : new SolidColorBrush(Global.COLOR_GRAY);
                tbkTravelModeShow.Foreground = (Global.theme.Mode == ThemeColorIndex.Dark) ? new SolidColorBrush(Global.COLOR_THEME) : new SolidColorBrush(Global.COLOR_SECONDARY);
            }
        }

        private void InitPage(MainWindow mainWindow, DeviceBase device)
        {
            // fm and _mainWnd are base-class fields. They must be set before InitController and
            // before the virtual keyboard page is built, because both read them.
            _keyboard = device as HyOHIDKeyboard;
            _mainWnd = mainWindow;
            fm = device;
            _ = fm.CurrentProfile.LedParams[0];

            InitController();

            // The virtual keyboard view is created only when the device is a HyOHIDDevice. The
            // pattern variable is not read.
            if (fm is HyOHIDDevice mch)
            {
                _currentKeyboard = new PageVirtualKeyboardOHID(fm, (int)Open_Type, this);
                frameKeyStroke.Navigate(_currentKeyboard);
            }
        }

        /// <summary>
        /// 初始化行程信息
        /// </summary>
        public void InitController()
        {
            // Minimum and Maximum are set before Value because a WPF Slider coerces Value into its
            // current range. Each travel array holds the minimum at index 0 and the maximum at
            // index 1.
            sldStroke.TickFrequency = sldPressStroke.TickFrequency = sldReleaseStroke.TickFrequency = 0.1;
            sldStroke.Minimum = _keyboard.TravelArray[0];
            sldPressStroke.Minimum = _keyboard.PressTravel[0];
            sldReleaseStroke.Minimum = _keyboard.ReleaseTravel[0];
            sldStroke.Maximum = _keyboard.TravelArray[1];
            sldPressStroke.Maximum = _keyboard.PressTravel[1];
            sldReleaseStroke.Maximum = _keyboard.ReleaseTravel[1];
            _unIncluedKeys = _keyboard.GetAllChangeKeyString();
            // Two byte scales are used: sldStroke shows Dt_dB in 0.02 mm steps (100 gives 2.0 mm),
            // and the press and release sliders show tenths of a millimetre (20 gives 2.0 mm).
            sldStroke.Value = _keyboard.KeySensitivities.Dt_dB * 0.02;
            sldPressStroke.Value = _keyboard.KeySensitivities.Dt_dB / 10d;
            sldReleaseStroke.Value = _keyboard.KeySensitivities.Dt_RdB / 10d;
            chkbModeShow.IsChecked = _keyboard.TravelMode == 1;
            _isManual = true;
            // The device's competitive flag chooses which of the two grids is visible.
            ckbCompetitiveMode.IsChecked = _hyDevice.GetCompetitiveFlag();
            if (ckbCompetitiveMode.IsChecked.Value)
            {
                gdGameRecomendHidden.Visibility = Visibility.Hidden;
                gdGameHidden.Visibility = Visibility.Visible;
            }
            else
            {
                // Only the in-memory game type is changed here. Nothing is sent to the device,
                // unlike ckbCompetitiveMode_Click, which calls SetGameMode.
                _keyboard.HyTravelProfileParam.GmType = ProfileType.PT_Simvalley;
                gdGameHidden.Visibility = Visibility.Hidden;
                gdGameRecomendHidden.Visibility = Visibility.Visible;
            }

            // The quick-trigger checkbox always starts checked, with its panel and button visible.
            ckbQuickTrigger.IsChecked = true;
            gdTravelSet.Visibility = Visibility.Visible;
            btnSetQuickTrigger.Visibility = Visibility.Visible;

            // The recommendation page is built from the current GmType, so it must come after the
            // competitive branch that may reset that type.
            var gameProfilePage = new PageHy.PageGameRecommend(fm, _keyboard.HyTravelProfileParam.GmType, this);
            frameGameRecommend.Navigate(gameProfilePage);
            _gameProfilePage = gameProfilePage;
        }

        /// <summary>
        /// 设置最大行程时轴位置改变
        /// </summary>
        /// <param name="slider"></param>
        /// <param name="image"></param>
        public void ChangeAxisByStroke(Slider slider, Image image)
        {
            // The top offset is 0 at the slider maximum and falls linearly to -38 at zero. For
            // example, half of Maximum gives (0.5 - 1) * 38 = -19, which moves the image up.
            // Maximum must be non-zero.
            double change = (slider.Value / slider.Maximum - 1) * 38;
            image.Margin = new Thickness(20, change, 0, 0);
        }

        public void LanguageChanged()
        {
            //两种语言之间按钮宽度不同
            if (LangLibrary.Language.LangId == LanguageIndex.Chinese)
            {
                // Only Chinese and English set widths. Any other language keeps the widths left by
                // the previous call, and lbNotIncluded.Width changes only in the Chinese branch.
                btnSetQuickTrigger.Width = btnSetPressStroke.Width = 160;
                chkbModeShow.Width = 150;
                lbNotIncluded.Width = 80;
                scvNotIncluded.Margin = new Thickness(-30, 0, 20, 0);
            }
            else if (LangLibrary.Language.LangId == LanguageIndex.English)
            {
                btnSetQuickTrigger.Width = btnSetPressStroke.Width = 180;
                chkbModeShow.Width = 220;
                scvNotIncluded.Margin = new Thickness(0, 0, 20, 0);
            }

            lbSetTrigger.Content = LangLibrary.Language.GetText(LangKey.SetTrigger);
            tbkTrigger.Text = LangLibrary.Language.GetText(LangKey.Trigger);
            lbNotIncluded.Text = LangLibrary.Language.GetText(LangKey.NotIncluded);
            btnSetPressStroke.Content = LangLibrary.Language.GetText(LangKey.SetPressStroke);
            tbkQuickTriggerExplain.Text = LangLibrary.Language.GetText(LangKey.QuickTriggerExplain);
            tbkSensorExplain.Text = LangLibrary.Language.GetText(LangKey.SensorExplain);
            tbkPressStroke.Text = LangLibrary.Language.GetText(LangKey.PressStroke);
            tbkReleaseStroke.Text = LangLibrary.Language.GetText(LangKey.ReleaseStroke);
            btnPressStroke.Content = btnReleaseStroke.Content = LangLibrary.Language.GetText(LangKey.Reset);
            btnSetQuickTrigger.Content = LangLibrary.Language.GetText(LangKey.SetFastTrigger);
            lbCompetitiveMode.Content = LangLibrary.Language.GetText(LangKey.GameProfile);
            tbkCompetitiveModeExplain.Text = LangLibrary.Language.GetText(LangKey.SwitchForExEnjoyment);
            tbkCompetitiveModeTips.Text = LangLibrary.Language.GetText(LangKey.CompeitiveTipsMsg);
            chkbModeShow.Content = LangLibrary.Language.GetText(LangKey.TravelMode);
            chkbModeShow.Tag = LangLibrary.Language.GetText(LangKey.TravelModeExplain);
            tbkModeTitle.Text = LangLibrary.Language.GetText(LangKey.AdaptiveMode);
            // This GetText overload takes two keys and yields a single string for the label.
            tbkNormalModeShow.Text = LangLibrary.Language.GetText(LangKey.TravelMode, LangKey.TriggerMode);
            tbkTravelModeShow.Text = LangLibrary.Language.GetText(LangKey.TheFour, LangKey.TravelSwitch);
            tbkTravelTips.Text = tbkTravelTips2.Text = LangLibrary.Language.GetText(LangKey.TravelTipsMsg);
        }

        private void ThemeChanged()
        {
            // The dark branch ends with return, so the braced block after it runs only for the
            // other themes. The dark theme also makes chkbModeShow ignore clicks, and the light
            // theme re-enables them.
            if (Global.theme.Mode == ThemeColorIndex.Dark)
            {
                chkbModeShow.IsHitTestVisible = false;
                btnSetPressStroke.Background = btnSetQuickTrigger.Background =
                btnPressStroke.Background = btnReleaseStroke.Background = new SolidColorBrush(Color.FromArgb(255, 73, 73, 73));
                lbSetTrigger.Foreground =
                tbkModeTitle.Foreground =
                tbkCompetitiveModeTips.Foreground =
                lbCompetitiveMode.Foreground =
                lbTravelDynamic.Foreground =
                lbStrokeValue.Background =
                sldPressStroke.BorderBrush = sldPressStroke.Background = sldSensitivity.BorderBrush = sldSensitivity.Background = sldReleaseStroke.Background =
                sldStroke.BorderBrush = sldReleaseStroke.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                lbStrokeValue.Foreground = sldPressStroke.Foreground = sldReleaseStroke.Foreground = sldSensitivity.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);

                tbkQuickTriggerExplain.Foreground =
                tbkSensorExplain.Foreground =
                tbkTrigger.Foreground =
                lbNotIncluded.Foreground =
                tbkPressStroke.Foreground =
                tbkReleaseStroke.Foreground =
                btnPressStroke.Foreground =
                btnReleaseStroke.Foreground =
                tbkReleaseStroke.Foreground =
                btnSetQuickTrigger.Foreground =
                tbkSensitivity.Foreground =
                btnSensitivity.Foreground =
                tbkCompetitiveModeExplain.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                
                // The mode labels are coloured from _keyboard.TravelMode, so _keyboard must be set
                // before the first call. Loaded fires after the constructor, so it is.
                tbkNormalModeShow.Foreground = _keyboard.TravelMode == 0 ?
                    new SolidColorBrush(Global.COLOR_THEME)
                    :
                    new SolidColorBrush(Global.COLOR_GRAY);
                
                tbkTravelModeShow.Foreground = _keyboard.TravelMode == 1 ?
                    new SolidColorBrush(Global.COLOR_THEME)
                    :
                    new SolidColorBrush(Global.COLOR_GRAY);
                
                tbkNotIncludedKeys.Foreground = btnSetPressStroke.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                // A translucent black overlay with alpha 64 is used in dark mode, and a light grey
                // with alpha 128 in the other theme.
                gdStrokeSet.Background = new SolidColorBrush(Color.FromArgb(64, 0, 0, 0));
                return;
            };
            {
                chkbModeShow.IsHitTestVisible = true;
                btnSetPressStroke.Background = btnSetQuickTrigger.Background =
                btnPressStroke.Background = btnReleaseStroke.Background = new SolidColorBrush(Color.FromArgb(255, 192, 192, 192));
                tbkModeTitle.Foreground =
                sldStroke.Foreground =
                lbSetTrigger.Foreground =
                lbCompetitiveMode.Foreground =
                lbTravelDynamic.Foreground =
                tbkCompetitiveModeTips.Foreground =
                lbStrokeValue.Background =
                sldPressStroke.BorderBrush = sldReleaseStroke.BorderBrush = sldStroke.BorderBrush = sldSensitivity.BorderBrush =
                sldPressStroke.Background = sldReleaseStroke.Background = sldSensitivity.Background = new SolidColorBrush(Global.COLOR_SECONDARY);
                lbStrokeValue.Foreground =
                sldPressStroke.Foreground = sldReleaseStroke.Foreground = sldSensitivity.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                tbkQuickTriggerExplain.Foreground =
                tbkSensorExplain.Foreground =
                tbkTrigger.Foreground =
                lbNotIncluded.Foreground =
                tbkPressStroke.Foreground =
                tbkReleaseStroke.Foreground =
                btnPressStroke.Foreground =
                btnReleaseStroke.Foreground =
                btnSetQuickTrigger.Foreground =
                tbkSensitivity.Foreground =
                btnSensitivity.Foreground =
                tbkReleaseStroke.Foreground =
                tbkCompetitiveModeExplain.Foreground = new SolidColorBrush(Global.COLOR_BLACK);

                tbkNormalModeShow.Foreground = _keyboard.TravelMode == 0 ?
                    new SolidColorBrush(Global.COLOR_SECONDARY)
                    :
                    new SolidColorBrush(Global.COLOR_GRAY);

                tbkTravelModeShow.Foreground = _keyboard.TravelMode == 1 ?
                    new SolidColorBrush(Global.COLOR_SECONDARY)
                    :
                    new SolidColorBrush(Global.COLOR_GRAY);

                tbkNotIncludedKeys.Foreground = btnSetPressStroke.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                gdStrokeSet.Background = new SolidColorBrush(Color.FromArgb(128, 224, 224, 224));
            };
        }

        /// <summary>
        /// Last value read from sldStroke, shown in lbStrokeValue with one decimal.
        /// </summary>
        private double _strokeSetValue;

        private void sldStroke_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _strokeSetValue = sldStroke.Value;
            lbStrokeValue.Content = string.Format("{0:f1}mm", _strokeSetValue);
            // Above 3 mm the tip is shown and moved down 5 px per 0.1 mm. For example, 3.5 mm
            // gives cou = 5 and a top margin of 60 + 25 = 85.
            if (_strokeSetValue > 3 && _isManual)
            {
                gridVTravelTips.Visibility = Visibility.Visible;
                int cou = (int)(sldStroke.Value * 10 - 30);
                gridVTravelTips.Margin = new Thickness(0, 0 + 60 + cou * 5, -30, 0);
            }
            else
            {
                gridVTravelTips.Visibility = Visibility.Hidden;
            }
            ChangeAxisByStroke(sldStroke, imgAxisTop);
        }

        /// <summary>
        /// The device is written only on mouse release, not on every ValueChanged, so dragging does
        /// not send a stream of updates. The tip is hidden because the drag has ended.
        /// </summary>
        private void sldStroke_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            gridVTravelTips.Visibility = Visibility.Hidden;
            _strokeSetValue = sldStroke.Value;
            lbStrokeValue.Content = string.Format("{0:f1}mm", _strokeSetValue);
            ChangeAxisByStroke(sldStroke, imgAxisTop);
            // This is the inverse of the 0.02 mm scaling in InitController, rounded to the nearest
            // step. For example, 2.0 mm becomes 100.
            _keyboard.KeySensitivities.Dt_dB = (byte)Math.Round(sldStroke.Value / 0.02);
            // SetDeviceSensitivity pushes the new byte and SaveProfiles persists it. The view is
            // then rebuilt so the keys show the new travel.
            _keyboard.SetDeviceSensitivity();
            _keyboard.SaveProfiles();
            Open_Type = PageStroke.OpenType.Normal;
            _currentKeyboard = new PageVirtualKeyboardOHID(fm, (int)Open_Type, this);
            frameKeyStroke.Navigate(_currentKeyboard);
        }

        private void sldPressStroke_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Tag carries the text the slider template displays, formatted to one decimal.
            sldPressStroke.Tag = string.Format("{0:f1}mm", sldPressStroke.Value);
            if (sldPressStroke.Value > 3 && _isManual)
            {
                gridTravelTips.Visibility = Visibility.Visible;
                // The shared tip grid moves right 10 px per 0.1 mm above 3 mm. For example, 3.5 mm
                // gives cou = 5 and a left margin of -75 + 50 = -25, with the top fixed beside the
                // press slider.
                int cou = (int)(sldPressStroke.Value * 10 - 30);
                gridTravelTips.Margin = new Thickness(-75 + cou * 10, -20, 0, 0);
            }
            else
            {
                gridTravelTips.Visibility = Visibility.Hidden;
            }
        }

        private void sldPressStroke_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            gridTravelTips.Visibility = Visibility.Hidden;
            // The byte cast truncates instead of rounding, so 1.25 mm becomes 12.
            _keyboard.KeySensitivities.Dt_dB = (byte)(sldPressStroke.Value * 10);
            _keyboard.SetDeviceSensitivity();
            _keyboard.SaveProfiles();
            HyOHIDKeyboard hyKbd = fm as HyOHIDKeyboard;
            // The layout is reread after the write so the rebuilt virtual keyboard shows per-key
            // values as the device now reports them.
            hyKbd.ReadLayoutInfo(ref hyKbd.HyKeyParams);
            Open_Type = PageStroke.OpenType.Normal;
            _currentKeyboard = new PageVirtualKeyboardOHID(hyKbd, (int)Open_Type, this);
            frameKeyStroke.Navigate(_currentKeyboard);
        }

        private void sldReleaseStroke_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            gridTravelTips.Visibility = Visibility.Hidden;
            // Same flow as the press slider, but the value is written to Dt_RdB.
            _keyboard.KeySensitivities.Dt_RdB = (byte)(sldReleaseStroke.Value * 10);
            _keyboard.SetDeviceSensitivity();
            _keyboard.SaveProfiles();
            HyOHIDKeyboard hyKbd = fm as HyOHIDKeyboard;
            hyKbd.ReadLayoutInfo(ref hyKbd.HyKeyParams);
            Open_Type = PageStroke.OpenType.Normal;
            _currentKeyboard = new PageVirtualKeyboardOHID(hyKbd, (int)Open_Type, this);
            frameKeyStroke.Navigate(_currentKeyboard);
        }

        private void sldReleaseStroke_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            sldReleaseStroke.Tag = string.Format("{0:f1}mm", sldReleaseStroke.Value);
            if (sldReleaseStroke.Value > 3 && _isManual)
            {
                gridTravelTips.Visibility = Visibility.Visible;
                int cou = (int)(sldReleaseStroke.Value * 10 - 30);
                // Uses the same horizontal formula as the press slider, but a top margin of 130
                // places the shared tip beside the release slider.
                gridTravelTips.Margin = new Thickness(-75 + cou * 10, 130, 0, 0);
            }
            else
            {
                gridTravelTips.Visibility = Visibility.Hidden;
            }
        }

        //设置单键触发
        private void btnSetPressStroke_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is not shown here. The SingleTrigger-mode virtual keyboard page receives
            // WaitToShowSetPressStrokeDialog and invokes it when ready, so the dialog can be
            // placed using that page's layout.
            Open_Type = PageStroke.OpenType.SingleTrigger;
            _currentKeyboard = new PageVirtualKeyboardOHID(fm, (int)Open_Type, this, WaitToShowSetPressStrokeDialog);
            frameKeyStroke.Navigate(_currentKeyboard);
        }

        //轻敲控制
        private void WaitToShowSetPressStrokeDialog(object sender, RoutedEventArgs e)
        {
            // The dialog is modeless and owned by the main window. Its start location is set to
            // Manual so the Left and Top values below take effect.
            _singleKeyDlg = new PageHy.SetSingleKeyDlgOHID(_keyboard, this);
            _singleKeyDlg.Owner = _mainWnd;
            _singleKeyDlg.WindowStartupLocation = WindowStartupLocation.Manual;

            // Adds the frame's offset inside the main window to the window's screen origin, giving
            // the frame's top-left in screen coordinates.
            var loc = frameKeyStroke.TransformToAncestor(_mainWnd).Transform(_mainWnd.PointToScreen(new Point(0, 0)));

            // Centres the dialog over the frame. For example, a 900 px frame and a 500 px dialog
            // put it 200 px right of the frame's left edge. The top is taken from the bottom of
            // the virtual keyboard's product image.
            _singleKeyDlg.Left = loc.X + (frameKeyStroke.ActualWidth - _singleKeyDlg.Width) / 2;
            double tp = _currentKeyboard.GetProductImageBottom();
            _singleKeyDlg.Top = tp;

            _singleKeyDlg.Closed += SetSingleKeyDlg_Closed;
            _singleKeyDlg.Show();

            // The overlay stays visible while the dialog is open and is hidden again in
            // SetSingleKeyDlg_Closed.
            gdHiddenView.Visibility = Visibility.Visible;
        }

        //设置单键触发对话框关闭事件
        private void SetSingleKeyDlg_Closed(object sender, EventArgs e)
        {
            var dlg = sender as PageHy.SetSingleKeyDlgOHID;

            gdHiddenView.Visibility = Visibility.Hidden;

            // The list is emptied before the virtual keyboard page gathers checked keys and
            // travel. SaveSingleKeyTriggerTravel then returns early when it is still empty.
            CheckSingTriggerKeys = new List<byte>();
            _currentKeyboard.GetAllCheckKeyAndTravel();

            // Keys are gathered on every close, but they are written only when the dialog reports
            // a positive result.
            if (dlg.DlgResult)
            {
                SaveSingleKeyTriggerTravel();
            }

            // Clearing the field stops PageStrokeHy_Unloaded from calling Close on a dialog that
            // is already closed.
            if (dlg != null)
                _singleKeyDlg = null;

            Open_Type = PageStroke.OpenType.Normal;
            _currentKeyboard = new PageVirtualKeyboardOHID(fm, (int)Open_Type, this);
            frameKeyStroke.Navigate(_currentKeyboard);
        }

        //勾选快轻敲触发
        private void btnSetQuickTrigger_Click(object sender, RoutedEventArgs e)
        {
            Open_Type = PageStroke.OpenType.QuickTrigger;
            // Emptied before the QuickTrigger-mode view is created. CheckNewQuickTrigger later
            // compares it with the keys chosen in the dialog.
            BackUpTriggerKeys = new List<byte>();
            _currentKeyboard = new PageVirtualKeyboardOHID(fm, (int)Open_Type, this, WaitToShowSetQuickTriggerDialog);
            frameKeyStroke.Navigate(_currentKeyboard);
        }

        private void WaitToShowSetQuickTriggerDialog(object sender, RoutedEventArgs e)
        {
            // Placement follows the same steps as the single-key dialog: centred over
            // frameKeyStroke, with the top at the product image bottom.
            _quickTriggerStrokeDlg = new PageHy.SetQuickTriggerStrokeDlgOHID(_currentKeyboard, _hyDevice, this);
            _quickTriggerStrokeDlg.Owner = _mainWnd;
            _quickTriggerStrokeDlg.WindowStartupLocation = WindowStartupLocation.Manual;

            var loc = frameKeyStroke.TransformToAncestor(_mainWnd).Transform(_mainWnd.PointToScreen(new Point(0, 0)));

            _quickTriggerStrokeDlg.Left = loc.X + (frameKeyStroke.ActualWidth - _quickTriggerStrokeDlg.Width) / 2;
            double tp = _currentKeyboard.GetProductImageBottom();
            _quickTriggerStrokeDlg.Top = tp;

            _quickTriggerStrokeDlg.Closed += SetQuickTriggerStrokeDlg_Closed;
            _quickTriggerStrokeDlg.Show();

            gdHiddenView.Visibility = Visibility.Visible;
        }

        private void SetQuickTriggerStrokeDlg_Closed(object sender, EventArgs e)
        {
            gdHiddenView.Visibility = Visibility.Hidden;
            // Keys are gathered and the view returns to Normal mode before the result is checked,
            // so cancelling still restores the normal keyboard view.
            QuickTriggerKeys = new List<byte>();
            _currentKeyboard.GetQuickTriggerKeys();
            Open_Type = PageStroke.OpenType.Normal;
            _currentKeyboard = new PageVirtualKeyboardOHID(fm, (int)Open_Type, this);
            frameKeyStroke.Navigate(_currentKeyboard);

            var dlg = sender as PageHy.SetQuickTriggerStrokeDlgOHID;

            if (dlg.DlgResult)
            {
                CheckNewQuickTrigger();
                // Shift binds tighter than |, so release travel goes to the high byte and press
                // travel to the low byte. For example, press 20 and release 30 give 20 | 7680 =
                // 7700 (0x1E14).
                SaveKeyQuickTrigger(QuickTriggerKeys, dlg.PressTravel | dlg.ReleaseTravel << 8);
                _unIncluedKeys = _keyboard.GetAllChangeKeyString();
                SingleKeyStringShow(_unIncluedKeys);
            }

            if (_quickTriggerStrokeDlg != null)
                _quickTriggerStrokeDlg = null;
        }

        private List<byte> _resetNormalModeKeys = new List<byte>();

        public void CheckNewQuickTrigger()
        {
            // Fills _resetNormalModeKeys with every key in BackUpTriggerKeys that is missing from
            // QuickTriggerKeys. For example, a backup of {1, 2, 3} and a selection of {2} give {1,
            // 3}. A key repeated in the backup is added once per repeat.
            _resetNormalModeKeys.Clear();
            foreach (byte key in BackUpTriggerKeys)
            {
                bool state = false;
                foreach (byte key2 in QuickTriggerKeys)
                {
                    if (key == key2)
                    {
                        state = true;
                        break;
                    }
                }
                if (!state)
                {
                    _resetNormalModeKeys.Add(key);
                }
            }
        }

        private void btnPressStroke_Click(object sender, RoutedEventArgs e)
        {
            // Setting the slider value raises ValueChanged, which updates its Tag. The device
            // receives the default, scaled by ten and truncated, through SetDeviceSensitivity.
            sldPressStroke.Value = _keyboard.DefaultSensitivities[0];
            _keyboard.KeySensitivities.Dt_dB = (byte)(_keyboard.DefaultSensitivities[0] * 10);
            _keyboard.SetDeviceSensitivity();
        }

        private void btnReleaseStroke_Click(object sender, RoutedEventArgs e)
        {
            // Same reset for release travel, using the default at index 1.
            sldReleaseStroke.Value = _keyboard.DefaultSensitivities[1];
            _keyboard.KeySensitivities.Dt_RdB = (byte)(_keyboard.DefaultSensitivities[1] * 10);
            _keyboard.SetDeviceSensitivity();
        }

        public void SaveSingleKeyTriggerTravel()
        {
            // Nothing is written when no keys were checked, or when the chosen travel exactly
            // equals the global stroke Dt_dB * 0.02. The second check is an exact double
            // comparison.
            if (CheckSingTriggerKeys.Count == 0) return;

            if (SingTriggerTravel == (_keyboard.KeySensitivities.Dt_dB * 0.02))
                return;

            List<byte> tList = new List<byte>();
            for (int i = 0; i < CheckSingTriggerKeys.Count; i++)
            {
                tList.Add((byte)Math.Round(SingTriggerTravel / 0.02));
            }
            // The rounded step count is placed in both bytes. For example, 1.0 mm gives 50 and (50
            // << 8) | 50 = 12850.
            short sum = (short)((byte)Math.Round(SingTriggerTravel / 0.02) << 8 | (byte)Math.Round(SingTriggerTravel / 0.02));

            _keyboard.SaveKeysSingleTrigger(CheckSingTriggerKeys, sum);
            // Refreshes the changed-key names so the text block reflects the keys just written.
            _unIncluedKeys = _keyboard.GetAllChangeKeyString();
            SingleKeyStringShow(_unIncluedKeys);
        }

        public void SingleKeyStringShow(List<string> keyStrings)
        {
            // Each name is followed by a space, and an empty list leaves the text empty.
            tbkNotIncludedKeys.Text = "";
            foreach (var keyString in keyStrings)
            {
                tbkNotIncludedKeys.Text += $"{keyString.ToString()} ";
            }
        }

        public void SaveKeyQuickTrigger(List<byte> keys, int travel)
        {
            // Nothing is sent when QuickTriggerKeys is empty. With IsRTTriggerV2 the full packed
            // int goes to SaveRTTrigger. Otherwise it is masked to its low 16 bits and cast to
            // short, so 7700 passes unchanged.
            if (QuickTriggerKeys.Count != 0)
            {
                if (_keyboard.IsRTTriggerV2)
                {
                    _keyboard.SaveRTTrigger(QuickTriggerKeys, travel);
                }
                else
                {
                    short tran = (short)(travel & (0xFFFF));
                    _keyboard.SaveDTTrigger(QuickTriggerKeys, tran);
                }
            }
        }

        private void ckbQuickTrigger_Click(object sender, RoutedEventArgs e)
        {
            // Toggles only visibility. No device call is made.
            if ((sender as CheckBox).IsChecked.Value)
            {
                gdTravelSet.Visibility = Visibility.Visible;
                btnSetQuickTrigger.Visibility = Visibility.Visible;
            }
            else
            {
                gdTravelSet.Visibility = Visibility.Hidden;
                btnSetQuickTrigger.Visibility = Visibility.Hidden;
            }
        }

        public void ResetAllKeyTravel()
        {
            // Clears the shown names, resets per-key single-trigger parameters on the keyboard
            // object, and shows the SingleTrigger-mode view.
            tbkNotIncludedKeys.Text = "";
            _keyboard.ResetAllSingKeyTriggerParam();
            Open_Type = PageStroke.OpenType.SingleTrigger;
            _currentKeyboard = new PageVirtualKeyboardOHID(fm, (int)Open_Type, this);
            frameKeyStroke.Navigate(_currentKeyboard);
        }

        public void ResetSelectedKeyGlobal()
        {
            // Requires a non-empty key selection. The selected keys are returned to the global
            // trigger and the view reopens in QuickTrigger mode.
            if (QuickTriggerKeys != null && QuickTriggerKeys.Count != 0)
            {
                _keyboard.SaveKeysGlobalTrigger(QuickTriggerKeys);
                Open_Type = PageStroke.OpenType.QuickTrigger;
                _currentKeyboard = new PageVirtualKeyboardOHID(fm, (int)Open_Type, this);
                frameKeyStroke.Navigate(_currentKeyboard);
            }
        }

        private void ckbCompetitiveMode_Click(object sender, RoutedEventArgs e)
        {
            //对竞技模式状态进行修改时，需要先切换到PROFILE0
            if (_hyDevice.IsSupportMultiProfiles && _hyDevice.sel_profile_id != 0)
            {
                _hyDevice.SetProfileId(0);
            }
            var checkBox = sender as CheckBox;
            // The flag is written only after the profile switch above.
            _hyDevice.SetCompetitiveFlag(checkBox.IsChecked.Value);
            if (checkBox.IsChecked.Value)
            {
                gdGameRecomendHidden.Visibility = Visibility.Hidden;
                gdGameHidden.Visibility = Visibility.Visible;
            }
            else
            {
                gdGameHidden.Visibility = Visibility.Hidden;
                gdGameRecomendHidden.Visibility = Visibility.Visible;
                // Turning it off applies PT_Simvalley to the device. The recommendation page is
                // then rebuilt from that type, and the layout is reread so the rebuilt key view
                // matches.
                _keyboard.SetGameMode(ProfileType.PT_Simvalley);
                PageHy.PageGameRecommend gameProfilePage = new PageHy.PageGameRecommend(fm, _keyboard.HyTravelProfileParam.GmType, this);
                frameGameRecommend.Navigate(gameProfilePage);
                HyOHIDKeyboard hyKbd = fm as HyOHIDKeyboard;
                hyKbd.ReadLayoutInfo(ref hyKbd.HyKeyParams);
                Open_Type = PageStroke.OpenType.Normal;
                _currentKeyboard = new PageVirtualKeyboardOHID(hyKbd, (int)Open_Type, this);
                frameKeyStroke.Navigate(_currentKeyboard);
            }
        }

        private void btnTip_Click(object sender, RoutedEventArgs e)
        {
            WndImageNotice wnd;
            //教学图
            if (LangLibrary.Language.LangId == LanguageIndex.Chinese)
            {
                var imgUri = Global.ASSEMBLY_RESOURCE("/Images/HyImg/Travel_Intro_Lanberio_CN.png");
                wnd = new WndImageNotice(imgUri);
            }
            else
            {
                var imgUri = Global.ASSEMBLY_RESOURCE("/Images/HyImg/Travel_Intro_Lanberio_EN.png");
                wnd = new WndImageNotice(imgUri);
            }
            
            wnd.ShowInTaskbar = false;
            wnd.Owner = _mainWindow;
            wnd.ShowDialog();
        }

        private void ckbxTravelDynamic_Click(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            _ = checkBox.IsChecked.Value;
        }

        //动态触发的回调(取消动态触发，为线程执行方法)
        public void GetDynamicTravel()
        {
            while (true)
            {

            }
        }

        private void sldSensitivity_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            gridTravelTips.Visibility = Visibility.Hidden;
            // This one slider sets press and release to the same byte. For example, 1.5 mm writes
            // 15 to both Dt_dB and Dt_RdB.
            _keyboard.KeySensitivities.Dt_dB = (byte)(sldSensitivity.Value * 10);
            _keyboard.KeySensitivities.Dt_RdB = (byte)(sldSensitivity.Value * 10);
            _keyboard.SetDeviceSensitivity();
            _keyboard.SaveProfiles();
            HyOHIDKeyboard hyKbd = fm as HyOHIDKeyboard;
            hyKbd.ReadLayoutInfo(ref hyKbd.HyKeyParams);
            Open_Type = PageStroke.OpenType.Normal;
            _currentKeyboard = new PageVirtualKeyboardOHID(hyKbd, (int)Open_Type, this);
            frameKeyStroke.Navigate(_currentKeyboard);
        }

        private void sldSensitivity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            sldSensitivity.Tag = string.Format("{0:f1}mm", sldSensitivity.Value);
            // Same tip placement as the press slider, including the -20 top margin.
            if (sldSensitivity.Value > 3 && _isManual)
            {
                gridTravelTips.Visibility = Visibility.Visible;
                int cou = (int)(sldSensitivity.Value * 10 - 30);
                gridTravelTips.Margin = new Thickness(-75 + cou * 10, -20, 0, 0);
            }
            else
            {
                gridTravelTips.Visibility = Visibility.Hidden;
            }
        }

        private void btnSensitivity_Click(object sender, RoutedEventArgs e)
        {
            // Both press and release are reset from the default at index 0.
            sldSensitivity.Value = _keyboard.DefaultSensitivities[0];
            _keyboard.KeySensitivities.Dt_dB = (byte)(_keyboard.DefaultSensitivities[0] * 10);
            _keyboard.KeySensitivities.Dt_RdB = (byte)(_keyboard.DefaultSensitivities[0] * 10);
            _keyboard.SetDeviceSensitivity();
        }

        /// <summary>
        /// 推荐模式的配置修改同步
        /// </summary>
        /// <param name="type"></param>
        public void SetGameProfileView(ProfileType type)
        {
            // Applies the chosen profile type on the device, rereads the layout and rebuilds the
            // key view in Normal mode so it shows that profile's travel.
            _keyboard.SetGameMode(type);
            HyOHIDKeyboard hyKbd = fm as HyOHIDKeyboard;
            hyKbd.ReadLayoutInfo(ref hyKbd.HyKeyParams);
            Open_Type = PageStroke.OpenType.Normal;
            _currentKeyboard = new PageVirtualKeyboardOHID(hyKbd, (int)Open_Type, this);
            frameKeyStroke.Navigate(_currentKeyboard);
        }
    }
}
