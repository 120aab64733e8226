/*
 * Serves as the abstract base for a page that edits one LED region of a device. InitParam stores
 * the window and device, and the LED and profile accessors read from that device. Subclasses
 * implement the abstract setters to show effect, sync, brightness, speed and direction values in
 * their own controls. The speed label strings raise change notification through SetValue.
 */
using BelteTor;
using UiLibrary;

namespace CaldeLor.Pages.PageModule
{
    public abstract class PageLedRegion : NotifyPage
    {
        public delegate bool LedParamChangedEvent(byte regionId, byte papram);
        /// <summary>
        /// Static, so every region page shares one handler list; each handler returns a bool.
        /// </summary>
        public static LedParamChangedEvent LedEffectChanged;

        protected BelteTor.DeviceBase _currentDevice;// Current device
        protected MainWindow _mainWindow;
        protected PageLed _mainLedPage;

        /// <summary>
        /// Must run before _currentProfile is read, because that getter dereferences _currentDevice
        /// and throws while it is still null.
        /// </summary>
        protected void InitParam(MainWindow mainWindow, BelteTor.DeviceBase device)
        {
            _mainWindow = mainWindow;
            _currentDevice = device;
        }

        /// <summary>
        /// Getting the active led of the current page
        /// </summary>
        virtual protected ILed _currentLed
        {
            // The as cast yields null, not an exception, when the device does not implement ILed.
            get { return _currentDevice as ILed; }
        }
        protected ProfileBase _currentProfile
        {
            get { return _currentDevice.CurrentProfile; }
        }

        private int _id;
        /// <summary>
        /// Getting or setting the ID of Led Region 
        /// </summary>
        public int ID
        {
            // Plain field access with no change notification, unlike the speed labels below.
            get { return _id; }
            set { _id = value; }
        }



        private string _slow;
        public string Slow
        {
            get { return _slow; }
            set { SetValue(ref _slow, value, false, "Slow"); }
        }
        private string _normal;
        public string Normal
        {
            get { return _normal; }
            set { SetValue(ref _normal, value, false, "Normal"); }
        }
        private string _fast;
        public string Fast
        {
            get { return _fast; }
            set { SetValue(ref _fast, value, false, "Fast"); }
        }

        /// <summary>
        /// Subclasses implement these to push device values into their controls.
        /// </summary>
        public abstract void SetEffectButtonState(byte effectId);
        public abstract void SetLedParamControllerState(BelteTor.ProfileLedParam param);

        public abstract void SetSyncedButton();

        public abstract void SetBrightnessSliderValue(byte level);

        public abstract void SetSpeedSliderValue(byte speed);

        public abstract void SetDirection(byte dirct);
    }
}
