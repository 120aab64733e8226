/*
 * Sets the default settings for this mouse model's profiles. Every constructor calls
 * SetDefaultParam; the copy constructor then applies the source profile with Copy, so any value
 * Copy leaves alone keeps its default. Two parallel static maps give the default button
 * assignments for the main layer and the Fn layer. GetDefaultKeyButtonParam rebuilds a single
 * button's default by slot index, matching those maps.
 */
using System;
using System.Collections.Generic;

namespace BelteTor
{
    /// <summary>
    /// Serializable so profiles can be saved and restored; TgBinder resolves the stored type name
    /// back to this class.
    /// </summary>
    [Serializable]
    public class TM290F_1233Profile : TgLedDpiMouseProfile
    {
        public TM290F_1233Profile() : base()
        {
            this.SetDefaultParam();
        }
        public TM290F_1233Profile(int id, byte profileId, string name, bool isOnBoard) : base(id, profileId, name, isOnBoard)
        {
            this.SetDefaultParam();
        }
        /// <summary>
        /// Defaults are set before Copy, so values the source does not supply stay at their
        /// defaults.
        /// </summary>
        public TM290F_1233Profile(ProfileBase profile) : base()
        {
            this.SetDefaultParam();
            this.Copy(profile);
        }

        public override FirmwareType FwType
        {
            get { return FirmwareType.Type2; }
        }

