/*
 * Builds and updates the mouse page's clickable button labels from the current device's button
 * lists. There is one canvas of labels for the normal layer and one for the Fn layer, plus four
 * grids holding the gesture-direction checkboxes. InitButtonInfo rebuilds the label parameters and
 * their CheckBoxes, with each DataContext bound to a ButtonLabelParam and each Tag holding a
 * KeyId. ThemeChanged, SetKeyButtonState and FunctionChanged then change those same parameter
 * objects, so the bound controls follow without being rebuilt. After any theme or function change,
 * CheckMouseLeftButton runs so that a lone left-click button cannot be reassigned.
 */
using BelteTor;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UiLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageMouse.xaml 的交互逻辑
    /// </summary>
    public partial class PageMouse : PageProduct
    {
        /// <summary>
        /// Holds the gesture CheckBoxes spread over the four direction grids, so SetKeyButtonState
        /// can reach them in one loop. It is cleared and refilled on every InitButtonInfo rebuild.
        /// </summary>
        List<System.Windows.Controls.CheckBox> listGestureCheckbox = new List<CheckBox>();
        public PageMouse(MainWindow mainWindow, DeviceBase device)
        {
            // InitPage reads the XAML elements and _currentDevice, so it runs after
            // InitializeComponent and InitParam. InitButtonInfo then fills the canvases, which
            // SetKeyButtonState and CheckMouseLeftButton later walk.
            InitializeComponent();

            InitParam(mainWindow, device);

            InitPage();

            this.InitButtonInfo(device);

            // The global events are subscribed on Loaded and removed on Unloaded, so an unloaded
            // page gets no updates. Each Loaded/Unloaded pair adds and removes exactly one handler
            // each.
            this.Loaded += PageMouse_Loaded;
            this.Unloaded += PageMouse_Unloaded;
        }

        private void PageMouse_Loaded(object sender, RoutedEventArgs e)
        {
            // Called once directly so the page matches the current language before any later
            // change arrives.
            LanguageChanged();

            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;
        }

        private void PageMouse_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;
        }

        private void LanguageChanged()
        {
        }

        /// <summary>
        /// Resets every label on both layers to the neutral colours of the active theme. Custom
        /// labels keep the theme colour for their font. Afterwards it re-runs the left-click check,
        /// because InitButtonInfo ends here and a rebuild would otherwise leave a single left-click
        /// button enabled.
        /// </summary>
        private void ThemeChanged()
        {
            foreach (ButtonLabelParam labelparam in _currentDevice.ListLabelParams)
            {
                if (Global.theme.Mode == ThemeColorIndex.Dark)
                {
                    // The Theme1 branch assigns the white colour to both PointColor and the
                    // tooltip foreground in one chained assignment.
                    labelparam.FontColor = labelparam.IsCustom ? Global.COLOR_THEME.ToString() : Global.COLOR_WHITE.ToString();
                    labelparam.LineColor = "#848484";
                    labelparam.PointColor = labelparam.ToolTipForground = Global.COLOR_WHITE.ToString();
                    labelparam.ToolTipBackground = "#313131";
                }
                else
                {
                    labelparam.FontColor = labelparam.IsCustom ? Global.COLOR_THEME.ToString() : Global.COLOR_BLACK.ToString();
                    labelparam.LineColor = "#808080";
                    labelparam.PointColor = "#C0C0C0";
                    labelparam.ToolTipForground = Global.COLOR_BLACK.ToString();
                    labelparam.ToolTipBackground = "#F0F0F0";
                }
            }

            // The same colour rules are applied to the Fn-layer labels, which are separate objects
            // from the normal-layer ones.
            foreach (ButtonLabelParam labelparam in _currentDevice.ListFnLabelParams)
            {
                if (Global.theme.Mode == ThemeColorIndex.Dark)
                {
                    labelparam.FontColor = labelparam.IsCustom ? Global.COLOR_THEME.ToString(): Global.COLOR_WHITE.ToString();
                    labelparam.LineColor = "#848484";
                    labelparam.PointColor = labelparam.ToolTipForground = Global.COLOR_WHITE.ToString();
                    labelparam.ToolTipBackground = "#313131";
                }
                else
                {
                    labelparam.FontColor = labelparam.IsCustom ? Global.COLOR_THEME.ToString() : Global.COLOR_BLACK.ToString();
                    labelparam.LineColor = "#808080";
                    labelparam.PointColor = "#C0C0C0";
                    labelparam.ToolTipForground = Global.COLOR_BLACK.ToString();
                    labelparam.ToolTipBackground = "#F0F0F0";
                }
            }

            CheckMouseLeftButton();
        }

        public void InitPage()
        {
            var currentThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;

            // Both the function view and the gesture view show the same product picture.
            imgProduct.Source = _currentDevice.ProductImage;
            imgGesture.Source = _currentDevice.ProductImage;
        }

        /// <summary>
        /// Updates the existing label objects in place instead of replacing them, so the CheckBoxes
        /// already bound to them refresh through their bindings. Fresh label parameters are built
        /// from the device's button lists and copied over by matching KeyId. A KeyId with no
        /// existing label is ignored, and every label sharing a KeyId gets the same values.
        /// Position, size and colours are left untouched. Nothing happens if the device is not an
        /// IMouse.
        /// </summary>
        public override void RefreshLabel<T>(T device)
        {
            var deviceBase = device as DeviceBase;
            if (deviceBase is IMouse mouse)
            {
                // Copying into a new List<KeyButtonParamBase> passes the conversion a separate
                // list of the same buttons, in the base type it takes.
                var btnlabelparams = mouse.ButtonParamToButtonLabelParam(new List<KeyButtonParamBase>(deviceBase.ObscKeyButtons));
                var fnbtnlabelparams = mouse.ButtonParamToButtonLabelParam(new List<KeyButtonParamBase>(deviceBase.ObscFnKeyButtons));

                foreach (var newbtnparam in btnlabelparams)
                {
                    foreach (ButtonLabelParam labelparam in deviceBase.ListLabelParams)
                    {
                        if (newbtnparam.KeyId == labelparam.KeyId)
                        {
                            labelparam.Content = newbtnparam.Content;
                            labelparam.IsCustom = newbtnparam.IsCustom;
                            labelparam.IsEnabled = newbtnparam.IsEnabled;
                            labelparam.ShowUnstorability = newbtnparam.ShowUnstorability;
                        }
                    }
                }

                foreach (var newbtnparam in fnbtnlabelparams)
                {
                    foreach (ButtonLabelParam labelparam in deviceBase.ListFnLabelParams)
                    {
                        if (newbtnparam.KeyId == labelparam.KeyId)
                        {
                            labelparam.Content = newbtnparam.Content;
                            labelparam.IsCustom = newbtnparam.IsCustom;
                            labelparam.IsEnabled = newbtnparam.IsEnabled;
                            labelparam.ShowUnstorability = newbtnparam.ShowUnstorability;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fully rebuilds the label parameters and all label CheckBoxes. It ends with ThemeChanged
        /// so new labels get colours and the left-click rule. Label lists are only rebuilt for
        /// IMouse devices; otherwise the canvases are rebuilt from the existing lists. deviceBase
        /// must be non-null, since the count below dereferences it.
        /// </summary>
        public override void InitButtonInfo<T>(T device)
        {
            var deviceBase = device as DeviceBase;
            if (deviceBase is IMouse mouse)
            {
                // The list is cleared before refilling so repeated calls do not append duplicate
                // labels. Index i in ListLabelParams keeps matching index i in ObscKeyButtons,
                // which later loops rely on.
                deviceBase.ListLabelParams.Clear();
                var btnlabelparams = mouse.ButtonParamToButtonLabelParam(new List<KeyButtonParamBase>(deviceBase.ObscKeyButtons));
                foreach (var btnparam in btnlabelparams)
                {
                    deviceBase.ListLabelParams.Add(btnparam);
                }

                deviceBase.ListFnLabelParams.Clear();
                var fnbtnlabelparams = mouse.ButtonParamToButtonLabelParam(new List<KeyButtonParamBase>(deviceBase.ObscFnKeyButtons));
                foreach (var fnbtnparam in fnbtnlabelparams)
                {
                    // 全局宏按键禁用
                    if (_currentDevice is IMutiAppShortCut && fnbtnparam.KeyId >= (int)ButtonIndex.MultiSwitch && fnbtnparam.KeyId <= (int)ButtonIndex.MultiSwith8)
                    {
                        fnbtnparam.IsEnabled = false;
                    }
                    deviceBase.ListFnLabelParams.Add(fnbtnparam);
                }

                // Runs after both lists are filled, so the device can check the complete set of
                // labels.
                mouse.CheckButtonLabelParams();
            }

            // The old CheckBoxes are dropped with their handlers before new ones are made, so a
            // rebuild never leaves two handlers on one label.
            cvButtons.Children.Clear();
            gdGestureLeft.Children.Clear();
            gdGestureUp.Children.Clear();
            gdGestureRight.Children.Clear();
            gdGestureDown.Children.Clear();
            listGestureCheckbox.Clear();
            int count = deviceBase.ListLabelParams.Count;
            for (int i = 0; i < count; i++)
            {
                var labelparam = deviceBase.ListLabelParams[i] as ButtonLabelParam;
                // Gesture KeyIds, between Gestures_Left and Gestures_Down inclusive, go to the
                // fixed-size gesture grids. All other KeyIds are placed on the normal-layer canvas
                // at their own coordinates.
                if (labelparam.KeyId >= (int)ButtonIndex.Gestures_Left && labelparam.KeyId <= (int)ButtonIndex.Gestures_Down)
                {
                    var chkb = new System.Windows.Controls.CheckBox();
                    chkb.DataContext = labelparam;
                    chkb.Width = 200;
                    chkb.Height = 50;
                    chkb.HorizontalContentAlignment = labelparam.TextAlign;
                    // The Tag comes from ObscKeyButtons at the same index i, so SetKeyButtonState
                    // and the click handlers identify a label by KeyId, not by position.
                    chkb.Tag = deviceBase.ObscKeyButtons[i].KeyId;
                    chkb.IsEnabled = labelparam.IsEnabled;
                    chkb.Click += Btn_Click;
                    chkb.MouseEnter += Chkb_MouseEnter;
                    chkb.MouseLeave += Chkb_MouseLeave;

                    if (labelparam.KeyId == (int)ButtonIndex.Gestures_Left)
                    {
                        chkb.Style = (Style)FindResource("GestureLeftLableStyle");
                        gdGestureLeft.Children.Add(chkb);
                    }
                    else if (labelparam.KeyId == (int)ButtonIndex.Gestures_Right)
                    {
                        chkb.Style = (Style)FindResource("GestureRightLableStyle");
                        gdGestureRight.Children.Add(chkb);
                    }
                    else if (labelparam.KeyId == (int)ButtonIndex.Gestures_Up)
                    {
                        chkb.Style = (Style)FindResource("GestureUpLableStyle");
                        gdGestureUp.Children.Add(chkb);
                    }
                    else if (labelparam.KeyId == (int)ButtonIndex.Gestures_Down)
                    {
                        chkb.Style = (Style)FindResource("GestureDownLableStyle");
                        gdGestureDown.Children.Add(chkb);
                    }

                    // A KeyId inside the gesture range that matches none of the four directions
                    // still lands in this list, but in no grid.
                    listGestureCheckbox.Add(chkb);
                }
                else
                {
                    var chkb = new System.Windows.Controls.CheckBox();
                    var style = (Style)FindResource("ButtonLableStyle");
                    chkb.Style = style;
                    chkb.DataContext = labelparam;
                    chkb.Width = labelparam.Width;
                    chkb.Height = labelparam.Height;
                    chkb.HorizontalContentAlignment = labelparam.TextAlign;
                    chkb.Tag = deviceBase.ObscKeyButtons[i].KeyId;
                    chkb.IsEnabled = labelparam.IsEnabled;
                    // A label with empty Content is hidden rather than skipped. It keeps its slot
                    // in cvButtons.Children, so child positions stay aligned with ObscKeyButtons
                    // indices for CheckMouseLeftButton.
                    chkb.Visibility = string.Empty == labelparam.Content ? Visibility.Hidden : Visibility.Visible;
                    chkb.Click += Btn_Click;
                    chkb.MouseEnter += Chkb_MouseEnter;
                    chkb.MouseLeave += Chkb_MouseLeave;

                    System.Windows.Controls.Canvas.SetLeft(chkb, labelparam.Left);
                    System.Windows.Controls.Canvas.SetTop(chkb, labelparam.Top);
                    cvButtons.Children.Add(chkb);
                }
            }

            cvFnButtons.Children.Clear();
            count = deviceBase.ListFnLabelParams.Count;
            // The Fn canvas gets a label for every non-gesture button, in ListFnLabelParams order.
            // Gesture entries are skipped, so gestures exist only on the normal layer.
            for (int i = 0; i < count; i++)
            {
                var labelparam = deviceBase.ListFnLabelParams[i] as ButtonLabelParam;

                // 其余按键在Fn层都有设置
                if (labelparam.KeyId < (int)ButtonIndex.Gestures_Left || labelparam.KeyId > (int)ButtonIndex.Gestures_Down)
                {
                    var chkb = new System.Windows.Controls.CheckBox();
                    var style = (Style)FindResource("FnButtonLableStyle");
                    chkb.Style = style;
                    chkb.DataContext = labelparam;
                    chkb.Width = labelparam.Width;
                    chkb.Height = labelparam.Height;
                    chkb.HorizontalContentAlignment = labelparam.TextAlign;
                    chkb.Tag = deviceBase.ObscFnKeyButtons[i].KeyId;
                    chkb.IsEnabled = labelparam.IsEnabled;
                    chkb.Visibility = string.Empty == labelparam.Content ? Visibility.Hidden : Visibility.Visible;
                    chkb.Click += Btn_Click;
                    chkb.MouseEnter += Chkb_MouseEnter;
                    chkb.MouseLeave += Chkb_MouseLeave;
                    System.Windows.Controls.Canvas.SetLeft(chkb, labelparam.Left);
                    System.Windows.Controls.Canvas.SetTop(chkb, labelparam.Top);
                    cvFnButtons.Children.Add(chkb);
                }
            }

            ThemeChanged();
        }

        /// <summary>
        /// A refresh is a full rebuild, so the checked state SetKeyButtonState set earlier is lost
        /// until it is called again.
        /// </summary>
        public override void RefreshButtonInfo<T>(T device)
        {
            InitButtonInfo(device);
        }

        /// <summary>
        /// Applies a newly chosen function to the button at position buttonParam.ID in the label
        /// lists of the selected layer. ID must be below the counts of both label lists and of
        /// ObscFnKeyButtons. Gesture buttons always update the normal-layer label and keep the
        /// image SetGestureImage gave them. Other buttons take the new image as well.
        /// </summary>
        public override void FunctionChanged<T>(T t)
        {
            var buttonParam = t as ButtonParam;
            // 设置按键名称,同时更改图片
            var label1 = _currentDevice.ListLabelParams[buttonParam.ID] as ButtonLabelParam;
            var label2 = _currentDevice.ListFnLabelParams[buttonParam.ID] as ButtonLabelParam;
            var currentParam = (_currentDevice.sel_fn_layer == 0) ? label1 : label2;
            if (buttonParam.KeyId >= (int)ButtonIndex.Gestures_Left && buttonParam.KeyId <= (int)ButtonIndex.Gestures_Down)
                currentParam = _currentDevice.ListLabelParams[buttonParam.ID] as ButtonLabelParam;
            else
            {
                currentParam.ImgNormal = buttonParam.ImgNormal;
            }
            currentParam.Content = buttonParam.Name;

            // Whether the function can be stored is checked against the device's current profile.
            // The marker is Visible when it cannot be stored and Hidden otherwise.
            currentParam.ShowUnstorability = _currentDevice.IsUnstorability(buttonParam.ToKeyButtonParam(), _currentDevice.CurrentProfile) ? Visibility.Visible : Visibility.Hidden;
            // The turbo marker is shown only for these four function ids and hidden for every
            // other, so switching a button away from one of them removes the marker.
            currentParam.ShowTurbo = (buttonParam.FunctionId == 3 || buttonParam.FunctionId == 32 || buttonParam.FunctionId == 11 || buttonParam.FunctionId == 5) ? Visibility.Visible : Visibility.Hidden;
            // Tooltip texts are read at change time, so they follow the language active at that
            // moment.
            currentParam.ToolTipUnstorability = LangLibrary.Language.GetText(LangLibrary.LangKey.cs_page_Profile_notStorabileKeyFunction);
            currentParam.ToolTipTurbo = LangLibrary.Language.GetText(LangLibrary.LangKey.cs_function_Turbo);

            currentParam.IsCustom = buttonParam.IsCustom;
            // The Fn-layer label is only adjusted when the change happens on the normal layer. A
            // change on the Fn layer leaves the normal layer alone.
            if (_currentDevice.sel_fn_layer == 0)
            {
                // Data[0] is only read when FunctionId is 10, thanks to the short-circuit, so
                // other functions need no data byte here.
                if (buttonParam.FunctionId == 10 && buttonParam.Data[0] == (byte)DpiChangedValue.MM)    // DPI设置为加减时；Fn层按键设置为默认
                {
                    label2.IsEnabled = false;
                    label2.IsCustom = true;
                    label2.Content = label1.Content;
                    label2.ImgNormal = label1.ImgNormal;
                    label2.ShowCustomIcon = Visibility.Visible;
                    label2.IsEnabled = false;

                    // The Fn-layer button model is given the normal label's name and image too, so
                    // a later rebuild from ObscFnKeyButtons shows the same mirrored label.
                    _currentDevice.ObscFnKeyButtons[buttonParam.ID].Name = label1.Content;
                    _currentDevice.ObscFnKeyButtons[buttonParam.ID].ImgNormal = label1.ImgNormal;
                }
                else
                {
                    // For any other function, the Fn label is enabled again and restored from its
                    // own stored button, which undoes an earlier mirroring.
                    _currentDevice.ObscFnKeyButtons[buttonParam.ID].IsEnabled = true;
                    _currentDevice.ObscFnKeyButtons[buttonParam.ID].FunctionId = _currentDevice.ObscFnKeyButtons[buttonParam.ID].FunctionId;

                    label2.IsEnabled = true;
                    label2.ImgNormal = _currentDevice.ObscFnKeyButtons[buttonParam.ID].ImgNormal;
                    label2.Content = _currentDevice.ObscFnKeyButtons[buttonParam.ID].Name;
                    label2.ShowCustomIcon = _currentDevice.ObscFnKeyButtons[buttonParam.ID].IsCustom ? Visibility.Visible : Visibility.Hidden;
                    label2.IsCustom = _currentDevice.ObscFnKeyButtons[buttonParam.ID].IsCustom;
                }
            }

            // Runs last so the left-click rule sees the button list after this assignment.
            CheckMouseLeftButton();
        }

        /// <summary>
        /// 没有光回加速度功能时，左键鼠标键关闭（必须要插左鼠标键）
        /// </summary>
        private void CheckMouseLeftButton()
        {
            // Collects every normal-layer button whose function is Mouse with Data[0] equal to
            // Left_Button. Data[0] is only read for Mouse functions.
            var ListMouseLeftButton = new List<ButtonParam>();
            foreach (ButtonParam btnparam in _currentDevice.ObscKeyButtons)
            {
                if (btnparam.FunctionId == (byte)FunctionType.Mouse && btnparam.Data[0] == (byte)MouseType.Left_Button)
                {
                    ListMouseLeftButton.Add(btnparam);
                }
            }

            // Exactly one left-click button is disabled in the model, in its CheckBox and in its
            // label, so its assignment cannot be changed. This lookup treats the button's ID as
            // its position in cvButtons.Children and ListLabelParams. Example: buttons 0 and 1
            // both do left-click, so both stay enabled; reassign button 1 and button 0 becomes
            // disabled.
            if (ListMouseLeftButton.Count == 1)
            {
                _currentDevice.ObscKeyButtons[ListMouseLeftButton[0].ID].IsEnabled = false;
                (cvButtons.Children[ListMouseLeftButton[0].ID] as CheckBox).IsEnabled = false;
                _currentDevice.ListLabelParams[ListMouseLeftButton[0].ID].IsEnabled = false;
                return;
            }

            // With zero or several left-click buttons, each one is enabled again. The canvas
            // children are walked with a counter i paired to ObscKeyButtons[i] and
            // ListLabelParams[i], so child order must match button order.
            int i = 0;
            foreach (CheckBox chkb in cvButtons.Children)
            {
                if (chkb == null) continue;

                var btnparam = _currentDevice.ObscKeyButtons[i] as ButtonParam;
                if (btnparam != null && btnparam.FunctionId == (byte)FunctionType.Mouse
                    && btnparam.Data[0] == (byte)MouseType.Left_Button)
                {
                    btnparam.IsEnabled = true;
                    if (chkb.IsChecked == false)
                        chkb.IsEnabled = true;

                    _currentDevice.ListLabelParams[i].IsEnabled = true;
                }

                i++;
            }
        }

        /// <summary>
        /// Switching mode shows the matching view, then marks the label whose Tag is KeyId 0 as
        /// selected.
        /// </summary>
        public override void FnModeChanged(PAGE_MODE mode)
        {
            SetUI(mode);
            SetKeyButtonState(0);
        }

        /// <summary>
        /// Normal shows only the normal-layer canvas and Fn shows only the Fn canvas, both at width
        /// 450. Gesture hides the whole function grid, so neither canvas is visible, and shows the
        /// gesture grid at width 650.
        /// </summary>
        private void SetUI(PAGE_MODE mode)
        {
            switch (mode)
            {
                case PAGE_MODE.Normal:
                    gdFunction.Visibility = Visibility.Visible;
                    cvButtons.Visibility = Visibility.Visible;
                    cvFnButtons.Visibility = Visibility.Hidden;
                    gdGesture.Visibility = Visibility.Hidden;

                    gdMouse.Width = 450;
                    break;
                case PAGE_MODE.Fn:
                    gdFunction.Visibility = Visibility.Visible;
                    cvButtons.Visibility = Visibility.Hidden;
                    cvFnButtons.Visibility = Visibility.Visible;
                    gdGesture.Visibility = Visibility.Hidden;
                    gdMouse.Width = 450;
                    break;
                case PAGE_MODE.Gesture:
                    gdFunction.Visibility = Visibility.Hidden;
                    cvButtons.Visibility = Visibility.Hidden;
                    cvFnButtons.Visibility = Visibility.Visible;

                    gdGesture.Visibility = Visibility.Visible;
                    gdMouse.Width = 650;
                    break;
            }
        }

        /// <summary>
        /// Forwards a label click to the page's keyButtonClick subscribers. The sender is the
        /// CheckBox, whose Tag holds the KeyId and whose DataContext holds the label. Nothing
        /// happens when there are no subscribers.
        /// </summary>
        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            if (keyButtonClick != null)
            {
                keyButtonClick(sender, e);
            }
        }

        /// <summary>
        /// Forwards hover-in on a label to ButtonMouseEnter subscribers, with the CheckBox as
        /// sender.
        /// </summary>
        private void Chkb_MouseEnter(object sender, MouseEventArgs e)
        {
            if (ButtonMouseEnter != null)
            {
                ButtonMouseEnter(sender, e);
            }
        }

        /// <summary>
        /// Forwards hover-out on a label to ButtonMouseLeave subscribers, with the CheckBox as
        /// sender.
        /// </summary>
        private void Chkb_MouseLeave(object sender, MouseEventArgs e)
        {
            if (ButtonMouseLeave != null)
            {
                ButtonMouseLeave(sender, e);
            }
        }

        /// <summary>
        /// Marks the label whose Tag equals id as selected: it is checked and disabled so it cannot
        /// be clicked again, and drawn in the theme colour. Every other label is unchecked, gets
        /// back its own IsEnabled, and returns to theme colours. Gesture checkboxes are always
        /// processed. Of the two canvases, only the one for the selected layer is, so the other
        /// layer keeps its earlier state.
        /// </summary>
        public override void SetKeyButtonState(int id)
        {
            var device = _currentDevice;

            foreach (var chkb in listGestureCheckbox)
            {
                var param = chkb.DataContext as ButtonLabelParam;
                if ((int)chkb.Tag == id) // 按键名称
                {
                    chkb.IsChecked = true;
                    chkb.IsEnabled = false;

                    if (Global.theme.Mode == ThemeColorIndex.Dark)
                    {
                        param.FontColor = Global.COLOR_THEME.ToString();
                    }
                    else
                    {
                        param.FontColor = Global.COLOR_THEME.ToString();
                    }

                    // The selected gesture gets its direction images for the current theme, just
                    // like the unselected ones below.
                    SetGestureImage(param, (ButtonIndex)id, Global.theme.Mode);
                }
                else
                {
                    chkb.IsChecked = false;
                    chkb.IsEnabled = param.IsEnabled;

                    if (Global.theme.Mode == ThemeColorIndex.Dark)
                    {
                        param.FontColor = param.IsCustom ? Global.COLOR_THEME.ToString() : Global.COLOR_WHITE.ToString();
                    }
                    else
                    {
                        param.FontColor = param.IsCustom ? Global.COLOR_THEME.ToString() : Global.COLOR_BLACK.ToString();
                    }

                    SetGestureImage(param, (ButtonIndex)chkb.Tag, Global.theme.Mode);
                }
            }
            // Only CheckBox children are styled; any other element on the canvas is skipped by the
            // null check.
            var canvas = (device.sel_fn_layer == 0) ? cvButtons : cvFnButtons;
            foreach (UIElement item in canvas.Children)
            {
                var chkb = item as CheckBox;
                if (chkb != null)
                {
                    var param = chkb.DataContext as ButtonLabelParam;
                    if ((int)chkb.Tag == id) // 按键名称
                    {
                        chkb.IsChecked = true;
                        chkb.IsEnabled = false;

                        if (Global.theme.Mode == ThemeColorIndex.Dark)
                        {
                            param.LineColor = param.PointColor = param.FontColor = Global.COLOR_THEME.ToString();
                        }
                        else
                        {
                            param.LineColor = param.PointColor = param.FontColor = Global.COLOR_THEME.ToString();
                        }
                    }
                    else
                    {
                        chkb.IsChecked = false;
                        chkb.IsEnabled = param.IsEnabled;

                        if (Global.theme.Mode == ThemeColorIndex.Dark)
                        {
                            param.FontColor = param.IsCustom ? Global.COLOR_THEME.ToString() : Global.COLOR_WHITE.ToString();
                            if(device.sel_fn_layer == 0)
                            {
                                param.LineColor = "#848484";
                                param.PointColor = Global.COLOR_WHITE.ToString();
                            }
                            else
                            {
                                // On the Fn layer, unselected lines and points use the theme
                                // colour with an alpha byte in front, in #AARRGGBB form. Example:
                                // theme colour R=FF, G=80, B=00 gives LineColor "#60FF8000" under
                                // Theme1 and "#80FF8000" otherwise, and PointColor "#A0FF8000" in
                                // both.
                                var colorb = Global.COLOR_THEME;
                                param.LineColor = $"#60{colorb.R:X2}{colorb.G:X2}{colorb.B:X2}";
                                param.PointColor = $"#A0{colorb.R:X2}{colorb.G:X2}{colorb.B:X2}";
                            }
                        }
                        else
                        {
                            param.FontColor = param.IsCustom ? Global.COLOR_THEME.ToString() : Global.COLOR_BLACK.ToString();
                            if (device.sel_fn_layer == 0)
                            {
                                param.LineColor = "#808080";
                                param.PointColor = Global.COLOR_BLACK.ToString();
                            }
                            else
                            {
                                var colorb = Global.COLOR_THEME;
                                param.LineColor = $"#80{colorb.R:X2}{colorb.G:X2}{colorb.B:X2}";
                                param.PointColor = $"#A0{colorb.R:X2}{colorb.G:X2}{colorb.B:X2}";
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds three image paths for a gesture direction and hands them to the label. Only the
        /// normal image changes with the theme. Example: Gestures_Up under Theme1 gives
        /// "/Images/Gesture/Up_White.png", "/Images/Gesture/Up_Purple.png" and
        /// "/Images/Gesture/Up_Yellow.png". Under any other theme the first becomes "Up_Gray.png".
        /// </summary>
        public void SetGestureImage(ButtonLabelParam param, ButtonIndex id, ThemeColorIndex theme)
        {
            string name = "";
            switch (id)
            {
                case ButtonIndex.Gestures_Left:
                    name = "Left";
                    break;
                case ButtonIndex.Gestures_Right:
                    name = "Right";
                    break;
                case ButtonIndex.Gestures_Up:
                    name = "Up";
                    break;
                case ButtonIndex.Gestures_Down:
                    name = "Down";
                    break;
            }

            string var_read, var_purple, var_yellow;
            if (theme == ThemeColorIndex.Dark)
            {
                var_read = "White";
                var_purple = "Purple";
                var_yellow = "Yellow";
            }
            else
            {
                var_read = "Gray";
                var_purple = "Purple";
                var_yellow = "Yellow";
            }

            // The three paths are, in order, the normal, pressed and checked images passed to
            // SetGestureImage.
            string normalUri = string.Format("/Images/Gesture/{0}_{1}.png", name, var_read);
            string pressUri = string.Format("/Images/Gesture/{0}_{1}.png", name, var_purple);
            string checkUri = string.Format("/Images/Gesture/{0}_{1}.png", name, var_yellow);

            param.SetGestureImage(normalUri, pressUri, checkUri);
        }
    }
}
