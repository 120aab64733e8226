/*
 * Fills a mouse profile with default settings: a normal and an Fn-layer list of key bindings
 * copied from static tables chosen by profile id 1 to 4, a key response time, five DPI levels with
 * sensor and DPI-light settings, and one lighting entry per default region. SetDefaultParam reads
 * the id already on the object. SetDefaultParamByID stores the given id first and then sets
 * identical values. GetDefaultKeyButtonParam rebuilds one binding by its position, and for
 * positions 0 to 13 it returns the same key id, action and data bytes as that row of the matching
 * table.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace BelteTor
{
    /// <summary>
    /// Every value written here goes into inherited members (ButtonsParam, FnButtonsParam,
    /// KeyResponseTime, DpiParam, LedParams), so the class adds no instance state of its own. The
    /// eight static tables below are shared by all instances.
    /// </summary>
    [Serializable]
    public class TM00AProfile : TgLedDpiMouseProfile
    {
        #region 构造函数

        /// <summary>
        /// The tables are chosen by whatever ProfileId is in place at this point, which comes only
        /// from the base class's own initialization; the int constructor is the one that names a
        /// profile explicitly.
        /// </summary>
        public TM00AProfile()
        {
            SetDefaultParam();
        }

        /// <summary>
        /// SetDefaultParam runs after the base constructor has taken the arguments, so the tables
        /// it picks follow the ProfileId that constructor leaves on the object.
        /// </summary>
        public TM00AProfile(int id, byte profileId, string name, bool isOnBoard) : base(id, profileId, name, isOnBoard)
        {
            SetDefaultParam();
        }

        public TM00AProfile(ProfileBase profile)
        {
            // Defaults go in first and Copy runs after, so any member that Copy assigns overrides
            // its default, while members Copy leaves alone keep the values set here.
            SetDefaultParam();
            Copy(profile);
        }

        public TM00AProfile(int profileId)
        {
            // SetDefaultParamByID is used here instead of SetDefaultParam because it writes
            // ProfileId before choosing tables; for example, new TM00AProfile(3) stores 3 and
            // loads the third pair of tables.
            SetDefaultParamByID(profileId);
        }

        #endregion

        #region 属性

        /// <summary>
        /// Reported the same for every TM00A profile, whatever its ProfileId.
        /// </summary>
        public override FirmwareType FwType => FirmwareType.TM00A;

        #endregion

        #region 方法
        
        /// <summary>
        /// Resets bindings, DPI, sensor and lighting to the defaults for the current ProfileId. The
        /// lists are emptied and refilled, so calling it again replaces the contents rather than
        /// appending. SetDefaultParamByID repeats these values one for one, so a change to a
        /// default here needs the same change there.
        /// </summary>
        public override void SetDefaultParam()
        {
            ProfileKeyButtonParam[] keyMap = null;
            ProfileKeyButtonParam[] fnKeyMap = null;

            // Each id from 1 to 4 selects its own normal and Fn table. The loop below reads both
            // tables, so ProfileId must be in that range when this runs.
            if (ProfileId == 1)
            {
                keyMap = s_keyMap_pf_1;
                fnKeyMap = s_fnKeyMap_pf_1;
            }
            else if (ProfileId == 2)
            {
                keyMap = s_keyMap_pf_2;
                fnKeyMap = s_fnKeyMap_pf_2;
            }
            else if (ProfileId == 3)
            {
                keyMap = s_keyMap_pf_3;
                fnKeyMap = s_fnKeyMap_pf_3;
            }
            else if (ProfileId == 4)
            {
                keyMap = s_keyMap_pf_4;
                fnKeyMap = s_fnKeyMap_pf_4;
            }


            // Clearing first keeps each list at exactly the table length; without it, a second
            // reset would leave 28 bindings in each list.
            ButtonsParam.Clear();
            FnButtonsParam.Clear();
            // Both lists are filled in one loop bounded by the normal table's length, which relies
            // on each normal table and its Fn partner having the same count; all eight tables hold
            // 14 rows in the same key order.
            for (int i = 0; i < keyMap.Length; i++)
            {
                // New entry objects are built from each row, so the lists do not hold the static
                // row objects themselves, and later changes to a list entry's own properties leave
                // the shared tables alone.
                ButtonsParam.Add(new ProfileKeyButtonParam(keyMap[i].KeyId, keyMap[i].FunctionId, keyMap[i].Data));
                FnButtonsParam.Add(new ProfileKeyButtonParam(fnKeyMap[i].KeyId, fnKeyMap[i].FunctionId, fnKeyMap[i].Data));
            }

            KeyResponseTime = 8;

            DpiParam.LevelCount = 5;
            DpiParam.ActiveStage = 4;
            DpiParam.Speed = 0;
            DpiParam.Rate = 1;

            DpiParam.SensorParam.LiftedDistance = 1;
            DpiParam.SensorParam.IsRippleControlOn = DpiParam.SensorParam.IsAngleSnappingOn = false;
            DpiParam.SensorParam.IsMotionSyncOn = true;

            // A new list is assigned on every reset, so no earlier list object is reused. Its ten
            // entries come in equal pairs rising by 400, from 400 to 2000, giving five distinct
            // values to go with LevelCount 5.
            DpiParam.DpiValueList = new List<int> { 400, 400, 800, 800, 1200, 1200, 1600, 1600, 2000, 2000 };

            DpiParam.DpiLed.Effect = 2;
            DpiParam.DpiLed.Speed = 3;
            DpiParam.DpiLed.Brightness = 128;

            // Lighting entries are rebuilt from scratch, one per region, in the order given by
            // DEFAULT_LED_REGION_ID.
            LedParams.Clear();
            for (int i = 0; i < DEFAULT_LED_REGION_COUNT; i++)
            {
                // A fresh ProfileLedParam and a fresh ColorList are made for each region, so a
                // later change to one region's effect or colors does not alter another region.
                ProfileLedParam _param = new ProfileLedParam();

                _param.ActiveEffect = 2;
                _param.Brightness = 9;
                _param.Speed = 9;
                _param.Flag = 0;
                _param.ColorList = new List<byte> { 255, 0, 0 };
                // DEFAULT_LED_REGION_ID is read with the loop counter, so it must hold at least
                // DEFAULT_LED_REGION_COUNT entries.
                _param.RegionId = DEFAULT_LED_REGION_ID[i];

                LedParams.Add(_param);
            }
        }

        /// <summary>
        /// Returns the default binding for one key position. For positions 0 to 13, the result has
        /// the same key id, action type and data bytes as row Id of the current profile's table,
        /// using the Fn table when fnLayer is true, so resetting one key agrees with a full reset.
        /// </summary>
        public override ProfileKeyButtonParam GetDefaultKeyButtonParam(int Id, bool fnLayer)
        {
            ProfileKeyButtonParam buttonParam = null;
            // A new zeroed five-byte array is made on each call, and each case writes only its
            // non-zero bytes; bytes a case does not touch stay 0.
            byte[] data = new byte[5] { 0, 0, 0, 0, 0 };

            switch (Id)
            {
                case 0:     //左键
                case 1:     //右键
                case 2:     //中键
                case 3:     //X1
                case 4:     //X2

                    // The key id and the first data byte are both the position plus one; for
                    // example, Id 2 gives key id 3 with data {3,0,0,0,0}, the third row of every
                    // table.
                    data[0] = (byte)(Id + 1);
                    buttonParam = new ProfileKeyButtonParam(Id + 1, (byte)ProfileActionType.Mouse, data);

                    break;

                case 5:     //滚轮上

                    // Only the wheel positions differ between layers. The Fn layer uses the
                    // ScrollWheel action with data[2] set to 0xA, and the normal layer uses
                    // MouseWheel with only data[0] set, matching the wheel rows of the Fn and
                    // normal tables.
                    if (fnLayer)
                    {
                        data[0] = 1;
                        data[2] = 0xA;
                        buttonParam = new ProfileKeyButtonParam(0xA, (byte)ProfileActionType.ScrollWheel, data);
                    }
                    else
                    {
                        data[0] = 1;
                        buttonParam = new ProfileKeyButtonParam(0xA, (byte)ProfileActionType.MouseWheel, data);
                    }

                    break;
                case 6:     //滚轮下

                    if (fnLayer)
                    {
                        // Scrolling down puts 0xFF in data[0] where scrolling up puts 1, and it
                        // uses key id 0xB instead of 0xA; the choice of layer works the same way
                        // as for scrolling up.
                        data[0] = 0xff;
                        data[2] = 0xA;
                        buttonParam = new ProfileKeyButtonParam(0xB, (byte)ProfileActionType.ScrollWheel, data);
                    }
                    else
                    {
                        data[0] = 0xff;
                        buttonParam = new ProfileKeyButtonParam(0xB, (byte)ProfileActionType.MouseWheel, data);
                    }

                    break;
                case 7:     //DPI循环

                    // The data stays all zeros, as in the 0x8 row of every table, and the result
                    // is the same for both layers.
                    buttonParam = new ProfileKeyButtonParam(0x8, (byte)ProfileActionType.Dpi, data);

                    break;
                case 8:     //Fn

                    // Setting data[1] to 1, with the Disable action and key id 0x31, reproduces
                    // the ninth row of every table.
                    data[1] = 0x1;
                    buttonParam = new ProfileKeyButtonParam(0x31, (byte)ProfileActionType.Disable, data);

                    break;
                case 9:     //Play/Pause

                    // The five Hid positions, 9 through 13, take key ids 0x20 to 0x24 in order,
                    // and their data bytes depend on ProfileId. If ProfileId is outside 1 to 4, no
                    // branch runs and the Hid binding keeps an all-zero data array.
                    if (ProfileId == 1)
                    {
                        data[0] = 1;    //HID
                        data[1] = 6;    //PLAY/PAUSE
                    }
                    else if (ProfileId == 2)
                    {
                        data[0] = 1;    //HID
                        data[1] = 7;    //PLAY/PAUSE
                    }
                    else if (ProfileId == 3)
                    {
                        // Profile 3 leaves data[0] at 0 and places its bytes in data[1] and
                        // data[2], unlike profiles 1, 2 and 4, which set data[0] to 1. The bytes
                        // equal the profile 3 table rows, e.g. {0,0x0F,0x2C,0,0} for key id 0x20.
                        data[1] = 15;
                        data[2] = 0x2C;
                    }
                    else if (ProfileId == 4)
                    {
                        data[0] = 1;    //HID
                        data[1] = 6;    //PREV
                    }

                    buttonParam = new ProfileKeyButtonParam(0x20, (byte)ProfileActionType.Hid, data);

                    break;
                case 10:    //NEXT

                    if (ProfileId == 1)
                    {
                        data[0] = 1;    //HID
                        data[1] = 4;    //NEXT

                    }
                    else if (ProfileId == 2)
                    {
                        data[0] = 1;    //HID
                        data[1] = 23;   //NEXT
                    }
                    else if (ProfileId == 3)
                    {
                        data[1] = 16;
                        data[2] = 0x2C;
                    }
                    else if (ProfileId == 4)
                    {
                        data[0] = 1;    //HID
                        data[1] = 14;   //NEXT
                    }

                    buttonParam = new ProfileKeyButtonParam(0x21, (byte)ProfileActionType.Hid, data);

                    break;
                case 11:    //Mute

                    if (ProfileId == 1)
                    {
                        data[0] = 1;    //HID
                        data[1] = 25;    //Mute
                    }
                    else if (ProfileId == 2)
                    {
                        data[0] = 1;    //HID
                        data[1] = 29;    //Mute
                    }
                    else if (ProfileId == 3)
                    {
                        data[1] = 6;
                        data[2] = 0x2C;
                    }
                    else if (ProfileId == 4)
                    {
                        data[0] = 1;    //HID
                        data[1] = 25;    //Mute
                    }

                    buttonParam = new ProfileKeyButtonParam(0x22, (byte)ProfileActionType.Hid, data);

                    break;
                case 12:    //Vol+

                    if (ProfileId == 1)
                    {
                        data[0] = 1;    //HID
                        data[1] = 19;    //VOL+
                    }
                    else if (ProfileId == 2)
                    {
                        data[0] = 1;    //HID
                        data[1] = 8;    //VOL+
                    }
                    else if (ProfileId == 3)
                    {
                        data[1] = 8;
                        data[2] = 0x2C;
                    }
                    else if (ProfileId == 4)
                    {
                        data[0] = 1;    //HID
                        data[1] = 29;    //VOL+
                    }

                    buttonParam = new ProfileKeyButtonParam(0x23, (byte)ProfileActionType.Hid, data);

                    break;
                case 13:    //VOL-

                    if (ProfileId == 1)
                    {
                        data[0] = 1;    //HID
                        data[1] = 22;    //VOL-
                    }
                    else if (ProfileId == 2)
                    {
                        data[0] = 1;    //HID
                        data[1] = 22;    //VOL-
                    }
                    else if (ProfileId == 3)
                    {
                        // This is the only default binding that fills data[3], giving
                        // {0,23,21,0x2C,0}, the same as the 0x24 row of both profile 3 tables.
                        data[1] = 23;
                        data[2] = 21;
                        data[3] = 0x2C;
                    }
                    else if (ProfileId == 4)
                    {
                        data[0] = 1;    //HID
                        data[1] = 22;    //VOL-
                    }

                    buttonParam = new ProfileKeyButtonParam(0x24, (byte)ProfileActionType.Hid, data);

                    break;
            }

            // Stays null for any Id outside 0 to 13, since no case assigns buttonParam.
            return buttonParam;
        }

        /// <summary>
        /// Sets the same defaults as SetDefaultParam, but the tables are chosen from the argument,
        /// and ProfileId is written first so that later calls such as GetDefaultKeyButtonParam read
        /// the same id.
        /// </summary>
        public void SetDefaultParamByID(int profileId)
        {
            // The cast keeps only the low byte, while the table choice below tests the full int;
            // the two agree for ids 1 to 4, e.g. 3 is stored as 3 and selects the third pair.
            ProfileId = (byte)profileId;

            ProfileKeyButtonParam[] keyMap = null;
            ProfileKeyButtonParam[] fnKeyMap = null;

            if (profileId == 1)
            {
                keyMap = s_keyMap_pf_1;
                fnKeyMap = s_fnKeyMap_pf_1;
            }
            else if (profileId == 2)
            {
                keyMap = s_keyMap_pf_2;
                fnKeyMap = s_fnKeyMap_pf_2;
            }
            else if (profileId == 3)
            {
                keyMap = s_keyMap_pf_3;
                fnKeyMap = s_fnKeyMap_pf_3;
            }
            else if (profileId == 4)
            {
                keyMap = s_keyMap_pf_4;
                fnKeyMap = s_fnKeyMap_pf_4;
            }


            // As in SetDefaultParam, both lists are cleared and then refilled with new entries,
            // fourteen per list, built from the selected rows.
            ButtonsParam.Clear();
            FnButtonsParam.Clear();
            for (int i = 0; i < keyMap.Length; i++)
            {
                ButtonsParam.Add(new ProfileKeyButtonParam(keyMap[i].KeyId, keyMap[i].FunctionId, keyMap[i].Data));
                FnButtonsParam.Add(new ProfileKeyButtonParam(fnKeyMap[i].KeyId, fnKeyMap[i].FunctionId, fnKeyMap[i].Data));
            }

            KeyResponseTime = 8;

            DpiParam.LevelCount = 5;
            DpiParam.ActiveStage = 4;
            DpiParam.Speed = 0;
            DpiParam.Rate = 1;

            DpiParam.SensorParam.LiftedDistance = 1;
            DpiParam.SensorParam.IsRippleControlOn = DpiParam.SensorParam.IsAngleSnappingOn = false;
            DpiParam.SensorParam.IsMotionSyncOn = true;
            

            DpiParam.DpiValueList = new List<int> { 400, 400, 800, 800, 1200, 1200, 1600, 1600, 2000, 2000 };

            DpiParam.DpiLed.Effect = 2;
            DpiParam.DpiLed.Speed = 3;
            DpiParam.DpiLed.Brightness = 128;

            LedParams.Clear();
            // As in SetDefaultParam, each region gets its own parameter object and color list,
            // with RegionId taken from the same index.
            for (int i = 0; i < DEFAULT_LED_REGION_COUNT; i++)
            {
                ProfileLedParam _param = new ProfileLedParam();

                _param.ActiveEffect = 2;
                _param.Brightness = 9;
                _param.Speed = 9;
                _param.Flag = 0;
                _param.ColorList = new List<byte> { 255, 0, 0 };
                _param.RegionId = DEFAULT_LED_REGION_ID[i];

                LedParams.Add(_param);
            }
        }
        #endregion

        #region 默认按键键位映射表

        /// <summary>
        /// Normal-layer defaults for profile 1. The rows are in key-position order 0 to 13: mouse
        /// buttons with key ids 1 to 5, wheel 0xA and 0xB, 0x8 Dpi, 0x31 Disable, then Hid keys
        /// 0x20 to 0x24. GetDefaultKeyButtonParam and both reset methods depend on this order. The
        /// readonly modifier fixes only the array reference, so replacing an element would change
        /// every later reset.
        /// </summary>
        public static readonly ProfileKeyButtonParam[] s_keyMap_pf_1 = new ProfileKeyButtonParam[]{
            new ProfileKeyButtonParam(1, (byte)ProfileActionType.Mouse, new byte[5]{ 1, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(2, (byte)ProfileActionType.Mouse, new byte[5]{ 2, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(3, (byte)ProfileActionType.Mouse, new byte[5]{ 3, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(4, (byte)ProfileActionType.Mouse, new byte[5]{ 4, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(5, (byte)ProfileActionType.Mouse, new byte[5]{ 5, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0xA, (byte)ProfileActionType.MouseWheel, new byte[5]{ 1, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0xB, (byte)ProfileActionType.MouseWheel, new byte[5]{ 0xFF, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x8, (byte)ProfileActionType.Dpi, new byte[5]{ 0x00, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x31, (byte)ProfileActionType.Disable, new byte[5]{ 0x00, 0x01, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x20, (byte)ProfileActionType.Hid, new byte[5]{ 1, 6, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x21, (byte)ProfileActionType.Hid, new byte[5]{ 1, 4, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x22, (byte)ProfileActionType.Hid, new byte[5]{ 1, 25, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x23, (byte)ProfileActionType.Hid, new byte[5]{ 1, 19, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x24, (byte)ProfileActionType.Hid, new byte[5]{ 1, 22, 0x00, 0x00, 0x00 }),
        };

        /// <summary>
        /// Fn-layer partner of the profile 1 table. It is identical except for the two wheel rows,
        /// which use ScrollWheel with data[2] = 0xA instead of MouseWheel. Each Fn table differs
        /// from its normal table only in those two rows.
        /// </summary>
        public static readonly ProfileKeyButtonParam[] s_fnKeyMap_pf_1 = new ProfileKeyButtonParam[]{
            new ProfileKeyButtonParam(1, (byte)ProfileActionType.Mouse, new byte[5]{ 1, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(2, (byte)ProfileActionType.Mouse, new byte[5]{ 2, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(3, (byte)ProfileActionType.Mouse, new byte[5]{ 3, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(4, (byte)ProfileActionType.Mouse, new byte[5]{ 4, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(5, (byte)ProfileActionType.Mouse, new byte[5]{ 5, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0xA, (byte)ProfileActionType.ScrollWheel, new byte[5]{ 1, 0x00, 0xA, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0xB, (byte)ProfileActionType.ScrollWheel, new byte[5]{ 0xFF, 0x00, 0xA, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x8, (byte)ProfileActionType.Dpi, new byte[5]{ 0x00, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x31, (byte)ProfileActionType.Disable, new byte[5]{ 0x00, 0x01, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x20, (byte)ProfileActionType.Hid, new byte[5]{ 1, 6, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x21, (byte)ProfileActionType.Hid, new byte[5]{ 1, 4, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x22, (byte)ProfileActionType.Hid, new byte[5]{ 1, 25, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x23, (byte)ProfileActionType.Hid, new byte[5]{ 1, 19, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x24, (byte)ProfileActionType.Hid, new byte[5]{ 1, 22, 0x00, 0x00, 0x00 }),
        };

        /// <summary>
        /// Shares the first nine rows with profile 1; only the data[1] bytes of the five Hid rows
        /// differ.
        /// </summary>
        public static readonly ProfileKeyButtonParam[] s_keyMap_pf_2 = new ProfileKeyButtonParam[]{
            new ProfileKeyButtonParam(1, (byte)ProfileActionType.Mouse, new byte[5]{ 1, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(2, (byte)ProfileActionType.Mouse, new byte[5]{ 2, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(3, (byte)ProfileActionType.Mouse, new byte[5]{ 3, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(4, (byte)ProfileActionType.Mouse, new byte[5]{ 4, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(5, (byte)ProfileActionType.Mouse, new byte[5]{ 5, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0xA, (byte)ProfileActionType.MouseWheel, new byte[5]{ 1, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0xB, (byte)ProfileActionType.MouseWheel, new byte[5]{ 0xFF, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x8, (byte)ProfileActionType.Dpi, new byte[5]{ 0x00, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x31, (byte)ProfileActionType.Disable, new byte[5]{ 0x00, 0x01, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x20, (byte)ProfileActionType.Hid, new byte[5]{ 1, 7, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x21, (byte)ProfileActionType.Hid, new byte[5]{ 1, 23, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x22, (byte)ProfileActionType.Hid, new byte[5]{ 1, 29, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x23, (byte)ProfileActionType.Hid, new byte[5]{ 1, 8, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x24, (byte)ProfileActionType.Hid, new byte[5]{ 1, 22, 0x00, 0x00, 0x00 }),
        };

        /// <summary>
        /// Fn table for profile 2, with the same Hid bytes as its normal table and the wheel rows
        /// in ScrollWheel form.
        /// </summary>
        public static readonly ProfileKeyButtonParam[] s_fnKeyMap_pf_2 = new ProfileKeyButtonParam[]{
            new ProfileKeyButtonParam(1, (byte)ProfileActionType.Mouse, new byte[5]{ 1, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(2, (byte)ProfileActionType.Mouse, new byte[5]{ 2, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(3, (byte)ProfileActionType.Mouse, new byte[5]{ 3, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(4, (byte)ProfileActionType.Mouse, new byte[5]{ 4, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(5, (byte)ProfileActionType.Mouse, new byte[5]{ 5, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0xA, (byte)ProfileActionType.ScrollWheel, new byte[5]{ 1, 0x00, 0xA, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0xB, (byte)ProfileActionType.ScrollWheel, new byte[5]{ 0xFF, 0x00, 0xA, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x8, (byte)ProfileActionType.Dpi, new byte[5]{ 0x00, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x31, (byte)ProfileActionType.Disable, new byte[5]{ 0x00, 0x01, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x20, (byte)ProfileActionType.Hid, new byte[5]{ 1, 7, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x21, (byte)ProfileActionType.Hid, new byte[5]{ 1, 23, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x22, (byte)ProfileActionType.Hid, new byte[5]{ 1, 29, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x23, (byte)ProfileActionType.Hid, new byte[5]{ 1, 8, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x24, (byte)ProfileActionType.Hid, new byte[5]{ 1, 22, 0x00, 0x00, 0x00 }),
        };

        /// <summary>
        /// Profile 3's Hid rows keep data[0] at 0 and use data[1] and data[2], plus data[3] in the
        /// 0x24 row, matching the profile 3 branches of GetDefaultKeyButtonParam.
        /// </summary>
        public static readonly ProfileKeyButtonParam[] s_keyMap_pf_3 = new ProfileKeyButtonParam[]{
            new ProfileKeyButtonParam(1, (byte)ProfileActionType.Mouse, new byte[5]{ 1, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(2, (byte)ProfileActionType.Mouse, new byte[5]{ 2, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(3, (byte)ProfileActionType.Mouse, new byte[5]{ 3, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(4, (byte)ProfileActionType.Mouse, new byte[5]{ 4, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(5, (byte)ProfileActionType.Mouse, new byte[5]{ 5, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0xA, (byte)ProfileActionType.MouseWheel, new byte[5]{ 1, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0xB, (byte)ProfileActionType.MouseWheel, new byte[5]{ 0xFF, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x8, (byte)ProfileActionType.Dpi, new byte[5]{ 0x00, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x31, (byte)ProfileActionType.Disable, new byte[5]{ 0x00, 0x01, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x20, (byte)ProfileActionType.Hid, new byte[5]{ 0x00, 0x0F, 0x2C, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x21, (byte)ProfileActionType.Hid, new byte[5]{ 0x00, 0x10, 0x2C, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x22, (byte)ProfileActionType.Hid, new byte[5]{ 0x00, 0x06, 0x2C, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x23, (byte)ProfileActionType.Hid, new byte[5]{ 0x00, 0x08, 0x2C, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x24, (byte)ProfileActionType.Hid, new byte[5]{ 0x00, 0x17, 0x15, 0x2C, 0x00 }),
        };

        /// <summary>
        /// Fn table for profile 3. Its Hid rows are byte for byte those of the normal profile 3
        /// table, so only the wheel rows differ.
        /// </summary>
        public static readonly ProfileKeyButtonParam[] s_fnKeyMap_pf_3 = new ProfileKeyButtonParam[]{
            new ProfileKeyButtonParam(1, (byte)ProfileActionType.Mouse, new byte[5]{ 1, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(2, (byte)ProfileActionType.Mouse, new byte[5]{ 2, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(3, (byte)ProfileActionType.Mouse, new byte[5]{ 3, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(4, (byte)ProfileActionType.Mouse, new byte[5]{ 4, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(5, (byte)ProfileActionType.Mouse, new byte[5]{ 5, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0xA, (byte)ProfileActionType.ScrollWheel, new byte[5]{ 1, 0x00, 0xA, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0xB, (byte)ProfileActionType.ScrollWheel, new byte[5]{ 0xFF, 0x00, 0xA, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x8, (byte)ProfileActionType.Dpi, new byte[5]{ 0x00, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x31, (byte)ProfileActionType.Disable, new byte[5]{ 0x00, 0x01, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x20, (byte)ProfileActionType.Hid, new byte[5]{ 0x00, 0x0F, 0x2C, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x21, (byte)ProfileActionType.Hid, new byte[5]{ 0x00, 0x10, 0x2C, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x22, (byte)ProfileActionType.Hid, new byte[5]{ 0x00, 0x06, 0x2C, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x23, (byte)ProfileActionType.Hid, new byte[5]{ 0x00, 0x08, 0x2C, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x24, (byte)ProfileActionType.Hid, new byte[5]{ 0x00, 0x17, 0x15, 0x2C, 0x00 }),
        };

        /// <summary>
        /// Matches profile 1 except for the 0x21 and 0x23 rows, whose data[1] bytes are 14 and 29
        /// instead of 4 and 19.
        /// </summary>
        public static readonly ProfileKeyButtonParam[] s_keyMap_pf_4 = new ProfileKeyButtonParam[]{
            new ProfileKeyButtonParam(1, (byte)ProfileActionType.Mouse, new byte[5]{ 1, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(2, (byte)ProfileActionType.Mouse, new byte[5]{ 2, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(3, (byte)ProfileActionType.Mouse, new byte[5]{ 3, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(4, (byte)ProfileActionType.Mouse, new byte[5]{ 4, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(5, (byte)ProfileActionType.Mouse, new byte[5]{ 5, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0xA, (byte)ProfileActionType.MouseWheel, new byte[5]{ 1, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0xB, (byte)ProfileActionType.MouseWheel, new byte[5]{ 0xFF, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x8, (byte)ProfileActionType.Dpi, new byte[5]{ 0x00, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x31, (byte)ProfileActionType.Disable, new byte[5]{ 0x00, 0x01, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x20, (byte)ProfileActionType.Hid, new byte[5]{ 1, 6, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x21, (byte)ProfileActionType.Hid, new byte[5]{ 1, 14, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x22, (byte)ProfileActionType.Hid, new byte[5]{ 1, 25, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x23, (byte)ProfileActionType.Hid, new byte[5]{ 1, 29, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x24, (byte)ProfileActionType.Hid, new byte[5]{ 1, 22, 0x00, 0x00, 0x00 }),
        };

        /// <summary>
        /// Fn table for profile 4, with the same Hid bytes as its normal table and the wheel rows
        /// in ScrollWheel form.
        /// </summary>
        public static readonly ProfileKeyButtonParam[] s_fnKeyMap_pf_4 = new ProfileKeyButtonParam[]{
            new ProfileKeyButtonParam(1, (byte)ProfileActionType.Mouse, new byte[5]{ 1, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(2, (byte)ProfileActionType.Mouse, new byte[5]{ 2, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(3, (byte)ProfileActionType.Mouse, new byte[5]{ 3, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(4, (byte)ProfileActionType.Mouse, new byte[5]{ 4, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(5, (byte)ProfileActionType.Mouse, new byte[5]{ 5, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0xA, (byte)ProfileActionType.ScrollWheel, new byte[5]{ 1, 0x00, 0xA, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0xB, (byte)ProfileActionType.ScrollWheel, new byte[5]{ 0xFF, 0x00, 0xA, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x8, (byte)ProfileActionType.Dpi, new byte[5]{ 0x00, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x31, (byte)ProfileActionType.Disable, new byte[5]{ 0x00, 0x01, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x20, (byte)ProfileActionType.Hid, new byte[5]{ 1, 6, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x21, (byte)ProfileActionType.Hid, new byte[5]{ 1, 14, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x22, (byte)ProfileActionType.Hid, new byte[5]{ 1, 25, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x23, (byte)ProfileActionType.Hid, new byte[5]{ 1, 29, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x24, (byte)ProfileActionType.Hid, new byte[5]{ 1, 22, 0x00, 0x00, 0x00 }),
        };
        #endregion
    }
}
