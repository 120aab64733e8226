/*
 * Declares one int-backed enum that gives every named key a fixed number, from Null at -1 up to
 * MapleStoryGameMode at 901. Every value is written out, so the numbers do not depend on where a
 * member is declared. Each integer from 0 to 901 is used exactly once. The run 892 to 899 is
 * declared inside the LCD settings group rather than after 891, so code that stores these numbers,
 * casts ints back to the enum, or sorts by value sees numeric order, not the order of the
 * declarations.
 */
using System;

namespace LangLibrary
{
    /// <summary>
    /// No underlying type is given, so it is int. Any int can be cast to LangKey, and a number
    /// outside -1..901 gives a value with no name that only a check such as Enum.IsDefined will
    /// reject.
    /// </summary>
    public enum LangKey
    {
        /// <summary>
        /// Null is the only negative member. Because default(LangKey) is 0, an unassigned field or
        /// a freshly allocated array element reads as OK, not Null, so code that means "no key" has
        /// to assign Null explicitly.
        /// </summary>
        Null = -1,


        /// <summary>
        /// Numbering starts at 0 and rises by one per member in declaration order, apart from the
        /// 892–899 run further down. Blank lines between groups skip no numbers: Insert at 53 is
        /// followed directly by Load at 54.
        /// </summary>
        OK = 0,
        Cancel = 1,
        Delete = 2,
        Add = 3,
        Save = 4,
        Saving = 5,
        Rename = 6,
        Reset = 7,
        Reseting = 8,

        /// <summary>
        /// ON and OFF are separate values, 9 and 10, not 1 and 0. Casting a bool-like 0 or 1 to
        /// LangKey gives OK or Cancel rather than either of these.
        /// </summary>
        ON = 9,
        OFF = 10,
        Mode = 11,
        /// <summary>
        /// High, Middle and Low run downward in value order, 12, 13, 14. The battery-level triple
        /// further down runs the other way.
        /// </summary>
        High = 12,
        Middle = 13,
        Low = 14,
        Slow = 15,
        Normal = 16,
        Fast = 17,
        Brightness = 18,
        Speed = 19,
        Direction = 20,
        Forward = 21,
        Reverse = 22,
        New = 23,
        Edit = 24,
        Undo = 25,
        Redo = 26,
        Browse = 27,
        Preview = 28,
        Size = 29,
        Font = 30,
        Select = 31,
        Selected = 32,
        SelectAll = 33,
        IGotIt = 34,
        NotReminding = 35,
        Delay = 36,
        Begin = 37,
        Finished = 38,
        Retry = 39,
        /// <summary>
        /// Parameter and Parameters are distinct numbers, 40 and 41, as are several other singular
        /// and plural pairs in this enum. Choosing the wrong one yields a different key, not a
        /// shared one.
        /// </summary>
        Parameter = 40,
        Parameters = 41,
        Red = 42,
        Green = 43,
        Yellow = 44,
        Blue = 45,
        Purple = 46,
        Aqua = 47,
        Black = 48,
        White = 49,
        Gray = 50,
        /// <summary>
        /// MS at 51 and Millisecond at 52 are two independent members. Nothing in the enum links
        /// them, so whatever is keyed by one is not reached through the other.
        /// </summary>
        MS = 51,
        Millisecond = 52,
        Insert = 53,

        Load = 54,
        Loading = 55,
        Reload = 56,
        Import = 57,
        Export = 58,
        Successed = 59,
        Failed = 60,
        Mouse = 61,
        Keyboard = 62,
        Copy = 63,
        Restore = 64,
        Value = 65,
        Language = 66,
        Software = 67,
        /// <summary>
        /// Setting and Settings (68, 69), like Other and Others (89, 88) below, are separate
        /// members with adjacent numbers and no relationship beyond that adjacency.
        /// </summary>
        Setting = 68,
        Settings = 69,
        General = 70,
        ResetUpdate = 71,
        Lanuch = 72,
        About = 73,
        AboutUs = 74,

        Home = 75,
        Function = 76,
        KeyTravel = 77,
        KeyBinding = 78,
        Dpi = 79,
        Led = 80,
        Lcd = 81,
        Energy = 82,
        Macro = 83,
        Profile = 84,
        Text = 85,
        Calibration = 86,
        Advance = 87,
        Others = 88,
        Other = 89,
        HomePage = 90,
        KeyFunctionSetting = 91,
        KeyTravelSetting = 92,
        KeyBindingSetting = 93,
        DpiSetting = 94,
        LedSetting = 95,
        LcdSetting = 96,
        MacroManager = 97,
        TextTemplateManager = 98,
        SensorCalibration = 99,
        AdvanceSetting = 100,

