/*
 * Builds a keyboard profile whose key assignments and lighting settings start from fixed tables.
 * Four static tables hold one row per key: one for the normal layer, one for the Fn layer, and a
 * Mac counterpart of each. SetDefaultParam clears the key lists held by the base class and refills
 * them row by row, pairing each table with its Mac counterpart at the same index. It then clears
 * the lighting list and builds one lighting entry per region, using the region count and region-id
 * properties. Every constructor calls SetDefaultParam. The copying constructor then calls Copy, so
 * the source profile's data is applied on top of the defaults.
 */
using System;
using System.Collections.Generic;

namespace BelteTor
{
    /// <summary>
    /// Marks the type for runtime serialization. The four static tables are not instance state, so
    /// they are never part of the serialized data. The per-instance _defaultLedIds array is
    /// instance state.
    /// </summary>
    [Serializable]
    public class TK51QRT8K0160Profile : HyKeyboardTravelProfile
    {
        /// <summary>
        /// Region ids for the lighting entries, one byte per region, currently the single id 1.
        /// DEFAULT_LED_REGION_ID returns this array itself, so a caller that writes into it changes
        /// this profile's ids. SetDefaultParam reads it at every index below
        /// DEFAULT_LED_REGION_COUNT, so its length must be at least that count. Instance field
        /// initializers run before the base constructor, so the array already exists whenever
        /// SetDefaultParam runs.
        /// </summary>
        private byte[] _defaultLedIds = new byte[]
        {
            1
        };

