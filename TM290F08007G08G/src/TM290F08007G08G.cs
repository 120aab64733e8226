/*
 * Describes the wired mouse. The model is identified by the two numbers passed to JmMouse, fixed
 * protocol ids, a USB device type and a software version packed from this assembly's version.
 * Initialize fills per-instance defaults: a default profile, images, sensor limits and lift-off
 * heights. It also builds the DPI table, which is static and shared by every instance. Profiles
 * are always built as TM290F08007G08GProfile, whether made fresh or copied, and TgBinder is handed
 * out for deserialization. InitButtonLabelPosition lays out nine labels that line up with the nine
 * entries of the profile key maps. CorrectKeyId redirects two of those entries to other key
 * indexes.
 */
using System;
using BelteTor;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using System.Reflection;

namespace BelteTor
{
    /// <summary>
    /// Wired mouse. The wireless variant derives from it, so changes here apply to both.
    /// </summary>
    public class TM290F08007G08G : JmMouse, IDpi, IBattery, ILiftedJm, IJmFPSEsport, IAngleSnapping, IRippleControl
    {
        /// <summary>
        /// 4708 is the same number the receiver lists in ConnectablePid.
        /// </summary>
        public TM290F08007G08G() : base(9741, 4708) { }

        /// <summary>
        /// The extra object is passed to JmMouse unchanged.
        /// </summary>
        public TM290F08007G08G(object obj) : base(9741, 4708, obj) { }

        #region constant
        /// <summary>
        /// Static field initializers run in textual order, so this field must stay above s_version.
        /// If s_version were initialized first, it would read a null Assembly and the type
        /// initializer would throw.
        /// </summary>
        public static Assembly Assembly = Assembly.GetExecutingAssembly();
        private static Version s_version = Assembly.GetName().Version;
        private static int s_swVersion = (s_version.Major << 24) | (s_version.Minor << 16) | (s_version.Build << 8) | s_version.Revision;
        #endregion

        #region IDpi
        /// <summary>
        /// These explicit interface members only forward to the JmMouse implementations. Calls made
        /// through IDpi or IBattery therefore read and write the same state as direct calls.
        /// </summary>
        SensorParameter IDpi.SensorParam
        {
            get { return base.SensorParam; }
            set { base.SensorParam = value; }
        }

        bool IDpi.GetSensorDpi(byte profileId, byte sensorId, ref byte activeStage, ref System.Collections.Generic.List<int> dpiList)
        {
            return base.GetSensorDpi(profileId, sensorId, ref activeStage, ref dpiList);
        }

        bool IDpi.GetReportRate(byte profileId, ref byte speed, ref byte rate)
        {
            return base.GetReportRate(profileId, ref speed, ref rate);
        }

        /// <summary>
        /// Because this is an explicit implementation, callers always reach it through IDpi. The
        /// default for isCustom that applies is therefore the one on the interface; the = true
        /// written here has no effect on callers.
        /// </summary>
        bool IDpi.SetSensorDpi(byte profileId, byte activeStage, System.Collections.Generic.List<int> dpiLlist, int dpiCount, bool isCustom = true)
        {
            return base.SetSensorDpi(profileId, activeStage, dpiLlist, dpiCount, isCustom);
        }

        bool IDpi.SetReportrate(byte profileId, byte usb_speed, byte rate, bool isCustom = true)
        {
            return base.SetReportrate(profileId, usb_speed, rate, isCustom);
        }

        bool IDpi.SaveSensorDpiParam(byte activeStage, System.Collections.Generic.List<int> dpiList, int dpiCount)
        {
            return base.SaveSensorDpiParam(activeStage, dpiList, dpiCount);
        }

        bool IDpi.SaveReportrateParam(byte usb_speed, byte rate)
        {
            return base.SaveReportrateParam(usb_speed, rate);
        }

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
        /// The setter replaces the base queue rather than adding to it, so anyone holding the old
        /// queue stops seeing updates.
        /// </summary>
        Queue<bool> IDpi.IsTemporaryDpi
        {
            get { return base.IsTemporaryDpi; }
            set { base.IsTemporaryDpi = value; }
        }
        #endregion

        #region IBattery
        byte IBattery.BatteryLevel
        {
            get { return base.BatteryLevel; }
            set { base.BatteryLevel = value; }
        }

