/*
 * Describes one mouse model to the shared device framework: fixed identifiers and display name,
 * sensor limits, a table from DPI codes to DPI values, supported report rates, on-screen button
 * label layout, key-id mapping, and the profile and serialization types to create. Initialize
 * fills in the sensor limits, the images and the static DPI table, and both CreateProfile
 * overloads return TM278DProfile objects so profiles start from this model's defaults.
 * LabelPositions, ButtonKeyIdArray and the profile's key maps list the same eight keys in the same
 * order. The IDpi, IBattery and ILed members are explicit interface implementations that only
 * forward to inherited members.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Reflection;

namespace BelteTor
{
    public class TM278D : JmMouse, IDpi, IBattery, ILiftedJm, ILed
    {
        #region public
        /// <summary>
        /// Both constructors pass the same two identifiers to the base class; the second one also
        /// passes on the device object it receives.
        /// </summary>
        public TM278D() : base(0x260D, 0x1197)
        {
        }
        public TM278D(object deviceObj) : base(0x260D, 0x1197, deviceObj)
        {
        }
        public override byte Cid { get { return 10; } }
        public override byte Mid { get { return 7; } }
        public override byte JmDevType { get { return 2; } }
        public override string ProductName { get { return "Wrangler 8"; } }
        /// <summary>
        /// Static initializers run in the order they are written, so Assembly must stay above
        /// s_version and s_version above s_swVersion; moving them would make the later ones read a
        /// field that is still null or zero.
        /// </summary>
        public static Assembly Assembly = Assembly.GetExecutingAssembly();
        private static Version s_version = Assembly.GetName().Version;
        private static int s_swVersion = ((s_version.Major << 24) | (s_version.Minor << 16) | (s_version.Build << 8) | s_version.Revision);

        public override int SwVersion
        { get { return s_swVersion; } }
        #endregion

        #region Dpi
        protected override void Initialize()
        {
            ProfileDefalut = new TM278DProfile();
            ProductImage = new BitmapImage(new Uri("pack://application:,,,/TM278D;component/Images/TM278D.png"));
            ImgLedOff = new BitmapImage(new Uri("pack://application:,,,/TM278D;component/Images/TM278D.png"));
            IsSupportNotification = true;

            // The DPI limits and step set here are 50 apart, matching the 50-DPI spacing of every
            // value in the table built below.
            IsSupportResponseTime = true;
            SensorParam.StepDpi = 50;
            SensorParam.MinDpi = 50;
            SensorParam.MaxDpi = 30000;
            // The table is static, so it is filled only by the first Initialize call and every
            // later instance, including TM278DWL ones, reuses it.
            if (_dpiDictionary == null)
            {
                _dpiDictionary = new Dictionary<int, int>();
                // The first band uses the plain index as its key: key 0 gives 50 and key 255 gives
                // 12800.
                for (int i = 0; i < 256; i++)
                {
                    _dpiDictionary.Add(i, 50 * (i + 1));
                }
                // The second band ORs 0x4400 into the index and continues the values: key 0x4400
                // gives 50 * 257 = 12850 and key 0x44FF gives 25600.
                for (int i = 0; i < 256; i++)
                {
                    _dpiDictionary.Add(i | 0x4400, 50 * (i + 257));
                }
                // The third band has only 96 entries with 0x8800 ORed in: key 0x8800 gives 25650
                // and key 0x885F gives 50 * 608 = 30400, for 608 keys in all.
                for (int i = 0; i < 96; i++)
                {
                    _dpiDictionary.Add(i | 0x8800, 50 * (i + 513));
                }
            }

        }
        /// <summary>
        /// Shared by all instances and null until the first Initialize call, so DpiDictionary also
        /// returns null before then.
        /// </summary>
        private static Dictionary<int, int> _dpiDictionary;
        public override Dictionary<int, int> DpiDictionary { get { return _dpiDictionary; } }

        /// <summary>
        /// Together with MaxSleepTime this fixes the allowed sleep-time range at 0 to 40.
        /// </summary>
        public double MinSleepTime { get { return 0; } }
        public double MaxSleepTime { get { return 40; } }

        /// <summary>
        /// Each value equals 1000 divided by its key: 1 gives 1000, 2 gives 500, 4 gives 250 and 8
        /// gives 125.
        /// </summary>
        private Dictionary<int, int> _dictFullSpeed = new Dictionary<int, int>() { { 1, 1000 }, { 2, 500 }, { 4, 250 }, { 8, 125 } };
        public override Dictionary<int, int> DictFullSpeed { get { return _dictFullSpeed; } }
        #endregion
        /// <summary>
        /// Both overloads return TM278DProfile, so every profile the base class creates gets this
        /// model's key maps, DPI and LED defaults.
        /// </summary>
        public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {
            return new TM278DProfile(id, profileId, name, isOnBoard);
        }
        public override ProfileBase CreateProfile(ProfileBase profile)
        {
            return new TM278DProfile(profile);
        }
        /// <summary>
        /// Hands out a TgBinder, which looks up serialized type names only in this assembly.
        /// </summary>
        public override SerializationBinder newBinder()
        {
            return new TgBinder();
        }

        //Label的位置設定,須受TgButton通知座標位置有所更改
        //左邊:leftLa,leftB1,leftB2左邊少2.5 ,右邊加2.5
        //右邊:rightLa,rightB1,rightB2右邊加2.5 ,左邊少2.5
        #region LabelPosition
        protected override void InitButtonLabelPosition()
        {
            // Eight entries, one per key, at the same indexes as _buttonKeyIdArray below.
            LabelPositions = new ButtonLablePosition[8];
            //左1 
            LabelPositions[0] = new ButtonLablePosition(1, 1, 100, HorizontalAlignment.Left);
            LabelPositions[0].LabelRect = new Rect(-14, 20, 130, 40);
            LabelPositions[0].TextPoint = new Point(15, 25);
            LabelPositions[0].BigPoint = new Point(190, 40);
            LabelPositions[0].SmallPoint = new Point(10, 42);
            LabelPositions[0].LinePoints = new Point[2];
            LabelPositions[0].LinePoints[0] = new Point(16, 45);
            LabelPositions[0].LinePoints[1] = new Point(200, 45);

            //右1      
            LabelPositions[1] = new ButtonLablePosition(2, 2, 100, HorizontalAlignment.Right);
            LabelPositions[1].LabelRect = new Rect(282, 20, 170, 40);
            LabelPositions[1].TextPoint = new Point(0, 25);
            LabelPositions[1].BigPoint = new Point(-15, 40);
            LabelPositions[1].SmallPoint = new Point(170, 42);
            LabelPositions[1].LinePoints = new Point[2];
            LabelPositions[1].LinePoints[0] = new Point(-12, 45);
            LabelPositions[1].LinePoints[1] = new Point(170, 45);
            //左2 
            LabelPositions[2] = new ButtonLablePosition(3, 3, 100, HorizontalAlignment.Left);
            LabelPositions[2].LabelRect = new Rect(-14, 104, 223, 40);
            LabelPositions[2].TextPoint = new Point(15, -6);
            LabelPositions[2].BigPoint = new Point(235, 10);
            LabelPositions[2].SmallPoint = new Point(10, 12);
            LabelPositions[2].LinePoints = new Point[3];
            LabelPositions[2].LinePoints[0] = new Point(16, 15);
            LabelPositions[2].LinePoints[1] = new Point(170, 15);
            LabelPositions[2].LinePoints[2] = new Point(235, 15);
            //左3 
            LabelPositions[3] = new ButtonLablePosition(4, 4, 100, HorizontalAlignment.Left);
            LabelPositions[3].LabelRect = new Rect(1, 230, 135, 40);
            LabelPositions[3].TextPoint = new Point(0, 0);
            LabelPositions[3].BigPoint = new Point(118, 15);
            LabelPositions[3].SmallPoint = new Point(-5, 17);
            LabelPositions[3].LinePoints = new Point[3];
            LabelPositions[3].LinePoints[0] = new Point(0, 20);
            LabelPositions[3].LinePoints[1] = new Point(90, 20);
            LabelPositions[3].LinePoints[2] = new Point(123, 20);
            //左4 
            LabelPositions[4] = new ButtonLablePosition(5, 5, 100, HorizontalAlignment.Left);
            LabelPositions[4].LabelRect = new Rect(1, 165, 135, 40);
            LabelPositions[4].TextPoint = new Point(0, 0);
            LabelPositions[4].BigPoint = new Point(112, 15);
            LabelPositions[4].SmallPoint = new Point(-5, 17);
            LabelPositions[4].LinePoints = new Point[3];
            LabelPositions[4].LinePoints[0] = new Point(0, 20);
            LabelPositions[4].LinePoints[1] = new Point(90, 20);
            LabelPositions[4].LinePoints[2] = new Point(113, 20);

            //右1‘ 下壓右鍵
            LabelPositions[5] = new ButtonLablePosition(6, 10, 100, HorizontalAlignment.Right);
            LabelPositions[5].LabelRect = new Rect(217, 70, 225, 40);
            LabelPositions[5].TextPoint = new Point(12, 25);
            LabelPositions[5].BigPoint = new Point(4, 16);
            LabelPositions[5].SmallPoint = new Point(236, 42);
            LabelPositions[5].LinePoints = new Point[3];
            LabelPositions[5].LinePoints[0] = new Point(6, 23);
            LabelPositions[5].LinePoints[1] = new Point(100, 45);
            LabelPositions[5].LinePoints[2] = new Point(238, 45);
            //右2
            LabelPositions[6] = new ButtonLablePosition(7, 11, 100, HorizontalAlignment.Right);
            LabelPositions[6].LabelRect = new Rect(217, 135, 225, 40);
            LabelPositions[6].TextPoint = new Point(12, 20);
            LabelPositions[6].BigPoint = new Point(4, 2);
            LabelPositions[6].SmallPoint = new Point(236, 37);
            LabelPositions[6].LinePoints = new Point[3];
            LabelPositions[6].LinePoints[0] = new Point(6, 5);
            LabelPositions[6].LinePoints[1] = new Point(100, 40);
            LabelPositions[6].LinePoints[2] = new Point(238, 40);
            //右3 
            LabelPositions[7] = new ButtonLablePosition(8, 8, 100, HorizontalAlignment.Right);
            LabelPositions[7].LabelRect = new Rect(219, 200, 225, 40);
            LabelPositions[7].TextPoint = new Point(11, 20);
            LabelPositions[7].BigPoint = new Point(3, -18);
            LabelPositions[7].SmallPoint = new Point(234, 37);
            LabelPositions[7].LinePoints = new Point[3];
            LabelPositions[7].LinePoints[0] = new Point(12, -12);
            LabelPositions[7].LinePoints[1] = new Point(100, 40);
            LabelPositions[7].LinePoints[2] = new Point(235, 40);

        }
        #endregion

        #region Profile
        /// <summary>
        /// Allows up to four profiles stored in device memory.
        /// </summary>
        public override UInt32 MAX_MEMORY_PROFILE { get { return 4; } }

        /// <summary>
        /// Only key id 8 is changed, to 6; any other id comes back as given, so 10 stays 10.
        /// </summary>
        public override int CorrectKeyId(int keyId)
        {
            if (keyId == 8)
            { return 6; }

            return keyId;
        }
        public override ButtonKeyIndex[] ButtonKeyIdArray { get { return _buttonKeyIdArray; } }
        /// <summary>
        /// Each pair links a list index to a key id, giving the order 1, 2, 3, 4, 5, 10, 11, 8,
        /// which must match LabelPositions and the profile key maps.
        /// </summary>
        private ButtonKeyIndex[] _buttonKeyIdArray = new ButtonKeyIndex[]
        {
            new ButtonKeyIndex(0,1),
            new ButtonKeyIndex(1,2),
            new ButtonKeyIndex(2,3),
            new ButtonKeyIndex(3,4),
            new ButtonKeyIndex(4,5),
            new ButtonKeyIndex(5,10),//Right
            new ButtonKeyIndex(6,11),//Left
            new ButtonKeyIndex(7,8)//R3
        };
        #endregion
        #region lifted

        /// <summary>
        /// Reports both lift-off distance and the extra sensor features as supported for this
        /// model.
        /// </summary>
        protected override void GetSensorAttribute(ref bool isSupportLifted, ref bool isSupportSensorFeature)
        {
            isSupportLifted = isSupportSensorFeature = true;
        }
        #endregion

        #region IDpi 實作
        /// <summary>
        /// Explicit implementation: reachable only through an IDpi reference, and it reads and
        /// writes the same inherited SensorParam that Initialize set up.
        /// </summary>
        SensorParameter IDpi.SensorParam
        {
            get => SensorParam;
            set => SensorParam = value;
        }

        bool IDpi.GetSensorDpi(byte profileId, byte sensorId, ref byte activeStage, ref List<int> dpiList)
        {
            return GetSensorDpi(profileId, sensorId, ref activeStage, ref dpiList);
        }
        bool IDpi.GetReportRate(byte profileId, ref byte speed, ref byte rate)
        {
            return GetReportRate(profileId, ref speed, ref rate);
        }

        bool IDpi.SetSensorDpi(byte profileId, byte activeStage, List<int> dpiLlist, int dpiCount, bool isCustom)
        {
            return SetSensorDpi(profileId, activeStage, dpiLlist, dpiCount, isCustom);
        }

        bool IDpi.SetReportrate(byte profileId, byte usb_speed, byte rate, bool isCustom)
        {
            return SetReportrate(profileId, usb_speed, rate, isCustom);
        }

        bool IDpi.SaveSensorDpiParam(byte activeStage, List<int> dpiList, int dpiCount)
        {
            return SaveSensorDpiParam(activeStage, dpiList, dpiCount);
        }

        bool IDpi.SaveReportrateParam(byte usb_speed, byte rate)
        {
            return SaveReportrateParam(usb_speed, rate);
        }

        bool IDpi.SetSensorMotionSync(ProfileBase profile, byte sensorId, bool on)
        {
            return SetSensorMotionSync(profile, sensorId, on);
        }

        bool IDpi.SetSensorRippleControl(ProfileBase profile, byte sensorId, bool on)
        {
            return SetSensorRippleControl(profile, sensorId, on);
        }

        bool IDpi.SetSensorAngleSnapping(ProfileBase profile, byte sensorId, bool on)
        {
            return SetSensorAngleSnapping(profile, sensorId, on);
        }

        Queue<bool> IDpi.IsTemporaryDpi
        {
            get => IsTemporaryDpi;
            set => IsTemporaryDpi = value;
        }

        #endregion IDpi

        #region IBattery 實作
        /// <summary>
        /// Battery level and status are stored in the inherited members; this interface only gives
        /// access to them.
        /// </summary>
        byte IBattery.BatteryLevel
        {
            get => BatteryLevel;
            set => BatteryLevel = value;
        }

        byte IBattery.BatteryStatus
        {
            get => BatteryStatus;
            set => BatteryStatus = value;
        }
        #endregion IBattery

        #region ILed 實作

        /// <summary>
        /// Every ILed member in this region forwards to the inherited member of the same name, so
        /// setting a value through the interface changes the object's own state.
        /// </summary>
        VirtualLedEffectFrame ILed.VirtualLedEffectFrameFunc
        {
            get => VirtualLedEffectFrameFunc;
            set => VirtualLedEffectFrameFunc = value;
        }

        List<TgLedRegion> ILed.RegionList
        {
            get => RegionList;
            set => RegionList = value;
        }

        /// <summary>
        /// Read-only through the interface, unlike the other LED members, which can also be set.
        /// </summary>
        TgLedRegion ILed.MainRegion => MainRegion;

        BitmapImage ILed.ImgMask
        {
            get => ImgMask;
            set => ImgMask = value;
        }

        BitmapImage ILed.ImgLedOff
        {
            get => ImgLedOff;
            set => ImgLedOff = value;
        }

        BitmapImage ILed.ImgSideMask
        {
            get => ImgSideMask;
            set => ImgSideMask = value;
        }

        BitmapImage ILed.ImgSideLedOff
        {
            get => ImgSideLedOff;
            set => ImgSideLedOff = value;
        }

        BitmapImage ILed.ImgReserved
        {
            get => ImgReserved;
            set => ImgReserved = value;
        }

        bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool isRandow, bool setCmd)
        {
            return SetLedEffect(regionId, effectId, flag, speed, colorList, isRandow, setCmd);
        }

        bool ILed.SetLedEffectByProfile(int selectedId)
        {
            return SetLedEffectByProfile(selectedId);
        }

        bool ILed.SetLedBrigtness(byte profileId, byte ledId, byte level)
        {
            return SetLedBrigtness(profileId, ledId, level);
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
    }
}
