/*
 * Fades the page in when it loads and out when it is left. On leaving, the next page's PreInit
 * runs on a background task, and the supplied callback receives that page only after PreInit has
 * finished.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using ToolLibrary;

namespace UiLibrary
{
    public class NavigationPage : NotifyPage
    {
        public delegate void NavigatePageFunc(NavigationPage newPage);
        NavigatePageFunc _navigatePageFunc = null;

        NavigationPage _newPage;
        protected Window _mainWnd = null;

        public NavigationPage()
        {
            Opacity = 1;
        }

        public virtual void PreInit()
        {
            // The default preparation blocks its thread for 300 ms. UnloadPage runs it on a worker
            // task.
            Thread.Sleep(300);
        }

        public virtual void LoadPage()
        {
            // Queued at Loaded priority so the fade-in starts after layout. Animating to 1 changes
            // nothing unless opacity was lowered first, as UnloadPage's fade does.
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new ThreadStart(()=> 
            {
                var da = new DoubleAnimation(1, new Duration(TimeSpan.FromMilliseconds(500)));
                BeginAnimation(OpacityProperty, da);
            }));         
        }

        public virtual void UnloadPage(NavigatePageFunc func, NavigationPage page)
        {
            _navigatePageFunc = func;
            _newPage = page;

            var da = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromMilliseconds(250)));
            BeginAnimation(OpacityProperty, da);

            var task = new Task(()=> 
            {
                _newPage.PreInit();
            });
            task.Start();
             
            // Polls in 10 ms steps until PreInit completes, so the callback never runs before the
            // new page is prepared.
            while (!task.IsCompleted)
            {
                TimerEx.Delay(10);
            }

            if (_navigatePageFunc != null)
            {
                _navigatePageFunc(_newPage);
            }
        }

        /// <summary>
        /// Detaches itself from the clock first so a later run of the animation cannot invoke the
        /// callback again.
        /// </summary>
        private void Da_Completed(object sender, EventArgs e)
        {
            (sender as AnimationClock).Completed -= Da_Completed;
            if (_navigatePageFunc != null)
            {
                _navigatePageFunc(_newPage);
            }            
        }
    }
}
