/*
 * Provides a palette of key characters and DKS presets for a host key-binding page. Choosing a
 * preset sends a modified copy of the current key parameters to the host, and dragging a key out
 * of the palette hands its CharacterKey to the host. InitPage builds all buttons once from the
 * constructor. Loaded applies the theme and attaches to the host's preview mouse events, and
 * Unloaded detaches them. Dragging is a small state machine in _mouseLeftState, driven by the key
 * buttons' enter, leave and move events; the host's own move and button-up handlers then carry and
 * end the drag image in the host's adorner layer.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ToolLibrary;
using UiLibrary;
using BelteTor;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageCharacterOHID.xaml 的交互逻辑
    /// </summary>
    public partial class PageCharacterOHID : Page
    {
        /// <summary>
        /// The key whose settings are edited. Its BindingType decides whether the DKS presets show,
        /// and its HyKeyTravelParam is compared against each preset and cloned when one is chosen.
        /// </summary>
        protected KeyTravelLabelParam _hyKeyTravelParam = null;
        /// <summary>
        /// The host page. Its adorner layer shows the drag image, its cursor is switched during
        /// drags, and it receives chosen presets and dragged keys.
        /// </summary>
        private PageKeyBindingHyOHID _pageAdvance = null;
        
        /// <summary>
        /// Bit flags for dragging: 0x01 means the left button was seen pressed while moving over a
        /// key, 0x02 means the pointer is over a key, 0x04 means a drag is in progress, and 0x08
        /// means armed, because the pointer entered a key with the button released.
        /// </summary>
        private int _mouseLeftState = 0;


        public PageCharacterOHID(PageKeyBindingHyOHID page, KeyTravelLabelParam hyKeyTravelParam)
        {
            InitializeComponent();
            InitPage(page, hyKeyTravelParam);

            // Subscriptions are made on Loaded and dropped on Unloaded. The static
            // Global.ThemeChanged event would otherwise keep a reference to an unloaded page, and
            // a reload would add the handlers twice.
            this.Loaded += new RoutedEventHandler(PageCharacter_Loaded);
            this.Unloaded += new RoutedEventHandler(PageCharacter_Unloaded);
        }

        private void PageCharacter_Loaded(object sender, RoutedEventArgs e)
        {
            epdBasic.IsExpanded = false;
            epdExtend.IsExpanded = false;
            epdSpecial.IsExpanded = false;

            // Applied on every load, so a theme switch made while the page was unloaded is still
            // picked up.
            ThemeChanged();

            //订阅主题变更事件
            Global.ThemeChanged += new Global.ThemeChangedEvent(ThemeChanged);

            if (_pageAdvance != null)
            {
                // The handlers go on the host rather than on the keys. A dragged key has hit
                // testing turned off and the pointer leaves it, but the host keeps getting the
                // move and the release.
                _pageAdvance.PreviewMouseMove += new MouseEventHandler(_pageAdvance_PreviewMouseMove);
                _pageAdvance.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(_pageAdvance_PreviewMouseLeftButtonUp);
            }
        }

        private void PageCharacter_Unloaded(object sender, RoutedEventArgs e)
        {
            //取消订阅事件
            Global.ThemeChanged -= new Global.ThemeChangedEvent(ThemeChanged);

            if (_pageAdvance != null)
            {
                // Removing with a fresh delegate works because delegates compare equal by target
                // and method.
                _pageAdvance.PreviewMouseMove -= new MouseEventHandler(_pageAdvance_PreviewMouseMove);
                _pageAdvance.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(_pageAdvance_PreviewMouseLeftButtonUp);
            }
        }

        private void InitPage(PageKeyBindingHyOHID page, KeyTravelLabelParam hyKeyTravelParam)
        {
            _pageAdvance = page;
            _hyKeyTravelParam = hyKeyTravelParam;

            // Each 52x52 wrap cell holds a 44x44 key, which leaves 8 px of spacing between
            // neighbouring keys.
            wpBasicCharacter.ItemHeight = 52;
            wpBasicCharacter.ItemWidth = 52;
            wpExtendCharacter.ItemHeight = 52;
            wpExtendCharacter.ItemWidth = 52;
            wpSpecialCharacter.ItemHeight = 52;
            wpSpecialCharacter.ItemWidth = 52;

            if (hyKeyTravelParam.BindingType == HyKeyTravelFunctionIndex.DKS)
            {
                epdPersetsDks.Visibility = Visibility.Visible;
            }
            else
            {
                epdPersetsDks.Visibility = Visibility.Hidden;
                // Besides being hidden, the expander and its parameter border are shrunk to zero
                // so they take no layout space; Hidden alone would still reserve the space.
                epdPersetsDks.Width = epdPersetsDks.Height = 0;
                epdPersetsDks.Margin = new Thickness(0);
                bdPresetParam.Height = 0;
            }

            // A fresh DKSPresetsParam supplies the preset list. The buttons are built even when
            // the panel is hidden.
            DKSPresetsParam tempDks = new DKSPresetsParam();
            tempDks.SetTheme(ThemeColorIndex.Theme);

            foreach( DKSPresetsParam param in tempDks.DksKeysList)
            {
                DksPersetsButton btn = new DksPersetsButton();

                btn.Width = 120;
                btn.Height = 72;
                btn.FontSize = 11;
                btn.DataContext = param;
                // Explain is used as a resource key, so the text follows the resource dictionary
                // instead of being copied once.
                btn.SetResourceReference(DksPersetsButton.ExplainTextProperty, param.Explain);

                // IsChecked is set before the Checked handler is attached. Marking the preset that
                // matches the current settings therefore does not send it back to the host.
                btn.IsChecked = CompareDksParam(param, _hyKeyTravelParam.HyKeyTravelParam);

                //选中
                btn.Checked += new RoutedEventHandler(RadioBtn_Checked);

                wpPresetsDks.Children.Add(btn);
            }


            //添加基本按键
            foreach (CharacterKey key in CharacterKey.BasicCharacterKey)
            {
                CheckBox btn = new CheckBox();

                btn.Style = (Style)this.FindResource("KeyCheckboxStyle");

                btn.Width = 44;
                btn.Height = 44;
                // Tag and Content carry the key name. DataContext keeps the CharacterKey that a
                // drag hands to the host.
                btn.Tag = key.KeyName;

                // Enter, leave and preview-move together drive the drag flags in _mouseLeftState.
                btn.MouseEnter += new MouseEventHandler(Btn_MouseEnter);
                btn.MouseLeave += new MouseEventHandler(Btn_MouseLeave);
                btn.PreviewMouseMove += new MouseEventHandler(Btn_PreviewMouseMove);

                btn.Content = string.Format("{0}", key.KeyName);

                btn.DataContext = key;
                wpBasicCharacter.Children.Add(btn);
            }

            //添加拓展按键
            foreach (CharacterKey key in CharacterKey.ExtendCharacterKey)
            {
                // Built the same way as the basic keys, with the same drag handlers, into the
                // extended panel.
                CheckBox btn = new CheckBox();

                btn.Style = (Style)this.FindResource("KeyCheckboxStyle");

                btn.Width = 44;
                btn.Height = 44;
                btn.Tag = key.KeyName;
                btn.MouseEnter += new MouseEventHandler(Btn_MouseEnter);
                btn.MouseLeave += new MouseEventHandler(Btn_MouseLeave);
                btn.PreviewMouseMove += new MouseEventHandler(Btn_PreviewMouseMove);

                btn.Content = string.Format("{0}", key.KeyName);
                btn.DataContext = key;
                wpExtendCharacter.Children.Add(btn);
            }

            //添加特殊键
            foreach (CharacterKey key in CharacterKey.SpecialCharacterKey)
            {
                CheckBox btn = new CheckBox();

                btn.Style = (Style)this.FindResource("KeyCheckboxStyle");

                btn.Width = 44;
                btn.Height = 44;
                btn.Tag = key.KeyName;
                btn.MouseEnter += new MouseEventHandler(Btn_MouseEnter);
                btn.MouseLeave += new MouseEventHandler(Btn_MouseLeave);
                btn.PreviewMouseMove += new MouseEventHandler(Btn_PreviewMouseMove);

                btn.Content = string.Format("{0}", key.KeyName);
                btn.DataContext = key;
                wpSpecialCharacter.Children.Add(btn);
            }
        }

        private bool CompareDksParam(DKSPresetsParam paramDks, HyKeyParam paramKey)
        {
            // A preset counts as current only when both keys and the trigger travel match and the
            // trigger conditions are exactly 31 and 32, the values RadioBtn_Checked writes. A key
            // with any other conditions matches no preset.
            return paramDks.Key1 == paramKey.DKS_Key1
                && paramDks.Key2 == paramKey.DKS_Key2
                && paramDks.TriggerTravel == paramKey.Sensitivity_DKS
                && 31 == paramKey.TriggerCondition1
                && 32 == paramKey.TriggerCondition2;
        }

        //按键选中选中时，改变按键参数
        private void RadioBtn_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rdBtn = sender as RadioButton;

            if (rdBtn != null)
            {
                DKSPresetsParam param = rdBtn.DataContext as DKSPresetsParam;

                if (param != null)
                {
                    // Works on a clone so the key's stored parameters stay untouched until the
                    // host receives the new copy through SetDksPresetsParam.
                    HyKeyParam paramNew = ObjectOperator.Clone(_hyKeyTravelParam.HyKeyTravelParam);
                    paramNew.DKS_Key1 = param.Key1;
                    paramNew.DKS_Key2 = param.Key2;
                    paramNew.Sensitivity_DKS = param.TriggerTravel;
                    // These are the same constants that CompareDksParam requires, so a preset
                    // applied here is recognised as checked the next time the page is built.
                    paramNew.TriggerCondition1 = 31;
                    paramNew.TriggerCondition2 = 32;
                    _pageAdvance.SetDksPresetsParam(paramNew);
                }
            }
        }

        private void ThemeChanged()
        {
            // Both branches set the theme on every preset's data and repaint every key checkbox.
            // The border colour set here is the one the drag-end handler restores.
            if (Global.theme.Mode == ThemeColorIndex.Theme)
            {
                foreach (var host in wpPresetsDks.Children)
                {
                    RadioButton btn = host as RadioButton;

                    if (btn != null)
                    {
                        DKSPresetsParam param = btn.DataContext as DKSPresetsParam;

                        if (param != null)
                        {
                            param.SetTheme(ThemeColorIndex.Theme);
                        }
                    }
                }


                foreach (var host in wpBasicCharacter.Children)
                {
                    CheckBox btn = host as CheckBox;

                    if (btn != null)
                    {
                        btn.Background = new SolidColorBrush( Color.FromRgb(37,37,37));
                        btn.BorderBrush = new SolidColorBrush(Color.FromRgb(176,176,176));
                    }
                }

                foreach (var host in wpExtendCharacter.Children)
                {
                    CheckBox btn = host as CheckBox;

                    if (btn != null)
                    {
                        btn.Background = new SolidColorBrush(Color.FromRgb(37, 37, 37));
                        btn.BorderBrush = new SolidColorBrush(Color.FromRgb(176, 176, 176));
                    }
                }

                foreach (var host in wpSpecialCharacter.Children)
                {
                    CheckBox btn = host as CheckBox;

                    if (btn != null)
                    {
                        btn.Background = new SolidColorBrush( Color.FromRgb(37, 37, 37));
                        btn.BorderBrush = new SolidColorBrush(Color.FromRgb(176, 176, 176));
                    }
                }
            }
            else
            {
                foreach (var host in wpPresetsDks.Children)
                {
                    RadioButton btn = host as RadioButton;

                    if (btn != null)
                    {
                        DKSPresetsParam param = btn.DataContext as DKSPresetsParam;

                        if (param != null)
                        {
                            param.SetTheme(ThemeColorIndex.Secondary);
                        }
                    }
                }

                foreach (var host in wpBasicCharacter.Children)
                {
                    CheckBox btn = host as CheckBox;

                    if (btn != null)
                    {
                        btn.Background = new SolidColorBrush(Color.FromRgb(208, 208, 208));
                        btn.BorderBrush = new SolidColorBrush(Color.FromRgb(43, 43, 43));
                    }
                }

                foreach (var host in wpExtendCharacter.Children)
                {
                    CheckBox btn = host as CheckBox;

                    if (btn != null)
                    {
                        btn.Background = new SolidColorBrush(Color.FromRgb(208, 208, 208));
                        btn.BorderBrush = new SolidColorBrush(Color.FromRgb(43, 43, 43));
                    }
                }

                foreach (var host in wpSpecialCharacter.Children)
                {
                    CheckBox btn = host as CheckBox;

                    if (btn != null)
                    {
                        btn.Background = new SolidColorBrush(Color.FromRgb(208, 208, 208));
                        btn.BorderBrush = new SolidColorBrush(Color.FromRgb(43, 43, 43));
                    }
                }
            }
        }

        private DragAdorner GetCurrentDragAdorner()
        {
            DragAdorner da = null;
            // Returns the first adorner on the host, or null when the host has no adorner layer or
            // when GetAdorners returns null because nothing is attached.
            AdornerLayer al = AdornerLayer.GetAdornerLayer(_pageAdvance);
            if (al != null)
            {
                Adorner[] adorners = al.GetAdorners(_pageAdvance);
                if (adorners != null)
                {
                    foreach (Adorner adorner in adorners)
                    {
                        da = (DragAdorner)adorner;
                        break;
                    }
                }
            }

            return da;
        }

        private void UpdateDragAdornerLocation(DragAdorner da, CheckBox btn)
        {
            Point mousePt = MouseUtilities.GetMousePosition(_pageAdvance);

            // Centres the drag image on the pointer. For example, for a 44x44 key with the pointer
            // at (200,100) in host coordinates, the offsets are (178,78).
            double xOffset = mousePt.X - btn.RenderSize.Width / 2;
            double yOffset = mousePt.Y - btn.RenderSize.Height / 2;

            da.SetOffsets(xOffset, yOffset);
        }

        private void _pageAdvance_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Moves the drag image with the pointer across the whole host, since the dragged key
            // itself is no longer hit-tested.
            if ((sender is PageKeyBindingHyOHID))
            {
                DragAdorner da = GetCurrentDragAdorner();
                if (da != null)
                {
                    UpdateDragAdornerLocation( da, (CheckBox)da.BrushEelement);
                }
            }
        }

        private void _pageAdvance_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if ((sender is PageKeyBindingHyOHID))
            {
                // Ends the drag on a release anywhere over the host. It restores the key's normal
                // border for the current theme, removes its adorner, makes the key hit-testable
                // again, clears flag 0x04 and shows the arrow. Bit 0x01 is left for the next move
                // over a key to update.
                AdornerLayer al = AdornerLayer.GetAdornerLayer(_pageAdvance);
                if (al != null)
                {
                    Adorner[] adorners = al.GetAdorners(_pageAdvance);
                    if (adorners != null)
                    {
                        foreach (DragAdorner adorner in adorners)
                        {
                            if (adorner != null)
                            {
                                CheckBox btn = (adorner).BrushEelement as CheckBox;
                                if (btn != null)
                                {
                                    if (Global.theme.Mode == ThemeColorIndex.Theme)
                                    {
                                        btn.BorderBrush = new SolidColorBrush(Color.FromRgb(176, 176, 176));
                                    }
                                    else
                                    {
                                        btn.BorderBrush = new SolidColorBrush(Color.FromRgb(43, 43, 43));
                                    }

                                    al.Remove(adorner);
                                    btn.IsHitTestVisible = true;
                                    _mouseLeftState &= ~0x04;
                                    _pageAdvance.Cursor = Cursors.Arrow;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void Btn_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // mouse Left Pressed
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                _mouseLeftState |= 0x01;
            }
            else
            {
                _mouseLeftState &= ~0x01;
            }

            // 0x0B means pressed, over a key and armed, with no drag running. Because 0x04 is in
            // the mask, this block does not run again until the release clears it. Example:
            // entering with the button up gives 0x0A, and pressing and moving gives 0x0B, which
            // starts the drag and becomes 0x0F.
            if ((_mouseLeftState & 0x0F) == 0x0B)
            {
                CheckBox btn = (CheckBox)sender;

                AdornerLayer al = AdornerLayer.GetAdornerLayer(_pageAdvance);
                if (al != null)
                {
                    Adorner[] adorners = al.GetAdorners(_pageAdvance);
                    // If an adorner already exists, the image is only moved. Otherwise a new one
                    // is created, the key gets the highlight border, and the host is told which
                    // CharacterKey is being dragged.
                    if (adorners != null)
                    {
                        foreach (Adorner adorner in adorners)
                        {
                            UpdateDragAdornerLocation(adorner as DragAdorner, btn);
                        }
                    }
                    else
                    {
                        if (Global.theme.Mode == ThemeColorIndex.Theme)
                        {
                            btn.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                        }
                        else
                        {
                            btn.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                        }
                        DragAdorner da = new DragAdorner(_pageAdvance, btn.RenderSize, btn, 0.7);
                        UpdateDragAdornerLocation(da, btn);
                        al.Add(da);
                        _pageAdvance.ButtonSelected_Event(btn.DataContext);
                    }
                }

                _mouseLeftState |= 0x04;
                // With hit testing off, pointer events pass through the key to the host, and the
                // hidden cursor leaves only the drag image visible.
                btn.IsHitTestVisible = false;
                _pageAdvance.Cursor = Cursors.None;
            }
        }

        private void Btn_MouseLeave(object sender, MouseEventArgs e)
        {
            _mouseLeftState &= ~0x02;

            // 0x01 reflects the last move over a key. When the button was up, leaving disarms the
            // key and restores the arrow cursor; while it is down the flags are kept, so a drag
            // already under way is not broken.
            if ((_mouseLeftState & 0x01) == 0)
            {
                _pageAdvance.Cursor = Cursors.Arrow;
                _mouseLeftState &= ~0x08;
            }
        }

        private void Btn_MouseEnter(object sender, MouseEventArgs e)
        {
            _mouseLeftState |= 0x02;

            // The value 0x0D means button down, drag active and armed. In that state, returning to
            // a key during a drag keeps the cursor hidden and leaves 0x08 as it is.
            if ((_mouseLeftState & 0x0D) != 0x0D)
            {
                // Only an entry with the button released arms a drag. Entering with the button
                // held clears 0x08, so a press that began elsewhere cannot start one.
                if (e.LeftButton == MouseButtonState.Released)
                {
                    _mouseLeftState |= 0x08;
                    _pageAdvance.Cursor = Cursors.Hand;
                }
                else
                {
                    _mouseLeftState &= ~0x08;
                }
            }
            else
            {
                _pageAdvance.Cursor = Cursors.None;
                // Clearing this page's own cursor lets the host's hidden cursor apply over the
                // key.
                this.Cursor = null;
            }
        }

        private void Expander_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Toggles only when the pointer is not over a key (0x02 clear), so a press on a key
            // does not also open or close the expander.
            if ((_mouseLeftState & 0x02) == 0)
            {
                ((Expander)sender).IsExpanded = !((Expander)sender).IsExpanded;
            }
        }
    }
}
