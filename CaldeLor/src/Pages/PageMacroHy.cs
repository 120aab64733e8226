using System.Threading;
using System.Windows;
using BelteTor;

namespace CaldeLor.Pages
{
    /// <summary>
    /// Macro page of the Hy and HyOHID keyboards: the recording page of PageMacroJm, whose macros
    /// these keyboards also keep in their own macro memory, where their keys find them by address.
    /// Leaving the page writes every macro there and saves the memory.
    /// </summary>
    public class PageMacroHy : PageMacroJm
    {
        public PageMacroHy(MainWindow mainWindow, DeviceBase device) : base(mainWindow, device)
        {
            this.Unloaded += new RoutedEventHandler(this.PageMacroHy_Unloaded);
        }

        private void PageMacroHy_Unloaded(object sender, RoutedEventArgs e)
        {
            HyDeviceBase device = CurrentDevice as HyDeviceBase;
            if (null == device)
                return;
            Thread writeMacroThread = new Thread(() =>
            {
                foreach (MacroPackage package in DeviceBase.ObscMacroPkg)
                {
                    device.WriteMacro(package);
                }
                device.SaveMacros();
            });
            writeMacroThread.Start();
        }
    }
}
