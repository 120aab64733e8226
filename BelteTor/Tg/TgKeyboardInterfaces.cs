using System.Collections.Generic;
using System.Windows.Media;

namespace BelteTor
{
    /// <summary>
    /// LED helpers the Tg products share: colours from a profile's byte list, and the effect
    /// list of a region.
    /// </summary>
    public static partial class LedInterface
    {
        /// <summary> R,G,B bytes to colours (one colour every 3 bytes) </summary>
        public static List<Color> DataToColorArray(List<byte> data)
        {
            List<Color> colors = new List<Color>();
            for (int i = 0; i + 2 < data.Count; i += 3)
            {
                colors.Add(Color.FromRgb(data[i], data[i + 1], data[i + 2]));
            }
            return colors;
        }

        /// <summary>
        /// One step of the rainbow wave: LED (row, col) of the x-by-y frame (frame[row * y + col])
        /// takes column col + offset of the product's rainbow table (0xRRGGBB, one table row per
        /// LED row), or, without a table, of colors; offset then moves one column on.
        /// </summary>
        public static void RainbowWRun(uint[,] rainbowArray, Color[] colors, ref Color[] frame, int x, int y, ref int flag, ref int offset)
        {
            int columns = rainbowArray != null ? rainbowArray.GetLength(1) : colors.Length;
            if (columns == 0)
            {
                return;
            }
            for (int row = 0; row < x; row++)
            {
                for (int col = 0; col < y; col++)
                {
                    int index = (col + offset) % columns;
                    if (rainbowArray != null)
                    {
                        uint rgb = rainbowArray[row % rainbowArray.GetLength(0), index];
                        frame[row * y + col] = Color.FromRgb((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb);
                    }
                    else
                    {
                        frame[row * y + col] = colors[index];
                    }
                }
            }
            offset = (offset + 1) % columns;
        }

        /// <summary> One drop of the raindrop effect (started by RaindropTrigger, spread by RaindropRun) </summary>
        public struct RaindropInfo
        {
            public int Row;
            public int Col;
            public int Radius;
            public int ColorId;
            public bool IsActive;
        }

        /// <summary> Sorts the region's effects by id (the software effects are added after this) </summary>
        public static void SortLedEffect<T>(this T device, int regionId, ref List<byte> effectList) where T : ILed
        {
            effectList.Sort();
        }

        /// <summary>
        /// Reads the effect of each LED region of profile profileId from the device into its
        /// entry of ledParams. Stops at the first read that fails.
        /// </summary>
        public static bool GetLedParam<T>(this T device, byte profileId, ref List<ProfileLedParam> ledParams) where T : TgDeviceBase
        {
            foreach (ProfileLedParam param in ledParams)
            {
                byte effectId = 0, flag = 0, speed = 0;
                List<byte> colorList = new List<byte>();
                if (!device.HidDevice.GetLedEffect(profileId, param.RegionId, ref effectId, ref flag, ref speed, ref colorList))
                {
                    return false;
                }
                param.ActiveEffect = effectId;
                param.Flag = flag;
                param.Speed = speed;
                param.ColorList = colorList;
            }
            return true;
        }
    }

    /// <summary>
    /// Battery helper of the Tg products: reads the battery and keeps level and status on the
    /// device.
    /// </summary>
    public static partial class BatteryInterface
    {
        public static bool GetBattery<T>(T device, ref byte level, ref byte status, ref byte reserved1, ref byte reserved2) where T : IBattery
        {
            if (!device.GetBattery(ref level, ref status, ref reserved1, ref reserved2))
            {
                return false;
            }
            device.BatteryLevel = level;
            device.BatteryStatus = status;
            return true;
        }
    }
}
