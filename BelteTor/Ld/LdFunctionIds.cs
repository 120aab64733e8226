namespace BelteTor
{
    /// <summary>
    /// Function ids of the Ld function page: those of the pressed-key check in the order
    /// PageFunctionWelveren tests them; SWITCHLED, DEFAULT and FN are the LED, none and Fn ids the
    /// Jm and Qf mice use.
    /// </summary>
    public enum FunctionItemType
    {
        DEFAULT = 0x00,
        MOUSE = 0x01,
        DPI = 0x03,
        CHANGECONFIG = 0x05,
        SWITCHLEDEFFECT = 0x20,
        LCLICK_LOCK = 0x26,
        MACRO = 0x06,
        DISABLE = 0x0B,
        TTANSLATE = 0x2D,
        PROGRAM = 0x0C,
        MULTIMEDIA = 0x0D,
        WINDOWSLOCK = 0x0E,
        WINDOWSMENU = 0x0F,
        FN = 0x04,
        SWITCHLED = 0x1E,
    }
}
