/*
 * Slider control with one slider that sets a single DPI for every axis. The constructor stores the
 * page and device and sets step sizes; Loaded wires the value-change, press and release handlers
 * from DpiSlider, and Unloaded removes them again.
 */
using BelteTor;
using ToolLibrary;
using UiLibrary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CaldeLor.Pages
{
    /// <summary>
    /// DpiSliderAll.xaml 的交互逻辑
    /// 与DpiSliderXY两个类中的代码公共部分保持一致
    /// </summary>
    public partial class DpiSliderAll : DpiSlider
    {
        /// <summary>
        /// The page must not be null, since InitPage reads DPI_INTERVAL from it.
        /// </summary>
        public DpiSliderAll(PageDpiModule page, DeviceBase device)
        {
            InitializeComponent();
            InitPage(page, device);
            this.Loaded += PageDpiSlider_Loaded;
            this.Unloaded += PageDpiSlider_Unloaded;
        }

        private void PageDpiSlider_Loaded(object sender, RoutedEventArgs e)
        {
            sliderDpi.ValueChanged += SliderDpi_ValueChanged;
            // Passing true makes the handler run even after the slider or its thumb has marked the
            // mouse event handled.
            sliderDpi.AddHandler(Slider.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(Slider_PreviewMouseLeftButtonDown), true);
            sliderDpi.AddHandler(Slider.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(Slider_PreviewMouseLeftButtonUp), true);
        }

        private void PageDpiSlider_Unloaded(object sender, RoutedEventArgs e)
        {
            sliderDpi.ValueChanged -= SliderDpi_ValueChanged;
            // A new delegate for the same method and instance compares equal, so this removes the
            // one added on Loaded and a later Loaded does not add it twice.
            sliderDpi.RemoveHandler(Slider.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(Slider_PreviewMouseLeftButtonDown));
            sliderDpi.RemoveHandler(Slider.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(Slider_PreviewMouseLeftButtonUp));
        }

        private void InitPage(PageDpiModule page, DeviceBase device)
        {
            _dpiPage = page;
            _currentDevice = device;

            // Arrow keys, track clicks and tick marks all use the page's DPI step.
            sliderDpi.SmallChange = page.DPI_INTERVAL;
            sliderDpi.LargeChange = page.DPI_INTERVAL;
            sliderDpi.TickFrequency = page.DPI_INTERVAL;
        }
        /// <summary>
        /// 滑块的绑定是一次性的，在整体dpi,x滑块被绑定了一个数组x[]与整体dpi共用这一个dpi数组
        /// 数组x[]的值分别变成了dpi[]的值，然后通过slider的valuechanged事件刷新下位机值、标签值及长度滑块的长度
        /// 而y滑块也被绑定了数组y[]，而y[]仅在应用按钮点击后才会更新
        /// 当被切换到xy独立调节时，看似xy两个滑块被绑定了两个数组x[]和y[]，但是数组x[]中的值并非我们需要的
        /// 而因为updatelayout的缘故并未刷新数组的值
        /// 只有点击应用后才会刷新
        /// </summary>
        /// <param name="obj"></param>
        public override void SetSliderDataContext(object obj)
        {
            // The argument becomes the slider's DataContext, so the XAML bindings resolve against
            // it.
            sliderDpi.DataContext = obj;
        }
    }
}
