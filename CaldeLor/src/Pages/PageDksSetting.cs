/*
 * Edits the dynamic keystroke settings of one analog key: up to four bound keys, seven press and
 * release stages for each, and one actuation travel. Edits go to a clone of the key's parameters,
 * `_hyBindingParam`, which `ShowDksStatus` paints into the four slot checkboxes (`chkb1`–`chkb4`)
 * and four rows of stage checkboxes. A slot gets its key in one of three ways: a physical keypress
 * (`ParseKeyboardData`), a pick from the host page's list (`CharactorButtonSelected`), or a drag
 * between slots. The drag handlers share the `_mouseLeftState` bits and `_dragButton`, and the
 * drop is resolved on the host page's mouse-up. Stage changes rebuild a slot's trigger-condition
 * byte and its connector lines in `SetCheckBoxStatus`.
 */
using BelteTor;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Interop;
using U = System.Windows.Controls;
using UiLibrary;
using static LangLibrary.Language;
using LangLibrary;
using ToolLibrary;
using static ToolLibrary.ObjectOperator;
using static CaldeLor.MainWindow;
using UiLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// Interaction logic for PageDksSetting.xaml
    /// </summary>
    public partial class PageDksSetting : PageKeySetting
    {
        /// <summary>
        /// Entry i is the mask tested and set in a slot's trigger-condition byte for the stage
        /// checkbox at position i of its row. Seven entries match the seven stage boxes per row.
        /// </summary>
        byte[] DKS_FLAG = new byte[] { 0X01, 0X02, 0X04, 0X18, 0X20, 0X40, 0X80 };
        /// <summary>
        /// Drag state bits. 0x01 means the left button was seen pressed over a slot. 0x02 means the
        /// pointer has entered a slot. 0x04 means a drag source is armed or a drop has just landed.
        /// Assigning 0x00 after a keyboard or list assignment clears any half-finished drag.
        /// </summary>
        private int _mouseLeftState = 0;
        /// <summary>
        /// Held in a field only so that `PageDksSetting_Unloaded` can close a travel dialog that is
        /// still open.
        /// </summary>
        private SetDksTravelDlg _travelWin;

        /// <summary>
        /// `param` is the key being edited, and `page` is the host page that owns the key list, the
        /// drag adorner and the top mask.
        /// </summary>
        public PageDksSetting(PageKeyBindingHy page, KeyTravelLabelParam param)
        {
            // Must run first, because `InitPage` reads the named panels and finds the checkbox
            // styles in resources.
            InitializeComponent();
            InitPage(page, param);

            // Event hookups wait until Loaded, and each one is undone on Unloaded, so the page
            // never stays subscribed to static events while it is off screen.
            this.Loaded += PageDksSetting_Loaded;
            this.Unloaded += PageDksSetting_Unloaded;
        }

        private void PageDksSetting_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs both handlers once so the current language offsets and theme colours apply
            // before any change event arrives.
            LanguageChanged();
            ThemeChanged();
            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;
            // `KbdDataArrived` is static, so it holds this page through this handler until
            // Unloaded removes it.
            MainWindow.KbdDataArrived += KeyboardDataArrived;
            // Drops are resolved on the host page's mouse-up because an active drag hides the
            // source slot from hit testing, so the release may not reach any slot.
            if (_pageAdvance != null)
            {
                _pageAdvance.PreviewMouseLeftButtonUp += _pageAdvance_PreviewMouseLeftButtonUp;
            }
        }

        /// <summary>
        /// Mirrors every subscription made in Loaded, so repeated load and unload cycles never
        /// stack handlers.
        /// </summary>
        private void PageDksSetting_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;
            MainWindow.KbdDataArrived -= KeyboardDataArrived;
            if (_pageAdvance != null)
            {
                _pageAdvance.PreviewMouseLeftButtonUp -= _pageAdvance_PreviewMouseLeftButtonUp;
            }
            // Closing an open travel dialog here makes its `ShowDialog` return inside
            // `SetDksTravel`, which then clears the field again.
            if (_travelWin != null)
            {
                _travelWin.Close();
                _travelWin = null;
            }
        }

        /// <summary>
        /// Ends a slot interaction. If the pointer is over a slot (`_dragButton`), the dragged
        /// element's key is copied onto it. If a drag is armed but no slot is under the pointer,
        /// the result depends on where the release happened: outside the source's bounds it clears
        /// the source, inside it counts as a click on the source. With neither, releasing anywhere
        /// unchecks all four slots.
        /// </summary>
        private void _pageAdvance_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // While the button is held, `Button_MouseEnter` sets `_dragButton` to the slot under
            // the pointer, so here it is the drop target, not the source.
            if (_dragButton != null)
            {
                // Null when no adorner drag is running, for example a press and release on one
                // slot without moving far enough to start a drag. In that case nothing is copied.
                ContentControl ctrl = _pageAdvance.GetCurrentDragElement();
                if (ctrl != null)
                {
                    // The source was made hit-test invisible when the drag started, so that the
                    // slot beneath the pointer could receive enter events. Hit testing is restored
                    // here.
                    ctrl.IsHitTestVisible = true;
                    // Copies the dragged slot's key onto the target slot's data context, and the
                    // branches below store the target's usage id in the matching `DKS_Key` field.
                    SetDataContext(ctrl.DataContext, _dragButton.DataContext);
                    // Sets 0x04 again after a drop. A later release that lands over no slot then
                    // runs the second branch below.
                    _mouseLeftState |= 0X04;
                    _pageAdvance.Cursor = Cursors.Hand;
                    this.Cursor = Cursors.Hand;

                    // The slot controls map to the bound-key fields in a fixed way: `chkb1` to
                    // `DKS_Key1`, and so on up to `chkb4` to `DKS_Key4`.
                    if (_dragButton == chkb1)
                    {
                        CharacterKey key = _dragButton.DataContext as CharacterKey;
                        _hyBindingParam.DKS_Key1 = (byte)key.UsageId;
                    }
                    else if (_dragButton == chkb2)
                    {
                        CharacterKey key = _dragButton.DataContext as CharacterKey;
                        _hyBindingParam.DKS_Key2 = (byte)key.UsageId;
                    }
                    else if (_dragButton == chkb3)
                    {
                        CharacterKey key = _dragButton.DataContext as CharacterKey;
                        _hyBindingParam.DKS_Key3 = (byte)key.UsageId;
                    }
                    else if (_dragButton == chkb4)
                    {
                        CharacterKey key = _dragButton.DataContext as CharacterKey;
                        _hyBindingParam.DKS_Key4 = (byte)key.UsageId;
                    }
                }
            }
            else if ((_mouseLeftState & 0X04) == 0X04)
            {
                // Only a checkbox drag source is handled here. Any other dragged element falls
                // through with no change.
                CheckBox btn = _pageAdvance.GetCurrentDragElement() as CheckBox;
                if (btn != null)
                {
                    btn.IsHitTestVisible = true;
                    // Both the mouse point and the source's bounds are taken in the host page's
                    // coordinates, so `Contains` compares like with like.
                    Point pt = MouseUtilities.GetMousePosition(_pageAdvance);
                    GeneralTransform transform = btn.TransformToAncestor(_pageAdvance);
                    Rect rc = transform.TransformBounds(new Rect(0, 0, btn.ActualWidth, btn.ActualHeight));
                    // Releasing outside the source's own rectangle means it was dragged off and
                    // dropped on no slot. That unbinds the source key and zeroes its slot field.
                    if (!rc.Contains(pt))
                    {
                        SetKeyNull(btn.DataContext);
                        _mouseLeftState &= ~0X04;
                        if (btn == chkb1)
                        {
                            _hyBindingParam.DKS_Key1 = 0;
                        }
                        else if (btn == chkb2)
                        {
                            _hyBindingParam.DKS_Key2 = 0;
                        }
                        else if (btn == chkb3)
                        {
                            _hyBindingParam.DKS_Key3 = 0;
                        }
                        else if (btn == chkb4)
                        {
                            _hyBindingParam.DKS_Key4 = 0;
                        }
                    }
                    else
                    {
                        // Releasing inside the source counts as a click. The slot is checked and
                        // then run through the same exclusive-selection logic as a real click.
                        btn.IsChecked = true;
                        Chkb_CheckeChanged(btn, null);
                    }
                }
            }
            else
            {
                // Clicking anywhere else on the host page deselects every slot, so neither a
                // keypress nor a list pick has a target any more.
                chkb1.IsChecked = chkb2.IsChecked = chkb3.IsChecked = chkb4.IsChecked = false;
            }
        }

        /// <summary>
        /// Keeps the caller's parameters in `_hyKeyTravelParam` and edits a clone, so nothing
        /// changes on the original until the result is used elsewhere.
        /// </summary>
        private void InitPage(PageKeyBindingHy page, KeyTravelLabelParam param)
        {
            _hyKeyTravelParam = param;
            _hyBindingParam = param.HyKeyTravelParam.Clone<HyKeyParam>();
            // When the key had another function, it is switched to DKS. `TriggerCondition1` on the
            // original is set to 0xff; `ShowDksStatus` reads that original value while `DKS_Key1`
            // is 0. Because 0xff & mask == mask for every `DKS_FLAG` entry, all seven stages of
            // row 1 start checked.
            if (_hyBindingParam.FunctionId != HyKeyTravelFunctionIndex.DKS)
            {
                param.HyKeyTravelParam.TriggerCondition1 = 0xff;
                _hyBindingParam.FunctionId = HyKeyTravelFunctionIndex.DKS;
            }
            _pageAdvance = page;
            // Registers the callback that the host page's key list calls when the user picks a
            // key.
            _pageAdvance.CharactorButtonSelected = CharactorButtonSelected;
            // Builds 28 stage boxes in four rows of seven. The global index i (0–27) goes into
            // Tag, and `SetCheckBoxStatus` uses it to find the row again, e.g. Tag 15 falls in
            // 14–20 and so selects row 3.
            for (int i = 0; i < 28; i++)
            {
                WrapPanel wpDks = null;
                WrapPanel wpDksLine = null;
                if (i < 7)
                {
                    wpDks = wpDks1;
                    wpDksLine = wpDksLine1;
                }
                else if (i < 14)
                {
                    wpDks = wpDks2;
                    wpDksLine = wpDksLine2;
                }
                else if (i < 21)
                {
                    wpDks = wpDks3;
                    wpDksLine = wpDksLine3;
                }
                else if (i < 28)
                {
                    wpDks = wpDks4;
                    wpDksLine = wpDksLine4;
                }
                CheckBox chkbx = new CheckBox();
                chkbx.Style = (Style)FindResource("DksCheckboxStyle");
                chkbx.Tag = i;
                // Both Checked and Unchecked go to one handler, because a row's condition byte is
                // rebuilt from all of its boxes either way.
                chkbx.Checked += Chkbx_CheckeChanged;
                chkbx.Unchecked += Chkbx_CheckeChanged;
                // Each item is 34 wide. The XAML shifts the connector panel right by 17, half of
                // that, so each connector falls between two neighbouring stage boxes.
                wpDks.ItemWidth = 34;
                wpDks.Children.Add(chkbx);
                // Gives each row six connectors, one per gap between seven boxes, by skipping the
                // single index in each row that is a nonzero multiple of 6. Row 1 skips 6; row 2
                // (7–13) skips 12, leaving 7–11 and 13; row 3 skips 18; row 4 skips 24.
                // `SetCheckBoxStatus` relies on exactly six connectors per row.
                if (i == 0 || i % 6 != 0)
                {
                    CheckBox lineCheckbx = new CheckBox();
                    lineCheckbx.Style = (Style)FindResource("DksLineCheckboxStyle");
                    lineCheckbx.Tag = i;
                    // Connectors show state only. They let clicks pass through to the stage boxes
                    // in the same grid cell.
                    lineCheckbx.IsHitTestVisible = false;
                    wpDksLine.ItemWidth = 34;
                    wpDksLine.Children.Add(lineCheckbx);
                }
            }
            ShowDksStatus(param);
        }

        /// <summary>
        /// Overwrites the four bound keys, travel and trigger conditions with a preset's values,
        /// then repaints every slot and row from them.
        /// </summary>
        public void SetDksPresetsParam(HyKeyParam keyParam)
        {
            _hyBindingParam.DKS_Key1 = keyParam.DKS_Key1;
            _hyBindingParam.DKS_Key2 = keyParam.DKS_Key2;
            _hyBindingParam.DKS_Key3 = keyParam.DKS_Key3;
            _hyBindingParam.DKS_Key4 = keyParam.DKS_Key4;
            _hyBindingParam.Sensitivity_DKS = keyParam.Sensitivity_DKS;
            _hyBindingParam.TriggerCondition1 = keyParam.TriggerCondition1;
            _hyBindingParam.TriggerCondition2 = keyParam.TriggerCondition2;
            _hyBindingParam.TriggerCondition3 = keyParam.TriggerCondition3;
            _hyBindingParam.TriggerCondition4 = keyParam.TriggerCondition4;
            ShowDksStatus(_hyKeyTravelParam);
        }

        /// <summary>
        /// Repaints the whole page from `_hyBindingParam`, and then writes every row's boxes back
        /// into its trigger-condition byte. For slots 2–4 with key 0 the boxes are left as they
        /// are, so that write-back stores whatever they currently show.
        /// </summary>
        public void ShowDksStatus(KeyTravelLabelParam param)
        {
            string strKey = null;
            KeyBindingStyleParam keyStyle = new KeyBindingStyleParam(0.0, 0.0);
            // An empty first slot defaults to the key being configured itself, labelled with the
            // key's own caption, and its stages come from the original parameters rather than the
            // clone.
            if (_hyBindingParam.DKS_Key1 == 0)
            {
                strKey = param.Content;
                _hyBindingParam.DKS_Key1 = _hyKeyTravelParam.HyKeyTravelParam.KeyId;
                for (int i = 0; i < 7; i++)
                {
                    ((CheckBox)wpDks1.Children[i]).IsChecked = (param.HyKeyTravelParam.TriggerCondition1 & DKS_FLAG[i]) == DKS_FLAG[i];
                }
            }
            else
            {
                strKey = CharacterKey.GetKeyNameByUsageId(_hyBindingParam.DKS_Key1);
                for (int i = 0; i < 7; i++)
                {
                    ((CheckBox)wpDks1.Children[i]).IsChecked = (_hyBindingParam.TriggerCondition1 & DKS_FLAG[i]) == DKS_FLAG[i];
                }
            }
            // Each slot's data context is a fresh `KeyBindingStyleParam`. Slots 2–4 stay empty
            // unless their key field is nonzero.
            keyStyle.SetKey(param.KeyId, _hyBindingParam.DKS_Key1, strKey);
            chkb1.SetResourceReference(ToolTipProperty, "LangKey.AnyKeyBindingTip");
            chkb1.DataContext = keyStyle;

            KeyBindingStyleParam key2Style = new KeyBindingStyleParam(0.0, 0.0);
            if (_hyBindingParam.DKS_Key2 != 0)
            {
                strKey = CharacterKey.GetKeyNameByUsageId(_hyBindingParam.DKS_Key2);
                key2Style.SetKey(param.KeyId, _hyBindingParam.DKS_Key2, strKey);
                for (int i = 0; i < 7; i++)
                {
                    ((CheckBox)wpDks2.Children[i]).IsChecked = (_hyBindingParam.TriggerCondition2 & DKS_FLAG[i]) == DKS_FLAG[i];
                }
            }
            chkb2.SetResourceReference(ToolTipProperty, "LangKey.AnyKeyBindingTip");
            chkb2.DataContext = key2Style;

            KeyBindingStyleParam key3Style = new KeyBindingStyleParam(0.0, 0.0);
            if (_hyBindingParam.DKS_Key3 != 0)
            {
                strKey = CharacterKey.GetKeyNameByUsageId(_hyBindingParam.DKS_Key3);
                key3Style.SetKey(param.KeyId, _hyBindingParam.DKS_Key3, strKey);
                for (int i = 0; i < 7; i++)
                {
                    ((CheckBox)wpDks3.Children[i]).IsChecked = (_hyBindingParam.TriggerCondition3 & DKS_FLAG[i]) == DKS_FLAG[i];
                }
            }
            chkb3.SetResourceReference(ToolTipProperty, "LangKey.AnyKeyBindingTip");
            chkb3.DataContext = key3Style;

            KeyBindingStyleParam key4Style = new KeyBindingStyleParam(0.0, 0.0);
            if (_hyBindingParam.DKS_Key4 != 0)
            {
                strKey = CharacterKey.GetKeyNameByUsageId(_hyBindingParam.DKS_Key4);
                key4Style.SetKey(param.KeyId, _hyBindingParam.DKS_Key4, strKey);
                for (int i = 0; i < 7; i++)
                {
                    ((CheckBox)wpDks4.Children[i]).IsChecked = (_hyBindingParam.TriggerCondition4 & DKS_FLAG[i]) == DKS_FLAG[i];
                }
            }
            chkb4.SetResourceReference(ToolTipProperty, "LangKey.AnyKeyBindingTip");
            chkb4.DataContext = key4Style;

            // Ticking boxes in code does not reach `SetCheckBoxStatus`, because
            // `Chkbx_CheckeChanged` needs keyboard focus. The rows and connectors are therefore
            // recomputed here for all 28 indices. This repeats each row seven times, with the same
            // result each time.
            for (int i = 0; i < 28; i++)
            {
                SetCheckBoxStatus(i);
            }

            // 距离显示
            _hyBindingParam.Sensitivity_DKS = _hyBindingParam.Sensitivity_DKS == 0 ? (byte)14 : _hyBindingParam.Sensitivity_DKS;
            // Travel is stored in tenths of a millimetre, and 0 is taken as unset and replaced by
            // 14. For example, 14 / 10.0 is shown as "1.4mm".
            btn1.Content = string.Format("{0}mm", _hyBindingParam.Sensitivity_DKS / 10.0);
            btn2.Content = string.Format("{0}mm", _hyKeyboard.TravelArray[1]);
            btn3.Content = string.Format("{0}mm", _hyKeyboard.TravelArray[1]);
            btn4.Content = string.Format("{0}mm", _hyBindingParam.Sensitivity_DKS / 10.0);
        }

        /// <summary>
        /// Only focused boxes, which are user clicks, recompute here. Programmatic changes made
        /// during `ShowDksStatus` are skipped.
        /// </summary>
        private void Chkbx_CheckeChanged(object sender, RoutedEventArgs e)
        {
            CheckBox chkb = sender as CheckBox;
            if (chkb != null && chkb.IsFocused)
            {
                int id = Convert.ToInt32(chkb.Tag);
                SetCheckBoxStatus(id);
            }
        }

        /// <summary>
        /// Rebuilds one row's trigger-condition byte from its seven boxes and lights its
        /// connectors. Precondition: id is in 0–27. Anything else leaves the panels null and fails
        /// on the loop below.
        /// </summary>
        private void SetCheckBoxStatus(int id)
        {
            WrapPanel wpDks = null;
            WrapPanel wpDksLine = null;
            int byTriggerCond = 0;
            if (id >= 0 && id < 7)
            {
                wpDks = wpDks1;
                wpDksLine = wpDksLine1;
            }
            else if (id < 14)
            {
                wpDks = wpDks2;
                wpDksLine = wpDksLine2;
            }
            else if (id < 21)
            {
                wpDks = wpDks3;
                wpDksLine = wpDksLine3;
            }
            else if (id < 28)
            {
                wpDks = wpDks4;
                wpDksLine = wpDksLine4;
            }
            // `checkedVal` records box positions as plain bits 0–6 for the connectors, while
            // `byTriggerCond` uses the `DKS_FLAG` masks stored for the key. Connector j lights
            // when boxes j and j+1 are both checked. For example, boxes 0, 1 and 2 checked give
            // 0x07, which lights connectors 0 (0x03) and 1 (0x06) only.
            int checkedVal = 0;
            int i = 0;
            foreach (var ctrl in wpDks.Children)
            {
                var chkb = ctrl as CheckBox;
                if (chkb.IsChecked == true)
                {
                    checkedVal = checkedVal | (1 << i);
                    byTriggerCond |= DKS_FLAG[i];
                }
                else
                {
                    checkedVal = checkedVal & ~(1 << i);
                    byTriggerCond &= ~DKS_FLAG[i];
                }
                i += 1;
            }
            // The id range picks which of the four condition fields gets the byte, using the same
            // ranges that picked the panels above.
            if (id >= 0 && id < 7)
            {
                _hyBindingParam.TriggerCondition1 = (byte)byTriggerCond;
            }
            else if (id < 14)
            {
                _hyBindingParam.TriggerCondition2 = (byte)byTriggerCond;
            }
            else if (id < 21)
            {
                _hyBindingParam.TriggerCondition3 = (byte)byTriggerCond;
            }
            else if (id < 28)
            {
                _hyBindingParam.TriggerCondition4 = (byte)byTriggerCond;
            }
            ((CheckBox)wpDksLine.Children[0]).IsChecked = (checkedVal & 0x03) == 0x03;
            ((CheckBox)wpDksLine.Children[1]).IsChecked = (checkedVal & 0x06) == 0x06;
            ((CheckBox)wpDksLine.Children[2]).IsChecked = (checkedVal & 0x0C) == 0x0C;
            ((CheckBox)wpDksLine.Children[3]).IsChecked = (checkedVal & 0x18) == 0x18;
            ((CheckBox)wpDksLine.Children[4]).IsChecked = (checkedVal & 0x30) == 0x30;
            ((CheckBox)wpDksLine.Children[5]).IsChecked = (checkedVal & 0x60) == 0x60;
        }

        /// <summary>
        /// Each checkbox gets its own new brush, so a later theme change replaces every brush
        /// instead of changing a shared one.
        /// </summary>
        private void SetCheckBoxTheme(WrapPanel wp, WrapPanel wpLine, Color color)
        {
            foreach (var ctrl in wp.Children)
            {
                var chkb = ctrl as CheckBox;
                if (chkb != null)
                {
                    chkb.Background = new SolidColorBrush(color);
                }
            }
            foreach (var ctrl in wpLine.Children)
            {
                var chkb = ctrl as CheckBox;
                if (chkb != null)
                {
                    chkb.Background = new SolidColorBrush(color);
                }
            }
        }

        /// <summary>
        /// Assigns a key picked from the host page's list to every checked slot. Normally there is
        /// one, because slot clicks are exclusive. With none checked the pick is ignored.
        /// </summary>
        private void CharactorButtonSelected(object obj)
        {
            CharacterKey key = (CharacterKey)obj;
            if (key != null)
            {
                if (chkb1.IsChecked == true)
                {
                    _mouseLeftState = 0x00;
                    SetDataContext(obj, chkb1.DataContext);
                    _hyBindingParam.DKS_Key1 = (byte)key.UsageId;
                }
                if (chkb2.IsChecked == true)
                {
                    _mouseLeftState = 0x00;
                    SetDataContext(obj, chkb2.DataContext);
                    _hyBindingParam.DKS_Key2 = (byte)key.UsageId;
                }
                if (chkb3.IsChecked == true)
                {
                    _mouseLeftState = 0x00;
                    SetDataContext(obj, chkb3.DataContext);
                    _hyBindingParam.DKS_Key3 = (byte)key.UsageId;
                }
                if (chkb4.IsChecked == true)
                {
                    _mouseLeftState = 0x00;
                    SetDataContext(obj, chkb4.DataContext);
                    _hyBindingParam.DKS_Key4 = (byte)key.UsageId;
                }
            }
        }

        /// <summary>
        /// Shows or hides the host page's top mask, which covers it while the travel dialog is
        /// open.
        /// </summary>
        private void DksTravelSetting(Visibility isVisiable)
        {
            if (_pageAdvance != null)
            {
                _pageAdvance.SetMaskTop(isVisiable);
            }
        }

        /// <summary>
        /// Marks the pointer as inside a slot (0x02). With the button held, this slot becomes the
        /// drop target: `_dragButton` is set and the armed bit is cleared. The adorner is then
        /// shown at full opacity to signal a valid drop.
        /// </summary>
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            CheckBox btn = sender as CheckBox;
            _mouseLeftState |= 0X02;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                _mouseLeftState |= 0X01;
                _mouseLeftState &= ~0X04;
                _dragButton = btn;

                DragAdorner ajd = _pageAdvance.GetCurrentDragAdorner();
                if (ajd != null)
                {
                    ajd.SetOpacity(1.0);
                }
            }
            else
            {
                // Without a press, the hand cursor appears only over a slot that has a key,
                // because only those can be dragged.
                _mouseLeftState &= ~0X01;
                if (!KeyIsNull(btn.DataContext))
                {
                    _pageAdvance.Cursor = Cursors.Hand;
                }
                else
                {
                    _pageAdvance.Cursor = Cursors.Arrow;
                }
            }
        }

        /// <summary>
        /// Leaving a slot always drops it as a target. During a drag the adorner fades back to 0.7
        /// opacity, and otherwise any armed drag is cancelled.
        /// </summary>
        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            _dragButton = null;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragAdorner ajd = _pageAdvance.GetCurrentDragAdorner();
                if (ajd != null)
                {
                    ajd.SetOpacity(0.7);
                }
            }
            else
            {
                _mouseLeftState &= ~0X04;
                _pageAdvance.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Starts a drag in two moves. The first move with the bits equal to 0x03 (entered and
        /// pressed, not armed) arms the slot under the pointer as the source, if it has a key. The
        /// next move, with all three bits set and no adorner yet, creates the adorner.
        /// </summary>
        private void Btn_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                _mouseLeftState |= 0X01;
            }
            else
            {
                _mouseLeftState &= ~0X01;
            }
            CheckBox btn = sender as CheckBox;
            if ((_mouseLeftState & 0X07) == 0X03)
            {
                // Arming only when `_dragButton` is null keeps a slot entered with the button
                // already held as a target, not as a new source.
                if (_dragButton == null && !KeyIsNull(btn.DataContext))
                {
                    _dragButton = btn;
                    _mouseLeftState |= 0X04;
                }
            }
            else if ((_mouseLeftState & 0X07) == 0X07 && _pageAdvance.GetCurrentDragAdorner() == null)
            {
                // The source slot's border is recoloured to mark it as the one being dragged, with
                // the colour chosen by theme mode.
                if (Global.theme.Mode == ThemeColorIndex.Dark)
                {
                    btn.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                }
                else
                {
                    btn.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                }

                // The adorner goes on the host page's layer, so the dragged copy can move over the
                // whole page and not just this slot.
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(_pageAdvance);
                DragAdorner ajd = new DragAdorner(_pageAdvance, btn.RenderSize, btn, 0.7);
                layer.Add(ajd);
                // Hiding the source from hit testing lets slots underneath receive `MouseEnter`
                // while the adorner follows the pointer.
                btn.IsHitTestVisible = false;
                _pageAdvance.Cursor = Cursors.None;
                _mouseLeftState |= 0X04;
            }
        }

        /// <summary>
        /// Moves each slot's label sideways by half of the label width minus the slot width, which
        /// centres a wider label over the slot. With `chkb1` 60 wide, English gives (100 - 60) / 2
        /// = 20, so an offset of -20; other languages give (138 - 60) / 2 = 39, so -39.
        /// </summary>
        private void LanguageChanged()
        {
            if (LangLibrary.Language.LangId == LanguageIndex.English)
            {
                SetOffset(chkb1.DataContext, (-1 * (100 - chkb1.Width) / 2), 0);
                SetOffset(chkb2.DataContext, (-1 * (100 - chkb1.Width) / 2), 0);
                SetOffset(chkb3.DataContext, (-1 * (100 - chkb1.Width) / 2), 0);
                SetOffset(chkb4.DataContext, (-1 * (100 - chkb1.Width) / 2), 0);
            }
            else
            {
                SetOffset(chkb1.DataContext, (-1 * (138 - chkb1.Width) / 2), 0);
                SetOffset(chkb2.DataContext, (-1 * (138 - chkb1.Width) / 2), 0);
                SetOffset(chkb3.DataContext, (-1 * (138 - chkb1.Width) / 2), 0);
                SetOffset(chkb4.DataContext, (-1 * (138 - chkb1.Width) / 2), 0);
            }
        }

        /// <summary>
        /// The stage images are the same in both modes. Only the text colour and the stage and
        /// connector backgrounds change with the theme.
        /// </summary>
        private void ThemeChanged()
        {
            if (Global.theme.Mode == ThemeColorIndex.Dark)
            {
                btn1.Tag = String.Format("/Images/KeyTravel/DownTop.png");
                btn2.Tag = String.Format("/Images/KeyTravel/DownBottom.png");
                btn3.Tag = String.Format("/Images/KeyTravel/UpBottom.png");
                btn4.Tag = String.Format("/Images/KeyTravel/UpTop.png");

                btn1.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                btn2.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                btn3.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                btn4.Foreground = new SolidColorBrush(Global.COLOR_WHITE);

                SetCheckBoxTheme(wpDks1, wpDksLine1, Color.FromRgb(0x56, 0x56, 0x56));
                SetCheckBoxTheme(wpDks2, wpDksLine2, Color.FromRgb(0x56, 0x56, 0x56));
                SetCheckBoxTheme(wpDks3, wpDksLine3, Color.FromRgb(0x56, 0x56, 0x56));
                SetCheckBoxTheme(wpDks4, wpDksLine4, Color.FromRgb(0x56, 0x56, 0x56));
            }
            else
            {
                btn1.Tag = String.Format("/Images/KeyTravel/DownTop.png");
                btn2.Tag = String.Format("/Images/KeyTravel/DownBottom.png");
                btn3.Tag = String.Format("/Images/KeyTravel/UpBottom.png");
                btn4.Tag = String.Format("/Images/KeyTravel/UpTop.png");

                btn1.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                btn2.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                btn3.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                btn4.Foreground = new SolidColorBrush(Global.COLOR_BLACK);

                SetCheckBoxTheme(wpDks1, wpDksLine1, Color.FromRgb(0xa9, 0xa9, 0xa9));
                SetCheckBoxTheme(wpDks2, wpDksLine2, Color.FromRgb(0xa9, 0xa9, 0xa9));
                SetCheckBoxTheme(wpDks3, wpDksLine3, Color.FromRgb(0xa9, 0xa9, 0xa9));
                SetCheckBoxTheme(wpDks4, wpDksLine4, Color.FromRgb(0xa9, 0xa9, 0xa9));
            }
        }

        /// <summary>
        /// Makes slot selection exclusive. A real click, needing focus and the mouse over the slot,
        /// keeps that slot checked even if the click toggled it off, and unchecks the other three.
        /// Only a change that leaves the sender checked stores it in `_selectedButton`, and
        /// unchecking the selected slot clears it.
        /// </summary>
        private void Chkb_CheckeChanged(object sender, RoutedEventArgs e)
        {
            CheckBox chkb = sender as CheckBox;
            if (chkb != null && chkb.IsChecked == true) _selectedButton = chkb;
            else if (chkb != null && _selectedButton == chkb) _selectedButton = null;
            if (chkb != null && chkb.IsFocused && chkb.IsMouseOver)
            {
                chkb.IsChecked = true;
                if (chkb == chkb1)
                {
                    chkb2.IsChecked = false;
                    chkb3.IsChecked = false;
                    chkb4.IsChecked = false;
                }
                else if (chkb == chkb2)
                {
                    chkb1.IsChecked = false;
                    chkb3.IsChecked = false;
                    chkb4.IsChecked = false;
                }
                else if (chkb == chkb3)
                {
                    chkb1.IsChecked = false;
                    chkb2.IsChecked = false;
                    chkb4.IsChecked = false;
                }
                else if (chkb == chkb4)
                {
                    chkb1.IsChecked = false;
                    chkb2.IsChecked = false;
                    chkb3.IsChecked = false;
                }
            }
        }

        public override void SaveBindingParam()
        {
        }

        private void btn1_Click(object sender, RoutedEventArgs e)
        {
            SetDksTravel();
        }

        private void btn4_Click(object sender, RoutedEventArgs e)
        {
            SetDksTravel();
        }

        /// <summary>
        /// Opens the travel dialog modally over a masked host page. Only an accepted dialog stores
        /// its travel, in tenths of a millimetre, on the first and last buttons. The mask is
        /// removed and the field cleared whether or not it was accepted.
        /// </summary>
        private void SetDksTravel()
        {
            DksTravelSetting(Visibility.Visible);
            _travelWin = new SetDksTravelDlg(_hyKeyboard, _hyBindingParam.Sensitivity_DKS);
            _travelWin.Owner = Global.MainWndHadle;
            _travelWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            _travelWin.ShowInTaskbar = false;
            if (_travelWin.ShowDialog() == true)
            {
                _hyBindingParam.Sensitivity_DKS = _travelWin.Travel;
                btn1.Content = btn4.Content = string.Format("{0}mm", _hyBindingParam.Sensitivity_DKS / 10.0);
            }
            DksTravelSetting(Visibility.Hidden);
            _travelWin = null;
        }

        /// <summary>
        /// Handles a physical keypress while a slot is selected. The key is shown on that slot and
        /// stored in its field, then the slot is deselected. Keys reported as 0 or 0xff are
        /// ignored.
        /// </summary>
        protected override void ParseKeyboardData(int correctedVKey, int usageId, UInt16 flags)
        {
            if (correctedVKey != 0xff && correctedVKey != 0 && _selectedButton != null)
            {
                // Focus moves away from the slot first. Otherwise the uncheck at the end would
                // reach `Chkb_CheckeChanged` as a focused user click and be checked again.
                btn1.Focus();
                CharacterKey key = CharacterKey.GetKeyByUsageId(usageId);

                // A usage id of 0 leaves the slot's display and key field unchanged.
                if (key.UsageId == 0)
                {
                    return;
                }
                SetDataContext(key, _selectedButton.DataContext);

                if (chkb1 == _selectedButton)
                {
                    _mouseLeftState = 0x00;
                    _hyBindingParam.DKS_Key1 = (byte)key.UsageId;
                }
                if (chkb2 == _selectedButton)
                {
                    _mouseLeftState = 0x00;
                    _hyBindingParam.DKS_Key2 = (byte)key.UsageId;
                }
                if (chkb3 == _selectedButton)
                {
                    _mouseLeftState = 0x00;
                    _hyBindingParam.DKS_Key3 = (byte)key.UsageId;
                }
                if (chkb4 == _selectedButton)
                {
                    _mouseLeftState = 0x00;
                    _hyBindingParam.DKS_Key4 = (byte)key.UsageId;
                }
                // Clearing `_selectedButton` means a second keypress does nothing until a slot is
                // clicked again.
                _selectedButton.IsChecked = false;
                _selectedButton = null;
            }
        }
    }
}