        byte IBattery.BatteryStatus
        {
            get { return base.BatteryStatus; }
            set { base.BatteryStatus = value; }
        }
        #endregion

        /// <summary>
        /// The receiver returns the same Cid and Mid, so the mouse and its receiver share one
        /// command and module pair.
        /// </summary>
        public override byte Cid
        {
            get { return (byte)ProtocalCid.CID_BASE; }
        }

        public override byte Mid
        {
            get { return (byte)ProtocalMid.MID_SENSOR_KIT_BASE; }
        }

        /// <summary>
        /// Only the wireless variant overrides this, returning the wireless type. Everything else
        /// below applies to both variants.
        /// </summary>
        public override byte JmDevType
        {
            get { return (byte)JmDeviceType.JM_USB_DEVICE_TYPE; }
        }

        public override string ProductName
        {
            get {return "AE6";}
        }

        /// <summary>
        /// This is kept separate from ProductName. The two properties return different strings,
        /// "AE6 V3" here and "AE6" above.
        /// </summary>
        public override string FwProductName
        {
            get
            {
                return "AE6 V3";
            }
        }

        /// <summary>
        /// The value is computed once per process. Both variants live in this assembly, so they
        /// report the same number.
        /// </summary>
        public override int SwVersion
        {
            get
            {
                return s_swVersion;
            }
        }

        /// <summary>
        /// Sets up the device's defaults, images and sensor limits.
        /// </summary>
        protected override void Initialize()
        {
            // The profile's parameterless constructor runs SetDefaultParam, so this default
            // already holds the nine key entries, five DPI levels and LED regions.
            this.ProfileDefalut = new TM290F08007G08GProfile();
            // The product image and the LED-off image load the same resource.
            this.ProductImage = new BitmapImage(new Uri(@"pack://application:,,,/TM290F08007G08G;component/Images/TM290D.png"));
            this.ImgLedOff = new BitmapImage(new Uri(@"pack://application:,,,/TM290F08007G08G;component/Images/TM290D.png"));
            this.IsSupportNotification = true;
            this.IsSupportResponseTime = true;

            // DPI is chosen in steps of 50 from 50 to 26000, which gives 520 selectable values.
            this.SensorParam.StepDpi = 50;
            this.SensorParam.MinDpi = 50;
            this.SensorParam.MaxDpi = 26000;
            // With X and Y set separately, the profile's DpiValueList holds two values per level,
            // which gives 10 values for 5 levels.
            this.SensorParam.IsSeparetXY = true;
            // Lift-off heights are listed in increasing order.
            LiftedModels.Add("0.7mm");
            LiftedModels.Add("1mm");
            LiftedModels.Add("2mm");

            // The table is static, so the first instance builds it and later instances reuse it.
            // It is built from MaxDpi, so MaxDpi must already be set above this line.
            if (_dpiDictionary == null)
            {
                _dpiDictionary = SensorDPIStage.GetSensorDPIStage(SensorIndex.MSEW313, (int)this.SensorParam.MaxDpi);
            }
        }

        public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {
            // The profile constructor runs the base constructor first and then SetDefaultParam, so
            // a new profile starts from the same defaults as ProfileDefalut.
            return new TM290F08007G08GProfile(id, profileId, name, isOnBoard);
        }

        public override ProfileBase CreateProfile(ProfileBase profile)
        {
            // Copying goes through the constructor that applies defaults before Copy. Fields that
            // Copy does not set keep this model's defaults.
            return new TM290F08007G08GProfile(profile);
        }

        public override SerializationBinder newBinder()
        {
            // Each call returns a fresh TgBinder, which holds no state. Type names are resolved
            // only against this assembly.
            return new TgBinder();
        }

