/*
 * Describes one mouse model on top of QfMouse: the two ids given to the base, the product strings,
 * a version packed from the assembly version, and its capabilities. Initialize sets the default
 * profile, images, DPI limits and a static DPI code table that is built once per process.
 * GetHardWare rebuilds label positions, LED regions and sensor flags. Buttons go by zero-based
 * index and map to key ids through ButtonKeyIdArray, in the order TM188Profile uses.
 * QfButtonToWelveren turns raw per-key records into a function id and five parameter bytes.
 */
using System;
using System.Collections.Generic;
using LangLibrary;
using System.Windows.Media.Imaging;
using System.Reflection;
using System.Windows;

namespace BelteTor
{
    public class TM188U : QfMouse, IDpi, ILiftedJm, ILed
    {
        #region 版本號
        /// <summary>
        /// A public static field named Assembly; in the next lines, the bare name Assembly before
        /// GetName refers to this field, not the type.
        /// </summary>
        public static Assembly Assembly = Assembly.GetExecutingAssembly();

        /// <summary>
        /// Static fields initialize in text order, so Assembly is set before s_version reads it,
        /// and s_version is set before s_swVersion uses it.
        /// </summary>
        private static Version s_version = Assembly.GetName().Version;
        private static int s_swVersion = s_version.Major << 24 | s_version.Minor << 16 | s_version.Build << 8 | s_version.Revision;
        #endregion

        public TM188U() : base(0x260D, 0x1192)
        {
        }

        public TM188U(object deviceObj) : base(0x260D, 0x1192, deviceObj)
        {
        }

        public override byte QfDevType { get => 2; }
        public override string ProductName { get => "EM915 KBS"; }
        public override string FwProductName { get => "EM915 KBS"; }
        public override string FwUpdateTool { get { return "LANBERIO_Device_FirmwareUpdater_EM915_KBS.exe"; } }
        public override int SwVersion { get => s_swVersion; }

        protected override void Initialize()
        {
            ProfileDefalut = new TM188Profile();

            ProductImage = new BitmapImage(new Uri("pack://application:,,,/TM188U;component/Images/TM188U.png"));
            ImgLedOff = new BitmapImage(new Uri("pack://application:,,,/TM188U;component/Images/TM188U.png"));

            IsSupportNotification = true;
            IsSupportResponseTime = true;

            // DPI limits run in steps of 50 from 50 to 12000; the code table below reaches higher
            // values.
            SensorParam.StepDpi = 50;
            SensorParam.MinDpi = 50;
            SensorParam.MaxDpi = 12000;
            // The table is static and filled only while still null, so the first instance builds
            // it and later instances reuse it.
            if (_dpiDictionary == null)
            {
                _dpiDictionary = new Dictionary<int, int>();
                // Three ranges give 608 codes whose values rise by 50 with no gap. Codes 0 to 255
                // map to 50 to 12800 (code 7 gives 400), codes 0x4400 to 0x44FF map to 12850 to
                // 25600, and codes 0x8800 to 0x885F map to 25650 to 30400.
                for (int i = 0; i < 256; ++i)
                {
                    _dpiDictionary.Add(i, 50 * (i + 1));
                }

                for (int i = 0; i < 256; ++i)
                {
                    _dpiDictionary.Add(i | 0x4400, 50 * (i + 257));
                }

                for (int i = 0; i < 96; ++i)
                {
                    _dpiDictionary.Add(i | 0x8800, 50 * (i + 513));
                }
            }
        }

        public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {
            return new TM188Profile(id, profileId, name, isOnBoard);
        }

        public override ProfileBase CreateProfile(ProfileBase profile)
        {
            return new TM188Profile(profile);
        }

        public override System.Runtime.Serialization.SerializationBinder newBinder()
        {
            return new TgBinder();
        }

