/*
 * Shows the macros from BelteTor.DeviceBase.ObscMacroInfo in a list and reports the user's choice
 * to the PageMacroSetting given at construction. The constructor binds the list and preselects the
 * entry whose TheId matches that page's MacroId. Theme and selection handlers are attached on
 * Loaded and removed on Unloaded. The config button asks the main window to switch to the macro
 * page for the current device.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CaldeLor.Pages
{
    /// <summary>
    /// Interaction logic for PageMacroList.xaml
    /// </summary>
    public partial class PageMacroList : Page
    {
        PageMacroSetting _pageMacroSetting;

        public PageMacroList(PageMacroSetting page)
        {
            InitializeComponent();

            InitPage(page);

            this.Loaded += PageCharacter_Loaded;
            this.Unloaded += PageCharacter_Unloaded;
        }

        private void PageCharacter_Loaded(object sender, RoutedEventArgs e)
        {
            // Colours are applied at once and then on every later theme switch.
            ThemeChanged();

            Global.ThemeChanged += ThemeChanged;

            lvMacro.SelectionChanged += LvMacro_SelectionChanged;
        }

        private void PageCharacter_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing from the static Global event keeps it from holding a reference to this
            // page after it leaves the view.
            Global.ThemeChanged -= ThemeChanged;

            lvMacro.SelectionChanged -= LvMacro_SelectionChanged;
        }

        private void LvMacro_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView lv = sender as ListView;
            // Only changes made while the pointer is over the list are sent to the setting page,
            // so keyboard or code-driven selection changes made with the pointer elsewhere are
            // ignored.
            if( lv != null && lv.IsMouseOver )
            {
                BelteTor.MacroInfo macro = lv.SelectedItem as BelteTor.MacroInfo;
                if( macro != null )
                {
                    _pageMacroSetting.SetMacroId(macro.TheId);
                }
            }
        }

        private void InitPage( PageMacroSetting page)
        {
            _pageMacroSetting = page;

            lvMacro.ItemsSource = BelteTor.DeviceBase.ObscMacroInfo;

            // i tracks each item's position in the same order the list enumerates; if several
            // macros share the id, the last match stays selected.
            int i = 0;
            foreach(BelteTor.MacroInfo macro in BelteTor.DeviceBase.ObscMacroInfo)
            {
                if( macro.TheId == _pageMacroSetting.MacroId ) // 이미 선택된 기능이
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
                bdMacrolist.Background = new SolidColorBrush(Color.FromRgb(59, 59, 59));
                lvMacro.Foreground = btnMacroConfig.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                lbMacro.Foreground = new SolidColorBrush(Global.COLOR_THEME);
            }
            else
            {
                bdMacrolist.Background = new SolidColorBrush(Color.FromRgb(192, 192, 192));
                lvMacro.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                lbMacro.Foreground = btnMacroConfig.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
            }
        }

        private void btnMacroConfig_Click(object sender, RoutedEventArgs e)
        {
            // With no main window handle the click does nothing.
            if( Global.MainWndHadle != null )
                Global.MainWndHadle.SetCurrentPage( PageIndex.Macro, Global.CurrDevice );
        }
    }
}
