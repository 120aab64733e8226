/*
 * Supplies the factory defaults for a keyboard profile: a normal-layer key table, an Fn-layer key
 * table and one LED setup repeated for every region. Each table entry pairs a key index with a
 * USAGE category, stored as a byte, and a five-byte payload whose meaning depends on that
 * category. The KeyMap and FnKeyMap overrides point the base type at the two static tables, and
 * SetDefaultParam rebuilds buttonsParam, fnButtonsParam and LedParams from them. Every constructor
 * calls SetDefaultParam, and the copying constructor calls it before Copy so that copied values
 * land on top of the defaults.
 */
using System;
using System.Xml.Serialization;


namespace BelteTor
{
    /// <summary>
    /// Adds no instance fields of its own; all per-profile state lives in the inherited lists that
    /// SetDefaultParam fills, and this class contributes only the two static tables and the
    /// overrides that expose them.
    /// </summary>
    [Serializable]
    public class TK51UProfile : TgLedKeyboardProfile
    {
        /// <summary>
        /// Normal-layer defaults, 71 entries. The array is not sorted by key index (107 comes
        /// before 99, and 1 and 17 sit near the end), and SetDefaultParam copies it in array order,
        /// so an entry's position here is its position in buttonsParam. s_fnKeyMap lists the same
        /// 71 key indices in the same order, which keeps position i in both lists on the same key;
        /// keep the two orders matched when adding or moving a key. readonly only fixes the array
        /// reference: changing an element alters the defaults of every profile built afterwards.
        /// </summary>
        public static readonly ProfileKeyButtonParam[] s_keyMap =
            new ProfileKeyButtonParam[]
        {
            new ProfileKeyParam(18, (byte)USAGE.KBD, new byte[] { 0, 30, 0, 0, 0 }),
            new ProfileKeyParam(19, (byte)USAGE.KBD, new byte[] { 0, 31, 0, 0, 0 }),
            new ProfileKeyParam(20, (byte)USAGE.KBD, new byte[] { 0, 32, 0, 0, 0 }),
            new ProfileKeyParam(21, (byte)USAGE.KBD, new byte[] { 0, 33, 0, 0, 0 }),
            new ProfileKeyParam(22, (byte)USAGE.KBD, new byte[] { 0, 34, 0, 0, 0 }),
            new ProfileKeyParam(23, (byte)USAGE.KBD, new byte[] { 0, 35, 0, 0, 0 }),
            new ProfileKeyParam(24, (byte)USAGE.KBD, new byte[] { 0, 36, 0, 0, 0 }),
            new ProfileKeyParam(25, (byte)USAGE.KBD, new byte[] { 0, 37, 0, 0, 0 }),
            new ProfileKeyParam(26, (byte)USAGE.KBD, new byte[] { 0, 38, 0, 0, 0 }),
            new ProfileKeyParam(27, (byte)USAGE.KBD, new byte[] { 0, 39, 0, 0, 0 }),
            new ProfileKeyParam(28, (byte)USAGE.KBD, new byte[] { 0, 45, 0, 0, 0 }),
            new ProfileKeyParam(29, (byte)USAGE.KBD, new byte[] { 0, 46, 0, 0, 0 }),
            new ProfileKeyParam(31, (byte)USAGE.KBD, new byte[] { 0, 42, 0, 0, 0 }),
            new ProfileKeyParam(39, (byte)USAGE.KBD, new byte[] { 0, 43, 0, 0, 0 }),
            new ProfileKeyParam(40, (byte)USAGE.KBD, new byte[] { 0, 20, 0, 0, 0 }),
            new ProfileKeyParam(41, (byte)USAGE.KBD, new byte[] { 0, 26, 0, 0, 0 }),
            new ProfileKeyParam(42, (byte)USAGE.KBD, new byte[] { 0, 08, 0, 0, 0 }),
            new ProfileKeyParam(43, (byte)USAGE.KBD, new byte[] { 0, 21, 0, 0, 0 }),
            new ProfileKeyParam(44, (byte)USAGE.KBD, new byte[] { 0, 23, 0, 0, 0 }),
            new ProfileKeyParam(45, (byte)USAGE.KBD, new byte[] { 0, 28, 0, 0, 0 }),
            new ProfileKeyParam(46, (byte)USAGE.KBD, new byte[] { 0, 24, 0, 0, 0 }),
            new ProfileKeyParam(47, (byte)USAGE.KBD, new byte[] { 0, 12, 0, 0, 0 }),
            new ProfileKeyParam(48, (byte)USAGE.KBD, new byte[] { 0, 18, 0, 0, 0 }),
            new ProfileKeyParam(49, (byte)USAGE.KBD, new byte[] { 0, 19, 0, 0, 0 }),
            new ProfileKeyParam(50, (byte)USAGE.KBD, new byte[] { 0, 47, 0, 0, 0 }),
            new ProfileKeyParam(51, (byte)USAGE.KBD, new byte[] { 0, 48, 0, 0, 0 }),
            new ProfileKeyParam(52, (byte)USAGE.KBD, new byte[] { 0, 49, 0, 0, 0 }),
            new ProfileKeyParam(60, (byte)USAGE.KBD, new byte[] { 0, 57, 0, 0, 0 }),
            new ProfileKeyParam(61, (byte)USAGE.KBD, new byte[] { 0, 4, 0, 0, 0 }),
            new ProfileKeyParam(62, (byte)USAGE.KBD, new byte[] { 0, 22, 0, 0, 0 }),
            new ProfileKeyParam(63, (byte)USAGE.KBD, new byte[] { 0, 7, 0, 0, 0 }),
            new ProfileKeyParam(64, (byte)USAGE.KBD, new byte[] { 0, 9, 0, 0, 0 }),
            new ProfileKeyParam(65, (byte)USAGE.KBD, new byte[] { 0, 10, 0, 0, 0 }),
            new ProfileKeyParam(66, (byte)USAGE.KBD, new byte[] { 0, 11, 0, 0, 0 }),
            new ProfileKeyParam(67, (byte)USAGE.KBD, new byte[] { 0, 13, 0, 0, 0 }),
            new ProfileKeyParam(68, (byte)USAGE.KBD, new byte[] { 0, 14, 0, 0, 0 }),
            new ProfileKeyParam(69, (byte)USAGE.KBD, new byte[] { 0, 15, 0, 0, 0 }),
            new ProfileKeyParam(70, (byte)USAGE.KBD, new byte[] { 0, 51, 0, 0, 0 }),
            new ProfileKeyParam(71, (byte)USAGE.KBD, new byte[] { 0, 52, 0, 0, 0 }),
            new ProfileKeyParam(73, (byte)USAGE.KBD, new byte[] { 0, 40, 0, 0, 0 }),
            new ProfileKeyParam(78, (byte)USAGE.KBD, new byte[] { 02, 0, 0, 0, 0 }),
            new ProfileKeyParam(80, (byte)USAGE.KBD, new byte[] { 0, 29, 0, 0, 0 }),
            new ProfileKeyParam(81, (byte)USAGE.KBD, new byte[] { 0, 27, 0, 0, 0 }),
            new ProfileKeyParam(82, (byte)USAGE.KBD, new byte[] { 0, 06, 0, 0, 0 }),
            new ProfileKeyParam(83, (byte)USAGE.KBD, new byte[] { 0, 25, 0, 0, 0 }),
            new ProfileKeyParam(84, (byte)USAGE.KBD, new byte[] { 0, 05, 0, 0, 0 }),
            new ProfileKeyParam(85, (byte)USAGE.KBD, new byte[] { 0, 17, 0, 0, 0 }),
            new ProfileKeyParam(86, (byte)USAGE.KBD, new byte[] { 0, 16, 0, 0, 0 }),
            new ProfileKeyParam(87, (byte)USAGE.KBD, new byte[] { 0, 54, 0, 0, 0 }),
            new ProfileKeyParam(88, (byte)USAGE.KBD, new byte[] { 0, 55, 0, 0, 0 }),
            new ProfileKeyParam(89, (byte)USAGE.KBD, new byte[] { 0, 56, 0, 0, 0 }),
            new ProfileKeyParam(91, (byte)USAGE.KBD, new byte[] { 32, 0, 0, 0, 0 }),
            new ProfileKeyParam(97, (byte)USAGE.KBD, new byte[] { 1, 0, 0, 0, 0 }),
            new ProfileKeyParam(107, (byte)USAGE.FN, new byte[] { 64, 0, 0, 0, 0 }),
            new ProfileKeyParam(99, (byte)USAGE.KBD, new byte[] { 4, 0, 0, 0, 0 }),
            new ProfileKeyParam(102, (byte)USAGE.KBD, new byte[] { 0, 44, 0, 0, 0 }),
            new ProfileKeyParam(106, (byte)USAGE.KBD, new byte[] { 64, 0, 0, 0, 0 }),
            new ProfileKeyParam(109, (byte)USAGE.KBD, new byte[] { 16, 0, 0, 0, 0 }),
            new ProfileKeyParam(110, (byte)USAGE.KBD, new byte[] { 0, 80, 0, 0, 0 }),
            new ProfileKeyParam(92, (byte)USAGE.KBD, new byte[] { 0, 82, 0, 0, 0 }),
            new ProfileKeyParam(111, (byte)USAGE.KBD, new byte[] { 0, 81, 0, 0, 0 }),
            new ProfileKeyParam(112, (byte)USAGE.KBD, new byte[] { 0, 79, 0, 0, 0 }), // 增加方向键
            new ProfileKeyParam(1, (byte)USAGE.KBD, new byte[] { 0, 41, 0, 0, 0 }),
            new ProfileKeyParam(98, (byte)USAGE.KBD, new byte[] { 8, 0, 0, 0, 0 }),
            new ProfileKeyParam(171, (byte)USAGE.MOUSE, new byte[] { 0, 0xe9, 0, 0, 0 }),
            new ProfileKeyParam(172, (byte)USAGE.MOUSE, new byte[] { 0, 0xea, 0, 0, 0 }),
            new ProfileKeyParam(170, (byte)USAGE.MOUSE, new byte[] { 0, 0xe2, 0, 0, 0 }), // 静音
            new ProfileKeyParam(34, (byte)USAGE.KBD, new byte[] { 0, 75, 0, 0, 0 }),
            new ProfileKeyParam(55, (byte)USAGE.KBD, new byte[] { 0, 78, 0, 0, 0 }),
            new ProfileKeyParam(53, (byte)USAGE.KBD, new byte[] { 0, 76, 0, 0, 0 }),
            new ProfileKeyParam(17, (byte)USAGE.KBD, new byte[] { 0, 53, 0, 0, 0 })
        };

