using System;

namespace BelteTor
{
    /// <summary>
    /// キーの移動量機能（レイアウト LAYOUT_MODE の値）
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
    /// Hyキーボードの一つのキーの移動量機能（ReadLayoutInfo が作る）
    /// </summary>
    [Serializable]
    public class HyKeyParam
    {
        /// <summary> キー番号（デバイスのキー位置） </summary>
        public byte KeyId { get; set; }

        /// <summary> 機能 </summary>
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

        /// <summary> 移動量（デバイスの刻み数）: 全体、単独トリガー（LAYOUT_DB0）、RTの開始・押し・戻し（LAYOUT_DB0-DB2） </summary>
        public short Global_Travel { get; set; }
        public short SingleTriggerTravel { get; set; }
        public short InitTriggerTravel { get; set; }
        public short QuickTriggerPressTravel { get; set; }
        public short QuickTriggerReleaseTravel { get; set; }

        /// <summary> キーの動作（0: 全体の移動量, 0x10: 単独トリガー, 0x11: RT）。キーの移動量から決まる </summary>
        public byte WorkMode { get; set; }
    }

    /// <summary>
    /// Hyキーボードのキー感度（CMD_dB の値: dBi, dt_dB, dt_RdB）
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
    /// キーボードLEDのモード（プロファイルの ActiveEffect）
    /// </summary>
    public enum drDeviceKeyLedMode : byte
    {
        Logo = 11,
        KeyBlackWave = 13,
    }

    /// <summary>
    /// HyOHIDキーボードの効果（ActiveEffect）。値はPageLedHyの同じ判定（2, 11, 12）から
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
