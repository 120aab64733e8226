/*
 * Builds the ST key-setting panel. It has a disabled box that shows the bound key and four mode
 * boxes, of which only one can be checked at a time; they stand for STMode values 0x0b to 0x0e.
 * AddSTMode turns the STMode in _hyBindingParam into the selected box index _stModeChcbIndex. The
 * check handlers update that index and broadcast it through Global.ModeCheckChanged.
 * SaveBindingParam writes the index back into STMode and sets STKey when KeyId appears in one of
 * the key tables. While the page is loaded, language and theme changes rebuild the mode boxes.
 */
using BelteTor;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using ToolLibrary;
using UiLibrary;
using static CaldeLor.Pages.PageHy.PageGameRecommend;
using LangLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageSTSettingOHID.xaml 的交互逻辑
    /// </summary>
    public partial class PageSTSettingOHID : PageKeySettingOHID
    {
        public KeyTravelLabelParam KeyParam = new KeyTravelLabelParam();
        /// <summary>
        /// Rebuilt on each AddSTMode call. The entry Type values 0 to 3 also serve as the box Tags
        /// and as positions in checkBoxes.
        /// </summary>
        private List<GameRecommendParam> STModes;
        private List<CheckBox> checkBoxes;
        /// <summary>
        /// Index of the selected mode box, 0 to 3 once AddSTMode has run and -1 before that. For
        /// any value outside 0 to 3, SaveBindingParam leaves STMode unchanged.
        /// </summary>
        public int _stModeChcbIndex = -1;
        public PageSTSettingOHID(PageKeyBindingHyOHID page, KeyTravelLabelParam param)
        {
            InitializeComponent();

            this.Loaded += PageSTSettingOHID_Loaded;
            this.Unloaded += PageSTSettingOHID_Unloaded;

            // FunctionId is set to ST before InitPage, because AddSTMode reads _hyBindingParam
            // while building the boxes.
            _hyBindingParam = param.HyKeyTravelParam.Clone();
            _hyBindingParam.FunctionId = HyKeyTravelFunctionIndex.ST;
            InitPage(param, Global.theme.Mode);
            KeyParam = param;
        }

        private void PageSTSettingOHID_Loaded(object sender, RoutedEventArgs e)
        {           
            // These subscriptions are added on Loaded and removed on Unloaded, so the static
            // events neither call nor hold a page that has left the visual tree.
            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;
        }

        private void PageSTSettingOHID_Unloaded(object sender, RoutedEventArgs e)
        {            
            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;
        }

        /// <summary>
        /// Rebuilds all four mode boxes so their labels use the new language. The selection is
        /// restored from _stModeChcbIndex, so an unsaved choice is kept.
        /// </summary>
        public void LanguageChanged()
        {            
            // Read before AddSTMode, which resets _stModeChcbIndex from the STMode that has not
            // been saved yet.
            int index = _stModeChcbIndex;
            AddSTMode(Global.theme.Mode);
            checkBoxes[index].IsChecked = true;
        }

        /// <summary>
        /// Works like LanguageChanged: it keeps the index across the rebuild, and the rebuilt boxes
        /// take the font colour of the new theme.
        /// </summary>
        public void ThemeChanged()
        {
            int index = _stModeChcbIndex;
            AddSTMode(Global.theme.Mode);
            checkBoxes[index].IsChecked = true;
        }

        public void InitPage(KeyTravelLabelParam param,ThemeColorIndex theme)
        {
            // The three key tables are searched in turn. Each match restyles the same chbx control
            // as a disabled 44x44 label for the key, so a match in a later table would overwrite
            // an earlier one.
            foreach (var cKey in CharacterKey.BasicCharacterKey)
            {
                if (cKey.KeyId == param.KeyId)
                {
                    CheckBox newCheckbox = this.chbx;
                    newCheckbox.Style = (Style)this.FindResource("KeyCheckboxStyle");//常规键
                    newCheckbox.Width = 44;
                    newCheckbox.Height = 44;
                    newCheckbox.IsEnabled = false;
                    newCheckbox.Tag = cKey.KeyName;
                    newCheckbox.Content = String.Format("{0}", cKey.KeyName);
                    newCheckbox.DataContext = cKey;
                }
            }

            foreach (var cKey in CharacterKey.ExtendCharacterKey)
            {
                if (cKey.KeyId == param.KeyId)
                {
                    CheckBox newCheckbox = this.chbx;
                    newCheckbox.Style = (Style)this.FindResource("KeyCheckboxStyle");//常规键
                    newCheckbox.Width = 44;
                    newCheckbox.Height = 44;
                    newCheckbox.IsEnabled = false;
                    newCheckbox.Tag = cKey.KeyName;
                    newCheckbox.Content = String.Format("{0}", cKey.KeyName);
                    newCheckbox.DataContext = cKey;
                }
            }

            foreach (var cKey in CharacterKey.SpecialCharacterKey)
            {
                if (cKey.KeyId == param.KeyId)
                {
                    CheckBox newCheckbox = this.chbx;
                    newCheckbox.Style = (Style)this.FindResource("KeyCheckboxStyle");//常规键
                    newCheckbox.Width = 44;
                    newCheckbox.Height = 44;
                    newCheckbox.IsEnabled = false;
                    newCheckbox.Tag = cKey.KeyName;
                    newCheckbox.Content = String.Format("{0}", cKey.KeyName);
                    newCheckbox.DataContext = cKey;
                    this.chbx = newCheckbox;
                }
            }
            AddSTMode(theme);
        }

        public void AddSTMode(ThemeColorIndex theme)
        {
            // The Light theme gets white text and any other theme gets dark grey (64, 64, 64).
            // Both brushes of each entry use this colour.
            SolidColorBrush fontColor = new SolidColorBrush();
            if (theme == ThemeColorIndex.Light)
            {
                fontColor = new SolidColorBrush(Colors.White);
            }
            else
            {
                fontColor = new SolidColorBrush(Color.FromRgb(64, 64, 64));
            }

            STModes = new List<GameRecommendParam>
            {
                new GameRecommendParam(0, String.Format("{0} 1", LangLibrary.Language.GetText(LangKey.TravelTriggerValue)), fontColor, fontColor),
                new GameRecommendParam(1, String.Format("{0} 2", LangLibrary.Language.GetText(LangKey.TravelTriggerValue)), fontColor, fontColor),
                new GameRecommendParam(2, String.Format("{0} 3", LangLibrary.Language.GetText(LangKey.TravelTriggerValue)), fontColor, fontColor),
                new GameRecommendParam(3, String.Format("{0} 4", LangLibrary.Language.GetText(LangKey.TravelTriggerValue)), fontColor, fontColor),
            };

            // The list and the panel are reset so that repeat calls from language or theme changes
            // replace the four boxes instead of adding more.
            checkBoxes = new List<CheckBox>();
            spSTMode.Children.Clear();

            foreach (var gameRecommand in STModes)
            {
                CheckBox newCheckbox = new CheckBox();
                newCheckbox.Style = (Style)this.FindResource("STModeCheckBoxStyle");
                newCheckbox.Tag = gameRecommand.Type;
                newCheckbox.DataContext = gameRecommand;
                newCheckbox.Width = 76;
                newCheckbox.Height = 25;

                if ((int)_hyBindingParam.FunctionId == gameRecommand.Type)
                {
                    newCheckbox.IsChecked = true;
                }

                // The handlers are attached before the STMode block below, so the IsChecked
                // assignments there already run CheckBox_Checked and uncheck the other boxes.
                newCheckbox.Checked += this.CheckBox_Checked;
                newCheckbox.Unchecked += this.CheckBox_UnChecked;
                spSTMode.Children.Add(newCheckbox);
                checkBoxes.Add(newCheckbox);
            }

            // Maps STMode to a box index: 0x0b to 0, 0x0c to 1, 0x0d to 2, 0x0e to 3, and any
            // other value falls back to box 0. For example, STMode 0x0d checks checkBoxes[2],
            // whose Checked handler unchecks boxes 0, 1 and 3.
            if (_hyBindingParam.STMode == 0x0b)
            {
                checkBoxes[0].IsChecked = true;
                _stModeChcbIndex = 0;
            }
            else if (_hyBindingParam.STMode == 0x0c)
            {
                checkBoxes[1].IsChecked = true;
                _stModeChcbIndex = 1;
            }
            else if (_hyBindingParam.STMode == 0x0d)
            {
                checkBoxes[2].IsChecked = true;
                _stModeChcbIndex = 2;
            }
            else if (_hyBindingParam.STMode == 0x0e)
            {
                checkBoxes[3].IsChecked = true;
                _stModeChcbIndex = 3;
            }
            else
            {
                checkBoxes[0].IsChecked = true;
                _stModeChcbIndex = 0;
            }

            // Listeners receive the index at the end of every build, even when it has not changed,
            // such as after a rebuild for a theme change.
            if (Global.ModeCheckChanged != null)
            {
                Global.ModeCheckChanged(_stModeChcbIndex);
            }

        }

        public override void SaveBindingParam()
        {
            _hyBindingParam.FunctionId = HyKeyTravelFunctionIndex.ST;
            // Reverses the mapping in AddSTMode. An index outside 0 to 3 leaves STMode as it was.
            switch (_stModeChcbIndex)
            {
                case 0:
                    _hyBindingParam.STMode = 0x0b;
                    break;
                case 1:
                    _hyBindingParam.STMode = 0x0c;
                    break;
                case 2:
                    _hyBindingParam.STMode = 0x0d;
                    break;
                case 3:
                    _hyBindingParam.STMode = 0x0e;
                    break;
            }

            // Once a table holds a key whose UsageId equals KeyId, result lets the extended and
            // special tables be skipped. STKey is set only on such a match and otherwise keeps its
            // earlier value.
            bool result = false;

            // 常规键
            foreach (var key in CharacterKey.BasicCharacterKey)
            {
                if (key.UsageId == _hyBindingParam.KeyId)
                {
                    _hyBindingParam.STKey = _hyBindingParam.KeyId;
                    result = true;
                    break;
                }
            }

            if (result == false)
            {
                // 非常规键
                foreach (var key in CharacterKey.ExtendCharacterKey)
                {
                    if (key.UsageId == _hyBindingParam.KeyId)
                    {
                        _hyBindingParam.STKey = _hyBindingParam.KeyId;
                        result = true;
                        break;
                    }
                }
            }

            if(result == false)
            {
                // 特殊键
                foreach (var key in CharacterKey.SpecialCharacterKey)
                {
                    if (key.UsageId == _hyBindingParam.KeyId)
                    {
                        _hyBindingParam.STKey = _hyBindingParam.KeyId;                        
                        break;
                    }
                }
            }
        }  

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;

            {
                foreach (var chb in checkBoxes)
                {
                    // Tags are boxed ints compared by reference, so only the sender's own Tag
                    // matches. Every other box is unchecked, which runs CheckBox_UnChecked for
                    // each of them.
                    if (chb.Tag != cb.Tag)
                    {
                        chb.IsChecked = false;
                    }
                    else
                    {
                        // The index is stored and broadcast only when it differs, so re-checking
                        // the current box does not raise ModeCheckChanged again.
                        if (_stModeChcbIndex != int.Parse(chb.Tag.ToString()))
                        {
                            _stModeChcbIndex = int.Parse(chb.Tag.ToString());

                            if (Global.ModeCheckChanged != null)
                            {
                                Global.ModeCheckChanged(_stModeChcbIndex);
                            }
                        }
                    }
                }
            }
        }

        private void CheckBox_UnChecked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;

            // Counting checked boxes keeps one mode always selected: when a click would uncheck
            // the last box, num is 0 and the sender is checked again. During CheckBox_Checked the
            // sender is already checked, so the unchecks it causes see num of at least 1.
            int num = 0;
            foreach (var chb in checkBoxes)
            {
                if (chb.IsChecked.Value == true)
                {
                    num++;
                }
            }

            if (num == 0)
            {
                cb.IsChecked = true;
            }
        }
    }
}
