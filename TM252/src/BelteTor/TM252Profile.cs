/*
 * Builds the starting settings of an eleven-position button profile. Each constructor fills the
 * standard button list, the FN button list and the DPI settings through SetDefaultParam. The
 * copying constructor then applies Copy(src), so values taken from the source land over those
 * defaults. GetDefaultKeyButtonParam rebuilds a single entry of the same tables on demand, so the
 * two methods must be changed together to stay in step.
 */
using System;

namespace BelteTor
{
    /// <summary>
    /// SerializableAttribute is not inherited, so each subclass that must be serialized, such as
    /// TM252ProfileWL, carries its own attribute.
    /// </summary>
    [Serializable]
    public class TM252Profile : TgDpiMouseProfile
    {
        #region 构造函数

        /// <summary>
        /// SetDefaultParam is virtual, so when this constructor runs for a subclass instance, the
        /// subclass's override is the one that fills the defaults.
        /// </summary>
        public TM252Profile() : base()
        {
            SetDefaultParam();
        }

        /// <summary>
        /// The defaults come first and Copy(src) second. In the reverse order, the defaults would
        /// overwrite the copied values.
        /// </summary>
        public TM252Profile(ProfileBase src)
            : base()
        {
            SetDefaultParam();
            Copy(src);
        }

        /// <summary>
        /// The identity values go to the base constructor, and SetDefaultParam runs after it, so
        /// the settings always start from these defaults.
        /// </summary>
        public TM252Profile(int _id, byte _profileId, string _name, bool _isOnBoard)
            : base(_id, _profileId, _name, _isOnBoard)
        {
            SetDefaultParam();
        }

        #endregion

        #region 公共方法 Public

