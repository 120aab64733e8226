using System.Collections.Generic;
using UsbHidDevice;

namespace BelteTor
{
    /// <summary>
    /// Base of the Hy keyboards: the product overrides the key and LED tables of HyDeviceBase,
    /// its images and its profile class.
    /// </summary>
    public abstract class HyKeyboard : HyDevice, IKeyboard
    {
        #region コンストラクタ
        protected HyKeyboard()
        {
        }

        protected HyKeyboard(object deviceObject) : base(deviceObject)
        {
        }
        #endregion

        #region 行程（PageStrokeHy）
        /// <summary> 選んだキーそれぞれの単独トリガー（values[i]、TravelStep の刻み）を LAYOUT_DB0 に書く </summary>
        public bool SaveSingleKeyTriggerParam(List<byte> keys, List<byte> values)
        {
            return SetKeyLayouts(keys, keys.ConvertAll(k => (byte)HyUsbHidDevice.LayoutIndex.LAYOUT_DB0), values.ConvertAll(v => (short)v));
        }

        /// <summary> 選んだキーを双区触发（RT）にする: 押し・戻し（LAYOUT_DB1/DB2）に全体の Dt_dB / Dt_RdB </summary>
        public bool SaveSingleKeyQuickTrigger(List<byte> keys)
        {
            return SetKeysLayout(keys, HyUsbHidDevice.LayoutIndex.LAYOUT_DB1, KeySensitivities.Dt_dB)
                && SetKeysLayout(keys, HyUsbHidDevice.LayoutIndex.LAYOUT_DB2, KeySensitivities.Dt_RdB);
        }

        /// <summary> 選んだキーのRTを外す（LAYOUT_DB1/DB2 を 0: 通常のトリガー） </summary>
        public bool SaveKeysNormalTrigger(List<byte> keys)
        {
            return SetKeysLayout(keys, HyUsbHidDevice.LayoutIndex.LAYOUT_DB1, 0) && SetKeysLayout(keys, HyUsbHidDevice.LayoutIndex.LAYOUT_DB2, 0);
        }

        /// <summary> すべてのキーの単独トリガーを外す（LAYOUT_DB0 を 0: 全体の移動量に従う） </summary>
        public bool ResetAllSingKeyTriggerParam()
        {
            return SetKeysLayout(HyKeyParams.ConvertAll(p => (byte)p.KeyId), HyUsbHidDevice.LayoutIndex.LAYOUT_DB0, 0);
        }

        private bool SetKeysLayout(List<byte> keys, HyUsbHidDevice.LayoutIndex layout, short value)
        {
            return SetKeyLayouts(keys, keys.ConvertAll(k => (byte)layout), keys.ConvertAll(k => value));
        }
        #endregion
    }
}
