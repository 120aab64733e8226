/*
 * Runs a settings window with four pages: General, Update, Notification and About. The pages are
 * held in a fixed array indexed by SettingsPageIndex and shown one at a time in frameSettings. The
 * side buttons call SetCurrentPage, which disables the chosen page's button. It then either hands
 * the switch to the page being shown, which is given NavigatePageFunc, or navigates directly when
 * the frame holds no NavigationPage yet. The link captions are LinkParam objects bound as button
 * DataContext and refreshed from LangLibrary on each Global.LanguageChanged while the window is
 * loaded. Opening and closing use a 250 ms scale animation.
 */
using System;
using System.Windows;
using System.Windows.Navigation;
using System.Windows.Controls;
using System.Windows.Input;

using LangLibrary;
using UiLibrary;
using ToolLibrary;
using BelteTor;
using static CaldeLor.Global;

namespace CaldeLor
{
    /// <summary>
    /// WndSettings.xaml 的交互逻辑
    /// </summary>
    public partial class WndSettings : Window
    {
        /// <summary>
        /// Bindable caption for a side button. The setter calls SetValue only when the text
        /// actually differs from the stored one.
        /// </summary>
        public class LinkParam : NotificationBase
        {
            private string _linkText;
            public string LinkText
            {
                get { return _linkText; }
                set
                {
                    if (_linkText != value)
                    {
                        SetValue(ref _linkText, value);
                    }
                }
            }
        }

        /// <summary>
        /// These values double as indices into _settingsPages, so they must stay 0 to 3 to match
        /// its length of 4.
        /// </summary>
        private enum SettingsPageIndex
        {
            General = 0,
            Update = 1,
            Notification = 2,
            About = 3
        }
        private MainWindow _mainWindow;
        private Page[] _settingsPages = new Page[4];
        private BelteTor.DeviceBase _currentDevice;

        public LinkParam LinkParm_General;
        public LinkParam LinkParm_ResetAndUpdate;
        public LinkParam LinkParm_NotificationTip;
        public LinkParam LinkParm_AboutUs;
        

        public WndSettings(MainWindow mainWindow, BelteTor.DeviceBase device)
        {
            InitializeComponent();

            InitDialog(mainWindow, device);

            SourceInitialized += SettingsDlg_SourceInitialized;
            this.Loaded += SettingsDlg_Loaded;
            this.Unloaded += SettingsDlg_Unloaded;
        }

        private void SettingsDlg_SourceInitialized(object sender, EventArgs e)
        {
            AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 0, 1, 5, new TimeSpan(0, 0, 0, 0, 250), null);
        }

        private void SettingsDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // Called once here to pick up any language switch made after InitDialog, then on each
            // LanguageChanged until Unloaded removes the handler.
            LanguageChange();
            Global.LanguageChanged += LanguageChange;

            // Attached on Loaded, so the first navigation, made by InitDialog, happens before this
            // filter exists.
            frameSettings.Navigating += new NavigatingCancelEventHandler(FrameSettings_Navigating);

