/*
 * Defines one mouse model on top of TgMouse, BelteTor's mouse base class, and exposes the DPI,
 * report-rate and battery members of that base through the IDpi and IBattery interfaces by
 * forwarding each call unchanged. Static state is built once per process from the executing
 * assembly: a packed software version number and a default profile. Every profile made by
 * CreateProfile(id, ...) copies its function settings from that default. The class also supplies
 * the product image, a five-entry HID key table and the on-screen positions of the button labels.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace BelteTor
{
    /// <summary>
    /// IGesture is listed but no member here names it, so any members it needs come from TgMouse.
    /// </summary>
    public class TM228 : TgMouse, IDpi,IBattery,IGesture
    {
        /// <summary>
        /// Public and static, so every instance and the two static fields below read the same
        /// assembly.
        /// </summary>
        public static Assembly Assembly = Assembly.GetExecutingAssembly();

        private static Version s_version = Assembly.GetName().Version;
        private static int s_swVersion = s_version.Major << 24 | s_version.Minor << 16 | s_version.Build << 8 | s_version.Revision;
        /// <summary>
        /// A single default profile shared by all instances, and CreateProfile copies from it. The
        /// ProfileDefalut setter replaces it for every instance, so profiles created afterwards
        /// copy the new one.
        /// </summary>
        private static ProfileBase s_profileDefault = new TgDpiMouseProfile(Assembly);

        /// <summary>
        /// These explicit interface members only forward to the same-named base members. They can
        /// be reached only through an IDpi or IBattery reference and add no logic of their own.
        /// </summary>
        SensorParameter IDpi.SensorParam { get => base.SensorParam; set => base.SensorParam = value; }
        bool IDpi.GetSensorDpi(byte profileId, byte sensorId, ref byte activeStage, ref List<int> dpiList) =>
            base.GetSensorDpi(profileId, sensorId, ref activeStage, ref dpiList);
        bool IDpi.GetReportRate(byte profileId, ref byte speed, ref byte rate) =>
            base.GetReportRate(profileId, ref speed, ref rate);
        bool IDpi.SetSensorDpi(byte profileId, byte activeStage, List<int> dpiLlist, int dpiCount, bool isCustom = true) =>
                base.SetSensorDpi(profileId, activeStage, dpiLlist, dpiCount, isCustom);
        bool IDpi.SaveSensorDpiParam(byte activeStage, List<int> dpiList, int dpiCount) =>
            base.SaveSensorDpiParam(activeStage, dpiList, dpiCount);
        bool IDpi.SaveReportrateParam(byte usb_speed, byte rate) =>
                base.SaveReportrateParam(usb_speed, rate);


        /// <summary>
        /// Forwards the base queue itself, so callers of the interface and the base class share one
        /// queue.
        /// </summary>
        Queue<bool> IDpi.IsTemporaryDpi { get => base.IsTemporaryDpi; set => base.IsTemporaryDpi = value; }
        byte IBattery.BatteryLevel { get => base.BatteryLevel; set => base.BatteryLevel = value; }
        byte IBattery.BatteryStatus { get => base.BatteryStatus; set => base.BatteryStatus = value; }

        /// <summary>
        /// Five fixed key entries, each an integer, a false flag and a hex code. HidKeyMap returns
        /// this array itself, so a caller that edits an element changes this instance's map.
        /// </summary>
        private HidKeyParameter[] _hidKeyMap = new HidKeyParameter[]
        {
            new HidKeyParameter( 7, false, 0x61 ),
            new HidKeyParameter( 9, false, 0x67 ),
            new HidKeyParameter( 10, false, 0x68 ),
            new HidKeyParameter( 11, false, 0x69 ),
            new HidKeyParameter( 12, false, 0x6A )
        };

        /// <summary>
        /// Both constructors pass the same two fixed values to the base. The second one also
        /// forwards a device object.
        /// </summary>
        public TM228() : base(0x260d, 0x1111) { }
        public TM228(object deviceObject) : base(0x260d, 0x1111, deviceObject) { }

        public override string ProductName => "M20";
        public override int SwVersion => s_swVersion;
        /// <summary>
        /// The property name is spelled as it stands. The setter writes the static field, so the
        /// change affects all instances, not just this one.
        /// </summary>
        public override ProfileBase ProfileDefalut { get => s_profileDefault; set => s_profileDefault = value; }

        protected override void Initialize()
        {
            // A pack URI that loads Images/TM228.png as a resource of the TM228 assembly.
            ProductImage = new BitmapImage(new Uri(@"pack://application:,,,/TM228;component/Images/TM228.png"));
        }
        public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {
            var p = new TgDpiMouseProfile(id, profileId, name, isOnBoard);
            // Copies the function settings from the shared default, so a new profile starts with
            // the same settings as the current default.
            p.CopyFunctionParam(s_profileDefault);
            return p;
        }
        /// <summary>
        /// This overload builds from the given profile and does not copy from the shared default.
        /// </summary>
        public override ProfileBase CreateProfile(ProfileBase profile) => new TgDpiMouseProfile(profile);

        public override HidKeyParameter[] HidKeyMap => _hidKeyMap;

        protected override void InitButtonLabelPosition()
        {
            // Twelve entries, indices 0 to 11. The first two constructor arguments are (1,1),
            // (2,2), (3,3), (4,10), (5,11), (6,5), (7,4), (8,9), (10,16), (11,17), (12,18) and
            // (13,19), so the second number does not follow the index.
            LabelPositions = new ButtonLablePosition[12];
            LabelPositions[0] = new ButtonLablePosition( 1, 1, 120, HorizontalAlignment.Left);
            LabelPositions[0].LabelRect = new Rect(-15, 20, 130, 40);
            // Left-aligned entries put the text at x 15, and right-aligned ones put it at x 0.
            LabelPositions[0].TextPoint = new Point(15, 25);
            LabelPositions[0].BigPoint = new Point(170, 40);
            LabelPositions[0].SmallPoint = new Point(10, 42);
            // Entries 0 and 1 draw a two-point horizontal line. Entries 2 to 7 use three points,
            // so the line bends toward BigPoint.
            LabelPositions[0].LinePoints = new Point[2];
            LabelPositions[0].LinePoints[0] = new Point(16, 45);
            LabelPositions[0].LinePoints[1] = new Point(170, 45);

            LabelPositions[1] = new ButtonLablePosition( 2, 2, 120, HorizontalAlignment.Right);
            LabelPositions[1].LabelRect = new Rect(270, 20, 170, 40);
            LabelPositions[1].TextPoint = new Point(0, 25);
            LabelPositions[1].BigPoint = new Point(5, 40);
            LabelPositions[1].SmallPoint = new Point(170, 42);
            LabelPositions[1].LinePoints = new Point[2];
            LabelPositions[1].LinePoints[0] = new Point(7, 45);
            LabelPositions[1].LinePoints[1] = new Point(170, 45);

            LabelPositions[2] = new ButtonLablePosition( 3, 3, 100, HorizontalAlignment.Left);
            // The width 242-19 evaluates to 223, the same value as the x of the last line point of
            // entries 3 and 4.
            LabelPositions[2].LabelRect = new Rect(-15, 105, 242-19, 40);
            LabelPositions[2].TextPoint = new Point(15, -1);
            LabelPositions[2].BigPoint = new Point(235, -17);
            LabelPositions[2].SmallPoint = new Point(10, 17);
            LabelPositions[2].LinePoints = new Point[3];
            LabelPositions[2].LinePoints[0] = new Point(16, 20);
            LabelPositions[2].LinePoints[1] = new Point(170, 20);
            LabelPositions[2].LinePoints[2] = new Point(235, -10);

            LabelPositions[3] = new ButtonLablePosition( 4, 10, 90, HorizontalAlignment.Right);
            LabelPositions[3].LabelRect = new Rect(216, 80, 225, 40);
            LabelPositions[3].TextPoint = new Point(0, 25);
            LabelPositions[3].BigPoint = new Point(4, -22);
            // 45-3 puts SmallPoint 3 units above this entry's line at y 45. Entry 4 does the same
            // with 40-3 against its line at y 40.
            LabelPositions[3].SmallPoint = new Point(223, 45-3);
            LabelPositions[3].LinePoints = new Point[3];
            LabelPositions[3].LinePoints[0] = new Point(6, -20);
            LabelPositions[3].LinePoints[1] = new Point(100, 45);
            LabelPositions[3].LinePoints[2] = new Point(223, 45);

            LabelPositions[4] = new ButtonLablePosition( 5, 11, 90, HorizontalAlignment.Right);
            LabelPositions[4].LabelRect = new Rect(216, 145, 225, 40);
            LabelPositions[4].TextPoint = new Point(0, 20);
            LabelPositions[4].BigPoint = new Point(4, -24);
            LabelPositions[4].SmallPoint = new Point(223, 40-3);
            LabelPositions[4].LinePoints = new Point[3];
            LabelPositions[4].LinePoints[0] = new Point(6, -20);
            LabelPositions[4].LinePoints[1] = new Point(100, 40);
            LabelPositions[4].LinePoints[2] = new Point(223, 40);

            LabelPositions[5] = new ButtonLablePosition( 6, 5, 100, HorizontalAlignment.Left);
            LabelPositions[5].LabelRect = new Rect(-15, 235, 128, 40);
            LabelPositions[5].TextPoint = new Point(15, -10);
            LabelPositions[5].BigPoint = new Point(132, -42);
            LabelPositions[5].SmallPoint = new Point(10, 7);
            LabelPositions[5].LinePoints = new Point[3];
            LabelPositions[5].LinePoints[0] = new Point(16, 10);
            LabelPositions[5].LinePoints[1] = new Point(90, 10);
            LabelPositions[5].LinePoints[2] = new Point(137, -40);
            LabelPositions[6] = new ButtonLablePosition( 7, 4, 100, HorizontalAlignment.Left);
            LabelPositions[6].LabelRect = new Rect(-15, 295, 140, 40);
            LabelPositions[6].TextPoint = new Point(15, -10);
            LabelPositions[6].BigPoint = new Point(133, -55);
            LabelPositions[6].SmallPoint = new Point(10, 7);
            LabelPositions[6].LinePoints = new Point[3];
            LabelPositions[6].LinePoints[0] = new Point(16, 10);
            LabelPositions[6].LinePoints[1] = new Point(100, 10);
            LabelPositions[6].LinePoints[2] = new Point(138, -53);

            LabelPositions[7] = new ButtonLablePosition( 8, 9, 85, HorizontalAlignment.Left);
            LabelPositions[7].LabelRect = new Rect(-15, 165, 140, 40);
            LabelPositions[7].TextPoint = new Point(15, -1);
            LabelPositions[7].BigPoint = new Point(158, -21);
            LabelPositions[7].SmallPoint = new Point(10, 17);
            LabelPositions[7].LinePoints = new Point[3];
            LabelPositions[7].LinePoints[0] = new Point(16, 20);
            LabelPositions[7].LinePoints[1] = new Point(110, 20);
            LabelPositions[7].LinePoints[2] = new Point(160, -15);

            // Entries 8 to 11 set only LabelRect, all with the same rectangle. TextPoint,
            // BigPoint, SmallPoint and LinePoints stay at whatever the ButtonLablePosition
            // constructor leaves.
            LabelPositions[8] = new ButtonLablePosition(10, 16, 100, HorizontalAlignment.Left);
            LabelPositions[8].LabelRect = new Rect(-15, 179, 140, 40);
            LabelPositions[9] = new ButtonLablePosition(11,17, 100, HorizontalAlignment.Left);
            LabelPositions[9].LabelRect = new Rect(-15, 179, 140, 40);
            LabelPositions[10] = new ButtonLablePosition(12,18, 100, HorizontalAlignment.Left);
            LabelPositions[10].LabelRect = new Rect(-15, 179, 140, 40);
            LabelPositions[11] = new ButtonLablePosition(13,19, 100, HorizontalAlignment.Left);
            LabelPositions[11].LabelRect = new Rect(-15, 179, 140, 40);

        }

        /// <summary>
        /// Fixed bounds of 3 and 30, returned as constants on every read.
        /// </summary>
        public double MinSleepTime => 3;
        public double MaxSleepTime => 30;




    
    }
}
