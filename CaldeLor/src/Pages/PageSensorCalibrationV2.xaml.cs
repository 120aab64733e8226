/*
 * Shows the sensor calibration templates as a grid of tiles: five built-in ones, then any custom
 * ones, then an add tile. The user picks a template, adjusts the lift and landing distance
 * sliders, and adds, reviews, renames or deletes custom templates. Data is read and written
 * through static SensorCalibrateInterface calls on fm cast to ISensorCalibrate, while
 * CustomCaliParamArray keeps a local copy of the entries from index 5 upward, so the custom
 * template at position i has tile index i + 5. Every change of selection, name or list rebuilds
 * all tiles through CreateCalibrationButton and then scrolls with ScrollToCurrenCaliParam, and the
 * handlers for sliders, tiles, material and language are attached on Loaded and detached on
 * Unloaded.
 */
namespace CaldeLor.Pages
{
    using BelteTor;
    using static BelteTor.Win32;

    using LangLibrary;

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Animation;

    using ToolLibrary;

    using UiLibrary;

    /// <summary>
    /// PageSensorCalibrationV2.xaml 的交互逻辑
    /// </summary>
    public partial class PageSensorCalibrationV2 : CaldeLor.NavigationPage
    {
        // 当前用户选中的自定义的校准参数索引
        private int _customeSelectedId;

        /// <summary>
        /// 获取校准参数默认值
        /// </summary>
        public CalibrationParam DefaultCaliParam;

        /// <summary>
        /// 默认校准追踪表格数
        /// </summary>
        private const int _defaultCaliCount = 5;

        // 上次选择的校准追踪表格
        private int _lastSelectId;

        /// <summary>
        /// 页面ID-传感器
        /// </summary>
        public override PageIndex PageId => PageIndex.Calibration;

        /// <summary>
        /// 自定义校准参数数组
        /// </summary>
        public List<CalibrationParam> CustomCaliParamArray = new List<CalibrationParam>();

        /// <summary>
        /// 提起数据显示
        /// </summary>
        public LiftValue LiftedValue = new LiftValue();

        /// <summary>
        /// 下盖数据显示
        /// </summary>
        public LiftValue LandingValue = new LiftValue();

        /// <summary>
        /// 校准高度值
        /// [材质,校准值,档位]
        /// </summary>
        private string[,] _liftValueArray = { { "1", "1", "2" }, { "0.7", "1", "2" } };

        /// <summary>
        /// InitializeComponent must run first because InitPage sets up the named sliders and
        /// BindingItem; InitPage fills those controls before the page is loaded, so the slider
        /// handlers are not attached yet and setting slider values there writes nothing back.
        /// </summary>
        public PageSensorCalibrationV2(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            InitParam(mainWindow, device);
            InitPage();

            // Handlers are attached in Loaded rather than here, so each Loaded and Unloaded pair
            // adds and removes them once and the page stops reacting to the shared static events
            // while it is not shown.
            Loaded += PageCalibration_Loaded;
            Unloaded += PageCalibration_Unloaded;
        }

        #region 页面绑定的数据对象

        /// <summary>
        /// 获取主窗口对象
        /// </summary>
        private MainWindow _mainWindow => _mainWnd as MainWindow;

        #endregion 页面绑定的数据对象

        #region 页面加载时注册相关消息响应

        private void PageCalibration_Loaded(object sender, RoutedEventArgs e)
        {
            // PreviewMouseWheel is subscribed on the page itself, so the wheel scrolls
            // svCalibration wherever the pointer is on the page.
            PreviewMouseWheel += SvCalibration_PreviewMouseWheel;
            sliderLand.ValueChanged += SliderLand_ValueChanged;
            sliderLifted.ValueChanged += SliderLifted_ValueChanged;

            // InitPage set the slider values before these handlers existed, so the display texts
            // are filled here from the current values and material.
            SetLiftValue(sliderLifted.Value);
            SetLandingValue(sliderLand.Value);
            ShowGlassMaterialTip(_curGlassFlag);

            // RadioButtonCheckChanged switches the selected template, AddButtonClick opens the add
            // dialog for the last tile, and ButtonClick opens the context menu for a custom tile.
            ButtonStyleEventSetter.ButtonClick += btnMore_Click;
            ButtonStyleEventSetter.RadioButtonCheckChanged += RadioButton_CheckedChanged;
            ButtonStyleEventSetter.AddButtonClick += AddButton_Click;

            MainWindow.SensorMaterialChanged += GlassFlagChanged;

            Global.LanguageChanged += LanguageChanged;
            // Called once directly so the labels, column width and tiles match the current
            // language before any change event arrives.
            LanguageChanged();
            // ScrollToCurrenCaliParam needs the scroll viewer's ActualHeight, which WPF only knows
            // after layout, so the scroll done in InitPage is repeated here with the stored
            // selection.
            int selectId = (fm as ISensorCalibrate).SensorCalibritionSelectedId;
            ScrollToCurrenCaliParam(selectId);
        }