        /// <summary>
        /// Default key rows for the normal layer. Each row is a key index, a second number and a
        /// five-byte array. There are 106 rows, with indices ascending from 1 to 119. Indices 30,
        /// 72, 77, 79, 90, 100, 101, 103 to 105, 115, 117 and 118 have no row. Every row uses 6 as
        /// its second argument except 107 (10), 116 (8) and 119 (8). SetDefaultParam reads this
        /// table and s_macKeyMap at the same position, so rows must stay in the same order in both
        /// tables.
        /// </summary>
        private static readonly ProfileKeyButtonParam[] s_keyMap = new ProfileKeyButtonParam[]
        {
            new ProfileKeyButtonParam(1, 6, new byte[]{0, 41, 0, 0, 0}),
            new ProfileKeyButtonParam(2, 6, new byte[]{0, 58, 0, 0, 0}),
            new ProfileKeyButtonParam(3, 6, new byte[]{0, 59, 0, 0, 0}),
            new ProfileKeyButtonParam(4, 6, new byte[]{0, 60, 0, 0, 0}),
            new ProfileKeyButtonParam(5, 6, new byte[]{0, 61, 0, 0, 0}),
            new ProfileKeyButtonParam(6, 6, new byte[]{0, 62, 0, 0, 0}),
            new ProfileKeyButtonParam(7, 6, new byte[]{0, 63, 0, 0, 0}),
            new ProfileKeyButtonParam(8, 6, new byte[]{0, 64, 0, 0, 0}),
            new ProfileKeyButtonParam(9, 6, new byte[]{0, 65, 0, 0, 0}),
            new ProfileKeyButtonParam(10, 6, new byte[]{0, 66, 0, 0, 0}),
            new ProfileKeyButtonParam(11, 6, new byte[]{0, 67, 0, 0, 0}),
            new ProfileKeyButtonParam(12, 6, new byte[]{0, 68, 0, 0, 0}),
            new ProfileKeyButtonParam(13, 6, new byte[]{0, 69, 0, 0, 0}),
            new ProfileKeyButtonParam(14, 6, new byte[]{0, 70, 0, 0, 0}),
            new ProfileKeyButtonParam(15, 6, new byte[]{0, 71, 0, 0, 0}),
            new ProfileKeyButtonParam(16, 6, new byte[]{0, 72, 0, 0, 0}),
            new ProfileKeyButtonParam(17, 6, new byte[]{0, 53, 0, 0, 0}),
            new ProfileKeyButtonParam(18, 6, new byte[]{0, 30, 0, 0, 0}),
            new ProfileKeyButtonParam(19, 6, new byte[]{0, 31, 0, 0, 0}),
            new ProfileKeyButtonParam(20, 6, new byte[]{0, 32, 0, 0, 0}),
            new ProfileKeyButtonParam(21, 6, new byte[]{0, 33, 0, 0, 0}),
            new ProfileKeyButtonParam(22, 6, new byte[]{0, 34, 0, 0, 0}),
            new ProfileKeyButtonParam(23, 6, new byte[]{0, 35, 0, 0, 0}),
            new ProfileKeyButtonParam(24, 6, new byte[]{0, 36, 0, 0, 0}),
            new ProfileKeyButtonParam(25, 6, new byte[]{0, 37, 0, 0, 0}),
            new ProfileKeyButtonParam(26, 6, new byte[]{0, 38, 0, 0, 0}),
            new ProfileKeyButtonParam(27, 6, new byte[]{0, 39, 0, 0, 0}),
            new ProfileKeyButtonParam(28, 6, new byte[]{0, 45, 0, 0, 0}),
            new ProfileKeyButtonParam(29, 6, new byte[]{0, 46, 0, 0, 0}),
            new ProfileKeyButtonParam(31, 6, new byte[]{0, 42, 0, 0, 0}),
            new ProfileKeyButtonParam(32, 6, new byte[]{0, 73, 0, 0, 0}),
            new ProfileKeyButtonParam(33, 6, new byte[]{0, 74, 0, 0, 0}),
            new ProfileKeyButtonParam(34, 6, new byte[]{0, 75, 0, 0, 0}),
            new ProfileKeyButtonParam(35, 6, new byte[]{0, 83, 0, 0, 0}),
            new ProfileKeyButtonParam(36, 6, new byte[]{0, 84, 0, 0, 0}),
            new ProfileKeyButtonParam(37, 6, new byte[]{0, 85, 0, 0, 0}),
            new ProfileKeyButtonParam(38, 6, new byte[]{0, 86, 0, 0, 0}),
            new ProfileKeyButtonParam(39, 6, new byte[]{0, 43, 0, 0, 0}),
            new ProfileKeyButtonParam(40, 6, new byte[]{0, 20, 0, 0, 0}),
            new ProfileKeyButtonParam(41, 6, new byte[]{0, 26, 0, 0, 0}),
            new ProfileKeyButtonParam(42, 6, new byte[]{0, 8, 0, 0, 0}),
            new ProfileKeyButtonParam(43, 6, new byte[]{0, 21, 0, 0, 0}),
            new ProfileKeyButtonParam(44, 6, new byte[]{0, 23, 0, 0, 0}),
            new ProfileKeyButtonParam(45, 6, new byte[]{0, 28, 0, 0, 0}),
            new ProfileKeyButtonParam(46, 6, new byte[]{0, 24, 0, 0, 0}),
            new ProfileKeyButtonParam(47, 6, new byte[]{0, 12, 0, 0, 0}),
            new ProfileKeyButtonParam(48, 6, new byte[]{0, 18, 0, 0, 0}),
            new ProfileKeyButtonParam(49, 6, new byte[]{0, 19, 0, 0, 0}),
            new ProfileKeyButtonParam(50, 6, new byte[]{0, 47, 0, 0, 0}),
            new ProfileKeyButtonParam(51, 6, new byte[]{0, 48, 0, 0, 0}),
            new ProfileKeyButtonParam(52, 6, new byte[]{0, 49, 0, 0, 0}),
            new ProfileKeyButtonParam(53, 6, new byte[]{0, 76, 0, 0, 0}),
            new ProfileKeyButtonParam(54, 6, new byte[]{0, 77, 0, 0, 0}),
            new ProfileKeyButtonParam(55, 6, new byte[]{0, 78, 0, 0, 0}),
            new ProfileKeyButtonParam(56, 6, new byte[]{0, 95, 0, 0, 0}),
            new ProfileKeyButtonParam(57, 6, new byte[]{0, 96, 0, 0, 0}),
            new ProfileKeyButtonParam(58, 6, new byte[]{0, 97, 0, 0, 0}),
            new ProfileKeyButtonParam(59, 6, new byte[]{0, 87, 0, 0, 0}),
            new ProfileKeyButtonParam(60, 6, new byte[]{0, 57, 0, 0, 0}),
            new ProfileKeyButtonParam(61, 6, new byte[]{0, 4, 0, 0, 0}),
            new ProfileKeyButtonParam(62, 6, new byte[]{0, 22, 0, 0, 0}),
            new ProfileKeyButtonParam(63, 6, new byte[]{0, 7, 0, 0, 0}),
            new ProfileKeyButtonParam(64, 6, new byte[]{0, 9, 0, 0, 0}),
            new ProfileKeyButtonParam(65, 6, new byte[]{0, 10, 0, 0, 0}),
            new ProfileKeyButtonParam(66, 6, new byte[]{0, 11, 0, 0, 0}),
            new ProfileKeyButtonParam(67, 6, new byte[]{0, 13, 0, 0, 0}),
            new ProfileKeyButtonParam(68, 6, new byte[]{0, 14, 0, 0, 0}),
            new ProfileKeyButtonParam(69, 6, new byte[]{0, 15, 0, 0, 0}),
            new ProfileKeyButtonParam(70, 6, new byte[]{0, 51, 0, 0, 0}),
            new ProfileKeyButtonParam(71, 6, new byte[]{0, 52, 0, 0, 0}),
            new ProfileKeyButtonParam(73, 6, new byte[]{0, 40, 0, 0, 0}),
            new ProfileKeyButtonParam(74, 6, new byte[]{0, 92, 0, 0, 0}),
            new ProfileKeyButtonParam(75, 6, new byte[]{0, 93, 0, 0, 0}),
            new ProfileKeyButtonParam(76, 6, new byte[]{0, 94, 0, 0, 0}),
            new ProfileKeyButtonParam(78, 6, new byte[]{2, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(80, 6, new byte[]{0, 29, 0, 0, 0}),
            new ProfileKeyButtonParam(81, 6, new byte[]{0, 27, 0, 0, 0}),
            new ProfileKeyButtonParam(82, 6, new byte[]{0, 6, 0, 0, 0}),
            new ProfileKeyButtonParam(83, 6, new byte[]{0, 25, 0, 0, 0}),
            new ProfileKeyButtonParam(84, 6, new byte[]{0, 5, 0, 0, 0}),
            new ProfileKeyButtonParam(85, 6, new byte[]{0, 17, 0, 0, 0}),
            new ProfileKeyButtonParam(86, 6, new byte[]{0, 16, 0, 0, 0}),
            new ProfileKeyButtonParam(87, 6, new byte[]{0, 54, 0, 0, 0}),
            new ProfileKeyButtonParam(88, 6, new byte[]{0, 55, 0, 0, 0}),
            new ProfileKeyButtonParam(89, 6, new byte[]{0, 56, 0, 0, 0}),
            new ProfileKeyButtonParam(91, 6, new byte[]{32, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(92, 6, new byte[]{0, 82, 0, 0, 0}),
            new ProfileKeyButtonParam(93, 6, new byte[]{0, 89, 0, 0, 0}),
            new ProfileKeyButtonParam(94, 6, new byte[]{0, 90, 0, 0, 0}),
            new ProfileKeyButtonParam(95, 6, new byte[]{0, 91, 0, 0, 0}),
            new ProfileKeyButtonParam(96, 6, new byte[]{0, 88, 0, 0, 0}),
            new ProfileKeyButtonParam(97, 6, new byte[]{1, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(98, 6, new byte[]{8, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(99, 6, new byte[]{4, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(102, 6, new byte[]{0, 44, 0, 0, 0}),
            new ProfileKeyButtonParam(106, 6, new byte[]{64, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(107, 10, new byte[]{64, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(108, 6, new byte[]{0, 101, 0, 0, 0}),
            new ProfileKeyButtonParam(109, 6, new byte[]{16, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(110, 6, new byte[]{0, 80, 0, 0, 0}),
            new ProfileKeyButtonParam(111, 6, new byte[]{0, 81, 0, 0, 0}),
            new ProfileKeyButtonParam(112, 6, new byte[]{0, 79, 0, 0, 0}),
            new ProfileKeyButtonParam(113, 6, new byte[]{0, 98, 0, 0, 0}),
            new ProfileKeyButtonParam(114, 6, new byte[]{0, 99, 0, 0, 0}),
            new ProfileKeyButtonParam(116, 8, new byte[]{1, 131, 0, 0, 0}),
            new ProfileKeyButtonParam(119, 8, new byte[]{1, 146, 0, 0, 0})
        };

        /// <summary>
        /// Default key rows for the Fn layer, paired position by position with s_macFnKeyMap. It
        /// has the same 106 key indices in the same order as s_keyMap. Rows 14 to 17, 22 to 29, 32
        /// to 48, 52, 54 to 97, 99, 102, 107 to 109, 111 and 113 to 119 repeat the values of
        /// s_keyMap. Rows 1 to 13, 18 to 21, 31, 49 to 51, 53, 98, 106, 110 and 112 use other
        /// second-argument values. Several of those rows use an all-zero five-byte array, written
        /// as new byte[5].
        /// </summary>
        private static readonly ProfileKeyButtonParam[] s_fnKeyMap = new ProfileKeyButtonParam[]
        {
            new ProfileKeyButtonParam(1, 44, new byte[]{0, 3, 0, 0, 0}),
            new ProfileKeyButtonParam(2, 8, new byte[]{1, 148, 0, 0, 0}),
            new ProfileKeyButtonParam(3, 8, new byte[]{2, 35, 0, 0, 0}),
            new ProfileKeyButtonParam(4, 8, new byte[]{1, 138, 0, 0, 0}),
            new ProfileKeyButtonParam(5, 8, new byte[]{1, 146, 0, 0, 0}),
            new ProfileKeyButtonParam(6, 8, new byte[]{0, 183, 0, 0, 0}),
            new ProfileKeyButtonParam(7, 8, new byte[]{0, 182, 0, 0, 0}),
            new ProfileKeyButtonParam(8, 8, new byte[]{0, 205, 0, 0, 0}),
            new ProfileKeyButtonParam(9, 8, new byte[]{0, 181, 0, 0, 0}),
            new ProfileKeyButtonParam(10, 8, new byte[]{0, 234, 0, 0, 0}),
            new ProfileKeyButtonParam(11, 8, new byte[]{0, 233, 0, 0, 0}),
            new ProfileKeyButtonParam(12, 8, new byte[]{0, 226, 0, 0, 0}),
            new ProfileKeyButtonParam(13, 45, new byte[5]),
            new ProfileKeyButtonParam(14, 6, new byte[]{0, 70, 0, 0, 0}),
            new ProfileKeyButtonParam(15, 6, new byte[]{0, 71, 0, 0, 0}),
            new ProfileKeyButtonParam(16, 6, new byte[]{0, 72, 0, 0, 0}),
            new ProfileKeyButtonParam(17, 6, new byte[]{0, 53, 0, 0, 0}),
            new ProfileKeyButtonParam(18, 216, new byte[]{1, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(19, 216, new byte[]{2, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(20, 216, new byte[]{3, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(21, 216, new byte[]{4, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(22, 6, new byte[]{0, 34, 0, 0, 0}),
            new ProfileKeyButtonParam(23, 6, new byte[]{0, 35, 0, 0, 0}),
            new ProfileKeyButtonParam(24, 6, new byte[]{0, 36, 0, 0, 0}),
            new ProfileKeyButtonParam(25, 6, new byte[]{0, 37, 0, 0, 0}),
            new ProfileKeyButtonParam(26, 6, new byte[]{0, 38, 0, 0, 0}),
            new ProfileKeyButtonParam(27, 6, new byte[]{0, 39, 0, 0, 0}),
            new ProfileKeyButtonParam(28, 6, new byte[]{0, 45, 0, 0, 0}),
            new ProfileKeyButtonParam(29, 6, new byte[]{0, 46, 0, 0, 0}),
            new ProfileKeyButtonParam(31, 219, new byte[5]),
            new ProfileKeyButtonParam(32, 6, new byte[]{0, 73, 0, 0, 0}),
            new ProfileKeyButtonParam(33, 6, new byte[]{0, 74, 0, 0, 0}),
            new ProfileKeyButtonParam(34, 6, new byte[]{0, 75, 0, 0, 0}),
            new ProfileKeyButtonParam(35, 6, new byte[]{0, 83, 0, 0, 0}),
            new ProfileKeyButtonParam(36, 6, new byte[]{0, 84, 0, 0, 0}),
            new ProfileKeyButtonParam(37, 6, new byte[]{0, 85, 0, 0, 0}),
            new ProfileKeyButtonParam(38, 6, new byte[]{0, 86, 0, 0, 0}),
            new ProfileKeyButtonParam(39, 6, new byte[]{0, 43, 0, 0, 0}),
            new ProfileKeyButtonParam(40, 6, new byte[]{0, 20, 0, 0, 0}),
            new ProfileKeyButtonParam(41, 6, new byte[]{0, 26, 0, 0, 0}),
            new ProfileKeyButtonParam(42, 6, new byte[]{0, 8, 0, 0, 0}),
            new ProfileKeyButtonParam(43, 6, new byte[]{0, 21, 0, 0, 0}),
            new ProfileKeyButtonParam(44, 6, new byte[]{0, 23, 0, 0, 0}),
            new ProfileKeyButtonParam(45, 6, new byte[]{0, 28, 0, 0, 0}),
            new ProfileKeyButtonParam(46, 6, new byte[]{0, 24, 0, 0, 0}),
            new ProfileKeyButtonParam(47, 6, new byte[]{0, 12, 0, 0, 0}),
            new ProfileKeyButtonParam(48, 6, new byte[]{0, 18, 0, 0, 0}),
            new ProfileKeyButtonParam(49, 212, new byte[5]),
            new ProfileKeyButtonParam(50, 30, new byte[5]),
            new ProfileKeyButtonParam(51, 55, new byte[]{1, 1, 0, 0, 0}),
            new ProfileKeyButtonParam(52, 6, new byte[]{0, 49, 0, 0, 0}),
            new ProfileKeyButtonParam(53, 55, new byte[]{1, 255, 0, 0, 0}),
            new ProfileKeyButtonParam(54, 6, new byte[]{0, 77, 0, 0, 0}),
            new ProfileKeyButtonParam(55, 6, new byte[]{0, 78, 0, 0, 0}),
            new ProfileKeyButtonParam(56, 6, new byte[]{0, 95, 0, 0, 0}),
            new ProfileKeyButtonParam(57, 6, new byte[]{0, 96, 0, 0, 0}),
            new ProfileKeyButtonParam(58, 6, new byte[]{0, 97, 0, 0, 0}),
            new ProfileKeyButtonParam(59, 6, new byte[]{0, 87, 0, 0, 0}),
            new ProfileKeyButtonParam(60, 6, new byte[]{0, 57, 0, 0, 0}),
            new ProfileKeyButtonParam(61, 6, new byte[]{0, 4, 0, 0, 0}),
            new ProfileKeyButtonParam(62, 6, new byte[]{0, 22, 0, 0, 0}),
            new ProfileKeyButtonParam(63, 6, new byte[]{0, 7, 0, 0, 0}),
            new ProfileKeyButtonParam(64, 6, new byte[]{0, 9, 0, 0, 0}),
            new ProfileKeyButtonParam(65, 6, new byte[]{0, 10, 0, 0, 0}),
            new ProfileKeyButtonParam(66, 6, new byte[]{0, 11, 0, 0, 0}),
            new ProfileKeyButtonParam(67, 6, new byte[]{0, 13, 0, 0, 0}),
            new ProfileKeyButtonParam(68, 6, new byte[]{0, 14, 0, 0, 0}),
            new ProfileKeyButtonParam(69, 6, new byte[]{0, 15, 0, 0, 0}),
            new ProfileKeyButtonParam(70, 6, new byte[]{0, 51, 0, 0, 0}),
            new ProfileKeyButtonParam(71, 6, new byte[]{0, 52, 0, 0, 0}),
            new ProfileKeyButtonParam(73, 6, new byte[]{0, 40, 0, 0, 0}),
            new ProfileKeyButtonParam(74, 6, new byte[]{0, 92, 0, 0, 0}),
            new ProfileKeyButtonParam(75, 6, new byte[]{0, 93, 0, 0, 0}),
            new ProfileKeyButtonParam(76, 6, new byte[]{0, 94, 0, 0, 0}),
            new ProfileKeyButtonParam(78, 6, new byte[]{2, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(80, 6, new byte[]{0, 29, 0, 0, 0}),
            new ProfileKeyButtonParam(81, 6, new byte[]{0, 27, 0, 0, 0}),
            new ProfileKeyButtonParam(82, 6, new byte[]{0, 6, 0, 0, 0}),
            new ProfileKeyButtonParam(83, 6, new byte[]{0, 25, 0, 0, 0}),
            new ProfileKeyButtonParam(84, 6, new byte[]{0, 5, 0, 0, 0}),
            new ProfileKeyButtonParam(85, 6, new byte[]{0, 17, 0, 0, 0}),
            new ProfileKeyButtonParam(86, 6, new byte[]{0, 16, 0, 0, 0}),
            new ProfileKeyButtonParam(87, 6, new byte[]{0, 54, 0, 0, 0}),
            new ProfileKeyButtonParam(88, 6, new byte[]{0, 55, 0, 0, 0}),
            new ProfileKeyButtonParam(89, 6, new byte[]{0, 56, 0, 0, 0}),
            new ProfileKeyButtonParam(91, 6, new byte[]{32, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(92, 6, new byte[]{0, 82, 0, 0, 0}),
            new ProfileKeyButtonParam(93, 6, new byte[]{0, 89, 0, 0, 0}),
            new ProfileKeyButtonParam(94, 6, new byte[]{0, 90, 0, 0, 0}),
            new ProfileKeyButtonParam(95, 6, new byte[]{0, 91, 0, 0, 0}),
            new ProfileKeyButtonParam(96, 6, new byte[]{0, 88, 0, 0, 0}),
            new ProfileKeyButtonParam(97, 6, new byte[]{1, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(98, 47, new byte[5]),
            new ProfileKeyButtonParam(99, 6, new byte[]{4, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(102, 6, new byte[]{0, 44, 0, 0, 0}),
            new ProfileKeyButtonParam(106, 53, new byte[]{4, 1, 0, 0, 0}),
            new ProfileKeyButtonParam(107, 10, new byte[]{64, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(108, 6, new byte[]{0, 101, 0, 0, 0}),
            new ProfileKeyButtonParam(109, 6, new byte[]{16, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(110, 48, new byte[]{0, 1, 0, 0, 0}),
            new ProfileKeyButtonParam(111, 6, new byte[]{0, 81, 0, 0, 0}),
            new ProfileKeyButtonParam(112, 48, new byte[5]),
            new ProfileKeyButtonParam(113, 6, new byte[]{0, 98, 0, 0, 0}),
            new ProfileKeyButtonParam(114, 6, new byte[]{0, 99, 0, 0, 0}),
            new ProfileKeyButtonParam(116, 8, new byte[]{1, 131, 0, 0, 0}),
            new ProfileKeyButtonParam(119, 8, new byte[]{1, 146, 0, 0, 0})
        };

        /// <summary>
        /// Default Mac rows for the normal layer, filled by SetDefaultParam at the same positions
        /// as s_keyMap. The table differs from s_keyMap only in these rows: 2 to 13 (2 to 12 use
        /// second argument 8), 98 and 99 (their first bytes 8 and 4 are swapped), 106 (first byte
        /// 128 instead of 64) and 109 (64 instead of 16). All other rows match exactly, including
        /// 107, 116 and 119.
        /// </summary>
        private static readonly ProfileKeyButtonParam[] s_macKeyMap = new ProfileKeyButtonParam[]
        {
            new ProfileKeyButtonParam(1, 6, new byte[]{0, 41, 0, 0, 0}),
            new ProfileKeyButtonParam(2, 8, new byte[]{0, 112, 0, 0, 0}),
            new ProfileKeyButtonParam(3, 8, new byte[]{0, 111, 0, 0, 0}),
            new ProfileKeyButtonParam(4, 8, new byte[]{2, 159, 0, 0, 0}),
            new ProfileKeyButtonParam(5, 8, new byte[]{2, 33, 0, 0, 0}),
            new ProfileKeyButtonParam(6, 8, new byte[]{0, 183, 0, 0, 0}),
            new ProfileKeyButtonParam(7, 8, new byte[]{0, 182, 0, 0, 0}),
            new ProfileKeyButtonParam(8, 8, new byte[]{0, 205, 0, 0, 0}),
            new ProfileKeyButtonParam(9, 8, new byte[]{0, 181, 0, 0, 0}),
            new ProfileKeyButtonParam(10, 8, new byte[]{0, 234, 0, 0, 0}),
            new ProfileKeyButtonParam(11, 8, new byte[]{0, 233, 0, 0, 0}),
            new ProfileKeyButtonParam(12, 8, new byte[]{0, 226, 0, 0, 0}),
            new ProfileKeyButtonParam(13, 6, new byte[]{80, 169, 0, 0, 0}),
            new ProfileKeyButtonParam(14, 6, new byte[]{0, 70, 0, 0, 0}),
            new ProfileKeyButtonParam(15, 6, new byte[]{0, 71, 0, 0, 0}),
            new ProfileKeyButtonParam(16, 6, new byte[]{0, 72, 0, 0, 0}),
            new ProfileKeyButtonParam(17, 6, new byte[]{0, 53, 0, 0, 0}),
            new ProfileKeyButtonParam(18, 6, new byte[]{0, 30, 0, 0, 0}),
            new ProfileKeyButtonParam(19, 6, new byte[]{0, 31, 0, 0, 0}),
            new ProfileKeyButtonParam(20, 6, new byte[]{0, 32, 0, 0, 0}),
            new ProfileKeyButtonParam(21, 6, new byte[]{0, 33, 0, 0, 0}),
            new ProfileKeyButtonParam(22, 6, new byte[]{0, 34, 0, 0, 0}),
            new ProfileKeyButtonParam(23, 6, new byte[]{0, 35, 0, 0, 0}),
            new ProfileKeyButtonParam(24, 6, new byte[]{0, 36, 0, 0, 0}),
            new ProfileKeyButtonParam(25, 6, new byte[]{0, 37, 0, 0, 0}),
            new ProfileKeyButtonParam(26, 6, new byte[]{0, 38, 0, 0, 0}),
            new ProfileKeyButtonParam(27, 6, new byte[]{0, 39, 0, 0, 0}),
            new ProfileKeyButtonParam(28, 6, new byte[]{0, 45, 0, 0, 0}),
            new ProfileKeyButtonParam(29, 6, new byte[]{0, 46, 0, 0, 0}),
            new ProfileKeyButtonParam(31, 6, new byte[]{0, 42, 0, 0, 0}),
            new ProfileKeyButtonParam(32, 6, new byte[]{0, 73, 0, 0, 0}),
            new ProfileKeyButtonParam(33, 6, new byte[]{0, 74, 0, 0, 0}),
            new ProfileKeyButtonParam(34, 6, new byte[]{0, 75, 0, 0, 0}),
            new ProfileKeyButtonParam(35, 6, new byte[]{0, 83, 0, 0, 0}),
            new ProfileKeyButtonParam(36, 6, new byte[]{0, 84, 0, 0, 0}),
            new ProfileKeyButtonParam(37, 6, new byte[]{0, 85, 0, 0, 0}),
            new ProfileKeyButtonParam(38, 6, new byte[]{0, 86, 0, 0, 0}),
            new ProfileKeyButtonParam(39, 6, new byte[]{0, 43, 0, 0, 0}),
            new ProfileKeyButtonParam(40, 6, new byte[]{0, 20, 0, 0, 0}),
            new ProfileKeyButtonParam(41, 6, new byte[]{0, 26, 0, 0, 0}),
            new ProfileKeyButtonParam(42, 6, new byte[]{0, 8, 0, 0, 0}),
            new ProfileKeyButtonParam(43, 6, new byte[]{0, 21, 0, 0, 0}),
            new ProfileKeyButtonParam(44, 6, new byte[]{0, 23, 0, 0, 0}),
            new ProfileKeyButtonParam(45, 6, new byte[]{0, 28, 0, 0, 0}),
            new ProfileKeyButtonParam(46, 6, new byte[]{0, 24, 0, 0, 0}),
            new ProfileKeyButtonParam(47, 6, new byte[]{0, 12, 0, 0, 0}),
            new ProfileKeyButtonParam(48, 6, new byte[]{0, 18, 0, 0, 0}),
            new ProfileKeyButtonParam(49, 6, new byte[]{0, 19, 0, 0, 0}),
            new ProfileKeyButtonParam(50, 6, new byte[]{0, 47, 0, 0, 0}),
            new ProfileKeyButtonParam(51, 6, new byte[]{0, 48, 0, 0, 0}),
            new ProfileKeyButtonParam(52, 6, new byte[]{0, 49, 0, 0, 0}),
            new ProfileKeyButtonParam(53, 6, new byte[]{0, 76, 0, 0, 0}),
            new ProfileKeyButtonParam(54, 6, new byte[]{0, 77, 0, 0, 0}),
            new ProfileKeyButtonParam(55, 6, new byte[]{0, 78, 0, 0, 0}),
            new ProfileKeyButtonParam(56, 6, new byte[]{0, 95, 0, 0, 0}),
            new ProfileKeyButtonParam(57, 6, new byte[]{0, 96, 0, 0, 0}),
            new ProfileKeyButtonParam(58, 6, new byte[]{0, 97, 0, 0, 0}),
            new ProfileKeyButtonParam(59, 6, new byte[]{0, 87, 0, 0, 0}),
            new ProfileKeyButtonParam(60, 6, new byte[]{0, 57, 0, 0, 0}),
            new ProfileKeyButtonParam(61, 6, new byte[]{0, 4, 0, 0, 0}),
            new ProfileKeyButtonParam(62, 6, new byte[]{0, 22, 0, 0, 0}),
            new ProfileKeyButtonParam(63, 6, new byte[]{0, 7, 0, 0, 0}),
            new ProfileKeyButtonParam(64, 6, new byte[]{0, 9, 0, 0, 0}),
            new ProfileKeyButtonParam(65, 6, new byte[]{0, 10, 0, 0, 0}),
            new ProfileKeyButtonParam(66, 6, new byte[]{0, 11, 0, 0, 0}),
            new ProfileKeyButtonParam(67, 6, new byte[]{0, 13, 0, 0, 0}),
            new ProfileKeyButtonParam(68, 6, new byte[]{0, 14, 0, 0, 0}),
            new ProfileKeyButtonParam(69, 6, new byte[]{0, 15, 0, 0, 0}),
            new ProfileKeyButtonParam(70, 6, new byte[]{0, 51, 0, 0, 0}),
            new ProfileKeyButtonParam(71, 6, new byte[]{0, 52, 0, 0, 0}),
            new ProfileKeyButtonParam(73, 6, new byte[]{0, 40, 0, 0, 0}),
            new ProfileKeyButtonParam(74, 6, new byte[]{0, 92, 0, 0, 0}),
            new ProfileKeyButtonParam(75, 6, new byte[]{0, 93, 0, 0, 0}),
            new ProfileKeyButtonParam(76, 6, new byte[]{0, 94, 0, 0, 0}),
            new ProfileKeyButtonParam(78, 6, new byte[]{2, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(80, 6, new byte[]{0, 29, 0, 0, 0}),
            new ProfileKeyButtonParam(81, 6, new byte[]{0, 27, 0, 0, 0}),
            new ProfileKeyButtonParam(82, 6, new byte[]{0, 6, 0, 0, 0}),
            new ProfileKeyButtonParam(83, 6, new byte[]{0, 25, 0, 0, 0}),
            new ProfileKeyButtonParam(84, 6, new byte[]{0, 5, 0, 0, 0}),
            new ProfileKeyButtonParam(85, 6, new byte[]{0, 17, 0, 0, 0}),
            new ProfileKeyButtonParam(86, 6, new byte[]{0, 16, 0, 0, 0}),
            new ProfileKeyButtonParam(87, 6, new byte[]{0, 54, 0, 0, 0}),
            new ProfileKeyButtonParam(88, 6, new byte[]{0, 55, 0, 0, 0}),
            new ProfileKeyButtonParam(89, 6, new byte[]{0, 56, 0, 0, 0}),
            new ProfileKeyButtonParam(91, 6, new byte[]{32, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(92, 6, new byte[]{0, 82, 0, 0, 0}),
            new ProfileKeyButtonParam(93, 6, new byte[]{0, 89, 0, 0, 0}),
            new ProfileKeyButtonParam(94, 6, new byte[]{0, 90, 0, 0, 0}),
            new ProfileKeyButtonParam(95, 6, new byte[]{0, 91, 0, 0, 0}),
            new ProfileKeyButtonParam(96, 6, new byte[]{0, 88, 0, 0, 0}),
            new ProfileKeyButtonParam(97, 6, new byte[]{1, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(98, 6, new byte[]{4, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(99, 6, new byte[]{8, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(102, 6, new byte[]{0, 44, 0, 0, 0}),
            new ProfileKeyButtonParam(106, 6, new byte[]{128, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(107, 10, new byte[]{64, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(108, 6, new byte[]{0, 101, 0, 0, 0}),
            new ProfileKeyButtonParam(109, 6, new byte[]{64, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(110, 6, new byte[]{0, 80, 0, 0, 0}),
            new ProfileKeyButtonParam(111, 6, new byte[]{0, 81, 0, 0, 0}),
            new ProfileKeyButtonParam(112, 6, new byte[]{0, 79, 0, 0, 0}),
            new ProfileKeyButtonParam(113, 6, new byte[]{0, 98, 0, 0, 0}),
            new ProfileKeyButtonParam(114, 6, new byte[]{0, 99, 0, 0, 0}),
            new ProfileKeyButtonParam(116, 8, new byte[]{1, 131, 0, 0, 0}),
            new ProfileKeyButtonParam(119, 8, new byte[]{1, 146, 0, 0, 0})
        };

        /// <summary>
        /// Default Mac rows for the Fn layer, filled at the same positions as s_fnKeyMap. The table
        /// mirrors s_fnKeyMap with these exceptions. Rows 2 to 12 take the normal-layer values from
        /// s_keyMap with second argument 6, and row 49 is the ordinary row from s_keyMap. Rows 98
        /// and 99 trade entries, so 99 carries the 47 entry with zero bytes and 98 carries first
        /// byte 4. Row 109 takes the Mac value 64 used in s_macKeyMap.
        /// </summary>
        private static readonly ProfileKeyButtonParam[] s_macFnKeyMap = new ProfileKeyButtonParam[]
        {
            new ProfileKeyButtonParam(1, 44, new byte[]{0, 3, 0, 0, 0}),
            new ProfileKeyButtonParam(2, 6, new byte[]{0, 58, 0, 0, 0}),
            new ProfileKeyButtonParam(3, 6, new byte[]{0, 59, 0, 0, 0}),
            new ProfileKeyButtonParam(4, 6, new byte[]{0, 60, 0, 0, 0}),
            new ProfileKeyButtonParam(5, 6, new byte[]{0, 61, 0, 0, 0}),
            new ProfileKeyButtonParam(6, 6, new byte[]{0, 62, 0, 0, 0}),
            new ProfileKeyButtonParam(7, 6, new byte[]{0, 63, 0, 0, 0}),
            new ProfileKeyButtonParam(8, 6, new byte[]{0, 64, 0, 0, 0}),
            new ProfileKeyButtonParam(9, 6, new byte[]{0, 65, 0, 0, 0}),
            new ProfileKeyButtonParam(10, 6, new byte[]{0, 66, 0, 0, 0}),
            new ProfileKeyButtonParam(11, 6, new byte[]{0, 67, 0, 0, 0}),
            new ProfileKeyButtonParam(12, 6, new byte[]{0, 68, 0, 0, 0}),
            new ProfileKeyButtonParam(13, 45, new byte[5]),
            new ProfileKeyButtonParam(14, 6, new byte[]{0, 70, 0, 0, 0}),
            new ProfileKeyButtonParam(15, 6, new byte[]{0, 71, 0, 0, 0}),
            new ProfileKeyButtonParam(16, 6, new byte[]{0, 72, 0, 0, 0}),
            new ProfileKeyButtonParam(17, 6, new byte[]{0, 53, 0, 0, 0}),
            new ProfileKeyButtonParam(18, 216, new byte[]{1, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(19, 216, new byte[]{2, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(20, 216, new byte[]{3, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(21, 216, new byte[]{4, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(22, 6, new byte[]{0, 34, 0, 0, 0}),
            new ProfileKeyButtonParam(23, 6, new byte[]{0, 35, 0, 0, 0}),
            new ProfileKeyButtonParam(24, 6, new byte[]{0, 36, 0, 0, 0}),
            new ProfileKeyButtonParam(25, 6, new byte[]{0, 37, 0, 0, 0}),
            new ProfileKeyButtonParam(26, 6, new byte[]{0, 38, 0, 0, 0}),
            new ProfileKeyButtonParam(27, 6, new byte[]{0, 39, 0, 0, 0}),
            new ProfileKeyButtonParam(28, 6, new byte[]{0, 45, 0, 0, 0}),
            new ProfileKeyButtonParam(29, 6, new byte[]{0, 46, 0, 0, 0}),
            new ProfileKeyButtonParam(31, 219, new byte[5]),
            new ProfileKeyButtonParam(32, 6, new byte[]{0, 73, 0, 0, 0}),
            new ProfileKeyButtonParam(33, 6, new byte[]{0, 74, 0, 0, 0}),
            new ProfileKeyButtonParam(34, 6, new byte[]{0, 75, 0, 0, 0}),
            new ProfileKeyButtonParam(35, 6, new byte[]{0, 83, 0, 0, 0}),
            new ProfileKeyButtonParam(36, 6, new byte[]{0, 84, 0, 0, 0}),
            new ProfileKeyButtonParam(37, 6, new byte[]{0, 85, 0, 0, 0}),
            new ProfileKeyButtonParam(38, 6, new byte[]{0, 86, 0, 0, 0}),
            new ProfileKeyButtonParam(39, 6, new byte[]{0, 43, 0, 0, 0}),
            new ProfileKeyButtonParam(40, 6, new byte[]{0, 20, 0, 0, 0}),
            new ProfileKeyButtonParam(41, 6, new byte[]{0, 26, 0, 0, 0}),
            new ProfileKeyButtonParam(42, 6, new byte[]{0, 8, 0, 0, 0}),
            new ProfileKeyButtonParam(43, 6, new byte[]{0, 21, 0, 0, 0}),
            new ProfileKeyButtonParam(44, 6, new byte[]{0, 23, 0, 0, 0}),
            new ProfileKeyButtonParam(45, 6, new byte[]{0, 28, 0, 0, 0}),
            new ProfileKeyButtonParam(46, 6, new byte[]{0, 24, 0, 0, 0}),
            new ProfileKeyButtonParam(47, 6, new byte[]{0, 12, 0, 0, 0}),
            new ProfileKeyButtonParam(48, 6, new byte[]{0, 18, 0, 0, 0}),
            new ProfileKeyButtonParam(49, 6, new byte[]{0, 19, 0, 0, 0}),
            new ProfileKeyButtonParam(50, 30, new byte[5]),
            new ProfileKeyButtonParam(51, 55, new byte[]{1, 1, 0, 0, 0}),
            new ProfileKeyButtonParam(52, 6, new byte[]{0, 49, 0, 0, 0}),
            new ProfileKeyButtonParam(53, 55, new byte[]{1, 255, 0, 0, 0}),
            new ProfileKeyButtonParam(54, 6, new byte[]{0, 77, 0, 0, 0}),
            new ProfileKeyButtonParam(55, 6, new byte[]{0, 78, 0, 0, 0}),
            new ProfileKeyButtonParam(56, 6, new byte[]{0, 95, 0, 0, 0}),
            new ProfileKeyButtonParam(57, 6, new byte[]{0, 96, 0, 0, 0}),
            new ProfileKeyButtonParam(58, 6, new byte[]{0, 97, 0, 0, 0}),
            new ProfileKeyButtonParam(59, 6, new byte[]{0, 87, 0, 0, 0}),
            new ProfileKeyButtonParam(60, 6, new byte[]{0, 57, 0, 0, 0}),
            new ProfileKeyButtonParam(61, 6, new byte[]{0, 4, 0, 0, 0}),
            new ProfileKeyButtonParam(62, 6, new byte[]{0, 22, 0, 0, 0}),
            new ProfileKeyButtonParam(63, 6, new byte[]{0, 7, 0, 0, 0}),
            new ProfileKeyButtonParam(64, 6, new byte[]{0, 9, 0, 0, 0}),
            new ProfileKeyButtonParam(65, 6, new byte[]{0, 10, 0, 0, 0}),
            new ProfileKeyButtonParam(66, 6, new byte[]{0, 11, 0, 0, 0}),
            new ProfileKeyButtonParam(67, 6, new byte[]{0, 13, 0, 0, 0}),
            new ProfileKeyButtonParam(68, 6, new byte[]{0, 14, 0, 0, 0}),
            new ProfileKeyButtonParam(69, 6, new byte[]{0, 15, 0, 0, 0}),
            new ProfileKeyButtonParam(70, 6, new byte[]{0, 51, 0, 0, 0}),
            new ProfileKeyButtonParam(71, 6, new byte[]{0, 52, 0, 0, 0}),
            new ProfileKeyButtonParam(73, 6, new byte[]{0, 40, 0, 0, 0}),
            new ProfileKeyButtonParam(74, 6, new byte[]{0, 92, 0, 0, 0}),
            new ProfileKeyButtonParam(75, 6, new byte[]{0, 93, 0, 0, 0}),
            new ProfileKeyButtonParam(76, 6, new byte[]{0, 94, 0, 0, 0}),
            new ProfileKeyButtonParam(78, 6, new byte[]{2, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(80, 6, new byte[]{0, 29, 0, 0, 0}),
            new ProfileKeyButtonParam(81, 6, new byte[]{0, 27, 0, 0, 0}),
            new ProfileKeyButtonParam(82, 6, new byte[]{0, 6, 0, 0, 0}),
            new ProfileKeyButtonParam(83, 6, new byte[]{0, 25, 0, 0, 0}),
            new ProfileKeyButtonParam(84, 6, new byte[]{0, 5, 0, 0, 0}),
            new ProfileKeyButtonParam(85, 6, new byte[]{0, 17, 0, 0, 0}),
            new ProfileKeyButtonParam(86, 6, new byte[]{0, 16, 0, 0, 0}),
            new ProfileKeyButtonParam(87, 6, new byte[]{0, 54, 0, 0, 0}),
            new ProfileKeyButtonParam(88, 6, new byte[]{0, 55, 0, 0, 0}),
            new ProfileKeyButtonParam(89, 6, new byte[]{0, 56, 0, 0, 0}),
            new ProfileKeyButtonParam(91, 6, new byte[]{32, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(92, 6, new byte[]{0, 82, 0, 0, 0}),
            new ProfileKeyButtonParam(93, 6, new byte[]{0, 89, 0, 0, 0}),
            new ProfileKeyButtonParam(94, 6, new byte[]{0, 90, 0, 0, 0}),
            new ProfileKeyButtonParam(95, 6, new byte[]{0, 91, 0, 0, 0}),
            new ProfileKeyButtonParam(96, 6, new byte[]{0, 88, 0, 0, 0}),
            new ProfileKeyButtonParam(97, 6, new byte[]{1, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(98, 6, new byte[]{4, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(99, 47, new byte[5]),
            new ProfileKeyButtonParam(102, 6, new byte[]{0, 44, 0, 0, 0}),
            new ProfileKeyButtonParam(106, 53, new byte[]{4, 1, 0, 0, 0}),
            new ProfileKeyButtonParam(107, 10, new byte[]{64, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(108, 6, new byte[]{0, 101, 0, 0, 0}),
            new ProfileKeyButtonParam(109, 6, new byte[]{64, 0, 0, 0, 0}),
            new ProfileKeyButtonParam(110, 48, new byte[]{0, 1, 0, 0, 0}),
            new ProfileKeyButtonParam(111, 6, new byte[]{0, 81, 0, 0, 0}),
            new ProfileKeyButtonParam(112, 48, new byte[5]),
            new ProfileKeyButtonParam(113, 6, new byte[]{0, 98, 0, 0, 0}),
            new ProfileKeyButtonParam(114, 6, new byte[]{0, 99, 0, 0, 0}),
            new ProfileKeyButtonParam(116, 8, new byte[]{1, 131, 0, 0, 0}),
            new ProfileKeyButtonParam(119, 8, new byte[]{1, 146, 0, 0, 0})
        };

        /// <summary>
        /// A public parameterless constructor is what XmlSerializer needs to create instances. The
        /// implicit base parameterless constructor runs first, then the profile is given the full
        /// default key and lighting set.
        /// </summary>
        public TK51QRT8K0160Profile()
        {
            // Fills all four key lists and the lighting list, so a new instance never starts with
            // empty key or lighting lists.
            SetDefaultParam();
        }

        /// <summary>
        /// Passes id, profileId, name and isOnBoard to the base constructor unchanged; none of them
        /// is checked here. The defaults are then loaded on top of whatever the base constructor
        /// set up.
        /// </summary>
        public TK51QRT8K0160Profile(int id, byte profileId, string name, bool isOnBoard) : base(id, profileId, name, isOnBoard)
        {
            // Runs after the base constructor, so the defaults loaded here replace any key or
            // lighting entries the base constructor may have added.
            SetDefaultParam();
        }

        /// <summary>
        /// Builds a profile of this model from another profile. The implicit base parameterless
        /// constructor runs first, then defaults are loaded and the source is copied over them.
        /// </summary>
        public TK51QRT8K0160Profile(ProfileBase profile)
        {
            // Defaults must come before Copy. Running them afterwards would clear and refill the
            // lists, which would discard everything Copy wrote.
            SetDefaultParam();
            // Whatever Copy sets from the source replaces the defaults just loaded. Anything Copy
            // leaves untouched keeps its default value.
            Copy(profile);
        }

        /// <summary>
        /// XmlSerializer neither writes nor reads this property, so the region count always comes
        /// from code and never from a saved profile.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override int DEFAULT_LED_REGION_COUNT
        {
            // Computed on every read; the property has no backing field.
            get
            {
                // One lighting region. SetDefaultParam reads DEFAULT_LED_REGION_ID at every index
                // below this value, so raising it requires growing _defaultLedIds to match. For
                // example, a count of 2 with the one-element array throws IndexOutOfRangeException
                // when i reaches 1.
                return 1;
            }
        }
        
        /// <summary>
        /// Excluded from XML serialization like the count, so region ids are never read back from a
        /// saved profile.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override byte[] DEFAULT_LED_REGION_ID
        {
            // The getter has no guard and no copy; it returns whatever _defaultLedIds holds.
            get
            {
                // Returns the field's array object itself, not a copy, so all reads of this
                // property see the same array.
                return _defaultLedIds;
            }
        }

        // Fills the key maps and lighting defaults from the static tables of this model
        public override void SetDefaultParam()
        {        
            // Clearing first makes repeated calls reset the lists instead of appending. For
            // example, calling SetDefaultParam twice leaves 106 entries, not 212.
            ButtonsParam.Clear();
            // The Mac list is cleared together with the normal list because the loop below refills
            // both in one pass.
            MacButtonsParam.Clear();
            // The bound comes from s_keyMap alone, but the body also indexes s_macKeyMap. A
            // shorter Mac table would throw IndexOutOfRangeException, and a longer one would have
            // its extra rows ignored. The two tables currently both have 106 rows.
            for (int i = 0; i < s_keyMap.Length; i++)
            {
                // The list receives a new ProfileKeyButtonParam built from the static row, so the
                // shared static object itself is never placed in a profile's list.
                ButtonsParam.Add(new ProfileKeyButtonParam(s_keyMap[i]));
                // Uses the same index i as the line above, so position i in ButtonsParam and
                // position i in MacButtonsParam describe the same key index.
                MacButtonsParam.Add(new ProfileKeyButtonParam(s_macKeyMap[i]));
            }

            // Both Fn lists are cleared before refilling for the same reason as the normal lists:
            // repeated calls must not duplicate rows.
            FnButtonsParam.Clear();
            // Cleared together with FnButtonsParam because the following loop refills both in one
            // pass.
            MacFnButtonsParam.Clear();
            // The bound comes from s_fnKeyMap while s_macFnKeyMap is indexed too, so both tables
            // must keep the same row count and order. Both currently have 106 rows.
            for (int i = 0; i < s_fnKeyMap.Length; i++)
            {
                // Each Fn row is wrapped in a new object, as in the normal-layer loop, so the
                // static Fn table object stays out of the list.
                FnButtonsParam.Add(new ProfileKeyButtonParam(s_fnKeyMap[i]));
                // Filled at the same index as the Fn list, keeping FnButtonsParam and
                // MacFnButtonsParam aligned position by position.
                MacFnButtonsParam.Add(new ProfileKeyButtonParam(s_macFnKeyMap[i]));
            }
            
            //init LedParams
            LedParams.Clear();
            // Builds one lighting entry per region. The count comes from the overridable
            // DEFAULT_LED_REGION_COUNT property, which is currently 1, so this loop adds exactly
            // one entry.
            for (int i = 0; i < DEFAULT_LED_REGION_COUNT; i++)
            {
                // Each region gets its own ProfileLedParam, so changing one region's settings
                // later never affects another region's entry.
                ProfileLedParam param = new ProfileLedParam();
                // The region index selects the starting effect value. With the values shown,
                // region 0 takes the first branch.
                if(i == 0)
                {
                    // The first region starts with effect value 13; the number is stored as is.
                    param.ActiveEffect = 13;
                }
                else if(i == 1)
                {
                    param.ActiveEffect = 11;
                }
                // Brightness, speed and flag are set the same way for every region, whatever its
                // index.
                param.Brightness = 3;
                // Stored as the raw number 4 with no conversion here.
                param.Speed = 4;
                // The flag starts at zero for each new region entry.
                param.Flag = 0;
                // A new three-byte list is created for every region, so regions never share one
                // ColorList object.
                param.ColorList = new List<byte>{ 0xFB, 0xC9, 0x31 };
                // The region id is taken from the id array at the same index. With the current
                // array, region 0 gets id 1. An index beyond the array's length throws
                // IndexOutOfRangeException.
                param.RegionId = DEFAULT_LED_REGION_ID[i];

                // A new array holds four zero bytes, since new byte arrays start zeroed. HyLed is
                // dereferenced directly after construction, so this code relies on the
                // ProfileLedParam constructor creating it.
                param.HyLed.BackColor = new byte[4];
                // The remaining HyLed settings are raw byte values written as is, with no range
                // checks in this method.
                param.HyLed.LedOn = 1;
                // SleepTime is set to 0x0A, which is 10 in decimal; the method applies no unit or
                // range check.
                param.HyLed.SleepTime = 0x0A;
                // ControlByte starts at 1 for every region, like LedOn.
                param.HyLed.ControlByte = 1;
                // A new 32-byte array is created on every pass of the loop, so each region's
                // Colors is a separate object.
                param.HyLed.Colors = new byte[]{0x00,0x00,0xFF,0xFF,0x00,0xFF,0x00,0xFF,0x00,0xFF,0x80,0xFF,0xFF,0x00,0x00,0xFF,0xFF,0x00,0xFF,0xFF,0xFF,0xFF,0x00,0xFF,0xFF,0xFF,0xFF,0xFF,0xFF,0x00,0x00,0xFF}; ;
                
                // The entry is added only after every field is set, so the list never holds a
                // partly filled region entry.
                LedParams.Add(param);
            }
        }

    }
}
