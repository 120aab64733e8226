namespace BelteTor
{
    /// <summary>
    /// Base of the HyOHID products (HyOHIDKeyboard).
    /// </summary>
    public abstract class HyOHIDDevice : HyOHIDDeviceBase
    {
        #region Constructors
        protected HyOHIDDevice()
        {
        }

        protected HyOHIDDevice(object deviceObject) : base(deviceObject)
        {
        }
        #endregion

        #region Support flags (the pages ask through HyOHIDDevice)
        public virtual bool IsSupportReport { get { return false; } }
        public virtual bool IsSupportMultiProfiles { get { return false; } }
        public virtual bool IsSupportQueryMode { get { return false; } }

        /// <summary> The rebuild after a switch to driver mode has been done </summary>
        public bool IsFirstInSupportDriver { get; set; }

        /// <summary> Switches the device's active profile </summary>
        public bool SetProfileId(byte profileId)
        {
            return HidDevice.SetProfileId(profileId);
        }
        #endregion
    }
}
