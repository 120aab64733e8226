/*
 * Describes the USB variant of one mouse model to the device framework: fixed identifiers, a
 * packed software version, sensor DPI limits and lift-off choices, on-screen button label layout,
 * and the mapping between key ids and button slots. Initialize fills per-instance settings. It
 * also fills the static DPI table once, and every instance and the wireless subclass share that
 * table. The table needs SensorParam.MaxDpi set before it is built. Profiles are created as
 * TM287_1235Profile, and newBinder supplies TgBinder for reading them back. The IDpi and IBattery
 * members are explicit forwards to the base class, so calls through those interfaces behave like
 * direct base calls.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media.Imaging;

namespace BelteTor
{
    public class TM287_1235 : JmMouse, IDpi, IBattery, ILiftedJm, IJmFPSEsport, IAngleSnapping, IRippleControl
    {
        /// <summary>
        /// Both constructors hand the same two fixed values to the base; the receiver class lists
        /// the second of them as the one it can connect to.
        /// </summary>
        public TM287_1235() : base(0x260D, 0x1235) { }

        public TM287_1235(object obj) : base(0x260D, 0x1235, obj) { }

        /// <summary>
        /// Static initializers run in textual order, so Assembly must stay above s_version and
        /// s_version above s_swVersion; reordering them would make the later ones read null.
        /// </summary>
        public static Assembly Assembly = Assembly.GetExecutingAssembly();
        private static Version s_version = Assembly.GetName().Version;
        private static int s_swVersion = ((s_version.Major << 24 | s_version.Minor << 16) |
                                                                                s_version.Build << 8) | s_version.Revision;

        public override byte Cid { get { return (byte)ClassId.TMouse; } }
        public override byte Mid { get { return (byte)ModeId.TM287_1235_MOUSE; } }
        public override byte JmDevType { get { return (byte)JmDeviceType.USB; } }
        public override string ProductName { get { return "AE7 PRO"; } }
        public override int SwVersion { get { return s_swVersion; } }

        /// <summary>
        /// Fills this model's settings; the shared DPI table is built here too, after the DPI range
        /// it depends on.
        /// </summary>
        protected override void Initialize()
        {
            ProfileDefalut = new TM287_1235Profile();
            ProductImage = new BitmapImage(new Uri("pack://application:,,,/TM287_1235;component/Images/TM287.png"));
            // The LED-off image reuses the same resource as the product image.
            ImgLedOff = new BitmapImage(new Uri("pack://application:,,,/TM287_1235;component/Images/TM287.png"));
            IsSupportNotification = true;

            IsSupportResponseTime = true;

            // The DPI range offered per stage runs from 50 to 30000 in steps of 50, which allows
            // (30000 - 50) / 50 + 1 = 600 values.
            SensorParam.StepDpi = 50;
            SensorParam.MinDpi = 50;
            SensorParam.MaxDpi = 30000;
            SensorParam.IsSeparetXY = true;

            // Three lift-off distance choices, listed from lowest to highest.
            LiftedModels.Add("0.7mm");
            LiftedModels.Add("1mm");
            LiftedModels.Add("2mm");

            // _dpiDictionary is static, so this check builds it only for the first instance; later
            // instances, including TM287_1235WL objects, reuse it. It must come after MaxDpi is
            // set because that value is passed into its construction.
            if (_dpiDictionary == null)
            {
                _dpiDictionary = SensorDPIStage.GetSensorDPIStage(SensorIndex.IdPixartPAW3311, (int)SensorParam.MaxDpi);
            }
        }

        /// <summary>
        /// Both overloads create this model's profile type so its key, DPI and LED defaults apply;
        /// the copying overload fills defaults first and then copies the given profile over them.
        /// </summary>
        public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {
            return new TM287_1235Profile(id, profileId, name, isOnBoard);
        }

        public override ProfileBase CreateProfile(ProfileBase profile)
        {
            return new TM287_1235Profile(profile);
        }

        /// <summary>
        /// The binder looks up type names from serialized data in this assembly, so stored profiles
        /// resolve to the types defined here.
        /// </summary>
        public override SerializationBinder newBinder()
        {
            return new TgBinder();
        }

        /// <summary>
        /// Builds nine label layouts, one per entry in ButtonKeyIdArray. The second constructor
        /// argument of each runs 1, 2, 3, 4, 5, 10, 11, 8, 15, the same key ids in the same order
        /// as the profile key maps, while the first counts 1 to 9. Indexes 0, 2, 3 and 4 are left
        /// aligned; indexes 1 and 5 to 8 are right aligned.
        /// </summary>
        protected override void InitButtonLabelPosition()
        {
            LabelPositions = new ButtonLablePosition[9];
            LabelPositions[0] = new ButtonLablePosition(1, 1, 100, HorizontalAlignment.Left);
            LabelPositions[0].LabelRect = new Rect(-15, 20, 130, 40);
            LabelPositions[0].TextPoint = new Point(15, 25);
            LabelPositions[0].BigPoint = new Point(180, 40);
            LabelPositions[0].SmallPoint = new Point(10, 42);
            LabelPositions[0].LinePoints = new Point[2];
            LabelPositions[0].LinePoints[0] = new Point(16, 45);
            LabelPositions[0].LinePoints[1] = new Point(180, 45);

            // On right-aligned entries the SmallPoint and the last line point sit at or near the
            // rectangle's width (170 here, 223 for width 225), mirroring left-aligned entries,
            // where they sit near x 0.
            LabelPositions[1] = new ButtonLablePosition(2, 2, 100, HorizontalAlignment.Right);
            LabelPositions[1].LabelRect = new Rect(270, 20, 170, 40);
            LabelPositions[1].TextPoint = new Point(0, 25);
            LabelPositions[1].BigPoint = new Point(-5, 40);
            LabelPositions[1].SmallPoint = new Point(170, 42);
            LabelPositions[1].LinePoints = new Point[2];
            LabelPositions[1].LinePoints[0] = new Point(2, 45);
            LabelPositions[1].LinePoints[1] = new Point(170, 45);

            LabelPositions[2] = new ButtonLablePosition(3, 3, 100, HorizontalAlignment.Left);
            LabelPositions[2].LabelRect = new Rect(-15, 110, 223, 40);
            LabelPositions[2].TextPoint = new Point(15, -6);
            LabelPositions[2].BigPoint = new Point(235, -16);
            LabelPositions[2].SmallPoint = new Point(10, 12);
            // From this entry on, each layout uses three line points instead of two.
            LabelPositions[2].LinePoints = new Point[3];
            LabelPositions[2].LinePoints[0] = new Point(16, 15);
            LabelPositions[2].LinePoints[1] = new Point(170, 15);
            LabelPositions[2].LinePoints[2] = new Point(235, -7);

            LabelPositions[3] = new ButtonLablePosition(4, 4, 100, HorizontalAlignment.Left);
            LabelPositions[3].LabelRect = new Rect(0, 225, 135, 40);
            LabelPositions[3].TextPoint = new Point(0, 0);
            LabelPositions[3].BigPoint = new Point(118, 15);
            LabelPositions[3].SmallPoint = new Point(-5, 17);
            LabelPositions[3].LinePoints = new Point[3];
            LabelPositions[3].LinePoints[0] = new Point(0, 20);
            LabelPositions[3].LinePoints[1] = new Point(90, 20);
            LabelPositions[3].LinePoints[2] = new Point(118, 20);

            LabelPositions[4] = new ButtonLablePosition(5, 5, 100, HorizontalAlignment.Left);
            LabelPositions[4].LabelRect = new Rect(0, 165, 135, 40);
            LabelPositions[4].TextPoint = new Point(0, 0);
            LabelPositions[4].BigPoint = new Point(113, 15);
            LabelPositions[4].SmallPoint = new Point(-5, 17);
            LabelPositions[4].LinePoints = new Point[3];
            LabelPositions[4].LinePoints[0] = new Point(0, 20);
            LabelPositions[4].LinePoints[1] = new Point(90, 20);
            LabelPositions[4].LinePoints[2] = new Point(118, 20);

            LabelPositions[5] = new ButtonLablePosition(6, 10, 100, HorizontalAlignment.Right);
            LabelPositions[5].LabelRect = new Rect(216, 80, 225, 40);
            LabelPositions[5].TextPoint = new Point(0, 25);
            LabelPositions[5].BigPoint = new Point(3, -12);
            LabelPositions[5].SmallPoint = new Point(223, 42);
            LabelPositions[5].LinePoints = new Point[3];
            LabelPositions[5].LinePoints[0] = new Point(6, -9);
            LabelPositions[5].LinePoints[1] = new Point(100, 45);
            LabelPositions[5].LinePoints[2] = new Point(223, 45);

            LabelPositions[6] = new ButtonLablePosition(7, 11, 100, HorizontalAlignment.Right);
            LabelPositions[6].LabelRect = new Rect(216, 145, 225, 40);
            LabelPositions[6].TextPoint = new Point(0, 20);
            LabelPositions[6].BigPoint = new Point(4, -28);
            LabelPositions[6].SmallPoint = new Point(223, 37);
            LabelPositions[6].LinePoints = new Point[3];
            LabelPositions[6].LinePoints[0] = new Point(7, -24);
            LabelPositions[6].LinePoints[1] = new Point(100, 40);
            LabelPositions[6].LinePoints[2] = new Point(223, 40);

            LabelPositions[7] = new ButtonLablePosition(8, 8, 100, HorizontalAlignment.Right);
            LabelPositions[7].LabelRect = new Rect(216, 210, 225, 40);
            LabelPositions[7].TextPoint = new Point(0, 20);
            LabelPositions[7].BigPoint = new Point(4, -42);
            LabelPositions[7].SmallPoint = new Point(223, 37);
            LabelPositions[7].LinePoints = new Point[3];
            LabelPositions[7].LinePoints[0] = new Point(6, -39);
            LabelPositions[7].LinePoints[1] = new Point(120, 40);
            LabelPositions[7].LinePoints[2] = new Point(223, 40);

            LabelPositions[8] = new ButtonLablePosition(9, 15, 100, HorizontalAlignment.Right);
            LabelPositions[8].LabelRect = new Rect(216, 270, 225, 40);
            LabelPositions[8].TextPoint = new Point(0, 20);
            LabelPositions[8].BigPoint = new Point(-54, -42);
            LabelPositions[8].SmallPoint = new Point(223, 37);
            LabelPositions[8].LinePoints = new Point[3];
            LabelPositions[8].LinePoints[0] = new Point(-52, -39);
            LabelPositions[8].LinePoints[1] = new Point(120, 40);
            LabelPositions[8].LinePoints[2] = new Point(223, 40);
        }

        public override uint MAX_MEMORY_PROFILE { get { return 4; } }
        /// <summary>
        /// Rewrites two key ids and passes every other one through: 15 becomes 9, 8 becomes 6, and
        /// 10 or 11 come back unchanged. Only one rewrite applies per call, so an input of 15
        /// yields 9 and is not looked at again.
        /// </summary>
        public override int CorrectKeyId(int keyId)
        {
            if(keyId == 15)
            {
                keyId = 9;
            }
            else if(keyId == 8)
            {
                keyId = 6;
            }

            return keyId;
        }

        /// <summary>
        /// Same order as the label layouts and the profile key maps; GetDefaultKeyButtonParam turns
        /// the last four entries into key ids 10, 11, 8 and 15, the order the maps use.
        /// </summary>
        private ButtonKeyIndex[] _buttonKeyIdArray = new ButtonKeyIndex[]{ ButtonKeyIndex.Button_1, ButtonKeyIndex.Button_2, ButtonKeyIndex.Button_3, ButtonKeyIndex.Button_4,
                                                    ButtonKeyIndex.Button_5, ButtonKeyIndex.Left_Wheel, ButtonKeyIndex.Right_Wheel, ButtonKeyIndex.HyperShift,
                                                    ButtonKeyIndex.Wheel_Rollup };
        public override ButtonKeyIndex[] ButtonKeyIdArray { get { return _buttonKeyIdArray; } }

        /// <summary>
        /// Both flags are set true whatever values come in.
        /// </summary>
        protected override void GetSensorAttribute(ref bool isSupportLifted, ref bool isSupportSensorFeature)
        {
            isSupportLifted = isSupportSensorFeature = true;            
        }

        /// <summary>
        /// Shared by every instance of this class and of TM287_1235WL; filled once in Initialize.
        /// </summary>
        private static Dictionary<int, int> _dpiDictionary = null;
        public override Dictionary<int, int> DpiDictionary {  get { return _dpiDictionary; } }
        private Dictionary<int, int> _dictFullSpeed;
        public override Dictionary<int, int> DictFullSpeed
        {
            get
            {
                return _dictFullSpeed;
            }
        }
        public double MinSleepTime { get { return 0; } }
        public double MaxSleepTime { get { return 40; } }

        /// <summary>
        /// Each explicit IDpi member below only forwards to the base-class member of the same name.
        /// </summary>
        SensorParameter IDpi.SensorParam { get { return SensorParam;} set { SensorParam = value; } }
        bool IDpi.GetSensorDpi(byte profileId, byte sensorId, ref byte activeStage, ref List<int> dpiList)
        {
            return base.GetSensorDpi(profileId, sensorId, ref activeStage, ref dpiList);
        }

        bool IDpi.GetReportRate(byte profileId, ref byte speed, ref byte rate)
        {
            return base.GetReportRate(profileId, ref speed, ref rate);
        }

        /// <summary>
        /// Explicit implementations are reachable only through IDpi, so callers get the isCustom
        /// default declared on the interface, never the one written here.
        /// </summary>
        bool IDpi.SetSensorDpi(byte profileId, byte activeStage, List<int> dpiLlist, int dpiCount, bool isCustom = true)
        {
            return base.SetSensorDpi(profileId, activeStage, dpiLlist, dpiCount, isCustom);
        }

        bool IDpi.SetReportrate(byte profileId, byte usb_speed, byte rate, bool isCustom = true)
        {
            return base.SetReportrate(profileId, usb_speed, rate, isCustom);
        }

        bool IDpi.SaveSensorDpiParam(byte activeStage, List<int> dpiList, int dpiCount)
        {
            return base.SaveSensorDpiParam(activeStage, dpiList, dpiCount);
        }

        bool IDpi.SaveReportrateParam(byte usb_speed, byte rate)
        {
            return base.SaveReportrateParam(usb_speed, rate);
        }

        Queue<bool> IDpi.IsTemporaryDpi { get { return base.IsTemporaryDpi; } set { base.IsTemporaryDpi = value; } }

        bool IDpi.SetSensorMotionSync(ProfileBase profile, byte sensorId, bool on)
        {
            return base.SetSensorMotionSync(profile, sensorId, on);
        }

        bool IDpi.SetSensorRippleControl(ProfileBase profile, byte sensorId, bool on)
        {
            return base.SetSensorRippleControl(profile, sensorId, on);
        }

        bool IDpi.SetSensorAngleSnapping(ProfileBase profile, byte sensorId, bool on)
        {
            return base.SetSensorAngleSnapping(profile, sensorId, on);
        }
        /// <summary>
        /// Battery values read or written through IBattery go straight to the base-class
        /// properties.
        /// </summary>
        byte IBattery.BatteryLevel { get { return BatteryLevel; } set { BatteryLevel = value; } }
        byte IBattery.BatteryStatus { get { return BatteryStatus; } set { BatteryStatus = value; } }

        private LedEffectIndex[] _dpiLedEffect;
        public LedEffectIndex[] DpiLedEffect { get { return _dpiLedEffect; } }

        /// <summary>
        /// Fixed capability answers for this model; they return constants and do not query the
        /// device.
        /// </summary>
        public override bool IsSupportThree { get { return true; } }
        public override bool IsSupport0Ms { get { return true; } }
        public override bool IsSupportSetSleep { get { return false; } }

    }
}
