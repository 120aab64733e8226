/*
 * Shows a strip at the top centre of the primary screen that displays the cursor position in X and
 * Y. On load it switches DataSource.SetMouseFileter on and subscribes to the static MainWindow
 * keyboard and mouse events; each movement packet re-reads the cursor with GetCursorPos. Holding
 * both mouse buttons or pressing Esc closes the window; closing switches the filter off and
 * unloading unsubscribes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Forms;

using UiLibrary;
using LangLibrary;
using BelteTor;

namespace CaldeLor.Dialogs
{
    public partial class WndPickCursor : NotifyWindow, IComponentConnector
    {
        /// <summary>
        /// Bit 1 records the left button held and bit 4 the right; it persists across packets
        /// because the two presses arrive in separate packets.
        /// </summary>
        private int _buttonFlag = 0;
        /// <summary>
        /// Set before Close so mouse packets still arriving while closing are ignored and Close is
        /// not called again from that path.
        /// </summary>
        private bool _isClosing = false;
        private int _x = 0;
        private int _y = 0;

        private double _screenWidth;

        public WndPickCursor(MainWindow mainWindow)
        {
            InitializeComponent();

            InitDialog(mainWindow);

            this.Loaded += PickCursorDlg_Loaded;
            this.Unloaded += PickCursorDlg_Unloaded;
        }

        private void PickCursorDlg_Loaded(object sender, RoutedEventArgs e)
        {
            DataSource.SetMouseFileter(true);

            GetCurrentCursor();

            MainWindow.KbdDataArrived += KeyboardDataArrived;
            MainWindow.MouseDataArrived += MouseDataArrived;

        }

        private void PickCursorDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            // The events are static, so without this they would keep calling into the closed
            // window.
            MainWindow.KbdDataArrived -= KeyboardDataArrived;
            MainWindow.MouseDataArrived -= MouseDataArrived;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            DataSource.SetMouseFileter(false);
        }

        public int X
        {
            get
            {
                return _x;
            }

            set
            {
                if (value != _x)
                {
                    _x = value;
                    base.NotifyPropertyChanged("X");
                }
            }
        }

        public int Y
        {
            get
            {
                return _y;
            }

            set
            {
                if (value != _y)
                {
                    _y = value;
                    base.NotifyPropertyChanged("Y");
                }
            }
        }

        private void InitDialog(MainWindow mainWindow)
        {
            this.Owner = mainWindow;
            this.ShowInTaskbar = false;

            // Centred horizontally: on a 1920-wide screen a width of 770 gives Left (1920 - 770) /
            // 2 = 575.
            Width = LangLibrary.Language.LangId == LanguageIndex.English ? 920 : 770;
            _screenWidth = SystemParameters.PrimaryScreenWidth;
            double top = 0;
            double left = (_screenWidth - this.Width) / 2;
            this.Top = top;
            this.Left = left;

            lbPosX.DataContext = this;
            lbPosY.DataContext = this;

            // For Width 770 the points are (0,-2), (20,40), (750,40) and (770,-2): a trapezoid
            // whose bottom edge is inset 20 on each side.
            string pathString = string.Format("M0,-2 L20,40 L{0},40 L{1},-2 z", Width - 20, Width);
            pathShape.Data = Geometry.Parse(pathString);
        }

        public IntPtr MouseDataArrived(MOUSE_INPUT_DATA data)
        {
            ParseMouseData(data);
            return IntPtr.Zero;
        }

        private void ParseMouseData(MOUSE_INPUT_DATA mouseData)
        {
            if (_isClosing)
                return;

            //记录下左右两个键按下状态，检测到同时按下则结束输入
            int dX = mouseData.LastX;
            int dY = mouseData.LastY;
            // Any movement only refreshes X and Y and returns, so button bits in a packet that
            // also carries movement are not recorded.
            if (dX != 0 || dY != 0)
            {
                GetCurrentCursor();
                return;
            }

            // With else-if, a packet holding both a press and a release of the same button counts
            // as a press.
            if ((mouseData.ButtonFlags & 1) != 0)         //左键按下
                _buttonFlag |= 1;
            else if ((mouseData.ButtonFlags & 2) != 0)    //左键抬起
                _buttonFlag &= ~1;

            if ((mouseData.ButtonFlags & 4) != 0)         //右键按下
                _buttonFlag |= 4;
            else if ((mouseData.ButtonFlags & 8) != 0)    //右键抬起
                _buttonFlag &= ~4;

            // Left down sets 1, right down then makes 5, and 5 & 5 equals 5, so the window closes;
            // releasing either button first clears its bit.
            if ((_buttonFlag & (1 | 4)) == (1 | 4))      //左键右键同时按下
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
            if (correctedVKey == (int)VKeys.EN_VK_PA1 || correctedVKey == (int)VKeys.EN_VK_NULL)
                return;

            // In raw keyboard flags bit 0x01 marks a key release, so a clear bit means key down.
            bool bkeyDown = !((flags & 0x01) == 0x01);

            //记录按键，只要按下的是Esc就可以结束输入
            if (usageId == (int)SCANCODE.ESC && bkeyDown)
            {
                _isClosing = true;
                this.Close();
            }
        }

        private void GetCurrentCursor()
        {
            Win32.POINT p = new Win32.POINT();

            Win32.GetCursorPos(out p);
            X = p.X;
            Y = p.Y;
        }
    }
}
