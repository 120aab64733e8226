/*
 * Captures whatever plays on the default output through WASAPI loopback and turns it into spectrum
 * arrays sent to AudioDataArrivedEvent. Start wires SaveSamples to the capture's DataAvailable and
 * a 15 ms WinForms timer to ProcessFrame and GetFftData. SaveSamples also calls both directly, so
 * they run from the capture callback as well as from the timer. ProcessFrame mixes the shared
 * Samples buffer down to mono, runs an FFT and blends the result into DftData, and GetFftData
 * sends its first 32 bins. A second chain, DataAvailable to UpdateFft to GetAudioData, decodes
 * per-channel PCM, clips the spectra, groups them into HertzSpan bands scaled to a peak of 60 and
 * multiplies each band by a slowly rising gain.
 */
using NAudio.CoreAudioApi;
using NAudio.Dsp;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static BelteTor.Audiovisualizer;

namespace BelteTor
{
    public class Audiovisualizer
    {
        /// <summary>
        /// WinForms timer, so its Tick handlers run on the thread that pumps the message loop;
        /// Start hooks ProcessFrame and GetFftData to it and Stop unhooks them.
        /// </summary>
        private Timer _timer;
        /// <summary>
        /// Set only when Start finishes without throwing; Start and Stop return early on it, so a
        /// repeated call does nothing.
        /// </summary>
        public bool IsRunning = false;
        private int bitsPerSample;
        private int sampleRate;
        private int channelCount;
        /// <summary>
        /// Hertz per bin of the last ProcessFrame FFT; it stays 0 until the first frame runs, which
        /// keeps GetFftData silent until then.
        /// </summary>
        private double frequencyPerIndex;
        /// <summary>
        /// Interleaved floats from the latest capture buffer, replaced whole by SaveSamples and
        /// read by ProcessFrame under SamplesLock.
        /// </summary>
        private float[] Samples;
        private double[] DftData;
        public int Channels { get; private set; } = 1;

        private object SamplesLock = new object();
        private object DftDataLock = new object();
        /// <summary>
        /// Hook that UpdateFft calls before windowing; the default does nothing.
        /// </summary>
        private Action<double[], double[]> PmcAction { get; set; } = (e, f) => { return; };

        /// <summary>
        /// Hook that UpdateFft calls with the fresh left and right spectra before cropping; the
        /// default does nothing.
        /// </summary>
        private Action<double[], double[]> FftAfterAction { get; set; } = (e, f) => { return; };



        /// <summary>
        /// Used by CreateWeightedFftArray as the number of bands: with 128 bins and 25 bands, each
        /// group spans 5.12 bins.
        /// </summary>
        public int HertzSpan { get; set; } = 25;
        /// <summary>
        /// Window used when FftWindowType is Custom; it is called with the FFT length and must
        /// return at least that many weights. The default returns all ones.
        /// </summary>
        public Func<int, double[]> CustomWindowFunc { get; set; } = (points) =>
        {
            double[] arr = new double[points];

            for (int i = 0; i < arr.Length; i++)
            {
                arr[i] = 1;
            }

            return arr;
        };
        /// <summary>
        /// UpdateFft shapes the window only for Custom and Hamming; every other value, this default
        /// included, falls through to all ones.
        /// </summary>
        public WindowType FftWindowType { get; set; } = WindowType.Hanning;
        /// <summary>
        /// Per-band gains kept by UpdateSpanMinMax and applied by ApplySpanMultiplier; they are
        /// reset to double.MaxValue entries whenever the band count changes.
        /// </summary>
        public List<double> SpanMultipliersLeft { get; set; } = new List<double>();
        public List<double> SpanMultipliersRight { get; set; } = new List<double>();
        /// <summary>
        /// Growth factor per update for each band gain: 1.001 raises a gain by 0.1 percent per call
        /// until it reaches its ceiling.
        /// </summary>
        internal double relativeViewTimeAdjust = 1.001d;
        /// <summary>
        /// CreateWeightedFftArray returns empty lists when DataFftMax, the constant 2, is below
        /// this.
        /// </summary>
        public double NoiseTolerance { get; set; } = 1;
        /// <summary>
        /// Divisor for the threshold step in CropFftWithMinorityPercentage: 1000 lowers the
        /// threshold by a thousandth of the peak per pass.
        /// </summary>
        public int MinorityPercentageStepping { get; set; } = 1000;
        /// <summary>
        /// Percentage of left bins that must reach the crop threshold: with 128 bins and 2 percent,
        /// the loop stops once 3 bins (2.34 percent) reach it.
        /// </summary>
        public int MinorityCropPercentage { get; set; } = 2;