        /// <summary>
        /// Fn键值表
        /// </summary>
        public static readonly ProfileKeyButtonParam[] s_fnKeyMap = new ProfileKeyButtonParam[]
       {
            new ProfileKeyParam(18, (byte)USAGE.KBD, new byte[] { 0, 58, 0, 0, 0 }),
            new ProfileKeyParam(19, (byte)USAGE.KBD, new byte[] { 0, 59, 0, 0, 0 }),
            new ProfileKeyParam(20, (byte)USAGE.KBD, new byte[] { 0, 60, 0, 0, 0 }),
            new ProfileKeyParam(21, (byte)USAGE.KBD, new byte[] { 0, 61, 0, 0, 0 }),
            new ProfileKeyParam(22, (byte)USAGE.KBD, new byte[] { 0, 62, 0, 0, 0 }),
            new ProfileKeyParam(23, (byte)USAGE.KBD, new byte[] { 0, 63, 0, 0, 0 }),
            new ProfileKeyParam(24, (byte)USAGE.KBD, new byte[] { 0, 64, 0, 0, 0 }),
            new ProfileKeyParam(25, (byte)USAGE.KBD, new byte[] { 0, 65, 0, 0, 0 }),
            new ProfileKeyParam(26, (byte)USAGE.KBD, new byte[] { 0, 66, 0, 0, 0 }),
            new ProfileKeyParam(27, (byte)USAGE.KBD, new byte[] { 0, 67, 0, 0, 0 }),
            new ProfileKeyParam(28, (byte)USAGE.KBD, new byte[] { 0, 68, 0, 0, 0 }),
            new ProfileKeyParam(29, (byte)USAGE.KBD, new byte[] { 0, 69, 0, 0, 0 }),
            new ProfileKeyParam(31, (byte)USAGE.MACRO, new byte[] { 3, 0, 0, 0, 0 }),            
            new ProfileKeyParam(39, (byte)USAGE.SWITCH_MODE, new byte[] { 0, 0, 0, 0, 0 }),
            new ProfileKeyParam(40, (byte)USAGE.VOLUME, new byte[] { 0, 0, 0, 0, 0 }),
            new ProfileKeyParam(41, (byte)USAGE.REPROGRAM, new byte[] { 0x00, 0x00, 0xff, 0xec, 0x32 }),
            new ProfileKeyParam(42, (byte)USAGE.LINKAGE, new byte[] { 0, 0, 0, 0, 0 }),
            new ProfileKeyParam(43, (byte)USAGE.LINKAGE, new byte[] { 1, 0, 0, 0, 0 }),
            new ProfileKeyParam(44, (byte)USAGE.LINKAGE, new byte[] { 2, 0, 0, 0, 0 }),
            new ProfileKeyParam(45, (byte)USAGE.KBD, new byte[] { 0, 28, 0, 0, 0 }),
            new ProfileKeyParam(46, (byte)USAGE.KBD, new byte[] { 0, 24, 0, 0, 0 }),
            new ProfileKeyParam(47, (byte)USAGE.MOUSE, new byte[] { 0, 0xb6, 0, 0, 0 }),
            new ProfileKeyParam(48, (byte)USAGE.MOUSE, new byte[] { 0, 0xcd, 0, 0, 0 }),
            new ProfileKeyParam(49, (byte)USAGE.MOUSE, new byte[] { 0, 0xb5, 0, 0, 0 }),
            new ProfileKeyParam(50, (byte)USAGE.ACCELERATION, new byte[] { 0, 0, 0, 0, 0 }),
            new ProfileKeyParam(51, (byte)USAGE.KBD, new byte[] { 0, 48, 0, 0, 0 }),
            new ProfileKeyParam(52, (byte)USAGE.KBD, new byte[] { 0, 49, 0, 0, 0 }),
            new ProfileKeyParam(60, (byte)USAGE.KBD, new byte[] { 0, 57, 0, 0, 0 }),
            new ProfileKeyParam(61, (byte)USAGE.REPROGRAM, new byte[] { 255, 236, 0, 0, 0x32 }),
            new ProfileKeyParam(62, (byte)USAGE.REPROGRAM, new byte[] { 0, 0, 0, 20, 0x32 }),
            new ProfileKeyParam(63, (byte)USAGE.REPROGRAM, new byte[] { 0, 20, 0, 0, 0x32 }),
            new ProfileKeyParam(64, (byte)USAGE.KBD, new byte[] { 0, 9, 0, 0, 0 }),
            new ProfileKeyParam(65, (byte)USAGE.MOUSE, new byte[] { 0, 0x70, 0x00, 0x00, 0 }),
            new ProfileKeyParam(66, (byte)USAGE.MOUSE, new byte[] { 0, 0x6f, 0x00, 0x00, 0 }),
            new ProfileKeyParam(67, (byte)USAGE.MOUSE, new byte[] { 2, 0x21, 0x00, 0x00, 0 }),
            new ProfileKeyParam(68, (byte)USAGE.SYSTEM, new byte[] { 130, 0, 0, 0, 0 }),
            new ProfileKeyParam(69, (byte)USAGE.KBD, new byte[] { 0, 0x46, 0, 0, 0 }),
            new ProfileKeyParam(70, (byte)USAGE.KBD, new byte[] { 0, 0x47, 0, 0, 0 }),
            new ProfileKeyParam(71, (byte)USAGE.KBD, new byte[] { 0, 0x48, 0, 0, 0 }),
            new ProfileKeyParam(73, (byte)USAGE.KBD, new byte[] { 0, 40, 0, 0, 0 }),
            new ProfileKeyParam(78, (byte)USAGE.KBD, new byte[] { 02, 0, 0, 0, 0 }),
            new ProfileKeyParam(80, (byte)USAGE.DM, new byte[] { 1, 0, 0, 0, 0 }),
            new ProfileKeyParam(81, (byte)USAGE.DM, new byte[] { 2, 0, 0, 0, 0 }),
            new ProfileKeyParam(82, (byte)USAGE.DM, new byte[] { 5, 0, 0, 0, 0 }),
            new ProfileKeyParam(83, (byte)USAGE.DM, new byte[] { 4, 0, 0, 0, 0 }),
            new ProfileKeyParam(84, (byte)USAGE.KBD, new byte[] { 0, 05, 0, 0, 0 }),
            new ProfileKeyParam(85, (byte)USAGE.KBD, new byte[] { 0, 17, 0, 0, 0 }),
            new ProfileKeyParam(86, (byte)USAGE.KBD, new byte[] { 0, 16, 0, 0, 0 }),
            new ProfileKeyParam(87, (byte)USAGE.KBD, new byte[] { 0, 74, 0, 0, 0 }),
            new ProfileKeyParam(88, (byte)USAGE.KBD, new byte[] { 0, 77, 0, 0, 0 }),
            new ProfileKeyParam(89, (byte)USAGE.KBD, new byte[] { 0, 56, 0, 0, 0 }),
            new ProfileKeyParam(91, (byte)USAGE.KBD, new byte[] { 32, 0, 0, 0, 0 }),
            new ProfileKeyParam(97, (byte)USAGE.KBD, new byte[] { 1, 0, 0, 0, 0 }),
            new ProfileKeyParam(107, (byte)USAGE.FN, new byte[] { 64, 0, 0, 0, 0 }),
            new ProfileKeyParam(99, (byte)USAGE.KBD, new byte[] { 4, 0, 0, 0, 0 }),
            new ProfileKeyParam(102, (byte)USAGE.BACKLIGHT, new byte[] { 0, 0, 0, 0, 0 }), //背光关闭
            new ProfileKeyParam(106, (byte)USAGE.KBD, new byte[] { 64, 0, 0, 0, 0 }),
            new ProfileKeyParam(109, (byte)USAGE.KBD, new byte[] { 16, 0, 0, 0, 0 }),
            new ProfileKeyParam(110, (byte)USAGE.REFRESH, new byte[] { 0x00, 0x01, 0x00, 0x00, 0x00 }), //彩虹光刷新
            new ProfileKeyParam(92, (byte)USAGE.KBD, new byte[] { 0, 82, 0, 0, 0 }),
            new ProfileKeyParam(111, (byte)USAGE.KBD, new byte[] { 0, 81, 0, 0, 0 }),
            new ProfileKeyParam(112, (byte)USAGE.REFRESH, new byte[] { 0, 00, 0, 0, 0 }), // 背光常亮
            new ProfileKeyParam(1, (byte)USAGE.KBD, new byte[] { 0, 53, 0, 0, 0 }),
            new ProfileKeyParam(98, (byte)USAGE.MEDIA, new byte[] { 3, 0, 0, 0, 0 }),
            new ProfileKeyParam(171, (byte)USAGE.PROFILE, new byte[] { 0x02, 0x64, 0, 0, 0 }),
            new ProfileKeyParam(172, (byte)USAGE.PROFILE, new byte[] { 0x01, 0x64, 0, 0, 0 }),
            new ProfileKeyParam(170, (byte)USAGE.LED_CONTROL, new byte[] { 0, 0, 0, 0, 0 }),
            new ProfileKeyParam(34, (byte)USAGE.KBD, new byte[] { 0, 75, 0, 0, 0 }),
            new ProfileKeyParam(55, (byte)USAGE.KBD, new byte[] { 0, 78, 0, 0, 0 }),
            new ProfileKeyParam(53, (byte)USAGE.KEY_LOCK, new byte[] { 03, 0, 0, 0, 0 }),
            new ProfileKeyParam(17, (byte)USAGE.KBD, new byte[] { 0, 53, 0, 0, 0 })
       };

