/*
 * Shows the sensor calibration presets as a grid of tiles and keeps them in step with the device
 * object reached through fm as ISensorCalibrate, mostly through SensorCalibrateInterface. Tile ids
 * follow one scheme throughout. Ids 0 to 4 are the five built-in presets. Ids from 5 on are custom
 * presets, held on the device and in CustomCaliParamArray at position id - 5. The last id is the
 * add tile. Most changes (select, add, recalibrate, rename, delete) update the device side,
 * rebuild the whole tile list with CreateCalibrationButton and move the two distance sliders to
 * the chosen preset, while slider moves write the current preset's distances back to the device.
 */
using CaldeLor.Dialogs;
using BelteTor;
using LangLibrary;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System;
using System.ComponentModel;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageSensorCalibration.xaml 的交互逻辑
    /// </summary>
    public partial class PageSensorCalibration : NavigationPage
    {
        /// <summary>
        /// Zero-based position in CustomCaliParamArray of the custom tile whose menu was opened
        /// last, found as tile id minus 5. The menu is modeless, so btnMore_Item_Click reads this
        /// field later instead of receiving the position.
        /// </summary>
        int _customeSelectedId = 0;
        /// <summary>
        /// First entry of the device's preset list as read in InitPage, i.e. the preset with id 0.
        /// </summary>
        public CalibrationParam DefaultCaliParam;
        /// <summary>
        /// Number of built-in presets. They occupy ids 0 to 4, so the custom preset at position i
        /// has tile id i + 5.
        /// </summary>
        const int _defaultCaliCount = 5;
        /// <summary>
        /// Custom presets in id order, copied from the device list from index 5 on and then kept in
        /// step by add, rename and delete.
        /// </summary>
        public List<CalibrationParam> CustomCaliParamArray = new List<CalibrationParam>();
        /// <summary>
        /// Id last passed to CreateCalibrationButton.
        /// </summary>
        int _lastSelectId = 0;
        public override PageIndex PageId { get { return PageIndex.Calibration; } }
        /// <summary>
        /// Null when the owning window is not a MainWindow; used as the owner of every dialog
        /// opened here.
        /// </summary>
        private MainWindow _mainWindow { get { return _mainWnd as MainWindow; } }

        public PageSensorCalibration(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            InitParam(mainWindow, device);
            // InitPage sets the slider values before the Loaded handler attaches
            // SliderLand_ValueChanged and SliderLifted_ValueChanged, so those first values are not
            // written back to the device.
            InitPage();
            Loaded += PageCalibration_Loaded;
            Unloaded += PageCalibration_Unloaded;
        }

        private void PageCalibration_Loaded(object sender, RoutedEventArgs e)
        {
            // Each handler attached here is removed in Unloaded. The ButtonStyleEventSetter events
            // are static, so without the removals an unloaded page would keep receiving tile
            // clicks. Removing with new delegate instances works because delegates compare equal
            // by target and method.
            PreviewMouseWheel += SvCalibration_PreviewMouseWheel;
            sliderLand.ValueChanged += SliderLand_ValueChanged;
            sliderLifted.ValueChanged += SliderLifted_ValueChanged;
            ButtonStyleEventSetter.ButtonClick += new ButtonStyleEventSetter.ButtonStyleClickEvent(btnMore_Click);
            ButtonStyleEventSetter.RadioButtonCheckChanged += new ButtonStyleEventSetter.RadioButtonCheckChangedEvent(RadioButton_CheckedChanged);
            ButtonStyleEventSetter.AddButtonClick += new ButtonStyleEventSetter.AddButtonClickEvent(AddButton_Click);
            Global.LanguageChanged += LanguageChanged;
            // Applies the current language at once, since the event only reports later changes;
            // this call also rebuilds the tiles.
            LanguageChanged();
            // Scrolls again now that the viewer has a laid-out height; the scroll done in InitPage
            // ran before layout.
            int id = ((ISensorCalibrate)fm).SensorCalibritionSelectedId;
            ScrollToCurrenCaliParam(id);
        }

        private void PageCalibration_Unloaded(object sender, RoutedEventArgs e)
        {
            PreviewMouseWheel -= SvCalibration_PreviewMouseWheel;
            sliderLand.ValueChanged -= SliderLand_ValueChanged;
            sliderLifted.ValueChanged -= SliderLifted_ValueChanged;
            ButtonStyleEventSetter.ButtonClick -= new ButtonStyleEventSetter.ButtonStyleClickEvent(btnMore_Click);
            ButtonStyleEventSetter.RadioButtonCheckChanged -= new ButtonStyleEventSetter.RadioButtonCheckChangedEvent(RadioButton_CheckedChanged);
            ButtonStyleEventSetter.AddButtonClick -= new ButtonStyleEventSetter.AddButtonClickEvent(AddButton_Click);
            Global.LanguageChanged -= LanguageChanged;
        }

        private void RadioButton_CheckedChanged(object sender, RoutedEventArgs e)
        {
            RadioButton rdBtn = sender as RadioButton;
            // The last tile is the add tile, which AddButton_Click handles, so it is skipped here.
            // Tag must hold a boxed int for these casts.
            if (rdBtn != null && (int)rdBtn.Tag != BindingItem.Items.Count - 1)
            {
                // Rebuilding marks the clicked tile selected. The new id is then stored on the
                // device object and passed to SensorCalibrateInterface, and the sliders jump to
                // that preset's distances.
                CreateCalibrationButton((int)rdBtn.Tag);

                ISensorCalibrate dcp = fm as ISensorCalibrate;
                dcp.SensorCalibritionSelectedId = (int)rdBtn.Tag;

                if (dcp != null)
                {
                    SensorCalibrateInterface.SensorCalibrationParamSelcetChange(dcp, (int)rdBtn.Tag);
                    CalibrationParam calibritionParam = SensorCalibrateInterface.GetCurrentCalibrationParam(dcp);
                    // Setting the sliders raises their ValueChanged handlers, but those write only
                    // when the whole value differs from the now current preset, so the same
                    // distances are not sent back.
                    sliderLand.Value = calibritionParam.LandingDistance;
                    sliderLifted.Value = calibritionParam.LiftedDistance;
                }
                else
                {
                    dcp = fm as ISensorCalibrate;
                    if (dcp != null)
                    {
                        SensorCalibrateInterface.SensorCalibrationParamSelcetChange(dcp, (int)rdBtn.Tag);
                        CalibrationParam calibritionParam = SensorCalibrateInterface.GetCurrentCalibrationParam(dcp);
                        sliderLand.Value = calibritionParam.LandingDistance;
                        sliderLifted.Value = calibritionParam.LiftedDistance;
                    }
                }
            }
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            RadioButton rdBtn = sender as RadioButton;
            // Handles only the add tile, whose id is always one past the last custom preset.
            if (rdBtn != null && (int)rdBtn.Tag == BindingItem.Items.Count - 1)
            {
                // Suggested name is the localized calibration text plus the next custom number;
                // with two custom presets it ends in " 3".
                string name = string.Format("{0} {1}"
                    , LangLibrary.Language.GetText(LangKey.calibration)
                    , CustomCaliParamArray.Count + 1);
                SensorCalibratieDlg dlg = new SensorCalibratieDlg(_mainWindow, fm, name);
                dlg.ShowInTaskbar = false;
                dlg.Owner = _mainWindow;
                dlg.Closing += Dlg_Closing;
                if (dlg.ShowDialog() == true)
                {
                    name = dlg.TemplateName;

                    // Uses the name returned by the dialog. The dialog's CaliData is stored with
                    // the two 1 arguments, and the same values are sent to the device below.
                    CalibrationParam calibritionParam = new CalibrationParam(name, 1, 1, dlg.CaliData, false);
                    CustomCaliParamArray.Add(calibritionParam);
                    // Tile id of the new preset: when it is the first custom preset, Count is 1
                    // and the id is 1 + 5 - 1 = 5.
                    int index = CustomCaliParamArray.Count + _defaultCaliCount - 1;

                    // The rebuilt list shows the new tile and marks it selected.
                    CreateCalibrationButton(index);

                    ScrollToCurrenCaliParam(index);

                    ISensorCalibrate dcp = fm as ISensorCalibrate;
                    if (dcp != null)
                    {
                        SensorCalibrateInterface.AddSensorCalibrationParam(dcp, index, name, 1, 1, dlg.CaliData);
                    }

                    sliderLand.Value = calibritionParam.LandingDistance;
                    sliderLifted.Value = calibritionParam.LiftedDistance;
                }
            }
        }

        private void SvCalibration_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // Each wheel notch moves the viewer two lines in the wheel's direction. Marking the
            // preview event handled stops the usual wheel handling below the page, including the
            // viewer's own scrolling.
            if (e.Delta > 0)
            {
                svCalibration.LineUp();
                svCalibration.LineUp();
            }
            else
            {
                svCalibration.LineDown();
                svCalibration.LineDown();
            }
            e.Handled = true;
        }

        private void SliderLand_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider slider = sender as Slider;
            if (slider != null)
            {
                ISensorCalibrate dcp = fm as ISensorCalibrate;
                CalibrationParam calibritionParam = SensorCalibrateInterface.GetCurrentCalibrationParam(dcp);
                // The double value is cast to byte, which drops the fraction, so 3.7 becomes 3.
                // Only a changed whole value reaches the device, which also stops code that sets
                // the slider from a preset from writing it back.
                if (calibritionParam.LandingDistance != (byte)slider.Value)
                {
                    SensorCalibrateInterface.SensorCalibrationLandingDistanceChange(dcp, (byte)slider.Value);
                }
            }
        }

        private void SliderLifted_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider slider = sender as Slider;
            if (slider != null)
            {
                ISensorCalibrate dcp = fm as ISensorCalibrate;
                CalibrationParam calibritionParam = SensorCalibrateInterface.GetCurrentCalibrationParam(dcp);
                // Same rule as the landing slider, applied to the lifted distance.
                if (calibritionParam.LiftedDistance != (byte)slider.Value)
                {
                    SensorCalibrateInterface.SensorCalibrationLiftedDistanceChange(dcp, (byte)slider.Value);
                }
            }
        }

        void InitPage()
        {
            // Both sliders step in whole numbers from 1; Maximum comes from dcp.DistanceRange
            // further down.
            sliderLand.Minimum = 1;
            sliderLand.SmallChange = 1;
            sliderLand.LargeChange = 1;
            sliderLand.TickFrequency = 1;

            sliderLifted.Minimum = 1;
            sliderLifted.SmallChange = 1;
            sliderLifted.LargeChange = 1;
            sliderLifted.TickFrequency = 1;

            ISensorCalibrate dcp = fm as ISensorCalibrate;
            // Fills dcp.CalibrationParams from storage. Index 0 is read directly, so an empty list
            // throws, and entries before index 5 are treated as built-in and not copied.
            SensorCalibrateInterface.GetSensorCalibrationParameterFromHarddisk(dcp);
            List<CalibrationParam> calibrationParams = dcp.CalibrationParams;
            DefaultCaliParam = calibrationParams[0];

            int count = calibrationParams.Count;
            for (int i = _defaultCaliCount; i < count; i++)
            {
                CustomCaliParamArray.Add(calibrationParams[i]);
            }
            int selectedId = dcp.SensorCalibritionSelectedId;
            // A stored id past the end is clamped to the last preset and written back. With 7
            // presets and a stored id of 9, the selection becomes 6.
            if (selectedId >= calibrationParams.Count)
            {
                selectedId = calibrationParams.Count - 1;
                dcp.SensorCalibritionSelectedId = selectedId;
            }
            CreateCalibrationButton(selectedId);
            ScrollToCurrenCaliParam(selectedId);
            // Maximum is set before Value because a WPF slider coerces Value into its range and
            // its default maximum is 10; in the other order, larger distances would be cut to 10.
            sliderLand.Maximum = dcp.DistanceRange;
            sliderLifted.Maximum = dcp.DistanceRange;

            // The slider handlers are not attached yet, so these assignments only move the
            // sliders.
            CalibrationParam calibritionParam = SensorCalibrateInterface.GetCurrentCalibrationParam(dcp);
            sliderLifted.Value = calibritionParam.LiftedDistance;
            sliderLand.Value = calibritionParam.LandingDistance;
        }

        void LanguageChanged()
        {
            // The description column is 120 wide for English and 165 for German; other languages
            // keep whatever width it already has.
            if (LangLibrary.Language.LangId == LanguageIndex.English)
            {
                gdRowDescription.Width = new GridLength(120);
            }
            else if (LangLibrary.Language.LangId == LanguageIndex.German)
            {
                gdRowDescription.Width = new GridLength(165);
            }

            lbLiftedRange.Content = LangLibrary.Language.GetText(LangKey.liftered_range_b,LangKey.millimeter);
            lbLand.Content = LangLibrary.Language.GetText(LangKey.landing_distance_b, LangKey.millimeter);
            lbCalibration.Content = LangLibrary.Language.GetText(LangKey.calibration, LangKey.sensor, LangKey.ribbon_sensor);
            ISensorCalibrate dcp = fm as ISensorCalibrate;
            // Rebuilt so the tile captions use the new language, keeping the selection stored on
            // the device.
            CreateCalibrationButton(dcp.SensorCalibritionSelectedId);
        }

        private void CreateCalibrationButton(int selectedId)
        {
            // The list is built fresh on every call, so the tiles always show current captions,
            // names and selection.
            BindingItem.ItemsSource = null;
            List<CalibrationButtonParam> list = new List<CalibrationButtonParam>();
            // Each tile's list position equals the id given as its fourth argument, which lets
            // list[selectedId] below find it. Built-in tiles pass Hidden as the second argument;
            // only custom tiles pass Visible.
            list.Add(new CalibrationButtonParam("/Images/SensorCalibration/MouseMat_Defult.png"
                        , Visibility.Hidden
                        , LangLibrary.Language.GetText(LangKey.default_setting, LangKey.setting)
                        , 0
                        ,false,Visibility.Visible));

            list.Add(new CalibrationButtonParam("/Images/SensorCalibration/BlackBack.png"
                        , Visibility.Hidden
                        , LangLibrary.Language.GetText(LangKey.black_background)
                        , 1, false, Visibility.Visible));
            
            list.Add(new CalibrationButtonParam("/Images/SensorCalibration/WhiteBack.png"
                        , Visibility.Hidden
                        , LangLibrary.Language.GetText(LangKey.white_background)
                        , 2, false, Visibility.Visible));
            
            list.Add(new CalibrationButtonParam("/Images/SensorCalibration/GrayBack.png"
                        , Visibility.Hidden
                        , LangLibrary.Language.GetText(LangKey.gray_background)
                        , 3, false, Visibility.Visible));

            list.Add(new CalibrationButtonParam("/Images/SensorCalibration/Figure.png"
                        , Visibility.Hidden
                        , LangLibrary.Language.GetText(LangKey.figure)
                        , 4, false, Visibility.Visible));

            for (int i = 0; i < CustomCaliParamArray.Count; i++)
            {
				list.Add(new CalibrationButtonParam("/Images/SensorCalibration/MouseMat_Custom.png"
                            , Visibility.Visible
                            , CustomCaliParamArray[i].Name
                            , i + _defaultCaliCount
                            , false, Visibility.Visible));
			}

            // The add tile is always last, with id Count + 5. It has no caption and is the only
            // tile whose last argument is Hidden.
            list.Add(new CalibrationButtonParam("/Images/SensorCalibration/AddBtn.png"
                       , Visibility.Hidden
                       , null
                       , CustomCaliParamArray.Count + _defaultCaliCount
                       , false
                       , System.Windows.Visibility.Hidden));

            // A negative id leaves every tile unselected; an id past the add tile throws
            // ArgumentOutOfRangeException.
            if (selectedId >= 0)
            {
                list[selectedId].IsSelect = true;
                list[selectedId].IsAutoChecked = true; 
            }
            _lastSelectId = selectedId;
            BindingItem.ItemsSource = list;
        }

        private void ScrollToCurrenCaliParam(int selectedId)
        {
            // Tiles sit four to a row, and each row is taken as 195 high. The id is made one-based
            // and divided by 4, rounding up, to get its row: id 9 becomes 10, giving row 3 with
            // its bottom edge at 585. With a 400-high viewer the offset is 185, which puts that
            // row at the bottom of the view; rows that already fit scroll to the top. Before
            // layout ActualHeight is 0, so the offset equals the row's bottom edge.
            double viewerHeight = svCalibration.ActualHeight;
            selectedId = selectedId + 1;
            int index = selectedId % 4 == 0 ? selectedId / 4 : selectedId / 4 + 1;
            if (index * 195 > viewerHeight)
            {
                svCalibration.ScrollToVerticalOffset(index * 195 - viewerHeight);
            }
            else
            {
                svCalibration.ScrollToVerticalOffset(0);
            }
        }

        private void RadioCustom_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            RadioButton rdBtn = sender as RadioButton;
            if (rdBtn != null)
            {
                // Tag minus 5 gives the preset's position in CustomCaliParamArray, kept for
                // btnMore_Item_Click.
                _customeSelectedId = Convert.ToInt32(rdBtn.Tag) - _defaultCaliCount;
                Window mainWindow = Window.GetWindow(this);

                Win32.POINT point = new Win32.POINT();
                // The cursor position is in screen pixels, and the menu opens one pixel to its
                // right.
                Win32.GetCursorPos(out point);
                System.Windows.Point pos = new System.Windows.Point(point.X + 1, point.Y);

                float dpiX;
                using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                {
                    dpiX = g.DpiX;
                }
                // Pixels become WPF units through 96 / DPI; at 144 DPI a pixel X of 300 becomes
                // 200. The horizontal DPI is used for both axes.
                pos.X = pos.X * 96 / dpiX;
                pos.Y = pos.Y * 96 / dpiX;

                // Menu entries are keyed 0, 1 and 2. btnMore_Item_Click chooses its action from
                // the Tag of the clicked button.
                Dictionary<int, string> TextArry = new Dictionary<int, string>()
                {{0, LangLibrary.Language.GetText(LangKey.modifyname)},
                    { 1, LangLibrary.Language.GetText(LangKey.modifyvalue)},
                    { 2, LangLibrary.Language.GetText(LangKey.delete)}
                };
                Dialogs.ContextMenuDlg dlg = new Dialogs.ContextMenuDlg(pos, TextArry, 130);
                dlg.ShowInTaskbar = false;
                dlg.Owner = _mainWindow;
                dlg.ButtonClick = new Dialogs.ContextMenuDlg.ButtonClickEvent(btnMore_Item_Click);
                // Shown modeless, so this method returns at once and the choice arrives later
                // through ButtonClick.
                dlg.Show();
            }
        }
        private void btnMore_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                // Same menu as the right-click handler, reached from a tile's button through the
                // static ButtonStyleEventSetter event.
                _customeSelectedId = Convert.ToInt32(btn.Tag) - _defaultCaliCount;
                Window mainWindow = Window.GetWindow(this);

                Win32.POINT point = new Win32.POINT();
                Win32.GetCursorPos(out point);
                System.Windows.Point pos = new System.Windows.Point(point.X + 1, point.Y);

                float dpiX;
                using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                {
                    dpiX = g.DpiX;
                }
                pos.X = pos.X * 96 / dpiX;
                pos.Y = pos.Y * 96 / dpiX;

                Dictionary<int, string> TextArry = new Dictionary<int, string>()
                {{0, LangLibrary.Language.GetText(LangKey.modifyname)},
                    { 1, LangLibrary.Language.GetText(LangKey.modifyvalue)},
                    { 2, LangLibrary.Language.GetText(LangKey.delete)}
                };
                Dialogs.ContextMenuDlg dlg = new Dialogs.ContextMenuDlg(pos, TextArry, 130);
                dlg.ShowInTaskbar = false;
                dlg.Owner = _mainWindow;
                dlg.ButtonClick = new Dialogs.ContextMenuDlg.ButtonClickEvent(btnMore_Item_Click);
                dlg.Show();
            }
        }

        private void btnMore_Item_Click(object sender, RoutedEventArgs e)
        {
            // Action 0 recalibrates, 1 renames and 2 deletes. Each acts on the custom preset
            // chosen when the menu opened.
            int iId = Convert.ToInt32((sender as Button).Tag);
            if (iId == 0)
            {
                ISensorCalibrate dcp = fm as ISensorCalibrate;
                if (dcp != null)
                {
                    // Tile id of the chosen preset; the dialog opens showing its current name.
                    int id = _customeSelectedId + _defaultCaliCount;
                    SensorCalibratieDlg dlg = new SensorCalibratieDlg(_mainWindow, fm
                        , dcp.CalibrationParams[id].Name);
                    dlg.ShowInTaskbar = false;
                    dlg.Owner = _mainWindow;
                    dlg.Closing += Dlg_Closing;
                    if (dlg.ShowDialog() == true)
                    {
                        // The name is set on the param object returned for this id, and the new
                        // data goes to the device through SensorCalibrationParamDataChange.
                        CalibrationParam calibritionParam = SensorCalibrateInterface.GetCalibrationParam(dcp, id);
                        if (dlg.TemplateName != calibritionParam.Name)
                        {
                            calibritionParam.Name = dlg.TemplateName;
                        }
                        SensorCalibrateInterface.SensorCalibrationParamDataChange(dcp, id, dlg.CaliData);

                        // The tiles are rebuilt with the edited preset marked, and the sliders
                        // show its distances.
                        CreateCalibrationButton(id);
                        ScrollToCurrenCaliParam(id);
                        sliderLand.Value = calibritionParam.LandingDistance;
                        sliderLifted.Value = calibritionParam.LiftedDistance;
                    }
                }
            }
            else if (1 == iId)
            {
                NewMacroDlg dlg = new NewMacroDlg(CustomCaliParamArray[_customeSelectedId].Name, LangLibrary.Language.GetText(LangKey.enterprofile));
                dlg.ShowInTaskbar = false;
                dlg.Owner = _mainWindow;
                dlg.Closing += Dlg_Closing;
                if (dlg.ShowDialog() == true)
                {
                    // The local copy is renamed before the rebuild, so the new tile already
                    // carries the new name.
                    CustomCaliParamArray[_customeSelectedId].Name = dlg.Info;

                    int id = _customeSelectedId + _defaultCaliCount;
                    CreateCalibrationButton(id);

                    ScrollToCurrenCaliParam(id);

                    ISensorCalibrate dcp = fm as ISensorCalibrate;
                    if (dcp != null)
                    {
                        SensorCalibrateInterface.SensorCalibrationParamNameChange(dcp, id, dlg.Info);
                    }

                    // The sliders move to the renamed preset's distances.
                    CalibrationParam calibritionParam = SensorCalibrateInterface.GetCalibrationParam(dcp, id);
                    sliderLand.Value = calibritionParam.LandingDistance;
                    sliderLifted.Value = calibritionParam.LiftedDistance;
                }
            }
            else if (2 == iId)
            {
                ISensorCalibrate dcp = fm as ISensorCalibrate;
                int currentId = dcp.SensorCalibritionSelectedId;
                // Logs the current selection and the chosen custom preset's one-based position
                // among the custom ones.
                Global.DebugString(string.Format("currentId={0}, selectedId={1}", currentId, _customeSelectedId + 1));

                int index = 0;
                // Deleting the preset that is currently selected moves the selection to the
                // default preset, id 0, and the sliders to its distances.
                if (currentId == _customeSelectedId + _defaultCaliCount)
                {
                    CustomCaliParamArray.Remove(CustomCaliParamArray[_customeSelectedId]);

                    index = 0;
                    if (dcp != null)
                    {
                        SensorCalibrateInterface.DeleteSensorCalibrationParam(dcp, _customeSelectedId + _defaultCaliCount);
                        SensorCalibrateInterface.SensorCalibrationParamSelcetChange(dcp, index);
                    }

                    CalibrationParam calibritionParam = SensorCalibrateInterface.GetCalibrationParam(dcp, index);
                    sliderLand.Value = calibritionParam.LandingDistance;
                    sliderLifted.Value = calibritionParam.LiftedDistance;
                }
                else
                {
                    CustomCaliParamArray.Remove(CustomCaliParamArray[_customeSelectedId]);
                    SensorCalibrateInterface.DeleteSensorCalibrationParam(dcp, _customeSelectedId + _defaultCaliCount);
                    // A selection before the deleted id keeps its id. Otherwise the selected
                    // preset has moved down one place, so its id drops by one.
                    if (currentId < _customeSelectedId + _defaultCaliCount)
                    {
                        index = currentId;
                    }
                    else
                    {
                        // With custom presets at ids 5, 6 and 7, selection at 7 and 6 deleted, the
                        // selection becomes 6.
                        index = currentId - 1;
                        SensorCalibrateInterface.SensorCalibrationParamSelcetChange(dcp, index);
                    }
                }

                // In the rebuilt list the deleted tile is gone, every later id is one lower, and
                // the adjusted selection is marked.
                CreateCalibrationButton(index);
                ScrollToCurrenCaliParam(index);
            }
        }

        private void Dlg_Closing(object sender, CancelEventArgs e)
        {
            // Activates the main window as any dialog opened here closes, so focus returns to it.
            _mainWindow.Activate();
        }
    }
}
