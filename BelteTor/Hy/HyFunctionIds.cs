namespace BelteTor
{
    /// <summary>
    /// Function ids of the HyOHID function page: those of the pressed-key check in the order
    /// PageFunctionWelveren tests them; DISABLE, FnFunction and LightMode are the none, Fn and LED
    /// ids of the other families.
    /// </summary>
    public enum KeysFunction
    {
        DISABLE = 0x00,
        DpiSwitch = 0x01,
        DPI = 0x03,
        RotateDPI = 0x05,
        DelayFireDpiSwitch = 0x20,
        SwitchPollingRate = 0x26,
        ReceiverDPI = 0x06,
        KeyResponseTime = 0x0B,
        SwitchHighFrequency = 0x2D,
        DPIOnly = 0x0C,
        DPIFire = 0x0D,
        FnFunction = 0x04,
        LightMode = 0x1E,
    }
}
