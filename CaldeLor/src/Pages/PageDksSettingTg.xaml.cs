/*
 * Edits the DKS settings for one key: up to four bound keys in the slots chkb1–chkb4, each with a
 * row of seven trigger checkboxes, plus travel values shown on btn1–btn4. InitPage clones the
 * incoming TgTravelKeyParam into _hyBindingParam and builds the checkbox grid, and ShowDksStatus
 * then loads that clone into the controls; all later edits go to the clone. A slot is filled by
 * checking it and then pressing a physical key (ParseKeyboardData) or choosing an on-screen key
 * (CharactorButtonSelected), or by dragging onto it. The mouse handlers track the drag through bit
 * flags in _mouseLeftState. Language, theme and keyboard-data events are subscribed on Loaded and
 * dropped on Unloaded.
 */
using BelteTor;
using LangLibrary;
using UiLibrary;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using ToolLibrary;

namespace CaldeLor.Pages
{
    public partial class PageDksSettingTg : PageKeySettingTg
    {
        /// <summary>
        /// Maps checkbox index i in a row (0–6) to bit i of a TriggerCondition byte, so the seven
        /// boxes of a row pack into one byte.
        /// </summary>
        private byte[] DKS_FLAG = { 1, 2, 4, 8, 16, 32, 64 };

        /// <summary>
        /// Drag-tracking flags: 1 means the left button was seen pressed, 2 means the pointer has
        /// entered a slot, and 4 means a drag is armed or in progress. Several handlers set and
        /// clear these bits, and the mouse-up handler branches on them.
        /// </summary>
        private int _mouseLeftState;

        /// <summary>
        /// Kept while the travel dialog is modal so Unloaded can close it; SetDksTravel clears it
        /// afterwards.
        /// </summary>
        private PageHy.SetDksTravelDlgTg _travelWin;

        /// <summary>
        /// Set while ParseKeyboardData unchecks the selected slot, so the one-of-four handler
        /// leaves that change alone.
        /// </summary>
        private bool _releasingSlot;

        public PageDksSettingTg(PageKeyBindingMainTg page, KeyTravelLabelParam param)
        {
            // InitPage needs the XAML-created panels and slots, so it must run after
            // InitializeComponent.
            this.InitializeComponent();
            this.InitPage(page, param);
            this.Loaded += this.PageDksSetting_Loaded;
            this.Unloaded += this.PageDksSetting_Unloaded;
        }

        private void PageDksSetting_Loaded(object sender, RoutedEventArgs e)
        {
            // Language and theme are applied once here before subscribing, so the page looks right
            // even if neither event fires later.
            this.LanguageChanged();
            this.ThemeChanged();
            Global.LanguageChanged += this.LanguageChanged;
            Global.ThemeChanged += this.ThemeChanged;
            MainWindow.KbdDataArrived += this.KeyboardDataArrived;
            if (_pageAdvance is not null)
            {
                // Mouse-up is watched on the whole advance page rather than on the slots, so a
                // drag released outside every slot still reaches the handler.
                _pageAdvance.PreviewMouseLeftButtonUp += _pageAdvance_PreviewMouseLeftButtonUp;
            }
            // Multi-trigger keyboards show fixed travels from the device, so the two buttons that
            // open the travel dialog are disabled.
            if (_hyKeyboard is IMultiTrigger)
            {
                btn1.IsEnabled = false;
                btn4.IsEnabled = false;
            }
        }

        private void PageDksSetting_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= this.LanguageChanged;
            Global.ThemeChanged -= this.ThemeChanged;
            MainWindow.KbdDataArrived -= this.KeyboardDataArrived;
            if (_pageAdvance is not null)
            {
                _pageAdvance.PreviewMouseLeftButtonUp -= _pageAdvance_PreviewMouseLeftButtonUp;
            }
            // Closing an open travel dialog here keeps it from outliving the page.
            if(_travelWin is not null)
            {
                _travelWin.Close();
                _travelWin = null;
            }
        }

