/*
 * Describes one wired mouse model to the shared device layer. The constructors pass a fixed pair
 * of ids to JmMouse, and the property overrides supply fixed byte codes, sensor limits, a
 * report-rate table, the button order and the label layout. Initialize sets the sensor limits,
 * builds the shared DPI stage table once from MaxDpi, and makes TM00JProfile the default profile;
 * both CreateProfile overloads also produce TM00JProfile. The interface region forwards every
 * IBattery and IDpi member to the JmMouse implementation, so the real behaviour lives in the base
 * class.
 */
using System;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Windows.Media.Animation;
using System.Reflection;

namespace BelteTor
{
    public partial class TM00P : JmMouse, IDpi, IBattery, ILiftedJm, IDpiLed, IJmFPSEsport, IAngleSnapping, IRippleControl
    {
        /// <summary>
        /// 0x1289 is also the only id listed in TM00PDongle.ConnectablePid.
        /// </summary>
        public TM00P() : base(0x260D, 0x1289) { }

        public TM00P(object obj) : base(0x260D, 0x1289, obj) { }

        #region fields

        public static Assembly Assembly = Assembly.GetExecutingAssembly();
        /// <summary>
        /// Assembly here is the static field above, not the type, so this reads the version of the
        /// assembly holding this class.
        /// </summary>
        static Version s_version = Assembly.GetName().Version;
        static int s_swVersion = s_version.Major << 24 | s_version.Minor << 16 | s_version.Build << 8 | s_version.Revision;

        /// <summary>
        /// Button order for this model, matching both the order of s_keyMap and the label order in
        /// InitButtonLabelPosition.
        /// </summary>
        private ButtonKeyIndex[] _buttonKeyIdArray = new ButtonKeyIndex[] {
            ButtonKeyIndex.Left,
            ButtonKeyIndex.Right,
            ButtonKeyIndex.ScrollClick,
            ButtonKeyIndex.Back,
            ButtonKeyIndex.Next,
            ButtonKeyIndex.DpiCtrl,
            ButtonKeyIndex.MinDpi,
            ButtonKeyIndex.Unknow,
            ButtonKeyIndex.EnterDpi,
        };
        /// <summary>
        /// Static, so a single stage table is shared by every instance; it stays null until the
        /// first Initialize runs.
        /// </summary>
        private static Dictionary<int, int> _dpiDictionary;

        /// <summary>
        /// Maps each USB_SPEED code to its numeric rate (for example, SPEED_1000 to 1000) and is
        /// exposed through DictFullSpeed.
        /// </summary>
        private Dictionary<Int32, Int32> _dictFullSpeed = new Dictionary<int, int>()
        {
            {(int)USB_SPEED.SPEED_125, 125},
            {(int)USB_SPEED.SPEED_250, 250},
            {(int)USB_SPEED.SPEED_500, 500},
            {(int)USB_SPEED.SPEED_1000, 1000},
            {(int)USB_SPEED.SPEED_2000, 2000},
            {(int)USB_SPEED.SPEED_4000, 4000},
            {(int)USB_SPEED.SPEED_8000, 8000}
        };

        /// <summary>
        /// Empty, so DpiLedEffect offers no effects for this model.
        /// </summary>
        private LedEffectIndex[] _dpiLedEffect = new LedEffectIndex[] { };

        #endregion

        #region properties

        /// <summary>
        /// Cid and Mid match TM00PDongle, while JmDevType is 4 here and 5 on both the dongle and
        /// TM00PWL.
        /// </summary>
        public override byte Cid
        {
            get { return 10; }
        }

        public override byte Mid
        {
            get { return 46; }
        }

        public override byte JmDevType
        {
            get { return 4; }
        }

        public override string ProductName
        {
            get { return "EM910G"; }
        }

