/*
 * Runs a font picker: the constructor fills a combo box with every system font family, sets a size
 * slider and previews the given text. OK and Cancel, by button or by Return and Escape once
 * loaded, each start a closing animation, and only its completion handler sets DialogResult. OK's
 * handler copies the slider value and the selected name into FtFamily and FtSize, which the caller
 * reads afterwards; Cancel leaves them untouched.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Markup;

using BelteTor;
using UiLibrary;
using LangLibrary;
using ToolLibrary;

namespace CaldeLor.Dialogs
{
    public partial class FontDlg : Window, IComponentConnector
    {
        /// <summary>
        /// These result fields are not seeded from the constructor arguments, so after Cancel they
        /// still hold Arial and 25.
        /// </summary>
        public System.Windows.Media.FontFamily FtFamily = new FontFamily("Arial");
        public double FtSize = 25;

        /// <summary>
        /// Set on Loaded; until then Return and Escape are ignored, so a key press cannot start the
        /// closing animation while the window is still opening.
        /// </summary>
        private bool _loadCompleted;

        public FontDlg(System.Windows.Media.FontFamily ftFamily, double ftSize, string text)
        {
            this.InitializeComponent();

            InitDialog(ftFamily, ftSize, text);

            KeyDown += FontDlg_KeyDown;
            this.SourceInitialized += FontDlg_SourceInitialized;
            this.Loaded += FontDlg_Loaded;
        }

        private void FontDlg_Loaded(object sender, RoutedEventArgs e)
        {
            _loadCompleted = true;

            // DragMove is only valid while the left button is down, hence the check. The handler
            // is attached here, so dragging starts working only after load.
            MouseDown += (x, y) =>
            {
                if (y.LeftButton == MouseButtonState.Pressed)
                    DragMove();
            };
        }

        private void FontDlg_SourceInitialized(object sender, System.EventArgs e)
        {
            AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 0, 1, 5, new System.TimeSpan(0, 0, 0, 0, 150), LoadWindowScaleAnimation_Completed);
        }

        private void LoadWindowScaleAnimation_Completed(object sender, System.EventArgs e)
        {
        }

        private void FontDlg_KeyDown(object sender, KeyEventArgs e)
        {
            if (_loadCompleted)
            {
                if(Key.Return == e.Key)
                {
                    // Reuses the button handlers with null arguments, which they never read.
                    this.btnOK_Click(null, null);
                }
                else if(Key.Escape == e.Key)
                {
                    this.btnCancel_Click(null, null);
                }
            }
        }

        private void InitDialog(System.Windows.Media.FontFamily ftFamily, double ftSize, string text)
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // Both branches add exactly one name per family and index counts every family, so
            // index equals that name's position in myFonts. currentIndex stays 0, the first font,
            // if nothing matches, and the last match wins if several do; a match on the third
            // family gives 2.
            List<string> myFonts = new List<string>();
            int currentIndex = 0;
            int index = 0;
            foreach (FontFamily fontFamily in Fonts.SystemFontFamilies)
            {
                LanguageSpecificStringDictionary langSpecFontFamilyNameDictionary = fontFamily.FamilyNames;
                // A family with a zh-cn name is listed and compared under that name, any other
                // under its Source.
                if (langSpecFontFamilyNameDictionary.ContainsKey(XmlLanguage.GetLanguage("zh-cn")))
                {
                    string fontName;
                    langSpecFontFamilyNameDictionary.TryGetValue(XmlLanguage.GetLanguage("zh-cn"), out fontName);
                    myFonts.Add(fontName);
                    if (fontName == ftFamily.Source)
                        currentIndex = index;
                }
                else
                {
                    myFonts.Add(fontFamily.Source);
                    if (fontFamily.Source == ftFamily.Source)
                        currentIndex = index;
                }

                index++;
            }

            cmbbFonts.ItemsSource = myFonts;
            cmbbFonts.SelectedIndex = currentIndex;

            // Slider coerces Value into 8 to 300, so an ftSize of 400 shows as 300 while the
            // preview below still gets 400 until the slider is next released.
            sliderFontSize.Minimum = 8d;
            sliderFontSize.Maximum = 300d;
            sliderFontSize.Value = ftSize;

            this.lbPreviewText.FontFamily = ftFamily;
            this.lbPreviewText.FontSize = ftSize;

            // Null or empty text keeps the preview label's existing content.
            if (text != null && text.Length > 0)
            {
                this.lbPreviewText.Content = text;
            }
        }

        private void QuitWindowScaleAnimation_Completed(object sender, System.EventArgs e)
        {
            // 将字体大小和字体名记录下来
            FtSize = sliderFontSize.Value;
            // With no selection FtFamily keeps its previous value; items are the strings built in
            // InitDialog, so the cast holds.
            if (cmbbFonts.SelectedItem != null)
                FtFamily = new FontFamily((string)cmbbFonts.SelectedItem);

            DialogResult = true;
        }

        private void CloseWindowScaleAnimation_Completed(object sender, System.EventArgs e)
        {
            DialogResult = false;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 1.0, 0.0, 5, new System.TimeSpan(0, 0, 0, 0, 150), QuitWindowScaleAnimation_Completed);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 1.0, 0.0, 5, new System.TimeSpan(0, 0, 0, 0, 150), CloseWindowScaleAnimation_Completed);
        }

        private void sliderFontSize_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            Slider slider = sender as Slider;
            if (slider != null)
            {
                // The preview follows the slider only on mouse release, not on every value change.
                this.lbPreviewText.FontSize = slider.Value;
            }
        }

        private void cmbbFonts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            if (comboBox != null)
            {
                if (comboBox.SelectedItem != null)
                {
                    string fontName = comboBox.SelectedItem as string;
                    this.lbPreviewText.FontFamily = new System.Windows.Media.FontFamily(fontName);
                }
            }
        }
    }
}
