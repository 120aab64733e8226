using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace BelteTor
{
    /// <summary>
    /// Base of the Tg mice: DPI stages and report rate (kept in the current profile and sent
    /// through HidDevice), sensor features, battery, the button label positions the product
    /// fills in InitButtonLabelPosition, and the LED tables a product with LEDs overrides.
    /// </summary>
    public abstract class TgMouse : TgDevice
    {
        #region 列挙
        /// <summary> ボタンの機能（Fn: data0 0x4D） </summary>
        public enum eFunctionIdx : byte
        {
            HidKey = 10,
        }

        /// <summary> HidKeyのdata0 </summary>
        public enum eModifierKey : byte
        {
            Lanberio = 0x4D,
        }

        /// <summary> ラベルのKeyId </summary>
        public enum ButtonLabeEnum : byte
        {
            ScrollWheelCilck = 3,
            LeftSideButton = 10,
            RightSideButton = 11,
        }
        #endregion

        #region プライベートメンバ変数
        private SensorParameter _sensorParam = new SensorParameter();
        private Queue<bool> _isTemporaryDpi = new Queue<bool>();
        private readonly Dictionary<int, int> _keyStrings = new Dictionary<int, int>();
        private readonly Dictionary<int, int> _dictFullSpeed = new Dictionary<int, int>
        {
            { 1, 1000 },
            { 2, 500 },
            { 4, 250 },
            { 8, 125 }
        };
        #endregion

        #region コンストラクタ
        protected TgMouse()
        {
            DevType = DeviceType.Mouse;
            InitButtonLabelPosition();
        }

        protected TgMouse(ushort vid, ushort pid) : base(vid, pid)
        {
            DevType = DeviceType.Mouse;
            InitButtonLabelPosition();
        }

        protected TgMouse(ushort vid, ushort pid, object deviceObject) : base(vid, pid, deviceObject)
        {
            DevType = DeviceType.Mouse;
            InitButtonLabelPosition();
        }
        #endregion

        #region ボタン
        /// <summary> ボタンのラベルの位置（InitButtonLabelPositionが作る） </summary>
        public ButtonLablePosition[] LabelPositions { get; protected set; } = new ButtonLablePosition[0];

        /// <summary> HID入力レポートのキー </summary>
        public virtual HidKeyParameter[] HidKeyMap
        {
            get { return new HidKeyParameter[0]; }
        }

        /// <summary> ラベルの位置を作る（商品が実装） </summary>
        protected virtual void InitButtonLabelPosition()
        {
        }

        /// <summary> 現在のプロファイルに合わせてラベルを有効/無効にする（商品が実装） </summary>
        public virtual void CheckButtonLabelParams()
        {
        }

        /// <summary> デフォルトプロファイルのキーの機能（layer 0: 通常, その他: Fn）。なければnull </summary>
        public KeyButtonUnit GetKeyDefaultFunction(int keyId, int layer)
        {
            foreach (ProfileKeyButtonParam item in layer == 0 ? ProfileDefalut.ButtonsParam : ProfileDefalut.FnButtonsParam)
            {
                if (item.KeyId == keyId)
                {
                    return new KeyButtonUnit(item.KeyId, item.FunctionId, item.Data);
                }
            }
            return null;
        }

        /// <summary> 編集用のボタンを作る（商品が自分の型を返す） </summary>
        public virtual ButtonParam NewButtonParam(int id, int keyId, byte functionId, byte[] param, DeviceBase device, bool isCustom = false, bool fnLayer = false)
        {
            return new ButtonParam(id, keyId, functionId, param, device, isCustom, fnLayer);
        }

        /// <summary> keyIdの名前を言語文字列langIdにする </summary>
        public void SetKeyString(int keyId, int langId)
        {
            _keyStrings[keyId] = langId;
        }

        /// <summary> SetKeyStringで決めた名前（なければ空） </summary>
        public override string GetKeyString(int keyId)
        {
            int langId;
            return _keyStrings.TryGetValue(keyId, out langId) ? GetLanguageString(langId) : base.GetKeyString(keyId);
        }
        #endregion

        #region DPI・レポートレート
        public SensorParameter SensorParam
        {
            get { return _sensorParam; }
            set { _sensorParam = value; }
        }

        /// <summary> 一時的なDPI（スナイプ）の状態 </summary>
        public Queue<bool> IsTemporaryDpi
        {
            get { return _isTemporaryDpi; }
            set { _isTemporaryDpi = value; }
        }

        /// <summary> Speed 0のレポートレート（Rate → Hz） </summary>
        public virtual Dictionary<int, int> DictFullSpeed
        {
            get { return _dictFullSpeed; }
        }

        /// <summary> Speed 1のレポートレート（Rate → Hz） </summary>
        public virtual Dictionary<int, int> DictHighSpeed
        {
            get { return _dictFullSpeed; }
        }

        /// <summary> 高速の受信機を使う </summary>
        public virtual bool IsHighSpeedDongle
        {
            get { return false; }
        }

        /// <summary>
        /// DPI stages of profileId as the current profile holds them: activeStage (1-based) and
        /// the X/Y value pairs.
        /// </summary>
        public bool GetSensorDpi(byte profileId, byte sensorId, ref byte activeStage, ref List<int> dpiList)
        {
            ProfileBase profile = CurrentProfile;
            if (profile == null)
            {
                return false;
            }
            activeStage = profile.DpiParam.ActiveStage;
            dpiList = new List<int>(profile.DpiParam.DpiValueList);
            return true;
        }

        /// <summary>
        /// Stores the stages in the current profile and sends the active stage's DPI (X, Y).
        /// </summary>
        public bool SetSensorDpi(byte profileId, byte activeStage, List<int> dpiLlist, int dpiCount, bool isCustom = true)
        {
            SaveSensorDpiParam(activeStage, dpiLlist, dpiCount);
            return SetDpiActive(profileId, activeStage, isCustom);
        }

        /// <summary> 現在のプロファイルにDPIの段階を保存する </summary>
        public bool SaveSensorDpiParam(byte activeStage, List<int> dpiList, int dpiCount)
        {
            ProfileBase profile = CurrentProfile;
            if (profile == null)
            {
                return false;
            }
            profile.DpiParam.ActiveStage = activeStage;
            profile.DpiParam.LevelCount = dpiCount;
            profile.DpiParam.DpiValueList = new List<int>(dpiList);
            BackupHarddiskProfile(profile.ID, profile);
            return true;
        }

        /// <summary> 段階activeStage（1から）のDPIを有効にする </summary>
        public bool SetDpiActive(byte profileId, byte activeStage, bool isCustom)
        {
            ProfileBase profile = CurrentProfile;
            int index = (activeStage - 1) * 2;
            if (profile == null || index < 0 || index + 1 >= profile.DpiParam.DpiValueList.Count)
            {
                return false;
            }
            return SetSensorDpiActive(profileId, profile.DpiParam.DpiValueList[index], profile.DpiParam.DpiValueList[index + 1]);
        }

        /// <summary> DPIを送る </summary>
        public virtual bool SetSensorDpiActive(byte profileId, int dpiX, int dpiY)
        {
            return HidDevice.SetSensorDpiActive(profileId, SensorParam.Id, dpiX, dpiY);
        }

        /// <summary> プロファイルのリップル制御を設定して送る </summary>
        public bool SetSensorRippleControl(ProfileBase profile, byte sensorId, bool on)
        {
            profile.DpiParam.SensorParam.IsRippleControlOn = on;
            return SendSensorFeature(profile, sensorId);
        }

        /// <summary> プロファイルのモーションシンクを設定して送る </summary>
        public bool SetSensorMotionSync(ProfileBase profile, byte sensorId, bool on)
        {
            profile.DpiParam.SensorParam.IsMotionSyncOn = on;
            return SendSensorFeature(profile, sensorId);
        }

        /// <summary> プロファイルの直線補正を設定して送る </summary>
        public bool SetSensorAngleSnapping(ProfileBase profile, byte sensorId, bool on)
        {
            profile.DpiParam.SensorParam.IsAngleSnappingOn = on;
            return SendSensorFeature(profile, sensorId);
        }

        /// <summary>
        /// Sends the three sensor features together. The transport has no command for them yet,
        /// so nothing is sent and the result is false.
        /// </summary>
        public bool SetSensorFeatureControl(byte profileId, byte sensorId, bool motionSync, bool rippleControl, bool angleSnapping)
        {
            return false;
        }

        /// <summary>
        /// Sets the sensor Fn mode (Sensor FN Mode) and keeps it in SensorParam. The transport has
        /// no command for it yet, so only SensorParam changes.
        /// </summary>
        public bool SetSensorFnMode(byte mode)
        {
            SensorParam.FnMode = mode;
            return false;
        }

        private bool SendSensorFeature(ProfileBase profile, byte sensorId)
        {
            SensorParameter p = profile.DpiParam.SensorParam;
            return SetSensorFeatureControl(profile.ProfileId, sensorId, p.IsMotionSyncOn, p.IsRippleControlOn, p.IsAngleSnappingOn);
        }

        public bool GetReportRate(byte profileId, ref byte speed, ref byte rate)
        {
            return HidDevice.GetReportRate(profileId, ref speed, ref rate);
        }

        /// <summary> 現在のプロファイルにレポートレートを保存する </summary>
        public bool SaveReportrateParam(byte usb_speed, byte rate)
        {
            ProfileBase profile = CurrentProfile;
            if (profile == null)
            {
                return false;
            }
            profile.DpiParam.Speed = usb_speed;
            profile.DpiParam.Rate = rate;
            BackupHarddiskProfile(profile.ID, profile);
            return true;
        }

        /// <summary> レポートレートを送り、成功すれば保存する </summary>
        public bool SetReportrate(byte profileId, byte usb_speed, byte rate, bool isCustom = true)
        {
            if (!HidDevice.SetDevicePollingRate(profileId, usb_speed, rate))
            {
                return false;
            }
            return SaveReportrateParam(usb_speed, rate);
        }

        /// <summary> 現在のプロファイルのレポートレートを変える </summary>
        public bool SetReportrate(byte rate, byte usb_speed)
        {
            return SetReportrate(sel_profile, usb_speed, rate);
        }
        #endregion

        #region バッテリー
        public byte BatteryLevel { get; set; }
        public byte BatteryStatus { get; set; }

        /// <summary> これ以下で残量が少ない </summary>
        public virtual byte LowLevel
        {
            get { return 20; }
        }

        /// <summary>
        /// Reads the battery (Power Management / Battery Status). The transport has no command
        /// for it yet, so this reads nothing and returns false.
        /// </summary>
        public bool GetBattery(ref byte level, ref byte status, ref byte reserved1, ref byte reserved2)
        {
            return false;
        }
        #endregion

        #region LED
        public virtual List<byte> LedRegionType { get; set; }
        public virtual LedEffectIndex[] AvsEffect { get { return null; } }
        public virtual byte[] BrightnessLevel { get { return null; } }
        public virtual List<string[,]> LedPathData { get { return null; } }
        public virtual List<string[,]> LedPathDataSide { get { return null; } }
        public virtual List<Effect> PathEffect { get { return null; } }
        public virtual List<byte[]> LedEffectOrder { get { return null; } }
        public virtual List<Color[]> WaveColorTabel { get { return null; } }
        public virtual AudiovisualDataParam AudioParam { get { return null; } }

        /// <summary> 仮想LED（ソフトウェア効果）を描く </summary>
        public virtual bool IsSupportMouseVirtualLed
        {
            get { return true; }
        }

        /// <summary> 領域の効果の状態を初期化する </summary>
        public virtual bool TurnLedOff(TgLedRegion region)
        {
            region.InitLedDynamicParam();
            return true;
        }

        /// <summary> 全領域の効果の状態を初期化する </summary>
        public virtual bool TurnAllLedOff()
        {
            foreach (TgLedRegion region in RegionList)
            {
                TurnLedOff(region);
            }
            return true;
        }

        /// <summary> 仮想LEDのフレームを送る（LEDを持つ商品が実装） </summary>
        public virtual bool SetHidLedFrame(byte regionId, Color[,] matrix, byte mX, byte mY)
        {
            return false;
        }
        #endregion
    }
}
