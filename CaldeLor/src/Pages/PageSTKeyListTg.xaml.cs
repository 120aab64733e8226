/*
 * Lists the keyboard keys that use the ST travel function, sorting them into four expandable
 * sections by their ST mode. The constructor stores the device and fills each section's wrap panel
 * with one disabled checkbox per key. While the page is loaded, it listens for the global
 * mode-change event and expands only the section for the chosen mode.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BelteTor;
using System.Windows.Threading;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageSTKeyListTg.xaml 的交互逻辑
    /// </summary>
    public partial class PageSTKeyListTg : System.Windows.Controls.Page
    {
        /// <summary>
        /// Set in the constructor before ShowKeys runs, and read there as a TgKeyboard.
        /// </summary>
        private DeviceBase _devBase;

        public PageSTKeyListTg(KeyTravelLabelParam param, DeviceBase device, int id)
        {
            InitializeComponent();
            // The global event is subscribed on Loaded and removed on Unloaded, so a page that has
            // left the visual tree stops getting mode changes.
            this.Loaded += PageSTKeyList_Loaded;
            this.Unloaded += PageSTKeyList_Unloaded;
            // This must come before ShowKeys, which reads _devBase to find the key list.
            this._devBase = device;
            ShowKeys(param, id);
        }


        private void PageSTKeyList_Loaded(object sender, RoutedEventArgs e)
        {
            Global.ModeCheckChanged += ModeChanged;
        }


        private void PageSTKeyList_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.ModeCheckChanged -= ModeChanged;
        }


        public void ModeChanged(int index)
        {
            // Forwards the index from the global event unchanged, so indexes 0 to 3 pick sections
            // one to four.
            SetExpendStates(index);
        }


        public void SetExpendStates(int id)
        {
            // Every section is collapsed first, so at most one stays expanded afterwards.
            epdSTMode1.IsExpanded = false;
            epdSTMode2.IsExpanded = false;
            epdSTMode3.IsExpanded = false;
            epdSTMode4.IsExpanded = false;
            // For example, id 2 expands epdSTMode3 only.
            switch (id)
            {
                case 0:
                    {
                        epdSTMode1.IsExpanded = true;

                        break;
                    }
                case 1:
                    {
                        epdSTMode2.IsExpanded = true;
                        break;
                    }
                case 2:
                    {
                        epdSTMode3.IsExpanded = true;
                        break;
                    }
                case 3:
                    {
                        epdSTMode4.IsExpanded = true;
                        break;
                    }
                // Any id outside 0 to 3 leaves all four sections collapsed.
                default:
                    {
                        break;
                    }
            }
        }


        public void ShowKeys(KeyTravelLabelParam param1, int id)
        {
            // The device must be a TgKeyboard, because the `as` cast gives null for any other
            // type.
            TgKeyboard tgKeyboard = _devBase as TgKeyboard;
            foreach (var item in tgKeyboard.TgTravelParam.TgTravelKeyParams)
            {
                // Only keys set to the ST travel function are listed.
                if (item.FunctionId == HyKeyTravelFunctionIndex.ST)
                {
                    var button = new CheckBox();
                    button.Style = (Style)FindResource("KeyCheckboxStyle");
                    button.Width = 44;
                    button.Height = 44;
                    // The checkbox is disabled, so it only shows the key name and can't be
                    // toggled.
                    button.IsEnabled = false;
                    // The basic, extended and special key tables are searched in that order. A
                    // later match overwrites an earlier one, and a key found in none of them gets
                    // a checkbox with no text.
                    foreach (var item1 in CharacterKey.BasicCharacterKey)
                    {
                        if (item1.KeyId == item.KeyId)
                        {
                            button.Tag = item1.KeyName;
                            button.Content = String.Format("{0}", item1.KeyName);
                            button.DataContext = item1;
                        }
                    }
                    foreach (var item1 in CharacterKey.ExtendCharacterKey)
                    {
                        if (item1.KeyId == item.KeyId)
                        {
                            button.Tag = item1.KeyName;
                            button.Content = String.Format("{0}", item1.KeyName);
                            button.DataContext = item1;
                        }
                    }
                    foreach (var item1 in CharacterKey.SpecialCharacterKey)
                    {
                        if (item1.KeyId == item.KeyId)
                        {
                            button.Tag = item1.KeyName;
                            button.Content = String.Format("{0}", item1.KeyName);
                            button.DataContext = item1;
                        }
                    }
                    // An STMode outside 0 to 3 creates a checkbox but never adds it to any panel.
                    if (item.STMode == 0)
                    {
                        wpExtendSTMode1.Children.Add(button);
                    }
                    else if (item.STMode == 1)
                    {
                        wpExtendSTMode2.Children.Add(button);
                    }
                    else if (item.STMode == 2)
                    {
                        wpExtendSTMode3.Children.Add(button);
                    }
                    else if (item.STMode == 3)
                    {
                        wpExtendSTMode4.Children.Add(button);
                    }
                }
            }
        }


        private void Expander_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }
    }
}
