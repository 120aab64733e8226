using System;
using System.Collections.Generic;

namespace BelteTor
{
    public abstract partial class TgKeyboard : IKeyboard
    {
        #region IKeyboard
        /// <summary> 押されているキー（ButtonsParamの添字、MainWindowの入力フックが立てる） </summary>
        public bool[] IsPressed { get; } = new bool[256];

        /// <summary> 押したときのFnの状態（ButtonsParamの添字） </summary>
        public bool[] KeyFnState { get; } = new bool[256];

        /// <summary> 最初の押下を受けた（繰り返しと区別する、ButtonsParamの添字） </summary>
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

        /// <summary> キーと表示を選択中のプロファイルから作り直す </summary>
        public void RefreshFunctionParam()
        {
            GetFunctionParam();
        }

        public KeyButtonUnit GetKeyDefaultFunction(int keyId, int layer)
        {
            return KeyboardKeys.DefaultFunction(this, keyId, layer);
        }

        /// <summary> キーごとのラベル（同じ順、商品のSetKeyLabelParamが置く） </summary>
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
