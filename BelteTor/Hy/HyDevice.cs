namespace BelteTor
{
    /// <summary>
    /// Base of the Hy products (HyKeyboard). The pages tell it from HyOHIDDevice with
    /// `device is HyDevice`, so the two families share HyDeviceBase and nothing below it.
    /// </summary>
    public abstract class HyDevice : HyDeviceBase
    {
        #region Constructors
        protected HyDevice()
        {
        }

        protected HyDevice(object deviceObject) : base(deviceObject)
        {
        }
        #endregion
    }
}
