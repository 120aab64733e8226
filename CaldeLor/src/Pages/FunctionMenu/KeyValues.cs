/*
 * Holds HID keyboard usage ids as int constants, one declaration per run of the usage table, so a
 * key's id can be named instead of written as a number.
 */
namespace CaldeLor.Pages.FunctionMenu
{
    /// <summary>
    /// HID keyboard usage ids (USB HID usage tables, keyboard page) under the names MenuKeyboardHy's
    /// key tables use.
    /// </summary>
    public static class KeyValues
    {
        /// <summary>
        /// Zero follows nine, as on the key row: ONE is 0x1E and ZERO is 0x27.
        /// </summary>
        public const int KEY_ONE = 0x1E, KEY_TWO = 0x1F, KEY_THREE = 0x20, KEY_FOUR = 0x21, KEY_FIVE = 0x22,
            KEY_SIX = 0x23, KEY_SEVEN = 0x24, KEY_EIGHT = 0x25, KEY_NINE = 0x26, KEY_ZERO = 0x27;
        /// <summary>
        /// This run skips 0x32, so no constant here names it, and KEY_POINTVIRGULE starts again at
        /// 0x33.
        /// </summary>
        public const int KEY_ENTERRETURN = 0x28, KEY_ESCAPE = 0x29, KEY_BACKSPACE = 0x2A, KEY_TAB = 0x2B, KEY_SPACE = 0x2C,
            KEY_MOINS = 0x2D, KEY_EGAL = 0x2E, KEY_CROCHET_LEFT = 0x2F, KEY_CROCHET_RIGHT = 0x30, KEY_BACKSLASH = 0x31,
            KEY_POINTVIRGULE = 0x33, KEY_QUOTE = 0x34, KEY_TACHES = 0x35, KEY_VIRGULE = 0x36, KEY_POINT = 0x37,
            KEY_SLASH = 0x38, KEY_CAPS_LOCK = 0x39;
        /// <summary>
        /// F-key ids are contiguous: Fn is 0x39 + n, so F5 is 0x3E and F12 is 0x45.
        /// </summary>
        public const int F1 = 0x3A, F2 = 0x3B, F3 = 0x3C, F4 = 0x3D, F5 = 0x3E, F6 = 0x3F,
            F7 = 0x40, F8 = 0x41, F9 = 0x42, F10 = 0x43, F11 = 0x44, F12 = 0x45;
        public const int KEY_PRINT_SCREEN = 0x46, KEY_SCROLL_LOCK = 0x47, KEY_PAUSE = 0x48, KEY_INSERT = 0x49,
            KEY_HOME = 0x4A, KEY_PAGEUP = 0x4B, KEY_DELETE = 0x4C, KEY_END = 0x4D, KEY_PAGEDOWN = 0x4E,
            KEY_RIGHTARROW = 0x4F, KEY_LEFTARROW = 0x50, KEY_DOWNARROW = 0x51, KEY_UPARROW = 0x52;
        public const int KEY_NUM_LOCK = 0x53, KEY_NUM_DIVIDE = 0x54, KEY_NUM_MULTIPLY = 0x55, KEY_NUM_MINUS = 0x56,
            KEY_NUM_PLUS = 0x57, KEY_NUM_ENTER = 0x58, KEY_NUM_1 = 0x59, KEY_NUM_2 = 0x5A, KEY_NUM_3 = 0x5B,
            KEY_NUM_4 = 0x5C, KEY_NUM_5 = 0x5D, KEY_NUM_6 = 0x5E, KEY_NUM_7 = 0x5F, KEY_NUM_8 = 0x60,
            KEY_NUM_9 = 0x61, KEY_NUM_0 = 0x62, KEY_NUM_DECIMAL = 0x63;
        /// <summary>
        /// In the HID keyboard page these eight modifier usages also stand for bits 0 to 7 of the
        /// report's modifier byte, with bit = id - 0xE0, so left shift 0xE1 is bit 1.
        /// </summary>
        public const int KEY_LEFT_CONTROL = 0xE0, KEY_LEFT_SHIFT = 0xE1, KEY_LEFT_ALT = 0xE2, KEY_LEFT_GUI = 0xE3,
            KEY_RIGHT_CONTROL = 0xE4, KEY_RIGHT_SHIFT = 0xE5, KEY_RIGHT_ALT = 0xE6, KEY_RIGHT_GUI = 0xE7;
    }
}
