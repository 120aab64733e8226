using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using ToolLibrary;

namespace BelteTor
{
    /// <summary>
    /// One profile of a device: its identity (list position ID, on-device slot ProfileId, name)
    /// and its function parameters (key/button layers, LED regions, DPI, response time).
    /// Product profiles derive from it and fill the defaults in SetDefaultParam. Stored profiles
    /// are written with BinaryFormatter through the product's binder, so the class and its
    /// parameter classes stay [Serializable]; the profile export writes Standardization() as XML.
    /// </summary>
    [Serializable]
    public class ProfileBase : NotificationBase
    {
        #region Constants
        /// <summary> Extension of profile files </summary>
        public const string FILE_EXT = "prf";
        #endregion

        #region Private member variables
        private string _name = string.Empty;
        private string _hoverColorString;
        private string _borderColorString;
        private string _toolTip;
        #endregion

        #region Constructors
        /// <summary> Constructor </summary>
        public ProfileBase()
        {
        }

        /// <summary> Constructor </summary>
        public ProfileBase(int id, byte profileId, string name, bool isOnBoard)
        {
            ID = id;
            ProfileId = profileId;
            Name = name;
            IsOnBoard = isOnBoard;
        }

        /// <summary> Constructor (for copying) </summary>
        public ProfileBase(ProfileBase profile)
        {
            Copy(profile);
        }
        #endregion

        #region Properties
        /// <summary> Number in the list (index in ObscProfiles) </summary>
        public int ID { get; set; }

        /// <summary> Profile number on the device </summary>
        public byte ProfileId { get; set; }

        /// <summary> Name </summary>
        public string Name
        {
            get { return _name; }
            set { SetValue(ref _name, value); }
        }

        /// <summary> Onboard profile </summary>
        public bool IsOnBoard { get; set; }

        /// <summary> Path of the linked program </summary>
        public string LinkPath { get; set; }

        /// <summary> Linked to a program </summary>
        public bool IsLink { get; set; }

        /// <summary> Key response time </summary>
        public byte KeyResponseTime { get; set; }

        /// <summary> Mac mode </summary>
        public bool IsMacMode { get; set; }

        /// <summary> Hover colour in the list </summary>
        public string HoverColorString
        {
            get { return _hoverColorString; }
            set { SetValue(ref _hoverColorString, value); }
        }

        /// <summary> Border colour in the list </summary>
        public string BorderColorString
        {
            get { return _borderColorString; }
            set { SetValue(ref _borderColorString, value); }
        }

        /// <summary> Tooltip in the list </summary>
        public string ToolTip
        {
            get { return _toolTip; }
            set { SetValue(ref _toolTip, value); }
        }

        /// <summary> Keys/buttons (normal layer) </summary>
        public List<ProfileKeyButtonParam> ButtonsParam = new List<ProfileKeyButtonParam>();

        /// <summary> Keys/buttons (Fn layer) </summary>
        public List<ProfileKeyButtonParam> FnButtonsParam = new List<ProfileKeyButtonParam>();

        /// <summary> Parameters of each LED region </summary>
        public List<ProfileLedParam> LedParams = new List<ProfileLedParam>();

        /// <summary> DPI parameters </summary>
        public ProfileDpiParam DpiParam { get; set; } = new ProfileDpiParam();
        #endregion

        #region Public methods
        /// <summary>
        /// Takes identity and function parameters from profile. The lists are copied, so later
        /// edits of either profile leave the other alone.
        /// </summary>
        public virtual void Copy(ProfileBase profile)
        {
            ID = profile.ID;
            ProfileId = profile.ProfileId;
            Name = profile.Name;
            IsOnBoard = profile.IsOnBoard;
            LinkPath = profile.LinkPath;
            IsLink = profile.IsLink;
            CopyFunctionParam(profile);
        }

        /// <summary>
        /// Takes only the function parameters (keys, LEDs, DPI, response time, Mac mode); the
        /// identity (ID, ProfileId, name, link) stays.
        /// </summary>
        public virtual void CopyFunctionParam(ProfileBase profile)
        {
            ButtonsParam = CopyButtons(profile.ButtonsParam);
            FnButtonsParam = CopyButtons(profile.FnButtonsParam);
            LedParams = ObjectOperator.Clone(profile.LedParams);
            DpiParam = ObjectOperator.Clone(profile.DpiParam);
            KeyResponseTime = profile.KeyResponseTime;
            IsMacMode = profile.IsMacMode;
        }

