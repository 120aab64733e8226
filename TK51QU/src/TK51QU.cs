/*
 * Defines one keyboard model for the shared keyboard framework: it reports fixed product data, LED
 * and layout tables, LCD geometry and a default profile through overridden members and through the
 * ILedTg, ILed, ILcd and IPerformaceInterface interfaces. Initialize loads the product images,
 * passes each embedded LCD data resource to LcdInterface, and then builds the default flash table
 * from the screen size. The explicit interface members add no logic of their own and forward to
 * inherited members, so the LED behaviour lives in the base class. One profile default is shared
 * across instances and used by every CreateProfile call.
 */
using BelteTor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using static UsbHidDevice.TgUsbHidDevice;

namespace BelteTor
{
    public class TK51QU : TgKeyboard, ILedTg, ILed, ILcd, IPerformaceInterface
    {
        #region 私有成员
        /// <summary>
        /// Key size and row offsets for the layout. Rows 2 to 6 are 35 apart, the same as
        /// KEY_HEIGHT (137 - 102 = 35), while ROW1 to ROW2 is 43 and ROW_MEDIA sits 4 above ROW1.
        /// </summary>
        private const double KEY_WIDTH = 35;
        private const double KEY_HEIGHT = 35;
        private const double ROW_MEDIA = 55;
        private const double ROW1 = 59;
        private const double ROW2 = 102;
        private const double ROW3 = 137;
        private const double ROW4 = 172;
        private const double ROW5 = 207;
        private const double ROW6 = 242;

        /// <summary>
        /// This is the executing assembly, which holds this device class. The version, the manifest
        /// resources and the default profile are all read from it.
        /// </summary>
        public static System.Reflection.Assembly Assembly = System.Reflection.Assembly.GetExecutingAssembly();
        private static System.Version s_version = Assembly.GetName().Version;
        private static int s_swVersion = s_version.Major << 24 | s_version.Minor << 16 | s_version.Build << 8 | s_version.Revision;

        public KeyUnit[] _keyUnitArray;
        private HidKeyParameter[] _hidKeyMap;
        private List<Byte> _ledRegionType;
        private int[] _matrixIds;

        private List<string[,]> _pathData;
        private LedEffectIndex[] _avsEffect;

        private byte[] _brightnessLevel;
        private const int VA1 = 20;
        private const int VA2 = 150;

        /// <summary>
        /// 彩色区间
        /// </summary>
        private List<Color[]> _waveColorTabel;

        /// <summary>
        /// 彩虹区
        /// </summary>
        private readonly uint[,] _rainbowArray;

        /// <summary>
        /// lcd数据
        /// </summary>
        private List<Stream> _gifOrginalStreams;

        /// <summary>
        /// LCD flash分布
        /// </summary>
        private FlashTable _flashTable;
        /// <summary>
        /// 默认flash分布
        /// </summary>
        private FlashTable _defaultFlashTable;
        #endregion

        #region 虚方法
        public override string ProductName
        {
            get
            {
                return "A104 PRO";
            }
        }

        /// <summary>
        /// 软件版本号(以Assembly版本为准)
        /// </summary>
        public override int SwVersion
        {
            get
            {
                return s_swVersion;
            }
        }

        /// <summary>
        /// The field is static and shared by all instances. Assigning ProfileDefalut changes the
        /// source that every later CreateProfile(id, ...) call copies from.
        /// </summary>
        private static ProfileBase s_profileDefault = new TgLedKeyboardProfile(Assembly);

        public override ProfileBase ProfileDefalut
        {
            get { return s_profileDefault; }
            set { s_profileDefault = value; }
        }


