/*
 * Edits the DKS setting of one HyOHID keyboard key: four key slots, seven trigger stages per slot,
 * and the DKS travel. The constructor builds seven stage check boxes in each slot's panel, works
 * on a Clone() of the key's travel parameters with the function set to DKS, and draws everything
 * with ShowDksStatus. Checking a slot makes it the target. The next key, either picked on
 * PageCharacterOHID through CharactorButtonSelected or typed and delivered to ParseKeyboardData,
 * is written by SetSlotKey. SetSlotKey then clears the target and redraws. Stage ticks are read
 * back into the four trigger conditions only when SaveBindingParam runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BelteTor;
using ToolLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// DKS editor of the HyOHID keyboards: four key slots, each with its seven trigger stages
    /// (bits of TriggerCondition1-4, as PageDksSetting), and the DKS travel. A checked slot takes the
    /// next key typed or picked in PageCharacterOHID.
    /// </summary>
    public partial class PageDksSettingOHID : PageKeySettingOHID
    {
        /// <summary>
        /// Stage j of every slot is the mask DKS_FLAG[j]. 0x18 spans two bits, so its box shows
        /// checked only when both are set: a condition of 0x08 leaves box 3 clear, and saving with
        /// box 3 ticked writes 0x18.
        /// </summary>
        private readonly byte[] DKS_FLAG = new byte[] { 0X01, 0X02, 0X04, 0X18, 0X20, 0X40, 0X80 };
        private readonly CheckBox[] _slots;
        private readonly WrapPanel[] _stages;

        public PageDksSettingOHID(PageKeyBindingHyOHID page, KeyTravelLabelParam param)
        {
            InitializeComponent();
            // The two arrays are index-aligned: slot i, stage panel i, DKS_Key(i+1) and
            // TriggerCondition(i+1) all belong together.
            _slots = new[] { chkb1, chkb2, chkb3, chkb4 };
            _stages = new[] { wpDks1, wpDks2, wpDks3, wpDks4 };
            foreach (WrapPanel stages in _stages)
            {
                for (int i = 0; i < DKS_FLAG.Length; i++)
                {
                    // Children are added in DKS_FLAG order, and ShowDksStatus and SaveBindingParam
                    // cast Children[j] by that same index.
                    stages.Children.Add(new CheckBox());
                }
            }
            _pageAdvance = page;
            _hyKeyTravelParam = param;
            _hyBindingParam = param.HyKeyTravelParam.Clone();
            _hyBindingParam.FunctionId = HyKeyTravelFunctionIndex.DKS;
            // A first slot of 0 (no key) takes the edited key's own KeyId.
            if (_hyBindingParam.DKS_Key1 == 0)
            {
                _hyBindingParam.DKS_Key1 = _hyBindingParam.KeyId;
            }
            // Keys picked on the character page now arrive in this page's CharactorButtonSelected.
            _pageAdvance.CharactorButtonSelected = CharactorButtonSelected;
            ShowDksStatus();
            // The keyboard event is subscribed only while the page is loaded, so typed keys reach
            // ParseKeyboardData only then.
            Loaded += (s, e) => MainWindow.KbdDataArrived += KeyboardDataArrived;
            Unloaded += (s, e) => MainWindow.KbdDataArrived -= KeyboardDataArrived;
        }

        /// <summary>
        /// Builds a new array on each read; writes go through SetSlotKey, not through this array.
        /// </summary>
        private byte[] Keys
        {
            get { return new[] { _hyBindingParam.DKS_Key1, _hyBindingParam.DKS_Key2, _hyBindingParam.DKS_Key3, _hyBindingParam.DKS_Key4 }; }
        }

        private byte[] Conditions
        {
            get { return new[] { _hyBindingParam.TriggerCondition1, _hyBindingParam.TriggerCondition2, _hyBindingParam.TriggerCondition3, _hyBindingParam.TriggerCondition4 }; }
        }

        /// <summary> Shows the slots' keys, their stages and the travel from _hyBindingParam. </summary>
        private void ShowDksStatus()
        {
            for (int i = 0; i < _slots.Length; i++)
            {
                KeyBindingStyleParam style = new KeyBindingStyleParam(0, 0);
                // A usage id of 0 marks an empty slot, which keeps the blank style built just
                // above.
                if (Keys[i] != 0)
                {
                    style.SetKey(_hyBindingParam.KeyId, Keys[i], CharacterKey.GetKeyNameByUsageId(Keys[i]));
                }
                _slots[i].DataContext = style;
                _slots[i].Content = style.KeyName;
                for (int j = 0; j < DKS_FLAG.Length; j++)
                {
                    ((CheckBox)_stages[i].Children[j]).IsChecked = (Conditions[i] & DKS_FLAG[j]) == DKS_FLAG[j];
                }
            }
            // Sensitivity_DKS is counted in tenths of a millimetre: 15 shows as "1.5mm".
            btnTravel.Content = string.Format("{0}mm", _hyBindingParam.Sensitivity_DKS / 10.0);
        }

        /// <summary>
        /// Callers pass the index of _selectedButton, so it is non-null here; a slot outside 0 to 3
        /// changes no key.
        /// </summary>
        private void SetSlotKey(int slot, CharacterKey key)
        {
            byte usageId = (byte)key.UsageId;
            if (slot == 0) _hyBindingParam.DKS_Key1 = usageId;
            if (slot == 1) _hyBindingParam.DKS_Key2 = usageId;
            if (slot == 2) _hyBindingParam.DKS_Key3 = usageId;
            if (slot == 3) _hyBindingParam.DKS_Key4 = usageId;
            // The target slot is unchecked once it has its key, so a further key needs a new
            // check.
            _selectedButton.IsChecked = false;
            _selectedButton = null;
            ShowDksStatus();
        }

        /// <summary> Stores each slot's ticked stages in its trigger condition. </summary>
        public override void SaveBindingParam()
        {
            // Every condition starts at 0, so an unticked stage clears its bits rather than
            // keeping them.
            byte[] conditions = new byte[_stages.Length];
            for (int i = 0; i < _stages.Length; i++)
            {
                for (int j = 0; j < DKS_FLAG.Length; j++)
                {
                    if (((CheckBox)_stages[i].Children[j]).IsChecked == true)
                    {
                        conditions[i] |= DKS_FLAG[j];
                    }
                }
            }
            _hyBindingParam.TriggerCondition1 = conditions[0];
            _hyBindingParam.TriggerCondition2 = conditions[1];
            _hyBindingParam.TriggerCondition3 = conditions[2];
            _hyBindingParam.TriggerCondition4 = conditions[3];
        }

        /// <summary> A preset from PageCharacterOHID: its keys, stages and travel. </summary>
        public void SetDksPresetsParam(HyKeyParam keyParam)
        {
            _hyBindingParam.DKS_Key1 = keyParam.DKS_Key1;
            _hyBindingParam.DKS_Key2 = keyParam.DKS_Key2;
            _hyBindingParam.DKS_Key3 = keyParam.DKS_Key3;
            _hyBindingParam.DKS_Key4 = keyParam.DKS_Key4;
            _hyBindingParam.Sensitivity_DKS = keyParam.Sensitivity_DKS;
            _hyBindingParam.TriggerCondition1 = keyParam.TriggerCondition1;
            _hyBindingParam.TriggerCondition2 = keyParam.TriggerCondition2;
            _hyBindingParam.TriggerCondition3 = keyParam.TriggerCondition3;
            _hyBindingParam.TriggerCondition4 = keyParam.TriggerCondition4;
            ShowDksStatus();
        }

        /// <summary>
        /// Keeps at most one slot checked: checking a slot unchecks the previous target, and
        /// unchecking the current target leaves no target.
        /// </summary>
        private void Chkb_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox slot = (CheckBox)sender;
            if (slot.IsChecked == true)
            {
                if (_selectedButton != null && _selectedButton != slot)
                {
                    _selectedButton.IsChecked = false;
                }
                _selectedButton = slot;
            }
            else if (_selectedButton == slot)
            {
                _selectedButton = null;
            }
        }

        private void CharactorButtonSelected(object obj)
        {
            if (obj is CharacterKey key && _selectedButton != null)
            {
                SetSlotKey(Array.IndexOf(_slots, _selectedButton), key);
            }
        }

        protected override void ParseKeyboardData(int correctedVKey, int usageId, ushort flags)
        {
            // Key data with a corrected virtual key of 0 or 0xFF is ignored, and so is any key
            // when no slot is checked.
            if (correctedVKey != 0xFF && correctedVKey != 0 && _selectedButton != null)
            {
                SetSlotKey(Array.IndexOf(_slots, _selectedButton), CharacterKey.GetKeyByUsageId(usageId));
            }
        }

        private void btnTravel_Click(object sender, RoutedEventArgs e)
        {
            // The dialog starts from the current travel; its Travel is stored only when the dialog
            // returns true.
            SetDksTravelDlg dlg = new SetDksTravelDlg(_hyKeyboard, _hyBindingParam.Sensitivity_DKS);
            dlg.Owner = Global.MainWndHadle;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.ShowInTaskbar = false;
            if (dlg.ShowDialog() == true)
            {
                _hyBindingParam.Sensitivity_DKS = dlg.Travel;
                ShowDksStatus();
            }
        }
    }
}
