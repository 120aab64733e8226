/*
 * Defines a base notification page that exposes an identifier, and a text notification page that
 * sets that identifier once at construction and shows a message whose text can be replaced later.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace CaldeLor
{
    /// <summary>
    /// 消息页基类
    /// </summary>
    public class PageNotice : Page
    {
        /// <summary>
        /// Getter-only auto-property with no setter. A subclass that does not override it always
        /// reports the enum's default value.
        /// </summary>
        public virtual NotificationIndex NotificationId { get; }
    }

    /// <summary>
    /// 文本消息页
    /// </summary>
    public partial class PageNoticeText : PageNotice
    {
        /// <summary>
        /// Assigned only in InitPage during construction, so the identifier stays fixed for the
        /// life of the page.
        /// </summary>
        private NotificationIndex _notificationIndex;
        
        public PageNoticeText(string notice, NotificationIndex ntfId)
        {
            InitializeComponent();
            InitPage(notice, ntfId);
        }

        public override NotificationIndex NotificationId
        {
            get { return _notificationIndex; }
        }

        /// <summary>
        /// 初始化页面
        /// </summary>
        /// <param name="notice">消息文本</param>
        private void InitPage(string notice, NotificationIndex ntfId)
        {
            lbNotice.Text = notice;
            _notificationIndex = ntfId;
        }
 
        /// <summary>
        /// 设置消息文本
        /// </summary>
        /// <param name="notice"></param>
        public void SetNotice(string notice)
        {
            // Replaces only the shown text. NotificationId keeps the value given to the
            // constructor.
            lbNotice.Text = notice;
        }
    }

}
