using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace UiLibrary
{
    /// <summary>
    /// A Page whose properties can be bound: SetValue stores a new value and, when notify is set,
    /// raises PropertyChanged for the calling property (as ToolLibrary.NotificationBase does).
    /// </summary>
    public class NotifyPage : Page, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void SetValue<T>(ref T field, T value, bool notify = true, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value))
            {
                return;
            }

            field = value;
            if (notify)
            {
                NotifyPropertyChanged(propertyName);
            }
        }
    }
}
