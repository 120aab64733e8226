using System;

namespace BelteTor
{
    /// <summary>
    /// Wireless profile type. Its defaults match TM252Profile value for value, so a change made to
    /// one file alone makes wired and wireless defaults differ.
    /// </summary>
    [Serializable]
    public class TM252ProfileWL : TM252Profile
    {
        #region 构造函数

        /// <summary>
        /// TM252Profile's constructors call SetDefaultParam virtually, so for this type the
        /// override below is what runs. These bodies add nothing themselves.
        /// </summary>
        public TM252ProfileWL() : base()
        {
        }

        /// <summary>
        /// Defaults from the override below are filled before Copy(src) runs in the base
        /// constructor.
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
            // Does not call base.SetDefaultParam. Every list and DPI field is rebuilt here, so a
            // setting added only to the base override will not reach this type.
            KeyButtonCount = 11;
            #region 标准模式按键
            // Cleared first so a repeated call, as a reset, does not append a second set of 11
            // entries.
            buttonsParam.Clear();
            //预留配置：实际配置项至少11个.
            for (int i = 0; i < this.KeyButtonCount; i++)
            {
                // A new array per entry, so no two entries are handed the same array.
                byte[] btnValue = new byte[5];
                switch (i)
                {
                    // 左、中、右 鼠标按键
                    case 0:
                    case 1:
                    case 2:
                        btnValue[0] = (byte)(i + 1);
                        this.buttonsParam.Add(new ProfileButtonParam(i + 1, (byte)ButtonFunctype.BtnMouse, btnValue));
                        break;
                    //浏览器回退
                    case 3:
                        btnValue[0] = 0x01;
                        this.buttonsParam.Add(new ProfileButtonParam(10, (byte)ButtonFunctype.BtnBackward, btnValue));
                        break;
                    //浏览器前进
                    case 4:
                        btnValue[0] = 0xFF;
                        this.buttonsParam.Add(new ProfileButtonParam(11, (byte)ButtonFunctype.BtnBackward, btnValue));
                        break;
                    //双击.
                    case 5:
                        btnValue[0] = 0x4d;
                        this.buttonsParam.Add(new ProfileButtonParam(14, (byte)ButtonFunctype.BtnDoubleClick, btnValue));
                        break;
                    //文字：寿司.
                    case 6:
                        this.buttonsParam.Add(new ProfileButtonParam(32, (byte)ButtonFunctype.BtnWord, btnValue));
                        break;
                    case 7:
                        btnValue[0] = 0x05;
                        this.buttonsParam.Add(new ProfileButtonParam(16, (byte)ButtonFunctype.BtnMouse, btnValue));
                        break;
                    case 8:
                        btnValue[0] = 0x04;
                        this.buttonsParam.Add(new ProfileButtonParam(17, (byte)ButtonFunctype.BtnMouse, btnValue));
                        break;
                    //左Ctrl+F4.
                    case 9:
                        btnValue[0] = 0x01;
                        btnValue[1] = 0x94;
                        this.buttonsParam.Add(new ProfileButtonParam(18, (byte)ButtonFunctype.BtnHotkey, btnValue));
                        break;
                    //锁定
                    case 10:
                        btnValue[0] = 0x08;
                        btnValue[1] = 0x07;
                        this.buttonsParam.Add(new ProfileButtonParam(19, (byte)ButtonFunctype.BtnSystemCtrl, btnValue));
                        break;
                    // Unreached while KeyButtonCount is 11. A larger count with no new cases still
                    // yields 11 entries.
                    default:
                        break;
                }

            }
            #endregion

            #region FN按键
            // Same reset rule as buttonsParam above.
            fnButtonsParam.Clear();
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
                        this.fnButtonsParam.Add(new ProfileButtonParam(i + 1, (byte)ButtonFunctype.BtnMouse, btnValue));
                        break;
                    //浏览器回退
                    case 3:
                        btnValue[0] = 0x01;
                        btnValue[2] = 0x10;
                        this.fnButtonsParam.Add(new ProfileButtonParam(10, (byte)ButtonFunctype.BtnFnMouse, btnValue));
                        break;
                    //浏览器前进
                    case 4:
                        btnValue[0] = 0xFF;
                        btnValue[2] = 0x10;
                        this.fnButtonsParam.Add(new ProfileButtonParam(11, (byte)ButtonFunctype.BtnFnMouse, btnValue));
                        break;
                    //双击.
                    case 5:
                        btnValue[0] = 0x4d;
                        fnButtonsParam.Add(new ProfileButtonParam(14, (byte)ButtonFunctype.BtnDoubleClick, btnValue));
                        break;
                    // FN layer position 6 is BtnNone; the standard layer above uses BtnWord.
                    case 6:
                        fnButtonsParam.Add(new ProfileButtonParam(32, (byte)ButtonFunctype.BtnNone, btnValue));
                        break;
                    case 7:
                        // Swapped from the standard layer: 0x05 for position 7, 0x04 for position
                        // 8.
                        btnValue[0] = 0x05;
                        this.fnButtonsParam.Add(new ProfileButtonParam(16, (byte)ButtonFunctype.BtnMouse, btnValue));
                        break;
                    case 8:
                        btnValue[0] = 0x04;
                        this.fnButtonsParam.Add(new ProfileButtonParam(17, (byte)ButtonFunctype.BtnMouse, btnValue));
                        break;
                    //左Ctrl+F4.
                    case 9:
                        btnValue[0] = 0x01;
                        btnValue[1] = 0x94;
                        this.fnButtonsParam.Add(new ProfileButtonParam(18, (byte)ButtonFunctype.BtnHotkey, btnValue));
                        break;
                    //锁定
                    case 10:
                        btnValue[0] = 0x08;
                        btnValue[1] = 0x07;
                        this.fnButtonsParam.Add(new ProfileButtonParam(19, (byte)ButtonFunctype.BtnSystemCtrl, btnValue));
                        break;
                    default:
                        break;
                }

            }
            #endregion


            #region DPI参数.

            // Three levels, two equal dpiList entries each, six in all.
            dpiParam.levelCount = 3;

            dpiParam.activeStage = 2;

            dpiParam.speed = 0;

            dpiParam.rate = 8;

            // Cleared so a repeated call keeps exactly six entries.
            dpiParam.dpiList.Clear();
            dpiParam.dpiList.Add(600);
            dpiParam.dpiList.Add(600);
            dpiParam.dpiList.Add(1200);
            dpiParam.dpiList.Add(1200);
            dpiParam.dpiList.Add(2400);
            dpiParam.dpiList.Add(2400);

            #endregion
        }

        #endregion
    }

}
