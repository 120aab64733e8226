/*
 * Sets up the factory defaults for one keyboard profile type. Four static tables give, for each
 * physical key id, a KeyMacroType and a five-byte payload for four layers: the normal layer, the
 * Mac layer, the Fn layer and the Mac Fn layer. Every constructor runs SetDefaultParam, which
 * empties the button lists held by the base classes and refills them with new
 * ProfileKeyButtonParam objects built from the tables. It pairs each table with its Mac
 * counterpart by array index, not by key id. It then rebuilds the LED list, one ProfileLedParam
 * per region, using the region count and ids from the two overridden properties. The tables are
 * static and shared by all instances, while the lists belong to each profile.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using BelteTor;

namespace BelteTor
{
    /// <summary>
    /// Static fields are not written by the .NET binary or XML serializers, so the four tables are
    /// never stored with a saved profile. They are private, and SetDefaultParam is the only code
    /// that reads them. The two [XmlIgnore] properties are also left out of XML output, so the LED
    /// region count and ids always come from code, never from a file.
    /// </summary>
    [Serializable()]
    public class TK52L0145Profile : HyKeyboardTravelProfile
    {
        #region 属性

        /// <summary>
        /// Default layer. Each entry holds a key id, a KeyMacroType cast to byte, and a five-byte
        /// payload. Every entry is KeyMain except id 107, the only KeyShift entry. Every payload
        /// has a nonzero value in exactly one of its first two bytes, and bytes three to five are
        /// zero. Key ids are not in ascending order: ids 1 to 13 and 98 come last. No code here
        /// looks an entry up by id; SetDefaultParam walks this array by index and reads s_macKeyMap
        /// at the same index.
        /// </summary>
        private static readonly ProfileKeyButtonParam[] s_keyMap = new ProfileKeyButtonParam[]
        {
            new ProfileKeyButtonParam(17,(byte)KeyMacroType.KeyMain,new byte[]{0,53,0,0,0}),
            new ProfileKeyButtonParam(18,(byte)KeyMacroType.KeyMain,new byte[]{0,30,0,0,0}),
            new ProfileKeyButtonParam(19,(byte)KeyMacroType.KeyMain,new byte[]{0,31,0,0,0}),
            new ProfileKeyButtonParam(20,(byte)KeyMacroType.KeyMain,new byte[]{0,32,0,0,0}),
            new ProfileKeyButtonParam(21,(byte)KeyMacroType.KeyMain,new byte[]{0,33,0,0,0}),
            new ProfileKeyButtonParam(22,(byte)KeyMacroType.KeyMain,new byte[]{0,34,0,0,0}),
            new ProfileKeyButtonParam(23,(byte)KeyMacroType.KeyMain,new byte[]{0,35,0,0,0}),
            new ProfileKeyButtonParam(24,(byte)KeyMacroType.KeyMain,new byte[]{0,36,0,0,0}),
            new ProfileKeyButtonParam(25,(byte)KeyMacroType.KeyMain,new byte[]{0,37,0,0,0}),
            new ProfileKeyButtonParam(26,(byte)KeyMacroType.KeyMain,new byte[]{0,38,0,0,0}),
            new ProfileKeyButtonParam(27,(byte)KeyMacroType.KeyMain,new byte[]{0,39,0,0,0}),
            new ProfileKeyButtonParam(28,(byte)KeyMacroType.KeyMain,new byte[]{0,45,0,0,0}),
            new ProfileKeyButtonParam(29,(byte)KeyMacroType.KeyMain,new byte[]{0,46,0,0,0}),
            new ProfileKeyButtonParam(31,(byte)KeyMacroType.KeyMain,new byte[]{0,42,0,0,0}),
            new ProfileKeyButtonParam(39,(byte)KeyMacroType.KeyMain,new byte[]{0,43,0,0,0}),
            new ProfileKeyButtonParam(40,(byte)KeyMacroType.KeyMain,new byte[]{0,20,0,0,0}),
            new ProfileKeyButtonParam(41,(byte)KeyMacroType.KeyMain,new byte[]{0,26,0,0,0}),
            new ProfileKeyButtonParam(42,(byte)KeyMacroType.KeyMain,new byte[]{0,8,0,0,0}),
            new ProfileKeyButtonParam(43,(byte)KeyMacroType.KeyMain,new byte[]{0,21,0,0,0}),
            new ProfileKeyButtonParam(44,(byte)KeyMacroType.KeyMain,new byte[]{0,23,0,0,0}),
            new ProfileKeyButtonParam(45,(byte)KeyMacroType.KeyMain,new byte[]{0,28,0,0,0}),
            new ProfileKeyButtonParam(46,(byte)KeyMacroType.KeyMain,new byte[]{0,24,0,0,0}),
            new ProfileKeyButtonParam(47,(byte)KeyMacroType.KeyMain,new byte[]{0,12,0,0,0}),
            new ProfileKeyButtonParam(48,(byte)KeyMacroType.KeyMain,new byte[]{0,18,0,0,0}),
            new ProfileKeyButtonParam(49,(byte)KeyMacroType.KeyMain,new byte[]{0,19,0,0,0}),
            new ProfileKeyButtonParam(50,(byte)KeyMacroType.KeyMain,new byte[]{0,47,0,0,0}),
            new ProfileKeyButtonParam(51,(byte)KeyMacroType.KeyMain,new byte[]{0,48,0,0,0}),
            new ProfileKeyButtonParam(52,(byte)KeyMacroType.KeyMain,new byte[]{0,49,0,0,0}),
            new ProfileKeyButtonParam(60,(byte)KeyMacroType.KeyMain,new byte[]{0,57,0,0,0}),
            new ProfileKeyButtonParam(61,(byte)KeyMacroType.KeyMain,new byte[]{0,4,0,0,0}),
            new ProfileKeyButtonParam(62,(byte)KeyMacroType.KeyMain,new byte[]{0,22,0,0,0}),
            new ProfileKeyButtonParam(63,(byte)KeyMacroType.KeyMain,new byte[]{0,7,0,0,0}),
            new ProfileKeyButtonParam(64,(byte)KeyMacroType.KeyMain,new byte[]{0,9,0,0,0}),
            new ProfileKeyButtonParam(65,(byte)KeyMacroType.KeyMain,new byte[]{0,10,0,0,0}),
            new ProfileKeyButtonParam(66,(byte)KeyMacroType.KeyMain,new byte[]{0,11,0,0,0}),
            new ProfileKeyButtonParam(67,(byte)KeyMacroType.KeyMain,new byte[]{0,13,0,0,0}),
            new ProfileKeyButtonParam(68,(byte)KeyMacroType.KeyMain,new byte[]{0,14,0,0,0}),
            new ProfileKeyButtonParam(69,(byte)KeyMacroType.KeyMain,new byte[]{0,15,0,0,0}),
            new ProfileKeyButtonParam(70,(byte)KeyMacroType.KeyMain,new byte[]{0,51,0,0,0}),
            new ProfileKeyButtonParam(71,(byte)KeyMacroType.KeyMain,new byte[]{0,52,0,0,0}),
            new ProfileKeyButtonParam(73,(byte)KeyMacroType.KeyMain,new byte[]{0,40,0,0,0}),
            new ProfileKeyButtonParam(78,(byte)KeyMacroType.KeyMain,new byte[]{2,0,0,0,0}),
            new ProfileKeyButtonParam(80,(byte)KeyMacroType.KeyMain,new byte[]{0,29,0,0,0}),
            new ProfileKeyButtonParam(81,(byte)KeyMacroType.KeyMain,new byte[]{0,27,0,0,0}),
            new ProfileKeyButtonParam(82,(byte)KeyMacroType.KeyMain,new byte[]{0,6,0,0,0}),
            new ProfileKeyButtonParam(83,(byte)KeyMacroType.KeyMain,new byte[]{0,25,0,0,0}),
            new ProfileKeyButtonParam(84,(byte)KeyMacroType.KeyMain,new byte[]{0,5,0,0,0}),
            new ProfileKeyButtonParam(85,(byte)KeyMacroType.KeyMain,new byte[]{0,17,0,0,0}),
            new ProfileKeyButtonParam(86,(byte)KeyMacroType.KeyMain,new byte[]{0,16,0,0,0}),
            new ProfileKeyButtonParam(87,(byte)KeyMacroType.KeyMain,new byte[]{0,54,0,0,0}),
            new ProfileKeyButtonParam(88,(byte)KeyMacroType.KeyMain,new byte[]{0,55,0,0,0}),
            new ProfileKeyButtonParam(89,(byte)KeyMacroType.KeyMain,new byte[]{0,56,0,0,0}),
            new ProfileKeyButtonParam(91,(byte)KeyMacroType.KeyMain,new byte[]{32,0,0,0,0}),
            new ProfileKeyButtonParam(97,(byte)KeyMacroType.KeyMain,new byte[]{1,0,0,0,0}),
            new ProfileKeyButtonParam(107,(byte)KeyMacroType.KeyShift,new byte[]{64,0,0,0,0}),
            new ProfileKeyButtonParam(99,(byte)KeyMacroType.KeyMain,new byte[]{4,0,0,0,0}),
            new ProfileKeyButtonParam(102,(byte)KeyMacroType.KeyMain,new byte[]{0,44,0,0,0}),
            new ProfileKeyButtonParam(106,(byte)KeyMacroType.KeyMain,new byte[]{64,0,0,0,0}),
            new ProfileKeyButtonParam(53,(byte)KeyMacroType.KeyMain,new byte[]{0,76,0,0,0}),
            new ProfileKeyButtonParam(110,(byte)KeyMacroType.KeyMain,new byte[]{0,80,0,0,0}),
            new ProfileKeyButtonParam(92,(byte)KeyMacroType.KeyMain,new byte[]{0,82,0,0,0}),
            new ProfileKeyButtonParam(111,(byte)KeyMacroType.KeyMain,new byte[]{0,81,0,0,0}),
            new ProfileKeyButtonParam(34,(byte)KeyMacroType.KeyMain,new byte[]{0,75,0,0,0}),
            new ProfileKeyButtonParam(55,(byte)KeyMacroType.KeyMain,new byte[]{0,78,0,0,0}),
            new ProfileKeyButtonParam(112,(byte)KeyMacroType.KeyMain,new byte[]{0,79,0,0,0}),
            new ProfileKeyButtonParam(1,(byte)KeyMacroType.KeyMain,new byte[]{0,41,0,0,0}),
            new ProfileKeyButtonParam(2,(byte)KeyMacroType.KeyMain,new byte[]{0,58,0,0,0}),
            new ProfileKeyButtonParam(3,(byte)KeyMacroType.KeyMain,new byte[]{0,59,0,0,0}),
            new ProfileKeyButtonParam(4,(byte)KeyMacroType.KeyMain,new byte[]{0,60,0,0,0}),
            new ProfileKeyButtonParam(5,(byte)KeyMacroType.KeyMain,new byte[]{0,61,0,0,0}),
            new ProfileKeyButtonParam(6,(byte)KeyMacroType.KeyMain,new byte[]{0,62,0,0,0}),
            new ProfileKeyButtonParam(7,(byte)KeyMacroType.KeyMain,new byte[]{0,63,0,0,0}),
            new ProfileKeyButtonParam(8,(byte)KeyMacroType.KeyMain,new byte[]{0,64,0,0,0}),
            new ProfileKeyButtonParam(9,(byte)KeyMacroType.KeyMain,new byte[]{0,65,0,0,0}),
            new ProfileKeyButtonParam(10,(byte)KeyMacroType.KeyMain,new byte[]{0,66,0,0,0}),
            new ProfileKeyButtonParam(11,(byte)KeyMacroType.KeyMain,new byte[]{0,67,0,0,0}),
            new ProfileKeyButtonParam(12,(byte)KeyMacroType.KeyMain,new byte[]{0,68,0,0,0}),
            new ProfileKeyButtonParam(13,(byte)KeyMacroType.KeyMain,new byte[]{0,69,0,0,0}),
            new ProfileKeyButtonParam(98,(byte)KeyMacroType.KeyMain,new byte[]{8,0,0,0,0}),
        };

        /// <summary>
        /// Mac counterpart of s_keyMap, listed in the same key-id order so that SetDefaultParam can
        /// pair the two by index. Adding, removing or moving an entry in one table without doing
        /// the same at the same position in the other gives the Mac list the wrong key's setting,
        /// or runs the loop past the end of this array. Ids 17 through 112 and id 1 match s_keyMap,
        /// except that ids 99 and 98 swap their first payload byte: 8 and 4 here, against 4 and 8
        /// there.
        /// </summary>
        private static readonly ProfileKeyButtonParam[] s_macKeyMap = new ProfileKeyButtonParam[]
        {
            new ProfileKeyButtonParam(17,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 53, 0, 0, 0 }),
            new ProfileKeyButtonParam(18,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 30, 0, 0, 0 }),
            new ProfileKeyButtonParam(19,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 31, 0, 0, 0 }),
            new ProfileKeyButtonParam(20,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 32, 0, 0, 0 }),
            new ProfileKeyButtonParam(21,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 33, 0, 0, 0 }),
            new ProfileKeyButtonParam(22,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 34, 0, 0, 0 }),
            new ProfileKeyButtonParam(23,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 35, 0, 0, 0 }),
            new ProfileKeyButtonParam(24,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 36, 0, 0, 0 }),
            new ProfileKeyButtonParam(25,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 37, 0, 0, 0 }),
            new ProfileKeyButtonParam(26,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 38, 0, 0, 0 }),
            new ProfileKeyButtonParam(27,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 39, 0, 0, 0 }),
            new ProfileKeyButtonParam(28,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 45, 0, 0, 0 }),
            new ProfileKeyButtonParam(29,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 46, 0, 0, 0 }),
            new ProfileKeyButtonParam(31,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 42, 0, 0, 0 }),
            new ProfileKeyButtonParam(39,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 43, 0, 0, 0 }),
            new ProfileKeyButtonParam(40,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 20, 0, 0, 0 }),
            new ProfileKeyButtonParam(41,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 26, 0, 0, 0 }),
            new ProfileKeyButtonParam(42,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 8, 0, 0, 0 }),
            new ProfileKeyButtonParam(43,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 21, 0, 0, 0 }),
            new ProfileKeyButtonParam(44,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 23, 0, 0, 0 }),
            new ProfileKeyButtonParam(45,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 28, 0, 0, 0 }),
            new ProfileKeyButtonParam(46,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 24, 0, 0, 0 }),
            new ProfileKeyButtonParam(47,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 12, 0, 0, 0 }),
            new ProfileKeyButtonParam(48,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 18, 0, 0, 0 }),
            new ProfileKeyButtonParam(49,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 19, 0, 0, 0 }),
            new ProfileKeyButtonParam(50,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 47, 0, 0, 0 }),
            new ProfileKeyButtonParam(51,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 48, 0, 0, 0 }),
            new ProfileKeyButtonParam(52,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 49, 0, 0, 0 }),
            new ProfileKeyButtonParam(60,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 57, 0, 0, 0 }),
            new ProfileKeyButtonParam(61,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 4, 0, 0, 0 }),
            new ProfileKeyButtonParam(62,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 22, 0, 0, 0 }),
            new ProfileKeyButtonParam(63,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 7, 0, 0, 0 }),
            new ProfileKeyButtonParam(64,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 9, 0, 0, 0 }),
            new ProfileKeyButtonParam(65,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 10, 0, 0, 0 }),
            new ProfileKeyButtonParam(66,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 11, 0, 0, 0 }),
            new ProfileKeyButtonParam(67,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 13, 0, 0, 0 }),
            new ProfileKeyButtonParam(68,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 14, 0, 0, 0 }),
            new ProfileKeyButtonParam(69,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 15, 0, 0, 0 }),
            new ProfileKeyButtonParam(70,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 51, 0, 0, 0 }),
            new ProfileKeyButtonParam(71,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 52, 0, 0, 0 }),
            new ProfileKeyButtonParam(73,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 40, 0, 0, 0 }),
            new ProfileKeyButtonParam(78,(byte)KeyMacroType.KeyMain,new byte[]{ 2, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(80,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 29, 0, 0, 0 }),
            new ProfileKeyButtonParam(81,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 27, 0, 0, 0 }),
            new ProfileKeyButtonParam(82,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 6, 0, 0, 0 }),
            new ProfileKeyButtonParam(83,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 25, 0, 0, 0 }),
            new ProfileKeyButtonParam(84,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 5, 0, 0, 0 }),
            new ProfileKeyButtonParam(85,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 17, 0, 0, 0 }),
            new ProfileKeyButtonParam(86,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 16, 0, 0, 0 }),
            new ProfileKeyButtonParam(87,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 54, 0, 0, 0 }),
            new ProfileKeyButtonParam(88,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 55, 0, 0, 0 }),
            new ProfileKeyButtonParam(89,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 56, 0, 0, 0 }),
            new ProfileKeyButtonParam(91,(byte)KeyMacroType.KeyMain,new byte[]{ 32, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(97,(byte)KeyMacroType.KeyMain,new byte[]{ 1, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(107,(byte)KeyMacroType.KeyShift,new byte[]{ 64, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(99,(byte)KeyMacroType.KeyMain,new byte[]{ 8, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(102,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 44, 0, 0, 0 }),
            new ProfileKeyButtonParam(106,(byte)KeyMacroType.KeyMain,new byte[]{ 64, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(53,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 76, 0, 0, 0 }),
            new ProfileKeyButtonParam(110,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 80, 0, 0, 0 }),
            new ProfileKeyButtonParam(92,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 82, 0, 0, 0 }),
            new ProfileKeyButtonParam(111,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 81, 0, 0, 0 }),
            new ProfileKeyButtonParam(34,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 75, 0, 0, 0 }),
            new ProfileKeyButtonParam(55,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 78, 0, 0, 0 }),
            new ProfileKeyButtonParam(112,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 79, 0, 0, 0 }),
            new ProfileKeyButtonParam(1,(byte)KeyMacroType.KeyMain,new byte[]{0, 41, 0, 0, 0}),
            new ProfileKeyButtonParam(2,(byte)KeyMacroType.KeyAllSpecial,new byte[]{0, 112, 0, 0, 0}),
            new ProfileKeyButtonParam(3,(byte)KeyMacroType.KeyAllSpecial,new byte[]{0, 111, 0, 0, 0}),
            new ProfileKeyButtonParam(4,(byte)KeyMacroType.KeyAllSpecial,new byte[]{2, 159, 0, 0, 0}),
            new ProfileKeyButtonParam(5,(byte)KeyMacroType.KeyAllSpecial,new byte[]{2, 33, 0, 0, 0}),
            new ProfileKeyButtonParam(6,(byte)KeyMacroType.KeyAllSpecial,new byte[]{0, 183, 0, 0, 0}),
            new ProfileKeyButtonParam(7,(byte)KeyMacroType.KeyAllSpecial,new byte[]{0, 182, 0, 0, 0}),
            new ProfileKeyButtonParam(8,(byte)KeyMacroType.KeyAllSpecial,new byte[]{0, 205, 0, 0, 0}),
            new ProfileKeyButtonParam(9,(byte)KeyMacroType.KeyAllSpecial,new byte[]{0, 181, 0, 0, 0}),
            new ProfileKeyButtonParam(10,(byte)KeyMacroType.KeyAllSpecial,new byte[]{0, 234, 0, 0, 0}),
            new ProfileKeyButtonParam(11,(byte)KeyMacroType.KeyAllSpecial,new byte[]{0, 233, 0, 0, 0}),
            new ProfileKeyButtonParam(12,(byte)KeyMacroType.KeyAllSpecial,new byte[]{0, 226, 0, 0, 0}),
            new ProfileKeyButtonParam(13,(byte)KeyMacroType.KeyMain,new byte[]{80, 169, 0, 0, 0}),
            new ProfileKeyButtonParam(98,(byte)KeyMacroType.KeyMain,new byte[]{4, 0, 0, 0, 0}),
        };

        /// <summary>
        /// Fn layer, read at the same index as s_macFnKeyMap. Most rows repeat the s_keyMap entry
        /// for that id. The others are: ids 18 to 21, KeyFunction_NoConflict with first byte 1 to
        /// 4; id 49, KeyFunction_SwitchModeNoSpecialKey; id 50, KeyFunction_DPICircle; ids 51 and
        /// 102, KeyFunction_DPIUp and KeyFunction_DPIDown with different payloads; ids 110 and 112,
        /// both KeyFunction_SwitchWindows but with different payloads; id 1, KeyFunction_LedOnOff;
        /// ids 2 to 12, KeyAllSpecial; id 13, KeyFunction_Profile1; and id 98, KeyFunction_KeyMap.
        /// A new byte[5] payload is five zero bytes.
        /// </summary>
        private static readonly ProfileKeyButtonParam[] s_fnKeyMap = new ProfileKeyButtonParam[]
        {
            new ProfileKeyButtonParam(17,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 53, 0, 0, 0 }),
            new ProfileKeyButtonParam(18,(byte)KeyMacroType.KeyFunction_NoConflict,new byte[]{ 1, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(19,(byte)KeyMacroType.KeyFunction_NoConflict,new byte[]{ 2, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(20,(byte)KeyMacroType.KeyFunction_NoConflict,new byte[]{ 3, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(21,(byte)KeyMacroType.KeyFunction_NoConflict,new byte[]{ 4, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(22,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 34, 0, 0, 0 }),
            new ProfileKeyButtonParam(23,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 35, 0, 0, 0 }),
            new ProfileKeyButtonParam(24,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 36, 0, 0, 0 }),
            new ProfileKeyButtonParam(25,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 37, 0, 0, 0 }),
            new ProfileKeyButtonParam(26,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 38, 0, 0, 0 }),
            new ProfileKeyButtonParam(27,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 39, 0, 0, 0 }),
            new ProfileKeyButtonParam(28,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 45, 0, 0, 0 }),
            new ProfileKeyButtonParam(29,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 46, 0, 0, 0 }),
            new ProfileKeyButtonParam(31,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 42, 0, 0, 0 }),
            new ProfileKeyButtonParam(39,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 43, 0, 0, 0 }),
            new ProfileKeyButtonParam(40,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 20, 0, 0, 0 }),
            new ProfileKeyButtonParam(41,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 26, 0, 0, 0 }),
            new ProfileKeyButtonParam(42,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 8, 0, 0, 0 }),
            new ProfileKeyButtonParam(43,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 21, 0, 0, 0 }),
            new ProfileKeyButtonParam(44,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 23, 0, 0, 0 }),
            new ProfileKeyButtonParam(45,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 28, 0, 0, 0 }),
            new ProfileKeyButtonParam(46,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 24, 0, 0, 0 }),
            new ProfileKeyButtonParam(47,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 12, 0, 0, 0 }),
            new ProfileKeyButtonParam(48,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 18, 0, 0, 0 }),
            new ProfileKeyButtonParam(49,(byte)KeyMacroType.KeyFunction_SwitchModeNoSpecialKey,new byte[5]),
            new ProfileKeyButtonParam(50,(byte)KeyMacroType.KeyFunction_DPICircle,new byte[5]),
            new ProfileKeyButtonParam(51,(byte)KeyMacroType.KeyFunction_DPIUp,new byte[]{ 1, 1, 0, 0, 0 }),
            new ProfileKeyButtonParam(52,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 49, 0, 0, 0 }),
            new ProfileKeyButtonParam(60,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 57, 0, 0, 0 }),
            new ProfileKeyButtonParam(61,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 4, 0, 0, 0 }),
            new ProfileKeyButtonParam(62,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 22, 0, 0, 0 }),
            new ProfileKeyButtonParam(63,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 7, 0, 0, 0 }),
            new ProfileKeyButtonParam(64,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 9, 0, 0, 0 }),
            new ProfileKeyButtonParam(65,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 10, 0, 0, 0 }),
            new ProfileKeyButtonParam(66,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 11, 0, 0, 0 }),
            new ProfileKeyButtonParam(67,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 13, 0, 0, 0 }),
            new ProfileKeyButtonParam(68,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 14, 0, 0, 0 }),
            new ProfileKeyButtonParam(69,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 15, 0, 0, 0 }),
            new ProfileKeyButtonParam(70,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 51, 0, 0, 0 }),
            new ProfileKeyButtonParam(71,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 52, 0, 0, 0 }),
            new ProfileKeyButtonParam(73,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 40, 0, 0, 0 }),
            new ProfileKeyButtonParam(78,(byte)KeyMacroType.KeyMain,new byte[]{ 2, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(80,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 29, 0, 0, 0 }),
            new ProfileKeyButtonParam(81,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 27, 0, 0, 0 }),
            new ProfileKeyButtonParam(82,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 6, 0, 0, 0 }),
            new ProfileKeyButtonParam(83,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 25, 0, 0, 0 }),
            new ProfileKeyButtonParam(84,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 5, 0, 0, 0 }),
            new ProfileKeyButtonParam(85,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 17, 0, 0, 0 }),
            new ProfileKeyButtonParam(86,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 16, 0, 0, 0 }),
            new ProfileKeyButtonParam(87,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 54, 0, 0, 0 }),
            new ProfileKeyButtonParam(88,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 55, 0, 0, 0 }),
            new ProfileKeyButtonParam(89,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 56, 0, 0, 0 }),
            new ProfileKeyButtonParam(91,(byte)KeyMacroType.KeyMain,new byte[]{ 32, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(97,(byte)KeyMacroType.KeyMain,new byte[]{ 1, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(107,(byte)KeyMacroType.KeyShift,new byte[]{ 64, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(99,(byte)KeyMacroType.KeyMain,new byte[]{4,0,0,0,0}),
            new ProfileKeyButtonParam(102,(byte)KeyMacroType.KeyFunction_DPIDown,new byte[]{ 1, 1, 1, 0, 0 }),
            new ProfileKeyButtonParam(106,(byte)KeyMacroType.KeyMain,new byte[]{ 64, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(53,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 76, 0, 0, 0 }),
            new ProfileKeyButtonParam(110,(byte)KeyMacroType.KeyFunction_SwitchWindows,new byte[]{0,1,0,0,0}),
            new ProfileKeyButtonParam(92,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 82, 0, 0, 0 }),
            new ProfileKeyButtonParam(111,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 81, 0, 0, 0 }),
            new ProfileKeyButtonParam(34,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 75, 0, 0, 0 }),
            new ProfileKeyButtonParam(55,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 78, 0, 0, 0 }),
            new ProfileKeyButtonParam(112,(byte)KeyMacroType.KeyFunction_SwitchWindows,new byte[5]),
            new ProfileKeyButtonParam(1,(byte)KeyMacroType.KeyFunction_LedOnOff,new byte[]{0,3,0,0,0}),
            new ProfileKeyButtonParam(2,(byte)KeyMacroType.KeyAllSpecial,new byte[]{1, 148, 0, 0, 0}),
            new ProfileKeyButtonParam(3,(byte)KeyMacroType.KeyAllSpecial,new byte[]{2, 35, 0, 0, 0}),
            new ProfileKeyButtonParam(4,(byte)KeyMacroType.KeyAllSpecial,new byte[]{1, 138, 0, 0, 0}),
            new ProfileKeyButtonParam(5,(byte)KeyMacroType.KeyAllSpecial,new byte[]{1, 146, 0, 0, 0}),
            new ProfileKeyButtonParam(6,(byte)KeyMacroType.KeyAllSpecial,new byte[]{0, 183, 0, 0, 0}),
            new ProfileKeyButtonParam(7,(byte)KeyMacroType.KeyAllSpecial,new byte[]{0, 182, 0, 0, 0}),
            new ProfileKeyButtonParam(8,(byte)KeyMacroType.KeyAllSpecial,new byte[]{0, 205, 0, 0, 0}),
            new ProfileKeyButtonParam(9,(byte)KeyMacroType.KeyAllSpecial,new byte[]{0, 181, 0, 0, 0}),
            new ProfileKeyButtonParam(10,(byte)KeyMacroType.KeyAllSpecial,new byte[]{0, 234, 0, 0, 0}),
            new ProfileKeyButtonParam(11,(byte)KeyMacroType.KeyAllSpecial,new byte[]{0, 233, 0, 0, 0}),
            new ProfileKeyButtonParam(12,(byte)KeyMacroType.KeyAllSpecial,new byte[]{0, 226, 0, 0, 0}),
            new ProfileKeyButtonParam(13,(byte)KeyMacroType.KeyFunction_Profile1,new byte[5]),
            new ProfileKeyButtonParam(98,(byte)KeyMacroType.KeyFunction_KeyMap,new byte[5]),
        };

        /// <summary>
        /// Mac Fn layer, in the same key-id order as s_fnKeyMap. It matches s_fnKeyMap except in
        /// these ways: id 40 is KeyFunction_Reset; id 49 is a plain KeyMain key; KeyFunction_KeyMap
        /// moves to id 99, while id 98 holds KeyMain with first byte 4; and ids 2 to 12 are KeyMain
        /// with the s_keyMap payloads. So for ids 2 to 12, s_keyMap and this table hold the plain
        /// entries, and s_fnKeyMap and s_macKeyMap hold the KeyAllSpecial ones. Those are identical
        /// for ids 6 to 12 and differ for ids 2 to 5.
        /// </summary>
        private static readonly ProfileKeyButtonParam[] s_macFnKeyMap = new ProfileKeyButtonParam[]
        {
            new ProfileKeyButtonParam(17,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 53, 0, 0, 0 }),
            new ProfileKeyButtonParam(18,(byte)KeyMacroType.KeyFunction_NoConflict,new byte[]{ 1, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(19,(byte)KeyMacroType.KeyFunction_NoConflict,new byte[]{ 2, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(20,(byte)KeyMacroType.KeyFunction_NoConflict,new byte[]{ 3, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(21,(byte)KeyMacroType.KeyFunction_NoConflict,new byte[]{ 4, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(22,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 34, 0, 0, 0 }),
            new ProfileKeyButtonParam(23,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 35, 0, 0, 0 }),
            new ProfileKeyButtonParam(24,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 36, 0, 0, 0 }),
            new ProfileKeyButtonParam(25,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 37, 0, 0, 0 }),
            new ProfileKeyButtonParam(26,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 38, 0, 0, 0 }),
            new ProfileKeyButtonParam(27,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 39, 0, 0, 0 }),
            new ProfileKeyButtonParam(28,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 45, 0, 0, 0 }),
            new ProfileKeyButtonParam(29,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 46, 0, 0, 0 }),
            new ProfileKeyButtonParam(31,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 42, 0, 0, 0 }),
            new ProfileKeyButtonParam(39,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 43, 0, 0, 0 }),
            new ProfileKeyButtonParam(40,(byte)KeyMacroType.KeyFunction_Reset,new byte[5]),
            new ProfileKeyButtonParam(41,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 26, 0, 0, 0 }),
            new ProfileKeyButtonParam(42,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 8, 0, 0, 0 }),
            new ProfileKeyButtonParam(43,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 21, 0, 0, 0 }),
            new ProfileKeyButtonParam(44,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 23, 0, 0, 0 }),
            new ProfileKeyButtonParam(45,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 28, 0, 0, 0 }),
            new ProfileKeyButtonParam(46,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 24, 0, 0, 0 }),
            new ProfileKeyButtonParam(47,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 12, 0, 0, 0 }),
            new ProfileKeyButtonParam(48,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 18, 0, 0, 0 }),
            new ProfileKeyButtonParam(49,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 19, 0, 0, 0 }),
            new ProfileKeyButtonParam(50,(byte)KeyMacroType.KeyFunction_DPICircle,new byte[5]),
            new ProfileKeyButtonParam(51,(byte)KeyMacroType.KeyFunction_DPIUp,new byte[]{ 1, 1, 0, 0, 0 }),
            new ProfileKeyButtonParam(52,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 49, 0, 0, 0 }),
            new ProfileKeyButtonParam(60,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 57, 0, 0, 0 }),
            new ProfileKeyButtonParam(61,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 4, 0, 0, 0 }),
            new ProfileKeyButtonParam(62,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 22, 0, 0, 0 }),
            new ProfileKeyButtonParam(63,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 7, 0, 0, 0 }),
            new ProfileKeyButtonParam(64,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 9, 0, 0, 0 }),
            new ProfileKeyButtonParam(65,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 10, 0, 0, 0 }),
            new ProfileKeyButtonParam(66,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 11, 0, 0, 0 }),
            new ProfileKeyButtonParam(67,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 13, 0, 0, 0 }),
            new ProfileKeyButtonParam(68,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 14, 0, 0, 0 }),
            new ProfileKeyButtonParam(69,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 15, 0, 0, 0 }),
            new ProfileKeyButtonParam(70,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 51, 0, 0, 0 }),
            new ProfileKeyButtonParam(71,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 52, 0, 0, 0 }),
            new ProfileKeyButtonParam(73,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 40, 0, 0, 0 }),
            new ProfileKeyButtonParam(78,(byte)KeyMacroType.KeyMain,new byte[]{ 2, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(80,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 29, 0, 0, 0 }),
            new ProfileKeyButtonParam(81,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 27, 0, 0, 0 }),
            new ProfileKeyButtonParam(82,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 6, 0, 0, 0 }),
            new ProfileKeyButtonParam(83,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 25, 0, 0, 0 }),
            new ProfileKeyButtonParam(84,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 5, 0, 0, 0 }),
            new ProfileKeyButtonParam(85,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 17, 0, 0, 0 }),
            new ProfileKeyButtonParam(86,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 16, 0, 0, 0 }),
            new ProfileKeyButtonParam(87,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 54, 0, 0, 0 }),
            new ProfileKeyButtonParam(88,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 55, 0, 0, 0 }),
            new ProfileKeyButtonParam(89,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 56, 0, 0, 0 }),
            new ProfileKeyButtonParam(91,(byte)KeyMacroType.KeyMain,new byte[]{ 32, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(97,(byte)KeyMacroType.KeyMain,new byte[]{ 1, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(107,(byte)KeyMacroType.KeyShift,new byte[]{ 64, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(99,(byte)KeyMacroType.KeyFunction_KeyMap,new byte[5]),
            new ProfileKeyButtonParam(102,(byte)KeyMacroType.KeyFunction_DPIDown,new byte[]{ 1, 1, 1, 0, 0 }),
            new ProfileKeyButtonParam(106,(byte)KeyMacroType.KeyMain,new byte[]{ 64, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(53,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 76, 0, 0, 0 }),
            new ProfileKeyButtonParam(110,(byte)KeyMacroType.KeyFunction_SwitchWindows,new byte[]{0,1,0,0,0}),
            new ProfileKeyButtonParam(92,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 82, 0, 0, 0 }),
            new ProfileKeyButtonParam(111,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 81, 0, 0, 0 }),
            new ProfileKeyButtonParam(34,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 75, 0, 0, 0 }),
            new ProfileKeyButtonParam(55,(byte)KeyMacroType.KeyMain,new byte[]{ 0, 78, 0, 0, 0 }),
            new ProfileKeyButtonParam(112,(byte)KeyMacroType.KeyFunction_SwitchWindows,new byte[5]),
            new ProfileKeyButtonParam(1,(byte)KeyMacroType.KeyFunction_LedOnOff,new byte[]{0,3,0,0,0}),
            new ProfileKeyButtonParam(2,(byte)KeyMacroType.KeyMain,new byte[]{0, 58, 0, 0, 0}),
            new ProfileKeyButtonParam(3,(byte)KeyMacroType.KeyMain,new byte[]{0, 59, 0, 0, 0}),
            new ProfileKeyButtonParam(4,(byte)KeyMacroType.KeyMain,new byte[]{0, 60, 0, 0, 0}),
            new ProfileKeyButtonParam(5,(byte)KeyMacroType.KeyMain,new byte[]{0, 61, 0, 0, 0}),
            new ProfileKeyButtonParam(6,(byte)KeyMacroType.KeyMain,new byte[]{0, 62, 0, 0, 0}),
            new ProfileKeyButtonParam(7,(byte)KeyMacroType.KeyMain,new byte[]{0, 63, 0, 0, 0}),
            new ProfileKeyButtonParam(8,(byte)KeyMacroType.KeyMain,new byte[]{0, 64, 0, 0, 0}),
            new ProfileKeyButtonParam(9,(byte)KeyMacroType.KeyMain,new byte[]{0, 65, 0, 0, 0}),
            new ProfileKeyButtonParam(10,(byte)KeyMacroType.KeyMain,new byte[]{0, 66, 0, 0, 0}),
            new ProfileKeyButtonParam(11,(byte)KeyMacroType.KeyMain,new byte[]{0, 67, 0, 0, 0}),
            new ProfileKeyButtonParam(12,(byte)KeyMacroType.KeyMain,new byte[]{0, 68, 0, 0, 0}),
            new ProfileKeyButtonParam(13,(byte)KeyMacroType.KeyFunction_Profile1,new byte[5]),
            new ProfileKeyButtonParam(98,(byte)KeyMacroType.KeyMain,new byte[]{4, 0, 0, 0, 0}),
        };

        #endregion

        #region 构造函数

        /// <summary>
        /// XmlSerializer can only create a type through a public parameterless constructor. If a
        /// profile of this type is read back that way, the object starts with the table defaults
        /// and LED setup before any stored values are read in.
        /// </summary>
        public TK52L0145Profile() : base()
        {
            // Runs after base() has returned. Whatever the base constructor left in the button and
            // LED lists is cleared first, so each list ends up the same either way.
            this.SetDefaultParam();
        }

        /// <summary>
        /// Hands id, profileId, name and isOnBoard to the base constructor unchanged; this class
        /// does not check or store them itself.
        /// </summary>
        public TK52L0145Profile(int id, byte profileId, string name, bool isOnBoard) : base(id, profileId, name, isOnBoard)
        {
            // The defaults are applied after the base has taken those four values. SetDefaultParam
            // refers to none of them, so the key and LED setup is the same whatever id, name or
            // on-board flag is passed.
            this.SetDefaultParam();
        }

        /// <summary>
        /// With no base(...) clause, C# runs the base class's parameterless constructor first. Id,
        /// profileId, name and isOnBoard are not passed here, so any of them that should come from
        /// profile has to arrive through Copy.
        /// </summary>
        public TK52L0145Profile(ProfileBase profile)
        {
            // Fills this profile's own key and LED lists from the static tables before anything is
            // copied in, so fields that Copy does not touch keep their default values.
            this.SetDefaultParam();
            // Must stay after SetDefaultParam. SetDefaultParam clears the button and LED lists, so
            // swapping these two lines would wipe out whatever Copy brought over and leave only
            // the defaults.
            this.Copy(profile);
        }
        #endregion

        #region 成员

        /// <summary>
        /// 编程区灯效的数量
        /// </summary>
        [XmlIgnore]
        public override int DEFAULT_LED_REGION_COUNT
        {
            // The LED loop in SetDefaultParam runs this many times and reads DEFAULT_LED_REGION_ID
            // at each index, so this number must not exceed the length of _defaultLedIds. With 1,
            // a single ProfileLedParam is built, for index 0.
            get { return 1; }
        }

        /// <summary>
        /// Backing array for DEFAULT_LED_REGION_ID, created once for each profile object. Field
        /// initializers run before any constructor body, so the array is in place when the
        /// constructors call SetDefaultParam. Position i holds the RegionId given to the i-th LED
        /// region; with {1}, the only region gets RegionId 1.
        /// </summary>
        byte[] _defaultLedIds = new byte[] { 1 };
        /// <summary>
        /// 编程区灯效ID列表
        /// </summary>
        [XmlIgnore]
        public override byte[] DEFAULT_LED_REGION_ID
        {
            get
            {
                // Returns the field itself, not a copy. A caller that writes into the returned
                // array changes the region ids that this profile's next SetDefaultParam call will
                // use.
                return _defaultLedIds;
            }
        }

        #endregion


        #region 方法

        /// <summary>
        /// Public and overridable, so it can be called on a live profile to reset it. Afterwards
        /// each of the four button lists holds one fresh entry per table row, and LedParams holds
        /// DEFAULT_LED_REGION_COUNT entries; any edits made before the call are gone. The
        /// constructors here call it as well, so an override in a further subclass would run from
        /// these constructors before that subclass's own constructor body.
        /// </summary>
        public override void SetDefaultParam()
        {
            // ButtonsParam is cleared before it is refilled, so calling this method again leaves
            // one entry per key id, not two. MacButtonsParam and MacFnButtonsParam are cleared
            // the same way before they are refilled.
            this.ButtonsParam.Clear();
            ((HyKeyboardProfile)this).MacButtonsParam.Clear();
            // One index drives both tables: i stops at s_keyMap.Length and also reads
            // s_macKeyMap[i], so s_macKeyMap must be at least as long and in the same order. For
            // example, i = 0 adds the id 17 entry to both lists. At the index where s_keyMap holds
            // id 99 with first byte 4, the Mac list gets id 99 with first byte 8, because the Mac
            // table differs there.
            for(int i = 0; i < s_keyMap.Length; ++i)
            {
                // Each list gets a new ProfileKeyButtonParam built from the table entry, rather
                // than the shared static object itself. The Mac lists are reached through a cast
                // to HyKeyboardProfile, both for the Clear above and for the Add here.
                this.ButtonsParam.Add(new ProfileKeyButtonParam(s_keyMap[i]));
                ((HyKeyboardProfile)this).MacButtonsParam.Add(new ProfileKeyButtonParam(s_macKeyMap[i]));
            }

            // Same clear-then-fill pattern for the Fn layer, so a repeated call still leaves one
            // entry per row in FnButtonsParam and MacFnButtonsParam.
            this.FnButtonsParam.Clear();
            ((HyKeyboardProfile)this).MacFnButtonsParam.Clear();
            // Bounded by s_fnKeyMap.Length while also indexing s_macFnKeyMap, so these two tables
            // must keep the same length and key-id order, just as the first pair does.
            for(int i = 0; i < s_fnKeyMap.Length; ++i)
            {
                // Entries land in table order, from id 17 first to id 98 last, the same order as
                // ButtonsParam and MacButtonsParam. Code that matches the lists by position
                // therefore sees the same key at the same index in all four.
                this.FnButtonsParam.Add(new ProfileKeyButtonParam(s_fnKeyMap[i]));
                ((HyKeyboardProfile)this).MacFnButtonsParam.Add(new ProfileKeyButtonParam(s_macFnKeyMap[i]));
            }

            // Old LED settings are dropped before the loop, so LedParams ends with exactly
            // DEFAULT_LED_REGION_COUNT entries, in region-index order, however many it held
            // before.
            this.LedParams.Clear();
            // With the count at 1, the body runs once with i = 0. That gives one ProfileLedParam
            // with KeyBlackWave as its effect and RegionId DEFAULT_LED_REGION_ID[0], which is 1.
            for(int i = 0; i < DEFAULT_LED_REGION_COUNT; ++i)
            {
                // A new object on each pass, so regions never share settings. HyLed is written
                // into below without being assigned here, so a freshly built ProfileLedParam must
                // already have one.
                ProfileLedParam param = new ProfileLedParam();
                // The effect is chosen by region index, not region id. Index 0 gets KeyBlackWave
                // and index 1 gets Logo; reaching index 1 needs a count of 2 and a second id in
                // _defaultLedIds. Any index above 1 keeps the ActiveEffect that ProfileLedParam
                // starts with.
                if(i == 0)
                    param.ActiveEffect = (byte)drDeviceKeyLedMode.KeyBlackWave;
                else if(i == 1)
                    param.ActiveEffect = (byte)drDeviceKeyLedMode.Logo;
                // Brightness, speed and flag are set the same for every region; none of them
                // depends on i.
                param.Brightness = 3;
                param.Speed = 4;
                param.Flag = 0;
                // A new three-byte list is created for each region, so changing one region's
                // colours cannot change another's.
                param.ColorList = new List<byte>()
                {
                    251,
                    201,
                    49
                };
                // RegionId is taken from the id array by position. With the count at 1 and ids
                // {1}, this reads index 0 and stores 1. A count larger than the array length would
                // throw IndexOutOfRangeException here, partway through the rebuild.
                param.RegionId = this.DEFAULT_LED_REGION_ID[i];
                // HyLed gets the same values in every region, and each array is newly created
                // here, so no two regions share a BackColor or Colors array.
                param.HyLed.BackColor = new byte[4] {0,0,0,0};
                param.HyLed.LedOn = 1;
                param.HyLed.SleepTime = 10;
                param.HyLed.ControlByte = 1;
                // One flat array written as eight rows of four bytes, 32 bytes in all. Every row
                // ends in 255, and the fourth and eighth rows are identical.
                param.HyLed.Colors = new byte[]
                {
                    0,0,255,255,
                    0,255,0,255,
                    0, 255, 128, 255,
                    255,0,0,255,
                    255,0,255,255,
                    255,255,0,255,
                    255, 255, 255, 255,
                    255,0, 0, 255
                };
                // Added only after every field above is set. Entries go in index order, so
                // LedParams[i] lines up with DEFAULT_LED_REGION_ID[i].
                this.LedParams.Add(param);
            }
        }
        #endregion
    }
}
