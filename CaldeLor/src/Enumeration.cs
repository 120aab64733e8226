namespace CaldeLor
{
    /// <summary>
    /// Members take values 0 to 3 in declaration order, so inserting or reordering them renumbers
    /// every later member.
    /// </summary>
    public enum DELAY_MODE
    {
        none,
        realtime,
        custom,
        random
    }
    public enum EXIT_MODE
    {
        /// <summary>
        /// 最小化
        /// </summary>
        Minimised,
        /// <summary>
        /// 退出
        /// </summary>
        Exit
    }
    /// <summary>
    /// 功能模式
    /// </summary>
    public enum EXTEND_FUNCTION
    {
        /// <summary>
        /// 程式
        /// </summary>
        program,
        /// <summary>
        /// 访问网址
        /// </summary>
        website
    }
    /// <summary>
    /// 移动聚焦模式
    /// </summary>
    public enum FOCUS_MODE
    {
        /// <summary>
        /// 按下聚焦
        /// </summary>
        holddown,
        /// <summary>
        /// 切换聚焦
        /// </summary>
        switchMode
    }
    public enum GESTURE_SHOW
    {
        BUTTON_CONFIG,
        GESTURE_CONFIG
    }
    /// <summary>
    /// 新增事件功能
    /// </summary>
    public enum INSERT_EVENT
    {
        /// <summary>
        /// 键盘
        /// </summary>
        keyboard,
        /// <summary>
        /// 鼠标
        /// </summary>
        mouse,
        /// <summary>
        /// 延时
        /// </summary>
        delay,
        cursor
    }
    /// <summary>
    /// 下沉距離. 0: 高; 1: 低
    /// </summary>
    public enum LIFTED_DISTANCE
    {
        /// <summary>
        /// Default is 0 and Low is 1, which gives the high/low mapping in the summary above. Keep
        /// this order.
        /// </summary>
        Default,
        Low
    }
    public enum LayoutModel
    {
        LeftToRight,
        TopToBottom,
        OutSideToInSide,
    }
    /// <summary>
    /// 宏运行方式
    /// </summary>
    public enum MACRO_RUN_MODE
    {
        /// <summary> 单次運行 </summary>
        none,
        /// <summary> 循环固定次数 </summary>
        loopTimes,
        /// <summary> 循环直到按键 </summary>
        loopUntilKeyDown,
        /// <summary> 循环直到放开 </summary>
        loopUntilKeyUp,
        /// <summary> 长按按键 </summary>
        loopWhilePressed
    }
    /// <summary>
    /// 切換配置檔
    /// </summary>
    public enum PROFILE_SWICH
    {
        /// <summary>
        /// N is the last member, with value 5. Adding a member before it shifts its value.
        /// </summary>
        none,
        down,
        up,
        cycleDown,
        cycleUp,
        N
    }
    public enum USER_MODE
    {
        /// <summary>
        /// Custom is 0 and Default is 1, the reverse of LIFTED_DISTANCE, where Default is 0.
        /// </summary>
        Custom,
        Default,
    }
    public enum HorizontalLocate
    {
        LEFT,
        CENTER,
        RIGHT,
    }
    public enum VerticalLocate
    {
        TOP,
        CENTER,
        BOTTOM,
    }
}
