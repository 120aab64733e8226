using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace BelteTor
{
    /// <summary>
    /// Base of the Jm keyboards (no product in this version; the program's pages call it): the
    /// report rate (DictHighSpeed: rate index to Hz, in the order the page lists it), the LED
    /// effect read back from the keyboard, and the key table.
    /// </summary>
    public abstract class JmKeyboard : JmDevice, IKeyboard
    {
        #region Events
        /// <summary> Redraws the key labels </summary>
        public static event Action FreshLabel;
        #endregion

        #region Constructors
        protected JmKeyboard()
        {
            DevType = BelteTor.DeviceType.KEYBOARD;
        }

        protected JmKeyboard(ushort vid, ushort pid) : base(vid, pid)
        {
            DevType = BelteTor.DeviceType.KEYBOARD;
        }

        protected JmKeyboard(ushort vid, ushort pid, object deviceObject) : base(vid, pid, deviceObject)
        {
            DevType = BelteTor.DeviceType.KEYBOARD;
        }
        #endregion

        #region Properties
        public virtual bool IsSupportReportRate { get { return false; } }
        public virtual bool IsSupportSOCD { get { return false; } }

        /// <summary> The key list (the product implements it) </summary>
        public virtual KeyUnit[] KeyUnitArray { get { return null; } }

        /// <summary> Report-rate index to Hz </summary>
        public virtual Dictionary<int, int> DictHighSpeed { get { return null; } }
        #endregion

        #region Public methods
        /// <summary>
        /// The keyboard keeps a macro with each key it is assigned to: after the macro page, the
        /// keys of the current profile bound to a macro whose rows changed since backup (or that
        /// is new) are written again.
        /// </summary>
        public void UpdateMacroKeyMemory(ObservableCollection<MacroPackage> backup, ObservableCollection<MacroPackage> current)
        {
            if (CurrentProfile == null)
                return;
            foreach (MacroPackage package in current.ToList())
            {
                MacroPackage old = backup.FirstOrDefault(p => p.macroInfo.TheId == package.macroInfo.TheId);
                if (old != null && MacroPackage.MacroPackageToByte(old, FwType).SequenceEqual(MacroPackage.MacroPackageToByte(package, FwType)))
                    continue;
                foreach (ProfileKeyButtonParam button in CurrentProfile.ButtonsParam)
                {
                    if (button.FunctionId >= 12 && button.FunctionId <= 15 && button.Data[0] == package.macroInfo.TheId)
                    {
                        KeyButtonParamBase param = new KeyButtonParamBase(this) { KeyId = button.KeyId, FunctionId = button.FunctionId, Data = (byte[])button.Data.Clone() };
                        SetKeyButtonFunction(param, true);
                    }
                }
            }
        }

        /// <summary> Report-rate index (in DictHighSpeed order) </summary>
        public bool GetReportRate(ref byte index)
        {
            byte speed = 0;
            return HidDevice.GetDevicePollingRate(sel_profile, ref speed, ref index);
        }

        public bool SetReportRate(byte index)
        {
            return HidDevice.SetDevicePollingRate(sel_profile, 0, index);
        }

        /// <summary> Reads the effect and brightness of the keyboard's LED region regionId </summary>
        public bool GetLedEffect(byte profileId, byte regionId, ref byte effectId, ref byte brightness, ref byte flag, ref byte speed, ref List<byte> colorList)
        {
            return HidDevice.GetLedEffect(profileId, regionId, ref effectId, ref flag, ref speed, ref colorList)
                && HidDevice.GetLedBrightness(profileId, regionId, ref brightness);
        }
        #endregion

        #region Key functions
        /// <summary>
        /// Puts param into the current profile's layer and sends it with the Jm button command. No
        /// file gives the keyboard's record: [function id, data 0-2] chosen. The command has no
        /// layer: a key of the Fn layer is kept in the profile only, never sent (as on the Jm mice).
        /// </summary>
        public override bool SetKeyButtonFunction(KeyButtonParamBase param, bool isSave = false)
        {
            ProfileKeyButtonParam button = StoreKeyButtonFunction(param);
            return button != null && (sel_fn_layer != 0 || HidDevice.SetButtonAssign(CurrentProfile.ProfileId, button.KeyId, new byte[] { button.FunctionId, button.Data[0], button.Data[1], button.Data[2] }));
        }
        #endregion

        #region IKeyboard
        /// <summary> Pressed keys (ButtonsParam index; set by MainWindow's input hook) </summary>
        public bool[] IsPressed { get; } = new bool[256];

        /// <summary> Fn state at the press (ButtonsParam index) </summary>
        public bool[] KeyFnState { get; } = new bool[256];

        /// <summary> The first press was received (to tell it from key repeats) </summary>
        public bool[] KeyFirstDown { get; } = new bool[256];

        /// <summary> Win key locked / Mac mode </summary>
        public bool IsWinLock { get; set; }
        public bool IsMacMode { get; set; }

        /// <summary> Place of the key with key number code in the selected profile's ButtonsParam (-1 when none) </summary>
        public int GetKeyIndex(int code)
        {
            return CurrentProfile == null ? -1 : CurrentProfile.ButtonsParam.FindIndex(p => p.KeyId == code);
        }

        /// <summary> No file gives the Jm key matrix: a key's place in KeyUnitArray, 0 when the table lacks it </summary>
        public int GetMatrixId(int keyId)
        {
            return KeyUnitArray == null ? 0 : Math.Max(0, Array.FindIndex(KeyUnitArray, u => u.Id == keyId));
        }

        /// <summary> Builds the editor keys (both layers) and their labels from the selected profile </summary>
        public void GetFunctionParam()
        {
            KeyboardKeys.FillFunctionParam(this, KeyParamToKeyLabelParam);
        }

        public void RefreshFunctionParam()
        {
            GetFunctionParam();
        }

        public KeyButtonUnit GetKeyDefaultFunction(int keyId, int layer)
        {
            return KeyboardKeys.DefaultFunction(this, keyId, layer);
        }

        /// <summary> One label per key (same order, at its place in KeyUnitArray) </summary>
        public List<LabelParamBase> KeyParamToKeyLabelParam(List<KeyButtonParamBase> keyParams)
        {
            return KeyboardKeys.KeyLabels(this, keyParams, KeyUnitArray);
        }
        #endregion
    }
}
