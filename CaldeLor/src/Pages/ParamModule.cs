/*
 * Base for parameter pages. InitControl stores the window and device that subclasses use, and
 * SetByProfile lets a page resync from the current profile.
 */
using BelteTor;
using System.Windows.Controls;

namespace CaldeLor.Pages
{
    public abstract class ParamModule : UiLibrary.NotifyUserControl
    {
        protected MainWindow _mainWindow;
        protected DeviceBase _currentDevice;

        public virtual void SetByProfile()
        {

        }

        protected virtual void InitControl(MainWindow mainWindow, DeviceBase device)
        {
            _mainWindow = mainWindow;
            _currentDevice = device;
        }
    }
}
