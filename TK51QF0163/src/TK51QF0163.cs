/*
 * Describes one keyboard model to the shared keyboard framework. It supplies product images,
 * profile creation, key labels and rules for which keys can't be edited, and it exposes base-class
 * LED and battery members through explicit interface implementations. GetHardWare has to run
 * before LED work, because it fills KeyButtonIdList, KeyButtonCount and RegionList from the HID
 * device and then queries the battery. MultiLedEffectStatic is called repeatedly for a region and
 * uses region.LedDynamic.LedTimer as its frame counter. Every instance shares one static default
 * profile: CreateProfile copies its function parameters, and the ProfileDefalut setter replaces
 * it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Media;
using BelteTor;

namespace BelteTor
{
    public class TK51QF0163 : TgKeyboard, ILedTg, ILed, IBattery
    {
        const double KEY_WIDTH = 31.0;
        const double KEY_HEIGHT = 32.0;
        const double ROW_MEDIA = 67;
        const double ROW1 = 16.0;
        const double ROW2 = 55;
        const double ROW3 = 86;
        const double ROW4 = 117;
        const double ROW5 = 148;
        const double ROW6 = 179;
        public KeyUnit[] _keyUnitArray;
        private HidKeyParameter[] _hidKeyMap;

        /// <summary>
        /// Starts as the list returned by the static MatrixRegionTypes call and can be replaced
        /// through LedRegionType. GetHardWare indexes it by region position, so it needs an entry
        /// for every region that gets built.
        /// </summary>
        private System.Collections.Generic.List<byte> _ledRegionType = MatrixRegionTypes();
        private int[] _matrixIds;
        private System.Collections.Generic.List<string[,]> _pathData;
        private LedEffectIndex[] _avsEffect;
        private byte[] _brightnessLevel;
        const int VA1 = 20;
        const int VA2 = 150;
        private System.Collections.Generic.List<System.Windows.Media.Color[]> _waveColorTabel;
        private readonly uint[,] _rainbowArray;

        public override string ProductName
        {
            get { return "DK108 PRO"; }
        }
        public override Int32 SwVersion
        {
            get { return s_swVersion; }
        }
        public override ProfileBase ProfileDefalut
        {
            get
            {
                return s_profileDefault;
            }
            set
            {
                s_profileDefault = value;
            }
        }
        public override bool IsSuportWinLock { get => true; }

        /// <summary>
        /// Both constructors pass the same pair of identifiers to the base class; the second also
        /// hands over the device object.
        /// </summary>
        public TK51QF0163() : base(0x260D, 0x0163) { }

        public TK51QF0163(object deviceObject) : base(0x260D, 0x0163, deviceObject) { }

        protected override void Initialize()
        {
            // ProductImage and ImgLedOff load the same embedded pack resource, so the unlit view
            // shows the same picture as the product image. ImgMask comes from a separate resource.
            ProductImage = new BitmapImage(new Uri("pack://application:,,,/TK51QF0163;component/Images/TK51QF.png"));
            ImgLedOff = new BitmapImage(new Uri("pack://application:,,,/TK51QF0163;component/Images/TK51QF.png"));
            ImgMask = new BitmapImage(new Uri("pack://application:,,,/TK51QF0163;component/Images/TK51QF_Mask.png"));
            IsSupportNotification = true;
        }

        public override ProfileBase CreateProfile(Int32 id, byte profileId, String name, bool isOnBoard)
        {
            // A new profile starts from the shared default's function parameters, so a default
            // replaced through ProfileDefalut affects every profile created after that.
            ProfileBase profile = new TgLedKeyboardProfile(id, profileId, name, isOnBoard);
            profile.CopyFunctionParam(s_profileDefault);
            return profile;
        }

        public override ProfileBase CreateProfile(ProfileBase profile)
        {
            // Builds from the given profile and does not copy anything from the shared default.
            return new TgLedKeyboardProfile(profile);
        }
        public override KeyUnit[] KeyUnitArray { get { return _keyUnitArray; } }
        public override HidKeyParameter[] HidKeyMap { get { return _hidKeyMap; } }
        public override System.Collections.Generic.List<byte> LedRegionType { get { return _ledRegionType; } set { _ledRegionType = value; } }
        public override int[] MatrixIds { get { return _matrixIds; } }
        public override System.Collections.Generic.List<string[,]> LedPathData { get { return _pathData; } }
        /// <summary>
        /// A new parameter object is built on every read, so a caller that changes the returned
        /// object doesn't change what the next read of AudioParam returns.
        /// </summary>
        private AudiovisualDataParam _audioParam { get { return new AudiovisualDataParam(3, 21, 0.85f);  } }
        public override AudiovisualDataParam AudioParam { get { return _audioParam; } }
        public override LedEffectIndex[] AvsEffect { get { return _avsEffect; } }
        public override byte[] BrightnessLevel { get { return _brightnessLevel; } }
        public override System.Collections.Generic.List<Color[]> WaveColorTabel { get { return _waveColorTabel; } }
        public override UInt32[,] RainbowArray { get { return _rainbowArray; } }

        /// <summary>
        /// Reads the key and LED layout from the HID device. It returns true only when at least one
        /// non-zero key id was read and, for LED devices, an LED id list and the first region's
        /// attributes were read. The key id list is read again, up to ten times in total, while the
        /// device reports fewer ids than the default profile has buttons. After ten tries the last
        /// list is kept anyway.
        /// </summary>
        public override bool GetHardWare()
        {
            Array.Clear(KeyButtonIdList, 0, KeyButtonIdList.Length);
            IsVirtual = new bool[256];
            bool status;
            UInt32 Count;
            int retry = 0;
            do
            {
                // A fresh 256-byte buffer is used on each attempt, so ids left over from an
                // earlier read can't carry into the next list.
                byte[] keyList = new byte[256];
                Count = HidDevice.GetKeyIdList(ref keyList, 256);
                KeyButtonIdList = keyList;
            } while (Count < ProfileDefalut.ButtonsParam.Count && ++retry < 10);
            // Zero bytes mark empty slots. For example, a list with 104 non-zero ids gives
            // KeyButtonCount 104, while a list of all zeros makes the method return false before
            // any LED or battery work.
            KeyButtonCount = 0;
            foreach (byte id in KeyButtonIdList)
            {
                if (id != 0)
                    KeyButtonCount++;
            }
            status = (KeyButtonCount != 0);

            if (status)
            {
                AddVirtualKey();
            }

            if (status && IsLedDevice)
            {
                byte[] regionIdList = new byte[256];
                int count = 0;
                do
                {
                    // Count is unsigned, so this loop retries only while the device reports zero
                    // ids, for ten reads at most.
                    Count = HidDevice.GetLedIdList(ref regionIdList, regionIdList.Length);
                } while (Count <= 0 && ++count < 10);
                status = (Count != 0);
                if (!status)
                {
                    return status;
                }

                RegionList.Clear();
                // Only the first entry of the LED id list becomes a region, whatever count the
                // device returned.
                Count = 1;
                for (int i = 0; i < Count; i++)
                {
                    TgLedRegion region = new TgLedRegion();
                    region.LedId = regionIdList[i];
                    region.ID = i;
                    region.NameId = (Byte)(RegionNameLangId[i]);
                    List<byte> ledDynamicList = new List<byte>();
                    // If reading the attributes fails, the region isn't added and status stays
                    // false, which is the value the method returns.
                    status = HidDevice.GetLedAttribute(region.LedId, out region.LedType, out region.Fps, out region.MatrixX, out region.MatrixY, out ledDynamicList);

                    if (status)
                    {
                        region.EffectList.Clear();
                        // Ids below 23 and ids 24 through 32 are kept. Id 23 and every id above 32
                        // are dropped.
                        foreach (byte effect_id in ledDynamicList)
                        {
                            if (effect_id < 23)
                            {
                                region.EffectList.Add(effect_id);
                            }
                            else if (effect_id == 25 || effect_id == 26 || effect_id == 27 || effect_id == 30 || effect_id == 31 || effect_id == 32 || effect_id == 24 || effect_id == 29 || effect_id == 28)
                            {
                                region.EffectList.Add(effect_id);
                            }
                        }

                        if (!(this is ILedV2))
                        {
                            region.LedType = LedRegionType[i];
                        }

                        // The LED type reported by the device is overwritten with the
                        // LedRegionType entry at the same position, before InitLedDynamicParam
                        // runs.
                        region.LedType = LedRegionType[i];
                        region.InitLedDynamicParam();
                        // Sorting happens before the 0x80-and-up ids are appended, so those stay
                        // at the end in the order they are added here.
                        LedInterface.SortLedEffect<ILed>(this, i, ref region.EffectList);
                        if (i == 0)
                        {
                            // Only the first region gets these extra entries. Some of them are
                            // added only when the device list lacks a paired id; for example, 0x82
                            // is skipped when 0x1a is already present.
                            region.EffectList.Add(0x80);
                            region.EffectList.Add(0x81);
                            if (!region.EffectList.Contains(0x1a))
                                region.EffectList.Add(0x82);
                            region.EffectList.Add(0x83);
                            if (!region.EffectList.Contains(0x1b))
                                region.EffectList.Add(0x84);
                            region.EffectList.Add(0x85);
                            region.EffectList.Add(0x86);
                            region.EffectList.Add(0x87);
                            if (!region.EffectList.Contains(0x19))
                                region.EffectList.Add(0x88);

                            region.EffectList.Add(0x89);
                            region.EffectList.Add(0x8a);
                            if (!region.EffectList.Contains(0x18))
                                region.EffectList.Add(0x90);
                            if (!region.EffectList.Contains(0x1c))
                                region.EffectList.Add(0x91);
                            if (!region.EffectList.Contains(0x1d))
                                region.EffectList.Add(0x92);
                        }
                        RegionList.Add(region);
                    }
                }
            }

            // The battery query runs only after a successful hardware read, and nothing it returns
            // changes status.
            if (status && this != null)
            {
                TK51QF0163 device = this as TK51QF0163;
                byte power_lvl = 0;
                byte power_sta = 0;
                byte chg_sta = 0;
                byte led_soft_onoff = 0;
                BatteryInterface.GetBattery<IBattery>(device, ref power_lvl, ref power_sta, ref chg_sta, ref led_soft_onoff);
            }

            return status;
        }

        /// <summary>
        /// Paints a full frame into region.LedFramMatrix only on the first call, while LedTimer is
        /// 0; after that each call just advances the timer. The timer stops at 41. The method
        /// returns true when the new timer value is 10, 20, 30 or 40, so four times in all, and
        /// false on every other call.
        /// </summary>
        public override bool MultiLedEffectStatic(DeviceBase device, TgLedRegion region, ProfileLedParam ledParam)
        {
            bool result = false;
            Color[] staticColor = new Color[region.MatrixX * region.MatrixY];
            if (region.LedDynamic.LedTimer == 0)
            {
                // With no profile colors, the frame is painted in bands from _staticColors, picked
                // by Y index divided by three: Y 0–2 get the first color, Y 3–5 the second, and so
                // on. For the seven-entry table, MatrixY must stay at 21 or below.
                if (ledParam.ColorList.Count == 0)
                {
                    for (int i = 0; i < region.MatrixY; i++)
                    {
                        for (int j = 0; j < region.MatrixX; j++)
                        {
                            // The buffer is written at y + x*MatrixY and read back at row*MatrixY
                            // + col, which is the same cell. For example, with MatrixY 6, x=2 and
                            // y=4 write index 16 with color 1, and row 2, col 4 read index 16.
                            staticColor[i + j * region.MatrixY] = _staticColors[i / 3];
                        }
                    }
                    for (int row = 0; row < region.MatrixX; row++)
                    {
                        for (int col = 0; col < region.MatrixY; col++)
                        {
                            region.LedFramMatrix[row, col] = staticColor[row * region.MatrixY + col];
                        }
                    }
                }
                else
                {
                    // Only the first decoded color is used. It is stored as StaticParam.Colour and
                    // fills every cell of the frame.
                    region.LedDynamic.StaticParam.Colour = LedInterface.DataToColorArray(ledParam.ColorList)[0];
                    for (int row = 0; row < region.MatrixX; row++)
                    {
                        for (int col = 0; col < region.MatrixY; col++)
                        {
                            region.LedFramMatrix[row, col] = region.LedDynamic.StaticParam.Colour;
                        }
                    }
                }
            }
            if (region.LedDynamic.LedTimer <= 40)
            {
                region.LedDynamic.LedTimer++;
                if (region.LedDynamic.LedTimer % 10 == 0)
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// The seven band colors for the default static frame, indexed by Y divided by three.
        /// </summary>
        static Color[] _staticColors = new Color[] { Color.FromArgb(0xFF, 0xFF, 0x00, 0x00),
                                                        Color.FromArgb(0xFF, 0xFF, 0x80, 0x00),
                                                        Color.FromArgb(0xFF, 0xFF, 0xFF, 0x00),
                                                        Color.FromArgb(0xFF, 0x00, 0xFF, 0x00),
                                                        Color.FromArgb(0xFF, 0xFF, 0x00, 0x80),
                                                        Color.FromArgb(255,128,0,128),
                                                        Color.FromArgb(255, 128, 0, 255),
                                                        };
        static Color[] _loopColors = new Color[] { Color.FromArgb(0xFF, 0xFF, 0x00, 0x00),
                                                    Color.FromArgb(0xff, 0xff, 0xff, 0),
                                                    Color.FromArgb(255,167,244,50),
                                                    Color.FromArgb(0xFF, 0x00, 0xFF, 0x00),
                                                    Color.FromArgb(0xFF, 0x00, 0xFF, 0xFF),
                                                    Color.FromArgb(0xFF, 0x00, 0x00, 0xFF),
                                                    Color.FromArgb(0xFF, 0xFF, 0x00, 0xFF),
                                                    Color.FromArgb(255,128,255,255)};

        public static System.Reflection.Assembly Assembly = System.Reflection.Assembly.GetExecutingAssembly();
        private static Version s_version = Assembly.GetName().Version;
        private static Int32 s_swVersion = (s_version.Major << 24) | (s_version.Minor << 16) | (s_version.Build << 8) | s_version.Revision;
        /// <summary>
        /// One default profile, built from this assembly, is shared by every instance and by
        /// CreateProfile.
        /// </summary>
        private static ProfileBase s_profileDefault = new TgLedKeyboardProfile(Assembly);
        /// <summary>
        /// The ILedTg, ILed and IBattery members below are explicit implementations that forward to
        /// the same-named base members. The interface view and the base view therefore read and
        /// write one shared state.
        /// </summary>
        void ILedTg.SetAudiovisualizerParam(int profile_sel, int regionSelId, byte asvMode, bool avsSyncedBg)
        {
            base.SetAudiovisualizerParam(profile_sel, regionSelId, asvMode, avsSyncedBg);
        }

        public byte PerformaceStatus { get; set; }
        public double MinSleepTime { get { return 3.0; } }
        public double MaxSleepTime { get { return 30.0; } }

        VirtualLedEffectFrame ILed.VirtualLedEffectFrameFunc
        {
            get
            {
                return base.VirtualLedEffectFrameFunc;
            }

            set
            {
                base.VirtualLedEffectFrameFunc = value;
            }
        }

        List<TgLedRegion> ILed.RegionList
        {
            get
            {
                return base.RegionList;
            }

            set
            {
                base.RegionList = value;
            }
        }

        TgLedRegion ILed.MainRegion
        {
            get
            {
                return base.MainRegion;
            }
        }

        BitmapImage ILed.ImgMask
        {
            get
            {
                return base.ImgMask;
            }

            set
            {
                base.ImgMask = value;
            }
        }

        BitmapImage ILed.ImgLedOff
        {
            get
            {
                return base.ImgLedOff;
            }

            set
            {
                base.ImgLedOff = value;
            }
        }

        BitmapImage ILed.ImgSideMask
        {
            get
            {
                return base.ImgSideMask;
            }

            set
            {
                base.ImgSideMask = value;
            }
        }

        BitmapImage ILed.ImgSideLedOff
        {
            get
            {
                return base.ImgSideLedOff;
            }

            set
            {
                base.ImgSideLedOff = value;
            }
        }

        BitmapImage ILed.ImgReserved
        {
            get
            {
                return base.ImgReserved;
            }

            set
            {
                base.ImgReserved = value;
            }
        }

        /// <summary>
        /// Disables the button when its key id is in the fixed set, or when its FunctionId is one
        /// of 39 through 48, 56 or 65. Separately, a FunctionId of 10 with Data[0] from 160 to 165
        /// is disabled for any key. The method only sets IsEnabled to false and never sets it back
        /// to true.
        /// </summary>
        public override void SetUneditableKey(Int32 keyId, KeyButtonParamBase keyButton)
        {
            switch (keyId)
            {
                case 107:
                case (int)RealKeyIndex.Win:
                case (int)RealKeyIndex.VolumneUp:
                case (int)RealKeyIndex.VolumneDown:
                case 174:
                case (int)RealKeyIndex.Fn:
                case (int)MultimediaKeyIndex.ApMedia:
                case (int)MultimediaKeyIndex.ApMail:
                    keyButton.IsEnabled = false;
                    break;
                default:
                    if (keyButton.FunctionId == 39 ||
                        keyButton.FunctionId == 40 ||
                        keyButton.FunctionId == 41 ||
                        keyButton.FunctionId == 42 ||
                        keyButton.FunctionId == 43 ||
                        keyButton.FunctionId == 48 ||
                        keyButton.FunctionId == 47 ||
                        keyButton.FunctionId == 44 ||
                        keyButton.FunctionId == 45 ||
                        keyButton.FunctionId == 46 ||
                        keyButton.FunctionId == 56 ||
                        keyButton.FunctionId == 65)
                    {
                        keyButton.IsEnabled = false;
                    }
                    break;
            }
            // Thanks to && short-circuiting, Data[0] is read only when FunctionId is 10, so
            // buttons with other functions may have empty Data.
            if (keyButton.FunctionId == 10 &&
               keyButton.Data[0] >= 160 && keyButton.Data[0] <= 165)
            {
                keyButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Maps Fn to Win, ApMedia to volume up and ApMail to volume down, so those keys show the
        /// labels of the keys they map to. Any other id passes through unchanged.
        /// </summary>
        public Int32 GetNewStringKeyId(Int32 keyId)
        {
            if (keyId == (Int32)RealKeyIndex.Fn)
            {
                keyId = (Int32)RealKeyIndex.Win;
            }
            else if (keyId == (Int32)MultimediaKeyIndex.ApMedia)
            {
                keyId = (Int32)RealKeyIndex.VolumneUp;
            }
            else if (keyId == (Int32)MultimediaKeyIndex.ApMail)
            {
                keyId = (Int32)RealKeyIndex.VolumneDown;
            }
            return keyId;
        }
        /// <summary>
        /// Linear search of KEY_ID_STRING_ARRAY for the remapped id. When nothing matches, index
        /// stays 0 and the first entry's string is returned.
        /// </summary>
        public override String GetKeyString(Int32 keyId)
        {
            keyId = GetNewStringKeyId(keyId);
            Int32 index = 0;
            for (Int32 i = 0; i < TgKeyboard.KEY_ID_STRING_ARRAY.Length; i++)
            {
                if (TgKeyboard.KEY_ID_STRING_ARRAY[i].Value == keyId)
                {
                    index = i;
                    break;
                }
            }
            return TgKeyboard.KEY_ID_STRING_ARRAY[index].KeyString;
        }

        public override void SetKeyLabelParam(List<KeyButtonParamBase> listButtons, KeyLabelParam keyLabelParam, int id, int keyId)
        {
            // The check uses the id before remapping. Win and the two volume keys get no label,
            // while Fn, ApMedia and ApMail still get labels, taken from those three keys' strings
            // through GetKeyString.
            if (keyId != (Int32)RealKeyIndex.Win && keyId != (Int32)RealKeyIndex.VolumneUp && keyId != (Int32)RealKeyIndex.VolumneDown)
            {
                keyLabelParam.SetKeyLabelParam(id, listButtons[id], GetKeyString(keyId), this, 0.0, 3.0, GetKeyPosition(keyId));
            }
        }

        bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool setCmd)
        {
            return base.SetLedEffect(regionId, effectId, flag, speed, colorList, setCmd);
        }
        bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool isRandow, bool setCmd)
        {
            return base.SetLedEffect(regionId, effectId, flag, speed, colorList, isRandow, setCmd);
        }

        bool ILed.SetLedEffectByProfile(int selectedId)
        {
            return base.SetLedEffectByProfile(selectedId);
        }
        bool ILed.SetLedBrigtness(byte profileId, byte ledId, byte level)
        {
            return base.SetLedBrigtness(profileId, ledId, level);
        }
        Int32 ILed.RegionIdToSelectedId(byte regionId)
        {
            return base.RegionIdToSelectedId(regionId);
        }
        byte ILed.SelectedIdToRegionId(Int32 selectedId)
        {
            return base.SelectedIdToRegionId(selectedId);
        }

        byte IBattery.BatteryLevel
        {
            get
            {
                return base.BatteryLevel;
            }

            set
            {
                base.BatteryLevel = value;
            }
        }

        byte IBattery.BatteryStatus
        {
            get
            {
                return base.BatteryStatus;
            }

            set
            {
                base.BatteryStatus = value;
            }
        }
    }
}
