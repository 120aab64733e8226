/*
 * Describes one mouse model to the rest of the program: its product identity, the images and
 * button-label layout used to draw it, and the data its profiles and LED settings read through
 * overridden properties. New profiles start from one static default profile that all instances
 * share. CheckButtonLabelParams reads the current profile's button assignments and enables or
 * disables three labels to match. A wireless subclass adds a receiver name, a receiver path and
 * its own speed table. A separate receiver class reports its own name and the single product id it
 * can pair with.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Reflection;

namespace BelteTor
{
    public partial class TM275FKR : TgMouse, IDpi, ILedTg, ILed, IGesture, ISensorCalibrateV2, ISensorCalibrate, ISensor, IBattery
    {
        /// <summary>
        /// The executing assembly is the source of both the version number and the profile default,
        /// so these values follow the built assembly.
        /// </summary>
        public static Assembly Assembly = System.Reflection.Assembly.GetExecutingAssembly();
        static Version s_version = Assembly.GetName().Version;
        static int s_swVersion = (s_version.Major << 24) | (s_version.Minor << 16) | (s_version.Build << 8) | s_version.Revision;
        /// <summary>
        /// Static, so every instance and every CreateProfile call shares this one default until the
        /// ProfileDefalut setter replaces it.
        /// </summary>
        static ProfileBase s_profileDefault = new TgLedDpiMouseProfile(Assembly);

        HidKeyParameter[] _hidKeyMap;
        List<byte> _ledRegionType;
        LedEffectIndex[] _avsEffect;
        byte[] _brightnessLevel;
        readonly List<string[,]> _pathData;
        readonly List<string[,]> _pathDataSide;
        List<Effect> _pathEffect;
        List<byte[]> _ledEffectOrder;
        /// <summary>
        /// VA1 is the second argument of the audiovisual parameter built in _audioParam.
        /// </summary>
        const int VA1 = 20;
        const int VA2 = 150;
        List<Color[]> _waveColorTabel;
        int _sensorCalibritionSelectedId;
        private string _sensorParameterPath;
        private List<CalibrationParam> _calibrationParams;

        public byte GlassFlag { get; set; }

        /// <summary>
        /// The mouse answers as 0x260D/0x1169 by cable and through its receiver, which lists 0x1169.
        /// </summary>
        public TM275FKR() : base(0x260D, 0x1169) { }
        /// <summary>
        /// Passes the same id pair as the parameterless constructor, plus the device object handed
        /// to the base.
        /// </summary>
        public TM275FKR(object deviceObject) : base(0x260D, 0x1169, deviceObject) { }

        /// <summary>
        /// Loads the product, LED-off and mask images from pack URIs in the TM275F assembly, then
        /// turns off notification support for this model.
        /// </summary>
        protected override void Initialize()
        {
            ProductImage = new BitmapImage(new Uri("pack://application:,,,/TM275F;component/Images/TM275F.png"));
            ImgLedOff = new BitmapImage(new Uri("pack://application:,,,/TM275F;component/Images/TM275F_LED_OFF.png"));
            ImgMask = new BitmapImage(new Uri("pack://application:,,,/TM275F;component/Images/TM275F_MASK.png"));

            IsSupportNotification = false;
        }

        /// <summary>
        /// Reads and writes the static s_profileDefault, so a set here changes the starting point
        /// for profiles created afterwards by every instance.
        /// </summary>
        public override ProfileBase ProfileDefalut
        {
            get { return s_profileDefault; }
            set { s_profileDefault = value; }
        }

        public override string ProductName
        {
            get { return "A950 AIR"; }
        }

        public override string FwProductName
        {
            get { return "A950 AIR KR"; }
        }

        public override int SwVersion
        {
            get { return s_swVersion; }
        }

        /// <summary>
        /// The new profile copies its function parameters from the shared default, so it starts
        /// with the default settings rather than empty ones.
        /// </summary>
        public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {
            ProfileBase profile = new TgLedDpiMouseProfile(id, profileId, name, isOnBoard);
            profile.CopyFunctionParam(s_profileDefault);
            return profile;
        }

        /// <summary>
        /// Builds a TgLedDpiMouseProfile from an existing profile instead of from the default.
        /// </summary>
        public override ProfileBase CreateProfile(ProfileBase profile)
        {
            return new TgLedDpiMouseProfile(profile);
        }

        public override HidKeyParameter[] HidKeyMap
        {
            get { return _hidKeyMap; }
        }

        /// <summary>
        /// Builds twelve label positions. The first eight get a label box, text point, two anchor
        /// points and a leader line of two or three points. The last four get only a label box, all
        /// at the same rectangle (-15, 179, 140, 40). The second constructor argument of entries 2,
        /// 3 and 4 is 3, 10 and 11, the same key ids that CheckButtonLabelParams enables and
        /// disables.
        /// </summary>
        protected override void InitButtonLabelPosition()
        {
            LabelPositions = new ButtonLablePosition[12];
            LabelPositions[0] = new ButtonLablePosition(1, 1, 120, HorizontalAlignment.Left); //버튼1
            LabelPositions[0].LabelRect = new Rect(-15, 20, 130, 40);
            LabelPositions[0].TextPoint = new Point(15, 25);
            LabelPositions[0].BigPoint = new Point(170, 50);
            LabelPositions[0].SmallPoint = new Point(10, 42);
            LabelPositions[0].LinePoints = new Point[3];
            LabelPositions[0].LinePoints[0] = new Point(16, 45);
            LabelPositions[0].LinePoints[1] = new Point(130, 45);
            LabelPositions[0].LinePoints[2] = new Point(170, 54);

            LabelPositions[1] = new ButtonLablePosition(2, 2, 120, HorizontalAlignment.Right); //버튼2
            LabelPositions[1].LabelRect = new Rect(270, 20, 170, 40);
            LabelPositions[1].TextPoint = new Point(0, 25);
            LabelPositions[1].BigPoint = new Point(5, 50);
            LabelPositions[1].SmallPoint = new Point(170, 42);
            LabelPositions[1].LinePoints = new Point[3];
            LabelPositions[1].LinePoints[0] = new Point(7, 55);
            LabelPositions[1].LinePoints[1] = new Point(47, 45);
            LabelPositions[1].LinePoints[2] = new Point(170, 45);

            LabelPositions[2] = new ButtonLablePosition(3, 3, 100, HorizontalAlignment.Left); //휠 버튼
            LabelPositions[2].LabelRect = new Rect(-15, 105, 223, 40);
            LabelPositions[2].TextPoint = new Point(15, -1);
            LabelPositions[2].BigPoint = new Point(236, -2);
            LabelPositions[2].SmallPoint = new Point(10, 17);
            LabelPositions[2].LinePoints = new Point[3];
            LabelPositions[2].LinePoints[0] = new Point(16, 20);
            LabelPositions[2].LinePoints[1] = new Point(170, 20);
            LabelPositions[2].LinePoints[2] = new Point(240, 4);

            LabelPositions[3] = new ButtonLablePosition(4, 10, 90, HorizontalAlignment.Right); //프로파일
            LabelPositions[3].LabelRect = new Rect(216, 80, 225, 40);
            LabelPositions[3].TextPoint = new Point(0, 25);
            LabelPositions[3].BigPoint = new Point(6, 0);
            LabelPositions[3].SmallPoint = new Point(223, 42);
            LabelPositions[3].LinePoints = new Point[3];
            LabelPositions[3].LinePoints[0] = new Point(7, 3);
            LabelPositions[3].LinePoints[1] = new Point(100, 45);
            LabelPositions[3].LinePoints[2] = new Point(223, 45);

            LabelPositions[4] = new ButtonLablePosition(5, 11, 90, HorizontalAlignment.Right); //DPI 전환
            LabelPositions[4].LabelRect = new Rect(216, 145, 225, 40);
            LabelPositions[4].TextPoint = new Point(0, 20);
            LabelPositions[4].BigPoint = new Point(6, -18);
            LabelPositions[4].SmallPoint = new Point(223, 37);
            LabelPositions[4].LinePoints = new Point[3];
            LabelPositions[4].LinePoints[0] = new Point(7, -15);
            LabelPositions[4].LinePoints[1] = new Point(100, 40);
            LabelPositions[4].LinePoints[2] = new Point(223, 40);

            LabelPositions[5] = new ButtonLablePosition(6, 5, 85, HorizontalAlignment.Left); //버튼4
            LabelPositions[5].LabelRect = new Rect(-15, 165, 140, 40);
            LabelPositions[5].TextPoint = new Point(15, -1);
            LabelPositions[5].BigPoint = new Point(139, 15);
            LabelPositions[5].SmallPoint = new Point(10, 17);
            // Only two line points here and for the next entry, so these leader lines are
            // straight, where the entries above have a bend.
            LabelPositions[5].LinePoints = new Point[2];
            LabelPositions[5].LinePoints[0] = new Point(16, 20);
            LabelPositions[5].LinePoints[1] = new Point(141, 20);

            LabelPositions[6] = new ButtonLablePosition(7, 4, 100, HorizontalAlignment.Left); //버튼3
            LabelPositions[6].LabelRect = new Rect(-15, 235, 128, 40);
            LabelPositions[6].TextPoint = new Point(15, -10);
            LabelPositions[6].BigPoint = new Point(143, 5);
            LabelPositions[6].SmallPoint = new Point(10, 7);
            LabelPositions[6].LinePoints = new Point[2];
            LabelPositions[6].LinePoints[0] = new Point(16, 10);
            LabelPositions[6].LinePoints[1] = new Point(148, 10);

            LabelPositions[7] = new ButtonLablePosition(8, 9, 100, HorizontalAlignment.Right); //실버소프 버튼
            LabelPositions[7].LabelRect = new Rect(216, 205, 225, 40);
            LabelPositions[7].TextPoint = new Point(0, 20);
            LabelPositions[7].BigPoint = new Point(-42, 10);
            LabelPositions[7].SmallPoint = new Point(223, 37);
            LabelPositions[7].LinePoints = new Point[3];
            LabelPositions[7].LinePoints[0] = new Point(-36, 14);
            LabelPositions[7].LinePoints[1] = new Point(80, 40);
            LabelPositions[7].LinePoints[2] = new Point(223, 40);

            LabelPositions[8] = new ButtonLablePosition(10, 16, 100, HorizontalAlignment.Left); //Scroll Up
            LabelPositions[8].LabelRect = new Rect(-15, 179, 140, 40);

            LabelPositions[9] = new ButtonLablePosition(11, 17, 100, HorizontalAlignment.Left); //Scroll Down
            LabelPositions[9].LabelRect = new Rect(-15, 179, 140, 40);

            LabelPositions[10] = new ButtonLablePosition(12, 18, 100, HorizontalAlignment.Left); //Scroll Left
            LabelPositions[10].LabelRect = new Rect(-15, 179, 140, 40);

            LabelPositions[11] = new ButtonLablePosition(13, 19, 100, HorizontalAlignment.Left); //Scroll Right
            LabelPositions[11].LabelRect = new Rect(-15, 179, 140, 40);
        }

        /// <summary>
        /// Counts the buttons in the current profile whose FunctionId is 10 and whose first data
        /// byte is 77. The three labels are disabled only when exactly one such button exists and
        /// it is key 14. For example, if keys 14 and 3 both carry that function, the count is 2 and
        /// the labels stay enabled.
        /// </summary>
        public override void CheckButtonLabelParams()
        {
            int countDpiCycleOn = 0;
            bool isDpiGesture = false;
            
            foreach (ProfileKeyButtonParam key in CurrentProfile.ButtonsParam)
            {
                // Reads Data[0], so every button whose FunctionId is 10 needs at least one data
                // byte.
                if (key.FunctionId == 10 && key.Data[0] == 77)
                {
                    countDpiCycleOn++;
                    // With the count at exactly 1, a true flag means that single matching button
                    // is key 14.
                    if (key.KeyId == 14)
                    {
                        isDpiGesture = true;
                    }
                }
            }

            //DPI 전환기능이 한 버튼에 하나일 때만.
            if (countDpiCycleOn == 1 && isDpiGesture)
            {
                for (int i = 0; i < ListFnLabelParams.Count; i++)
                {
                    if (ListFnLabelParams[i].KeyId == 3 || ListFnLabelParams[i].KeyId == 10 || ListFnLabelParams[i].KeyId == 11)
                    {
                        ListFnLabelParams[i].IsEnabled = false;
                        string content = ListFnLabelParams[i].Content;
                        // Puts language string 179 in parentheses in front of the existing label
                        // text.
                        ListFnLabelParams[i].Content = string.Format("({1}){0}", content, GetLanguageString(179));
                    }
                }
            }
            else
            {
                for (int i = 0; i < ListFnLabelParams.Count; i++)
                {
                    if (ListFnLabelParams[i].KeyId == 3 || ListFnLabelParams[i].KeyId == 10 || ListFnLabelParams[i].KeyId == 11)
                    {
                        ListFnLabelParams[i].IsEnabled = true;
                        // Removes every occurrence of the parenthesised language string 179, which
                        // undoes the prefix added in the branch above.
                        string content = ListFnLabelParams[i].Content.Replace(string.Format("({0})", GetLanguageString(179)), "");
                        ListFnLabelParams[i].Content = string.Format("{0}", content);
                    }
                }
            }
        }

        /// <summary>
        /// The report id this model uses is 0x0a.
        /// </summary>
        public override int ReportId
        {
            get { return 0x0a; }
        }

        public override bool IsSupportMouseVirtualLed
        {
            get { return false; }
        }

        /// <summary>
        /// Works through the ILed view of this object and resets the dynamic LED parameters of each
        /// region in its RegionList. It returns true whatever the regions contain.
        /// </summary>
        public override bool TurnAllLedOff()
        {
            ILed mouse = this;
            for (int i = 0; i < mouse.RegionList.Count; i++)
            {
                mouse.RegionList[i].InitLedDynamicParam();
            }
            return true;
        }

        /// <summary>
        /// Resets only the given region, and returns true.
        /// </summary>
        public override bool TurnLedOff(TgLedRegion region)
        {
            region.InitLedDynamicParam();
            return true;
        }

        /// <summary>
        /// Returns true without using the region, matrix or size arguments.
        /// </summary>
        public override bool SetHidLedFrame(byte regionId, Color[,] matrix, byte mX, byte mY)
        {
            return true;
        }

        public override List<byte> LedRegionType
        {
            get { return _ledRegionType; }
            set { _ledRegionType = value; }
        }

        public override LedEffectIndex[] AvsEffect
        {
            get { return _avsEffect; }
        }

        public override byte[] BrightnessLevel
        {
            get { return _brightnessLevel; }
        }

        public override List<string[,]> LedPathData
        {
            get { return _pathData; }
        }

        public override List<string[,]> LedPathDataSide
        {
            get { return _pathDataSide; }
        }

        public override List<Effect> PathEffect
        {
            get { return _pathEffect; }
        }

        public override List<byte[]> LedEffectOrder
        {
            get { return _ledEffectOrder; }
        }

        public override List<Color[]> WaveColorTabel
        {
            get { return _waveColorTabel; }
        }

        /// <summary>
        /// Builds a new AudiovisualDataParam on every read, from 6, VA1 (20) and 0.85f. A caller
        /// that changes the returned object therefore does not affect later reads of AudioParam.
        /// </summary>
        AudiovisualDataParam _audioParam
        {
            get { return new AudiovisualDataParam(6, VA1, 0.85f); }
        }

        public override AudiovisualDataParam AudioParam
        {
            get { return _audioParam; }
        }
        /// <summary>
        /// Fixed at 3 for this model.
        /// </summary>
        public int ParamLength
        {
            get { return 3; }
        }
        /// <summary>
        /// Fixed at 2 for this model.
        /// </summary>
        public byte DistanceRange
        {
            get { return 2; }
        }

        #region Calibration
        /// <summary>
        /// Stores whichever calibration id a caller sets; nothing in this class checks it against
        /// CalibrationParams.
        /// </summary>
        public int SensorCalibritionSelectedId
        {
            get { return _sensorCalibritionSelectedId; }
            set { _sensorCalibritionSelectedId = value; }
        }

        public string SensorParameterPath
        {
            get { return _sensorParameterPath; }
            set { _sensorParameterPath = value; }
        }

        public List<CalibrationParam> CalibrationParams
        {
            get { return _calibrationParams; }
            set { _calibrationParams = value; }
        }
        #endregion Calibration

        /// <summary>
        /// Together with MaxSleepTime, this fixes the allowed sleep time range at 3.0 to 30.0.
        /// </summary>
        public double MinSleepTime
        {
            get { return 3.0; }
        }

        public double MaxSleepTime
        {
            get { return 30.0; }
        }

        Dictionary<int, int> _dictHighSpeed;

        public override Dictionary<int, int> DictHighSpeed
        {
            // Returns the base class's own private table; the wireless subclass overrides this
            // property with a table it fills itself.
            get { return _dictHighSpeed; }
        }

        /// <summary>
        /// Always true for this model and, because it is not overridden, for the wireless subclass
        /// too.
        /// </summary>
        public override bool IsHighSpeedDongle { get => true; }

        public override string FwUpdateTool
        {
            get { return "LANBERIO_Device_FirmwareUpdater_Hs.exe"; }
        }
    }

    /// <summary>
    /// Same mouse reached without a cable, with the INearLink and IWireless interfaces added. It
    /// keeps the receiver name and path, and supplies its own speed table through the DictHighSpeed
    /// override.
    /// </summary>
    public class TM275FKRWL : TM275FKR, INearLink, IWireless
    {
        /// <summary>
        /// A separate field from the private one in the base class. Each value is 8000 divided by
        /// its key: 2 gives 4000, 16 gives 500 and 64 gives 125.
        /// </summary>
        Dictionary<int, int> _dictHighSpeed = new Dictionary<int, int>
        {
            { 2, 4000 },
            { 4, 2000 },
            { 8, 1000 },
            { 16, 500 },
            { 64, 125 }
        };
        string _dongleName;
        string _donglePath;

        /// <summary>
        /// Goes through the base parameterless constructor, so the wireless device gets the same id
        /// pair as the cabled one.
        /// </summary>
        public TM275FKRWL()
        {
        }

        public TM275FKRWL(object obj)
            : base(obj)
        {
        }

        /// <summary>
        /// A plain stored value; this class only keeps what a caller sets.
        /// </summary>
        public string DongleName
        {
            get { return _dongleName; }
            set { _dongleName = value; }
        }

        public string DonglePath
        {
            get { return _donglePath; }
            set { _donglePath = value; }
        }

        /// <summary>
        /// Overrides the base property so callers get the five-entry table above, even through a
        /// TM275FKR reference.
        /// </summary>
        public override Dictionary<int, int> DictHighSpeed { get { return _dictHighSpeed; } }
    }

    /// <summary>
    /// Receiver for this mouse. It is built on TgCommonDongle1131 and overrides only its name,
    /// updater tool, software version and pairable product ids.
    /// </summary>
    public class TM275FKRDongle : TgCommonDongle1131
    {
        /// <summary>
        /// This class and the mouse classes use the same executing assembly, so s_swVersion here
        /// packs the same version number as in TM275FKR.
        /// </summary>
        public static Assembly Assembly = System.Reflection.Assembly.GetExecutingAssembly();
        static Version s_version = Assembly.GetName().Version;
        static int s_swVersion = (s_version.Major << 24) | (s_version.Minor << 16) | (s_version.Build << 8) | s_version.Revision;
        /// <summary>
        /// Holds only 0x1169, the product id that the mouse constructors pass to their base.
        /// </summary>
        ushort[] _connectablePid = new ushort[] { 0x1169 };

        public TM275FKRDongle() { }

        public TM275FKRDongle(object deviceObject) : base(deviceObject) { }

        public override string ProductName => "A950 Air 2.4G Receiver";

        public override string FwUpdateTool => "LANBERIO_Device_FirmwareUpdater_Hs.exe";

        public override int SwVersion => s_swVersion;

        /// <summary>
        /// Returns the same array instance on every read, so a change made to its elements by a
        /// caller is seen by all later reads.
        /// </summary>
        public override ushort[] ConnectablePid => _connectablePid;
    }
}