        /// <summary>
        /// Builds nine label layouts, one per button index. The second constructor argument of each
        /// equals the key id at the same index in ButtonKeyIdArray: 1, 2, 3, 5, 4, 10, 11, 8, 9.
        /// </summary>
        protected override void InitButtonLabelPosition()
        {
            LabelPositions = new ButtonLablePosition[9];

            LabelPositions[0] = new ButtonLablePosition(1, 1, 100, HorizontalAlignment.Left);
            LabelPositions[0].LabelRect = new Rect(-10, 80, 130, 40);
            LabelPositions[0].TextPoint = new Point(15, 25);
            LabelPositions[0].BigPoint = new Point(200, 40);
            LabelPositions[0].SmallPoint = new Point(10, 42);
            LabelPositions[0].LinePoints = new Point[2];
            LabelPositions[0].LinePoints[0] = new Point(16, 45);
            LabelPositions[0].LinePoints[1] = new Point(200, 45);

            LabelPositions[1] = new ButtonLablePosition(2, 2, 100, HorizontalAlignment.Right);
            LabelPositions[1].LabelRect = new Rect(280, 80, 170, 40);
            LabelPositions[1].TextPoint = new Point(0, 25);
            LabelPositions[1].BigPoint = new Point(-15, 40);
            LabelPositions[1].SmallPoint = new Point(170, 42);
            LabelPositions[1].LinePoints = new Point[2];
            LabelPositions[1].LinePoints[0] = new Point(-12, 45);
            LabelPositions[1].LinePoints[1] = new Point(170, 45);

            LabelPositions[2] = new ButtonLablePosition(3, 3, 100, HorizontalAlignment.Left);
            LabelPositions[2].LabelRect = new Rect(-10, 154, 220, 40);
            LabelPositions[2].TextPoint = new Point(15, -6);
            LabelPositions[2].BigPoint = new Point(235, 10);
            LabelPositions[2].SmallPoint = new Point(10, 12);
            LabelPositions[2].LinePoints = new Point[3];
            LabelPositions[2].LinePoints[0] = new Point(16, 15);
            LabelPositions[2].LinePoints[1] = new Point(170, 15);
            LabelPositions[2].LinePoints[2] = new Point(235, 15);



            // Index 3 carries key 5 and index 4 carries key 4, following the swapped order of
            // ButtonKeyIdArray.
            LabelPositions[3] = new ButtonLablePosition(5, 5, 100, HorizontalAlignment.Left);
            LabelPositions[3].LabelRect = new Rect(0, 205, 135, 40);
            LabelPositions[3].TextPoint = new Point(0, 00);
            LabelPositions[3].BigPoint = new Point(127, 15);
            LabelPositions[3].SmallPoint = new Point(-5, 17);
            LabelPositions[3].LinePoints = new Point[3];
            LabelPositions[3].LinePoints[0] = new Point(00, 20);
            LabelPositions[3].LinePoints[1] = new Point(90, 20);
            LabelPositions[3].LinePoints[2] = new Point(132, 20);

            LabelPositions[4] = new ButtonLablePosition(4, 4, 100, HorizontalAlignment.Left);
            LabelPositions[4].LabelRect = new Rect(0, 255, 135, 40);
            LabelPositions[4].TextPoint = new Point(0, 00);
            LabelPositions[4].BigPoint = new Point(132, 15);
            LabelPositions[4].SmallPoint = new Point(-5, 17);
            LabelPositions[4].LinePoints = new Point[3];
            LabelPositions[4].LinePoints[0] = new Point(00, 20);
            LabelPositions[4].LinePoints[1] = new Point(90, 20);
            LabelPositions[4].LinePoints[2] = new Point(132, 20);

            // For indexes 5 and 6 the first two arguments differ (6 and 10, 7 and 11), unlike
            // every other entry.
            LabelPositions[5] = new ButtonLablePosition(6, 10, 100, HorizontalAlignment.Right);
            LabelPositions[5].LabelRect = new Rect(221, 130, 225, 40);
            LabelPositions[5].TextPoint = new Point(0, 25);
            LabelPositions[5].BigPoint = new Point(4, 10);
            LabelPositions[5].SmallPoint = new Point(223, 42);
            LabelPositions[5].LinePoints = new Point[3];
            LabelPositions[5].LinePoints[0] = new Point(6, 13);
            LabelPositions[5].LinePoints[1] = new Point(100, 45);
            LabelPositions[5].LinePoints[2] = new Point(223, 45);

            LabelPositions[6] = new ButtonLablePosition(7, 11, 100, HorizontalAlignment.Right);
            LabelPositions[6].LabelRect = new Rect(222, 185, 225, 40);
            LabelPositions[6].TextPoint = new Point(0, 20);
            LabelPositions[6].BigPoint = new Point(3, 2);
            LabelPositions[6].SmallPoint = new Point(223, 37);
            LabelPositions[6].LinePoints = new Point[3];
            LabelPositions[6].LinePoints[0] = new Point(6, 5);
            LabelPositions[6].LinePoints[1] = new Point(100, 40);
            LabelPositions[6].LinePoints[2] = new Point(223, 40);

            
            
           LabelPositions[7] = new ButtonLablePosition(8, 8, 100, HorizontalAlignment.Right);
            LabelPositions[7].LabelRect = new Rect(221, 272, 225, 40);
            LabelPositions[7].TextPoint = new Point(0, 20);
            LabelPositions[7].BigPoint = new Point(3, -18);
            LabelPositions[7].SmallPoint = new Point(223, 37);
            LabelPositions[7].LinePoints = new Point[3];
            LabelPositions[7].LinePoints[0] = new Point(6, -15);
            LabelPositions[7].LinePoints[1] = new Point(100, 40);
            LabelPositions[7].LinePoints[2] = new Point(223, 40);

            LabelPositions[8] = new ButtonLablePosition(9, 9, 100, HorizontalAlignment.Left);
            LabelPositions[8].LabelRect = new Rect(54, 304, 135, 40);
            LabelPositions[8].TextPoint = new Point(0, 00);
            LabelPositions[8].BigPoint = new Point(170, -85);
            LabelPositions[8].SmallPoint = new Point(-5, 17);
            LabelPositions[8].LinePoints = new Point[3];
            LabelPositions[8].LinePoints[0] = new Point(00, 20);
            LabelPositions[8].LinePoints[1] = new Point(130, 20);
            LabelPositions[8].LinePoints[2] = new Point(176, -80);
        }