        #endregion 页面加载时注册相关消息响应

        #region 页面卸载时注销相关消息响应

        /// <summary>
        /// Mirrors every subscription made in PageCalibration_Loaded; a static event keeps a
        /// reference to this page through its delegate and would keep calling it, and a second
        /// Loaded would otherwise attach duplicate handlers.
        /// </summary>
        private void PageCalibration_Unloaded(object sender, RoutedEventArgs e)
        {
            PreviewMouseWheel -= SvCalibration_PreviewMouseWheel;
            sliderLand.ValueChanged -= SliderLand_ValueChanged;
            sliderLifted.ValueChanged -= SliderLifted_ValueChanged;

            ButtonStyleEventSetter.ButtonClick -= btnMore_Click;
            ButtonStyleEventSetter.RadioButtonCheckChanged -= RadioButton_CheckedChanged;
            ButtonStyleEventSetter.AddButtonClick -= AddButton_Click;

            MainWindow.SensorMaterialChanged -= GlassFlagChanged;

            Global.LanguageChanged -= LanguageChanged;
        }

        #endregion 页面卸载时注销相关消息响应

        #region 系统事件回调

        /// <summary>
        /// 切换校准
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioButton_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // The tile's Tag holds its index in the tile list: 0 to 4 for the built-in templates,
            // 5 upward for custom ones, and the last index for the add tile.
            if (sender is RadioButton rb)
            {
                // The add tile is the last item and is handled by AddButton_Click; e.g. with two
                // custom templates the list has eight items, so Tag 7 returns here.
                if (((int)rb.Tag) == (this.BindingItem.Items.Count - 1))
                {
                    return;
                }
                else
                {
                    // Rebuilding the tiles marks the new selection and enables the sliders only
                    // when the default template at index 0 is chosen.
                    CreateCalibrationButton((int)rb.Tag);
                    ISensorCalibrate sensorCalibrate = fm as ISensorCalibrate;
                    sensorCalibrate.SensorCalibritionSelectedId = ((int)rb.Tag);
                    if (sensorCalibrate != null)
                    {
                        // After the selection changes, the chosen template's distances are pushed
                        // into the sliders. The display texts are set explicitly because the
                        // slider handlers only update them when the slider value differs from the
                        // stored one, which is not the case here.
                        SensorCalibrateInterface.SensorCalibrationParamSelcetChange(sensorCalibrate, (int)rb.Tag);
                        CalibrationParam param = SensorCalibrateInterface.GetCurrentCalibrationParam(sensorCalibrate);
                        sliderLand.Value = param.LandingDistance;
                        SetLandingValue(sliderLand.Value);
                        sliderLifted.Value = param.LiftedDistance;
                        SetLiftValue(sliderLifted.Value);
                    }
                    else
                    {
                        sensorCalibrate = fm as ISensorCalibrate;
                        if (sensorCalibrate != null)
                        {
                            SensorCalibrateInterface.SensorCalibrationParamSelcetChange(sensorCalibrate, (int)rb.Tag);
                            CalibrationParam param = SensorCalibrateInterface.GetCurrentCalibrationParam(sensorCalibrate);
                            sliderLand.Value = param.LandingDistance;
                            SetLandingValue(sliderLand.Value);
                            sliderLifted.Value = param.LiftedDistance;
                            SetLiftValue(sliderLifted.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 添加新的校准参数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton rb)
            {
                // Only the add tile, whose Tag is the last item index, opens the dialog; any other
                // Tag returns.
                if (((int)rb.Tag) != (this.BindingItem.Items.Count - 1))
                {
                    return;
                }

                // The suggested name is the localized calibration word followed by the next
                // number, e.g. 3 when two custom templates exist; the dialog may replace it.
                string templateName = string.Format("{0} {1}", LangLibrary.Language.GetText(LangKey.Calibration), (CustomCaliParamArray.Count + 1));
                Dialogs.SensorCalibratieDlg dlg = new Dialogs.SensorCalibratieDlg(_mainWindow, fm, templateName)
                {
                    ShowInTaskbar = false,
                    Owner = _mainWindow
                };
                // Dlg_Closing reactivates the main window as the dialog closes.
                dlg.Closing += Dlg_Closing;

                // 确定按钮处理新建的新增加校准参数
                if (dlg.ShowDialog() == true)
                {
                    templateName = dlg.TemplateName;
                    // The local entry and the AddSensorCalibrationParam call below get the same
                    // name, the values 1 and 1 and the dialog's CaliData, so CustomCaliParamArray
                    // and the interface's list stay in step.
                    CalibrationParam param = new CalibrationParam(templateName, 1, 1, dlg.CaliData, false);
                    CustomCaliParamArray.Add(param);
                    // The new entry is the last custom template, so its tile index is Count + 5 -
                    // 1; e.g. after adding a third custom template it is 3 + 5 - 1 = 7.
                    int selectId = CustomCaliParamArray.Count + _defaultCaliCount - 1;
                    CreateCalibrationButton(selectId);
                    ScrollToCurrenCaliParam(selectId);

                    ISensorCalibrate sensorCalibrate = fm as ISensorCalibrate;
                    if (sensorCalibrate != null)
                    {
                        SensorCalibrateInterface.AddSensorCalibrationParam(sensorCalibrate, selectId, templateName, 1, 1, dlg.CaliData);
                    }
                    // The sliders take the new template's distances, though
                    // CreateCalibrationButton has just disabled them because the index is not 0.
                    sliderLand.Value = param.LandingDistance;
                    sliderLifted.Value = param.LiftedDistance;
                }
            }
        }

        /// <summary>
        /// 鼠标滚轮事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SvCalibration_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A positive Delta scrolls up, anything else scrolls down, and each wheel event moves
            // the viewer two lines.
            if (e.Delta > 0)
            {
                this.svCalibration.LineUp();
                this.svCalibration.LineUp();
            }
            else
            {
                this.svCalibration.LineDown();
                this.svCalibration.LineDown();
            }
            // Marking the event handled stops the ScrollViewer from also applying its own wheel
            // scrolling on top of the two lines.
            e.Handled = true;
        }

        /// <summary>
        /// 下盖调节
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SliderLand_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider value is truncated to byte before comparing, e.g. 2.6 becomes 2. The
            // stored landing distance and the display text change only when that byte differs from
            // the current template's value, so setting the slider to the value already stored
            // writes nothing.
            if (sender is Slider slider)
            {
                ISensorCalibrate sensorCalibrate = fm as ISensorCalibrate;
                CalibrationParam param = SensorCalibrateInterface.GetCurrentCalibrationParam(sensorCalibrate);
                if (param.LandingDistance != (byte)slider.Value)
                {
                    SensorCalibrateInterface.SensorCalibrationLandingDistanceChange(sensorCalibrate, (byte)slider.Value);
                    SetLandingValue(slider.Value);
                }
            }
        }

        /// <summary>
        /// 提起调节
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SliderLifted_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Follows the same compare-then-write rule as the landing slider, but for the lifted
            // distance.
            if (sender is Slider slider)
            {
                ISensorCalibrate sensorCalibrate = fm as ISensorCalibrate;
                CalibrationParam param = SensorCalibrateInterface.GetCurrentCalibrationParam(sensorCalibrate);
                if (param.LiftedDistance != (byte)slider.Value)
                {
                    SensorCalibrateInterface.SensorCalibrationLiftedDistanceChange(sensorCalibrate, (byte)slider.Value);
                    SetLiftValue(slider.Value);
                }
            }
        }

