/*
 * Holds a pair of X and Y values plus two opposite Visibility flags chosen by IsXY, for WPF
 * binding through NotificationBase. Each setter acts only when the value actually changes. Setting
 * X or Y rewrites the matching text property, so a change runs X, then TextX and XYTextChanged,
 * then XYValueChanged. The callbacks are public delegate fields rather than events, so any holder
 * can assign or invoke them.
 */
using BelteTor;
using System.Windows;
using System.Windows.Controls;
using Forms = System.Windows.Forms;
using Application = System.Windows.Application;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.Windows.Threading;
using CaldeLor.WPFWindows;
using DKDevice;

namespace CaldeLor
{
    public class DpiParam : NotificationBase
    {
        /// <summary>
        /// Receives the new IsXY value; only the IsXY setter raises it, and only when the value
        /// changes.
        /// </summary>
        public delegate void CheckIsXYChangedEvent(bool _isXY);
        public CheckIsXYChangedEvent CheckIsXYChanged;
        /// <summary>
        /// mode is 0 for X and 1 for Y.
        /// </summary>
        public delegate void XYValueChangedEvent(double value, int mode);
        public XYValueChangedEvent XYValueChanged;
        /// <summary>
        /// mode is 0 for TextX and 1 for TextY; tag carries the current Tag value.
        /// </summary>
        public delegate void XYTextChangedEvent(string value, int mode, int tag);
        public XYTextChangedEvent XYTextChanged;
         
        private bool isXY = false;
        public bool IsXY
        {
            get
            {
                return isXY;
            }
            set
            {
                // Guarded so an unchanged value raises nothing; ShowXY and ShowX_Y are always set
                // to opposite states here.
                if (value != this.isXY)
                {
                    this.isXY = value;
                    NotifyPropertyChanged("IsXY");
                    ShowXY = value ? Visibility.Hidden : Visibility.Visible;
                    ShowX_Y = value ? Visibility.Visible : Visibility.Hidden;
                    if (null != CheckIsXYChanged)
                    {
                        CheckIsXYChanged(value);
                    }
                }
            }
        }

        private Visibility showXY;
        public Visibility ShowXY
        {
            get
            {
                return showXY;
            }
            set
            {
                setValue(ref this.showXY, value, true);
            }
        }

        private Visibility showX_Y;
        public Visibility ShowX_Y
        {
            get
            {
                return showX_Y;
            }
            set
            {
                setValue(ref this.showX_Y, value, true);
            }
        }

        private double x;
        public double X 
        {
            get
            {
                return x;
            }
            set
            {
                if (value != this.x)
                {
                    this.x = value;
                    // TextX follows X as a truncated integer, e.g. 200.9 gives "200" and -1.5
                    // gives "-1". It is set before X's own notification, so XYTextChanged fires
                    // before XYValueChanged.
                    TextX = string.Format("{0}", (int)value);
                    NotifyPropertyChanged("X");
                    if (null != XYValueChanged)
                    {
                        XYValueChanged(value, 0);
                    }
                }
            }
        }

        private double y;
        public double Y
        {
            get
            {
                return y;
            }
            set
            {
                if (value != this.y)
                {
                    this.y = value;
                    TextY = string.Format("{0}", (int)value);
                    NotifyPropertyChanged("Y");
                    if (null != XYValueChanged)
                    {
                        XYValueChanged(value, 1);
                    }
                }
            }
        }

        private string textX;
        public string TextX
        {
            get
            {
                return textX;
            }
            set
            {
                // String inequality compares content, so assigning equal text raises no callback.
                if (value != this.textX)
                {
                    this.textX = value;
                    NotifyPropertyChanged("TextX");
                    if (null != XYTextChanged)
                    {
                        XYTextChanged(value, 0, Tag);
                    }
                }
            }
        }

        private string textY;
        public string TextY
        {
            get
            {
                return textY;
            }
            set
            {
                if (value != this.textY)
                {
                    this.textY = value;
                    NotifyPropertyChanged("TextY");
                    if (null != XYTextChanged)
                    {
                        XYTextChanged(value, 1, Tag);
                    }
                }
            }
        }

        private int tag;
        public int Tag
        {
            get
            {
                return tag;
            }
            set
            {
                setValue(ref this.tag, value);
            }
        }

        private bool isReadOnly;
        public bool IsReadOnly
        {
            get
            {
                return isReadOnly;
            }
            set
            {
                setValue(ref this.isReadOnly, value);
            }
        }

        /// <summary>
        /// Copies only the display mode, both visibilities and the read-only flag; X, Y and Tag
        /// stay as they are.
        /// </summary>
        public void CopyXY(DpiParam _param)
        {
            IsXY = _param.IsXY;
            ShowXY = _param.ShowXY;
            ShowX_Y = _param.ShowX_Y;
            IsReadOnly = _param.IsReadOnly;
        }

        public DpiParam()
        {
            // The field starts false, so this assignment changes IsXY and runs its setter; no
            // callback fires because none can be attached yet.
            IsXY = true;
            ShowXY = Visibility.Hidden;
            ShowX_Y = Visibility.Visible;
            X = 200;
            Y = 200;
            // X and Y are set before Tag, so text callbacks raised during construction would carry
            // 0, though none can be attached yet.
            Tag = -1;
            IsReadOnly = true;
        }

        public DpiParam(bool _isXY, double _x, double _y, int _tag)
        {
            // When _isXY is false the setter sees no change and leaves both Visibility fields at
            // their default, Visible, so the next two lines set them explicitly.
            IsXY = _isXY;
            ShowXY = _isXY ? Visibility.Hidden : Visibility.Visible;
            ShowX_Y = _isXY ? Visibility.Visible : Visibility.Hidden;
            X = _x;
            Y = _y;
            Tag = _tag;
            IsReadOnly = true;
        }

        public DpiParam(DpiParam _param)
        {
            // Copies every property; the visibilities are read from the source after IsXY, so they
            // end up matching the source's values.
            IsXY = _param.IsXY;
            ShowXY = _param.ShowXY;
            ShowX_Y = _param.ShowX_Y;
            X = _param.X;
            Y = _param.Y;
            Tag = _param.Tag;
            IsReadOnly = _param.IsReadOnly;
        }
    }
}
