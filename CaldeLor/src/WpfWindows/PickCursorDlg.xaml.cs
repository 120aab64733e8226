/*
 * Shows the live cursor position in a small panel centred at the top of the primary screen and
 * closes on a particular mouse or keyboard input. On load, the window turns the BelteTor mouse
 * filter on and subscribes to MainWindow's static keyboard and mouse events. Mouse movement
 * refreshes the X and Y values, which reach their labels through property-change notifications.
 * Pressing both tracked mouse buttons together, or a key-down event with usage id 41, sets
 * _isClosing and closes the window. Closing turns the filter off.
 */
using BelteTor;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using static BelteTor.Win32;

namespace CaldeLor.WPFWindows
{
    /// <summary>
    /// PickCursorDlg.xaml 的交互逻辑
    /// </summary>
    public partial class PickCursorDlg : Window, System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Button state is kept as bits across events: bit 1 and bit 4 mark the two tracked buttons
        /// as held.
        /// </summary>
        private MainWindow _mainWindow;
        private int _buttonFlag;
        /// <summary>
        /// Set just before Close so that mouse input arriving afterwards is ignored and does not
        /// call Close again.
        /// </summary>
        private bool _isClosing;

        private int _x;
        private int _y;
        private double _screenWidth;

        public PickCursorDlg(MainWindow mainWindow)
        {
            InitializeComponent();
            InitDialog(mainWindow);
            Loaded += new RoutedEventHandler(PickCursorDlg_Loaded);
            Unloaded += new RoutedEventHandler(PickCursorDlg_Unloaded);
        }

        private void PickCursorDlg_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageChanged();
            ThemeChanged();