        /// <summary>
        /// Looks up the display text in _liftValueArray with the row set by the material flag and
        /// the column set by the slider value minus one; e.g. flag 1 with value 1 gives "0.7", and
        /// flag 0 with value 3 gives "2". The flag must be 0 or 1 and the value 1 to 3 to fit the 2
        /// by 3 table and the slider range set in InitPage.
        /// </summary>
        private void SetLiftValue(double value) => LiftedValue.Setting = _liftValueArray[_curGlassFlag, (int)value - 1];

        /// <summary>
        /// Uses the same table as SetLiftValue, so landing and lift settings at the same step and
        /// material show the same text.
        /// </summary>
        private void SetLandingValue(double value) => LandingValue.Setting = _liftValueArray[_curGlassFlag, (int)value - 1];

        /// <summary>
        /// 材质
        /// </summary>
        private byte _curGlassFlag => ((fm as ISensorCalibrateV2).GlassFlag);

        /// <summary>
        /// 感测材质修改
        /// </summary>
        /// <param name="glassFlag"></param>
        public void GlassFlagChanged(byte glassFlag)
        {
            // Both texts read the material from ISensorCalibrateV2.GlassFlag rather than from the
            // argument, while the tip row below uses the argument.
            SetLiftValue(sliderLifted.Value);
            SetLandingValue(sliderLand.Value);
            ShowGlassMaterialTip(glassFlag);
        }

