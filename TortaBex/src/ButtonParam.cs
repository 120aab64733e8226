/*
 * Holds the normal and hover background image paths for a button and raises PropertyChanged
 * whenever either one changes, so data bindings refresh.
 */
using System.ComponentModel;

namespace TortaBex
{
    /// <summary>
    /// 按钮属性
    /// </summary>
    public class ButtonParam : INotifyPropertyChanged
    {
        private string _imgNormal;//按钮正常状态的背景图片

        public string imgNormal
        {
            get { return _imgNormal; }
            set
            {
                // Assigning the same string raises no event, so bindings are not refreshed
                // needlessly.
                if (value != _imgNormal)
                {
                    _imgNormal = value;
                    OnPropertyChanged("imgNormal");
                }
            }
        }

        private string _imgHover;//按钮被鼠标悬停时的背景图片

        public string imgHover
        {
            get { return _imgHover; }
            set
            {
                if (value != _imgHover)
                {
                    _imgHover = value;
                    OnPropertyChanged("imgHover");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Checks for subscribers first, because raising an event that has no subscribers would
            // throw.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
