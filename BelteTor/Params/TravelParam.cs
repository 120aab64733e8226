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
    }
}
