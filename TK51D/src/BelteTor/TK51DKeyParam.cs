/*
 * Maps a TK51D key binding, given as a function id and a parameter byte array, to a small integer
 * item number. TK51DKeyParam passes construction to KeyParam and overrides
 * GetSelectedFunctionItem, which switches on the function id. Most ids map straight to a fixed
 * number, while the no-function, Windows-shortcut, other-function and mouse cases look at
 * parameter bytes. Some no-function branches compare the bytes with the key's own code, which
 * GetKeyValue fetches from a new TK51D keyboard object. Ids with no case, and some byte patterns
 * that match nothing, return -1.
 */
using System;

namespace BelteTor
{
    [Serializable]
    public class TK51DKeyParam : KeyParam
    {
        public TK51DKeyParam() : base()
        {

        }
        /// <summary>
        /// Passes every argument unchanged to KeyParam; _isCustom and _fnLayer default to false
        /// when left out.
        /// </summary>
        public TK51DKeyParam(int _id, int _keyId, byte _functionId, byte[] _param, DeviceBase _device, bool _isCustom = false, bool _fnLayer = false)
            : base(_id, _keyId, _functionId, _param, _device, _isCustom, _fnLayer)

        {

        }
        /// <summary>
        /// Starts from -1 and sets value in at most one case, so any id or byte pattern not matched
        /// below returns -1. _param may be null only for ids whose case does not read it, such as
        /// MACRO or POWER_SET. The no-function branches for first bytes 0x01, 0x10, 0x08, 0x03 and
        /// 0x0A read index 2, so they need at least three bytes; a shorter array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public override int GetSelectedFunctionItem(int _FunctionId, byte[] _param)
        {
            int value = -1;
            // The cast does not check that the number is a defined FUNCTION_ID; an undefined
            // number falls to the default case and returns -1.
            FUNCTION_ID function = (FUNCTION_ID)_FunctionId;
            switch (function)
            {
                case FUNCTION_ID.MACRO: // 宏定义
                    value = 9;
                    break;
                case FUNCTION_ID.FN: //FN
                case FUNCTION_ID.DPI_DOWN: // DPI减
                case FUNCTION_ID.DPI_UP: // DPI加
                case FUNCTION_ID.LIGHT_EFFECT_SWITCH: // 灯效切换
                case FUNCTION_ID.DPI_SETTING: //DPI设置
                    value = 2;
                    break;
                // The first byte picks the branch, and later bytes are tested against fixed byte
                // lists. A listed byte gives 8, bytes that match the key itself give 0, and
                // anything else gives 1, except where noted below.
                case FUNCTION_ID.NO_FUNCTION: // 无功能

                    if (_param[0] == 0x01 || _param[0] == 0x10)
                    {
                        byte mutilcomInit = _param[2];
                        byte mutilKeyValue = _param[1];

                        // Any listed second byte gives 8, and any other nonzero second byte gives
                        // 1; for example [0x01, 0x05, 0x00] gives 1 because 0x05 is not listed.
                        if (mutilKeyValue == 0x1B || mutilKeyValue == 0x06 || mutilKeyValue == 0x19 || mutilKeyValue == 0x16 || mutilKeyValue == 0x13 || mutilKeyValue == 0x1D
                            || mutilKeyValue == 0x1C || mutilKeyValue == 0x04 || mutilKeyValue == 0x2E || mutilKeyValue == 0x2D/*新增一些键值*/)
                        {
                            value = 8;
                        }
                        else if (mutilKeyValue != 0)
                        {
                            value = 1;
                        }
                        else
                        {
                            // Reached only with a zero second byte. Gives 0 when key 97 has first
                            // byte 0x01, when key 0x6D has first byte 0x10, or when GetKeyValue
                            // for this key equals the second byte; otherwise gives 1.
                            if (((this.KeyId == 97 && _param[0] == 0x01) || GetKeyValue(this.KeyId) == _param[1])
                        || ((this.KeyId == 0x6D && _param[0] == 0x10) || GetKeyValue(this.KeyId) == _param[1]))
                            {
                                value = 0;
                            }
                            else
                            {
                                value = 1;
                            }
                        }
                    }
                    else if (_param[0] == 0x08)
                    {
                        // Unlike the 0x01/0x10 branch, here the second byte is the one tested
                        // against the list.
                        byte comInit = _param[1];
                        byte keyValue = _param[2];
                        if (comInit == 0x16 || comInit == 0x52
                              || comInit == 0x10 || comInit == 0x15
                              || comInit == 0x07 || comInit == 0x0f
                              || comInit == 0x37 || comInit == 0x2b
                              || comInit == 0x13 || comInit == 0x36
                              || comInit == 0x1b || comInit == 0x0a
                              || comInit == 0x2e || comInit == 0x0b
                              || comInit == 0x16 || comInit == 0x29)
                        {
                            value = 8;
                            // This break leaves the whole switch, so the method returns 8 straight
                            // away, the same result as reaching the break at the end of the case.
                            break;
                        }
                        else if (comInit != 0)
                        {
                            value = 1;
                        }
                        else
                        {
                            if (((this.KeyId == 98 && _param[0] == 0x08) || GetKeyValue(this.KeyId) == _param[1]))
                            {
                                value = 0;
                            }
                            else
                            {
                                value = 1;
                            }
                        }
                    }
                    else if (_param[0] == 0x09)
                    {
                        byte otherInit = _param[1];
                        // There is no else, so a second byte that is not listed leaves value at
                        // -1, unlike the nearby branches that fall back to 1.
                        if (otherInit == 0x12 || otherInit == 0x07 || otherInit == 0x50 || otherInit == 0x4f || otherInit == 0x3d)
                        {
                            value = 8;
                        }
                    }
                    else if (_param[0] == 0x03)
                    {
                        byte pptInit = _param[1];
                        byte pptKeyValue = _param[2];
                        if (pptInit == 0x29)
                        {
                            value = 8;
                        }
                        else
                        {
                            value = 1;
                        }
                    }
                    else if (_param[0] == 0x0A)
                    {
                        byte specialInit = _param[1];
                        byte specialValue = _param[2];
                        if (specialInit == 0x16)
                        {
                            value = 8;
                        }
                        else
                        {
                            value = 1;
                        }
                    }
                    else if (_param[0] == 0x04)
                    {
                        byte funcInit = _param[1];
                        if (funcInit == 0x2B || funcInit == 0x3d)
                        {
                            value = 8;
                        }
                        else
                        {
                            value = 1;
                        }
                    }
                    else if (_param[0] != 0 && _param[1] == 0)
                    {
                        if ((this.KeyId == 78 && _param[0] == 0x02)
                            || (this.KeyId == 91 && _param[0] == 0x20)
                            || (this.KeyId == 99 && _param[0] == 0x04)
                            || (this.KeyId == 106 && _param[0] == 0x40))
                        {
                            value = 0;
                        }
                        else
                        {
                            value = 1;
                        }
                    }
                    else if (_param[0] == 0 && _param[1] != 0)
                    {
                        // A zero first byte with a nonzero second byte counts as the key's own
                        // binding when it equals this key's value from GetKeyValue.
                        if (GetKeyValue(this.KeyId) == _param[1])
                        {
                            value = 0;
                        }
                        else
                        {
                            value = 1;
                        }
                    }
                    else
                    {
                        // Gives 1 when both bytes are zero, or when both are nonzero and the first
                        // byte is not handled above.
                        value = 1;
                    }
                    break;
                case FUNCTION_ID.WINDOW_SHORTCUTKEY: // win组合快捷键
                    // The non-short-circuit | evaluates both comparisons, so _param needs at least
                    // two bytes; the result is 8 when either of the first two bytes is 0x82.
                    if ((0x82 == _param[0]) |
                        (0x82 == _param[1]))
                    {
                        value = 8;
                    }
                    else
                        value = -1;
                    break;
                case FUNCTION_ID.OTHER_FUNCTION: //其他功能
                    // Joins the first two bytes big-endian, since << binds tighter than |. For
                    // example [0x02, 0x23] gives 0x0223 and so 8, while [0x01, 0x00] gives 0x0100
                    // and so 7.
                    int otherAll = _param[0] << 8 | _param[1];
                    if (0x0194 == otherAll)
                    {
                        value = 8;
                    }
                    else if (0x0223 == otherAll)
                    {
                        value = 8;
                    }
                    else if (0x0221 == otherAll)
                    {
                        value = 8;
                    }
                    else
                    {
                        value = 7;
                    }
                    break;
                case FUNCTION_ID.MOUSE_FUNTION:
                    // Tests param, not the _param argument, so the result follows this object's
                    // own bytes; a first byte other than 0x40 leaves the result at -1.
                    if (param[0] == 0x40)
                    {
                        value = 10;
                    }
                    break;
                case FUNCTION_ID.POWER_SET:
                    value = 1;
                    break;
                //新增功能，如Sleep键等
                case FUNCTION_ID.OTHER_HANLDER1:
                case FUNCTION_ID.OTHER_HANLDER2:
                case FUNCTION_ID.OTHER_HANLDER3:
                case FUNCTION_ID.OTHER_HANLDER4:
                    value = 4;
                    break;
                case FUNCTION_ID.OTHER_HANLDER5:
                case FUNCTION_ID.OTHER_HANLDER6:
                case FUNCTION_ID.OTHER_HANLDER7:
                    value = 3;
                    break;
                case FUNCTION_ID.OTHER_HANLDER8:
                    value = 3;
                    break;
                case FUNCTION_ID.OTHER_HANLDER9:
                    value = 3;
                    break;
                case FUNCTION_ID.OTHER_HANLDER10:
                case FUNCTION_ID.OTHER_HANLDER11:
                    value = 3;
                    break;
                case FUNCTION_ID.OTHER_HANLDER12:
                case FUNCTION_ID.OTHER_HANLDER13:
                case FUNCTION_ID.OTHER_HANLDER14:
                case FUNCTION_ID.OTHER_HANLDER15:
                case FUNCTION_ID.OTHER_HANLDER16:
                    value = 6;
                    break;
                case FUNCTION_ID.OTHER_HANLDER17:
                case FUNCTION_ID.OTHER_HANLDER18:
                case FUNCTION_ID.OTHER_HANLDER19:
                    // For these handler ids, key 15 gets 0 and every other key gets 5.
                    if (this.KeyId == 15)
                    {
                        value = 0;
                    }
                    else
                    {
                        value = 5;
                    }
                    break;
                case FUNCTION_ID.OTHER_HANLDER20:
                case FUNCTION_ID.OTHER_HANLDER21:
                    value = 2;
                    break;
                case FUNCTION_ID.OTHER_HANLDER10SUB:
                    value = 2;
                    break;
                case FUNCTION_ID.MACRO_CIRCLE_PLAY:
                    value = 11;
                    break;
                case FUNCTION_ID.MACRO_1_STEP_PLAY:
                    value = 11;
                    break;
                case FUNCTION_ID.MACRO_STOP:
                    value = 12;
                    break;
                case FUNCTION_ID.BACKLIGHT_OFF:
                    value = 8;
                    break;

                default:
                    break;
            }
            return value;
        }
        /// <summary>
        /// Builds a new TK51D on each call and returns its key value for the id; one no-function
        /// check can call this twice.
        /// </summary>
        public int GetKeyValue(int id)
        {
            TgKeyboard keyboard = new TK51D();
            return keyboard.GetKeyValue(id);
        }
    }
}
