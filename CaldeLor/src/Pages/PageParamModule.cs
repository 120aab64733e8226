/*
 * Base page for collapsible settings panels. It keeps a collapsed flag, the expanded height and
 * the visibility of the minimize and tip buttons, and raises PropertyChanged for the two
 * visibility properties so bindings update. SetNormalSize records the expanded height, SetMinSize
 * jumps straight to 40 or to that height, and SwitchSize animates between the two when minimizing
 * is allowed. HeightScale_Completed is passed to the animation helper and writes the final height
 * back to the element when the animation ends, and subclasses supply SetByProfile to load values
 * from the device profile.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using UiLibrary;

namespace CaldeLor.Pages
{
    public abstract class PageParamModule : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// Collapsed flag shared with subclasses; outside code reads it through the read-only
        /// IsMinSize.
        /// </summary>
        protected bool _isMinSize;

        /// <summary>
        /// Stays 0 until SetNormalSize is called, so expanding before then targets a height of 0.
        /// </summary>
        protected double _normalHeight;

        #region 按钮可见性

        private Visibility _isMinSizeAble;

        private Visibility _isTipVisible;

        #endregion

        public abstract void SetByProfile();

        #region 属性改变

        /// <summary>
        /// The field: target puts NonSerialized on the event's backing field, so subscribers are
        /// left out if the page is serialized.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 属性值改变
        /// </summary>
        /// <param name="propertyName"></param>
        public void NotifyPropertyChanged(string propertyName = "")
        {
            // With no subscribers nothing is raised; an empty propertyName, the default, signals
            // in the INotifyPropertyChanged convention that all properties changed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region 大小相关

        public Visibility IsMinSizeAble
        {
            get
            {
                return this._isMinSizeAble;
            }

            set
            {
                // The event fires only on a real change, so assigning the same visibility twice
                // triggers no binding update.
                if (this._isMinSizeAble != value)
                {
                    this._isMinSizeAble = value;
                    this.NotifyPropertyChanged("IsMinSizeAble");
                }
            }
        }

        public Visibility IsTipVisible
        {
            get
            {
                return this._isTipVisible;
            }

            set
            {
                if (this._isTipVisible != value)
                {
                    this._isTipVisible = value;
                    this.NotifyPropertyChanged("IsTipVisible");
                }
            }
        }

        /// <summary>
        /// 设置正常高度
        /// </summary>
        /// <param name="normalHeight"></param>
        public virtual void SetNormalSize(double normalHeight)
        {
            _normalHeight = normalHeight;

            // While collapsed the page stays at 40; the new height is only stored and is used at
            // the next expand.
            if (!_isMinSize)
            {
                this.Height = _normalHeight;
            }
        }

        /// <summary>
        /// 直接设置为最小化
        /// </summary>
        /// <param name="isMinSize"></param>
        public void SetMinSize(bool isMinSize)
        {
            _isMinSize = isMinSize;

            if (_isMinSize)
            {
                // 40 is the collapsed height, the same value SwitchSize animates to.
                this.Height = 40;
            }
            else
            {
                this.Height = _normalHeight;
            }

            // The tip is hidden while collapsed and visible while expanded.
            IsTipVisible = _isMinSize ? Visibility.Hidden : Visibility.Visible;
        }

        /// <summary>
        /// 大小切换
        /// </summary>
        public virtual void SwitchSize()
        {
            // 如果最小化按钮是可用的
            if (IsMinSizeAble == Visibility.Visible)
            {
                // Flips the flag before animating, so the branch below reads the new target state.
                _isMinSize = _isMinSize ? false : true;

                // 如果需要是最小化
                if (_isMinSize)
                {
                    // Collapsing animates from the stored normal height down to 40 with a duration
                    // argument of 200; expanding runs the reverse, and HeightScale_Completed
                    // receives the finished clock.
                    AnimationEffect.HeightScale(this, _normalHeight, 40, 200, HeightScale_Completed);
                }
                else
                {
                    AnimationEffect.HeightScale(this, 40, _normalHeight, 200, HeightScale_Completed);
                }

                IsTipVisible = _isMinSize ? Visibility.Hidden : Visibility.Visible;
            }
        }

        /// <summary>
        /// 动画信息移除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void HeightScale_Completed(object sender, EventArgs e)
        {
            // Any sender that is not a ClockGroup is ignored.
            ClockGroup clkGroup = sender as ClockGroup;

            if (clkGroup != null)
            {
                // 事件注销
                clkGroup.Completed -= this.HeightScale_Completed;
                // Takes the first child's timeline as a DoubleAnimation whose target is a
                // FrameworkElement and copies its To value into Height, for example 40 after
                // collapsing. The casts and the unboxing of To throw if those assumptions do not
                // hold.
                DoubleAnimation doubleAni = (DoubleAnimation)clkGroup.Children[0].Timeline;
                FrameworkElement element = Storyboard.GetTarget(doubleAni) as FrameworkElement;
                element.Height = (double)doubleAni.To;
            }
        }

        protected bool IsMinSize
        {
            get
            {
                return _isMinSize;
            }
        }

        #endregion
    }
}
