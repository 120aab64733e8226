namespace BelteTor
{
    /// <summary>
    /// Base of the Qf products (QfMouse): the wheel functions of the button menu and the LED sleep time.
    /// </summary>
    public abstract class QfDevice : QfDeviceBase
    {
        #region Constructors
        protected QfDevice(ushort vid, ushort pid) : base(vid, pid)
        {
        }

        protected QfDevice(ushort vid, ushort pid, object deviceObject) : base(vid, pid, deviceObject)
        {
        }
        #endregion

        /// <summary> Wheel functions can be assigned to buttons </summary>
        public virtual bool IsSupportWheel { get { return true; } }

        /// <summary> Reads the sleep time of LED id (Time to Dim) </summary>
        public bool GetLedSleepTime(byte profileId, byte id, out byte time)
        {
            time = 0;
            return HidDevice.GetLedSleepTime(profileId, id, ref time);
        }

        /// <summary> Sends the sleep time of one LED (Time to Dim) </summary>
        public bool SetLedSleepTime(byte profileId, byte ledId, byte time)
        {
            return HidDevice.SetLedSleepTime(profileId, ledId, time);
        }
    }
}
