/*
 * Shows the devices as a rotating carousel of MenuBox items on cvsProduct and hosts a device-info
 * sub-page in frameInfo. On the first load with devices present, the canvas fades out. The fade's
 * completion builds the items, pads the slots and starts a background loop that calls rotate on
 * the UI thread every 10 ms while _isBreak is false. Mouse handlers set _targetAngle and the
 * _switchState bits. rotate eases _currentAngle toward the target, places each item by sine and
 * cosine, and once it settles either posts a device-switch message or opens the function page.
 * SetInfoArea picks the info sub-page from the current device's type and active state.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using CaldeLor.Dialogs;
using UiLibrary;
using UiLibrary;
using ToolLibrary;
using System.Windows.Threading;
using BelteTor;
using System.Windows.Navigation;
using System.Windows.Interop;
using System.Windows.Media;
using System.Text.RegularExpressions;
using System.Diagnostics;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageHome.xaml 的交互逻辑
    /// </summary>
    public partial class PageHome : NavigationPage
    {

        #region 私有字段
       
        /// <summary>
        /// Pointer X in canvas coordinates, set on mouse down and updated on each drag move, so
        /// every move measures only its own distance.
        /// </summary>
        private double _lastPointerX;
        /// <summary>
        /// When true, the background loop skips rotate. rotate sets it once it settles on the
        /// target, and item or page mouse-up clears it.
        /// </summary>
        private bool _isBreak;
        /// <summary>
        /// Ends the background loop. It is set only in Window_Closed.
        /// </summary>
        private bool _isExit;
        /// <summary>
        /// Stays null until the first fade completes, so Loaded and SizeChanged use it as the
        /// "carousel built" test.
        /// </summary>
        private ObservableCollection<MenuBox> _listMenuBox;

        /// <summary>
        /// Canvas height, and canvas width minus two _offset margins, recomputed on resize. The
        /// width is the horizontal span the item centres travel across.
        /// </summary>
        private double _showerHeight;
        private double _showerWidth;
        /// <summary>
        /// Left margin in pixels. For example, a canvas 1000 wide gives _showerWidth 730, so item
        /// centres range from x 135 to 865.
        /// </summary>
        private readonly int _offset = 135;

        /// <summary>
        /// Carousel angles in radians. rotate eases _currentAngle toward _targetAngle.
        /// </summary>
        private double _currentAngle;
        private double _targetAngle;
        /// <summary>
        /// Angle between slots, 2π divided by the slot count. With 5 slots this is about 1.2566
        /// rad, or 72°.
        /// </summary>
        private double _angleStep;
        /// <summary>
        /// Floor for the unscaled item width, so back items never shrink below it.
        /// </summary>
        private double _minWidth = 200;

        /// <summary>
        /// Half the widest item width: the front item (sin = 1) is 2 × 220 = 440 wide.
        /// </summary>
        private const double _size = 220;

        /// <summary>
        /// The widest item found by the last rotate, which is the front one. tbMode is bound to it.
        /// </summary>
        private MenuBox _currentItem;


        private bool _isDeviceReady;

        /// <summary>
        /// Bit flags combined in _switchState. A mouse down replaces the state with START, a mouse
        /// up ORs in SELCTED, and a change of front item ORs in RESET. rotate acts on these
        /// combinations when it settles.
        /// </summary>
        private const int SWITCH_START   = 1;
        private const int SWITCH_SELCTED = 2;
        private const int SWITCH_RESET   = 4;

        private int _switchState;

        /// <summary>
        /// The item under the pointer, set by MouseEnter and cleared by MouseLeave of that same
        /// item.
        /// </summary>
        private MenuBox _itemChoose;

        #endregion

        #region 内部参数

        /// <summary>
        /// Display data per carousel slot, gathered before the MenuBoxes are built. Padding slots
        /// carry a null image and an empty name.
        /// </summary>
        private struct ProductParam
        {
            public BitmapImage Img;
            public string Name;
            public double Scale;
            public Thickness Thkness;
            public int NameSize;

            public ProductParam(BitmapImage img,string name,double scale,Thickness thickness,int nameSize)
            {
                Img = img;
                Name = name;
                Scale = scale;
                Thkness = thickness;
                NameSize = nameSize;
            }
        }

        #endregion

        #region 属性

        public override PageIndex PageId => PageIndex.Home;
        /// <summary>
        /// Visibility is set before the event handlers are attached, so a page without devices only
        /// ever shows tbNoDevice.
        /// </summary>
        public PageHome(MainWindow mainWindow,bool isDeviceReady)
        {
            InitializeComponent();

            InitPage(mainWindow,isDeviceReady);

            this.Loaded += PageHome_Loaded;
            this.Unloaded += PageHome_Unloaded;
            this.SizeChanged += PageHome_SizeChanged;
            this.frameInfo.Navigating += FrameInfo_Navigating;
        }

        /// <summary>
        /// Casts the base-class window field, so this is null when that window is not a MainWindow.
        /// </summary>
        private MainWindow _mainWindow => _mainWnd as MainWindow;

        /// <summary>
        /// Read from Global on each access rather than cached, so SetInfoArea sees whatever device
        /// is current at that moment.
        /// </summary>
        protected DeviceBase _currentDevice => Global.CurrDevice;

        /// <summary>
        /// Shows either the carousel and profile area or the "no device" text, never both.
        /// </summary>
        private void InitPage(MainWindow mainWindow, bool isDeviceReady)
        {
            _mainWnd = mainWindow;
            _isDeviceReady = isDeviceReady;

            if (_isDeviceReady == false)
            {
                cvsProduct.Visibility = Visibility.Hidden;
                gdProfileArea.Visibility = Visibility.Hidden;
                tbNoDevice.Visibility = Visibility.Visible;
                return;
            }

            cvsProduct.Visibility = Visibility.Visible;
            gdProfileArea.Visibility = Visibility.Visible;
            tbNoDevice.Visibility = Visibility.Hidden;
        }

        #region EventFunction

        /// <summary>
        /// Input handlers are attached on every Load and removed on Unload, so re-showing the page
        /// does not subscribe twice. The carousel, however, is built only once.
        /// </summary>
        private void PageHome_Loaded(object sender, RoutedEventArgs e)
        {
            this.PreviewMouseDown += PageHome_PreviewMouseDown;
            this.PreviewMouseUp += PageHome_PreviewMouseUp;
            this.cvsProduct.MouseDown += cvsProduct_MouseDown;
            this.cvsProduct.MouseMove += cvsProduct_MouseMove;

            // Returns early if the carousel already exists or there are no devices. Otherwise a
            // fade-out starts, and its completion handler builds the items.
            if(this._listMenuBox != null) return;
           
            if(this._isDeviceReady == false) return;

            //第一次显示设备菜单窗口
            AnimationEffect.OpacityAnimationShow(cvsProduct, 1, 0, 200, OpacityAnimation_Completed);
        }
        private void PageHome_Unloaded(object sender, RoutedEventArgs e)
        {
            this.PreviewMouseDown -= PageHome_PreviewMouseDown;
            this.PreviewMouseUp -= PageHome_PreviewMouseUp;
            this.cvsProduct.MouseDown -= cvsProduct_MouseDown;
            this.cvsProduct.MouseMove -= cvsProduct_MouseMove;
        }

        /// <summary>
        /// Cancels back, forward and refresh in the info frame. Only Navigate calls, which report
        /// NavigationMode.New, get through.
        /// </summary>
        private void FrameInfo_Navigating(object sender,NavigatingCancelEventArgs e)
        {
            //进行限制跳转页面
            if (e.NavigationMode != NavigationMode.New) e.Cancel = true;
        }
        /// <summary>
        /// Updates the layout dimensions. Once items exist it also calls rotate directly, so the
        /// layout follows a resize even while the timer loop is paused.
        /// </summary>
        private void PageHome_SizeChanged(object sender,SizeChangedEventArgs e)
        {
            if (_isDeviceReady == false) return;

            _showerHeight = cvsProduct.ActualHeight;
            _showerWidth = cvsProduct.ActualWidth - _offset * 2;

            if(_listMenuBox == null) return;
            rotate();
        }

        /// <summary>
        /// Starts the timer loop before building the list. Each rotate call goes through
        /// Dispatcher.Invoke, which waits for the UI thread, so it cannot run while this handler is
        /// still running.
        /// </summary>
        private void OpacityAnimation_Completed(object sender, EventArgs e)
        {
            new System.Threading.Thread(() =>
            {
                while (_isExit == false)
                {
                    if(_isBreak == false)
                    {
                        this.Dispatcher.Invoke(new System.Threading.ThreadStart(() =>
                        {
                            rotate();
                        }));
                    }
                    // The loop keeps waking every 10 ms even while _isBreak pauses it, and it
                    // stops only once _isExit is set.
                    TimerEx.Delay(10);
                }
            })
            { IsBackground = true }.Start();

            _listMenuBox = new ObservableCollection<MenuBox>();

            ObservableCollection<ProductParam> productObj = new ObservableCollection<ProductParam>();

            // Keyboards are drawn 1.45 times wider and pushed 30 px down. Every other device type
            // uses scale 1 and no margin.
            for (int i = 0; i < Global.AllDevices.Count; i++)
            {
                Thickness tThik = new Thickness(0);
                double scale = 1;
                if(Global.AllDevices[i].DevType == DeviceType.Keyboard)
                {
                    scale = 1.45;
                    tThik = new Thickness(0,30,0,0);
                }
                productObj.Add(new ProductParam(Global.AllDevices[i].ProductImage,
                    Global.AllDevices[i].ProductName,
                    scale,
                    tThik,
                    Global.AllDevices[i].NameSize));
            }

            // Pads to 5 slots for 0, 2, 3 or 4 devices, while 1 or 5 and more stay as they are.
            // With 2 devices, three blanks are appended: D0 D1 P P P. With 3 devices, each blank
            // is moved to index 2: D0 D1 D2 becomes D0 D1 P D2 and then D0 D1 P P D2.
            int devCount = Global.AllDevices.Count;

            switch (devCount)
            {
                case 0:
                case 2:
                case 4:
                    int gap = 5 - devCount;
                    for (int i = 0;i < gap; i++)
                    {
                        productObj.Add(new ProductParam(null, "", 1, new Thickness(0), 140));
                        devCount++;
                    }
                    break;
                case 3:
                    productObj.Add(new ProductParam(null, "", 1, new Thickness(0), 140));
                    productObj.Move(productObj.Count - 1, 2);
                    productObj.Add(new ProductParam(null, "", 1, new Thickness(0), 140));
                    productObj.Move(productObj.Count - 1, 2);
                    devCount = 5;
                    break;
                default:
                    break;
            }

            // One full turn divided by the slot count. A single device gets 2π, so it is its own
            // neighbour.
            _angleStep = Math.PI * 2 / devCount;
            cvsProduct.Children.Clear();
            // devId advances only after a named slot, so each real device gets its index in
            // Global.AllDevices. Blanks share the next index: D0 D1 P P D2 gives IDs 0 1 2 2 2.
            int devId = 0;
            for (int i = 0;i < devCount; i++)
            {
                MenuBox item = new MenuBox(productObj[i].Img,
                    productObj[i].Name, $"设备 {i + 1}",
                    devId,
                    productObj[i].NameSize,
                    productObj[i].Scale);
                if (productObj[i].Name.Length > 0) devId++;

                // The slot's own angle, normalised into [0, 2π). A slot comes to the front when
                // _currentAngle equals π/2 minus this value, which the mouse-up handlers use as
                // the target.
                item.rotate = (_angleStep * i + (Math.PI * 2)) % (Math.PI * 2);
                item.PreviewMouseDown += item_MouseDown;
                item.PreviewMouseUp += item_MouseUp;
                item.MouseLeave += item_MouseLeave;
                item.MouseEnter += item_MouseEnter;
                item.Margin = productObj[i].Thkness;
                _listMenuBox.Add(item);
                cvsProduct.Children.Add(item);
            }

            // Asin(1) is PI/2, so item 0 starts at the front with both angles equal. It also keeps
            // _targetAngle non-zero for the snap test in rotate.
            _targetAngle = _currentAngle = Math.Asin(1);

            // Fades the rebuilt canvas back in from 0 to 1 over 200 ms.
            AnimationEffect.OpacityAnimationShow(cvsProduct, 0, 1, 200, null);
        }

        #endregion


        /// <summary>
        /// Fills the info area first. The page fade-in is queued at Loaded priority so that it runs
        /// after layout, starting from opacity 0.
        /// </summary>
        public override void LoadPage()
        {
            this.SetInfoArea();
            
            this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, (System.Threading.ThreadStart)(() =>
            {
                this.Opacity = 0;
                DoubleAnimation opaAni = new DoubleAnimation(1, new Duration(TimeSpan.FromMilliseconds(500)));

                this.BeginAnimation(OpacityProperty, opaAni);
            }));
        }

        /// <summary>
        /// 刷新设备数据
        /// </summary>
        public void RefreshDeviceInfo(DeviceBase device)
        {
            // Forwards only when the frame currently shows a PageDeviceInfo; otherwise it does
            // nothing.
            PageDeviceInfo dInfo = frameInfo.Content as PageDeviceInfo;
            dInfo?.RefreshDeviceInfo(device);
        }

        #region 界面元素操作

        /// <summary>
        /// Does nothing without a current device. An active JmDevice, LdDevice, QfDevice, or
        /// TgDevice with ReportId 10 gets the Jm page. Any other active device gets the Tg page,
        /// and an inactive one gets the Disconnect page. An empty frame navigates at once;
        /// otherwise the existing page receives the new one and NavigatingPage as the callback for
        /// its UnloadPage.
        /// </summary>
        public void SetInfoArea()
        {
            if(_currentDevice != null)
            {
                PageDeviceInfo page_d_info = frameInfo.Content as PageDeviceInfo;

                if (page_d_info == null)
                {
                    //说明，如果在未连接的情况下，使用设备配置界面会由于，
                    //设备类未初始化导致程序崩溃，所以需要进行判断处理
                    PageDeviceInfo newPage;
                    if(_currentDevice.IsActive == true)
                    {
                        if(_currentDevice is JmDevice ||
                            _currentDevice is LdDevice ||
                            _currentDevice is QfDevice ||
                            (_currentDevice is TgDevice && ((TgDevice)_currentDevice).ReportId == 10))
                        {
                            newPage = new PageDeviceInfoJm(_mainWindow, _currentDevice);
                        }
                        else
                        {
                            newPage = new PageDeviceInfoTg(_mainWindow, _currentDevice);
                        }
                    }
                    else
                    {
                        newPage = new PageDeviceInfoDisconnect(_mainWindow,_currentDevice);
                    }

                    frameInfo.Navigate(newPage);
                    newPage.LoadPage();
                }
                else
                {
                    PageDeviceInfo newPage;
                    if(_currentDevice.IsActive == true)
                    {
                        if (_currentDevice is JmDevice ||
                            _currentDevice is LdDevice ||
                            _currentDevice is QfDevice ||
                            (_currentDevice is TgDevice && ((TgDevice)_currentDevice).ReportId == 10))
                        {
                            newPage = new PageDeviceInfoJm(_mainWindow, _currentDevice);
                        }
                        else
                        {
                            newPage = new PageDeviceInfoTg(_mainWindow, _currentDevice);
                        }
                    }
                    else
                    {
                        newPage = new PageDeviceInfoDisconnect(_mainWindow, _currentDevice);
                    }

                    page_d_info.UnloadPage(NavigatingPage,newPage);
                }

                
            }
            
        }

        /// <summary>
        /// Navigate reports NavigationMode.New, so FrameInfo_Navigating lets it through. LoadPage
        /// runs after the navigation call.
        /// </summary>
        public void NavigatingPage(FrameSubPage page)
        {
            frameInfo.Navigate(page);
            page.LoadPage();
        }

        #endregion

        #region 不重要的动画方法

        /// <summary>
        /// Called on every 10 ms tick and on drag. It moves _currentAngle a sixth of the way toward _targetAngle
        /// along the shorter arc. For example, a gap of 0.6 rad moves 0.1 rad on this tick.
        /// </summary>
        public void rotate()
        {
            // Adding 2π first keeps the modulo non-negative for angles down to -2π.
            _currentAngle = (_currentAngle + Math.PI * 2) % (Math.PI * 2);

            // Raises _targetAngle so that it is at least _currentAngle. The test below can then choose between the
            // forward and the wrap-around direction.
            if (_targetAngle - _currentAngle < 0) _targetAngle += Math.PI * 2;

            // If the forward gap is under π, the angle steps forward; otherwise it steps backward
            // across zero. For example, current 0.2 and target 6.0 give a gap of 5.8 ≥ π, so
            // current moves by -(6.2832 + 0.2 - 6.0) / 6 ≈ -0.0805.
            if (_targetAngle - _currentAngle < Math.PI) _currentAngle += (_targetAngle - _currentAngle) / 6;
            else _currentAngle -= (Math.PI * 2 + _currentAngle - _targetAngle) / 6;

            // Snaps once both normalised angles are within π/360 (half a degree) and then pauses
            // the timer loop. After the raise above, _targetAngle can exceed 2π; the next call
            // normalises it again.
            if (_targetAngle != 0 && 
                Math.Abs((_targetAngle + Math.PI * 2) % (Math.PI * 2) - (_currentAngle + Math.PI * 2) % (Math.PI * 2)) < Math.PI / 360)
            {
                _currentAngle = _targetAngle;
                _isBreak = true;

                if (_currentItem != null)
                {
                    // SELCTED together with RESET means the click moved a different item to the
                    // front. PostMessage queues UM_DEVICE_SWITCH for the main window with that
                    // item's ID and returns without waiting, then the state is cleared.
                    if ((_switchState & (SWITCH_SELCTED | SWITCH_RESET)) == (SWITCH_SELCTED | SWITCH_RESET))
                    {
                        if(_mainWindow != null)
                        {
                            var hh = new WindowInteropHelper(_mainWindow);
                            var ptr = hh.Handle;
                            Win32.PostMessage(ptr, Win32.UM_DEVICE_SWITCH, _currentItem.ID, 0);
                        }
                        _switchState = 0;
                    }
                    else if((_switchState & (SWITCH_START | SWITCH_SELCTED)) == (SWITCH_START | SWITCH_SELCTED) && itemMouseDown)
                    {
                        if(itemMouseDown && _mainWindow != null)
                        {
                            _mainWindow.GotoFunctionPage();
                        }
                        itemMouseDown = false;
                    }
                }
            }
            // Searches for the widest item, which is the front one, while laying out every item.
            MenuBox _max = null;
            double _maxValue = 0;
            if (_listMenuBox != null)
            {
                for (int i = 0;i < _listMenuBox.Count; i++)
                {
                    MenuBox item = _listMenuBox[i];
                    if(item != null)
                    {
                        double sin = Math.Sin(_angleStep * i + _currentAngle);
                        double cos = Math.Cos(_angleStep * i + _currentAngle);

                        // Item i sits at angle _angleStep*i + _currentAngle. Width runs from 0 at the back (sin =
                        // -1) to 440 at the front (sin = 1, angle PI/2).
                        double nWidth = _size + _size * sin;//scale得到数值(0~2*_size)
                        double width = nWidth;
                        // The floor is divided by Scale so that the rendered floor is _minWidth.
                        // For a keyboard at 1.45, the floor is about 137.9, which renders 200
                        // wide.
                        if (width < _minWidth/item.Scale) width = _minWidth/item.Scale;
                        // Height uses the unscaled width, so a scaled item is wider than it is
                        // tall.
                        double height = width;

                        //内圈的缩小
                        item.Width = width * item.Scale;
                        item.Height = height;

                        // Centres the item vertically. Horizontally, cos maps its centre across
                        // the span: a front item (cos 0, width 440) with _showerWidth 730 gets
                        // left = 365 - 220 + 135 = 280.
                        double h = (_showerHeight - item.Height) / 2; 
                        double w = _showerWidth / 2 + cos * _showerWidth / 2 - width*item.Scale / 2 + _offset;

                        double wt = width;
                        if (wt > _maxValue)
                        {
                            _maxValue = wt;
                            _max = item;
                        }

                        Canvas.SetLeft(item, w);
                        Canvas.SetTop(item, h);
                        // Z-order follows the unscaled width, so items nearer the front draw over
                        // those behind.
                        Panel.SetZIndex(item, (int)wt);

                        //显示透明度变化
                        if (item.Width <= _minWidth)
                        {
                            // Uses the unclamped width, so back items fade. At sin = -0.5, nWidth
                            // is 110 and the opacity is 0.25.
                            item.Opacity = nWidth / (2 * 220);
                        }
                        else
                        {
                            item.Opacity = 1;
                        }
                    }
                }
            }
            // _max stays null only when there are no items, since the width floor makes every
            // item's width positive.
            if (_max == null) return;
            // When the front item changes, tbMode is rebound and RESET is flagged, so rotate posts
            // a switch message when it settles.
            if (_max != _currentItem)
            {
                _currentItem = _max;
                this.tbMode.DataContext = _currentItem;
                _switchState |= SWITCH_RESET;

                // Any character in U+4E00 to U+9FFF selects the theme's Chinese font resource;
                // otherwise the DIN family is used.
                if(Regex.IsMatch(_currentItem.Mode, @"[\u4e00-\u9fff]"))
                {
                    FontFamily f = (FontFamily)this.FindResource("Theme.ChineseFont");
                    tbMode.FontFamily = f;
                }
                else
                {
                    tbMode.FontFamily = new FontFamily("DIN");
                }
            }

            // tbMode is fully opaque only at the exact front width. It loses 1 per 50 px short of
            // that width: 415 gives 0.5 and 390 gives 0.
            if(_max.Width == 2*_size)
            {
                this.tbMode.Opacity = 1;
            }
            else
            {
                this.tbMode.Opacity = 1 - (2 * _size - _max.Width) / 50;
            }
        }
        #endregion

        public void Task_DeviceSelectedChanged_Completed(object sender, EventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// A preview event on the page, so it runs before the item's own MouseUp. When the pointer
        /// is over an item and within the canvas height, it turns that item toward the front,
        /// resumes the loop, flags SELCTED and tells the main window the chosen ID.
        /// </summary>
        private void PageHome_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if(_mainWindow.IsDeviceReady)
            {
                if (_itemChoose == null) return;

                var p = e.GetPosition(cvsProduct);
                if (!(p.Y > 0 && p.Y < cvsProduct.Height))
                {
                    return;
                }

                _targetAngle = Math.PI / 2 - _itemChoose.rotate;

                _isBreak = false;

                _switchState |= SWITCH_SELCTED;
                _mainWindow.ChoosingDevice(_itemChoose.ID);
            }
        }
        /// <summary>
        /// Replaces the whole state with START, which drops any earlier SELCTED or RESET bits. It
        /// also narrows the hovered item's image margin to 15, which mouse-up or leave restores to
        /// 20.
        /// </summary>
        private void PageHome_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_mainWindow.IsDeviceReady)
            {
                if (_itemChoose == null) return;

                var p = e.GetPosition(cvsProduct);
                if (!(p.Y > 0 && p.Y < cvsProduct.Height))
                {
                    return;
                }
                _switchState = SWITCH_START;
                _itemChoose.btnImg.Margin = new Thickness(15);
            }
        }

        /// <summary>
        /// Runs after the page's preview handler and sets the same target again. It also restores
        /// the pressed look of the hovered item.
        /// </summary>
        private void item_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_mainWindow.IsDeviceReady)
            {
                _isBreak = false;

                var item = sender as MenuBox;

                _targetAngle = Math.PI / 2 - item.rotate;
                _switchState |= SWITCH_SELCTED;
                if (_itemChoose != null)
                {
                    _itemChoose.btnImg.Margin = new Thickness(20);
                }
            }
        }

        /// <summary>
        /// Only an item press sets itemMouseDown, which rotate needs before it can open the
        /// function page.
        /// </summary>
        private void item_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_mainWindow.IsDeviceReady)
            {
                _switchState = SWITCH_START;
                itemMouseDown = true;
            }
        }

        /// <summary>
        /// True from an item press until rotate consumes it on settling.
        /// </summary>
        private bool itemMouseDown;
        /// <summary>
        /// Clears the hover only when leaving the item that is currently hovered.
        /// </summary>
        private void item_MouseLeave(object sender, MouseEventArgs e)
        {
            if (_itemChoose != null && _itemChoose == sender as MenuBox)
            {
                _itemChoose.btnImg.Margin = new Thickness(20);
                _itemChoose = null;
            }
        }

        private void item_MouseEnter(object sender, MouseEventArgs e)
        {
            _itemChoose = sender as MenuBox;
        }

        /// <summary>
        /// Dragging calls rotate directly and does not clear _isBreak, so each move event advances
        /// the angle one sixth of the remaining gap. The loop resumes on the next click.
        /// </summary>
        private void cvsProduct_MouseMove(object sender, MouseEventArgs e)
        {
            if(e.LeftButton == MouseButtonState.Pressed)
            {
                double nX = e.GetPosition(cvsProduct).X;
                // _lastPointerX holds the pointer X from the last event. Each pixel turns the carousel 0.01
                // rad, so a 100 px drag is about 1 rad. Dragging right lowers _targetAngle.
                if(nX > _lastPointerX)
                {
                    double addNum = (nX - _lastPointerX) * 0.01;
                    // Wraps the target back into [0, 2π) after each step.
                    _targetAngle = (_targetAngle - addNum + Math.PI * 2) % (Math.PI * 2);
                }
                else if(nX != _lastPointerX)
                {
                    double addNum = (_lastPointerX - nX) * 0.01;
                    _targetAngle = (_targetAngle + addNum + Math.PI * 2) % (Math.PI * 2);
                }
                _lastPointerX = nX;
                rotate();
            }
        }

        /// <summary>
        /// Stores the press position so the first drag move measures from it.
        /// </summary>
        private void cvsProduct_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _lastPointerX = e.GetPosition(cvsProduct).X;
        }

        /// <summary>
        /// Stops the background loop after its current 10 ms delay.
        /// </summary>
        private new void Window_Closed(object sender,EventArgs e)
        {
            _isExit = true;
        }

        /// <summary>
        /// Opens the link with the shell's default handler, removes the raw input hook, waits for
        /// saving and then plays a shrink animation that closes the main window. Any exception is
        /// logged, and the steps after the failing one are skipped.
        /// </summary>
        private void btnWebLink_Click(object sender, RoutedEventArgs e)
        {
            string url = "https://vendor.example/?source=app";
            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                DataSource.UnRegisterRawInputHook();
                Global.WaitForSave(_mainWindow);
                AnimationEffect.ScaleEasingAnimationShow(this, 0.5, 0.5, 1, 0, 5, new TimeSpan(0, 0, 0, 0, 250), CloseWindowAnimation_Completed);
            }
            catch (Exception ex)
            {
                Global.SaveLogFile(ex, Global.ExceptionType.ThreadUnhandledException);
            }
        }

        /// <summary>
        /// Closes the main window once the shrink animation finishes.
        /// </summary>
        private void CloseWindowAnimation_Completed(object sender, EventArgs e)
        {
            _mainWindow.Close();
        }
    }
}
