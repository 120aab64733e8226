using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BelteTor
{
    /// <summary>
    /// Names of the keys by their HID keyboard usage id (the key codes of the macros and key
    /// assignments).
    /// </summary>
    public static class KeysOperator
    {
        private static readonly Dictionary<int, string> _usageNames = CreateUsageNames();

        /// <summary> Key name (hex for usage ids not in the table) </summary>
        public static string GetKeyString(byte usageId)
        {
            UsageIdStr name = usage_id_str_list.FirstOrDefault(k => k.usageId == usageId);
            return name != null ? name.str : string.Format("0x{0:X2}", usageId);
        }

        private static readonly Dictionary<Keys, int> _usageIds = CreateUsageIds();

        /// <summary>
        /// The virtual key of a key reported by scan code (vk: MapVirtualKeyEx of makeCode): E0 keys
        /// take their right-hand or extended meaning (isExtended set), keypad keys without E0 their
        /// keypad key; 255 for a scan code with no key (none mapped, or the fake shifts that E0
        /// sequences send).
        /// </summary>
        public static int VirtualKeyCorrection(int vk, bool isKeyDown, ushort makeCode, ref bool isExtended, ushort flags)
        {
            isExtended = (flags & KEY_E0) != 0;
            if ((flags & KEY_E1) != 0)
            {
                return makeCode == 0x1D ? (int)Keys.Pause : 255;
            }
            if (isExtended)
            {
                switch (makeCode)
                {
                    case 0x2A:
                    case 0x36:
                        return 255;
                    case 0x1D:
                        return (int)Keys.RControlKey;
                    case 0x38:
                        return (int)Keys.RMenu;
                    case 0x35:
                        return (int)Keys.Divide;
                    case 0x37:
                        return (int)Keys.PrintScreen;
                }
            }
            else if (makeCode >= 0x47 && makeCode <= 0x53)
            {
                return (int)_keypadKeys[makeCode - 0x47];
            }
            return vk == 0 ? 255 : vk;
        }

        /// <summary>
        /// HID keyboard usage id of a virtual key; 0 for a key that has none.
        /// </summary>
        public static void ASCallToUsageId(Keys key, ref int usageId, bool isKeyDown = true)
        {
            if (!_usageIds.TryGetValue(key, out usageId))
            {
                usageId = 0;
            }
        }

        private const ushort KEY_E0 = 0x02;
        private const ushort KEY_E1 = 0x04;

        /// <summary> Keypad keys of scan codes 0x47-0x53 (without E0) </summary>
        private static readonly Keys[] _keypadKeys =
        {
            Keys.NumPad7, Keys.NumPad8, Keys.NumPad9, Keys.Subtract, Keys.NumPad4, Keys.NumPad5, Keys.NumPad6, Keys.Add,
            Keys.NumPad1, Keys.NumPad2, Keys.NumPad3, Keys.NumPad0, Keys.Decimal,
        };

        private static Dictionary<Keys, int> CreateUsageIds()
        {
            Dictionary<Keys, int> ids = new Dictionary<Keys, int>();
            for (int i = 0; i < 26; i++)
                ids[Keys.A + i] = 0x04 + i;
            for (int i = 0; i < 9; i++)
                ids[Keys.D1 + i] = 0x1E + i;
            ids[Keys.D0] = 0x27;
            Keys[] keys = { Keys.Enter, Keys.Escape, Keys.Back, Keys.Tab, Keys.Space, Keys.OemMinus, Keys.Oemplus, Keys.OemOpenBrackets,
                Keys.OemCloseBrackets, Keys.OemPipe };
            for (int i = 0; i < keys.Length; i++)
                ids[keys[i]] = 0x28 + i;
            keys = new[] { Keys.OemSemicolon, Keys.OemQuotes, Keys.Oemtilde, Keys.Oemcomma, Keys.OemPeriod, Keys.OemQuestion, Keys.CapsLock };
            for (int i = 0; i < keys.Length; i++)
                ids[keys[i]] = 0x33 + i;
            for (int i = 0; i < 12; i++)
                ids[Keys.F1 + i] = 0x3A + i;
            keys = new[] { Keys.PrintScreen, Keys.Scroll, Keys.Pause, Keys.Insert, Keys.Home, Keys.PageUp, Keys.Delete, Keys.End, Keys.PageDown,
                Keys.Right, Keys.Left, Keys.Down, Keys.Up, Keys.NumLock, Keys.Divide, Keys.Multiply, Keys.Subtract, Keys.Add };
            for (int i = 0; i < keys.Length; i++)
                ids[keys[i]] = 0x46 + i;
            for (int i = 0; i < 9; i++)
                ids[Keys.NumPad1 + i] = 0x59 + i;
            ids[Keys.NumPad0] = 0x62;
            ids[Keys.Decimal] = 0x63;
            ids[Keys.OemBackslash] = 0x64;
            ids[Keys.Apps] = 0x65;
            for (int i = 0; i < 12; i++)
                ids[Keys.F13 + i] = 0x68 + i;
            keys = new[] { Keys.LControlKey, Keys.LShiftKey, Keys.LMenu, Keys.LWin, Keys.RControlKey, Keys.RShiftKey, Keys.RMenu, Keys.RWin };
            for (int i = 0; i < keys.Length; i++)
                ids[keys[i]] = 0xE0 + i;
            ids[Keys.ControlKey] = 0xE0;
            ids[Keys.ShiftKey] = 0xE1;
            ids[Keys.Menu] = 0xE2;
            return ids;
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

        #region Key name table (the pages rewrite it for the language)
        /// <summary> A key name (str) by HID usage id. </summary>
        public class UsageIdStr
        {
            public UsageIdStr(int usageId, string str)
            {
                this.usageId = usageId;
                this.str = str;
            }

            public int usageId;
            public string str;
        }

        /// <summary> The key names GetKeyString gives; the keyboard page renames keys for the layout of the language. </summary>
        public static List<UsageIdStr> usage_id_str_list = _usageNames.Select(n => new UsageIdStr(n.Key, n.Value)).ToList();

        /// <summary> Shifted symbols of the symbol keys: most layouts, and Spanish/Portuguese. </summary>
        public static List<UsageIdStr> usage_id_str_list_shift_Most = ShiftList("!@#$%^&*()", "_+{}|", ":\"~<>?");
        public static List<UsageIdStr> usage_id_str_list_shift_SP = ShiftList("!\"·$%&/()=", "?¿^*Ç", "Ñ¨ª;:_");

        /// <summary> The shift table of the current language, set by the key menus. </summary>
        public static List<UsageIdStr> usage_id_str_list_shift = usage_id_str_list_shift_Most;

        // digits: usages 0x1E-0x27; then 0x2D-0x31 and 0x33-0x38
        private static List<UsageIdStr> ShiftList(string digits, string row, string rest)
        {
            List<UsageIdStr> list = new List<UsageIdStr>();
            for (int i = 0; i < digits.Length; i++)
                list.Add(new UsageIdStr(0x1E + i, digits[i].ToString()));
            for (int i = 0; i < row.Length; i++)
                list.Add(new UsageIdStr(0x2D + i, row[i].ToString()));
            for (int i = 0; i < rest.Length; i++)
                list.Add(new UsageIdStr(0x33 + i, rest[i].ToString()));
            return list;
        }
        #endregion
    }
}
