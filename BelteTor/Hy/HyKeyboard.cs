namespace BelteTor
{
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
