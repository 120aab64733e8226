/*
 * Supplies the TM275D's default profile: button assignments for a normal and an Fn layer, key
 * response time, DPI stages, sensor switches, report-rate bytes and one LED setting per region.
 * Every constructor runs SetDefaultParam, which clears the button and LED lists before refilling
 * them. The copy constructor then lets Copy overwrite those defaults. GetDefaultKeyButtonParam
 * rebuilds single button defaults that match the static key maps entry by entry. The class is
 * serializable, and the device's binder resolves its type name within this assembly.
 */
using System;
using System.Collections.Generic;

namespace BelteTor
{
    [Serializable]
    public class TM275DProfile : TgLedDpiMouseProfile
    {
        public TM275DProfile() : base()
        {
            SetDefaultParam();
        }
        public TM275DProfile(int id, byte profileId, string name, bool isOnBoard) : base(id, profileId, name, isOnBoard)
        {
            SetDefaultParam();
        }
        public TM275DProfile(ProfileBase profile) : base()
        {
            SetDefaultParam();
            this.Copy(profile);
        }

        /// <summary>
        /// Reports BLUETOOTH as the firmware type for every instance of this profile.
        /// </summary>
        public override FirmwareType FwType
        {
            get
            {
                return FirmwareType.BLUETOOTH;
            }
        }

        public override void SetDefaultParam()
        {
            ButtonsParam.Clear();
            FnButtonsParam.Clear();
            // Loops over KeyMap.Length and indexes FnKeyMap with the same i, so both maps must
            // stay equally long and list the same buttons in the same order; each holds 7 entries.
            for (int i = 0; i < KeyMap.Length; i++)
            {
                ButtonsParam.Add(new ProfileKeyButtonParam(KeyMap[i].KeyId, KeyMap[i].FunctionId, KeyMap[i].Data));
                FnButtonsParam.Add(new ProfileKeyButtonParam(FnKeyMap[i].KeyId, FnKeyMap[i].FunctionId, FnKeyMap[i].Data));
            }
            KeyResponseTime = 8;
            //Dpi
            DpiParam.LevelCount = 5;
            DpiParam.ActiveStage = 4;
            DpiParam.Speed = 0x00;
            DpiParam.Rate = 0x01;
            DpiParam.SensorParam.LiftedDistance = 3;
            DpiParam.SensorParam.IsRippleControlOn = DpiParam.SensorParam.IsAngleSnappingOn = false;
            DpiParam.SensorParam.IsMotionSyncOn = true;
            // Ten entries, twice LevelCount, in equal adjacent pairs rising from 400 to 2000 in
            // steps of 400.
            DpiParam.DpiValueList = new List<int> { 400, 400, 800, 800, 1200, 1200, 1600, 1600, 2000, 2000 };

            //Led
            LedParams.Clear();
            // One LED entry per region, with region ids taken in order from DEFAULT_LED_REGION_ID,
            // so that array needs at least DEFAULT_LED_REGION_COUNT items.
            for (int i = 0; i < DEFAULT_LED_REGION_COUNT; ++i)
            {
                ProfileLedParam param = new ProfileLedParam();
                param.ActiveEffect = 0x02;
                param.Brightness = 0x09;
                param.Speed = 0x08;
                param.Flag = 0x00;
                param.ColorList = new List<byte> { 0xFF, 0x00, 0x00 };
                param.RegionId = DEFAULT_LED_REGION_ID[i];
                LedParams.Add(param);
            }
        }