        /// <summary>
        /// 重载，设置默认参数值.
        /// </summary>
        public override void SetDefaultParam()
        {
            // KeyButtonCount bounds both loops below. The switches cover positions 0 to 10, so a
            // count of 11 gives each list exactly eleven entries. A larger count would only reach
            // the default branch and add nothing.
            KeyButtonCount = 11;
            #region 标准模式按键
            // Clearing first makes the method repeatable: a second call rebuilds eleven entries
            // instead of appending eleven more.
            ButtonsParam.Clear();
            //预留配置：实际配置项至少11个.
            for (int i = 0; i < this.KeyButtonCount; i++)
            {
                // A new five-byte array on each pass means no two entries are handed the same
                // array. Any byte not set below stays zero.
                byte[] btnValue = new byte[5];
                switch (i)
                {
                    // 左、中、右 鼠标按键
                    case 0:
                    case 1:
                    case 2:
                        // The first argument and byte 0 are both i + 1. For example, position 0
                        // gives 1 and 1, and position 2 gives 3 and 3.
                        btnValue[0] = (byte)(i + 1);
                        this.ButtonsParam.Add(new ProfileKeyButtonParam(i + 1, (byte)ButtonFunctype.BtnMouse, btnValue));
                        break;
                    //浏览器回退
                    case 3:
                        btnValue[0] = 0x01;
                        // Positions 3 and 4 take the numbers 10 and 11 and the same function type,
                        // BtnBackward. The only difference between them is byte 0, which is 0x01
                        // here and 0xFF in case 4.
                        this.ButtonsParam.Add(new ProfileKeyButtonParam(10, (byte)ButtonFunctype.BtnBackward , btnValue));
                        break;
                    //浏览器前进
                    case 4:
                        btnValue[0] = 0xFF;
                        this.ButtonsParam.Add(new ProfileKeyButtonParam(11, (byte)ButtonFunctype.BtnBackward , btnValue));
                        break;
                    //双击.
                    case 5:
                        btnValue[0] = 0x4d;
                        this.ButtonsParam.Add(new ProfileKeyButtonParam(14, (byte)ButtonFunctype.BtnDoubleClick , btnValue));
                        break;
                    //文字：寿司.
                    case 6:
                        // Position 6 passes its array untouched, so all five bytes are zero.
                        this.ButtonsParam.Add(new ProfileKeyButtonParam(32, (byte)ButtonFunctype.BtnWord , btnValue));
                        break;
                    // Positions 7 and 8 use BtnMouse with byte 0 set to 0x04 and 0x05
                    // respectively. The FN layer below swaps these two values.
                    case 7:
                        btnValue[0] = 0x04;
                        this.ButtonsParam.Add(new ProfileKeyButtonParam(16, (byte)ButtonFunctype.BtnMouse , btnValue));
                        break;
                    case 8:
                        btnValue[0] = 0x05;
                        this.ButtonsParam.Add(new ProfileKeyButtonParam(17, (byte)ButtonFunctype.BtnMouse , btnValue));
                        break;
                    //左Ctrl+F4.
                    case 9:
                        // Cases 9 and 10 set both byte 0 and byte 1, unlike the mouse cases, which
                        // set only byte 0.
                        btnValue[0] = 0x01;
                        btnValue[1] = 0x94;
                        this.ButtonsParam.Add(new ProfileKeyButtonParam(18, (byte)ButtonFunctype.BtnHotkey, btnValue));
                        break;
                    //锁定
                    case 10:
                        btnValue[0] = 0x08;
                        btnValue[1] = 0x07;
                        this.ButtonsParam.Add(new ProfileKeyButtonParam(19, (byte)ButtonFunctype.BtnSystemCtrl , btnValue));
                        break;
                    default:
                        break;
                }

            }
            #endregion

            #region FN按键
            // Same reset rule as ButtonsParam: cleared so repeated calls do not stack entries.
            FnButtonsParam.Clear();
            //预留配置：实际配置项至少11个.
            for (int i = 0; i < this.KeyButtonCount; i++)
            {
                byte[] btnValue = new byte[5];
                switch (i)
                {
                    // 左、中、右 鼠标按键
                    case 0:
                    case 1:
                    case 2:
                        btnValue[0] = (byte)(i + 1);
                        this.FnButtonsParam.Add(new ProfileKeyButtonParam(i + 1, (byte)ButtonFunctype.BtnMouse, btnValue));
                        break;
                    //浏览器回退
                    case 3:
                        btnValue[0] = 0x01;
                        // On the FN layer, positions 3 and 4 switch to BtnFnMouse and also set
                        // byte 2 to 0x10. Byte 0 stays as it is on the standard layer.
                        btnValue[2] = 0x10;
                        this.FnButtonsParam.Add(new ProfileKeyButtonParam(10, (byte)ButtonFunctype.BtnFnMouse , btnValue));
                        break;
                    //浏览器前进
                    case 4:
                        btnValue[0] = 0xFF;
                        btnValue[2] = 0x10;
                        this.FnButtonsParam.Add(new ProfileKeyButtonParam(11, (byte)ButtonFunctype.BtnFnMouse , btnValue));
                        break;
                    //双击.
                    case 5:
                        btnValue[0] = 0x4d;
                        FnButtonsParam.Add(new ProfileKeyButtonParam(14, (byte)ButtonFunctype.BtnDoubleClick , btnValue));
                        break;
                    case 6:
                        // On the FN layer, position 6 is BtnNone with an all-zero array, where the
                        // standard layer has BtnWord.
                        FnButtonsParam.Add(new ProfileKeyButtonParam(32, (byte)ButtonFunctype.BtnNone , btnValue));
                        break;
                    case 7:
                        btnValue[0] = 0x05;
                        this.FnButtonsParam.Add(new ProfileKeyButtonParam(16, (byte)ButtonFunctype.BtnMouse , btnValue));
                        break;
                    case 8:
                        btnValue[0] = 0x04;
                        this.FnButtonsParam.Add(new ProfileKeyButtonParam(17, (byte)ButtonFunctype.BtnMouse , btnValue));
                        break;
                    //左Ctrl+F4.
                    case 9:
                        btnValue[0] = 0x01;
                        btnValue[1] = 0x94;
                        this.FnButtonsParam.Add(new ProfileKeyButtonParam(18, (byte)ButtonFunctype.BtnHotkey , btnValue));
                        break;
                    //锁定
                    case 10:
                        btnValue[0] = 0x08;
                        btnValue[1] = 0x07;
                        this.FnButtonsParam.Add(new ProfileKeyButtonParam(19, (byte)ButtonFunctype.BtnSystemCtrl , btnValue));
                        break;
                    default:
                        break;
                }

            }
            #endregion


            #region DPI参数.

            // LevelCount 3 is paired with six DPI values, with each figure appearing twice in a
            // row: 600, 600, 1200, 1200, 2400, 2400. ActiveStage, Speed and Rate are stored
            // exactly as given.
            DpiParam.LevelCount = 3;

            DpiParam.ActiveStage = 2;

            DpiParam.Speed = 0;

            DpiParam.Rate = 8;

            // Clearing before the adds keeps the list at six values however many times the method
            // runs.
            DpiParam.DpiValueList.Clear();
            DpiParam.DpiValueList.Add(600);
            DpiParam.DpiValueList.Add(600);
            DpiParam.DpiValueList.Add(1200);
            DpiParam.DpiValueList.Add(1200);
            DpiParam.DpiValueList.Add(2400);
            DpiParam.DpiValueList.Add(2400);

            #endregion
        }

