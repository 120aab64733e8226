/*
 * Button parameters for the TM252 that differ from ButtonParam only in ParseDpiOTFFunction.
 */
using System;

namespace BelteTor
{
    [Serializable]
    public class TM252ButtonParam : ButtonParam
    {
        public TM252ButtonParam(DeviceBase device)
            : base(device)
        {
        }

        public TM252ButtonParam(int id, int keyId, byte functionId, byte[] param, DeviceBase device, bool isCustom = false, bool fnLayer = false)
            : base(id, keyId, functionId, param, device, isCustom, fnLayer)
        {
        }

        /// <summary>
        /// Ignores data and reads Data. It returns 0 only for KeyId 0x0E with Data starting 0x01,
        /// 0xF4, and 3 otherwise. Data is read only after KeyId matches.
        /// </summary>
        protected override int ParseDpiOTFFunction(byte[] data)
        {
            int dpi;
            if (KeyId == 0x0E && (Data[0] == 0x01 && Data[1] == 0xf4))
                dpi = 0;
            else
                dpi = 3;

            return dpi;
        }
    }
}
