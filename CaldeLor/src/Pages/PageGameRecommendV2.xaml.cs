/*
 * Shows the game preset profiles as two groups of check boxes, basic and advanced, and keeps at
 * most one box checked across both groups. The boxes are built on load and rebuilt on every theme
 * or language change, with the current profile checked again. Checking a box passes its profile to
 * whichever owner page the constructor received. Unchecking the last checked box, or the first
 * uncheck after ClearCheckInfo, passes ProfileType.Reset instead. The owner page and the selected
 * profile are the state that all handlers share.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using UiLibrary;
using BelteTor;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageGameRecommendV2.xaml 的交互逻辑
    /// </summary>
    public partial class PageGameRecommendV2 : Page
    {
        /// <summary>
        /// Display data for one profile box, set as the box's DataContext so its style can bind to
        /// it. Type holds the ProfileType as an int so it can be compared with the box Tag.
        /// </summary>
        public class GameRecommendParam
        {
            public GameRecommendParam(int type,string text,SolidColorBrush bdBrush,SolidColorBrush textBrush)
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

        #region  Para
        DeviceBase _device;
        /// <summary>
        /// At most one of the two owner pages is set, chosen by the runtime type of the
        /// constructor's last argument. The handlers call whichever one is not null; with neither
        /// set, the page only tracks its own selection.
        /// </summary>
        PageStrokeHy _pageStrokeHy;
        PageStrokeHyOHIDV2 _pageStrokeHyOHID;
        /// <summary>
        /// The profile that is checked again whenever the boxes are rebuilt. Every check updates
        /// it, so a selection survives theme and language changes.
        /// </summary>
        private ProfileType _profileType;
        private List<GameRecommendParam> _basicGameProfiles;
        private List<GameRecommendParam> _advancedGameProfiles;
        private List<CheckBox> _basicCheckbox;
        private List<CheckBox> _advancedCheckbox;
        /// <summary>
        /// Set by ClearCheckInfo so the next uncheck forwards Reset even while other boxes are
        /// still checked. It is cleared as soon as it has been used.
        /// </summary>
        private bool _isMausalSet;
        #endregion

        #region 构造
        public PageGameRecommendV2()
        {
            InitializeComponent();
            InitPage();
            this.Loaded += new RoutedEventHandler(PageGameRecommend_Loaded);
            this.Unloaded += new RoutedEventHandler(PageGameRecommend_Unloaded);
        }

        public PageGameRecommendV2(DeviceBase device, ProfileType type, object o)
        {
            InitializeComponent();
            _device = device;
            if (o is PageStrokeHy)
            {
                _pageStrokeHy = o as PageStrokeHy;
            }
            else if (o is PageStrokeHyOHIDV2)
            {
                _pageStrokeHyOHID = o as PageStrokeHyOHIDV2;
            }
            _profileType = type;
            InitPage();
            this.Loaded += new RoutedEventHandler(PageGameRecommend_Loaded);
            this.Unloaded += new RoutedEventHandler(PageGameRecommend_Unloaded);
        }
        #endregion
        #region 事件
        /// <summary>
        /// InitPage is empty, so the check boxes exist only after this first call to ThemeChanged.
        /// Subscribing here and unsubscribing on Unloaded stops the global events from rebuilding a
        /// page that is not shown.
        /// </summary>
        private void PageGameRecommend_Loaded(object sender, RoutedEventArgs e)
        {
            ThemeChanged();
            Global.ThemeChanged += new Global.ThemeChangedEvent(ThemeChanged);
            Global.LanguageChanged += new Global.LanguageSelectChangedEvent(LanguageChanged);
        }
        private void PageGameRecommend_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removing works with a new delegate because delegates to the same method on the same
            // instance compare equal.
            Global.ThemeChanged -= new Global.ThemeChangedEvent(ThemeChanged);
            Global.LanguageChanged -= new Global.LanguageSelectChangedEvent(LanguageChanged);
        }
        #endregion
        #region 方法
        public void InitPage()
        {

        }
        /// <summary>
        /// Rebuilds both lists from scratch, so the labels are read again in the current language,
        /// and Children.Clear drops the old boxes. The brush is white for the BlackINK theme and
        /// light grey otherwise, and it serves as both border and text colour.
        /// </summary>
        public void AddCheckBoxParam(ThemeColorIndex theme)
        {
            SolidColorBrush brush = new SolidColorBrush();
            if (theme == ThemeColorIndex.BlackINK)
            {
                brush = new SolidColorBrush(Colors.White);
            }
            else
            {
                brush = new SolidColorBrush(Color.FromRgb(192, 192, 192));
            }
            _basicGameProfiles = new List<GameRecommendParam>();
            _basicGameProfiles.Add(new GameRecommendParam(
                (int)ProfileType.ProfileFPS,
                LangLibrary.Language.GetText(LangLibrary.LangKey.hy_profile_fps),
                brush, brush));
            _basicGameProfiles.Add(new GameRecommendParam(
                (int)ProfileType.ProfileMOBA,
                LangLibrary.Language.GetText(LangLibrary.LangKey.hy_profile_moba),
                brush, brush));

            _advancedGameProfiles = new List<GameRecommendParam>();
            _advancedGameProfiles.Add(new GameRecommendParam(
                (int)ProfileType.ProfileFPS_Poke,
                LangLibrary.Language.GetText(LangLibrary.LangKey.hy_profile_fps),
                brush, brush));
            _advancedGameProfiles.Add(new GameRecommendParam(
                (int)ProfileType.ProfileMOBA_Cast,
                LangLibrary.Language.GetText(LangLibrary.LangKey.hy_profile_moba),
                brush, brush));
            _advancedGameProfiles.Add(new GameRecommendParam(
                (int)ProfileType.ProfileMOBA_Dual,
                LangLibrary.Language.GetText(LangLibrary.LangKey.hy_profile_moba_dual),
                brush, brush));
            _advancedGameProfiles.Add(new GameRecommendParam(
                (int)ProfileType.ProfileMMO_APEX,
                LangLibrary.Language.GetText(LangLibrary.LangKey.hy_profile_mmo_apex),
                brush, brush));

            wpBasic.Children.Clear();
            wpAdvence.Children.Clear();
            _basicCheckbox = new List<CheckBox>();
            _advancedCheckbox = new List<CheckBox>();
            foreach (var param in _basicGameProfiles)
            {
                CheckBox checkBox = new CheckBox();
                // FindResource throws when the style key is not found in the page's resource
                // lookup.
                checkBox.Style = (Style)this.FindResource("GameRecommendCheckBoxStyle");
                checkBox.Tag = param.Type;
                checkBox.DataContext = param;
                // IsChecked is set before the handlers are attached, so checking the current
                // profile again does not call back into the owner page.
                if ((int)_profileType == param.Type)
                {
                    checkBox.IsChecked = true;
                }
                checkBox.Checked += new RoutedEventHandler(CheckBox_Checked);
                checkBox.Unchecked += new RoutedEventHandler(CheckBox_UnChecked);
                _basicCheckbox.Add(checkBox);
                wpBasic.Children.Add(checkBox);
            }

            foreach (var param in _advancedGameProfiles)
            {
                CheckBox checkBox = new CheckBox();
                checkBox.Style = (Style)this.FindResource("GameRecommendCheckBoxStyle");
                checkBox.Tag = param.Type;
                // The order matches the basic loop: the box is checked before the handlers are
                // attached. Setting DataContext later here makes no difference to the handlers.
                if ((int)_profileType == param.Type)
                {
                    checkBox.IsChecked = true;
                }
                checkBox.Checked += new RoutedEventHandler(CheckBox_Checked);
                checkBox.Unchecked += new RoutedEventHandler(CheckBox_UnChecked);
                checkBox.DataContext = param;
                _advancedCheckbox.Add(checkBox);
                wpAdvence.Children.Add(checkBox);
            }
        }

        /// <summary>
        /// Tells the owner page about the new profile, records it, and then unchecks every other
        /// box in both groups. Each of those unchecks runs CheckBox_UnChecked while this box is
        /// still checked. The count there is therefore at least 1, and no Reset is sent unless
        /// _isMausalSet is true. Example: with FPS checked, checking MOBA_Dual sends MOBA_Dual;
        /// unchecking FPS then counts one box and sends nothing.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;

            if (_pageStrokeHy != null)
            {
                _pageStrokeHy.SetGameProfileView((ProfileType)checkBox.Tag);
            }
            if (_pageStrokeHyOHID != null)
            {
                _pageStrokeHyOHID.SetGameProfileView((ProfileType)checkBox.Tag);
            }
            _profileType = (ProfileType)checkBox.Tag;
            // Tags are compared as ints. Basic FPS and advanced FPS_Poke have different
            // ProfileType values, so they exclude each other like any other pair.
            foreach (var cb in _basicCheckbox)
            {
                if ((int)cb.Tag != (int)checkBox.Tag)
                {
                    cb.IsChecked = false;
                }
            }
            foreach (var cb in _advancedCheckbox)
            {
                if ((int)cb.Tag != (int)checkBox.Tag)
                {
                    cb.IsChecked = false;
                }
            }
        }
        /// <summary>
        /// Counts the boxes still checked in both groups after a box has been unchecked.
        /// </summary>
        private void CheckBox_UnChecked(object sender, RoutedEventArgs e)
        {
            int checkCount = 0;
            foreach (var cb in _basicCheckbox)
            {
                if (cb.IsChecked.Value)
                {
                    checkCount++;
                }
            }
            foreach (var cb in _advancedCheckbox)
            {
                if (cb.IsChecked.Value)
                {
                    checkCount++;
                }
            }
            // Reset goes out when the user unchecks the only checked box (count 0), or on the
            // first uncheck after ClearCheckInfo, which also clears the flag.
            if (checkCount == 0 || _isMausalSet)
            {
                _isMausalSet = false;
                _profileType = ProfileType.Reset;
                if (_pageStrokeHy != null)
                {
                    _pageStrokeHy.SetGameProfileView(ProfileType.Reset);
                }
                if (_pageStrokeHyOHID != null)
                {
                    _pageStrokeHyOHID.SetGameProfileView(ProfileType.Reset);
                }
            }
        }

        #endregion

        #region 主题
        /// <summary>
        /// Theme and language changes both rebuild every box, because the brush depends on the
        /// theme and the labels depend on the language.
        /// </summary>
        public void ThemeChanged()
        {
            AddCheckBoxParam(Global.theme.Mode);
        }
        public void LanguageChanged()
        {
            AddCheckBoxParam(Global.theme.Mode);
        }
        #endregion

        /// <summary>
        /// Clears the selection from outside this page; the flag makes the uncheck of the checked
        /// box send Reset. If no box is checked, no Unchecked event fires, and the flag is cleared
        /// once the boxes have been unchecked. The lists are created on load, so this has to run after the page
        /// has loaded.
        /// </summary>
        public void ClearCheckInfo()
        {
            _isMausalSet = true;
            foreach (var cb in _basicCheckbox)
            {
                cb.IsChecked = false;
            }
            foreach (var cb in _advancedCheckbox)
            {
                cb.IsChecked = false;
            }
            _isMausalSet = false;
        }
    }
}
