/*
 * Describes one keyboard model for the shared TgKeyboard layer, with fixed key-canvas geometry, a
 * packed software version and a default profile. GetHardWare must run first: it reads the key IDs,
 * builds the LED regions and their effect lists, then reads battery and SOCD state. GetProfiles
 * then matches each on-board profile with a saved disk copy, or reads it from device memory and
 * backs it up. It also picks the selected profile and syncs the Win/Mac state. Most interface
 * members are explicit forwards to the base class.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using UsbHidDevice;

using Color = System.Windows.Media.Color;
using System.Windows.Controls.Primitives;
namespace BelteTor
{
    public class TgBinder : UBinder
    {

        /// <summary>
        /// Ignores assemblyName and resolves typeName only inside the executing assembly, so
        /// serialized type names must be full names of types defined here; an unknown name yields
        /// null from Assembly.GetType.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            return Assembly.GetExecutingAssembly().GetType(typeName);
        }

    }
    public partial class TK53P : TgKeyboard, IBattery, ILedTg, ILed, ISOCDSingle, ISupportLedDelayAdiust, IMutiKeyAssign
    {





        private const double KEY_WIDTH = 36;
        private const double KEY_HEIGHT = 36;
        private const double ROW_MEDIA = 43;
        private const double ROW1 = 21;
        /// <summary>
        /// Second row sits one key height plus a 13-unit gap below the first: 21 + 36 + 13 = 70.
        /// </summary>
        private const double ROW2 = ROW1 + 1 * KEY_HEIGHT + 13;
        private const double ROW3 = 107;
        private const double ROW4 = 144;
        private const double ROW5 = 182;
        private const double ROW6 = 220;
        public static Assembly Assembly = Assembly.GetExecutingAssembly();


        private static Version s_version = Assembly.GetName().Version;
        private static int s_swVersion = s_version.Major << 24 | s_version.Minor << 16 | s_version.Build << 8 | s_version.Revision;
        /// <summary>
        /// Shared by every instance; CreateProfile copies function parameters from it, and the
        /// ProfileDefalut setter replaces it for all instances.
        /// </summary>
        private static ProfileBase s_profileDefault = new TgLedKeyboardProfile(Assembly);
        public override string ProductName
        {
            get { return "FLEX 87"; }
        }
        public override int SwVersion
        {
            get
            {
                return s_swVersion;
            }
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
        public override bool IsSuportWinLock
        {
            get { return true; }
        }

        /// <summary>
        /// Both constructors pass the same pair of identifiers to the base class; the second also
        /// hands over an existing device object.
        /// </summary>
        public TK53P() : base(0x260D, 0x210) { }

        public TK53P(object deviceObject) : base(0x260D, 0x210, deviceObject) { }

        public override int ReportId
        {
            get { return 0x0A; }
        }
        /// <summary>
        /// Drives a preview image for single-colour regions only, using the red channel of the
        /// first matrix cell scaled by the region's brightness. Brightness 255 and red 128 give an
        /// opacity of about 0.50, and brightness 0 hides the image. Any other object type is
        /// ignored.
        /// </summary>
        public override void SetVirtualLedEffectFrame(int regionId, object obj)
        {
            var image = obj as System.Windows.Controls.Image;
            if (image != null)
            {
                var region = RegionList[regionId];
                if (region.LedType == 1)
                {
                    double rgbScale = CurrentProfile.LedParams[region.ID].Brightness / 255.0;
                    var c = region.LedFramMatrix;
                    image.Opacity = rgbScale * c[0, 0].R / 255.0;
                }
            }
        }
        public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {
            // New profiles take their function parameters from the shared default so that their
            // button lists match ProfileDefalut, which GetHardWare and GetProfiles compare counts
            // against.
            var kp = new TgLedKeyboardProfile(id, profileId, name, isOnBoard);
            kp.CopyFunctionParam(s_profileDefault);
            return kp;
        }
        public override ProfileBase CreateProfile(ProfileBase profile)
        {
            return new TgLedKeyboardProfile(profile);
        }
        public KeyUnit[] _keyUnitArray;
        public override KeyUnit[] KeyUnitArray
        {
            get
            {
                return _keyUnitArray;
            }
        }

        private HidKeyParameter[] _hidKeyMap;
        public override HidKeyParameter[] HidKeyMap
        {
            get
            {
                return _hidKeyMap;
            }
        }
        private List<byte> _ledRegionType = MatrixRegionTypes();
        public override List<byte> LedRegionType
        {
            get
            {
                return _ledRegionType;
            }
            set
            {
                _ledRegionType = value;
            }
        }
        // No file gives the region names: TgKeyboard's default 0 for each region.
        private int[] _regionNameLangId = new int[256];
        public override int[] RegionNameLangId
        {
            get
            {
                return _regionNameLangId;
            }
        }
        private const int VA1 = 0x14;
        private const int VA2 = 0x96;
        private List<Color[]> _waveColorTabel;
        public override List<Color[]> WaveColorTabel
        {
            get
            {
                return _waveColorTabel;
            }
        }
        private int _matixVerId = 0;
        private int[][] _matrixIds;
        /// <summary>
        /// Always reads the first table of _matrixIds, because _matixVerId stays 0 in this class.
        /// </summary>
        public override int[] MatrixIds
        {
            get
            {
                return _matrixIds[_matixVerId];
            }
        }
        private int[] _matrixRow;
        private List<string[,]> _pathData;
        public override List<string[,]> LedPathData
        {
            get
            {
                return _pathData;
            }
        }
        private LedEffectIndex[] _avsEffect;
        public override LedEffectIndex[] AvsEffect
        {
            get
            {
                return _avsEffect;
            }
        }
        private byte[] _brightnessLevel;
        public override byte[] BrightnessLevel
        {
            get { return _brightnessLevel; }
        }
        private readonly List<byte[]> _waveLevelList;
        public override List<byte[]> WaveLevelList
        {
            get { return _waveLevelList; }
        }
        private readonly List<byte[]> _waterfallList;
        public override List<byte[]> WaterfalllList
        {
            get { return _waterfallList; }
        }
        #region Performance

        /// <summary>
        /// When the performance status is 1, the region's frame matrix is blacked out and true is
        /// returned without sending anything to the device. Otherwise type-1 regions go to the
        /// single-LED path and type-3 regions go to the multi-LED path, except LED ID 4. Any other
        /// region type returns false.
        /// </summary>
        public override bool SetLedFrame(DeviceBase device, int regionSortId, int interval, object obj)
        {
            var region = ((ILed)this).RegionList[regionSortId];
            var perf = this as IPerformaceInterface;
            if (perf != null && perf.PerformaceStatus == 1)
            {
                for (int index = 0; index < region.MatrixX; index++)
                {
                    for (int j = 0; j < region.MatrixY; j++)
                    {
                        region.LedFramMatrix[index, j] = Color.FromRgb(0, 0, 0);
                    }
                }
                return true;
            }
            var ret = false;

            if (region.LedType == 1)
            {
                ret = SetSingleLedFrame(device, regionSortId, interval, obj);
            }
            else if (region.LedType == 3 && region.LedId != 4)
            {
                ret = SetMultiLedFrame(device, regionSortId, interval, obj);
            }
            return ret;
        }
        #endregion

        public double MinSleepTime
        {
            get
            {
                return 3;
            }
        }

        public double MaxSleepTime
        {
            get
            {
                return 30;
            }
        }

        public override List<int> LastColumnKeys
        {
            get;
        }
        public override bool IsSupportAudioCustom
        {
            get
            {
                return true;
            }
        }
        public override bool IsSuppportAdjustSleepTime
        {
            get
            {
                return false;
            }
        }



        /// <summary>
        /// Order matters: key IDs are read before the virtual keys are added, LED regions are built
        /// only if keys were found, and battery and SOCD are queried only while result is still
        /// true.
        /// </summary>
        public override bool GetHardWare()
        {
            Array.Clear(KeyButtonIdList, 0, KeyButtonIdList.Length);
            IsVirtual = new bool[256];

            var result = true;
            uint ret = 0;
            int loop2 = 0;
            //由于固件问题，可能导致读取钥匙串的时候，读出来的值会包含btn id + 0xA0这样的值，所以需要把这部分的值去掉
            do
            {
                byte[] buttId = new byte[256];
                // The read is repeated, up to 10 times, while the count of valid IDs is below the
                // default profile's button count. Each pass replaces the whole list. Entries of
                // 0xAA or above are zeroed and taken off the count.
                ret = HidDevice.GetKeyIdList(ref buttId, 256);
                KeyButtonIdList = buttId;
                for (var i = 0; i < KeyButtonIdList.Length; ++i)
                {
                    if (KeyButtonIdList[i] >= 0xaa)
                    {
                        KeyButtonIdList[i] = 0;
                        --ret;
                    }
                }
                ++loop2;
            }
            while (ret < ProfileDefalut.ButtonsParam.Count && loop2 < 10);
            KeyButtonCount = 0;
            foreach (byte key in KeyButtonIdList)
            {
                if (key != 0) KeyButtonCount++;
            }

            // Moves the non-zero IDs to the front in their original order: [0,5,0,7] becomes
            // [5,7,0,0] after two swaps.
            int p = 0;
            for (int i = 0; i < KeyButtonIdList.Length; i++)
            {
                if (KeyButtonIdList[i] != 0)
                {
                    byte tmp = KeyButtonIdList[p];
                    KeyButtonIdList[p] = KeyButtonIdList[i];
                    KeyButtonIdList[i] = tmp;
                    p++;
                }
            }
            // A keyboard that reports no usable key IDs fails here, so no LED, battery or SOCD
            // query is made.
            result = KeyButtonCount != 0;

            if (result)
            {
                AddVirtualKey();
            }

            if (result && IsLedDevice)
            {
                var led_id = new byte[256];
                int loop = 0;
                do
                {
                    // Retried up to 10 times while the device reports zero LED IDs; ret becomes
                    // the number of regions built below.
                    ret = HidDevice.GetLedIdList(ref led_id, led_id.Length);
                    ++loop;
                }
                while (ret <= 0 && loop < 10);
                result = ret != 0;
                if (!result) return result;

                // Regions are rebuilt from scratch, each numbered by its position in the reported
                // list.
                RegionList.Clear();
                for (var i = 0; i < ret; i++)
                {
                    var region = new TgLedRegion();
                    region.LedId = led_id[i];
                    region.ID = i;
                    region.NameId = RegionNameLangId[i];
                    List<byte> effects = new List<byte>();
                    result = HidDevice.GetLedAttribute(region.LedId, out region.LedType, out region.Fps, out region.MatrixX, out region.MatrixY, out effects);
                    // A failed attribute read skips that region but leaves result false. The
                    // outcome of the last region's read therefore decides whether battery and SOCD
                    // are queried and what the method returns.
                    if (!result) continue;
                    region.EffectList.Clear();
                    foreach (var item in effects)
                    {
                        // Keeps device effect IDs below 0x17 and those from 0x18 to 0x20; 0x17 and
                        // anything above 0x20 are dropped.
                        if (item < 0x17)
                        {
                            region.EffectList.Add(item);
                        }
                        else
                        {
                            if (item == 0x19 || item == 0x1A || item == 0x1B || item == 0x1E || item == 0x1F || item == 0x20 || item == 0x18 || item == 0x1D || item == 0x1C)
                            {
                                region.EffectList.Add(item);
                            }
                        }
                    }

                    //边刷区域有时类型会读取异常
                    if (!(this is ILedV2))
                    {
                        // The region type from the device is replaced with the per-position value
                        // from LedRegionType, so the list needs at least as many entries as there
                        // are regions.
                        region.LedType = LedRegionType[i];
                    }
                    region.LedType = LedRegionType[i];
                    region.InitLedDynamicParam();
                    // Sorting happens before the extra IDs are added below, so those software
                    // effects always stay at the end of the main region's list.
                    LedInterface.SortLedEffect(this, i, ref region.EffectList);
                    //主区域添加流水和瀑布效果
                    if (i == 0)
                    {
                        region.EffectList.Add(0x80);//单键 - 流水
                        region.EffectList.Add(0x81);//单键 - 瀑布

                        // Several layered effects are offered only when the device's own matching
                        // effect is absent. 0x82 depends on 0x1A, 0x84 on 0x1B, 0x88 on 0x19, 0x90
                        // on 0x18, 0x91 on 0x1C and 0x92 on 0x1D.
                        if (!region.EffectList.Contains(0x1A))
                        {
                            region.EffectList.Add(0x82);//分层呼吸
                        }

                        region.EffectList.Add(0x83);//分层化学反应
                        if (!region.EffectList.Contains(0x1b))
                        {
                            region.EffectList.Add(0x84);//分层向心
                        }
                        region.EffectList.Add(0x85);//分层闪烁
                        region.EffectList.Add(0x86);

                        if (!region.EffectList.Contains(0x19))
                        {
                            region.EffectList.Add(0x88);//分层+单键水波（声波）
                        }
                        region.EffectList.Add(0x89);//分层+单键划水（涟漪）
                        region.EffectList.Add(0x8A);//分层+单键星光
                        if (!region.EffectList.Contains(0x18))
                        {
                            region.EffectList.Add(0x90);//分层 + 单键流水
                        }
                        if (!region.EffectList.Contains(0x1C))
                        {
                            region.EffectList.Add(0x91);//分层+单键瀑布
                        }
                        if (!region.EffectList.Contains(0x1D))
                        {
                            region.EffectList.Add(0x92);//分层+单键气泡
                        }
                        region.EffectList.Add(0x93);//分层+单键涟漪
                        region.EffectList.Add(0x94);//分层 + 单键贪吃蛇
                        region.EffectList.Add(0x95);//分层+单键运星
                        region.EffectList.Add(0x96);//分层+单键风暴
                        region.EffectList.Add(0x98);
                    }
                    RegionList.Add(region);
                }
            }
            if (result)
            {
                byte level = 0;
                byte status = 0;
                byte reserved1 = 0;
                byte reserved2 = 0;
                // The battery values are read into locals and the call's return value is ignored,
                // so a failed battery read does not change result.
                BatteryInterface.GetBattery<IBattery>(this, ref level, ref status, ref reserved1, ref reserved2);
            }
            if (result)
            {
                bool open = false;
                // open stays false if the SOCD read fails, so both the SOCD status and IsSocdMode
                // then report off.
                GetSOCDMode(ref open);
                ISOCDSingle soCDSingle = this;
                if (soCDSingle != null)
                {
                    soCDSingle.SocdStatus = open;
                    IsSocdMode = open;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns false if the device lists no profiles, if the active ID cannot be read, if a
        /// memory profile stays invalid after two tries, or if no disk profiles remain.
        /// </summary>
        public override bool GetProfiles()
        {
            var result = false;
            byte[] profileIds;
            int profileCount = (int)GetProfileIdList(out profileIds);
            if (profileCount == 0)
            {
                return false;
            }

            byte activeId = 1;
            result = ((UsbHidDevice.UsbHidDeviceBase)HidDevice).GetProfileActive(ref activeId);
            if (!result)
            {
                return false;
            }

            GetHardDiskProfile(out _obscProfiles);
            TakeDefaultKeys(null);
            bool backedUp = false;
            for (int i = 0; i < profileCount; i++)
            {
                ProfileBase profile = null;
                // A disk profile is matched by its on-board ProfileId and accepted only if its
                // button and Fn-button counts equal the default's. The search stops at the first
                // ID match even when the counts differ, and the profile is then read from the
                // device instead.
                foreach (ProfileBase item in _obscProfiles)
                {
                    if (item.ProfileId == profileIds[i])
                    {
                        if (item.ButtonsParam.Count == ProfileDefalut.ButtonsParam.Count
                            && item.FnButtonsParam.Count == ProfileDefalut.FnButtonsParam.Count)
                        {
                            profile = item;
                        }
                        break;
                    }
                }

                if (profile == null)
                {
                    int retry = 0;
                    do
                    {
                        // Up to two reads from device memory. A profile whose counts differ from
                        // the default counts as a failure, and one failure ends the loop and the
                        // method.
                        result = GetMemorryProfile(i, out profile);
                        result = result
                            && profile.ButtonsParam.Count == ProfileDefalut.ButtonsParam.Count
                            && profile.FnButtonsParam.Count == ProfileDefalut.FnButtonsParam.Count;
                        if (result) break;
                        retry++;
                    }
                    while (retry < 2);
                    if (!result) break;

                    // Backed-up profiles are written to disk, so the disk list is reloaded
                    // afterwards to include them.
                    BackupHarddiskProfile(i, profile);
                    backedUp = true;
                }
            }
            if (!result)
            {
                return false;
            }
            if (backedUp)
            {
                GetHardDiskProfile(out _obscProfiles);
            }
            if (_obscProfiles.Count == 0)
            {
                return false;
            }

            // Keeps a deep copy of the profiles as loaded; it is refreshed below if the Win/Mac
            // sync changes any profile.
            ObscProfileBackup = Clone<ObservableCollection<ProfileBase>>(ObscProfiles);
            // The stored selection is compared with profile IDs before they are renumbered below.
            // A non-numeric stored value makes Convert.ToInt32 throw. A missing match falls back
            // to the first profile and selection 0.
            int selId = Convert.ToInt32(Ini.GetValue("Profile", "ID", "0"));
            _sel_profile_id = selId;
            _proactiveSelProfileId = selId;

            ProfileBase selProfile = null;
            foreach (ProfileBase item in ObscProfiles)
            {
                if (item.ID == selId)
                {
                    selProfile = item;
                    break;
                }
            }
            if (selProfile == null)
            {
                selId = 0;
                selProfile = ObscProfiles[0];
            }
            // The device is switched only when its active ID differs from the selected profile's
            // ProfileId. An active ID of 1 with a selected ProfileId of 0 is treated as already
            // matching, so 1/0 sends nothing while 2/0 sends a switch.
            if ((activeId != 1 || selProfile.ProfileId != 0) && activeId != selProfile.ProfileId)
            {
                ((UsbHidDevice.UsbHidDeviceBase)HidDevice).SetProfileActive(selProfile.ProfileId);
            }
            _sel_profile_id = selId;
            _proactiveSelProfileId = selId;

            if (IsSuportWinLock)
            {
                bool winLock = false;
                bool macMode = false;
                GetWinMacStatus(ref winLock, ref macMode);
                IsWinLock = winLock;
                IsMacMode = macMode;

                bool changed = false;
                // Each profile whose Mac-mode flag differs from the device is updated on a clone
                // through SetWinMacStatus, then copied back into the live profile in place.
                for (int i = 0, count = ObscProfiles.Count; i < count; i++)
                {
                    ProfileBase copy = Clone<ProfileBase>(ObscProfiles[i]);
                    if (copy != null && IsMacMode != copy.IsMacMode)
                    {
                        SetWinMacStatus(IsWinLock, IsMacMode, ref copy);
                        ObscProfiles[i].Copy(copy);
                        changed = true;
                    }
                }
                if (changed)
                {
                    ObscProfileBackup = Clone<ObservableCollection<ProfileBase>>(ObscProfiles);
                }
            }

            CheckTextFunction();
            CheckMacroFunction();

            var profileInfos = new ObservableCollection<ProfileInfomation>();
            // Profile IDs are renumbered to their list positions, and the profile info list shown
            // to callers is rebuilt from them.
            for (int i = 0; i < ObscProfiles.Count; i++)
            {
                ObscProfiles[i].ID = i;
                profileInfos.Add(new ProfileInfomation(i, ObscProfiles[i].ProfileId, ObscProfiles[i].Name));
            }
            ObscProfileInfo = profileInfos;

            if (this is ITgTravel || this is ITgTravelV2 || this is ITgTravelV3)
            {
                ReadTravelInformation();
            }
            return result;
        }

        private bool _socdStatus;

        /// <summary>
        /// Only stores the flag; the device is changed through SetSOCDMode.
        /// </summary>
        public bool SocdStatus
        {
            get => _socdStatus;
            set
            {
                if (_socdStatus != value)
                {
                    _socdStatus = value;
                }
            }
        }

        public bool SetSOCDMode(bool open)
        {
            // Sends 1 to turn SOCD on and 0 to turn it off, and returns whether the write
            // succeeded.
            return HidDevice.SetSOCDModeStatus((byte)(open ? 1 : 0));
        }

        public bool GetSOCDMode(ref bool open)
        {
            byte int_open = 0;
            var ret = HidDevice.GetSOCDModeStatus(ref int_open);
            if (ret)
            {
                // Counts as on only when the device byte is exactly 1. On a failed read, open
                // keeps the caller's value.
                open = int_open == 0x01;
            }

            return ret;
        }





        public override uint MAX_MEMORY_PROFILE
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Virtual so that derived models can change it; the wireless variant overrides it.
        /// </summary>
        public virtual int Interval { get => 50; }


        private Dictionary<int, int> _keyboardReport;
        public override Dictionary<int, int> KeyboardReport
        {
            get
            {
                return _keyboardReport;
            }
        }

        public override bool IsSupportReport => true;

        /// <summary>
        /// The explicit interface members here and below only forward to the base class's own
        /// properties and methods, so that the interfaces resolve to the base behaviour.
        /// </summary>
        byte IBattery.BatteryLevel
        {
            get => this.BatteryLevel;
            set => this.BatteryLevel = value;
        }

        byte IBattery.BatteryStatus
        {
            get => this.BatteryStatus;
            set => this.BatteryStatus = value;
        }

        void ILedTg.SetAudiovisualizerParam(int profile_sel, int regionSelId, byte asvMode, bool avsSyncedBg)
        {
            base.SetAudiovisualizerParam(profile_sel, regionSelId, asvMode, avsSyncedBg);
        }

        VirtualLedEffectFrame ILed.VirtualLedEffectFrameFunc { get => this.VirtualLedEffectFrameFunc; set => this.VirtualLedEffectFrameFunc = value; }
        List<TgLedRegion> ILed.RegionList { get => this.RegionList; set => this.RegionList = value; }

        TgLedRegion ILed.MainRegion { get => this.MainRegion; }

        BitmapImage ILed.ImgMask { get => this.ImgMask; set => this.ImgMask = value; }
        BitmapImage ILed.ImgLedOff { get => this.ImgLedOff; set => this.ImgLedOff = value; }
        BitmapImage ILed.ImgSideMask { get => this.ImgSideMask; set => this.ImgSideMask = value; }
        BitmapImage ILed.ImgSideLedOff { get => this.ImgSideLedOff; set => this.ImgSideLedOff = value; }
        BitmapImage ILed.ImgReserved { get => this.ImgReserved; set => this.ImgReserved = value; }

        bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool setCmd)
        {
            return base.SetLedEffect(regionId, effectId, flag, speed, colorList, setCmd);
        }

        bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool isRandow, bool setCmd)
        {
            return base.SetLedEffect(regionId,
                                              effectId,
                                              flag,
                                              speed,
                                              colorList,
                                              isRandow,
                                              setCmd);
        }

        bool ILed.SetLedEffectByProfile(int selectedId)
        {
            return base.SetLedEffectByProfile(selectedId);
        }
        bool ILed.SetLedBrigtness(byte profileId, byte ledId, byte level)
        {
            return base.SetLedBrigtness(profileId,
                                                 ledId,
                                                 level);
        }

        int ILed.RegionIdToSelectedId(byte regionId)
        {
            return base.RegionIdToSelectedId(regionId);
        }

        byte ILed.SelectedIdToRegionId(int selectedId)
        {
            return base.SelectedIdToRegionId(selectedId);
        }
    }
}