        Minimize = 101,
        Maximize = 102,
        Close = 103,
        Exit = 104,
        DriverProgram = 105,
        MinimizeToTray = 106,
        NoDevice = 107,
        DeviceChanged = 108,
        BatteryWarning = 109,
        PowerManage = 110,
        KeyPressedContinuously = 111,
        RunMacro = 112,
        /// <summary>
        /// SwithProfileTo (113), SwitchTo (114) and SwitchProfile (176) are three different values.
        /// Matching on one name does not cover the others.
        /// </summary>
        SwithProfileTo = 113,
        SwitchTo = 114,
        BluetoothPairing = 115,
        WirelessPairing = 116,
        NoFunction = 117,
        SwitchProgramWindow = 118,
        FactoryReset = 119,
        WinMacSwitch = 120,
        USBSpeedSwitch = 121,
        SOCDSwitch = 122,
        SOCDOn = 123,
        SOCDOff = 124,
        BanSOCD = 125,
        ShowBatteryLevel = 126,
        Dial = 127,
        DialRotation = 128,
        DialButton = 129,
        LightingSpeedSwitching = 130,
        LightingSpeedUp = 131,
        LightingSpeedDown = 132,
        LockWin = 133,
        UnlockWin = 134,
        Receiver = 135,
        NewVersion = 136,
        LockFnMode = 137,
        UnLockFnMode = 138,
        SleepTime = 139,
        IndicatorSleepTime = 140,
        ConnectionWired = 141,
        ConnectionWireless = 142,
        ConnectionBluetooth = 143,
        /// <summary>
        /// NearLink at 144 sits between ConnectionBluetooth and ConnectionNearLink. The four
        /// Connection members are therefore 141, 142, 143 and 145, and a range check from
        /// ConnectionWired to ConnectionNearLink would also include NearLink.
        /// </summary>
        NearLink = 144,
        ConnectionNearLink = 145,
        WebLinkTips = 146,
        WebDriver = 147,

        /// <summary>
        /// Default is 148 and is unrelated to default(LangKey), which is OK at 0. A variable that
        /// was never assigned compares unequal to LangKey.Default.
        /// </summary>
        Default = 148,
        Custom = 149,
        ShowButtonFunction = 150,
        ShowGestureFunction = 151,

        StandardMode = 152,
        FnMode = 153,
        FnTip = 154,
        Assignment = 155,
        Profiles = 156,
        ProfileChange = 157,
        KeyIsNotEditable = 158,
        SensorFnMode = 159,
        SensorLineMode = 160,
        WheelVHMode = 161,
        WheelVMode = 162,
        WheelHMode = 163,
        GestureMode = 164,
        UnknowFunction = 165,
        FunctionUnstoreTip = 166,
        ButtonSetting = 167,
        KeySetting = 168,
        AllButtons = 169,
        AllKeys = 170,
        CustomButtons = 171,
        CustomKeys = 172,
        KeyboardFunction = 173,
        MouseFunction = 174,
        SwitchLighting = 175,
        SwitchProfile = 176,
        Multimedia = 177,
        WindowsShortcut = 178,
        Disable = 179,
        FnButton = 180,
        FnExternButton = 181,
        DigitizerTouch = 182,
        AILink = 183,
        MechanicalShaftSOCD = 184,
        KeysRecording = 185,
        LettersNumbers = 186,
        NumberKeyPad = 187,
        ControlKey = 188,
        AssistanceKey = 189,
        Symbol = 190,

        VolumeUp = 191,
        VolumeDown = 192,
        Mute = 193,
        MicVolumeUp = 194,
        MicVolumeDown = 195,
        MicMute = 196,
        PlayPause = 197,
        Stop = 198,
        PreviousTrack = 199,
        NextTrack = 200,
        ScreenBrightnessUp = 201,
        ScreenBrightnessDown = 202,
        ProfileSwitchMode = 203,
        NextProfile = 204,
        PreviousProfile = 205,
        NextProfileLoop = 206,
        PreviousProfileLoop = 207,
        DesignatedProfile = 208,
        DesignatedProfileTip = 209,
        ProfileAlreadyDelete = 210,
        DpiSwitchMode = 211,
        Sniper = 212,
        DpiStageCycleUp = 213,
        DpiStageCycleDown = 214,
        DpiStageUp = 215,
        DpiStageDown = 216,
        DpiClutch = 217,
        DpiSettings = 218,
        Sensitivity = 219,
        ToppingOrCancel = 220,
        BottomButton = 221,
        Bottom = 222,
        VirtualCursorLeft = 223,
        VirtualCursorRight = 224,
        VirtualCursorUp = 225,
        VirtualCursorDown = 226,
        DesignatedProfileDosNotExsit = 227,
        MouseClickContinuously = 228,
        VerticalScrollWheel = 229,
        HorizontalScrollWheel = 230,
        ScrollContinuously = 231,
        CursorMoveContinuously = 232,
        CursorMoveUpContinuously = 233,
        CursorMoveDownContinuously = 234,
        CursorMoveLeftContinuously = 235,
        CursorMoveRightContinuously = 236,
        CursorLineMode = 237,
        CursorGestureMode = 238,
        CursorWheelMode = 239,
        ReportRateChange = 240,
        SwitchWin = 241,
        SwitchMac = 242,
        SwitchLayout = 243,
        CheckRGB = 244,
        StripMode = 245,
        /// <summary>
        /// Param1 to Param4 are consecutive, 246 to 249. A 1-based index n would map to Param1 + (n
        /// - 1), so n = 3 gives 248, Param3, but only while no member is inserted among the four.
        /// </summary>
        Param1 = 246,
        Param2 = 247,
        Param3 = 248,
        Param4 = 249,
        RFTest = 250,
        QuickScan = 251,
        GameMode = 252,
        /// <summary>
        /// SOCDTips here is 253, while SOCDTip further down is 433. The two names differ by one
        /// letter but resolve to unrelated values.
        /// </summary>
        SOCDTips = 253,
        SOCDBtnTips = 254,
        /// <summary>
        /// FireButton at 255 is the largest value that fits in a byte. Backlight at 256 and every
        /// member after it would wrap if the enum were narrowed to byte, for example Backlight to
        /// 0.
        /// </summary>
        FireButton = 255,

