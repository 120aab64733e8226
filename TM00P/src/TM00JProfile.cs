/*
 * Defines the default settings of a mouse profile. Two static nine-entry button tables, one for
 * the normal layer and one for the Fn layer, seed ButtonsParam and FnButtonsParam. SetDefaultParam
 * also fills in the DPI, sensor and LED defaults. Every constructor calls SetDefaultParam, so a
 * new profile starts from these values, and the copy constructor then lays the source profile over
 * them. GetDefaultKeyButtonParam rebuilds a single button default by position, so its cases must
 * stay in step with the tables.
 */
using System;
using System.Collections.Generic;


namespace BelteTor
{
    [Serializable]
    public class TM00JProfile : TgLedDpiMouseProfile
    {

        #region Constants/Fields

        /// <summary>
        /// Normal-layer button defaults, one entry per button in the same order as
        /// _buttonKeyIdArray in TM00P. SetDefaultParam walks this table by index together with
        /// s_fnKeyMap, so both tables must keep the same length and order.
        /// </summary>
        public readonly static ProfileKeyButtonParam[] s_keyMap = new ProfileKeyButtonParam[] {    
            new ProfileKeyButtonParam((byte)ButtonKeyIndex.Left,(byte)KeyTypeIndex.Key,new byte[]{0x01,0x00,0x00,0x00,0x00}),
            new ProfileKeyButtonParam((byte)ButtonKeyIndex.Right,(byte)KeyTypeIndex.Key,new byte[]{0x02,0x00,0x00,0x00,0x00}),
            new ProfileKeyButtonParam((byte)ButtonKeyIndex.ScrollClick,(byte)KeyTypeIndex.Key,new byte[]{0x03,0x00,0x00,0x00,0x00}),
            new ProfileKeyButtonParam((byte)ButtonKeyIndex.Back,(byte)KeyTypeIndex.Key,new byte[]{0x04,0x00,0x00,0x00,0x00}),
            new ProfileKeyButtonParam((byte)ButtonKeyIndex.Next,(byte)KeyTypeIndex.Key,new byte[]{0x05,0x00,0x00,0x00,0x00}),
            new ProfileKeyButtonParam((byte)ButtonKeyIndex.DpiCtrl,(byte)KeyTypeIndex.DpiSwitch,new byte[]{0x01,0x00,0x00,0x00,0x00}),
            new ProfileKeyButtonParam((byte)ButtonKeyIndex.MinDpi,(byte)KeyTypeIndex.DpiSwitch,new byte[]{0xFF,0x00,0x00,0x00,0x00}),
            new ProfileKeyButtonParam((byte)ButtonKeyIndex.Unknow,(byte)KeyTypeIndex.Reset,new byte[5]),
            new ProfileKeyButtonParam((byte)ButtonKeyIndex.EnterDpi,(byte)KeyTypeIndex.Reserve,new byte[5]),
        };

        /// <summary>
        /// Fn-layer defaults are identical to s_keyMap except for DpiCtrl and MinDpi. Those two use
        /// DpiLock instead of DpiSwitch and carry 0x0A in the third data byte.
        /// </summary>
        public readonly static ProfileKeyButtonParam[] s_fnKeyMap = new ProfileKeyButtonParam[] {    
            new ProfileKeyButtonParam((byte)ButtonKeyIndex.Left,(byte)KeyTypeIndex.Key,new byte[]{0x01,0x00,0x00,0x00,0x00}),
            new ProfileKeyButtonParam((byte)ButtonKeyIndex.Right,(byte)KeyTypeIndex.Key,new byte[]{0x02,0x00,0x00,0x00,0x00}),
            new ProfileKeyButtonParam((byte)ButtonKeyIndex.ScrollClick,(byte)KeyTypeIndex.Key,new byte[]{0x03,0x00,0x00,0x00,0x00}),
            new ProfileKeyButtonParam((byte)ButtonKeyIndex.Back,(byte)KeyTypeIndex.Key,new byte[]{0x04,0x00,0x00,0x00,0x00}),
            new ProfileKeyButtonParam((byte)ButtonKeyIndex.Next,(byte)KeyTypeIndex.Key,new byte[]{0x05,0x00,0x00,0x00,0x00}),
            new ProfileKeyButtonParam((byte)ButtonKeyIndex.DpiCtrl,(byte)KeyTypeIndex.DpiLock,new byte[]{0x01,0x00,0x0A,0x00,0x00}),
            new ProfileKeyButtonParam((byte)ButtonKeyIndex.MinDpi,(byte)KeyTypeIndex.DpiLock,new byte[]{0xFF,0x00,0x0A,0x00,0x00}),
            new ProfileKeyButtonParam((byte)ButtonKeyIndex.Unknow,(byte)KeyTypeIndex.Reset,new byte[5]),
            new ProfileKeyButtonParam((byte)ButtonKeyIndex.EnterDpi,(byte)KeyTypeIndex.Reserve,new byte[5]),
        };

        #endregion


        #region "Constructors"

        /// <summary>
        /// Runs the base parameterless constructor, then loads the defaults.
        /// </summary>
        public TM00JProfile()
        {
            SetDefaultParam();
        }

        public TM00JProfile(int id, byte profileId, string name, bool isOnBoard)
            : base(id, profileId, name, isOnBoard)
        {
            SetDefaultParam();
        }