            MouseDown += (x, y) =>
            {
                // A left-button press anywhere that reaches this handler starts a window drag.
                if (y.LeftButton == MouseButtonState.Pressed)
                {
                    this.DragMove();
                }
            };
        }

        private void SettingsDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            // A new delegate for the same method and target compares equal, so this removes the
            // one added on Loaded.
            frameSettings.Navigating -= new NavigatingCancelEventHandler(FrameSettings_Navigating);
            Global.LanguageChanged -= LanguageChange;
        }

        private void LanguageChange()
        {
            // Only TextWidth depends on the language. A language not listed keeps whatever width
            // was set before.
            switch (LangLibrary.Language.LangId)
            {
                case LanguageIndex.Chinese:
                    updateInfo.TextWidth = 65;
                    break;

                case LanguageIndex.English:
                    updateInfo.TextWidth = 115;
                    break;

                case LanguageIndex.German:
                    updateInfo.TextWidth = 118;
                    break;

                case LanguageIndex.French:
                case LanguageIndex.Italian:
                case LanguageIndex.Spanish:
                    updateInfo.TextWidth = 120;
                    break;
            }

            LinkParm_General.LinkText = LangLibrary.Language.GetText(LangKey.Link_General);
            updateInfo.LinkText = LangLibrary.Language.GetText(LangKey.Link_LatestInfo);
            LinkParm_NotificationTip.LinkText = LangLibrary.Language.GetText(LangKey.Link_NotificationTip);
            LinkParm_AboutUs.LinkText= LangLibrary.Language.GetText(LangKey.Link_AboutUs);
        }

        private void FrameSettings_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Allows only new navigations and cancels back, forward and refresh, so frame history
            // cannot change the page apart from SetCurrentPage.
            e.Cancel = e.NavigationMode != NavigationMode.New;
        }

        void InitDialog(MainWindow mainWindow, BelteTor.DeviceBase device)
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            _mainWindow = mainWindow;
            _currentDevice = device;
            ShowInTaskbar = false;

            updateInfo.LinkText = LangLibrary.Language.GetText(LangKey.Link_LatestInfo);
            btnUpdate.DataContext = updateInfo;

            btnClose.SetResourceReference(OneImageButtonEx.HoverColorProperty, "Theme.Color.SecondBackground");
            btnClose.SetResourceReference(OneImageButtonEx.TipBackColorProperty, "Theme.Color.ThirdBackground");
            btnClose.SetResourceReference(ForegroundProperty, "Theme.Color.Foreground");
            btnClose.SetResourceReference(OneImageButtonEx.TipStringProperty, "LangKey.Close");

            // Each page is built once here and reused on every switch, so its state lasts while
            // the window is open. Only the Update page receives this window and the device.
            _settingsPages[(int)SettingsPageIndex.General] = new PageSettingsGeneral();
            _settingsPages[(int)SettingsPageIndex.Update] = new PageSettingsUpdate(this, _currentDevice);
            _settingsPages[(int)SettingsPageIndex.Notification] = new PageSettingsNotification();
            _settingsPages[(int)SettingsPageIndex.About] = new PageSettingsAbout();

            // Runs before the LinkParam objects exist; SetCurrentPage touches only the buttons and
            // the frame, so it does not depend on them.
            SetCurrentPage(SettingsPageIndex.General);

            LinkParm_General = new LinkParam();
            LinkParm_NotificationTip = new LinkParam();
            LinkParm_AboutUs = new LinkParam();

            LinkParm_General.LinkText = LangLibrary.Language.GetText(LangKey.Link_General);
            LinkParm_NotificationTip.LinkText= LangLibrary.Language.GetText(LangKey.Link_NotificationTip);
            LinkParm_AboutUs.LinkText= LangLibrary.Language.GetText(LangKey.Link_AboutUs);

            btnGeneral.DataContext = LinkParm_General;
            btnNotification.DataContext = LinkParm_NotificationTip;
            btnAboutUs.DataContext = LinkParm_AboutUs;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 1, 0, 5, new TimeSpan(0, 0, 0, 0, 250), CloseWindowScaleAnimation_Completed);
        }

        //用于_mainWindow关闭时关闭Dialog
        public void CloseDialog()
        {
            // Uses the same 250 ms closing animation as the close button, and Close runs when the
            // animation completes.
            AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 1, 0, 5, new TimeSpan(0, 0, 0, 0, 250), CloseWindowScaleAnimation_Completed);
        }

        private void CloseWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            Close();
        }

        private void btnGeneral_Click(object sender, RoutedEventArgs e)
        {
            SetCurrentPage(SettingsPageIndex.General);
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            SetCurrentPage(SettingsPageIndex.Update);
        }

        private void btnNotification_Click(object sender, RoutedEventArgs e)
        {
            SetCurrentPage(SettingsPageIndex.Notification);
        }

        private void btnAbout_Click(object sender, RoutedEventArgs e)
        {
            SetCurrentPage(SettingsPageIndex.About);
        }

        private void SetCurrentPage(SettingsPageIndex page)
        {
            switch (page)
            {
                case SettingsPageIndex.General:
                    // The shown page's button is disabled so it cannot be chosen again, and the
                    // other three are enabled; the same pattern holds for each case.
                    btnGeneral.IsEnabled = false;
                    btnUpdate.IsEnabled = true;
                    btnNotification.IsEnabled = true;
                    btnAboutUs.IsEnabled = true;
                    break;
                case SettingsPageIndex.Update:
                    btnGeneral.IsEnabled = true;
                    btnUpdate.IsEnabled = false;
                    btnNotification.IsEnabled = true;
                    btnAboutUs.IsEnabled = true;
                    break;
                case SettingsPageIndex.Notification:
                    btnGeneral.IsEnabled = true;
                    btnUpdate.IsEnabled = true;
                    btnNotification.IsEnabled = false;
                    btnAboutUs.IsEnabled = true;
                    break;
                case SettingsPageIndex.About:
                    btnGeneral.IsEnabled = true;
                    btnUpdate.IsEnabled = true;
                    btnNotification.IsEnabled = true;
                    btnAboutUs.IsEnabled = false;
                    break;
            }

            // When a page is already shown, that page receives NavigatePageFunc and the target and
            // carries out the switch. The first call, from InitDialog, finds an empty frame and
            // takes the direct path.
            if (frameSettings.Content is NavigationPage)
            {
                (frameSettings.Content as NavigationPage).UnloadPage(NavigatePageFunc, _settingsPages[(int)page] as NavigationPage);
            }
            else
            {
                // Every entry of _settingsPages must derive from NavigationPage, because the as
                // cast yields null for any other page.
                NavigationPage page2 = _settingsPages[(int)page] as NavigationPage;
                frameSettings.Navigate(page2);
                // LoadPage follows Navigate, the same order NavigatePageFunc uses.
                page2.LoadPage();
            }
        }

        // 此函数用于供下层(NavigationPage类)传递Frame.Navigate函数
        public void NavigatePageFunc(FrameSubPage page)
        {
            // Takes a FrameSubPage rather than a NavigationPage and calls LoadPage right after
            // Navigate, matching the direct path in SetCurrentPage.
            frameSettings.Navigate(page);
            page.LoadPage();
        }
    }
}
