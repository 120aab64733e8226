/*
 * Assigns a DPI function to the device's current button: either a fixed "Snipe" DPI with separate
 * or shared X and Y values, or one of four level-stepping actions. ReLoad decodes the button's
 * function and data bytes into the _init* baseline and the combo box. The combo box, text boxes
 * and sliders then edit DpiX and DpiY, and Save is re-enabled whenever the edit differs from that
 * baseline. Save encodes the selection into a five-byte ButtonParam and writes it with
 * SetKeyButtonFunction, keeping the prior button and baseline so Cancel can write them back.
 * Loaded applies the device's sensor limits and subscribes to language and theme events, which
 * rebuild labels, combo items and the level list; Unloaded unsubscribes.
 */
using BelteTor;
using LangLibrary;
using System.Windows.Controls;

namespace CaldeLor.Pages.FunctionMenu
{
    /// <summary>
    /// MenuDpiWelveren.xaml 的交互逻辑
    /// </summary>
    public partial class MenuDpiWelveren : MenuDpi
    {
        /// <summary>
        /// Member order matters: each value is cast to and from cmbbDpi.SelectedIndex, and
        /// SetCommboboxItem adds the combo items in this same order, so Snipe is index 0 and
        /// DpiDown is index 4.
        /// </summary>
        private enum DpiSelectedMode
        {
            Snipe,
            DpiCycleUp,
            DpiCycleDown,
            DpiUp,
            DpiDown,
        }

        /// <summary>
        /// Dpi設定下限
        /// </summary>
        private const double MIN_DPI = 200;

        /// <summary>
        /// Dpi設定上限
        /// </summary>
        private double MAX_DPI = 18000;

        /// <summary>
        /// 間隔值
        /// </summary>
        private int DPI_INTERVAL = 50;

        /// <summary>
        /// X,Y軸模式(true: X,Y軸, false: 同步)
        /// </summary>
        private bool _isXY;

        /// <summary>
        /// 是否啟用超頻
        /// </summary>
        private bool _isEnableSnip = true;

        /// <summary>
        /// 載入按鍵初始dpi
        /// </summary>
        private double _initDpi = 0;

        /// <summary>
        /// 載入按鍵初始dpi-Y
        /// </summary>
        private double _initDpiY = 0;

        /// <summary>
        /// 載入按鍵初始模式
        /// </summary>
        private DpiSelectedMode _initDpiMode = DpiSelectedMode.Snipe;

        /// <summary>
        /// The loaded mode and DPI values in effect when Save took the backup; Cancel restores
        /// them with the backup.
        /// </summary>
        private DpiSelectedMode _backupDpiMode = DpiSelectedMode.Snipe;
        /// <summary>
        /// These hold the _initDpi and _initDpiY values from before the last successful Save; both
        /// are 0 when the backed-up mode was not Snipe, matching how the baseline is filled.
        /// </summary>
        private double _backupDpi = 0;
        private double _backupDpiY = 0;

        /// <summary>
        /// 是否為滾輪
        /// </summary>
        private bool _isWheel;

        /// <summary>
        /// 是否為手勢鍵
        /// </summary>
        private bool _isGustureKey;

        /// <summary>
        /// 是否按下SliderDpi按鈕
        /// </summary>
        private bool _sliderDpiMouseDown = false;

        /// <summary>
        /// 是否按下SliderDpiY按鈕
        /// </summary>
        private bool _sliderDpiMouseDownY = false;

        /// <summary>
        /// DPI-X
        /// </summary>
        private int _dpiX = 0;
        /// <summary>
        /// Holds the X value, or the shared value when _isXY is off. The setter raises
        /// NotifyPropertyChanged on every assignment, including one that repeats the current value;
        /// tbDpi and sliderDpi get this page as DataContext in InitPage.
        /// </summary>
        public int DpiX
        {
            get
            {
                return _dpiX;
            }
            set
            {
                _dpiX = value;
                NotifyPropertyChanged("DpiX");
            }
        }

        /// <summary>
        /// DPI-Y
        /// </summary>
        private int _dpiY = 0;
        /// <summary>
        /// Used only when _isXY is set; in shared mode Save writes DpiX into both axis slots and
        /// this value is not stored.
        /// </summary>
        public int DpiY
        {
            get
            {
                return _dpiY;
            }
            set
            {
                _dpiY = value;
                NotifyPropertyChanged("DpiY");
            }
        }

