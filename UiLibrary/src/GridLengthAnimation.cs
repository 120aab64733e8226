/*
 * Blends the Value of From and To by the clock's progress on every tick and returns a pixel
 * GridLength, whatever unit From and To carry. The animated property's own current value
 * (defaultOriginValue) is never used, so From must be set explicitly or the animation starts from
 * the default GridLength.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace UiLibrary
{
    /// <summary>
    /// Animates a GridLength (the Width of a ColumnDefinition, the Height of a RowDefinition) from
    /// From to To, in pixels.
    /// </summary>
    public class GridLengthAnimation : AnimationTimeline
    {
        public static readonly DependencyProperty FromProperty =
            DependencyProperty.Register("From", typeof(GridLength), typeof(GridLengthAnimation));

        public static readonly DependencyProperty ToProperty =
            DependencyProperty.Register("To", typeof(GridLength), typeof(GridLengthAnimation));

        public GridLength From
        {
            get { return (GridLength)GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }

        public GridLength To
        {
            get { return (GridLength)GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }

        /// <summary>
        /// Limits this animation to GridLength properties; WPF rejects applying it to a property of
        /// any other type.
        /// </summary>
        public override Type TargetPropertyType
        {
            get { return typeof(GridLength); }
        }

        public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock)
        {
            // CurrentProgress is null while the clock is not active, and treating that as 0 yields
            // the From value.
            double progress = animationClock.CurrentProgress ?? 0;
            // Linear blend: From 100, To 300 and progress 0.25 give 100 + (300 - 100) * 0.25 = 150
            // pixels.
            return new GridLength(From.Value + (To.Value - From.Value) * progress);
        }

        /// <summary>
        /// Freezable cloning and freezing create copies through this factory, so it must return
        /// this exact type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new GridLengthAnimation();
        }
    }
}
