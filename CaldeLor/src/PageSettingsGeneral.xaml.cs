/*
 * Settings page for interface language, colour theme, launch at startup and closing behaviour. The
 * constructor fills the controls from current state, and the change handlers are attached only
 * later, in Loaded, so that first fill writes nothing back. Unloaded detaches every handler that
 * Loaded attached. Startup launch is one integer mode, where 0 is off, 1 is auto-run and 2 is
 * auto-run minimized. That mode is read from and written to native TgFunction calls, which take
 * unmanaged UTF-16 strings that are freed in finally blocks.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Media;
using System.Runtime.InteropServices;

using BelteTor;
using LangLibrary;
using UiLibrary;

namespace CaldeLor
{
    /// <summary>
    /// PageSettingsGeneral.xaml 的交互逻辑
    /// </summary>
    public partial class PageSettingsGeneral : NavigationPage
    {
        #region 初始化
        // 重要
        public override PageIndex PageId
        {
            get { return PageIndex.Settings; }
        }
        public PageSettingsGeneral()
        {
            InitializeComponent();
            // Runs before any handler is attached, so setting SelectedIndex and IsChecked here
            // neither writes the ini file nor calls SetLaunchMode.
            InitPage();

            // Loaded and Unloaded can fire again when the page is navigated away from and back to,
            // so attaching and detaching in pairs keeps each handler attached once.
            Loaded += PageSettingsGeneral_Loaded;
            Unloaded += PageSettingsGeneral_Unloaded;
        }

        // 页面加载时绑定信息
        private void PageSettingsGeneral_Loaded(object sender, RoutedEventArgs e)
        {
            // Applies the current theme now, because the subscription below only covers later
            // theme changes.
            ThemeChanged();
            
            cmmbLanguage.SelectionChanged += CmmbLanguage_SelectionChanged;
            // Global.ThemeChanged is a static event, so it holds a reference to this page until
            // Unloaded removes the handler.
            Global.ThemeChanged += ThemeChanged;

            chkbAutoRun.Checked += ChkbAutoRun_CheckChanged;
            chkbAutoRun.Unchecked += ChkbAutoRun_CheckChanged;
            chkbAutoMin.Checked += ChkbAutoMin_CheckChanged;
            chkbAutoMin.Unchecked += ChkbAutoMin_CheckChanged;
        }

        private void PageSettingsGeneral_Unloaded(object sender, RoutedEventArgs e)
        {
            cmmbLanguage.SelectionChanged -= CmmbLanguage_SelectionChanged;
            Global.ThemeChanged -= ThemeChanged;

            chkbAutoRun.Checked -= ChkbAutoRun_CheckChanged;
            chkbAutoRun.Unchecked -= ChkbAutoRun_CheckChanged;
            chkbAutoMin.Checked -= ChkbAutoMin_CheckChanged;
            chkbAutoMin.Unchecked -= ChkbAutoMin_CheckChanged;
        }

        // 页面初始化之前
        public override void PreInit()
        {

        }

        private void ThemeChanged()
        {
            // Dark mode uses white text, a dark grey combo box and theme-coloured borders. Light
            // mode uses dark grey text, a white combo box and secondary-coloured borders. New
            // brushes are created on each call.
            if (Global.theme.Mode == ThemeColorIndex.Dark)
            {
                lbLanguage.Foreground = lbTheme.Foreground = lbLanch.Foreground = lbClosing.Foreground =
                cmmbLanguage.Foreground = chkbAutoRun.Foreground =  chkbAutoMin.Foreground =  radioMin.Foreground =
                radioExit.Foreground = radioDark.Foreground = radioLight.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                cmmbLanguage.Background = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                chkbAutoRun.BorderBrush = chkbAutoMin.BorderBrush = radioLight.BorderBrush = radioDark.BorderBrush = radioExit.BorderBrush = radioMin.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
            }
            else
            {
                lbLanguage.Foreground = lbTheme.Foreground = lbLanch.Foreground = lbClosing.Foreground =
                cmmbLanguage.Foreground = chkbAutoRun.Foreground = chkbAutoMin.Foreground = radioMin.Foreground =
                radioExit.Foreground = radioDark.Foreground = radioLight.Foreground = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                cmmbLanguage.Background = new SolidColorBrush(Global.COLOR_WHITE);
                chkbAutoRun.BorderBrush = chkbAutoMin.BorderBrush = radioLight.BorderBrush= radioDark.BorderBrush= radioExit.BorderBrush= radioMin.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
            }
        }
        #endregion

        #region 控件方法
        private void CmmbLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combox = sender as ComboBox;
            int idx = combox.SelectedIndex;
            // idx is -1 when the selection is cleared. The IsDropDownOpen check means only a
            // choice made in the open drop-down is applied, so programmatic SelectedIndex changes
            // are ignored.
            if (idx >= 0 && combox.IsDropDownOpen)
            {
                // idx indexes AllLanguages directly because InitPage built ItemsSource from that
                // list in the same order. The choice is persisted first, then applied, then
                // listeners and symbols are refreshed.
                Global.Ini.SetValue("System", "Language", LangLibrary.Language.AllLanguages[idx].ToString());
                LangLibrary.Language.SetLanguage(LangLibrary.Language.AllLanguages[idx]);
                Global.LanguageChanged?.Invoke();
                Global.UpdateSymbols();
            }
        }
        private void ChkbAutoRun_CheckChanged(object sender, RoutedEventArgs e)
        {
            // For example, checking auto-run while the minimize box is already checked sets mode
            // 2.
            if ((sender as CheckBox).IsChecked == true)
            {
                chkbAutoMin.IsEnabled = true;
                // 如果最小化支持
                if (chkbAutoMin.IsChecked == true)
                {
                    SetLaunchMode(2);
                }
                else
                { 
                    SetLaunchMode(1);
                }
            }
            else
            {
                // The minimize box keeps its checked state while disabled, so turning auto-run
                // back on restores that earlier choice.
                chkbAutoMin.IsEnabled = false;
                SetLaunchMode(0);
            }
        }
        /// <summary>
        /// This box is enabled only while auto-run is checked, so it chooses between modes 1 and 2.
        /// </summary>
        private void ChkbAutoMin_CheckChanged(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                SetLaunchMode(2);
            }
            else
            {
                SetLaunchMode(1);
            }
        }

        private static void SetLaunchMode(int mode)
        {
            // The strings are copied into unmanaged memory for the native call, and the finally
            // block frees them even if that call throws.
            System.IntPtr name = Marshal.StringToHGlobalUni("CaldeLor");
            System.IntPtr path = Marshal.StringToHGlobalUni(Global.AppPath);
            try
            {
                TgFunction.SetAutoLanchMode(mode, name, path);
            }
            finally
            {
                Marshal.FreeHGlobal(name);
                Marshal.FreeHGlobal(path);
            }
        }
        #endregion

        #region 有关页面设置
        /// <summary>
        /// 初始化本页面
        /// </summary>
        private void InitPage()
        {
            List<string> allLanguageNames = new List<string>();
            foreach (LanguageIndex lang in LangLibrary.Language.AllLanguages)
            {
                allLanguageNames.Add(LangLibrary.Language.LanguageName(lang));
            }

            cmmbLanguage.ItemsSource = allLanguageNames;
            // The LangId enum value is cast and used as the position in AllLanguages.
            cmmbLanguage.SelectedIndex = (int)LangLibrary.Language.LangId;

            // The radio buttons' bindings use these shared Global objects as their source, so
            // selections go straight to the global exit mode and theme.
            radioMin.DataContext = Global.exitMode;
            radioExit.DataContext = Global.exitMode;

            radioDark.DataContext = Global.theme;
            radioLight.DataContext = Global.theme;


            // 获取自启动模式
            System.IntPtr appName = Marshal.StringToHGlobalUni("CaldeLor");
            int idx;
            try
            {
                idx = TgFunction.GetAutoLanchMode(appName);
            }
            finally
            {
                Marshal.FreeHGlobal(appName);
            }
            switch (idx)
            {
                // In mode 0, the minimize box is shown checked but disabled. Checking auto-run
                // then enables it and sets mode 2.
                case 0:
                    chkbAutoRun.IsChecked = false;
                    chkbAutoMin.IsChecked = true;
                    chkbAutoMin.IsEnabled = false;
                    break;
                case 1:
                    chkbAutoRun.IsChecked = true;
                    chkbAutoMin.IsChecked = false;
                    break;
                case 2:
                    chkbAutoRun.IsChecked = true;
                    chkbAutoMin.IsChecked = true;
                    break;
                // Any other returned value leaves both checkboxes in their XAML default state.
                default:
                    break;
            }
        }

        #endregion
    }
}
