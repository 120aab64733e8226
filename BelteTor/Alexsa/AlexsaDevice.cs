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

        #region キーの機能
        /// <summary>
        /// Keeps the assignment in the selected profile (layer, backup and file); the tree holds no
        /// Alexsa transport to send it with.
        /// </summary>
        public override bool SetKeyButtonFunction(KeyButtonParamBase param, bool isSave = false)
        {
            return StoreKeyButtonFunction(param) != null;
        }
        #endregion

        #region IKeyboard（ページはキーボードとして扱う：PageFunctionAlexsaのPageKeyboard、PageKeyTravelAlexsa）
        /// <summary> キー配列（商品が実装） </summary>
        public virtual KeyUnit[] KeyUnitArray { get { return null; } }

        /// <summary> 押されているキー・押したときのFnの状態・最初の押下（ButtonsParamの添字） </summary>
        public bool[] IsPressed { get; } = new bool[256];
        public bool[] KeyFnState { get; } = new bool[256];
        public bool[] KeyFirstDown { get; } = new bool[256];

        /// <summary> Winキーロック中 / Macモード </summary>
        public bool IsWinLock { get; set; }
        public bool IsMacMode { get; set; }

        /// <summary> 選択中のプロファイルのButtonsParamでキー番号codeのキーの位置（ないときは -1） </summary>
        public int GetKeyIndex(int code)
        {
            return CurrentProfile == null ? -1 : CurrentProfile.ButtonsParam.FindIndex(p => p.KeyId == code);
        }

        /// <summary> No file gives the Alexsa key matrix: a key's place in the profile's ButtonsParam, 0 when absent </summary>
        public int GetMatrixId(int keyId)
        {
            return Math.Max(0, GetKeyIndex(keyId));
        }

        /// <summary> 編集用のキー（両方の層）とラベルを選択中のプロファイルから作る </summary>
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

        /// <summary> キーごとのラベル（同じ順、KeyUnitArrayの位置に） </summary>
        public List<LabelParamBase> KeyParamToKeyLabelParam(List<KeyButtonParamBase> keyParams)
        {
            return KeyboardKeys.KeyLabels(this, keyParams, KeyUnitArray);
        }
        #endregion
    }
}
