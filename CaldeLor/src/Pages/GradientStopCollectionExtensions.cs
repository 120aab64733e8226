using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace CaldeLor.Pages
{
    public static class GradientStopCollectionExtensions
    {
        public static Color GetRelativeColor(this GradientStopCollection gsc, double offset)
        {
            // FirstOrDefault takes the first stop at exactly this offset when several stops
            // share it.
            var s = gsc.FirstOrDefault(f => f.Offset == offset);
            if (s != null) return s.Color;
            //the given offset is not found in the collection
            //so with an assumption that the given offset is in between of two offsets
            //defined in the collection try to find the relative color
            //----------------------------Find initial values-----------------------//
            //first is the gradient left stop, second is the gradient right stop
            var first = gsc.Where(w => w.Offset == gsc.Min(m => m.Offset)).First();
            var second = gsc.Where(w => w.Offset == gsc.Max(m => m.Offset)).First();
            foreach (GradientStop item in gsc)
            {
                //find the closest offset to the left side of
                //the target
                if ((item.Offset < offset) && item.Offset > first.Offset)
                    first = item;
                //find the closest offset to the right side of
                //the target
                if ((item.Offset > offset) && item.Offset < second.Offset)
                    second = item;
            }
            //------------------Calculation of ARGB differences---------------------//
            Color relativeColor = new Color() { A = 255, 
                R = (byte)(((offset - first.Offset) * (second.Color.R - first.Color.R) / (second.Offset - first.Offset)) + first.Color.R),
                G = (byte)(((offset - first.Offset) * (second.Color.G - first.Color.G) / (second.Offset - first.Offset)) + first.Color.G),
                B = (byte)(((offset - first.Offset) * (second.Color.B - first.Color.B) / (second.Offset - first.Offset)) + first.Color.B)
            };

            return relativeColor;
        }

        public static double GetRelativeOffset(this GradientStopCollection gsc, Color color, List<Color> listColor)
        {
            //----------------------------Find initial values-----------------------//
            var first = gsc.Where(w => w.Offset == gsc.Min(m => m.Offset)).First();
            var second = gsc.Where(w => w.Offset == gsc.Max(m => m.Offset)).First();
            var secondValue = 0d;
            foreach (GradientStop item in gsc)
            {
                if (item.Color == color)
                {
                    secondValue = item.Offset;
                    return secondValue;
                }
            }
            // Grey has no hue and maps to offset 1.
            if (color.R == color.G && color.G == color.B)
            {
                secondValue = 1;
            }
            else
            {
                List<int> colors = new List<int>();
                colors.Add(color.R);
                colors.Add(color.G);
                colors.Add(color.B);
                colors.Sort();
                byte r, r1;
                // Max channel is 255 and min channel is 0 in both bracketing colors; only the
                // middle channel differs, 255 on the left and 0 on the right.
                if (color.R == colors[2])//max
                {
                    r = r1 = 255;
                }
                else if (color.R == colors[0])//min
                {
                    r = r1 = 0;
                }
                else
                {
                    r = 255;
                    r1 = 0;
                }
                byte g, g1;
                if (color.G == colors[2])//max
                {
                    g = g1 = 255;
                }
                else if (color.G == colors[0])//min
                {
                    g = g1 = 0;
                }
                else
                {
                    g = 255;
                    g1 = 0;
                }
                byte b, b1;
                if (color.B == colors[2])//max
                {
                    b = b1 = 255;
                }
                else if (color.B == colors[0])//min
                {
                    b = b1 = 0;
                }
                else
                {
                    b = 255;
                    b1 = 0;
                }
                // Places the middle channel between min and max on a 0..255 scale; for (255,128,0)
                // sorted [0,128,255] this gives 255*128/255 = 128.
                int middleLevel = (int)(255 * (colors[0] - colors[1]) / Convert.ToDouble(colors[0] - colors[2]));
              
                Color leftColor = System.Windows.Media.Color.FromRgb(r, g, b); 
                Color rightColor = System.Windows.Media.Color.FromRgb(r1, g1, b1); 
                var leftIndex = listColor.FindIndex(x => x.Equals(leftColor)); ;
                var rightIndex = listColor.FindIndex(x => x.Equals(rightColor));
                // When two channels tie, both bracket colors are the same key color, so the next
                // index is used as its neighbour.
                if (leftColor == rightColor)
                    rightIndex = leftIndex + 1;
                // Index i maps to offset i/6; the 5-to-0 pair is the wrap from the last key color
                // back to the first.
                if (leftIndex <= rightIndex || (leftIndex == 5 && rightIndex == 0))
                {
                    secondValue = (double)leftIndex / (double)6;
                    // If the left bracket is brighter, middleLevel is measured from the other end, so it is
                    // complemented.
                    if (leftColor.R + leftColor.G + leftColor.B > rightColor.R + rightColor.G + rightColor.B)
                    {
                        middleLevel = 255 - middleLevel;
                    }
                    // 1530 is 6*255, so middleLevel adds at most 1/6, one key-color segment.
                    secondValue = secondValue + (middleLevel / (double)1530);
                }
                else
                {
                    secondValue = (double)rightIndex / (double)6;
                    if (rightColor.R + rightColor.G + rightColor.B > leftColor.R + leftColor.G + leftColor.B)
                    {
                        middleLevel = middleLevel * (-1);
                    }
                    secondValue = secondValue + (middleLevel / (double)1530);
                }
                // Keeps the result inside 0..1 after the wrap.
                if (secondValue > 1)
                {
                    secondValue -= 1;
                }
                else if (secondValue < 0)
                {
                    secondValue = -secondValue;
                }
            }
            return secondValue;
        }



    }
}