        public override uint MAX_MEMORY_PROFILE => 4;

        /// <summary>
        /// Only key ids 9 and 8 change, to 6 and 7; every other id comes back as given, so 10 stays
        /// 10.
        /// </summary>
        public override int CorrectKeyId(int keyId)
        {
            if (keyId == 9)
            {
                keyId = 6;
            }
            else if (keyId == 8) { keyId = 7; }
            return keyId;
        }

        public override ButtonKeyIndex[] ButtonKeyIdArray { get => _buttonKeyIdArray; }
        /// <summary>
        /// Pairs each zero-based button index with its key id in the same order as
        /// TM188Profile.s_keyMap, where index 3 is key 5 and index 4 is key 4.
        /// </summary>
        private ButtonKeyIndex[] _buttonKeyIdArray = new ButtonKeyIndex[]
        {
            new ButtonKeyIndex(0, 1),
            new ButtonKeyIndex(1, 2),
            new ButtonKeyIndex(2, 3),
            new ButtonKeyIndex(3, 5),
            new ButtonKeyIndex(4, 4),
            new ButtonKeyIndex(5, 10),
            new ButtonKeyIndex(6, 11),
            new ButtonKeyIndex(7, 8),
            new ButtonKeyIndex(8, 9)
        };

        #region DPI運算處理
        /// <summary>
        /// Reports both lift-off and sensor adjustment as supported without asking the device.
        /// </summary>
        protected override void GetSensorAttribute(ref bool isSupportLifted, ref bool isSupportSensorFeature)
        {
            isSupportLifted = isSupportSensorFeature = true;
        }

        public override Dictionary<int, int> DpiDictionary { get => _dpiDictionary; }
        static Dictionary<int, int> _dpiDictionary;
        #endregion

        #region LED运算处理
        public double MinSleepTime { get { return 0; } }
        public double MaxSleepTime { get { return 40; } }

        public byte[] LedEffects { get => _ledEffects; }
        /// <summary>
        /// Effect codes offered for every LED region; GetHardWare copies them into each region's
        /// EffectList in this order.
        /// </summary>
        private byte[] _ledEffects = new byte[] { 1, 2, 3, 5, 4, 0 };
        public override bool IsLedSleepSupport { get => false; }

        #endregion

        public override bool GetHardWare()
        {
            InitButtonLabelPosition();
            if (IsLedDevice)
            {
                // RegionIds, LedRegionType and RegionNameLangId are read at the same index, so the
                // latter two need at least as many entries as RegionIds.
                int ledCount = RegionIds.Length;
                // Clearing first keeps repeated calls from adding the regions twice.
                RegionList.Clear();
                for (int i = 0; i < ledCount; ++i)
                {
                    TgLedRegion region = new TgLedRegion();
                    region.LedId = RegionIds[i];
                    region.ID = i;
                    region.LedType = LedRegionType[i];
                    region.NameId = RegionNameLangId[i];
                    // Each region gets its own copy of LedEffects, so editing one region's effects
                    // leaves the other regions and _ledEffects unchanged.
                    region.EffectList = new List<byte>(LedEffects);
                    RegionList.Add(region);
                }
            }

            if (IsSupportDpi)
            {
                // Both SensorParam members are passed by ref, so they must be fields;
                // GetSensorAttribute sets each to true.
                GetSensorAttribute(ref SensorParam.IsSupportLifted, ref SensorParam.IsSupportSensorAdjust);
            }
            return true;
        }

