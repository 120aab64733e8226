/*
 * Defines the default key layout for one LED keyboard profile and resets a profile to it. The key
 * table below is copied into both the normal and the Fn button lists. Each LED region is then
 * given the same default lighting settings. Every constructor calls SetDefaultParam, so a new
 * profile always starts from this layout; the copying constructor then applies the source profile
 * on top.
 */
using System;

namespace BelteTor
{
    [Serializable]
    public class TK597Profile : TgLedKeyboardProfile 
    {
        /// <summary>
        /// Default key table: a key id, a second small number, and a five-byte value. Ids are not
        /// contiguous (30, 35–38, 56–59 and others are absent), so an entry's position in the array
        /// is not its key id. Most entries set only the second byte. A few set only the first byte
        /// and leave the second at zero. The entry for key 107 uses 10 rather than 6 as its second
        /// argument. It is an instance field initializer, so it is filled before any constructor
        /// body runs, including the base constructor.
        /// </summary>
        public ProfileKeyButtonParam[] s_keyMap = new ProfileKeyButtonParam[]
        {
            new ProfileKeyButtonParam(1, 6, new byte[]{0,41,0,0,0,}),
            new ProfileKeyButtonParam(2, 6, new byte[]{0,58,0,0,0,}),
            new ProfileKeyButtonParam(3, 6, new byte[]{0,59,0,0,0,}),
            new ProfileKeyButtonParam(4, 6, new byte[]{0,60,0,0,0,}),
            new ProfileKeyButtonParam(5, 6, new byte[]{0,61,0,0,0,}),
            new ProfileKeyButtonParam(6, 6, new byte[]{0,62,0,0,0,}),
            new ProfileKeyButtonParam(7, 6, new byte[]{0,63,0,0,0,}),
            new ProfileKeyButtonParam(8, 6, new byte[]{0,64,0,0,0,}),
            new ProfileKeyButtonParam(9, 6, new byte[]{0,65,0,0,0,}),
            new ProfileKeyButtonParam(10, 6, new byte[]{0,66,0,0,0,}),
            new ProfileKeyButtonParam(11, 6, new byte[]{0,67,0,0,0,}),
            new ProfileKeyButtonParam(12, 6, new byte[]{0,68,0,0,0,}),
            new ProfileKeyButtonParam(13, 6, new byte[]{0,69,0,0,0,}),
            new ProfileKeyButtonParam(14, 6, new byte[]{0,70,0,0,0,}),
            new ProfileKeyButtonParam(15, 6, new byte[]{0,71,0,0,0,}),
            new ProfileKeyButtonParam(16, 6, new byte[]{0,72,0,0,0,}),
            new ProfileKeyButtonParam(17, 6, new byte[]{0,53,0,0,0,}),
            new ProfileKeyButtonParam(18, 6, new byte[]{0,30,0,0,0,}),
            new ProfileKeyButtonParam(19, 6, new byte[]{0,31,0,0,0,}),
            new ProfileKeyButtonParam(20, 6, new byte[]{0,32,0,0,0,}),
            new ProfileKeyButtonParam(21, 6, new byte[]{0,33,0,0,0,}),
            new ProfileKeyButtonParam(22, 6, new byte[]{0,34,0,0,0,}),
            new ProfileKeyButtonParam(23, 6, new byte[]{0,35,0,0,0,}),
            new ProfileKeyButtonParam(24, 6, new byte[]{0,36,0,0,0,}),
            new ProfileKeyButtonParam(25, 6, new byte[]{0,37,0,0,0,}),
            new ProfileKeyButtonParam(26, 6, new byte[]{0,38,0,0,0,}),
            new ProfileKeyButtonParam(27, 6, new byte[]{0,39,0,0,0,}),
            new ProfileKeyButtonParam(28, 6, new byte[]{0,45,0,0,0,}),
            new ProfileKeyButtonParam(29, 6, new byte[]{0,46,0,0,0,}),
            new ProfileKeyButtonParam(31, 6, new byte[]{0,42,0,0,0,}),
            new ProfileKeyButtonParam(32, 6, new byte[]{0,73,0,0,0,}),
            new ProfileKeyButtonParam(33, 6, new byte[]{0,74,0,0,0,}),
            new ProfileKeyButtonParam(34, 6, new byte[]{0,75,0,0,0,}),
            new ProfileKeyButtonParam(39, 6, new byte[]{0,43,0,0,0,}),
            new ProfileKeyButtonParam(40, 6, new byte[]{0,20,0,0,0,}),
            new ProfileKeyButtonParam(41, 6, new byte[]{0,26,0,0,0,}),
            new ProfileKeyButtonParam(42, 6, new byte[]{0,8,0,0,0,}),
            new ProfileKeyButtonParam(43, 6, new byte[]{0,21,0,0,0,}),
            new ProfileKeyButtonParam(44, 6, new byte[]{0,23,0,0,0,}),
            new ProfileKeyButtonParam(45, 6, new byte[]{0,28,0,0,0,}),
            new ProfileKeyButtonParam(46, 6, new byte[]{0,24,0,0,0,}),
            new ProfileKeyButtonParam(47, 6, new byte[]{0,12,0,0,0,}),
            new ProfileKeyButtonParam(48, 6, new byte[]{0,18,0,0,0,}),
            new ProfileKeyButtonParam(49, 6, new byte[]{0,19,0,0,0,}),
            new ProfileKeyButtonParam(50, 6, new byte[]{0,47,0,0,0,}),
            new ProfileKeyButtonParam(51, 6, new byte[]{0,48,0,0,0,}),
            new ProfileKeyButtonParam(52, 6, new byte[]{0,49,0,0,0,}),
            new ProfileKeyButtonParam(53, 6, new byte[]{0,76,0,0,0,}),
            new ProfileKeyButtonParam(54, 6, new byte[]{0,77,0,0,0,}),
            new ProfileKeyButtonParam(55, 6, new byte[]{0,78,0,0,0,}),
            new ProfileKeyButtonParam(60, 6, new byte[]{0,57,0,0,0,}),
            new ProfileKeyButtonParam(61, 6, new byte[]{0,4,0,0,0,}),
            new ProfileKeyButtonParam(62, 6, new byte[]{0,22,0,0,0,}),
            new ProfileKeyButtonParam(63, 6, new byte[]{0,7,0,0,0,}),
            new ProfileKeyButtonParam(64, 6, new byte[]{0,9,0,0,0,}),
            new ProfileKeyButtonParam(65, 6, new byte[]{0,10,0,0,0,}),
            new ProfileKeyButtonParam(66, 6, new byte[]{0,11,0,0,0,}),
            new ProfileKeyButtonParam(67, 6, new byte[]{0,13,0,0,0,}),
            new ProfileKeyButtonParam(68, 6, new byte[]{0,14,0,0,0,}),
            new ProfileKeyButtonParam(69, 6, new byte[]{0,15,0,0,0,}),
            new ProfileKeyButtonParam(70, 6, new byte[]{0,51,0,0,0,}),
            new ProfileKeyButtonParam(71, 6, new byte[]{0,52,0,0,0,}),
            new ProfileKeyButtonParam(73, 6, new byte[]{0,40,0,0,0,}),
            new ProfileKeyButtonParam(78, 6, new byte[]{2,0,0,0,0,}),
            new ProfileKeyButtonParam(80, 6, new byte[]{0,29,0,0,0,}),
            new ProfileKeyButtonParam(81, 6, new byte[]{0,27,0,0,0,}),
            new ProfileKeyButtonParam(82, 6, new byte[]{0,6,0,0,0,}),
            new ProfileKeyButtonParam(83, 6, new byte[]{0,25,0,0,0,}),
            new ProfileKeyButtonParam(84, 6, new byte[]{0,5,0,0,0,}),
            new ProfileKeyButtonParam(85, 6, new byte[]{0,17,0,0,0,}),
            new ProfileKeyButtonParam(86, 6, new byte[]{0,16,0,0,0,}),
            new ProfileKeyButtonParam(87, 6, new byte[]{0,54,0,0,0,}),
            new ProfileKeyButtonParam(88, 6, new byte[]{0,55,0,0,0,}),
            new ProfileKeyButtonParam(89, 6, new byte[]{0,56,0,0,0,}),
            new ProfileKeyButtonParam(91, 6, new byte[]{32,0,0,0,0,}),
            new ProfileKeyButtonParam(92, 6, new byte[]{0,82,0,0,0,}),
            new ProfileKeyButtonParam(97, 6, new byte[]{1,0,0,0,0,}),
            new ProfileKeyButtonParam(98, 6, new byte[]{8,0,0,0,0,}),
            new ProfileKeyButtonParam(99, 6, new byte[]{4,0,0,0,0,}),
            new ProfileKeyButtonParam(102, 6, new byte[]{0,44,0,0,0,}),
            new ProfileKeyButtonParam(106, 6, new byte[]{64,0,0,0,0,}),
            new ProfileKeyButtonParam(107, 10, new byte[]{0,231,0,0,0,}),
            new ProfileKeyButtonParam(108, 6, new byte[]{0,101,0,0,0,}),
            new ProfileKeyButtonParam(109, 6, new byte[]{16,0,0,0,0,}),
            new ProfileKeyButtonParam(110, 6, new byte[]{0,80,0,0,0,}),
            new ProfileKeyButtonParam(111, 6, new byte[]{0,81,0,0,0,}),
            new ProfileKeyButtonParam(112, 6, new byte[]{0,79,0,0,0,}),
        };