        /// <summary>
        /// Flag 0 grows row 3 of gdMain to 45, flag 1 collapses it to 0, and any other flag leaves
        /// it as it is. The height check skips starting an animation when the row is already at its
        /// target.
        /// </summary>
        private void ShowGlassMaterialTip(byte glassFlag)
        {
            if (glassFlag == 0x00)
            {
                if (this.gdMain.RowDefinitions[3].Height != new GridLength(45))
                {
                    AnimationEffect.GridColumnHeightScale(this.gdMain.RowDefinitions[3], 45, 100, GridColumnHeightScale_Completed);
                }
            }
            else if (glassFlag == 0x01)
            {
                if (this.gdMain.RowDefinitions[3].Height != new GridLength(0))
                {
                    AnimationEffect.GridColumnHeightScale(this.gdMain.RowDefinitions[3], 0, 100, GridColumnHeightScale_Completed);
                }
            }

        }

        /// <summary>
        /// 行高动画完成处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void GridColumnHeightScale_Completed(object sender, EventArgs e)
        {
            // The handler removes itself from the finished clock group so it is not called again
            // for it. It then copies the animation's To value into the RowDefinition's Height, so
            // the row keeps the final size that the height checks in ShowGlassMaterialTip compare
            // against. The group's first child must be a GridLengthAnimation targeting a
            // RowDefinition, or the casts fail.
            if (sender is ClockGroup group)
            {
                group.Completed -= GridColumnHeightScale_Completed;

                GridLengthAnimation gridLengthAnimation = (GridLengthAnimation)group.Children[0].Timeline;
                (Storyboard.GetTarget(gridLengthAnimation) as RowDefinition).Height = gridLengthAnimation.To;
            }
        }

        #endregion 系统事件回调

        #region 初始化-语言-按键创建

