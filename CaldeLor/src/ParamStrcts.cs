/*
 * Holds DPI X and Y values with change notification, plus a mode flag that chooses which of two UI
 * groups is shown. DpiValue is a serializable value with copy support. DpiParamXYMode adds an ID
 * and delegate callbacks so an owner learns of mode and value changes. In both classes the IsXY
 * setter keeps ShowXY and ShowX_Y as opposite visibilities, while the other properties mostly go
 * through the base class's SetValue helper.
 */
using System;
using System.Windows;

namespace CaldeLor
{
    [Serializable]
    public class DpiValue : ToolLibrary.NotificationBase
    {
        private bool _isXY;
        private Visibility _showXY;
        private Visibility _showX_Y;
        private double _x;
        private double _y;

        private int _tag;

        private bool _isReadOnly;


        /// <summary>
        /// Defaults are X = Y = 200, Tag -1 and read-only.
        /// </summary>
        public DpiValue()
        {
            // Moving _isXY from false to true runs the setter, which already sets both
            // visibilities, so the next two lines repeat that result.
            IsXY = true;
            ShowXY = Visibility.Hidden;
            ShowX_Y = Visibility.Visible;

            X = 200;
            Y = 200;

            Tag = -1;
            IsReadOnly = true;
        }

        public DpiValue(bool isXY, double x, double y, int tag)
        {
            // When isXY is false, the setter sees no change and skips its visibility update, so
            // the next two lines are what set ShowXY and ShowX_Y.
            IsXY = isXY;
            ShowXY = isXY ? Visibility.Hidden : Visibility.Visible;
            ShowX_Y = isXY ? Visibility.Visible : Visibility.Hidden;
            X = x;
            Y = y;
            Tag = tag;
            IsReadOnly = true;
        }

        /// <summary>
        /// The visibilities are copied directly rather than derived from IsXY, so the copy keeps
        /// whatever pair param holds.
        /// </summary>
        public DpiValue(DpiValue param)
        {
            IsXY = param.IsXY;
            ShowXY = param.ShowXY;
            ShowX_Y = param.ShowX_Y;

            X = param.X;
            Y = param.Y;
            Tag = param.Tag;
            IsReadOnly = param.IsReadOnly;
        }

        public bool IsXY
        {
            get { return _isXY; }
            set
            {
                // Notification and the visibility update happen only on a real change. IsXY true
                // hides ShowXY and shows ShowX_Y.
                if(value != _isXY)
                {
                    _isXY = value;
                    NotifyPropertyChanged("IsXY");
                    ShowXY = value ? Visibility.Hidden : Visibility.Visible;
                    ShowX_Y = value ? Visibility.Visible : Visibility.Hidden;
                }
            }
        }

        public Visibility ShowXY
        {
            get { return _showXY; }
            set
            {
                SetValue<Visibility>(ref _showXY, value);
            }
        }

        public Visibility ShowX_Y
        {
            get { return _showX_Y; }
            set
            {
                SetValue<Visibility>(ref _showX_Y, value);
            }
        }

        public double X
        {
            get { return _x; }
            set
            {
                SetValue<double>(ref _x, value);
            }
        }

        public double Y
        {
            get { return _y; }
            set
            {
                SetValue<double>(ref _y, value);
            }
        }

        public int Tag
        {
            get { return _tag; }
            set
            {
                SetValue<int>(ref _tag, value);
            }
        }

        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set { SetValue<bool>(ref _isReadOnly, value); }
        }

        /// <summary>
        /// Copies the mode, both visibilities and the read-only flag, but leaves X, Y and Tag
        /// unchanged. The explicit visibility copies override whatever the IsXY setter computed.
        /// </summary>
        public void CopyXY(DpiValue param)
        {
            IsXY = param.IsXY;
            ShowXY = param.ShowXY;
            ShowX_Y = param.ShowX_Y;
            IsReadOnly = param.IsReadOnly;
        }

    }

    public class DpiParamXYMode : ToolLibrary.NotificationBase
    {
        public delegate void CheckIsXYChangedEvent(bool isXY);
        public delegate void XYValueChangedEvent(double value, int mode, int id);

        /// <summary>
        /// These are public delegate fields rather than events, so they stay null until assigned,
        /// and any holder can replace them.
        /// </summary>
        public CheckIsXYChangedEvent CheckIsXYChanged;
        public XYValueChangedEvent XYValueChanged;

        private int _id;
        private bool _isXY;
        private Visibility _showXY;
        private Visibility _showX_Y;
        private double _x;
        private double _y;


        /// <summary>
        /// No callback can be attached before the constructor runs, so setting X and Y to 200 here
        /// raises property change notifications but never invokes XYValueChanged.
        /// </summary>
        public DpiParamXYMode()
        {
            IsXY = true;
            ShowXY = Visibility.Hidden;
            ShowX_Y = Visibility.Visible;

            X = 200;
            Y = 200;
        }

        /// <summary>
        /// Raises no notification. Its value is passed as the third argument to XYValueChanged.
        /// </summary>
        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public bool IsXY
        {
            get { return _isXY; }
            set
            {
                if (value != _isXY)
                {
                    _isXY = value;
                    NotifyPropertyChanged("IsXY");
                    ShowXY = value ? Visibility.Hidden : Visibility.Visible;
                    ShowX_Y = value ? Visibility.Visible : Visibility.Hidden;
                    // The callback runs after both visibilities have been updated.
                    if (CheckIsXYChanged != null)
                        CheckIsXYChanged.Invoke(value);
                }
            }
        }

        public Visibility ShowXY
        {
            get { return _showXY; }
            set
            {
                SetValue<Visibility>(ref _showXY, value);
            }
        }

        public Visibility ShowX_Y
        {
            get { return _showX_Y; }
            set
            {
                SetValue<Visibility>(ref _showX_Y, value);
            }
        }

        public double X
        {
            get { return _x; }
            set
            {
                // Assigning the current value does nothing. A change notifies "X" and then calls
                // XYValueChanged with mode 0, while the Y setter passes mode 1.
                if (value != _x)
                {
                    _x = value;
                    NotifyPropertyChanged("X");
                    if (XYValueChanged != null)
                        XYValueChanged.Invoke(value, 0, ID);
                }
            }
        }

        public double Y
        {
            get { return _y; }
            set
            {
                if (value != _y)
                {
                    _y = value;
                    NotifyPropertyChanged("Y");
                    if (XYValueChanged != null)
                        XYValueChanged.Invoke(value, 1, ID);
                }
            }
        }
    }
}
