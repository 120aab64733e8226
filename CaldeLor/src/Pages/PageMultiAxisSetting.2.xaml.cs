/*
 * Shows one button per axis the device reports through IMultiAxisAdjust and forwards a click to
 * PageTravelBase.AxisTypeSelectChanged. Each reported int index is translated by AnalysisAxisParam
 * into an AxisParam carrying a localized name, short name, colors and MagneticAxisType.
 * AddAxisParam then adds buttons grouped as T axes, J axes, G axes and Z axes. Within a group,
 * buttons keep the device's order. The buttons are built in the constructor and rebuilt on a
 * language change while the page is loaded, which refreshes the localized names and the
 * language-dependent widths.
 */
using BelteTor;
using LangLibrary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageMultiAxisSetting.xaml 的交互逻辑
    /// </summary>
    public partial class PageMultiAxisSetting : Page
    {
        /// <summary>
        /// Read from the travel page once in the constructor. Every build reads it again to test
        /// for IMultiAxisAdjust.
        /// </summary>
        DeviceBase _device;
        public PageTravelBase.AxisParam[] AxisParams;
        /// <summary>
        /// InitPage runs here rather than on Loaded, so the buttons exist before the page is first
        /// shown.
        /// </summary>
        public PageMultiAxisSetting(PageTravelBase pageTravel, PageMAFunction pageMAFunction)
        {
            InitializeComponent();
            _device = pageTravel.Device;
            this.Loaded += PageMultiAxisSetting_Loaded;
            this.Unloaded += PageMultiAxisSetting_Unloaded;
            InitPage();
        }

        /// <summary>
        /// Only language changes are handled; nothing here depends on the theme.
        /// </summary>
        private void PageMultiAxisSetting_Loaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged += LanguageChanged;
        }
        public void LanguageChanged()
        {
            InitPage();
        }
        /// <summary>
        /// Removing the handler stops Global from rebuilding this page's buttons after it is
        /// unloaded.
        /// </summary>
        private void PageMultiAxisSetting_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= LanguageChanged;
        }

        public void InitPage()
        {
            AddAxisParam();
        }
        /// <summary>
        /// Rebuilds wpContent from the device's supported axis indices. With indices {3, 0, 1, 8},
        /// the params are T2, T1, J1 and Z1, and the buttons appear as T2, T1 (the T group in array
        /// order), then J1, then Z1. An empty array leaves an empty panel, and a repeated index
        /// produces a repeated button.
        /// </summary>
        public void AddAxisParam()
        {
            IMultiAxisAdjust multiAxis = _device as IMultiAxisAdjust;
            // A device without IMultiAxisAdjust leaves the panel exactly as it was, not cleared.
            if (multiAxis != null)
            {
                wpContent.Children.Clear();
                var magneticType = multiAxis.SupportAxisTypes;
                int magneticCount = magneticType.Length;
                // Same length and order as the index array, so group order inside each loop
                // follows the device's listing.
                PageTravelBase.AxisParam[] magneticTypeButton = new PageTravelBase.AxisParam[magneticCount];
                for (int i = 0; i < magneticCount; i++)
                {
                    PageTravelBase.AxisParam tagParam = new PageTravelBase.AxisParam();
                    AnalysisAxisParam(ref tagParam, magneticType[i]);
                    magneticTypeButton[i] = tagParam;
                }
                //添加T轴按钮
                foreach (var param in magneticTypeButton)
                {
                    // First group: T1, T2 and T3. Each of the four loops below repeats this button
                    // setup, differing only in which types it accepts.
                    if (param.Type == MagneticAxisType.T1 || param.Type == MagneticAxisType.T2 || param.Type == MagneticAxisType.T3)
                    {
                        Button _button = new Button();
                        // English gets 180-wide buttons and every other language 220; the height
                        // stays 60 either way.
                        if (LangLibrary.Language.LangId == LangLibrary.LanguageIndex.English)
                        {
                            _button.Width = 180;
                            _button.Height = 60;
                        }
                        else
                        {
                            _button.Width = 220;
                            _button.Height = 60;
                        }
                        // The 10-unit left margin spaces each button from the one before it in the
                        // panel.
                        _button.Margin = new Thickness(10, 0, 0, 0);
                        _button.Style = (Style)FindResource("AxisButtonStyle");
                        // The axis color fills the background and the axis fore color draws the
                        // border.
                        _button.Background = new SolidColorBrush((System.Windows.Media.Color)param.AxisColor);
                        _button.BorderBrush = new SolidColorBrush((System.Windows.Media.Color)param.AxisForeColor);
                        // Button_Click reads the axis back from DataContext, so this assignment is
                        // what ties a button to its axis.
                        _button.DataContext = param;
                        _button.Click += Button_Click;
                        wpContent.Children.Add(_button);
                    }
                }
                //添加J轴按钮
                foreach (var param in magneticTypeButton)
                {
                    // Second group: J1, J2 and J3, placed after every T button.
                    if (param.Type == MagneticAxisType.J1 || param.Type == MagneticAxisType.J2 || param.Type == MagneticAxisType.J3)
                    {
                        Button _button = new Button();
                        if (LangLibrary.Language.LangId == LangLibrary.LanguageIndex.English)
                        {
                            _button.Width = 180;
                            _button.Height = 60;
                        }
                        else
                        {
                            _button.Width = 220;
                            _button.Height = 60;
                        }
                        _button.Margin = new Thickness(10, 0, 0, 0);
                        _button.Style = (Style)FindResource("AxisButtonStyle");
                        _button.Background = new SolidColorBrush((System.Windows.Media.Color)param.AxisColor);
                        _button.BorderBrush = new SolidColorBrush((System.Windows.Media.Color)param.AxisForeColor);
                        _button.DataContext = param;
                        _button.Click += Button_Click;
                        wpContent.Children.Add(_button);
                    }
                }
                //添加G轴按钮
                foreach (var param in magneticTypeButton)
                {
                    // Third group: G1 and G2.
                    if (param.Type == MagneticAxisType.G1 || param.Type == MagneticAxisType.G2)
                    {
                        Button _button = new Button();
                        if (LangLibrary.Language.LangId == LangLibrary.LanguageIndex.English)
                        {
                            _button.Width = 180;
                            _button.Height = 60;
                        }
                        else
                        {
                            _button.Width = 220;
                            _button.Height = 60;
                        }
                        _button.Margin = new Thickness(10, 0, 0, 0);
                        _button.Style = (Style)FindResource("AxisButtonStyle");
                        _button.Background = new SolidColorBrush((System.Windows.Media.Color)param.AxisColor);
                        _button.BorderBrush = new SolidColorBrush((System.Windows.Media.Color)param.AxisForeColor);
                        _button.DataContext = param;
                        _button.Click += Button_Click;
                        wpContent.Children.Add(_button);
                    }
                }
                //添加Z轴按钮
                foreach (var param in magneticTypeButton)
                {
                    // Last group: Z1 and Z2.
                    if (param.Type == MagneticAxisType.Z1 || param.Type == MagneticAxisType.Z2)
                    {
                        Button _button = new Button();
                        if (LangLibrary.Language.LangId == LangLibrary.LanguageIndex.English)
                        {
                            _button.Width = 180;
                            _button.Height = 60;
                        }
                        else
                        {
                            _button.Width = 220;
                            _button.Height = 60;
                        }
                        _button.Margin = new Thickness(10, 0, 0, 0);
                        _button.Style = (Style)FindResource("AxisButtonStyle");
                        _button.Background = new SolidColorBrush((System.Windows.Media.Color)param.AxisColor);
                        _button.BorderBrush = new SolidColorBrush((System.Windows.Media.Color)param.AxisForeColor);
                        _button.DataContext = param;
                        _button.Click += Button_Click;
                        wpContent.Children.Add(_button);
                    }
                }
            }
        }
        /// <summary>
        /// Forwards the clicked axis to the static PageTravelBase.AxisTypeSelectChanged. A button
        /// without an AxisParam context does nothing.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button _button = sender as Button;
            PageTravelBase.AxisParam param = _button.DataContext as PageTravelBase.AxisParam;
            if (param != null)
            {
                // With no subscriber the delegate is null, so a click is dropped rather than
                // invoked.
                if (PageTravelBase.AxisTypeSelectChanged != null)
                {
                    PageTravelBase.AxisTypeSelectChanged(param);
                }
            }
        }
        /// <summary>
        /// Maps a device axis index to the axis's display data: 0 T1, 1 J1, 2 G1, 3 T2, 4 T3, 5 J2,
        /// 6 J3, 7 G2, 8 Z1, 9 Z2.
        /// </summary>
        public void AnalysisAxisParam(ref PageTravelBase.AxisParam axisParam, int index)
        {
            switch (index)
            {
                case 0:
                    axisParam.AxisName = Language.GetText(LangKey.JoyStick_Angle_Axis_T1);
                    axisParam.AxisShortName = "T1";
                    // Every axis uses alpha 204, and the axes of one letter share one background
                    // and one border color (T red, J green, G blue, Z purple).
                    axisParam.AxisColor = System.Windows.Media.Color.FromArgb(204, 217, 207, 197);
                    axisParam.AxisForeColor = Colors.Red;
                    axisParam.Type = MagneticAxisType.T1;
                    break;
                case 1:
                    axisParam.AxisName = Language.GetText(LangKey.JoyStick_Angle_Axis_J1);
                    axisParam.AxisShortName = "J1";
                    axisParam.Type = MagneticAxisType.J1;
                    axisParam.AxisColor = System.Windows.Media.Color.FromArgb(204, 210, 181, 165);
                    axisParam.AxisForeColor = Colors.Green;
                    break;
                case 2:
                    axisParam.AxisName = Language.GetText(LangKey.JoyStick_Angle_Axis_G1);
                    axisParam.AxisShortName = "G1";
                    axisParam.Type = MagneticAxisType.G1;
                    axisParam.AxisColor = System.Windows.Media.Color.FromArgb(204, 203, 220, 225);
                    axisParam.AxisForeColor = Colors.Blue;
                    break;
                case 3:
                    axisParam.AxisName = Language.GetText(LangKey.JoyStick_Angle_Axis_T2);
                    axisParam.AxisShortName = "T2";
                    axisParam.Type = MagneticAxisType.T2;
                    axisParam.AxisColor = System.Windows.Media.Color.FromArgb(204, 217, 207, 197);
                    axisParam.AxisForeColor = Colors.Red;
                    break;
                case 4:
                    axisParam.AxisName = Language.GetText(LangKey.JoyStick_Angle_Axis_T3);
                    axisParam.AxisShortName = "T3";
                    axisParam.Type = MagneticAxisType.T3;
                    axisParam.AxisColor = System.Windows.Media.Color.FromArgb(204, 217, 207, 197);
                    axisParam.AxisForeColor = Colors.Red;
                    break;
                case 5:
                    axisParam.AxisName = Language.GetText(LangKey.JoyStick_Angle_Axis_J2);
                    axisParam.AxisShortName = "J2";
                    axisParam.Type = MagneticAxisType.J2;
                    axisParam.AxisColor = System.Windows.Media.Color.FromArgb(204, 210, 181, 165);
                    axisParam.AxisForeColor = Colors.Green;
                    break;
                case 6:
                    axisParam.AxisName = Language.GetText(LangKey.JoyStick_Angle_Axis_J3);
                    axisParam.AxisShortName = "J3";
                    axisParam.Type = MagneticAxisType.J3;
                    axisParam.AxisColor = System.Windows.Media.Color.FromArgb(204, 210, 181, 165);
                    axisParam.AxisForeColor = Colors.Green;
                    break;
                case 7:
                    axisParam.AxisName = Language.GetText(LangKey.JoyStick_Angle_Axis_G2);
                    axisParam.AxisShortName = "G2";
                    axisParam.Type = MagneticAxisType.G2;
                    axisParam.AxisColor = System.Windows.Media.Color.FromArgb(204, 203, 220, 225);
                    axisParam.AxisForeColor = Colors.Blue;
                    break;
                case 8:
                    axisParam.AxisName = Language.GetText(LangKey.JoyStick_Angle_Axis_Z1);
                    axisParam.AxisShortName = "Z1";
                    axisParam.Type = MagneticAxisType.Z1;
                    axisParam.AxisColor = System.Windows.Media.Color.FromArgb(204, 90, 80, 90);
                    axisParam.AxisForeColor = Colors.Purple;
                    break;
                case 9:
                    axisParam.AxisName = Language.GetText(LangKey.JoyStick_Angle_Axis_Z2);
                    axisParam.AxisShortName = "Z2";
                    axisParam.Type = MagneticAxisType.Z2;
                    axisParam.AxisColor = System.Windows.Media.Color.FromArgb(204, 90, 80, 90);
                    axisParam.AxisForeColor = Colors.Purple;
                    break;
                // An index outside 0 to 9 leaves the passed AxisParam unchanged.
                default:
                    break;
            }
        }
    }
}
