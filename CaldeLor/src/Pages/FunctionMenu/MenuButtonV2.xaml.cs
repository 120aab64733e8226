/*
 * Lets the user assign one of fifteen functions (mouse buttons, double click, snapshot, four
 * scroll directions, four cursor moves) to the device's current button and set a turbo rate for
 * it. ReLoad copies the device's CurrentButton into buttonParamBackup, maps it to a list row with
 * CetFunctionSelectedIndex and sets up the turbo panel through SetTurboController. Releasing the
 * mouse on a row builds a new KeyButtonParamBase and writes it with SetKeyButtonFunction.
 * btnSave_Click rewrites the turbo interval and function id, and btnCancel_Click writes
 * buttonParamBackup back. Each successful write is reported to MenuBase.KeyButtonFunctionChanged
 * with the new and the previous parameters, while selectedId, turboPre and lastTurboParam carry
 * state between these handlers.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Markup;
using BelteTor;
using UiLibrary;
using LangLibrary;

namespace CaldeLor.Pages.FunctionMenu
{
    public partial class MenuButtonV2 : MenuButton, IComponentConnector
    {
        /// <summary>
        /// Backing list for listDetail, replaced as a whole on every language rebuild.
        /// </summary>
        private List<MenuItemDataEx> _listDetail = new List<MenuItemDataEx>();
        /// <summary>
        /// Assigning a new list raises the property notification; LanguageChanged always assigns a
        /// fresh list rather than editing this one, so bindings see each rebuild.
        /// </summary>
        public List<MenuItemDataEx> listDetail 
        { 
            get
            {
                return _listDetail;
            }
            set
            {
                _listDetail = value;
                base.NotifyPropertyChanged("listDetail");
            }
        }

        /// <summary>
        /// Values follow the row order built in LanguageChanged (0 to 14), because
        /// LvMouseLeftButtonDownEvent casts the list's SelectedIndex to this enum; reordering
        /// either side maps clicks to the wrong function.
        /// </summary>
        private enum BUTTON_ITEM
        {
            leftButton,
            rightButton,
            middleButton,
            forwardButton,
            backwardButton,
            doubleClick,
            SnapShot,
            scrollUp,
            scrollDown,
            scrollLeft,
            scrollRight,
            cursorUp,
            cursorDown,
            cursorLeft,
            cursorRight
        }

        /// <summary>
        /// Set by ReLoad for mouse keys that are three- or four-finger gestures; it hides the turbo
        /// panel and is passed into the four cursor rows built by LanguageChanged.
        /// </summary>
        private bool isGustureKey = false;
        /// <summary>
        /// Set by ReLoad when the mouse key is one of the four scroll directions;
        /// SetTurboController then hides the turbo panel unless the function is a scroll-wheel one.
        /// </summary>
        bool isWheel = false;

        /// <summary>
        /// Upper bound of the turbo rate; the slider maximum and every clamp of typed text use it,
        /// with 1 as the lower bound.
        /// </summary>
        private const int maxTurbo = 100;
        /// <summary>
        /// Rate matching the interval stored on the device's current button, rounded from 1000
        /// divided by that interval; Save is enabled only when the shown rate differs from it.
        /// </summary>
        double turboPre = 0;

        /// <summary>
        /// List row of the current function, -1 when none matches; CetFunctionSelectedIndex
        /// overwrites it as a side effect of each call.
        /// </summary>
        private int selectedId = -1;

        /// <summary>
        /// Parameters of the most recent turbo save, used to restore the turbo interval when the
        /// same row is picked again for the same key.
        /// </summary>
        protected KeyButtonParamBase lastTurboParam = new ButtonParam(Global.CurrDevice);
        /// <summary>
        /// 构造函数
        /// </summary>
        public MenuButtonV2(MainWindow mainWindow, DeviceBase device)
        {
            // InitParam runs before InitPage; every event subscription waits for Loaded so that
            // Unloaded can remove each one again.
            InitializeComponent();
            InitParam(mainWindow, device);
            InitPage();
            Loaded += MenuButton_Loaded;
            Unloaded += MenuButton_Unloaded;
        }

        private void MenuButton_Loaded(object sender, RoutedEventArgs e)
        {
            // The list is built and colours applied on each load before subscribing, because a
            // language or theme change raised while the page was unloaded was not received.
            LanguageChanged();
            ThemeChanged();
            MouseDown += this.MenuButton_MouseDown;
            lvFunctionDetail.SelectionChanged += LvFunctionDetail_SelectionChanged;
            Global.LanguageChanged += this.LanguageChanged;
            Global.ThemeChanged += this.ThemeChanged;
            // These are shared events raised for list views in general; the handlers check the
            // sender, and the click handler also requires lvFunctionDetail.
            ControlEventSetter.lvMouseButtonEvent += LvMouseLeftButtonDownEvent;
            ControlEventSetter.mouseMove += ListView_MouseMove;
            ControlEventSetter.mouseLeave += ListView_MouseLeave;
        }

        private void MenuButton_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removes exactly the handlers added in MenuButton_Loaded, so a load after an unload
            // does not add a second copy of any of them.
            MouseDown -= MenuButton_MouseDown;
            lvFunctionDetail.SelectionChanged -= LvFunctionDetail_SelectionChanged;
            Global.LanguageChanged -= this.LanguageChanged;
            Global.ThemeChanged -= this.ThemeChanged;
            ControlEventSetter.lvMouseButtonEvent -= LvMouseLeftButtonDownEvent;
            ControlEventSetter.mouseMove -= ListView_MouseMove;
            ControlEventSetter.mouseLeave -= ListView_MouseLeave;
        }

        private void ListView_MouseMove(object sender, MouseEventArgs e)
        {
            // Looks up the row under the pointer but discards the result; senders that are not a
            // ListView are ignored.
            ListView lv = sender as ListView;
            if (lv == null) return;
            GetHoveredListViewItem(lv, e.GetPosition(lv));
        }

        private void ListView_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private System.Windows.Controls.ListViewItem GetHoveredListViewItem(ListView listView, Point position)
        {
            // Hit-tests the point and walks up the visual tree from the hit element until a
            // ListViewItem is found; it stops at the list itself or a null parent and returns
            // null, also when nothing is hit.
            DependencyObject current = System.Windows.Media.VisualTreeHelper.HitTest(listView, position)?.VisualHit;
            while (current != null && current != listView)
            {
                if (current is ListViewItem) return (current as ListViewItem);
                current = System.Windows.Media.VisualTreeHelper.GetParent(current);
            }
            return null;
        }

        public void LvMouseLeftButtonDownEvent(object sender, MouseButtonEventArgs e)
        {
            ListView lv = sender as ListView;
            // Events from other lists are ignored, and the press is skipped so the work happens on
            // the button release.
            if (lv == null || lv != lvFunctionDetail) return;
            if (e.ButtonState == MouseButtonState.Pressed) { return; }
            else
            {
                int currentId = lv.SelectedIndex;
                // No row selected: only refresh the turbo panel from the device's current button.
                if (-1 == currentId)
                {
                    SetTurboController(_currentDevice.CurrentButton);
                    return;
                }
                // Clicking the row that already matches the saved function writes nothing and only
                // resets the turbo panel to the saved parameters.
                selectedId = CetFunctionSelectedIndex(buttonParamBackup);
                if (currentId == selectedId)
                {
                    SetTurboController(buttonParamBackup);
                    return;
                }

                // The new parameters start as a copy of the saved ones, keeping KeyId and Name,
                // and then get fresh data; chkparam is a separate copy of the device's current
                // button used only for its KeyId.
                KeyButtonParamBase param = new KeyButtonParamBase(_currentDevice);
                param.Copy(buttonParamBackup);

                KeyButtonParamBase chkparam = new KeyButtonParamBase(_currentDevice);
                chkparam.Copy(_currentDevice.CurrentButton);

                // The turbo interval is carried over only when the clicked row is the row of the
                // last turbo save and the key is the same one; this call also overwrites
                // selectedId, which is why the next line must reassign it.
                bool isturbo = currentId == CetFunctionSelectedIndex(lastTurboParam) && chkparam.KeyId == lastTurboParam.KeyId;
                selectedId = currentId;
                // Data is cleared to five zero bytes so nothing of the previous function survives;
                // the snapshot case keeps it all zero and keeps the copied Name.
                param.Data = new byte[5] { 0, 0, 0, 0, 0};

                switch ((BUTTON_ITEM)currentId)
                {
                    case BUTTON_ITEM.leftButton:
                    case BUTTON_ITEM.rightButton:
                    case BUTTON_ITEM.middleButton:
                        // The row index plus one is the button value, e.g. row 0 gives 1 and row 2
                        // gives 3; bytes 1 and 2 take the remembered turbo interval, and the
                        // function counts as custom when the key gets a button other than its own
                        // or turbo is on.
                        param.Data[0] = (byte)(currentId + 1);
                        if (isturbo) { param.Data[1] = lastTurboParam.Data[1]; param.Data[2] = lastTurboParam.Data[2]; }
                        param.IsCustom = param.KeyId != currentId + 1 || isturbo;
                        param.Name = string.Format("{0}", MouseBase.GetMouseButtonString(currentId + 1));
                        param.FunctionId = isturbo ? (byte)3 : (byte)1;
                        break;
                    case BUTTON_ITEM.forwardButton:
                        param.Data[0] = (byte)ButtonIndex.Forward;
                        if (isturbo) { param.Data[1] = lastTurboParam.Data[1]; param.Data[2] = lastTurboParam.Data[2]; }
                        param.IsCustom = param.KeyId != (byte)ButtonIndex.Forward || isturbo;
                        param.Name = string.Format("{0}", MouseBase.GetMouseButtonString((byte)ButtonIndex.Forward));
                        param.FunctionId = isturbo ? (byte)3 : (byte)1;
                        break;
                    case BUTTON_ITEM.backwardButton:
                        param.Data[0] = (byte)ButtonIndex.Backward;
                        if (isturbo) { param.Data[1] = lastTurboParam.Data[1]; param.Data[2] = lastTurboParam.Data[2]; }
                        param.IsCustom = param.KeyId != (byte)ButtonIndex.Backward || isturbo;
                        param.Name = string.Format("{0}", MouseBase.GetMouseButtonString((byte)ButtonIndex.Backward));
                        param.FunctionId = isturbo ? (byte)3 : (byte)1;
                        break;
                    case BUTTON_ITEM.doubleClick:
                        // Double click takes no turbo interval and is always custom.
                        param.Data[0] = 0x01;
                        param.IsCustom = true;
                        param.Name = LangLibrary.Language.GetText(LangKey.sm_button_double_click);
                        param.FunctionId = (byte)Function.Combination;
                        break;
                    case BUTTON_ITEM.SnapShot:
                        param.IsCustom = true;
                        param.FunctionId = (byte)Function.Snapshot;
                        break;
                    case BUTTON_ITEM.scrollUp:
                        // Scroll direction is the sign byte in Data[0]: 0x01 for up, 0xFF for
                        // down, the same values CetFunctionSelectedIndex tests to find rows 7 and
                        // 8.
                        param.Data[0] = 0x01;
                        if (isturbo) { param.Data[1] = lastTurboParam.Data[1]; param.Data[2] = lastTurboParam.Data[2]; }
                        param.IsCustom = param.KeyId != (byte)ButtonIndex.ScrollUp || isturbo;
                        param.Name = string.Format("{0}", MouseBase.GetMouseButtonString((byte)ButtonIndex.ScrollUp));
                        param.FunctionId = isturbo ? (byte)5 : (byte)4;
                        break;
                    case BUTTON_ITEM.scrollDown:
                        param.Data[0] = 0xFF;
                        if (isturbo) { param.Data[1] = lastTurboParam.Data[1]; param.Data[2] = lastTurboParam.Data[2]; }
                        param.IsCustom = param.KeyId != (byte)ButtonIndex.ScrollDown || isturbo;
                        param.Name = string.Format("{0}", MouseBase.GetMouseButtonString((byte)ButtonIndex.ScrollDown));
                        param.FunctionId = isturbo ? (byte)5 : (byte)4;
                        break;
                    case BUTTON_ITEM.scrollLeft:
                        // Left and right use 0xFF and 0x01 and are always custom;
                        // CetFunctionSelectedIndex maps these bytes back to rows 9 and 10 in its
                        // second scroll-wheel branch.
                        param.Data[0] = 0xff;
                        if (isturbo) { param.Data[1] = lastTurboParam.Data[1]; param.Data[2] = lastTurboParam.Data[2]; }
                        param.IsCustom = true;
                        param.Name = string.Format("{0}", MouseBase.GetMouseButtonString((byte)ButtonIndex.ScrollLeft));
                        param.FunctionId = isturbo ? (byte)5 : (byte)34;
                        break;
                    case BUTTON_ITEM.scrollRight:
                        param.Data[0] = 0x01;
                        if (isturbo) { param.Data[1] = lastTurboParam.Data[1]; param.Data[2] = lastTurboParam.Data[2]; }
                        param.IsCustom = true;
                        param.Name = string.Format("{0}", MouseBase.GetMouseButtonString((byte)ButtonIndex.ScrollRight));
                        param.FunctionId = isturbo ? (byte)5 : (byte)34;
                        break;
                    case BUTTON_ITEM.cursorUp:
                        // Cursor moves write a horizontal and a vertical offset into the data;
                        // CetFunctionSelectedIndex reads them back from bytes 0–1 and 2–3 and
                        // picks the row from their signs, here 0 and negative for row 11. A
                        // remembered turbo interval goes in byte 4.
                        Global.ByteFromShort((short)(0), (short)(-1 * Global.CURSOR_UNIT), ref param.Data);
                        if (isturbo) { param.Data[4] = lastTurboParam.Data[4]; }
                        param.IsCustom = true;
                        param.Name = LangLibrary.Language.GetText(LangKey.sm_cursor_up);
                        param.FunctionId = isturbo ? (byte)32 : (byte)31;
                        break;
                    case BUTTON_ITEM.cursorDown:
                        Global.ByteFromShort((short)0, (short)(Global.CURSOR_UNIT), ref param.Data);
                        if (isturbo) { param.Data[4] = lastTurboParam.Data[4]; }
                        param.IsCustom = true;
                        param.Name = LangLibrary.Language.GetText(LangKey.sm_cursor_down);
                        param.FunctionId = isturbo ? (byte)32 : (byte)31;
                        break;
                    case BUTTON_ITEM.cursorLeft:
                        Global.ByteFromShort((short)(-1 * Global.CURSOR_UNIT), (short)0, ref param.Data);
                        if (isturbo) { param.Data[4] = lastTurboParam.Data[4]; }
                        param.IsCustom = true;
                        param.Name = LangLibrary.Language.GetText(LangKey.sm_cursor_left);
                        param.FunctionId = isturbo ? (byte)32 : (byte)31;
                        break;
                    case BUTTON_ITEM.cursorRight:
                        Global.ByteFromShort((short)(Global.CURSOR_UNIT), (short)0, ref param.Data);
                        if (isturbo) { param.Data[4] = lastTurboParam.Data[4]; }
                        param.IsCustom = true;
                        param.Name = LangLibrary.Language.GetText(LangKey.sm_cursor_right);
                        param.FunctionId = isturbo ? (byte)32 : (byte)31;
                        break;
                }

                // Keyboard devices always mark the function as custom, whatever the case above
                // chose.
                if (_currentDevice.DevType == DeviceType.Keyboard)
                {
                    param.IsCustom = true;
                }

                // The turbo panel is set from the new parameters before the write, so it shows the
                // pick even if the write fails.
                SetTurboController(param);
                // On success the change is reported against the old saved parameters, then the
                // saved copy is refreshed from the device, so the next click compares with the
                // function just written.
                if (_currentDevice.SetKeyButtonFunction(param, false) == true)
                {
                    MenuBase.KeyButtonFunctionChanged(param, buttonParamBackup);
                    buttonParamBackup.Copy(_currentDevice.CurrentButton);
                }
            }
        }

        /// <summary>
        /// 切换语言
        /// </summary>
        private void LanguageChanged()
        {
            // Rebuilds the fifteen rows with text in the current language; each row's number must
            // equal its BUTTON_ITEM value. The cursor rows pass !isGustureKey where all other rows
            // pass true.
            List<MenuItemDataEx> detail = new List<MenuItemDataEx>();
            detail.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.sm_button_left), 0, false, true, false));
            detail.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.sm_button_right), 1, false, true, false));
            detail.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.sm_button_middle), 2, false, true, false));
            detail.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.sm_button_forward), 3, false, true, false));
            detail.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.sm_button_backward), 4, false, true, false));
            detail.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.sm_button_double_click), 5, false, true, false));
            detail.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.sm_button_snapshot), 6, false, true, false));
            detail.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.sm_button_scroll_up), 7, false, true, false));
            detail.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.sm_button_scroll_down), 8, false, true, false));
            detail.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.sm_button_scroll_left), 9, false, true, false));
            detail.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.sm_button_scroll_right), 10, false, true, false));
            detail.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.sm_cursor_up), 11, false, !isGustureKey, false));
            detail.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.sm_cursor_down), 12, false, !isGustureKey, false));
            detail.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.sm_cursor_left), 13, false, !isGustureKey, false));
            detail.Add(new MenuItemDataEx("", LangLibrary.Language.GetText(LangKey.sm_cursor_right), 14, false, !isGustureKey, false));

            // A new list is assigned so the notification fires, then the earlier selection is
            // restored and scrolled into view; selectedId is -1 or a row index, and -1 skips the
            // indexer.
            listDetail = detail;
            lvFunctionDetail.ItemsSource = listDetail;
            lvFunctionDetail.SelectedIndex = selectedId;
            if (selectedId > -1) lvFunctionDetail.ScrollIntoView(listDetail[selectedId]);
        }

        private void ThemeChanged()
        {
            // Only the dark mode has its own colours; every other mode takes the light values.
            if(Global.theme.Mode == ThemeColorIndex.Dark)
            {
                sliderTurbo.Background = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                tbTurbo.Background = new SolidColorBrush(Color.FromRgb(43, 43, 43));
                chkbTurbo.BorderBrush = sliderTurbo.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                btnTip.Tag = "#313131";
                btnTip.BorderBrush = new SolidColorBrush(Color.FromRgb(224, 224, 224));
                btnCancel.Background = btnSave.Background = new SolidColorBrush(Color.FromRgb(67, 67, 67));
            }
            else
            {
                tbTurbo.Background = sliderTurbo.Background = new SolidColorBrush(Global.COLOR_WHITE);
                chkbTurbo.BorderBrush = sliderTurbo.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                btnTip.Tag = "#F0F0F0";
                btnTip.BorderBrush = new SolidColorBrush(Color.FromRgb(49, 49, 49));
                btnCancel.Background = btnSave.Background = new SolidColorBrush(Color.FromRgb(176, 176, 176));
            }
        }

        private void MenuButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A mouse press on the page while turbo is on commits the typed rate, the same way
            // Enter does in tbTurbo_PreviewTextInput.
            if(chkbTurbo.IsChecked == true)
            {
                string text = tbTurbo.Text;
                double value;
                if (text != "" && double.TryParse(text, out value))
                {
                    // The typed value is rounded and clamped to 1..maxTurbo, and empty or
                    // unparsable text falls back to 1.
                    value = Math.Round(value);
                    if (value < 1)
                    {
                        tbTurbo.Text = "1";
                        value = 1;
                    }
                    if (value > maxTurbo)
                    {
                        tbTurbo.Text = maxTurbo.ToString();
                        value = maxTurbo;
                    }
                    sliderTurbo.Value = value;
                    // Save is offered only when the committed rate differs from the rate stored on
                    // the device.
                    btnSave.IsEnabled = value != turboPre;
                }
                else
                {
                    tbTurbo.Text = "1";
                    sliderTurbo.Value = 1;
                    btnSave.IsEnabled = 1 != turboPre;
                }
                // Moving focus to the slider takes it away from the text box.
                sliderTurbo.Focus();
            }
        }

        private void InitPage()
        {
            // Turbo starts unchecked and the slider is capped at maxTurbo; ReLoad and
            // SetTurboController later set the real state.
            chkbTurbo.IsChecked = false;
            sliderTurbo.Maximum = maxTurbo;
        }

        private void SetTurboController(KeyButtonParamBase param)
        {
            // isEnable is not changed below, so Save and Cancel both end disabled whichever branch
            // runs, including after the assignment in the turbo branch.
            bool isEnable = false;
            // The panel is hidden for gesture keys and for scroll keys whose function is not a
            // scroll-wheel one.
            if ((isWheel && (param.FunctionId != (byte)Function.ScrollWheel && param.FunctionId != (byte)Function.ScrollWheelTurbo)) || isGustureKey)
            {
                gdTurbo.Visibility = Visibility.Collapsed;
                chkbTurbo.IsChecked = false;
            }
            else
            {
                // A function without turbo shows the panel unchecked with the default rate 20.
                // When the box was already unchecked, assigning false changes nothing, so the
                // layout step in chkbTurbo_CheckChanged is run directly.
                if (param.FunctionId == (byte)Function.Key || param.FunctionId == (byte)Function.ScrollWheel || param.FunctionId == (byte)Function.CostumPointer)
                {
                    gdTurbo.Visibility = Visibility.Visible;
                    bool isChecked = chkbTurbo.IsChecked == true;
                    chkbTurbo.IsChecked = false;
                    if(!isChecked)
                    {
                        chkbTurbo_CheckChanged(chkbTurbo, null);
                    }
                    tbTurbo.Text = $"{20}";
                    sliderTurbo.Value = 20;
                }
                else if (param.FunctionId == (byte)Function.KeyTurbo || param.FunctionId == (byte)Function.ScrollWheelTurbo || param.FunctionId == (byte)Function.CostumPointerTurbo)
                {
                    // A turbo function shows the panel checked and derives the rate from the
                    // stored interval: pointer turbo keeps it in byte 4, the others as a
                    // big-endian value in bytes 1 and 2, e.g. bytes 0x00 0x32 give 50, and 1000 /
                    // 50 = 20.
                    gdTurbo.Visibility = Visibility.Visible;
                    bool isChecked = chkbTurbo.IsChecked == true;
                    chkbTurbo.IsChecked = true;
                    // When the box was already checked, the assignment changes nothing, so the
                    // handler is run directly to refresh the layout.
                    if (isChecked)
                    {
                        chkbTurbo_CheckChanged(chkbTurbo, null);
                    }
                    if (param.FunctionId == (byte)Function.CostumPointerTurbo)
                    {
                        turboPre = Math.Round(1000.0 / (param.Data[4]));
                    }
                    else
                    {
                        turboPre = Math.Round(1000.0 / ((param.Data[1] << 8) | param.Data[2]));
                    }
                    tbTurbo.Text = $"{turboPre}";
                    sliderTurbo.Value = Math.Round(turboPre);
                    btnSave.IsEnabled = false;
                }
                else
                {
                    // Any other function hides the panel and resets the rate to 20.
                    gdTurbo.Visibility = Visibility.Collapsed;
                    chkbTurbo.IsChecked = false;
                    tbTurbo.Text = $"{20}";
                    sliderTurbo.Value = 20;
                }
            }
            btnCancel.IsEnabled = false;
            btnSave.IsEnabled = isEnable;
        }

        private void LvFunctionDetail_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Works on a copy of the device's current button; buttonParamBackup is first set to
            // the state before this save, which is what Cancel writes back.
            KeyButtonParamBase backupButton = new KeyButtonParamBase(_currentDevice);
            backupButton.Copy(_currentDevice.CurrentButton);
            buttonParamBackup.Copy(_currentDevice.CurrentButton);
            bool isTurbo = chkbTurbo.IsChecked == true;
            if (isTurbo)
            {
                double value;
                // A failed parse leaves 0, which the clamp below turns into 1.
                double.TryParse(tbTurbo.Text, out value);
                if (value > maxTurbo)
                {
                    value = maxTurbo;
                    tbTurbo.Text = maxTurbo.ToString();
                }
                else if(value < 1)
                {
                    value = 1;
                    tbTurbo.Text = "1";
                }
                sliderTurbo.Value = Math.Round(value);
                turboPre = value;
                // The rate becomes an interval by integer division: 30 gives 33, 100 gives 10 and
                // 1 gives 1000.
                int wheelDt = (int)(1000 / value);
                // Plain functions are switched to their turbo variants; other function ids are
                // kept as they are.
                if (backupButton.FunctionId == (byte)Function.CostumPointer)
                {
                    backupButton.FunctionId = (byte)Function.CostumPointerTurbo;
                }
                else if (backupButton.FunctionId == (byte)Function.Key)
                {
                    backupButton.FunctionId = (byte)Function.KeyTurbo;
                }
                else if (backupButton.FunctionId == (byte)Function.ScrollWheel)
                {
                    backupButton.FunctionId = (byte)Function.ScrollWheelTurbo;
                }
                if(backupButton.FunctionId == (byte)Function.CostumPointerTurbo)
                {
                    // Pointer turbo has one byte for the interval, so it is capped at 255; the
                    // rate 1 stores 255 instead of 1000.
                    backupButton.Data[4] = ((byte)(wheelDt > byte.MaxValue ? byte.MaxValue : wheelDt));
                }
                else if (backupButton.FunctionId == (byte)Function.KeyTurbo || backupButton.FunctionId == (byte)Function.ScrollWheelTurbo)
                {
                    // Key and scroll turbo store the interval big-endian, e.g. 1000 becomes 0x03
                    // and 0xE8, the layout SetTurboController and the slider handlers read back.
                    backupButton.Data[1] = (byte)(wheelDt >> 8 & 0xff);
                    backupButton.Data[2] = (byte)(wheelDt & 0xff);
                }   
            }
            else
            {
                // Turning turbo off clears the interval bytes and switches turbo functions back to
                // their plain variants.
                if (backupButton.FunctionId == (byte)Function.CostumPointerTurbo)
                {
                    backupButton.Data[4] = 0x00;
                    backupButton.FunctionId = (byte)Function.CostumPointer;
                }
                else
                {
                    backupButton.Data[1] = 0x00;
                    backupButton.Data[2] = 0x00;
                    if (backupButton.FunctionId == (byte)Function.KeyTurbo)
                    {
                        backupButton.FunctionId = (byte)Function.Key;
                    }
                    else if (backupButton.FunctionId == (byte)Function.ScrollWheelTurbo)
                    {
                        backupButton.FunctionId = (byte)Function.ScrollWheel;
                    }
                }
            }
            // 比较
            if (_currentDevice.CurrentButton.CompareFunction(backupButton))
            {
                // The edited copy matches what the device already has, so no write happens.
                btnSave.IsEnabled = false;
                return;
            }
            // A turbo save is remembered so picking the same row later restores its interval; a
            // plain save only resets the function id of the remembered parameters.
            if(isTurbo)
            {
                lastTurboParam.Copy(backupButton);
            }
            else
            {
                lastTurboParam.FunctionId = 0x00;
            }
            // After a successful write Save is disabled and Cancel enabled, so the change can be
            // reverted to buttonParamBackup.
            if (_currentDevice.SetKeyButtonFunction(backupButton, false) == true)
            {
                MenuBase.KeyButtonFunctionChanged(backupButton, buttonParamBackup);
                btnSave.IsEnabled = false;
                btnCancel.IsEnabled = true;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Writes buttonParamBackup back to the device, reports it against a copy of the state
            // being replaced, then rebuilds the turbo panel from the restored parameters.
            KeyButtonParamBase backupButton = new KeyButtonParamBase(_currentDevice);
            backupButton.Copy(_currentDevice.CurrentButton);
            if (_currentDevice.SetKeyButtonFunction(buttonParamBackup, false) == true)
            {
                MenuBase.KeyButtonFunctionChanged(buttonParamBackup, backupButton);
                btnSave.IsEnabled = true;
                btnCancel.IsEnabled = false;
                SetTurboController(buttonParamBackup);
            }
        }

        private void sliderTurbo_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // On release the rounded slider value goes into the text box, and turboPre is
            // recomputed from the device's current button with the same formula as
            // SetTurboController, so Save tracks the difference.
            tbTurbo.Text = Math.Round(sliderTurbo.Value).ToString();
            KeyButtonParamBase param = _currentDevice.CurrentButton;
            if (param.FunctionId == (byte)Function.CostumPointerTurbo)
            {
                turboPre = Math.Round(1000.0 / (param.Data[4]));
            }
            else
            {
                turboPre = Math.Round(1000.0 / ((param.Data[1] << 8) | param.Data[2]));
            }
            double value = sliderTurbo.Value;
            btnSave.IsEnabled = (value != turboPre);
        }
        private void tbTurbo_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Same rate recomputation as in sliderTurbo_PreviewMouseUp, done before the input is
            // judged.
            KeyButtonParamBase param = _currentDevice.CurrentButton;
            if (param.FunctionId == (byte)Function.CostumPointerTurbo)
            {
                turboPre = Math.Round(1000.0 / (param.Data[4]));
            }
            else
            {
                turboPre = Math.Round(1000.0 / ((param.Data[1] << 8) | param.Data[2]));
            }
            string value = e.Text;
            TextBox txt = sender as TextBox;
            string txtValue = txt.Text;
            // Enter commits the text: one to three digits are rounded and clamped to 1..maxTurbo,
            // anything else resets to 1.
            if (value == "\r")
            {
                if (txtValue != "" && Regex.IsMatch(txtValue, "^[0-9]{1,3}$"))
                {
                    double tv = Math.Round(double.Parse(txtValue));
                    if (tv < 1)
                    {
                        tbTurbo.Text = "1";
                        tv = 1;
                    }
                    if (tv > maxTurbo)
                    {
                        tbTurbo.Text = maxTurbo.ToString();
                        tv = maxTurbo;
                    }
                    sliderTurbo.Value = tv;
                    btnSave.IsEnabled = (tv != turboPre);
                }
                else
                {
                    tbTurbo.Text = "1";
                    sliderTurbo.Value = 1;
                    btnSave.IsEnabled = (1 != turboPre);
                }
                sliderTurbo.Focus();
                return;
            }
            // Other input passes only if it is one digit and the text, with the selection replaced
            // by it, stays within three digits; e.g. typing 3 after 12 gives 123 and is accepted,
            // while a fourth digit is blocked.
            bool isMatch = Regex.IsMatch(value, "^[0-9]$");
            if (isMatch)
            {
                isMatch = Regex.IsMatch(txtValue.Remove(txt.SelectionStart, txt.SelectionLength).Insert(txt.SelectionStart, value), "^[0-9]{0,3}$");
            }
            if (isMatch)
            {
                e.Handled = false;
                return;
            }
            // Marking the event handled drops the character.
            e.Handled = true;
        }
        private void chkbTurbo_CheckChanged(object sender, RoutedEventArgs e)
        {
            // Showing the turbo settings moves gdButton to grid row 2; hiding them puts it back in
            // row 1.
            CheckBox chk = sender as CheckBox;
            if (chk.IsChecked == true)
            {
                gdTurboParam.Visibility = Visibility.Visible;
                Grid.SetRow(gdButton, 2);
                // Checking the box is a pending change unless the device's function is already a
                // turbo one, and unchecking it is one unless the function is already plain; Save
                // is enabled to match.
                btnSave.IsEnabled = !(_currentDevice.CurrentButton.FunctionId == (byte)Function.ScrollWheelTurbo ||
                    _currentDevice.CurrentButton.FunctionId == (byte)Function.KeyTurbo ||
                    _currentDevice.CurrentButton.FunctionId == (byte)Function.CostumPointerTurbo);
            }
            else
            {
                gdTurboParam.Visibility = Visibility.Collapsed;
                Grid.SetRow(gdButton, 1);
                btnSave.IsEnabled = !(_currentDevice.CurrentButton.FunctionId == (byte)Function.Key ||
                    _currentDevice.CurrentButton.FunctionId == (byte)Function.ScrollWheel ||
                    _currentDevice.CurrentButton.FunctionId == (byte)Function.CostumPointer);
            }
            // Hidden, not Collapsed, keeps the tip's space in the layout.
            btnTip.Visibility = chk.IsChecked == true ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Maps parameters to a list row, or -1 when nothing matches, and also stores the result in
        /// selectedId. Key functions go by the button in Data[0], scroll functions by the sign
        /// byte, pointer functions by the signs of the two offsets.
        /// </summary>
        public int CetFunctionSelectedIndex(KeyButtonParamBase param)
        {
            selectedId = -1;
            if (param.FunctionId == (byte)Function.Key || param.FunctionId == (byte)Function.KeyTurbo)
            {
                switch((ButtonIndex)param.Data[0])
                {
                    case ButtonIndex.LButton:
                        selectedId = 0;
                        break;
                    case ButtonIndex.RButton:
                        selectedId = 1;
                        break;
                    case ButtonIndex.MButton:
                        selectedId = 2;
                        break;
                    case ButtonIndex.Forward:
                        selectedId = 3;
                        break;
                    case ButtonIndex.Backward:
                        selectedId = 4;
                        break;
                    case ButtonIndex.ScrollUp:
                        selectedId = 7;
                        break;
                    case ButtonIndex.ScrollDown:
                        selectedId = 8;
                        break;
                    case ButtonIndex.ScrollLeft:
                        selectedId = 9;
                        break;
                    case ButtonIndex.ScrollRight:
                        selectedId = 10;
                        break;
                }
            }
            else if (param.FunctionId == (byte)Function.Combination)
            {
                selectedId = 5;
            }
            else if (param.FunctionId == (byte)Function.ScrollWheel || param.FunctionId == (byte)Function.ScrollWheelTurbo)
            {
                // 0x01 is up (row 7) and 0xFF is down (row 8), the bytes written by
                // LvMouseLeftButtonDownEvent.
                if(param.Data[0] == 0x01)
                {
                    selectedId = 7;
                }
                else if(param.Data[0] == 0xFF)
                {
                    selectedId = 8;
                }
            }
            else if (param.FunctionId == (byte)Function.ScrollWheel2 || param.FunctionId == (byte)Function.ScrollWheelTurbo)
            {
                if (param.Data[0] == 0xFF)
                {
                    selectedId = 9;
                }
                else if (param.Data[0] == 0x01)
                {
                    selectedId = 10;
                }
            }
            else if (param.FunctionId == (byte)Function.CostumPointer || param.FunctionId == (byte)Function.CostumPointerTurbo)
            {
                // The first short is the horizontal offset and the second the vertical one; only
                // single-axis moves match a row, so a diagonal or zero move returns -1.
                int speeddt1 = Global.ByteToShort(param.Data[0], param.Data[1]);
                int speeddt2 = Global.ByteToShort(param.Data[2], param.Data[3]);
                if(speeddt1 == 0 && speeddt2 < 0)
                {
                    selectedId = 11;
                }
                else if (speeddt1 == 0 && speeddt2 > 0)
                {
                    selectedId = 12;
                }
                else if (speeddt1 < 0 && speeddt2 == 0)
                {
                    selectedId = 13;
                }
                else if (speeddt1 > 0 && speeddt2 == 0)
                {
                    selectedId = 14;
                }
            }
            else if(param.FunctionId == (byte)Function.Snapshot)
            {
                selectedId = 6;
            }
            
            return selectedId;
        }
        public override void ReLoad()
        {
            // Rebinds the page to the device's current button. The saved copy, the remembered
            // turbo parameters and both flags are set before the list selection and
            // SetTurboController, which read them.
            if (_currentDevice.CurrentButton != null)
            {
                buttonParamBackup = new KeyButtonParamBase(_currentDevice);
                buttonParamBackup.Copy(_currentDevice.CurrentButton);
                // lastTurboParam is replaced only when the button already carries key or scroll
                // turbo; otherwise the earlier remembered value stays.
                if (buttonParamBackup.FunctionId == (byte)Function.KeyTurbo ||
                    buttonParamBackup.FunctionId == (byte)Function.ScrollWheelTurbo)
                {
                    lastTurboParam = new KeyButtonParamBase(_currentDevice);
                    lastTurboParam.Copy(buttonParamBackup);
                }
                selectedId = CetFunctionSelectedIndex(buttonParamBackup);
                // Only mouse devices have wheel or gesture keys; any other device clears both
                // flags.
                if (_currentDevice.DevType == DeviceType.Mouse)
                {
                    isWheel = (_currentDevice.CurrentButton.KeyId == (byte)ButtonIndex.ScrollLeft ||
                    _currentDevice.CurrentButton.KeyId == (byte)ButtonIndex.ScrollUp ||
                    _currentDevice.CurrentButton.KeyId == (byte)ButtonIndex.ScrollDown ||
                    _currentDevice.CurrentButton.KeyId == (byte)ButtonIndex.ScrollRight);

                    isGustureKey = (_currentDevice.CurrentButton.KeyId == (byte)ButtonIndex.ThreeFingerUp ||
                    _currentDevice.CurrentButton.KeyId == (byte)ButtonIndex.ThreeFingerDown ||
                    _currentDevice.CurrentButton.KeyId == (byte)ButtonIndex.FourFingerUp ||
                    _currentDevice.CurrentButton.KeyId == (byte)ButtonIndex.FourFingerDown);
                }
                else
                {
                    isWheel = isGustureKey = false;
                }
                lvFunctionDetail.SelectedIndex = selectedId;
                SetTurboController(_currentDevice.CurrentButton);
            }
        }
    }
}
