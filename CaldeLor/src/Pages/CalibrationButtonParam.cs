/*
 * Holds the display state of one calibration button for data binding: its image path, caption
 * text, integer tag, sizes, margin, visibility flags and colours. Selection drives the colours:
 * assigning IsSelect replaces Foreground and BoxBackColor with fresh brushes, in the theme colour
 * when selected, or white text and no box fill when not. Only ImagePath, IsAutoChecked, Foreground
 * and BoxBackColor call NotifyPropertyChanged, and only when the new value differs from the stored
 * one. The other setters just store the value.
 */
using System.Windows;
using System.Windows.Media;
using ToolLibrary;

namespace CaldeLor.Pages
{
    public class CalibrationButtonParam : NotificationBase
    {
        private string _imagePath;
        private Visibility _moreBtnVisibility;
        private string _content;
        private bool _isAutoChecked;
        private Visibility _isAddbtn;
        private double _addbtnWidth;
        private double _addbtnHeight;
        private Thickness _btnMargin;
        private SolidColorBrush _foreground;
        private SolidColorBrush _boxBackColor;
        private bool _isSelect;
        private int _tag;
        private Visibility _checkBoxVisibity;
        /// <summary>
        /// checkBoxVisibity defaults to Visible and isSelect to false. The sizes, margin, IsAddbtn
        /// and IsAutoChecked are left at their defaults and must be set afterwards.
        /// </summary>
        public CalibrationButtonParam(string path, Visibility moreBtnVisibility, string content, int tag, bool isSelect = false, Visibility checkBoxVisibity = Visibility.Visible)
        {
            ImagePath = path;
            MoreBtnVisibility = moreBtnVisibility;
            Content = content;
            CheckBoxVisibity = checkBoxVisibity;
            // This setter already picks both brushes from isSelect, so by this point the colours
            // match the selection state.
            IsSelect = isSelect;
            Tag = tag;
            // For a new unselected item, BoxBackColor stays null, the same as the IsSelect setter
            // leaves it.
            if (IsSelect)
            {
                Foreground = new SolidColorBrush(Global.COLOR_THEME);
                BoxBackColor = new SolidColorBrush(Global.COLOR_THEME);
            }
            else
            {
                Foreground = new SolidColorBrush(Colors.White);
            }
        }
        public string ImagePath
        {
            get
            {
                return _imagePath;
            }
            set
            {
                // Skipping equal values avoids raising a notification when a binding writes back
                // the value it just read.
                if (value != _imagePath)
                {
                    _imagePath = value;
                    NotifyPropertyChanged(nameof(ImagePath));
                }
            }
        }

        /// <summary>
        /// Unlike ImagePath, this setter raises no change notification. Set it before the item is
        /// bound, or the view may not pick up the new value.
        /// </summary>
        public Visibility MoreBtnVisibility
        {
            get
            {
                return _moreBtnVisibility;
            }
            set
            {
                _moreBtnVisibility = value;
            }
        }

        public string Content
        {
            get
            {
                return _content;
            }
            set
            {
                _content = value;
            }
        }

        public bool IsAutoChecked
        {
            get
            {
                return _isAutoChecked;
            }
            set
            {
                if (value != _isAutoChecked)
                {
                    _isAutoChecked = value;
                    NotifyPropertyChanged(nameof(IsAutoChecked));
                }
            }
        }


        public Visibility IsAddbtn 
        {
            get
            {
                return _isAddbtn;
            }
            set
            {
                _isAddbtn = value;
            }
        }

        public double AddbtnWidth
        {
            get
            {
                return _addbtnWidth;
            }
            set
            {
                _addbtnWidth = value;
            }
        }

        public double AddbtnHeight
        {
            get
            {
                return _addbtnHeight;
            }
            set
            {
                _addbtnHeight = value;
            }
        }

        public Thickness BtnMargin
        {
            get
            {
                return _btnMargin;
            }
            set
            {
                _btnMargin = value;
            }
        }

        public SolidColorBrush Foreground
        {
            get
            {
                return _foreground;
            }
            set
            {
                // Brushes are compared by reference, so any newly created SolidColorBrush counts
                // as a change, even one of the same colour.
                if (value != _foreground)
                {
                    _foreground = value;
                    NotifyPropertyChanged(nameof(Foreground));
                }
            }
        }
        public SolidColorBrush BoxBackColor
        {
            get
            {
                return _boxBackColor;
            }
            set
            {
                if (value != _boxBackColor)
                {
                    _boxBackColor = value;
                    NotifyPropertyChanged(nameof(BoxBackColor));
                }
            }
        }

        public bool IsSelect
        {
            get
            {
                return _isSelect;
            }
            set
            {
                // Each assignment builds new brushes. Setting true twice therefore notifies
                // Foreground and BoxBackColor both times.
                if (value)
                {
                    Foreground = new SolidColorBrush(Global.COLOR_THEME);
                    BoxBackColor = new SolidColorBrush(Global.COLOR_THEME);
                }
                else
                {
                    Foreground = new SolidColorBrush(Colors.White);
                    // Null leaves the box with no fill. It notifies only if a brush was set
                    // before; for example, going from false to false stays null and raises
                    // nothing.
                    BoxBackColor = null;
                }
                // The flag is stored after the brushes change, and IsSelect itself raises no
                // change notification.
                _isSelect = value;
            }
        }

        public int Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                _tag = value;
            }
        }

        public Visibility CheckBoxVisibity
        {
            get
            {
                return _checkBoxVisibity;
            }
            set
            {
                _checkBoxVisibity = value;
            }
        }
    }
}
