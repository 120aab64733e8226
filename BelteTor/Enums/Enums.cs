namespace BelteTor
{
    /// <summary>
    /// Kind of device (DeviceBase.DevType). The differently written names of one kind are the same value.
    /// </summary>
    public enum DeviceType
    {
        Mouse = 0,
        MOUSE = Mouse,
        MouseType = Mouse,
        Keyboard = 1,
        KEYBOARD = Keyboard,
        KeyBoard = Keyboard,
        KeyboardType = Keyboard,
        GAMING_KEYBOARD,
        SILENT_KEYBOARD,
        LanberioCompositeDevice,
        Receiver,
        Dongle,
        Boot,
        TG_DFU,
    }

    /// <summary>
    /// LED effects. LED_EFFECT_IDnn is effect id nn; Off/off is 0. The button images and text keys of
    /// an effect carry its name (TgLedRegion.GetEffcetImage, EffectLanguageId).
    /// </summary>
    public enum LedEffectIndex
    {
        Off = 0,
        off = Off,
        LED_EFFECT_ID23 = 23,
        LED_EFFECT_ID24,
        LED_EFFECT_ID25,
        LED_EFFECT_ID26,
        LED_EFFECT_ID27,
        LED_EFFECT_ID28,
        LED_EFFECT_ID29,
        LED_EFFECT_ID30,
        LED_EFFECT_ID31,
        LED_EFFECT_ID32,
        Static,
        AlwaysOn,
        Breath,
        Breathing,
        BreathingA,
        Breating,
        ColorfulBreathing,
        FLASHING,
        DoubleFlashing,
        Shining,
        Wave,
        SineWave,
        RandomWave,
        Colorful,
        ColorShift,
        ChangingColor,
        Flower,
        AquaMoa,
        Ramp,
        Raindrop,
        ReactiveLight,
        WaterRipple,
        RippleHalfRainbow,
        RetroGame,
        SteadyModeA,
        BreatheScroller,
        BrushScroller,
        QuickScroller,
        SteadyScroller,
        ForeverLighting,
        ForeveLightingAndBreathing,
        RealizeDpi,
        ExStatic,
        ExSideStatic,
        ExBreathing,
        ExRunningLight,
        ExReactive,
        ExRipple,
        ExRaindrop,
        ExStarlit,
        ExAura,
        ExRibbon,
        ExEnergy,
        ExMatrix,
        ExGame,
        ExAnalog,
        ExLayerBloom,
        ExTailLight,
        ExSpecify,
        ExSleep,
        ExAsReactive,
        ExAsRipple,
        ExAsWave,
        ExAsSpectrum,
        ExAsEnergy,
        ExAsAll_light,
        LED_EFFECT_ID128 = 128,
        LED_EFFECT_ID129,
        LED_EFFECT_ID130,
        LED_EFFECT_ID131,
        LED_EFFECT_ID132,
        LED_EFFECT_ID133,
        LED_EFFECT_ID134,
        LED_EFFECT_ID135,
        LED_EFFECT_ID136,
        LED_EFFECT_ID137,
        LED_EFFECT_ID138,
        LED_EFFECT_ID144 = 144,
        LED_EFFECT_ID145,
        LED_EFFECT_ID146,
        LED_EFFECT_ID147,
        LED_EFFECT_ID148,
        LED_EFFECT_ID149,
        LED_EFFECT_ID152 = 152,
    }

    /// <summary>
    /// Per-key custom effects; CUSTOM_UNIFY_COLOR to CUSTOM_BREATH_TWO_COMBINATION is the custom range.
    /// </summary>
    public enum LEDEffectType : byte
    {
        CUSTOM_UNIFY_COLOR = 0x30,
        CUSTOM_SELECT,
        CUSTOM_TOGETHER,
        CUSTOM_FADE,
        CUSTOM_DOUDE,
        CUSTOM_WATER_TWO,
        CUSTOM_DRIVING,
        CUSTOM_SNOW,
        CUSTOM_LIMPIED_BLINK,
        CUSTOM_BREATH_PILE,
        CUSTOM_BREATH_ONE_COMBINATION,
        CUSTOM_BREATH_TWO_COMBINATION,
    }

    /// <summary>
    /// Kind of a profile: the user's own, a reset, or one of the recommended game profiles.
    /// </summary>
    public enum ProfileType
    {
        Default = 0,
        General,
        Reset,
        Disabled,
        HotKey,
        GameCustomize,
        BasicFps,
        BasicMoba,
        AdvancedFps,
        AdvancedMoba,
        AdvancedMmoRpg,
        AdvancedEsports,
        GameRecommend1KP,
        GameRecommend2K,
        GameRecommend4K,
        GameRecommend6KBothTrr,
        GameRecommend8K,
        GameRecommend8KP,
        ProfileFPS,
        ProfileFPS_Poke,
        ProfileMOBA,
        ProfileMOBA_Cast,
        ProfileMOBA_Dual,
        ProfileMMO_APEX,
        PT_Simvalley,
    }

    /// <summary>
    /// Function of a key or button assignment (ProfileKeyButtonParam.FunctionId) and of the function menus.
    /// </summary>
    public enum FunctionIndex
    {
        Mouse = 1,
        Wheel,
        HWheel,
        Dpi,
        SystemButton,
        Digitizer,
        SnipeMode,
        FunctionKeyCtrl,
        FunctionMctlAccurateLoop,
        // The Hy key and macro ids (HyOHIDKeyboard.KeyDataToKeyCode: 6 key, 7 macro); DPI keeps its number.
        BUTTON_FUNCTION_KEYBOARD = 6,
        BUTTON_FUNCTION_MACRO = 7,
        DPI = 12,
        DPI_UP,
        DPI_DOWN,
        DPI_CYCLE_UP,
        DPIUP,
        DPIUp,
        DPIDown,
        DPICycleUp,
        DPICycleDown,
        DpiUp,
        DpiDown,
        DpiCycleUp,
        DpiCycleDown,
        KeyDpiUp,
        KeyDpiDown,
        // KeyDpiCycleDown takes 27 (0x1B, a Jm mouse's function of record 9, which no menu sends)
        // so that KeyDpiCycle, which MenuDpiJmV2 sends, does not.
        KeyDpiCycleDown,
        KeyDpiCycle,
        KeyDpiSet,
        KeyProfileSwitch,
        LoopMacro = 35,
        LoopTimes,
        LooptimesMacro,
        LoopWhilePressed,
        LoopWhilePressedMacro,
        LoopUntilKeyDown,
        LoopUntilKeyDownMacro,
        LoopUntilKeyUp,
        LoopUntilKeyUpMacro,
        LoopMacroPressKeyEnd,
        LoopMacroReleaseKeyEnd,
        PressKeyPlayMacro,
        // MenuMacroQf's four, in the order its range checks read them (MACRO_LOOP first,
        // MACRO_PRESSES last), after the others: 31 to 34 held 0x22, the Qf mice's DPI switch.
        MACRO_LOOP,
        MACRO_KEYDOWN,
        MACRO_KEYUP,
        MACRO_PRESSES,
    }

    /// <summary>
    /// Switch type of a magnetic key; the value is the device's code (IMultiAxisAdjust).
    /// </summary>
    public enum MagneticAxisType
    {
        T1 = 0,
        J1 = 1,
        G1 = 2,
        T2 = 3,
        T3 = 4,
        J2 = 5,
        J3 = 6,
        G2 = 7,
        Z1 = 8,
        Z2 = 9,
        E1 = 10,
    }

    /// <summary>
    /// Who drives the device (DeviceBase.SetDeviceMode).
    /// </summary>
    public enum DeviceMode
    {
        Driver,
    }
}