        /// <summary>
        /// 返回默认设置的按键参数值（索引第几个，第二个参数表示是否FN层）.
        /// </summary>
        /// <param name="Id">索引: 第几个按键</param>
        /// <param name="fnLayer">true: FN层; false: 标准层.</param>
        /// <returns>按键参数.</returns>
        public override ProfileKeyButtonParam GetDefaultKeyButtonParam(int Id, bool fnLayer)
        {
            // A new object and array on every call, so the caller may change the result without
            // touching ButtonsParam or FnButtonsParam.
            ProfileKeyButtonParam keyParam = null; byte[] btnValue = new byte[5];

            // Only Ids 3, 4, 6, 7 and 8 depend on fnLayer; every other Id returns the same entry
            // for both layers. An Id outside 0..10 falls to default and returns null, so callers
            // must check for null.
            switch (Id)
            {
                // 左、中、右 鼠标按键
                case 0:
                case 1:
                case 2:
                    // Positions 0 to 2 ignore fnLayer and match SetDefaultParam. For example, Id 1
                    // yields number 2 with byte 0 set to 2.
                    btnValue[0] = (byte)(Id + 1);
                    keyParam = new ProfileKeyButtonParam(Id + 1, (byte)ButtonFunctype.BtnMouse, btnValue);
                    break;
                //浏览器回退
                case 3:
                    if (fnLayer)
                    {
                        btnValue[0] = 0x01;
                        btnValue[2] = 0x10;
                        keyParam = new ProfileKeyButtonParam(10, (byte)ButtonFunctype.BtnFnMouse , btnValue);

                    }
                    else
                    {
                        btnValue[0] = 0x01;
                        keyParam = new ProfileKeyButtonParam(10, (byte)ButtonFunctype.BtnBackward , btnValue);

                    }

                    break;
                //浏览器前进
                case 4:
                    if (fnLayer)
                    {
                        btnValue[0] = 0xFF;
                        btnValue[2] = 0x10;
                        keyParam = new ProfileKeyButtonParam(11, (byte)ButtonFunctype.BtnFnMouse ,btnValue);
                    }
                    else
                    {
                        btnValue[0] = 0xFF;
                        keyParam = new ProfileKeyButtonParam(11, (byte)ButtonFunctype.BtnBackward , btnValue);

                    }
                    break;

                //双击
                case 5:
                    btnValue[0] = 0x4d;
                    keyParam = new ProfileKeyButtonParam(14, (byte)ButtonFunctype.BtnDoubleClick , btnValue);

                    break;
                //文字：寿司.
                case 6:
                    // As in SetDefaultParam, fnLayer true selects BtnNone and false selects BtnWord;
                    // btnValue stays all zero either way.
                    if (fnLayer)
                    {
                        keyParam = new ProfileKeyButtonParam(32, (byte)ButtonFunctype.BtnNone , btnValue);

                    }
                    else
                    {
                        keyParam = new ProfileKeyButtonParam(32, (byte)ButtonFunctype.BtnWord , btnValue);

                    }
                    break;
                case 7:
                    // As in SetDefaultParam, the FN layer swaps the values of positions 7 and 8.
                    btnValue[0] = fnLayer ? (byte)0x05 : (byte)0x04;
                    keyParam = new ProfileKeyButtonParam(16, (byte)ButtonFunctype.BtnMouse , btnValue);

                    break;
                case 8:
                    btnValue[0] = fnLayer ? (byte)0x04 : (byte)0x05;
                    keyParam = new ProfileKeyButtonParam(17, (byte)ButtonFunctype.BtnMouse , btnValue);

                    break;
                //左Ctrl+F4.
                case 9:
                    btnValue[0] = 0x01;
                    btnValue[1] = 0x94;
                    keyParam = new ProfileKeyButtonParam(18, (byte)ButtonFunctype.BtnHotkey , btnValue);

                    break;
                //锁定
                case 10:
                    btnValue[0] = 0x08;
                    btnValue[1] = 0x07;
                    keyParam = new ProfileKeyButtonParam(19, (byte)ButtonFunctype.BtnSystemCtrl , btnValue);

                    break;
                default:
                    break;
            }

            // keyParam is still null here only when Id matched no case.
            return keyParam;
        }




        #endregion




    }
}
