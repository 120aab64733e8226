/*
 * Holds a WPF color and exposes it as decimal channel strings and hex strings for data binding,
 * raising PropertyChanged as each one changes. Setting ColorValue derives R, G, B, RGB and
 * RGBString from the color. Setting R, G, B or RGB directly only stores text that passes a pattern
 * check and does not update ColorValue or the other strings.
 */
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CaldeLor
{
    class ColorData : INotifyPropertyChanged
    {
        private Color color;
        private string r;
        private string g;
        private string b;
        private string rgb;
        private string rgbString;

        /// <summary>
        /// Leaves the color at its default and every string null until ColorValue is assigned.
        /// </summary>
        public ColorData()
        {

        }

        /// <summary>
        /// Goes through the ColorValue setter so the strings are filled in. If _color equals the
        /// default color, the setter's equality check skips the work and the strings stay null.
        /// </summary>
        public ColorData(Color _color)
        {
            ColorValue = _color;
        }

        public Color ColorValue
        {
            get
            {
                return this.color;
            }
            set
            {
                // Assigning the color already held raises no events.
                if (value != this.color)
                {
                    this.color = value;
                    // Example: R=255, G=128, B=0 gives R "255", G "128", B "0", RGB "FF8000" and
                    // RGBString "#FF8000". Alpha is not carried into any string.
                    this.R = string.Format("{0:D}", color.R);
                    this.G = string.Format("{0:D}", color.G);
                    this.B = string.Format("{0:D}", color.B);
                    this.RGB = string.Format("{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
                    this.RGBString = string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
                    // Raised after the string properties, so ColorValue listeners already see the
                    // updated strings.
                    this.NotifyPropertyChanged("ColorValue");
                }
            }
        }

        public string R
        {
            get
            {
                return this.r;
            }
            set
            {
                if (value != this.r)
                {
                    // Accepts one to three decimal digits with no range check, so "300" is stored.
                    // Text that does not match is ignored and the old value is kept, with no
                    // event.
                    if (Regex.IsMatch(value, "^[0-9]{1,3}$"))
                    {
                        this.r = value;
                        NotifyPropertyChanged("R");
                    }

                }
            }
        }

        public string G
        {
            get
            {
                return this.g;
            }
            set
            {
                if (value != this.g)
                {
                    // Same rule as R: one to three digits, otherwise ignored.
                    if (Regex.IsMatch(value, "^[0-9]{1,3}$"))
                    {
                        this.g = value;
                        NotifyPropertyChanged("G");
                    }
                }
            }
        }

        public string B
        {
            get
            {
                return this.b;
            }
            set
            {
                if (value != this.b)
                {
                    // Same rule as R: one to three digits, otherwise ignored.
                    if (Regex.IsMatch(value, "^[0-9]{1,3}$"))
                    {
                        this.b = value;
                        NotifyPropertyChanged("B");
                    }
                }
            }
        }

        public string RGB
        {
            get
            {
                return this.rgb;
            }
            set
            {
                if (value != this.rgb)
                {
                    // Needs exactly six hex digits in either case, with no leading '#'. For
                    // example, "ff8000" is stored and "#FF8000" is ignored.
                    if (Regex.IsMatch(value, @"^[0-9A-Fa-f]{6}$"))
                    {
                        this.rgb = value;
                        NotifyPropertyChanged("RGB");
                    }
                }
            }
        }

        public string RGBString
        {
            get
            {
                return this.rgbString;
            }
            set
            {
                // Not validated, so any text is stored as given.
                if (value != this.rgbString)
                {
                    this.rgbString = value;
                    NotifyPropertyChanged("RGBString");

                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The default empty name is the binding convention for "all properties changed".
        /// </summary>
        private void NotifyPropertyChanged(string propertyName = "")
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
