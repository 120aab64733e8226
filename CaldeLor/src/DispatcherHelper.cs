/*
 * Pumps the current thread's dispatcher until queued work above Background priority has run, then
 * returns. This lets the UI update during a long synchronous operation.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;
using System.Windows.Threading;

namespace CaldeLor
{
    public static class DispatcherHelper
    {
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            // ExitFrames is queued at Background priority, so it runs only after higher-priority
            // items and then ends the nested loop.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new DispatcherOperationCallback(ExitFrames), frame);

            try
            {
                // Blocks in a nested message loop. An InvalidOperationException is swallowed, so
                // the call just returns without pumping.
                Dispatcher.PushFrame(frame);
            }
            catch (InvalidOperationException) { }
        }

        private static object ExitFrames(object frame)
        {
            ((DispatcherFrame)frame).Continue = false;

            return null;
        }
    }
}
