/*
 * Gives this menu's key tables private HID usage id constants. They are the same ids as KeyValues
 * under other names, plus the letter run and 0x64.
 */
namespace CaldeLor.Pages.FunctionMenu
{
    public partial class MenuKeyboard
    {
        /// <summary>
        /// HID keyboard usage ids (USB HID usage tables, keyboard page) under the names the key
        /// tables of this menu use; usageId and ctrlCode of STRUCT_KEY take these values.
        /// </summary>
        private static class Keys
        {
            /// <summary>
            /// Only the two ends of the letter run are named, and a letter in between is VK_KEY_AA
            /// plus its place in the alphabet: the third letter is 0x04 + 2 = 0x06, and VK_KEY_ZZ
            /// is 0x04 + 25 = 0x1D.
            /// </summary>
            public const int VK_KEY_AA = 0x04, VK_KEY_ZZ = 0x1D;
            public const int VK_KEY_ONE = 0x1E, VK_KEY_TWO = 0x1F, VK_KEY_THREE = 0x20, VK_KEY_FOUR = 0x21, VK_KEY_FIVE = 0x22,
                VK_KEY_SIX = 0x23, VK_KEY_SEVEN = 0x24, VK_KEY_EIGHT = 0x25, VK_KEY_NINE = 0x26, VK_KEY_ZERO = 0x27;
            /// <summary>
            /// Like KeyValues, this run has no constant for 0x32.
            /// </summary>
            public const int VK_RETURN = 0x28, VK_ESCAPE = 0x29, VK_BACK = 0x2A, VK_TAB = 0x2B, VK_SPACE = 0x2C,
                VK_KEY_MINUS = 0x2D, VK_KEY_EQUAL = 0x2E, VK_KEY_LEFT_BRACKET = 0x2F, VK_KEY_RIGHT_BRACKET = 0x30,
                VK_KEY_BACK_SLASH = 0x31, VK_KEY_SEMLOCN = 0x33, VK_KEY_CLEY = 0x34, VK_KEY_GRAVE = 0x35,
                VK_KEY_COMMA = 0x36, VK_KEY_PERIOD = 0x37, VK_KEY_SLASH = 0x38, VK_CLE_LOCK = 0x39;
            public const int VK_F1 = 0x3A, VK_F2 = 0x3B, VK_F3 = 0x3C, VK_F4 = 0x3D, VK_F5 = 0x3E, VK_F6 = 0x3F,
                VK_F7 = 0x40, VK_F8 = 0x41, VK_F9 = 0x42, VK_F10 = 0x43, VK_F11 = 0x44, VK_F12 = 0x45;
            /// <summary>
            /// VK_STOP, VK_PRIOR and VK_NEXT take the ids that KeyValues names KEY_SCROLL_LOCK,
            /// KEY_PAGEUP and KEY_PAGEDOWN.
            /// </summary>
            public const int VK_PRINT_SCREEN = 0x46, VK_STOP = 0x47, VK_PAUSE = 0x48, VK_INSERT = 0x49, VK_HOME = 0x4A,
                VK_PRIOR = 0x4B, VK_DELETE = 0x4C, VK_END = 0x4D, VK_NEXT = 0x4E,
                VK_RIGHT = 0x4F, VK_LEFT = 0x50, VK_DOWN = 0x51, VK_UP = 0x52;
            /// <summary>
            /// VK_NONUSSLASH at 0x64 continues this run and has no counterpart in KeyValues.
            /// </summary>
            public const int VK_NUM_LOCK = 0x53, VK_NUM_DIVIDE = 0x54, VK_NUM_MULTIPLY = 0x55, VK_NUM_MINUS = 0x56,
                VK_NUM_PLUS = 0x57, VK_NUM_ENTER = 0x58, VK_NUM_1 = 0x59, VK_NUM_2 = 0x5A, VK_NUM_3 = 0x5B, VK_NUM_4 = 0x5C,
                VK_NUM_5 = 0x5D, VK_NUM_6 = 0x5E, VK_NUM_7 = 0x5F, VK_NUM_8 = 0x60, VK_NUM_9 = 0x61, VK_NUM_0 = 0x62,
                VK_NUM_DOT = 0x63, VK_NONUSSLASH = 0x64;
            public const int VK_LEFT_CTRL = 0xE0, VK_SHIFT_L = 0xE1, VK_LMENU = 0xE2, VK_WIN_LEFT = 0xE3,
                VK_R_CTRL = 0xE4, VK_SHIFT_R = 0xE5, VK_R_ALT = 0xE6, VK_WIN_RIGHT = 0xE7;
        }
    }
}