        /// <summary>
        /// The Cdecl marking lets the delegate be marshaled as a native callback with that calling
        /// convention.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void AudioDataDelegate(double[] datas);
        /// <summary>
        /// Receives both kinds of output: up to 32 smoothed bins from GetFftData and the banded
        /// array from GetAudioData.
        /// </summary>
        public AudioDataDelegate AudioDataArrivedEvent;

        public enum WindowType
        {
            None,
            Custom,
            Hanning,
            Hamming,
            Blackman,
            BlackmanExact,
            BlackmanHarris,
            FlatTop,
            Bartlett,
            Cosine
        };

        public Audiovisualizer()
        {
            _timer = new Timer();
        }

        /// <summary>
        /// Non-null only between a successful Start and Stop, which is what IsStarted reports.
        /// </summary>
        WasapiLoopbackCapture _wasapiLoopbackCapture { get; set; }
        /// <summary>
        /// Static sink for the exceptions caught in this class; when it is unset they are dropped.
        /// </summary>
        public static Action<Exception> _ExceptionLogAction { get; set; }

        public bool IsStarted => _wasapiLoopbackCapture != null;
        public int BitsPerSample { get; private set; }

        /// <summary>
        /// Null passes through the division, so with no capture the fallback 32 / 8 gives 4 bytes.
        /// </summary>
        internal int BytesPerSample => (_wasapiLoopbackCapture?.WaveFormat.BitsPerSample) / 8 ?? 32 / 8;


        /// <summary>
        /// Per-frame samples decoded by DataAvailable; for mono input the right array repeats the
        /// left.
        /// </summary>
        internal double[] DataPcmLeft { get; set; }
        internal double[] DataPcmRight { get; set; }

        public void Start()
        {
            if (IsRunning)
                return;

            try
            {
                if (_wasapiLoopbackCapture == null)
                {
                    // The endpoint is looked up and released at once and its result is discarded,
                    // so a failing lookup throws into the catch below before any capture exists.
                    var enumerator = new MMDeviceEnumerator();
                    var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Communications);
                    device.Dispose();
                    enumerator.Dispose();

                    // Loopback capture of the default output; the format values read next stay
                    // fixed for its lifetime.
                    _wasapiLoopbackCapture = new WasapiLoopbackCapture();
                    _wasapiLoopbackCapture.DataAvailable += SaveSamples;

                    bitsPerSample = _wasapiLoopbackCapture.WaveFormat.BitsPerSample;
                    sampleRate = _wasapiLoopbackCapture.WaveFormat.SampleRate;
                    channelCount = _wasapiLoopbackCapture.WaveFormat.Channels;
                    BitsPerSample = bitsPerSample;
                    Channels = channelCount;

                    // Recording starts before the timer, so buffers can reach SaveSamples before
                    // the first tick.
                    _wasapiLoopbackCapture.StartRecording();

                    // Interval in milliseconds; both handlers return early while their inputs are
                    // still unset.
                    _timer.Interval = 15; //~60Hz
                    _timer.Tick += new EventHandler(ProcessFrame);
                    _timer.Tick += new EventHandler(GetFftData);
                    _timer.Enabled = true;
                }
                IsRunning = true;
            }
            catch (Exception e)
            {
                _ExceptionLogAction?.Invoke(e);
                // The fallbacks of 1 and 0 make DataAvailable treat the input as mono and make
                // GetSample return 0.
                Channels = 1;
                BitsPerSample = 0;
            }
        }
        public void Stop()
        {
            if (!IsRunning)
                return;
            try
            {
                if (_wasapiLoopbackCapture != null)
                {
                    _timer.Enabled = false;
                    // A new delegate for the same method and instance compares equal, so this
                    // removes the handler added in Start.
                    _timer.Tick -= new EventHandler(ProcessFrame);
                    _timer.Tick -= new EventHandler(GetFftData);
                    // The using block disposes the object it started with, even though the field
                    // is set to null inside the block.
                    using (_wasapiLoopbackCapture)
                    {
                        _wasapiLoopbackCapture.DataAvailable -= DataAvailable;
                        _wasapiLoopbackCapture.StopRecording();
                        _wasapiLoopbackCapture = null;
                    }
                }
                IsRunning = false;
            }
            catch (Exception e)
            {
                _ExceptionLogAction?.Invoke(e);
            }

            // These are reset after the try whether or not stopping threw.
            Channels = 1;
            BitsPerSample = 0;
        }

