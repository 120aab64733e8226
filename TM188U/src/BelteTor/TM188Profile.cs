/*
 * Builds this mouse's factory profile. Two static tables give each button's default key id,
 * function id and five data bytes, one table for the normal layer and one for the Fn layer.
 * SetDefaultParam copies both tables into the button lists and sets response time, DPI stages,
 * sensor switches and LED regions. Every constructor calls SetDefaultParam, and the copying one
 * calls it before Copy. GetDefaultKeyButtonParam rebuilds one button's default from its zero-based
 * index and matches the tables entry by entry, so the two must change together.
 */
using System;
using System.Collections.Generic;

namespace BelteTor
{
    [Serializable]
    public class TM188Profile : TgLedDpiMouseProfile
    {
        public TM188Profile()
        {
            SetDefaultParam();
        }

        public TM188Profile(int id, byte profileId, string name, bool isOnBoard)
         : base(id, profileId, name, isOnBoard)
        {
            SetDefaultParam();
        }

        /// <summary>
        /// Factory values are loaded first and Copy runs afterwards, so whatever Copy takes from
        /// profile replaces them; reversing the two calls would overwrite the copied settings with
        /// defaults.
        /// </summary>
        public TM188Profile(ProfileBase profile)
        {
            SetDefaultParam();
            Copy(profile);
        }

        public override FirmwareType FwType => FirmwareType.QF;

        #region Default 功能
        /// <summary>
        /// Normal-layer defaults in button-index order 0 to 8. The key ids 1, 2, 3, 5, 4, 10, 11,
        /// 8, 9 follow TM188U's ButtonKeyIdArray, with 5 placed before 4.
        /// </summary>
        public static readonly ProfileKeyButtonParam[] s_keyMap = new ProfileKeyButtonParam[]{
            new ProfileKeyButtonParam(1,  0x01, new byte[]{0x01, 0x00, 0x00, 0x00, 0x00}),//Left Click = 0
            new ProfileKeyButtonParam(2,  0x01, new byte[]{0x02, 0x00, 0x00, 0x00, 0x00}),//Right Click = 0
            new ProfileKeyButtonParam(3,  0x01, new byte[]{0x03, 0x00, 0x00, 0x00, 0x00}),//Scroll Click = 0
            new ProfileKeyButtonParam(5,  0x01, new byte[]{0x05, 0x00, 0x00, 0x00, 0x00}),//Back  = 0
            new ProfileKeyButtonParam(4,  0x01, new byte[]{0x04, 0x00, 0x00, 0x00, 0x00}),//Forward = 0
            new ProfileKeyButtonParam(10, 0x04, new byte[]{0x01, 0x00, 0x00, 0x00, 0x00}),//DPI = Open
            new ProfileKeyButtonParam(11, 0x04, new byte[]{0xff, 0x00, 0x00, 0x00, 0x00}),//CLOSE  = Closed
            new ProfileKeyButtonParam(8, 0x11, new byte[]{0x00, 0x00, 0x00, 0x00, 0x00}),
            new ProfileKeyButtonParam(9, 0x10, new byte[]{0x00, 0x00, 0x00, 0x00, 0x00}),
        };

        /// <summary>
        /// Fn-layer defaults, the same as s_keyMap except at indexes 5 and 6, which use function
        /// 0x05 and set the third data byte to 0x0A.
        /// </summary>
        public static readonly ProfileKeyButtonParam[] s_fnKeyMap = new ProfileKeyButtonParam[]{
            new ProfileKeyButtonParam(1,  0x01, new byte[]{0x01, 0x00, 0x00, 0x00, 0x00}),//Left Click = 0
            new ProfileKeyButtonParam(2,  0x01, new byte[]{0x02, 0x00, 0x00, 0x00, 0x00}),//Right Click = 0
            new ProfileKeyButtonParam(3,  0x01, new byte[]{0x03, 0x00, 0x00, 0x00, 0x00}),//Scroll Click = 0
            new ProfileKeyButtonParam(5,  0x01, new byte[]{0x05, 0x00, 0x00, 0x00, 0x00}),//Back  = 0
            new ProfileKeyButtonParam(4,  0x01, new byte[]{0x04, 0x00, 0x00, 0x00, 0x00}),//Forward = 0
            new ProfileKeyButtonParam(10, 0x05, new byte[]{0x01, 0x00, 0x0A,0x00,0x00}),//DPI UP = Open
            new ProfileKeyButtonParam(11, 0x05, new byte[]{0xff, 0x00, 0x0A,0x00,0x00}),//DPI DOWN = Closed
            new ProfileKeyButtonParam(8, 0x11, new byte[]{0x00, 0x00, 0x00, 0x00, 0x00}),
            new ProfileKeyButtonParam(9, 0x10, new byte[]{0x00, 0x00, 0x00, 0x00, 0x00}),
        };
        #endregion

