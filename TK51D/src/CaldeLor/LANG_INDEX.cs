/*
 * Numbers the program's interface text entries, from general settings through macro, lighting, DPI
 * and key-assignment labels to status prompts. Only None has an initializer, so every other member
 * is one more than the member above it, which makes Language 0. The trailing markers give the
 * value at every tenth member, and from 330 on they give the value at each member.
 */
namespace CaldeLor
{
    public enum LANG_INDEX
    {
        /// <summary>
        /// A sentinel below the range of every other member. Because it is -1, the next member,
        /// which has no initializer, gets -1 + 1 = 0.
        /// </summary>
        None = -1,
        Language,// --0--
        /// <summary>
        /// Values depend on position, not spelling. Renaming a member keeps its value, but
        /// inserting or removing one shifts every later member by one and makes the trailing
        /// markers wrong.
        /// </summary>
        Sonftware,
        Settings,
        General,
        Reset_Update,
        Lanuch,
        Startup_Auto,
        Startup_Minimize,
        About,
        /// <summary>
        /// Language through Aboout_Us take the ten values 0 to 9, so About is 8.
        /// </summary>
        Aboout_Us,//--9--
        Software_Close,
        Not_Exit,
        Exit_Program,
        Exit,
        Theme,
        Light,
        Dark,
        Software_Update,
        Firmware_Update,
        Software_Version,//--19--
        Firmware_Version,
        Check_Update,
        Reset,
        Update,
        No_Updte,
        Comfirm_Reset,
        Official_Website,
        Official_Wechat,
        Sina_Weibo,
        Copyright,//--29--
        OK,
        Cancel,
        Connection_Wired,
        Connection_Wireless,
        Connection_Bluetooth,
        Profile,
        Profiles,
        Add,
        Save,
        /// <summary>
        /// Connection_Wired through Save fill 32 to 38, which puts Text_Manager at 39.
        /// </summary>
        Text_Manager,//--39--
        Text_List,
        Emoji,
        Character_Map,
        New_Text,
        Input_Text_Name,
        Rename,
        Delete,
        Input_Information,
        Macro,
        Macro_Manager,//--49--
        Macro_List,
        New_Macro,
        Undo,
        Redo,
        Improt,
        Export,
        Successed,
        Failed,
        Input_Macro_Name,
        Copy_Selected_Item,//--59--
        Reload,
        Delete_Seleted_Item,
        Clear_All_Items,
        Start_Recording,
        Recording_Prepareing,
        Stop_Recording,
        Stop_Recording_Key,
        Record_Delay,
        Fix_Delay,
        Random_Delay,//--69--
        Delay_Range,
        Record_Mouse_Cursor,
        Insert_Events,
        Insert_Before,
        Insert_After,
        Keyboard_Event,
        Mouse_Event,
        Cursor_Position,
        Delay,
        Clear_Macro_Confirm,//--79--
        Delete_Macro_Confirm,
        Delete_Text_Confirm,
        MS,
        Millisecond,
        Insert,
        Move_Upward,
        Move_Downward,
        Mouse,
        Keyboard,
        Left_Button,//--89--
        Right_Button,
        Middle_Button,
        Forward_Button,
        Backward_Button,
        Scroll_Up,
        Scroll_Down,
        Scroll_Left,
        Scroll_Right,
        Left_Button_Click,
        Right_Button_Click,//--99--
        Middle_Button_Click,
        Forward_Button_Click,
        Backward_Button_Click,
        Mouse_Move,
        Close,
        Minimize,
        Maximize,
        Select_Program,
        Browse,
        Program_Name,//--109--
        Program_Path,
        Enable_XY,
        DPI_Stages,
        /// <summary>
        /// DPI_Stage and Stage are separate members with their own values, just as DPI_Setting and
        /// DPI_Settings are further down.
        /// </summary>
        DPI_Stage,
        Stage,
        Tracking_Distance,
        High,
        Low,
        Polling_Rate,
        Mouse_Properties,//--119--
        Open_Mouse_Properties,
        Default,
        Custom,
        Lighting_Mode,
        OFF,
        Static,
        Breathing,
        Neon,
        Reactive,
        Wave,//--129--
        Raindrop,
        Gather,
        Ripple,
        Running_Light,
        Diffusion,
        Starlit,
        Heatup,
        CustomFrame1,
        CustomFrame2,
        CustomFrame3,//--139--
        CustomFrame4,
        CustomFrame5,
        Streaming_Fream,
        Lap,
        Audio_Visualizer,
        Environment_Aware,
        Advanced_Options,
        Brightness,
        Speed,
        Direction,//--149--
        Slow,
        Normal,
        Fast,
        Synchro,
        Synchro_Lighting,
        Top_View,
        Side_View,
        Color_Option,
        Random_Color,
        Custom_Color,//--159--
        Color_Mode,
        Background_Synchro,
        Light_Tips,
        Home_Page,
        Function_Page,
        DPI_Page,
        LED_Page,
        Macro_Page,
        Text_Page,
        /// <summary>
        /// Home_Page through Calibrate_Page are seven consecutive values, 163 to 169.
        /// </summary>
        Calibrate_Page,//--169--
        Standard_Mode,
        Fn_Mode,
        Button_Setting,
        Key_Setting,
        Fn_Tips,
        Function_Tips,
        Assignment,
        Copy,
        On_Board_Profile,
        Link_APP,//--179--
        Un_Link,
        To_On_Board,
        No_On_Board,
        Input_Profile_Name,
        Export_Succeed,
        Replace_Profile_Confirm,
        New_Profile,
        Delete_Profile_Confirm,
        New_Copy,
        No_Profile_To_Delete,//--189--
        All_Buttons,
        All_Keys,
        Custom_Buttons,
        Custom_Keys,
        Keyboard_Function,
        Mouse_Function,
        /// <summary>
        /// DPI_Setting is 196 and DPI_Settings is 249, so the two close names stand for different
        /// entries.
        /// </summary>
        DPI_Setting,
        Switch_Lighting,
        Switch_Profile,
        Multimedia,//--199--
        Windows_Shortcut,
        Disable,
        FN_Button,
        FN_Extern_Button,
        Lanuch_Program,
        Text_Function,
        Keys_Recording,
        Letters_Numbers,
        Function,
        NumberKeyPad,//--209--
        ControlKey,
        AssistanceKey,
        Symbol,
        Super_Repeat,
        Repeate_Tips,
        Repeate_Speed,
        Double_Click,
        Cursor_Move_Up,
        Cursor_Move_Down,
        Cursor_Move_Left,//--219--
        Cursor_Move_Right,
        Open_Website,
        Volume_Up,
        Volume_Down,
        Mute,
        MIC_Volume_Up,
        MIC_Volume_Down,
        MIC_Mute,
        Play_Pause,
        Stop,//--229--
        Previous_Track,
        Next_Track,
        Screen_Brightness_Up,
        Screen_Brightness_Down,
        Profile_Switch_Mode,
        Next_Profile,
        Previous_Profile,
        Next_Profile_Loop,
        Previous_Profile_Loop,
        Designated_Profile,//--239--
        Designated_Profile_Tips,
        Profile_Already_Delete,
        DPI_Switch_Mode,
        Sniper,
        DPI_Stage_Cycle_Up,
        DPI_Stage_Cycle_Down,
        DPI_Stage_Up,
        DPI_Stage_Down,
        DPI_Clutch,
        /// <summary>
        /// DPI_Switch_Mode through DPI_Clutch take 242 to 248, which leaves DPI_Settings at 249.
        /// </summary>
        DPI_Settings,//--249--
        Sensitivity,
        Options,
        Playback,
        Play_While_Pressed,
        Toggle_Play,
        Step_Play,
        Macro_Settings,
        Mode,
        Diameter,
        Opacity,//--259--
        Long_Pressed,
        Switch_By_Pressed,
        Edit_Operation,
        Advance_Office,
        Window_Operation,
        System_Manage,
        System_Assist,
        Virtual_Desktop,
        Others,
        Cut,//--269--
        Paste,
        Print,
        Select_All,
        Search,
        Screen_Projection,
        Zoom_In,
        Zoom_Out,
        Windows_Screenshot,
        Emoji_Panel,
        Voice_Input,//--279--
        WWW,
        My_Computer,
        Run,
        Show_Desktop,
        Temporary_Desktop,
        Multitask_Window_Switch,
        Close_Window,
        Lock_PC,
        Task_Manager,
        System_Sleep,//--289--
        Quick_Toolbar,
        On_Screen_Keyboard,
        Magnifier,
        Gamming_Toolbar,
        Focusing,
        Create_Virtual_Desktop,
        Virtual_Desktop_View_Left,
        Virtual_Desktop_View_Right,
        Close_Virtual_Desktop,
        Browse_Virtual_Desktop,//--299--
        Close_Open_Monitor,
        Timing_Shutdown,
        Topping_Or_Cancel,
        Bottom_Button,
        Virtual_Cursor_Left,
        Virtual_Cursor_Right,
        Virtual_Cursor_Up,
        Virtual_Cursor_Down,
        Designated_Profile_Dos_Not_Exsit,
        Mouse_Click_Continuously, /// -309-