        /// <summary>
        /// Places the on-screen labels and leader lines for the button picture.
        /// </summary>
        protected override void InitButtonLabelPosition()
        {
            // Nine label slots, one for each of the nine entries in the profile key maps.
            LabelPositions = new ButtonLablePosition[9];
            // Left-aligned slots put SmallPoint near x 0 and BigPoint at the far end of the leader
            // line. In slot 0 the line runs from (16,45) to (180,45), and BigPoint sits at x 180.
            LabelPositions[0] = new ButtonLablePosition(1, 1, 100, HorizontalAlignment.Left);
            LabelPositions[0].LabelRect = new Rect(-15, 20, 130, 40);
            LabelPositions[0].TextPoint = new Point(15, 25);
            LabelPositions[0].BigPoint = new Point(180, 40);
            LabelPositions[0].SmallPoint = new Point(10, 42);
            LabelPositions[0].LinePoints = new Point[2];
            LabelPositions[0].LinePoints[0] = new Point(16, 45);
            LabelPositions[0].LinePoints[1] = new Point(180, 45);

            // In the right-aligned slots SmallPoint x and the last line point sit at or just under
            // the LabelRect width, for example 170 of 170 here and 223 of 225 in slots 5 to 7.
            // Widening a rect means moving those points with it.
            LabelPositions[1] = new ButtonLablePosition(2, 2, 100, HorizontalAlignment.Right);
            LabelPositions[1].LabelRect = new Rect(270, 20, 170, 40);
            LabelPositions[1].TextPoint = new Point(0, 25);
            LabelPositions[1].BigPoint = new Point(-5, 40);
            LabelPositions[1].SmallPoint = new Point(170, 42);
            LabelPositions[1].LinePoints = new Point[2];
            LabelPositions[1].LinePoints[0] = new Point(2, 45);
            LabelPositions[1].LinePoints[1] = new Point(170, 45);

            // A third line point bends the leader toward BigPoint. The end at (235,-7) shares its
            // x with BigPoint (235,-16).
            LabelPositions[2] = new ButtonLablePosition(3, 3, 100, HorizontalAlignment.Left);
            LabelPositions[2].LabelRect = new Rect(-15, 110, 223, 40);
            LabelPositions[2].TextPoint = new Point(15, -6);
            LabelPositions[2].BigPoint = new Point(235, -16);
            LabelPositions[2].SmallPoint = new Point(10, 12);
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

            // Slot 4 sits above slot 3 (LabelRect y 165 against 225), so slot order does not
            // follow vertical order on screen.
            LabelPositions[4] = new ButtonLablePosition(5, 5, 100, HorizontalAlignment.Left);
            LabelPositions[4].LabelRect = new Rect(0, 165, 135, 40);
            LabelPositions[4].TextPoint = new Point(0, 0);
            LabelPositions[4].BigPoint = new Point(113, 15);
            LabelPositions[4].SmallPoint = new Point(-5, 17);
            LabelPositions[4].LinePoints = new Point[3];
            LabelPositions[4].LinePoints[0] = new Point(0, 20);
            LabelPositions[4].LinePoints[1] = new Point(90, 20);
            LabelPositions[4].LinePoints[2] = new Point(118, 20);

            // For this slot and the last two, the second constructor argument differs from the
            // first. In the other slots the two are equal.
            LabelPositions[5] = new ButtonLablePosition(6, 10, 100, HorizontalAlignment.Right);
            // The right-hand rects are spaced 65 apart vertically (80, 145, 210), and all share x
            // 216 and width 225.
            LabelPositions[5].LabelRect = new Rect(216, 80, 225, 40);
            LabelPositions[5].TextPoint = new Point(0, 25);
            LabelPositions[5].BigPoint = new Point(3, -12);
            LabelPositions[5].SmallPoint = new Point(223, 42);
            LabelPositions[5].LinePoints = new Point[3];
            // On the right the leader starts a few units from BigPoint, here (6,-9) next to
            // (3,-12). Slots 1, 6 and 7 keep the same small offset.
            LabelPositions[5].LinePoints[0] = new Point(6, -9);
            LabelPositions[5].LinePoints[1] = new Point(100, 45);
            LabelPositions[5].LinePoints[2] = new Point(223, 45);

            LabelPositions[6] = new ButtonLablePosition(7, 11, 100, HorizontalAlignment.Right);
            LabelPositions[6].LabelRect = new Rect(216, 145, 225, 40);
            LabelPositions[6].TextPoint = new Point(0, 20);
            LabelPositions[6].BigPoint = new Point(3, -28);
            LabelPositions[6].SmallPoint = new Point(223, 37);
            LabelPositions[6].LinePoints = new Point[3];
            LabelPositions[6].LinePoints[0] = new Point(6, -24);
            LabelPositions[6].LinePoints[1] = new Point(100, 40);
            LabelPositions[6].LinePoints[2] = new Point(223, 40);

            LabelPositions[7] = new ButtonLablePosition(8, 8, 100, HorizontalAlignment.Right);
            LabelPositions[7].LabelRect = new Rect(216, 210, 225, 40);
            LabelPositions[7].TextPoint = new Point(0, 20);
            LabelPositions[7].BigPoint = new Point(2, -42);
            LabelPositions[7].SmallPoint = new Point(223, 37);
            LabelPositions[7].LinePoints = new Point[3];
            LabelPositions[7].LinePoints[0] = new Point(5, -39);
            LabelPositions[7].LinePoints[1] = new Point(120, 40);
            LabelPositions[7].LinePoints[2] = new Point(223, 40);

            // This slot is tied to s_keyMap entry 8 (Switch1), which CorrectKeyId redirects.
            LabelPositions[8] = new ButtonLablePosition(9, 15, 100, HorizontalAlignment.Left);
            LabelPositions[8].LabelRect = new Rect(0, 285, 135, 40);
            LabelPositions[8].TextPoint = new Point(0, 0);
            LabelPositions[8].BigPoint = new Point(150, -75);
            LabelPositions[8].SmallPoint = new Point(-5, 17);
            LabelPositions[8].LinePoints = new Point[3];
            LabelPositions[8].LinePoints[0] = new Point(0, 20);
            LabelPositions[8].LinePoints[1] = new Point(120, 20);
            // The leader ends at (155,-70), 5 units right of and below BigPoint (150,-75), running
            // up from the bottom-left label.
            LabelPositions[8].LinePoints[2] = new Point(155, -70);
        }

