using BelteTor;

namespace CaldeLor.Pages.FunctionMenu
{
    /// <summary>
    /// The detail menu of the function item ChangeConfig; it holds no settings of its own.
    /// </summary>
    public class MenuProfile : MenuBase
    {
        public MenuProfile(MainWindow mainWindow, DeviceBase device)
        {
            InitParam(mainWindow, device);
        }
    }
}