        /// <summary>
        /// The sensor limits are set before _dpiDictionary is built because MaxDpi is passed to
        /// GetSensorDPIStage; moving the build earlier would pass whatever MaxDpi held before. Only
        /// the first instance to get here builds the table, and later instances reuse it.
        /// </summary>
        protected override void Initialize()
        {
            this.ProfileDefalut = new TM00JProfile();
            this.ProductImage = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/TM00P;component/Images/TM00P.png", UriKind.RelativeOrAbsolute));
            // The LED-off image uses the same file as the product image.
            ImgLedOff = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/TM00P;component/Images/TM00P.png", UriKind.RelativeOrAbsolute));
            IsSupportNotification = true;
            IsSupportResponseTime = true;
            // Appends three lift-off distance choices to LiftedModels in this order.
            LiftedModels.Add("0.7mm");
            LiftedModels.Add("1mm");
            LiftedModels.Add("2mm");
            // DPI is adjustable from 50 to 30000 in steps of 50, which gives 600 possible values.
            SensorParam.StepDpi = 50;
            SensorParam.MinDpi = 50;
            SensorParam.MaxDpi = 30000;
            if (_dpiDictionary == null)
            {
                _dpiDictionary = SensorDPIStage.GetSensorDPIStage(SensorIndex.Sensor1, (int)SensorParam.MaxDpi);
            }
        }

        public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {
            return new TM00JProfile(id, profileId, name, isOnBoard);
        }

        public override ProfileBase CreateProfile(ProfileBase profile)
        {
            return new TM00JProfile(profile);
        }

        /// <summary>
        /// TgBinder resolves serialized type names against the executing assembly and ignores the
        /// assembly name passed in, so a saved profile binds by its full type name alone.
        /// </summary>
        public override SerializationBinder newBinder()
        {
            return new TgBinder();
        }

        /// <summary>
        /// Creates nine labels, numbered 1–9, one per entry of _buttonKeyIdArray and in the same
        /// order. Left-aligned labels start near x = -15 and right-aligned ones from x = 214 to
        /// 270; the point fields hold the coordinates used to draw each label's text, markers and
        /// connecting line.
        /// </summary>
        protected override void InitButtonLabelPosition()
        {
            LabelPositions = new ButtonLablePosition[9] {
                new ButtonLablePosition(1, (int)ButtonKeyIndex.Left, 100, HorizontalAlignment.Left) {
                    LabelRect = new Rect(-15, 0, 130, 40),
                    TextPoint = new Point(15, 25),
                    BigPoint = new Point(180, 40),
                    LinePoints = new Point[2] { new Point(16, 45), new Point(180, 45) },
                    SmallPoint = new Point(10, 42),
                },
                new ButtonLablePosition(2, (int)ButtonKeyIndex.Right, 100, HorizontalAlignment.Right) {
                    LabelRect = new Rect(270, 0, 170, 40),
                    TextPoint = new Point(0, 25),
                    BigPoint = new Point(-5, 40),
                    LinePoints = new Point[2] { new Point(2, 45), new Point(170, 45) },
                    SmallPoint = new Point(170, 42),
                },
                new ButtonLablePosition(3, (int)ButtonKeyIndex.ScrollClick, 100, HorizontalAlignment.Left) {
                    LabelRect = new Rect(-15, 89, 223, 40),
                    TextPoint = new Point(13, 0),
                    BigPoint = new Point(233, 4),
                    LinePoints = new Point[3] { new Point(14, 21), new Point(168, 21), new Point(233, 9) },
                    SmallPoint = new Point(8, 18),
                },                        
                new ButtonLablePosition(4, (int)ButtonKeyIndex.Back, 100, HorizontalAlignment.Left) {
                    LabelRect = new Rect(-15, 216, 130, 40),
                    TextPoint = new Point(15, -4),
                    BigPoint = new Point(127, 11),
                    LinePoints = new Point[3] { new Point(10, 16), new Point(88, 16), new Point(127, 16) },
                    SmallPoint = new Point(10, 13),
                },                        
                new ButtonLablePosition(5, (int)ButtonKeyIndex.Next, 100, HorizontalAlignment.Left) {
                    LabelRect = new Rect(-14, 157, 130, 40),
                    TextPoint = new Point(15, -3),
                    BigPoint = new Point(127, 12),
                    LinePoints = new Point[3] { new Point(10, 17), new Point(88, 17), new Point(127, 17) },
                    SmallPoint = new Point(10, 14),
                },                        
                new ButtonLablePosition(6, (int)ButtonKeyIndex.DpiCtrl, 100, HorizontalAlignment.Right) {
                    LabelRect = new Rect(214, 70, 225, 40),
                    TextPoint = new Point(-2, 12),
                    BigPoint = new Point(2, -1),
                    LinePoints = new Point[3] { new Point(4, 3), new Point(98, 32), new Point(225, 32) },
                    SmallPoint = new Point(225, 29),
                },                        
                new ButtonLablePosition(7, (int)ButtonKeyIndex.MinDpi, 100, HorizontalAlignment.Right) {
                    LabelRect = new Rect(215, 130, 225, 40),
                    TextPoint = new Point(-1, 2),
                    BigPoint = new Point(1.2, -12),
                    LinePoints = new Point[3] { new Point(5, -8), new Point(99, 22), new Point(224, 22) },
                    SmallPoint = new Point(224, 19),
                },
                new ButtonLablePosition(8, (int)ButtonKeyIndex.Unknow, 100, HorizontalAlignment.Right) {
                    LabelRect = new Rect(214, 185, 225, 40),
                    TextPoint = new Point(2, 15),
                    BigPoint = new Point(3, -24),
                    LinePoints = new Point[3] { new Point(6, -21), new Point(142, 35), new Point(225, 35) },
                    SmallPoint = new Point(225, 32),
                },                        
                new ButtonLablePosition(9, (int)ButtonKeyIndex.EnterDpi, 100, HorizontalAlignment.Right) {
                    LabelRect = new Rect(214, 255, 225, 40),
                    TextPoint = new Point(2, 15),
                    BigPoint = new Point(-54, -45),
                    LinePoints = new Point[3] { new Point(-52, -44), new Point(142, 40), new Point(225, 40) },
                    SmallPoint = new Point(225, 37),
                },
            };
        }

