using System;
using System.Collections.Generic;

namespace BelteTor
{
    /// <summary>
    /// Base of the Alexsa products; the program gives them their own function, LED, macro and
    /// travel pages (the travel page through ITravelAlexsa).
    /// </summary>
    public abstract class AlexsaDevice : DeviceBase, IKeyboard
    {
        protected AlexsaDevice(ushort vid, ushort pid) : base(vid, pid)
        {
        }

        protected AlexsaDevice(ushort vid, ushort pid, object deviceObject) : base(vid, pid, deviceObject)
        {
        }

        #region Key functions
        /// <summary>
        /// Keeps the assignment in the selected profile (layer, backup and file); the tree holds no
        /// Alexsa transport to send it with.
        /// </summary>
        public override bool SetKeyButtonFunction(KeyButtonParamBase param, bool isSave = false)
        {
            return StoreKeyButtonFunction(param) != null;
        }
        #endregion

        #region IKeyboard (the pages treat it as a keyboard: PageKeyboard of PageFunctionAlexsa, PageKeyTravelAlexsa)
        /// <summary> Key array (given by the product) </summary>
        public virtual KeyUnit[] KeyUnitArray { get { return null; } }

        /// <summary> Pressed keys, Fn state at the press, first press (indices of ButtonsParam) </summary>
        public bool[] IsPressed { get; } = new bool[256];
        public bool[] KeyFnState { get; } = new bool[256];
        public bool[] KeyFirstDown { get; } = new bool[256];

        /// <summary> Win key locked / Mac mode </summary>
        public bool IsWinLock { get; set; }
        public bool IsMacMode { get; set; }

        /// <summary> Index of the key with key number code in the selected profile's ButtonsParam (-1 when absent) </summary>
        public int GetKeyIndex(int code)
        {
            return CurrentProfile == null ? -1 : CurrentProfile.ButtonsParam.FindIndex(p => p.KeyId == code);
        }

        /// <summary> No file gives the Alexsa key matrix: a key's place in the profile's ButtonsParam, 0 when absent </summary>
        public int GetMatrixId(int keyId)
        {
            return Math.Max(0, GetKeyIndex(keyId));
        }

        /// <summary> Builds the keys for editing (both layers) and their labels from the selected profile </summary>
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

        /// <summary> Label of each key (same order, at the KeyUnitArray positions) </summary>
        public List<LabelParamBase> KeyParamToKeyLabelParam(List<KeyButtonParamBase> keyParams)
        {
            return KeyboardKeys.KeyLabels(this, keyParams, KeyUnitArray);
        }
        #endregion
    }
}
