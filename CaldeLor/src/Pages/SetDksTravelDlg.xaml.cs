/*
 * A modal dialog that edits one byte with a slider whose bounds are a two-element millimetre range
 * multiplied by ten. The slider's change handler keeps Travel and the millimetre label in step. OK
 * and Cancel only set DialogResult, so the caller reads Travel after ShowDialog returns true.
 */
using System.Windows;
using BelteTor;

namespace CaldeLor.Pages
{
    /// <summary>
    /// Sets the DKS trigger travel, in 0.1 mm, within the keyboard's travel range (TravelArray, mm).
    /// </summary>
    public partial class SetDksTravelDlg : Window
    {
        public byte Travel { get; private set; }

        /// <summary>
        /// With no device, or no TravelArray, the range falls back to 0.1..4.0 mm, which gives
        /// slider bounds 1..40.
        /// </summary>
        public SetDksTravelDlg(HyDeviceBase device, byte travel)
            : this(device?.TravelArray ?? new double[] { 0.1, 4.0 }, travel)
        {
        }

        /// <summary> range: the lowest and highest travel, mm </summary>
        protected SetDksTravelDlg(double[] range, byte travel)
        {
            InitializeComponent();
            sldTravel.Minimum = range[0] * 10;
            sldTravel.Maximum = range[1] * 10;
            sldTravel.Value = travel;
            // Travel is read back from the slider instead of copying the argument, so a value
            // outside the bounds arrives already coerced. For example, travel 50 with maximum 40
            // gives 40.
            Travel = (byte)sldTravel.Value;
        }

        private void sldTravel_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The cast truncates, so a slider value of 25.7 stores 25, shown as 2.5mm.
            Travel = (byte)e.NewValue;
            if (tbTravel != null)
            {
                tbTravel.Text = string.Format("{0}mm", Travel / 10.0);
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
