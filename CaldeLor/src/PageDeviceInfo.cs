/*
 * Base page for device details: it blocks briefly before setup, fades itself in once loaded, and
 * leaves subclasses to fill the display via RefreshDeviceInfo.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Threading;
using System.Net.Mime;

namespace CaldeLor
{
    public abstract class PageDeviceInfo : NavigationPage
    {
        protected MainWindow _mainWindow => _mainWnd as MainWindow;
        public BelteTor.DeviceBase CurrDevice => fm;

        public override void PreInit()
        {
            Thread.Sleep(100);
        }

        public override void LoadPage()
        {
            // Queued at Loaded priority so the 200 ms fade to full opacity starts after layout.
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new ThreadStart(delegate ()
            {
                DoubleAnimation d = new DoubleAnimation(1, new Duration(TimeSpan.FromMilliseconds(200)));
                this.BeginAnimation(OpacityProperty, d);
            }));
        }

        public abstract void RefreshDeviceInfo(BelteTor.DeviceBase device);
    }
}
