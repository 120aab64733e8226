/*
 * Supplies the default settings of the profile used by TM252WL2 and TM252_2. It inherits
 * everything from TM252Profile and replaces only SetDefaultParam. Its tables equal the parent's
 * except that standard-layer positions 7 and 8 hold 0x05 and 0x04, the same values as the FN
 * layer. GetDefaultKeyButtonParam is inherited unchanged, so for Id 7 with fnLayer false it
 * returns 0x04, while this SetDefaultParam stores 0x05.
 */
using System;

namespace BelteTor
{
    /// <summary>
    /// The attribute is repeated here because SerializableAttribute does not pass to subclasses.
    /// </summary>
    [Serializable]
    public class TM252ProfileWL : TM252Profile
    {
        #region 构造函数

        /// <summary>
        /// The body can stay empty: TM252Profile's constructor calls SetDefaultParam, and because
        /// that call is virtual, it runs the override in this class.
        /// </summary>
        public TM252ProfileWL() : base()
        {
        }

        /// <summary>
        /// base(src) runs this class's SetDefaultParam and then Copy(src), so the copied values
        /// still end up over these defaults.
        /// </summary>
        public TM252ProfileWL(ProfileBase src)
            : base(src)
        {
        }

        public TM252ProfileWL(int _id, byte _profileId, string _name, bool _isOnBoard)
            : base(_id, _profileId, _name, _isOnBoard)
        {
        }

        #endregion

        #region 公共方法 Public

        /// <summary>
        /// 重载，设置默认参数值.
        /// </summary>
        public override void SetDefaultParam()
        {
            KeyButtonCount = 11;
            #region 标准模式按键
            // Clearing keeps every call at eleven entries, including the call made from the parent
            // constructor.
            ButtonsParam.Clear();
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
                        this.ButtonsParam.Add(new ProfileKeyButtonParam(i + 1, (byte)ButtonFunctype.BtnMouse, btnValue));
                        break;
                    //浏览器回退
                    case 3:
                        btnValue[0] = 0x01;
                        this.ButtonsParam.Add(new ProfileKeyButtonParam(10, (byte)ButtonFunctype.BtnBackward, btnValue));
                        break;
                    //浏览器前进
                    case 4:
                        btnValue[0] = 0xFF;
                        this.ButtonsParam.Add(new ProfileKeyButtonParam(11, (byte)ButtonFunctype.BtnBackward, btnValue));
                        break;
                    //双击.
                    case 5:
                        btnValue[0] = 0x4d;
                        this.ButtonsParam.Add(new ProfileKeyButtonParam(14, (byte)ButtonFunctype.BtnDoubleClick, btnValue));
                        break;
                    //文字：寿司.
                    case 6:
                        this.ButtonsParam.Add(new ProfileKeyButtonParam(32, (byte)ButtonFunctype.BtnWord, btnValue));
                        break;
                    case 7:
                        // Here position 7 gets 0x05 and position 8 gets 0x04. This is the reverse
                        // of TM252Profile's standard layer and the same as the FN layer, so both
                        // layers match at these two positions.
                        btnValue[0] = 0x05;
                        this.ButtonsParam.Add(new ProfileKeyButtonParam(16, (byte)ButtonFunctype.BtnMouse, btnValue));
                        break;
                    case 8:
                        btnValue[0] = 0x04;
                        this.ButtonsParam.Add(new ProfileKeyButtonParam(17, (byte)ButtonFunctype.BtnMouse, btnValue));
                        break;
                    //左Ctrl+F4.
                    case 9:
                        btnValue[0] = 0x01;
                        btnValue[1] = 0x94;
                        this.ButtonsParam.Add(new ProfileKeyButtonParam(18, (byte)ButtonFunctype.BtnHotkey, btnValue));
                        break;
                    //锁定
                    case 10:
                        btnValue[0] = 0x08;
                        btnValue[1] = 0x07;
                        this.ButtonsParam.Add(new ProfileKeyButtonParam(19, (byte)ButtonFunctype.BtnSystemCtrl, btnValue));
                        break;
                    default:
                        break;
                }

            }
            #endregion

            #region FN按键
            // Same reset rule as ButtonsParam above.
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
                        // FN positions 3 and 4 keep BtnFnMouse with byte 2 set to 0x10, exactly as
                        // in the parent class.
                        btnValue[2] = 0x10;
                        this.FnButtonsParam.Add(new ProfileKeyButtonParam(10, (byte)ButtonFunctype.BtnFnMouse, btnValue));
                        break;
                    //浏览器前进
                    case 4:
                        btnValue[0] = 0xFF;
                        btnValue[2] = 0x10;
                        this.FnButtonsParam.Add(new ProfileKeyButtonParam(11, (byte)ButtonFunctype.BtnFnMouse, btnValue));
                        break;
                    //双击.
                    case 5:
                        btnValue[0] = 0x4d;
                        FnButtonsParam.Add(new ProfileKeyButtonParam(14, (byte)ButtonFunctype.BtnDoubleClick, btnValue));
                        break;
                    case 6:
                        FnButtonsParam.Add(new ProfileKeyButtonParam(32, (byte)ButtonFunctype.BtnNone, btnValue));
                        break;
                    case 7:
                        btnValue[0] = 0x05;
                        this.FnButtonsParam.Add(new ProfileKeyButtonParam(16, (byte)ButtonFunctype.BtnMouse, btnValue));
                        break;
                    case 8:
                        btnValue[0] = 0x04;
                        this.FnButtonsParam.Add(new ProfileKeyButtonParam(17, (byte)ButtonFunctype.BtnMouse, btnValue));
                        break;
                    //左Ctrl+F4.
                    case 9:
                        btnValue[0] = 0x01;
                        btnValue[1] = 0x94;
                        this.FnButtonsParam.Add(new ProfileKeyButtonParam(18, (byte)ButtonFunctype.BtnHotkey, btnValue));
                        break;
                    //锁定
                    case 10:
                        btnValue[0] = 0x08;
                        btnValue[1] = 0x07;
                        this.FnButtonsParam.Add(new ProfileKeyButtonParam(19, (byte)ButtonFunctype.BtnSystemCtrl, btnValue));
                        break;
                    default:
                        break;
                }

            }
            #endregion


            #region DPI参数.

            DpiParam.LevelCount = 3;

            DpiParam.ActiveStage = 2;

            DpiParam.Speed = 0;

            DpiParam.Rate = 8;

            // The DPI block is identical to the parent's: three levels and six values in repeated
            // pairs. The list is cleared first, so it never grows past six.
            DpiParam.DpiValueList.Clear();
            DpiParam.DpiValueList.Add(600);
            DpiParam.DpiValueList.Add(600);
            DpiParam.DpiValueList.Add(1200);
            DpiParam.DpiValueList.Add(1200);
            DpiParam.DpiValueList.Add(2400);
            DpiParam.DpiValueList.Add(2400);

            #endregion
        }

        #endregion
    }

}
