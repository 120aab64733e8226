/*
 * Shows which keys of the connected device use the ST travel function, as read-only key buttons
 * sorted into four expandable groups by each key's ST mode. The constructor builds every button
 * once, from the device's key parameters. While the page is loaded, it listens to the global
 * mode-check event and opens only the group for the chosen mode. The handler is attached on Loaded
 * and removed on Unloaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelteTor;


namespace CaldeLor.Pages
{
    /// <summary>
    /// PageSTKeyList.xaml 的交互逻辑
    /// </summary>
    public partial class PageSTKeyList : Page
    {
        /// <summary>
        /// ShowKeys casts this to HyOHIDDevice and reads its HyKeyParams, so a device of any other
        /// type yields null there and the loop throws.
        /// </summary>
        private DeviceBase _devBase;
        public PageSTKeyList(KeyTravelLabelParam param, DeviceBase device, int id)
        {
            InitializeComponent();
            this.Loaded += PageSTKeyList_Loaded;
            this.Unloaded += PageSTKeyList_Unloaded;
            _devBase = device;
            // Runs after _devBase is assigned on the line above, because ShowKeys reads the key
            // parameters from it.
            ShowKeys(param, id);    
        }

        private void PageSTKeyList_Loaded(object sender, RoutedEventArgs e)
        {
            Global.ModeCheckChanged += new Global.ModeCheckChangedEvent(ModeChanged);
        }

        private void PageSTKeyList_Unloaded(object sender, RoutedEventArgs e)
        {
            // A new delegate for the same target and method compares equal, so this removes the
            // handler added on Loaded and the global event stops calling into a page that is no
            // longer shown.
            Global.ModeCheckChanged -= new Global.ModeCheckChangedEvent(ModeChanged);
        }
        public void ModeChanged(int index)
        {
            SetExpendStates(index);
        }
        public void SetExpendStates(int id)
        {
            // Every group is collapsed first so at most one stays open; an index outside 0 to 3
            // leaves all four collapsed.
            epdSTMode1.IsExpanded = false;
            epdSTMode2.IsExpanded = false;
            epdSTMode3.IsExpanded = false;
            epdSTMode4.IsExpanded = false;
            switch (id)
            {
                case 0:
                    epdSTMode1.IsExpanded = true;
                    break;
                case 1:
                    epdSTMode2.IsExpanded = true;
                    break;
                case 2:
                    epdSTMode3.IsExpanded = true;
                    break;
                case 3:
                    epdSTMode4.IsExpanded = true;
                    break;
            }
        }
        public void ShowKeys(KeyTravelLabelParam param1,int id)
        {
            foreach (var param in (_devBase as HyOHIDDevice).HyKeyParams)
            {
                if (param.FunctionId == HyKeyTravelFunctionIndex.ST)
                {
                    CheckBox cb = new CheckBox();
                    cb.Style = (Style)this.FindResource("KeyCheckboxStyle");
                    cb.Width = 44;
                    cb.Height = 44;
                    cb.IsEnabled = false;
                    // The three key tables are scanned in turn and each match overwrites the last,
                    // so if a UsageId appears in several tables the special table's name wins;
                    // with no match the button keeps no text, tag or data context.
                    foreach (var key in CharacterKey.BasicCharacterKey)
                    {
                        if (key.UsageId == param.KeyId)
                        {
                            cb.Tag = key.KeyName;
                            cb.Content = string.Format("{0}", key.KeyName);
                            cb.DataContext = key;
                        }
                    }
                    foreach (var key in CharacterKey.ExtendCharacterKey)
                    {
                        if (key.UsageId == param.KeyId)
                        {
                            cb.Tag = key.KeyName;
                            cb.Content = string.Format("{0}", key.KeyName);
                            cb.DataContext = key;
                        }
                    }
                    foreach (var key in CharacterKey.SpecialCharacterKey)
                    {
                        if (key.UsageId == param.KeyId)
                        {
                            cb.Tag = key.KeyName;
                            cb.Content = string.Format("{0}", key.KeyName);
                            cb.DataContext = key;
                        }
                    }
                    // ST modes 11 to 14 map to groups 1 to 4; a key with any other mode gets a
                    // button that is never added, so it is not shown.
                    if (param.STMode == 11)
                    {
                        this.wpExtendSTMode1.Children.Add(cb);
                    }
                    else if (param.STMode == 12)
                    {
                        this.wpExtendSTMode2.Children.Add(cb);
                    }
                    else if (param.STMode == 13)
                    {
                        this.wpExtendSTMode3.Children.Add(cb);

                    }
                    else if (param.STMode == 14)
                    {
                        this.wpExtendSTMode4.Children.Add(cb);
                    }
                }
            }
        }

        private void Expander_MouseDown(object sender, MouseButtonEventArgs e)
        {
          
        }
    }
}
