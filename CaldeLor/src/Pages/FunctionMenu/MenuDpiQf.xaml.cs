/*
 * Lets the user give the current device button one of three DPI functions (cycle up, up or down)
 * from a combobox, and lists the profile's DPI levels beside it. ReLoad copies the button into
 * buttonParamBackup and maps its function ID to a DpiSelectedMode, whose value is also the
 * combobox index. A selection change only toggles Save. Save writes a new custom parameter to the
 * device and Cancel writes the backup back; both report the change through
 * MenuBase.KeyButtonFunctionChanged and swap which button is enabled. LanguageChanged runs on load
 * and on each language switch: it reads the X/Y setting from the device ini, refills the combobox
 * and rebuilds the level labels.
 */
using BelteTor;
using LangLibrary;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CaldeLor.Pages.FunctionMenu
{
    public partial class MenuDpiQf : MenuDpi
    {
        /// <summary>
        /// Set in LanguageChanged from the ini; ShowDpiLevel uses it to choose between X/Y pairs
        /// and a single value per level.
        /// </summary>
        private bool _isXY; //dpi设置方式
        /// <summary>
        /// Each value is both a combobox index and an index into _dpiFunctionIndex, so the three
        /// must stay in the same order.
        /// </summary>
        private enum DpiSelectedMode
        {
            DpiCycleUp = 0,
            DpiUp = 1,
            DpiDown = 2
        }
        /// <summary>
        /// Mode the button held at ReLoad, or after the last successful Save or Cancel;
        /// CmbbDpi_SelectionChanged compares the selection against it.
        /// </summary>
        DpiSelectedMode _initDpiMode;
        /// <summary>
        /// _initDpiMode as it was when Save took the backup; Cancel restores it.
        /// </summary>
        DpiSelectedMode _backupDpiMode;

        /// <summary>
        /// Indexed by the combobox selection, so entry n is the device function for DpiSelectedMode
        /// n.
        /// </summary>
        FunctionIndex[] _dpiFunctionIndex =  new FunctionIndex[]{ FunctionIndex.DPI_CYCLE_UP, FunctionIndex.DPI_UP, FunctionIndex.DPI_DOWN};

        int _dpiX, _dpiY;
        /// <summary>
        /// Both setters raise NotifyPropertyChanged, so anything bound to DpiX or DpiY sees each
        /// new value.
        /// </summary>
        public int DpiX { get => _dpiX; set { _dpiX = value; NotifyPropertyChanged(nameof(DpiX)); } }
        public int DpiY { get => _dpiY; set { _dpiY = value; NotifyPropertyChanged(nameof(DpiY)); } }
        public MenuDpiQf(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            InitParam(mainWindow, device);
            InitPage();

            // Handlers are attached on Loaded and removed on Unloaded, so a page that is not shown
            // does not react to language switches.
            this.Loaded += MenuDpi_Loaded;
            this.Unloaded += MenuDpi_Unloaded;
        }
        private void MenuDpi_Loaded(object sender, RoutedEventArgs e)
        {
            this.cmbbDpi.SelectionChanged += CmbbDpi_SelectionChanged;

            LanguageChanged();
            // It is called once directly so the labels match the current language and ini before
            // the first language event arrives.
            Global.LanguageChanged += LanguageChanged;
        }

        private void MenuDpi_Unloaded(object sender, RoutedEventArgs e)
        {
            this.cmbbDpi.SelectionChanged -= CmbbDpi_SelectionChanged;

            Global.LanguageChanged -= LanguageChanged;
        }

        private void InitPage()
        {
        }
        private void LanguageChanged()
        {
            //判断dpi设置方式
            string str = _currentDevice.Ini.GetValue("DPI", "isXY", "0");
            // "1" selects X/Y mode and any other integer selects single-value mode; text that is
            // not an integer makes int.Parse throw.
            _isXY = 1 == int.Parse(str);

            SetCommboboxItem();

            ProfileBase profile = _currentDevice.CurrentProfile;
            ShowDpiLevel(profile.DpiParam.DpiValueList, profile.DpiParam.LevelCount);
        }

        private void SetCommboboxItem()
        {
            int index = this.cmbbDpi.SelectedIndex;
            // With no selection yet (-1), the first fill selects index 0, DPI cycle up.
            index = index < 0 ? 0 : index;

            List<string> items = new List<string>();
            items.Add(LangLibrary.Language.GetText(LangKey.DpiCycleUp));
            items.Add(LangLibrary.Language.GetText(LangKey.DpiUp));
            items.Add(LangLibrary.Language.GetText(LangKey.DpiDown));
            this.cmbbDpi.ItemsSource = items;

            this.cmbbDpi.DataContext = this;
            // Replacing ItemsSource drops the selection, so the index read before the refill is
            // put back here.
            this.cmbbDpi.SelectedIndex = index;
        }

        private void CmbbDpi_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            int selectedIndex = comboBox.SelectedIndex;
            // Only a selection the user picks from the open list or with the keyboard updates Save;
            // the SelectedIndex sets in ReLoad and SetCommboboxItem are ignored here, or give Save
            // the state it already has.
            if (selectedIndex == -1 || !(comboBox.IsDropDownOpen || comboBox.IsKeyboardFocusWithin))
            {
                return;
            }

            // Example: the button holds DPI_UP, so _initDpiMode is DpiUp and the backup's ID is
            // DPI_UP. Picking index 1 disables Save, and picking 2 enables it.
            btnSave.IsEnabled = _initDpiMode != (DpiSelectedMode)selectedIndex || buttonParamBackup.FunctionId != (byte)_dpiFunctionIndex[selectedIndex];
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            //设置新按键前备份当前按键
            ButtonParam customParam = new ButtonParam(_currentDevice);
            // This must come before the next line, which overwrites buttonParamBackup; the copy
            // only seeds fields that are not set below.
            customParam.Copy(buttonParamBackup);
            // The backup now holds the button as it is before this save, so Cancel can restore it.
            buttonParamBackup.Copy(_currentDevice.CurrentButton);
            _backupDpiMode = _initDpiMode;

            //根据选择的DPI功能进行编程
            customParam.Data = new byte[5];

            int iFunc = this.cmbbDpi.SelectedIndex;
            customParam.IsCustom = true;
            
            switch ((DpiSelectedMode)iFunc)
            {
                case DpiSelectedMode.DpiCycleUp:
                    customParam.Name = LangLibrary.Language.GetText(LangKey.DpiCycleUp);
                    customParam.FunctionId = (byte)BelteTor.FunctionIndex.DPI_CYCLE_UP;
                    break;
                case DpiSelectedMode.DpiUp:
                    customParam.Name = LangLibrary.Language.GetText(LangKey.DpiUp);
                    customParam.FunctionId = (byte)BelteTor.FunctionIndex.DPI_UP;
                    break;
                case DpiSelectedMode.DpiDown:
                    customParam.Name = LangLibrary.Language.GetText(LangKey.DpiDown);
                    customParam.FunctionId = (byte)BelteTor.FunctionIndex.DPI_DOWN;
                    break;
                default:
                    break;
            }
            // _initDpiMode, the notification and the button states change only when the device
            // accepts the write.
            if (_currentDevice.SetKeyButtonFunction(customParam, false))
            {
                _initDpiMode = (DpiSelectedMode)iFunc;

                // Arguments are the new parameter, then the one it replaces; Cancel passes them in
                // the same order.
                MenuBase.KeyButtonFunctionChanged(customParam, buttonParamBackup);
                btnSave.IsEnabled = false;
                btnCancel.IsEnabled = true;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            KeyButtonParamBase cacheParam = new KeyButtonParamBase(_currentDevice);
            // The current button is copied before the restore overwrites it, so the notification
            // can name the function being replaced.
            cacheParam.Copy(_currentDevice.CurrentButton);
            if (_currentDevice.SetKeyButtonFunction(buttonParamBackup, false))
            {
                MenuBase.KeyButtonFunctionChanged(buttonParamBackup, cacheParam);
                _initDpiMode = _backupDpiMode;
                // Save is re-enabled so the selected function can be applied again after the undo.
                btnSave.IsEnabled = true;
                btnCancel.IsEnabled = false;
            }
        }

        private void btnDpiConfig_Click(object sender, RoutedEventArgs e)
        {
            if (null != _mainWindow)
            {
                _mainWindow.SetCurrentPage(PageIndex.Dpi, _currentDevice);
            }
        }

        public override void ReLoad()
        {
            // With no current button, ReLoad leaves the backup, mode and buttons as they were.
            if (null != _currentDevice.CurrentButton)
            {
                buttonParamBackup = new KeyButtonParamBase(_currentDevice);
                buttonParamBackup.Copy(_currentDevice.CurrentButton);

                switch ((FunctionIndex)_currentDevice.CurrentButton.FunctionId)
                {
                    case FunctionIndex.DPI_CYCLE_UP:
                        _initDpiMode = DpiSelectedMode.DpiCycleUp;
                        btnSave.IsEnabled = false;
                        break;
                    case FunctionIndex.DPI_UP:
                        _initDpiMode = DpiSelectedMode.DpiUp;
                        btnSave.IsEnabled = false;
                        break;
                    case FunctionIndex.DPI_DOWN:
                        _initDpiMode = DpiSelectedMode.DpiDown;
                        btnSave.IsEnabled = false;
                        break;
                    default:
                        // The button holds none of the three DPI functions, so the combobox shows
                        // cycle up and Save starts enabled.
                        _initDpiMode = DpiSelectedMode.DpiCycleUp;
                        btnSave.IsEnabled = true;
                        break;
                }
                btnCancel.IsEnabled = false;
                this.cmbbDpi.SelectedIndex = (int)_initDpiMode;

                
            }
        }

        private void ShowDpiLevel(List<int> dpiList, int levelCount)
        {
            // Only six labels exist: the loops stop at six, so a levelCount above 6 shows six
            // levels.
            Label[] lb = new Label[6];
            lb[0] = lbLevel1;
            lb[1] = lbLevel2;
            lb[2] = lbLevel3;
            lb[3] = lbLevel4;
            lb[4] = lbLevel5;
            lb[5] = lbLevel6;

            if (_isXY)
            {
                for (int i = 0; i < 6; i++)
                {
                    if (i < levelCount)
                    {
                        // Each level takes two list entries, X at i*2 and Y at i*2+1; for example,
                        // level 2 reads entries 2 and 3.
                        lb[i].Content = string.Format("{0}{1} - X:{2} , Y:{3}", LangLibrary.Language.GetText(LangKey.advancedAdjustmentsDpiTemplate), i + 1, dpiList[i * 2], dpiList[i * 2 + 1]);
                        lb[i].Visibility = Visibility.Visible;
                    }
                    else
                    {
                        lb[i].Visibility = Visibility.Collapsed;
                    }
                }
            }
            else
            {
                for (int i = 0; i < 6; i++)
                {
                    if (i < levelCount)
                    {
                        // The stride is still two here, so level 2 shows entry 2 and odd entries
                        // are skipped. The list needs at least 2*levelCount-1 entries, or the
                        // indexer throws.
                        lb[i].Content = $"{LangLibrary.Language.GetText(LangKey.advancedAdjustmentsDpiTemplate)}{i + 1} - {dpiList[i * 2]}";
                        lb[i].Visibility = Visibility.Visible;
                    }
                    else
                    {
                        lb[i].Visibility = Visibility.Collapsed;
                    }
                }
            }

        }
    }
}
