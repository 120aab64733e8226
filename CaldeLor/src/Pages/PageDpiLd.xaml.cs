/*
 * Shows and saves DPI settings for the device held in fm, reading it as IDpi or LdMouse.
 * SetUiLayout shows the report-rate and mouse-property frames, then gathers up to five optional
 * settings frames from the device's support flags and arranges the grids for none, one or several.
 * SaveAllDpiConfig may send the whole DPI table, while SaveSelectedDpiStage and
 * SaveSelectedDpiValue send only a stage change or a single stage's shared XY value. Each save
 * then updates the slider, DpiMode and the _TempDpi backup from _currentDpi.
 */
using BelteTor;
using UiLibrary;
using ToolLibrary;

using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using UiLibrary;
using UiLibrary;
using UiLibrary;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using BelteTor;
using System.Windows.Media.Animation;
using ToolLibrary;
using System.Linq.Expressions;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageDpiLd.xaml 的交互逻辑
    /// </summary>
    public partial class PageDpiLd : PageDpiModule
    {
        /// <summary>
        /// The XAML controls must exist before InitParam and InitPage run with the window and
        /// device.
        /// </summary>
        public PageDpiLd(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            InitParam(mainWindow, device);
            InitPage();

        }


        protected override void SetUiLayout()
        {


            frameReportRate.Navigate(new ReprotRateFrame(_mainWnd, fm, true, false));


            //框架
            frameMouseProperty.Navigate(new MousePropertyFrame(_mainWnd, fm, false, false));

            //根据具体设备决定显示哪些项目
            List<ParamFrameCollapsible> collaps = new List<ParamFrameCollapsible>();
            // Here the motion-sync frame depends only on sensor-adjust support; no model frame is
            // added.
            if ((fm as IDpi).SensorParam.IsSupportSensorAdjust)
            {
                collaps.Add(new MotionSyncFrame(_mainWnd, fm, true, true));
            }
            // The lifted frame appears only when lift is supported and sensor calibration is not.
            if (fm.IsSupportLifted)
            {
                if (!fm.IsSupportSensorCalibrate)
                {
                    collaps.Add(new LiftedFrame(_mainWnd, fm, true, true));
                }
            }

            if (fm.IsSupprotLongDistanceMode)
            {
                collaps.Add(new LongDistanceFrame(_mainWnd, fm, true, true));
            }
            if (fm.IsSupportResponseTime)
            {
                collaps.Add(new ResponeseTimeFrame(_mainWnd, fm, true, true));
            }
            // A battery adds a sleep-time frame, so all five flags together give five frames.
            if (fm.HasBattery)
            {
                collaps.Add(new SleepTimeFrame(_mainWnd, fm, true, false));
            }


            // The branch is chosen by frame count: zero, one, or more than one.
            if (collaps.Count == 0)
            {
                //全部加载1组框架
                Grid.SetColumnSpan(gdDpi, 5);
                // With no frames, the scroll area is hidden and columns 3 and 4 of the sensor grid
                // get zero width.
                svParam.Visibility = Visibility.Hidden;
                gdDpi.ColumnDefinitions[1].Width = new GridLength(5, GridUnitType.Star);
                gdSensorProperty.ColumnDefinitions[3].Width = new GridLength(0);
                gdSensorProperty.ColumnDefinitions[4].Width = new GridLength(0);
            }
            else if (collaps.Count == 1)
            {
                Grid.SetColumnSpan(gdDpi, 5);
                svParam.Visibility = Visibility.Hidden;
                //全部加载1组框架
                gdDpi.ColumnDefinitions[1].Width = new GridLength(5, GridUnitType.Star);
                // A single frame uses the reserved slot with its minimise control hidden.
                frameReserved.Navigate(collaps[0]);
                collaps[0].IsMinSizeAble = Visibility.Hidden;
            }
            else
            {
                //多余1组，重新布局
                Grid.SetColumnSpan(gdDpi, 3);
                // With several frames, the DPI and sensor grids narrow to three columns and the
                // frames are stacked in spFrame.
                Grid.SetColumnSpan(gdSensorProperty, 3);
                gdDpi.ColumnDefinitions[1].Width = new GridLength(10, GridUnitType.Star);
                gdSensorProperty.ColumnDefinitions[3].Width = new GridLength(0);
                gdSensorProperty.ColumnDefinitions[4].Width = new GridLength(0);
                for (int i = 0; i < collaps.Count; i++)
                {
                    Frame frameTemp = new Frame();
                    frameTemp.Navigate(collaps[i]);
                    // Bound by resource reference, the background follows theme changes.
                    frameTemp.SetResourceReference(Page.BackgroundProperty, "Theme.Color.Region.Translucent");
                    frameTemp.Margin = new Thickness(0, 0, 0, 10);
                    spFrame.Children.Add(frameTemp);
                    // With all five frames present, i = 3 and 4 are shrunk.
                    if (collaps.Count > 4)
                    {
                        //大于4组，加载后2次的需要缩减尺寸
                        if (i > 2)
                        {
                            collaps[i].SetMinSize(true);
                        }
                    }
                }
            }


        }


        protected override void SaveAllDpiConfig(int stage, bool isAllXY, bool backup = true, bool alwaysSetCommand = false)
        {
            // Any IDpi device passes this check; no indicator colours are fetched on this page.
            var ldDevice = fm as IDpi;
            if (ldDevice != null)
            {
                // The full table is sent when forced, when the stage changes, or when the
                // conversion below returns false.
                bool force = alwaysSetCommand;

                if (_currentDpi.ActiveStage != stage)
                {
                    _currentDpi.ActiveStage = (byte)stage;
                    force = true;
                }

                //是否需要为所有版块赋值
                bool bGotIt = DpiDataListToDpiParamList(DpiDataCurrent, ref _currentDpi.DpiValueList, _currentDpi.LevelCount, isAllXY);
                // The conversion writes DpiDataCurrent back into _currentDpi.DpiValueList by ref
                // before it is sent.
                force = force || !bGotIt;

                if (force)
                {
                    ldDevice.SetSensorDpi(_currentProfile.ProfileId, _currentDpi.ActiveStage, _currentDpi.DpiValueList, _currentDpi.LevelCount, true);
                }


                // Stage is one-based, so stage 2 selects slider entry 1; the combo index is
                // LevelCount - 1.
                SetSliderDataContext(stage - 1);
                DpiMode.Mode = _currentMode;
                cmbbxLevel.SelectedIndex = _currentDpi.LevelCount - 1;

                // With backup false, _TempDpi keeps its earlier snapshot.
                if (backup)
                {
                    _TempDpi.Copy(_currentDpi);
                }
            }
        }

        //保存当前选中DPI，只需要修改ActiveStage
        protected override void SaveSelectedDpiStage(int stage)
        {
            // Only an LdMouse is handled; any other device is ignored.
            var ldDevice = fm as LdMouse;
            if (ldDevice != null)
            {
                // SetDpiActive is sent only when the stage differs from the stored one.
                if (_currentDpi.ActiveStage != stage)
                {
                    _currentDpi.ActiveStage = (byte)stage;

                    ldDevice.SetDpiActive(_currentProfile.ProfileId, _currentDpi.ActiveStage, true);

                }

                SetSliderDataContext(stage - 1);
                DpiMode.Mode = _currentMode;
                // Only the active stage is mirrored into the backup.
                _TempDpi.ActiveStage = _currentDpi.ActiveStage;
            }
        }




        //保存当前选中dpi值
        protected override void SaveSelectedDpiValue(int stage, int mode)
        {
            var ldDevice = fm as LdMouse;
            if (ldDevice != null)
            {
                // Only the shared XY value is compared, against the X slot of the stage: stage 2
                // reads DpiValueList[2].
                if (DpiDataCurrent[stage - 1].XY != _currentDpi.DpiValueList[(stage - 1) * 2])
                {
                    // The single stage value goes out through SetDpiStageValue, then the list is
                    // updated with isAllXY true.
                    ldDevice.SetDpiStageValue(_currentProfile.ProfileId, (byte)stage, (int)DpiDataCurrent[stage - 1].XY, true);
                    DpiDataListToDpiParamList(DpiDataCurrent, ref _currentDpi.DpiValueList, _currentDpi.LevelCount, true);
                }
                SetSliderDataContext(stage - 1);
                DpiMode.Mode = _currentMode;
                // The backup is refreshed whether or not anything was sent.
                _TempDpi.Copy(_currentDpi);
            }
        }
    }
}
