using System.Collections.Generic;
using System.Windows;

namespace BelteTor
{
    /// <summary> Notice of a new software-effect frame (the LED page redraws) </summary>
    public delegate void SetVirtualLedEffectEvent(DeviceBase device);

    public static partial class LedInterface
    {
        /// <summary> Raised by each device's SetVirtualLedEffectEventTriger </summary>
        public static event SetVirtualLedEffectEvent SetVirtualLedEffect;

        /// <summary> Called from LedController's worker thread, so it notifies on the UI thread </summary>
        public static void OnSetVirtualLedEffect(DeviceBase device)
        {
            SetVirtualLedEffectEvent handler = SetVirtualLedEffect;
            if (handler != null && Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(handler, device);
            }
        }

        /// <summary> Reads the settings of each LED region of a Hy profile from the device </summary>
        public static bool GetLedParam(HyDeviceBase device, byte profileId, ref List<ProfileLedParam> ledParams)
        {
            return device.ReadLedParams(profileId, ledParams);
        }
    }
}