        /// <summary>
        /// Returns the default for one button index from 0 to 6, in the same order as s_keyMap; any
        /// other Id returns null.
        /// </summary>
        public override ProfileKeyButtonParam GetDefaultKeyButtonParam(int Id, bool fnLayer)
        {
            ProfileKeyButtonParam param = null;
            // A new 5-byte array on each call, all zero except the bytes set below.
            byte[] data0 = new byte[5];
            #region MyRegion
            switch (Id)
            {
                case 0://左键
                case 1://右键
                case 2://脚轮
                case 3://侧键上
                case 4://侧键下
                    // Buttons 0 to 4 use Id + 1 as both key id and first data byte: Id 2 gives key
                    // 3 with data {3,0,0,0,0}, equal to s_keyMap[2].
                    data0[0] = (byte)(Id + 1);
                    param = new ProfileKeyButtonParam(Id + 1, (byte)KeyFuncId.LEFT, data0);
                    break;
                case 5:
                    // The Fn layer gives key 0x0a with DPI_LOOP and data {0x01,0,0x0a,0,0}, as in
                    // s_fnKeyMap[5]; the normal layer gives TIME with only the first byte set, as
                    // in s_keyMap[5].
                    if (fnLayer)
                    {
                        data0[0] = 0x01;
                        data0[2] = 0x0a;
                        param = new ProfileKeyButtonParam(0x0a, (byte)KeyFuncId.DPI_LOOP, data0);
                    }
                    else
                    {
                        data0[0] = 0x01;
                        param = new ProfileKeyButtonParam(0x0a, (byte)KeyFuncId.TIME, data0);
                    }
                    break;
                case 6:
                    // Same as case 5, but for key 0x0b and with first byte 0xFF in place of 0x01.
                    if (fnLayer)
                    {
                        data0[0] = 0xFF;
                        data0[2] = 0x0a;
                        param = new ProfileKeyButtonParam(0x0b, (byte)KeyFuncId.DPI_LOOP, data0);
                    }
                    else
                    {
                        data0[0] = 0xFF;
                        param = new ProfileKeyButtonParam(0x0b, (byte)KeyFuncId.TIME, data0);
                    }
                    break;
                default:
                    break;
            }
            #endregion
            return param;
        }

        #region Fw map
        /// <summary>
        /// Normal-layer defaults indexed by button position; SetDefaultParam and
        /// GetDefaultKeyButtonParam must agree with these entries.
        /// </summary>
        public static readonly ProfileKeyButtonParam[] s_keyMap = new ProfileKeyButtonParam[]
        {
            new ProfileKeyButtonParam(0x01, (byte)KeyFuncId.LEFT, new byte[] { 0x01, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x02, (byte)KeyFuncId.LEFT, new byte[] { 0x02, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x03, (byte)KeyFuncId.LEFT, new byte[] { 0x03, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x04, (byte)KeyFuncId.LEFT, new byte[] { 0x04, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x05, (byte)KeyFuncId.LEFT, new byte[] { 0x05, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x0a, (byte)KeyFuncId.TIME, new byte[] { 0x01, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x0b, (byte)KeyFuncId.TIME, new byte[] { 0xff, 0x00, 0x00, 0x00, 0x00 }),
        };
        public ProfileKeyButtonParam[] KeyMap
        {
            get { return s_keyMap; }
        }

        /// <summary>
        /// Fn-layer defaults: identical to s_keyMap for the first five buttons, with DPI_LOOP in
        /// place of TIME for keys 0x0a and 0x0b.
        /// </summary>
        public static readonly ProfileKeyButtonParam[] s_fnKeyMap = new ProfileKeyButtonParam[]
        {
            new ProfileKeyButtonParam(0x01, (byte)KeyFuncId.LEFT, new byte[] { 0x01, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x02, (byte)KeyFuncId.LEFT, new byte[] { 0x02, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x03, (byte)KeyFuncId.LEFT, new byte[] { 0x03, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x04, (byte)KeyFuncId.LEFT, new byte[] { 0x04, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x05, (byte)KeyFuncId.LEFT, new byte[] { 0x05, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x0a, (byte)KeyFuncId.DPI_LOOP, new byte[] { 0x01, 0x00, 0x0a, 0x00, 0x00 }),
            new ProfileKeyButtonParam(0x0b, (byte)KeyFuncId.DPI_LOOP, new byte[] { 0xff, 0x00, 0x0a, 0x00, 0x00 }),
        };
        public ProfileKeyButtonParam[] FnKeyMap
        {
            get { return s_fnKeyMap; }
        }
        #endregion
    }
}