        /// <summary>
        /// 页面控件绘制
        /// </summary>
        private void InitPage()
        {
            // Both sliders move in whole steps from 1, with the maximum of 3 set further down.
            // Each slider gets its own LiftValue as DataContext, whose Setting receives the text
            // from SetLiftValue or SetLandingValue.
            sliderLand.Minimum = 0x01;
            sliderLand.SmallChange = 0x01;
            sliderLand.LargeChange = 0x01;
            sliderLand.TickFrequency = 0x01;
            sliderLand.DataContext = LandingValue;

            sliderLifted.Minimum = 0x01;
            sliderLifted.SmallChange = 0x01;
            sliderLifted.LargeChange = 0x01;
            sliderLifted.TickFrequency = 0x01;
            sliderLifted.DataContext = LiftedValue;

            ISensorCalibrate sensorCalibrate = fm as ISensorCalibrate;
            // The parameters are loaded before CalibrationParams is read, so the list below holds
            // the stored templates.
            SensorCalibrateInterface.GetSensorCalibrationParameterFromHarddisk(sensorCalibrate);

            // Entry 0 becomes the default template, entries 1 to 4 are the other built-ins and are
            // not copied, and entries from index 5 go into CustomCaliParamArray. With five or
            // fewer entries the loop does not run.
            List<CalibrationParam> list = sensorCalibrate.CalibrationParams;
            DefaultCaliParam = list[0];
            int count = list.Count;
            for (int i = _defaultCaliCount; i < count; i++)
            {
                CustomCaliParamArray.Add(list[i]);
            }
            int selectId = sensorCalibrate.SensorCalibritionSelectedId;
            // A stored selection past the end is clamped to the last entry and written back; e.g.
            // with seven entries a stored 9 becomes 6.
            if (selectId >= list.Count)
            {
                selectId = list.Count - 1;
                sensorCalibrate.SensorCalibritionSelectedId = selectId;
            }
            CreateCalibrationButton(selectId);
            ScrollToCurrenCaliParam(selectId);
            // The range 1 to 3 matches the three columns of _liftValueArray, and the values are
            // assigned after it so they fall inside it. The slider handlers are not attached yet,
            // so these assignments do not write back to the stored template.
            sliderLand.Maximum = sliderLifted.Maximum = 3;

            CalibrationParam param = SensorCalibrateInterface.GetCurrentCalibrationParam(sensorCalibrate);
            sliderLifted.Value = param.LiftedDistance;
            sliderLand.Value = param.LandingDistance;
        }


        /// <summary>
        /// 语言切换
        /// </summary>
        private void LanguageChanged()
        {
            // Only English and Russian change the description column width, to 120 and 165; other
            // languages keep whatever width is current, including one left by an earlier English
            // or Russian switch.
            if (LangLibrary.Language.LangId == LanguageIndex.English)
            {
                gdRowDescription.Width = new GridLength(120);
            }
            if (LangLibrary.Language.LangId == LanguageIndex.Russian)
            {
                gdRowDescription.Width = new GridLength(165);
            }
            lbLiftedRange.Content = LangLibrary.Language.GetText(LangKey.Uplift, LangKey.Distance);
            lbLand.Content = LangLibrary.Language.GetText(LangKey.Adhesion, LangKey.Distance);
            lbCalibration.Content = LangLibrary.Language.GetText(LangKey.Calibration, LangKey.Title, LangKey.Colon);
            ISensorCalibrate model = fm as ISensorCalibrate;
            // The tiles are rebuilt so the built-in template names are read again in the new
            // language, keeping the stored selection.
            CreateCalibrationButton(model.SensorCalibritionSelectedId);
        }

        /// <summary>
        /// 系统创建校准参数选择按钮
        /// </summary>
        /// <param name="selectedId">创建如果选择按钮后显示为选择按钮</param>
        private void CreateCalibrationButton(int selectedId)
        {
            // The whole tile list is rebuilt on each call: ItemsSource is cleared, a new list is
            // built, and the list is assigned again at the end.
            this.BindingItem.ItemsSource = null;
            // The five built-in tiles take indexes 0 to 4, which matches _defaultCaliCount.
            List<CalibrationButtonParam> list = new List<CalibrationButtonParam>
            {
                new CalibrationButtonParam("/Images/SensorCalibration/MouseMat_Defult.png", Visibility.Hidden,
                    LangLibrary.Language.GetText(LangKey.Default, LangKey.Template),
                    0, false, Visibility.Visible),//默认
                new CalibrationButtonParam("/Images/SensorCalibration/BlackBack.png", Visibility.Hidden,
                    LangLibrary.Language.GetText(LangKey.BlackBase),
                    1, false, Visibility.Visible),//黑色底座
                new CalibrationButtonParam("/Images/SensorCalibration/WhiteBack.png", Visibility.Hidden,
                    LangLibrary.Language.GetText(LangKey.WhiteBase),
                    2, false, Visibility.Visible),//白色底座
                new CalibrationButtonParam("/Images/SensorCalibration/GrayBack.png", Visibility.Hidden,
                    LangLibrary.Language.GetText(LangKey.GrayBase),
                    3, false, Visibility.Visible),
                new CalibrationButtonParam("/Images/SensorCalibration/Figure.png", Visibility.Hidden,
                    LangLibrary.Language.GetText(LangKey.HandPose),
                    4, false, Visibility.Visible)
            };//设指尖

            // Custom tiles follow with index i + 5 and show the template name. They pass
            // Visibility.Visible as the second argument where the built-in tiles pass Hidden.
            for (int i = 0; i < CustomCaliParamArray.Count; i++)
            {
                list.Add(new CalibrationButtonParam("/Images/SensorCalibration/MouseMat_Custom.png",
                    Visibility.Visible, CustomCaliParamArray[i].Name,
                    i + _defaultCaliCount, false, Visibility.Visible));
            }

            // The add tile comes last with index Count + 5 and no text, so BindingItem.Items.Count
            // - 1 is its index, which the tile handlers rely on.
            list.Add(new CalibrationButtonParam("/Images/SensorCalibration/AddBtn.png", Visibility.Hidden,
                null, CustomCaliParamArray.Count + _defaultCaliCount, false, Visibility.Hidden));

            // A negative id leaves every tile unselected; a non-negative id must not exceed the
            // add tile's index.
            if (selectedId >= 0)
            {
                list[selectedId].IsSelect = true;
                list[selectedId].IsAutoChecked = true;
            }
            // Only the default template at index 0 can have its distances adjusted; every other
            // selection disables both sliders.
            this.sliderLand.IsEnabled = this.sliderLifted.IsEnabled = (selectedId == 0) ? true : false;
            _lastSelectId = selectedId;

            this.BindingItem.ItemsSource = list;
        }

