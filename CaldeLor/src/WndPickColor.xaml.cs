/*
 * Dialog for choosing a color for a PageDpiModule. It shows the current color in a swatch and
 * hosts a color picker page whose change and confirm callbacks update that swatch. OK and Enter
 * send the chosen color back to the module, and Cancel closes without sending it. OK and Cancel
 * close through a 250 ms scale-down animation, while Enter closes at once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CaldeLor.Pages;

namespace CaldeLor
{
    /// <summary>
    /// Interaction logic for WndPickColor.xaml
    /// </summary>
    public partial class WndPickColor : Window
    {
        #region 变量
        /// <summary>
        /// Created only by InitWnd. The parameterless constructor never calls InitWnd, so it leaves
        /// this null and the frame empty.
        /// </summary>
        private UiLibrary.PageColorPicker _pagePickerColor;
        private PageDpiModule _pageDpiModule = null;
        /// <summary>
        /// Makes PickColorChanged ignore its first call. After that, every change updates the
        /// swatch.
        /// </summary>
        private bool _firstChangeSkipped = false;
        /// <summary>
        /// Holds the color that OK or Enter sends to the DPI module. It is updated by the picker's
        /// change and confirm callbacks.
        /// </summary>
        private Color _currentColor;//当前选色颜色
        private Brush _pickLbBackground;//当前选色画刷
        #endregion

        /// <summary>
        /// 构造
        /// </summary>
        public WndPickColor()
        {
            InitializeComponent();
            this.Loaded += WndPickColor_Loaded;
            this.Unloaded += WndPickColor_Unloaded;
        }

        /// <summary>
        /// The swatch and the fields are set before InitWnd, so the picker starts from the same
        /// color that the swatch shows.
        /// </summary>
        public WndPickColor(PageDpiModule pageDpiModule, System.Windows.Media.Color color)
        {
            InitializeComponent();
            SourceInitialized += new EventHandler(WndPickColor_SourceInitialized);
            this.Loaded += WndPickColor_Loaded;
            this.Unloaded += WndPickColor_Unloaded;

            _currentColor = color;
            _pickLbBackground = new SolidColorBrush(_currentColor);
            _pageDpiModule = pageDpiModule;

            lbColor.Background = _pickLbBackground;

            InitWnd();
        }

        void WndPickColor_SourceInitialized(object sender, EventArgs e)
        {
            // Scale-in animation from 0 to 1 around the window's center, lasting 250 ms. It starts
            // on SourceInitialized, so the window opens already animating.
            UiLibrary.AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 0, 1, 5, new TimeSpan(0, 0, 0, 0, 250), null);
        }

        //窗口载入
        void WndPickColor_Loaded(object sender, RoutedEventArgs e)
        {
        }

        //窗口卸载
        void WndPickColor_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        public void InitWnd()
        {
            // Passes the two callbacks below. The picker reports live changes and the final
            // confirmation through them.
            _pagePickerColor = new UiLibrary.PageColorPicker(this, _currentColor, PickColorChanged, PickColorComfirm);
            framePickColorPage.Navigate(_pagePickerColor);
        }

        /// <summary>
        /// The first change notification is dropped, so the swatch keeps the initial color until a
        /// later change. After that, each change replaces the current color and the brush.
        /// </summary>
        private void PickColorChanged(Color color)
        {
            //如果是第一次触发,则跳过!
            if (_firstChangeSkipped)
            {
                _currentColor = color;
                _pickLbBackground = new SolidColorBrush(color);
                lbColor.Background = _pickLbBackground;
            }
            else
            {
                _firstChangeSkipped = true;
            }
        }

        /// <summary>
        /// A confirmation is never skipped, unlike changes, so it always updates the color and the
        /// swatch.
        /// </summary>
        private void PickColorComfirm(Color color)
        {
            _currentColor = color;
            _pickLbBackground = new SolidColorBrush(color);
            lbColor.Background = _pickLbBackground;
        }


        #region 按钮点击事件

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (_pageDpiModule != null)
            {
                // The color is handed to the module before the closing animation starts, so it is
                // applied even while the window is still fading out.
                _pageDpiModule.SetPickColor(_currentColor);
            }
            // Scales from 1 down to 0 over 250 ms. The window only closes in the completion
            // callback.
            UiLibrary.AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 1, 0, 5, new TimeSpan(0, 0, 0, 0, 250), CloseWindowScaleAnimation_Completed);
        }

        private void CloseWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Leaves the module untouched. The color picked here is discarded when the window closes.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            UiLibrary.AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 1, 0, 5, new TimeSpan(0, 0, 0, 0, 250), CloseWindowScaleAnimation_Completed);
        }
        #endregion

        private void Window_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter does the same as OK but closes at once, without the animation.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                if (_pageDpiModule != null)
                {
                    _pageDpiModule.SetPickColor(_currentColor);
                }
                Close();
            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // A left-button press anywhere in the window drags it by that point.
                this.DragMove();
            }
        }
    }
}
