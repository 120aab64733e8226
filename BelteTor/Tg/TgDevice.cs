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
