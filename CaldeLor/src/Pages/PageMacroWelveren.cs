using BelteTor;

namespace CaldeLor.Pages
{
    /// <summary>
    /// Macro page of the devices without a page of their own (Tg and Common): the recording page
    /// of PageMacroJm, with its limits for devices other than Jm and Qf.
    /// </summary>
    public class PageMacroWelveren : PageMacroJm
    {
        public PageMacroWelveren(MainWindow mainWindow, DeviceBase device) : base(mainWindow, device)
        {
        }
    }
}
