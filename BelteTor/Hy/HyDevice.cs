namespace BelteTor
{
    /// <summary>
    /// Base of the Hy products (HyKeyboard). The pages tell it from HyOHIDDevice with
    /// `device is HyDevice`, so the two families share HyDeviceBase and nothing below it.
    /// </summary>
    public abstract class HyDevice : HyDeviceBase
    {
        #region コンストラクタ
        protected HyDevice()
        {
        }

        protected HyDevice(object deviceObject) : base(deviceObject)
        {
        }
        #endregion
    }

    /// <summary>
    /// Base of the Hy keyboards: the product overrides the key and LED tables of HyDeviceBase,
    /// its images and its profile class.
    /// </summary>
    public abstract class HyKeyboard : HyDevice
    {
        #region コンストラクタ
        protected HyKeyboard()
        {
        }

        protected HyKeyboard(object deviceObject) : base(deviceObject)
        {
        }
        #endregion
    }
}
