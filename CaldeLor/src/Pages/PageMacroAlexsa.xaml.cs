/*
 * Runs the macro page: the list of macros shared with all devices, the steps of the selected
 * macro, and the recording and insert controls. Raw input from the main window reaches
 * ParseKeyboardData and ParseMouseData. These either capture an insert parameter into _macroInsert
 * or, while Global.RecordState is Start, append encoded bytes to _recodingData and rows to
 * _obscMacroDataRecord. The record button's press and release handlers step through Stop, Ready
 * and Start, and turn a finished recording into MacroData rows. Each edit records an undo step in
 * _macroOperate and renumbers and relinks rows with UpdateMacroData. SaveMacro then writes the
 * selected macro to DeviceBase.ObscMacroPkg and to its file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;

using Microsoft.Win32;
using BelteTor;
using CaldeLor.Dialogs;
using LangLibrary;
using UiLibrary;
using ToolLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageMacroAlexsa.xaml 的交互逻辑
    /// </summary>
    public partial class PageMacroAlexsa : PageMacro
    {
        // ====================================================================================================
        public PageMacroAlexsa(MainWindow mainWindow, DeviceBase device)
        {
            // The generated controls must exist before any of the setup below touches them.
            InitializeComponent();

            // InitParam receives the main window and device before the page's own setup runs;
            // _mainWindow, read throughout this page, is never assigned in this class.
            InitParam(mainWindow, device);
            // InitParameters prepares the delay mode, the insert type and the recording hot key;
            // InitPage then wires the lists, the button contexts and the initial button states.
            InitParameters();
            InitPage();

            // Most subscriptions are made in Loaded and removed in Unloaded, so the page reacts to
            // device input and global changes only while it is shown; the handlers attached here
            // stay for the page's whole lifetime.
            this.Loaded += new RoutedEventHandler(PageMacro_Loaded);
            this.Unloaded += new RoutedEventHandler(PageMacro_Unloaded);

            lvMacro.SelectionChanged += new SelectionChangedEventHandler(lvMacro_SelectionChanged);

            // Preview mouse events drive the record state machine on the raw press and release of
            // the button; ParseKeyboardData and ParseMouseData call these same two handlers with
            // null arguments to stop a recording.
            btnRecord.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(btnRecord_PreviewMouseLeftButtonDown);
            btnRecord.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(btnRecord_PreviewMouseLeftButtonUp);
        }

        /// <summary>
        /// Upper bound on JmDeviceBase.GetValidActionCount for one macro. Record and insert are
        /// disabled once a saved macro reaches 70 actions, and a running recording is stopped when
        /// its rows go past 70.
        /// </summary>
        protected override int MAX_MACRO_ITEM
        {
            get
            {
                return 70;
            }
        }

        /// <summary>
        /// Largest delay in milliseconds that the delay text boxes keep when Enter is pressed;
        /// larger numbers are clamped to 99999.
        /// </summary>
        protected override int MAX_DELAY_TIME
        {
            get
            {
                return 99999;
            }
        }

        // ====================================================================================================
        private void PageMacro_Loaded(object sender, RoutedEventArgs e)
        {
            // 语言、主题切换处理器
            LanguageChanged();
            // ThemeChanged also re-themes any rows already shown in lvMacroData, so it is applied
            // on every load and not only when the theme changes.
            ThemeChanged();

            // ControlEventSetter, MainWindow and Global events are reached through their type
            // names, so they are static. Every handler added here must be removed in
            // PageMacro_Unloaded, or a page that has left the screen stays referenced and keeps
            // receiving input.
            this.MouseDown += new MouseButtonEventHandler(PageMacro_MouseDown);

            this.lvMacroData.DragOver += new DragEventHandler(lvMacroData_DragOver);
            this.lvMacroData.Drop += new DragEventHandler(lvMacroData_Drop);
            this.lvMacroData.SelectionChanged += new SelectionChangedEventHandler(lvMacroData_SelectionChanged);

            // These ControlEventSetter events come from controls inside the list rows: the macro
            // menu button, the right-click on a macro, the per-row delay text box and the per-row
            // visibility check box.
            ControlEventSetter.buttonClick += new ControlEventSetter.ControllerClickEvent(btnMore_Click);
            ControlEventSetter.previewRightButtonUpClick += new ControlEventSetter.ControllerMouseRightButtonUpEvent(MacroItem_PreviewMouseRightButtonUp);

            ControlEventSetter.tbGetFocus += new ControlEventSetter.ControllerClickEvent(tbDelay_GetFocus);
            ControlEventSetter.tbPreviewTextInput += new ControlEventSetter.PreviewTextInputEvent(tbDelay_TextInput);
            ControlEventSetter.tbLostFocus += new ControlEventSetter.ControllerClickEvent(tbDelay_LostFocus);

            ControlEventSetter.macroVisbleChanged += new ControlEventSetter.MacroVisibleChangeEvent(macroVisible_CheckedChanged);

            // pk适配
            chkbMouse.Checked += new RoutedEventHandler(chkbInsertEvent_Checked);
            // All three insert-type radio buttons share one handler, which reads
            // _insertEvent.EventType rather than the sender.
            chkbKeyboard.Checked += new RoutedEventHandler(chkbInsertEvent_Checked);
            chkbInsertDelay.Checked += new RoutedEventHandler(chkbInsertEvent_Checked);

            chkbDelayDefalut.Checked += new RoutedEventHandler(chkbDelayDefalut_Checked);

            // 鼠标键盘数据处理
            MainWindow.MouseDataArrived += new MainWindow.MouseDataArrivedEvent(MouseDataArrived);
            // Raw device input for recording and for capturing the insert parameter arrives
            // through these two main-window events.
            MainWindow.KbdDataArrived += new MainWindow.KbdDataArrivedEvent(KeyboardDataArrived);

            // 语言、主题切换处理器
            Global.LanguageChanged += new Global.LanguageSelectChangedEvent(LanguageChanged);
            Global.ThemeChanged += new Global.ThemeChangedEvent(ThemeChanged);

            // 设置循环次数，输入完成后失去焦点移动到下一个
            tbLoop.InputFinshed += new RoutedEventHandler(TbLoopValue_InputFinshed);
            // Losing focus is where the loop count is validated and saved; Enter only moves the
            // focus on.
            tbLoop.LostFocus += new RoutedEventHandler(TbLoop_LostFocus);


            // 判断是否使用了宏功能
            DeviceBase.ClearMacroBindingCount();
            // ClearMacroBindingCount runs once, before the loop and not once per device, and then
            // every device runs CheckMacroFunction again.
            foreach (var device in Global.AllDevices)
            {
                device.CheckMacroFunction();
            }
        }

        private void PageMacro_Unloaded(object sender, RoutedEventArgs e)
        {
            // Mirrors PageMacro_Loaded one for one; a handler added there and missed here would
            // keep firing after the page is gone, because its source is static.
            this.MouseDown -= PageMacro_MouseDown;

            this.lvMacroData.DragOver -= lvMacroData_DragOver;
            this.lvMacroData.Drop -= lvMacroData_Drop;
            this.lvMacroData.SelectionChanged -= lvMacroData_SelectionChanged;

            ControlEventSetter.buttonClick -= btnMore_Click;
            ControlEventSetter.previewRightButtonUpClick -= MacroItem_PreviewMouseRightButtonUp;

            ControlEventSetter.tbGetFocus -= tbDelay_GetFocus;
            ControlEventSetter.tbPreviewTextInput -= tbDelay_TextInput;
            ControlEventSetter.tbLostFocus -= tbDelay_LostFocus;

            ControlEventSetter.macroVisbleChanged -= macroVisible_CheckedChanged;

            // pk适配
            chkbMouse.Checked -= chkbInsertEvent_Checked;
            chkbKeyboard.Checked -= chkbInsertEvent_Checked;
            chkbInsertDelay.Checked -= chkbInsertEvent_Checked;

            chkbDelayDefalut.Checked -= chkbDelayDefalut_Checked;

            // 鼠标键盘数据处理
            MainWindow.MouseDataArrived -= new MainWindow.MouseDataArrivedEvent(MouseDataArrived);
            MainWindow.KbdDataArrived -= KeyboardDataArrived;

            // 语言、主题切换处理器
            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;

            // 设置循环次数，输入完成后失去焦点移动到下一个
            tbLoop.InputFinshed -= TbLoopValue_InputFinshed;
            tbLoop.LostFocus -= TbLoop_LostFocus;

            // 判断是否使用了宏功能
            foreach (var device in Global.AllDevices)
            {
                // Devices run CheckMacroFunction again when the page is left; unlike Loaded,
                // ClearMacroBindingCount is not called first.
                device.CheckMacroFunction();
            }
        }

        // 循环次数输入完成后，按下回车次数强制失去焦点
        private void TbLoopValue_InputFinshed(object sender, RoutedEventArgs e)
        {
            // Moving focus to the next control raises LostFocus on the loop box, and
            // TbLoop_LostFocus then validates and saves the value.
            InputTextBox selectedTb = sender as InputTextBox;
            TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Next);
            selectedTb.MoveFocus(tRequest);
        }

        // 失去焦点后保存
        private void TbLoop_LostFocus(object sender, RoutedEventArgs e)
        {
            // The loop count is written only when a macro is selected and its index lies inside
            // DeviceBase.ObscMacroPkg.
            if (sender is InputTextBox selectedTb)
            {
                int index = lvMacro.SelectedIndex;
                if (index >= 0 && index < DeviceBase.ObscMacroPkg.Count)
                {
                    string str = selectedTb.Text;
                    // RegexString.Regex1_255 decides what counts as a valid loop count; on a
                    // mismatch the box is reset to the stored PlayTime and nothing is saved.
                    bool isMatch = Regex.IsMatch(str, RegexString.Regex1_255);
                    Global.DebugString($"is match={isMatch}, text={str}");
                    MacroPackage macroPkg = DeviceBase.ObscMacroPkg[index];
                    if (!isMatch)
                    {
                        selectedTb.Text = macroPkg.macroInfo.PlayTime.ToString();
                        return;
                    }

                    // int.Parse only runs after the pattern has matched, and SaveMacro then writes
                    // the whole selected package, loop count included.
                    macroPkg.macroInfo.PlayTime = int.Parse(selectedTb.Text);
                    SaveMacro();
                }
            }
        }

        // ====================================================================================================
        private void PageMacro_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // 取消输入焦点
            if (chkbDelayDefalut.IsChecked == true
                && tbDelay.IsFocused)
            {
                // Clicking the page background while the fixed-delay box has focus commits it: an
                // empty box is filled with 10 before the focus moves to the check box.
                if (tbDelay.Text == "")
                {
                    tbDelay.Text = "10";
                }

                chkbDelayDefalut.Focus();
            }

            // The insert box is committed the same way, but only while the Delay insert type is
            // chosen, so the key and mouse capture boxes are left as they are.
            if (chkbInsertDelay.IsChecked == true
                && tbInsertParam.IsFocused)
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
            // A full click drives the recording state machine. From Stop, the press moves to Ready
            // and the release arms recording and moves to Start. From Start, the press moves to
            // Stop and cleans the captured bytes, and the release turns them into rows. Ready
            // exists only between a press and its release.
            switch (Global.RecordState)
            {
                case Global.RecordStateIndex.Stop:// 真实录制过程中，按键可以中止录制，但按键处理将需要跳过
                    Global.RecordState = Global.RecordStateIndex.Ready;
                    break;
                case Global.RecordStateIndex.Start:// 准备录制状态下，次按键仅可以正常将准备态切换到正常录制态
                    Global.RecordState = Global.RecordStateIndex.Stop;
                    // VerifyMacroKeyData must run before the release handler reads _recodingData,
                    // because it rebuilds that list from complete records only.
                    VerifyMacroKeyData();
                    break;
                case Global.RecordStateIndex.Ready:
                default:
                    break;
            }
        }

        public override void btnRecord_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            switch (Global.RecordState)
            {
                case Global.RecordStateIndex.Stop:// 真实录制过程结束，将录制的数据保存转换为用于显示的单位数据
                    // Hot keys were blocked when recording was armed; they are released here
                    // whether or not anything was captured.
                    DataSource.BlockHotKeys(MainWindow.Handle, false);

                    // While recording, this page's record button was hidden and the main window's
                    // mask showed its own button; both are restored here.
                    this.btnRecord.Visibility = Visibility.Visible;
                    this._mainWindow.gdMask.Visibility = Visibility.Collapsed;

                    // With no captured bytes, the step list, the package and the file are all left
                    // untouched.
                    if (_recodingData.Count > 0)
                    {
                        // The conversion state is reset, because MacroItem2MacroData pairs presses
                        // with releases through _dictLink and _dictKeycode and tracks the mouse
                        // buttons through _preMouseButtonState.
                        _obscMacroDataRecord.Clear();
                        _dictLink.Clear();
                        _dictKeycode.Clear();
                        _preMouseButtonState = 0;

                        int recordDataSize = _recodingData.Count;
                        // The captured bytes are copied into a temporary MacroBase sized to them,
                        // and parse_macro_data splits them into EventList.
                        MacroBase tempMacroGroup = new MacroBase(0x00, (uint)recordDataSize);
                        for (int i = 0; i < recordDataSize; i++)
                        {
                            tempMacroGroup.Data[i] = _recodingData[i];
                        }
                        tempMacroGroup.parse_macro_data();

                        int virtualMacroId = 0;
                        for (int i = 0; i < tempMacroGroup.EventList.Count; i++)
                        {
                            // Each event is converted together with the id of the event after it,
                            // or 0 for the last one. Events that convert to null add no row and
                            // use up no virtual id, so the row ids stay consecutive.
                            int nextEvtId = 0;
                            if (i + 1 < tempMacroGroup.EventList.Count)
                            {
                                nextEvtId = tempMacroGroup.EventList[i + 1].evt_id;
                            }

                            // MacroItem2MacroData also receives the rows built so far and the next
                            // virtual id, and it updates _preMouseButtonState, _dictLink and
                            // _dictKeycode by reference as it goes.
                            MacroData macroData = MacroBase.MacroItem2MacroData(tempMacroGroup.EventList[i], nextEvtId, _obscMacroDataRecord, virtualMacroId, ref _preMouseButtonState, ref _dictLink, ref _dictKeycode, Global.theme);
                            if (macroData != null)
                            {
                                _obscMacroDataRecord.Add(macroData);
                                virtualMacroId++;
                            }
                        }

                        // The new rows are appended after the rows that existed before recording,
                        // so every link is shifted by that count. Example: with 4 earlier rows, a
                        // recorded press at 0 and release at 1 get LinkId 5 and 4, which match
                        // their final positions 4 and 5.
                        int bakOffset = _macroDatasBackup.Count;
                        foreach (KeyValuePair<int, int> pair in _dictLink)
                        {
                            _obscMacroDataRecord[pair.Key].LinkId = pair.Value + bakOffset;
                            _obscMacroDataRecord[pair.Value].LinkId = pair.Key + bakOffset;
                        }

                        // Recording with no macro selected creates one, and CreateMacro selects
                        // it, so SelectedIndex is valid again for the package assignment below.
                        // lvMacroData was empty when that recording was armed, so the backup and
                        // the link offset were zero.
                        if (lvMacro.SelectedIndex == -1)
                        {
                            ObservableCollection<MacroInfo> mInfos = lvMacro.ItemsSource as ObservableCollection<MacroInfo>;
                            CreateMacro(mInfos, "");
                        }
                        else
                        {
                            // With a macro selected, the earlier rows come first and the recorded
                            // rows follow, and every row's ID is renumbered to its position.
                            _macroDatasBackup.AddRange(_obscMacroDataRecord);
                            _obscMacroDataRecord.Clear();
                            int virtualId = 0;
                            foreach (MacroData m in _macroDatasBackup)
                            {
                                m.ID = virtualId;
                                _obscMacroDataRecord.Add(m);
                                virtualId++;
                            }
                        }

                        // The stored package and the displayed list are each set from
                        // ObjectOperator.Clone of the combined rows; SaveMacro then writes the
                        // list back to the package and the file.
                        DeviceBase.ObscMacroPkg[lvMacro.SelectedIndex].macroData = ObjectOperator.Clone(_obscMacroDataRecord);
                        lvMacroData.ItemsSource = ObjectOperator.Clone(_obscMacroDataRecord);

                        SaveMacro();

                        // _obscMacroDataRecord is emptied once its rows have been handed on, ready
                        // for the next recording.
                        _obscMacroDataRecord.Clear();
                        DataSource.SetMouseFileter(false);
                    }
                    break;
                case Global.RecordStateIndex.Ready:// 成功经过准备状态（自定义思定延时）,描述将进入可以采集的状态
                    // Arming a recording: the byte buffer and the mask of held mouse buttons start
                    // empty.
                    _recodingData.Clear();
                    _mouseButtonState = 0;

                    int count;
                    count = lvMacroData.Items.Count;
                    // An empty step list gets _obscMacroDataRecord as its source, so recorded rows
                    // appear as they arrive. Otherwise _obscMacroDataRecord becomes the shown
                    // collection itself and BackupMacroData keeps a list of its current rows. The
                    // stop step clears that collection and rebuilds it from the backup followed by
                    // the new rows.
                    if (count == 0)
                    {
                        lvMacroData.ItemsSource = _obscMacroDataRecord;
                        _macroDatasBackup.Clear();
                    }
                    else
                    {
                        _obscMacroDataRecord = lvMacroData.ItemsSource as ObservableCollection<MacroData>;
                        BackupMacroData(lvMacroData.ItemsSource as ObservableCollection<MacroData>);
                        lvMacroData.ItemsSource = _obscMacroDataRecord;
                    }

                    // Hot keys stay blocked until the stop step releases them.
                    DataSource.BlockHotKeys(MainWindow.Handle, true);

                    // The main window shows its mask with its own record button placed where this
                    // page's button is, and this page's button is hidden while recording.
                    if (this._mainWindow != null)
                    {
                        this._mainWindow.gdMask.Visibility = Visibility.Visible;
                        // TransformToAncestor gives this button's top-left corner in main-window
                        // coordinates, which becomes the margin of the main window's record
                        // button.
                        Point ptBtn = this.btnRecord.TransformToAncestor(this._mainWindow).Transform(new Point(0, 0));
                        this._mainWindow.btnRecord.Margin = new Thickness(ptBtn.X, ptBtn.Y, 0, 0);
                        this.btnRecord.Visibility = Visibility.Collapsed;

                        this._mainWindow.Focus();

                        if (Global.theme.Mode == ThemeColorIndex.Dark)
                        {
                            this._mainWindow.btnRecord.Background = new SolidColorBrush(Color.FromRgb(67, 67, 67));
                            this._mainWindow.btnRecord.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                        }
                        else
                        {
                            this._mainWindow.btnRecord.Background = new SolidColorBrush(Color.FromRgb(208, 208, 208));
                            this._mainWindow.btnRecord.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                        }
                    }

                    // Only Realtime mode shows the modal countdown dialog before recording begins,
                    // and the dialog receives the recording hot key id; other modes start at once.
                    if (_delayMode.Mode == DelayModeIndex.Realtime)
                    {
                        this._mainWindow.bdMask.Background = new SolidColorBrush(Color.FromArgb(128, 0, 0x00, 0x00));
                        // 录制状态中,需要阻拦热键
                        CountdownDlg dialog = new CountdownDlg(3, _hotKeyId);
                        dialog.ShowInTaskbar = false;
                        dialog.Owner = this._mainWindow;
                        dialog.ShowDialog();
                    }

                    // 使宏录制的窗口恢复
                    this._mainWindow.bdMask.Background = Global.theme.Mode == ThemeColorIndex.Dark ? new SolidColorBrush(Color.FromArgb(0x00, 0x00, 0x00, 0x00))
                                                                                                : new SolidColorBrush(Color.FromArgb(0x30, 0xff, 0xff, 0xff));

                    // Start is set last, after any countdown, so ParseKeyboardData and
                    // ParseMouseData ignore input until this point.
                    Global.RecordState = Global.RecordStateIndex.Start;
                    break;
                case Global.RecordStateIndex.Start:
                default:
                    break;
            }
        }

        // ====================================================================================================
        private void InitParameters()
        {
            // 延时处定时器
            TimerEx.GetCurrentTime(out _timePre);

            // 选择设置的时间类型
            _delayMode.Mode = DelayModeIndex.Realtime;
            // The three delay controls share _delayMode as DataContext; ParseKeyboardData and
            // ParseMouseData read Mode, DelayValue and the random bounds from that same object.
            chkbDelay.DataContext = _delayMode;
            chkbDelayDefalut.DataContext = _delayMode;
            tbDelay.DataContext = _delayMode;

            // pk适配
            _insertEvent.EventType = InsertEventIndex.Keyboard;
            // The insert-type radio buttons share _insertEvent in the same way, and its EventType
            // decides how the parsers and btnInsertEvent_Click treat input.
            chkbMouse.DataContext = _insertEvent;
            chkbKeyboard.DataContext = _insertEvent;
            chkbInsertDelay.DataContext = _insertEvent;

            // Insert stays disabled until a parameter has been entered and a macro is selected;
            // tbInsertParam_TextChanged re-evaluates this.
            btnInsertEvent.IsEnabled = false;

            // _isFirstLoadPage makes this first chkbInsertEvent_Checked call set up the parameter
            // box without taking the focus.
            _isFirstLoadPage = true;
            chkbInsertEvent_Checked(null, null);

            // The recording hot key is read from the System section of the ini file, using the
            // default string shown; ParseKeyboardData compares it with each key's usage id.
            _hotKeyId = int.Parse(Global.Ini.GetValue("System", "RecordingKey", "41"));
        }

        private void InitPage()
        {
            btnCopy.DataContext = this;
            btnDelete.DataContext = this;
            btnClear.DataContext = this;
            // Clear starts disabled and is enabled only once a selected macro has rows.
            btnClear.IsEnabled = false;
            btnClear.Visibility = Visibility.Visible;

            // Reload, undo and redo bind to _macroOperate, which also holds the undo history that
            // every edit writes to.
            btnReload.DataContext = _macroOperate;
            btnUndo.DataContext = _macroOperate;
            btnRedo.DataContext = _macroOperate;

            // The drag manager reorders lvMacroData rows, while lvMacroData_DragOver vetoes
            // illegal targets and lvMacroData_Drop finishes each accepted drop.
            _dragMgr = new ListViewDragDropManager<MacroData>(lvMacroData);
            lvMacroData.DataContext = this;
            // lvMacro shows DeviceBase.ObscMacroInfo itself, so adding or removing there changes
            // the list directly. DeviceBase.ObscMacroPkg must keep the same order, because code
            // throughout indexes both collections by lvMacro.SelectedIndex.
            lvMacro.ItemsSource = DeviceBase.ObscMacroInfo;

            SetMacroNameFuntionButtonState();
            SetMacroDataFuntionButtonState();
        }


        private void LanguageChanged()
        {
            // Rebuilds every language-dependent text; it runs on Loaded and on each
            // Global.LanguageChanged.
            chkbDelayDefalut.Content = string.Format("{0} ({1})", LangLibrary.Language.GetText(LangKey.recent_time), LangLibrary.Language.GetText(LangKey.ms));    // "当前时间(ms)";
            chkbInsertDelay.Content = string.Format("{0} ({1})", LangLibrary.Language.GetText(LangKey.delay), LangLibrary.Language.GetText(LangKey.ms));   // "延时(ms)";

            // 下拉框
            string[] posItems = { LangLibrary.Language.GetText(LangKey.before_current_event), LangLibrary.Language.GetText(LangKey.after_current_event) };
            // A fresh ItemsSource loses the choice, so position 0, before the current event, is
            // selected again.
            cmbbInsertPos.ItemsSource = posItems;
            cmbbInsertPos.SelectedIndex = 0;

            lvMacro.SelectedIndex = -1;// 需要先置-1,使split至空状态，防止切换导致全键编程中触摸熔断
            // The binding texts are reset for every macro in the shared collection, not only the
            // visible ones.
            foreach (MacroInfo info in DeviceBase.ObscMacroInfo)
            {
                info.BindingKey = LangLibrary.Language.GetText(LangKey.undone); //"未配置";
                info.ItemKey = LangLibrary.Language.GetText(LangKey.moveOr0);   // "调或 0";
            }

            // The loop box is disabled because the selection was just cleared;
            // lvMacro_SelectionChanged enables it again.
            tbLoop.IsEnabled = false;
            // The list label's font size and the record button's width are set per language.
            if (LangLibrary.Language.LangId == LanguageIndex.Korean)
            {
                lbMacList.FontSize = 12;
                btnRecord.Width = 180;
            }
            else if (LangLibrary.Language.LangId == LanguageIndex.Japanese)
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

        private void ThemeChanged()
        {
            // Colors and icon paths, which are held in each button's Tag, are set for the dark or
            // the light mode; the record icon is the same in both modes.
            if (Global.theme.Mode == ThemeColorIndex.Dark)
            {
                this.bdMacroList.Background = this.bdMacroItemList.Background = this.bdMacroParam.Background = this.lvMacro.Background = this.lvMacroData.Background = new SolidColorBrush(Color.FromRgb(43, 43, 43));
                cmbbInsertPos.Background = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                cmbbInsertPos.Foreground = new SolidColorBrush(Global.COLOR_WHITE);

                this.lvMacro.Foreground = this.lvMacroData.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                this.tbDelay.Foreground = this.tbInsertParam.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                this.tbDelay.Background = this.tbInsertParam.Background = new SolidColorBrush(Color.FromRgb(43, 43, 43));

                btnDel.Tag = "/Images/SmallButton/Macro_Del.png";
                btnImport.Tag = "/Images/SmallButton/Macro_Import.png";
                btnExport.Tag = "/Images/SmallButton/Macro_Export.png";
                btnAdd.Tag = "/Images/SmallButton/Macro_Add.png";

                btnInsert.Tag = "/Images/SmallButton/Macro_Insert.png";
                btnCopy.Tag = "/Images/SmallButton/Macro_Copy.png";
                btnDelete.Tag = "/Images/SmallButton/Macro_Delete.png";
                btnClear.Tag = "/Images/SmallButton/Macro_Clear.png";
                btnReload.Tag = "/Images/SmallButton/Macro_Reload.png";
                btnUndo.Tag = "/Images/SmallButton/Macro_Undo.png";
                btnRedo.Tag = "/Images/SmallButton/Macro_Redo.png";

                btnRecord.Tag = "/Images/Start_Record.png";
            }
            else
            {
                this.bdMacroList.Background = this.bdMacroItemList.Background = this.bdMacroParam.Background = this.lvMacro.Background = this.lvMacroData.Background = new SolidColorBrush(Color.FromRgb(224, 224, 224));
                cmbbInsertPos.Background = new SolidColorBrush(Global.COLOR_WHITE);
                cmbbInsertPos.Foreground = new SolidColorBrush(Color.FromRgb(49, 49, 49));

                this.lvMacro.Foreground = this.lvMacroData.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                this.tbDelay.Foreground = this.tbInsertParam.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                this.tbDelay.Background = this.tbInsertParam.Background = new SolidColorBrush(Global.COLOR_WHITE);
                btnDel.Tag = "/Images/SmallButton/Macro_Del_Light.png";
                btnImport.Tag = "/Images/SmallButton/Macro_Import_Light.png";
                btnExport.Tag = "/Images/SmallButton/Macro_Export_Light.png";
                btnAdd.Tag = "/Images/SmallButton/Macro_Add_Light.png";

                btnInsert.Tag = "/Images/SmallButton/Macro_Insert_Light.png";
                btnCopy.Tag = "/Images/SmallButton/Macro_Copy_Light.png";
                btnDelete.Tag = "/Images/SmallButton/Macro_Delete_Light.png";
                btnClear.Tag = "/Images/SmallButton/Macro_Clear_Light.png";
                btnReload.Tag = "/Images/SmallButton/Macro_Reload_Light.png";
                btnUndo.Tag = "/Images/SmallButton/Macro_Undo_Light.png";
                btnRedo.Tag = "/Images/SmallButton/Macro_Redo_Light.png";

                btnRecord.Tag = "/Images/Start_Record.png";
            }

            // Rows already on screen are re-themed too; ItemsSource is null when no macro is
            // selected.
            ObservableCollection<MacroData> mds = lvMacroData.ItemsSource as ObservableCollection<MacroData>;
            if (mds != null)
            {
                foreach (MacroData md in mds)
                {
                    // SetTheme comes first, so reassigning Show runs its setter again with the new
                    // theme.
                    md.SetTheme(Global.theme);
                    md.Show = md.Show;
                }
            }
        }

        /// <summary>
        /// Walks _recodingData one record at a time, then rebuilds it from only the records whose
        /// press has a matching release, and returns the number kept. Each case sets evt to the
        /// byte length of its record, which is how far i advances. Example: a Delay11 record is 3
        /// bytes, the id plus two delay bytes, as the parsers write it.
        /// </summary>
        private int VerifyMacroKeyData()
        {
            List<MacroDataCheck> mdChecks = new List<MacroDataCheck>();

            // Each MacroDataCheck is given this array taken from _recodingData; _recodingData
            // itself is cleared and refilled further down.
            byte[] datas = _recodingData.ToArray();
            int dataCount = _recodingData.Count;
            int pos, evt;
            int i = 0;
            while (i < dataCount)
            {
                evt = 0;
                evt = _recodingData[i];
                switch ((EventIndex)evt)
                {
                    // A mouse record is the id byte plus the byte holding the mask of held
                    // buttons.
                    case EventIndex.Mouse:
                        pos = i;
                        evt = 2;
                        mdChecks.Add(new MacroDataCheck(pos, evt, datas));
                        break;
                    case EventIndex.LengthDelay:
                        pos = i;
                        evt = 5;
                        mdChecks.Add(new MacroDataCheck(pos, evt, datas));
                        break;
                    case EventIndex.Delay10:
                        pos = i;
                        evt = 2;
                        mdChecks.Add(new MacroDataCheck(pos, evt, datas));
                        break;
                    case EventIndex.Delay11:
                        pos = i;
                        evt = 3;
                        mdChecks.Add(new MacroDataCheck(pos, evt, datas));
                        break;
                    // Delay12 carries three delay bytes, so its record is 4 bytes long.
                    case EventIndex.Delay12:
                        pos = i;
                        evt = 4;
                        mdChecks.Add(new MacroDataCheck(pos, evt, datas));
                        break;
                    // Delay13 carries a two-byte minimum and a two-byte maximum, so its record is
                    // 5 bytes long.
                    case EventIndex.Delay13:
                        pos = i;
                        evt = 5;
                        mdChecks.Add(new MacroDataCheck(pos, evt, datas));
                        break;
                    case EventIndex.Delay14:
                        pos = i;
                        evt = 6;
                        mdChecks.Add(new MacroDataCheck(pos, evt, datas));
                        break;
                    // An unknown or invalid id ends the walk; the bytes from there on get no check
                    // and are therefore dropped when the list is rebuilt.
                    case EventIndex.Unknonw:
                    case EventIndex.Invalid:
                        i = dataCount;
                        break;
                    case EventIndex.Key500Up:
                        pos = i;
                        evt = 2;
                        mdChecks.Add(new MacroDataCheck(pos, evt, datas));
                        break;
                    case EventIndex.Key500Down:
                        pos = i;
                        evt = 2;
                        mdChecks.Add(new MacroDataCheck(pos, evt, datas));
                        break;
                    case EventIndex.Key600KeyUp:
                        pos = i;
                        evt = 3;
                        mdChecks.Add(new MacroDataCheck(pos, evt, datas));
                        break;
                    case EventIndex.Key600KeyDown:
                        pos = i;
                        evt = 3;
                        mdChecks.Add(new MacroDataCheck(pos, evt, datas));
                        break;
                    case EventIndex.LKeyUp:
                        pos = i;
                        evt = 2;
                        mdChecks.Add(new MacroDataCheck(pos, evt, datas));
                        break;
                    case EventIndex.LKeyDown:
                        pos = i;
                        evt = 2;
                        mdChecks.Add(new MacroDataCheck(pos, evt, datas));
                        break;
                    case EventIndex.MouseWheel:
                        pos = i;
                        evt = 2;
                        mdChecks.Add(new MacroDataCheck(pos, evt, datas));
                        break;
                    case EventIndex.ComboKeyDown:
                        pos = i;
                        evt = 2;
                        mdChecks.Add(new MacroDataCheck(pos, evt, datas));
                        break;
                    case EventIndex.ComboKeyUp:
                        pos = i;
                        evt = 2;
                        mdChecks.Add(new MacroDataCheck(pos, evt, datas));
                        break;
                    // Any id not listed above also ends the walk, and continue skips the advance
                    // below.
                    default:
                        i = dataCount;
                        continue;
                }
                i += evt;
            }

            // 校验数据完整性
            List<MacroDataCheck> tempCheck = new List<MacroDataCheck>();
            // The byte buffer is emptied and the shown rows are reset to the rows from before
            // recording; the buffer is then refilled from the kept records.
            _recodingData.Clear();
            _obscMacroDataRecord.Clear();
            foreach (MacroData m in _macroDatasBackup)
            {
                _obscMacroDataRecord.Add(m);
            }
            foreach (MacroDataCheck check in mdChecks)
            {
                // A record that MacroDataCheck does not mark as intact is paired with a later one.
                // With Evt 1 and a non-zero state, the partner is any later non-intact record with
                // state 0. With Evt 4, 6, 8 or 15, it is a later non-intact record with Evt one
                // higher and the same StateCode. Both are then marked intact.
                if (!check.Integrity)
                {
                    // 再验证是否存在另外不对称数据
                    foreach (MacroDataCheck c in mdChecks)
                    {
                        if (check.Evt == 1 && check.StateCode != 0)// 鼠标按下
                        {
                            if (c.Pos > check.Pos && c.StateCode == 0 && !c.Integrity)
                            {
                                check.Integrity = c.Integrity = true;
                                break;
                            }
                        }
                        else if ((check.Evt == 4 || check.Evt == 6 || check.Evt == 8 || check.Evt == 15))// *键按下
                        {
                            if (c.Pos > check.Pos && c.Evt == check.Evt + 1 && c.StateCode == check.StateCode && !c.Integrity)
                            {
                                check.Integrity = c.Integrity = true;
                                break;
                            }
                        }
                    }
                }

                // Only intact records are written back, in their original order, so an unmatched
                // press or release disappears from the recording.
                if (check.Integrity)
                {
                    foreach (byte b in check.Data)
                    {
                        _recodingData.Add(b);
                    }
                    tempCheck.Add(check);
                }
            }

            return tempCheck.Count;
        }

        /// <summary>
        /// Saving leaves the calling handler: a background thread waits 20 ms and then
        /// WriteMacroData marshals the work back to the UI thread. The write reads the selection
        /// and the list as they are when it runs, not as they were when SaveMacro was called.
        /// </summary>
        private void SaveMacro()
        {
            Thread threadSaveMacro = new Thread(() =>
            {
                Thread.Sleep(20);
                WriteMacroData();
            });
            threadSaveMacro.IsBackground = true;
            threadSaveMacro.Start();
        }

        private void WriteMacroData()
        {
            // Dispatcher.Invoke is needed because SaveMacro calls this from a background thread,
            // and every control touched here belongs to the UI thread.
            Dispatcher.Invoke(new Action(() =>
            {
                ObservableCollection<MacroData> datas = lvMacroData.ItemsSource as ObservableCollection<MacroData>;
                MacroInfo infoData = lvMacro.SelectedItem as MacroInfo;

                // Both lists are disabled while the package and the file are written, and are
                // enabled again afterwards.
                lvMacro.IsEnabled = false;
                lvMacroData.IsEnabled = false;

                // The displayed rows replace the selected package's data, and its MacroInfo is set
                // to the selected list entry; a macro with no rows gets Binding 0.
                DeviceBase.ObscMacroPkg[lvMacro.SelectedIndex].macroData = ObjectOperator.Clone(datas);
                infoData.ItemCount = datas.Count;
                if (infoData.ItemCount == 0)
                {
                    infoData.Binding = 0;
                }

                DeviceBase.ObscMacroPkg[lvMacro.SelectedIndex].macroInfo = infoData;
                // The file is named after TheId, and Clear is only updated when the write
                // succeeded.
                bool isSuccessExport = ExportMacro(DeviceBase.ObscMacroPkg[lvMacro.SelectedIndex]);
                if (isSuccessExport)
                {
                    btnClear.IsEnabled = infoData.ItemCount > 0;
                }

                lvMacro.IsEnabled = true;
                lvMacroData.IsEnabled = true;

                // Recording and inserting stay allowed only while there are fewer than
                // MAX_MACRO_ITEM valid actions; at the limit insert is switched off as well.
                int count = JmDeviceBase.GetValidActionCount(datas);
                btnRecord.IsEnabled = count < MAX_MACRO_ITEM;
                if (!btnRecord.IsEnabled)
                {
                    btnInsertEvent.IsEnabled = false;
                }
            }));
        }

        private void BackupMacroData(ObservableCollection<MacroData> datas)
        {
            // _macroDatasBackup receives the same MacroData objects in their current order, not
            // copies of them, so a change to a row shows through both lists.
            _macroDatasBackup.Clear();

            int nCount = datas.Count;
            MacroData[] macroDatas = new MacroData[nCount];
            datas.CopyTo(macroDatas, 0);
            _macroDatasBackup = new List<MacroData>(macroDatas);
        }

        private void lvMacro_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int i = (sender as ListView).SelectedIndex;

            // No selection, or an index past the shared list, empties the step list and disables
            // Clear.
            if (i == -1 || i >= DeviceBase.ObscMacroInfo.Count)
            {
                lvMacroData.ItemsSource = null;
                btnClear.IsEnabled = false;
                return;
            }

            // The undo history belongs to one macro, so it is cleared whenever another macro is
            // chosen.
            _macroOperate.Clear();
            SetMacroNameFuntionButtonState();

            // The link state used by the recorder's conversion is reset for the newly chosen
            // macro.
            _dictLink.Clear();
            _dictKeycode.Clear();
            _preMouseButtonState = 0;

            // The list shows the result of MacroBase.CopyJmMacro on the package's rows, and
            // SaveMacro later writes the list back into the package.
            lvMacroData.ItemsSource = null;
            MacroPackage macroPkg = DeviceBase.ObscMacroPkg[i];

            lvMacroData.ItemsSource = MacroBase.CopyJmMacro(macroPkg.macroData);
            lvMacroData.SelectedIndex = -1;

            tbLoop.Text = macroPkg.macroInfo.PlayTime.ToString();
            tbLoop.IsEnabled = true;

            // The record limit is checked against the stored rows when a macro is opened, in the
            // same way WriteMacroData checks it after each save.
            int count = JmDeviceBase.GetValidActionCount(macroPkg.macroData);
            btnRecord.IsEnabled = count < MAX_MACRO_ITEM;
            if (!btnRecord.IsEnabled)
            {
                btnInsertEvent.IsEnabled = false;
            }

            SetMacroDataFuntionButtonState();
        }

        private void macroVisible_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // The check box's TabIndex holds its row's index in the step list.
            CheckBox checkBox = sender as CheckBox;
            // 获取列表与序列号
            ObservableCollection<MacroData> datas = lvMacroData.ItemsSource as ObservableCollection<MacroData>;
            int id = datas[checkBox.TabIndex].LinkId;
            // A linked row passes its visibility on to its partner, and _linkKey flips on every
            // such linked toggle. SaveMacro runs only when _linkKey ends up false, so of two
            // linked toggles in a row only the second one saves. A row without a partner saves
            // whenever _linkKey is already false.
            if (-1 != id)
            {
                MacroData keyupItem = datas[id];
                keyupItem.Show = checkBox.IsChecked == true ? true : false;

                if (_linkKey == false)
                {
                    _linkKey = true;
                }
                else
                {
                    _linkKey = false;
                }
            }
            if (_linkKey == false)
            {
                SaveMacro();
            }
        }

        private void lvMacroData_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This handler is also called directly with null event args after drops and moves;
            // only the sender is used.
            ListView lv = sender as ListView;
            int index = lv.SelectedIndex;
            if (-1 < index)
            {
                // 保存当前数据
                ObservableCollection<MacroData> macroDatas = lv.ItemsSource as ObservableCollection<MacroData>;
                // A clone of the rows as they are before any drag; lvMacroData_Drop records this
                // snapshot as its undo step.
                _selectedDatas = ObjectOperator.Clone(macroDatas);

                // IsSelected compares each ID with the selected index, which works because
                // UpdateMacroData keeps every ID equal to its position.
                foreach (MacroData item in macroDatas)
                {
                    item.IsSelected = (item.ID == lv.SelectedIndex);
                }

                // 对应数据
                if (macroDatas[index].LinkId != -1)
                {
                    // The selected row's partner gets LinkVisible set to Visible.
                    macroDatas[macroDatas[index].LinkId].LinkVisible = Visibility.Visible;
                }

                SetMacroDataFuntionButtonState();

                // A row can move up or down only if it is not at that edge, the neighbour is not
                // its own partner, and IsAllowItemMove accepts the target. Example: with A down at
                // 0 and A up at 1, selecting row 1 disables Up because row 0 is its partner.
                btnUp.IsEnabled = (index != 0) && (index - 1 != macroDatas[index].LinkId) && IsAllowItemMove(lv, index, index - 1);
                btnDown.IsEnabled = (lv.Items.Count != (index + 1)) && (index + 1 != macroDatas[index].LinkId) && IsAllowItemMove(lv, index, index + 1);
            }
        }

        private void SetMacroNameFuntionButtonState()
        {
            // Delete and export need a selected macro, and Clear also needs that macro to have
            // rows; Insert additionally needs a non-empty parameter.
            int index = lvMacro.SelectedIndex;
            if (index != -1 && index < DeviceBase.ObscMacroPkg.Count)
            {
                btnDel.IsEnabled = btnExport.IsEnabled = true;
                btnClear.IsEnabled = DeviceBase.ObscMacroPkg[index].macroData.Count > 0;
            }
            else
            {
                btnDel.IsEnabled = btnExport.IsEnabled = false;
                btnClear.IsEnabled = false;
            }

            btnInsertEvent.IsEnabled = tbInsertParam.Text.Length != 0 && lvMacro.SelectedIndex >= 0;
        }

        private void SetMacroDataFuntionButtonState()
        {
            int index = lvMacroData.SelectedIndex;
            // Up and down are disabled without a selected row; when a row is selected,
            // lvMacroData_SelectionChanged narrows them right after this call.
            if (index == -1)
            {
                btnUp.IsEnabled = false;
                btnDown.IsEnabled = false;
                return;
            }

            btnUp.IsEnabled = true;
            btnDown.IsEnabled = true;
        }

        private void UpdateMacroData(ListView lv)
        {
            // Renumbers every row's ID to its position and rebuilds the press/release links; every
            // edit that adds, removes or reorders rows calls this before saving.
            int index = 0;
            _dictKeycode.Clear();
            _dictLink.Clear();
            foreach (MacroData data in lv.ItemsSource)
            {
                // Only rows with EventId 1, 5 or 4 take part in pairing; all other rows just get
                // their ID.
                if ((1 == data.EventId)  // 鼠标按键
                    || (5 == data.EventId)// 短按下
                    || (4 == data.EventId))// 长按下
                {
                    // A press opens an entry keyed by its position, and a release takes the first
                    // open press with the same Keycode found in _dictKeycode and closes it.
                    // Example: A down, B down, A up, B up gives the links 0 to 2 and 1 to 3.
                    if (data.Keydown)
                    {
                        _dictKeycode.Add(index, data.Keycode);
                    }
                    else
                    {
                        foreach (KeyValuePair<int, int> pair in _dictKeycode)
                        {
                            if (pair.Value == data.Keycode)
                            {
                                _dictLink.Add(index, pair.Key);
                                // Removing and then breaking at once is required, because changing
                                // a Dictionary and then continuing to enumerate it would throw.
                                _dictKeycode.Remove(pair.Key);  // 移除被占用的
                                break;
                            }
                        }
                    }
                }
                data.ID = index;
                index++;
            }

            ObservableCollection<MacroData> datas = lv.ItemsSource as ObservableCollection<MacroData>;
            // Links are written both ways, so either row of a pair finds the other through LinkId.
            foreach (KeyValuePair<int, int> pair in _dictLink)
            {
                datas[pair.Key].LinkId = pair.Value;
                datas[pair.Value].LinkId = pair.Key;
            }
        }

        private void lvMacroData_Drop(object sender, DragEventArgs e)
        {
            // DisableDrop was set by lvMacroData_DragOver for the last target; a refused drop
            // records nothing and saves nothing.
            if (!_dragMgr.DisableDrop)
            {
                // 记录当前操作
                _macroOperate.MacroRecord(_selectedDatas);

                ListView lv = sender as ListView;
                // Positions changed, so IDs and links are rebuilt before the buttons are refreshed
                // and the macro is saved.
                UpdateMacroData(lv);

                lvMacroData_SelectionChanged(sender, null);

                SaveMacro();
            }
        }

        /// <summary>
        /// Decides whether the row at srcID may be placed at dstID. A row with no partner may
        /// always move. A linked row may not reach or pass its partner. A press may not go to or
        /// above the nearest earlier release of its Keycode, and a release may not go to or below
        /// the nearest later press. Example: A down(0), A up(1), A down(2), A up(3): row 2 may go
        /// to neither 3 nor 1 nor 0.
        /// </summary>
        private bool IsAllowItemMove(ListView lv, int srcID, int dstID)
        {
            bool enableDrop = true;
            ObservableCollection<MacroData> datas = lv.ItemsSource as ObservableCollection<MacroData>;

            int linkID = datas[srcID].LinkId;
            if (-1 != linkID)
            {
                // This first test keeps the pair in order: the target may not be at or beyond the
                // partner, on the partner's side.
                if (((linkID < srcID) && (dstID <= linkID)) || ((linkID > srcID) && (dstID >= linkID)))
                {
                    enableDrop = false;
                }
                else
                {
                    int boundID = -1;
                    enableDrop = true;
                    if (datas[srcID].Keydown)
                    {
                        for (int i = srcID - 1; i >= 0; i--)
                        {
                            if (datas[i].Keycode == datas[srcID].Keycode
                                && !datas[i].Keydown)
                            {
                                boundID = i;
                                break;
                            }
                        }
                        if (dstID <= boundID)
                        {
                            enableDrop = false;
                        }
                    }
                    else
                    {
                        // For a release the bound starts at Count, so with no later press of the
                        // same Keycode every target inside the list passes.
                        int count = datas.Count;
                        boundID = count;
                        for (int i = srcID + 1; i < count; i++)
                        {
                            if (datas[i].Keycode == datas[srcID].Keycode
                                && datas[i].Keydown)
                            {
                                boundID = i;
                                break;
                            }
                        }
                        if (dstID >= boundID)
                        {
                            enableDrop = false;
                        }
                    }
                }
            }

            return enableDrop;
        }

        private void lvMacroData_DragOver(object sender, DragEventArgs e)
        {
            ListView lv = sender as ListView;
            // The dragged row is the selected row, and the target is the row under the drag
            // cursor.
            int srcIndex = lv.SelectedIndex;
            int dstIndex = _dragMgr.IndexUnderDragCursor;

            ObservableCollection<MacroData> datas = lv.ItemsSource as ObservableCollection<MacroData>;

            // The verdict is stored on the drag manager so lvMacroData_Drop can refuse the drop; a
            // refused target row is painted red and an allowed one gets its hover color.
            _dragMgr.DisableDrop = !IsAllowItemMove(lv, srcIndex, dstIndex);
            if (dstIndex < 0)
            {
                return;
            }
            if (_dragMgr.DisableDrop)
            {
                datas[dstIndex].DragColorString = "#FF0000";
            }
            else
            {
                datas[dstIndex].DragColorString = datas[dstIndex].HoverColorString;
            }


            if (!_dragMgr.DisableDrop)
            {
                // The list scrolls one row past the target in the drag direction, found by
                // comparing with the previous target in _predragIndex; _predragIndex is only
                // updated for allowed targets.
                if (dstIndex > _predragIndex)
                {
                    if (lv.Items.Count > dstIndex + 1)
                    {
                        lv.ScrollIntoView(lv.Items[dstIndex + 1]);
                    }
                }
                else if (0 < dstIndex)
                {
                    lv.ScrollIntoView(lv.Items[dstIndex - 1]);
                }
                _predragIndex = dstIndex;
            }
        }

        private void CreateMacro(ObservableCollection<MacroInfo> macroInfos, string newName = "")
        {
            // count is the number of macros before the add, so it becomes the new macro's list
            // position and ID, and count + 1 its displayed index.
            int count = macroInfos.Count;
            string macroName = "";
            // A given name goes through CheckMacroName. Passing count as the index to skip skips
            // nothing, since no existing entry has that position, and the empty old name never
            // equals a non-empty new name.
            if (newName != "")
            {
                macroName = newName;
                CheckMacroName(macroInfos, count, "", ref macroName, null);
            }
            else
            {
                // 命名规则： Macro 1
                // 判断重名，如果已经存在，则改名为： Macro 2
                bool bNameExisted = false;
                // Without a given name the first free "Macro n" is used. Example: with Macro 1 and
                // Macro 2 taken, the loop tries 1 and 2 and settles on Macro 3.
                int nPos = 1;
                do
                {
                    macroName = $"Macro {nPos}";
                    foreach (MacroInfo item in macroInfos)
                    {
                        if (item.Name.CompareTo(macroName) == 0)
                        {
                            bNameExisted = true;
                            break;
                        }
                        else
                        {
                            bNameExisted = false;
                        }
                    }
                    nPos++;
                } while (bNameExisted);
            }

            // The new id comes from Global.AutoAssignId over every TheId in use and is cast to
            // byte; TheId names the macro's file and is compared with button data in
            // RenameMacroInProfile.
            List<int> listKeys = new List<int>();
            foreach (var mi in macroInfos)
            {
                listKeys.Add(mi.TheId);
            }

            byte index = (byte)(Global.AutoAssignId(listKeys));
            MacroInfo macroInfo = new MacroInfo($"{count + 1}", macroName, count, index);
            macroInfo.BindingKey = LangLibrary.Language.GetText(LangKey.undone);  // "未配置";
            macroInfo.ItemKey = LangLibrary.Language.GetText(LangKey.moveOr0);   // "调或 0";
            macroInfo.PlayTime = 1;
            MacroPackage macroPkg = new MacroPackage();
            macroPkg.macroInfo = macroInfo;
            // The package is added and its file written before the info joins the list, so the
            // handlers set off by the list change and the selection below find the matching
            // DeviceBase.ObscMacroPkg entry already there.
            DeviceBase.ObscMacroPkg.Add(macroPkg);
            ExportMacro(macroPkg);

            macroInfos.Add(macroInfo);

            // Selecting the new macro runs lvMacro_SelectionChanged, which loads its step list.
            lvMacro.SelectedIndex = count;
        }

        public void DeleteMacroFile(int theId)
        {
            // Files are named "<TheId>.<FILE_EXT>" in Global.MacroDirectory, and a missing file is
            // skipped without error.
            string macroFile = $"{Global.MacroDirectory}\\{theId}.{MacroBase.FILE_EXT}";
            if (File.Exists(macroFile))
            {
                File.Delete(macroFile);
            }
        }

        public MacroPackage ImportMacro(string fileName)
        {
            MacroPackage pkg = null;
            // The whole file is read into memory and handed to MacroPackage.ByteToMacroPackage;
            // pkg stays null unless that call assigns it, and btnImport_Click checks for null.
            using (FileStream fstream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                byte[] datas = new byte[fstream.Length];
                fstream.Read(datas, 0, datas.Length);
                fstream.Close();

                MacroPackage.ByteToMacroPackage(datas, ref pkg, Global.theme);
            }

            return pkg;
        }

        public bool ExportMacro(MacroPackage macroPackage)
        {
            bool isSuccess = true;
            // Writes the package to its own file in the macro directory, named by TheId, replacing
            // any earlier file. Serialization runs outside the try, so only file errors turn into
            // a false result.
            string exportName = $"{Global.MacroDirectory}\\{macroPackage.macroInfo.TheId}.{MacroBase.FILE_EXT}";
            byte[] product_macro_data = MacroPackage.MacroPackageToByte(macroPackage, fm.FwType);
            try
            {
                using (FileStream fstream = new FileStream(exportName, FileMode.Create))
                {
                    fstream.Write(product_macro_data, 0, product_macro_data.Length);
                    fstream.Close();
                }
            }
            catch
            {
                isSuccess = false;
            }

            return isSuccess;
        }

        /// <summary>
        /// Same as the overload above, but writes to a path the user chose; btnExport_Click uses
        /// it.
        /// </summary>
        public bool ExportMacro(string exportName, MacroPackage macroPackage)
        {
            bool isSuccess = true;
            byte[] product_macro_data = MacroPackage.MacroPackageToByte(macroPackage, fm.FwType);
            try
            {
                using (FileStream fstream = new FileStream(exportName, FileMode.Create))
                {
                    fstream.Write(product_macro_data, 0, product_macro_data.Length);
                    fstream.Close();
                }
            }
            catch
            {
                isSuccess = false;
            }

            return isSuccess;
        }

        // ====================================================================================================
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            ObservableCollection<MacroInfo> macroInfos = lvMacro.ItemsSource as ObservableCollection<MacroInfo>;

            // ----------------------------------
            List<int> listKeys = new List<int>();
            foreach (var mi in macroInfos)
            {
                listKeys.Add(mi.TheId);
            }

            // The proposed name uses the id that AutoAssignId would give; CreateMacro assigns the
            // id itself later and resolves name clashes through CheckMacroName.
            byte index = (byte)(Global.AutoAssignId(listKeys));
            NewMacroDlg dialog = new NewMacroDlg(string.Format("Macro {0}", index), LangLibrary.Language.GetText(LangKey.NewMacro));
            dialog.ShowInTaskbar = false;
            dialog.Owner = this._mainWindow;
            if (dialog.ShowDialog() == true)
            {
                CreateMacro(macroInfos, dialog.Info);
            }
        }

        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            // 判断是否有已选中项
            int pos = lvMacro.SelectedIndex;
            // With nothing selected the button disables itself instead of deleting.
            if (pos == -1)
            {
                btnDel.IsEnabled = false;
                return;
            }

            ObservableCollection<MacroInfo> macroInfos = lvMacro.ItemsSource as ObservableCollection<MacroInfo>;

            // 记录当前项的索引号
            byte index = DeviceBase.ObscMacroInfo[pos].TheId;

            // 删除位置
            macroInfos.Remove(macroInfos[pos]);
            // The info and the package are removed at the same position, which keeps the two
            // collections aligned; TheId was read beforehand because the file is named by it.
            DeviceBase.ObscMacroPkg.Remove(DeviceBase.ObscMacroPkg[pos]);

            // 重新命名序列
            int virtualPos = 0;
            // The remaining macros are renumbered: Index is the 1-based text, ID the 0-based
            // position, and each package's macroInfo is set to the info at its position. Example:
            // deleting the second of three leaves Index 1 and 2 with ID 0 and 1.
            foreach (MacroInfo info in macroInfos)
            {
                info.Index = string.Format("{0}", virtualPos + 1);
                info.ID = virtualPos;

                DeviceBase.ObscMacroPkg[virtualPos].macroInfo = info;
                virtualPos++;
            }

            // 选中处理
            if ((pos != 0) && (pos >= macroInfos.Count))
            {
                pos--;
            }
            // The same position stays selected, which is now the next macro, unless the last macro
            // was deleted, in which case the previous one is selected. Example: with three macros,
            // deleting position 2 selects position 1.
            lvMacro.SelectedIndex = pos;

            // The file is deleted after both lists are updated, and the devices then check their
            // macro use again.
            DeleteMacroFile(index);

            foreach (var device in Global.AllDevices)
            {
                device.CheckMacroFunction();
            }

            if (macroInfos.Count == 0)
            {
                btnDel.IsEnabled = btnExport.IsEnabled = false;
            }
        }

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog importFileDlg = new OpenFileDialog();
            importFileDlg.RestoreDirectory = true;
            importFileDlg.InitialDirectory = Global.AppDirectory;
            importFileDlg.DefaultExt = string.Format(".{0}", MacroBase.FILE_EXT);
            importFileDlg.Filter = string.Format("Macro File|*.{0}", MacroBase.FILE_EXT);
            if (importFileDlg.ShowDialog(Global.MainWndHadle) == true)
            {
                // A file that does not parse into a package adds nothing.
                MacroPackage macroPkg = ImportMacro(importFileDlg.FileName);

                if (macroPkg != null)
                {
                    string importMacroName = $"{macroPkg.macroInfo.Name} - {LangLibrary.Language.GetText(LangKey.Copy)}";
                    // CreateMacro selects the new macro, which loads its own step list; only
                    // afterwards do the imported rows replace the list source, and SaveMacro
                    // writes them into the new package and file. In the reverse order the
                    // selection change would overwrite the imported rows.
                    CreateMacro(DeviceBase.ObscMacroInfo, importMacroName);

                    lvMacroData.ItemsSource = macroPkg.macroData;
                    SaveMacro();
                }
            }
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            // 判断是否有已选中项
            int index = lvMacro.SelectedIndex;
            // With nothing selected the button disables itself instead of exporting.
            if (index == -1)
            {
                btnExport.IsEnabled = false;
                return;
            }

            SaveFileDialog savefileDlg = new SaveFileDialog();
            savefileDlg.Title = "";
            savefileDlg.FileName = DeviceBase.ObscMacroInfo[index].Name;
            savefileDlg.DefaultExt = string.Format(".{0}", MacroBase.FILE_EXT);
            savefileDlg.Filter = string.Format("Macro File|*.{0}", MacroBase.FILE_EXT);
            savefileDlg.InitialDirectory = Global.AppDirectory;

            if (savefileDlg.ShowDialog() == true)
            {
                // Success or failure is reported in one message box built from language texts.
                bool exportRes = ExportMacro(savefileDlg.FileName, DeviceBase.ObscMacroPkg[index]);
                string resString = exportRes ? LangLibrary.Language.GetText(LangKey.export_success) : LangLibrary.Language.GetText(LangKey.export_proccessed);
                Global.MessageBoxCustom($"{LangLibrary.Language.GetText(LangKey.macro)} \"{DeviceBase.ObscMacroInfo[index].Name}\" {LangLibrary.Language.GetText(LangKey.export_success_tail)} {resString}", "");
            }
        }

        /// <summary>
        /// Inserts the rows held in _macroInsert next to the selected row, or at the start or end
        /// when nothing is selected; insertMode 0 means before and 1 means after. UpdateMacroData
        /// then renumbers and relinks, and currentIndex decides which row ends up selected.
        /// </summary>
        private void InsertMacroItem(ListView listView, int insertMode, List<MacroData> listData)
        {
            int currentIndex = listView.SelectedIndex;
            ObservableCollection<MacroData> datas = listView.ItemsSource as ObservableCollection<MacroData>;

            // 记录当前操作
            _macroOperate.MacroRecord(datas);

            if (-1 == currentIndex)
            {
                // On an empty list the rows are simply appended; mode 0 then selects the first row
                // and mode 1 the last.
                if (datas.Count == 0)
                {
                    foreach (MacroData item in _macroInsert)
                    {
                        item.Show = true;
                        item.ID = datas.Count;
                        datas.Add(item);
                    }

                    if (insertMode == 0)// 无选择 - 插入至首项
                    {
                        currentIndex = 0;
                    }
                    else if (1 == insertMode)// 无选择 - 插入至尾项
                    {
                        currentIndex = datas.Count - 1;
                    }
                }
                else
                {
                    if (insertMode == 0)// 无选择 - 插入至首项
                    {
                        // Each row is appended and then moved to the next slot from the top, which
                        // keeps the inserted rows in their order, and the selection lands on the
                        // first old row. Example: inserting a press/release pair into X, Y gives
                        // D, U, X, Y with X selected.
                        int virtualId = 0;
                        foreach (MacroData item in _macroInsert)
                        {
                            item.Show = true;
                            datas.Add(item);
                            datas.Move(datas.Count - 1, virtualId);// 将项目插入到指定的索引第一个位置，用于防止操作将特殊数据插入到数值数据中，兼容数据大小对齐问题
                            virtualId++;
                        }
                        currentIndex = virtualId;
                    }
                    else if (1 == insertMode)// 无选择 - 插入至尾项
                    {
                        // The rows are appended, and the selection goes to the row that was last
                        // before. Example: X, Y plus a pair gives four rows and selects index 4 -
                        // 1 - 2 = 1, which is Y.
                        int count = 0;
                        foreach (MacroData item in _macroInsert)
                        {
                            item.Show = true;
                            item.ID = datas.Count;
                            datas.Add(item);
                            count++;
                        }

                        listView.Dispatcher.Invoke(new Action(() =>
                        {
                            listView.ScrollIntoView(listView.Items[datas.Count - 1]);
                        }));

                        currentIndex = datas.Count - 1 - count;
                    }
                }
            }
            else
            {
                if (insertMode == 0) // 有选择 - 插入至当前
                {
                    // Before the selected row: a two-row insert whose first row matches the
                    // selected row's event and Keycode starts at the selected row's partner
                    // instead.
                    int virtualId = currentIndex;
                    if (2 == _macroInsert.Count)
                    {
                        if (datas[currentIndex].EventId == 1
                            && _macroInsert[0].EventId == 1)
                        {
                            if (datas[currentIndex].Keycode == _macroInsert[0].Keycode)
                            {
                                virtualId = datas[currentIndex].LinkId;
                            }
                        }
                        else
                        {
                            if (datas[currentIndex].EventId == 5
                            && _macroInsert[0].EventId == 4
                            && datas[currentIndex].Keycode == _macroInsert[0].Keycode)
                            {
                                virtualId = datas[currentIndex].LinkId;
                            }
                        }
                    }

                    // After the loop virtualId points just past the inserted block, where the
                    // originally selected row now is, so that row stays selected. Example: with
                    // row 3 selected, an inserted pair goes to 3 and 4 and row 5 is selected.
                    foreach (MacroData item in _macroInsert)
                    {
                        item.Show = true;
                        datas.Add(item);
                        datas.Move(datas.Count - 1, virtualId);
                        virtualId++;
                    }
                    currentIndex = virtualId;
                }
                else // 有选择 - 插入至尾项
                {
                    // After the last row the rows are simply appended; currentIndex is unchanged,
                    // so the former last row stays selected.
                    if (currentIndex == datas.Count - 1)// 当前项为最后一项
                    {
                        foreach (MacroData item in _macroInsert)
                        {
                            item.Show = true;
                            item.ID = datas.Count;
                            datas.Add(item);
                        }
                        listView.ScrollIntoView(datas[datas.Count - 1]);
                    }
                    else
                    {
                        // Otherwise insertion starts right after the selected row, or right after
                        // its partner for a matching two-row insert with the same Keycode; the
                        // selection does not move.
                        int virtualIndex = currentIndex + 1;
                        if (2 == _macroInsert.Count)
                        {
                            if (datas[currentIndex].EventId == 1
                                && _macroInsert[0].EventId == 1)
                            {
                                if (datas[currentIndex].Keycode == _macroInsert[0].Keycode)
                                {
                                    virtualIndex = datas[currentIndex].LinkId + 1;
                                }
                            }
                            else
                            {
                                if (datas[currentIndex].EventId == 4
                                    && _macroInsert[0].EventId == 4
                                    && datas[currentIndex].Keycode == _macroInsert[0].Keycode)
                                {
                                    virtualIndex = datas[currentIndex].LinkId + 1;
                                }
                            }
                        }

                        foreach (MacroData item in _macroInsert)
                        {
                            item.Show = true;
                            datas.Add(item);
                            datas.Move(datas.Count - 1, virtualIndex);
                            virtualIndex++;
                        }
                    }
                }
            }

            // Some paths gave the inserted rows no ID; UpdateMacroData gives every row its
            // position and rebuilds the links before the selection is set.
            UpdateMacroData(listView);

            listView.SelectedIndex = currentIndex;
        }

        private void btnInsertEvent_Click(object sender, RoutedEventArgs e)
        {
            // At the action limit the record button is disabled, and insert then disables itself
            // without inserting anything.
            if (!btnRecord.IsEnabled)
            {
                btnInsertEvent.IsEnabled = false;
                return;
            }

            int listIndex = lvMacro.SelectedIndex;
            int insertMode = cmbbInsertPos.SelectedIndex;
            if (listIndex == -1)
            {
                return;
            }

            // Keyboard and mouse rows were already built into _macroInsert when the parameter was
            // captured; only a delay is built here.
            if (_insertEvent.EventType == InsertEventIndex.Delay)
            {
                _macroInsert.Clear();

                MacroData Delayitem = null;
                long delay = 0;
                try
                {
                    // Text that does not parse falls back to 10 ms, and the cast drops any
                    // fraction.
                    delay = (long)Convert.ToDouble(tbInsertParam.Text);
                }
                catch
                {
                    delay = 10;
                }

                // The event id follows the width the value needs, using the same thresholds as the
                // recorder's delay records: up to 255 gives 10, up to 65535 gives 11, up to
                // 16777215 gives 12. Example: 300 ms gives id 11. A larger value builds no row, so
                // nothing is inserted.
                if (delay <= 255)
                {
                    Delayitem = new MacroData(Global.theme, 10, $"{LangLibrary.Language.GetText(LangKey.ms)} {LangLibrary.Language.GetText(LangKey.delay)}");
                }
                else if (delay <= 65535)
                {
                    Delayitem = new MacroData(Global.theme, 11, $"{LangLibrary.Language.GetText(LangKey.ms)} {LangLibrary.Language.GetText(LangKey.delay)}");
                }
                else if (delay <= 16777215)
                {
                    Delayitem = new MacroData(Global.theme, 12, $"{LangLibrary.Language.GetText(LangKey.ms)} {LangLibrary.Language.GetText(LangKey.delay)}");
                }

                if (Delayitem != null)
                {
                    Delayitem.DelayValue = (float)delay;
                    Delayitem.DelayVisible = Visibility.Visible;
                    Delayitem.listDelay.Add(new MacroData.DelayParam((uint)delay, 0));
                    _macroInsert.Add(Delayitem);
                }
            }

            InsertMacroItem(lvMacroData, insertMode, _macroInsert);
            SaveMacro();
        }

        /// <summary>
        /// Makes newName unique among the macros, skipping the entry at index. On a clash it
        /// appends "(n)", or renumbers a trailing numeric "(…)" group, with n the smallest number
        /// not taken among those collected in listKey. The candidate is then checked again
        /// recursively. Example: with Macro and Macro(1) present, Macro becomes Macro(1), clashes
        /// again and ends as Macro(2).
        /// </summary>
        private void CheckMacroName(ObservableCollection<MacroInfo> macros, int index, string oldName, ref string newName, List<int> listKey)
        {
            // A name that is set to itself is kept as it is.
            if (oldName.CompareTo(newName) == 0)
            {
                return;
            }

            int n = 1;
            string s = newName;
            int count = 0;
            foreach (var item in macros)
            {
                if (count == index)
                {
                    count++;
                    continue;
                }

                string name = item.Name.Trim();
                if (name.CompareTo(newName) == 0)
                {
                    // The last parenthesised group of the clashing name is taken, and the
                    // replacement pattern pulls out its inner text, so "(12)" gives "12".
                    MatchCollection matches = Regex.Matches(newName, @"\(.*?\)");
                    if (matches.Count > 0)
                    {
                        string matchItem = matches[matches.Count - 1].Value;
                        string subStr = Regex.Replace(matchItem, @"(.*\()(.*)(\).*)", "$2");
                        try
                        {
                            // A numeric group adds its number to listKey, and walking the sorted
                            // keys moves n past every run of taken numbers that starts at 1.
                            // Example: keys 1 and 2 give n = 3, while key 2 alone gives n = 1.
                            int sn = Convert.ToInt32(subStr);
                            if (listKey == null)
                            {
                                listKey = new List<int>();
                            }
                            listKey.Add(sn);
                            listKey.Sort();
                            foreach (int key in listKey)
                            {
                                for (; n == key; n++)
                                {
                                }
                            }

                            s = newName.Replace(matchItem, $"({n})");
                            // The recursive call checks the candidate against the list, skipping
                            // the entry that just clashed, and updates s through ref.
                            CheckMacroName(macros, count, newName, ref s, listKey);
                        }
                        catch
                        {
                            // Convert.ToInt32 throws on text that is not a number, such as "(a)",
                            // and the name then gets "(n)" appended instead.
                            s = $"{newName}({n})";
                            CheckMacroName(macros, count, newName, ref s, listKey);
                        }
                    }
                    else
                    {
                        // A clashing name without parentheses gets "(n)" appended, starting from n
                        // = 1.
                        s = $"{newName}({n})";
                        if (listKey == null)
                        {
                            listKey = new List<int>();
                        }
                        CheckMacroName(macros, count, newName, ref s, listKey);
                    }
                }
                count++;
            }

            newName = s;
        }

        private void MacroItem_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Right-clicking a macro opens the rename/delete menu, which btnMore_Item_Click
            // applies to lvMacro.SelectedIndex rather than to the clicked row.
            if (sender is ListViewItem listViewItem)
            {
                Window win = Window.GetWindow(this);
                Win32.POINT pt;
                pt.X = pt.Y = 0;
                // GetCursorPos gives screen pixels, and scaling by 96 / DpiX turns them into
                // device-independent units for the menu dialog. Example: at 144 DPI a cursor x of
                // 301 becomes 301 × 96 / 144 ≈ 200.7. Both axes use the horizontal DPI, and x is
                // offset by one pixel.
                Win32.GetCursorPos(out pt);
                Point point = new Point();
                point.X = pt.X + 1;
                point.Y = pt.Y;
                float scale;
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                {
                    scale = g.DpiX;
                }

                point.X = (point.X * 96) / scale;
                point.Y = (point.Y * 96) / scale;

                Dictionary<int, string> dicts = new Dictionary<int, string>();
                dicts.Add(0, LangLibrary.Language.GetText(LangKey.Rename));
                dicts.Add(1, LangLibrary.Language.GetText(LangKey.Del));

                ContextMenuDlg dialog = new ContextMenuDlg(point, dicts, 130);
                dialog.ShowInTaskbar = false;
                dialog.Owner = this._mainWindow;
                dialog.ButtonClick = btnMore_Item_Click;
                dialog.Show();
            }
        }

        private void btnMore_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // The button's Tag holds the macro's row index; selecting that row first makes
            // btnMore_Item_Click act on this macro.
            int index = Convert.ToInt32(btn.Tag);

            lvMacro.SelectedIndex = index;
            Window win = Window.GetWindow(this);
            Win32.POINT pt;
            pt.X = pt.Y = 0;
            Win32.GetCursorPos(out pt);
            Point point = new Point();
            point.X = pt.X + 1;
            point.Y = pt.Y;

            // This is the same cursor-to-DIP conversion as for the right-click menu.
            float scale;
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                scale = g.DpiX;
            }

            point.X = (point.X * 96) / scale;
            point.Y = (point.Y * 96) / scale;

            Dictionary<int, string> dicts = new Dictionary<int, string>();
            dicts.Add(0, LangLibrary.Language.GetText(LangKey.Rename));
            dicts.Add(1, LangLibrary.Language.GetText(LangKey.Del));

            ContextMenuDlg dialog = new ContextMenuDlg(point, dicts, 130);
            dialog.ShowInTaskbar = false;
            dialog.Owner = this._mainWindow;
            dialog.ButtonClick = btnMore_Item_Click;
            dialog.Show();
        }

        private void RenameMacroInProfile(int id, string newName)
        {
            // Renames every profile button, normal or Fn, on every device that runs this macro,
            // meaning a FunctionId between FunctionKeyCtrl and FunctionMctlAccurateLoop and
            // Data[0] equal to the macro's TheId. Each changed profile is cloned into
            // ObscProfileBackup and written with BackupHarddiskProfile. id is used as an index
            // into DeviceBase.ObscMacroInfo.
            foreach (var device in Global.AllDevices)
            {
                // 查找指定键位功能
                int profileCount = device.ObscProfiles.Count;
                for (int i = 0; i < profileCount; i++)
                {
                    int buttonCount = device.ObscProfiles[i].ButtonsParam.Count;
                    for (int j = 0; j < buttonCount; j++)
                    {
                        if (device.ObscProfiles[i].ButtonsParam[j].FunctionId >= (byte)FunctionIndex.FunctionKeyCtrl
                            && device.ObscProfiles[i].ButtonsParam[j].FunctionId <= (byte)FunctionIndex.FunctionMctlAccurateLoop
                            && device.ObscProfiles[i].ButtonsParam[j].Data[0] == DeviceBase.ObscMacroInfo[id].TheId)
                        {
                            device.ObscProfiles[i].ButtonsParam[j].Name = newName;
                            device.ObscProfileBackup[i] = device.Clone(device.ObscProfiles[i]);
                            device.BackupHarddiskProfile(i, device.ObscProfiles[i]);
                        }
                    }

                    buttonCount = device.ObscProfiles[i].FnButtonsParam.Count;

                    for (int j = 0; j < buttonCount; j++)
                    {
                        if (device.ObscProfiles[i].FnButtonsParam[j].FunctionId >= (byte)FunctionIndex.FunctionKeyCtrl
                            && device.ObscProfiles[i].FnButtonsParam[j].FunctionId <= (byte)FunctionIndex.FunctionMctlAccurateLoop
                            && device.ObscProfiles[i].FnButtonsParam[j].Data[0] == DeviceBase.ObscMacroInfo[id].TheId)
                        {
                            device.ObscProfiles[i].FnButtonsParam[j].Name = newName;
                            device.ObscProfileBackup[i].FnButtonsParam[j].Name = newName;
                            device.ObscProfileBackup[i] = device.Clone(device.ObscProfiles[i]);
                            device.BackupHarddiskProfile(i, device.ObscProfiles[i]);
                        }
                    }
                }
            }
        }

        private void btnMore_Item_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            ObservableCollection<MacroInfo> macroInfos = lvMacro.ItemsSource as ObservableCollection<MacroInfo>;

            // 索引号
            int index = lvMacro.SelectedIndex;
            // 功能号 
            int funcIndex = Convert.ToInt32(btn.Tag);

            // The clicked menu button's Tag selects the action, compared with MacroFunctionIndex
            // values, and index is the selected macro.
            if (funcIndex == (int)MacroFunctionIndex.Rename)
            {
                NewMacroDlg dialog = new NewMacroDlg(macroInfos[index].Name, LangLibrary.Language.GetText(LangKey.NewMacro));
                dialog.ShowInTaskbar = false;
                dialog.Owner = this._mainWindow;
                // When the dialog closes, Dlg_Closing brings the main window back to the front.
                dialog.Closing += Dlg_Closing;
                if (dialog.ShowDialog() == true)
                {
                    string oldName = macroInfos[index].Name;
                    string newName = dialog.Info;

                    // The macro's own entry is skipped in the clash check, so keeping the same
                    // name is allowed.
                    CheckMacroName(macroInfos, index, oldName, ref newName, null);
                    macroInfos[index].Name = newName;
                    // The new name is set on both the list entry and the package's info, the file
                    // is rewritten, and the profile buttons using the macro are renamed.
                    if (index < DeviceBase.ObscMacroPkg.Count)
                    {
                        DeviceBase.ObscMacroPkg[index].macroInfo.Name = newName;
                        var vc = lvMacroData.ItemsSource;
                        ExportMacro(DeviceBase.ObscMacroPkg[index]);

                        RenameMacroInProfile(index, newName);
                    }
                }
            }
            else if (funcIndex == (int)MacroFunctionIndex.Del)
            {
                // 记录当前项的索引号
                byte theId = DeviceBase.ObscMacroInfo[index].TheId;
                // Delete follows the same steps as btnDel_Click: remove at the same position in
                // both collections, renumber, reselect, delete the file by the saved TheId and
                // check the devices again.
                macroInfos.Remove(macroInfos[index]);
                DeviceBase.ObscMacroPkg.Remove(DeviceBase.ObscMacroPkg[index]);

                // 重新命名序列
                int virtualPos = 0;
                foreach (MacroInfo info in macroInfos)
                {
                    info.Index = string.Format("{0}", virtualPos + 1);
                    info.ID = virtualPos;

                    DeviceBase.ObscMacroPkg[virtualPos].macroInfo = info;
                    virtualPos++;
                }

                // 选中处理
                if ((index != 0) && (index >= macroInfos.Count))
                {
                    index--;
                }
                lvMacro.SelectedIndex = index;

                DeleteMacroFile(theId);

                foreach (var device in Global.AllDevices)
                {
                    device.CheckMacroFunction();
                }

                if (macroInfos.Count == 0)
                {
                    btnDel.IsEnabled = btnExport.IsEnabled = false;
                }
            }
        }

        private void Dlg_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Brings the main window back to the foreground when the rename dialog closes.
            _mainWindow.Activate();
        }

        private void tbDelay_TextInput(object sender, TextCompositionEventArgs e)
        {
            // Handles typing in the per-row delay boxes, which is raised through
            // ControlEventSetter; Enter moves the focus on, and tbDelay_LostFocus then commits the
            // value.
            TextBox textBox = sender as TextBox;
            if (e.Text == "\r")
            {
                string str = textBox.Text;
                textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            else
            {
                // Any other input is refused unless the text with it inserted at the caret is
                // still a plain decimal such as "12.5" or ".5"; "1.2.3" is refused.
                Regex r = new Regex(@"^[.][0-9]+$|^[0-9]*[.]{0,1}[0-9]*$");
                e.Handled = !r.IsMatch(textBox.Text.Insert(textBox.SelectionStart, e.Text));
                textBox.Text = textBox.Text.Trim();
            }
        }

        private void tbDelay_GetFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            // The box's Tag holds its row index, so focusing the box selects that row; dropping is
            // switched off while editing and switched back on in tbDelay_LostFocus.
            lvMacroData.SelectedIndex = (int)textBox.Tag;
            _dragMgr.SetDrop(false);
            _isIgnoreLostFucus = false;
        }

        private void tbDelay_LostFocus(object sender, RoutedEventArgs e)
        {
            _dragMgr.SetDrop(true);
            TextBox textBox = sender as TextBox;
            string finValue = textBox.Text;

            // Only whole or decimal numbers with at least one leading digit are committed, such as
            // "300" or "300.7"; ".5" is not.
            bool matchFloat = Regex.IsMatch(finValue, @"^([0-9]{1,}[.][0-9]*)$");
            bool matchInt = Regex.IsMatch(finValue, @"^([0-9]{1,})$");

            // Reload, undo, redo, copy, delete and clear set _isIgnoreLostFucus, and while it is
            // set no edit is committed. The else branch clears the flag, whether the edit was
            // skipped because of the flag or because of bad text; tbDelay_GetFocus clears it too.
            if (!_isIgnoreLostFucus && (matchFloat || matchInt))
            {
                int index = (int)textBox.Tag;
                ObservableCollection<MacroData> datas = lvMacroData.ItemsSource as ObservableCollection<MacroData>;
                if (datas != null)
                {
                    double newValue = Convert.ToDouble(finValue);
                    // An unchanged value writes nothing.
                    if (newValue != datas[index].DelayValue)
                    {
                        // The shown value keeps its fraction, the stored delay is truncated, and
                        // the event id is chosen by the same width thresholds used for inserting.
                        // Example: 300.7 shows 300.7, stores 300 and gets id 11.
                        datas[index].DelayValue = (float)newValue;
                        datas[index].listDelay.Clear();

                        long value = (long)newValue;
                        if (value <= 255)
                        {
                            datas[index].EventId = 10;
                        }
                        else if (value <= 65535)
                        {
                            datas[index].EventId = 11;
                        }
                        else if (value <= 16777215)
                        {
                            datas[index].EventId = 12;
                        }
                        datas[index].listDelay.Add(new MacroData.DelayParam((uint)value, 0));
                        // The edit goes straight into the package and the file through ExportMacro
                        // rather than SaveMacro, and it is not recorded in the undo history.
                        DeviceBase.ObscMacroPkg[lvMacro.SelectedIndex].macroData = ObjectOperator.Clone(datas);
                        ExportMacro(DeviceBase.ObscMacroPkg[lvMacro.SelectedIndex]);
                    }
                }
            }
            else
            {
                _isIgnoreLostFucus = false;
            }
        }

        public IntPtr MouseDataArrived(MOUSE_INPUT_DATA data)
        {
            // Both raw-input callbacks forward to the parsers and return IntPtr.Zero.
            ParseMouseData(data);
            return IntPtr.Zero;
        }

        public IntPtr KeyboardDataArrived(int vk, int usageId, ushort flags)
        {
            ParseKeyboardData(vk, usageId, flags);
            return IntPtr.Zero;
        }

        private void ParseKeyboardData(int correctedVKey, int usageId, ushort flags)
        {
            // Virtual keys 0 and 255 are ignored.
            if (correctedVKey == 255 || correctedVKey == 0)
            {
                return;
            }

            // While the insert type is Keyboard and the parameter box has focus, keys are captured
            // instead of recorded. A press, meaning flag bit 0x01 is clear, fills the box with the
            // key name and prepares a press/release pair in _macroInsert for btnInsertEvent_Click.
            // Releases are dropped.
            if ((int)_insertEvent.EventType == (int)InsertEventIndex.Keyboard && tbInsertParam.IsFocused)
            {
                if ((flags & 0x01) != 0x01)
                {
                    string keyString = $"{KeysOperator.GetKeyString((byte)usageId)}";
                    tbInsertParam.Text = keyString;

                    _macroInsert.Clear();
                    MacroData keyDowndata = new MacroData(Global.theme, (int)EventIndex.Key500Down, keyString);
                    keyDowndata.Keydown = true;
                    keyDowndata.Keycode = (int)usageId;
                    _macroInsert.Add(keyDowndata);

                    MacroData keyUpdata = new MacroData(Global.theme, (int)EventIndex.Key500Up, keyString);
                    keyUpdata.Keydown = false;
                    keyUpdata.Keycode = (int)usageId;
                    _macroInsert.Add(keyUpdata);
                }
                return;
            }

            // Outside the Start state nothing is recorded.
            if ((int)Global.RecordStateIndex.Start != (int)Global.RecordState)
            {
                return;
            }

            MacroData tempItem = null;
            MacroData currentItem = null;
            bool bIsKeyDown = !((flags & 0x01) == 0x01);
            // Pressing the recording hot key stops recording by running the record button's press
            // and release handlers, which go from Start to Stop and then convert; the key itself
            // is not recorded.
            if ((_hotKeyId == usageId) && bIsKeyDown)
            {
                // 执行函数
                btnRecord_PreviewMouseLeftButtonDown(null, null);
                btnRecord_PreviewMouseLeftButtonUp(null, null);
                return;
            }

            // 加入判断 以前按键是否已经按下 如果已经按下了 则不再进行记录
            if (bIsKeyDown)
            {
                // A press is dropped while the same key is still held in the recorded rows, with
                // presses counting +1 and releases −1 for that Keycode. Example: while A is held
                // the system repeats A down; after the first A down the count is 1, so repeats are
                // ignored until A up.
                int downCount = 0;
                foreach (var item in _obscMacroDataRecord)
                {
                    if (item.Keycode == usageId)
                    {
                        if (item.Keydown)
                        {
                            downCount++;
                        }
                        else
                        {
                            downCount--;
                        }
                    }
                }

                if (downCount != 0)
                {
                    return;
                }
            }

            // A delay record goes before every key event except the first one, unless the delay
            // mode is Fixed.
            if (_obscMacroDataRecord.Count != 0 && _delayMode.Mode != DelayModeIndex.None)
            {
                if ((int)_delayMode.Mode == (int)DelayModeIndex.Realtime)// 实时
                {
                    int timeCost;
                    // Realtime: the time since _timePre is rounded down to 10 ms and stored in as
                    // few bytes as fit, high byte first. Example: 1234 ms becomes 1230 and needs
                    // two bytes: Delay11, then 4 and 206 (4 × 256 + 206 = 1230). More than
                    // 16777215 ms records no delay.
                    TimerEx.GetTimeCost(this._timePre, out timeCost, false);

                    // 对10毫秒对齐
                    if (timeCost % 10 != 0)
                    {
                        timeCost -= (timeCost % 10);
                    }

                    if (timeCost <= 255)
                    {
                        _recodingData.Add((byte)(EventIndex.Delay10));
                        _recodingData.Add((byte)(timeCost));

                        tempItem = new MacroData(Global.theme, (int)EventIndex.Delay10, $"{(double)timeCost}毫秒延时");
                        tempItem.listDelay.Add(new MacroData.DelayParam((uint)timeCost, 0));
                    }
                    else if (timeCost <= 65535)
                    {
                        _recodingData.Add((byte)(EventIndex.Delay11));
                        _recodingData.Add((byte)(timeCost >> 8));
                        _recodingData.Add((byte)(timeCost));

                        tempItem = new MacroData(Global.theme, (int)EventIndex.Delay11, $"{(double)timeCost}毫秒延时");
                        tempItem.listDelay.Add(new MacroData.DelayParam((uint)timeCost, 0));
                    }
                    else if (timeCost <= 16777215)
                    {
                        _recodingData.Add((byte)(EventIndex.Delay12));
                        _recodingData.Add((byte)(timeCost >> 16));
                        _recodingData.Add((byte)(timeCost >> 8));
                        _recodingData.Add((byte)(timeCost));

                        tempItem = new MacroData(Global.theme, (int)EventIndex.Delay12, $"{(double)timeCost}毫秒延时");
                        tempItem.listDelay.Add(new MacroData.DelayParam((uint)timeCost, 0));
                    }
                }
                else if (_delayMode.Mode == DelayModeIndex.Custom)// 自定义
                {
                    // Custom: the configured DelayValue is rounded down to 10 ms and encoded the
                    // same way.
                    long delayValue = (long)_delayMode.DelayValue;

                    // 对10毫秒对齐
                    if (delayValue % 10 != 0)
                    {
                        delayValue -= (delayValue % 10);
                    }

                    if (delayValue <= 255)
                    {
                        _recodingData.Add((byte)(EventIndex.Delay10));
                        _recodingData.Add((byte)(delayValue));

                        tempItem = new MacroData(Global.theme, (int)EventIndex.Delay10, $"{(double)delayValue}毫秒延时");
                        tempItem.listDelay.Add(new MacroData.DelayParam((uint)delayValue, 0));
                    }
                    else if (delayValue <= 65535)
                    {
                        _recodingData.Add((byte)(EventIndex.Delay11));
                        _recodingData.Add((byte)(delayValue >> 8));
                        _recodingData.Add((byte)(delayValue));

                        tempItem = new MacroData(Global.theme, (int)EventIndex.Delay11, $"{(double)delayValue}毫秒延时");
                        tempItem.listDelay.Add(new MacroData.DelayParam((uint)delayValue, 0));
                    }
                    else if (delayValue <= 16777215)
                    {
                        _recodingData.Add((byte)(EventIndex.Delay12));
                        _recodingData.Add((byte)(delayValue >> 16));
                        _recodingData.Add((byte)(delayValue >> 8));
                        _recodingData.Add((byte)(delayValue));

                        tempItem = new MacroData(Global.theme, (int)EventIndex.Delay12, $"{(double)delayValue}毫秒延时");
                        tempItem.listDelay.Add(new MacroData.DelayParam((uint)delayValue, 0));
                    }
                }
                else if (_delayMode.Mode == DelayModeIndex.Random)// 随机
                {
                    // Random: Delay13 is followed by the minimum and then the maximum, each as two
                    // bytes with the high byte first, and the row keeps both bounds in its
                    // DelayParam.
                    _recodingData.Add((byte)(EventIndex.Delay13));
                    _recodingData.Add((byte)((int)_delayMode.RandomMinValue >> 8));
                    _recodingData.Add((byte)((int)_delayMode.RandomMinValue & 0xff));
                    _recodingData.Add((byte)((int)_delayMode.RandomMaxValue >> 8));
                    _recodingData.Add((byte)((int)_delayMode.RandomMaxValue & 0xff));

                    tempItem = new MacroData(Global.theme, (int)EventIndex.Delay13, $"{_delayMode.RandomMinValue} - {_delayMode.RandomMaxValue} 毫秒随机延时");
                    tempItem.listDelay.Add(new MacroData.DelayParam((uint)_delayMode.RandomMinValue, (uint)_delayMode.RandomMaxValue));
                }
            }

            // A key event is two bytes, the press or release id followed by the usage id; the row
            // shows the key name and carries Keydown and Keycode for pairing.
            if (bIsKeyDown)
            {
                // 按下
                _recodingData.Add((byte)(EventIndex.Key500Down));
                _recodingData.Add((byte)(usageId));

                string strKeycode = $"{KeysOperator.GetKeyString((byte)usageId)}";
                currentItem = new MacroData(Global.theme, (int)EventIndex.Key500Down, strKeycode);
                currentItem.Keydown = true;
                currentItem.Keycode = usageId;
            }
            else
            {
                // 弹起
                _recodingData.Add((byte)(EventIndex.Key500Up));
                _recodingData.Add((byte)(usageId));

                string strKeycode = $"{KeysOperator.GetKeyString((byte)usageId)}";
                currentItem = new MacroData(Global.theme, (int)EventIndex.Key500Up, strKeycode);
                currentItem.Keydown = false;
                currentItem.Keycode = usageId;
            }

            // ----------------------------------------------
            // 判断是否录制达到最大值
            int count = JmDeviceBase.GetValidActionCount(_obscMacroDataRecord);
            // The limit counts the rows already in _obscMacroDataRecord, before this event's rows
            // are added. Past MAX_MACRO_ITEM, recording is stopped through the record handlers and
            // the new rows are not shown. The warning is opened from a background thread through
            // Dispatcher.Invoke, so it appears once this input handler has returned.
            if (count > MAX_MACRO_ITEM)
            {
                btnRecord_PreviewMouseLeftButtonDown(null, null);
                btnRecord_PreviewMouseLeftButtonUp(null, null);
                Thread thread = new Thread(() =>
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        MsgBoxDlg dialog = new MsgBoxDlg(LangLibrary.Language.GetText(LangKey.macro_exceed), "", (int)MsgButton.OK);
                        dialog.Topmost = true;
                        dialog.Owner = Global.MainWndHadle;
                        dialog.ShowDialog();
                    }));
                });
                thread.IsBackground = true;
                thread.Start();
                return;
            }

            // The delay row is added before the key row so the list reads in time order, and each
            // row is scrolled into view.
            if (tempItem != null)
            {
                _obscMacroDataRecord.Add(tempItem);
                lvMacroData.ScrollIntoView(tempItem);
            }

            if (currentItem != null)
            {
                currentItem.Show = true;
                _obscMacroDataRecord.Add(currentItem);
                lvMacroData.ScrollIntoView(currentItem);
            }

            // _timePre restarts at every recorded key, so the next Realtime delay measures the gap
            // since this event.
            TimerEx.GetCurrentTime(out _timePre);
        }


        private void ParseMouseData(MOUSE_INPUT_DATA data)
        {
            // Mouse capture for the insert box depends on hovering, not focus: while the Mouse
            // insert type is chosen and the pointer is over the box, button presses become the
            // parameter. Only packets without movement are considered.
            if (_insertEvent.EventType == InsertEventIndex.Mouse && tbInsertParam.IsMouseOver)
            {
                if (data.LastX == 0 && data.LastY == 0)
                {
                    // 判断是否为左中右按键
                    byte btn = 0xff;
                    // Each press flag sets the box text, the button index and its KeyState bit, 1
                    // << index; if one packet carries several presses, the last check wins. btn
                    // stays 0xff when no known press is present.
                    int keyState = 0;
                    if ((data.ButtonFlags & 0x01) != 0)
                    {
                        tbInsertParam.Text = LangLibrary.Language.GetText(LangKey.MouseL);
                        btn = 0;
                        keyState = 0x01;
                    }
                    if ((data.ButtonFlags & 0x04) != 0)
                    {
                        tbInsertParam.Text = LangLibrary.Language.GetText(LangKey.MouseR);
                        btn = 1;
                        keyState = 0x02;
                    }
                    if ((data.ButtonFlags & 0x10) != 0)
                    {
                        tbInsertParam.Text = LangLibrary.Language.GetText(LangKey.MouseM);
                        btn = 2;
                        keyState = 0x04;
                    }
                    if ((data.ButtonFlags & 0x0100) != 0)
                    {
                        tbInsertParam.Text = LangLibrary.Language.GetText(LangKey.MouseF1);// "前进";
                        btn = 4;
                        keyState = 0x10;
                    }
                    if ((data.ButtonFlags & 0x0040) != 0)
                    {
                        tbInsertParam.Text = LangLibrary.Language.GetText(LangKey.MouseF2);// "后退";
                        btn = 3;
                        keyState = 0x08;
                    }

                    // A known button yields a press/release pair for btnInsertEvent_Click; Keycode
                    // is the button index plus 0x100, and the release has KeyState 0.
                    if (btn < 5)
                    {
                        _macroInsert.Clear();
                        MacroData keyDowndata = new MacroData(Global.theme, (int)EventIndex.Mouse, $"{LangLibrary.Language.GetText(LangKey.mouse)} {LangLibrary.Language.GetText(MacroBase.MouseButtonLangKey[btn])}");
                        keyDowndata.Keydown = true;
                        keyDowndata.Keycode = (int)btn + 0x100;
                        keyDowndata.KeyState = keyState;

                        MacroData keyUpdata = new MacroData(Global.theme, (int)EventIndex.Mouse, $"{LangLibrary.Language.GetText(LangKey.mouse)} {LangLibrary.Language.GetText(MacroBase.MouseButtonLangKey[btn])}");
                        keyUpdata.Keydown = false;
                        keyUpdata.Keycode = (int)btn + 0x100;
                        keyUpdata.KeyState = 0;

                        _macroInsert.Add(keyDowndata);
                        _macroInsert.Add(keyUpdata);
                    }
                }
            }
            else
            {
                // Outside the Start state mouse input is ignored.
                if ((int)Global.RecordStateIndex.Start != (int)Global.RecordState)
                {
                    return;
                }

                int count = JmDeviceBase.GetValidActionCount(_obscMacroDataRecord);
                // At the limit recording stops. If the packet holds a left press, a background
                // thread waits 50 ms, stops only if the state is still Start, and shows the
                // warning.
                if (count > MAX_MACRO_ITEM)
                {
                    if ((data.ButtonFlags & 0x01) != 0)
                    {
                        Thread thread = new Thread(() =>
                        {
                            System.Threading.Thread.Sleep(50);
                            if (Global.RecordState == Global.RecordStateIndex.Start)
                            {
                                Dispatcher.Invoke(new Action(() =>
                                {
                                    btnRecord_PreviewMouseLeftButtonDown(null, null);
                                    btnRecord_PreviewMouseLeftButtonUp(null, null);

                                    MsgBoxDlg dialog = new MsgBoxDlg(LangLibrary.Language.GetText(LangKey.macro_exceed), "", (int)MsgButton.OK);
                                    dialog.Topmost = true;
                                    dialog.Owner = Global.MainWndHadle;
                                    dialog.ShowDialog();
                                }));
                            }
                        });
                        thread.IsBackground = true;
                        thread.Start();
                    }
                    else
                    {
                        // Without a left press the stop happens at once, and the background thread
                        // shows the warning only if the state is now Stop.
                        btnRecord_PreviewMouseLeftButtonDown(null, null);
                        btnRecord_PreviewMouseLeftButtonUp(null, null);
                        Thread thread = new Thread(() =>
                        {
                            if (Global.RecordStateIndex.Stop == Global.RecordState)
                            {
                                Dispatcher.Invoke(new Action(() =>
                                {
                                    MsgBoxDlg dialog = new MsgBoxDlg(LangLibrary.Language.GetText(LangKey.macro_exceed), "", (int)MsgButton.OK);
                                    dialog.Topmost = true;
                                    dialog.Owner = Global.MainWndHadle;
                                    dialog.ShowDialog();
                                }));
                            }
                        });
                        thread.IsBackground = true;
                        thread.Start();
                    }

                    return;
                }

                MacroData tempItem = null;
                MacroData currentItem = null;

                int x = data.LastX;
                int y = data.LastY;
                // Only packets with no movement and neither the 0x0400 nor the 0x0800 flag are
                // recorded; other packets record nothing but still reset _timePre at the end.
                if (0 == x && 0 == y
                        && (data.ButtonFlags & 0x0400) == 0
                        && (data.ButtonFlags & 0x0800) == 0
                        )      // 避免滚轮动作带来的影响
                {
                    // The first recorded mouse event only starts the clock. Later ones get a delay
                    // record first, unless the mode is Fixed, encoded as in ParseKeyboardData.
                    if (_recodingData.Count == 0) // 第一项数据
                    {
                        TimerEx.GetCurrentTime(out _timePre);
                    }
                    else
                    {
                        if ((int)_delayMode.Mode != (int)DelayModeIndex.None)
                        {
                            if (_delayMode.Mode == DelayModeIndex.Realtime)// 实时
                            {
                                int timeCost;
                                TimerEx.GetTimeCost(this._timePre, out timeCost, false);
                                // 对10毫秒对齐
                                if (timeCost % 10 != 0)
                                {
                                    timeCost -= (timeCost % 10);
                                }

                                if (timeCost <= 255)
                                {
                                    _recodingData.Add((byte)(EventIndex.Delay10));
                                    _recodingData.Add((byte)(timeCost));

                                    tempItem = new MacroData(Global.theme, (int)EventIndex.Delay10, $"{(double)timeCost} {LangLibrary.Language.GetText(LangKey.ms)} {LangLibrary.Language.GetText(LangKey.delay)}");
                                    tempItem.listDelay.Add(new MacroData.DelayParam((uint)timeCost, 0));
                                }
                                else if (timeCost <= 65535)
                                {
                                    _recodingData.Add((byte)(EventIndex.Delay11));
                                    _recodingData.Add((byte)(timeCost >> 8));
                                    _recodingData.Add((byte)(timeCost));

                                    tempItem = new MacroData(Global.theme, (int)EventIndex.Delay11, $"{(double)timeCost} {LangLibrary.Language.GetText(LangKey.ms)} {LangLibrary.Language.GetText(LangKey.delay)}");
                                    tempItem.listDelay.Add(new MacroData.DelayParam((uint)timeCost, 0));
                                }
                                else if (timeCost <= 16777215)
                                {
                                    _recodingData.Add((byte)(EventIndex.Delay12));
                                    _recodingData.Add((byte)(timeCost >> 16));
                                    _recodingData.Add((byte)(timeCost >> 8));
                                    _recodingData.Add((byte)(timeCost));

                                    tempItem = new MacroData(Global.theme, (int)EventIndex.Delay12, $"{(double)timeCost} {LangLibrary.Language.GetText(LangKey.ms)} {LangLibrary.Language.GetText(LangKey.delay)}");
                                    tempItem.listDelay.Add(new MacroData.DelayParam((uint)timeCost, 0));
                                }
                            }
                            else if (_delayMode.Mode == DelayModeIndex.Custom)// 自定义
                            {
                                int timeCost = (int)_delayMode.DelayValue;

                                // 对10毫秒对齐
                                if (timeCost % 10 != 0)
                                {
                                    timeCost -= (timeCost % 10);
                                }

                                if (timeCost <= 255)
                                {
                                    _recodingData.Add((byte)(EventIndex.Delay10));
                                    _recodingData.Add((byte)(timeCost));

                                    tempItem = new MacroData(Global.theme, (int)EventIndex.Delay10, $"{(double)timeCost} {LangLibrary.Language.GetText(LangKey.ms)} {LangLibrary.Language.GetText(LangKey.delay)}");
                                    tempItem.listDelay.Add(new MacroData.DelayParam((uint)timeCost, 0));
                                }
                                else if (timeCost <= 65535)
                                {
                                    _recodingData.Add((byte)(EventIndex.Delay11));
                                    _recodingData.Add((byte)(timeCost >> 8));
                                    _recodingData.Add((byte)(timeCost));

                                    tempItem = new MacroData(Global.theme, (int)EventIndex.Delay11, $"{(double)timeCost} {LangLibrary.Language.GetText(LangKey.ms)} {LangLibrary.Language.GetText(LangKey.delay)}");
                                    tempItem.listDelay.Add(new MacroData.DelayParam((uint)timeCost, 0));
                                }
                                else if (timeCost <= 16777215)
                                {
                                    _recodingData.Add((byte)(EventIndex.Delay12));
                                    _recodingData.Add((byte)(timeCost >> 16));
                                    _recodingData.Add((byte)(timeCost >> 8));
                                    _recodingData.Add((byte)(timeCost));

                                    tempItem = new MacroData(Global.theme, (int)EventIndex.Delay12, $"{(double)timeCost} {LangLibrary.Language.GetText(LangKey.ms)} {LangLibrary.Language.GetText(LangKey.delay)}");
                                    tempItem.listDelay.Add(new MacroData.DelayParam((uint)timeCost, 0));
                                }
                            }
                            else if (_delayMode.Mode == DelayModeIndex.Random)// 随机
                            {
                                _recodingData.Add((byte)(EventIndex.Delay13));
                                _recodingData.Add((byte)((int)_delayMode.RandomMinValue >> 8));
                                _recodingData.Add((byte)((int)_delayMode.RandomMinValue & 0xff));
                                _recodingData.Add((byte)((int)_delayMode.RandomMaxValue >> 8));
                                _recodingData.Add((byte)((int)_delayMode.RandomMaxValue & 0xff));

                                tempItem = new MacroData(Global.theme, (int)EventIndex.Delay13, $"{_delayMode.RandomMinValue} - {_delayMode.RandomMaxValue} {LangLibrary.Language.GetText(LangKey.ms)} {LangLibrary.Language.GetText(LangKey.RandomDelay)}");
                                tempItem.listDelay.Add(new MacroData.DelayParam((uint)_delayMode.RandomMinValue, (uint)_delayMode.RandomMaxValue));
                            }
                        }
                    }

                    // Each button flag sets or clears bit 1 << index in _mouseButtonState for
                    // buttons 0 to 4, and the whole mask is recorded after the Mouse id. Example:
                    // left down, then right down, then left up record the masks 0x01, 0x03 and
                    // 0x02.
                    if ((data.ButtonFlags & 0x01) != 0)
                    {
                        _recodingData.Add((byte)(EventIndex.Mouse));
                        _mouseButtonState |= 0x01;
                        _recodingData.Add((byte)_mouseButtonState);

                        byte btn = 0;
                        var btnCotent1 = MacroBase.MouseButtonLangKey[btn];
                        currentItem = new MacroData(Global.theme, (int)EventIndex.Mouse, $"{LangLibrary.Language.GetText(LangKey.mouse)} {LangLibrary.Language.GetText(btnCotent1)}");
                        currentItem.Keydown = true;
                        currentItem.Keycode = btn + 0x100;
                        currentItem.KeyState = _mouseButtonState;
                    }
                    if ((data.ButtonFlags & 0x02) != 0)
                    {
                        _recodingData.Add((byte)(EventIndex.Mouse));
                        _mouseButtonState &= ~(0x01);
                        _recodingData.Add((byte)_mouseButtonState);

                        byte btn = 0;
                        var btnCotent1 = MacroBase.MouseButtonLangKey[btn];
                        currentItem = new MacroData(Global.theme, (int)EventIndex.Mouse, $"{LangLibrary.Language.GetText(LangKey.mouse)} {LangLibrary.Language.GetText(btnCotent1)}");
                        currentItem.Keydown = false;
                        currentItem.Keycode = btn + 0x100;
                        currentItem.KeyState = _mouseButtonState;
                    }
                    if ((data.ButtonFlags & 0x04) != 0)
                    {
                        _recodingData.Add((byte)(EventIndex.Mouse));
                        _mouseButtonState |= 0x02;
                        _recodingData.Add((byte)_mouseButtonState);

                        byte btn = 1;
                        var btnCotent1 = MacroBase.MouseButtonLangKey[btn];
                        currentItem = new MacroData(Global.theme, (int)EventIndex.Mouse, $"{LangLibrary.Language.GetText(LangKey.mouse)} {LangLibrary.Language.GetText(btnCotent1)}");
                        currentItem.Keydown = true;
                        currentItem.Keycode = btn + 0x100;
                        currentItem.KeyState = _mouseButtonState;
                    }
                    if ((data.ButtonFlags & 0x08) != 0)
                    {
                        _recodingData.Add((byte)(EventIndex.Mouse));
                        _mouseButtonState &= ~(0x02);
                        _recodingData.Add((byte)(_mouseButtonState));

                        byte btn = 1;
                        var btnCotent1 = MacroBase.MouseButtonLangKey[btn];
                        currentItem = new MacroData(Global.theme, (int)EventIndex.Mouse, $"{LangLibrary.Language.GetText(LangKey.mouse)} {LangLibrary.Language.GetText(btnCotent1)}");
                        currentItem.Keydown = false;
                        currentItem.Keycode = btn + 0x100;
                        currentItem.KeyState = _mouseButtonState;
                    }
                    if ((data.ButtonFlags & 0x10) != 0)
                    {
                        _recodingData.Add((byte)(EventIndex.Mouse));
                        _mouseButtonState |= 0x04;
                        _recodingData.Add((byte)(_mouseButtonState));

                        byte btn = 2;
                        var btnCotent1 = MacroBase.MouseButtonLangKey[btn];
                        currentItem = new MacroData(Global.theme, (int)EventIndex.Mouse, $"{LangLibrary.Language.GetText(LangKey.mouse)} {LangLibrary.Language.GetText(btnCotent1)}");
                        currentItem.Keydown = true;
                        currentItem.Keycode = btn + 0x100;
                        currentItem.KeyState = _mouseButtonState;
                    }
                    if ((data.ButtonFlags & 0x20) != 0)
                    {
                        _recodingData.Add((byte)(EventIndex.Mouse));
                        _mouseButtonState &= ~(0x04);
                        _recodingData.Add((byte)(_mouseButtonState));

                        byte btn = 2;
                        var btnCotent1 = MacroBase.MouseButtonLangKey[btn];
                        currentItem = new MacroData(Global.theme, (int)EventIndex.Mouse, $"{LangLibrary.Language.GetText(LangKey.mouse)} {LangLibrary.Language.GetText(btnCotent1)}");
                        currentItem.Keydown = false;
                        currentItem.Keycode = btn + 0x100;
                        currentItem.KeyState = _mouseButtonState;
                    }
                    // Flags 0x0100 and 0x0200 belong to button 4 and flags 0x40 and 0x80 to button
                    // 3, matching the KeyState bits used when capturing for insert.
                    if ((data.ButtonFlags & 0x0100) != 0)
                    {
                        _recodingData.Add((byte)(EventIndex.Mouse));
                        _mouseButtonState |= 0x10;
                        _recodingData.Add((byte)(_mouseButtonState));

                        byte btn = 4;
                        var btnCotent1 = MacroBase.MouseButtonLangKey[btn];
                        currentItem = new MacroData(Global.theme, (int)EventIndex.Mouse, $"{LangLibrary.Language.GetText(LangKey.mouse)} {LangLibrary.Language.GetText(btnCotent1)}");
                        currentItem.Keydown = true;
                        currentItem.Keycode = btn + 0x100;
                        currentItem.KeyState = _mouseButtonState;
                    }
                    if ((data.ButtonFlags & 0x0200) != 0)
                    {
                        _recodingData.Add((byte)(EventIndex.Mouse));
                        _mouseButtonState &= ~(0x10);
                        _recodingData.Add((byte)(_mouseButtonState));

                        byte btn = 4;
                        var btnCotent1 = MacroBase.MouseButtonLangKey[btn];
                        currentItem = new MacroData(Global.theme, (int)EventIndex.Mouse, $"{LangLibrary.Language.GetText(LangKey.mouse)} {LangLibrary.Language.GetText(btnCotent1)}");
                        currentItem.Keydown = false;
                        currentItem.Keycode = btn + 0x100;
                        currentItem.KeyState = _mouseButtonState;
                    }
                    if ((data.ButtonFlags & 0x40) != 0)
                    {
                        _recodingData.Add((byte)(EventIndex.Mouse));
                        _mouseButtonState |= 0x08;
                        _recodingData.Add((byte)(_mouseButtonState));

                        byte btn = 3;
                        var btnCotent1 = MacroBase.MouseButtonLangKey[btn];
                        currentItem = new MacroData(Global.theme, (int)EventIndex.Mouse, $"{LangLibrary.Language.GetText(LangKey.mouse)} {LangLibrary.Language.GetText(btnCotent1)}");
                        currentItem.Keydown = true;
                        currentItem.Keycode = btn + 0x100;
                        currentItem.KeyState = _mouseButtonState;
                    }
                    if ((data.ButtonFlags & 0x80) != 0)
                    {
                        _recodingData.Add((byte)(EventIndex.Mouse));
                        _mouseButtonState &= ~(0x08);
                        _recodingData.Add((byte)(_mouseButtonState));

                        byte btn = 3;
                        var btnCotent1 = MacroBase.MouseButtonLangKey[btn];
                        currentItem = new MacroData(Global.theme, (int)EventIndex.Mouse, $"{LangLibrary.Language.GetText(LangKey.mouse)} {LangLibrary.Language.GetText(btnCotent1)}");
                        currentItem.Keydown = false;
                        currentItem.Keycode = btn + 0x100;
                        currentItem.KeyState = _mouseButtonState;
                    }
                }

                // As for keys, the delay row goes first and the button row second, and each is
                // scrolled into view.
                if (tempItem != null)
                {
                    _obscMacroDataRecord.Add(tempItem);
                    lvMacroData.ScrollIntoView(tempItem);
                }

                if (currentItem != null)
                {
                    currentItem.Show = true;
                    _obscMacroDataRecord.Add(currentItem);
                    lvMacroData.ScrollIntoView(currentItem);
                }

                // The clock restarts on every packet handled in the Start state, whether or not it
                // was recorded.
                TimerEx.GetCurrentTime(out _timePre);
            }
        }

        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            // Up is only enabled when lvMacroData_SelectionChanged found the move legal, so no
            // check is repeated here.
            int index = lvMacroData.SelectedIndex;
            ObservableCollection<MacroData> datas = lvMacroData.ItemsSource as ObservableCollection<MacroData>;

            // 记录当前操作
            _macroOperate.MacroRecord(datas);

            // Move, then reselect, relink because positions changed, refresh the buttons through
            // the selection handler and save; the undo snapshot was taken before the move.
            datas.Move(index, (index - 1));
            lvMacroData.SelectedIndex = index - 1;

            UpdateMacroData(lvMacroData);

            lvMacroData_SelectionChanged(lvMacroData, null);
            SaveMacro();
        }

        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            int index = lvMacroData.SelectedIndex;
            ObservableCollection<MacroData> datas = lvMacroData.ItemsSource as ObservableCollection<MacroData>;

            // 记录当前操作
            _macroOperate.MacroRecord(datas);

            // The same as btnUp_Click, one row down.
            datas.Move(index, (index + 1));
            lvMacroData.SelectedIndex = index + 1;

            UpdateMacroData(lvMacroData);

            lvMacroData_SelectionChanged(lvMacroData, null);
            SaveMacro();
        }

        private void btnInsert_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnReload_Click(object sender, RoutedEventArgs e)
        {
            // The flag keeps a per-row delay box that loses focus during this action from
            // committing its text.
            _isIgnoreLostFucus = true;

            ObservableCollection<MacroData> currentDatas = lvMacroData.ItemsSource as ObservableCollection<MacroData>;
            // _macroOperate returns the rows to show; clearing ItemsSource first makes the list
            // rebuild even when the same collection comes back.
            ObservableCollection<MacroData> resDatas = _macroOperate.Reload(currentDatas);

            lvMacroData.ItemsSource = null;
            lvMacroData.ItemsSource = resDatas;

            SaveMacro();
        }

        private void btnUndo_Click(object sender, RoutedEventArgs e)
        {
            _isIgnoreLostFucus = true;

            ObservableCollection<MacroData> currentDatas = lvMacroData.ItemsSource as ObservableCollection<MacroData>;
            // Undo swaps in the rows returned by _macroOperate and saves them, in the same way as
            // reload.
            ObservableCollection<MacroData> resDatas = _macroOperate.Undo(currentDatas);

            lvMacroData.ItemsSource = null;
            lvMacroData.ItemsSource = resDatas;

            SaveMacro();
        }

        private void btnRedo_Click(object sender, RoutedEventArgs e)
        {
            _isIgnoreLostFucus = true;

            ObservableCollection<MacroData> currentDatas = lvMacroData.ItemsSource as ObservableCollection<MacroData>;
            // Redo swaps in the rows returned by _macroOperate and saves them, in the same way as
            // reload.
            ObservableCollection<MacroData> resDatas = _macroOperate.Redo(currentDatas);

            lvMacroData.ItemsSource = null;
            lvMacroData.ItemsSource = resDatas;

            SaveMacro();
        }

        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            _isIgnoreLostFucus = true;

            // Copy inserts a duplicate of the selected row right after it, as insertMode 1 through
            // InsertMacroItem.
            int index = lvMacroData.SelectedIndex;
            if (index == -1)
            {
                return;
            }

            ObservableCollection<MacroData> datas = lvMacroData.ItemsSource as ObservableCollection<MacroData>;

            // 记录当前操作
            _macroOperate.MacroRecord(datas);

            _macroInsert.Clear();
            MacroData currentItem = datas[index];

            // A mouse row's button index is its Keycode minus 0x100. Indexes below 5 get a fresh
            // press/release pair with KeyState 1 << index, so copying either half of a click
            // inserts a whole click. Index 5 gets a single MouseWheel row with the same name and
            // Keydown.
            if ((int)EventIndex.Mouse == currentItem.EventId)
            {
                byte keyCode = (byte)(currentItem.Keycode - 0x100);
                if (keyCode < 5)
                {
                    MacroData keyDowndata = new MacroData(Global.theme, (int)EventIndex.Mouse, $"{LangLibrary.Language.GetText(LangKey.mouse)} {LangLibrary.Language.GetText(MacroBase.MouseButtonLangKey[keyCode])}");
                    keyDowndata.Keydown = true;
                    keyDowndata.Keycode = keyCode + 0x100;
                    keyDowndata.KeyState = (1 << keyCode);

                    MacroData keyUpdata = new MacroData(Global.theme, (int)EventIndex.Mouse, $"{LangLibrary.Language.GetText(LangKey.mouse)} {LangLibrary.Language.GetText(MacroBase.MouseButtonLangKey[keyCode])}");
                    keyUpdata.Keydown = false;
                    keyUpdata.Keycode = keyCode + 0x100;
                    keyUpdata.KeyState = 0;

                    _macroInsert.Add(keyDowndata);
                    _macroInsert.Add(keyUpdata);
                }
                else if (keyCode < 6)
                {
                    MacroData InsertItem = new MacroData(Global.theme, (int)EventIndex.MouseWheel, currentItem.Name);
                    InsertItem.Keydown = currentItem.Keydown;
                    InsertItem.Keycode = keyCode + 0x100;
                    _macroInsert.Add(InsertItem);
                }
            }
            else if ((int)EventIndex.Key500Down == currentItem.EventId || (int)EventIndex.Key500Up == currentItem.EventId)
            {
                int keyCode = currentItem.Keycode;

                string strKeycode = $"{KeysOperator.GetKeyString((byte)keyCode)}";
                MacroData keyDowndata = new MacroData(Global.theme, (int)EventIndex.Key500Down, strKeycode);
                keyDowndata.Keydown = true;
                keyDowndata.Keycode = keyCode;

                MacroData keyUpdata = new MacroData(Global.theme, (int)EventIndex.Key500Up, strKeycode);
                keyUpdata.Keydown = false;
                keyUpdata.Keycode = keyCode;

                _macroInsert.Add(keyDowndata);
                _macroInsert.Add(keyUpdata);
            }
            else
            {
                // Any other row, such as a delay, is inserted as a single ObjectOperator.Clone of
                // itself.
                _macroInsert.Add(ObjectOperator.Clone(currentItem));
            }
            InsertMacroItem(lvMacroData, 1, _macroInsert);
            SaveMacro();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            _isIgnoreLostFucus = true;

            // 判断是否有已选中项
            int index = lvMacroData.SelectedIndex;
            if (index == -1)
            {
                return;
            }

            ObservableCollection<MacroData> datas = lvMacroData.ItemsSource as ObservableCollection<MacroData>;

            // 记录当前操作
            _macroOperate.MacroRecord(datas);

            // 按键操作
            int linkid = datas[index].LinkId;
            int dif = 1;
            // A linked row is deleted together with its partner, and dif records how many rows
            // were removed.
            if (-1 != linkid)
            {
                MacroData keyDown = datas[index];
                MacroData keyUp = datas[linkid];

                datas.Remove(keyDown);
                datas.Remove(keyUp);
                dif = 2;
            }
            else
            {
                datas.Remove(datas[index]);
            }

            UpdateMacroData(lvMacroData);

            // The same index stays selected if a row is still there; otherwise the row dif places
            // before the new end is chosen, or nothing. Example: deleting the unlinked last of
            // five rows selects index 3; deleting the only pair leaves an empty list and selects
            // -1.
            int select = 0;
            if (index < datas.Count)
            {
                select = index;
            }
            else
            {
                select = ((datas.Count - dif) < 0) ? -1 : (datas.Count - dif);
            }
            lvMacroData.SelectedIndex = select;

            SaveMacro();
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            _isIgnoreLostFucus = true;

            if (lvMacro.SelectedIndex == -1)
            {
                btnClear.IsEnabled = false;
                return;
            }

            MacroInfo info = lvMacro.SelectedItem as MacroInfo;

            // Clearing asks for confirmation with the macro's name, and the rows are recorded in
            // the undo history before they are cleared.
            MsgBoxDlg dialog = new MsgBoxDlg(string.Format("{0}", LangLibrary.Language.GetText(LangKey.delete_real_mini)), info.Name, (int)MsgButton.YesNo);
            dialog.ShowInTaskbar = false;
            dialog.Owner = this._mainWindow;
            if (dialog.ShowDialog() == true)
            {
                ObservableCollection<MacroData> datas = lvMacroData.ItemsSource as ObservableCollection<MacroData>;

                // 记录当前操作
                _macroOperate.MacroRecord(datas);

                datas.Clear();
                UpdateMacroData(lvMacroData);

                int index = -1;
                lvMacroData.SelectedIndex = index;

                SaveMacro();
                btnClear.IsEnabled = false;
            }
        }

        private void chkbDelayDefalut_Checked(object sender, RoutedEventArgs e)
        {
            // Choosing the fixed-delay option puts the caret in its box with the text selected, so
            // typing replaces it.
            tbDelay.Focus();
            tbDelay.SelectAll();
        }

        private void chkbInsertEvent_Checked(object sender, RoutedEventArgs e)
        {
            // Delay mode resets the parameter to 10 ms, while keyboard and mouse modes empty it
            // and switch to the capture style for keys or buttons. The focus is taken on every
            // call except the first one, from InitParameters.
            if (_insertEvent.EventType == InsertEventIndex.Delay)    // 延时0, 只允许输入数字，不进行快捷键转换
            {
                tbInsertParam.Visibility = Visibility.Visible;
                if (!_isFirstLoadPage)
                {
                    tbInsertParam.Focus();
                }
                _isFirstLoadPage = false;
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
                _isFirstLoadPage = false;
                tbInsertParam.SelectAll();
                // Emptying the text also disables Insert through tbInsertParam_TextChanged until
                // something is captured.
                tbInsertParam.Text = "";

                if (_insertEvent.EventType == InsertEventIndex.Mouse)
                {
                    tbInsertParam.Style = (Style)this.FindResource("ButtonCaptureTextBoxStyle");
                }
                else
                {
                    tbInsertParam.Style = (Style)this.FindResource("KeyCaptureTextBoxStyle");
                }
            }
        }

        private void tbInsertParam_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            // Capture modes make the box read-only, so its text comes only from the parsers, and
            // block hot keys until tbInsertParam_LostFocus releases them; Delay mode allows
            // typing.
            switch (_insertEvent.EventType)
            {
                case InsertEventIndex.Keyboard:
                    textBox.IsReadOnly = true;
                    DataSource.BlockHotKeys(MainWindow.Handle, true);
                    break;
                case InsertEventIndex.Mouse:
                    textBox.IsReadOnly = true;
                    DataSource.BlockHotKeys(MainWindow.Handle, true);
                    break;
                case InsertEventIndex.Delay:
                    textBox.IsReadOnly = false;
                    break;
            }
        }

        private void tbInsertParam_LostFocus(object sender, RoutedEventArgs e)
        {
            DataSource.BlockHotKeys(MainWindow.Handle, false);
        }

        private void tbInsertParam_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (_insertEvent.EventType != InsertEventIndex.Cursor)
            {
                // Insert needs text, a selected macro and, for a delay, a non-zero value, and it
                // follows the record button, which is disabled at the action limit; typing in
                // Delay mode is held to five digits by tbInsertParam_PreviewTextInput.
                bool enableBtnInsert = textBox.Text.Length != 0 && !(lvMacro.SelectedIndex < 0);

                if (enableBtnInsert && _insertEvent.EventType == InsertEventIndex.Delay)
                {
                    int insertValue;
                    enableBtnInsert = int.TryParse(textBox.Text, out insertValue) && insertValue != 0;
                }
                btnInsertEvent.IsEnabled = enableBtnInsert && btnRecord.IsEnabled;
            }
        }

        private void tbDelay_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            string selectText = e.Text;
            string allText = textBox.Text;

            // Enter commits the fixed-delay box: text of up to five digits is kept and clamped to
            // MAX_DELAY_TIME, while empty or other text becomes 10. The focus then moves to the
            // check box.
            if (selectText == "\r")
            {
                if (allText != "" && Regex.IsMatch(allText, @"^[0-9]{0,5}$"))
                {
                    double number = double.Parse(allText);
                    if (Math.Round(number) < 0)
                    {
                        textBox.Text = "10";
                    }
                    if (Math.Round(number) > MAX_DELAY_TIME)
                    {
                        textBox.Text = $"{MAX_DELAY_TIME}";
                    }
                }
                else
                {
                    textBox.Text = "10";
                }
                chkbDelayDefalut.Focus();
                return;
            }

            // A digit is accepted only if the text, after the selection is replaced by it, still
            // has at most five digits. Example: "9999" plus 9 gives "99999" and is accepted, but a
            // sixth digit is refused. Anything that is not a single digit is refused.
            if (Regex.IsMatch(selectText, @"^[0-9]$"))
            {
                e.Handled = !Regex.IsMatch(allText.Remove(textBox.SelectionStart, textBox.SelectionLength).Insert(textBox.SelectionStart, selectText), @"^[0-9]{0,5}$");
            }
            else
            {
                e.Handled = true;
            }
        }

        private void tbInsertParam_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            string selectText = e.Text;
            string allText = textBox.Text;
            // Enter is handled only in Delay mode, with the same commit rules as the fixed-delay
            // box; in the capture modes it is passed on.
            if (selectText == "\r")
            {
                if (_insertEvent.EventType == InsertEventIndex.Delay)
                {
                    if (allText != "" && Regex.IsMatch(allText, @"^[0-9]{0,5}$"))
                    {
                        double number = Math.Round(double.Parse(allText));
                        if (number < 0)
                        {
                            textBox.Text = "10";
                        }
                        if (number > MAX_DELAY_TIME)
                        {
                            textBox.Text = MAX_DELAY_TIME.ToString();
                        }
                    }
                    else
                    {
                        textBox.Text = "10";
                    }
                    chkbInsertDelay.Focus();
                    return;
                }
            }
            else
            {
                // Typed characters follow the same five-digit rule in every mode; in the capture
                // modes the box is read-only anyway.
                if (Regex.IsMatch(selectText, @"^[0-9]$"))
                {
                    e.Handled = !Regex.IsMatch(allText.Remove(textBox.SelectionStart, textBox.SelectionLength).Insert(textBox.SelectionStart, selectText), @"^[0-9]{0,5}$");
                }
                else
                {
                    e.Handled = true;
                }
            }
        }
    }
}
