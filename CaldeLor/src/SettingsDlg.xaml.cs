/*
 * Settings window that shows three pages in a frame and switches between them with three buttons.
 * InitDialog builds the pages once, applies the current language and theme, and opens the General
 * page. Loaded centers the dialog over its owner and subscribes to the global language and theme
 * events, and Unloaded removes those handlers again. Page changes go only through SetCurrentPage,
 * which disables the button of the shown page, while the frame's own back, forward and refresh
 * navigation is cancelled. Closing plays a scale animation first and closes the window when it
 * completes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using BelteTor;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace CaldeLor
{
    /// <summary>
    /// Interaction logic for SettingsDlg.xaml
    /// The settings setting window
    /// </summary>
    public partial class SettingsDlg : Window
    {
        /// <summary>
        /// Null when the parameterless constructor is used, which makes Loaded skip centering.
        /// </summary>
        MainWindow mainWnd;
        /// <summary>
        /// Indexed by the integer value of SETTINGS_PAGE, so its length must match that enum's
        /// member count.
        /// </summary>
        Page[] settingsPages = new Page[3];

        /// <summary>
        /// The values 0 to 2 double as indexes into settingsPages.
        /// </summary>
        private enum SETTINGS_PAGE
        {
            General = 0,
            Update,
            About,
        }

        public SettingsDlg()
        {
            InitializeComponent();

            // Runs before the handlers are attached, so the pages and texts exist before Loaded
            // fires.
            InitDialog();

            SourceInitialized += new EventHandler(SettingsDlg_SourceInitialized);
            this.Loaded += new RoutedEventHandler(SettingsDlg_Loaded);
            this.Unloaded += new RoutedEventHandler(SettingsDlg_Unloaded);
        }

        public SettingsDlg(MainWindow _mainwnd)
        {
            InitializeComponent();

            InitDialog(_mainwnd);

            SourceInitialized += new EventHandler(SettingsDlg_SourceInitialized);
            this.Loaded += new RoutedEventHandler(SettingsDlg_Loaded);
            this.Unloaded += new RoutedEventHandler(SettingsDlg_Unloaded);
        }

        private void SettingsDlg_SourceInitialized(object sender, EventArgs e)
        {
            Global.ScaleEasingAnimationShow(this, 0.5, 0.5, 0.0, 1.0, 5, TimeSpan.FromMilliseconds(250));
        }

        private void SettingsDlg_Loaded(object sender, RoutedEventArgs e)
        {
            if (null != mainWnd)
            {
                // Centers using the owner's rendered size and this window's set size, e.g. an
                // owner at Left 100 with ActualWidth 800 and a dialog 400 wide gives Left 100 +
                // (800 - 400) / 2 = 300.
                Left = mainWnd.Left + (mainWnd.ActualWidth - Width) / 2;
                Top = mainWnd.Top + (mainWnd.ActualHeight - Height) / 2;
            }

            frameSettings.Navigating += new NavigatingCancelEventHandler(FrameSettings_Navigating);

            // The global events keep a reference to this window until Unloaded removes these
            // handlers.
            Global.LanguageChanged += new Global.LanguageSelectChangedEvent(LanguageChanged);
            Global.ThemeChanged += new Global.ThemeChangedEvent(ThemeChanged);

            this.MouseDown += new MouseButtonEventHandler((x, y) =>
            {
                // DragMove works only while the left button is down, so other buttons are ignored.
                if (MouseButtonState.Pressed == y.LeftButton)
                    DragMove();
            });
        }

        private void SettingsDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removing with a new delegate works because delegates compare equal by target and
            // method.
            frameSettings.Navigating -= new NavigatingCancelEventHandler(FrameSettings_Navigating);

            Global.LanguageChanged -= new Global.LanguageSelectChangedEvent(LanguageChanged);
            Global.ThemeChanged -= new Global.ThemeChangedEvent(ThemeChanged);
        }

        private void FrameSettings_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Only New navigation, as issued by SetCurrentPage, is allowed; back, forward and
            // refresh would change the page without updating the button states.
            if (NavigationMode.New != e.NavigationMode)
                e.Cancel = true;
        }

        private void InitDialog(MainWindow win = null)
        {
            if (null != win)
            {
                mainWnd = win;
                // Owner ties this dialog to the main window; when no window is passed there is no
                // owner.
                Owner = mainWnd;
            }

            ShowInTaskbar = false;

            //updateInfo content binding                                                     
            btnUpdate.DataContext = Global.updateInfo;

            btnClose.Tag = "/Images/Close.png";
            lbSettings.DataContext = Global.currentLang;

            // Applies the current language and theme once here, since the change events only cover
            // later changes.
            LanguageChanged();
            ThemeChanged();

            // Pages are created once and reused, so each keeps its state when the user switches
            // away and back.
            settingsPages[0] = new PageSettingsGeneral();
            settingsPages[1] = new PageSettingsUpdate();
            settingsPages[2] = new PageSettingsAbout();
            SetCurrentPage(SETTINGS_PAGE.General);
        }
       
        private void LanguageChanged()
        {
            lbSettings.Content = Global.currentLang.GetString(LANG_INDEX.STR_SETTINGS);
            btnGeneral.Content = Global.currentLang.GetString(LANG_INDEX.STR_SETTINGS_GENERAL);
            btnUpdate.Content = Global.currentLang.GetString(LANG_INDEX.STR_SETTINGS_UPDATE);
            btnAbout.Content = Global.currentLang.GetString(LANG_INDEX.STR_ABOUT);
            btnClose.ToolTip = Global.currentLang.GetString(LANG_INDEX.STR_TOOLTIP_BUTTON_CLOSE);
        }

        private void ThemeChanged()
        {
            // Any mode other than STYLE_BLACK gets the light colors.
            if (THEME.STYLE_BLACK == Global.theme.Mode)
            {
                gdMain.Background = new SolidColorBrush(Color.FromRgb(33, 33, 33));
                gdLine.Background = new SolidColorBrush(Color.FromRgb(9, 9, 9));

                btnClose.Background = new SolidColorBrush(Color.FromRgb(33, 33, 33));
                btnClose.BorderBrush = new SolidColorBrush(Color.FromRgb(16, 16, 16));
                btnGeneral.Foreground = btnUpdate.Foreground = btnAbout.Foreground = 
                    btnClose.Foreground = new SolidColorBrush(Global.color_white);
            }
            else
            {
                gdMain.Background = new SolidColorBrush(Global.color_white);
                gdLine.Background = new SolidColorBrush(Color.FromRgb(208, 208, 208));

                btnClose.Background = new SolidColorBrush(Global.color_white);
                btnClose.BorderBrush = new SolidColorBrush(Color.FromRgb(240, 240, 240));
                btnGeneral.Foreground = btnUpdate.Foreground = btnAbout.Foreground = new SolidColorBrush(Global.color_gray);
                btnClose.Foreground = new SolidColorBrush(Global.color_black);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing waits until the hide animation finishes; CloseWindowScaleAnimation_Completed
            // then closes the window.
            Global.ScaleEasingAnimationShow(this, 0.5, 0.5, 1.0, 0.0, 5, TimeSpan.FromMilliseconds(250), new EventHandler(CloseWindowScaleAnimation_Completed));
        }

        private void CloseWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            Close();
        }

        private void btnGeneral_Click(object sender, RoutedEventArgs e)
        {
            SetCurrentPage(SETTINGS_PAGE.General);
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            SetCurrentPage(SETTINGS_PAGE.Update);
        }

        private void btnAbout_Click(object sender, RoutedEventArgs e)
        {
            SetCurrentPage(SETTINGS_PAGE.About);
        }

        /// <summary>
        /// The disabled button marks the shown page and keeps it from being navigated to again.
        /// </summary>
        private void SetCurrentPage(SETTINGS_PAGE page)
        {
            switch(page)
            {
                case SETTINGS_PAGE.General:
                    btnGeneral.IsEnabled = false;
                    btnUpdate.IsEnabled = true;
                    btnAbout.IsEnabled = true;
                    break;
                case SETTINGS_PAGE.Update:
                    btnGeneral.IsEnabled = true;
                    btnUpdate.IsEnabled = false;
                    btnAbout.IsEnabled = true;
                    break;
                case SETTINGS_PAGE.About:
                    btnGeneral.IsEnabled = true;
                    btnUpdate.IsEnabled = true;
                    btnAbout.IsEnabled = false;
                    break;
            }
            // Casts the enum to its index in settingsPages.
            frameSettings.Navigate(settingsPages[(int)page]);
        }
    }
}
