/*
 * DPI page for a device used through IDpi. SetUiLayout fills the report-rate and mouse-property
 * frames and then lays out zero, one or two optional sensor frames. SaveAllDpiConfig sends the
 * active stage and DPI list to the device when they changed, refreshes the slider binding and
 * level combo box, and can snapshot the state into _TempDpi. Stage and value selection both route
 * to it.
 */
using BelteTor;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CaldeLor.Pages
{
    public class PageDpiTg : PageDpiModule
    {
        public PageDpiTg(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            InitParam(mainWindow, device);
            InitPage();
        }
        /// <summary>
        /// 根据设备是否可校准、是否有回报率、是否抬起、是否优化角度、灯珠数量布局界面
        /// </summary>
        protected override void SetUiLayout()
        {
            // Both frames are always shown, whichever optional frames are added below.
            frameReportRate.Navigate(new ReprotRateFrame(_mainWnd, fm, true, false));
            frameMouseProperty.Navigate(new MousePropertyFrame(_mainWnd, fm, false, false));
            // Holds the optional frames: motion sync if the sensor allows adjustment, and the
            // lifted frame only when lifting is supported without calibration.
            List<ParamFrameCollapsible> frame = new List<ParamFrameCollapsible>();
            // Motion sync and lift-off distance, so the count can be 0, 1 or 2.
            if (((IDpi)fm).SensorParam.IsSupportSensorAdjust)
            {
                frame.Add(new MotionSyncFrame(_mainWnd, fm, true, true));
            }
            if (fm.IsSupportLifted && !fm.IsSupportSensorCalibrate)
            {
                frame.Add(new LiftedFrame(_mainWnd, fm, true, true));
            }
            if (frame.Count == 0)
            {
                // With no frames the DPI grid takes all five columns, the parameter scroll area is
                // hidden and sensor-grid columns 3 and 4 collapse to zero width.
                Grid.SetColumnSpan(gdDpi, 5);//dpi
                svParam.Visibility = Visibility.Collapsed;
                gdDpi.ColumnDefinitions[1].Width = new GridLength(5, GridUnitType.Star);
                gdSensorProperty.ColumnDefinitions[3].Width = new GridLength(0);
                gdSensorProperty.ColumnDefinitions[4].Width = new GridLength(0);
            }
            else if (frame.Count == 1)
            {
                // One frame is hosted in frameReserved with its minimize control hidden; the
                // sensor grid keeps columns 3 and 4.
                Grid.SetColumnSpan(gdDpi, 5);
                svParam.Visibility = Visibility.Collapsed;
                gdDpi.ColumnDefinitions[1].Width = new GridLength(5, GridUnitType.Star);
                frameReserved.Navigate(frame[0]);
                frame[0].IsMinSizeAble = Visibility.Hidden;
            }
            else
            {
                // Two frames go into spFrame as stacked Frames, so the DPI and sensor grids span
                // three columns and make room for svParam.
                Grid.SetColumnSpan(gdDpi, 3);
                Grid.SetColumnSpan(gdSensorProperty, 3);
                gdDpi.ColumnDefinitions[1].Width = new GridLength(10, GridUnitType.Star);
                gdSensorProperty.ColumnDefinitions[3].Width = new GridLength(0);
                gdSensorProperty.ColumnDefinitions[4].Width = new GridLength(0);
                for (int i = 0; i < frame.Count; i++)
                {
                    Frame frm = new Frame();
                    frm.Navigate(frame[i]);
                    frm.SetResourceReference(Page.BackgroundProperty, "Theme.Color.Region.Translucent");
                    frm.Margin = new Thickness(0, 0, 0, 10);
                    spFrame.Children.Add(frm);
                    if (frame.Count > 4 && i > 2)
                    {
                        frame[i].SetMinSize(true);
                    }
                }
            }
        }

        /// <summary>
        /// 某档位的灯数变化导致某一方向上整体或者xy的dpi值变化，
        /// 由于档位dpi值小于下限会自动反馈调整为下一档位的值，而下一档位dpi值小于下限也会自动反馈调整
        /// 直到档位dpi值等于等于下限，因此变化反馈时不需要调节X或Y的最大值
        /// 
        /// 涉及到切档、删档、增档、切换灯数、切换模式（整体或者xy），
        /// 导致某一档位所有dpi值发生变化，首先需要刷新档位个数，然后刷新滑块等控件的值，同时保存相应档位、灯数等的dpi值
        /// 步骤一；先给滑块所有dpi值赋值，用于界面滑块值、XY值的显示，因此赋值完成点击鼠标才能正确显示xy值
        /// 步骤二、需要给下位机的值则需要特殊处理，比如空灯档则dpi上限应小于50，对应的档位dpi值也会反馈调整，
        /// 步骤三、将步骤一的临时值+上步骤二变更值供保存，然后点击灯数是通过临时值计算灯数，否则点击灯数灯珠likely与步骤一临时值的数量不同步！
        /// 
        /// 点击灯珠调节dpi上限值，变更空灯档dpi值为该上限，保存档位，如果已到最小5000，不再调节档位数量，
        /// </summary>
        /// <param name="stage"></param>
        /// <param name="isAllXY"></param>
        /// <param name="backup">点击灯珠待确认当前档位数量，backup设为false</param>
        protected override void SaveAllDpiConfig(int stage, bool isAllXY, bool backup = true, bool alwaysSetCommand = false)
        {
            IDpi fmTg = fm as IDpi;
            if (fmTg != null)
            {
                // alwaysSetCommand forces a send even when neither the stage nor the DPI list
                // changed.
                bool changed = alwaysSetCommand;
                if (_currentDpi.ActiveStage != (byte)stage)
                {
                    _currentDpi.ActiveStage = (byte)stage;
                    changed = true;
                }

                bool dpiValueChanged = DpiDataListToDpiParamList(DpiDataCurrent, ref _currentDpi.DpiValueList,
                    _currentDpi.LevelCount, isAllXY);
                // A false return from the list conversion also counts as a change and triggers a
                // send.
                changed = changed || !dpiValueChanged;

                if (changed)
                {
                    // Sends the profile id, active stage, DPI list and level count to the device
                    // in one call.
                    fmTg.SetSensorDpi(_currentProfile.ProfileId, _currentDpi.ActiveStage,
                        _currentDpi.DpiValueList, _currentDpi.LevelCount, true);
                }

                // The slider binding uses stage - 1, so stage 1 maps to 0.
                SetSliderDataContext(stage - 1);
                DpiMode.Mode = _currentMode;
                // The combo box is zero-based: 3 levels select index 2.
                cmbbxLevel.SelectedIndex = _currentDpi.LevelCount - 1;

                // With backup false, _TempDpi keeps its previous snapshot.
                if (backup)
                {
                    _TempDpi.Copy(_currentDpi);
                }
            }
        }

        protected override void SaveSelectedDpiStage(int stage)
        {
            // isAllXY is true when the combined slider is shown; backup is always taken here.
            SaveAllDpiConfig(stage, frameXY.Content is DpiSliderAll, true);
        }

        protected override void SaveSelectedDpiValue(int stage, int mode)
        {
            // The mode argument is not used; this behaves the same as SaveSelectedDpiStage.
            SaveAllDpiConfig(stage, frameXY.Content is DpiSliderAll, true);
        }
    }
}
