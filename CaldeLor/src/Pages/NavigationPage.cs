/*
 * Base page that raises PropertyChanged on request so WPF bindings on subclasses refresh, and
 * offers an empty virtual LoadPage hook for subclasses to override.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace CaldeLor.Pages
{
    public class NavigationPage : Page, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 手动调用通知函数触发属性的数据绑定
        /// </summary>
        public void NotifyPropertyChanged(string propertyName = "")
        {
            if (this.PropertyChanged != null)
            {
                // The default empty name makes WPF treat every property of this page as changed.
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public virtual void LoadPage()
        {

        }
    }
}
