namespace BelteTor
{
    /// <summary>
    /// Wired form of the keyboard; TK51VLedWL (wireless) derives from it. The product id is the one
    /// its receiver lists in ConnectablePid. Its key and LED tables come from the device: nothing
    /// in this product's files gives them.
    /// </summary>
    public class TK51VLed : TgKeyboard
    {
        public override string ProductName { get { return "TK51VLed"; } }

        public TK51VLed() : base(0x260D, 0x0051) { }

        public TK51VLed(object deviceObject) : base(0x260D, 0x0051, deviceObject) { }
    }
}
