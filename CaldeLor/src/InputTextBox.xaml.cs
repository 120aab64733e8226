/*
 * Typed text is filtered by a regular expression: while the box is loaded, input that fails the
 * active pattern is dropped. Enter raises the bubbling InputFinshed event, and gaining focus
 * selects all text. SetRegex stores patterns and chooses the active one. The filter reads both on
 * every input event, so a change applies to the next keystroke. SetTheme only swaps the foreground
 * and background brushes.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using UiLibrary;

namespace CaldeLor
{
    /// <summary>
    /// InputTextBox.xaml 的交互逻辑
    /// </summary>
    public partial class InputTextBox : TextBox
    {
        public enum RegexIndex
        {
            Number = 0,                       // 数字
            Custom = 255,                     // 自定义
        }

        // 事件注册
        public static readonly RoutedEvent InputFinshedEvent = EventManager.RegisterRoutedEvent("InputFinshed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(InputTextBox));
        /// <summary>
        /// This CLR wrapper lets handlers be attached with += in code or in XAML; every handler is
        /// routed through the registered InputFinshedEvent.
        /// </summary>
        public event RoutedEventHandler InputFinshed
        {
            add { this.AddHandler(InputFinshedEvent, value); }
            remove { this.RemoveHandler(InputFinshedEvent, value); }
        }

        /// <summary>
        /// Indexed by the numeric value of RegexIndex, except Custom, which is kept in _customRegex. Each instance owns its own copy.
        /// </summary>
        private readonly string[] _regexArray = { @"^[0-9]$", @"^[0-9]$", @"^[0-9]$", @"^[0-9]$", @"^[0-9]$"};          // 正则表达式组
        private string _customRegex = @"^[0-9]$";                                                                        // 自定义正则表达式
        /// <summary>
        /// The default is Number (0), so a new box accepts one digit per input event until SetRegex
        /// selects another pattern.
        /// </summary>
        private RegexIndex _regId;                                                                                       // 正则表达式索引

        public InputTextBox()
        {
            InitializeComponent();

            InitControl();

            this.Loaded += InputTextBox_Loaded;
            this.Unloaded += InputTextBox_Unloaded;
        }

        private void InputTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            // These three additions are paired with the removals in InputTextBox_Unloaded. A
            // handler added here but not removed there would be attached once more on every
            // reload.
            this.PreviewTextInput += TbInput_PreviewTextInput;
            this.GotFocus += TbInput_GotFocus;
            this.PreviewMouseDown += TbInput_PreviewMouseDown;
        }

        private void InputTextBox_Unloaded(object sender, RoutedEventArgs e)
        {
            this.PreviewTextInput -= TbInput_PreviewTextInput;
            this.GotFocus -= TbInput_GotFocus;
            this.PreviewMouseDown -= TbInput_PreviewMouseDown;
        }

        private void InitControl()
        {

        }

        private void TbInput_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string text = e.Text;
            // Enter arrives as "\r". It raises InputFinshed and returns before the regex test, so
            // e.Handled stays unset.
            if (text=="\r")
            {
                RoutedEventArgs eArgs = new RoutedEventArgs(InputTextBox.InputFinshedEvent);
                this.RaiseEvent(eArgs);
                return;
            }
            // The whole composition text is matched at once. With ^[0-9]$, typing "7" matches and
            // is kept, while "a" fails, sets Handled and is discarded.
            e.Handled = !Regex.IsMatch(text, _regId == RegexIndex.Custom ? _customRegex : _regexArray[(int)_regId]);   // 正则判断
        }

        private void TbInput_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            tb?.SelectAll();
        }

        private void TbInput_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            TextBox tb = sender as TextBox;
            // A click on an unfocused box focuses it, and GotFocus then selects all. The click is
            // swallowed so it does not move the caret and undo that selection; later clicks behave
            // normally.
            if (tb !=null && !tb.IsFocused)
            {
                tb.Focus();
                e.Handled = true;
            }
        }

        public void SetTheme(Global.ThemeMode theme)
        {
            if (theme.Mode == ThemeColorIndex.Dark)
            {
                this.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                this.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(43, 43, 43));
            }
            else
            {
                this.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                this.Background = new SolidColorBrush(Global.COLOR_WHITE);
            }
        }

        public void SetRegex(RegexIndex id)
        {
            _regId = id;
        }

        /// <summary>
        /// This overload only stores the pattern and does not make id active, so call SetRegex(id)
        /// as well. Any id other than Custom indexes _regexArray and must be 0 to 4.
        /// </summary>
        public void SetRegex(RegexIndex id, string regex)
        {
            if (id == RegexIndex.Custom)
                _customRegex = regex;
            else
                _regexArray[(int)id] = regex;
        }
    }
}
