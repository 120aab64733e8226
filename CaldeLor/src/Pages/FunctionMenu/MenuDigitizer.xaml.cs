/*
 * Lets the user give the current mouse button a fixed screen point, either typed into the X and Y
 * boxes or picked with a full-screen picker, and shows that point as a small dot in a
 * 150-unit-wide preview of the primary screen. X and Y hold screen-pixel coordinates, and their
 * setters redraw the dot and decide whether Save is enabled. ReLoad copies the device's current
 * button into buttonParamBackup and derives X and Y from it; Save and Cancel both rely on that
 * copy. Save scales the point to a 1920 × 1200 grid, packs it into five data bytes and sends it to
 * the device, keeping the prior setting in the backup so Cancel can restore it.
 */
using BelteTor;
using LangLibrary;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Animation;
using UiLibrary;
using ComboBox = System.Windows.Controls.ComboBox;
using TextBox = System.Windows.Controls.TextBox;

namespace CaldeLor.Pages.FunctionMenu
{
    /// <summary>
    /// MenuDigitizer.xaml 的交互逻辑
    /// </summary>
    public partial class MenuDigitizer : MenuBase
    {
        /// <summary>
        /// Primary-screen size in pixels, read once in InitPage; it caps X and Y and scales them to
        /// and from the device grid.
        /// </summary>
        double _screenWidth;
        double _screenHeight;

        /// <summary>
        /// 物理分辨率
        /// </summary>
        const double PHYSICAL_WIDTH = 1920;
        /// <summary>
        /// Save maps screen pixels onto this fixed 1920 × 1200 grid and ReLoad and Cancel map back,
        /// so the stored bytes are in grid units, not screen pixels.
        /// </summary>
        const double PHYSICAL_HEIGHT = 1200;

        /// <summary>
        /// 实际显示窗口和器械分辨率的比率，
        /// </summary>
        double _rate;

        private int _x;
        /// <summary>
        /// 鼠标位置横坐标绝对位置
        /// </summary>
        public int X
        {
            get
            {
                return _x;
            }
            set
            {
                if (_x != value)
                {
                    // A value above the screen width is stored as the width. The clamp runs after
                    // the change test, so with width 1920, setting 5000 stores 1920 and notifies
                    // even when _x was already 1920.
                    _x = value > _screenWidth ? (int)_screenWidth : value;
                    NotifyPropertyChanged("X");
                }
                // Runs on every set, even when the value is unchanged, so assigning the same X
                // again still redraws the dot and re-evaluates Save.
                SetPointPosistion(_x, Y);
            }
        }
        private int _y;
        /// <summary>
        /// 鼠标位置纵坐标绝对位置
        /// </summary>
        public int Y
        {
            get
            {
                return _y;
            }
            set
            {
                if (_y != value)
                {
                    // Capped at the screen height the same way X is capped at the width.
                    _y = value > _screenHeight ? (int)_screenHeight : value;
                    NotifyPropertyChanged("Y");
                }
                SetPointPosistion(X, _y);
            }
        }

        /// <summary>
        /// 上下文构造方法
        /// </summary>
        /// <param name="mainWindow"></param>
        /// <param name="device"></param>
        public MenuDigitizer(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            InitParam(mainWindow, device);
            // InitPage uses the named controls created by InitializeComponent, so it must come
            // after it.
            InitPage();
            // Language, theme, combo box and input-box events are wired on Loaded; Unloaded
            // removes the global ones so a detached page stops reacting to them.
            this.Loaded += MenuDigitizer_Loaded;
            this.Unloaded += MenuDigitizer_Unloaded;
        }

        /// <summary>
        /// 页面载入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuDigitizer_Loaded(object sender, RoutedEventArgs e)
        {
            // Applied once on load so the page shows the current language and theme before any
            // change event arrives.
            LanguageChanged();
            ThemeChanged();

            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;

            cmbbMode.SelectionChanged += CmbbMode_SelectionChanged;
            tbX.InputFinshed += TbX_InputFinshed;
            tbY.InputFinshed += TbY_InputFinshed;
        }
        /// <summary>
        /// 页面卸载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuDigitizer_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;
            cmbbMode.SelectionChanged -= CmbbMode_SelectionChanged;
        }

