using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace UiLibrary
{
    /// <summary>
    /// The colour picker the lighting pages show in a Frame. Moving a slider reports the colour
    /// through changed; releasing it confirms the colour through confirm. SetColor shows a colour
    /// and reports it through changed (the constructor does so once for the first colour);
    /// SetColorUiOnly only shows it.
    /// </summary>
    public partial class PageColorPicker : Page
    {
        private readonly Action<Color> _colorChanged;
        private readonly Action<Color> _colorConfirm;
        private bool _isUiOnly = false;

        public PageColorPicker(Window owner, Color color, Action<Color> changed, Action<Color> confirm)
        {
            InitializeComponent();
            _colorChanged = changed;
            _colorConfirm = confirm;
            SetColor(color);
        }

        private Color CurrentColor
        {
            get { return Color.FromRgb((byte)sliderRed.Value, (byte)sliderGreen.Value, (byte)sliderBlue.Value); }
        }

        public void SetColor(Color color)
        {
            SetColorUiOnly(color);
            _colorChanged?.Invoke(color);
        }

        public void SetColorUiOnly(Color color)
        {
            _isUiOnly = true;
            sliderRed.Value = color.R;
            sliderGreen.Value = color.G;
            sliderBlue.Value = color.B;
            bdPreview.Background = new SolidColorBrush(color);
            _isUiOnly = false;
        }

        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_isUiOnly || bdPreview == null)
            {
                return;
            }

            bdPreview.Background = new SolidColorBrush(CurrentColor);
            _colorChanged?.Invoke(CurrentColor);
        }

        private void slider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            _colorConfirm?.Invoke(CurrentColor);
        }
    }
}
