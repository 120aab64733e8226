/*
 * Models one keyboard device on top of TgKeyboard. Most travel, rapid-trigger, dead-zone and axis
 * members forward to a single HidDevice call. GetHardWare reads the key ID list and LED ID list
 * from the device, retrying each read up to ten times. It then builds one LED region with a
 * filtered and extended effect list, and reads battery and travel data when those interfaces
 * apply. The MultiLedEffect overrides write one frame of colours into region.LedFramMatrix per
 * call. They keep their progress in region.LedDynamic, where a LedTimer of zero marks the first
 * frame. The explicit ILed and ILedTg members pass straight through to the base members of the
 * same name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BelteTor;

namespace BelteTor
{
    public class TK5990117RT : TgKeyboard, ITgTravelV2, ITravel, ITravelAdvance, ISOCD, ITravelCalibration, IMultiAxisAdjust, IRTAdaptive, IDeadZoneAdjust, ILedTg, ILed
    {
        public static Assembly Assembly = Assembly.GetExecutingAssembly();
        private static Version s_version = Assembly.GetName().Version;
        private static int s_swVersion = (s_version.Major << 24) | (s_version.Minor << 16) | (s_version.Build << 8) | s_version.Revision;

        /// <summary>
        /// Static, so every instance shares it. The ProfileDefalut setter replaces it for all
        /// instances, and CreateProfile copies function parameters from whatever it holds at that
        /// moment.
        /// </summary>
        private static ProfileBase s_profileDefault = new TgLedKeyboardProfile(Assembly);

        #region key-define
        private const double KEY_WIDTH = 44.0;
        private const double KEY_WIDTH_M = 43;
        private const double KEY_WIDTH_L = 56.0;
        private const double KEY_HEIGHT = 42.0;
        private const double KEY_HEIGHT_L = 44.0;
        private const double ROW_MEDIA = 45.0;
        /// <summary>
        /// Row offsets step by 45 from ROW_MEDIA, one key height of 42 plus spacing.
        /// </summary>
        private const double ROW1 = 60.0;
        private const double ROW2 = 105.0;
        private const double ROW3 = 150.0;
        private const double ROW4 = 195.0;
        private const double ROW5 = 240.0;
        private const double ROW6 = 285.0;
        public KeyUnit[] _keyUnitArray;

        private HidKeyParameter[] _hidKeyMap;

        /// <summary>
        /// Built once per instance from MatrixRegionTypes(). GetHardWare indexes it by region
        /// index, so it needs at least as many entries as regions created.
        /// </summary>
        private List<byte> _ledRegionType = MatrixRegionTypes();
        private int[] _matrixIds;
        private List<string[,]> _pathData;

        private LedEffectIndex[] _avsEffect;
        private byte[] _brightnessLevel;

        private const int VA1 = 20;
        private const int VA2 = 150;

        /// <summary>
        /// Seven-colour default palette. MultiLedEffectStatic and MultiLedEffectRainbowW use it
        /// when the profile supplies no colours.
        /// </summary>
        private static Color[] _staticColors = new Color[]
           {
                Color.FromArgb(255,255,0,0),
                Color.FromArgb(255,255,128,0),
                Color.FromArgb(255,255,255,0),
                Color.FromArgb(255,0,255,0),
                Color.FromArgb(255,255,0,128),
                Color.FromArgb(255,128,0,128),
                Color.FromArgb(255,128,0,255)
           };
        private List<Color[]> _waveColorTabel;
        private static Color[] _loopColors = new Color[]
           {
               Color.FromArgb(255, 255, 0, 0), Color.FromArgb(255, 255, 255, 0), Color.FromArgb(255, 167, 244, 50), Color.FromArgb(255, 0, 255, 0), Color.FromArgb(255, 0, 255, 255), Color.FromArgb(255, 0, 0, 255), Color.FromArgb(255, 255, 0, 255), Color.FromArgb(255, 128, 255, 255)
           };

        private readonly uint[,] _rainbowArray;

        private readonly uint[] _lightWaveArray;

        #endregion
        #region -- base --

        public override string ProductName
        {
            get { return "COOL 60/EK60 HE"; }
        }
        public override string FwProductName
        {
            get { return "COOL 60 V2"; }
        }
        public override int SwVersion
        {
            get { return TK5990117RT.s_swVersion; }
        }
        public override ProfileBase ProfileDefalut
        {
            get { return s_profileDefault; }
            set { s_profileDefault = value; }
        }
        public override bool IsSuportWinLock
        {
            get { return true; }
        }

        /// <summary>
        /// Both constructors pass the same two fixed identifiers to the base keyboard. The second
        /// one also hands over the device object.
        /// </summary>
        public TK5990117RT() : base(0x260D, 0x0117) { }

        public TK5990117RT(object deviceObject) : base(0x260D, 0x0117, deviceObject) { }

        protected override void Initialize()
        {
            // Loads images as pack URIs from the TK599RT assembly's Images folder. The product,
            // LED-off and travel views share one picture, and the mask is separate.
            ProductImage = new BitmapImage(new Uri("pack://application:,,,/TK599RT;component/Images/TK599.png"));
            ImgLedOff = new BitmapImage(new Uri("pack://application:,,,/TK599RT;component/Images/TK599.png"));
            ImgMask = new BitmapImage(new Uri("pack://application:,,,/TK599RT;component/Images/TK599_Mask.png"));
            ImgTravel = new BitmapImage(new Uri("pack://application:,,,/TK599RT;component/Images/TK599.png"));
            IsSupportNotification = true;
        }

        /// <summary>
        /// Copies the function parameters of the shared default profile, so every new profile
        /// starts from those settings rather than the bare constructor values.
        /// </summary>
        public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {
            ProfileBase profile = new TgLedKeyboardProfile(id, profileId, name, isOnBoard);
            profile.CopyFunctionParam(s_profileDefault);
            return profile;
        }

        public override ProfileBase CreateProfile(ProfileBase profile)
        {
            return new TgLedKeyboardProfile(profile);
        }

        public override KeyUnit[] KeyUnitArray => this._keyUnitArray;

        public override HidKeyParameter[] HidKeyMap => this._hidKeyMap;

        /// <summary>
        /// Key 0xAA passes 20 * 1.5 = 30 where ordinary keys pass 0. Keys 0xAB and 0xAC use the
        /// overload that takes shape data from GetKeyShapesData instead of a number.
        /// </summary>
        public override void SetKeyLabelParam(List<KeyButtonParamBase> listButtons, KeyLabelParam keyLabelParam, int id, int keyId)
        {
            if (keyId == 0xAA)
                keyLabelParam.SetKeyLabelParam(id, listButtons[id], GetKeyString(keyId), this, 20 * 1.5, 3, GetKeyPosition(keyId));
            else if (keyId == 0xAB || keyId == 0xAC)
                keyLabelParam.SetKeyLabelParam(id, listButtons[id], GetKeyString(keyId), this, 3, GetKeyShapesData(keyId), GetKeyPosition(keyId));
            else
                keyLabelParam.SetKeyLabelParam(id, listButtons[id], GetKeyString(keyId), this, 0, 3, GetKeyPosition(keyId));
        }

        public override List<byte> LedRegionType
        {
            get { return this._ledRegionType; }
            set { this._ledRegionType = value; }
        }

        public override int[] MatrixIds
        {
            get { return this._matrixIds; }
        }
        public override List<string[,]> LedPathData
        {
            get { return this._pathData; }
        }

        private AudiovisualDataParam _audioParam
        {
            // Creates a new parameter object with the same fixed values on every read.
            get { return new AudiovisualDataParam(3, 21, 0.85f); }
        }
        public override AudiovisualDataParam AudioParam { get { return _audioParam; } }

        public override LedEffectIndex[] AvsEffect => this._avsEffect;

        public override byte[] BrightnessLevel => this._brightnessLevel;

        public override List<Color[]> WaveColorTabel => this._waveColorTabel;

        public override uint[,] RainbowArray => this._rainbowArray;

        public override uint[] LightWaveArray => this._lightWaveArray;

        public override bool GetHardWare()
        {
            // Clears the previous key IDs and virtual-key flags so that a repeated call starts
            // from an empty state.
            Array.Clear(KeyButtonIdList, 0, KeyButtonIdList.Length);
            IsVirtual = new bool[256];
            bool ret;
            uint count;
            int tryCount = 0;
            // Retries until the device reports at least as many key IDs as the default profile has
            // buttons, giving up after ten attempts. The array from the last attempt is kept even
            // if it is short.
            do
            {
                byte[] keyArray = new byte[256];
                count = HidDevice.GetKeyIdList(ref keyArray, 256);
                this.KeyButtonIdList = keyArray;
                tryCount++;
            } while (count < ProfileDefalut.ButtonsParam.Count && tryCount < 10);


            // Zero entries are empty slots, so only non-zero IDs count as keys.
            KeyButtonCount = 0;
            foreach (byte key in KeyButtonIdList)
            {
                if (key != 0x00)
                {
                    KeyButtonCount++;
                }
            }
            // If no keys are found, virtual keys, LED regions and battery are all skipped. The
            // travel read at the end still runs.
            ret = KeyButtonCount != 0;
            if (ret)
            {
                AddVirtualKey();
            }

            if (ret && IsLedDevice)
            {
                byte[] ledArray = new byte[256];
                int tryCount2 = 0;
                // Retries the LED ID list up to ten times while the count is not positive. If the
                // count is still zero, the method returns false before touching RegionList.
                do
                {
                    count = HidDevice.GetLedIdList(ref ledArray, ledArray.Length);
                    tryCount2++;
                } while (count <= 0 && tryCount2 < 10);
                ret = count != 0;
                if (!ret)
                    return ret;
                RegionList.Clear();

                // Forces a single region, so only the first LED ID becomes a region however many
                // the device reports.
                count = 1;
                for (int i = 0; i < count; i++)
                {
                    TgLedRegion region = new TgLedRegion();
                    region.LedId = ledArray[i];
                    region.ID = i;

                    region.NameId = RegionNameLangId[i];

                    List<byte> test = new List<byte>();
                    // Fills the type, frame rate, matrix size and supported effect IDs. When this
                    // fails, the region is not added and ret stays false.
                    ret = HidDevice.GetLedAttribute(region.LedId,
                        out region.LedType,
                        out region.Fps,
                        out region.MatrixX,
                        out region.MatrixY,
                        out test);
                    if (ret)
                    {
                        region.EffectList.Clear();
                        // Keeps effect IDs 0 to 22 and 24 to 32, and drops 23 and every ID above
                        // 32.
                        foreach (byte effectId in test)
                        {
                            if (effectId < 23)
                            {
                                region.EffectList.Add(effectId);
                            }
                            else if (effectId == 25 || effectId == 26 || effectId == 27 ||
                                effectId == 30 || effectId == 31 || effectId == 32 ||
                                effectId == 24 || effectId == 29 || effectId == 28)
                            {
                                region.EffectList.Add(effectId);
                            }
                        }

                        if (!(this is ILedV2))
                        {
                            region.LedType = LedRegionType[i];
                        }
                        // The device-reported type is replaced by the local LedRegionType entry
                        // for this index before InitLedDynamicParam uses it.
                        region.LedType = LedRegionType[i];
                        region.InitLedDynamicParam();


                        // Sorting happens before the 0x80-and-up entries are appended, so those
                        // always follow the device effects in list order.
                        LedInterface.SortLedEffect(this, (byte)i, ref region.EffectList);
                        if (i == 0)
                        {
                            region.EffectList.Add(0x80);
                            region.EffectList.Add(0x81);
                            // Some of these entries are added only when a specific device ID is
                            // missing: 26 for 0x82, 27 for 0x84, 25 for 0x88, 24 for 0x90 and 29
                            // for 0x92. The rest are added unconditionally.
                            if (!region.EffectList.Contains(26))
                            {
                                region.EffectList.Add(0x82);
                            }
                            region.EffectList.Add(0x83);
                            if (!region.EffectList.Contains(27))
                            {
                                region.EffectList.Add(0x84);
                            }
                            region.EffectList.Add(0x85);
                            region.EffectList.Add(0x86);
                            region.EffectList.Add(0x87);
                            if (!region.EffectList.Contains(25))
                            {
                                region.EffectList.Add(0x88);
                            }
                            region.EffectList.Add(0x89);
                            region.EffectList.Add(0x8A);
                            if (!region.EffectList.Contains(24))
                            {
                                region.EffectList.Add(0x90);
                            }
                            if (!region.EffectList.Contains(29))
                            {
                                region.EffectList.Add(0x92);
                            }
                            region.EffectList.Add(0x93);
                            region.EffectList.Add(0x94);
                            region.EffectList.Add(0x95);
                            region.EffectList.Add(0x96);
                            region.EffectList.Add(0x98);
                        }
                        RegionList.Add(region);
                    }
                }
            }

            // Queried only when key and LED setup succeeded and the instance implements IBattery.
            if (ret && this is IBattery)
            {
                IBattery device = (IBattery)this;
                byte level = 0;
                byte charge = 0;
                byte length = 0;
                byte mode = 0;
                BatteryInterface.GetBattery(device, ref level, ref charge, ref length, ref mode);
            }
            // Runs whatever ret is, so travel data is read even when key or LED detection failed.
            if (this is ITgTravel)
            {
                ReadTravelInformation();
            }
            return ret;
        }

        /// <summary>
        /// The frame is filled only when LedTimer is zero. The return value then tells the caller
        /// when to push it.
        /// </summary>
        public override bool MultiLedEffectStatic(DeviceBase device, TgLedRegion region, ProfileLedParam ledParam)
        {
            bool ret = false;
            Color[] RowColor = new Color[region.MatrixX * region.MatrixY];
            if (region.LedDynamic.LedTimer == 0)
            {
                if (ledParam.ColorList.Count == 0)
                {
                    for (var i = 0; i < region.MatrixY; i++)
                    {
                        for (var j = 0; j < region.MatrixX; j++)
                        {

                            // RowColor is written as i + j * MatrixY and read back below as i *
                            // MatrixY + j with the loop roles swapped, so LedFramMatrix[x, y] gets
                            // _staticColors[y / 3]. For example, y values 0 to 2 are red and 3 to
                            // 5 are orange.
                            RowColor[(i + j * region.MatrixY)] = _staticColors[i / 3];
                        }
                    }

                    for (var i = 0; i < region.MatrixX; i++)
                    {
                        for (var j = 0; j < region.MatrixY; j++)
                        {
                            region.LedFramMatrix[i, j] = RowColor[i * region.MatrixY + j];
                        }
                    }

                }
                else
                {
                    // With profile colours present, only the first colour is used, and it fills
                    // the whole matrix.
                    region.LedDynamic.StaticParam.Colour = LedInterface.DataToColorArray(ledParam.ColorList)[0];
                    for (var i = 0; i < region.MatrixX; i++)
                    {
                        for (var j = 0; j < region.MatrixY; j++)
                        {
                            region.LedFramMatrix[i, j] = region.LedDynamic.StaticParam.Colour;
                        }
                    }
                }
            }

            // LedTimer climbs from 1 to 41 and then stops. It returns true when it reaches 10, 20,
            // 30 and 40, so a static frame is reported four times and afterwards returns false
            // until the timer is reset.
            if (region.LedDynamic.LedTimer <= 40)
            {
                region.LedDynamic.LedTimer++;
                if (region.LedDynamic.LedTimer % 10 == 0)
                {
                    ret = true;
                }
            }

            return ret;
        }

        public override bool MultiLedEffectRainbowW(DeviceBase device, TgLedRegion region, ProfileLedParam ledParam, int interval)
        {
            int intervalTmr;
            if (region.LedDynamic.LedTimer == 0)
            {
                // On the first frame, either copies the whole palette or takes only the first
                // profile colour. The increment moves LedTimer off zero so this setup runs once.
                List<Color> randColor = LedInterface.DataToColorArray(ledParam.ColorList);
                if (ledParam.ColorList.Count == 0)
                {
                    region.LedDynamic.RainbowWParam.RandColor = new Color[_staticColors.Length];
                    Array.Copy(_staticColors, region.LedDynamic.RainbowWParam.RandColor, _staticColors.Length);
                }
                else
                {
                    region.LedDynamic.RainbowWParam.RandColor = new Color[] { randColor[0] };
                }

                region.LedDynamic.LedTimer++;
            }

            // Scales the step by speed. With interval 30, Slow gives 20, Fast gives 60 and normal
            // gives 30.
            if (ledParam.Speed == LedSpeed.Slow)
            {
                intervalTmr = (int)(interval * 2 / 3.0);
            }
            else if (ledParam.Speed == LedSpeed.Fast)
            {
                intervalTmr = (int)(interval * 4 / 2.0);
            }
            else
            {
                intervalTmr = interval;
            }
            // Accumulates time and advances the rainbow one step only when the total passes 100,
            // keeping the remainder. With a step of 30 from 1: 31, 61, 91, then 121 advances and
            // leaves 21. On other calls the previous frame stays and true is still returned.
            region.LedDynamic.LedTimer += intervalTmr;
            if (region.LedDynamic.LedTimer > 100)
            {
                region.LedDynamic.LedTimer -= 100;
                Color[] RowColor = new Color[region.MatrixX * region.MatrixY];
                // RainbowWRun keeps its progress in the region's Flag and Offset, so successive
                // calls continue the animation instead of restarting it.
                LedInterface.RainbowWRun(RainbowArray, region.LedDynamic.RainbowWParam.RandColor, ref RowColor, (int)region.MatrixX, (int)region.MatrixY, ref region.LedDynamic.RainbowWParam.Flag, ref region.LedDynamic.RainbowWParam.Offset);
                for (var i = 0; i < region.MatrixX; i++)
                {
                    for (var j = 0; j < region.MatrixY; j++)
                    {
                        region.LedFramMatrix[i, j] = RowColor[i * region.MatrixY + j];
                    }
                }
            }

            return true;
        }

        public override bool MultiLedEffectFluxay(DeviceBase device, TgLedRegion region, ProfileLedParam ledParam, int interval)
        {
            const int step = 140;
            // GradientValue is the cycle length: 12000 for Slow, 8000 for normal and 3000 for
            // Fast. A smaller cycle makes the same per-call step cover more of it.
            if (ledParam.Speed == LedSpeed.Slow)
            {
                region.LedDynamic.FluxayParam.GradientValue = 12000;
            }
            else if (ledParam.Speed == LedSpeed.Fast)
            {
                region.LedDynamic.FluxayParam.GradientValue = 3000;
            }
            else
            {
                region.LedDynamic.FluxayParam.GradientValue = 8000;
            }
            if (region.LedDynamic.LedTimer == 0)
            {
                region.LedDynamic.FluxayParam.DelayTmr = 0;
            }

            region.LedDynamic.LedTimer += interval;
            // DelayTmr falls by 140 every call, which shifts every key's phase by the same amount
            // and moves the pattern.
            region.LedDynamic.FluxayParam.DelayTmr -= step;
            Color[] rowColor = new Color[region.MatrixX * region.MatrixY];
            int middleColumn = (int)region.MatrixY / 2;
            // Has five entries, so MatrixX must be at most 5 or the lookup below throws.
            int[] columns = new int[] { 2, 1, 0, 1, 2 };
            for (var i = 0; i < region.MatrixX; i++)
            {
                for (var j = 0; j < region.MatrixY; j++)
                {
                    // The distance from the middle column plus a per-row offset of 2, 1, 0, 1, 2
                    // gives a shape symmetric about the centre column and the centre row.
                    int gridNum = Math.Abs(j - middleColumn) + columns[i];
                    // The phase is ((gridNum * G / 12 + DelayTmr) % G) * 3. With G 8000, gridNum 2
                    // and DelayTmr -140: 1333 - 140 = 1193, modulo 8000 is 1193, times 3 is 3579.
                    rowColor[(i * region.MatrixY + j)] = Calculate_rgb(region.LedDynamic.FluxayParam.GradientValue, (gridNum * region.LedDynamic.FluxayParam.GradientValue / 12 + region.LedDynamic.FluxayParam.DelayTmr) % region.LedDynamic.FluxayParam.GradientValue * 3);
                }
            }

            for (var i = 0; i < region.MatrixX; i++)
            {
                for (var j = 0; j < region.MatrixY; j++)
                {
                    region.LedFramMatrix[i, j] = rowColor[i * region.MatrixY + j];
                }
            }
            return true;
        }

        public byte PerformaceStatus { get; set; }

        public double MinSleepTime => 3;

        public double MaxSleepTime => 30;

        public override Thickness PresetDksMargin => new Thickness(-30, -130, 0, 0);

        public override bool IsSupportAddProfile => false;

        public override int CmdDelay => 10;

        public override Thickness RTProductMargin => this._rtProductMargin;
        public override Thickness RtSelectTipsMargin => new Thickness(270, -3, 0, 0);

        public override bool IsSupportSTFunction => true;

        /// <summary>
        /// Entry and exit both use the same HID call, differing only in the flag.
        /// </summary>
        public bool EntryTravelCalibrationMode()
        {
            return HidDevice.SetTravelCalibration(true);
        }
        public bool ExitTravelCalibrationMode()
        {
            return HidDevice.SetTravelCalibration(false);
        }

        public override TgTravelInformation InitTgTravelInformationV2()
        {
            // Global and per-key travel range from 0.2 to 3.3 and rapid trigger from 0.01 to 2.8,
            // all in steps of 0.01. The defaults are 0.3 for rapid-trigger press and release and
            // 1.2 for global travel.
            TgTravelInformation info = new TgTravelInformation
            {
                Global_Min = 0.2,
                RT_Min = 0.01,
                Single_Min = 0.2,
                Global_Max = 3.3,
                RT_Max =2.8,
                Single_Max = 3.3,
                Global_Step = 0.01,
                RT_Step = 0.01,
                Single_Step = 0.01,
                DefaultRtTravel_Pressed =0.3,
                DefaultRtTravel_Release = 0.3,
                DefaultGlobalTravel = 1.2,
            };

            return info;
        }

        public bool SetRTAdapative(bool open)
        {
            // Sends 1 for on and 0 for off.
            return HidDevice.SetRTAdaptive(Convert.ToByte(open));

        }

        /// <summary>
        /// open is written only when the read succeeds. Only a byte value of 1 counts as on, and
        /// any other value means off.
        /// </summary>
        public bool GetRTAdapative(ref bool open)
        {
            byte value = 0;
            bool ret = HidDevice.GetRTAdaptive(ref value);
            if (ret)
            {
                open = value == 1;
            }
            return ret;
        }

        public double MinValue => 0;

        /// <summary>
        /// Dead-zone range is 0 to 0.08. CurrentValue below is fixed at 0.04 and does not read the
        /// device.
        /// </summary>
        public double MaxValue => 8.0e-2;

        public double CurrentValue => 40*1.0e-3;

        public bool SetDeadZoneValue(byte value)
        {
            // The first argument is always 1, and the byte value is widened to short for the call.
            return HidDevice.SetDeadZoneAdjustment(Convert.ToByte(1), (short)value);
        }

        public byte GetDeadZoneValue()
        {
            short currentValue = 0;
            HidDevice.GetDeadZoneAdjustment(Convert.ToByte(1), ref currentValue);
            // The cast keeps only the low byte. For example, 300 (0x12C) becomes 44 (0x2C).
            return (byte)currentValue;
        }
        /// <summary>
        /// Axis types 0 through 7, in a new array on each read.
        /// </summary>
        public byte[] SupportAxisTypes => new byte[]
        {
                0x00,
                0x01,
                0x02,
                0x03,
                0x04,
                0x05,
                0x06,
                0x07
        };

        /// <summary>
        /// types is filled by the device call for the given keys.
        /// </summary>
        public bool GetAxisType(byte[] keys, ref byte[] types)
        {
            return HidDevice.GetMixedAxis(keys, ref types);
        }
        public bool SetAxisType(byte[] keys, byte type)
        {
            return HidDevice.SetMixedAxis(keys, type);
        }
        public override List<int> MiddleKeyCode { get; }
        public override List<int> FirstColumnKeys { get; }
        public override List<int> LastColumnKeys { get; }
        public override bool IsSupportAudioCustom => true;

        /// <summary>
        /// Backs RTProductMargin. It is an instance field initialiser, so it is set before any
        /// constructor body runs.
        /// </summary>
        private Thickness _rtProductMargin = new Thickness(55, 9, 0, 0);

        private Dictionary<int, int> _keyboardReport;
        public override Dictionary<int, int> KeyboardReport => _keyboardReport;

        public override bool IsSupportReport { get => true; }

        public override int NameSize { get => 130; }

        /// <summary>
        /// Explicit ISOCD implementation that reads and writes the base list directly.
        /// </summary>
        System.Collections.Generic.List<int> ISOCD.SettingSOCDNums { get => base.SettingSOCDNums; set => base.SettingSOCDNums = value; }

        #endregion
        #region -- Led --

        /// <summary>
        /// This member and the explicit ILed members below pass their arguments unchanged to the
        /// base implementation.
        /// </summary>
        void ILedTg.SetAudiovisualizerParam(int profile_sel, int regionSelId, byte asvMode, bool avsSyncedBg)
        {
            base.SetAudiovisualizerParam(profile_sel, regionSelId, asvMode, avsSyncedBg);
        }

        VirtualLedEffectFrame ILed.VirtualLedEffectFrameFunc { get => base.VirtualLedEffectFrameFunc; set => base.VirtualLedEffectFrameFunc = value; }
        

        System.Collections.Generic.List<TgLedRegion> ILed.RegionList { get => base.RegionList; set => base.RegionList = value; }

        TgLedRegion ILed.MainRegion => base.MainRegion;

        BitmapImage ILed.ImgMask { get => base.ImgMask; set => base.ImgMask = value; }
        BitmapImage ILed.ImgLedOff { get => base.ImgLedOff; set => base.ImgLedOff = value; }
        BitmapImage ILed.ImgSideMask { get => base.ImgSideMask; set => base.ImgSideMask = value; }
        BitmapImage ILed.ImgSideLedOff { get => base.ImgSideLedOff; set => base.ImgSideLedOff = value; }
        BitmapImage ILed.ImgReserved { get => base.ImgReserved; set => base.ImgReserved = value; }
        bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool setCmd) => base.SetLedEffect(regionId, effectId, flag, speed, colorList, setCmd);

        /// <summary>
        /// The second SetLedEffect overload also forwards the isRandow flag.
        /// </summary>
        bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool isRandow, bool setCmd) => base.SetLedEffect(regionId, effectId, flag, speed, colorList, isRandow, setCmd);
        bool ILed.SetLedEffectByProfile(int selectedId) => base.SetLedEffectByProfile(selectedId);

        bool ILed.SetLedBrigtness(byte profileId, byte ledId, byte level) => base.SetLedBrigtness(profileId, ledId, level);

        int ILed.RegionIdToSelectedId(byte regionId) => base.RegionIdToSelectedId(regionId);

        byte ILed.SelectedIdToRegionId(int selectedId) => base.SelectedIdToRegionId(selectedId);
        #endregion
    }
}
