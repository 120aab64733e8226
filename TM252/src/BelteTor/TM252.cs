/*
 * Describes one mouse model to the shared TgMouse framework: two fixed identifiers, a product
 * name, an image, a packed software version, a key map, label geometry and profile factories. A
 * single static default profile is shared by every instance. CreateProfile copies that default's
 * function parameters into each new profile, so replacing it through ProfileDefalut changes later
 * profiles for all instances. The IDpi and IBattery members only forward to the TgMouse base
 * implementations.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace BelteTor
{
    public class TM252 : TgMouse, IDpi, IBattery, IGesture
    {
        /// <summary>
        /// Static initializers run in textual order, so this must stay above s_version and
        /// s_profileDefault, which both read it; placed below them, they would see null.
        /// </summary>
        public static System.Reflection.Assembly Assembly = System.Reflection.Assembly.GetExecutingAssembly();

        private static Version s_version = Assembly.GetName().Version;
        private static int s_swVersion = s_version.Major << 24 | s_version.Minor << 16 | s_version.Build << 8 | s_version.Revision;

        /// <summary>
        /// Five fixed entries. The getter returns this same array, so changes a caller makes to its
        /// elements show up in this instance's map.
        /// </summary>
        HidKeyParameter[] _hidKeyMap = new HidKeyParameter[]
        {
            new HidKeyParameter(0x05, false, 0x4d),
            new HidKeyParameter(0x07, false, 0x67),
            new HidKeyParameter(0x08 ,false, 0x68),
            new HidKeyParameter(0x09 ,false, 0x69),
            new HidKeyParameter(0x0a ,false, 0x6a),
        };

        public override HidKeyParameter[] HidKeyMap
        {
            get
            {
                return _hidKeyMap;
            }
        }

        /// <summary>
        /// One default shared by every TM252 and derived instance, built from the assembly that
        /// Assembly must already hold.
        /// </summary>
        static ProfileBase s_profileDefault = new TgDpiMouseProfile(Assembly);

        /// <summary>
        /// Both constructors pass the same two fixed identifiers to TgMouse; the second also hands
        /// over a device object.
        /// </summary>
        public TM252()
            : base(0x260D, 0x1091)
        {
        }

        public TM252(object deviceObject)
            : base(0x260D, 0x1091, deviceObject)
        {
        }

        public override string ProductName
        {
            get { return "Z10"; }
        }

        public override int SwVersion
        {
            get { return s_swVersion; }
        }

        /// <summary>
        /// The setter replaces the static default, so it affects CreateProfile(int, byte, string,
        /// bool) in every instance, not just this one.
        /// </summary>
        public override ProfileBase ProfileDefalut
        {
            get
            {
                return s_profileDefault;
            }
            set
            {
                s_profileDefault = value;
            }
        }

        protected override void Initialize()
        {
            // Pack URI into the TM252 assembly's resources; the image must be built into that
            // assembly under Images.
            ProductImage = new BitmapImage(new Uri("pack://application:,,,/TM252;component/Images/TM252.png"));
        }

        public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {
            // New profiles take the given identity, then their function parameters from the shared
            // default, so the default must be set before profiles are created.
            TgDpiMouseProfile profile = new TgDpiMouseProfile(id, profileId, name, isOnBoard);
            profile.CopyFunctionParam(s_profileDefault);

            return profile;
        }

        public override ProfileBase CreateProfile(ProfileBase profile)
        {
            // Unlike the overload above, this does not call CopyFunctionParam with the shared
            // default.
            return new TgDpiMouseProfile(profile);
        }

        public override ButtonParam NewButtonParam(int id, int keyId, byte functionId, byte[] param, DeviceBase device, bool isCustom = false, bool fnLayer = false)
        {
            // Uses TM252ButtonParam so that its ParseDpiOTFFunction override replaces the base
            // one.
            return new TM252ButtonParam(id, keyId, functionId, param, device, isCustom, fnLayer);
        }

        public override System.Runtime.Serialization.SerializationBinder newBinder()
        {
            return new TgBinder();
        }

        protected override void InitButtonLabelPosition()
        {
            // Ten slots: the first six get a rect, text, big and small points and line points (two
            // for slots 0 and 1, three for slots 2 to 5); the last four get only a LabelRect equal
            // to slot 5's.
            LabelPositions = new ButtonLablePosition[10];

            LabelPositions[0] = new ButtonLablePosition(1, 1, 120, HorizontalAlignment.Left);
            LabelPositions[0].LabelRect = new Rect(-15, 20, 130, 40);
            LabelPositions[0].TextPoint = new Point(15, 25);
            LabelPositions[0].BigPoint = new Point(180, 40);
            LabelPositions[0].SmallPoint = new Point(10, 42);
            LabelPositions[0].LinePoints = new Point[2];
            LabelPositions[0].LinePoints[0] = new Point(16, 45);
            LabelPositions[0].LinePoints[1] = new Point(180, 45);

            LabelPositions[1] = new ButtonLablePosition(2, 2, 120, HorizontalAlignment.Right);
            LabelPositions[1].LabelRect = new Rect(270, 20, 170, 40);
            LabelPositions[1].TextPoint = new Point(0, 25);
            LabelPositions[1].BigPoint = new Point(-5, 40);
            LabelPositions[1].SmallPoint = new Point(170, 42);
            LabelPositions[1].LinePoints = new Point[2];
            // Coordinates written as differences are plain constants: 172 - 170 is 2, so these
            // points run from x 2 to x 170 at y 45.
            LabelPositions[1].LinePoints[0] = new Point(172 - 170, 45);
            LabelPositions[1].LinePoints[1] = new Point(170, 45);

            LabelPositions[2] = new ButtonLablePosition(3, 3, 100, HorizontalAlignment.Left);
            LabelPositions[2].LabelRect = new Rect(-15, 110, 223, 40);
            LabelPositions[2].TextPoint = new Point(15, -1);
            LabelPositions[2].BigPoint = new Point(235, -22);
            LabelPositions[2].SmallPoint = new Point(10, 147 - 130);
            LabelPositions[2].LinePoints = new Point[3];
            // Here 150 - 130 = 20 and 115 - 130 = -15, giving points 16,20 then 170,20 then
            // 235,-15.
            LabelPositions[2].LinePoints[0] = new Point(172 - 156, 150 - 130);
            LabelPositions[2].LinePoints[1] = new Point(170, 150 - 130);
            LabelPositions[2].LinePoints[2] = new Point(235, 115 - 130);

            LabelPositions[3] = new ButtonLablePosition(4, 10, 90, HorizontalAlignment.Right);
            LabelPositions[3].LabelRect = new Rect(216, 80, 225, 40);
            LabelPositions[3].TextPoint = new Point(0, 110 - 80);
            LabelPositions[3].BigPoint = new Point(4, -22);
            LabelPositions[3].SmallPoint = new Point(200 + 23, 147 - 100);
            LabelPositions[3].LinePoints = new Point[3];
            LabelPositions[3].LinePoints[0] = new Point(200 - 194, -20);
            LabelPositions[3].LinePoints[1] = new Point(100, 150 - 100);
            LabelPositions[3].LinePoints[2] = new Point(220 + 3, 150 - 100);

            LabelPositions[4] = new ButtonLablePosition(5, 11, 90, HorizontalAlignment.Right);
            LabelPositions[4].LabelRect = new Rect(216, 145, 225, 40);
            LabelPositions[4].TextPoint = new Point(0, 30);
            LabelPositions[4].BigPoint = new Point(4, -24);
            LabelPositions[4].SmallPoint = new Point(223, 47);
            LabelPositions[4].LinePoints = new Point[3];
            // Same three line points as slot 3: 200 - 194 = 6, so 6,-20 then 100,50 then 223,50.
            LabelPositions[4].LinePoints[0] = new Point(200 - 194, -20);
            LabelPositions[4].LinePoints[1] = new Point(100, 150 - 100);
            LabelPositions[4].LinePoints[2] = new Point(220 + 3, 150 - 100);

            LabelPositions[5] = new ButtonLablePosition(6, 14, 85, HorizontalAlignment.Left);
            LabelPositions[5].LabelRect = new Rect(-15, 179, 140, 40);
            LabelPositions[5].TextPoint = new Point(15, -1);
            LabelPositions[5].BigPoint = new Point(120, -31);
            LabelPositions[5].SmallPoint = new Point(10, 17);
            LabelPositions[5].LinePoints = new Point[3];
            LabelPositions[5].LinePoints[0] = new Point(16, 20);
            LabelPositions[5].LinePoints[1] = new Point(100, 20);
            LabelPositions[5].LinePoints[2] = new Point(122, -23);

            // The remaining slots reuse slot 5's rectangle and set nothing else, leaving the other
            // geometry at whatever ButtonLablePosition's constructor gives.
            LabelPositions[6] = new ButtonLablePosition(8, 16, 100, HorizontalAlignment.Left);
            LabelPositions[6].LabelRect = new Rect(-15, 179, 140, 40);

            LabelPositions[7] = new ButtonLablePosition(9, 17, 100, HorizontalAlignment.Left);
            LabelPositions[7].LabelRect = new Rect(-15, 179, 140, 40);

            LabelPositions[8] = new ButtonLablePosition(10, 18, 100, HorizontalAlignment.Left);
            LabelPositions[8].LabelRect = new Rect(-15, 179, 140, 40);

            LabelPositions[9] = new ButtonLablePosition(11, 19, 100, HorizontalAlignment.Left);
            LabelPositions[9].LabelRect = new Rect(-15, 179, 140, 40);
        }

        /// <summary>
        /// Returns false without a device call when no HidDevice is attached. Otherwise it returns
        /// the device call's result, using the current SensorParam's Id, so SensorParam must be set
        /// first.
        /// </summary>
        public override bool SetSensorDpiActive(byte profileId, int dpiX, int dpiY)
        {
            bool ret = false;

            if (HidDevice != null)
            {
                ret = HidDevice.SetSensorDpiActive(profileId, SensorParam.Id, dpiX, dpiY);
            }

            return ret;
        }

        public double MinSleepTime { get { return 3; } }
        public double MaxSleepTime { get { return 30; } }

        #region for IDpi
        /// <summary>
        /// Explicit implementations are reachable only through an IDpi reference and forward
        /// straight to TgMouse, adding no checks of their own.
        /// </summary>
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

        /// <summary>
        /// A default on an explicit implementation is never used: callers through IDpi get the
        /// default declared on the interface.
        /// </summary>
        bool IDpi.SetSensorDpi(byte profileId, byte activeStage, List<int> dpiLlist, int dpiCount, bool isCustom = true)
        {
            return base.SetSensorDpi(profileId, activeStage, dpiLlist, dpiCount, isCustom);
        }

        bool IDpi.SaveSensorDpiParam(byte activeStage, List<int> dpiList, int dpiCount)
        {
            return base.SaveSensorDpiParam(activeStage, dpiList, dpiCount);
        }

        bool IDpi.SaveReportrateParam(byte usb_speed, byte rate)
        {
            return base.SaveReportrateParam(usb_speed, rate);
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

        #region for IBattery
        /// <summary>
        /// Battery values are stored by TgMouse; these explicit members just read and write them
        /// through an IBattery reference.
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
        #endregion
    }
}