        private void SaveSamples(object sender, WaveInEventArgs e)
        {
            // Empty buffers are skipped, so Samples keeps the last real frame.
            if (e.BytesRecorded == 0)
                return;
            var bytesPerSample = bitsPerSample / 8;

            // Reads the buffer as consecutive 4-byte floats whatever bitsPerSample says: 3840
            // bytes become 960 values. The array is swapped in whole under the lock, so
            // ProcessFrame sees either the old buffer or the new one.
            lock (SamplesLock)
                Samples = Enumerable.Range(0, e.BytesRecorded / 4)
                .Select(i => BitConverter.ToSingle(e.Buffer, i * 4))
                .ToArray();

            // Processing runs here on the capture callback as well as on every timer tick, so the
            // same buffer can be processed more than once.
            ProcessFrame(null, null);
            GetFftData(null, null);
        }

        private void GetFftData(object s, EventArgs args)
        {
            // frequencyPerIndex is 0 until ProcessFrame has run once, so nothing is sent before
            // the first spectrum exists.
            if (DftData == null || DftData.Length == 0 || frequencyPerIndex == 0)
                return;
            lock (DftDataLock)
            {
                // Sends at most 32 of the lowest bins; at 187.5 Hz per bin that covers frequencies
                // up to 6000 Hz.
                int points = 32;
                double[] newDftsData = DftData.Take(points).ToArray();

                AudioDataArrived(newDftsData);
            }
        }

        private void ProcessFrame(object s, EventArgs args)
        {
            if (Samples == null)
                return;
            float[][] chanelSamples;
            lock (SamplesLock)
            {
                // De-interleaves the buffer: channel i, frame j is Samples[i + j * channelCount].
                // With 960 values and 2 channels this gives two arrays of 480.
                chanelSamples = Enumerable.Range(0, channelCount)
                    .Select(i => Enumerable.Range(0, Samples.Length / channelCount)
                    .Select(j => Samples[i + j * channelCount])
                    .ToArray())
                    .ToArray();
            }

            // Averages the channels frame by frame into one mono signal.
            float[] average = Enumerable.Range(0, chanelSamples[0].Length)
                .Select(i => Enumerable.Range(0, channelCount)
                .Select(j => chanelSamples[j][i])
                .Average())
                .ToArray();

            // The FFT needs a power-of-two length, so this takes the largest one not above the
            // frame count: 480 gives exponent 8, a 256-sample frame, and the last 224 samples are
            // dropped.
            int powerOfTwo = (int)Math.Floor(Math.Log(average.Length, 2));
            float[] timeFrame = new float[(int)Math.Pow(2, powerOfTwo)];
            Array.Copy(average, timeFrame, Math.Min(average.Length, timeFrame.Length));

            // Real samples become complex values with a zero imaginary part.
            Complex[] fftFrame = timeFrame
                .Select((v, i) => new Complex { X = v })
                .ToArray();

            // true selects the forward transform; powerOfTwo is passed as the log2 of the length.
            FastFourierTransform.FFT(true, powerOfTwo, fftFrame);

            double[] frequencyMagnitudes = fftFrame
                .Select(v => Math.Sqrt(v.X * v.X + v.Y * v.Y))
                .ToArray();
            // Only the first half is kept, because for real input the upper half mirrors it: 256
            // points give 128 bins.
            double[] dftSegment = frequencyMagnitudes.Take(frequencyMagnitudes.Length / 2).ToArray();

            // Hertz per bin, for example 48000 / 256 = 187.5.
            frequencyPerIndex = (double)sampleRate / timeFrame.Length;

            // Rises are blended in at 0.8 of the difference and falls are taken in full, so peaks
            // build up slightly slower and drop at once.
            UpdateDftData(dftSegment, 800 / 1000d, 1);
        }

