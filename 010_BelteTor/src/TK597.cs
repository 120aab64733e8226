namespace BelteTor
{
    /// <summary>
    /// Wired form of the keyboard. Its key and LED tables come
    /// from the device; nothing in this product's files gives them.
    /// </summary>
    public class TK597 : TgKeyboard
    {
        public override string ProductName { get { return "TK597"; } }

        public TK597() { }

        public TK597(object deviceObject) : base(deviceObject) { }
    }
}