        /// <summary>
        /// The Id-th key of the normal or Fn layer as a new param (null when out of range).
        /// Called on the device's ProfileDefalut, it gives that key's default.
        /// </summary>
        public virtual ProfileKeyButtonParam GetDefaultKeyButtonParam(int Id, bool fnLayer = false)
        {
            List<ProfileKeyButtonParam> list = fnLayer ? FnButtonsParam : ButtonsParam;
            return Id >= 0 && Id < list.Count ? new ProfileKeyButtonParam(list[Id]) : null;
        }

        /// <summary> Whether the key settings (both layers) are the same; the response time is not compared </summary>
        public bool CompareKeyButtonParamWithoutResponseTime(ProfileBase profile)
        {
            return CompareButtons(ButtonsParam, profile.ButtonsParam) && CompareButtons(FnButtonsParam, profile.FnButtonsParam);
        }

        /// <summary> Whether the key settings (both layers) and the response time are the same </summary>
        public bool CompareKeyButtonParam(ProfileBase profile)
        {
            return KeyResponseTime == profile.KeyResponseTime && CompareKeyButtonParamWithoutResponseTime(profile);
        }

        /// <summary> Whether the key, LED and DPI settings are all the same (name and ID are not compared) </summary>
        public bool CompareProfileParam(ProfileBase profile)
        {
            return CompareKeyButtonParam(profile)
                && IsMacMode == profile.IsMacMode
                && SameContent(LedParams, profile.LedParams)
                && SameContent(DpiParam, profile.DpiParam);
        }

        /// <summary> Tooltip: the name, and the linked program when linked </summary>
        public void SetToolTip()
        {
            ToolTip = IsLink ? string.Format("{0}\n{1}", Name, LinkPath) : Name;
        }

        /// <summary>
        /// Back to the theme's list colours; this also ends the red highlight that the profile
        /// list sets while its context menu is open.
        /// </summary>
        public void SetIcon(UiLibrary.ThemeColorIndex mode)
        {
            bool dark = mode == UiLibrary.ThemeColorIndex.Dark;
            HoverColorString = dark ? "#313131" : "#F0F0F0";
            BorderColorString = dark ? "#212121" : "#E0E0E0";
        }

        /// <summary>
        /// A plain ProfileBase copy of this profile. The XML export writes this copy, because
        /// XmlSerializer for ProfileBase refuses a product's derived profile type.
        /// </summary>
        public ProfileBase Standardization()
        {
            return new ProfileBase(this);
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// For the (Assembly) constructors: takes the defaults of the product's own profile class
        /// (the class in assembly that derives directly from this type) when the assembly holds one.
        /// </summary>
        protected void CopyProductDefaultParam(Assembly assembly)
        {
            foreach (Type type in assembly.GetTypes())
            {
                if (type.BaseType == GetType() && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
                {
                    CopyFunctionParam((ProfileBase)Activator.CreateInstance(type));
                    break;
                }
            }
        }
        #endregion

        #region Private methods
        private static List<ProfileKeyButtonParam> CopyButtons(List<ProfileKeyButtonParam> source)
        {
            List<ProfileKeyButtonParam> list = new List<ProfileKeyButtonParam>();
            foreach (ProfileKeyButtonParam param in source)
            {
                list.Add(new ProfileKeyButtonParam(param));
            }
            return list;
        }

        private static bool CompareButtons(List<ProfileKeyButtonParam> left, List<ProfileKeyButtonParam> right)
        {
            if (left.Count != right.Count)
            {
                return false;
            }
            for (int i = 0; i < left.Count; i++)
            {
                if (!left[i].Compare(right[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary> Equal when both write the same XML (same values, lists in the same order). </summary>
        private static bool SameContent<T>(T left, T right)
        {
            if (left == null || right == null)
            {
                return left == null && right == null;
            }
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringWriter l = new StringWriter())
            using (StringWriter r = new StringWriter())
            {
                serializer.Serialize(l, left);
                serializer.Serialize(r, right);
                return l.ToString() == r.ToString();
            }
        }
        #endregion
    }
}
