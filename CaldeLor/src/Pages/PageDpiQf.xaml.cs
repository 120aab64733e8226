/*
 * Shows and saves DPI settings for the device held in fm, reading it as IDpi or QfMouse.
 * DpiParamListToDpiDataList pads a profile's flat X/Y list from _defaultDpi and builds one
 * QfDpiData per stage. SetUiLayout shows the report-rate and mouse-property frames and takes the
 * layout with no optional frames. The save methods send changes, and here a stage change also
 * sends the whole DPI list. Each save then updates the slider, DpiMode and the _TempDpi backup
 * from _currentDpi.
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
    /// PageDpiQf.xaml 的交互逻辑
    /// </summary>
    public partial class PageDpiQf : PageDpiModule
    {
        /// <summary>
        /// InitializeComponent must run before InitParam and InitPage so the named controls exist.
        /// </summary>
        public PageDpiQf(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            InitParam(mainWindow, device);
            InitPage();

        }

       

        //优先加载2个X，若配置数值超过此数值，则自动增加数值
        protected override void DpiParamListToDpiDataList(ProfileDpiParam dpiParam, out List<DpiData> dpiDatas)
        {
            dpiDatas = new List<DpiData>();
            // The list holds X at i*2 and Y at i*2+1, so xyCount is the number of stored pairs.
            int xyCount = dpiParam.DpiValueList.Count / 2;


            // Example: 2 entries and LevelCount 3 give xyCount 1, so default pairs for stages 1
            // and 2 are appended, making 6 entries. dpiParam is changed in place, and _defaultDpi
            // needs at least LevelCount pairs.
            if (dpiParam.LevelCount > xyCount)
            {
                for (int i = xyCount; i < dpiParam.LevelCount; i++)
                {
                    //需要自动增加数值
                    dpiParam.DpiValueList.Add(_defaultDpi.DpiValueList[i * 2]);
                    dpiParam.DpiValueList.Add(_defaultDpi.DpiValueList[i * 2 + 1]);
                }
            }

            // The DpiDictionary values are copied into a new list for each stage below.
            var jmMouse = fm as QfMouse;

            for (int i = 0; i < dpiParam.LevelCount; i++)
            {
                DpiData dpiData;
                // Each stage gets its X, Y, zero-based index, the shared limits and the default X
                // of that stage.
                QfDpiData jmdpi = new QfDpiData(dpiParam.DpiValueList[i * 2], dpiParam.DpiValueList[i * 2 + 1], i,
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

            // Only the two fixed frames above are shown; this list receives no entries.
            List<ParamFrameCollapsible> collaps = new List<ParamFrameCollapsible>();
            _ = (fm as IDpi).SensorParam.IsSupportSensorAdjust;
            if (fm.IsSupportLifted)
            {
                _ = fm.IsSupportSensorCalibrate;
            }
            _ = fm.IsSupprotLongDistanceMode;
            _ = fm.IsSupportResponseTime;


            // With collaps empty, this branch sets the layout: the scroll area is hidden and
            // columns 3 and 4 of the sensor grid get zero width.
            if (collaps.Count == 0)
            {
                //全部加载1组框架
                Grid.SetColumnSpan(gdDpi, 5);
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
                // A single frame would use the reserved slot with its minimise control hidden.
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
                    // Bound by resource reference, the background follows theme changes.
                    frameTemp.SetResourceReference(Page.BackgroundProperty, "Theme.Color.Region.Translucent");
                    frameTemp.Margin = new Thickness(0, 0, 0, 10);
                    spFrame.Children.Add(frameTemp);
                    // Above four frames, i = 3 onward would be shrunk.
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
            // Any IDpi device passes this check; no indicator colours are fetched here.
            var qfDevice = fm as IDpi;
            if (qfDevice != null)
            {
                // The full table goes out when forced, when the stage changes, or when the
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
                    qfDevice.SetSensorDpi(_currentProfile.ProfileId, _currentDpi.ActiveStage, _currentDpi.DpiValueList, _currentDpi.LevelCount, true);
                }

                // Stage is one-based, so stage 1 selects slider entry 0; the combo index is
                // LevelCount - 1.
                SetSliderDataContext(stage - 1);
                DpiMode.Mode = _currentMode;
                cmbbxLevel.SelectedIndex = _currentDpi.LevelCount - 1;

                // With backup false, the earlier _TempDpi snapshot stays.
                if (backup)
                {
                    _TempDpi.Copy(_currentDpi);
                }
            }
        }

        //保存当前选中DPI，只需要修改ActiveStage
        protected override void SaveSelectedDpiStage(int stage)
        {
            // Only a QfMouse is handled; any other device is ignored.
            var qfDevice = fm as QfMouse;
            if (qfDevice != null)
            {
                if (_currentDpi.ActiveStage != stage)
                {
                    _currentDpi.ActiveStage = (byte)stage;

                    // Unlike the other pages, this SetDpiActive call also passes the current DPI
                    // list and level count along with the new stage.
                    qfDevice.SetDpiActive(_currentProfile.ProfileId, _currentDpi.ActiveStage, _currentDpi.DpiValueList, _currentDpi.LevelCount, true);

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
            var lfDevice = fm as QfMouse;
            if (lfDevice != null)
            {


                // Only the shared XY value is compared, against the X slot of the stage: stage 3
                // reads DpiValueList[4].
                if (DpiDataCurrent[stage - 1].XY != _currentDpi.DpiValueList[(stage - 1) * 2])
                {
                    // One stage's value is sent, then the whole list is updated from
                    // DpiDataCurrent with isAllXY true.
                    lfDevice.SetStageDpiValue(_currentProfile.ProfileId, (byte)stage, (int)DpiDataCurrent[stage - 1].XY, true);
                    DpiDataListToDpiParamList(DpiDataCurrent, ref _currentDpi.DpiValueList, _currentDpi.LevelCount, true);
                }
                SetSliderDataContext(stage - 1);
                DpiMode.Mode = _currentMode;
                // The backup is refreshed whether or not a value was sent.
                _TempDpi.Copy(_currentDpi);
            }
        }
    }
}
