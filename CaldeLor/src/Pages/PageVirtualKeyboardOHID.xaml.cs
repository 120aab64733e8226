/*
 * Lays one check box per key over the keyboard picture and hands the keys the user picks to the
 * travel page. The constructors store the device, the travel page and the open mode, and set the
 * picture. On Loaded, InitButtonInfo rebuilds the overlay, and it runs again on every language
 * change until Unloaded. Keys bound to special functions get a marker style and icon and no
 * selection handlers. In quick-trigger mode the Checked and Unchecked events keep _newSelectedKeys
 * current. Dragging with the left button held checks keys, and releasing the button restores them;
 * the owner then reads the result with GetAllCheckKeyAndTravel or GetQuickTriggerKeys.
 */
namespace CaldeLor.Pages
{
    using System;
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using BelteTor;
    using Color = System.Windows.Media.Color;
    using System.Windows.Interop;

    /// <summary>
    /// PageVirtualKeyboardOHID.xaml 的交互逻辑
    /// </summary>
    public partial class PageVirtualKeyboardOHID : PageHyProduct
    {
        /// <summary>
        /// Lets the owner run code after this page's Loaded handler has built the key overlay.
        /// </summary>
        public delegate void PageLoadedEvent(object sender, RoutedEventArgs e);

        /// <summary>
        /// The constructors cast their int argument straight to this enum, so 0, 1 and 2 select the
        /// modes; the same int picks the key list the device returns.
        /// </summary>
        public enum OpenType
        {
            Normal = 0,
            SingleTrigger,
            QuickTrigger
        }

        #region fields
        /// <summary>
        /// Set only by the second constructor; when it is null, Loaded just builds the overlay.
        /// </summary>
        private PageLoadedEvent _pageLoadedEvent;

        private OpenType _openType;
        /// <summary>
        /// Receives the results: BackUpTriggerKeys, CheckSingTriggerKeys and QuickTriggerKeys.
        /// </summary>
        private PageStrokeHyOHID _hyTravelPage;
        /// <summary>
        /// Fixed picture size, also used to center the key overlay when the canvas is larger.
        /// </summary>
        private readonly double PRODUCT_IMAGE_WIDTH = 830;
        private readonly double PRODUCT_IMAGE_HEIGHT = 400;

        /// <summary>
        /// 记录新选中的快捷键
        /// </summary>
        private List<byte> _newSelectedKeys = new List<byte>();
        #endregion
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="device"></param>
        /// <param name="type"></param>
        /// <param name="pageStrokeHy"></param>
        public PageVirtualKeyboardOHID(DeviceBase device, int type, PageStrokeHyOHID pageStrokeHy)
        {
            InitializeComponent();
            _currentDevice = device;
            _hyTravelPage = pageStrokeHy;
            _openType = (OpenType)type;
            InitPage(device);
            // The overlay is built on Loaded, not here, because the key positions use the canvas's
            // ActualWidth and ActualHeight, which are 0 before layout.
            this.Loaded += PageVirtualKeyboard_Loaded;
            this.PreviewMouseMove += PageVirtualKeyboard_PreviewMouseMove;
            this.Unloaded += PageVirtualKeyboard_Unloaded;
        }
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="device"></param>
        /// <param name="type"></param>
        /// <param name="pageStrokeHy"></param>
        /// <param name="pageLoadedEvent"></param>
        public PageVirtualKeyboardOHID(DeviceBase device, int type, PageStrokeHyOHID pageStrokeHy, PageLoadedEvent pageLoadedEvent)
        {
            InitializeComponent();
            _currentDevice = device;
            _hyTravelPage = pageStrokeHy;
            _openType = (OpenType)type;
            _pageLoadedEvent = pageLoadedEvent;
            InitPage(device);
            this.PreviewMouseMove += PageVirtualKeyboard_PreviewMouseMove;
            this.Loaded += PageVirtualKeyboard_Loaded;
            this.Unloaded += PageVirtualKeyboard_Unloaded;
        }

        /// <summary>
        /// 页面加载完成时执行的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PageVirtualKeyboard_Loaded(object sender, RoutedEventArgs e)
        {
            // The overlay is built before subscribing, and every later language change rebuilds it
            // from scratch.
            LanguageChanged();
            Global.LanguageChanged += LanguageChanged;
            if (this._pageLoadedEvent != null)
            {
                _pageLoadedEvent(sender, e);
            }
        }

