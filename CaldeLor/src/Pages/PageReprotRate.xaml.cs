/*
 * Shows a polling-rate panel as a row of radio buttons built from a map of device rate codes to
 * displayed Hz values. InitRateCheckBoxs rebuilds the buttons from that map in ascending Hz order,
 * storing each code in Tag, checking the one matching the current code and wiring the caller's
 * click handler. ReportRateChanged later re-checks a button by treating the rate as a single set
 * bit matched against each button's position. Loaded and Unloaded attach and detach the shared
 * language and theme handlers, and theme colours are applied both to existing buttons and to each
 * new one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using BelteTor;
using UiLibrary;
using LangLibrary;
using CaldeLor.Global;

namespace CaldeLor.Pages
{
    /// <summary>
    /// 回报率模块
    /// </summary>
    public partial class PageReprotRate : PageParamModule
    {
        MainWindow _mainWindow;
        DeviceBase _currentDevice;
        public PageReprotRate(MainWindow mainWindow, DeviceBase device, bool isMinAble = true)
        {
            this.InitializeComponent();

            InitPage(mainWindow, device, isMinAble);

            // Language and theme handlers are attached on Loaded and removed on Unloaded, so a
            // reloaded page holds one subscription at a time.
            Loaded += new RoutedEventHandler(PageLiftedModule_Loaded);
            Unloaded += new RoutedEventHandler(PageLiftedModule_Unloaded);
        }

        #region 加载函数

        private void PageLiftedModule_Loaded(object sender, RoutedEventArgs e)
        {
            // The current language and theme are applied before subscribing, so changes made while
            // the page was unloaded show up at once.
            LanguageChanged();

            ThemeChanged();

            Global.Global.LanguageChanged += LanguageChanged;
            Global.Global.ThemeChanged += ThemeChanged;
        }

        private void PageLiftedModule_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.Global.LanguageChanged -= LanguageChanged;
            Global.Global.ThemeChanged -= ThemeChanged;
        }

        #endregion

        #region 发送命令

        private void InitPage(MainWindow mainWindow, DeviceBase devie, bool isMinAble)
        {
            _mainWindow = mainWindow;
            _currentDevice = devie;

            this.btnMin.Tag = "/Images/Minimized.png";

            // With the page as DataContext, bindings on both buttons resolve against IsMinSizeAble
            // and IsTipVisible.
            this.btnMin.DataContext = this;
            this.btnTip.DataContext = this;

            // Hidden here also disables the base SwitchSize, which acts only while IsMinSizeAble
            // is Visible.
            IsMinSizeAble = isMinAble ? Visibility.Visible : Visibility.Hidden;

            // Each rate button gets a fixed 35-unit row height; item widths are set later in
            // InitRateCheckBoxs according to how many rates there are.
            wpReportRate.ItemHeight = 35;
        }

        #endregion

        #region 和当前配置绑定

        public override void SetByProfile()
        {
        }

        #endregion

        #region 语系变化

        void LanguageChanged()
        {
            // The title always ends in " (Hz)" because the buttons show bare numbers.
            this.lbTitle.Content = String.Format("{0} (Hz)", Global.Global.CurrentLang.GetString(LangLibrary.LangIndex.MOUSE_POLLING_RATE));
            this.btnTip.ToolTip = Global.Global.CurrentLang.GetString(LangLibrary.LangIndex.TIP_POLLING_RATE);
        }

        void ThemeChanged()
        {
            if (Global.Global.theme.Mode == ThemeColorIndex.DARK)
            {
                this.lbTitle.Foreground = new SolidColorBrush(Global.Global.COLOR_THEME);
                this.btnTip.Foreground = new SolidColorBrush(Global.Global.COLOR_WHITE);
                this.btnTip.Tag = "#313131";
                this.btnTip.BorderBrush = new SolidColorBrush(Color.FromRgb(224, 224, 224));

                // Buttons created by InitRateCheckBoxs are recoloured here as well; any child that
                // is not a RadioButton is skipped.
                foreach (var item in this.wpReportRate.Children)
                {
                    RadioButton button = item as RadioButton;
                    if (button != null)
                    {
                        button.Foreground = new SolidColorBrush(Global.Global.COLOR_WHITE);
                        button.BorderBrush = new SolidColorBrush(Global.Global.COLOR_THEME);
                    }
                } 
            }
            else
            {
                this.lbTitle.Foreground = new SolidColorBrush(Global.Global.COLOR_SECONDARY);
                this.btnTip.Foreground = new SolidColorBrush(Global.Global.COLOR_BLACK);
                this.btnTip.Tag = "#F0F0F0";
                this.btnTip.BorderBrush = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                foreach (var item in this.wpReportRate.Children)
                {
                    RadioButton button = item as RadioButton;
                    if (button != null)
                    {
                        button.Foreground = new SolidColorBrush(Global.Global.COLOR_BLACK);
                        button.BorderBrush = new SolidColorBrush(Global.Global.COLOR_SECONDARY);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 初始化复选框
        /// </summary>
        /// <param name="rate"></param>
        /// <param name="dictFullSpeed"></param>
        /// <param name="ClickEvent"></param>
        public void InitRateCheckBoxs(byte rate, Dictionary<int, int> dictFullSpeed, RoutedEventHandler ClickEvent)
        {
            // Clearing first makes each call rebuild the whole set, so repeated calls never
            // duplicate buttons.
            this.wpReportRate.Children.Clear();

            // Only the Hz values are sorted, so buttons appear in ascending rate order whatever
            // order the map holds.
            List<int> rateList = new List<int>(dictFullSpeed.Values);
            rateList.Sort();

            // Five or more rates switch to a narrower 75-wide layout in column 1 spanning two
            // columns; four or fewer use 70-wide items across four columns from column 0.
            if (rateList.Count > 4)
            {
                this.wpReportRate.Margin = new Thickness(10, -30, 0, 0);
                this.wpReportRate.ItemWidth = 75;
                Grid.SetColumn(this.wpReportRate, 1);
                Grid.SetColumnSpan(this.wpReportRate, 2);
            }
            else
            {
                this.wpReportRate.Margin = new Thickness(15, -30, 0, 0);
                this.wpReportRate.ItemWidth = 70;
                Grid.SetColumn(this.wpReportRate, 0);
                Grid.SetColumnSpan(this.wpReportRate, 4);
            }

            foreach (int item in rateList)
            {
                RadioButton button = new RadioButton();
                // FindResource throws if no RadioButtonBase style can be found up the resource
                // tree.
                Style st = (Style)FindResource("RadioButtonBase");
                button.Style = st;

                button.VerticalAlignment = VerticalAlignment.Center;
                int keyRate = 0;

                // Recovers the code for this Hz value by scanning for the first key whose value
                // matches. For example, with {1:125, 2:1000, 3:500} the order is 125, 500, 1000
                // with Tags 1, 3, 2, and a rate of 3 checks "500". If two codes share one value,
                // both buttons get the first code.
                foreach (var rateItem in dictFullSpeed)
                {
                    if (rateItem.Value == item)
                    {
                        keyRate = rateItem.Key;
                        break;
                    }
                }

                // Every button whose code equals rate is checked; if none matches, the group
                // starts with nothing selected.
                if (keyRate == rate)
                {
                    button.IsChecked = true;
                }

                button.Tag = keyRate;
                button.Content = String.Format("{0}", item);
                button.Click += ClickEvent;
                // Editing is allowed only when the device allows it; otherwise the buttons are
                // shown but cannot be clicked.
                button.IsEnabled = _currentDevice.IsEnableReportRateEdit;

                // Colours are set at creation with the same choice ThemeChanged makes, so new
                // buttons match the current theme without waiting for a theme event.
                if(Global.Global.theme.Mode == ThemeColorIndex.DARK)
                {
                    button.Foreground = new SolidColorBrush(Global.Global.COLOR_WHITE);
                    button.BorderBrush = new SolidColorBrush(Global.Global.COLOR_THEME);
                }
                else
                {
                    button.Foreground = new SolidColorBrush(Global.Global.COLOR_BLACK);
                    button.BorderBrush = new SolidColorBrush(Global.Global.COLOR_SECONDARY);
                }

                this.wpReportRate.Children.Add(button);
            }
        }

        /// <summary>
        /// 回报率发生改变
        /// </summary>
        /// <param name="speed"></param>
        public void ReportRateChanged(byte speed,byte rate)
        {
            // rate is matched as one bit per child: the first child is bit Count-1 and the last is
            // bit 0. With 4 children and rate 4, the second child is checked. Only RadioButton
            // children count down the index.
            int index = this.wpReportRate.Children.Count - 1;

            // Matching uses only the child's position, not the code stored in Tag by
            // InitRateCheckBoxs. A rate of 0, or a rate with more than one bit set, leaves every
            // button unchecked.
            foreach (var item in this.wpReportRate.Children)
            {
                RadioButton checkBox = item as RadioButton;
                if (checkBox != null)
                {
                    checkBox.IsChecked = (1 << index) == rate ? true : false;
                    index--;
                }
            }
        }

        #region 按钮动作

        /// <summary>
        /// 大小变换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            // SwitchSize is overridden below with an empty body, so IsMinSize keeps whatever
            // SetMinSize last stored and that value alone decides the fade direction.
            SwitchSize();

            if (IsMinSize)
            {
                AnimationEffect.OpacityAnimationShow(btnTip, 1, 0, 200);
            }
            else
            {
                AnimationEffect.OpacityAnimationShow(btnTip, 0, 1, 200);
            }
        }

        /// <summary>
        /// Empty override: on this page the base height animation and the collapsed flag toggle do
        /// not run.
        /// </summary>
        public override void SwitchSize()
        {
        }

        #endregion
    }
}
