/*
 * Dialog for setting a single trigger travel value with one slider. InitWnd takes the range and
 * step from the keyboard's TravelArray and TravelStep and starts from the current sensitivity,
 * which is stored in 0.02 mm units. Each slider change moves an axis image and shows the value in
 * the text box. Typed text is checked per keystroke and reaches the slider on Enter. OK writes the
 * millimetre value to the stroke page's SingTriggerTravel before the closing animation; Cancel
 * only clears DlgResult.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Input;

using UiLibrary;
using BelteTor;
namespace CaldeLor.Pages.PageHy
{
    public partial class SetSingleKeyDlgOHIDV2 : Window
    {
        HyOHIDKeyboard _keyboard;
        PageStrokeHyOHIDV2 _pageStrokeHy;
        /// <summary>
        /// Stays false unless OK is clicked.
        /// </summary>
        public bool DlgResult = false;
       
        public SetSingleKeyDlgOHIDV2(HyOHIDKeyboard keyboard,
                                 PageStrokeHyOHIDV2 pageStrokeHy)
            
        {
            _keyboard = keyboard;
            _pageStrokeHy = pageStrokeHy;
            InitializeComponent();
            this.SourceInitialized += SetSingleKeyDlg_SourceInitialized;
            this.Loaded += SetSingleKeyDlg_Loaded;
            this.Unloaded += SetSingleKeyDlg_Unloaded;
            InitWnd();
        }

        private void SetSingleKeyDlg_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void SetSingleKeyDlg_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void SetSingleKeyDlg_SourceInitialized(object sender, EventArgs e)
        {

        }
        private void LoadWindowScaleAnimation_Completed(object sender, EventArgs e)
        {

        }

        public void InitWnd()
        {
            // Maximum is set before Minimum, and the keyboard's step sets the tick spacing.
            sldStroke.Maximum = _keyboard.TravelArray[1];
            sldStroke.Minimum = _keyboard.TravelArray[0];
            sldStroke.TickFrequency = _keyboard.TravelStep;
            // Converts stored steps to millimetres; 75 steps give 1.50 mm.
            sldStroke.Value = _keyboard.KeySensitivities.Dt_dB*0.02;

            tbkPress.Text = string.Format("{0:f2}",  sldStroke.Value);

        }

 
   
        
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed) DragMove();
        }
  
        private void sldStroke_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Offset is 0 at the slider's maximum and grows more negative as the value drops; with
            // Maximum 4.0 and value 2.0 it is (0.5 - 1) * 30 = -15.
            double len = ((sldStroke.Value / sldStroke.Maximum) - 1) * 30;
            imgAxisTop.Margin = new Thickness(10, len, 0, 0);
            sldStroke.Tag = string.Format("{0:f2}mm", sldStroke.Value);

            tbkPress.Text  = string.Format("{0:f2}", sldStroke.Value);
        }

        private void btnResetll_Click(object sender, RoutedEventArgs e)
        {
            // Delegates to the stroke page; the slider value and DlgResult are left unchanged.
            _pageStrokeHy.ResetAllKeyTravel();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DlgResult = false;   
            UiLibrary.AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 1, 0, 5, TimeSpan.FromMilliseconds(200), CloseWindowScaleAnimation_Completed);
                 

        }


        private void btnSetOk_Click(object sender, RoutedEventArgs e)
        {
            DlgResult = true;            
            // Passes millimetres, not 0.02 mm steps, to the stroke page.
            _pageStrokeHy.SingTriggerTravel = sldStroke.Value;
            UiLibrary.AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 1, 0, 5, TimeSpan.FromMilliseconds(200), CloseWindowScaleAnimation_Completed);
           
        }

        private void btnResetSld_Click(object sender, RoutedEventArgs e)
        {
            // Uses the third default sensitivity entry as the single-key default.
            sldStroke.Value = _keyboard.DefaultSensitivities[2];
        }

        private void CloseWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Same keystroke filter as the quick-trigger dialog, with the upper bound taken from the
        /// keyboard's TravelArray[1].
        /// </summary>
        private void tbk_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {

            TextBox text = sender as TextBox;
            if (text != null)
            {
                var SelectionStart = text.SelectionStart;
                var SelectionLength = text.SelectionLength;
                String existingTxt = text.Text;

                string futureTxt;
                if (SelectionLength > 0)
                {
                    // Selected text is replaced by the keystroke, so the check sees the text as it
                    // would look after the input.
                    futureTxt = existingTxt.Substring(0, SelectionStart) + e.Text + existingTxt.Substring(SelectionLength + SelectionStart);
                }
                else
                {
                    futureTxt = existingTxt.Substring(0, SelectionStart) + e.Text + existingTxt.Substring(SelectionStart);
                }

                if (existingTxt.IndexOf(".")>=0&&e.Text==".")
                {
                    e.Handled = true;
                    return;
                }         

                double num;
                if(double.TryParse(futureTxt, out num))
                {
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                    return;
                }

                // Only the upper bound is checked here; the slider keeps values at or above its
                // Minimum once Enter applies the text.
                if(num <= _keyboard.TravelArray[1])
                {
                    e.Handled = false;
                    return;
                }
                else
                {
                    e.Handled = true;
                    return;
                }

            }
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter applies the typed number; ValueChanged then moves the axis image and reformats
            // the text.
            if (e.Key == Key.Return)
            {
                if (tbkPress.IsFocused)
                {
                    double value;
                    if (double.TryParse(tbkPress.Text, out value))
                        sldStroke.Value = value;
                }
            }
        }
    }
}
