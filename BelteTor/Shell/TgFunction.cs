using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace BelteTor
{
    /// <summary>
    /// Start with Windows: the program's entry under the user's Run key. Mode 0 no autorun, 1 autorun,
    /// 2 autorun minimized (started with -min, which MainWindow takes to go to the tray).
    /// The name and path come as unmanaged UTF-16 strings.
    /// </summary>
    public static class TgFunction
    {
        private const string RUN_KEY = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private const string MIN_ARG = "-min";

        public static void SetAutoLanchMode(int mode, IntPtr name, IntPtr path)
        {
            string appName = Marshal.PtrToStringUni(name);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RUN_KEY))
            {
                if (mode == 0)
                {
                    key.DeleteValue(appName, false);
                }
                else
                {
                    string command = "\"" + Marshal.PtrToStringUni(path) + "\"";
                    key.SetValue(appName, mode == 2 ? command + " " + MIN_ARG : command);
                }
            }
        }

        public static int GetAutoLanchMode(IntPtr name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RUN_KEY))
            {
                string command = key?.GetValue(Marshal.PtrToStringUni(name)) as string;
                if (string.IsNullOrEmpty(command))
                {
                    return 0;
                }
                return command.EndsWith(" " + MIN_ARG) ? 2 : 1;
            }
        }
    }
}
