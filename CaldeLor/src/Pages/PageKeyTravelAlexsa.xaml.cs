/*
 * Shows and edits key travel depths on a keyboard device. The page reads a travel mode and a
 * 385-byte travel table from the device through ITravelAlexsa, keeping the table in display units
 * (8 to 72). Modes 0 to 2 are global levels set by the radio buttons, and modes 4 to 6 are custom
 * blocks chosen in the combo box. The embedded product page reports selected keys through a static
 * event, and TravelValue, bound to the slider and text box, holds the depth to apply. Save writes
 * the edited table back and keeps one earlier copy so Cancel can restore it; language, theme and
 * profile events re-read the device and refresh the controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using LangLibrary;
using CaldeLor.Pages;
using BelteTor;
using CaldeLor.Pages.Keyboard;
using System.Drawing;
using System.Windows.Threading;

namespace CaldeLor.Pages
{
    public partial class PageKeyTravelAlexsa : PageKeyTravel
    {
        #region Members
        /// <summary>
        /// Profile id last loaded by the unchanged-language branch of LanguageChanged; a different
        /// current profile there triggers a re-read from the device.
        /// </summary>
        private byte _profileId = 0;
        /// <summary>
        /// Device travel mode: 0 to 2 are the global levels, and 4 to 6 are custom blocks 1 to 3,
        /// shown as combo indices 1 to 3.
        /// </summary>
        private byte _travelMode = 0;
        /// <summary>
        /// Travel table in display units: byte 0 holds 4, then three 128-byte blocks (indices
        /// 1-128, 129-256, 257-384), one per custom mode, indexed by key matrix id.
        /// </summary>
        private byte[] _travelData = null;
        /// <summary>
        /// Mode to restore on Cancel; it is set by the radio buttons and by a successful Save.
        /// </summary>
        private byte _travelModeBackup = 0;
        /// <summary>
        /// Table restored by Cancel; a successful Save replaces it with the table as it was before
        /// that save, so only one step can be undone.
        /// </summary>
        private byte[] _travelDataBackup = null;
        private List<int> _selectedMatrixId = null;
        private PageProductTravel _pageProduct = null;
        /// <summary>
        /// Backing field for TravelValue, kept in the 8 to 72 range by the setter.
        /// </summary>
        private int _travelValue = 0;
        /// <summary>
        /// LanguageChanged compares this with the current language id, and rebuilds the texts and
        /// combo items only while the two differ.
        /// </summary>
        LanguageIndex _langIndex = (LanguageIndex)255;
        #endregion

        #region Constructure
        public PageKeyTravelAlexsa(MainWindow mainWindow, DeviceBase device) : base()
        {
            // Runs before InitPage, because InitPage sets properties on the named controls that it
            // creates.
            InitializeComponent();

            InitParam(mainWindow, device);

            InitPage();

            this.Loaded += PageKeyTravel_Loaded;
            this.Unloaded += PageFunction_Unloaded;
        }

        private MainWindow _mainWindow
        {
            get
            {
                return this._mainWnd as MainWindow;
            }
        }
        #endregion

        #region IPageChild
        /// <summary>
        /// Depth applied to the selected keys on Save, bound two-way to the slider and the text
        /// box.
        /// </summary>
        public int TravelValue
        {
            get => _travelValue;
            set
            {
                // Out-of-range input is clamped, not rejected: typing 127 stores 72, and typing 3
                // stores 8.
                if (value > 72)
                {
                    value = 72;
                }
                else if (value < 8)
                {
                    value = 8;
                }
                if (_travelValue != value)
                {
                    _travelValue = value;
                    NotifyPropertyChanged("TravelValue");
                    // Any change to the value re-enables Save, but only while at least one key is
                    // selected.
                    btnSave.IsEnabled = _selectedMatrixId != null && _selectedMatrixId.Count > 0;
                }
            }
        }

        /// <summary>
        /// Static and global events are subscribed here and released in PageFunction_Unloaded, so a
        /// page that has left the visual tree stops receiving them.
        /// </summary>
        private void PageKeyTravel_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageChanged();
            ThemeChanged();

            PageProductTravel.CanvasMouseLeftButtonUp += Canvas_LeftMouseButtonUp;
            cmbbTravelMode.SelectionChanged += CmbbTravelMode_SelectionChanged;
            fm.ProfileSelectedChanged += ProfileSelectedChanged;
            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;
        }

        private void PageFunction_Unloaded(object sender, RoutedEventArgs e)
        {
            cmbbTravelMode.SelectionChanged -= CmbbTravelMode_SelectionChanged;
            PageProductTravel.CanvasMouseLeftButtonUp -= Canvas_LeftMouseButtonUp;
            // The profile handler is detached from this page's device.
            if (fm != null)
            {
                fm.ProfileSelectedChanged -= ProfileSelectedChanged;
            }
            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;
        }

        /// <summary>
        /// Keeps a copy of the selected matrix ids, so later changes to the caller's list do not
        /// affect Save. With exactly one key selected, the slider shows that key's stored depth in
        /// the active custom block.
        /// </summary>
        private void Canvas_LeftMouseButtonUp(List<int> selKeys)
        {
            _selectedMatrixId = new List<int>(selKeys);

            if (selKeys.Count == 0)
            {
                btnSave.IsEnabled = false;
                return;
            }
            else if (selKeys.Count == 1)
            {
                btnSave.IsEnabled = true;
                if (_travelData != null)
                {
                    int k = this.cmbbTravelMode.SelectedIndex;
                    if (k >= 1 && k < 4)
                    {
                        byte[] travelData = new byte[128];

                        // Copies the 128-byte block of the selected custom mode: combo index 2
                        // gives offset 129, so key 5 reads _travelData[134].
                        Buffer.BlockCopy(_travelData, (k - 1) * 128 + 1, travelData, 0, 128);
                        this.TravelValue = travelData[selKeys[0]];
                    }
                }
            }
            else
            {
                btnSave.IsEnabled = true;
            }
        }

        /// <summary>
        /// Reads the current profile's mode and the raw table from the device, converts the raw
        /// table to display units and keeps a matching backup. If a read fails, the previous values
        /// stay.
        /// </summary>
        public void GetTravelMode()
        {
            ITravelAlexsa _itravel = this.fm as ITravelAlexsa;
            if (_itravel != null)
            {
                byte profileID = this._currentProfile.ProfileId;
                byte mode;
                if (_itravel.GetTravelMode(profileID, out mode))
                {
                    this._travelMode = mode;
                }
                byte[] data;
                if (_itravel.ReadTravelData(out data))
                {
                    this._travelData = new byte[data.Length];
                    this._travelDataBackup = new byte[data.Length];

                    // Byte 0 is always set to 4 here, and is not copied from the device data.
                    _travelData[0] = 4;
                    // Converts indices 1 to 384 by 80 minus the raw byte, then clamps: raw 30
                    // gives 50, raw 0 gives 80 then 72, and raw 78 gives 2 then 8.
                    for (int i = 385, j = 1; j < i; j++)
                    {
                        int travel = 80 - data[j];
                        if (travel > 72)
                        {
                            travel = 72;
                        }
                        else if (travel < 8)
                        {
                            travel = 8;
                        }
                        this._travelData[j] = (byte)travel;
                    }
                    Buffer.BlockCopy(this._travelData, 0, this._travelDataBackup, 0, data.Length);
                }
            }
        }

        private void FrameDetailMenu_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Allows only new navigations; back, forward and refresh requests are cancelled.
            e.Cancel = (e.NavigationMode != NavigationMode.New);
        }

        private void CmbbTravelMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            // Acts only when the change comes from the open drop-down, so index changes made in
            // code by SetParamControllerByMode do not redraw the key labels again.
            if (cb.IsDropDownOpen == true)
            {
                SetParamController(cb.SelectedIndex, true);
            }
        }

        /// <summary>
        /// Also runs on Loaded. When the language has not changed, it re-reads the device only if
        /// the profile has changed, then refreshes the function parameters and the product page.
        /// </summary>
        public void LanguageChanged()
        {
            IInputDevice _iinput = fm as IInputDevice;
            if (_langIndex == LangLibrary.Language.LangId)
            {
                if (_profileId != this._currentProfile.ProfileId)
                {
                    _profileId = this._currentProfile.ProfileId;
                    GetTravelMode();
                    SetParamControllerByMode(_travelMode);
                }
                _iinput.GetFunctionParam();
                if (this._pageProduct != null)
                {
                    // Passes the current mode and table to the product page so its key display
                    // matches the device.
                    this._pageProduct.InitButtonInfo(fm, _travelMode, _travelData);
                }
                return;
            }
            _langIndex = LangLibrary.Language.LangId;
            lbAllKey.Content = LangLibrary.Language.GetText(LangKey.All);
            lbTravelValue.Content = LangLibrary.Language.GetText(LangKey.All, LangKey.Trip);
            chkbTravelHigh.Content = LangLibrary.Language.GetText(LangKey.High);
            chkbTravelMiddle.Content = LangLibrary.Language.GetText(LangKey.Mid);
            chkbTravelLow.Content = LangLibrary.Language.GetText(LangKey.Low);

            // Binds the profile combo box to the device object for its items and selection.
            this.cmbbProfile.DataContext = this.fm;

            // Index 0 is the global (High/Middle/Low) panel, and indices 1 to 3 match device modes
            // 4 to 6.
            List<string> travelItems = new List<string>();
            travelItems.Add(LangLibrary.Language.GetText(LangKey.Custom));
            travelItems.Add(string.Format("{0} 1", LangLibrary.Language.GetText(LangKey.Mode)));
            travelItems.Add(string.Format("{0} 2", LangLibrary.Language.GetText(LangKey.Mode)));
            travelItems.Add(string.Format("{0} 3", LangLibrary.Language.GetText(LangKey.Mode)));
            this.cmbbTravelMode.ItemsSource = travelItems;

            GetTravelMode();
            SetParamControllerByMode(_travelMode);
            _iinput.GetFunctionParam();
            if (this._pageProduct != null)
            {
                this._pageProduct.InitButtonInfo(fm, _travelMode, _travelData);
            }
        }

        /// <summary>
        /// Recolours the controls for the dark theme or, for any other mode, the light palette.
        /// </summary>
        private void ThemeChanged()
        {
            System.Windows.Media.Brush defBrush;
            if (Global.theme.Mode == UiLibrary.ThemeColorIndex.Dark)
            {
                lbAllKey.Foreground = lbTravelValue.Foreground = tbTravelValue.Foreground =
                    defBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_THEME);
                tbTravelValue.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(43, 43, 43));
                gdDistrubution.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(128, 26, 26, 26));
                sliderValue.Background = cmbbProfile.Background =
                    cmbbTravelMode.Background = defBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(49, 49, 49));
                cmbbProfile.Foreground =
                    cmbbTravelMode.Foreground = defBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_WHITE);
                sliderValue.BorderBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_THEME);
                chkbTravelHigh.Foreground = chkbTravelMiddle.Foreground =
                    chkbTravelLow.Foreground = defBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_WHITE);
                chkbTravelHigh.BorderBrush = chkbTravelMiddle.BorderBrush =
                    chkbTravelLow.BorderBrush = defBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_THEME);
            }
            else
            {
                lbAllKey.Foreground = lbTravelValue.Foreground =
                    defBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_SECONDARY);
                tbTravelValue.Foreground = new System.Windows.Media.SolidColorBrush(Global.COLOR_BLACK);
                gdDistrubution.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(224, 224, 224));
                sliderValue.Background = tbTravelValue.Background = cmbbProfile.Background =
                    cmbbTravelMode.Background = defBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_WHITE);
                cmbbProfile.Foreground =
                    cmbbTravelMode.Foreground = defBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(49, 49, 49));
                chkbTravelHigh.Foreground = chkbTravelMiddle.Foreground =
                    chkbTravelLow.Foreground = defBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(49, 49, 49));
                chkbTravelHigh.BorderBrush = chkbTravelMiddle.BorderBrush =
                    chkbTravelLow.BorderBrush = defBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_SECONDARY);
                sliderValue.BorderBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_SECONDARY);
            }
        }
        #endregion

        #region Initial

        /// <summary>
        /// Sets up the value range and bindings, and creates the product page only for a device
        /// that is a keyboard but not a mouse; otherwise the frame is navigated to null.
        /// </summary>
        private void InitPage()
        {
            IInputDevice _iinput = fm as IInputDevice;
            // Starts at the minimum, so the slider and text box show 8 before any key is selected.
            TravelValue = 8;
            this.sliderValue.Minimum = 8;
            this.sliderValue.Maximum = 72;
            this.sliderValue.DataContext = this;
            this.tbTravelValue.DataContext = this;
            // Cancel stays disabled until a Save succeeds, since there is nothing to undo before
            // that.
            this.btnCancel.IsEnabled = false;

            _iinput.GetFunctionParam();
            if (!(this.fm is IMouse) && (this.fm as IKeyboard) != null)
            {
                this._pageProduct = new PageKeyboardTravel(this._mainWindow, fm);
            }
            this.frameProduct.Navigate(this._pageProduct);
        }

        /// <summary>
        /// Maps a device mode to the controls: 0 to 2 select index 0 and check the matching radio
        /// button, 4 to 6 select indices 1 to 3, and any other value (including 3) selects -1 and
        /// hides both panels.
        /// </summary>
        private void SetParamControllerByMode(byte travelMode)
        {
            if (travelMode < 3)
            {
                cmbbTravelMode.SelectedIndex = 0;
                if (travelMode == 0)
                {
                    this.chkbTravelHigh.IsChecked = true;
                }
                else if (travelMode == 1)
                {
                    this.chkbTravelMiddle.IsChecked = true;
                }
                else if (travelMode == 2)
                {
                    this.chkbTravelLow.IsChecked = true;
                }
            }
            else if (travelMode == 4)
            {
                cmbbTravelMode.SelectedIndex = 1;
            }
            else if (travelMode == 5)
            {
                cmbbTravelMode.SelectedIndex = 2;
            }
            else if (travelMode == 6)
            {
                cmbbTravelMode.SelectedIndex = 3;
            }
            else
            {
                cmbbTravelMode.SelectedIndex = -1;
            }
            SetParamController(cmbbTravelMode.SelectedIndex);
        }

        /// <summary>
        /// Swaps the visible panel by setting one grid's height to 200 and the other's to 0.
        /// </summary>
        private void SetParamController(int sel, bool refreshLabe=false)
        {
            bool bLbl = false;
            if (sel == 0)
            {
                this.gdAllKey.Height = 200;
                this.gdCustom.Height = 0;
                // When the device is in a custom mode, no global level is active, so all radio
                // buttons are cleared.
                if (_travelMode > 2)
                {
                    this.chkbTravelHigh.IsChecked =
                        this.chkbTravelMiddle.IsChecked =
                        this.chkbTravelLow.IsChecked = false;
                }
            }
            else if (sel >= 1)
            {
                this.gdAllKey.Height = 0;
                this.gdCustom.Height = 200;

                bLbl = true;
                // Save starts disabled when the device already uses this block: index 2 with mode
                // 5 gives false.
                this.btnSave.IsEnabled = !(_travelMode == (sel + 3));
            }
            else
            {
                // Index -1 (no selection) hides both panels.
                this.gdAllKey.Height = this.gdCustom.Height = 0;
            }
            if (this._pageProduct != null)
            {
                this._pageProduct.ShowKeys(bLbl);
                if (bLbl && refreshLabe)
                {
                    // Converts combo index to device mode (1 to 4, 2 to 5, 3 to 6), so the labels
                    // show the depths of the newly chosen block.
                    byte modeTemp = sel == 1 ? (byte)4 : sel == 2 ? (byte)5 : sel == 3 ? (byte)6 : (byte)0;
                    this._pageProduct.RefreshLabel(modeTemp, this._travelData);
                }
            }
        }

        private void ScvProduct_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scr = sender as ScrollViewer;
            // Turns the vertical wheel into horizontal scrolling, two lines per notch, and marks
            // the event handled so no vertical scroll follows.
            if (e.Delta > 0)
            {
                scr.LineLeft();
                scr.LineLeft();
            }
            else
            {
                scr.LineRight();
                scr.LineRight();
            }

            e.Handled = true;
        }
        private void ProfileSelectedChanged(byte profileID, int selectedId, int oldId)
        {
            // Invoke runs the refresh synchronously on the page's dispatcher thread, so the
            // controls can be updated whichever thread raised the event.
            this.Dispatcher.Invoke(() =>
            {
                var device = this.fm as IInputDevice;
                GetTravelMode();
                SetParamControllerByMode(_travelMode);
                device.GetFunctionParam();
                if (this._pageProduct != null)
                {
                    this._pageProduct.InitButtonInfo(fm, _travelMode, _travelData);
                }
            });
        }

        /// <summary>
        /// Allows only single digits, and only if the text after the selection is replaced stays at
        /// three digits or fewer: typing 7 into 12 gives 127 and is accepted, but a fourth digit is
        /// rejected.
        /// </summary>
        private void tbTravelValue_PreviewTextInput(object sender,TextCompositionEventArgs e)
        {
            string text = e.Text;
            TextBox tbx = sender as TextBox;
            string tbxText = tbx.Text;
            // Enter moves focus to the slider instead of being inserted as text.
            if(text== "\r")
            {
                this.sliderValue.Focus();
                return;
            }
            bool isMatch = Regex.IsMatch(text, @"^[0-9]$");
            if (isMatch)
            {
                isMatch = Regex.IsMatch(tbxText.Remove(tbx.SelectionStart, tbx.SelectionLength).Insert(tbx.SelectionStart, text), @"^[0-9]{0,3}$");
            }
            e.Handled = !isMatch;
        }
        #endregion

        #region Event
        private void chkbTravelMode_Checked(object sender, RoutedEventArgs e)
        {
            var rbtn = sender as RadioButton;
            // Reacts only to a focused button, i.e. a user click, so checking a radio button from
            // code does not send a mode to the device.
            if (rbtn != null && rbtn.IsFocused)
            {
                var itravel = this.fm as ITravelAlexsa;
                if (itravel != null)
                {
                    if (rbtn == this.chkbTravelHigh)
                    {
                        // Setting the backup too means a later Cancel returns to this level.
                        this._travelModeBackup = this._travelMode = 0;
                    }
                    else if (rbtn == this.chkbTravelMiddle)
                    {
                        this._travelModeBackup = this._travelMode = 1;
                    }
                    else if (rbtn == this.chkbTravelLow)
                    {
                        this._travelModeBackup = this._travelMode = 2;
                    }
                    itravel.SetTravelMode(this._currentProfile.ProfileId, this._travelMode);
                }
            }
        }

        /// <summary>
        /// Applies TravelValue to every selected key in the active custom block of a working copy,
        /// converts the copy to device units and writes it. Only after that write succeeds does it
        /// switch the device to the block's mode.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            ITravelAlexsa itravel = this.fm as ITravelAlexsa;
            if (itravel != null && this._selectedMatrixId != null && this._selectedMatrixId.Count > 0)
            {
                int sel = this.cmbbTravelMode.SelectedIndex;
                if (sel >= 1 && sel < 4)
                {
                    int length = this._travelData.Length;
                    byte[] travelData = new byte[length];
                    Buffer.BlockCopy(_travelData, 0, travelData, 0, length);
                    // For combo index 3 the offset is 257, so matrix id 10 is written to index
                    // 267.
                    int offset = (sel - 1) * 128 + 1;
                    foreach (int temp in _selectedMatrixId)
                    {
                        travelData[offset + temp] = (byte)TravelValue;
                    }

                    byte[] data = new byte[length];

                    data[0] = 4;
                    // Applies the same 80 minus value conversion as GetTravelMode; it is its own
                    // inverse, so a display depth of 50 is sent as raw 30.
                    for (int i = 385, j = 1; j < i; j++)
                    {
                        int travel = 80 - travelData[j];
                        if (travel > 72)
                        {
                            travel = 72;
                        }
                        else if (travel < 8)
                        {
                            travel = 8;
                        }
                        data[j] = (byte)travel;
                    }
                    var flag = itravel.WriteTravelData(data);
                    if (flag)
                    {
                        // The old table goes into the backup before the new one replaces it,
                        // giving Cancel exactly one step back.
                        Buffer.BlockCopy(this._travelData, 0, this._travelDataBackup, 0, length);
                        Buffer.BlockCopy(travelData, 0, this._travelData, 0, length);
                        this._pageProduct.RefreshLabel((byte)(sel + 3), this._travelData);
                        byte mode = (byte)(sel + 3);
                        flag = itravel.SetTravelMode(this._currentProfile.ProfileId, mode);
                    }
                    // This is true only when both the table write and the mode change succeeded.
                    if (flag)
                    {
                        // Records the previous mode for Cancel before switching to mode sel + 3.
                        this._travelModeBackup = this._travelMode;
                        this._travelMode = (byte)(sel + 3);
                        this.btnSave.IsEnabled = false;
                        this.btnCancel.IsEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Converts the backup table to device units and writes it. After that succeeds it restores
        /// the table, then the backed-up mode, and resyncs the controls to that mode.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            ITravelAlexsa itravel = this.fm as ITravelAlexsa;
            if (itravel != null)
            {
                int travelLen = this._travelDataBackup.Length;
                byte[] travelData = new byte[travelLen];

                travelData[0] = 4;
                // Same conversion as in Save: each display depth becomes 80 minus the depth,
                // clamped to 8 to 72.
                for (int i = 385, j = 1; j < i; j++)
                {
                    int travel = 80 - this._travelDataBackup[j];
                    if (travel > 72)
                    {
                        travel = 72;
                    }
                    else if (travel < 8)
                    {
                        travel = 8;
                    }
                    travelData[j] = (byte)travel;
                }
                bool flag = itravel.WriteTravelData(travelData);
                if (flag)
                {
                    // The local table is restored only after the device accepted the write, so the
                    // page and device stay in step if the write fails.
                    Buffer.BlockCopy(_travelDataBackup, 0, this._travelData, 0, travelLen);
                    this._pageProduct.RefreshLabel(this._travelMode, this._travelData);
                    flag = itravel.SetTravelMode(this._currentProfile.ProfileId, this._travelModeBackup);
                }
                if (flag)
                {
                    this._travelMode = this._travelModeBackup;
                    // Save is enabled again and Cancel disabled, since the single backup has now
                    // been used.
                    this.btnSave.IsEnabled = true;
                    this.btnCancel.IsEnabled = false;
                    SetParamControllerByMode(_travelMode);
                }
            }
        }
        #endregion
    }
}
