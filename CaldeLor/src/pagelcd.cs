/*
 * Edits animations stored as folders of numbered BMP frames under a per-VID/PID data folder, and
 * writes them into the screen's flash slots as RGB565 data. InitPage reads the flash attribute and
 * slot table, makes one radio button per slot plus a final "close" button, and sizes every editing
 * surface to the screen's aspect ratio. Picking a thumbnail loads its frames into lvFrame on a
 * worker thread behind a modal WndWait. Picking a frame puts that frame's text check boxes, pen
 * lines and eraser clip onto the canvases, and SaveText, SavePen and SaveErase flatten them into
 * the frame bitmap. Undo state sits in _imgOptStack, found by frame ID minus one. Flash writes run
 * on STA worker threads while WndWait shows SaveProgress.
 */
using CaldeLor.Dialogs;
using BelteTor;
using LangLibrary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using ToolLibrary;
using UiLibrary;
using UsbHidDevice;
using static UsbHidDevice.TgUsbHidDevice;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using ContextMenuParam = CaldeLor.Dialogs.ContextMenuParam;
using Cursor = System.Windows.Input.Cursor;
using DataFormats = System.Windows.DataFormats;
using DataObject = System.Windows.DataObject;
using DragDropEffects = System.Windows.DragDropEffects;
using DragEventArgs = System.Windows.DragEventArgs;
using FontFamily = System.Windows.Media.FontFamily;
using Image = System.Windows.Controls.Image;
using ListView = System.Windows.Controls.ListView;
using MessageBox = System.Windows.MessageBox;
using Orientation = System.Windows.Controls.Orientation;
using Point = System.Windows.Point;
using Window = System.Windows.Window;

namespace CaldeLor
{
    /// <summary>
    /// Interaction logic for PageLcd.xaml
    /// </summary>
    public partial class PageLcd : NavigationPage
    {
        /// <summary>
        /// Created lazily by SetMode the first time Preview mode opens with frames loaded.
        /// GifSelectionChanged and Task_SaveGifFile stop it and set it to null, so the next preview
        /// rebuilds from the current frames instead of replaying old ones.
        /// </summary>
        private GifImageShow _gifShow; 
        
        /// <summary>
        /// Filled once in InitPage by GetFlashAttribute. Its eraseSize sets how many erase commands
        /// SaveGifToDevice and RestoreGifToDevice send before programming each frame.
        /// </summary>
        private FlashAttribute _flashAttribute;

        /// <summary> 当前页面ID </summary>
        public override PageIndex PageId
        {
            get { return PageIndex.Lcd; }
        }

        /// <summary> 颜色选择器 </summary>
        private PageColorPicker _pageColorPicker;

        /// <summary> 当前 LCD图片文件夹 </summary>
        private string _gifDirectory;

        /// <summary> ini文件操作 </summary>
        private IniOperator _ini;

        /// <summary> 当前 LCD表格 </summary>
        public FlashTable CurrentTable = new FlashTable();

        /// <summary> Lcd 图片预览Observable Collection </summary>
        private ObservableCollection<GifThumb> _obscGifThumb = new ObservableCollection<GifThumb>();

        /// <summary> Lcd 文件预览容器 </summary>
        private List<BitmapPreview> _listBmpPreview = new List<BitmapPreview>();

        /// <summary> 表格中图片的快照 </summary>
        private List<BitmapSource> _listMemImage = new List<BitmapSource>();

        /// <summary> 大图片宽度 </summary>
        private double _bigWidth;

        /// <summary> 大图片高度 </summary>
        private double _bigHeight;

        /// <summary> 小图片宽度 </summary>
        private double _smallWidth;

        /// <summary> 小图片高度 </summary>
        private double _smallHeight;

        /// <summary> 小图片宽高比 </summary>
        private double _ratio;

        /// <summary> 当前选择的颜色 </summary>
        private Color _currentColor;

        /// <summary> 图片操作栈 </summary>
        private List<ImgOptStack> _imgOptStack = new List<ImgOptStack>();

        /// <summary> 图片操作 </summary>
        private enum ImageOperateIndex
        {
            /// <summary>
            /// SetImageOperateStack treats this as a refresh. The stack is left alone, and only the
            /// undo, redo and reset buttons and the text canvas are updated for the given frame.
            /// </summary>
            None = -1, //空
            /// <summary>
            /// Asks the frame's ImgOptStack for the earlier state and puts it in the place of the
            /// frame object passed by ref.
            /// </summary>
            Undo = 0,  // 撤回
            /// <summary>
            /// Asks the frame's ImgOptStack for the later state. The result may be null, which
            /// btnRedo_Click checks for.
            /// </summary>
            Redo = 1,  // 重做
            /// <summary>
            /// Clears the frame's whole stack and drops its text boxes. btnReset_Click uses this
            /// only after the frame has been reset and saved to disk.
            /// </summary>
            Reset = 2, // 撤销所有操作    
        }

        /// <summary> 当前页模式编辑模式或预览模式 </summary>
        private enum ModeIndex
        {
            /// <summary>
            /// Edit shows cvPen and cvPreview and hides the animated player. Preview hides them and
            /// plays the frames through _gifShow.
            /// </summary>
            Edit = 0,
            Preview = 1
        }

        /// <summary> 是否第一次加载页面 </summary>
        private bool _isFistLoadPage = true;

        /// <summary> 鼠标按下标志 </summary>
        private bool _isMouseDown;

        /// <summary> 鼠标左键按下位置 </summary>
        private Point _mouseDownPosition;

        /// <summary> 文本控件相对父控件的坐标 </summary>
        private Point _mouseDownControlPosition;

        /// <summary> 鼠标弹起的位置 </summary>
        private Point _mouseUpPosition;

        /// <summary> 文字字号 </summary>
        private double _textFontSize = 25;

        /// <summary> 文字字体 </summary>
        private FontFamily _textFontFamily = new FontFamily("Arial");

        /// <summary> Gif 图片选择改变的标志 </summary>
        private bool _isGifThumbPressd = false;

        /// <summary> 画笔操作的坐标 </summary>
        private Point _point = new Point();

        /// <summary> 画笔相对于主界面坐标偏移值 </summary>
        private Point _cvPenPos = new Point();

        /// <summary> 画笔，橡皮操作时左键是否按下 </summary>
        private bool _leftButtonDonw = false;

        /// <summary> 画笔与橡皮擦的大小 </summary>
        private int _penSize = 1;

        /// <summary> 构造函数 </summary>
        /// <param name="mainWindow"></param>
        /// <param name="device"></param>
        public PageLcd(MainWindow mainWindow, BelteTor.DeviceBase device)
        {
            // Must come first, because InitPage reads ImgPreview's XAML size (480 by 320) to fit
            // the canvases and adds radio buttons to wpContent.
            InitializeComponent();
            InitParam(mainWindow, device);
            // When fm is not an ILcd, InitPage returns before sizing anything, so the page keeps
            // its XAML sizes and has no slot buttons or color picker.
            InitPage();
            // Handlers for static and shared events are attached in Loaded and detached in
            // Unloaded. They are live only while the page is shown, and the page is not kept alive
            // by them after it leaves.
            Loaded += PageLcd_Loaded;
            Unloaded += PageLcd_Unloaded;
        }

        private MainWindow _mainWindow
        {
            // Yields null when _mainWnd is not a MainWindow. The wait dialogs and popups below
            // pass this value as their owner.
            get { return _mainWnd as MainWindow; }
        }

        /// <summary>
        /// 当前颜色值，与颜色选择界面关联
        /// </summary>
        public Color CurrentColor
        {
            get { return _currentColor; }
            set
            {
                // Acts only on a real change. It then recolors every text box that is checked on
                // the selected frame, so picking a color acts on the selected texts. Unchecked
                // texts keep their color, and texts made later take CurrentColor when they are
                // created.
                if (value != _currentColor)
                {
                    _currentColor = value;
                    // SelectedItem is null when no frame list is loaded, for example during
                    // InitPage. Then only the stored color changes.
                    GifImage Gif = lvFrame.SelectedItem as GifImage;
                    if (Gif != null)
                    {
                        foreach (CheckBox chkbox in Gif.Chkboxs)
                        {
                            if (chkbox.IsChecked == true)
                            {
                                chkbox.Foreground = new SolidColorBrush(value);
                            }
                        }
                    }
                }
            }
        }

        /// <summary> 页加载事件 </summary>
        private void PageLcd_Loaded(object sender, RoutedEventArgs e)
        {
            // Each handler added here is removed one by one in PageLcd_Unloaded. A new
            // subscription belongs in both methods, or static events such as
            // Global.LanguageChanged would keep calling a page that is no longer shown.
            tbText.PreviewTextInput += TbText_PreviewTextInput;
            lvFrame.SelectionChanged += LvFrame_SelectionChanged;
            lvGifThumb.SelectionChanged += LvGifThumb_SelectionChanged;
            // ListView_PreviewMouseWheel casts the sender to ScrollViewer, so this event is
            // expected to pass the list's scroll viewer, not the list.
            ControlEventSetter.mouseWheel += ListView_PreviewMouseWheel; //监听滚轮事件
            // LvGifThumb_PreviewMouseButtonEvent sets the flag that lets
            // LvGifThumb_SelectionChanged load a folder only after a mouse press.
            ControlEventSetter.lvMouseButtonEvent += LvGifThumb_PreviewMouseButtonEvent;

            MainWindow.LcdStatusChanged += LcdStatusChanged;
            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;
            MainWindow.LcdChanged += LcdChanged;
            // The color picker page was built in InitPage with the saved color and is shown in the
            // right-hand column.
            frameColorPicker.Navigate(_pageColorPicker);
            // Both run once on every load so texts, button images and the thumbnail list are
            // current. LanguageChanged also rescans the GIF folders on disk.
            LanguageChanged();
            ThemeChanged();

            //设置当前模式为录制模式
            foreach (RadioButton rb in wpContent.Children)
            {
                if (rb != null)
                {
                    rb.IsChecked = (CurrentTable.ActiveId == (int)rb.Tag);
                }
            }

            //设置初始化为盕定状态
            BelteTor.LedController.StopLedEffect();
            foreach (BelteTor.DeviceBase db in Global.AllDevices)
            {
                if(db.IsSupportLed && db.IsActive)
                {
                    (db as ILed).SetLedEffectByProfile(db.sel_profile_id);
                }
            }

        }

        /// <summary> 页卸载事件 </summary>
        private void PageLcd_Unloaded(object sender, RoutedEventArgs e)
        {
            // Mirrors PageLcd_Loaded subscription for subscription.
            tbText.PreviewTextInput -= TbText_PreviewTextInput;
            lvFrame.SelectionChanged -= LvFrame_SelectionChanged;
            lvGifThumb.SelectionChanged -= LvGifThumb_SelectionChanged;
            ControlEventSetter.mouseWheel -= ListView_PreviewMouseWheel; //监听滚轮事件
            ControlEventSetter.lvMouseButtonEvent -= LvGifThumb_PreviewMouseButtonEvent;

            MainWindow.LcdStatusChanged -= LcdStatusChanged;
            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;
            MainWindow.LcdChanged -= LcdChanged;
            // _gifShow is null until Preview mode has been opened at least once with frames
            // loaded.
            if (_gifShow != null)
            {
                _gifShow.StopAnimate();
            }

            // The key is always "Color1". InitPage reads the same section and key with a default
            // of "255,255,255", so the last picked color carries over between sessions through
            // config.ini.
            string key = string.Format("Color{0}", 1);
            _ini.SetValue("ColorBlock", key, Global.ColorToString(CurrentColor));

            // Resumes the LED effects stopped in PageLcd_Loaded.
            BelteTor.LedController.StartLedEffect(null, null);
        }

        /// <summary> 滚轮滚动事件 </summary>
        private void ListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Turns the vertical wheel into horizontal scrolling. A positive Delta (wheel away
            // from the user) scrolls two lines left, and any other value, zero included, scrolls
            // two lines right.
            ScrollViewer sc = sender as ScrollViewer;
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

            // Marks the event handled, so the list's own vertical wheel handling does not also
            // run.
            e.Handled = true;
        }

        /// <summary> 当前 Lcd 录制改变相关事件处理 </summary>
        /// <param name="activeId">当前激活的录制索引</param>
        public void LcdChanged(byte activeId)
        {
            // Tag is a boxed int set in InitPage, so (int)rb.Tag is the slot index compared with
            // activeId.
            foreach (RadioButton rb in wpContent.Children)
            {
                if (rb != null)
                {
                    rb.IsChecked = (activeId == (int)rb.Tag);
                }
            }

            // Ids below MaxVideoNumb are video slots, printed as CurrentTable.ActiveId + 1.
            // MaxVideoNumb itself is the close entry, and MaxVideoNumb + 1 uses the closeKey text.
            // Any larger id leaves the label as it was.
            if (activeId < CurrentTable.MaxVideoNumb)
            {
                lbCurrentVideo.Content = string.Format("{0}: {1}{2}",
                    LangLibrary.Language.GetText(LangKey.lcd, LangKey.video),
                    LangLibrary.Language.GetText(LangKey.video), CurrentTable.ActiveId + 1);
            }
            else if (activeId == CurrentTable.MaxVideoNumb)
            {
                lbCurrentVideo.Content = string.Format("{0}: {1}",
                    LangLibrary.Language.GetText(LangKey.lcd, LangKey.video),
                    LangLibrary.Language.GetText(LangKey.close));
            }
            else if (activeId == CurrentTable.MaxVideoNumb + 1)
            {
                lbCurrentVideo.Content = string.Format("{0}: {1}",
                    LangLibrary.Language.GetText(LangKey.lcd, LangKey.video),
                    LangLibrary.Language.GetText(LangKey.closeKey));
            }
        }

