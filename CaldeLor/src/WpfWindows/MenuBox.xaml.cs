/*
 * Displays one menu item as an image with an id label, and serves as the binding source for its
 * image button. The constructor fills the properties, hides the control when mode is empty, and
 * sets btnImg's DataContext to itself. Only the Mode setter raises PropertyChanged, and it passes
 * an empty name, which tells WPF that every property changed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.ComponentModel;


namespace CaldeLor.WPFWindows
{
    /// <summary>
    /// MenuBox.xaml 的交互逻辑
    /// </summary>
    public partial class MenuBox : UserControl, INotifyPropertyChanged
    {
        private int id;
        private ImageSource img;
        private string mode;

        /// <summary>
        /// Stored as given and not used by the code in this class.
        /// </summary>
        public double scale = 1;

        public MenuBox()
        {
            InitializeComponent();
        }

        public MenuBox(BitmapImage _img, string _mode, string _idString, int _id, double _scale = 1)
        {
            InitializeComponent();

            Img = _img;
            Mode = _mode;
            IdString = _idString;
            ID = _id;

            // Hidden keeps the control's layout space while leaving it invisible.
            if ("" == _mode)
            {
                this.Visibility = Visibility.Hidden;
            }
            btnImg.DataContext = this;

            this.scale = _scale;
        }

        public int ID
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// Kept directly in the lb1 label's Content rather than in a field.
        /// </summary>
        public string IdString
        {
            get { return lb1.Content.ToString(); }
            set { lb1.Content = value; }
        }
        /// <summary>
        /// Changes here raise no notification. Bound views refresh only when Mode next changes.
        /// </summary>
        public ImageSource Img
        {
            get { return this.img; }
            set { this.img = value; }

        }
        public string Mode
        {
            get { return mode; }
            set
            {
                if (value != mode)
                {
                    mode = value;
                    // An empty name makes bindings re-read every property, including Img and ID.
                    NotifyPropertyChanged("");
                }
            }
        }

        public double rotate { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