        private void PageVirtualKeyboard_Unloaded(object sender, RoutedEventArgs e)
        {
            // Global is static, so the page unsubscribes here; otherwise an unloaded page would
            // stay reachable and keep rebuilding.
            Global.LanguageChanged -= LanguageChanged;
        }

        /// <summary>
        /// 初始化设备
        /// </summary>
        /// <param name="device"></param>
        public void InitPage(DeviceBase device)
        {
            HyOHIDKeyboard dr = device as HyOHIDKeyboard;
            this.imgProduct.Width = PRODUCT_IMAGE_WIDTH;
            this.imgProduct.Height = PRODUCT_IMAGE_HEIGHT;
            // The device's travel picture is cast to an ImageSource and shown at the fixed size.
            this.imgProduct.Source = dr.ImgTravel;
        }

        /// <summary>
        /// 获取产品图片的底部
        /// </summary>
        /// <returns></returns>
        public double GetProductImageBottom()
        {
            // Moves the main window's screen origin by the image's offset inside the scroll viewer
            // and then adds the image height. For example, a window at screen Y 100 with the image
            // 20 down gives 120 + 400 = 520.
            double y = this.imgProduct.TransformToAncestor(this.scvProduct).Transform(Global.MainWndHadle.PointToScreen(new Point(0, 0))).Y;
            return y + this.imgProduct.Height;
        }
        #region 重写方法

        public void LanguageChanged()
        {
            InitButtonInfo(_currentDevice);
        }

