namespace BelteTor
{
    /// <summary>
    /// Event ids of the macro byte stream (MacroBase.EVENT_SIZES). The macro pages of the Ld and
    /// Alexsa devices name the same ids differently; both sets of names stand here.
    /// </summary>
    public enum EventIndex
    {
        Unknonw = 0x00,
        EndOfMacro = 0x00,
        Mouse = 0x01,
        Mouse_Down = 0x01,
        MouseWheel = 0x02,
        LengthDelay = 0x03,
        Key500Down = 0x04,
        KeyDown_1 = 0x04,
        Key500Up = 0x05,
        KeyUp_2 = 0x05,
        LKeyDown = 0x06,
        KeyDown_3 = 0x06,
        LKeyUp = 0x07,
        Key600KeyDown = 0x08,
        Mouse_Wheel = 0x08,
        Key600KeyUp = 0x09,
        Delay10 = 0x0A,
        Delay_ms_u8 = 0x0A,
        Delay11 = 0x0B,
        Delay_ms_u16 = 0x0B,
        Delay12 = 0x0C,
        Delay_ms_u24 = 0x0C,
        Delay13 = 0x0D,
        Delay_ms_u8rand = 0x0D,
        Delay14 = 0x0E,
        ComboKeyDown = 0x0F,
        KeypadDown = 0x0F,
        ComboKeyUp = 0x10,
        Invalid = 0xFE,
    }

    /// <summary>
    /// Key codes of the macro rows beside the key usages: no key (NULL, and EX_KEY_NULL as the
    /// recorder reports it) and the mouse buttons from EX_LBUTTON (MacroData.Keycode 0x100 plus
    /// the button number).
    /// </summary>
    public enum VkCode
    {
        NULL = 0x00,
        EX_KEY_NULL = 0xFF,
        EX_LBUTTON = 0x100,
    }

    /// <summary>
    /// Bits of the held mouse buttons in a mouse event of a macro (MacroData.KeyState); the bit
    /// number is the button number of MacroBase.MouseButtonLangKey.
    /// </summary>
    public enum MouseDataIndex
    {
        LeftButtonDown = 0x01,
        RightButtonDown = 0x02,
        MiddleButtonDown = 0x04,
        Mouse4ButtonDown = 0x08,
        Mouse5ButtonDown = 0x10,
    }
}
