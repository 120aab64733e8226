/*
 * Holds the bindable state of one slot: an image, a "count/maxCount" text and a theme. Each of
 * these raises PropertyChanged with its own property name when set, so WPF bindings refresh. Index
 * is fixed by the constructor. Id changes only through the constructor and the three-argument
 * SetFrameParameter, and neither raises a notification.
 */
using System.ComponentModel;
using System.Windows.Media;
using UiLibrary;

namespace CaldeLor
{
    /// <summary>
    /// What a slot button of the LCD pages shows: the slot's first frame and its frame count.
    /// </summary>
    public class BitmapPreview : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private ImageSource _img;
        private string _frameInfo;
        private ThemeColorIndex _theme;

        public int Index { get; private set; }
        public int Id { get; private set; }

        public ImageSource Img
        {
            get { return _img; }
            set { _img = value; Notify("Img"); }
        }

        /// <summary> "frames/most frames". </summary>
        public string FrameInfo
        {
            get { return _frameInfo; }
            set { _frameInfo = value; Notify("FrameInfo"); }
        }

        public ThemeColorIndex Theme
        {
            get { return _theme; }
            set { _theme = value; Notify("Theme"); }
        }

        /// <summary>
        /// id defaults to 0. The constructor assigns through the property setters, so Notify runs,
        /// but nothing can have subscribed yet.
        /// </summary>
        public BitmapPreview(int index, ImageSource img, int count, int maxCount, int id = 0)
        {
            Index = index;
            Id = id;
            Img = img;
            SetFrameParameter(count, maxCount);
        }

        public void SetImageSource(ImageSource img)
        {
            Img = img;
        }

        public void SetFrameParameter(int count, int maxCount)
        {
            // For example, count 3 and maxCount 10 give "3/10". Nothing checks that count stays at
            // or below maxCount.
            FrameInfo = string.Format("{0}/{1}", count, maxCount);
        }

        public void SetFrameParameter(int count, int maxCount, int id)
        {
            SetFrameParameter(count, maxCount);
            // Id has no notifying setter, so a binding to Id keeps showing the old value.
            Id = id;
        }

        public void SetTheme(ThemeColorIndex theme)
        {
            Theme = theme;
        }

        private void Notify(string name)
        {
            // With no subscriber the event is null and nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
