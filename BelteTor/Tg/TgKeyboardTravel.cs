using System;
using System.Collections.Generic;
using UsbHidDevice;

namespace BelteTor
{
    /// <summary>
    /// The travel part of the Tg devices (magnetic-switch keyboards, ITgTravel, V2, V3): the
    /// travel ranges each product gives, the global trigger and each key's trigger (Magnetic Axis
    /// commands), which the travel pages read and set through TgDevice and TgDeviceBase.
    /// </summary>
    public abstract partial class TgDeviceBase
    {
        #region Travel
        /// <summary> Travel ranges and current values (set by ReadTravelInformation) </summary>
        public TgTravelInformation TgTravelParam { get; set; } = new TgTravelInformation();

        /// <summary>
        /// Travel ranges of an ITgTravel keyboard (a product may give its own). No file gives them
        /// for the others: the ones of TK51QRT0179, the other ITgTravel keyboard.
        /// </summary>
        public virtual TgTravelInformation InitTgTravelInformation()
        {
            return new TgTravelInformation
            {
                Global_Min = 0.2, Single_Min = 0.2, RT_Min = 0.02,
                Global_Max = 3.3, Single_Max = 3.3, RT_Max = 3.3,
                Global_Step = 0.02, Single_Step = 0.02, RT_Step = 0.02,
                DefaultRtTravel_Pressed = 0.6, DefaultRtTravel_Release = 0.6, DefaultGlobalTravel = 1.4,
            };
        }

        /// <summary>
        /// Travel ranges of an ITgTravelV2/V3 keyboard (a product may give its own). No file gives
        /// them for the others: the ones of TK5990117RT, the V2 keyboard.
        /// </summary>
        public virtual TgTravelInformation InitTgTravelInformationV2()
        {
            return new TgTravelInformation
            {
                Global_Min = 0.2, Single_Min = 0.2, RT_Min = 0.01,
                Global_Max = 3.3, Single_Max = 3.3, RT_Max = 2.8,
                Global_Step = 0.01, Single_Step = 0.01, RT_Step = 0.01,
                DefaultRtTravel_Pressed = 0.3, DefaultRtTravel_Release = 0.3, DefaultGlobalTravel = 1.2,
            };
        }

        /// <summary> Key labels of the travel page (implemented by the products with travel) </summary>
        public virtual List<KeyTravelLabelParam> KeyTravelToLabelParam(int pageIndex = 0)
        {
            return new List<KeyTravelLabelParam>();
        }

        /// <summary>
        /// Takes the travel ranges of a magnetic-switch keyboard (ITgTravel from
        /// InitTgTravelInformation, V2 and V3 from InitTgTravelInformationV2) and reads the current
        /// profile's global trigger (at its default when the device does not answer) and the
        /// trigger of each key of a keyboard (KeyButtonIdList). Travel values are in steps; the
        /// ITgTravel and the Short_ (V2, V3) fields get the same values.
        /// </summary>
        public bool ReadTravelInformation()
        {
            TgTravelInformation info = (this is ITgTravelV2 || this is ITgTravelV3) ? InitTgTravelInformationV2() : InitTgTravelInformation();
            if (info.Single_Step > 0)
            {
                info.GlobalTravel = info.Short_GlobalTravel = (int)Math.Round(info.DefaultGlobalTravel / info.Single_Step);
            }
            ushort global = 0;
            bool result = HidDevice.GetGlobalTrigger(sel_profile, ref global);
            if (result)
            {
                info.GlobalTravel = info.Short_GlobalTravel = global;
            }
            TgKeyboard keyboard = this as TgKeyboard;
            for (int i = 0; keyboard != null && i < keyboard.KeyButtonIdList.Length; i++)
            {
                byte keyId = keyboard.KeyButtonIdList[i];
                if (keyId == 0)
                {
                    continue;
                }
                TgTravelKeyParam param = new TgTravelKeyParam();
                param.KeyId = keyId;
                param.Global_Travel = (short)info.GlobalTravel;
                param.Short_Global_Travel = info.GlobalTravel;
                byte trigger = 0, function = 0;
                ushort init = 0, press = 0, release = 0;
                if (HidDevice.GetKeyFunction(sel_profile, keyId, ref trigger, ref function))
                {
                    param.TgFunctionIndex = (TgKeyTravelFunctionIndex)trigger;
                    param.FunctionId = (HyKeyTravelFunctionIndex)function;
                    keyboard.GetKeyMAFunction(param);
                }
                if (param.TgFunctionIndex == TgKeyTravelFunctionIndex.SingleTrigger && HidDevice.GetSingleTrigger(sel_profile, keyId, ref init))
                {
                    param.SingleTriggerTravel = (short)init;
                    param.Short_SingleTriggerTravel = init;
                }
                else if (param.TgFunctionIndex == TgKeyTravelFunctionIndex.RTTrigger && HidDevice.GetRapidTrigger(sel_profile, keyId, ref init, ref press, ref release))
                {
                    SetRTTravel(param, init, press, release);
                }
                info.TgTravelKeyParams.Add(param);
            }
            TgTravelParam = info;
            return result;
        }

