/*
 * Builds a key-picker page that sits inside a parent key-binding page. It shows a row of DKS
 * preset buttons, visible only when the bound function is DKS, and three wrap panels of
 * character-key checkboxes. Choosing a preset sends an edited parameter set to the parent through
 * SetDksPresetsParam. Dragging a character key is tracked by the bit flags in _mouseLeftState;
 * when a drag starts, a DragAdorner is added to the parent's adorner layer and the parent is told
 * which key was picked through ButtonSelected_Event. Handlers on the parent page move that image
 * and end the drag, and they, like the theme subscription, are attached on Loaded and detached on
 * Unloaded.
 */
using BelteTor;
using System.Collections.Generic;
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
    /// PageCharacter.xaml 的交互逻辑
    /// </summary>
    public partial class PageCharacter : Page
    {
        /// <summary>
        /// 极速光轴绑定键
        /// </summary>
        protected KeyTravelLabelParam _hyKeyTravelParam;

        /// <summary>
        /// 访问高级功能绑定的父容器
        /// </summary>
        private PageKeyBindingHy _pageAdvance;

        /// <summary>
        /// Bit flags: 0x01 means the left button was held on the last move over a key, 0x02 the
        /// pointer is over a key, 0x04 a drag is in progress, and 0x08 the pointer entered a key
        /// with the button released. A drag may start only when the low four bits equal 11 (1|2|8,
        /// without 4).
        /// </summary>
        private int _mouseLeftState;

        public PageCharacter(PageKeyBindingHy page, KeyTravelLabelParam hyKeyTravelParam)
        {
            // InitializeComponent has to run first because InitPage uses the named XAML panels and
            // expanders.
            InitializeComponent();
            InitPage(page, hyKeyTravelParam);

            //事件
            this.Loaded += PageCharacter_Loaded;
            this.Unloaded += PageCharacter_Unloaded;
        }


        private void PageCharacter_Loaded(object sender, RoutedEventArgs e)
        {
            // Each load starts with the three key groups folded.
            epdBasic.IsExpanded = false;
            epdExtend.IsExpanded = false;
            epdSpecial.IsExpanded = false;

            // Applies the current theme once before subscribing, so the colours are right even if
            // no change event ever fires.
            ThemeChanged();
            Global.ThemeChanged += ThemeChanged;

            if (_pageAdvance != null)
            {
                // The handlers are on the parent, so the drag image follows the pointer and can be
                // dropped anywhere on the parent, not only over this page's buttons.
                _pageAdvance.PreviewMouseMove += _pageAdvance_PreviewMouseMove;
                _pageAdvance.PreviewMouseLeftButtonUp += _pageAdvance_PreviewMouseLeftButtonUp;
            }
        }

        private void PageCharacter_Unloaded(object sender, RoutedEventArgs e)
        {
            // Global.ThemeChanged is static, so without this unsubscribe an unloaded page would
            // still be recoloured and kept alive by the event.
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
        private void InitPage(PageKeyBindingHy page, KeyTravelLabelParam hyKeyTravelParam)
        {
            _pageAdvance = page;
            _hyKeyTravelParam = hyKeyTravelParam;

            // Cells of 52 around 44-pixel buttons leave 8 pixels between neighbouring keys.
            wpBasicCharacter.ItemHeight = 52;
            wpBasicCharacter.ItemWidth = 52;

            wpExtendCharacter.ItemHeight = 52;
            wpExtendCharacter.ItemWidth = 52;

            wpSpecialCharacter.ItemHeight = 52;
            wpSpecialCharacter.ItemWidth = 52;

            // Other binding types collapse the preset expander and zero its size and margin, plus
            // the height of bdPresetParam, so the section takes no room.
            if (hyKeyTravelParam.BindingType == HyKeyTravelFunctionIndex.DKS)
            {
                epdPersetsDks.Visibility = Visibility.Visible;
            }
            else
            {
                epdPersetsDks.Visibility = Visibility.Collapsed;
                epdPersetsDks.Width = epdPersetsDks.Height = 0;
                epdPersetsDks.Margin = new Thickness(0);
                bdPresetParam.Height = 0;
            }

            // This instance is only used for its DksKeysList; each entry in that list becomes one
            // preset button.
            DKSPresetsParam paramkey = new DKSPresetsParam();
            paramkey.SetTheme(ThemeColorIndex.Dark);
            foreach (DKSPresetsParam param in paramkey.DksKeysList)
            {
                DksPersetsButton btn = new DksPersetsButton();
                btn.Width = 120;
                btn.Height = 72;
                btn.FontSize = 11;
                btn.DataContext = param;
                // A resource reference keyed by param.Explain lets the explanation text follow
                // changes to the resource dictionaries.
                btn.SetResourceReference(DksPersetsButton.ExplainTextProperty, param.Explain);
                // The preset whose values match the key's current parameters starts out checked.
                btn.IsChecked = CompareDksParam(param, _hyKeyTravelParam.HyKeyTravelParam);
                // The Checked handler is attached after IsChecked is set, so building the page
                // does not send a preset back to the parent.
                btn.Checked += RadioBtn_Checked;
                wpPresetsDks.Children.Add(btn);
            }

            foreach (CharacterKey key in CharacterKey.BasicCharacterKey)
            {
                CheckBox btn = new CheckBox();
                btn.Style = (Style)FindResource("KeyCheckboxStyle");
                btn.Width = 44;
                btn.Height = 44;

                // DataContext holds the CharacterKey that is passed to the parent when a drag of
                // this button starts.
                btn.Tag = key.KeyName;
                btn.MouseEnter += Btn_MouseEnter;
                btn.MouseLeave += Btn_MouseLeave;
                btn.PreviewMouseMove += Btn_PreviewMouseMove;

                btn.Content = string.Format("{0}", key.KeyName);
                btn.DataContext = key;

                wpBasicCharacter.Children.Add(btn);
            }

            foreach (CharacterKey key in CharacterKey.ExtendCharacterKey)
            {
                CheckBox btn = new CheckBox();
                btn.Style = (Style)FindResource("KeyCheckboxStyle");
                btn.Width = 44;
                btn.Height = 44;

                btn.Tag = key.KeyName;
                btn.MouseEnter += Btn_MouseEnter;
                btn.MouseLeave += Btn_MouseLeave;
                btn.PreviewMouseMove += Btn_PreviewMouseMove;
              
                btn.Content = string.Format("{0}", key.KeyName);
                btn.DataContext = key;

                wpExtendCharacter.Children.Add(btn);
            }

            foreach (CharacterKey key in CharacterKey.SpecialCharacterKey)
            {
                CheckBox btn = new CheckBox();
                btn.Style = (Style)FindResource("KeyCheckboxStyle");
                btn.Width = 44;
                btn.Height = 44;

                btn.Tag = key.KeyName;
                btn.MouseEnter += Btn_MouseEnter;
                btn.MouseLeave += Btn_MouseLeave;
                btn.PreviewMouseMove += Btn_PreviewMouseMove;
            
                btn.Content = string.Format("{0}", key.KeyName);
                btn.DataContext = key;

                wpSpecialCharacter.Children.Add(btn);
            }

        }

        /// <summary>
        /// 比较参数是否相同
        /// </summary>
        /// <param name="paramDks"></param>
        /// <param name="paramKey"></param>
        /// <returns></returns>
        private bool CompareDksParam(DKSPresetsParam paramDks, HyKeyParam paramKey)
        {
            // A preset counts as current only when both keys, the trigger travel and the fixed
            // condition pair 31 and 32 all match; a key with the same two keys but other
            // conditions is not matched.
            return (paramDks.Key1 == paramKey.DKS_Key1 &&
                paramDks.Key2 == paramKey.DKS_Key2 &&
                paramDks.TriggerTravel == paramKey.Sensitivity_DKS &&
                31 == paramKey.TriggerCondition1 &&
                32 == paramKey.TriggerCondition2);
        }



        #region 函数  事件
        /// <summary>
        /// 常用按键改变触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioBtn_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton btn = sender as RadioButton;
            if (btn != null)
            {
                DKSPresetsParam key = btn.DataContext as DKSPresetsParam;
                if (key != null)
                {
                    // The fields are set on the object returned by ObjectOperator.Clone, not on
                    // _hyKeyTravelParam.HyKeyTravelParam itself, and that object is what the
                    // parent receives.
                    HyKeyParam hyParam = ObjectOperator.Clone<HyKeyParam>(_hyKeyTravelParam.HyKeyTravelParam);
                    hyParam.DKS_Key1 = key.Key1;
                    hyParam.DKS_Key2 = key.Key2;
                    hyParam.Sensitivity_DKS = key.TriggerTravel;
                    // This is the same pair that CompareDksParam checks, so the chosen preset
                    // shows as checked when the page is built again from these values.
                    hyParam.TriggerCondition1 = 31;
                    hyParam.TriggerCondition2 = 32;

                    _pageAdvance.SetDksPresetsParam(hyParam);
                }
            }
        }

        /// <summary>
        /// Recolours for Global.theme.Mode, and any mode other than Dark is treated as light.
        /// Preset buttons are themed through the DKSPresetsParam in their DataContext; key
        /// checkboxes get fixed background and border brushes.
        /// </summary>
        private void ThemeChanged()
        {
            //主题切换
            if (Global.theme.Mode == ThemeColorIndex.Dark)
            {
                foreach (RadioButton btn in wpPresetsDks.Children)
                {
                    if (btn != null)
                    {

                        DKSPresetsParam param = btn.DataContext as DKSPresetsParam;
                        if (param != null)
                        {
                            param.SetTheme(ThemeColorIndex.Dark);
                        }
                    }
                }

                // New border brushes here also replace any drag highlight left on a key.
                foreach (CheckBox btn in wpBasicCharacter.Children)
                {
                    if (btn != null)
                    {
                        btn.Background = new SolidColorBrush(Color.FromRgb(0x25, 0x25, 0x25));
                        btn.BorderBrush = new SolidColorBrush(Color.FromRgb(0xB0, 0xB0, 0xB0));
                    }
                }

                foreach (CheckBox btn in wpExtendCharacter.Children)
                {
                    if (btn != null)
                    {
                        btn.Background = new SolidColorBrush(Color.FromRgb(0x25, 0x25, 0x25));
                        btn.BorderBrush = new SolidColorBrush(Color.FromRgb(0xB0, 0xB0, 0xB0));
                    }
                }

                foreach (CheckBox btn in wpSpecialCharacter.Children)
                {
                    if (btn != null)
                    {
                        btn.Background = new SolidColorBrush(Color.FromRgb(0x25, 0x25, 0x25));
                        btn.BorderBrush = new SolidColorBrush(Color.FromRgb(0xB0, 0xB0, 0xB0));
                    }
                }
            }
            else
            {
                foreach (RadioButton btn in wpPresetsDks.Children)
                {
                    if (btn != null)
                    {

                        DKSPresetsParam param = btn.DataContext as DKSPresetsParam;
                        if (param != null)
                        {
                            param.SetTheme(ThemeColorIndex.Light);
                        }
                    }
                }

                foreach (CheckBox btn in wpBasicCharacter.Children)
                {
                    if (btn != null)
                    {
                        btn.Background = new SolidColorBrush(Color.FromRgb(0xD0, 0xD0, 0xD0));
                        btn.BorderBrush = new SolidColorBrush(Color.FromRgb(0x2B, 0x2B, 0x2B));
                    }
                }

                foreach (CheckBox btn in wpExtendCharacter.Children)
                {
                    if (btn != null)
                    {
                        btn.Background = new SolidColorBrush(Color.FromRgb(0xD0, 0xD0, 0xD0));
                        btn.BorderBrush = new SolidColorBrush(Color.FromRgb(0x2B, 0x2B, 0x2B));
                    }
                }

                foreach (CheckBox btn in wpSpecialCharacter.Children)
                {
                    if (btn != null)
                    {
                        btn.Background = new SolidColorBrush(Color.FromRgb(0xD0, 0xD0, 0xD0));
                        btn.BorderBrush = new SolidColorBrush(Color.FromRgb(0x2B, 0x2B, 0x2B));
                    }
                }
            }
        }

        #region 拖动

        /// <summary>
        /// 获取页面中拖拽的图片
        /// </summary>
        /// <returns></returns>
        private DragAdorner GetCurrentDragAdorner()
        {
            // Takes the first adorner on the parent's layer as the drag image. It returns null
            // when there is no layer or when GetAdorners returns null, which WPF does when nothing
            // is adorned.
            DragAdorner dragAdorner = null;

            AdornerLayer layer = AdornerLayer.GetAdornerLayer(_pageAdvance);
            if (layer != null)
            {
                Adorner[] adorners = layer.GetAdorners(_pageAdvance);
                if (adorners != null)
                {
                    foreach (Adorner adorner in adorners)
                    {
                        dragAdorner = (DragAdorner)adorner;
                        break;
                    }
                }
            }

            return dragAdorner;
        }

        private void UpdateDragAdornerLocation(DragAdorner da, CheckBox btn)
        {
            // Centres the image on the pointer: with the pointer at (200, 150) over a 44 by 44
            // button, the offsets are (178, 128).
            Point offset = MouseUtilities.GetMousePosition(_pageAdvance);
            double x = offset.X - btn.RenderSize.Width / 2;
            double y = offset.Y - btn.RenderSize.Height / 2;
            da.SetOffsets(x, y);
        }

        /// <summary>
        /// 窗体中鼠标的移动事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _pageAdvance_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (sender is PageKeyBindingHy p)
            {
                // Does nothing unless a drag image exists, so ordinary mouse moves over the parent
                // are not affected.
                DragAdorner isDragging = GetCurrentDragAdorner();
                if (isDragging != null)
                {
                     UpdateDragAdornerLocation(isDragging, (CheckBox)isDragging.BrushEelement);
                }
            }
        }

        //窗体中鼠标左键是否释放事件
        private void _pageAdvance_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is PageKeyBindingHy p)
            {
                // Ends a drag on release anywhere over the parent. For each adorner it restores
                // the key's theme border, removes the image, turns hit-testing back on, clears
                // 0x04 and resets the cursor. Bit 0x01 is left for the next move over a key to
                // update.
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(_pageAdvance);
                if (layer != null)
                {
                    Adorner[] adorners = layer.GetAdorners(_pageAdvance);
                    if (adorners != null)
                    {
                        foreach (Adorner adorner in adorners)
                        {
                            DragAdorner adr = (DragAdorner)adorner;
                            if (adr != null)
                            {
                                CheckBox btn = adr.BrushEelement as CheckBox;
                                if (btn != null)
                                {
                                    if (Global.theme.Mode == ThemeColorIndex.Dark)
                                    {
                                        btn.BorderBrush = new SolidColorBrush(Color.FromRgb(0xB0, 0xB0, 0xB0));
                                    }
                                    else
                                    {
                                        btn.BorderBrush = new SolidColorBrush(Color.FromRgb(0x2B, 0x2B, 0x2B));
                                    }

                                    layer.Remove(adr);
                                    btn.IsHitTestVisible = true;
                                    _mouseLeftState &= ~0x04;
                                    _pageAdvance.Cursor = Cursors.Arrow;   //没有拖动的时候退出焦点  改成用鼠标全局的上层来控制
                                }
                            }
                        }
                    }
                }
            }
        }

        private void Btn_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Bit 0x01 follows the live left-button state on every move over a key.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                _mouseLeftState |= 0x01;
            }
            else
            {
                _mouseLeftState &= ~0x01;
            }

            // Worked trace: entering a key with the button up gives 0x0A; pressing and moving
            // gives 0x0B and starts the drag; setting 0x04 then makes it 0x0F, so later moves skip
            // this block. A press that began outside and then entered the key has 0x08 cleared by
            // Btn_MouseEnter, so it never reaches 11.
            if ((_mouseLeftState & 15) == 11)
            {
                CheckBox btn = (CheckBox)sender;
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(_pageAdvance);

                if (layer != null)
                {
                    Adorner[] adorners = layer.GetAdorners(_pageAdvance);
                    // If an image already exists it is only moved. Otherwise the key gets a
                    // highlight border, a new adorner at opacity 0.7 is placed, and the parent
                    // receives the key's CharacterKey.
                    if (adorners != null)
                    {
                        foreach (Adorner adorner in adorners)
                        {
                            UpdateDragAdornerLocation(adorner as DragAdorner, btn);
                        }
                    }
                    else
                    {
                        if (Global.theme.Mode == ThemeColorIndex.Dark)
                        {
                            btn.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                        }
                        else
                        {
                            btn.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                        }

                        DragAdorner da = new DragAdorner(_pageAdvance, btn.RenderSize, btn, 0.7);
                        UpdateDragAdornerLocation(da, btn);
                        layer.Add(da);

                        _pageAdvance.ButtonSelected_Event(btn.DataContext);
                    }
                }

                _mouseLeftState |= 4;
                // The dragged key stops taking hits until release, and the parent's cursor is
                // hidden so only the image marks the pointer.
                btn.IsHitTestVisible = false;
                _pageAdvance.Cursor = Cursors.None;   //没有拖动的时候退出焦点  改成用鼠标全局的上层来控制
            }
        }

        #endregion

        private void Btn_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving a key clears the over-key bit. If the button is not held, the armed bit 0x08
            // is also cleared and the cursor reset, so a new drag needs a fresh entry with the
            // button up; if the button is held, 0x08 is kept.
            _mouseLeftState &= ~0x02;

            if ((_mouseLeftState & 1) == 0)
            {
                _pageAdvance.Cursor = Cursors.Arrow;   //没有拖动的时候退出焦点  改成用鼠标全局的上层来控制
                _mouseLeftState &= ~0x08;
            }
        }

        private void Btn_MouseEnter(object sender, MouseEventArgs e)
        {
            _mouseLeftState |= 0x02;

            // The value 13 means button held, drag in progress and armed, all at once.
            if ((_mouseLeftState & 13) != 13)
            {
                // Entering with the button up arms a drag and shows the hand cursor; entering with
                // the button already held disarms it.
                if (e.LeftButton == MouseButtonState.Released)
                {
                    _mouseLeftState |= 8;
                    _pageAdvance.Cursor = Cursors.Hand;
                }
                else
                {
                    _mouseLeftState &= ~0x8;
                }
            }
            else
            {
                // During a drag the parent's cursor stays hidden and this page's own cursor
                // setting is cleared.
                _pageAdvance.Cursor = Cursors.None;
                this.Cursor = null;
            }
        }

        private void Expander_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The expander toggles only when the pointer is not over a key button, so clicks on
            // keys inside a group do not fold it.
            if ((_mouseLeftState & 2) == 0)
            {
                ((Expander)sender).IsExpanded = !((Expander)sender).IsExpanded;
            }
        }

        #endregion
    }
}
