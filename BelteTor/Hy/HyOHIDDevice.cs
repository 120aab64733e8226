namespace BelteTor
{
    /// <summary>
    /// Base of the HyOHID products (HyOHIDKeyboard).
    /// </summary>
    public abstract class HyOHIDDevice : HyOHIDDeviceBase
    {
        #region コンストラクタ
        protected HyOHIDDevice()
        {
        }

        protected HyOHIDDevice(object deviceObject) : base(deviceObject)
        {
        }
        #endregion
    }
}
