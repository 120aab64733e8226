/*
 * Lets the user pick a key response time of 1 to 20 ms from a combo box and writes the choice to
 * the device. The combo box index is the time minus one, so the selection is loaded from the
 * current profile on Loaded and in SetByProfile, and written back through the device's get and set
 * calls when the user picks from the open drop-down. Loaded and Unloaded attach and detach the
 * shared language and theme handlers and the selection handler. The minimize button uses the base
 * class's animated SwitchSize and fades the tip button to match.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using BelteTor;
using UiLibrary;
using LangLibrary;
using CaldeLor.Global;

namespace CaldeLor.Pages
{
    /// <summary>
    /// 响应时间页面
    /// </summary>
    public partial class PageResponeseTimeModule : PageParamModule
    {
        MainWindow _mainWindow;
        DeviceBase _currentDevice;

        /// <summary>
        /// 最低的响应时间
        /// </summary>
        const int _minResposTime = 1;

        public PageResponeseTimeModule(MainWindow mainWindow, DeviceBase device, bool isMinAble = true)
        {
            this.InitializeComponent();

            InitPage(mainWindow, device, isMinAble);

            Loaded += new RoutedEventHandler(PageLiftedModule_Loaded);
            Unloaded += new RoutedEventHandler(PageLiftedModule_Unloaded);
        }

        #region 加载函数

        private void PageLiftedModule_Loaded(object sender, RoutedEventArgs e)
        {
            // Index i shows i + 1 ms; a stored time of 5 selects index 4 ("5 ms"), and 0 or any
            // negative value is clamped to index 0 ("1 ms").
            int index = this._currentDevice.CurrentProfile.KeyResponseTime - 1;
            if(index < 0)
            {
                index = 0;
            }

            this.cmbbResponseTime.SelectedIndex = index;

            LanguageChanged();

            ThemeChanged();

            Global.Global.LanguageChanged += LanguageChanged;
            Global.Global.ThemeChanged += ThemeChanged;

            // The selection handler is attached only after SelectedIndex has been set, so loading
            // the stored value does not send it back to the device.
            this.cmbbResponseTime.SelectionChanged += CmbbResponseTime_SelectionChanged;
        }

        private void PageLiftedModule_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.Global.LanguageChanged -= LanguageChanged;
            Global.Global.ThemeChanged -= ThemeChanged;

            // Detached together with the shared handlers, so each load adds exactly one selection
            // subscription.
            this.cmbbResponseTime.SelectionChanged -= CmbbResponseTime_SelectionChanged;
        }

        #endregion

        #region 发送命令

        private void InitPage(MainWindow mainWindow, DeviceBase devie, bool isMinAble)
        {
            _mainWindow = mainWindow;
            _currentDevice = devie;

            List<String> data = new List<string>();

            // Builds exactly 20 entries, "1 ms" through "20 ms", and the position of each entry
            // encodes its value.
            for (int i = 1; i <= 20; i++)
            {
                data.Add(String.Format("{0} ms", i));
            }

            this.cmbbResponseTime.ItemsSource = data;

            this.btnMin.Tag = "/Images/Minimized.png";

            this.btnMin.DataContext = this;
            // With the page as DataContext, bindings on both buttons resolve against IsMinSizeAble
            // and IsTipVisible.
            this.btnTip.DataContext = this;

            // Hidden here also disables the base SwitchSize, which acts only while IsMinSizeAble
            // is Visible.
            IsMinSizeAble = isMinAble ? Visibility.Visible : Visibility.Hidden;
        }

        #endregion

        #region 和当前配置绑定

        /// <summary>
        /// Same index mapping as on Loaded. The drop-down is closed during this call, so the
        /// handler ignores the resulting selection change and nothing is sent.
        /// </summary>
        public override void SetByProfile()
        {
            int index = this._currentDevice.CurrentProfile.KeyResponseTime - 1;
            if (index < 0)
            {
                index = 0;
            }

            this.cmbbResponseTime.SelectedIndex = index;
        }

        #endregion

        #region 语系和界面变化

        void LanguageChanged()
        {
            this.lbTitle.Content = Global.Global.CurrentLang.GetString(LangLibrary.LangIndex.KEY_RESPONSE_TIME);

            this.btnTip.ToolTip = Global.Global.CurrentLang.GetString(LangLibrary.LangIndex.TIPS_RESPONSE_TIME);
        }

        void ThemeChanged()
        {
            // Both branches assign the same properties of the title, combo box and tip button, so
            // switching themes leaves no colour from the other mode.
            if (Global.Global.theme.Mode == ThemeColorIndex.DARK)
            {
                this.lbTitle.Foreground = new SolidColorBrush(Global.Global.COLOR_THEME);

                this.cmbbResponseTime.Background = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                this.cmbbResponseTime.Foreground = new SolidColorBrush(Global.Global.COLOR_WHITE);

                this.btnTip.Foreground = new SolidColorBrush(Global.Global.COLOR_WHITE);
                this.btnTip.Tag = "#313131";
                this.btnTip.BorderBrush = new SolidColorBrush(Color.FromRgb(224, 224, 224));
            }
            else
            {
                this.lbTitle.Foreground = new SolidColorBrush(Global.Global.COLOR_SECONDARY);

                this.cmbbResponseTime.Background = new SolidColorBrush(Global.Global.COLOR_WHITE);
                this.cmbbResponseTime.Foreground = new SolidColorBrush(Color.FromRgb(49, 49, 49));

                this.btnTip.Foreground = new SolidColorBrush(Global.Global.COLOR_BLACK);
                this.btnTip.Tag = "#F0F0F0";
                this.btnTip.BorderBrush = new SolidColorBrush(Color.FromRgb(49, 49, 49));
            }
        }

        #endregion

        #region 改变了响应时间

        private void CmbbResponseTime_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cmbb = sender as ComboBox;

            // Only a selection made while the drop-down is open is sent, which filters out
            // selections set from code; SelectedIndex -1, meaning no selection, is also ignored.
            // The index is turned back into milliseconds by adding one, so index 4 sends 5.
            if(cmbb != null && cmbb.IsDropDownOpen && cmbb.SelectedIndex >= 0)
            {
                ResponseTimeChanged((byte)(cmbb.SelectedIndex + 1));
            }
        }

        /// <summary>
        /// 修改响应速度
        /// </summary>
        /// <param name="responseTime"></param>
        void ResponseTimeChanged(byte responseTime)
        {
            ProfileBase profile1 = _currentDevice.CurrentProfile;
            byte oldResponseTime = 0;

            // Reads the device's current value first and writes only when the read succeeds and
            // the value differs, so choosing the value already stored sends nothing. A successful
            // write triggers nothing further in this overload.
            if (this._currentDevice.GetKeyResponseTime(profile1, ref oldResponseTime))
            {
                if (oldResponseTime != responseTime)
                {
                    if (this._currentDevice.SetKeyResponseTime(profile1, responseTime))
                    {
                    }
                }
            }
        }

        /// <summary>
        /// 修改响应速度
        /// </summary>
        /// <param name="responseTime"></param>
        void ResponseTimeChanged(byte responseTime, int selectedId)
        {
            // Works on the profile at selectedId in ObscProfiles instead of the current one, and
            // shows a send-success notification with a 1000 argument after a successful write; an
            // unequal value that fails to write shows nothing.
            ProfileBase profile = _currentDevice.ObscProfiles[selectedId];
            byte oldResponseTime = 0;

            if (this._currentDevice.GetKeyResponseTime(profile, ref oldResponseTime))
            {
                if (oldResponseTime != responseTime)
                {
                    if (this._currentDevice.SetKeyResponseTime(profile, responseTime))
                    {
                        _mainWindow.ShowNotification(Global.Global.CurrentLang.GetString(LangIndex.NOTIFY_SEND_SUCCESS), true, NotificationIndex.WaitForSave, 1000);
                    }
                }
            }
        }

        #endregion

        #region 按钮动作

        /// <summary>
        /// 大小变换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            // The base SwitchSize toggles IsMinSize first, so the check below sees the new state:
            // collapsing fades the tip from 1 to 0, and expanding fades it from 0 to 1.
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

        #endregion


    }
}
