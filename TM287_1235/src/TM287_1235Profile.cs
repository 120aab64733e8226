/*
 * Holds the default settings for this mouse's profiles and rebuilds a single key's default on
 * request. Two parallel static tables give the normal and the Fn-layer binding for each of the
 * nine keys, in key-id order 1 to 5, 10, 11, 8, 15. SetDefaultParam copies both tables into the
 * profile along with DPI and LED defaults. Every constructor runs SetDefaultParam, and the copying
 * one then calls Copy so the source's values replace those defaults. GetDefaultKeyButtonParam
 * builds bindings equal to the table entries for the same key, so resetting one key agrees with
 * resetting the whole profile.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows;

namespace BelteTor
{
    /// <summary>
    /// Serializable so stored profile data can name this type, which TgBinder then looks up in this
    /// assembly.
    /// </summary>
    [Serializable]
    public class TM287_1235Profile : TgLedDpiMouseProfile
    {
        public TM287_1235Profile()
            : base()
        {
            SetDefaultParam();
        }

        public TM287_1235Profile(int id, byte profileId, string name, bool isOnBoard)
            : base(id, profileId, name, isOnBoard)
        {
            SetDefaultParam();
        }

        /// <summary>
        /// With no explicit base call, the parameterless base constructor runs first; defaults are
        /// set before Copy so anything Copy leaves alone keeps its default.
        /// </summary>
        public TM287_1235Profile(ProfileBase profile)
        {
            SetDefaultParam();
            Copy(profile);
        }

        public override FirmwareType FwType { get { return FirmwareType.Mouse; } }

        public ProfileKeyButtonParam[] KeyMap { get { return s_keyMap; } }
        public ProfileKeyButtonParam[] FnKeyMap { get { return s_fnKeyMap; } }
        /// <summary>
        /// Each entry holds a key id, a function id and five data bytes; for keys 1 to 5 the first
        /// data byte repeats the key id, and keys 8 and 15 carry all-zero data.
        /// </summary>
        public static readonly ProfileKeyButtonParam[] s_keyMap = new ProfileKeyButtonParam[ ]
        {
            new ProfileKeyButtonParam(1, (byte)FunctionId.ID_LEFT_KEY, new byte[]{0x01, 0x00, 0x00, 0x00, 0x00}),
            new ProfileKeyButtonParam(2, (byte)FunctionId.ID_LEFT_KEY, new byte[]{0x02, 0x00, 0x00, 0x00, 0x00}),
            new ProfileKeyButtonParam(3, (byte)FunctionId.ID_LEFT_KEY, new byte[]{0x03, 0x00, 0x00, 0x00, 0x00}),
            new ProfileKeyButtonParam(4, (byte)FunctionId.ID_LEFT_KEY, new byte[]{0x04, 0x00, 0x00, 0x00, 0x00}),
            new ProfileKeyButtonParam(5, (byte)FunctionId.ID_LEFT_KEY, new byte[]{0x05, 0x00, 0x00, 0x00, 0x00}),
            new ProfileKeyButtonParam(10, (byte)FunctionId.ID_SYSTEM_FUNCTION, new byte[]{0x01, 0x00, 0x00, 0x00, 0x00}),
            new ProfileKeyButtonParam(11, (byte)FunctionId.ID_SYSTEM_FUNCTION, new byte[]{0xFF, 0x00, 0x00, 0x00, 0x00}),
            new ProfileKeyButtonParam(8, (byte)FunctionId.ID_GRAPHICAL_MACRO, new byte[5]),
            new ProfileKeyButtonParam(15, (byte)FunctionId.ID_POLLING_RATE, new byte[5])
        };

        /// <summary>
        /// Same keys in the same order as s_keyMap; only keys 10 and 11 differ, using the Fn system
        /// function and a third data byte of 0x0A.
        /// </summary>
        public static readonly ProfileKeyButtonParam[] s_fnKeyMap = new ProfileKeyButtonParam[ ]
        {
            new ProfileKeyButtonParam(1, (byte)FunctionId.ID_LEFT_KEY, new byte[]{0x01, 0x00, 0x00, 0x00, 0x00}),
            new ProfileKeyButtonParam(2, (byte)FunctionId.ID_LEFT_KEY, new byte[]{0x02, 0x00, 0x00, 0x00, 0x00}),
            new ProfileKeyButtonParam(3, (byte)FunctionId.ID_LEFT_KEY, new byte[]{0x03, 0x00, 0x00, 0x00, 0x00}),
            new ProfileKeyButtonParam(4, (byte)FunctionId.ID_LEFT_KEY, new byte[]{0x04, 0x00, 0x00, 0x00, 0x00}),
            new ProfileKeyButtonParam(5, (byte)FunctionId.ID_LEFT_KEY, new byte[]{0x05, 0x00, 0x00, 0x00, 0x00}),
            new ProfileKeyButtonParam(10, (byte)FunctionId.ID_FN_SYSTEM_FUNCTION, new byte[]{0x01, 0x00, 0x0A, 0x00, 0x00}),
            new ProfileKeyButtonParam(11, (byte)FunctionId.ID_FN_SYSTEM_FUNCTION, new byte[]{0xFF, 0x00, 0x0A, 0x00, 0x00}),
            new ProfileKeyButtonParam(8, (byte)FunctionId.ID_GRAPHICAL_MACRO, new byte[5]),
            new ProfileKeyButtonParam(15, (byte)FunctionId.ID_POLLING_RATE, new byte[5])
        };

        /// <summary>
        /// Clears both button lists before adding, so calling it again resets them rather than
        /// appending.
        /// </summary>
        public override void SetDefaultParam()
        {
            ButtonsParam.Clear();
            FnButtonsParam.Clear();
            // Indexes both tables with KeyMap.Length, so FnKeyMap needs at least as many entries
            // in the same key order; a shorter table throws IndexOutOfRangeException, and a
            // reordered one pairs keys wrongly.
            for(int i = 0; i < KeyMap.Length; i++)
            {
                ButtonsParam.Add(new ProfileKeyButtonParam(KeyMap[i].KeyId, KeyMap[i].FunctionId, KeyMap[i].Data));
                FnButtonsParam.Add(new ProfileKeyButtonParam(FnKeyMap[i].KeyId, FnKeyMap[i].FunctionId, FnKeyMap[i].Data));
            }
            KeyResponseTime = 8;
            DpiParam.LevelCount = 5;
            DpiParam.ActiveStage = 4;
            DpiParam.Speed = 0;
            DpiParam.Rate = 1;
            DpiParam.SensorParam.LiftedDistance = (byte)LiftedValue.LowLifted;
            DpiParam.SensorParam.IsRippleControlOn = DpiParam.SensorParam.IsAngleSnappingOn = false;
            DpiParam.SensorParam.IsMotionSyncOn = true;
            // Ten values for five stages, two per stage and each pair equal, giving stages of 400,
            // 800, 1200, 1600 and 2000.
            DpiParam.DpiValueList = new List<int>() { 400, 400, 800, 800, 1200, 1200, 1600, 1600, 2000, 2000 };

            DpiParam.DpiLed.Effect = 2;
            DpiParam.DpiLed.Speed = 3;
            DpiParam.DpiLed.Brightness = 128;
            LedParams.Clear();
            // Runs DEFAULT_LED_REGION_COUNT times and reads DEFAULT_LED_REGION_ID[j], so the id
            // array needs at least that many entries; every region gets the same effect,
            // brightness, speed and color bytes.
            for(int j = 0; j < DEFAULT_LED_REGION_COUNT; j++)
            {
                ProfileLedParam led = new ProfileLedParam();
                {
                    led.ActiveEffect = 2; led.Brightness = 9; led.Speed = 9; led.Flag = 0;
                    led.ColorList = new List<byte>() { 0xFF, 0x00, 0x00 };
                    led.RegionId = DEFAULT_LED_REGION_ID[j];
                    LedParams.Add(led);
                }
            }
        }

        /// <summary>
        /// Returns null for any Id not handled below. The buffer is new on each call, so no two
        /// returned bindings share a data array.
        /// </summary>
        public override ProfileKeyButtonParam GetDefaultKeyButtonParam(int Id, bool fnLayer)
        {
            ProfileKeyButtonParam keyButton = null;
            byte[] buff = new byte[5];
            switch (Id)
            {
                case (int)ButtonKeyIndex.Button_1:
                case (int)ButtonKeyIndex.Button_2:
                case (int)ButtonKeyIndex.Button_3:
                case (int)ButtonKeyIndex.Button_4:
                case (int)ButtonKeyIndex.Button_5:
                    {
                        // For a button with Id n the result is key n + 1 with data {n + 1, 0, 0,
                        // 0, 0}, matching the s_keyMap entries for keys 1 to 5.
                        buff[0] = (byte)(Id + 1);//data0
                        keyButton = new ProfileKeyButtonParam(Id + 1, (byte)FunctionId.ID_LEFT_KEY, buff);
                        break;
                    }
                case (int)ButtonKeyIndex.Left_Wheel:
                    {
                        // Only the wheel keys differ by layer: the Fn binding sets byte 2 to 0x0A
                        // and uses the Fn system function, as s_fnKeyMap does.
                        if (fnLayer)
                        {
                            buff[0] = 0x01;
                            buff[2] = 0x0A;
                            keyButton = new ProfileKeyButtonParam(10, (byte)FunctionId.ID_FN_SYSTEM_FUNCTION, buff);
                        }
                        else
                        {
                            buff[0] = 0x01;
                            keyButton = new ProfileKeyButtonParam(10, (byte)FunctionId.ID_SYSTEM_FUNCTION, buff);
                        }
                        break;
                    }
                case (int)ButtonKeyIndex.Right_Wheel:
                    {
                        if (fnLayer)
                        {
                            buff[0] = 0xFF;
                            buff[2] = 0x0A;
                            keyButton = new ProfileKeyButtonParam(11, (byte)FunctionId.ID_FN_SYSTEM_FUNCTION, buff);
                        }
                        else
                        {
                            buff[0] = 0xFF;
                            keyButton = new ProfileKeyButtonParam(11, (byte)FunctionId.ID_SYSTEM_FUNCTION, buff);
                        }

                        break;
                    }
                // HyperShift and Wheel_Rollup ignore fnLayer and return all-zero data for keys 8
                // and 15, the same in both tables.
                case (int)ButtonKeyIndex.HyperShift:
                    {
                        keyButton = new ProfileKeyButtonParam(8, (byte)FunctionId.ID_GRAPHICAL_MACRO, buff);
                        break;
                    }
                case (int)ButtonKeyIndex.Wheel_Rollup:
                    {
                        keyButton = new ProfileKeyButtonParam(15, (byte)FunctionId.ID_POLLING_RATE, buff);
                        break;
                    }
            }
            return keyButton;
        }
    }
}
