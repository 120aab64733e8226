/*
 * Lets only one instance run by creating a named system mutex at startup, then copies four or five
 * positional command-line arguments into Application.Properties, where other code can read them by
 * key.
 */
using System;
using System.Threading;
using System.Windows;

namespace TortaBex
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        private static Mutex mutex;

        public App()
        {
            Startup += Application_Startup;
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            bool createNew = false;
            // If another process already holds this name, createNew comes back false and this
            // process exits at once.
            mutex = new Mutex(true, "TG_UPDATER", out createNew);
            if (!createNew)
            {
                Environment.Exit(0);//标记进程退出状态为0
            }

            // Any other argument count leaves every property unset.
            if (e.Args.Length == 4)
            {
                Properties["Language"] = e.Args[0];
                Properties["DeviceName"] = e.Args[1];
                Properties["Theme"] = e.Args[2];
                Properties["AutoUpdate"] = e.Args[3];
            }
            else if (e.Args.Length == 5)
            {
                Properties["Language"] = e.Args[0];
                Properties["DeviceName"] = e.Args[1];
                Properties["Theme"] = e.Args[2];
                Properties["AutoUpdate"] = e.Args[3];
                Properties["DevPath"] = e.Args[4];
            }
        }
    }
}
