/*
 * Supplies the factory defaults for one mouse profile: a normal key layer, an Fn key layer, five
 * DPI levels and a set of LED regions. Two static tables hold the default key assignments, and
 * SetDefaultParam copies them into the profile's own button lists along with the DPI and LED
 * values. Every constructor calls SetDefaultParam, so each new profile starts from these defaults.
 * GetDefaultKeyButtonParam rebuilds one default key entry on demand, using a zero-based position
 * that matches the order of the tables.
 */
using System;
using System.Windows;

namespace BelteTor
{
    [Serializable]
    public class TM238Profile : TgLedDpiMouseProfile
    {
        #region default keyMap
        /// <summary>
        /// Each entry holds a key id, a function code and five data bytes. The position of each
        /// entry matters: GetDefaultKeyButtonParam uses the same order (position 0 is key 1,
        /// position 5 is key 10, position 7 is key 9, and so on). Reordering the entries would
        /// break that match. Keys 16 and 17 carry the same hotkey data as keys 5 and 4.
        /// </summary>
        public static readonly ProfileKeyButtonParam[] s_keyMap = new ProfileKeyButtonParam[]
        {
            new ProfileKeyButtonParam(
                1,
                (byte)TMKeyFunction.KF_HotKey,
                new byte[]{1, 0, 0, 0, 0}),

            new ProfileKeyButtonParam(
                2,
                (byte)TMKeyFunction.KF_HotKey,
                new byte[]{2, 0, 0, 0, 0}),

            new ProfileKeyButtonParam(
                3,
                (byte)TMKeyFunction.KF_HotKey,
                new byte[]{3, 0, 0, 0, 0}),

            new ProfileKeyButtonParam(
                4,
                (byte)TMKeyFunction.KF_HotKey,
                new byte[]{4, 0, 0, 0, 0}),

            new ProfileKeyButtonParam(
                5,
                (byte)TMKeyFunction.KF_HotKey,
                new byte[]{5, 0, 0, 0, 0}),

            new ProfileKeyButtonParam(
                10,
                (byte)TMKeyFunction.KF_Fn,
                new byte[]{1, 0x00, 0, 0x00, 0}),

            new ProfileKeyButtonParam(
                11,
                (byte)TMKeyFunction.KF_Fn,
                new byte[]{0xFF, 0x00, 0, 0x00, 0}),

            new ProfileKeyButtonParam(
                9,
                (byte)TMKeyFunction.KF_WheelCombo,
                new byte[]{0, 0, 0, 0, 0}),

            new ProfileKeyButtonParam(
                8,
                (byte)TMKeyFunction.KF_DpiFirst,
                new byte[]{0, 0, 0, 0, 0}),

            new ProfileKeyButtonParam(
                14,
                (byte)TMKeyFunction.KF_LampBrightness,
                new byte[]{1, 144, 1, 144, 0}),

            new ProfileKeyButtonParam(
                15,
                (byte)TMKeyFunction.KF_DpiCombo,
                new byte[]{0, 0, 0, 0, 0}),

            new ProfileKeyButtonParam(
                16,
                (byte)TMKeyFunction.KF_HotKey,
                new byte[]{5, 0, 0, 0, 0}),

            new ProfileKeyButtonParam(
                17,
                (byte)TMKeyFunction.KF_HotKey,
                new byte[]{4, 0, 0, 0, 0}),

            new ProfileKeyButtonParam(
                18,
                (byte)TMKeyFunction.KF_Media,
                new byte[]{8, 8, 0, 0, 0}),

            new ProfileKeyButtonParam(
                19,
                (byte)TMKeyFunction.KF_Media,
                new byte[]{8, 7, 0, 0, 0})
        };