        public override void InitButtonInfo<T>(T device)
        {
            DeviceBase dev = device as DeviceBase;
            var drHy = device as HyOHIDKeyboard;
            if (drHy != null)
            {                                                              //重新得到需要绘制特定按键的参数
                // Gets a fresh key list for the current mode and stores it on the device. The
                // canvas is cleared so repeated calls do not stack boxes.
                dev.ListTravelParams = drHy.KeyTravelToLabelParam((int)_openType);
                cvButtons.Children.Clear();
                _newSelectedKeys.Clear();
                int len = dev.ListTravelParams.Count;
                for (int i = 0; i < len; i++)
                {
                    CheckBox btnTemp = new CheckBox();

                    // Finds the key's function entry by its id cast to byte.
                    HyKeyParam hykey = drHy.HyKeyParams.First(p => p.KeyId == (byte)dev.ListTravelParams[i].KeyId);

                    // Any of these five functions marks the key as already bound.
                    if (hykey != null && (hykey.FunctionId == HyKeyTravelFunctionIndex.DKS
                        || hykey.FunctionId == HyKeyTravelFunctionIndex.MT
                        || hykey.FunctionId == HyKeyTravelFunctionIndex.TGL
                        || hykey.FunctionId == HyKeyTravelFunctionIndex.Macro
                        || hykey.FunctionId == HyKeyTravelFunctionIndex.ST))
                    {
                        // Bound keys get only a style, an icon path in Tag and a position. They
                        // have no DataContext and no handlers, so checking one never changes
                        // _newSelectedKeys.
                        btnTemp.Style = (Style)this.FindResource("VirtualKeyStyle_Binded");
                        drHy.KeyUsageIdToKeyId((short)dev.ListTravelParams[i].KeyId);
                        if (hykey.FunctionId == HyKeyTravelFunctionIndex.DKS)
                        {
                            btnTemp.Tag = "/Images/KeyTravel/Dks_Purple.png";
                        }
                        else if (hykey.FunctionId == HyKeyTravelFunctionIndex.MT)
                        {
                            btnTemp.Tag = "/Images/KeyTravel/Mt_Purple.png";
                        }
                        else if (hykey.FunctionId == HyKeyTravelFunctionIndex.TGL)
                        {
                            btnTemp.Tag = "/Images/KeyTravel/Tgl_Purple.png";
                        }
                        else if (hykey.FunctionId == HyKeyTravelFunctionIndex.Macro)
                        {
                            btnTemp.Tag = "/Images/KeyTravel/Macro_Purple.png";
                        }
                        else if (hykey.FunctionId == HyKeyTravelFunctionIndex.ST)
                        {
                            btnTemp.Tag = "/Images/KeyTravel/ST_Purple.png";
                        }
                        btnTemp.Width = dev.ListTravelParams[i].Width;
                        btnTemp.Height = dev.ListTravelParams[i].Height;

                        double fcWith = this.cvButtons.ActualWidth;
                        double fcHeight = this.cvButtons.ActualHeight;

                        // Centers the overlay when the canvas is larger than the picture. With a
                        // canvas 1030 wide the spare width is 200, so each key moves right by 100.
                        // A narrower canvas gives 0, so keys keep their listed Left; Top works the
                        // same against 400.
                        double result = (fcWith - PRODUCT_IMAGE_WIDTH) > 0 ? (fcWith - PRODUCT_IMAGE_WIDTH) : 0;
                        double resultLeft = dev.ListTravelParams[i].Left + result / 2;

                        result = (fcHeight - PRODUCT_IMAGE_HEIGHT) > 0 ? (fcHeight - PRODUCT_IMAGE_HEIGHT) : 0;
                        double resultTop = dev.ListTravelParams[i].Top + result / 2;

                        Canvas.SetLeft(btnTemp, resultLeft);
                        Canvas.SetTop(btnTemp, resultTop);
                        this.cvButtons.Children.Add(btnTemp);

                        // Skips the mode-specific setup below.
                        continue;
                    }

                    // In normal mode keys are only shown: they get no Tag, no drag handler and no
                    // Checked handlers.
                    if (this._openType == OpenType.Normal)
                    {
                        btnTemp.Style = (Style)this.FindResource("VirtualKeyStyle_Enabled_1");
                        btnTemp.IsEnabled = true;
                        dev.ListTravelParams[i].CheckMarkVisibility = Visibility.Hidden;
                        btnTemp.DataContext = dev.ListTravelParams[i];
                        btnTemp.Width = dev.ListTravelParams[i].Width;
                        btnTemp.Height = dev.ListTravelParams[i].Height;

                        double fcWith = this.cvButtons.ActualWidth;
                        double fcHeight = this.cvButtons.ActualHeight;

                        double result = (fcWith - PRODUCT_IMAGE_WIDTH) > 0 ? (fcWith - PRODUCT_IMAGE_WIDTH) : 0;
                        double resultLeft = dev.ListTravelParams[i].Left + result / 2;

                        result = (fcHeight - PRODUCT_IMAGE_HEIGHT) > 0 ? (fcHeight - PRODUCT_IMAGE_HEIGHT) : 0;
                        double resultTop = dev.ListTravelParams[i].Top + result / 2;

                        Canvas.SetLeft(btnTemp, resultLeft);
                        Canvas.SetTop(btnTemp, resultTop);
                        this.cvButtons.Children.Add(btnTemp);
                        continue;
                    }
                    else if (this._openType == OpenType.SingleTrigger)
                    {
                        // Single-trigger picks are not tracked by events; GetAllCheckKeyAndTravel
                        // reads IsChecked later.
                        btnTemp.Style = (Style)this.FindResource("VirtualKeyStyle");
                        btnTemp.IsEnabled = true;
                    }
                    else if (this._openType == OpenType.QuickTrigger)
                    {
                        btnTemp.Style = (Style)this.FindResource("VirtualKeyStyle_RT");
                        // Keys the device already reports as quick-trigger are copied to the
                        // travel page's backup list.
                        if (dev.ListTravelParams[i].BChecked == true
                            && !_hyTravelPage.BackUpTriggerKeys.Contains((byte)dev.ListTravelParams[i].KeyId))
                        {
                            _hyTravelPage.BackUpTriggerKeys.Add((byte)dev.ListTravelParams[i].KeyId);
                        }
                        // These handlers keep _newSelectedKeys in step with the boxes in this mode
                        // only.
                        btnTemp.Checked += Chkb_Checked;
                        btnTemp.Unchecked += Chkb_Unchecked;
                    }
                    // KeyId is kept in Tag. The Checked handlers unbox it as int, and
                    // GetAllCheckKeyAndTravel parses its text as a byte.
                    btnTemp.Tag = dev.ListTravelParams[i].KeyId;
                    // Moving over a key with the left button held checks it, which allows
                    // selection by dragging.
                    btnTemp.PreviewMouseMove += Chkb_PreviewMouseMove;
                    dev.ListTravelParams[i].CheckMarkVisibility = Visibility.Hidden;
                    btnTemp.DataContext = dev.ListTravelParams[i];
                    btnTemp.Width = dev.ListTravelParams[i].Width;
                    btnTemp.Height = dev.ListTravelParams[i].Height;

                    double fcImgWith = this.cvButtons.ActualWidth;
                    double fcImgHeight = this.cvButtons.ActualHeight;

                    double Imgresult = (fcImgWith - PRODUCT_IMAGE_WIDTH) > 0 ? (fcImgWith - PRODUCT_IMAGE_WIDTH) : 0;
                    double ImgresultLeft = dev.ListTravelParams[i].Left + Imgresult / 2;

                    Imgresult = (fcImgHeight - PRODUCT_IMAGE_HEIGHT) > 0 ? (fcImgHeight - PRODUCT_IMAGE_HEIGHT) : 0;
                    double ImgresultTop = dev.ListTravelParams[i].Top + Imgresult / 2;

                    Canvas.SetLeft(btnTemp, ImgresultLeft);
                    Canvas.SetTop(btnTemp, ImgresultTop);
                    this.cvButtons.Children.Add(btnTemp);
                }
            }
        }

