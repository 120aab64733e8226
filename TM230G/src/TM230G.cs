/*
 * Describes one mouse model to the shared JmMouse framework: fixed identity numbers, a firmware
 * version packed from the assembly version, product images, DPI limits and where each button label
 * is drawn. Initialize installs a TM230GProfile as the default, and both CreateProfile overloads
 * build that same type, so profiles made here carry its key maps. Button index i means the same
 * button in ButtonKeyIdArray, LabelPositions and TM230GProfile.GetDefaultKeyButtonParam, so those
 * tables must be edited together. CorrectKeyId rewrites key id 8 to 6, and newBinder supplies
 * TgBinder for reading saved profiles.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media.Imaging;

namespace BelteTor
{
    public class TM230G : JmMouse, IDpi, ILed, IBattery
    {
        /// <summary>
        /// Static initializers run in textual order. Assembly must stay above s_version, and
        /// s_version above s_swVersion, or the later initializer reads null and type initialization
        /// fails.
        /// </summary>
        static public Assembly Assembly = Assembly.GetExecutingAssembly();
        static Version s_version = Assembly.GetName().Version;

        static int s_swVersion = s_version.Major << 24 | s_version.Minor << 16 | s_version.Build << 8 | s_version.Revision;

        /// <summary>
        /// Both constructors pass the same two fixed numbers to JmMouse.
        /// TM230GDongle.ConnectablePid lists the second one, 4359.
        /// </summary>
        public TM230G() : base(9741, 4359)
        {
        }

        public TM230G(object deviceObj) : base(9741, 4359, deviceObj)
        {
        }

        public override byte Cid => 4;

        public override byte Mid => 1;

        public override byte JmDevType
        {
            get
            {
                return 2;
            }
        }

        public override string ProductName => "EM903";

        public override int SwVersion => s_swVersion;

        #region Initialize
        protected override void Initialize()
        {
            // The default profile gets its key maps, DPI levels and LED settings from
            // TM230GProfile.SetDefaultParam.
            ProfileDefalut = new TM230GProfile();

            // One image serves as both the product picture and the LED-off picture. The pack URI
            // loads it from the TM230G assembly's resources.
            ProductImage = new BitmapImage(new Uri("pack://application:,,,/TM230G;component/Images/TM230G.png"));
            ImgLedOff = new BitmapImage(new Uri("pack://application:,,,/TM230G;component/Images/TM230G.png"));

            IsSupportNotification = true;
            IsSupportResponseTime = true;

            // DPI runs from 100 to 8000 in steps of 100, which gives 80 settings. The profile's
            // default DPI list also tops out at 8000.
            SensorParam.StepDpi = 100;
            SensorParam.MinDpi = 100;
            SensorParam.MaxDpi = 8000;
        }

        public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {
            return new TM230GProfile(id, profileId, name, isOnBoard);
        }

        public override ProfileBase CreateProfile(ProfileBase profile)
        {
            return new TM230GProfile(profile);
        }

        /// <summary>
        /// Returns TgBinder, so saved profiles resolve their types in this assembly whatever
        /// assembly details were recorded.
        /// </summary>
        public override SerializationBinder newBinder()
        {
            return new TgBinder();
        }

        protected override void InitButtonLabelPosition()
        {
            // There are eight entries, one for each button index 0–7 of ButtonKeyIdArray. Each
            // second constructor argument repeats that index's key id (1–5, 10, 11, 8).
            // Left-aligned labels have LabelRect x of −15 or 0, and right-aligned ones 216 or 270.
            LabelPositions = new ButtonLablePosition[8];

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
            LabelPositions[2].LabelRect = new Rect(-15, 110, 223, 40);
            LabelPositions[2].TextPoint = new Point(15, -6);
            LabelPositions[2].BigPoint = new Point(235, -28);
            LabelPositions[2].SmallPoint = new Point(10, 12);

            // Entries 2 to 7 use three line points and entries 0 and 1 use two, so LinePoints
            // length varies per entry.
            LabelPositions[2].LinePoints = new Point[3];
            LabelPositions[2].LinePoints[0] = new Point(16, 15);
            LabelPositions[2].LinePoints[1] = new Point(170, 15);
            LabelPositions[2].LinePoints[2] = new Point(235, -20);

            LabelPositions[3] = new ButtonLablePosition(4, 4, 100, HorizontalAlignment.Left);
            LabelPositions[3].LabelRect = new Rect(0, 225, 135, 40);
            LabelPositions[3].TextPoint = new Point(0, 0);
            LabelPositions[3].BigPoint = new Point(120, -8);
            LabelPositions[3].SmallPoint = new Point(-5, 17);

            LabelPositions[3].LinePoints = new Point[3];
            LabelPositions[3].LinePoints[0] = new Point(0, 20);
            LabelPositions[3].LinePoints[1] = new Point(90, 20);
            LabelPositions[3].LinePoints[2] = new Point(125, -3);

            LabelPositions[4] = new ButtonLablePosition(5, 5, 100, HorizontalAlignment.Left);
            LabelPositions[4].LabelRect = new Rect(0, 165, 135, 40);
            LabelPositions[4].TextPoint = new Point(0, 0);
            LabelPositions[4].BigPoint = new Point(118, 0);
            LabelPositions[4].SmallPoint = new Point(-5, 17);

            LabelPositions[4].LinePoints = new Point[3];
            LabelPositions[4].LinePoints[0] = new Point(0, 20);
            LabelPositions[4].LinePoints[1] = new Point(90, 20);
            LabelPositions[4].LinePoints[2] = new Point(125, 4);

            // Index 5 is Fn + LB, so its key id is 10 rather than 6. Index 6 likewise uses 11.
            LabelPositions[5] = new ButtonLablePosition(6, 10, 100, HorizontalAlignment.Right);
            LabelPositions[5].LabelRect = new Rect(216, 80, 225, 40);
            LabelPositions[5].TextPoint = new Point(0, 25);
            LabelPositions[5].BigPoint = new Point(4, -24);
            LabelPositions[5].SmallPoint = new Point(223, 42);

            LabelPositions[5].LinePoints = new Point[3];
            LabelPositions[5].LinePoints[0] = new Point(6, -22);
            LabelPositions[5].LinePoints[1] = new Point(100, 45);
            LabelPositions[5].LinePoints[2] = new Point(223, 45);

            LabelPositions[6] = new ButtonLablePosition(7, 11, 100, HorizontalAlignment.Right);
            LabelPositions[6].LabelRect = new Rect(216, 145, 225, 40);
            LabelPositions[6].TextPoint = new Point(0, 20);
            LabelPositions[6].BigPoint = new Point(3, -38);
            LabelPositions[6].SmallPoint = new Point(223, 37);

            LabelPositions[6].LinePoints = new Point[3];
            LabelPositions[6].LinePoints[0] = new Point(6, -35);
            LabelPositions[6].LinePoints[1] = new Point(100, 40);
            LabelPositions[6].LinePoints[2] = new Point(223, 40);

            LabelPositions[7] = new ButtonLablePosition(8, 8, 100, HorizontalAlignment.Right);
            LabelPositions[7].LabelRect = new Rect(216, 205, 225, 40);
            LabelPositions[7].TextPoint = new Point(0, 20);
            LabelPositions[7].BigPoint = new Point(2, -48);
            LabelPositions[7].SmallPoint = new Point(223, 37);

            LabelPositions[7].LinePoints = new Point[3];
            LabelPositions[7].LinePoints[0] = new Point(6, -43);
            LabelPositions[7].LinePoints[1] = new Point(100, 40);
            LabelPositions[7].LinePoints[2] = new Point(223, 40);
        }
        #endregion

        #region override base method
        /// <summary>
        /// Only a reported key id of 8 is replaced, by 6. Every other id, including a reported 6,
        /// comes back unchanged, so 8 never leaves this method.
        /// </summary>
        public override int CorrectKeyId(int keyId)
        {
            if(keyId == 8) // D Key 
            {
                return 6;               // 좌측 Key 로 잘못된 정보가 들어오므로 바꿔줌
            }

            return keyId;
        }

        /// <summary>
        /// Pairs each button index 0–7 with a key id. The key ids and their order match s_keyMap
        /// and s_fnKeyMap in TM230GProfile, and GetDefaultKeyButtonParam takes the same index.
        /// </summary>
        private ButtonKeyIndex[] _buttonKeyIdArray = new ButtonKeyIndex[] 
        {
            new ButtonKeyIndex(0, 1),
            new ButtonKeyIndex(1, 2),
            new ButtonKeyIndex(2, 3),
            new ButtonKeyIndex(3, 4),
            new ButtonKeyIndex(4, 5),
            new ButtonKeyIndex(5, 10),  //fn + LB
            new ButtonKeyIndex(6, 11),  //fn + RB
            new ButtonKeyIndex(7, 8) 
        };

        public override ButtonKeyIndex[] ButtonKeyIdArray => _buttonKeyIdArray;
        #endregion override base method
	
        /// <summary>
        /// Exposes a 1 to 40 range as doubles, and the float literals widen to double exactly.
        /// </summary>
        public double MinSleepTime => 1f;
        public double MaxSleepTime => 40f;

        /// <summary>
        /// Forwards to the HID device's LED sleep call and returns its bool result, with profileId
        /// and time2sleep passed through as given.
        /// </summary>
        public override bool SetBatteryTimeToSleep(byte profileId, int time2sleep)
        {
            return HidDevice.SetLedTimeToSleep(profileId, time2sleep);
        }
    }
}
