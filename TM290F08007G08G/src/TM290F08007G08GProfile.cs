/*
 * Supplies default settings for a TM290F08007G08G profile: key assignments for a normal layer and
 * an fn layer, DPI stages and sensor options, and backlight parameters for each region. Every
 * constructor calls SetDefaultParam, which clears the lists inherited from TgLedDpiMouseProfile
 * and refills them from the two static key tables and fixed values. GetDefaultKeyButtonParam
 * rebuilds one key's default entry from its position without reading those tables, so its cases
 * have to be kept in step with them by hand. The profile reports firmware type 2.
 */
using BelteTor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelteTor
{
    [Serializable]
    public class TM290F08007G08GProfile : TgLedDpiMouseProfile
    {
        #region constructor
        public TM290F08007G08GProfile()
        {
            SetDefaultParam();
        }

        public TM290F08007G08GProfile(int id, byte profileId, string name, bool isOnBoard)
            : base(id, profileId, name, isOnBoard)
        {
            SetDefaultParam();
        }

        public TM290F08007G08GProfile(ProfileBase profile)
        {
            // Defaults are set before base.Copy, so anything Copy assigns from the source replaces
            // them, and anything it leaves alone keeps its default.
            SetDefaultParam();
            base.Copy(profile);
        }
        #endregion

        #region property
        public override FirmwareType FwType
        {
            get { return FirmwareType.FIRMWARE_TYPE2; }
        }

        /// <summary>
        /// Returns the shared static table, so every profile instance sees the same array and the
        /// same elements.
        /// </summary>
        public ProfileKeyButtonParam[] KeyMap
        {
            get
            {
                return s_keyMap;
            }
        }
        public ProfileKeyButtonParam[] FnKeyMap
        {
            get
            {
                return s_fnKeyMap;
            }
        }
        #endregion

        public override void SetDefaultParam()
        {
            // Both lists are cleared first, so a repeated call rebuilds one entry per key instead
            // of appending duplicates.
            ButtonsParam.Clear();
            FnButtonsParam.Clear();
            // The loop runs over KeyMap.Length but also indexes FnKeyMap[i], so the two tables
            // must keep the same length and order; both hold nine entries, so each list ends with
            // nine.
            for (int i = 0; i < KeyMap.Length; i++)
            {
                // New ProfileKeyButtonParam objects are built from each table entry's KeyId,
                // FunctionId and Data, so the profile's entries are separate objects from the
                // static ones.
                ButtonsParam.Add(new ProfileKeyButtonParam(KeyMap[i].KeyId, KeyMap[i].FunctionId, KeyMap[i].Data));
                FnButtonsParam.Add(new ProfileKeyButtonParam(FnKeyMap[i].KeyId, FnKeyMap[i].FunctionId, FnKeyMap[i].Data));
            }

            KeyResponseTime = (byte)ResponseTimeIndex.ONE8MS;
            DpiParam.LevelCount = 5;
            DpiParam.ActiveStage = 4;
            DpiParam.Speed = (byte)UsbSpeedIndex.USB_125;
            DpiParam.Rate = (byte)ReportrateIndex.R_500Hz;
            DpiParam.SensorParam.LiftedDistance = (byte)LiftedDistanceIndex.ONE_MM;
            DpiParam.SensorParam.IsRippleControlOn = DpiParam.SensorParam.IsAngleSnappingOn = false;
            DpiParam.SensorParam.IsMotionSyncOn = true;
            // Ten entries in five equal pairs (400, 800, 1200, 1600, 2000), the same count as
            // LevelCount above.
            DpiParam.DpiValueList = new List<int>() { 400, 400, 800, 800, 1200, 1200, 1600, 1600, 2000, 2000 };
            DpiParam.DpiLed.Effect = (byte)LedEffectIndex.FLASHING;
            DpiParam.DpiLed.Speed = (byte)LedSpeedIndex.S4;
            DpiParam.DpiLed.Brightness = 128;

            //背光灯参数===========================
            LedParams.Clear();

            // Adds one parameter set per region; DEFAULT_LED_REGION_ID must have at least
            // DEFAULT_LED_REGION_COUNT entries, or the index lookup fails.
            for (int i = 0; i < DEFAULT_LED_REGION_COUNT; i++)
            {
                ProfileLedParam ledParam = new ProfileLedParam();
                 ledParam.ActiveEffect = (byte)LedEffectIndex.FLASHING;
                ledParam.Brightness = 9;
                ledParam.Speed = 9;
                ledParam.Flag = (byte)KeepColorFlags.KEEP_NONE;
                // Each region starts with one colour given as the three bytes 255, 0, 0.
                ledParam.ColorList = new List<byte> { 255, 0, 0 };
                ledParam.RegionId = DEFAULT_LED_REGION_ID[i];
                LedParams.Add(ledParam);
            }

        }

        /// <summary>
        /// Rebuilds the default entry for one key position; fnLayer affects only positions 5 and 6,
        /// and an Id outside 0 to 8 reaches the default branch and returns null.
        /// </summary>
        public override ProfileKeyButtonParam GetDefaultKeyButtonParam(int Id, bool fnLayer)
        {
            ProfileKeyButtonParam keyButtonParameter = null;
            // Five zero bytes, the same data length the key tables use; cases 7 and 8 pass the
            // array unchanged.
            byte[] param = new byte[5];

            switch (Id)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                    {
                        // Positions 0 to 4 become key Id + 1, with that same number as the first
                        // data byte; for example, Id 2 gives key 3 and data {3,0,0,0,0}.
                        param[0] = (byte)(Id + 1);
                        keyButtonParameter = new ProfileKeyButtonParam(Id + 1, (byte)KeyFunctionIndex.Single, param);
                    }
                    break;

                case 5:
                    {
                        if (fnLayer)
                        {
                            // Matches the fn-layer table entry for this key: LinkageMacro with
                            // data {1, 0, AE6FNButton, 0, 0}.
                            param[0] = 1;
                            param[2] = (byte)ProfileKeyIndex.AE6FNButton;
                            keyButtonParameter = new ProfileKeyButtonParam((byte)ProfileKeyIndex.AE6FNButton, (byte)KeyFunctionIndex.LinkageMacro, param);
                        }
                        else
                        {
                            // Outside the fn layer only the first byte is set, giving LinkageKey
                            // with data {1,0,0,0,0}.
                            param[0] = 1;
                            keyButtonParameter = new ProfileKeyButtonParam((byte)ProfileKeyIndex.AE6FNButton, (byte)KeyFunctionIndex.LinkageKey, param);
                        }
                    }
                    break;

                case 6:
                    {
                        if (fnLayer)
                        {
                            // Position 6 uses 255 as its first byte on both layers; on the fn
                            // layer, byte 2 again names AE6FNButton, as in s_fnKeyMap.
                            param[0] = 255;
                            param[2] = (byte)ProfileKeyIndex.AE6FNButton;
                            keyButtonParameter = new ProfileKeyButtonParam((byte)ProfileKeyIndex.AE6Switch1, (byte)KeyFunctionIndex.LinkageMacro, param);
                        }
                        else
                        {
                            param[0] = 255;
                            keyButtonParameter = new ProfileKeyButtonParam((byte)ProfileKeyIndex.AE6Switch1, (byte)KeyFunctionIndex.LinkageKey, param);
                        }
                    }
                    break;
                case 7:
                    {
                        keyButtonParameter = new ProfileKeyButtonParam((byte)ProfileKeyIndex.BUTTON12, (byte)KeyFunctionIndex.OptimalActivation, param);
                    }
                    break;
                case 8:
                    {
                        keyButtonParameter = new ProfileKeyButtonParam((byte)ProfileKeyIndex.Switch1, (byte)KeyFunctionIndex.HollowOutAngleGear, param);
                    }
                    break;
                default:
                    break;
            }

            return keyButtonParameter;
        }

        #region Key Value
    /// <summary>
    /// Default key table for the normal layer; SetDefaultParam pairs entry i with s_fnKeyMap[i],
    /// and readonly fixes only the array reference, not its elements.
    /// </summary>
    public static readonly ProfileKeyButtonParam[] s_keyMap = new ProfileKeyButtonParam[]
             {
                 new ProfileKeyButtonParam((byte)ProfileKeyIndex.BUTTON1, (byte)KeyFunctionIndex.Single, new byte[] {(byte)ProfileKeyIndex.BUTTON1, 0x00, 0x00,0x00, 0x00}),
                 new ProfileKeyButtonParam((byte)ProfileKeyIndex.BUTTON2, (byte)KeyFunctionIndex.Single, new byte[] {(byte)ProfileKeyIndex.BUTTON2, 0x00, 0x00,0x00, 0x00}),
                 new ProfileKeyButtonParam((byte)ProfileKeyIndex.BUTTON3, (byte)KeyFunctionIndex.Single, new byte[] {(byte)ProfileKeyIndex.BUTTON3, 0x00, 0x00,0x00, 0x00}),
                 new ProfileKeyButtonParam((byte)ProfileKeyIndex.BUTTON4, (byte)KeyFunctionIndex.Single, new byte[] {(byte)ProfileKeyIndex.BUTTON4, 0x00, 0x00,0x00, 0x00}),
                 new ProfileKeyButtonParam((byte)ProfileKeyIndex.BUTTON5, (byte)KeyFunctionIndex.Single, new byte[] {(byte)ProfileKeyIndex.BUTTON5, 0x00, 0x00,0x00,0x00}),
                 new ProfileKeyButtonParam((byte)ProfileKeyIndex.AE6FNButton, (byte)KeyFunctionIndex.LinkageKey, new byte[] {(byte)ProfileKeyIndex.BUTTON1, 0x00, 0x00,0x00, 0x00}),
                 new ProfileKeyButtonParam((byte)ProfileKeyIndex.AE6Switch1, (byte)KeyFunctionIndex.LinkageKey, new byte[] { 0xff,0x00,0x00,0x00, 0x00}),
                 new ProfileKeyButtonParam((byte)ProfileKeyIndex.BUTTON12, (byte)KeyFunctionIndex.OptimalActivation, new byte[5]),
                 new ProfileKeyButtonParam((byte)ProfileKeyIndex.Switch1, (byte)KeyFunctionIndex.HollowOutAngleGear, new byte[5])
             };

      /// <summary>
      /// Fn-layer table; it differs from s_keyMap only in the AE6FNButton and AE6Switch1 entries,
      /// which use LinkageMacro with AE6FNButton in byte 2.
      /// </summary>
      public static readonly ProfileKeyButtonParam[] s_fnKeyMap = new ProfileKeyButtonParam[]
             {
                 new ProfileKeyButtonParam((byte)ProfileKeyIndex.BUTTON1, (byte)KeyFunctionIndex.Single, new byte[] {(byte)ProfileKeyIndex.BUTTON1, 0x00, 0x00,0x00, 0x00}),
                 new ProfileKeyButtonParam((byte)ProfileKeyIndex.BUTTON2, (byte)KeyFunctionIndex.Single, new byte[] {(byte)ProfileKeyIndex.BUTTON2, 0x00, 0x00,0x00, 0x00}),
                 new ProfileKeyButtonParam((byte)ProfileKeyIndex.BUTTON3, (byte)KeyFunctionIndex.Single, new byte[] {(byte)ProfileKeyIndex.BUTTON3, 0x00, 0x00,0x00, 0x00}),
                 new ProfileKeyButtonParam((byte)ProfileKeyIndex.BUTTON4, (byte)KeyFunctionIndex.Single, new byte[] {(byte)ProfileKeyIndex.BUTTON4, 0x00, 0x00,0x00, 0x00}),
                 new ProfileKeyButtonParam((byte)ProfileKeyIndex.BUTTON5, (byte)KeyFunctionIndex.Single, new byte[] {(byte)ProfileKeyIndex.BUTTON5, 0x00, 0x00,0x00,0x00}),
                 new ProfileKeyButtonParam((byte)ProfileKeyIndex.AE6FNButton, (byte)KeyFunctionIndex.LinkageMacro, new byte[] {0x01, 0x00, (byte)ProfileKeyIndex.AE6FNButton,0x00, 0x00}),
                 new ProfileKeyButtonParam((byte)ProfileKeyIndex.AE6Switch1, (byte)KeyFunctionIndex.LinkageMacro, new byte[] { 0xff,0x00,(byte)ProfileKeyIndex.AE6FNButton,0x00, 0x00}),
                 new ProfileKeyButtonParam((byte)ProfileKeyIndex.BUTTON12, (byte)KeyFunctionIndex.OptimalActivation, new byte[5]),
                 new ProfileKeyButtonParam((byte)ProfileKeyIndex.Switch1, (byte)KeyFunctionIndex.HollowOutAngleGear, new byte[5])
             };
        #endregion
    }
}