        /// <summary>
        /// Number of profiles the device stores on board.
        /// </summary>
        public override uint MAX_MEMORY_PROFILE
        {
            get { return 4; }
        }

        /// <summary>
        /// Redirects two keys to other indexes: Switch1 goes to BUTTON9 and BUTTON12 goes to
        /// BUTTON6. Every other id is returned unchanged.
        /// </summary>
        public override int CorrectKeyId(int keyId)
        {
            // Switch1 and BUTTON12 are the key ids of s_keyMap entries 8 and 7. Those two slots
            // therefore resolve to BUTTON9 and BUTTON6. For example, passing Switch1 returns the
            // value of BUTTON9.
            if (keyId == (int)ProfileKeyIndex.Switch1)
            {
                keyId = (int)ProfileKeyIndex.BUTTON9;
            }
            else if (keyId == (int)ProfileKeyIndex.BUTTON12)
            {
                keyId = (int)ProfileKeyIndex.BUTTON6;
            }
            // Only one substitution is made per call. A redirected id is not checked again.
            return keyId;
        }

        /// <summary>
        /// Static, so it is shared by all instances of this class and of the wireless variant.
        /// </summary>
        private static Dictionary<int, int> _dpiDictionary;
        private ButtonKeyIndex[] _buttonKeyIdArray;
        public override ButtonKeyIndex[] ButtonKeyIdArray
        {
            get
            {
                return _buttonKeyIdArray;
            }
        }

        protected override void GetSensorAttribute(ref bool isSupportLifted, ref bool isSupportSensorFeature)
        {
            // Both flags are set through one chained assignment, so lift-off and sensor features
            // are reported together.
            isSupportLifted = isSupportSensorFeature = true;
        }

        /// <summary>
        /// This stays null until Initialize has run on at least one instance of either variant.
        /// </summary>
        public override Dictionary<int, int> DpiDictionary
        {
            get { return _dpiDictionary; }
        }

        /// <summary>
        /// These are plain properties, not overrides, and give the bounds 0 and 40.
        /// </summary>
        public double MinSleepTime
        {
            get { return 0; }
        }

        public double MaxSleepTime
        {
            get { return 40; }
        }
        private Dictionary<int, int> _dictFullSpeed;

        public override Dictionary<int, int> DictFullSpeed
        {
            get
            {
                return _dictFullSpeed;
            }
        }
        private LedEffectIndex[] _dpiLedEffect;
        public LedEffectIndex[] DpiLedEffect
        {
            get
            {
                return _dpiLedEffect;
            }
        }

        /// <summary>
        /// The wireless variant overrides none of these capability flags, so it reports the same
        /// values.
        /// </summary>
        public override bool IsSupportSetSleep { get { return false; } }

        public override bool IsSupportThree
        {
            get
            {
                return true;
            }
        }

        public override bool IsSupport0Ms
        {
            get
            {
                return true;
            }
        }
    }
}