        /// <summary>
        /// 滚动到当前校准参数的位置
        /// 一行显示4个，滚动时会停留在上面一级位置
        /// </summary>
        /// <param name="selectedId">传入选择校准id</param>
        private void ScrollToCurrenCaliParam(int selectedId)
        {
            // The code assumes four tiles per row and 195 units per row. The id is made 1-based
            // and rounded up to a row count, and the viewer scrolls so the bottom of that row
            // meets the bottom of the viewport. E.g. id 6 gives row 2 and a content bottom of 390,
            // so a 300-high viewport scrolls to 90; id 2 gives row 1, 195 fits in 300, so the
            // offset is 0.
            double scrollHeight = this.svCalibration.ActualHeight;
            selectedId++;
            int rowNum = selectedId % 4 == 0 ? selectedId / 4 : selectedId / 4 + 1;
            if (rowNum * 195 > scrollHeight)
            {
                this.svCalibration.ScrollToVerticalOffset(rowNum * 195 - scrollHeight);
            }
            else
            {
                this.svCalibration.ScrollToVerticalOffset(0);
            }
        }

        #endregion 初始化-语言-按键创建

        #region 右键-删除追踪参数

        #region 右键删除追踪参数动作

        /// <summary>
        /// 右键删除追踪参数动作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioCustom_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is RadioButton rb)
            {
                // Tag minus 5 turns the tile index into a position in CustomCaliParamArray, which
                // btnMore_Item_Click uses for all three actions.
                _customeSelectedId = Convert.ToInt32(rb.Tag) - 5;
                Window win = Window.GetWindow(this);
                POINT point = new POINT();
                // GetCursorPos gives screen pixels. Dividing by DpiX / 96 converts them to WPF
                // device-independent units, e.g. at 144 DPI pixel 300 becomes 200. The horizontal
                // DPI is used for both axes, and X is shifted by one pixel first.
                Win32.GetCursorPos(out point);

                System.Windows.Point p = new System.Windows.Point
                {
                    X = point.X + 1,
                    Y = point.Y,

                };

                float dpiX;
                using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                {
                    dpiX = g.DpiX;
                }
                p.X = p.X * 96 / dpiX;
                p.Y = p.Y * 96 / dpiX;

                // The keys 0, 1 and 2 are the operation codes that btnMore_Item_Click reads from
                // the clicked button's Tag: review, rename and delete.
                Dictionary<int, string> items = new Dictionary<int, string>
                {
                    { 0, LangLibrary.Language.GetText(LangKey.Review) },
                    { 1, LangLibrary.Language.GetText(LangKey.Rename) },
                    { 2, LangLibrary.Language.GetText(LangKey.Delete) }
                };
                Dialogs.ContextMenuDlg dlg = new Dialogs.ContextMenuDlg(p, items)
                {
                    ShowInTaskbar = false,
                    Owner = _mainWindow,
                    ButtonClick = btnMore_Item_Click
                };
                // Show is non-modal, so this handler returns at once and the chosen action runs
                // later in btnMore_Item_Click.
                dlg.Show();
            }
        }

