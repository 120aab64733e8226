/*
 * Shows a keyboard's keys over its product image and marks each key green once the device reports
 * it calibrated at both the bottom and top of its travel. InitButtonInfo builds one disabled
 * CheckBox per key and works out where each key's flag bit sits in the device bitmap. The start
 * button toggles calibration: starting puts the keyboard into calibration mode and polls it every
 * 100 ms through TimeCycle, which reads the bitmaps and passes them to AnysisCalibrationData.
 * Stopping leaves the mode and saves profiles. Unloading the page does the same and resets the
 * button and colours.
 */
using BelteTor;
using LangLibrary;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace CaldeLor
{
    /// <summary>
    /// PageHyOHIDTravelCalibration.xaml 的交互逻辑
    /// </summary>
    public partial class PageHyOHIDTravelCalibration : PageTravelCalibration
    {
        /// <summary>
        /// The device passed in; every device call below first checks that it is a HyOHIDKeyboard
        /// and does nothing otherwise.
        /// </summary>
        private DeviceBase _device;

        //获取行程校准的定时器
        private DispatcherTimer _getCalibrationTimer;

        /// <summary>
        /// True while calibration is running; btnStart_Click flips it and ResetUI clears it.
        /// </summary>
        private bool _isStartStatus;

        /// <summary>
        /// Key coordinates are relative to a rectangle of this size, and the extra canvas space
        /// around it is split evenly to centre the keys.
        /// </summary>
        private readonly double PRODUCT_IMAGE_WIDTH = 830; //PRODUCT_IMAGE_WIDTH
        private readonly double PRODUCT_IMAGE_HEIGHT = 400; //PRODUCT_IMAGE_HEIGHT

        /// <summary>
        /// One bitmask per row, filled by the device on each poll; bit Col of entry Row is one
        /// key's flag.
        /// </summary>
        int[] _travelCalibration_Bottom = new int[6];
        int[] _travelCalibration_Top = new int[6];

        public PageHyOHIDTravelCalibration(DeviceBase device)
        {
            InitializeComponent();
            Loaded += PageHyOHIDTravelCalibration_Loaded;
            Unloaded += PageHyOHIDTravelCalibration_Unloaded;

            _device = device;

            // At construction the canvas has no layout yet, so ActualWidth and ActualHeight are 0
            // and the centring offsets come out as 0.
            InitButtonInfo();
        }

        private void PageHyOHIDTravelCalibration_Loaded(object sender, RoutedEventArgs e)
        {
            // Layout has run by now, so the canvas size is known for centring the keys.
            InitButtonInfo();
        }

        private void PageHyOHIDTravelCalibration_Unloaded(object sender, RoutedEventArgs e)
        {
            // Runs on every unload, even if calibration was never started, so the device is still
            // set to mode 0 and its profiles saved.
            StopGetTravelCalibrationTimer();
            ResetUI();
        }

        /// <summary>
        /// 启动获取行程校准的定时器
        /// </summary>
        public void StartGetTravelCalibrationTimer()
        {
            var hyOHIDkeyboard = _device as HyOHIDKeyboard;
            if (hyOHIDkeyboard != null)
            {
                hyOHIDkeyboard.SetTravelCalibrationMode(1);

                _getCalibrationTimer = new DispatcherTimer();
                _getCalibrationTimer.Tick += TimeCycle;
                // A 100 ms interval, so the device is polled about ten times a second.
                _getCalibrationTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
                Dispatcher.Invoke(() => { _getCalibrationTimer.Start(); });
            }
        }

        /// <summary>
        /// 关闭获取行程校准的定时器
        /// </summary>
        public void StopGetTravelCalibrationTimer()
        {
            var hyOHIDkeyboard = _device as HyOHIDKeyboard;
            if (hyOHIDkeyboard != null)
            {
                hyOHIDkeyboard.SetTravelCalibrationMode(0);
                // Saving comes after mode 0 is set, before the timer is stopped.
                hyOHIDkeyboard.SaveProfiles();
            }

            Dispatcher.Invoke(() =>
            {
                if (_getCalibrationTimer != null)
                {
                    _getCalibrationTimer.Stop();
                    _getCalibrationTimer = null;
                }
            });
        }

        /// <summary>
        /// 定时执行代码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void TimeCycle(object sender, EventArgs e)
        {
            var hyOHIDkeyboard = _device as HyOHIDKeyboard;
            if (hyOHIDkeyboard != null)
            {
                // The arrays are passed by ref, so they are refilled on each tick and then read by
                // AnysisCalibrationData.
                hyOHIDkeyboard.GetTravelCalibrationData(ref _travelCalibration_Bottom,ref _travelCalibration_Top);
                
                AnysisCalibrationData(_travelCalibration_Bottom, _travelCalibration_Top);
            }
        }

        /// <summary>
        /// 初始化按键显示信息
        /// </summary>
        public void InitButtonInfo()
        {
            // The list is rebuilt on every call, because the Loaded handler calls this method a
            // second time.
            TravelCaliInfors = new List<TravelCaliInformation>();
            var device = _device;
            var hyOHIDkeyboard = _device as HyOHIDKeyboard;
            if (hyOHIDkeyboard != null)
            {
                imgProduct.Source = hyOHIDkeyboard.ProductImage;
                device.ListTravelParams = hyOHIDkeyboard.KeyTravelToLabelParam(0);
                
                cvButtons.Children.Clear();
                int count = device.ListTravelParams.Count;
                for (int i = 0; i < count; i++)
                {
                    //不使用LedButtonBase的原因是，LedButtonBase会有多语言的加载，会稍微影响加载速度
                    CheckBox checkBtn = new CheckBox();
                    TravelCaliInformation travelCaliInfor = new TravelCaliInformation();

                    // The box is display-only: it is disabled, and its Tag holds the key id that
                    // AnysisCalibrationData uses to find it again.
                    checkBtn.Style = (Style)FindResource("VirtualKeyStyle_Enabled_2");
                    checkBtn.IsEnabled = true;
                    device.ListTravelParams[i].CheckMarkVisibility = Visibility.Hidden;
                    checkBtn.DataContext = device.ListTravelParams[i];
                    checkBtn.IsEnabled = false;
                    travelCaliInfor.KeyId = (short)device.ListTravelParams[i].KeyId;
                    checkBtn.Tag = travelCaliInfor.KeyId;
                    checkBtn.Width = device.ListTravelParams[i].Width;
                    checkBtn.Height = device.ListTravelParams[i].Height;

                    //Canvas中的按键构成的矩形宽：PRODUCT_IMAGE_WIDTH   ,  cvButtons.ActualWidth
                    //                            PRODUCT_IMAGE_HEIGHT  ,  cvButtons.ActualHeight
                    //计算Canvas界面按键X轴偏离值
                    double width = cvButtons.ActualWidth, height = cvButtons.ActualHeight;
                    // The offset is clamped at 0, so a canvas narrower than the image does not
                    // shift keys left. For example, a 1000-wide canvas gives offsetX 170, and each
                    // key moves 85 right.
                    double offsetX = (width - PRODUCT_IMAGE_WIDTH) > 0 ? (width - PRODUCT_IMAGE_WIDTH) : 0;
                    double left = device.ListTravelParams[i].Left + offsetX / 2;
                    //计算Canvas界面按键Y轴偏离值
                    double offsetY = (height - PRODUCT_IMAGE_HEIGHT) > 0 ? (height - PRODUCT_IMAGE_HEIGHT) : 0;
                    double top = device.ListTravelParams[i].Top + offsetY / 2 ;
                    
                    Canvas.SetLeft(checkBtn, left);
                    Canvas.SetTop(checkBtn, top);
                    cvButtons.Children.Add(checkBtn);

                    TravelCaliInfors.Add(travelCaliInfor);
                }

                //计算Bittmap的坐标
                foreach (TravelCaliInformation item in TravelCaliInfors)
                {
                    // A key's position in KeyboardLayout gives its bit. The layout is read in rows
                    // of 21, so index 45 gives Row 2, Col 3. If the id is not found, this loop
                    // does not set these fields.
                    int index = 0;
                    foreach (var ids in hyOHIDkeyboard.KeyboardLayout)
                    {
                        if(item.KeyId == ids)
                        {
                            item.BitmapIndex = index;
                            item.Row = index / 21;
                            item.Col= index % 21;
                            break;
                        }
                        index++;
                    }
                }

            }
        }
        
        /// <summary>
        /// 语种改变
        /// </summary>
        public override void LanguageChanged()
        {
        }
        protected override void ThemeChanged()
        {
            var mode = Global.theme.Mode;
        }
        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            // Each click switches between starting and stopping. The button text names the next
            // action.
            _isStartStatus = !_isStartStatus;
            if (!_isStartStatus)
            {
                //停止
                btnStart.Content = LangLibrary.Language.GetText(LangKey.Start);
                StopGetTravelCalibrationTimer();
            }
            else
            {
                //开始
                btnStart.Content = LangLibrary.Language.GetText(LangKey.Stop);
                StartGetTravelCalibrationTimer();

                // Clears the green from any earlier run so that only keys calibrated in this run
                // are shown.
                foreach ( var item in cvButtons.Children)
                {
                    ( item as CheckBox).Background = new SolidColorBrush(Colors.Transparent);
                }
            }
        }

        /// <summary>
        /// 解析数据，改变UI
        /// </summary>
        /// <param name="bottom"></param>
        /// <param name="top"></param>
        public void AnysisCalibrationData(int[] bottom,int[] top)
        {
            for (int i = 0; i < TravelCaliInfors.Count ; i++)
            {
                // Takes bit Col of row Row. For Row 2, Col 3, bottom[2] = 8 (binary 1000) gives
                // true.
                TravelCaliInfors[i].BottomStatus = Convert.ToBoolean((bottom[TravelCaliInfors[i].Row] >> TravelCaliInfors[i].Col) & (0X01));
                TravelCaliInfors[i].TopStatus = Convert.ToBoolean((top[TravelCaliInfors[i].Row] >> TravelCaliInfors[i].Col) & (0X01));

                // A key turns green only when both its bottom and top flags are set. Nothing here
                // turns it back, so it stays green until the next start or ResetUI.
                if (TravelCaliInfors[i].BottomStatus && TravelCaliInfors[i].TopStatus)
                {
                    foreach (CheckBox item in cvButtons.Children)
                    {
                        // Tag holds the key id as a boxed short, so it is compared through its
                        // text form.
                        if (int.Parse(item.Tag.ToString()) == TravelCaliInfors[i].KeyId)
                        {
                            // Half-transparent green, alpha 128.
                            item.Background = new SolidColorBrush(Color.FromArgb(128, 0x00, 0xff, 0x00));
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 校准完成，重置UI
        /// </summary>
        public void ResetUI()
        {
            // Every child of the canvas is cast to CheckBox, which holds because InitButtonInfo
            // adds only CheckBoxes.
            foreach (CheckBox item in cvButtons.Children)
            {
                item.Background = new SolidColorBrush(Colors.Transparent);
            }
            _isStartStatus = false;
            btnStart.Content = LangLibrary.Language.GetText(LangKey.Start);
            btnStart.IsEnabled = true;

        }
    }
}
