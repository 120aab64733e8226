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
        #region Constructors
        protected HyKeyboard()
        {
        }

        protected HyKeyboard(object deviceObject) : base(deviceObject)
        {
        }
        #endregion

        #region Travel (PageStrokeHy)
        /// <summary> Writes each selected key's single trigger (values[i], in TravelStep steps) to LAYOUT_DB0 </summary>
        public bool SaveSingleKeyTriggerParam(List<byte> keys, List<byte> values)
        {
            return SetKeyLayouts(keys, keys.ConvertAll(k => (byte)HyUsbHidDevice.LayoutIndex.LAYOUT_DB0), values.ConvertAll(v => (short)v));
        }

        /// <summary> Sets the selected keys to RT: press and release (LAYOUT_DB1/DB2) get the global Dt_dB / Dt_RdB </summary>
        public bool SaveSingleKeyQuickTrigger(List<byte> keys)
        {
            return SetKeysLayout(keys, HyUsbHidDevice.LayoutIndex.LAYOUT_DB1, KeySensitivities.Dt_dB)
                && SetKeysLayout(keys, HyUsbHidDevice.LayoutIndex.LAYOUT_DB2, KeySensitivities.Dt_RdB);
        }

        /// <summary> Takes RT off the selected keys (LAYOUT_DB1/DB2 to 0: normal trigger) </summary>
        public bool SaveKeysNormalTrigger(List<byte> keys)
        {
            return SetKeysLayout(keys, HyUsbHidDevice.LayoutIndex.LAYOUT_DB1, 0) && SetKeysLayout(keys, HyUsbHidDevice.LayoutIndex.LAYOUT_DB2, 0);
        }

        /// <summary> Takes the single trigger off all keys (LAYOUT_DB0 to 0: they follow the global travel) </summary>
        public bool ResetAllSingKeyTriggerParam()
        {
            return SetKeysLayout(HyKeyParams.ConvertAll(p => p.KeyId), HyUsbHidDevice.LayoutIndex.LAYOUT_DB0, 0);
        }

        private bool SetKeysLayout(List<byte> keys, HyUsbHidDevice.LayoutIndex layout, short value)
        {
            return SetKeyLayouts(keys, keys.ConvertAll(k => (byte)layout), keys.ConvertAll(k => value));
        }
        #endregion
    }
}
