/*
 * Collapsible frame that hosts a ParamModule in frameModule and can shrink to a 40-high header.
 * InitControl stores the window and device and decides whether the toggle and tip buttons appear,
 * and SetNormalSize records the expanded height. Clicking the toggle or pressing the left button
 * on the grid calls SwitchSize, which animates between the two heights and fades the tip button,
 * while SetMinSize jumps to a size without animation.
 */
using BelteTor;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using UiLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// ParamFrameCollapsible.xaml 的交互逻辑
    /// </summary>
    public partial class ParamFrameCollapsible : NotifyUserControl
    {
        private Visibility _isMinSizeAble;
        private Visibility _isTipVisible;

        /// <summary>
        /// Set only by InitControl, which subclasses call and may override.
        /// </summary>
        protected MainWindow _mainWindow;

        protected DeviceBase _currentDevice;
        protected bool _isMinSize = false;
        protected double _normalHeight;

        protected virtual void InitControl(MainWindow mainWindow, DeviceBase device, bool showTip, bool showToggle)
        {
            _mainWindow = mainWindow;
            _currentDevice = device;
            // btnMin and btnTip bind to this control's visibility properties; Collapsed removes
            // them from layout when they are not wanted.
            btnMin.DataContext = this;
            btnTip.DataContext = this;
            IsMinSizeAble = showToggle ? Visibility.Visible : Visibility.Collapsed;
            IsTipVisible = showTip ? Visibility.Visible : Visibility.Collapsed;
        }

        public ParamModule GetControlModule()
        {
            return frameModule.Content as ParamModule;
        }

        public void SetByProfile()
        {
            // Does nothing when frameModule holds no ParamModule.
            ParamModule module = GetControlModule();
            if (module != null)
                module.SetByProfile();
        }

        public Visibility IsMinSizeAble
        {
            get => _isMinSizeAble;
            set => SetValue(ref _isMinSizeAble, value);
        }

        public Visibility IsTipVisible
        {
            get => _isTipVisible;
            set => SetValue(ref _isTipVisible, value);
        }

        public virtual void SetNormalSize(double normalHeight)
        {
            _normalHeight = normalHeight;
            // A height recorded while collapsed takes effect only at the next expand.
            if (!_isMinSize)
            {
                Height = _normalHeight;
            }
        }


        public void SetMinSize(bool isMinSize)
        {
            // Unlike SwitchSize, this ignores IsMinSizeAble and applies the height at once.
            _isMinSize = isMinSize;

            if (_isMinSize)
            {
                Height = 40;
            }
            else
            {
                Height = _normalHeight;
            }

            IsTipVisible = _isMinSize ? Visibility.Hidden : Visibility.Visible;
        }

        public virtual void SwitchSize()
        {
            // When the toggle is not Visible, calls change nothing.
            if (IsMinSizeAble == Visibility.Visible)
            {
                _isMinSize = !_isMinSize;
                if (_isMinSize)
                {
                    AnimationEffect.HeightScale(this, _normalHeight, 40, 200, HeightScale_Completed);
                }
                else
                {
                    AnimationEffect.HeightScale(this, 40, _normalHeight, 200, HeightScale_Completed);
                }
                IsTipVisible = _isMinSize ? Visibility.Hidden : Visibility.Visible;
            }
        } 

        public void HeightScale_Completed(object sender, EventArgs e)
        {
            // Removes itself from the clock group and writes the animation's To value into the
            // target's Height, so Height holds the final size as a plain value; the target and
            // value come from the first child clock's DoubleAnimation.
            ClockGroup cg = sender as ClockGroup;
            if (cg != null)
            {
                cg.Completed -= HeightScale_Completed;
                DoubleAnimation daAnim = (DoubleAnimation)cg.Children[0].Timeline;
                FrameworkElement eleTarget = Storyboard.GetTarget(daAnim) as FrameworkElement;
                eleTarget.Height = (double)daAnim.To;
            }
        }

        protected bool IsMinSize
        {
            get => _isMinSize;
        }

        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            SwitchSize();
            // IsMinSize already holds the new state after SwitchSize, so collapsing fades btnTip
            // out and expanding fades it in.
            if (IsMinSize)
            {
                AnimationEffect.OpacityAnimationShow(btnTip, 1.0, 0.0, 200);
            }
            else
            {
                AnimationEffect.OpacityAnimationShow(btnTip, 0.0, 1.0, 200);
            }
        } 

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                SwitchSize();
                if (IsMinSize)
                {
                    AnimationEffect.OpacityAnimationShow(btnTip, 1.0, 0.0, 200);
                }
                else
                {
                    AnimationEffect.OpacityAnimationShow(btnTip, 0.0, 1.0, 200);
                }
            }
                
        }

    }
}
