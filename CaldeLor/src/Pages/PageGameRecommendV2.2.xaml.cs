/*
 * Builds two groups of game-profile check boxes (basic and advanced), keeps at most one of them
 * checked, and sends the chosen ProfileType to whichever parent stroke page the constructor
 * received. The boxes are rebuilt from scratch on Loaded and on every global theme or language
 * change, and each rebuild pre-checks the box whose type number matches _profileType. Checking a
 * box forwards its type to the parent and unchecks every other box. Unchecking resets the parent
 * to Default when no box is left checked, or while ClearCheckInfo is running. The global event
 * handlers are added on Loaded and removed on Unloaded.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using UiLibrary;
using LangLibrary;
using BelteTor;
using UtilityLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageGameRecommendV2.xaml 的交互逻辑
    /// </summary>
    public partial class PageGameRecommendV2 : Page
    {
        private DeviceBase _device;
        /// <summary>
        /// At most one of the two parent pages is non-null, chosen by the runtime type of the
        /// object given to the constructor, and every call to either one is guarded by a null
        /// check.
        /// </summary>
        private PageStrokeHy _pageStrokeHy;
        private PageStrokeHyOHIDV2 _pageStrokeHyOHID;
        /// <summary>
        /// Current selection, compared with each box's int Type during a rebuild by casting that
        /// int to ProfileType, so it survives the rebuilds triggered by theme or language changes.
        /// </summary>
        private ProfileType _profileType;

        /// <summary>
        /// Basic entries use type numbers 1 and 2 and advanced entries use 3 to 6; both lists are
        /// replaced on every AddCheckBoxParam call.
        /// </summary>
        private List<GameRecommendParam> _basicGameProfiles;
        private List<GameRecommendParam> _advancedGameProfiles;
        //----------------------------------------------------------
        private List<CheckBox> _basicCheckbox;
        /// <summary>
        /// Hold the same boxes that are placed in wpBasic and wpAdvence, so the handlers can walk
        /// them; both stay null until AddCheckBoxParam first runs from Loaded.
        /// </summary>
        private List<CheckBox> _advancedCheckbox;
        /// <summary>
        /// Set by ClearCheckInfo so that the next uncheck resets the parent view to Default even
        /// while other boxes are still checked. It is cleared by the first uncheck event that sees
        /// it, and at the end of ClearCheckInfo if no box was checked.
        /// </summary>
        private bool _isMausalSet = false;
        //----------------------------------------------------------
        public PageGameRecommendV2()
        {
            // Leaves the device and both parent pages null, so check box changes here update only
            // _profileType.
            InitializeComponent();
            InitPage();
            this.Loaded += PageGameRecommend_Loaded;
            this.Unloaded += PageGameRecommend_Unloaded;
        }

        /// <summary>
        /// If o is neither parent page type, the page still works, but no parent is told about
        /// profile changes.
        /// </summary>
        public PageGameRecommendV2(DeviceBase device, ProfileType type, object o)
        {
            InitializeComponent();
            _device = device;
            if (o is PageStrokeHy)
            {
                _pageStrokeHy = o as PageStrokeHy;
            }
            else if(o is PageStrokeHyOHIDV2)
            {
                _pageStrokeHyOHID = o as PageStrokeHyOHIDV2 ;
            }
            _profileType = type;
            InitPage();
            this.Loaded += PageGameRecommend_Loaded;
            this.Unloaded += PageGameRecommend_Unloaded;
        }

        private void PageGameRecommend_Loaded(object sender, RoutedEventArgs e)
        {
            // This first ThemeChanged call is what creates the check boxes, since InitPage is
            // empty.
            ThemeChanged();
            Global.ThemeChanged += ThemeChanged;
            Global.LanguageChanged += LanguageChanged;
        }

        private void PageGameRecommend_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaching here stops a page that has left the visual tree from rebuilding its boxes
            // on later global events.
            Global.ThemeChanged -= ThemeChanged;
            Global.LanguageChanged -= LanguageChanged;
        }

        public void InitPage()
        {
        }

        /// <summary>
        /// Data context for one check box; its Type also becomes the box's Tag and is cast to
        /// ProfileType by the handlers.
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
            public int Type { get;set; }
            public string Text { get; set; }
            public SolidColorBrush BdBrush { get; set; }
            public SolidColorBrush TextBrush { get; set; }
        }

        /// <summary>
        /// Theme value 0 gets a white brush and any other value a light grey one (192,192,192); the
        /// same brush serves as both border and text brush for all six entries.
        /// </summary>
        public void AddCheckBoxParam(ThemeColorIndex theme)
        {
            SolidColorBrush scb = new SolidColorBrush();
            if (theme == 0)
            {
                scb = new SolidColorBrush(Colors.White);
            }
            else
            {
                scb = new SolidColorBrush(Color.FromRgb(192, 192, 192));
            }
            _basicGameProfiles = new List<GameRecommendParam>();
            // LifeQuality and MouseMove appear in both groups under different type numbers, for
            // example LifeQuality is 1 in basic and 3 in advanced.
            _basicGameProfiles.Add(new GameRecommendParam(1, Language.GetText(LangKey.LifeQuality), scb, scb));
            _basicGameProfiles.Add(new GameRecommendParam(2, Language.GetText(LangKey.MouseMove), scb, scb));

            _advancedGameProfiles = new List<GameRecommendParam>();
            _advancedGameProfiles.Add(new GameRecommendParam(3, Language.GetText(LangKey.LifeQuality), scb, scb));
            _advancedGameProfiles.Add(new GameRecommendParam(4, Language.GetText(LangKey.MouseMove), scb, scb));
            _advancedGameProfiles.Add(new GameRecommendParam(5, Language.GetText(LangKey.NewFPS), scb, scb));
            _advancedGameProfiles.Add(new GameRecommendParam(6, Language.GetText(LangKey.Casual), scb, scb));

           
            // Old boxes are removed first so that a rebuild replaces them instead of adding
            // duplicates.
            wpBasic.Children.Clear();
            wpAdvence.Children.Clear();

            _basicCheckbox = new List<CheckBox>();
            _advancedCheckbox = new List<CheckBox>();
            foreach (GameRecommendParam param in _basicGameProfiles)
            {
                CheckBox cb = new CheckBox();
                cb.Style = (Style)this.FindResource("GameRecommendCheckBoxStyle");
                cb.Tag = param.Type;
                cb.DataContext = param;
                // IsChecked is set before the handlers are attached, so pre-checking the current
                // profile does not call CheckBox_Checked or notify the parent again.
                if (_profileType == (ProfileType)param.Type)
                {
                    cb.IsChecked = true;
                }
                cb.Checked += CheckBox_Checked;
                cb.Unchecked += CheckBox_UnChecked;
                _basicCheckbox.Add(cb);
                wpBasic.Children.Add(cb);
            }
           
            // Same as the basic loop, except DataContext is assigned after the handlers.
            foreach (GameRecommendParam param in _advancedGameProfiles)
            {
                CheckBox cb = new CheckBox();
                cb.Style = (Style)this.FindResource("GameRecommendCheckBoxStyle");
                cb.Tag = param.Type;
                if (_profileType == (ProfileType)param.Type)
                {
                    cb.IsChecked = true;
                }
                cb.Checked += CheckBox_Checked;
                cb.Unchecked += CheckBox_UnChecked;
                cb.DataContext = param;
                _advancedCheckbox.Add(cb);
                wpAdvence.Children.Add(cb);
            }
        }


        /// <summary>
        /// 选中按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // The parent is updated first, then the other boxes are unchecked; each of those
            // unchecks runs CheckBox_UnChecked synchronously, which by then counts this box as
            // checked and so leaves the new profile in place.
            CheckBox cb = sender as CheckBox;
            if (_pageStrokeHy != null)
            {
                _pageStrokeHy.SetGameProfileView((ProfileType)(cb.Tag));
            }
            if(_pageStrokeHyOHID != null)
            {
                _pageStrokeHyOHID.SetGameProfileView((ProfileType)cb.Tag);
            }
            _profileType = (ProfileType)cb.Tag;
            foreach(CheckBox basicCb in _basicCheckbox)
            {
                // Comparing type numbers keeps the sender itself checked while every box with
                // another type is cleared.
                if((int)basicCb.Tag != (int)cb.Tag)
                {
                    basicCb.IsChecked = false;
                }
            }
            foreach (CheckBox advancedCb in _advancedCheckbox)
            {
                if ((int)advancedCb.Tag != (int)cb.Tag)
                {
                    advancedCb.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// 取消选中按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_UnChecked(object sender, RoutedEventArgs e)
        {
            // Counts the boxes that are still checked after the change, across both groups.
            int num = 0;
            foreach (CheckBox basicCb in _basicCheckbox)
            {
                if (basicCb.IsChecked.Value ==  true)
                {
                    num++;
                }
            }
            foreach (CheckBox advancedCb in _advancedCheckbox)
            {
                if (advancedCb.IsChecked.Value == true)
                {
                    num++;
                }
            }
            // For example, checking box 4 while box 1 is checked unchecks box 1, the count is 1,
            // and nothing is reset; unchecking box 4 alone gives a count of 0, and the profile
            // becomes Default.
            if (num == 0 || _isMausalSet)
            {
                _isMausalSet = false;
                _profileType = ProfileType.Default;
                if (_pageStrokeHy != null)
                {
                    _pageStrokeHy.SetGameProfileView(ProfileType.Default);
                }
                if (_pageStrokeHyOHID != null)
                {
                    _pageStrokeHyOHID.SetGameProfileView(ProfileType.Default);
                }
            }
        }

        public void ThemeChanged()
        {
            // Rebuilding with the new theme brushes keeps the selection, because the pre-check
            // reads _profileType.
            AddCheckBoxParam(Global.theme.Mode);
        }

        public void LanguageChanged()
        {
            // Rebuilding picks up label text in the new language, with the same selection kept.
            AddCheckBoxParam(Global.theme.Mode);
        }

        public void ClearCheckInfo()
        {
            _isMausalSet = true;
            // Only boxes that were checked raise Unchecked here, and the first of those clears the
            // flag inside CheckBox_UnChecked.
            foreach (CheckBox basicCb in _basicCheckbox)
            {
               
                    basicCb.IsChecked = false;
                
            }
            foreach (CheckBox advancedCb in _advancedCheckbox)
            {
                
                    advancedCb.IsChecked = false;
                
            }
            _isMausalSet = false;
        }
    }
}
