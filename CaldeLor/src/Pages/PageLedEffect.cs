/*
 * Base page for device LED effect views. It holds the main window, the selected device and a
 * public ProfileLedParam, and provides empty virtual hooks for side selection, virtual LED effects
 * and zoom that derived pages override.
 */
using BelteTor;
using LangLibrary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CaldeLor.Pages
{
    /// <summary>
    /// 具体的设备的LED相关的界面的要继承自这个类
    /// </summary>
    public class PageLedEffect : Page
    {
        protected DeviceBase _currentDevice;
        protected MainWindow _mainWindow;
        public ProfileLedParam currentParam;

        public PageLedEffect()
        {
        }

        public virtual void SetFrontSide(bool setFront)
        {
        }

        public virtual void SetVirtualLedEffect(DeviceBase device)
        {
        }

        public virtual void Zoom(double scale)
        {
        }

        /// <summary>
        /// Derived pages call this before relying on _currentDevice or _mainWindow; until then both
        /// fields stay null.
        /// </summary>
        protected void InitParam(MainWindow mainWindow, DeviceBase device)
        {
            _mainWindow = mainWindow;
            _currentDevice = device;
        }
    }
}
