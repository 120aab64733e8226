/*
 * Shows and toggles one on/off device setting for the current profile. InitPage and SetByProfile
 * read the flag with GetLongDistanceMode, using the current profile's id, into chkbLongDistance. A
 * user click on the box writes the new state back with SetLongDistanceMode. Language, theme and
 * checkbox handlers are attached in Loaded and removed in Unloaded, so the page reacts only while
 * it is in the visual tree. ShowStatus derives the status label from the checkbox, and it runs
 * again after a language change, a profile refresh and a successful write.
 */
using BelteTor;
using System.Windows;
using System.Windows.Controls;

namespace CaldeLor.Pages
{
    public partial class PageLongDistanceModule : PageParamModule
    {
        public PageLongDistanceModule(MainWindow mainWindow, DeviceBase device, bool isMinAble = true)
        {
            InitializeComponent();
            // InitializeComponent must run first because InitPage reads and sets the named
            // controls it creates, such as chkbLongDistance and btnMin.
            InitPage(mainWindow, device, isMinAble);

            Loaded += PageLiftedModule_Loaded;
            Unloaded += PageLiftedModule_Unloaded;
        }

        /// <summary>
        /// 设备
        /// </summary>
        private MainWindow _mainWindow;
        /// <summary>
        /// _currentProfile reads the device's CurrentProfile on every access, so after a profile
        /// switch it yields the new profile rather than one captured at construction.
        /// </summary>
        private DeviceBase _currentDevice;
        protected ProfileBase _currentProfile => _currentDevice.CurrentProfile;

        private void PageLiftedModule_Loaded(object sender, RoutedEventArgs e)
        {
            // Text and colours are applied before subscribing, because the subscriptions only
            // deliver later changes.
            LanguageChanged();
            ThemeChanged();
            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;

            // The checkbox handlers are attached only here, after InitPage has set IsChecked, so
            // the initial read from the device does not trigger a write back.
            chkbLongDistance.Checked += ChkbxLongDistance_CheckeChanged;
            chkbLongDistance.Unchecked += ChkbxLongDistance_CheckeChanged;
        }

        private void PageLiftedModule_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;

            chkbLongDistance.Checked -= ChkbxLongDistance_CheckeChanged;
            chkbLongDistance.Unchecked -= ChkbxLongDistance_CheckeChanged;
        }

        private void InitPage(MainWindow mainWindow, DeviceBase devie, bool isMinAble)
        {
            _mainWindow = mainWindow;
            _currentDevice = devie;

            // isEnabel starts false and is filled through ref; if the call leaves it untouched,
            // the box shows unchecked.
            bool isEnabel = false;
            (_currentDevice as JmDevice).GetLongDistanceMode(_currentProfile.ProfileId, ref isEnabel);
            chkbLongDistance.IsChecked = isEnabel;

            btnMin.Tag = "/Images/Minimized.png";

            btnMin.DataContext = this;
            btnTip.DataContext = this;

            // Hidden, unlike Collapsed, still reserves layout space wherever IsMinSizeAble is
            // used.
            IsMinSizeAble = isMinAble ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// 根据profile来设置显示信息
        /// </summary>
        public override void SetByProfile()
        {
            bool isEnabel = false;
            (_currentDevice as JmDevice).GetLongDistanceMode(_currentProfile.ProfileId, ref isEnabel);
            chkbLongDistance.IsChecked = isEnabel;
            // The status label follows IsChecked only through explicit ShowStatus calls, so it
            // must be refreshed after the box is set here.
            ShowStatus();
        }

        private void LanguageChanged()
        {
            lbTitle.Content = Global.CurrentLang.GetString(LangLibrary.LangIndex.LongDistanceMode);
            btnTip.ToolTip = Global.CurrentLang.GetString(LangLibrary.LangIndex.LongDistanceModeTips);
            // The checkbox carries no text of its own; lbStatus shows its state instead.
            chkbLongDistance.Content = "";

            ShowStatus();
        }

        private void ShowStatus()
        {
            // IsChecked is a nullable bool, so comparing with true makes null show the Disable
            // text as well as false.
            lbStatus.Content = chkbLongDistance.IsChecked == true ?
                Global.CurrentLang.GetString(LangLibrary.LangIndex.Enabled) : Global.CurrentLang.GetString(LangLibrary.LangIndex.Disable);
        }

        private void ThemeChanged()
        {
            if (Global.theme.Mode == UiLibrary.ThemeColorIndex.Dark)
            {
                lbTitle.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_THEME);
                lbStatus.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_WHITE);
                btnTip.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_WHITE);
                // Dark mode gets a dark hex colour string in Tag and a light grey border; every
                // other mode takes the else branch with a light Tag and a dark grey border.
                btnTip.Tag = "#313131";
                btnTip.BorderBrush = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(224, 224, 224));
            }
            else
            {
                lbTitle.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_SECONDARY);
                lbStatus.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_BLACK);
                btnTip.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_BLACK);
                btnTip.Tag = "#F0F0F0";
                btnTip.BorderBrush = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(49, 49, 49));
            }
        }

        private void ChkbxLongDistance_CheckeChanged(object sender, RoutedEventArgs e)
        {
            // The IsFocused guard lets only user interaction reach the device; IsChecked changes
            // made from code while the box lacks focus pass through without a write.
            if (sender is CheckBox chkBox && chkBox.IsFocused)
            {
                JmDevice device = _currentDevice as JmDevice;
                ProfileBase profile = _currentDevice.CurrentProfile;
                if (device != null)
                {
                    bool enable = (chkBox.IsChecked == true);
                    // Nothing below runs unless the device reports success, so on failure the
                    // status label keeps its previous text.
                    if (device.SetLongDistanceMode(profile.ProfileId, enable))
                    {
                        #region 第一次修改弹出温馨提示
                        // The notice appears only when enabling and only if CheckNotificationFlag
                        // returns true for this index; ShowDialog blocks, so the save notification
                        // and status update follow after the dialog closes.
                        if (enable && Global.CheckNotificationFlag(NotificationIndex.LongDistanceMode))
                        {
                            var msgBox = new WndNoticeMsgBox(Global.CurrentLang.GetString(LangLibrary.LangIndex.LongDistanceModeTips),
                                Global.CurrentLang.GetString(LangLibrary.LangIndex.LongDistanceModeNotice), NotificationIndex.LongDistanceMode)
                            {
                                Owner = _mainWindow
                            };
                            msgBox.ShowDialog();
                        }
                        #endregion

                        _mainWindow.ShowNotification(Global.CurrentLang.GetString(LangLibrary.LangIndex.WaitForSave), true, NotificationIndex.WaitForSave, 1000);
                        ShowStatus();
                    }
                }
            }
        }

        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            SwitchSize();

            // SwitchSize runs first so that IsMinSize reflects the new state; the tip button fades
            // from opacity 1 to 0 when minimised and from 0 to 1 when restored.
            if (IsMinSize)
            {
                UiLibrary.AnimationEffect.OpacityAnimationShow(btnTip, 1, 0, 200);
            }
            else
            {
                UiLibrary.AnimationEffect.OpacityAnimationShow(btnTip, 0, 1, 200);
            }
        }
    }
}
