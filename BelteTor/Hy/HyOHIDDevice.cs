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

        #region 対応フラグ（ページが HyOHIDDevice で問う）
        public virtual bool IsSupportReport { get { return false; } }
        public virtual bool IsSupportMultiProfiles { get { return false; } }
        public virtual bool IsSupportQueryMode { get { return false; } }

        /// <summary> モード切替の後、ドライバーでの作り直しを済ませた </summary>
        public bool IsFirstInSupportDriver { get; set; }

        /// <summary> デバイスの有効なプロファイルを切り替える </summary>
        public bool SetProfileId(byte profileId)
        {
            return HidDevice.SetProfileId(profileId);
        }
        #endregion
    }
}
