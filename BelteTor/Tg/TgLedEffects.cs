using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace BelteTor
{
    /// <summary>
    /// Software LED effects of the Tg keyboards, drawn frame by frame into an x-by-y colour matrix
    /// (LED (row, col) is frame[row * y + col]); the product steps them on its effect timer.
    /// </summary>
    public static partial class LedInterface
    {
        private static readonly Random s_random = new Random();

        /// <summary> Picks one of the colours at random </summary>
        public static Color GetRandColor(Color[] colors)
        {
            return colors[s_random.Next(colors.Length)];
        }

        #region Raindrops
        /// <summary>
        /// One step of the raindrops: each active drop draws its ring (the LEDs radius away from
        /// its key) in its colour and grows by one; a drop whose ring has left the matrix ends.
        /// </summary>
        public static void RaindropRun(ref RaindropInfo[] drops, ref Color[] frame, Color[] colors, int x, int y, ref int colorId)
        {
            for (int n = 0; n < drops.Length; n++)
            {
                if (!drops[n].IsActive)
                {
                    continue;
                }
                DrawRaindrop(drops[n], frame, colors, x, y);
                drops[n].Radius++;
                if (drops[n].Radius > Math.Max(x, y))
                {
                    drops[n].IsActive = false;
                }
            }
            if (colorId >= colors.Length)
            {
                colorId = 0;
            }
        }

        /// <summary>
        /// Starts a drop at the pressed key (row, col) in colour colorId, lights the key, and moves
        /// colorId on to the colour of the next drop. With every drop active the key is not started.
        /// </summary>
        public static void RaindropTrigger(ref RaindropInfo[] drops, ref Color[] frame, Color[] colors, int row, int col, int x, int y, ref int colorId)
        {
            for (int n = 0; n < drops.Length; n++)
            {
                if (drops[n].IsActive)
                {
                    continue;
                }
                drops[n] = new RaindropInfo { Row = row, Col = col, Radius = 0, ColorId = colorId % colors.Length, IsActive = true };
                DrawRaindrop(drops[n], frame, colors, x, y);
                drops[n].Radius++;
                colorId = (colorId + 1) % colors.Length;
                break;
            }
        }

        private static void DrawRaindrop(RaindropInfo drop, Color[] frame, Color[] colors, int x, int y)
        {
            for (int row = 0; row < x; row++)
            {
                for (int col = 0; col < y; col++)
                {
                    if (Math.Max(Math.Abs(row - drop.Row), Math.Abs(col - drop.Col)) == drop.Radius)
                    {
                        frame[row * y + col] = colors[drop.ColorId];
                    }
                }
            }
        }
        #endregion

        #region Light wave
        private const int LIGHT_WAVE_LENGTH = 4;

        /// <summary>
        /// One step of the light wave: a band of colour flag (fading over LIGHT_WAVE_LENGTH columns
        /// behind its head at column offset) crosses the matrix; when it has passed, the next
        /// colour starts. The product's light wave table (lightWaveArray) is not read: no file
        /// gives its encoding.
        /// </summary>
        public static void LightWaveRun(uint[] lightWaveArray, Color[] colors, ref Color[] frame, int x, int y, ref int flag, ref int offset)
        {
            if (colors.Length == 0)
            {
                return;
            }
            Color colour = colors[flag % colors.Length];
            for (int row = 0; row < x; row++)
            {
                for (int col = 0; col < y; col++)
                {
                    int distance = offset - col;
                    double level = distance >= 0 && distance < LIGHT_WAVE_LENGTH ? 1 - distance / (double)LIGHT_WAVE_LENGTH : 0;
                    frame[row * y + col] = Color.FromRgb((byte)(colour.R * level), (byte)(colour.G * level), (byte)(colour.B * level));
                }
            }
            offset++;
            if (offset >= y + LIGHT_WAVE_LENGTH)
            {
                offset = 0;
                flag = (flag + 1) % colors.Length;
            }
        }
        #endregion

        #region Steady stream
        private const int MAX_RUN_LED = 10;
        private const int DECAY_RATE = 100 / MAX_RUN_LED;
        private const int DIFF_LED_NUM = MAX_RUN_LED / 2;

        /// <summary>
        /// One step of the steady stream (as TK53HRT draws it): a trail of MAX_RUN_LED LEDs, fading
        /// by DECAY_RATE percent per LED, runs along the rows and back; row k takes colorArray[k],
        /// and odd rows run the other way. timer counts 0 to 2y.
        /// </summary>
        public static void SteadyStreamRun(Color[] colorArray, ref Color[] colors, int X, int Y, ref int timer)
        {
            for (int i = 0; i < MAX_RUN_LED; i++)
            {
                int j = SteadyStreamColumn(timer, i, Y);
                for (int k = 0; j >= 0 && k < X; k++)
                {
                    colors[k % 2 == 0 ? j + k * Y : (k + 1) * Y - 1 - j] = SteadyStreamFade(colorArray[k], i);
                }
            }
            timer++;
            if (timer >= 2 * Y)
            {
                timer = 0;
            }
        }

        /// <summary>
        /// The steady stream in one colour: drawn on row 0, mirrored on the odd rows and repeated
        /// on the even rows.
        /// </summary>
        public static void SteadyStreamRun(Color color, ref Color[] colors, int X, int Y, ref int timer)
        {
            for (int i = 0; i < MAX_RUN_LED; i++)
            {
                int j = SteadyStreamColumn(timer, i, Y);
                if (j >= 0)
                {
                    colors[j] = SteadyStreamFade(color, i);
                }
            }
            for (int k = 1; k < X; k++)
            {
                for (int i = 0; i < Y; i++)
                {
                    colors[k * Y + (k % 2 == 0 ? i : Y - 1 - i)] = colors[i];
                }
            }
            timer++;
            if (timer >= 2 * Y)
            {
                timer = 0;
            }
        }

        /// <summary> Column of the stream's i-th LED (-1 outside the row): 0 to Y-1 going, Y-1 to 0 coming back </summary>
        private static int SteadyStreamColumn(int timer, int i, int y)
        {
            if (timer < y)
            {
                int j = timer + i + DIFF_LED_NUM - MAX_RUN_LED;
                return j >= 0 && j < y ? j : -1;
            }
            int back = timer + i - DIFF_LED_NUM;
            return back <= 2 * y && back > y ? 2 * y - back : -1;
        }

        private static Color SteadyStreamFade(Color color, int i)
        {
            int decay = DECAY_RATE * (MAX_RUN_LED - i);
            return Color.FromArgb(255, (byte)(color.R - decay * color.R / 100), (byte)(color.G - decay * color.G / 100), (byte)(color.B - decay * color.B / 100));
        }
        #endregion
    }

    public abstract partial class TgDevice
    {
        /// <summary>
        /// The profile's colours in turn: colour timeCount of the profile's list, and timeCount
        /// moves on to the next (back to the first after the last).
        /// </summary>
        public static Color GetOneColorByProfile(ProfileLedParam ledParam, ref int timeCount)
        {
            List<Color> colors = LedInterface.DataToColorArray(ledParam.ColorList);
            if (timeCount >= colors.Count)
            {
                timeCount = 0;
            }
            return colors[timeCount++];
        }
    }
}
