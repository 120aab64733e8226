using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Threading;

namespace ToolLibrary
{
    /// <summary>
    /// High-resolution time stamps and waits. Time stamps are performance-counter ticks; costs are
    /// in milliseconds. Delay keeps the calling thread's dispatcher pumping while it waits, Sleep
    /// blocks.
    /// </summary>
    public static class TimerEx
    {
        public static void QueryPerformanceFrequency(ref long freq)
        {
            freq = Stopwatch.Frequency;
        }

        public static void GetCurrentTime(out long time)
        {
            time = Stopwatch.GetTimestamp();
        }

        /// <summary>
        /// Milliseconds since start (a GetCurrentTime stamp). With setTimeFlag the cost is also
        /// written to the debugger log.
        /// </summary>
        public static void GetTimeCost(long start, out int time, bool setTimeFlag = false)
        {
            time = (int)((Stopwatch.GetTimestamp() - start) * 1000 / Stopwatch.Frequency);
            if (setTimeFlag)
            {
                DebugEx.DebugString("TimeCost: " + time + "ms");
            }
        }

        public static void Sleep(int ms)
        {
            Thread.Sleep(ms);
        }

        public static void Delay(int ms)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < ms)
            {
                DoEvents();
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Runs the messages queued on the current thread's dispatcher down to Background priority.
        /// </summary>
        private static void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new DispatcherOperationCallback(f => { ((DispatcherFrame)f).Continue = false; return null; }), frame);
            Dispatcher.PushFrame(frame);
        }
    }
}
