/*
 * Shows a mouse picture with one checkbox per device button: a normal-layer canvas, an Fn-layer
 * canvas and four direction grids for gestures. The constructor sets the pictures and calls
 * InitButtonInfo, which turns the device's key-button lists into ButtonLabelParam objects, builds
 * a checkbox for each one and colors them through ThemeChanged. After that, RefreshLabel,
 * FunctionChanged and SetKeyButtonState change those same label objects and checkboxes, matched by
 * list index, by KeyId (stored in each checkbox's Tag) or by param.ID. CheckMouseLeftButton runs
 * after each theme or function change and disables the left-click mapping when only one button has
 * it. Clicks and hover are passed to the base page's events.
 */
using LangLibrary;
using BelteTor;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace CaldeLor.Pages.Mouse
{
    /// <summary>
    /// PageMouse.xaml 的交互逻辑
    /// </summary>
    
    public partial class PageMouse: PageProduct
    {
        /// <summary>
        /// Label objects for the normal layer, at the same index as their entry in listButtonData.
        /// Each checkbox holds its label as DataContext, and the page changes text, colors and
        /// enabled state by editing these objects.
        /// </summary>
        private List<ButtonLabelParam> btnLabelParams = new List<ButtonLabelParam>();
        private List<ButtonLabelParam> fnBtnLabelParams = new List<ButtonLabelParam>();
        /// <summary>
        /// A new list holding the same element objects as the device's obscKeyButtons, so setting
        /// IsEnabled on an element here also changes the device's entry.
        /// </summary>
        private List<KeyButtonParamBase> listButtonData = new List<KeyButtonParamBase>();
        private List<KeyButtonParamBase> listFnButtonData = new List<KeyButtonParamBase>();
        /// <summary>
        /// The gesture checkboxes (KeyId 16 to 19), kept here because they sit in four separate
        /// grids rather than a canvas, so SetKeyButtonState could not reach them by walking one
        /// container.
        /// </summary>
        private List<CheckBox> listGestureCheckbox = new List<CheckBox>();
        /// <summary>
        /// Builds only the XAML: no device is bound, the lists stay empty and no lifecycle handlers
        /// are attached.
        /// </summary>
        public PageMouse()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Order matters: InitButtonInfo needs the XAML elements created first, and it ends by
        /// calling ThemeChanged, so the checkboxes are colored before the page is shown.
        /// </summary>
        public PageMouse(DeviceBase mouse)
        {
            InitializeComponent();
            InitPage(mouse);
            InitButtonInfo(mouse);
            Loaded += new RoutedEventHandler(PageMouse_Loaded);
            Unloaded += new RoutedEventHandler(PageMouse_Unloaded);
        }

        /// <summary>
        /// Loaded can fire more than once, so the global handlers are added here and removed in
        /// Unloaded, keeping subscriptions paired.
        /// </summary>
        private void PageMouse_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageChanged();
            Global.LanguageChanged += new Global.LanguageSelectChangedEvent(LanguageChanged);
            Global.ThemeChanged += new Global.ThemeChangedEvent(ThemeChanged);
        }

        /// <summary>
        /// Removing a newly built delegate works because delegates compare equal when target and
        /// method match, so this detaches the handlers added in PageMouse_Loaded.
        /// </summary>
        void PageMouse_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= new Global.LanguageSelectChangedEvent(LanguageChanged);
            Global.ThemeChanged -= new Global.ThemeChangedEvent(ThemeChanged);
        }

        private void LanguageChanged()
        {
        }

        /// <summary>
        /// Resets the default colors of every label in both layers for the current theme. Labels
        /// marked IsCustom keep the text color "#FBC931" in both themes. This also clears any
        /// highlight set by SetKeyButtonState, so the selection must be applied again afterwards.
        /// </summary>
        private void ThemeChanged()
        {
            if (btnLabelParams != null)
            {
                foreach (ButtonLabelParam val in btnLabelParams)
                {
                    if (Global.theme.Mode == THEME.DARK)
                    {
                        val.FontColor = val.IsCustom ? "#FBC931" : "#FFFFFF"; 
                        val.LineColor = "#848484";
                        val.PointColor = "#FFFFFF";
                        val.ToolTipForground = "#FFFFFF";
                        val.ToolTipBackground = "#313131";
                    }
                    else
                    {
                        val.FontColor = val.IsCustom ? "#FBC931" : "#000000";
                        val.LineColor = "#808080";
                        val.PointColor = "#C0C0C0";
                        val.ToolTipForground = "#000000";
                        val.ToolTipBackground = "#F0F0F0";
                    }
                }
            }
            // The Fn layer gets the same plain palette here, while SetKeyButtonState gives
            // unselected Fn labels tinted line and point colors.
            if (fnBtnLabelParams != null)
            {
                foreach (ButtonLabelParam val in fnBtnLabelParams)
                {
                    if (Global.theme.Mode == THEME.DARK)
                    {
                        val.FontColor = val.IsCustom ? "#FBC931" : "#FFFFFF"; 
                        val.LineColor = "#848484";
                        val.PointColor = "#FFFFFF";
                        val.ToolTipForground = "#FFFFFF";
                        val.ToolTipBackground = "#313131";
                    }
                    else
                    {
                        val.FontColor = val.IsCustom ? "#FBC931" : "#000000";
                        val.LineColor = "#808080";
                        val.PointColor = "#C0C0C0";
                        val.ToolTipForground = "#000000";
                        val.ToolTipBackground = "#F0F0F0";
                    }
                }
            }
            // Because ThemeChanged runs at the end of InitButtonInfo, this is also where the
            // left-button lock is first applied.
            CheckMouseLeftButton();
        }

        /// <summary>
        /// The same product image is used for both the button view and the gesture view.
        /// </summary>
        public void InitPage(DeviceBase mouse)
        {
            imgProduct.Source = mouse.productImage;
            imgGesture.Source = mouse.productImage;
        }

        /// <summary>
        /// Updates labels without rebuilding the checkboxes. It converts the device's current
        /// button lists into new label objects, then copies only Content, IsCustom, IsEnabled and
        /// ShowUnstorability into the existing labels that have the same KeyId. Positions, sizes
        /// and colors are left as they are. Existing labels with no matching KeyId keep their old
        /// values, and if several share a KeyId, all of them are updated. A device that is not
        /// IMouse changes nothing.
        /// </summary>
        public override void RefreshLabel<T>(T device)
        {
            DeviceBase _device = device as DeviceBase;
            IMouse mouse = device as IMouse;
            if (mouse != null)
            {
                List<ButtonLabelParam> obscButtonLabels = new List<ButtonLabelParam>();
                List<ButtonLabelParam> obscFnButtonLabels = new List<ButtonLabelParam>();
                // The data lists are replaced too, so later index lookups in this page use the
                // device's current entries.
                listButtonData = new List<KeyButtonParamBase>(_device.obscKeyButtons);
                listFnButtonData = new List<KeyButtonParamBase>(_device.obscFnKeyButtons);
                obscButtonLabels = mouse.ButtonParamToButtonLabelParam(listButtonData);
                obscFnButtonLabels = mouse.ButtonParamToButtonLabelParam(listFnButtonData);
                foreach (ButtonLabelParam obscButtonParam in obscButtonLabels)
                {
                    foreach (ButtonLabelParam _label in btnLabelParams)
                    {
                        if (obscButtonParam.KeyId == _label.KeyId)
                        {
                            _label.Content = obscButtonParam.Content;
                            _label.IsCustom = obscButtonParam.IsCustom;
                            _label.IsEnabled = obscButtonParam.IsEnabled;
                            _label.ShowUnstorability = obscButtonParam.ShowUnstorability;
                        }
                    }
                }
                foreach (ButtonLabelParam obscButtonParam in obscFnButtonLabels)
                {
                    foreach (ButtonLabelParam _label in fnBtnLabelParams)
                    {
                        if (obscButtonParam.KeyId == _label.KeyId)
                        {
                            _label.Content = obscButtonParam.Content;
                            _label.IsCustom = obscButtonParam.IsCustom;
                            _label.IsEnabled = obscButtonParam.IsEnabled;
                            _label.ShowUnstorability = obscButtonParam.ShowUnstorability;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds every checkbox from the device. If the device is not IMouse, the lists keep
        /// their previous contents, but the containers are still cleared and rebuilt from those
        /// lists.
        /// </summary>
        public override void InitButtonInfo<T>(T device)
        {
            DeviceBase _device = device as DeviceBase;
            IMouse mouse = device as IMouse;
            if (mouse != null)
            {
                listButtonData = new List<KeyButtonParamBase>(_device.obscKeyButtons);
                listFnButtonData = new List<KeyButtonParamBase>(_device.obscFnKeyButtons);
                btnLabelParams = mouse.ButtonParamToButtonLabelParam(listButtonData);
                fnBtnLabelParams = mouse.ButtonParamToButtonLabelParam(listFnButtonData);
            }
            // Every container and the gesture list are emptied first, so calling this again does
            // not create duplicate checkboxes.
            cvButtons.Children.Clear();
            gdGestureLeft.Children.Clear();
            gdGestureUp.Children.Clear();
            gdGestureRight.Children.Clear();
            gdGestureDown.Children.Clear();
            listGestureCheckbox.Clear();
            int btnLabelCount = btnLabelParams.Count;
            for (int i = 0; i < btnLabelCount; i++)
            {
                // Labels with KeyId 16 to 19 become gesture checkboxes with a fixed 200×50 size,
                // each placed in the grid its style names. For example, KeyId 18 gets
                // GestureUpLableStyle and goes into gdGestureUp.
                if ((btnLabelParams[i].KeyId >= 16) && (btnLabelParams[i].KeyId <= 19))
                {
                    CheckBox _checkbox = new CheckBox();
                    _checkbox.DataContext = btnLabelParams[i];
                    _checkbox.Width = 200;
                    _checkbox.Height = 50;
                    _checkbox.HorizontalContentAlignment = btnLabelParams[i].TextAlign;
                    // Tag holds the KeyId from the data entry at the same index as the label,
                    // which is the label list's source. SetKeyButtonState compares this Tag with
                    // the id it is given.
                    _checkbox.Tag = listButtonData[i].KeyId;
                    _checkbox.IsEnabled = btnLabelParams[i].IsEnabled;
                    _checkbox.Click += Btn_Click;
                    _checkbox.MouseEnter += new MouseEventHandler(Chkb_MouseEnter);
                    _checkbox.MouseLeave += new MouseEventHandler(Chkb_MouseLeave);
                    if (btnLabelParams[i].KeyId == 16)
                    {
                        _checkbox.Style = FindResource("GestureLeftLableStyle") as System.Windows.Style;
                        gdGestureLeft.Children.Add(_checkbox);
                    }
                    else if (btnLabelParams[i].KeyId == 17)
                    {
                        _checkbox.Style = FindResource("GestureRightLableStyle") as System.Windows.Style;
                        gdGestureRight.Children.Add(_checkbox);
                    }
                    else if (btnLabelParams[i].KeyId == 18)
                    {
                        _checkbox.Style = FindResource("GestureUpLableStyle") as System.Windows.Style;
                        gdGestureUp.Children.Add(_checkbox);
                    }
                    else if (btnLabelParams[i].KeyId == 19)
                    {
                        _checkbox.Style = FindResource("GestureDownLableStyle") as System.Windows.Style;
                        gdGestureDown.Children.Add(_checkbox);
                    }
                    listGestureCheckbox.Add(_checkbox);
                }
                else
                {
                    // All other buttons are placed on cvButtons at the Left and Top coordinates
                    // their label gives.
                    CheckBox _checkbox = new CheckBox();
                    Style sty = FindResource("ButtonLableStyle") as Style;
                    _checkbox.Style = sty;
                    _checkbox.DataContext = btnLabelParams[i];
                    _checkbox.Width = btnLabelParams[i].Width;
                    _checkbox.Height = btnLabelParams[i].Height;
                    _checkbox.HorizontalContentAlignment = btnLabelParams[i].TextAlign;
                    _checkbox.Tag = listButtonData[i].KeyId;
                    _checkbox.IsEnabled = btnLabelParams[i].IsEnabled;
                    // A label with empty content is hidden but still added, so it keeps its place
                    // in the canvas child order that CheckMouseLeftButton walks.
                    if ("" == btnLabelParams[i].Content)
                    {
                        _checkbox.Visibility = Visibility.Hidden;
                    }
                    // This changes the device's own entry at index i, not this checkbox, whose
                    // IsEnabled was already taken from the label above.
                    if (btnLabelParams[i].KeyId == 32)
                    {
                        _device.obscKeyButtons[i].IsEnabled = false;
                    }
                    _checkbox.Click += Btn_Click;
                    _checkbox.MouseEnter += new MouseEventHandler(Chkb_MouseEnter);
                    _checkbox.MouseLeave += new MouseEventHandler(Chkb_MouseLeave);
                    Canvas.SetLeft(_checkbox, btnLabelParams[i].Left);
                    Canvas.SetTop(_checkbox, btnLabelParams[i].Top);
                    cvButtons.Children.Add(_checkbox);
                }
            }
            // The Fn canvas skips KeyIds 16 to 19, so gestures exist only on the normal layer. The
            // index i still advances over skipped entries, so the Tag and the label stay matched.
            cvFnButtons.Children.Clear();
            btnLabelCount = fnBtnLabelParams.Count;
            for (int i = 0; i < btnLabelCount; i++)
            {
                if (((fnBtnLabelParams[i].KeyId < 16) || (fnBtnLabelParams[i].KeyId > 19)))
                {
                    CheckBox _checkbox = new CheckBox();
                    Style sty = FindResource("FnButtonLableStyle") as Style;
                    _checkbox.Style = sty;
                    _checkbox.DataContext = fnBtnLabelParams[i];
                    _checkbox.Width = fnBtnLabelParams[i].Width;
                    _checkbox.Height = fnBtnLabelParams[i].Height;
                    _checkbox.HorizontalContentAlignment = fnBtnLabelParams[i].TextAlign;
                    _checkbox.Tag = listFnButtonData[i].KeyId;
                    _checkbox.IsEnabled = fnBtnLabelParams[i].IsEnabled;
                    if ("" == fnBtnLabelParams[i].Content)
                    {
                        _checkbox.Visibility = Visibility.Hidden;
                    }
                    if (fnBtnLabelParams[i].KeyId == 32)
                    {
                        _device.obscFnKeyButtons[i].IsEnabled = false;
                    }
                    _checkbox.Click += Btn_Click;
                    _checkbox.MouseEnter += new MouseEventHandler(Chkb_MouseEnter);
                    _checkbox.MouseLeave += new MouseEventHandler(Chkb_MouseLeave);
                    Canvas.SetLeft(_checkbox, fnBtnLabelParams[i].Left);
                    Canvas.SetTop(_checkbox, fnBtnLabelParams[i].Top);
                    cvFnButtons.Children.Add(_checkbox);
                }
            }
            // Applies theme colors and the left-button lock to the newly built checkboxes.
            ThemeChanged();
        }

        /// <summary>
        /// Applies a new function to one button. param.ID must be a valid index into both label
        /// lists. Gesture keys always update the normal-layer label, since the Fn layer has no
        /// gesture checkboxes. Other keys use the layer chosen by sel_fn_layer (0 selects the
        /// normal layer) and also take the new image.
        /// </summary>
        public override void FunctionChanged<T>(T t)
        {
            ButtonParam param = t as ButtonParam;
            DeviceBase cDevice = Global.currentDevice;
            ButtonLabelParam btnLabel = cDevice.sel_fn_layer == 0 ? btnLabelParams[param.ID] : fnBtnLabelParams[param.ID];
            if (param.KeyId >= 16 && param.KeyId <= 19)
            {
                btnLabel = btnLabelParams[param.ID];
            }
            else
            {
                btnLabel = cDevice.sel_fn_layer == 0 ? btnLabelParams[param.ID] : fnBtnLabelParams[param.ID];
                btnLabel.ImgNormal = param.ImgNormal;
            }

            btnLabel.Content = param.Name;
            // The unstorability icon depends on the device's check against the current profile.
            // The turbo icon is shown only for FunctionId 3, 32, 11 or 5.
            btnLabel.ShowUnstorability = cDevice.IsUnstorability(param.ToKeyButtonParam(), cDevice.CurrentProfile) ? Visibility.Visible : Visibility.Hidden;
            btnLabel.ShowTurbo = (param.FunctionId == 3 || param.FunctionId == 32 || param.FunctionId == 11 || param.FunctionId == 5)  ? Visibility.Visible : Visibility.Hidden;
            btnLabel.ToolTipUnstorability = Global.currentLang.GetString(LANG_INDEX.HelpChannelReset);
            btnLabel.ToolTipTurbo = Global.currentLang.GetString(LANG_INDEX.Turbo);
            btnLabel.IsCustom = param.IsCustom;

            // Editing the normal layer also updates the Fn-layer slot with the same ID, in both
            // the label and the device's obscFnKeyButtons. With FunctionId 10 and first parameter
            // 77, that Fn slot is disabled and shows the normal label's name and image with the
            // custom icon. With any other function, the slot is enabled again and restored from
            // the device's Fn entry.
            if (cDevice.sel_fn_layer == 0)
            {
                if (param.FunctionId == 10 && param.param[0] == 77)
                {
                    fnBtnLabelParams[param.ID].IsEnabled = false;
                    fnBtnLabelParams[param.ID].IsCustom = true;
                    fnBtnLabelParams[param.ID].Content = btnLabelParams[param.ID].Content;
                    fnBtnLabelParams[param.ID].ImgNormal = btnLabelParams[param.ID].ImgNormal;
                    fnBtnLabelParams[param.ID].ShowCustomIcon = Visibility.Visible;
                    cDevice.obscFnKeyButtons[param.ID].IsEnabled = false;
                    cDevice.obscFnKeyButtons[param.ID].Name = btnLabelParams[param.ID].Content;
                    cDevice.obscFnKeyButtons[param.ID].ImgNormal = btnLabelParams[param.ID].ImgNormal;
                }
                else
                {
                    cDevice.obscFnKeyButtons[param.ID].IsEnabled = true;
                    cDevice.obscFnKeyButtons[param.ID].FunctionId = cDevice.obscFnKeyButtons[param.ID].FunctionId;
                    fnBtnLabelParams[param.ID].IsEnabled = true;
                    fnBtnLabelParams[param.ID].ImgNormal = cDevice.obscFnKeyButtons[param.ID].ImgNormal;
                    fnBtnLabelParams[param.ID].Content = cDevice.obscFnKeyButtons[param.ID].Name;
                    fnBtnLabelParams[param.ID].ShowCustomIcon = cDevice.obscFnKeyButtons[param.ID].IsCustom ? Visibility.Visible : Visibility.Hidden;
                    fnBtnLabelParams[param.ID].IsCustom = cDevice.obscFnKeyButtons[param.ID].IsCustom;
                }
            }
            // The new function may have added or removed a left-click mapping, so the lock is
            // checked again.
            CheckMouseLeftButton();
        }

        /// <summary>
        /// Looks only at the normal layer and collects entries with FunctionId 1 and first
        /// parameter 1. When exactly one such entry exists, it is disabled in the data, in the
        /// canvas child at its ID and in its label. With zero, two or more, every canvas checkbox's
        /// entry and label are enabled. For example, if buttons 0 and 2 both have the left click,
        /// all stay enabled; once button 2 is reassigned, button 0 is disabled.
        /// </summary>
        private void CheckMouseLeftButton()
        {
            List<ButtonParam> obscLeftButtons = new List<ButtonParam>();
            foreach (ButtonParam param in listButtonData)
            {
                if (param.FunctionId == 1 && param.param[0] == 1)//鼠标左键
                {
                    obscLeftButtons.Add(param);
                }
            }
            if (obscLeftButtons.Count == 1)//只有一个鼠标左键
            {
                // The ID is used directly as an index into the data list, the canvas children and
                // the labels.
                listButtonData[obscLeftButtons[0].ID].IsEnabled = false;
                cvButtons.Children[obscLeftButtons[0].ID].IsEnabled = false;
                btnLabelParams[obscLeftButtons[0].ID].IsEnabled = false;
            }
            else
            {
                int id = 0;
                // id counts canvas checkboxes in child order and is used as the index into
                // listButtonData and btnLabelParams.
                foreach (CheckBox chk in this.cvButtons.Children)
                {
                    if (chk != null)
                    {
                        ButtonParam bp = listButtonData[id] as ButtonParam;
                        if (bp != null)
                        {
                            bp.IsEnabled = true;
                            // A checked checkbox is the current selection, which SetKeyButtonState
                            // disabled, so it stays disabled while its data and label are enabled
                            // again.
                            if (chk.IsChecked == false)
                            {
                                chk.IsEnabled = true;
                            }
                            btnLabelParams[id].IsEnabled = true;
                        }
                        id++;
                    }
                }
            }
        }

        /// <summary>
        /// Switches the visible layer, then selects the button whose KeyId is 0.
        /// </summary>
        public override void FnModeChanged(PAGE_MODE mode)
        {
            SetUI(mode);
            SetKeyButtonState(0);
        }
        
        /// <summary>
        /// Gesture mode hides the function panel and shows the gesture grids together with the Fn
        /// canvas. An unlisted mode leaves visibility unchanged.
        /// </summary>
        private void SetUI(PAGE_MODE mode)
        {
            switch (mode)
            {
                case PAGE_MODE.Normal:
                    gdFunction.Visibility = Visibility.Visible;
                    this.cvButtons.Visibility = Visibility.Visible;
                    this.cvFnButtons.Visibility = Visibility.Hidden;
                    this.gdGesture.Visibility = Visibility.Hidden;
                    break;
                case PAGE_MODE.Fn:
                    gdFunction.Visibility = Visibility.Visible;
                    this.cvButtons.Visibility = Visibility.Hidden;
                    this.cvFnButtons.Visibility = Visibility.Visible;
                    this.gdGesture.Visibility = Visibility.Hidden;
                    break;
                case PAGE_MODE.Gesture:
                    gdFunction.Visibility = Visibility.Hidden;
                    this.cvButtons.Visibility = Visibility.Hidden;
                    this.cvFnButtons.Visibility = Visibility.Visible;
                    this.gdGesture.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Passes the click to the base page's handler. The sender is the checkbox, and its Tag
        /// carries the KeyId.
        /// </summary>
        void Btn_Click(object sender, RoutedEventArgs e)
        {
            if (keyButtonClick != null)
            {
                keyButtonClick(sender, e);
            }
        }

        private void Chkb_MouseEnter(object sender, MouseEventArgs e)
        {
            if (ButtonMouseEnter != null)
            {
                ButtonMouseEnter(sender, e);
            }
        }

        private void Chkb_MouseLeave(object sender, MouseEventArgs e)
        {
            if (ButtonMouseLeave != null)
            {
                ButtonMouseLeave(sender, e);
            }
        }

        /// <summary>
        /// Marks the control whose Tag equals id as selected, first among the gesture checkboxes
        /// and then on the canvas of the current layer. The selected control is checked, disabled
        /// so it cannot be clicked again, and given the highlight color. Every other control is
        /// unchecked, takes its enabled state from its label and gets its default colors back. If
        /// no Tag matches, every control ends up unselected. If several Tags match, each of them is
        /// selected.
        /// </summary>
        public override void SetKeyButtonState(int id)
        {
            DeviceBase device = Global.currentDevice;
            foreach (CheckBox chk in listGestureCheckbox)
            {
                ButtonLabelParam btnLabel = chk.DataContext as ButtonLabelParam;
                if ((int)chk.Tag == id)
                {
                    chk.IsChecked = true;
                    chk.IsEnabled = false;
                    if (Global.theme.Mode == THEME.DARK)
                    {
                        btnLabel.FontColor = "#FBC931";
                    }
                    else
                    {
                        btnLabel.FontColor = "#FBC931";
                    }
                    // Both theme branches set the same highlight, so only the gesture image
                    // depends on the theme mode here.
                    btnLabel.SetGestureImage((BUTTON_ID)id, Global.theme.Mode);
                }
                else
                {
                    chk.IsChecked = false;
                    chk.IsEnabled = btnLabel.IsEnabled;
                    if (Global.theme.Mode == THEME.DARK)
                    {
                        btnLabel.FontColor = btnLabel.IsCustom ? "#FBC931" : "#FFFFFF";
                    }
                    else
                    {
                        btnLabel.FontColor = btnLabel.IsCustom ? "#FBC931" : "#000000";
                    }
                    btnLabel.SetGestureImage((BUTTON_ID)(int)chk.Tag, Global.theme.Mode);
                }
            }
            // sel_fn_layer 0 selects the normal canvas. Any other value selects the Fn canvas,
            // whose unselected labels get tinted line and point colors instead of grey.
            object btnControl = (device.sel_fn_layer == 0) ? (object)cvButtons : cvFnButtons;
            foreach (var btn in ((Canvas)btnControl).Children)
            {
                CheckBox chk = btn as CheckBox;
                if (chk != null)
                {
                    ButtonLabelParam btnLabel = chk.DataContext as ButtonLabelParam;
                    if ((int)chk.Tag == id)
                    {
                        chk.IsChecked = true;
                        chk.IsEnabled = false;
                        if (Global.theme.Mode == THEME.DARK)
                        {
                            btnLabel.FontColor = "#FBC931";
                            btnLabel.LineColor = "#FBC931";
                            btnLabel.PointColor = "#FBC931";
                        }
                        else
                        {
                            btnLabel.FontColor = "#FBC931";
                            btnLabel.LineColor = "#FBC931";
                            btnLabel.PointColor = "#FBC931";
                        }
                    }
                    else
                    {
                        chk.IsChecked = false;
                        chk.IsEnabled = btnLabel.IsEnabled;
                        if (Global.theme.Mode == THEME.DARK)
                        {
                            btnLabel.FontColor = btnLabel.IsCustom ? "#FBC931" : "#FFFFFF";
                            btnLabel.LineColor = device.sel_fn_layer == 0 ? "#848484" : "#60FBC931";
                            btnLabel.PointColor = device.sel_fn_layer == 0 ? "#FFFFFF" : "#A0FBC931";
                        }
                        else
                        {
                            btnLabel.FontColor = btnLabel.IsCustom ? "#FBC931" : "#000000";
                            btnLabel.LineColor = device.sel_fn_layer == 0 ? "#808080" : "#80FBC931";
                            btnLabel.PointColor = device.sel_fn_layer == 0 ? "#000000" : "#A0FBC931";
                        }
                    }
                }
            }
        }
    }
}