        Backlight = 256,
        Sidelight = 257,
        NextLightEffect = 258,
        PreviousLightEffect = 259,
        LightEffectSwitch = 260,
        LightEffectLoopUp = 261,
        LightEffectLoopDown = 262,
        LightEffectLoop = 263,
        LightColorSwitch = 264,
        LightColorUp = 265,
        LightColorDown = 266,
        LightColorLoopUp = 267,
        LightColorLoopDown = 268,
        LightColorLoop = 269,
        BrightnessAdjust = 270,
        BrightUp = 271,
        BrightDown = 272,
        BrightCycleUp = 273,
        BrightCycleDown = 274,
        BrightCycleChange = 275,
        LightsAllOn = 276,
        LightsAllOff = 277,
        LightsAllWhite = 278,
        MacTaskCenter = 279,
        MacStartupConsole = 280,
        TempLedStatic = 281,
        CloseMovingMouseLight = 282,


        LeftButtonClick = 283,
        RightButtonClick = 284,
        MiddleButtonClick = 285,
        ForwardButtonClick = 286,
        BackwardButtonClick = 287,
        DoubleClick = 288,
        ScrollUp = 289,
        ScrollDown = 290,
        ScrollLeft = 291,
        ScrollRight = 292,
        CursorMoveUp = 293,
        CursorMoveDown = 294,
        CursorMoveLeft = 295,
        CursorMoveRight = 296,
        SuperRepeat = 297,
        RepeatSpeed = 298,
        RepeatTime = 299,
        RepeatTip = 300,
        SnapShot = 301,
        Options = 302,
        PlaybackTime = 303,
        PlayWhilePressed = 304,
        TogglePlay = 305,
        StepPlay = 306,
        TextFunction = 307,
        Diameter = 308,
        Opacity = 309,
        LongPressed = 310,
        SwitchByPressed = 311,

        EditOperation = 312,
        AdvanceOffice = 313,
        WindowOperation = 314,
        SystemManage = 315,
        SystemAssist = 316,
        VirtualDesktop = 317,
        Cut = 318,
        Paste = 319,
        Print = 320,
        Search = 321,
        ScreenProjection = 322,
        ZoomIn = 323,
        ZoomOut = 324,
        WindowsScreenshot = 325,
        VoiceInput = 326,
        WWW = 327,
        MyComputer = 328,
        WindowsExplorer = 329,
        Run = 330,
        ShowDesktop = 331,
        TemporaryDesktop = 332,
        MultitaskWindowSwitch = 333,
        CloseWindow = 334,
        LockPC = 335,
        TaskManager = 336,
        SystemSleep = 337,
        QuickToolbar = 338,
        OnScreenKeyboard = 339,
        Magnifier = 340,
        GammingToolbar = 341,
        Focusing = 342,
        CreateVirtualDesktop = 343,
        VirtualDesktopViewLeft = 344,
        VirtualDesktopViewRight = 345,
        CloseVirtualDesktop = 346,
        BrowseVirtualDesktop = 347,
        CloseOpenMonitor = 348,
        TimingShutdown = 349,
        Email = 350,
        Calculator = 351,
        Player = 352,

        SplitMaterial = 353,
        EnlargeTrack = 354,
        UndoRedo = 355,
        ZoomOutTrack = 356,
        ExportVideo = 357,
        Deselect = 358,
        FFreeTransform = 359,
        MMergeDown = 360,
        Line = 361,
        Circle = 362,
        Trim = 363,
        Move = 364,

        AppConfig = 365,
        LanchProgram = 366,
        OpenWebsite = 367,
        OpenFolder = 368,
        SelectProgram = 369,
        ProgramName = 370,
        ProgramPath = 371,
        OnBoardProfile = 372,
        LinkAPP = 373,
        UnLink = 374,
        ToOnBoard = 375,
        NoOnBoard = 376,
        InputProfileName = 377,
        ExportSucceed = 378,
        ReplaceProfileConfirm = 379,
        NewProfile = 380,
        DeleteProfileConfirm = 381,
        NewCopy = 382,
        NoProfileToDelete = 383,

