namespace BelteTor
{
    /// <summary>
    /// Effect ids of the Tg LED regions as the region pages name them. No file gives the ids:
    /// they are numbered in this order from 1.
    /// </summary>
    public enum LedEffectType : byte
    {
        Static = 1,
        Breathing,
        Wave,
        WaveUD,
        Ripple,
        Engaging,
        Tide,
        Neao,
        Rainbow,
        Meteor,
        SeesawUD,
        SeesawLR,
        StarryNight,
        Particle,
        Portrait,
        BackAndForth,
        TwinkleStar,
        Ray,
        SideReverberation,
        Hurricane,
        Type_C,
        Type_D,
        SoftLighting,
        Spiral,
        MemeRef,
        StaticSingleColor,
        Drop,
        Wireless,
        Custom,
        AsvStream,
        AsvRipple,
        AsvMomentary,
        AsvRhythm,
        SoftCandle,
        Flame,
    }

    /// <summary> Tg region IDs (no file gives them: the key region is 0, the side 1) </summary>
    public enum LedRegionId : byte
    {
        LedKeys = 0,
        LedSide = 1,
    }

    /// <summary>
    /// Kind of a region as the LED page names it (TgLedRegion.LedType), in the values of
    /// TgKeyboard.DeviceDefineLedType: a group of LEDs is an RGB matrix, a single one a single LED.
    /// </summary>
    public enum ledType : byte
    {
        Normal = 0,
        AVSGroup = TgKeyboard.DeviceDefineLedType.DEVICE_LED_TYPE_RGB_MATRIX_LED,
        AVSSingle = TgKeyboard.DeviceDefineLedType.DEVICE_LED_TYPE_SINGLE_LED,
    }
}
