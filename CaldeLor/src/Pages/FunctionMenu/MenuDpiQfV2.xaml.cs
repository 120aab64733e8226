/*
 * Lets the user choose which DPI function the current mouse button performs and writes that choice
 * to the device. ReLoad reads the button's present function into a baseline (mode, X and Y values)
 * and a backup copy, then selects the matching combo box entry. The combo box, the two text boxes
 * and the two sliders all edit DpiX and DpiY, and every edit path compares the result against the
 * baseline to decide whether Save is enabled. Save builds a new button parameter, sends it with
 * SetKeyButtonFunction and, on success, makes Cancel available so it can send the backup back to
 * the device.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using BelteTor;

namespace CaldeLor.Pages.FunctionMenu
{
    public partial class MenuDpiQfV2 : MenuDpi
    {
        /// <summary>
        /// Lower bound used when clamping typed or edited values. MAX_DPI and DPI_INTERVAL are
        /// defaults that InitPage replaces with the sensor's own limits when the device implements
        /// IDpi.
        /// </summary>
        private const double MIN_DPI = 100;
        private double MAX_DPI = 1200;
        private int DPI_INTERVAL = 100;

        /// <summary>
        /// True only when the device ini has EnableXY set to 1; it is re-read on every language
        /// change and controls the Y row and the format of the level labels.
        /// </summary>
        private bool _isXY;
        /// <summary>
        /// Baseline captured by ReLoad, updated by Save and put back by Cancel. Edits are compared
        /// with it to enable Save, and for the non-sniper modes it is set to 0.
        /// </summary>
        private double _initDpi;
        private double _initDpiY;
        private DpiSelectedMode _initDpiMode;
        /// <summary>
        /// The baseline in effect when Save took the backup; Cancel restores it with the backup.
        /// </summary>
        private double _backupDpi;
        private double _backupDpiY;
        private DpiSelectedMode _backupDpiMode;
        private bool _isWheel;
        private bool _isGustureKey;
        /// <summary>
        /// Becomes false for wheel and gesture keys on composite devices; the sniper controls are
        /// then disabled and Save stays off for the sniper mode.
        /// </summary>
        private bool _isEnableSnip = true;
        /// <summary>
        /// Set while a mouse button is held on the slider, so that mouse moves re-check Save only
        /// during a drag.
        /// </summary>
        private bool _sliderDpiMouseDown;
        private bool _sliderDpiMouseDownY;
        private int _dpiX;
        private int _dpiY;

        public MenuDpiQfV2(MainWindow mainWindow, DeviceBase device)
        {
            // InitParam has to run before InitPage, because InitPage reads _currentDevice to get
            // the sensor limits.
            InitializeComponent();

            InitParam(mainWindow, device);
            InitPage();

            MouseDown += MenuDpi_MouseDown;
            // Language and theme are applied once on load, and the handlers attach to the global
            // events only while the page is loaded; Unloaded detaches them so repeated load cycles
            // don't stack subscriptions.
            Loaded += (o, e) =>
            {
                LanguageChanged();
                ThemeChanged();
                Global.LanguageChanged += LanguageChanged;
                Global.ThemeChanged += ThemeChanged;
            };
            Unloaded += (o, e) =>
            {
                Global.LanguageChanged -= LanguageChanged;
                Global.ThemeChanged -= ThemeChanged;
            };
        }

        /// <summary>
        /// A click on the page background moves focus to the combo box, which takes it away from a
        /// DPI text box, and then clamps both values into [MIN_DPI, MAX_DPI]. This matters because
        /// the text boxes' bindings can store an out-of-range number that was typed but never
        /// committed with Enter.
        /// </summary>
        private void MenuDpi_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (cmbbDpi.SelectedIndex == (int)DpiSelectedMode.Snipe && _isEnableSnip)
            {
                cmbbDpi.Focus();
                if (DpiX < MIN_DPI)
                {
                    DpiX = (int)MIN_DPI;
                }
                else if (DpiX > MAX_DPI)
                {
                    DpiX = (int)MAX_DPI;
                }

                if (DpiY < MIN_DPI)
                {
                    DpiY = (int)MIN_DPI;
                }
                else if (DpiY > MAX_DPI)
                {
                    DpiY = (int)MAX_DPI;
                }
                btnSave.IsEnabled = DpiX != _initDpi || DpiY != _initDpiY;
            }
        }

        /// <summary>
        /// The setter does no range checking; callers clamp. The change notification updates the
        /// text box and slider that are bound to this property.
        /// </summary>
        public int DpiX
        {
            get { return _dpiX; }
            set { _dpiX = value; NotifyPropertyChanged("DpiX"); }
        }

        public int DpiY
        {
            get { return _dpiY; }
            set { _dpiY = value; NotifyPropertyChanged("DpiY"); }
        }

        /// <summary>
        /// The sliders snap to ticks spaced DPI_INTERVAL apart. For example, with a 100 step and a
        /// 1200 maximum, a drag can only produce 100, 200, …, 1200.
        /// </summary>
        private void InitPage()
        {
            cmbbDpi.SelectionChanged += CmbbDpi_SelectionChanged;
            if (_currentDevice is IDpi dpiDevice)
            {
                MAX_DPI = dpiDevice.SensorParam.MaxDpi;
                DPI_INTERVAL = dpiDevice.SensorParam.StepDpi;
            }

            sliderDpi.Maximum = MAX_DPI;
            sliderDpiY.Maximum = MAX_DPI;

            sliderDpi.Minimum = MIN_DPI;
            sliderDpi.Interval = DPI_INTERVAL;
            sliderDpi.SmallChange = DPI_INTERVAL;
            sliderDpi.LargeChange = DPI_INTERVAL;
            sliderDpi.TickFrequency = DPI_INTERVAL;
            sliderDpi.Tag = 0;
            sliderDpi.PreviewMouseDown += sliderDpi_PreviewMouseDown;
            sliderDpi.PreviewMouseUp += SliderDpi_PreviewMouseUp;
            sliderDpi.PreviewMouseMove += SliderDpi_PreviewMouseMove;

            sliderDpiY.Minimum = MIN_DPI;
            sliderDpiY.Interval = DPI_INTERVAL;
            sliderDpiY.SmallChange = DPI_INTERVAL;
            sliderDpiY.LargeChange = DPI_INTERVAL;
            sliderDpiY.TickFrequency = DPI_INTERVAL;
            sliderDpiY.Tag = 0;
            sliderDpiY.PreviewMouseDown += sliderDpiY_PreviewMouseDown;
            sliderDpiY.PreviewMouseUp += SliderDpiY_PreviewMouseUp;
            sliderDpiY.PreviewMouseMove += SliderDpiY_PreviewMouseMove;

            // The bindings in the markup resolve DpiX and DpiY against this page.
            tbDpi.DataContext = tbDpiY.DataContext = sliderDpi.DataContext = sliderDpiY.DataContext = this;
        }

        private void LanguageChanged()
        {
            // int.Parse throws if the ini value isn't numeric, and any number other than 1 leaves
            // XY mode off.
            var xy = _currentDevice.Ini.GetValue("DPI", "EnableXY", "0");
            _isXY = 1 == int.Parse(xy);
            lbItem.Content = _isXY ? $"{LangLibrary.Language.GetText(LangLibrary.LangKey.DPI)}-X" : $"{LangLibrary.Language.GetText(LangLibrary.LangKey.DPI)}";
            lbItemY.Content = $"{LangLibrary.Language.GetText(LangLibrary.LangKey.DPI)}-Y";

            // The combo box is rebuilt so that its item texts follow the new language.
            SetCommboboxItem(_isEnableSnip);

            // The visibility here is based on the current combo selection, as in the selection
            // handler.
            spDpiY.Visibility = cmbbDpi.SelectedIndex == (int)DpiSelectedMode.Snipe && _isXY ? Visibility.Visible : Visibility.Hidden;
            sliderDpiY.Visibility = cmbbDpi.SelectedIndex == (int)DpiSelectedMode.Snipe && _isXY ? Visibility.Visible : Visibility.Hidden;

            ProfileBase profile = _currentDevice.CurrentProfile;
            // The level labels are refreshed from the active profile, so they always reflect the
            // profile at the time of the last language change.
            ShowDpiLevel(profile.DpiParam.DpiValueList, profile.DpiParam.LevelCount);
        }

        private void ThemeChanged()
        {
            Brush brush;
            if (Global.theme.Mode == UiLibrary.ThemeColorIndex.Black)
            {
                sliderDpi.Background = sliderDpiY.Background = brush = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                tbDpi.Foreground = tbDpiY.Foreground = sliderDpi.Foreground = sliderDpiY.Foreground = brush = new SolidColorBrush(Global.COLOR_WHITE);
                sliderDpi.BorderBrush = sliderDpiY.BorderBrush = brush = new SolidColorBrush(Global.COLOR_THEME);
                tbDpi.Background = tbDpiY.Background = brush = new SolidColorBrush(Color.FromRgb(43, 43, 43));
            }
            else
            {
                tbDpi.Background = tbDpiY.Background = sliderDpi.Background = sliderDpiY.Background = brush = new SolidColorBrush(Global.COLOR_WHITE);
                tbDpi.Foreground = tbDpiY.Foreground = sliderDpi.Foreground = sliderDpiY.Foreground = brush = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                sliderDpi.BorderBrush = sliderDpiY.BorderBrush = brush = new SolidColorBrush(Global.COLOR_SECONDARY);
            }
        }

        /// <summary>
        /// Replacing ItemsSource clears the selection, so the previous index (or 0 if there was
        /// none) is stored first and restored afterwards. During the swap the selection handler
        /// sees -1 and does nothing.
        /// </summary>
        private void SetCommboboxItem(bool enableSnip)
        {
            int selectedIndex = cmbbDpi.SelectedIndex < 0 ? 0 : cmbbDpi.SelectedIndex;
            List<string> items = new List<string>();
            items.Add(LangLibrary.Language.GetText(LangLibrary.LangKey.Dpi_Snipe));
                items.Add(LangLibrary.Language.GetText(LangLibrary.LangKey.Dpi_CycleUp));
                items.Add(LangLibrary.Language.GetText(LangLibrary.LangKey.Dpi_CycleDown));
                items.Add(LangLibrary.Language.GetText(LangLibrary.LangKey.Dpi_Up));
                items.Add(LangLibrary.Language.GetText(LangLibrary.LangKey.Dpi_Down));
            cmbbDpi.ItemsSource = items;
            cmbbDpi.DataContext = this;
            cmbbDpi.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Save is set here together with the sniper panel, but ReLoad clears Save again right
        /// after calling this.
        /// </summary>
        private void SetController(bool enableSnip)
        {
            gdSnipParam.IsEnabled = btnSave.IsEnabled = enableSnip;
        }

        /// <summary>
        /// Runs for user picks and also for programmatic index changes from ReLoad and
        /// SetCommboboxItem. An index of -1 means the selection was cleared and is ignored.
        /// </summary>
        private void CmbbDpi_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var mode = (sender as ComboBox).SelectedIndex;
            if (mode != -1)
            {
                spDpi.Visibility = mode == (int)DpiSelectedMode.Snipe ? Visibility.Visible : Visibility.Hidden;
                sliderDpi.Visibility = mode == (int)DpiSelectedMode.Snipe ? Visibility.Visible : Visibility.Hidden;

                gdDpiLevel.Visibility = mode != (int)DpiSelectedMode.Snipe ? Visibility.Visible : Visibility.Hidden;

                spDpiY.Visibility = _isXY && mode == (int)DpiSelectedMode.Snipe ? Visibility.Visible : Visibility.Hidden;
                sliderDpiY.Visibility = _isXY && mode == (int)DpiSelectedMode.Snipe ? Visibility.Visible : Visibility.Hidden;

                if (mode == (int)DpiSelectedMode.Snipe)
                {
                    // A sniper value that is empty or 0, for example when the baseline came from a
                    // cycle mode, starts at 300 so the slider and text box show a usable value.
                    if (tbDpi.Text == "" || DpiX == 0)
                    {
                        DpiX = 300;
                    }
                    if (tbDpiY.Text == "" || DpiY == 0)
                    {
                        DpiY = 300;
                    }

                    // For sniper mode, Save requires the sniper controls to be enabled and either
                    // a mode change or a differing value. Y counts only in XY mode.
                    if (_isXY)
                    {
                        btnSave.IsEnabled = _isEnableSnip && ((int)_initDpiMode != mode || _initDpi != DpiX || _initDpiY != DpiY);
                    }
                    else
                    {
                        btnSave.IsEnabled = _isEnableSnip && ((int)_initDpiMode != mode || _initDpi != DpiX);
                    }
                }
                else
                {
                    // The other modes carry no value, so only a change of mode enables Save.
                    btnSave.IsEnabled = (int)_initDpiMode != mode;
                }
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // The new parameter starts as a copy of the backup. The backup then takes the button's
            // current device state, so after a successful save it holds what Cancel should
            // restore.
            var newButtonParam = new ButtonParam(_currentDevice);
            newButtonParam.Copy(buttonParamBackup);
            buttonParamBackup.Copy(_currentDevice.CurrentButton);
            _backupDpiMode = _initDpiMode;
            _backupDpi = _initDpi;
            _backupDpiY = _initDpiY;
            newButtonParam.Data = new byte[5];

            var mode = cmbbDpi.SelectedIndex;
            newButtonParam.IsCustom = true;
            switch ((DpiSelectedMode)mode)
            {
                case DpiSelectedMode.Snipe:
                    // Encodes the sniper DPI into one byte. Integer division drops the remainder:
                    // DpiX 800 gives 800/100 = 8, then 8*2-1 = 15, and ReLoad decodes (15+1)*50 =
                    // 800. DpiX 850 also gives 15.
                    newButtonParam.Data[0] = (byte)((DpiX / 100 * 2) - 1);
                    newButtonParam.Name = LangLibrary.Language.GetText(LangLibrary.LangKey.Dpi_Snipe);
                    newButtonParam.FunctionId = (byte)FunctionIndex.SnipeMode;
                    break;
                case DpiSelectedMode.DpiCycleUp:
                    newButtonParam.Name = LangLibrary.Language.GetText(LangLibrary.LangKey.Dpi_CycleUp);
                    newButtonParam.FunctionId = (byte)FunctionIndex.DpiCycleUp;
                    break;
                case DpiSelectedMode.DpiCycleDown:
                    newButtonParam.Name = LangLibrary.Language.GetText(LangLibrary.LangKey.Dpi_CycleDown);
                    newButtonParam.FunctionId = (byte)FunctionIndex.DpiCycleDown;
                    break;
                case DpiSelectedMode.DpiUp:
                    newButtonParam.Name = LangLibrary.Language.GetText(LangLibrary.LangKey.Dpi_Up);
                    newButtonParam.FunctionId = (byte)FunctionIndex.DpiUp;
                    break;
                case DpiSelectedMode.DpiDown:
                    newButtonParam.Name = LangLibrary.Language.GetText(LangLibrary.LangKey.Dpi_Down);
                    newButtonParam.FunctionId = (byte)FunctionIndex.DpiDown;
                    break;
                default:
                    break;
            }
            // The baseline, the notification and the button states change only when the device
            // accepts the write. A failed write leaves the page as it was.
            if (_currentDevice.SetKeyButtonFunction(newButtonParam, false))
            {
                _initDpiMode = (DpiSelectedMode)mode;
                _initDpi = mode == (int)DpiSelectedMode.Snipe ? DpiX : 0;
                _initDpiY = mode == (int)DpiSelectedMode.Snipe ? DpiY : 0;
                KeyButtonFunctionChanged(newButtonParam, buttonParamBackup);
                // The baseline DPI values are refreshed here, so a later value edit is compared
                // with the values just saved.
                btnSave.IsEnabled = false;
                btnCancel.IsEnabled = true;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The device's current state is snapshotted before the backup is written, so that
            // KeyButtonFunctionChanged receives both the restored and the replaced parameter.
            var backupButtonParam = new KeyButtonParamBase(_currentDevice);
            backupButtonParam.Copy(_currentDevice.CurrentButton);
            if (_currentDevice.SetKeyButtonFunction(buttonParamBackup, false))
            {
                KeyButtonFunctionChanged(buttonParamBackup, backupButtonParam);
                _initDpiMode = _backupDpiMode;
                _initDpi = _backupDpi;
                _initDpiY = _backupDpiY;
                // The backup is kept after a cancel, and Save is re-enabled so the user can
                // re-apply the new function.
                btnSave.IsEnabled = true;
                btnCancel.IsEnabled = false;
            }
        }

        private void btnDpiConfig_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow?.SetCurrentPage(PageIndex.Dpi, _currentDevice);
        }

        /// <summary>
        /// Does nothing when no button is selected. Otherwise it resets all the per-button state:
        /// it checks the key type, stores the backup and the baseline, and then syncs the controls.
        /// </summary>
        public override void ReLoad()
        {
            if (_currentDevice.CurrentButton != null)
            {
                if (_currentDevice.DevType == DeviceType.LanberioCompositeDevice)
                {
                    var keyId = _currentDevice.CurrentButton.KeyId;
                    // On composite devices, key ids 10–13 count as wheel keys and 16–19 as gesture
                    // keys, and both types disable the sniper controls.
                    _isWheel = (keyId == 10 || keyId == 11 || keyId == 12 || keyId == 13);
                    _isGustureKey = (keyId == 16 || keyId == 18 || keyId == 17 || keyId == 19);
                }
                else
                {
                    _isWheel = _isGustureKey = false;
                }

                // True only when the enabled state has to flip (a wheel or gesture key while
                // sniper is enabled, or an ordinary key while it is disabled), so SetController
                // runs only on a real change.
                if ((_isWheel || _isGustureKey) == _isEnableSnip)
                {
                    _isEnableSnip = !_isWheel && !_isGustureKey;
                    SetController(_isEnableSnip);
                }

                // The backup is stored and Save and Cancel are cleared before the combo index
                // changes. Any SelectionChanged that the new index triggers therefore compares
                // against the fresh baseline.
                buttonParamBackup = new KeyButtonParamBase(_currentDevice);
                buttonParamBackup.Copy(_currentDevice.CurrentButton);
                btnSave.IsEnabled = false;
                btnCancel.IsEnabled = false;

                FunctionIndex functionType = (FunctionIndex)_currentDevice.CurrentButton.FunctionId;
                switch (functionType)
                {
                    case FunctionIndex.SnipeMode:
                        _initDpiMode = DpiSelectedMode.Snipe;
                        // This is the inverse of the encoding in btnSave_Click: a stored byte of 5
                        // gives (5+1)*50 = 300 for both X and Y.
                        DpiY = DpiX = (_currentDevice.CurrentButton.Data[0] + 1) * 50;
                        _initDpi = DpiX;
                        _initDpiY = DpiY;
                        break;
                    case FunctionIndex.DpiCycleUp:
                        _initDpiMode = DpiSelectedMode.DpiCycleUp;
                        _initDpi = _initDpiY = 0;
                        break;
                    case FunctionIndex.DpiCycleDown:
                        _initDpiMode = DpiSelectedMode.DpiCycleDown;
                        _initDpi = _initDpiY = 0;
                        break;
                    case FunctionIndex.DpiUp:
                        _initDpiMode = DpiSelectedMode.DpiUp;
                        _initDpi = _initDpiY = 0;
                        break;
                    case FunctionIndex.DpiDown:
                        _initDpiMode = DpiSelectedMode.DpiDown;
                        _initDpi = _initDpiY = 0;
                        break;
                    default:
                        // An unrecognised function opens in sniper mode with 500 shown and a
                        // baseline of 0.
                        _initDpiMode = DpiSelectedMode.Snipe;
                        _initDpi = _initDpiY = 0;
                        DpiY = DpiX = 500;
                        break;
                }
                // Setting the same index again raises no SelectionChanged, which is why the
                // visibility below is also set directly.
                cmbbDpi.SelectedIndex = (int)_initDpiMode;

                spDpi.Visibility = _initDpiMode == DpiSelectedMode.Snipe ? Visibility.Visible : Visibility.Hidden;
                sliderDpi.Visibility = _initDpiMode == DpiSelectedMode.Snipe ? Visibility.Visible : Visibility.Hidden;
                gdDpiLevel.Visibility = _initDpiMode != DpiSelectedMode.Snipe ? Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        /// dpiList holds X,Y pairs, with level i at indexes 2i and 2i+1. Non-XY mode reads only the
        /// X entry. At most six levels are shown; labels beyond levelCount are collapsed.
        /// </summary>
        private void ShowDpiLevel(List<int> dpiList, int levelCount)
        {
            Label[] lbLevels = { lbLevel1, lbLevel2, lbLevel3, lbLevel4, lbLevel5, lbLevel6 };
            if (_isXY)
            {
                for (int i = 0; i < 6; i++)
                {
                    if (i < levelCount)
                    {
                        // Levels are numbered from 1, so the label shows i+1 for i = 0.
                        lbLevels[i].Content = $"{LangLibrary.Language.GetText(LangLibrary.LangKey.DPI_Level)}{i + 1} - X:{dpiList[i * 2]} , Y:{dpiList[i * 2 + 1]}";
                        lbLevels[i].Visibility = Visibility.Visible;
                    }
                    else
                    {
                        lbLevels[i].Visibility = Visibility.Collapsed;
                    }
                }
            }
            else
            {
                for (int i = 0; i < 6; i++)
                {
                    if (i < levelCount)
                    {
                        lbLevels[i].Content = $"{LangLibrary.Language.GetText(LangLibrary.LangKey.DPI_Level)}{i + 1} - {dpiList[i * 2]}";
                        lbLevels[i].Visibility = Visibility.Visible;
                    }
                    else
                    {
                        lbLevels[i].Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Enter ("\r") commits the text. Any other input is let through only if it is a single
        /// digit, which blocks letters, signs and pasted strings typed through text input.
        /// </summary>
        private void tbDpi_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string str = e.Text;
            if (str == "\r")
            {
                var txtBox = sender as TextBox;
                var val = txtBox.Text;
                // At most five digits, so int.Parse cannot overflow. Empty or longer text falls to
                // the else branch and shows the baseline again.
                if (Regex.IsMatch(val, "^[0-9]{1,5}$"))
                {
                    DpiX = int.Parse(val);
                    // Committed values are clamped. For example, "50" becomes MIN_DPI (100), and
                    // "99999" becomes MAX_DPI.
                    if (DpiX < MIN_DPI)
                    {
                        DpiX = (int)MIN_DPI;
                    }
                    else if (DpiX > MAX_DPI)
                    {
                        DpiX = (int)MAX_DPI;
                    }
                    // Only X is compared here, so a pending Y change is ignored by this check.
                    btnSave.IsEnabled = DpiX != _initDpi;
                }
                else
                {
                    txtBox.Text = $"{_initDpi}";
                }
            }
            else
            {
                e.Handled = !Regex.IsMatch(str, "^[0-9]$");
            }
        }

        /// <summary>
        /// Same commit, clamp and digit-filter rules as the X box, applied to DpiY and its
        /// baseline.
        /// </summary>
        private void tbDpiY_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string str = e.Text;
            if (str == "\r")
            {
                var txtBox = sender as TextBox;
                var val = txtBox.Text;
                if (Regex.IsMatch(val, "^[0-9]{1,5}$"))
                {
                    DpiY = int.Parse(val);
                    if (DpiY < MIN_DPI)
                    {
                        DpiY = (int)MIN_DPI;
                    }
                    else if (DpiY > MAX_DPI)
                    {
                        DpiY = (int)MAX_DPI;
                    }
                    btnSave.IsEnabled = DpiX != _initDpi || DpiY != _initDpiY;
                }
                else
                {
                    txtBox.Text = $"{_initDpiY}";
                }
            }
            else
            {
                e.Handled = !Regex.IsMatch(str, "^[0-9]$");
            }
        }

        private void sliderDpi_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _sliderDpiMouseDown = true;
        }

        private void SliderDpi_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            _sliderDpiMouseDown = false;
        }

        /// <summary>
        /// The binding has already moved DpiX to the slider's snapped value, so Save reflects the
        /// drag as it happens.
        /// </summary>
        private void SliderDpi_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_sliderDpiMouseDown && cmbbDpi.SelectedIndex == (int)DpiSelectedMode.Snipe)
            {
                btnSave.IsEnabled = _initDpi != DpiX;
            }
        }

        private void sliderDpiY_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _sliderDpiMouseDownY = true;
        }

        private void SliderDpiY_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            _sliderDpiMouseDownY = false;
        }

        /// <summary>
        /// Y counterpart of the X slider handler. Only the Y value is compared against its
        /// baseline.
        /// </summary>
        private void SliderDpiY_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_sliderDpiMouseDownY && cmbbDpi.SelectedIndex == (int)DpiSelectedMode.Snipe)
            {
                btnSave.IsEnabled = _initDpiY != DpiY;
            }
        }

        /// <summary>
        /// The values match the order of the combo box items in SetCommboboxItem and are used
        /// directly as SelectedIndex, so the two must stay in the same order.
        /// </summary>
        private enum DpiSelectedMode
        {
            Snipe = 0,
            DpiCycleUp = 1,
            DpiCycleDown = 2,
            DpiUp = 3,
            DpiDown = 4,
        }
    }
}
