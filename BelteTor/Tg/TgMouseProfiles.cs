using System;
using System.Collections.Generic;
using System.Reflection;

namespace BelteTor
{
    /// <summary>
    /// Profile of a Tg mouse: buttons on both layers and the DPI stages. The defaults are the
    /// KeyMap/FnKeyMap tables and what SetDefaultParam adds; a product's own profile class
    /// overrides them.
    /// </summary>
    [Serializable]
    public class TgDpiMouseProfile : ProfileBase
    {
        #region Enums
        /// <summary>
        /// Button functions of the older profiles: the mouse button (data0: the button), the
        /// back/forward key (data0: 1 or 0xFF), the Fn layer's DPI key (data2: the step) and Fn
        /// (data0 0x4D) carry the device's ids 0x01, 0x04, 0x05 and 0x0A; the code gives no value
        /// for the others, which follow in order.
        /// </summary>
        public enum ButtonFunctype : byte
        {
            BtnNone = 0x00,
            BtnMouse = 0x01,
            BtnBackward = 0x04,
            BtnFnMouse = 0x05,
            BtnDoubleClick = 0x0A,
            BtnWord,
            BtnHotkey,
            BtnSystemCtrl,
        }

        /// <summary>
        /// Button functions under the names TM238's profile uses; the same ids as ButtonFunctype
        /// where the key maps match (mouse button, back/forward, Fn-layer DPI key); the code gives
        /// no value for the others, which follow in order.
        /// </summary>
        public enum TMKeyFunction : byte
        {
            KF_HotKey = 0x01,
            KF_Fn = 0x04,
            KF_DpiLoop = 0x05,
            KF_WheelCombo = 0x0B,
            KF_DpiFirst,
            KF_LampBrightness,
            KF_DpiCombo,
            KF_Media,
        }
        #endregion

        #region Constructors
        public TgDpiMouseProfile()
        {
        }

        /// <summary>
        /// The default profile of a product: the defaults of the product's own profile class
        /// (the class in assembly that derives directly from this type), or this type's defaults
        /// when the assembly holds none.
        /// </summary>
        public TgDpiMouseProfile(Assembly assembly)
        {
            SetDefaultParam();
            CopyProductDefaultParam(assembly);
        }

        public TgDpiMouseProfile(int id, byte profileId, string name, bool isOnBoard)
            : base(id, profileId, name, isOnBoard)
        {
        }

        public TgDpiMouseProfile(ProfileBase profile)
            : base(profile)
        {
        }
        #endregion

        #region Properties
        /// <summary> Number of buttons (set by SetDefaultParam) </summary>
        public int KeyButtonCount { get; set; }

        /// <summary> Default buttons of the normal layer </summary>
        public virtual ProfileKeyButtonParam[] KeyMap
        {
            get { return new ProfileKeyButtonParam[0]; }
        }

        /// <summary> Default buttons of the Fn layer </summary>
        public virtual ProfileKeyButtonParam[] FnKeyMap
        {
            get { return new ProfileKeyButtonParam[0]; }
        }

        /// <summary> Firmware type </summary>
        public virtual FirmwareType FwType
        {
            get { return FirmwareType.Mouse; }
        }
        #endregion

        #region Public methods
        /// <summary> Sets the defaults (buttons from KeyMap/FnKeyMap) </summary>
        public virtual void SetDefaultParam()
        {
            ButtonsParam.Clear();
            foreach (ProfileKeyButtonParam param in KeyMap)
            {
                ButtonsParam.Add(new ProfileKeyButtonParam(param.KeyId, param.FunctionId, param.Data));
            }
            FnButtonsParam.Clear();
            foreach (ProfileKeyButtonParam param in FnKeyMap)
            {
                FnButtonsParam.Add(new ProfileKeyButtonParam(param.KeyId, param.FunctionId, param.Data));
            }
            KeyButtonCount = ButtonsParam.Count;
        }

        /// <summary> Default of button Id (null when none) </summary>
        public override ProfileKeyButtonParam GetDefaultKeyButtonParam(int Id, bool fnLayer)
        {
            ProfileKeyButtonParam[] map = fnLayer ? FnKeyMap : KeyMap;
            if (Id < 0 || Id >= map.Length)
            {
                return null;
            }
            return new ProfileKeyButtonParam(map[Id].KeyId, map[Id].FunctionId, (byte[])map[Id].Data.Clone());
        }
        #endregion
    }

    /// <summary>
    /// Profile of a Tg mouse with LEDs: TgDpiMouseProfile plus one LedParams entry per region.
    /// </summary>
    [Serializable]
    public class TgLedDpiMouseProfile : TgDpiMouseProfile
    {
        #region Constructors
        public TgLedDpiMouseProfile()
        {
        }

        public TgLedDpiMouseProfile(Assembly assembly)
            : base(assembly)
        {
        }

        public TgLedDpiMouseProfile(int id, byte profileId, string name, bool isOnBoard)
            : base(id, profileId, name, isOnBoard)
        {
        }

        public TgLedDpiMouseProfile(ProfileBase profile)
            : base(profile)
        {
        }
        #endregion

        #region Properties
        /// <summary> Number of LED regions </summary>
        public virtual int DEFAULT_LED_REGION_COUNT
        {
            get { return 1; }
        }

        /// <summary> ID of each region (DEFAULT_LED_REGION_COUNT of them) </summary>
        public virtual byte[] DEFAULT_LED_REGION_ID
        {
            get { return new byte[] { 0 }; }
        }
        #endregion

        #region Public methods
        /// <summary> Sets the defaults (one LED setting per region) </summary>
        public override void SetDefaultParam()
        {
            base.SetDefaultParam();
            LedParams.Clear();
            for (int i = 0; i < DEFAULT_LED_REGION_COUNT; i++)
            {
                ProfileLedParam param = new ProfileLedParam();
                param.ID = i;
                param.RegionId = DEFAULT_LED_REGION_ID[i];
                LedParams.Add(param);
            }
        }
        #endregion
    }
}
