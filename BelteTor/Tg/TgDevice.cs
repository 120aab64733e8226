using System.Windows.Media;

namespace BelteTor
{
    /// <summary>
    /// Base of the Tg products (TgKeyboard, TgMouse, TgDongle): the on-board profile switch and the
    /// profile-change notice of the DPI page (the LED regions are DeviceBase's). The class is partial: the keyboard side adds its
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
        /// <summary>
        /// Sends a region's frame to the device (LED Frame): the R, G, B of each LED, row by row
        /// (matrix[x, y] for x below mX, y below mY).
        /// </summary>
        public virtual bool SetHidLedFrame(byte regionId, Color[,] matrix, byte mX, byte mY)
        {
            byte[] colors = new byte[mX * mY * 3];
            for (int x = 0; x < mX; x++)
            {
                for (int y = 0; y < mY; y++)
                {
                    Color colour = matrix[x, y];
                    int index = (x * mY + y) * 3;
                    colors[index] = colour.R;
                    colors[index + 1] = colour.G;
                    colors[index + 2] = colour.B;
                }
            }
            return HidDevice.SetLedFrame(regionId, colors);
        }

        /// <summary> 音声可視化の設定をプロファイルに入れる </summary>
        public void SetAudiovisualizerParam(int profile_sel, int regionSelId, byte asvMode, bool avsSyncedBg)
        {
            ProfileLedParam param = ObscProfiles[profile_sel].LedParams[regionSelId];
            param.AvsMode = asvMode;
            param.IsAvsBgSynced = avsSyncedBg;
        }

        /// <summary> 明るさをプロファイルに入れて送る </summary>
        public bool SetLedBrigtness(byte profileId, byte ledId, byte level)
        {
            SaveBrightnessParam(profileId, ledId, level);
            return HidDevice.SetLedBrightness(profileId, ledId, level);
        }

        /// <summary> 明るさをプロファイルに入れる（デバイスはもう変えた） </summary>
        public bool SaveBrightnessParam(byte profileId, byte regionId, byte level)
        {
            foreach (ProfileBase profile in ObscProfiles)
            {
                ProfileLedParam param = profile.ProfileId == profileId ? profile.LedParams.Find(p => p.RegionId == regionId) : null;
                if (param != null)
                {
                    param.Brightness = level;
                    return true;
                }
            }
            return false;
        }

        /// <summary> 領域ID→RegionListの番号（なければ-1） </summary>
        public int RegionIdToSelectedId(byte regionId)
        {
            return RegionList.FindIndex(r => r.LedId == regionId);
        }

        /// <summary> RegionListの番号→領域ID </summary>
        public byte SelectedIdToRegionId(int selectedId)
        {
            return RegionList[selectedId].LedId;
        }

        /// <summary> 全領域の効果の状態を初期化する </summary>
        public void InitLedDynamicParam()
        {
            foreach (TgLedRegion region in RegionList)
            {
                region.InitLedDynamicParam();
            }
        }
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

        #region カスタムLED
        /// <summary>
        /// Keeps the current profile (its region param's per-key colours) and sends the colours as
        /// the region's frame (LED Frame).
        /// </summary>
        public bool SaveCustomLed(ProfileLedParam param)
        {
            BackupHarddiskProfile(sel_profile_id, CurrentProfile);
            return HidDevice.SetLedFrame(param.RegionId, param.CustomColorList.ToArray());
        }
        #endregion
    }
}
