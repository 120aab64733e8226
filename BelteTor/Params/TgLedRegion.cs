using System;
using System.Collections.Generic;
using System.Windows.Media;
using LangLibrary;

namespace BelteTor
{
    /// <summary>
    /// One LED region of a device (ILed.RegionList): its device id, the effects it supports, its LED
    /// matrix and the state of the software effects drawn into LedFramMatrix.
    /// </summary>
    public class TgLedRegion
    {
        /// <summary>
        /// Position in RegionList.
        /// </summary>
        public int ID;

        /// <summary>
        /// The device's own region id.
        /// </summary>
        public byte LedId;

        public int NameId;

        public byte LedType;

        public byte Fps;

        public byte MatrixX;

        public byte MatrixY;

        public List<byte> EffectList = new List<byte>();

        /// <summary>
        /// One frame of the region, MatrixX rows by MatrixY columns.
        /// </summary>
        public Color[,] LedFramMatrix = new Color[0, 0];

        public LedDynamicParam LedDynamic = new LedDynamicParam(0);

        /// <summary>
        /// Clears the frame and the effect state for the current matrix size.
        /// </summary>
        public void InitLedDynamicParam()
        {
            LedFramMatrix = new Color[MatrixX, MatrixY];
            LedDynamic = new LedDynamicParam(MatrixX * MatrixY);
        }

        /// <summary>
        /// Name of the effect's button images (Images/LedEffect/{name}_Normal.png).
        /// </summary>
        public string GetEffcetImage(int effect)
        {
            return ((LedEffectIndex)effect).ToString();
        }

        public LangKey GetLanguageId(byte effect)
        {
            return EffectLanguageId(effect);
        }

        /// <summary>
        /// The text key named like the effect, or LangKey.Null when there is none.
        /// </summary>
        public static LangKey EffectLanguageId(byte effect)
        {
            LangKey key;
            return Enum.TryParse(((LedEffectIndex)effect).ToString(), out key) ? key : LangKey.Null;
        }
    }

    /// <summary>
    /// State of the software LED effects of one region. The lists hold one entry per LED.
    /// </summary>
    public class LedDynamicParam
    {
        public LedDynamicParam(int ledCount)
        {
            for (int i = 0; i < ledCount; i++)
            {
                ReactiveParams.Add(new LedReactiveParam());
                AreaReactiveParams.Add(new LedReactiveParam());
                RaindropParams.Add(new LedRaindropParam());
            }
            RuninglightParam.Ids = new int[ledCount];
            for (int i = 0; i < ledCount; i++)
            {
                RuninglightParam.Ids[i] = i;
            }
        }

        /// <summary>
        /// Milliseconds (or frames) since the effect started; 0 restarts it.
        /// </summary>
        public int LedTimer;

        public int TimeCount;

        /// <summary>
        /// Press state per key code: 0 up, other values down.
        /// </summary>
        public byte[] KeyDown = new byte[256];

        public LedColourParam StaticParam = new LedColourParam();

        public LedBreathingParam BreathingParam = new LedBreathingParam();

        public LedRuninglightParam RuninglightParam = new LedRuninglightParam();

        public LedWaveParam RainbowWParam = new LedWaveParam();

        public LedWaveParam LightWaveParam = new LedWaveParam();

        public LedSteadystreamParam SteadystreamParam = new LedSteadystreamParam();

        public LedFluxayParam FluxayParam = new LedFluxayParam();

        public List<LedStarlitParam> StarlitParams = new List<LedStarlitParam>();

        public List<LedReactiveParam> ReactiveParams = new List<LedReactiveParam>();

        public List<LedReactiveParam> AreaReactiveParams = new List<LedReactiveParam>();

        public List<LedRaindropParam> RaindropParams = new List<LedRaindropParam>();
    }

    public class LedColourParam
    {
        public Color Colour;
    }

    public class LedBreathingParam
    {
        public int Stage;

        public double Opacity;

        public Color Colour;
    }

    public class LedRuninglightParam
    {
        /// <summary>
        /// Position of the head of the trail.
        /// </summary>
        public int FirstId;

        /// <summary>
        /// Length of the trail.
        /// </summary>
        public int Count = 4;

        /// <summary>
        /// LED index at each trail position.
        /// </summary>
        public int[] Ids = new int[0];

        public int Flag;

        public Color Colour;
    }

    public class LedWaveParam
    {
        public Color[] RandColor = new Color[0];

        public int Flag;

        public int Offset;
    }

    public class LedSteadystreamParam
    {
        public int Flag;

        public int Offset;

        public Color Colour;
    }

    public class LedFluxayParam
    {
        public int GradientValue;

        public int DelayTmr;
    }

    /// <summary>
    /// One star of the starlit effect. Step 0 fades in up to MaxOpacity, 1 fades out, 2 ends and -1
    /// marks it for removal.
    /// </summary>
    public class LedStarlitParam
    {
        public LedStarlitParam(int row, int col, double interval, double maxOpacity, Color colour)
        {
            Row = row;
            Col = col;
            Interval = interval;
            MaxOpacity = maxOpacity;
            Colour = colour;
        }

        public int Row;

        public int Col;

        public double Interval;

        public double MaxOpacity;

        public double Opacity;

        public int Step;

        public Color Colour;
    }

    /// <summary>
    /// Reaction of one key; Step -1 is idle.
    /// </summary>
    public class LedReactiveParam
    {
        public int Step = -1;

        public double Opacity;

        public Color Colour;
    }

    /// <summary>
    /// Raindrop started by one key; Step -1 is idle.
    /// </summary>
    public class LedRaindropParam
    {
        public int Step = -1;

        public int ColorId;
    }
}
