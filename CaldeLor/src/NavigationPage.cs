using BelteTor;
using System.Windows;

namespace CaldeLor
{
    public abstract class NavigationPage : UiLibrary.FrameSubPage
    {
        /// <summary>
        /// Stays null until InitParam runs, so CurrentDevice returns null before then.
        /// </summary>
        protected DeviceBase fm = null;
        public NavigationPage() : base()
        {

        }
        /// <summary>
        /// As a get-only auto-property it returns the default PageIndex value unless a subclass
        /// overrides it.
        /// </summary>
        public virtual PageIndex PageId { get; }
        public DeviceBase CurrentDevice
        {
            get
            {
                return fm;
            }
        }
        /// <summary>
        /// Reads through fm without a null check, so it throws if used before InitParam assigns a
        /// device.
        /// </summary>
        protected ProfileBase _currentProfile
        {
            get { return fm.CurrentProfile; }
        }
        /// <summary>
        /// Call this before reading _currentProfile; overrides should call the base to keep both
        /// fields set.
        /// </summary>
        public virtual void InitParam(Window window, DeviceBase device)
        {
            _mainWnd = window;
            fm = device;
        }

        public static string[] PageStringKey = { "HomePage", "KeyTravelSetting", "KeyFunctionSetting", "KeyBindingSetting", "DpiSetting", "SensorSetting", "LedSetting", "LcdSetting", "Energy", "MacroManager", "Profile", "TextTemplateManager", "SensorCalibration", "AdvanceSetting", "DPICalibration", "Settings", "Others" };
    }
}
