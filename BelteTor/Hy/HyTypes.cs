using System;

namespace BelteTor
{
    /// <summary>
    /// Travel function of a key (value of layout LAYOUT_MODE)
    /// </summary>
    public enum HyKeyTravelFunctionIndex : byte
    {
        None = 0,
        DKS = 1,
        MT = 2,
        TGL = 3,
        Macro = 4,

        /// <summary> ST (SOCD) key; no file gives its layout value, 5 follows the others. </summary>
        ST = 5,
    }

    /// <summary>
    /// Key functions (ProfileKeyButtonParam.FunctionId) the Hy key-binding pages set. CUSTOMROUTE binds
    /// a macro, its number in Data[0]: 12, which PageKeyBindingHy and PageKeyBindingHyOHID write and
    /// the first of the macro functions DeviceBase.CheckMacroFunction counts.
    /// </summary>
    public enum HyKeyFunctionIndex : byte
    {
        CUSTOMROUTE = 12,
    }

    /// <summary>
    /// Travel function of one key of a Hy keyboard (made by ReadLayoutInfo)
    /// </summary>
    [Serializable]
    public class HyKeyParam
    {
        /// <summary> Key number (the key's position on the device) </summary>
        public byte KeyId { get; set; }

        /// <summary> Function </summary>
        public HyKeyTravelFunctionIndex FunctionId { get; set; }

        /// <summary> DKS: keys (usage ids) and their trigger conditions (one bit a stage), travel in 0.1 mm; MT and TGL use DKS_Key1/2 </summary>
        public byte DKS_Key1 { get; set; }
        public byte DKS_Key2 { get; set; }
        public byte DKS_Key3 { get; set; }
        public byte DKS_Key4 { get; set; }
        public byte TriggerCondition1 { get; set; }
        public byte TriggerCondition2 { get; set; }
        public byte TriggerCondition3 { get; set; }
        public byte TriggerCondition4 { get; set; }
        public byte Sensitivity_DKS { get; set; }

        public short Delay_MT { get; set; }
        public short Delay_TGL { get; set; }

        /// <summary> ST: mode (TGSTModeIndex) and the opposite key </summary>
        public byte STMode { get; set; }
        public byte STKey { get; set; }

        /// <summary> Macro: its address in the keyboard's memory and its number </summary>
        public short MacroAddress { get; set; }
        public byte MacroId { get; set; }
        public string MacroName { get; set; }

        /// <summary> Travel (in device steps): global, single trigger (LAYOUT_DB0), RT start, press and release (LAYOUT_DB0-DB2) </summary>
        public short Global_Travel { get; set; }
        public short SingleTriggerTravel { get; set; }
        public short InitTriggerTravel { get; set; }
        public short QuickTriggerPressTravel { get; set; }
        public short QuickTriggerReleaseTravel { get; set; }

        /// <summary> Key behaviour (0: global travel, 0x10: single trigger, 0x11: RT), set from the key's travel </summary>
        public byte WorkMode { get; set; }
    }

    /// <summary>
    /// Key sensitivity of a Hy keyboard (CMD_dB values: dBi, dt_dB, dt_RdB)
    /// </summary>
    [Serializable]
    public class HyKeySensitivity
    {
        public short Ticks { get; set; }
        public byte Dbi { get; set; }
        public byte Dt_dB { get; set; }
        public byte Dt_RdB { get; set; }
        public byte Db1 { get; set; }
        public byte Db2 { get; set; }
        public byte Db3 { get; set; }
    }

    /// <summary>
    /// Keyboard LED mode (the profile's ActiveEffect)
    /// </summary>
    public enum drDeviceKeyLedMode : byte
    {
        Logo = 11,
        KeyBlackWave = 13,
    }

    /// <summary>
    /// Effects of the HyOHID keyboards (ActiveEffect); the values come from the same checks in PageLedHy (2, 11, 12)
    /// </summary>
    public enum KeyboardColorWayIndex : byte
    {
        SelfDefine = 2,
        MergeHorse = 11,
        WaterWave = 12,
    }

    public enum KeyboardColorWayIndex1 : byte
    {
        DigitalFlicker = 12,
    }
}
