using BelteTor;

namespace CaldeLor.Pages.FunctionMenu
{
    /// <summary>
    /// The SOCD detail menu of the Tg keyboards (PageFunctionWelveren).
    /// </summary>
    public class MenuSOCDTg : MenuSOCD
    {
        public MenuSOCDTg(MainWindow mainWindow, DeviceBase device)
        {
            InitParam(mainWindow, device);
        }
    }
}
