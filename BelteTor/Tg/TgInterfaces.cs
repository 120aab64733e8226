namespace BelteTor
{
    public static partial class LedInterface
    {
        /// <summary>
        /// The effect after activeEffect in the region's effect list (regionId: the device's region
        /// id), the first after the last or after an effect not in the list; activeEffect when the
        /// region has no effects.
        /// </summary>
        public static byte NextLedEffect<T>(T device, int regionId, byte activeEffect) where T : ILed
        {
            int selId = device.RegionIdToSelectedId((byte)regionId);
            if (selId < 0 || selId >= device.RegionList.Count || device.RegionList[selId].EffectList.Count == 0)
            {
                return activeEffect;
            }
            var effectList = device.RegionList[selId].EffectList;
            return effectList[(effectList.IndexOf(activeEffect) + 1) % effectList.Count];
        }
    }

    public static partial class BatteryInterface
    {
        /// <summary>
        /// Time from the last use to sleep in seconds (0: never): a Jm mouse sends it with its own
        /// command, the others through the transport's Time to Sleep.
        /// </summary>
        public static bool SetBatteryTime2Sleep<T>(T device, byte profileId, int time2sleep) where T : IBattery
        {
            if (device is JmMouse jmMouse)
            {
                return jmMouse.SetBatteryTimeToSleep(profileId, time2sleep);
            }
            DeviceBase dev = device as DeviceBase;
            return dev != null && dev.HidDevice != null && dev.HidDevice.SetLedTimeToSleep(profileId, time2sleep);
        }

        /// <summary>
        /// The device's time to sleep in seconds, read through the transport's Time to Sleep.
        /// </summary>
        public static bool GetBatteryTime2Sleep<T>(T device, byte profileId, ref int time2sleep) where T : IBattery
        {
            DeviceBase dev = device as DeviceBase;
            return dev != null && dev.HidDevice != null && dev.HidDevice.GetLedTimeToSleep(profileId, ref time2sleep);
        }
    }
}
