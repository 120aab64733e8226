/*
 * Describes one keyboard model to the host application by overriding HyKeyboard members: fixed USB
 * IDs, two product names, a software version packed from the assembly version, images loaded from
 * the assembly's resources, and profile factories. Layout and LED tables are exposed through
 * overriding properties that return private fields. The ILed members are implemented explicitly,
 * and each forwards to the inherited member of the same name. Initialize sets the default profile
 * that CreateProfile(int, byte, string, bool) copies key functions from.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Media.Imaging;
using System.Reflection;
using BelteTor;

namespace BelteTor
{
    public class TK51GU_NewIxrolin : HyKeyboard, ITravel, ILed
    {
        /// <summary>
        /// This must stay declared above s_version. Static initializers run in text order, and
        /// s_version reads this field.
        /// </summary>
        public static Assembly Assembly = Assembly.GetExecutingAssembly();

        private ProfileBase _profileDefault;
        /// <summary>
        /// Key size in layout units. ROW2 to ROW6 step by 41, 40, 40 and 40, close to KEY_HEIGHT,
        /// while ROW1 and ROW_MEDIA share 30.
        /// </summary>
        private const double KEY_WIDTH = 40.5;
        private const double KEY_HEIGHT = 40.5;
        private const double ROW_MEDIA = 30;
        private const double ROW1 = 30;
        private const double ROW2 = 81;
        private const double ROW3 = 122;
        private const double ROW4 = 162;
        private const double ROW5 = 202;
        private const double ROW6 = 242;

        /// <summary>
        /// The override properties below return these backing fields unchanged. Only _ledRegionType
        /// can be replaced from outside, through the LedRegionType setter.
        /// </summary>
        private KeyUnit[] _keyUnitArray;
        private HidKeyParameter[] _hidKeyMap;
        private byte[] _regionIds;
        private List<byte> _ledRegionType;
        private int[] _matrixIds;
        private LedEffectIndex[] _avsEffect;
        private byte[] _brightnessLevel;

        private readonly List<string[,]> _LedPathData;
        private readonly List<byte[]> _waveLevelList;
        private readonly List<byte[]> _waterfallList;
        private readonly int[] _lapMatrix;
        private byte[][] _ledEffects;
        private int[] _regionNameLangId;


        private static Version s_version = Assembly.GetName().Version;
        private static int s_swVersion = s_version.Major << 24 | s_version.Minor << 16 | s_version.Build << 8 | s_version.Revision;

        /// <summary>
        /// 0x260D/0x0101: no file gives the PID and the name holds no number; chosen, free among the products.
        /// </summary>
        public TK51GU_NewIxrolin()
        {
            Vid = 0x260D;
            Pid = 0x0101;
        }

        /// <summary>
        /// The device object goes to the base constructor first. Then Vid and Pid are set to the
        /// same values as in the parameterless constructor.
        /// </summary>
        public TK51GU_NewIxrolin(object deviceObject) : base(deviceObject)
        {
            Vid = 0x260D;
            Pid = 0x0101;
        }

        /// <summary>
        /// ProductName and FwProductName are separate overrides with different strings, so changing
        /// one leaves the other as it is.
        /// </summary>
        public override string ProductName => "EK75 RT";

        public override string FwProductName => "EK75 RT V2";

        public override int SwVersion => s_swVersion;
        public override bool IsSuportWinLock => true;
        public override ProfileBase ProfileDefalut
        {
            get => _profileDefault;
            set { _profileDefault = value; }
        }

        /// <summary>
        /// Each run replaces the default profile with a fresh one, so profiles that CreateProfile
        /// builds afterwards copy key functions from that new default.
        /// </summary>
        protected override void Initialize()
        {
            ProfileDefalut = new TK51GU_NewIxrolinProfile();

            // Pack URIs name the TK51GU_NewIxrolin assembly, so renaming that assembly or moving
            // the image files breaks loading. The product and LED-off images use the same file.
            ProductImage = new BitmapImage(new Uri("pack://application:,,,/TK51GU_NewIxrolin;component/Images/TK51GU.png"));
            ImgLedOff = new BitmapImage(new Uri("pack://application:,,,/TK51GU_NewIxrolin;component/Images/TK51GU.png"));
            ImgMask = new BitmapImage(new Uri("pack://application:,,,/TK51GU_NewIxrolin;component/Images/TK51GU_Mask.png"));
            ImgTravel = new BitmapImage(new Uri("pack://application:,,,/TK51GU_NewIxrolin;component/Images/TK51GU_Travel.png"));
        }
        /// <summary>
        /// Builds a new profile and then copies key functions from ProfileDefalut. Initialize or
        /// the ProfileDefalut setter must therefore have set the default first.
        /// </summary>
        public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {
            ProfileBase profile = new TK51GU_NewIxrolinProfile(id, profileId, name, isOnBoard);
            CopyKeyFunctions(profile, ProfileDefalut);
            return profile;
        }

        /// <summary>
        /// This overload builds only from the given profile and does not copy key functions from
        /// the default.
        /// </summary>
        public override ProfileBase CreateProfile(ProfileBase profile)
        {
            return new TK51GU_NewIxrolinProfile(profile);
        }

        /// <summary>
        /// Returns a new TgBinder on every call. A SerializationBinder chooses which type each
        /// serialized type name maps to during deserialization.
        /// </summary>
        public override SerializationBinder newBinder()
        {
            return new TgBinder();
        }

        public override KeyUnit[] KeyUnitArray => _keyUnitArray;
        public override HidKeyParameter[] HidKeyMap => _hidKeyMap;
        public override byte[] RegionIds => _regionIds;
        public override List<byte> LedRegionType { get => _ledRegionType; set => _ledRegionType = value; }
        public override int[] MatrixIds => _matrixIds;
        public override LedEffectIndex[] AvsEffect => _avsEffect;
        public override byte[] BrightnessLevel => _brightnessLevel;

        /// <summary>
        /// Explicit ILed members forward to the inherited members of the same name, so reads and
        /// writes through the interface and through the class reach the same state.
        /// </summary>
        VirtualLedEffectFrame ILed.VirtualLedEffectFrameFunc
        {
            get => base.VirtualLedEffectFrameFunc;
            set => base.VirtualLedEffectFrameFunc = value;
        }

        List<TgLedRegion> ILed.RegionList
        {
            get => base.RegionList;
            set => base.RegionList = value;
        }

        TgLedRegion ILed.MainRegion => base.MainRegion;

        BitmapImage ILed.ImgMask
        {
            get => base.ImgMask;
            set => base.ImgMask = value;
        }

        BitmapImage ILed.ImgLedOff
        {
            get => base.ImgLedOff;
            set => base.ImgLedOff = value;
        }

        BitmapImage ILed.ImgSideMask
        {
            get => base.ImgSideMask;
            set => base.ImgSideMask = value;
        }

        BitmapImage ILed.ImgSideLedOff
        {
            get => base.ImgSideLedOff;
            set => base.ImgSideLedOff = value;
        }

        BitmapImage ILed.ImgReserved
        {
            get => base.ImgReserved;
            set => base.ImgReserved = value;
        }


        public override List<string[,]> LedPathData => _LedPathData;
        public override List<byte[]> WaveLevelList => _waveLevelList;
        public override List<byte[]> WaterfalllList => _waterfallList;
        public override int[] LapMatrix => _lapMatrix;
        public override byte[][] LedEffects => _ledEffects;
        public override int[] RegionNameLangId => _regionNameLangId;

        /// <summary>
        /// Passes every argument through unchanged to the inherited method. The two SetLedEffect
        /// overloads differ only by the isRandow flag.
        /// </summary>
        bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool setCmd)
        {
            return SetLedEffect(regionId, effectId, flag, speed, colorList, setCmd);
        }

        bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool isRandow, bool setCmd)
        {
            return SetLedEffect(regionId, effectId, flag, speed, colorList, isRandow, setCmd);
        }

        bool ILed.SetLedEffectByProfile(int selectedId)
        {
            return SetLedEffectByProfile(selectedId);
        }

        /// <summary>
        /// This method and SelectedIdToRegionId convert between a byte region id and an int
        /// selection id through the inherited methods.
        /// </summary>
        int ILed.RegionIdToSelectedId(byte regionId)
        {
            return RegionIdToSelectedId(regionId);
        }

        byte ILed.SelectedIdToRegionId(int selectedId)
        {
            return SelectedIdToRegionId(selectedId);
        }
    }
}
