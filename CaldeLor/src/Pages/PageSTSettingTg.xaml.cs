/*
 * Lets the user pick one of four ST modes for a single key and writes the choice into a cloned
 * binding. The constructor clones the key's TgTravelKeyParam into _hyBindingParam, InitPage shows
 * the key on the disabled chbx, and AddSTMode builds four mode checkboxes. Their Checked and
 * Unchecked handlers make those checkboxes act like radio buttons and keep _stModeChcbIndex and
 * Global.ModeCheckChanged in step. SaveBindingParam turns the selected index into STMode, enforces
 * a per-mode limit counted in the keyboard's SettingSOCDNums, and records the key as STKey.
 * Language and theme changes rebuild the mode checkboxes while keeping the current selection.
 */
using BelteTor;
using LangLibrary;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using UiLibrary;
using System.Windows.Media;
using static CaldeLor.Pages.PageHy.PageGameRecommend;
using System;
using ToolLibrary;
using System.Timers;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageSTSettingTg.xaml 的交互逻辑
    /// </summary>
    public partial class PageSTSettingTg : PageKeySettingTg
    {
        public BelteTor.KeyTravelLabelParam       KeyParam = new BelteTor.KeyTravelLabelParam();
        public MainWindow        mWindow;
        private List<GameRecommendParam> STModes;
        /// <summary>
        /// Rebuilt on every AddSTMode call; checkBoxes[i] holds the box for STModes[i], whose Type
        /// is i.
        /// </summary>
        private List<CheckBox>   checkBoxes;
        /// <summary>
        /// Holds -1 until AddSTMode runs; after that it is always 0 to 3, the position in
        /// checkBoxes of the selected mode, which SaveBindingParam maps to STMode.
        /// </summary>
        public  int              _stModeChcbIndex = -1;

        public PageSTSettingTg(PageKeyBindingMainTg page, KeyTravelLabelParam param,MainWindow window)
        {
            InitializeComponent();
            this.Loaded   += PageSTSettingOHID_Loaded;
            this.Unloaded += PageSTSettingOHID_Unloaded;
            // The clone must exist before InitPage, because AddSTMode reads FunctionId and STMode
            // from _hyBindingParam.
            _hyBindingParam = ObjectOperator.Clone<TgTravelKeyParam>(param.TgKeyTravelParam);

            InitPage(param, Global.theme.Mode,window);

            KeyParam = param;
        }

        private void PageSTSettingOHID_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribing in Loaded and removing in Unloaded ties the static Global events to the
            // time the page is shown.
            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged    += ThemeChanged;
        }

        private void PageSTSettingOHID_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged    -= ThemeChanged;
        }

        public void LanguageChanged()
        {
           // AddSTMode rebuilds all four checkboxes, so labels and brushes follow the new language
           // and theme. The selection is restored from _stModeChcbIndex, so an unsaved choice is
           // kept.
           int index = _stModeChcbIndex;
           AddSTMode(Global.theme.Mode);
           checkBoxes[index].IsChecked = true;
        }

        public void ThemeChanged()
        {
            // These are the same steps as LanguageChanged. AddSTMode resets _stModeChcbIndex from
            // the stored STMode, so the current index is saved first. Checking the box then runs
            // CheckBox_Checked, which unchecks the rest and writes the index back.
            int index = _stModeChcbIndex;
            AddSTMode(Global.theme.Mode);
            checkBoxes[index].IsChecked = true;
        }

        public void InitPage(KeyTravelLabelParam param, ThemeColorIndex theme,MainWindow window)
        {
            //初始化界面信息
            mWindow = window;
            //按键选择控件处理
            foreach (CharacterKey key in CharacterKey.BasicCharacterKey)
            {
                // The key tables are searched in turn without stopping, so if one KeyId appears in
                // more than one table, the last match configures chbx; with no match, chbx keeps
                // its XAML settings.
                if (key.KeyId == param.KeyId)
                {
                    CheckBox chbx = this.chbx;
                    chbx.Style      = (Style)FindResource("KeyCheckboxStyle");
                    chbx.Width      = 44;
                    chbx.Height     = 44;
                    // The box is disabled because it only displays the bound key and cannot be
                    // toggled.
                    chbx.IsEnabled  = false;
                    chbx.Tag        = key.KeyName;
                    chbx.Content    = $"{key.KeyName}";
                    chbx.DataContext = key;

                }
            }

            foreach (CharacterKey key in CharacterKey.ExtendCharacterKey)
            {
                {
                    if (key.KeyId == param.KeyId)
                    {
                        CheckBox chbx = this.chbx;
                        chbx.Style       = (Style)FindResource("KeyCheckboxStyle");
                        chbx.Width       = 44;
                        chbx.Height      = 44;
                        chbx.IsEnabled   = false;
                        chbx.Tag         = key.KeyName;
                        chbx.Content     = $"{key.KeyName}";
                        chbx.DataContext = key;

                    }
                }
            }

            foreach (CharacterKey key in CharacterKey.SpecialCharacterKey)
            {
                if (key.KeyId == param.KeyId)
                {
                    CheckBox chbx = this.chbx;
                    chbx.Style       = (Style)FindResource("KeyCheckboxStyle");
                    chbx.Width       = 44;
                    chbx.Height      = 44;
                    chbx.IsEnabled   = false;
                    chbx.Tag         = key.KeyName;
                    chbx.Content     = $"{key.KeyName}";
                    chbx.DataContext = key;
                    this.chbx = chbx;
                }
            }

            AddSTMode(theme);
        }

        public void AddSTMode(ThemeColorIndex theme)
        {
            // The brush passed as both colours of each mode is white for the white theme and dark
            // grey (64,64,64) otherwise.
            SolidColorBrush brush = new SolidColorBrush();
            if (theme == ThemeColorIndex.WhiteTheme)
            {
                brush= new SolidColorBrush(Colors.White);
            }
            else
            {
                brush = new SolidColorBrush(Color.FromRgb(64, 64, 64));
            }

            //添加模式
            STModes = new List<GameRecommendParam>();
            // Types 0 to 3 become each box's Tag and list index; the label adds a 1-based number,
            // so Type 0 shows as Mode 1.
            STModes.Add(new GameRecommendParam(0,$"{LangLibrary.Language.GetText(LangKey.Mode)} 1", brush,brush));
            STModes.Add(new GameRecommendParam(1,$"{LangLibrary.Language.GetText(LangKey.Mode)} 2", brush,brush));
            STModes.Add(new GameRecommendParam(2,$"{LangLibrary.Language.GetText(LangKey.Mode)} 3", brush,brush));
            STModes.Add(new GameRecommendParam(3,$"{LangLibrary.Language.GetText(LangKey.Mode)} 4", brush,brush));
            //checkbox集合，用于单选模拟
            checkBoxes = new List<CheckBox>();

            //清除staspanel
            spSTMode.Children.Clear();
            //填充checkbox集合
            foreach (GameRecommendParam param in STModes)
            {
                CheckBox chbx = new CheckBox();
                chbx.Style    = (Style)FindResource("STModeCheckBoxStyle");
                // CheckBox_Checked reads Tag back with int.Parse to set _stModeChcbIndex.
                chbx.Tag      = param.Type;
                chbx.DataContext = param;
                // Only the font size depends on the language: 12 for Chinese and 10 otherwise; the
                // size is 76 by 25 in both cases.
                if (LangLibrary.Language.LangId == LanguageIndex.Chinese)
                {
                    chbx.Width    = 76;
                    chbx.Height   = 25;
                    chbx.FontSize = 12;
                }
                else
                {
                    chbx.Width = 76;
                    chbx.Height =25;
                    chbx.FontSize = 10;
                }


                // This runs before the handlers are attached on the next lines, so it fires no
                // Checked event; the STMode choice below settles the final selection.
                if ((int)_hyBindingParam.FunctionId == param.Type)
                {
                    chbx.IsChecked = true;
                }
                chbx.Checked   += CheckBox_Checked;
                chbx.Unchecked += CheckBox_UnChecked;

                this.spSTMode.Children.Add(chbx);
                checkBoxes.Add(chbx);
            }


            // Checking the STMode box fires CheckBox_Checked, which unchecks any other box, such
            // as one checked by the FunctionId test above. Any STMode outside 0 to 3 falls back to
            // the first box. Example: STMode 2 checks checkBoxes[2] and sets the index to 2.
            if (_hyBindingParam.STMode == 0)
            {
                checkBoxes[0].IsChecked = true;
                this._stModeChcbIndex = 0;
            }
            else if (_hyBindingParam.STMode == 1)
            {
                checkBoxes[1].IsChecked = true;
                this._stModeChcbIndex = 1;

            }
            else if (_hyBindingParam.STMode == 2)
            {
                checkBoxes[2].IsChecked = true;
                this._stModeChcbIndex = 2;

            }
            else if (_hyBindingParam.STMode == 3)
            {
                checkBoxes[3].IsChecked = true;
                this._stModeChcbIndex = 3;
            }
            else
            {
                checkBoxes[0].IsChecked = true;
                this._stModeChcbIndex = 0;
            }

            // Listeners get the final index once the rebuild is complete.
            if (Global.ModeCheckChanged != null) Global.ModeCheckChanged(_stModeChcbIndex);
        }

        public override bool SaveBindingParam()
        {
            bool _isCheck = true;

            //如果已是该类型，但是模式未变化则不保存参数。
            if (_hyBindingParam.FunctionId == HyKeyTravelFunctionIndex.ST && _stModeChcbIndex == _hyBindingParam.STMode)
            {
                _isCheck = false;
                return _isCheck;
            }

            //对应各模式处理
            switch(_stModeChcbIndex)
            {
                case 0:_hyBindingParam.STMode = 0;
                    if (((ISOCD)_hyKeyboard).SettingSOCDNums[0] >= _hyKeyboard.SOCDNums)
                    {
                        // The interpolated {1} prints the mode number as shown on the checkbox
                        // label.
                        mWindow.ShowNotification($"{LangLibrary.Language.GetText(LangKey.Mode)}{1}:{LangLibrary.Language.GetText(LangKey.SOCD1)}", true,NotificationIndex.None,1000);
                        _isCheck = false;
                        return _isCheck;
                    }
                    ((ISOCD)_hyKeyboard).SettingSOCDNums[0]++;
                    break;
                case 1:_hyBindingParam.STMode = 1;
                    if (((ISOCD)_hyKeyboard).SettingSOCDNums[1] >= _hyKeyboard.SOCDNums)
                    {
                        mWindow.ShowNotification($"{LangLibrary.Language.GetText(LangKey.Mode)}{2}:{LangLibrary.Language.GetText(LangKey.SOCD1)}", true,NotificationIndex.None,1000);
                        _isCheck = false;
                        return _isCheck;
                    }
                    ((ISOCD)_hyKeyboard).SettingSOCDNums[1]++;
                    break;
                case 2: _hyBindingParam.STMode = 2;
                    if (((ISOCD)_hyKeyboard).SettingSOCDNums[2] >= _hyKeyboard.SOCDNums)
                    {
                        mWindow.ShowNotification($"{LangLibrary.Language.GetText(LangKey.Mode)}{3}:{LangLibrary.Language.GetText(LangKey.SOCD1)}", true, NotificationIndex.None, 1000);
                        _isCheck = false;
                        return _isCheck;
                    }
                    ((ISOCD)_hyKeyboard).SettingSOCDNums[2]++;
                    break;
                case 3: 
                    _hyBindingParam.STMode = 3;
                    if (((ISOCD)_hyKeyboard).SettingSOCDNums[3] >= _hyKeyboard.SOCDNums)
                    {
                        mWindow.ShowNotification($"{LangLibrary.Language.GetText(LangKey.Mode)}{4}:{LangLibrary.Language.GetText(LangKey.SOCD1)}", true,NotificationIndex.None,1000);
                        _isCheck = false;
                        return _isCheck;
                    }
                    ((ISOCD)_hyKeyboard).SettingSOCDNums[3]++;
                    break;
            }
            // FunctionId is set only after the limit check has passed.
            _hyBindingParam.FunctionId = HyKeyTravelFunctionIndex.ST;

            //记录绑定的STKEY
            bool _isFound = false;
            foreach (CharacterKey key in CharacterKey.BasicCharacterKey)
            {
                if (key.KeyId == _hyBindingParam.KeyId)
                {
                    _hyBindingParam.STKey = _hyBindingParam.KeyId;
                    _isFound = true;
                    break;
                }
            }

            if (!_isFound)
            {
                foreach (CharacterKey key in CharacterKey.ExtendCharacterKey)
                {
                    if (key.KeyId == _hyBindingParam.KeyId)
                    {
                        _hyBindingParam.STKey = _hyBindingParam.KeyId;
                        _isFound = true;
                        break;
                    }
                }
            }

            if (!_isFound)
            {
                foreach (CharacterKey key in CharacterKey.SpecialCharacterKey)
                {
                    if (key.KeyId == _hyBindingParam.KeyId)
                    {
                        _hyBindingParam.STKey = _hyBindingParam.KeyId;
                        break;
                    }
                }
            }
            // Reaching this point means the mode was accepted, so the result is true.
            return _isCheck;
        }

        /// <summary>
        /// Emulates a radio group: the sender stays checked, all other boxes are cleared, and the
        /// index follows the sender's Tag.
        /// </summary>
        private void CheckBox_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            CheckBox chbx = sender as CheckBox;
            foreach (CheckBox chb in this.checkBoxes)
            {
                // Tags are boxed numbers compared with object !=, which is a reference test, so
                // only the sender's own box matches and every other box is unchecked.
                if (chb.Tag != chbx.Tag)
                {
                    chb.IsChecked = false;
                }
                else
                {
                    // The index and ModeCheckChanged change only when the selection moves, so
                    // rechecking the current box raises nothing.
                    if (this._stModeChcbIndex != int.Parse(chb.Tag.ToString()))
                    {
                        this._stModeChcbIndex = int.Parse(chb.Tag.ToString());
                        if (Global.ModeCheckChanged != null) Global.ModeCheckChanged(_stModeChcbIndex);
                    }
                }
            }

        }

        /// <summary>
        /// Unchecking the only checked box would leave none checked, so it is checked again, which
        /// keeps one mode selected. When CheckBox_Checked unchecks the other boxes, the sender is
        /// already checked, so num is at least 1 and nothing is reverted.
        /// </summary>
        private void CheckBox_UnChecked(object sender, RoutedEventArgs e)
        {
            CheckBox chbx = sender as CheckBox;
            int num = 0;
            foreach (CheckBox chb in this.checkBoxes)
            {
                if (chb.IsChecked.Value)
                {
                    num++;
                }
            }
            if (num == 0) chbx.IsChecked = true;
        }
    }
}
