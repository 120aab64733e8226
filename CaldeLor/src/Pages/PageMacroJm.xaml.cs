/*
 * Edits and records macros for the current device, keeping each macro as a pair of rows: its info
 * in DeviceBase.ObscMacroInfo and its package in DeviceBase.ObscMacroPkg at the same position.
 * While Global.RecordState is Start, raw keyboard and mouse input from MainWindow is encoded into
 * the byte buffer _recodingData, and a matching display row is added to _obscMacroDataRecord. When
 * recording stops, the bytes are checked for complete records, parsed back into rows, stored into
 * the selected package and written to a file by id. Editing actions (insert, copy, delete, move,
 * drag, undo, redo) change the rows shown in lvMacroData, relink key-down and key-up rows through
 * UpdateMacroData, and then save through SaveMacro. Handlers attached in Loaded are detached in
 * Unloaded, and unloading on a JmKeyboard passes a snapshot taken at load, together with the live
 * packages, to a background reconcile.
 */
using LangLibrary;
using BelteTor;
using CaldeLor.Dialogs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using UiLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageMacro.xaml 的交互逻辑
    /// </summary>
    public partial class PageMacroJm : PageMacro
    {
        /// <summary>
        /// Builds a new ObservableCollection whose elements are the Clone() results of the source
        /// items, so the collection object is new even where Clone shares inner data.
        /// </summary>
        public static class Copy
        {
            public static System.Collections.ObjectModel.ObservableCollection<T> DeepCopy<T>(IEnumerable<T> list) where T : ICloneable
            {
                // Clone returns object, so Cast<T> restores the element type. A null list throws
                // from Select before any collection is built.
                return new System.Collections.ObjectModel.ObservableCollection<T>(list.Select(x => x.Clone()).Cast<T>());
            }
        }

        /// <summary>
        /// Snapshot of every macro package, replaced on each Loaded before anything on the page is
        /// edited. On unload it is handed to JmKeyboard.UpdateMacroKeyMemory together with the live
        /// collection so the two states can be compared.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<MacroPackage> backupMacPkg = new System.Collections.ObjectModel.ObservableCollection<MacroPackage>();
        /// <summary>
        /// Fixed random-delay ranges in milliseconds. Each entry's ID equals its position, and
        /// cbxRandomDelayTimes_SelectionChanged finds the entry whose ID equals the combo index.
        /// For example, picking index 3 gives a range of 300 to 500.
        /// </summary>
        public List<RandomDelayInfo> RandomDelayInfos = new List<RandomDelayInfo>()
        {
            new RandomDelayInfo(0, 10,   100),
            new RandomDelayInfo(1, 100,  200),
            new RandomDelayInfo(2, 200,  300),
            new RandomDelayInfo(3, 300,  500),
            new RandomDelayInfo(4, 500,  1000),
            new RandomDelayInfo(5, 10,   200),
            new RandomDelayInfo(6, 10,   300),
            new RandomDelayInfo(7, 10,   400),
            new RandomDelayInfo(8, 10,   500),
            new RandomDelayInfo(9, 10,   1000)
        };
        #region 构造函数
        public PageMacroJm(MainWindow mainWindow, DeviceBase device)
        {
            // The base InitParam runs first. InitParameters then binds the delay and insert
            // controls and reads the hotkey, and InitPage binds the lists. Only the Loaded,
            // Unloaded, macro-list and record-button handlers are attached here; the others are
            // attached in Loaded so that Unloaded can pair with them.
            InitializeComponent();
            this.InitParam(mainWindow, device);
            #region 初始化参数
            this.InitParameters();
            #endregion
            #region 页面初始化
            this.InitPage();
            #endregion
            #region 事件
            this.Loaded += new RoutedEventHandler(this.PageMacro_Loaded);
            this.Unloaded += new RoutedEventHandler(this.PageMacro_Unloaded);
            this.lvMacro.SelectionChanged += new SelectionChangedEventHandler(this.lvMacro_SelectionChanged);
            this.btnRecord.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(this.btnRecord_PreviewMouseLeftButtonDown);
            this.btnRecord.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(this.btnRecord_PreviewMouseLeftButtonUp);
            #endregion
        }
        #endregion

        protected override int MAX_MACRO_ITEM
        {
            // Limit on the number of valid actions in one macro. It is compared against
            // JmDeviceBase.GetValidActionCount to disable the record button and to stop a
            // recording that is running.
            get { return 70; }
        }

        protected override int MAX_DELAY_TIME
        {
            // Upper clamp used by every delay box on the page: 65535 when fm is QfDevice or
            // JmDevice, otherwise 99999. The digit checks allow at most five digits, so only the
            // first case can actually clamp. For example, 70000 becomes 65535.
            get 
            {
                if (fm is QfDevice || fm is JmDevice)
                {
                    return 65535;
                }
                else
                    return 99999; 
            }
        }

        private int MIN_DELAY_TIME
        {
            // Lower clamp for the delay boxes: 10 when fm is QfDevice or JmDevice, otherwise 0.
            // For example, typing 5 on such a device turns into 10 when the value is checked.
            get
            {
                if (fm is QfDevice || fm is JmDevice)
                {
                    return 10;
                }
                else
                    return 0;
            }
        }
        #region 事件处理
        private void PageMacro_Loaded(object sender, RoutedEventArgs e)
        {
            // Text and colours are refreshed before the handlers are attached. LanguageChanged
            // also sets lvMacro.SelectedIndex to -1, so each load starts with no macro selected
            // and an empty data list.
            this.LanguageChanged();
            this.ThemeChanged();
            this.MouseDown += new MouseButtonEventHandler(this.PageMacro_MouseDown);
            this.lvMacroData.DragOver += new DragEventHandler(this.lvMacroData_DragOver);
            this.lvMacroData.Drop += new DragEventHandler(this.lvMacroData_Drop);
            this.lvMacroData.SelectionChanged += new SelectionChangedEventHandler(this.lvMacroData_SelectionChanged);
            // ControlEventSetter events are static and are raised by controls inside the list
            // templates. A static event keeps a reference to this page until the handler is
            // removed, which is why Unloaded removes each one; otherwise a reloaded page would
            // also run them a second time.
            ControlEventSetter.buttonClick += this.btnMore_Click;
            ControlEventSetter.previewRightButtonUpClick += this.MacroItem_PreviewMouseRightButtonUp;
            ControlEventSetter.tbGetFocus += this.tbStyleDelay_GetFocus;
            ControlEventSetter.tbPreviewTextInput += this.tbDelay_TextInput;
            ControlEventSetter.tbLostFocus += this.tbStyleDelay_LostFocus;
            ControlEventSetter.macroVisbleChanged += this.macroVisible_CheckedChanged;
            this.chkbMouse.Checked += new RoutedEventHandler(this.chkbInsertEvent_Checked);
            this.chkbKeyboard.Checked += new RoutedEventHandler(this.chkbInsertEvent_Checked);
            this.chkbInsertDelay.Checked += new RoutedEventHandler(this.chkbInsertEvent_Checked);
            this.chkbDelayDefalut.Checked += new RoutedEventHandler(this.chkbDelayDefalut_Checked);

            // Raw input from the main window is routed to ParseMouseData and ParseKeyboardData.
            // Those methods decide whether the input is an insert capture or a recording step.
            MainWindow.MouseDataArrived += MouseDataArrived;
            MainWindow.KbdDataArrived += KeyboardDataArrived;

            this.chkbRandomDelay.Checked += new RoutedEventHandler(this.ChkbRandomDelay_Checked);
            this.chkbRandomDelay.Unchecked += new RoutedEventHandler(this.ChkbRandomDelay_UnChecked);

            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;

            // The snapshot is taken before the binding counts are cleared and each device re-runs
            // CheckMacroFunction. The same loop runs again on unload and after a macro is deleted.
            backupMacPkg = Copy.DeepCopy(DeviceBase.ObscMacroPkg);
            DeviceBase.ClearMacroBindingCount();

            foreach (var device in Global.AllDevices)
            {
                device.CheckMacroFunction();
            }
            // The random-delay controls are shown or hidden only when the current device
            // implements IJmKbdMulitiHighFunction. For other devices their visibility is left
            // unchanged.
            var device_rdl = Global.CurrDevice as IJmKbdMulitiHighFunction;
            if(null!=device_rdl)
                this.RandomDelayShow(device_rdl.IsSupportRandomDelay);
        }

        private void PageMacro_Unloaded(object sender, RoutedEventArgs e)
        {
            // Each subscription made in Loaded is removed here with a matching handler, including
            // the random-delay Unchecked handler further down.
            this.MouseDown -= new MouseButtonEventHandler(this.PageMacro_MouseDown);
            this.lvMacroData.DragOver -= new DragEventHandler(this.lvMacroData_DragOver);
            this.lvMacroData.Drop -= new DragEventHandler(this.lvMacroData_Drop);
            this.lvMacroData.SelectionChanged -= new SelectionChangedEventHandler(this.lvMacroData_SelectionChanged);
            ControlEventSetter.buttonClick -= this.btnMore_Click;
            ControlEventSetter.previewRightButtonUpClick -= this.MacroItem_PreviewMouseRightButtonUp;
            ControlEventSetter.tbGetFocus -= this.tbStyleDelay_GetFocus;
            ControlEventSetter.tbPreviewTextInput -= this.tbDelay_TextInput;
            ControlEventSetter.tbLostFocus -= this.tbStyleDelay_LostFocus;
            ControlEventSetter.macroVisbleChanged -= this.macroVisible_CheckedChanged;
            this.chkbMouse.Checked -= new RoutedEventHandler(this.chkbInsertEvent_Checked);
            this.chkbKeyboard.Checked -= new RoutedEventHandler(this.chkbInsertEvent_Checked);
            this.chkbInsertDelay.Checked -= new RoutedEventHandler(this.chkbInsertEvent_Checked);
            this.chkbDelayDefalut.Checked -= new RoutedEventHandler(this.chkbDelayDefalut_Checked);
            MainWindow.MouseDataArrived -= MouseDataArrived;
            MainWindow.KbdDataArrived -= KeyboardDataArrived;

            this.chkbRandomDelay.Checked -= new RoutedEventHandler(this.ChkbRandomDelay_Checked);

            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;

            this.chkbRandomDelay.Unchecked -= new RoutedEventHandler(this.ChkbRandomDelay_UnChecked);


            //每次退出记录页时，判断矫正宏
            if (CurrentDevice is JmKeyboard)
            {
                // On a JmKeyboard, the device memory is reconciled on a separate thread that
                // compares the load-time snapshot with the current packages, so leaving the page
                // does not wait for it.
                Thread updateMacroThread = new Thread(UpdateMacroKeyMemory);
                updateMacroThread.Start();
            }

            // Clearing the time stamp leaves the next measured delay to start from a fresh
            // GetCurrentTime call made at record start or page construction.
            _timePre = 0;
            foreach (var device in Global.AllDevices)
            {
                device.CheckMacroFunction();
            }
        }
        /// <summary>
        /// 矫正键盘记忆的宏
        /// </summary>
        public void UpdateMacroKeyMemory()
        {
            // For any device that is not a JmKeyboard the cast gives null and nothing happens.
            var device = CurrentDevice as JmKeyboard;
            if (null!= device)
                device.UpdateMacroKeyMemory(this.backupMacPkg, DeviceBase.ObscMacroPkg);
        }
        //获取或丢失焦点引起控件中的参数丢失
        private void PageMacro_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A click on the page background while a delay box has focus fills an empty box with
            // 10 and moves focus to its check box. The box's LostFocus handler then validates the
            // value.
            if (chkbDelayDefalut.IsChecked == true && tbDelay.IsFocused)
            {
                if (tbDelay.Text == "")
                {
                    tbDelay.Text = "10";
                }
                chkbDelayDefalut.Focus();
            }
            if (chkbInsertDelay.IsChecked == true && tbInsertParam.IsFocused)
            {
                if (tbInsertParam.Text == "")
                {
                    tbInsertParam.Text = "10";
                }
                chkbInsertDelay.Focus();
            }
        }

        public override void btnRecord_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // This is half of the record state machine. Pressing in Stop only moves to Ready.
            // Pressing in Start is left unchanged by the switch and then caught by the check
            // below, so a single press never goes from Stop all the way to Stop. The hotkey and
            // the full-macro paths call this and then the button-up handler to act like a click.
            switch (Global.RecordState)
            {
                case Global.RecordStateIndex.Stop:
                    Global.RecordState = Global.RecordStateIndex.Ready;   //进入准备模式
                    break;
                case Global.RecordStateIndex.Start:
                    break;
                case Global.RecordStateIndex.Ready:
                    break;
                default:
                    break;
            }
            if (Global.RecordState == Global.RecordStateIndex.Start)  //如果在开始状态时点击则结束录制
            {
                Global.RecordState = Global.RecordStateIndex.Stop;   //进入停止状态
                // Trims _recodingData down to complete records and empties the displayed record
                // list. The count it returns is not used here.
                VerifyMacroKeyData();
            }
            return;
        }

        public override void btnRecord_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Acts on the state that the button-down handler just set. Stop finishes a recording
            // and Ready starts one; Start and any other state do nothing.
            switch (Global.RecordState)
            {
                case Global.RecordStateIndex.Stop:
                    // Hotkeys are unblocked, the page's own record button comes back and the main
                    // window mask is hidden, whether or not anything was recorded.
                    DataSource.BlockHotKeys(MainWindow.Handle, false);
                    this.btnRecord.Visibility = Visibility.Visible;
                    this._mainWindow.gdMask.Visibility = Visibility.Hidden;
                    if (_recodingData.Count > 0)
                    {
                        // The conversion starts from an empty row list. _dictLink, _dictKeycode
                        // and _preMouseButtonState are passed by ref so that MacroItem2MacroData
                        // can pair down and up events across the whole stream.
                        _obscMacroDataRecord.Clear();
                        _dictLink.Clear();
                        _dictKeycode.Clear();
                        _preMouseButtonState = 0;
                        int dataLength = _recodingData.Count;
                        // The verified bytes are copied into a MacroBase sized to their count, and
                        // parse_macro_data fills EventList from them.
                        MacroBase macroSource = new MacroBase(0, (uint)dataLength);
                        for (int i = 0; i < dataLength; i++)
                        {
                            macroSource.Data[i] = _recodingData[i];
                        }
                        macroSource.parse_macro_data();
                        int itemIndex = 0;   //已转换的数据条数
                        // Each event is converted with the id of the event after it, or 0 for the
                        // last one. A null result adds no row, so itemIndex counts only the rows
                        // actually added.
                        for (int i = 0; i < macroSource.EventList.Count; i++) //转全新数据
                        {
                            // Holds the id of the following event, defaulting to 0 when this is
                            // the last event.
                            int nextEvent = 0;   //记录下一条数据的event值
                            if ((i + 1) < macroSource.EventList.Count)
                            {
                                nextEvent = macroSource.EventList[i + 1].evt_id;
                            }
                            var md = MacroBase.MacroItem2MacroData(macroSource.EventList[i], nextEvent, _obscMacroDataRecord, itemIndex, ref _preMouseButtonState, ref _dictLink, ref _dictKeycode, Global.theme);
                            if (null != md)
                            {
                                _obscMacroDataRecord.Add(md);
                                itemIndex++;
                            }
                        }
                        // 重新赋值链接ID
                        int linkShift = _macroDatasBackup.Count;
                        // _dictLink pairs positions within the new rows. Each is shifted by the
                        // number of backed-up rows because the new rows are later appended after
                        // them. For example, with 4 old rows and the pair (0,1), the rows get
                        // LinkId 5 and 4, which are their final positions 4 and 5 cross-linked.
                        foreach (var item in _dictLink)
                        {
                            _obscMacroDataRecord[item.Key].LinkId = item.Value + linkShift;
                            _obscMacroDataRecord[item.Value].LinkId = item.Key + linkShift;
                        }
                        //  这里是输入原有宏流程的继续时调用
                        if (lvMacro.SelectedIndex == -1)
                        {
                            // With no macro selected, a new macro named "Macro N" is created and
                            // selected. Selecting it reloads lvMacroData, but the recorded rows
                            // stay in _obscMacroDataRecord for the store below.
                            var items2 = lvMacro.ItemsSource as System.Collections.ObjectModel.ObservableCollection<MacroInfo>;
                            this.CreateMacro(items2, "");
                        }
                        else
                        {
                            // 将原来和录制得到数据相结合，使用线程对象后导致变量没有更新，必须重新赋值
                            _macroDatasBackup.AddRange(_obscMacroDataRecord);
                            // The old rows followed by the new ones are put back into the record
                            // collection, and IDs are renumbered from 0 so that each ID matches
                            // its position.
                            _obscMacroDataRecord.Clear();
                            int i = 0;
                            foreach (var item in _macroDatasBackup)
                            {
                                item.ID = i;
                                _obscMacroDataRecord.Add(item);
                                i++;
                            }
                        }
                        //记录到宏参数信息中
                        DeviceBase.ObscMacroPkg[lvMacro.SelectedIndex].macroData = ToolLibrary.ObjectOperator.Clone(_obscMacroDataRecord);
                        // The package and the list each get their own clone of the rows. SaveMacro
                        // later writes whatever the list shows into the package at
                        // lvMacro.SelectedIndex and to the file.
                        lvMacroData.ItemsSource = ToolLibrary.ObjectOperator.Clone(_obscMacroDataRecord);
                        SaveMacro();
                        _obscMacroDataRecord.Clear();  //清除录制数据，释放内存
                        DataSource.SetMouseFileter(false);
                    }
                    else
                    {
                        // When no complete bytes are left, the backed-up rows are put back into
                        // the collection that VerifyMacroKeyData emptied. In a fresh recording the
                        // backup is empty, so the list stays empty.
                        foreach (var item in _macroDatasBackup)
                        {
                            _obscMacroDataRecord.Add(item);
                        }
                    }
                    break;
                case Global.RecordStateIndex.Ready:    
                    // Each recording starts with an empty byte buffer and no mouse buttons marked
                    // as held.
                    _recodingData.Clear();
                    _mouseButtonState = 0;
                    int count = lvMacroData.Items.Count;
                    // An empty list means a fresh recording: the record collection itself becomes
                    // the list source, so captured rows appear live. Otherwise the collection the
                    // list already shows becomes the record collection and its rows are copied to
                    // _macroDatasBackup, so new rows follow the old ones.
                    if (0 == count)  //新开始一段宏录制，清空备份的数据
                    {
                        lvMacroData.ItemsSource = _obscMacroDataRecord;
                        _macroDatasBackup.Clear();
                    }
                    else   //在原有宏流程上继续录制
                    {
                        _obscMacroDataRecord = lvMacroData.ItemsSource as System.Collections.ObjectModel.ObservableCollection<MacroData>;
                        BackupMacroData(lvMacroData.ItemsSource as System.Collections.ObjectModel.ObservableCollection<MacroData>);
                        lvMacroData.ItemsSource = _obscMacroDataRecord;
                    }
                    //改变按钮形状颜色
                    DataSource.BlockHotKeys(MainWindow.Handle, true);
                    // Hotkeys are blocked so recorded keys do not fire them. The button-up handler
                    // releases them when the state is Stop.
                    if (null != _mainWindow)
                    {
                        _mainWindow.gdMask.Visibility = Visibility.Visible;
                        //按钮显示在顶层
                        Point p = this.btnRecord.TransformToAncestor(_mainWindow).Transform(new Point(0, 0));//转换
                        _mainWindow.btnRecord.Margin = new Thickness(p.X, p.Y, 0, 0);
                        this.btnRecord.Visibility = Visibility.Collapsed;
                        _mainWindow.Focus();
                        if (Global.theme.Mode == ThemeColorIndex.Dark)
                        {
                            _mainWindow.btnRecord.Background = new SolidColorBrush(Color.FromRgb(67, 67, 67));
                            _mainWindow.btnRecord.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                        }
                        else
                        {
                            _mainWindow.btnRecord.Background = new SolidColorBrush(Color.FromRgb(208, 208, 208));
                            _mainWindow.btnRecord.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                        }
                    }
                    // In realtime delay mode a modal countdown dialog, created with 3 and the
                    // hotkey id, blocks here. The time stamp is taken after it closes, so the
                    // first measured delay starts from the end of the countdown.
                    if (_delayMode.Mode == DelayModeIndex.Realtime)  //实时延时模式下，需要的操作
                    {
                        _mainWindow.bdMask.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#80000000");
                        CountdownDlg cd = new CountdownDlg(3, _hotKeyId);
                        cd.ShowInTaskbar = false;
                        cd.Owner = _mainWindow;
                        cd.ShowDialog();
                        ToolLibrary.TimerEx.GetCurrentTime(out _timePre);   //获取当前时间，用于实时延时模式下的时间计算                   
                    }
                    _mainWindow.bdMask.Background = Global.theme.Mode == ThemeColorIndex.Dark ? new SolidColorBrush(Color.FromArgb(0, 0, 0, 0)) : new SolidColorBrush(Color.FromArgb(0x30, 0xFF, 0xFF, 0xFF));
                    // Start is set last, so input that arrives during the setup and the countdown
                    // is ignored by both parse methods, which return unless the state is Start.
                    Global.RecordState = Global.RecordStateIndex.Start;   //改为开始录制状态
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 页面相关参数的初始化
        /// </summary>
        private void InitParameters()
        {
            //启动程序，默认延时一个实时模式下的值
            ToolLibrary.TimerEx.GetCurrentTime(out _timePre);   //获取当前时间，用于延时模式下的时间计算 
            #region 录制延时初始化
            // The two delay check boxes, the delay text box and the random-delay check box share a
            // single _delayMode object as DataContext, so all of them read and change the same
            // mode and value.
            _delayMode.Mode = DelayModeIndex.Realtime;
            chkbDelay.DataContext = _delayMode;
            chkbDelayDefalut.DataContext = _delayMode;
            tbDelay.DataContext = _delayMode;
            chkbRandomDelay.DataContext = _delayMode;
            #endregion
            #region 插入宏初始化
            // The three insert-type check boxes share _insertEvent. The insert button starts
            // disabled until there is capture text and a selected macro.
            _insertEvent.EventType = InsertEventIndex.Keyboard;
            chkbMouse.DataContext = _insertEvent;
            chkbKeyboard.DataContext = _insertEvent;
            chkbInsertDelay.DataContext = _insertEvent;
            btnInsertEvent.IsEnabled = false;
            #endregion
            
            // The random range controls start dimmed and disabled; ChkbRandomDelay_Checked enables
            // them.
            this.lbRandRange.Opacity = 0.5;
            this.cbxRandomDelayTimes.Opacity = 0.5;
            this.cbxRandomDelayTimes.IsEnabled = false;
            // With the flag set, the call below does not move focus into the insert box during
            // construction, and the call clears the flag for later changes.
            this._isFirstLoadPage = true;  //第一次加载页面
            chkbInsertEvent_Checked(null, null);  //根据默认选项决定插入宏窗体内显示
            // The recording hotkey is read from the ini section "System", key "RecordingKey", with
            // default "41". ParseKeyboardData compares it with the usage id of each key. A value
            // that is not a number makes int.Parse throw here.
            _hotKeyId = int.Parse(Global.Ini.GetValue("System", "RecordingKey", "41"));
        }

        /// <summary>
        /// 页面初始化
        /// </summary>
        /// <returns></returns>
        private void InitPage()
        {
            // The undo, redo and reload buttons take _macroOperate as DataContext, while the copy,
            // delete and clear buttons take this page.
            btnCopy.DataContext = this;
            btnDelete.DataContext = this;
            btnClear.DataContext = this;
            btnClear.IsEnabled = false;
            btnClear.Visibility = Visibility.Visible;
            btnReload.DataContext = _macroOperate;
            btnUndo.DataContext = _macroOperate;
            btnRedo.DataContext = _macroOperate;
            // The drag manager's DisableDrop and IndexUnderDragCursor are used by the DragOver and
            // Drop handlers below.
            _dragMgr = new ListViewDragDropManager<MacroData>(this.lvMacroData);

            lvMacroData.DataContext = this;
            //加载宏组名称到面板中
            lvMacro.ItemsSource = DeviceBase.ObscMacroInfo;
            this.SetMacroNameFuntionButtonState();
            this.SetMacroDataFuntionButtonState();

            InitRandomDelays();
        }

        /// <summary>
        /// 刷新语言
        /// </summary>
        private void LanguageChanged()
        {
            // The three check box labels are rebuilt as "text (delay)" in the current language.
            chkbDelayDefalut.Content = System.String.Format("{0} ({1})", LangLibrary.Language.GetText(LangKey.DefaultDelay), LangLibrary.Language.GetText(LangKey.Delay));
            chkbRandomDelay.Content = System.String.Format("{0} ({1})", LangLibrary.Language.GetText(LangKey.RandomDelay), LangLibrary.Language.GetText(LangKey.Delay));
            chkbInsertDelay.Content = System.String.Format("{0} ({1})", LangLibrary.Language.GetText(LangKey.InputDelayTime), LangLibrary.Language.GetText(LangKey.Delay));
            string[] cmbbItem = new string[] { LangLibrary.Language.GetText(LangKey.BeforeCurrentPos), LangLibrary.Language.GetText(LangKey.AfterCurrentPos) };
            // Index 0 is "before current position" and index 1 is "after". InsertMacroItem
            // receives this index as insertMode.
            cmbbInsertPos.ItemsSource = cmbbItem;
            cmbbInsertPos.SelectedIndex = 0;
            // Each language change also deselects the macro, which empties lvMacroData through
            // lvMacro_SelectionChanged.
            lvMacro.SelectedIndex = -1;
            foreach (var item in DeviceBase.ObscMacroInfo)
            {
                // The key and item labels of every macro entry are replaced with the texts for the
                // new language.
                item.BindingKey = LangLibrary.Language.GetText(LangKey.KEY);
                item.ItemKey = LangLibrary.Language.GetText(LangKey.ITEM);
            }
            // Russian gets a wider record button and a smaller list font, French only the smaller
            // font, and every other language the default sizes.
            if (LangLibrary.Language.LangId == LanguageIndex.Russian)
            {
                lbMacList.FontSize = 12;
                btnRecord.Width = 180;
            }
            else if (LangLibrary.Language.LangId == LanguageIndex.French)
            {
                lbMacList.FontSize = 12;
                btnRecord.Width = 130;
            }
            else
            {
                btnRecord.Width = 130;
                lbMacList.FontSize = 14;
            }
        }

        /// <summary>
        /// 刷新皮肤
        /// </summary>
        private void ThemeChanged()
        {
            // The dark and light branches set the same controls and differ only in brushes and in
            // the icon paths stored in each button's Tag. The record button's image path is the
            // same in both.
            if (Global.theme.Mode == ThemeColorIndex.Dark)
            {
                this.bdMacroList.Background = this.bdMacroItemList.Background = this.bdMacroParam.Background = this.lvMacro.Background = this.lvMacroData.Background = new SolidColorBrush(Color.FromRgb(43, 43, 43));
                this.cmbbInsertPos.Background = this.cbxRandomDelayTimes.Background = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                this.cmbbInsertPos.Foreground = this.cbxRandomDelayTimes.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                this.lvMacro.Foreground = this.lvMacroData.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                this.tbInsertParam.Foreground = this.tbDelay.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                this.tbInsertParam.Background = this.tbDelay.Background = new SolidColorBrush(Color.FromRgb(43, 43, 43));
                this.btnDel.Tag = "/Images/SmallButton/Macro_Del.png";
                this.btnImport.Tag = "/Images/SmallButton/Macro_Import.png";
                this.btnExport.Tag = "/Images/SmallButton/Macro_Export.png";
                this.btnAdd.Tag = "/Images/SmallButton/Macro_Add.png";
                this.btnInsert.Tag = "/Images/SmallButton/Macro_Insert.png";
                this.btnCopy.Tag = "/Images/SmallButton/Macro_Copy.png";
                this.btnDelete.Tag = "/Images/SmallButton/Macro_Delete.png";
                this.btnClear.Tag = "/Images/SmallButton/Macro_Clear.png";
                this.btnReload.Tag = "/Images/SmallButton/Macro_Reload.png";
                this.btnUndo.Tag = "/Images/SmallButton/Macro_Undo.png";
                this.btnRedo.Tag = "/Images/SmallButton/Macro_Redo.png";
                this.btnRecord.Tag = "/Images/Start_Record.png";
            }
            else
            {
                this.bdMacroList.Background = this.bdMacroItemList.Background = this.bdMacroParam.Background = this.lvMacro.Background = this.lvMacroData.Background = new SolidColorBrush(Color.FromRgb(224, 224, 224));
                this.cmbbInsertPos.Background = this.cbxRandomDelayTimes.Background = new SolidColorBrush(Global.COLOR_WHITE);
                this.cmbbInsertPos.Foreground = this.cbxRandomDelayTimes.Foreground = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                this.lvMacro.Foreground = this.lvMacroData.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                this.tbInsertParam.Foreground = this.tbDelay.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                this.tbInsertParam.Background = this.tbDelay.Background = new SolidColorBrush(Global.COLOR_WHITE);
                this.btnDel.Tag = "/Images/SmallButton/Macro_Del_Light.png";
                this.btnImport.Tag = "/Images/SmallButton/Macro_Import_Light.png";
                this.btnExport.Tag = "/Images/SmallButton/Macro_Export_Light.png";
                this.btnAdd.Tag = "/Images/SmallButton/Macro_Add_Light.png";
                this.btnInsert.Tag = "/Images/SmallButton/Macro_Insert_Light.png";
                this.btnCopy.Tag = "/Images/SmallButton/Macro_Copy_Light.png";
                this.btnDelete.Tag = "/Images/SmallButton/Macro_Delete_Light.png";
                this.btnClear.Tag = "/Images/SmallButton/Macro_Clear_Light.png";
                this.btnReload.Tag = "/Images/SmallButton/Macro_Reload_Light.png";
                this.btnUndo.Tag = "/Images/SmallButton/Macro_Undo_Light.png";
                this.btnRedo.Tag = "/Images/SmallButton/Macro_Redo_Light.png";
                this.btnRecord.Tag = "/Images/Start_Record.png";
            }
            // The rows shown get the new theme. Assigning Show to itself runs its setter again
            // after SetTheme has changed the row's theme.
            var items = lvMacroData.ItemsSource as System.Collections.ObjectModel.ObservableCollection<MacroData>;
            if(null!=items)
            {
                foreach (var item in items)
                {
                    item.SetTheme(Global.theme);
                    item.Show = item.Show;
                }
            }
        }

        /// <summary>
        /// 验证录制的宏数据格式是否完整
        /// </summary>
        private int VerifyMacroKeyData()
        {
            // Walks _recodingData as a series of records whose first byte selects the record
            // length, counting the first byte itself. The lengths match what this page writes:
            // 0x04 and 0x05 are 2 bytes, 0x01 is 2, 0x0A, 0x0B and 0x0C are 2, 3 and 4, and 0x0D
            // is 5. Each record is wrapped in a MacroDataCheck.
            List<MacroDataCheck> listMdc = new List<MacroDataCheck>();
            byte[] dataBytes = _recodingData.ToArray();
            int dataLength = _recodingData.Count;
            int x = 0;
            // i advances by the length chosen in the switch. A 0x00, 0xFE or unlisted first byte
            // sets i to dataLength with x at 0, which ends the scan.
            for (int i = 0; i < dataLength; i += x) //检查宏数据是否完整
            {
                x = 0;
                switch (_recodingData[i])
                {
                    case 0x01:
                        x = 2;
                        listMdc.Add(new MacroDataCheck(i, x, dataBytes));
                        break;
                    case 0x03:
                        x = 5;
                        listMdc.Add(new MacroDataCheck(i, x, dataBytes));
                        break;
                    case 0x0A:
                        x = 2;
                        listMdc.Add(new MacroDataCheck(i, x, dataBytes));
                        break;
                    case 0x0B:
                        x = 3;
                        listMdc.Add(new MacroDataCheck(i, x, dataBytes));
                        break;
                    case 0x0C:
                        x = 4;
                        listMdc.Add(new MacroDataCheck(i, x, dataBytes));
                        break;
                    case 0x0D:
                        x = 5;
                        listMdc.Add(new MacroDataCheck(i, x, dataBytes));
                        break;
                    case 0x0E:
                        x = 6;
                        listMdc.Add(new MacroDataCheck(i, x, dataBytes));
                        break;
                    case 0x00:
                    case 0xFE:
                        i = dataLength;
                        break;
                    case 0x05:
                        x = 2;
                        listMdc.Add(new MacroDataCheck(i, x, dataBytes));
                        break;
                    case 0x04:
                        x = 2;
                        listMdc.Add(new MacroDataCheck(i, x, dataBytes));
                        break;
                    case 0x09:
                        x = 3;
                        listMdc.Add(new MacroDataCheck(i, x, dataBytes));
                        break;
                    case 0x08:
                        x = 3;
                        listMdc.Add(new MacroDataCheck(i, x, dataBytes));
                        break;
                    case 0x07:
                        x = 2;
                        listMdc.Add(new MacroDataCheck(i, x, dataBytes));
                        break;
                    case 0x06:
                        x = 2;
                        listMdc.Add(new MacroDataCheck(i, x, dataBytes));
                        break;
                    case 0x02:
                        x = 2;
                        listMdc.Add(new MacroDataCheck(i, x, dataBytes));
                        break;
                    case 0x0F:
                        x = 2;
                        listMdc.Add(new MacroDataCheck(i, x, dataBytes));
                        break;
                    case 0x10:
                        x = 2;
                        listMdc.Add(new MacroDataCheck(i, x, dataBytes));
                        break;
                    default:
                        i = dataLength;
                        break;
                }
            }

            // The buffer is rebuilt from scratch, so only records judged complete survive, in
            // their original order.
            List<MacroDataCheck> listMdcRecreate = new List<MacroDataCheck>();
            _recodingData.Clear();
            // This also empties the displayed record list. The button-up handler rebuilds it from
            // the bytes kept here, or, when none are kept, from the rows backed up before recording.
            _obscMacroDataRecord.Clear();
            foreach (var item in listMdc)
            {
                // An incomplete record searches for a later partner that is also still incomplete.
                // A matched partner is marked complete too, so when the outer loop reaches it, it
                // is kept without another search.
                if (!item.Integrity)               //该项不完整
                {
                    foreach (var item2 in listMdc)  //寻找该正确项
                    {
                        // Records whose Evt is 0x01 and whose state code is not zero pair with the
                        // first later incomplete record whose state code is 0.
                        if (item.Evt == 0x01 && item.StateCode != 0x00) //将上下滚轮的上推，下推组合在一起
                        {
                            if (item2.Pos > item.Pos && item2.StateCode == 0x00 && !item2.Integrity)
                            {
                                item.Integrity = item2.Integrity = true;
                                break;
                            }
                        }
                        else if (item.Evt == 4 ||      //组合with shift or with ctrl or with Left Win
                                 item.Evt == 6 ||
                                 item.Evt == 8 ||
                                 item.Evt == 15 
                            )
                        {
                            // Evt 4, 6, 8 or 15 pairs with the first later incomplete record whose
                            // Evt is one greater and whose StateCode is the same. For example, a
                            // 0x04 record at position 2 pairs with a later 0x05 record that has
                            // the same code.
                            if (item2.Pos > item.Pos && item2.Evt == item.Evt + 1 && item2.StateCode == item.StateCode && !item2.Integrity)
                            {
                                item.Integrity = item2.Integrity = true;
                                break;
                            }
                        }
                    }
                }
                // A record still incomplete after the search is dropped; complete ones are copied
                // back byte by byte.
                if (item.Integrity)
                {
                    for (int i = 0; i < item.Data.Length; i++) //转入有效数据队列中
                    {
                        _recodingData.Add(item.Data[i]);
                    }
                    listMdcRecreate.Add(item);
                }
            }
            // Returns the number of records kept.
            return listMdcRecreate.Count;
        }
        /// <summary>
        /// 记录一次宏，在delegate方法中使用
        /// </summary>
        private void SaveMacro()
        {
            // The write runs on a background thread after at least 20 ms, once the calling handler
            // has returned. It saves whatever lvMacroData shows at that moment, not a copy taken
            // here.
            Thread thread = new Thread(delegate()
            {
                Thread.Sleep(20);
                WriteMacroData();
            });
            thread.IsBackground = true;
            thread.Start();
        }

        private void WriteMacroData()
        {
            // The work is marshalled to the UI thread. It needs a selected macro and a list source
            // of type ObservableCollection<MacroData>; with SelectedIndex -1 the package indexer
            // throws.
            this.Dispatcher.Invoke(new Action(delegate
            {
                var items = lvMacroData.ItemsSource as System.Collections.ObjectModel.ObservableCollection<MacroData>;
                var item = lvMacro.SelectedItem as MacroInfo;
                // Both lists are disabled while the package and file are updated, so the selection
                // cannot move to another macro partway through.
                lvMacro.IsEnabled = false;
                lvMacroData.IsEnabled = false;

                DeviceBase.ObscMacroPkg[lvMacro.SelectedIndex].macroData = ToolLibrary.ObjectOperator.Clone(items);
                item.ItemCount = items.Count;
                // A macro with no rows has its Binding reset to 0.
                if (0 == item.ItemCount)
                {
                    item.Binding = 0;
                }
                DeviceBase.ObscMacroPkg[lvMacro.SelectedIndex].macroInfo = item;
                //记录到宏参数信息中
                if (ExportMacro(DeviceBase.ObscMacroPkg[lvMacro.SelectedIndex]))
                {
                    this.btnClear.IsEnabled = item.ItemCount > 0;
                }
                lvMacro.IsEnabled = true;
                lvMacroData.IsEnabled = true;
                // Recording and inserting stay possible only while the number of valid actions is
                // below MAX_MACRO_ITEM.
                int count = JmDeviceBase.GetValidActionCount(items);
                this.btnRecord.IsEnabled = count < MAX_MACRO_ITEM;
                if (!this.btnRecord.IsEnabled)
                {
                    this.btnInsertEvent.IsEnabled = false;
                }
            }));
        }
        /// <summary>
        /// 备份宏数据(多次插入宏)
        /// </summary>
        /// <param name="datas"> 宏的采集数据</param>
        /// <returns></returns>
        private void BackupMacroData(System.Collections.ObjectModel.ObservableCollection<MacroData> datas)
        {
            // _macroDatasBackup ends up as a new list holding the same MacroData objects, not
            // clones. The ID renumbering during the record merge therefore changes these same
            // rows.
            _macroDatasBackup.Clear();
            MacroData[] mds = new MacroData[datas.Count];
            datas.CopyTo(mds, 0);
            _macroDatasBackup = new List<MacroData>(mds);
        }
        /// <summary>
        /// 宏组改变并按名称显示
        /// </summary>
        private void lvMacro_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An index of -1 or one beyond the info list empties the data list and disables the
            // clear button.
            int index = (sender as ListView).SelectedIndex;
            if (-1 == index || index>= DeviceBase.ObscMacroInfo.Count)
            {
                lvMacroData.ItemsSource = null;
                this.btnClear.IsEnabled = false;
                return;
            }
            // Switching macros drops the undo/redo history and the link state left from the
            // previous macro, so no pairing crosses macros.
            _macroOperate.Clear();         //清除管理撤销重做的队列
            this.SetMacroNameFuntionButtonState();    //设置宏名字相关的功能按钮状态
            //清楚记录临时量
            this._dictLink.Clear();
            this._dictKeycode.Clear();
            this._preMouseButtonState = 0;
            lvMacroData.ItemsSource = null;            //为了解决lvMacroData中宏不显示问题，不知道为什么，一定要先清空才刷新
            // The list shows the result of MacroBase.CopyJmMacro for the package's rows. Edits
            // reach the package only through a later save.
            lvMacroData.ItemsSource = MacroBase.CopyJmMacro(DeviceBase.ObscMacroPkg[index].macroData);
            lvMacroData.SelectedIndex = -1;        //获取宏数据时，不显示选中状态
            // The valid-action count of the selected macro decides whether recording is possible.
            // When it is not, insert is disabled as well.
            int count = JmDeviceBase.GetValidActionCount(DeviceBase.ObscMacroPkg[index].macroData);
            this.btnRecord.IsEnabled = count < MAX_MACRO_ITEM;
            if (!this.btnRecord.IsEnabled)
            {
                this.btnInsertEvent.IsEnabled = false;
            }
            this.SetMacroDataFuntionButtonState();  //设置宏数据相关的功能按钮状态
        }

        /// <summary>
        /// 设置button有效或无效
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void macroVisible_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // The check box's TabIndex holds the row index. A linked row gets the same Show value
            // as the row clicked.
            CheckBox chkb = sender as CheckBox;
            var items = lvMacroData.ItemsSource as System.Collections.ObjectModel.ObservableCollection<MacroData>;
            int index = items[chkb.TabIndex].LinkId;
            if (-1 != index)
            {
                items[index].Show = chkb.IsChecked == true;
                // _linkKey flips on each linked change, and a save runs only when it is false
                // after the flip. Starting from false, the first linked call sets it true and does
                // not save; the second sets it back and saves. An unlinked row saves at once while
                // the flag is false.
                if (!this._linkKey)
                {
                    this._linkKey = true;
                }
                else
                {
                    this._linkKey = false;
                }
            }
            if (!this._linkKey)
            {
                this.SaveMacro();
            }
        }
        /// <summary>
        /// 宏数据位置改变
        /// </summary>
        private void lvMacroData_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This handler is also called with a null event argument after drops and moves. The
            // clone taken here is the state before any drag, which lvMacroData_Drop records for
            // undo.
            var lv = sender as ListView;
            int index = lv.SelectedIndex;
            if (-1 < index)
            {
                var items = lv.ItemsSource as System.Collections.ObjectModel.ObservableCollection<MacroData>;
                _selectedDatas = ToolLibrary.ObjectOperator.Clone(items);
                // IsSelected is set by comparing each row's ID with the selected index. This
                // relies on UpdateMacroData keeping each ID equal to its position.
                foreach (var md in items)
                {
                    md.IsSelected = md.ID == lv.SelectedIndex;
                }
                if (items[index].LinkId != -1)
                {
                    //显示组合键的显示的CHECK BOX
                    items[items[index].LinkId].LinkVisible = Visibility.Visible;
                }
                // This sets both arrows to enabled, and the next two lines narrow them down.
                this.SetMacroDataFuntionButtonState();   //设置宏数据相关的功能按钮状态
                // A row cannot step onto its own partner. For example, a row at index 2 with
                // LinkId 1 cannot move up; IsAllowItemMove applies the remaining pairing rules.
                btnUp.IsEnabled = (index != 0) && (index - 1 != items[index].LinkId) && IsAllowItemMove(lv, index, index - 1);
                btnDown.IsEnabled = (lv.Items.Count != index + 1) && (index + 1 != items[index].LinkId) && IsAllowItemMove(lv, index, index + 1);
            }
        }
        /// <summary>
        /// 设置宏名功能相关的按钮状态
        /// </summary>
        private void SetMacroNameFuntionButtonState()
        {
            // Delete and export need a selected index that is also valid in the package list, and
            // clear also needs at least one row in that package.
            int index = lvMacro.SelectedIndex;
            if (-1 != index && index < DeviceBase.ObscMacroPkg.Count)
            {
                this.btnDel.IsEnabled = this.btnExport.IsEnabled=true;
                this.btnClear.IsEnabled = DeviceBase.ObscMacroPkg[index].macroData.Count > 0;
            }
            else
            {
                this.btnDel.IsEnabled = this.btnExport.IsEnabled =false;
                this.btnClear.IsEnabled = false;
            }

            // Insert needs some capture text and a selected macro. tbInsertParam_TextChanged
            // additionally requires the record button to be enabled.
            this.btnInsertEvent.IsEnabled = (0 != tbInsertParam.Text.Length) && !(lvMacro.SelectedIndex < 0);
        }
        

        /// <summary>
        /// 设置宏数据相关的按钮功能状态
        /// </summary>
        private void SetMacroDataFuntionButtonState()
        {
            // Enables both arrows whenever any row is selected. lvMacroData_SelectionChanged
            // narrows them afterwards.
            int index = lvMacroData.SelectedIndex;

            if (-1 == index)
            {
                btnUp.IsEnabled = false;
                btnDown.IsEnabled = false;
            }
            else
            {
                btnUp.IsEnabled = true;
                btnDown.IsEnabled = true;
            }
        }

        /// <summary>
        /// 链接myKeyCode和dictKeycode
        /// </summary>
        private void UpdateMacroData(ListView lv)
        {
            // Renumbers each row's ID to its position and rebuilds the down/up links from the
            // current order. Rows with event id 1, 4 or 5 are paired: a down row is remembered by
            // position, and an up row links to the first open down row with the same Keycode in
            // dictionary order.
            int myKeyCode = 0;   //用来做对应的组合键用
            _dictKeycode.Clear();
            _dictLink.Clear();
            foreach (var data in lv.ItemsSource as System.Collections.ObjectModel.ObservableCollection<MacroData>)
            {
                if (1 == data.EventId || 5 == data.EventId || 4 == data.EventId)
                {
                    if (data.Keydown)
                    {
                        // Example: rows A-down, B-down, A-up, B-up give links (2,0) and (3,1).
                        // Rows 0 and 2 then point at each other, and so do rows 1 and 3.
                        _dictKeycode.Add(myKeyCode, data.Keycode);
                    }
                    else
                    {
                        foreach (var item in _dictKeycode)
                        {
                            if (item.Value == data.Keycode)
                            {
                                _dictLink.Add(myKeyCode, item.Key);
                                _dictKeycode.Remove(item.Key);
                                break;
                            }
                        }
                    }
                }
                // Every row, paired or not, gets ID equal to its position.
                data.ID = myKeyCode;
                myKeyCode++;
            }
            var md = lv.ItemsSource as System.Collections.ObjectModel.ObservableCollection<MacroData>;
            // Only matched pairs have LinkId written here; any other row keeps the LinkId it
            // already had.
            foreach (var item in _dictLink)
            {
                md[item.Key].LinkId = item.Value;
                md[item.Value].LinkId = item.Key;
            }
        }
        /// <summary>
        /// 拖动后，lvData数据发生变化
        /// </summary>
        private void lvMacroData_Drop(object sender, DragEventArgs e)
        {
            // Acts only when the last DragOver allowed the drop. The undo entry is the snapshot
            // taken when the row was selected; the IDs and links are then rebuilt from the list's
            // current order and the result is saved.
            if (!_dragMgr.DisableDrop)
            {
                _macroOperate.MacroRecord(_selectedDatas);
                ListView lv = (sender as ListView);
                UpdateMacroData(lv);
                lvMacroData_SelectionChanged(sender, null);
                SaveMacro();
            }
        }

        /// <summary>
        /// 检测拖拽是否允许
        /// </summary>
        /// <param name="lv"></param>
        /// <param name="srcID"></param>
        /// <param name="dstID"></param>
        /// <returns></returns>
        private bool IsAllowItemMove(ListView lv, int srcID, int dstID)
        {
            // Only rows with a LinkId are restricted; an unlinked row may go anywhere. A linked
            // row may not land on or beyond its partner: with the partner above, dstID must be
            // greater than the partner's index, and with the partner below it must be smaller.
            // srcID must be a valid row index.
            var datas = lv.ItemsSource as System.Collections.ObjectModel.ObservableCollection<MacroData>;
            int linkIndex = datas[srcID].LinkId;
            bool isAllowDrag = true;
            if (-1 != linkIndex)
            {
                if (linkIndex < srcID && dstID <= linkIndex)
                {
                    isAllowDrag = false;
                }
                else if (linkIndex > srcID && dstID >= linkIndex)
                {
                    isAllowDrag = false;
                }
                else                                                 //限制只能在KeyDown和KeyUp中间拖动
                {
                    // A key-down row also may not move to or above the nearest earlier key-up of
                    // the same Keycode. For example, with A-down at 0, A-up at 1 and the selected
                    // A-down at 2 linked to 4, target 1 is refused and target 3 is allowed.
                    int earlierKeyUp = -1;
                    isAllowDrag = true;
                    if (datas[srcID].Keydown)                      //寻找Ctrl代码之前最近的KeyUp
                    {
                        for (int i = srcID - 1; i >= 0; i--)
                        {
                            if (datas[i].Keycode == datas[srcID].Keycode && !datas[i].Keydown)
                            {
                                earlierKeyUp = i;
                                break;
                            }
                        }
                        if (dstID <= earlierKeyUp)
                        {
                            isAllowDrag = false;
                        }
                    }
                    else  //寻找Ctrl以后，最早出现的keyDown
                    {
                        // A key-up row may not move to or below the nearest later key-down of the
                        // same Keycode. With no such row the limit is the row count, so only the
                        // partner rule applies.
                        int count = datas.Count;
                        earlierKeyUp = count;
                        for (int i = srcID + 1; i < count; i++)
                        {
                            if (datas[i].Keycode == datas[srcID].Keycode && datas[i].Keydown)
                            {
                                earlierKeyUp = i;
                                break;
                            }
                        }
                        if (dstID >= earlierKeyUp)
                        {
                            isAllowDrag = false;
                        }
                    }
                }
            }
            return isAllowDrag;
        }
        /// <summary>
        /// 拖动时，根据是否允许拖动，来改衬色
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lvMacroData_DragOver(object sender, DragEventArgs e)
        {
            // The source is the list's selected row and the target is the row under the cursor.
            // DisableDrop is updated before the negative-target check, so a drag outside the rows
            // still updates it.
            ListView lv = (sender as ListView);
            int srcIndex = lv.SelectedIndex;
            int dstIndex = _dragMgr.IndexUnderDragCursor;
            var datas = lv.ItemsSource as System.Collections.ObjectModel.ObservableCollection<MacroData>;

            _dragMgr.DisableDrop = !IsAllowItemMove(lv,srcIndex,dstIndex);
            if (dstIndex < 0)
            {
                return;
            }
            // The target row turns red when the move is refused and takes its hover colour
            // otherwise.
            if (_dragMgr.DisableDrop)                      //当不允许移动时，改变背景色及动态图形的颜色
            {
                datas[dstIndex].DragColorString = "#FF0000";
            }
            else
            {
                datas[dstIndex].DragColorString = datas[dstIndex].HoverColorString;
            }
            // While a drop is allowed, the list scrolls one row past the target in the direction
            // of travel. _predragIndex remembers the last target to tell which way the drag is
            // going.
            if (!_dragMgr.DisableDrop)  //拖拽过程中滑动
            {
                if (dstIndex > _predragIndex)
                {
                    if (lv.Items.Count > dstIndex + 1)
                    {
                        lv.ScrollIntoView(lv.Items[dstIndex + 1]);
                    }
                }
                else
                {
                    if (0 < dstIndex)
                    {
                        lv.ScrollIntoView(lv.Items[dstIndex - 1]);
                    }
                }
                _predragIndex = dstIndex;
            }
        }

        /// <summary>
        /// 新建宏组
        /// </summary>
        /// <param name="macroInfos"></param>
        private void CreateMacro(System.Collections.ObjectModel.ObservableCollection<MacroInfo> macroInfos, string newName = "")
        {
            // A given name is made unique by CheckMacroName with index equal to the count, so no
            // existing entry is skipped. Without a name the first unused "Macro N" is taken,
            // starting at 1; with "Macro 1" and "Macro 2" present, N becomes 3.
            int count = macroInfos.Count;
            string name = "";
            if ("" != newName)
            {
                name = newName;
                this.CheckMacroName(macroInfos, count, "", ref name, null);
            }
            else
            {
                bool isEqual = false;
                int i = 1;
                do
                {
                    name = System.String.Format("Macro {0}", i);
                    foreach (var item in macroInfos)
                    {
                        if (item.Name.CompareTo(name) == 0)
                        {
                            isEqual = true;
                            break;
                        }
                        isEqual = false;
                    }
                    i++;
                } while (isEqual);
            }

            // The new id comes from Global.AutoAssignId over the existing TheIds and is cast to
            // byte. It also names the macro's file.
            List<int> idList = new List<int>();
            foreach (var macroInfo in macroInfos)
            {
                idList.Add((int)(macroInfo.TheId));
            }
            byte id = (byte)Global.AutoAssignId(idList);
            // Index is the 1-based position as text and ID the 0-based position, the same values
            // btnDel_Click assigns when it renumbers.
            MacroInfo macroInfo_new = new MacroInfo(String.Format("{0}", count + 1), name, count, id);
            macroInfo_new.BindingKey = LangLibrary.Language.GetText(LangKey.KEY);
            macroInfo_new.ItemKey = LangLibrary.Language.GetText(LangKey.ITEM);
            MacroPackage macPkg = new MacroPackage();
            macPkg.macroInfo = macroInfo_new;
            // The package is added and written before the info is added and selected, so
            // lvMacro_SelectionChanged finds a package at the new index.
            DeviceBase.ObscMacroPkg.Add(macPkg);
            this.ExportMacro(macPkg);

            macroInfos.Add(macroInfo_new);
            lvMacro.SelectedIndex = count;
        }
        /// <summary>
        /// 删除宏文件
        /// </summary>
        /// <param name="theId"></param>
        public void DeleteMacroFile(int theId)
        {
            // The file name is the macro id followed by MacroBase.FILE_EXT in
            // Global.MacroDirectory; a missing file is ignored.
            string path = String.Format("{0}\\{1:D}.{2}", Global.MacroDirectory, theId, MacroBase.FILE_EXT);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// 导入宏
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public MacroPackage ImportMacro(string fileName)
        {
            // The whole file is read in one Read call and parsed by
            // MacroPackage.ByteToMacroPackage. The result stays null unless that method sets it;
            // btnImport_Click checks for null. FileMode.Open throws when the file does not exist.
            MacroPackage macroPackage = null;
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                Byte[] data = new Byte[fs.Length];
                fs.Read(data, 0, data.Length);
                fs.Close();
                MacroPackage.ByteToMacroPackage(data, ref macroPackage, Global.theme);
            }
            return macroPackage;
        }
        /// <summary>
        /// 导出宏(记录)
        /// </summary>
        /// <param name="macroPackage"></param>
        /// <returns></returns>
        public bool ExportMacro(MacroPackage macroPackage)
        {
            // Writes the package to Global.MacroDirectory under its TheId, replacing any existing
            // file. Encoding uses fm.FwType and runs outside the try, so only file errors turn
            // into a false result.
            bool b = true;
            //更新宏文本
            string path = String.Format("{0}\\{1}.{2}", Global.MacroDirectory, macroPackage.macroInfo.TheId, MacroBase.FILE_EXT);
            byte[] data = MacroPackage.MacroPackageToByte(macroPackage, fm.FwType);
            try
            {
                using (FileStream fs = new FileStream(path, FileMode.Create))
                {
                    fs.Write(data, 0, data.Length);
                    fs.Close();
                }
            }
            catch
            {
                b = false;
            }
            return b;
        }

        /// <summary>
        /// 导出宏(保存)
        /// </summary>
        /// <param name="macroPackage"></param>
        /// <returns></returns>
        public bool ExportMacro(string exportName, MacroPackage macroPackage)
        {
            // Same encoding as the overload above, written to the path the user chose. File errors
            // return false, and btnExport_Click reports the outcome.
            bool b = true;
            //更新宏文本
            byte[] data = MacroPackage.MacroPackageToByte(macroPackage, fm.FwType);
            try
            {
                using (FileStream fs = new FileStream(exportName, FileMode.Create))
                {
                    fs.Write(data, 0, data.Length);
                    fs.Close();
                }
            }
            catch
            {
                b = false;
            }
            return b;
        }
        #endregion
        #region 操作宏名
        /// <summary>
        /// 增加宏
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // The dialog suggests "Macro" plus the id that AutoAssignId gives for the current
            // list. The entered name then goes through CreateMacro, which makes it unique.
            var items = lvMacro.ItemsSource as System.Collections.ObjectModel.ObservableCollection<MacroInfo>;
            List<int> idList = new List<int>();
            foreach (var macroInfo in items)
            {
                idList.Add((int)(macroInfo.TheId));
            }
            byte id = (byte)Global.AutoAssignId(idList);
            NewMacroDlg nmd = new NewMacroDlg(String.Format("Macro {0}", id), LangLibrary.Language.GetText(LangKey.NewMacro));
            nmd.ShowInTaskbar = false;
            nmd.Owner = _mainWindow;
            if (nmd.ShowDialog() == true)
            {
                CreateMacro(items, nmd.Info);
            }
        }

        /// <summary>
        /// 删除宏名同时删除改宏下的宏
        /// </summary>  
        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected the button just disables itself. The file id is read before
            // the entry is removed, because removal shifts the indexes.
            int index = lvMacro.SelectedIndex;
            if (-1 == index)
            {
                btnDel.IsEnabled = false;
                return;
            }
            var items1 = this.lvMacro.ItemsSource as System.Collections.ObjectModel.ObservableCollection<MacroInfo>;
            byte id = DeviceBase.ObscMacroInfo[index].TheId;     //储存要删除的文件
            // The info and the package are removed at the same index so that both collections keep
            // the same order.
            items1.Remove(items1[index]);                                  //从宏列表中删除一项

            // 后面的宏组Index需要重新计算
            DeviceBase.ObscMacroPkg.Remove(DeviceBase.ObscMacroPkg[index]);
            int i = 0;
            // Every remaining entry gets a 1-based Index text and a 0-based ID, and the package at
            // the same position is given that info object again.
            foreach (var item in items1)
            {
                item.Index = String.Format("{0}", i + 1);
                item.ID = i;
                DeviceBase.ObscMacroPkg[i].macroInfo = item;
                i++;
            }
            // Deleting the last entry moves the selection one up. For example, with 3 macros,
            // deleting index 2 selects 1, while deleting index 0 keeps 0.
            if (index != 0 && index >= items1.Count)
            {
                index--;
            }
            lvMacro.SelectedIndex = index;                   //根据删除后最大个数修改缩影为-1或最大有效值

            // The file is deleted by the saved id, and every device re-runs CheckMacroFunction
            // because its macro bindings may point at the removed macro.
            DeleteMacroFile(id);
            foreach (var device in Global.AllDevices)
            {
                device.CheckMacroFunction();
            }
            if (0 == items1.Count)
            {
                this.btnDel.IsEnabled = this.btnExport.IsEnabled = false;
            }
        }

        /// <summary>
        /// 导入宏
        /// </summary>
        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            // The open dialog starts in Global.AppDirectory and shows only files with
            // MacroBase.FILE_EXT.
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.RestoreDirectory = true;
            dialog.InitialDirectory = Global.AppDirectory;
            dialog.DefaultExt = String.Format(".{0}", MacroBase.FILE_EXT);
            dialog.Filter = String.Format("Macro File|*.{0}", MacroBase.FILE_EXT);
            if (dialog.ShowDialog(Global.MainWndHadle) == true)
            {
                MacroPackage macroPackage = ImportMacro(dialog.FileName);
                if (null != macroPackage)
                {
                    // The imported macro is named "<name> - Imported" in the current language, and
                    // CreateMacro makes that name unique.
                    string temp = String.Format("{0} - {1}", macroPackage.macroInfo.Name, LangLibrary.Language.GetText(LangKey.Imported));
    
                    CreateMacro(DeviceBase.ObscMacroInfo, temp);
                    // CreateMacro has already selected the new empty macro. Its list source is
                    // replaced with the imported rows, and SaveMacro then writes them into the new
                    // package and its file.
                    this.lvMacroData.ItemsSource = macroPackage.macroData;
                    SaveMacro();
                }
            }
        }
        /// <summary>
        /// 导出宏
        /// </summary>	
		private void btnExport_Click(object sender, RoutedEventArgs e)
        {

            // The save dialog suggests the macro name as the file name, and the result message
            // shows the name together with success or failure.
            int index = lvMacro.SelectedIndex;
            if (-1 == index)
            {
                btnExport.IsEnabled = false;

                return;
            }
            Microsoft.Win32.SaveFileDialog savefile = new Microsoft.Win32.SaveFileDialog();
            savefile.Title = "";
            savefile.FileName = DeviceBase.ObscMacroInfo[index].Name;
            savefile.DefaultExt = String.Format(".{0}", MacroBase.FILE_EXT);
            savefile.Filter = String.Format("Macro File|*.{0}", MacroBase.FILE_EXT);
            savefile.InitialDirectory = Global.AppDirectory;
            if (savefile.ShowDialog() == true)
            {
                string tempStr = ExportMacro(savefile.FileName, DeviceBase.ObscMacroPkg[index]) ? LangLibrary.Language.GetText(LangKey.Successful) : LangLibrary.Language.GetText(LangKey.Fail);
                Global.MessageBoxCustom(String.Format("{0} \"{1}\" {2} {3}", LangLibrary.Language.GetText(LangKey.Macro), DeviceBase.ObscMacroInfo[index].Name, LangLibrary.Language.GetText(LangKey.Export), tempStr), "");
            }
        }
        #endregion
        #region 操作宏数据
        /// <summary>
        /// 刷新listview
        /// </summary>
        /// <param name="listView"></param>
        /// <param name="insertMode">插入模式：前插入和后插入</param>
        private void InsertMacroItem(ListView listView, int insertMode, List<MacroData> listData)
        {
            // Inserts the rows in _macroInsert into the list, recording the previous state for
            // undo first. With no selection, insertMode 0 puts them at the top and 1 at the end;
            // with a selection, 0 puts them before the row and 1 after it.
            int slctIndex = listView.SelectedIndex;
            var datas = listView.ItemsSource as System.Collections.ObjectModel.ObservableCollection<MacroData>;
            _macroOperate.MacroRecord(datas);
            if (-1 == slctIndex)  //插入到列表最顶或者最尾
            {
                if (0 == datas.Count)  //当前没有任何数据
                {
                    // An empty list simply receives the rows in order, with IDs matching their
                    // positions.
                    foreach (var item in _macroInsert)
                    {
                        item.Show = true;
                        item.ID = datas.Count;
                        datas.Add(item);
                    }
                    if (0 == insertMode)   //放在最前面
                    {
                        slctIndex = 0;
                    }
                    else if (1 == insertMode) //放在最后面
                    {
                        slctIndex = datas.Count - 1;
                    }
                }
                else if (0 == insertMode)            //插到最前
                {
                    // Each row is appended and moved to slot i, so the block keeps its order at
                    // the top. The selection lands on the first old row, right after the block.
                    int i = 0;
                    foreach (var item in _macroInsert)
                    {
                        item.Show = true;
                        datas.Add(item);
                        datas.Move(datas.Count - 1, i);
                        i++;
                    }
                    slctIndex = i;
                }
                else if (1 == insertMode)           //插到最后
                {
                    int i = 0;
                    foreach (var item in _macroInsert)
                    {
                        item.Show = true;
                        
                        // Appending at the end selects the last old row. For example, 5 rows plus
                        // 2 inserted gives a count of 7 and a selection of 4.
                        item.ID = datas.Count;
                        datas.Add(item);
                        i++;
                    }
                    listView.Dispatcher.Invoke(new Action(delegate
                    {
                        listView.ScrollIntoView(listView.Items[datas.Count - 1]);
                    }));
                    slctIndex = datas.Count - 1 - i;
                }
            }
            else if (0 == insertMode)        //处于最前
            {
                int j = slctIndex;
                // When inserting a same-key pair before a row of that key, the insert point moves
                // to the selected row's partner. For example, with an A-up row at 3 linked to 1,
                // an inserted A pair lands at 1 and 2 and the selection moves to 3.
                if (2 == _macroInsert.Count)
                {
                    if (datas[slctIndex].EventId == 1 && _macroInsert[0].EventId == 1)  //复合键特殊处理
                    {
                        if (datas[slctIndex].Keycode == _macroInsert[0].Keycode)  //复合键进入这个函数，Index只做单个键的插入
                        {
                            j = datas[slctIndex].LinkId;
                        }
                    }
                    else if (datas[slctIndex].EventId == 5 && _macroInsert[0].EventId == 4 && datas[slctIndex].Keycode == _macroInsert[0].Keycode)     //判定插入的为相同的键
                    {
                        j = datas[slctIndex].LinkId;
                    }
                }
                foreach (var item in _macroInsert)
                {
                    item.Show = true;
                    datas.Add(item);
                    datas.Move(datas.Count - 1, j);
                    j++;
                }
                slctIndex = j;
            }
            else if (slctIndex == datas.Count - 1)      //处于最后(因为Move操作运算的特殊性，添加在最后)
            {
                // With the last row selected, the rows are appended rather than moved.
                foreach (var item in _macroInsert)
                {
                    item.Show = true;
                    
                    item.ID = datas.Count;
                    datas.Add(item);
                }
                listView.ScrollIntoView(datas[datas.Count - 1]);
            }
            else    //插入到中间
            {
                // Inserting in the middle places the rows after the selected one. For a same-key
                // pair the insert point moves to just after the selected row's partner, so copying
                // a selected A-down at 0, whose up is at 1, puts the new pair at 2 and 3.
                int j = slctIndex + 1;
                if (2 == _macroInsert.Count)
                {
                    if (datas[slctIndex].EventId == 1 && _macroInsert[0].EventId == 1)  //复合键特殊处理
                    {
                        if (datas[slctIndex].Keycode == _macroInsert[0].Keycode)  //复合键进入这个函数，Index只做单个键的插入
                        {
                            j = datas[slctIndex].LinkId + 1;
                        }
                    }
                    else if (datas[slctIndex].EventId == 4 && _macroInsert[0].EventId == 4 && datas[slctIndex].Keycode == _macroInsert[0].Keycode)     //判定插入的为相同的键
                    {
                        j = datas[slctIndex].LinkId + 1;
                    }
                }
                foreach (var item in _macroInsert)
                {
                    item.Show = true;
                    datas.Add(item);
                    datas.Move(datas.Count - 1, j);
                    j++;
                }
            }
            // The links and IDs are rebuilt from the new order before the selection is set.
            UpdateMacroData(listView);
            listView.SelectedIndex = slctIndex;
        }
        /// <summary>
        /// 插入宏
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnInsertEvent_Click(object sender, RoutedEventArgs e)
        {
            // A disabled record button means the macro has reached its action limit, so insert is
            // disabled as well and nothing happens.
            if (!this.btnRecord.IsEnabled)
            {
                this.btnInsertEvent.IsEnabled = false;
                return;
            }
            int index = lvMacro.SelectedIndex;
            int posOption = cmbbInsertPos.SelectedIndex;
            if (-1 == index)
            {
                return;
            }
            var records = lvMacroData.ItemsSource as System.Collections.ObjectModel.ObservableCollection<MacroData>;
            // This check uses the number of rows, while the record button uses the valid-action
            // count.
            if (records.Count >= MAX_MACRO_ITEM)
            {
                this.Dispatcher.Invoke(new ThreadStart(delegate
                {
                    MsgBoxDlg cd = new MsgBoxDlg(LangLibrary.Language.GetText(LangKey.CurrentMacroLengthTip), "", (int)MsgButton.OK);
                    cd.Topmost = true;
                    cd.Owner = Global.MainWndHadle;
                    cd.ShowDialog();
                }));
            }
            else
            {
                if (_insertEvent.EventType == InsertEventIndex.Delay)  //按键后的延时
                {
                    // For a delay insert, _macroInsert is rebuilt from the box text. For key or
                    // mouse inserts it keeps the pair built when the input was captured.
                    _macroInsert.Clear();
                    MacroData md = null;
                    long tempLong = 0;
                    try
                    {
                        // The text is parsed as a double and truncated; text that cannot be parsed
                        // gives 10.
                        tempLong = (long)Convert.ToDouble(tbInsertParam.Text);
                    }
                    catch
                    {
                        tempLong = 10;
                    }
                    // The event id is chosen by size: up to 255 gives 0x0A, up to 65535 gives
                    // 0x0B, and up to 16777215 gives 0x0C. For example, 300 becomes 0x0B. A larger
                    // value creates no row, so nothing is inserted.
                    if (tempLong <= 0xFF)
                    {
                        md = new MacroData(Global.theme, 0x0A, String.Format("{0} {1}", LangLibrary.Language.GetText(LangKey.Delay), LangLibrary.Language.GetText(LangKey.InputDelayTime)));
                    }
                    else if (tempLong <= 0xFFFF)
                    {
                        md = new MacroData(Global.theme, 0x0B, String.Format("{0} {1}", LangLibrary.Language.GetText(LangKey.Delay), LangLibrary.Language.GetText(LangKey.InputDelayTime)));
                    }
                    else if (tempLong <= 0xFFFFFF)
                    {
                        md = new MacroData(Global.theme, 0x0C, String.Format("{0} {1}", LangLibrary.Language.GetText(LangKey.Delay), LangLibrary.Language.GetText(LangKey.InputDelayTime)));
                    }
                    if (null != md)
                    {
                        md.DelayValue = (float)tempLong;
                        md.DelayVisible = Visibility.Visible;
                        md.listDelay.Add(new MacroData.DelayParam((uint)tempLong, 0));

                        _macroInsert.Add(md);
                    }
                }
                // The position comes from cmbbInsertPos: 0 means before and 1 means after.
                InsertMacroItem(lvMacroData, posOption, _macroInsert);
                SaveMacro();
            }
        }
        /// <summary>
        /// 自动更正宏名
        /// </summary>
        /// <param name="index"></param>
        /// <param name="newName"></param>
        private void CheckMacroName(System.Collections.ObjectModel.ObservableCollection<MacroInfo> macros, int index, string oldName, ref string newName, List<int> listKey)
        {
            // Makes newName unique among the other entries, skipping the entry at index. An
            // unchanged name returns at once.
            if (oldName.CompareTo(newName) == 0)
            {
                return;
            }
            int nameKey = 1;
            string tempName = newName;
            int i = 0;
            foreach (var macro in macros)
            {
                if (i == index)   //跳过常规操作中名字没有改变的宏进行检测
                {
                    i++;
                    continue;
                }
                string macName = macro.Name.Trim();
                // The comparison uses the other entry's trimmed name against newName exactly as
                // given.
                if (macName.CompareTo(newName) == 0)
                {
                    // When the clashing name ends in a bracketed number, that number is added to
                    // listKey and the smallest number not yet taken, starting from 1, replaces the
                    // last bracket group. For example, a clash on "Macro 1(1)" gives "Macro 1(2)".
                    System.Text.RegularExpressions.MatchCollection mc = System.Text.RegularExpressions.Regex.Matches(newName, "\\(.*?\\)");
                    if (mc.Count > 0)
                    {
                        string tempNameEnd = mc[mc.Count - 1].Value;
                        string tempStr = System.Text.RegularExpressions.Regex.Replace(tempNameEnd, @"(.*\()(.*)(\).*)", "$2");
                        try
                        {
                            int curIndex = Convert.ToInt32(tempStr);
                            if (null == listKey)
                            {
                                listKey = new List<int>();
                            }
                            listKey.Add(curIndex);
                            listKey.Sort();
                            foreach (var item in listKey)
                            {
                                while (nameKey == item)
                                {
                                    nameKey++;
                                }
                            }
                            tempName = newName.Replace(tempNameEnd, String.Format("({0})", nameKey));
                        }
                        catch
                        {
                            // A bracket group that is not a number gets "(n)" appended instead.
                            tempName = String.Format("{0}({1})", newName, nameKey);
                        }
                    }
                    else
                    {
                        // A name without a bracket group gets "(1)" appended on its first clash.
                        // For example, "Macro 1" becomes "Macro 1(1)".
                        tempName = String.Format("{0}({1})", newName, nameKey);
                        if (null == listKey)
                        {
                            listKey = new List<int>();
                        }
                    }
                    // The candidate is checked again against the whole list, with the numbers
                    // already tried carried in listKey, until no clash remains. The final name
                    // comes back through tempName.
                    CheckMacroName(macros, i, newName, ref tempName, listKey);
                }
                i++;
            }
            newName = tempName;
        }
        #endregion

        #region 右键弹出菜单
        private void MacroItem_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only right-clicks that come from a ListViewItem open the menu. It acts on the macro
            // currently selected in lvMacro.
            ListViewItem lvi = sender as ListViewItem;
            if (null != lvi)
            {
                Window w = Window.GetWindow(this);
                Win32.POINT point = new Win32.POINT();
                Win32.GetCursorPos(out point);
                System.Windows.Point tmpPoint = new System.Windows.Point();
                tmpPoint.X = point.X + 1;
                tmpPoint.Y = point.Y;

                float dpiX;//当前屏幕dpi96表示100% 120表示125% 150表示150%
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero)) dpiX = g.DpiX;

                // GetCursorPos gives physical pixels, which are converted to device-independent
                // units by scaling with 96 over the horizontal DPI, used for both axes. For
                // example, at 144 DPI a pixel position of 1500 becomes 1000.
                tmpPoint.X = (tmpPoint.X * 96) / dpiX;
                tmpPoint.Y = (tmpPoint.Y * 96) / dpiX;
                // The menu's button keys are read back from the clicked button's Tag: 0 means
                // rename and 1 means delete.
                var dict = new Dictionary<int, string> { 
                       { 0x0, LangLibrary.Language.GetText(LangKey.Rename)},
                        
                        { 0x1, LangLibrary.Language.GetText(LangKey.Delete)},
                    };
                ContextMenuDlg dlg = new ContextMenuDlg(tmpPoint, dict, 130);
                dlg.ShowInTaskbar = false;
                dlg.Owner = _mainWindow;
                dlg.ButtonClick += new ContextMenuDlg.ButtonClickEvent(btnMore_Item_Click);
                dlg.Show();
            }
        }

        /// <summary>
        /// 按下更多选项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMore_Click(object sender, RoutedEventArgs e)
        {
            // The Tag holds the macro row index. That row is selected first, so btnMore_Item_Click
            // acts on it.
            int no = Convert.ToInt32((sender as Button).Tag);
            lvMacro.SelectedIndex = no;
            Window w = Window.GetWindow(this);
            Win32.POINT point = new Win32.POINT();
            Win32.GetCursorPos(out point);
            System.Windows.Point tmpPoint = new System.Windows.Point();
            tmpPoint.X = point.X + 1;
            tmpPoint.Y = point.Y;

            float dpiX;//当前屏幕dpi96表示100% 120表示125% 150表示150%
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero)) dpiX = g.DpiX;

            tmpPoint.X = (tmpPoint.X * 96) / dpiX;
            tmpPoint.Y = (tmpPoint.Y * 96) / dpiX;
            var dict = new Dictionary<int, string> { 
                       { 0x0, LangLibrary.Language.GetText(LangKey.Rename)},
                      
                       { 0x1, LangLibrary.Language.GetText(LangKey.Delete)},
                    };
            ContextMenuDlg dlg = new ContextMenuDlg(tmpPoint, dict, 130);
            dlg.ShowInTaskbar = false;
            dlg.Owner = _mainWindow;
            dlg.ButtonClick += new ContextMenuDlg.ButtonClickEvent(btnMore_Item_Click);
            dlg.Show();
        }
        /// <summary>
        /// id is the macro's position in the list; the TheId at that position is what profile
        /// buttons store in Data[0]. A matching button in any profile of any device gets the new
        /// name, and that profile's backup is replaced with a clone and saved through
        /// BackupHarddiskProfile.
        /// </summary>
        private void RenameMacroInProfile(int id, string newName)
        {
            foreach (var device in Global.AllDevices)
            {
                int prf_cnt = device.ObscProfiles.Count;
                for (int j = 0; j < prf_cnt; j++)
                {
                    int btn_cnt = device.ObscProfiles[j].ButtonsParam.Count;
                    for (int i = 0; i < btn_cnt; i++)
                    {
                        //  12~15 是宏
                        if (device.ObscProfiles[j].ButtonsParam[i].FunctionId >= 12 &&
                            device.ObscProfiles[j].ButtonsParam[i].FunctionId <= 15 &&
                            device.ObscProfiles[j].ButtonsParam[i].Data[0] == DeviceBase.ObscMacroInfo[id].TheId)
                        {
                            device.ObscProfiles[j].ButtonsParam[i].Name = newName;
                            device.ObscProfileBackup[j] = device.Clone(device.ObscProfiles[j]);
                            device.BackupHarddiskProfile(j, device.ObscProfiles[j]);
                        }
                    }
                    btn_cnt = device.ObscProfiles[j].FnButtonsParam.Count;
                    for (int i = 0; i < btn_cnt; i++)
                    {
                        if (device.ObscProfiles[j].FnButtonsParam[i].FunctionId >= 12 &&
                            device.ObscProfiles[j].FnButtonsParam[i].FunctionId <= 15 &&
                            device.ObscProfiles[j].FnButtonsParam[i].Data[0] == DeviceBase.ObscMacroInfo[id].TheId)
                        {
                            device.ObscProfiles[j].FnButtonsParam[i].Name = newName;
                            // The backup's name is set here, and the backup is then replaced by a
                            // clone of the live profile on the next line.
                            device.ObscProfileBackup[j].FnButtonsParam[i].Name = newName;
                            device.ObscProfileBackup[j] = device.Clone(device.ObscProfiles[j]);
                            device.BackupHarddiskProfile(j, device.ObscProfiles[j]);
                        }
                    }
                }
            }
        }
        private void btnMore_Item_Click(object sender, RoutedEventArgs e)
        {
            // The selected macro index is the target for both actions, so it must be valid when
            // the menu button is clicked.
            Button btn = sender as Button;
            var items = lvMacro.ItemsSource as System.Collections.ObjectModel.ObservableCollection<MacroInfo>;
            int index = lvMacro.SelectedIndex;
            int no = Convert.ToInt32(btn.Tag);
            if (0 == no)                  //重命名
            {
                NewMacroDlg nmd = new NewMacroDlg(items[index].Name, LangLibrary.Language.GetText(LangKey.NewMacro));
                nmd.ShowInTaskbar = false;
                nmd.Owner = _mainWindow;
                // When the rename dialog closes, focus goes back to the main window.
                nmd.Closing += new System.ComponentModel.CancelEventHandler(Dlg_Closing);

                if (nmd.ShowDialog() == true)
                {
                    string oldName = items[index].Name;
                    string newName = nmd.Info;
                    // Passing the macro's own index keeps its current name from counting as a
                    // clash.
                    CheckMacroName(items, index, oldName, ref newName,null);
                    items[index].Name = newName;
                    if (index < DeviceBase.ObscMacroPkg.Count)
                    {
                        // The package name, the file and the profile button names are updated only
                        // when a package exists at that index.
                        DeviceBase.ObscMacroPkg[index].macroInfo.Name = newName;
                        var datas = lvMacroData.ItemsSource;
                        ExportMacro(DeviceBase.ObscMacroPkg[index]);
                        RenameMacroInProfile(index, newName);
                    }
                }
            }
            else if (1 == no)                                   //删除
            {
                // The delete branch follows the same steps as btnDel_Click: remove the entry at
                // the same index from both collections, renumber, fix the selection, delete the
                // file and recheck devices.
                byte id = DeviceBase.ObscMacroInfo[index].TheId;     //储存要删除的文件
                items.Remove(items[index]);
                DeviceBase.ObscMacroPkg.Remove(DeviceBase.ObscMacroPkg[index]);

                // 后面的宏组Index需要重新计算
                int i = 0;
                foreach (var item in items)
                {
                    item.Index = String.Format("{0}", i + 1);
                    item.ID = i;
                    DeviceBase.ObscMacroPkg[i].macroInfo = item;
                    i++;
                }
                if (index != 0 && index >= items.Count)
                {
                    index--;
                }
                this.lvMacro.SelectedIndex = index;                   //根据删除后最大个数修改缩影为-1或最大有效值

                DeleteMacroFile(id);
                foreach (var device in Global.AllDevices)
                {
                    device.CheckMacroFunction();
                }
                if (0 == items.Count)
                {
                    this.btnDel.IsEnabled = this.btnExport.IsEnabled = false;
                }
            }
        }

        private void Dlg_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _mainWindow.Activate();
        }
        #endregion

        #region 事件处理
        //延时

        private void tbDelay_TextInput(object sender, TextCompositionEventArgs e)
        {
            // Handles typing in the delay boxes inside the rows. Enter moves focus to the next
            // control, which triggers tbStyleDelay_LostFocus to check and save the value.
            TextBox tb = sender as TextBox;
            if (e.Text == "\r")
            {
                string text = tb.Text;
                tb.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
                return;
            }

            // A character is accepted when the text, with that character inserted at the caret, is
            // digits with at most one dot, or a dot followed by digits. Selected text is not
            // removed for this check.
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(@"^[.][0-9]+$|^[0-9]*[.]{0,1}[0-9]*$");
            e.Handled = !re.IsMatch(tb.Text.Insert(tb.SelectionStart, e.Text));
            tb.Text = tb.Text.Trim();
        }

        private void tbStyleDelay_GetFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            // The box's Tag holds its row index, so focusing the box selects that row. Dropping is
            // turned off while the box is being edited.
            lvMacroData.SelectedIndex = (int)tb.Tag;
            _dragMgr.SetDrop(false);
            _isIgnoreLostFucus = false;
        }

        private void tbStyleDelay_LostFocus(object sender, RoutedEventArgs e)
        {
            // Dropping is turned back on before the value is checked.
            _dragMgr.SetDrop(true);
            TextBox tb = sender as TextBox;
            string delayText = tb.Text;
            bool isFloat = System.Text.RegularExpressions.Regex.IsMatch(delayText, @"^([0-9]{1,}[.][0-9]*)$");
            bool isInt = System.Text.RegularExpressions.Regex.IsMatch(delayText, @"^([0-9]{1,})$");
            // Reload, undo, redo, copy, delete and clear set _isIgnoreLostFucus, so the focus loss
            // their click causes does not write the old box value over the new rows. The flag is
            // cleared by the first LostFocus that skips, or when a delay box gets focus.
            if (!_isIgnoreLostFucus && (isFloat || isInt))
            {
                // One to five digits are rounded and clamped to the device's range. Any other
                // number, such as "3.7" or "123456", becomes 10.
                if (delayText != "" && System.Text.RegularExpressions.Regex.IsMatch(delayText, @"^[0-9]{0,5}$"))
                {
                    double var = Math.Round(Double.Parse(delayText));
                    if (var < MIN_DELAY_TIME)
                    {
                        tb.Text = MIN_DELAY_TIME.ToString();
                    }
                    if (var > MAX_DELAY_TIME)
                    {
                        tb.Text = MAX_DELAY_TIME.ToString();
                    }
                }
                else
                {
                    tb.Text = "10";
                }

                int index = (int)tb.Tag;
                var items = lvMacroData.ItemsSource as System.Collections.ObjectModel.ObservableCollection<MacroData>;
                if (null != items)
                {
                    double dValue = Convert.ToDouble(tb.Text);
                    // Nothing is stored when the clamped value equals the row's current delay.
                    if (dValue != items[index].DelayValue)
                    {
                        items[index].DelayValue = (float)dValue;
                        items[index].listDelay.Clear();
                        // The event id is chosen by size, as for inserted delays. Because the
                        // value is at most 99999, one of the three cases always applies. For
                        // example, 300 gives 0x0B.
                        long tmpLong = (long)dValue;
                        if (tmpLong <= 0xFF)
                        {
                            items[index].EventId = 0x0A;
                        }
                        else if (tmpLong <= 0xFFFF)
                        {
                            items[index].EventId = 0x0B;
                        }
                        else if (tmpLong <= 0xFFFFFF)
                        {
                            items[index].EventId = 0x0C;
                        }
                        items[index].listDelay.Add(new MacroData.DelayParam((uint)tmpLong, 0));

                        //刷新到宏数据区
                        DeviceBase.ObscMacroPkg[lvMacro.SelectedIndex].macroData = ToolLibrary.ObjectOperator.Clone(items);
                        //记录到宏参数信息中
                        ExportMacro(DeviceBase.ObscMacroPkg[lvMacro.SelectedIndex]);
                    }
                }
            }
            else
            {
                _isIgnoreLostFucus = false;
            }
        }
        #endregion

        #region 事件处理
        /// <summary>
        /// 鼠标数据
        /// </summary>
        /// <param name="data"></param>
        public IntPtr MouseDataArrived(MOUSE_INPUT_DATA data)
        {
            // Returns IntPtr.Zero for every input; all the work is done in ParseMouseData.
            ParseMouseData(data);
            return IntPtr.Zero;
        }

        /// <summary>
        /// 键盘按键数据
        /// </summary>
        /// <param name="data"></param>
        public IntPtr KeyboardDataArrived(int vk, int usageId, ushort flags)
        {
            // Returns IntPtr.Zero for every input; all the work is done in ParseKeyboardData.
            ParseKeyboardData(vk, usageId, flags);
            return IntPtr.Zero;
        }
        //插入宏区键盘数据
        private void ParseKeyboardData(int correctedVKey, int usageId, ushort flags)
        {
            // A corrected virtual key of 0 or 0xFF is ignored in both the insert and the record
            // paths.
            if (correctedVKey == 0xff || correctedVKey == 0)
                return;
            //插入宏界面键盘事件
            if ((int)_insertEvent.EventType == 0 && tbInsertParam.IsFocused)
            {
                // While the insert box has focus and the insert type's numeric value is 0, a press
                // builds a down row (event 4) and an up row (event 5) with the usage id as
                // Keycode. Releases only end the call. Captured keys are never recorded.
                if ((flags & (int)RawInputDataReader.RI_KEY.BREAK) != 1)  //只记录按下的键
                {
                    string temp = String.Format("{0}", KeysOperator.GetKeyString((byte)usageId));
                    tbInsertParam.Text = temp;
                    _macroInsert.Clear();
                    MacroData md = new MacroData(Global.theme, 4, temp);
                    md.Keydown = true;
                    md.Keycode = usageId;
                    _macroInsert.Add(md);
                    md = new MacroData(Global.theme, 5, temp);
                    md.Keydown = false;
                    md.Keycode = usageId;
                    _macroInsert.Add(md);
                }
                return;
            }
            //记录宏界面键盘事件
            if (Global.RecordStateIndex.Start != Global.RecordState)
                return;

            // From here on the state is Start. Each event appends bytes to _recodingData and
            // builds at most one delay row and one key row for display.
            MacroData mdDelay = null;
            MacroData mdKeyboard = null;
            bool isDown = (flags & (int)RawInputDataReader.RI_KEY.BREAK) != 1;

            //判定热键
            if (_hotKeyId == usageId && isDown)
            {
                // The hotkey acts like a click on the record button: the button-down handler stops
                // and verifies, and the button-up handler rebuilds and saves. The hotkey press
                // itself is not recorded.
                btnRecord_PreviewMouseLeftButtonDown(null, null);
                btnRecord_PreviewMouseLeftButtonUp(null, null);
                return;
            }

            #region 过滤同一按键连续多次按下
            // Counts the recorded down rows minus up rows for this key. A non-zero result means
            // the key is still held, so a repeated press is dropped. For example, after A-down the
            // count is 1 and repeats are ignored until A-up brings it back to 0.
            if (isDown)
            {
                int count = 0;
                foreach (var item in _obscMacroDataRecord)
                {
                    if (item.Keycode == usageId)
                    {
                        if (item.Keydown)
                        {
                            count++;
                        }
                        else
                        {
                            count--;
                        }
                    }
                }
                if (0 != count)
                {
                    return;
                }
            }
            #endregion

            // A delay is added only when the record list already has rows, so the first key of a
            // fresh recording has none. When recording continues an existing macro, the old rows
            // count too.
            if (0 != _obscMacroDataRecord.Count)
            {
                if (DelayModeIndex.None != _delayMode.Mode)
                {
                    if (DelayModeIndex.Realtime == _delayMode.Mode)  //实时延时下的数据获取
                    {
                        int timeCost = 0;
                        // The elapsed time since _timePre is stored big-endian in 1, 2 or 3 bytes
                        // after 0x0A, 0x0B or 0x0C. For example, 300 ms becomes 0x0B, 0x01, 0x2C.
                        // More than 16777215 ms adds no delay.
                        ToolLibrary.TimerEx.GetTimeCost(_timePre, out timeCost);   //不需要设置时间标志
                        if (timeCost <= 0xFF)
                        {
                            _recodingData.Add(0x0A);
                            _recodingData.Add((byte)timeCost);
                            mdDelay = new MacroData(Global.theme, 0x0A, String.Format("{0}毫秒延时", (double)timeCost));
                            mdDelay.listDelay.Add(new MacroData.DelayParam((uint)timeCost, 0));
                        }
                        else if (timeCost <= 0xFFFF)
                        {
                            _recodingData.Add(0x0B);
                            _recodingData.Add((byte)(timeCost >> 8));
                            _recodingData.Add((byte)timeCost);
                            mdDelay = new MacroData(Global.theme, 0x0B, String.Format("{0}毫秒延时", (double)timeCost));
                            mdDelay.listDelay.Add(new MacroData.DelayParam((uint)timeCost, 0));
                        }
                        else if (timeCost <= 0xFFFFFF)
                        {
                            _recodingData.Add(0x0C);
                            _recodingData.Add((byte)(timeCost >> 16));
                            _recodingData.Add((byte)(timeCost >> 8));
                            _recodingData.Add((byte)timeCost);
                            mdDelay = new MacroData(Global.theme, 0x0C, String.Format("{0}毫秒延时", (double)timeCost));
                            mdDelay.listDelay.Add(new MacroData.DelayParam((uint)timeCost, 0));
                        }
                    }
                    else if (DelayModeIndex.Custom == _delayMode.Mode)  //自定义延时的数据制作
                    {
                        // In custom mode the delay value set by the user is encoded the same way
                        // as a realtime delay.
                        int timeCost = (int)_delayMode.DelayValue;
                        if (timeCost <= 0xFF)
                        {
                            _recodingData.Add(0x0A);
                            _recodingData.Add((byte)timeCost);
                            mdDelay = new MacroData(Global.theme, 0x0A, String.Format("{0}毫秒延时", (double)timeCost));
                            mdDelay.listDelay.Add(new MacroData.DelayParam((uint)timeCost, 0));
                        }
                        else if (timeCost <= 0xFFFF)
                        {
                            _recodingData.Add(0x0B);
                            _recodingData.Add((byte)(timeCost >> 8));
                            _recodingData.Add((byte)timeCost);
                            mdDelay = new MacroData(Global.theme, 0x0B, String.Format("{0}毫秒延时", (double)timeCost));
                            mdDelay.listDelay.Add(new MacroData.DelayParam((uint)timeCost, 0));
                        }
                        else if (timeCost <= 0xFFFFFF)
                        {
                            _recodingData.Add(0x0C);
                            _recodingData.Add((byte)(timeCost >> 16));
                            _recodingData.Add((byte)(timeCost >> 8));
                            _recodingData.Add((byte)timeCost);
                            mdDelay = new MacroData(Global.theme, 0x0C, String.Format("{0}毫秒延时", (double)timeCost));
                            mdDelay.listDelay.Add(new MacroData.DelayParam((uint)timeCost, 0));
                        }
                    }
                    else if (DelayModeIndex.Random == _delayMode.Mode)  //随机延时的数据制作
                    {                     
                        // A random delay is 0x0D followed by the minimum and the maximum, each as
                        // two big-endian bytes. For example, 10 to 100 becomes 0D 00 0A 00 64.
                        _recodingData.Add(0x0D);
                        _recodingData.Add((byte)((int)_delayMode.RandomMinValue >> 8));
                        _recodingData.Add((byte)((int)_delayMode.RandomMinValue & 0xFF));
                        _recodingData.Add((byte)((int)_delayMode.RandomMaxValue >> 8));
                        _recodingData.Add((byte)((int)_delayMode.RandomMaxValue & 0xFF));
                        mdDelay = new MacroData(Global.theme, 0x0D, String.Format("{0} - {1} 毫秒随机延时", _delayMode.RandomMinValue, _delayMode.RandomMaxValue));
                        mdDelay.listDelay.Add(new MacroData.DelayParam((uint)_delayMode.RandomMinValue, (uint)_delayMode.RandomMaxValue));
                    }
                }
            }
            // A key is 0x04 for press or 0x05 for release, followed by the usage id as one byte.
            if (isDown)
            {
                _recodingData.Add(0x04);
                _recodingData.Add((byte)usageId);
                string temp = String.Format("{0}", KeysOperator.GetKeyString((byte)usageId));
                mdKeyboard = new MacroData(Global.theme, 4, temp);
                mdKeyboard.Keydown = true;
                mdKeyboard.Keycode = usageId;
            }
            else
            {
                _recodingData.Add(0x05);
                _recodingData.Add((byte)usageId);
                string temp = String.Format("{0}", KeysOperator.GetKeyString((byte)usageId));
                mdKeyboard = new MacroData(Global.theme, 5, temp);
                mdKeyboard.Keydown = false;
                mdKeyboard.Keycode = usageId;
            }
            // The limit is checked against the rows before this event. At the limit this event's
            // bytes are already in the buffer and take part in the verification of the stop; its
            // rows are not shown. The notice is shown from a background thread through the
            // dispatcher.
            if (JmDeviceBase.GetValidActionCount(_obscMacroDataRecord) >= MAX_MACRO_ITEM)
            {
                btnRecord_PreviewMouseLeftButtonDown(null, null);
                btnRecord_PreviewMouseLeftButtonUp(null, null);
                Thread thread = new Thread(delegate()
                {
                    this.Dispatcher.Invoke(new ThreadStart(delegate
                    {
                        MsgBoxDlg cd = new MsgBoxDlg(LangLibrary.Language.GetText(LangKey.TriggerFullTip), "", (int)MsgButton.OK);
                        cd.Topmost = true;
                        cd.Owner = Global.MainWndHadle;
                        cd.ShowDialog();
                    }));
                });
                thread.IsBackground = true;
                thread.Start();
            }
            else   //推送数据到页面显示
            {
                if (null != mdDelay)
                {
                    _obscMacroDataRecord.Add(mdDelay);
                    lvMacroData.ScrollIntoView(mdDelay);
                }
                if (null != mdKeyboard)
                {
                    mdKeyboard.Show = true;
                    _obscMacroDataRecord.Add(mdKeyboard);
                    lvMacroData.ScrollIntoView(mdKeyboard);
                }
                // The time stamp is refreshed only when rows are added. After a dropped repeat,
                // the next delay still counts from the last recorded event.
                ToolLibrary.TimerEx.GetCurrentTime(out _timePre);        //刷新时间
            }
        }
        //插入宏区鼠标事件
        private void ParseMouseData(MOUSE_INPUT_DATA data)
        {
            //判定是往插入区插入鼠标按键Bind
            if (_insertEvent.EventType == InsertEventIndex.Mouse && tbInsertParam.IsMouseOver)
            {
                // Only packets with no movement are checked for button presses. If one packet has
                // several down flags, the last matching check decides the text and the button.
                if (0 == data.LastX && 0 == data.LastY)   //捕获鼠标动作，lastx==0，lasty==0则为鼠标按键事件
                {
                    byte bt = 0xff;
                    int state = 0;
                    if (((ushort)MOUSE_INPUT_DATA.RI_MOUSE.LEFT_BUTTON_DOWN & data.ButtonFlags) != 0)
                    {
                        tbInsertParam.Text = LangLibrary.Language.GetText(LangKey.MouseButton1);
                        bt = 0;
                        state = (int)MouseDataIndex.LeftButtonDown;
                    }
                    if (((ushort)MOUSE_INPUT_DATA.RI_MOUSE.RIGHT_BUTTON_DOWN & data.ButtonFlags) != 0)
                    {
                        tbInsertParam.Text = LangLibrary.Language.GetText(LangKey.MouseButton2);
                        bt = 1;
                        state = (int)MouseDataIndex.RightButtonDown;
                    }
                    if (((ushort)MOUSE_INPUT_DATA.RI_MOUSE.MIDDLE_BUTTON_DOWN & data.ButtonFlags) != 0)
                    {
                        tbInsertParam.Text = LangLibrary.Language.GetText(LangKey.MouseButton3);
                        bt = 2;
                        state = (int)MouseDataIndex.MiddleButtonDown;
                    }
                    if (((ushort)MOUSE_INPUT_DATA.RI_MOUSE.BUTTON_5_DOWN & data.ButtonFlags) != 0)
                    {
                        tbInsertParam.Text = LangLibrary.Language.GetText(LangKey.MouseButton5);
                        bt = 4;
                        state = (int)MouseDataIndex.Mouse5ButtonDown;
                    }
                    if (((ushort)MOUSE_INPUT_DATA.RI_MOUSE.BUTTON_4_DOWN & data.ButtonFlags) != 0)
                    {
                        tbInsertParam.Text = LangLibrary.Language.GetText(LangKey.MouseButton4);
                        bt = 3;
                        state = (int)MouseDataIndex.Mouse4ButtonDown;
                    }
                    // bt stays 0xFF when no down flag was found, and then the previous capture is
                    // kept. A found button builds a down/up pair with event id 1, Keycode bt +
                    // 0x100 and a single-bit KeyState. For example, the right button gives Keycode
                    // 0x101 and KeyState 2.
                    if (bt < 5)
                    {
                        _macroInsert.Clear();
                        MacroData mdDown = new MacroData(Global.theme, 1, String.Format("{0} {1}", LangLibrary.Language.GetText(LangKey.Button), LangLibrary.Language.GetText(MacroBase.MouseButtonLangKey[bt])));
                        mdDown.Keydown = true;
                        mdDown.Keycode = bt + 0x100;
                        mdDown.KeyState = (1 << bt);      //set对应的位为1
                        MacroData mdUp = new MacroData(Global.theme, 1, String.Format("{0} {1}", LangLibrary.Language.GetText(LangKey.Button), LangLibrary.Language.GetText(MacroBase.MouseButtonLangKey[bt])));
                        mdUp.Keydown = false;
                        mdUp.Keycode = bt + 0x100;
                        mdUp.KeyState = 0;                //set对应的位为0
                        _macroInsert.Add(mdDown);
                        _macroInsert.Add(mdUp);
                    }
                }
            }
            else      //记录区
            {
                // Mouse input outside the insert capture is used only while the state is Start.
                if (Global.RecordStateIndex.Start != Global.RecordState)
                    return;

                // At the limit, recording is stopped and a notice is shown, and this packet is not
                // recorded.
                if (JmDeviceBase.GetValidActionCount(_obscMacroDataRecord) >= MAX_MACRO_ITEM)
                {
                    // Packets with flag 0x01 stop the recording from a background thread after 50
                    // ms, and only if the state is still Start. Any other packet stops at once,
                    // and the notice is shown only if the state is then Stop.
                    if ((data.ButtonFlags & 0x01) != 0)    //只有按下时才报出来，松开就丢了，所以只能在左键按下的时候处理
                    {
                        Thread thread = new Thread(delegate()
                        {
                            //移到最后，是为了让上面的OnMouseDownPreview先执行，并能触发停止录制（否则此处可以触发，进而又会触发录制）
                            Thread.Sleep(50);
                            if (Global.RecordState == Global.RecordStateIndex.Start)
                                this.Dispatcher.Invoke(new ThreadStart(delegate
                                {
                                    btnRecord_PreviewMouseLeftButtonDown(null, null);
                                    btnRecord_PreviewMouseLeftButtonUp(null, null);

                                    //开始状态点一下录制，结束状态再点录制
                                    MsgBoxDlg cd = new MsgBoxDlg(LangLibrary.Language.GetText(LangKey.TriggerFullTip), "", (int)MsgButton.OK);
                                    cd.Topmost = true;
                                    cd.Owner = Global.MainWndHadle;
                                    cd.ShowDialog();
                                }));
                        });
                        thread.IsBackground = true;
                        thread.Start();
                        return;
                    }
                    btnRecord_PreviewMouseLeftButtonDown(null, null);
                    btnRecord_PreviewMouseLeftButtonUp(null, null);
                    Thread thread1 = new Thread(delegate()
                    {
                        if (Global.RecordStateIndex.Stop == Global.RecordState)
                            this.Dispatcher.Invoke(new ThreadStart(delegate
                            {
                                //开始状态点一下录制，结束状态再点录制
                                MsgBoxDlg cd = new MsgBoxDlg(LangLibrary.Language.GetText(LangKey.TriggerFullTip), "", (int)MsgButton.OK);
                                cd.Topmost = true;
                                cd.Owner = Global.MainWndHadle;
                                cd.ShowDialog();
                            }));
                    });
                    thread1.IsBackground = true;
                    thread1.Start();
                    return;
                }
                MacroData mdDelay = null;
                MacroData mdMouse = null;
                int tempTime = 0;
                int dX = data.LastX;
                int dY = data.LastY;
                // Packets with movement, or with flag 0x0400 or 0x0800, add no bytes or rows. They
                // still refresh _timePre at the end, so the next realtime delay is measured from
                // the last such packet.
                if (0 == dX && 0 == dY && (data.ButtonFlags & 0x0400) == 0 && (data.ButtonFlags & 0x0800) == 0)  //鼠标按键事件(无移动、无滚轮)
                {
                    // The mouse path checks the byte buffer, not the row list. The first mouse
                    // event of any recording only starts the timer and gets no delay.
                    if (0 == _recodingData.Count)   //录制开始时，初始化时间标志
                    {
                        ToolLibrary.TimerEx.GetCurrentTime(out _timePre);
                    }
                    else if (DelayModeIndex.None != _delayMode.Mode)
                    {
                        if (DelayModeIndex.Realtime == _delayMode.Mode)  //实时延时下的数据获取
                        {
                            // Delays use the same 0x0A/0x0B/0x0C and 0x0D encodings as the
                            // keyboard path; only the row texts differ.
                            ToolLibrary.TimerEx.GetTimeCost(_timePre, out tempTime);   //不需要设置时间标志
                            if (tempTime <= 0xFF)
                            {
                                _recodingData.Add(0x0A);
                                _recodingData.Add((byte)tempTime);
                                mdDelay = new MacroData(Global.theme, 0x0A, String.Format("{0} {1} {2}", (double)tempTime, LangLibrary.Language.GetText(LangKey.Delay), LangLibrary.Language.GetText(LangKey.InputDelayTime)));
                                mdDelay.listDelay.Add(new MacroData.DelayParam((uint)tempTime, 0));
                            }
                            else if (tempTime <= 0xFFFF)
                            {
                                _recodingData.Add(0x0B);
                                _recodingData.Add((byte)(tempTime >> 8));
                                _recodingData.Add((byte)tempTime);
                                mdDelay = new MacroData(Global.theme, 0x0B, String.Format("{0} {1} {2}", (double)tempTime, LangLibrary.Language.GetText(LangKey.Delay), LangLibrary.Language.GetText(LangKey.InputDelayTime)));
                                mdDelay.listDelay.Add(new MacroData.DelayParam((uint)tempTime, 0));
                            }
                            else if (tempTime <= 0xFFFFFF)
                            {
                                _recodingData.Add(0x0C);
                                _recodingData.Add((byte)(tempTime >> 16));
                                _recodingData.Add((byte)(tempTime >> 8));
                                _recodingData.Add((byte)tempTime);
                                mdDelay = new MacroData(Global.theme, 0x0C, String.Format("{0} {1} {2}", (double)tempTime, LangLibrary.Language.GetText(LangKey.Delay), LangLibrary.Language.GetText(LangKey.InputDelayTime)));
                                mdDelay.listDelay.Add(new MacroData.DelayParam((uint)tempTime, 0));
                            }
                        }
                        else if (DelayModeIndex.Custom == _delayMode.Mode)  //自定义延时的数据制作
                        {
                            tempTime = (int)_delayMode.DelayValue;
                            if (tempTime <= 0xFF)
                            {
                                _recodingData.Add(0x0A);
                                _recodingData.Add((byte)tempTime);
                                mdDelay = new MacroData(Global.theme, 0x0A, String.Format("{0} {1} {2}", (double)tempTime, LangLibrary.Language.GetText(LangKey.Delay), LangLibrary.Language.GetText(LangKey.InputDelayTime)));
                                mdDelay.listDelay.Add(new MacroData.DelayParam((uint)tempTime, 0));
                            }
                            else if (tempTime <= 0xFFFF)
                            {
                                _recodingData.Add(0x0B);
                                _recodingData.Add((byte)(tempTime >> 8));
                                _recodingData.Add((byte)tempTime);
                                mdDelay = new MacroData(Global.theme, 0x0B, String.Format("{0} {1} {2}", (double)tempTime, LangLibrary.Language.GetText(LangKey.Delay), LangLibrary.Language.GetText(LangKey.InputDelayTime)));
                                mdDelay.listDelay.Add(new MacroData.DelayParam((uint)tempTime, 0));
                            }
                            else if (tempTime <= 0xFFFFFF)
                            {
                                _recodingData.Add(0x0C);
                                _recodingData.Add((byte)(tempTime >> 16));
                                _recodingData.Add((byte)(tempTime >> 8));
                                _recodingData.Add((byte)tempTime);
                                mdDelay = new MacroData(Global.theme, 0x0C, String.Format("{0} {1} {2}", (double)tempTime, LangLibrary.Language.GetText(LangKey.Delay), LangLibrary.Language.GetText(LangKey.InputDelayTime)));
                                mdDelay.listDelay.Add(new MacroData.DelayParam((uint)tempTime, 0));
                            }
                        }
                        else if (DelayModeIndex.Random == _delayMode.Mode)  //随机延时的数据制作
                        {
                            _recodingData.Add(0x0D);                    //ID
                            _recodingData.Add((byte)((int)_delayMode.RandomMinValue >> 8));
                            _recodingData.Add((byte)((int)_delayMode.RandomMinValue & 0xFF));
                            _recodingData.Add((byte)((int)_delayMode.RandomMaxValue >> 8));
                            _recodingData.Add((byte)((int)_delayMode.RandomMaxValue & 0xFF));
                            mdDelay = new MacroData(Global.theme, 0x0D, String.Format("{0} - {1} {2} {3}", _delayMode.RandomMinValue, _delayMode.RandomMaxValue, LangLibrary.Language.GetText(LangKey.Delay), LangLibrary.Language.GetText(LangKey.RandomDelay)));
                            mdDelay.listDelay.Add(new MacroData.DelayParam((uint)_delayMode.RandomMinValue, (uint)_delayMode.RandomMaxValue));
                        }
                    }

                    #region 鼠标按下
                    // Each button flag appends 0x01 and then the held-button bitmask after the
                    // update, so a press while another button is held stores both bits. If several
                    // flags come in one packet, every one adds bytes but only the last one becomes
                    // the display row.
                    if (((ushort)MOUSE_INPUT_DATA.RI_MOUSE.LEFT_BUTTON_DOWN & data.ButtonFlags) != 0)
                    {
                        _recodingData.Add(0x01);
                        _mouseButtonState |= (int)MouseDataIndex.LeftButtonDown;
                        _recodingData.Add((byte)_mouseButtonState);
                        byte btnId = 0;
                        mdMouse = new MacroData(Global.theme, 1, String.Format("{0} {1}", LangLibrary.Language.GetText(LangKey.Button), LangLibrary.Language.GetText(MacroBase.MouseButtonLangKey[btnId])));
                        mdMouse.Keydown = true;
                        mdMouse.Keycode = btnId + 0x100;
                        mdMouse.KeyState = _mouseButtonState;
                    }
                    if (((ushort)MOUSE_INPUT_DATA.RI_MOUSE.LEFT_BUTTON_UP & data.ButtonFlags) != 0)
                    {
                        _recodingData.Add(0x01);
                        _mouseButtonState &= ~(int)MouseDataIndex.LeftButtonDown;
                        _recodingData.Add((byte)_mouseButtonState);
                        byte btnId = 0;
                        mdMouse = new MacroData(Global.theme, 1, String.Format("{0} {1}", LangLibrary.Language.GetText(LangKey.Button), LangLibrary.Language.GetText(MacroBase.MouseButtonLangKey[btnId])));
                        mdMouse.Keydown = false;
                        mdMouse.Keycode = btnId + 0x100;
                        mdMouse.KeyState = _mouseButtonState;
                    }
                    if (((ushort)MOUSE_INPUT_DATA.RI_MOUSE.RIGHT_BUTTON_DOWN & data.ButtonFlags) != 0)
                    {
                        _recodingData.Add(0x01);
                        _mouseButtonState |= (int)MouseDataIndex.RightButtonDown;
                        _recodingData.Add((byte)_mouseButtonState);
                        byte btnId = 1;
                        mdMouse = new MacroData(Global.theme, 1, String.Format("{0} {1}", LangLibrary.Language.GetText(LangKey.Button), LangLibrary.Language.GetText(MacroBase.MouseButtonLangKey[btnId])));
                        mdMouse.Keydown = true;
                        mdMouse.Keycode = btnId + 0x100;
                        mdMouse.KeyState = _mouseButtonState;
                    }
                    if (((ushort)MOUSE_INPUT_DATA.RI_MOUSE.RIGHT_BUTTON_UP & data.ButtonFlags) != 0)
                    {
                        _recodingData.Add(0x01);
                        _mouseButtonState &= ~(int)MouseDataIndex.RightButtonDown;
                        _recodingData.Add((byte)_mouseButtonState);
                        byte btnId = 1;
                        mdMouse = new MacroData(Global.theme, 1, String.Format("{0} {1}", LangLibrary.Language.GetText(LangKey.Button), LangLibrary.Language.GetText(MacroBase.MouseButtonLangKey[btnId])));
                        mdMouse.Keydown = false;
                        mdMouse.Keycode = btnId + 0x100;
                        mdMouse.KeyState = _mouseButtonState;
                    }
                    if (((ushort)MOUSE_INPUT_DATA.RI_MOUSE.MIDDLE_BUTTON_DOWN & data.ButtonFlags) != 0)
                    {
                        _recodingData.Add(0x01);
                        _mouseButtonState |= (int)MouseDataIndex.MiddleButtonDown;
                        _recodingData.Add((byte)_mouseButtonState);
                        byte btnId = 2;
                        mdMouse = new MacroData(Global.theme, 1, String.Format("{0} {1}", LangLibrary.Language.GetText(LangKey.Button), LangLibrary.Language.GetText(MacroBase.MouseButtonLangKey[btnId])));
                        mdMouse.Keydown = true;
                        mdMouse.Keycode = btnId + 0x100;
                        mdMouse.KeyState = _mouseButtonState;
                    }
                    if (((ushort)MOUSE_INPUT_DATA.RI_MOUSE.MIDDLE_BUTTON_UP & data.ButtonFlags) != 0)
                    {
                        _recodingData.Add(0x01);
                        _mouseButtonState &= ~(int)MouseDataIndex.MiddleButtonDown;
                        _recodingData.Add((byte)_mouseButtonState);
                        byte btnId = 2;
                        mdMouse = new MacroData(Global.theme, 1, String.Format("{0} {1}", LangLibrary.Language.GetText(LangKey.Button), LangLibrary.Language.GetText(MacroBase.MouseButtonLangKey[btnId])));
                        mdMouse.Keydown = false;
                        mdMouse.Keycode = btnId + 0x100;
                        mdMouse.KeyState = _mouseButtonState;
                    }
                    if (((ushort)MOUSE_INPUT_DATA.RI_MOUSE.BUTTON_5_DOWN & data.ButtonFlags) != 0)
                    {
                        _recodingData.Add(0x01);
                        _mouseButtonState |= (int)MouseDataIndex.Mouse5ButtonDown;
                        _recodingData.Add((byte)_mouseButtonState);
                        byte btnId = 4;
                        mdMouse = new MacroData(Global.theme, 1, String.Format("{0} {1}", LangLibrary.Language.GetText(LangKey.Button), LangLibrary.Language.GetText(MacroBase.MouseButtonLangKey[btnId])));
                        mdMouse.Keydown = true;
                        mdMouse.Keycode = btnId + 0x100;
                        mdMouse.KeyState = _mouseButtonState;
                    }
                    if (((ushort)MOUSE_INPUT_DATA.RI_MOUSE.BUTTON_5_UP & data.ButtonFlags) != 0)
                    {
                        _recodingData.Add(0x01);
                        _mouseButtonState &= ~(int)MouseDataIndex.Mouse5ButtonDown;
                        _recodingData.Add((byte)_mouseButtonState);
                        byte btnId = 4;
                        mdMouse = new MacroData(Global.theme, 1, String.Format("{0} {1}", LangLibrary.Language.GetText(LangKey.Button), LangLibrary.Language.GetText(MacroBase.MouseButtonLangKey[btnId])));
                        mdMouse.Keydown = false;
                        mdMouse.Keycode = btnId + 0x100;
                        mdMouse.KeyState = _mouseButtonState;
                    }
                    if (((ushort)MOUSE_INPUT_DATA.RI_MOUSE.BUTTON_4_DOWN & data.ButtonFlags) != 0)
                    {
                        _recodingData.Add(0x01);
                        _mouseButtonState |= (int)MouseDataIndex.Mouse4ButtonDown;
                        _recodingData.Add((byte)_mouseButtonState);
                        byte btnId = 3;
                        mdMouse = new MacroData(Global.theme, 1, String.Format("{0} {1}", LangLibrary.Language.GetText(LangKey.Button), LangLibrary.Language.GetText(MacroBase.MouseButtonLangKey[btnId])));
                        mdMouse.Keydown = true;
                        mdMouse.Keycode = btnId + 0x100;
                        mdMouse.KeyState = _mouseButtonState;
                    }
                    if (((ushort)MOUSE_INPUT_DATA.RI_MOUSE.BUTTON_4_UP & data.ButtonFlags) != 0)
                    {
                        _recodingData.Add(0x01);
                        _mouseButtonState &= ~(int)MouseDataIndex.Mouse4ButtonDown;
                        _recodingData.Add((byte)_mouseButtonState);
                        byte btnId = 3;
                        mdMouse = new MacroData(Global.theme, 1, String.Format("{0} {1}", LangLibrary.Language.GetText(LangKey.Button), LangLibrary.Language.GetText(MacroBase.MouseButtonLangKey[btnId])));
                        mdMouse.Keydown = false;
                        mdMouse.Keycode = btnId + 0x100;
                        mdMouse.KeyState = _mouseButtonState;
                    }
                    #endregion
                }
                //鼠标（动作）数据区
                if (null != mdDelay)
                {
                    // The delay row is added before the button row, matching the order of their
                    // bytes.
                    _obscMacroDataRecord.Add(mdDelay);
                    lvMacroData.ScrollIntoView(mdDelay);
                }
                //鼠标按键区
                if (null != mdMouse)
                {
                    mdMouse.Show = true;
                    _obscMacroDataRecord.Add(mdMouse);
                    lvMacroData.ScrollIntoView(mdMouse);
                }
                // Refreshed for every packet that reaches this point, whether or not it added
                // anything.
                ToolLibrary.TimerEx.GetCurrentTime(out _timePre);
            }
        }

        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            // Runs only when lvMacroData_SelectionChanged has enabled the up arrow. The undo entry
            // is recorded before the move, the links are rebuilt for the new order, and the result
            // is saved.
            int index = lvMacroData.SelectedIndex;
            var mdc = lvMacroData.ItemsSource as System.Collections.ObjectModel.ObservableCollection<MacroData>;
            _macroOperate.MacroRecord(mdc);   //记录当前队列，可以撤销以及重做
            mdc.Move(index, index - 1);
            lvMacroData.SelectedIndex = index - 1;
            UpdateMacroData(lvMacroData);
            lvMacroData_SelectionChanged(lvMacroData, null);
            this.SaveMacro();
        }
        /// <summary>
        /// 宏数据下移
        /// </summary>
        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            // Runs only when lvMacroData_SelectionChanged has enabled the down arrow. The steps
            // mirror the up arrow.
            int index = lvMacroData.SelectedIndex;
            var mdc = lvMacroData.ItemsSource as System.Collections.ObjectModel.ObservableCollection<MacroData>;
            _macroOperate.MacroRecord(mdc);   //记录当前队列，可以撤销以及重做
            mdc.Move(index, index + 1);
            lvMacroData.SelectedIndex = index + 1;
            UpdateMacroData(lvMacroData);
            lvMacroData_SelectionChanged(lvMacroData, null);
            this.SaveMacro();
        }

        private void btnInsert_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// 重载宏
        /// </summary>
		private void btnReload_Click(object sender, RoutedEventArgs e)
        {
            _isIgnoreLostFucus = true;
            var items = lvMacroData.ItemsSource as System.Collections.ObjectModel.ObservableCollection<MacroData>;
            // _macroOperate returns the rows to show. The source is set to null before the new one
            // is bound, and the result is saved. Undo and redo below follow the same pattern.
            var items1 = _macroOperate.Reload(items);
            lvMacroData.ItemsSource = null;
            lvMacroData.ItemsSource = items1;
            this.SaveMacro();
        }

        /// <summary>
        /// 撤销
        /// </summary>
		private void btnUndo_Click(object sender, RoutedEventArgs e)
        {
            _isIgnoreLostFucus = true;
            var items = lvMacroData.ItemsSource as System.Collections.ObjectModel.ObservableCollection<MacroData>;
            // The history kept in _macroOperate decides which rows come back. It was cleared when
            // the selected macro last changed.
            var items1 = _macroOperate.Undo(items);
            lvMacroData.ItemsSource = null;
            lvMacroData.ItemsSource = items1;
            this.SaveMacro();
        }

        /// <summary>
        /// 重做
        /// </summary>
		private void btnRedo_Click(object sender, RoutedEventArgs e)
        {
            _isIgnoreLostFucus = true;
            var items = lvMacroData.ItemsSource as System.Collections.ObjectModel.ObservableCollection<MacroData>;
            // Redo replaces the shown rows the same way undo does and saves them.
            var items1 = _macroOperate.Redo(items);
            lvMacroData.ItemsSource = null;
            lvMacroData.ItemsSource = items1;
            this.SaveMacro();
        }
        /// <summary>
        /// 复制
        /// </summary>
        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            _isIgnoreLostFucus = true;
            int index = lvMacroData.SelectedIndex;
            if (-1 == index)
            {
                return;
            }
            var items = lvMacroData.ItemsSource as System.Collections.ObjectModel.ObservableCollection<MacroData>;
            // The undo entry is recorded before the limit check, so it is also recorded when the
            // limit notice is shown instead of a copy.
            _macroOperate.MacroRecord(items);   //记录当前队列，可以撤销以及重做
            if (items.Count >= MAX_MACRO_ITEM)
            {
                this.Dispatcher.Invoke(new ThreadStart(delegate
                {
                    MsgBoxDlg cd = new MsgBoxDlg(LangLibrary.Language.GetText(LangKey.CurrentMacroLengthTip), "", (int)MsgButton.OK);
                    cd.Topmost = true;
                    cd.Owner = Global.MainWndHadle;
                    cd.ShowDialog();
                }));
            }
            else
            {
                _macroInsert.Clear();
                MacroData mds = items[index];
                // A mouse button row is copied as a fresh down/up pair. A row whose Keycode minus
                // 0x100 is 5 becomes a single event-2 row that keeps the original's Keydown.
                if (1 == mds.EventId)  //插入的是按键
                {
                    byte bt = (byte)(mds.Keycode - 0x100);
                    if (bt < 5)
                    {
                        MacroData mdDown = new MacroData(Global.theme, (byte)(1), String.Format("{0} {1}", LangLibrary.Language.GetText(LangKey.Button), LangLibrary.Language.GetText(MacroBase.MouseButtonLangKey[bt])));
                        mdDown.Keydown = true;
                        mdDown.Keycode = bt + 0x100;
                        mdDown.KeyState = (1 << bt);      //set对应的位为1
                        MacroData mdUp = new MacroData(Global.theme, (byte)(1), String.Format("{0} {1}", LangLibrary.Language.GetText(LangKey.Button), LangLibrary.Language.GetText(MacroBase.MouseButtonLangKey[bt])));
                        mdUp.Keydown = false;
                        mdUp.Keycode = bt + 0x100;
                        mdUp.KeyState = 0;                //set对应的位为0
                        _macroInsert.Add(mdDown);
                        _macroInsert.Add(mdUp);
                    }
                    else if (bt < 6)
                    {
                        MacroData md = new MacroData(Global.theme, (byte)(2), mds.Name);
                        md.Keydown = mds.Keydown;    //按下区分向上/向下滚轮
                        md.Keycode = bt + 0x100;
                        _macroInsert.Add(md);
                    }
                }
                else if (4 == mds.EventId || 5 == mds.EventId)  //插入的是键盘
                {
                    // A keyboard row, whether press or release, is copied as a full press and
                    // release pair of the same key.
                    int code = mds.Keycode;
                    string temp = String.Format("{0}", KeysOperator.GetKeyString((byte)code));
                    MacroData md = new MacroData(Global.theme, (byte)(4), temp);
                    md.Keydown = true;
                    md.Keycode = code;
                    _macroInsert.Add(md);
                    md = new MacroData(Global.theme, (byte)(5), temp);
                    md.Keydown = false;
                    md.Keycode = code;
                    _macroInsert.Add(md);
                }
                else
                {
                    _macroInsert.Add(ToolLibrary.ObjectOperator.Clone(mds));
                }
                // The copy is inserted after the selected row, or after its partner for a same-key
                // pair, following InsertMacroItem's rules.
                InsertMacroItem(lvMacroData, 1, _macroInsert);
                //记录到宏参数信息中
                this.SaveMacro();
            }
        }

        /// <summary>
        /// 删除事件
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            _isIgnoreLostFucus = true;
            int index = lvMacroData.SelectedIndex;
            if (-1 == index)
            {
                return;
            }
            var items = lvMacroData.ItemsSource as System.Collections.ObjectModel.ObservableCollection<MacroData>;
            _macroOperate.MacroRecord(items);   //记录当前队列，可以撤销以及重做
            // A linked row and its partner are removed together, so no down row is left without
            // its up row.
            int linkIndex = items[index].LinkId;   //获取关联的index
            int deleteAmount = 1;
            if (-1 != linkIndex)   //索引是-1的不是关联按钮
            {
                MacroData md = items[index];
                MacroData kEvent = items[linkIndex];
                items.Remove(md);
                items.Remove(kEvent);
                deleteAmount = 2;
            }
            else
            {
                items.Remove(items[index]);
            }
            UpdateMacroData(lvMacroData);
            // The selection stays at the same index when it is still valid; otherwise it becomes
            // the count minus the number of removed rows, or -1. For example, 4 rows with row 3
            // linked to 2 leave 2 rows and select 0.
            int slctIndex = 0;
            if (index < items.Count)
            {
                slctIndex = index;
            }
            else //其他情况导致无效索引时，统一移动到最后
            {
                slctIndex = items.Count - deleteAmount < 0 ? -1 : items.Count - deleteAmount;
            }
            lvMacroData.SelectedIndex = slctIndex;
            this.SaveMacro();
        }

        /// <summary>
        /// 清空宏数据
        /// </summary>
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            // Clearing asks for confirmation, records the old rows for undo, and saves the empty
            // list. WriteMacroData then resets the macro's Binding to 0.
            _isIgnoreLostFucus = true;

            if (-1 == lvMacro.SelectedIndex)
            {
                this.btnClear.IsEnabled = false;
                return;
            }
            MacroInfo macroInfo = lvMacro.SelectedItem as MacroInfo;
            MsgBoxDlg cd = new MsgBoxDlg(String.Format("{0}", LangLibrary.Language.GetText(LangKey.ConfirmClear)), macroInfo.Name, (int)MsgButton.YesNo);
            cd.ShowInTaskbar = false;
            cd.Owner = _mainWindow;
            if (cd.ShowDialog() == true)
            {
                var items = lvMacroData.ItemsSource as System.Collections.ObjectModel.ObservableCollection<MacroData>;
                _macroOperate.MacroRecord(items);   //记录当前队列，可以撤销以及重做
                items.Clear();
                UpdateMacroData(lvMacroData);
                int slctIndex = -1;
                lvMacroData.SelectedIndex = slctIndex;
                //记录到宏参数信息中
                this.SaveMacro();
                this.btnClear.IsEnabled = false;
            }
        }
        #endregion
        #region
        private void chkbDelayDefalut_Checked(object sender, RoutedEventArgs e)
        {
            // Checking the default-delay option puts the cursor in the delay box with its text
            // selected.
            tbDelay.Focus();
            tbDelay.SelectAll();
        }

        /// <summary>
        /// 插入宏参数初始化
        /// </summary>
        private void chkbInsertEvent_Checked(object sender, RoutedEventArgs e)
        {
            // A delay insert puts 10 into the box for editing. Mouse and key inserts empty the box
            // and switch its style, because those values come from capture, not typing.
            if (InsertEventIndex.Delay == _insertEvent.EventType)
            {
                tbInsertParam.Visibility = Visibility.Visible;
                // Focus is skipped on the first call, made from InitParameters, and every later
                // call moves it into the box.
                if (!_isFirstLoadPage)
                {
                    tbInsertParam.Focus();
                }
                this._isFirstLoadPage = false;
                tbInsertParam.SelectAll();
                tbInsertParam.Text = "10";
            }
            else
            {
                tbInsertParam.Visibility = Visibility.Visible;
                if (!_isFirstLoadPage)
                {
                    tbInsertParam.Focus();
                }
                this._isFirstLoadPage = false;
                tbInsertParam.SelectAll();
                tbInsertParam.Text = "";
                if (InsertEventIndex.Mouse == _insertEvent.EventType)
                {
                    tbInsertParam.Style = this.FindResource("ButtonCaptureTextBoxStyle") as Style;
                }
                else
                {
                    tbInsertParam.Style = this.FindResource("KeyCaptureTextBoxStyle") as Style;
                }
            }
        }


        /// <summary>
        /// 获取键盘消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbInsertParam_GotFocus(object sender, RoutedEventArgs e)
        {
            // For key and mouse capture the box is read-only, so typed characters do not appear,
            // and hotkeys are blocked while capturing. Delay input is typed normally.
            TextBox tb = sender as TextBox;
            switch (_insertEvent.EventType)
            {
                case InsertEventIndex.Keyboard:
                    {
                        tb.IsReadOnly = true;
                        DataSource.BlockHotKeys(MainWindow.Handle, true);
                        break;
                    }
                case InsertEventIndex.Mouse:
                    {
                        tb.IsReadOnly = true;      //不可读取数据
                        DataSource.BlockHotKeys(MainWindow.Handle, true);
                        break;
                    }
                case InsertEventIndex.Delay:
                    {
                        tb.IsReadOnly = false;     //可读取数据
                        break;
                    }
            }
        }
        /// <summary>
        /// 失去键盘消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbInsertParam_LostFocus(object sender, RoutedEventArgs e)
        {
            // Only a delay box that has really lost focus is clamped; a blank or non-digit value
            // becomes 10. Hotkeys are released in every case.
            TextBox tb = sender as TextBox;
            string delayText = tb.Text;

            if (!tb.IsFocused && _insertEvent.EventType == InsertEventIndex.Delay)
            {
                if (delayText != "" && System.Text.RegularExpressions.Regex.IsMatch(delayText, @"^[0-9]{0,5}$"))
                {
                    double var = Math.Round(Double.Parse(delayText));
                    if (var < MIN_DELAY_TIME)
                    {
                        tb.Text = MIN_DELAY_TIME.ToString();
                    }
                    if (var > MAX_DELAY_TIME)
                    {
                        tb.Text = MAX_DELAY_TIME.ToString();
                    }
                }
                else
                {
                    tb.Text = "10";
                }
                chkbInsertDelay.Focus();
            }
            DataSource.BlockHotKeys(MainWindow.Handle, false);
        }
        private void tbInsertParam_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (_insertEvent.EventType != InsertEventIndex.Cursor)
            {
                // Text that is not a whole number disables insert, and so does a value of 0.
                // Insert also needs the record button
                // enabled, which means the macro is below its limit.
                bool isEnabled = 0 != tb.Text.Length && !(lvMacro.SelectedIndex < 0);
                // For delay inserts, the text must also parse as a whole number that is not 0.
                if (isEnabled && _insertEvent.EventType == InsertEventIndex.Delay)
                {
                    int insertValue;
                    isEnabled = int.TryParse(tb.Text, out insertValue) && insertValue != 0;
                }
                this.btnInsertEvent.IsEnabled = isEnabled && this.btnRecord.IsEnabled;
            }
        }

        private void tbDelay_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Handles typing in the main delay box. Enter clamps the value as LostFocus does and
            // moves focus to the default-delay check box.
            TextBox tb = sender as TextBox;
            string inputText = e.Text;
            string delayText = tb.Text;
            if (inputText == "\r")
            {
                if (delayText != "" && System.Text.RegularExpressions.Regex.IsMatch(delayText, @"^[0-9]{0,5}$"))
                {
                    double var = Math.Round(Double.Parse(delayText));
                    if (var < MIN_DELAY_TIME)
                    {
                        tb.Text = MIN_DELAY_TIME.ToString();
                    }
                    if (var > MAX_DELAY_TIME)
                    {
                        tb.Text = MAX_DELAY_TIME.ToString();
                    }
                }
                else
                {
                    tb.Text = "10";
                }
                chkbDelayDefalut.Focus();
                return;
            }
            // Only a single digit is accepted, and the text after it replaces the selection must
            // be at most five digits. For example, "9999" plus "9" is accepted, while a sixth
            // digit is refused.
            bool isMatch = System.Text.RegularExpressions.Regex.IsMatch(inputText, @"^[0-9]$");
            if (isMatch)
            {
                isMatch = System.Text.RegularExpressions.Regex.IsMatch(delayText.Remove(tb.SelectionStart, tb.SelectionLength).Insert(tb.SelectionStart, inputText), @"^[0-9]{0,5}$");
            }
            e.Handled = !isMatch;               //true拒绝输入


        }

        private void tbInsertParam_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Same rules as the main delay box. Here Enter does nothing unless the insert type is
            // Delay.
            TextBox tb = sender as TextBox;
            string inputText = e.Text;
            string delayText = tb.Text;
            if (inputText == "\r")
            {
                if (_insertEvent.EventType == InsertEventIndex.Delay)
                {
                    if (delayText != "" && System.Text.RegularExpressions.Regex.IsMatch(delayText, @"^[0-9]{0,5}$"))
                    {
                        double var = Math.Round(Double.Parse(delayText));
                        if (var < MIN_DELAY_TIME)
                        {
                            tb.Text = MIN_DELAY_TIME.ToString();
                        }
                        if (var > MAX_DELAY_TIME)
                        {
                            tb.Text = MAX_DELAY_TIME.ToString();
                        }
                    }
                    else
                    {
                        tb.Text = "10";
                    }
                    chkbInsertDelay.Focus();
                }
                return;
            }

            bool isMatch = System.Text.RegularExpressions.Regex.IsMatch(inputText, @"^[0-9]$");
            if (isMatch)
            {
                isMatch = System.Text.RegularExpressions.Regex.IsMatch(delayText.Remove(tb.SelectionStart, tb.SelectionLength).Insert(tb.SelectionStart, inputText), @"^[0-9]{0,5}$");
            }

            e.Handled = !isMatch;               //true拒绝输入
        }

        private void tbDelay_LostFocus(object sender, RoutedEventArgs e)
        {
            // Blank or non-digit text becomes 10; otherwise the value is clamped to the device
            // range. Focus then moves to the insert-delay check box.
            TextBox tb = sender as TextBox;
            string delayText = tb.Text;
            if (delayText != "" && System.Text.RegularExpressions.Regex.IsMatch(delayText, @"^[0-9]{0,5}$"))
            {
                double var = Math.Round(Double.Parse(delayText));
                if (var < MIN_DELAY_TIME)
                {
                    tb.Text = MIN_DELAY_TIME.ToString();
                }
                if (var > MAX_DELAY_TIME)
                {
                    tb.Text = MAX_DELAY_TIME.ToString();
                }
            }
            else
            {
                tb.Text = "10";
            }
            chkbInsertDelay.Focus();
        }
        #endregion

        #region  随机延时

        /// <summary>
        /// One preset random range. ID is the value matched against the combo index, and
        /// InitRandomDelays shows it as ID + 1.
        /// </summary>
        public class RandomDelayInfo
        {
            public byte ID;
            public int Delay_Min;
            public int Delay_Max;

            public RandomDelayInfo(byte id, int delay_min, int delay_max)
            {
                this.ID = id;
                this.Delay_Max = delay_max;
                this.Delay_Min = delay_min;
            }
        }
        public void RandomDelayShow(bool isShow)
        {
            // Hidden rather than Collapsed, so the controls keep their layout space.
            this.chkbRandomDelay.Visibility = isShow ? Visibility.Visible : Visibility.Hidden;
            this.lbRandRange.Visibility = isShow ? Visibility.Visible : Visibility.Hidden;
            this.cbxRandomDelayTimes.Visibility = isShow ? Visibility.Visible : Visibility.Hidden;
        }

        //选择随机延时列表
        private void cbxRandomDelayTimes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The chosen range is copied into _delayMode, and the recording paths read it when
            // they encode a 0x0D delay. For example, index 5 gives 10 to 200.
            int idx = cbxRandomDelayTimes.SelectedIndex;
            if (idx != -1)
            {
                foreach (var rdlItem in RandomDelayInfos)
                {
                    if (idx == rdlItem.ID)
                    {
                        _delayMode.RandomMinValue = rdlItem.Delay_Min;
                        _delayMode.RandomMaxValue = rdlItem.Delay_Max;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// 初始化随机延时列表
        /// </summary>
        public void InitRandomDelays()
        {
            // Builds labels such as "1 - 10ms ~ 100ms" in list order and selects the first entry.
            List<string> randList = new List<string>();
            foreach (var item in RandomDelayInfos)
            {
                string info = String.Format("{0} - {1}ms ~ {2}ms", item.ID + 1, item.Delay_Min, item.Delay_Max);
                randList.Add(info);
            }
            cbxRandomDelayTimes.ItemsSource = randList;
            cbxRandomDelayTimes.SelectedIndex = 0;
        }

        //开启随机延时选项框
        private void ChkbRandomDelay_Checked(object sender, RoutedEventArgs e)
        {
            // Checking random delay moves focus to the range list and enables it at full opacity.
            cbxRandomDelayTimes.Focus();
            this.lbRandRange.Opacity = 1;
            this.cbxRandomDelayTimes.Opacity = 1;
            this.cbxRandomDelayTimes.IsEnabled = true;
        }
        //关闭随机延时选项框
        private void ChkbRandomDelay_UnChecked(object sender, RoutedEventArgs e)
        {
            // Unchecking dims and disables the range list again. The last chosen range stays in
            // _delayMode.
            this.lbRandRange.Opacity = 0.5;
            this.cbxRandomDelayTimes.Opacity = 0.5;
            this.cbxRandomDelayTimes.IsEnabled = false;
        }
        #endregion
    }
}
