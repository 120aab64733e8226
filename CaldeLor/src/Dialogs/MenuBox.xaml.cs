/*
 * Displays an image button with a label: the constructor stores the image, mode, label text, id,
 * name size and scale, makes itself the button's DataContext so its bindings read these members,
 * and hides itself when mode is empty.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

using BelteTor;
using UiLibrary;

namespace CaldeLor.Dialogs
{
    public partial class MenuBox : NotifyUserControl, IComponentConnector
    {
        private int _id;
        private System.Windows.Media.ImageSource _img;
        private string _mode;
        private int _nameSize;

        public double Scale = 1.0;

        public MenuBox(System.Windows.Media.Imaging.BitmapImage img, string mode, string idString, int id, int nameSize, double scale = 1.0)
        {
            InitializeComponent();

            this.Img = img;
            this.Mode = mode;
            this.IdString = idString;
            this.ID = id;
            this.btnImg.DataContext = this;
            this.Scale = scale;
            this.NameSize = nameSize;

            // Hidden rather than Collapsed, so an empty slot still keeps its layout space; a null
            // mode stays visible.
            if ("" == mode)
                Visibility = Visibility.Hidden;
        }

        public double rotate { get; set; }

        /// <summary>
        /// Backed by the label's Content, not by a field.
        /// </summary>
        public string IdString
        {
            get
            {
                return lb1.Content.ToString();
            }
            set
            {
                lb1.Content = value;
            }
        }
        public int ID
        {
            get
            {
                return this._id;
            }
            set
            {
                this._id = value;
            }
        }
        public System.Windows.Media.ImageSource Img
        {
            get
            {
                return this._img;
            }
            set
            {
                this._img = value;
            }
        }
        public string Mode
        {
            get
            {
                return this._mode;
            }
            set
            {
                // Mode and NameSize go through the base SetValue with their property names, while
                // ID and Img only assign their fields.
                base.SetValue<string>(ref this._mode, value, true, "Mode");
            }
        }
        public int NameSize
        {
            get
            {
                return this._nameSize;
            }
            set
            {
                base.SetValue<int>(ref this._nameSize, value, true, "NameSize");
            }
        }
    }
}
