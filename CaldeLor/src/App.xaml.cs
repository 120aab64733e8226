/*
 * Sets up the WPF application's process-wide behaviour. The constructor subscribes handlers for
 * startup, unhandled exceptions, session end, exit and power-mode changes. Exceptions are logged
 * through Global.SaveLogFile, and power changes are logged through Global.DebugString. Startup
 * lets only one instance run by holding a named mutex. It then stores the command-line arguments,
 * exits if Global.InitParameters fails, and moves the custom colour dictionary to the end of the
 * merged resources.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;


namespace CaldeLor
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Keeps a reference to the named mutex acquired in App_Startup for as long as the App
        /// instance lives.
        /// </summary>
        private Mutex mutex;

        public App()
        {
            // These are subscribed in the constructor so they are attached before Application
            // raises Startup.
            Startup += App_Startup;
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

            SessionEnding += App_SessionEnding;
            Exit += App_Exit;
            Microsoft.Win32.SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
        }

        private void SystemEvents_PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            switch (e.Mode)
            {
                case Microsoft.Win32.PowerModes.Resume:
                    Global.DebugString($"系统挂起到重新唤醒:{e.Mode}");
                    return;
                case Microsoft.Win32.PowerModes.Suspend:
                    Global.DebugString($"系统挂起:{e.Mode}");
                    return;
                case Microsoft.Win32.PowerModes.StatusChange:
                    Global.DebugString($"电源插拔:{e.Mode}");
                    return;
                default:
                    Global.DebugString($"未知电源状态:{e.Mode}");
                    return;
            }
        }

        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                // Handled is set before logging, so the dispatcher keeps running even though this
                // exception went uncaught.
                e.Handled = true;
                Global.SaveLogFile(e.Exception, Global.ExceptionType.DispatcherUnhandledException);
            }
            catch (Exception ex)
            {
                // If logging itself fails, the logging exception is queued to be thrown later on
                // the UI thread.
                this.Dispatcher.BeginInvoke(new Action(() => { throw ex; }));
            }
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                // The cast yields null when the thrown object is not an Exception, and that null
                // is passed on to SaveLogFile.
                Global.SaveLogFile(e.ExceptionObject as Exception, Global.ExceptionType.ThreadUnhandledException);
            }
            catch (Exception ex)
            {
                this.Dispatcher.BeginInvoke(new Action(() => { throw ex; }));
            }
        }

        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            try
            {
                // Marks the task exception as observed before logging it.
                e.SetObserved();
                Global.SaveLogFile(e.Exception, Global.ExceptionType.UnobservedTaskException);
            }
            catch (Exception)
            {
                throw;
            }
        }


        private void App_SessionEnding(object sender, SessionEndingCancelEventArgs e)
        {
            // On logoff or system shutdown, the application is shut down and then the LED effect
            // is stopped.
            Current.Shutdown();
            BelteTor.LedController.StopLedEffect();
        }

        private void App_Exit(object sender, ExitEventArgs e)
        {
            Current.Shutdown();
        }

        private void App_Startup(object sender, StartupEventArgs e)
        {
            const string MutexName = "CaldeLor";
            bool createNew;
            // The mutex is requested as initially owned. If createNew is false, another process
            // already created a mutex with this name, and this instance exits with code 0.
            mutex = new Mutex(true, MutexName, out createNew);
            if (!createNew)
            {
                Global.DebugString(string.Format("App Startup Error!!!"));
                Environment.Exit(0);
            }

            Global.CmdLine = e.Args;
            var init = Global.InitParameters();
            if (init == false)
                Environment.Exit(0);//退出进程，避免测试工具仍然不会关闭

            // Copies the merged dictionaries into a separate list, which is then searched for the
            // custom colour dictionary.
            var mergedDictionaries = new List<ResourceDictionary>();
            foreach (var md in Application.Current.Resources.MergedDictionaries)
            {
                mergedDictionaries.Add(md);
            }

            string customColorSource = @"Resources/LanbeRioCustomColor.xaml";
            var resourceDictionary = mergedDictionaries.FirstOrDefault(d => d.Source.OriginalString.Equals(customColorSource));
            // Removing and re-adding moves the dictionary to the end of the list. WPF looks up
            // keys from the last merged dictionary first, so its entries override the same keys in
            // earlier dictionaries.
            Current.Resources.MergedDictionaries.Remove(resourceDictionary);
            Current.Resources.MergedDictionaries.Add(resourceDictionary);
        }
    }

}
