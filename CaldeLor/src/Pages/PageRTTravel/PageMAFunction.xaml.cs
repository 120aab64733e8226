/*
 * Code-behind for a WPF page that only loads the content its XAML defines.
 */
using System.Windows.Controls;

namespace CaldeLor.Pages.PageRTTravel
{
    /// <summary>
    /// PageMAFunction.xaml 的交互逻辑
    /// </summary>
    public partial class PageMAFunction : Page
    {
        public PageMAFunction()
        {
            InitializeComponent();
        }
    }
}
