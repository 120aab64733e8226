/*
 * Lists the shared macros from DeviceBase.ObscMacroInfo next to a macro setting page. It
 * preselects the entry whose TheId equals that page's MacroId and sends the id of any entry the
 * user picks back through SetMacroId. Theme colours are applied on load and again on each
 * Global.ThemeChanged until unload. The config button switches the main window to the macro page
 * for the current device.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BelteTor;
using UiLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageMacroList.xaml 的交互逻辑
    /// </summary>
    public partial class PageMacroListOHID : Page
    {
        private PageMacroSettingOHID _pageMacroSetting;
        
        public PageMacroListOHID(PageMacroSettingOHID page)
        {
            InitializeComponent();
            InitPage(page);
            this.Loaded += new RoutedEventHandler(PageCharacter_Loaded);
            this.Unloaded += new RoutedEventHandler(PageCharacter_Unloaded);
        }

        private void PageCharacter_Loaded(object sender, RoutedEventArgs e)
        {
            ThemeChanged();
            Global.ThemeChanged += new Global.ThemeChangedEvent(ThemeChanged);
            // The handler is attached only on load, after InitPage has set SelectedIndex, so that
            // preselection never triggers SetMacroId.
            lvMacro.SelectionChanged += new SelectionChangedEventHandler(lvMacro_SelectionChanged);
        }
        
        private void PageCharacter_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.ThemeChanged -= new Global.ThemeChangedEvent(ThemeChanged);
            lvMacro.SelectionChanged -= new SelectionChangedEventHandler(lvMacro_SelectionChanged);
        }
        
        private void lvMacro_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView lv = sender as ListView;
            // Only changes made while the pointer is over the list are passed on; changes made
            // with the pointer elsewhere are ignored.
            if (lv != null && lv.IsMouseOver)
            {
                MacroInfo macroInfo = lv.SelectedItem as MacroInfo;
                if (macroInfo != null)
                {
                    _pageMacroSetting.SetMacroId(macroInfo.TheId);
                }
            }
        }
        
        private void InitPage(PageMacroSettingOHID page)
        {
            _pageMacroSetting = page;

            lvMacro.ItemsSource = DeviceBase.ObscMacroInfo;
            int index = 0;
            // If several entries match, the last one wins; for example, ids 3, 7, 7 with MacroId 7
            // select index 2. If none match, nothing is selected.
            foreach (MacroInfo info in DeviceBase.ObscMacroInfo)
            {
                if (info.TheId == _pageMacroSetting.MacroId)
                    lvMacro.SelectedIndex = index;
                ++index;
            }
        }
        
        private void ThemeChanged()
        {
            // Every mode other than LIGHT gets the dark colours.
            if (Global.theme.Mode != ThemeColorIndex.LIGHT)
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

        //定义macro
        private void btnMacroConfig_Click(object sender, RoutedEventArgs e)
        {
            // Navigation happens only when the main window handle has been set.
            if (Global.MainWndHadle != null)
            {
                Global.MainWndHadle.SetCurrentPage(PageIndex.Macro, Global.CurrDevice);
            }
        }
    }
}
