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