        #region 屬性
        /// <summary>
        /// Both properties return the shared static arrays themselves, so changing an element
        /// through one profile changes it for every profile.
        /// </summary>
        public ProfileKeyButtonParam[] KeyMap { get => s_keyMap; }
        public ProfileKeyButtonParam[] FnKeyMap { get => s_fnKeyMap; }
        #endregion

        //出廠值
        #region 出廠值
        public override void SetDefaultParam()
        {
            ButtonsParam.Clear();
            FnButtonsParam.Clear();
            // Both tables are walked with KeyMap.Length, so s_fnKeyMap needs at least as many
            // entries as s_keyMap; with nine each, every layer gets nine entries.
            for (int i = 0; i < KeyMap.Length; ++i)
            {
                ButtonsParam.Add(new ProfileKeyButtonParam(KeyMap[i].KeyId, KeyMap[i].FunctionId, KeyMap[i].Data));
                FnButtonsParam.Add(new ProfileKeyButtonParam(FnKeyMap[i].KeyId, FnKeyMap[i].FunctionId, FnKeyMap[i].Data));
            }

            KeyResponseTime = 0x08;
            DpiParam.LevelCount = 5;
            DpiParam.ActiveStage = 3;
            DpiParam.Speed = 0;
            DpiParam.Rate = 1;
            DpiParam.SensorParam.LiftedDistance = 1;
            DpiParam.SensorParam.IsRippleControlOn = DpiParam.SensorParam.IsAngleSnappingOn = false;
            DpiParam.SensorParam.IsMotionSyncOn = true;

            // Ten values, two per stage, for the five stages set in LevelCount: 400, 800, 1600,
            // 3200 and 6400 each appear twice.
            DpiParam.DpiValueList = new List<int> { 400, 400, 800, 800, 1600, 1600, 3200, 3200, 6400, 6400 };

            // One LED entry per default region, all with the same effect, brightness 0xff and an
            // empty color list; region ids are taken in order from DEFAULT_LED_REGION_ID.
            LedParams.Clear();
            for (int i = 0; i < DEFAULT_LED_REGION_COUNT; ++i)
            {
                ProfileLedParam ledParam = new ProfileLedParam();
                ledParam.ActiveEffect = 0x1D;
                ledParam.Brightness = 0xff;
                ledParam.Speed = 0x00;
                ledParam.Flag = 0x00;
                ledParam.ColorList = new List<byte>();
                ledParam.RegionId = DEFAULT_LED_REGION_ID[i];
                LedParams.Add(ledParam);
            }
        }
        #endregion

        #region Default 按鍵
        /// <summary>
        /// For every Id from 0 to 8, the result equals the entry at that index in s_keyMap, or in
        /// s_fnKeyMap when fnLayer is true; any other Id returns null.
        /// </summary>
        public override ProfileKeyButtonParam GetDefaultKeyButtonParam(int Id, bool fnLayer)
        {
            // A fresh zero-filled buffer on each call, so only the bytes set below are nonzero and
            // no two results share data.
            byte[] paramData = new byte[5];

            ProfileKeyButtonParam buttonParam = null;
            switch (Id)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                    // Indexes 3 and 4 are handled apart because their key ids are swapped: index 3
                    // gives key 5 and index 4 gives key 4, while index 2, for example, gives key 3
                    // with data byte 3.
                    if (Id == 3)
                    {
                        paramData[0] = 0x5;
                        buttonParam = new ProfileKeyButtonParam(5, 0x01, paramData);
                    }
                    else if (Id == 4)
                    {
                        paramData[0] = 0x4;
                        buttonParam = new ProfileKeyButtonParam(4, 0x01, paramData);
                    }
                    else
                    {
                        paramData[0] = (byte)(Id + 1);
                        buttonParam = new ProfileKeyButtonParam(Id + 1, 0x01, paramData);
                    }
                    break;

                case 5://dpi up
                    if (fnLayer)
                    {
                        paramData[0] = 0x01;   //Open DPI Up
                        paramData[2] = 0x0A;
                        buttonParam = new ProfileKeyButtonParam(10, 0x05, paramData);
                    }
                    else
                    {
                        paramData[0] = 0x01;
                        buttonParam = new ProfileKeyButtonParam(10, 0x04, paramData);
                    }
                    break;
                case 6://dpi down
                    if (fnLayer)
                    {
                        paramData[0] = 0xff;
                        paramData[2] = 0x0A;
                        buttonParam = new ProfileKeyButtonParam(11, 0x05, paramData);
                    }
                    else
                    {
                        paramData[0] = 0xff;
                        buttonParam = new ProfileKeyButtonParam(11, 0x04, paramData);//Dpi Key
                    }
                    break;
                case 7:
                    buttonParam = new ProfileKeyButtonParam(8, 0x11, paramData);
                    break;
                case 8:
                    buttonParam = new ProfileKeyButtonParam(9, 0x10, paramData);
                    break;
            }
            return buttonParam;
        }
        #endregion
    }
}
