/*
 * Lets the user build and edit animations for a keyboard LCD and write them to the device's flash
 * slots. Each animation is a subfolder of numbered bitmap frames under a directory chosen by the
 * device's VID and PID. Choosing a folder in lvGifThumb loads its frames into lvFrame as GifImage
 * objects, with one undo stack per frame in _imgOptStack. Pen strokes, eraser holes and text items
 * are kept as overlays until the Save methods flatten them into each frame's bitmap, and
 * Task_SaveGifFile rewrites the folder. SaveGifToDevice and RestoreGifToDevice run on worker
 * threads behind a wait dialog bound to SaveProgress, and pack frames into RGB565 buffers for
 * JmLcdInterface.
 */
using CaldeLor.Dialogs;
using LangLibrary;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using ToolLibrary;
using UiLibrary;
using UsbHidDevice;
using Color = System.Windows.Media.Color;
using FileOperator = ToolLibrary.FileOperator;
using Rectangle = System.Windows.Shapes.Rectangle;
using Point = System.Windows.Point;
using PixelFormat = System.Drawing.Imaging.PixelFormat;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageLcd.xaml 的交互逻辑
    /// </summary>
    public partial class PageLcdJm : NavigationPage
    {
        /// <summary>
        /// Holds the LCD open state and brightness. LcdStatusChanged fills both fields from the
        /// device, and chkbxLcdSwitch_Click sets OpenStatus from the checkbox. An instance is
        /// created only when SetLCDSwitchVisibility is called with true.
        /// </summary>
        public class LcdBrightnessParam
        {
            public byte OpenStatus;
            public byte Bright;
        }

        /// <summary>
        /// Plays the animation in Preview mode. SetMode creates it on first use.
        /// GifSelectionChanged and Task_SaveGifFile stop it and set it to null, so the next preview
        /// is rebuilt from the current frames instead of replaying stale ones.
        /// </summary>
        private GifImageShow _gifShow;
        private PageColorPicker _pageColorPicker;
        /// <summary>
        /// Root folder for this device's animations, built in InitPage from DataDirectory, "Image"
        /// and the VID and PID as four hex digits each. For example, VID 0x1234 and PID 0x00AB give
        /// "...\Image\123400AB". Each subfolder (000, 001, ...) holds one animation.
        /// </summary>
        private string _gifDirectory;
        /// <summary>
        /// config.ini inside _gifDirectory. It stores the last picked color under ColorBlock/Color1
        /// and the pen size under Pen/PenSize. Both are read in InitPage and written back when they
        /// change or when the page unloads.
        /// </summary>
        private IniOperator _ini;
        /// <summary>
        /// Working slot table. ActiveId selects the slot that saves, labels and radio buttons refer
        /// to, and VideoList holds one entry per slot with frame count, capacity and flash address.
        /// For a wired device it is replaced by the device's DefaultFlashTable on the first
        /// LoadPage.
        /// </summary>
        public TgUsbHidDevice.FlashTable CurrentTable = new TgUsbHidDevice.FlashTable();
        /// <summary>
        /// Size of the edit surface in WPF units. InitPage fits it into the ImgPreview box while
        /// keeping the LCD aspect ratio. _smallWidth and _smallHeight hold the LCD's pixel size.
        /// </summary>
        private double _bigWidth, _bigHeight;
        private double _smallWidth, _smallHeight;
        private double _ratio;                              //设备长宽比
        private Color _currentColor;
        /// <summary>
        /// True between a left press on a text item and its release. While it is set,
        /// chkbox_PreviewMouseMove moves the item.
        /// </summary>
        private bool _isMouseDown;
        /// <summary>
        /// Drag state for text items. It holds the pointer position at press time (page
        /// coordinates), the item's translate offset at press time, and the last release position
        /// that left the item fully inside the image.
        /// </summary>
        private Point _mouseDownPosition, _mouseDownControlPosition, _mouseUpPosition;
        public override PageIndex PageId => PageIndex.Lcd;
        /// <summary>
        /// Set by button events on the thumbnail list. LvGifThumb_SelectionChanged loads frames
        /// only when a press came before the change. Selections made from code therefore do not
        /// load through the event, and SetLvGifThumbSelection loads them itself.
        /// </summary>
        private bool _isGifThumbPressd;

        /// <summary>
        /// Edit shows the drawing canvases over the still frame. Preview hides them and plays the
        /// frames through _gifShow.
        /// </summary>
        private enum ModeIndex
        {
            Edit,
            Preview
        }

        /// <summary>
        /// Operations passed to SetImageOperateStack. None only refreshes the undo, redo and reset
        /// buttons from the frame's stack.
        /// </summary>
        private enum ImageOperateIndex
        {
            None = -1,
            Undo = 0,
            Redo = 1,
            Reset = 2,
        }

        /// <summary>
        /// _point is the last pointer position in page coordinates. _cvPenPos is the page origin in
        /// cvPen coordinates, so offsetting a page point by it gives a cvPen point. If cvPen sits
        /// at (200, 50) on the page, _cvPenPos is (-200, -50), and page point (210, 60) maps to
        /// (10, 10).
        /// </summary>
        private Point _point, _cvPenPos;
        /// <summary>
        /// True from a left press on gdImage with pen or eraser active until the left release.
        /// gdImage_PreviewMouseMove draws only while it is set.
        /// </summary>
        private bool _leftButtonDonw;
        /// <summary>
        /// One GifThumb for each non-empty animation folder, in folder order. It is bound to
        /// lvGifThumb, so index i is folder "00i" after LoadGifFileThread renumbers the folders.
        /// </summary>
        private ObservableCollection<GifThumb> _obscGifThumb = new ObservableCollection<GifThumb>();
        /// <summary>
        /// One preview per flash slot, at the same index as the slot. Each is the DataContext of
        /// the radio button with the same Tag in wpContent. It stays empty for wireless devices,
        /// which get no slot buttons.
        /// </summary>
        private List<BitmapPreview> _listBmpPreview = new List<BitmapPreview>();
        private List<BitmapSource> _listMemImage = new List<BitmapSource>();
        /// <summary>
        /// Undo stacks that run in parallel with the frame list. Entry ID - 1 belongs to the frame
        /// with that ID. GifSelectionChanged rebuilds it, and every frame insert or delete must
        /// insert or remove the stack at the same index, or undo applies to the wrong frame.
        /// </summary>
        private List<ImgOptStack> _imgOptStack = new List<ImgOptStack>();
        private bool _isFistLoadPage = true;
        private string _saveProgress;                       //更新gif保存至设备的进度
        /// <summary>
        /// DeviceRemove clears it when the keyboard is removed.
        /// </summary>
        private bool _isWriteLcd = false;                   //正在向设备写入gif图片数据的标志
        /// <summary>
        /// Dialog shown by WaitForGifSave. It is kept in a field so that DeviceRemove can close it
        /// from outside the save thread.
        /// </summary>
        private WndWait _waitDlg;
        /// <summary>
        /// Font size and family for new text items. The font dialog in Task_TextRightClick updates
        /// both, so the next text uses the last chosen font.
        /// </summary>
        private double _textFontSize = 25;
        private System.Windows.Media.FontFamily _textFontFamily = new System.Windows.Media.FontFamily("Arial");
        /// <summary>
        /// Stroke thickness of the pen and diameter of the eraser, in WPF units. It is loaded from
        /// the ini in InitPage and saved by ContextMenu_Closed.
        /// </summary>
        private int _penSize = 1;

        /// <summary>
        /// InitPage reads named XAML elements, so it must run after InitializeComponent. Event
        /// subscriptions are made in Loaded and removed in Unloaded, so navigating away and back
        /// does not stack up duplicate handlers.
        /// </summary>
        public PageLcdJm(MainWindow mainWindow, BelteTor.DeviceBase device)
        {
            InitializeComponent();
            InitParam(mainWindow, device);
            InitPage();
            this.Loaded += PageLcd_Loaded;
            this.Unloaded += PageLcd_Unloaded;
        }

        /// <summary>
        /// Null when _mainWnd is not a MainWindow. Dialog owners and wait dialogs are then created
        /// without that window.
        /// </summary>
        private MainWindow _mainWindow => _mainWnd as MainWindow;

        /// <summary>
        /// Changing the color recolors the text items on the selected frame that are checked.
        /// Unchecked items and items on other frames keep their color. Setting the same value again
        /// does nothing.
        /// </summary>
        public System.Windows.Media.Color CurrentColor
        {
            get { return _currentColor; }
            set
            {
                if (value != _currentColor)
                {
                    _currentColor = value;
                    GifImage img = lvFrame.SelectedItem as GifImage;
                    if (img != null)
                    {
                        foreach (CheckBox chk in img.Chkboxs)
                        {
                            if (chk.IsChecked == true)
                            {
                                chk.Foreground = new System.Windows.Media.SolidColorBrush(value);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs LanguageChanged and ThemeChanged once so the page matches the current settings.
        /// LanguageChanged also reloads the animation folder list. LCD information is fetched
        /// before the radio loop because that loop reads AllLcdAttr.CurrentLcdId. The id is 1-based
        /// and the Tag is 0-based, so CurrentLcdId 2 checks the radio with Tag 1.
        /// </summary>
        private void PageLcd_Loaded(object sender, RoutedEventArgs e)
        {
            tbText.PreviewTextInput += TbText_PreviewTextInput;
            lvFrame.SelectionChanged += LvFrame_SelectionChanged;
            lvGifThumb.SelectionChanged += LvGifThumb_SelectionChanged;
            ControlEventSetter.mouseWheel += ListView_PreviewMouseWheel;
            ControlEventSetter.lvMouseButtonEvent += LvGifThumb_PreviewMouseButtonEvent;
            MainWindow.LcdStatusChanged += LcdStatusChanged;
            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;
            MainWindow.LcdChanged += LcdChanged;
            _ = frameColorPicker.Navigate(_pageColorPicker);
            LanguageChanged();
            ThemeChanged();
            BelteTor.JmLcdInterface.ProcessPercent += ProcessCallback;
            GetDeviceLcdInformation();
            BelteTor.DeviceBase.JmKeyboardRemove += DeviceRemove;
            foreach (RadioButton item in wpContent.Children)
            {
                if (item != null)
                {
                    item.IsChecked = AllLcdAttr.CurrentLcdId - 1 == (int)item.Tag;
                }
            }
        }

        /// <summary>
        /// Mirrors the subscriptions made in PageLcd_Loaded. It stops any running preview and
        /// stores the current color under ColorBlock/Color1, where InitPage reads it on the next
        /// start.
        /// </summary>
        private void PageLcd_Unloaded(object sender, RoutedEventArgs e)
        {
            tbText.PreviewTextInput -= TbText_PreviewTextInput;
            lvFrame.SelectionChanged -= LvFrame_SelectionChanged;
            lvGifThumb.SelectionChanged -= LvGifThumb_SelectionChanged;
            ControlEventSetter.mouseWheel -= ListView_PreviewMouseWheel;
            ControlEventSetter.lvMouseButtonEvent -= LvGifThumb_PreviewMouseButtonEvent;
            MainWindow.LcdStatusChanged -= LcdStatusChanged;
            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;
            MainWindow.LcdChanged -= LcdChanged;
            BelteTor.JmLcdInterface.ProcessPercent -= ProcessCallback;
            BelteTor.DeviceBase.JmKeyboardRemove -= DeviceRemove;
            // stop animate
            if (_gifShow != null)
            {
                _gifShow.StopAnimate();
            }
            // save color
            string section = string.Format("Color{0}", 1);
            _ini.SetValue("ColorBlock", section, Global.ColorToString(CurrentColor));
        }

        /// <summary>
        /// Turns vertical wheel motion into horizontal scrolling, two lines per notch. A positive
        /// Delta (wheel up) scrolls left. Setting Handled stops the list from also scrolling
        /// vertically. The sender is expected to be a ScrollViewer.
        /// </summary>
        private void ListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer sv = sender as ScrollViewer;
            if (e.Delta > 0)
            {
                sv.LineLeft();
                sv.LineLeft();
            }
            else
            {
                sv.LineRight();
                sv.LineRight();
            }
            e.Handled = true;
        }
        /// <summary>
        /// activeId is 0-based, like the radio Tags. Ids below MaxVideoNumb are boot slots and show
        /// a number, MaxVideoNumb is the shutdown slot, and MaxVideoNumb + 1 is video. With
        /// MaxVideoNumb 2, ids 0 and 1 show boot 1 and 2, id 2 shows shutdown and id 3 shows video.
        /// Other ids leave the label unchanged.
        /// </summary>
        public void LcdChanged(byte activeId)
        {
            foreach (RadioButton item in wpContent.Children)
            {
                if (item != null)
                {
                    item.IsChecked = activeId == (int)item.Tag;
                }
            }
            if (activeId < CurrentTable.MaxVideoNumb)
            {
                lbCurrentVideo.Content = string.Format("{0}: {1}{2}", LangLibrary.Language.GetText(LangKey.current, LangKey.bootup), LangLibrary.Language.GetText(LangKey.bootup), CurrentTable.ActiveId + 1);
            }
            else if (activeId == CurrentTable.MaxVideoNumb)
            {
                lbCurrentVideo.Content = string.Format("{0}: {1}", LangLibrary.Language.GetText(LangKey.current, LangKey.bootup), LangLibrary.Language.GetText(LangKey.shutdown));
            }
            else if (activeId == CurrentTable.MaxVideoNumb + 1)
            {
                lbCurrentVideo.Content = string.Format("{0}: {1}", LangLibrary.Language.GetText(LangKey.current, LangKey.bootup), LangLibrary.Language.GetText(LangKey.video));
            }
        }
        /// <summary>
        /// On the first load of a wired device, it takes the device's default slot table and shows
        /// the page at once. Otherwise the background image is cleared and the page fades to full
        /// opacity over 600 ms. The fade is queued at Loaded priority so it starts after layout.
        /// </summary>
        public override void LoadPage()
        {
            if (_isFistLoadPage && (fm as BelteTor.IWireless) == null)
            {
                var _dl = fm as BelteTor.IJmLcd;
                CurrentTable = _dl.DefaultFlashTable;
                _isFistLoadPage = false;
                this.Opacity = 1.0;
            }
            else
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new ThreadStart(delegate
                {
                    this.imgBg.ImageSource = null;
                    DoubleAnimation da = new DoubleAnimation(1.0, new Duration(TimeSpan.FromMilliseconds(600)));
                    this.BeginAnimation(OpacityProperty, da);
                }));
            }
        }
        /// <summary>
        /// Returns at once when fm does not implement IJmLcd, which leaves _gifDirectory, _ini and
        /// the layout sizes unset.
        /// </summary>
        protected void InitPage()
        {
            var _dl = fm as BelteTor.IJmLcd;
            if (_dl == null)
            {
                return;
            }
            var _vid = fm.Vid;
            var _pid = fm.Pid;
            // For example, VID 0x1234 and PID 0x00AB give "<DataDirectory>\Image\123400AB".
            _gifDirectory = string.Format("{0}\\Image\\{1:X4}{2:X4}", Global.DataDirectory, _vid, _pid);
            if (!Directory.Exists(_gifDirectory))
            {
                Directory.CreateDirectory(_gifDirectory);
            }

            string _iniName = string.Format("{0}\\config.ini", _gifDirectory);
            _ini = new IniOperator(_iniName);
            // Starts empty. LanguageChanged and ThemeChanged loop over VideoList, so an empty list
            // skips their per-slot updates.
            CurrentTable.VideoList = new List<TgUsbHidDevice.VideoParam>();

            // A wired device gets one slot preview per MaxImageCnt, and each becomes a radio
            // button below. A wireless device gets no slots, shows row 5 at 45 units and hides the
            // gdDisable overlay.
            if (fm as BelteTor.IWireless == null)
            {
                for (int i = 0; i < _dl.MaxImageCnt; i++)
                {
                    _listBmpPreview.Add(new BitmapPreview(i, null, 1, 1, i));
                }
            }
            else
            {
                gdMain.RowDefinitions[5].Height = new System.Windows.GridLength(45.0);
                gdDisable.Visibility = Visibility.Hidden;
            }



            this.SetMode(ModeIndex.Edit);
            _smallWidth = _dl.PixWidth;
            _smallHeight = _dl.PixHeight;
            _ratio = _smallWidth / _smallHeight;
            // Fits the LCD aspect ratio into the ImgPreview box. A box wider than the ratio is
            // limited by its height, otherwise by its width. For a 240x160 LCD (ratio 1.5) and a
            // 400x200 box, 2.0 > 1.5 gives a 300x200 surface. A 300x300 box gives 300x200 through
            // the else branch.
            if (this.ImgPreview.Width / this.ImgPreview.Height > _ratio)
            {
                _bigWidth = this.ImgPreview.Height * _ratio;
                _bigHeight = this.ImgPreview.Height;
                // All overlay layers get the same size, so that pen, text, clip and preview
                // coordinates line up with the image pixels.
                cvPreview.Width = ImgPreview.Width = cvPen.Width = cvText.Width = GifPreview.Width = bdGifPreview.Width = gdImage.Width = _bigWidth;
                cvPreview.Height = cvPen.Height = cvText.Height = GifPreview.Height = bdGifPreview.Height = gdImage.Height = _bigHeight;
            }
            else
            {
                _bigWidth = this.ImgPreview.Width;
                _bigHeight = this.ImgPreview.Width / _ratio;
                cvPreview.Height = ImgPreview.Height = cvPen.Height = cvText.Height = GifPreview.Height = bdGifPreview.Height = gdImage.Height = _bigHeight;
                cvPreview.Width = cvPen.Width = cvText.Width = GifPreview.Width = bdGifPreview.Width = gdImage.Width = _bigWidth;
            }


            // One radio per slot. Slots below MaxVideoNumb use the address style and show their
            // 1-based number. Later slots use the parameter style and the shutdown label. The Tag
            // holds the 0-based index that Radio_Checked and LcdChanged compare against.
            for (int i = 0; i < _listBmpPreview.Count; i++)
            {
                RadioButton rb = new RadioButton();
                if (i < _dl.DefaultFlashTable.MaxVideoNumb)
                {
                    rb.Style = (Style)(FindResource("JmAddressRadioButtonStyle"));
                    rb.Content = string.Format("{0}", i + 1);
                }
                else
                {
                    rb.Style = (Style)(FindResource("BaseParamButtonStyle"));
                    rb.Content = LangLibrary.Language.GetText(LangKey.shutdown);
                }
                rb.Width = rb.Height = 58;
                rb.Tag = i;
                rb.IsChecked = i == _dl.DefaultFlashTable.ActiveId;
                rb.Checked += Radio_Checked;
                rb.DataContext = _listBmpPreview[i];
                wpContent.Children.Add(rb);
            }
            //读取背景颜色
            btnUndo.IsEnabled = btnReset.IsEnabled = false;
            btnRedo.IsEnabled = false;
            // The color is stored as "R,G,B". White is the default when the key is missing.
            string color = _ini.GetValue("ColorBlock", "Color1", "255,255,255");
            CurrentColor = Global.StringToColor(color);
            // Built after CurrentColor is set, so the picker opens on the saved color. Only the
            // confirm callback changes CurrentColor.
            _pageColorPicker = new PageColorPicker(_mainWindow, CurrentColor, PickColorChanged, PickColorComfirm);

            string str_penSize = _ini.GetValue("Pen", "PenSize", "5");
            // int.Parse throws a FormatException if the stored pen size is not an integer.
            _penSize = int.Parse(str_penSize);

            // Editing stays disabled until a frame is selected, when Task_SelectGif enables it.
            SetEditControl(false);
            SetLCDSwitchVisibility(fm.IsSupportLcdOpenSwitch);
        }

        private void PickColorChanged(Color color)
        {
        }
        /// <summary>
        /// Setting CurrentColor recolors the checked text items of the selected frame through the
        /// property setter.
        /// </summary>
        private void PickColorComfirm(Color color)
        {
            CurrentColor = color;
        }
        private void GetVideos(BelteTor.IJmLcd lcd, ref List<BitmapSource> listImg)
        {

        }
        private BitmapSource GetOneFreamImage(BelteTor.IJmLcd lcd, uint address)
        {
            BitmapSource img = null;
            int pixelSize = lcd.PixWidth * lcd.PixHeight * 2;
            int dataPacketSize = 48;
            int j = pixelSize / dataPacketSize;
            int k = pixelSize % dataPacketSize;
            bool ok = false;
            byte[] rcvImage = new byte[dataPacketSize];
            byte[] yuyv = new byte[pixelSize];
            int ycbCrCount = 0;
            for (int i = 0; i < j; i++)
            {
                byte[] tmp = new byte[] {
                        (byte)((address>>24)&0xFF),
                        (byte)((address>>16)&0xFF),
                        (byte)((address>>8)&0xFF),
                        (byte)(address&0xFF)
                    };

                if (!ok)
                {
                    break;
                }
                else
                {
                    Buffer.BlockCopy(rcvImage, 0, yuyv, ycbCrCount, dataPacketSize);
                    address += (uint)dataPacketSize;
                    ycbCrCount += dataPacketSize;
                }
            }
            if (ok && k != 0)
            {
                byte[] tmp = new byte[] {
                    (byte)((address>>24)&0xFF),
                    (byte)((address>>16)&0xFF),
                    (byte)((address>>8)&0xFF),
                    (byte)(address&0xFF)
                };
                rcvImage = new byte[k];

                if (ok)
                {
                    Buffer.BlockCopy(rcvImage, 0, yuyv, ycbCrCount, k);
                }
            }

            if (ok)
            {
                img = ImageOperator.ImageBufferToWriteableBitmap(
                    ImageOperator.Rgb565ArrayToBgr24(yuyv, lcd.PixWidth, lcd.PixHeight),
                    lcd.PixWidth, lcd.PixHeight, lcd.PixWidth * 3, PixelFormat.Format24bppRgb);
            }
            return img;
        }

        /// <summary>
        /// The 0-based Tag becomes ActiveId, and the device is told the 1-based number, so Tag 0
        /// sends 1. The label shows boot plus number below MaxVideoNumb and shutdown otherwise.
        /// </summary>
        private void Radio_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            if (rb != null && fm as BelteTor.IJmLcd != null)
            {
                int index = (int)rb.Tag;
                CurrentTable.ActiveId = (byte)(index);
                BelteTor.JmLcdInterface.SetLcdIndex<BelteTor.IJmLcd>(fm as BelteTor.IJmLcd, index + 1);
                if (index < (fm as BelteTor.IJmLcd).DefaultFlashTable.MaxVideoNumb)
                {
                    lbCurrentVideo.Content = string.Format("{0}: {1}{2}", LangLibrary.Language.GetText(LangKey.current, LangKey.bootup), LangLibrary.Language.GetText(LangKey.bootup), CurrentTable.ActiveId + 1);
                }
                else
                {
                    lbCurrentVideo.Content = string.Format("{0}: {1}", LangLibrary.Language.GetText(LangKey.current, LangKey.bootup), LangLibrary.Language.GetText(LangKey.shutdown));
                }
            }
        }
        /// <summary>
        /// Besides updating texts, it reloads the animation folder list, which may rename or delete
        /// folders (see LoadGifFileThread). It also pushes frame counts from CurrentTable.VideoList
        /// into the slot previews, so _listBmpPreview must have at least as many entries as
        /// VideoList.
        /// </summary>
        private void LanguageChanged()
        {
            btnTip.ToolTip = LangLibrary.Language.GetText(LangKey.text_tips);
            btnEditMode.Content = LangLibrary.Language.GetText(LangKey.edit);
            btnPreviewMode.Content = LangLibrary.Language.GetText(LangKey.preview);
            btnRestore.Content = LangLibrary.Language.GetText(LangKey.restore);
            btnExportGif.Content = LangLibrary.Language.GetText(LangKey.export, "", "Gif");
            btnSaveToDevice.Content = LangLibrary.Language.GetText(LangKey.save_device);
            lbText.Content = LangLibrary.Language.GetText(LangKey.text);
            tbLoading.Text = LangLibrary.Language.GetText(LangKey.gif_loading);
            lbDriverVideo.Content = LangLibrary.Language.GetText(LangKey.image);
            btnAddFrame.ToolTip = LangLibrary.Language.GetText(LangKey.add, LangKey.frame);
            btnDeleteFrame.ToolTip = LangLibrary.Language.GetText(LangKey.delelt, LangKey.frame);
            btnCopyFrame.ToolTip = LangLibrary.Language.GetText(LangKey.copy, LangKey.frame);
            chkPen.ToolTip = LangLibrary.Language.GetText(LangKey.pen);
            chkErase.ToolTip = LangLibrary.Language.GetText(LangKey.erase);
            btnUndo.ToolTip = LangLibrary.Language.GetText(LangKey.undo);
            btnRedo.ToolTip = LangLibrary.Language.GetText(LangKey.redo);
            btnReset.ToolTip = LangLibrary.Language.GetText(LangKey.resert);
            btnSaveGif.ToolTip = LangLibrary.Language.GetText(LangKey.save, "", "Gif");

            tbkLcdSwitch.Text = LangLibrary.Language.GetText(LangKey.lcd_switch);
            tbkLcdSwitchTips.Text = LangLibrary.Language.GetText(LangKey.lcd_switchtips);

            LoadGifFile(_gifDirectory);
            // The same three-way label choice as LcdChanged, driven by the stored ActiveId.
            if (CurrentTable.ActiveId < CurrentTable.MaxVideoNumb)
            {
                lbCurrentVideo.Content = string.Format("{0}: {1}{2}", LangLibrary.Language.GetText(LangKey.current, LangKey.bootup), LangLibrary.Language.GetText(LangKey.bootup), CurrentTable.ActiveId + 1);
            }
            else if (CurrentTable.ActiveId == CurrentTable.MaxVideoNumb)
            {
                lbCurrentVideo.Content = string.Format("{0}: {1}", LangLibrary.Language.GetText(LangKey.current, LangKey.bootup), LangLibrary.Language.GetText(LangKey.shutdown));
            }
            else if (CurrentTable.ActiveId == CurrentTable.MaxVideoNumb + 1)
            {
                lbCurrentVideo.Content = string.Format("{0}: {1}", LangLibrary.Language.GetText(LangKey.current, LangKey.bootup), LangLibrary.Language.GetText(LangKey.video));
            }

            for (int i = 0; i < CurrentTable.VideoList.Count; i++)
            {
                _listBmpPreview[i].SetFrameParameter(CurrentTable.VideoList[i].Count, CurrentTable.VideoList[i].MaxCount, i);
            }
        }

        /// <summary>
        /// Default mode uses dark backgrounds with white text. Any other mode uses light
        /// backgrounds with black text. Each button image is a normal image per theme plus one
        /// hover image that both themes share.
        /// </summary>
        private void ThemeChanged()
        {
            string _urlPath = @"/Images/Lcd/";
            string _str = "LanbeRio";
            if (Global.theme.Mode == ThemeColorIndex.Default)
            {
                btnTip.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_WHITE);
                btnTip.Tag = "#313131";
                btnTip.BorderBrush = new System.Windows.Media.SolidColorBrush(Color.FromRgb(224, 224, 224));
                this.gdGifThumbArea.Background = this.gdGifPreviewArea.Background = this.gdGifFrameArea.Background = this.gdRight.Background = this.gdGifOptArea.Background = this.gdEditArea.Background = spResultOptArea.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 26, 26, 26));
                tbkLcdSwitchTips.Foreground = this.tbkLcdSwitch.Foreground = this.lbText.Foreground = this.btnEditMode.Foreground = this.btnPreviewMode.Foreground = this.tbText.Foreground = this.btnAddFrame.Foreground = this.btnDeleteFrame.Foreground = this.btnCopyFrame.Foreground = this.chkPen.Foreground = this.chkErase.Foreground = this.btnUndo.Foreground = this.btnRedo.Foreground = this.btnReset.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_WHITE);
                this.btnEditMode.BorderBrush = this.lbCurrentVideo.Foreground = this.lbDriverVideo.Foreground = this.bdCurrentVideo.BorderBrush = this.bdDriverVideo.BorderBrush = btnSaveGif.Foreground = btnPreviewMode.BorderBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_THEME);
                // Alpha 0x60 makes the switch tip text a faint white over the dark background.
                tbkLcdSwitchTips.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(0x60, 255, 255, 255));                this.tbText.Background = this.btnAddFrame.Background = this.btnDeleteFrame.Background = this.btnCopyFrame.Background = this.chkPen.Background = this.chkErase.Background = this.btnUndo.Background = this.btnRedo.Background = btnSaveGif.Background = btnReset.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(43, 43, 43));
                this.btnSaveToDevice.Foreground = this.btnRestore.Foreground = this.btnExportGif.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0xAB, 0xAB, 0xAB));
                this.btnSaveToDevice.Background = this.btnRestore.Background = this.btnExportGif.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(43, 43, 43));

                SystemButtonImage imgStyle_addFrame = new SystemButtonImage();
                imgStyle_addFrame.ImgNormal = string.Format("{0}Add_Frame_Normal_Dark.png", _urlPath);
                imgStyle_addFrame.ImgHover = string.Format("{0}Add_Frame_Hover_{1}.png", _urlPath, _str);
                btnAddFrame.DataContext = imgStyle_addFrame;

                SystemButtonImage imgStyle_copyFrame = new SystemButtonImage();
                imgStyle_copyFrame.ImgNormal = string.Format("{0}Copy_Normal_Dark.png", _urlPath);
                imgStyle_copyFrame.ImgHover = string.Format("{0}Copy_Hover_{1}.png", _urlPath, _str);
                btnCopyFrame.DataContext = imgStyle_copyFrame;

                SystemButtonImage imgStyle_Pen = new SystemButtonImage();
                imgStyle_Pen.ImgNormal = string.Format("{0}Pen_Normal_Dark.png", _urlPath);
                imgStyle_Pen.ImgHover = string.Format("{0}Pen_Hover_{1}.png", _urlPath, _str);
                chkPen.DataContext = imgStyle_Pen;

                SystemButtonImage imgStyle_Erase = new SystemButtonImage();
                imgStyle_Erase.ImgNormal = string.Format("{0}Erase_Normal_Dark.png", _urlPath);
                imgStyle_Erase.ImgHover = string.Format("{0}Erase_Hover_{1}.png", _urlPath, _str);
                chkErase.DataContext = imgStyle_Erase;

                SystemButtonImage imgStyle_Delete = new SystemButtonImage();
                imgStyle_Delete.ImgNormal = string.Format("{0}Delete_Normal_Dark.png", _urlPath);
                imgStyle_Delete.ImgHover = string.Format("{0}Delete_Hover_{1}.png", _urlPath, _str);
                btnDeleteFrame.DataContext = imgStyle_Delete;

                SystemButtonImage imgStyle_Undo = new SystemButtonImage();
                imgStyle_Undo.ImgNormal = string.Format("{0}Undo_Normal_Dark.png", _urlPath);
                imgStyle_Undo.ImgHover = string.Format("{0}Undo_Hover_{1}.png", _urlPath, _str);
                btnUndo.DataContext = imgStyle_Undo;

                SystemButtonImage imgStyle_Redo = new SystemButtonImage();
                imgStyle_Redo.ImgNormal = string.Format("{0}Redo_Normal_Dark.png", _urlPath);
                imgStyle_Redo.ImgHover = string.Format("{0}Redo_Hover_{1}.png", _urlPath, _str);
                btnRedo.DataContext = imgStyle_Redo;

                SystemButtonImage imgStyle_Reset = new SystemButtonImage();
                imgStyle_Reset.ImgNormal = string.Format("{0}Reset_Normal_Dark.png", _urlPath);
                imgStyle_Reset.ImgHover = string.Format("{0}Reset_Hover_{1}.png", _urlPath, _str);
                btnReset.DataContext = imgStyle_Reset;

                SystemButtonImage imgStyle_Save = new SystemButtonImage();
                imgStyle_Save.ImgNormal = string.Format("{0}Save_Normal_Dark.png", _urlPath);
                imgStyle_Save.ImgHover = string.Format("{0}Save_Hover_{1}.png", _urlPath, _str);
                btnSaveGif.DataContext = imgStyle_Save;
            }
            else
            {
                btnTip.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_BLACK);
                btnTip.Tag = "#F0F0F0";
                btnTip.BorderBrush = new System.Windows.Media.SolidColorBrush(Color.FromRgb(49, 49, 49));

                this.gdGifThumbArea.Background = this.gdGifPreviewArea.Background = this.gdGifFrameArea.Background = this.gdRight.Background = this.gdGifOptArea.Background = this.gdEditArea.Background = spResultOptArea.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 224, 224, 224));
                tbkLcdSwitchTips.Foreground = this.tbkLcdSwitch.Foreground = this.lbText.Foreground = this.tbkLcdSwitch.Foreground = this.btnEditMode.Foreground = this.btnPreviewMode.Foreground = this.tbText.Foreground = this.btnAddFrame.Foreground = this.btnDeleteFrame.Foreground = this.btnCopyFrame.Foreground = this.chkPen.Foreground = this.chkErase.Foreground = this.btnUndo.Foreground = this.btnRedo.Foreground = this.btnReset.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_BLACK);
                this.btnEditMode.BorderBrush = this.lbCurrentVideo.Foreground = this.lbDriverVideo.Foreground = this.bdCurrentVideo.BorderBrush = this.bdDriverVideo.BorderBrush = btnSaveGif.Foreground = btnPreviewMode.BorderBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_SECONDARY);
                tbkLcdSwitchTips.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(0x60, 0, 0, 0));
                this.tbText.Background = btnAddFrame.Background = this.btnDeleteFrame.Background = this.btnCopyFrame.Background = this.chkPen.Background = this.chkErase.Background = this.btnUndo.Background = this.btnRedo.Background = this.btnSaveGif.BorderBrush = this.btnReset.Background = new System.Windows.Media.SolidColorBrush(Global.COLOR_WHITE);
                this.btnSaveToDevice.Foreground = this.btnRestore.Foreground = this.btnExportGif.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_WHITE);
                this.btnSaveToDevice.Background = this.btnRestore.Background = this.btnExportGif.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(139, 139, 139));

                SystemButtonImage imgStyle_addFrame = new SystemButtonImage();
                imgStyle_addFrame.ImgNormal = string.Format("{0}Add_Frame_Normal_Light.png", _urlPath);
                imgStyle_addFrame.ImgHover = string.Format("{0}Add_Frame_Hover_{1}.png", _urlPath, _str);
                btnAddFrame.DataContext = imgStyle_addFrame;

                SystemButtonImage imgStyle_copyFrame = new SystemButtonImage();
                imgStyle_copyFrame.ImgNormal = string.Format("{0}Copy_Normal_Light.png", _urlPath);
                imgStyle_copyFrame.ImgHover = string.Format("{0}Copy_Hover_{1}.png", _urlPath, _str);
                btnCopyFrame.DataContext = imgStyle_copyFrame;

                SystemButtonImage imgStyle_Pen = new SystemButtonImage();
                imgStyle_Pen.ImgNormal = string.Format("{0}Pen_Normal_Light.png", _urlPath);
                imgStyle_Pen.ImgHover = string.Format("{0}Pen_Hover_{1}.png", _urlPath, _str);
                chkPen.DataContext = imgStyle_Pen;

                SystemButtonImage imgStyle_Erase = new SystemButtonImage();
                imgStyle_Erase.ImgNormal = string.Format("{0}Erase_Normal_Light.png", _urlPath);
                imgStyle_Erase.ImgHover = string.Format("{0}Erase_Hover_{1}.png", _urlPath, _str);
                chkErase.DataContext = imgStyle_Erase;

                SystemButtonImage imgStyle_Delete = new SystemButtonImage();
                imgStyle_Delete.ImgNormal = string.Format("{0}Delete_Normal_Light.png", _urlPath);
                imgStyle_Delete.ImgHover = string.Format("{0}Delete_Hover_{1}.png", _urlPath, _str);
                btnDeleteFrame.DataContext = imgStyle_Delete;

                SystemButtonImage imgStyle_Undo = new SystemButtonImage();
                imgStyle_Undo.ImgNormal = string.Format("{0}Undo_Normal_Light.png", _urlPath);
                imgStyle_Undo.ImgHover = string.Format("{0}Undo_Hover_{1}.png", _urlPath, _str);
                btnUndo.DataContext = imgStyle_Undo;

                SystemButtonImage imgStyle_Redo = new SystemButtonImage();
                imgStyle_Redo.ImgNormal = string.Format("{0}Redo_Normal_Light.png", _urlPath);
                imgStyle_Redo.ImgHover = string.Format("{0}Redo_Hover_{1}.png", _urlPath, _str);
                btnRedo.DataContext = imgStyle_Redo;

                SystemButtonImage imgStyle_Reset = new SystemButtonImage();
                imgStyle_Reset.ImgNormal = string.Format("{0}Reset_Normal_Light.png", _urlPath);
                imgStyle_Reset.ImgHover = string.Format("{0}Reset_Hover_{1}.png", _urlPath, _str);
                btnReset.DataContext = imgStyle_Reset;

                SystemButtonImage imgStyle_Save = new SystemButtonImage();
                imgStyle_Save.ImgNormal = string.Format("{0}Save_Normal_Light.png", _urlPath);
                imgStyle_Save.ImgHover = string.Format("{0}Save_Hover_{1}.png", _urlPath, _str);
                btnSaveGif.DataContext = imgStyle_Save;
            }
            tbLoading.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_THEME);

            // Passes the theme to the preview of each slot listed in VideoList.
            for (int i = 0; i < CurrentTable.VideoList.Count; i++)
            {
                _listBmpPreview[i].SetTheme(Global.theme.Mode);
            }
        }
        /// <summary>
        /// Edit shows the still frame and drawing canvases and stops any playback. Preview needs a
        /// loaded frame list. It restarts an existing player, or builds one after showing the
        /// loading border and seeding GifPreview with the current still image. The worker thread
        /// only queues the build back onto the UI thread, so GifImageShow is created there.
        /// </summary>
        private void SetMode(ModeIndex mode)
        {
            if (mode == ModeIndex.Edit)
            {
                btnEditMode.IsEnabled = false;
                btnPreviewMode.IsEnabled = true;
                cvPreview.Visibility = cvPen.Visibility = Visibility.Visible;
                gdGifPreview.Visibility = Visibility.Hidden;

                if (_gifShow != null)
                {
                    _gifShow.StopAnimate();
                }
            }
            else
            {
                btnEditMode.IsEnabled = true;
                btnPreviewMode.IsEnabled = false;
                cvPreview.Visibility = cvPen.Visibility = Visibility.Hidden;
                gdGifPreview.Visibility = Visibility.Visible;
                List<GifImage> imgGif = lvFrame.ItemsSource as List<GifImage>;
                if (imgGif != null)
                {
                    if (_gifShow != null)
                    {
                        _gifShow.StartAnimate();
                    }
                    else
                    {
                        Thread th = new Thread(delegate ()
                        {
                            Dispatcher.Invoke(new Action(delegate ()
                            {
                                bdPreviewLoading.Visibility = Visibility.Visible;
                                GifPreview.Source = ImgPreview.Source;
                                _gifShow = new GifImageShow(imgGif, GifPreview);
                                bdPreviewLoading.Visibility = Visibility.Hidden;
                            }));
                        })
                        {
                            IsBackground = true
                        };
                        th.SetApartmentState(ApartmentState.STA);
                        th.Start();
                    }
                }
                else
                {
                    bdPreviewLoading.Visibility = Visibility.Hidden;
                }
            }
        }
        /// <summary>
        /// Adds the name of each subdirectory of Sdir to listGifName, in the order
        /// GetFileSystemInfos returns them. Files are skipped. A missing folder adds nothing, and
        /// any exception is shown in a message box instead of being thrown.
        /// </summary>
        public void AddSubfolderNames(string Sdir, ref List<string> listGifName, bool findSuc = false)
        {
            DirectoryInfo dir = new DirectoryInfo(Sdir);
            try
            {
                if (!dir.Exists)
                {
                    return;
                }
                FileSystemInfo[] fsInfo = dir.GetFileSystemInfos();
                foreach (FileSystemInfo sInfo in fsInfo)
                {
                    if (!(sInfo is FileInfo))
                    {
                        string str = sInfo.Name;
                        listGifName.Add(sInfo.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                _ = System.Windows.MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Always runs the load on the UI thread. It calls directly when already there and
        /// otherwise blocks on Dispatcher.Invoke, so the result is ready when it returns.
        /// </summary>
        private bool LoadGifFile(string gifDir)
        {
            bool ret = false;
            if (Application.Current.Dispatcher.CheckAccess())
            {
                ret = LoadGifFileThread(gifDir);
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action(delegate ()
                {
                    ret = LoadGifFileThread(gifDir);
                }));
            }
            return ret;
        }
        /// <summary>
        /// Renumbers animation folders to be contiguous while loading them. i counts only kept
        /// folders, and a folder whose name differs from i in three digits is renamed. Folders 000,
        /// 002 and 005 become 000, 001 and 002. A folder with no bmp files is deleted and does not
        /// advance i. Returns false if any step throws.
        /// </summary>
        private bool LoadGifFileThread(string gifDir)
        {
            bool ret = true;
            List<string> listDir = new List<string>();
            AddSubfolderNames(gifDir, ref listDir, false);
            _obscGifThumb.Clear();
            int i = 0;
            try
            {
                foreach (string wkdir in listDir)
                {
                    string srcDir = string.Format("{0}\\{1}", gifDir, wkdir);
                    string dstDir = string.Format("{0:D3}", i);
                    if (dstDir.CompareTo(wkdir) != 0)
                    {
                        // RenameDirectory takes only the new name, so the folder stays under
                        // gifDir, and srcDir is rebuilt to point at the renamed folder.
                        Microsoft.VisualBasic.FileIO.FileSystem.RenameDirectory(srcDir, dstDir);
                        srcDir = string.Format("{0}\\{1}", gifDir, dstDir);
                    }
                    List<string> list = new List<string>();
                    FileOperator.FindFiles(out list, srcDir, "bmp", true, true, false);
                    if (list.Count == 0)
                    {
                        Directory.Delete(srcDir, true);
                    }
                    else
                    {
                        // The thumb keeps the frame count, the first bitmap's path for its image
                        // and the folder path used for later saves.
                        GifThumb thumb = new GifThumb(list.Count, list[0], srcDir);
                        _obscGifThumb.Add(thumb);
                        i++;
                    }
                }
                lvGifThumb.ItemsSource = _obscGifThumb;
            }
            catch (Exception ex)
            {
                _ = System.Windows.MessageBox.Show(ex.Message);
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Enables or disables the frame editing tools together. Save to device additionally needs
        /// the active slot to be below VideoNumb, so shutdown and video slots cannot be written
        /// from here.
        /// </summary>
        private void SetEditControl(bool isEnabled)
        {
            btnTip.IsEnabled = btnAddFrame.IsEnabled = btnCopyFrame.IsEnabled = chkPen.IsEnabled = chkErase.IsEnabled = this.btnExportGif.IsEnabled = btnSaveGif.IsEnabled = tbText.IsEnabled = isEnabled;
            if (IsEnabled)
            {
                List<GifImage> gif = lvFrame.ItemsSource as List<GifImage>;
                if (gif == null) btnDeleteFrame.IsEnabled = false;
                else btnDeleteFrame.IsEnabled = gif.Count > 1;
            }
            btnSaveToDevice.IsEnabled = isEnabled && CurrentTable.ActiveId < CurrentTable.VideoNumb;
            foreach (RadioButton item in wpContent.Children)
            {
                if (item != null)
                {
                    item.IsEnabled = this.IsEnabled;
                }
            }
        }
        /// <summary>
        /// Pressing Enter ("\r") turns the text box content into a text item on the selected frame.
        /// It does nothing unless both an animation and a frame are selected. The item starts
        /// checked so it follows color changes, and it is disabled while pen or eraser is active so
        /// it cannot be dragged. An undo snapshot is taken before it is added.
        /// </summary>
        private void TbText_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (lvGifThumb.SelectedIndex < 0)
            {
                return;
            }
            if (!(lvFrame.SelectedItem is GifImage img))
            {
                return;
            }
            TextBox tb = sender as TextBox;
            if (e.Text == "\r")
            {
                string s = tb.Text;
                CheckBox chk = new CheckBox
                {
                    Foreground = new System.Windows.Media.SolidColorBrush(CurrentColor),
                    Content = s,
                    IsEnabled = chkPen.IsChecked == false && chkErase.IsChecked == false,
                    BorderBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_THEME),
                    IsChecked = true,
                    Style = (Style)(FindResource("TextCheckBoxStyle")),
                };
                chk.PreviewMouseDown += chkbox_PreviewMouseDown;
                chk.PreviewMouseMove += chkbox_PreviewMouseMove;
                chk.PreviewMouseUp += chkbox_PreviewMouseUp;
                chk.PreviewMouseRightButtonUp += Chkbox_PreviewMouseRightButtonUp;
                chk.FontSize = _textFontSize;
                chk.FontFamily = _textFontFamily;


                RecordImageOperate(img);
                img.Chkboxs.Add(chk);
                this.cvText.Children.Add(chk);
            }
        }

        /// <summary>
        /// Ignored while pen or eraser is active. A press toggles the check state, which decides
        /// whether CurrentColor changes recolor this item, and starts a drag. The drag records the
        /// pointer and the item's translate offset, creating the transform on first use. Mouse
        /// capture keeps moves outside the item reaching it.
        /// </summary>
        private void chkbox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (chkPen.IsChecked == true || chkErase.IsChecked == true)
            {
                return;
            }
            CheckBox chk = sender as CheckBox;
            chk.IsChecked = !chk.IsChecked;
            FrameworkElement fe = sender as FrameworkElement;
            _isMouseDown = true;
            this._mouseDownPosition = e.GetPosition(this);
            TranslateTransform tra = fe.RenderTransform as TranslateTransform;
            if (tra == null)
            {
                tra = new TranslateTransform();
                fe.RenderTransform = tra;
            }
            this._mouseDownControlPosition = new Point(tra.X, tra.Y);
            fe.CaptureMouse();
        }
        /// <summary>
        /// The new offset is the starting offset plus the pointer movement. It is applied only
        /// while part of the item still overlaps the image, with a one-unit margin. For a 300-wide
        /// image and a 50-wide item, x may range strictly between -51 and 301.
        /// </summary>
        private void chkbox_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_isMouseDown)
            {
                FrameworkElement _fe = sender as FrameworkElement;
                Vector move = e.GetPosition(this) - this._mouseDownPosition;
                TranslateTransform tra = _fe.RenderTransform as TranslateTransform;
                double x = this._mouseDownControlPosition.X + move.X;
                double y = this._mouseDownControlPosition.Y + move.Y;
                double _width = _fe.ActualWidth;
                double _height = _fe.ActualHeight;

                if (x < ImgPreview.ActualWidth + 1 && y < ImgPreview.ActualHeight + 1 && x + _width > -1 && y + _height > -1)
                {
                    tra.X = x;
                    tra.Y = y;
                }
            }
        }
        /// <summary>
        /// Stores the release offset only when the whole item lies inside the image, with a
        /// one-unit margin. In every case it ends the drag and releases capture.
        /// </summary>
        private void chkbox_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_isMouseDown)
            {
                FrameworkElement _fe = sender as FrameworkElement;
                Vector move = e.GetPosition(this) - this._mouseDownPosition;
                double x = this._mouseDownControlPosition.X + move.X;
                double y = this._mouseDownControlPosition.Y + move.Y;
                double _width = _fe.ActualWidth;
                double _height = _fe.ActualHeight;
                if (x + _width < ImgPreview.ActualWidth + 1 && y + _height < ImgPreview.ActualHeight + 1 && x > -1 && y > -1)
                {
                    this._mouseUpPosition.X = x;
                    this._mouseUpPosition.Y = y;
                }
            }
            UIElement element = sender as UIElement;
            _isMouseDown = false;
            element.ReleaseMouseCapture();
        }

        /// <summary>
        /// Ignored while pen or eraser is active. GetCursorPos returns device pixels, so the
        /// position is scaled by 96 divided by the screen DPI to get WPF units. At 144 DPI, cursor
        /// (300, 150) becomes about (200.7, 100) after the +1 on X. Menu id 0 opens font settings
        /// and id 1 deletes. The item itself is passed along as the menu's parameter.
        /// </summary>
        private void Chkbox_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (chkPen.IsChecked == true || chkErase.IsChecked == true)
            {
                return;
            }
            BelteTor.Win32.POINT
           pt = new BelteTor.Win32.POINT();
            Window wnd = Window.GetWindow(this);
            BelteTor.Win32.GetCursorPos(out pt);
            // 转换鼠标坐标通过鼠标设置的dpi
            System.Windows.Point
                pp = new System.Windows.Point(pt.X + 1, pt.Y);
            float dp = System.Drawing.Graphics.FromHwnd(IntPtr.Zero).DpiX;
            pp.X = pp.X * 96.0 / dp;
            pp.Y = pp.Y * 96.0 / dp;
            List<ContextMenuParam> listMenu = new List<ContextMenuParam>();
            listMenu.Add(new ContextMenuParam(0, LangLibrary.Language.GetText(LangKey.font_arguments), 0, true));
            listMenu.Add(new ContextMenuParam(1, LangLibrary.Language.GetText(LangKey.delelt), 0, true));
            ContextMenuDlg myCxtMenu = new ContextMenuDlg(pp, listMenu, sender, 130);
            myCxtMenu.ShowInTaskbar = false;
            myCxtMenu.Owner = _mainWindow;
            myCxtMenu.ButtonClick = btnPen_Right_Click_Item;
            myCxtMenu.Show();
        }
        /// <summary>
        /// The clicked menu button's Tag carries the menu id and the text item. The action runs on
        /// a worker after a 20 ms pause and is then queued to the UI thread, so it happens after
        /// this click handler has returned.
        /// </summary>
        private void btnPen_Right_Click_Item(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            Global.MutiParam param = btn.Tag as Global.MutiParam;

            Thread th = new Thread(new ThreadStart(delegate ()
            {
                Thread.Sleep(20);
                Task_TextRightClick(param);
            }));
            th.Start();
        }
        /// <summary>
        /// Id 0 opens the font dialog for the item and, on OK, applies the chosen family and size
        /// to it and to the defaults for new text. Id 1 removes the item from the selected frame's
        /// list and from the text canvas. Other ids and a missing parameter do nothing.
        /// </summary>
        private void Task_TextRightClick(object obj)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                Global.MutiParam param = obj as Global.MutiParam;
                if (param != null)
                {
                    int index = param.ID;
                    CheckBox chkbox = param.ParamObject as CheckBox;
                    // chkbox and chk hold the same object taken from ParamObject.
                    if (index == 0)
                    {
                        CheckBox chk = param.ParamObject as CheckBox;
                        if (chk != null)
                        {
                            FontDlg ftDlg = new FontDlg(chk.FontFamily, chk.FontSize, chk.Content as string);
                            ftDlg.ShowInTaskbar = false;
                            ftDlg.Owner = Global.MainWndHadle;
                            if (ftDlg.ShowDialog() == true)
                            {
                                chk.FontFamily = _textFontFamily = ftDlg.FtFamily;
                                chk.FontSize = _textFontSize = ftDlg.FtSize;
                            }
                        }
                    }
                    // 删除
                    else if (1 == index)
                    {
                        GifImage img = lvFrame.SelectedItem as GifImage;
                        if (img != null)
                        {
                            img.Chkboxs.Remove(chkbox);
                            this.cvText.Children.Remove(chkbox);
                        }
                    }
                }
            }));
        }
        /// <summary>
        /// Without a selected GifImage, editing is disabled and nothing is loaded. Otherwise every
        /// text item on every frame is unchecked, so a later color change does not recolor text
        /// left selected on another frame. The frame is then loaded onto the editor after 100 ms
        /// through Task_SelectGif on the UI thread.
        /// </summary>
        private void LvFrame_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (!(sender is ListView lv) || lv.SelectedIndex < 0)
            {
                SetEditControl(false);
                return;
            }
            if (!(lv.SelectedItem is GifImage gifImage))
            {
                SetEditControl(false);
                return;
            }

            List<GifImage> gifImages = lv.ItemsSource as List<GifImage>;
            for (int i = 0; i < gifImages.Count; i++)
            {
                for (int k = 0; k < gifImages[i].Chkboxs.Count; k++)
                {
                    CheckBox current = gifImages[i].Chkboxs[k];
                    if (current != null)
                    {
                        current.IsChecked = false;
                    }
                }
            }
            Thread th = new Thread(delegate ()
            {
                Thread.Sleep(100);
                Task_SelectGif(lv);
            })
            {
                IsBackground = true
            };
            th.Start();
        }

        /// <summary>
        /// Loads the selected frame into the editor. The clip gets the frame's eraser geometry, the
        /// background shows ImageBackup and the preview shows the edited ImagePreview. Text and pen
        /// canvases are rebuilt from the frame's own lists, and None refreshes the undo buttons and
        /// text canvas from the frame's stack.
        /// </summary>
        private void Task_SelectGif(object obj)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                ListView lv = obj as ListView;
                GifImage gifCurrent = lv.SelectedItem as GifImage;
                SetEditControl(true);
                gdEdit.Clip = gifCurrent.ImgGeometry;
                imgBg.ImageSource = gifCurrent.ImageBackup;
                ImgPreview.Source = gifCurrent.ImagePreview;
                cvText.Children.Clear();
                foreach (CheckBox chk in gifCurrent.Chkboxs)
                {
                    cvText.Children.Add(chk);
                }
                cvPen.Children.Clear();
                foreach (Line line in gifCurrent.Lines)
                {
                    cvPen.Children.Add(line);
                }
                lv.ScrollIntoView(lv.SelectedItem);
                SetImageOperateStack(ref gifCurrent, ImageOperateIndex.None);
                return;
            }));
        }

        /// <summary>
        /// Clearing the selection clears the frame list and both previews. A change loads frames
        /// only after a mouse press on the list. The flag is reset first, so one press loads once.
        /// </summary>
        private void LvGifThumb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(sender is ListView lv))
            {
                return;
            }
            if (lv.SelectedIndex < 0)
            {
                lvFrame.ItemsSource = null;
                ImgPreview.Source = null;
                GifPreview.Source = null;
                return;
            }
            if (_isGifThumbPressd)
            {
                _isGifThumbPressd = false;
                _ = GifSelectionChangedWait(lv);
            }
        }
        /// <summary>
        /// Pressed sets the flag and release clears it, so only a selection change made while the
        /// button is down counts as a user choice.
        /// </summary>
        private void LvGifThumb_PreviewMouseButtonEvent(object sender, MouseButtonEventArgs e)
        {
            _isGifThumbPressd = e.ButtonState == MouseButtonState.Pressed;
        }
        /// <summary>
        /// Runs off the UI thread and uses Invoke for every control access. It reads the selected
        /// folder's bitmap list, stops and drops the preview player, and rebuilds one frame and one
        /// undo stack per file with 1-based IDs. The finally block always binds whatever frames
        /// were built, selects the first one (which loads it through LvFrame_SelectionChanged) and
        /// returns to Edit mode.
        /// </summary>
        private bool GifSelectionChanged(ListView lv)
        {
            bool ret = true;
            string imgDir = string.Empty;
            List<string> listFiles = new List<string>();
            Application.Current.Dispatcher.Invoke(new Action(delegate ()
            {
                lv.ScrollIntoView(lv.SelectedItem);
                GifThumb thumb = lv.SelectedItem as GifThumb;
                imgDir = thumb.Dir;
                FileOperator.FindFiles(out listFiles, imgDir, "bmp", true, true, false);
            }));
            if (_gifShow != null)
            {
                _gifShow.StopAnimate();
                _gifShow = null;
            }
            _imgOptStack.Clear();
            List<GifImage> imgFrames = new List<GifImage>();
            try
            {
                for (int i = 0; i < listFiles.Count; i++)
                {
                    GifImage gifImage = new GifImage(i + 1, listFiles[i], _smallWidth, _smallHeight, _bigWidth, _bigHeight, _ratio);
                    imgFrames.Add(gifImage);
                    _imgOptStack.Add(new ImgOptStack());
                }
            }
            catch (Exception ex)
            {
                _ = System.Windows.MessageBox.Show(ex.Message);
                ret = false;
            }
            finally
            {
                Application.Current.Dispatcher.Invoke(new Action(delegate ()
                {
                    lvFrame.ItemsSource = null;
                    lvFrame.ItemsSource = imgFrames;
                    lvFrame.SelectedIndex = 0;
                    SetMode(ModeIndex.Edit);
                }));
            }
            return ret;
        }
        /// <summary>
        /// With isAccess true, a modal loading dialog is shown while GifSelectionChanged runs on an
        /// STA worker. The worker closes the dialog through its dispatcher, so ShowDialog returns
        /// only after ret is set. With false it runs inline, for callers that already run on a
        /// worker behind their own dialog.
        /// </summary>
        private bool GifSelectionChangedWait(ListView lv, bool isAccess = true)
        {
            WndWait dlg;
            bool ret = false;
            if (isAccess)
            {
                dlg = new WndWait(_mainWindow, LangLibrary.Language.GetText(LangKey.loading), true);
                Thread th = new Thread(delegate ()
                {
                    ret = GifSelectionChanged(lv);
                    dlg.Dispatcher.Invoke(new Action(delegate ()
                    {
                        dlg.CloseWindow();
                    }));
                })
                {
                    IsBackground = true
                };
                th.SetApartmentState(ApartmentState.STA);
                th.Start();
                _ = dlg.ShowDialog();

            }
            else
            {
                ret = GifSelectionChanged(lv);
            }
            return ret;
        }
        /// <summary>
        /// A selection set from code leaves _isGifThumbPressd false, so the SelectionChanged
        /// handler skips the load and this method loads explicitly. A negative id clears the frame
        /// list and both previews instead.
        /// </summary>
        private bool SetLvGifThumbSelection(int id)
        {
            bool ret = true;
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
        /// <summary>
        /// Worker-thread version of SetLvGifThumbSelection. The selection is set through Invoke,
        /// and the load then runs inline without its own dialog because the caller shows one.
        /// </summary>
        private bool SetLvGifThumbSelectionThread(int id)
        {
            Application.Current.Dispatcher.Invoke(new Action(delegate ()
            {
                lvGifThumb.SelectedIndex = id;
                if (id < 0)
                {
                    lvFrame.ItemsSource = null;
                    ImgPreview.Source = null;
                    GifPreview.Source = null;
                }
            }));
            return GifSelectionChangedWait(lvGifThumb, false);
        }
        private void btnEditMode_Click(object sender, RoutedEventArgs e)
        {
            SetMode(ModeIndex.Edit);
        }
        private void btnPreviewMode_Click(object sender, RoutedEventArgs e)
        {
            SetMode(ModeIndex.Preview);
        }

        /// <summary>
        /// Acts only while frames are loaded and pen or eraser is active. It opens the pen size
        /// dialog at the cursor, using the same DPI scaling as the text menu. The dialog's mode
        /// follows the eraser checkbox, and ContextMenu_Closed stores the chosen size.
        /// </summary>
        private void gdImage_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!(lvFrame.ItemsSource is List<GifImage>))
            {
                return;
            }
            // pen or erase pressed
            if (chkPen.IsChecked == true || chkErase.IsChecked == true)
            {
                Window wnd = Window.GetWindow(this);
                BelteTor.Win32.POINT
            pt = new BelteTor.Win32.POINT();
                BelteTor.Win32.GetCursorPos(out pt);
                // 转换鼠标坐标通过鼠标设置的dpi
                System.Windows.Point
                    pp = new System.Windows.Point(pt.X + 1, pt.Y);
                float dp = System.Drawing.Graphics.FromHwnd(IntPtr.Zero).DpiX;
                pp.X = pp.X * 96.0 / dp;
                pp.Y = pp.Y * 96.0 / dp;
                var type = PenSizeDlg.PenMode.Pen;
                if (chkErase.IsChecked == true)
                {
                    type = PenSizeDlg.PenMode.Eraser;
                }
                PenSizeDlg penSizeDlg = new PenSizeDlg(pp, _penSize, type, 270);
                penSizeDlg.ShowInTaskbar = false;
                penSizeDlg.Owner = _mainWindow;
                penSizeDlg.ContextMenuClosed += ContextMenu_Closed;
                penSizeDlg.Show();
            }
        }
        /// <summary>
        /// Starts a stroke with pen or eraser on the selected frame. It records the start point and
        /// the page-to-cvPen offset, then takes an undo snapshot before any change. The eraser
        /// first flattens text items into the bitmap with SaveText and shows the result, so erasing
        /// also covers text.
        /// </summary>
        private void gdImage_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (chkPen.IsChecked == true || chkErase.IsChecked == true)
                {
                    if (!(lvFrame.SelectedItem is GifImage img))
                    {
                        return;
                    }
                    this._point = e.GetPosition(this);
                    this._leftButtonDonw = true;
                    this._cvPenPos = TranslatePoint(new Point(0, 0), this.cvPen);
                    RecordImageOperate(img);
                    if (chkPen.IsChecked == true)
                    {
                        System.Windows.Resources.StreamResourceInfo info = Application.GetResourceStream(new Uri(Global.ASSEMBLY_RESOURCE("/Images/Lcd/pencil.cur")));
                        this.gdImage.Cursor = new System.Windows.Input.Cursor(info.Stream);
                    }
                    else if (chkErase.IsChecked == true)
                    {

                        SaveText(img);
                        this.ImgPreview.Source = img.ImagePreview;
                        System.Windows.Resources.StreamResourceInfo info = Application.GetResourceStream(new Uri(Global.ASSEMBLY_RESOURCE("/Images/Lcd/eraser.cur")));
                        this.gdImage.Cursor = new System.Windows.Input.Cursor(info.Stream);
                    }
                    else this.gdImage.Cursor = null;
                }
            }
        }

        /// <summary>
        /// Adds one segment per move, from the previous point to the current one, both shifted into
        /// cvPen coordinates. Point is a struct, so cur.Offset leaves the stored _point in page
        /// coordinates for the next move. Round caps join the segments. The eraser cuts a circle of
        /// radius _penSize / 2 (integer division, at least 1) out of the clip, so 1 gives 1 and 7
        /// gives 3.
        /// </summary>
        private void gdImage_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_leftButtonDonw)
            {
                if (!(lvFrame.SelectedItem is GifImage img))
                {
                    return;
                }
                _point.Offset(_cvPenPos.X, _cvPenPos.Y);
                Line line = new Line
                {
                    X1 = _point.X,
                    Y1 = _point.Y
                };
                Point cur = _point = e.GetPosition(this);
                cur.Offset(_cvPenPos.X, _cvPenPos.Y);
                line.X2 = cur.X;
                line.Y2 = cur.Y;
                line.StrokeThickness = _penSize;
                line.StrokeStartLineCap = line.StrokeEndLineCap = PenLineCap.Round;
                if (chkPen.IsChecked == true)
                {
                    line.Stroke = new System.Windows.Media.SolidColorBrush(CurrentColor);
                    img.Lines.Add(line);
                    this.cvPen.Children.Add(line);
                }
                else if (chkErase.IsChecked == true)
                {
                    EllipseGeometry eg = new EllipseGeometry
                    {
                        Center = cur,
                        RadiusX = _penSize / 2 > 0 ? _penSize / 2 : 1,
                        RadiusY = _penSize / 2 > 0 ? _penSize / 2 : 1,
                    };
                    img.ImgGeometry = Geometry.Combine(img.ImgGeometry, eg, GeometryCombineMode.Exclude, null);
                    gdEdit.Clip = img.ImgGeometry;
                }
            }
        }

        /// <summary>
        /// Ends the stroke, restores the cursor and bakes the result into the frame's bitmap: pen
        /// lines through SavePen, eraser holes through SaveErase.
        /// </summary>
        private void gdImage_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_leftButtonDonw)
            {
                _leftButtonDonw = false;
                this.gdImage.Cursor = null;

                GifImage img = lvFrame.SelectedItem as GifImage;
                if (img != null)
                {
                    if (chkPen.IsChecked == true)
                    {
                        SavePen(img);
                    }
                    else if (chkErase.IsChecked == true)
                    {
                        SaveErase(img);
                    }
                }
            }
        }
        /// <summary>
        /// The dialog value is truncated to an int, so 4.8 becomes 4, and saved to the ini right
        /// away.
        /// </summary>
        private void ContextMenu_Closed(double value)
        {
            _penSize = (int)value;
            _ini.SetValue("Pen", "PenSize", _penSize.ToString());
        }
        /// <summary>
        /// Draws ImagePreview at the edit size, adds every stored line with its own brush and
        /// thickness, and rasterizes the result at 96 DPI in Pbgra32. The bitmap becomes the new
        /// ImagePreview, and BigImageToSmall is called on the frame. The lines are then dropped
        /// because they are now part of the image. Sizes are truncated, so 300.6 gives 300 pixels.
        /// </summary>
        public void SavePen(GifImage img)
        {
            double widthDouble = (int)_bigWidth;
            double heightDouble = (int)_bigHeight;
            DrawingVisual dv = new DrawingVisual();
            DrawingContext dc = dv.RenderOpen();
            dc.DrawImage(img.ImagePreview, new System.Windows.Rect(0, 0, widthDouble, heightDouble));
            foreach (Line line in img.Lines)
            {
                System.Windows.Media.Pen pen = new System.Windows.Media.Pen(line.Stroke, line.StrokeThickness);
                PenLineCap lc1 = pen.StartLineCap = pen.EndLineCap = PenLineCap.Round;
                pen.Freeze();
                dc.DrawLine(pen, new System.Windows.Point(line.X1, line.Y1), new System.Windows.Point(line.X2, line.Y2));
            }
            dc.Close();

            RenderTargetBitmap rtb = new RenderTargetBitmap((int)widthDouble, (int)heightDouble, 96, 96, PixelFormats.Pbgra32);
            rtb.Render(dv);
            img.ImagePreview = BitmapFrame.Create(rtb);
            ImgPreview.Source = img.ImagePreview;
            img.BigImageToSmall();
            img.Lines.Clear();
            cvPen.Children.Clear();
        }
        /// <summary>
        /// Draws ImageBackup at full size, then paints ImagePreview only inside the remaining clip
        /// geometry, so erased holes show the backup image. The result replaces ImagePreview,
        /// BigImageToSmall is called, and the geometry and clip are reset for the next stroke.
        /// </summary>
        public void SaveErase(GifImage img)
        {
            double widthDouble = (int)_bigWidth;
            double heightDouble = (int)_bigHeight;
            DrawingVisual dv = new DrawingVisual();
            DrawingContext dc = dv.RenderOpen();
            dc.DrawImage(img.ImageBackup, new System.Windows.Rect(0, 0, widthDouble, heightDouble));
            dc.DrawGeometry(new ImageBrush(img.ImagePreview), null, img.ImgGeometry);
            dc.Close();
            RenderTargetBitmap rtb = new RenderTargetBitmap((int)widthDouble, (int)heightDouble, 96, 96, PixelFormats.Pbgra32);
            rtb.Render(dv);
            img.ImagePreview = BitmapFrame.Create(rtb);
            ImgPreview.Source = img.ImagePreview;
            img.BigImageToSmall();
            img.ResetGeometry();
            gdEdit.Clip = img.ImgGeometry;
        }
        /// <summary>
        /// Rasterizes ImagePreview, then renders each text item with non-empty string content onto
        /// the same bitmap. The items are removed from the frame and the canvas because they are
        /// now pixels. Freezing the new image lets it be used by other threads afterwards.
        /// </summary>
        public void SaveText(GifImage img)
        {
            try
            {
                double widthDouble = (int)_bigWidth;
                double heightDouble = (int)_bigHeight;
                DrawingVisual dv = new DrawingVisual();
                DrawingContext dc = dv.RenderOpen();
                dc.DrawImage(img.ImagePreview, new System.Windows.Rect(0, 0, widthDouble, heightDouble));
                dc.Close();
                RenderTargetBitmap rtb = new RenderTargetBitmap((int)widthDouble, (int)heightDouble, 96, 96, PixelFormats.Pbgra32);
                rtb.Render(dv);
                foreach (CheckBox chk in img.Chkboxs)
                {
                    if (chk.Content is string str && str.CompareTo("") != 0)
                    {
                        Global.DebugString(string.Format("checked={0}, isenabled={1}", chk.IsChecked, chk.IsEnabled));
                        rtb.Render(chk);
                    }
                }
                if (img.Chkboxs.Count != 0)
                {
                    img.Chkboxs.Clear();
                    this.cvText.Children.Clear();
                }
                img.ImagePreview = BitmapFrame.Create(rtb);
                img.ImagePreview.Freeze();
                rtb.Freeze();
                img.BigImageToSmall();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public void SaveAll(GifImage img)
        {
            double widthDouble = (int)_bigWidth;
            double heightDouble = (int)_bigHeight;
            DrawingVisual dv = new DrawingVisual();
            DrawingContext dc = dv.RenderOpen();
            dc.DrawImage(img.ImagePreview, new System.Windows.Rect(0, 0, widthDouble, heightDouble));
            dc.Close();
            RenderTargetBitmap rtb = new RenderTargetBitmap((int)widthDouble, (int)heightDouble, 96, 96, PixelFormats.Pbgra32);
            rtb.Render(dv);
            img.ImagePreview = BitmapFrame.Create(rtb);
            ImgPreview.Source = img.ImagePreview;
        }
        /// <summary>
        /// The new folder is named from the current thumb count in three digits, so three
        /// animations give "003". Because LoadGifFile keeps folder names contiguous, that name is
        /// the next free one. The folder gets one blank frame, 000.bmp, then the list reloads and
        /// the new last entry is selected and loaded.
        /// </summary>
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            int i = _obscGifThumb.Count;
            string wkDir = string.Format("{0:D3}", i);
            string masterDir = string.Format("{0}\\{1}", _gifDirectory, wkDir);
            if (!Directory.Exists(masterDir))
            {
                Directory.CreateDirectory(masterDir);
            }
            GifImage gifImage = new GifImage();
            gifImage.Create(_bigWidth, _bigHeight, _smallWidth, _smallHeight);
            string fileName = string.Format("{0}\\{1:D3}.bmp", masterDir, 0);
            gifImage.Save(fileName, gifImage.ImageBackup);
            LoadGifFile(_gifDirectory);
            SetLvGifThumbSelection(_obscGifThumb.Count - 1);
        }

        /// <summary>
        /// Reads the file's frame count along its first frame dimension, so a still jpg, png or bmp
        /// counts as one frame. If opening fails, the bitmap is disposed and the error shown.
        /// Frames are written as big-size bitmaps into the first free three-digit folder on a
        /// worker. ShowDialog blocks until the worker closes the dialog, so the bitmap is disposed
        /// after the worker has finished with it.
        /// </summary>
        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.RestoreDirectory = true;
            ofd.InitialDirectory = Global.AppDirectory;
            ofd.DefaultExt = "." + "gif";
            ofd.Filter = "Imgage Files" + "|*.gif;*.jpg;*.bmp;*.png";
            if (ofd.ShowDialog() == true)
            {
                System.Drawing.Bitmap animatedGif = null;
                FrameDimension fd;
                int frameCount;
                try
                {
                    animatedGif = new System.Drawing.Bitmap(ofd.FileName);
                    fd = new FrameDimension(animatedGif.FrameDimensionsList[0]);
                    frameCount = animatedGif.GetFrameCount(fd);
                }
                catch (Exception ex)
                {
                    animatedGif?.Dispose();
                    _ = System.Windows.MessageBox.Show(ex.Message);
                    return;
                }
                // A count of 200 or more shows the limit notice and is cut to exactly 200 frames.
                // A count of exactly 200 also shows the notice.
                if (frameCount >= 200)
                {
                    FrameCountOutofLimitNotication(true);

                }
                frameCount = frameCount >= 200 ? 200 : frameCount;
                if (frameCount > 0)
                {
                    int k = 0;
                    string saveDir;
                    // Tries 000, 001, ... and creates the first name that does not exist yet.
                    while (true) //find a empty
                    {
                        string subDir = string.Format("{0:D3}", k);
                        saveDir = string.Format("{0}\\{1}", _gifDirectory, subDir);
                        if (!Directory.Exists(saveDir))
                        {
                            Directory.CreateDirectory(saveDir);
                            break;
                        }
                        else
                        {
                            k++;
                        }
                    }
                    WndWait dlg = new WndWait(_mainWindow, LangLibrary.Language.GetText(LangKey.loading), true);
                    Thread th = new Thread(delegate ()
                    {
                        try
                        {
                            for (int i = 0; i < frameCount; i++)
                            {
                                animatedGif.SelectActiveFrame(fd, i);
                                string outname = string.Format("{0}\\{1:D3}.bmp", saveDir, i);
                                BitmapSource source = GifImage.BitmapToBitmapSource(animatedGif, _bigWidth, _bigHeight, _ratio);
                                GifImage.SaveBitmap(outname, source);
                            }
                            bool ret = LoadGifFile(_gifDirectory);
                            if (ret)
                            {
                                ret = SetLvGifThumbSelectionThread(_obscGifThumb.Count - 1);
                            }
                            if (ret)
                            {
                                Thread.Sleep(100);
                            }
                        }
                        finally
                        {
                            dlg.Dispatcher.Invoke(new Action(delegate ()
                            {
                                dlg.CloseWindow();
                            }));
                        }
                    })
                    {
                        IsBackground = true
                    };
                    th.SetApartmentState(ApartmentState.STA);
                    th.Start();
                    _ = dlg.ShowDialog();
                }
                // Collapses the notice row once the load dialog has closed.
                FrameCountOutofLimitNotication();
                animatedGif.Dispose();
            }
        }
        /// <summary>
        /// Deletes the selected folder and everything in it, then reloads the list, which renumbers
        /// the remaining folders. The same index is selected again, or the last one if it fell off
        /// the end. With 3 animations and index 2 deleted, index 1 is selected. With none left, -1
        /// clears the frames.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            GifThumb thumb = lvGifThumb.SelectedItem as GifThumb;
            if (thumb == null)
            {
                return;
            }
            int i = lvGifThumb.SelectedIndex;
            Directory.Delete(thumb.Dir, true);
            _ = LoadGifFile(_gifDirectory);
            lvGifThumb.ItemsSource = _obscGifThumb;
            if (i >= _obscGifThumb.Count)
            {
                i = _obscGifThumb.Count - 1;
            }
            _ = SetLvGifThumbSelection(i);
        }
        /// <summary>
        /// Inserts a blank frame after the selected one, or after the first when nothing is
        /// selected. A new undo stack is inserted at the same index to keep _imgOptStack aligned.
        /// IDs are renumbered 1..n and the list is rebound so it shows the new order. The thumb is
        /// captured now, so the delayed save writes to the folder selected at click time.
        /// </summary>
        private void btnAddFrame_Click(object sender, RoutedEventArgs e)
        {
            List<GifImage> imgGif = lvFrame.ItemsSource as List<GifImage>;
            if (imgGif == null)
            {
                return;
            }
            int index = lvFrame.SelectedIndex;
            if (index < 0)
            {
                index = 0;
            }
            GifImage gifImage = new GifImage();
            gifImage.Create(_bigWidth, _bigHeight, _smallWidth, _smallHeight);
            imgGif.Insert(index + 1, gifImage);
            _imgOptStack.Insert(index + 1, new ImgOptStack());
            lvFrame.ItemsSource = null;
            int id = 1;
            foreach (GifImage item in imgGif)
            {
                item.ID = id;
                id++;
            }
            lvFrame.ItemsSource = imgGif;
            lvFrame.SelectedItem = gifImage;
            GifThumb thumb = lvGifThumb.SelectedItem as GifThumb;
            Thread th = new Thread(delegate ()
            {
                Thread.Sleep(100);
                Task_SaveGifFile(new object[] { imgGif, thumb });
            });
            th.Start();
        }
        /// <summary>
        /// Like adding a frame, but the new frame is constructed from the selected one and placed
        /// right after it.
        /// </summary>
        private void btnCopyFrame_Click(object sender, RoutedEventArgs e)
        {
            GifImage srcInfo = lvFrame.SelectedItem as GifImage;
            if (srcInfo == null)
            {
                return;
            }
            List<GifImage> imgGif = lvFrame.ItemsSource as List<GifImage>;
            if (imgGif == null)
            {
                return;
            }
            int index = lvFrame.SelectedIndex < 0 ? 0 : lvFrame.SelectedIndex;
            GifImage gifImage = new GifImage(srcInfo);
            imgGif.Insert(index + 1, gifImage);
            _imgOptStack.Insert(index + 1, new ImgOptStack());
            lvFrame.ItemsSource = null;
            int id = 1;
            foreach (GifImage item in imgGif)
            {
                item.ID = id;
                id++;
            }
            lvFrame.ItemsSource = imgGif;
            lvFrame.SelectedItem = gifImage;
            GifThumb thumb = lvGifThumb.SelectedItem as GifThumb;
            Thread th = new Thread(delegate ()
            {
                Thread.Sleep(100);
                Task_SaveGifFile(new object[] { imgGif, thumb });
            });
            th.Start();
        }
        /// <summary>
        /// Removes the frame and the undo stack at the same index, renumbers IDs and selects the
        /// same position, or the new last frame. Delete is disabled once a single frame is left.
        /// </summary>
        private void btnDeleteFrame_Click(object sender, RoutedEventArgs e)
        {
            GifImage imgInfo = lvFrame.SelectedItem as GifImage;
            if (imgInfo == null)
            {
                return;
            }
            List<GifImage> imgGif = lvFrame.ItemsSource as List<GifImage>;
            if (imgGif == null)
            {
                return;
            }
            int index = lvFrame.SelectedIndex;
            imgGif.Remove(imgInfo);
            _imgOptStack.RemoveAt(index);
            lvFrame.ItemsSource = null;
            int id = 1;
            foreach (GifImage item in imgGif)
            {
                item.ID = id;
                id++;
            }
            lvFrame.ItemsSource = imgGif;
            if (index >= imgGif.Count)
            {
                index = imgGif.Count - 1;
            }
            lvFrame.SelectedIndex = index;
            btnDeleteFrame.IsEnabled = imgGif.Count > 1;
        }
        /// <summary>
        /// Pen and eraser exclude each other, and text items are disabled while either one is on.
        /// </summary>
        private void chkPen_Checked(object sender, RoutedEventArgs e)
        {
            chkErase.IsChecked = false;
            GifImage gif = lvFrame.SelectedItem as GifImage;
            if (gif != null)
            {
                foreach (CheckBox chk in gif.Chkboxs)
                {
                    chk.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Unchecking the pen re-enables text items only if the eraser is off. When the eraser's
        /// Checked handler unchecks the pen, the eraser is already on, so the items stay disabled.
        /// </summary>
        private void chkPen_Unchecked(object sender, RoutedEventArgs e)
        {
            GifImage gif = lvFrame.SelectedItem as GifImage;
            if (gif != null)
            {
                foreach (CheckBox chk in gif.Chkboxs)
                {
                    chk.IsEnabled = chkErase.IsChecked == false;
                }
            }
        }

        private void chkErase_Checked(object sender, RoutedEventArgs e)
        {
            chkPen.IsChecked = false;
            GifImage gif = lvFrame.SelectedItem as GifImage;
            if (gif != null)
            {
                foreach (CheckBox chk in gif.Chkboxs)
                {
                    chk.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// The counterpart of chkPen_Unchecked: text items come back only when the pen is off too.
        /// </summary>
        private void chkErase_Unchecked(object sender, RoutedEventArgs e)
        {
            GifImage gif = lvFrame.SelectedItem as GifImage;
            if (gif != null)
            {
                foreach (CheckBox chk in gif.Chkboxs)
                {
                    chk.IsEnabled = chkPen.IsChecked == false;
                }
            }
        }
        /// <summary>
        /// SetImageOperateStack swaps img for the undo result. That state is copied into the list
        /// entry at ID - 1, and the ID is restored, so the frame keeps its place and its undo
        /// stack. The background and preview then show the restored images.
        /// </summary>
        private void btnUndo_Click(object sender, RoutedEventArgs e)
        {
            GifImage img = lvFrame.SelectedItem as GifImage;
            if (img == null) return;
            int id = img.ID;
            SetImageOperateStack(ref img, ImageOperateIndex.Undo);
            List<GifImage> gifImages = lvFrame.ItemsSource as List<GifImage>;
            gifImages[id - 1].Clone(img);
            gifImages[id - 1].ID = id;
            this.imgBg.ImageSource = img.ImageBackup;
            this.ImgPreview.Source = img.ImagePreview;
        }

        /// <summary>
        /// Same as undo but stepping forward. It returns early if the stack yields no frame.
        /// </summary>
        private void btnRedo_Click(object sender, RoutedEventArgs e)
        {
            GifImage img = lvFrame.SelectedItem as GifImage;
            if (img == null) return;
            int id = img.ID;
            SetImageOperateStack(ref img, ImageOperateIndex.Redo);
            if (img == null)
            {
                return;
            }
            List<GifImage> gifImages = lvFrame.ItemsSource as List<GifImage>;
            gifImages[id - 1].Clone(img);
            gifImages[id - 1].ID = id;
            this.imgBg.ImageSource = img.ImageBackup;
            this.ImgPreview.Source = img.ImagePreview;
        }
        /// <summary>
        /// Takes a snapshot of the frame into its own stack before a change and refreshes the undo,
        /// redo and reset buttons. Reset is enabled whenever undo is.
        /// </summary>
        private void RecordImageOperate(GifImage gifImg)
        {
            int index = gifImg.ID - 1;
            // The stacks were sized when the animation was loaded and follow frame inserts and
            // deletes. A frame whose ID - 1 lies past the end gets no undo record.
            if (_imgOptStack == null || index >= _imgOptStack.Count)
            {
                return;
            }
            ImgOptStack tmp = _imgOptStack[index];
            tmp.OperateRecord(gifImg);
            btnUndo.IsEnabled = btnReset.IsEnabled = tmp.UndoEnable;
            btnRedo.IsEnabled = tmp.RedoEnable;
        }
        /// <summary>
        /// img is passed by reference so that Undo and Redo can replace the caller's frame with the
        /// stack's result. Reset clears the history and the text items. None only refreshes the
        /// buttons. The text canvas is always rebuilt from the resulting frame, unless the result
        /// is null.
        /// </summary>
        private void SetImageOperateStack(ref GifImage img, ImageOperateIndex Opt)
        {
            int index = img.ID - 1;
            if (_imgOptStack == null || index >= _imgOptStack.Count)
            {
                return;
            }
            ImgOptStack tmp = _imgOptStack[index];
            switch (Opt)
            {
                case ImageOperateIndex.Undo:
                    img = tmp.Undo(img);
                    btnUndo.IsEnabled = btnReset.IsEnabled = tmp.UndoEnable;
                    btnRedo.IsEnabled = tmp.RedoEnable;
                    break;
                case ImageOperateIndex.Redo:
                    img = tmp.Redo(img);
                    btnUndo.IsEnabled = btnReset.IsEnabled = tmp.UndoEnable;
                    btnRedo.IsEnabled = tmp.RedoEnable;
                    break;
                case ImageOperateIndex.Reset:
                    tmp.Clear();
                    img.Chkboxs.Clear();
                    btnUndo.IsEnabled = btnReset.IsEnabled = false;
                    btnRedo.IsEnabled = tmp.RedoEnable;
                    break;
                default:
                    btnUndo.IsEnabled = btnReset.IsEnabled = tmp.UndoEnable;
                    btnRedo.IsEnabled = tmp.RedoEnable;
                    break;
            }
            this.cvText.Children.Clear();
            if (img != null)
            {
                foreach (CheckBox chk in img.Chkboxs)
                {
                    if (chk != null)
                    {
                        this.cvText.Children.Add(chk);
                    }
                }
            }
        }
        /// <summary>
        /// ResetImage is called on the frame, then BigImageToSmall, and the preview is shown. The
        /// result is saved over NNN.bmp for the selected index, so index 4 writes "004.bmp". The
        /// thumbnail is reloaded from 000.bmp, and the history and text items are cleared.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            GifImage img = lvFrame.SelectedItem as GifImage;
            if (img != null)
            {
                img.ResetImage();
                img.BigImageToSmall();
                this.ImgPreview.Source = img.ImagePreview;
                int frameCount = lvFrame.SelectedIndex;
                GifThumb thumb = lvGifThumb.SelectedItem as GifThumb;
                string fileName = string.Format("{0}\\{1:D3}.bmp", thumb.Dir, frameCount);
                img.Save(fileName, img.ImagePreview);
                fileName = string.Format("{0}\\{1:D3}.bmp", thumb.Dir, 0);
                thumb.ImgThumb = GifThumb.GetBitmapImage(fileName);
                SetImageOperateStack(ref img, ImageOperateIndex.Reset);
            }
        }

        /// <summary>
        /// Rewrites the folder of the animation selected when the save was requested (obj holds
        /// the frames and that thumb), on the UI thread through BeginInvoke. The folder is deleted
        /// and recreated so that files for removed or
        /// shifted frames cannot survive. Frames are saved as 000.bmp, 001.bmp, ... in list order.
        /// </summary>
        private void Task_SaveGifFile(object obj)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(delegate ()
            {

                object[] args = obj as object[];
                List<GifImage> imgGif = args[0] as List<GifImage>;
                GifThumb thumb = args[1] as GifThumb;
                // The selected index is read when the queued save runs, not when it was requested.
                int activeId = lvFrame.SelectedIndex;
                if (thumb != null)
                {
                    if (Directory.Exists(thumb.Dir))
                    {
                        Directory.Delete(thumb.Dir, true);
                    }
                    Directory.CreateDirectory(thumb.Dir);
                    for (int i = 0; i < imgGif.Count; i++)
                    {
                        string file = string.Format("{0}\\{1:D3}.bmp", thumb.Dir, i);
                        // Text items are flattened into each frame before it is written, so saved
                        // files include the text.
                        SaveText(imgGif[i]);
                        // The preview is refreshed only if this frame list is still the one
                        // displayed.
                        if (i == activeId && lvFrame.ItemsSource == imgGif)
                        {
                            ImgPreview.Source = imgGif[i].ImagePreview;
                        }
                        imgGif[i].Save(file, imgGif[i].ImagePreview);
                    }
                    thumb.FrameCount = string.Format("{0}: {1}", LangLibrary.Language.GetText(LangKey.frame_count), imgGif.Count);
                    thumb.ImgThumb = GifThumb.GetBitmapImage(string.Format("{0}\\{1:D3}.bmp", thumb.Dir, 0));
                    // Dropping the player makes the next preview rebuild from the saved frames.
                    if (_gifShow != null)
                    {
                        _gifShow.StopAnimate();
                        _gifShow = null;
                    }
                    SetMode(ModeIndex.Edit);
                }

            }));
        }
        /// <summary>
        /// Unchecks every text item on every frame, then saves the whole animation to its folder
        /// through Task_SaveGifFile after a 500 ms delay on a worker.
        /// </summary>
        private void btnSaveGif_Click(object sender, RoutedEventArgs e)
        {
            List<GifImage> imgGif = lvFrame.ItemsSource as List<GifImage>;
            if (imgGif == null)
            {
                return;
            }

            for (int i = 0; i < imgGif.Count; i++)
            {
                foreach (CheckBox chk in imgGif[i].Chkboxs)
                {
                    chk.IsChecked = false;
                }
            }

            GifThumb thumb = lvGifThumb.SelectedItem as GifThumb;
            Thread th = new Thread(delegate ()
            {
                Thread.Sleep(500);
                Task_SaveGifFile(new object[] { imgGif, thumb });
            });
            th.Start();
        }
        /// <summary>
        /// Encodes the frames into a memory stream with Gif89a, one frame per GifImage taken from
        /// ImageSmall, each with delay value 10. The frame bitmaps are disposed only after the
        /// encoder is disposed. The finished stream is written to the chosen file with
        /// FileMode.Create, which replaces an existing file, and a success message follows.
        /// </summary>
        private void btnExportGif_Click(object sender, RoutedEventArgs e)
        {
            if (!(lvFrame.ItemsSource is List<GifImage> imgGif))
            {
                return;
            }
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Title = LangLibrary.Language.GetText(LangKey.export, "", "Gif");
            sfd.DefaultExt = string.Format(".gif");
            sfd.Filter = string.Format("Profile File|*.gif");
            sfd.InitialDirectory = Global.AppDirectory;

            if (sfd.ShowDialog() == true)
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    List<IDisposable> frameBitmaps = new List<IDisposable>();
                    using (Gif89a gifFile = new Gif89a(stream, FrameOptimization.Default, 0, null))
                    {
                        foreach (GifImage item in imgGif)
                        {
                            var bmp = ImageOperator.BitmapFromSource(item.ImageSmall);
                            frameBitmaps.Add(bmp);
                            GifFrame frame = new GifFrame(bmp, false, 10, ColorQuantizationQuality.Reasonable);
                            gifFile.AddFrame(frame);
                        }
                    }
                    foreach (IDisposable frameBitmap in frameBitmaps)
                    {
                        frameBitmap.Dispose();
                    }
                    using (FileStream fs = new FileStream(sfd.FileName, FileMode.Create, FileAccess.ReadWrite))
                    {
                        stream.WriteTo(fs);
                    }
                }
                MsgBoxDlg msgBox = new MsgBoxDlg(LangLibrary.Language.GetText(LangKey.export_succeed), string.Empty, (int)MsgButton.OK);
                msgBox.Owner = Global.MainWndHadle;
                msgBox.ShowDialog();
            }
        }

        /// <summary>
        /// Raises PropertyChanged only when the text changes. The wait dialogs bind to it by the
        /// name "SaveProgress".
        /// </summary>
        public string SaveProgress
        {
            set
            {
                if (value != _saveProgress)
                {
                    _saveProgress = value;
                    NotifyPropertyChanged("SaveProgress");
                }
            }
            get { return _saveProgress; }
        }
        /// <summary>
        /// Formats the number as a percent text, so 42 becomes "42%".
        /// </summary>
        public void ProcessPercent(int percent)
        {
            this.SaveProgress = string.Format("{0}%", percent);
        }
        /// <summary>
        /// Runs on the WaitForGifSave worker. LCD information is refreshed, frames are packed for
        /// the active slot, and the buffer is written in two steps, prepare then write, with the
        /// write only after the prepare succeeds. Frames past the default table's MaxCount for the
        /// slot are dropped. _isWriteLcd is set for the duration.
        /// </summary>
        public void SaveGifToDevice()
        {
            GetDeviceLcdInformation();
            List<GifImage> imgGif = lvFrame.ItemsSource as List<GifImage>;
            if (imgGif == null)
            {
                return;
            }

            var lcd = fm as BelteTor.IJmLcd;
            _isWriteLcd = true;
            //------------填充要写入设备的帧一批图片数据---------------
            bool step1 = false;
            bool step2 = false;
            // RGB565 uses two bytes per pixel. The per-frame size is rounded up to a multiple of
            // 256. A 160x80 panel gives 25600 bytes, already a multiple. A 100x50 panel gives
            // 10000, with remainder 16, so 10000 + 240 = 10240.
            int rgbSize = lcd.PixWidth * lcd.PixHeight * 2;
            int realWidthCnt = rgbSize % 256;
            int realWidthBuf = (realWidthCnt == 0) ? rgbSize : (rgbSize + (256 - realWidthCnt));
            // The slot number is 1-based for the device, so ActiveId 0 is slot 1.
            int INDEX = CurrentTable.ActiveId + 1;
            // The frame cap comes from the active slot's entry in the default table.
            ushort packFrames = (ushort)((imgGif.Count > lcd.DefaultFlashTable.VideoList[CurrentTable.ActiveId].MaxCount) ? lcd.DefaultFlashTable.VideoList[CurrentTable.ActiveId].MaxCount : imgGif.Count);
            ushort framesReal = CurrentTable.VideoList[CurrentTable.ActiveId].MaxCount;

            uint firstAddr = CurrentTable.VideoList[CurrentTable.ActiveId].Address;
            // The active slot's entry keeps its capacity and flash address and takes the number of
            // frames being written.
            CurrentTable.VideoList[CurrentTable.ActiveId] = new TgUsbHidDevice.VideoParam(packFrames, framesReal, firstAddr);

            byte[] _sendBuff = new byte[realWidthBuf * packFrames];
            byte[] bufFistFrame = new byte[realWidthBuf];
            int pos = 0;
            // Frames are packed back to back at their converted length, and the first frame is
            // also kept on its own for the slot preview.
            for (int i = 0; i < packFrames; i++)
            {
                byte[] lcdFormatData;
                using (var frameBitmap = ImageOperator.BitmapFromSource(imgGif[i].ImageSmall))
                {
                    lcdFormatData = ImageOperator.ConvertFrameToRgb565JmLcd(frameBitmap);
                }
                Buffer.BlockCopy(lcdFormatData, 0, _sendBuff, pos, lcdFormatData.Length);
                pos += lcdFormatData.Length;
                if (i == 0)
                {
                    Buffer.BlockCopy(lcdFormatData, 0, bufFistFrame, 0, lcdFormatData.Length);
                }
            }
            UsbHidDevice.JmUsbHidDevice.LcdInformation lcdInfo = AllLcdAttr.LcdInfors[CurrentTable.ActiveId];
            // The write address comes from the device's start-address list for this slot, or the
            // fallback in GetAddress when the list is shorter.
            int lcdAddr = GetAddress(INDEX - 1);
            DebugEx.DebugString($"lcd编号={INDEX}, Lcd Address= 0x{lcdAddr:X8},写入大小 Size=0x{_sendBuff.Length:X8} EndAddress=0x{lcdAddr + _sendBuff.Length:X8}");
            step1 = BelteTor.JmLcdInterface.WriteLCDPrepare<BelteTor.IJmLcd>(lcd, 1, (byte)INDEX, (ushort)lcd.PixWidth, (ushort)lcd.PixHeight, lcdAddr, (ushort)lcdInfo.LcdSpeed, (byte)(packFrames));

            if (step1)
            {
                step2 = BelteTor.JmLcdInterface.WriteLCDMemory<BelteTor.IJmLcd>(lcd, lcdAddr, _sendBuff, ProcessPercent, 32);
            }
            if (step2)
            {
                // Forcing 100% shows the finished write in the wait dialog.
                SaveProgress = string.Format("100%");
                // After a successful write, the first frame is converted back from RGB565 to BGR24
                // and shown as the slot's preview, on the UI thread.
                Dispatcher.Invoke(new Action(delegate ()
                  {
                      int pixWidth = lcd.PixWidth;
                      int PixHeight = lcd.PixHeight;
                      byte[] bufBgr = ImageOperator.JmRgb565ArrayToBgr24(bufFistFrame, lcd.PixWidth, lcd.PixHeight);
                      ImageOperator.Rgb24ToBitmap(lcd.PixWidth, lcd.PixHeight, bufBgr);
                      _listBmpPreview[INDEX - 1].SetFrameParameter(CurrentTable.VideoList[INDEX - 1].Count, CurrentTable.VideoList[INDEX - 1].MaxCount);
                      _listBmpPreview[INDEX - 1].Img = ImageOperator.ImageBufferToWriteableBitmap(bufBgr, lcd.PixWidth, PixHeight, pixWidth * 3, PixelFormat.Format24bppRgb);
                  }));
            }

            _isWriteLcd = false;
        }

        /// <summary>
        /// Writes each of the device's original animation streams to slots 0, 1, ... in order,
        /// scaled straight to LCD size. A stream with no frames is skipped without using a slot.
        /// Each write reopens the LCD handle on a JmKeyboard, pauses 500 ms before and 1000 ms
        /// after. At the end the first radio is checked, the device is set to slot 1 and progress
        /// is forced to 100%.
        /// </summary>
        public void RestoreGifToDevice()
        {
            GetDeviceLcdInformation();
            var lcd = fm as BelteTor.IJmLcd;
            _isWriteLcd = true;
            //------------填充要写入设备的帧一批图片数据---------------
            bool step1 = false;
            bool step2 = false;
            int rgbSize = lcd.PixWidth * lcd.PixHeight * 2;
            int realWidthCnt = rgbSize % 256;
            int realWidthBuf = (realWidthCnt == 0) ? rgbSize : (rgbSize + (256 - realWidthCnt));
            int INDEX = 0;
            CurrentTable.ActiveId = lcd.DefaultFlashTable.ActiveId;
            CurrentTable.VideoNumb = lcd.DefaultFlashTable.VideoNumb;
            // These three fields make ProcessCallback scale each write's percent into overall
            // progress across all streams.
            _isRestoreGif = true;
            _mutiliGif = lcd.GifOrginalStreams.Count;
            _writeLcdIndex = 0;
            foreach (System.IO.Stream item in lcd.GifOrginalStreams)
            {
                System.Drawing.Bitmap animatedGif = new System.Drawing.Bitmap(item, true);
                FrameDimension fd = new FrameDimension(animatedGif.FrameDimensionsList[0]);
                int framesReal = animatedGif.GetFrameCount(fd);
                if (framesReal <= 0)
                {
                    animatedGif.Dispose();
                    continue;
                }
                List<BitmapSource> imgSourceList = new List<BitmapSource>();
                for (int i = 0; i < framesReal; i++)
                {
                    animatedGif.SelectActiveFrame(fd, i);
                    BitmapSource imgSource = GifImage.BitmapToBitmapSource(animatedGif, _smallWidth, _smallHeight, _ratio);
                    imgSourceList.Add(imgSource);
                }
                animatedGif.Dispose();

                // Frames beyond the default table's capacity for this slot are dropped.
                ushort packFrames = (ushort)((imgSourceList.Count > lcd.DefaultFlashTable.VideoList[INDEX].MaxCount) ? lcd.DefaultFlashTable.VideoList[INDEX].MaxCount : imgSourceList.Count);

                byte[] _sendBuff = new byte[realWidthBuf * packFrames];
                byte[] bufFistFrame = new byte[realWidthBuf];
                int pos = 0;
                for (int i = 0; i < packFrames; i++)
                {
                    byte[] lcdFormatData;
                    using (var frameBitmap = ImageOperator.BitmapFromSource(imgSourceList[i]))
                    {
                        lcdFormatData = ImageOperator.ConvertFrameToRgb565JmLcd(frameBitmap);
                    }
                    Buffer.BlockCopy(lcdFormatData, 0, _sendBuff, pos, lcdFormatData.Length);
                    pos += lcdFormatData.Length;
                    if (i == 0)
                    {
                        Buffer.BlockCopy(lcdFormatData, 0, bufFistFrame, 0, lcdFormatData.Length);
                    }
                }
                if (fm is BelteTor.JmKeyboard)
                {
                    BelteTor.JmKeyboard jm = (BelteTor.JmKeyboard)fm;
                    jm.HidDevice.ReOpen(jm.HidDevice.LCD_Handle, jm.HidDevice.LcdFilePath);
                }
                Thread.Sleep(500);
                UsbHidDevice.JmUsbHidDevice.LcdInformation lcdInfo = AllLcdAttr.LcdInfors[CurrentTable.ActiveId];
                int lcdAddr = GetAddress(INDEX);
                DebugEx.DebugString($"lcd编号={INDEX}, Lcd Address= 0x{lcdAddr:X8},写入大小 Size=0x{_sendBuff.Length:X8} EndAddress=0x{lcdAddr + _sendBuff.Length:X8}");
                step2 = false;
                step1 = BelteTor.JmLcdInterface.WriteLCDPrepare<BelteTor.IJmLcd>(lcd, 1, (byte)(INDEX + 1), (ushort)lcd.PixWidth, (ushort)lcd.PixHeight, lcdAddr, (ushort)lcdInfo.LcdSpeed, (byte)(packFrames));

                if (step1)
                {
                    step2 = BelteTor.JmLcdInterface.WriteLCDMemory<BelteTor.IJmLcd>(lcd, lcdAddr, _sendBuff, ProcessPercent, 32);

                }
                if (step2)
                {
                    Dispatcher.Invoke(new Action(delegate ()
                    {
                        int pixWidth = lcd.PixWidth;
                        int PixHeight = lcd.PixHeight;
                        byte[] bufBgr = ImageOperator.JmRgb565ArrayToBgr24(bufFistFrame, lcd.PixWidth, lcd.PixHeight);
                        _listBmpPreview[INDEX].SetFrameParameter(CurrentTable.VideoList[INDEX].Count, CurrentTable.VideoList[INDEX].MaxCount);
                        _listBmpPreview[INDEX].Img = ImageOperator.ImageBufferToWriteableBitmap(bufBgr, lcd.PixWidth, PixHeight, pixWidth * 3, PixelFormat.Format24bppRgb);
                    }));
                }
                Thread.Sleep(1000);
                INDEX++;
                _writeLcdIndex++;
            }

            // Checks only the first slot button, matching the device being set to slot 1 below.
            Dispatcher.Invoke(new Action(delegate ()
            {

                int i = 0;
                foreach (RadioButton item in wpContent.Children)
                {
                    if (item != null)
                    {
                        item.IsChecked = i == 0;
                        i++;
                    }
                }

                BelteTor.JmLcdInterface.SetLcdIndex<BelteTor.IJmLcd>(lcd, 1);
            }));
            ProcessPercent(100);

            _isRestoreGif = false;
            _isWriteLcd = false;
        }
        /// <summary>
        /// Shows a modal wait dialog bound to SaveProgress while SaveGifToDevice runs on an STA
        /// worker. The dialog closes once SaveGifToDevice returns, whether or not the write
        /// succeeded; DeviceRemove closes it earlier when the keyboard is removed.
        /// </summary>
        public void WaitForGifSave(MainWindow win)
        {
            _waitDlg = new WndWait(win, this, "SaveProgress", true);
            Thread th = new Thread(delegate ()
            {
                this.SaveGifToDevice();
                Dispatcher.Invoke(new Action(delegate ()
                {
                    // DeviceRemove clears _waitDlg once it has closed the dialog itself.
                    if (_waitDlg != null)
                    {
                        _waitDlg.CloseWindow();
                    }
                }));
            })
            {
                IsBackground = true
            };
            th.SetApartmentState(ApartmentState.STA);
            th.Start();
            _ = _waitDlg.ShowDialog();
        }
        /// <summary>
        /// Like WaitForGifSave, but the dialog is a local, so DeviceRemove does not close it.
        /// </summary>
        public void WaitForGifRestore(MainWindow win)
        {
            WndWait dlg = new WndWait(win, this, "SaveProgress", true);
            Thread th = new Thread(delegate ()
            {
                this.RestoreGifToDevice();
                dlg.Dispatcher.Invoke(new Action(delegate ()
                {
                    dlg.CloseWindow();
                }));
            })
            {
                IsBackground = true
            };
            th.SetApartmentState(ApartmentState.STA);
            th.Start();
            _ = dlg.ShowDialog();
        }
        /// <summary>
        /// Nothing happens when the slot table is empty or no frames are loaded.
        /// </summary>
        private void btnSaveToDevice_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentTable.VideoList.Count == 0) return;
            List<GifImage> imgGif = lvFrame.ItemsSource as List<GifImage>;
            if (imgGif == null)
            {
                return;
            }
            // Progress is reset first so the dialog does not start from the previous write's
            // "100%".
            SaveProgress = string.Format("0%");
            WaitForGifSave(_mainWindow);
        }

        public T Clone<T>(T RealObject)
        {
            using (Stream objectStream = new MemoryStream())
            {
                System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                formatter.Serialize(objectStream, RealObject);
                objectStream.Seek(0, SeekOrigin.Begin);
                return (T)formatter.Deserialize(objectStream);
            }
        }
        /// <summary>
        /// Restoring runs only after the user answers Yes in the confirmation box.
        /// </summary>
        private void btnRestore_Click(object sender, RoutedEventArgs e)
        {
            bool? result = new MsgBoxDlg(string.Format("{0}", LangLibrary.Language.GetText(LangKey.restor_imgage)), "", (int)MsgButton.YesNo)
            {
                ShowInTaskbar = false,
                Owner = Global.MainWndHadle
            }.ShowDialog();
            if (result == true)
            {
                SaveProgress = string.Format("0%");
                WaitForGifRestore(_mainWindow);
            }
        }

        private LcdBrightnessParam _lcdBrightParam;
        /// <summary>
        /// When the switch is supported, the switch row is shown and the brightness holder is
        /// created for LcdStatusChanged and the checkbox to fill. Otherwise the row is hidden and
        /// the LCD item grid moves up 90 units into its space.
        /// </summary>
        public void SetLCDSwitchVisibility(bool visibility)
        {
            if (visibility)
            {
                gdLcdSwitch.Visibility = Visibility.Visible;
                var _dl = fm as BelteTor.IJmLcd;
                _lcdBrightParam = new LcdBrightnessParam();
            }
            else
            {
                gdLcdSwitch.Visibility = Visibility.Hidden;
                gdLcdItem.Margin = new Thickness(0, -90, 0, 0);
            }
        }
        /// <summary>
        /// Stores the reported state. Only open == 1 checks the switch.
        /// </summary>
        public void LcdStatusChanged(byte open, byte bright)
        {
            _lcdBrightParam.OpenStatus = open;
            _lcdBrightParam.Bright = bright;
            this.chkbxLcdSwitch.IsChecked = (open == 1);
        }
        /// <summary>
        /// Records the new open state in _lcdBrightParam. This method sends nothing to the device.
        /// </summary>
        private void chkbxLcdSwitch_Click(object sender, RoutedEventArgs e)
        {
            var _dl = fm as BelteTor.IJmLcd;
            if (this.chkbxLcdSwitch.IsChecked.Value)
            {
                _lcdBrightParam.OpenStatus = 1;
            }
            else
            {
                _lcdBrightParam.OpenStatus = 0;
            }
        }

        private bool _isRestoreGif = false;
        private int _writeLcdIndex;                         //解析有几个视频，保存到设备的时候会根据它计算进度数字
        /// <summary>
        /// Divisor for restore progress. RestoreGifToDevice sets it to the stream count. The
        /// initial 0.1 only keeps it non-zero.
        /// </summary>
        private double _mutiliGif = 0.1;
        /// <summary>
        /// During a restore, it turns one write's percent into progress across all streams. With 3
        /// streams, the second one (index 1) at 40% gives (40 + 100) / 3 = 46.67, shown as 46.
        /// Otherwise the percent passes through unchanged.
        /// </summary>
        public void ProcessCallback(int percent)
        {
            if (_isRestoreGif == true)
            {
                int progress = (int)((percent + 100 * _writeLcdIndex) / _mutiliGif);
                ProcessPercent(progress);
            }
            else ProcessPercent(percent);
        }

        /// <summary>
        /// Filled by GetDeviceLcdInformation. CurrentLcdId picks the checked radio on load, and
        /// LcdInfors supplies the LCD speed for writes.
        /// </summary>
        public UsbHidDevice.JmUsbHidDevice.LcdAttr AllLcdAttr;
        /// <summary>
        /// Refreshes AllLcdAttr from the device. It does nothing when fm does not implement IJmLcd.
        /// </summary>
        private void GetDeviceLcdInformation()
        {
            var lcd = fm as BelteTor.IJmLcd;
            if (lcd != null)
            {
                BelteTor.JmLcdInterface.GetLcdInformation<BelteTor.IJmLcd>(lcd, ref AllLcdAttr);
            }
        }

        private UInt32 align_uint32_to_64k(UInt32 value)
        {
            return (value + (65536) - 1) & (~(65536u - 1));
        }
        private int GetAddress(UsbHidDevice.JmUsbHidDevice.LcdAttr lcdAttr, int index, int imageSize)
        {
            UInt32 widthAligmentSize = align_uint32_to_64k((UInt32)imageSize);
            bool flashOrdering = lcdAttr.LcdInfors[0].GifFlashAddress < lcdAttr.LcdInfors[1].GifFlashAddress;//第一个起始地址小于第二个时为真
            int diffFlashOffset = flashOrdering ?
                lcdAttr.LcdInfors[0].GifFlashAddress - lcdAttr.LcdStartAddress :
                lcdAttr.LcdInfors[1].GifFlashAddress - lcdAttr.LcdStartAddress;
            int realSize1 = lcdAttr.LcdInfors[0].Width * lcdAttr.LcdInfors[0].Height * lcdAttr.LcdInfors[0].FrameCount * 2;
            int realSize2 = lcdAttr.LcdInfors[1].Width * lcdAttr.LcdInfors[1].Height * lcdAttr.LcdInfors[1].FrameCount * 2;
            int ret = 0;
            int refVideoSize = diffFlashOffset;
            if (flashOrdering && index == 1) refVideoSize = diffFlashOffset + realSize1;
            else if (flashOrdering == false && index == 2) refVideoSize = diffFlashOffset + realSize2;
            if ((int)widthAligmentSize > refVideoSize)
            {
                if (flashOrdering)
                {
                    ret = (int)align_uint32_to_64k((UInt32)(lcdAttr.LcdInfors[1].GifFlashAddress + realSize2));
                }
                else
                {
                    ret = (int)align_uint32_to_64k((UInt32)(lcdAttr.LcdInfors[0].GifFlashAddress + realSize1));
                }
            }
            else
            {
                ret = lcdAttr.LcdStartAddress;
            }

            if (ret < 0x00900000)
            {
                ret = 0x00900000;
            }
            return ret;
        }
        /// <summary>
        /// Returns the start address at this 0-based index from the device's list. An index past
        /// the end returns the fixed fallback value instead.
        /// </summary>
        private int GetAddress(int index)
        {
            var lcd = CurrentDevice as BelteTor.IJmLcd;
            if (index >= lcd.ImageAddressStartPoints.Count)
            {
                return 0x00900000;
            }
            return (int)lcd.ImageAddressStartPoints[index];
        }
        /// <summary>
        /// Clears the write flag and closes the WaitForGifSave dialog when the keyboard is removed.
        /// </summary>
        public void DeviceRemove()
        {
            _isWriteLcd = false;
            if (_waitDlg != null)
            {
                _waitDlg.CloseWindow();
                _waitDlg = null;
            }
        }

        /// <summary>
        /// With true, row 5 animates from 45 to 100 units to show the frame limit notice. With
        /// false, the row collapses to zero height.
        /// </summary>
        public void FrameCountOutofLimitNotication(bool isAnimation = false)
        {
            if (isAnimation == true)
            {
                AnimationEffect.GridColumnHeightScale(gdMain.RowDefinitions[5], 45.0, 100.0, GridColumnHeightScale_Completed);
            }
            else
            {
                gdMain.RowDefinitions[5].Height = new System.Windows.GridLength(0.0);
            }
        }
        /// <summary>
        /// Unhooks itself from the animation clock, then sets the row height to the animation's
        /// final value as a plain local value.
        /// </summary>
        public void GridColumnHeightScale_Completed(object sender, EventArgs e)
        {
            var g = sender as ClockGroup;
            if (g != null)
            {
                g.Completed -= GridColumnHeightScale_Completed;
                var hs = (GridLengthAnimation)g.Children[0].Timeline;
                var grid = Storyboard.GetTarget(hs) as RowDefinition;
                grid.Height = hs.To;
            }
        }
    }
}