        public override uint MAX_MEMORY_PROFILE
        {
            get
            {
                return 4;
            }
        }

        /// <summary>
        /// Remaps two key ids and passes all others through unchanged: Unknow becomes 6 and
        /// EnterDpi becomes 9, while an id such as ButtonKeyIndex.Left is returned as is.
        /// </summary>
        public override int CorrectKeyId(int keyId)
        {
            if (keyId == (int)ButtonKeyIndex.Unknow)
            {
                keyId = 6;
            }
            else if (keyId == (int)ButtonKeyIndex.EnterDpi)
            {
                keyId = 9;
            }

            return keyId;
        }

        public override ButtonKeyIndex[] ButtonKeyIdArray
        {
            get
            {
                return _buttonKeyIdArray;
            }
        }

        /// <summary>
        /// Both ref flags are overwritten with true, whatever the caller passed in.
        /// </summary>
        protected override void GetSensorAttribute(ref bool isSupportLifted, ref bool isSupportSensorFeature)
        {
            isSupportLifted = isSupportSensorFeature = true;
        }

        public override Dictionary<int, int> DpiDictionary
        {
            get
            {
                return _dpiDictionary;
            }
        }

        public double MinSleepTime
        {
            get { return 0; }
        }

        public double MaxSleepTime
        {
            get { return 40; }
        }

        /// <summary>
        /// Returns this class's own table; TM00PWL overrides this property with its own copy of the
        /// same entries.
        /// </summary>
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
            get
            {
                return true;
            }
        }

        public override bool IsSupportSetSleep
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region interfaces

        /// <summary>
        /// These explicit interface members are reachable only through an IBattery or IDpi
        /// reference, and each forwards directly to the JmMouse member of the same name.
        /// </summary>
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

        SensorParameter IDpi.SensorParam
        {
            get { return base.SensorParam; }
            set { base.SensorParam = value; }
        }

        bool IDpi.GetSensorDpi(byte profileId, byte sensorId, ref byte activeStage, ref List<int> dpiList)
        {
            return base.GetSensorDpi(profileId, sensorId, ref activeStage, ref dpiList);
        }

        bool IDpi.GetReportRate(byte profileId, ref byte speed, ref byte rate)
        {
            return base.GetReportRate(profileId, ref speed, ref rate);
        }

        bool IDpi.SetSensorDpi(byte profileId, byte activeStage, List<int> dpiLlist, int dpiCount, bool isCustom)
        {
            return base.SetSensorDpi(profileId, activeStage, dpiLlist, dpiCount, isCustom);
        }

        bool IDpi.SetReportrate(byte profileId, byte usb_speed, byte rate, bool isCustom)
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

        /// <summary>
        /// Both get and set are forwarded, so assigning a queue through the interface replaces the
        /// base class's queue.
        /// </summary>
        Queue<bool> IDpi.IsTemporaryDpi
        {
            get { return base.IsTemporaryDpi; }
            set { base.IsTemporaryDpi = value; }
        }

        #endregion
    }
}
