/*
 * Edits a TGL binding for one key: the key it sends, held in DKS_Key1 of a cloned
 * TgTravelKeyParam, and a delay taken from sliderDelay. The key can be set in three ways: by
 * dragging a key button of the parent page onto chkbTgl, by choosing a key on that page through
 * CharactorButtonSelected while chkbTgl is checked, or by pressing a physical key while the box is
 * selected, which ParseKeyboardData handles. The mouse handlers share the _mouseLeftState bits and
 * _dragButton to tell a drop onto the box apart from a drag of the bound key off it, which clears
 * the binding. SaveBindingParam only copies the delay, because the key is written as soon as it is
 * chosen.
 */
using BelteTor;
using LangLibrary;
using UiLibrary;
using ToolLibrary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageTglSettingTg.xaml 的交互逻辑
    /// </summary>
    public partial class PageTglSettingTg : PageKeySettingTg
    {
        /// <summary>
        /// Bit flags kept across mouse events: 1 means the left button is down, 2 that the mouse
        /// has entered the checkbox, and 4 that a drag involving the checkbox is under way or a key
        /// has just been dropped on it.
        /// </summary>
        private int _mouseLeftState;
        public PageTglSettingTg(PageKeyBindingMainTg page, KeyTravelLabelParam param)
        {
            InitializeComponent();
            InitPage(page, param);
            Loaded   += PageMtSetting_Loaded;
            Unloaded += PageMtSetting_Unloaded;
        }

        private void PageMtSetting_Loaded(object sender, RoutedEventArgs e)
        {
            // The current language is applied before subscribing, because LanguageChanged
            // otherwise updates the offset only when the language changes.
            LanguageChanged();
            Global.LanguageChanged += LanguageChanged;
            MainWindow.KbdDataArrived += KeyboardDataArrived;
            if (_pageAdvance != null)
                _pageAdvance.PreviewMouseLeftButtonUp += _pageAdvance_PreviewMouseLeftButtonUp;
        }
        private void PageMtSetting_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= LanguageChanged;
            MainWindow.KbdDataArrived -= KeyboardDataArrived;
            if (_pageAdvance != null)
                _pageAdvance.PreviewMouseLeftButtonUp -= _pageAdvance_PreviewMouseLeftButtonUp;
        }

        private void _pageAdvance_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A release with _dragButton set means the mouse was let go over the checkbox during a
            // drag. The dragged key is copied into the box, bit 4 marks the drop, and DKS_Key1
            // takes the key's id.
            if (_dragButton != null)
            {
                var content = _pageAdvance.GetCurrentDragElement();
                if (content != null)
                {
                    content.IsHitTestVisible = true;
                    SetDataContext(content.DataContext, _dragButton.DataContext);
                    _mouseLeftState  =  _mouseLeftState | 4;
                    _pageAdvance.Cursor = this.Cursor = Cursors.Hand;
                    //chk对应键值刷新
                    CharacterKey key = _dragButton.DataContext as CharacterKey;
                    this._hyBindingParam.DKS_Key1  = (byte)key.KeyId; 
                }
            }
            else if ((_mouseLeftState & 4) == 4)
            {
                var content = _pageAdvance.GetCurrentDragElement();
                if (content != null)
                {
                    content.IsHitTestVisible = true;
                    var mousePosition = MouseUtilities.GetMousePosition(_pageAdvance);
                    // The element's bounds are mapped into _pageAdvance coordinates so they can be
                    // compared with the mouse position taken there.
                    if (!content.TransformToAncestor(_pageAdvance).TransformBounds(new Rect(0, 0, content.ActualWidth, content.ActualHeight)).Contains(mousePosition))
                    {
                        SetKeyNull(content.DataContext as CharacterKey);
                        _mouseLeftState &= ~4;
                        this._hyBindingParam.DKS_Key1 = 0;
                    }
                    else
                    {
                        chkbTgl.IsChecked = true;
                        // The handler is called directly with a null e, since it only reads the
                        // sender.
                        Chkb_Checked(chkbTgl, null);
                    }
                }
            }
            else
            {
                // A release with no drag under way deselects chkbTgl.
                chkbTgl.IsChecked = false;
            }
        }

        /// <summary>
        /// Entering with the button down makes this box the drop target and shows the drag image at
        /// full opacity. Entering with the button up only picks the cursor: a hand when the box
        /// holds a key, an arrow otherwise.
        /// </summary>
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            CheckBox btn = sender as CheckBox;
            _mouseLeftState |= 2;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                _mouseLeftState |= 1;
                // Clearing bit 4 here stops a drag arriving from elsewhere from being taken, on
                // release, for a drag of this box's own key.
                _mouseLeftState &= ~4;
                _dragButton = btn;
                var adorner = _pageAdvance.GetCurrentDragAdorner();
                if (adorner != null)
                {
                    adorner.SetOpacity(1);
                }
            }
            else
            {
                _mouseLeftState &= ~1;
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

        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving cancels the drop target. With the button still down, the drag image is
            // dimmed to 0.7; with it up, any pending drag bit is dropped.
            _dragButton = null;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var adorner = _pageAdvance.GetCurrentDragAdorner();
                if (adorner != null)
                {
                    adorner.SetOpacity(0.7);
                }
            }
            else
            {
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

            CheckBox btn = sender as CheckBox;

            // Masking with 7 reads three bits. A value of 3 (entered and pressed, no drag yet)
            // arms a drag of a non-empty key, and 7 on a later move creates the drag image if none
            // exists yet.
            if ((_mouseLeftState & (7)) == 3)
            {
                if (_dragButton == null && !KeyIsNull(btn.DataContext))
                {
                    _dragButton = btn;
                    _mouseLeftState |= 4;
                }
            }
            else if ((_mouseLeftState & (7)) == 7)
            {
                var adorner = _pageAdvance.GetCurrentDragAdorner();
                if (adorner == null)
                {
                    if (Global.theme.Mode == UiLibrary.ThemeColorIndex.WhiteTheme)
                    {
                        btn.BorderBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_THEME);
                    }
                    else
                    {
                        btn.BorderBrush = new System.Windows.Media.SolidColorBrush(Global.COLOR_SECONDARY);
                    }
                    var layer = AdornerLayer.GetAdornerLayer(_pageAdvance);
                    var newAdorner = new DragAdorner(_pageAdvance, btn.RenderSize, btn, 0.7);
                    layer.Add(newAdorner);
                    // The dragged box stops hit testing so mouse events reach what lies under it;
                    // the release handler turns hit testing back on for the drag element.
                    btn.IsHitTestVisible = false;
                    _pageAdvance.Cursor = Cursors.None;
                    _mouseLeftState |= 4;
                } 
            }
        }
        /// <summary>
        /// 初始化页面
        /// </summary>
        private void InitPage(PageKeyBindingMainTg page, KeyTravelLabelParam param)
        {
            _hyKeyTravelParam = param;
            // FunctionId is set to TGL in the clone at once, so the page works on a TGL binding
            // from the start.
            _hyBindingParam = ObjectOperator.Clone<TgTravelKeyParam>(param.TgKeyTravelParam);
            _hyBindingParam.FunctionId = HyKeyTravelFunctionIndex.TGL;
            _pageAdvance = page;
            // Assigning the callback rather than adding it makes this page the only receiver of
            // key choices from the parent page.
            _pageAdvance.CharactorButtonSelected = CharactorButtonSelected;
            KeyBindingStyleParam _param = new KeyBindingStyleParam(0, 0);
            string content;
            // A DKS_Key1 of 0 means no key is bound yet: the key sends itself, shown with
            // param.Content, and the delay starts at 200. Otherwise, the stored key's name and
            // delay are shown.
            if (_hyBindingParam.DKS_Key1== 0)
            {
                content = param.Content;
                _hyBindingParam.DKS_Key1 = _hyKeyTravelParam.TgKeyTravelParam.KeyId;
                sliderDelay.Value = 200;
            }
            else
            {
                content = CharacterKey.GetKeyNameByKeyId(param.TgKeyTravelParam.DKS_Key1);
                sliderDelay.Value = param.TgKeyTravelParam.Delay_TGL;
            }
            _param.SetKey(param.KeyId, _hyBindingParam.DKS_Key1, content);
            chkbTgl.DataContext = _param;
        }

        private void CharactorButtonSelected(object obj)
        {
            CharacterKey key = (CharacterKey)obj;
            if (key != null)
            {
                // A choice is taken only while chkbTgl is checked; resetting _mouseLeftState drops
                // any leftover drag state.
                if (chkbTgl.IsChecked == true)
                {
                    _mouseLeftState = 0;
                    SetDataContext(obj, chkbTgl.DataContext);
                    this._hyBindingParam.DKS_Key1 = (byte)key.KeyId;
                }
            }
        }

        private void LanguageChanged()
        {
            if(LangLibrary.Language.LangId == LanguageIndex.Chinese)
            {
                // Shifts the content left by half the gap between a fixed width and the checkbox
                // width; the fixed width is 116 for Chinese and 160 otherwise. Example: with a
                // Width of 60 in Chinese, the offset is -(116 - 60) / 2 = -28.
                SetOffset(chkbTgl.DataContext, -1 * (116 - chkbTgl.Width)/2, 0);

            }
            else
            {
                SetOffset(chkbTgl.DataContext, -1 * (160 - chkbTgl.Width) / 2, 0);

            }
        }
        /// <summary>
        /// This handles both Checked and Unchecked; a checked sender becomes the target for the
        /// next key press, an unchecked one stops being it. While the checkbox is focused and
        /// under the mouse it is forced back on, so a click cannot uncheck it.
        /// </summary>
        private void Chkb_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox chkb = sender as CheckBox;
            _selectedButton = (chkb != null && chkb.IsChecked == true) ? chkb : null;
            if (chkb != null && chkb.IsFocused && chkb.IsMouseOver)
            {
                chkb.IsChecked = true;
            }
        }
        private void btnResetDelay_Click(object sender,RoutedEventArgs e)
        {
           // 200 matches the delay that InitPage gives a key with no stored binding.
           sliderDelay.Value = 200;
        }
        public override bool SaveBindingParam()
        {
            bool result = true;
            // Only the delay is copied here, and the cast to short drops any fraction of the
            // slider value. DKS_Key1 was already set while editing, and the result is always true.
            this._hyBindingParam.Delay_TGL = (short)sliderDelay.Value;
            return result;
        }

        protected override void ParseKeyboardData(int correctedVKey, int usageId, ushort flags)
        {
            // Vkeys 0 and 0xff are ignored, and nothing happens unless a box is waiting for a key.
            if (correctedVKey != 0xff && correctedVKey != 0 && _selectedButton != null)
            {
                // Moving focus to the slider lets the uncheck below stand, because Chkb_Checked
                // forces the box back on only while it is focused and under the mouse.
                sliderDelay.Focus();
                CharacterKey key = CharacterKey.GetKeyByUsageId(usageId);
                // A returned key with UsageId 0 leaves the binding unchanged, though the box is
                // still deselected.
                if (key.UsageId != 0)
                {
                    SetDataContext(key, _selectedButton.DataContext);
                    this._hyBindingParam.DKS_Key1 = (byte)key.KeyId;
                }

                // Chkb_Checked also runs on this uncheck; the box no longer waits for a key.
                _selectedButton.IsChecked = false;
                _selectedButton = null;
            }
        }
    }
}
