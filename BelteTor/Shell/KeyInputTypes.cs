namespace BelteTor
{
    /// <summary>
    /// Flags of a raw-input keyboard report (RAWKEYBOARD.Flags).
    /// </summary>
    public static class RawInputDataReader
    {
        public enum RI_KEY : ushort
        {
            MAKE = 0x00,
            BREAK = 0x01,
            E0 = 0x02,
            E1 = 0x04,
        }
    }

    /// <summary>
    /// Virtual keys that carry no key: PA1 and the "no mapping" code 0xFF.
    /// </summary>
    public enum VKeys
    {
        EN_VK_PA1 = 0xFD,
        EN_VK_NULL = 0xFF,
    }

    /// <summary>
    /// HID keyboard usage ids (the usageId the keyboard handlers receive).
    /// </summary>
    public enum SCANCODE
    {
        ESC = 0x29,
    }
}
