/*
 * Describes the wired A950 AIR mouse to the JmMouse base. It supplies fixed identifiers, product
 * names and a software version packed from this assembly's version. Initialize sets the default
 * profile, images and sensor DPI limits, and builds a shared DPI lookup table.
 * InitButtonLabelPosition places the labels on the button picture, and the remaining members are
 * profile and binder factories. The IBattery and IDpi members forward each call to the same-named
 * JmMouse member, so their behaviour comes from there. TM275DWL derives from this class, changes
 * the device type and adds dongle details and a report-rate table.
 */
using System.Reflection;
using System.Collections.Generic;
using System.Windows;

namespace BelteTor
{
    public class TM275D : JmMouse, IBattery, ILiftedThreeJm, ILiftedJm, IDpi
    {
        /// <summary>
        /// Both constructors pass the same two fixed values to JmMouse; TM275DDongle lists 0x1185
        /// as its only ConnectablePid.
        /// </summary>
        public TM275D() : base(0x260D, 0x1185) { }

        /// <summary>
        /// Same values as the parameterless constructor, plus an opaque device object handed
        /// through to the base.
        /// </summary>
        public TM275D(object obj) : base(0x260D, 0x1185, obj) { }

        /// <summary>
        /// Static, so one Assembly reference is shared by every instance; it must stay declared
        /// above s_version, because static initializers run in textual order and s_version reads
        /// it.
        /// </summary>
        public static Assembly Assembly = Assembly.GetExecutingAssembly();
        private static System.Version s_version = Assembly.GetName().Version;
        private static int s_swVersion =
            (s_version.Major << 24) | (s_version.Minor << 16) |
            (s_version.Build << 8) | (s_version.Revision);

        public override byte Cid
        {
            get
            {
                return 0x0A;
            }
        }

        public override byte Mid
        {
            get
            {
                return 0x0B;
            }
        }

        /// <summary>
        /// Returns 2 for this wired class, while TM275DWL and TM275DDongle return 1.
        /// </summary>
        public override byte JmDevType
        {
            get
            {
                return 2;
            }
        }

        public override string ProductName
        {
            get { return "A950 AIR"; }
        }

        public override string FwProductName
        {
            get
            {
                return "A950 AIR V3";
            }
        }

        public override int SwVersion
        {
            get
            {
                return s_swVersion;
            }
        }

        /// <summary>
        /// Per-instance defaults are set on every call, but the DPI table is built only once:
        /// _dpiDictionary is static, and the null check skips rebuilding, so later instances share
        /// the first table.
        /// </summary>
        protected override void Initialize()
        {
            ProfileDefalut = new TM275DProfile();
            // Pack URIs load the picture as a resource of the TM275D assembly, so the image must
            // stay compiled into that assembly under Images.
            ProductImage = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/TM275D;component/Images/TM275D.png"));
            ImgLedOff = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/TM275D;component/Images/TM275D.png"));
            IsSupportNotification = true;
            IsSupportResponseTime = true;

            // DPI limits run from 50 to 30000 in steps of 50, the same spacing as every value in
            // the table built below.
            SensorParam.StepDpi = 50;
            SensorParam.MinDpi = 50;
            SensorParam.MaxDpi = 30000;

            if (_dpiDictionary == null)
            {
                _dpiDictionary = new Dictionary<int, int>();

                // Keys 0 to 255 map to 50 to 12800; for example, key 9 gives 50 * 10 = 500.
                for (int i = 0; i < 256; i++)
                {
                    _dpiDictionary.Add(i, 50 * (i + 1));
                }

                // Keys with high byte 0x44 continue the scale, so 0x4400 gives 12850 and 0x44FF
                // gives 25600. The distinct high bytes 0x00, 0x44 and 0x88 mean Add never meets a
                // duplicate key.
                for (int i = 0; i < 256; i++)
                {
                    _dpiDictionary.Add(0x4400 | i, 50 * (i + 257));
                }

                // Only 96 keys here, 0x8800 to 0x885F, covering 25650 to 30400; 0x8857 (i = 87)
                // gives 50 * 600 = 30000, the MaxDpi value. Together the three loops give 608 keys
                // whose values run without gaps in steps of 50.
                for (int i = 0; i < 96; i++)
                {
                    _dpiDictionary.Add(0x8800 | i, 50 * (i + 513));
                }
            }
        }

        /// <summary>
        /// Returns this model's profile type, whose constructor also loads the TM275D defaults
        /// through SetDefaultParam.
        /// </summary>
        public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {
            return new TM275DProfile(id, profileId, name, isOnBoard);
        }

        /// <summary>
        /// Converts any ProfileBase by loading the defaults first and letting Copy overwrite them,
        /// so anything Copy does not set keeps its TM275D default.
        /// </summary>
        public override ProfileBase CreateProfile(ProfileBase profile)
        {
            return new TM275DProfile(profile);
        }