        public override bool IsSuportWinLock
        {
            get
            {
                return true;
            }
        }
        protected override void Initialize()
        {
            // ProductImage and ImgLedOff load the same picture, and ImgMask loads a separate mask.
            // The pack URIs resolve to resources compiled into the TK51QU assembly.
            ProductImage = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/TK51QU;component/Images/TK51QU.png"));
            ImgLedOff = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/TK51QU;component/Images/TK51QU.png"));
            ImgMask = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/TK51QU;component/Images/TK51QU_Mask.png"));
            this.IsSupportNotification = true;
            // The names are matched by substring, so any resource whose name contains the text is
            // passed on. If several match, each one is handed to LcdInterface in turn.
            foreach (string s in Assembly.GetManifestResourceNames())
            {
                if (s.Contains("lcdData.bin"))
                {
                    System.IO.Stream sm = Assembly.GetManifestResourceStream(s);
                    // GetManifestResourceStream returns null when no resource has that name, so a
                    // null stream is skipped and never passed on.
                    if (sm != null)
                    {
                        LcdInterface.GetGifStreams(this, sm);
                    }
                }
            }

            // The frame size is 240 * 135 * 2 = 64800 bytes, which is two bytes per pixel for
            // PixWidth by PixHeight. The five base addresses are 0x200000 apart: 0, 0x200000,
            // 0x400000, 0x600000 and 0x800000.
            LcdInterface.InitDefaultFlashTable<TK51QU>(this, (uint)240 * 135 * 2, 5, 0, 5,
                new uint[] { 0 * 0x200000, 1 * 0x200000, 2 * 0x200000, 3 * 0x200000, 4 * 0x200000 });

        }

        /// <summary>
        /// A new profile first receives its identity, then copies the function parameters from the
        /// shared default. It therefore starts with whatever ProfileDefalut holds at the moment of
        /// the call.
        /// </summary>
        public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {
            TgLedKeyboardProfile profile = new TgLedKeyboardProfile(id, profileId, name, isOnBoard);

            profile.CopyFunctionParam(s_profileDefault);
            return profile;
        }

        public override ProfileBase CreateProfile(ProfileBase profile)
        {
            // Builds a fresh TgLedKeyboardProfile from an existing profile rather than reusing the
            // default.
            return new TgLedKeyboardProfile(profile);
        }

        /// <summary>
        /// 键盘行列数
        /// </summary>
        public override KeyUnit[] KeyUnitArray
        {
            get
            {
                return _keyUnitArray;
            }
        }

        /// <summary>
        /// 键盘行列对应的键码
        /// </summary>
        public override HidKeyParameter[] HidKeyMap
        {
            get
            {
                return _hidKeyMap;
            }
        }

        /// <summary>
        /// led区域类型列表
        /// </summary>
        public override List<Byte> LedRegionType
        {
            // LedRegionType is the only one of these tables that also has a setter, so callers can
            // replace the whole list.
            get
            {
                return _ledRegionType;
            }
            set { _ledRegionType = value; }
        }
        /// <summary>
        /// LED matrix对应的ID
        /// </summary>
        public override int[] MatrixIds
        {
            get
            {
                return _matrixIds;
            }
        }

        /// <summary>
        /// led背景坐标的字符串（矢量坐标）
        /// </summary>
        public override List<string[,]> LedPathData
        {
            get
            {
                return _pathData;
            }
        }

        /// <summary>
        /// 音频可视化参数
        /// </summary>
        private AudiovisualDataParam _audioParam
        {
            // A new AudiovisualDataParam is built on each read. Changes made to a returned
            // instance therefore don't carry over to the next read of AudioParam.
            get
            {
                return new AudiovisualDataParam(3, 21, 0.85f);
            }
        }
        /// <summary>
        /// 音频可视化参数
        /// </summary>
        public override AudiovisualDataParam AudioParam
        {
            get
            {
                return _audioParam;
            }
        }

        /// <summary>
        /// LED特效索引
        /// </summary>
        public override LedEffectIndex[] AvsEffect
        {
            get
            {
                return _avsEffect;
            }
        }

        /// <summary>
        /// led亮度等级
        /// </summary>
        public override byte[] BrightnessLevel
        {
            get
            {
                return _brightnessLevel;
            }
        }
        /// <summary>
        /// 波浪特效颜色区间
        /// </summary>
        public override List<Color[]> WaveColorTabel
        {
            get
            {
                return _waveColorTabel;
            }
        }

        /// <summary>
        /// 彩虹色区间表
        /// </summary>
        public override uint[,] RainbowArray
        {
            get
            {
                return _rainbowArray;
            }
        }

        /// <summary>
        /// lcd屏幕像素宽
        /// </summary>
        public int PixWidth
        {
            get
            {
                // This must agree with the 240 * 135 * 2 frame size passed to
                // InitDefaultFlashTable in Initialize. If one is changed without the other, the
                // frame size and the geometry no longer match.
                return 240;
            }
        }

        /// <summary>
        /// lcd屏幕像素高
        /// </summary>
        public int PixHeight
        {
            get
            {
                return 135;
            }
        }