        /// <summary>
        /// The blank line above does not affect numbering, so Vertical_Scroll_Wheel is 310, one
        /// past the marker 309, and the count reaches Cursor_Gesture_Mode at 319.
        /// </summary>
        Vertical_Scroll_Wheel,
        Horizontal_Scroll_Wheel,
        Scroll_Continuously,
        Cursor_Move_Continuously,
        Cursor_Move_Up_Continuously,
        Cursor_Move_Down_Continuously,
        Cursor_Move_Left_Continuously,
        Cursor_Move_Right_Continuously,
        Cursor_Line_Mode,
        Cursor_Gesture_Mode, ///--319---

        /// <summary>
        /// Cursor_Wheel_Mode starts the run from 320 to Wireless_Pairing at 329.
        /// </summary>
        Cursor_Wheel_Mode,
        Power_Manage,
        Key_Pressed_Continuously,
        Run_Macro,
        Swith_Profile_To,
        Next_Led_Effect,
        Previous_Led_Effect,
        Switch_To,
        Bluetooth_Pairing,
        Wireless_Pairing, /// --329

        /// <summary>
        /// From here every member has its own marker, starting at 330 and going up by one per line.
        /// </summary>
        Unknow_Function,    /// 330-
        Driver_Program,     /// 331-
        Minimize_To_Tray,   /// 332-
        Key_Is_Not_Editable,/// 333-
        Sensor_Fn_Mode,     /// 334-
        Sensor_Line_Mode,   /// 335-
        Wheel_VH_Mode,      /// 336-
        Gesture_Mode,       /// 337-
        Wheel_V_Mode,       /// 338-
        Wheel_H_Mode,       /// 339-
        Show_Button_Function, /// 340-
        Show_Gesture_Function, /// 341-

