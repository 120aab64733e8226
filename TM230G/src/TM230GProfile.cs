/*
 * Holds the saved per-profile settings for this mouse: a normal-layer and an Fn-layer default key
 * map, plus DPI, response time and LED defaults. Every constructor calls SetDefaultParam, which
 * clears and refills the button and LED lists, so a new profile starts from these defaults. The
 * copy constructor then lets Copy apply the source profile on top. GetDefaultKeyButtonParam
 * rebuilds the default for a single button index and must agree with the maps entry for entry.
 */
using System;
using System.Collections.Generic;

namespace BelteTor
{
    [Serializable]
    public class TM230GProfile : TgLedDpiMouseProfile
    {
        // profile key            keyId     functionId  data
        public static readonly ProfileKeyButtonParam[] s_keyMap = new ProfileKeyButtonParam[]
        {
            new ProfileKeyButtonParam(1, 1, new byte[]{ 1, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(2, 1, new byte[]{ 2, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(3, 1, new byte[]{ 3, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(4, 1, new byte[]{ 4, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(5, 1, new byte[]{ 5, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(10, 4, new byte[]{ 1, 0, 0, 0, 0 }),      //LB
            new ProfileKeyButtonParam(11, 4, new byte[]{ 255, 0, 0, 0, 0 }),    //RB
            new ProfileKeyButtonParam(8, 19,new byte[]{ 0, 0, 0, 0, 0 }),       //D
        };

        /// <summary>
        /// Same keys and order as s_keyMap. Only keys 10 and 11 differ: they use function 5 and set
        /// data[2] to 10.
        /// </summary>
        public static readonly ProfileKeyButtonParam[] s_fnKeyMap = new ProfileKeyButtonParam[]
        {
            new ProfileKeyButtonParam(1, 1, new byte[]{ 1, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(2, 1, new byte[]{ 2, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(3, 1, new byte[]{ 3, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(4, 1, new byte[]{ 4, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(5, 1, new byte[]{ 5, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(10, 5, new byte[]{ 1, 0, 10, 0, 0 }),
            new ProfileKeyButtonParam(11, 5, new byte[]{ 255, 0, 10, 0, 0 }),
            new ProfileKeyButtonParam(8, 19, new byte[]{ 0, 0, 0, 0, 0 }),
        };

        public TM230GProfile() : base()
        {
            SetDefaultParam();
        }

        public TM230GProfile(int id, byte profileId, string name, bool isOnBoard) : base(id, profileId, name, isOnBoard)
        {
            SetDefaultParam();
        }

        /// <summary>
        /// There is no explicit base call, so the parameterless base constructor runs first.
        /// Defaults are set before Copy, so whatever Copy takes from profile overrides them.
        /// </summary>
        public TM230GProfile(ProfileBase profile)
        {
            SetDefaultParam();
            this.Copy(profile);
        }

        public override FirmwareType FwType => FirmwareType.TM230G;

        public ProfileKeyButtonParam[] KeyMap { get => s_keyMap; }
        public ProfileKeyButtonParam[] FnKeyMap { get => s_fnKeyMap; }

        public override void SetDefaultParam()
        {
            // Clearing first stops repeated calls from appending duplicate entries.
            ButtonsParam.Clear();
            FnButtonsParam.Clear();
            // The loop is bounded by KeyMap.Length but reads FnKeyMap at the same i, so a shorter
            // FnKeyMap would throw IndexOutOfRangeException.
            for (int i = 0; i < KeyMap.Length; i++)
            {
                ButtonsParam.Add(new ProfileKeyButtonParam(KeyMap[i].KeyId, KeyMap[i].FunctionId, KeyMap[i].Data));
                FnButtonsParam.Add(new ProfileKeyButtonParam(FnKeyMap[i].KeyId, FnKeyMap[i].FunctionId, FnKeyMap[i].Data));
            }

            KeyResponseTime = 12;
            DpiParam.LevelCount = 5;
            DpiParam.ActiveStage = 3;
            DpiParam.Speed = 0;
            DpiParam.Rate = 0x08;
            // Ten values for LevelCount 5, two per level with each pair equal: the pairs run 400,
            // 800, 1600, 3200, 8000.
            DpiParam.DpiValueList = new List<int> { 400, 400, 800, 800, 1600, 1600, 3200, 3200, 8000, 8000 };

            LedParams.Clear();
            // Builds one entry per LED region, so DEFAULT_LED_REGION_ID must hold at least
            // DEFAULT_LED_REGION_COUNT ids. Each region gets effect 5, brightness 0xff (the byte
            // maximum) and color bytes 255, 0, 0.
            for (int i = 0; i < DEFAULT_LED_REGION_COUNT; i++)
            {
                ProfileLedParam ledParam = new ProfileLedParam();

                ledParam.ActiveEffect = 5;
                ledParam.Brightness = 0xff;
                ledParam.Speed = 0;
                ledParam.Flag = 0;
                ledParam.ColorList = new List<byte> { 255, 0, 0 };
                ledParam.RegionId = DEFAULT_LED_REGION_ID[i];

                LedParams.Add(ledParam);
            }
        }

        /// <summary>
        /// Id is a button index 0–7 as in ButtonKeyIdArray, not a key id, and any other Id returns
        /// null. A fresh five-byte array is built on each call. For example, Id 2 gives key 3,
        /// function 1 and data {3,0,0,0,0}, the same as s_keyMap[2].
        /// </summary>
        public override ProfileKeyButtonParam GetDefaultKeyButtonParam(int Id, bool fnLayer)
        {
            ProfileKeyButtonParam paramBtn = null;
            byte[] data = new byte[5];

            switch (Id)
            {
                case 0:
                case 1:
                case 2:          
                case 3:         
                case 4:
                    {
                        // Cases 0–4 ignore fnLayer because both maps agree for keys 1–5.
                        data[0] = (byte)(Id + 1);
                        paramBtn = new ProfileKeyButtonParam(Id + 1, 1,  data);
                        break;
                    }
                case 5:             //LB (Fn + LB 버튼 keyid = 10)
                    {
                        // The Fn layer uses function 5 with data[2] = 10, as in s_fnKeyMap. The
                        // normal layer uses function 4, as in s_keyMap.
                        if(fnLayer)
                        {
                            data[0] = 1;
                            data[2] = 10; // 보정을 위함
                            paramBtn = new ProfileKeyButtonParam(10, 5, data);
                        }
                        else
                        {
                            data[0] = 1;
                            paramBtn = new ProfileKeyButtonParam(10, 4, data);
                        }

                        break;
                    }
                case 6:            //RB (Fn + RB 버튼 keyid = 11)
                    {
                        if (fnLayer)
                        {
                            data[0] = 255;
                            data[2] = 10; // 보정을 위함
                            paramBtn = new ProfileKeyButtonParam(11, 5, data);
                        }
                        else
                        {
                            data[0] = 255;
                            paramBtn = new ProfileKeyButtonParam(11, 4, data);
                        }
                        break;
                    }
                case 7:              // D Key
                    {
                        // Both layers get the same result: key 8, function 19 and all-zero data.
                        paramBtn = new ProfileKeyButtonParam(8, 19, data);
                        break;
                    }
            }
            return paramBtn;
        }
    }
}
