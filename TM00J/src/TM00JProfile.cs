/*
 * Holds the settings for one stored profile of this mouse: button assignments for the normal and
 * Fn layers, DPI and report settings, sensor switches and LED regions. Every constructor calls
 * SetDefaultParam. The copying constructor calls it before Copy, so the copied values are not
 * reset afterwards. The two static key tables supply the button defaults that SetDefaultParam
 * loads, and GetDefaultKeyButtonParam rebuilds the same values for a single button position.
 */
using BelteTor;

namespace BelteTor
{
    /// <summary>
    /// The mouse class's newBinder supplies the binder that resolves this type by name when a
    /// profile is read back.
    /// </summary>
    [System.Serializable]
    public class TM00JProfile : TgLedDpiMouseProfile
    {
        public TM00JProfile()
            : base()
        {
            SetDefaultParam();
        }

        public TM00JProfile(int id, byte profileId, string name, bool isOnBoard)
            : base(id, profileId, name, isOnBoard)
        {
            SetDefaultParam();
        }

        public TM00JProfile(ProfileBase profile)
        {
            // Defaults must come first: running SetDefaultParam after Copy would clear the button
            // and LED lists and overwrite the DPI settings just copied.
            SetDefaultParam();
            this.Copy(profile);
        }

        public override FirmwareType FwType
        {
            get { return FirmwareType.CHIP_2; }
        }

        /// <summary>
        /// These properties return the shared static arrays themselves. The readonly modifier stops
        /// the fields from being reassigned but not the entries from being changed, and changing an
        /// entry would alter the defaults of every profile.
        /// </summary>
        public ProfileKeyButtonParam[] KeyMap
        {
            get { return s_keyMap; }
        }

        public ProfileKeyButtonParam[] FnKeyMap
        {
            get { return s_fnKeyMap; }
        }

        public override void SetDefaultParam()
        {
            // Clearing first makes repeated calls rebuild the lists instead of appending to them.
            // The loop runs over KeyMap's length and uses the same index into FnKeyMap, so both
            // tables must keep the same entry count, nine each here.
            ButtonsParam.Clear();
            FnButtonsParam.Clear();
            for (int index = 0; index < KeyMap.Length; index++)
            {
                // The two layers differ only at indexes 5 and 6, where the Fn layer uses function
                // 5 with 0x0A in the third data byte instead of function 4.
                ButtonsParam.Add(new ProfileKeyButtonParam(KeyMap[index].KeyId, KeyMap[index].FunctionId, KeyMap[index].Data));
                FnButtonsParam.Add(new ProfileKeyButtonParam(FnKeyMap[index].KeyId, FnKeyMap[index].FunctionId, FnKeyMap[index].Data));
            }

            this.KeyResponseTime = 8;
            this.DpiParam.LevelCount = 5;
            this.DpiParam.ActiveStage = 3;
            this.DpiParam.Speed = 0;
            this.DpiParam.Rate = 1;
            this.DpiParam.SensorParam.LiftedDistance = 1;
            this.DpiParam.SensorParam.IsRippleControlOn = this.DpiParam.SensorParam.IsAngleSnappingOn = false;
            this.DpiParam.SensorParam.IsMotionSyncOn = true;

            // Ten values for five levels, two per level in order: level 1 is 400,400, level 3 is
            // 1200,1200 and level 5 is 2000,2000.
            this.DpiParam.DpiValueList = new System.Collections.Generic.List<int>() { 400, 400, 800, 800, 1200, 1200, 1600, 1600, 2000, 2000 };
            LedParams.Clear();
            // One entry per default region, each with the same effect, brightness 255 and a
            // three-byte colour list. RegionId is read from DEFAULT_LED_REGION_ID, which must hold
            // at least DEFAULT_LED_REGION_COUNT entries.
            for (int i = 0; i < DEFAULT_LED_REGION_COUNT; i++)
            {
                ProfileLedParam param = new ProfileLedParam();
                param.ActiveEffect = 2;
                param.Brightness = 255;
                param.Speed = 0;
                param.Flag = 0;
                param.ColorList = new System.Collections.Generic.List<byte>() { 255, 0, 0 };
                param.RegionId = DEFAULT_LED_REGION_ID[i];
                LedParams.Add(param);
            }
        }

