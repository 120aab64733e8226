using System;
using System.Collections.Generic;
using ToolLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// One DPI stage as the sliders show it: X, Y and the whole value XY, kept between Min and Max
    /// on steps of Interval from Min.
    /// </summary>
    public class DpiData : NotificationBase
    {
        double _x;
        double _y;

        public DpiData(int x, int y, int index, int min, int max, int interval, int defaultDpi)
        {
            Index = index;
            Min = min;
            Max = max;
            Interval = interval;
            DefaultDpi = defaultDpi;
            X = x;
            Y = y;
        }

        public int Index { get; private set; }

        public int Min { get; private set; }

        public int Max { get; private set; }

        public int Interval { get; private set; }

        public int DefaultDpi { get; private set; }

        public double X
        {
            get { return _x; }
            set { SetValue(ref _x, ToStage(value)); }
        }

        public double Y
        {
            get { return _y; }
            set { SetValue(ref _y, ToStage(value)); }
        }

        /// <summary>
        /// The whole value: reads X, sets X and Y.
        /// </summary>
        public double XY
        {
            get { return _x; }
            set
            {
                X = value;
                Y = value;
                NotifyPropertyChanged("XY");
            }
        }

        /// <summary>
        /// The stage value nearest to dpi: within Min..Max, on a step of Interval from Min.
        /// </summary>
        public virtual double ToStage(double dpi)
        {
            dpi = Math.Max(Min, Math.Min(Max, dpi));
            if (Interval > 0)
            {
                dpi = Min + Math.Round((dpi - Min) / Interval) * Interval;
            }
            return Math.Min(Max, dpi);
        }
    }

    /// <summary>
    /// A stage of a mouse whose sensor takes only the DPI values of its table: a value snaps to the
    /// nearest one of them.
    /// </summary>
    public class JmDpiData : DpiData
    {
        readonly List<int> _dpiValues;

        public JmDpiData(int x, int y, int index, int min, int max, int interval, int defaultDpi, List<int> dpiValues)
            : base(0, 0, index, min, max, interval, defaultDpi)
        {
            _dpiValues = dpiValues;
            X = x;
            Y = y;
        }

        public override double ToStage(double dpi)
        {
            double stage = base.ToStage(dpi);
            if (_dpiValues == null || _dpiValues.Count == 0)
            {
                return stage;
            }
            int nearest = _dpiValues[0];
            foreach (int value in _dpiValues)
            {
                if (Math.Abs(value - stage) < Math.Abs(nearest - stage))
                {
                    nearest = value;
                }
            }
            return nearest;
        }
    }

    public class QfDpiData : JmDpiData
    {
        public QfDpiData(int x, int y, int index, int min, int max, int interval, int defaultDpi, List<int> dpiValues)
            : base(x, y, index, min, max, interval, defaultDpi, dpiValues)
        {
        }
    }
}