        private double[] UpdateDftData(double[] newData, double upParam = 1, double downParam = 1)
        {
            if (DftData == null || DftData.Length == 0)
            {
                // The first spectrum has nothing to blend against, so it is stored scaled by
                // upParam.
                return DftData = newData
                    .Select(v => v * upParam)
                    .ToArray();
            }
            else
            {
                lock (DftDataLock)
                {
                    try
                    {
                        return DftData = newData
                        .Select((v, i) =>
                        {
                            // Each new bin is matched to the old curve by relative position, so
                            // frames of different lengths still line up: bin 64 of 128 reads the
                            // old curve at its middle.
                            double percent = (double)i / newData.Length;
                            // DftData still holds the previous array here, because the field is
                            // assigned only after ToArray finishes.
                            double oldValue = GetCurvePoint(DftData, percent);
                            double different = v - oldValue;
                            // With upParam 0.8 and downParam 1, an old 1.0 and a new 2.0 give 1.8,
                            // and an old 1.0 and a new 0.5 give 0.5.
                            return oldValue + (different * (different > 0 ? upParam : downParam));
                        })
                        .ToArray();
                    }
                    catch (IndexOutOfRangeException)
                    {
                        // The exception leaves DftData unchanged; the caller ignores the return
                        // value.
                        return null;
                    }
                }
            }
        }

        private double GetCurvePoint(double[] sequence, double percent)
        {
            // Turns a 0..1 position into a fractional index over the sequence.
            return IndexCurvePoint(sequence, percent * sequence.Length);
        }

        private double IndexCurvePoint(double[] curve, double index)
        {
            // Both neighbours are clamped to the last index, so positions past the end return the
            // last value.
            int index1 = (int)Math.Min(Math.Floor(index), curve.Length - 1);
            int index2 = (int)Math.Min(Math.Ceiling(index), curve.Length - 1);
            if (index1 == index2)
                return curve[index1];
            double value1 = curve[index1];
            double value2 = curve[index2];
            // Linear interpolation: curve [2, 4, 8] at index 1.25 gives 4 + (8 - 4) * 0.25 = 5.
            return value1 + ((value2 - value1) * (index - index1));
        }

        private void DataAvailable(object sender, WaveInEventArgs e)
        {
            int BytesReceived = e.BytesRecorded;
            // Frames per channel: 3840 bytes, 2 channels and 4 bytes per sample give 480.
            int frames = BytesReceived / Channels / BytesPerSample;

            DataPcmLeft = new double[frames];
            DataPcmRight = new double[frames];


            // Looks up the default capture device on every buffer and passes its text to
            // DeviceBase.DebugString.
            var captureDevice = WasapiCapture.GetDefaultCaptureDevice();

            DeviceBase.DebugString($"device={captureDevice}");

            for (int i = 0; i < frames; i++)
            {
                try
                {
                    // Stereo frames are interleaved left first: frame i starts at i *
                    // BytesPerSample * 2, and the right sample follows BytesPerSample bytes later.
                    if (Channels == 2)
                    {
                        DataPcmLeft[i] = GetSample(e.Buffer, i * BytesPerSample * 2);
                        DataPcmRight[i] = GetSample(e.Buffer, i * BytesPerSample * 2 + BytesPerSample);
                    }
                    else
                    {
                        DataPcmLeft[i] = GetSample(e.Buffer, i * BytesPerSample);
                        DataPcmRight[i] = DataPcmLeft[i];
                    }
                }
                catch (Exception e1)
                {
                    // A failed frame is logged and left at 0, and decoding goes on with the next
                    // frame.
                    _ExceptionLogAction?.Invoke(e1);
                }
            }

            // Runs once per buffer, after every frame has been decoded.
            UpdateFft();
        }

