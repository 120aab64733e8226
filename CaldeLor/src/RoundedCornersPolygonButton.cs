/*
 * A CheckBox with a Points dependency property, so a template can draw a polygon outline from it
 * while keeping checked and unchecked state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CaldeLor
{
    public class RoundedCornersPolygonButton : CheckBox
    {
        /// <summary>
        /// The default PointCollection in the metadata is one instance shared by every button that
        /// doesn't assign Points.
        /// </summary>
        public static readonly DependencyProperty PointsProperty =
        DependencyProperty.Register("Points", typeof(PointCollection), typeof(RoundedCornersPolygonButton), new PropertyMetadata(new PointCollection()));

        public PointCollection Points
        {
            get { return (PointCollection)GetValue(PointsProperty); }
            set { SetValue(PointsProperty, value); }
        }
    }
}
