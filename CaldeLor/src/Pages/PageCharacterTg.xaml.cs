/*
 * Builds a WPF page whose key checkboxes (basic and extended character keys) can be dragged onto
 * the parent PageKeyBindingMainTg, and which also offers DKS preset radio buttons. The constructor
 * fills the panels from CharacterKey lists and DKSPresetsParam. Loaded subscribes to the global
 * theme event and the parent's preview mouse events, and Unloaded removes those handlers. Mouse
 * handlers on each key share one bit-flag field, _mouseLeftState, that decides when a DragAdorner
 * is created on the parent's adorner layer, moved and removed. The dragged key and a chosen preset
 * are handed to the parent through ButtonSelected_Event and SetDksPresetsParam.
 */
using BelteTor;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Input;
using UiLibrary;
using ToolLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageCharacterTg.xaml 的交互逻辑
    /// </summary>
    public partial class PageCharacterTg : Page
    {
        /// <summary>
        /// 最终参数引用
        /// </summary>
        protected KeyTravelLabelParam _hyKeyTravelParam;

        /// <summary>
        /// 父容器引用
        /// </summary>
        private PageKeyBindingMainTg _pageAdvance;

        /// <summary>
        /// 鼠标左键状态信息
        /// </summary>
        private int _mouseLeftState;

        /// <summary>
        /// The page is useful only inside a PageKeyBindingMainTg, because dragging, preset
        /// selection and cursor changes all go through the page passed in here and stored by
        /// InitPage.
        /// </summary>
        public PageCharacterTg(PageKeyBindingMainTg page, KeyTravelLabelParam hyKeyTravelParam)
        {
            InitializeComponent();
            // InitializeComponent must run first, because InitPage reads named XAML elements such
            // as wpBasicCharacter and epdPersetsDks and calls FindResource on this page.
            InitPage(page, hyKeyTravelParam);

            // Theme and parent-mouse subscriptions are tied to Loaded and Unloaded, so they are
            // attached only while the page is in the visual tree and are detached when it leaves.
            this.Loaded += PageCharacter_Loaded;
            this.Unloaded += PageCharacter_Unloaded;
        }

        /// <summary>
        /// 加载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PageCharacter_Loaded(object sender, RoutedEventArgs e)
        {
            // All three expanders are collapsed again each time the page is loaded into the tree.
            this.epdBasic.IsExpanded = false;
            this.epdExtend.IsExpanded = false;
            this.epdSpecial.IsExpanded = false;

            // ThemeChanged runs once before subscribing, so the checkbox brushes built in InitPage
            // get the current theme colours straight away.
            ThemeChanged();
            Global.ThemeChanged += ThemeChanged;
            if (_pageAdvance != null)
            {
                // The drag adorner lives on the parent's adorner layer, and the dragged key stops
                // being hit-testable, so movement and release are tracked on the parent rather
                // than on the key.
                _pageAdvance.PreviewMouseMove += _pageAdvance_PreviewMouseMove;
                _pageAdvance.PreviewMouseLeftButtonUp += _pageAdvance_PreviewMouseLeftButtonUp;
            }
        }

        /// <summary>
        /// 脱离可视树事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PageCharacter_Unloaded(object sender, RoutedEventArgs e)
        {
            // Mirrors the subscriptions made in PageCharacter_Loaded, so the global ThemeChanged
            // event does not keep calling an unloaded page.
            Global.ThemeChanged -= ThemeChanged;
            if (_pageAdvance != null)
            {
                _pageAdvance.PreviewMouseMove -= _pageAdvance_PreviewMouseMove;
                _pageAdvance.PreviewMouseLeftButtonUp -= _pageAdvance_PreviewMouseLeftButtonUp;
            }
        }

        /// <summary>
        /// 初始化页面
        /// </summary>
        /// <param name="page"></param>
        private void InitPage(PageKeyBindingMainTg page, KeyTravelLabelParam hyKeyTravelParam)
        {
            this._pageAdvance = page;
            this._hyKeyTravelParam = hyKeyTravelParam;
            // Each WrapPanel cell is 52 by 52 while each key checkbox is 44 by 44, so every key
            // keeps 8 units of spacing.
            this.wpBasicCharacter.ItemHeight = 52;
            this.wpBasicCharacter.ItemWidth = 52;
            this.wpExtendCharacter.ItemHeight = 52;
            this.wpExtendCharacter.ItemWidth = 52;
            this.wpSpecialCharacter.ItemHeight = 52;
            this.wpSpecialCharacter.ItemWidth = 52;

            // Only a DKS binding shows the preset expander. For any other type, the expander and
            // the preset border are shrunk to zero size and margin so they take no layout space.
            if (hyKeyTravelParam.BindingType == HyKeyTravelFunctionIndex.DKS) this.epdPersetsDks.Visibility = Visibility.Visible;
            else
            {
                this.epdPersetsDks.Visibility = Visibility.Collapsed;
                this.epdPersetsDks.Width = this.epdPersetsDks.Height = 0;
                this.epdPersetsDks.Margin = new Thickness(0);
                this.bdPresetParam.Height = 0;
            }

            // A new DKSPresetsParam is used here only for its DksKeysList. Each item becomes the
            // DataContext of one preset button, and the item's Explain value is used as a resource
            // key for the button's text.
            DKSPresetsParam presetList = new DKSPresetsParam();
            presetList.SetTheme(ThemeColorIndex.Dark);
            foreach (DKSPresetsParam item in presetList.DksKeysList)
            {
                DksPersetsButton radioBtn = new DksPersetsButton();
                radioBtn.Width = 120;
                radioBtn.Height = 72;
                radioBtn.FontSize = 11;
                radioBtn.DataContext = item;
                radioBtn.SetResourceReference(DksPersetsButton.ExplainTextProperty, item.Explain);
                // IsChecked is set before the Checked handler is attached, so preselecting the
                // preset that matches the current parameter does not fire RadioBtn_Checked or push
                // anything to the parent.
                radioBtn.IsChecked = CompareDksParam(item, this._hyKeyTravelParam.TgKeyTravelParam);
                radioBtn.Checked += RadioBtn_Checked;
                this.wpPresetsDks.Children.Add(radioBtn);
            }

            // Each basic key gets a styled checkbox whose DataContext is the CharacterKey.
            // Btn_PreviewMouseMove later passes that object to the parent when a drag starts. The
            // three mouse handlers drive the drag state.
            foreach (CharacterKey key in CharacterKey.BasicCharacterKey)
            {
                CheckBox checkBox = new CheckBox();
                checkBox.Style = (Style)this.FindResource("KeyCheckboxStyle");
                checkBox.Width = 44;
                checkBox.Height = 44;
                checkBox.Tag = key.KeyName;
                checkBox.MouseEnter += Btn_MouseEnter;
                checkBox.MouseLeave += Btn_MouseLeave;
                checkBox.PreviewMouseMove += Btn_PreviewMouseMove;
                checkBox.Content = string.Format("{0}", key.KeyName);
                checkBox.DataContext = key;
                this.wpBasicCharacter.Children.Add(checkBox);
            }

            // Extended keys are built exactly like the basic keys and go into wpExtendCharacter.
            foreach (CharacterKey key in CharacterKey.ExtendCharacterKey)
            {
                CheckBox checkBox = new CheckBox();
                checkBox.Style = (Style)this.FindResource("KeyCheckboxStyle");
                checkBox.Width = 44;
                checkBox.Height = 44;
                checkBox.Tag = key.KeyName;
                checkBox.MouseEnter += Btn_MouseEnter;
                checkBox.MouseLeave += Btn_MouseLeave;
                checkBox.PreviewMouseMove += Btn_PreviewMouseMove;
                checkBox.Content = string.Format("{0}", key.KeyName);
                checkBox.DataContext = key;
                this.wpExtendCharacter.Children.Add(checkBox);
            }
        }

        /// <summary>
        /// 比较值得相等性
        /// </summary>
        private bool CompareDksParam(DKSPresetsParam paramDks, TgTravelKeyParam paramKey)
        {
            // Preset keys are converted from usage IDs to key IDs through
            // CharacterKey.GetKeyByUsageId and cast to byte before comparing. The trigger values
            // 0x0F and 0x10 must match those written by RadioBtn_Checked, or a preset chosen there
            // would not show as checked when the page is built again.
            return (byte)CharacterKey.GetKeyByUsageId(paramDks.Key1).KeyId == paramKey.DKS_Key1 &&
                (byte)CharacterKey.GetKeyByUsageId(paramDks.Key2).KeyId == paramKey.DKS_Key2 && 0x0F == paramKey.TriggerCondition1 && 0x10 == paramKey.TriggerCondition2;
        }

        /// <summary>
        /// 单选按钮选中事件
        /// </summary>
        private void RadioBtn_Checked(object sender, RoutedEventArgs e)
        {
            // The sender must be a RadioButton carrying a DKSPresetsParam as DataContext; anything
            // else is ignored.
            RadioButton rb = sender as RadioButton;
            if (rb != null)
            {
                DKSPresetsParam paramDks = rb.DataContext as DKSPresetsParam;
                if (paramDks != null)
                {
                    // The new values are written onto the result of ObjectOperator.Clone instead
                    // of onto _hyKeyTravelParam.TgKeyTravelParam directly, and that result is then
                    // handed to the parent page.
                    TgTravelKeyParam param = ObjectOperator.Clone<TgTravelKeyParam>(this._hyKeyTravelParam.TgKeyTravelParam);
                    param.DKS_Key1 = (byte)CharacterKey.GetKeyByUsageId(paramDks.Key1).KeyId;
                    param.DKS_Key2 = (byte)CharacterKey.GetKeyByUsageId(paramDks.Key2).KeyId;
                    // These trigger constants are the same ones CompareDksParam checks when it
                    // decides which preset starts checked.
                    param.TriggerCondition1 = 0x0F;
                    param.TriggerCondition2 = 0x10;
                    this._pageAdvance.SetDksPresetsParam(param);
                }
            }
        }

        /// <summary>
        /// 主题颜色切换时响应
        /// </summary>
        private void ThemeChanged()
        {
            // Any mode other than Dark is treated as White. Preset items are re-themed through
            // SetTheme, and key checkboxes get explicit brushes: dark uses a 37,37,37 background
            // with a 176,176,176 border, and light uses 208,208,208 with 43,43,43. The foreach
            // loops cast each child, so each panel must hold only the control type named in its
            // loop.
            if (Global.theme.Mode == ThemeColorIndex.Dark)
            {
                foreach (RadioButton itemRb in this.wpPresetsDks.Children)
                {
                    if (itemRb != null)
                    {
                        DKSPresetsParam item = itemRb.DataContext as DKSPresetsParam;
                        if (item != null) item.SetTheme(ThemeColorIndex.Dark);
                    }
                }

                foreach (CheckBox btn in this.wpBasicCharacter.Children)
                {
                    if (btn != null)
                    {
                        btn.Background = new SolidColorBrush(Color.FromRgb(37, 37, 37));
                        btn.BorderBrush = new SolidColorBrush(Color.FromRgb(176, 176, 176));
                    }
                }
                foreach (CheckBox btn in this.wpExtendCharacter.Children)
                {
                    if (btn != null)
                    {
                        btn.Background = new SolidColorBrush(Color.FromRgb(37, 37, 37));
                        btn.BorderBrush = new SolidColorBrush(Color.FromRgb(176, 176, 176));
                    }
                }
                foreach (CheckBox btn in this.wpSpecialCharacter.Children)
                {
                    if (btn != null)
                    {
                        btn.Background = new SolidColorBrush(Color.FromRgb(37, 37, 37));
                        btn.BorderBrush = new SolidColorBrush(Color.FromRgb(176, 176, 176));
                    }
                }
            }
            else
            {
                foreach (RadioButton itemRb in this.wpPresetsDks.Children)
                {
                    if (itemRb != null)
                    {
                        DKSPresetsParam item = itemRb.DataContext as DKSPresetsParam;
                        if (item != null) item.SetTheme(ThemeColorIndex.White);
                    }
                }

                foreach (CheckBox btn in this.wpBasicCharacter.Children)
                {
                    if (btn != null)
                    {
                        btn.Background = new SolidColorBrush(Color.FromRgb(208, 208, 208));
                        btn.BorderBrush = new SolidColorBrush(Color.FromRgb(43, 43, 43));
                    }
                }
                foreach (CheckBox btn in this.wpExtendCharacter.Children)
                {
                    if (btn != null)
                    {
                        btn.Background = new SolidColorBrush(Color.FromRgb(208, 208, 208));
                        btn.BorderBrush = new SolidColorBrush(Color.FromRgb(43, 43, 43));
                    }
                }
                foreach (CheckBox btn in this.wpSpecialCharacter.Children)
                {
                    if (btn != null)
                    {
                        btn.Background = new SolidColorBrush(Color.FromRgb(208, 208, 208));
                        btn.BorderBrush = new SolidColorBrush(Color.FromRgb(43, 43, 43));
                    }
                }
            }
        }
        #region 按键拖拽
        /// <summary>
        /// 获取其中一个拖拽适配器
        /// </summary>
        /// <returns>有拖拽适配器，则返回，否则返回null</returns>
        private DragAdorner GetCurrentDragAdorner()
        {
            // Returns the first adorner on the parent page, cast to DragAdorner. It returns null
            // when there is no adorner layer or when WPF reports no adorners (GetAdorners returns
            // null in that case). An adorner of another type would throw on the cast.
            DragAdorner da = null;
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this._pageAdvance);
            if (layer != null)
            {
                Adorner[] adorners = layer.GetAdorners(this._pageAdvance);
                if (adorners != null)
                {
                    foreach (Adorner ad in adorners)
                    {
                        da = (DragAdorner)ad;
                        break;
                    }
                }
            }
            return da;
        }

        /// <summary>
        /// 更新拖拽适配器位置
        /// </summary>
        /// <param name="da">拖拽适配器</param>
        /// <param name="btn">源元素</param>
        private void UpdateDragAdornerLocation(DragAdorner da, CheckBox btn)
        {
            // Centers the adorner on the pointer by subtracting half the key's rendered size.
            // Example: pointer at (200,150) and a 44 by 44 key give offsets (178,128).
            Point p = MouseUtilities.GetMousePosition(_pageAdvance);
            double x = p.X - btn.RenderSize.Width / 2;
            double y = p.Y - btn.RenderSize.Height / 2;
            da.SetOffsets(x, y);
        }

        /// <summary>
        /// 页面预览鼠标移动事件，用于更新拖拽适配器的位置
        /// </summary>
        /// <param name="sender">源对象</param>
        /// <param name="e">事件对象</param>
        private void _pageAdvance_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Moves the active adorner with the pointer anywhere over the parent page, not only
            // over keys.
            if (sender is PageKeyBindingMainTg)
            {
                DragAdorner da = GetCurrentDragAdorner();
                if (da != null)
                {
                    // BrushEelement is cast to CheckBox, so the adorner must carry a CheckBox for
                    // this move to work.
                    UpdateDragAdornerLocation(da, (CheckBox)da.BrushEelement);
                }
            }
        }

        /// <summary>
        /// 页面预览鼠标释放事件，用于抹除拖拽适配器,并设置按键控件可用
        /// </summary>
        /// <param name="sender">源对象</param>
        /// <param name="e">事件对象</param>
        private void _pageAdvance_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is PageKeyBindingMainTg)
            {
                // On release, every DragAdorner on the parent is removed. Its key gets back the
                // normal border colour used by ThemeChanged, hit testing on the key is restored,
                // and the cursor returns to an arrow.
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(this._pageAdvance);
                if (layer != null)
                {
                    Adorner[] adorners = layer.GetAdorners(this._pageAdvance);
                    if (adorners != null)
                    {
                        foreach (DragAdorner ad in adorners)
                        {
                            if (ad != null)
                            {
                                CheckBox btn = ad.BrushEelement as CheckBox;
                                if (btn != null)
                                {
                                    if (Global.theme.Mode == ThemeColorIndex.Dark) btn.BorderBrush = new SolidColorBrush(Color.FromRgb(176, 176, 176));
                                    else btn.BorderBrush = new SolidColorBrush(Color.FromRgb(43, 43, 43));

                                    layer.Remove(ad);
                                    btn.IsHitTestVisible = true;
                                    // Clearing the drag bit 0x04 is what lets a later press and
                                    // move start a new drag.
                                    this._mouseLeftState &= ~0x04;
                                    this._pageAdvance.Cursor = Cursors.Arrow;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Btn控件预览鼠标移动事件，拖拽的时候，需要在父页面上创建一个Adorner，用于图形化拖拽
        /// </summary>
        /// <param name="sender">源对象</param>
        /// <param name="e">事件对象</param>
        private void Btn_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Bits of _mouseLeftState: 0x01 means the left button was held on the last move over a
            // key, 0x02 means the pointer is over a key, 0x04 means a drag is running, and 0x08
            // means the key was entered with the button released (armed).
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this._mouseLeftState |= 0x01;
            }
            else
            {
                this._mouseLeftState &= ~0x01;
            }

            // 0x0B means pressed, over a key and armed, with no drag running. Example: entering a
            // key with the button up gives 0x0A, and pressing then moving gives 0x0B, so a drag
            // starts. Setting 0x04 makes the value 0x0F, so no second adorner is created.
            if ((this._mouseLeftState & 0x0F) == 0x0B)
            {
                CheckBox btn = (CheckBox)sender;
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(this._pageAdvance);
                if (layer != null)
                {
                    Adorner[] adorners = layer.GetAdorners(this._pageAdvance);
                    if (adorners != null)
                    {
                        // If an adorner already exists, it is only moved to the pointer; otherwise
                        // a new one is built for this key.
                        foreach (Adorner ad in adorners) UpdateDragAdornerLocation(ad as DragAdorner, btn);
                    }
                    else
                    {
                        // While a key is being dragged, its border uses the theme accent colour;
                        // the release handler restores it.
                        if (Global.theme.Mode == ThemeColorIndex.Dark) btn.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                        else btn.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);

                        DragAdorner da = new DragAdorner(this._pageAdvance, btn.RenderSize, btn, 0.7);
                        UpdateDragAdornerLocation(da, btn);
                        layer.Add(da);
                        // The parent is told which CharacterKey is being dragged, once, when the
                        // adorner is first added.
                        this._pageAdvance.ButtonSelected_Event(btn.DataContext);
                    }
                }
                this._mouseLeftState |= 0x04;
                // The key stops receiving hit tests and the parent hides the cursor, so the
                // adorner stands in for the pointer until the release handler undoes both.
                btn.IsHitTestVisible = false;
                this._pageAdvance.Cursor = Cursors.None;
            }
        }

        /// <summary>
        /// Btn控件鼠标离开事件
        /// </summary>
        /// <param name="sender">源对象</param>
        /// <param name="e">事件对象</param>
        private void Btn_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving a key clears the over-key bit. Only when the button is not held are the
            // cursor reset and the key disarmed, so a press that leaves the key mid-drag keeps its
            // state.
            this._mouseLeftState &= ~0x02;
            if ((this._mouseLeftState & 0x01) == 0x00)
            {
                this._pageAdvance.Cursor = Cursors.Arrow;
                this._mouseLeftState &= ~0x08;
            }
        }

        /// <summary>
        /// Btn控件鼠标进入事件，包括拖拽时进入事件和单击进入事件
        /// </summary>
        /// <param name="sender">源对象</param>
        /// <param name="e">事件对象</param>
        private void Btn_MouseEnter(object sender, MouseEventArgs e)
        {
            this._mouseLeftState |= 0x02;
            // The state is 0x0D when the button is pressed, a drag is running and the arm bit is
            // still set. In that case the key is only being passed over mid-drag, so the cursor
            // stays hidden and the key is not re-armed.
            if ((this._mouseLeftState & 0x0D) == 0x0D)
            {
                this._pageAdvance.Cursor = Cursors.None;
                this.Cursor = null;
            }
            else
            {
                // Entering with the button released arms the key and shows a hand cursor. Entering
                // with the button pressed disarms it, so a press that began elsewhere cannot start
                // a drag on this key.
                if (e.LeftButton == MouseButtonState.Released)
                {
                    this._mouseLeftState |= 0x08;
                    this._pageAdvance.Cursor = Cursors.Hand;
                }
                else this._mouseLeftState &= ~0x08;
            }
        }

        /// <summary>
        /// Expander菜单项按下事件，修复默认合并的动画效果不流畅的问题
        /// </summary>
        /// <param name="sender">源对象</param>
        /// <param name="e">事件对象</param>
        private void Expander_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The expander toggles only when the pointer is not over a key (bit 0x02 clear), so
            // pressing a key inside an expander does not open or close it.
            if ((this._mouseLeftState & 0x02) == 0x00)
            {
                (sender as Expander).IsExpanded = !(sender as Expander).IsExpanded;
            }
        }
        #endregion
    }
}
