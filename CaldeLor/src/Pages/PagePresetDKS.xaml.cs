using System.Windows;
using System.Windows.Controls;

namespace CaldeLor.Pages
{
    /// <summary>
    /// The four DKS preset keys, slots 0 to 3 (W, A, S, D). Ticking or unticking a slot raises
    /// DKSPrstChanged(slot, 1 or 0); the key-binding pages set the ticks from the device.
    /// </summary>
    public partial class PagePresetDKS : Page
    {
        public delegate void DKSPrstChangedEvent(int index, int flag);

        public static event DKSPrstChangedEvent DKSPrstChanged;

        public PagePresetDKS()
        {
            InitializeComponent();
        }

        private CheckBox Slot(int index)
        {
            return spPresets.Children[index] as CheckBox;
        }

        private void Chkb_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = (CheckBox)sender;
            DKSPrstChanged?.Invoke(spPresets.Children.IndexOf(checkBox), checkBox.IsChecked == true ? 1 : 0);
        }

        public void SetCheckBoxFlag(int index, bool flag)
        {
            Slot(index).IsChecked = flag;
        }

        public void SetCheckBoxUnCheck(int index)
        {
            SetCheckBoxFlag(index, false);
        }

        /// <summary> Unticks every slot (callers pass true or false; no file tells the flag apart, both clear). </summary>
        public void ClearButtonStatus(bool flag)
        {
            for (int i = 0; i < spPresets.Children.Count; i++)
            {
                SetCheckBoxFlag(i, false);
            }
        }
    }
}
