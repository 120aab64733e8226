using System;
using System.Collections.Generic;
using System.Linq;
using UsbLibrary;
using static UsbHidDevice.HidCommandID;

namespace UsbHidDevice
{
    /// <summary>
    /// The Jm transport: the Tg feature reports, with every payload led by the device's class id
    /// (Cid) and mode id (Mid), so that a receiver passes the command on to the device it names.
    /// </summary>
    public class JmUsbHidDevice : TgUsbHidDevice
    {
        public byte Cid;
        public byte Mid;

        // Command ids from TgHidUsb's table that HidCommandID does not name.
        private const byte CMD_TIME_TO_DIM = 0x01;
        private const byte CMD_BUTTON_DEBOUNCE = 0x02;

        /// <summary>
        /// The LCD's own interface, reopened before each image is written.
        /// </summary>
        public int LCD_Handle = -1;
        public String LcdFilePath = "";

        public class LcdInformation
        {
            public int LcdSpeed;
            public int GifFlashAddress;
            public int Width;
            public int Height;
            public int FrameCount;
        }

        public class LcdAttr
        {
            public List<LcdInformation> LcdInfors = new List<LcdInformation>();
            public int LcdStartAddress;
            /// <summary>
            /// Counts from 1.
            /// </summary>
            public int CurrentLcdId;
        }

        /// <summary>
        /// Sends the payload behind Cid and Mid and returns the reply's payload behind them.
        /// </summary>
        protected override byte[] Command(byte classId, byte cmdId, byte profileId, params byte[] payload)
        {
            byte[] data = new byte[payload.Length + 2];
            data[0] = Cid;
            data[1] = Mid;
            Array.Copy(payload, 0, data, 2, payload.Length);

            byte[] reply = base.Command(classId, cmdId, profileId, data);
            if (reply == null)
                return null;

            byte[] result = new byte[reply.Length - 2];
            Array.Copy(reply, 2, result, 0, result.Length);
            return result;
        }

        /// <summary>
        /// True when the given profile is the device's active one.
        /// </summary>
        public override bool CheckActive(byte profileId)
        {
            byte activeId = 0;
            return GetProfileActive(ref activeId) && activeId == profileId;
        }

        /// <summary>
        /// Payload: [0] key id, [1] data size, then the data.
        /// </summary>
        private bool SetKeyData(byte classId, byte cmdId, byte profileId, int keyId, byte[] data)
        {
            byte[] payload = new byte[2 + data.Length];
            payload[0] = (byte)keyId;
            payload[1] = (byte)data.Length;
            Array.Copy(data, 0, payload, 2, data.Length);
            return Command(classId, cmdId, profileId, payload) != null;
        }

        public override bool SetButtonAssign(byte profileId, int keyId, byte[] data)
        {
            return SetKeyData(CLASS_BUTTON, CMD_BUTTON_ASSIGNMENT, profileId, keyId, data);
        }

        public override bool GetButtonAssign(byte profileId, int keyId, out byte[] data)
        {
            byte[] reply = Command(CLASS_BUTTON, CMD_GET | CMD_BUTTON_ASSIGNMENT, profileId, (byte)keyId);
            data = new byte[reply == null ? 0 : Math.Min((int)reply[1], reply.Length - 2)];
            if (reply != null)
                Array.Copy(reply, 2, data, 0, data.Length);
            return reply != null;
        }

        /// <summary>
        /// The key's data beside its button assignment (the second buffer the button conversion
        /// gives).
        /// </summary>
        public override bool SetKeyButtonData(byte profileId, int keyId, byte[] data)
        {
            return SetKeyData(CLASS_KEY, CMD_KEY_ASSIGNMENT, profileId, keyId, data);
        }

        /// <summary>
        /// Payload: the time, little-endian.
        /// </summary>
        public override bool SetLedTimeToSleep(byte profileId, int time)
        {
            return Command(CLASS_POWER, CMD_TIME_TO_SLEEP, profileId, (byte)time, (byte)(time >> 8)) != null;
        }

