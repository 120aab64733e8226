/*
 * Slider control with separate X and Y sliders. The constructor stores the page and device and
 * gives both sliders the page's DPI step; Loaded wires only the press and release handlers from
 * DpiSlider to each slider, and Unloaded removes them. With no ValueChanged subscription here, the
 * page learns of new values only on release. Both sliders share one press flag, and the Tag of
 * each slider picks the X or Y last-sent value.
 */
using BelteTor;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CaldeLor.Pages
{
    /// <summary>
    /// DpiSliderXY.xaml 的交互逻辑
    /// 与DpiSliderAll两个类中的代码公共部分保持一致
    /// </summary>
    public partial class DpiSliderXY : DpiSlider
    {
        /// <summary>
        /// The page must not be null, since InitPage reads DPI_INTERVAL from it.
        /// </summary>
        public DpiSliderXY(PageDpiModule page, DeviceBase device)
        {
            InitializeComponent();
            InitPage(page, device);

            this.Loaded += PageDpiSlider_Loaded;
            this.Unloaded += PageDpiSlider_Unloaded;
        }

        private void PageDpiSlider_Loaded(object sender, RoutedEventArgs e)
        {
            // The true argument lets these handlers run even after the slider has marked the mouse
            // event handled.
            sliderDpiX.AddHandler(Slider.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(Slider_PreviewMouseLeftButtonDown), true);
            sliderDpiX.AddHandler(Slider.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(Slider_PreviewMouseLeftButtonUp), true);

            // The Y slider uses the same handlers; the release code tells the axes apart by Tag.
            sliderDpiY.AddHandler(Slider.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(Slider_PreviewMouseLeftButtonDown), true);
            sliderDpiY.AddHandler(Slider.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(Slider_PreviewMouseLeftButtonUp), true);
        }

        private void PageDpiSlider_Unloaded(object sender, RoutedEventArgs e)
        {
            // New delegates for the same method and instance compare equal, so these removals
            // match the ones added in Loaded.
            sliderDpiX.RemoveHandler(Slider.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(Slider_PreviewMouseLeftButtonDown));
            sliderDpiX.RemoveHandler(Slider.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(Slider_PreviewMouseLeftButtonUp));

            sliderDpiY.RemoveHandler(Slider.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(Slider_PreviewMouseLeftButtonDown));
            sliderDpiY.RemoveHandler(Slider.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(Slider_PreviewMouseLeftButtonUp));
        }

        private void InitPage(PageDpiModule page, DeviceBase device)
        {
            _dpiPage = page;
            _currentDevice = device;

            // X and Y get identical step and tick spacing from the page.
            sliderDpiX.SmallChange = page.DPI_INTERVAL;
            sliderDpiX.LargeChange = page.DPI_INTERVAL;
            sliderDpiX.TickFrequency = page.DPI_INTERVAL;
            sliderDpiY.SmallChange = page.DPI_INTERVAL;
            sliderDpiY.LargeChange = page.DPI_INTERVAL;
            sliderDpiY.TickFrequency = page.DPI_INTERVAL;
        }
        /// <summary>
        /// 滑块的绑定是一次性的，以x滑块绑定为例
        /// 在整体dpi,x滑块被绑定了一个数组x[]与整体dpi共用这一个dpi数组
        /// 数组x[]的值分别变成了dpi[]的值，然后通过slider的valuechanged事件刷新下位机值、标签值及长度滑块的长度
        /// 当被切换到xy独立调节时，看似xy两个滑块被绑定了两个数组x[]和y[]，但是数组x[]中的值并非我们需要的
        /// 而因为updatelayout的缘故并未刷新数组的值
        /// 只有点击应用后才会刷新
        /// </summary>
        /// <param name="obj"></param>
        public override void SetSliderDataContext(object obj)
        {
            // Both sliders share one DataContext object; their XAML bindings choose the X or Y
            // values inside it.
            sliderDpiX.DataContext = obj;
            sliderDpiY.DataContext = obj;
        }
    }
}
