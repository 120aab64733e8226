using System.Collections.Generic;

namespace BelteTor
{
    /// <summary>
    /// Base of the Tg products (TgKeyboard, TgMouse, TgDongle): the LED regions that keyboards and
    /// mice share (ILed: RegionList, MainRegion, the software-effect frame callback) and the
    /// profile-change notice of the DPI page. The class is partial: the keyboard side adds its
    /// travel and custom LED members in its own file.
    /// </summary>
    public abstract partial class TgDevice : TgDeviceBase
    {
        #region イベント
        /// <summary> プロファイル選択変更（DPIページ用） </summary>
        public ProfileSelectedChangedEvent profileChangedDpiPage;
        #endregion

        #region コンストラクタ
        protected TgDevice()
        {
        }

        protected TgDevice(ushort vid, ushort pid) : base(vid, pid)
        {
        }

        protected TgDevice(ushort vid, ushort pid, object deviceObject) : base(vid, pid, deviceObject)
        {
        }
        #endregion

        #region LED
        private List<TgLedRegion> _regionList = new List<TgLedRegion>();

        /// <summary> LEDの領域（RegionIdToSelectedIdの番号順） </summary>
        public List<TgLedRegion> RegionList
        {
            get { return _regionList; }
            set { _regionList = value; }
        }

        /// <summary> 主な領域（先頭、領域がなければnull） </summary>
        public TgLedRegion MainRegion
        {
            get { return _regionList.Count > 0 ? _regionList[0] : null; }
        }

        /// <summary> ソフトウェア効果のフレームを受け取る </summary>
        public VirtualLedEffectFrame VirtualLedEffectFrameFunc { get; set; }
        #endregion

        #region プロテクト メソッド
        /// <summary> 板載プロファイルならデバイスでも切り替え、選択の変更をDPIページにも知らせる </summary>
        protected override void ProfileSelectedChangedFunc(byte profileId, int selectedId, int oldSelId)
        {
            if (ObscProfiles[selectedId].IsOnBoard)
            {
                HidDevice.SetProfileActive(profileId);
            }
            base.ProfileSelectedChangedFunc(profileId, selectedId, oldSelId);
            if (profileChangedDpiPage != null)
            {
                profileChangedDpiPage(profileId, selectedId, oldSelId);
            }
        }
        #endregion
    }
}
