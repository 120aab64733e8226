/*
 * Builds two panels of game-profile checkboxes (basic types 1 and 2, advanced types 3 to 6) styled
 * for the current theme, and lets at most one box stay checked at a time. Checking a box stores
 * its type in _profileType and passes it to the owning travel page through
 * SetGameRecommendProfile. Clearing the selection, by the user or through ClearCheckInfo, sends
 * profile 0 instead. The boxes are rebuilt on Loaded and on every theme or language change, and
 * each rebuild re-checks the box matching _profileType, so the selection survives a rebuild.
 */
using BelteTor;
using LangLibrary;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageGameRecommendAdvance.xaml 的交互逻辑
    /// </summary>
    public partial class PageGameRecommendAdvance : Page
    {
        private DeviceBase _device;
        /// <summary>
        /// Receives every profile change. It is null when the parameterless constructor is used, so
        /// each notification checks for it first.
        /// </summary>
        private PageMainTravel _pageStroke;
        /// <summary>
        /// The selected profile type. Every rebuild reads it to decide which box starts checked; 0
        /// matches none of the types 1 to 6.
        /// </summary>
        private ProfileType _profileType;
        private List<GameRecommendParam> _basicGameProfiles;
        private List<GameRecommendParam> _advancedGameProfiles;
        private List<CheckBox> _basicCheckbox;
        List<CheckBox> _advancedCheckbox;
        /// <summary>
        /// When true, the next Unchecked event resets the profile to 0 however many boxes are still
        /// checked. ClearCheckInfo sets it, and CheckBox_UnChecked clears it once used.
        /// </summary>
        private bool _isMausalSet = false;
        public PageGameRecommendAdvance()
        {
            InitializeComponent();
            InitPage();
            this.Loaded += PageGameRecommend_Loaded;
            this.Unloaded += PageGameRecommend_Unloaded;
        }
        public PageGameRecommendAdvance(DeviceBase device,ProfileType type,PageMainTravel pageMain)
        {
            InitializeComponent();
            _device = device;
            _profileType = type;
            _pageStroke = pageMain;
            InitPage();
            this.Loaded += PageGameRecommend_Loaded;
            this.Unloaded += PageGameRecommend_Unloaded;
        }

        /// <summary>
        /// The constructors never build the boxes, so the first build happens here. Subscribing
        /// here and removing the handlers on Unloaded pairs each subscription with one removal.
        /// </summary>
        private void PageGameRecommend_Loaded(object sender, RoutedEventArgs e)
        {
            ThemeChanged();
            Global.ThemeChanged += ThemeChanged;
            Global.LanguageChanged += LanguageChanged;
        }

        /// <summary>
        /// Global's events would otherwise keep referencing this page and keep rebuilding its boxes
        /// after it leaves the visual tree.
        /// </summary>
        private void PageGameRecommend_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.ThemeChanged -= ThemeChanged;
            Global.LanguageChanged -= LanguageChanged;
        }
        public void InitPage()
        {
            
        }
        /// <summary>
        /// Recreates both profile lists and both checkbox lists from scratch, with localized texts
        /// and a brush picked by theme. It must run before the Checked, Unchecked and
        /// ClearCheckInfo paths, because only it fills _basicCheckbox and _advancedCheckbox.
        /// </summary>
        public void AddCheckBoxParam(UiLibrary.ThemeColorIndex theme)
        {
            var bdBrush = new System.Windows.Media.SolidColorBrush();
            // Light theme gets a white brush and any other mode gets black; the same brush serves
            // as both border and text brush.
            if (theme == UiLibrary.ThemeColorIndex.Theme_Light)
            {
                bdBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
            }
            else
            {
                bdBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 0, 0));
            }

            _basicGameProfiles = new List<GameRecommendParam>();
            _basicGameProfiles.Add(new GameRecommendParam(1, Language.GetText(LangKey.StrokeType_FPS), bdBrush, bdBrush));
            _basicGameProfiles.Add(new GameRecommendParam(2, Language.GetText(LangKey.StrokeType_Car), bdBrush, bdBrush));

            _advancedGameProfiles = new List<GameRecommendParam>();
            _advancedGameProfiles.Add(new GameRecommendParam(3, Language.GetText(LangKey.StrokeType_FPS), bdBrush, bdBrush));
            _advancedGameProfiles.Add(new GameRecommendParam(4, Language.GetText(LangKey.StrokeType_Car), bdBrush, bdBrush));
            _advancedGameProfiles.Add(new GameRecommendParam(5, Language.GetText(LangKey.StrokeType_EastSense), bdBrush, bdBrush));
            _advancedGameProfiles.Add(new GameRecommendParam(6, Language.GetText(LangKey.StrokeType_COD), bdBrush, bdBrush));

            // Clearing the panels and replacing the lists keeps repeated rebuilds from stacking
            // boxes and drops the old boxes along with their handlers.
            wpBasic.Children.Clear();
            wpAdvence.Children.Clear();
            _basicCheckbox = new List<CheckBox>();
            _advancedCheckbox = new List<CheckBox>();
            foreach (var profile in _basicGameProfiles)
            {
                var _checkbox = new CheckBox();
                _checkbox.Style = (Style)FindResource("GameRecommendCheckBoxStyle");
                // The int Type is stored in Tag and later cast to ProfileType or compared as int
                // by the handlers.
                _checkbox.Tag = profile.Type;
                _checkbox.DataContext = profile;
                if (_profileType == (ProfileType)profile.Type)
                {
                    // IsChecked is set before the handlers are attached, so restoring the
                    // selection does not fire CheckBox_Checked or notify _pageStroke again.
                    _checkbox.IsChecked = true;
                }
                _checkbox.Checked += CheckBox_Checked;
                _checkbox.Unchecked += CheckBox_UnChecked;
                _basicCheckbox.Add(_checkbox);
                wpBasic.Children.Add(_checkbox);
            }
            foreach (var profile in _advancedGameProfiles)
            {
                var _checkbox = new CheckBox();
                _checkbox.Style = (Style)FindResource("GameRecommendCheckBoxStyle");
                _checkbox.Tag = profile.Type;
                if (_profileType == (ProfileType)profile.Type)
                {
                    _checkbox.IsChecked = true;
                }
                _checkbox.Checked += CheckBox_Checked;
                _checkbox.Unchecked += CheckBox_UnChecked;
                _checkbox.DataContext = profile;
                _advancedCheckbox.Add(_checkbox);
                wpAdvence.Children.Add(_checkbox);
            }
        }

        /// <summary>
        /// Makes the two panels act as one radio group. Checking type 4, for example, stores 4,
        /// notifies the travel page, then unchecks every box whose Tag is not 4.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var checkbox = sender as CheckBox;
            _profileType = (ProfileType)checkbox.Tag;
            if (_pageStroke != null)
            {
                _pageStroke.SetGameRecommendProfile(_profileType);
            }
            // Each box switched off here raises CheckBox_UnChecked. That handler still counts this
            // box as checked, so it does not reset the profile.
            foreach (var check in _basicCheckbox)
            {
                if ((int)check.Tag != (int)checkbox.Tag)
                {
                    check.IsChecked = false;
                }
            }
            foreach (var check in _advancedCheckbox)
            {
                if ((int)check.Tag != (int)checkbox.Tag)
                {
                    check.IsChecked = false;
                }
            }
        }
        /// <summary>
        /// Counts the boxes still checked across both panels. Only when none remain, as when the
        /// user unticks the selected box, or when the flag is set, does it reset the profile to 0.
        /// </summary>
        private void CheckBox_UnChecked(object sender, RoutedEventArgs e)
        {
            int info = 0;
            foreach (var check in _basicCheckbox)
            {
                if (check.IsChecked.Value)
                {
                    info++;
                }
            }
            foreach (var check in _advancedCheckbox)
            {
                if (check.IsChecked.Value)
                {
                    info++;
                }
            }
            if (info == 0||_isMausalSet)
            {
                _isMausalSet = false;
                _profileType = 0;
                if (_pageStroke != null)
                {
                    _pageStroke.SetGameRecommendProfile(0);
                }
            }
        }
        /// <summary>
        /// A full rebuild, so brushes and texts pick up the new mode while the checked box is
        /// restored from _profileType.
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
        /// Clears every box from outside. If no box is checked, no Unchecked event fires; the
        /// flag is cleared at the end of this call either way.
        /// </summary>
        public void ClearCheckInfo()
        {
            // Raising the flag makes the first box that actually unchecks send profile 0,
            // whichever panel it sits in.
            _isMausalSet = true; ;
            foreach (var check in _basicCheckbox)
            {
                check.IsChecked = false;
            }
            foreach(var check in _advancedCheckbox)
            {
                check.IsChecked = false;
            }
            _isMausalSet = false;
        }
        /// <summary>
        /// One profile entry: its Type doubles as the checkbox Tag, and the instance becomes that
        /// checkbox's DataContext.
        /// </summary>
        public class GameRecommendParam
        {
            public GameRecommendParam(int type,string text,System.Windows.Media.SolidColorBrush bdBrush,System.Windows.Media.SolidColorBrush textBrush)
            {
                Type = type;
                Text = text;
                BdBrush = bdBrush;
                TextBrush = textBrush;
            }
            public int Type { get; set; }
            public string Text { get; set; }
            public System.Windows.Media.SolidColorBrush BdBrush { get; set; }
            public System.Windows.Media.SolidColorBrush TextBrush { get; set; }
        }
    }
}
