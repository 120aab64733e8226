/*
 * A modal font picker fills a combo box with every installed font family and preselects the one
 * matching the given family. A size slider from 8 to 300 drives a preview label. The dialog scales
 * in when its source is initialized and scales out on OK or Cancel. Only the OK path copies the
 * slider value and combo selection into the public FtSize and FtFamily fields and then sets
 * DialogResult to true. Enter and Escape trigger the buttons once Loaded has run, and a
 * left-button press on the window drags it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CaldeLor.WPFWindows
{
    /// <summary>
    /// FontDlg.xaml 的交互逻辑
    /// </summary>
    public partial class FontDlg : Window
    {
        /// <summary>
        /// This is set on Loaded and never cleared, so Enter and Escape work from then on.
        /// </summary>
        private bool _loadCompleted;

        /// <summary>
        /// These fields hold the results for the caller. They start as Arial and 25, not the
        /// constructor arguments, and change only when OK completes, so read them only after
        /// DialogResult is true.
        /// </summary>
        public FontFamily FtFamily = new FontFamily("Arial");       // 字体
        public double FtSize = 25;                                 // 大小
        public FontDlg(FontFamily ftFamily, double ftSize, string text)
        {
            InitializeComponent();

            InitDialog(ftFamily, ftSize, text);

            this.KeyDown += FontDlg_KeyDown;
            this.SourceInitialized += FontDlg_SourceInitialized;
            this.Loaded += FontDlg_Loaded;
        }

        private void FontDlg_Loaded(object sender, RoutedEventArgs e)
        {
            _loadCompleted = true;
            // DragMove must be called while the left button is down, hence the check. Presses that
            // a child control handles do not bubble up to this handler.
            this.MouseDown += (x, y) =>
            {
                if (y.LeftButton == MouseButtonState.Pressed)
                {
                    this.DragMove();
                }
            };
        }

        private void FontDlg_SourceInitialized(object sender, EventArgs e)
        {
            UiLibrary.AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 0.0, 1.0, 5, new TimeSpan(0, 0, 0, 0, 150), LoadWindowScaleAnimation_Completed);
        }

        private void LoadWindowScaleAnimation_Completed(object sender, EventArgs e)
        {

        }

        private void FontDlg_KeyDown(object sender, KeyEventArgs e)
        {
            if (!_loadCompleted) return;

            if (e.Key == Key.Enter)
            {
                btnOK_Click(null, null);
            }
            else if (e.Key == Key.Escape)
            {
                btnCancel_Click(null, null);
            }
        }

        private void InitDialog(FontFamily ftFamily, double ftSize, string text)
        {
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            
            bdMain.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);

            // 字符
            System.Collections.Generic.List<string> items = new System.Collections.Generic.List<string>();
            // When no family matches, currentIndex stays 0 and the first listed font is
            // preselected.
            int currentIndex = 0;
            int i = 0;
            // Exactly one name is added per family and i counts every family, so when a match is
            // found, i is the index of the item just added.
            foreach (System.Windows.Media.FontFamily fontFamilyItem in System.Windows.Media.Fonts.SystemFontFamilies)
            {
                System.Windows.Media.LanguageSpecificStringDictionary languageSpecificStirngDictionary = fontFamilyItem.FamilyNames;
                // A family with a zh-cn entry in FamilyNames is listed and matched by that
                // localized name; other families use Source. For such a family, ftFamily.Source
                // must equal the zh-cn name for it to be preselected; its Source alone would not
                // match.
                if (languageSpecificStirngDictionary.ContainsKey(System.Windows.Markup.XmlLanguage.GetLanguage("zh-cn")))
                {
                    languageSpecificStirngDictionary.TryGetValue(System.Windows.Markup.XmlLanguage.GetLanguage("zh-cn"), out string fontName);
                    items.Add(fontName);
                    if (fontName == ftFamily.Source)
                    {
                        currentIndex = i;
                    }
                }
                else
                {
                    items.Add(fontFamilyItem.Source);
                    if (fontFamilyItem.Source == ftFamily.Source)
                    {
                        currentIndex = i;
                    }
                }
                i++;
            }
            cmbbFonts.ItemsSource = items;
            cmbbFonts.SelectedIndex = currentIndex;

            // 大小
            sliderFontSize.Minimum = 8;
            // Value is set after the range, so the slider coerces ftSize into 8 to 300. For
            // example, 500 becomes 300, and FtSize later reads that coerced value.
            sliderFontSize.Maximum = 300;
            sliderFontSize.Value = ftSize;

            // 预览
            lbPreviewText.FontFamily = ftFamily;
            lbPreviewText.FontSize = ftSize;
            // When text is null or empty, the preview label keeps its existing content.
            if (text != null && text.Length>0)
            {
                lbPreviewText.Content = text;
            }

            LanguageChanged();
            ThemeChanged();
        }

        private void LanguageChanged()
        {
            lbTip.Content = Global.CurrentLang.MergeString(LangLibrary.LangIndex.zero, LangLibrary.LangIndex.font_preview_btn);
            lbFont.Content = string.Format("{0} :", Global.CurrentLang.GetString(LangLibrary.LangIndex.font_preview_btn));
            lbSize.Content = Global.CurrentLang.MergeString(LangLibrary.LangIndex.font_preview_btn,LangLibrary.LangIndex.size) + " :";
            lbPreview.Content = string.Format("{0} :", Global.CurrentLang.GetString(LangLibrary.LangIndex.preview));
            btnOK.Content = Global.CurrentLang.GetString(LangLibrary.LangIndex.sure);
            btnCancel.Content = Global.CurrentLang.GetString(LangLibrary.LangIndex.cancel);
        }

        /// <summary>
        /// This runs once from InitDialog with the current Global.theme. Dark uses RGB 26, 67 and
        /// 49 backgrounds with theme-colored labels; light uses white and RGB 208 backgrounds with
        /// black labels.
        /// </summary>
        private void ThemeChanged()
        {
            if (Global.theme.Mode == UiLibrary.ThemeColorIndex.Dark)
            {
                gdMain.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(26, 26, 26));
                lbTip.Foreground = lbFont.Foreground = lbSize.Foreground = lbPreview.Foreground = lbPreviewText.Foreground = new SolidColorBrush(Global.COLOR_THEME);
                btnOK.Background = btnCancel.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(67, 67, 67));
                btnOK.Foreground = btnCancel.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                cmbbFonts.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(49, 49, 49));
                cmbbFonts.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                sliderFontSize.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(49, 49, 49));
                sliderFontSize.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
            }
            else
            {
                gdMain.Background = new SolidColorBrush(Global.COLOR_WHITE);
                lbTip.Foreground = lbFont.Foreground = lbSize.Foreground = lbPreview.Foreground = lbPreviewText.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                btnOK.Background = btnCancel.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(208, 208, 208));
                btnOK.Foreground = btnCancel.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                cmbbFonts.Background = new SolidColorBrush(Global.COLOR_WHITE);
                cmbbFonts.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(49, 49, 49));
                sliderFontSize.Background = new SolidColorBrush(Global.COLOR_WHITE);
                sliderFontSize.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
            }
        }

        private void QuitWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            // The results are read here, after the close animation, not in btnOK_Click. Cancel
            // goes to CloseWindowScaleAnimation_Completed instead and leaves both fields
            // unchanged.
            FtSize = sliderFontSize.Value;
            if (cmbbFonts.SelectedItem != null)
            {
                // The combo holds name strings, some of them localized, so a new FontFamily is
                // built from the selected name. With nothing selected, FtFamily keeps its previous
                // value.
                FtFamily =new FontFamily(cmbbFonts.SelectedItem as string);
            }
            this.DialogResult = true;
        }

        private void CloseWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            this.DialogResult = false;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            UiLibrary.AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 1.0, 0.0, 5, new TimeSpan(0, 0, 0, 0, 150), QuitWindowScaleAnimation_Completed);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            UiLibrary.AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 1.0, 0.0, 5, new TimeSpan(0, 0, 0, 0, 150), CloseWindowScaleAnimation_Completed);
        }

        /// <summary>
        /// The preview size changes only when a mouse button is released over the slider, not on
        /// every change of its value.
        /// </summary>
        private void sliderFontSize_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            Slider slider = sender as Slider;
            if (slider != null)
            {
                lbPreviewText.FontSize = slider.Value;
            }
        }

        /// <summary>
        /// The preview family is rebuilt from the selected name string; a null selection leaves the
        /// preview unchanged.
        /// </summary>
        private void cmbbFonts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cbbFonts = sender as ComboBox;
            if (cbbFonts !=null && cbbFonts.SelectedItem != null)
            {
                string fontName = cbbFonts.SelectedItem as string;
                lbPreviewText.FontFamily = new FontFamily(fontName);
            }
        }
    }
}