        /// <summary>
        /// Sets the current profile's global trigger (Global Key Trigger Height) in steps of
        /// Global_Step; the keys that follow it take the new value.
        /// </summary>
        public bool SetGlobalTravel(ushort value)
        {
            if (!HidDevice.SetGlobalTrigger(sel_profile, value))
            {
                return false;
            }
            TgTravelParam.GlobalTravel = TgTravelParam.Short_GlobalTravel = value;
            foreach (TgTravelKeyParam param in TgTravelParam.TgTravelKeyParams)
            {
                param.Global_Travel = (short)value;
                param.Short_Global_Travel = value;
            }
            return true;
        }

        /// <summary> Sets the selected keys to single trigger (travel in steps) </summary>
        public bool SetMultiKeySingleFunction(byte[] keyIds, ushort travel)
        {
            if (!HidDevice.SetSingleTrigger(sel_profile, keyIds, travel))
            {
                return false;
            }
            foreach (TgTravelKeyParam param in FindTravelKeyParams(keyIds))
            {
                param.TgFunctionIndex = TgKeyTravelFunctionIndex.SingleTrigger;
                param.SingleTriggerTravel = (short)travel;
                param.Short_SingleTriggerTravel = travel;
            }
            return true;
        }

        /// <summary>
        /// Rapid trigger of the ITgTravel keyboards: the steps packed as init | press &lt;&lt; 8 |
        /// release &lt;&lt; 16.
        /// </summary>
        public bool SetMultiKeyRTFunction(byte[] keyIds, int value)
        {
            return SetMultiKeyRTFunction(keyIds, new ushort[] { (ushort)(value & 0xff), (ushort)((value >> 8) & 0xff), (ushort)((value >> 16) & 0xff) });
        }

        /// <summary> Sets the selected keys to RT trigger (values: initial, press and release, in steps) </summary>
        public bool SetMultiKeyRTFunction(byte[] keyIds, ushort[] values)
        {
            if (!HidDevice.SetRapidTrigger(sel_profile, keyIds, values[0], values[1], values[2]))
            {
                return false;
            }
            foreach (TgTravelKeyParam param in FindTravelKeyParams(keyIds))
            {
                param.TgFunctionIndex = TgKeyTravelFunctionIndex.RTTrigger;
                SetRTTravel(param, values[0], values[1], values[2]);
            }
            return true;
        }

        /// <summary>
        /// Global trigger height in mm of each game preset of PageGameRecommendTg. No file gives
        /// them: chosen from deep (basic) to shallow (fast advanced) within every keyboard's range.
        /// </summary>
        private static readonly Dictionary<ProfileType, double> s_recommendTravel = new Dictionary<ProfileType, double>
        {
            { ProfileType.GameRecommend8KP, 1.2 },
            { ProfileType.GameRecommend1KP, 1.5 },
            { ProfileType.GameRecommend2K, 1.0 },
            { ProfileType.GameRecommend4K, 0.8 },
            { ProfileType.GameRecommend6KBothTrr, 0.6 },
            { ProfileType.GameRecommend8K, 0.4 },
        };

        /// <summary>
        /// Game-recommended travel: sets the preset's global trigger height (SetGlobalTravel);
        /// keys with their own trigger keep it. Other types send nothing and return false.
        /// </summary>
        public bool SetRecomendTravel(ProfileType type)
        {
            double travel;
            return s_recommendTravel.TryGetValue(type, out travel) && TgTravelParam.Global_Step > 0
                && SetGlobalTravel((ushort)Math.Round(travel / TgTravelParam.Global_Step));
        }

