/*
 * Describes one keyboard model to the shared HID keyboard framework, mostly through overrides of
 * base members: its IDs, names, packed version, feature flags, travel ranges, images and profile
 * type. GetProfiles is the one long routine. It reads each device slot, reconciles it with the
 * profiles saved on disk, and publishes the merged list, a backup of it and a list of profile
 * names. The ILed members forward to the base class. newBinder hands out TgBinder, which resolves
 * serialized type names against this assembly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Timers;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;

namespace BelteTor
{
    public class TgBinder : UBinder
    {
        /// <summary>
        /// The assembly name is ignored, so a type is found by its full name in the executing
        /// assembly alone; an unknown name yields null from Assembly.GetType rather than an
        /// exception.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            return Assembly.GetExecutingAssembly().GetType(typeName);
        }
    }
    public class TK52L0145 : HyOHIDKeyboard, IHighPrecisionTravel, ITravel, ILed
    {
        public static Assembly Assembly = Assembly.GetExecutingAssembly();
        private static Version s_version = Assembly.GetName().Version;
        private static int s_swVersion = (s_version.Major << 24) | (s_version.Minor << 16) | (s_version.Build << 8) | s_version.Revision;


        /// <summary>
        /// 0x260D/0x0145: the PID is the number in the class name, as TK52L0078 answers 0x0078.
        /// </summary>
        public TK52L0145()
        {
            Vid = 0x260D;
            Pid = 0x0145;
        }

        /// <summary>
        /// Same IDs as the parameterless constructor; the device object goes to the base.
        /// </summary>
        public TK52L0145(object deviceObject) : base(deviceObject)
        {
            Vid = 0x260D;
            Pid = 0x0145;
        }

        public override string ProductName => "A75 HE";

        public override string FwProductName => "A75 HE V4";

        public override int SwVersion => s_swVersion;


        public override bool IsSuportWinLock => true;

        private ProfileBase _profileDefault;
        public override ProfileBase ProfileDefalut { get => _profileDefault; set => _profileDefault = value; }
        /// <summary>
        /// The default profile is set before the images are loaded, and one bundled image,
        /// addressed by a pack URI built from this assembly's name, serves as mask, travel image,
        /// LED-off image and product image.
        /// </summary>
        protected override void Initialize()
        {
            // Set Default Profile first.
            this.ProfileDefalut = new TK52L0145Profile();
            // Create the initial image

            var img52L = new BitmapImage(new Uri($@"pack://application:,,,/{Assembly.GetName().Name};component/Images/TK52L.png"));
            ImgMask = ImgTravel = img52L;
            ImgLedOff = img52L;
            this.ProductImage = img52L;
        }

        /// <summary>
        /// Factories that let the base class create this model's profile type, either fresh from
        /// slot data or from an existing profile.
        /// </summary>
        public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {
            return new TK52L0145Profile(id, profileId, name, isOnBoard);
        }
        public override ProfileBase CreateProfile(ProfileBase profile)
        {
            return new TK52L0145Profile(profile);
        }

        public override SerializationBinder newBinder()
        {
            return new TgBinder(); ;
        }

        private const double KEY_WIDTH = 38;
        private const double KEY_HEIGHT = 38;
        private const double ROW_MEDIA = 30;
        /// <summary>
        /// Vertical offsets of the key rows: the first gap is 54 and the rest are 41 or 42, close
        /// to the 38-unit key height.
        /// </summary>
        private const double ROW1 = 35;
        private const double ROW2 = 89;
        private const double ROW3 = 130;
        private const double ROW4 = 172;
        private const double ROW5 = 214;
        private const double ROW6 = 256;

        private KeyUnit[] _keyUnitArray;

        public override KeyUnit[] KeyUnitArray => _keyUnitArray;
        private HidKeyParameter[] _hidKeyMap;
        public override HidKeyParameter[] HidKeyMap => _hidKeyMap;

        private List<byte> _ledRegionType;
        public override List<byte> LedRegionType { get => _ledRegionType; set => _ledRegionType = value; }

        private int[] _matrixIds;
        public override int[] MatrixIds => _matrixIds;

        private LedEffectIndex[] _avsEffect;
        public override LedEffectIndex[] AvsEffect => _avsEffect; //['current effect index' to 'AVS effect index']

        private byte[] _brightnessLevel;
        public override byte[] BrightnessLevel => _brightnessLevel;

        private readonly List<string[,]> _LedPathData;
        public override List<string[,]> LedPathData => _LedPathData;

        private readonly List<byte[]> _waveLevelList;
        public override List<byte[]> WaveLevelList => _waveLevelList;

        private readonly List<byte[]> _waterfallList;
        public override List<byte[]> WaterfalllList => _waterfallList;

        private readonly int[] _lapMatrix;
        public override int[] LapMatrix => _lapMatrix;


        private byte[][] _ledEffects;
        public override byte[][] LedEffects => _ledEffects;

        private int[] _regionNameLangId;
        public override int[] RegionNameLangId => _regionNameLangId;


        private Dictionary<int, int> _dictHighSpeed;
        public override Dictionary<int, int> DictHighSpeed => _dictHighSpeed;

        public override bool IsSupportReport => true;

        public override bool IsSupportMultiProfiles => true;

        public override bool IsSupportFBtnEnabled => false;


        public override bool IsSupportQueryMode => true;

        // No file gives this keyboard's ranges: the family's (HyDeviceBase).
        private double[] _travelArray = DEFAULT_TRAVEL;
        public override double[] TravelArray => _travelArray;

        /// <summary>
        /// Array assignment copies only the reference, so these fields share the base's default
        /// arrays; changing an element here changes it for every holder of those defaults.
        /// </summary>
        private double[] _pressedArray = DEFAULT_RT_TRAVEL;
        public override double[] PressTravel => _pressedArray;

        private double[] _releaseArray = DEFAULT_RT_TRAVEL;
        public override double[] ReleaseTravel => _releaseArray;

        /// <summary>
        /// Adjustment step for the travel values, so 0.02 separates neighbouring settings.
        /// </summary>
        public override double TravelStep => 0.02;

        public override bool IsSupportSwitchGameMode => true;

        public override bool GetProfiles()
        {
            // Detect DeviceMode.
            this.DeviceMode = QueryOHIDDeviceMode();
            // In boot or upgrade mode no profile is read and the call fails at once.
            if (this.DeviceMode == HyOHIDDeviceBase.OHIDDeviceMode.Boot || this.DeviceMode == HyOHIDDeviceBase.OHIDDeviceMode.Upgrade)
                return false;

            int i = 0;
            bool ret;
            byte nCurId = 0;
            SaveMacros();

            // The profiles saved on disk fill _obscProfiles first; device slots are compared
            // against them and added to them below.
            GetHardDiskProfile(out _obscProfiles);
            HyTravelProfileParam = new HyOHIDTravelProfile();
            GetTravelProfile(out HyTravelProfileParam);

            List<HyKeyParam> hyKeyParams = new List<HyKeyParam>();
            // HyKeyParams is read here and written back after the slot loop, because reading the
            // slots may replace it.
            ReadLayoutInfo(ref HyKeyParams);
            hyKeyParams = HyKeyParams;

            if (IsSupportMultiProfiles)
            {
                ProfileBase profile = null;
                ret = HidDevice.GetProfileId(ref nCurId);
                // Four slots are read in turn. A failed read ends the loop with ret false, which
                // also skips restoring the current slot below.
                for (i = 0; i < 4; i++)
                {
                    ret = HidDevice.SetProfileId((byte)i);
                    ret = HidDevice.ReloadProfile();

                    ret = GetMemorryProfile(i, out profile);
                    if (ret == false)
                        break;
                    bool exist = false;
                    // The saved copy wins. The keyboard holds one configuration (SetProfileId
                    // selects nothing), so only the saved copy of the selected slot, when it
                    // differs from the device, is written to it, as the profile switch writes it,
                    // and backed up again.
                    foreach (ProfileBase p in _obscProfiles)
                    {
                        if (p.ID == i)
                        {
                            exist = true;
                            if (i == nCurId && p.CompareProfileParam(profile) == false)
                            {
                                ret = this.SetAllConfigByProfile(p);
                                BackupHarddiskProfile(i, p);
                            }
                        }
                    }
                    // A slot with no saved copy is taken from the device: cloned into the list and
                    // backed up to disk under its own ID.
                    if (exist == false)
                    {
                        _obscProfiles.Add(Clone(profile));
                        BackupHarddiskProfile(profile.ID, profile);
                    }
                }
                // Reselect and reload the slot that was current on entry, then read sensitivity
                // and report rate for it. The rate is read into a local and not kept.
                if (ret == true)
                    ret = HidDevice.SetProfileId(nCurId);
                if (ret == true)
                {
                    ret = HidDevice.ReloadProfile();
                    ret = GetDeviceSensitivity();
                    if (ret == true)
                    {
                        byte rate = 0;
                        HidDevice.GetReportRate(ref rate);
                        HyKeyParams = hyKeyParams;
                    }
                }
            }
            else
            {
                ProfileBase profile = null;
                ret = GetMemorryProfile(0, out profile);
                if (ret == true)
                {
                    // Single-profile path: with nothing saved, the device's slot 0 becomes the
                    // saved copy. Otherwise a saved copy that differs is written to the device and
                    // backed up again.
                    if (this._obscProfiles.Count == 0)
                    {
                        _obscProfiles.Add(Clone(profile));
                        BackupHarddiskProfile(0, profile);
                    }
                    else
                    {
                        ProfileBase profileHarddisk = _obscProfiles[0];
                        if(profileHarddisk.CompareProfileParam(profile) == false)
                        {
                            ret = SetAllConfigByProfile(profileHarddisk);
                            BackupHarddiskProfile(0, profileHarddisk);
                        }
                    }
                }
            }
            // The working list and its backup are both cloned from the merged list, so they start
            // equal and later edits can be checked against the backup.
            ObscProfiles = Clone(_obscProfiles);
            //Backup
            ObscProfileBackup = Clone(ObscProfiles);
            // Both selection fields take the slot that was current on entry, even when ret is
            // false.
            _sel_profile_id = _proactiveSelProfileId = nCurId;


            if (ret == false)
                return ret;
            CheckMacroFunction();

            var profileInfoList = new ObservableCollection<ProfileInfomation>();
            // Each profile's ID is reset to its list position, so the IDs read or saved earlier
            // are replaced. If the saved list held slots 0 and 1 and the device added 2 and 3,
            // positions and IDs agree.
            for (int j = 0; j < ObscProfiles.Count; j++)
            {
                ObscProfiles[j].ID = j;
                ProfileInfomation profileInfo = new ProfileInfomation(j, ObscProfiles[j].ProfileId, ObscProfiles[j].Name);
                profileInfoList.Add(profileInfo);
            }
            ObscProfileInfo = profileInfoList;

            //Result
            return ret;
        }

        public override bool IsRTTriggerV2 => true;

        /// <summary>
        /// Explicit ILed members only forward to the base, so a caller holding the keyboard as ILed
        /// reaches the base's images, regions and LED calls.
        /// </summary>
        VirtualLedEffectFrame ILed.VirtualLedEffectFrameFunc { get => base.VirtualLedEffectFrameFunc; set => base.VirtualLedEffectFrameFunc = value; }
        List<TgLedRegion> ILed.RegionList { get => base.RegionList; set => base.RegionList = value; }
        TgLedRegion ILed.MainRegion => base.MainRegion;

        BitmapImage ILed.ImgMask { get => base.ImgMask; set => base.ImgMask = value; }
        BitmapImage ILed.ImgLedOff { get => base.ImgLedOff; set => base.ImgLedOff = value; }
        BitmapImage ILed.ImgSideMask { get => base.ImgSideMask; set => base.ImgSideMask = value; }
        BitmapImage ILed.ImgSideLedOff { get => base.ImgSideLedOff; set => base.ImgSideLedOff = value; }
        BitmapImage ILed.ImgReserved { get => base.ImgReserved; set => base.ImgReserved = value; }

        /// <summary>
        /// Two overloads: the second passes the isRandow flag to the matching base overload.
        /// </summary>
        bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool setCmd) => base.SetLedEffect(regionId, effectId, flag, speed, colorList, setCmd);
        bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool isRandow, bool setCmd) => base.SetLedEffect(regionId, effectId, flag, speed, colorList, isRandow, setCmd);

        bool ILed.SetLedEffectByProfile(int selectedId) => base.SetLedEffectByProfile(selectedId);
        int ILed.RegionIdToSelectedId(byte regionId) => base.RegionIdToSelectedId(regionId);
        byte ILed.SelectedIdToRegionId(int selectedId) => base.SelectedIdToRegionId(selectedId);

    }

}
