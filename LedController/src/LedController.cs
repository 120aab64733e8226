/*
 * Drives LED frames for a set of devices with a BackgroundWorker. DoWork runs a timed loop that,
 * after a short start-up, calls ReportProgress with Interval and the current device.
 * ProgressChanged then gives each LED param of each ILedTg device a frame, passing audio buffers
 * or a desktop snapshot where its effect code asks for them. The isSetFrameFinished flag is a
 * handshake between the two, so a new frame is reported only once the previous one has finished.
 * InitLedEffectBackgroundWorker must run before StartLedEffect, or no handler is attached.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using ToolLibrary;

namespace BelteTor
{
    public class LedController
    {
        /// <summary>
        /// Its AudioDataArrivedEvent feeds AudioDataArrived once InitLedEffectBackgroundWorker
        /// hooks it up; it is started and stopped only through Start and Stop.
        /// </summary>
        static Audiovisualizer s_audioVisulaizer = new Audiovisualizer();
        static BackgroundWorker s_ledBGWorker = new BackgroundWorker();
        static AutoResetEvent s_doneEvent = new AutoResetEvent(false);
        /// <summary>
        /// Milliseconds gathered since the last desktop capture: each frame adds Interval, and the
        /// count is reset once it reaches 200.
        /// </summary>
        static int s_captureDesktopTimer = 0;
        /// <summary>
        /// FIFO of audio buffers filled by AudioDataArrived; each frame takes at most one into
        /// s_audioData, and Start, Stop and a pause empty it.
        /// </summary>
        static Queue<double[]> s_audioDatas = new Queue<double[]>();
        /// <summary>
        /// True between Start and Stop, so the visualizer is started only once however often Start
        /// is called.
        /// </summary>
        static bool s_isRunning = false;
        static System.Collections.ObjectModel.ObservableCollection<DeviceBase> s_allDevices = null;
        static DeviceBase s_currentDevice = null;

        /// <summary>
        /// Indexed by a param's position in its device's LedParams. True sends that param a frame
        /// on every device; false leaves non-current devices with only their audio and desktop
        /// params.
        /// </summary>
        static bool[] s_isLedSynced = new bool[256];
        /// <summary>
        /// Last buffer taken from the queue; when the queue is empty it is reused, so audio effects
        /// repeat the previous buffer instead of getting null.
        /// </summary>
        static double[] s_audioData;
        static Bitmap s_bitmapDesktop;
        /// <summary>
        /// The screen picture the last capture replaced; freed at the next capture, on the thread
        /// that draws the frames, so no frame is still reading it.
        /// </summary>
        static Bitmap s_bitmapDesktopReplaced;

        /// <summary>
        /// Milliseconds slept per DoWork iteration, also sent to each frame as ProgressPercentage;
        /// StartLedEffect resets it.
        /// </summary>
        public static int Interval = 40;

        static bool s_exitFlag = false;
        public static bool ExitFlag { get => s_exitFlag; set => s_exitFlag = value; }

        static bool s_isPause = false;

        public static bool[] IsLedSynced { get => s_isLedSynced; set => s_isLedSynced = value; }

        /// <summary>
        /// Each call adds the handlers again, so a second call makes every event run its handler
        /// twice.
        /// </summary>
        public static void InitLedEffectBackgroundWorker()
        {
            //BackgroundWorker
            s_ledBGWorker.WorkerSupportsCancellation = true;
            s_ledBGWorker.WorkerReportsProgress = true;

            s_ledBGWorker.DoWork += new DoWorkEventHandler(LedBgWorker_DoWork);
            s_ledBGWorker.ProgressChanged += new ProgressChangedEventHandler(LedBgWorker_ProgressChanged);
            s_ledBGWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(LedBGWorker_RunWorkerCompleted);

            s_audioVisulaizer.AudioDataArrivedEvent += AudioDataArrived;
        }

        public static void StartLedEffect(System.Collections.ObjectModel.ObservableCollection<DeviceBase> allDevices = null, DeviceBase currentDevice = null)
        {
            // RunWorkerAsync throws while the worker is busy, so a running loop is cancelled and
            // polled every 100 ms until it has ended.
            if (s_ledBGWorker != null
                && s_ledBGWorker.IsBusy)
            {
                //stop ledBgWorker
                if (s_ledBGWorker.WorkerSupportsCancellation)
                    s_ledBGWorker.CancelAsync();

                while (s_ledBGWorker.IsBusy)
                {
                    TimerEx.Delay(100);
                }
            }

            // Null arguments keep the values from an earlier call; DoWork iterates s_allDevices
            // whenever a current device is set, so the list must have been given once.
            if (allDevices != null)
                s_allDevices = allDevices;

            if (currentDevice != null)
            {
                s_currentDevice = currentDevice;
                // Devices implementing ISupportLedDelayAdiust supply their own interval; others
                // get 40 ms, and a null currentDevice leaves Interval unchanged.
                if (currentDevice is ISupportLedDelayAdiust)
                    Interval = ((ISupportLedDelayAdiust)currentDevice).Interval;
                else
                    Interval = 40;
            }

            ExitFlag = false;
            s_isPause = false;
            s_ledBGWorker.RunWorkerAsync();
        }

        public static void StopLedEffect()
        {
            // Set before cancelling so the loop also ends on its own check; Stop then halts audio
            // capture, which a frame could otherwise restart.
            ExitFlag = true;
            if (s_ledBGWorker != null
                && s_ledBGWorker.IsBusy)
            {
                //stop ledBgWorker
                if (s_ledBGWorker.WorkerSupportsCancellation)
                    s_ledBGWorker.CancelAsync();

                while (s_ledBGWorker.IsBusy)
                {
                    TimerEx.Delay(100);
                }
            }
            Stop();
        }

        public static void PauseLedEffect()
        {
            // While paused, DoWork sleeps without reporting frames and AudioDataArrived discards
            // incoming buffers.
            s_isPause = true;
        }

        public static void GoOnLedEffect()
        {
            s_isPause = false;
        }

        private static void LedBgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            // With no current device the worker ends at once and no frame is drawn.
            if (s_currentDevice == null)
                return;

            // Sent as UserState with every frame so ProgressChanged knows which device is current
            // for this run.
            DeviceBase deviceInDoWork = s_currentDevice;

            bool usingAudioEffect = false;
            // Starts audio capture if any param of any ILedTg device uses one of the audio effect
            // codes; the scan stops at the first match.
            foreach (var device in s_allDevices)
            {
                if (device is ILedTg)
                {
                    foreach (ProfileLedParam ledParam in device.CurrentProfile.LedParams)
                    {
                        if (ledParam.ActiveEffect == 0x80 //audio full
                            || ledParam.ActiveEffect == 0x93   //audio 1
                            || ledParam.ActiveEffect == 0x94   //audio 2
                            || ledParam.ActiveEffect == 0x95   //audio 3
                            || ledParam.ActiveEffect == 0x96   //audio 4
                            || ledParam.ActiveEffect == 0x98   //rgb + audio
                            )
                        {
                            usingAudioEffect = true;
                            break;
                        }
                    }
                    if (usingAudioEffect)
                        break;
                }
            }

            // Buffers left from an earlier run are dropped before capture restarts.
            s_audioDatas.Clear();
            s_audioData = null;

            if (usingAudioEffect)
                Start();
            else
                Stop();

            s_captureDesktopTimer = 0;
            s_bitmapDesktop = null;

            // True so the first report is not held back.
            isSetFrameFinished = true;
            // Step 0 and step 1 run once, steps 2 to 4 are idle iterations, and from step 5 on
            // frames are reported. With Interval 40 the first frame comes after five sleeps, about
            // 200 ms.
            int step = 0;
            while (!worker.CancellationPending && !ExitFlag)
            {
                if (s_isPause)
                {
                    TimerEx.Sleep(Interval);
                    continue;
                }
                switch (step)
                {
                    case 0:
                        step++;
                        break;
                    case 1:
                        {
                            ILedTg ledDevice = deviceInDoWork as ILedTg;
                            if (ledDevice != null)
                            {
                                ledDevice.TurnAllLedOff();
                                ledDevice.InitLedDynamicParam();
                                ledDevice.SetVirtualLedEffectEventTriger(deviceInDoWork);
                            }
                        }
                        step++;
                        break;
                    default:
                        if (step < 5)
                            step++;
                        else if (isSetFrameFinished)
                        {
                            isSetFrameFinished = false;
                            worker.ReportProgress(Interval, deviceInDoWork);
                        }
                        else
                        {
                            // The previous frame is still running; polling every 10 ms, skipping
                            // the Interval sleep, reports the next frame soon after it finishes.
                            TimerEx.Sleep(10);
                            continue;
                        }
                        break;
                }

                TimerEx.Sleep(Interval);
            }
        }

        /// <summary>
        /// False while a frame is in progress and true once ProgressChanged has finished it; only
        /// then does DoWork report again.
        /// </summary>
        static bool isSetFrameFinished = false;
        private static void LedBgWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            isSetFrameFinished = false;

            DeviceBase deviceInDoWork = e.UserState as DeviceBase;

            // ProgressPercentage carries Interval in milliseconds, not a percentage.
            int interval_thread = e.ProgressPercentage;

            //audio
            bool usingAudioEffect = false;
            // The first audio param found either starts capture on a new thread, if it is not
            // running, or takes one queued buffer. The check at the top of the inner loop stops
            // the scan on later params and devices, so one frame starts at most one thread.
            foreach (var device in s_allDevices)
            {
                if (device is ILedTg)
                {
                    foreach (ProfileLedParam ledParam in device.CurrentProfile.LedParams)
                    {
                        if (usingAudioEffect)
                            break;
                        
                        if (ledParam.ActiveEffect == 0x80
                            || ledParam.ActiveEffect == 0x93   //audio 1
                            || ledParam.ActiveEffect == 0x94   //audio 2
                            || ledParam.ActiveEffect == 0x95   //audio 3
                            || ledParam.ActiveEffect == 0x96   //audio 4
                            || ledParam.ActiveEffect == 0x98   //rgb + audio
                            )
                        {
                            usingAudioEffect = true;
                            if (!s_isRunning)//初始化audio
                            {
                                Thread thr = new System.Threading.Thread(new ThreadStart(() => 
                                {
                                    Start();
                                }));
                                thr.Start();
                            }
                            else if (s_audioDatas.Count > 0)//audio更新成功
                            {
                                s_audioData = s_audioDatas.Dequeue();
                                break;
                            }
                        }
                        
                    }
                }
            }
            // No param uses audio, so capture is stopped and its queue emptied.
            if (!usingAudioEffect)
                Stop();

            //bmp Desktop
            s_captureDesktopTimer += interval_thread;//设置屏幕像素获取时间间隔是200ms，主要是由于ReportProgress的定时时间是40ms，防止过度频繁获取像素
            bool usingBmpDesktopEffect = false;
            // Captures only when a desktop param exists and 200 ms have gathered. With Interval 40
            // the count runs 40, 80, 120, 160, 200, so every fifth frame starts a capture thread.
            foreach (var device in s_allDevices)
            {
                if (device is ILedTg)
                {
                    foreach (ProfileLedParam ledParam in device.CurrentProfile.LedParams)
                    {
                        if (usingBmpDesktopEffect)
                            break;

                        if (ledParam.ActiveEffect == 0x81)//0x81 LedActiveEffect.bmpDesktop
                        {
                            usingBmpDesktopEffect = true;
                            if (s_captureDesktopTimer >= 200)
                            {
                                s_captureDesktopTimer = 0; 
                                s_bitmapDesktopReplaced?.Dispose();
                                var thrSaveDskScn = new Thread(() =>
                                {
                                    // The old picture is kept, not freed, because frames may still
                                    // read it; it becomes s_bitmapDesktopReplaced and is disposed
                                    // at the following capture.
                                    Bitmap shown = s_bitmapDesktop;
                                    s_bitmapDesktop = GdiPlus.GetScreenSnapshot();
                                    s_bitmapDesktopReplaced = shown;
                                });
                                thrSaveDskScn.IsBackground = true;
                                thrSaveDskScn.Start();
                                break;
                            }
                        }
                        
                    }
                }
            }
            // Also resets the count when no desktop param exists, so a newly chosen desktop effect
            // waits at most 200 ms.
            if (s_captureDesktopTimer >= 200)
                s_captureDesktopTimer = 0;


            foreach (var device in s_allDevices)
            {
                ILedTg ledDevice = device as ILedTg;
                if (ledDevice != null)
                {
                    // Position of the param in LedParams, passed to SetLedFrame and used to read
                    // IsLedSynced.
                    int i = 0;
                    foreach (ProfileLedParam ledParam in device.CurrentProfile.LedParams)
                    {
                        // Stays null for effects other than the audio codes and 0x81.
                        object dataInput = null;
                        if (ledParam.ActiveEffect == 0x80   //audio full
                            || ledParam.ActiveEffect == 0x93   //audio 1
                            || ledParam.ActiveEffect == 0x94   //audio 2
                            || ledParam.ActiveEffect == 0x95   //audio 3
                            || ledParam.ActiveEffect == 0x96   //audio 4
                            || ledParam.ActiveEffect == 0x98   //rgb + audio
                            )
                        {
                            dataInput = s_audioData;
                        }

                        if (ledParam.ActiveEffect == 0x81)//桌面
                        {
                            dataInput = s_bitmapDesktop;
                        }

                        if (IsLedSynced[i])
                        {
                            ledDevice.SetLedFrame(device, i, interval_thread, dataInput);
                        }
                        else
                        {
                            // An unsynced param still gets every frame on the current device; on
                            // other devices only audio and desktop effects get frames.
                            if (device == deviceInDoWork)
                            {
                                ledDevice.SetLedFrame(device, i, interval_thread, dataInput);
                            }
                            else
                            {
                                if (ledParam.ActiveEffect == 0x80 //audio full
                                    || ledParam.ActiveEffect == 0x93   //audio 1
                                    || ledParam.ActiveEffect == 0x94   //audio 2
                                    || ledParam.ActiveEffect == 0x95   //audio 3
                                    || ledParam.ActiveEffect == 0x96   //audio 4
                                    || ledParam.ActiveEffect == 0x81//桌面
                                    || ledParam.ActiveEffect == 0x98   //rgb + audio
                                    )
                                    ledDevice.SetLedFrame(device, i, interval_thread, dataInput);
                            }
                        }

                        i++;
                    }

                    // After its params, the current device gets SetVirtualLedEffectEventTriger
                    // every frame, as it did once in DoWork step 1.
                    if (device == deviceInDoWork)
                        ledDevice.SetVirtualLedEffectEventTriger(device);
                }

            }

            // Lets DoWork report the next frame.
            isSetFrameFinished = true;
        }

        private static void LedBGWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (sender is BackgroundWorker)
            {
                bool isCancelled = e.Cancelled;

                // Signals s_doneEvent when the worker ends, whether it was cancelled or not.
                s_doneEvent.Set();
            }
        }

        #region Audio Visualizer --------------------
        public static void Start()
        {
            if (!s_isRunning)
            {
                s_isRunning = true;
                s_audioDatas.Clear();
                s_audioVisulaizer.Start();
            }
        }

        public static void Stop()
        {
            // Called even when capture is not running, as happens on every frame without audio
            // params.
            s_audioVisulaizer.Stop();
            s_isRunning = false;
            s_audioDatas.Clear();
        }

        #endregion

        #region Event Handlers --------------------
        /// <summary>
        /// Buffers that arrive while capture is off or the effect is paused are thrown away. Empty
        /// buffers are never queued, so a dequeued buffer always holds at least one value.
        /// </summary>
        static void AudioDataArrived(double[] datas)
        {
            if (!s_isRunning || s_isPause)
            {
                if (s_audioDatas.Count > 0)
                    s_audioDatas.Clear();
                return;
            }

            if (datas.Length > 0)
                s_audioDatas.Enqueue(datas);
        }

        #endregion --------------------
    }
}