        /// <summary>
        /// 界面初始化
        /// </summary>
        private void InitPage()
        {
            _screenWidth = Screen.PrimaryScreen.Bounds.Width; //屏幕实际分辨率
            _screenHeight = Screen.PrimaryScreen.Bounds.Height;

            // With a zero width _rate stays at its default of 0 and the preview keeps its XAML
            // size, so there is no division by zero.
            if (_screenWidth != 0)
            {
                // The preview is always 150 units wide and keeps the screen's aspect: 1920 × 1080
                // gives _rate 0.078125 and a height of 84.375.
                _rate = 150 / _screenWidth;
                bdShow.Width = 150;
                bdShow.Height = _screenHeight * _rate;
            }
            //数据绑定
            tbX.DataContext = this;
            // Both boxes bind Text to X and Y of this page, so committed input goes through the
            // capping setters.
            tbY.DataContext = this;

            pathPoint.Fill = new SolidColorBrush(Global.COLOR_THEME);

            // Starts in typed-input mode to match combo index 0.
            ModeChanged(0);
        }

        /// <summary>
        /// 语言切换
        /// </summary>
        private void LanguageChanged()
        {
            List<string> cmb = new List<string>() 
            { 
                LangLibrary.Language.GetText(LangKey.Configuration), //"配置" 
                LangLibrary.Language.GetText(LangKey.Macro)//"宏拖拽"
            };

            // Replacing ItemsSource clears the selection, so the index is saved first and
            // restored; on the first call it is -1 and becomes 0.
            int i = cmbbMode.SelectedIndex;
            cmbbMode.ItemsSource = cmb;
            cmbbMode.SelectedIndex = i >= 0 ? i : 0;
        }

