/*
 * Describes one mouse model to the shared JmMouse framework: fixed ids, sensor limits, a table
 * from DPI codes to DPI values, button label layout and feature flags. Initialize fills the
 * default profile, image, sensor range, lift-off choices and the static DPI table. CreateProfile
 * and newBinder let the framework build and deserialize TM290F_1233Profile objects, and TgBinder
 * resolves their stored type names inside this assembly. The explicit IDpi and IBattery members
 * add no logic and forward to JmMouse, so callers through an interface and callers through the
 * class reach the same state.
 */
using BelteTor;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Media.Imaging;
using System.Windows;

namespace BelteTor
{
    public class TgBinder : UBinder
    {
        /// <summary>
        /// Ignores assemblyName and looks the type up by full name in the assembly running this
        /// code, so a stored profile resolves to this assembly's types whatever assembly name it
        /// recorded; Assembly.GetType returns null when no type matches.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            return asm.GetType(typeName);
        }
    }

    public class TM290F_1233 : JmMouse, IDpi, IBattery, ILiftedJm, IJmFPSEsport, IAngleSnapping, IRippleControl
    {
        public TM290F_1233() : base(0x260D, 0x1233) { }

        public TM290F_1233(object obj) : base(0x260D, 0x1233, obj) { }

        /// <summary>
        /// Must stay above s_version: static initializers run in textual order, and s_version reads
        /// this field through Assembly.GetName.
        /// </summary>
        public static Assembly Assembly = Assembly.GetExecutingAssembly();
        static readonly Version s_version = Assembly.GetName().Version;
        static readonly int s_swVersion = s_version.Major << 24 | s_version.Minor << 16 | s_version.Build << 8 | s_version.Revision;

        public override byte Cid { get { return 0x0A; } }
        public override byte Mid { get { return 0x13; } }
        public override byte JmDevType { get { return (byte)DeviceType.WIRED; } }
        public override string ProductName { get { return "AE6 PRO"; } }
        public override int SwVersion { get { return s_swVersion; } }

        /// <summary>
        /// Runs per device object and sets the defaults the rest of the class reads: profile,
        /// image, notification and response-time flags, sensor DPI range, lift-off options and the
        /// DPI table.
        /// </summary>
        protected override void Initialize()
        {
            ProfileDefalut = new TM290F_1233Profile();
            ProductImage = new BitmapImage(new Uri("pack://application:,,,/TM290F_1233;component/Images/TM290F.png"));
            IsSupportNotification = true;
            IsSupportResponseTime = true;

            SensorParam.StepDpi = 50;   //  Sensor's dpi gap

            SensorParam.MinDpi = 50;    //  Sensor's min dpi   
            SensorParam.MaxDpi = 30000; //  Sensor's max dpi
            // X and Y take separate DPI values, which is why the profile's DpiValueList stores X,Y
            // pairs.
            SensorParam.IsSeparetXY = true;

            // Three lift-off options are offered; the text is what the list holds.
            LiftedModels.Add("0.7mm");
            LiftedModels.Add("1mm");
            LiftedModels.Add("2mm");

            // The table is static, so only the first device object fills it and later ones reuse
            // it; the check also keeps Add from throwing on keys that are already present.
            if (_dpiDictionary == null)
            {
                _dpiDictionary = new Dictionary<int, int>();
                // First range, high byte 0: key i maps to 50·(i+1), so 0 gives 50 and 255 gives
                // 12800.
                for (int i = 0; i < 0x100; ++i)
                {
                    _dpiDictionary.Add(i, 50 * (i + 1));
                }
                for (int i = 0; i < 0x100; ++i)
                {
                    // value is 0x44, so keys are i | 0x4400 and cannot collide with the first
                    // range; values go on in steps of 50, i=0 gives 12850 and i=255 gives 25600.
                    ushort value = (1 << 6 | 1 << 2);
                    _dpiDictionary.Add(i | (value << 8), 50 * (i + 257));
                }
                for (int i = 0; i < 0x60; ++i)
                {
                    // value is 0x88, so keys are i | 0x8800 for i below 0x60; i=0 gives 25650, and
                    // each next i adds 50.
                    ushort value = (1 << 7 | 1 << 3);
                    _dpiDictionary.Add(i | (value << 8), 50 * (i + 513));
                }
            }
        }

        /// <summary>
        /// Both overloads give the framework this model's profile type, so the defaults in
        /// TM290F_1233Profile.SetDefaultParam apply to every profile made here.
        /// </summary>
        public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {

            return new TM290F_1233Profile(id, profileId, name, isOnBoard);
        }

        /// <summary>
        /// The new profile starts from defaults and then takes the given profile's values through
        /// Copy.
        /// </summary>
        public override ProfileBase CreateProfile(ProfileBase profile)
        {
            return new TM290F_1233Profile(profile);
        }

        /// <summary>
        /// Binder the framework uses when deserializing profiles, mapping stored type names onto
        /// this assembly's types.
        /// </summary>
        public override System.Runtime.Serialization.SerializationBinder newBinder()
        {
            return new TgBinder();
        }

        /// <summary>
        /// Nine label entries, one per button shown on the product image. Each holds fixed layout
        /// coordinates: a label box, text anchor, two marker points and a two- or three-point
        /// polyline in LinePoints; some values are negative.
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

            LabelPositions[1] = new ButtonLablePosition(2, 2, 100, HorizontalAlignment.Right);
            LabelPositions[1].LabelRect = new Rect(270, 20, 170, 40);
            LabelPositions[1].TextPoint = new Point(0, 25);
            LabelPositions[1].BigPoint = new Point(-5, 40);
            LabelPositions[1].SmallPoint = new Point(170, 42);
            LabelPositions[1].LinePoints = new Point[2];
            LabelPositions[1].LinePoints[0] = new Point(2, 45);
            LabelPositions[1].LinePoints[1] = new Point(170, 45);

            LabelPositions[2] = new ButtonLablePosition(3, 3, 100, HorizontalAlignment.Left);
            LabelPositions[2].LabelRect = new Rect(-17, 106, 223, 40);
            LabelPositions[2].TextPoint = new Point(15, -6);
            LabelPositions[2].BigPoint = new Point(235, -14);
            LabelPositions[2].SmallPoint = new Point(10, 12);
            LabelPositions[2].LinePoints = new Point[3];
            LabelPositions[2].LinePoints[0] = new Point(16, 15);
            LabelPositions[2].LinePoints[1] = new Point(170, 15);
            LabelPositions[2].LinePoints[2] = new Point(235, -7);

            LabelPositions[3] = new ButtonLablePosition(4, 4, 100, HorizontalAlignment.Left);
            LabelPositions[3].LabelRect = new Rect(0, 215, 135, 40);
            LabelPositions[3].TextPoint = new Point(0, 0);
            LabelPositions[3].BigPoint = new Point(115, 15);
            LabelPositions[3].SmallPoint = new Point(-5, 17);
            LabelPositions[3].LinePoints = new Point[3];
            LabelPositions[3].LinePoints[0] = new Point(0, 20);
            LabelPositions[3].LinePoints[1] = new Point(90, 20);
            LabelPositions[3].LinePoints[2] = new Point(120, 20);

            LabelPositions[4] = new ButtonLablePosition(5, 5, 100, HorizontalAlignment.Left);
            LabelPositions[4].LabelRect = new Rect(0, 150, 135, 40);
            LabelPositions[4].TextPoint = new Point(0, 0);
            LabelPositions[4].BigPoint = new Point(110, 15);
            LabelPositions[4].SmallPoint = new Point(-5, 17);
            LabelPositions[4].LinePoints = new Point[3];
            LabelPositions[4].LinePoints[0] = new Point(0, 20);
            LabelPositions[4].LinePoints[1] = new Point(90, 20);
            LabelPositions[4].LinePoints[2] = new Point(120, 20);

            LabelPositions[5] = new ButtonLablePosition(6, 10, 100, HorizontalAlignment.Right);
            LabelPositions[5].LabelRect = new Rect(214, 85, 225, 40);
            LabelPositions[5].TextPoint = new Point(0, 25);
            LabelPositions[5].BigPoint = new Point(4, -14);
            LabelPositions[5].SmallPoint = new Point(223, 42);
            LabelPositions[5].LinePoints = new Point[3];
            LabelPositions[5].LinePoints[0] = new Point(6, -11);
            LabelPositions[5].LinePoints[1] = new Point(100, 45);
            LabelPositions[5].LinePoints[2] = new Point(223, 45);

            LabelPositions[6] = new ButtonLablePosition(7, 11, 100, HorizontalAlignment.Right);
            LabelPositions[6].LabelRect = new Rect(215, 135, 225, 40);
            LabelPositions[6].TextPoint = new Point(0, 20);
            LabelPositions[6].BigPoint = new Point(3, -20);
            LabelPositions[6].SmallPoint = new Point(223, 37);
            LabelPositions[6].LinePoints = new Point[3];
            LabelPositions[6].LinePoints[0] = new Point(6, -16);
            LabelPositions[6].LinePoints[1] = new Point(100, 40);
            LabelPositions[6].LinePoints[2] = new Point(223, 40);

            LabelPositions[7] = new ButtonLablePosition(8, 15, 100, HorizontalAlignment.Left);
            LabelPositions[7].LabelRect = new Rect(0, 285, 135, 40);
            LabelPositions[7].TextPoint = new Point(0, 0);
            LabelPositions[7].BigPoint = new Point(150, -75);
            LabelPositions[7].SmallPoint = new Point(-5, 17);
            LabelPositions[7].LinePoints = new Point[3];
            LabelPositions[7].LinePoints[0] = new Point(0, 20);
            LabelPositions[7].LinePoints[1] = new Point(120, 20);
            LabelPositions[7].LinePoints[2] = new Point(155, -70);

            LabelPositions[8] = new ButtonLablePosition(9, 8, 100, HorizontalAlignment.Right);
            LabelPositions[8].LabelRect = new Rect(215, 185, 225, 40);
            LabelPositions[8].TextPoint = new Point(2, 20);
            LabelPositions[8].BigPoint = new Point(3, -18);
            LabelPositions[8].SmallPoint = new Point(222, 37);
            LabelPositions[8].LinePoints = new Point[3];
            LabelPositions[8].LinePoints[0] = new Point(12, -12);
            LabelPositions[8].LinePoints[1] = new Point(100, 40);
            LabelPositions[8].LinePoints[2] = new Point(224, 40);
        }
        #region function attribute
        /// <summary>
        /// Four profiles can be kept in device memory.
        /// </summary>
        public override uint MAX_MEMORY_PROFILE
        {
            get { return 4; }
        }

        /// <summary>
        /// Maps two logical buttons to this model's ids: Rear becomes 9 and DpiAdjustment 6; any
        /// other id comes back unchanged.
        /// </summary>
        public override int CorrectKeyId(int keyId)
        {
            if (keyId == (int)ButtonKeyIndex.Rear)
            {
                keyId = 9;
            }
            else if (keyId == (int)ButtonKeyIndex.DpiAdjustment)
            {
                keyId = 6;
            }
            return keyId;
        }

        /// <summary>
        /// Nine entries, the same count as LabelPositions and as each of the profile key maps.
        /// </summary>
        ButtonKeyIndex[] _buttonKeyIdArray = new ButtonKeyIndex[]
        {
            ButtonKeyIndex.Left,
            ButtonKeyIndex.Right,
            ButtonKeyIndex.MouseWheel,
            ButtonKeyIndex.Forward,
            ButtonKeyIndex.Pre,
            ButtonKeyIndex.MouseWheelUp,
            ButtonKeyIndex.MouseWheelDn,
            ButtonKeyIndex.RightBtn,
            ButtonKeyIndex.Right,
        };

        public override ButtonKeyIndex[] ButtonKeyIdArray
        {
            get { return _buttonKeyIdArray; }
        }

        /// <summary>
        /// Reports both lift-off distance and sensor features as supported by setting both ref
        /// flags to true.
        /// </summary>
        protected override void GetSensorAttribute(ref bool isSupportLifted, ref bool isSupportSensorFeature)
        {
            isSupportLifted = isSupportSensorFeature = true;
        }

        /// <summary>
        /// Shared by all instances and null until the first Initialize fills it.
        /// </summary>
        static Dictionary<int, int> _dpiDictionary;
        public override Dictionary<int, int> DpiDictionary
        {
            get { return _dpiDictionary; }
        }

        /// <summary>
        /// Sleep-time bounds of 0 and 40.
        /// </summary>
        public double MinSleepTime { get { return 0; } }

        public double MaxSleepTime { get { return 40; } }

        /// <summary>
        /// Five LED effects are offered for the DPI indicator.
        /// </summary>
        LedEffectIndex[] _dpiLedEffect = new LedEffectIndex[] {LedEffectIndex.ForeverLighting, LedEffectIndex.RealizeDpi,
                                                    LedEffectIndex.DoubleFlashing, LedEffectIndex.Breathing, LedEffectIndex.ForeveLightingAndBreathing};
        public LedEffectIndex[] DpiLedEffect { get { return _dpiLedEffect; } }

        /// <summary>
        /// Codes 5 and 7 have no entry, so only the seven listed codes resolve.
        /// </summary>
        Dictionary<int, int> _dictFullSpeed = new Dictionary<int, int> {
            {0, 125 }, {1, 250 }, {2, 500 }, {3, 1000 },
            {4, 2000 }, {6, 4000 }, {8, 8000 }
        };
        public override Dictionary<int, int> DictFullSpeed { get { return _dictFullSpeed; } }

        public override bool IsSupportThree {get { return true; }}

        public override bool IsSupport0Ms { get { return true; } }
        #endregion
        public override bool IsSupportSetSleep { get { return false; } }

        /// <summary>
        /// Explicit interface members from here down add no logic; each forwards to the JmMouse
        /// member of the same name, so state set through the interface is the base class's state.
        /// </summary>
        byte IBattery.BatteryLevel { get { return base.BatteryLevel; } set { base.BatteryLevel = value; } }
        byte IBattery.BatteryStatus { get { return base.BatteryStatus; } set { base.BatteryStatus = value; } }

        SensorParameter IDpi.SensorParam { get => base.SensorParam; set => base.SensorParam = value; }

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
        Queue<bool> IDpi.IsTemporaryDpi { get => base.IsTemporaryDpi; set => base.IsTemporaryDpi = value; }
    }
}