        /// <summary>
        /// Defaults are set before Copy so that any field Copy does not touch keeps its default;
        /// swapping the two calls would wipe out the copied values.
        /// </summary>
        public TM00JProfile(ProfileBase profile)
        {
            SetDefaultParam();
            this.Copy(profile);
        }
        #endregion

        #region "Properities"

        public override FirmwareType FwType
        {
            get { return FirmwareType.IC_IN_AND_EEPROM_HID; }
        }

        public ProfileKeyButtonParam[] KeyMap
        {
            get { return s_keyMap; }
        }


        public ProfileKeyButtonParam[] FnKeyMap
        {
            get { return s_fnKeyMap; }
        }

        #endregion

        /// <summary>
        /// Rebuilds all defaults from scratch. Each collection is cleared first, so calling this
        /// again replaces the entries rather than appending. Index i drives both tables, so
        /// FnKeyMap must be at least as long as KeyMap.
        /// </summary>
        public override void SetDefaultParam()
        {
            ButtonsParam.Clear();
            FnButtonsParam.Clear();
            for (int i = 0; i < KeyMap.Length; i++)
            {
                // Builds a new parameter object from each table entry instead of adding the static
                // entry itself.
                ButtonsParam.Add(new ProfileKeyButtonParam(KeyMap[i].KeyId, KeyMap[i].FunctionId, KeyMap[i].Data));
                FnButtonsParam.Add(new ProfileKeyButtonParam(FnKeyMap[i].KeyId, FnKeyMap[i].FunctionId, FnKeyMap[i].Data));
            }

            KeyResponseTime = (byte)ButtonResponseTime.MS8;
            DpiParam.LevelCount = 5;
            DpiParam.ActiveStage = 3;
            DpiParam.Speed = 0;
            DpiParam.Rate = 0x01;
            DpiParam.SensorParam.LiftedDistance = 1;
            DpiParam.SensorParam.IsRippleControlOn = DpiParam.SensorParam.IsAngleSnappingOn = false;
            DpiParam.SensorParam.IsMotionSyncOn = true;
            // Holds ten entries, equal in pairs, against LevelCount 5; for example, entries 4 and
            // 5 are both 1600.
            DpiParam.DpiValueList = new List<int>() { 400, 400, 800, 800, 1600, 1600, 3200, 3200, 6400, 6400 };

            LedParams.Clear();
            // Creates one static red LED setting per region. Region ids come from
            // DEFAULT_LED_REGION_ID by index, so that array needs at least
            // DEFAULT_LED_REGION_COUNT entries.
            for (int i = 0; i < DEFAULT_LED_REGION_COUNT; i++)
            {
                ProfileLedParam lpd = new ProfileLedParam();
                lpd.ActiveEffect = (byte)LedEffectIndex.Static;
                lpd.Brightness = 255;  // 100% 亮度
                lpd.Speed = 0x00;
                lpd.Flag = 0x00;
                lpd.ColorList = new List<byte> { 255, 0, 0 };
                lpd.RegionId = DEFAULT_LED_REGION_ID[i];
                LedParams.Add(lpd);
            }
        }

        /// <summary>
        /// Returns a fresh default for one button position, built to mirror the tables. Positions
        /// outside 0–8 match no case and return null. A new five-byte array is allocated on each
        /// call, so callers can edit the result without touching the static tables.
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
                    // The first five positions use Id + 1 as both the key id and the first data
                    // byte; for example, Id 3 yields key id 4 with data {4,0,0,0,0}.
                    data[0] = (byte)(Id + 1);
                    param = new ProfileKeyButtonParam(Id + 1, (byte)KeyTypeIndex.Key, data);
                    break;
                case 5:
                    // When fnLayer is true, this picks the DpiLock form with 0x0A in data[2], as
                    // in s_fnKeyMap; otherwise it uses the DpiSwitch form from s_keyMap.
                    if (fnLayer)
                    {
                        data[0] = 0x01;
                        data[2] = 0x0A;
                        param = new ProfileKeyButtonParam((byte)ButtonKeyIndex.DpiCtrl, (byte)KeyTypeIndex.DpiLock, data);
                    }
                    else
                    {
                        data[0] = 0x01;
                        param = new ProfileKeyButtonParam((byte)ButtonKeyIndex.DpiCtrl, (byte)KeyTypeIndex.DpiSwitch, data);
                    }
                    break;
                case 6:
                    if (fnLayer)
                    {
                        data[0] = 0xFF;
                        data[2] = 0x0A;
                        param = new ProfileKeyButtonParam((byte)ButtonKeyIndex.MinDpi, (byte)KeyTypeIndex.DpiLock, data);
                    }
                    else
                    {
                        data[0] = 0xFF;
                        param = new ProfileKeyButtonParam((byte)ButtonKeyIndex.MinDpi, (byte)KeyTypeIndex.DpiSwitch, data);

                    }

                    break;
                // Cases 7 and 8 leave data all zero, matching the new byte[5] used in both tables.
                case 7:
                    param = new ProfileKeyButtonParam((byte)ButtonKeyIndex.Unknow, (byte)KeyTypeIndex.Reset, data);
                    break;
                case 8:
                    param = new ProfileKeyButtonParam((byte)ButtonKeyIndex.EnterDpi, (byte)KeyTypeIndex.Reserve, data);
                    break;

            }
            return param;
        }
    }
}
