/*
 * Code-behind for a WPF page that sets key travel and trigger distances on a keyboard device and
 * mirrors them on a virtual keyboard shown in frameKeyStroke. Slider values are in millimetres.
 * When a drag ends they are stored in KeySensitivities as tenths of a millimetre in a byte, pushed
 * with SetDeviceSensitivity and saved with SaveProfiles, and then a fresh PageVirtualKeyboard is
 * navigated to in Normal mode so the display reflects the change. The single-key trigger and quick
 * trigger settings run as a cycle: a button rebuilds the keyboard page in a special Open_Type, and
 * a callback on that page opens a modeless dialog. The dialog's Closed handler collects the chosen
 * keys into the public lists, rebuilds the Normal page and saves only when the dialog reports
 * success. Theme, language, profile and travel-mode events are subscribed on Loaded and removed on
 * Unloaded.
 */
using BelteTor;
using CaldeLor.Pages.PageHy;
using CaldeLor.WpfWindows;
using LangLibrary;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using UiLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageStrokeHy.xaml 的交互逻辑
    /// </summary>
    public partial class PageStrokeHy : PageStroke
    {
        /// <summary>
        /// Both _hyDevice and _keyboard are casts of the same device object passed to the
        /// constructor, which InitPage also stores in fm. _hyDevice is used for the competitive
        /// flag, and _keyboard for travel and sensitivity data.
        /// </summary>
        private HyDevice _hyDevice;
        private HyKeyboard _keyboard;
        /// <summary>
        /// Stays false until InitController has seeded the sliders. While it is false, the "more
        /// than 3 mm" tip branches in the ValueChanged handlers stay silent during that initial
        /// seeding.
        /// </summary>
        private bool _isManual;
        /// <summary>
        /// Holds the game recommendation page that InitController puts into frameGameRecommend.
        /// </summary>
        private CaldeLor.Pages.PageHy.PageGameRecommend _gameProfilePage = null;
        /// <summary>
        /// Last value read from sldStroke, in millimetres. It is used only for the value label.
        /// </summary>
        private double _strokeSetValue;
        /// <summary>
        /// The page currently shown in frameKeyStroke. It is replaced by a new instance on every
        /// mode change, so any code that must query the page for its selections has to do so before
        /// replacing it.
        /// </summary>
        private PageVirtualKeyboard _currentKeyboard;
        /// <summary>
        /// Keys that were quick trigger keys before the dialog opened but are not selected
        /// afterwards. CheckNewQuickTrigger fills this list and SaveKeyQuickTrigger sends it back
        /// to normal trigger.
        /// </summary>
        private List<byte> _resetNormalModeKeys = new List<byte>();

        /// <summary>
        /// SetSingleKeyDlg_Closed resets this list to empty just before calling
        /// GetAllCheckKeyAndTravel on the single-trigger page. SaveSingleKeyTriggerTravel reads it
        /// afterwards and returns early when it is empty.
        /// </summary>
        public List<byte> CheckSingTriggerKeys;
        /// <summary>
        /// SetQuickTriggerStrokeDlg_Closed resets this list to empty just before calling
        /// GetQuickTriggerKeys on the quick trigger page. SaveKeyQuickTrigger reads it afterwards.
        /// </summary>
        public List<byte> QuickTriggerKeys;
        /// <summary>
        /// btnSetQuickTrigger_Click resets this list to empty before the quick trigger page is
        /// built. CheckNewQuickTrigger treats its contents as the selection from before the dialog
        /// opened.
        /// </summary>
        public List<byte> BackUpTriggerKeys;
        /// <summary>
        /// Travel in millimetres for the selected single-trigger keys. SaveSingleKeyTriggerTravel
        /// multiplies it by 10 into a byte for each key.
        /// </summary>
        public double SingTriggerTravel;

        /// <summary>
        /// Each dialog field is non-null only while its dialog is open. The Closed handlers set it
        /// back to null, and Unloaded closes any dialog that is still open.
        /// </summary>
        private SetSingleKeyDlg _singleKeyDlg = null;
        private SetQuickTriggerStrokeDlg _quickTriggerStrokeDlg = null;
        /// <summary>
        /// Display strings from GetAllChangeKeyString, refreshed after any change to per-key
        /// settings and rendered by SingleKeyStringShow.
        /// </summary>
        private List<string> _unIncluedKeys;
        /// <summary>
        /// InitPage must run after InitializeComponent because it writes to named controls.
        /// Subscriptions are added in Loaded rather than here so that each time the page enters the
        /// tree it is balanced by a removal in Unloaded.
        /// </summary>
        public PageStrokeHy(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            _hyDevice = device as HyDevice;
            _isManual = false;
            InitPage(mainWindow, device);
            this.Loaded += PageStrokeHy_Loaded;
            this.Unloaded += PageStrokeHy_Unloaded;
        }

        /// <summary>
        /// Cast of the base _mainWnd field. It is null if the window passed in was not a
        /// MainWindow.
        /// </summary>
        private MainWindow _mainWindow
        {
            get { return _mainWnd as MainWindow; }
        }

        /// <summary>
        /// Text and colours are refreshed before subscribing, so a language or theme change made
        /// while the page was unloaded is applied on return. _unIncluedKeys was set by
        /// InitController during construction, so the list exists here.
        /// </summary>
        private void PageStrokeHy_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageChanged();
            ThemeChanged();
            // The event is reached through the MainWindow type, so it is static. Until Unloaded
            // removes the handler, the event holds a reference to this page.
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
        /// Closing an open dialog raises its Closed event, so the matching Closed handler still
        /// runs here. That handler rebuilds the keyboard page and saves if the dialog result is
        /// set.
        /// </summary>
        private void PageStrokeHy_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.ThemeChanged -= ThemeChanged;
            Global.LanguageChanged -= LanguageChanged;
            MainWindow.HyDeviceTravelModeChanged -= DeviceParamChanged;

            if (fm != null)
            {
                fm.ProfileSelectedChanged -= ProfileSelectedChanged;
            }

            if(_singleKeyDlg != null)
            {
                _singleKeyDlg.Close();
                
            }

            if (_quickTriggerStrokeDlg != null)
            {
                _quickTriggerStrokeDlg.Close();
            }
        }

        /// <summary>
        /// Only fresh Navigate calls are allowed to change the frame. Back, forward and refresh
        /// navigations are cancelled so the journal cannot bring back an earlier
        /// PageVirtualKeyboard whose mode no longer matches Open_Type.
        /// </summary>
        protected void frameKeyStroke_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (e.NavigationMode != NavigationMode.New)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// 绑定方案切换事件
        /// </summary>
        /// <param name="profileID"></param>
        /// <param name="selectedId"></param>
        /// <param name="oldId"></param>
        private void ProfileSelectedChanged(byte profileID, int selectedId, int oldId)
        {
            // The parameters are not used. The handler reloads layout data into HyKeyParams for
            // the newly selected profile, recomputes the not-included keys and forces Normal mode.
            // _keyboard and hyKbd are the same object, because both come from the constructor's
            // device.
            if (fm is HyKeyboard hyKbd)
            {
                hyKbd.ReadLayoutInfo(ref hyKbd.HyKeyParams);                           //刷新灵敏度
                _unIncluedKeys = _keyboard.GetAllChangeKeyString();
                Open_Type = OpenType.Normal;
                // The profile event can arrive off the UI thread, so control updates are
                // marshalled through the dispatcher. Invoke is synchronous, so the handler returns
                // only after the frame has been renavigated. Both branches do the same work.
                if (Application.Current.Dispatcher.CheckAccess())                              
                {
                    _currentKeyboard = new PageVirtualKeyboard(hyKbd, (int)Open_Type, this);    //单例快捷键窗口打开时，切换方案更新窗口显示
                    frameKeyStroke.Navigate(_currentKeyboard);
                    SingleKeyStringShow(_unIncluedKeys);                                                    //方案切换时，更新未加入方案的键值
                }
                else
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        _currentKeyboard = new PageVirtualKeyboard(hyKbd, (int)Open_Type, this);    //单例快捷键窗口打开时，切换方案更新窗口显示
                        frameKeyStroke.Navigate(_currentKeyboard);
                        SingleKeyStringShow(_unIncluedKeys);                                                    //方案切换时，更新未加入方案的键值
                    });
            }
        }

        /// <summary>
        /// 游戏模式显示
        /// </summary>
        public void DeviceParamChanged(byte value)
        {
            // The event value maps inversely to TravelMode: 1 gives TravelMode 0 with the checkbox
            // cleared, and 0 gives TravelMode 1 with it checked. Any other value leaves the state
            // and colours untouched.
            if (value == 1)                 //常规快捷键设置
            {
                chkbModeShow.IsChecked = false;
                _keyboard.TravelMode = 0;
                tbkNormalModeShow.Foreground = Global.theme.Mode == ThemeColorIndex.Light ? new SolidColorBrush(Global.COLOR_THEME) : new SolidColorBrush(Global.COLOR_SECONDARY);
                // Both theme branches here yield gray. The highlight goes to the normal-mode label
                // only.
                tbkTravelModeShow.Foreground = Global.theme.Mode == ThemeColorIndex.Light ? new SolidColorBrush(Global.COLOR_GRAY) : new SolidColorBrush(Global.COLOR_GRAY);
            }
            else if (value == 0)             //竞技模式快捷键设置
            {
                chkbModeShow.IsChecked = true;
                _keyboard.TravelMode = 1;
                tbkNormalModeShow.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                tbkTravelModeShow.Foreground = new SolidColorBrush(Global.COLOR_THEME);
                // These final assignments decide the colours in this branch. The normal label ends
                // up gray, and the travel label uses the theme colour in Light mode or the
                // secondary colour otherwise, matching what ThemeChanged computes for TravelMode
                // 1.
                tbkNormalModeShow.Foreground = Global.theme.Mode == ThemeColorIndex.Light ? new SolidColorBrush(Global.COLOR_GRAY) : new SolidColorBrush(Global.COLOR_GRAY);
                tbkTravelModeShow.Foreground = Global.theme.Mode == ThemeColorIndex.Light ? new SolidColorBrush(Global.COLOR_THEME) : new SolidColorBrush(Global.COLOR_SECONDARY);
            }
        }
        private void InitPage(MainWindow mainWindow, DeviceBase device)
        {
            // _keyboard, _mainWnd and fm must be set before InitController, which dereferences
            // _keyboard immediately.
            _keyboard = device as HyKeyboard;
            this._mainWnd = mainWindow;
            fm = device;
            var ledParams = fm.CurrentProfile.LedParams[0];
            
            InitController();

            // The virtual keyboard is created only for an HyDevice. It starts in whatever
            // Open_Type the PageStroke base currently holds.
            if (fm is HyDevice)
            {
                //加载键盘快捷键页面
                _currentKeyboard = new PageVirtualKeyboard(fm, (int)Open_Type, this);
                frameKeyStroke.Navigate(_currentKeyboard);
            }
        }

        /// <summary>
        /// Minimum and Maximum come from index 0 and index 1 of each travel pair. They are set
        /// before Value because a WPF Slider coerces Value into its current range, so seeding first
        /// could clamp against stale bounds. All three sliders start from Dbi divided by 10: for
        /// example, Dbi 15 gives 1.5 mm. Setting each Value raises ValueChanged, which fills the
        /// labels while _isManual is still false.
        /// </summary>
        public void InitController()
        {
            sldStroke.TickFrequency = sldPressStroke.TickFrequency = sldReleaseStroke.TickFrequency= 0.1; //设置变化的频率

            sldStroke.Minimum = _keyboard.TravelArray[0];
            sldPressStroke.Minimum = _keyboard.PressTravel[0];
            sldReleaseStroke.Minimum = _keyboard.ReleaseTravel[0];

            sldStroke.Maximum = _keyboard.TravelArray[1];
            sldPressStroke.Maximum = _keyboard.PressTravel[1];
            sldReleaseStroke.Maximum = _keyboard.ReleaseTravel[1];

            gdTravelSet.Visibility = Visibility.Hidden;
            gdTravelSet.Visibility = Visibility.Visible;

            _unIncluedKeys = _keyboard.GetAllChangeKeyString();

            sldStroke.Value = _keyboard.KeySensitivities.Dbi / 10d;
            sldPressStroke.Value = _keyboard.KeySensitivities.Dbi / 10d;
            sldReleaseStroke.Value = _keyboard.KeySensitivities.Dbi / 10d;
            chkbModeShow.IsChecked = _keyboard.TravelMode == 1;

            _isManual = true;

            // When competitive mode is off, GmType is forced to General before PageGameRecommend
            // is built, so that page opens on the General profile.
            ckbCompetitiveMode.IsChecked = _hyDevice.GetCompetitiveFlag(0);
            if (ckbCompetitiveMode.IsChecked.Value)
            {
                gdGameRecomendHidden.Visibility = Visibility.Hidden;
                gdGameHidden.Visibility = Visibility.Visible;
            }
            else
            {
                _keyboard.HyTravelProfileParam.GmType = ProfileType.General;
                gdGameHidden.Visibility = Visibility.Hidden;
                gdGameRecomendHidden.Visibility = Visibility.Visible;
            }

            // Setting IsChecked from code does not raise Click. gdTravelSet and btnSetQuickTrigger
            // therefore keep their current visibility, and ckbQuickTrigger_Click is not run here.
            ckbQuickTrigger.IsChecked = true;
            CaldeLor.Pages.PageHy.PageGameRecommend gameProfilePage = new CaldeLor.Pages.PageHy.PageGameRecommend(fm, _keyboard.HyTravelProfileParam.GmType, this);
            frameGameRecommend.Navigate(gameProfilePage);
            _gameProfilePage = gameProfilePage;
        }

        #region 参数修改与滑条区
        /// <summary>
        /// The vertical offset is (Value / Maximum − 1) × 38. It is 0 at Maximum and −38 at 0. For
        /// example, Value 2.0 with Maximum 4.0 gives (0.5 − 1) × 38 = −19, so the image sits 19
        /// units higher.
        /// </summary>
        public void ChangeAxisByStroke(Slider slider, Image image)
        {
            double margin = ((slider.Value / slider.Maximum) - 1) * 38;  
            
            image.Margin = new Thickness(20, margin, 0, 0);
        }

        #endregion

        #region 语言与主题
        /// <summary>
        /// Widths and margins change only for Chinese and English. For any other language the last
        /// applied layout stays, and lbNotIncluded.Width is set only in the Chinese branch. The
        /// text assignments below run for every language.
        /// </summary>
        public void LanguageChanged()
        {
            if (LangLibrary.Language.LangId == LanguageIndex.Chinese)
            {
                btnSetQuickTrigger.Width = btnSetPressStroke.Width = 160;
                chkbModeShow.Width = 150;
                lbNotIncluded.Width = 80;
                scvNotIncluded.Margin = new Thickness(-30, 0, 20, 0);
            }
            else if(LangLibrary.Language.LangId == LanguageIndex.English)
            {
                btnSetQuickTrigger.Width = btnSetPressStroke.Width = 180;
                chkbModeShow.Width = 220;
                scvNotIncluded.Margin = new Thickness(0, 0, 20, 0);
            }
            lbSetTrigger.Content = LangLibrary.Language.GetText(LangKey.A_SetTrigger);                                                        //設定触发区间
            tbkTrigger.Text = LangLibrary.Language.GetText(LangKey.A_SetTriggerPoint);                                                      //选中下方按键，支持设定触发区间
            lbNotIncluded.Text = LangLibrary.Language.GetText(LangKey.A_NotIncludedKeys);                                                          //未失效按键：
            btnSetPressStroke.Content = LangLibrary.Language.GetText(LangKey.A_SetTriggerPointButton);                                                    //设置按键触发区间
            tbkQuickTriggerExplain.Text = LangLibrary.Language.GetText(LangKey.A_ClickSetQuickTrigger);                                  //在快捷键设置模式点击按键，可使按键支持两段触发
            tbkSensorExplain.Text = LangLibrary.Language.GetText(LangKey.A_SenorExplain);                                          //调整活塞触发后的可触发行程

            tbkPressStroke.Text = LangLibrary.Language.GetText(LangKey.A_TriggerDistance);                                                     //触发行程
            tbkReleaseStroke.Text = LangLibrary.Language.GetText(LangKey.A_ResetDistance);                                                       //重置行程
            btnPressStroke.Content = LangLibrary.Language.GetText(LangKey.A_RecoveryDefault);                                                     //恢复默认
            btnReleaseStroke.Content = LangLibrary.Language.GetText(LangKey.A_RecoveryDefault);                                                     //恢复默认
            btnSetQuickTrigger.Content = LangLibrary.Language.GetText(LangKey.A_SetQuickTrigger);                                              //快捷键设置
            lbCompetitiveMode.Content = LangLibrary.Language.GetText(LangKey.A_CompetitiveMode);                                                 //极速模式
            tbkCompetitiveModeExplain.Text = LangLibrary.Language.GetText(LangKey.A_GameCompetitive);                                         //游戏竞技模式，所有点击按键均为快捷键模式，快捷键设置关闭
            tbkCompetitiveModeTips.Text = LangLibrary.Language.GetText(LangKey.A_SetSentitive);                             //灵敏度调节，单位为毫米。
            chkbModeShow.Content = LangLibrary.Language.GetText(LangKey.Switch);                                        //点击切换
            chkbModeShow.Tag = LangLibrary.Language.GetText(LangKey.A_GameProfiles);
            tbkModeTitle.Text = LangLibrary.Language.GetText(LangKey.A_SetFunctionKeys);                                                           //功能切换键设置
            tbkNormalModeShow.Text = LangLibrary.Language.GetText(LangKey.Switch, LangKey.FunKeyModEx);
            tbkTravelModeShow.Text = LangLibrary.Language.GetText(LangKey.FunKeyMod, LangKey.TravelModEx);
            tbkTravelTips.Text = tbkTravelTips2.Text = LangLibrary.Language.GetText(LangKey.KeyIsTriggered);
        }

        /// <summary>
        /// Light mode gets its own palette and every other mode falls into the else branch. The two
        /// mode labels are recomputed from _keyboard.TravelMode, which is 0 for normal and 1 for
        /// travel, so a theme change keeps the highlight that DeviceParamChanged chose.
        /// </summary>
        private void ThemeChanged()
        {
            if (Global.theme.Mode == ThemeColorIndex.Light)
            {
                // chkbModeShow stops accepting clicks in Light mode and accepts them again in the
                // other branch.
                chkbModeShow.IsHitTestVisible = false;
                btnSetPressStroke.Background = btnSetQuickTrigger.Background = btnPressStroke.Background = btnReleaseStroke.Background = new SolidColorBrush(Color.FromArgb(255, 73, 73, 73));
                sldPressStroke.BorderBrush = sldPressStroke.Background = sldSensitivity.BorderBrush = sldSensitivity.Background = sldReleaseStroke.Background = sldStroke.BorderBrush = sldReleaseStroke.BorderBrush = lbStrokeValue.Background = lbTravelDynamic.Foreground = lbCompetitiveMode.Foreground = tbkCompetitiveModeTips.Foreground = tbkModeTitle.Foreground = new SolidColorBrush(Global.COLOR_THEME);
                lbSetTrigger.Foreground = sldPressStroke.Foreground = sldReleaseStroke.Foreground = sldSensitivity.Foreground = lbStrokeValue.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                tbkQuickTriggerExplain.Foreground = tbkSensorExplain.Foreground = tbkTrigger.Foreground = lbNotIncluded.Foreground = tbkPressStroke.Foreground = tbkReleaseStroke.Foreground = btnPressStroke.Foreground = btnReleaseStroke.Foreground = tbkReleaseStroke.Foreground = btnSetQuickTrigger.Foreground = tbkSensitivity.Foreground = btnSensitivity.Foreground = tbkCompetitiveModeExplain.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                tbkNormalModeShow.Foreground = _keyboard.TravelMode == 0 ? new SolidColorBrush(Global.COLOR_THEME) : new SolidColorBrush(Global.COLOR_GRAY);
                tbkTravelModeShow.Foreground = _keyboard.TravelMode == 1 ? new SolidColorBrush(Global.COLOR_THEME) : new SolidColorBrush(Global.COLOR_GRAY);
                tbkNotIncludedKeys.Foreground = btnSetPressStroke.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                gdStrokeSet.Background = new SolidColorBrush(Color.FromArgb(64, 0, 0, 0));
            }
            else
            {
                chkbModeShow.IsHitTestVisible = true;
                btnSetPressStroke.Background = btnSetQuickTrigger.Background = btnPressStroke.Background = btnReleaseStroke.Background = new SolidColorBrush(Color.FromArgb(255, 192, 192, 192));
                lbStrokeValue.Background = sldStroke.BorderBrush = sldPressStroke.BorderBrush = sldReleaseStroke.BorderBrush = sldSensitivity.BorderBrush = sldSensitivity.Background = sldPressStroke.Background = sldReleaseStroke.Background = tbkCompetitiveModeTips.Foreground = lbTravelDynamic.Foreground = sldStroke.Foreground = lbSetTrigger.Foreground = lbCompetitiveMode.Foreground = tbkModeTitle.Foreground = sldPressStroke.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                lbStrokeValue.Foreground = sldPressStroke.Foreground = sldReleaseStroke.Foreground = sldSensitivity.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                tbkQuickTriggerExplain.Foreground = tbkSensorExplain.Foreground = tbkTrigger.Foreground = lbNotIncluded.Foreground = tbkPressStroke.Foreground = tbkReleaseStroke.Foreground = tbkCompetitiveModeExplain.Foreground = tbkReleaseStroke.Foreground = tbkSensitivity.Foreground = btnSensitivity.Foreground = btnSetQuickTrigger.Foreground = btnPressStroke.Foreground = btnReleaseStroke.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                tbkNormalModeShow.Foreground = _keyboard.TravelMode == 0 ? new SolidColorBrush(Global.COLOR_SECONDARY) : new SolidColorBrush(Global.COLOR_GRAY);
                tbkTravelModeShow.Foreground = _keyboard.TravelMode == 1 ? new SolidColorBrush(Global.COLOR_SECONDARY) : new SolidColorBrush(Global.COLOR_GRAY);
                tbkNotIncludedKeys.Foreground = btnSetPressStroke.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                gdStrokeSet.Background = new SolidColorBrush(Color.FromArgb(128, 224, 224, 224));
            }
        }
        #endregion
        #region 循迹区操作

        /// <summary>
        /// 滑块数值变化事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sldStroke_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // This handler only previews the value and nothing is sent to the device until the
            // mouse button is released. Above 3 mm the tip is placed using offsize = (int)(v × 10
            // − 30): v 3.5 gives 5 and a top margin of 60 + 25 = 85, and the text shows
            // TravelArray[1] − 0.5 up to TravelArray[1], for example "3.50~4.00mm" when the
            // maximum is 4. The 0.1–0.5 branch does not check _isManual.
            _strokeSetValue = sldStroke.Value;
            lbStrokeValue.Content = string.Format("{0:f1}mm", _strokeSetValue);
            if(_strokeSetValue > 3 && _isManual)
            {
                gridVTravelTips.Visibility = Visibility.Visible;
                int offsize = (int)(sldStroke.Value * 10 - 30);
                tbkTravelTips2.Text = string.Format("{0:f2}~{1:f2}mm{2}", _keyboard.TravelArray[1] - 0.5, _keyboard.TravelArray[1], LangLibrary.Language.GetText(LangKey.Touch_Mis));
                gridVTravelTips.Margin = new Thickness(0, 60 + offsize * 5, -30, 0);
            }
            else if(_strokeSetValue >= 0.1 && _strokeSetValue <= 0.5)
            {
                gridVTravelTips.Visibility = Visibility.Visible;
                // (int) truncates toward zero. For v 0.3 the offset is (int)(−39.4) = −39, so the
                // top margin is 60 − 195 = −135. Values above 0.5 and up to 3 hide the tip.
                int offsize = (int)(sldStroke.Value * 2 - 40);
                tbkTravelTips2.Text = LangLibrary.Language.GetText(LangKey.Unreal_Key);
                gridVTravelTips.Margin = new Thickness(0, 60 + offsize * 5, -30, 0);
            }
            else
            {
                gridVTravelTips.Visibility = Visibility.Hidden;
            }
            ChangeAxisByStroke(sldStroke, imgAxisTop);
        }

        /// <summary>
        /// 滑块状态为普通时，修改被选中的定制键灵敏度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sldStroke_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Runs when any mouse button is released and commits the value. The cast truncates
            // rather than rounds, so 1.58 mm is stored as Dbi 15. The order is: push to the
            // device, save the profiles, then rebuild the Normal keyboard page so it shows the new
            // sensitivity.
            gridVTravelTips.Visibility = Visibility.Hidden;
            _strokeSetValue = sldStroke.Value;
            lbStrokeValue.Content = string.Format("{0:f1}mm", _strokeSetValue);
            ChangeAxisByStroke(sldStroke, imgAxisTop);
            _keyboard.KeySensitivities.Dbi = (byte)(sldStroke.Value * 10);
            _keyboard.SetDeviceSensitivity();
            _keyboard.SaveProfiles();
            Open_Type = OpenType.Normal;
            _currentKeyboard = new PageVirtualKeyboard(fm, (int)Open_Type, this);                 //切换为单例键盘模式
            frameKeyStroke.Navigate(_currentKeyboard);
        }

        /// <summary>
        /// 竞技模式 调节触发行程
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sldPressStroke_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The Tag carries the formatted value text. The press and release sliders share
            // gridTravelTips and position it by its left margin. For v 3.5, offsize is 5 and the
            // left margin is −75 + 50 = −25. For v 0.5, offsize is (int)(1 − 10) = −9 and the left
            // margin is −165.
            sldPressStroke.Tag = string.Format("{0:f1}mm", sldPressStroke.Value);
            if (sldPressStroke.Value > 3 && _isManual)
            {
                gridTravelTips.Visibility = Visibility.Visible;
                int offsize = (int)(sldPressStroke.Value * 10 - 30);
                tbkTravelTips.Text = string.Format("{0:f2}~{1:f2}mm{2}", _keyboard.TravelArray[1] - 0.5, _keyboard.TravelArray[1], LangLibrary.Language.GetText(LangKey.Touch_Mis));
                gridTravelTips.Margin = new Thickness(-75 + offsize * 10, -20, 0, 0);
            }
            else if (sldPressStroke.Value >= 0d && sldPressStroke.Value <= 0.5)
            {
                gridTravelTips.Visibility = Visibility.Visible;
                int offsize = (int)(sldPressStroke.Value * 2 - 10);
                tbkTravelTips.Text = LangLibrary.Language.GetText(LangKey.Unreal_Key);
                gridTravelTips.Margin = new Thickness(-75 + offsize * 10, -20, 0, 0);
            }
            else
            {
                gridTravelTips.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 竞技模式 设置触发行程
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sldPressStroke_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Commits the press distance as Dt_dB, in tenths of a millimetre. ReadLayoutInfo then
            // refreshes HyKeyParams so that the rebuilt Normal page reads the updated values.
            gridTravelTips.Visibility = Visibility.Hidden;
            _keyboard.KeySensitivities.Dt_dB = (byte)(sldPressStroke.Value * 10);
            _keyboard.SetDeviceSensitivity();
            _keyboard.SaveProfiles();
            HyKeyboard hyKbd = fm as HyKeyboard;
            hyKbd.ReadLayoutInfo(ref hyKbd.HyKeyParams);                           //刷新灵敏度
            Open_Type = OpenType.Normal;
            _currentKeyboard = new PageVirtualKeyboard(hyKbd, (int)Open_Type, this);
            frameKeyStroke.Navigate(_currentKeyboard);
        }

        /// <summary>
        /// 竞技模式  设置重置行程
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sldReleaseStroke_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            gridTravelTips.Visibility = Visibility.Hidden;
            // Same commit sequence as the press slider, but writes Dt_RdB.
            _keyboard.KeySensitivities.Dt_RdB = (byte)(sldReleaseStroke.Value * 10);
            _keyboard.SetDeviceSensitivity();
            _keyboard.SaveProfiles();
            HyKeyboard hyKbd = fm as HyKeyboard;
            hyKbd.ReadLayoutInfo(ref hyKbd.HyKeyParams);                           //刷新灵敏度
            Open_Type = OpenType.Normal;
            _currentKeyboard = new PageVirtualKeyboard(hyKbd, (int)Open_Type, this);
            frameKeyStroke.Navigate(_currentKeyboard);
        }

        /// <summary>
        /// 竞技模式 重置行程
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sldReleaseStroke_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Uses the same offsets as the press slider, but with a top margin of 130 so the
            // shared tip appears beside the release slider.
            sldReleaseStroke.Tag = string.Format("{0:f1}mm", sldReleaseStroke.Value);
            if (sldReleaseStroke.Value > 3 && _isManual)
            {
                gridTravelTips.Visibility = Visibility.Visible;
                int offsize = (int)(sldReleaseStroke.Value * 10 - 30);
                tbkTravelTips.Text = string.Format("{0:f2}~{1:f2}mm{2}", _keyboard.TravelArray[1] - 0.5, _keyboard.TravelArray[1], LangLibrary.Language.GetText(LangKey.Touch_Mis));
                gridTravelTips.Margin = new Thickness(-75 + offsize * 10, 130, 0, 0);
            }
            else if (sldReleaseStroke.Value >= 0d && sldReleaseStroke.Value <= 0.5)
            {
                gridTravelTips.Visibility = Visibility.Visible;
                int offsize = (int)(sldReleaseStroke.Value * 2 - 10);
                tbkTravelTips.Text = LangLibrary.Language.GetText(LangKey.Unreal_Key);
                gridTravelTips.Margin = new Thickness(-75 + offsize * 10, 130, 0, 0);
            }
            else
            {
                gridTravelTips.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// The dialog is not opened here. WaitToShowSetPressStrokeDialog is handed to the new
        /// SingleTrigger page, and that method reads the page's product image bottom to place the
        /// dialog.
        /// </summary>
        private void btnSetPressStroke_Click(object sender, RoutedEventArgs e)//设置按键触发区间 出现 蒙版
        {
            Open_Type = OpenType.SingleTrigger;
            _currentKeyboard = new PageVirtualKeyboard(fm, (int)Open_Type, this, WaitToShowSetPressStrokeDialog);
            frameKeyStroke.Navigate(_currentKeyboard);
        }

        /// <summary>
        /// pt is the window's screen origin moved by the frame's offset within the window, which
        /// gives the frame's top-left corner. The dialog is centred horizontally over the frame:
        /// with pt.X 100, a frame width of 800 and a dialog width of 400, Left is 100 + 200 = 300.
        /// Show is modeless, and gdHiddenView stays visible until the Closed handler hides it.
        /// </summary>
        private void WaitToShowSetPressStrokeDialog(object sender, RoutedEventArgs e)
        {
            _singleKeyDlg = new SetSingleKeyDlg(_keyboard, this);
            _singleKeyDlg.Owner = _mainWnd;
            _singleKeyDlg.WindowStartupLocation = WindowStartupLocation.Manual;
            Point pt = frameKeyStroke.TransformToAncestor(_mainWnd).Transform(_mainWnd.PointToScreen(new Point(0, 0)));
            _singleKeyDlg.Left = pt.X + (frameKeyStroke.ActualWidth - _singleKeyDlg.Width) / 2;         //窗口左端坐标
            double bottomHeight = _currentKeyboard.GetProductImageBottom();
            _singleKeyDlg.Top = bottomHeight;
            _singleKeyDlg.Closed += SetSingleKeyDlg_Closed;
            _singleKeyDlg.Show();
            gdHiddenView.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The selections must be read from the SingleTrigger page before _currentKeyboard is
        /// replaced, because the new Normal page is a separate instance. Saving happens only when
        /// DlgResult is true. Setting the field to null stops Unloaded from closing the dialog a
        /// second time.
        /// </summary>
        private void SetSingleKeyDlg_Closed(object sender, EventArgs e)
        {
            SetSingleKeyDlg dlg = sender as SetSingleKeyDlg;
            gdHiddenView.Visibility = Visibility.Hidden;

            CheckSingTriggerKeys = new List<byte>();
            _currentKeyboard.GetAllCheckKeyAndTravel();

            Open_Type = OpenType.Normal;
            _currentKeyboard = new PageVirtualKeyboard(fm, (int)Open_Type, this);
            frameKeyStroke.Navigate(_currentKeyboard);

            if (dlg.DlgResult)
            {
                SaveSingleKeyTriggerTravel();
            }

            if(dlg != null)
            {
                _singleKeyDlg = null;
            }
        }

        /// <summary>
        /// BackUpTriggerKeys is emptied before the QuickTrigger page is built, so the comparison
        /// made after the dialog closes starts from a fresh list.
        /// </summary>
        private void btnSetQuickTrigger_Click(object sender, RoutedEventArgs e)
        {
            Open_Type = OpenType.QuickTrigger;                                                       
            BackUpTriggerKeys = new List<byte>();
            _currentKeyboard = new PageVirtualKeyboard(fm, (int)Open_Type, this, WaitToShowSetQuickTriggerDialog);
            frameKeyStroke.Navigate(_currentKeyboard);
        }

        /// <summary>
        /// This dialog receives the current QuickTrigger page itself. It is placed the same way as
        /// the single-key dialog.
        /// </summary>
        private void WaitToShowSetQuickTriggerDialog(object sender, RoutedEventArgs e)
        {
            _quickTriggerStrokeDlg = new SetQuickTriggerStrokeDlg(_currentKeyboard);
            _quickTriggerStrokeDlg.Owner = _mainWnd;
            _quickTriggerStrokeDlg.WindowStartupLocation = WindowStartupLocation.Manual;
            Point pt = frameKeyStroke.TransformToAncestor(_mainWnd).Transform(_mainWnd.PointToScreen(new Point(0, 0)));
            _quickTriggerStrokeDlg.Left = pt.X + (frameKeyStroke.ActualWidth - _quickTriggerStrokeDlg.Width) / 2;   
            double bottomHeight = _currentKeyboard.GetProductImageBottom();
            _quickTriggerStrokeDlg.Top = bottomHeight;
            _quickTriggerStrokeDlg.Closed += SetQuickTriggerStrokeDlg_Closed;
            _quickTriggerStrokeDlg.Show();
            gdHiddenView.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Keys are collected from the QuickTrigger page before it is replaced. On success,
        /// CheckNewQuickTrigger has to run before SaveKeyQuickTrigger, because it fills
        /// _resetNormalModeKeys, which SaveKeyQuickTrigger consumes.
        /// </summary>
        private void SetQuickTriggerStrokeDlg_Closed(object sender, EventArgs e)
        {
            gdHiddenView.Visibility = Visibility.Hidden;

            QuickTriggerKeys = new List<byte>();
            _currentKeyboard.GetQuickTriggerKeys();

            Open_Type = OpenType.Normal;
            _currentKeyboard = new PageVirtualKeyboard(fm, (int)Open_Type, this);
            frameKeyStroke.Navigate(_currentKeyboard);

            if ((sender as SetQuickTriggerStrokeDlg).DlgResult)
            {
                CheckNewQuickTrigger();
                SaveKeyQuickTrigger();
                _unIncluedKeys = _keyboard.GetAllChangeKeyString();
                SingleKeyStringShow(_unIncluedKeys);
            }

            if(_quickTriggerStrokeDlg != null)
            {
                _quickTriggerStrokeDlg = null;
            }
        }

        /// <summary>
        /// Computes BackUpTriggerKeys minus QuickTriggerKeys with a nested linear scan. For
        /// example, a backup of {4, 5, 6} and a quick list of {5, 7} give {4, 6}. Duplicates in the
        /// backup are added as many times as they appear. The list is cleared first so that
        /// repeated calls do not accumulate.
        /// </summary>
        public void CheckNewQuickTrigger()
        {
            _resetNormalModeKeys.Clear();
            foreach (byte key in BackUpTriggerKeys)         //遍历原键值是否存在被取消设置为单例快捷键的键值
            {
                bool bIsFind = false;
                foreach(byte quickKey in QuickTriggerKeys)
                {
                    if(key == quickKey)
                    {
                        bIsFind = true;
                        break;
                    }
                }

                if(!bIsFind)
                {
                    _resetNormalModeKeys.Add(key);
                }
            }
        }

        #region 恢复默认值
        private void btnPressStroke_Click(object sender, RoutedEventArgs e)
        {
            // Setting Value raises ValueChanged but not the mouse-up commit, so Dt_dB is written
            // here directly: a default of 1.2 becomes 12. Unlike the slider commit, this path does
            // not call SaveProfiles or ReadLayoutInfo. Index 0 of DefaultSensitivities is the
            // press default.
            sldPressStroke.Value = _keyboard.DefaultSensitivities[0];
            _keyboard.KeySensitivities.Dt_dB = (byte)(_keyboard.DefaultSensitivities[0] * 10);
            _keyboard.SetDeviceSensitivity();
        }

        private void btnReleaseStroke_Click(object sender, RoutedEventArgs e)
        {
            // Index 1 of DefaultSensitivities is the release default. It is applied to the device
            // without saving the profiles.
            sldReleaseStroke.Value = _keyboard.DefaultSensitivities[1];
            _keyboard.KeySensitivities.Dt_RdB = (byte)(_keyboard.DefaultSensitivities[1] * 10);
            _keyboard.SetDeviceSensitivity();
        }
        #endregion

        public void SaveSingleKeyTriggerTravel()
        {
            // Nothing is written when no keys were selected, or when the travel equals the global
            // Dbi value in millimetres. That comparison uses exact double equality, for example
            // 1.5 against Dbi 15.
            if (CheckSingTriggerKeys.Count == 0)
                return;

            if (SingTriggerTravel == _keyboard.KeySensitivities.Dbi / 10d)   //没有发生修改，无需保存
                return;

            // Builds a list the same length as CheckSingTriggerKeys, with one value per key. With
            // three keys and a travel of 2.5 it becomes [25, 25, 25]. The layout is reloaded and
            // the not-included keys refreshed before the final SaveProfiles.
            List<byte> sensitivies = new List<byte>();
            for (int i = 0; i < CheckSingTriggerKeys.Count; i++)
            {
                sensitivies.Add((byte)(SingTriggerTravel * 10));
            }
            _keyboard.SaveSingleKeyTriggerParam(CheckSingTriggerKeys, sensitivies);
            _keyboard.ReloadModeLayout();
            _unIncluedKeys = _keyboard.GetAllChangeKeyString();
            SingleKeyStringShow(_unIncluedKeys);
            _keyboard.SaveProfiles();              
        }

        /// <summary>
        /// keyStrings must not be null. Each entry is followed by a space, so ["A", "B"] renders as
        /// "A B ".
        /// </summary>
        public void SingleKeyStringShow(List<string> keyStrings)
        {
            tbkNotIncludedKeys.Text = "";
            foreach (string keystring in keyStrings)
            {
                tbkNotIncludedKeys.Text += keystring.ToString() + ' ';
            }
        }

        /// <summary>
        /// 保存双区触发
        /// </summary>
        public void SaveKeyQuickTrigger()
        {
            // Each key list is sent only when it is non-empty. ReloadModeLayout and SaveProfiles
            // run even when both lists are empty.
            if (QuickTriggerKeys.Count != 0)
            {
                _keyboard.SaveSingleKeyQuickTrigger(QuickTriggerKeys);
            }
            if(_resetNormalModeKeys.Count != 0)
            {
                _keyboard.SaveKeysNormalTrigger(_resetNormalModeKeys);
            }
            _keyboard.ReloadModeLayout();
            _keyboard.SaveProfiles();
        }

        /// <summary>
        /// Hides both the travel settings grid and the quick trigger button together, so the quick
        /// trigger dialog cannot be reached while the box is unchecked.
        /// </summary>
        private void ckbQuickTrigger_Click(object sender, RoutedEventArgs e) //双区触发 隐藏
        {
            var ckb = sender as CheckBox;
            if (ckb.IsChecked.Value)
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

        /// <summary>
        /// Leaves the frame in SingleTrigger mode rather than Normal, and passes no callback, so no
        /// dialog opens. This path does not call SaveProfiles.
        /// </summary>
        public void ResetAllKeyTravel()
        {
            tbkNotIncludedKeys.Text = "";
            _keyboard.ResetAllSingKeyTriggerParam();                            //恢复__所有按键触发区间设置
            _keyboard.ReloadModeLayout();
            Open_Type = OpenType.SingleTrigger;
            _currentKeyboard = new PageVirtualKeyboard(fm, (int)Open_Type, this);
            frameKeyStroke.Navigate(_currentKeyboard);
        }

        /// <summary>
        /// The flag is written to the device before the UI changes. Turning the mode on only swaps
        /// the panels. Turning it off also forces the General profile: it sets GmType, opens a new
        /// recommendation page, applies SetGameMode, reloads the layout and returns to a Normal
        /// keyboard page.
        /// </summary>
        private void ckbCompetitiveMode_Click(object sender, RoutedEventArgs e)
        {
            var chkProfile = sender as CheckBox;
            _hyDevice.SetCompetitiveFlag(0, 0, (bool)chkProfile.IsChecked);
            
            if (chkProfile.IsChecked.Value)
            {
                gdGameRecomendHidden.Visibility = Visibility.Hidden;
                gdGameHidden.Visibility = Visibility.Visible;
                return;
            }

            gdGameHidden.Visibility = Visibility.Hidden;
            gdGameRecomendHidden.Visibility = Visibility.Visible;

            _keyboard.HyTravelProfileParam.GmType = ProfileType.General;
            CaldeLor.Pages.PageHy.PageGameRecommend gameProfilePage = new CaldeLor.Pages.PageHy.PageGameRecommend(fm, _keyboard.HyTravelProfileParam.GmType,this);
            frameGameRecommend.Navigate(gameProfilePage);//设置默认方案

            _keyboard.SetGameMode(ProfileType.General);                      //修改本模块游戏方案参数

            HyKeyboard hyKbd = fm as HyKeyboard;
            hyKbd.ReadLayoutInfo(ref hyKbd.HyKeyParams);                           //刷新灵敏度
            Open_Type = OpenType.Normal;
            _currentKeyboard = new PageVirtualKeyboard(hyKbd, (int)Open_Type, this);
            frameKeyStroke.Navigate(_currentKeyboard);
        }

        private void btnTip_Click(object sender, RoutedEventArgs e)
        {
            WndImageNotice btnSkinDlg;
            // Chinese gets the CN image and every other language falls back to the EN image.
            // ShowDialog blocks until the notice window, owned by the main window, is closed.
            if(LangLibrary.Language.LangId == LanguageIndex.Chinese)
                btnSkinDlg = new WndImageNotice(Global.ASSEMBLY_RESOURCE("/Images/HyImg/Travel_Intro_Lanberio_CN.png"));
            else
                btnSkinDlg = new WndImageNotice(Global.ASSEMBLY_RESOURCE("/Images/HyImg/Travel_Intro_Lanberio_EN.png"));
            btnSkinDlg.ShowInTaskbar = false;
            btnSkinDlg.Owner = _mainWindow;
            btnSkinDlg.ShowDialog();
        }

        private void ckbxTravelDynamic_Click(object sender, RoutedEventArgs e)
        {
            var chkResponse = sender as CheckBox;
            bool bChecked = chkResponse.IsChecked.Value;
        }

        public void GetDynamicTravel()
        {
            while(true)
            {

            }
        }

        /// <summary>
        /// 竞技模式 设置触发行程
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sldSensitivity_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A single slider drives both distances with the same value: 1.5 mm sets both Dt_dB
            // and Dt_RdB to 15. The commit sequence matches the press and release sliders.
            gridTravelTips.Visibility = Visibility.Hidden;
            _keyboard.KeySensitivities.Dt_dB = (byte)(sldSensitivity.Value * 10);
            _keyboard.KeySensitivities.Dt_RdB = (byte)(sldSensitivity.Value * 10);
            _keyboard.SetDeviceSensitivity();
            _keyboard.SaveProfiles();
            HyKeyboard hyKbd = fm as HyKeyboard;
            hyKbd.ReadLayoutInfo(ref hyKbd.HyKeyParams);                           //刷新灵敏度
            Open_Type = OpenType.Normal;
            _currentKeyboard = new PageVirtualKeyboard(hyKbd, (int)Open_Type, this);
            frameKeyStroke.Navigate(_currentKeyboard);
        }

        private void sldSensitivity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            sldSensitivity.Tag = string.Format("{0:f1}mm", sldSensitivity.Value);
            // Only the above-3 mm branch is handled here, and it uses the press slider's offsets.
            // tbkTravelTips.Text is not set in this handler, so the tip keeps whatever text was
            // last assigned.
            if (sldSensitivity.Value > 3 && _isManual)
            {
                gridTravelTips.Visibility = Visibility.Visible;
                int offsize = (int)(sldSensitivity.Value * 10 - 30);
                gridTravelTips.Margin = new Thickness(-75 + offsize * 10, -20, 0, 0);
            }
            else
            {
                gridTravelTips.Visibility = Visibility.Hidden;
            }
        }

        private void btnSensitivity_Click(object sender, RoutedEventArgs e)
        {
            // Both distances are reset from the press default at index 0 and pushed to the device
            // without saving the profiles.
            sldSensitivity.Value = _keyboard.DefaultSensitivities[0];
            _keyboard.KeySensitivities.Dt_dB = (byte)(_keyboard.DefaultSensitivities[0] * 10);
            _keyboard.KeySensitivities.Dt_RdB = (byte)(_keyboard.DefaultSensitivities[0] * 10);
            _keyboard.SetDeviceSensitivity();
        }
        #endregion

        /// <summary>
        /// 游戏方案选择改变后回调
        /// </summary>
        /// <param name="type"></param>
        public void SetGameProfileView(BelteTor.ProfileType type)
        {
            // GmType is set before SetGameMode, which reads it back. ReadLayoutInfo then refreshes
            // HyKeyParams, so the rebuilt Normal keyboard page shows the sensitivities of the
            // chosen game profile.
            _keyboard.HyTravelProfileParam.GmType = type;
            _keyboard.SetGameMode(_keyboard.HyTravelProfileParam.GmType);            //更改轨迹区方案后，刷新轨迹区参数
            _keyboard.ReadLayoutInfo(ref _keyboard.HyKeyParams);                    //刷新灵敏度
            Open_Type = OpenType.Normal;
            _currentKeyboard = new PageVirtualKeyboard(_keyboard, (int)Open_Type, this);
            frameKeyStroke.Navigate(_currentKeyboard);
        }
    }
}
