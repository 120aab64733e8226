using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace UiLibrary
{
    /// <summary>
    /// The animations of the app's pages and windows. The Storyboard ones raise completed with the
    /// ClockGroup as sender (its Children[0].Timeline is the animation, Storyboard.GetTarget gives the
    /// element); AnimationTrans and AnimationShowNotification raise it with the AnimationClock.
    /// </summary>
    public static class AnimationEffect
    {
        /// <summary>
        /// Scales the element from from to to around (centerX, centerY), relative to its size. A
        /// window takes no transform, so its content is scaled.
        /// </summary>
        public static void ScaleEasingAnimationShow(this FrameworkElement element, double centerX, double centerY, double from, double to, int power, TimeSpan duration, EventHandler completed)
        {
            FrameworkElement target = element;
            if (element is Window window && window.Content is FrameworkElement content)
            {
                target = content;
            }

            target.RenderTransformOrigin = new Point(centerX, centerY);
            target.RenderTransform = new ScaleTransform(from, from);
            var ease = new PowerEase { Power = power, EasingMode = EasingMode.EaseOut };
            var sb = new Storyboard();
            sb.Children.Add(Animation(target, "RenderTransform.ScaleX", new DoubleAnimation(from, to, new Duration(duration)) { EasingFunction = ease }));
            sb.Children.Add(Animation(target, "RenderTransform.ScaleY", new DoubleAnimation(from, to, new Duration(duration)) { EasingFunction = ease }));
            Begin(sb, completed);
        }

        public static void ScaleEasingAnimationShow(this FrameworkElement element, double from, double to, int power = 0, TimeSpan duration = default(TimeSpan), EventHandler completed = null)
        {
            ScaleEasingAnimationShow(element, 0.5, 0.5, from, to, power, duration, completed);
        }

        /// <summary>
        /// Turns the element around its centre from from to to degrees, over and over (the wait
        /// pointer of the wait dialogs).
        /// </summary>
        public static void RoateEasingAnimationShow(this FrameworkElement element, double from, double to, int power, TimeSpan duration, EventHandler completed = null)
        {
            element.RenderTransformOrigin = new Point(0.5, 0.5);
            element.RenderTransform = new RotateTransform(from);
            var da = new DoubleAnimation(from, to, new Duration(duration))
            {
                EasingFunction = new PowerEase { Power = power, EasingMode = EasingMode.EaseInOut },
                RepeatBehavior = RepeatBehavior.Forever
            };
            var sb = new Storyboard();
            sb.Children.Add(Animation(element, "RenderTransform.Angle", da));
            Begin(sb, completed);
        }

        public static void OpacityAnimationShow(this UIElement element, double from, double to, double milliseconds, EventHandler completed = null)
        {
            var sb = new Storyboard();
            sb.Children.Add(Animation(element, "Opacity", new DoubleAnimation(from, to, new Duration(TimeSpan.FromMilliseconds(milliseconds)))));
            Begin(sb, completed);
        }

        /// <summary>
        /// Sizes the element's height from from to to. The animation stops at its end, so the
        /// completed handler keeps the end value by setting Height to it.
        /// </summary>
        public static void HeightScale(FrameworkElement element, double from, double to, double milliseconds, EventHandler completed = null)
        {
            var da = new DoubleAnimation(from, to, new Duration(TimeSpan.FromMilliseconds(milliseconds))) { FillBehavior = FillBehavior.Stop };
            var sb = new Storyboard();
            sb.Children.Add(Animation(element, "Height", da));
            Begin(sb, completed);
        }

        /// <summary>
        /// Sizes the column from its actual width to width pixels; the completed handler keeps the
        /// end value by setting Width to the animation's To.
        /// </summary>
        public static void GridColumnWidthScale(ColumnDefinition column, double width, double milliseconds, EventHandler completed = null)
        {
            var gla = new GridLengthAnimation
            {
                From = new GridLength(column.ActualWidth),
                To = new GridLength(width),
                Duration = new Duration(TimeSpan.FromMilliseconds(milliseconds)),
                FillBehavior = FillBehavior.Stop
            };
            var sb = new Storyboard();
            sb.Children.Add(Animation(column, "Width", gla));
            Begin(sb, completed);
        }

        public static void GridColumnHeightScale(RowDefinition row, double height, double milliseconds, EventHandler completed = null)
        {
            var gla = new GridLengthAnimation
            {
                From = new GridLength(row.ActualHeight),
                To = new GridLength(height),
                Duration = new Duration(TimeSpan.FromMilliseconds(milliseconds)),
                FillBehavior = FillBehavior.Stop
            };
            var sb = new Storyboard();
            sb.Children.Add(Animation(row, "Height", gla));
            Begin(sb, completed);
        }

        /// <summary>
        /// Slides the window horizontally, Left from from to to.
        /// </summary>
        public static void AnimationTrans(Window window, double from, double to, double milliseconds, EventHandler completed = null)
        {
            var da = new DoubleAnimation(from, to, new Duration(TimeSpan.FromMilliseconds(milliseconds)));
            if (completed != null)
            {
                da.Completed += completed;
            }
            window.BeginAnimation(Window.LeftProperty, da);
        }

        /// <summary>
        /// Fades the notification area of the main window in or out.
        /// </summary>
        public static void AnimationShowNotification(this Grid grid, double from, double to, double milliseconds, EventHandler completed = null)
        {
            var da = new DoubleAnimation(from, to, new Duration(TimeSpan.FromMilliseconds(milliseconds)));
            if (completed != null)
            {
                da.Completed += completed;
            }
            grid.BeginAnimation(UIElement.OpacityProperty, da);
        }

        private static Timeline Animation(DependencyObject target, string path, Timeline animation)
        {
            Storyboard.SetTarget(animation, target);
            Storyboard.SetTargetProperty(animation, new PropertyPath(path));
            return animation;
        }

        private static void Begin(Storyboard sb, EventHandler completed)
        {
            if (completed != null)
            {
                sb.Completed += completed;
            }
            sb.Begin();
        }
    }
}