        private void _pageAdvance_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // _dragButton is the slot currently under the pointer while the button is held.
            // Releasing there drops the dragged element's key into that slot.
            if (_dragButton is not null)
            {
                var buttonDrag = _pageAdvance.GetCurrentDragElement();
                if (buttonDrag is not null)
                {
                    buttonDrag.IsHitTestVisible = true;
                    // Arguments run source then target: the dragged element's key is copied into
                    // the slot under the pointer.
                    SetDataContext(buttonDrag.DataContext, _dragButton.DataContext);
                    // Sets the drag flag again so a later release on this slot is treated as a
                    // drag out of it.
                    _mouseLeftState |= 4;
                    _pageAdvance.Cursor = Cursors.Hand;
                    this.Cursor = Cursors.Hand;
                    // Only the slot that received the drop has its DKS_Key field updated, using
                    // the key id read back from that slot's context.
                    if (_dragButton == chkb1)
                    {
                        var keyDrag = _dragButton.DataContext as CharacterKey;
                        _hyBindingParam.DKS_Key1 = (byte)keyDrag.KeyId;
                    }
                    else if (_dragButton == chkb2)
                    {
                        var keyDrag = _dragButton.DataContext as CharacterKey;
                        _hyBindingParam.DKS_Key2 = (byte)keyDrag.KeyId;
                    }
                    else if (_dragButton == chkb3)
                    {
                        var keyDrag = _dragButton.DataContext as CharacterKey;
                        _hyBindingParam.DKS_Key3 = (byte)keyDrag.KeyId;
                    }
                    else if (_dragButton == chkb4)
                    {
                        var keyDrag = _dragButton.DataContext as CharacterKey;
                        _hyBindingParam.DKS_Key4 = (byte)keyDrag.KeyId;
                    }
                }
            }
            else if ((_mouseLeftState & 4) == 4)
            {
                var buttonDrag = _pageAdvance.GetCurrentDragElement() as CheckBox;
                if (buttonDrag is not null)
                {
                    buttonDrag.IsHitTestVisible = true;
                    var mousePosition = MouseUtilities.GetMousePosition(_pageAdvance);
                    // The slot's bounds are mapped into the advance page's coordinates so they can
                    // be compared with the pointer position taken relative to the same page.
                    var buttonRect = new Rect(0, 0, buttonDrag.ActualWidth, buttonDrag.ActualHeight);
                    GeneralTransform gt = buttonDrag.TransformToAncestor(_pageAdvance);
                    if (!gt.TransformBounds(buttonRect).Contains(mousePosition))
                    {
                        // Released away from its own slot: the slot is emptied, and its DKS_Key is
                        // set to 0, which ShowDksStatus treats as "no key".
                        SetKeyNull(buttonDrag.DataContext);
                        _mouseLeftState &= ~4;
                        if (buttonDrag == chkb1)
                        {
                            _hyBindingParam.DKS_Key1 = 0;
                        }
                        else if (buttonDrag == chkb2)
                        {
                            _hyBindingParam.DKS_Key2 = 0;
                        }
                        else if (buttonDrag == chkb3)
                        {
                            _hyBindingParam.DKS_Key3 = 0;
                        }
                        else if (buttonDrag == chkb4)
                        {
                            _hyBindingParam.DKS_Key4 = 0;
                        }
                    }
                    else
                    {
                        // Released on the slot itself, so it counts as a click. The handler is
                        // called directly because setting IsChecked to true on a box that is
                        // already checked raises no Checked event.
                        buttonDrag.IsChecked = true;
                        Chkb_CheckeChanged(buttonDrag, null);
                    }
                }
            }
            else
            {
                // Any other left click on the advance page deselects all four slots.
                chkb1.IsChecked = chkb2.IsChecked = chkb3.IsChecked = chkb4.IsChecked = false;
            }
        }

        private void InitPage(PageKeyBindingMainTg page, KeyTravelLabelParam param)
        {
            _hyKeyTravelParam = param;
            // Edits go to a copy, so the incoming parameters are left alone apart from the reset
            // below.
            _hyBindingParam = ObjectOperator.Clone<TgTravelKeyParam>(param.TgKeyTravelParam);
            if (_hyBindingParam.FunctionId != HyKeyTravelFunctionIndex.DKS)
            {
                // For a key that was not yet DKS, TriggerCondition1 on the original is set to
                // 0xFF. Because DKS_Key1 is still 0 at that point, ShowDksStatus reads this value,
                // so all seven boxes of row 1 start checked.
                param.TgKeyTravelParam.TriggerCondition1 = 0xFF;
                _hyBindingParam.FunctionId = HyKeyTravelFunctionIndex.DKS;
            }
            _pageAdvance = page;
            // Lets the advance page report on-screen key choices to this page.
            _pageAdvance.CharactorButtonSelected = CharactorButtonSelected;
            // Builds 28 trigger boxes, 7 per row. Index i belongs to row i / 7; for example, i =
            // 15 is in row 3 (wpDks3), position 1.
            for (int i = 0; i < 7 * 4; i++)
            {
                WrapPanel wp = null, wpLine = null;
                if (i < 7)
                {
                    wp = wpDks1;
                    wpLine = wpDksLine1;
                }
                else if (i < 14)
                {
                    wp = wpDks2;
                    wpLine = wpDksLine2;
                }
                else if (i < 21)
                {
                    wp = wpDks3;
                    wpLine = wpDksLine3;
                }
                else if (i < 28)
                {
                    wp = wpDks4;
                    wpLine = wpDksLine4;
                }
                CheckBox chkb = new CheckBox();
                chkb.Style = (Style)FindResource("DksCheckboxStyle");
                // The Tag holds the global index 0–27, which SetCheckBoxStatus uses to find the
                // row again.
                chkb.Tag = i;
                chkb.Checked += Chkbx_CheckeChanged;
                chkb.Unchecked += Chkbx_CheckeChanged;
                wp.ItemWidth = 34;
                wp.Children.Add(chkb);
                // Connector boxes are skipped for i = 6, 12, 18 and 24. Each row therefore gets
                // exactly six, one for each gap between its seven boxes. For example, row 1 covers
                // i = 0–6, skips 6, and gets connectors for 0–5. SetCheckBoxStatus indexes
                // Children[0..5].
                if (i == 0 || i % 6 != 0)
                {
                    CheckBox chkbLine = new CheckBox();
                    chkbLine.Style = (Style)FindResource("DksLineCheckboxStyle");
                    chkbLine.Tag = i;
                    // Connectors are display-only; they are lit by SetCheckBoxStatus and cannot be
                    // clicked.
                    chkbLine.IsHitTestVisible = false;
                    wpLine.ItemWidth = 34;
                    wpLine.Children.Add(chkbLine);
                }
            }
            ShowDksStatus(param);
        }

        public void SetDksPresetsParam(TgTravelKeyParam keyParam)
        {
            // Only the DKS keys, sensitivity and trigger conditions are copied from the preset;
            // FunctionId and the page's own KeyId stay as they were.
            _hyBindingParam.DKS_Key1 = keyParam.DKS_Key1;
            _hyBindingParam.DKS_Key2 = keyParam.DKS_Key2;
            _hyBindingParam.DKS_Key3 = keyParam.DKS_Key3;
            _hyBindingParam.DKS_Key4 = keyParam.DKS_Key4;
            _hyBindingParam.Sensitivity_DKS = keyParam.Sensitivity_DKS;
            _hyBindingParam.TriggerCondition1 = keyParam.TriggerCondition1;
            _hyBindingParam.TriggerCondition2 = keyParam.TriggerCondition2;
            _hyBindingParam.TriggerCondition3 = keyParam.TriggerCondition3;
            _hyBindingParam.TriggerCondition4 = keyParam.TriggerCondition4;
            // The controls are redrawn from the updated clone. The original parameters are passed
            // only for slot 1's fallback label and trigger row.
            ShowDksStatus(_hyKeyTravelParam);
        }

        public void ShowDksStatus(KeyTravelLabelParam param)
        {
            KeyBindingStyleParam bindingParam = new KeyBindingStyleParam();
            string name;
            // An empty slot 1 falls back to the key this page edits. The slot takes that key's
            // label and id, and row 1 takes the original parameters' TriggerCondition1 rather than
            // the clone's.
            if (_hyBindingParam.DKS_Key1 == 0)
            {
                name = param.Content;
                _hyBindingParam.DKS_Key1 = _hyKeyTravelParam.TgKeyTravelParam.KeyId;
                for (int i = 0; i < 7; i++)
                {
                    ((CheckBox)wpDks1.Children[i]).IsChecked = (param.TgKeyTravelParam.TriggerCondition1 & DKS_FLAG[i]) == DKS_FLAG[i];
                }
            }
            else
            {
                name = CharacterKey.GetKeyNameByKeyId(_hyBindingParam.DKS_Key1);
                for (int i = 0; i < 7; i++)
                {
                    ((CheckBox)wpDks1.Children[i]).IsChecked = (_hyBindingParam.TriggerCondition1 & DKS_FLAG[i]) == DKS_FLAG[i];
                }
            }
            bindingParam.SetKey(param.KeyId, _hyBindingParam.DKS_Key1, name);
            chkb1.DataContext = bindingParam;
            chkb1.SetResourceReference(ToolTipProperty, "LangKey.AnyKeyBindingTip");

            KeyBindingStyleParam bindingParam1 = new KeyBindingStyleParam();
            // Slots 2–4 with key 0 get an empty binding, and their rows keep whatever check state
            // the boxes already have.
            if (_hyBindingParam.DKS_Key2 != 0)
            {
                name = CharacterKey.GetKeyNameByKeyId(_hyBindingParam.DKS_Key2);
                bindingParam1.SetKey(param.KeyId, _hyBindingParam.DKS_Key2, name);
                for (int i = 0; i < 7; i++)
                {
                    ((CheckBox)wpDks2.Children[i]).IsChecked = (_hyBindingParam.TriggerCondition2 & DKS_FLAG[i]) == DKS_FLAG[i];
                }
            }
            chkb2.DataContext = bindingParam1;
            chkb2.SetResourceReference(ToolTipProperty, "LangKey.AnyKeyBindingTip");

            KeyBindingStyleParam bindingParam2 = new KeyBindingStyleParam();
            if (_hyBindingParam.DKS_Key3 != 0)
            {
                name = CharacterKey.GetKeyNameByKeyId(_hyBindingParam.DKS_Key3);
                bindingParam2.SetKey(param.KeyId, _hyBindingParam.DKS_Key3, name);
                for (int i = 0; i < 7; i++)
                {
                    ((CheckBox)wpDks3.Children[i]).IsChecked = (_hyBindingParam.TriggerCondition3 & DKS_FLAG[i]) == DKS_FLAG[i];
                }
            }
            chkb3.DataContext = bindingParam2;
            chkb3.SetResourceReference(ToolTipProperty, "LangKey.AnyKeyBindingTip");

            KeyBindingStyleParam bindingParam3 = new KeyBindingStyleParam();
            if (_hyBindingParam.DKS_Key4 != 0)
            {
                name = CharacterKey.GetKeyNameByKeyId(_hyBindingParam.DKS_Key4);
                bindingParam3.SetKey(param.KeyId, _hyBindingParam.DKS_Key4, name);
                for (int i = 0; i < 7; i++)
                {
                    ((CheckBox)wpDks4.Children[i]).IsChecked = (_hyBindingParam.TriggerCondition4 & DKS_FLAG[i]) == DKS_FLAG[i];
                }
            }
            chkb4.DataContext = bindingParam3;
            chkb4.SetResourceReference(ToolTipProperty, "LangKey.AnyKeyBindingTip");

            // Each call recomputes the whole row of its index, so every row is recomputed seven
            // times. This writes each TriggerCondition back from the boxes and lights the
            // connectors. Rows of empty slots therefore store whatever their boxes show.
            for (int i = 0; i < 7*4; i++)
            {
                SetCheckBoxStatus(i);
            }

            // A sensitivity of 0 defaults to 14. It is stored in tenths of a millimetre, so 14 is
            // shown as "1.4mm".
            _hyBindingParam.Sensitivity_DKS = (_hyBindingParam.Sensitivity_DKS == 0 ? (byte)14 : _hyBindingParam.Sensitivity_DKS);
            if (_hyKeyboard is IMultiTrigger multiTrigger)
            {
                // On multi-trigger keyboards the outer buttons show TriggerTravel[0] and the inner
                // ones TriggerTravel[1], taken from the device rather than from the sensitivity.
                btn1.Content = string.Format("{0}mm", multiTrigger.TriggerTravel[0]);
                btn2.Content = string.Format("{0}mm", multiTrigger.TriggerTravel[1]);
                btn3.Content = string.Format("{0}mm", multiTrigger.TriggerTravel[1]);
                btn4.Content = string.Format("{0}mm", multiTrigger.TriggerTravel[0]);
            }
            else
            {
                // Sensitivity is divided by 10.0 to give millimetres, e.g. 25 becomes "2.5mm". The
                // inner buttons always read 3.6mm here.
                btn1.Content = string.Format("{0}mm", _hyBindingParam.Sensitivity_DKS / 10.0);
                btn2.Content = string.Format("3.6mm");
                btn3.Content = string.Format("3.6mm");
                btn4.Content = string.Format("{0}mm", _hyBindingParam.Sensitivity_DKS / 10.0);
            }
        }

        private void Chkbx_CheckeChanged(object sender, RoutedEventArgs e)
        {
            var chkb = sender as CheckBox;
            if (chkb is not null)
            {
                // Only a focused box (one the user clicked) triggers a recompute. The IsChecked
                // changes made in ShowDksStatus are skipped here and covered by its explicit
                // SetCheckBoxStatus pass.
                if(chkb.IsFocused)
                {
                    var id = Convert.ToInt32(chkb.Tag);
                    SetCheckBoxStatus(id);
                }
            }
        }

        /// <summary>
        /// 设置触发方式
        /// </summary>
        private void SetCheckBoxStatus(int id)
        {
            // id must be a trigger-box Tag in 0–27. Ranges of seven pick the row: 0–6 is row 1,
            // 7–13 row 2, 14–20 row 3, 21–27 row 4.
            WrapPanel wp = null;
            WrapPanel wpLine = null;
            int statusAll = 0;
            if (id >= 0 && id < 7)
            {
                wp = wpDks1;
                wpLine = wpDksLine1;
            }
            else if (id < 14)
            {
                wp = wpDks2;
                wpLine = wpDksLine2;
            }
            else if (id < 21)
            {
                wp = wpDks3;
                wpLine = wpDksLine3;
            }
            else if (id < 28)
            {
                wp = wpDks4;
                wpLine = wpDksLine4;
            }
            int statusContinuous = 0;
            int i = 0;
            // Both masks set bit i when box i is checked. statusAll becomes the stored
            // TriggerCondition byte. For example, boxes 1, 2 and 3 checked give 0x0E, stored as
            // 14.
            foreach (CheckBox chkb in wp.Children)
            {
                if (chkb.IsChecked == true)
                {
                    statusContinuous |= (1 << i);
                    statusAll |= DKS_FLAG[i];
                }
                else
                {
                    statusContinuous &= ~(1 << i);
                    statusAll &= ~DKS_FLAG[i];
                }
                i++;
            }
            if (id >= 0 && id < 7)
            {
                _hyBindingParam.TriggerCondition1 = (byte)statusAll;
            }
            else if (id < 14)
            {
                _hyBindingParam.TriggerCondition2 = (byte)statusAll;
            }
            else if (id < 21)
            {
                _hyBindingParam.TriggerCondition3 = (byte)statusAll;
            }
            else if (id < 28)
            {
                _hyBindingParam.TriggerCondition4 = (byte)statusAll;
            }
            ((CheckBox)wpLine.Children[0]).IsChecked = (statusContinuous & 0x03) == 0x03;
            ((CheckBox)wpLine.Children[1]).IsChecked = (statusContinuous & 0x06) == 0x06;
            ((CheckBox)wpLine.Children[2]).IsChecked = (statusContinuous & 0x0C) == 0x0C;
            ((CheckBox)wpLine.Children[3]).IsChecked = (statusContinuous & 0x18) == 0x18;
            ((CheckBox)wpLine.Children[4]).IsChecked = (statusContinuous & 0x30) == 0x30;
            ((CheckBox)wpLine.Children[5]).IsChecked = (statusContinuous & 0x60) == 0x60;
        }

        private void SetCheckBoxTheme(WrapPanel wp, WrapPanel wpLine, Color color)
        {
            foreach (object item in wp.Children)
            {
                var chkb = item as CheckBox;
                if (chkb is not null)
                {
                    // A new brush is created per box, and the grid and connector boxes of one row
                    // share the same color.
                    chkb.Background = new SolidColorBrush(color);
                }
            }
            foreach (object item in wpLine.Children)
            {
                var chkb = item as CheckBox;
                if (chkb is not null)
                {
                    chkb.Background = new SolidColorBrush(color);
                }
            }
        }

        private void CharactorButtonSelected(object obj)
        {
            // Any checked slot takes the chosen key. Because the slots act as one-of-four,
            // normally at most one is checked. A null obj skips everything.
            var ch = (CharacterKey)obj;
            if (ch is not null)
            {
                if (chkb1.IsChecked == true)
                {
                    // Resetting the drag flags keeps a finished key choice from being read as part
                    // of a drag.
                    _mouseLeftState = 0;
                    SetDataContext(obj, chkb1.DataContext);
                    _hyBindingParam.DKS_Key1 = (byte)ch.KeyId;
                }
                if (chkb2.IsChecked == true)
                {
                    _mouseLeftState = 0;
                    SetDataContext(obj, chkb2.DataContext);
                    _hyBindingParam.DKS_Key2 = (byte)ch.KeyId;
                }
                if (chkb3.IsChecked == true)
                {
                    _mouseLeftState = 0;
                    SetDataContext(obj, chkb3.DataContext);
                    _hyBindingParam.DKS_Key3 = (byte)ch.KeyId;
                }
                if (chkb4.IsChecked == true)
                {
                    _mouseLeftState = 0;
                    SetDataContext(obj, chkb4.DataContext);
                    _hyBindingParam.DKS_Key4 = (byte)ch.KeyId;
                }
            }
        }

        private void DksTravelSetting(Visibility isVisiable)
        {
            if (_pageAdvance is not null)
            {
                // Shows or hides the advance page's top mask around the modal travel dialog.
                _pageAdvance.SetMaskTop(isVisiable);
            }
        }

        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            var btn = sender as CheckBox;
            // Bit 2 records that the pointer is over a slot; Btn_PreviewMouseMove needs it before
            // it can arm a drag.
            _mouseLeftState |= 2;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Entered with the button held: this slot becomes the drop target. Bit 4 is
                // cleared so the mouse-up handler takes its drop branch, and the drag image is
                // shown fully opaque over a target.
                _mouseLeftState |= 1;
                _mouseLeftState &= ~4;
                _dragButton = btn;
                var daOld = _pageAdvance.GetCurrentDragAdorner();
                if (daOld is not null)
                {
                    daOld.SetOpacity(1);
                }
            }
            else
            {
                _mouseLeftState &= ~1;
                // The hand cursor signals that a filled slot can be dragged; an empty slot shows
                // the arrow.
                if (KeyIsNull(btn.DataContext))
                {
                    _pageAdvance.Cursor = Cursors.Arrow;
                }
                else
                {
                    _pageAdvance.Cursor = Cursors.Hand;
                }
            }
        }

        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving a slot ends its role as drop target. With the button still held, the drag
            // image returns to the 0.7 opacity it was created with.
            _dragButton = null;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var daOld = _pageAdvance.GetCurrentDragAdorner();
                if (daOld is not null)
                {
                    daOld.SetOpacity(0.7);
                }
            }
            else
            {
                // Leaving with the button up cancels any armed drag.
                _mouseLeftState &= ~4;
                _pageAdvance.Cursor = Cursors.Arrow;
            }
        }

        private void Btn_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                _mouseLeftState |= 1;
            }
            else
            {
                _mouseLeftState &= ~1;
            }
            var btn = sender as CheckBox;
            // State 0x03 (pressed and over a slot, not yet armed) arms a drag from this slot if it
            // holds a key. The next move, at state 0x07, starts the visible drag.
            if ((_mouseLeftState & 7) == 0x03)
            {
                if (_dragButton is null && !KeyIsNull(btn.DataContext))
                {
                    _dragButton = btn;
                    _mouseLeftState |= 4;
                }
            }
            else if ((_mouseLeftState & 7) == 0x07)
            {
                // The drag image is created only once per drag. The existing adorner is reused on
                // later moves.
                var da = _pageAdvance.GetCurrentDragAdorner();
                if (da is null)
                {
                    if(Global.theme.Mode == UiLibrary.ThemeColorIndex.Light)
                    {
                        btn.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                    }
                    else
                    {
                        btn.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                    }
                    var layer = AdornerLayer.GetAdornerLayer(_pageAdvance);
                    // The adorner shows a copy of the slot at 0.7 opacity that follows the
                    // pointer. The hidden cursor leaves the copy as the only visible pointer.
                    var drag = new DragAdorner(_pageAdvance, btn.RenderSize, btn, 0.7);
                    layer.Add(drag);
                    // With the source slot hidden from hit testing, slots under it can still
                    // receive MouseEnter and act as drop targets.
                    btn.IsHitTestVisible = false;
                    _pageAdvance.Cursor = Cursors.None;
                    _mouseLeftState |= 4;
                }
            }
        }

        private void LanguageChanged()
        {
            if (LangLibrary.Language.LangId == LanguageIndex.English)
            {
                // The label is centered over a wider area: offset = -(W - width) / 2, with W = 100
                // for English and 138 otherwise. For example, a 40-wide slot gets -30 in English.
                // chkb1's width is used for all four slots.
                SetOffset(chkb1.DataContext, -1 * (100 - chkb1.Width) / 2, 0);
                SetOffset(chkb2.DataContext, -1 * (100 - chkb1.Width) / 2, 0);
                SetOffset(chkb3.DataContext, -1 * (100 - chkb1.Width) / 2, 0);
                SetOffset(chkb4.DataContext, -1 * (100 - chkb1.Width) / 2, 0);
            }
            else
            {
                SetOffset(chkb1.DataContext, -1 * (138 - chkb1.Width) / 2, 0);
                SetOffset(chkb2.DataContext, -1 * (138 - chkb1.Width) / 2, 0);
                SetOffset(chkb3.DataContext, -1 * (138 - chkb1.Width) / 2, 0);
                SetOffset(chkb4.DataContext, -1 * (138 - chkb1.Width) / 2, 0);
            }
        }

        private void ThemeChanged()
        {
            if (Global.theme.Mode == UiLibrary.ThemeColorIndex.Light)
            {
                // Both themes use the same button images; only text and checkbox colors differ.
                btn1.Tag = string.Format("/Images/KeyTravel/DownTop.png");
                btn2.Tag = string.Format("/Images/KeyTravel/DownBottom.png");
                btn3.Tag = string.Format("/Images/KeyTravel/UpBottom.png");
                btn4.Tag = string.Format("/Images/KeyTravel/UpTop.png");
                btn1.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                btn2.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                btn3.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                btn4.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                // The light theme uses dark grey boxes (86,86,86) with white button text; the dark
                // theme uses light grey (169,169,169) with black text.
                SetCheckBoxTheme(wpDks1, wpDksLine1, Color.FromRgb(86, 86, 86));
                SetCheckBoxTheme(wpDks2, wpDksLine2, Color.FromRgb(86, 86, 86));
                SetCheckBoxTheme(wpDks3, wpDksLine3, Color.FromRgb(86, 86, 86));
                SetCheckBoxTheme(wpDks4, wpDksLine4, Color.FromRgb(86, 86, 86));
            }
            else
            {
                btn1.Tag = string.Format("/Images/KeyTravel/DownTop.png");
                btn2.Tag = string.Format("/Images/KeyTravel/DownBottom.png");
                btn3.Tag = string.Format("/Images/KeyTravel/UpBottom.png");
                btn4.Tag = string.Format("/Images/KeyTravel/UpTop.png");
                btn1.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                btn2.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                btn3.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                btn4.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                SetCheckBoxTheme(wpDks1, wpDksLine1, Color.FromRgb(169, 169, 169));
                SetCheckBoxTheme(wpDks2, wpDksLine2, Color.FromRgb(169, 169, 169));
                SetCheckBoxTheme(wpDks3, wpDksLine3, Color.FromRgb(169, 169, 169));
                SetCheckBoxTheme(wpDks4, wpDksLine4, Color.FromRgb(169, 169, 169));
            }
        }

        /// <summary>
        /// Makes the four slots behave as one-of-four. A user click keeps the clicked slot checked,
        /// even if it was already checked, and unchecks the others. The IsFocused and IsMouseOver
        /// tests stop programmatic changes from re-running this, but _selectedButton is still set
        /// whenever a slot becomes checked, and cleared when the selected slot is unchecked.
        /// </summary>
        private void Chkb_CheckeChanged(object sender, RoutedEventArgs e)
        {
            var chk = sender as CheckBox;
            if (chk?.IsChecked == true)
            {
                _selectedButton = chk;
            }
            else if (_selectedButton == chk)
            {
                _selectedButton = null;
            }
            // Unchecking the other three does not re-enter this branch, because those boxes are
            // neither focused nor under the pointer.
            if (chk is not null && !_releasingSlot && chk.IsFocused && chk.IsMouseOver)
            {
                chk.IsChecked = true;
                if (chk == chkb1)
                {
                    chkb2.IsChecked = false;
                    chkb3.IsChecked = false;
                    chkb4.IsChecked = false;
                }
                else if (chk == chkb2)
                {
                    chkb1.IsChecked = false;
                    chkb3.IsChecked = false;
                    chkb4.IsChecked = false;
                }
                else if (chk == chkb3)
                {
                    chkb1.IsChecked = false;
                    chkb2.IsChecked = false;
                    chkb4.IsChecked = false;
                }
                else if(chk == chkb4)
                {
                    chkb1.IsChecked = false;
                    chkb2.IsChecked = false;
                    chkb3.IsChecked = false;
                }
            }
        }

        public override bool SaveBindingParam()
        {
            // Reports success without copying anything from _hyBindingParam itself.
            return true;
        }

        private void btn1_Click(object sender, RoutedEventArgs e)
        {
            SetDksTravel();
        }

        private void btn4_Click(object sender, RoutedEventArgs e)
        {
            SetDksTravel();
        }

        private void SetDksTravel()
        {
            DksTravelSetting(Visibility.Visible);
            // The dialog starts at the current sensitivity in tenths of a millimetre and blocks
            // until closed.
            _travelWin = new PageHy.SetDksTravelDlgTg(_hyKeyboard, _hyBindingParam.Sensitivity_DKS);
            _travelWin.Owner = (Window)Global.MainWndHadle;
            _travelWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            _travelWin.ShowInTaskbar = false;
            var dialogResult = _travelWin.ShowDialog();
            // Only an OK result stores the new travel. Both outer buttons get the new label; for
            // example, 20 becomes "2.0mm".
            if (dialogResult == true)
            {
                _hyBindingParam.Sensitivity_DKS = _travelWin.Travel;
                btn1.Content = btn4.Content = string.Format("{0}mm", _hyBindingParam.Sensitivity_DKS / 10.0);
            }
            // The mask is hidden and the field cleared however the dialog ended.
            DksTravelSetting(Visibility.Hidden);
            _travelWin = null;
        }

        protected override void ParseKeyboardData(int correctedVKey, int usageId, ushort flags)
        {
            // Codes 0 and 0xFF are ignored, as is any key pressed while no slot is selected.
            if (correctedVKey != 0xFF && correctedVKey != 0 && _selectedButton is not null)
            {
                // Focus moves off the slot first; unchecking it below is marked with
                // _releasingSlot so Chkb_CheckeChanged does not check it again.
                btn1.Focus();
                var c = CharacterKey.GetKeyByUsageId(usageId);
                // An unknown usage leaves the slot's label and key as they were.
                if (c.KeyId == 0)
                {
                    // Because this return comes after the focus move, the slot stays checked and
                    // selected and keeps waiting for a key.
                    return;
                }
                // The new key's label is written into the selected slot, and the matching DKS_Key
                // field stores its id.
                SetDataContext(c, _selectedButton.DataContext);
                if (chkb1 == _selectedButton)
                {
                    _mouseLeftState = 0;
                    _hyBindingParam.DKS_Key1 = (byte)c.KeyId;
                }
                if (chkb2 == _selectedButton)
                {
                    _mouseLeftState = 0;
                    _hyBindingParam.DKS_Key2 = (byte)c.KeyId;
                }
                if (chkb3 == _selectedButton)
                {
                    _mouseLeftState = 0;
                    _hyBindingParam.DKS_Key3 = (byte)c.KeyId;
                }
                if (chkb4 == _selectedButton)
                {
                    _mouseLeftState = 0;
                    _hyBindingParam.DKS_Key4 = (byte)c.KeyId;
                }
                _releasingSlot = true;
                _selectedButton.IsChecked = false;
                _releasingSlot = false;
                // The handler already clears _selectedButton when the selected slot is unchecked;
                // clearing it here as well ends the selection regardless.
                _selectedButton = null;
            }
        }
    }
}