        SingleTrigger = 384,
        GlobalTrigger = 385,
        QuickTrigger = 386,
        QuickTriggerAnnotate = 387,
        BasicCharacter = 388,
        ExtendCharacter = 389,
        SpecialCharacter = 390,
        DksTriggerPointTip = 391,
        AnyKeyBindingTip = 392,
        SetTriggerStroke = 393,
        TriggerExplain = 394,
        NotIncluded = 395,
        SetSingleKeyStroke = 396,
        QuickExplain = 397, //双击有效
        SensitivityExplain = 398, //灵敏度2-500
        PressButtonStroke = 399, //按下灵敏度
        ReleaseButtonStroke = 400, //抬起灵敏度
        ResetStroke = 401, //恢复默认
        SetSingleKeyQucikTrigger = 402, //设置快速触发 单键
        CompetitiveMode = 403, //竞技模式
        CompetitiveModeExplain = 404, //竞技模式说明
        CompetitiveModeTips = 405, //竞技模式提示文本
        SingleTriggerExplain = 406, //程序指向窗口
        ResetAllKeyGlobal = 407, //应用全局触发
        SetQuickTrigger = 408,
        QuickTriggerExplain = 409,
        CancelAll = 410,
        /// <summary>
        /// From DKS to MacroInstruction each short name is followed by its tip at the next number,
        /// for example MPT 417 and MptTip 418. ST/STTip (423/424) and SOCD/SOCDTip (432/433) follow
        /// the same pattern. This adjacency is not enforced, so any name + 1 arithmetic breaks if a
        /// member is inserted inside a pair.
        /// </summary>
        DKS = 411,
        DksTip = 412,
        MT = 413,
        MtTip = 414,
        TGL = 415,
        TglTip = 416,
        MPT = 417,
        MptTip = 418,
        END = 419,
        EndTip = 420,
        MacroInstruction = 421,
        MacroTip = 422,
        ST = 423,
        STTip = 424,
        STInformation = 425,
        STSetTip = 426,
        STGroup = 427,
        /// <summary>
        /// The four ST binding groups occupy 428–431 and the four SOCD binding groups 438–441. In
        /// each run, group k is the first member + (k - 1); for example, SOCD group 3 is 438 + 2 =
        /// 440.
        /// </summary>
        STBindingGroup1 = 428,
        STBindingGroup2 = 429,
        STBindingGroup3 = 430,
        STBindingGroup4 = 431,
        SOCD = 432,
        SOCDTip = 433,
        SOCDInformation = 434,
        SOCDSetTip = 435,
        SOCDGroup = 436,
        OutSOCDRange = 437,
        SOCDBindingGroup1 = 438,
        SOCDBindingGroup2 = 439,
        SOCDBindingGroup3 = 440,
        SOCDBindingGroup4 = 441,
        AdvanceKey = 442,
        AdvanceKeyTip = 443,
        Pressed = 444,
        Click = 445,
        MacroSelectTip = 446,

        CurrentBindingItem = 447,
        FnLayer = 448,
        KeyBindingTest = 449,
        KeyBindingDelete = 450,
        KeyBindingDeleteTip = 451,
        KeyBindingClear = 452,
        KeyBindingClearTip = 453,
        DeleteConfirm = 454,
        ClearConfirm = 455,

        //分轴设置
        Keyboard_WorkMode = 456,
        AdjustableTravelMode = 457, //可调节行程

        StandardModeTips = 458,
        AdjustableTravelModeTips = 459,
        AdjustableTravel = 460, //rt可调节行程键
        TravelModeTips = 461, //行程模式提示文本
        /// <summary>
        /// TravelTips through TravelTips4 are contiguous, 462 to 466. The unsuffixed first member
        /// acts as index 0, so suffix n maps to 462 + n; TravelTips3 is 465.
        /// </summary>
        TravelTips = 462, //单个按键默认触发行程
        TravelTips1 = 463, //单个按键自定义触发行程
        TravelTips2 = 464, //多个按键不可设置触发行程
        TravelTips3 = 465, //单个按键程序指向窗口
        TravelTips4 = 466, //标准模式下不可设置触发行程
        KeyTravelValue = 467, //按键行程值：
        PressTravel = 468, //按键触发行程
        ReleaseTravel = 469, //按键抬起行程
        LightingDiretionSwitching = 470, //光效方向切换
        GotoKeyBinding = 471, //前往按键绑定

        GameRecommend = 472, //游戏推荐
        WLDLGame = 473, //万灵对垒
        CSGOGame = 474, //CSGO
        APEXGame = 475, //Apex英雄
        RAINBOWGame = 476, //彩虹六号
        RTSensitivity = 477, //RT灵敏度
        KeyAShutdown = 478, //A键关闭
        KeyDShutdown = 479, //D键关闭
        KeyWShutdown = 480, //W键关闭
        KeySShutdown = 481, //S键关闭
        PresetsFunc = 482, //【玩家预设】功能
        BasicVersion = 483, //基础模式
        AdvancedVersion = 484, //进阶模式

        SetSelectKeyReset = 485, //设置选中键恢复默认
        TurboMode = 486, //急速模式
        TurboModeTips = 487, //急速模式提示文本
        TurboModeTips2 = 488, //急速模式2提示文本

        //键盘模式
        KeyboardMode = 489,
        StandardModeDesc = 490,
        StandardModeDesc2 = 491,
        EsportModeDesc = 492,
        EsportModeDesc2 = 493,
        EsportMode = 494,
        ModeChangedTips = 495,
        StandardModeHy = 496,
        ModeSwitchTips = 497,
        TurboSwitchTips = 498,

        //驱万炮
        InitTriggerTips = 499,
        InitTravel = 500,
        SetAllKeyGlobalTrigger = 501,
        TriggerTravel = 502,
        DeadAdjust = 503,
        SetBottomDeadZone = 504,
        Performance = 505,
        AxialBody = 506,
        AxialCalibration = 507,
        RecommendCfg = 508,
        UnSelect = 509,
        CancelSelect = 510,
        SelectTips = 511,
        TriggerPoint = 512,
        Thelimit = 513,
        Recommend = 514,
        RTTips1 = 515,
        STTips = 516,
        TravelSensitivityTips = 517,
        DynamicRTPress = 518,
        DynamicRTRelease = 519,
        RTAdapative = 520,
        RTAdapativeTips = 521,
        TravelReset = 522,

        //DPI
        DpiStages = 523,    //DPI档位
        DpiStage = 524,     //DPI档位
        Stage = 525,        //档位选择
        EnableXY = 526,     //XY锁定
        ReportRate = 527,   //回报率
        HighReportRateTip = 528, //高回报率提示
        MouseProperties = 529, //打开鼠标属性
        OpenMouseProperties = 530,
        RippleControl = 531, //回弹控制
        RippleControlTips = 532,
        AngleSnapping = 533, //角度对齐
        AngleSnappingTips = 534,

