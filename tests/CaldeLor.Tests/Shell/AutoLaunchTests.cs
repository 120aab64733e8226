/*
 * Round-trips the start-with-Windows mode through TgFunction's native get and set calls, passing
 * the entry name and the program path as unmanaged UTF-16 strings.
 */
using System;
using System.Runtime.InteropServices;
using BelteTor;
using Xunit;

namespace CaldeLor.Tests
{
    /// <summary>
    /// PageSettingsGeneral's "start with Windows" boxes, through TgFunction: the mode written is the
    /// mode read back (2 starts minimized), and 0 removes the entry.
    /// </summary>
    public class AutoLaunchTests
    {
        [Fact]
        public void AutoLaunchModeRoundTrips()
        {
            // The GUID suffix makes the entry name new on every run, so the first read finds no
            // entry and gives 0.
            IntPtr name = Marshal.StringToHGlobalUni("CaldeLorTest" + Guid.NewGuid().ToString("N"));
            IntPtr path = Marshal.StringToHGlobalUni(@"C:\CaldeLor\CaldeLor.exe");
            try
            {
                Assert.Equal(0, TgFunction.GetAutoLanchMode(name));
                TgFunction.SetAutoLanchMode(2, name, path);
                Assert.Equal(2, TgFunction.GetAutoLanchMode(name));
                TgFunction.SetAutoLanchMode(1, name, path);
                Assert.Equal(1, TgFunction.GetAutoLanchMode(name));
                TgFunction.SetAutoLanchMode(0, name, path);
                Assert.Equal(0, TgFunction.GetAutoLanchMode(name));
            }
            finally
            {
                // Setting mode 0 again in finally removes the entry even after a failed assert,
                // and it must come before the two HGlobal buffers are freed, because the native
                // calls still read them.
                TgFunction.SetAutoLanchMode(0, name, path);
                Marshal.FreeHGlobal(name);
                Marshal.FreeHGlobal(path);
            }
        }
    }
}
