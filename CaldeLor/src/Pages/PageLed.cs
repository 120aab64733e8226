using BelteTor;
using CaldeLor.Pages.PageModule;
using System.Collections.ObjectModel;
using System.Windows.Media;
using UiLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// What made the colour of the LED page change.
    /// </summary>
    public enum ColorChangeCause
    {
        ClickColorBlock = 0, PickColor, SelectCustomColor, AddCustomColor, DeleteCustomColor
    }

    /// <summary>
    /// How the LED page's colours are chosen: none, random, or the custom colour list.
    /// </summary>
    public enum ColorSelecteMode
    {
        None = 0, Random, Custom
    }

    /// <summary>
    /// Base of the lighting pages (slot 6): the device's LED, one region page per LED region, the
    /// effect picture, the colour picker and the profile's custom colours.
    /// </summary>
    public class PageLed : NavigationPage
    {
        protected ObservableCollection<Color> _obscCustomColor = new ObservableCollection<Color>();
        protected int _currentColorId;
        protected int _currentRegionId;
        protected PageLedRegion[] _pageRegions;
        protected Color _customColor;
        protected PageColorPicker _pageColorPicker;
        protected PageLedEffect _pageLedEffect;
        /// <summary>
        /// The page width the layout was made for; the effect picture zooms by ActualWidth / _normalWidth.
        /// </summary>
        protected double _normalWidth;

        public override PageIndex PageId
        {
            get { return PageIndex.Led; }
        }

        protected ILed _currentLed
        {
            get { return fm as ILed; }
        }

        private Color _currentColor;
        public Color CurrentColor
        {
            get { return _currentColor; }
            set { SetValue(ref _currentColor, value, true, "CurrentColor"); }
        }

        private string _slow;
        public string Slow
        {
            get { return _slow; }
            set { SetValue(ref _slow, value, true, "Slow"); }
        }

        private string _normal;
        public string Normal
        {
            get { return _normal; }
            set { SetValue(ref _normal, value, true, "Normal"); }
        }

        private string _fast;
        public string Fast
        {
            get { return _fast; }
            set { SetValue(ref _fast, value, true, "Fast"); }
        }
    }
}
