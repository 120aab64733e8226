/*
 * Defines a keyboard product class and a deserialization binder for it. Initialize sets the
 * default profile and images, and both CreateProfile overloads build TK51GU8K_HYProfile objects.
 * The first overload copies key functions from that default profile, so Initialize must run before
 * it. Read-only overrides expose the class's key-map, lighting and travel tables. Explicit ILed
 * and ISOCD members forward to the base class's same-named members, so interface callers and
 * base-class code share one state.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Media.Imaging;

namespace BelteTor
{
    public class TgBinder : UBinder
    {
        /// <summary>
        /// Binds a serialized type by name alone and ignores assemblyName. Only types defined in
        /// the executing assembly can resolve. For any other name, Assembly.GetType returns null.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            return Assembly.GetExecutingAssembly().GetType(typeName);

        }
    }

    /// <summary>
    /// Keyboard model whose product data lives in the overrides below. The base class and
    /// interfaces it implements consume that data.
    /// </summary>
    public class TK51GU8K_HY : HyOHIDKeyboard, ILed,IHighPrecisionTravel,ITravel,ITravelAdvance, ISOCD
    {
        private ProfileBase _profileDefault;
        public static System.Reflection.Assembly Assembly = System.Reflection.Assembly.GetExecutingAssembly();
        /// <summary>
        /// Version of this assembly, read once when the type is first used.
        /// </summary>
        private static Version s_version = Assembly.GetName().Version;
        private static int s_swVersion = (s_version.Major << 24) | (s_version.Minor << 16) | (s_version.Build << 8) | s_version.Revision;

        #region keymap

        private const double KEY_WIDTH = 40.5;
        private const double KEY_HEIGHT = 40.5;

        //行高
        private const double ROW_MEDIA = 30;                                    //fn
        private const double ROW1 = 34;                                         //esc ~ backspace, home ~ del
        /// <summary>
        /// KEY_HEIGHT is added and then subtracted again, so this is just ROW1 + 50 = 84.
        /// </summary>
        private const double ROW2 = ROW1 + KEY_HEIGHT + 50 - KEY_HEIGHT;
        /// <summary>
        /// Rows 3 to 6 are spaced 39, 39 and 40 apart.
        /// </summary>
        private const double ROW3 = 125;
        private const double ROW4 = 164;
        private const double ROW5 = 203;
        private const double ROW6 = 243;

        private KeyUnit[] _keyUnitArray;

        /// <summary>
        /// 0x260D/0x0102: no file gives the PID and the name holds no number; chosen, free among the products.
        /// </summary>
        public TK51GU8K_HY()
        {
            Vid = 0x260D;
            Pid = 0x0102;
        }

        /// <summary>
        /// deviceObject goes to the base constructor first. Vid and Pid are then set to the same
        /// values as in the parameterless constructor.
        /// </summary>
        public TK51GU8K_HY(object deviceObject) : base(deviceObject)
        {
            Vid = 0x260D;
            Pid = 0x0102;
        }

        public override string ProductName => "EK75 RT 8K";

        public override string FwProductName => "EK75 RT 8K";      

        /// <summary>
        /// Gives the packed assembly version rather than the firmware version.
        /// </summary>
        public override int SwVersion => s_swVersion;

        public override bool IsSuportWinLock => true;
        public override ProfileBase ProfileDefalut
        {
            get { return _profileDefault; }
            set { _profileDefault = value; }
        }

        /// <summary>
        /// ProfileDefalut is assigned here, and CreateProfile(int, byte, string, bool) reads it.
        /// Each pack URI loads an image embedded in the TK51GU8K_HY assembly. ImgLedOff and ImgMask
        /// share one file, and ProductImage and ImgTravel share another.
        /// </summary>
        protected override void Initialize()
        {
            ProfileDefalut = new TK51GU8K_HYProfile();

            //图片资源只需要在Product的Initalize() 方法赋值，其他地方不要用到图片资源

            ProductImage = new BitmapImage(new Uri("pack://application:,,,/TK51GU8K_HY;component/Images/TK51GU.png"));
            ImgLedOff = new BitmapImage(new Uri("pack://application:,,,/TK51GU8K_HY;component/Images/TK51GU_LED.png"));
            ImgMask = new BitmapImage(new Uri("pack://application:,,,/TK51GU8K_HY;component/Images/TK51GU_LED.png"));
            ImgTravel = new BitmapImage(new Uri("pack://application:,,,/TK51GU8K_HY;component/Images/TK51GU.png"));
        }

        public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {
            ProfileBase profile = new TK51GU8K_HYProfile(id, profileId, name, isOnBoard);
            // The new profile starts from the default profile's key functions rather than empty
            // ones. This relies on Initialize having already set ProfileDefalut.
            CopyKeyFunctions(profile, ProfileDefalut);
            return profile;
        }

        public override ProfileBase CreateProfile(ProfileBase profile)
        {
            // Wraps an existing profile in this product's profile type, with no default key
            // functions copied.
            return new TK51GU8K_HYProfile(profile);
        }

        /// <summary>
        /// Deserialization for this product uses TgBinder, so type names resolve only within this
        /// assembly.
        /// </summary>
        public override SerializationBinder newBinder()
        {
            return new TgBinder();
        }
        #endregion

        #region 灯效相关变量

        /// <summary>
        /// These overrides return the backing arrays and lists themselves. A caller that changes an
        /// element changes this instance's table.
        /// </summary>
        public override KeyUnit[] KeyUnitArray => _keyUnitArray;

        public override HidKeyParameter[] HidKeyMap => _hidKeyMap;

        public override byte[] RegionIds => _regionIds;

        /// <summary>
        /// Unlike the other tables, this list can be replaced through the setter.
        /// </summary>
        public override List<byte> LedRegionType { get => _ledRegionType; set => _ledRegionType = value; }

        public override int[] MatrixIds => _matrixIds;
        public override LedEffectIndex[] AvsEffect => _avsEffect;

        public override byte[] BrightnessLevel => _brightnessLevel;

        public override List<string[,]> LedPathData => _LedPathData;

        public override List<byte[]> WaveLevelList => _waveLevelList;

        public override List<byte[]> WaterfalllList => _waterfallList;

        public override int[] LapMatrix => _lapMatrix;

        public override byte[][] LedEffects => _ledEffects;

        public override int[] RegionNameLangId => _regionNameLangId;

        public override Dictionary<int, int> DictHighSpeed => _dictHighSpeed;

        public override bool IsSupportReport => true;

        //预设灯效使用的变量表示在KeyMap上的位置信息
        private HidKeyParameter[] _hidKeyMap;

        //按当前产品支持的Profiles依次排列的所有Ledregion的id，
        //例如：kegboard支持2个灯效的话，包含了键盘区和侧灯区的值，byte = 1 为键盘区，byte = 2 为侧灯区
        private byte[] _regionIds;

        //LedRegion Type
        private List<byte> _ledRegionType;

        //matrixId 数组，数组长度和Regions长度一致，数组的下标对应Regions中的值,如Region[1] 对应matrixId是_matrixIds[1]
        private int[] _matrixIds;

        //支持的灯效，例如产品支持4个灯效byte
        private LedEffectIndex[] _avsEffect;

        //katalog led effect里面亮度等级
        private byte[] _brightnessLevel;

        //不同材质对应的驱动灯效，
        private readonly List<string[,]> _LedPathData = new List<string[,]>
        {
            new string[,]
            {
                {"HRELEASEEFFECT", "JIGUANGEFFECT", "HRELEASEEFFECT", "JIGUANGEFFECT", "escinear","JIGUANGEFFECT"},
                {"HRELEASEEFFECT", "LIGHTEFFECT",   "HRELEASEEFFECT",   "LIGHTEFFECT",   "escinear","LIGHTEFFECT" },
                {"HRELEASEEFFECT", "RAINBOWEFFECT", "HRELEASEEFFECT", "RAINBOWEFFECT", "escnear","RAINBOWEFFECT"}
            }
        };
        //不同材质的驱动灯效
        private readonly List<byte[]> _waveLevelList = new List<byte[]>
        {
            new byte[]{30, 30, 20, 50, 100}
        };

        /// <summary>
        /// Holds the same five values as the wave list above, but it is a separate list, so editing
        /// one does not affect the other.
        /// </summary>
        private readonly List<byte[]> _waterfallList = new List<byte[]>
        {
           new byte[]{30, 30, 20, 50, 100}
        };

        //LeD名称对应的size
        private readonly int[] _lapMatrix = {
            6,10,11,12,14,15,
            16,17,18,19,20,22,
            23,24,25,26,27,29,
            30,32,34,36,
            0,0,0,
            63,36,37,38,39,
            40,42,43,44,45,46,47,48,
            49,50,51,52,54,55,
            56,57,58,59,60,61,
            73,62,76,64,
            65,66,69,70,
            71,
            80,82,84,83,0,72,74,
            77,78,79,0,0 };

        /// <summary>
        /// One byte array per entry, exposed through LedEffects.
        /// </summary>
        private byte[][] _ledEffects;

        //按键名称对应的languageId
        private int[] _regionNameLangId = new int[]
        {
            346,347,348,349,350,351,352,353,354,355,356,357,358,359,360,
            361, 362, 363, 364, 365, 366, 367,
            368, 369, 370, 371,
            372, 373, 374, 375, 376, 377, 378, 379,
            380, 381, 382, 383, 384,
            335, 122, 336, 337, 338, 339, 340, 341, 342, 343,
            344, 345, 34,
            280, 315, 358, 361, 368, 274, 176, 187
        };

        //高速产品 0.1mm映射分压字节真实值的数组下标，滑块上设置的值就是下标，mapping字节输出的是对应下标的值
        //16bit分压，数组值用万为除数；如果出现超过65536的值，value小于65536时做除终归一化，value大于65536时建议用出厂机台的自学习值
        private Dictionary<int, int> _dictHighSpeed;
        #endregion
        #region 触发距离相关
        /// <summary>
        /// Multiple profiles are reported as supported only when FwVersion is 65801 or higher.
        /// Older firmware gets false.
        /// </summary>
        public override bool IsSupportMultiProfiles => FwVersion >= 65801;

        //RT等产品使用
        // No file gives this keyboard's ranges: the family's (HyDeviceBase).
        private double[] _travelArray = DEFAULT_TRAVEL;
        /// <summary>
        /// Travel values in TravelArray are set in 0.02 increments.
        /// </summary>
        public override double TravelStep => 0.02;
        public override double[] TravelArray => _travelArray;

        private double[] _rtTravel = DEFAULT_RT_TRAVEL;
        /// <summary>
        /// Rapid-trigger travel uses the same 0.02 step as normal travel.
        /// </summary>
        public override double RTTravelStep => 0.02;
        public override double[] RTTravel => _rtTravel;
        /// <summary>
        /// Reports that this product uses the V2 rapid-trigger mode.
        /// </summary>
        public override bool IsRTTriggerV2 => true;
        #endregion

        #region interface

        #region Led

        /// <summary>
        /// Explicit ILed implementation reading and writing the base member, so both paths see the
        /// same delegate.
        /// </summary>
        VirtualLedEffectFrame ILed.VirtualLedEffectFrameFunc
        {
            get
            {
                return VirtualLedEffectFrameFunc;
            }
            set
            {
                VirtualLedEffectFrameFunc = value;
            }
        }
        /// <summary>
        /// Region list, main region and images go through the same base members. A value set
        /// through ILed is therefore visible to base-class code, and the reverse.
        /// </summary>
        List<TgLedRegion> ILed.RegionList { get => RegionList; set => RegionList = value; }

        TgLedRegion ILed.MainRegion => MainRegion;

        BitmapImage ILed.ImgMask { get => ImgMask; set => ImgMask = value; }

        BitmapImage ILed.ImgLedOff { get => ImgLedOff; set => ImgLedOff = value; }

        BitmapImage ILed.ImgSideMask { get => ImgSideMask; set => ImgSideMask = value; }

        BitmapImage ILed.ImgSideLedOff { get => ImgSideLedOff; set => ImgSideLedOff = value; }

        BitmapImage ILed.ImgReserved { get => ImgReserved; set => ImgReserved = value; }

        /// <summary>
        /// Both overloads pass every argument unchanged to the base SetLedEffect with the same
        /// parameter list. This one omits isRandow.
        /// </summary>
        bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed,List<byte> colorList  ,  bool setCmd )
        {
            return SetLedEffect(regionId, effectId, flag, speed, colorList,setCmd);
        }

        bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool isRandow, bool setCmd)
        {
            return SetLedEffect(regionId, effectId, flag, speed, colorList, isRandow,setCmd);
        }

        /// <summary>
        /// Profile selection and the regionId/selectedId conversions are left to the base class
        /// without changes.
        /// </summary>
        bool ILed.SetLedEffectByProfile(int selectedId)
        {
            return SetLedEffectByProfile(selectedId);
        }

        int ILed.RegionIdToSelectedId(byte regionId)
        {
            return RegionIdToSelectedId(regionId);
        }

        byte ILed.SelectedIdToRegionId(int selectedId)
        {
            return SelectedIdToRegionId(selectedId);
        }
        #endregion

        #region SOCD
        /// <summary>
        /// SOCD settings are stored in the base SettingSOCDNums list. Assigning through ISOCD
        /// replaces that list reference.
        /// </summary>
        List<int> ISOCD.SettingSOCDNums
        {
            get
            {
                return SettingSOCDNums;
            }

            set
            {
                SettingSOCDNums = value;
            }
        }
        #endregion
        #endregion
    }
}
