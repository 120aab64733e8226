using BelteTor;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace CaldeLor.Pages
{
    /// <summary>
    /// The stages of the DPI page: the active stage, the level count and two values (X, Y) per
    /// level. DpiValueList is the list of the profile's DpiParam, so what the device stores there
    /// shows here.
    /// </summary>
    public class DpiStageParam
    {
        public byte ActiveStage;
        public int LevelCount;
        public List<int> DpiValueList = new List<int>();

        public void Copy(DpiStageParam param)
        {
            ActiveStage = param.ActiveStage;
            LevelCount = param.LevelCount;
            DpiValueList = new List<int>(param.DpiValueList);
        }
    }

    /// <summary>
    /// Base of the DPI pages (slot 4): the stage buttons, the level box, the whole-value or X/Y
    /// slider in frameXY and the frames of the sensor parameters that each page lays out in
    /// SetUiLayout. The pages send to their device in the Save* methods.
    /// </summary>
    public partial class PageDpiModule : NavigationPage
    {
        public delegate void ReportRateChangedEvent(int rate, bool isKey);
        /// <summary>
        /// A new report rate in Hz (isKey: changed by the mouse's own key, read it from the profile).
        /// </summary>
        public static ReportRateChangedEvent ReportRateChanged;

        public int MIN_DPI = 50;
        public int MAX_DPI = 26000;
        public int DPI_INTERVAL = 50;

        protected DpiStageParam _currentDpi = new DpiStageParam();
        protected DpiStageParam _TempDpi = new DpiStageParam();
        protected ProfileDpiParam _defaultDpi;
        protected List<DpiData> DpiDataCurrent = new List<DpiData>();
        protected UserMode DpiMode = new UserMode();
        protected UserModeIndex _currentMode = UserModeIndex.Custom;
        protected ObservableCollection<SolidColorBrush> _dpiIndicatorColors = new ObservableCollection<SolidColorBrush>();

        /// <summary>
        /// The frames take the main window by its own type.
        /// </summary>
        protected new MainWindow _mainWnd
        {
            get { return base._mainWnd as MainWindow; }
        }

        public override PageIndex PageId
        {
            get { return PageIndex.Dpi; }
        }

        /// <summary>
        /// Reads the sensor limits and the profile's stages, then builds the level box, the
        /// slider, the stage buttons and the page's frames.
        /// </summary>
        protected void InitPage()
        {
            IDpi dpiDevice = fm as IDpi;
            SensorParameter sensor = dpiDevice.SensorParam;
            if (sensor.MaxDpi > 0)
            {
                MIN_DPI = sensor.MinDpi;
                MAX_DPI = sensor.MaxDpi;
            }
            if (sensor.StepDpi > 0)
            {
                DPI_INTERVAL = sensor.StepDpi;
            }
            ProfileDpiParam dpiParam = _currentProfile.DpiParam;
            _defaultDpi = fm.ProfileDefalut != null ? fm.ProfileDefalut.DpiParam : dpiParam;
            List<DpiData> dpiDatas;
            DpiParamListToDpiDataList(dpiParam, out dpiDatas);
            DpiDataCurrent = dpiDatas;
            _currentDpi.ActiveStage = dpiParam.ActiveStage;
            _currentDpi.LevelCount = dpiParam.LevelCount;
            _currentDpi.DpiValueList = dpiParam.DpiValueList;
            _TempDpi.Copy(_currentDpi);

            cmbbxLevel.Items.Clear();
            for (int i = 1; i <= System.Math.Max(_defaultDpi.DpiValueList.Count / 2, dpiParam.LevelCount); i++)
            {
                cmbbxLevel.Items.Add(i);
            }
            cmbbxLevel.SelectedIndex = _currentDpi.LevelCount - 1;
            cmbbxLevel.SelectionChanged += cmbbxLevel_SelectionChanged;
            if (sensor.IsSeparetXY)
            {
                frameXY.Navigate(new DpiSliderXY(this, fm));
            }
            else
            {
                frameXY.Navigate(new DpiSliderAll(this, fm));
            }
            frameXY.LoadCompleted += (s, e) => SetSliderDataContext(_currentDpi.ActiveStage - 1);
            SetStageButtons();
            SetUiLayout();
            if (fm is JmDevice)
            {
                // Reads the stage colours of the DPI LED; the stages are unchanged, so nothing is sent.
                SaveAllDpiConfig(_currentDpi.ActiveStage, !sensor.IsSeparetXY);
            }
        }

        /// <summary>
        /// The profile's values as slider data, one entry per level (X at i*2, Y at i*2+1).
        /// </summary>
        protected virtual void DpiParamListToDpiDataList(ProfileDpiParam dpiParam, out List<DpiData> dpiDatas)
        {
            dpiDatas = new List<DpiData>();
            // Levels the stored list lacks take the default profile's values.
            for (int i = dpiParam.DpiValueList.Count / 2; i < dpiParam.LevelCount && i * 2 + 1 < _defaultDpi.DpiValueList.Count; i++)
            {
                dpiParam.DpiValueList.Add(_defaultDpi.DpiValueList[i * 2]);
                dpiParam.DpiValueList.Add(_defaultDpi.DpiValueList[i * 2 + 1]);
            }
            for (int i = 0; i < dpiParam.LevelCount && i * 2 + 1 < dpiParam.DpiValueList.Count; i++)
            {
                int defaultDpi = _defaultDpi.DpiValueList.Count > i * 2 ? _defaultDpi.DpiValueList[i * 2] : dpiParam.DpiValueList[i * 2];
                dpiDatas.Add(new DpiData(dpiParam.DpiValueList[i * 2], dpiParam.DpiValueList[i * 2 + 1], i,
                    MIN_DPI, MAX_DPI, DPI_INTERVAL, defaultDpi));
            }
        }

        /// <summary>
        /// Writes the slider data of levelCount levels into dpiList (the whole value for X and Y
        /// when isAllXY). True when dpiList already held every value, that is nothing changed.
        /// </summary>
        protected bool DpiDataListToDpiParamList(List<DpiData> dpiDatas, ref List<int> dpiList, int levelCount, bool isAllXY)
        {
            bool unchanged = true;
            for (int i = 0; i < levelCount && i < dpiDatas.Count; i++)
            {
                int x = (int)(isAllXY ? dpiDatas[i].XY : dpiDatas[i].X);
                int y = (int)(isAllXY ? dpiDatas[i].XY : dpiDatas[i].Y);
                while (dpiList.Count < i * 2 + 2)
                {
                    dpiList.Add(0);
                    unchanged = false;
                }
                if (dpiList[i * 2] != x || dpiList[i * 2 + 1] != y)
                {
                    dpiList[i * 2] = x;
                    dpiList[i * 2 + 1] = y;
                    unchanged = false;
                }
            }
            return unchanged;
        }

        /// <summary>
        /// Shows the stage at index (0-based) in the slider and marks its button.
        /// </summary>
        protected void SetSliderDataContext(int index)
        {
            DpiSlider slider = frameXY.Content as DpiSlider;
            if (slider != null && index >= 0 && index < DpiDataCurrent.Count)
            {
                slider.SetSliderDataContext(DpiDataCurrent[index]);
            }
            for (int i = 0; i < spStage.Children.Count; i++)
            {
                RadioButton button = spStage.Children[i] as RadioButton;
                button.IsChecked = i == index;
                button.Visibility = i < _currentDpi.LevelCount ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        void SetStageButtons()
        {
            spStage.Children.Clear();
            for (int i = 0; i < DpiDataCurrent.Count; i++)
            {
                RadioButton button = new RadioButton();
                button.Content = (i + 1).ToString();
                button.Tag = i + 1;
                button.Margin = new Thickness(5, 0, 5, 0);
                button.Click += (s, e) => SaveSelectedDpiStage((int)((RadioButton)s).Tag);
                if (fm is JmDevice)
                {
                    // The stage's DPI LED colour (_dpiIndicatorColors[i]); a click picks a new one.
                    Button color = new Button { Width = 16, Height = 10, Margin = new Thickness(5, 0, 0, 0), Tag = i + 1 };
                    color.SetBinding(Control.BackgroundProperty, new Binding("[" + i + "]") { Source = _dpiIndicatorColors });
                    color.Click += (s, e) => PickStageColor((int)((Button)s).Tag);
                    button.Content = new StackPanel { Orientation = Orientation.Horizontal, Children = { new TextBlock { Text = (i + 1).ToString() }, color } };
                }
                spStage.Children.Add(button);
            }
        }

        /// <summary>
        /// Makes stage (1-based) the active one and opens WndPickColor on its colour, which
        /// SetPickColor then gives to that stage.
        /// </summary>
        void PickStageColor(int stage)
        {
            SaveSelectedDpiStage(stage);
            if (stage - 1 < _dpiIndicatorColors.Count)
            {
                new WndPickColor(this, _dpiIndicatorColors[stage - 1].Color) { Owner = Window.GetWindow(this) }.ShowDialog();
            }
        }

        void cmbbxLevel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int levelCount = cmbbxLevel.SelectedIndex + 1;
            if (levelCount < 1 || levelCount == _currentDpi.LevelCount)
            {
                return;
            }
            _currentDpi.LevelCount = levelCount;
            List<DpiData> dpiDatas;
            ProfileDpiParam dpiParam = new ProfileDpiParam();
            dpiParam.LevelCount = levelCount;
            dpiParam.DpiValueList = _currentDpi.DpiValueList;
            DpiParamListToDpiDataList(dpiParam, out dpiDatas);
            DpiDataCurrent = dpiDatas;
            SetStageButtons();
            int stage = System.Math.Min(_currentDpi.ActiveStage, levelCount);
            SaveAllDpiConfig(stage, frameXY.Content is DpiSliderAll, true, true);
        }

        /// <summary>
        /// A slider moved (tag 0 the whole value, 1 X, 2 Y): the active stage's data follows.
        /// </summary>
        public void DpiValueChanged(int tag, double value)
        {
            int index = _currentDpi.ActiveStage - 1;
            if (index < 0 || index >= DpiDataCurrent.Count)
            {
                return;
            }
            if (tag == 1)
            {
                DpiDataCurrent[index].X = value;
            }
            else if (tag == 2)
            {
                DpiDataCurrent[index].Y = value;
            }
            else
            {
                DpiDataCurrent[index].XY = value;
            }
        }

        /// <summary>
        /// A slider was let go on a new value: the active stage's value goes to the device.
        /// </summary>
        public void DpiSliderDragRelease(int tag, double value)
        {
            DpiValueChanged(tag, value);
            SaveSelectedDpiValue(_currentDpi.ActiveStage, tag);
        }

        protected virtual void SetUiLayout()
        {
        }

        protected virtual void SaveAllDpiConfig(int stage, bool isAllXY, bool backup = true, bool alwaysSetCommand = false)
        {
        }

        protected virtual void SaveSelectedDpiStage(int stage)
        {
        }

        protected virtual void SaveSelectedDpiValue(int stage, int mode)
        {
        }

        /// <summary>
        /// WndPickColor's colour: it becomes the active stage's indicator colour, and a Jm mouse
        /// is sent the stage colours.
        /// </summary>
        public void SetPickColor(Color color)
        {
            int stage = _currentDpi.ActiveStage - 1;
            if (stage < 0 || stage >= _dpiIndicatorColors.Count)
            {
                return;
            }
            _dpiIndicatorColors[stage] = new SolidColorBrush(color);
            JmDevice jm = fm as JmDevice;
            if (jm != null)
            {
                List<Color> colors = new List<Color>();
                foreach (SolidColorBrush brush in _dpiIndicatorColors)
                {
                    colors.Add(brush.Color);
                }
                jm.SetDPIStageColors(colors);
            }
        }
    }
}