        /// <summary>
        /// 主题切换
        /// </summary>
        private void ThemeChanged()
        {
            if (Global.theme.Mode == ThemeColorIndex.Dark)
            {
                cmbbMode.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(49, 49, 49));
                lbX.Foreground = lbY.Foreground = cmbbMode.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                btnPosition.Background = btnSave.Background = btnCancel.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(67, 67, 67));
                btnPosition.Foreground = btnSave.Foreground = btnCancel.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
            }
            else
            {
                cmbbMode.Background = new SolidColorBrush(Global.COLOR_WHITE);
                lbX.Foreground = lbY.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                cmbbMode.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(49, 49, 49));
                btnPosition.Background = btnSave.Background = btnCancel.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(176, 176, 176));
                btnPosition.Foreground = btnSave.Foreground = btnCancel.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
            }
        }

        /// <summary>
        /// 模式选择SelectonChanged事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CmbbMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cmbb = sender as ComboBox;
            // SelectedIndex is -1 while ItemsSource is being replaced in LanguageChanged; that
            // case is ignored.
            if (cmbb != null && cmbb.SelectedIndex >= 0)
            {
                ModeChanged(cmbb.SelectedIndex);
            }
        }
        /// <summary>
        /// 模式更改函数 0: 配置； 1： 宏拖拽
        /// </summary>
        /// <param name="sel"></param>
        private void ModeChanged(int sel)
        {
            // Index 0 lets the user type X and Y; index 1 locks the boxes and shows the pick
            // button, so the point can then only come from the picker.
            if (sel == 0) //配置
            {
                btnPosition.Visibility=Visibility.Hidden;
                tbX.IsReadOnly = false;
                tbY.IsReadOnly = false;
            }
            else //宏拖拽
            {
                btnPosition.Visibility = Visibility.Visible;
                tbX.IsReadOnly = true;
                tbY.IsReadOnly = true;
            }
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // param inherits every field of the previous backup that is not set below; the backup
            // is refreshed with the device's current button only after that copy, so its old
            // content is not lost.
            var param = new KeyButtonParamBase(_currentDevice);
            param.Copy(buttonParamBackup);
            buttonParamBackup.Copy(_currentDevice.CurrentButton);

            // Byte 0 stays zero; bytes 1–2 and 3–4 hold x and y as big-endian 16-bit values.
            param.Data = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00 };
            // E.g. on a 1920 × 1080 screen, X 960 and Y 540 give x 960 and y 600, stored as 0x03
            // 0xC0 and 0x02 0x58.
            int x = (int)(X * (PHYSICAL_WIDTH / _screenWidth));
            int y = (int)(Y * (PHYSICAL_HEIGHT / _screenHeight));
            param.Data[1] = (byte)((x & 0xFF00) >> 8);
            param.Data[2] = (byte)(x & 0x00FF);
            param.Data[3] = (byte)((y & 0xFF00) >> 8);
            param.Data[4] = (byte)(y & 0x00FF);
            param.FunctionId = (byte)FunctionIndex.Digitizer;
            param.IsCustom = true;
            // On success the new and previous settings are reported and only Cancel stays enabled;
            // on failure the buttons stay as they were.
            if (_currentDevice.SetKeyButtonFunction(param, false))
            {
                KeyButtonFunctionChanged(param, buttonParamBackup);
                btnSave.IsEnabled = false;
                btnCancel.IsEnabled = true;
            }
        }
        /// <summary>
        /// 取消配置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // param snapshots the device's current button before the backup is written back, so
            // the change report gets the setting being replaced.
            var param = new KeyButtonParamBase(_currentDevice);
            param.Copy(_currentDevice.CurrentButton);
            if (_currentDevice.SetKeyButtonFunction(buttonParamBackup, false))
            {
                KeyButtonFunctionChanged(buttonParamBackup, param);
                btnSave.IsEnabled = true;
                btnCancel.IsEnabled = false;
                // Only a backup that is itself a screen point is decoded back into X and Y,
                // reversing Save's scaling: y 600 on a 1080-high screen gives 540.
                if (buttonParamBackup.FunctionId == (byte)FunctionIndex.Digitizer)
                {
                    X = (int)(((buttonParamBackup.Data[1] << 8) | buttonParamBackup.Data[2]) * (_screenWidth / PHYSICAL_WIDTH));
                    Y = (int)(((buttonParamBackup.Data[3] << 8) | buttonParamBackup.Data[4]) * (_screenHeight / PHYSICAL_HEIGHT));
                }
            }
        }

        /// <summary>
        /// 重新加载
        /// </summary>
        public override void ReLoad()
        {
            // Without a current button nothing is loaded and only Cancel is disabled.
            if (_currentDevice.CurrentButton != null)
            {
                buttonParamBackup = new KeyButtonParamBase(_currentDevice);
                buttonParamBackup.Copy(_currentDevice.CurrentButton);

                if (_currentDevice.CurrentButton.FunctionId == (byte)FunctionIndex.Digitizer)
                {
                    // Same big-endian decoding as Cancel: bytes 0x03 0xC0 give 960.
                    int x = (_currentDevice.CurrentButton.Data[1] << 8) | _currentDevice.CurrentButton.Data[2];
                    int y = (_currentDevice.CurrentButton.Data[3] << 8) | _currentDevice.CurrentButton.Data[4];

                    X = (int)(x * (_screenWidth / PHYSICAL_WIDTH));
                    Y = (int)(y * (_screenHeight / PHYSICAL_HEIGHT));
                }
                else
                {
                    // A button holding any other function starts at the screen centre, e.g. 960,
                    // 540 on 1920 × 1080.
                    X = (int)(_screenWidth / 2);
                    Y = (int)(_screenHeight / 2);
                }
            }
            btnCancel.IsEnabled = false;
        }

        /// <summary>
        /// 屏幕实际分辨率和界面显示的分辨率不同需要调整位置
        /// </summary>
        /// <param name="pos"></param> 当前坐标
        /// <param name="h"></param>转化界面最大参数
        /// <param name="l"></param>转化界面最小参数
        /// <param name="trueH"></param>真是参数
        /// <param name="tureL"></param>真是参数
        private void PositionAdjust(ref int pos, double h, double l, double trueH, double tureL)
        {
            //将真实分辨率坐标化为0 ~ 1
            double df = pos / (trueH - tureL);
            //将0~1参数转化界面参数 并 转化为整数 
            pos = (int)(df * (h - l) + l);
        }
        /// <summary>
        /// 根据器械所在真实位置设置光标圆心位置
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        private void SetPointPosistion(double x, double y)
        {
            // The point is scaled by _rate, then PositionAdjust maps 0…preview width onto
            // 0…width−2 to keep the dot inside the border: on a 1920-wide screen x 960 gives 75,
            // then 75/150 × 148 = 74.
            int ix = (int)(x * _rate);

            //检查是否超过显示的矩形范围
            PositionAdjust(ref ix, bdShow.Width - 2, 0, bdShow.Width, 0);

            int iy = (int)(y * _rate);
            // Vertically the range is squeezed to 3…height−6: on 1080 lines y 540 gives 42, then
            // 42/84.375 × 75.375 + 3 ≈ 40.5, truncated to 40.
            PositionAdjust(ref iy, bdShow.Height - 6, 3, bdShow.Height, 0);


            int sweep = (x > _screenWidth / 2) ? 0 : 1; //0为逆时针，1为顺时针
            // A large arc of radius 4 between two points one unit apart draws a near-full circle;
            // the sweep chosen above picks which side of (ix, iy) it lies on, switching at
            // mid-screen.
            string str = string.Format("M {0},{1} A 4,4 0 1 {3} {0},{2} Z", ix, iy, iy + 1, sweep);
            pathPoint.Data = Geometry.Parse(str);

            // When the backup already holds a screen point, Save is enabled only if the passed x
            // or y differs from the values decoded from the backup's bytes and scaled to screen
            // pixels; any other prior function always enables Save.
            if (buttonParamBackup.FunctionId == (byte)FunctionIndex.Digitizer)
            {
                btnSave.IsEnabled = (x != (int)(((buttonParamBackup.Data[1] << 8) | buttonParamBackup.Data[2]) * (_screenWidth / PHYSICAL_WIDTH))) || (y != (int)(((buttonParamBackup.Data[3] << 8) | buttonParamBackup.Data[4]) * (_screenHeight / PHYSICAL_HEIGHT)));
            }
            else
            {
                btnSave.IsEnabled = true;
            }
        }

        private void tbX_LostFocus(object sender, RoutedEventArgs e)
        {
            var tb = sender as TextBox;
            // An emptied box cannot convert to int, so the binding leaves X unchanged; refilling
            // the text from X keeps box and value in step.
            if (tb.Text.Length == 0)
            {
                tb.Text = string.Format("{0}", X);
            }
        }

        private void tbY_LostFocus(object sender, RoutedEventArgs e)
        {
            var tb = sender as TextBox;
            if (tb.Text.Length == 0)
            {
                tb.Text = string.Format("{0}", Y);
            }
        }

        private void TbX_InputFinshed(object sender, RoutedEventArgs e)
        {
            // Moving focus away makes the box lose focus, which commits its text to X through the
            // binding.
            cmbbMode.Focus();
        }
        private void TbY_InputFinshed(object sender, RoutedEventArgs e)
        {
            // Same commit for Y.
            cmbbMode.Focus();
        }

        /// <summary>
        /// Hides the main window with a 250 ms animation, opens the picker and, once it closes,
        /// takes its X and Y through the setters, which cap, redraw and update Save.
        /// </summary>
        private void btnPosition_Click(object sender, RoutedEventArgs e)
        {
            //关闭页面窗口
            AnimationEffect.ScaleEasingAnimationShow(_mainWindow, 0.5, 0.5, 1, 0, 5, new TimeSpan(0, 0, 0, 0, 250), CloseWindowScaleAnimation_Completed);

            //显示位置拾取窗口
            Dialogs.WndPickCursor wnd = new Dialogs.WndPickCursor(_mainWindow);
            // ShowDialog blocks until the picker closes, so the lines below read the final picked
            // position.
            wnd.ShowDialog();

            X = wnd.X;
            Y = wnd.Y;

            //主界面动画
            _mainWindow.Visibility = Visibility.Visible;
            // Topmost brings the window back in front after the picker; the second animation's
            // completion handler clears it again.
            _mainWindow.Topmost = true;

            AnimationEffect.ScaleEasingAnimationShow(_mainWindow, 0.5, 0.5, 0, 1, 5, new TimeSpan(0, 0, 0, 0, 250), ShowWindowScaleAnimation_Completed);
        }

        private void CloseWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            // Runs when the first animation finishes, so the window is hidden only after it has
            // animated out.
            _mainWindow.Visibility = Visibility.Hidden;
        }
        private void ShowWindowScaleAnimation_Completed(object sender, EventArgs e)
        {
            _mainWindow.Topmost = false;
        }
    }
}
