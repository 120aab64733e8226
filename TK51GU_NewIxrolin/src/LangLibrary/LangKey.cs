using System;

namespace LangLibrary
{
    /// <summary>
    /// Every member except Null takes its number from its position in this list, starting at zero
    /// with OK and rising by one per line. Adding or removing a member anywhere but the end shifts
    /// the number of every member after it. Any number that was stored or matched against this enum
    /// would then name a different key. The underlying type is int, because none is given.
    /// </summary>
    public enum LangKey
    {
        /// <summary>
        /// Null is the only explicit value. It sits below the zero-based range, so OK still starts
        /// at 0. A LangKey field that is never assigned holds default(LangKey), which is OK (0),
        /// not Null. Code that treats Null as "no key" has to assign it explicitly.
        /// </summary>
        Null = -1,
        /// <summary>
        /// Worked numbers: OK = 0, Cancel = 1, Delete = 2, Add = 3, and so on down to Mode = 11.
        /// Casting any int to LangKey never fails. A number past the last member gives a value with
        /// no name, for which Enum.IsDefined returns false.
        /// </summary>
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
        Mode,
        /// <summary>
        /// High, Middle and Low come in that order, so here the numbers decrease as the level gets
        /// lower. Slow, Normal and Fast below run the other way.
        /// </summary>
        High,//高
        Middle,//中
        Low,
        Slow,//慢
        Normal,//正常
        Fast,//快
        Brightness,//亮度
        Speed,//速度
        Direction,//方向
        Forward,//向前
        Reverse,//向后
        New,
        Edit,
        Undo,
        Redo,
        Browse,
        Preview,//预览
        Size,
        Font,
        Select,
        Selected,
        SelectAll,//全选
        IGotIt,//我知道了
        NotReminding,//不再提醒
        Delay,//延时
        Begin,
        Finished,
        Retry,
        Parameter,
        Parameters,
        Red,
        Green,
        Yellow,
        Blue,
        Purple,
        Aqua,
        Black,
        White,
        Gray,
        /// <summary>
        /// MS and Millisecond are separate keys with consecutive numbers, the short form first.
        /// Merging them would shift everything after.
        /// </summary>
        MS,//毫秒单位简写
        Millisecond,//毫秒
        Insert,
        Load,
        Loading,
        Reload,
        Import,
        Export,
        Successed,
        Failed,
        Mouse,//鼠标
        Keyboard,//键盘
        Copy,//复制
        Restore,//还原
        Value,
        Language,
        Software,
        Setting,
        Settings,
        General,
        ResetUpdate,//重制&升级
        Lanuch,//启动
        About,//关于
        AboutUs,//关于我们
        Home,//主页
        Function,//功能
        KeyTravel,//键程
        KeyBinding,//按键绑定
        Dpi,//灵敏度
        Led,//灯光
        Lcd,//屏幕
        Energy,//电量
        Macro,//宏
        Profile,//配置
        Text,//文本
        Calibration,//校准
        Advance,//进阶
        Others,//其他
        /// <summary>
        /// Others and Other are two distinct members, as are Setting/Settings and
        /// Parameter/Parameters. Each has its own number.
        /// </summary>
        Other,
        HomePage,
        KeyFunctionSetting,
        KeyTravelSetting,
        KeyBindingSetting,
        DpiSetting,
        LedSetting,
        LcdSetting,
        MacroManager,//宏管理器
        TextTemplateManager,//文本模板管理器
        SensorCalibration,//感应器校准
        AdvanceSetting,//进阶设置
        Minimize,
        Maximize,
        Close,
        Exit,
        DriverProgram,
        MinimizeToTray,
        NoDevice,
        DeviceChanged,
        BatteryWarning,
        PowerManage,//电源管理
        KeyPressedContinuously,
        RunMacro,
        SwithProfileTo,
        SwitchTo,
        BluetoothPairing,//蓝牙配对
        WirelessPairing,//无线配对
        NoFunction,//无功能
        SwitchProgramWindow,//切换程序窗口
        FactoryReset,//出厂重置
        WinMacSwitch,//windows / Mac 模式
        USBSpeedSwitch,//USB 速率切换
        SOCDSwitch,//SOCD切换
        SOCDOn,//SOCD开启
        SOCDOff,//SOCD关闭
        BanSOCD,//禁用SOCD
        ShowBatteryLevel,
        Dial,//旋钮
        DialRotation,//旋钮旋转
        DialButton,//旋钮按键
        LightingSpeedSwitching,//灯光速度切换
        LightingSpeedUp,//灯光速度加
        LightingSpeedDown,//灯光速度减
        LockWin,
        UnlockWin,
        Receiver,//接收器
        NewVersion,//发现新版本
        LockFnMode,//Fn键锁定
        UnLockFnMode,//Fn键解锁
        SleepTime,//睡眠时间
        IndicatorSleepTime,//指示灯睡眠时间
        ConnectionWired,//有线模式
        ConnectionWireless,//无线模式
        ConnectionBluetooth,//蓝牙模式
        NearLink,//极速模式
        ConnectionNearLink,//与极速模式无线连接
        WebLinkTips,//当前设备未连接客户端，请下载安装
        WebDriver,//驱动程序
        Default,//默认
        Custom,//自定义
        ShowButtonFunction,
        ShowGestureFunction,
        StandardMode,//标准模式
        FnMode,
        FnTip,
        Assignment,//分配
        Profiles,//配置文件
        ProfileChange,//更改配置名称
        KeyIsNotEditable,//该按键不支持编辑
        SensorFnMode,//传感器FN模式
        SensorLineMode,//传感器直线模式
        WheelVHMode,//滚轮横纵模式
        WheelVMode,//滚轮纵模式
        WheelHMode,//滚轮横模式
        GestureMode,//手势模式
        UnknowFunction,//未知
        FunctionUnstoreTip,//功能暂未储存，恢复出厂设置将引起丢失
        ButtonSetting,//按键
        KeySetting,//按鍵
        AllButtons,//所有按鍵
        AllKeys,//所有按鍵
        CustomButtons,//自定义按鍵
        CustomKeys,//自定义按鍵
        KeyboardFunction,//键盘功能
        MouseFunction,//鼠标功能
        SwitchLighting,
        SwitchProfile,
        Multimedia,
        WindowsShortcut,
        Disable,
        FnButton,//Fn按鈕
        FnExternButton,//Fn_按鈕
        DigitizerTouch,//手絵映射
        AILink,//智联
        MechanicalShaftSOCD,//磁轴SOCD
        KeysRecording,//键位录制
        LettersNumbers,//字母键
        NumberKeyPad,//小键盘
        ControlKey,//控制键
        AssistanceKey,//辅助键
        Symbol,//符号键
        VolumeUp,//音量增加
        VolumeDown,//音量降低
        Mute,//静音
        MicVolumeUp,//话筒增加
        MicVolumeDown,//话筒降低
        MicMute,//话筒静音
        PlayPause,//播放暂停
        Stop,//停止
        PreviousTrack,//上一首
        NextTrack,//下一首
        ScreenBrightnessUp,//屏幕亮度增加
        ScreenBrightnessDown,//屏幕亮度降低
        ProfileSwitchMode,//配置切换模式
        NextProfile,//下一配置
        PreviousProfile,//上一配置
        NextProfileLoop,//下一配置（循环）
        PreviousProfileLoop,//上一配置（循环）
        DesignatedProfile,//指定配置
        DesignatedProfileTip,
        ProfileAlreadyDelete,
        DpiSwitchMode,//灵敏度切换模式
        Sniper,//精准模式
        DpiStageCycleUp,//灵敏度档位循环增加
        DpiStageCycleDown,//灵敏度档位循环降低
        DpiStageUp,//灵敏度档位增加
        DpiStageDown,//灵敏度档位降低
        DpiClutch,//灵敏度锁定
        DpiSettings,//灵敏度档位设置
        Sensitivity,//灵敏度
        ToppingOrCancel,
        BottomButton,
        Bottom,
        VirtualCursorLeft,//虚拟光标左移
        VirtualCursorRight,//虚拟光标右移
        VirtualCursorUp,//虚拟光标上移
        VirtualCursorDown,//虚拟光标下移
        DesignatedProfileDosNotExsit,//指定配置（档位不存在）
        MouseClickContinuously,//鼠标点击（连续）
        VerticalScrollWheel,//滚轮纵向滚动
        HorizontalScrollWheel,//滚轮横向滚动
        ScrollContinuously,//滚动连续
        CursorMoveContinuously,//光标移动连续
        CursorMoveUpContinuously,//光标上移连续
        CursorMoveDownContinuously,//光标下移连续
        CursorMoveLeftContinuously,//光标左移连续
        CursorMoveRightContinuously,//光标右移连续
        CursorLineMode,//光标直线模式
        CursorGestureMode,//光标手势模式
        CursorWheelMode,//光标滚轮模式
        ReportRateChange,//回报率切换
        SwitchWin,//切换为Win
        SwitchMac,//切换为Mac
        SwitchLayout,//切换布局
        CheckRGB,//查看RGB
        StripMode,//灯带模式
        /// <summary>
        /// Param1 to Param4 are consecutive, so Param1 + n gives Param(n + 1) for n from 0 to 3.
        /// Any member put between them breaks that step.
        /// </summary>
        Param1,//参数1
        Param2,//参数2
        Param3,//参数3
        Param4,//参数4
        RFTest,//无线测试
        QuickScan,//快速扫描
        GameMode,//游戏模式
        SOCDTips,//启用SOCD时电竞模式自动禁用 按下顺序W→S 或A→D；按键交替时会生效最新按下的一方按键
        SOCDBtnTips,//禁用软件SOCD后，按键按下顺序支持W→S 或A→D；先按下一方按键后在按下对应一方也会生效
        //DIY灯光页面
        FireButton,//开火键
        /// <summary>
        /// The header comment above FireButton is not a member, so it takes no number. FireButton
        /// follows SOCDBtnTips by exactly one.
        /// </summary>
        Backlight,//背光
        Sidelight,//侧光
        NextLightEffect,//下一个灯效
        PreviousLightEffect,//上一个灯效
        LightEffectSwitch,//灯效切换
        LightEffectLoopUp,//灯效+
        LightEffectLoopDown,//灯效-
        LightEffectLoop,//灯效循环
        LightColorSwitch,//灯效颜色切换
        LightColorUp,//灯效颜色+
        LightColorDown,//灯效颜色-
        LightColorLoopUp,//灯效颜色循环+
        LightColorLoopDown,//灯效颜色循环-
        LightColorLoop,//灯效颜色循环
        BrightnessAdjust,//亮度调节
        BrightUp,//调高亮度
        BrightDown,//调低亮度
        BrightCycleUp,//亮度+
        BrightCycleDown,//亮度-
        BrightCycleChange,//亮度循环切换
        LightsAllOn,//灯开
        LightsAllOff,//灯关
        LightsAllWhite,//全白常亮
        MacTaskCenter,//Mac任务中心
        MacStartupConsole,//Mac启动台
        TempLedStatic,//临时灯光静态
        CloseMovingMouseLight,//关闭当前灯效变化
        //鼠标按键类型
        LeftButtonClick,//左键单击
        RightButtonClick,//右键单击
        MiddleButtonClick,//中键单击
        ForwardButtonClick,//前进键单击
        BackwardButtonClick,//后退键单击
        DoubleClick,//双击
        ScrollUp,//上滚滚动
        ScrollDown,//下滚滚动
        ScrollLeft,//左滚滚动
        ScrollRight,//右滚滚动
        CursorMoveUp,//光标上移
        CursorMoveDown,//光标下移
        CursorMoveLeft,//光标左移
        CursorMoveRight,//光标右移
        SuperRepeat,//超级连发
        RepeatSpeed,//连发速度
        RepeatTime,//连发次数
        RepeatTip,
        //文本功能介面
        SnapShot,//快照
        Options,//选项
        PlaybackTime,//回放时长
        PlayWhilePressed,//按下播放
        TogglePlay,//切换播放
        StepPlay,//步进播放
        TextFunction,//文本功能
        Diameter,//直径
        Opacity,//不透明度
        LongPressed,//长按
        SwitchByPressed,//按下切换
        EditOperation,//编辑操作
        AdvanceOffice,//进阶办公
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
        WindowsScreenshot,//Windows截图
        VoiceInput,//语音输入
        WWW,//浏览器
        MyComputer,//我的电脑
        WindowsExplorer,//Windows资源管理器
        Run,//运行
        ShowDesktop,//显示桌面
        TemporaryDesktop,//临时桌面
        MultitaskWindowSwitch,//多任务窗口切换
        CloseWindow,//Alt+F4
        LockPC,//锁定电脑
        TaskManager,//任务管理器
        SystemSleep,//系统睡眠
        QuickToolbar,//快捷工具栏
        OnScreenKeyboard,//屏幕键盘
        Magnifier,//放大镜
        GammingToolbar,//游戏工具栏
        Focusing,//焦点感知
        CreateVirtualDesktop,//新建虚拟桌面
        VirtualDesktopViewLeft,//查看左侧虚拟桌面
        VirtualDesktopViewRight,//查看右侧虚拟桌面
        CloseVirtualDesktop,//关闭当前虚拟桌面
        BrowseVirtualDesktop,//浏览虚拟桌面
        CloseOpenMonitor,//关闭/开启显示器
        TimingShutdown,//定时关机
        Email,//邮箱
        Calculator,//计算器
        Player,//播放器
        SplitMaterial,//分割素材
        EnlargeTrack,//放大轨道
        UndoRedo,//撤销重做
        ZoomOutTrack,//缩小轨道
        ExportVideo,//导出视频
        Deselect,//反选
        FFreeTransform,//自由变换
        MMergeDown,//向下合并
        Line,//直线
        Circle,//圆形
        Trim,//裁剪
        Move,//移动
        AppConfig,
        LanchProgram,//启动程序
        OpenWebsite,//打开网页
        OpenFolder,//打开文件夹
        SelectProgram,//选择程序
        ProgramName,//程序名称
        ProgramPath,//程序路径
        OnBoardProfile,//板载配置
        LinkAPP,//链接APP
        UnLink,//取消链接
        ToOnBoard,
        NoOnBoard,
        InputProfileName,
        ExportSucceed,//导出完成
        ReplaceProfileConfirm,//替换当前配置，是否继续
        NewProfile,//新建配置
        DeleteProfileConfirm,
        NewCopy,
        NoProfileToDelete,
        SingleTrigger,//单键自定义模式
        GlobalTrigger,//全键同步模式
        QuickTrigger,//快速触发模式
        QuickTriggerAnnotate,//按键触发即生效无需回弹
        BasicCharacter,//基础字母
        ExtendCharacter,//扩展字母
        SpecialCharacter,//特殊字符
        DksTriggerPointTip,//触发点数
        AnyKeyBindingTip,//任意键绑定
        SetTriggerStroke,//设置触发行程
        TriggerExplain,//全键同步模式：可同时设置按键自定义触发行程。
        NotIncluded,//不包含
        SetSingleKeyStroke,//可设置按键自定义触发行程
        QuickExplain,//快速触发
        SensitivityExplain,//自定义按键触发行程：按留意图自定义设置触发行程。
                           //按键无需回弹，触发点即生效：可拖动滑块进入校准建议使用。
                           //需重设基准值。
        PressButtonStroke,// （全程）触发点%d (按键行程约%d.%dmm)
        ReleaseButtonStroke,// （回程）回弹点%d (约%d.%dmm)
        ResetStroke,//重设基准值
        SetSingleKeyQucikTrigger,//需设置按键快速触发
        CompetitiveMode,//竞技模式
        CompetitiveModeExplain,//可在性能中心设置
        CompetitiveModeTips,//竞技模式说明&操作
        SingleTriggerExplain,//对单个按键设置触发行程：鼠标点中某个按键后、
                             //进入校准设置当前选中按键的触发方式。
        ResetAllKeyGlobal,//将所有按键同步为该设置
        SetQuickTrigger,//设置快速触发
        QuickTriggerExplain,//开启后需重新插拔有线连接生效，全键快速触发区间为0.1-0.3mm
        CancelAll,//取消全部
        DKS,
        DksTip,//适用于移动、技能、攻防等多个连续指令的触发
        MT,
        MtTip,//按键按下时触发，执行操作或按键
        TGL,
        TglTip,//触发一次后循环执行操作或按键直至松开按键
        MPT,
        MptTip,//操作按下时循环触发按键，直至松开
        END,
        EndTip,//下一个操作需要在按下时触发时使用
        MacroInstruction,//宏指令：
        MacroTip,//TGL模式：按一次连点一次
        ST,
        STTip,
        STInformation,
        STSetTip,//通过点击工具栏或按下ESC退出设置
        STGroup,
        /// <summary>
        /// STBindingGroup1 to STBindingGroup4 are consecutive. For example, STBindingGroup1 + 2 is
        /// STBindingGroup3.
        /// </summary>
        STBindingGroup1,//绑定组1
        STBindingGroup2,//绑定组2
        STBindingGroup3,//绑定组3
        STBindingGroup4,//绑定组4
        SOCD,
        SOCDTip,
        SOCDInformation,
        SOCDSetTip,
        SOCDGroup,
        OutSOCDRange,
        /// <summary>
        /// SOCDBindingGroup1 to SOCDBindingGroup4 are also consecutive, independent of the ST
        /// group. The two blocks share wording in their comments, but their numbers differ.
        /// </summary>
        SOCDBindingGroup1,//绑定组1
        SOCDBindingGroup2,//绑定组2
        SOCDBindingGroup3,//绑定组3
        SOCDBindingGroup4,//绑定组4
        AdvanceKey,
        AdvanceKeyTip,
        Pressed,
        Click,
        MacroSelectTip,
        CurrentBindingItem,
        FnLayer,
        KeyBindingTest,//按键绑定测试中
        KeyBindingDelete,//删除进阶按键
        KeyBindingDeleteTip,//删除进阶按键会恢复为默认按键，是否确认删除
        KeyBindingClear,//清除全部进阶按键
        KeyBindingClearTip,//此操作会清除所有进阶按键绑定功能，是否确认清除
        DeleteConfirm,//删除确认
        ClearConfirm,//清除确认
        Keyboard_WorkMode,//键盘工作模式
        AdjustableTravelMode,//可调行程模式
        StandardModeTips,//标准模式介绍 
        AdjustableTravelModeTips,//可调行程模式介绍
        AdjustableTravel,//自定义键程调整
        TravelModeTips,//键程设置
        TravelTips,//所有键统一设置：同时设置所有键的触发行程。
        TravelTips1,//不同按键分别设置：可单独设置部分按键的触发行程。
        TravelTips2,//单按键触发行程应用需选择绑定组触发模式为可调行程触发模式。
        TravelTips3,//触发键程：%0.2fmm 至 %0.2fmm%93 uint8_t
        TravelTips4,//触发点范围： 触发点%d 至 触发点%d
        KeyTravelValue,//按键触发行程
        PressTravel,//按下触发（全程）
        ReleaseTravel,//抬起触发（回程）
        LightingDiretionSwitching,//灯光方向切换
        GotoKeyBinding,//跳转按键
        GameRecommend,//游戏推荐
        WLDLGame,//无畏契约
        CSGOGame,//CS:GO
        APEXGame,//APEX
        RAINBOWGame,//彩虹6
        RTSensitivity,//RT游戏模式(补偿灵敏度)
        KeyAShutdown,//按键A锁定
        KeyDShutdown,//按键D锁定
        KeyWShutdown,//按键W锁定
        KeySShutdown,//按键S锁定
        PresetsFunc,//预设功能
        BasicVersion,//基础版
        AdvancedVersion,//进阶版
        SetSelectKeyReset,//OPO校准，选中圆圈后长按5秒可进入校准 85
        TurboMode,//涡轮模式
        TurboModeTips,//涡轮模式仅在“导光管专属（涡轮优化模式）”开启时生效 86    
        TurboModeTips2,//如果您需要打开“涡轮模式”，请移步【性能中心】设置
        KeyboardMode,//键盘模式
        StandardModeDesc,//标准模式：没有开启涡轮模式和快速触发模式的模式。
        StandardModeDesc2,//在标准模式下，按键需要完全回弹才能再次触发。
        EsportModeDesc,//快速触发模式：
        EsportModeDesc2,//按下按键即触发，无需等待按键完全回弹。
        EsportMode,//快速触发模式
        ModeChangedTips,//键盘模式已切换为：
        StandardModeHy,//标准模式
        ModeSwitchTips,//模式切换缩暂时关闭RGB过渡动画
        TurboSwitchTips,//请于设置中导光管触发区间
        InitTriggerTips,
        InitTravel,//初始化行程
        /// <summary>
        /// SetAllKeyGlobalTrigger and ResetAllKeyGlobal carry the same comment text but are
        /// different members with different numbers.
        /// </summary>
        SetAllKeyGlobalTrigger,//将所有按键同步为该设置
        TriggerTravel,//触发行程
        DeadAdjust,//死区调整
        SetBottomDeadZone,//设置底部死区调整
        Performance,//性能
        AxialBody,//轴体
        AxialCalibration,//轴体校准
        RecommendCfg,//推荐配置
        UnSelect,//撤销
        CancelSelect,//取消选择
        SelectTips,//请选择轴体
        TriggerPoint,//触发点
        Thelimit,//上限
        Recommend,//推荐
        RTTips1,//导光管专属优化
        STTips,//启动后无需重插键盘，性能最优化
        TravelSensitivityTips,//本设置将覆盖 <键程调整> 下按键行程的可调上限
        DynamicRTPress,//动态RT按下
        DynamicRTRelease,//动态RT松开
        RTAdapative,//RT自适应
        RTAdapativeTips,//自定义编辑时不生效
        DpiStages,//DPI档位
        /// <summary>
        /// DpiStages and DpiStage are separate members despite the matching comments. The same
        /// holds for Second/Seconds and Minute/Minutes further down.
        /// </summary>
        DpiStage,//DPI档位
        Stage,//档位
        EnableXY,//X/Y轴同步
        ReportRate,//回报率
        HighReportRateTip,//使用高频率，会增加鼠标功耗
        MouseProperties,//鼠标属性，键鼠功能
        OpenMouseProperties,//打开键鼠功能
        RippleControl,//波纹控制
        RippleControlTips,//需在有线状态下设置
        AngleSnapping,//角度捕捉
        AngleSnappingTips,//开启后将在直线方向轻微捕捉，移动方向不受影响
        LightingMode,//灯光模式
        DpiLightingMode,//灵敏度值更灯光模式
        MotionSync,//动态校准
        MotionSyncTip,//搭配鼠标垫使用
        ModeSelect,//模式选择
        ModeSelectTip,//省电模式最大支持4000DPI
        PowerSaveMode,//省电模式
        PerformanceMode,//高性能模式
        NormalPerformanceMode,//正常性能模式
        PerformanceModeSwitch,//性能模式切换
        PerformanceModeSwitchTo,//性能模式切换到
        TrackingDistance,//追踪距离
        TrackingDistanceTip,//根据个人使用情况设置距离
        LongDistanceMode,//远距离模式
        LongDistanceModeTip,//鼠标头较高使用时开启
        ResponseTime,//响应时间
        ResponseTimeTip,//60ms——无线掉线前时间  20s——电量将快速流失
        BatteryLevel,//电量百分比显示
        BatteryManage,//电池管理
        Second,//秒
        Seconds,//秒
        Minute,//分钟
        Minutes,//分钟
        Never,//从不
        RemainingBattery,//   剩余电量
        LowBatteryLevel,//低电量
        MiddleBatteryLevel,//中电量
        HighBatteryLevel,//满电量
        BatteryLevelTip,//在低电量状态下无法连接鼠标
        BatteryManageTip,//过长或过短的时间都会影响电池寿命
        Charging,//充电中
        FullyCharged,//已充满
        ColorOption,//灯光选项
        HighPerformanceMode,//高性能模式   
        LedHighPerformanceModeTip,//电流增强，灯光高亮，功耗增加。
        LedChargingTip,//充电时不能预览灯光效果
        //lightcontrol.cpp
        LightsSleep,//灯光睡眠
        AdvanceOptions,//高级选项
        SetSelectedLedOff,//设选中LED灯关
        //Led特效种类
        Static,//静态
        Breathing,//呼吸
        Neon,//霓虹
        Reactive,//反应式
        Wave,//波浪
        Raindrop,//雨滴
        Gather,//聚合
        Ripple,//涟漪（波纹）
        RunningLight,//流光
        Diffusion,//扩散
        Starlit,//星光
        Heatup,//升温
        /// <summary>
        /// CustomFrame1 to CustomFrame5 run without gaps. CustomFrame1 + 4 is CustomFrame5, and
        /// CustomFrame1 + 5 is StreamingFream.
        /// </summary>
        CustomFrame1,//自定义
        CustomFrame2,
        CustomFrame3,
        CustomFrame4,
        CustomFrame5,
        StreamingFream,//流框
        Lap,//圈速
        RainbowW,//全键渐变
        LightWave,//光波
        SteadyStream,//稳定流
        StrartUp,//启动
        AreaReactive,//范围反应
        LineReactive,//线性反应
        Waterfall,//瀑布
        Scanning,//扫描
        Heartbeat,//心跳
        Fluxay,//磁通量
        HeartBreath,//心呼吸
        MoonBreath,//月呼吸
        StarBreath,//星呼吸
        AudioVisualizer,//音频可视
        Environment,//多彩
        RainScene,//雨落
        Fireworks,//烟火
        Collision,//碰撞
        SingleLightUp,//单灯点亮
        Snake,//贪吃蛇
        Cartoon,//卡通
        FlowersBloom,//繁花盛开（开花）
        Vortex,//漩涡
        WindowShades,//百叶窗
        Fluctuate,//波动
        Rainbow,//彩虹
        AudioBloom,//导光管-绽放
        AudioRisingGlow,//导光管-升辉
        AudioSiege,//导光管-围攻
        AudioFieldExpand,//导光管-场内扩散
        GamingGather,//导光管-聚光
        AudioDiffusion,//导光管-扩散
        Spread,//蔓延
        Traceless,//无痕侠
        ElasticBall,//弹弹球
        Bubble,//泡泡
        SineCurve,//正弦曲线
        SingleSine,//单行正弦曲线
        DoubleSine,//双行正弦曲线
        GradientWave,//渐变波
        SmoothFlicker,//光影闪烁
        Windmill,//风车
        VortexCircle,//旋涡圆
        WaveForm,//波形
        CrossBeam,//交叉光束
        RotatingBeam,//旋转光束
        Hypoload,//励磁
        NoiseMap,//噪声图谱
        RadialRainbow,//放射彩虹
        RotatingRainbow,//旋转彩虹
        SpectralCycling,//光谱循环变化
        Lightning,//闪电
        BreathingLoop,//呼吸循环
        Comet,//彗星
        Overspread,//蔓延
        Mosaic,//马赛克
        Seesaw,//跷跷板
        MotionPoint,//运动点
        Heap,//堆放
        SunVisor,//遮阳板
        MagneticInduction,//磁感应
        Roc,//洛克
        Synchro,//同步
        SynchroLighting,//同步灯光
        TopView,//顶视
        SideView,//侧视
        RandomColor,//随机颜色
        CustomColor,//自定义颜色
        ColorMode,//颜色模式
        BackgroundSynchro,//背光同步
        LightTip,//灯光特效选项
        LedModeHiddentTips,//无线模式下灯效隐藏
        LcdWirelessTip,//无线状态暂不支持此功能！
        Frame,//图层
        FrameCount,//图层个数
        Pen,//画笔
        Eraser,//橡皮
        TextInput,//文字
        Image,//图片
        Effect,//效果
        ImageEdit,//图片编辑
        EffectPreview,//效果预览
        RestoreLcd,//恢复系统屏
        UploadToDevice,//覆盖 上传
        LoadingImage,//读取图片
        Current,
        Video,//视频
        MaxFrame,//共%d帧
        ComfirmRestoreVideo,//覆盖设备视频:是否确认应用视频到设备？
        BaseParameter,//基本参数
        VideoLiberary,//视频库
        LcdControl,//键控
        LcdEnter,//确定键：Enter
        LcdLeft,//左键：左箭头
        LcdRight,//右键：右箭头
        LcdTextInputTip,//文字至多支持10字![ 184 ]
        LcdSwitch,//键控开关
        LcdSwitchTips,//开启后，回顾键默认关闭[ 186 ]
        /// <summary>
        /// BlackColor, WhiteColor and GrayColor are separate from Black, White and Gray earlier in
        /// the list. Each has its own number.
        /// </summary>
        BlackColor,//黑色
        WhiteColor,//白色
        GrayColor,//灰色
        Figure,//画图
        Sensor,//感应
        Calibrate,//校准
        BeginCalibrate,//开始校准
        MouseMat,//垫子
        Surface,//桌子
        Rage,//不限
        Distance,//距离
        Lifted,//抬起
        Landing,//降落
        ReCalibrate,//重新校准
        InputName,//输入名称
        CalibrateReady,//开始校准前，请确保鼠标垫表面干净整洁。校准过程中，请不要移动鼠标垫或抬起鼠标。
        CalibratePrepare,//保持鼠标在始位置不动。
        CalibrateBegin,//请按照屏幕显示的路径拖动鼠标。
        CalibrateFinished,//传感器校准成功！可在当前校准的基础上继续校准，进一步提升性能。在驱动中，您可以保存和加载校准文件。
        CalibrateFail,//传感器校准失败，请刷新隐私设置，然后重试
        GlassMaterialTip,//超光滑玻璃类无效
        StartRecording,//开始录制
        RecordingPrepareing,//正在准备录制中
        StopRecording,//停止录制
        StopRecordingKey,//停止键
        RecordDelay,//录制延时
        FixDelay,//固定延时
        RandomDelay,//随机延时
        DelayRange,//延时范围
        RecordMouseCursor,//录制鼠标光标
        MacroList,//宏列表
        NewMacro,//新建宏
        InputMacroName,//输入宏名称
        CopySelectedItem,//复制选中项
        DeleteSeletedItem,//删除选中项
        ClearAllItems,//清除全部项
        LeftButton,//左键
        RightButton,//右键
        MiddleButton,//中键
        ForwardButton,//前进键
        BackwardButton,//后退键
        MouseMove,//鼠标移动
        MoveUpward,//向上
        MoveDownward,//向下
        MacroUnstoreTip,//编辑的功能尚未保存，是否进入其他界面?
        InsertEvents,//插入事件
        InsertBefore,//之前
        InsertAfter,//之后
        KeyboardEvent,//键盘事件
        MouseEvent,//鼠标事件
        CursorPosition,//光标位置
        ClearMacroConfirm,//此操作会清空所有宏操作，是否确认清空？
        DeleteMacroConfirm,//此操作会取消当前绑定的所有宏，是否确认删除宏？
        /// <summary>
        /// Bingding and Binding are two separate members. Removing either one shifts every member
        /// after it by one.
        /// </summary>
        Bingding,//绑定
        Item,//项
        MacroOverLengthTip,//已达限制个数，需删除不需要的宏。
        MacroDisable,//宏功能不可用
        MacroDataFullTip,//当前空间不足
        TextTemplateList,//文本模板列表
        Emoji,//Emoji,
        EmojiPanel,//Emoji表情面板
        WechatEmoji,//微信Emoji大全
        WechatEmojiTip,//双击可进行预览，再次双击进行切换。
        QQEmoji,//QQ表情
        QQEmojiTip,//双击可进行预览，再次双击进行切换。
        WeiboEmoji,//微博表情
        WeiboEmojiTip,//双击可进行预览，再次双击进行切换。
        CharacterMap,//字符映射表
        Send,//发送
        TextIsTooLong,//文本太长
        Binding,//绑定
        Length,//长度
        NewText,//新建文本
        InputTextNameTip,//请输入文本名称：
        DeleteTextConfirm,//您确定删除此文本吗？
        WhileClosing,//关闭时
        DoNotExit,//最小化到托盘
        ExitProgram,//退出程序
        Theme,//主题
        Dark,//暗黑
        Light,//明亮
        StartupAuto,//开机自启
        StartupMinimize,//开启自动运行小图标
        /// <summary>
        /// StartupMinimize and OpenMinimize share a comment but are two members with consecutive
        /// numbers.
        /// </summary>
        OpenMinimize,//开启自动运行小图标
        ResetAndUpdate,//重制&升级
        SoftwareUpdate,//软件升级
        FirmwareUpdate,//固件升级
        SoftwareVersion,//当前软件版本
        FirmwareVersion,//固件版本
        CheckUpdate,//检查更新
        Update,//升级
        NoUpdate,//无升级
        ComfirmReset,//确定要重置吗
        FirmwareUpdateTip,//当前无线不支持升级
        Notification,//通知
        NotificationTip,//当通知打开启用时，点击关闭该界面驱动程序仍将继续运行在后台，并使用通知提示您。...
        DpiChangedNotice,
        HighEnergyConsumptionNotice,//提示：使用高频率，会增加鼠标功耗
        SleepNotice,
        HighReportRateNotice,
        LowEnergyNotice,
        LongDistanceModeNotice,
        UpdateNotice,//版本更新提示
        WaitForSaveNotice,//等待保存提示
        HighEnergyConsumption,//高功耗
        HighReportRate,//高回报率
        LowEnergy,//低电量
        DoNotRemind,//不再提示
        RTTravelRangeNotice,//RT动态行程
        RTTravelRangeNoticeTips,//设置RT动态行成上限后部分按键设定的DKS失效
        OfficialWebsit,//官方网站
        OfficialWechat,//官方微信
        SinaWeibo,//新浪微博
        CopyrightWrangler,
        CopyrightLanbeRio,
        ManualSetPosition,//手动设置位置
        PickPosition,//拾取位置
        StartPickPosition,//开始拾取位置
        PickPositionTip,//|单击后在鼠标指针位置拾取坐标。开始拾取后 3 秒自动拾取
        UpdateNow,//现在更新
        UpdateConfirm,//更新确认
        DisconnectServer,//服务器连接失败，请检查当前网络状态
        NetworkUnavailable,//当前网络不可用，请设置后再请求更新:
        WirelessUpdateTip,//注意：无线状态无法更新！
        UnknownError,//发生未知错误:
        ErrorCode,//错误码：
        NoAccess,//访问请求出错，请联系客服
        JmFwSaveTip,//灵魔（LM）固件已升级，重启PC/更新PC客户端/重插USB线后会复原![ 83 ]
        InputInformationTip,//按照格式输入：%02d/%02d/%02d %02d:%02d:%02d93 uint8_t
        MaxBrightnessTip,//最大值亮度：RGB O.O.O
        MouseSleepTip,//鼠标进入睡眠状态模式
        KeyboardSleepTip,//键盘进入睡眠状态模式
        AppName,
        WranglerAppName,
        HyModeTips,//键盘模式支持说明（说明1.3.6.5.4）
        RecordNumber,//设备编号输入超限[ 17156 ]
        Per,
        LeftMove,//左移
        RightMove,//右移
        ForwardMove,//前进
        BackwardMove,//后退
        MoveDistance,//移动距离
        DPICalibration,//DPI校准
        StartRecord,//开始记录
        StopRecord,//停止记录
        ConnectStatus,//连接状态
        DisConnect,//未连接
        Offline,//离线
        MouseDisConnectTip,//驱动检测到鼠标离线是否连接供电线缆
        KeyboardDisConnectTip,//当前官方键鼠配件已离线，如果要开启屏幕特效，需要开启连接，请插拔电供线检查是否已经连接
        DPISensitivity,//DPI灵敏度
        Write,//写入
        MouseRecord,//鼠标电量，灯光效果，角度调节记录
        AngleAdjustment,//角度调节
        AdjustmentFunction,//调整功能
        AngleValue,//角度值
        Open,//开启
        VWheelForward,//纵向滚轮向前
        VWheelBackward,//纵向滚轮向后
        Scroll,//滚动
        XPos,//X轴正极
        YPos,//Y轴正极
        XNeg,//X轴负极
        YNeg,//Y轴负极
        AxisCalibration,//轴向校准
        /// <summary>
        /// CalibrationTips1 and CalibrationTips2 are consecutive, so CalibrationTips1 + 1 is
        /// CalibrationTips2.
        /// </summary>
        CalibrationTips1,//1.垂直握持鼠标
        CalibrationTips2,//2.将鼠标水平放置
        StartCalibration,//开始校准
        SaveCalibration,//保存校准
        //角度校准说明
        Calibration_ImgTips0,//将鼠标垂直握持放在座椅扶手上
        Calibration_ImgTips1,//保持图上所示握持姿势，并操作鼠标使鼠标以水平方向移动：
        Calibration_ImgTips1_1,//在30秒内，操作鼠标从屏幕右方（或下方）水平移为出屏
        Calibration_ImgTips2,//保持鼠标在扶手上方区域内稳定放置
        Calibration_ImgTips2_1,//将鼠标放在平整桌面上，保持静止稳定，不要摇晃鼠标
        Calibration_Error_Tips0,//未检测鼠标移动
        Calibration_Error_Tips1,//滚轮横向滚动方向错误
        Calibration_Error_Tips2,//滚轮纵向滚动方向错误
        Calibration_Error_Tips3,//鼠标移动方向错误
        Calibration_SaveTips,//是否支持保存校准结果
        Office,//办公
        SupperEsport,//电竞
        EngineSpeed,//转速-响应速度
        OfficeModeTips,//高回报率无光下高待机可达到1000小时
        GameModeTips,//保持开启性能办公模式，APEX 续航时间约为 >45 hr*。
        SupperEsportTips,//响应追踪速度降低，可续航约 15hr。
        OfficeModeDesc,//轻松、无声的点击您的操作，行走9w次仅消耗1%的电量,保证长续航。
        GameModeDesc,//体验超静音连点的同时，为您的游戏电竞操作提供可靠连接。
        SupperEsportDesc,//追踪响应速度>125万次/秒，适配各质感鼠标垫，在低响应情况下，依然为您带来稳定专业的体验。
        AxisTypeSetting,//优化轴体类型设置
        AxisTypeSettingTips,//设置后需要断开电源重插数据线生效
        /// <summary>
        /// WCW through ZYCZ are ten consecutive members. WCW + 9 is ZYCZ.
        /// </summary>
        WCW,//WCW - 旺
        CYZ_PRO,//CYZ-PRO - 财
        HY_BRCZ,//HY-BRCZ - 齐
        WCW_RGB,//WCW-RGB - 财神
        WCW_TW,//WCW-TW - 全息
        CYZ_MAX,//CYZ-MAX - 磁轴
        CYZ_Gaming,//CYZ-Gaming - 财源
        HY_HLCZ,//HY-HLCZ - 旺财
        FRCZ,//FRCZ - 欧电
        ZYCZ,//ZYCZ - 橙蓝
        SetMixedNotification,//您已设置麦轴与磁轴轴体选择，是否确认开启麦轴？
        LcdBrightnessDown,//亮度降低
        LcdBrightnessUp,// 亮度提升
        LcdOperateLeft, //左旋
        LcdOperateRight, //右旋
        LcdOperateUp, //上拨
        LcdOperateDown, //下拨
        LcdOperateTure, //按下旋钮
        LcdCountOutofLimit,// 素材数量超过上限，无法上传
        JmSOCDTips,//激活SOCD后，WASD四个按键下发即为最后一次按下的方向
        /// <summary>
        /// MapleStoryGameMode is the last member, so it has the highest number. A new key appended
        /// after it leaves every existing number unchanged.
        /// </summary>
        MapleStoryGameMode,//彩虹岛
    };
}
