/*
 * Code-behind for a page that only loads its XAML markup and adds no behavior.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageCali.xaml 的交互逻辑
    /// </summary>
    public partial class PageCali : Page
    {
        public PageCali()
        {
            InitializeComponent();
        }
    }
}