        #endregion 右键删除追踪参数动作

        #region 右键删除追踪参数动作

        /// <summary>
        /// Opens the same menu as the right-click handler but is raised by the static ButtonClick
        /// event for a tile's button; the offset uses _defaultCaliCount, which equals the literal 5
        /// used there.
        /// </summary>
        private void btnMore_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button btn)
            {
                _customeSelectedId = Convert.ToInt32(btn.Tag) - _defaultCaliCount;
                Window win = Window.GetWindow(this);
                POINT point = new POINT();
                Win32.GetCursorPos(out point);

                System.Windows.Point p = new System.Windows.Point
                {
                    X = point.X + 1,
                    Y = point.Y,

                };

                float dpix;
                using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                {
                    dpix = g.DpiX;
                }
                p.X = p.X * 96 / dpix;
                p.Y = p.Y * 96 / dpix;

                Dictionary<int, string> items = new Dictionary<int, string>
                {
                    { 0, LangLibrary.Language.GetText(LangKey.Review) },
                    { 1, LangLibrary.Language.GetText(LangKey.Rename) },
                    { 2, LangLibrary.Language.GetText(LangKey.Delete) }
                };
                Dialogs.ContextMenuDlg dlg = new Dialogs.ContextMenuDlg(p, items)
                {
                    ShowInTaskbar = false,
                    Owner = _mainWindow,
                    ButtonClick = btnMore_Item_Click
                };
                dlg.Show();
            }
        }

        /// <summary>
        /// 右键删除追踪参数动作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMore_Item_Click(object sender, RoutedEventArgs e)
        {
            // The Tag of the clicked menu button selects the action, and _customeSelectedId was
            // set by whichever handler opened the menu.
            int operateType = Convert.ToInt32((sender as Button).Tag);
            if (0 == operateType)//查看或者修改查看
            {
                ISensorCalibrate sensorCalibrate = fm as ISensorCalibrate;
                if (sensorCalibrate != null)
                {
                    // The template's index in the interface's list is its custom position plus 5,
                    // and the dialog opens with the stored name.
                    int index = _customeSelectedId + _defaultCaliCount;
                    Dialogs.SensorCalibratieDlg dlg = new Dialogs.SensorCalibratieDlg(_mainWindow, fm, sensorCalibrate.CalibrationParams[index].Name)
                    {
                        ShowInTaskbar = false,
                        Owner = _mainWindow,
                    };
                    dlg.Closing += Dlg_Closing;
                    if (dlg.ShowDialog() == true)
                    {
                        // On OK the stored entry takes the new name if it changed and gets the
                        // dialog's CaliData; the tiles are then rebuilt with this template
                        // highlighted, and the sliders get its distances.
                        CalibrationParam param = SensorCalibrateInterface.GetCalibrationParam(sensorCalibrate, index);
                        if (dlg.TemplateName != param.Name)
                        {
                            param.Name = dlg.TemplateName;
                        }
                        SensorCalibrateInterface.SensorCalibrationParamDataChange(sensorCalibrate, index, dlg.CaliData);
                        CreateCalibrationButton(index);
                        ScrollToCurrenCaliParam(index);
                        sliderLand.Value = param.LandingDistance;
                        sliderLifted.Value = param.LiftedDistance;
                    }
                }
            }
            else if (1 == operateType)//改名
            {
                // The rename dialog opens with the current name, and the localized template-name
                // text is its second argument.
                Dialogs.NewMacroDlg dlg = new Dialogs.NewMacroDlg(CustomCaliParamArray[_customeSelectedId].Name, LangLibrary.Language.GetText(LangKey.TemplateName))
                {
                    ShowInTaskbar = false,
                    Owner = _mainWindow
                };
                dlg.Closing += Dlg_Closing;
                if (dlg.ShowDialog() == true)
                {
                    // The local name must change before CreateCalibrationButton, which reads tile
                    // texts from CustomCaliParamArray; the interface receives the same name
                    // afterward.
                    CustomCaliParamArray[_customeSelectedId].Name = dlg.Info;
                    int selectId = _customeSelectedId + _defaultCaliCount;
                    CreateCalibrationButton(selectId);
                    ScrollToCurrenCaliParam(selectId);

                    ISensorCalibrate sensorCalibrate = fm as ISensorCalibrate;
                    if (sensorCalibrate != null)
                    {
                        SensorCalibrateInterface.SensorCalibrationParamNameChange(sensorCalibrate, selectId, dlg.Info);
                    }
                    // The sliders take the distances of the renamed template as read back from the
                    // interface.
                    CalibrationParam param = SensorCalibrateInterface.GetCalibrationParam(sensorCalibrate, selectId);
                    sliderLand.Value = param.LandingDistance;
                    sliderLifted.Value = param.LiftedDistance;

                }
            }
            else if (2 == operateType)//删除
            {
                ISensorCalibrate sensorCalibrate = fm as ISensorCalibrate;
                // The interface's current selection decides where the selection moves after the
                // deletion.
                int selectId = sensorCalibrate.SensorCalibritionSelectedId;
                Global.DebugString($"currentId={selectId}, selectedId={_customeSelectedId + 1}");
                int newId = 0;
                // Deleting the selected template falls back to the default template at index 0 and
                // loads its distances into the sliders.
                if (selectId == _customeSelectedId + _defaultCaliCount)//需要删除的正好是当前被选择的时候
                {
                    CustomCaliParamArray.Remove(CustomCaliParamArray[_customeSelectedId]);
                    newId = 0;//删除的时候跳到新选择参数位置
                    if (sensorCalibrate != null)
                    {
                        SensorCalibrateInterface.DeleteSensorCalibrationParam(sensorCalibrate, (_customeSelectedId + _defaultCaliCount));
                        SensorCalibrateInterface.SensorCalibrationParamSelcetChange(sensorCalibrate, newId);
                    }
                    CalibrationParam param = SensorCalibrateInterface.GetCalibrationParam(sensorCalibrate, newId);
                    sliderLand.Value = param.LandingDistance;
                    sliderLifted.Value = param.LiftedDistance;
                }
                else
                {
                    // The local copy and the interface list lose the same entry, so custom
                    // position i still maps to tile i + 5. E.g. with custom tiles 5, 6 and 7 and
                    // tile 7 selected, deleting 5 makes newId 6; deleting 6 while tile 3 is
                    // selected leaves 3.
                    CustomCaliParamArray.Remove(CustomCaliParamArray[_customeSelectedId]);
                    SensorCalibrateInterface.DeleteSensorCalibrationParam(sensorCalibrate, (_customeSelectedId + _defaultCaliCount));
                    // A selection before the deleted slot keeps its index. Otherwise the selected
                    // template has moved down one place, so its index drops by one.
                    if (selectId < (_customeSelectedId + _defaultCaliCount))//没有跳到新选择位置
                    {
                        newId = selectId;//没有影响到当前选择控件的时候选择原先的位置
                    }
                    else
                    {
                        newId = selectId - 1;//删除的时候保持原先选择的参数，索引前移一位
                        SensorCalibrateInterface.SensorCalibrationParamSelcetChange(sensorCalibrate, newId);
                    }
                }
                // Every deletion branch ends by rebuilding the tiles around newId and scrolling to
                // it.
                CreateCalibrationButton(newId);
                ScrollToCurrenCaliParam(newId);
            }
        }

        /// <summary>
        /// 子窗口关闭消息处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Dlg_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Gives activation back to the main window as each dialog opened from this page
            // closes.
            _mainWindow.Activate();
        }

        #endregion 右键删除追踪参数动作

        #endregion 右键-删除追踪参数

        /// <summary>
        /// Holds the display text for one slider: InitPage makes an instance the slider's
        /// DataContext, and SetLiftValue or SetLandingValue write an entry of _liftValueArray into
        /// Setting.
        /// </summary>
        public class LiftValue : NotificationBase
        {
            private string _setting;

            public string Setting
            {
                get { return _setting; }
                // Writes go through the base class SetValue with the property name, and _setting
                // is passed by ref so SetValue can store the new value.
                set { SetValue(ref _setting, value, propertyName: nameof(Setting)); }
            }
        }
    }
}
