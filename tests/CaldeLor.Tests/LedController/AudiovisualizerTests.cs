using System;
using System.Collections.Generic;
using System.Reflection;
using BelteTor;
using NAudio.Wave;
using Xunit;

namespace CaldeLor.Tests
{
    // The live path of the audio effects: a captured block of 32-bit float samples turned into the
    // 32 low spectrum levels that LedController feeds to the audio LEDs. Capture (WASAPI) does not
    // run here, so the capture format is set and the block handed in as the capture callback would.
    public class AudiovisualizerTests
    {
        const int Rate = 48000;
        const int Frames = 480;         // 10 ms: cut to 256 samples, 187.5 Hz per level
        const double Hz = 1875;         // exactly level 10, 10 whole periods in 256 samples

        static readonly BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        static List<double[]> Capture(Audiovisualizer visualizer, int channels, params float[][] blocks)
        {
            typeof(Audiovisualizer).GetField("sampleRate", Private).SetValue(visualizer, Rate);
            typeof(Audiovisualizer).GetField("channelCount", Private).SetValue(visualizer, channels);
            typeof(Audiovisualizer).GetField("bitsPerSample", Private).SetValue(visualizer, 32);
            var levels = new List<double[]>();
            visualizer.AudioDataArrivedEvent += datas => levels.Add(datas);
            MethodInfo saveSamples = typeof(Audiovisualizer).GetMethod("SaveSamples", Private);
            foreach (float[] block in blocks)
            {
                var bytes = new byte[block.Length * 4];
                Buffer.BlockCopy(block, 0, bytes, 0, bytes.Length);
                saveSamples.Invoke(visualizer, new object[] { null, new WaveInEventArgs(bytes, bytes.Length) });
            }
            return levels;
        }

        // Interleaved frames; each channel plays a sine of the given amplitude.
        static float[] Sine(params double[] amplitudes)
        {
            var block = new float[Frames * amplitudes.Length];
            for (int j = 0; j < Frames; j++)
                for (int c = 0; c < amplitudes.Length; c++)
                    block[j * amplitudes.Length + c] = (float)(amplitudes[c] * Math.Sin(2 * Math.PI * Hz * j / Rate));
            return block;
        }

        static int Peak(double[] levels)
        {
            int peak = 0;
            for (int i = 1; i < levels.Length; i++)
                if (levels[i] > levels[peak])
                    peak = i;
            return peak;
        }

        [Fact]
        public void CapturedTone_GivesThirtyTwoLevels_PeakingAtItsFrequency()
        {
            List<double[]> levels = Capture(new Audiovisualizer(), 2, Sine(0.5, 0.5));

            double[] frame = Assert.Single(levels);
            Assert.Equal(32, frame.Length);
            Assert.Equal(10, Peak(frame));
            // magnitude 0.5 / 2 = 0.25 (the forward transform divides by the 256 samples), the first frame stored at 0.8 of it
            Assert.Equal(0.2, frame[10], 3);
            Assert.True(frame[5] < 0.01 && frame[20] < 0.01);
        }

        [Fact]
        public void Channels_AreAveragedToMonoBeforeTheTransform()
        {
            double[] frame = Capture(new Audiovisualizer(), 2, Sine(0.5, 0.0))[0];

            Assert.Equal(0.1, frame[10], 3);
        }

        [Fact]
        public void Levels_RiseByEightTenthsOfTheGap_AndFallAtOnce()
        {
            List<double[]> levels = Capture(new Audiovisualizer(), 1, Sine(0.5), Sine(0.5), Sine(0.25));

            Assert.Equal(3, levels.Count);
            Assert.Equal(0.2, levels[0][10], 3);
            Assert.Equal(0.2 + 0.8 * (0.25 - 0.2), levels[1][10], 3);
            Assert.Equal(0.125, levels[2][10], 3);
        }
    }
}
