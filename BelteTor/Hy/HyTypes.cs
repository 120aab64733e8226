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

        /// <summary> SOCD (ST) キー。値はどのファイルにもなく、選んだもの </summary>
        SOCD = 5,
    }

    /// <summary>
    /// Hyキーボードの一つのキーの移動量機能（ReadLayoutInfo が作る）
    /// </summary>
    [Serializable]
    public class HyKeyParam
    {
        /// <summary> キー番号（デバイスのキー位置） </summary>
        public int KeyId { get; set; }

        /// <summary> 機能 </summary>
        public HyKeyTravelFunctionIndex FunctionId { get; set; }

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
}