        /// <summary>
        /// Rebuilds the default for one zero-based button position, matching that index of s_keyMap
        /// or, when fnLayer is true, s_fnKeyMap. For example, position 2 yields KeyId 3, function 1
        /// and data {3, 0, 0, 0, 0}. Positions 7 and 8 ignore fnLayer, and any position outside 0
        /// to 8 returns null.
        /// </summary>
        public override ProfileKeyButtonParam GetDefaultKeyButtonParam(int Id, bool fnLayer)
        {
            ProfileKeyButtonParam param = null;
            byte[] data = new byte[5];
            switch (Id)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                    data[0] = (byte)(Id + 1);
                    param = new ProfileKeyButtonParam(Id + 1, (byte)1, data);
                    break;
                case 5:
                    if (fnLayer)
                    {
                        data[0] = 1;
                        data[2] = 0x0A;
                        param = new ProfileKeyButtonParam(10, (byte)5, data);
                    }
                    else
                    {
                        data[0] = 1;
                        param = new ProfileKeyButtonParam(10, (byte)4, data);
                    }
                    break;
                case 6:
                    if (fnLayer)
                    {
                        data[0] = 0xff;
                        data[2] = 0x0A;
                        param = new ProfileKeyButtonParam(11, (byte)5, data);
                    }
                    else
                    {
                        data[0] = 0xff;
                        param = new ProfileKeyButtonParam(11, (byte)4, data);
                    }
                    break;
                case 7:
                    param = new ProfileKeyButtonParam(8, (byte)19, data);
                    break;
                case 8:
                    param = new ProfileKeyButtonParam(15, (byte)212, data);
                    break;
            }

            return param;
        }

        /// <summary>
        /// The normal-layer table, indexed by button position 0 to 8, with a five-byte Data array
        /// in each entry. Keep it in step with GetDefaultKeyButtonParam, which rebuilds the same
        /// values case by case.
        /// </summary>
        public static readonly ProfileKeyButtonParam[] s_keyMap = new ProfileKeyButtonParam[]
        {
            new ProfileKeyButtonParam(1,(byte)1, new byte[] {0x01,0x00,0x00,0x00,0x0,}),
            new ProfileKeyButtonParam(2,(byte)1, new byte[] {0x02,0x00,0x00,0x00,0x0,}),
            new ProfileKeyButtonParam(3,(byte)1, new byte[] {0x03,0x00,0x00,0x00,0x0,}),
            new ProfileKeyButtonParam(4,(byte)1, new byte[] {0x04,0x00,0x00,0x00,0x0,}),
            new ProfileKeyButtonParam(5,(byte)1, new byte[] {0x05,0x00,0x00,0x00,0x0,}),
            new ProfileKeyButtonParam(10,(byte)4, new byte[] {0x01,0x00,0x00,0x00,0x0,}),
            new ProfileKeyButtonParam(11,(byte)4, new byte[] {0xff,0x00,0x00,0x00,0x0,}),
            new ProfileKeyButtonParam(8,(byte)19, new byte[5]),
            new ProfileKeyButtonParam(15,(byte)212, new byte[5]),
        };

        //fn切换
        public static readonly ProfileKeyButtonParam[] s_fnKeyMap = new ProfileKeyButtonParam[]
        {
            new ProfileKeyButtonParam(1,(byte)1, new byte[] {0x01,0x00,0x00,0x00,0x0,}),
            new ProfileKeyButtonParam(2,(byte)1, new byte[] {0x02,0x00,0x00,0x00,0x0,}),
            new ProfileKeyButtonParam(3,(byte)1, new byte[] {0x03,0x00,0x00,0x00,0x0,}),
            new ProfileKeyButtonParam(4,(byte)1, new byte[] {0x04,0x00,0x00,0x00,0x0,}),
            new ProfileKeyButtonParam(5,(byte)1, new byte[] {0x05,0x00,0x00,0x00,0x0,}),
            new ProfileKeyButtonParam(10,(byte)5, new byte[] {0x01,0x00,0x0a,0x00,0x0,}),
            new ProfileKeyButtonParam(11,(byte)5, new byte[] {0xff,0x00,0x0a,0x00,0x0,}),
            new ProfileKeyButtonParam(8,(byte)19, new byte[5]),
            new ProfileKeyButtonParam(15,(byte)212, new byte[5]),
        };
    }
}
