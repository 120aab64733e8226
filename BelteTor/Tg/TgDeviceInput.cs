namespace BelteTor
{
    public abstract partial class TgDevice
    {
        /// <summary>
        /// The key of a Tg vendor key report (report id left out). No file gives the report's
        /// layout: chosen from MainWindow's receiver rule, data[0] is the HID code of the key
        /// pressed (the codes of the product's HidKeyMap, 0x4D a mouse's Fn button) and 0 when it
        /// is released; PreHidButtonFlag keeps the code held. KeyId is what MainWindow reads: the
        /// button's index in ButtonsParam for a mouse, the key's KeyId for a keyboard; -1 for none.
        /// </summary>
        public override HidKeyParameter GetHidKeyParam(byte[] data)
        {
            bool isDown = data.Length > 0 && data[0] != 0;
            int code = isDown ? data[0] : PreHidButtonFlag;
            PreHidButtonFlag = isDown ? code : 0;
            IInputDevice input = this as IInputDevice;
            int index = input == null || code == 0 ? -1 : input.GetKeyIndex(code);
            int keyId = index < 0 || this is IMouse ? index : CurrentProfile.ButtonsParam[index].KeyId;
            return new HidKeyParameter(keyId, isDown, (byte)code);
        }
    }
}
