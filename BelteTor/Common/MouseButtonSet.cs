using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BelteTor
{
    /// <summary>
    /// Work the mouse families' IMouse members share: the editor buttons of both layers of the
    /// current profile and their labels at the product's label positions.
    /// </summary>
    public static class MouseButtonSet
    {
        /// <summary>
        /// GetFunctionParam of the mice: the editor buttons (newButton makes one, by default a
        /// ButtonParam) of both layers, marked custom where they differ from the default profile's
        /// button at the same place, their labels, then the product's label check.
        /// </summary>
        public static void FillFunctionParam<T>(T mouse, Func<int, ProfileKeyButtonParam, bool, bool, ButtonParam> newButton = null) where T : DeviceBase, IMouse
        {
            ProfileBase profile = mouse.CurrentProfile;
            if (profile == null)
            {
                return;
            }
            newButton = newButton ?? ((i, p, isCustom, fnLayer) => new ButtonParam(i, p.KeyId, p.FunctionId, p.Data, mouse, isCustom, fnLayer));
            mouse.ObscKeyButtons = NewButtons(profile.ButtonsParam, mouse.ProfileDefalut.ButtonsParam, false, newButton);
            mouse.ObscFnKeyButtons = NewButtons(profile.FnButtonsParam, mouse.ProfileDefalut.FnButtonsParam, true, newButton);
            mouse.ListLabelParams = new List<LabelParamBase>(mouse.ButtonParamToButtonLabelParam(new List<KeyButtonParamBase>(mouse.ObscKeyButtons)));
            mouse.ListFnLabelParams = new List<LabelParamBase>(mouse.ButtonParamToButtonLabelParam(new List<KeyButtonParamBase>(mouse.ObscFnKeyButtons)));
            mouse.CheckButtonLabelParams();
        }

        private static ObservableCollection<KeyButtonParamBase> NewButtons(List<ProfileKeyButtonParam> buttons, List<ProfileKeyButtonParam> defaults, bool fnLayer, Func<int, ProfileKeyButtonParam, bool, bool, ButtonParam> newButton)
        {
            ObservableCollection<KeyButtonParamBase> list = new ObservableCollection<KeyButtonParamBase>();
            for (int i = 0; i < buttons.Count; i++)
            {
                ProfileKeyButtonParam param = buttons[i];
                ButtonParam button = newButton(i, param, i >= defaults.Count || !param.Compare(defaults[i]), fnLayer);
                button.Context = param.Context;
                list.Add(button);
            }
            return list;
        }

        /// <summary> The labels (place, text, state) of the buttons that have a place in positions </summary>
        public static List<ButtonLabelParam> Labels(DeviceBase device, ButtonLablePosition[] positions, List<KeyButtonParamBase> buttonParams)
        {
            List<ButtonLabelParam> labels = new List<ButtonLabelParam>();
            foreach (ButtonLablePosition position in positions)
            {
                KeyButtonParamBase param = position == null ? null : buttonParams.Find(p => p.KeyId == position.KeyId);
                if (param == null)
                {
                    continue;
                }
                ButtonLabelParam label = new ButtonLabelParam();
                label.SetKeyLabelParam(param.ID, param, param.Name, device);
                label.TextAlign = position.Alignment;
                label.Left = position.LabelRect.Left;
                label.Top = position.LabelRect.Top;
                label.Width = position.LabelRect.Width;
                label.Height = position.LabelRect.Height;
                labels.Add(label);
            }
            return labels;
        }
    }
}
