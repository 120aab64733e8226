using System.Collections.Generic;

namespace BelteTor
{
    /// <summary>
    /// Names of the keys by their HID keyboard usage id (the key codes of the macros and key
    /// assignments).
    /// </summary>
    public static class KeysOperator
    {
        private static readonly Dictionary<int, string> _usageNames = CreateUsageNames();

        /// <summary> キー名（表にない使用IDは16進） </summary>
        public static string GetKeyString(byte usageId)
        {
            string name;
            return _usageNames.TryGetValue(usageId, out name) ? name : string.Format("0x{0:X2}", usageId);
        }

        private static Dictionary<int, string> CreateUsageNames()
        {
            Dictionary<int, string> names = new Dictionary<int, string>();
            for (int i = 0; i < 26; i++)
                names[0x04 + i] = ((char)('A' + i)).ToString();
            for (int i = 0; i < 9; i++)
                names[0x1E + i] = (i + 1).ToString();
            names[0x27] = "0";
            string[] keys = { "Enter", "Esc", "Backspace", "Tab", "Space", "-", "=", "[", "]", "\\", "#", ";", "'", "`", ",", ".", "/", "CapsLock" };
            for (int i = 0; i < keys.Length; i++)
                names[0x28 + i] = keys[i];
            for (int i = 0; i < 12; i++)
                names[0x3A + i] = "F" + (i + 1);
            keys = new[] { "PrintScreen", "ScrollLock", "Pause", "Insert", "Home", "PageUp", "Delete", "End", "PageDown", "Right", "Left", "Down", "Up",
                "NumLock", "Num /", "Num *", "Num -", "Num +", "Num Enter" };
            for (int i = 0; i < keys.Length; i++)
                names[0x46 + i] = keys[i];
            for (int i = 0; i < 9; i++)
                names[0x59 + i] = "Num " + (i + 1);
            names[0x62] = "Num 0";
            names[0x63] = "Num .";
            names[0x64] = "\\";
            names[0x65] = "Menu";
            keys = new[] { "Left Ctrl", "Left Shift", "Left Alt", "Left Win", "Right Ctrl", "Right Shift", "Right Alt", "Right Win" };
            for (int i = 0; i < keys.Length; i++)
                names[0xE0 + i] = keys[i];
            return names;
        }
    }
}