        /// <summary>
        /// InitPage runs here so slider minimums and handlers exist before Loaded. Slider maxima
        /// and device step sizes are applied later in MenuDpi_Loaded, and ReLoad, which fills the
        /// controls from the current button, is public and called separately.
        /// </summary>
        public MenuDpiWelveren(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();

            this.InitParam(mainWindow, device);

            this.InitPage();

            this.MouseDown += MenuDpi_MouseDown;
            this.Loaded += MenuDpi_Loaded;
            this.Unloaded += MenuDpi_Unloaded;
        }


        /// <summary>
        /// 用戶控制項載入完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuDpi_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // A device implementing IDpi supplies its own maximum DPI and step; any other device
            // keeps the field defaults of 18000 and 50.
            var tempDeivce = this._currentDevice as BelteTor.IDpi;
            if (null != tempDeivce)
            {
                this.MAX_DPI = tempDeivce.SensorParam.MaxDpi;
                this.DPI_INTERVAL = tempDeivce.SensorParam.StepDpi;
            }

            // The slider maxima and step sizes are applied here. Minimums were set in
            // InitPage.
            this.sliderDpi.Maximum = MAX_DPI;
            this.sliderDpiY.Maximum = MAX_DPI;
            this.sliderDpi.Interval = this.DPI_INTERVAL;
            this.sliderDpi.SmallChange = this.DPI_INTERVAL;
            this.sliderDpi.LargeChange = this.DPI_INTERVAL;
            this.sliderDpi.TickFrequency = this.DPI_INTERVAL;
            this.sliderDpiY.Interval = this.DPI_INTERVAL;
            this.sliderDpiY.SmallChange = this.DPI_INTERVAL;
            this.sliderDpiY.LargeChange = this.DPI_INTERVAL;
            this.sliderDpiY.TickFrequency = this.DPI_INTERVAL;

            // Both handlers run once now so the page matches the current language and theme, then
            // are subscribed for later changes. LanguageChanged also rereads the XY flag and
            // redraws the DPI levels.
            this.LanguageChanged();
            this.ThemeChanged();
            // Unloaded removes these with new delegates built from the same method and target,
            // which compare equal, so each Loaded and Unloaded pair leaves no subscription behind.
            Global.LanguageChanged += new Global.LanguageSelectChangedEvent(this.LanguageChanged);
            Global.ThemeChanged += new Global.ThemeChangedEvent(this.ThemeChanged);
        }

