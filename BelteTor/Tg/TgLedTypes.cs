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

    /// <summary> Tgの領域ID（どのファイルにもない：キーの領域が0、側面が1） </summary>
    public enum LedRegionId : byte
    {
        LedKeys = 0,
        LedSide = 1,
    }

    /// <summary> 領域の種類（TgLedRegion.LedType、LED Attributeの種類。値はどのファイルにもない） </summary>
    public enum ledType : byte
    {
        Normal = 0,
        AVSGroup,
        AVSSingle,
    }
}
