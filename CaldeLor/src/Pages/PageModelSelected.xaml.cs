/*
 * Lets the user pick one of two sensor modes for a JmMouse from a two-entry combo box. The
 * selected index maps to the profile's IsLpMode flag: index 0 means true and index 1 means false.
 * SetByProfile and LanguageChanged read that mapping into the box, and a user choice goes back
 * through ModeChanged to SetSensorMode. Language, theme and selection handlers live only between
 * Loaded and Unloaded. For a device that is not a JmMouse, the box is filled but no selection is
 * read or written.
 */
using BelteTor;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace CaldeLor.Pages
{
    public partial class PageModelSelected : PageParamModule
    {
        public PageModelSelected(MainWindow mainWindow, DeviceBase device, bool isMinAble = true)
        {
            InitializeComponent();
            InitPage(mainWindow, device, isMinAble);

            Loaded += PageLiftedModule_Loaded;
            Unloaded += PageLiftedModule_Unloaded;
        }

        private void PageLiftedModule_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageChanged();
            ThemeChanged();
            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;
            // This is attached after LanguageChanged has filled and selected the list, so that
            // setup is never handled as a user choice.
            cmbbMode.SelectionChanged += CmbbMode_SelectionChanged;
        }

        private void PageLiftedModule_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;
            cmbbMode.SelectionChanged -= CmbbMode_SelectionChanged;
        }

        private void CmbbMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Replacing ItemsSource and setting SelectedIndex from code happen with the drop-down
            // closed, and a cleared selection gives -1. The guard therefore sends only real user
            // picks to the device.
            if (sender is ComboBox cmbbox && cmbbox.IsDropDownOpen && cmbbox.SelectedIndex >= 0)
            {
                ModeChanged(cmbbox.SelectedIndex);
            }
        }

        /// <summary>
        /// 设备
        /// </summary>
        private MainWindow _mainWindow;
        /// <summary>
        /// Every use casts this to JmMouse, and each caller skips its device work when the cast
        /// yields null.
        /// </summary>
        private DeviceBase _currentDevice;
        private void InitPage(MainWindow mainWindow, DeviceBase devie, bool isMinAble)
        {
            _mainWindow = mainWindow;
            _currentDevice = devie;

            btnMin.Tag = "/Images/Minimized.png";

            btnMin.DataContext = this;
            btnTip.DataContext = this;

            IsMinSizeAble = isMinAble ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// 根据profile来设置显示信息
        /// </summary>
        public override void SetByProfile()
        {
            JmMouse mouse = _currentDevice as JmMouse;
            if (mouse != null)
            {
                // If IsLpMode is true the first entry is selected (index 0), otherwise the second
                // (index 1). This must stay in step with the list order in LanguageChanged and
                // with the sel == 0 test in ModeChanged.
                cmbbMode.SelectedIndex = (mouse.CurrentProfile.DpiParam.SensorParam.IsLpMode) ? 0 : 1;
            }
        }

        private void LanguageChanged()
        {
            // The title is built by MergeString from two language entries.
            lbTitle.Content = Global.CurrentLang.MergeString(LangLibrary.LangIndex.Initial , LangLibrary.LangIndex.ModelSelected);
            btnTip.ToolTip = Global.CurrentLang.GetString(LangLibrary.LangIndex.ModelSelectedTips);

            // The list is rebuilt on every language change so the entries follow the current
            // language; their order fixes the index mapping.
            List<string> sourceList = new List<string>();
            sourceList.Add(Global.CurrentLang.GetString(LangLibrary.LangIndex.ModelHigherPrecisionMode));
            sourceList.Add(Global.CurrentLang.GetString(LangLibrary.LangIndex.ModelHigherFrameRateMode));
            cmbbMode.ItemsSource = sourceList;

            JmMouse mouse = _currentDevice as JmMouse;
            if (mouse != null)
            {
                // A new ItemsSource drops the previous selection, so the selection is restored
                // from the profile right after.
                cmbbMode.SelectedIndex = (mouse.CurrentProfile.DpiParam.SensorParam.IsLpMode) ? 0 : 1;
            }
        }

        private void ThemeChanged()
        {
            if (Global.theme.Mode == UiLibrary.ThemeColorIndex.Dark)
            {
                lbTitle.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_THEME);
                cmbbMode.Background = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(49, 49, 49));
                cmbbMode.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_WHITE);
                btnTip.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_WHITE);
                // Tag receives a hex colour string matching the theme, beside the brushes set
                // directly.
                btnTip.Tag = "#313131";
                btnTip.BorderBrush = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(224, 224, 224));
            }
            else
            {
                lbTitle.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_SECONDARY);
                // Light mode uses a white background with dark grey text, the reverse of the dark
                // branch.
                cmbbMode.Background = new System.Windows.Media.SolidColorBrush(Global.COLOR_WHITE);
                cmbbMode.Foreground = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(49, 49, 49));
                btnTip.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_BLACK);
                btnTip.Tag = "#F0F0F0";
                btnTip.BorderBrush = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(49, 49, 49));
            }
        }

        private void ModeChanged(int sel)
        {
            JmMouse mouse = _currentDevice as JmMouse;
            if (mouse != null)
            {
                ProfileBase profile = _currentDevice.CurrentProfile;
                // The index becomes a flag: picking the second entry (sel 1) passes false, and the
                // first passes true. The call uses the current profile and the mouse's sensor id,
                // and the save notice is shown only when it reports success.
                if (mouse.SetSensorMode(profile, mouse.SensorParam.Id, sel == 0))
                {
                    _mainWindow.ShowNotification(Global.CurrentLang.GetString(LangLibrary.LangIndex.WaitForSave), true, NotificationIndex.WaitForSave, 1000);
                }
            }
        }

        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            SwitchSize();

            // SwitchSize must run first so that IsMinSize is current; the tip button fades out
            // when minimised and back in when restored.
            if (IsMinSize)
            {
                UiLibrary.AnimationEffect.OpacityAnimationShow(btnTip, 1, 0, 200);
            }
            else
            {
                UiLibrary.AnimationEffect.OpacityAnimationShow(btnTip, 0, 1, 200);
            }
        }
    }
}
