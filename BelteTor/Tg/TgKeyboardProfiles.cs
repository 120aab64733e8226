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
        #region Constructors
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

        #region Properties
        /// <summary> Default keys of the normal layer </summary>
        public virtual ProfileKeyButtonParam[] KeyMap
        {
            get { return new ProfileKeyButtonParam[0]; }
        }

        /// <summary> Default keys of the Fn layer </summary>
        public virtual ProfileKeyButtonParam[] FnKeyMap
        {
            get { return new ProfileKeyButtonParam[0]; }
        }
        #endregion

        #region Public methods
        /// <summary> Sets the defaults (keys from KeyMap/FnKeyMap) </summary>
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
        #region Constructors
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
        /// <summary> Sets the defaults (one LED setting per region, static red) </summary>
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
