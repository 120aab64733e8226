/*
 * Base for DPI slider controls that report slider movement to a PageDpiModule. Every value change
 * is forwarded at once through DpiValueChanged. A drag release is forwarded through
 * DpiSliderDragRelease only if a left press was seen first and the value differs from the one last
 * sent. Subclasses must set _dpiPage and _currentDevice and wire these handlers to their sliders.
 * One press flag and the last-sent values are shared by every slider of an instance; per-axis
 * values are used only for a JmMouse in separate X/Y mode.
 */
using BelteTor;
using ToolLibrary;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CaldeLor.Pages
{
    /// <summary>
    /// Subclasses supply the XAML sliders and the DataContext binding; this class keeps only the
    /// event logic.
    /// </summary>
    public abstract class DpiSlider : UserControl
    {
        #region 当前页面引用
        /// <summary>
        /// Receives both the live value changes and the release notifications; each call is skipped
        /// while it is null.
        /// </summary>
        protected PageDpiModule _dpiPage;
        /// <summary>
        /// Only checked for being a JmMouse, to choose between per-axis and single last-sent
        /// values.
        /// </summary>
        protected DeviceBase _currentDevice;
        #endregion
        #region 如果鼠标没有按下滑块，就不响应set sensor dpi消息，只有PreviewMouseLeftButtonUp事件才发送此消息
        /* QQ截图20210608101855.jpg
         * 上图为对应ngenuity软件的设置效果。
         * 出现此场景：
         * 按住滑块的拖动点使其到达需要的dpi值上，但鼠标并未必按下，
         * 此时，鼠标向滑块相反方向移动，尚未点下左键，
         * 滑块则会被鼠标连动到其他dpi值上。
         * 只有点下左键并放手后，滑块位置不发生改变
         * 如果再对点按dpi档位对应的值，则又会刷新为新的dpi值
         * 
         * 与ngenuity软件第2个区别：
         * ngenuity的滑块区无"动点"，只是一个长的滑块条，按住后光标变形，
         * 拖动后，滑块的左右两侧有两个坐标值，详见ngenuity左图
         * 左图上方椭圆是第1dpi调节滑块，下方方圆是第2dpi调节滑块
         */
        bool _sliderMouseDown;
        #endregion
        #region 滑块值变更，需要判断滑块速度，在匀速拖动时不需要每次都下发，而在复位或快速拖动时，需要下发
        /// <summary>
        /// 在ValueChange时记录value值，对于整体dpi，只记录一次，即在X轴滑块上记录即可
        /// 对于xy独立，记录两次，X轴滑块上、Y轴滑块上各记录保存一次即可
        /// 主要用于判断滑块在鼠标放手PreviewMouseLeftButtonUp后
        /// value值是否有变化
        /// </summary>
        double _mouseDownValue;
        /// <summary>
        /// Last values sent on release for the X (Tag 1) and Y sliders; like _mouseDownValue they
        /// start at 0, so a first release at 0 sends nothing.
        /// </summary>
        double _mouseDownValueX;
        double _mouseDownValueY;
        #endregion
        /// <summary>
        /// 数据加载时调用此方法，传对象进行DataContext的数据绑定
        /// </summary>
        /// <param name="obj"></param>
        public abstract void SetSliderDataContext(object obj);

        /// <summary>
        /// Fires on every value change, including drags without a press and bound-data updates, and
        /// passes the slider's Tag as the index.
        /// </summary>
        protected void SliderDpi_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider sl = sender as Slider;
            if (sl != null && (_dpiPage != null))
            {
                _dpiPage.DpiValueChanged(Convert.ToInt32(sl.Tag), sl.Value);
            }
        }

        /// <summary>
        /// Only sets the flag; the release handler reads and clears it, so a press is needed before
        /// each release can send.
        /// </summary>
        public void Slider_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _sliderMouseDown = true;
        }

        public void Slider_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Slider sl = sender as Slider;
            double value = sl.Value;
            if (_sliderMouseDown)
            {
                // For a JmMouse in combined mode and for other devices the steps are the same:
                // clear the flag and compare against the single _mouseDownValue.
                if (_currentDevice is JmMouse)
                {
                    // In separate X/Y mode the press flag is cleared here too, so a later
                    // release without a new press sends nothing.
                    if ((_currentDevice as JmMouse).SensorParam.IsSeparetXY)
                    {
                        _sliderMouseDown = false;
                        try
                        {
                            // If Tag is not an integer, the exception is swallowed by the empty
                            // catch and nothing is sent; the flag is already cleared.
                            int tag = int.Parse(sl.Tag.ToString());
                            if (tag == 1)// X轴
                            {
                                // Example: X last sent 1600, released at 1600 sends nothing;
                                // released at 1800 stores 1800 and sends it.
                                if (value != _mouseDownValueX)
                                {
                                    _mouseDownValueX = value;
                                    if (_dpiPage != null)
                                    {
                                        _dpiPage.DpiSliderDragRelease(Convert.ToInt32(sl.Tag), value);
                                    }
                                }
                            }
                            else// Y轴
                            {
                                if (value != _mouseDownValueY)
                                {
                                    _mouseDownValueY = value;
                                    if (_dpiPage != null)
                                    {
                                        DebugEx.DebugString("---->19202 ");
                                        _dpiPage.DpiSliderDragRelease(Convert.ToInt32(sl.Tag), value);
                                    }
                                }
                            }
                        }
                        catch {}
                    }
                    else
                    {
                        _sliderMouseDown = false;
                        // Keeping the sent value here means a press and release without moving
                        // does not resend the same DPI.
                        if (value != _mouseDownValue)
                        {
                            _mouseDownValue = value;
                            if (_dpiPage != null)
                            {
                                DebugEx.DebugString("---->19203 ");
                                _dpiPage.DpiSliderDragRelease(Convert.ToInt32(sl.Tag), value);
                            }
                        }
                    }
                }
                else
                {
                    _sliderMouseDown = false;
                    if (value != _mouseDownValue)
                    {
                        _mouseDownValue = value;
                        if (_dpiPage != null)
                        {
                            DebugEx.DebugString("---->19204 ");
                            _dpiPage.DpiSliderDragRelease(Convert.ToInt32(sl.Tag), value);
                        }
                    }
                }
            }
        }
    }
}
