using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BelteTor
{
    /// <summary>
    /// Profile of the Hy keyboards: the ProfileBase keys and LEDs plus the key tables of the Mac
    /// layout (MacButtonsParam, MacFnButtonsParam), copied with the rest.
    /// </summary>
    [Serializable]
    public class HyKeyboardProfile : ProfileBase
    {
        #region Constructors
        public HyKeyboardProfile()
        {
        }

        public HyKeyboardProfile(int id, byte profileId, string name, bool isOnBoard) : base(id, profileId, name, isOnBoard)
        {
        }

        public HyKeyboardProfile(ProfileBase profile) : base(profile)
        {
        }
        #endregion

        #region Properties
        /// <summary> Mac layout keys (normal layer) </summary>
        public List<ProfileKeyButtonParam> MacButtonsParam { get; set; } = new List<ProfileKeyButtonParam>();

        /// <summary> Mac layout keys (Fn layer) </summary>
        public List<ProfileKeyButtonParam> MacFnButtonsParam { get; set; } = new List<ProfileKeyButtonParam>();
        #endregion

        #region Public methods
        public override void CopyFunctionParam(ProfileBase profile)
        {
            base.CopyFunctionParam(profile);
            CopyMacKeys(profile);
        }

        /// <summary> Takes the Mac layout keys (both layers) of profile when it is a Hy profile </summary>
        public void CopyMacKeys(ProfileBase profile)
        {
            HyKeyboardProfile hyProfile = profile as HyKeyboardProfile;
            if (hyProfile != null)
            {
                MacButtonsParam = hyProfile.MacButtonsParam.ConvertAll(p => new ProfileKeyButtonParam(p));
                MacFnButtonsParam = hyProfile.MacFnButtonsParam.ConvertAll(p => new ProfileKeyButtonParam(p));
            }
        }
        #endregion
    }

    /// <summary>
    /// Profile of the Hy travel keyboards. Each product fills its key tables and LED regions in
    /// SetDefaultParam (a product without a key table takes its keys from the keyboard,
    /// HyDeviceBase.GetHardWare); KeyMacroType names the function ids of those tables (the
    /// function id of HyOHIDDeviceBase.KeyDataToKeyCode).
    /// </summary>
    [Serializable]
    public class HyKeyboardTravelProfile : HyKeyboardProfile
    {
        #region Constants
        /// <summary> Kinds of key function (ProfileKeyButtonParam.FunctionId) </summary>
        public enum KeyMacroType : byte
        {
            KeyMain = 6,
            KeyAllSpecial = 8,
            KeyShift = 10,
            KeyFunction_LedOnOff = 30,
            KeyFunction_DPIDown = 0x30,
            KeyFunction_DPIUp = 0x36,
            KeyFunction_Profile1 = 41,
            KeyFunction_SwitchWindows = 42,
            KeyFunction_DPICircle = 212,
            KeyFunction_SwitchModeNoSpecialKey = 215,
            KeyFunction_NoConflict = 216,
            KeyFunction_Reset = 217,
            KeyFunction_KeyMap = 219,
        }
        #endregion

        #region Constructors
        public HyKeyboardTravelProfile()
        {
        }

        public HyKeyboardTravelProfile(int id, byte profileId, string name, bool isOnBoard) : base(id, profileId, name, isOnBoard)
        {
        }

        public HyKeyboardTravelProfile(ProfileBase profile) : base(profile)
        {
        }
        #endregion

        #region Properties
        /// <summary> Number of LED regions </summary>
        [XmlIgnore]
        public virtual int DEFAULT_LED_REGION_COUNT
        {
            get { return 1; }
        }

        /// <summary> LED region IDs </summary>
        [XmlIgnore]
        public virtual byte[] DEFAULT_LED_REGION_ID
        {
            get { return new byte[] { 1 }; }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Key and LED defaults. Products with key tables override it; this base gives one LED
        /// region per DEFAULT_LED_REGION_ID with the family's factory values (region 0 KeyBlackWave,
        /// region 1 Logo, brightness 3, speed 4, the eight-colour palette).
        /// </summary>
        public virtual void SetDefaultParam()
        {
            LedParams.Clear();
            for (int i = 0; i < DEFAULT_LED_REGION_COUNT; i++)
            {
                ProfileLedParam param = new ProfileLedParam();
                if (i == 0)
                    param.ActiveEffect = (byte)drDeviceKeyLedMode.KeyBlackWave;
                else if (i == 1)
                    param.ActiveEffect = (byte)drDeviceKeyLedMode.Logo;
                param.Brightness = 3;
                param.Speed = 4;
                param.Flag = 0;
                param.ColorList = new List<byte> { 251, 201, 49 };
                param.RegionId = DEFAULT_LED_REGION_ID[i];
                param.HyLed.BackColor = new byte[4];
                param.HyLed.LedOn = 1;
                param.HyLed.SleepTime = 10;
                param.HyLed.ControlByte = 1;
                param.HyLed.Colors = new byte[]
                {
                    0, 0, 255, 255,
                    0, 255, 0, 255,
                    0, 255, 128, 255,
                    255, 0, 0, 255,
                    255, 0, 255, 255,
                    255, 255, 0, 255,
                    255, 255, 255, 255,
                    255, 0, 0, 255
                };
                LedParams.Add(param);
            }
        }
        #endregion
    }

    /// <summary>
    /// Travel settings of a HyOHID keyboard as read from the device (GetTravelProfile): the
    /// game type the pages show and the key sensitivity.
    /// </summary>
    [Serializable]
    public class HyOHIDTravelProfile
    {
        /// <summary> Game type </summary>
        public ProfileType GmType { get; set; }

        /// <summary> Key sensitivity </summary>
        public HyKeySensitivity Sensitivity { get; set; } = new HyKeySensitivity();
    }
}
