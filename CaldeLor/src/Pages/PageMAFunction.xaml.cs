/*
 * Builds a tab strip of radio buttons for the travel functions the connected device supports, and
 * shows the matching sub-page in a frame. InitPage rebuilds the function list from the interfaces
 * the device implements, lays out buttons and separators, and opens the performance page by
 * default. It runs on every Loaded and on each language change. When a button is checked, the
 * cached sub-page for that function is created if needed and shown, and the main travel page is
 * told which function is active.
 */
namespace CaldeLor.Pages
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using BelteTor;
    using LangLibrary;
    /// <summary>
    /// PageMaFunction.xaml 的交互逻辑
    /// </summary>
    public partial class PageMAFunction : PageTravelBase
    {
        /// <summary>
        /// Passed as the parent to the performance, calibration and multi-axis sub-pages.
        /// </summary>
        public PageTravelBase PageTravel;
        /// <summary>
        /// Told through RefreshKeyboard whenever the shown function changes.
        /// </summary>
        public PageMainTravel PageMnTravel;
        private PageTravelPerformance _pageTravelPerformance;
        private PageTravelMultiTriggerPerformance _pageTravelMultiTriggerPerformance;
        private PageCalibration _pageTravelCalibration;
        private PageMultiAxisSetting _pageMultiAxisSetting;
        //默认配置
        private PageGameRecommendAdvance _pageGameRecommendAdvance;
        /// <summary>
        /// Rebuilt on each InitPage. Its order sets the button order, and Performance is always
        /// first.
        /// </summary>
        private List<SelectFunctionIndex> _supportFunc = new List<SelectFunctionIndex>();
        /// <summary>
        /// Stays false until the first InitPage finishes, so FuncButton_Checked ignores any Checked
        /// events raised while the buttons are first being built.
        /// </summary>
        private bool _isMaual=false;
        public PageMAFunction(DeviceBase device, PageTravelBase pageTravel, PageMainTravel pageMainTravel)
        {
            this.InitializeComponent();
            this.Device = device;     
            this.PageTravel = pageTravel;
            this.PageMnTravel = pageMainTravel;
            _isMaual = false;
           
            // Loaded can fire more than once, for example after a frame navigates back. Each time
            // it rebuilds the strip and recreates the default page.
            this.Loaded += PageMAFunction_Loaded;
            this.Unloaded += PageMAFunction_Unloaded;
        }
        private void PageMAFunction_Loaded(object sender, RoutedEventArgs e)
        {
            this.InitPage();
            // Subscribing here and unsubscribing on Unloaded keeps this page from reacting to
            // language changes while it is not shown.
            Global.LanguageChanged += LanguageChanged;
        }
        private void PageMAFunction_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= LanguageChanged;
        }

        /// <summary>
        /// Returns the live list, so callers see it change whenever InitPage runs again.
        /// </summary>
        public override List<SelectFunctionIndex> SupportFunctionList
        {
            get
            {
                return _supportFunc;
            }
        }

        public void InitPage()
        {
            // Both the old buttons and the function list are cleared, so repeated calls never
            // duplicate entries.
            this.spFunc.Children.Clear();
            _supportFunc.Clear();
            _supportFunc.Add(SelectFunctionIndex.Performance);
            if (Device is IMultiAxisAdjust)
            {
                _supportFunc.Add(SelectFunctionIndex.AxialBody);
            }
            if(Device is ITravelCalibration)
            {
                _supportFunc.Add(SelectFunctionIndex.KeyCalibration);
            }
            if (Device is ITravelPreset)
            {
                _supportFunc.Add(SelectFunctionIndex.RecommendCfg);
            }

            // Width starts at zero and grows as buttons and separators are added below. The
            // content is then centred inside the border.
            spFunc.Width = 0;
            spFunc.Height = 34;
            spFunc.HorizontalAlignment = HorizontalAlignment.Center;
            bdFunc.Width = 120;//底部容器应在内容容器外面包多四
            int index = 0;
            foreach (var temp in _supportFunc)
            {
                RadioButton rb = new RadioButton();
                rb.Width = 120;
                rb.Height = 30;
                // FindResource throws if this style cannot be resolved from the page's resource
                // scope.
                rb.Style = (Style)FindResource("RadioButtonTravelStyle");
                if (temp == SelectFunctionIndex.Performance)
                {
                    rb.Width =80;
                    rb.Content = LangLibrary.Language.GetText(LangKey.TravelSetting);
                    // IsChecked is set before the Checked handler is attached, so this does not
                    // trigger navigation.
                    rb.IsChecked = true;
                    // Multi-trigger devices hide the whole strip, so only their performance page
                    // is reachable.
                    if (Device is IMultiTrigger)
                        bdFunc.Visibility = Visibility.Collapsed;
                }
                else if(temp == SelectFunctionIndex.AxialBody)
                {
                    rb.Width = 80;
                    rb.Content = LangLibrary.Language.GetText(LangKey.MultiAxial);
                }
                else if(temp == SelectFunctionIndex.KeyCalibration)
                {
                    rb.Content = LangLibrary.Language.GetText(LangKey.KeyCalibration);
                }
                else if (temp == SelectFunctionIndex.RecommendCfg)
                {
                    // Non-Chinese text for this label needs a wider button, 180 instead of 120.
                    if (LangLibrary.Language.LangId != LanguageIndex.Chinese)
                    {
                        rb.Width = 180;
                    }
                    rb.Content = LangLibrary.Language.GetText(LangKey.RecommendSetting);
                }
                if ( LangLibrary.Language.LangId == LanguageIndex.Chinese)
                {
                    rb.FontSize = 15;
                }
                // The enum value is stored as an int so the handler can read it back with
                // int.Parse.
                rb.Tag = (int)temp;
                rb.Checked += FuncButton_Checked;
                this.spFunc.Children.Add(rb);
                // Separators go only between buttons, never after the last one. Each separator is
                // two 2-px lines, black then dark grey, which adds 4 to the width.
                if (index != this._supportFunc.Count - 1)
                {
                    Line mln1 = new Line();
                    mln1.Height = 20;
                    mln1.Width = 2;
                    mln1.X1 = 1;
                    mln1.Y1 = 0;
                    mln1.X2 = 2;
                    mln1.Y2 = 20;
                    mln1.Stroke = new SolidColorBrush(Colors.Black);
                    mln1.VerticalAlignment = VerticalAlignment.Center;
                    this.spFunc.Children.Add(mln1);
                    Line mln2 = new Line();
                    mln2.Height = 20;
                    mln2.Width = 2;
                    mln2.X1 = 0;
                    mln2.Y1 = 0;
                    mln2.X2 = 1;
                    mln2.Y2 = 20;
                    mln2.Stroke = new SolidColorBrush(Color.FromArgb(255, 60, 60, 60));
                    mln2.VerticalAlignment = VerticalAlignment.Center;
                    this.spFunc.Children.Add(mln2);
                    spFunc.Width += 4;
                }
                index++;
                // Example with all four functions in Chinese: 80+80+120+120 plus 3 separators of 4
                // gives a width of 412. In another language the last button is 180, which gives
                // 472.
                spFunc.Width += rb.Width ;
            }

            // The border is 4 wider than its content, so 412 becomes 416.
            bdFunc.Width = spFunc.Width + 4;
            bdFunc.Height = spFunc.Height ;

            //判断是否选着默认界面
            foreach (var child in this.spFunc.Children)
            {
                if (child is RadioButton)
                {
                    RadioButton rb = (RadioButton)child;
                    // Finds the Performance button by its Tag and opens its page directly, without
                    // waiting for a Checked event. A fresh instance is made on every rebuild.
                    if (int.Parse(rb.Tag.ToString()) == (int)SelectFunctionIndex.Performance)
                    {
                        rb.IsChecked = true;
                        if (Device is IMultiTrigger)
                        {
                            // Multi-trigger devices get a different performance page type.
                            this._pageTravelMultiTriggerPerformance = new PageTravelMultiTriggerPerformance(this.PageTravel ,this);
                            this.frameFunc.Navigate(this._pageTravelMultiTriggerPerformance);
                        }
                        else
                        {
                           this._pageTravelPerformance = new PageTravelPerformance(this.PageTravel,this);
                            this.frameFunc.Navigate(this._pageTravelPerformance);
                        }
                        PageMnTravel.RefreshKeyboard(SelectFunctionIndex.Performance);
                    }
                }
            }
            // The calibration page is created up front, so the handler later reuses it instead of
            // making one lazily.
            this._pageTravelCalibration = new PageCalibration(this.PageTravel, this);
            // From here on, Checked events from the buttons cause navigation.
            _isMaual = true;
        }
        private void FuncButton_Checked(object sender, RoutedEventArgs e)
        {

                if (!_isMaual)
                    return;
                int funcIndex = int.Parse((sender as RadioButton).Tag.ToString());
                switch (funcIndex)
                {
                    case (int)SelectFunctionIndex.Performance:
                        // Pages are cached in fields and reused on later checks, so each keeps its
                        // state between switches.
                        _pageTravelPerformance = this._pageTravelPerformance == null ? new PageTravelPerformance(this.PageTravel,this) : this._pageTravelPerformance;
                        this.frameFunc.Navigate(_pageTravelPerformance);
                        PageMnTravel.RefreshKeyboard(SelectFunctionIndex.Performance);
                        break;
                //多轴
                case (int)SelectFunctionIndex.AxialBody:
                    _pageMultiAxisSetting = this._pageMultiAxisSetting == null ? new PageMultiAxisSetting(PageTravel, this) : this._pageMultiAxisSetting;
                    this.frameFunc.Navigate(_pageMultiAxisSetting);
                    PageMnTravel.RefreshKeyboard(SelectFunctionIndex.AxialBody);
                    break;
                case (int)SelectFunctionIndex.KeyCalibration:
                        _pageTravelCalibration = this._pageTravelCalibration == null ? new PageCalibration(this.PageTravel,this) : this._pageTravelCalibration;
                        this.frameFunc.Navigate(_pageTravelCalibration);
                        PageMnTravel.RefreshKeyboard(SelectFunctionIndex.KeyCalibration);
                        break;
                    case (int)SelectFunctionIndex.RecommendCfg:
                        // The recommended-settings page is built with the Default profile type and
                        // the main travel page, not with the travel page base used by the other
                        // sub-pages.
                        _pageGameRecommendAdvance = this._pageGameRecommendAdvance == null ?  new PageGameRecommendAdvance(this.Device, ProfileType.Default, this.PageMnTravel) : this._pageGameRecommendAdvance;
                        this.frameFunc.Navigate(_pageGameRecommendAdvance);
                        PageMnTravel.RefreshKeyboard(SelectFunctionIndex.RecommendCfg);
                        break;
                    default:
                        break;
                }
            }

        /// <summary>
        /// Rebuilds the whole strip so labels, button widths and font sizes follow the new
        /// language.
        /// </summary>
        public void LanguageChanged()
        {
            this.InitPage();
        }

        private void PageTravelBase_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handling Backspace in the preview (tunnelling) phase stops the key from reaching any
            // element inside the page, including the frame and its sub-pages.
            if (e.Key == Key.Back)
            {
                e.Handled = true;
            }
        }
    }
}
