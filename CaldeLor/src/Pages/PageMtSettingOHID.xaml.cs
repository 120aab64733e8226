/*
 * Edits the MT binding for one key: the chkbPressed slot feeds DKS_Key1 and the chkbClick slot
 * feeds DKS_Key2 on _hyBindingParam, and SaveBindingParam turns the slider value into Delay_MT. A
 * slot gets its key in one of three ways: from the owning page's CharactorButtonSelected callback
 * while the slot is checked, from ParseKeyboardData while the slot is selected, or by a drag and
 * drop. A drag is tracked across the enter, leave and move handlers, and the owning page's
 * mouse-up handler ends it. These handlers share the _mouseLeftState bits and _dragButton, so the
 * order in which they fire decides the outcome. The keyboard, language and mouse-up subscriptions
 * are live only between Loaded and Unloaded.
 */
using BelteTor;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using ToolLibrary;
using UiLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageMtSetting.xaml 的交互逻辑
    /// </summary>
    public partial class PageMtSettingOHID : PageKeySettingOHID
    {
        /// <summary>
        /// The bits combine into states that Btn_PreviewMouseMove tests: 0b_0011 means pressed over
        /// a slot with no drag yet, and 0b_0111 means a drag has started but has no adorner yet.
        /// </summary>
        private int _mouseLeftState = 0b_0000;//鼠标左键相关状态标记, 0x01：是否按下状态, 0x02：是否按键位上， 0x04：是否将按键拖拽到显示区
        /// <summary>
        /// 实例化, 全键设置
        /// </summary>
        /// <param name="page"></param>
        /// <param name="param"></param>
        public PageMtSettingOHID(PageKeyBindingHyOHID page, KeyTravelLabelParam param)
        {
            // InitPage must come after InitializeComponent because it writes to sliderDelay and to
            // the checkbox DataContexts that the XAML creates.
            InitializeComponent();

            InitPage(page, param);

            // Subscriptions are made in Loaded and removed in Unloaded, so events reach this page
            // only while it is shown.
            base.Loaded += PageMtSetting_Loaded;
            base.Unloaded += PageMtSetting_Unloaded;
        }

        /// <summary>
        /// 页面加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PageMtSetting_Loaded(object sender, RoutedEventArgs e)
        {
            // Offsets are set again on each load, so they match a language that changed while the
            // page was unloaded.
            LanguageChanged();

            MainWindow.KbdDataArrived += KeyboardDataArrived;
            Global.LanguageChanged += LanguageChanged;

            // Drops are resolved on the owning page because a dragged checkbox has
            // IsHitTestVisible turned off and cannot receive the mouse-up itself.
            if (_pageAdvance != null)
                _pageAdvance.PreviewMouseLeftButtonUp += _pageAdvance_PreviewMouseLeftButtonUp;
        }

        /// <summary>
        /// 页面卸载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PageMtSetting_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= LanguageChanged;
            MainWindow.KbdDataArrived -= KeyboardDataArrived;

            if (_pageAdvance != null)
                _pageAdvance.PreviewMouseLeftButtonUp -= _pageAdvance_PreviewMouseLeftButtonUp;
        }

        /// <summary>
        /// _pageAdvance区域鼠标左键弹起响应事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _pageAdvance_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // _dragButton is set while the pointer is over a slot with the button held
            // (MouseEnter) and cleared on MouseLeave, so this branch is a drop onto a slot: the
            // dragged element's key is copied into that slot.
            if (_dragButton != null)//检查拖动的控件是否为空，空则不处理
            {
                ContentControl content = _pageAdvance.GetCurrentDragElement();
                if (content != null)
                {
                    content.IsHitTestVisible = true;
                    SetDataContext(content.DataContext, _dragButton.DataContext);
                    // The drag bit stays set after the drop, so a later mouse-up away from any
                    // slot takes the middle branch rather than unchecking both slots.
                    _mouseLeftState |= 0b_0100;
                    _pageAdvance.Cursor = Cursors.Hand;
                    this.Cursor = Cursors.Hand;

                    if (_dragButton == chkbPressed)
                    {
                        CharacterKey key = _dragButton.DataContext as CharacterKey;
                        // Only the low byte of UsageId fits the DKS field; for example, 300 would
                        // be stored as 44.
                        _hyBindingParam.DKS_Key1 = (byte)key.UsageId;
                    }
                    else if (_dragButton == chkbClick)
                    {
                        CharacterKey key = _dragButton.DataContext as CharacterKey;
                        _hyBindingParam.DKS_Key2 = (byte)key.UsageId;
                    }
                }
            }
            else if ((_mouseLeftState & 0x04) == 0x04)
            {
                CheckBox btn = _pageAdvance.GetCurrentDragElement() as CheckBox;
                if (btn != null)
                {
                    btn.IsHitTestVisible = true;
                    // The pointer position and the checkbox bounds are both expressed in
                    // _pageAdvance coordinates, so the test asks whether the release happened
                    // outside the checkbox.
                    Point point = MouseUtilities.GetMousePosition(_pageAdvance);
                    Rect rect2 = new Rect(0, 0, btn.ActualWidth, btn.ActualHeight);
                    if (!btn.TransformToAncestor(_pageAdvance).TransformBounds(rect2).Contains(point))
                    {
                        // A release outside the checkbox clears the slot and writes 0, the value
                        // InitPage treats as unset. A zero DKS_Key1 is later refilled with the
                        // key's own KeyId.
                        SetKeyNull(btn.DataContext);
                        _mouseLeftState &= ~0b_0100;
                        if (btn == chkbPressed)
                        {
                            _hyBindingParam.DKS_Key1 = 0;
                        }
                        else if (btn == chkbClick)
                        {
                            _hyBindingParam.DKS_Key2 = 0;
                        }

                        return;
                    }

                    // A release back over the slot counts as a click: the slot is checked and
                    // handed to Chkb_Checked, which reads only the sender, so a null event
                    // argument is fine.
                    btn.IsChecked = true;
                    Chkb_Checked(btn, null);
                }
            }
            else
            {
                // Any other mouse-up on the owning page leaves both slots unchecked.
                chkbClick.IsChecked = false;
                chkbPressed.IsChecked = false;
            }
        }


        #region Methods
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="page"></param>
        /// <param name="param"></param>
        private void InitPage(PageKeyBindingHyOHID page, KeyTravelLabelParam param)
        {
            // The page's edits go to _hyBindingParam, the object returned by Clone, and not to
            // param.HyKeyTravelParam.
            _hyKeyTravelParam = param;
            _hyBindingParam = param.HyKeyTravelParam.Clone();
            _hyBindingParam.FunctionId = HyKeyTravelFunctionIndex.MT;

            _pageAdvance = page;
            _pageAdvance.CharactorButtonSelected = CharactorButtonSelected;

            KeyBindingStyleParam styleParam = new KeyBindingStyleParam(0, 0);
            string keyName;

            // An unset first key defaults to the key being configured and a slider value of 200,
            // which saves as Delay_MT 20. A stored Delay_MT of 35 shows as 350 on the slider.
            if (_hyBindingParam.DKS_Key1 == 0)//按键1未设置
            {
                keyName = param.Content;
                _hyBindingParam.DKS_Key1 = _hyKeyTravelParam.HyKeyTravelParam.KeyId;
                sliderDelay.Value = 200f;
            }
            else
            {
                keyName = CharacterKey.GetKeyNameByUsageId(param.HyKeyTravelParam.DKS_Key1);
                sliderDelay.Value = param.HyKeyTravelParam.Delay_MT * 10f;
            }

            styleParam.SetKey(param.KeyId, _hyBindingParam.DKS_Key1, keyName);
            chkbPressed.DataContext = styleParam;

            KeyBindingStyleParam styleParam1 = new KeyBindingStyleParam(0, 0);
            // When DKS_Key2 is unset, chkbClick keeps a KeyBindingStyleParam on which SetKey is
            // never called.
            if (_hyBindingParam.DKS_Key2 != 0)//按键2设置
            {
                keyName = CharacterKey.GetKeyNameByUsageId(param.HyKeyTravelParam.DKS_Key2);
                styleParam1.SetKey(param.KeyId, param.HyKeyTravelParam.DKS_Key2, keyName);
            }
            chkbClick.DataContext = styleParam1;
        }

        /// <summary>
        /// 编辑按键时按键选中触发
        /// </summary>
        /// <param name="obj"></param>
        private void CharactorButtonSelected(object obj)
        {
            // The direct cast lets null through to the check below, but it throws for an object of
            // any other type.
            CharacterKey key = (CharacterKey)obj;
            if (key != null)
            {
                if (chkbPressed.IsChecked == true)
                {
                    // All state bits are reset, so a key picked from the on-screen keyboard clears
                    // any drag flags still pending from the slots.
                    _mouseLeftState = 0x00;
                    SetDataContext(obj, chkbPressed.DataContext);
                    _hyBindingParam.DKS_Key1 = (byte)key.UsageId;
                }

                if (chkbClick.IsChecked == true)
                {
                    _mouseLeftState = 0x00;
                    SetDataContext(obj, chkbClick.DataContext);
                    _hyBindingParam.DKS_Key2 = (byte)key.UsageId;
                }
            }
        }


        /// <summary>
        /// 鼠标进入时处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            _mouseLeftState |= 0b_0010;
            // Entering with the button held makes this slot the drop target. The adorner turns
            // fully opaque here and returns to 0.7 in MouseLeave.
            if (e.LeftButton == MouseButtonState.Pressed)//鼠标左键处于按下状态
            {
                _mouseLeftState |= 0b_0001;
                if (_pageAdvance.GetCurrentDragAdorner() == null)
                    _mouseLeftState &= ~0b_0100;
                _dragButton = checkBox;

                DragAdorner dragMyAdorner = _pageAdvance.GetCurrentDragAdorner();
                if (dragMyAdorner != null)
                    dragMyAdorner?.SetOpacity(1.0f);
            }
            else//MouseButtonState.Released
            {
                _mouseLeftState &= ~0b_0001;
                // The hand cursor shows only over a slot that holds a key, which is the only kind
                // of slot Btn_PreviewMouseMove lets you drag.
                if (!KeyIsNull(checkBox.DataContext))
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
        /// 鼠标离开按键时处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            // Clearing _dragButton here is what lets the owning page's mouse-up tell a drop on a
            // slot from a release elsewhere.
            _dragButton = null;
            if (e.LeftButton == MouseButtonState.Pressed)//鼠标左键处于按下状态
            {
                DragAdorner dragMyAdorner = _pageAdvance.GetCurrentDragAdorner();
                if (dragMyAdorner != null)
                    dragMyAdorner?.SetOpacity(0.7f);
            }
            else//MouseButtonState.Released
            {
                // With the button up, leaving a slot also drops the drag flag, so a later mouse-up
                // is not read as a drag off the slot.
                _mouseLeftState &= ~0b_0100;
                _pageAdvance.Cursor = Cursors.Arrow;//解决离开按键区域后还能按下按键的bug
            }
        }

        /// <summary>
        /// 拖拽按键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                _mouseLeftState |= 0b_0001;
            }
            else//MouseButtonState.Released
            {
                _mouseLeftState &= ~0b_0001;
            }

            CheckBox checkBox = sender as CheckBox;
            if ((_mouseLeftState & 0b_0111) == 0b_0011)//鼠标左键处于按下状态且在按键区域内, 但未开始拖拽
            {
                // The first pressed move over a filled slot claims it as the dragged button and
                // sets the drag bit, so the next move reaches the adorner branch.
                if (_dragButton == null && !KeyIsNull(checkBox.DataContext))
                {
                    _dragButton = checkBox;
                    _mouseLeftState |= 0b_0100;
                }
            }
            else if ((_mouseLeftState & 0b_0111) == 0b_0111 && _pageAdvance.GetCurrentDragAdorner() == null)//鼠标左键处于按下状态, 在按键区域内，开始拖拽,  拖拽容器未初始化
            {
                // This branch runs only while the owning page reports no current adorner. It marks
                // the border with a theme colour, adds an adorner copied from the checkbox at its
                // render size, and hides both the cursor and the checkbox from hit testing.
                if (Global.theme.Mode == ThemeColorIndex.Light)
                    checkBox.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                else
                    checkBox.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);

                AdornerLayer layer = AdornerLayer.GetAdornerLayer(_pageAdvance);
                DragAdorner dragMyAdorner = new DragAdorner(_pageAdvance, checkBox.RenderSize, checkBox, 0.7f);
                layer.Add(dragMyAdorner);

                checkBox.IsHitTestVisible = false;
                _pageAdvance.Cursor = Cursors.None;
                _mouseLeftState |= 0b_0100;
            }
        }

        /// <summary>
        /// 语言改变时
        /// </summary>
        private void LanguageChanged()
        {
            // Both slots get the same horizontal offset: half of a width chosen by language, plus
            // half of the 60-pixel checkbox. Chinese gives -58 + 30 = -28, and other languages
            // give -80 + 30 = -50.
            if (LangLibrary.Language.LangId == LangLibrary.LanguageIndex.Chinese)
            {
                SetOffset(chkbClick.DataContext, -116 * 1f / 2 + chkbClick.Width / 2, 0f);
                SetOffset(chkbPressed.DataContext, -116 * 1f / 2 + chkbClick.Width / 2, 0f);
            }
            else
            {
                SetOffset(chkbClick.DataContext, -160 * 1f / 2 + chkbClick.Width / 2, 0f);
                SetOffset(chkbPressed.DataContext, -160 * 1f / 2 + chkbClick.Width / 2, 0f);
            }
        }

        /// <summary>
        /// 使用键盘设置按键时, 按键选中状态变化处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Chkb_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox button = sender as CheckBox;
            // _selectedButton is recorded before the guard: a checked slot becomes selected, and
            // unchecking the selected slot clears it, including for changes made in code.
            if (button != null && button.IsChecked == true)
                _selectedButton = button;
            else if (_selectedButton == button)
                _selectedButton = null;
            if (button != null && button.IsFocused && button.IsMouseOver)
            {
                // The slot is re-checked because a click on an already checked slot would toggle
                // it off. Only the clicked slot stays checked.
                button.IsChecked = true;

                if (button == chkbClick)
                {
                    chkbPressed.IsChecked = false;
                }
                else if (button == chkbPressed)
                {
                    chkbClick.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// 延时设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnResetDelay_Click(object sender, RoutedEventArgs e)
        {
            // A slider value of 200 saves as Delay_MT 20.
            sliderDelay.Value = 200;
        }

        /// <summary>
        /// 保存参数, 保存设置的参数到_hyBindingParam
        /// </summary>
        public override void SaveBindingParam()
        {
            // The slider range 0 to 2550 divided by ten fits a byte (0 to 255), and any fraction
            // is truncated, so 1234.7 becomes 123.
            _hyBindingParam.Delay_MT =(byte)(sliderDelay.Value / 10);
        }

        /// <summary>
        /// 解析键盘数据
        /// </summary>
        /// <param name="correctedVKey"></param>
        /// <param name="usageId"></param>
        /// <param name="flags"></param>
        protected override void ParseKeyboardData(int correctedVKey, int usageId, ushort flags)
        {
            if ((correctedVKey != 255) && (correctedVKey != 0))
            {
                if (_selectedButton != null)
                {
                    // Moving focus to the slider takes it off the checkbox, so the IsFocused guard
                    // in Chkb_Checked no longer passes for that slot.
                    sliderDelay.Focus();
                    CharacterKey key = CharacterKey.GetKeyByUsageId(usageId);
                    // Only a key with a nonzero UsageId updates the slot's display and key.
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

                    // _selectedButton is cleared after the uncheck, which also raises
                    // Chkb_Checked.
                    _selectedButton.IsChecked = false;
                    _selectedButton = null;
                }
            }
        }
        #endregion

    }
}
