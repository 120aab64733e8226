/*
 * Maps between positions and colours on a WPF gradient. GetRelativeColor linearly interpolates
 * red, green and blue between the stops on either side of an offset and returns an opaque colour.
 * GetRelativeOffset goes the other way: on an exact colour match it returns that stop's offset,
 * otherwise it builds a position from the order of the colour's channels and from where two
 * saturated reference colours sit in a caller-supplied list, treated as six equal segments. The
 * two methods share no state and read only their arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace CaldeLor
{
    public static class GradientStopCollectionExtensions
    {
        /// <summary>
        /// Stops may come in any order, because the bracketing stops are found by scanning rather
        /// than by position. An empty collection throws InvalidOperationException from the Min or
        /// First calls.
        /// </summary>
        public static Color GetRelativeColor(this GradientStopCollection gsc, double offset)
        {
            // If there is an exact offset match, return that color.
            var match = gsc.FirstOrDefault(f => f.Offset == offset);

            // FirstOrDefault takes the first stop at exactly this offset when several stops
            // share it.
            if (match != null)
                return match.Color;

            // Initialize the previous stop to to the first stop with the minimum offset.
            var prevStop = gsc.Where(w => w.Offset == gsc.Min(m => m.Offset)).First();

            // Initialize the next stop to the first stop with the maximum offset.
            var nextStop = gsc.Where(w => w.Offset == gsc.Max(m => m.Offset)).First();

            // Loop through the stop collection to find the closest stop.
            foreach (var currStop in gsc)
            {
                // Find the previous offset closet to the offset param.
                if (currStop.Offset < offset && currStop.Offset > prevStop.Offset)
                    prevStop = currStop;

                // Find the next offset closet to the offset param.
                if (currStop.Offset > offset && currStop.Offset < nextStop.Offset)
                    nextStop = currStop;
            }

            //
            // Linearly interpolate between the two closest colors to get interpolated
            // color at the specified offset.
            //
            // http://en.wikipedia.org/wiki/Linear_interpolation
            byte red = (byte)((offset - prevStop.Offset) * (nextStop.Color.R - prevStop.Color.R) / (nextStop.Offset - prevStop.Offset) + prevStop.Color.R);
            // For example, with (255,0,0) at offset 0 and (0,0,255) at offset 1, offset 0.25 gives
            // R = 0.25*(0-255)/1+255 = 191.25 and B = 0.25*255/1+0 = 63.75, and the byte casts
            // truncate these to 191 and 63.
            byte green = (byte)((offset - prevStop.Offset) * (nextStop.Color.G - prevStop.Color.G) / (nextStop.Offset - prevStop.Offset) + prevStop.Color.G);
            byte blue = (byte)((offset - prevStop.Offset) * (nextStop.Color.B - prevStop.Color.B) / (nextStop.Offset - prevStop.Offset) + prevStop.Color.B);
            // Alpha is always 255, so the stops' transparency is not carried into the result.
            return new Color { A = 255, R = red, G = green, B = blue };
        }

        /// <summary>
        /// An exact colour match is tried first. If there is none, the offset is derived from the
        /// colour's channels and from listColor, which is indexed as six equal segments of the 0..1
        /// range.
        /// </summary>
        public static double GetRelativeOffset(this GradientStopCollection gsc, Color color, List<Color> listColor)
        {
            var prevStop = gsc.Where(w => w.Offset == gsc.Min(m => m.Offset)).First();
            var nextStop = gsc.Where(w => w.Offset == gsc.Max(m => m.Offset)).First();

            double offset = 0;
            foreach (var currStop in gsc)
            {
                // Equality compares whole colours, and the first matching stop in enumeration
                // order wins.
                if (currStop.Color == color)
                {
                    offset = currStop.Offset;
                    return offset;
                }
            }

            // A grey colour, with all three channels equal, has no channel order to place it by,
            // so it maps to offset 1.
            if (color.R == color.G && color.G == color.B)
            {
                offset = 1;
            }
            else
            {
                // After sorting, tempCol[0] is the smallest channel, tempCol[1] the middle one and
                // tempCol[2] the largest.
                List<int> tempCol = new List<int>();
                tempCol.Add(color.R);
                tempCol.Add(color.G);
                tempCol.Add(color.B);
                tempCol.Sort();
                byte red1, usedRed;
                // The largest channel becomes 255 in both reference colours and the smallest
                // becomes 0 in both. The middle channel becomes 255 in color1 and 0 in color2. A
                // channel that ties with the largest takes the first branch.
                if (color.R == tempCol[2])
                {
                    usedRed = red1 = 255;
                }
                else if (color.R == tempCol[0])
                {
                    usedRed = red1 = 0;
                }
                else
                {
                    red1 = 255;
                    usedRed = 0;
                }

                byte green1, usedGreen;
                if (color.G == tempCol[2])
                {
                    usedGreen = green1 = 255;
                }
                else if (color.G == tempCol[0])
                {
                    usedGreen = green1 = 0;
                }
                else
                {
                    green1 = 255;
                    usedGreen = 0;
                }

                byte blue1, usedBlue;
                if (color.B == tempCol[2])
                {
                    usedBlue = blue1 = 255;
                }
                else if (color.B == tempCol[0])
                {
                    usedBlue = blue1 = 0;
                }
                else
                {
                    blue1 = 255;
                    usedBlue = 0;
                }

                // This gives the middle channel's position between the smallest and the largest,
                // scaled to 0..255. For (255,128,0) it is 255*(0-128)/(0-255) = 128, so color1 is
                // (255,255,0) and color2 is (255,0,0). The divisor is nonzero because grey was
                // handled above.
                int rateRGB = (int)(255*(tempCol[0] - tempCol[1]) / Convert.ToDouble((tempCol[0] - tempCol[2])));

                var color1 = Color.FromRgb(red1, green1, blue1);
                var color2 = Color.FromRgb(usedRed, usedGreen, usedBlue);

                int index1 = listColor.FindIndex(x => x.Equals(color1));
                int index2 = listColor.FindIndex(x => x.Equals(color2));

                // The two colours are equal when two channels tie. For (255,255,0) the rate would
                // be 255*(0-255)/(0-255) = 255, so it is reset to 0 and the offset lands exactly
                // on color1's segment start.
                if (color1 == color2)
                {
                    index2 = index1 + 1;
                    rateRGB = 0;
                }

                // Indices 5 and 0 are treated as neighbours, which lets the six segments wrap
                // around.
                if (index1 <= index2 || (index1 == 5 && index2 == 0))
                {
                    offset = index1 / 6.0;
                    if ((color1.R + color1.G + color1.B) > (color2.R + color2.G + color2.B))
                    {
                        rateRGB = 255 - rateRGB;
                    }

                    // Each list index is worth 1/6, and the rate adds at most 255/1530, which is
                    // another 1/6. With index1 = 1 and rate 128 this gives 1/6 + 127/1530, about
                    // 0.2497.
                    offset = offset + rateRGB / Convert.ToDouble(255 * 6);
                }
                else
                {
                    offset = index2 / 6.0;
                    if ((color2.R + color2.G + color2.B) > (color1.R + color1.G + color1.B))
                    {
                        rateRGB = -rateRGB;
                    }
                    offset = offset + rateRGB / Convert.ToDouble(255 * 6);
                }

                // Results above 1 wrap by subtracting 1, and negative results are mirrored to
                // positive.
                if (offset > 1)
                    offset -= 1;
                else if (offset < 0)
                    offset = -offset;
            }

            return offset;
        }
    }
}