        /// <summary>
        /// Starts a profile from the table defaults and the default LED regions.
        /// </summary>
        public TK51UProfile()
            : base()
        {
            // Runs after the base constructor, so the key and LED lists end up holding only the
            // defaults, whatever the base placed in them.
            SetDefaultParam();
        }
        /// <summary>
        /// Builds a profile of this type from any ProfileBase: defaults are laid down first and
        /// Copy then overwrites them, so anything Copy leaves alone keeps its default value.
        /// </summary>
        public TK51UProfile(ProfileBase profile) : base()
        {
            SetDefaultParam();
            // Must follow SetDefaultParam; in the other order the copied data would be lost,
            // because SetDefaultParam clears and refills the lists.
            this.Copy(profile);
        }

        /// <summary>
        /// Hands the identity values to the base constructor, then fills the same defaults as the
        /// parameterless constructor.
        /// </summary>
        public TK51UProfile(int id, byte profileId, string name, bool isOnBoard) : base(id, profileId, name, isOnBoard)
        {
            SetDefaultParam();
        }

        /// <summary>
        /// 按键值表
        /// </summary>
        public override ProfileKeyButtonParam[] KeyMap { get => s_keyMap; }
        /// <summary>
        /// Fn按键值表
        /// </summary>
        public override ProfileKeyButtonParam[] FnKeyMap { get => s_fnKeyMap; }

