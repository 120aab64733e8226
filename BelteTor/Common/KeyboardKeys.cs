using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace BelteTor
{
    /// <summary>
    /// Work the keyboard families' IKeyboard members share: the editor keys of a layer of the
    /// current profile, a key's default function, and the key labels placed on the product picture.
    /// </summary>
    public static class KeyboardKeys
    {
        /// <summary>
        /// The editor keys (KeyParam) of one layer of the current profile, marked custom where they
        /// differ from the default profile's key at the same place.
        /// </summary>
        public static ObservableCollection<KeyButtonParamBase> NewKeys(DeviceBase device, bool fnLayer)
        {
            List<ProfileKeyButtonParam> keys = fnLayer ? device.CurrentProfile.FnButtonsParam : device.CurrentProfile.ButtonsParam;
            List<ProfileKeyButtonParam> defaults = fnLayer ? device.ProfileDefalut.FnButtonsParam : device.ProfileDefalut.ButtonsParam;
            ObservableCollection<KeyButtonParamBase> list = new ObservableCollection<KeyButtonParamBase>();
            for (int i = 0; i < keys.Count; i++)
            {
                ProfileKeyButtonParam param = keys[i];
                KeyParam key = new KeyParam(i, param.KeyId, param.FunctionId, param.Data, device, i >= defaults.Count || !param.Compare(defaults[i]), fnLayer);
                key.Context = param.Context;
                list.Add(key);
            }
            return list;
        }

        /// <summary>
        /// GetFunctionParam of the keyboards: the editor keys of both layers of the current profile
        /// (lockKey, when given, lets the product lock its uneditable keys) and their labels (KeyParamToKeyLabelParam).
        /// </summary>
        public static void FillFunctionParam(DeviceBase keyboard, Func<List<KeyButtonParamBase>, List<LabelParamBase>> labels, Action<KeyButtonParamBase> lockKey = null)
        {
            if (keyboard.CurrentProfile == null)
            {
                return;
            }
            keyboard.ObscKeyButtons = NewKeys(keyboard, false);
            keyboard.ObscFnKeyButtons = NewKeys(keyboard, true);
            if (lockKey != null)
            {
                foreach (KeyButtonParamBase key in keyboard.ObscKeyButtons.Concat(keyboard.ObscFnKeyButtons))
                {
                    lockKey(key);
                }
            }
            keyboard.ListLabelParams = labels(new List<KeyButtonParamBase>(keyboard.ObscKeyButtons));
            keyboard.ListFnLabelParams = labels(new List<KeyButtonParamBase>(keyboard.ObscFnKeyButtons));
        }

        /// <summary> Key function of the default profile (layer 0: normal, others: Fn); null when there is none </summary>
        public static KeyButtonUnit DefaultFunction(DeviceBase device, int keyId, int layer)
        {
            ProfileKeyButtonParam item = (layer == 0 ? device.ProfileDefalut.ButtonsParam : device.ProfileDefalut.FnButtonsParam).Find(p => p.KeyId == keyId);
            return item == null ? null : new KeyButtonUnit(item.KeyId, item.FunctionId, item.Data);
        }

        /// <summary>
        /// One plain key label per key param (same order, ID its place in keyParams), 3 inside the
        /// rectangle spanned by the key's PositionPoints in table (empty when the table lacks it).
        /// </summary>
        public static List<LabelParamBase> KeyLabels(DeviceBase device, List<KeyButtonParamBase> keyParams, KeyUnit[] table)
        {
            List<LabelParamBase> labels = new List<LabelParamBase>();
            for (int i = 0; i < keyParams.Count; i++)
            {
                int keyId = keyParams[i].KeyId;
                KeyUnit unit = table == null ? null : Array.Find(table, u => u.Id == keyId);
                Rect rect = new Rect();
                if (unit != null && unit.PositionPoints.Count > 0)
                {
                    rect = new Rect(unit.PositionPoints[0], unit.PositionPoints[0]);
                    foreach (Point point in unit.PositionPoints)
                    {
                        rect.Union(point);
                    }
                }
                KeyLabelParam label = new KeyLabelParam();
                label.SetKeyLabelParam(i, keyParams[i], device.GetKeyString(keyId), device, 0, 3, rect);
                labels.Add(label);
            }
            return labels;
        }
    }
}
