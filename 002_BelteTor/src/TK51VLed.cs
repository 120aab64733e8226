namespace BelteTor
{
    /// <summary>
    /// Wired form of the keyboard (the wireless form TK51VLedWL derives from it). Its key and LED tables come
    /// from the device; nothing in this product's files gives them.
    /// </summary>
    public class TK51VLed : TgKeyboard
    {
        public override string ProductName { get { return "TK51VLed"; } }

        public TK51VLed() { }

        public TK51VLed(object deviceObject) : base(deviceObject) { }
    }
}