        private double GetSample(byte[] buffer, int offset)
        {
            try
            {
                // The result depends on the depth: 8-bit returns the unsigned byte (0..255),
                // 16-bit a signed short, 24-bit the low three bytes of a 4-byte read
                // (0..16777215), and 32-bit the bits as a signed integer. Any other depth,
                // including the 0 set after a failed Start, returns 0.
                switch (BitsPerSample)
                {
                    case 8:
                        return buffer[offset];
                    case 16:
                        return (double)BitConverter.ToInt16(buffer, offset);
                    case 24:
                        return BitConverter.ToInt32(buffer, offset) & 0x00FFFFFF;
                    case 32:
                        return BitConverter.ToInt32(buffer, offset);
                }
            }
            catch (Exception e) { _ExceptionLogAction?.Invoke(e); }
            return 0;
        }

        internal double[] DataFftLeft { get; set; }
        internal double[] DataFftRight { get; set; }
        /// <summary>
        /// Set by CropFftWithMinorityPercentage and cleared by UpdateFft, so each new spectrum is
        /// clipped once.
        /// </summary>
        private bool Cropped { get; set; }
        public double[] Hamming(int size)
        {
            double[] hamming = new double[size];
            for (int i = 0; i < size; i++)
            {
                // Periodic form dividing by size rather than size - 1: size 4 gives 0.08, 0.54,
                // 1.0, 0.54.
                hamming[i] = 0.54 - 0.46 * Math.Cos(2.0 * Math.PI * i / size);
            }
            return hamming;
        }
        private void UpdateFft()
        {
            try
            {
                if (DataPcmLeft == null || DataPcmLeft.Length == 0)
                    return;
                // Largest power of two not above the frame count, starting from 2: 480 frames give
                // 256.
                int powerOfTwo = 2;
                while (powerOfTwo * 2 <= DataPcmLeft.Length)
                {
                    powerOfTwo *= 2;
                }

                PmcAction.Invoke(DataFftLeft, DataPcmRight);

                double[] win;
                switch (FftWindowType)
                {
                    case WindowType.Custom:
                        win = CustomWindowFunc.Invoke(powerOfTwo);
                        break;
                    case WindowType.Hamming:
                        win = Hamming(powerOfTwo);
                        break;
                    default:
                        win = new double[powerOfTwo];
                        for (int i = 0; i < win.Length; i++)
                        {
                            win[i] = 1;
                        }
                        break;
                }

                // Only the first powerOfTwo frames are used; Complex is a struct, so Y starts at
                // 0.
                Complex[] dataLeft = new Complex[powerOfTwo];
                Complex[] dataRight = new Complex[powerOfTwo];

                for (int i = 0; i < powerOfTwo; i++)
                {
                    dataLeft[i].X = (float)(DataPcmLeft[i] * win[i]);
                    dataRight[i].X = (float)(DataPcmRight[i] * win[i]);
                }

                // Each channel gets its own forward transform of the same length.
                FastFourierTransform.FFT(true, (int)Math.Log(powerOfTwo, 2.0), dataLeft);
                FastFourierTransform.FFT(true, (int)Math.Log(powerOfTwo, 2.0), dataRight);

                DataFftLeft = new double[powerOfTwo / 2];
                DataFftRight = new double[powerOfTwo / 2];

                // Each output bin adds the magnitude at i to the one at powerOfTwo - i - 1: with
                // 256 points, bin 0 pairs with 255 and bin 127 with 128.
                for (int i = 0; i < powerOfTwo / 2; i++)
                {
                    double y1 = Math.Sqrt(dataLeft[i].X * dataLeft[i].X + dataLeft[i].Y * dataLeft[i].Y);
                    double y2 = Math.Sqrt(dataLeft[powerOfTwo - i - 1].X * dataLeft[powerOfTwo - i - 1].X + dataLeft[powerOfTwo - i - 1].Y * dataLeft[powerOfTwo - i - 1].Y);

                    double y3 = Math.Sqrt(dataRight[i].X * dataRight[i].X + dataRight[i].Y * dataRight[i].Y);
                    double y4 = Math.Sqrt(dataRight[powerOfTwo - i - 1].X * dataRight[powerOfTwo - i - 1].X + dataRight[powerOfTwo - i - 1].Y * dataRight[powerOfTwo - i - 1].Y);
                    DataFftLeft[i] = y1 + y2;
                    DataFftRight[i] = y3 + y4;
                }

                FftAfterAction.Invoke(DataFftLeft, DataFftRight);
                // Clearing the flag lets the next CropFftWithMinorityPercentage call clip this new
                // spectrum.
                Cropped = false;
                // Delivers the banded, gain-scaled left channel to AudioDataArrivedEvent.
                AudioDataArrived(GetAudioData());
            }
            catch (Exception e)
            {
                _ExceptionLogAction?.Invoke(e);
            }
        }

