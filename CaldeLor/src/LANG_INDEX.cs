/*
 * Declares LANG_INDEX, a set of named keys for text, with each trailing comment giving the Chinese
 * text that a key stands for. Only None has an explicit value. Every other member takes the
 * previous value plus one, so its number depends purely on its position in the list. The members
 * fall into loose groups by topic. The starred heading lines inside the list are comments and play
 * no part in the numbering.
 */
namespace CaldeLor
{
    /// <summary>
    /// The underlying type is the default int, and there is no Flags attribute, so each member is a
    /// single choice and not a bit mask. Values run from -1 upward with no gaps and no duplicates,
    /// because no member after None has an initializer.
    /// </summary>
    public enum LANG_INDEX
    {
        /// <summary>
        /// Setting None to -1 is what makes Language, the first real key, come out as 0. Changing
        /// this initializer would shift every member below it by the same amount.
        /// </summary>
        None = -1,                            //空.
        /// <summary>
        /// Worked numbering: Language is 0, Sonftware 1, Settings 2, General 3 and Reset_Update 4.
        /// The count goes on one per member down the list, and the appended block continues
        /// straight on from SleepTime.
        /// </summary>
        Language,                               //语言.
        Sonftware,                              //软件.
        Settings,                               //设置.
        General,                                //常规.
        Reset_Update,                           //重置/更新.
        /// <summary>
        /// Lanuch, like Sonftware, Aboout_Us, No_Updte, Comfirm_Reset and Improt, is the identifier
        /// itself. Renaming one keeps its number but changes what ToString returns and what
        /// Enum.Parse accepts, so any lookup by name would stop matching.
        /// </summary>
        Lanuch,                                 //启动 
        Startup_Auto,                           //启动时自动运行
        Startup_Minimize,                       //启动时最小化到系统托盘
        About,                                  //关于
        Aboout_Us,                              //关于我们  
        Software_Close,                         //软件关闭
        Not_Exit,                               //后台运行
        Exit_Program,                           //退出程序
        Exit,                                   //退出
        Theme,                                  //主题
        Light,                                  //亮色
        Dark,                                   //暗色
        Software_Update,                        //软件更新
        Firmware_Update,                        //固件更新
        Software_Version,                       //软件版本
        Firmware_Version,                       //固件版本
        Check_Update,                           //检查更新
        Reset,                                  //重置
        Update,                                 //更新
        No_Updte,                               //最新软件
        Comfirm_Reset,                          //确认重置？
        Official_Website,                       //官方网站
        Official_Wechat,                        //官方微信
        Sina_Weibo,                             //新浪微博
        Copyright,                              //版权所有
        /// <summary>
        /// OK and Cancel are separate members from B_OK and B_CANCEL in the appended block, even
        /// though their texts are alike. The two pairs carry different numbers and cannot stand in
        /// for each other.
        /// </summary>
        OK,                                     //确认
        Cancel,                                 //取消
        Connection_Wired,                       //有线连接
        Connection_Wireless,                    //无线连接
        Connection_Bluetooth,                   //蓝牙连接
        Profile,                                //配置
        Profiles,                               //配置列表
        Add,                                    //添加
        Save,                                   //保存
        Text_Manager,									    // "文本管理"
        Text_List,										    // "文本列表"
        Emoji,											    // "表情"
        Character_Map,									    // "字符"
        New_Text,										    // "新建文本"
        Input_Text_Name,									// "输入文本名称"
        Rename,											    // "重命名"
        Delete,							                    // "删除"
        Input_Information,								    // "输入信息"
        Macro,							                    // "宏"
        Macro_Manager,									    // "宏管理"
        Macro_List,							                // "宏列表"
        New_Macro,										    // "新建宏"
        Undo,							                    // "撤销"
        Redo,							                    // "重做"
        Improt,							                    // "导入"
        Export,							                    // "导出"
        Successed,						                    // "成功"
        Failed,							                    // "失败"
        Input_Macro_Name,								    // "输入宏名称"
        Copy_Selected_Item,								    // "复制选中项"
        Reload,							                    // "重新加载"
        Delete_Seleted_Item,								// "删除选中项"
        Clear_All_Items,									// "清空所有录制项"
        Start_Recording,									// "开始录制"
        Recording_Prepareing,								// "正在准备录制..."
        Stop_Recording,									    // "停止录制"
        Stop_Recording_Key,								    // "停止录制快捷键"
        Record_Delay,									    // "录制延迟"
        Fix_Delay,						                    // "固定延迟"
        Random_Delay,					                    // "随机延迟"
        Delay_Range,					                    // "延迟范围"
        Record_Mouse_Cursor,								// "录制鼠标位置"
        Insert_Events,					                    // "插入事件"
        Insert_Before,					                    // "在前面插入"
        Insert_After,					                    // "在后面插入"
        Keyboard_Event,					                    // "键盘事件"
        Mouse_Event,					                    // "鼠标事件"
        Cursor_Position,								    // "光标位置"
        Delay,							                    // "延迟"
        Clear_Macro_Confirm,				                // "确认清空当前宏的所有事件吗？",
        Delete_Macro_Confirm,			                    // "确认要删除当前选择宏文件吗？",
        Delete_Text_Confirm,								// "确认要删除当前选中的文本吗？",
        /// <summary>
        /// MS and Millisecond are separate keys with separate numbers, one for each of their two
        /// trailing texts.
        /// </summary>
        MS,								                    // "ms",
        Millisecond,						                // "毫秒",
        Insert,							                    // "插入",
        Move_Upward,						                // "上移",
        Move_Downward,					                    // "下移",
        Mouse,							                    // "鼠标",
        Keyboard,						                    // "键盘",
        Left_Button,						                // "左键",
        Right_Button,					                    // "右键",
        Middle_Button,					                    // "中键",
        Forward_Button,					                    // "前进",
        Backward_Button,					                // "后退",
        Scroll_Up,						                    // "滚轮上滚",
        Scroll_Down,						                // "滚轮下滚",
        Scroll_Left,						                // "滚轮左滚",
        Scroll_Right,					                    // "滚轮右滚",
        Left_Button_Click,				                    // "左键单击",
        Right_Button_Click,				                    // "右键单击",
        Middle_Button_Click,				                // "中键单击",
        Forward_Button_Click,			                    // "前进键单击",
        Backward_Button_Click,			                    // "后退键单击",
        Mouse_Move,						                    // "鼠标移动",
        /// <summary>
        /// Close here and OFF in the lighting group carry the same trailing text but are distinct
        /// members. Removing either one would renumber every member that follows it.
        /// </summary>
        Close,							                    // "关闭",
        Minimize,						                    // "最小化",
        Maximize,						                    // "最大化",
        Select_Program,					                    // "选择程序",
        Browse,							                    // "浏览",
        Program_Name,					                    // "程序名",
        Program_Path,					                    // "程序路径",
        Enable_XY,						                    // "启用XY",
        /// <summary>
        /// DPI_Stages and DPI_Stage are adjacent members whose names differ only in the final s.
        /// DPI_Stage is DPI_Stages + 1, and Stage further on is a third, unrelated value.
        /// </summary>
        DPI_Stages,						                    // "DPI档位",
        DPI_Stage,						                    // "DPI模式",
        Stage,							                    // "模式",
        Tracking_Distance,				                    // "追踪距离",
        /// <summary>
        /// High and Low, and later Fast and Slow, repeat the same trailing texts with distinct
        /// values, as do 高 and 低 in the appended block. Pick a member by its name, not by the text
        /// in its comment.
        /// </summary>
        High,							                    // "高",
        Low,							                    // "低",
        Polling_Rate,					                    // "回报率",
        Mouse_Properties,				                    // "鼠标属性",
        Open_Mouse_Properties,			                    // "打开鼠标属性",
        Default,						                    // "默认",
        Custom,							                    // "自定义",
        Lighting_Mode,					                    // "灯光模式",
        OFF,							                    // "关闭",
        Static,							                    // "静止",
        Breathing,						                    // "呼吸",
        Neon,							                    // "变幻",
        Reactive,						                    // "反应",
        Wave,							                    // "波浪",
        Raindrop,						                    // "雨滴",
        Gather,							                    // "聚集",
        Ripple,							                    // "水波",
        Running_Light,					                    // "流转",
        Diffusion,						                    // "绽放",
        Starlit,						                    // "星光",
        Heatup,							                    // "火焰",
        /// <summary>
        /// CustomFrame1 to CustomFrame5 are consecutive, so CustomFrame1 + k gives frame k + 1 for
        /// k from 0 to 4. For example, CustomFrame1 + 2 is CustomFrame3. Inserting a member between
        /// them would break that arithmetic.
        /// </summary>
        CustomFrame1,					                    // "自定义帧1",
        CustomFrame2,					                    // "自定义帧2",
        CustomFrame3,					                    // "自定义帧3",
        CustomFrame4,					                    // "自定义帧4",
        CustomFrame5,					                    // "自定义帧5",
        Streaming_Fream,					                // "自定义串流",
        Lap,							                    // "轮播",
        Audio_Visualizer,				                    // "音频律动",
        Environment_Aware,				                    // "环境感知",
        Advanced_Options,				                    // "高级选项",
        Brightness,						                    // "亮度",
        Speed,							                    // "速度",
        Direction,						                    // "方向",
        Slow,							                    // "低",
        Normal,							                    // "中",
        Fast,							                    // "高",
        Synchro,						                    // "同步",
        Synchro_Lighting,				                    // "同步灯光",
        Top_View,						                    // "俯视",
        Side_View,						                    // "侧视",
        Color_Option,					                    // "颜色选项",
        Random_Color,					                    // "随机颜色",
        Custom_Color,					                    // "自定义颜色",
        Color_Mode,						                    // "颜色模式",
        Background_Synchro,				                    // "背景同步",
        Light_Tips,						                    // "同步帧效提示",
        /// <summary>
        /// The page members from Home_Page to Calibrate_Page form a run of seven consecutive
        /// values. Macro_Page and DPI_Page share their trailing text with Macro and DPI_Setting,
        /// yet each remains its own key.
        /// </summary>
        Home_Page,						                    // "主页",
        Function_Page,					                    // "功能设置",
        DPI_Page,						                    // "DPI 设置",
        LED_Page,						                    // "灯光设置",
        Macro_Page,						                    // "宏",
        Text_Page,						                    // "文本",
        Calibrate_Page,					                    // "校准",
        Standard_Mode,					                    // "标准模式",
        Fn_Mode,						                    // "Fn模式",
        Button_Setting,					                    // "鼠标按键设置",
        Key_Setting,					                    // "键盘按键设置",
        Fn_Tips,						                    // "快捷键(Fn)",
        Function_Tips,					                    // "功能指派",
        Assignment,						                    // "指派",
        Copy,							                    // "指派功能与标准模式相同",
        On_Board_Profile,				                    // "板载配置",
        Link_APP,						                    // "连接软件",
        Un_Link,						                    // "未连接软件",
        To_On_Board,					                    // "保存到硬件",
        No_On_Board,					                    // "软件同步",
        Input_Profile_Name,				                    // "输入配置名称",
        Export_Succeed,					                    // "导出成功！",
        Replace_Profile_Confirm,			                // "是否替换当前配置？",
        New_Profile,				                        // "新建配置",
        Delete_Profile_Confirm,				                // "是否删除选择的配置？",
        New_Copy,						                    // "新建复制",
        No_Profile_To_Delete,				                // "没有配置可以删除",
        /// <summary>
        /// All_Buttons and All_Keys, and likewise Custom_Buttons and Custom_Keys, come in pairs
        /// with identical trailing text. Each member of a pair has its own value, one apart.
        /// </summary>
        All_Buttons,						                // "全部按键",
        All_Keys,						                    // "全部按键",
        Custom_Buttons,					                    // "自定义按键",
        Custom_Keys,					                    // "自定义按键",
        Keyboard_Function,				                    // "键盘功能",
        Mouse_Function,					                    // "鼠标功能",
        DPI_Setting,						                // "DPI 设置",
        Switch_Lighting,				                    // "灯光效果",
        Switch_Profile,					                    // "自定义配置",
        Multimedia,						                    // "多媒体",
        Windows_Shortcut,				                    // "Windows快捷键",
        Disable,						                    // "屏蔽",
        FN_Button,						                    // "Fn按键",
        FN_Extern_Button,				                    // "Fn拓展按键",
        Lanuch_Program,					                    // "启动程序",
        Text_Function,					                    // "文字功能",
        Keys_Recording,					                    // "录制键盘",
        Letters_Numbers,					                // "字母/数字",
        Function,						                    // "功能键",
        NumberKeyPad,					                    // "小键盘",
        ControlKey,						                    // "控制键",
        AssistanceKey,					                    // "辅助键",
        Symbol,							                    // "符号",
        Super_Repeat,					                    // "超级连击",
        /// <summary>
        /// The trailing text of Repeate_Tips mentions a number of milliseconds, but the enum stores
        /// no such figure. The member is simply the next integer after Super_Repeat.
        /// </summary>
        Repeate_Tips,					                    // "推荐14ms",
        Repeate_Speed,					                    // "连击速度",	
        Double_Click,					                    // "双击",
        Cursor_Move_Up,					                    // "光标上移",
        Cursor_Move_Down,				                    // "光标下移",
        Cursor_Move_Left,				                    // "光标左移",
        Cursor_Move_Right,				                    // "光标右移",
        Open_Website,					                    // "打开网页",
        Volume_Up,						                    // "音量增加",
        Volume_Down,					                    // "音量减小",
        Mute,							                    // "静音",
        MIC_Volume_Up,					                    // "话筒音量增加",
        MIC_Volume_Down,					                // "话筒音量减小",
        MIC_Mute,						                    // "话筒静音",
        Play_Pause,						                    // "播放/暂停",
        Stop,							                    // "停止",
        Previous_Track,					                    // "上一首",
        Next_Track,						                    // "下一首",
        Screen_Brightness_Up,			                    // "屏幕亮度增加",
        Screen_Brightness_Down,			                    // "屏幕亮度减小",
        Profile_Switch_Mode,				                // "配置切换",
        Next_Profile,					                    // "下一个配置",
        Previous_Profile,				                    // "上一个配置",
        Next_Profile_Loop,				                    // "下一个配置循环",
        Previous_Profile_Loop,			                    // "上一个配置循环",
        Designated_Profile,				                    // "指定配置",
        Designated_Profile_Tips,			                    // “指定配置",
        Profile_Already_Delete,			                    // "已删除",
        /// <summary>
        /// DPI_Switch_Mode and the stage keys after it run consecutively. DPI_Settings here is a
        /// different member from DPI_Setting earlier, even though the two names differ only in a
        /// final s.
        /// </summary>
        DPI_Switch_Mode,					                // "DPI切换",
        Sniper,							                    // "直接切换",
        DPI_Stage_Cycle_Up,				                    // "切档循环+ ",
        DPI_Stage_Cycle_Down,			                    // "切档循环-",
        DPI_Stage_Up,					                    // "DPI档位+",
        DPI_Stage_Down,					                    // "DPI档位-",
        DPI_Clutch,						                    // "DPI离合",
        DPI_Settings,					                    // "DPI设置",
        Sensitivity,						                // "灵敏度",
        Options,						                    // "选项",
        Playback,						                    // "播放功能",
        Play_While_Pressed,				                    // "长按时播放",
        Toggle_Play,					                    // "开关播放",
        Step_Play,						                    // "单步播放",
        Macro_Settings,					                    // "宏设置",
        Mode,							                    // "模式",
        Diameter,						                    // "直径",
        Opacity,						                    // "不透明度",
        Long_Pressed,					                    // "长按时显示",
        Switch_By_Pressed,				                    // "按键可切换",
        Edit_Operation,					                    // "编辑操作",
        Advance_Office,					                    // "高级办公",
        Window_Operation,				                    // "窗口操作",
        System_Manage,					                    // "系统管理",
        System_Assist,					                    // "系统助手",
        Virtual_Desktop,					                // "虚拟桌面",
        Others,							                    // "其他操作",
        Cut,							                    // "剪贴",
        Paste,							                    // "粘贴",
        Print,							                    // "打印",
        Select_All,						                    // "全选",
        Search,							                    // "搜索",
        Screen_Projection,				                    // "投屏",
        Zoom_In,						                    // "放大",
        Zoom_Out,						                    // "缩小",
        Windows_Screenshot,				                    // "截图",
        Emoji_Panel,						                // "Emoji表情面板",        
        Voice_Input,						                // "语音输入",        
        WWW,							                    // "主页面",
        My_Computer,					                    // "资源管理器",
        Run,							                    // "运行",
        Show_Desktop,					                    // "最小化窗口",
        Temporary_Desktop,				                    // "临时桌面",
        Multitask_Window_Switch,			                // "多任务窗口",
        Close_Window,					                    // "关闭窗口",
        Lock_PC,						                    // "锁定计算机",
        Task_Manager,					                    // "任务管理器",
        System_Sleep,					                    // "系统睡眠",
        Quick_Toolbar,					                    // "快捷工具栏",
        On_Screen_Keyboard,				                    // "屏幕键盘",
        Magnifier,						                    // "放大镜",
        Gamming_Toolbar,					                    // "游戏工具栏",
        Focusing,						                    // "聚焦",
        Create_Virtual_Desktop,			                    // "新建桌面",
        Virtual_Desktop_View_Left,		                    // "移动到左侧桌面",
        Virtual_Desktop_View_Right,		                    // "移动到右侧桌面",
        Close_Virtual_Desktop,			                    // "关闭桌面",
        Browse_Virtual_Desktop,			                    // "桌面视图",
        Close_Open_Monitor,				                    // "关闭显示设备",
        Timing_Shutdown,					                // "倒计时关机",
        Topping_Or_Cancel,				                    // "置顶/取消置顶",
        Bottom_Button,					                    // "底部按键",
        Virtual_Cursor_Left,				                // "抓手左移",
        Virtual_Cursor_Right,			                    // "抓手右移",
        Virtual_Cursor_Up,				                    // "抓手上移",
        Virtual_Cursor_Down,				                // "抓手下移",
        Designated_Profile_Dos_Not_Exsit,	                // "指定配置不存在"
        Mouse_Click_Continuously,		                    // "连续点击"
        /// <summary>
        /// Vertical_Scroll_Wheel and Horizontal_Scroll_Wheel share their trailing texts with
        /// Wheel_V_Mode and Wheel_H_Mode further down. Cursor_Gesture_Mode likewise shares its text
        /// with Gesture_Mode. Each of these pairs holds two distinct numbers.
        /// </summary>
        Vertical_Scroll_Wheel,			                    // "垂直滚动"
        Horizontal_Scroll_Wheel,			                    // "水平滚动"
        Scroll_Continuously,				                // "连续滚动"
        Cursor_Move_Continuously,		                    // "连续移动"
        Cursor_Move_Up_Continuously,		                // "连续上移"
        Cursor_Move_Down_Continuously,	                    // "连续下移"
        Cursor_Move_Left_Continuously,	                    // "连续左移"
        Cursor_Move_Right_Continuously,	                    // "连续右移"
        Cursor_Line_Mode,				                    // "线性模式"
        Cursor_Gesture_Mode,				                // "手势模式"
        Cursor_Wheel_Mode,				                    // "滚轮模式"
        Power_Manage,					                    // "电源管理"
        Key_Pressed_Continuously,		                    // "长按连续"
        Run_Macro,						                    // "编辑录制"
        Swith_Profile_To,				                    // "切换配置至"
        Next_Led_Effect,					                // "下一个灯光效果"
        Previous_Led_Effect,				                // "上一个灯光效果"
        Switch_To,						                    // "切换至"
        Bluetooth_Pairing,				                    // "长按3秒以进入蓝牙配对模式"
        Wireless_Pairing,				                    // "短按两次以进入无线配对模式"
        Unknow_Function,					                // "未知功能"
        Driver_Program,					                    // "驱动程序"
        Minimize_To_Tray,                		            // "最小化到托盘"
        Key_Is_Not_Editable,             		            // "此按键为系统控制键，无法自定义"
        Sensor_Fn_Mode,                                     // "传感器模式 Fn"
        Sensor_Line_Mode,                                   // "传感器模式 线性"
        Wheel_VH_Mode,                                      // "滚轮模式 垂直水平"
        Gesture_Mode,                                       // "手势模式"
        Wheel_V_Mode,                                       // "垂直滚动"
        Wheel_H_Mode,                                       // "水平滚动"
        Show_Button_Function,                               // "鼠标宏功能"
        Show_Gesture_Function,                              // "手势宏功能"
        /// <summary>
        /// From BatteryWarning down, the trailing comments drop the quotes. This change of style
        /// marks nothing in the code, and the numbering runs on unbroken.
        /// </summary>
        BatteryWarning,                                     //电量不足
        Send,                                               //发送

