/*
 * Describes one mouse model on top of TgMouse. It packs the assembly version into a single number
 * and keeps one static default profile that every new profile copies its function settings from.
 * Initialize loads the product images from this assembly's resources and sets the joined keys. The
 * button label layout places twelve labels around the product picture, and CheckButtonLabelParams
 * greys out three of them or restores them from the current profile's button functions. The LED,
 * sensor and calibration members expose their backing fields, and the IDpi members forward to the
 * TgMouse base.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Reflection;

namespace BelteTor
{
    public class TM265UHT : TgMouse, IDpi, IGesture
    {
        /// <summary>
        /// Static initializers run in textual order, so this must stay above s_version and
        /// s_profileDefault; if it moved below them, both would read it while it is still null.
        /// </summary>
        public static Assembly Assembly = Assembly.GetExecutingAssembly();
        private static Version s_version = Assembly.GetName().Version;
        private static int s_swVersion = (s_version.Major << 24) | (s_version.Minor << 16) | (s_version.Build << 8) | s_version.Revision;
        /// <summary>
        /// Shared by all instances of this class; the ProfileDefalut setter replaces it for every
        /// later CreateProfile call.
        /// </summary>
        private static ProfileBase s_profileDefault = new TgLedDpiMouseProfile(Assembly);

        public override int SwVersion => s_swVersion;
        public override bool IsJxFirmware => false;

        public override string ProductName
        {
            get
            {
                return "EM950 MAX";
            }
        }

        private HidKeyParameter[] _hidKeyMap;
        private List<byte> _ledRegionType;
        private LedEffectIndex[] _avsEffect;
        private byte[] _brightnessLevel;
        private readonly List<string[,]> _pathData;
        private List<Effect> _pathEffect;
        private List<byte[]> _ledEffectOrder;
        private const int VA1 = 20;
        private const int VA2 = 150;
        private List<Color[]> _waveColorTabel;
        private int _sensorCalibritionSelectedId;
        private string _sensorParameterPath;
        private List<CalibrationParam> _calibrationParams;

        public override ProfileBase ProfileDefalut
        {
            get => s_profileDefault;
            set => s_profileDefault = value;
        }

        protected override void Initialize()
        {
            // Pack URIs load these bitmaps from the TM265UHT assembly's embedded resources, so the
            // image files must be built into that assembly.
            ProductImage = new BitmapImage(new Uri("pack://application:,,,/TM265UHT;component/Images/TM265U.png"));
            ImgLedOff = new BitmapImage(new Uri("pack://application:,,,/TM265UHT;component/Images/TM265U_Led_Off.png"));
            ImgMask = new BitmapImage(new Uri("pack://application:,,,/TM265UHT;component/Images/TM265U_Mask.png"));

            //Support Mouse Notification
            IsSupportNotification = true;

            //Join two buttons key
            SetKeyString(14, 212);   //page + Btn_Leftside
            SetKeyString(9, 213);   //page + Btn_Rightside
        }

        /// <summary>
        /// A new profile starts from its identity arguments and then takes its function parameters
        /// from the shared default profile, so it matches whatever default is set at that moment.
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

        protected override void InitButtonLabelPosition()
        {
            // Entry i describes key number i+1, and the constructor's first argument is that key
            // number. The second argument matches it for keys 1 to 5 but differs from key 6 on
            // (6→10, 7→11, 8→9, 9→16 up to 12→19). The array size must stay at 12 to match the
            // entries filled below.
            LabelPositions = new ButtonLablePosition[12];
            //Key.1: Left
            LabelPositions[0] = new ButtonLablePosition(1, 1, 100, HorizontalAlignment.Left);
            LabelPositions[0].LabelRect = new Rect(-15, 20, 130, 40);
            LabelPositions[0].TextPoint = new Point(15, 25);
            LabelPositions[0].BigPoint = new Point(180, 40);
            LabelPositions[0].SmallPoint = new Point(10, 42);
            // Two line points draw one straight segment from the label to the button; the
            // three-point entries add a bend.
            LabelPositions[0].LinePoints = new Point[2];
            LabelPositions[0].LinePoints[0] = new Point(16, 45); //90%處
            LabelPositions[0].LinePoints[1] = new Point(180, 45);

            //Key.2: Right
            LabelPositions[1] = new ButtonLablePosition(2, 2, 100, HorizontalAlignment.Right);
            LabelPositions[1].LabelRect = new Rect(270, 20, 170, 40);
            LabelPositions[1].TextPoint = new Point(0, 25);
            LabelPositions[1].BigPoint = new Point(-5, 40);
            LabelPositions[1].SmallPoint = new Point(170, 42);
            LabelPositions[1].LinePoints = new Point[2];
            LabelPositions[1].LinePoints[0] = new Point(2, 45); //90%處
            LabelPositions[1].LinePoints[1] = new Point(170, 45);

            //Key.3: Scroll Wheel Click
            LabelPositions[2] = new ButtonLablePosition(3, 3, 100, HorizontalAlignment.Left);
            LabelPositions[2].LabelRect = new Rect(-15, 110, 223, 40);
            LabelPositions[2].TextPoint = new Point(15, -6);
            LabelPositions[2].BigPoint = new Point(235, -14);
            LabelPositions[2].SmallPoint = new Point(10, 12);
            LabelPositions[2].LinePoints = new Point[3];
            LabelPositions[2].LinePoints[0] = new Point(16, 15);
            LabelPositions[2].LinePoints[1] = new Point(170, 15);
            LabelPositions[2].LinePoints[2] = new Point(235, -7);

            //Key.4: PageDown
            LabelPositions[3] = new ButtonLablePosition(4, 4, 100, HorizontalAlignment.Left);
            LabelPositions[3].LabelRect = new Rect(0, 225, 135, 40);
            LabelPositions[3].TextPoint = new Point(0, 0);
            LabelPositions[3].BigPoint = new Point(120, 15);
            LabelPositions[3].SmallPoint = new Point(-5, 17);
            LabelPositions[3].LinePoints = new Point[3];
            LabelPositions[3].LinePoints[0] = new Point(0, 20);
            LabelPositions[3].LinePoints[1] = new Point(90, 20);
            LabelPositions[3].LinePoints[2] = new Point(120, 20);

            //Key.5: PageUp
            LabelPositions[4] = new ButtonLablePosition(5, 5, 100, HorizontalAlignment.Left);
            LabelPositions[4].LabelRect = new Rect(0, 165, 135, 40);
            LabelPositions[4].TextPoint = new Point(0, 0);
            LabelPositions[4].BigPoint = new Point(115, 15);
            LabelPositions[4].SmallPoint = new Point(-5, 17);
            LabelPositions[4].LinePoints = new Point[3];
            LabelPositions[4].LinePoints[0] = new Point(0, 20);
            LabelPositions[4].LinePoints[1] = new Point(90, 20);
            LabelPositions[4].LinePoints[2] = new Point(120, 20);

            //Key.6: LeftSideButton
            LabelPositions[5] = new ButtonLablePosition(6, 10, 100, HorizontalAlignment.Right);
            LabelPositions[5].LabelRect = new Rect(216, 80, 225, 40);
            LabelPositions[5].TextPoint = new Point(0, 25);
            LabelPositions[5].BigPoint = new Point(4, -14);
            LabelPositions[5].SmallPoint = new Point(223, 42);
            LabelPositions[5].LinePoints = new Point[3];
            LabelPositions[5].LinePoints[0] = new Point(6, -11); //93%處
            LabelPositions[5].LinePoints[1] = new Point(100, 45);
            LabelPositions[5].LinePoints[2] = new Point(223, 45);

            //Key.7: RightSideButton
            LabelPositions[6] = new ButtonLablePosition(7, 11, 100, HorizontalAlignment.Right);
            LabelPositions[6].LabelRect = new Rect(216, 145, 225, 40);
            LabelPositions[6].TextPoint = new Point(0, 20);
            LabelPositions[6].BigPoint = new Point(3, -20);
            LabelPositions[6].SmallPoint = new Point(223, 37);
            LabelPositions[6].LinePoints = new Point[3];
            LabelPositions[6].LinePoints[0] = new Point(6, -16);
            LabelPositions[6].LinePoints[1] = new Point(100, 40);
            LabelPositions[6].LinePoints[2] = new Point(223, 40);

            //Key.8: Forward
            LabelPositions[7] = new ButtonLablePosition(8, 9, 100, HorizontalAlignment.Left);
            LabelPositions[7].LabelRect = new Rect(0, 285, 135, 40);
            LabelPositions[7].TextPoint = new Point(0, 0);
            LabelPositions[7].BigPoint = new Point(150, -75);
            LabelPositions[7].SmallPoint = new Point(-5, 17);
            LabelPositions[7].LinePoints = new Point[3];
            LabelPositions[7].LinePoints[0] = new Point(0, 20);
            LabelPositions[7].LinePoints[1] = new Point(120, 20);
            LabelPositions[7].LinePoints[2] = new Point(155, -70);


            //Key.9: Empty Label 
            LabelPositions[8] = new ButtonLablePosition(9, 16, 100, HorizontalAlignment.Left);
            // Keys 9 to 12 set only a LabelRect, all with the same rectangle, and get no text,
            // marker or line points.
            LabelPositions[8].LabelRect = new Rect(-15, 179, 140, 40);

            //Key.10: LanberioMode
            LabelPositions[9] = new ButtonLablePosition(10, 17, 100, HorizontalAlignment.Left);
            LabelPositions[9].LabelRect = new Rect(-15, 179, 140, 40);

            //Key.11: Fnkey
            LabelPositions[10] = new ButtonLablePosition(11, 18, 100, HorizontalAlignment.Left);
            LabelPositions[10].LabelRect = new Rect(-15, 179, 140, 40);

            //Key.12: Back
            LabelPositions[11] = new ButtonLablePosition(12, 19, 100, HorizontalAlignment.Left);
            LabelPositions[11].LabelRect = new Rect(-15, 179, 140, 40);
        }

        /// <summary>
        /// Scans the current profile for HidKey functions whose first data byte is the Lanberio
        /// modifier. It then greys out or restores scroll click and both side buttons in the
        /// function label list.
        /// </summary>
        public override void CheckButtonLabelParams()
        {
            int dareMouserCount = 0;
            bool isPageLeftSie = false;
            // Counts every HidKey function whose first data byte is the Lanberio modifier and
            // records whether key 14 is one of them; Data must hold at least one byte for such
            // entries.
            foreach (ProfileKeyButtonParam param in CurrentProfile.ButtonsParam)
            {
                if (param.FunctionId == (int)eFunctionIdx.HidKey &&
                    param.Data[0] == (byte)eModifierKey.Lanberio) //If data[0]==77, it is CMD for Lanberio
                {
                    dareMouserCount++;
                    if (param.KeyId == 14) //Key15 = PAGE + LEftside
                    {
                        isPageLeftSie = true;
                    }
                }
            }

            // The three labels are disabled only when key 14 is the sole Lanberio key. With two
            // Lanberio keys, or with one on a key other than 14, the else branch runs and
            // re-enables them.
            if (dareMouserCount == 1 && isPageLeftSie) //判斷裡面只有一個功能鍵是設定回來的
            {
                //Disable Some Buttons
                for (int i = 0; i < ListFnLabelParams.Count; i++)
                {
                    //disable the functional key
                    if (ListFnLabelParams[i].KeyId == (byte)ButtonLabeEnum.ScrollWheelCilck || //Key 3
                        ListFnLabelParams[i].KeyId == (byte)ButtonLabeEnum.LeftSideButton ||   //KEY 10
                        ListFnLabelParams[i].KeyId == (byte)ButtonLabeEnum.RightSideButton)    //KEY 11
                    {
                        ListFnLabelParams[i].IsEnabled = false;
                        string tmpString = ListFnLabelParams[i].Content;
                        // The localized string 179 is put in parentheses before the original label
                        // text, giving "(text)Label"; the else branch removes exactly this prefix.
                        ListFnLabelParams[i].Content = string.Format("({1}){0}", tmpString, GetLanguageString(179));  //Not available when shift function is set
                    }
                }
            }
            else
            {
                for (int i = 0; i < ListFnLabelParams.Count; i++)
                {
                    if (ListFnLabelParams[i].KeyId == (byte)ButtonLabeEnum.ScrollWheelCilck ||
                        ListFnLabelParams[i].KeyId == (byte)ButtonLabeEnum.LeftSideButton ||
                        ListFnLabelParams[i].KeyId == (byte)ButtonLabeEnum.RightSideButton)
                    {
                        ListFnLabelParams[i].IsEnabled = true;
                        // Removes every occurrence of the parenthesized string 179 and leaves
                        // labels that never had it unchanged.
                        string tmpString = ListFnLabelParams[i].Content.Replace(string.Format("({0})", GetLanguageString(179)), "");
                        ListFnLabelParams[i].Content = string.Format("{0}", tmpString);
                    }
                }
            }
        }

        /// <summary>
        ///  Led
        /// </summary>
        public override List<byte> LedRegionType
        {
            get { return _ledRegionType; }
            set
            {
                _ledRegionType = value;
            }
        }

        /// <summary>
        ///  AVS
        /// </summary>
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

        private AudiovisualDataParam _audioParam
        {
            get
            {
                // Builds a new object on each read, with the arguments 6, VA1 (20) and 0.85.
                return new AudiovisualDataParam(6, VA1, 0.85f);
            }
        }

        public override AudiovisualDataParam AudioParam
        {
            get
            {
                return _audioParam;
            }
        }

        // IDpi implementation
        SensorParameter IDpi.SensorParam {
            // The IDpi members are implemented explicitly and pass straight through to the TgMouse
            // base members of the same name, so calls made through the interface and through the
            // base class share one state.
            get => base.SensorParam;
            set => base.SensorParam = value;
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
        bool IDpi.SaveSensorDpiParam(byte activeStage, List<int> dpiList, int dpiCount)
        {
            return base.SaveSensorDpiParam(activeStage, dpiList, dpiCount);
        }
        bool IDpi.SaveReportrateParam(byte usb_speed, byte rate)
        {
            return base.SaveReportrateParam(usb_speed, rate);
        }
        Queue<bool> IDpi.IsTemporaryDpi {
            get => base.IsTemporaryDpi;
            set => base.IsTemporaryDpi = value;
        }

        /// <summary>
        /// Fixed values returned to callers, with no backing field.
        /// </summary>
        public int ParamLength { get { return 3; } }

        public byte DistanceRange { get { return 2; } }

        /// <summary>
        /// Holds the selected calibration id as given by callers, with no range check.
        /// </summary>
        public int SensorCalibritionSelectedId
        {
            get
            {
                return _sensorCalibritionSelectedId;
            }
            set
            {
                _sensorCalibritionSelectedId = value;
            }
        }

        /// <summary>
        /// 取得校正檔的路徑
        /// </summary>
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
    }
}