        /// <summary>
        /// 帧地址单位,flash颗粒管理
        /// </summary>
        public int FrameAddressUnit
        {
            // The unit is 65536 bytes (0x10000). One 64800-byte frame fits in a single unit, and
            // each 0x200000 step between the default base addresses spans 32 units.
            get { return 65536; }
        }

        public List<System.IO.Stream> GifOrginalStreams
        {
            // Both the getter and the setter expose the field directly, with no copy and no null
            // check.
            get { return _gifOrginalStreams; }
            set { _gifOrginalStreams = value; }
        }

        public FlashTable FlashTable
        {
            get
            {
                return _flashTable;
            }
            set
            {
                _flashTable = value;
            }
        }

        public FlashTable DefaultFlashTable
        {
            get
            {
                return _defaultFlashTable;
            }
            set
            {
                _defaultFlashTable = value;
            }
        }

        /// <summary>
        /// The call goes through base so that the ILedTg member runs the inherited implementation
        /// with the same arguments.
        /// </summary>
        void ILedTg.SetAudiovisualizerParam(int profile_sel, int regionSelId, byte asvMode, bool avsSyncedBg)
        {
            base.SetAudiovisualizerParam(profile_sel, regionSelId, asvMode, avsSyncedBg);
        }

        /// <summary>
        /// The explicit ILed members below each read or write the inherited member of the same
        /// name. A value set through the interface is therefore the same one that is seen through
        /// the class.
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

        List<TgLedRegion> ILed.RegionList
        {
            get
            {
                return RegionList;
            }

            set
            {
                RegionList = value;
            }
        }

        TgLedRegion ILed.MainRegion
        {
            get
            {
                return MainRegion;
            }
        }

        System.Windows.Media.Imaging.BitmapImage ILed.ImgMask
        {
            get
            {
                return ImgMask;
            }
            set
            {
                ImgMask = value;
            }
        }

        System.Windows.Media.Imaging.BitmapImage ILed.ImgLedOff
        {
            get
            {
                return ImgLedOff;
            }
            set
            {
                ImgLedOff = value;
            }
        }

        System.Windows.Media.Imaging.BitmapImage ILed.ImgSideMask
        {
            get
            {
                return ImgSideMask;
            }
            set
            {
                ImgSideMask = value;
            }
        }

        System.Windows.Media.Imaging.BitmapImage ILed.ImgSideLedOff
        {
            get
            {
                return ImgSideLedOff;
            }
            set
            {
                ImgSideLedOff = value;
            }
        }

        System.Windows.Media.Imaging.BitmapImage ILed.ImgReserved
        {
            get
            {
                return ImgReserved;
            }
            set
            {
                ImgReserved = value;
            }
        }

        /// <summary>
        /// There are two overloads that differ only by the isRandow flag. Each passes its arguments
        /// unchanged to the inherited SetLedEffect and returns that method's result.
        /// </summary>
        bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool setCmd)
        {
            return SetLedEffect(regionId, effectId, flag, speed, colorList, setCmd);
        }

        bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool isRandow, bool setCmd)
        {
            return SetLedEffect(regionId, effectId, flag, speed, colorList, isRandow, setCmd);
        }

        /// <summary>
        /// The selectedId is forwarded unchanged, and success is whatever the inherited
        /// SetLedEffectByProfile reports.
        /// </summary>
        bool ILed.SetLedEffectByProfile(int selectedId)
        {
            return SetLedEffectByProfile(selectedId);
        }

        bool ILed.SetLedBrigtness(byte profileId, byte ledId, byte level)
        {
            return SetLedBrigtness(profileId, ledId, level);
        }

        /// <summary>
        /// RegionIdToSelectedId and SelectedIdToRegionId convert between region ids and selected
        /// ids. The mapping itself is done by the inherited methods.
        /// </summary>
        int ILed.RegionIdToSelectedId(byte regionId)
        {
            return RegionIdToSelectedId(regionId);
        }

        byte ILed.SelectedIdToRegionId(int selectedId)
        {
            return SelectedIdToRegionId(selectedId);
        }

        /// <summary>
        /// This is a plain auto-property: any byte value is stored as given, with no validation and
        /// no device command.
        /// </summary>
        public byte PerformaceStatus { get; set; }
        #endregion
    }
}