        /// <summary> 当前页加载的方法 </summary>
        public override void LoadPage()
        {
            // Only the first LoadPage for an fm that is not IWireless reads the slot snapshots
            // from flash. Later calls, and every call for IWireless, fade the page in instead.
            // Opacity is set to 1 at once here because the XAML starts it at 0.
            if(_isFistLoadPage && !(fm is IWireless))//无线设备载入页面时不用读取设备中的视屏数据
            {
                _isFistLoadPage = false;
                Opacity = 1;
                // The wait dialog is modal. The worker closes it through the dialog's dispatcher,
                // and ShowDialog keeps pumping messages, so the worker's Dispatcher.Invoke calls
                // still run while it is open.
                WndWait dlg = new WndWait(_mainWindow, LangLibrary.Language.GetText(LangKey.readingDatas), true);
                Thread thread = new Thread(new ThreadStart(delegate
                {
                    ILcd Lcd = fm as ILcd;
                    // GetVideos appends one frozen first-frame snapshot per video slot to
                    // _listMemImage, reading each over USB, or null where a read failed.
                    GetVideos(Lcd, ref _listMemImage);
                    for (int i = 0; i < _listMemImage.Count; i++)
                    {
                        // Invoke is synchronous, so the captured i still holds this index when the
                        // lambda runs. The snapshots were frozen on the worker thread, so the UI
                        // thread may use them.
                        Dispatcher.Invoke(() =>
                        {
                            _listBmpPreview[i].SetImageSource(_listMemImage[i]);
                        });
                    }
                    dlg.Dispatcher.Invoke(new Action(delegate
                    {
                        dlg.CloseWindow();
                    }));
                }))
                { IsBackground = true };
                // STA lets this thread build the WPF bitmaps that GetOneFreamImage returns.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                // Blocks this call until the worker closes the dialog, so LoadPage returns only
                // after all snapshots are shown.
                dlg.ShowDialog();
            }
            else
            {
                // Queued at Loaded priority so the fade starts after layout. imgBg is cleared
                // first, so a frame edited earlier does not show as the background.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new ThreadStart(delegate
                {
                    imgBg.ImageSource = null;
                    // Animates Opacity from its current value to 1 over 600 ms.
                    DoubleAnimation animi = new DoubleAnimation(1, new Duration(TimeSpan.FromMilliseconds(600d)));
                    this.BeginAnimation(OpacityProperty, animi);
                }));
            }

        }

        /// <summary> 初始化页面相关对象及参数设置 </summary>
        protected void InitPage()
        {
            // Every later step needs the ILcd view of fm. Without it the method leaves at once.
            ILcd lcd = fm as ILcd;
            if (lcd != null)
            {
                ushort vid = fm.Vid;
                ushort pid = fm.Pid;

                // Gives each VID/PID pair its own folder. For example vid 0x1234 and pid 0x00AB
                // give the folder "123400AB" under Image. Each GIF is a numbered subfolder inside
                // it.
                _gifDirectory = string.Format("{0}\\Image\\{1:X4}{2:X4}",Global.DataDirectory, vid, pid);
                if (!Directory.Exists(_gifDirectory))
                {
                    Directory.CreateDirectory(_gifDirectory);
                }

                string filePath = string.Format("{0}\\config.ini", _gifDirectory);
                // config.ini in that folder keeps the ColorBlock/Color1 and Pen/PenSize values
                // read below.
                _ini = new IniOperator(filePath);
                //初始化播放列表
                CurrentTable.VideoList = new List<VideoParam>();
                if (!(fm is IWireless))
                {
                    //读取信息控件信息
                    if (LcdInterface.GetFlashAttribute(lcd, ref _flashAttribute) &&
                        LcdInterface.GetFlashTableAccess(lcd, 1, ref CurrentTable, lcd.FrameAddressUnit))
                    {
                        // Runs only when the flash attribute and the table both read back. It
                        // makes one preview per stored video, with its frame count and maximum. If
                        // either read fails, _listBmpPreview stays empty and no slot buttons are
                        // made.
                        int index = 0;
                        for (; index < CurrentTable.VideoNumb; index++)
                        {
                            _listBmpPreview.Add(new BitmapPreview(index, null,
                                (int)(CurrentTable.VideoList[index].Count), (int)(CurrentTable.VideoList[index].MaxCount)));
                        }
                        // The extra entry after the last video slot backs the "close" radio
                        // button, and its index equals VideoNumb. The table is then written back
                        // with the same ActiveId.
                        _listBmpPreview.Add(new BitmapPreview(index, null, 1, 1));

                        //重新设置表格，以确保设备的当前录制为视频录制模式
                        LcdInterface.SetFlashTableAccess(lcd, 1, CurrentTable, CurrentTable.ActiveId);
                    }
                }
                else
                {
                    // IWireless: the hidden sixth row grows to 45, and gdDisable, a
                    // half-transparent layer over all three columns, covers the page and blocks
                    // its controls.
                    gdMain.RowDefinitions[5].Height = new GridLength(45);
                    gdDisable.Visibility = Visibility.Visible;//无线设备显示
                }

            }
            else
            {
                return;
            }

            //根据图片宽高比例，将预览图控件宽或高设置为自动
            SetMode(ModeIndex.Edit);
            // Fits the screen's aspect ratio into ImgPreview's 480 by 320 box. A 240×240 screen
            // has ratio 1.0, below 1.5, so it becomes 320×320. A 320×170 screen has ratio about
            // 1.88, so it becomes 480 wide and about 255 high.
            _smallWidth = lcd.PixWidth;
            _smallHeight = lcd.PixHeight;
            _ratio = _smallWidth / _smallHeight;
            // The edit grid, the pen and text canvases and the player all get the same size. Pen
            // lines and text offsets measured on the canvases then map one to one onto the bitmaps
            // that SavePen and SaveText render.
            if (ImgPreview.Width / ImgPreview.Height > _ratio)
            {
                _bigWidth = ImgPreview.Height * _ratio;
                _bigHeight = ImgPreview.Height;
                cvPreview.Width = ImgPreview.Width = gdImage.Width = bdGifPreview.Width = GifPreview.Width = cvText.Width = cvPen.Width = _bigWidth;
                cvPreview.Height = cvPreview.Height = gdImage.Height = bdGifPreview.Height = GifPreview.Height = cvText.Height = cvPen.Height = _bigHeight;
            }
            else
            {
                _bigWidth = ImgPreview.Width;
                _bigHeight = ImgPreview.Width / _ratio;
                cvPreview.Height = ImgPreview.Height = gdImage.Height = bdGifPreview.Height = GifPreview.Height = cvText.Height = cvPen.Height = _bigHeight;
                cvPreview.Width = gdImage.Width = bdGifPreview.Width = GifPreview.Width = cvText.Width = cvPen.Width = _bigWidth;
            }

            //创建以录制数目的radio按钮，并与图形预览控件进行绑定
            for (int i = 0; i < _listBmpPreview.Count; i++)
            {
                // Slots below MaxVideoNumb get a 1-based number as content. The last entry gets
                // the "close" text and a different style.
                RadioButton rb = new RadioButton();
                if (i < CurrentTable.MaxVideoNumb)
                {
                    rb.Style = (Style)FindResource("AddressRadioButtonStyle");
                    rb.Content = string.Format("{0}", i + 1);
                }
                else
                {
                    rb.Style = (Style)FindResource("BaseParamButtonStyle");
                    rb.Content = LangLibrary.Language.GetText(LangKey.close);
                }
                rb.Height = rb.Width = 58;
                rb.Tag = i;
                // IsChecked is set before the Checked handler is attached, so building the buttons
                // writes nothing to the table.
                rb.IsChecked = (i == CurrentTable.ActiveId);
                rb.Checked += Radio_Checked;
                // The button's template binds to this BitmapPreview. Later SetImageSource,
                // SetFrameParameter and Img updates show on the button.
                rb.DataContext = _listBmpPreview[i];
                wpContent.Children.Add(rb);
            }
            //初始化图片操作相关控件的状态
            btnUndo.IsEnabled = btnReset.IsEnabled = false;
            // The undo buttons start disabled. RecordImageOperate and SetImageOperateStack turn
            // them on from each frame's own stack.
            btnRedo.IsEnabled = false;

            // Defaults to white when config.ini has no value. Setting CurrentColor here recolors
            // nothing, because lvFrame has no selection yet.
            string keyValue = _ini.GetValue("ColorBlock", "Color1", "255,255,255");
            CurrentColor = Global.StringToColor(keyValue);

            // Created after the color is loaded so it opens with the saved color. Only the confirm
            // callback, PickColorComfirm, changes CurrentColor.
            _pageColorPicker = new PageColorPicker((Window)_mainWindow, CurrentColor, PickColorChanged, PickColorComfirm);

            keyValue = _ini.GetValue("Pen", "PenSize", "5");
            // int.Parse throws if the stored pen size is not an integer.
            _penSize = int.Parse(keyValue);

            // The editing tools stay disabled until a frame is selected. Task_SelectGif then turns
            // them on.
            SetEditControl(false);

            //是否显示Lcd开关设置
            SetLCDSwitchVisibility(fm.IsSupportLcdOpenSwitch);
        }

        /// <summary> 颜色改变事件 </summary>
        /// <param name="color"></param>
        private void PickColorChanged(Color color)
        {
        }

        /// <summary> 颜色满意后选择的颜色 </summary>
        /// <param name="color"></param>
        private void PickColorComfirm(Color color)
        {
            // The live-change callback does nothing, so only a confirmed color reaches the texts
            // and the pen.
            CurrentColor = color;
        }

        /// <summary> 从设备中读取载入的图片 </summary>
        /// <param name="lcd"></param>
        private void GetVideos(ILcd lcd, ref List<BitmapSource> listImg)
        {
            // Memory-access mode is switched on before any GetVideoData read and off afterwards.
            // The pauses keep time between the mode change and the reads.
            LcdInterface.SetFlashMemoryAccess(lcd, true);
            Thread.Sleep(500);
            // Reads only the first frame of each video slot, at that slot's Address, because only
            // a preview image is needed.
            for (int i = 0; i < CurrentTable.MaxVideoNumb; i++)
            {
                BitmapSource img = GetOneFreamImage(lcd, CurrentTable.VideoList[i].Address);
                // Freezing lets the UI thread use a bitmap that was made on this worker thread. A
                // failed read gives null, and that slot's preview stays empty.
                img?.Freeze();
                listImg.Add(img);
            }
            Thread.Sleep(200);
            LcdInterface.SetFlashMemoryAccess(lcd, false);
            Thread.Sleep(200);
        }  

        /// <summary> 读一帧图片 </summary>
        /// <param name="lcd"></param>
        /// <param name="address"></param>
        /// <returns></returns>
        private BitmapSource GetOneFreamImage(ILcd lcd, uint address)
        {
            BitmapSource image = null;

            //计算出一帧图片文件的长度
            int imgLen = lcd.PixWidth * lcd.PixHeight * 2;
            
            //获取预览图
            int packageNumb = imgLen / 48;
            // Reads in 48-byte requests. 115200 bytes take exactly 2400 requests. A 320×170 frame
            // of 108800 bytes takes 2266 full requests and one last 32-byte request.
            int lastPackage = imgLen % 48;
            bool success = false;

            byte[] packageBuf = new byte[48];
            byte[] imgBuf = new byte[imgLen];
            int byteCounter = 0;
            for (int i = 0; i < packageNumb; i++)
            {
                byte[] bytesAddress = new byte[4] {
                              (byte)((address >> 24) & 0xFF),
                              (byte)((address >> 16) & 0xFF),
                              (byte)((address >> 8) & 0xFF),
                              (byte)((address >> 0) & 0xFF) };
                // Each request sends the address as four big-endian bytes. If any request fails
                // the loop stops, and the method returns null.
                success = LcdInterface.GetVideoData(lcd, bytesAddress, ref packageBuf);

                if (!success) break;

                Buffer.BlockCopy(packageBuf, 0, imgBuf, byteCounter, 48);

                // address is a copy of the parameter, so advancing it here does not change the
                // caller's table.
                address += 48;
                byteCounter += 48;
            }

            if (success && lastPackage != 0)
            {
                byte[] bytesAddress = new byte[4] {
                              (byte)((address >> 24) & 0xFF),
                              (byte)((address >> 16) & 0xFF),
                              (byte)((address >> 8) & 0xFF),
                              (byte)((address >> 0) & 0xFF) };
                // The last buffer is sized to the remainder, so only the bytes that are left are
                // asked for.
                packageBuf = new byte[lastPackage];
                success = LcdInterface.GetVideoData(lcd, bytesAddress, ref packageBuf);
                if (success)
                {
                    Buffer.BlockCopy(packageBuf, 0, imgBuf, byteCounter, lastPackage);
                }
            }

            if (success)
            {
                //删去补位字节
                image = ImageOperator.ImageBufferToWriteableBitmap(
                    ImageOperator.Rgb565ArrayToBgr24(imgBuf, lcd.PixWidth, lcd.PixHeight),
                lcd.PixWidth, lcd.PixHeight, lcd.PixWidth * 3, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            }
            // Null when any read failed. Otherwise a full-frame bitmap the size of the screen.
            return image;
        }
       
        /// <summary> 录制选择改变事件处理 </summary>
        private void Radio_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            ILcd lcd = fm as ILcd;
            // Tag is the slot index. The table is written first, and local state changes only when
            // the write succeeds, so the UI never shows a slot the device refused.
            if (rb != null && lcd !=null)
            {
                //设置表格
                int index = (int)rb.Tag;
                if (LcdInterface.SetFlashTableAccess(lcd, 1, CurrentTable, index))
                {
                    //选择除“固定画面外”，确保背光是打开的
                    if (_lcdBrightParam != null && _lcdBrightParam.OpenStatus == 0)
                    {
                        // If the screen was off, it is switched back on. LcdStatusChanged sets
                        // OpenStatus to 1 and checks the switch box before SetLcdBrightness reads
                        // OpenStatus, so the device is sent 1 together with the stored brightness.
                        LcdStatusChanged(1, _lcdBrightParam.Bright);
                        LcdInterface.SetLcdBrightness(lcd, _lcdBrightParam.OpenStatus, _lcdBrightParam.Bright);
                    }

                    // ActiveId is a byte. Slot indexes come from wpContent's button count, so they
                    // fit.
                    CurrentTable.ActiveId = (byte)index;
                    
                    // Every index from MaxVideoNumb up is labelled "close", unlike LcdChanged,
                    // which gives MaxVideoNumb + 1 its own text.
                    if (index < CurrentTable.MaxVideoNumb)
                    {
                        lbCurrentVideo.Content = string.Format("{0}: {1}{2}",
                        LangLibrary.Language.GetText(LangKey.lcd, LangKey.video),
                        LangLibrary.Language.GetText(LangKey.video), CurrentTable.ActiveId + 1);
                    }
                    else
                    {
                        lbCurrentVideo.Content = string.Format("{0}: {1}",
                        LangLibrary.Language.GetText(LangKey.lcd, LangKey.video),
                        LangLibrary.Language.GetText(LangKey.close));//不管是不是显示模式，都指示为“关”
                    }

                    /*更新保存到设备按钮的状态*/
                    btnSaveToDevice.IsEnabled = btnExportGif.IsEnabled && CurrentTable.ActiveId < CurrentTable.VideoNumb;
                }
            }
        }

        /// <summary> 语言改变事件处理 </summary>
        private void LanguageChanged()
        {
            // Rebuilds every language-dependent text. It is called from PageLcd_Loaded and from
            // Global.LanguageChanged.
            btnTip.ToolTip = LangLibrary.Language.GetText(LangKey.showTip); //显示提示或隐藏提示
            btnEditMode.Content = LangLibrary.Language.GetText(LangKey.editing);
            btnPreviewMode.Content = LangLibrary.Language.GetText(LangKey.preview);
            btnRestore.Content = LangLibrary.Language.GetText(LangKey.recover);
            btnExportGif.Content = LangLibrary.Language.GetText(LangKey.export, "", "Gif");
            btnSaveToDevice.Content = LangLibrary.Language.GetText(LangKey.save);
            lbText.Content = LangLibrary.Language.GetText(LangKey.text);
            tbLoading.Text = LangLibrary.Language.GetText(LangKey.loadingGif);
            lbDriverVideo.Content = LangLibrary.Language.GetText(LangKey.driverStore);

            btnAddFrame.ToolTip = LangLibrary.Language.GetText(LangKey.addKey, LangKey.frame);
            btnDeleteFrame.ToolTip = LangLibrary.Language.GetText(LangKey.deleteKey, LangKey.frame);
            btnCopyFrame.ToolTip = LangLibrary.Language.GetText(LangKey.copyKey, LangKey.frame);
            chkPen.ToolTip = LangLibrary.Language.GetText(LangKey.pen);
            chkErase.ToolTip = LangLibrary.Language.GetText(LangKey.eraser);
            btnUndo.ToolTip = LangLibrary.Language.GetText(LangKey.undo);
            btnRedo.ToolTip = LangLibrary.Language.GetText(LangKey.redo);
            btnReset.ToolTip = LangLibrary.Language.GetText(LangKey.restore);
            btnSaveGif.ToolTip = LangLibrary.Language.GetText(LangKey.saveKey, "", "Gif");

            tbkLcdSwitch.Text = LangLibrary.Language.GetText(LangKey.showSwitch);
            tbkLcdSwitchTips.Text = LangLibrary.Language.GetText(LangKey.showWhenOpen);
            // Reloads the thumbnails from disk. Folder renumbering and the removal of folders
            // without BMPs happen on every language change too.
            LoadGifFile(_gifDirectory);
            // Same three-way label choice as LcdChanged, based on the stored ActiveId.
            if (CurrentTable.ActiveId < CurrentTable.MaxVideoNumb)
            {
                lbCurrentVideo.Content = string.Format("{0}: {1}{2}",
                    LangLibrary.Language.GetText(LangKey.lcd, LangKey.video),
                    LangLibrary.Language.GetText(LangKey.video), CurrentTable.ActiveId + 1);
            }
            else if (CurrentTable.ActiveId == CurrentTable.MaxVideoNumb)
            {
                lbCurrentVideo.Content = string.Format("{0}: {1}",
                    LangLibrary.Language.GetText(LangKey.lcd, LangKey.video),
                    LangLibrary.Language.GetText(LangKey.close));
            }
            else if (CurrentTable.ActiveId == CurrentTable.MaxVideoNumb + 1)
            {
                lbCurrentVideo.Content = string.Format("{0}: {1}",
                    LangLibrary.Language.GetText(LangKey.lcd, LangKey.video),
                    LangLibrary.Language.GetText(LangKey.closeKey));
            }

            // i is declared outside the loop, so afterwards it equals VideoList.Count. That index
            // is the extra "close" preview added after the video slots in InitPage.
            int i = 0;
            for(; i < CurrentTable.VideoList.Count; i++)
            {
                _listBmpPreview[i].SetFrameParameter((int)(CurrentTable.VideoList[i].Count),(int)(CurrentTable.VideoList[i].MaxCount));
            }

            // The last radio button is the close entry, so it gets its label again in the new
            // language.
            int length = wpContent.Children.Count;
            if(length >= 1)
            {
                (wpContent.Children[length - 1] as RadioButton).Content = LangLibrary.Language.GetText(LangKey.close);
                _listBmpPreview[i].SetFrameParameter(1,1);
            }
        }

        /// <summary> 主题改变事件处理 </summary>
        private void ThemeChanged()
        {
            // Normal-state images are chosen per theme by the _Dark or _Light suffix, while both
            // themes share the hover images built from imgHandleHover.
            string rootPath = "/Images/Lcd/";
            string imgHandleHover = "LanbeRio";
            // The dark and light branches set the same controls. Only colors and image suffixes
            // differ.
            if (Global.theme.Mode == ThemeColorIndex.Dark)
            {
                btnTip.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                btnTip.Tag = "#313131";
                btnTip.BorderBrush = new SolidColorBrush(Color.FromRgb(224, 224, 224));
                gdGifThumbArea.Background =
                        gdGifPreviewArea.Background =
                        gdGifFrameArea.Background =
                        gdRight.Background =
                        gdGifOptArea.Background =
                        gdEditArea.Background =
                        spResultOptArea.Background = new SolidColorBrush(Color.FromArgb(255, 26, 26, 26));

                // Alpha 96 makes the hint text a faint white in both themes.
                tbkLcdSwitchTips.Foreground = new SolidColorBrush(Color.FromArgb(96, 255, 255, 255));
                tbkLcdSwitch.Foreground =
                lbText.Foreground =
                btnEditMode.Foreground =
                btnPreviewMode.Foreground =
                tbText.Foreground =
                btnAddFrame.Foreground =
                btnDeleteFrame.Foreground =
                btnCopyFrame.Foreground =
                chkPen.Foreground =
                chkErase.Foreground =
                btnUndo.Foreground =
                btnRedo.Foreground =
                btnReset.Foreground = new SolidColorBrush(Global.COLOR_WHITE);

                // Mode-button borders, section labels and their underlines take the theme accent
                // color in the dark theme.
                btnEditMode.BorderBrush =
                    lbCurrentVideo.Foreground =
                    lbDriverVideo.Foreground =
                    bdCurrentVideo.BorderBrush =
                    bdDriverVideo.BorderBrush =
                    btnSaveGif.Foreground =
                    btnPreviewMode.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);

                tbText.Background =
                    btnAddFrame.Background =
                    btnDeleteFrame.Background =
                    btnCopyFrame.Background =
                    chkPen.Background =
                    chkErase.Background =
                    btnUndo.Background =
                    btnRedo.Background =
                    btnReset.Background =
                    btnSaveGif.Background = new SolidColorBrush(Color.FromRgb(43, 43, 43));

                btnSaveToDevice.Background =
                btnRestore.Background =
                btnExportGif.Background = new SolidColorBrush(Color.FromRgb(43, 43, 43));

                btnSaveToDevice.Foreground =
                btnRestore.Foreground =
                btnExportGif.Foreground = new SolidColorBrush(Color.FromArgb(255, 171, 171, 171));

                // Each tool button gets a new SystemButtonImage as DataContext. The XAML binds the
                // button's Image Source to ImgNormal.
                SystemButtonImage imgAddFrame = new SystemButtonImage();
                imgAddFrame.ImgNormal = string.Format("{0}Add_Frame_Normal_Dark.png", rootPath);
                imgAddFrame.ImgHover = string.Format("{0}Add_Frame_Hover_{1}.png", rootPath, imgHandleHover);
                btnAddFrame.DataContext = imgAddFrame;

                SystemButtonImage imgCopy = new SystemButtonImage();
                imgCopy.ImgNormal = string.Format("{0}Copy_Normal_Dark.png", rootPath);
                imgCopy.ImgHover = string.Format("{0}Copy_Hover_{1}.png", rootPath, imgHandleHover);
                btnCopyFrame.DataContext = imgCopy;

                SystemButtonImage imgPen = new SystemButtonImage();
                imgPen.ImgNormal = string.Format("{0}Pen_Normal_Dark.png", rootPath);
                imgPen.ImgHover = string.Format("{0}Pen_Hover_{1}.png", rootPath, imgHandleHover);
                chkPen.DataContext = imgPen;

                SystemButtonImage imgErase = new SystemButtonImage();
                imgErase.ImgNormal = string.Format("{0}Erase_Normal_Dark.png", rootPath);
                imgErase.ImgHover = string.Format("{0}Erase_Hover_{1}.png", rootPath, imgHandleHover);
                chkErase.DataContext = imgErase;

                SystemButtonImage imgDeleteFrame = new SystemButtonImage();
                imgDeleteFrame.ImgNormal = string.Format("{0}Delete_Normal_Dark.png", rootPath);
                imgDeleteFrame.ImgHover = string.Format("{0}Delete_Hover_{1}.png", rootPath, imgHandleHover);
                btnDeleteFrame.DataContext = imgDeleteFrame;

                SystemButtonImage imgUndo = new SystemButtonImage();
                imgUndo.ImgNormal = string.Format("{0}Undo_Normal_Dark.png", rootPath);
                imgUndo.ImgHover = string.Format("{0}Undo_Hover_{1}.png", rootPath, imgHandleHover);
                btnUndo.DataContext = imgUndo;

                SystemButtonImage imgRedo = new SystemButtonImage();
                imgRedo.ImgNormal = string.Format("{0}Redo_Normal_Dark.png", rootPath);
                imgRedo.ImgHover = string.Format("{0}Redo_Hover_{1}.png", rootPath, imgHandleHover);
                btnRedo.DataContext = imgRedo;

                SystemButtonImage imgReset = new SystemButtonImage();
                imgReset.ImgNormal = string.Format("{0}Reset_Normal_Dark.png", rootPath);
                imgReset.ImgHover = string.Format("{0}Reset_Hover_{1}.png", rootPath, imgHandleHover);
                btnReset.DataContext = imgReset;

                SystemButtonImage imgSaveGif = new SystemButtonImage();
                imgSaveGif.ImgNormal = string.Format("{0}Save_Normal_Dark.png", rootPath);
                imgSaveGif.ImgHover = string.Format("{0}Save_Hover_{1}.png", rootPath, imgHandleHover);
                btnSaveGif.DataContext = imgSaveGif;
            }
            else
            {
                // Light theme: black text on light grey panels, with Global.COLOR_SECONDARY as the
                // accent.
                btnTip.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                btnTip.Tag = "#F0F0F0";
                btnTip.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                gdGifThumbArea.Background =
                        gdGifPreviewArea.Background =
                        gdGifFrameArea.Background =
                        gdRight.Background =
                        gdGifOptArea.Background =
                        gdEditArea.Background =
                        spResultOptArea.Background = new SolidColorBrush(Color.FromArgb(255, 224, 224, 224));

                tbkLcdSwitchTips.Foreground = new SolidColorBrush(Color.FromArgb(96, 0, 0, 0));

                tbkLcdSwitch.Foreground =
                tbkLcdSwitch.Foreground =
                lbText.Foreground =
                btnEditMode.Foreground =
                btnPreviewMode.Foreground =
                tbText.Foreground =
                btnAddFrame.Foreground =
                btnDeleteFrame.Foreground =
                btnCopyFrame.Foreground =
                chkPen.Foreground =
                chkErase.Foreground =
                btnUndo.Foreground =
                btnRedo.Foreground =
                btnReset.Foreground = new SolidColorBrush(Global.COLOR_BLACK);

                // In the light theme the same accent targets as the dark branch use
                // COLOR_SECONDARY.
                btnEditMode.BorderBrush =
                    lbCurrentVideo.Foreground =
                    lbDriverVideo.Foreground =
                    bdCurrentVideo.BorderBrush =
                    bdDriverVideo.BorderBrush =
                    btnSaveGif.Foreground =
                    btnPreviewMode.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);

                tbText.Background =
                    btnAddFrame.Background =
                    btnDeleteFrame.Background =
                    btnCopyFrame.Background =
                    chkPen.Background =
                    chkErase.Background =
                    btnUndo.Background =
                    btnRedo.Background =
                    btnSaveGif.BorderBrush =
                    btnReset.Background = new SolidColorBrush(Global.COLOR_WHITE);

                btnSaveToDevice.Foreground =
                btnRestore.Foreground =
                btnExportGif.Foreground = new SolidColorBrush(Global.COLOR_WHITE);

                btnSaveToDevice.Background =
                btnRestore.Background =
                btnExportGif.Background = new SolidColorBrush(Color.FromRgb(139, 139, 139));

                // Same button images as the dark branch, with the _Light normal images.
                SystemButtonImage imgAddFrame = new SystemButtonImage();
                imgAddFrame.ImgNormal = string.Format("{0}Add_Frame_Normal_Light.png", rootPath);
                imgAddFrame.ImgHover = string.Format("{0}Add_Frame_Hover_{1}.png", rootPath, imgHandleHover);
                btnAddFrame.DataContext = imgAddFrame;

                SystemButtonImage imgCopy = new SystemButtonImage();
                imgCopy.ImgNormal = string.Format("{0}Copy_Normal_Light.png", rootPath);
                imgCopy.ImgHover = string.Format("{0}Copy_Hover_{1}.png", rootPath, imgHandleHover);
                btnCopyFrame.DataContext = imgCopy;

                SystemButtonImage imgPen = new SystemButtonImage();
                imgPen.ImgNormal = string.Format("{0}Pen_Normal_Light.png", rootPath);
                imgPen.ImgHover = string.Format("{0}Pen_Hover_{1}.png", rootPath, imgHandleHover);
                chkPen.DataContext = imgPen;

                SystemButtonImage imgErase = new SystemButtonImage();
                imgErase.ImgNormal = string.Format("{0}Erase_Normal_Light.png", rootPath);
                imgErase.ImgHover = string.Format("{0}Erase_Hover_{1}.png", rootPath, imgHandleHover);
                chkErase.DataContext = imgErase;

                SystemButtonImage imgDeleteFrame = new SystemButtonImage();
                imgDeleteFrame.ImgNormal = string.Format("{0}Delete_Normal_Light.png", rootPath);
                imgDeleteFrame.ImgHover = string.Format("{0}Delete_Hover_{1}.png", rootPath, imgHandleHover);
                btnDeleteFrame.DataContext = imgDeleteFrame;

                SystemButtonImage imgUndo = new SystemButtonImage();
                imgUndo.ImgNormal = string.Format("{0}Undo_Normal_Light.png", rootPath);
                imgUndo.ImgHover = string.Format("{0}Undo_Hover_{1}.png", rootPath, imgHandleHover);
                btnUndo.DataContext = imgUndo;

                SystemButtonImage imgRedo = new SystemButtonImage();
                imgRedo.ImgNormal = string.Format("{0}Redo_Normal_Light.png", rootPath);
                imgRedo.ImgHover = string.Format("{0}Redo_Hover_{1}.png", rootPath, imgHandleHover);
                btnRedo.DataContext = imgRedo;

                SystemButtonImage imgReset = new SystemButtonImage();
                imgReset.ImgNormal = string.Format("{0}Reset_Normal_Light.png", rootPath);
                imgReset.ImgHover = string.Format("{0}Reset_Hover_{1}.png", rootPath, imgHandleHover);
                btnReset.DataContext = imgReset;

                SystemButtonImage imgSaveGif = new SystemButtonImage();
                imgSaveGif.ImgNormal = string.Format("{0}Save_Normal_Light.png", rootPath);
                imgSaveGif.ImgHover = string.Format("{0}Save_Hover_{1}.png", rootPath, imgHandleHover);
                btnSaveGif.DataContext = imgSaveGif;
            }
            // The loading text uses the theme color in both modes.
            tbLoading.Foreground = new SolidColorBrush(Global.COLOR_THEME);

            // Passes the new mode to each slot preview so the button images restyle.
            for (int i = 0; i < CurrentTable.VideoList.Count; i++)
            {
                _listBmpPreview[i].SetTheme(Global.theme.Mode);
            }
        }

        /// <summary> 设置模式方法 </summary>
        private void SetMode(ModeIndex mode)
        {
            // Edit mode: its own button is disabled, the canvases show, and the player is hidden.
            // The animation only stops, so _gifShow is kept and a later Preview resumes it without
            // rebuilding.
            if (mode == ModeIndex.Edit)
            {
                btnEditMode.IsEnabled = false;
                btnPreviewMode.IsEnabled = true;

                cvPen.Visibility = cvPreview.Visibility = Visibility.Visible;
                gdGifPreview.Visibility = Visibility.Collapsed;
                if (_gifShow != null)
                {
                    _gifShow.StopAnimate();
                }
            }
            else
            {
                btnEditMode.IsEnabled = true;
                btnPreviewMode.IsEnabled = false;

                // Hidden, not Collapsed, so the canvases keep their layout size while the player
                // covers them.
                cvPen.Visibility = cvPreview.Visibility = Visibility.Hidden;
                gdGifPreview.Visibility = Visibility.Visible;
                // Null when no thumbnail is loaded. Then Preview shows an empty player.
                List<GifImage> imgGif = lvFrame.ItemsSource as List<GifImage>;
                if (imgGif != null)
                {
                    // An existing player is reused. Only GifSelectionChanged and Task_SaveGifFile
                    // drop it to force a rebuild from the current frames.
                    if (_gifShow != null)
                    {
                        _gifShow.StartAnimate();
                        return;
                    }

                    /*预览步骤，第一步，将小图片拷贝到动态播放控件*/
                    Thread thread = new Thread(new ThreadStart(delegate
                    {
                        // The worker sends all the work straight back to the UI thread, so
                        // GifImageShow is built there, next to the Image it drives. The loading
                        // border is shown and hidden inside the same dispatched call.
                        Dispatcher.Invoke(() =>
                        {
                            bdPreviewLoading.Visibility = Visibility.Visible;
                            // Shows the current edit image in the player until the animation takes
                            // over.
                            GifPreview.Source = ImgPreview.Source;
                            _gifShow = new GifImageShow(imgGif, GifPreview);
                            bdPreviewLoading.Visibility = Visibility.Collapsed;
                        });
                    }))
                    { IsBackground = true };
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                }
                else
                {
                    bdPreviewLoading.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary> 遍历指定目录下的文件夹 </summary>
        public void AddSubfolderNames(string Sdir, ref List<string> listGifName, bool findSuc = false)
        {
            // Adds the name of every entry in Sdir that is not a FileInfo, that is every
            // subfolder, to listGifName. Files are skipped. A missing folder returns with the list
            // unchanged, and other errors show a message box instead of being thrown.
            DirectoryInfo dir = new DirectoryInfo(Sdir);
            try
            {
                if (!dir.Exists)
                {
                    return;
                }

                FileSystemInfo[] fileSysInfos = dir.GetFileSystemInfos();
                foreach (FileSystemInfo fileSysInfo in fileSysInfos)
                {
                    if (!(fileSysInfo is FileInfo))
                    {
                        listGifName.Add(fileSysInfo.Name);

                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary> 载入gif动态容器 </summary>
        /// <param name="gifDir"></param>
        private bool LoadGifFile(string gifDir)
        {
            bool success = false;
            // Runs on the UI thread directly, or through a synchronous Invoke, because
            // LoadGifFileThread clears a bound ObservableCollection and sets
            // lvGifThumb.ItemsSource. btnLoad_Click calls this from its worker thread.
            if (Application.Current.Dispatcher.CheckAccess())
            {
                success = LoadGifFileThread(gifDir);
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action(delegate
                {
                    success = LoadGifFileThread(gifDir);
                }));
            }
            // With Invoke the lambda has run before this line, so success holds its result.
            return success;
        }

        private bool LoadGifFileThread(string gifDir)
        {
            bool rel = true;
            List<string> ListgifFiles = new List<string>();
            AddSubfolderNames(gifDir, ref ListgifFiles);

            // Cleared before scanning, so the list always mirrors the folders on disk.
            _obscGifThumb.Clear();

            //遍历文件夹目录
            int index = 0;
            try
            {
                foreach (string dir in ListgifFiles)
                {
                    string gifThumbDir = string.Format("{0}\\{1}", gifDir, dir);
                    // index counts only kept folders, so names are packed together. Folders 000,
                    // 002 and 005 become 000, 001 and 002. An empty folder is deleted and uses no
                    // index.
                    string desiredFolderName = string.Format("{0:D3}", index); 
                    if (desiredFolderName.CompareTo(dir) != 0)
                    {
                        // RenameDirectory takes the new name alone, not a full path, so
                        // gifThumbDir is built again by hand.
                        Microsoft.VisualBasic.FileIO.FileSystem.RenameDirectory(gifThumbDir, desiredFolderName);
                        gifThumbDir = string.Format("{0}\\{1}", gifDir, desiredFolderName);
                    }

                    List<string> listFiles = new List<string>();
                    FileOperator.FindFiles(out listFiles, gifThumbDir, "bmp", true, true, false);
                    if (listFiles.Count == 0)
                    {
                        // A folder without BMP frames is deleted with everything in it, so every
                        // thumbnail has at least one frame.
                        Directory.Delete(gifThumbDir, true);
                        continue;
                    }
                    /*1 得到图片数目*/
                    GifThumb gifThmb = new GifThumb(listFiles.Count, listFiles[0], gifThumbDir);
                    _obscGifThumb.Add(gifThmb);
                    index++;
                }
                // The same collection instance is assigned each time, so later Clear and Add calls
                // show in the list.
                lvGifThumb.ItemsSource = _obscGifThumb;

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                rel = false;
            }
            return rel;
        }

        /// <summary> 设置编辑控件是否可用 </summary>
        private void SetEditControl(bool isEnabled)
        {
            // One flag turns on or off all editing controls that depend on having a frame
            // selected.
            tbText.IsEnabled =
                btnSaveGif.IsEnabled =
                btnExportGif.IsEnabled =
                chkErase.IsEnabled =
                chkPen.IsEnabled =
                btnCopyFrame.IsEnabled =
                btnAddFrame.IsEnabled =
                btnTip.IsEnabled = isEnabled;

            if (IsEnabled == true)
            {
                List<GifImage> imgGif = lvFrame.ItemsSource as List<GifImage>;
                if (imgGif == null)
                {
                    btnDeleteFrame.IsEnabled = false;
                }
                else
                {
                    // Frame deletion needs at least two frames, so the delete-frame button never
                    // empties a folder.
                    btnDeleteFrame.IsEnabled = imgGif.Count > 1;
                }
            }


            // Saving to the device also needs ActiveId to be a video slot. The close entry has id
            // VideoNumb, which fails ActiveId < VideoNumb.
            btnSaveToDevice.IsEnabled = (isEnabled && CurrentTable.ActiveId < CurrentTable.VideoNumb);
            /*radio 控件的可用性*/
            foreach (RadioButton rb in wpContent.Children)
            {
                if (rb != null)
                {
                    rb.IsEnabled = IsEnabled;
                }
            }
        }

        /// <summary>  文本改变事件处理 </summary>
        private void TbText_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Text can be added only while a folder and a frame are both selected.
            if (lvGifThumb.SelectedIndex < 0)
            {
                return;
            }

            GifImage gifImg = lvFrame.SelectedItem as GifImage;
            if (gifImg == null)
            {
                return;
            }

            TextBox tbox = sender as TextBox;
            // Only Enter ("\r") commits the box's text. Other characters are not marked handled,
            // so they go into the text box as usual.
            if (e.Text == "\r")
            {
                string strText = tbox.Text;
                // Each committed text becomes a CheckBox on cvText. It starts checked, so it
                // counts as selected and follows CurrentColor changes until it is unchecked.
                CheckBox chkbox = new CheckBox();
                chkbox.Foreground = new SolidColorBrush(CurrentColor);
                chkbox.Content = strText;
                // Disabled while pen or eraser is on, so the text does not take the mouse away
                // from drawing.
                chkbox.IsEnabled = (chkPen.IsChecked == false && chkErase.IsChecked == false);
                chkbox.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                chkbox.IsChecked = true;
                chkbox.Style = (Style)FindResource("TextCheckBoxStyle");
                chkbox.PreviewMouseDown += chkbox_PreviewMouseDown;
                chkbox.PreviewMouseMove += chkbox_PreviewMouseMove;
                chkbox.PreviewMouseUp += chkbox_PreviewMouseUp;
                chkbox.PreviewMouseRightButtonUp += Chkbox_PreviewMouseRightButtonUp;
                chkbox.FontSize = _textFontSize;
                chkbox.FontFamily = _textFontFamily;

                /*记录操作*/
                RecordImageOperate(gifImg);
                // The frame is recorded before the text is added, so undo brings back the frame
                // without this text.
                gifImg.Chkboxs.Add(chkbox);
                // The frame's Chkboxs list owns the texts. cvText shows only the selected frame's
                // list and is rebuilt from it in Task_SelectGif.
                cvText.Children.Add(chkbox);

            }
        }

        /// <summary> 文本鼠标按下事件处理 </summary>
        private void chkbox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Pen and eraser take the mouse, so text dragging and selection are off while either
            // is checked.
            if (chkPen.IsChecked == true || chkErase.IsChecked == true) 
            {
                return;
            }
            CheckBox cb = sender as CheckBox;
            // Every press flips the selection state, true to false and back. A null state stays
            // null.
            cb.IsChecked = cb.IsChecked == null ? null : !cb.IsChecked;

            FrameworkElement fe = sender as FrameworkElement;
            _isMouseDown = true;
            // Positions are taken relative to the page, so the drag delta does not depend on the
            // moving text itself.
            _mouseDownPosition = e.GetPosition(this);
            // The TranslateTransform is made on the first drag and reused after that.
            // _mouseDownControlPosition keeps its offset at the moment of the press.
            TranslateTransform tt = fe.RenderTransform as TranslateTransform;
            if (tt == null)
            {
                tt = new TranslateTransform();
                fe.RenderTransform = tt;
            }
            _mouseDownControlPosition = new Point(tt.X, tt.Y);
            // Capture keeps move events coming when the pointer leaves the text. PreviewMouseUp
            // releases it.
            fe.CaptureMouse();
        }

        /// <summary> 文本框鼠标移动事件处理 </summary>
        private void chkbox_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_isMouseDown)
            {
                FrameworkElement fe = sender as FrameworkElement;
                // New offset = offset at press + pointer delta. A start of (10, 20) with the
                // pointer moved by (+30, −5) gives (40, 15).
                Vector v = e.GetPosition(this) - _mouseDownPosition;
                TranslateTransform tt = fe.RenderTransform as TranslateTransform;
                double x = _mouseDownControlPosition.X + v.X;
                double y = _mouseDownControlPosition.Y + v.Y;
                double w = fe.ActualWidth;
                double h = fe.ActualHeight;
                // Moves only while some part of the text still overlaps the image, with one pixel
                // of slack on each side. Past that the text stays where it was last accepted.
                if (x < ImgPreview.ActualWidth + 1 && y < ImgPreview.ActualHeight + 1
                    && x + w > -1 && y + h > -1)
                {
                    tt.X = x;
                    tt.Y = y;
                    return;
                }
            }
        }

        /// <summary> 文本鼠标左键弹起事件 </summary>
        private void chkbox_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_isMouseDown)
            {
                FrameworkElement fe = sender as FrameworkElement;
                Vector v = e.GetPosition(this) - _mouseDownPosition;
                double x = _mouseDownControlPosition.X + v.X;
                double y = _mouseDownControlPosition.Y + v.Y;
                double w = fe.ActualWidth;
                double h = fe.ActualHeight;
                // On release the position is recorded only when the whole text lies inside the
                // image, again with one pixel of slack.
                if (x + w < ImgPreview.ActualWidth + 1 && y + h < ImgPreview.ActualHeight + 1
                    && x > -1 && y > -1)
                {
                    _mouseUpPosition.X = x;
                    _mouseUpPosition.Y = y;
                }
            }

            var imageElement = sender as UIElement;
            // The drag flag and the mouse capture are always cleared, even when the final position
            // was outside the image.
            _isMouseDown = false;
            imageElement.ReleaseMouseCapture();
        }

        /// <summary> 处理右键点击弹出菜单事件 </summary>
        private void Chkbox_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The text menu is off while a drawing tool is active, to match the press handler.
            if (chkPen.IsChecked == true || chkErase.IsChecked == true)
            {
                return;
            }
            Window window = Window.GetWindow(this);
            Win32.POINT pt = new Win32.POINT();
            // Reads the pointer in screen pixels and scales it to 96-DPI units. At 144 DPI a pixel
            // X of 300 becomes 200. Both axes use the horizontal DPI.
            Win32.GetCursorPos(out pt);
            //得到放大率
            System.Windows.Point offsetPoint = new System.Windows.Point(pt.X + 1, pt.Y);
            float dpiX = System.Drawing.Graphics.FromHwnd(IntPtr.Zero).DpiX;
            offsetPoint.X = offsetPoint.X * 96 / dpiX;
            offsetPoint.Y = offsetPoint.Y * 96 / dpiX;

            /*1. 填充弹出控件项 */
            List<ContextMenuParam> listMenu = new List<ContextMenuParam>();
            // Menu ids 0 (settings) and 1 (delete) are the cases that Task_TextRightClick switches
            // on. sender is passed so the clicked CheckBox comes back as the parameter object.
            listMenu.Add(new ContextMenuParam(0, LangLibrary.Language.GetText(LangKey.setting), 0, true));
            listMenu.Add(new ContextMenuParam(1, LangLibrary.Language.GetText(LangKey.deleteKey), 0, true));

            ContextMenuDlg dlg = new ContextMenuDlg(offsetPoint, listMenu, sender, 130);
            dlg.ShowInTaskbar = false;
            dlg.Owner = _mainWindow;
            dlg.ButtonClick = new ContextMenuDlg.ButtonClickEvent(btnPen_Right_Click_Item);
            dlg.Show();
        }

        /// <summary> 条目被点击事件回调 </summary>
        private void btnPen_Right_Click_Item(object sender, RoutedEventArgs e)
        {
            // The clicked menu button's Tag carries the MutiParam with the chosen id and the
            // text's CheckBox.
            Button btn = sender as Button;
            Global.MutiParam param = btn.Tag as Global.MutiParam;

            Thread thread = new Thread(new ThreadStart(delegate
            {
                // The action runs 20 ms later, queued back onto the UI thread, so this click
                // handler returns first.
                Thread.Sleep(20);
                Task_TextRightClick(param);
            }));
            thread.Start();
        }

        /// <summary> 右键菜单的处理线程 </summary>
        /// <param name="obj"></param>
        private void Task_TextRightClick(object obj)
        {
            // Everything runs on the UI thread, because it touches the CheckBox and the canvas.
            Application.Current.Dispatcher.BeginInvoke(new Action(delegate
            {
                Global.MutiParam param = obj as Global.MutiParam;
                if (param != null)
                {
                    int status = param.ID;
                    CheckBox chkbox = param.ParamObject as CheckBox;
                    if (status == 0) //设置
                    {
                        CheckBox cb = param.ParamObject as CheckBox;
                        if (cb != null)
                        {
                            // The font dialog opens with the text's current font. On OK the new
                            // font goes to this text and also becomes the default for texts made
                            // later.
                            FontDlg dlg = new FontDlg(cb.FontFamily, cb.FontSize, cb.Content as string);
                            dlg.ShowInTaskbar = false;
                            dlg.Owner = Global.MainWndHadle;
                            if (dlg.ShowDialog() == true)
                            {
                                //得到这个项目的字号，字体
                                cb.FontFamily = _textFontFamily = dlg.FtFamily;
                                cb.FontSize = _textFontSize = dlg.FtSize;
                            }
                        }
                    }
                    else if (1 == status) //删除
                    {
                        // Deleting removes the text from the selected frame's list and from the
                        // canvas. Nothing is recorded on the undo stack for it.
                        GifImage Gif = lvFrame.SelectedItem as GifImage;
                        if (Gif != null)
                        {
                            Gif.Chkboxs.Remove(chkbox);
                            cvText.Children.Remove(chkbox);
                        }
                    }
                }
            }));
        }

        /// <summary> 帧列表选择改变事件 </summary>
        private void LvFrame_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView lv = sender as ListView;
            Application.Current.Dispatcher.CheckAccess();
            // No selection, or a selection that is not a GifImage, turns the editing tools off and
            // leaves the canvases as they are.
            if (lv == null || lv.SelectedIndex < 0)
            {
                SetEditControl(false);
                return;
            }


            GifImage gif = lv.SelectedItem as GifImage;
            if (gif == null)
            {
                SetEditControl(false);
                return;
            }

            // Unchecks every text on every frame, so a later color change does not recolor texts
            // that were selected on another frame.
            List<GifImage> imgGifs = lv.ItemsSource as List<GifImage>;
            for (int i = 0; i < imgGifs.Count; i++)
            {

                for (int j = 0; j < imgGifs[i].Chkboxs.Count; j++)
                {
                    CheckBox chkbox = imgGifs[i].Chkboxs[j];
                    if (chkbox != null)
                    {
                        chkbox.IsChecked = false;
                    }
                }
            }

            // After a 100 ms pause the display update is queued to the UI thread, after this
            // selection event has finished.
            Thread thread = new Thread(new ThreadStart(delegate
            {
                Thread.Sleep(100);
                Task_SelectGif(lv);
            }))
            { IsBackground = true };
            thread.Start();
        }

        /// <summary> 当前选中的Gifyu有变化的线程启动函数 </summary>
        /// <param name="obj"></param>
        private void Task_SelectGif(object obj)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(delegate
            {
                ListView lv = obj as ListView;
                // SelectedItem is read when the queued call runs, so a fast second selection shows
                // the newer frame.
                GifImage gifImg = lv.SelectedItem as GifImage;

                SetEditControl(true);

                // The clip brings back this frame's eraser geometry. imgBg shows ImageBackup under
                // the edit grid, so erased areas show the backup image through it.
                gdEdit.Clip = gifImg.ImgGeometry;
                imgBg.ImageSource = gifImg.ImageBackup;
                ImgPreview.Source = gifImg.ImagePreview;

                // A WPF element can have only one parent, so the canvases are cleared before this
                // frame's texts and lines are added.
                cvText.Children.Clear();
                foreach (CheckBox chkbox in gifImg.Chkboxs)
                {
                    cvText.Children.Add(chkbox);
                }

                cvPen.Children.Clear();
                foreach (Line curLine in gifImg.Lines)
                {
                    cvPen.Children.Add(curLine);
                }
                // Then the undo, redo and reset buttons are refreshed from this frame's stack with
                // the None operation.
                lv.ScrollIntoView(lv.SelectedItem);
                /*撤销重置当前记录*/
                SetImageOperateStack(ref gifImg, ImageOperateIndex.None);
            }));
        }

        /// <summary> 当前选中的Gif图片有变化 </summary>
        private void LvGifThumb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            /*修正了鼠标操作导致的选中改变和键盘操作导致的选择改变*/
            ListView lv = sender as ListView;
            // With no selection the frame list and both previews are cleared.
            if (lv.SelectedIndex < 0)
            {
                lvFrame.ItemsSource = null;
                ImgPreview.Source = null;
                GifPreview.Source = null;
                return;
            }

            // Only a selection made by a mouse press loads the folder, and the flag is used up
            // here. Selections set in code, such as SetLvGifThumbSelection, load the folder
            // themselves.
            if (_isGifThumbPressd)
            {
                _isGifThumbPressd = false;
                GifSelectionChangedWait(lv);
            }
        }

        /// <summary> Gif缩略图被按下 </summary>
        private void LvGifThumb_PreviewMouseButtonEvent(object sender, MouseButtonEventArgs e)
        {
            // True on press and false on release. The handler above reads it only once, then
            // clears it.
            _isGifThumbPressd = (e.ButtonState == MouseButtonState.Pressed);
        }

        /// <summary> Gif图片选择改变函数 </summary>
        /// <param name="lv"></param>
        /// <returns>改变是否成功</returns>
        private bool GifSelectionChanged(ListView lv)
        {

            // Runs on the worker thread from GifSelectionChangedWait or btnLoad_Click. All UI and
            // list reads are sent to the dispatcher synchronously.
            bool success = true;
            string imgDir;
            List<string> listFiles = new List<string>(); //快照图片怔列表
            /*1. 将图像读取出来 */
            Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                // Brings the chosen thumbnail into view and reads its folder on the UI thread,
                // where the GifThumb lives.
                lv.ScrollIntoView(lv.SelectedItem);
                /*2. 从用户界面得到当前gif图片的文件夹 */

                GifThumb gifThmb = lv.SelectedItem as GifThumb;
                imgDir = gifThmb.Dir;
                /*3. 找到此文件夹批配bmp的文件 */
                FileOperator.FindFiles(out listFiles, imgDir, "bmp", true, true, false);
            }));

            // The old player is stopped and dropped so Preview rebuilds from the new frames.
            if (_gifShow != null)
            {
                _gifShow.StopAnimate();
                _gifShow = null;
            }
            // The undo stacks are rebuilt to match the frames, one ImgOptStack per frame in file
            // order, found later by ID − 1.
            _imgOptStack.Clear();

            List<GifImage> imgFrames = new List<GifImage>();
            try
            {
                /*排序过*/
                for (int i = 0; i < listFiles.Count; i++)
                {
                    // IDs are 1-based in the order FindFiles returned. RecordImageOperate and
                    // SetImageOperateStack turn an ID back into a stack index with ID − 1.
                    GifImage img = new GifImage(i + 1, listFiles[i],
                                   _smallWidth, _smallHeight,
                                   _bigWidth, _bigHeight, _ratio);
                    imgFrames.Add(img);
                    _imgOptStack.Add(new ImgOptStack());
                }
            }
            catch (Exception e)
            {
                // After an exception the frames loaded so far are still shown, because the finally
                // block runs.
                MessageBox.Show(e.Message);
                success = false;
            }
            finally
            {
                /*4. 在用户界面显示图像*/
                Application.Current.Dispatcher.Invoke(new Action(delegate
                {
                    // ItemsSource is set to null first so the list refreshes. SelectedIndex 0
                    // raises LvFrame_SelectionChanged, which shows frame 1 and turns the tools on.
                    lvFrame.ItemsSource = null;
                    lvFrame.ItemsSource = imgFrames;
                    lvFrame.SelectedIndex = 0;
                    // Always returns to edit mode after a folder is loaded.
                    SetMode(ModeIndex.Edit);
                }));
            }

            return success;
        }

        /// <summary> Gif图片被改变选择的等待线程 </summary>
        private bool GifSelectionChangedWait(ListView lv, bool isAccess = true)
        {
            WndWait dlg;
            bool ret = false;
            // With isAccess true the load runs on a worker thread behind a modal wait dialog. With
            // false the caller is already a worker thread under a dialog, so it loads inline.
            if (isAccess)
            {
                dlg = new WndWait(_mainWindow, LangLibrary.Language.GetText(LangKey.readingDatas), true);
                Thread thread = new Thread(new ThreadStart(delegate
                {
                    ret = GifSelectionChanged(lv);
                    dlg.Dispatcher.Invoke(new Action(delegate
                    {
                        dlg.CloseWindow();
                    }));
                }))
                { IsBackground = true };
                // STA is needed because GifImage builds WPF bitmaps on this thread.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                dlg.ShowDialog();
            }
            else
            {
                ret = GifSelectionChanged(lv);
            }

            return ret;
        }

        /// <summary> 设置当前gif的缩略图 </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private bool SetLvGifThumbSelection(int id)
        {
            bool ret = true;
            // Setting SelectedIndex in code raises LvGifThumb_SelectionChanged with the press flag
            // false, so that handler does not load. The load happens here instead, and −1 clears
            // the views.
            lvGifThumb.SelectedIndex = id;
            if (id >= 0)
            {
                ret = GifSelectionChangedWait(lvGifThumb);
            }
            else
            {
                lvFrame.ItemsSource = null;
                ImgPreview.Source = null;
                GifPreview.Source = null;
            }

            return ret;
        }

        /// <summary> 跨线程调用设置当前gif的缩略图 </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private bool SetLvGifThumbSelectionThread(int id)
        {
            // Called from a worker thread. The selection change goes through the dispatcher, then
            // the folder loads inline, without another wait dialog.
            Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                lvGifThumb.SelectedIndex = id;
                if (id < 0)
                {
                    lvFrame.ItemsSource = null;
                    ImgPreview.Source = null;
                    GifPreview.Source = null;
                }
            }));

            return GifSelectionChangedWait(lvGifThumb, false); ;
        }

        /// <summary> 进入编辑模式 </summary>
        private void btnEditMode_Click(object sender, RoutedEventArgs e)
        {
            SetMode(ModeIndex.Edit);
        }

        /// <summary>  进入预览模式 </summary>
        private void btnPreviewMode_Click(object sender, RoutedEventArgs e)
        {
            SetMode(ModeIndex.Preview);
        }

        /// <summary> 右键按键按下事件 </summary>
        private void gdImage_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            /*1 当前模式为画笔或橡皮，当前gifthumb不为空*/
            if (!((lvFrame.ItemsSource as List<GifImage>) is List<GifImage>))
            {
                // With no frames loaded, right-click opens nothing.
                return;
            }
            // The size popup opens only while the pen or the eraser is active.
            if (chkPen.IsChecked != true && chkErase.IsChecked != true)
            {
                return;
            }

            Window window = Window.GetWindow(this);
            Win32.POINT pt = new Win32.POINT();
            Win32.GetCursorPos(out pt);
            //得到放大率
            System.Windows.Point offsetPoint = new System.Windows.Point(pt.X + 1, pt.Y);
            float dpiX = System.Drawing.Graphics.FromHwnd(IntPtr.Zero).DpiX;
            offsetPoint.X = offsetPoint.X * 96 / dpiX;
            offsetPoint.Y = offsetPoint.Y * 96 / dpiX;

            // The popup's mode follows the active tool. Pen and eraser share _penSize.
            PenSizeDlg.PenMode penMode = PenSizeDlg.PenMode.Pen;
            if (chkErase.IsChecked == true)
            {
                penMode = PenSizeDlg.PenMode.Eraser;
            }


            PenSizeDlg dlg = new PenSizeDlg(offsetPoint, _penSize, penMode, 270);
            dlg.ShowInTaskbar = false;
            dlg.Owner = _mainWindow;

            /*记录下笔的大小*/
            dlg.ContextMenuClosed += ContextMenu_Closed;
            // ContextMenu_Closed stores the size chosen in the popup and writes it to config.ini.
            dlg.Show();
        }

        /// <summary> 左键按下事件 </summary>
        private void gdImage_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (chkPen.IsChecked == true || chkErase.IsChecked == true)
                {
                    GifImage gif = lvFrame.SelectedItem as GifImage;
                    if (gif != null)
                    {
                        /*操作记录*/
                        _point = e.GetPosition(this);
                        // _point keeps the last position in page coordinates. _cvPenPos is the
                        // page origin in cvPen coordinates, so adding it turns a page point into a
                        // cvPen point. If cvPen sits at (300, 50), page (350, 80) becomes (50,
                        // 30).
                        _leftButtonDonw = true;
                        _cvPenPos = TranslatePoint(new System.Windows.Point(), cvPen);
                        /*操作记录*/
                        RecordImageOperate(gif);
                        /*设置鼠标形状*/
                        if (chkPen.IsChecked == true)
                        {
                            // Pen: sets the pencil cursor and returns. Segments are drawn in
                            // PreviewMouseMove.
                            System.Windows.Resources.StreamResourceInfo cursor = System.Windows.Application.GetResourceStream(new Uri(Global.ASSEMBLY_RESOURCE("/Images/Lcd/pencil.cur")));
                            /*设置画笔指针形状*/
                            gdImage.Cursor = new Cursor(cursor.Stream);
                            return;
                        }
                        else if (chkErase.IsChecked == true)
                        {
                            // Eraser: the texts are first flattened into the frame image, since
                            // SaveText empties Chkboxs, so they can be erased along with the
                            // pixels.
                            SaveText(gif);/*保存文本*/
                            ImgPreview.Source = gif.ImagePreview;
                            System.Windows.Resources.StreamResourceInfo cursor = System.Windows.Application.GetResourceStream(new Uri(Global.ASSEMBLY_RESOURCE("/Images/Lcd/eraser.cur")));
                            /* 设置橡皮擦指针形状*/
                            gdImage.Cursor = new Cursor(cursor.Stream);
                            return;
                        }

                        gdImage.Cursor = null;
                    }
                }
            }
        }

        /// <summary> 左按键按下移动事件 </summary>
        private void gdImage_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Each move adds one segment from the previous point to the current one, so a drag
            // becomes a chain of short lines.
            if (_leftButtonDonw)
            {
                GifImage gif = lvFrame.SelectedItem as GifImage;
                if (gif != null)
                {
                    // Shifts the stored page point into cvPen coordinates for the segment start.
                    // _point is then replaced by the new page position.
                    _point.Offset(_cvPenPos.X, _cvPenPos.Y);
                    Line line = new Line();
                    line.X1 = _point.X;
                    line.Y1 = _point.Y;

                    _point = e.GetPosition(this);
                    System.Windows.Point p = _point;
                    p.Offset(_cvPenPos.X, _cvPenPos.Y);
                    line.X2 = p.X;
                    line.Y2 = p.Y;
                    // Round caps close the gaps where segments meet.
                    line.StrokeThickness = _penSize;
                    line.StrokeStartLineCap = line.StrokeEndLineCap = PenLineCap.Round;
                    /*画笔工具处理*/

                    if (chkPen.IsChecked == true)
                    {
                        // Pen segments go into the frame's Lines, which SavePen and frame changes
                        // use, and onto the canvas for display.
                        line.Stroke = new SolidColorBrush(CurrentColor);
                        gif.Lines.Add(line);
                        cvPen.Children.Add(line);
                        return;
                    }


                    /*橡皮工具处理*/
                    if (chkErase.IsChecked == true)
                    {
                        // The eraser cuts a circle out of the frame's geometry. Radius is half the
                        // pen size by integer division, at least 1: size 5 gives 2, size 1 gives
                        // 0, raised to 1. The new clip hides that spot at once.
                        EllipseGeometry eg = new EllipseGeometry();
                        eg.Center = p;
                        eg.RadiusX = eg.RadiusY = (_penSize / 2) > 0 ? _penSize / 2 : 1;
                        gif.ImgGeometry = Geometry.Combine(gif.ImgGeometry, eg, GeometryCombineMode.Exclude, null);
                        gdEdit.Clip = gif.ImgGeometry;
                    }
                }
            }
        }

        /// <summary> 左键弹起事件 </summary>
        private void gdImage_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_leftButtonDonw)
            {
                // Release ends the stroke. Pen strokes go into the bitmap through SavePen, eraser
                // cuts through SaveErase.
                _leftButtonDonw = false;
                gdImage.Cursor = null;
                GifImage gifImg = lvFrame.SelectedItem as GifImage;
                if (gifImg != null)
                {
                    if (chkPen.IsChecked == true)
                    {
                        SavePen(gifImg);
                        return;
                    }
                    if (chkErase.IsChecked == true)
                    {
                        SaveErase(gifImg);
                    }
                }
            }
        }

        /// <summary> 右按键弹出菜单关闭回调函数 </summary>
        private void ContextMenu_Closed(double value)
        {
            // The popup's value is cut to an integer and saved under Pen/PenSize.
            _penSize = (int)value;
            _ini.SetValue("Pen", "PenSize", _penSize.ToString());
        }

        /// <summary> 保存画笔的绘制结果 </summary>
        public void SavePen(GifImage img)
        {
            // Renders at the big editing size, cut to whole pixels.
            int biggestWidth = (int)_bigWidth;
            int biggestHeight = (int)_bigHeight;

            DrawingVisual dv = new DrawingVisual();

            DrawingContext dc = dv.RenderOpen();
            // Draws the current image, then every pen line. Lines are in cvPen coordinates, and
            // cvPen has the image's size, so they land where they were drawn.
            dc.DrawImage(img.ImagePreview, new Rect(0, 0, biggestWidth, biggestHeight));
            foreach (Line line in img.Lines)
            {
                var curPen = new System.Windows.Media.Pen(line.Stroke, line.StrokeThickness);
                curPen.EndLineCap = curPen.StartLineCap = System.Windows.Media.PenLineCap.Round;
                curPen.Freeze();
                dc.DrawLine(curPen, new System.Windows.Point(line.X1, line.Y1), new System.Windows.Point(line.X2, line.Y2));
            }
            dc.Close();

            // 96 DPI makes one bitmap pixel equal one device-independent unit.
            RenderTargetBitmap rtb = new RenderTargetBitmap(biggestWidth, biggestHeight, 96, 96, PixelFormats.Pbgra32);
            rtb.Render(dv);
            img.ImagePreview = BitmapFrame.Create(rtb);
            ImgPreview.Source = img.ImagePreview;
            img.BigImageToSmall();
            // The lines are now pixels in ImagePreview, so they are removed from the frame and the
            // canvas.
            img.Lines.Clear();
            cvPen.Children.Clear();
        }

        /// <summary> 保存橡皮的绘制结果 </summary>
        public void SaveErase(GifImage img)
        {
            int biggestWidth = (int)_bigWidth;
            int biggestHeight = (int)_bigHeight;

            DrawingVisual dv = new DrawingVisual();
            DrawingContext dc = dv.RenderOpen();
            // Draws ImageBackup as the base, then ImagePreview only inside ImgGeometry, the area
            // not erased. Erased areas end up showing backup pixels.
            dc.DrawImage(img.ImageBackup, new Rect(0, 0, biggestWidth, biggestHeight));
            dc.DrawGeometry(new ImageBrush(img.ImagePreview), null, img.ImgGeometry);
            dc.Close();

            RenderTargetBitmap rtb = new RenderTargetBitmap(biggestWidth, biggestHeight, 96, 96, PixelFormats.Pbgra32);
            rtb.Render(dv);
            img.ImagePreview = BitmapFrame.Create(rtb);
            ImgPreview.Source = img.ImagePreview;
            img.BigImageToSmall();
            // After flattening, the geometry is reset and applied as the clip again.
            img.ResetGeometry();
            gdEdit.Clip = img.ImgGeometry;
        }

        /// <summary> 保存文本 </summary>
        public void SaveText(GifImage img)
        {
            try
            {
                // Draws the current image into a bitmap at the big editing size, then renders each
                // text's CheckBox visual onto the same bitmap.
                int biggestWidth = (int)_bigWidth;
                int biggestHeight = (int)_bigHeight;
                DrawingVisual dv = new DrawingVisual();
                DrawingContext dc = dv.RenderOpen();
                dc.DrawImage(img.ImagePreview,
                        new Rect(0, 0, biggestWidth, biggestHeight));
                dc.Close();
                RenderTargetBitmap rtb = new RenderTargetBitmap(biggestWidth, biggestHeight, 96, 96, PixelFormats.Pbgra32);
                rtb.Render(dv);
                foreach (CheckBox chkbox in img.Chkboxs)
                {
                    string text = chkbox.Content as string;
                    // Texts with null or empty content are skipped.
                    if (text != null && text.CompareTo("") != 0)
                    {
                        Global.DebugString(string.Format("checked={0}, isenabled={1}", chkbox.IsChecked, chkbox.IsEnabled));
                        rtb.Render(chkbox);
                    }
                }
                // Rendered texts are removed from the frame and the canvas. They are pixels now
                // and can no longer be moved or restyled.
                if (img.Chkboxs.Count != 0)
                {
                    img.Chkboxs.Clear();
                    cvText.Children.Clear();
                }
                img.ImagePreview = BitmapFrame.Create(rtb);
                // The image and the render target are frozen before BigImageToSmall runs on the
                // frame.
                img.ImagePreview.Freeze();
                rtb.Freeze();
                img.BigImageToSmall();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Copies ImagePreview into a new bitmap at the big size and shows it. Texts, lines and
        /// eraser geometry are not applied.
        /// </summary>
        public void SaveAll(GifImage img)
        {
            int biggestWidth = (int)_bigWidth;
            int biggestHeight = (int)_bigHeight;
            DrawingVisual dv = new DrawingVisual();
            DrawingContext dc = dv.RenderOpen();
            dc.DrawImage(img.ImagePreview,
                    new Rect(0, 0, biggestWidth, biggestHeight));
            dc.Close();
            RenderTargetBitmap rtb = new RenderTargetBitmap(biggestWidth, biggestHeight, 96, 96, PixelFormats.Pbgra32);

            rtb.Render(dv);
            img.ImagePreview = BitmapFrame.Create(rtb);
            ImgPreview.Source = img.ImagePreview;
        }

        /// <summary> 创建新的图片文件夹 </summary>
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            // The new folder is named from the current count, so three thumbnails give "003".
            int current = _obscGifThumb.Count;
            string dirName = string.Format("{0:D3}", current);
            string Sdir = string.Format("{0}\\{1}", _gifDirectory, dirName);
            if (!Directory.Exists(Sdir))
            {
                Directory.CreateDirectory(Sdir);
            }

            GifImage gifImg = new GifImage();
            // The folder's single blank frame is saved as 000.bmp, so LoadGifFile keeps the
            // folder.
            gifImg.Create(_bigWidth, _bigHeight, _smallWidth, _smallHeight);


            string saveBmp = string.Format("{0}\\{1:D3}.bmp", Sdir, 0);
            gifImg.Save(saveBmp, gifImg.ImageBackup);

            LoadGifFile(_gifDirectory);
            // LoadGifFile renumbers the folders. Then the last thumbnail is selected and loaded
            // behind a wait dialog.
            SetLvGifThumbSelection(_obscGifThumb.Count - 1);
        }

        /// <summary> 导入gif </summary>
        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            // Besides GIF the filter takes JPG, BMP and PNG. Those come through as one-frame
            // animations.
            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.RestoreDirectory = true;
            ofd.InitialDirectory = Global.AppDirectory;
            ofd.DefaultExt = string.Format(".{0}", "gif");
            ofd.Filter = "Imgage Files|*.gif;*.jpg;*.bmp;*.png";
            if (ofd.ShowDialog() == true)
            {
                System.Drawing.Bitmap animatedGif = null;
                FrameDimension dimension;
                int frameCount;
                try
                {
                    animatedGif = new System.Drawing.Bitmap(ofd.FileName);
                    // Frames are counted along the first frame dimension.
                    dimension = new FrameDimension(animatedGif.FrameDimensionsList[0]);
                    frameCount = animatedGif.GetFrameCount(dimension);
                }
                catch (Exception ex)
                {
                    animatedGif?.Dispose();
                    MessageBox.Show(ex.Message);
                    return;
                }
                if (frameCount > 0)
                {
                    /*寻找一个空的文件夹*/
                    int dirIndex = 0;
                    string saveDir;
                    // Takes the first unused three-digit folder number, such as 000, 001 and so
                    // on.
                    while (true)
                    {
                        string strIndex = string.Format("{0:D3}", dirIndex);
                        saveDir = string.Format("{0}\\{1}", _gifDirectory, strIndex);
                        if (!Directory.Exists(saveDir))
                        {
                            Directory.CreateDirectory(saveDir);
                            break;
                        }

                        dirIndex++;
                    }

                    WndWait dlg = new WndWait(_mainWindow, LangLibrary.Language.GetText(LangKey.readingDatas), true);
                    Thread thread = new Thread(new ThreadStart(delegate
                    {
                        try
                        {
                            // Each frame is made active, scaled to the big editing size, and saved
                            // as 000.bmp, 001.bmp and onward.
                            for (int i = 0; i < frameCount; i++)
                            {
                                /*将gif分解成一个个的Bmp文件*/
                                animatedGif.SelectActiveFrame(dimension, i);
                                string bmpFile = string.Format("{0}\\{1:D3}.bmp", saveDir, i);
                                BitmapSource bmpImg = GifImage.BitmapToBitmapSource(animatedGif, _bigWidth, _bigHeight, _ratio);
                                GifImage.SaveBitmap(bmpFile, bmpImg);
                            }
                            /*加载分解后的Bmp文件*/
                            bool success = LoadGifFile(_gifDirectory);
                            if (success)
                            {
                                success = SetLvGifThumbSelectionThread(_obscGifThumb.Count - 1);
                            }

                            if (success)
                            {
                                Thread.Sleep(100);
                            }
                        }
                        finally
                        {
                            // The finally block closes the wait dialog even when extraction
                            // throws.
                            dlg.Dispatcher.Invoke(new Action(delegate
                            {
                                dlg.CloseWindow();
                            }));
                        }
                    }))
                    { IsBackground = true };
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                    // ShowDialog returns only after the worker closes the dialog, so the Bitmap is
                    // disposed only after the worker has finished with it.
                    dlg.ShowDialog();
                }
                /*必须释放文件，否则当拷贝文件夹时会出现异常*/
                animatedGif.Dispose();
            }
        }

        /// <summary> 删除图片文件夹 </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            GifThumb gifThmb = lvGifThumb.SelectedItem as GifThumb;
            if (gifThmb == null)
            {
                return;
            }

            int index = lvGifThumb.SelectedIndex;
            // Deletes the folder and its frames, then reloads, which renumbers the folders that
            // are left.
            Directory.Delete(gifThmb.Dir, true);
            LoadGifFile(_gifDirectory);
            lvGifThumb.ItemsSource = _obscGifThumb;
            // The selection is clamped. Deleting the last of three (index 2) selects index 1, and
            // deleting the only one selects −1, which clears the views.
            if (index >= _obscGifThumb.Count)
            {
                index = _obscGifThumb.Count - 1;
            }
            SetLvGifThumbSelection(index);
        }

        /// <summary> 添加新的帧 </summary>
        private void btnAddFrame_Click(object sender, RoutedEventArgs e)
        {
            List<GifImage> imgFrames = lvFrame.ItemsSource as List<GifImage>;
            if (imgFrames == null)
            {
                return;
            }

            // The new frame goes in after the selected one, or after the first frame when nothing
            // is selected.
            int index = lvFrame.SelectedIndex;
            if (index < 0)
            {
                index = 0;
            }

            GifImage img = new GifImage();
            img.Create(_bigWidth, _bigHeight, _smallWidth, _smallHeight);

            imgFrames.Insert(index + 1, img);
            _imgOptStack.Insert(index + 1, new ImgOptStack());

            // IDs are renumbered 1-based in list order, and the list is set to null and back to
            // refresh the display.
            lvFrame.ItemsSource = null;
            int id = 1;
            foreach (GifImage img1 in imgFrames)
            {
                img1.ID = id;
                id++;
            }
            lvFrame.ItemsSource = imgFrames;
            lvFrame.SelectedItem = img;
        }

        /// <summary> 复制帧 </summary>
        private void btnCopyFrame_Click(object sender, RoutedEventArgs e)
        {
            GifImage gifImg1 = lvFrame.SelectedItem as GifImage;
            if (gifImg1 == null)
            {
                return;
            }

            List<GifImage> imgFrames = lvFrame.ItemsSource as List<GifImage>;
            if (imgFrames == null)
            {
                return;
            }
            int index = lvFrame.SelectedIndex < 0 ? 0 : lvFrame.SelectedIndex;
            // The copy goes in right after its source, and IDs are renumbered.
            GifImage gifImg2 = new GifImage(gifImg1);
            imgFrames.Insert(index + 1, gifImg2);
            _imgOptStack.Insert(index + 1, new ImgOptStack());

            lvFrame.ItemsSource = null;
            int id = 1;
            foreach (GifImage img in imgFrames)
            {
                img.ID = id;
                id++;
            }
            lvFrame.ItemsSource = imgFrames;
            lvFrame.SelectedItem = gifImg2;

        }

        /// <summary> 删除帧 </summary>
        private void btnDeleteFrame_Click(object sender, RoutedEventArgs e)
        {
            GifImage gifImg = lvFrame.SelectedItem as GifImage;
            if (gifImg == null)
            {
                return;
            }
            List<GifImage> imgFrames = lvFrame.ItemsSource as List<GifImage>;
            if (imgFrames == null)
            {
                return;
            }
            // The old index is kept so the frame that moves into that position gets selected.
            int index = lvFrame.SelectedIndex;
            imgFrames.Remove(gifImg);
            _imgOptStack.RemoveAt(index);
            lvFrame.ItemsSource = null;


            int id = 1;
            foreach (GifImage img in imgFrames)
            {
                img.ID = id;
                id++;
            }
            lvFrame.ItemsSource = imgFrames;
            // Clamped after removal. Deleting the last of four (index 3) selects index 2.
            if (index >= imgFrames.Count)
            {
                index = imgFrames.Count - 1;
            }
            lvFrame.SelectedIndex = index;
            // Turned off once one frame is left.
            btnDeleteFrame.IsEnabled = imgFrames.Count > 1;
        }

        /// <summary> 画笔工具选择 </summary>
        private void chkPen_Checked(object sender, RoutedEventArgs e)
        {
            // Pen and eraser exclude each other, and texts are disabled while either is on.
            chkErase.IsChecked = false;
            GifImage gifImg = lvFrame.SelectedItem as GifImage;
            if (gifImg != null)
            {
                foreach (CheckBox chkbox in gifImg.Chkboxs)
                {
                    chkbox.IsEnabled = false;
                }
            }
        }

        /// <summary> 画笔工具取消选择 </summary>
        private void chkPen_Unchecked(object sender, RoutedEventArgs e)
        {
            GifImage gifImg = lvFrame.SelectedItem as GifImage;
            if (gifImg != null)
            {
                foreach (CheckBox chkbox in gifImg.Chkboxs)
                {
                    // Texts come back only when the other tool is also off.
                    chkbox.IsEnabled = (chkErase.IsChecked == false);
                }
            }
        }

        /// <summary> 橡皮工具选择 </summary>
        private void chkErase_Checked(object sender, RoutedEventArgs e)
        {
            // Checking the eraser unchecks the pen, as the pen does for the eraser.
            chkPen.IsChecked = false;
            GifImage gifImg = lvFrame.SelectedItem as GifImage;
            if (gifImg != null)
            {
                foreach (CheckBox chkbox in gifImg.Chkboxs)
                {
                    chkbox.IsEnabled = false;
                }
            }
        }

        /// <summary> 橡皮工具取消选择 </summary>
        private void chkErase_Unchecked(object sender, RoutedEventArgs e)
        {
            GifImage gifImg = lvFrame.SelectedItem as GifImage;
            if (gifImg != null)
            {
                foreach (CheckBox chkbox in gifImg.Chkboxs)
                {
                    chkbox.IsEnabled = (chkPen.IsChecked == false);
                }
            }
        }

        /// <summary> 撤销 </summary>
        private void btnUndo_Click(object sender, RoutedEventArgs e)
        {
            GifImage gifImg = lvFrame.SelectedItem as GifImage;
            if (gifImg == null)
            {
                return;
            }
            // SetImageOperateStack may replace gifImg with the state stored on the stack. That
            // state is then passed to Clone on the list item at the frame's position ID − 1, which
            // keeps its ID, and both images are shown.
            int id = gifImg.ID;
            SetImageOperateStack(ref gifImg, ImageOperateIndex.Undo);
            List<GifImage> listImages = lvFrame.ItemsSource as List<GifImage>;
            listImages[id - 1].Clone(gifImg);
            listImages[id - 1].ID = id;
            imgBg.ImageSource = gifImg.ImageBackup;
            ImgPreview.Source = gifImg.ImagePreview;
        }

        /// <summary> 重做 </summary>
        private void btnRedo_Click(object sender, RoutedEventArgs e)
        {
            GifImage gifImg = lvFrame.SelectedItem as GifImage;
            if (gifImg == null)
            {
                return;
            }
            int id = gifImg.ID;
            SetImageOperateStack(ref gifImg, ImageOperateIndex.Redo);
            // Redo can hand back null when there is nothing to redo. Then the display is left as
            // it is.
            if (gifImg == null)
            {
                return;
            }
            List<GifImage> listImages = lvFrame.ItemsSource as List<GifImage>;
            listImages[id - 1].Clone(gifImg);
            listImages[id - 1].ID = id;
            imgBg.ImageSource = gifImg.ImageBackup;
            ImgPreview.Source = gifImg.ImagePreview;
        }

        /// <summary> 记录图片当前操作  </summary>
        private void RecordImageOperate(GifImage gifImg)
        {
            // ID − 1 finds the frame's stack. A frame with no stack at that index is not recorded.
            int index = gifImg.ID - 1;
            if (_imgOptStack == null || index >= _imgOptStack.Count)
            {
                return;
            }
            ImgOptStack optStack = _imgOptStack[index];
            optStack.OperateRecord(gifImg);
            //设置撤销重置按钮
            btnUndo.IsEnabled = btnReset.IsEnabled = optStack.UndoEnable;
            btnRedo.IsEnabled = optStack.RedoEnable;
        }

        /// <summary> 允许或禁用撤销重做工具按钮 </summary>
        private void SetImageOperateStack(ref GifImage img, ImageOperateIndex Opt)
        {
            int index = img.ID - 1;
            if (_imgOptStack == null || index >= _imgOptStack.Count)
            {
                return;
            }
            ImgOptStack optStack = _imgOptStack[index];
            //设置撤销重置按钮
            switch (Opt)
            {
                case ImageOperateIndex.Undo:
                    img = optStack.Undo(img);
                    btnUndo.IsEnabled = btnReset.IsEnabled = optStack.UndoEnable;
                    btnRedo.IsEnabled = optStack.RedoEnable;
                    break;
                case ImageOperateIndex.Redo:
                    img = optStack.Redo(img);
                    btnUndo.IsEnabled = btnReset.IsEnabled = optStack.UndoEnable;
                    btnRedo.IsEnabled = optStack.RedoEnable;
                    break;
                case ImageOperateIndex.Reset:
                    optStack.Clear();
                    img.Chkboxs.Clear();
                    btnUndo.IsEnabled = btnReset.IsEnabled = false;
                    btnRedo.IsEnabled = optStack.RedoEnable;
                    break;
                default:
                    btnUndo.IsEnabled = btnReset.IsEnabled = optStack.UndoEnable;
                    btnRedo.IsEnabled = optStack.RedoEnable;
                    break;
            }

            // The text canvas is always rebuilt from the returned frame, because undo or redo may
            // bring back a different set of CheckBoxes.
            cvText.Children.Clear();
            if (img == null)
            {
                return;
            }
            foreach (CheckBox item in img.Chkboxs)
            {
                if (item != null)
                {
                    cvText.Children.Add(item);
                }
            }
        }

        /// <summary> 重置当前图片 </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            GifImage gifImg = lvFrame.SelectedItem as GifImage;
            if (gifImg != null)
            {
                // The frame's image is reset and written over its BMP, named from the frame's
                // position. Position 4 writes 004.bmp.
                gifImg.ResetImage();
                gifImg.BigImageToSmall();
                ImgPreview.Source = gifImg.ImagePreview;
                int frameId = lvFrame.SelectedIndex;
                GifThumb gifThmb = lvGifThumb.SelectedItem as GifThumb;
                string savePath = string.Format("{0}\\{1:D3}.bmp", gifThmb.Dir, frameId);

                gifImg.Save(savePath, gifImg.ImagePreview);

                /*更新 Gif预览图 */
                savePath = string.Format("{0}\\{1:D3}.bmp", gifThmb.Dir, 0);
                gifThmb.ImgThumb = GifThumb.GetBitmapImage(savePath);

                // Then the frame's stack and texts are cleared.
                SetImageOperateStack(ref gifImg, ImageOperateIndex.Reset);
            }
        }


        /// <summary> 保存Gif file 的处理线程 </summary>
        /// <param name="obj"></param>
        private void Task_SaveGifFile(object obj)
        {
            // Runs on the UI thread. obj holds the frames and the thumbnail selected when the save
            // was requested. The folder is deleted and created again, then every frame is
            // written as 000.bmp, 001.bmp and so on, so deleted or reordered frames leave no old
            // files.
            Application.Current.Dispatcher.BeginInvoke(new Action(delegate
            {
                object[] args = obj as object[];
                List<GifImage>imgFrames = args[0] as List<GifImage>;
                GifThumb gifThmb = args[1] as GifThumb;
                int index = lvFrame.SelectedIndex;
                if (gifThmb != null)
                {
                    if (Directory.Exists(gifThmb.Dir))
                    {
                        Directory.Delete(gifThmb.Dir, true);
                    }
                    Directory.CreateDirectory(gifThmb.Dir);
                    for (int i = 0; i < imgFrames.Count; i++)
                    {
                        string savePath = string.Format("{0}\\{1:D3}.bmp", gifThmb.Dir, i);
                        // SaveText merges each frame's texts into its bitmap for good before the
                        // frame is written.
                        SaveText(imgFrames[i]);
                        if (i == index && lvFrame.ItemsSource == imgFrames)
                        {
                            ImgPreview.Source = imgFrames[i].ImagePreview;
                        }
                        imgFrames[i].Save(savePath, imgFrames[i].ImagePreview);
                    }
                    // The thumbnail's count text and image are updated from the frames just
                    // written.
                    gifThmb.FrameCount = string.Format("{0}: {1}",
                        LangLibrary.Language.GetText(LangKey.frameNumber), imgFrames.Count);
                    /*更新 Gif预览图 */

                    gifThmb.ImgThumb = GifThumb.GetBitmapImage(string.Format("{0}\\{1:D3}.bmp", gifThmb.Dir, 0));
                    // The player is dropped so the next preview shows the saved frames.
                    if (_gifShow != null)
                    {
                        _gifShow.StopAnimate();
                        _gifShow = null;
                    }
                    SetMode(ModeIndex.Edit);
                }
            }));
        }

        /// <summary> 保存gif </summary>
        private void btnSaveGif_Click(object sender, RoutedEventArgs e)
        {
            // Every text is unchecked first, so the CheckBox visuals that SaveText renders into
            // the frames are in their unchecked state. The worker waits 500 ms before queuing the
            // save to the UI thread.
            List<GifImage> imgGifs = lvFrame.ItemsSource as List<GifImage>;
            if (imgGifs != null)
            {
                for (int i = 0; i < imgGifs.Count; i++)
                {
                    foreach (CheckBox chkbox in imgGifs[i].Chkboxs)
                    {
                        chkbox.IsChecked = false;
                    }
                }
                GifThumb gifThmb = lvGifThumb.SelectedItem as GifThumb;
                Thread thread = new Thread(new ThreadStart(delegate
                {
                    Thread.Sleep(500);
                    Task_SaveGifFile(new object[] { imgGifs, gifThmb });
                }));
                thread.Start();
            }
        }

        /// <summary> 导出gif图像 </summary>
        private void btnExportGif_Click(object sender, RoutedEventArgs e)
        {
            // Export encodes each frame's ImageSmall as a GIF frame, all with a delay value of 10,
            // into memory first.
            List<GifImage> imgGifs = lvFrame.ItemsSource as List<GifImage>;
            if (imgGifs == null)
            {
                return;
            }

            Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
            sfd.Title = LangLibrary.Language.GetText(LangKey.export, "", "Gif");
            sfd.DefaultExt = string.Format(".{0}", "gif");
            sfd.Filter = string.Format("Profile File|*.gif");
            sfd.InitialDirectory = Global.AppDirectory;
            if (sfd.ShowDialog() == true)
            {
                using (MemoryStream gifStream = new MemoryStream())
                {
                    Gif89a gif = null;
                    List<System.Drawing.Bitmap> frameBitmaps = new List<System.Drawing.Bitmap>();
                    try
                    {
                        gif = new Gif89a(gifStream, FrameOptimization.Default, 0, null);
                        foreach (GifImage item in imgGifs)
                        {
                            frameBitmaps.Add(ImageOperator.BitmapFromSource(item.ImageSmall));
                            GifFrame frame = new GifFrame(
                                frameBitmaps[frameBitmaps.Count - 1],false,
                                10, ColorQuantizationQuality.Reasonable);
                            gif.AddFrame(frame);
                        }
                    }
                    finally
                    {
                        if (gif != null)
                        {
                            ((IDisposable)gif).Dispose();
                        }
                        // The encoder reads the frame bitmaps when it is disposed, so they are
                        // released only after it.
                        foreach (System.Drawing.Bitmap frameBitmap in frameBitmaps)
                        {
                            frameBitmap.Dispose();
                        }
                    }

                    // The memory stream is copied to the file only after the encoder has been
                    // disposed. FileMode.Create replaces an existing file.
                    using (FileStream fileStream = new FileStream(sfd.FileName,
                        FileMode.Create, FileAccess.ReadWrite))
                    {
                        gifStream.WriteTo(fileStream);
                    }
                }

                MsgBoxDlg dlg = new MsgBoxDlg(LangLibrary.Language.GetText(LangKey.exportSuccessRestart),
                    "", (int)MsgButton.OK);
                dlg.Owner = Global.MainWndHadle;
                dlg.ShowDialog();
            }
        }

        private string _saveProgress;
        /// <summary>
        /// Bound by name from WndWait as "SaveProgress", in the form "42%". It is set from worker
        /// threads and raises a notice only when the text changes.
        /// </summary>
        public string SaveProgress
        {
            get { return _saveProgress; }
            set
            {
                if (value != _saveProgress)
                {
                    _saveProgress = value;
                    NotifyPropertyChanged("SaveProgress");
                }
            }
        }

        /// <summary> 保存 Gif到设备 </summary>
        public void SaveGifToDevice()
        {
            // Runs on the worker thread started by WaitForGifSave. It reads bitmaps through
            // Dispatcher.Invoke.
            List<GifImage> imgGifs = lvFrame.ItemsSource as List<GifImage>;
            if (imgGifs == null)
            {
                return;
            }

            ILcd lcd = fm as ILcd;
            // Each frame's buffer is rounded up to a multiple of 256 bytes. 320×170×2 = 108800 is
            // already a multiple. 240×135×2 = 64800 leaves 32, so it grows to 65024.
            int imgLen = lcd.PixWidth * lcd.PixHeight * 2;
            int complementLen = imgLen % 256;
            int contentLen = complementLen == 0 ? imgLen : (imgLen + 256 - complementLen);

            /*开启Lcd的存储访问*/
            LcdInterface.SetFlashMemoryAccess(lcd, true);
            Thread.Sleep(500);
            /*得到当前视频所处的位置*/
            int index = CurrentTable.ActiveId;
            // At most 32 frames are written. The active slot gets a new VideoParam with that count
            // and its old MaxCount and Address.
            ushort videoCount = (ushort)((imgGifs.Count > 32) ? 32 : imgGifs.Count);
            ushort videoMaxCount = CurrentTable.VideoList[index].MaxCount;
            uint address = CurrentTable.VideoList[index].Address;
            CurrentTable.VideoList[index] = new VideoParam(videoCount, videoMaxCount, address); //新的值赋值 

            bool ret = false;
            /*1 分配扇区， 1 扇区 = 4K */
            byte[] writeBuf = new byte[contentLen];
            // writeBuf is reused for every frame. Each frame fills the same leading bytes, and the
            // padding up to contentLen is never written to.
            byte[] firstFrame = new byte[contentLen];
            /*分配空间的大小*/
            int eraseUnitOpr = lcd.FrameAddressUnit / _flashAttribute.eraseSize;
            {
                // Integer division rounded up. A FrameAddressUnit of 66000 with 4096-byte erase
                // blocks gives 16 remainder 464, so 17 erase commands per frame.
                if ((lcd.FrameAddressUnit % _flashAttribute.eraseSize) != 0)
                {
                    eraseUnitOpr++;
                }
            }

            /*1. 写入失败，提示向设备写入失败， 写入成功， 保存成功*/
            for (int i = 0; i < videoCount; i++)
            {
                // ImageSmall is converted on the UI thread, which owns the bitmap.
                Dispatcher.Invoke(new Action(delegate
                {
                    /*将图片读出来*/
                    byte[] imgSource = ImageOperator.BitmapImageToRgb565Array(imgGifs[i].ImageSmall);
                    Buffer.BlockCopy(imgSource, 0, writeBuf, 0, imgSource.Length);
                }));

                // Each frame starts a whole FrameAddressUnit after the last. Address 0x10000 with
                // unit 0x20000 puts frame 2 at 0x50000.
                uint AddrOpr = (uint)(address + lcd.FrameAddressUnit * i);

                /*计算出程序分包封包个数*/
                int nBytePackage = contentLen / 52;
                // Programs in 52-byte packets. 65024 bytes take 1250 full packets and one last
                // 24-byte packet.
                int nLastPackage = contentLen % 52;
                bool bEraseSuc = true;
                // Every erase block under the frame is erased before programming. If any erase
                // fails, memory access is switched off and the save stops.
                for (int j = 0; j < eraseUnitOpr; j++)
                {
                    /*分区行擦除*/
                    int bytesWrtten = (int)(AddrOpr + _flashAttribute.eraseSize * j);
                    byte[] bytesAddress = new byte[4] {
                           (byte)((bytesWrtten >> 24) & 0xFF),
                           (byte)((bytesWrtten >> 16) & 0xFF),
                           (byte)((bytesWrtten >> 8) & 0xFF),
                           (byte)((bytesWrtten >> 0) & 0xFF) };
                    ret = LcdInterface.EraseMemoryAccess(lcd, bytesAddress);
                    if (!ret)
                    {
                        bEraseSuc = false;
                        LcdInterface.SetFlashMemoryAccess(lcd, false);
                        break;
                    }
                }

                if (!bEraseSuc)
                {
                    break;
                }

                byte[] address_byte = new byte[4] {
                           (byte)((AddrOpr >> 24) & 0xFF),
                           (byte)((AddrOpr >> 16) & 0xFF),
                           (byte)((AddrOpr >> 8) & 0xFF),
                           (byte)((AddrOpr >> 0) & 0xFF) };
                // frame mirrors the bytes sent, so frame 0 can be kept for the slot preview.
                byte[] srcBuf = new byte[52];
                byte[] frame = new byte[contentLen];
                int byteCounter = 0;

                /*文件分包传送*/
                for (int j = 0; j < nBytePackage; j++)
                {
                    Buffer.BlockCopy(writeBuf, byteCounter, srcBuf, 0, 52);
                    Buffer.BlockCopy(srcBuf, 0, frame, byteCounter, 52);

                    address_byte = new byte[4] {
                           (byte)((AddrOpr >> 24) & 0xFF),
                           (byte)((AddrOpr >> 16) & 0xFF),
                           (byte)((AddrOpr >> 8) & 0xFF),
                           (byte)((AddrOpr >> 0) & 0xFF) };
                    ret = LcdInterface.ProgramMemoryAccess(lcd, address_byte, srcBuf);
                    if (!ret)
                    {
                        break;
                    }
                    AddrOpr += 52;
                    byteCounter += 52;
                    // Overall percent = finished frames plus the share of the current frame. With
                    // 4 frames, frame 1 and packet 625 of 1250 give 25 + 12.5 = 37.5, shown as
                    // "37%".
                    double percent = ((1d / videoCount) * i * 100) + (1d / videoCount) / nBytePackage * j * 100;
                    SaveProgress = string.Format("{0}%", (int)percent);
                }
                if (ret && nLastPackage != 0)
                {
                    /*补足不满个52 byte包 */
                    address_byte = new byte[4] {
                           (byte)((AddrOpr >> 24) & 0xFF),
                           (byte)((AddrOpr >> 16) & 0xFF),
                           (byte)((AddrOpr >> 8) & 0xFF),
                           (byte)((AddrOpr >> 0) & 0xFF) };

                    srcBuf = new byte[nLastPackage];
                    Buffer.BlockCopy(writeBuf, byteCounter, srcBuf, 0, nLastPackage);
                    Buffer.BlockCopy(srcBuf, 0, frame, byteCounter, nLastPackage);
                    ret = LcdInterface.ProgramMemoryAccess(lcd, address_byte, srcBuf);
                }

                // Frame 0 is kept once it has gone through.
                if (ret && i == 0)
                {
                    Buffer.BlockCopy(frame, 0, firstFrame, 0, frame.Length);
                }
                if (!ret)
                {
                    break;
                }
            }

            if (ret == true)
            {
                SaveProgress = string.Format("{0}%", 100);
                Dispatcher.Invoke(new Action(delegate
                {
                    // On success the saved first frame is decoded back to a bitmap and shown on
                    // the active slot's button along with its new frame count.
                    byte[] bt = ImageOperator.Rgb565ArrayToBgr24(firstFrame, lcd.PixWidth, lcd.PixHeight);
                    /*更新对应录制的视图预览控件*/
                    _listBmpPreview[index].SetFrameParameter((int)(CurrentTable.VideoList[index].Count),
                        (int)(CurrentTable.VideoList[index].MaxCount));
                    _listBmpPreview[index].Img = ImageOperator.ImageBufferToWriteableBitmap(bt,
                        lcd.PixWidth, lcd.PixHeight,
                        lcd.PixWidth * 3, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                    
                }));
            }

            // Memory access is switched off before the table is written, so the device stores the
            // new frame count with this slot as the active one.
            LcdInterface.SetFlashMemoryAccess(lcd, false);
            Thread.Sleep(100);
            /*必须将视屏编号进行保存，否则无法通过第三方软件将当前帧切换至保存的视屏编号*/
            LcdInterface.SetFlashTableAccess(lcd, 1, CurrentTable, index);/*设置当前视频帧数据为本次设置的视频帧*/
            Thread.Sleep(100);
        }

        /// <summary> 恢复 Gif到设备 </summary>
        public void RestoreGifToDevice()
        {
            // Writes each built-in GIF stream into slots 0, 1 and so on, at the addresses in
            // DefaultFlashTable, after ActiveId and VideoNumb are reset to the default table's
            // values.
            ILcd lcd = fm as ILcd;
            int imgLen = lcd.PixWidth * lcd.PixHeight * 2;
            int complementLen = imgLen % 256;
            int contentLen = complementLen == 0 ? imgLen : (imgLen + 256 - complementLen);

            /*开启Lcd的存储访问*/
            LcdInterface.SetFlashMemoryAccess(lcd, true);
            Thread.Sleep(500);

            /*重新设置激活返回值*/
            int INDEX = 0;
            /*此处比较特殊会不别，总是恢复到含有16帧的录制上,由于不同和的sdks操作，所以就难以统一，要么确保sdk统一，要么就写成特例操作*/
            CurrentTable.ActiveId = lcd.DefaultFlashTable.ActiveId;
            CurrentTable.VideoNumb = lcd.DefaultFlashTable.VideoNumb;//设置视频数目

            /*1 分配扇区， 1 扇区 = 4K */
            byte[] writeBuf = new byte[contentLen];
            byte[] firstFrame = new byte[contentLen];
            int eraseSize = _flashAttribute.eraseSize;
            /*分配空间的大小*/
            int eraseUnitOpr = lcd.FrameAddressUnit / eraseSize;
            if ((lcd.FrameAddressUnit % eraseSize) != 0)
            {
                eraseUnitOpr++;
            }

            // A stream with no frames is skipped without moving INDEX on, so the next stream takes
            // that slot.
            foreach (Stream gifStream in lcd.GifOrginalStreams)
            {
                /*将gif图片转换成图片和编号成字典, 1. 窗口宽度，窗口高度，gif文件目录*/
                System.Drawing.Bitmap animatedGif = new System.Drawing.Bitmap(gifStream, true);
                System.Drawing.Imaging.FrameDimension dimension = new System.Drawing.Imaging.FrameDimension(animatedGif.FrameDimensionsList[0]);
                int frameCount = animatedGif.GetFrameCount(dimension);
                if (frameCount <= 0)
                {
                    animatedGif.Dispose();
                    continue;
                }

                /**1 获取gif图片帧*/
                List<BitmapSource> listBmpSrcPackage = new List<BitmapSource>();
                for (int i = 0; i < frameCount; i++)
                {
                    /*将gif分解成一个个的Bmp文件*/
                    animatedGif.SelectActiveFrame(dimension, i);
                    // Restored frames are scaled straight to the screen size, unlike imports,
                    // which use the big editing size.
                    BitmapSource bitmapImg = GifImage.BitmapToBitmapSource(animatedGif,
                            _smallWidth, _smallHeight, _ratio);

                    listBmpSrcPackage.Add(bitmapImg);
                }
                animatedGif.Dispose();

                // Capped at 32 frames like SaveGifToDevice. Each slot keeps the default table's
                // MaxCount and Address.
                ushort videoCount = (ushort)((listBmpSrcPackage.Count > 32) ? 32 : listBmpSrcPackage.Count);
                ushort videoMaxCount = lcd.DefaultFlashTable.VideoList[INDEX].MaxCount;
                uint address = lcd.DefaultFlashTable.VideoList[INDEX].Address;
                CurrentTable.VideoList[INDEX] = new VideoParam(videoCount, videoMaxCount, address); //新的值赋值 

                bool ret = false;

                // Progress at the start of this stream. With 3 streams, stream 1 starts at about
                // 33.3%.
                double progress = (1d / lcd.GifOrginalStreams.Count) * INDEX * 100;
                for (int i = 0; i < videoCount; i++)
                {
                    byte[] imgSource = ImageOperator.BitmapImageToRgb565Array(listBmpSrcPackage[i]);
                    Buffer.BlockCopy(imgSource, 0, writeBuf, 0, imgSource.Length);

                    // Same per-frame address step, erase blocks and 52-byte packets as
                    // SaveGifToDevice.
                    uint AddrOpr = (uint)(address + lcd.FrameAddressUnit * i);

                    /*计算出程序分包封包个数*/
                    int nBytePackage = contentLen / 52;
                    int nLastPackage = contentLen % 52;
                    bool bEraseSuc = true;
                    for (int j = 0; j < eraseUnitOpr; j++)
                    {
                        /*分区行擦除*/
                        int bytesWrtten = (int)(AddrOpr + _flashAttribute.eraseSize * j);
                        byte[] bytesAddress = new byte[4] {
                                (byte)((bytesWrtten >> 24) & 0xFF),
                                (byte)((bytesWrtten >> 16) & 0xFF),
                                (byte)((bytesWrtten >> 8) & 0xFF),
                                (byte)((bytesWrtten >> 0) & 0xFF) };
                        ret = LcdInterface.EraseMemoryAccess(lcd, bytesAddress);
                        if (!ret)
                        {
                            bEraseSuc = false;
                            LcdInterface.SetFlashMemoryAccess(lcd, false);
                            break;
                        }
                    }

                    if (!bEraseSuc)
                    {
                        break;
                    }

                    byte[] address_byte = new byte[4] {
                                (byte)((AddrOpr >> 24) & 0xFF),
                                (byte)((AddrOpr >> 16) & 0xFF),
                                (byte)((AddrOpr >> 8) & 0xFF),
                                (byte)((AddrOpr >> 0) & 0xFF) };

                    byte[] srcBuf = new byte[52];
                    byte[] frame = new byte[contentLen];
                    int byteCounter = 0;
                    /*文件分包传送*/
                    for (int j = 0; j < nBytePackage; j++)
                    {
                        Buffer.BlockCopy(writeBuf, byteCounter, srcBuf, 0, 52);
                        Buffer.BlockCopy(srcBuf, 0, frame, byteCounter, 52);
                        address_byte = new byte[4] {
                                (byte)((AddrOpr >> 24) & 0xFF),
                                (byte)((AddrOpr >> 16) & 0xFF),
                                (byte)((AddrOpr >> 8) & 0xFF),
                                (byte)((AddrOpr >> 0) & 0xFF) };

                        ret = LcdInterface.ProgramMemoryAccess(lcd, address_byte, srcBuf);
                        if (!ret)
                        {
                            break;
                        }
                        AddrOpr += 52;
                        byteCounter += 52;
                        // The share of one frame is 1/(videoCount × stream count), split over the
                        // packets and added to this stream's starting percent.
                        double percent = ((1d / (videoCount * lcd.GifOrginalStreams.Count)) * i * 100)
                            + (1d / (videoCount * lcd.GifOrginalStreams.Count) / nBytePackage) * j * 100 + progress;
                        SaveProgress = string.Format("{0}%", (int)percent);
                    }
                    if (ret && nLastPackage != 0)
                    {
                        /*补足不满个52 byte包 */
                        address_byte = new byte[4] {
                            (byte)((AddrOpr >> 24) & 0xFF),
                            (byte)((AddrOpr >> 16) & 0xFF),
                            (byte)((AddrOpr >> 8) & 0xFF),
                            (byte)((AddrOpr >> 0) & 0xFF) };

                        srcBuf = new byte[nLastPackage];
                        Buffer.BlockCopy(writeBuf, byteCounter, srcBuf, 0, nLastPackage);
                        Buffer.BlockCopy(srcBuf, 0, frame, byteCounter, nLastPackage);
                        ret = LcdInterface.ProgramMemoryAccess(lcd, address_byte, srcBuf);
                    }

                    if (ret && i == 0)
                    {
                        Buffer.BlockCopy(frame, 0, firstFrame, 0, frame.Length);
                    }
                    if (!ret)
                    {
                        break;
                    }
                }

                /*3. 保存当前的图像*/
                if (ret == true)
                {
                    Dispatcher.Invoke(new Action(delegate
                    {
                        // A successful stream refreshes its slot's button from the first frame
                        // written.
                        byte[] bt = ImageOperator.Rgb565ArrayToBgr24(firstFrame, lcd.PixWidth, lcd.PixHeight);
                        /*更新对应录制的视图预览控件*/
                        _listBmpPreview[INDEX].SetFrameParameter((int)(CurrentTable.VideoList[INDEX].Count),
                            (int)(CurrentTable.VideoList[INDEX].MaxCount));
                        _listBmpPreview[INDEX].Img = ImageOperator.ImageBufferToWriteableBitmap(bt,
                            lcd.PixWidth, lcd.PixHeight,
                            lcd.PixWidth * 3, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                        
                    }));


                }
                INDEX++;
            }

            /*1. 重置录制的箭头指向，全部执行完成后，重新设置为指向最大值, 2. 重置录制的预览图标*/
            Dispatcher.Invoke(new Action(delegate
            {
                // Only the first radio button is left checked. If it was not checked before,
                // Radio_Checked runs, writes the table with slot 0 active and sets
                // CurrentTable.ActiveId to 0, before the table is written again below.
                int index = 0;
                foreach (RadioButton chkbox in wpContent.Children)
                {
                    if (chkbox != null)
                    {
                        chkbox.IsChecked = (index == 0);
                        index++;
                    }
                }
            }));
            /*进度*/
            SaveProgress = string.Format("{0}%", 100);
            LcdInterface.SetFlashMemoryAccess(lcd, false);
            Thread.Sleep(100);
            /*2. 设置激活相机帧 */
            LcdInterface.SetFlashTableAccess(lcd, 1, CurrentTable, CurrentTable.ActiveId);
            Thread.Sleep(100);
        }

        /// <summary> 等待 Gif保存的界面 </summary>
        public void WaitForGifSave(MainWindow win)
        {
            // The dialog follows this page's SaveProgress by property name while the worker
            // writes.
            WndWait dlg = new WndWait(win, this, "SaveProgress", true);
            Thread thread = new Thread(new ThreadStart(delegate
            {
                SaveGifToDevice();
                dlg.Dispatcher.Invoke(new Action(delegate
                {
                    dlg.CloseWindow();
                }));
            }))
            { IsBackground = true };
            // STA because SaveGifToDevice converts WPF bitmaps on this thread. ShowDialog blocks
            // until the worker closes the dialog.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            dlg.ShowDialog();
        }

        /// <summary> 等待 Gif回复的界面 </summary>
        public void WaitForGifRestore(MainWindow win)
        {
            // Same pattern as WaitForGifSave, running the factory restore.
            WndWait dlg = new WndWait(win, this, "SaveProgress", true);
            Thread thread = new Thread(new ThreadStart(delegate
            {
                RestoreGifToDevice();
                dlg.Dispatcher.Invoke(new Action(delegate
                {
                    dlg.CloseWindow();
                }));
            }))
            { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            dlg.ShowDialog();
        }

        /// <summary> 保存到设备按钮方法实现 </summary>
        private void btnSaveToDevice_Click(object sender, RoutedEventArgs e)
        {
            List<GifImage> imgGif = lvFrame.ItemsSource as List<GifImage>;
            // Nothing is sent unless a frame list is loaded and the table has slots.
            if (CurrentTable.VideoList.Count == 0 || (imgGif == null))
            {
                return;
            }
            // Reset to 0% before the dialog opens, so it does not show the last run's 100%.
            SaveProgress = string.Format("{0}%", 0);
            WaitForGifSave(_mainWindow);
        }

        /// <summary>
        /// 克隆对象
        /// </summary>
        /// <typeparam name="T">所有对象,即任意类型,但大多数应当为FrameworkElement及FrameworkContentElement</typeparam>
        /// <param name="RealObject">被克隆的对象</param>
        /// <returns>克隆好的对象</returns>
        public T Clone<T>(T RealObject)
        {
            // Deep-copies through DataContractSerializer. Null comes back unchanged, and a type
            // that serializer cannot handle makes WriteObject throw.
            if (RealObject == null)
            {
                return RealObject;
            }
            using (Stream objectStream = new MemoryStream())
            {
                //利用 DataContractSerializer 序列化与反序列化完成引用对象的复制  
                DataContractSerializer serializer = new DataContractSerializer(RealObject.GetType());
                serializer.WriteObject(objectStream, RealObject);
                // The stream is rewound so ReadObject starts at the data just written.
                objectStream.Seek(0, SeekOrigin.Begin);
                return (T)serializer.ReadObject(objectStream);
            }
        }

        /// <summary> 从设备中恢复的按钮处理函数 </summary>
        private void btnRestore_Click(object sender, RoutedEventArgs e)
        {
            // The restore runs only after the user confirms overwriting the current videos.
            string str = string.Format("{0}", LangLibrary.Language.GetText(LangKey.resetVideoSettingCoverCurrent));
            MsgBoxDlg msgDlg = new MsgBoxDlg(str, "", (int)MsgButton.YesNo);
            msgDlg.ShowInTaskbar = false;
            msgDlg.Owner = Global.MainWndHadle;
            if (msgDlg.ShowDialog() == true)
            {
                SaveProgress = string.Format("{0}%", 0);
                WaitForGifRestore(_mainWindow);
            }
        }

        /// <summary> Lcd开关的设置 </summary>
        /// <param name="visibility"></param>
        public void SetLCDSwitchVisibility(bool visibility)
        {
            // Shows the switch and reads the current status and brightness. The box is checked
            // when OpenStatus is 1. _lcdBrightParam is made only in this branch, and Radio_Checked
            // checks it for null.
            if (visibility)
            {
                gdLcdSwitch.Visibility = Visibility.Visible;

                ILcd l = fm as ILcd;
                _lcdBrightParam = new LcdBrightnessParam();
                if (LcdInterface.GetLcdBrightness(l, ref _lcdBrightParam.OpenStatus, ref _lcdBrightParam.Bright))
                {
                    chkbxLcdSwitch.IsChecked = (_lcdBrightParam.OpenStatus == 1);
                }

            }
            else
            {
                gdLcdSwitch.Visibility = Visibility.Collapsed;
                // The negative top margin pulls the slot list up by 90, the height of the
                // rdLcdSwitch row.
                gdLcdItem.Margin = new Thickness(0, -90, 0, 0);
            }
        }

        /// <summary>
        /// Plain fields so GetLcdBrightness can fill them by ref. OpenStatus 1 means on and 0 means
        /// off, as the switch handlers use it.
        /// </summary>
        public class LcdBrightnessParam
        {
            public byte OpenStatus;
            public byte Bright;
        }

        /// <summary> Lcd开关参数 </summary>
        private LcdBrightnessParam _lcdBrightParam;

        /// <summary> Lcd开关参数监听回调 </summary>
        public void LcdStatusChanged(byte open, byte bright)
        {
            // Called from MainWindow.LcdStatusChanged and from Radio_Checked. It only updates the
            // stored values and the check box and sends nothing.
            _lcdBrightParam.OpenStatus = open;
            _lcdBrightParam.Bright = bright;
            chkbxLcdSwitch.IsChecked = (open == 1);
        }

        /// <summary> Lcd开关控件按键处理函数 </summary>
        private void chkbxLcdSwitch_Click(object sender, RoutedEventArgs e)
        {
            // Sends the new on/off status together with the stored brightness, so the brightness
            // level is kept.
            ILcd l = fm as ILcd;
            if (chkbxLcdSwitch.IsChecked.Value)
            {
                _lcdBrightParam.OpenStatus = 1;
            }
            else
            {
                _lcdBrightParam.OpenStatus = 0;
            }
            LcdInterface.SetLcdBrightness(l, _lcdBrightParam.OpenStatus, _lcdBrightParam.Bright);
        }
    }
}
