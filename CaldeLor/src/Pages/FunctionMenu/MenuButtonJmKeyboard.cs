using BelteTor;

namespace CaldeLor.Pages.FunctionMenu
{
    /// <summary>
    /// The mouse-button menu of the Jm keyboards: the one the Jm mice use (MenuButtonV1).
    /// </summary>
    public class MenuButtonJmKeyboard : MenuButtonV1
    {
        public MenuButtonJmKeyboard(MainWindow mainWindow, DeviceBase device)
            : base(mainWindow, device)
        {
        }
    }
}