        internal double SpanMin { get; private set; }
        internal double SpanMax { get; private set; }
        internal bool ValidData => DataFftLeft != null && DataFftLeft.Length > 0 && DataFftRight != null && DataFftRight.Length > 0;
        internal int SampleRate => _wasapiLoopbackCapture?.WaveFormat.SampleRate ?? 0;
        internal double PointSpacingHz
        {
            get
            {
                if (_wasapiLoopbackCapture != null && DataFftLeft != null && DataFftLeft.Length > 0)
                    return (double)SampleRate / DataFftLeft.Length / 2;
                return 1;
            }
        }
        internal double MaxHertz
        {
            get
            {
                try
                {
                    if (ValidData)
                        return DataFftLeft.Length * PointSpacingHz;
                }
                catch (Exception e) { _ExceptionLogAction?.Invoke(e); }
                return 1;
            }
        }

        /// <summary>
        /// Fixed at 2 and compared only with NoiseTolerance.
        /// </summary>
        internal double DataFftMax => 2;

        internal void CropFftWithMinorityPercentage()
        {
            int stepping = MinorityPercentageStepping;
            if (ValidData)
            {
                try
                {
                    if (Cropped)
                        return;
                    // The threshold starts at the highest bin of either channel.
                    double dataFftMax = Math.Max(DataFftLeft.Max(), DataFftRight.Max());

                    double step = dataFftMax / stepping;
                    double iMax = DataFftLeft.Length;
                    // Lowers the threshold by step until at least MinorityCropPercentage percent
                    // of the left bins reach it; only the left channel is counted. A peak of 0
                    // skips the loop, because every bin already reaches it.
                    while (DataFftLeft.Count(f => f >= dataFftMax) / iMax * 100 < MinorityCropPercentage)
                    {
                        dataFftMax -= step;

                    }
                    // Both channels are clipped to the same threshold, so the few tallest bins do
                    // not dominate the later normalisation.
                    for (int i = 0; i < DataFftLeft.Length; i++)
                    {
                        if (DataFftLeft[i] > dataFftMax)
                            DataFftLeft[i] = dataFftMax;
                        if (DataFftRight[i] > dataFftMax)
                            DataFftRight[i] = dataFftMax;
                    }
                    Cropped = true;
                }
                catch (Exception e) { _ExceptionLogAction?.Invoke(e); }
            }
        }

        internal void Adjust(ref double SpanMultiplier, double upMultiplier, double newValue)
        {
            // Grows the gain by upMultiplier but never past newValue: 2.0 * 1.001 = 2.002 is
            // capped to 1.5 when newValue is 1.5. A starting double.MaxValue overflows to infinity
            // and is capped the same way.
            double calcSpan = SpanMultiplier * upMultiplier;
            calcSpan = (calcSpan > newValue) ? newValue : calcSpan;
            SpanMultiplier = calcSpan;
            return;
        }

