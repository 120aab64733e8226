/*
 * Builds the TGL key-setting panel, where one box (chkbTgl) holds the key written to DKS_Key1 and
 * a slider holds the delay saved as Delay_TGL. The key can be set in three ways. The user can type
 * a key while the box is checked, which goes through ParseKeyboardData. They can pick a key button
 * on the parent page, which goes through CharactorButtonSelected. Or they can drag a key between
 * this box and the parent page, which the mouse handlers track through the _mouseLeftState bits
 * and the parent's drag adorner. The keyboard, language and mouse-up subscriptions are added on
 * Loaded and removed on Unloaded.
 */
using BelteTor;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;

using ToolLibrary;
using UiLibrary;
using LangLibrary;
using CaldeLor.Pages;
using System.Windows.Documents.Serialization;


namespace CaldeLor.Pages
{
    /// <summary>
    /// PageTglSettingOHID.xaml 的交互逻辑
    /// </summary>
    public partial class PageTglSettingOHID : PageKeySettingOHID
    {
        /// <summary>
        /// Bit flags: 0x1 means the left button is held over a box, 0b010 means the mouse has
        /// entered a box, and 0b100 means a drag from or onto this box is armed.
        /// Btn_PreviewMouseMove acts on the states 0b011 and 0b111.
        /// </summary>
        private int _mouseLeftState = 0;

        public PageTglSettingOHID(PageKeyBindingHyOHID page,KeyTravelLabelParam param)
        {
            InitializeComponent();
            InitPage(page,param);

            this.Loaded += PageMtSetting_Loaded;
            this.Unloaded += PageMtSetting_Unloaded;
        }

        private void PageMtSetting_Loaded(object sender, RoutedEventArgs e)
        {
            // Applies the offset for the current language before listening for later changes.
            LanguageChanged();

            Global.LanguageChanged += LanguageChanged;

            MainWindow.KbdDataArrived += KeyboardDataArrived;

            if (_pageAdvance != null)
            {
                _pageAdvance.PreviewMouseLeftButtonUp += Page_PreviewMouseLeftButtonUp;
            }
        }

        private void PageMtSetting_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= LanguageChanged;

            MainWindow.KbdDataArrived -= KeyboardDataArrived;

            if (_pageAdvance != null)
            {
                _pageAdvance.PreviewMouseLeftButtonUp -= Page_PreviewMouseLeftButtonUp;
            }
        }