        public bool GetLongDistanceMode(byte profileId, ref bool isOn)
        {
            byte[] reply = Command(CLASS_SENSOR, CMD_GET | CMD_SENSOR_LIFTED_V2, profileId);
            if (reply != null)
                isOn = reply[0] == 1;
            return reply != null;
        }

        public bool GetLedBrightness(byte profileId, byte ledId, ref byte level)
        {
            byte[] reply = Command(CLASS_LED, CMD_GET | CMD_LED_BRIGHTNESS, profileId, ledId);
            if (reply != null)
                level = reply[1];
            return reply != null;
        }

        /// <summary>
        /// Button Debounce Time (the key response time, ms).
        /// </summary>
        public bool SetResponseTime(byte profileId, byte time)
        {
            return Command(CLASS_BUTTON, CMD_BUTTON_DEBOUNCE, profileId, time) != null;
        }

        /// <summary>
        /// Reply: laid out as SetResponseTime's payload.
        /// </summary>
        public bool GetResponseTime(byte profileId, ref byte time)
        {
            byte[] reply = Command(CLASS_BUTTON, CMD_GET | CMD_BUTTON_DEBOUNCE, profileId);
            if (reply != null)
                time = reply[0];
            return reply != null;
        }

        public bool SetLongDistanceMode(byte profileId, bool isOn)
        {
            return Command(CLASS_SENSOR, CMD_SENSOR_LIFTED_V2, profileId, (byte)(isOn ? 1 : 0)) != null;
        }

        /// <summary>
        /// Time to Dim of one LED. Payload: [0] LED id, [1] time.
        /// </summary>
        public bool SetLedSleepTime(byte profileId, byte ledId, byte time)
        {
            return Command(CLASS_POWER, CMD_TIME_TO_DIM, profileId, ledId, time) != null;
        }

        public bool GetLedSleepTime(byte profileId, byte ledId, ref byte time)
        {
            byte[] reply = Command(CLASS_POWER, CMD_GET | CMD_TIME_TO_DIM, profileId, ledId);
            if (reply != null)
                time = reply[1];
            return reply != null;
        }

        /// <summary>
        /// Device Mode: [0] 1 while the driver runs, 0 when it leaves.
        /// </summary>
        public bool SetPcDriverState(bool isOn)
        {
            return Command(CLASS_DEVICE, CMD_DEVICE_MODE, 0, (byte)(isOn ? 1 : 0)) != null;
        }

        /// <summary>
        /// Closes the handle and opens the path again as LCD_Handle.
        /// </summary>
        public bool ReOpen(int handle, string filePath)
        {
            if (handle > 0)
                Win32Usb.CloseHandle(new IntPtr(handle));

            IntPtr newHandle = Win32Usb.CreateFile(filePath, 0xC0000000, 3, IntPtr.Zero, 3, 0, IntPtr.Zero);
            bool ret = newHandle != IntPtr.Zero && newHandle != Win32Usb.INVILD_HANLE_VALUE;
            this.LCD_Handle = ret ? (int)newHandle.ToInt64() : -1;
            this.LcdFilePath = filePath;
            return ret;
        }

        #region Moving mouse light
        // No name in TgHidUsb's table: the free Lighting id after 0x06 (LED Charging Effect Control).
        private const byte CMD_LED_MOVING_LIGHT_CLOSE = 0x07;

        /// <summary>
        /// Payload: [0] 1 turns the LEDs off while the mouse moves, 0 keeps them on.
        /// </summary>
        public bool SetMovingLightClose(byte profileId, bool close)
        {
            return Command(CLASS_LED, CMD_LED_MOVING_LIGHT_CLOSE, profileId, (byte)(close ? 1 : 0)) != null;
        }

