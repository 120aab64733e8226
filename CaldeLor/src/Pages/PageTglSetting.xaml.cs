/*
 * Lets the user choose the key a toggle binding sends and the toggle's delay. The target key
 * reaches the checkbox in three ways: dropped from the host page, chosen there through the
 * CharactorButtonSelected callback while the box is checked, or pressed on the keyboard after the
 * box was selected. _mouseLeftState holds the drag as bits: 1 for left button down, 2 for pointer
 * over the box, 4 for a drag in progress. The host page's mouse-up handler reads these bits to
 * decide whether a release drops a key, clears it or unchecks the box. The slider shows ten times
 * the stored delay.
 */
using LangLibrary;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using BelteTor;
using ToolLibrary;
using UiLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageTglSetting.xaml 的交互逻辑
    /// </summary>
    public partial class PageTglSetting : PageKeySetting
    {
        int _mouseLeftState = 0;

        public PageTglSetting(PageKeyBindingHy page, KeyTravelLabelParam param)
        {
            InitializeComponent();

            InitPage(page, param);

            Loaded += PageMtSetting_Loaded;
            Unloaded += PageMtSetting_Unloaded;
        }

        private void PageMtSetting_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageChanged();

            Global.LanguageChanged += LanguageChanged;
            MainWindow.KbdDataArrived += KeyboardDataArrived;

            // A preview event on the host page, so releases anywhere on it arrive, including over
            // other elements.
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
            // MouseLeave clears _dragButton, so it is set only while the pointer is over the box;
            // this branch is therefore a drop onto the box, and the dragged key's usage id becomes
            // DKS_Key1.
            if (_dragButton != null)
            {
                if (_pageAdvance.GetCurrentDragElement() is ContentControl tbAdor)
                {
                    //取消屏蔽
                    tbAdor.IsHitTestVisible = true;
                    SetDataContext(tbAdor.DataContext, _dragButton.DataContext);
                    _mouseLeftState |= 4;        //是拖拽操作

                    Cursor = _pageAdvance.Cursor = Cursors.Hand;
                    CharacterKey key = _dragButton.DataContext as CharacterKey;
                    _hyBindingParam.DKS_Key1 = (byte)key.UsageId;
                }
            }
            else if ((_mouseLeftState & 4) == 4)        //前面是拖拽操作
            { 
                if (_pageAdvance.GetCurrentDragElement() is ContentControl tbAdor)
                {
                    //释放失败，当位于拖拽类型表中时释放有效
                    tbAdor.IsHitTestVisible = true;
                    var point = MouseUtilities.GetMousePosition(_pageAdvance);
                    // The dragged element's bounds are mapped into host-page coordinates to match
                    // the pointer. For example, an element at (40, 20) sized 116 by 30 misses a
                    // release at (200, 25), so the key and DKS_Key1 are cleared.
                    Rect rect = tbAdor.TransformToAncestor(_pageAdvance).TransformBounds(new Rect(0, 0, tbAdor.ActualWidth, tbAdor.ActualHeight));
                    if (!rect.Contains(point))
                    {
                        /*在类型窗口释放鼠标时释放有效 2024-7-30*/
                        SetKeyNull(tbAdor.DataContext as CharacterKey);
                        _mouseLeftState &= ~4;      //去掉拖拽事件，不显示
                        _hyBindingParam.DKS_Key1 = 0;
                    }
                    else
                    {
                        chkbTgl.IsChecked = true;
                        // Called directly because assigning true to an already checked box raises
                        // no Checked event.
                        Chkb_Checked(chkbTgl, null);
                    }
                }
            }
            else
            {
                chkbTgl.IsChecked = false;
            }
        }

        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            var btn = sender as CheckBox;
            _mouseLeftState |= 2;       //鼠标在上方
            
            // Entering with the button down makes the box the drop target and shows the dragged
            // adorner fully opaque; without the button, the cursor shows whether the box holds a
            // key to drag.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                _mouseLeftState |= 1;
                _mouseLeftState &= ~4;      //去掉拖拽事件，不显示

                _dragButton = btn;

                DragAdorner da = _pageAdvance.GetCurrentDragAdorner();
                if (da != null)
                {
                    da.SetOpacity(1d);
                }
            }
            else
            {
                _mouseLeftState &= ~1;  //左键没有按下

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
            // Cleared on every exit, so a release outside the box is never taken as a drop onto
            // it.
            _dragButton = null;     //获取不到mouseup？
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragAdorner da = _pageAdvance.GetCurrentDragAdorner();
                if (da != null)
                {
                    da.SetOpacity(0.7d);
                }
            }
            else
            {
                _mouseLeftState &= ~4;      //去掉拖拽事件，不显示
                _pageAdvance.Cursor = Cursors.Arrow;        //鼠标移出时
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
            // State 3 is button down over the box with no drag marked. A box holding a key becomes
            // the drag source and gets bit 4, so the next move sees 7 and builds the adorner once.
            if ((_mouseLeftState & 7) == 3)         //在上方，左键没有按下
            {
                if (_dragButton == null && !KeyIsNull(btn.DataContext))
                {
                    _dragButton = btn;
                    _mouseLeftState |= 4;            //拖拽操作
                }
            }
            else if ((_mouseLeftState & 7) == 7)
            {
                if (_pageAdvance.GetCurrentDragAdorner() == null)
                {
                    if (Global.theme.Mode == ThemeColorIndex.Normal)
                        btn.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                    else
                        btn.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);

                    // The adorner is drawn at 0.7 opacity on the host page's layer. The box stops
                    // receiving mouse input, and the cursor is hidden until the release handler
                    // restores it.
                    AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(_pageAdvance);
                    DragAdorner adorner = new DragAdorner(_pageAdvance, btn.RenderSize, btn, 0.7d);
                    adornerLayer.Add(adorner);

                    //屏蔽事件
                    btn.IsHitTestVisible = false;

                    _pageAdvance.Cursor = Cursors.None;
                    _mouseLeftState |= 4;
                }
            }
        }

        private void InitPage(PageKeyBindingHy page, KeyTravelLabelParam param)
        {
            _hyKeyTravelParam = param;
            _hyBindingParam = ObjectOperator.Clone<HyKeyParam>(param.HyKeyTravelParam);
            _hyBindingParam.FunctionId = HyKeyTravelFunctionIndex.TGL;

            _pageAdvance = page;
            _pageAdvance.CharactorButtonSelected = CharactorButtonSelected;

            KeyBindingStyleParam styleParam = new KeyBindingStyleParam(0,0);
            string keyName;

            // A DKS_Key1 of 0 means no toggle key yet, so the key itself and a slider value of 100
            // are used; otherwise the stored key is shown and its delay scaled, e.g. Delay_TGL 25
            // shows 250.
            if (_hyBindingParam.DKS_Key1 == 0)
            {
                keyName = param.Content;
                _hyBindingParam.DKS_Key1 = _hyKeyTravelParam.HyKeyTravelParam.KeyId;

                sliderDelay.Value = 100;
            }
            else
            {
                keyName = CharacterKey.GetKeyNameByUsageId(param.HyKeyTravelParam.DKS_Key1);
                sliderDelay.Value = (param.HyKeyTravelParam.Delay_TGL * 10);
            }

            styleParam.SetKey((byte)param.KeyId, (int)_hyBindingParam.DKS_Key1, keyName);
            chkbTgl.DataContext = styleParam;
        }

        private void CharactorButtonSelected(object obj)
        {
            var kk = (CharacterKey)obj;
            // Only applies while the box is checked; a null selection is ignored and the drag
            // state is reset.
            if (kk!=null && chkbTgl.IsChecked == true)
            {
                _mouseLeftState = 0;
                SetDataContext(obj, chkbTgl.DataContext);
                _hyBindingParam.DKS_Key1 = (byte)kk.UsageId;
            }
        }

        private void LanguageChanged()
        {
            if (LangLibrary.Language.LangId == LangLibrary.LanguageIndex.English)
            {
                // English gives -(116 - 116) / 2 = 0, other languages -(160 - 116) / 2 = -22.
                SetOffset(chkbTgl.DataContext, -1 * (116 - chkbTgl.Width) / 2, 0);
            }
            else//cn
            {
                SetOffset(chkbTgl.DataContext, -1 * (160 - chkbTgl.Width) / 2, 0);
            }
        }

        private void Chkb_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox chkb = sender as CheckBox;
            // Runs for both Checked and Unchecked: a checked box takes the next keypress in
            // ParseKeyboardData, an unchecked one does not.
            _selectedButton = (chkb != null && chkb.IsChecked == true) ? chkb : null;

            if (chkb != null && chkb.IsFocused && chkb.IsMouseOver) //经过窗口激活的点击，不触发证明需要点击两次，第二次即为focus
                chkb.IsChecked = true;
        }

        private void btnResetDelay_Click(object sender, RoutedEventArgs e)
        {
            sliderDelay.Value = 200;
        }

        public override void SaveBindingParam()
        {
            // The byte cast truncates, e.g. 157 becomes 15; the slider maximum 2550 gives 255, the
            // largest byte.
            _hyBindingParam.Delay_TGL = (byte)(sliderDelay.Value / 10D);
        }

        protected override void ParseKeyboardData(int correctedVKey, int usageId, ushort flags)
        {
            // Virtual keys 0 and 255 are skipped, and only a box selected through Chkb_Checked
            // takes the key.
            if (correctedVKey != 255 && correctedVKey != 0)
            {
                if (_selectedButton != null)
                {
                    this.sliderDelay.Focus();

                    CharacterKey key = CharacterKey.GetKeyByUsageId(usageId);
                    // A key with usage id 0 leaves the label and DKS_Key1 as they are.
                    if (key.UsageId != 0)
                    {
                        SetDataContext(key, _selectedButton.DataContext);
                        _hyBindingParam.DKS_Key1 = (byte)key.UsageId; ;
                    }

                    // Unchecking and clearing the selection means one keypress fills the box;
                    // later presses are ignored until it is selected again.
                    _selectedButton.IsChecked = false;
                    _selectedButton = null;
                }
            }
        }
    }
}
