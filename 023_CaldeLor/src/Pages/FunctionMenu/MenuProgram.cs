using BelteTor;

namespace CaldeLor.Pages.FunctionMenu
{
    /// <summary>
    /// The detail menu of the function item RunProgram; it holds no settings of its own.
    /// </summary>
    public class MenuProgram : MenuBase
    {
        public MenuProgram(MainWindow mainWindow, DeviceBase device)
        {
            InitParam(mainWindow, device);
        }
    }
}
