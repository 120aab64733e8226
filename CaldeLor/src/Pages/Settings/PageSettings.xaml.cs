/*
 * Hosts four settings sub-pages in one frame and switches between them with four buttons. Each
 * page is created once in the constructor and then reused. SetCurrentPage keeps the buttons and
 * the frame content in step. When a page is already shown, that page decides when the next one
 * appears: the switch goes through its UnloadPage, and NavigatePageFunc finishes it.
 */
using System.Windows;
using System.Windows.Controls;
using BelteTor;
using UiLibrary;

namespace CaldeLor.Pages.Settings
{
    /// <summary>
    /// MainWindow's settings page (slot 16): the four pages of WndSettings, General, Update,
    /// Notification and About, shown in frameSettings.
    /// </summary>
    public partial class PageSettings : NavigationPage
    {
        /// <summary>
        /// The index order must match _buttons: 0 General, 1 Update, 2 Notification, 3 About.
        /// SetCurrentPage uses one index for both arrays.
        /// </summary>
        private NavigationPage[] _settingsPages = new NavigationPage[4];
        private Button[] _buttons;

        public PageSettings(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            InitParam(mainWindow, device);

            _buttons = new Button[] { btnGeneral, btnUpdate, btnNotification, btnAboutUs };
            _settingsPages[0] = new PageSettingsGeneral();
            _settingsPages[1] = new PageSettingsUpdate(mainWindow, device);
            _settingsPages[2] = new PageSettingsNotification();
            _settingsPages[3] = new PageSettingsAbout();
            // This runs only after both arrays are filled, because SetCurrentPage reads each of
            // them.
            SetCurrentPage(0);
        }

        public override PageIndex PageId
        {
            get { return PageIndex.Settings; }
        }

        private void btnGeneral_Click(object sender, RoutedEventArgs e)
        {
            SetCurrentPage(0);
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            SetCurrentPage(1);
        }

        private void btnNotification_Click(object sender, RoutedEventArgs e)
        {
            SetCurrentPage(2);
        }

        private void btnAbout_Click(object sender, RoutedEventArgs e)
        {
            SetCurrentPage(3);
        }

        /// <summary>
        /// As WndSettings: the active page's button is disabled, and a shown page unloads itself
        /// before the next one is navigated to.
        /// </summary>
        private void SetCurrentPage(int index)
        {
            for (int i = 0; i < _buttons.Length; i++)
            {
                // Only the button of the shown page is disabled, so that page can't be selected
                // again while it is current.
                _buttons[i].IsEnabled = i != index;
            }
            // When the frame holds no NavigationPage, the branch below navigates directly.
            // Otherwise the current page's UnloadPage gets NavigatePageFunc as its callback, so
            // the next page is navigated to only when the old page calls back.
            if (frameSettings.Content is NavigationPage)
            {
                (frameSettings.Content as NavigationPage).UnloadPage(NavigatePageFunc, _settingsPages[index]);
            }
            else
            {
                frameSettings.Navigate(_settingsPages[index]);
                _settingsPages[index].LoadPage();
            }
        }

        /// <summary>
        /// This is the callback handed to UnloadPage. It performs the same two steps as the direct
        /// branch in SetCurrentPage: navigate the frame, then load the page.
        /// </summary>
        public void NavigatePageFunc(FrameSubPage page)
        {
            frameSettings.Navigate(page);
            page.LoadPage();
        }
    }
}