        /// <summary>
        /// Default main-layer assignments in slot order; the first data byte is 1 to 5 for the five
        /// mouse buttons and 0x01 or 0xFF for wheel up or down.
        /// </summary>
        public static readonly ProfileKeyButtonParam[] s_keyMap =
        {
            new ProfileKeyButtonParam((int)ButtonKeyIndex.Left, (byte)FunctionIndex.Mouse, new byte[] { 1, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam((int)ButtonKeyIndex.Right, (byte)FunctionIndex.Mouse, new byte[] { 2, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam((int)ButtonKeyIndex.MouseWheel, (byte)FunctionIndex.Mouse, new byte[]{3,0,0,0,0}),
            new ProfileKeyButtonParam((int)ButtonKeyIndex.Pre, (byte)FunctionIndex.Mouse, new byte[] { 4, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam((int)ButtonKeyIndex.Forward, (byte)FunctionIndex.Mouse, new byte[] { 5, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam((int)ButtonKeyIndex.MouseWheelUp, (byte)FunctionIndex.Wheel, new byte[] { 0x01, 0x00, 0x00, 0x00, 0x00}),
            new ProfileKeyButtonParam((int)ButtonKeyIndex.MouseWheelDn, (byte)FunctionIndex.Wheel, new byte[] { 0xFF, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam((int)ButtonKeyIndex.Rear, (byte)FunctionIndex.SystemButton, new byte[5]),    //right btn
            new ProfileKeyButtonParam((int)ButtonKeyIndex.DpiAdjustment, (byte)FunctionIndex.Dpi, new byte[5]),    //dpi
        };
        /// <summary>
        /// Same keys and order as s_keyMap; only the wheel entries differ, using HWheel with third
        /// byte 0x0A instead of Wheel. Both arrays must stay the same length because
        /// SetDefaultParam walks them with one index.
        /// </summary>
        public static readonly ProfileKeyButtonParam[] s_fnKeyMap =
        {
            new ProfileKeyButtonParam((int)ButtonKeyIndex.Left, (byte)FunctionIndex.Mouse, new byte[] { 1, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam((int)ButtonKeyIndex.Right, (byte)FunctionIndex.Mouse, new byte[] { 2, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam((int)ButtonKeyIndex.MouseWheel, (byte)FunctionIndex.Mouse, new byte[]{3,0,0,0,0}),
            new ProfileKeyButtonParam((int)ButtonKeyIndex.Pre, (byte)FunctionIndex.Mouse, new byte[] { 4, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam((int)ButtonKeyIndex.Forward, (byte)FunctionIndex.Mouse, new byte[] { 5, 0x00, 0x00, 0x00, 0x00 }),
            new ProfileKeyButtonParam((int)ButtonKeyIndex.MouseWheelUp, (byte)FunctionIndex.HWheel, new byte[] { 0x01, 0x00, 0x0A, 0x00,0x00 }),
            new ProfileKeyButtonParam((int)ButtonKeyIndex.MouseWheelDn, (byte)FunctionIndex.HWheel, new byte[] { 0xFF, 0x00, 0x0A,0x00, 0x00 }),
            new ProfileKeyButtonParam((int)ButtonKeyIndex.Rear, (byte)FunctionIndex.SystemButton, new byte[5]),
            new ProfileKeyButtonParam((int)ButtonKeyIndex.DpiAdjustment, (byte)FunctionIndex.Dpi, new byte[5]),    //dpi
        };

        public ProfileKeyButtonParam[] KeyMap
        {
            get { return s_keyMap; }
        }

        public ProfileKeyButtonParam[] FnKeyMap
        {
            get { return s_fnKeyMap; }
        }

        /// <summary>
        /// Rebuilds both button lists from the maps, then resets response time, DPI, sensor and LED
        /// settings; all constructors call it, so a change here reaches every new profile.
        /// </summary>
        public override void SetDefaultParam()
        {
            ButtonsParam.Clear();
            FnButtonsParam.Clear();
            // Bounded by KeyMap alone, so FnKeyMap[i] would throw IndexOutOfRangeException if
            // FnKeyMap were shorter.
            for (int i = 0; i < KeyMap.Length; ++i)
            {
                ButtonsParam.Add(new ProfileKeyButtonParam(KeyMap[i].KeyId, KeyMap[i].FunctionId, KeyMap[i].Data));
                FnButtonsParam.Add(new ProfileKeyButtonParam(FnKeyMap[i].KeyId, FnKeyMap[i].FunctionId, FnKeyMap[i].Data));
            }

            this.KeyResponseTime = 8;
            // Five levels match the five X,Y pairs in DpiValueList: 400 to 2000 in steps of 400,
            // each value given once for X and once for Y.
            DpiParam.LevelCount = 5;
            DpiParam.ActiveStage = 3;
            DpiParam.Speed = 0;
            DpiParam.Rate = 1;
            DpiParam.SensorParam.LiftedDistance = 1;
            DpiParam.SensorParam.IsRippleControlOn = DpiParam.SensorParam.IsAngleSnappingOn = false;
            // Motion sync starts on, ripple control and angle snapping off.
            DpiParam.SensorParam.IsMotionSyncOn = true;
            //X Y
            DpiParam.DpiValueList = new List<int> { 400, 400, 800, 800, 1200, 1200, 1600, 1600, 2000, 2000 };

            DpiParam.DpiLed.Effect = 2;
            DpiParam.DpiLed.Speed = 3;
            DpiParam.DpiLed.Brightness = 128;

            // Leaves no lighting entries in LedParams; only the DPI LED settings above hold
            // values.
            LedParams.Clear();
        }
        /// <summary>
        /// Returns the default for slot Id (0 to 8, in key map order) and null for any other Id.
        /// fnLayer matters only for slots 5 and 6, where it picks HWheel with data[2] = 10, the
        /// 0x0A of s_fnKeyMap.
        /// </summary>
        public override ProfileKeyButtonParam GetDefaultKeyButtonParam(int Id, bool fnLayer)
        {
            ProfileKeyButtonParam btn = null;
            // A new array on each call, so the returned button shares no data buffer with earlier
            // results.
            byte[] data = new byte[5];

            switch (Id)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                    {
                        // Id 0 to 4 gives key id and first data byte 1 to 5; for example Id 3
                        // gives 4, the same first byte the maps hold for slot 3.
                        data[0] = (byte)(Id + 1);
                        btn = new ProfileKeyButtonParam(Id + 1, 1, data);
                        break;
                    }
                case 5:
                    {
                        data[0] = 0x01;
                        if (fnLayer)
                        {
                            data[2] = 10;
                            btn = new ProfileKeyButtonParam((int)ButtonKeyIndex.MouseWheelUp, (byte)FunctionIndex.HWheel, data);
                        }
                        else
                        {
                            btn = new ProfileKeyButtonParam((int)ButtonKeyIndex.MouseWheelUp, (byte)FunctionIndex.Wheel, data);
                        }
                        break;
                    }
                case 6:
                    {
                        data[0] = 0xFF;
                        if (fnLayer)
                        {
                            data[2] = 10;
                            btn = new ProfileKeyButtonParam((int)ButtonKeyIndex.MouseWheelDn, (byte)FunctionIndex.HWheel, data);
                        }
                        else
                        {
                            btn = new ProfileKeyButtonParam((int)ButtonKeyIndex.MouseWheelDn, (byte)FunctionIndex.Wheel, data);
                        }
                        break;
                    }
                case 7:
                    {
                        // right button
                        btn = new ProfileKeyButtonParam((int)ButtonKeyIndex.Rear, (byte)FunctionIndex.SystemButton, data);
                        break;
                    }
                case 8:
                    {
                        // dpi
                        btn = new ProfileKeyButtonParam((int)ButtonKeyIndex.DpiAdjustment, (byte)FunctionIndex.Dpi, data);
                        break;
                    }
                default:
                    break;
            }
            return btn;
        }
    }
}