        public bool GetMovingLightClose(byte profileId, ref bool close)
        {
            byte[] reply = Command(CLASS_LED, CMD_GET | CMD_LED_MOVING_LIGHT_CLOSE, profileId);
            if (reply != null)
                close = reply[0] == 1;
            return reply != null;
        }
        #endregion

        #region LCD
        // No file gives the Jm LCD commands: they take the free class 0x0B of TgHidUsb's table.
        private const byte CLASS_JM_LCD = 0x0B;
        private const byte CMD_JM_LCD_INFORMATION = 0x10;
        private const byte CMD_JM_LCD_INDEX = 0x11;
        private const byte CMD_JM_LCD_PREPARE = 0x12;
        private const byte CMD_JM_LCD_MEMORY = 0x13;

        /// <summary>
        /// Reply: [0] current image (from 1), [1..4] start address, then per image 11 bytes: [0..1]
        /// speed, [2..5] flash address, [6..7] width, [8..9] height, [10] frames (big-endian).
        /// </summary>
        public bool GetLcdInformation(ref LcdAttr attr)
        {
            byte[] r = Command(CLASS_JM_LCD, CMD_GET | CMD_JM_LCD_INFORMATION, 0);
            if (r == null)
                return false;
            attr = new LcdAttr { CurrentLcdId = r[0], LcdStartAddress = r[1] << 24 | r[2] << 16 | r[3] << 8 | r[4] };
            for (int j = 5; j + 11 <= r.Length; j += 11)
            {
                attr.LcdInfors.Add(new LcdInformation
                {
                    LcdSpeed = r[j] << 8 | r[j + 1],
                    GifFlashAddress = r[j + 2] << 24 | r[j + 3] << 16 | r[j + 4] << 8 | r[j + 5],
                    Width = r[j + 6] << 8 | r[j + 7],
                    Height = r[j + 8] << 8 | r[j + 9],
                    FrameCount = r[j + 10]
                });
            }
            return true;
        }

        /// <summary>
        /// Payload: [0] the image the screen shows (from 1).
        /// </summary>
        public bool SetLcdIndex(int index)
        {
            return Command(CLASS_JM_LCD, CMD_JM_LCD_INDEX, 0, (byte)index) != null;
        }

        /// <summary>
        /// Payload: [0] type, [1] image (from 1), [2..3] width, [4..5] height, [6..9] flash
        /// address, [10..11] speed, [12] frames (big-endian).
        /// </summary>
        public bool WriteLcdPrepare(byte type, byte index, ushort width, ushort height, int address, ushort speed, byte frames)
        {
            return Command(CLASS_JM_LCD, CMD_JM_LCD_PREPARE, 0, type, index, (byte)(width >> 8), (byte)width, (byte)(height >> 8), (byte)height,
                (byte)(address >> 24), (byte)(address >> 16), (byte)(address >> 8), (byte)address, (byte)(speed >> 8), (byte)speed, frames) != null;
        }

        /// <summary>
        /// Writes data from address in packets of packetSize bytes. Payload: [0..3] address,
        /// big-endian, [4] byte count, then the bytes. progress gets the percent written.
        /// </summary>
        public bool WriteLcdMemory(int address, byte[] data, Action<int> progress, int packetSize)
        {
            for (int offset = 0; offset < data.Length; offset += packetSize)
            {
                int size = Math.Min(packetSize, data.Length - offset);
                int at = address + offset;
                byte[] payload = new byte[5 + size];
                payload[0] = (byte)(at >> 24);
                payload[1] = (byte)(at >> 16);
                payload[2] = (byte)(at >> 8);
                payload[3] = (byte)at;
                payload[4] = (byte)size;
                Array.Copy(data, offset, payload, 5, size);
                if (Command(CLASS_JM_LCD, CMD_JM_LCD_MEMORY, 0, payload) == null)
                    return false;
                if (progress != null)
                    progress((offset + size) * 100 / data.Length);
            }
            return true;
        }
        #endregion
    }
}
