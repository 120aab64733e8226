using System.Windows;
using UsbHidDevice;

namespace BelteTor
{
    /// <summary>
    /// Common layer of every Tg device (keyboards, mice, dongles): the Tg transport in HidDevice,
    /// the command timing each product may change (CmdDelay, BusyGetCounts, SetCounts, ICheckCRC),
    /// and the support flags the program's pages read through a TgDeviceBase reference.
    /// TgDevice derives from it. The class is partial: the keyboard side (travel, key functions)
    /// adds its members in its own file.
    /// </summary>
    public abstract partial class TgDeviceBase : DeviceBase
    {
        #region コンストラクタ
        protected TgDeviceBase()
        {
            base.HidDevice = _hidDevice;
        }

        protected TgDeviceBase(ushort vid, ushort pid) : base(vid, pid)
        {
            base.HidDevice = _hidDevice;
        }

        /// <summary>
        /// deviceObject is the found device; when it is the device path, the transport is opened on it.
        /// </summary>
        protected TgDeviceBase(ushort vid, ushort pid, object deviceObject) : base(vid, pid, deviceObject)
        {
            base.HidDevice = _hidDevice;
            string path = deviceObject as string;
            if (path != null)
            {
                Open(path);
            }
        }
        #endregion

        #region 通信
        private readonly TgUsbHidDevice _hidDevice = new TgUsbHidDevice();

        /// <summary> Tgの通信（フィーチャーレポート）。DeviceBase.HidDeviceと同じもの </summary>
        public new TgUsbHidDevice HidDevice
        {
            get { return _hidDevice; }
        }

        /// <summary> HIDレポートID（0x1131の受信機とそのマウスは0x0A） </summary>
        public virtual int ReportId { get { return 0; } }

        /// <summary> 命令の間隔（ms） </summary>
        public virtual int CmdDelay { get { return 0; } }

        /// <summary> busy応答を読み直す回数 </summary>
        public virtual int BusyGetCounts { get { return 30; } }

        /// <summary> 命令を送り直す回数 </summary>
        public virtual int SetCounts { get { return 1; } }

        /// <summary> ファームウェア更新に使う別のプログラム（空ならTortaBex） </summary>
        public virtual string FwUpdateTool { get { return string.Empty; } }

        /// <summary>
        /// Opens the device at devicePath and starts the command worker with this product's
        /// report id and timing, then reads its firmware version (FwVersion).
        /// </summary>
        public bool Open(string devicePath)
        {
            DevicePath = devicePath;
            _hidDevice.ReportId = (byte)ReportId;
            IsActive = _hidDevice.Open(devicePath, CmdDelay, BusyGetCounts, SetCounts, this is ICheckCRC);
            int version = 0;
            if (IsActive && _hidDevice.GetFirmwareVersion(ref version))
            {
                FwVersion = version;
            }
            return IsActive;
        }

        /// <summary>
        /// Sets the device's Fn key state (Key / Key Fn Lock); 0 releases it.
        /// </summary>
        public bool SetKeyFnStatus(byte status)
        {
            return _hidDevice.SetKeyFnStatus(status);
        }

        /// <summary> 通信を閉じる </summary>
        public override void Free()
        {
            base.Free();
            IsActive = false;
        }
        #endregion

        #region 対応フラグ
        public virtual bool IsSupportAddProfile { get { return true; } }
        public virtual bool IsSupportLink { get { return true; } }
        public virtual bool IsSwicthProfilesEnabel { get { return true; } }
        public virtual bool IsSuppportSetFnKey { get { return true; } }
        public virtual bool IsSupportAiFunction { get { return false; } }
        public virtual bool IsSupportSTFunction { get { return false; } }
        public virtual bool IsSupportAudioCustom { get { return false; } }
        public virtual bool IsWaveDirectionAdjust { get { return false; } }
        public virtual bool IsSuppportAdjustSleepTime { get { return false; } }

        /// <summary> DKSプリセットの位置 </summary>
        public virtual Thickness PresetDksMargin { get { return new Thickness(0); } }
        #endregion
    }
}
