/*
 * Shows and saves DPI settings for the device held in fm, much as the other DPI pages do, but
 * without a report-rate frame and without optional settings frames. DpiParamListToDpiDataList pads
 * a profile's flat X/Y list from _defaultDpi and builds one JmDpiData per stage. SetUiLayout
 * widens the mouse-property frame and always takes the empty layout. The Save methods send changed
 * values through IDpi or JmMouse, rebuild the indicator brushes from JmDevice colours, and update
 * the slider, level combo and _TempDpi backup; per-stage saves also write debug traces.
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
    /// PageDpiJmV2.xaml 的交互逻辑
    /// </summary>
    public partial class PageDpiJmV2 : PageDpiModule
    {
        /// <summary>
        /// The XAML controls are built before InitParam and InitPage receive the window and device.
        /// </summary>
        public PageDpiJmV2(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            InitParam(mainWindow, device);
            InitPage();
        
        }


        //优先加载2个X，若配置数值超过此数值，则自动增加数值
        protected override void DpiParamListToDpiDataList(ProfileDpiParam dpiParam, out List<DpiData> dpiDatas)
        {
            dpiDatas = new List<DpiData>();
            // Two list entries per stage, X at i*2 and Y at i*2+1; xyCount counts the complete
            // pairs.
            int xyCount = dpiParam.DpiValueList.Count / 2;


            // Example: 4 entries with LevelCount 4 give xyCount 2, so default pairs for stages 2
            // and 3 are appended, making 8 entries. The caller's dpiParam is changed in place.
            if (dpiParam.LevelCount > xyCount)
            {
                for (int i = xyCount; i < dpiParam.LevelCount; i++)
                {
                    //需要自动增加数值
                    dpiParam.DpiValueList.Add(_defaultDpi.DpiValueList[i * 2]);
                    dpiParam.DpiValueList.Add(_defaultDpi.DpiValueList[i * 2 + 1]);
                }
            }

            // The DpiDictionary values are copied into a new list for each stage inside the loop.
            var jmMouse = fm as JmMouse;

            for (int i = 0; i < dpiParam.LevelCount; i++)
            {
                DpiData dpiData;
                // Each stage gets its X, Y, zero-based index, the shared limits and the default X
                // of that stage.
                JmDpiData jmdpi = new JmDpiData(dpiParam.DpiValueList[i * 2], dpiParam.DpiValueList[i * 2 + 1], i,
                   MIN_DPI, MAX_DPI, DPI_INTERVAL, _defaultDpi.DpiValueList[i * 2], new List<int>(jmMouse.DpiDictionary.Values));
                dpiData = jmdpi;
                dpiDatas.Add(dpiData);

            }
        }

        protected override void SetUiLayout()
        {

            // The report-rate frame is hidden, and the mouse-property frame moves to column 0 and
            // spans four columns across that area.
            frameReportRate.Visibility = Visibility.Hidden;
            Grid.SetColumn(frameMouseProperty, 0);
            Grid.SetColumnSpan(frameMouseProperty, 4);


            //框架
            frameMouseProperty.Navigate(new MousePropertyFrame(_mainWnd, fm, false, false));

            // Nothing is added to this list, so the count stays zero and the first branch below
            // sets the layout.
            List<ParamFrameCollapsible> collaps = new List<ParamFrameCollapsible>();


            if (collaps.Count == 0)
            {
                //全部加载1组框架
                Grid.SetColumnSpan(gdDpi, 5);
                // The parameter scroll area is hidden and columns 3 and 4 of the sensor grid get
                // zero width.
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
                // A lone frame would go into the reserved slot with its minimise control hidden.
                frameReserved.Navigate(collaps[0]);
                collaps[0].IsMinSizeAble = Visibility.Hidden;
            }
            else
            {
                //多余1组，重新布局
                Grid.SetColumnSpan(gdDpi, 3);
                // Several frames would narrow both grids to three columns and stack the frames in
                // spFrame.
                Grid.SetColumnSpan(gdSensorProperty, 3);
                gdDpi.ColumnDefinitions[1].Width = new GridLength(10, GridUnitType.Star);
                gdSensorProperty.ColumnDefinitions[3].Width = new GridLength(0);
                gdSensorProperty.ColumnDefinitions[4].Width = new GridLength(0);
                for (int i = 0; i < collaps.Count; i++)
                {
                    Frame frameTemp = new Frame();
                    frameTemp.Navigate(collaps[i]);
                    // The background is set by resource reference, so it follows theme changes.
                    frameTemp.SetResourceReference(Page.BackgroundProperty, "Theme.Color.Region.Translucent");
                    frameTemp.Margin = new Thickness(0, 0, 0, 10);
                    spFrame.Children.Add(frameTemp);
                    // Above four frames, i = 3 onward are shrunk; five frames shrink indices 3 and
                    // 4.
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
            // Any IDpi device passes this check; the colour step below reads fm as JmDevice.
            var jmDevice = fm as IDpi;
            if (jmDevice != null)
            {
                // The whole table is sent if the caller forces it, the active stage changes, or
                // the conversion returns false.
                bool force = alwaysSetCommand;

                if (_currentDpi.ActiveStage != stage)
                {
                    _currentDpi.ActiveStage = (byte)stage;
                    force = true;
                }

                //是否需要为所有clolor赋值
                bool bGotIt = DpiDataListToDpiParamList(DpiDataCurrent, ref _currentDpi.DpiValueList, _currentDpi.LevelCount, isAllXY);
                // The conversion writes DpiDataCurrent back into _currentDpi.DpiValueList by ref
                // before that list is sent.
                force = force || !bGotIt;

                if (force)
                {
                    jmDevice.SetSensorDpi(_currentProfile.ProfileId, _currentDpi.ActiveStage, _currentDpi.DpiValueList, _currentDpi.LevelCount, true);
                }

                //获取DPI指示灯的各个颜色
                var m = fm as JmDevice;
                List<System.Windows.Media.Color> colors = new List<System.Windows.Media.Color>();
                // Colours are fetched for LevelCount stages and turned into opaque brushes, with
                // the alpha forced to 255.
                m.GetDPIStageColors(ref colors, _currentDpi.LevelCount);
                _dpiIndicatorColors.Clear();
                foreach (var c in colors)
                {
                    var brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, c.R, c.G, c.B));

                    _dpiIndicatorColors.Add(brush);
                }


                // The stage is one-based, so stage 1 selects slider entry 0; the level combo
                // likewise uses LevelCount - 1.
                SetSliderDataContext(stage - 1);
                DpiMode.Mode = _currentMode;
                cmbbxLevel.SelectedIndex = _currentDpi.LevelCount - 1;

                // Without backup, the previous _TempDpi snapshot is kept.
                if (backup)
                {
                    _TempDpi.Copy(_currentDpi);
                }
            }
        }

        //保存当前选中DPI，只需要修改ActiveStage
        protected override void SaveSelectedDpiStage(int stage)
        {
            // Only a JmMouse is handled; any other device is ignored.
            var jmDevice = fm as JmMouse;
            if (jmDevice != null)
            {
                // SetDpiActive is sent only when the stage actually changes.
                if (_currentDpi.ActiveStage != stage)
                {
                    _currentDpi.ActiveStage = (byte)stage;

                    jmDevice.SetDpiActive(_currentProfile.ProfileId, _currentDpi.ActiveStage, true);

                }

                SetSliderDataContext(stage - 1);
                DpiMode.Mode = _currentMode;
                // Only the active stage is mirrored into the backup, not the DPI values.
                _TempDpi.ActiveStage = _currentDpi.ActiveStage;
            }
        }




        //保存当前选中dpi值
        protected override void SaveSelectedDpiValue(int stage, int mode)
        {
            // For a non-JmMouse device nothing is saved.
            var jmDevice = fm as JmMouse;
            if (jmDevice != null)
            {
                if (jmDevice.SensorParam.IsSeparetXY)
                {
                    // Logs the slider X/Y and the stored X/Y of the stage before they are
                    // compared.
                    DebugEx.DebugString(string.Format("检查参数对比 DpiDataCurrentX:{0},DpiDataCurrentY:{1},DpiValueListX:{2},DpiValueListY:{3}",
                        (int)DpiDataCurrent[stage - 1].X, (int)DpiDataCurrent[stage - 1].Y, _currentDpi.DpiValueList[(stage - 1) * 2], _currentDpi.DpiValueList[(stage - 1) * 2 + 1]));

                    // For example, stage 3 compares against DpiValueList[4] and DpiValueList[5];
                    // any difference triggers a save.
                    if (DpiDataCurrent[stage - 1].X != _currentDpi.DpiValueList[(stage - 1) * 2] ||
                        DpiDataCurrent[stage - 1].Y != _currentDpi.DpiValueList[(stage - 1) * 2 + 1])
                    {
                        DebugEx.DebugString(string.Format("检查参数设置 x:{0},y:{1}", (int)DpiDataCurrent[stage - 1].X, (int)DpiDataCurrent[stage - 1].Y));
                        // Only this stage's pair is sent, then the full list is updated with
                        // isAllXY false.
                        jmDevice.SetStageDpiValue(_currentProfile.ProfileId, (byte)stage, (int)DpiDataCurrent[stage - 1].X, (int)DpiDataCurrent[stage - 1].Y, true);
                        DpiDataListToDpiParamList(DpiDataCurrent, ref _currentDpi.DpiValueList, _currentDpi.LevelCount, false);
                    }
                }
                else
                {
                    // With a shared value, only the X slot is compared, and the update passes
                    // isAllXY true.
                    if (DpiDataCurrent[stage - 1].XY != _currentDpi.DpiValueList[(stage - 1) * 2])
                    {
                        jmDevice.SetStageDpiValue(_currentProfile.ProfileId, (byte)stage, (int)DpiDataCurrent[stage - 1].XY, true);
                        DpiDataListToDpiParamList(DpiDataCurrent, ref _currentDpi.DpiValueList, _currentDpi.LevelCount, true);
                    }
                }


                SetSliderDataContext(stage - 1);
                DpiMode.Mode = _currentMode;
                // The backup is refreshed even when nothing was sent.
                _TempDpi.Copy(_currentDpi);
            }
        }
    }
}
