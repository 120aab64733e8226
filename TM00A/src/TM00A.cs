/*
 * Connects one specific USB HID mouse model to the shared mouse framework. It supplies fixed
 * device identifiers, sensor DPI limits, screen label geometry for fourteen buttons, key-id
 * remapping, and decoding of raw per-key bytes into function ids and parameter arrays. On load,
 * GetProfilesJm reconciles the profiles stored on disk with the device's active slot, writes the
 * selected profile's buttons, fills in missing profile IDs up to MAX_MEMORY_PROFILE, and
 * republishes ObscProfiles and ObscProfileInfo. A profile switch saves the outgoing onboard
 * profile, activates the new slot between 200 ms pauses, then writes key buttons, then parameters,
 * then function-0x16 assignments. The IDpi and IBattery members at the end forward to same-named
 * members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Controls;
using UsbHidDevice;
using System.Collections.ObjectModel;
using System.Collections;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media.Imaging;

namespace BelteTor
{
    public class TM00A : JmMouse, IDpi, IBattery, ILiftedJm, IAngleSnapping, IRippleControl, IMutiAppShortCut
    {
        /// <summary>
        /// Both constructors pass the same pair of id values to the base, and this class adds no
        /// instance state of its own in them.
        /// </summary>
        public TM00A() : base(0x260D, 0x1271) { }

        /// <summary>
        /// Uses the same id pair as the parameterless constructor and passes obj through to the
        /// base unchanged.
        /// </summary>
        public TM00A(object obj) : base(0x260D, 0x1271, obj) { }


        private ButtonKeyIndex[] _buttonKeyIdArray;

        /// <summary>
        /// 设备ID
        /// </summary>
        public override byte Cid { get { return 10; } }
        /// <summary>
        /// 设备编码
        /// </summary>
        public override byte Mid { get { return 37; } }
        /// <summary>
        /// 设备类型,1 键盘，2 鼠标
        /// </summary>
        public override byte JmDevType { get { return 2; } }

        /// <summary>
        /// 产品名称
        /// </summary>
        public override string ProductName
        {
            get
            {
                return "LM180T";
            }
        }

        /// <summary>
        /// Returns the static s_swVersion, which packs the executing assembly's four version parts
        /// into one int (see the fields near the end of the class).
        /// </summary>
        public override int SwVersion
        {
            get { return s_swVersion; }
        }

        /// <summary>
        /// Sets up the starting defaults, images, feature flags and sensor limits. DPI runs from 50
        /// to 12000 in steps of 50, and X and Y can be set separately.
        /// </summary>
        protected override void Initialize()
        {
            // Slot 1's defaults to start with; they are rebuilt for the device's current profile
            // slot whenever the active profile changes.
            ProfileDefalut = new TM00AProfile(1);
            // The LED-off image points to the same resource as the product image.
            ProductImage = new BitmapImage(new Uri("pack://application:,,,/TM00A;component/Images/TM00A.png"));
            ImgLedOff = new BitmapImage(new Uri("pack://application:,,,/TM00A;component/Images/TM00A.png"));

            IsSupportNotification = true;
            IsSupportResponseTime = true;
            SensorParam.StepDpi = 50;
            SensorParam.MinDpi = 50;
            SensorParam.MaxDpi = 12000;
            SensorParam.IsSeparetXY = true;

            // _dpiDictionary is static, so the first instance to initialize builds the table for
            // sensor index E up to MaxDpi (12000). Every later instance reuses that table.
            if (_dpiDictionary == null)
            {
                _dpiDictionary = SensorDPIStage.GetSensorDPIStage(SensorIndex.E, (int)SensorParam.MaxDpi);
            }

            // Key 49 is the value that button 9's label carries in InitButtonLabelPosition, and it
            // is one of the two keys SetKeyButtonDefaultSpecial restores (when its default
            // function is 0xE4).
            SetKeyString(49, 0xFF);
        }




        /// <summary>
        /// Both factories return TM00AProfile, so base-class code that builds or copies profiles
        /// gets this device's profile type. GetProfilesJm uses the first overload to create the
        /// missing on-board slots.
        /// </summary>
        public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {
            return new TM00AProfile(id, profileId, name, isOnBoard);
        }

        public override ProfileBase CreateProfile(ProfileBase profile)
        {
            return new TM00AProfile(profile);
        }

        /// <summary>
        /// Deserialization with this binder resolves type names only against this assembly; see
        /// TgBinder.
        /// </summary>
        public override System.Runtime.Serialization.SerializationBinder newBinder()
        {
            return new TgBinder();
        }

        /// <summary>
        /// Fills LabelPositions with one entry per button label. Each entry has a label rectangle,
        /// a text point, big and small points, and two or three line points. The second constructor
        /// argument holds values (1–5, 10, 11, 8, 49, 32–36) that match key ids used elsewhere in
        /// this class.
        /// </summary>
        protected override void InitButtonLabelPosition()
        {
            #region 记录按键坐标X,Y偏移及Path
            // Index k holds button k+1. The array length must equal the number of entries filled
            // below, or an assignment would throw IndexOutOfRangeException.
            LabelPositions = new ButtonLablePosition[14];
            //Button 1
            LabelPositions[0] = new ButtonLablePosition(1, 1, 100, HorizontalAlignment.Left);
            // Left-column rectangle: x 15, width 130 (170 - 40), height 40. The later left-column
            // labels use width 135 (170 - 35).
            LabelPositions[0].LabelRect = new Rect(15, 20, 170 - 40, 20 * 2);
            LabelPositions[0].TextPoint = new Point(15, 25);
            LabelPositions[0].BigPoint = new Point(200, 40 - 0 * 20);
            LabelPositions[0].SmallPoint = new Point(10, 42);
            LabelPositions[0].LinePoints = new Point[2];

            LabelPositions[0].LinePoints[0] = new Point(16, 20 + 25);
            LabelPositions[0].LinePoints[1] = new Point(0 + 200, 20 + 25);

            //Button 2
            LabelPositions[1] = new ButtonLablePosition(2, 2, 100, HorizontalAlignment.Right);
            // Button 2's rectangle starts at x 300 (600 - 300) with width 170 (570 - 400).
            // Right-column buttons from 3 onward use x 246 (600 - 354) and width 225 (570 - 345).
            LabelPositions[1].LabelRect = new Rect(600 - 300, 20, 570 - 400, 20 * 2);
            LabelPositions[1].TextPoint = new Point(0, 25);
            LabelPositions[1].BigPoint = new Point(-5, 40 - 0 * 20);
            LabelPositions[1].SmallPoint = new Point(170, 42);
            LabelPositions[1].LinePoints = new Point[2];

            LabelPositions[1].LinePoints[0] = new Point(2, 20 + 25);
            LabelPositions[1].LinePoints[1] = new Point(170, 20 + 25);
            //Button 3
            LabelPositions[2] = new ButtonLablePosition(3, 3, 100, HorizontalAlignment.Right);
            // Right-column labels from button 3 onward sit at y 60, 100, 145, 185, 225 and 265
            // (buttons 6, 3, 7, 8, 11, 13).
            LabelPositions[2].LabelRect = new Rect(600 - 354, 100, 570 - 345, 20 * 2);
            LabelPositions[2].TextPoint = new Point(0, 25);
            LabelPositions[2].BigPoint = new Point(24, 40 - 35);
            LabelPositions[2].SmallPoint = new Point(223, 42);
            // Three line points give a line with one bend. Buttons 1 and 2 use a straight
            // two-point line.
            LabelPositions[2].LinePoints = new Point[3];

            LabelPositions[2].LinePoints[0] = new Point(24, 40 - 34);
            LabelPositions[2].LinePoints[1] = new Point(600 - 500, 20 + 25);
            LabelPositions[2].LinePoints[2] = new Point(223, 20 + 25);


            //Button 4
            LabelPositions[3] = new ButtonLablePosition(4, 4, 100, HorizontalAlignment.Left);
            // Left-column labels stack at y 80, 120, 160, 200, 240 and 280 (buttons 5, 4, 9, 10,
            // 12, 14), 40 units apart.
            LabelPositions[3].LabelRect = new Rect(15, 20 + 100, 170 - 35, 20 * 2);
            LabelPositions[3].TextPoint = new Point(15, 0);
            LabelPositions[3].BigPoint = new Point(180, 40 - 35);
            LabelPositions[3].SmallPoint = new Point(10, 17);
            LabelPositions[3].LinePoints = new Point[3];

            LabelPositions[3].LinePoints[0] = new Point(15, 20);
            LabelPositions[3].LinePoints[1] = new Point(120, 20);
            LabelPositions[3].LinePoints[2] = new Point(180, 10);
            //Button 5
            LabelPositions[4] = new ButtonLablePosition(5, 5, 100, HorizontalAlignment.Left);
            LabelPositions[4].LabelRect = new Rect(15, 20 + 60, 170 - 35, 20 * 2);
            LabelPositions[4].TextPoint = new Point(15, 0);
            LabelPositions[4].BigPoint = new Point(180, 40 - 35);
            LabelPositions[4].SmallPoint = new Point(10, 17);
            LabelPositions[4].LinePoints = new Point[3];

            LabelPositions[4].LinePoints[0] = new Point(15, 20);
            LabelPositions[4].LinePoints[1] = new Point(120, 20);
            LabelPositions[4].LinePoints[2] = new Point(180, 10);
            //Button 6
            LabelPositions[5] = new ButtonLablePosition(6, 10, 100, HorizontalAlignment.Right);
            // Buttons 6 and 7 carry the values 10 and 11 rather than their own button numbers,
            // unlike buttons 1–5.
            LabelPositions[5].LabelRect = new Rect(600 - 354, 20 + 40, 570 - 345, 20 * 2);
            LabelPositions[5].TextPoint = new Point(0, 25);
            LabelPositions[5].BigPoint = new Point(22, 21);
            LabelPositions[5].SmallPoint = new Point(223, 42);
            LabelPositions[5].LinePoints = new Point[3];

            LabelPositions[5].LinePoints[0] = new Point(23, 20 + 4);
            LabelPositions[5].LinePoints[1] = new Point(600 - 500, 20 + 25);
            LabelPositions[5].LinePoints[2] = new Point(223, 20 + 25);
            //Button 7
            LabelPositions[6] = new ButtonLablePosition(7, 11, 100, HorizontalAlignment.Right);
            LabelPositions[6].LabelRect = new Rect(600 - 354, 125 + 20, 570 - 345, 20 * 2);
            LabelPositions[6].TextPoint = new Point(0, 25 - 5);
            // The point offsets are written as literals or differences and can be negative. Here
            // BigPoint y is -17, and line point 0 lies one unit away at (26, -16).
            LabelPositions[6].BigPoint = new Point(25, -17);
            LabelPositions[6].SmallPoint = new Point(223, 37);
            LabelPositions[6].LinePoints = new Point[3];

            LabelPositions[6].LinePoints[0] = new Point(26, -16);
            LabelPositions[6].LinePoints[1] = new Point(600 - 500, 20 + 20);
            LabelPositions[6].LinePoints[2] = new Point(223, 20 + 20);

            //Button 8
            LabelPositions[7] = new ButtonLablePosition(8, 8, 100, HorizontalAlignment.Right);
            LabelPositions[7].LabelRect = new Rect(600 - 354, 145 + 40, 570 - 345, 20 * 2);
            LabelPositions[7].TextPoint = new Point(0, 25 - 5);
            LabelPositions[7].BigPoint = new Point(28, -30);
            LabelPositions[7].SmallPoint = new Point(223, 37);
            LabelPositions[7].LinePoints = new Point[3];

            LabelPositions[7].LinePoints[0] = new Point(29, -29);
            LabelPositions[7].LinePoints[1] = new Point(120, 20 + 20);
            LabelPositions[7].LinePoints[2] = new Point(223, 20 + 20);

            //Button 9
            LabelPositions[8] = new ButtonLablePosition(9, 49, 100, HorizontalAlignment.Left);
            LabelPositions[8].LabelRect = new Rect(15, 160, 170 - 35, 20 * 2);
            LabelPositions[8].TextPoint = new Point(15, 0);
            LabelPositions[8].BigPoint = new Point(160 - 20, -10);
            LabelPositions[8].SmallPoint = new Point(10, 177 - 160);
            LabelPositions[8].LinePoints = new Point[3];

            LabelPositions[8].LinePoints[0] = new Point(15, 180 - 160);
            LabelPositions[8].LinePoints[1] = new Point(120, 180 - 160);
            LabelPositions[8].LinePoints[2] = new Point(160 - 18, -3);
            //Button 10
            LabelPositions[9] = new ButtonLablePosition(10, 32, 100, HorizontalAlignment.Left);
            LabelPositions[9].LabelRect = new Rect(15, 200, 170 - 35, 20 * 2);
            LabelPositions[9].TextPoint = new Point(15, 0);
            // 220 - 237 gives BigPoint y = -17, and 237 - 220 gives SmallPoint y = 17. The same
            // pair of numbers is reused with opposite signs.
            LabelPositions[9].BigPoint = new Point(170, 220 - 237);
            LabelPositions[9].SmallPoint = new Point(10, 237 - 220);
            LabelPositions[9].LinePoints = new Point[3];

            LabelPositions[9].LinePoints[0] = new Point(15, 20);
            LabelPositions[9].LinePoints[1] = new Point(120, 20);
            LabelPositions[9].LinePoints[2] = new Point(172, 230 - 240);

            //Button 11
            LabelPositions[10] = new ButtonLablePosition(11, 33, 100, HorizontalAlignment.Right);
            LabelPositions[10].LabelRect = new Rect(600 - 354, 225, 570 - 345, 20 * 2);
            LabelPositions[10].TextPoint = new Point(0, 25 - 5);
            // 600 - 648 = -48 and 265 - 307 = -42. Buttons 11 and 13 share these BigPoint and line
            // offsets exactly and differ only in LabelRect y (225 versus 265).
            LabelPositions[10].BigPoint = new Point(600 - 648, 265 - 307);
            LabelPositions[10].SmallPoint = new Point(223, 262 - 225);
            LabelPositions[10].LinePoints = new Point[3];

            LabelPositions[10].LinePoints[0] = new Point(600 - 646, 265 - 304);
            LabelPositions[10].LinePoints[1] = new Point(120, 20 + 20);
            LabelPositions[10].LinePoints[2] = new Point(223, 20 + 20);

            //Button 12
            LabelPositions[11] = new ButtonLablePosition(12, 34, 100, HorizontalAlignment.Left);
            LabelPositions[11].LabelRect = new Rect(15, 240, 170 - 35, 20 * 2);
            LabelPositions[11].TextPoint = new Point(15, 0);
            // 340 - 170 = 170 and 300 - 317 = -17, which matches the BigPoint of button 10.
            LabelPositions[11].BigPoint = new Point(340 - 170, 300 - 317);
            LabelPositions[11].SmallPoint = new Point(10, 17);
            LabelPositions[11].LinePoints = new Point[3];

            LabelPositions[11].LinePoints[0] = new Point(15, 260 - 240);
            LabelPositions[11].LinePoints[1] = new Point(120, 260 - 240);
            LabelPositions[11].LinePoints[2] = new Point(172, -10);

            //Button 13
            LabelPositions[12] = new ButtonLablePosition(13, 35, 100, HorizontalAlignment.Right);
            LabelPositions[12].LabelRect = new Rect(600 - 354, 265, 570 - 345, 20 * 2);
            LabelPositions[12].TextPoint = new Point(0, 25 - 5);
            LabelPositions[12].BigPoint = new Point(600 - 648, 265 - 307);
            LabelPositions[12].SmallPoint = new Point(223, 262 - 225);
            LabelPositions[12].LinePoints = new Point[3];

            LabelPositions[12].LinePoints[0] = new Point(600 - 646, 265 - 304);
            LabelPositions[12].LinePoints[1] = new Point(120, 20 + 20);
            LabelPositions[12].LinePoints[2] = new Point(223, 20 + 20);
            //Button 14
            LabelPositions[13] = new ButtonLablePosition(14, 36, 100, HorizontalAlignment.Left);
            LabelPositions[13].LabelRect = new Rect(15, 280, 170 - 35, 20 * 2);
            LabelPositions[13].TextPoint = new Point(15, 0);
            LabelPositions[13].BigPoint = new Point(300 - 130, -10);
            LabelPositions[13].SmallPoint = new Point(10, 17);
            LabelPositions[13].LinePoints = new Point[3];

            LabelPositions[13].LinePoints[0] = new Point(15, 300 - 280);
            LabelPositions[13].LinePoints[1] = new Point(120, 300 - 280);
            LabelPositions[13].LinePoints[2] = new Point(170 + 2, -3);
            #endregion
        }

        /// <summary>
        /// GetProfilesJm makes sure profiles with ID 0–3 exist, and gives a newly created one
        /// ProfileId ID + 1.
        /// </summary>
        public override uint MAX_MEMORY_PROFILE
        {
            get { return 4; }
        }

        /// <summary>
        /// Remaps seven specific ids, 0x08, 0x31 and 0x20–0x24, to 6–12 in that order. Any other
        /// id, including 0, is returned unchanged. For example 0x22 (34) becomes 10, and 0x31 (49)
        /// becomes 7. The inputs 49 and 32–36 are the same values that the button labels carry.
        /// </summary>
        public override int CorrectKeyId(int keyId)
        {
            switch (keyId)
            {
                case 0x08://Android--->Jm
                    keyId = 6;//SW8---6
                    break;
                case 0x31:
                    keyId = 7;//SW7---7
                    break;
                case 0x20:
                    keyId = 8;//SW6---8
                    break;
                case 0x21:
                    keyId = 9;//SW5---9
                    break;
                case 0x22:
                    keyId = 0x0A;//SW1---10
                    break;
                case 0x23:
                    keyId = 0x0B;//SW2---11
                    break;
                case 0x24:
                    keyId = 0x0C;//SW3---12
                    break;
            }
            return keyId;
        }


        public override ButtonKeyIndex[] ButtonKeyIdArray
        {
            get { return _buttonKeyIdArray; }
        }

        /// <summary>
        /// 以下选项表明某特性是否需要可选支持
        /// </summary>
        /// <param name="isSupportLifted">是否需要支持Lifted特性</param>
        /// <param name="isSupportSensorFeature">是否需要支持SensorFeature特性</param>
        protected override void GetSensorAttribute(ref bool isSupportLifted, ref bool isSupportSensorFeature)
        {
            // Both flags are set to true whatever the caller passed in.
            isSupportLifted = isSupportSensorFeature = true;
        }

        /// <summary>
        /// Static, so all instances share the single table built in Initialize.
        /// </summary>
        static Dictionary<int, int> _dpiDictionary;

        public override Dictionary<int, int> DpiDictionary
        {
            get { return _dpiDictionary; }
        }


        /// <summary>
        /// 睡眠时间
        /// </summary>
        public double MinSleepTime
        {
            // Together with MaxSleepTime this gives a fixed range of 0 to 40.
            get { return 0; }
        }

        /// <summary>
        /// 睡眠时间
        /// </summary>
        public double MaxSleepTime
        {
            get { return 40; }
        }

        Dictionary<int, int> _dictFullSpeed;

        public override Dictionary<int, int> DictFullSpeed
        {
            get
            {
                return _dictFullSpeed;
            }
        }

        LedEffectIndex[] _dpiLedEffect;
        public LedEffectIndex[] DpiLedEffect
        {
            get
            {
                return _dpiLedEffect;
            }
        }

        /// <summary>
        /// 是否支持回报率3000hz
        /// </summary>
        public override bool IsSupportThree
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// 是否支持低延时的回报率，目前支持0ms，2ms，4ms,false为支持0ms延时，2ms，4ms
        /// </summary>
        public override bool IsSupport0Ms
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// 是否支持睡眠设置
        /// </summary>
        public override bool IsSupportSetSleep
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// 针对非常规的数据转换操作
        /// </summary>
        /// <param name="keyId"></param>
        /// <param name="paramData"></param>
        /// <param name="keyData"></param>
        /// <param name="functionId"></param>
        /// <param name="param"></param>
        public override void JmButtonToWelveren(int keyId, byte[] paramData, byte[] keyData, byte[] macroData, out byte functionId, out byte[] param)
        {
            // Each key has a 4-byte record in paramData starting at offset 96. Key 1 starts at 96,
            // and key 3 starts at 96 + 2 * 4 = 104. Byte 0 is the record type switched on below,
            // and bytes 1–2 are its arguments.
            int start = 96 + (keyId - 1) * 4;
            // The default result is function 0x01 with a zeroed 5-byte param array. A record type
            // not listed in the switch leaves this default unchanged.
            functionId = 0x01;
            param = new byte[5];
            switch (paramData[start])
            {
                case 0x00:
                    functionId = 0x00;
                    break;
                case 0x01:
                    functionId = 0x01;
                    // Turns a power-of-two byte into its bit position plus one: 1 → 1, 2 → 2, 4 →
                    // 3, 16 → 5. For other values the byte cast drops the fraction, so 3 gives
                    // log2(3) + 1 ≈ 2.58 → 2.
                    param[0] = (byte)(Math.Log(paramData[start + 1], 2) + 1);
                    break;
                case 0x02:
                    // Sub-values 1, 2 and 3 select 0x13, 0x10 and 0x11. Any other value keeps the
                    // default 0x01.
                    if (paramData[start + 1] == 1) functionId = 0x13;
                    else if (paramData[start + 1] == 2) functionId = 0x10;
                    else if (paramData[start + 1] == 3) functionId = 0x11;
                    break;
                case 0x03:
                    functionId = 0x22;
                    // A byte-1 value of 2 gives 1. Every other value, including 0, gives 0xFF.
                    param[0] = (paramData[start + 1] == 2) ? (byte)1 : (byte)0xff;
                    break;
                case 0x04:
                    // param[0] starts at 1 and byte 2 chooses the variant. For example, record 04
                    // 07 00 falls to the last branch and gives function 0x03 with param {1, 0, 7,
                    // 0, 0}.
                    param[0] = 1;
                    if (paramData[start + 2] == 2)
                    {
                        functionId = 0x02;
                    }
                    else if (paramData[start + 2] == 3)//高级DPI
                    {
                        functionId = 0xE4;
                        param[0] = 0x00;
                        param[1] = 0x01;
                    }
                    else
                    {
                        functionId = 0x03;
                        param[2] = paramData[start + 1];
                    }
                    break;
                case 0x05:
                    // Macro data is 32 bytes per key in keyData, so key 2 starts at 32. The first
                    // byte selects how many 3-byte entries are read: 0x02 reads one, 0x04 two,
                    // 0x06 three. Each entry is a tag (0x80, 0x81 or 0x82) at offset 1 + 3i,
                    // followed by its value.
                    int macroStart = (keyId - 1) * 32;
                    if (keyData[macroStart] == 0x02)
                    {
                        if (keyData[macroStart + 1] == 0x80)
                        {
                            // A lone 0x80 entry puts its value in param[0], and 0x81 puts it in
                            // param[1]. A tag other than these three leaves the default 0x01.
                            functionId = 0x06;
                            param[0] = keyData[macroStart + 2];
                        }
                        else if (keyData[macroStart + 1] == 0x81)
                        {
                            functionId = 0x06;
                            param[1] = keyData[macroStart + 2];
                        }
                        else if (keyData[macroStart + 1] == 0x82)
                        {
                            // For 0x82 the two following bytes go in swapped order: byte 3 goes to
                            // param[0] and byte 2 to param[1].
                            functionId = 0x08;
                            param[0] = keyData[macroStart + 3];
                            param[1] = keyData[macroStart + 2];
                        }
                    }
                    else if (keyData[macroStart] == 0x04)
                    {
                        functionId = 0x06;
                        for (int i = 0; i < 2; i++)
                        {
                            if (keyData[macroStart + i * 3 + 1] == 0x80)
                            {
                                // 0x80 values are OR-ed together, so entries 0x01 and 0x04 give
                                // param[0] = 0x05. 0x81 values fill param[1] and then param[2]. A
                                // zero value leaves the slot at 0, so the next 0x81 entry lands in
                                // the same slot.
                                param[0] |= keyData[macroStart + i * 3 + 2];
                            }
                            else if (keyData[macroStart + i * 3 + 1] == 0x81)
                            {
                                functionId = 0x06;
                                if (param[1] == 0) param[1] = keyData[macroStart + i * 3 + 2];
                                else param[2] = keyData[macroStart + i * 3 + 2];
                            }
                        }
                    }
                    else if (keyData[macroStart] == 0x06)
                    {
                        functionId = 0x06;
                        for (int i = 0; i < 3; i++)
                        {
                            if (keyData[macroStart + i * 3 + 1] == 0x80)
                            {
                                // With three entries, 0x81 values fill param[1], param[2] and then
                                // param[3], using the same zero-slot rule as the two-entry case.
                                param[0] |= keyData[macroStart + i * 3 + 2];
                            }
                            else if (keyData[macroStart + i * 3 + 1] == 0x81)
                            {
                                functionId = 0x06;
                                if (param[1] == 0) param[1] = keyData[macroStart + i * 3 + 2];
                                else if (param[2] == 0) param[2] = keyData[macroStart + i * 3 + 2];
                                else param[3] = keyData[macroStart + i * 3 + 2];
                            }
                        }
                    }
                    break;
                case 0x06:
                    // A byte-1 value of 0xFF leaves the default function 0x01 with zeroed params.
                    // Any value below 253 gives 0x0C and carries byte 2 into param[2].
                    if (paramData[start + 1] != 0xFF)
                    {
                        if (paramData[start + 1] == 254)//亮度开关
                        {
                            functionId = 0x0d;
                        }
                        else if (paramData[start + 1] == 253)//呼吸灯状态
                        {
                            functionId = 0x0e;
                        }
                        else
                        {
                            functionId = 0x0c;
                            param[2] = paramData[start + 2];
                        }
                    }
                    break;
                case 0x07:
                    functionId = 0xD4;//杜比音效切换
                    break;
                case 0x08:
                    functionId = 0x1e;//多应用快捷
                    break;
                case 0x09:
                    functionId = 0x1b;//Logi+
                    break;
                case 0x0A:
                    functionId = 0x16;//BIOS模式切换
                    break;
                case 0x0B:
                    functionId = 0x04;
                    // A byte-1 value of 0x02 gives 255, and any other value gives 1.
                    param[0] = (paramData[start + 1] == 0x02) ? (byte)255 : (byte)1;
                    break;
            }
        }
        /// <summary>
        /// 切换Profile之后函数调用
        /// </summary>
        protected override async void ProfileSelectedChangedFunc(byte profileId, int selectedId, int oldSelId)
        {
            // When selectedId is outside ObscProfiles, nothing happens, and ProfileSelectedChanged
            // is not raised either.
            if (selectedId>=0&&selectedId< ObscProfiles.Count)
            {
                // saveProfileId stays 0 unless a valid old selection exists.
                byte saveProfileId = 00;
                sel_fn_layer = 0x00;
                if (oldSelId > -1 && oldSelId < ObscProfiles.Count)
                {
                    // Stores the new index in the ini file. GetProfilesJm reads it back as the
                    // selected profile at the next load.
                    Ini.SetValue("Profile", "ID", selectedId.ToString());
                    // Device writes happen only when the index actually changes. Re-selecting the
                    // same index only stores the index and raises the event.
                    if (selectedId != oldSelId && ObscProfiles.Count > selectedId && ObscProfiles.Count > oldSelId)
                    {
                        // ProfileDefalut is rebuilt for the new slot before the default key
                        // buttons are written from it.
                        ProfileDefalut = new TM00AProfile(profileId);
                        // The outgoing profile goes to SaveMemorryProfileFunction only when it is
                        // marked IsOnBoard, and this happens before the device changes slots.
                        if (ObscProfiles[oldSelId].IsOnBoard)
                        {
                            SaveMemorryProfileFunction(ObscProfiles[oldSelId]);
                        }

                        // The slot change sits between two 200 ms pauses. The first one blocks the
                        // calling thread. The second runs on a pool thread and is awaited, so the
                        // remaining writes continue after it finishes.
                        Thread.Sleep(200);
                        HidDevice.SetProfileActive(profileId);
                        //统一+200ms延时
                        await Task.Run(() => { Thread.Sleep(200); });

                        //先写按键再参数
                        SetKeyButtonDefault(ObscProfiles[selectedId]);
                        // Key buttons are written before parameters. SetDPIOTF2 then rewrites only
                        // the function-0x16 buttons whose assignment on the device differs.
                        SetParamWithoutKeyButton(ObscProfiles[selectedId]);
                        SetDPIOTF2(ObscProfiles[selectedId]);

                    }
                    saveProfileId = ObscProfiles[oldSelId].ProfileId;
                }
                else
                {
                    // Reached only when oldSelId is out of range, so saveProfileId is still 0
                    // here.
                    SetProfileActive(profileId, saveProfileId);
                }
                // Raised for any in-range selectedId, after the device work above.
                if (ProfileSelectedChanged != null)
                {
                    ProfileSelectedChanged(profileId, selectedId, oldSelId);
                }
            }
        }

        /// <summary>
        /// Loads profiles from disk, reconciles the selected one with the device's active slot,
        /// writes its buttons, ensures IDs 0 to MAX_MEMORY_PROFILE - 1 exist, then reloads and
        /// republishes the collections. It returns false early if the slot read, the memory read or
        /// any button write fails, and in that case ObscProfiles and ObscProfileInfo are not
        /// reassigned.
        /// </summary>
        public override bool GetProfilesJm()
        {
            ObservableCollection<ProfileBase> hdprofiles;
            GetHardDiskProfile(out hdprofiles);
            // The selected index defaults to "0" when the key is absent. Convert.ToInt32 throws on
            // text that is not numeric.
            int selectedId = Convert.ToInt32(Ini.GetValue("Profile", "ID", "0"));
            _sel_profile_id = selectedId;
            _proactiveSelProfileId = selectedId;

            byte curProfileId = 0x01;
            // curProfileId starts at 1 and is replaced by the device's answer. The method returns
            // false if the device can't be read.
            bool result = HidDevice.GetProfileActive(ref curProfileId);
            if (!result) return false;
            ProfileBase curProfile = null;
            foreach (ProfileBase profile in hdprofiles)
            {
                if (profile.ID == selectedId)
                {
                    curProfile = profile;
                    break;
                }
            }
            // When no disk profile has the selected ID, the profile is read from device memory for
            // the active slot, backed up to disk and added to hdprofiles. If that read fails,
            // result stays false and the method returns false below.
            if (curProfile == null)
            {
                result = GetMemorryProfile(selectedId, curProfileId, out curProfile);
                if (result)
                {
                    ProfileDefalut = new TM00AProfile(curProfileId);
                    BackupHarddiskProfile(selectedId, curProfile);
                    hdprofiles.Add(curProfile);
                }
            }
            else
            {
                // The device is left alone only when it reports slot 1 and the profile's ProfileId
                // is 0. Otherwise ProfileDefalut follows the profile's ProfileId, and the device
                // is switched when the two differ. For example, device 2 with profile 3 activates
                // 3, while device 1 with profile 0 changes nothing.
                if (curProfileId != 0x01 || curProfile.ProfileId != 0x00)
                {
                    if (curProfileId != curProfile.ProfileId)
                    {
                        ProfileDefalut = new TM00AProfile(curProfile.ProfileId);
                        HidDevice.SetProfileActive(curProfile.ProfileId);
                    }
                    else
                    {
                        ProfileDefalut = new TM00AProfile(curProfile.ProfileId);
                    }

                }
                // Parameters of a profile found on disk are written here, and the return value of
                // this call is not used.
                SetParamWithoutKeyButton(curProfile);
            }
            if (result)
            {
                // After the default buttons are set, key 14 and any button with function 0x16 are
                // written again explicitly. result is false if any of these writes fails.
                result = SetKeyButtonDefault(curProfile);
                byte[] data, tempBuffer;
                int keyId;
                foreach (ProfileKeyButtonParam item in curProfile.ButtonsParam)
                {
                    // Key 14 is rewritten whatever its function is, and other keys only when their
                    // function is 0x16. The loop continues after a failed write and only lowers
                    // result.
                    if (item.KeyId == 14)
                    {
                        if (WelverenButtonToJm(item.FunctionId, item.Data, item.KeyId, out data, out tempBuffer, out keyId))
                        {
                            result &= HidDevice.SetButtonAssign(curProfile.ProfileId, keyId, data);
                        }
                    }
                    else
                    if (item.FunctionId == 0x16 && WelverenButtonToJm(item.FunctionId, item.Data, item.KeyId, out data, out tempBuffer, out keyId))
                    {
                        result &= HidDevice.SetButtonAssign(curProfile.ProfileId, keyId, data);
                    }
                }
            }
            
            if (!result)
            {
                return false;
            }
            // Fills gaps so that IDs 0–3 exist. A missing ID i is created on board with ProfileId
            // i + 1 and the name "Profile i" (ID 2 becomes ProfileId 3, "Profile 2") and is backed
            // up to disk.
            for (int i = 0; i < MAX_MEMORY_PROFILE; i++)
            {
                ProfileBase profileItem = null;
                foreach (ProfileBase item in hdprofiles)
                {
                    if (item.ID == i)
                    {
                        profileItem = item;
                        break;
                    }
                }
                if (profileItem == null)
                {
                    profileItem = CreateProfile(i, (byte)(i + 0x01), string.Format("Profile {0}", i), true);
                    BackupHarddiskProfile(i, profileItem);
                }
            }
            // Re-reading from disk picks up the profiles just created. The backup is a separate
            // Clone of that collection.
            GetHardDiskProfile(out _obscProfiles);
            ObscProfileBackup = Clone<ObservableCollection<ProfileBase>>(ObscProfiles);

            CheckTextFunction();
            CheckMacroFunction();

            ObservableCollection<ProfileInfomation> infoProfiles = new ObservableCollection<ProfileInfomation>();

            // IDs are renumbered to match list positions, so afterwards ID equals the index and
            // each ProfileInfomation entry mirrors it.
            for (int i = 0; i < ObscProfiles.Count; i++)
            {
                ObscProfiles[i].ID = i;
                ProfileInfomation profileInfo = new ProfileInfomation(i, ObscProfiles[i].ProfileId, ObscProfiles[i].Name);
                infoProfiles.Add(profileInfo);
            }
            ObscProfileInfo = infoProfiles;
            return result;
        }

        /// <summary>
        /// Acts on the first profile whose ProfileId matches: rewrites its default buttons, its
        /// parameters, keys 32–39 and its DPI color. It returns true even when no profile matches,
        /// and the results of these calls are not checked.
        /// </summary>
        public override bool ResetProfile(byte profileId)
        {
            foreach (ProfileBase item in ObscProfiles)
            {
                if (item.ProfileId == profileId)
                {
                    SetKeyButtonDefault(item);
                    SetParamWithoutKeyButton(item);
                    ResetExpandButtonFunc(profileId);
                    ResetDPIColor(item);
                    break;
                }
            }
            return true;
        }

        /// <summary>
        /// 针对引擎中具备但鼠标设备不具备的位置按键恢复
        /// </summary>
        public void ResetExpandButtonFunc(int profileID)
        {
            byte[] data;
            byte[] tempBuffer;
            int keyId;
            // Takes the default button set of a new TM00AProfile for this id and processes only
            // keys 32–39. A key's extra data block is written only when its assignment write
            // succeeds and the conversion returned a block.
            foreach (ProfileKeyButtonParam item in new TM00AProfile(profileID).ButtonsParam)
            {
                if ((item.KeyId >= 32) && (item.KeyId <= 39))
                {
                    // Data is passed through Clone rather than shared with the default profile's
                    // item.
                    KeyButtonParamBase param = new KeyButtonParamBase(this);
                    param.KeyId = item.KeyId;
                    param.Name = item.Name;
                    param.FunctionId = item.FunctionId;
                    param.Data = Clone(item.Data);
                    if (WelverenButtonToJm(param.FunctionId, param.Data, param.KeyId, out data, out tempBuffer, out keyId))
                    {
                        // profileID is cast to byte here, so values above 255 wrap around.
                        if (HidDevice.SetButtonAssign((byte)profileID, keyId, data))
                            if (tempBuffer != null)
                            {
                                HidDevice.SetKeyButtonData((byte)profileID, keyId, tempBuffer);
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Restores two defaults on the device: key 8 when ProfileDefalut gives it function 0x13,
        /// and key 49 when it has 0xE4. It writes only when the device's current assignment
        /// differs, stops at the first failed read or write, and returns that result. If
        /// CheckActive fails first, it returns false.
        /// </summary>
        public override bool SetKeyButtonDefaultSpecial(ProfileBase profile)
        {
            bool result = HidDevice.CheckActive(0x01);
            if (!result)
            {
                return result;
            }
            KeyButtonUnit unit;
            byte[] data;
            int keyId;
            byte[] oldData;
            byte[] oldTempBuffer;
            foreach (ProfileKeyButtonParam item in ProfileDefalut.ButtonsParam)
            {
                if ((item.KeyId == 8 && item.FunctionId == 0x13) || (item.KeyId == 49 && item.FunctionId == 0xE4))
                {
                    // The value written comes from GetKeyDefaultFunction(keyId, 0), not from item.
                    // The item only decides which keys qualify.
                    unit = GetKeyDefaultFunction(item.KeyId, 0);
                    if (WelverenButtonToJm(unit.FunctionId, unit.Data, unit.KeyId, out data, out oldTempBuffer, out keyId))
                    {
                        result = HidDevice.GetButtonAssign(profile.ProfileId, keyId, out oldData);
                        if (!result) break;
                        // Comparing first means a key that already matches costs one read and no
                        // write.
                        if (!EqualsBytes(oldData, data))
                        {
                            result = HidDevice.SetButtonAssign(profile.ProfileId, keyId, data);
                            if (!result) break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Writes each function-0x16 button whose converted assignment differs from the device's.
        /// It returns false when the profile has no such button, because result starts false, and
        /// it stops at the first failed read or write. If such buttons exist and all already match,
        /// it returns true.
        /// </summary>
        public bool SetDPIOTF2(ProfileBase profile)
        {
            bool result = false;
            byte[] data;
            int keyId;
            byte[] oldData;
            byte[] OldtempBuffer;
            foreach (ProfileKeyButtonParam item in profile.ButtonsParam)
            {
                if (item.FunctionId == 0x16 && WelverenButtonToJm(item.FunctionId, item.Data, item.KeyId, out data, out OldtempBuffer, out keyId))
                {
                    result = HidDevice.GetButtonAssign(profile.ProfileId, keyId, out oldData);
                    if (!result) break;
                    if (!EqualsBytes(oldData, data))
                    {
                        result = HidDevice.SetButtonAssign(profile.ProfileId, keyId, data);
                        if (!result) break;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// These three statics initialize in textual order, so Assembly must stay before s_version,
        /// which must stay before s_swVersion.
        /// </summary>
        public static Assembly Assembly = Assembly.GetExecutingAssembly();
        private static Version s_version = Assembly.GetName().Version;
        private static int s_swVersion = s_version.Major << 24 | s_version.Minor << 16 | s_version.Build << 8 | s_version.Revision;

        #region IDpi 成员

        /// <summary>
        /// The explicit IDpi members below forward each call or property unchanged to the
        /// same-named member.
        /// </summary>
        SensorParameter IDpi.SensorParam
        {
            get
            {
                return SensorParam;
            }
            set
            {
                SensorParam = value;
            }
        }

        bool IDpi.GetSensorDpi(byte profileId, byte sensorId, ref byte activeStage, ref List<int> dpiList)
        {
            return GetSensorDpi(profileId, sensorId, ref activeStage, ref dpiList);
        }

        bool IDpi.GetReportRate(byte profileId, ref byte speed, ref byte rate)
        {
            return GetReportRate(profileId, ref speed, ref rate);
        }

        bool IDpi.SetSensorDpi(byte profileId, byte activeStage, List<int> dpiLlist, int dpiCount, bool isCustom = true)
        {
            return SetSensorDpi(profileId, activeStage, dpiLlist, dpiCount, isCustom);
        }

        bool IDpi.SetReportrate(byte profileId, byte usb_speed, byte rate, bool isCustom = true)
        {
            return SetReportrate(profileId, usb_speed, rate, isCustom);
        }

        bool IDpi.SaveSensorDpiParam(byte activeStage, List<int> dpiList, int dpiCount)
        {
            return SaveSensorDpiParam(activeStage, dpiList, dpiCount);
        }

        bool IDpi.SaveReportrateParam(byte usb_speed, byte rate)
        {
            return SaveReportrateParam(usb_speed, rate);
        }

        bool IDpi.SetSensorMotionSync(ProfileBase profile, byte sensorId, bool on)
        {
            return SetSensorMotionSync(profile, sensorId, on);
        }

        bool IDpi.SetSensorRippleControl(ProfileBase profile, byte sensorId, bool on)
        {
            return SetSensorRippleControl(profile, sensorId, on);
        }

        bool IDpi.SetSensorAngleSnapping(ProfileBase profile, byte sensorId, bool on)
        {
            return SetSensorAngleSnapping(profile, sensorId, on);
        }

        Queue<bool> IDpi.IsTemporaryDpi
        {
            get
            {
                return IsTemporaryDpi;
            }
            set
            {
                IsTemporaryDpi = value;
            }
        }

        #endregion

        #region IBattery 成员

        /// <summary>
        /// The IBattery members below read and write the same-named BatteryLevel and BatteryStatus
        /// members directly.
        /// </summary>
        byte IBattery.BatteryLevel
        {
            get
            {
                return BatteryLevel;
            }
            set
            {
                BatteryLevel = value;
            }
        }

        byte IBattery.BatteryStatus
        {
            get
            {
                return BatteryStatus;
            }
            set
            {
                BatteryStatus = value;
            }
        }

        #endregion
    }
}
