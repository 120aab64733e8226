namespace BelteTor
{
    /// <summary>
    /// Wired form of the keyboard; TK51VF0156WL (wireless) derives from it. The product id is the one
    /// its receiver lists in ConnectablePid. Its key and LED tables come from the device: nothing
    /// in this product's files gives them.
    /// </summary>
    public class TK51VF0156 : TgKeyboard
    {
        public override string ProductName { get { return "TK51VF0156"; } }

        public TK51VF0156() : base(0x260D, 0x0156) { }

        public TK51VF0156(object deviceObject) : base(0x260D, 0x0156, deviceObject) { }
    }
}
