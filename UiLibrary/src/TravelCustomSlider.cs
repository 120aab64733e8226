/*
 * Subclasses Slider only to declare properties for its template: three texts and three GridLength
 * proportions, plus its own default style key. Nothing in this class computes these from Minimum,
 * Maximum or Value, and nothing updates them when the value changes, so whoever uses the slider
 * must set the texts and proportions to match its range. The value text itself comes from the
 * inherited Tag rather than a property of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace UiLibrary
{
    /// <summary>
    /// The key travel slider: the range's ends in LeftTopText and RightTopText, the value text (its
    /// Tag) above the thumb track, a band under the track split in LeftLimitProportion,
    /// MiddleLimitProportion and RightLimitProportion, and RightBottomText below it.
    /// </summary>
    public class TravelCustomSlider : Slider
    {
        /// <summary>
        /// The three text properties have no default, so each stays null and shows nothing until
        /// set.
        /// </summary>
        public static readonly DependencyProperty LeftTopTextProperty =
            DependencyProperty.Register("LeftTopText", typeof(string), typeof(TravelCustomSlider));

        public static readonly DependencyProperty RightTopTextProperty =
            DependencyProperty.Register("RightTopText", typeof(string), typeof(TravelCustomSlider));

        public static readonly DependencyProperty RightBottomTextProperty =
            DependencyProperty.Register("RightBottomText", typeof(string), typeof(TravelCustomSlider));

        /// <summary>
        /// The defaults 0*, 1* and 0* give the whole band to the middle part when the three are
        /// used as star sizes of one grid. For example, 1*, 2*, 1* would split the band into a
        /// quarter, a half and a quarter.
        /// </summary>
        public static readonly DependencyProperty LeftLimitProportionProperty =
            DependencyProperty.Register("LeftLimitProportion", typeof(GridLength), typeof(TravelCustomSlider), new PropertyMetadata(new GridLength(0, GridUnitType.Star)));

        /// <summary>
        /// Any GridLength is accepted, including pixel or Auto lengths, so mixing units changes how
        /// the band splits.
        /// </summary>
        public static readonly DependencyProperty MiddleLimitProportionProperty =
            DependencyProperty.Register("MiddleLimitProportion", typeof(GridLength), typeof(TravelCustomSlider), new PropertyMetadata(new GridLength(1, GridUnitType.Star)));

        public static readonly DependencyProperty RightLimitProportionProperty =
            DependencyProperty.Register("RightLimitProportion", typeof(GridLength), typeof(TravelCustomSlider), new PropertyMetadata(new GridLength(0, GridUnitType.Star)));

        /// <summary>
        /// The static constructor points the default style key at this type; without it the plain
        /// Slider style would apply and none of these properties would appear.
        /// </summary>
        static TravelCustomSlider()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TravelCustomSlider), new FrameworkPropertyMetadata(typeof(TravelCustomSlider)));
        }

        public string LeftTopText
        {
            get { return (string)GetValue(LeftTopTextProperty); }
            set { SetValue(LeftTopTextProperty, value); }
        }

        public string RightTopText
        {
            get { return (string)GetValue(RightTopTextProperty); }
            set { SetValue(RightTopTextProperty, value); }
        }

        public string RightBottomText
        {
            get { return (string)GetValue(RightBottomTextProperty); }
            set { SetValue(RightBottomTextProperty, value); }
        }

        public GridLength LeftLimitProportion
        {
            get { return (GridLength)GetValue(LeftLimitProportionProperty); }
            set { SetValue(LeftLimitProportionProperty, value); }
        }

        public GridLength MiddleLimitProportion
        {
            get { return (GridLength)GetValue(MiddleLimitProportionProperty); }
            set { SetValue(MiddleLimitProportionProperty, value); }
        }

        public GridLength RightLimitProportion
        {
            get { return (GridLength)GetValue(RightLimitProportionProperty); }
            set { SetValue(RightLimitProportionProperty, value); }
        }
    }
}