        private void UpdateSpanMinMax(List<double> left, List<double> right)
        {
            try
            {
                // The extremes of both channels feed the running SpanMax and SpanMin.
                double dataFftMax = Math.Max(left.Max(), right.Max());
                double dataFftMin = Math.Min(left.Min(), right.Min());

                // Per-band extremes start at 0 on every call, so for non-negative input the max
                // lists equal the input and the min lists stay 0.
                List<double> innerleft = new List<double>(new double[left.Count]);
                List<double> innerMaxleft = new List<double>(new double[left.Count]);
                List<double> innerRight = new List<double>(new double[left.Count]);
                List<double> innerMaxRight = new List<double>(new double[left.Count]);

                // SpanMax only grows and SpanMin only falls from its initial 0, so together they
                // track the widest range seen since construction.
                if (dataFftMax > SpanMax)
                    SpanMax = dataFftMax;
                if (dataFftMin < SpanMin)
                    SpanMin = dataFftMin;
                double max, min;

                // A change in band count resets the gains; each new list copies the array, so left
                // and right do not share storage.
                if (SpanMultipliersLeft.Count != left.Count)
                {
                    double[] tempSingle = new double[left.Count];

                    for (int i = 0; i < left.Count; i++)
                    {
                        tempSingle[i] = double.MaxValue;
                    }

                    SpanMultipliersLeft = new List<double>(tempSingle);
                    SpanMultipliersRight = new List<double>(tempSingle);
                }

                for (int i = 0; i < innerMaxleft.Count; i++)
                {
                    if (left[i] > innerMaxleft[i])
                        innerMaxleft[i] = left[i];
                    if (right[i] > innerMaxRight[i])
                        innerMaxRight[i] = right[i];
                    if (left[i] < innerleft[i])
                        innerleft[i] = left[i];
                    if (right[i] < innerRight[i])
                        innerRight[i] = right[i];
                }
                max = 0;
                min = double.MaxValue;

                for (int i = 0; i < innerMaxleft.Count; i++)
                {
                    // Ceiling gain that would stretch this band to the full span: a span of 60 and
                    // a band value of 15 give 4.
                    double newMulplierLeft = (SpanMax - SpanMin) / (innerMaxleft[i] - innerleft[i]);

                    double multiplierLeft = SpanMultipliersLeft[i];
                    // The gain climbs by relativeViewTimeAdjust per call until it meets the
                    // ceiling, and drops to the ceiling at once if the ceiling falls.
                    Adjust(ref multiplierLeft, relativeViewTimeAdjust, newMulplierLeft);
                    SpanMultipliersLeft[i] = multiplierLeft;

                    if (multiplierLeft > max)
                        max = multiplierLeft;
                    if (multiplierLeft < min)
                        min = multiplierLeft;

                    double newMulplierRight = (SpanMax - SpanMin) / (innerMaxRight[i] - innerRight[i]);

                    double multiplierRight = SpanMultipliersRight[i];
                    Adjust(ref multiplierRight, relativeViewTimeAdjust, newMulplierRight);
                    SpanMultipliersRight[i] = multiplierRight;
                }
            }
            catch (Exception e) { _ExceptionLogAction?.Invoke(e); }
        }

        /// <summary>
        /// Holds copies of both lists, so callers can change the result without touching the lists
        /// it was built from.
        /// </summary>
        public struct ListDouble
        {
            public List<double> left;
            public List<double> right;

            public ListDouble(List<double> _left, List<double> _right)
            {
                left = new List<double>(_left);
                right = new List<double>(_right);
            }
        }