        /// <summary>
        /// 用戶控制項取消加載
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuDpi_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            Global.LanguageChanged -= new Global.LanguageSelectChangedEvent(this.LanguageChanged);
            Global.ThemeChanged -= new Global.ThemeChangedEvent(this.ThemeChanged);
        }

        /// <summary>
        /// 用戶控制項滑鼠按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuDpi_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Runs only in Snipe mode with snip enabled. A click on the page moves focus to the
            // combo box and clamps both values into [200, MAX_DPI]. Example: DpiX 150 becomes 200,
            // and DpiX 25000 becomes 18000 under the default maximum.
            if (this.cmbbDpi.SelectedIndex == 0 && this._isEnableSnip)
            {
                this.cmbbDpi.Focus();

                if (this.DpiX < MIN_DPI)
                {
                    this.DpiX = 200;
                }
                else if (this.DpiX > this.MAX_DPI)
                {
                    this.DpiX = (int)MAX_DPI;
                }

                if (this.DpiY < MIN_DPI)
                {
                    this.DpiY = 200;
                }
                else if (this.DpiY > this.MAX_DPI)
                {
                    this.DpiY = (int)MAX_DPI;
                }

                // Save is offered when either axis differs from the loaded baseline. DpiX is an
                // int compared with a double field, so 1600 equals an _initDpi of 1600.0.
                this.btnSave.IsEnabled = (this.DpiX != this._initDpi || this.DpiY != this._initDpiY);
            }
        }

        /// <summary>
        /// 初始化Page
        /// </summary>
        private void InitPage()
        {
            // Because the handler is attached here, it also fires when ReLoad or SetCommboboxItem
            // assigns SelectedIndex, not only when the user picks an item.
            this.cmbbDpi.SelectionChanged += CmbbDpi_SelectionChanged;

            // Only the minimum is final here. Interval and step use the default DPI_INTERVAL until
            // MenuDpi_Loaded overwrites them with the device's step.
            this.sliderDpi.Minimum = MIN_DPI;
            this.sliderDpi.Interval = this.DPI_INTERVAL;
            this.sliderDpi.SmallChange = this.DPI_INTERVAL;
            this.sliderDpi.LargeChange = this.DPI_INTERVAL;
            this.sliderDpi.TickFrequency = this.DPI_INTERVAL;
            this.sliderDpi.Tag = 0;
            // The three preview mouse handlers track whether the thumb is held, so a move
            // refreshes Save only during a drag.
            this.sliderDpi.PreviewMouseDown += this.sliderDpi_PreviewMouseDown;
            this.sliderDpi.PreviewMouseUp += this.SliderDpi_PreviewMouseUp;
            this.sliderDpi.PreviewMouseMove += this.SliderDpi_PreviewMouseMove;

            this.sliderDpiY.Minimum = MIN_DPI;
            this.sliderDpiY.Interval = this.DPI_INTERVAL;
            this.sliderDpiY.SmallChange = this.DPI_INTERVAL;
            this.sliderDpiY.LargeChange = this.DPI_INTERVAL;
            this.sliderDpiY.TickFrequency = this.DPI_INTERVAL;
            this.sliderDpiY.Tag = 0;
            this.sliderDpiY.PreviewMouseDown += this.sliderDpiY_PreviewMouseDown;
            this.sliderDpiY.PreviewMouseUp += this.SliderDpiY_PreviewMouseUp;
            this.sliderDpiY.PreviewMouseMove += this.SliderDpiY_PreviewMouseMove;

            // All four controls take this page as DataContext so any bindings they declare resolve
            // against DpiX and DpiY.
            this.tbDpi.DataContext =
                this.tbDpiY.DataContext =
                this.sliderDpi.DataContext =
                this.sliderDpiY.DataContext = this;
        }

        /// <summary>
        /// 語言改變
        /// </summary>
        private void LanguageChanged()
        {
            // The XY flag is reread from the device's ini on every language change, with "0" as
            // the default. A stored 1 selects separate X and Y; any other integer selects a shared
            // value.
            string isADPI = this._currentDevice.Ini.GetValue("DPI", "EnableXY", "0");
            this._isXY = (1 == int.Parse(isADPI));

            // In XY mode the first label gets a "-X" suffix; in shared mode it shows the plain DPI
            // text.
            this.lbItem.Content = this._isXY ? string.Format("{0}-X", LangLibrary.Language.GetText(LangKey.DPI)) : string.Format("{0}", LangLibrary.Language.GetText(LangKey.DPI));
            this.lbItemY.Content = string.Format("{0}-Y", LangLibrary.Language.GetText(LangKey.DPI));

            // Rebuilding the items re-translates the mode names while SetCommboboxItem keeps the
            // selected index.
            this.SetCommboboxItem(this._isEnableSnip);

            // Y visibility here follows the current combo selection.
            this.spDpiY.Visibility = ((DpiSelectedMode.Snipe == (DpiSelectedMode)this.cmbbDpi.SelectedIndex) && this._isXY) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            this.sliderDpiY.Visibility = ((DpiSelectedMode.Snipe == (DpiSelectedMode)this.cmbbDpi.SelectedIndex) && this._isXY) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;

            ProfileBase profile = this._currentDevice.CurrentProfile;
            // The level list comes from the device's current profile, not from this button.
            this.ShowDpiLevel(profile.DpiParam.DpiValueList, profile.DpiParam.LevelCount);
        }

        /// <summary>
        /// 主題顏色改變
        /// </summary>
        private void ThemeChanged()
        {
            // Dark theme uses dark slider and box backgrounds with white text and the theme accent
            // border. Light theme uses white backgrounds, dark text and the secondary-colour
            // border.
            if (UiLibrary.ThemeColorIndex.Dark == Global.theme.Mode)
            {
                System.Windows.Media.Brush color;

                // Both sliders share one brush instance.
                this.sliderDpi.Background = color = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0x31, 0x31, 0x31));
                this.sliderDpiY.Background = color;


                this.tbDpi.Foreground =
                this.tbDpiY.Foreground =
                this.sliderDpi.Foreground =
                this.sliderDpiY.Foreground = color = new System.Windows.Media.SolidColorBrush(Global.COLOR_WHITE);

                this.sliderDpi.BorderBrush =
                this.sliderDpiY.BorderBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_THEME);

                this.tbDpi.Background =
                this.tbDpiY.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0x2b, 0x2b, 0x2b));

            }
            else
            {
                System.Windows.Media.Brush color;
                this.tbDpi.Background =
                this.tbDpiY.Background =
                this.sliderDpi.Background =
                this.sliderDpiY.Background = color = new System.Windows.Media.SolidColorBrush(Global.COLOR_WHITE);


                this.tbDpi.Foreground =
                this.tbDpiY.Foreground =
                this.sliderDpi.Foreground =
                this.sliderDpiY.Foreground = color = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0x31, 0x31, 0x31));

                this.sliderDpi.BorderBrush =
                this.sliderDpiY.BorderBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_SECONDARY);
            }
        }

        /// <summary>
        /// 設定DpiMode的item
        /// </summary>
        private void SetCommboboxItem(bool enableSnip)
        {
            // Assigning a new ItemsSource clears the selection, so the current index is saved
            // first and restored afterwards. With no selection yet (-1), it falls back to 0, which
            // is Snipe.
            int itemIndex = (-1 == this.cmbbDpi.SelectedIndex) ? 0 : this.cmbbDpi.SelectedIndex;

            System.Collections.Generic.List<string> source = new System.Collections.Generic.List<string>();
            // Items are added in DpiSelectedMode order so SelectedIndex can be cast straight to
            // the enum.
            source.Add(LangLibrary.Language.GetText(LangKey.SnipeMode));
            source.Add(LangLibrary.Language.GetText(LangKey.DPICycleUp));
            source.Add(LangLibrary.Language.GetText(LangKey.DPICycleDown));
            source.Add(LangLibrary.Language.GetText(LangKey.DPIUp));
            source.Add(LangLibrary.Language.GetText(LangKey.DPIDown));
            this.cmbbDpi.ItemsSource = source;
            this.cmbbDpi.DataContext = this;
            this.cmbbDpi.SelectedIndex = itemIndex;
        }

        /// <summary>
        /// 設定與超頻有關的控制項
        /// </summary>
        /// <param name="enableSnip"></param>
        private void SetController(bool enableSnip)
        {
            // The Snipe parameter grid and Save are switched together. ReLoad passes false for
            // wheel and gesture keys.
            this.gdSnipParam.IsEnabled = this.btnSave.IsEnabled = enableSnip;
        }

        /// <summary>
        /// Dpi類型選項改變
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CmbbDpi_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // A SelectedIndex of -1 means no selection, as happens when ItemsSource is replaced.
            // That case is ignored, so the previous layout stays until a real index is set.
            int selectedIndex = (sender as ComboBox).SelectedIndex;

            if (-1 != selectedIndex)
            {
                // Snipe shows the value editors and hides the level list, and every other mode
                // does the reverse. The Y editors additionally require _isXY.
                this.spDpi.Visibility = (DpiSelectedMode)selectedIndex == DpiSelectedMode.Snipe ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                this.sliderDpi.Visibility = (DpiSelectedMode)selectedIndex == DpiSelectedMode.Snipe ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                this.gdDpiLevel.Visibility = (DpiSelectedMode)selectedIndex != DpiSelectedMode.Snipe ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;

                this.spDpiY.Visibility = ((DpiSelectedMode)selectedIndex == DpiSelectedMode.Snipe && this._isXY) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                this.sliderDpiY.Visibility = ((DpiSelectedMode)selectedIndex == DpiSelectedMode.Snipe && this._isXY) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;

                if ((DpiSelectedMode)selectedIndex == DpiSelectedMode.Snipe)
                {
                    // An empty box or a zero value is replaced by 500, so switching to Snipe on a
                    // button that had no DPI value starts from a usable default.
                    if ("" == this.tbDpi.Text || 0 == this.DpiX)
                    {
                        this.DpiX = 500;
                    }

                    if (("" == this.tbDpiY.Text || 0 == this.DpiY))
                    {
                        this.DpiY = 500;
                    }

                    // With _isXY the Y value counts toward a change; in shared mode only the mode
                    // and X are compared. Example: loaded Snipe 800/800, now X 800 and Y 1200,
                    // enables Save only in XY mode.
                    if (this._isXY)
                    {
                        this.btnSave.IsEnabled = (this._isEnableSnip && ((int)this._initDpiMode != selectedIndex || this._initDpi != this.DpiX || this._initDpiY != this.DpiY));
                    }
                    else
                    {
                        this.btnSave.IsEnabled = (this._isEnableSnip && ((int)this._initDpiMode != selectedIndex || this._initDpi != this.DpiX));
                    }
                }
                else
                {
                    // Non-Snipe modes carry no values, so Save depends only on the mode differing
                    // from the loaded one and is not gated by _isEnableSnip.
                    this.btnSave.IsEnabled = ((int)this._initDpiMode != selectedIndex);
                }
            }
        }

        /// <summary>
        /// 按鈕事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // buttonParam starts as a copy of the backup taken at ReLoad or the previous Save. The
            // backup is then refreshed from the button's current state, so it holds what Cancel
            // should restore.
            ButtonParam buttonParam = new ButtonParam(this._currentDevice);
            buttonParam.Copy(this.buttonParamBackup);
            this.buttonParamBackup.Copy(this._currentDevice.CurrentButton);
            // The baseline values are backed up with the button so Cancel can also restore the
            // Save comparisons.
            this._backupDpiMode = this._initDpiMode;
            this._backupDpi = this._initDpi;
            this._backupDpiY = this._initDpiY;
            // Five zero bytes are prepared. Non-Snipe functions send all zeros, and Snipe fills
            // only the first four bytes.
            buttonParam.Data = new byte[5] { 0, 0, 0, 0, 0 };

            var dpiSelectedMode = (DpiSelectedMode)this.cmbbDpi.SelectedIndex;
            buttonParam.IsCustom = true;
            switch (dpiSelectedMode)
            {
                case DpiSelectedMode.Snipe:
                    {
                        // Each DPI value is split big-endian into two bytes. Example: DpiX 1600 is
                        // 0x0640, giving Data[0] 0x06 and Data[1] 0x40; ReLoad reverses this with
                        // (Data[0] << 8) | Data[1].
                        buttonParam.Data[0] = (byte)((this.DpiX >> 8) & 0xFF);
                        buttonParam.Data[1] = (byte)(this.DpiX & 0xFF);
                        if (this._isXY)
                        {
                            buttonParam.Data[2] = (byte)((this.DpiY >> 8) & 0xFF);
                            buttonParam.Data[3] = (byte)(this.DpiY & 0xFF);
                        }
                        else
                        {
                            // In shared mode X is written into the Y slots too, so both axis slots
                            // are always filled.
                            buttonParam.Data[2] = (byte)((this.DpiX >> 8) & 0xFF);
                            buttonParam.Data[3] = (byte)(this.DpiX & 0xFF);
                        }
                        buttonParam.Name = LangLibrary.Language.GetText(LangKey.SnipeMode);
                        buttonParam.FunctionId = (byte)FunctionIndex.DPI;
                        break;
                    }
                case DpiSelectedMode.DpiCycleUp:
                    {
                        buttonParam.Name = LangLibrary.Language.GetText(LangKey.DPICycleUp);
                        buttonParam.FunctionId = (byte)FunctionIndex.DPICycleUp;
                        break;
                    }
                case DpiSelectedMode.DpiCycleDown:
                    {
                        buttonParam.Name = LangLibrary.Language.GetText(LangKey.DPICycleDown);
                        buttonParam.FunctionId = (byte)FunctionIndex.DPICycleDown;
                        break;
                    }
                case DpiSelectedMode.DpiUp:
                    {
                        buttonParam.Name = LangLibrary.Language.GetText(LangKey.DPIUp);
                        buttonParam.FunctionId = (byte)FunctionIndex.DPIUp;
                        break;
                    }
                case DpiSelectedMode.DpiDown:
                    {
                        buttonParam.Name = LangLibrary.Language.GetText(LangKey.DPIDown);
                        buttonParam.FunctionId = (byte)FunctionIndex.DPIDown;
                        break;
                    }
            }

            // The loaded mode and values are updated only if the device accepts the change. On
            // failure, the Save and Cancel states stay as they were.
            if (this._currentDevice.SetKeyButtonFunction(buttonParam, false))
            {
                // The new baseline mirrors what ReLoad would produce: DPI values only for Snipe,
                // and zeros otherwise.
                this._initDpiMode = dpiSelectedMode;
                this._initDpi = (DpiSelectedMode.Snipe == dpiSelectedMode) ? this.DpiX : 0;
                this._initDpiY = (DpiSelectedMode.Snipe == dpiSelectedMode) ? this.DpiY : 0;

                // Listeners receive the new parameters first and the replaced ones second.
                MenuBase.KeyButtonFunctionChanged.Invoke(buttonParam, this.buttonParamBackup);

                // Save stays off until the next edit, and Cancel becomes available to revert this
                // write.
                this.btnSave.IsEnabled = false;
                this.btnCancel.IsEnabled = true;
            }
        }

        /// <summary>
        /// 按鈕事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The button's present state is copied before it is overwritten, so listeners receive
            // the value being replaced.
            KeyButtonParamBase previously = new KeyButtonParamBase(this._currentDevice);
            previously.Copy(this._currentDevice.CurrentButton);

            // If the device rejects the write, nothing on the page changes.
            if (this._currentDevice.SetKeyButtonFunction(this.buttonParamBackup, false))
            {
                MenuBase.KeyButtonFunctionChanged.Invoke(this.buttonParamBackup, previously);
                // Restoring the baseline makes the Save comparisons match the restored function
                // again.
                this._initDpiMode = this._backupDpiMode;
                this._initDpi = this._backupDpi;
                this._initDpiY = this._backupDpiY;

                // Save is re-enabled so the reverted change can be written again. Cancel is
                // disabled because the backup holds a single earlier state.
                this.btnSave.IsEnabled = true;
                this.btnCancel.IsEnabled = false;
            }
        }

        /// <summary>
        /// 菜單選擇
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDpiConfig_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Opens the DPI page for the same device when a main window was supplied.
            if (null != this._mainWindow)
            {
                this._mainWindow.SetCurrentPage(CaldeLor.PageIndex.Dpi, this._currentDevice);
            }
        }

        /// <summary>
        /// 重新加載
        /// </summary>
        public override void ReLoad()
        {
            // Nothing is loaded when the device has no current button; the controls keep their
            // previous state.
            if (null != this._currentDevice.CurrentButton)
            {
                // Only mice distinguish these keys: KeyIds 10 to 13 set _isWheel, and 16 to 19 set
                // _isGustureKey. Other device types clear both flags.
                if (DeviceType.Mouse == this._currentDevice.DevType)
                {
                    this._isWheel = ((this._currentDevice.CurrentButton.KeyId == 10) || (this._currentDevice.CurrentButton.KeyId == 11) || (this._currentDevice.CurrentButton.KeyId == 12) || (this._currentDevice.CurrentButton.KeyId == 13));
                    this._isGustureKey = ((this._currentDevice.CurrentButton.KeyId == 16) || (this._currentDevice.CurrentButton.KeyId == 18) || (this._currentDevice.CurrentButton.KeyId == 17) || (this._currentDevice.CurrentButton.KeyId == 19));
                }
                else
                {
                    this._isWheel = this._isGustureKey = false;
                }

                // Snip stays enabled only for keys that are neither. SetController runs only when
                // that flag changes, so the grid state carries over between ReLoads of similar
                // keys.
                if (this._isEnableSnip != (!this._isWheel && !this._isGustureKey))
                {
                    this._isEnableSnip = (!this._isWheel && !this._isGustureKey);
                    this.SetController(this._isEnableSnip);
                }

                // A fresh backup is taken for each loaded button so Cancel after a Save reverts to
                // this state. Save and Cancel start disabled because nothing has changed yet.
                this.buttonParamBackup = new KeyButtonParamBase(this._currentDevice);
                this.buttonParamBackup.Copy(this._currentDevice.CurrentButton);
                this.btnSave.IsEnabled = this.btnCancel.IsEnabled = false;
                switch ((FunctionIndex)(this._currentDevice.CurrentButton.FunctionId))
                {
                    case FunctionIndex.DPI:
                        {
                            this._initDpiMode = DpiSelectedMode.Snipe;
                            // Each axis is rebuilt from two big-endian bytes, matching the
                            // encoding in btnSave_Click. Example: Data[0] 0x03 and Data[1] 0x20
                            // give 800.
                            this.DpiX = (this._currentDevice.CurrentButton.Data[0] << 8) | (this._currentDevice.CurrentButton.Data[1]);
                            this.DpiY = (this._currentDevice.CurrentButton.Data[2] << 8) | this._currentDevice.CurrentButton.Data[3];
                            this._initDpi = this.DpiX;
                            this._initDpiY = this.DpiY;
                        }
                        break;
                    case FunctionIndex.DPICycleUp:
                        {
                            this._initDpiMode = DpiSelectedMode.DpiCycleUp;
                            // Level-stepping functions carry no values, so the baseline DPIs are
                            // 0.
                            this._initDpi = this._initDpiY = 0;
                        }
                        break;
                    case FunctionIndex.DPICycleDown:
                        {
                            this._initDpiMode = DpiSelectedMode.DpiCycleDown;
                            this._initDpi = this._initDpiY = 0;
                        }
                        break;
                    case FunctionIndex.DPIUp:
                        {
                            this._initDpiMode = DpiSelectedMode.DpiUp;
                            this._initDpi = this._initDpiY = 0;
                        }
                        break;
                    case FunctionIndex.DPIDown:
                        {
                            this._initDpiMode = DpiSelectedMode.DpiDown;
                            this._initDpi = this._initDpiY = 0;
                        }
                        break;
                    default:
                        {
                            // Any other function is shown as Snipe with 500 on both axes but a
                            // baseline of 0, so the shown values count as a change against the
                            // loaded state.
                            this._initDpiMode = DpiSelectedMode.Snipe;
                            this._initDpi = this._initDpiY = 0;
                            this.DpiX = this.DpiY = 500;
                        }
                        break;

                }
                // Assigning SelectedIndex raises CmbbDpi_SelectionChanged only when the index
                // differs from the current one. That handler recomputes Save from the _init values
                // set above, which is why they are assigned first.
                this.cmbbDpi.SelectedIndex = (int)this._initDpiMode;

                // Visibility is also set here for the case where the index already matched and no
                // SelectionChanged fired.
                this.spDpi.Visibility = this._initDpiMode == DpiSelectedMode.Snipe ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                this.sliderDpi.Visibility = this._initDpiMode == DpiSelectedMode.Snipe ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                this.gdDpiLevel.Visibility = this._initDpiMode != DpiSelectedMode.Snipe ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// 顯示Dpi等級
        /// </summary>
        /// <param name="dpiList"></param>
        /// <param name="levelCount"></param>
        private void ShowDpiLevel(System.Collections.Generic.List<int> dpiList, int levelCount)
        {
            // Six level labels exist. Levels beyond levelCount are hidden, and a count above six
            // shows only the first six.
            System.Windows.Controls.Label[] levelLabels = new System.Windows.Controls.Label[6] { this.lbLevel1, this.lbLevel2, this.lbLevel3, this.lbLevel4, this.lbLevel5, this.lbLevel6 };

            // dpiList stores X and Y interleaved per level, so level i uses indexes i*2 and i*2+1.
            // Example: levelCount 2 with [400, 400, 1600, 800, …] shows "X:400 , Y:400" and
            // "X:1600 , Y:800" after the level text, and hides labels 3 to 6.
            if (this._isXY)
            {
                for (int i = 0; i < 6; i++)
                {
                    if (i < levelCount)
                    {
                        levelLabels[i].Content = string.Format("{0}{1} - X:{2} , Y:{3}", LangLibrary.Language.GetText(LangKey.DPILevel), i + 1, dpiList[i * 2], dpiList[i * 2 + 1]);
                        levelLabels[i].Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        levelLabels[i].Visibility = System.Windows.Visibility.Hidden;
                    }
                }
            }
            else
            {
                // Shared mode shows only the X entry of each pair.
                for (int i = 0; i < 6; i++)
                {
                    if (i < levelCount)
                    {
                        levelLabels[i].Content = string.Format("{0}{1} - {2}", LangLibrary.Language.GetText(LangKey.DPILevel), i + 1, dpiList[i * 2]);
                        levelLabels[i].Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        levelLabels[i].Visibility = System.Windows.Visibility.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// PreviewTextInput
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbDpi_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Enter commits the whole box. Any other input is accepted only when it is a single
            // digit.
            string text = e.Text;

            if ("\r" == text)
            {
                TextBox textBox = sender as TextBox;
                string temp = textBox.Text;
                // One to five digits pass and are then clamped to [200, MAX_DPI]. Example: "120"
                // becomes 200 and "25000" becomes 18000 under the default maximum; an empty box
                // fails the pattern.
                if (System.Text.RegularExpressions.Regex.IsMatch(temp, @"^[0-9]{1,5}$"))
                {
                    this.DpiX = int.Parse(temp);

                    if (this.DpiX < MIN_DPI)
                    {
                        this.DpiX = 200;
                    }
                    else if (this.DpiX > MAX_DPI)
                    {
                        this.DpiX = (int)MAX_DPI;
                    }

                    // Save is enabled when the committed X differs from its loaded value.
                    this.btnSave.IsEnabled = (this.DpiX != this._initDpi);
                }
                else
                {
                    // Text that fails the pattern is replaced by the loaded baseline, not by the
                    // last committed DpiX.
                    textBox.Text = string.Format("{0}", this._initDpi);
                }
            }
            else
            {
                // Setting Handled keeps the rejected character out of the text box.
                e.Handled = !System.Text.RegularExpressions.Regex.IsMatch(text, @"^[0-9]$");
            }
        }

        /// <summary>
        /// PreviewTextInputY
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbDpiY_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            string text = e.Text;

            if ("\r" == text)
            {
                TextBox textBox = sender as TextBox;
                string temp = textBox.Text;
                // The Y box follows the same rules as the X box: one to five digits, clamped to
                // [200, MAX_DPI], otherwise reverting to the Y baseline.
                if (System.Text.RegularExpressions.Regex.IsMatch(temp, @"^[0-9]{1,5}$"))
                {
                    this.DpiY = int.Parse(temp);

                    if (this.DpiY < MIN_DPI)
                    {
                        this.DpiY = 200;
                    }
                    else if (this.DpiY > MAX_DPI)
                    {
                        this.DpiY = (int)MAX_DPI;
                    }

                    this.btnSave.IsEnabled = (this.DpiY != this._initDpiY);
                }
                else
                {
                    textBox.Text = string.Format("{0}", this._initDpiY);
                }
            }
            else
            {
                e.Handled = !System.Text.RegularExpressions.Regex.IsMatch(text, @"^[0-9]$");
            }
        }

        /// <summary>
        /// SliderDpi滑鼠按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sliderDpi_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Set on any press over the slider and cleared on release; PreviewMouseMove uses it to
            // tell a drag from a hover.
            this._sliderDpiMouseDown = true;
        }

        /// <summary>
        /// SliderDpi滑鼠彈起
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SliderDpi_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this._sliderDpiMouseDown = false;
        }

        /// <summary>
        /// SliderDpi滑鼠移動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SliderDpi_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // While dragging in Snipe mode (index 0), Save follows whether DpiX still differs from
            // its baseline.
            if (this._sliderDpiMouseDown && 0 == this.cmbbDpi.SelectedIndex)
            {
                this.btnSave.IsEnabled = (this._initDpi != this.DpiX);
            }
        }

        /// <summary>
        /// SliderDpiY滑鼠按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sliderDpiY_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Mirrors the X slider's press flag for the Y slider.
            this._sliderDpiMouseDownY = true;
        }

        /// <summary>
        /// SliderDpiY滑鼠彈起
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SliderDpiY_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this._sliderDpiMouseDownY = false;
        }

        /// <summary>
        /// SliderDpiY滑鼠移動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SliderDpiY_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Y counterpart of the X move check: DpiY is compared with its baseline while the Y
            // thumb is dragged in Snipe mode.
            if (this._sliderDpiMouseDownY && 0 == this.cmbbDpi.SelectedIndex)
            {
                this.btnSave.IsEnabled = (this._initDpiY != this.DpiY);
            }
        }
    }
}
