/*
 * Turns the device's list of supported magnetic axis type codes into colored buttons and passes
 * the clicked axis on through AxisTypeSelectChanged. AddAxisParam reads the codes only when the
 * device implements IMultiAxisAdjust. It maps each code to names, colors and a MagneticAxisType
 * with AnalysisAxisParam, then adds the buttons family by family. The panel is built at
 * construction and built again on every language change while the page is loaded, because the
 * names and button widths depend on the current language. Each button carries its AxisParam as
 * DataContext, and the click handler passes that item on unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LangLibrary;
using ToolLibrary;
using BelteTor;
using static CaldeLor.Pages.PageTravelBase;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageMultiAxisSetting.xaml 的交互逻辑
    /// </summary>
    public partial class PageMultiAxisSetting : Page
    {
        /// <summary>
        /// Device taken from the travel page at construction; AddAxisParam uses it only through
        /// IMultiAxisAdjust.
        /// </summary>
        private DeviceBase _device;

        public AxisParam[] AxisParams;

        /// <summary>
        /// InitPage runs here rather than on Loaded, so the buttons exist as soon as the page is
        /// constructed, before it is shown.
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
        /// Listens only while loaded; Unloaded removes the same handler so a page that has left the
        /// tree is not rebuilt.
        /// </summary>
        private void PageMultiAxisSetting_Loaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged += new Global.LanguageSelectChangedEvent(LanguageChanged);
        }

        /// <summary>
        /// A rebuild runs AnalysisAxisParam again, which fetches the names through GetText in the
        /// new language, and picks the button widths again.
        /// </summary>
        public void LanguageChanged()
        {
            InitPage();
        }

        private void PageMultiAxisSetting_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= new Global.LanguageSelectChangedEvent(LanguageChanged);
        }

        public void InitPage()
        {
            AddAxisParam();
        }

        /// <summary>
        /// Maps the device codes to AxisParam items in device order, then walks the items five
        /// times, once per family in the order T, J, G, Z, E. Buttons are therefore grouped by
        /// family while keeping device order inside each family. For example, codes {2, 0, 3} give
        /// G1, T1, T2, and the buttons come out as T1, T2, G1.
        /// </summary>
        public void AddAxisParam()
        {
            BelteTor.IMultiAxisAdjust multiAxisAdjust = _device as BelteTor.IMultiAxisAdjust;

            // A device without IMultiAxisAdjust leaves the panel untouched, including any buttons
            // from an earlier build.
            if (multiAxisAdjust != null)
            {
                // Clearing first keeps repeated builds, such as after a language change, from
                // stacking duplicate buttons.
                wpContent.Children.Clear();
                byte[] axisChange = multiAxisAdjust.SupportAxisTypes;
                // An empty code list gives an empty array and an empty panel.
                int size = axisChange.Length;
                AxisParam[] axisParams = new AxisParam[size];

                for (int i = 0; i < size; i++)
                {
                    // A new AxisParam for each code, so no two buttons share an item.
                    AxisParam axisParam = new AxisParam();
                    // Each byte widens to the int index. A code above 10 reaches the default case
                    // and leaves the new AxisParam as constructed, so whether it gets a button
                    // depends only on the Type it was constructed with.
                    AnalysisAxisParam(ref axisParam, axisChange[i]);
                    axisParams[i] = axisParam;
                }

                foreach (AxisParam axisParam in axisParams)
                {
                    // First family: T1, T2 and T3, in the order the device listed them.
                    if (axisParam.Type == BelteTor.MagneticAxisType.T1 || axisParam.Type == BelteTor.MagneticAxisType.T2 || axisParam.Type == BelteTor.MagneticAxisType.T3)
                    {
                        Button btn = new Button();
                        btn.Style = FindResource("AxisButtonStyle") as Style;
                        // Buttons are 180 wide for the CHN language and 220 for every other
                        // language. The height is always 60, and a left margin of 10 separates
                        // neighbors.
                        if (LangLibrary.Language.LangId == LanguageIndex.Chinese)
                        {
                            btn.Width = 180;
                            btn.Height = 60;
                        }
                        else
                        {
                            btn.Width = 220;
                            btn.Height = 60;
                        }
                        btn.Margin = new Thickness(10, 0, 0, 0);
                        // Fill and border take the family colors set in AnalysisAxisParam.
                        btn.Background = new SolidColorBrush(axisParam.AxisColor);
                        btn.BorderBrush = new SolidColorBrush(axisParam.AxisForeColor);
                        btn.DataContext = axisParam;
                        btn.Click += Button_Click;
                        wpContent.Children.Add(btn);
                    }
                }

                // Second family, J1 to J3. The button setup repeats the one above, so families
                // differ only in color.
                foreach (AxisParam axisParam in axisParams)
                {
                    if (axisParam.Type == BelteTor.MagneticAxisType.J1 || axisParam.Type == BelteTor.MagneticAxisType.J2 || axisParam.Type == BelteTor.MagneticAxisType.J3)
                    {
                        Button btn = new Button();
                        btn.Style = FindResource("AxisButtonStyle") as Style;
                        if (LangLibrary.Language.LangId == LanguageIndex.Chinese)
                        {
                            btn.Width = 180;
                            btn.Height = 60;
                        }
                        else
                        {
                            btn.Width = 220;
                            btn.Height = 60;
                        }
                        btn.Margin = new Thickness(10, 0, 0, 0);
                        btn.Background = new SolidColorBrush(axisParam.AxisColor);
                        btn.BorderBrush = new SolidColorBrush(axisParam.AxisForeColor);
                        btn.DataContext = axisParam;
                        btn.Click += Button_Click;
                        wpContent.Children.Add(btn);
                    }
                }

                // Third family, G1 and G2.
                foreach (AxisParam axisParam in axisParams)
                {
                    if (axisParam.Type == BelteTor.MagneticAxisType.G1 || axisParam.Type == BelteTor.MagneticAxisType.G2)
                    {
                        Button btn = new Button();
                        btn.Style = FindResource("AxisButtonStyle") as Style;
                        if (LangLibrary.Language.LangId == LanguageIndex.Chinese)
                        {
                            btn.Width = 180;
                            btn.Height = 60;
                        }
                        else
                        {
                            btn.Width = 220;
                            btn.Height = 60;
                        }
                        btn.Margin = new Thickness(10, 0, 0, 0);
                        btn.Background = new SolidColorBrush(axisParam.AxisColor);
                        btn.BorderBrush = new SolidColorBrush(axisParam.AxisForeColor);
                        btn.DataContext = axisParam;
                        btn.Click += Button_Click;
                        wpContent.Children.Add(btn);
                    }
                }

                // Fourth family, Z1 and Z2.
                foreach (AxisParam axisParam in axisParams)
                {
                    if (axisParam.Type == BelteTor.MagneticAxisType.Z1 || axisParam.Type == BelteTor.MagneticAxisType.Z2)
                    {
                        Button btn = new Button();
                        btn.Style = FindResource("AxisButtonStyle") as Style;
                        if (LangLibrary.Language.LangId == LanguageIndex.Chinese)
                        {
                            btn.Width = 180;
                            btn.Height = 60;
                        }
                        else
                        {
                            btn.Width = 220;
                            btn.Height = 60;
                        }
                        btn.Margin = new Thickness(10, 0, 0, 0);
                        btn.Background = new SolidColorBrush(axisParam.AxisColor);
                        btn.BorderBrush = new SolidColorBrush(axisParam.AxisForeColor);
                        btn.DataContext = axisParam;
                        btn.Click += Button_Click;
                        wpContent.Children.Add(btn);
                    }
                }

                // E1 comes last, on its own.
                foreach (AxisParam axisParam in axisParams)
                {
                    if (axisParam.Type == BelteTor.MagneticAxisType.E1)
                    {
                        Button btn = new Button();
                        btn.Style = FindResource("AxisButtonStyle") as Style;
                        if (LangLibrary.Language.LangId == LanguageIndex.Chinese)
                        {
                            btn.Width = 180;
                            btn.Height = 60;
                        }
                        else
                        {
                            btn.Width = 220;
                            btn.Height = 60;
                        }
                        btn.Margin = new Thickness(10, 0, 0, 0);
                        btn.Background = new SolidColorBrush(axisParam.AxisColor);
                        btn.BorderBrush = new SolidColorBrush(axisParam.AxisForeColor);
                        btn.DataContext = axisParam;
                        btn.Click += Button_Click;
                        wpContent.Children.Add(btn);
                    }
                }
            }
        }

        /// <summary>
        /// Passes the clicked button's AxisParam to AxisTypeSelectChanged. Nothing happens when no
        /// handler is attached or the DataContext is not an AxisParam.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            AxisParam axisParam = (sender as Button).DataContext as AxisParam;

            if (axisParam != null && AxisTypeSelectChanged != null)
            {
                AxisTypeSelectChanged(axisParam);
            }
        }

        /// <summary>
        /// Fills axisParam for one device code. Codes 0 to 10 each map to one MagneticAxisType,
        /// with a localized name from GetText, a short name and a pair of colors that its family
        /// shares. Every T gets the same fill with a red border, J gets green, G blue and Z purple,
        /// while E1 has its own fill with a white border. The T, J, G and Z fills use alpha 204 of
        /// 255, so they are partly transparent, while E1 uses 255 and is opaque.
        /// </summary>
        public void AnalysisAxisParam(ref AxisParam axisParam, int index)
        {
            // Codes are not in family order: 0 is T1, 3 is T2 and 4 is T3, which is why
            // AddAxisParam regroups the results.
            switch (index)
            {
                case 0:
                    axisParam.AxisName = LangLibrary.Language.GetText(LangKey.magnetic_haul_1T);
                    axisParam.AxisShortName = "T1";
                    axisParam.AxisColor = Color.FromArgb(204, 217, 207, 197);
                    axisParam.AxisForeColor = Colors.Red;
                    axisParam.Type = BelteTor.MagneticAxisType.T1;
                    break;
                case 1:
                    axisParam.AxisName = LangLibrary.Language.GetText(LangKey.magnetic_haul_1J);
                    axisParam.AxisShortName = "J1";
                    axisParam.Type = BelteTor.MagneticAxisType.J1;
                    axisParam.AxisColor = Color.FromArgb(204, 210, 181, 165);
                    axisParam.AxisForeColor = Colors.Green;
                    break;
                case 2:
                    axisParam.AxisName = LangLibrary.Language.GetText(LangKey.magnetic_haul_1G);
                    axisParam.AxisShortName = "G1";
                    axisParam.Type = BelteTor.MagneticAxisType.G1;
                    axisParam.AxisColor = Color.FromArgb(204, 203, 220, 225);
                    axisParam.AxisForeColor = Colors.Blue;
                    break;
                case 3:
                    axisParam.AxisName = LangLibrary.Language.GetText(LangKey.magnetic_haul_2T);
                    axisParam.AxisShortName = "T2";
                    axisParam.Type = BelteTor.MagneticAxisType.T2;
                    axisParam.AxisColor = Color.FromArgb(204, 217, 207, 197);
                    axisParam.AxisForeColor = Colors.Red;
                    break;
                case 4:
                    axisParam.AxisName = LangLibrary.Language.GetText(LangKey.magnetic_haul_3T);
                    axisParam.AxisShortName = "T3";
                    axisParam.Type = BelteTor.MagneticAxisType.T3;
                    axisParam.AxisColor = Color.FromArgb(204, 217, 207, 197);
                    axisParam.AxisForeColor = Colors.Red;
                    break;
                case 5:
                    axisParam.AxisName = LangLibrary.Language.GetText(LangKey.magnetic_haul_2J);
                    axisParam.AxisShortName = "J2";
                    axisParam.Type = BelteTor.MagneticAxisType.J2;
                    axisParam.AxisColor = Color.FromArgb(204, 210, 181, 165);
                    axisParam.AxisForeColor = Colors.Green;
                    break;
                case 6:
                    axisParam.AxisName = LangLibrary.Language.GetText(LangKey.magnetic_haul_3J);
                    axisParam.AxisShortName = "J3";
                    axisParam.Type = BelteTor.MagneticAxisType.J3;
                    axisParam.AxisColor = Color.FromArgb(204, 210, 181, 165);
                    axisParam.AxisForeColor = Colors.Green;
                    break;
                case 7:
                    axisParam.AxisName = LangLibrary.Language.GetText(LangKey.magnetic_haul_2G);
                    axisParam.AxisShortName = "G2";
                    axisParam.Type = BelteTor.MagneticAxisType.G2;
                    axisParam.AxisColor = Color.FromArgb(204, 203, 220, 225);
                    axisParam.AxisForeColor = Colors.Blue;
                    break;
                case 8:
                    axisParam.AxisName = LangLibrary.Language.GetText(LangKey.magnetic_haul_1Z);
                    axisParam.AxisShortName = "Z1";
                    axisParam.Type = BelteTor.MagneticAxisType.Z1;
                    axisParam.AxisColor = Color.FromArgb(204, 90, 80, 90);
                    axisParam.AxisForeColor = Colors.Purple;
                    break;
                case 9:
                    axisParam.AxisName = LangLibrary.Language.GetText(LangKey.magnetic_haul_2Z);
                    axisParam.AxisShortName = "Z2";
                    axisParam.Type = BelteTor.MagneticAxisType.Z2;
                    axisParam.AxisColor = Color.FromArgb(204, 90, 80, 90);
                    axisParam.AxisForeColor = Colors.Purple;
                    break;
                case 10:
                    axisParam.AxisName = LangLibrary.Language.GetText(LangKey.magnetic_haul_E);
                    axisParam.AxisShortName = "E1";
                    axisParam.Type = BelteTor.MagneticAxisType.E1;
                    axisParam.AxisColor = Color.FromArgb(255, 136, 136, 136);
                    axisParam.AxisForeColor = Colors.White;
                    break;
                // Any other code changes nothing and leaves the caller's AxisParam as it was
                // passed in.
                default:
                    break;
            }
        }
    }
}
