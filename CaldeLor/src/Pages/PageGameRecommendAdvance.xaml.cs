/*
 * Builds two rows of exclusive preset check boxes, basic and advanced, and reports the chosen
 * preset to the owning PageMainTravel, or Disabled when none stays checked. AddCheckBoxParam
 * builds the boxes on Loaded and builds them again on every theme or language change, so no box
 * exists before the page loads. CheckBox_Checked records the choice and unchecks every other box.
 * CheckBox_UnChecked reports Disabled only when no box is left checked, or when ClearCheckInfo has
 * set _isMausalSet. _profileType carries the current preset across rebuilds, so the matching box
 * is checked again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using BelteTor;
using LangLibrary;
using ToolLibrary;
using UiLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageGameRecommendAdvance.xaml 的交互逻辑
    /// </summary>
    public partial class PageGameRecommendAdvance : Page
    {
        #region struct
        /// <summary>
        /// Item bound to one check box through its DataContext; Type holds a ProfileType value as
        /// an int, the same value the box keeps in Tag.
        /// </summary>
        public class GameRecommendParam
        {
            public GameRecommendParam(int type, string text, SolidColorBrush bdBrush, SolidColorBrush textBrush)
            {
                this.Type = type;
                this.Text = text;
                this.BdBrush = bdBrush;
                this.TextBrush = textBrush;
            }
            public int Type
            {
                get; set;
            }
            public string Text
            {
                get; set;
            }
            public SolidColorBrush BdBrush
            {
                get; set;
            }
            public SolidColorBrush TextBrush
            {
                get; set;
            }
        }
        #endregion

        private DeviceBase _device;

        /// <summary>
        /// Parent that receives SetGameRecommendProfile calls; it stays null with the parameterless
        /// constructor, and then a choice is only kept locally.
        /// </summary>
        private PageMainTravel _pageStroke;

        /// <summary>
        /// Current preset, or Disabled once no box is checked; it starts as the value passed to the constructor and decides which
        /// box AddCheckBoxParam checks when it rebuilds.
        /// </summary>
        private ProfileType _profileType = ProfileType.Disabled;

        private List<GameRecommendParam> _basicGameProfiles;

        private List<GameRecommendParam> _advancedGameProfiles;

        private List<CheckBox> _basicCheckbox;

        private List<CheckBox> _advancedCheckbox;

        /// <summary>
        /// Set by ClearCheckInfo so that the next Unchecked event reports Disabled even if it
        /// counts a box as still checked.
        /// </summary>
        private bool _isMausalSet = false;

        public PageGameRecommendAdvance()
        {
            InitializeComponent();

            this.InitPage();

            this.Loaded += new RoutedEventHandler(this.PageGameRecommend_Loaded);
            this.Unloaded += new RoutedEventHandler(this.PageGameRecommend_Unloaded);
        }

        public PageGameRecommendAdvance(DeviceBase device, ProfileType type, PageMainTravel pageMain)
        {
            InitializeComponent();

            _device = device;
            _profileType = type;
            _pageStroke = pageMain;
            this.InitPage();

            this.Loaded += new RoutedEventHandler(this.PageGameRecommend_Loaded);
            this.Unloaded += new RoutedEventHandler(this.PageGameRecommend_Unloaded);
        }

        /// <summary>
        /// Builds the boxes once on load through ThemeChanged, then listens for later changes;
        /// Unloaded removes the same handlers so a page that has left the tree no longer rebuilds.
        /// </summary>
        private void PageGameRecommend_Loaded(object sender, RoutedEventArgs e)
        {
            ThemeChanged();
            Global.ThemeChanged += new Global.ThemeChangedEvent(ThemeChanged);

            Global.LanguageChanged += new Global.LanguageSelectChangedEvent(LanguageChanged);          
        }

        private void PageGameRecommend_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.ThemeChanged -= new Global.ThemeChangedEvent(ThemeChanged);
            Global.LanguageChanged -= new Global.LanguageSelectChangedEvent(LanguageChanged);
        }

        public void InitPage()
        {
        }

        /// <summary>
        /// Clears both panels and rebuilds them from new lists, so each run drops the earlier boxes
        /// together with their handlers.
        /// </summary>
        public void AddCheckBoxParam(ThemeColorIndex theme)
        {
            // One brush serves as both border and text brush: white on the dark theme, black
            // otherwise.
            SolidColorBrush bdBrush = new SolidColorBrush();
            if (theme == ThemeColorIndex.Dark)
            {
                bdBrush = new SolidColorBrush(Colors.White);
            }
            else
            {
                bdBrush = new SolidColorBrush(Color.FromRgb(0, 0, 0));
            }

            this._basicGameProfiles = new List<GameRecommendParam>();

            _basicGameProfiles.Add(new GameRecommendParam((int)ProfileType.BasicFps, LangLibrary.Language.GetText(LangKey.option_advanced_fps), bdBrush, bdBrush));
            _basicGameProfiles.Add(new GameRecommendParam((int)ProfileType.BasicMoba, LangLibrary.Language.GetText(LangKey.option_advanced_moba), bdBrush, bdBrush));

            this._advancedGameProfiles = new List<GameRecommendParam>();

            _advancedGameProfiles.Add(new GameRecommendParam((int)ProfileType.AdvancedFps, LangLibrary.Language.GetText(LangKey.option_advanced_fps), bdBrush, bdBrush));
            _advancedGameProfiles.Add(new GameRecommendParam((int)ProfileType.AdvancedMoba, LangLibrary.Language.GetText(LangKey.option_advanced_moba), bdBrush, bdBrush));
            _advancedGameProfiles.Add(new GameRecommendParam((int)ProfileType.AdvancedMmoRpg, LangLibrary.Language.GetText(LangKey.option_advanced_rpg), bdBrush, bdBrush));
            _advancedGameProfiles.Add(new GameRecommendParam((int)ProfileType.AdvancedEsports, LangLibrary.Language.GetText(LangKey.option_advanced_esports), bdBrush, bdBrush));

            wpBasic.Children.Clear();
            wpAdvence.Children.Clear();

            this._basicCheckbox = new List<CheckBox>();

            foreach (GameRecommendParam param in _basicGameProfiles)
            {
                CheckBox chk = new CheckBox();
                chk.Style = FindResource("GameRecommendCheckBoxStyle") as Style;
                chk.Tag = param.Type;
                chk.DataContext = param;
                // IsChecked is set before the handlers are attached, so restoring the current
                // preset here neither fires CheckBox_Checked nor reports the preset to the parent
                // again.
                if ((int)_profileType == param.Type)
                {
                    chk.IsChecked = true;
                }
                chk.Checked += CheckBox_Checked;
                chk.Unchecked += CheckBox_UnChecked;
                _basicCheckbox.Add(chk);
                wpBasic.Children.Add(chk);
            }

            this._advancedCheckbox = new List<CheckBox>();

            foreach (GameRecommendParam param in _advancedGameProfiles)
            {
                CheckBox chk = new CheckBox();
                chk.Style = FindResource("GameRecommendCheckBoxStyle") as Style;
                chk.Tag = param.Type;
                if ((int)_profileType == param.Type)
                {
                    chk.IsChecked = true;
                }
                chk.Checked += CheckBox_Checked;
                chk.Unchecked += CheckBox_UnChecked;
                chk.DataContext = param;
                _advancedCheckbox.Add(chk);
                wpAdvence.Children.Add(chk);
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox chk = sender as CheckBox;

            // Tag holds the boxed int of a ProfileType value, set in AddCheckBoxParam.
            _profileType = (ProfileType)chk.Tag;

            // The parent is told about the new preset before the other boxes are unchecked.
            if (_pageStroke != null)
            {
                _pageStroke.SetGameRecommendProfile(_profileType);
            }

            // Unchecking the other boxes raises CheckBox_UnChecked for each of them, but the new
            // box still counts as checked, so no Disabled report follows. For example, moving from
            // BasicFps to AdvancedMoba reports only AdvancedMoba.
            foreach (CheckBox chkBasic in _basicCheckbox)
            {
                if ((int)chkBasic.Tag != (int)chk.Tag)
                {
                    chkBasic.IsChecked = false;
                }
            }

            foreach (CheckBox chkAdvanced in _advancedCheckbox)
            {
                if ((int)chkAdvanced.Tag != (int)chk.Tag)
                {
                    chkAdvanced.IsChecked = false;
                }
            }
        }

        private void CheckBox_UnChecked(object sender, RoutedEventArgs e)
        {
            // Counts the boxes in both rows that are still checked after this one was cleared.
            int noChecked = 0;

            foreach (CheckBox chkBasic in _basicCheckbox)
            {
                if (chkBasic.IsChecked.Value)
                {
                    noChecked++;
                }
            }

            foreach (CheckBox chkAdvanced in _advancedCheckbox)
            {
                if (chkAdvanced.IsChecked.Value)
                {
                    noChecked++;
                }
            }

            // Disabled is reported when the user clears the last checked box, or on the first
            // Unchecked event after ClearCheckInfo; that event also resets the flag.
            if (noChecked == 0 || _isMausalSet)
            {
                _isMausalSet = false;
                _profileType = ProfileType.Disabled;
                if (_pageStroke != null)
                {
                    _pageStroke.SetGameRecommendProfile(ProfileType.Disabled);
                }
            }
        }

        /// <summary>
        /// Rebuilding picks up the brushes for the new theme and the texts for the current
        /// language; LanguageChanged does the same.
        /// </summary>
        public void ThemeChanged()
        {
            AddCheckBoxParam(Global.theme.Mode);
        }

        public void LanguageChanged()
        {
            AddCheckBoxParam(Global.theme.Mode);
        }

        /// <summary>
        /// Unchecks every box without making a new choice. It needs the lists that AddCheckBoxParam
        /// builds, so it expects the page to have loaded. If no box was checked, no Unchecked event
        /// runs and _isMausalSet is cleared before returning.
        /// </summary>
        public void ClearCheckInfo()
        {
            _isMausalSet = true;
            foreach (CheckBox chkBasic in _basicCheckbox)
            {
                chkBasic.IsChecked = false;
            }

            foreach (CheckBox chkAdvanced in _advancedCheckbox)
            {
                chkAdvanced.IsChecked = false;
            }
            _isMausalSet = false;
        }
    }
}