        /// <summary>
        /// Handles a release anywhere on the parent page. A non-null _dragButton means the release
        /// is over this box during a drag, so the dragged element's key is taken. Otherwise, a drag
        /// that started in this box (bit 0b100) clears the key when released outside the box and
        /// keeps the box checked when released inside it.
        /// </summary>
        private void Page_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_dragButton != null)
            {
                ContentControl originBtn = _pageAdvance.GetCurrentDragElement();
                if (originBtn != null)
                {
                    // Restores the hit testing that was turned off when the drag adorner was
                    // created.
                    originBtn.IsHitTestVisible = true;
                    SetDataContext(originBtn.DataContext, _dragButton.DataContext);
                    _mouseLeftState |= 0b100;
                    _pageAdvance.Cursor = Cursors.Hand;
                    this.Cursor = Cursors.Hand;
                    var ckey = (_dragButton.DataContext as CharacterKey);
                    _hyBindingParam.DKS_Key1 = (byte)(ckey.UsageId);
                }
                return;
            }
            else
            {
                if ((_mouseLeftState & 0b100) == 0b100)
                {
                    ContentControl originBtn = _pageAdvance.GetCurrentDragElement();
                    if (originBtn != null)
                    {
                        originBtn.IsHitTestVisible = true;

                        Point mousePoint = MouseUtilities.GetMousePosition(_pageAdvance);
                        // Gets the source box's bounds in parent-page coordinates so they can be
                        // compared with the mouse point taken from the same page.
                        Rect originRect = originBtn.TransformToAncestor(_pageAdvance).TransformBounds(new Rect(0, 0, originBtn.ActualWidth, originBtn.ActualHeight));
                        bool isContains = originRect.Contains(mousePoint);
                        if (!isContains)
                        {
                            SetKeyNull(originBtn.DataContext as CharacterKey);
                            // Clearing the bit and DKS_Key1 together with the key keeps the saved
                            // binding in step with the emptied box.
                            _mouseLeftState &= (~0b100);                            
                            _hyBindingParam.DKS_Key1 = 0;
                        }
                        else
                        {
                            chkbTgl.IsChecked = true;
                            Chkb_Checked(chkbTgl, null);
                        }
                    }
                }
                else
                {
                    // A release with no drag on this box unchecks it, which ends any wait for a
                    // key.
                    chkbTgl.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Entering with the button held marks this box as the drop target and makes the adorner
        /// fully opaque. Entering without the button held only picks the cursor: a hand when the
        /// box holds a key, otherwise an arrow.
        /// </summary>
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            CheckBox btn = sender as CheckBox;
            _mouseLeftState |= 0b010;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                _mouseLeftState |= 0x1;
                _mouseLeftState &= (~0b100);
                _dragButton = btn;
                var adorner = _pageAdvance.GetCurrentDragAdorner();
                if (adorner != null)
                {
                    adorner.SetOpacity(1);
                }
            }
            else
            {
                _mouseLeftState &= (~0x1);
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
            // Leaving always drops the target. With the button held, the adorner dims back to 0.7;
            // otherwise any armed drag is cancelled.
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
                _mouseLeftState &= (~0b100);
                _pageAdvance.Cursor = Cursors.Arrow;
            }
        }

        private void Btn_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                _mouseLeftState |= 0x1;
            }
            else
            {
                _mouseLeftState &= (~0x1);
            }

            var btn = sender as CheckBox;

            // State 0b011 means the button is held inside a box that holds a key, so this box
            // becomes the drag source and bit 0b100 is set. The next move then sees 0b111 and
            // creates the adorner.
            if ((_mouseLeftState & 0x7) == 0b011)
            {
                if (_dragButton == null && !KeyIsNull(btn.DataContext))
                {
                    _dragButton = btn;
                    _mouseLeftState |= 0b100;
                }
            }
            else if ((_mouseLeftState & 0x7) == 0b111)
            {
                var adorner = _pageAdvance.GetCurrentDragAdorner();
                // Only one adorner is created per drag. The source stops hit testing so the
                // element under the mouse can be found, and the cursor is hidden so only the
                // adorner shows.
                if (adorner == null)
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
                    DragAdorner newAdorner = new DragAdorner(_pageAdvance, btn.RenderSize, btn, 0.7);
                    adornerLayer.Add(newAdorner);
                    btn.IsHitTestVisible = false;
                    _pageAdvance.Cursor = Cursors.None;
                    _mouseLeftState |= 0b100;
                }
            }
        }

        private void InitPage(PageKeyBindingHyOHID page, KeyTravelLabelParam param)
        {
            _hyKeyTravelParam = param;
            _hyBindingParam = param.HyKeyTravelParam.Clone();
            _hyBindingParam.FunctionId = HyKeyTravelFunctionIndex.TGL;
            _pageAdvance = page;
            // The parent page calls back here when a key button is picked.
            _pageAdvance.CharactorButtonSelected = CharactorButtonSelected;

            KeyBindingStyleParam keyParam = new KeyBindingStyleParam(0, 0);
            string keyName;
            // A DKS_Key1 of 0 means no toggle key is set yet: the box shows the key's own label
            // and id, and the slider starts at 100. Otherwise the stored Delay_TGL is scaled by
            // 10, so 15 shows as 150.
            if (_hyBindingParam.DKS_Key1 == 0)
            {
                keyName = param.Content;
                _hyBindingParam.DKS_Key1 = _hyKeyTravelParam.HyKeyTravelParam.KeyId;
                this.sliderDelay.Value = 100;
            }
            else
            {
                keyName = CharacterKey.GetKeyNameByUsageId(param.HyKeyTravelParam.DKS_Key1);
                this.sliderDelay.Value = param.HyKeyTravelParam.Delay_TGL * 10;
            }

            keyParam.SetKey(param.KeyId, _hyBindingParam.DKS_Key1, keyName);
            chkbTgl.DataContext = keyParam;
        }

        private void CharactorButtonSelected(Object obj)
        {
            CharacterKey key = (CharacterKey)obj;
            if(key != null)
            {
                // A picked key is applied only while the box is checked. _mouseLeftState is
                // cleared so that no drag stays armed.
                if (chkbTgl.IsChecked == true)
                {
                    _mouseLeftState = 0;
                    SetDataContext(obj, chkbTgl.DataContext);
                    _hyBindingParam.DKS_Key1 = (byte)key.UsageId;
                }
            }
        }

        private void LanguageChanged()
        {
            //可供设置的键按钮
            if (LangLibrary.Language.LangId == LanguageIndex.Chinese)
            {
                // Shifts the box by half the gap between 116 (Chinese) or 160 (other languages)
                // and the box width. For example, a width of 80 gives -18 or -40.
                SetOffset(this.chkbTgl.DataContext, -1 * (116 - this.chkbTgl.Width) / 2, 0);
            }
            else
            {
                SetOffset(this.chkbTgl.DataContext, -1 * (160 - this.chkbTgl.Width) / 2, 0);
            }
        }

        /// <summary>
        /// Bound to both Checked and Unchecked in the XAML. It records whether the box waits for a
        /// key, and re-checks a box that is focused and under the mouse, so a second click does not
        /// uncheck it.
        /// </summary>
        private void Chkb_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox chkb = sender as CheckBox;
            _selectedButton = (chkb != null && chkb.IsChecked == true) ? chkb : null;

            if (chkb != null)
            {
                if (chkb.IsFocused == true && chkb.IsMouseOver == true)
                {
                    chkb.IsChecked = true;
                }
            }
        }

        private void btnResetDelay_Click(object sender, RoutedEventArgs e)
        {
            // The reset gives 200, which is saved as Delay_TGL 20.
            this.sliderDelay.Value = 200;
        }

        public override void SaveBindingParam()
        {
            //保存回放间隔时长
            _hyBindingParam.Delay_TGL = (short)(byte)((this.sliderDelay.Value) / 10);
        }

        protected override void ParseKeyboardData(int correctedVKey, int usageId, ushort flags)
        {
            // Virtual-key codes 0 and 255 are ignored, and a key is applied only while the box is
            // waiting for one (_selectedButton is set).
            if (correctedVKey != 255 && correctedVKey != 0)
            {
                if (_selectedButton != null)
                {
                    // Focus moves off the box first. Chkb_Checked re-checks a box that is focused
                    // and under the mouse, so this lets the uncheck below stand.
                    this.sliderDelay.Focus();
                    CharacterKey key = CharacterKey.GetKeyByUsageId(usageId);
                    // A UsageId of 0 from the lookup leaves the binding unchanged, but the box
                    // still stops waiting.
                    if (key.UsageId != 0)
                    {
                        SetDataContext(key, _selectedButton.DataContext);
                        _hyBindingParam.DKS_Key1 = (byte)key.UsageId;
                    }
                    _selectedButton.IsChecked = false;
                    // Chkb_Checked also runs on the uncheck; this keeps the box no longer
                    // waiting for a key.
                    _selectedButton = null;
                }
            }
        }
    }
}
