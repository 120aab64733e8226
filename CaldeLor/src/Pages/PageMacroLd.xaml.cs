/*
 * Runs the macro editor page, which has three panels: the saved macros on the left, the selected
 * macro's steps in the middle, and the recording and insert controls on the right. Recording moves
 * through three states, Stop, Ready and Start, held in Global.RecordState and driven by the record
 * button, the recording hotkey and the step limit. While it runs, raw keyboard and mouse reports
 * from MainWindow are stored twice: as encoded bytes in _recodingData and as MacroData rows in
 * _obscMacroDataRecord. When recording stops, the byte stream is filtered for unpaired presses,
 * parsed back into rows and appended after the steps that were already there. Every edit records
 * an undo snapshot, then renumbers and relinks rows with UpdateMacroData, then persists through
 * SaveMacro, while DeviceBase.ObscMacroInfo and DeviceBase.ObscMacroPkg stay index-aligned.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Media;
using UiLibrary;
using ToolLibrary;
using LangLibrary;
using CaldeLor.Dialogs;
using BelteTor;
using System.Threading;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageMacroLd.xaml 的交互逻辑
    /// </summary>
    public partial class PageMacroLd : PageMacro
    {
        /// <summary>
        /// The order of steps matters. InitializeComponent creates the named controls that
        /// InitParameters and InitPage bind to, and InitParam receives the window and device before
        /// those steps run. Only the macro list selection and the record button are wired here for
        /// the page's whole life. Every other handler is attached in Loaded and detached in
        /// Unloaded, so a page that is off screen does not react to the static input, language and
        /// theme events.
        /// </summary>
        public PageMacroLd(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            InitParam(mainWindow, device);
            InitParameters();
            InitPage();

            this.Loaded += PageMacro_Loaded;
            this.Unloaded += PageMacro_Unloaded;
            lvMacro.SelectionChanged += lvMacro_SelectionChanged;
            btnRecord.PreviewMouseLeftButtonDown += btnRecord_PreviewMouseLeftButtonDown;
            btnRecord.PreviewMouseLeftButtonUp += btnRecord_PreviewMouseLeftButtonUp;
        }
        
        /// <summary>
        /// Limits valid actions per macro, as counted by JmDeviceBase.GetValidActionCount. Record
        /// and insert stay enabled only while the count is below 70. During recording, the stop is
        /// triggered as soon as the count exceeds 70.
        /// </summary>
        protected override int MAX_MACRO_ITEM //录制操作上限
        {
            get
            {
                return 70;
            }
        }
        /// <summary>
        /// Largest delay in milliseconds accepted by the Enter handlers of the delay boxes. It
        /// equals the largest value the five-digit input filters can produce, so clamping to it
        /// only applies to text that got in some other way.
        /// </summary>
        protected override int MAX_DELAY_TIME //延时最大值
        {
            get
            {
                return 99999;
            }
        }

        /// <summary>
        /// Applies the current language and theme first, so labels and brushes are right before any
        /// event can fire. It then subscribes to control, static ControlEventSetter, MainWindow
        /// input and Global change events. Each subscription here has a matching removal in
        /// PageMacro_Unloaded.
        /// </summary>
        private void PageMacro_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageChanged();
            ThemeChanged();

            this.MouseDown += PageMacro_MouseDown;
            lvMacroData.DragOver += lvMacroData_DragOver;
            lvMacroData.Drop += lvMacroData_Drop;
            lvMacroData.SelectionChanged += lvMacroData_SelectionChanged;
            ControlEventSetter.buttonClick += btnMore_Click;
            ControlEventSetter.previewRightButtonUpClick += MacroItem_PreviewMouseRightButtonUp;
            ControlEventSetter.tbGetFocus += tbDelay_GetFocus;
            ControlEventSetter.tbPreviewTextInput += tbDelay_TextInput;
            ControlEventSetter.tbLostFocus += tbDelay_LostFocus;
            ControlEventSetter.macroVisbleChanged += macroVisible_CheckedChanged;
            chkbMouse.Checked += chkbInsertEvent_Checked;
            chkbKeyboard.Checked += chkbInsertEvent_Checked;
            chkbInsertDelay.Checked += chkbInsertEvent_Checked;
            chkbDelayDefalut.Checked += chkbDelayDefalut_Checked;

            MainWindow.MouseDataArrived += MouseDataArrived;
            MainWindow.KbdDataArrived += KeyboardDataArrived;
            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;

            // The shared macro binding count is reset before every device re-checks its macro
            // functions, so the count is rebuilt from scratch rather than added to the previous
            // total.
            DeviceBase.ClearMacroBindingCount();
            foreach (DeviceBase dev in Global.AllDevices)
            {
                dev.CheckMacroFunction();
            }
        }

        /// <summary>
        /// Mirrors PageMacro_Loaded one for one. A static event holds a reference to its handler,
        /// so a handler added in Loaded and left out here would keep this page receiving input and
        /// change events after it leaves the screen. Devices re-check macro functions again,
        /// because macros may have been deleted or emptied while the page was open.
        /// </summary>
        private void PageMacro_Unloaded(object sender, RoutedEventArgs e)
        {
            this.MouseDown -= PageMacro_MouseDown;
            lvMacroData.DragOver -= lvMacroData_DragOver;
            lvMacroData.Drop -= lvMacroData_Drop;
            lvMacroData.SelectionChanged -= lvMacroData_SelectionChanged;
            ControlEventSetter.buttonClick -= btnMore_Click;
            ControlEventSetter.previewRightButtonUpClick -= MacroItem_PreviewMouseRightButtonUp;
            ControlEventSetter.tbGetFocus -= tbDelay_GetFocus;
            ControlEventSetter.tbPreviewTextInput -= tbDelay_TextInput;
            ControlEventSetter.tbLostFocus -= tbDelay_LostFocus;
            ControlEventSetter.macroVisbleChanged -= macroVisible_CheckedChanged;
            chkbMouse.Checked -= chkbInsertEvent_Checked;
            chkbKeyboard.Checked -= chkbInsertEvent_Checked;
            chkbInsertDelay.Checked -= chkbInsertEvent_Checked;
            chkbDelayDefalut.Checked -= chkbDelayDefalut_Checked;

            MainWindow.MouseDataArrived -= MouseDataArrived;
            MainWindow.KbdDataArrived -= KeyboardDataArrived;
            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;
            foreach (DeviceBase dev in Global.AllDevices)
            {
                dev.CheckMacroFunction();
            }
        }

        /// <summary>
        /// Clicking anywhere on the page while one of the two delay boxes has focus commits the
        /// box. Empty text becomes the default 10, and focus moves to the matching checkbox, which
        /// raises the box's LostFocus handling.
        /// </summary>
        private void PageMacro_MouseDown(object sender, MouseButtonEventArgs e)
        {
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

        /// <summary>
        /// The press half of the record button's state cycle. Stop moves to Ready, and Start moves
        /// back to Stop after filtering the recorded bytes. The hotkey and limit paths call this
        /// with null arguments, always followed by the release handler, to act out a full click.
        /// </summary>
        public override void btnRecord_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            switch (Global.RecordState)
            {
                case Global.RecordStateIndex.Stop:
                    {
                        Global.RecordState = Global.RecordStateIndex.Ready;
                    }
                    break;
                case Global.RecordStateIndex.Ready:
                    break;
                case Global.RecordStateIndex.Start:
                    {
                        Global.RecordState = Global.RecordStateIndex.Stop;
                        // Filtering happens here on press, before the release handler rebuilds
                        // rows from _recodingData. It also empties _obscMacroDataRecord, which
                        // during recording is the collection shown in lvMacroData.
                        VerifyMacroKeyData();
                    }
                    break;
            }
        }

        /// <summary>
        /// The release half of the state cycle. In Stop it turns the filtered bytes into rows and
        /// saves them. In Ready it prepares the lists, masks the window, optionally counts down,
        /// and then enters Start. It does nothing in Start.
        /// </summary>
        public override void btnRecord_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            switch (Global.RecordState)
            {
                case Global.RecordStateIndex.Stop:
                    {
                        DataSource.BlockHotKeys(MainWindow.Handle, false);
                        btnRecord.Visibility = Visibility.Visible; //录制按钮
                        _mainWindow.gdMask.Visibility = Visibility.Hidden; //遮罩

                        // When no bytes survived filtering, nothing is rebuilt: the shown
                        // collection, which verification emptied, gets back the steps that existed
                        // before recording, and the other working collections are cleared.
                        if (_recodingData.Count > 0)
                        {
                            _obscMacroDataRecord.Clear();
                            _dictLink.Clear();
                            _dictKeycode.Clear();
                            _preMouseButtonState = 0;
                            // The surviving bytes are copied into a MacroBase buffer sized to fit,
                            // then parsed into events. This way the rows match what the device
                            // byte format actually holds, not the rows that were shown live during
                            // recording.
                            int maxByteLength = _recodingData.Count;
                            MacroBase macroBase = new MacroBase(0, (uint)maxByteLength);
                            for (int i = 0; i < maxByteLength; ++i)
                            {
                                macroBase.Data[i] = _recodingData[i];
                            }
                            macroBase.parse_macro_data();
                            int imacroLd = 0;
                            // Each event is converted with the next event's id as a lookahead. A
                            // null result produces no row and does not advance imacroLd, so
                            // imacroLd always equals the number of rows added. _dictLink collects
                            // press/release pairs by their index among the new rows only.
                            for (int i = 0; i < macroBase.EventList.Count; ++i)
                            {
                                int nextEventId = 0;
                                if (i + 1 < macroBase.EventList.Count)
                                {
                                    nextEventId = macroBase.EventList[i + 1].evt_id;
                                }

                                MacroData md = MacroBase.MacroItem2MacroData(macroBase.EventList[i], nextEventId, _obscMacroDataRecord, imacroLd, ref _preMouseButtonState, ref _dictLink, ref _dictKeycode, Global.theme);
                                if (md != null)
                                {
                                    _obscMacroDataRecord.Add(md);
                                    ++imacroLd;
                                }
                            }

                            // The new rows will sit after the pre-recording rows, so both ends of
                            // every link are shifted by that count. For example, with 5 existing
                            // rows, a pair found at new indexes 0 and 2 gets LinkIds 7 and 5.
                            int count = _macroDatasBackup.Count;
                            foreach (var pair in _dictLink)
                            {
                                _obscMacroDataRecord[pair.Key].LinkId = pair.Value + count;
                                _obscMacroDataRecord[pair.Value].LinkId = pair.Key + count;
                            }
                            {
                                // With no macro selected, CreateMacro appends and selects a new
                                // empty macro before the rows are stored under
                                // lvMacro.SelectedIndex. Otherwise the old rows in the backup are
                                // followed by the new ones, and all are renumbered so that ID
                                // equals position.
                                if (lvMacro.SelectedIndex == -1)
                                {
                                    ObservableCollection<MacroInfo> macroInfo = lvMacro.ItemsSource as ObservableCollection<MacroInfo>;
                                    CreateMacro(macroInfo);
                                }
                                else
                                {
                                    _macroDatasBackup.AddRange(_obscMacroDataRecord);
                                    _obscMacroDataRecord.Clear();

                                    int i = 0;
                                    foreach (MacroData item in _macroDatasBackup)
                                    {
                                        item.ID = i;
                                        _obscMacroDataRecord.Add(item);
                                        ++i;
                                    }
                                }
                            }
                            // The package and the list each receive their own Clone, so clearing
                            // _obscMacroDataRecord right after does not empty the display.
                            // SaveMacro later reads the rows from lvMacroData.ItemsSource, not
                            // from the cleared fields.
                            DeviceBase.ObscMacroPkg[lvMacro.SelectedIndex].macroData = _obscMacroDataRecord.Clone();
                            lvMacroData.ItemsSource = _obscMacroDataRecord.Clone();
                            SaveMacro();
                            _obscMacroDataRecord.Clear();
                            _selectedDatas.Clear();
                            _macroDatasBackup.Clear();
                            _macroInsert.Clear();
                        }
                        else
                        {
                            _selectedDatas.Clear();
                            _obscMacroDataRecord.Clear();
                            foreach (MacroData item in _macroDatasBackup)
                            {
                                _obscMacroDataRecord.Add(item);
                            }
                            _macroDatasBackup.Clear();
                            _macroInsert.Clear();
                        }
                        DataSource.SetMouseFileter(false);
                    }
                    break;
                case Global.RecordStateIndex.Ready:
                    {
                        // Ready starts each run with an empty byte buffer and all mouse buttons
                        // marked released. _mouseButtonState is the bitmask that mouse events are
                        // encoded from.
                        _recodingData.Clear();
                        _mouseButtonState = 0x00;

                        // If the list is empty, the live recording collection becomes the list's
                        // source. If it is not, the live collection is the list's existing
                        // collection, so new rows are appended after the old ones on screen, and a
                        // reference snapshot of the old rows is kept in _macroDatasBackup for the
                        // merge on stop.
                        int itemCount = lvMacroData.Items.Count; //统计列表已有动作
                        if (itemCount == 0)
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

                        DataSource.BlockHotKeys(MainWindow.Handle, true);
                        //遮罩层
                        if (_mainWindow != null)
                        {
                            _mainWindow.gdMask.Visibility = Visibility.Visible;

                            // The page's record button is hidden and a copy on the main window is
                            // moved onto the same spot. The copy sits above the mask and stays
                            // clickable. TransformToAncestor gives the page button's top-left
                            // corner in main window coordinates.
                            Point pos = btnRecord.TransformToAncestor(_mainWindow).Transform(new Point(0, 0));
                            _mainWindow.btnRecord.Margin = new Thickness(pos.X, pos.Y, 0, 0);
                            btnRecord.Visibility = Visibility.Hidden;
                            _mainWindow.Focus();
                            if (Global.theme.Mode == ThemeColorIndex.Dark)
                            {
                                _mainWindow.btnRecord.Background = new SolidColorBrush(Color.FromRgb(0x43, 0x43, 0x43));
                                _mainWindow.btnRecord.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                            }
                            else
                            {
                                _mainWindow.btnRecord.Background = new SolidColorBrush(Color.FromRgb(0xD0, 0xD0, 0xD0));
                                _mainWindow.btnRecord.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                            }
                        }

                        //3s倒计时
                        if (_delayMode.Mode == DelayModeIndex.Realtime)
                        {
                            // Only Realtime mode shows the three-second countdown. ShowDialog
                            // blocks until it closes, and _hotKeyId is passed to it. The mask
                            // background is then reset for the theme whichever mode was used.
                            _mainWindow.bdMask.Background = new SolidColorBrush(Color.FromArgb(0x80, 0x00, 0x00, 0x00));
                            CountdownDlg countdownDlg = new CountdownDlg(3, _hotKeyId)
                            {
                                ShowInTaskbar = false, //不显示在任务栏
                                Owner = _mainWindow //继承父窗口
                            };
                            countdownDlg.ShowDialog();
                        }
            
                        _mainWindow.bdMask.Background = Global.theme.Mode == ThemeColorIndex.Dark ? new SolidColorBrush(Color.FromArgb(0x00, 0x00, 0x00, 0x00)) : new SolidColorBrush(Color.FromArgb(0x30, 0xFF, 0xFF, 0xFF));
                        // Start is set last, so keyboard and mouse reports that arrive during
                        // masking and the countdown are not recorded.
                        Global.RecordState = Global.RecordStateIndex.Start;
                    }
                    break;
                case Global.RecordStateIndex.Start:
                    break;
            }
        }

        /// <summary>
        /// Sets the timing baseline, binds the delay and insert-type controls to _delayMode and
        /// _insertEvent, and defaults to Realtime delays and keyboard insertion. _isFirstLoadPage
        /// is set before the direct call to chkbInsertEvent_Checked so that this first call does
        /// not take focus.
        /// </summary>
        private void InitParameters()
        {
            TimerEx.GetCurrentTime(out _timePre);

            _delayMode.Mode = DelayModeIndex.Realtime;
            chkbDelay.DataContext = _delayMode;
            chkbDelayDefalut.DataContext = _delayMode;
            tbDelay.DataContext = _delayMode;

            _insertEvent.EventType = InsertEventIndex.Keyboard;
            chkbMouse.DataContext = _insertEvent;
            chkbKeyboard.DataContext = _insertEvent;
            chkbInsertDelay.DataContext = _insertEvent;

            btnInsertEvent.IsEnabled = false;
            _isFirstLoadPage = true;
            chkbInsertEvent_Checked(null, null);
            // The recording hotkey is compared with the usage id of each keyboard report during
            // recording. An ini value that is not an integer makes int.Parse throw here, while the
            // page is being built.
            _hotKeyId = int.Parse(Global.Ini.GetValue("System", "RecordingKey", "41")); //按下K键开始/停止录制宏操作
        }

        /// <summary>
        /// Binds toolbar buttons to this page or to _macroOperate, creates the drag manager for the
        /// step list and shows the shared macro list. Clear starts disabled until a non-empty macro
        /// is selected.
        /// </summary>
        private void InitPage()
        {
            btnCopy.DataContext = this;
            btnDelete.DataContext = this;
            btnClear.DataContext = this;
            btnClear.IsEnabled = false;
            btnClear.Visibility = Visibility.Visible;
            btnReload.DataContext = _macroOperate;
            btnUndo.DataContext = _macroOperate;
            btnRedo.DataContext = _macroOperate;
            _dragMgr = new ListViewDragDropManager<MacroData>(lvMacroData);
            lvMacroData.DataContext = this;
            // lvMacro shows DeviceBase.ObscMacroInfo directly. Position i in it always describes
            // package i in DeviceBase.ObscMacroPkg, and the add, delete and import code keeps the
            // two collections in step.
            lvMacro.ItemsSource = DeviceBase.ObscMacroInfo;

            SetMacroNameFuntionButtonState();
            SetMacroDataFuntionButtonState();
        }

        /// <summary>
        /// Rebuilds all language-dependent text. The insert position choices are head then tail, so
        /// SelectedIndex 0 and 1 are exactly the insertMode values that InsertMacroItem expects.
        /// </summary>
        private void LanguageChanged()
        {
            chkbDelayDefalut.Content = String.Format("{0} ({1})", LangLibrary.Language.GetText(LangKey.延时), LangLibrary.Language.GetText(LangKey.Ms));
            chkbInsertDelay.Content = String.Format("{0} ({1})", LangLibrary.Language.GetText(LangKey.延迟), LangLibrary.Language.GetText(LangKey.Ms));

            string[] strs = new string[] {
                LangLibrary.Language.GetText(LangKey.首),
                LangLibrary.Language.GetText(LangKey.尾),
            };
            cmbbInsertPos.ItemsSource = strs;
            cmbbInsertPos.SelectedIndex = 0;

            // Clearing the macro selection also makes lvMacro_SelectionChanged unbind the step
            // list. After a language switch, no macro is selected until the user picks one again.
            lvMacro.SelectedIndex = -1;
            foreach (var item in DeviceBase.ObscMacroInfo)
            {
                item.BindingKey = LangLibrary.Language.GetText(LangKey.绑定按键);
                item.ItemKey = LangLibrary.Language.GetText(LangKey.项目数);
            }

            // Two languages get a smaller list title font, and one of them a wider record button.
            // All others use width 130 and font size 14.
            if (LangLibrary.Language.LangId == LanguageIndex.India)
            {
                lbMacList.FontSize = 12;
                btnRecord.Width = 180;
            }
            else if (LangLibrary.Language.LangId == LanguageIndex.Vietnamese)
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
        /// Swaps the panel, list and text box brushes between the dark and light palettes, and
        /// points each toolbar button's Tag at the matching icon path. The record button uses the
        /// same icon in both modes.
        /// </summary>
        private void ThemeChanged()
        {
            if (Global.theme.Mode == ThemeColorIndex.Dark)
            {

                bdMacroList.Background = bdMacroItemList.Background = bdMacroParam.Background = lvMacro.Background = lvMacroData.Background = new SolidColorBrush(Color.FromRgb(0x2B, 0x2B, 0x2B));
                cmbbInsertPos.Background = new SolidColorBrush(Color.FromRgb(0x31, 0x31, 0x31));
                cmbbInsertPos.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                lvMacro.Foreground = lvMacroData.Foreground = tbDelay.Foreground = tbInsertParam.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                tbDelay.Background = tbInsertParam.Background = new SolidColorBrush(Color.FromRgb(0x2B, 0x2B, 0x2B));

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
                bdMacroList.Background = bdMacroItemList.Background = bdMacroParam.Background = lvMacro.Background = lvMacroData.Background = new SolidColorBrush(Color.FromRgb(0xE0, 0xE0, 0xE0));
                cmbbInsertPos.Background = new SolidColorBrush(Global.COLOR_WHITE);
                cmbbInsertPos.Foreground = new SolidColorBrush(Color.FromRgb(0x31, 0x31, 0x31));
                lvMacro.Foreground = lvMacroData.Foreground = tbDelay.Foreground = tbInsertParam.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                tbDelay.Background = tbInsertParam.Background = new SolidColorBrush(Global.COLOR_WHITE);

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
            // Existing step rows are re-themed in place. Show is assigned its own value so the
            // row's display state is raised again after SetTheme.
            ObservableCollection<MacroData> macroDatas = lvMacroData.ItemsSource as ObservableCollection<MacroData>;
            if (macroDatas != null)
            {
                foreach (var item in macroDatas)
                {
                    item.SetTheme(Global.theme);
                    item.Show = item.Show; //刷新显示状态
                }
            }
        }

        /// <summary>
        /// Walks the recorded bytes event by event, then keeps only events that complete a
        /// press/release pair. It rewrites _recodingData with the kept bytes and clears
        /// _obscMacroDataRecord. It returns how many entries were kept.
        /// </summary>
        private int VerifyMacroKeyData()
        {
            List<MacroDataCheck> macroDatasCheck = new List<MacroDataCheck>();
            byte[] data = _recodingData.ToArray();
            int cnt = _recodingData.Count;
            int i = 0;
            int evt_id = 0;
            // evt_id is used as the byte length of the event at position i, and the loop advances
            // by it. A terminator or an unknown byte sets i to cnt with a length of 0, which ends
            // the walk.
            while (i < cnt)
            {
                evt_id = 0;
                // The lengths match the encoders in this page. A key or mouse event is 2 bytes.
                // Delays are 2, 3 or 4 bytes. A random delay is 5 bytes, with two big-endian
                // 16-bit values. For example, a 300 ms delay is stored as the u16 opcode followed
                // by 0x01 and 0x2C.
                switch (_recodingData[i])
                {
                    case (byte)EventIndex.Mouse_Down:
                        evt_id = 2;
                        macroDatasCheck.Add(new MacroDataCheck(i, evt_id, data));
                        break;
                    case 0x03:
                        evt_id = 5;
                        macroDatasCheck.Add(new MacroDataCheck(i, evt_id, data));
                        break;
                    case (byte)EventIndex.Delay_ms_u8:
                        evt_id = 2;
                        macroDatasCheck.Add(new MacroDataCheck(i, evt_id, data));
                        break;
                    case (byte)EventIndex.Delay_ms_u16:
                        evt_id = 3;
                        macroDatasCheck.Add(new MacroDataCheck(i, evt_id, data));
                        break;
                    case (byte)EventIndex.Delay_ms_u24:
                        evt_id = 4;
                        macroDatasCheck.Add(new MacroDataCheck(i, evt_id, data));
                        break;
                    case (byte)EventIndex.Delay_ms_u8rand:
                        evt_id = 5;
                        macroDatasCheck.Add(new MacroDataCheck(i, evt_id, data));
                        break;
                    case 0x0E:
                        evt_id = 6;
                        macroDatasCheck.Add(new MacroDataCheck(i, evt_id, data));
                        break;
                    case (byte)EventIndex.Invalid:
                    case (byte)EventIndex.EndOfMacro:
                        i = cnt;
                        break;
                    case (byte)EventIndex.KeyUp_2:
                        evt_id = 2;
                        macroDatasCheck.Add(new MacroDataCheck(i, evt_id, data));
                        break;
                    case (byte)EventIndex.KeyDown_1:
                        evt_id = 2;
                        macroDatasCheck.Add(new MacroDataCheck(i, evt_id, data));
                        break;
                    case 0x09:
                        evt_id = 3;
                        macroDatasCheck.Add(new MacroDataCheck(i, evt_id, data));
                        break;
                    case (byte)EventIndex.Mouse_Wheel:
                        evt_id = 3;
                        macroDatasCheck.Add(new MacroDataCheck(i, evt_id, data));
                        break;
                    case 0x07:
                        evt_id = 2;
                        macroDatasCheck.Add(new MacroDataCheck(i, evt_id, data));
                        break;
                    case (byte)EventIndex.KeyDown_3:
                        evt_id = 2;
                        macroDatasCheck.Add(new MacroDataCheck(i, evt_id, data));
                        break;
                    case 0x02:
                        evt_id = 2;
                        macroDatasCheck.Add(new MacroDataCheck(i, evt_id, data));
                        break;
                    case (byte)EventIndex.KeypadDown:
                        evt_id = 2;
                        macroDatasCheck.Add(new MacroDataCheck(i, evt_id, data));
                        break;
                    case 0x10:
                        evt_id = 2;
                        macroDatasCheck.Add(new MacroDataCheck(i, evt_id, data));
                        break;
                    default:
                        i = cnt;
                        break;
                }
                i += evt_id;
            }
            List<MacroDataCheck> macroDatas = new List<MacroDataCheck>();
            _recodingData.Clear();
            _obscMacroDataRecord.Clear();
            // Pairing pass. Each entry that is not yet complete searches later entries for a
            // partner. Both are marked complete together, so a partner can never be claimed twice.
            // Entries that are still incomplete are skipped and their bytes are not written back.
            foreach (var i1 in macroDatasCheck)
            {
                if (!i1.Integrity)
                {
                    foreach (var j1 in macroDatasCheck)
                    {
                        // A mouse entry with a non-zero button mask pairs with the first later
                        // entry whose state code is 0 and which is still unpaired. Mouse events
                        // store the whole mask, so all buttons being released ends the pair.
                        if (i1.Evt == (byte)EventIndex.Mouse_Down && i1.StateCode != 0)
                        {
                            if (j1.Pos > i1.Pos && j1.StateCode == 0 && !j1.Integrity)
                            {
                                i1.Integrity = j1.Integrity = true;
                                break;
                            }
                        }
                        else if (i1.Evt == (byte)EventIndex.KeyDown_1 || i1.Evt == (byte)EventIndex.KeyDown_3
                            || i1.Evt == (byte)EventIndex.Mouse_Wheel || i1.Evt == (byte)EventIndex.KeypadDown)
                        {
                            // A press pairs with the first later event whose opcode is the press
                            // opcode plus one and whose code is the same. A key that is still held
                            // when recording stops has no such release, so its press is dropped.
                            if (j1.Pos > i1.Pos && j1.Evt == i1.Evt + 1 && j1.StateCode == i1.StateCode && !j1.Integrity)
                            {
                                i1.Integrity = j1.Integrity = true;
                                break;
                            }
                        }
                    }
                }

                if (!i1.Integrity)
                    continue;

                // The bytes of kept entries are appended in their original order, so the rebuilt
                // _recodingData is still a valid event stream for MacroBase to parse.
                foreach (var n in i1.Data)
                {
                    _recodingData.Add(n);
                }
                macroDatas.Add(i1);
            }
            return macroDatas.Count;
        }

        /// <summary>
        /// The write runs on a short-lived background thread after 20 ms, and WriteMacroData
        /// marshals it back onto the UI thread. Callers therefore return before anything is
        /// persisted, and the write uses whatever lvMacroData shows at that moment.
        /// </summary>
        private void SaveMacro()
        {
            Thread thr = new Thread(() =>
            {
                Thread.Sleep(20);
                WriteMacroData();
            })
            {
                IsBackground = true
            };
            thr.Start();
        }

        /// <summary>
        /// Runs on the UI thread through Dispatcher.Invoke. Both lists are disabled while the
        /// selected package is updated and written, so the selection cannot change in between.
        /// </summary>
        void WriteMacroData() //线程执行函数
        {
            this.Dispatcher.Invoke(() =>
            {
                ObservableCollection<MacroData> macroDatas = lvMacroData.ItemsSource as ObservableCollection<MacroData>;
                MacroInfo macroInfo = lvMacro.SelectedItem as MacroInfo;
                lvMacro.IsEnabled = false;
                lvMacroData.IsEnabled = false;

                // The package receives a Clone of the shown rows, so later edits to the list do
                // not change the saved package until the next save.
                DeviceBase.ObscMacroPkg[lvMacro.SelectedIndex].macroData = macroDatas.Clone(); //剔除导致线程跨调用者异常

                macroInfo.ItemCount = macroDatas.Count;
                // An empty macro has its Binding reset to 0 before the file is written.
                if (macroInfo.ItemCount == 0)
                {
                    macroInfo.Binding = 0;
                }
                DeviceBase.ObscMacroPkg[lvMacro.SelectedIndex].macroInfo = macroInfo;
                
                //生成文件，并写入256字节宏信息数据
                if (ExportMacro(DeviceBase.ObscMacroPkg[lvMacro.SelectedIndex])) //可根据返回值来判断是否保存成功
                {
                    // Clear is enabled or disabled only when the write succeeds. After a failed
                    // export it keeps its previous state.
                    btnClear.IsEnabled = macroInfo.ItemCount > 0;
                }
                lvMacro.IsEnabled = true;
                lvMacroData.IsEnabled = true;

                // The record limit is checked again after every save, so Record and Insert are
                // disabled as soon as a save leaves the macro at MAX_MACRO_ITEM valid actions or
                // more.
                int keyDataCount = JmDeviceBase.GetValidActionCount(macroDatas);
                btnRecord.IsEnabled = keyDataCount < MAX_MACRO_ITEM;
                if (!btnRecord.IsEnabled)
                {
                    btnInsertEvent.IsEnabled = false;
                }
            });
        }

        /// <summary>
        /// Copies the item references into a new list. The backup holds the same MacroData objects
        /// as the source, so it keeps the old rows reachable after the source collection is
        /// cleared.
        /// </summary>
        private void BackupMacroData(ObservableCollection<MacroData> datas)
        {
            _macroDatasBackup.Clear();
            MacroData[] items = new MacroData[datas.Count];
            datas.CopyTo(items, 0);
            _macroDatasBackup = new List<MacroData>(items);
        }

        /// <summary>
        /// Loads the chosen macro's steps. An out-of-range or empty selection unbinds the list and
        /// disables Clear.
        /// </summary>
        private void lvMacro_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            int index = ((ListView)sender).SelectedIndex;
            if (-1 == index || index >= DeviceBase.ObscMacroInfo.Count)
            {
                lvMacroData.ItemsSource = null;
                btnClear.IsEnabled = false;
                return;
            }

            // Undo history, link maps and the previous mouse state all belong to one macro, so
            // they are reset before another macro is shown.
            _macroOperate.Clear();
            SetMacroNameFuntionButtonState(); //恢复按键状态
            _dictLink.Clear();
            _dictKeycode.Clear();
            _preMouseButtonState = 0;
            
            lvMacroData.ItemsSource = null; //先解绑与之前的宏联系，否则会报错

            // The list receives the collection returned by MacroBase.CopyLdMacro. The package
            // itself is replaced only by the Clone assignments in WriteMacroData and
            // tbDelay_LostFocus.
            lvMacroData.ItemsSource = MacroBase.CopyLdMacro(DeviceBase.ObscMacroPkg[index].macroData); //拿宏数据
            lvMacroData.SelectedIndex = -1; //恢复选择状态,防止索引溢出 
            // Record and insert availability use the same rule as WriteMacroData, applied to the
            // package's stored rows.
            int keyDataCount = JmDeviceBase.GetValidActionCount(DeviceBase.ObscMacroPkg[index].macroData);
            btnRecord.IsEnabled = keyDataCount < MAX_MACRO_ITEM;
            if (!btnRecord.IsEnabled)
            {
                btnInsertEvent.IsEnabled = false;
            }
            SetMacroDataFuntionButtonState();
        }

        /// <summary>
        /// Handles a row's visibility checkbox. The checkbox's TabIndex holds the row position, and
        /// a linked partner row is given the same Show value.
        /// </summary>
        private void macroVisible_CheckedChanged(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            ObservableCollection<MacroData> macroDatas = lvMacroData.ItemsSource as ObservableCollection<MacroData>;
            int linkId = macroDatas[cb.TabIndex].LinkId;
            if (-1 != linkId)
            {
                macroDatas[linkId].Show = cb.IsChecked == true;
                // _linkKey flips on each call for a linked row, and a save runs only when it ends
                // up false. When both rows of a pair report the change, only one save results. An
                // unlinked row leaves the flag at false and saves straight away.
                if (!_linkKey)
                {
                    _linkKey = true;
                }
                else
                {
                    _linkKey = false; //防止两次触发
                }
            }
            if (!_linkKey)
            {
                SaveMacro();
            }
        }

        /// <summary>
        /// Also called directly with null args after moves and drops, so only the sender is used. A
        /// snapshot of the current rows is stored in _selectedDatas, and lvMacroData_Drop records
        /// it as the state before a drag.
        /// </summary>
        private void lvMacroData_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView lv = sender as ListView;
            int index = lv.SelectedIndex;
            if (-1 < index)
            {
                ObservableCollection<MacroData> datas = lv.ItemsSource as ObservableCollection<MacroData>;
                _selectedDatas = datas.Clone();

                //将指定id的选中标记为true
                foreach (var item in datas)
                {
                    // Marks exactly one row as selected. This relies on UpdateMacroData keeping
                    // each row's ID equal to its position.
                    item.IsSelected = item.ID == lv.SelectedIndex;
                }

                if (datas[index].LinkId != -1)
                {
                    datas[datas[index].LinkId].LinkVisible = Visibility.Visible;
                }
                SetMacroDataFuntionButtonState();

                // Up and Down are enabled only if the row is not at an edge, is not about to swap
                // with its own linked partner, and IsAllowItemMove accepts the move. These lines
                // override the plain enabling done just above.
                btnUp.IsEnabled = 0 != index && index - 1 != datas[index].LinkId && IsAllowItemMove(lv, index, index - 1);
                btnDown.IsEnabled = lv.Items.Count != index + 1 && index + 1 != datas[index].LinkId && IsAllowItemMove(lv, index, index + 1);
            }
        }

        /// <summary>
        /// Enables macro-level buttons from the current lvMacro selection. Clear also needs a
        /// package with at least one step, and the Insert button also needs non-empty insert text.
        /// </summary>
        private void SetMacroNameFuntionButtonState()
        {
            int index = lvMacro.SelectedIndex;
            if (-1 != index && index < DeviceBase.ObscMacroPkg.Count)
            {
                btnDel.IsEnabled = btnExport.IsEnabled = true;
                btnClear.IsEnabled = DeviceBase.ObscMacroPkg[index].macroData.Count > 0;
            }
            else
            {
                btnDel.IsEnabled = btnExport.IsEnabled = false;
                btnClear.IsEnabled = false;
            }
            // 插入界面不能为空
            btnInsertEvent.IsEnabled = tbInsertParam.Text.Length != 0 && !(lvMacro.SelectedIndex < 0);
        }

        /// <summary>
        /// Clears the move buttons when no row is selected. Otherwise it enables both;
        /// lvMacroData_SelectionChanged then narrows them with the move rules.
        /// </summary>
        private void SetMacroDataFuntionButtonState()
        {
            int index = lvMacroData.SelectedIndex;
            if (-1 == index)
            {
                btnUp.IsEnabled = btnDown.IsEnabled = false;
                return;
            }
            btnUp.IsEnabled = true;
            btnDown.IsEnabled = true;
        }

        /// <summary>
        /// Rebuilds row IDs and press/release links from the current row order. Every edit that
        /// reorders, inserts or removes rows calls it before the list is saved.
        /// </summary>
        private void UpdateMacroData(ListView lv)
        {

            int j = 0;
            _dictKeycode.Clear();
            _dictLink.Clear();
            foreach (MacroData item in lv.ItemsSource)
            {
                // Only events with EventId 1, 4 or 5 take part in linking. A press stores its
                // position under its position in _dictKeycode. A release links to the first
                // pending press with the same Keycode found there and removes that press. For
                // example, rows A press, delay, A release give LinkIds 2 and 0.
                if ((1 == item.EventId) || (5 == item.EventId) || (4 == item.EventId))
                {
                    if (item.Keydown)
                    {
                        _dictKeycode.Add(j, item.Keycode);
                    }
                    else //抬起时，查找下这个key是否已按下过
                    {
                        foreach (var pair in _dictKeycode)
                        {
                            if (pair.Value == item.Keycode)
                            {
                                _dictLink.Add(j, pair.Key);
                                _dictKeycode.Remove(pair.Key);
                                break; //查找到linkId后，就可以直接break出循环了
                            }
                        }
                    }
                }
                item.ID = j;
                ++j;
            }
            ObservableCollection<MacroData> datas = lv.ItemsSource as ObservableCollection<MacroData>;
            // Links are written both ways, so each half of a pair points at the other. Rows that
            // are not in _dictLink keep their current LinkId value.
            foreach (var pair in _dictLink)
            {
                datas[pair.Key].LinkId = pair.Value;
                datas[pair.Value].LinkId = pair.Key;
            }
        }

        /// <summary>
        /// Acts only if the last DragOver allowed the drop. The undo entry is the snapshot taken at
        /// the last selection, before the drag, and the list is then relinked, refreshed and saved
        /// in its new order.
        /// </summary>
        private void lvMacroData_Drop(object sender, DragEventArgs e)
        {
            if (!_dragMgr.DisableDrop)
            {
                _macroOperate.MacroRecord(_selectedDatas);
                ListView lv = sender as ListView;
                UpdateMacroData(lv);
                lvMacroData_SelectionChanged(sender, null);
                SaveMacro();
            }
        }

        /// <summary>
        /// Decides whether the row at srcID may move to dstID. Unlinked rows may always move. A
        /// linked row may not reach or cross its partner, so a press always stays before its
        /// release.
        /// </summary>
        private bool IsAllowItemMove(ListView lv, int srcID, int dstID)
        {

            ObservableCollection<MacroData> macroDatas = lv.ItemsSource as ObservableCollection<MacroData>;
            int linkId = macroDatas[srcID].LinkId;
            bool allowDropFlag = true;
            if (-1 != linkId) //当拖动目标是成员时，不允许放到linkId成员之前
            {
                // Example: a press at 2 linked to a release at 5 may move to 3 or 4, but not to 5
                // or beyond.
                if ((linkId < srcID && dstID <= linkId) || (linkId > srcID && dstID >= linkId))
                {
                    allowDropFlag = false;
                }
                else
                {
                    int keydown = -1;
                    allowDropFlag = true;
                    // A press also may not move to or before the nearest earlier release of the
                    // same Keycode. With rows A press, A release, A press, A release, the second
                    // press cannot move to position 1, which would put it inside the first pair.
                    if (macroDatas[srcID].Keydown)
                    {
                        for (int i = srcID - 1; i >= 0; --i)
                        {
                            if (macroDatas[i].Keycode == macroDatas[srcID].Keycode && !macroDatas[i].Keydown)
                            {
                                keydown = i;
                                break;
                            }
                        }
                        if (dstID <= keydown)
                        {
                            allowDropFlag = false;
                        }
                    }
                    else
                    {
                        // For a release, the bound is the nearest later press of the same Keycode,
                        // defaulting to the list count. The release may not move to or past that
                        // press.
                        int macroDataCnt = macroDatas.Count;
                        keydown = macroDataCnt;
                        for (int i = srcID + 1; i < macroDataCnt; ++i)
                        {
                            if (macroDatas[i].Keycode == macroDatas[srcID].Keycode && macroDatas[i].Keydown)
                            {
                                keydown = i;
                                break;
                            }
                        }
                        if (dstID >= keydown)
                        {
                            allowDropFlag = false;
                        }
                    }
                }
            }
            return allowDropFlag;
        }

        /// <summary>
        /// Runs continuously while a row is dragged. It stores whether a drop is allowed in the
        /// drag manager, colours the target row red or with its normal hover colour, and scrolls
        /// one row ahead in the direction of travel.
        /// </summary>
        private void lvMacroData_DragOver(object sender, DragEventArgs e)
        {
            ListView lv = (ListView)sender;
            int srcIndex = lv.SelectedIndex;
            int dstIndex = _dragMgr.IndexUnderDragCursor;
            ObservableCollection<MacroData> macroDatas = lv.ItemsSource as ObservableCollection<MacroData>;
            _dragMgr.DisableDrop = !IsAllowItemMove(lv, srcIndex, dstIndex);
            if (dstIndex < 0)
            {
                return;
            }
            
            if (_dragMgr.DisableDrop)
            {
                macroDatas[dstIndex].DragColorString = "#FF0000"; //显示红色，拖动不生效
            }
            else
            {
                macroDatas[dstIndex].DragColorString = macroDatas[dstIndex].HoverColorString;
            }

            // _predragIndex remembers the last allowed target so the direction can be told. Moving
            // down from 4 to 5 scrolls row 6 into view, and moving up scrolls the row above the
            // target into view.
            if (!_dragMgr.DisableDrop)
            {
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

        /// <summary>
        /// Appends a new macro, creates its empty package and file, and selects it. macroInfos is
        /// the shared ObscMacroInfo collection that lvMacro displays.
        /// </summary>
        private void CreateMacro(ObservableCollection<MacroInfo> macroInfos, String newName = "")
        {
            int index = macroInfos.Count;
            string name = "";

            // A given name is made unique with CheckMacroName. The index used is one past the end,
            // so no existing entry is skipped, and oldName is empty, so a non-empty name is always
            // checked.
            if (newName != "")
            {
                name = newName;
                CheckMacroName(macroInfos, index, "", ref name);
            }
            else
            {
                // Without a name, the first free "Macro N" counting from 1 is used. With "Macro 1"
                // and "Macro 3" already present, this picks "Macro 2". With no macros, it picks
                // "Macro 1".
                bool match = false;
                int i = 1;
                do
                {
                    name = String.Format("Macro {0}", i); //检查重名
                    foreach (var item in macroInfos)
                    {
                        if (item.Name.CompareTo(name) == 0)
                        {
                            match = true;
                            break;
                        }
                        else
                        {
                            match = false;
                        }
                    }
                    ++i;
                } while (match);
            }

            List<int> idList = new List<int>();

            foreach (MacroInfo mi in macroInfos)
            {
                idList.Add(mi.TheId);
            }

            // The file ID is assigned from the TheId values already in use and cast to byte. It is
            // separate from the list position, and the macro's file is named by it.
            byte idc = (byte)Global.AutoAssignId(idList); //获取可用的ID
            //create new item
            MacroInfo item2add = new MacroInfo(String.Format("{0}", index + 1), name, index, idc);
            item2add.BindingKey = LangLibrary.Language.GetText(LangKey.绑定按键);
            item2add.ItemKey = LangLibrary.Language.GetText(LangKey.项目数);

            MacroPackage macroPackage = new MacroPackage(); //创建一个宏的空数据，防止索引溢出
            macroPackage.macroInfo = item2add;
            // The package is added before the info entry is shown and selected. Selecting fires
            // lvMacro_SelectionChanged, which reads ObscMacroPkg at the same index, so the package
            // must already be there.
            DeviceBase.ObscMacroPkg.Add(macroPackage);
            ExportMacro(macroPackage); //创建一个宏的空数据结构
            macroInfos.Add(item2add);
            // Selecting the new macro loads its empty step list. Callers that then replace
            // lvMacroData.ItemsSource and call SaveMacro store their rows into this new package.
            lvMacro.SelectedIndex = index;
        }

        /// <summary>
        /// Builds the same file name as ExportMacro: the D format of an integer gives the plain
        /// decimal digits. It deletes the file only if it exists.
        /// </summary>
        public void DeleteMacroFile(int theId)
        {
            string exportMacro = string.Format("{0}\\{1:D}.{2}", Global.MacroDirectory, theId, MacroBase.FILE_EXT);
            if (File.Exists(exportMacro))
            {
                File.Delete(exportMacro);
            }
        }

        /// <summary>
        /// Reads the whole file into a buffer and lets MacroPackage.ByteToMacroPackage build the
        /// package. Callers treat a null result as an import that produced nothing.
        /// </summary>
        public MacroPackage ImportMacro(string fileName)
        {
            MacroPackage macroPackage = null;
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                byte[] fileBuffer = new byte[fs.Length];
                fs.Read(fileBuffer, 0, fileBuffer.Length);
                fs.Close();

                MacroPackage.ByteToMacroPackage(fileBuffer, ref macroPackage, Global.theme);
            }
            return macroPackage;
        }

        /// <summary>
        /// Writes a package to its own file under Global.MacroDirectory, named by TheId. For
        /// example, TheId 3 gives "3" plus the macro extension. Serialising happens before the try,
        /// so only failures to open or write the file become a false return.
        /// </summary>
        public bool ExportMacro(MacroPackage macroPackage)
        {
            bool success = true;
            string exportMacro = string.Format("{0}\\{1}.{2}", Global.MacroDirectory, macroPackage.macroInfo.TheId, MacroBase.FILE_EXT);
            byte[] byteData = MacroPackage.MacroPackageToByte(macroPackage, fm.FwType);

            try
            {
                using (FileStream fs = new FileStream(exportMacro, FileMode.Create))
                {
                    fs.Write(byteData, 0, byteData.Length);
                    fs.Close();
                }
            }
            catch
            {
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Same serialisation as the overload above, but writes to a path the user chose. It
        /// overwrites an existing file and reports any open or write failure as false.
        /// </summary>
        public bool ExportMacro(String exportName, MacroPackage macroPackage)
        {
            bool success = true;
            byte[] byteData = MacroPackage.MacroPackageToByte(macroPackage, fm.FwType);

            try
            {
                using (FileStream fs = new FileStream(exportName, FileMode.Create))
                {
                    fs.Write(byteData, 0, byteData.Length);
                    fs.Close();
                }
            }
            catch { success = false; }
            return success;
        }

        /// <summary>
        /// Suggests "Macro" plus the next free ID as the default name, then creates the macro with
        /// whatever name the dialog returns. Cancelling the dialog creates nothing.
        /// </summary>
        void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            ObservableCollection<MacroInfo> macroInfos = lvMacro.ItemsSource as ObservableCollection<MacroInfo>;
            List<int> listId = new List<int>();
            foreach (MacroInfo info in macroInfos)
            {
                listId.Add(info.TheId);
            }

            byte idc = (byte)Global.AutoAssignId(listId);

            NewMacroDlg newMacroDlg = new NewMacroDlg(String.Format("Macro {0}", idc), LangLibrary.Language.GetText(LangKey.宏名称))
            {
                ShowInTaskbar = false, //不显示在任务栏
                Owner = _mainWindow //继承父窗口
            };
            if (newMacroDlg.ShowDialog() == true)
            {
                CreateMacro(macroInfos, newMacroDlg.Info);
            }
        }

        /// <summary>
        /// Deletes the selected macro from the list, the package collection and the disk. It then
        /// has every device re-check its macro functions, since bindings may point at the removed
        /// macro.
        /// </summary>
        void btnDel_Click(object sender, RoutedEventArgs e)
        {
            int index = lvMacro.SelectedIndex;
            if (-1 == index)
            {
                btnDel.IsEnabled = false;
                return;
            }

            ObservableCollection<MacroInfo> macroInfos = lvMacro.ItemsSource as ObservableCollection<MacroInfo>;
            byte theMacroid = DeviceBase.ObscMacroInfo[index].TheId;

            // Info and package are removed at the same index. The loop then renumbers the
            // one-based display Index and the zero-based ID, and points each package back at its
            // info, so position i still pairs info i with package i.
            macroInfos.Remove(macroInfos[index]);
            DeviceBase.ObscMacroPkg.Remove(DeviceBase.ObscMacroPkg[index]);
            int i = 0;
            foreach (var item in macroInfos)
            {
                item.Index = String.Format("{0}", i + 1);
                item.ID = i;
                DeviceBase.ObscMacroPkg[i].macroInfo = item;
                ++i;
            }

            // The selection stays at the same position, or moves back one when the last macro was
            // removed. With 3 macros, deleting index 2 selects index 1.
            if (index != 0 && index >= macroInfos.Count)
            {
                index--;
            }
            lvMacro.SelectedIndex = index;
            DeleteMacroFile(theMacroid);
            foreach (DeviceBase dev in Global.AllDevices)
            {
                dev.CheckMacroFunction();
            }

            if (macroInfos.Count == 0)
            {
                btnDel.IsEnabled = btnExport.IsEnabled = false;
            }
        }

        /// <summary>
        /// Imports a macro file as a new macro named after the imported one with an "imported"
        /// suffix. The file's steps then replace the new macro's empty list.
        /// </summary>
        void btnImport_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog()
            {
                RestoreDirectory = true,
                InitialDirectory = Global.AppDirectory,
                DefaultExt = string.Format(".{0}", MacroBase.FILE_EXT),
                Filter = string.Format("Macro File|*.{0}", MacroBase.FILE_EXT),
            };

            if (openFileDialog.ShowDialog(Global.MainWndHadle) == true)
            {
                MacroPackage macroPackage = ImportMacro(openFileDialog.FileName);

                if (null != macroPackage)
                {
                    //导入宏，修改下宏的名称
                    string name = String.Format("{0} - {1}", macroPackage.macroInfo.Name, LangLibrary.Language.GetText(LangKey.已导入));
                    // CreateMacro selects the new macro first. The imported rows are then shown
                    // and saved into that macro's package and file by SaveMacro.
                    CreateMacro(DeviceBase.ObscMacroInfo, name);

                    lvMacroData.ItemsSource = macroPackage.macroData;
                    SaveMacro();
                }

            }
        }

        /// <summary>
        /// Exports the selected macro's package to a path the user chooses, then shows a localized
        /// success or failure message naming the macro.
        /// </summary>
        void btnExport_Click(object sender, RoutedEventArgs e)
        {
            int index = lvMacro.SelectedIndex;
            if (-1 == index)
            {
                btnExport.IsEnabled = false;
                return;
            }

            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog()
            {
                Title = "",
                FileName = DeviceBase.ObscMacroInfo[index].Name,
                DefaultExt = string.Format(".{0}", MacroBase.FILE_EXT),
                Filter = string.Format("Macro File|*.{0}", MacroBase.FILE_EXT),
                InitialDirectory = Global.AppDirectory
            };

            if (saveFileDialog.ShowDialog(null) == true)
            {
                var macroText = ExportMacro(saveFileDialog.FileName, DeviceBase.ObscMacroPkg[index]) ?
                    LangLibrary.Language.GetText(LangKey.成功) : LangLibrary.Language.GetText(LangKey.失败);
                Global.MessageBoxCustom(String.Format("{0} \"{1}\" {2} {3}",
                    LangLibrary.Language.GetText(LangKey.导出宏), DeviceBase.ObscMacroInfo[index].Name, LangLibrary.Language.GetText(LangKey.已), macroText), "");

            }

        }

        /// <summary>
        /// Inserts the prepared _macroInsert rows into the list. Mode 0 inserts at the head and
        /// mode 1 at the tail, relative to the selected row, or to the whole list when nothing is
        /// selected. The current rows are recorded for undo first, and the row to select afterwards
        /// is worked out per case.
        /// </summary>
        private void InsertMacroItem(ListView listView, int insertMode, List<MacroData> listData) // insert_mode 0头 1尾
        {
            int index = listView.SelectedIndex;
            ObservableCollection<MacroData> datas = listView.ItemsSource as ObservableCollection<MacroData>;
            _macroOperate.MacroRecord(datas); //记录

            // With nothing selected, an empty list just receives the rows. The selection becomes
            // the first row for head mode and the last row for tail mode.
            if (-1 == index)
            {
                if (0 == datas.Count)
                {
                    foreach (var item in _macroInsert)
                    {
                        item.Show = true;
                        item.ID = datas.Count;
                        datas.Add(item);
                    }
                    if (0 == insertMode)
                    {
                        index = 0;
                    }
                    else if (1 == insertMode)
                    {
                        index = datas.Count - 1;
                    }
                }
                else
                {
                    // Head mode on a non-empty list appends each row and moves it to position cnt,
                    // so the rows appear at the top in their original order. The selection becomes
                    // the first old row.
                    if (0 == insertMode)
                    {
                        int cnt = 0;
                        foreach (var item in _macroInsert)
                        {
                            item.Show = true;
                            datas.Add(item);
                            datas.Move(datas.Count - 1, cnt);
                            ++cnt;
                        }
                        index = cnt;
                    }
                    else if (1 == insertMode)
                    {
                        // Tail mode appends at the end and scrolls there. The selection becomes
                        // the old last row. For example, 5 rows plus 2 inserted gives 7 rows, and
                        // index 4 is selected.
                        int cnt = 0;
                        foreach (var item in _macroInsert)
                        {
                            item.Show = true;
                            item.ID = datas.Count;
                            datas.Add(item);
                            ++cnt;
                        }
                        listView.Dispatcher.Invoke(new Action(() =>
                        {
                            listView.ScrollIntoView(listView.Items[datas.Count - 1]);
                        }));
                        index = datas.Count - 1 - cnt;
                    }
                }
            }
            else //插入在选中的原位置
            {
                // Head mode with a selected row inserts before that row. If a pair of the same
                // mouse button, or a key pair for the key whose release is selected, is being
                // inserted, the insertion point becomes the selected row's LinkId. For example,
                // selecting the A release at 2, linked to 0, puts a new A pair at 0 and 1, and
                // selects the old press, now at 2.
                if (0 == insertMode)
                {
                    int move_index = index;
                    if (_macroInsert.Count == 2)
                    {
                        if (datas[index].EventId == (byte)EventIndex.Mouse_Down && _macroInsert[0].EventId == (byte)EventIndex.Mouse_Down)
                        {
                            if (datas[index].Keycode == _macroInsert[0].Keycode)
                            {
                                move_index = datas[index].LinkId;
                            }
                        }
                        else if (datas[index].EventId == (byte)EventIndex.KeyUp_2 && _macroInsert[0].EventId == (byte)EventIndex.KeyDown_1)
                        {
                            if (datas[index].Keycode == _macroInsert[0].Keycode)
                            {
                                move_index = datas[index].LinkId;
                            }
                        }
                    }
                    foreach (var item in _macroInsert)
                    {
                        item.Show = true;
                        datas.Add(item);
                        datas.Move(datas.Count - 1, move_index);
                        ++move_index;
                    }
                    index = move_index;
                }
                else
                {
                    // Tail mode after the last row simply appends the rows and keeps the same
                    // selection.
                    if (index == (datas.Count - 1))
                    {
                        foreach (var item in _macroInsert)
                        {
                            item.Show = true;
                            item.ID = datas.Count;
                            datas.Add(item);
                        }
                        listView.ScrollIntoView(datas[datas.Count - 1]);
                    }
                    else
                    {
                        // Otherwise the rows go right after the selected row. When a same-button
                        // mouse pair or a same-key press pair is inserted after a selected row,
                        // they go after its LinkId partner instead, so the new pair lands outside
                        // the existing pair.
                        int move_index = index + 1;
                        if (_macroInsert.Count == 2)
                        {
                            if (datas[index].EventId == (byte)EventIndex.Mouse_Down && _macroInsert[0].EventId == (byte)EventIndex.Mouse_Down)
                            {
                                if (datas[index].Keycode == _macroInsert[0].Keycode)
                                {
                                    move_index = datas[index].LinkId + 1;
                                }
                            }
                            else if (datas[index].EventId == (byte)EventIndex.KeyDown_1 && _macroInsert[0].EventId == (byte)EventIndex.KeyDown_1)
                            {
                                if (datas[index].Keycode == _macroInsert[0].Keycode)
                                {
                                    move_index = datas[index].LinkId + 1;
                                }
                            }
                        }
                        foreach (var item in _macroInsert)
                        {
                            item.Show = true;
                            datas.Add(item);
                            datas.Move(datas.Count - 1, move_index);
                            ++move_index;
                        }
                    }
                }
            }

            //重新给数据开辟空间，否则比较总是相同拿不到绑定列表
            UpdateMacroData(listView);
            // UpdateMacroData has just rewritten every ID and link, so any ID set above is
            // replaced by the row's final position before the selection is applied.
            listView.SelectedIndex = index;

        }

        /// <summary>
        /// Inserts the prepared step into the selected macro at the chosen position. Key and mouse
        /// steps are prepared by the input capture handlers. Delay steps are built here from the
        /// text box.
        /// </summary>
        void btnInsertEvent_Click(object sender, RoutedEventArgs e)
        {
            // A disabled Record button means the macro is at its action limit, so insertion is
            // refused and the Insert button is disabled as well.
            if (!btnRecord.IsEnabled)
            {
                btnInsertEvent.IsEnabled = false;
                return;
            }
            int index = lvMacro.SelectedIndex;
            int insertMode = cmbbInsertPos.SelectedIndex;
            if (-1 == index)
            {
                return;
            }
            // The delay text is truncated to whole milliseconds, and text that fails to convert
            // becomes 10. Any earlier captured key or mouse rows are discarded first.
            if (_insertEvent.EventType == InsertEventIndex.Delay)
            {
                _macroInsert.Clear();
                MacroData macroData = null;
                long delay = 0;
                try
                {
                    delay = (long)Convert.ToDouble(tbInsertParam.Text);
                }
                catch
                {
                    delay = 10;
                }
                // The smallest encoding that fits is chosen: up to 255 uses u8, up to 65535 uses
                // u16, and up to 16777215 uses u24. For example, 300 needs u16. A larger value
                // creates no row, which leaves _macroInsert empty.
                if (delay <= 0xFF)
                {
                    macroData = new MacroData(Global.theme, (byte)EventIndex.Delay_ms_u8, string.Format("{0} {1}", LangLibrary.Language.GetText(LangKey.Ms), LangLibrary.Language.GetText(LangKey.延迟)));
                }
                else if (delay <= 0xFFFF)
                {
                    macroData = new MacroData(Global.theme, (byte)EventIndex.Delay_ms_u16, string.Format("{0} {1}", LangLibrary.Language.GetText(LangKey.Ms), LangLibrary.Language.GetText(LangKey.延迟)));
                }
                else if (delay <= 0xFFFFFF)
                {
                    macroData = new MacroData(Global.theme, (byte)EventIndex.Delay_ms_u24, string.Format("{0} {1}", LangLibrary.Language.GetText(LangKey.Ms), LangLibrary.Language.GetText(LangKey.延迟)));
                }
                if (null != macroData)
                {
                    macroData.DelayValue = delay;
                    macroData.DelayVisible = Visibility.Visible;
                    macroData.listDelay.Add(new MacroData.DelayParam((uint)delay, 0));
                    _macroInsert.Add(macroData);
                }
            }
            InsertMacroItem(lvMacroData, insertMode, _macroInsert);
            SaveMacro();
        }

        /// <summary>
        /// Makes newName unique among macros, skipping position index, by adding or replacing a
        /// trailing "(n)". When the name is unchanged from oldName, it returns at once. For each
        /// clash it builds a candidate and checks that candidate recursively, and finally writes
        /// the result back through newName.
        /// </summary>
        private void CheckMacroName(ObservableCollection<MacroInfo> macros, int index, string oldName, ref string newName, List<int> listKey = null)
        {
            if (oldName.CompareTo(newName) == 0)
            {
                return;
            }
            int i = 1;
            string strNew = newName;
            int j = 0;
            // Comparison uses the trimmed stored name against the untrimmed candidate. The loop
            // keeps comparing later entries with the original newName, while strNew holds the
            // latest candidate found.
            foreach (var item in macros)
            {
                if (j == index)
                {
                    j++;
                    continue;
                }
                string name = item.Name.Trim();
                if (name.CompareTo(newName) == 0)
                {
                    // If the clashing name already ends in a group such as "(2)", the text inside
                    // the last group is parsed as a number and added to listKey. A group that is
                    // not numeric falls back to appending "(i)".
                    MatchCollection matchs = Regex.Matches(newName, @"\(.*?\)");
                    if (matchs.Count > 0)
                    {
                        string match = matchs[matchs.Count - 1].Value;
                        string strValue = Regex.Replace(match, @"(.*\()(.*)(\).*)", "$2");

                        try
                        {
                            int value = Convert.ToInt32(strValue);
                            if (listKey == null)
                            {
                                listKey = new List<int>();
                            }
                            listKey.Add(value);
                            listKey.Sort();

                            // i starts at 1 and steps past each sorted key it equals. With keys 1
                            // and 2 it ends at 3. With only key 2 it stays at 1. The last group is
                            // then replaced by "(i)".
                            foreach (var key in listKey)
                            {
                                for (; i == key; ++i)
                                {
                                    continue;
                                }

                            }
                            strNew = newName.Replace(match, String.Format("({0})", i));
                        }
                        catch
                        {
                            strNew = String.Format("{0}({1})", newName, i);
                        }
                        // The candidate is checked again against all names except the clashing
                        // one. For example, with "Macro 1" and "Macro 1(1)" taken, "Macro 1"
                        // becomes "Macro 1(1)", which clashes again and resolves to "Macro 1(2)".
                        CheckMacroName(macros, j, newName, ref strNew, listKey);
                    }
                    else
                    {
                        strNew = String.Format("{0}({1})", newName, i);
                        if (listKey == null)
                        {
                            listKey = new List<int>();
                        }
                        CheckMacroName(macros, j, newName, ref strNew, listKey);
                    }
                }
                ++j;
            }
            newName = strNew;
        }

        /// <summary>
        /// Shows the rename and delete menu at the cursor for a right-clicked macro row. The menu's
        /// choice goes to btnMore_Item_Click, which acts on lvMacro's current selection.
        /// </summary>
        private void MacroItem_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            var item = sender as ListViewItem;
            if (null != item)
            {
                Window wndHandle = Window.GetWindow(this);
                Win32.POINT pt = new Win32.POINT();
                Win32.GetCursorPos(out pt);
                Point point = new Point { X = pt.X + 1, Y = pt.Y };
                float dpix;
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(System.IntPtr.Zero))
                {
                    dpix = g.DpiX;
                }
                // The cursor position is in physical pixels and the dialog expects 96-DPI units,
                // so both axes are scaled by 96 divided by DpiX. At 144 DPI, pixel 300 becomes
                // 200.
                point.X = point.X * 96 / dpix; point.Y = point.Y * 96 / dpix;
                Dictionary<int, String> keyValuePairs = new Dictionary<int, String>();
                keyValuePairs.Add(0, LangLibrary.Language.GetText(LangKey.更名));
                keyValuePairs.Add(1, LangLibrary.Language.GetText(LangKey.删除));
                ContextMenuDlg dlg = new ContextMenuDlg(point, keyValuePairs, 130)
                {
                    ShowInTaskbar = false, //不显示在任务栏
                    Owner = _mainWindow, //继承父窗口
                    ButtonClick = this.btnMore_Item_Click
                };
                dlg.Show();

            }
        }

        /// <summary>
        /// The button's Tag holds its macro's row index. That row is selected before the menu
        /// opens, so rename or delete applies to the row whose button was pressed.
        /// </summary>
        void btnMore_Click(object sender, RoutedEventArgs e)
        {
            int index = Convert.ToInt32(((Button)sender).Tag);
            lvMacro.SelectedIndex = index;

            Window wndHandle = Window.GetWindow(this);

            Win32.POINT pt = new Win32.POINT();
            Win32.GetCursorPos(out pt);
            Point point = new Point { X = pt.X + 1, Y = pt.Y };
            float dpix;
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(System.IntPtr.Zero))
            {
                dpix = g.DpiX;
            }
            point.X = point.X * 96 / dpix; point.Y = point.Y * 96 / dpix;
            Dictionary<int, String> keyValuePairs = new Dictionary<int, String>();
            keyValuePairs.Add(0, LangLibrary.Language.GetText(LangKey.更名));
            keyValuePairs.Add(1, LangLibrary.Language.GetText(LangKey.删除));
            ContextMenuDlg dlg = new ContextMenuDlg(point, keyValuePairs, 130)
            {
                ShowInTaskbar = false, //不显示在任务栏
                Owner = _mainWindow, //继承父窗口
                ButtonClick = this.btnMore_Item_Click
            };
            dlg.Show();
        }

        /// <summary>
        /// Updates the displayed name of every profile button bound to the macro at list position
        /// id. Such buttons have a FunctionId from 12 to 15 and a first data byte equal to that
        /// macro's TheId. For each one, the profile backup is replaced with a Clone, and the
        /// profile is written with BackupHarddiskProfile.
        /// </summary>
        private void RenameMacroInProfile(int id, String newName)
        {
            foreach (var dev in Global.AllDevices)
            {
                int profileCnt = dev.ObscProfiles.Count;
                for (int i = 0; i < profileCnt; ++i)
                {
                    int buttonNum = dev.ObscProfiles[i].ButtonsParam.Count;
                    for (int j = 0; j < buttonNum; ++j)
                    {
                        if (dev.ObscProfiles[i].ButtonsParam[j].FunctionId >= 12 //0x0C
                            && dev.ObscProfiles[i].ButtonsParam[j].FunctionId <= 15
                            && dev.ObscProfiles[i].ButtonsParam[j].Data[0] == DeviceBase.ObscMacroInfo[id].TheId)
                        {
                            dev.ObscProfiles[i].ButtonsParam[j].Name = newName;
                            dev.ObscProfileBackup[i] = dev.Clone<ProfileBase>(dev.ObscProfiles[i]); //防止Profile页清空重载
                            dev.BackupHarddiskProfile(i, dev.ObscProfiles[i]);
                        }
                    }
                    buttonNum = dev.ObscProfiles[i].FnButtonsParam.Count;
                    for (int j = 0; j < buttonNum; ++j)
                    {
                        if (dev.ObscProfiles[i].FnButtonsParam[j].FunctionId >= 12 //0x0C
                            && dev.ObscProfiles[i].FnButtonsParam[j].FunctionId <= 15
                            && dev.ObscProfiles[i].FnButtonsParam[j].Data[0] == DeviceBase.ObscMacroInfo[id].TheId)
                        {
                            dev.ObscProfiles[i].FnButtonsParam[j].Name = newName;
                            // The backup's Fn button name is set just before the whole backup
                            // entry is replaced by a fresh Clone of the profile, so the Clone is
                            // what remains.
                            dev.ObscProfileBackup[i].FnButtonsParam[j].Name = newName;
                            dev.ObscProfileBackup[i] = dev.Clone<ProfileBase>(dev.ObscProfiles[i]); //防止Profile页清空重载
                            dev.BackupHarddiskProfile(i, dev.ObscProfiles[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the context menu choice through the clicked button's Tag: 0 renames and 1
        /// deletes the selected macro. Dlg_Closing reactivates the main window when the rename
        /// dialog closes.
        /// </summary>
        void btnMore_Item_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            ObservableCollection<MacroInfo> macroInfos = lvMacro.ItemsSource as ObservableCollection<MacroInfo>;
            int index = lvMacro.SelectedIndex;
            int click_index = Convert.ToInt32(btn.Tag);
            if (0 == click_index)
            {

                NewMacroDlg newMacroDlg = new NewMacroDlg(macroInfos[index].Name, LangLibrary.Language.GetText(LangKey.宏名称))
                {
                    ShowInTaskbar = false, //不显示在任务栏
                    Owner = _mainWindow //继承父窗口
                };
                newMacroDlg.Closing += Dlg_Closing;
                if (newMacroDlg.ShowDialog() == true)
                {
                    string oldName = macroInfos[index].Name;
                    string newName = newMacroDlg.Info;
                    // The macro's own position is skipped during the uniqueness check, so keeping
                    // a name or changing only its case is judged against the other macros alone.
                    // The file is rewritten under the same TheId name, and bound profile buttons
                    // are renamed.
                    CheckMacroName(macroInfos, index, oldName, ref newName);
                    macroInfos[index].Name = newName;
                    if (index < DeviceBase.ObscMacroPkg.Count)
                    {
                        DeviceBase.ObscMacroPkg[index].macroInfo.Name = newName;
                        ObservableCollection<MacroData> macroDatas = lvMacroData.ItemsSource as ObservableCollection<MacroData>;
                        ExportMacro(DeviceBase.ObscMacroPkg[index]);
                        //修改Profile中绑定的按键名称
                        RenameMacroInProfile(index, newName);
                    }
                }
            }
            else if (1 == click_index)
            {

                // Same removal, renumbering and reselection as btnDel_Click, carried out straight
                // from the menu without a confirmation dialog.
                byte theMacroid = DeviceBase.ObscMacroInfo[index].TheId;
                //删除
                macroInfos.Remove(macroInfos[index]);
                DeviceBase.ObscMacroPkg.Remove(DeviceBase.ObscMacroPkg[index]);
                int i = 0;
                foreach (var item in macroInfos)
                {
                    item.Index = String.Format("{0}", i + 1);
                    item.ID = i;
                    DeviceBase.ObscMacroPkg[i].macroInfo = item;
                    ++i;
                }

                if (index != 0 && index >= macroInfos.Count)
                {
                    index--;
                }
                lvMacro.SelectedIndex = index;
                DeleteMacroFile(theMacroid);
                foreach (DeviceBase dev in Global.AllDevices)
                {
                    dev.CheckMacroFunction();
                }

                if (macroInfos.Count == 0)
                {
                    btnDel.IsEnabled = btnExport.IsEnabled = false;
                }
            }
        }

        private void Dlg_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _mainWindow.Activate(); //MainWindow窗口激活
        }

        /// <summary>
        /// Input filter for the per-row delay boxes raised through ControlEventSetter. Enter moves
        /// focus to the next control, which runs tbDelay_LostFocus and commits the value.
        /// </summary>
        private void tbDelay_TextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if ("\r" == e.Text)
            {
                string str = tb.Text;
                tb.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                return;
            }
            // The text as it would read with the new input at the caret must be digits with at
            // most one dot, or a dot followed by digits. "12.5" is accepted and "1.2.3" is
            // refused.
            Regex regex = new Regex("^[.][0-9]+$|^[0-9]*[.]{0,1}[0-9]*$"); //禁止第一位输入小数点
            e.Handled = !regex.IsMatch(tb.Text.Insert(tb.SelectionStart, e.Text));
            tb.Text = tb.Text.Trim();
        }

        /// <summary>
        /// Each row's delay box carries its row index in Tag. Focusing it selects that row and
        /// turns drop handling off until the box loses focus.
        /// </summary>
        private void tbDelay_GetFocus(object sender, RoutedEventArgs e)
        {
            Control control = sender as Control;

            lvMacroData.SelectedIndex = (int)control.Tag; //防止Tab切换时焦点值不一致
            _dragMgr.SetDrop(false);
            _isIgnoreLostFucus = false;
        }

        /// <summary>
        /// Commits an edited row delay, unless _isIgnoreLostFucus was set by a toolbar action. A
        /// set flag skips exactly one commit and is then cleared. Text that is not numeric also
        /// goes to the else branch and clears the flag.
        /// </summary>
        private void tbDelay_LostFocus(object sender, RoutedEventArgs e)
        {
            _dragMgr.SetDrop(true);
            TextBox tb = sender as TextBox;
            string text = tb.Text;
            bool floatflag = Regex.IsMatch(text, @"^([0-9]{1,}[.][0-9]*)$");
            bool intflag = Regex.IsMatch(text, @"^([0-9]{1,})$");
            if (!_isIgnoreLostFucus && (floatflag || intflag))
            {
                int index = (int)tb.Tag;
                ObservableCollection<MacroData> macroDatas = lvMacroData.ItemsSource as ObservableCollection<MacroData>;

                if (null != macroDatas)
                {
                    // Nothing is written unless the value changed. DelayValue keeps any fraction,
                    // while the encoded delay is truncated, so 12.7 is stored as a u8 delay of 12.
                    double value = Convert.ToDouble(text);
                    if (value != macroDatas[index].DelayValue)
                    {
                        macroDatas[index].DelayValue = (float)value;
                        macroDatas[index].listDelay.Clear();
                        long delayValue = (long)value;
                        // The row's opcode is reclassified by size, the same way as in
                        // btnInsertEvent_Click, and its delay list is replaced by a single fixed
                        // value. For example, 70000 becomes u24.
                        if (delayValue <= 0xFF)
                        {
                            macroDatas[index].EventId = (byte)EventIndex.Delay_ms_u8;
                        }
                        else if (delayValue <= 0xFFFF)
                        {
                            macroDatas[index].EventId = (byte)EventIndex.Delay_ms_u16;
                        }
                        else if (delayValue <= 0xFFFFFF)
                        {
                            macroDatas[index].EventId = (byte)EventIndex.Delay_ms_u24;
                        }
                        macroDatas[index].listDelay.Add(new MacroData.DelayParam((uint)delayValue, 0));

                        // This commit writes the package and file directly and synchronously,
                        // instead of going through SaveMacro.
                        DeviceBase.ObscMacroPkg[lvMacro.SelectedIndex].macroData = macroDatas.Clone();
                        ExportMacro(DeviceBase.ObscMacroPkg[lvMacro.SelectedIndex]);
                    }
                }
            }
            else
            {
                _isIgnoreLostFucus = false;
            }
        }

        /// <summary>
        /// Subscribed to MainWindow.MouseDataArrived only while the page is loaded. It always
        /// returns IntPtr.Zero after parsing the report.
        /// </summary>
        public IntPtr MouseDataArrived(MOUSE_INPUT_DATA data)
        {
            ParseMouseData(data);

            return IntPtr.Zero;
        }

        /// <summary>
        /// Subscribed to MainWindow.KbdDataArrived only while the page is loaded. It always returns
        /// IntPtr.Zero after parsing the key report.
        /// </summary>
        public IntPtr KeyboardDataArrived(int vk, int usageId, UInt16 flags)
        {
            ParseKeyboardData(vk, usageId, flags);
            return IntPtr.Zero;
        }

        /// <summary>
        /// Keyboard reports serve two purposes. One is capturing a key for insertion while the
        /// insert box has focus in keyboard mode. The other is appending press and release steps
        /// while the state is Start. Reports with a null key code are ignored.
        /// </summary>
        private void ParseKeyboardData(int correctedVKey, int usageId, UInt16 flags)
        {
            if (correctedVKey == (int)VkCode.NULL || correctedVKey == (int)VkCode.EX_KEY_NULL)
            {
                return;
            }
            if (_insertEvent.EventType == InsertEventIndex.Keyboard && tbInsertParam.IsFocused)  //聚焦插入
            {
                // Bit 0 of flags set marks a release. Only presses are captured, and each capture
                // replaces _macroInsert with a press/release pair for that key and shows the key's
                // name.
                if ((flags & 0x01) != 0x01)
                {
                    string key = string.Format("{0}", KeysOperator.GetKeyString((byte)usageId));
                    tbInsertParam.Text = key;
                    _macroInsert.Clear();
                    MacroData macroData = new MacroData(Global.theme, (byte)EventIndex.KeyDown_1, key);
                    macroData.Keydown = true;
                    macroData.Keycode = usageId;
                    _macroInsert.Add(macroData);
                    MacroData macroDatad = new MacroData(Global.theme, (byte)EventIndex.KeyUp_2, key);
                    macroDatad.Keydown = false;
                    macroDatad.Keycode = usageId;
                    _macroInsert.Add(macroDatad);
                }
            }
            else if (Global.RecordState == Global.RecordStateIndex.Start) //录制
            {
                MacroData macroData = null;
                MacroData macroDatad = null;
                bool down = (flags & 0x01) != 0x01;

                // A press of the recording hotkey acts out a full record-button click, which moves
                // Start to Stop and saves. The hotkey itself is never recorded.
                if (_hotKeyId == usageId && down)
                {
                    btnRecord_PreviewMouseLeftButtonDown(null, null);
                    btnRecord_PreviewMouseLeftButtonUp(null, null);
                    return;
                }

                // Counts presses minus releases of this key in the rows already shown. A non-zero
                // count means the key is still held, so repeated press reports while it is held
                // down are ignored.
                if (down)
                {
                    int number = 0;
                    foreach (var macroData1 in _obscMacroDataRecord)
                    {
                        if (macroData1.Keycode == usageId)
                        {
                            if (macroData1.Keydown)
                                number++;
                            else
                                number--;
                        }
                    }
                    if (number != 0)
                        return;
                }

                // A delay step goes before each event unless the list is empty or the mode is
                // NoTime. The list includes pre-existing rows when appending, so the first
                // recorded key can then get a delay too.
                if (_obscMacroDataRecord.Count != 0 && _delayMode.Mode != DelayModeIndex.None)
                {
                    //根据延时
                    if (_delayMode.Mode == DelayModeIndex.Realtime)
                    {
                        // Realtime mode measures the milliseconds since _timePre and encodes them
                        // big-endian in the smallest size that fits. For example, 70000 ms is
                        // written as the u24 opcode followed by 0x01, 0x11 and 0x70. A larger gap
                        // adds no delay.
                        int timeCost;
                        TimerEx.GetTimeCost(_timePre, out timeCost);
                        if (timeCost <= 0xFF)
                        {
                            _recodingData.Add((byte)EventIndex.Delay_ms_u8);
                            _recodingData.Add((byte)(timeCost));
                            macroData = new MacroData(Global.theme, (byte)EventIndex.Delay_ms_u8, string.Format("{0}毫秒延时", (double)(timeCost)));
                            macroData.listDelay.Add(new MacroData.DelayParam((uint)timeCost, 0));
                        }
                        else if (timeCost <= 0xFFFF)
                        {
                            _recodingData.Add((byte)EventIndex.Delay_ms_u16);
                            _recodingData.Add((byte)(timeCost >> 8));
                            _recodingData.Add((byte)(timeCost));
                            macroData = new MacroData(Global.theme, (byte)EventIndex.Delay_ms_u16, string.Format("{0}毫秒延时", (double)(timeCost)));
                            macroData.listDelay.Add(new MacroData.DelayParam((uint)timeCost, 0));
                        }
                        else if (timeCost <= 0xFFFFFF)
                        {
                            _recodingData.Add((byte)EventIndex.Delay_ms_u24);
                            _recodingData.Add((byte)((int)(timeCost) >> 16));
                            _recodingData.Add((byte)((int)(timeCost) >> 8));
                            _recodingData.Add((byte)(timeCost));
                            macroData = new MacroData(Global.theme, (byte)EventIndex.Delay_ms_u24, string.Format("{0}毫秒延时", (double)(timeCost)));
                            macroData.listDelay.Add(new MacroData.DelayParam((uint)timeCost, 0));
                        }
                    }
                    else if (_delayMode.Mode == DelayModeIndex.Custom)
                    {
                        // Custom mode uses the fixed delay from _delayMode with the same size
                        // tiers. These rows use a fixed label string rather than the language keys
                        // that the mouse path uses.
                        long timeCost = (long)_delayMode.DelayValue;
                        if (timeCost <= 0xFF)
                        {
                            _recodingData.Add((byte)EventIndex.Delay_ms_u8);
                            _recodingData.Add((byte)(timeCost));
                            macroData = new MacroData(Global.theme, (byte)EventIndex.Delay_ms_u8, string.Format("{0}毫秒延时", (double)(timeCost)));
                            macroData.listDelay.Add(new MacroData.DelayParam((uint)timeCost, 0));
                        }
                        else if (timeCost <= 0xFFFF)
                        {
                            _recodingData.Add((byte)EventIndex.Delay_ms_u16);
                            _recodingData.Add((byte)(timeCost >> 8));
                            _recodingData.Add((byte)(timeCost));
                            macroData = new MacroData(Global.theme, (byte)EventIndex.Delay_ms_u16, string.Format("{0}毫秒延时", (double)(timeCost)));
                            macroData.listDelay.Add(new MacroData.DelayParam((uint)timeCost, 0));
                        }
                        else if (timeCost <= 0xFFFFFF)
                        {
                            _recodingData.Add((byte)EventIndex.Delay_ms_u24);
                            _recodingData.Add((byte)((int)(timeCost) >> 16));
                            _recodingData.Add((byte)((int)(timeCost) >> 8));
                            _recodingData.Add((byte)(timeCost));
                            macroData = new MacroData(Global.theme, (byte)EventIndex.Delay_ms_u24, string.Format("{0}毫秒延时", (double)(timeCost)));
                            macroData.listDelay.Add(new MacroData.DelayParam((uint)timeCost, 0));
                        }
                    }
                    else if (_delayMode.Mode == DelayModeIndex.Random)
                    {
                        // Random mode writes the minimum and maximum as two big-endian 16-bit
                        // values. For example, a range of 20 to 300 gives 0x00, 0x14, 0x01 and
                        // 0x2C.
                        _recodingData.Add((byte)EventIndex.Delay_ms_u8rand);
                        _recodingData.Add((byte)((int)(_delayMode.RandomMinValue) >> 8));
                        _recodingData.Add((byte)((int)(_delayMode.RandomMinValue) & 0xFF));
                        _recodingData.Add((byte)((int)(_delayMode.RandomMaxValue) >> 8));
                        _recodingData.Add((byte)((int)(_delayMode.RandomMaxValue) & 0xFF));
                        macroData = new MacroData(Global.theme, (byte)EventIndex.Delay_ms_u8rand, string.Format("{0} - {1} 毫秒随机延时", _delayMode.RandomMinValue, _delayMode.RandomMaxValue));
                        macroData.listDelay.Add(new MacroData.DelayParam((uint)_delayMode.RandomMinValue, (uint)_delayMode.RandomMaxValue));
                    }
                }

                // The key event is two bytes, the opcode followed by the low byte of the usage id.
                // The matching row carries the full usage id as its Keycode.
                if (down)
                {
                    _recodingData.Add((byte)EventIndex.KeyDown_1);
                    _recodingData.Add((byte)(usageId));
                    string key = string.Format("{0}", KeysOperator.GetKeyString((byte)(usageId)));
                    macroDatad = new MacroData(Global.theme, (byte)EventIndex.KeyDown_1, key);
                    macroDatad.Keydown = true;
                    macroDatad.Keycode = usageId;
                }
                else
                {
                    _recodingData.Add((byte)EventIndex.KeyUp_2);
                    _recodingData.Add((byte)(usageId));
                    string key = string.Format("{0}", KeysOperator.GetKeyString((byte)(usageId)));
                    macroDatad = new MacroData(Global.theme, (byte)EventIndex.KeyUp_2, key);
                    macroDatad.Keydown = false;
                    macroDatad.Keycode = usageId;
                }

                // The limit test counts the rows already shown, before this event's rows are
                // added. This event's bytes are already in _recodingData, so the stop that follows
                // filters them and builds the saved macro from them.
                if (JmDeviceBase.GetValidActionCount(_obscMacroDataRecord) > MAX_MACRO_ITEM) //录制项目统计
                {
                    btnRecord_PreviewMouseLeftButtonDown(null, null);
                    btnRecord_PreviewMouseLeftButtonUp(null, null);

                    // The limit message is posted from a background thread through
                    // Dispatcher.Invoke, so it can only run after this handler returns and the
                    // stop has been processed.
                    Thread th = new Thread(() =>
                    {
                        this.Dispatcher.Invoke(new ThreadStart(() =>
                        {
                            MsgBoxDlg msgBoxDlg = new MsgBoxDlg(LangLibrary.Language.GetText(LangKey.已达宏项目上限), "", (int)MsgButton.OK)
                            {
                                Topmost = true,
                                Owner = Global.MainWndHadle
                            };
                            msgBoxDlg.ShowDialog();
                        }));
                    })
                    {
                        IsBackground = true
                    };

                    th.Start();
                    return;
                }

                if (null != macroData)
                {
                    _obscMacroDataRecord.Add(macroData);
                    lvMacroData.ScrollIntoView(macroData);
                }

                if (null != macroDatad)
                {
                    macroDatad.Show = true;
                    _obscMacroDataRecord.Add(macroDatad);
                    lvMacroData.ScrollIntoView(macroDatad);
                }
                // The timing baseline is reset after every recorded key, so Realtime delays
                // measure the gap between consecutive events.
                TimerEx.GetCurrentTime(out _timePre);
            }
        }

        /// <summary>
        /// Mouse reports serve two purposes. One is capturing a button for insertion while the
        /// cursor is over the insert box in mouse mode. The other is recording button presses and
        /// releases while the state is Start.
        /// </summary>
        private void ParseMouseData(MOUSE_INPUT_DATA data)
        {
            if (_insertEvent.EventType == InsertEventIndex.Mouse && tbInsertParam.IsMouseOver)
            {
                // Only reports without movement are considered. Left, middle and right presses map
                // to button 0, 1 and 2 with mask bits 0x01, 0x02 and 0x04. When several bits are
                // set in one report, the later check wins.
                if (0 == data.LastX && 0 == data.LastY)
                {
                    byte value = byte.MaxValue;
                    int mouseState = 0;
                    if ((data.ButtonFlags & 0x01) != 0)
                    {
                        tbInsertParam.Text = LangLibrary.Language.GetText(LangKey.左击);
                        value = 0;
                        mouseState = 0x01;
                    }
                    if ((data.ButtonFlags & 0x04) != 0)
                    {
                        tbInsertParam.Text = LangLibrary.Language.GetText(LangKey.中击);
                        value = 1;
                        mouseState = 0x02;
                    }
                    if ((data.ButtonFlags & 0x10) != 0)
                    {
                        tbInsertParam.Text = LangLibrary.Language.GetText(LangKey.右击);
                        value = 2;
                        mouseState = 0x04;
                    }
                    // value stays at byte.MaxValue when no handled press bit is set, so the test
                    // passes only after a press. The capture becomes a press row carrying the mask
                    // bit, followed by a release row with mask 0, both using the Mouse_Down
                    // opcode.
                    if (value < 5)
                    {
                        _macroInsert.Clear();
                        MacroData macroDatad = new MacroData(Global.theme, (byte)EventIndex.Mouse_Down, string.Format("{0} {1}", LangLibrary.Language.GetText(LangKey.鼠标), LangLibrary.Language.GetText(MacroBase.MouseButtonLangKey[value])));
                        macroDatad.Keydown = true;
                        macroDatad.Keycode = value + (int)VkCode.EX_LBUTTON;
                        macroDatad.KeyState = mouseState;
                        MacroData macroDatadd = new MacroData(Global.theme, (byte)EventIndex.Mouse_Down, string.Format("{0} {1}", LangLibrary.Language.GetText(LangKey.鼠标), LangLibrary.Language.GetText(MacroBase.MouseButtonLangKey[value])));
                        macroDatadd.Keydown = false;
                        macroDatadd.Keycode = value + (int)VkCode.EX_LBUTTON;
                        macroDatadd.KeyState = 0;
                        _macroInsert.Add(macroDatad);
                        _macroInsert.Add(macroDatadd);
                    }
                }
            }
            else if (Global.RecordState == Global.RecordStateIndex.Start)
            {
                // When the limit is exceeded, recording stops. A left press waits 50 ms on a
                // background thread and stops only if the state is still Start. Any other report
                // stops at once and then shows the message if the state is Stop.
                if (JmDeviceBase.GetValidActionCount(_obscMacroDataRecord) > MAX_MACRO_ITEM) //录制项目统计
                {
                    if ((data.ButtonFlags & 0x01) != 0)
                    {
                        Thread th = new Thread(() =>
                        {
                            Thread.Sleep(50);
                            if (Global.RecordState == Global.RecordStateIndex.Start)
                            {
                                this.Dispatcher.Invoke(new ThreadStart(() =>
                                {
                                    btnRecord_PreviewMouseLeftButtonDown(null, null);
                                    btnRecord_PreviewMouseLeftButtonUp(null, null);

                                    MsgBoxDlg msgBoxDlg = new MsgBoxDlg(LangLibrary.Language.GetText(LangKey.已达宏项目上限), "", (int)MsgButton.OK)
                                    {
                                        Topmost = true,
                                        Owner = Global.MainWndHadle
                                    };
                                    msgBoxDlg.ShowDialog();
                                }));

                            }
                        })
                        {
                            IsBackground = true
                        };

                        th.Start();

                        return;
                    }

                    btnRecord_PreviewMouseLeftButtonDown(null, null);
                    btnRecord_PreviewMouseLeftButtonUp(null, null);

                    Thread thr = new Thread(() =>
                    {
                        if (Global.RecordState == Global.RecordStateIndex.Stop)
                        {
                            this.Dispatcher.Invoke(new ThreadStart(() =>
                            {
                                MsgBoxDlg msgBoxDlg = new MsgBoxDlg(LangLibrary.Language.GetText(LangKey.已达宏项目上限), "", (int)MsgButton.OK)
                                {
                                    Topmost = true,
                                    Owner = Global.MainWndHadle
                                };
                                msgBoxDlg.ShowDialog();
                            }));
                        }
                    })
                    {
                        IsBackground = true
                    };

                    thr.Start();

                    return;
                }
                MacroData macroData = null;
                MacroData macroDatad = null;

                int time_cost = 0;
                int xAbs = data.LastX;
                int yAbs = data.LastY;
                // Only reports with no movement and none of the other listed button flag bits
                // produce steps. Movement reports skip this block but still reach the timer reset
                // at the end.
                if (0 == xAbs && 0 == yAbs
                    && (data.ButtonFlags & 0x400) == 0x00 && (data.ButtonFlags & 0x800) == 0x00
                    && (data.ButtonFlags & 0x100) == 0x00 && (data.ButtonFlags & 0x200) == 0x00
                    && (data.ButtonFlags & 0x40) == 0x00 && (data.ButtonFlags & 0x80) == 0x00)
                {
                    // The first recorded mouse event only sets the timing baseline. The delay
                    // before each later event follows the same Realtime, Custom and Random
                    // encodings as the keyboard path.
                    if (0 == _recodingData.Count)
                    {
                        TimerEx.GetCurrentTime(out _timePre);
                    }
                    else if (_delayMode.Mode != DelayModeIndex.None)
                    {
                        //根据延时模式产生动作
                        if (_delayMode.Mode == DelayModeIndex.Realtime)
                        {
                            TimerEx.GetTimeCost(_timePre, out time_cost);
                            if (time_cost <= 0xFF)
                            {
                                _recodingData.Add((byte)EventIndex.Delay_ms_u8);
                                _recodingData.Add((byte)(time_cost));
                                macroData = new MacroData(Global.theme, (byte)EventIndex.Delay_ms_u8, string.Format("{0} {1} {2}", (double)(time_cost), LangLibrary.Language.GetText(LangKey.Ms), LangLibrary.Language.GetText(LangKey.延迟)));
                                macroData.listDelay.Add(new MacroData.DelayParam((uint)time_cost, 0));
                            }
                            else if (time_cost <= 0xFFFF)
                            {
                                _recodingData.Add((byte)EventIndex.Delay_ms_u16);
                                _recodingData.Add((byte)(time_cost >> 8));
                                _recodingData.Add((byte)(time_cost));
                                macroData = new MacroData(Global.theme, (byte)EventIndex.Delay_ms_u16, string.Format("{0} {1} {2}", (double)(time_cost), LangLibrary.Language.GetText(LangKey.Ms), LangLibrary.Language.GetText(LangKey.延迟)));
                                macroData.listDelay.Add(new MacroData.DelayParam((uint)time_cost, 0));
                            }
                            else if (time_cost <= 0xFFFFFF)
                            {
                                _recodingData.Add((byte)EventIndex.Delay_ms_u24);
                                _recodingData.Add((byte)((int)(time_cost) >> 16));
                                _recodingData.Add((byte)((int)(time_cost) >> 8));
                                _recodingData.Add((byte)(time_cost));
                                macroData = new MacroData(Global.theme, (byte)EventIndex.Delay_ms_u24, string.Format("{0} {1} {2}", (double)(time_cost), LangLibrary.Language.GetText(LangKey.Ms), LangLibrary.Language.GetText(LangKey.延迟)));
                                macroData.listDelay.Add(new MacroData.DelayParam((uint)time_cost, 0));
                            }
                        }
                        else if (_delayMode.Mode == DelayModeIndex.Custom)
                        {
                            time_cost = (int)_delayMode.DelayValue;
                            if (time_cost <= 0xFF)
                            {
                                _recodingData.Add((byte)EventIndex.Delay_ms_u8);
                                _recodingData.Add((byte)(time_cost));
                                macroData = new MacroData(Global.theme, (byte)EventIndex.Delay_ms_u8, string.Format("{0} {1} {2}", (double)(time_cost), LangLibrary.Language.GetText(LangKey.Ms), LangLibrary.Language.GetText(LangKey.延迟)));
                                macroData.listDelay.Add(new MacroData.DelayParam((uint)time_cost, 0));
                            }
                            else if (time_cost <= 0xFFFF)
                            {
                                _recodingData.Add((byte)EventIndex.Delay_ms_u16);
                                _recodingData.Add((byte)(time_cost >> 8));
                                _recodingData.Add((byte)(time_cost));
                                macroData = new MacroData(Global.theme, (byte)EventIndex.Delay_ms_u16, string.Format("{0} {1} {2}", (double)(time_cost), LangLibrary.Language.GetText(LangKey.Ms), LangLibrary.Language.GetText(LangKey.延迟)));
                                macroData.listDelay.Add(new MacroData.DelayParam((uint)time_cost, 0));
                            }
                            else if (time_cost <= 0xFFFFFF)
                            {
                                _recodingData.Add((byte)EventIndex.Delay_ms_u24);
                                _recodingData.Add((byte)((int)(time_cost) >> 16));
                                _recodingData.Add((byte)((int)(time_cost) >> 8));
                                _recodingData.Add((byte)(time_cost));
                                macroData = new MacroData(Global.theme, (byte)EventIndex.Delay_ms_u24, string.Format("{0} {1} {2}", (double)(time_cost), LangLibrary.Language.GetText(LangKey.Ms), LangLibrary.Language.GetText(LangKey.延迟)));
                                macroData.listDelay.Add(new MacroData.DelayParam((uint)time_cost, 0));
                            }
                        }
                        else if (_delayMode.Mode == DelayModeIndex.Random)
                        {
                            _recodingData.Add((byte)EventIndex.Delay_ms_u8rand);
                            _recodingData.Add((byte)((int)(_delayMode.RandomMinValue) >> 8));
                            _recodingData.Add((byte)((int)(_delayMode.RandomMinValue) & 0xFF));
                            _recodingData.Add((byte)((int)(_delayMode.RandomMaxValue) >> 8));
                            _recodingData.Add((byte)((int)(_delayMode.RandomMaxValue) & 0xFF));
                            macroData = new MacroData(Global.theme, (byte)EventIndex.Delay_ms_u8rand, string.Format("{0} - {1} {2} {3}",
                                _delayMode.RandomMinValue, _delayMode.RandomMaxValue, LangLibrary.Language.GetText(LangKey.Ms), LangLibrary.Language.GetText(LangKey.毫秒随机)));
                            macroData.listDelay.Add(new MacroData.DelayParam((uint)_delayMode.RandomMinValue, (uint)_delayMode.RandomMaxValue));
                        }

                    }
                    // Each button change updates _mouseButtonState and stores the whole mask after
                    // a Mouse_Down opcode. Left press, right press, left release, right release
                    // gives masks 0x01, 0x05, 0x04 and 0x00. VerifyMacroKeyData relies on this
                    // mask reaching zero to close a mouse pair.
                    if ((data.ButtonFlags & 0x01) != 0) //左按键按下
                    {
                        _recodingData.Add((byte)EventIndex.Mouse_Down); //按下指令
                        _mouseButtonState |= 0x01;
                        _recodingData.Add((byte)_mouseButtonState);
                        byte key = 0;
                        macroDatad = new MacroData(Global.theme, (byte)EventIndex.Mouse_Down,
                            string.Format("{0} {1}", LangLibrary.Language.GetText(LangKey.鼠标), LangLibrary.Language.GetText(MacroBase.MouseButtonLangKey[key])));
                        macroDatad.Keydown = true;
                        macroDatad.Keycode = key + (int)VkCode.EX_LBUTTON;
                        macroDatad.KeyState = _mouseButtonState;
                    }
                    if ((data.ButtonFlags & 0x02) != 0) //左按键弹起
                    {
                        _recodingData.Add((byte)EventIndex.Mouse_Down); //按下指令
                        _mouseButtonState &= (~0x01);
                        _recodingData.Add((byte)_mouseButtonState);
                        byte key = 0;
                        macroDatad = new MacroData(Global.theme, (byte)EventIndex.Mouse_Down,
                            string.Format("{0} {1}", LangLibrary.Language.GetText(LangKey.鼠标), LangLibrary.Language.GetText(MacroBase.MouseButtonLangKey[key])));
                        macroDatad.Keydown = false;
                        macroDatad.Keycode = key + (int)VkCode.EX_LBUTTON;
                        macroDatad.KeyState = _mouseButtonState;
                    }
                    if ((data.ButtonFlags & 0x04) != 0) //中按键按下
                    {
                        _recodingData.Add((byte)EventIndex.Mouse_Down); //按下指令
                        _mouseButtonState |= 0x02;
                        _recodingData.Add((byte)_mouseButtonState);
                        byte key = 1;
                        macroDatad = new MacroData(Global.theme, (byte)EventIndex.Mouse_Down,
                            string.Format("{0} {1}", LangLibrary.Language.GetText(LangKey.鼠标), LangLibrary.Language.GetText(MacroBase.MouseButtonLangKey[key])));
                        macroDatad.Keydown = true;
                        macroDatad.Keycode = key + (int)VkCode.EX_LBUTTON;
                        macroDatad.KeyState = _mouseButtonState;
                    }
                    if ((data.ButtonFlags & 0x08) != 0) //中按键弹起
                    {
                        _recodingData.Add((byte)EventIndex.Mouse_Down); //按下指令
                        _mouseButtonState &= (~0x02);
                        _recodingData.Add((byte)_mouseButtonState);
                        byte key = 1;
                        macroDatad = new MacroData(Global.theme, (byte)EventIndex.Mouse_Down,
                            string.Format("{0} {1}", LangLibrary.Language.GetText(LangKey.鼠标), LangLibrary.Language.GetText(MacroBase.MouseButtonLangKey[key])));
                        macroDatad.Keydown = false;
                        macroDatad.Keycode = key + (int)VkCode.EX_LBUTTON;
                        macroDatad.KeyState = _mouseButtonState;
                    }
                    if ((data.ButtonFlags & 0x10) != 0) //右按键按下
                    {
                        _recodingData.Add((byte)EventIndex.Mouse_Down); //按下指令
                        _mouseButtonState |= 0x04;
                        _recodingData.Add((byte)_mouseButtonState);
                        byte key = 2;
                        macroDatad = new MacroData(Global.theme, (byte)EventIndex.Mouse_Down,
                            string.Format("{0} {1}", LangLibrary.Language.GetText(LangKey.鼠标), LangLibrary.Language.GetText(MacroBase.MouseButtonLangKey[key])));
                        macroDatad.Keydown = true;
                        macroDatad.Keycode = key + (int)VkCode.EX_LBUTTON;
                        macroDatad.KeyState = _mouseButtonState;
                    }
                    if ((data.ButtonFlags & 0x20) != 0) //右按键弹起
                    {
                        _recodingData.Add((byte)EventIndex.Mouse_Down); //按下指令
                        _mouseButtonState &= (~0x04);
                        _recodingData.Add((byte)_mouseButtonState);
                        byte key = 2;
                        macroDatad = new MacroData(Global.theme, (byte)EventIndex.Mouse_Down,
                            string.Format("{0} {1}", LangLibrary.Language.GetText(LangKey.鼠标), LangLibrary.Language.GetText(MacroBase.MouseButtonLangKey[key])));
                        macroDatad.Keydown = false;
                        macroDatad.Keycode = key + (int)VkCode.EX_LBUTTON;
                        macroDatad.KeyState = _mouseButtonState;
                    }
                }

                // Each flag block replaces macroDatad, so when one report carries several button
                // changes, all their bytes are recorded but only the last change gets a row.
                if (null != macroData)
                {
                    _obscMacroDataRecord.Add(macroData);
                    lvMacroData.ScrollIntoView(macroData);
                }
                if (null != macroDatad)
                {
                    macroDatad.Show = true;
                    _obscMacroDataRecord.Add(macroDatad);
                    lvMacroData.ScrollIntoView(macroDatad);
                }
                // This runs for every report while recording, movement included, so a Realtime
                // delay counts from the latest mouse report of any kind.
                TimerEx.GetCurrentTime(out _timePre);
            }
        }

        /// <summary>
        /// Moves the selected row up one place. The row to move is guaranteed by the enabling rules
        /// in lvMacroData_SelectionChanged, not checked here. Undo is recorded before the move, and
        /// links are rebuilt before the buttons are refreshed and the list saved.
        /// </summary>
        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            int index = lvMacroData.SelectedIndex;
            ObservableCollection<MacroData> datas = lvMacroData.ItemsSource as ObservableCollection<MacroData>;
            _macroOperate.MacroRecord(datas);
            datas.Move(index, index - 1);
            lvMacroData.SelectedIndex = index - 1;
            UpdateMacroData(lvMacroData);
            lvMacroData_SelectionChanged(lvMacroData, null);
            SaveMacro();
        }

        /// <summary>
        /// Moves the selected row down one place, with the same guarantees and order of steps as
        /// btnUp_Click.
        /// </summary>
        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            int index = lvMacroData.SelectedIndex;
            ObservableCollection<MacroData> datas = lvMacroData.ItemsSource as ObservableCollection<MacroData>;
            _macroOperate.MacroRecord(datas);
            datas.Move(index, index + 1);
            lvMacroData.SelectedIndex = index + 1;
            UpdateMacroData(lvMacroData);
            lvMacroData_SelectionChanged(lvMacroData, null);
            SaveMacro();
        }

        private void btnInsert_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Asks _macroOperate for the reloaded rows. Unbinding and then rebinding makes the list
        /// show the returned collection even when it is the same instance. The result is then
        /// saved.
        /// </summary>
        private void btnReload_Click(object sender, RoutedEventArgs e)
        {
            _isIgnoreLostFucus = true;
            var datas = lvMacroData.ItemsSource as ObservableCollection<MacroData>;
            var reloadDatas = _macroOperate.Reload(datas);
            lvMacroData.ItemsSource = null;
            lvMacroData.ItemsSource = reloadDatas;
            SaveMacro();
        }

        /// <summary>
        /// Replaces the list with _macroOperate's undo result and saves it. _isIgnoreLostFucus
        /// stops a pending row delay commit from acting on the replaced rows.
        /// </summary>
        private void btnUndo_Click(object sender, RoutedEventArgs e)
        {
            _isIgnoreLostFucus = true;
            var datas = lvMacroData.ItemsSource as ObservableCollection<MacroData>;
            var undoDatas = _macroOperate.Undo(datas);
            lvMacroData.ItemsSource = null;
            lvMacroData.ItemsSource = undoDatas;
            SaveMacro();
        }

        /// <summary>
        /// Replaces the list with _macroOperate's redo result and saves it, the same way as undo.
        /// </summary>
        private void btnRedo_Click(object sender, RoutedEventArgs e)
        {
            _isIgnoreLostFucus = true;
            var datas = lvMacroData.ItemsSource as ObservableCollection<MacroData>;
            var redoDatas = _macroOperate.Redo(datas);
            lvMacroData.ItemsSource = null;
            lvMacroData.ItemsSource = redoDatas;

            SaveMacro();
        }

        /// <summary>
        /// Duplicates the selected step right after it, by preparing _macroInsert and inserting in
        /// tail mode. Press and release steps are copied as complete new pairs, so the copy never
        /// leaves an unmatched half.
        /// </summary>
        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            _isIgnoreLostFucus = true;
            int index = lvMacroData.SelectedIndex;
            if (-1 == index)
            {
                return;
            }
            ObservableCollection<MacroData> datas = lvMacroData.ItemsSource as ObservableCollection<MacroData>;
            _macroOperate.MacroRecord(datas);
            _macroInsert.Clear();
            MacroData copyMacroData = datas[index];
            if (copyMacroData.EventId == (byte)EventIndex.Mouse_Down)
            {
                // The button number is the Keycode offset from EX_LBUTTON. Buttons 0 to 4 become a
                // press with mask 1 shifted left by the button number, so middle button 1 gives
                // 0x02, followed by a release with mask 0. Button 5 is copied as a single row.
                byte key = (byte)(copyMacroData.Keycode - (int)VkCode.EX_LBUTTON);
                if (key < 5)
                {
                    MacroData macroData = new MacroData(Global.theme, 1, string.Format("{0} {1}", LangLibrary.Language.GetText(LangKey.鼠标), LangLibrary.Language.GetText(MacroBase.MouseButtonLangKey[key])));
                    macroData.Keydown = true;
                    macroData.Keycode = key + (int)VkCode.EX_LBUTTON;
                    macroData.KeyState = 1 << key;
                    MacroData macroDatad = new MacroData(Global.theme, 1, string.Format("{0} {1}", LangLibrary.Language.GetText(LangKey.鼠标), LangLibrary.Language.GetText(MacroBase.MouseButtonLangKey[key])));
                    macroDatad.Keydown = false;
                    macroDatad.Keycode = key + (int)VkCode.EX_LBUTTON;
                    macroDatad.KeyState = 0;
                    _macroInsert.Add(macroData);
                    _macroInsert.Add(macroDatad);
                }
                else if (key < 6)
                {
                    MacroData macroData = new MacroData(Global.theme, 2, copyMacroData.Name);
                    macroData.Keydown = copyMacroData.Keydown;
                    macroData.Keycode = key + (int)VkCode.EX_LBUTTON;
                    _macroInsert.Add(macroData);
                }
            }
            else if (copyMacroData.EventId == (byte)EventIndex.KeyDown_1 || copyMacroData.EventId == (byte)EventIndex.KeyUp_2)
            {
                // A key press or release is copied as a fresh press/release pair for the same
                // usage id. Any other step is inserted as a Clone of the selected row.
                int keycode = copyMacroData.Keycode;
                string key = string.Format("{0}", KeysOperator.GetKeyString((byte)(keycode)));
                MacroData macroData = new MacroData(Global.theme, (byte)EventIndex.KeyDown_1, key);
                macroData.Keydown = true;
                macroData.Keycode = keycode;
                _macroInsert.Add(macroData);
                MacroData macroDatad = new MacroData(Global.theme, (byte)EventIndex.KeyUp_2, key);
                macroDatad.Keydown = false;
                macroDatad.Keycode = keycode;
                _macroInsert.Add(macroDatad);
            }
            else
            {
                _macroInsert.Add(copyMacroData.Clone());
            }

            InsertMacroItem(lvMacroData, 1, _macroInsert);
            SaveMacro();
        }

        /// <summary>
        /// Deletes the selected step. When the step is linked, its partner is removed too, so no
        /// unmatched press or release is left behind.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            _isIgnoreLostFucus = true;
            int index = lvMacroData.SelectedIndex;
            if (-1 == index)
            {
                return;
            }

            ObservableCollection<MacroData> datas = lvMacroData.ItemsSource as ObservableCollection<MacroData>;
            _macroOperate.MacroRecord(datas); //记录
            int linkId = datas[index].LinkId;
            int decreaseIndex = 1;
            if (-1 != linkId)
            {
                var data1 = datas[index];
                var data2 = datas[linkId];

                datas.Remove(data1);
                datas.Remove(data2);
                decreaseIndex = 2;
            }
            else
            {
                datas.Remove(datas[index]);
            }

            UpdateMacroData(lvMacroData);
            // The selection stays at the same position if a row is still there, otherwise it steps
            // back by the number of rows removed. For example, removing a linked pair at 1 and 3
            // from 4 rows leaves 2 rows and selects 0. An emptied list selects -1.
            int selectIndex = 0;
            if (index < datas.Count)
            {
                selectIndex = index;
            }
            else
            {
                selectIndex = (datas.Count - decreaseIndex) < 0 ? -1 : (datas.Count - decreaseIndex);
            }
            lvMacroData.SelectedIndex = selectIndex;

            SaveMacro();
        }

        /// <summary>
        /// Asks for confirmation, then records undo, empties the list, relinks, saves and disables
        /// Clear. Cancelling changes nothing.
        /// </summary>
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            _isIgnoreLostFucus = true;
            if (lvMacro.SelectedIndex == -1)
            {
                btnClear.IsEnabled = false;
                return;
            }

            MacroInfo macroInfo = lvMacro.SelectedItem as MacroInfo;
            MsgBoxDlg msgBoxDlg = new MsgBoxDlg(String.Format("{0}",
                LangLibrary.Language.GetText(LangKey.确认清空动作)), macroInfo.Name, (int)MsgButton.YesNo)
            {
                ShowInTaskbar = false, //不显示在任务栏
                Owner = _mainWindow //继承父窗口
            };
            if (msgBoxDlg.ShowDialog() == true)
            {
                ObservableCollection<MacroData> datas = lvMacroData.ItemsSource as ObservableCollection<MacroData>;
                _macroOperate.MacroRecord(datas); //记录

                datas.Clear();
                UpdateMacroData(lvMacroData);
                int selectIndex = -1;
                lvMacroData.SelectedIndex = selectIndex;
                SaveMacro();
                btnClear.IsEnabled = false;
            }
        }

        /// <summary>
        /// Checking the default-delay option focuses its box with the text selected, ready to type
        /// over.
        /// </summary>
        private void chkbDelayDefalut_Checked(object sender, RoutedEventArgs e)
        {
            tbDelay.Focus();
            tbDelay.SelectAll();
        }

        /// <summary>
        /// Resets the insert box for the chosen type. Delay starts as editable "10", while key and
        /// mouse start empty with the matching capture style. Focus moves to the box except on the
        /// first call from InitParameters.
        /// </summary>
        private void chkbInsertEvent_Checked(object sender, RoutedEventArgs e)
        {
            if (_insertEvent.EventType == InsertEventIndex.Delay)
            {
                tbInsertParam.Visibility = Visibility.Visible;
                if (!_isFirstLoadPage) //不是第一次加载页面，要聚焦设置
                {
                    tbInsertParam.Focus();
                }
                _isFirstLoadPage = false;
                tbInsertParam.SelectAll();
                tbInsertParam.Text = "10";
            }
            else //键盘录入，不可以编辑
            {
                tbInsertParam.Visibility = Visibility.Visible;
                if (!_isFirstLoadPage) //不是第一次加载页面，要聚焦设置
                {
                    tbInsertParam.Focus();
                }
                _isFirstLoadPage = false;
                tbInsertParam.SelectAll();
                tbInsertParam.Text = "";
                if (_insertEvent.EventType == InsertEventIndex.Mouse)
                {
                    tbInsertParam.Style = (Style)FindResource("ButtonCaptureTextBoxStyle");
                }
                else
                {
                    tbInsertParam.Style = (Style)FindResource("KeyCaptureTextBoxStyle");
                }
            }
        }

        /// <summary>
        /// In key and mouse modes the box is read-only and BlockHotKeys is turned on while it has
        /// focus. In those modes captured input only shows in the box; it is not typed into it.
        /// tbInsertParam_LostFocus always turns the block off.
        /// </summary>
        private void tbInsertParam_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (_insertEvent.EventType == InsertEventIndex.Keyboard)
            {
                tb.IsReadOnly = true;
                DataSource.BlockHotKeys(MainWindow.Handle, true);
            }
            else if (_insertEvent.EventType == InsertEventIndex.Mouse)
            {
                tb.IsReadOnly = true;
                DataSource.BlockHotKeys(MainWindow.Handle, true);
            }
            else if (_insertEvent.EventType == InsertEventIndex.Delay)
            {
                tb.IsReadOnly = false;
            }
        }

        private void tbInsertParam_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            bool focus = tb.IsFocused;
            DataSource.BlockHotKeys(MainWindow.Handle, false);
        }

        /// <summary>
        /// Insert is enabled only with non-empty text, a selected macro and an enabled Record
        /// button. A delay of 0 is refused. The five-digit filter keeps the text within
        /// Convert.ToInt32's range.
        /// </summary>
        private void tbInsertParam_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (_insertEvent.EventType != InsertEventIndex.Cursor)
            {
                bool flag = tb.Text.Length != 0 && !(lvMacro.SelectedIndex < 0);
                if (flag && _insertEvent.EventType == InsertEventIndex.Delay)
                {
                    int insertValue;
                    flag = int.TryParse(tb.Text, out insertValue) && insertValue != 0;
                }
                btnInsertEvent.IsEnabled = flag && btnRecord.IsEnabled;
            }
        }

        /// <summary>
        /// Filter for the default delay box. Enter clamps a one to five digit value to
        /// MAX_DELAY_TIME, replaces any other text with "10", and moves focus away.
        /// </summary>
        private void tbDelay_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox tb = sender as TextBox;

            string str = e.Text;
            string tbStr = tb.Text;
            if ("\r" == str)
            {
                if (tbStr != "" && Regex.IsMatch(tbStr, @"^[0-9]{0,5}$")) //"\d" 或 "[0-9]"
                {
                    double tbIntValue = Math.Round(double.Parse(tbStr));
                    if (tbIntValue < 0) tb.Text = "10";
                    if (tbIntValue > MAX_DELAY_TIME) tb.Text = MAX_DELAY_TIME.ToString();
                }
                else
                {
                    tb.Text = "10";
                }
                chkbDelayDefalut.Focus();
                return;
            }
            // A keystroke is accepted only if it is a single digit and the text with the selection
            // replaced by it is at most five digits. "9999" plus 9 is accepted, and a sixth digit
            // is refused.
            bool match = Regex.IsMatch(str, "^[0-9]$"); //"\d" 或 "[0-9]"
            if (match)
            {
                string insertStr = tbStr.Remove(tb.SelectionStart, tb.SelectionLength).Insert(tb.SelectionStart, str);
                match = Regex.IsMatch(insertStr, "^[0-9]{0,5}$"); //"\d" 或 "[0-9]"
            }
            e.Handled = !match;
        }

        /// <summary>
        /// Same digit filter as tbDelay_PreviewTextInput, applied to the insert box. Enter is
        /// handled only in Delay mode. In key and mouse modes, Enter is passed on unhandled.
        /// </summary>
        private void tbInsertParam_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox tb = sender as TextBox;

            string str = e.Text;
            string tbStr = tb.Text;
            if ("\r" == str)
            {
                if (_insertEvent.EventType == InsertEventIndex.Delay)
                {
                    if (tbStr != "" && Regex.IsMatch(tbStr, @"^[0-9]{0,5}$")) //"\d" 或 "[0-9]"
                    {
                        double tbIntValue = Math.Round(double.Parse(tbStr));
                        if (tbIntValue < 0) tb.Text = "10";
                        if (tbIntValue > MAX_DELAY_TIME) tb.Text = MAX_DELAY_TIME.ToString();
                    }
                    else
                    {
                        tb.Text = "10";
                    }
                    chkbInsertDelay.Focus();
                    return;
                }
            }
            else
            {
                bool match = Regex.IsMatch(str, "^[0-9]$"); //"\d" 或 "[0-9]"
                if (match)
                {
                    string insertStr = tbStr.Remove(tb.SelectionStart, tb.SelectionLength).Insert(tb.SelectionStart, str);
                    match = Regex.IsMatch(insertStr, "^[0-9]{0,5}$"); //"\d" 或 "[0-9]"
                }
                e.Handled = !match;
            }


        }
    }
}
