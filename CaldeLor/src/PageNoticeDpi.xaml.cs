/*
 * A notice page showing a DPI value and a level, both set once from the constructor arguments and
 * reported as the Dpi notification.
 */
using System.Windows.Controls;

namespace CaldeLor
{
    /// <summary>
    /// PageNoticeDpi.xaml 的交互逻辑
    /// </summary>
    public partial class PageNoticeDpi : PageNotice
    {
        public PageNoticeDpi(int dpi, byte level)
        {
            InitializeComponent();
            InitPage(dpi, level);
        }

        public override NotificationIndex NotificationId => NotificationIndex.Dpi;

        private void InitPage(int dpi, byte level)
        {
            SetDpiNotice(dpi, level);
        }

        /// <summary>
        /// Takes level as an int, so the byte from InitPage widens without change. Both labels show
        /// the plain decimal form.
        /// </summary>
        public void SetDpiNotice(int dpi, int level)
        {
            lbDpiValue.Content = string.Format("{0}", dpi);
            lbLevel.Content = string.Format("{0}", level);
        }
    }
}
