using System;

namespace BelteTor
{
    /// <summary>
    /// Trigger of a magnetic key on the Tg keyboards; the value is the Magnetic Axis command of the
    /// trigger (0: the key follows the global trigger).
    /// </summary>
    public enum TgKeyTravelFunctionIndex : byte
    {
        Global = 0,
        SingleTrigger = 2,
        RTTrigger = 3,
    }

    /// <summary>
    /// Mode of an ST (SOCD) key; the value is the STMode byte and the slot of ISOCD.SettingSOCDNums.
    /// </summary>
    public enum TGSTModeIndex : byte
    {
        SOCD = 0,
        OPPOSITECLEARLEFT = 1,
        OPPOSITECLEARRIGHT = 2,
        SOCDKEYLAST = 3,
    }

    /// <summary>
    /// Travel setting of one key of a Tg magnetic-switch keyboard (TgTravelInformation.TgTravelKeyParams):
    /// its trigger, in travel steps (Short_ values in steps of the V2/V3 keyboards), and its advanced
    /// function (FunctionId: DKS, MT, TGL, ST, macro) with that function's keys and settings.
    /// </summary>
    [Serializable]
    public class TgTravelKeyParam : HyKeyParam
    {
        public TgKeyTravelFunctionIndex TgFunctionIndex { get; set; }

        public int Short_Global_Travel { get; set; }
        public int Short_SingleTriggerTravel { get; set; }
        public int Short_InitTriggerTravel { get; set; }
        public int Short_QuickTriggerPressTravel { get; set; }
        public int Short_QuickTriggerReleaseTravel { get; set; }
        public bool IsRTSOCD { get; set; }

        /// <summary> DKS: keys and their trigger conditions (one bit a stage), travel in 0.1 mm </summary>
        public int DKS_Key1 { get; set; }
        public int DKS_Key2 { get; set; }
        public int DKS_Key3 { get; set; }
        public int DKS_Key4 { get; set; }
        public byte TriggerCondition1 { get; set; }
        public byte TriggerCondition2 { get; set; }
        public byte TriggerCondition3 { get; set; }
        public byte TriggerCondition4 { get; set; }
        public byte Sensitivity_DKS { get; set; }

        public short Delay_MT { get; set; }
        public short Delay_TGL { get; set; }

        /// <summary> ST: mode (TGSTModeIndex) and the opposite key </summary>
        public byte STMode { get; set; }
        public int STKey { get; set; }

        public byte MacroId { get; set; }
    }
}
