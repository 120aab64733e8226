/*
 * Describes one wired mouse model to the device framework it derives from: fixed identity bytes,
 * product image, sensor limits, the on-screen button label layout and a key-id correction. Its
 * explicit interface members each hand the call to the inherited member of the same name.
 * Initialize sets the device defaults and, the first time it runs, builds the static DPI table
 * that every instance and subclass then shares. Profile creation and deserialization go to the
 * sibling profile and binder classes, and the wireless model reuses all of this by deriving from
 * this class.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;

namespace BelteTor
{
    /// <summary>
    /// 鼠标滑轮鼠标类
    /// </summary>
    public class TM00J : JmMouse, IDpi, IBattery, ILiftedJm, IDpiLed, IJmFPSEsport
    {
        /// <summary>
        /// Both constructors pass the same two identification values; the receiver class lists the
        /// second one, 0x1260, in its ConnectablePid.
        /// </summary>
        public TM00J() : base(0x260D, 0x1260) { }

        public TM00J(object obj) : base(0x260D, 0x1260, obj) { }

        private ButtonKeyIndex[] _buttonKeyIdArray;
        /// <summary>
        /// Static, so one table is shared by every instance of this class and of the wireless
        /// subclass; only Initialize assigns it, and only while it is still null.
        /// </summary>
        private static Dictionary<int, int> _dpiDictionary;
        private Dictionary<int, int> _dictFullSpeed;
        private LedEffectIndex[] _dpiLedEffect;

        /// <summary>
        /// Cid and Mid are the same values the receiver class reports.
        /// </summary>
        public override byte Cid
        {
            get { return 0x0A; }
        }

        public override byte Mid
        {
            get { return 0x22; }
        }

        public override byte JmDevType
        {
            get { return 0x04; }
        }

        public override string ProductName
        {
            get { return "Ultra 07"; }
        }

        /// <summary>
        /// The lifted-distance options are appended in the order 0.7mm, 1mm, 2mm, so they sit at
        /// list positions 0, 1 and 2.
        /// </summary>
        protected override void Initialize()
        {
            ProfileDefalut = new TM00JProfile();

            // Both images load the same packed resource from the TM00J assembly, so the LED-off
            // picture is the product picture.
            ProductImage = new BitmapImage(new Uri("pack://application:,,,/TM00J;component/Images/TM00J.png"));
            ImgLedOff = new BitmapImage(new Uri("pack://application:,,,/TM00J;component/Images/TM00J.png"));

            IsSupportNotification = true;
            IsSupportResponseTime = true;
            LiftedModels.Add("0.7mm");
            LiftedModels.Add("1mm");
            LiftedModels.Add("2mm");

            // With a step of 50 from 50 up to 42000, the range spans (42000 − 50) / 50 + 1 = 840
            // step positions.
            this.SensorParam.StepDpi = 50;
            this.SensorParam.MinDpi = 50;
            this.SensorParam.MaxDpi = 42000;

            // The lookup reads the MaxDpi set just above, so those lines must stay before it.
            // Because the null check is on a static field, a later instance with a different
            // MaxDpi would still get the table built from the first value.
            if (_dpiDictionary == null)
            {
                _dpiDictionary = SensorDPIStage.GetSensorDPIStage(SensorIndex.PIXART_PAW3395, (int)SensorParam.MaxDpi);
            }
        }

        /// <summary>
        /// Both overloads make profiles created through the base class come out as this model's
        /// profile type, with its default keys, DPI and LED settings applied.
        /// </summary>
        public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {
            return new TM00JProfile(id, profileId, name, isOnBoard);
        }

        public override ProfileBase CreateProfile(ProfileBase profile)
        {
            return new TM00JProfile(profile);
        }

        /// <summary>
        /// The returned binder resolves type names inside the executing assembly, whatever assembly
        /// name the stream recorded.
        /// </summary>
        public override System.Runtime.Serialization.SerializationBinder newBinder()
        {
            return new TgBinder();
        }

        protected override void InitButtonLabelPosition()
        {
            // Nine label positions, one per button. The second constructor argument of each
            // matches the KeyId at the same index of the profile's s_keyMap (1, 2, 3, 4, 5, 10,
            // 11, 8, 15). Entries 0, 2, 3 and 4 are left-aligned and the rest right-aligned.
            LabelPositions = new ButtonLablePosition[9];
            LabelPositions[0] = new ButtonLablePosition(1, 1, 100, HorizontalAlignment.Left);
            LabelPositions[0].LabelRect = new Rect(-15, 0, 130, 40);
            LabelPositions[0].TextPoint = new Point(15, 25);
            LabelPositions[0].BigPoint = new Point(180, 40);
            LabelPositions[0].SmallPoint = new Point(10, 42);
            LabelPositions[0].LinePoints = new Point[2];
            LabelPositions[0].LinePoints[0] = new Point(16, 45);
            LabelPositions[0].LinePoints[1] = new Point(180, 45);
            LabelPositions[1] = new ButtonLablePosition(2, 2, 100, HorizontalAlignment.Right);
            LabelPositions[1].LabelRect = new Rect(270, 0, 170, 40);
            LabelPositions[1].TextPoint = new Point(0, 25);
            LabelPositions[1].BigPoint = new Point(-5, 40);
            LabelPositions[1].SmallPoint = new Point(170, 42);
            LabelPositions[1].LinePoints = new Point[2];
            LabelPositions[1].LinePoints[0] = new Point(2, 45);
            LabelPositions[1].LinePoints[1] = new Point(170, 45);
            LabelPositions[2] = new ButtonLablePosition(3, 3, 100, HorizontalAlignment.Left);
            LabelPositions[2].LabelRect = new Rect(-17, 89, 223, 40);
            LabelPositions[2].TextPoint = new Point(13, 0);
            LabelPositions[2].BigPoint = new Point(233, -11);
            LabelPositions[2].SmallPoint = new Point(8, 18);
            // Entries 0 and 1 use a two-point line; from here on each line has three points, with
            // the middle one forming a bend.
            LabelPositions[2].LinePoints = new Point[3];
            LabelPositions[2].LinePoints[0] = new Point(14, 21);
            LabelPositions[2].LinePoints[1] = new Point(168, 21);
            LabelPositions[2].LinePoints[2] = new Point(233, -3);
            LabelPositions[3] = new ButtonLablePosition(4, 4, 100, HorizontalAlignment.Left);
            LabelPositions[3].LabelRect = new Rect(-14, 216, 135, 40);
            LabelPositions[3].TextPoint = new Point(-2, -4);
            LabelPositions[3].BigPoint = new Point(118, 11);
            LabelPositions[3].SmallPoint = new Point(-7, 13);
            LabelPositions[3].LinePoints = new Point[3];
            LabelPositions[3].LinePoints[0] = new Point(-2, 16);
            LabelPositions[3].LinePoints[1] = new Point(88, 16);
            LabelPositions[3].LinePoints[2] = new Point(118, 16);
            LabelPositions[4] = new ButtonLablePosition(5, 5, 100, HorizontalAlignment.Left);
            LabelPositions[4].LabelRect = new Rect(-14, 157, 135, 40);
            LabelPositions[4].TextPoint = new Point(-2, -3);
            LabelPositions[4].BigPoint = new Point(113, 12);
            LabelPositions[4].SmallPoint = new Point(-7, 14);
            LabelPositions[4].LinePoints = new Point[3];
            LabelPositions[4].LinePoints[0] = new Point(-2, 17);
            LabelPositions[4].LinePoints[1] = new Point(88, 17);
            LabelPositions[4].LinePoints[2] = new Point(118, 17);
            LabelPositions[5] = new ButtonLablePosition(6, 10, 100, HorizontalAlignment.Right);
            LabelPositions[5].LabelRect = new Rect(214, 70, 225, 40);
            LabelPositions[5].TextPoint = new Point(-2, 12);
            LabelPositions[5].BigPoint = new Point(2, -25);
            LabelPositions[5].SmallPoint = new Point(225, 29);
            LabelPositions[5].LinePoints = new Point[3];
            LabelPositions[5].LinePoints[0] = new Point(4, -20);
            LabelPositions[5].LinePoints[1] = new Point(98, 32);
            LabelPositions[5].LinePoints[2] = new Point(225, 32);
            LabelPositions[6] = new ButtonLablePosition(7, 11, 100, HorizontalAlignment.Right);
            LabelPositions[6].LabelRect = new Rect(215, 130, 225, 40);
            LabelPositions[6].TextPoint = new Point(-1, 2);
            LabelPositions[6].BigPoint = new Point(1.2, -18);
            LabelPositions[6].SmallPoint = new Point(224, 19);
            LabelPositions[6].LinePoints = new Point[3];
            LabelPositions[6].LinePoints[0] = new Point(5, -13);
            LabelPositions[6].LinePoints[1] = new Point(99, 22);
            LabelPositions[6].LinePoints[2] = new Point(224, 22);
            LabelPositions[7] = new ButtonLablePosition(8, 8, 100, HorizontalAlignment.Right);
            LabelPositions[7].LabelRect = new Rect(214, 185, 225, 40);
            LabelPositions[7].TextPoint = new Point(2, 15);
            LabelPositions[7].BigPoint = new Point(0, -28);
            LabelPositions[7].SmallPoint = new Point(225, 32);
            LabelPositions[7].LinePoints = new Point[3];
            LabelPositions[7].LinePoints[0] = new Point(3, -25);
            LabelPositions[7].LinePoints[1] = new Point(142, 35);
            LabelPositions[7].LinePoints[2] = new Point(225, 35);
            LabelPositions[8] = new ButtonLablePosition(9, 15, 100, HorizontalAlignment.Right);
            LabelPositions[8].LabelRect = new Rect(206, 255, 225, 40);
            LabelPositions[8].TextPoint = new Point(45, 20);
            LabelPositions[8].BigPoint = new Point(-54, -45);
            LabelPositions[8].SmallPoint = new Point(267, 37);
            LabelPositions[8].LinePoints = new Point[3];
            LabelPositions[8].LinePoints[0] = new Point(-52, -44);
            LabelPositions[8].LinePoints[1] = new Point(165, 40);
            LabelPositions[8].LinePoints[2] = new Point(268, 40);
        }

        public override uint MAX_MEMORY_PROFILE
        {
            get { return 4; }
        }

        /// <summary>
        /// Only key id 8 is remapped: 8 returns 6, while any other id, such as 5, comes back
        /// unchanged.
        /// </summary>
        public override int CorrectKeyId(int keyId)
        {
            if (keyId == 8)
                keyId = 6;

            return keyId;
        }

        public override ButtonKeyIndex[] ButtonKeyIdArray
        {
            get { return _buttonKeyIdArray; }
        }

        protected override void GetSensorAttribute(ref bool isSupportLifted, ref bool isSupportSensorFeature)
        {
            // Reports both lifted-distance and sensor-feature support unconditionally, in line
            // with the LiftedModels filled in Initialize.
            isSupportLifted = isSupportSensorFeature = true;
        }

        public override Dictionary<int, int> DpiDictionary
        {
            get { return _dpiDictionary; }
        }

        public double MinSleepTime
        {
            get { return 0; }
        }

        public double MaxSleepTime
        {
            get { return 40; }
        }

        public override Dictionary<int, int> DictFullSpeed
        {
            get { return _dictFullSpeed; }
        }

        public LedEffectIndex[] DpiLedEffect
        {
            get { return _dpiLedEffect; }
        }

        public override bool IsSupportThree
        {
            get { return true; }
        }

        public override bool IsSupportSetSleep
        {
            get { return false; }
        }

        //[2024-6-10 SWRevision]Mouse Main Version
        public static Assembly Assembly = Assembly.GetExecutingAssembly();
        /// <summary>
        /// Static initializers run in textual order, so Assembly must stay above s_version and
        /// s_version above s_swVersion; reordering them would read a null field and fail the type
        /// initializer. Here Assembly is the public static field declared above.
        /// </summary>
        private static Version s_version = Assembly.GetName().Version;

        private static int s_swVersion =
            s_version.Major << 24 |
            s_version.Minor << 16 |
            s_version.Build << 8 |
            s_version.Revision;

        //[Mouse Profile]Link
        byte IBattery.BatteryLevel
        {
            // Explicit interface members are reachable only through an interface reference. This
            // one and the ones below only forward to the inherited member, so all of their
            // behaviour lives in the base class.
            get { return base.BatteryLevel; }
            set { base.BatteryLevel = value; }
        }

        //[Mouse Profile]Link
        byte IBattery.BatteryStatus
        {
            get { return base.BatteryStatus; }
            set { base.BatteryStatus = value;  }
        }

        //[Mouse Profile]Link
        SensorParameter IDpi.SensorParam
        {
            get { return base.SensorParam; }
            set { base.SensorParam = value; }
        }

        //[Mouse Profile]Link
        bool IDpi.GetSensorDpi(byte profileId, byte sensorId, ref byte activeStage, ref List<int> dpiList)
        {
            return base.GetSensorDpi(profileId, sensorId, ref activeStage, ref dpiList);
        }

        //[Mouse Profile]Link
        bool IDpi.GetReportRate(byte profileId, ref byte speed, ref byte rate)
        {
            return base.GetReportRate(profileId, ref speed, ref rate);
        }

        //[Mouse Profile]Link
        bool IDpi.SetSensorDpi(byte profileId, byte activeStage, List<int> dpiLlist, int dpiCount, bool isCustom = true)
        {
            // Callers reach this through IDpi, so the isCustom default that applies is the one the
            // interface declares; the value received is passed on unchanged.
            return base.SetSensorDpi(profileId, activeStage, dpiLlist, dpiCount, isCustom);
        }

        //[Mouse Profile]Link
        bool IDpi.SetReportrate(byte profileId, byte usb_speed, byte rate, bool isCustom = true)
        {
            return base.SetReportrate(profileId, usb_speed, rate, isCustom);
        }

        //[Mouse Profile]Link
        bool IDpi.SaveSensorDpiParam(byte activeStage, List<int> dpiList, int dpiCount)
        {
            return base.SaveSensorDpiParam(activeStage, dpiList, dpiCount);
        }

        //[Mouse Profile]Link
        bool IDpi.SaveReportrateParam(byte usb_speed, byte rate)
        {
            return base.SaveReportrateParam (usb_speed, rate);
        }

        //[Mouse Profile]Link
        bool IDpi.SetSensorMotionSync(ProfileBase profile, byte sensorId, bool on)
        {
            return base.SetSensorMotionSync(profile, sensorId ,on);
        }

        //[Mouse Profile]Link
        bool IDpi.SetSensorRippleControl(ProfileBase profile, byte sensorId, bool on)
        {
            return base.SetSensorRippleControl(profile, sensorId, on);
        }

        //[Mouse Profile]Link
        bool IDpi.SetSensorAngleSnapping(ProfileBase profile, byte sensorId, bool on)
        {
            return base.SetSensorAngleSnapping(profile, sensorId, on);
        }

        //[Mouse Profile]DPI
        Queue<bool> IDpi.IsTemporaryDpi
        {
            // Inside the class, the simple name IsTemporaryDpi binds to the inherited member and
            // not to this explicit implementation, so the get and set do not call themselves.
            get { return IsTemporaryDpi; }
            set { this.IsTemporaryDpi = value; }
        }
    }
}