        //指示灯
        LightingMode = 535,     //光效方案
        DpiLightingMode = 536,  //DPI灯效
        MotionSync = 537,       //动态灯效
        MotionSyncTip = 538,    //动态灯效描述
        ModeSelect = 539,       //灯光模式
        ModeSelectTip = 540,    //灯光描述
        PowerSaveMode = 541,    //低耗模式
        PerformanceMode = 542,  //性能模式
        NormalPerformanceMode = 543,//常规性能模式
        PerformanceModeSwitch = 544,//性能模式切换
        PerformanceModeSwitchTo = 545,//性能模式切换至

        TrackingDistance = 546,     //距离感应
        TrackingDistanceTip = 547,  //距离感应描述
        LongDistanceMode = 548,     //防丢失模式
        LongDistanceModeTip = 549,  //防丢失描述
        ResponseTime = 550,         //响应时间
        ResponseTimeTip = 551,      //响应时间描述

        BatteryLevel = 552,         //电量等级
        BatteryManage = 553,        //电池管理
        Second = 554,               //1秒
        Seconds = 555,              //x秒
        Minute = 556,               //1分钟  
        Minutes = 557,              //x分钟
        Never = 558,               //不休眠
        RemainingBattery = 559,     //剩余电量
        /// <summary>
        /// These rise Low 560, Middle 561, High 562, the reverse of High 12, Middle 13, Low 14 near
        /// the top. Sorting by numeric value therefore orders the two triples in opposite
        /// directions.
        /// </summary>
        LowBatteryLevel = 560,      //低电量
        MiddleBatteryLevel = 561,   //中电量
        HighBatteryLevel = 562,     //高电量
        BatteryLevelTip = 563,      //电量说明
        BatteryManageTip = 564,     //电池管理说明
        Charging = 565,             //充电中
        FullyCharged = 566,         //已充满

        ColorOption = 567,      //颜色控制
        HighPerformanceMode = 568,//高性能模式
        LedHighPerformanceModeTip = 569,//高性能模式打开后灯光亮度将下降xx%
        LedChargingTip = 570,   //充电时自动关闭xx%动态灯光亮
        LightsSleep = 571,      //灯光睡眠
        AdvanceOptions = 572,
        SetSelectedLedOff = 573, //设置选中区域灯光关闭

        /// <summary>
        /// Static through BreathingLoop run without gaps from 574 to 645, and Comet continues at
        /// 646. The test v &gt;= Static &amp;&amp; v &lt;= BreathingLoop covers exactly those 72
        /// members, 645 - 574 + 1.
        /// </summary>
        Static = 574,   //静态
        Breathing = 575,//呼吸
        Neon = 576,     //霓虹
        Reactive = 577,//按断
        Wave = 578,//波浪
        Raindrop = 579,//雨滴
        Gather = 580,//聚拢
        Ripple = 581,//涟漪
        RunningLight = 582,//流光
        Diffusion = 583,//扩散
        Starlit = 584,//星光
        Heatup = 585,//自定义
        /// <summary>
        /// CustomFrame1 to CustomFrame5 are consecutive, 586 to 590. Frame n would be CustomFrame1
        /// + (n - 1), so n = 5 gives 590, and n = 6 would give 591, StreamingFream, not a sixth
        /// frame.
        /// </summary>
        CustomFrame1 = 586,//自定义1
        CustomFrame2 = 587,//自定义2
        CustomFrame3 = 588,//自定义3
        CustomFrame4 = 589,//自定义4
        CustomFrame5 = 590,//自定义5
        StreamingFream = 591,//流水成诗
        Lap = 592,//画圈圈诅咒你
        RainbowW = 593,//彩虹小组件
        LightWave = 594,//光轮
        SteadyStream = 595,//匀速水流
        StrartUp = 596, //启动
        AreaReactive = 597,//区域响应
        LineReactive = 598,//行响应
        Waterfall = 599,//瀑布
        Scanning = 600,//扫描
        Heartbeat = 601,//心跳
        Fluxay = 602,//光流
        HeartBreath = 603,//心跳呼吸
        MoonBreath = 604,//月呼吸
        StarBreath = 605,//星呼吸
        AudioVisualizer = 606,//次元旋律
        Environment = 607,//环境
        RainScene = 608,//雨景
        Fireworks = 609,//烟火
        Collision = 610,//碰撞
        SingleLightUp = 611,//单键点亮
        Snake = 612,//贪吃蛇
        Cartoon = 613,//卡通
        FlowersBloom = 614,//花开
        Vortex = 615,//漩涡
        WindowShades = 616,//百叶窗
        Fluctuate = 617,//飘忽
        Rainbow = 618,//彩虹
        AudioBloom = 619,//律动绽放
        AudioRisingGlow = 620,//律动上升
        AudioSiege = 621,//律动攻城
        AudioFieldExpand = 622,//律动田字
        GamingGather = 623,//游戏聚拢
        AudioDiffusion = 624,//律动散开
        Spread = 625,//散开
        Traceless = 626,//无痕
        ElasticBall = 627,//弹力球
        Bubble = 628,//气泡
        SineCurve = 629,//正弦曲线
        SingleSine = 630,//单正弦
        DoubleSine = 631,//双正弦
        GradientWave = 632,//渐变错开
        SmoothFlicker = 633,//丝滑跃动
        Windmill = 634,//风车
        VortexCircle = 635,//漩涡圈圈
        WaveForm = 636,//律动形状
        CrossBeam = 637,//交火光束
        RotatingBeam = 638,//旋转光束
        Hypoload = 639,//哈迪斯
        NoiseMap = 640,
        RadialRainbow = 641,
        RotatingRainbow = 642,
        SpectralCycling = 643, //光谱循环
        Lightning = 644,//闪电
        BreathingLoop = 645,//循环呼吸

