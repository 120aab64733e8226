/*
 * Lets the user give the current mouse button one of three DPI functions, cycling, raising or
 * lowering, and lists the profile's DPI levels below the choice. The combo box index, the private
 * mode enum and _dpiFunctionIndex share one order, so an index selects both the mode and the
 * function id sent to the device. ReLoad copies the current button into buttonParamBackup and
 * selects the matching mode; Save sends the chosen function while keeping the prior setting in the
 * backup for Cancel. The level list is rebuilt on every language change, which also reads from the
 * device's ini whether levels carry separate X and Y values.
 */
using BelteTor;
using LangLibrary;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CaldeLor.Pages.FunctionMenu
{
    /// <summary>
    /// Adds nothing to MenuBase; it serves as the XAML root type of the DPI page.
    /// </summary>
    public class MenuDpi : MenuBase
    {
        public MenuDpi()
        {

        }

    }
    /// <summary>
    /// MenuDpiJm.xaml 的交互逻辑
    /// </summary>
    public partial class MenuDpiJm : MenuDpi
    {
        /// <summary>
        /// 判断dpi模式
        /// </summary>
        private enum DpiSelectedMode
        {
            /// <summary>
            /// Values equal the combo box indices and positions in _dpiFunctionIndex; reordering
            /// one requires reordering all.
            /// </summary>
            DpiCycleUp = 0,
            DpiUp = 1,
            DpiDown = 2,
        }

        /// <summary>
        /// The mode last loaded, saved or restored by Cancel; Save stays disabled while the picked
        /// mode equals it and the backup holds that function.
        /// </summary>
        private DpiSelectedMode _initDpiMode;
        /// <summary>
        /// _initDpiMode as it was when Save took the backup; Cancel restores it.
        /// </summary>
        private DpiSelectedMode _backupDpiMode;

        private bool _isXY = false;

        private FunctionIndex[] _dpiFunctionIndex = new FunctionIndex[] { FunctionIndex.DPICycleUp, FunctionIndex.DPIUP, FunctionIndex.DPIDown };

        private int _dpiX;
        public int DpiX
        {
            get => _dpiX;
            set
            {
                _dpiX = value;
                NotifyPropertyChanged("DpiX");
            }
        }
        private int _dpiY;
        public int DpiY
        {
            get => _dpiY;
            set
            {
                _dpiY = value;
                NotifyPropertyChanged("DpiY");
            }
        }

        /// <summary>
        /// 上下文构造方法
        /// </summary>
        /// <param name="mainWindow"></param>
        /// <param name="device"></param>
        public MenuDpiJm(MainWindow mainWindow, BelteTor.DeviceBase device)
        {
            InitializeComponent();
            InitParam(mainWindow, device);
            InitPage();
            // Handlers are attached on Loaded and removed on Unloaded so a detached page ignores
            // global language changes.
            this.Loaded += MenuDpi_Loaded;
            this.Unloaded += MenuDpi_Unloaded;
        }

        /// <summary>
        /// 控件加载函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuDpi_Loaded(object sender, RoutedEventArgs e)
        {
            // 绑定单击事件
            cmbbDpi.SelectionChanged += CmbbDpi_SelectionChanged;

            // LanguageChanged also fills the combo box and level labels, so this first call builds
            // the page's content.
            LanguageChanged();
            Global.LanguageChanged += LanguageChanged;
            return;
        }
        /// <summary>
        /// 界面卸载函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuDpi_Unloaded(object sender, RoutedEventArgs e)
        {
            cmbbDpi.SelectionChanged -= CmbbDpi_SelectionChanged;
            Global.LanguageChanged -= LanguageChanged;
        }

        /// <summary>
        /// 界面初始化
        /// </summary>
        private void InitPage()
        {
        }

        /// <summary>
        /// 语言切换
        /// </summary>
        private void LanguageChanged()
        {
            // The isXY key in section DPI defaults to 0; only 1 turns on separate X and Y display.
            string s = _currentDevice.Ini.GetValue("DPI", "isXY", "0");
            _isXY = ((int.Parse(s) == 1));

            SetCommboboxItem();

            var profile = _currentDevice.CurrentProfile;
            // Levels come from the device's current profile at each language change.
            ShowDpiLevel(profile.DpiParam.DpiValueList, profile.DpiParam.LevelCount);
        }
        private void SetCommboboxItem()
        {
            // Replacing ItemsSource clears the selection, so the previous index, or 0 when none,
            // is restored afterwards.
            int sel = (cmbbDpi.SelectedIndex < 0) ? 0 : cmbbDpi.SelectedIndex;
            
            var list = new List<string>();
            list.Add(LangLibrary.Language.GetText(LangKey.DPICycleSwitch)); //循环切换DPI
            list.Add(LangLibrary.Language.GetText(LangKey.IncreaseDPI)); //增加调高
            list.Add(LangLibrary.Language.GetText(LangKey.ReduceDPI)); //减少降低

            cmbbDpi.ItemsSource = list;
            cmbbDpi.DataContext = this;
            cmbbDpi.SelectedIndex = sel;
        }
        /// <summary>
        /// DPI模式切换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CmbbDpi_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cmbb = sender as ComboBox;

            int sel = cmbb.SelectedIndex;
            // This handles choices made in the open list or with the keyboard; selections set in
            // code by ReLoad or SetCommboboxItem leave Save as it is, or give it the same state.
            // E.g. with the button on DPIUP, picking index 1 disables Save and index 2 enables it.
            if (sel != -1 && (cmbb.IsDropDownOpen == true || cmbb.IsKeyboardFocusWithin))
            {
                //是否存入过配置
                btnSave.IsEnabled = _initDpiMode != (DpiSelectedMode)sel || buttonParamBackup.FunctionId != (byte)_dpiFunctionIndex[sel];
            }
        }
        /// <summary>
        /// 保存配置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            var param = new BelteTor.ButtonParam(_currentDevice);
            // param inherits every field of the old backup not set below; the backup is refreshed
            // with the current button only after that copy.
            param.Copy(buttonParamBackup);
            buttonParamBackup.Copy(_currentDevice.CurrentButton);
            _backupDpiMode = _initDpiMode;
            // All five data bytes are zero; the function id alone selects the DPI action.
            param.Data = new byte[] { 0x00, 00, 0x00, 0x00, 0x00 };
            int sel = cmbbDpi.SelectedIndex;
            param.IsCustom = true;
            // An index outside 0–2 matches no case, leaving the name and function id copied from
            // the backup.
            switch ((DpiSelectedMode)sel)
            {
                case DpiSelectedMode.DpiCycleUp:
                    param.Name = LangLibrary.Language.GetText(LangKey.DPICycleSwitch);
                    param.FunctionId = (byte)FunctionIndex.DPICycleUp;
                    break;

                case DpiSelectedMode.DpiUp:
                    param.Name = LangLibrary.Language.GetText(LangKey.IncreaseDPI);
                    param.FunctionId = (byte)FunctionIndex.DPIUP;
                    break;

                case DpiSelectedMode.DpiDown:
                    param.Name = LangLibrary.Language.GetText(LangKey.ReduceDPI);
                    param.FunctionId = (byte)FunctionIndex.DPIDown;
                    break;
            }
            // On success the saved mode becomes the new reference for the combo box check and only
            // Cancel stays enabled.
            if (_currentDevice.SetKeyButtonFunction(param, false))
            {
                _initDpiMode = (DpiSelectedMode)sel;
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
            // param snapshots the current button so the change report gets the setting being
            // replaced by the backup.
            var param = new BelteTor.KeyButtonParamBase(_currentDevice);
            param.Copy(_currentDevice.CurrentButton);
            if (_currentDevice.SetKeyButtonFunction(buttonParamBackup, false))
            {
                KeyButtonFunctionChanged(buttonParamBackup, param);
                _initDpiMode = _backupDpiMode;
                btnSave.IsEnabled = true;
                btnCancel.IsEnabled = false;
            }
        }

        private void btnDpiConfig_Click(object sender, RoutedEventArgs e)
        {
            // Opens the DPI settings page for the same device; with no main window nothing
            // happens.
            this._mainWindow?.SetCurrentPage(PageIndex.Dpi, this._currentDevice);
        }

        /// <summary>
        /// 重新加载
        /// </summary>
        public override void ReLoad()
        {
            if (_currentDevice.CurrentButton != null)
            {
                buttonParamBackup = new BelteTor.KeyButtonParamBase(_currentDevice);
                buttonParamBackup.Copy(_currentDevice.CurrentButton);
                
                // A button already on a DPI function disables Save since it matches; any other
                // function defaults to cycling with Save enabled so that choice can be stored.
                switch ((FunctionIndex)_currentDevice.CurrentButton.FunctionId)
                {
                    case FunctionIndex.DPICycleUp:
                        _initDpiMode = DpiSelectedMode.DpiCycleUp;
                        btnSave.IsEnabled = false;
                        break;
                    case FunctionIndex.DPIUP:
                        _initDpiMode = DpiSelectedMode.DpiUp;
                        btnSave.IsEnabled = false;
                        break;
                    case FunctionIndex.DPIDown:
                        _initDpiMode = DpiSelectedMode.DpiDown;
                        btnSave.IsEnabled = false;
                        break;


                    default:
                        _initDpiMode = DpiSelectedMode.DpiCycleUp;
                        btnSave.IsEnabled = true;
                        break;
                }

                btnCancel.IsEnabled = false;
                // Set last; the selection handler, if it runs, gives Save the state set above.
                cmbbDpi.SelectedIndex = (int)_initDpiMode;
            }
        }
        /// <summary>
        /// 显示DPI档位
        /// </summary>
        private void ShowDpiLevel(List<int> dpiList, int levelCount)
        {
            // Only six labels exist: levels beyond six are not shown, and labels past levelCount
            // are hidden.
            Label[] lb = new Label[6] { lbLevel1, lbLevel2, lbLevel3, lbLevel4, lbLevel5, lbLevel6 };

            //如果支持XY分开调整
            if (_isXY)
            {
                // dpiList holds an X,Y pair per level, so level i reads entries 2i and 2i+1: [400,
                // 400, 800, 1000] with levelCount 2 shows level 2 as X:800 , Y:1000.
                for (int i = 0; i < 6; i++)
                {
                    if (i < levelCount)
                    {
                        lb[i].Content = string.Format("{0}{1} - X:{2} , Y:{3}", LangLibrary.Language.GetText(LangKey.DpiLevel), i + 1, dpiList[i * 2], dpiList[i * 2 + 1]);
                        lb[i].Visibility = Visibility.Visible;
                    }
                    else
                    {
                        lb[i].Visibility = Visibility.Hidden;
                    }
                }
            }
            else
            {
                // Without XY mode only each pair's first entry is shown, so level 2 of that list
                // shows 800.
                for (int i = 0; i < 6; i++)
                {
                    if (i < levelCount)
                    {
                        lb[i].Content = string.Format("{0}{1} - {2}", LangLibrary.Language.GetText(LangKey.DpiLevel), i + 1, dpiList[i * 2]);
                        lb[i].Visibility = Visibility.Visible;
                    }
                    else
                    {
                        lb[i].Visibility = Visibility.Hidden;
                    }
                }
            }
        }
    }
}
