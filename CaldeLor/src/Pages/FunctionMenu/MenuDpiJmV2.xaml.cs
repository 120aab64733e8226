/*
 * This page assigns one of four DPI functions to the selected device button: a snipe hold with a
 * fixed DPI, DPI cycle, DPI up or DPI down. ReLoad and LanguageChanged turn the button's current
 * FunctionId into _initDpiMode and rebuild the combo box. On function layer 1 the snipe entry is
 * left out, so every combo index there is the mode minus one. Edits to the selection, slider or
 * text box enable Save by comparing against _initDpi and _initDpiMode. Save backs up the current
 * button in buttonParamBackup and writes a new parameter through SetKeyButtonFunction, and Cancel
 * writes that backup back.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using BelteTor;
using UiLibrary;
using LangLibrary;
using UiLibrary;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;

namespace CaldeLor.Pages.FunctionMenu
{
    public partial class MenuDpiJmV2 : MenuDpi
    {
        /// <summary>
        /// Lower bound for both sliders and for the clamping done in the mouse-down and text-input
        /// handlers.
        /// </summary>
        private const double MIN_DPI = 100.0;
        /// <summary>
        /// Upper bound for the sliders and for clamping. InitPage may reassign it before the
        /// sliders are configured, and clamping casts it to int.
        /// </summary>
        private double MAX_DPI = 1200.0;
        /// <summary>
        /// Step used for both sliders' small change, large change and tick frequency.
        /// </summary>
        private int DPI_INTERVAL = 100;
        /// <summary>
        /// True when the device ini has DPI/EnableXY equal to 1. Then DpiY takes part in the Save
        /// checks and the level labels show X and Y pairs.
        /// </summary>
        private bool _isXY;

        /// <summary>
        /// Snipe DPI last written by Save or restored by Cancel, and 0 until then. DpiX is compared
        /// against it to decide whether Save is enabled.
        /// </summary>
        private double _initDpi;
        /// <summary>
        /// Y baseline that DpiY is compared against when _isXY is on.
        /// </summary>
        private double _initDpiY;
        /// <summary>
        /// Mode of the button's current function. It picks the item selected when the list is
        /// rebuilt, and Save is enabled only when the selection differs from it.
        /// </summary>
        private DpiSelectedMode _initDpiMode;
        /// <summary>
        /// _initDpi and _initDpiMode as they were when Save took the backup; Cancel restores them.
        /// </summary>
        private double _backupDpi;
        private DpiSelectedMode _backupDpiMode;
        /// <summary>
        /// Set by ReLoad for mouse buttons whose KeyId is 0x0A to 0x0D. Such buttons get no snipe
        /// option.
        /// </summary>
        private bool _isWheel;
        /// <summary>
        /// Set by ReLoad for mouse KeyIds 0x10 to 0x13. Like the wheel keys, these turn snipe off.
        /// </summary>
        private bool _isGustureKey;
        /// <summary>
        /// Whether snipe is offered. LanguageChanged ties it to the function layer, and ReLoad ties
        /// it to the key type.
        /// </summary>
        private bool _isEnableSnip = true;
        /// <summary>
        /// Set on slider press and on every value change, and cleared on mouse up.
        /// </summary>
        private bool _sliderDpiMouseDown;
        /// <summary>
        /// True only while the mouse button is held on the Y slider. It gates the Save check in
        /// that slider's mouse-move handler.
        /// </summary>
        private bool _sliderDpiMouseDownY;

        /// <summary>
        /// The numeric values double as combo box indexes on layer 0 and are compared with the
        /// selected index, so the order must match the item order built in SetCommboboxItem.
        /// </summary>
        enum DpiSelectedMode
        {
            Snipe,
            DpiCycleUp,
            DpiUp,
            DpiDown,
        }

        /// <summary>
        /// Backing fields for the bound DpiX and DpiY properties.
        /// </summary>
        private int _dpiX;
        private int _dpiY;
        /// <summary>
        /// InitParam receives the window and device before InitPage runs, because InitPage reads
        /// _currentDevice.
        /// </summary>
        public MenuDpiJmV2(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            InitParam(mainWindow, device);
            InitPage();
            this.MouseDown += MenuDpi_MouseDown;
            Loaded += MenuDpi_Loaded;
            Unloaded += MenuDpi_Unloaded;
        }

        /// <summary>
        /// The page is refreshed once for the current language and theme before it subscribes to
        /// the global change events.
        /// </summary>
        private void MenuDpi_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageChanged();
            ThemeChanged();
            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;
        }

        /// <summary>
        /// Unsubscribing keeps the global events from calling into the page while it is not loaded.
        /// </summary>
        private void MenuDpi_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;
        }

        /// <summary>
        /// A click anywhere on the page commits a typed DPI. Focus moves to the combo box, X is
        /// rounded, both axes are clamped and Save is re-evaluated.
        /// </summary>
        private void MenuDpi_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (cmbbDpi.SelectedIndex == 0 && _isEnableSnip)
            {
                cmbbDpi.Focus();
                // Rounds to the nearest hundred. For example, 1249 becomes 1200 and 1250 becomes
                // 1300, which the clamp below then lowers to MAX_DPI.
                DpiX = AnalyzeSettingDPI(DpiX);
                if (DpiX < MIN_DPI)
                {
                    DpiX = 100;
                }
                else if (DpiX > MAX_DPI)
                {
                    DpiX = (int)MAX_DPI;
                }
                if (DpiY < MIN_DPI)
                {
                    DpiY = 100;
                }
                else if (DpiY > MAX_DPI)
                {
                    DpiY = (int)MAX_DPI;
                }
                // A changed Y counts only when X/Y mode is on.
                btnSave.IsEnabled = (DpiX != _initDpi) || (_isXY && DpiY != _initDpiY);
            }
        }

        /// <summary>
        /// Raising the change notification keeps the bound text box and slider in step with values
        /// set from code.
        /// </summary>
        public int DpiX
        {
            get { return _dpiX; }
            set
            {
                _dpiX = value;
                NotifyPropertyChanged(nameof(DpiX));
            }
        }

        public int DpiY
        {
            get { return _dpiY; }
            set
            {
                _dpiY = value;
                NotifyPropertyChanged(nameof(DpiY));
            }
        }

        /// <summary>
        /// Wires the combo box and slider events and applies the DPI range and step to both
        /// sliders.
        /// </summary>
        private void InitPage()
        {
            cmbbDpi.SelectionChanged += CmbbDpi_SelectionChanged;
            // A device implementing IDpi gets a 1200 ceiling and a step of 100.
            if (_currentDevice as IDpi != null)
            {
                MAX_DPI = 1200.0;
                DPI_INTERVAL = 100;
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
            sliderDpi.ValueChanged += SliderDpi_ValueChanged;

            sliderDpiY.Minimum = MIN_DPI;
            sliderDpiY.Interval = DPI_INTERVAL;
            sliderDpiY.SmallChange = DPI_INTERVAL;
            sliderDpiY.LargeChange = DPI_INTERVAL;
            sliderDpiY.TickFrequency = DPI_INTERVAL;
            sliderDpiY.Tag = 0;
            sliderDpiY.PreviewMouseDown += sliderDpiY_PreviewMouseDown;
            sliderDpiY.PreviewMouseUp += SliderDpiY_PreviewMouseUp;
            sliderDpiY.PreviewMouseMove += SliderDpiY_PreviewMouseMove;

            // Binding to the page lets the text boxes and sliders read and write DpiX and DpiY
            // directly.
            tbDpi.DataContext = tbDpiY.DataContext =
            sliderDpi.DataContext = sliderDpiY.DataContext = this;
        }

        /// <summary>
        /// The flag is set before it is tested, so every value change re-checks Save while index 0
        /// is selected. That includes changes from drag, keyboard or binding.
        /// </summary>
        private void SliderDpi_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _sliderDpiMouseDown = true;
            if (_sliderDpiMouseDown && cmbbDpi.SelectedIndex == 0)
            {
                btnSave.IsEnabled = (_initDpi != DpiX);
            }
        }
        private void LanguageChanged()
        {
            // int.Parse throws if the stored value is not numeric. A missing key falls back to
            // "0", which means X only.
            string result = _currentDevice.Ini.GetValue("DPI", "EnableXY", "0");
            _isXY = 1 == int.Parse(result);
            lbItem.Content = _isXY ? string.Format("{0}", LangLibrary.Language.GetText(LangKey.KeyDpiSet)) : string.Format("{0}", LangLibrary.Language.GetText(LangKey.KeyDpiSet));
            lbItemY.Content = string.Format("{0}-Y", LangLibrary.Language.GetText(LangKey.KeyDpiSet));

            // Layer 1 offers no snipe, so its baseline mode starts at cycle. On other layers
            // GetCommboxId derives the mode from the button.
            if (_currentDevice.sel_fn_layer == 1)
            {
                _isEnableSnip = false;
                _initDpiMode = DpiSelectedMode.DpiCycleUp;
            }
            else
            {
                _isEnableSnip = true;
                GetCommboxId();
            }

            // A cycle-down function has no entry of its own and is shown as DpiDown.
            switch (_currentDevice.CurrentButton.FunctionId)
            {
                case (byte)FunctionIndex.KeyDpiCycle:
                    _initDpiMode = DpiSelectedMode.DpiCycleUp;
                    break;
                case (byte)FunctionIndex.KeyDpiCycleDown:
                    _initDpiMode = DpiSelectedMode.DpiDown;
                    break;
            }
            // The list must be rebuilt after _initDpiMode is final, because it selects the item
            // from that mode.
            SetCommboboxItem(_isEnableSnip);

            spDpiY.Visibility = Visibility.Hidden;
            sliderDpiY.Visibility = Visibility.Hidden;
            // The DPI input is shown only for snipe on layer 0, and the level list is shown
            // otherwise.
            spDpi.Visibility = (_currentDevice.sel_fn_layer == 0 && _initDpiMode == DpiSelectedMode.Snipe) ? Visibility.Visible : Visibility.Hidden;
            sliderDpi.Visibility = (_currentDevice.sel_fn_layer == 0 && _initDpiMode == DpiSelectedMode.Snipe) ? Visibility.Visible : Visibility.Hidden;
            if (_currentDevice.sel_fn_layer == 0)
            {
                if (_initDpiMode == DpiSelectedMode.Snipe)
                {
                    gdDpiLevel.Visibility = Visibility.Hidden;
                }
                else
                {
                    gdDpiLevel.Visibility = Visibility.Visible;
                }
            }
            else
            {
                gdDpiLevel.Visibility = Visibility.Visible;
            }
            // Collapses rows 4 and 6 of the snipe grid and fixes row 3 of the parameter grid at
            // 150.
            gdSnipParam.RowDefinitions[4].Height = new GridLength(0);
            gdSnipParam.RowDefinitions[6].Height = new GridLength(0);
            gdParam.RowDefinitions[3].Height = new GridLength(150);

            // Level labels always reflect the current profile's DPI table.
            ProfileBase profile = _currentDevice.CurrentProfile;
            ShowDpiLevel(profile.DpiParam.DpiValueList, profile.DpiParam.LevelCount);
        }

        /// <summary>
        /// The dark theme returns early. Every other mode gets white backgrounds and dark text.
        /// </summary>
        private void ThemeChanged()
        {
            if (Global.theme.Mode == ThemeColorIndex.Dark)
            {
                sliderDpiY.Background = sliderDpi.Background = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                tbDpi.Foreground = tbDpiY.Foreground = sliderDpiY.Foreground = sliderDpi.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                sliderDpiY.BorderBrush = sliderDpi.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                tbDpiY.Background = tbDpi.Background = new SolidColorBrush(Color.FromRgb(43, 43, 43));
                return;
            }
            tbDpiY.Background = tbDpi.Background = sliderDpiY.Background = sliderDpi.Background = new SolidColorBrush(Global.COLOR_WHITE);
            tbDpiY.Foreground = tbDpi.Foreground = sliderDpiY.Foreground = sliderDpi.Foreground = new SolidColorBrush(Color.FromRgb(49, 49, 49));
            sliderDpiY.BorderBrush = sliderDpi.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
        }

        /// <summary>
        /// Builds the item list, putting the snipe entry first only when enableSnip is true, then
        /// cycle, up and down.
        /// </summary>
        private void SetCommboboxItem(bool enableSnip)
        {
            List<string> keyList = new List<string>();
            if (enableSnip && !keyList.Contains(LangLibrary.Language.GetText(LangKey.KeyDpiSnipHold)))
            {
                keyList.Add(LangLibrary.Language.GetText(LangKey.KeyDpiSnipHold));
            }
            else if (!enableSnip)
            {
                keyList.Remove(LangLibrary.Language.GetText(LangKey.KeyDpiSnipHold));
            }
            keyList.Add(LangLibrary.Language.GetText(LangKey.KeyDpiCycle));
            keyList.Add(LangLibrary.Language.GetText(LangKey.KeyDpiUp));
            keyList.Add(LangLibrary.Language.GetText(LangKey.KeyDpiDown));
            cmbbDpi.ItemsSource = keyList;
            cmbbDpi.DataContext = this;
            // Without snipe, each mode sits one index lower. For example, DpiDown (3) selects
            // index 2, and Snipe (0) falls back to index 0, the cycle item.
            cmbbDpi.SelectedIndex = enableSnip ? (int)_initDpiMode : Math.Max((int)_initDpiMode - 1, 0);
        }

        /// <summary>
        /// Enables the snipe parameter grid and Save together.
        /// </summary>
        private void SetController(bool enableSnip)
        {
            gdSnipParam.IsEnabled = btnSave.IsEnabled = enableSnip;
        }

        /// <summary>
        /// Turns the selected index into a mode and shows either the DPI input or the level list.
        /// </summary>
        private void CmbbDpi_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            int selectedValue = comboBox.SelectedIndex;
            // Adds the layer 1 offset back, so index 0 there maps to DpiCycleUp.
            if (_currentDevice.sel_fn_layer == 1)
            {
                selectedValue = comboBox.SelectedIndex + 1;
            }
            if (selectedValue != -1)
            {
                spDpi.Visibility = (selectedValue == 0) ? Visibility.Visible : Visibility.Hidden;
                sliderDpi.Visibility = (selectedValue == 0) ? Visibility.Visible : Visibility.Hidden;
                gdDpiLevel.Visibility = (selectedValue != 0) ? Visibility.Visible : Visibility.Hidden;
                spDpiY.Visibility = Visibility.Hidden;
                sliderDpiY.Visibility = Visibility.Hidden;
                gdSnipParam.RowDefinitions[4].Height = new GridLength(0);
                gdSnipParam.RowDefinitions[6].Height = new GridLength(0);
                // Snipe raises the save area by 50 and seeds empty or zero DPI values with 300.
                if (selectedValue == 0)
                {
                    gdSaveArea.Margin = new Thickness(0, -50, 0, 0);
                    if (tbDpi.Text == "" || DpiX == 0)
                    {
                        DpiX = 300;
                    }
                    if (tbDpiY.Text == "" || DpiY == 0)
                    {
                        DpiY = 300;
                    }
                    // Save is offered only if snipe is allowed and the mode, X or (in X/Y mode) Y
                    // differs from the baseline.
                    if (_isXY)
                    {
                        btnSave.IsEnabled = (_isEnableSnip && ((int)_initDpiMode != selectedValue || _initDpi != DpiX || _initDpiY != DpiY));
                    }
                    else
                    {
                        btnSave.IsEnabled = (_isEnableSnip && ((int)_initDpiMode != selectedValue || _initDpi != DpiX));
                    }

                }
                else
                {
                    gdSaveArea.Margin = new Thickness(0);
                    // Non-snipe modes carry no DPI value, so only a change of mode enables Save.
                    btnSave.IsEnabled = ((int)_initDpiMode != selectedValue);
                }
            }
        }

        /// <summary>
        /// Writes the selected DPI function to the current button.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // temp starts as a copy of the existing backup, which is the button as of the last
            // reload or save, before the backup is replaced.
            KeyButtonParamBase temp = new ButtonParam(_currentDevice);
            temp.Copy(buttonParamBackup);
            //备份当前的
            buttonParamBackup.Copy(_currentDevice.CurrentButton);
            _backupDpi = _initDpi;
            _backupDpiMode = _initDpiMode;
            temp.Data = new byte[5];
            int selectedValue = 0;
            // Uses the same layer 1 offset as the selection handler, so the index maps to the
            // right DpiSelectedMode.
            if (_currentDevice.sel_fn_layer == 1)
            {
                selectedValue = cmbbDpi.SelectedIndex + 1;
            }
            else
            {
                selectedValue = cmbbDpi.SelectedIndex;
            }
            temp.IsCustom = true;
            switch ((DpiSelectedMode)selectedValue)
            {
                case DpiSelectedMode.Snipe:
                    // Encodes DPI as steps of 100 into an odd byte. For example, 800 gives 8*2-1 =
                    // 15, 100 gives 1 and 1200 gives 23. Only X is encoded.
                    temp.Data[0] = (byte)((DpiX / 100)*2 - 1);
                    _initDpi = DpiX;
                    temp.Name = LangLibrary.Language.GetText(LangKey.KeyDpiSnipHold);
                    temp.FunctionId = (byte)FunctionIndex.KeyDpiSet;
                    break;
                case DpiSelectedMode.DpiCycleUp:
                    temp.Name = LangLibrary.Language.GetText(LangKey.KeyDpiCycle);
                    temp.FunctionId = (byte)FunctionIndex.KeyDpiCycle;
                    break;
                case DpiSelectedMode.DpiUp:
                    temp.Name = LangLibrary.Language.GetText(LangKey.KeyDpiUp);
                    temp.FunctionId = (byte)FunctionIndex.KeyDpiUp;
                    break;
                case DpiSelectedMode.DpiDown:
                    temp.Name = LangLibrary.Language.GetText(LangKey.KeyDpiDown);
                    temp.FunctionId = (byte)FunctionIndex.KeyDpiDown;
                    break;
                default:
                    break;
            }
            // The mode baseline, the change notification and the button states are updated only if
            // the device accepts the parameter.
            if (_currentDevice.SetKeyButtonFunction(temp))
            {
                _initDpiMode = (DpiSelectedMode)selectedValue;
                KeyButtonFunctionChanged(temp, buttonParamBackup);
                btnSave.IsEnabled = false;
                btnCancel.IsEnabled = true;
            }
        }

        /// <summary>
        /// temp captures the button as it is now, so the change notification can pass both the
        /// restored and the replaced parameter.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            KeyButtonParamBase temp = new KeyButtonParamBase(_currentDevice);
            temp.Copy(_currentDevice.CurrentButton);
            // On success the saved DPI and mode baselines come back, and Save is enabled again so
            // the same choice can be reapplied.
            if (_currentDevice.SetKeyButtonFunction(buttonParamBackup))
            {
                KeyButtonFunctionChanged(buttonParamBackup, temp);
                _initDpi = _backupDpi;
                _initDpiMode = _backupDpiMode;
                btnSave.IsEnabled = true;
                btnCancel.IsEnabled = false;
            }
        }
        /// <summary>
        /// Opens the DPI page for the same device. It does nothing when no main window was given.
        /// </summary>
        private void btnDpiConfig_Click(object sender, RoutedEventArgs e)
        {
            if (_mainWindow != null)
            {
                _mainWindow.SetCurrentPage(PageIndex.Dpi, _currentDevice);
            }
        }

        /// <summary>
        /// 重新加载
        /// </summary>
        public override void ReLoad()
        {
            // The mode is re-derived from the button's FunctionId before the list is rebuilt.
            GetCommboxId();

            // Layer 0 lists snipe. Layer 1 omits it and forces the baseline to cycle, and the
            // index is set again below from that forced mode.
            if (_currentDevice.sel_fn_layer == 0)
            {
                SetCommboboxItem(true);
            }
            else if (_currentDevice.sel_fn_layer == 1)
            {
                SetCommboboxItem(false);
                _initDpiMode = DpiSelectedMode.DpiCycleUp;
            }

            if (_currentDevice.CurrentButton != null)
            {
                if (_currentDevice.DevType == DeviceType.Mouse)
                {
                    // Snipe is unavailable for these mouse keys. On other device types both flags
                    // are cleared.
                    _isWheel = (_currentDevice.CurrentButton.KeyId == 0x0A || _currentDevice.CurrentButton.KeyId == 0x0B || _currentDevice.CurrentButton.KeyId == 0x0C || _currentDevice.CurrentButton.KeyId == 0x0D);

                    _isGustureKey = (_currentDevice.CurrentButton.KeyId == 0x10 || _currentDevice.CurrentButton.KeyId == 0x12 || _currentDevice.CurrentButton.KeyId == 0x11 ||
                                _currentDevice.CurrentButton.KeyId == 0x13);
                }
                else
                {
                    _isWheel = false;
                    _isGustureKey = false;
                }
                // SetController runs only when availability actually changes.
                if (_isEnableSnip != !(_isWheel || _isGustureKey))
                {
                    _isEnableSnip = !(_isWheel || _isGustureKey);
                    SetController(_isEnableSnip);
                }

                // A fresh backup of the current button is what Cancel restores after the next
                // Save.
                buttonParamBackup = new KeyButtonParamBase(_currentDevice);
                buttonParamBackup.Copy(_currentDevice.CurrentButton);
                // If the button already has a DPI function, there is nothing to save until the
                // selection changes. Otherwise Save is enabled so the shown default can be applied
                // at once.
                if (_currentDevice.CurrentButton.FunctionId == (byte)FunctionIndex.KeyDpiSet ||
                    _currentDevice.CurrentButton.FunctionId == (byte)FunctionIndex.KeyDpiCycle ||
                    _currentDevice.CurrentButton.FunctionId == (byte)FunctionIndex.KeyDpiUp ||
                    _currentDevice.CurrentButton.FunctionId == (byte)FunctionIndex.KeyDpiDown
                    )
                {
                    btnSave.IsEnabled = false;
                    btnCancel.IsEnabled = false;
                }
                else
                {
                    btnSave.IsEnabled = true;
                    btnCancel.IsEnabled = false;
                }

                // Layer 1's list has no snipe item, so the mode is shifted down by one there.
                cmbbDpi.SelectedIndex = _currentDevice.sel_fn_layer == 1 ? Math.Max((int)_initDpiMode - 1, 0) : (int)_initDpiMode;
                // The DPI input is shown only for snipe on layer 0. Every other case shows the
                // level list.
                if (_initDpiMode == DpiSelectedMode.Snipe)
                {
                    if (_currentDevice.sel_fn_layer == 0)
                    {
                        spDpi.Visibility = Visibility.Visible;
                        sliderDpi.Visibility = Visibility.Visible;
                        gdDpiLevel.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        spDpi.Visibility = Visibility.Hidden;
                        sliderDpi.Visibility = Visibility.Hidden;
                        gdDpiLevel.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    spDpi.Visibility = Visibility.Hidden;
                    sliderDpi.Visibility = Visibility.Hidden;
                    gdDpiLevel.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Shows up to six profile levels and hides the rest. dpiList holds X and Y pairs, with
        /// level i at indexes 2i and 2i+1, so it needs at least twice as many entries as the levels
        /// shown.
        /// </summary>
        private void ShowDpiLevel(List<int> dpiList, int levelCount)
        {
            Label[] levelLabelArray = new Label[6] { lbLevel1, lbLevel2, lbLevel3, lbLevel4, lbLevel5, lbLevel6 };
            if (_isXY)
            {
                for (int i = 0; i < 6; ++i)
                {
                    if (i < levelCount)
                    {
                        // For example, level 2 with the list 400,400,800,1600 reads the KeyLevel
                        // text, then "2 - X:800 , Y:1600".
                        levelLabelArray[i].Content = string.Format("{0}{1} - X:{2} , Y:{3}", LangLibrary.Language.GetText(LangKey.KeyLevel), i + 1, dpiList[i * 2], dpiList[i * 2 + 1]);
                        levelLabelArray[i].Visibility = Visibility.Visible;
                    }
                    else
                    {
                        levelLabelArray[i].Visibility = Visibility.Hidden;
                    }
                }
            }
            else
            {
                for (int i = 0; i < 6; ++i)
                {
                    if (i < levelCount)
                    {
                        // X only: each level reads its even index, which skips the Y entry.
                        levelLabelArray[i].Content = string.Format("{0}{1} - {2}", LangLibrary.Language.GetText(LangKey.KeyLevel), i + 1, dpiList[i * 2]);
                        levelLabelArray[i].Visibility = Visibility.Visible;
                    }
                    else
                    {
                        levelLabelArray[i].Visibility = Visibility.Hidden;
                    }
                }
            }

        }
        /// <summary>
        /// Rounds to the nearest hundred, with 50 rounding up. For example, 349 becomes 300, 350
        /// becomes 400 and 49 becomes 0.
        /// </summary>
        public int AnalyzeSettingDPI(int SetDpi)
        {
            if (SetDpi % 100 >= 50)
            {
                SetDpi = SetDpi - (SetDpi % 100) + 100;
            }
            else
            {
                SetDpi = SetDpi - (SetDpi % 100);
            }
            return SetDpi;
        }

        /// <summary>
        /// Allows only digit keystrokes and commits the typed DPI on Enter.
        /// </summary>
        private void tbDpi_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string result = e.Text;
            if (result == "\r")
            {
                TextBox textBox = sender as TextBox;
                string text = textBox.Text;
                // One to five digits fit in an int. Anything else resets the box to the saved
                // baseline.
                if (Regex.IsMatch(text, "^[0-9]{1,5}$"))
                {
                    DpiX = int.Parse(text);
                    // Rounds before clamping. For example, "1275" becomes 1300, which is then
                    // lowered to MAX_DPI.
                    DpiX = AnalyzeSettingDPI(DpiX);
                    if (DpiX < MIN_DPI)
                    {
                        DpiX = 100;
                    }
                    else if (DpiX > MAX_DPI)
                    {
                        DpiX = (int)MAX_DPI;
                    }

                    btnSave.IsEnabled = (DpiX != _initDpi);
                }
                else
                {
                    textBox.Text = string.Format("{0}", _initDpi);
                }
            }
            else
            {
                // Marking the input handled blocks it, so non-digit characters never reach the
                // box.
                e.Handled = !Regex.IsMatch(result, "^[0-9]$");
            }

        }
        /// <summary>
        /// Works like the X handler, except that Y is clamped but not rounded, so "250" stays 250.
        /// </summary>
        private void tbDpiY_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string result = e.Text;
            if (result == "\r")
            {
                TextBox textBox = sender as TextBox;
                string text = textBox.Text;
                if (Regex.IsMatch(text, "^[0-9]{1,5}$"))
                {
                    DpiY = int.Parse(text);
                    if (DpiY < MIN_DPI)
                    {
                        DpiY = 100;
                    }
                    else if (DpiY > MAX_DPI)
                    {
                        DpiY = (int)MAX_DPI;
                    }
                    btnSave.IsEnabled = (DpiY != _initDpiY);
                }
                else
                {
                    textBox.Text = string.Format("{0}", _initDpiY);
                }
            }
            else
            {
                e.Handled = !Regex.IsMatch(result, "^[0-9]$");
            }
        }

        /// <summary>
        /// Marks the X slider as pressed. The flag is also set by every value change.
        /// </summary>
        private void sliderDpi_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _sliderDpiMouseDown = true;
        }

        private void SliderDpi_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            _sliderDpiMouseDown = false;
        }

        private void SliderDpi_PreviewMouseMove(object sender, MouseEventArgs e)
        {
        }
        /// <summary>
        /// Marks the Y slider as pressed, which enables the Save check in its mouse-move handler.
        /// </summary>
        private void sliderDpiY_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _sliderDpiMouseDownY = true;
        }

        private void SliderDpiY_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            _sliderDpiMouseDownY = false;
        }

        /// <summary>
        /// While dragging with the snipe item selected, Save follows whether Y differs from its
        /// baseline.
        /// </summary>
        private void SliderDpiY_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_sliderDpiMouseDownY && cmbbDpi.SelectedIndex == 0)
            {
                btnSave.IsEnabled = (_initDpiY != DpiY);
            }
        }

        /// <summary>
        /// Maps the button's FunctionId to a mode, stores it in _initDpiMode and returns it as an
        /// int. Any function other than the four DPI ones maps to Snipe.
        /// </summary>
        public int GetCommboxId()
        {
            if (_currentDevice.CurrentButton.FunctionId == (byte)FunctionIndex.KeyDpiSet)
            {
                _initDpiMode = DpiSelectedMode.Snipe;
            }
            else if (_currentDevice.CurrentButton.FunctionId == (byte)FunctionIndex.KeyDpiCycle)
            {
                _initDpiMode = DpiSelectedMode.DpiCycleUp;
            }
            else if (_currentDevice.CurrentButton.FunctionId == (byte)FunctionIndex.KeyDpiUp)
            {
                _initDpiMode = DpiSelectedMode.DpiUp;
            }
            else if (_currentDevice.CurrentButton.FunctionId == (byte)FunctionIndex.KeyDpiDown)
            {
                _initDpiMode = DpiSelectedMode.DpiDown;
            }
            else
                _initDpiMode = DpiSelectedMode.Snipe;
            return (int)_initDpiMode;
        }


    }
}
