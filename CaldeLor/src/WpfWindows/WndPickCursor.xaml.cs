/*
 * Shows a window at the top of the primary screen that displays the live cursor position while a
 * point is picked. While it is loaded, it listens to the main window's raw keyboard and mouse
 * events and turns the data source's mouse filter on; OnClosing turns the filter off again. Mouse
 * packets that carry movement re-read the system cursor into X and Y, and their change
 * notifications update the two bound labels. Holding the left and right buttons together, or
 * pressing Esc, closes the window.
 */
namespace CaldeLor.WPFWindows
{
    using BelteTor;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.ComponentModel;
    using Microsoft.VisualBasic;
    using System;
    using UiLibrary;

    /// <summary>
    /// Interaction logic for WndPickCursor.xaml
    /// </summary>
    public partial class WndPickCursor : NotifyWindow
    {
        /// <summary>
        /// Holds the button bits set by ParseMouseData; the window closes only when both bits are
        /// set at the same time.
        /// </summary>
        private int _buttonFlag = 0;
        /// <summary>
        /// Set just before Close, so mouse packets that arrive while the window shuts down are
        /// ignored.
        /// </summary>
        private bool _isClosing = false;
        private int _x = 0;
        private int _y = 0;
        private double _screenWidth = 0;

        public WndPickCursor(MainWindow mainWindow)
        {
            this.InitializeComponent();

            this.InitDialog(mainWindow);
            this.Loaded += PickCursorDlg_Loaded;
            this.Unloaded += PickCursorDlg_Unloaded;
        }

        private void PickCursorDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // The mouse filter is turned on before the handlers subscribe, and OnClosing turns it
            // off.
            DataSource.SetMouseFileter(true);
            this.GetCurrentCursor();

            MainWindow.KbdDataArrived += new MainWindow.KbdDataArrivedEvent(this.KeyboardDataArrived);
            MainWindow.MouseDataArrived += new MainWindow.MouseDataArrivedEvent(this.MouseDataArrived);
        }

        private void PickCursorDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            // A new delegate over the same method and target compares equal, so these lines remove
            // the handlers added in Loaded.
            MainWindow.KbdDataArrived -= new MainWindow.KbdDataArrivedEvent(this.KeyboardDataArrived);
            MainWindow.MouseDataArrived -= new MainWindow.MouseDataArrivedEvent(this.MouseDataArrived);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            DataSource.SetMouseFileter(false);
        }

        public int X
        {
            get => _x;
            set
            {
                // Notifies only on a real change, so repeated packets at the same spot do not
                // refresh the label.
                if (value != _x)
                {
                    _x = value;
                    NotifyPropertyChanged("X");
                }
            }
        }

        public int Y
        {
            get => _y;
            set
            {
                if (value != _y)
                {
                    _y = value;
                    NotifyPropertyChanged("Y");
                }
            }
        }

        private void InitDialog(MainWindow mainWindow)
        {
            this.Owner = mainWindow;
            this.ShowInTaskbar = false;

            // Width is set before Left and the path are computed so both match the final width.
            this.Width = (LangLibrary.Language.LangId == LangLibrary.LanguageIndex.Chinese) ? 920 : 770;
            _screenWidth = SystemParameters.PrimaryScreenWidth;
            this.Top = 0;
            // Centers the window across the screen: with a 1920-pixel screen and a width of 770,
            // Left is (1920 - 770) / 2 = 575.
            this.Left = (_screenWidth - this.Width) / 2;

            this.lbPosX.DataContext = this;
            this.lbPosY.DataContext = this;

            // Outlines a trapezoid. For a width of 770, the top edge runs from 0 to 770 at y = -2
            // and the bottom edge from 20 to 750 at y = 40.
            string data = $"M0,-2 L20,40 L{this.Width - 20},40 L{this.Width},-2 z";
            pathShape.Data = Geometry.Parse(data);
        }

        public IntPtr MouseDataArrived(MOUSE_INPUT_DATA data)
        {
            ParseMouseData(data);
            return IntPtr.Zero;
        }

        /// <summary>
        /// Packets with motion refresh the shown position, and their button flags are read as
        /// well, since one packet can carry both. Bit 0x01 tracks the left button and bit 0x04 the
        /// right.
        /// </summary>
        private void ParseMouseData(MOUSE_INPUT_DATA mouseData)
        {
            if (_isClosing)
            {
                return;
            }

            // LastX and LastY are only tested for being nonzero; the shown position comes from the
            // system cursor instead.
            int xPos = mouseData.LastX;
            int yPos = mouseData.LastY;

            // 有位移数据， 坐标位置
            if (0 != xPos || 0 != yPos)
            {
                this.GetCurrentCursor();
            }

            // 左右键 按下弹起
            if ((mouseData.ButtonFlags & (ushort)MOUSE_EVENTF.LEFT_DOWN) > 0)
            {
                _buttonFlag |= 0x01;
            }
            else if ((mouseData.ButtonFlags & (ushort)MOUSE_EVENTF.LEFT_UP) > 0)
            {
                _buttonFlag &= ~0x01;

            }

            if ((mouseData.ButtonFlags & (ushort)MOUSE_EVENTF.RIGHT_DOWN) > 0)
            {
                _buttonFlag |= 0x04;
            }
            else if ((mouseData.ButtonFlags & (ushort)MOUSE_EVENTF.RIGHT_UP) > 0)
            {
                _buttonFlag &= ~0x04;
            }

            // Masking with 0x05 yields 0x05 only while both buttons are down; the left button
            // alone gives 0x01 and changes nothing.
            if (0x05 == (_buttonFlag & 0x05))
            {
                _isClosing = true;
                this.Close();
            }
        }

        public IntPtr KeyboardDataArrived(int vk, int usageId, ushort flags)
        {
            ParseKeyboardData(vk, usageId, flags);
            return IntPtr.Zero;
        }

        private void ParseKeyboardData(int correctedVKey, int usageId, ushort flags)
        {
            // Virtual-key codes 0 and 255 are dropped before any flag is examined.
            if (correctedVKey == 255 || correctedVKey == 0)
            {
                return;
            }

            // A key counts as pressed when the break flag is clear, so only the Esc press closes
            // the window, not its release.
            bool isKeyDown = ((flags & (ushort)KEYBOARD_EVENTF.FLAGS_BREAK) != (ushort)KEYBOARD_EVENTF.FLAGS_BREAK);

            if (((int)USB_HID_USAGE_KEYBOARD.Esc == usageId) && isKeyDown)
            {
                _isClosing = true;
                this.Close();
            }
        }

        private void GetCurrentCursor()
        {
            Win32.POINT point = new Win32.POINT();
            // Reads absolute screen coordinates, which the X and Y setters pass on to the labels.
            Win32.GetCursorPos(out point);
            this.X = point.X;
            this.Y = point.Y;
        }
    }
}
