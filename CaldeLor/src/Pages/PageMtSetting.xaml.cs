/*
 * Edits the two key slots and the delay of one key's travel setting, with the function id forced
 * to MT: the Pressed box maps to DKS_Key1, the Click box to DKS_Key2, and a slider holds Delay_MT
 * in tens. A slot gets its key in three ways: a character button picked on the advanced page
 * through the CharactorButtonSelected callback, a drag onto or off a box tracked by
 * _mouseLeftState and _dragButton, or a physical key press passed to ParseKeyboardData while a box
 * is selected. All edits go into _hyBindingParam, and SaveBindingParam writes the slider back into
 * it. Keyboard, language and mouse-up handlers are attached on Loaded and detached on Unloaded.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using UiLibrary;
using Brushes = System.Windows.Media.Brushes;
using ToolLibrary;
using BelteTor;
namespace CaldeLor.Pages
{
    /// <summary>
    /// Interaction logic for PageMtSetting.xaml
    /// </summary>
    public partial class PageMtSetting : PageKeySetting
    {
        ///1表示按下，2表示经过，4表示拖动
        private int _mouseLeftState = 0;

        /// <summary>
        /// InitializeComponent must run first, since InitPage writes to sliderDelay and both boxes;
        /// the handlers are hooked in Loaded so that Unloaded can remove them each time the page
        /// leaves the tree.
        /// </summary>
        public PageMtSetting(PageKeyBindingHy page,KeyTravelLabelParam param)
        {
            InitializeComponent();
            InitPage(page, param);
            this.Loaded += PageMtSetting_Loaded;
            this.Unloaded += PageMtSetting_Unloaded;
        }

        private void PageMtSetting_Loaded(object sender, RoutedEventArgs e)
        {
            // The label offsets for the current language are applied once before listening for
            // changes; every subscription made here is undone in PageMtSetting_Unloaded.
            LanguageChanged();
            MainWindow.KbdDataArrived += KeyboardDataArrived;
            Global.LanguageChanged += LanguageChanged;
            if (_pageAdvance != null)
            {
                _pageAdvance.PreviewMouseLeftButtonUp += _pageAdvance_PreviewMouseLeftButtonUp;
            }
        }

        private void PageMtSetting_Unloaded(object sender, RoutedEventArgs e)
        {
            // Mirrors PageMtSetting_Loaded so the static events on Global and MainWindow stop
            // calling into a page that has been unloaded.
            Global.LanguageChanged -= LanguageChanged;
            MainWindow.KbdDataArrived -= KeyboardDataArrived;

            if (_pageAdvance != null)
            {
                _pageAdvance.PreviewMouseLeftButtonUp -= _pageAdvance_PreviewMouseLeftButtonUp;
            }
        }

        /// <summary>
        /// Handles a left-button release anywhere on the advanced page and finishes one of three
        /// gestures, chosen by the state set in the mouse handlers below: a drop onto a box, a drag
        /// out of a box, or a plain click elsewhere.
        /// </summary>
        private void _pageAdvance_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_dragButton != null)      //拖动数据到高级设置页面
            {
                // _dragButton is set while the pointer is over a box with the button held, so this
                // branch drops the dragged element onto that box: its context is copied into the
                // box's context and hit testing is restored on it.
                ContentControl orgDragele = _pageAdvance.GetCurrentDragElement();
                if (orgDragele != null)
                {
                    orgDragele.IsHitTestVisible = true;
                    SetDataContext(orgDragele.DataContext, _dragButton.DataContext);
                    _mouseLeftState |= 4;
                    _pageAdvance.Cursor = Cursors.Hand;
                    this.Cursor = Cursors.Hand;

                    // The key code is read from the box's context after the copy and stored as a
                    // byte in the slot that box owns.
                    if (_dragButton == chkbPressed)
                    {
                        CharacterKey key = _dragButton.DataContext as CharacterKey;
                        _hyBindingParam.DKS_Key1 = (byte)key.UsageId;
                    }
                    else if (_dragButton == chkbClick)
                    {
                        CharacterKey key = _dragButton.DataContext as CharacterKey;
                        _hyBindingParam.DKS_Key2 = (byte)key.UsageId;
                    }
                }
            }
            else if ((_mouseLeftState & 4) == 4)    //将数据从高级设置页面拖走
            {
                CheckBox orgDragCkb = _pageAdvance.GetCurrentDragElement() as CheckBox;
                if (orgDragCkb != null)
                {
                    orgDragCkb.IsHitTestVisible = true;
                    Point p = MouseUtilities.GetMousePosition(_pageAdvance);
                    // The box bounds are transformed into the advanced page's coordinates, the
                    // same space as the mouse position, so Contains compares points with one
                    // origin.
                    Rect rect = orgDragCkb.TransformToAncestor(_pageAdvance).TransformBounds(new Rect(0, 0, orgDragCkb.ActualWidth, orgDragCkb.ActualHeight));
                    // Released outside the box, the slot is emptied and its parameter set to 0;
                    // released inside, it counts as a click, so the box is checked and selected
                    // through Chkb_Checked.
                    if (!rect.Contains(p))
                    {
                        SetKeyNull(orgDragCkb.DataContext);
                        _mouseLeftState &= ~4;
                        if (orgDragCkb == chkbPressed)
                        {
                            _hyBindingParam.DKS_Key1 = 0;
                        }
                        else if (orgDragCkb == chkbClick)
                        {
                            _hyBindingParam.DKS_Key2 = 0;
                        }
                    }
                    else
                    {
                        orgDragCkb.IsChecked = true;
                        Chkb_Checked(orgDragCkb, null);
                    }
                }
            }
            else//按下弹出字母按钮
            {
                // A release that is neither a drop nor a drag-out unchecks both boxes.
                chkbClick.IsChecked = false;
                chkbPressed.IsChecked = false;
            }
        }
         
        ///初始化页面，页面初始化传递 页面参数
        private void InitPage(PageKeyBindingHy page,KeyTravelLabelParam param)
        {
            // The page edits the object returned by ObjectOperator.Clone rather than
            // param.HyKeyTravelParam itself.
            _hyKeyTravelParam = param;
            _hyBindingParam = ObjectOperator.Clone<HyKeyParam>(param.HyKeyTravelParam);
            _hyBindingParam.FunctionId = HyKeyTravelFunctionIndex.MT;
            _pageAdvance = page;
            _pageAdvance.CharactorButtonSelected = CharactorButtonSelected;
            KeyBindingStyleParam copyParam = new KeyBindingStyleParam(0, 0);
            string name;
            // A DKS_Key1 of 0 means the slot is unset: it then defaults to this key's own KeyId,
            // labelled with param.Content, and a 200 delay. Otherwise the stored delay is scaled
            // by ten, so Delay_MT 20 shows as 200.
            if (_hyBindingParam.DKS_Key1 == 0)
            {
                name = param.Content;
                _hyBindingParam.DKS_Key1 = _hyKeyTravelParam.HyKeyTravelParam.KeyId;
                sliderDelay.Value = 200;
            }
            else
            {
                name = CharacterKey.GetKeyNameByUsageId(param.HyKeyTravelParam.DKS_Key1);
                sliderDelay.Value = (int)param.HyKeyTravelParam.Delay_MT * 10; ;
            }
            copyParam.SetKey(param.KeyId, _hyBindingParam.DKS_Key1, name);
            chkbPressed.DataContext = copyParam;

            // The Click box keeps an empty KeyBindingStyleParam while DKS_Key2 is 0.
            KeyBindingStyleParam copyClickParam = new KeyBindingStyleParam(0, 0);
            if (_hyBindingParam.DKS_Key2 != 0)
            {
                name = CharacterKey.GetKeyNameByUsageId(param.HyKeyTravelParam.DKS_Key2);
                copyClickParam.SetKey(param.KeyId, param.HyKeyTravelParam.DKS_Key2, name);
            }
            chkbClick.DataContext = copyClickParam;
        }

        /// <summary>
        /// Called by the advanced page when a character button is picked. The cast throws for an
        /// object that is not a CharacterKey, while null is ignored; the key goes into each checked
        /// box, so both slots change if both are checked, and the drag state is reset.
        /// </summary>
        private void CharactorButtonSelected(object obj)
        {
            CharacterKey key = (CharacterKey)obj;
            if(key != null)
            {
                if(chkbPressed.IsChecked == true)
                {
                    _mouseLeftState = 0;
                    SetDataContext(obj, chkbPressed.DataContext);
                    _hyBindingParam.DKS_Key1 = (byte)key.UsageId;
                }
                if (chkbClick.IsChecked == true)
                {
                    _mouseLeftState = 0;
                    SetDataContext(obj, chkbClick.DataContext);
                    _hyBindingParam.DKS_Key2 = (byte)key.UsageId;
                }
            }
        }

        ///添加 拖进按钮事件
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            // Bit 2 marks the pointer as over a box. With the button held, this box becomes the
            // drop target for the release handler, the drag bit is cleared when no adorner exists,
            // and any adorner is shown at full opacity.
            CheckBox btn = sender as CheckBox;
            _mouseLeftState |= 2;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                _mouseLeftState |= 1;
                if (_pageAdvance.GetCurrentDragAdorner() == null)
                    _mouseLeftState &= ~4;
                _dragButton = btn;
                DragAdorner adorner = _pageAdvance.GetCurrentDragAdorner();
                if (adorner != null)
                {
                    adorner.SetOpacity(1.0);
                }
            }
            else
            {
                // With the button up, the cursor shows whether the box holds a key that can be
                // dragged.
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

        ///拖动离开
        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {

            // Clearing _dragButton keeps a release outside the box from dropping onto it; the
            // adorner fades back to 0.7, the opacity it is created with.
            _dragButton = null;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragAdorner adorner = _pageAdvance.GetCurrentDragAdorner();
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
            return;
        }

        private void Btn_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // The low three bits decide the step: 3 (pressed and over, not dragging) starts a drag
            // from a box that holds a key, and 7 (all three set) builds the drag adorner on the
            // first move that finds none.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                _mouseLeftState |= 1;
            }
            else
            {
                _mouseLeftState &= ~1;
            }
            CheckBox orgDrags = sender as CheckBox;
            if ((_mouseLeftState & 7) == 3)
            {

                if (_dragButton == null && !KeyIsNull(orgDrags.DataContext))
                {
                    _dragButton = orgDrags;
                    _mouseLeftState |= 4;
                }
            }
            else if ((_mouseLeftState & 7) == 7)
            {
                if (_pageAdvance.GetCurrentDragAdorner() == null)
                {
                    // The border color follows the theme: COLOR_THEME under the red theme,
                    // COLOR_SECONDARY otherwise.
                    if (Global.theme.Mode == ThemeColorIndex.Red)
                    {
                        orgDrags.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                    }
                    else
                    {
                        orgDrags.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                    }
                    AdornerLayer layer = AdornerLayer.GetAdornerLayer(_pageAdvance);
                    DragAdorner adorner = new DragAdorner(_pageAdvance, orgDrags.RenderSize, orgDrags, 0.7);
                    layer.Add(adorner);
                    // Hit testing is turned off on the source box so it does not catch the pointer
                    // while the adorner follows the mouse, and the cursor is hidden while the
                    // adorner stands in for it.
                    orgDrags.IsHitTestVisible = false;
                    _pageAdvance.Cursor = Cursors.None;
                    _mouseLeftState |= 4;
                }
            }
        }

        private void LanguageChanged()
        {
            // Both contexts shift left by half the gap between a language width and the Click box
            // width: 116 for English, 160 otherwise, so a width of 80 gives -(116 - 80) / 2 = -18
            // in English and -40 otherwise.
            if (LangLibrary.Language.LangId == LangLibrary.LanguageIndex.English)
            {
                SetOffset(chkbClick.DataContext, -1 * (116 - chkbClick.Width) / 2, 0);
                SetOffset(chkbPressed.DataContext, -1 * (116 - chkbClick.Width) / 2, 0);
            }
            else
            {
                SetOffset(chkbClick.DataContext, -1 * (160 - chkbClick.Width) / 2, 0);
                SetOffset(chkbPressed.DataContext, -1 * (160 - chkbClick.Width) / 2, 0);
            }
        }

        private void Chkb_Checked(object sender, RoutedEventArgs e)
        {
            // Also called directly by the release handler with a null event argument, so only
            // sender is used.
            CheckBox chkbSelected = sender as CheckBox;
            // A checked box becomes selected and unchecking the selected box clears it, even when
            // the condition below fails. The boxes are made exclusive only for a focused box under
            // the mouse.
            if (chkbSelected != null && chkbSelected.IsChecked == true)
                _selectedButton = chkbSelected;
            else if (_selectedButton == chkbSelected)
                _selectedButton = null;
            if (chkbSelected != null && chkbSelected.IsFocused == true && chkbSelected.IsMouseOver == true)
            {
                chkbSelected.IsChecked = true;
                if (chkbSelected == chkbClick)
                {
                    chkbPressed.IsChecked = false;
                }
                else if (chkbSelected == chkbPressed)
                {
                    chkbClick.IsChecked = false;
                }
            }
        }

        private void btnResetDelay_Click(object sender, RoutedEventArgs e)
        {
            // 200 matches the default InitPage gives an unset slot.
            sliderDelay.Value = 200;
        }

        public override void SaveBindingParam()
        {
            // The slider is stored in tens and truncated: 200 gives 20, and 205 also gives 20.
            _hyBindingParam.Delay_MT = (short)(byte)(sliderDelay.Value / 10);
        }

        protected override void ParseKeyboardData(int correctedVKey, int usageId, ushort flags)
        { 
            // VKeys 0 and 255 are ignored, and a press only counts while a box is selected; the
            // Pressed box writes DKS_Key1 and the Click box DKS_Key2.
            if (correctedVKey != 255 &&
                correctedVKey != 0)
            {
                if (_selectedButton != null)
                {
                    sliderDelay.Focus();

                    CharacterKey key = CharacterKey.GetKeyByUsageId(usageId);
                    // UsageId 0 leaves both the label and the slot unchanged.
                    if (key.UsageId != 0)
                    {
                        SetDataContext(key, _selectedButton.DataContext);

                        if (_selectedButton == chkbPressed)
                        {

                            _hyBindingParam.DKS_Key1 = (byte)key.UsageId;
                        }
                        else if (_selectedButton == chkbClick)
                        {
                            _hyBindingParam.DKS_Key2 = (byte)key.UsageId;
                        }
                    }
                    // The selection ends after each counted press, even when the key was not
                    // written, so further presses are ignored until a box is checked again.
                    _selectedButton.IsChecked = false;
                    _selectedButton = null;
                }
            }
        }
    }
}