        /// <summary> Travel settings of the key IDs </summary>
        protected List<TgTravelKeyParam> FindTravelKeyParams(byte[] keyIds)
        {
            return TgTravelParam.TgTravelKeyParams.FindAll(p => Array.IndexOf(keyIds, p.KeyId) >= 0);
        }

        private static void SetRTTravel(TgTravelKeyParam param, ushort init, ushort press, ushort release)
        {
            param.InitTriggerTravel = (short)init;
            param.QuickTriggerPressTravel = (short)press;
            param.QuickTriggerReleaseTravel = (short)release;
            param.Short_InitTriggerTravel = init;
            param.Short_QuickTriggerPressTravel = press;
            param.Short_QuickTriggerReleaseTravel = release;
        }
        #endregion

        #region Key assignment
        /// <summary>
        /// Reads the assignment of the first count keys of keyIdList in each layer (0 base, 1 Fn)
        /// from profile profileId into buttons and fnButtons (a keyboard's keys with Key Assignment,
        /// a mouse's buttons with Button Assignment): an entry with the key's id is updated,
        /// otherwise one is added. Stops at the first read that fails.
        /// </summary>
        public bool GetKeyFunctionParamList(int count, byte[] keyIdList, byte profileId, ref List<ProfileKeyButtonParam> buttons, ref List<ProfileKeyButtonParam> fnButtons)
        {
            for (int layer = 0; layer < 2; layer++)
            {
                List<ProfileKeyButtonParam> list = layer == 0 ? buttons : fnButtons;
                for (int i = 0; i < count; i++)
                {
                    int keyId = keyIdList[i];
                    byte functionId = 0;
                    byte[] data = new byte[0];
                    if (!(this is TgKeyboard ? HidDevice.GetKeyAssign(profileId, keyId, layer, ref functionId, ref data)
                        : HidDevice.GetButtonAssign(profileId, keyId, layer, ref functionId, ref data)))
                    {
                        return false;
                    }
                    ProfileKeyButtonParam param = list.Find(p => p.KeyId == keyId);
                    if (param == null)
                    {
                        list.Add(new ProfileKeyButtonParam(keyId, functionId, data));
                    }
                    else
                    {
                        param.FunctionId = functionId;
                        param.Data = data;
                    }
                }
            }
            return true;
        }
        #endregion
    }

    public abstract partial class TgKeyboard
    {
        #region Travel
        /// <summary>
        /// Sends a key's advanced function (FunctionId) with its settings: DKS, MT, TGL and ST through
        /// their Magnetic Axis commands, any other function (none, macro) through Key Function
        /// with the key's trigger. The data layouts are given by no file: each function's fields
        /// in the order TgTravelKeyParam declares them, 16-bit delays little-endian.
        /// </summary>
        public bool SetKeyMAFunction(TgTravelKeyParam param)
        {
            byte keyId = param.KeyId;
            switch (param.FunctionId)
            {
                case HyKeyTravelFunctionIndex.DKS:
                    return HidDevice.SetKeyFunction(sel_profile, HidCommandID.CMD_DKS_FUNCTION, keyId,
                        param.DKS_Key1, param.DKS_Key2, param.DKS_Key3, param.DKS_Key4,
                        param.TriggerCondition1, param.TriggerCondition2, param.TriggerCondition3, param.TriggerCondition4, param.Sensitivity_DKS);
                case HyKeyTravelFunctionIndex.MT:
                    return HidDevice.SetKeyFunction(sel_profile, HidCommandID.CMD_MT_FUNCTION, keyId,
                        param.DKS_Key1, param.DKS_Key2, (byte)param.Delay_MT, (byte)(param.Delay_MT >> 8));
                case HyKeyTravelFunctionIndex.TGL:
                    return HidDevice.SetKeyFunction(sel_profile, HidCommandID.CMD_TGL_FUNCTION, keyId,
                        param.DKS_Key1, (byte)param.Delay_TGL, (byte)(param.Delay_TGL >> 8));
                case HyKeyTravelFunctionIndex.ST:
                    return HidDevice.SetKeyFunction(sel_profile, HidCommandID.CMD_ST_FUNCTION, keyId, param.STMode, param.STKey);
            }
            return HidDevice.SetKeyFunction(sel_profile, HidCommandID.CMD_KEY_FUNCTION, keyId, (byte)param.TgFunctionIndex, (byte)param.FunctionId);
        }