        public override int NameSize { get => 90; }

        /// <summary>
        /// Maps key ids to language text ids for GetKeyString; ids 20 to 31 are absent, and 32 to
        /// 39 all share one text.
        /// </summary>
        private ButtonIdString[] _standarButtonLanguageIds = new ButtonIdString[]
        {
             new ButtonIdString(0,     179),
             new ButtonIdString(1,     283),
             new ButtonIdString(2,     284),
             new ButtonIdString(3,     285),
             new ButtonIdString(4,     731),
             new ButtonIdString(5,     730),
             new ButtonIdString(6,     731),
             new ButtonIdString(7,     730),
             new ButtonIdString(8,     216),
             new ButtonIdString(9,     215),
             new ButtonIdString(10,    289),
             new ButtonIdString(11,    290),
             new ButtonIdString(12,    291),
             new ButtonIdString(13,    292),
             new ButtonIdString(14,    180),
             new ButtonIdString(15,    535),
             new ButtonIdString(16,    223),
             new ButtonIdString(17,    224),
             new ButtonIdString(18,    225),
             new ButtonIdString(19,    226),
             new ButtonIdString(32,    179),
             new ButtonIdString(33,    179),
             new ButtonIdString(34,    179),
             new ButtonIdString(35,    179),
             new ButtonIdString(36,    179),
             new ButtonIdString(37,    179),
             new ButtonIdString(38,    179),
             new ButtonIdString(39,    179)
        };

        /// <summary>
        /// A linear search returns the text for the first matching key id; an id missing from the
        /// table, such as 25, falls back to LangKey.DpiMouse.
        /// </summary>
        public override string GetKeyString(int keyId)
        {
            LangKey langId = LangKey.DpiMouse;
            for (int i = 0; i < _standarButtonLanguageIds.Length; ++i)
            {
                if (_standarButtonLanguageIds[i].KeyId == keyId)
                {
                    langId = (LangKey)_standarButtonLanguageIds[i].LangId;
                    break;
                }
            }
            return Language.GetText(langId);
        }