        Comet = 646, //彗星
        Overspread = 647, //铺满
        Mosaic = 648, //马赛克
        Seesaw = 649, //跷跷板
        MotionPoint = 650, //动态点
        Heap = 651, //堆积
        SunVisor = 652, //遮光板
        MagneticInduction = 653, //感磁度
        Roc = 654, //Roc
        Synchro = 655, //同步
        SynchroLighting = 656,//灯效同步
        TopView = 657,//俯视
        SideView = 658,//侧视

        RandomColor = 659, //随机颜色
        CustomColor = 660, //自定义颜色
        ColorMode = 661, //颜色模式
        BackgroundSynchro = 662, //动态灯效同步

        LightTip = 663, //灯光提示
        LedModeHiddentTips = 664, //灯光模式关闭时静态灯光是否隐藏

        //LCD
        LcdWirelessTip = 665, //无线模式无法编辑

        Frame = 666, //帧
        FrameCount = 667, //总帧数
        Pen = 668, //画笔
        Eraser = 669, //橡皮擦
        TextInput = 670, //文字输入
        Image = 671, //图像
        Effect = 672, //特效
        ImageEdit = 673, //图片编辑
        EffectPreview = 674, //特效预览
        RestoreLcd = 675, //还原LCD
        UploadToDevice = 676, //上传至设备
        LoadingImage = 677, //图片加载
        Current = 678, //当前
        Video = 679, //视频
        MaxFrame = 680, //最多240帧
        ComfirmRestoreVideo = 681, //您确定要还原【视频】吗？
        BaseParameter = 682, //基础参数
        VideoLiberary = 683, //视频库

        //LCD设置
        LcdControl = 684, //LCD操作
        LcdEnter = 685, //点击[Enter]进入LCD设置界面
        LcdLeft = 686, //左滑动[Left]进入上一页面
        LcdRight = 687, //右滑动[Right]进入下一页面
        LcdTextInputTip = 688, //LCD页面无法输入文字，请在未开启LCD页面重试
        LcdSwitch = 689, //LCD显示切换
        LcdSwitchTips = 690, //LCD显示切换说明
        /// <summary>
        /// These eight members use 892 to 899 even though they are declared between LcdSwitchTips
        /// (690) and BlackColor (691). Sorted by value, as Enum.GetValues returns them, they come
        /// after SetMixedNotification (891) and before JmSOCDTips (900), far from the other LCD
        /// entries.
        /// </summary>
        LcdBrightnessDown = 892, //减低LCD显示亮度 
        LcdBrightnessUp = 893, //增高LCD显示亮度
        LcdOperateLeft = 894, //向左滑动
        LcdOperateRight = 895, //向右滑动
        LcdOperateUp = 896, //逆时针操作
        LcdOperateDown = 897, //顺时针操作
        LcdOperateTure = 898, //点击enter操作
        LcdCountOutofLimit = 899, //模式总数已达上限，请先删除其他数据

        /// <summary>
        /// BlackColor, WhiteColor and GrayColor (691–693) are separate from Black, White and Gray
        /// (48–50) near the top. The same color word maps to two different numbers depending on
        /// which member is used.
        /// </summary>
        BlackColor = 691, //黑
        WhiteColor = 692, //白
        GrayColor = 693, //灰
        Figure = 694,

        //传感器调节
        Sensor = 695, //传感器
        Calibrate = 696, //校准
        /// <summary>
        /// BeginCalibrate (697), CalibrateBegin (708) and StartCalibration (858) are three distinct
        /// values with similar names. Each must be referenced by its own name.
        /// </summary>
        BeginCalibrate = 697, //开始校准
        MouseMat = 698, //鼠标垫
        Surface = 699, //表面
        Rage = 700, //量程
        Distance = 701, //定高
        Lifted = 702, //已抬起
        Landing = 703,//下落中
        ReCalibrate = 704, //重新校准
        InputName = 705, //请输入名称
        CalibrateReady = 706, //校准
        CalibratePrepare = 707, //准备校准
        CalibrateBegin = 708, //开始校准
        CalibrateFinished = 709, //校准完成
        CalibrateFail = 710, //校准失败
        GlassMaterialTip = 711, //玻璃材质校准后不轻易进行重新校准

        //宏管理
        StartRecording = 712, //开始录制
        RecordingPrepareing = 713, //录制中
        StopRecording = 714, //停止录制
        StopRecordingKey = 715, //停止录制按键
        RecordDelay = 716, //录制时间
        FixDelay = 717, //固定时间
        RandomDelay = 718, //随机时间
        DelayRange = 719, //延时区间
        RecordMouseCursor = 720, //录制鼠标光标移动
        MacroList = 721, //宏列表
        NewMacro = 722, //新建宏
        InputMacroName = 723, //输入宏名称
        CopySelectedItem = 724, //复制选中项
        DeleteSeletedItem = 725, //删除选中项
        ClearAllItems = 726, //清空所有项
        LeftButton = 727, //单击左键
        RightButton = 728, //单击右键
        MiddleButton = 729, //单击中键
        ForwardButton = 730, //单击前进键
        BackwardButton = 731, //单击后退键
        MouseMove = 732, //鼠标光标移动
        MoveUpward = 733, //向上移动
        MoveDownward = 734, //向下移动
        MacroUnstoreTip = 735, //宏绑定未存储提示
        InsertEvents = 736, //插入动作
        InsertBefore = 737, //向前插入
        InsertAfter = 738, //向后插入
        KeyboardEvent = 739, //键盘动作事件
        MouseEvent = 740, //鼠标动作事件
        CursorPosition = 741, //光标位置（移动距离）