        // Fn 后
        public static readonly ProfileKeyButtonParam[] s_fnKeyMap = new ProfileKeyButtonParam[]
        {
            new ProfileKeyButtonParam(
                1,
                (byte)TMKeyFunction.KF_HotKey,
                new byte[]{1, 0, 0, 0, 0}),

            new ProfileKeyButtonParam(
                2,
                (byte)TMKeyFunction.KF_HotKey,
                new byte[]{2, 0, 0, 0, 0}),

            new ProfileKeyButtonParam(
                3,
                (byte)TMKeyFunction.KF_HotKey,
                new byte[]{3, 0, 0, 0, 0}),

            new ProfileKeyButtonParam(
                4,
                (byte)TMKeyFunction.KF_HotKey,
                new byte[]{4, 0, 0, 0, 0}),

            new ProfileKeyButtonParam(
                5,
                (byte)TMKeyFunction.KF_HotKey,
                new byte[]{5, 0, 0, 0, 0}),

            new ProfileKeyButtonParam(
                10,
                (byte)TMKeyFunction.KF_DpiLoop,
                new byte[]{1, 0, 16, 0, 0}),

            new ProfileKeyButtonParam(
                11,
                (byte)TMKeyFunction.KF_DpiLoop,
                new byte[]{0xFF, 0, 16, 0, 0}),

            new ProfileKeyButtonParam(
                9,
                (byte)TMKeyFunction.KF_WheelCombo,
                new byte[]{0, 0, 0, 0, 0}),

            new ProfileKeyButtonParam(
                8,
                (byte)TMKeyFunction.KF_DpiFirst,
                new byte[]{0, 0, 0, 0, 0}),

            new ProfileKeyButtonParam(
                14,
                (byte)TMKeyFunction.KF_LampBrightness,
                new byte[]{1, 144, 1, 144, 0}),

            new ProfileKeyButtonParam(
                15,
                (byte)TMKeyFunction.KF_DpiCombo,
                new byte[]{0, 0, 0, 0, 0}),

            new ProfileKeyButtonParam(
                16,
                (byte)TMKeyFunction.KF_HotKey,
                new byte[]{5, 0, 0, 0, 0}),

            new ProfileKeyButtonParam(
                17,
                (byte)TMKeyFunction.KF_HotKey,
                new byte[]{4, 0, 0, 0, 0}),

            new ProfileKeyButtonParam(
                18,
                (byte)TMKeyFunction.KF_Media,
                new byte[]{8, 8, 0, 0, 0}),

            new ProfileKeyButtonParam(
                19,
                (byte)TMKeyFunction.KF_Media,
                new byte[]{8, 7, 0, 0, 0})
        };
        #endregion

        #region construction
        /// <summary>
        /// The base class is built with its parameterless constructor; only the defaults are set
        /// here.
        /// </summary>
        public TM238Profile()
        {
            SetDefaultParam();
        }
        /// <summary>
        /// The base constructor stores the identity fields first, then the button, DPI and LED
        /// lists are filled with defaults.
        /// </summary>
        public TM238Profile(int id, byte profileId, string name, bool isOnBoard)
            : base(id, profileId, name, isOnBoard)
        {
            SetDefaultParam();
        }
        public TM238Profile(ProfileBase profile)
        { 
            // Defaults are set before Copy, so the copied profile's values land on top of them and
            // are not wiped out afterwards.
            SetDefaultParam();
            this.Copy(profile);
        }
        #endregion

        #region Property
        // @return the keyMap default
        public override ProfileKeyButtonParam[] KeyMap { get { return s_keyMap; } }

        
        // @return the FN keyMap default
        public override ProfileKeyButtonParam[] FnKeyMap { get { return s_fnKeyMap; } }
        #endregion

        #region public method

        /// <summary>
        /// Clears and rebuilds each list, so calling it again resets the profile instead of
        /// appending duplicates. Subclasses that override KeyMap or FnKeyMap change what is copied
        /// here.
        /// </summary>
        public override void SetDefaultParam()
        {
            ButtonsParam.Clear();
            for (int i = 0; i < KeyMap.Length; i++)
            {
                // A new ProfileKeyButtonParam is built for each row, so the profile's list holds
                // its own entry objects rather than the table's.
                ButtonsParam.Add(new ProfileKeyButtonParam(KeyMap[i].KeyId, KeyMap[i].FunctionId, KeyMap[i].Data));
            }

            FnButtonsParam.Clear();
            for (int i = 0; i < FnKeyMap.Length; i++)
            {
                // The Fn table differs from the normal table only at keys 10 and 11, which take
                // KF_DpiLoop instead of KF_Fn.
                FnButtonsParam.Add(new ProfileKeyButtonParam(FnKeyMap[i].KeyId, FnKeyMap[i].FunctionId, FnKeyMap[i].Data));
            }

            // Five levels are declared, and the list below gets ten entries: each of the five
            // values from 400 to 6400 appears twice in a row, and each value doubles the one
            // before.
            DpiParam.LevelCount = 5;
            DpiParam.ActiveStage = 3;
            DpiParam.Speed = 1;
            DpiParam.Rate = 8;
            DpiParam.DpiValueList.Clear();
            DpiParam.DpiValueList.Add(400);
            DpiParam.DpiValueList.Add(400);
            DpiParam.DpiValueList.Add(800);
            DpiParam.DpiValueList.Add(800);
            DpiParam.DpiValueList.Add(1600);
            DpiParam.DpiValueList.Add(1600);
            DpiParam.DpiValueList.Add(3200);
            DpiParam.DpiValueList.Add(3200);
            DpiParam.DpiValueList.Add(6400);
            DpiParam.DpiValueList.Add(6400);


            LedParams.Clear();
            // Builds one LED entry per default region. DEFAULT_LED_REGION_ID must have at least
            // DEFAULT_LED_REGION_COUNT entries, or the indexing at the end of the loop fails.
            for (int i = 0; i < DEFAULT_LED_REGION_COUNT; i++)
            {
                ProfileLedParam param = new ProfileLedParam();
                param.ActiveEffect = 5;
                param.Brightness = 0xFF;
                param.Speed = 0;
                param.Flag = 0;
                // The color list is cleared before the three bytes are added, so it holds exactly
                // three entries whatever the new object started with.
                param.ColorList.Clear();
                param.ColorList.Add(0xFF);
                param.ColorList.Add(0x00);
                param.ColorList.Add(0x00);
                param.RegionId = DEFAULT_LED_REGION_ID[i];
                LedParams.Add(param);
            }

        }

