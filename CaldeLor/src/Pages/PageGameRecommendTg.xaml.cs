/*
 * Builds the game-profile checkboxes in two groups, basic and advanced, and reports the chosen
 * profile to a PageStroke. AddCheckBoxParam rebuilds both groups from scratch. It runs on Loaded
 * and again on every theme or language change, creating GameRecommendParam items whose brush
 * depends on the theme and whose text comes from the language library. Checking a box stores its
 * profile, reports it, and unchecks every box with a different Tag. Unchecking reports
 * GameCustomize when no box is left checked or while ClearCheckInfo is clearing them. InitPage
 * does nothing, so the boxes exist only after the Loaded event.
 */
using BelteTor;
using LangLibrary;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using UiLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// Interaction logic for PageGameRecommendTg.xaml
    /// </summary>
    public partial class PageGameRecommendTg : Page
    {
        private DeviceBase _device;
        private PageStroke _pageStroke;
        /// <summary>
        /// The selected profile. AddCheckBoxParam checks the box whose type matches this value, so
        /// the selection survives a rebuild.
        /// </summary>
        private ProfileType _profileType;
        private List<GameRecommendParam> _basicGameProfiles;
        private List<GameRecommendParam> _advancedGameProfiles;
        private List<CheckBox> _basicCheckbox;
        private List<CheckBox> _advancedCheckbox;
        /// <summary>
        /// True only while ClearCheckInfo runs. When CheckBox_UnChecked sees it set, it resets it
        /// and reports GameCustomize.
        /// </summary>
        private bool _isMausalSet;

        /// <summary>
        /// This constructor leaves _pageStroke null, so the checkbox handlers update only
        /// _profileType and report nothing.
        /// </summary>
        public PageGameRecommendTg()
        {
            InitializeComponent();
            InitPage();

            this.Loaded += PageGameRecommend_Loaded;
            this.Unloaded += PageGameRecommend_Unloaded;
        }

        public PageGameRecommendTg(DeviceBase device, ProfileType type, PageStroke pageStroke)
        {
            InitializeComponent();

            this._device = device;
            _profileType = type;
            _pageStroke = pageStroke;
            InitPage();

            this.Loaded += PageGameRecommend_Loaded;
            this.Unloaded += PageGameRecommend_Unloaded;
        }

        /// <summary>
        /// Rebuilds the boxes before subscribing, so the page shows current texts and brushes at
        /// once. Unloaded removes both handlers, so each load adds just one subscription.
        /// </summary>
        private void PageGameRecommend_Loaded(object sender, RoutedEventArgs e)
        {
            ThemeChanged();
            Global.ThemeChanged += ThemeChanged;
            Global.LanguageChanged += LanguageChanged;
        }

        private void PageGameRecommend_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.ThemeChanged -= ThemeChanged;
            Global.LanguageChanged -= LanguageChanged;
        }

        public void InitPage()
        {
        }

        /// <summary>
        /// A WHITE theme gets a white brush and any other mode gets black; the same brush is used
        /// for border and text. Both panels and both lists are cleared first, so repeated calls
        /// replace the boxes rather than append to them.
        /// </summary>
        public void AddCheckBoxParam(ThemeColorIndex theme)
        {
            var brush = new SolidColorBrush();
            if (theme == ThemeColorIndex.WHITE)
            {
                brush = new SolidColorBrush(Colors.White);
            }
            else
            {
                brush = new SolidColorBrush(Color.FromRgb(0, 0, 0));
            }

            _basicGameProfiles = new List<GameRecommendParam>();
            _basicGameProfiles.Add(new GameRecommendParam((int)ProfileType.GameRecommend8KP, LangLibrary.Language.GetText(LangKey.game_001), brush, brush));
            _basicGameProfiles.Add(new GameRecommendParam((int)ProfileType.GameRecommend1KP, LangLibrary.Language.GetText(LangKey.game_002), brush, brush));
            _advancedGameProfiles = new List<GameRecommendParam>();
            _advancedGameProfiles.Add(new GameRecommendParam((int)ProfileType.GameRecommend2K, LangLibrary.Language.GetText(LangKey.game_001), brush, brush));
            _advancedGameProfiles.Add(new GameRecommendParam((int)ProfileType.GameRecommend4K, LangLibrary.Language.GetText(LangKey.game_002), brush, brush));
            _advancedGameProfiles.Add(new GameRecommendParam((int)ProfileType.GameRecommend6KBothTrr, LangLibrary.Language.GetText(LangKey.game_003), brush, brush));
            _advancedGameProfiles.Add(new GameRecommendParam((int)ProfileType.GameRecommend8K, LangLibrary.Language.GetText(LangKey.game_004), brush, brush));

            wpBasic.Children.Clear();
            wpAdvence.Children.Clear();
            _basicCheckbox = new List<CheckBox>();
            _advancedCheckbox = new List<CheckBox>();
            foreach (var basicProfile in _basicGameProfiles)
            {
                CheckBox checkBox = new CheckBox();
                checkBox.Style = (Style)this.FindResource("GameRecommendCheckBoxStyle");
                // Tag holds the profile type as an int. The handlers compare it and cast it back
                // to ProfileType.
                checkBox.Tag = basicProfile.Type;
                checkBox.DataContext = basicProfile;
                // IsChecked is set before Checked is attached, so restoring the selection does not
                // fire CheckBox_Checked or re-report the profile.
                if ((int)this._profileType == basicProfile.Type)
                {
                    checkBox.IsChecked = true;
                }

                checkBox.Checked += CheckBox_Checked;
                checkBox.Unchecked += CheckBox_UnChecked;
                _basicCheckbox.Add(checkBox);
                wpBasic.Children.Add(checkBox);
            }

            foreach (var advancedProfile in _advancedGameProfiles)
            {
                CheckBox checkBox = new CheckBox();
                checkBox.Style = (Style)this.FindResource("GameRecommendCheckBoxStyle");
                checkBox.Tag = advancedProfile.Type;
                if ((int)this._profileType == advancedProfile.Type)
                {
                    checkBox.IsChecked = true;
                }

                checkBox.Checked += CheckBox_Checked;
                checkBox.Unchecked += CheckBox_UnChecked;
                checkBox.DataContext = advancedProfile;
                _advancedCheckbox.Add(checkBox);
                wpAdvence.Children.Add(checkBox);
            }
        }

        /// <summary>
        /// Example: checking the 4K box stores GameRecommend4K and reports it. Unchecking the
        /// previously checked box then fires CheckBox_UnChecked, which counts the new box as still
        /// checked and so reports nothing more.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var checkbox = sender as CheckBox;

            this._profileType = (ProfileType)checkbox.Tag;
            if (this._pageStroke != null)
            {
                this._pageStroke.SetGameRecommendProfile(this._profileType);
            }

            foreach (var item in this._basicCheckbox)
            {
                if ((int)item.Tag != (int)checkbox.Tag)
                {
                    item.IsChecked = false;
                }
            }

            foreach (var item in this._advancedCheckbox)
            {
                if ((int)item.Tag != (int)checkbox.Tag)
                {
                    item.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Reads IsChecked.Value, so it expects two-state boxes. With a count of zero, for example
        /// when the user unchecks the only checked box, the page falls back to GameCustomize.
        /// </summary>
        private void CheckBox_UnChecked(object sender, RoutedEventArgs e)
        {
            int checkCount = 0;
            foreach (var item in this._basicCheckbox)
            {
                if (item.IsChecked.Value)
                {
                    checkCount++;
                }
            }

            foreach (var item in this._advancedCheckbox)
            {
                if (item.IsChecked.Value)
                {
                    checkCount++;
                }
            }

            if (checkCount == 0 || this._isMausalSet == true)
            {
                this._isMausalSet = false;
                this._profileType = ProfileType.GameCustomize;

                if (this._pageStroke != null)
                {
                    this._pageStroke.SetGameRecommendProfile(ProfileType.GameCustomize);
                }
            }
        }

        /// <summary>
        /// Texts and brushes are fixed inside GameRecommendParam when it is created, so a theme
        /// change rebuilds every box.
        /// </summary>
        public void ThemeChanged()
        {
            this.AddCheckBoxParam(Global.theme.Mode);
        }

        /// <summary>
        /// Rebuilt for the same reason as ThemeChanged, so that the labels pick up the new
        /// language.
        /// </summary>
        public void LanguageChanged()
        {
            this.AddCheckBoxParam(Global.theme.Mode);
        }

        /// <summary>
        /// Expects AddCheckBoxParam to have run, since the lists are created there. Only boxes that
        /// were checked raise Unchecked here.
        /// </summary>
        public void ClearCheckInfo()
        {
            this._isMausalSet = true;
            foreach (var item in this._basicCheckbox)
            {
                item.IsChecked = false;
            }

            foreach (var item in this._advancedCheckbox)
            {
                item.IsChecked = false;
            }

            this._isMausalSet = false;
        }

        /// <summary>
        /// Serves as the DataContext of each box. Type matches that box's Tag.
        /// </summary>
        public class GameRecommendParam
        {
            public GameRecommendParam(int type, string text, SolidColorBrush bdBrush, SolidColorBrush textBrush)
            {
                Type = type;
                Text = text;
                BdBrush = bdBrush;
                TextBrush = textBrush;
            }

            public int Type { get; set; }

            public string Text { get; set; }

            public SolidColorBrush BdBrush { get; set; }

            public SolidColorBrush TextBrush { get; set; }
        }
    }
}