        /// <summary>
        /// The defaults must be in place before Copy runs. Whatever Copy takes from the source
        /// profile then lands on a fully built layout.
        /// </summary>
        public TK597Profile() { SetDefaultParam(); }
        public TK597Profile(ProfileBase profile) { SetDefaultParam(); Copy(profile); }
        /// <summary>
        /// The base constructor runs first and receives id, profileId, name and isOnBoard. The
        /// default layout is built only after that.
        /// </summary>
        public TK597Profile(int id, byte profileId, string name, bool isOnBoard) : base(id, profileId, name, isOnBoard) { SetDefaultParam(); }

        /// <summary>
        /// Rebuilds the base-layer buttons, the Fn-layer buttons and the LED parameters from
        /// scratch. Each list is cleared first, so calling this again replaces entries rather than
        /// appending duplicates.
        /// </summary>
        public override void SetDefaultParam()
        {
            ButtonsParam.Clear();
            // Each entry is wrapped in a new ProfileKeyButtonParam built from the table entry.
            // This way the list does not hold the same object references as s_keyMap.
            for (int i = 0; i < s_keyMap.Length; i++)
            {
                ButtonsParam.Add(new ProfileKeyButtonParam(s_keyMap[i]));
            }

            FnButtonsParam.Clear();
            // The Fn layer starts as an identical copy of the base layer, again built as separate
            // objects. Editing one layer's entry then does not touch the other layer or the table.
            for (int i = 0; i < s_keyMap.Length; i++)
            {
                FnButtonsParam.Add(new ProfileKeyButtonParam(s_keyMap[i]));
            }

            LedParams.Clear();
            // Runs DEFAULT_LED_REGION_COUNT times and reads DEFAULT_LED_REGION_ID[i] on each pass.
            // That array therefore needs at least that many entries. For example, a count of 3
            // reads indexes 0, 1 and 2.
            for (int i = 0; i < DEFAULT_LED_REGION_COUNT; i++)
            {
                var ledParam = new ProfileLedParam();
                ledParam.ActiveEffect = 1;
                ledParam.Brightness = 255;
                ledParam.Speed = 0;
                ledParam.Flag = 0;
                // Clearing first guarantees the list holds exactly the three values added next,
                // whatever ProfileLedParam's constructor may already have put in it.
                ledParam.ColorList.Clear(); 
                ledParam.ColorList.Add(255); ledParam.ColorList.Add(0); ledParam.ColorList.Add(0);
                // Each LED parameter takes its region id from the table at the same index.
                // LedParams therefore ends up in the same order as DEFAULT_LED_REGION_ID.
                ledParam.RegionId = DEFAULT_LED_REGION_ID[i];
                LedParams.Add(ledParam);
            }
        }
    }
}
