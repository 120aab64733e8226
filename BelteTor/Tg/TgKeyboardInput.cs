using System;
using System.Collections.Generic;

namespace BelteTor
{
    public abstract partial class TgKeyboard : IKeyboard
    {
        #region IKeyboard
        /// <summary> Keys being pressed (indexed like ButtonsParam; set by MainWindow's input hook) </summary>
        public bool[] IsPressed { get; } = new bool[256];

        /// <summary> Fn state at the press (indexed like ButtonsParam) </summary>
        public bool[] KeyFnState { get; } = new bool[256];

        /// <summary> The first press was received (to tell it from repeats; indexed like ButtonsParam) </summary>
        public bool[] KeyFirstDown { get; } = new bool[256];

        /// <summary>
        /// Index in the current profile's ButtonsParam of the key whose HID usage is code: the
        /// HidKeyMap key with that HID code, else the key whose default HID code (GetKeyValue) it
        /// is; -1 when there is none.
        /// </summary>
        public int GetKeyIndex(int code)
        {
            ProfileBase profile = CurrentProfile;
            if (profile == null)
            {
                return -1;
            }
            HidKeyParameter key = HidKeyMap == null ? null : Array.Find(HidKeyMap, k => k.HidCode == code);
            return profile.ButtonsParam.FindIndex(p => key != null ? p.KeyId == key.KeyId : GetKeyValue(p.KeyId) == code);
        }

        /// <summary>
        /// No file gives the key matrix: a key's place in the keys the device reported
        /// (KeyButtonIdList), 0 when it did not report the key.
        /// </summary>
        public int GetMatrixId(int keyId)
        {
            return keyId > 0 && keyId < 256 ? Math.Max(0, Array.IndexOf(KeyButtonIdList, (byte)keyId)) : 0;
        }

        /// <summary>
        /// Fills the editor's keys (both layers) from the current profile, marking those that differ
        /// from the default profile, lets the product lock its uneditable keys (SetUneditableKey),
        /// and makes their labels.
        /// </summary>
        public void GetFunctionParam()
        {
            KeyboardKeys.FillFunctionParam(this, KeyParamToKeyLabelParam, key => SetUneditableKey(key.KeyId, key));
        }

        /// <summary> Rebuilds the keys and their display from the selected profile </summary>
        public void RefreshFunctionParam()
        {
            GetFunctionParam();
        }

        public KeyButtonUnit GetKeyDefaultFunction(int keyId, int layer)
        {
            return KeyboardKeys.DefaultFunction(this, keyId, layer);
        }

        /// <summary> One label per key (same order; placed by the product's SetKeyLabelParam) </summary>
        public List<LabelParamBase> KeyParamToKeyLabelParam(List<KeyButtonParamBase> keyParams)
        {
            List<LabelParamBase> labels = new List<LabelParamBase>();
            for (int i = 0; i < keyParams.Count; i++)
            {
                KeyLabelParam label = new KeyLabelParam();
                SetKeyLabelParam(keyParams, label, i, keyParams[i].KeyId);
                labels.Add(label);
            }
            return labels;
        }
        #endregion
    }
}