        ClearMacroConfirm = 742, //所有录制数据将会清空，是否确认继续操作？
        DeleteMacroConfirm = 743, //您确定要删除选中宏吗？

        /// <summary>
        /// Bingding at 744 and Binding at 761 are different members. A lookup by one name never
        /// reaches the number of the other.
        /// </summary>
        Bingding = 744, //绑定
        Item = 745, //项
        MacroOverLengthTip = 746, //宏数据已满，无法添加新宏
        MacroDisable = 747, //该按键设置为其他功能，宏未生效
        MacroDataFullTip = 748, //宏数据已满

        //文本模板
        TextTemplateList = 749, //文本模板列表
        Emoji = 750, //表情
        EmojiPanel = 751, //Emoji符号面板
        WechatEmoji = 752, //微信表情
        WechatEmojiTip = 753, //可在键盘上输入且无兼容性问题的表情
        QQEmoji = 754, //QQ表情
        QQEmojiTip = 755, //可在QQ及Tim号中展示的表情，不兼容微信等其他应用
        WeiboEmoji = 756, //微博表情
        WeiboEmojiTip = 757, //可在微博中展示的表情
        CharacterMap = 758, //字符映射
        Send = 759, //发送
        TextIsTooLong = 760, //文本过长，请重试
        Binding = 761, //绑定
        Length = 762,
        NewText = 763, //新建文本
        InputTextNameTip = 764, //输入文本名称
        DeleteTextConfirm = 765, //您确定要删除选中文本吗？

        //程序退出提示
        WhileClosing = 766, //程序正在退出
        DoNotExit = 767, //请勿关闭程序场景
        ExitProgram = 768, //退出程序

        //设置-通用
        Theme = 769, //主题
        Dark = 770, //暗黑
        Light = 771, //明亮
        StartupAuto = 772, //开机自启动
        StartupMinimize = 773,//开机最小化启动
        OpenMinimize = 774,//打开时最小化至托盘
        /// <summary>
        /// ResetAndUpdate at 775 is unrelated to ResetUpdate at 71. The two are separate entries
        /// despite the similar wording.
        /// </summary>
        ResetAndUpdate = 775,//恢复默认并更新
        SoftwareUpdate = 776,//软件更新
        FirmwareUpdate = 777,//固件更新
        SoftwareVersion = 778,//软件版本
        FirmwareVersion = 779,//固件版本
        CheckUpdate = 780,//检查更新
        Update = 781,//更新
        NoUpdate = 782,//获取最新设备景观
        ComfirmReset = 783,//您确定要恢复产品工厂默认么，此操作会清空所有已录制宏、绑定程序、规则、文本模板
        FirmwareUpdateTip = 784,//固件更新描述文本

        //通知
        Notification = 785, //通知
        NotificationTip = 786,
        DpiChangedNotice = 787,//DPI变化提示
        HighEnergyConsumptionNotice = 788, //高能耗提示
        SleepNotice = 789,//睡眠提示
        HighReportRateNotice = 790,//高回报率提示
        LowEnergyNotice = 791,//低耗提示
        LongDistanceModeNotice = 792,//长距模式提示
        UpdateNotice = 793, //检查更新消息提示
        WaitForSaveNotice = 794, //您的修改将在指示灯重启后保存
        /// <summary>
        /// These short forms pair with the Notice members above but not at a fixed distance.
        /// HighEnergyConsumption is 795 against 788 (7 apart), while HighReportRate is 796 against
        /// 790 and LowEnergy is 797 against 791 (6 apart). Map them by name rather than by adding
        /// an offset.
        /// </summary>
        HighEnergyConsumption = 795, //高能耗
        HighReportRate = 796,//高回报率
        LowEnergy = 797,//低耗
        DoNotRemind = 798, //下次打开软件时,子句报告将不再提示。
        RTTravelRangeNotice = 799, //RT触发行程设置成功
        RTTravelRangeNoticeTips = 800,  //RT可触发行程设置提示文本

        //关于
        OfficialWebsit = 801,
        OfficialWechat = 802,
        SinaWeibo = 803,
        CopyrightWrangler = 804,
        CopyrightLanbeRio = 805,

        ManualSetPosition = 806, //手动设置位置
        PickPosition = 807, //拾取位置
        StartPickPosition = 808, //请拖动鼠标设置宏动作的坐标位置
        PickPositionTip = 809,  //鼠标位置设置成功

        UpdateNow = 810, //您确定要现在更新吗
        UpdateConfirm = 811, //更新确认

        DisconnectServer = 812, //服务器断开连接
        NetworkUnavailable = 813, //网络不可用
        WirelessUpdateTip = 814, //无线状态下无法进行固件更新
        UnknownError = 815, //未知错误
        ErrorCode = 816, //错误代码
        NoAccess = 817, //没有访问权限

        JmFwSaveTip = 818,//创建的宏已被删除，仅可查看但不可编辑。
        InputInformationTip = 819,//请输入标题

