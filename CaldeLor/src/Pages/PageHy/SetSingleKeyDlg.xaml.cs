using System.Windows;
using BelteTor;
using LangLibrary;

namespace CaldeLor.Pages.PageHy
{
    /// <summary>
    /// Single-trigger travel of the keys picked on PageStrokeHy: OK hands the travel (mm) to the
    /// page in SingTriggerTravel; the page saves it after the window has closed with DlgResult.
    /// </summary>
    public partial class SetSingleKeyDlg : Window
    {
        public bool DlgResult;

        private PageStrokeHy _pageStrokeHy;

        public SetSingleKeyDlg(HyKeyboard keyboard, PageStrokeHy pageStrokeHy)
        {
            InitializeComponent();
            _pageStrokeHy = pageStrokeHy;
            sldStroke.Minimum = keyboard.TravelArray[0];
            sldStroke.Maximum = keyboard.TravelArray[1];
            sldStroke.TickFrequency = keyboard.TravelStep;
            // The keyboard-wide trigger travel, in tenths of a millimetre as PageStrokeHy reads it.
            sldStroke.Value = keyboard.KeySensitivities.Dbi / 10d;
            btnCancel.Content = LangLibrary.Language.GetText(LangKey.Cancel);
            btnOK.Content = LangLibrary.Language.GetText(LangKey.OK);
        }

        private void sldStroke_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            tbkStroke.Text = string.Format("{0:f2}mm", sldStroke.Value);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DlgResult = false;
            Close();
        }

        private void btnSetOk_Click(object sender, RoutedEventArgs e)
        {
            DlgResult = true;
            _pageStrokeHy.SingTriggerTravel = sldStroke.Value;
            Close();
        }
    }
}
