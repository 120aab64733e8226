using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ToolLibrary
{
    /// <summary>
    /// Base of the bindable parameter classes. SetValue stores a new value and, when notify is
    /// set, raises PropertyChanged for the calling property; an unchanged value raises nothing.
    /// </summary>
    [Serializable]
    public abstract class NotificationBase : INotifyPropertyChanged
    {
        [field: NonSerialized]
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
