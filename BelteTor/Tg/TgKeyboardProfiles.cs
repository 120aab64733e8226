using System;
using System.Collections.Generic;
using System.Reflection;

namespace BelteTor
{
    /// <summary>
    /// Profile of a Tg keyboard: keys on both layers. The defaults are the KeyMap/FnKeyMap tables;
    /// a product's own profile class overrides them or SetDefaultParam.
    /// </summary>
    [Serializable]
    public class TgKeyboardProfile : ProfileBase
    {
        #region コンストラクタ
        public TgKeyboardProfile()
        {
        }

        public TgKeyboardProfile(int id, byte profileId, string name, bool isOnBoard)
            : base(id, profileId, name, isOnBoard)
        {
        }

        public TgKeyboardProfile(ProfileBase profile)
            : base(profile)
        {
        }
        #endregion

        #region プロパティ
        /// <summary> 通常レイヤーの既定のキー </summary>
        public virtual ProfileKeyButtonParam[] KeyMap
        {
            get { return new ProfileKeyButtonParam[0]; }
        }

        /// <summary> Fnレイヤーの既定のキー </summary>
        public virtual ProfileKeyButtonParam[] FnKeyMap
        {
            get { return new ProfileKeyButtonParam[0]; }
        }
        #endregion

        #region パブリック メソッド
        /// <summary> 既定値にする（キーはKeyMap/FnKeyMapから） </summary>
        public virtual void SetDefaultParam()
        {
            ButtonsParam.Clear();
            foreach (ProfileKeyButtonParam param in KeyMap)
            {
                ButtonsParam.Add(new ProfileKeyButtonParam(param));
            }
            FnButtonsParam.Clear();
            foreach (ProfileKeyButtonParam param in FnKeyMap)
            {
                FnButtonsParam.Add(new ProfileKeyButtonParam(param));
            }
        }
        #endregion
    }

    /// <summary>
    /// Profile of a Tg keyboard with LEDs: TgKeyboardProfile plus one LedParams entry per region
    /// (static red at full brightness, as the product profiles fill it).
    /// </summary>
    [Serializable]
    public class TgLedKeyboardProfile : TgKeyboardProfile
    {
        #region コンストラクタ
        public TgLedKeyboardProfile()
        {
        }

        /// <summary>
        /// The default profile of a product: the defaults of the product's own profile class
        /// (the class in assembly that derives directly from this type), or this type's defaults
        /// when the assembly holds none.
        /// </summary>
        public TgLedKeyboardProfile(Assembly assembly)
        {
            SetDefaultParam();
            CopyProductDefaultParam(assembly);
        }

        public TgLedKeyboardProfile(int id, byte profileId, string name, bool isOnBoard)
            : base(id, profileId, name, isOnBoard)
        {
        }

        public TgLedKeyboardProfile(ProfileBase profile)
            : base(profile)
        {
        }
        #endregion

        #region プロパティ
        /// <summary> LEDの領域の数 </summary>
        public virtual int DEFAULT_LED_REGION_COUNT
        {
            get { return 1; }
        }

        /// <summary> 各領域のID（DEFAULT_LED_REGION_COUNT個） </summary>
        public virtual byte[] DEFAULT_LED_REGION_ID
        {
            get { return new byte[] { 0 }; }
        }
        #endregion

        #region パブリック メソッド
        /// <summary> 既定値にする（LEDは各領域ひとつ、固定の赤） </summary>
        public override void SetDefaultParam()
        {
            base.SetDefaultParam();
            LedParams.Clear();
            for (int i = 0; i < DEFAULT_LED_REGION_COUNT; i++)
            {
                ProfileLedParam param = new ProfileLedParam();
                param.ID = i;
                param.ActiveEffect = 2;
                param.Brightness = 0xff;
                param.ColorList = new List<byte> { 0xff, 0x00, 0x00 };
                param.RegionId = DEFAULT_LED_REGION_ID[i];
                LedParams.Add(param);
            }
        }
        #endregion
    }
}
