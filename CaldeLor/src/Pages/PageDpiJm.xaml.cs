/*
 * Shows and saves DPI settings for the device held in fm, reading it as JmMouse, JmDevice or IDpi.
 * DpiParamListToDpiDataList turns a profile's flat X/Y list into one JmDpiData per stage, padding
 * any missing stages from _defaultDpi. SetUiLayout chooses extra settings frames from the device's
 * support flags and sizes the grids around how many were chosen. The three Save methods send
 * changed values to the device, then update the slider, DpiMode and the _TempDpi backup from
 * _currentDpi.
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
using System.Xml.Linq;
using System.Linq.Expressions;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageDpiJm.xaml 的交互逻辑
    /// </summary>
    public partial class PageDpiJm : PageDpiModule
    {
        /// <summary>
        /// InitializeComponent comes first so the named XAML controls exist before InitParam and
        /// InitPage run with the window and device.
        /// </summary>
        public PageDpiJm(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            InitParam(mainWindow, device);
            InitPage();

        }

        //优先加载2个X，若配置数值超过此数值，则自动增加数值
        protected override void DpiParamListToDpiDataList(ProfileDpiParam dpiParam, out List<DpiData> dpiDatas)
        {
            dpiDatas = new List<DpiData>();
            // DpiValueList is flat, with two entries per stage (X at i*2, Y at i*2+1), so xyCount
            // is the number of complete stages stored.
            int xyCount = dpiParam.DpiValueList.Count / 2;


            // Example: 6 entries give xyCount 3; with LevelCount 5 the loop appends the default
            // X/Y pairs of stages 3 and 4, making 10 entries. This changes the caller's dpiParam,
            // and _defaultDpi must hold at least LevelCount pairs.
            if (dpiParam.LevelCount > xyCount)
            {
                for (int i = xyCount; i < dpiParam.LevelCount; i++)
                {
                    //需要自动增加数值
                    dpiParam.DpiValueList.Add(_defaultDpi.DpiValueList[i * 2]);
                    dpiParam.DpiValueList.Add(_defaultDpi.DpiValueList[i * 2 + 1]);
                }
            }


            // The device's DpiDictionary values are copied into a new list for each stage below,
            // so no two JmDpiData objects share a list.
            var jmMouse = fm as JmMouse;

            for (int i = 0; i < dpiParam.LevelCount; i++)
            {
                DpiData dpiData;
                // Each stage gets its X and Y, its zero-based index, the shared MIN_DPI, MAX_DPI
                // and DPI_INTERVAL limits, and the default X of the same stage.
                JmDpiData jmdpi = new JmDpiData(dpiParam.DpiValueList[i * 2], dpiParam.DpiValueList[i * 2 + 1], i,
                   MIN_DPI, MAX_DPI, DPI_INTERVAL, _defaultDpi.DpiValueList[i * 2], new List<int>(jmMouse.DpiDictionary.Values));
                dpiData = jmdpi;
                dpiDatas.Add(dpiData);

            }
        }



        protected override void SetUiLayout()
        {
            frameReportRate.Navigate(new ReprotRateFrame(_mainWnd, fm, true, false));

            //框架
            frameMouseProperty.Navigate(new MousePropertyFrame(_mainWnd, fm, false, false));

            //根据具体设备决定显示哪些项目
            List<ParamFrameCollapsible> collaps = new List<ParamFrameCollapsible>();
            // Motion-sync and model frames need both sensor-adjust support on the sensor and
            // IsSensorAdjustVisible on the JmMouse.
            if ((fm as IDpi).SensorParam.IsSupportSensorAdjust)
            {
                if ((fm as JmMouse).IsSensorAdjustVisible)
                {
                    collaps.Add(new MotionSyncFrame(_mainWnd, fm, true, true));
                    collaps.Add(new ModelSelectedFrame(_mainWnd, fm, true, true));
                }
            }
            // The lifted frame is added only when lift is supported and sensor calibration is not.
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



            // The layout depends on how many optional frames were collected: none, exactly one, or
            // several (at most five here).
            if (collaps.Count == 0)
            {
                //全部加载1组框架
                Grid.SetColumnSpan(gdDpi, 5);
                // With nothing to show, the parameter scroll area is hidden and columns 3 and 4 of
                // the sensor grid get zero width.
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
                // A single frame goes into the reserved slot rather than the scroll list, and its
                // minimise control is hidden.
                frameReserved.Navigate(collaps[0]);
                collaps[0].IsMinSizeAble = Visibility.Hidden;
            }
            else
            {
                //多余1组，重新布局
                Grid.SetColumnSpan(gdDpi, 3);
                // With several frames, the DPI and sensor grids narrow to three columns, the DPI
                // grid's second column widens to 10 star, and the frames are stacked in spFrame.
                Grid.SetColumnSpan(gdSensorProperty, 3);
                gdDpi.ColumnDefinitions[1].Width = new GridLength(10, GridUnitType.Star);
                gdSensorProperty.ColumnDefinitions[3].Width = new GridLength(0);
                gdSensorProperty.ColumnDefinitions[4].Width = new GridLength(0);
                for (int i = 0; i < collaps.Count; i++)
                {
                    // Each page gets its own Frame host with the translucent theme background, set
                    // by resource reference so it follows theme changes, and a 10-unit bottom gap.
                    Frame frameTemp = new Frame();
                    frameTemp.Navigate(collaps[i]);
                    frameTemp.SetResourceReference(Page.BackgroundProperty, "Theme.Color.Region.Translucent");
                    frameTemp.Margin = new Thickness(0, 0, 0, 10);
                    spFrame.Children.Add(frameTemp);
                    // With five frames, i = 3 and 4 are shrunk; with four or fewer, none are.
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
            // Works through IDpi, so any device implementing it passes this check; the colour step
            // below reads fm as JmDevice instead.
            var jmDevice = fm as IDpi;
            if (jmDevice != null)
            {
                // The full DPI table is sent when the caller asks for it, when the active stage
                // changes, or when the conversion below returns false.
                bool force = alwaysSetCommand;

                if (_currentDpi.ActiveStage != stage)
                {
                    // Stage is one-based here; it is stored as a byte and turned into a zero-based
                    // index as stage - 1 further down.
                    _currentDpi.ActiveStage = (byte)stage;
                    force = true;
                }

                //是否需要为所有版块赋值
                bool bGotIt = DpiDataListToDpiParamList(DpiDataCurrent, ref _currentDpi.DpiValueList, _currentDpi.LevelCount, isAllXY);
                // DpiDataListToDpiParamList writes the slider values back into
                // _currentDpi.DpiValueList by ref, so the command below sends the updated list.
                force = force || !bGotIt;

                if (force)
                {
                    jmDevice.SetSensorDpi(_currentProfile.ProfileId, _currentDpi.ActiveStage, _currentDpi.DpiValueList, _currentDpi.LevelCount, true);
                }

                //获取DPI指示灯的各个颜色
                var m = fm as JmDevice;
                List<System.Windows.Media.Color> colors = new List<System.Windows.Media.Color>();
                // GetDPIStageColors fills colors for LevelCount stages; each becomes an opaque
                // brush, with the alpha forced to 255.
                m.GetDPIStageColors(ref colors, _currentDpi.LevelCount);
                // The slider index is zero-based: stage 3 selects entry 2.
                SetSliderDataContext(stage - 1);
                _dpiIndicatorColors.Clear();
                foreach (var c in colors)
                {
                    var brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, c.R, c.G, c.B));

                    _dpiIndicatorColors.Add(brush);
                }
                DpiMode.Mode = _currentMode;
                // The level combo box is zero-based too, so three levels select index 2.
                cmbbxLevel.SelectedIndex = _currentDpi.LevelCount - 1;

                // With backup false, the earlier _TempDpi snapshot is kept.
                if (backup)
                {
                    _TempDpi.Copy(_currentDpi);
                }
            }
        }

        //保存当前选中DPI，只需要修改ActiveStage
        protected override void SaveSelectedDpiStage(int stage)
        {
            // Only a JmMouse is handled; for any other device the method does nothing.
            var jmDevice = fm as JmMouse;
            if (jmDevice != null)
            {
                // Only a real stage change sends SetDpiActive; the DPI values themselves are not
                // resent.
                if (_currentDpi.ActiveStage != stage)
                {
                    _currentDpi.ActiveStage = (byte)stage;

                    jmDevice.SetDpiActive(_currentProfile.ProfileId, _currentDpi.ActiveStage, true);

                }

                SetSliderDataContext(stage - 1);
                DpiMode.Mode = _currentMode;
                // Only ActiveStage is written into the backup, so its stored DPI values stay as
                // they were.
                _TempDpi.ActiveStage = _currentDpi.ActiveStage;
            }
        }




        //保存当前选中dpi值
        protected override void SaveSelectedDpiValue(int stage, int mode)
        {
            var jmDevice = fm as JmMouse;
            if (jmDevice != null)
            {
                // With separate X/Y, both axes of the stage are compared; for example, stage 2
                // compares X with DpiValueList[2] and Y with DpiValueList[3].
                if (jmDevice.SensorParam.IsSeparetXY)
                {
                    if (DpiDataCurrent[stage - 1].X != _currentDpi.DpiValueList[(stage - 1) * 2] ||
                        DpiDataCurrent[stage - 1].Y != _currentDpi.DpiValueList[(stage - 1) * 2 + 1])
                    {

                        // Only this stage's pair is sent, then the whole list is updated from
                        // DpiDataCurrent with isAllXY false.
                        jmDevice.SetStageDpiValue(_currentProfile.ProfileId, (byte)stage, (int)DpiDataCurrent[stage - 1].X, (int)DpiDataCurrent[stage - 1].Y, true);
                        DpiDataListToDpiParamList(DpiDataCurrent, ref _currentDpi.DpiValueList, _currentDpi.LevelCount, false);
                    }
                }
                else
                {
                    // With a shared value, only the X slot of the stage is compared, and the
                    // update below passes isAllXY true.
                    if (DpiDataCurrent[stage - 1].XY != _currentDpi.DpiValueList[(stage - 1) * 2])
                    {
                        jmDevice.SetStageDpiValue(_currentProfile.ProfileId, (byte)stage, (int)DpiDataCurrent[stage - 1].XY, true);
                        DpiDataListToDpiParamList(DpiDataCurrent, ref _currentDpi.DpiValueList, _currentDpi.LevelCount, true);
                    }
                }


                SetSliderDataContext(stage - 1);
                DpiMode.Mode = _currentMode;
                // The backup is refreshed whether or not a value was sent.
                _TempDpi.Copy(_currentDpi);
            }
        }
    }
}
