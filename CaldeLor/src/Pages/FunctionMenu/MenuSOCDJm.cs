using BelteTor;

namespace CaldeLor.Pages.FunctionMenu
{
    /// <summary>
    /// The SOCD detail menu of the Jm keyboards, opened from their function page.
    /// </summary>
    public class MenuSOCDJm : MenuSOCD
    {
        public MenuSOCDJm(MainWindow mainWindow, PageFunctionJmKeyboard page, DeviceBase device)
        {
            InitParam(mainWindow, device);
        }
    }
}
