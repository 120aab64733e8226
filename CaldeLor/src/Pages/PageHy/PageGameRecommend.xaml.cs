/*
 * Shows a group of game-profile checkboxes, split into a basic and an advanced panel, and reports
 * the selected profile to the owning stroke page. Loading the page calls ThemeChanged, which
 * rebuilds every checkbox through AddCheckBoxParam, and it subscribes to global theme and language
 * events that rebuild them again; unloading removes those subscriptions. CheckBox_Checked makes
 * the boxes act as a single-choice group across both panels by unticking every other box.
 * CheckBox_UnChecked falls back to the Default profile when nothing is left ticked or when
 * ClearCheckInfo has set _isMausalSet.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using UiLibrary;

namespace CaldeLor.Pages.PageHy
{
	public partial class PageGameRecommend : Page
    {
        /// <summary>
        /// Describes one checkbox: Type is its numeric profile id, compared with _profileType cast
        /// to int and stored in the checkbox Tag, and the object is used as that checkbox's
        /// DataContext.
        /// </summary>
        public class GameRecommendParam
        {
            public GameRecommendParam(int type,string text,SolidColorBrush bdBrush,SolidColorBrush textBrush)
            {
                this.Type = type;
                this.Text = text;
                this.BdBrush = bdBrush;
                this.TextBrush = textBrush;
            }

            public int Type { get; set; }
            public string Text { get; set; }
            public SolidColorBrush BdBrush { get; set; }
            public SolidColorBrush TextBrush { get; set; }
        }

        private BelteTor.DeviceBase _device;
        private PageStrokeHy _pageStrokeHy;
        private PageStrokeHyOHID _pageStrokeHyOHID;
        /// <summary>
        /// The selected profile; AddCheckBoxParam reads it to restore the tick, and the checkbox
        /// handlers overwrite it.
        /// </summary>
        private BelteTor.ProfileType _profileType;
        private List<GameRecommendParam> _basicGameProfiles;
        private List<GameRecommendParam> _advancedGameProfiles;
        private List<CheckBox> _basicCheckbox;
        private List<CheckBox> _advancedCheckbox;
        /// <summary>
        /// Set only inside ClearCheckInfo so that the Unchecked handler resets to Default even if
        /// some box still counts as checked.
        /// </summary>
        private bool _isMausalSet;
        public PageGameRecommend()
        {
            InitializeComponent();
            InitPage();
            this.Loaded += new RoutedEventHandler(PageGameRecommend_Loaded);
            this.Unloaded += new RoutedEventHandler(PageGameRecommend_Unloaded);
        }
        /// <summary>
        /// Only one of the two owner references is set, chosen by the runtime type of o; if o is
        /// neither page type, selection changes update _profileType but notify no owner.
        /// </summary>
        public PageGameRecommend(BelteTor.DeviceBase device, BelteTor.ProfileType type, Object o)
        {
            InitializeComponent();
            this._device = device;
            if (o is PageStrokeHy)
            {
                _pageStrokeHy = o as PageStrokeHy;
            }
            else if (o is PageStrokeHyOHID)
            {
                _pageStrokeHyOHID = o as PageStrokeHyOHID;
            }
            this._profileType = type;
            InitPage();
            this.Loaded += new RoutedEventHandler(PageGameRecommend_Loaded);
            this.Unloaded += new RoutedEventHandler(PageGameRecommend_Unloaded);
        }
        private void PageGameRecommend_Loaded(object sender, RoutedEventArgs e)
        {
            ThemeChanged();
            // Subscribed on every Loaded and removed on Unloaded, so reloading the page does not
            // stack handlers.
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
        /// Rebuilds both lists and all checkboxes from scratch, so it also picks up new label text
        /// after a language change; old boxes are dropped from the panels and the lists.
        /// </summary>
        public void AddCheckBoxParam(ThemeColorIndex theme)
        {
            // Black theme gives a white border and text brush, any other theme a grey of RGB
            // 192,192,192.
            SolidColorBrush borderBrush = new SolidColorBrush();
            if (theme == ThemeColorIndex.Black)
            {
                borderBrush = new SolidColorBrush(Colors.White);
            }
            else
            {
                borderBrush = new SolidColorBrush(Color.FromRgb(192, 192, 192));
            }
            _basicGameProfiles = new List<GameRecommendParam>();
            _basicGameProfiles.Add(new GameRecommendParam(1,LangLibrary.Language.GetText(LangLibrary.LangKey.RecommendGrapichName),borderBrush,borderBrush));
            _basicGameProfiles.Add(new GameRecommendParam(2, LangLibrary.Language.GetText(LangLibrary.LangKey.RecommendMMO), borderBrush, borderBrush));
            _advancedGameProfiles = new List<GameRecommendParam>();
            _advancedGameProfiles.Add(new GameRecommendParam(3, LangLibrary.Language.GetText(LangLibrary.LangKey.RecommendGrapichName), borderBrush, borderBrush));
            _advancedGameProfiles.Add(new GameRecommendParam(4, LangLibrary.Language.GetText(LangLibrary.LangKey.RecommendMMO), borderBrush, borderBrush));
            _advancedGameProfiles.Add(new GameRecommendParam(5, LangLibrary.Language.GetText(LangLibrary.LangKey.RecommendMBAO), borderBrush, borderBrush));
            _advancedGameProfiles.Add(new GameRecommendParam(6, LangLibrary.Language.GetText(LangLibrary.LangKey.RecommendFPS), borderBrush, borderBrush));

            wpBasic.Children.Clear();
            wpAdvence.Children.Clear();
            _basicCheckbox = new List<CheckBox>();
            _advancedCheckbox = new List<CheckBox>();

            foreach (var type in _basicGameProfiles)
            {
                CheckBox cb = new CheckBox();
                cb.Style = (Style)this.FindResource("GameRecommendCheckBoxStyle");
                cb.Tag = type.Type;
                cb.DataContext = type;
                // Restores the current selection, e.g. a _profileType of 2 ticks the basic box
                // tagged 2; the handlers are attached only afterwards, so this tick fires no
                // Checked event and calls no owner.
                if ((int)_profileType == type.Type)
                {
                    cb.IsChecked = true;
                }
                cb.Checked += CheckBox_Checked;
                cb.Unchecked += CheckBox_UnChecked;
                _basicCheckbox.Add(cb);
                wpBasic.Children.Add(cb);
            }

            foreach (var type in _advancedGameProfiles)
            {
                CheckBox cb = new CheckBox();
                cb.Style = (Style)this.FindResource("GameRecommendCheckBoxStyle");
                cb.Tag = type.Type;
                if ((int)_profileType == type.Type)
                {
                    cb.IsChecked = true;
                }
                cb.Checked += CheckBox_Checked;
                cb.Unchecked += CheckBox_UnChecked;
                cb.DataContext = type;
                _advancedCheckbox.Add(cb);
                wpAdvence.Children.Add(cb);
            }
           
        }

        /// <summary>
        /// Tag holds the int profile id, which is cast to ProfileType for the owner page and for
        /// _profileType.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            if (cb != null)
            {
                bool b = cb.IsFocused;
            }

            if (_pageStrokeHy != null)
            {
                _pageStrokeHy.SetGameProfileView((BelteTor.ProfileType)cb.Tag);
            }
            if (_pageStrokeHyOHID != null)
            {
                _pageStrokeHyOHID.SetGameProfileView((BelteTor.ProfileType)cb.Tag);
            }
            _profileType = (BelteTor.ProfileType)cb.Tag;
            // Unticking the other boxes fires CheckBox_UnChecked for each one, but that handler
            // still counts the box just ticked, so it does not reset to Default.
            foreach (var t in _basicCheckbox)
            {
                if ((int)t.Tag != (int)cb.Tag)
                {
                    t.IsChecked = false;
                }
            }
            foreach (var t in _advancedCheckbox)
            {
                if ((int)t.Tag != (int)cb.Tag)
                {
                    t.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Counts ticked boxes in both panels after a box loses its tick; e.g. switching from box 1
        /// to box 3 leaves a count of 1 and changes nothing, while unticking the only ticked box
        /// leaves 0 and selects Default.
        /// </summary>
        private void CheckBox_UnChecked(object sender, RoutedEventArgs e)
        {
            int num = 0;
            foreach (var t in _basicCheckbox)
            {
                if (t.IsChecked == true)
                {
                    num++;
                }
            }
            foreach (var t in _advancedCheckbox)
            {
                if (t.IsChecked == true)
                {
                    num++;
                }
            }

            // The flag is cleared in the same step, so during ClearCheckInfo only the first
            // Unchecked event performs the reset.
            if (num == 0 || _isMausalSet == true)
            {
                _isMausalSet = false;
                _profileType = BelteTor.ProfileType.Default;
                if (_pageStrokeHy != null)
                {
                    _pageStrokeHy.SetGameProfileView(BelteTor.ProfileType.Default);
                }
                if (_pageStrokeHyOHID != null)
                {
                    _pageStrokeHyOHID.SetGameProfileView(BelteTor.ProfileType.Default);
                }
            }

        }

        /// <summary>
        /// Called on Loaded and whenever the global theme changes; it rebuilds the checkboxes with
        /// the new border colour before setting the panel titles' text colour.
        /// </summary>
        public void ThemeChanged()
        {
            AddCheckBoxParam(Global.theme.Mode);

            Brush brush;
            if (Global.theme.Mode == ThemeColorIndex.Black)
            {
                brush = tbkAdvancedVersion.Foreground = tbkBasicVersion.Foreground = new SolidColorBrush(Colors.White);
            }
            else
            {
                brush = tbkAdvancedVersion.Foreground = tbkBasicVersion.Foreground = new SolidColorBrush(Colors.White);
            }

            
        }

        /// <summary>
        /// Only the checkbox labels depend on the language here, so a rebuild with the current
        /// theme is enough.
        /// </summary>
        public void LanguageChanged()
        {
            AddCheckBoxParam(Global.theme.Mode);
        }

        /// <summary>
        /// Unticks every box across both panels, so the page and its owner end up on the Default
        /// profile when at least one box was ticked.
        /// </summary>
        public void ClearCheckInfo()
        {
            // The flag is consumed by an Unchecked event. If no box was ticked, none fires, so the
            // flag is dropped once the boxes are cleared.
            _isMausalSet = true;
            foreach (var t in _basicCheckbox)
            {
               
                t.IsChecked = false;
                    
            }
            foreach (var t in _advancedCheckbox)
            {

                t.IsChecked = false;

            }
            _isMausalSet = false;
        }
    }
}