        /// <summary>
        /// 设置默认值
        /// </summary>
        public override void SetDefaultParam()
        {
            // The inherited lists must already exist here, since Clear is called on them directly.
            // Each list is cleared before it is refilled, so calling this again resets a profile
            // rather than appending to it; on an edited profile it discards every key and LED
            // change.
            this.buttonsParam.Clear();
            // Reads through the virtual KeyMap property, not s_keyMap, so a type deriving from
            // this one that overrides KeyMap gets its own table here, even when this runs inside
            // these constructors.
            for (int i = 0; i < KeyMap.Length; i++)
            {
                // A new ProfileKeyButtonParam is built from each table entry, so the list holds
                // its own objects rather than the shared static entries. Almost every normal-layer
                // entry is KBD with its payload in byte 0 or byte 1; key 107 is FN and keys 170 to
                // 172 are MOUSE.
                this.buttonsParam.Add(new ProfileKeyButtonParam(KeyMap[i]));
            }
            // The Fn table keeps the key order of the normal table but mixes many categories,
            // among them MACRO, LINKAGE, REPROGRAM, DM, PROFILE and REFRESH, while several keys
            // (45, 46, 51, 52, 60, 64 and others) keep the same KBD payload as on the normal
            // layer. After this loop fnButtonsParam has 71 entries, as buttonsParam does.
            this.fnButtonsParam.Clear();
            for (int i = 0; i < FnKeyMap.Length; i++)
            {
                this.fnButtonsParam.Add(new ProfileKeyButtonParam(FnKeyMap[i]));
            }
            // One LED entry per region, DEFAULT_LED_REGION_COUNT of them; with a count of zero the
            // list stays empty.
            this.LedParams.Clear();
            for (int i = 0; i < DEFAULT_LED_REGION_COUNT; i++)
            {
                // A fresh ProfileLedParam on each pass keeps the regions independent, so editing
                // one region's settings does not change another's.
                var ledParam = new ProfileLedParam();
                ledParam.ActiveEffect = 2;
                ledParam.Brightness = 255;
                ledParam.Speed = 0;
                ledParam.Flag = 0;
                // Cleared before adding so the colour list holds exactly the three values below,
                // whatever a new ProfileLedParam starts with.
                ledParam.ColorList.Clear();
                ledParam.ColorList.Add(0xff);
                ledParam.ColorList.Add(0x00);
                ledParam.ColorList.Add(0x00);
                // Every region gets the same DEFAULT_LED_REGION_ID, so the default entries are
                // told apart only by their position in LedParams.
                ledParam.RegionId = DEFAULT_LED_REGION_ID;
                this.LedParams.Add(ledParam);
            }
        }
    }
}
