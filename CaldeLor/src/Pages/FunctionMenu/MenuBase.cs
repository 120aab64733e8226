using BelteTor;
using UiLibrary;

namespace CaldeLor.Pages.FunctionMenu
{
    /// <summary>
    /// The detail menu a function page shows in its frameDetailMenu for the selected key. An empty
    /// MenuBase stands there when the selected function has no menu.
    /// </summary>
    public class MenuBase : NotifyPage
    {
        public delegate void KeyButtonFunctionChangedEvent(KeyButtonParamBase paramNew, KeyButtonParamBase paramOld);

        /// <summary>
        /// The function page listens here; a menu calls it with the new and the old assignment
        /// after it has changed the current button.
        /// </summary>
        public static KeyButtonFunctionChangedEvent KeyButtonFunctionChanged;

        protected MainWindow _mainWindow;

        protected DeviceBase _currentDevice;

        /// <summary>
        /// The current button as ReLoad found it.
        /// </summary>
        protected KeyButtonParamBase buttonParamBackup;

        public void InitParam(MainWindow mainWindow, DeviceBase device)
        {
            _mainWindow = mainWindow;
            _currentDevice = device;
        }

        /// <summary>
        /// Puts paramNew on the current button through the device and tells the page, with the
        /// button as it was; false when the device refuses it.
        /// </summary>
        protected bool SetFunction(KeyButtonParamBase paramNew)
        {
            KeyButtonParamBase paramOld = new KeyButtonParamBase(_currentDevice);
            paramOld.Copy(_currentDevice.CurrentButton);
            if (!_currentDevice.SetKeyButtonFunction(paramNew, false))
            {
                return false;
            }
            KeyButtonFunctionChanged?.Invoke(paramNew, paramOld);
            return true;
        }

        /// <summary>
        /// Shows the device's current button; the page calls it after navigating to the menu.
        /// </summary>
        public virtual void ReLoad()
        {
        }
    }
}