        /// <summary>
        /// The blank line again leaves numbering unchanged, so BatteryWarning follows
        /// Show_Gesture_Function (341) as 342.
        /// </summary>
        BatteryWarning,     /// 342-功耗话框
        Send,               /// 343-发送
        Text_Too_Long,      /// 344-文本过长
        WechatEmoji,        /// 345-微信表情
        WechatEmojiTip,     /// 346-学习更多微信表情
        QQEmoji,            /// 347-QQ表情
        QQEmojiTip,         /// 348-学习更多QQ表情
        WeiboEmoji,         /// 349-微博表情
        WeiboEmojiTip,      /// 350-学习更多微博表情
        Bingding,           /// 351-绑定
        Item,               /// 352-条
        Length,             /// 353-长度
        Email,              /// 354-邮箱
        Calculator,         /// 355-计算机
        No_Function,        /// 356-无功能
        Switch_Program_Window, /// 357-切换窗口
        
        //macro
        Macro_OverLength_Tips,  /// 358-宏超长
        /// <summary>
        /// The //macro line above is a plain comment and takes no value, so Macro_OverLength_Tips
        /// is 358, one after Switch_Program_Window, and Saving is 359.
        /// </summary>
        Saving,                 ///	359-正在保存数据
        Reseting,               ///	360-正在重置数据
        BrightnessCycleUp,      ///	361-亮度循环加
        FactoryReset,           ///	362-恢复出厂设置
        WinMacSwitch,           ///	363-Windows/MAC快捷键
        ShowBatteryLevel,       ///	364-显示当前电量
        Dial,                   ///	365 旋钮
        DialRotation,           ///	366 上下滑动旋钮
        DialButton,             ///	367 点击旋钮
        DeviceChange,           ///  368 设备切换
        No_Device,              ///  369 没有设备 
        Wireless_Update_Tips,   ///	370 无线升级提示
        LightingSpeedSwitching, ///	371 灯效速度切换
        LightingSpeedUp,        ///	372 灯效加速
        LightingSpeedDown,      ///	373 灯效减速
        LockWin,                ///	374 锁Windows键
        UnlockWin,              ///	375 解锁Windows键
        Receiver,               ///	376 接收器配对-无线2.4G 
        /// <summary>
        /// SleepTime is the last member, marked 377. A new entry added after it would get 378
        /// without moving any existing value, unlike an entry inserted in the middle.
        /// </summary>
        SleepTime,              ///	377 锁定时间
    };
}
