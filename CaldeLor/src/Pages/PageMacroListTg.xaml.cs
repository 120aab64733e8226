/*
 * Lists the macros from DeviceBase.ObscMacroInfo beside the macro settings page and pushes a
 * clicked macro's id into that page through SetMacroId. The page also recolors itself for the
 * current theme on load and whenever Global raises ThemeChanged, and its config button switches
 * the main window to the macro page.
 */
using BelteTor;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageMacroListTg.xaml 的交互逻辑
    /// </summary>
    public partial class PageMacroListTg : Page
    {
        private PageMacroSettingTg _pageMacroSetting;

        public PageMacroListTg(PageMacroSettingTg page)
        {
            InitializeComponent();
            InitPage(page);
            Loaded += new RoutedEventHandler(PageCharacter_Loaded);
            Unloaded += new RoutedEventHandler(PageCharacter_Unloaded);
        }

        void PageCharacter_Loaded(object sender, RoutedEventArgs e)
        {
            // Applies the current theme right away, since subscribing only catches later changes.
            ThemeChanged();
            Global.ThemeChanged += new Global.ThemeChangedEvent(ThemeChanged);
            // Subscribed only after load, so the selection set by InitPage is not sent back to the
            // settings page.
            lvMacro.SelectionChanged += new SelectionChangedEventHandler(lvMacro_SelectionChanged);
        }

        void PageCharacter_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.ThemeChanged -= new Global.ThemeChangedEvent(ThemeChanged);
            lvMacro.SelectionChanged -= new SelectionChangedEventHandler(lvMacro_SelectionChanged);
        }

        private void lvMacro_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView listView = sender as ListView;
            // Only selections made while the mouse is over the list are forwarded; programmatic
            // changes are ignored.
            if (listView != null && listView.IsMouseOver == true)
            {
                MacroInfo info = listView.SelectedItem as MacroInfo;
                if (info != null)
                {
                    _pageMacroSetting.SetMacroId(info.TheId);
                }
            }
        }

        private void InitPage(PageMacroSettingTg page)
        {
            _pageMacroSetting = page;
            lvMacro.ItemsSource = DeviceBase.ObscMacroInfo;
            int i = 0;
            // Preselects the entry matching the settings page's current MacroId; with no match
            // nothing is selected, and with several the last one wins.
            foreach (MacroInfo info in DeviceBase.ObscMacroInfo)
            {
                if (info.TheId == _pageMacroSetting.MacroId)
                {
                    lvMacro.SelectedIndex = i;
                }
                i++;
            }
        }

        private void ThemeChanged()
        {
            if (Global.theme.Mode == UiLibrary.ThemeColorIndex.Dark)
            {
                this.bdMacrolist.Background = new SolidColorBrush(Color.FromRgb(59, 59, 59));
                this.lvMacro.Foreground = this.btnMacroConfig.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                this.lbMacro.Foreground = new SolidColorBrush(Global.COLOR_THEME);
            }
            else
            {
                this.bdMacrolist.Background = new SolidColorBrush(Color.FromRgb(192, 192, 192));
                this.lvMacro.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                this.lbMacro.Foreground = this.btnMacroConfig.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
            }
        }

        private void btnMacroConfig_Click(object sender, RoutedEventArgs e)
        {
            // Navigation is skipped when no main window handle is registered.
            if (Global.MainWndHadle != null)
            {
                Global.MainWndHadle.SetCurrentPage(PageIndex.Macro, Global.CurrDevice);
            }
        }
    }
}