        /// <summary>
        /// Returns a binder that resolves type names only inside this assembly; see TgBinder.
        /// </summary>
        public override System.Runtime.Serialization.SerializationBinder newBinder()
        {
            return new TgBinder();
        }

        protected override void InitButtonLabelPosition()
        {
            // Each entry's second constructor argument matches a key id in TM275DProfile: 1 to 5
            // for the five buttons, and 10 and 11 (0x0a, 0x0b) for the DPI and report-rate
            // entries.
            LabelPositions = new ButtonLablePosition[8];
            //左键
            LabelPositions[0] = new ButtonLablePosition(0x01, 1, 100, HorizontalAlignment.Left);
            // For left-aligned labels the line runs from just right of SmallPoint (x 10) to
            // BigPoint (x 180), both at about the line's height.
            LabelPositions[0].LabelRect = new System.Windows.Rect(-15, 020, 130, 40);
            LabelPositions[0].TextPoint = new System.Windows.Point(15, 25);
            LabelPositions[0].BigPoint = new System.Windows.Point(180, 40);
            LabelPositions[0].SmallPoint = new System.Windows.Point(10, 42);
            LabelPositions[0].LinePoints = new System.Windows.Point[]
            {
                new System.Windows.Point(16, 45),
                new System.Windows.Point(180, 45)
            };

            //右键
            LabelPositions[1] = new ButtonLablePosition(0x02, 2, 100, HorizontalAlignment.Right);
            // Mirror of the left button: BigPoint sits at the left end (x -5) and SmallPoint at
            // the right end (x 170) of the line from 2 to 170.
            LabelPositions[1].LabelRect = new System.Windows.Rect(270, 020, 170, 40);
            LabelPositions[1].TextPoint = new System.Windows.Point(0, 25);
            LabelPositions[1].BigPoint = new System.Windows.Point(-5, 40);
            LabelPositions[1].SmallPoint = new System.Windows.Point(170, 42);
            LabelPositions[1].LinePoints = new System.Windows.Point[]
            {
                new System.Windows.Point(2, 45),
                new System.Windows.Point(170, 45)
            };

            //滚轮
            LabelPositions[2] = new ButtonLablePosition(0x03, 3, 100, HorizontalAlignment.Left);
            LabelPositions[2].LabelRect = new System.Windows.Rect(-15, 110, 223, 40);
            LabelPositions[2].TextPoint = new System.Windows.Point(15, -6);
            LabelPositions[2].BigPoint = new System.Windows.Point(235, -14);
            LabelPositions[2].SmallPoint = new System.Windows.Point(10, 12);
            // Three points bend the line: flat from 16 to 170, then slanting up to (235, -7)
            // beside BigPoint at (235, -14).
            LabelPositions[2].LinePoints = new System.Windows.Point[]
            {
                new System.Windows.Point(16, 15),
                new System.Windows.Point(170, 15),
                new System.Windows.Point(235, -7)
            };

            //侧键-上
            LabelPositions[3] = new ButtonLablePosition(0x04, 4, 100, HorizontalAlignment.Left);
            LabelPositions[3].LabelRect = new System.Windows.Rect(0, 225, 135, 40);
            LabelPositions[3].TextPoint = new System.Windows.Point(0, 0);
            LabelPositions[3].BigPoint = new System.Windows.Point(120, 15);
            LabelPositions[3].SmallPoint = new System.Windows.Point(-5, 17);
            LabelPositions[3].LinePoints = new System.Windows.Point[]
            {
                new System.Windows.Point(00, 20),
                new System.Windows.Point(90, 20),
                new System.Windows.Point(120, 20)
            };

            //侧键-下
            LabelPositions[4] = new ButtonLablePosition(0x05, 5, 100, HorizontalAlignment.Left);
            LabelPositions[4].LabelRect = new System.Windows.Rect(0, 165, 135, 40);
            LabelPositions[4].TextPoint = new System.Windows.Point(0, 0);
            LabelPositions[4].BigPoint = new System.Windows.Point(115, 15);
            LabelPositions[4].SmallPoint = new System.Windows.Point(-5, 17);
            LabelPositions[4].LinePoints = new System.Windows.Point[]
            {
                new System.Windows.Point(00, 20),
                new System.Windows.Point(90, 20),
                new System.Windows.Point(120, 20)
            };
            //DPI
            LabelPositions[5] = new ButtonLablePosition(0x06, 10, 100, HorizontalAlignment.Right);
            LabelPositions[5].LabelRect = new System.Windows.Rect(216, 80, 225, 40);
            LabelPositions[5].TextPoint = new System.Windows.Point(0, 25);
            LabelPositions[5].BigPoint = new System.Windows.Point(4, -14);
            LabelPositions[5].SmallPoint = new System.Windows.Point(223, 42);
            // The line starts near BigPoint at the upper left (6, -11), slants down to (100, 45)
            // and runs flat to SmallPoint's x of 223.
            LabelPositions[5].LinePoints = new System.Windows.Point[]
            {
                new System.Windows.Point(6, -11),
                new System.Windows.Point(100, 45),
                new System.Windows.Point(223, 45)
            };

            //回报率
            LabelPositions[6] = new ButtonLablePosition(0x07, 11, 100, HorizontalAlignment.Right);
            LabelPositions[6].LabelRect = new System.Windows.Rect(216, 145, 225, 40);
            LabelPositions[6].TextPoint = new System.Windows.Point(0, 20);
            LabelPositions[6].BigPoint = new System.Windows.Point(3, -20);
            LabelPositions[6].SmallPoint = new System.Windows.Point(223, 37);
            LabelPositions[6].LinePoints = new System.Windows.Point[]
            {
                new System.Windows.Point(6, -16),
                new System.Windows.Point(100, 40),
                new System.Windows.Point(223, 40)
            };
        }