        //************文字功能**************
        Text_Too_Long,                                      //文本长度限制(文字长度不可超过160)
        /// <summary>
        /// The starred section lines around here are comments only. Text_Too_Long, Bingding, Item
        /// and Length take the next values in sequence like any other member, and a heading neither
        /// resets nor skips a number.
        /// </summary>
        WechatEmoji,                                        //微信表情
        /// <summary>
        /// Each Tip member directly follows its emoji member, so WechatEmojiTip is WechatEmoji + 1,
        /// QQEmojiTip is QQEmoji + 1 and WeiboEmojiTip is WeiboEmoji + 1. This holds only as long
        /// as nothing is inserted inside a pair.
        /// </summary>
        WechatEmojiTip,                                     //用于微信聊天表情功能(全键盘微信专用）
        QQEmoji,                                            //QQ表情
        QQEmojiTip,                                         //用于QQ聊天表情功能(全键盘QQ专用）
        WeiboEmoji,                                         //微博表情
        WeiboEmojiTip,                                      //用于新浪微博聊天表情功能(全键盘微博专用）
        //************DPI***************
        Bingding,                                           //绑定
        //************灯光功能**************
        Item,                                               //项目
        //************宏功能**************
        Length,                                             //长度
        /// <summary>
        /// Email and the members after it sit under the macro heading only by position. The
        /// headings do not group values in any way the compiler sees.
        /// </summary>
        Email,                                              //邮箱
        Calculator,                                         //计算器
        No_Function,                                        //无功能
        Switch_Program_Window,                              //切换程序窗口
        Macro_OverLength_Tips,                              //宏文件超出最大长度
        Saving,                                             //保存中
        Reseting,                                           //重置中
        BrightnessCycleUp,                                  //亮度循环+
        FactoryReset,                                       //恢复出厂
        WinMacSwitch,                                       //Win/Mac切换         
        ShowBatteryLevel,                                   //显示电池电量
        Dial,                                               //旋钮  
        DialRotation,                                       //旋钮旋转
        DialButton,                                         //旋钮按键
        DeviceChange,                                       //设备切换
        No_Device,                                          //无设备
        Wireless_Update_Tips,                               //无线固件升级说明
        LightingSpeedSwitching,                             //灯光速度循环切换  
        LightingSpeedUp,                                    //灯光速度+ 
        LightingSpeedDown,                                  //灯光速度-  
        LockWin,                                            //锁定Win键  
        UnlockWin,                                          //解锁Win键  
        Receiver,                                           //接收器  
        /// <summary>
        /// SleepTime is the last member of the main list. The appended block starts right after it,
        /// so B_CANCEL is SleepTime + 1 and B_OK is SleepTime + 2.
        /// </summary>
        SleepTime,                                          //休眠时间  
        // Keys that the older CaldeLor pages use, appended after SleepTime so that no value above moves.
        B_CANCEL,
        /// <summary>
        /// The appended names are in ordinal character order: the uppercase-led names first, then
        /// the underscore-led names, then the Chinese names by code point. A new key placed at its
        /// sorted spot inside this block would shift every member after it, while adding it after
        /// 鼠标属性面板 keeps all existing values.
        /// </summary>
        B_OK,
        HelpChannelReset,
        /// <summary>
        /// L_EMOJI_FORMAT, L_EMOJI_TIP and their QQ and WEIBO forms are distinct from WechatEmoji,
        /// QQEmoji, WeiboEmoji and their Tip members. They have different numbers, so one set
        /// cannot be used in place of the other.
        /// </summary>
        L_EMOJI_FORMAT,
        L_EMOJI_QQ_FORMAT,
        L_EMOJI_QQ_TIP,
        L_EMOJI_TIP,
        L_EMOJI_WEIBO_FORMAT,
        L_EMOJI_WEIBO_TIP,
        MACRO_11,
        /// <summary>
        /// STR_ABOUT, STR_SETTINGS and STR_SETTINGS_GENERAL are separate members from About,
        /// Settings and General. A lookup by one name or value will not find the other.
        /// </summary>
        STR_ABOUT,
        STR_SETTINGS,
        STR_SETTINGS_GENERAL,
        STR_SETTINGS_UPDATE,
        STR_TOOLTIP_BUTTON_CLOSE,
        Turbo,
        /// <summary>
        /// XY指标 mixes Latin and Chinese letters. C# accepts any Unicode letter in an identifier, so
        /// this name and the Chinese-only names below compile as ordinary members.
        /// </summary>
        XY指标,
        /// <summary>
        /// A C# identifier cannot begin with a digit, which is why _30_OK, _64_Countdown_Title and
        /// _66_Countdown_Stop start with an underscore. The digits are only part of the name and do
        /// not set the member's value.
        /// </summary>
        _30_OK,
        _64_Countdown_Title,
        _66_Countdown_Stop,
        /// <summary>
        /// 低 and 高 are distinct from Low and High, whose trailing texts match these names. Each of
        /// the four members has its own number.
        /// </summary>
        低,
        回报率,
        打开,
        抬升,
        级别数,
        自定义,
        配置选择,
        阶段,
        高,
        默认,
        /// <summary>
        /// The comma after this last member is legal C#, so a new key can go on the next line
        /// without editing this one.
        /// </summary>
        鼠标属性面板,

    }
}
