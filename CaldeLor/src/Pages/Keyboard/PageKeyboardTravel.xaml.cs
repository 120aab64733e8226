/*
 * Builds a clickable overlay on the product picture. For each key the device reports, it places a
 * checkbox at the key's stored coordinates and binds it to a label object that carries the key's
 * travel byte for the chosen mode. InitButtonInfo creates the checkboxes and the
 * _travelLabelParams list in the same order, and both SetPosition and RefreshLabel depend on that
 * shared order. Input handlers are attached on Loaded and detached on Unloaded, so keyboard data
 * reaches the page only while it is shown.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using BelteTor;
using System;


namespace CaldeLor.Pages.Keyboard
{
    public partial class PageKeyboardTravel : PageProductTravel
    {
        /// <summary>
        /// Fixed layout size of the product picture. Key coordinates are relative to it, and any
        /// spare canvas space is split evenly on both sides.
        /// </summary>
        private readonly double PRODUCT_IMAGE_WIDTH = 830;
        private readonly double PRODUCT_IMAGE_HEIGHT = 400;

        private Point _mouseDownPoint;
        /// <summary>
        /// Set by ParseKeyboardData from raw keyboard data while the page is loaded.
        /// </summary>
        private bool _isCtrlKeyDown;
        private List<KeyTravelLabelParam> _travelLabelParams;
        private List<int> _selectKeys = new List<int>();
        public PageKeyboardTravel(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            // InitPage uses the named XAML elements, so it must run after InitializeComponent.
            InitPage(mainWindow, device);
            Loaded += PageKeyboardTravel_Loaded;
            Unloaded += PageKeyboardTravel_Unloaded;
        }

        public List<int> SelectKeys
        {
            get { return _selectKeys; }
            set { _selectKeys = value; }
        }
        private void PageKeyboardTravel_Loaded(object sender, RoutedEventArgs e)
        {
            this.SizeChanged += PageKeyboardTravel_SizeChanged;
            scvProduct.PreviewMouseWheel += ScvProduct_PreviewMouseWheel;
            cvButtons.MouseLeftButtonDown += CvButtons_MouseLeftButtonDown;
            cvButtons.MouseLeftButtonUp += CvButtons_MouseLeftButtonUp;
            MainWindow.KbdDataArrived += KeyboardDataArrived;
        }

        private void PageKeyboardTravel_Unloaded(object sender, RoutedEventArgs e)
        {
            this.SizeChanged -= PageKeyboardTravel_SizeChanged;
            scvProduct.PreviewMouseWheel -= ScvProduct_PreviewMouseWheel;
            cvButtons.MouseLeftButtonDown -= CvButtons_MouseLeftButtonDown;
            cvButtons.MouseLeftButtonUp -= CvButtons_MouseLeftButtonUp;
            MainWindow.KbdDataArrived -= KeyboardDataArrived;
        }

        private void PageKeyboardTravel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetPosition(cvButtons.ActualWidth, cvButtons.ActualHeight);
        }

        private void CvButtons_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                IInputElement ie = sender as IInputElement;
                if (ie != null)
                {
                    // The point is taken relative to the canvas that raised the event.
                    _mouseDownPoint = e.GetPosition(ie);
                }
            }
        }

        /// <summary>
        /// Picks the keys whose boxes meet the rectangle from the press point to here (a click on the
        /// picture picks the key under it); without Ctrl the earlier choice is dropped. The choice is
        /// shown on the boxes and handed to CanvasMouseLeftButtonUp.
        /// </summary>
        private void CvButtons_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Rect area = new Rect(_mouseDownPoint, e.GetPosition(cvButtons));
            if (!_isCtrlKeyDown)
            {
                _selectKeys.Clear();
            }
            foreach (CheckBox chk in cvButtons.Children)
            {
                int keyId = (int)chk.Tag;
                if (new Rect(Canvas.GetLeft(chk), Canvas.GetTop(chk), chk.Width, chk.Height).IntersectsWith(area) && !_selectKeys.Contains(keyId))
                {
                    _selectKeys.Add(keyId);
                }
                chk.IsChecked = _selectKeys.Contains(keyId);
            }
            CanvasMouseLeftButtonUp?.Invoke(_selectKeys);
        }

        public void InitPage(MainWindow mainWindow, DeviceBase device)
        {
            _currentDevice = device;
            _mainWindow = mainWindow;
            imgProduct.Width = PRODUCT_IMAGE_WIDTH;
            imgProduct.Height = PRODUCT_IMAGE_HEIGHT;
            imgProduct.Source = device.ProductImage;
        }

        public override void ShowKeys(bool isShow)
        {
            cvButtons.Visibility = isShow ? Visibility.Visible : Visibility.Hidden;
        }

        public KeyTravelLabelParam KeyLabelToTravelLabel(KeyLabelParam param, int matrixId, byte value)
        {
            var kp = new KeyTravelLabelParam(param, matrixId, value);
            return kp;
        }

        /// <summary>
        /// Clears the canvas and rebuilds every key checkbox and its label from scratch, replacing
        /// the previous _travelLabelParams list.
        /// </summary>
        public override void InitButtonInfo(DeviceBase device, byte mode, byte[] travelData)
        {
            IKeyboard kbd = device as IKeyboard;
            if (kbd != null)
            {
                // 获取所有标签信息
                var allKeyParams = kbd.KeyParamToKeyLabelParam(new List<KeyButtonParamBase>(device.ObscKeyButtons));
                _travelLabelParams = new List<KeyTravelLabelParam>();
                byte[] data = new byte[128];
                // Only modes 4 to 6 carry travel data; any other mode, or null data, leaves every
                // key at 0. Each mode owns a 128-byte block after one leading byte. For example,
                // mode 5 gives index 1 and copies bytes 129 to 256, so travelData must hold at
                // least 385 bytes for mode 6 or BlockCopy throws.
                if (mode >= 4 && mode <= 6)
                {
                    if (travelData != null)
                    {
                        int index = mode - 4;
                        Buffer.BlockCopy(travelData, (index * 128)+1, data, 0, 128);
                    }
                }
                var count = allKeyParams.Count;
                cvButtons.Children.Clear();
                for (int i = 0; i < count; i++)
                {
                    // 获取单个的信息
                    int matrixId = kbd.GetMatrixId(allKeyParams[i].KeyId);
                    // 转换成触发键位显示的数据格式
                    KeyTravelLabelParam travelLabelParam = KeyLabelToTravelLabel(allKeyParams[i] as KeyLabelParam, matrixId, data[matrixId]);
                    _travelLabelParams.Add(travelLabelParam);

                    // 创建加载不同样式的图片
                    CheckBox chkBox = new CheckBox();
                    // Keys that have outline path data get the shaped style; all others use the
                    // plain style.
                    if (travelLabelParam.PathData != null)
                    {
                        chkBox.Style = (Style)FindResource("KeyTravelShapeStyle");
                    }
                    else
                    {
                        chkBox.Style = (Style)FindResource("KeyTravelStyle");
                    }
                    chkBox.DataContext = travelLabelParam;
                    chkBox.Width = travelLabelParam.Width;
                    chkBox.Height = travelLabelParam.Height;
                    chkBox.Tag = travelLabelParam.KeyId;
                    chkBox.Content = travelLabelParam.Content;
                    double slpitWidth = cvButtons.ActualWidth;
                    double slpitHeight = cvButtons.ActualHeight;
                    // With a 1030-wide canvas the spare 200 is halved, so each key moves right by
                    // 100; a canvas narrower than the image gives no offset. screenWidth is then
                    // reused for the vertical margin.
                    double screenWidth = slpitWidth - PRODUCT_IMAGE_WIDTH > 0 ? slpitWidth - PRODUCT_IMAGE_WIDTH : 0;
                    double posX = travelLabelParam.Left + screenWidth / 2;
                    screenWidth = slpitHeight - PRODUCT_IMAGE_HEIGHT > 0 ? slpitHeight - PRODUCT_IMAGE_HEIGHT : 0;
                    double posY = travelLabelParam.Top + screenWidth / 2;
                    Canvas.SetLeft(chkBox, posX);
                    Canvas.SetTop(chkBox, posY);
                    cvButtons.Children.Add(chkBox);
                }
            }
        }

        /// <summary>
        /// Updates the values of the existing labels in place without recreating the checkboxes. It
        /// needs InitButtonInfo to have run first, because _travelLabelParams is only created
        /// there. It uses the same mode range and block layout as InitButtonInfo.
        /// </summary>
        public override void RefreshLabel(byte mode, byte[] travelData)
        {
            if (mode < 4 || mode > 6 || travelData == null) return;
            int index = mode - 4;
            byte[] data = new byte[128];
            // 过滤响应包前面的命令头
            Buffer.BlockCopy(travelData, (index * 128) + 1, data, 0, 128);
            int counts = _travelLabelParams.Count;
            for (int i = 0; i < counts; i++)
            {
                var param = _travelLabelParams[i];
                param.SetTravelValue(data[param.MatrixId]);
            }
        }
        /// <summary>
        /// Re-applies the centering offsets after a resize. count advances for every child, so the
        /// nth child pairs with the nth label; this holds because InitButtonInfo adds both in the
        /// same order.
        /// </summary>
        private void SetPosition(double width, double height)
        {
            if (cvButtons == null) return;
            int count = 0;
            foreach (var child in cvButtons.Children)
            {
                CheckBox chk = child as CheckBox;
                if (chk != null)
                {
                    double screenWidth = width - PRODUCT_IMAGE_WIDTH > 0 ? width - PRODUCT_IMAGE_WIDTH : 0;
                    double posX = _travelLabelParams[count].Left + screenWidth / 2;
                    screenWidth = height - PRODUCT_IMAGE_HEIGHT > 0 ? height - PRODUCT_IMAGE_HEIGHT : 0;
                    double posY = _travelLabelParams[count].Top + screenWidth / 2;
                    Canvas.SetLeft(chk, posX);
                    Canvas.SetTop(chk, posY);
                }
                count++;
            }
        }
        /// <summary>
        /// Always returns IntPtr.Zero after parsing.
        /// </summary>
        public IntPtr KeyboardDataArrived(int vk, int usageId, ushort flags)
        {
            ParseKeyboardData(vk, usageId, flags);
            return IntPtr.Zero;
        }
        private void ParseKeyboardData(int correctedVKey, int usageId, ushort flags)
        {
            // Codes 0 and 255 are ignored. For the others, bit 0 of flags clear means key down and
            // set means key up.
            if (correctedVKey != 255 && correctedVKey != 0)
            {
                bool isKeyDown = (flags & 0x01) != 1;
                // Only usage IDs 0xE0 and 0xE4 change _isCtrlKeyDown.
                if (0xe0 == usageId || 0xe4 == usageId)
                    _isCtrlKeyDown = isKeyDown;
            }
        }

        private void ScvProduct_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer sc = sender as ScrollViewer;
            // Wheel up scrolls left by two lines; wheel down, or a zero delta, scrolls right by
            // two. Marking the event handled keeps the ScrollViewer's own wheel scrolling from
            // running.
            if (e.Delta > 0)
            {
                sc.LineLeft();
                sc.LineLeft();
            }
            else
            {
                sc.LineRight();
                sc.LineRight();
            }
            e.Handled = true;
        }


    }
}
