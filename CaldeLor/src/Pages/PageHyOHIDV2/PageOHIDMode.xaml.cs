/*
 * Shows the keyboard's three operating modes as selectable labels, keeping the highlighted label,
 * its tip panel and an embedded game-profile page in step with the device mode. The constructor
 * pairs labels with tip panels and subscribes to language changes. Loaded reads the current mode
 * from the device and subscribes to keyboard mode changes, and Unloaded drops those subscriptions
 * again. Every assignment to CurrentMode, from Loaded or from a KbModeChanged notification, runs
 * SetModeModuleUI, which restyles the labels and rebuilds or hides the profile frame, while the
 * mouse handlers move one shared tip label under the hovered mode label.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CaldeLor.Pages.PageHyOHIDV2
{
    /// <summary>
    /// PageOHIDMode.xaml 的交互逻辑
    /// </summary>
    public partial class PageOHIDMode : Page
    {
        /// <summary>
        /// Values follow the raw device mode numbers 0, 1 and 2, because integers from DeviceMode
        /// and KbModeChanged are cast straight to this enum.
        /// </summary>
        public enum ModeIndex
        {
            Standard,
            EsportMode,
            TurboMode
        }
        private BelteTor.DeviceBase _device;
        private PageStrokeHyOHIDV2 _pageStrokeHyOHIDV2;
        private ModeIndex _currentMode = ModeIndex.Standard;
        private Label[] _labels;
        private StackPanel[] _stackPanels;
        private PageGameRecommendV2 _gameProfilePage;
        /// <summary>
        /// Vertical offset of lbModeTips used by the mouse handlers; LanguageChanged sets it to -9
        /// for English and 6 for any other language.
        /// </summary>
        private short _marginTipsVer = -9;
        #region .. 初始化
        public PageOHIDMode(BelteTor.DeviceBase device, PageStrokeHyOHIDV2 pageStrokeHy)
        {
            InitializeComponent();
            this.Loaded += PageOHIDMode_Loaded;
            this.Unloaded += PageOHIDMode_Unloaded;
            // Loaded removes this subscription before adding its own, so Unloaded detaches the
            // handler completely.
            Global.LanguageChanged += LanguageChanged;
            this._pageStrokeHyOHIDV2 = pageStrokeHy;
            this._device = device;
            this.InitPage();
        }
        private void PageOHIDMode_Loaded(object sender, RoutedEventArgs e)
        {
            this.LanguageChanged();
            Global.KbModeChanged += KeyboardModeChanged;
            Global.LanguageChanged -= LanguageChanged;
            Global.LanguageChanged += LanguageChanged;
            BelteTor.HyOHIDDevice device = this._device as BelteTor.HyOHIDDevice;
            // Requires the device to be a HyOHIDDevice; assigning CurrentMode here redraws the
            // mode UI from the device's stored mode on every load.
            this.CurrentMode = (ModeIndex)device.DeviceMode;
            this.lbModeTips.Visibility = System.Windows.Visibility.Hidden;
        }

        private void PageOHIDMode_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.KbModeChanged -= KeyboardModeChanged;
            Global.LanguageChanged -= LanguageChanged;
        }
        public void LanguageChanged()
        {
            if (LangLibrary.Language.LangId == LangLibrary.LanguageIndex.English)
            {
                // English gets a 25-pixel tip row, size 14 tip text and a -9 offset; other
                // languages get a 40-pixel row, size 12 text and a 6 offset.
                this.gdMain.RowDefinitions[1].Height = new GridLength(25);
                this.lbModeTips.FontSize = 14;
                this._marginTipsVer = -9;
            }
            else
            {
                this.gdMain.RowDefinitions[1].Height = new GridLength(40);
                this.lbModeTips.FontSize = 12;
                this._marginTipsVer = 6;
            }
        }
        public void InitPage()
        {
            this._labels = new Label[] { this.lbMode1, this.lbMode2, this.lbMode3 };
            // Paired by position with _labels in SetLabelUI, so this order decides each label's
            // tip panel: 0 is lbMode1 with stpMode3Tips, 1 is lbMode2 with stpMode1Tips, and 2 is
            // lbMode3 with stpMode2Tips.
            this._stackPanels = new StackPanel[] { this.stpMode3Tips, this.stpMode1Tips, this.stpMode2Tips };
        }
        #endregion

        public ModeIndex CurrentMode
        {
            get
            {
                return this._currentMode;
            }
            set
            {
                // The old value is not compared, so assigning the same mode again still rebuilds
                // the labels and the profile page.
                this._currentMode = value;
                this.SetModeModuleUI(value);
            }
        }
        public void SetModeModuleUI(ModeIndex mode)
        {
            // Standard and TurboMode both navigate the frame to a newly built PageGameRecommendV2
            // for the keyboard's current GmType, which needs the device to be a HyOHIDKeyboard.
            // EsportMode only hides the frame and leaves _gameProfilePage on the last page. Values
            // outside the three cases change nothing.
            switch (mode)
            {
                case ModeIndex.Standard: //标准模式
                    // Mode index and label position differ: Standard highlights position 1,
                    // EsportMode position 2 and TurboMode position 0.
                    this.SetLabelUI(this._labels, 1);
                    this.frameGameProfile.Visibility = Visibility.Visible;

                    PageGameRecommendV2 pageGameRecommendV2 = new PageGameRecommendV2(this._device,  ((BelteTor.HyOHIDKeyboard)this._device).HyTravelProfileParam.GmType, this._pageStrokeHyOHIDV2);
                    pageGameRecommendV2.ShowsNavigationUI = false;
                    this.frameGameProfile.Navigate(pageGameRecommendV2);
                    _gameProfilePage = pageGameRecommendV2;
                    break;
                case ModeIndex.EsportMode: //竞技模式
                    this.SetLabelUI(this._labels, 2);
                    this.frameGameProfile.Visibility = Visibility.Hidden;
                    break;
                case ModeIndex.TurboMode: //极速模式
                    this.SetLabelUI(this._labels, 0);
                    this.frameGameProfile.Visibility = Visibility.Visible;
                    PageGameRecommendV2 pageGameRecommend = new PageGameRecommendV2(this._device,  ((BelteTor.HyOHIDKeyboard)this._device).HyTravelProfileParam.GmType, this._pageStrokeHyOHIDV2);
                    pageGameRecommend.ShowsNavigationUI = false;
                    this.frameGameProfile.Navigate(pageGameRecommend);
                    _gameProfilePage = pageGameRecommend;
                    break;
            }
        }
        /// <summary>
        /// Highlights labels[index] with the inverted theme colors and shows its tip panel, and
        /// resets each other label to the mode-label colors and hides its panel.
        /// SetResourceReference keeps the colors bound to the theme resources, so a theme switch
        /// recolors the labels without calling this again. An index outside the array leaves every
        /// label unselected, and _stackPanels must be at least as long as labels.
        /// </summary>
        public void SetLabelUI(Label[] labels, int index)
        {
            for (int i = 0; i < labels.Length; i++)
            {
                Label label = labels[i];
                if (i == index)
                {
                    label.SetResourceReference(Label.ForegroundProperty, "Theme.Color.Foreground.Reverse");
                    label.SetResourceReference(Label.BackgroundProperty, "Theme.Color.Foreground");
                    label.SetResourceReference(Label.BorderBrushProperty, "Theme.Color.Foreground");
                    this._stackPanels[i].Visibility = Visibility.Visible;
                }
                else
                {
                    label.SetResourceReference(Label.ForegroundProperty, "Theme.Color.ModeLabel.Foreground");
                    label.SetResourceReference(Label.BackgroundProperty, "Theme.Color.ModeLabel.Background");
                    label.SetResourceReference(Label.BorderBrushProperty, "Theme.Color.ModeLabel.Background");
                    this._stackPanels[i].Visibility = Visibility.Hidden;
                }
            }
        }
        public void KeyboardModeChanged(int index)
        {
            this.CurrentMode = (ModeIndex)index;
        }

        private void lbMode_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Label label = sender as Label;
            this.lbModeTips.Visibility = Visibility.Visible;
            // The label's Tag must parse as an integer and picks the tip's left margin: 0, 60 or
            // 125 for tags 0, 1 and 2, with the language-dependent top offset. Any other tag shows
            // the tip at its previous position.
            if (int.Parse(label.Tag.ToString()) == 0)
            {
                this.lbModeTips.Margin = new Thickness(0, this._marginTipsVer, 0, 0);
            }
            else if (int.Parse(label.Tag.ToString()) == 1)
            {
                this.lbModeTips.Margin = new Thickness(60, this._marginTipsVer, 0, 0);
            }
            else if (int.Parse(label.Tag.ToString()) == 2)
            {
                this.lbModeTips.Margin = new Thickness(125, this._marginTipsVer, 0, 0);
            }
        }

        private void lbMode_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Label label = sender as Label;
            this.lbModeTips.Visibility = Visibility.Visible;
            // Repeats the hover placement, so a click also shows and positions the tip.
            if (int.Parse(label.Tag.ToString()) == 0)
            {
                this.lbModeTips.Margin = new Thickness(0, this._marginTipsVer, 0, 0);
            }
            else if (int.Parse(label.Tag.ToString()) == 1)
            {
                this.lbModeTips.Margin = new Thickness(60, this._marginTipsVer, 0, 0);
            }
            else if (int.Parse(label.Tag.ToString()) == 2)
            {
                this.lbModeTips.Margin = new Thickness(125, this._marginTipsVer, 0, 0);
            }
        }

        private void lbMode_MouseLeave(object sender, MouseEventArgs e)
        {
            this.lbModeTips.Visibility = Visibility.Hidden;
        }
    }
}
