/*
 * Describes one mouse model and its receiver for the JmMouse and JmDongle framework. TM270F_1212
 * sets the sensor DPI range, lift-off choices, report-rate table, button label layout and key-id
 * remapping, and reports fixed identifiers and a version packed from its assembly.
 * TM270F_1212Profile rebuilds default button maps for the normal and Fn layers plus DPI and sensor
 * defaults whenever it is constructed. TM270F_1212WL reuses all of this, adds dongle name and path
 * storage, and reports device type 0x05. TM270F_1212Dongle describes the receiver and lists 4626
 * (0x1212, the mouse's own id) as the id it can connect to.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Runtime.Serialization;

namespace BelteTor
{
    public partial class TM270F_1212 : JmMouse, IBattery, ILiftedJm, IDpiLed, IDpi
    {
        /// <summary>
        /// Passes the fixed ids 0x260D and 0x1212 to the base; the wireless subclass's
        /// parameterless constructor reaches this one implicitly.
        /// </summary>
        public TM270F_1212() : base(0x260D, 0x1212) { }

        /// <summary>
        /// Same ids, with the caller's object forwarded unchanged to the base.
        /// </summary>
        public TM270F_1212(object obj) : base(0x260D, 0x1212, obj) { }

        /// <summary>
        /// This static field shares the name of its type, so Assembly.GetName() on the next line
        /// calls the instance method through this field.
        /// </summary>
        public static Assembly Assembly = Assembly.GetExecutingAssembly();
        private static Version s_version = Assembly.GetName().Version;
        private static int s_swVersion = (s_version.Major << 24) | (s_version.Minor << 16) | (s_version.Build << 8) | s_version.Revision;

        /// <summary>
        /// Runs the device-specific setup; DPI values are limited to 50..30000 in steps of 50.
        /// </summary>
        protected override void Initialize()
        {
            ProfileDefalut = new TM270F_1212Profile();
            ProductImage = new BitmapImage(new System.Uri("pack://application:,,,/TM270F_1212;component/Images/TM270.png"));
            IsSupportNotification = true;
            IsSupportResponseTime = true;
            SensorParam.StepDpi = 50;
            SensorParam.MinDpi = 50;
            SensorParam.MaxDpi = 30000;
            // The table is static, so it is built by the first instance only and then shared. It
            // must come after MaxDpi is set, because MaxDpi is passed in as the table's upper
            // bound.
            if (_dpiDictionary == null)
            {
                _dpiDictionary = SensorDPIStage.GetSensorDPIStage(SensorIndex.Pag9201c, (int)SensorParam.MaxDpi);
            }

            // Appends the three lift-off heights offered for this sensor; the profile default
            // LiftedDistance is 1.
            LiftedModels.Add("0.7mm");
            LiftedModels.Add("1mm");
            LiftedModels.Add("2mm");
        }

        /// <summary>
        /// Both CreateProfile overloads return TM270F_1212Profile, so every profile made through
        /// the device gets this model's defaults.
        /// </summary>
        public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {
            return new TM270F_1212Profile(id, profileId, name, isOnBoard);
        }

        public override ProfileBase CreateProfile(ProfileBase profile)
        {
            return new TM270F_1212Profile(profile);
        }

        public override byte Cid => 0x0A;

        public override byte Mid => 0x0F;

        public override byte JmDevType => 0x04;

        public override string ProductName => "A980PRO";

        public override string FwProductName => "A980 PRO V4";

        /// <summary>
        /// Returns the version packed once at type load.
        /// </summary>
        public override int SwVersion => s_swVersion;

        #region IBattery 电池接口
        /// <summary>
        /// The explicit interface members only forward to the base, so callers using IBattery read
        /// and write the same fields as the base class.
        /// </summary>
        byte IBattery.BatteryLevel { get => base.BatteryLevel; set => base.BatteryLevel = value; }
        byte IBattery.BatteryStatus { get => base.BatteryStatus; set => base.BatteryStatus = value; }
        #endregion

        #region IDpi 接口
        /// <summary>
        /// Every IDpi member forwards to the base member of the same name with its arguments
        /// unchanged, so DPI, report-rate and sensor-feature calls made through the interface
        /// behave exactly like direct base calls.
        /// </summary>
        SensorParameter IDpi.SensorParam { get => base.SensorParam; set => base.SensorParam = value; }
        bool IDpi.GetSensorDpi(byte profileId, byte sensorId, ref byte activeStage, ref List<int> dpiList)
        {
            return base.GetSensorDpi(profileId, sensorId, ref activeStage, ref dpiList);
        }
        bool IDpi.GetReportRate(byte profileId, ref byte speed, ref byte rate)
        {
            return base.GetReportRate(profileId, ref speed, ref rate);
        }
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
        Queue<bool> IDpi.IsTemporaryDpi { get => base.IsTemporaryDpi; set => base.IsTemporaryDpi = value; }
        #endregion

        /// <summary>
        /// Hands the serializer a TgBinder, which resolves stored type names in this assembly, so
        /// saved profiles come back as this assembly's types.
        /// </summary>
        public override SerializationBinder newBinder()
        {
            return new TgBinder();
        }

        /// <summary>
        /// Fills one label layout per button. Entries built with HorizontalAlignment.Left sit near
        /// x = -15, while right-aligned ones start at x 216 to 270. Each entry has two or three
        /// line points.
        /// </summary>
        protected override void InitButtonLabelPosition()
        {
            #region 按键名称坐标

            // Nine entries, the same count as _buttonKeyIdArray.
            LabelPositions = new ButtonLablePosition[9];

            LabelPositions[0] = new ButtonLablePosition(0x01, 0x01, 120, HorizontalAlignment.Left);
            LabelPositions[0].LabelRect = new Rect(-15, 20, 130, 40);
            LabelPositions[0].TextPoint = new Point(15, 25);
            LabelPositions[0].BigPoint = new Point(170, 40);
            LabelPositions[0].SmallPoint = new Point(10, 42);
            LabelPositions[0].LinePoints = new Point[2];
            LabelPositions[0].LinePoints[0] = new Point(16, 45);
            LabelPositions[0].LinePoints[1] = new Point(170, 45);

            LabelPositions[1] = new ButtonLablePosition(0x02, 0x02, 120, HorizontalAlignment.Right);
            LabelPositions[1].LabelRect = new Rect(270, 20, 170, 40);
            LabelPositions[1].TextPoint = new Point(0, 25);
            LabelPositions[1].BigPoint = new Point(5, 40);
            LabelPositions[1].SmallPoint = new Point(170, 42);
            LabelPositions[1].LinePoints = new Point[2];
            LabelPositions[1].LinePoints[0] = new Point(7, 45);
            LabelPositions[1].LinePoints[1] = new Point(170, 45);

            LabelPositions[2] = new ButtonLablePosition(0x03, 0x03, 100, HorizontalAlignment.Left);
            LabelPositions[2].LabelRect = new Rect(-15, 105, 223, 40);
            LabelPositions[2].TextPoint = new Point(15, -1);
            LabelPositions[2].BigPoint = new Point(243, -2);
            LabelPositions[2].SmallPoint = new Point(10, 17);
            LabelPositions[2].LinePoints = new Point[3];
            LabelPositions[2].LinePoints[0] = new Point(16, 20);
            LabelPositions[2].LinePoints[1] = new Point(170, 20);
            LabelPositions[2].LinePoints[2] = new Point(243, 5);

            LabelPositions[3] = new ButtonLablePosition(0x04, 0x0a, 90, HorizontalAlignment.Right);
            LabelPositions[3].LabelRect = new Rect(216, 80, 225, 40);
            LabelPositions[3].TextPoint = new Point(0, 25);
            LabelPositions[3].BigPoint = new Point(12, 3);
            LabelPositions[3].SmallPoint = new Point(223, 42);
            LabelPositions[3].LinePoints = new Point[3];
            LabelPositions[3].LinePoints[0] = new Point(12, 5);
            LabelPositions[3].LinePoints[1] = new Point(100, 45);
            LabelPositions[3].LinePoints[2] = new Point(223, 45);

            LabelPositions[4] = new ButtonLablePosition(0x05, 0x0B, 90, HorizontalAlignment.Right);
            LabelPositions[4].LabelRect = new Rect(216, 145, 225, 40);
            LabelPositions[4].TextPoint = new Point(0, 20);
            LabelPositions[4].BigPoint = new Point(12, -18);
            LabelPositions[4].SmallPoint = new Point(223, 37);
            LabelPositions[4].LinePoints = new Point[3];
            LabelPositions[4].LinePoints[0] = new Point(12, -14);
            LabelPositions[4].LinePoints[1] = new Point(100, 40);
            LabelPositions[4].LinePoints[2] = new Point(223, 40);

            LabelPositions[5] = new ButtonLablePosition(0x06, 0x05, 85, HorizontalAlignment.Left);
            LabelPositions[5].LabelRect = new Rect(-15, 165, 140, 40);
            LabelPositions[5].TextPoint = new Point(15, -1);
            LabelPositions[5].BigPoint = new Point(139, -3);
            LabelPositions[5].SmallPoint = new Point(10, 17);
            LabelPositions[5].LinePoints = new Point[3];
            LabelPositions[5].LinePoints[0] = new Point(16, 20);
            LabelPositions[5].LinePoints[1] = new Point(90, 20);
            LabelPositions[5].LinePoints[2] = new Point(141, 3);

            LabelPositions[6] = new ButtonLablePosition(0x07, 0x04, 100, HorizontalAlignment.Left);
            LabelPositions[6].LabelRect = new Rect(-15, 295, 140, 40);
            LabelPositions[6].TextPoint = new Point(15, -10);
            LabelPositions[6].BigPoint = new Point(143, -75);
            LabelPositions[6].SmallPoint = new Point(10, 7);
            LabelPositions[6].LinePoints = new Point[3];
            LabelPositions[6].LinePoints[0] = new Point(16, 10);
            LabelPositions[6].LinePoints[1] = new Point(90, 10);
            LabelPositions[6].LinePoints[2] = new Point(148, -73);

            LabelPositions[7] = new ButtonLablePosition(0x08, 0x09, 100, HorizontalAlignment.Right);
            LabelPositions[7].LabelRect = new Rect(216, 205, 225, 40);
            LabelPositions[7].TextPoint = new Point(0, 20);
            LabelPositions[7].BigPoint = new Point(-42, 10);
            LabelPositions[7].SmallPoint = new Point(223, 37);
            LabelPositions[7].LinePoints = new Point[3];
            LabelPositions[7].LinePoints[0] = new Point(-36, 14);
            LabelPositions[7].LinePoints[1] = new Point(80, 40);
            LabelPositions[7].LinePoints[2] = new Point(223, 40);

            LabelPositions[8] = new ButtonLablePosition(0x09, 0x0E, 100, HorizontalAlignment.Left);
            LabelPositions[8].LabelRect = new Rect(0, 185, 135, 40);
            LabelPositions[8].TextPoint = new Point(0, 20);
            LabelPositions[8].BigPoint = new Point(121, 7);
            LabelPositions[8].SmallPoint = new Point(-5, 37);
            LabelPositions[8].LinePoints = new Point[3];
            LabelPositions[8].LinePoints[0] = new Point(0, 40);
            LabelPositions[8].LinePoints[1] = new Point(90, 40);
            LabelPositions[8].LinePoints[2] = new Point(123, 11);

            #endregion
        }

        /// <summary>
        /// At most four profiles are kept in device memory.
        /// </summary>
        public override uint MAX_MEMORY_PROFILE => 4;

        /// <summary>
        /// Folds two raw key ids onto others and returns every other id unchanged; for example 0x0E
        /// returns 0x0B, 0x0F returns 0x06, and 0x03 returns 0x03.
        /// </summary>
        public override int CorrectKeyId(int keyId)
        {
            if (keyId == 0x0F)
            {
                keyId = 0x06;
            }
            else if (keyId == 0x0E)
            {
                keyId = 0x0B;
            }

            return keyId;
        }

        /// <summary>
        /// Button order used by the base through ButtonKeyIdArray; it has nine entries, matching
        /// the nine label layouts.
        /// </summary>
        private ButtonKeyIndex[] _buttonKeyIdArray = new ButtonKeyIndex[]
        {
            new ButtonKeyIndex(0x01),
            new ButtonKeyIndex(0x02),
            new ButtonKeyIndex(0x03),
            new ButtonKeyIndex(0x0A),
            new ButtonKeyIndex(0x0B),
            new ButtonKeyIndex(0x06),
            new ButtonKeyIndex(0x04),
            new ButtonKeyIndex(0x09),
            new ButtonKeyIndex(0x0E),
        };

        public override ButtonKeyIndex[] ButtonKeyIdArray => _buttonKeyIdArray;

        /// <summary>
        /// Reports both lift-off support and sensor-feature support as true unconditionally.
        /// </summary>
        protected override void GetSensorAttribute(ref bool isSupportLifted, ref bool isSupportSensorFeature)
        {
            isSupportLifted = isSupportSensorFeature = true;
        }
        /// <summary>
        /// Static, so all instances share the table set up in Initialize; it stays null until the
        /// first Initialize runs.
        /// </summary>
        private static Dictionary<int, int> _dpiDictionary;
        public override Dictionary<int, int> DpiDictionary => _dpiDictionary;
        public override bool IsSupportSnipe => true;
        /// <summary>
        /// The sleep range is 0..40, but IsSupportSetSleep below reports false.
        /// </summary>
        public double MinSleepTime => 0;
        public double MaxSleepTime => 40;

        private LedEffectIndex[] _dpiLedEffect;
        public LedEffectIndex[] DpiLedEffect => _dpiLedEffect;

        /// <summary>
        /// Maps each single-bit rate code to a report rate: 1→1000, 2→500, 4→250, 8→125, 16→2000,
        /// 32→4000, 64→8000. The profile default Rate of 1 therefore selects 1000.
        /// </summary>
        private Dictionary<int, int> _dictFullSpeed = new Dictionary<int, int>
        {
            { 64, 8000 },
            { 32, 4000 },
            { 16, 2000 },
            { 1, 1000 },
            { 2, 500 },
            { 4, 250 },
            { 8, 125 }
        };
        public override Dictionary<int, int> DictFullSpeed => _dictFullSpeed;
        public override bool IsSupportSetSleep => false;
        /// <summary>
        /// The wireless subclass inherits these capability flags unchanged.
        /// </summary>
        public override bool IsSupportThree => true;
    }

    /// <summary>
    /// Serializable, so saved profiles are read back through TgBinder.
    /// </summary>
    [Serializable]
    public class TM270F_1212Profile : TgLedDpiMouseProfile
    {
        /// <summary>
        /// Every constructor ends with the defaults applied.
        /// </summary>
        public TM270F_1212Profile()
        {
            SetDefaultParam();
        }

        public TM270F_1212Profile(int id, byte profileId, string name, bool isOnBoard) : base(id, profileId, name, isOnBoard)
        {
            SetDefaultParam();
        }

        /// <summary>
        /// Defaults are set first and Copy runs after them, so whatever Copy takes from the source
        /// profile overrides the defaults.
        /// </summary>
        public TM270F_1212Profile(ProfileBase profile)
        {
            SetDefaultParam();
            Copy(profile);
        }

        /// <summary>
        /// Selects the firmware type the base uses for this profile.
        /// </summary>
        public override FirmwareType FwType => FirmwareType.LanberioNew;

        /// <summary>
        /// Default normal-layer map. Each entry holds a key id, a function id and five data bytes.
        /// Keys 1..5 use function 1 with data[0] equal to the key id. Keys 0x0A and 0x0B use
        /// function 4 with data[0] set to 0x01 or 0xff, 0x0F uses function 0x13, and 0x0E uses
        /// function 0x16 with data[0] = 5.
        /// </summary>
        public static readonly ProfileKeyButtonParam[] s_keyMap = new ProfileKeyButtonParam[]
        {
            new ProfileKeyButtonParam(0x01, 0x01, new byte[]{0x01, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x02, 0x01, new byte[]{0x02, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x03, 0x01, new byte[]{0x03, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x04, 0x01, new byte[]{0x04, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x05, 0x01, new byte[]{0x05, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x0A, 0x04, new byte[]{0x01, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x0B, 0x04, new byte[]{0xff, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x0F, 0x13, new byte[]{0x00, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x0E, 0x16, new byte[]{0x05, 0x00, 0x00, 0x00, 0x00 })
        };

        /// <summary>
        /// Fn-layer map in the same key order. It differs only for 0x0A and 0x0B, which use
        /// function 5 with data[2] = 0x0A.
        /// </summary>
        public static readonly ProfileKeyButtonParam[] s_fnKeyMap = new ProfileKeyButtonParam[]
        {
            new ProfileKeyButtonParam(0x01, 0x01, new byte[]{0x01, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x02, 0x01, new byte[]{0x02, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x03, 0x01, new byte[]{0x03, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x04, 0x01, new byte[]{0x04, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x05, 0x01, new byte[]{0x05, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x0A, 0x05, new byte[]{0x01, 0x00, 0x0A, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x0B, 0x05, new byte[]{0xff, 0x00, 0x0A, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x0F, 0x13, new byte[]{0x00, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x0E, 0x16, new byte[]{0x05, 0x00, 0x00, 0x00, 0x00 })
        };

        public ProfileKeyButtonParam[] KeyMap => s_keyMap;
        public ProfileKeyButtonParam[] FnKeyMap => s_fnKeyMap;

        /// <summary>
        /// Clears and rebuilds every default, so calling it again resets the profile.
        /// </summary>
        public override void SetDefaultParam()
        {
            ButtonsParam.Clear();
            FnButtonsParam.Clear();
            // FnKeyMap is indexed with the same i as KeyMap, so the two arrays must stay the same
            // length and in the same key order.
            for (int i = 0; i < KeyMap.Length; i++)
            {
                // Builds a new param object for each entry instead of adding the static array's
                // own instance.
                ButtonsParam.Add(new ProfileKeyButtonParam(KeyMap[i].KeyId, KeyMap[i].FunctionId, KeyMap[i].Data));
                FnButtonsParam.Add(new ProfileKeyButtonParam(FnKeyMap[i].KeyId, FnKeyMap[i].FunctionId, FnKeyMap[i].Data));
            }

            // The literal 08 is decimal 8.
            KeyResponseTime = 08;

            // Five DPI levels with stage 3 active.
            DpiParam.LevelCount = 5;
            DpiParam.ActiveStage = 3;
            DpiParam.Speed = 0;
            DpiParam.Rate = 1;
            DpiParam.SensorParam.LiftedDistance = 1;
            DpiParam.SensorParam.IsRippleControlOn = DpiParam.SensorParam.IsAngleSnappingOn = false;
            DpiParam.SensorParam.IsMotionSyncOn = true;
            // Ten values for the five levels, two equal values per level; level 1 is 400, 400 and
            // level 5 is 2000, 2000.
            DpiParam.DpiValueList = new List<int>() { 400, 400, 800, 800, 1200, 1200, 1600, 1600, 2000, 2000, };
            // 0x02 | 0x00 equals 0x02.
            DpiParam.DpiLed.Effect = 0x02 | 0x00;
            DpiParam.DpiLed.Speed = 3;
            DpiParam.DpiLed.Brightness = 128;

            // No lighting entries exist by default.
            LedParams.Clear();
        }

        /// <summary>
        /// Maps a zero-based button index to the default entry at the same position in s_keyMap or
        /// s_fnKeyMap. fnLayer matters only for indexes 5 and 6, and any index outside 0..8 returns
        /// null.
        /// </summary>
        public override ProfileKeyButtonParam GetDefaultKeyButtonParam(int Id, bool fnLayer)
        {
            ProfileKeyButtonParam ret = null;
            // A new byte array starts all zero, so only the bytes set below differ from 0.
            byte[] data = new byte[5];
            switch (Id)
            {
                case 0x00:
                case 0x01:
                case 0x02:
                case 0x03:
                case 0x04:
                    // For index 0..4 the key id is index + 1; index 2 gives key 3 with data[0] = 3
                    // and function 1.
                    data[0] = (byte)(Id + 1);
                    ret = new ProfileKeyButtonParam(Id + 1, 1, data);
                    break;
                case 0x05:
                    if (fnLayer)
                    {
                        data[0] = 1;
                        data[2] = 10;
                        ret = new ProfileKeyButtonParam(0x0A, 5, data);
                    }
                    else
                    {
                        data[0] = 1;
                        ret = new ProfileKeyButtonParam(0x0A, 4, data);
                    }
                    break;
                case 0x06:
                    if (fnLayer)
                    {
                        data[0] = 0xff;
                        data[2] = 0x0A;
                        ret = new ProfileKeyButtonParam(0x0B, 5, data);
                    }
                    else
                    {
                        data[0] = 0xff;
                        ret = new ProfileKeyButtonParam(0x0B, 4, data);
                    }
                    break;
                case 0x07:
                    // 19 is 0x13 and 22 (below) is 0x16, matching the map entries for keys 0x0F
                    // and 0x0E.
                    ret = new ProfileKeyButtonParam(0x0f, 19, data);
                    break;
                case 0x08:
                    data[0] = 5;
                    ret = new ProfileKeyButtonParam(0x0E, 22, data);
                    break;
            }
            return ret;
        }
    }


    /// <summary>
    /// Inherits all of the mouse setup and profiles and changes only the device type, dongle fields
    /// and rate table.
    /// </summary>
    public class TM270F_1212WL : TM270F_1212, IWireless
    {
        public TM270F_1212WL()
        {

        }

        public TM270F_1212WL(object obj) : base(obj)
        {
        }

        public override byte JmDevType => 0x05;

        /// <summary>
        /// DongleName and DonglePath are plain storage and start as null.
        /// </summary>
        private string _dongleName;

        public string DongleName
        {
            get { return _dongleName; }
            set { _dongleName = value; }
        }

        private string _donglePath;

        public string DonglePath
        {
            get { return _donglePath; }
            set { _donglePath = value; }
        }

        /// <summary>
        /// Same contents as the base table, but held in this instance's own dictionary.
        /// </summary>
        private Dictionary<int, int> _dictFullSpeed = new Dictionary<int, int>
        {
            { 64, 8000 },
            { 32, 4000 },
            { 16, 2000 },
            { 1, 1000 },
            { 2, 500 },
            { 4, 250 },
            { 8, 125 }
        };
        public override Dictionary<int, int> DictFullSpeed => _dictFullSpeed;
    }
    /// <summary>
    /// The receiver registers under ids 0x260D and 0x1154 and reports the same Cid and Mid as the
    /// mouse.
    /// </summary>
    public class TM270F_1212Dongle : JmDongle
    {
        public TM270F_1212Dongle() : base(0x260D, 0x1154)
        {
        }

        public TM270F_1212Dongle(object deviceObject) : base(0x260D, 0x1154, deviceObject)
        {
        }

        public override byte JmDevType => 0x05;

        public override byte Cid => 0x0A;

        public override byte Mid => 0x0F;

        public override string ProductName => "A980Pro 2.4G Receiver";

        /// <summary>
        /// 4626 is decimal for 0x1212, the id the mouse passes to its base.
        /// </summary>
        private ushort[] _connectablePid = new ushort[] { 4626 };
        public override ushort[] ConnectablePid => _connectablePid;

    }
}