        /// <summary>
        /// Reads back the settings of a key's advanced function (DKS, MT, TGL or ST, as
        /// param.FunctionId names it) in the layout SetKeyMAFunction sends them.
        /// </summary>
        public bool GetKeyMAFunction(TgTravelKeyParam param)
        {
            byte[] data = new byte[9];
            Func<byte, bool> read = cmdId => HidDevice.GetKeyFunctionData(sel_profile, cmdId, param.KeyId, data);
            switch (param.FunctionId)
            {
                case HyKeyTravelFunctionIndex.DKS:
                    if (!read(HidCommandID.CMD_DKS_FUNCTION))
                    {
                        return false;
                    }
                    param.DKS_Key1 = data[0];
                    param.DKS_Key2 = data[1];
                    param.DKS_Key3 = data[2];
                    param.DKS_Key4 = data[3];
                    param.TriggerCondition1 = data[4];
                    param.TriggerCondition2 = data[5];
                    param.TriggerCondition3 = data[6];
                    param.TriggerCondition4 = data[7];
                    param.Sensitivity_DKS = data[8];
                    break;
                case HyKeyTravelFunctionIndex.MT:
                    if (!read(HidCommandID.CMD_MT_FUNCTION))
                    {
                        return false;
                    }
                    param.DKS_Key1 = data[0];
                    param.DKS_Key2 = data[1];
                    param.Delay_MT = (short)(data[2] | data[3] << 8);
                    break;
                case HyKeyTravelFunctionIndex.TGL:
                    if (!read(HidCommandID.CMD_TGL_FUNCTION))
                    {
                        return false;
                    }
                    param.DKS_Key1 = data[0];
                    param.Delay_TGL = (short)(data[1] | data[2] << 8);
                    break;
                case HyKeyTravelFunctionIndex.ST:
                    if (!read(HidCommandID.CMD_ST_FUNCTION))
                    {
                        return false;
                    }
                    param.STMode = data[0];
                    param.STKey = data[1];
                    break;
            }
            return true;
        }

        /// <summary> Puts every key back to the global trigger (Normal Trigger) </summary>
        public bool SetAllKeyGlobalTrigger()
        {
            byte[] keyIds = TgTravelParam.TgTravelKeyParams.ConvertAll(p => p.KeyId).ToArray();
            if (!HidDevice.SetNormalTrigger(sel_profile, keyIds))
            {
                return false;
            }
            foreach (TgTravelKeyParam param in TgTravelParam.TgTravelKeyParams)
            {
                param.TgFunctionIndex = TgKeyTravelFunctionIndex.Global;
            }
            return true;
        }

        /// <summary>
        /// Puts the current profile's travel back to the product's: the default global trigger
        /// (DefaultGlobalTravel in Global_Step steps) followed by every key.
        /// </summary>
        public bool ResetTravelProfile()
        {
            TgTravelInformation info = TgTravelParam;
            ushort global = (ushort)(info.Global_Step > 0 ? Math.Round(info.DefaultGlobalTravel / info.Global_Step) : 0);
            return SetGlobalTravel(global) & SetAllKeyGlobalTrigger();
        }
        #endregion
    }

    /// <summary>
    /// Travel ranges of a magnetic-switch keyboard in mm (min, max, step of the global, single-key
    /// and rapid-trigger settings), the defaults, and the global trigger in steps of Single_Step
    /// (GlobalTravel for ITgTravel, Short_GlobalTravel for V2 and V3), and the travel setting of
    /// each key.
    /// </summary>
    public class TgTravelInformation
    {
        public double Global_Min { get; set; }
        public double Global_Max { get; set; }
        public double Global_Step { get; set; }
        public double Single_Min { get; set; }
        public double Single_Max { get; set; }
        public double Single_Step { get; set; }
        public double RT_Min { get; set; }
        public double RT_Max { get; set; }
        public double RT_Step { get; set; }
        public double DefaultRtTravel_Pressed { get; set; }
        public double DefaultRtTravel_Release { get; set; }
        public double DefaultGlobalTravel { get; set; }
        public int GlobalTravel { get; set; }
        public int Short_GlobalTravel { get; set; }

        /// <summary> Travel setting of each key </summary>
        public List<TgTravelKeyParam> TgTravelKeyParams { get; set; } = new List<TgTravelKeyParam>();
    }
}
