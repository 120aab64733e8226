/*
 * Lets the user pick one of the device's stored text snippets and assign it to the device's
 * current key button. Each time the page loads, it fills a combo box with the non-empty snippets
 * from DeviceBase.ObscTexts, applies the theme and language, and subscribes to global events; it
 * unsubscribes on unload. ReLoad copies the current button into buttonParamBackup and preselects
 * the snippet already assigned to it. Save writes a function-210 parameter built from the chosen
 * snippet and keeps the previous button in the backup. Cancel writes that backup back to the
 * device.
 */
using BelteTor;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ToolLibrary;
using UiLibrary;

namespace CaldeLor.Pages.FunctionMenu
{
    /// <summary>
    /// MenuText.xaml 的交互逻辑
    /// </summary>
    public partial class MenuText : MenuBase
    {
        /// <summary>
        /// Serves as the DataContext of btnTextsConfig; LanguageChanged rewrites its LinkText, and
        /// the button picks the change up through NotificationBase.
        /// </summary>
        public LinkParam LinkParm;

        /// <summary>
        /// Subscriptions happen in Loaded and are removed in Unloaded, so they exist only while the
        /// page is in the visual tree.
        /// </summary>
        public MenuText(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            InitParam(mainWindow, device);
            InitPage();
            this.Loaded += MenuText_Loaded;
            this.Unloaded += MenuText_Unloaded;
        }

        /// <summary>
        /// The list is rebuilt on every load and skips zero-length snippets, so a snippet's list
        /// position can differ from its position in ObscTexts; ReLoad counts positions the same
        /// way.
        /// </summary>
        private void MenuText_Loaded(object sender, RoutedEventArgs e)
        {
            ObservableCollection<TextBase> listItems = new ObservableCollection<TextBase>();
            foreach (TextBase t in DeviceBase.ObscTexts)
            {
                if (0 < t.Length)
                {
                    listItems.Add(t);
                }
            }
            cmbbText.ItemsSource = listItems;
            if (cmbbText.SelectedIndex < 0)
            {
                cmbbText.SelectedIndex = 0;
            }
            // With an empty list, index 0 is out of range, so this check leaves SelectedText
            // unchanged.
            if ((0 <= cmbbText.SelectedIndex) && (cmbbText.SelectedIndex < listItems.Count))
            {
                SelectedText = listItems[cmbbText.SelectedIndex].Name;
            }
            ThemeChanged();
            LanguageChanged();
            // SelectionChanged is hooked only after the initial selection is set, so that
            // selection does not run the save-button logic.
            Global.LanguageChanged += LanguageChanged;
            cmbbText.SelectionChanged += CmbbText_SelectionChanged;
            Global.ThemeChanged += ThemeChanged;
        }

        /// <summary>
        /// Global events are static, so without these removals they would keep calling into a page
        /// that is no longer shown.
        /// </summary>
        private void MenuText_Unloaded(object sender, RoutedEventArgs e)
        {
            cmbbText.SelectionChanged -= CmbbText_SelectionChanged;
            Global.ThemeChanged -= ThemeChanged;
            Global.LanguageChanged -= LanguageChanged;
        }

        public void LanguageChanged()
        {
            LinkParm.LinkText = LangLibrary.Language.GetText(LangLibrary.LangKey.TextTemplateManager);
        }

        private void ThemeChanged()
        {
            // Each branch replaces the brushes of the combo box, label and buttons. In Light mode
            // the page uses white text on dark grey backgrounds; in the other mode it uses dark
            // text on light backgrounds.
            Brush brush;
            if (Global.theme.Mode == ThemeColorIndex.Light)
            {
                brush = cmbbText.Foreground = lbText.Foreground = btnTextsConfig.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                cmbbText.Background = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                btnSave.Background = btnCancel.Background = new SolidColorBrush(Color.FromRgb(67, 67, 67));
                btnSave.Foreground = btnCancel.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
            }
            else
            {
                cmbbText.Foreground = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                lbText.Foreground = btnTextsConfig.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                cmbbText.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                cmbbText.Background = new SolidColorBrush(Global.COLOR_WHITE);
                btnSave.Background = btnCancel.Background = new SolidColorBrush(Color.FromRgb(176, 176, 176));
                btnSave.Foreground = btnCancel.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
            }
        }

        /// <summary>
        /// Both buttons are disabled when nothing is selected. Otherwise Save is enabled unless the
        /// button already has function 210 and its Context equals the selected snippet's text. For
        /// example, Context "abc" and snippet Text "abc" give CompareTo 0, so Save is disabled.
        /// </summary>
        private void CmbbText_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = ((ComboBox)sender).SelectedIndex;
            if (-1 == index)
            {
                btnSave.IsEnabled = false;
                btnCancel.IsEnabled = false;
                return;
            }
            else
            {
                btnSave.IsEnabled = true;
            }

