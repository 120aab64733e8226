using System.Collections.Generic;
using System.Windows.Media;

namespace BelteTor
{
    /// <summary>
    /// Base of the Jm products (JmMouse, JmKeyboard, JmDongle).
    /// </summary>
    public abstract class JmDevice : JmDeviceBase
    {
        /// <summary> Connection type (JmDevType): wired 2, wireless and receiver 1 </summary>
        public enum DeviceType
        {
            WIRED = 2,
            BT = 1,
        }

        #region Constructors
        protected JmDevice()
        {
        }

        protected JmDevice(ushort vid, ushort pid) : base(vid, pid)
        {
        }

        protected JmDevice(ushort vid, ushort pid, object deviceObject) : base(vid, pid, deviceObject)
        {
        }
        #endregion

        #region Public methods
        public bool GetLongDistanceMode(byte profileId, ref bool isOn)
        {
            return HidDevice.GetLongDistanceMode(profileId, ref isOn);
        }

        public bool SetLongDistanceMode(byte profileId, bool isOn)
        {
            return HidDevice.SetLongDistanceMode(profileId, isOn);
        }

        /// <summary> Time until the LED turns off </summary>
        public bool SetLedSleepTime(byte profileId, byte ledId, byte time)
        {
            return HidDevice.SetLedSleepTime(profileId, ledId, time);
        }

        public bool GetLedSleepTime(byte profileId, byte ledId, out byte time)
        {
            time = 0;
            return HidDevice.GetLedSleepTime(profileId, ledId, ref time);
        }
        #endregion

        #region DPI LED and LEDs while moving
        /// <summary>
        /// The DPI indicator's LED id. No file gives it: the id after the logo LED (region 0).
        /// Its LED Effect colours are the stage colours, three bytes (R, G, B) a stage.
        /// </summary>
        public const byte DPI_LED_ID = 0x01;

        /// <summary> Sends the DPI LED effect (the current colours are read back and kept) </summary>
        public bool SetDpiLedEffect(byte profileId, byte effect, byte speed)
        {
            byte effectId = 0, flag = 0, oldSpeed = 0;
            List<byte> colorList = new List<byte>();
            HidDevice.GetLedEffect(profileId, DPI_LED_ID, ref effectId, ref flag, ref oldSpeed, ref colorList);
            return HidDevice.SetLedEffect(profileId, DPI_LED_ID, effect, flag, speed, colorList);
        }

        /// <summary> Reads the DPI LED colour of each stage (levelCount stages) from the device </summary>
        public bool GetDPIStageColors(ref List<Color> colors, int levelCount)
        {
            byte effectId = 0, flag = 0, speed = 0;
            List<byte> colorList = new List<byte>();
            if (!HidDevice.GetLedEffect(sel_profile, DPI_LED_ID, ref effectId, ref flag, ref speed, ref colorList))
            {
                return false;
            }
            colors = new List<Color>();
            for (int i = 0; i < levelCount && i * 3 + 2 < colorList.Count; i++)
            {
                colors.Add(Color.FromRgb(colorList[i * 3], colorList[i * 3 + 1], colorList[i * 3 + 2]));
            }
            return true;
        }

        /// <summary> Sends the DPI LED colour of each stage (effect and speed stay as they are) </summary>
        public bool SetDPIStageColors(List<Color> colors)
        {
            byte effectId = 0, flag = 0, speed = 0;
            List<byte> oldColors = new List<byte>();
            HidDevice.GetLedEffect(sel_profile, DPI_LED_ID, ref effectId, ref flag, ref speed, ref oldColors);
            List<byte> colorList = new List<byte>();
            foreach (Color color in colors)
            {
                colorList.AddRange(new byte[] { color.R, color.G, color.B });
            }
            return HidDevice.SetLedEffect(sel_profile, DPI_LED_ID, effectId, flag, speed, colorList);
        }

        /// <summary> Whether the LEDs turn off while the mouse moves (read from the device) </summary>
        public bool GetMovingMouseLightClose()
        {
            bool close = false;
            HidDevice.GetMovingLightClose(sel_profile, ref close);
            return close;
        }

        public bool SetMovingMouseLightClose(bool close)
        {
            return HidDevice.SetMovingLightClose(sel_profile, close);
        }
        #endregion
    }
}