        /// <summary>
        /// Id is a zero-based position in the default tables, not a key id. It returns null for any
        /// Id outside 0 to 14. fnLayer matters only for positions 5 and 6; every other position
        /// gives the same entry on both layers.
        /// </summary>
        public override ProfileKeyButtonParam GetDefaultKeyButtonParam(int Id, bool fnLayer)
        {
            ProfileKeyButtonParam param = null;

            // A fresh five-byte array starts as all zeros, so any byte a case leaves unset matches
            // the zeros in the static tables.
            byte[] para = new byte[5];
            switch (Id)
            {
                case 0:
                case 1:                               
                case 2:
                case 3:
                case 4:
                    // The key id and the first data byte are both the position plus one. For
                    // example, Id 3 gives key 4 with data {4,0,0,0,0}, which matches the fourth
                    // entry of s_keyMap.
                    para[0] = (byte)(Id + 1);
                    param = new ProfileKeyButtonParam(Id + 1, (byte)TMKeyFunction.KF_HotKey, para);
                    break;
                case 5:
                    // On the Fn layer, key 10 becomes KF_DpiLoop with data {1,0,16,0,0}, as in
                    // s_fnKeyMap. Otherwise it is KF_Fn with data {1,0,0,0,0}, as in s_keyMap.
                    if (fnLayer)
                    {
                        para[0] = 0x01;
                        para[2] = 16;
                        param = new ProfileKeyButtonParam(10, (byte)TMKeyFunction.KF_DpiLoop, para);
                    }
                    else
                    {
                        para[0] = 1;
                        param = new ProfileKeyButtonParam(10, (byte)TMKeyFunction.KF_Fn, para);
                    }
                    break;
                case 6:
                    // This mirrors case 5 for key 11, with 0xFF as the first byte on both layers.
                    if (fnLayer)
                    {
                        para[0] = 0xFF;
                        para[2] = 16;
                        param = new ProfileKeyButtonParam(11, (byte)TMKeyFunction.KF_DpiLoop, para);
                    }
                    else
                    {
                        para[0] = 0xFF;
                        param = new ProfileKeyButtonParam(11, (byte)TMKeyFunction.KF_Fn, para);
                    }
                    break;
                // Positions 7, 8 and 10 use all-zero data, as their table entries do.
                case 7:
                    param = new ProfileKeyButtonParam(9,
                        (byte)TMKeyFunction.KF_WheelCombo, para);
                    break;
                case 8:
                    param = new ProfileKeyButtonParam(8,
                        (byte)TMKeyFunction.KF_DpiFirst, para);
                    break;
                case 9:
                    {
                        // These four bytes copy the key 14 entry of both tables, {1,144,1,144,0}.
                        para[0] = 1;
                        para[1] = 144;
                        para[2] = 1;
                        para[3] = 144;
                        param = new ProfileKeyButtonParam(14,
                            (byte)TMKeyFunction.KF_LampBrightness, para);
                        break;
                    }

                case 10:
                    param = new ProfileKeyButtonParam(15,
                        (byte)TMKeyFunction.KF_DpiCombo, para);
                    break;
                case 11:
                    {
                        // Key 16 reuses hotkey data 5, the same as key 5. Likewise, key 17 below
                        // reuses data 4.
                        para[0] = 5;
                        param = new ProfileKeyButtonParam(16,
                       (byte)TMKeyFunction.KF_HotKey, para);
                        break;
                    }

                case 12:
                    para[0] = 4;
                    param = new ProfileKeyButtonParam(17,
                     (byte)TMKeyFunction.KF_HotKey, para);
                    break;

                case 13:
                    // Keys 18 and 19 share a first byte of 8 and differ only in the second byte, 8
                    // or 7, as in both tables.
                    para[0] = 8;
                    para[1] = 8;
                    param = new ProfileKeyButtonParam(18,
                     (byte)TMKeyFunction.KF_Media, para);
                    break;

                case 14:
                    para[0] = 8;
                    para[1] = 7;
                    param = new ProfileKeyButtonParam(19,
                     (byte)TMKeyFunction.KF_Media, para);
                    break;
            }
            return param;
        }
        #endregion
    }
}