            if (210 == _currentDevice.CurrentButton.FunctionId)
            {
                string context = _currentDevice.CurrentButton.Context;
                TextBase selected = ((ComboBox)sender).SelectedItem as TextBase;
                if (null != selected && 0 == context.CompareTo(selected.Text))
                {
                    btnSave.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// The combo box binds to this page, which exposes SelectedText; the link button binds to
        /// LinkParm.
        /// </summary>
        private void InitPage()
        {
            LinkParm = new LinkParam();
            LinkParm.LinkText = LangLibrary.Language.GetText(LangLibrary.LangKey.TextTemplateManager);
            cmbbText.DataContext = this;
            btnTextsConfig.DataContext = LinkParm;
        }
        /// <summary>
        /// Change notification is raised only when the value actually differs.
        /// </summary>
        public string SelectedText
        {
            get => selectedText;
            set
            {
                if (value != selectedText)
                {
                    selectedText = value;
                    this.NotifyPropertyChanged("SelectedText");
                }
            }
        }
        private string selectedText;

        /// <summary>
        /// param first takes the old backup's values, and then the backup is overwritten with the
        /// current button so Cancel can restore it. In Data, byte 0 is the snippet ID truncated to
        /// a byte and byte 1 is the SendText flag; the remaining bytes stay zero. For example, ID 3
        /// with SendText true gives {3,1,0,0,0}.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            TextBase text = cmbbText.SelectedItem as TextBase;

            btnSave.IsEnabled = false;
            if (text == null)
            {
                btnCancel.IsEnabled = false;
                return;
            }

            KeyButtonParamBase param = new KeyButtonParamBase(_currentDevice);
            param.Copy(buttonParamBackup);
            buttonParamBackup.Copy(_currentDevice.CurrentButton);

            param.Data = new byte[5];
            param.Data[0] = (byte)text.ID;
            param.Context = text.Text;
            param.Data[1] = (byte)((text.SendText)? 1: 0);
            param.Name = text.Name;
            param.IsCustom = true;
            param.FunctionId = 210;
            // Only on success are listeners notified with the new and previous parameters and
            // Cancel enabled.
            if (_currentDevice.SetKeyButtonFunction(param, false))
            {
                MenuBase.KeyButtonFunctionChanged(param, buttonParamBackup);

                btnSave.IsEnabled = false;
                btnCancel.IsEnabled = true;
            }
        }
        /// <summary>
        /// The current button is captured before the backup is written, so the notification can
        /// report the state being replaced.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            KeyButtonParamBase temp = new KeyButtonParamBase(_currentDevice);
            temp.Copy(_currentDevice.CurrentButton);

            if (_currentDevice.SetKeyButtonFunction(buttonParamBackup, false))
            {
                MenuBase.KeyButtonFunctionChanged(buttonParamBackup, temp);

                btnSave.IsEnabled = true;
                btnCancel.IsEnabled = false;
            }
        }

        /// <summary>
        /// Save starts enabled only when no matching snippet was found, in which case the first
        /// entry is selected. For example, if ObscTexts lengths are [5,0,4] with IDs [1,2,3] and
        /// Data[0] is 3, the empty snippet is skipped and selectedIndex becomes 1.
        /// </summary>
        public override void ReLoad()
        {
            int selectedIndex = -1;
            if (null != _currentDevice.CurrentButton)
            {
                buttonParamBackup = new KeyButtonParamBase(_currentDevice);
                buttonParamBackup.Copy(_currentDevice.CurrentButton);
                if (_currentDevice.CurrentButton.FunctionId == 210)
                {
                    int index = _currentDevice.CurrentButton.Data[0];
                    // Byte 0 holds the stored snippet ID. The index is the position of the matching
                    // snippet among the non-empty snippets shown in the list.
                    int position = 0;
                    foreach (TextBase t in DeviceBase.ObscTexts)
                    {
                        if (0 < t.Length)
                        {
                            // The ID is truncated to a byte here, matching how Save stores it in
                            // Data[0].
                            if ((byte)t.ID == index)
                            {
                                selectedIndex = position;
                                break;
                            }
                            position++;
                        }
                    }
                }
            }
            
            btnSave.IsEnabled = -1 == selectedIndex;
            btnCancel.IsEnabled = false;
            if (-1 == selectedIndex) { selectedIndex = 0; }
            cmbbText.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Opens the text management page for the same device; it does nothing when no main window
        /// was given.
        /// </summary>
        private void btnTextsConfig_Click(object sender, RoutedEventArgs e)
        {
            if (null != _mainWindow)
            {
                _mainWindow.SetCurrentPage(PageIndex.Text, _currentDevice);
            }
        }

        /// <summary>
        /// Holds the localized link text; SetValue is called only when the text changes.
        /// </summary>
        public class LinkParam : NotificationBase
        {
            public string LinkText
            {
                get => _linkText;
                set
                {
                    if (_linkText != value)
                    {
                        SetValue(ref _linkText, value);
                    }
                }
            }
            private string _linkText;
        }
    }
}
