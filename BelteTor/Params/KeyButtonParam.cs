using System;
using LangLibrary;
using ToolLibrary;

namespace BelteTor
{
    /// <summary>
    /// One key or button assignment as the device stores it: the key, its function and the function's
    /// parameter bytes (5 in the profiles).
    /// </summary>
    [Serializable]
    public class KeyButtonUnit
    {
        public KeyButtonUnit()
        {
        }

        public KeyButtonUnit(int keyId, byte functionId, byte[] data)
        {
            KeyId = keyId;
            FunctionId = functionId;
            Data = data == null ? null : (byte[])data.Clone();
        }

        public int KeyId { get; set; }

        public byte FunctionId { get; set; }

        public byte[] Data { get; set; }

        /// <summary>
        /// Same function with the same parameter bytes, ignoring the key.
        /// </summary>
        public bool CompareFunction(KeyButtonUnit unit)
        {
            if (unit == null || FunctionId != unit.FunctionId)
            {
                return false;
            }
            if (Data == null || unit.Data == null)
            {
                return Data == unit.Data;
            }
            if (Data.Length != unit.Data.Length)
            {
                return false;
            }
            for (int i = 0; i < Data.Length; i++)
            {
                if (Data[i] != unit.Data[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same key, same function and same parameter bytes.
        /// </summary>
        public bool Compare(KeyButtonUnit unit)
        {
            return unit != null && KeyId == unit.KeyId && CompareFunction(unit);
        }
    }

    /// <summary>
    /// A key or button assignment kept in a profile (ButtonsParam, FnButtonsParam, KeyMap). Data is
    /// always the param's own array, so editing it never changes the map or profile it came from.
    /// </summary>
    [Serializable]
    public class ProfileKeyButtonParam : KeyButtonUnit
    {
        /// <summary>
        /// Function ids of the older mouse tables; TM278DProfile gives its buttons the codes that
        /// TM00JProfile writes as KeyTypeIndex.Key, DpiSwitch and Reset.
        /// </summary>
        public const byte KeyDisable = 0x01;
        public const byte KeyMouse = 0x04;
        public const byte KeyNoneFunction = 0x13;

        public ProfileKeyButtonParam()
        {
        }

        public ProfileKeyButtonParam(int keyId, byte functionId, byte[] data)
            : base(keyId, functionId, data)
        {
        }

        public ProfileKeyButtonParam(ProfileKeyButtonParam param)
            : base(param.KeyId, param.FunctionId, param.Data)
        {
            Name = param.Name;
            Context = param.Context;
        }

        public ProfileKeyButtonParam(KeyButtonParamBase param)
            : base(param.KeyId, param.FunctionId, param.Data)
        {
            Name = param.Name;
            Context = param.Context;
        }

        /// <summary>
        /// Shown name of the function (e.g. a macro or text name).
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Text of the function, such as the program path of a launch key.
        /// </summary>
        public string Context { get; set; }

        public void Copy(ProfileKeyButtonParam param)
        {
            KeyId = param.KeyId;
            FunctionId = param.FunctionId;
            CopyParam(param.Data);
            Name = param.Name;
            Context = param.Context;
        }

        /// <summary>
        /// Takes a copy of the parameter bytes.
        /// </summary>
        public void CopyParam(byte[] data)
        {
            Data = data == null ? null : (byte[])data.Clone();
        }
    }

    /// <summary>
    /// The key or button being edited in the pages (ObscKeyButtons, CurrentButton) with its display state.
    /// </summary>
    [Serializable]
    public class KeyButtonParamBase : NotificationBase
    {
        [NonSerialized]
        protected DeviceBase device;

        private string _name;
        private bool _isCustom;
        private bool _isEnabled = true;
        private double _itemHight;
        private int _iconID;

        public KeyButtonParamBase(DeviceBase device)
        {
            this.device = device;
            Data = new byte[5];
        }

        public int ID { get; set; }

        public int KeyId { get; set; }

        public byte FunctionId { get; set; }

        public byte[] Data;

        /// <summary>
        /// The parameter bytes under their older name.
        /// </summary>
        public byte[] param { get { return Data; } }

        public string Context { get; set; }

        public string ImgNormal { get; set; }

        public string Name
        {
            get { return _name; }
            set { SetValue(ref _name, value); }
        }

        /// <summary>
        /// Name of the assigned function itself.
        /// </summary>
        public string TrueName { get { return Name; } }

        /// <summary>
        /// The assignment differs from the device default.
        /// </summary>
        public bool IsCustom
        {
            get { return _isCustom; }
            set { SetValue(ref _isCustom, value); }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { SetValue(ref _isEnabled, value); }
        }

        /// <summary>
        /// Height of the row in the assignment list; 0 hides it.
        /// </summary>
        public double ItemHight
        {
            get { return _itemHight; }
            set { SetValue(ref _itemHight, value); }
        }

        /// <summary>
        /// Index of the function category the editor shows for this key.
        /// </summary>
        public int IconID
        {
            get { return _iconID; }
            set { SetValue(ref _iconID, value); }
        }

        public virtual void Copy(KeyButtonParamBase param)
        {
            ID = param.ID;
            KeyId = param.KeyId;
            FunctionId = param.FunctionId;
            Data = param.Data == null ? null : (byte[])param.Data.Clone();
            Context = param.Context;
            ImgNormal = param.ImgNormal;
            Name = param.Name;
            IsCustom = param.IsCustom;
            IsEnabled = param.IsEnabled;
            IconID = param.IconID;
        }

        public ProfileKeyButtonParam ToKeyButtonParam()
        {
            return new ProfileKeyButtonParam(this);
        }

        public bool Compare(KeyButtonUnit unit)
        {
            return ToKeyButtonParam().Compare(unit);
        }

        public bool Compare(KeyButtonParamBase param)
        {
            return param != null && ToKeyButtonParam().Compare(param.ToKeyButtonParam());
        }

        public bool CompareFunction(KeyButtonParamBase param)
        {
            return param != null && ToKeyButtonParam().CompareFunction(param.ToKeyButtonParam());
        }

        // Shortcut menus (MenuShortcut*): function ids, classes in the order of the class list, and the
        // entries of each class in the order of its name list.
        public const byte FUNCTIONID_SHORTKEY = 0x06;
        public const byte FUNCTIONID_COMMON_EF = 0x07;
        public const byte FUNCTIONID_COMMON_CC = 0x08;
        public const byte FUNCTIONID_FOCUS_MODE = 0xD3;

        // Key is the HID id (0x06) the shortcut menus also use; no file gives Turbo's id: chosen.
        public enum KeyFunctionIndex { Key = 0x06, Turbo = 0x0E }

        public enum ShortcutClass { Edit, Office, Windows, System, Assist, VirtualDesktop, LinkApp, Others }

        public enum EditIndex { CTRLC, CTRLX, CTRLV, CTRLA, CTRLZ, CTRLY, CTRLS, CTRLF }

        public enum OfficeIndex { Word, Excle, PowerPoint, FastForward, Backward, Remove, Print, Morefuntcions, Search, Save, Clicktocalltransfer }

        public enum WindowsIndex { Keyboard, Explorer, Desktop, WindowsLock, BackDesktop, EMTopen }

        public enum SystemIndex { TaskBar, TaskManager, Calculator, Sleep }

        public enum AssistIndex { WindowsLeft, WindowsMax, WindowsMin, FouceMode }

        public enum VirtualDesktopIndex { TaskView, PreviousDesktop, NextDesktop, CreateDesktop, CloseDesktop }

        /// <summary>
        /// The last class (LinkApp) is shown only on IMutiAppShortCut devices.
        /// </summary>
        public static readonly LangKey[] SHORTCUTCLASS_LANG_ID = { LangKey.EditOperation, LangKey.AdvanceOffice, LangKey.WindowOperation, LangKey.SystemManage, LangKey.SystemAssist, LangKey.VirtualDesktop, LangKey.LinkAPP };

        public static readonly LangKey[] SHORTCUT_EDIT_LANG_ID = { LangKey.Copy, LangKey.Cut, LangKey.Paste, LangKey.SelectAll, LangKey.Undo, LangKey.Redo, LangKey.Save, LangKey.Search };

        public static readonly LangKey[] SHORTCUT_OFFICE_LANG_ID = { LangKey.Word, LangKey.Excel, LangKey.PowerPoint, LangKey.Forward, LangKey.Backward, LangKey.Delete, LangKey.Print, LangKey.MoreFunctions, LangKey.Search, LangKey.Save, LangKey.CallTransfer };

        public static readonly LangKey[] SHORTCUT_WINDOWS_LANG_ID = { LangKey.OnScreenKeyboard, LangKey.WindowsExplorer, LangKey.ShowDesktop, LangKey.LockPC, LangKey.TemporaryDesktop, LangKey.EmojiPanel };

        public static readonly LangKey[] SHORTCUT_SYSTEM_LANG_ID = { LangKey.TaskBar, LangKey.TaskManager, LangKey.Calculator, LangKey.SystemSleep };

        public static readonly LangKey[] SHORTCUT_ASSIST_LANG_ID = { LangKey.WindowLeft, LangKey.Maximize, LangKey.Minimize, LangKey.Focusing, LangKey.MB_MIDDLE_BUTTON };

        public static readonly LangKey[] SHORTCUT_VIRTUAL_DESKTOP_LANG_ID = { LangKey.BrowseVirtualDesktop, LangKey.VirtualDesktopViewLeft, LangKey.VirtualDesktopViewRight, LangKey.CreateVirtualDesktop, LangKey.CloseVirtualDesktop };

        public static readonly LangKey[] SHORTCUT_LINKAPP_LANG_ID = { LangKey.RunCommand, LangKey.Search, LangKey.ReadAloud, LangKey.Translate, LangKey.DownloadManager, LangKey.SnapShot, LangKey.ScreenshotText, LangKey.CtrlFunction1, LangKey.CtrlFunction2, LangKey.VolumeUp, LangKey.VolumeDown, LangKey.LockPC };

        public static readonly LangKey[] SHORTCUT_OTHERS_LANG_ID = { LangKey.Others };
    }

    /// <summary>
    /// A keyboard key in the editor. IconID is the function category GetSelectedFunctionItem gives
    /// for the key's function; a product overrides it with its own table.
    /// </summary>
    [Serializable]
    public class KeyParam : KeyButtonParamBase
    {
        public enum FUNCTION_ID
        {
            NO_FUNCTION,
            MACRO,
            FN,
            DPI_UP,
            DPI_DOWN,
            DPI_SETTING,
            LIGHT_EFFECT_SWITCH,
            WINDOW_SHORTCUTKEY,
            OTHER_FUNCTION,
            MOUSE_FUNTION,
            POWER_SET,
            OTHER_HANLDER1,
            OTHER_HANLDER2,
            OTHER_HANLDER3,
            OTHER_HANLDER4,
            OTHER_HANLDER5,
            OTHER_HANLDER6,
            OTHER_HANLDER7,
            OTHER_HANLDER8,
            OTHER_HANLDER9,
            OTHER_HANLDER10,
            OTHER_HANLDER10SUB,
            OTHER_HANLDER11,
            OTHER_HANLDER12,
            OTHER_HANLDER13,
            OTHER_HANLDER14,
            OTHER_HANLDER15,
            OTHER_HANLDER16,
            OTHER_HANLDER17,
            OTHER_HANLDER18,
            OTHER_HANLDER19,
            OTHER_HANLDER20,
            OTHER_HANLDER21,
            MACRO_CIRCLE_PLAY,
            MACRO_1_STEP_PLAY,
            MACRO_STOP,
            BACKLIGHT_OFF,
        }

        public KeyParam()
            : base(null)
        {
        }

        public KeyParam(DeviceBase device)
            : base(device)
        {
        }

        /// <summary>
        /// The key at list position id with the given assignment; its name is the key's own name.
        /// </summary>
        public KeyParam(int id, int keyId, byte functionId, byte[] param, DeviceBase device, bool isCustom = false, bool fnLayer = false)
            : base(device)
        {
            ID = id;
            KeyId = keyId;
            FunctionId = functionId;
            Data = param == null ? new byte[5] : (byte[])param.Clone();
            IsCustom = isCustom;
            IsFnLayer = fnLayer;
            Name = device == null ? null : device.GetKeyString(keyId);
            IconID = GetSelectedFunctionItem(functionId, Data);
        }

        public bool IsFnLayer { get; set; }

        /// <summary>
        /// Function category shown for the key, or -1 when the function has none.
        /// </summary>
        public virtual int GetSelectedFunctionItem(int functionId, byte[] param)
        {
            return -1;
        }
    }

    /// <summary>
    /// A mouse button in the editor; see KeyParam.
    /// </summary>
    [Serializable]
    public class ButtonParam : KeyButtonParamBase
    {
        public ButtonParam()
            : base(null)
        {
        }

        public ButtonParam(DeviceBase device)
            : base(device)
        {
        }

        public ButtonParam(int id, int keyId, byte functionId, byte[] param, DeviceBase device, bool isCustom = false, bool fnLayer = false)
            : base(device)
        {
            ID = id;
            KeyId = keyId;
            FunctionId = functionId;
            Data = param == null ? new byte[5] : (byte[])param.Clone();
            IsCustom = isCustom;
            IsFnLayer = fnLayer;
            Name = device == null ? null : device.GetKeyString(keyId);
        }

        public bool IsFnLayer { get; set; }

        /// <summary>
        /// Function category of a DPI-on-the-fly assignment, for products that read it from the
        /// parameter bytes; -1 when the product has none.
        /// </summary>
        protected virtual int ParseDpiOTFFunction(byte[] data)
        {
            return -1;
        }
    }
}
