namespace BelteTor
{
    /// <summary>
    /// Wired form of the keyboard (the wireless form TK51VF0178WL derives from it). Its key and LED tables come
    /// from the device; nothing in this product's files gives them.
    /// </summary>
    public class TK51VF0178 : TgKeyboard
    {
        public override string ProductName { get { return "TK51VF0178"; } }

        public TK51VF0178() { }

        public TK51VF0178(object deviceObject) : base(deviceObject) { }
    }
}