            BelteTor.DataSource.SetMouseFileter(true);
            GetCurrentCursor();
            MainWindow.KbdDataArrived += new MainWindow.KbdDataArrivedEvent(KeyboardDataArrived);
            MainWindow.MouseDataArrived += new MainWindow.MouseDataArrivedEvent(MouseDataArrived);
        }
        private void PickCursorDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removing a new delegate works because delegates compare equal when their target and
            // method match, so the handlers added in Loaded are removed.
            MainWindow.KbdDataArrived -= new MainWindow.KbdDataArrivedEvent(KeyboardDataArrived);
            MainWindow.MouseDataArrived -= new MainWindow.MouseDataArrivedEvent(MouseDataArrived);
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Pairs with SetMouseFileter(true) in Loaded, so the filter is active only while the
            // dialog is shown.
            BelteTor.DataSource.SetMouseFileter(false);
        }
        public int X
        {
            get { return _x; }
            set
            {
                // Notifies only on a real change, so a cursor refresh at the same position raises
                // no event.
                if (value != _x)
                {
                    _x = value;
                    NotifyPropertyChanged("X");
                }
            }
        }
        public int Y
        {
            get { return _y; }
            set
            {
                if (value != _y)
                {
                    _y = value;
                    NotifyPropertyChanged("Y");
                }
            }
        }
        public void NotifyPropertyChanged(String propertyName = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        private void InitDialog(MainWindow mainWindow)
        {
            _mainWindow = mainWindow;
            this.Owner = mainWindow;
            this.ShowInTaskbar = false;
            // Left here uses the XAML width. LanguageChanged recentres the window once the final
            // width is set.
            _screenWidth = SystemParameters.PrimaryScreenWidth;//screen width
            this.Top = 0;
            this.Left = (_screenWidth - this.Width) / 2;
            // The coordinate labels bind to this window's X and Y properties.
            this.lbPosX.DataContext = this;
            this.lbPosY.DataContext = this;
        }
        private void LanguageChanged()
        {
            lbTip.Content = Global.CurrentLang.GetString(LangIndex.MSG_PICK_CURSOR);
            this.Width = 770;
            // On a 1920-pixel screen the English width is 920, so Left is (1920 - 920) / 2 = 500.
            if (Global.CurrentLang.LangKey == "EN")
                this.Width = 770 + 150;
            this.Left = (_screenWidth - this.Width) / 2;
            // Draws a trapezoid as wide as the window. At width 920 the path is M0,-2 L20,40
            // L900,40 L920,-2, which narrows by 20 at each lower corner.
            string formatString = string.Format("M0,-2 L20,40 L{0},40 L{1},-2 z", this.Width - 20, this.Width);
            this.pathShape.Data = Geometry.Parse(formatString);
        }
        private void ThemeChanged()
        {
            if (Global.theme.Mode == ThemeIndex.Dark)
            {
                // Alpha 160 makes the panel partly transparent in both themes.
                this.pathShape.Fill = new SolidColorBrush(Color.FromArgb(160, 49, 49, 49));
                this.lbTip.Foreground = this.lbX.Foreground = this.lbPosX.Foreground = this.lbY.Foreground = this.lbPosY.Foreground = new SolidColorBrush(Global.COLOR_THEME);
                this.imgLogo.Source = new BitmapImage(new Uri(Global.ASSEMBLY_PACK + ";component/Images/Logo/LanbeRio_Logo_Yellow.png"));
            }
            else
            {
                this.pathShape.Fill = new SolidColorBrush(Color.FromArgb(160, 254, 254, 254));
                this.lbTip.Foreground = this.lbX.Foreground = this.lbPosX.Foreground = this.lbY.Foreground = this.lbPosY.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);
                this.imgLogo.Source = new BitmapImage(new Uri(Global.ASSEMBLY_PACK + ";component/Images/Logo/LanbeRio_Logo.png"));
            }
            this.pathShape.Stroke = new SolidColorBrush(Global.COLOR_THEME);
        }
        public IntPtr MouseDataArrived(BelteTor.MOUSE_INPUT_DATA data)
        {
            this.ParseMouseData(data);
            return IntPtr.Zero;
        }
        private void ParseMouseData(BelteTor.MOUSE_INPUT_DATA mouseData)
        {
            if (this._isClosing)
                return;
            int lastX = mouseData.LastX;
            int lastY = mouseData.LastY;
            // Any movement refreshes the coordinates and returns, so button flags that arrive in
            // the same event as movement are not examined.
            if (lastX != 0 || lastY != 0)
            {
                GetCurrentCursor();
                return;
            }
            // Flag 1 sets held bit 1 and flag 2 clears it. Flags 4 and 8 do the same for bit 4.
            // The down flag is checked first.
            if ((mouseData.ButtonFlags & 1) != 0)
                this._buttonFlag |= 1;
            else if ((mouseData.ButtonFlags & 2) != 0)
                this._buttonFlag &= -2;
            if ((mouseData.ButtonFlags & 4) != 0)
                this._buttonFlag |= 4;
            else if ((mouseData.ButtonFlags & 8) != 0)
                this._buttonFlag &= -5;
            // Closes only when both bits are held. For example, _buttonFlag 5 closes the window,
            // while 1 or 4 returns.
            if ((this._buttonFlag & 1 | (this._buttonFlag & 4)) != 5)
                return;
            this._isClosing = true;
            this.Close();
        }
        public IntPtr KeyboardDataArrived(int vk, int usageId, ushort flags)
        {
            this.ParseKeyboardData(vk, usageId, flags);
            return IntPtr.Zero;
        }
        private void ParseKeyboardData(int correctedVKey, int usageId, ushort flags)
        {
            // Ignores virtual keys 0 and 255, events with flag bit 1 set, and any usage id other
            // than 41.
            if ((correctedVKey == (int)byte.MaxValue || correctedVKey == 0) || ((int)flags & 1) == 1 || usageId != 41)
                return;
            this._isClosing = true;
            this.Close();
        }
        private void GetCurrentCursor()
        {
            // Reads the screen position with GetCursorPos, independent of the raw deltas, and
            // routes it through the notifying setters.
            Win32.POINT point = new Win32.POINT();
            Win32.GetCursorPos(out point);
            X = point.X;
            Y = point.Y;
        }
    }
}