        internal ListDouble CreateWeightedFftArray(int hertzSpan)
        {
            List<double> original = new List<double>();
            List<double> originalRight = new List<double>();
            // With the defaults this is false, since DataFftMax is 2 and NoiseTolerance is 1.
            if (DataFftMax < NoiseTolerance)
            {
                return new ListDouble(original, originalRight);
            }
            if (ValidData)
            {
                try
                {
                    // Fractional group size: 128 bins over 25 bands gives 5.12.
                    double pointPerGroup = (double)DataFftLeft.Length / hertzSpan;
                    if (pointPerGroup <= 0)
                    {
                        return new ListDouble(original, originalRight);
                    }

                    List<double> weightedFft = original;
                    List<double> weightedFftRight = originalRight;

                    if (ValidData)
                    {
                        // Clips the spectrum in place first, once per FFT.
                        CropFftWithMinorityPercentage();

                        //first make lists with new resolution
                        double pointer = 0;
                        while (pointer < DataFftLeft.Length)
                        {
                            List<double> innerListLeft = new List<double>();
                            List<double> innerListRight = new List<double>();

                            // Groups start at fractional pointers and the loop steps by whole
                            // bins, so neighbouring groups can share a bin: with 5.12, the first
                            // group takes bins 0 to 5 and the second bins 5 to 10. 128 bins give
                            // exactly 25 groups.
                            for (double i = pointer; i < pointer + pointPerGroup && i < DataFftLeft.Length; i++)//get the percentage range that the sample is in
                            {
                                innerListLeft.Add(DataFftLeft[(int)i]);
                                innerListRight.Add(DataFftRight[(int)i]);
                            }
                            // Only positive values are summed, and the sum is divided by the
                            // fractional group size rather than by the item count.
                            double average = innerListLeft.Where(f => f > 0).Sum();
                            double average1 = innerListRight.Where(f => f > 0).Sum();

                            weightedFft.Add(average / pointPerGroup);
                            weightedFftRight.Add(average1 / pointPerGroup);
                            pointer += pointPerGroup;
                        }
                        //then normalize them
                        //find max

                        double maxNum = Math.Max(weightedFft.Max(), weightedFftRight.Max()) / 60;
                        // maxNum is a sixtieth of the largest band, so the tallest band in either
                        // channel becomes 60. An all-zero spectrum gives 0 / 0, that is NaN, which
                        // the public getters turn into 0.
                        for (int i = 0; i < weightedFft.Count; i++)
                        {
                            weightedFft[i] = weightedFft[i] / maxNum;
                            weightedFftRight[i] = weightedFftRight[i] / maxNum;
                        }
                    }
                    // Updates the gains from this output before returning it; the gains are not
                    // applied here.
                    UpdateSpanMinMax(weightedFft, weightedFftRight);
                    return new ListDouble(weightedFft, weightedFftRight);
                }
                catch (Exception e)
                {
                    _ExceptionLogAction?.Invoke(e);
                    return new ListDouble(original, originalRight);
                }
            }
            else
            {
                return new ListDouble(original, originalRight);
            }
        }

        internal void ApplySpanMultiplier(List<double> values, bool left)
        {
            // Multiplies in place up to the shorter of the two lengths, so any extra values stay
            // unscaled.
            int min = Math.Min(values.Count, left ? SpanMultipliersLeft.Count : SpanMultipliersRight.Count);
            for (int i = 0; i < min; i++)
            {
                values[i] *= left ? SpanMultipliersLeft[i] : SpanMultipliersRight[i];
            }
        }

        public double GetAvrgAudioData()
        {
            // Mean of the gain-scaled left bands with NaN counted as 0; it stays 0 when there are
            // no bands.
            double avrg = 0;
            List<double> weightedFft = CreateWeightedFftArray(HertzSpan).left;
            ApplySpanMultiplier(weightedFft, true);

            double max = 0;
            double summan = 0;
            for (int i = 0; i < weightedFft.Count; i++)
            {
                if (Double.IsNaN(weightedFft[i]))
                    weightedFft[i] = 0;
                if (weightedFft[i] > max)
                    max = weightedFft[i];

                summan += weightedFft[i];
            }
            if (weightedFft.Count > 0)
                avrg = summan / weightedFft.Count;

            return avrg;
        }
        public double[] GetAudioData()
        {
            // Only the left bands are returned; the right bands affect only the gain update.
            List<double> weightedFft = CreateWeightedFftArray(HertzSpan).left;
            ApplySpanMultiplier(weightedFft, true);
            for (int i = 0; i < weightedFft.Count; i++)
            {
                if (Double.IsNaN(weightedFft[i]))
                    weightedFft[i] = 0;
            }

            return weightedFft.ToArray();
        }

        public void AudioDataArrived(double[] datas)
        {
            // Does nothing when no listener is set; the listener runs on whichever thread produced
            // the data.
            if (AudioDataArrivedEvent != null)
                AudioDataArrivedEvent.Invoke(datas);
        }
    }
}