        #region QF按鍵轉換
        /// <summary>
        /// Decodes one key's raw record. paramData holds four bytes per key from byte 96, with
        /// keyId counted from 1; the first byte picks the case and later bytes carry details.
        /// Macro-style entries come from keyData instead. A record type not handled below, or an
        /// unmatched sub-code, leaves functionId 1 with all parameter bytes zero.
        /// </summary>
        public override void QfButtonToWelveren(int keyId, byte[] paramData, byte[] keyData, byte[] macroData, out byte functionId, out byte[] param)
        {
            // keyId 1 reads bytes 96 to 99, and keyId 5 reads bytes 112 to 115.
            int offset = 96 + (keyId - 1) * 4;
            functionId = 1;
            param = new byte[5];
            switch (paramData[offset])
            {
                case 0://无功能
                    functionId = 0;
                    break;
                case 1://鼠标功能
                    functionId = 1;
                    // Keys 5 and 4 get fixed codes. Other keys turn the set bit into a code: 0x04
                    // gives log2 4 + 1 = 3, and 0x01 gives 1.
                    if (keyId == 5) { param[0] = 0x05; }
                    else if (keyId == 4) { param[0] = 0x04; }
                    else
                    {
                        param[0] = (byte)(Math.Log(paramData[offset + 1], 2) + 1);
                    }
                    break;
                case 2://多媒体
                    // Sub-codes 1, 2 and 3 map to function ids 19, 16 and 17; any other sub-code
                    // keeps functionId 1.
                    if (paramData[offset + 1] == 0x01)
                    {
                        functionId = 19;
                    }
                    else if (paramData[offset + 1] == 0x02)
                    {
                        functionId = 16;
                    }
                    else if (paramData[offset + 1] == 0x03)
                    {
                        functionId = 17;
                    }
                    break;
                case 3://切换DPI档位： 
                    functionId = 34;
                    param[0] = paramData[offset + 1] == 0x02 ? (byte)1 : (byte)0xff;
                    break;
                case 4:
                    param[0] = 1;
                    // If the third byte is 2, the result is function 2 with only param[0] set;
                    // otherwise it is function 3, which also copies the second byte into param[2].
                    if (paramData[offset + 2] == 2)
                    {
                        functionId = 2;
                    }
                    else
                    {
                        functionId = 3;
                        param[2] = paramData[offset + 1];
                    }
                    break;
                case 5://宏键
                    // keyData holds 32 bytes per key, so keyId 2 starts at byte 32. Its first
                    // byte, 2, 4 or 6, selects one, two or three 3-byte entries; each entry is a
                    // type byte followed by values.
                    int offset2 = (keyId - 1) * 32;
                    if (keyData[offset2] == 2)
                    {
                        // A single entry: type 0x80 fills param[0], 0x81 fills param[1], and 0x82
                        // gives function 8 with the entry's two value bytes stored in reverse
                        // order. Any other type keeps functionId 1.
                        if (keyData[offset2 + 1] == 0x80)
                        {
                            functionId = 6;
                            param[0] = keyData[offset2 + 2];
                            break;
                        }
                        else if (keyData[offset2 + 1] == 0x81)
                        {
                            functionId = 6;
                            param[1] = keyData[offset2 + 2];
                            break;
                        }
                        else if (keyData[offset2 + 1] == 0x82)
                        {
                            functionId = 8;
                            param[0] = keyData[offset2 + 3];
                            param[1] = keyData[offset2 + 2];
                            break;
                        }
                    }
                    else if (keyData[offset2] == 4)    //组合键
                    {
                        functionId = 6;
                        // Two entries: type 0x80 values are OR'd into param[0], and type 0x81
                        // values fill param[1], then param[2]. For example, (0x80, 0x01) and
                        // (0x81, 0x04) give param[0] 0x01 and param[1] 0x04. A 0x81 value of zero
                        // leaves param[1] looking empty, so the next 0x81 value lands there too.
                        for (int i = 0; i < 2; ++i)
                        {
                            if (keyData[offset2 + i * 3 + 1] == 0x80)
                            {
                                param[0] |= keyData[offset2 + i * 3 + 2];
                            }
                            else if (keyData[offset2 + i * 3 + 1] == 0x81)
                            {
                                functionId = 6;
                                if (param[1] == 0)
                                {
                                    param[1] = keyData[offset2 + i * 3 + 2];
                                }
                                else
                                {
                                    param[2] = keyData[offset2 + i * 3 + 2];
                                }
                            }
                        }
                        break;
                    }
                    else if (keyData[offset2] == 6)
                    {
                        functionId = 6;
                        // Three entries fill the same way, with a third 0x81 value going to
                        // param[3]. For example, 0x80 values 0x01 and 0x02 plus a 0x81 value of
                        // 0x04 give param[0] 0x03 and param[1] 0x04.
                        for (int i = 0; i < 3; ++i)
                        {
                            if (keyData[offset2 + i * 3 + 1] == 0x80)
                            {
                                param[0] |= keyData[offset2 + i * 3 + 2];
                            }
                            else if (keyData[offset2 + i * 3 + 1] == 0x81)
                            {
                                functionId = 6;
                                if (param[1] == 0)
                                {
                                    param[1] = keyData[offset2 + i * 3 + 2];
                                }
                                else if (param[2] == 0)
                                {
                                    param[2] = keyData[offset2 + i * 3 + 2];
                                }
                                else
                                {
                                    param[3] = keyData[offset2 + i * 3 + 2];
                                }
                            }
                        }
                        break;
                    }
                    break;
                case 6://DPI开启/关闭
                    // A second byte of 0xff keeps the defaults, 0xfe and 0xfd give functions 13
                    // and 14, and any other value gives function 12 with the third byte in
                    // param[2].
                    if (paramData[offset + 1] == 0xff)
                    {
                        break;
                    }
                    else if (paramData[offset + 1] == 0xfe)
                    {
                        functionId = 13;
                    }
                    else if (paramData[offset + 1] == 0xfd)
                    {
                        functionId = 14;
                    }
                    else
                    {
                        functionId = 12;
                        param[2] = paramData[offset + 2];
                    }
                    break;
                case 8:
                    functionId = 0x1E;
                    break;
                case 9:
                    functionId = 0x1B;
                    break;            
                // Gives function 4 with param[0] set to 0xff when the second byte is 0x02 and to 1
                // otherwise, the reverse of the type 3 mapping.
                case 11://ANGLE SNAPPING Key
                    functionId = 4;   //跳macro
                    param[0] = paramData[(offset + 1)] == 0x02 ? (byte)0xff : (byte)1;//Macro Key
                    break;
                case 7://MOTION SYNC Key
                case 10://Ripple Control Key
                    break;
            }
        }
        #endregion
    }
}