        public override uint MAX_MEMORY_PROFILE
        {
            get { return 4; }
        }

        /// <summary>
        /// Remaps key id 0x08 to 0x06 and passes every other id through unchanged; for example,
        /// 0x0a stays 0x0a.
        /// </summary>
        public override int CorrectKeyId(int keyId)
        {
            if (keyId == 0x08)
            {
                return 0x06;
            }
            else
            {
                return keyId;
            }
        }

        private ButtonKeyIndex[] _buttonKeyIdArray;
        public override ButtonKeyIndex[] ButtonKeyIdArray
        {
            get { return _buttonKeyIdArray; }
        }

        /// <summary>
        /// Overwrites both ref flags with true, whatever values the caller passed in.
        /// </summary>
        protected override void GetSensorAttribute(ref bool isSupportLifted, ref bool isSupportSensorFeature)
        {
            isSupportLifted = isSupportSensorFeature = true;
        }

        #region Sensor Param
        /// <summary>
        /// Static: the first Initialize call builds it, and every TM275D and TM275DWL instance then
        /// shares it; it is null until then.
        /// </summary>
        private static Dictionary<int, int> _dpiDictionary;
        public override Dictionary<int, int> DpiDictionary
        {
            get
            {
                return _dpiDictionary;
            }
        }

        private Dictionary<int, int> _dictFullSpeed;

        public override Dictionary<int, int> DictFullSpeed
        {
            get { return _dictFullSpeed; }
        }

        private LedEffectIndex[] _dpiLedEffect;

        public double MinSleepTime { get { return 0; } }
        public double MaxSleepTime { get { return 40; } }
        public LedEffectIndex[] DpiLedEffect { get { return _dpiLedEffect; } }

        public override bool IsSupportSetSleep { get { return false; } }

        /// <summary>
        /// Explicit interface members are reachable only through an IBattery reference and read and
        /// write the base's battery properties directly.
        /// </summary>
        byte IBattery.BatteryLevel
        {
            get
            {
                return base.BatteryLevel;
            }
            set
            {
                base.BatteryLevel = value;
            }
        }

        byte IBattery.BatteryStatus
        {
            get
            {
                return base.BatteryStatus;
            }
            set
            {
                base.BatteryStatus = value;
            }
        }

        /// <summary>
        /// Returns the same base SensorParam that Initialize configures, so setting it through IDpi
        /// replaces those DPI limits.
        /// </summary>
        SensorParameter IDpi.SensorParam
        {
            get
            {
                return base.SensorParam;
            }

            set
            {
                base.SensorParam = value;
            }
        }

        /// <summary>
        /// Each IDpi method below forwards its arguments unchanged to the JmMouse method of the
        /// same name; return values and ref outputs come from there.
        /// </summary>
        bool IDpi.GetSensorDpi(byte profileId, byte sensorId, ref byte activeStage, ref List<int> dpiList)
        {
            return base.GetSensorDpi(profileId, sensorId, ref activeStage, ref dpiList);
        }

        bool IDpi.GetReportRate(byte profileId, ref byte speed, ref byte rate)
        {
            return base.GetReportRate(profileId, ref speed, ref rate);
        }

        /// <summary>
        /// The isCustom default here has no effect: explicit implementations are callable only
        /// through IDpi, so callers get the default declared on the interface.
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

        Queue<bool> IDpi.IsTemporaryDpi
        {
            get
            {
                return base.IsTemporaryDpi;
            }

            set
            {
                base.IsTemporaryDpi = value;
            }
        }
        #endregion
    }
}
