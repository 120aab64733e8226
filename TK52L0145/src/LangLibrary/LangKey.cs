namespace LangLibrary
{
    /// <summary>
    /// Each member's number comes from its position, counted up from the previous explicit value.
    /// Inserting, removing or reordering a member shifts the number of every implicitly numbered
    /// member after it, up to the next explicit assignment. Append new keys at the end of the list
    /// unless every place that stores or compares these numbers changes too.
    /// </summary>
    public enum LangKey
    {
        /// <summary>
        /// Null is -1, so OK takes 0. This makes default(LangKey), and any zero-initialised field
        /// of this type, equal to OK rather than Null. Code that means "no key" has to set Null
        /// explicitly.
        /// </summary>
        Null=-1,
        OK,
        Cancel,
        Delete,
        Add,
        Save,
        Saving,
        Rename,
        Reset,
        Reseting,
        ON,
        OFF,
        Mode,//模式
        High,//高
        Middle,//中
        Low,//低
        Slow,//慢
        Normal,//正常
        Fast,//快
        Brightness,//亮度
        Speed,//速度
        Direction,//方向
        Forward,//向前
        Reverse,//反转
        New,
        Edit,
        Undo,//撤销
        Redo,//重做
        Browse,
        Preview,
        Size,//大小
        Font,//字体
        Select,
        Selected,
        SelectAll,//全选
        IGotIt,
        NotReminding,
        Delay,//延时
        Begin,
        Finished,
        Retry,
        Parameter,
        Parameters,
        Red,//红色
        Green,//绿色
        Yellow,//黄色
        Blue,//蓝色
        Purple,//紫色
        Aqua,//青色
        Black,//黑色
        White,//白色
        Gray,//灰色
        /// <summary>
        /// MS and Millisecond are separate members with separate numbers even though their comments
        /// match. Merging them would renumber everything up to Disable.
        /// </summary>
        MS,//毫秒
        Millisecond,//毫秒
        Insert,//插入
        Load,
        Loading,
        Reload,
        Import,//导入
        Export,//导出
        Successed,
        Failed,
        Mouse,
        Keyboard,
        Copy,//复制
        Restore,
        Value,
        Language,//语言
        Software,
        Setting,//设置
        /// <summary>
        /// Setting and Settings, like Parameter and Parameters, Second and Seconds, and Minute and
        /// Minutes, are distinct keys. The singular and plural forms can carry different text.
        /// </summary>
        Settings,//设置
        General,
        ResetUpdate,
        Lanuch,
        About,//关于
        AboutUs,//关于我们
        /// <summary>
        /// The comment lines that break this list into sections do not affect numbering. Function
        /// continues directly after Home, so Home is 75 and Function is 76.
        /// </summary>
        Home,//主页
                                    // 左侧菜单
        Function,
        KeyTravel,
        KeyBinding,
        Dpi,
        Led,
        Lcd,
        Energy,//节能
        Macro,//宏
        Profile,//配置文件
        Text,//文本
        Calibration,//校准
        Advance,//高级设置
        Others,//其他
        Other,
        // 页面
        HomePage,
        KeyFunctionSetting,
        KeyTravelSetting,
        KeyBindingSetting,
        DpiSetting,
        LedSetting,
        LcdSetting,
        MacroManager,
        TextTemplateManager,//文本模板管理
        SensorCalibration,
        AdvanceSetting,//自定义配置 -> 高级设置
        Minimize,
        Maximize,
        Close,
        Exit,
        DriverProgram,
        MinimizeToTray,
        NoDevice,
        DeviceChanged,
        BatteryWarning,
        PowerManage,
        KeyPressedContinuously,
        RunMacro,
        SwithProfileTo,
        SwitchTo,
        BluetoothPairing,
        WirelessPairing,
        NoFunction,
        SwitchProgramWindow,
        FactoryReset,
        WinMacSwitch,
        SOCDSwitch,
        SOCDOn,
        SOCDOff,
        BanSOCD,
        ShowBatteryLevel,
        Dial,
        DialRotation,
        DialButton,
        LightingSpeedSwitching,
        LightingSpeedUp,
        LightingSpeedDown,
        LockWin,
        UnlockWin,
        Receiver,//接收器
        NewVersion,
        LockFnMode,
        UnLockFnMode,
        SleepTime,
        IndicatorSleepTime,
        ConnectionWired,
        ConnectionWireless,
        ConnectionBluetooth,
        NearLink,
        ConnectionNearLink,
        Default,//默认
        Custom,//自定义
        ShowButtonFunction,
        ShowGestureFunction,
        StandardMode,
        FnMode,
        FnTip,
        Assignment,//分配
        Profiles,
        ProfileChange,
        KeyIsNotEditable,
        SensorFnMode,
        SensorLineMode,
        WheelVHMode,
        WheelVMode,
        WheelHMode,
        GestureMode,
        UnknowFunction,
        FunctionUnstoreTip,
        ButtonSetting,//按键设置
        KeySetting,
        AllButtons,
        AllKeys,
        CustomButtons,//可自定义按键
        CustomKeys,
        KeyboardFunction,
        MouseFunction,
        SwitchLighting,//切换灯效
        SwitchProfile,//切换配置文件
        Multimedia,
        /// <summary>
        /// WindowsShortcut falls on 175 by implicit counting, so the explicit value on Disable
        /// below equals the number it would have received anyway.
        /// </summary>
        WindowsShortcut,
        /// <summary>
        /// Disable is pinned to 176, and every member after it counts up from there. Adding a
        /// member anywhere above this line pushes WindowsShortcut to 176. C# accepts the duplicate
        /// without error, so Disable and that member would then compare equal, and a switch with
        /// cases for both would fail to compile. Removing a member above this line instead leaves
        /// an unused gap below 176.
        /// </summary>
        Disable=176,//禁用
        /// <summary>
        /// From here down, each value is 176 plus this member's distance from Disable. FnButton is
        /// 177 and FnExternButton is 178.
        /// </summary>
        FnButton,//FN按键
        FnExternButton,//FN外侧
        DigitizerTouch,//数位触控
        AILink,//AI 链接
        KeysRecording,//按键命令宏录制
        LettersNumbers,//26字母和10数字
        NumberKeyPad,//数字键盘
        ControlKey,//控制键
        AssistanceKey,//辅助键
        Symbol,//符号键
        VolumeUp,//音量+
        VolumeDown,//音量-
        Mute,//静音
        MicVolumeUp,//麦克风音量+
        MicVolumeDown,//麦克风音量-
        MicMute,//麦克风静音
        PlayPause,//播放/暂停
        Stop,//停止
        PreviousTrack,//上一曲
        NextTrack,//下一曲
        ScreenBrightnessUp,//屏幕亮度增加
        ScreenBrightnessDown,//屏幕亮度减少
        ProfileSwitchMode,//配置文件循环模式
        NextProfile,//下一个Profile
        PreviousProfile,//上一个Profile
        NextProfileLoop,//下一个Profile循环
        PreviousProfileLoop,//上一个Profile循环
        DesignatedProfile,//指定切换Profile
        DesignatedProfileTip,//指定切换到对应的Profile
        ProfileAlreadyDelete,//指定切换的Profile已删除
        DpiSwitchMode,//DPI模式切换
        Sniper,//狙击镜键
        DpiStageCycleUp,//Dpi点阵循环+
        DpiStageCycleDown,//Dpi点阵循环-
        DpiStageUp,//Dpi点阵+
        DpiStageDown,//Dpi点阵-
        DpiClutch,//DPI离合器
        DpiSettings,//Dpi设置
        Sensitivity,//灵敏度
        ToppingOrCancel,//置顶/取消置顶
        BottomButton,//底部扳机键
        Bottom,//底部
        VirtualCursorLeft,//虚拟光标向左
        VirtualCursorRight,//虚拟光标向右
        VirtualCursorUp,//虚拟光标向上
        VirtualCursorDown,//虚拟光标向下
        DesignatedProfileDosNotExsit,//指定的Profile不存在
        MouseClickContinuously,//鼠标按键连续点击
        VerticalScrollWheel,//垂直滚轮
        HorizontalScrollWheel,//倾斜滚轮
        ScrollContinuously,//滚轮连续滚动
        CursorMoveContinuously,//光标移动连续
        CursorMoveUpContinuously,//向上移动连续
        CursorMoveDownContinuously,//向下移动连续
        CursorMoveLeftContinuously,//向左移动连续
        CursorMoveRightContinuously,//向右移动连续
        CursorLineMode,//轴线模式
        CursorGestureMode,//手势模式
        CursorWheelMode,//滚轮模式
        ReportRateChange,//轮询率变化
        SwitchWin,//临时锁定Win
        SwitchMac,//临时解锁Win
        SwitchLayout,
        CheckRGB,//检查RGB
        /// <summary>
        /// The text of a member can differ from its name. StripMode is commented as a condition
        /// mode, for example, so look up a key by the member that the code references, not by the
        /// meaning its name suggests.
        /// </summary>
        StripMode,//条件模式
        Param1,//参数1
        Param2,//参数2
        Param3,//参数3
        Param4,//参数4
        RFTest,//射频测试
        QuickScan,//快速扫描
        GameMode,//游戏模式
        Backlight,//背光
        Sidelight,//侧光
        NextLightEffect,//下一个灯效
        PreviousLightEffect,//上一个灯效
        LightEffectSwitch,//灯效切换
        LightEffectLoopUp,//灯效循环+
        LightEffectLoopDown,//灯效循环-
        LightEffectLoop,//灯效循环
        LightColorSwitch,//灯光颜色切换
        LightColorUp,//灯光颜色+
        LightColorDown,//灯光颜色-
        LightColorLoopUp,//灯光颜色循环+
        LightColorLoopDown,//灯光颜色循环-
        LightColorLoop,//灯光颜色循环
        BrightnessAdjust,//亮度调节
        BrightUp,//亮度+
        BrightDown,//亮度-
        BrightCycleUp,//亮度循环+
        BrightCycleDown,//亮度循环-
        BrightCycleChange,//亮度循环变化
        LightsAllOn,//灯光全开
        LightsAllOff,//灯光全关
        LightsAllWhite,//全灯全白
        MacTaskCenter,//MAC任务中心
        MacStartupConsole,//MAC启动台
        TempLedStatic,//临时LED静态
        LeftButtonClick,//鼠标左键
        RightButtonClick,//鼠标右键
        MiddleButtonClick,//鼠标中键
        ForwardButtonClick,//鼠标前进
        BackwardButtonClick,//鼠标后退
        DoubleClick,//双击
        ScrollUp,//滚轮上滚
        ScrollDown,//滚轮下滚
        ScrollLeft,//脉冲左滚
        ScrollRight,//脉冲右滚
        CursorMoveUp,//光标向上
        CursorMoveDown,//光标向下
        CursorMoveLeft,//光标向左
        CursorMoveRight,//光标向右
        SuperRepeat,//超级连击
        RepeatSpeed,//连击速度(次/分钟)
        RepeatTip,//按一下持续点击，再按一下停止
        SnapShot,//截屏
        Options,//选项
        PlaybackTime,//操作时间
        PlayWhilePressed,//按下持续播放
        TogglePlay,//切换播放
        StepPlay,//逐帧播放
        TextFunction,//文本功能
        Diameter,//直径
        Opacity,//透明度
        LongPressed,//长压修饰键
        SwitchByPressed,//按下切换
        EditOperation,//编辑操作
        AdvanceOffice,//高级办公
        WindowOperation,//窗口操作
        SystemManage,//系统管理
        SystemAssist,//系统辅助
        VirtualDesktop,//虚拟桌面
        Cut,//剪切
        Paste,//粘贴
        Print,//打印
        Search,//搜索
        ScreenProjection,//投屏
        ZoomIn,//放大
        ZoomOut,//缩小
        WindowsScreenshot,//Windows自带截屏
        VoiceInput,//语音输入
        WWW,//浏览器
        MyComputer,//我的电脑
        WindowsExplorer,//文件管理器
        Run,//运行
        ShowDesktop,//显示桌面
        TemporaryDesktop,//临时桌面
        MultitaskWindowSwitch,//多任务窗口切换
        CloseWindow,//关闭窗口
        LockPC,//锁定电脑
        TaskManager,//任务管理器
        SystemSleep,//系统睡眠
        QuickToolbar,//快捷工具条
        OnScreenKeyboard,//屏幕键盘
        Magnifier,//放大镜
        GammingToolbar,//游戏工具条
        Focusing,//专注力
        CreateVirtualDesktop,//创建虚拟桌面
        VirtualDesktopViewLeft,//视图左移
        VirtualDesktopViewRight,//视图右移
        CloseVirtualDesktop,//关闭虚拟桌面
        BrowseVirtualDesktop,//浏览虚拟桌面
        CloseOpenMonitor,//关屏开屏
        TimingShutdown,//定时关机
        Email,//邮箱
        Calculator,//计算器
        Player,//播放器
        LanchProgram,//启动程序
        OpenWebsite,//打开网站
        OpenFolder,//打开文件夹

        SelectProgram,//选择程序
        ProgramName,//程序名称
        ProgramPath,//程序路径
        OnBoardProfile,//板载配置文件
        LinkAPP,//关联应用程序
        UnLink,//解除关联
        ToOnBoard,//切换到板载

        NoOnBoard,//没有启用板载配置文件
        InputProfileName,//请输入配置文件名称
        ExportSucceed,//导出成功
        ReplaceProfileConfirm,//确认替换当前配置文件吗？
        NewProfile,//新建配置文件
        DeleteProfileConfirm,//确认删除当前配置文件吗？
        NewCopy,//新建副本
        NoProfileToDelete,//没有配置文件可以删除
        //Key Travel
        SingleTrigger,//单键触发
        GlobalTrigger,//全局个性化
        QuickTrigger,//快捷触发
        QuickTriggerAnnotate,//前10个支持快捷触发
        BasicCharacter,//基本字符
        ExtendCharacter,//扩展字符
        SpecialCharacter,//特殊字符
        DksTriggerPointTip,//下键此键触发的时机更靠前，提前10%的触发能换来更高的游戏操控感
        AnyKeyBindingTip,//已设置的按键绑定会失效
        SetTriggerStroke,//设置触发行程
        TriggerExplain,//16个快捷触发位置限基础按键，默认的"WASD+空格"快捷触发可用于替代游戏连跳（即开启快捷触发） "WASD+空格"任意一个按键被快捷触发时，其余4个键也被设置为快捷触发
        NotIncluded,//不包含
        SetSingleKeyStroke,//设置单键行程
        QuickExplain,//每个按键是独立物件，需手动操作，同一个设定能应用于多个按键，但不能局限于"WASD+空格"，也不能全局应用。
        SensitivityExplain,//数值越大，达到按键最大行程值所需的移动越小
        PressButtonStroke,//按下行程
        ReleaseButtonStroke,//释放行程
        ResetStroke,//重置行程
        SetSingleKeyQucikTrigger,//设置单键快捷触发
        CompetitiveMode,//竞速模式
        CompetitiveModeExplain,//短暂需要停顿的动作诸如A+D，+空格，+Esc等等也可获得好速度，在时间区间内均能达到最大速度
        CompetitiveModeTips,//保持每个按键独立物件的同时，拥有CODM全局竞速的相同方案
        SingleTriggerExplain,//设置单键行程为0.1mm时，该按键等同于下12线粉轴，误差不超过0.05mm
        ResetAllKeyGlobal,//点击重置将回退到行程总设置参数
        SetQuickTrigger,//左队列是WASD+空格，右队列是位于底层的其余16个可设置X键。Stk范围0.1~1.0mm，
        QuickTriggerExplain,//WASD+空格最快5cm传速换向/切换
        CancelAll,//取消全选
        DKS,//双键模式
        DksTip,//唯一的触发时机在两键按压至指定触发点时，指定触发点距离按压起始点的任意距离均可，区间为0.2~1.9mm
        MT,//多段模式
        MtTip,//同一按键在不同时间区间内发出不同的键码，例如前半段控制攻击后半段控制技能
        TGL,
        TglTip,//切换模式
        MPT,//多段码
        MptTip,//多段点
        /// <summary>
        /// END is an ordinary member and does not mark the end of the enum. Members such as
        /// RTSensitivity and everything below it still follow it.
        /// </summary>
        END,//终点
        EndTip,//必须将第一段和最后一段设为起始和结束
        MacroInstruction,//宏可以用一个键触发多次，即按一次触发多次，也可以右键那个蓝色标志选触发1次只触发一次
        MacroTip,//如果用一个键其他键不能用了，可直接输入SW0x10去切换滚轮，如果不产生效果可以设置宏的按下次数
        ST,//ST模式下，触发时机可精确到 0.1 mm，所有按键均可设置，不受 DP、HE、W 等键帽类型影响；设置方法是先长按想设置 ST 的键，直至进度条至设置位置
        STTip,
        /// <summary>
        /// Names that appear inside comments, such as STSetTip, refer to other members of this
        /// enum. Renaming a member does not update those comments.
        /// </summary>
        STInformation,//单键触发 STUpOrDownChange Trigger是触发点 STUpOrDownStepMode=1直接触发具体看其他模式解释 STSetTip
        STSetTip,
        STGroup,
        STBindingGroup1,
        STBindingGroup2,
        STBindingGroup3,
        STBindingGroup4,
        SOCD,//按下 Stk 或 Hf 后，下沉触发>=两按键的行程≥0.2 mm ，随后释放为设置设置界面，可以先按下SW，再根据键盘上方的小绿色标志，找到想修改的键位，点动（即按下松开）该键位
        SOCDTip,
        SOCDInformation,
        SOCDSetTip,
        SOCDGroup,
        SOCDBindingGroup1,
        SOCDBindingGroup2,
        SOCDBindingGroup3,
        SOCDBindingGroup4,
        AdvanceKey,
        AdvanceKeyTip,
        Pressed,//按下
        Click,//点动
        MacroSelectTip,//设置Fn+3为禁止组合键宏 比如想要设置宏0 和宏1为同一个键位触发宏1，可以去Fn+5作为模拟锁
        CurrentBindingItem,//当前绑定项目
        FnLayer,//Fn 层
        KeyBindingTest,//键位测试
        KeyBindingDelete,//全部恢复默认
        KeyBindingDeleteTip,//将所有按键绑定项目全部恢复为初始状态
        KeyBindingClear,//一键清空
        KeyBindingClearTip,//将所有按键绑定项目的值全部清空
        DeleteConfirm,//是否确认清除该配置文件的所有键位绑定项目(即全部恢复默认)？
        ClearConfirm,//是否确认清除该配置文件的所有键位绑定项目？
        Keyboard_WorkMode,//工作模式
        AdjustableTravelMode,
        StandardModeTips,
        AdjustableTravelModeTips,
        AdjustableTravel,//可调程
        TravelModeTips,
        TravelTips,
        TravelTips1,
        TravelTips2,
        TravelTips3,
        TravelTips4,
        KeyTravelValue,//按键行程(mm)
        PressTravel,//按下
        ReleaseTravel,//释放
        LightingDiretionSwitching,

        GotoKeyBinding,
        GameRecommend,
        WLDLGame,
        CSGOGame,
        APEXGame,
        RAINBOWGame,

        RTSensitivity,//绝对回弹触发
        KeyAShutdown,//A键方案
        KeyDShutdown,//D键方案
        KeyWShutdown,//W键方案
        KeySShutdown,//S键方案

        PresetsFunc,//预设功能
        BasicVersion,//基础版
        AdvancedVersion,//高级版

        SetSelectKeyReset,//重置选中按键

        // sensor calibration
        TurboMode,
        TurboModeTips,
        TurboModeTips2,
        KeyboardMode,
        StandardModeDesc,
        StandardModeDesc2,
        EsportModeDesc,
        EsportModeDesc2,
        EsportMode,
        ModeChangedTips,
        StandardModeHy,
        ModeSwitchTips,
        TurboSwitchTips,
        InitTriggerTips,
        InitTravel,//恢复行程
        SetAllKeyGlobalTrigger,//全键个性化配置
        TriggerTravel,//配置行程
        DeadAdjust,//死区调节
        SetBottomDeadZone,//若直接设置底部死区会报错为正常情况，需要从奥尔格先开再关
        Performance,//性能
        AxialBody,
        AxialCalibration,
        RecommendCfg,//推荐设置
        UnSelect,//未选中
        CancelSelect,
        SelectTips,
        TriggerPoint,//触发点
        Thelimit,//极限
        Recommend,//推荐
        RTTips1,//快速释放
        STTips,//长按设置
        TravelSensitivityTips,//隔膜灵敏度
        DynamicRTPress,//动态RT-按下行程
        DynamicRTRelease,//动态RT-释放行程
        /// <summary>
        /// RTAdapative and RTSensitivity carry the same comment but are separate values. Keep both
        /// even if their displayed text matches.
        /// </summary>
        RTAdapative,//绝对回弹触发
        RTAdapativeTips,//动态调整传感器的触发点钳制的位置，使启动/解除操作停止的时间一致
        // Sider
        DpiStages,
        DpiStage,
        Stage,
        EnableXY,
        ReportRate,//Report_Rate
        HighReportRateTip,
        MouseProperties,
        OpenMouseProperties,
        RippleControl,
        RippleControlTips,
        AngleSnapping,
        AngleSnappingTips,
        LightingMode,//灯效模式 Lighting_Mode
        DpiLightingMode,//Dpi灯效模式 Dpi_Lighting_Mode
        MotionSync,//动态同步灯 Motion_Sync
        MotionSyncTip,
        ModeSelect,
        ModeSelectTip,
        PowerSaveMode,//节能模式
        PerformanceMode,//性能模式
        NormalPerformanceMode,//非常规性能模式
        PerformanceModeSwitch,//模式切换模式 Performance_Mode_Switch
        PerformanceModeSwitchTo,//指定性能模式 Performance_Mode_Switch_To
        TrackingDistance,//追踪距离 Tracking_Distance
        TrackingDistanceTip,
        LongDistanceMode,//长距模式 Long_Distance_Mode
        LongDistanceModeTip,
        ResponseTime,//响应时间 Response_Time
        ResponseTimeTip,
        BatteryLevel,//电池电量 Battery_Level
        BatteryManage,//电池管理 Battery_Manage
        Second,//秒
        Seconds,//秒
        Minute,//分
        Minutes,//分
        Never,//永不
        RemainingBattery,//剩余容量
        LowBatteryLevel,//低电量阈值 Low_Battery_Level
        MiddleBatteryLevel,//中电量阈值 Middle_Battery_Level
        HighBatteryLevel,//高电量阈值 High_Battery_Level
        BatteryLevelTip,
        BatteryManageTip,
        Charging,//充电
        FullyCharged,//充满电
        ColorOption,//颜色选项 Color_Option
        HighPerformanceMode,//高性能模式 High_Performance_Mode
        LedHighPerformanceModeTip,
        LedChargingTip,
        LightsSleep,//外设睡眠时灯关闭
        AdvanceOptions,//高级选项
        SetSelectedLedOff,//设置选中灯关闭 SetSelectedLedOff
        Static,//静态
        Breathing,//呼吸
        Neon,//霓虹
        Reactive,//反应
        Wave,//波浪
        Raindrop,//雨滴
        Gather,//聚拢
        Ripple,//涟漪
        RunningLight,//跑马灯
        Diffusion,//扩散
        Starlit,//星光
        Heatup,//加热
        CustomFrame1,//自定义帧1
        CustomFrame2,//自定义帧2
        CustomFrame3,//自定义帧3
        CustomFrame4,//自定义帧4
        CustomFrame5,//自定义帧5
        StreamingFream,//流式帧
        Lap,//回放
        RainbowW,//彩虹W
        LightWave,//灯光波浪
        SteadyStream,//持续流
        StrartUp,//按下起
        AreaReactive,// 区域反应
        LineReactive,//线条反应
        Waterfall,//瀑布
        Scanning,//扫描
        Heartbeat,//心跳
        Fluxay,//射线
        HeartBreath,//心呼吸
        MoonBreath,//月呼吸
        StarBreath,//星呼吸
        AudioVisualizer,//音频可视
        Environment,//环境
        RainScene,//雨天场景
        Fireworks,// 烟花
        Collision,//碰撞
        SingleLightUp,//单点亮
        Snake,//贪吃蛇
        Cartoon,// 卡通
        FlowersBloom,//花朵盛放
        Vortex,//漩涡
        WindowShades,//百叶窗
        Fluctuate,//波动
        Rainbow,//彩虹
        AudioBloom,//音频绽放
        AudioRisingGlow,// 音频上升辉光
        AudioSiege,// 音频围城
        AudioFieldExpand,// 音频场域扩展
        GamingGather,// 游戏聚拢
        AudioDiffusion,// 音频扩散
        Spread,// 传播
        Traceless,// 无痕
        ElasticBall,// 弹性球
        Bubble,//气泡
        SineCurve,//正泫曲线
        SingleSine,//单正弦
        DoubleSine,//双正弦
        GradientWave,//渐变波
        SmoothFlicker,//平滑闪烁
        Windmill,//风车
        VortexCircle,//漩涡环
        WaveForm,//波形
        CrossBeam,//交叉光束
        RotatingBeam,//旋转光束
        Hypoload,//hypo:加载
        NoiseMap,//噪声图
        RadialRainbow,//径向彩虹
        RotatingRainbow,//旋转彩虹
        SpectralCycling,//光谱循环
        Lightning,//雷电
        BreathingLoop,//呼吸环
        Comet,//彗星
        Overspread,//铺开
        Mosaic,//拼图
        Seesaw,//翘翘板
        MotionPoint,//动点
        Heap,//堆
        SunVisor,//遮阳板
        MagneticInduction,//磁感
        Roc,//火箭
        Synchro,//同步
        SynchroLighting, // 同步灯光
        TopView, // 主视角
        SideView,//侧视角
        RandomColor,// 随机色
        CustomColor,// 自定义色
        ColorMode,// 颜色模式
        BackgroundSynchro,// 背景同步
        LightTip,
        // LCD Setting
        LedModeHiddentTips,
        LcdWirelessTip,
        Frame,
        FrameCount,
        Pen,
        Eraser,
        TextInput,
        Image,
        Effect,
        ImageEdit,
        EffectPreview,
        RestoreLcd,
        UploadToDevice,
        LoadingImage,
        Current,
        Video,
        MaxFrame,
        ComfirmRestoreVideo,
        BaseParameter,
        VideoLiberary,
        LcdControl,
        LcdEnter,
        LcdLeft,
        LcdRight,
        LcdTextInputTip,
        LcdSwitch,
        LcdSwitchTips,
        /// <summary>
        /// BlackColor, WhiteColor and GrayColor are different members from Black, White and Gray
        /// higher up. Each pair gets its own number and its own text.
        /// </summary>
        BlackColor,
        WhiteColor,
        GrayColor,
        // Dpi Sider
        Figure,
        Sensor,
        Calibrate,
        BeginCalibrate,
        MouseMat,
        Surface,
        Rage,
        Distance,
        Lifted,
        Landing,
        ReCalibrate,
        InputName,
        CalibrateReady,
        CalibratePrepare,
        CalibrateBegin,
        CalibrateFinished,
        CalibrateFail,
        GlassMaterialTip,
        // Macro Manager
        StartRecording,
        RecordingPrepareing,
        StopRecording,
        StopRecordingKey,
        RecordDelay,
        FixDelay,
        RandomDelay,
        DelayRange,
        RecordMouseCursor,
        MacroList,

        NewMacro,
        InputMacroName,
        CopySelectedItem,
        DeleteSeletedItem,
        ClearAllItems,
        LeftButton,
        RightButton,
        MiddleButton,
        ForwardButton,
        BackwardButton,
        MouseMove,
        MoveUpward,
        MoveDownward,
        /// <summary>
        /// This key is shown in two places: when Cancel is pressed in the macro manager and when it
        /// is pressed in the new-macro dialog.
        /// </summary>
        MacroUnstoreTip, // 录制的宏尚未保存 - 宏管理和新建宏点取消时显示
        InsertEvents,
        InsertBefore,
        InsertAfter,
        KeyboardEvent,
        MouseEvent,
        CursorPosition,
        ClearMacroConfirm,
        DeleteMacroConfirm,
        Bingding,
        Item,
        MacroOverLengthTip,
        MacroDisable,
        MacroDataFullTip,

        // Text Template Manager
        TextTemplateList,
        Emoji,
        EmojiPanel,
        WechatEmoji,
        WechatEmojiTip,
        QQEmoji,
        QQEmojiTip,
        WeiboEmoji,
        WeiboEmojiTip,
        CharacterMap,
        Send,
        TextIsTooLong,
        Binding,
        Length,
        NewText,
        InputTextNameTip,
        DeleteTextConfirm,
        WhileClosing,
        DoNotExit,
        ExitProgram,
        // MoreSettings
        Theme,
        Dark,
        Light,
        StartupAuto,
        StartupMinimize,
        OpenMinimize,
        ResetAndUpdate,
        SoftwareUpdate,
        FirmwareUpdate,
        SoftwareVersion,
        FirmwareVersion,
        CheckUpdate,
        Update,
        NoUpdate,
        ComfirmReset,
        FirmwareUpdateTip,
        Notification,
        NotificationTip,
        DpiChangedNotice,
        HighEnergyConsumptionNotice,
        SleepNotice,
        HighReportRateNotice,
        LowEnergyNotice,
        LongDistanceModeNotice,
        UpdateNotice,
        WaitForSaveNotice,
        HighEnergyConsumption,
        HighReportRate,
        LowEnergy,
        DoNotRemind,
        RTTravelRangeNotice,//对方案存在寄生按键
        RTTravelRangeNoticeTips,
        //About
        OfficialWebsit,
        OfficialWechat,
        SinaWeibo,
        CopyrightWrangler,
        CopyrightLanbeRio,
        // PickPosition
        ManualSetPosition,
        PickPosition,
        StartPickPosition,//开始位置选取
        PickPositionTip,
        UpdateNow,
        UpdateConfirm,
        DisconnectServer,
        NetworkUnavailable,
        WirelessUpdateTip,
        UnknownError,
        ErrorCode,
        NoAccess,
        JmFwSaveTip,
        InputInformationTip,
        MaxBrightnessTip,
        MouseSleepTip,
        KeyboardSleepTip,
        AppName,
        WranglerAppName,
        //12K
        HyModeTips,
        // DPI Calibel
        RecordNumber,
        Per,
        LeftMove,
        RightMove,
        ForwardMove,
        BackwardMove,
        MoveDistance,
        DPICalibration,
        StartRecord,
        StopRecord,
        ConnectStatus,
        DisConnect,
        Offline,
        MouseDisConnectTip,
        KeyboardDisConnectTip,

        DPISensitivity,
        Write,
        MouseRecord,
        AngleAdjustment,
        AdjustmentFunction,
        AngleValue,
        Open,
        VWheelForward,
        VWheelBackward,
        Scroll,

        // OxmCalibration
        AxisCalibration,
        CalibrationTips1,
        CalibrationTips2,
        StartCalibration,
        SaveCalibration,
        Calibration_ImgTips0,
        Calibration_ImgTips1,
        Calibration_ImgTips1_1,
        Calibration_ImgTips2,
        Calibration_ImgTips2_1,
        Calibration_Error_Tips0,
        Calibration_Error_Tips1,
        Calibration_Error_Tips2,
        Calibration_Error_Tips3,
        Calibration_SaveTips,

        // Cursor Mode Switch
        Office,
        SupperEsport,
        EngineSpeed,
        OfficeModeTips,
        GameModeTips,
        SupperEsportTips,
        OfficeModeDesc,
        GameModeDesc,
        SupperEsportDesc,
        // Axis Setting
        AxisTypeSetting,
        AxisTypeSettingTips,
        /// <summary>
        /// These axis-type members are used as keys, and their text is whatever the translation
        /// tables map each one to. The member names are not themselves the text that is displayed.
        /// </summary>
        WCW,//WCW三模
        CYZ_PRO,//CYZ_PRO
        HY_BRCZ,//HY 变价助手
        WCW_RGB,//WCW_RGB
        WCW_TW,//WCW_TW
        CYZ_MAX,//CYZ_MAX
        CYZ_Gaming,//CYZ_Gaming
        HY_HLCZ,//HY 火力叉子

        // Mixed Notification
        SetMixedNotification,

        //LCD page position operate
        LcdBrightnessDown,//LCD背光亮度-
        LcdBrightnessUp,//LCD背光亮度+
        LcdOperateLeft,//向左移动
        LcdOperateRight,//向右移动
        LcdOperateUp,//向上移动
        LcdOperateDown,//向下移动
        LcdOperateTure,//确认
        /// <summary>
        /// This is the last member and so holds the highest number. A new key added after it takes
        /// the next value and leaves every existing number unchanged.
        /// </summary>
        LcdCountOutofLimit,
    }
}
