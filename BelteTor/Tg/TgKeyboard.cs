using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace BelteTor
{
    /// <summary>
    /// Base of the Tg keyboards: the key ids read from the device, the key and LED tables each
    /// product fills (KeyUnitArray, HidKeyMap, LED region types, effect tables), the LED regions
    /// and effects (sent through HidDevice; the software effects are drawn frame by frame by
    /// LedController through SetLedFrame and the MultiLedEffect* methods), travel / RT /
    /// SOCD, battery and Win lock.
    /// </summary>
    public abstract partial class TgKeyboard : TgDevice
    {
        #region Enums
        /// <summary> LED region type (TgLedRegion.LedType) </summary>
        public enum DeviceDefineLedType : byte
        {
            DEVICE_LED_TYPE_SINGLE_LED = 1,
            DEVICE_LED_TYPE_RGB_MATRIX_LED = 3,
        }
        #endregion

        #region Constructors
        protected TgKeyboard()
        {
            DevType = DeviceType.Keyboard;
        }

        protected TgKeyboard(ushort vid, ushort pid) : base(vid, pid)
        {
            DevType = DeviceType.Keyboard;
        }

        protected TgKeyboard(ushort vid, ushort pid, object deviceObject) : base(vid, pid, deviceObject)
        {
            DevType = DeviceType.Keyboard;
        }
        #endregion

        #region Keys
        /// <summary> Key IDs read from the device (0: empty) </summary>
        public byte[] KeyButtonIdList { get; set; } = new byte[256];

        /// <summary> Number of keys in KeyButtonIdList </summary>
        public int KeyButtonCount { get; set; }

        /// <summary> Virtual keys (keys the device does not have; set by AddVirtualKey) </summary>
        public bool[] IsVirtual { get; set; } = new bool[256];

        /// <summary> Key layout (in on-screen position order) </summary>
        public virtual KeyUnit[] KeyUnitArray { get { return null; } }

        /// <summary> Keys of the HID report </summary>
        public virtual HidKeyParameter[] HidKeyMap { get { return null; } }

        /// <summary> Keyboard report (key ID to HID code) </summary>
        public virtual Dictionary<int, int> KeyboardReport { get { return null; } }

        /// <summary> Supports the keyboard report </summary>
        public virtual bool IsSupportReport { get { return false; } }

        /// <summary> Supports Windows lock </summary>
        public virtual bool IsSuportWinLock { get { return false; } }

        /// <summary>
        /// Reads the key ids (Key ID List) into KeyButtonIdList and the LED regions (GetLedRegions);
        /// the products that read more override it.
        /// </summary>
        public override bool GetHardWare()
        {
            byte[] ids = new byte[256];
            HidDevice.GetKeyIdList(ref ids, ids.Length);
            KeyButtonIdList = ids;
            KeyButtonCount = Array.FindAll(ids, id => id != 0).Length;
            if (KeyButtonCount == 0)
            {
                return false;
            }
            AddVirtualKey();
            return GetLedRegions();
        }

        /// <summary>
        /// Reads profile selId from the device (the keys of KeyButtonIdList, ReadMemorryProfile); a
        /// default profile without keys takes them (TakeDefaultKeys).
        /// </summary>
        public override bool GetMemorryProfile(int selId, out ProfileBase profile)
        {
            bool ret = ReadMemorryProfile(selId, KeyButtonCount, KeyButtonIdList, out profile);
            if (ret)
            {
                TakeDefaultKeys(profile);
            }
            return ret;
        }

        /// <summary> Default HID code of a key (the default profile's key; 0 when none) </summary>
        public int GetKeyValue(int keyId)
        {
            ProfileKeyButtonParam param = ProfileDefalut == null ? null : ProfileDefalut.ButtonsParam.Find(p => p.KeyId == keyId);
            return param == null ? 0 : param.Data[1];
        }

        /// <summary> Keys of the first column, the middle and the last column (keys whose labels are placed differently; set by the product) </summary>
        public virtual List<int> FirstColumnKeys { get { return null; } }
        public virtual List<int> MiddleKeyCode { get { return null; } }
        public virtual List<int> LastColumnKeys { get { return null; } }

        /// <summary> Font size of the travel page </summary>
        public virtual int TravelFontSize { get { return 12; } }

        /// <summary> Monitors profile switches made on the device (implemented by the wireless products) </summary>
        public virtual void InitProfileMonitor()
        {
        }

        /// <summary> Adds the virtual keys (implemented by the products with keys the device does not have) </summary>
        public virtual void AddVirtualKey()
        {
        }

        /// <summary> Uneditable keys (implemented by the product) </summary>
        public virtual void SetUneditableKey(int keyId, KeyButtonParamBase keyButton)
        {
        }

        /// <summary> Sets a key's label (normal key shape, at the key's position) </summary>
        public virtual void SetKeyLabelParam(List<KeyButtonParamBase> listButtons, KeyLabelParam keyLabelParam, int id, int keyId)
        {
            keyLabelParam.SetKeyLabelParam(id, listButtons[id], GetKeyString(keyId), this, 0, 3, GetKeyPosition(keyId));
        }

        /// <summary>
        /// Place of the key on the product picture: the rectangle spanned by its KeyUnit's
        /// PositionPoints (corners), or an empty rectangle at 0,0 when the table does not hold it.
        /// </summary>
        public Rect GetKeyPosition(int keyId)
        {
            KeyUnit unit = FindKeyUnit(keyId);
            if (unit == null || unit.PositionPoints.Count == 0)
            {
                return new Rect();
            }
            Rect rect = new Rect(unit.PositionPoints[0], unit.PositionPoints[0]);
            foreach (Point point in unit.PositionPoints)
            {
                rect.Union(point);
            }
            return rect;
        }

        /// <summary> Key shape (a path drawing the key's rectangle; empty when its position is unknown) </summary>
        public string GetKeyShapesData(int keyId)
        {
            Rect rect = GetKeyPosition(keyId);
            if (rect.Width == 0 || rect.Height == 0)
            {
                return string.Empty;
            }
            return string.Format(CultureInfo.InvariantCulture, "M0,0 H{0} V{1} H0 Z", rect.Width, rect.Height);
        }

        private KeyUnit FindKeyUnit(int keyId)
        {
            return KeyUnitArray == null ? null : Array.Find(KeyUnitArray, u => u.Id == keyId);
        }
        #endregion

        #region Win/Mac and profiles
        /// <summary> The Win key is locked </summary>
        public bool IsWinLock { get; set; }

        /// <summary> Mac mode </summary>
        public bool IsMacMode { get; set; }

        /// <summary> Reads Win lock and Mac mode (Key / Win Lock and Mac Status, 1 is on) </summary>
        public bool GetWinMacStatus(ref bool winLock, ref bool macMode)
        {
            byte win = 0, mac = 0;
            if (!HidDevice.GetWinMacStatus(ref win, ref mac))
            {
                return false;
            }
            winLock = win == 1;
            macMode = mac == 1;
            return true;
        }

        /// <summary> Keeps Win lock and Mac mode and sets the profile's Mac mode to match </summary>
        public void SetWinMacStatus(bool winLock, bool macMode, ref ProfileBase profile)
        {
            IsWinLock = winLock;
            IsMacMode = macMode;
            profile.IsMacMode = macMode;
        }

        /// <summary> Sends the saved LED settings to the profile's slot (on a profile switch) </summary>
        public override void CheckAndSetLed(ProfileBase profile)
        {
            if (this is ILed)
            {
                SetLedEffectByProfile(ObscProfiles.IndexOf(profile));
            }
        }

        /// <summary> Reads the device's profile IDs (Profile / Profile ID List) and returns their count </summary>
        public uint GetProfileIdList(out byte[] profileIds)
        {
            byte[] buf = new byte[256];
            uint count = HidDevice.GetProfileIdList(ref buf, buf.Length);
            profileIds = new byte[count];
            Array.Copy(buf, profileIds, count);
            return count;
        }
        #endregion

        #region SOCD
        /// <summary> SOCD is on </summary>
        public bool IsSocdMode { get; set; }

        /// <summary> Number of keys set in each SOCD group </summary>
        public List<int> SettingSOCDNums { get; set; } = new List<int> { 0, 0, 0, 0 };

        /// <summary> Keys one ST mode may hold (SettingSOCDNums counts them); no file gives it: a pair of opposite keys </summary>
        public virtual int SOCDNums { get { return 2; } }
        #endregion

        #region Battery
        public byte BatteryLevel { get; set; }
        public byte BatteryStatus { get; set; }

        /// <summary> At or below this level the battery is low </summary>
        public virtual byte LowLevel
        {
            get { return 20; }
        }

        /// <summary> Reads the battery state (Power Management / Battery Status) </summary>
        public bool GetBattery(ref byte level, ref byte status, ref byte reserved1, ref byte reserved2)
        {
            return HidDevice.GetBattery(ref level, ref status, ref reserved1, ref reserved2);
        }
        #endregion

        #region LED
        /// <summary> LED region types </summary>
        public virtual List<byte> LedRegionType { get; set; }

        /// <summary>
        /// LedRegionType of the products whose GetHardWare puts it in place of the type the device
        /// reports. No file gives the types (chosen): every region is an RGB matrix (the keys, and
        /// the side strip TK53HRT and TK53P draw as one), for each region a LED ID List can report.
        /// </summary>
        protected static List<byte> MatrixRegionTypes()
        {
            return new List<byte>(System.Linq.Enumerable.Repeat((byte)DeviceDefineLedType.DEVICE_LED_TYPE_RGB_MATRIX_LED, 256));
        }

        /// <summary> Matrix IDs </summary>
        public virtual int[] MatrixIds { get { return null; } }

        /// <summary> Audio visualizer effects </summary>
        public virtual LedEffectIndex[] AvsEffect { get { return null; } }

        /// <summary> Brightness levels </summary>
        public virtual byte[] BrightnessLevel { get { return null; } }

        /// <summary> Paths of the extended LED effects </summary>
        public virtual List<string[,]> LedPathData { get { return null; } }

        /// <summary> Visual effects of the extended effects </summary>
        public virtual List<Effect> PathEffect { get { return null; } }

        /// <summary> Ripple size list </summary>
        public virtual List<byte[]> WaveLevelList { get { return null; } }

        /// <summary> Waterfall list </summary>
        public virtual List<byte[]> WaterfalllList { get { return null; } }

        /// <summary> Lap matrix </summary>
        public virtual int[] LapMatrix { get { return null; } }

        /// <summary> Language IDs of the region names </summary>
        public virtual int[] RegionNameLangId { get { return new int[] { 0 }; } }

        public virtual List<Color[]> WaveColorTabel { get { return null; } }
        public virtual List<Color[]> RaindropColorTabel { get { return null; } }
        public virtual List<Color[]> LedShowColor { get { return null; } }
        public virtual List<Color> LedColor { get { return null; } }
        public virtual uint[,] RainbowArray { get { return null; } }
        public virtual uint[] LightWaveArray { get { return null; } }
        public virtual AudiovisualDataParam AudioParam { get { return null; } }

        /// <summary> Number of LEDs lit at once in the starlit effect </summary>
        public virtual int MaxStarlitCount { get { return 10; } }

        /// <summary> Has LEDs (its regions are read) </summary>
        public bool IsLedDevice { get { return this is ILed; } }

        /// <summary>
        /// Stores the effect of regionId in the current profile (StoreLedEffect; false when the
        /// profile has no LED setting of the region) and restarts its software frames; with setCmd
        /// it is also sent to the device (LED Effect) into the profile's slot.
        /// </summary>
        public bool SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool setCmd = true)
        {
            return SetLedEffect(regionId, effectId, flag, speed, colorList, false, setCmd);
        }

        public bool SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool isRandow, bool setCmd = true)
        {
            if (FindLedParam(CurrentProfile, regionId) == null)
            {
                return false;
            }
            StoreLedEffect(regionId, effectId, flag, speed, colorList, isRandow);
            int selId = RegionIdToSelectedId(regionId);
            if (selId >= 0)
            {
                RegionList[selId].InitLedDynamicParam();
            }
            return !setCmd || HidDevice.SetLedEffect(CurrentProfile.ProfileId, regionId, effectId, flag, speed, colorList);
        }

        /// <summary>
        /// Sends the LED settings of profile selectedId (effect and brightness of each region) to
        /// its slot on the device; the software frames restart from them.
        /// </summary>
        public bool SetLedEffectByProfile(int selectedId)
        {
            ProfileBase profile = ObscProfiles[selectedId];
            bool result = true;
            foreach (ProfileLedParam param in profile.LedParams)
            {
                result &= HidDevice.SetLedEffect(profile.ProfileId, param.RegionId, param.ActiveEffect, param.Flag, param.Speed, param.ColorList)
                    && HidDevice.SetLedBrightness(profile.ProfileId, param.RegionId, param.Brightness);
            }
            InitLedDynamicParam();
            return result;
        }

        /// <summary> Sets every region's frame to black </summary>
        public virtual bool TurnAllLedOff()
        {
            foreach (TgLedRegion region in RegionList)
            {
                for (int i = 0; i < region.LedFramMatrix.GetLength(0); i++)
                {
                    for (int j = 0; j < region.LedFramMatrix.GetLength(1); j++)
                    {
                        region.LedFramMatrix[i, j] = Colors.Black;
                    }
                }
            }
            return true;
        }

        /// <summary> Shows the frame on the on-screen LED picture (implemented by the product) </summary>
        public virtual void SetVirtualLedEffectFrame(int regionId, object obj)
        {
        }

        /// <summary>
        /// Draws the next software frame of region regionSortId (called by LedController every
        /// interval ms): single-LED regions and RGB matrices each through their own drawer.
        /// </summary>
        public virtual bool SetLedFrame(DeviceBase device, int regionSortId, int interval, object obj)
        {
            TgLedRegion region = RegionList[regionSortId];
            if (region.LedType == (byte)DeviceDefineLedType.DEVICE_LED_TYPE_SINGLE_LED)
            {
                return SetSingleLedFrame(device, regionSortId, interval, obj);
            }
            if (region.LedType == (byte)DeviceDefineLedType.DEVICE_LED_TYPE_RGB_MATRIX_LED)
            {
                return SetMultiLedFrame(device, regionSortId, interval, obj);
            }
            return false;
        }

        /// <summary> Frame of a single-colour LED (effects that change only the brightness) </summary>
        public bool SetSingleLedFrame(DeviceBase device, int regionSortId, int interval, object obj)
        {
            return SetMultiLedFrame(device, regionSortId, interval, obj);
        }

        /// <summary>
        /// Draws the effect of the region's LedParams entry in the current profile and sends a
        /// changed frame to the device (SetHidLedFrame). Returns true when the frame changed and
        /// was sent.
        /// </summary>
        public bool SetMultiLedFrame(DeviceBase device, int regionSortId, int interval, object obj)
        {
            TgLedRegion region = RegionList[regionSortId];
            return DrawLedFrame(device, region, interval, obj)
                && SetHidLedFrame(region.LedId, region.LedFramMatrix, region.MatrixX, region.MatrixY);
        }

        /// <summary>
        /// Draws the effect with the MultiLedEffect* method named like the effect
        /// (LedEffectIndex), the audio effects from LedController's levels and the desktop effect
        /// from its screen picture (obj). Returns true when the frame changed.
        /// </summary>
        private bool DrawLedFrame(DeviceBase device, TgLedRegion region, int interval, object obj)
        {
            ProfileLedParam ledParam = FindLedParam(device.CurrentProfile, region.LedId);
            if (ledParam == null)
            {
                return false;
            }
            switch (ledParam.ActiveEffect)
            {
                // LedController's audio effects (full, 1 to 4, RGB + audio) and desktop effect
                case 0x80:
                case 0x93:
                case 0x94:
                case 0x95:
                case 0x96:
                case 0x98:
                    return MultiLedEffectAudio(region, ledParam, obj as double[]);
                case 0x81:
                    return MultiLedEffectDesktop(region, obj as System.Drawing.Bitmap);
            }
            switch ((LedEffectIndex)ledParam.ActiveEffect)
            {
                case LedEffectIndex.Static:
                case LedEffectIndex.AlwaysOn:
                    return MultiLedEffectStatic(device, region, ledParam);
                case LedEffectIndex.Breath:
                case LedEffectIndex.Breathing:
                    return MultiLedEffectBreathing(device, region, ledParam, interval);
                case LedEffectIndex.Wave:
                    return MultiLedEffectLightWave(device, region, ledParam, interval);
                case LedEffectIndex.Colorful:
                    return MultiLedEffectRainbowW(device, region, ledParam, interval);
                case LedEffectIndex.Raindrop:
                    return MultiLedEffectRaindrop(device, region, ledParam);
                case LedEffectIndex.ReactiveLight:
                    return MultiLedEffectKeyboardReactive(device, region, ledParam);
                case LedEffectIndex.ExRunningLight:
                    return MultiLedEffectKeyboardRunningLight(device, region, ledParam, interval);
                case LedEffectIndex.ExStarlit:
                    return MultiLedEffectStarlit(device, region, ledParam);
                case LedEffectIndex.SteadyScroller:
                    return MultiLedEffectSteadyStream(device, region, ledParam, interval);
                case LedEffectIndex.ColorShift:
                    return MultiLedEffectFluxay(device, region, ledParam, interval);
            }
            return false;
        }

        /// <summary> Static: sets every LED to the first colour (first frame only) </summary>
        public virtual bool MultiLedEffectStatic(DeviceBase device, TgLedRegion region, ProfileLedParam ledParam)
        {
            if (region.LedDynamic.LedTimer != 0 || ledParam.ColorList.Count < 3)
            {
                return false;
            }
            region.LedDynamic.LedTimer++;
            Color colour = Color.FromRgb(ledParam.ColorList[0], ledParam.ColorList[1], ledParam.ColorList[2]);
            for (int i = 0; i < region.MatrixX; i++)
            {
                for (int j = 0; j < region.MatrixY; j++)
                {
                    region.LedFramMatrix[i, j] = colour;
                }
            }
            return true;
        }

        // Software effects: implemented by the products that draw them (false for an effect not drawn)
        public virtual bool MultiLedEffectBreathing(DeviceBase device, TgLedRegion region, ProfileLedParam ledParam, int interval) { return false; }
        public virtual bool MultiLedEffectRainbowW(DeviceBase device, TgLedRegion region, ProfileLedParam ledParam, int interval) { return false; }
        public virtual bool MultiLedEffectLightWave(DeviceBase device, TgLedRegion region, ProfileLedParam ledParam, int interval) { return false; }
        public virtual bool MultiLedEffectKeyboardRunningLight(DeviceBase device, TgLedRegion region, ProfileLedParam ledParam, int interval) { return false; }
        public virtual bool MultiLedEffectSteadyStream(DeviceBase device, TgLedRegion region, ProfileLedParam ledParam, int interval) { return false; }
        public virtual bool MultiLedEffectFluxay(DeviceBase device, TgLedRegion region, ProfileLedParam ledParam, int interval) { return false; }
        public virtual bool MultiLedEffectKeyboardReactive(DeviceBase device, TgLedRegion region, ProfileLedParam ledParam) { return false; }
        public virtual bool MultiLedEffectRaindrop(DeviceBase device, TgLedRegion region, ProfileLedParam ledParam) { return false; }
        public virtual bool MultiLedEffectStarlit(DeviceBase device, TgLedRegion region, ProfileLedParam ledParam) { return false; }

        /// <summary>
        /// Audio spectrum: no file gives its drawing. The levels are split into AudioParam.Step
        /// bands across the columns; a band's mean times AudioParam.Ratio (cut to 1) lights its
        /// columns from the last row up, in AudioParam.Level steps. The colour follows the
        /// profile's AvsMode entry of AvsEffect: Static the region's first colour, any other the
        /// colour wheel across the columns. A product without AudioParam draws nothing.
        /// </summary>
        private bool MultiLedEffectAudio(TgLedRegion region, ProfileLedParam ledParam, double[] levels)
        {
            AudiovisualDataParam audio = AudioParam;
            if (audio == null || levels == null || levels.Length == 0 || audio.Step <= 0 || audio.Level <= 0)
            {
                return false;
            }
            bool isStatic = AvsEffect != null && ledParam.AvsMode < AvsEffect.Length && AvsEffect[ledParam.AvsMode] == LedEffectIndex.Static && ledParam.ColorList.Count >= 3;
            for (int y = 0; y < region.MatrixY; y++)
            {
                int band = y * audio.Step / region.MatrixY;
                int first = band * levels.Length / audio.Step;
                int last = Math.Max(first + 1, (band + 1) * levels.Length / audio.Step);
                double mean = 0;
                for (int i = first; i < last; i++)
                {
                    mean += levels[i] / (last - first);
                }
                double height = Math.Floor(Math.Min(1, mean * audio.Ratio) * audio.Level) / audio.Level;
                Color colour = isStatic ? Color.FromRgb(ledParam.ColorList[0], ledParam.ColorList[1], ledParam.ColorList[2]) : Calculate_rgb(region.MatrixY, y * 3);
                for (int x = 0; x < region.MatrixX; x++)
                {
                    region.LedFramMatrix[x, y] = region.MatrixX - x <= Math.Round(height * region.MatrixX) ? colour : Colors.Black;
                }
            }
            return true;
        }

        /// <summary>
        /// Desktop colours: each LED takes the colour of the screen picture at its place, the
        /// matrix laid over the whole screen.
        /// </summary>
        private static bool MultiLedEffectDesktop(TgLedRegion region, System.Drawing.Bitmap screen)
        {
            if (screen == null)
            {
                return false;
            }
            for (int x = 0; x < region.MatrixX; x++)
            {
                for (int y = 0; y < region.MatrixY; y++)
                {
                    System.Drawing.Color pixel = screen.GetPixel((2 * y + 1) * screen.Width / (2 * region.MatrixY), (2 * x + 1) * screen.Height / (2 * region.MatrixX));
                    region.LedFramMatrix[x, y] = Color.FromRgb(pixel.R, pixel.G, pixel.B);
                }
            }
            return true;
        }

        /// <summary>
        /// Colour at value on a colour wheel of three gradientValue-long segments (red to green,
        /// green to blue, blue to red); value wraps.
        /// </summary>
        protected static Color Calculate_rgb(int gradientValue, int value)
        {
            if (gradientValue <= 0)
            {
                return Colors.Black;
            }
            int total = gradientValue * 3;
            value = ((value % total) + total) % total;
            byte up = (byte)(255L * (value % gradientValue) / gradientValue);
            byte down = (byte)(255 - up);
            switch (value / gradientValue)
            {
                case 0:
                    return Color.FromRgb(down, up, 0);
                case 1:
                    return Color.FromRgb(0, down, up);
                default:
                    return Color.FromRgb(up, 0, down);
            }
        }
        #endregion

        #region Effect speed
        /// <summary> The effect speed can be changed (the products where it cannot override these) </summary>
        public virtual bool IsLedSpeedAdjust { get { return true; } }
        public virtual bool IsWaveSpeedAdjust { get { return true; } }
        public virtual bool IsNeaoSpeedAdjust { get { return true; } }
        public virtual bool IsRainDropSpeedAdjust { get { return true; } }
        #endregion
    }
}
