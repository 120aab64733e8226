/*
 * Lets the user set the two keys and the delay of an MT binding on one key. The pressed slot
 * (chkbPressed) is stored as DKS_Key1, the click slot (chkbClick) as DKS_Key2, and the slider as
 * Delay_MT. InitPage fills _hyBindingParam, which every later edit writes into, and
 * SaveBindingParam only adds the slider value. A slot is filled by picking a key on the parent
 * page while the slot is checked, by dragging a key onto it, or by pressing a physical key while
 * it is selected; dragging a filled slot away and releasing it outside its bounds empties it.
 */
using CaldeLor.Properties;
using BelteTor;
using LangLibrary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using ToolLibrary;
using UiLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// Interaction logic for PageMtSettingTg.xaml
    /// </summary>
    public partial class PageMtSettingTg : PageKeySettingTg
    {
        /// <summary>
        /// Bit flags shared by the mouse handlers: 0x01 means the left button is down and 0x02
        /// means the pointer has entered a slot. 0x04 marks slot drag state: it is set when a drag
        /// starts from a filled slot or a key is dropped on one, and cleared when a slot is emptied
        /// or the pointer leaves with the button up.
        /// </summary>
        private int _mouseLeftState = 0;


        /// <summary>
        /// InitPage must follow InitializeComponent because it writes to sliderDelay and to the
        /// data contexts of both slots.
        /// </summary>
        public PageMtSettingTg(PageKeyBindingMainTg page, KeyTravelLabelParam param)
        {
            InitializeComponent();
            InitPage(page, param);

            this.Loaded += PageMtSetting_Loaded;
            this.Unloaded += PageMtSetting_Unloaded;
        }

        private void PageMtSetting_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageChanged();
            // Hooked in Loaded and removed in Unloaded, so these static events hold no handler
            // while the page is off screen; removing with a new delegate works because delegates
            // compare by target and method.
            MainWindow.KbdDataArrived += new MainWindow.KbdDataArrivedEvent(KeyboardDataArrived);
            Global.LanguageChanged += new Global.LanguageSelectChangedEvent(LanguageChanged);

            if (_pageAdvance != null)
            {
                _pageAdvance.PreviewMouseLeftButtonUp += _pageAdvance_PreviewMouseLeftButtonUp;
            }
        }

        private void PageMtSetting_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= new Global.LanguageSelectChangedEvent(LanguageChanged);
            MainWindow.KbdDataArrived -= new MainWindow.KbdDataArrivedEvent(KeyboardDataArrived);

            if (_pageAdvance != null)
            {
                _pageAdvance.PreviewMouseLeftButtonUp -= _pageAdvance_PreviewMouseLeftButtonUp;
            }
        }

        private void _pageAdvance_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // _dragButton is set only while the pointer is over a slot, and MouseLeave clears it,
            // so this branch is a drop onto a slot: the dragged element's key is copied in and
            // written to the matching DKS key.
            if (_dragButton != null)
            {
                ContentControl dragE = _pageAdvance.GetCurrentDragElement();
                if (dragE != null)
                {
                    dragE.IsHitTestVisible = true;

                    SetDataContext(dragE.DataContext, _dragButton.DataContext);

                    // The drop leaves the drag bit set, so a later release with no slot under the
                    // pointer takes the clearing branch below.
                    _mouseLeftState |= 0x04;
                    _pageAdvance.Cursor = Cursors.Hand;
                    this.Cursor = Cursors.Hand;

                    if (_dragButton == chkbPressed)
                    {
                        CharacterKey charc = _dragButton.DataContext as CharacterKey;
                        _hyBindingParam.DKS_Key1 = (byte)charc.KeyId;
                    }
                    else if (_dragButton == chkbClick)
                    {
                        CharacterKey charc = _dragButton.DataContext as CharacterKey;
                        _hyBindingParam.DKS_Key2 = (byte)charc.KeyId;
                    }
                }
            }
            else if ((_mouseLeftState & 0x04) == 0x04)
            {
                CheckBox btn = _pageAdvance.GetCurrentDragElement() as CheckBox;
                if (btn != null)
                {
                    btn.IsHitTestVisible = true;
                    Point pointRelativeToPageAdvance = MouseUtilities.GetMousePosition(_pageAdvance);
                    var rect = btn.TransformToAncestor(_pageAdvance).TransformBounds(new Rect(0.0, 0.0, btn.ActualWidth, btn.ActualHeight));
                    if (rect.Contains(pointRelativeToPageAdvance) == false)
                    {
                        SetKeyNull(btn.DataContext);
                        _mouseLeftState &= ~0x04;
                        if (btn == chkbPressed)
                        {
                            _hyBindingParam.DKS_Key1 = 0;
                        }
                        else if (btn == chkbClick)
                        {
                            _hyBindingParam.DKS_Key2 = 0;
                        }
                    }
                    else
                    {
                        btn.IsChecked = true;
                        Chkb_Checked(btn, null);
                    }
                    return;
                }
            }
            else
            {

                chkbClick.IsChecked = false;
                chkbPressed.IsChecked = false;
            }

        }

        private void InitPage(PageKeyBindingMainTg page, KeyTravelLabelParam param)
        {
            _hyKeyTravelParam = param;
            _hyBindingParam = ObjectOperator.Clone(param.TgKeyTravelParam);
            _hyBindingParam.FunctionId = HyKeyTravelFunctionIndex.MT;
            // Without this assignment, CharactorButtonSelected would not be registered on the
            // parent page.
            _pageAdvance = page;//防止快速进入设置页时page未赋值
            _pageAdvance.CharactorButtonSelected = new PageKeyBindingMainTg.ButtonSelected(CharactorButtonSelected);

            KeyBindingStyleParam p = new KeyBindingStyleParam(0, 0);
            string str;
            // A DKS_Key1 of 0 means no pressed key is stored. The slot then defaults to the bound
            // key itself, labelled with param.Content, and the delay defaults to 200.
            if (_hyBindingParam.DKS_Key1 == 0)
            {
                str = param.Content;
                _hyBindingParam.DKS_Key1 = _hyKeyTravelParam.TgKeyTravelParam.KeyId;
                sliderDelay.Value = 200;
            }
            else
            {
                str = CharacterKey.GetKeyNameByKeyId(param.TgKeyTravelParam.DKS_Key1);
                sliderDelay.Value = param.TgKeyTravelParam.Delay_MT;
            }
            p.SetKey(param.KeyId, _hyBindingParam.DKS_Key1,str);

            chkbPressed.DataContext = p;

            KeyBindingStyleParam s = new KeyBindingStyleParam(0, 0);
            // When DKS_Key2 is 0, the click slot keeps an empty KeyBindingStyleParam and shows no
            // key.
            if (_hyBindingParam.DKS_Key2 != 0)
            {
                str = CharacterKey.GetKeyNameByKeyId(param.TgKeyTravelParam.DKS_Key2);
                s.SetKey(param.KeyId, param.TgKeyTravelParam.DKS_Key2, str);
            }

            chkbClick.DataContext = s;
        }

        /// <summary>
        /// Called by the parent page when a key is picked there. The key goes to every checked
        /// slot, so both DKS keys change if both boxes are checked, and the drag flags are reset.
        /// </summary>
        private void CharactorButtonSelected(object obj)
        {
            var item = (CharacterKey)obj;
            if (item != null)
            {
                if (chkbPressed.IsChecked == true)
                {
                    _mouseLeftState = 0;
                    SetDataContext(obj, chkbPressed.DataContext);
                    _hyBindingParam.DKS_Key1 = (byte)item.KeyId;
                }
                if (chkbClick.IsChecked == true)
                {
                    _mouseLeftState = 0;
                    SetDataContext(obj, chkbClick.DataContext);
                    _hyBindingParam.DKS_Key2 = (byte)item.KeyId;
                }
            }
        }

        /// <summary>
        /// With the button held, a drag is arriving: this slot becomes the drop target and the drag
        /// image turns fully opaque. With the button up, the hand cursor appears only when the slot
        /// holds a key that can be dragged.
        /// </summary>
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            CheckBox btn = sender as CheckBox;
            _mouseLeftState |= 0x02;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                _mouseLeftState |= 0x01;
                if (_pageAdvance.GetCurrentDragAdorner() == null)
                    _mouseLeftState &= ~0x04;
                _dragButton = btn;
                DragAdorner dragAdorner = _pageAdvance.GetCurrentDragAdorner();
                if (dragAdorner != null)
                {
                    dragAdorner.SetOpacity(1);
                }
            }
            else
            {
                _mouseLeftState &= ~0x01;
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
            // Clearing the target means a release after leaving takes the no-target branches of
            // the button-up handler.
            _dragButton = null;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragAdorner dragAdorner = _pageAdvance.GetCurrentDragAdorner();
                if (dragAdorner != null)
                {
                    // The drag image dims back to 0.7 while it is outside a slot.
                    dragAdorner.SetOpacity(0.7);
                }
            }
            else
            {
                _mouseLeftState &= ~0x04;
                _pageAdvance.Cursor = Cursors.Arrow;
            }
        }

        private void Btn_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                _mouseLeftState |= 0x01;
            }
            else
            {
                _mouseLeftState &= ~0x01;
            }
            CheckBox btn = sender as CheckBox;

            // 0x03 means the button is down over a slot and no drag is marked. A drag starts only
            // from a slot that holds a key.
            if ((_mouseLeftState & 0x07) == 0x03)
            {
                if (_dragButton == null && !KeyIsNull(btn.DataContext))
                {
                    _dragButton = btn;
                    _mouseLeftState |= 0x04;
                }
            }
            else if ((_mouseLeftState & 0x07) == 0x07)
            {
                if (_pageAdvance.GetCurrentDragAdorner() == null)
                {
                    if (Global.theme.Mode == ThemeColorIndex.Light)
                    {
                        btn.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                    }
                    else
                    {
                        btn.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                    }

                    AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(_pageAdvance);
                    DragAdorner dragAdorner = new DragAdorner(_pageAdvance, btn.RenderSize, btn, 0.7);
                    adornerLayer.Add(dragAdorner);
                    btn.IsHitTestVisible = false;
                    _pageAdvance.Cursor = Cursors.None;
                    _mouseLeftState |= 0x04;
                }
            }

        }


        /// <summary>
        /// Centres the key label of both slots with a horizontal offset. For example, with a slot
        /// width of 80 the offset is -(116-80)/2 = -18 in Chinese and -(160-80)/2 = -40 in other
        /// languages; both slots use chkbClick's width.
        /// </summary>
        void LanguageChanged()
        {
            if (LangLibrary.Language.LangId == LanguageIndex.Chinese)
            {
                SetOffset(chkbClick.DataContext, -1f * (116 - chkbClick.Width) / 2, 0);
                SetOffset(chkbPressed.DataContext, -1f * (116 - chkbClick.Width) / 2, 0);
            }
            else
            {
                SetOffset(chkbClick.DataContext, -1f * (160 - chkbClick.Width) / 2, 0);
                SetOffset(chkbPressed.DataContext, -1f * (160 - chkbClick.Width) / 2, 0);
            }
        }

        private void Chkb_Checked(object sender, RoutedEventArgs e)
        {
            var btn = sender as CheckBox;
            // A checked box becomes selected, and unchecking the selected box clears it.
            if (btn != null && btn.IsChecked == true)
                _selectedButton = btn;
            else if (_selectedButton == btn)
                _selectedButton = null;
            // Mutual exclusion applies only when the box has focus and is under the pointer, so
            // setting IsChecked from code elsewhere does not uncheck the other slot.
            if (btn != null && btn.IsFocused == true && btn.IsMouseOver == true)
            {
                btn.IsChecked = true;
                if (btn == chkbClick)
                {
                    chkbPressed.IsChecked = false;
                }
                else if (btn == chkbPressed)
                {
                    chkbClick.IsChecked = false;
                }
            }
        }

        private void btnResetDelay_Click(object sender, RoutedEventArgs e)
        {
            // 200 is the same default delay that InitPage uses when no pressed key is stored.
            sliderDelay.Value = 200;
        }

        public override bool SaveBindingParam()
        {
            bool bRet = true;
            // The double-to-short cast truncates, so 200.7 is stored as 200. The method always
            // reports success.
            _hyBindingParam.Delay_MT = (short)sliderDelay.Value;
            return bRet;
        }

        protected override void ParseKeyboardData(int correctedVKey, int usageId, ushort flags)
        {
            // Keys are ignored unless a slot is selected, and the function key and no-event codes
            // never bind.
            if (correctedVKey != (int)VirutalKeyIndex.KEY_FUNCTION &&
                correctedVKey != (int)VirutalKeyIndex.KEY_NOEVENT &&
                _selectedButton != null)
            {
                sliderDelay.Focus();
                CharacterKey charactorKey = CharacterKey.GetKeyByUsageId(usageId);
                // A usage id with no matching key (UsageId 0) leaves the slot unchanged, but the
                // selection below still ends.
                if (charactorKey.UsageId != 0)
                {
                    SetDataContext(charactorKey, _selectedButton.DataContext);
                    if (_selectedButton == chkbPressed)
                    {
                        _hyBindingParam.DKS_Key1 = (byte)charactorKey.KeyId;
                    }
                    else if(_selectedButton == chkbClick)
                    {
                        _hyBindingParam.DKS_Key2 = (byte)charactorKey.KeyId;
                    }
                }
                _selectedButton.IsChecked = false;
                _selectedButton = null;
            }
        }
    }
}