        private void Chkb_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox chkb = sender as CheckBox;
            if (chkb != null)
            {
                int num = (int)chkb.Tag;
                // Checked fires only when a box changes to checked, so one check adds the key
                // once; Remove takes out the first match.
                this._newSelectedKeys.Add((byte)num);
            }
        }
        private void Chkb_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox chkb = sender as CheckBox;
            if (chkb != null)
            {
                int num = (int)chkb.Tag;
                this._newSelectedKeys.Remove((byte)num);
            }
        }

        private void Chkb_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                CheckBox chkb = sender as CheckBox;
                // Drag only ever checks keys and never unchecks them.
                if (chkb.IsChecked != true)
                {
                    // With hit testing off, the rest of the drag and the button release cannot
                    // reach this box and toggle it back.
                    chkb.IsHitTestVisible = false;
                    chkb.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// 释放鼠标
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgProduct_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The canvas has no background, so a release between keys falls through to the image.
            // Every box becomes clickable again here, ending the drag.
            foreach (Object item in cvButtons.Children)
            {
                CheckBox chkb = (CheckBox)item;
                chkb.IsHitTestVisible = true;
            }
        }

        private void PageVirtualKeyboard_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Released)
                imgProduct_PreviewMouseLeftButtonUp(sender, null);
        }


        /// <summary>
        /// 取得所有选中的按键及其行程
        /// </summary>
        public void GetAllCheckKeyAndTravel()
        {
            // Each child is cast to CheckBox and its IsChecked is read as a value.
            foreach (CheckBox chkb in cvButtons.Children)
            {
                if (chkb.IsChecked.Value && chkb.Tag is int)
                {
                    // The Tag text is parsed back into the key's byte id.
                    _hyTravelPage.CheckSingTriggerKeys.Add(byte.Parse(chkb.Tag.ToString()));
                }
            }
        }
        /// <summary>
        /// 取得所有选中的快捷键
        /// </summary>
        public void GetQuickTriggerKeys()
        {
            // Copies the list, so later picks on this page do not change the list the travel page
            // holds.
            _hyTravelPage.QuickTriggerKeys = new List<byte>(_newSelectedKeys);
        }

        /// <summary>
        /// 全选所有按键
        /// </summary>
        public void SelectAllKey()
        {
            foreach (var item in cvButtons.Children)
            {
                CheckBox chkb = (CheckBox)item;
                // In quick-trigger mode each box that was unchecked raises Checked, so its key is
                // added to _newSelectedKeys.
                chkb.IsChecked = true;
            }
        }
        /// <summary>
        /// 全部不选所有按键
        /// </summary>
        public void CancelSelectAll()
        {
            foreach (var item in cvButtons.Children)
            {
                CheckBox chkb = (CheckBox)item;
                // In quick-trigger mode each box that was checked raises Unchecked, so its key is
                // removed from _newSelectedKeys.
                chkb.IsChecked = false;
            }
        }

        #endregion
    }
}
