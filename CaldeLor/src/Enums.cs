/*
 * Enumerations for settings, pages, notifications, macros and animated GIF frame handling; they
 * hold values only and share no state, and FrameOptimization is the one flags type, meant to be
 * combined bitwise.
 */
using System;

namespace CaldeLor
{
    /// <summary>
    /// 微调色彩质量，得分越低对性能影响越大
    /// </summary>
    public enum ColorQuantizationQuality
    {
        /// <summary>
        /// The values are spaced 1, 5, 10, 20, so store or cast the number itself, not a position
        /// in the list.
        /// </summary>
        Best = 1, Good = 5, Reasonable = 10, Fast = 20
    }
    public enum DelayModeIndex
    {
        None = 0, Realtime = 1, Custom = 2, Random = 3
    }
    /// <summary>
    /// Virtual-key codes of the keyboard hook that name no key. No file gives them: the Fn key is taken
    /// as 0xFF and a report without a key as 0.
    /// </summary>
    public enum VirutalKeyIndex
    {
        KEY_NOEVENT = 0, KEY_FUNCTION = 0xFF
    }
    public enum ExitModeIndex
    {
        Minimised = 0, Exit = 1
    }
    public enum ExtendFunctionIndex
    {
        Program = 0, Website
    }

    public enum FocusModeIndex
    {
        Holddown = 0, Switch
    }

    /// <summary>
    /// 动画gif帧的处置方法
    /// </summary>
    public enum FrameDisposalMethod
    {
        /// <summary>
        /// These match the GIF disposal-method codes 0 to 3, so a frame's code can be cast
        /// directly.
        /// </summary>
        Unspecified            = 0x0,
        DoNotDispose           = 0x1,
        RestoreBackgroundColor = 0x2,
        RestorePrevious        = 0x3
    }

    /// <summary>
    /// 动画 GIF 优化参数
    /// </summary>
    [Flags()]
    public enum FrameOptimization
    {
        None                 = 0,
        /// <summary>
        /// Default is 0x1|0x2|0x4 = 7, which leaves out DeferredStreamWrite.
        /// </summary>
        Default              = DiscardDuplicates | AutoTransparency | ClipFrame,
        DiscardDuplicates    = 0x1,
        AutoTransparency     = 0x2,
        ClipFrame            = 0x4,
        DeferredStreamWrite  = 0x8,
    }

    public enum GestureShowIndex
    {
        Button = 0,
        Gesture
    }

    public enum InsertEventIndex
    {
        Keyboard = 0, Mouse, Delay, Cursor
    }

    public enum LiftedDistanceIndex
    {
        Default = 0, Low, High
    }

    public enum MacroRunIndex
    {
        None = 0, LoopTimes, LoopUntilKeyDown, LoopUntilKeyUp, LoopWhilePressed
    }
    public enum NotificationIndex
    {
        /// <summary>
        /// None is -1 so that Dpi starts at 0; the rest follow as 1 to 8.
        /// </summary>
        None = -1, Dpi = 0, HighEnergy, Sleep, HighReportRate, LowEnergy, LongDistanceMode, UpdateNotice, WaitForSave, DirverNotSupport
    }
    public enum PageIndex
    {
        /// <summary>
        /// Members are numbered in order from 0, through Others = 17, so inserting one renumbers
        /// every later page.
        /// </summary>
        Home = 0, KeyTravel, Function, KeyBinding, Dpi, SensorSetting, Led, Lcd, Energy, Macro, Profile, Text, Calibration, Advance,
        DPICalibration, TravelCalibration, Settings, Others
    }
    public enum ProfileSwitchIndex
    {
        None = 0, Down, Up, CycleDown, CycleUp, N
    }

    public enum UserModeIndex
    {
        Custom = 0, Default
    }
}
