/*
 * A MenuMacro page whose single button switches the main window to the Advance page for the
 * current device. The constructor loads the XAML, passes the window and device to InitParam, then
 * hooks Loaded and Unloaded.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using UiLibrary;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.Window;
using static CaldeLor.Global;
using System.Windows.Markup;
using BelteTor;
using System.Windows.Media.Animation;

namespace CaldeLor.Pages.FunctionMenu
{
    /// <summary>
    /// MenuKeyBindingHy.xaml 的交互逻辑
    /// </summary>
    public partial class MenuKeyBindingHy : MenuMacro
    {
        public MenuKeyBindingHy(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            // Runs after InitializeComponent; btnMacroConfig_Click later reads _mainWindow and
            // _currentDevice from the base class.
            InitParam(mainWindow, device);
            InitPage();

            Loaded += MenuMacro_Loaded;
            Unloaded += MenuMacro_Unloaded;
        }

        private void MenuMacro_Loaded(object sender, RoutedEventArgs e)
        {
            // Collects only macros whose ItemCount is above zero, the same filter MenuMacroHy uses
            // for its combo box.
            ObservableCollection<MacroInfo> observableCollection = new ObservableCollection<MacroInfo>();
            foreach (MacroInfo macroInfo in DeviceBase.ObscMacroInfo)
            {
                if (macroInfo.ItemCount > 0)
                {
                    observableCollection.Add(macroInfo);
                }
            }
        }

        private void MenuMacro_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void InitPage()
        {
        }

        public override void ReLoad()
        {
        }

        private void btnMacroConfig_Click(object sender, RoutedEventArgs e)
        {
            // With no main window the click does nothing.
            if (_mainWindow != null)
                _mainWindow.SetCurrentPage(PageIndex.Advance, _currentDevice);
        }
    }
}