        //提示
        MaxBrightnessTip = 820, //已调整至最大亮度
        MouseSleepTip = 821, //鼠标即将休眠
        KeyboardSleepTip = 822, //键盘即将休眠
        AppName = 823, //应用名称
        WranglerAppName = 824,//应用名称
        HyModeTips = 825, //可调节行程模式提示文本

        //鼠标校准
        RecordNumber = 826, //录制第幾次
        Per = 827, //每
        LeftMove = 828, //左移
        RightMove = 829, //右移
        ForwardMove = 830, // 上移
        BackwardMove = 831, //下移
        MoveDistance = 832, //移动距离
        DPICalibration = 833, //DPI校准
        /// <summary>
        /// StartRecord and StopRecord (834, 835) are separate from StartRecording and StopRecording
        /// (712, 714) in the macro group. A switch over one pair does not handle the other.
        /// </summary>
        StartRecord = 834, //开始录制
        StopRecord = 835, //停止录制
        ConnectStatus = 836, //连接状态
        DisConnect = 837, //断开连接
        Offline = 838, //离线
        MouseDisConnectTip = 839, //鼠标已经断开连接
        KeyboardDisConnectTip = 840, //键盘已经断开连接
        DPISensitivity = 841, //DPI灵敏度
        Write = 842, //describe
        MouseRecord = 843, //鼠标校准记录
        AngleAdjustment = 844, //角度校准
        AdjustmentFunction = 845, //校准功能
        AngleValue = 846, //角度值
        Open = 847, //打开
        VWheelForward = 848, //滚轮向前
        VWheelBackward = 849, //滚轮向后
        Scroll = 850, //滚动
        /// <summary>
        /// The four axis members are ordered X positive, Y positive, X negative, Y negative
        /// (851–854), not grouped by axis. Sign and axis cannot be derived from a single offset:
        /// XPos + 2 is XNeg, and YPos + 2 is YNeg.
        /// </summary>
        XPos = 851, //x轴正向
        YPos = 852, //y轴正向
        XNeg = 853, //x轴反向
        YNeg = 854, //y轴反向
        AxisCalibration = 855, //轴向校准
        CalibrationTips1 = 856, //为防止异常准情况，默认建议顺时针进行言
        CalibrationTips2 = 857, //（建议顺时针旋转进行如果为左键负向或者右键负向需进行反向校正）
        StartCalibration = 858, //开始校准
        SaveCalibration = 859, //保存校准
        /// <summary>
        /// The image tips do not follow a plain index: Tips0 is 860, Tips1 861, Tips1_1 862, Tips2
        /// 863, Tips2_1 864. Computing Tips2 as 860 + 2 lands on Tips1_1 instead.
        /// </summary>
        Calibration_ImgTips0 = 860,//将鼠标垂直向下移动至
        Calibration_ImgTips1 = 861,//将鼠标水平向右
        Calibration_ImgTips1_1 = 862,//移动至
        Calibration_ImgTips2 = 863,//将鼠标水平向左
        Calibration_ImgTips2_1 = 864,//移动至
        /// <summary>
        /// The four error tips run 865 to 868 without gaps. Tip n is 865 + n, so Tips3 is 868, and
        /// the next number, 869, is the save tip rather than a fifth error tip.
        /// </summary>
        Calibration_Error_Tips0 = 865,//注意事项:
        Calibration_Error_Tips1 = 866,//操作过程中请直线移动鼠标
        Calibration_Error_Tips2 = 867,//禁止在任何其他软件中使用鼠标
        Calibration_Error_Tips3 = 868,//禁止切换键盘布局
        Calibration_SaveTips = 869,//注：APEX不会登录，WASD后请务必执行左右移 动，否则A键移动会到右方向

        //键盘模式
        Office = 870, //办公
        SupperEsport = 871, //超竞
        EngineSpeed = 872, //引擎转速
        OfficeModeTips = 873, //办公
        GameModeTips = 874, //游戏
        SupperEsportTips = 875, //超竞
        OfficeModeDesc = 876,//办公模式（3ms响应 + 1kHz回报率）
        GameModeDesc = 877,//游戏模式（2ms响应 + 2kHz回报率）
        SupperEsportDesc = 878,//超竞模式（1ms响应 + 4/8kHz回报率）

        //驱万炮
        AxisTypeSetting = 879, //轴体设置
        AxisTypeSettingTips = 880, //轴体设置提示文本
        WCW = 881, //WCW驱万炮
        CYZ_PRO = 882,//触摸板
        HY_BRCZ = 883,
        WCW_RGB = 884, //WCW RGB磁轴
        WCW_TW = 885, //WCW磁轴
        CYZ_MAX = 886,//触轴Max
        CYZ_Gaming = 887,//触轴Gaming
        HY_HLCZ = 888,
        FRCZ = 889, //FR磁轴
        ZYCZ = 890,//兆易磁轴

        SetMixedNotification = 891, //在物理远程设置中已检测到RT设置，RT灵敏度调整可能无效，请前往WEBDRIVER查看设置。

        /// <summary>
        /// 900 follows 891 because 892 to 899 are already taken by the LCD operation members above.
        /// C# accepts two names with the same value without complaint, so a new member needs a
        /// number not yet used here.
        /// </summary>
        JmSOCDTips = 900, //如果仅添加同轴取消或导航取消进行绑定
                          //请勿删除默认添加的zs导航键功能

        //枫之谷游戏模式
        MapleStoryGameMode = 901, //枫之谷
    }
}
