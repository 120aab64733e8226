using System.Collections.Generic;
using System.IO;
using UsbHidDevice;

namespace BelteTor
{
    /// <summary>
    /// The LCD defaults a Tg product with a screen loads in Initialize: the GIFs of its embedded
    /// lcdData.bin and its flash table (which video slot starts where).
    /// </summary>
    public static class LcdInterface
    {
        /// <summary>
        /// Adds each GIF held in stream (the GIFs stored one after another, each beginning with
        /// "GIF8") to the device's GifOrginalStreams.
        /// </summary>
        public static void GetGifStreams<T>(T device, Stream stream) where T : ILcd
        {
            if (device.GifOrginalStreams == null)
            {
                device.GifOrginalStreams = new List<Stream>();
            }
            MemoryStream all = new MemoryStream();
            stream.CopyTo(all);
            byte[] data = all.ToArray();
            int start = -1;
            for (int i = 0; i <= data.Length; i++)
            {
                bool isHeader = i + 4 <= data.Length && data[i] == 'G' && data[i + 1] == 'I' && data[i + 2] == 'F' && data[i + 3] == '8';
                if ((isHeader || i == data.Length) && start >= 0)
                {
                    device.GifOrginalStreams.Add(new MemoryStream(data, start, i - start, false));
                }
                if (isHeader)
                {
                    start = i;
                }
            }
        }

        /// <summary>
        /// Sets the device's default flash table: videoNumb slots starting at addresses, each
        /// holding as many frames of frameSize bytes as fit before the next slot (the last one as
        /// many as the one before it), none stored yet, slot activeId active.
        /// </summary>
        public static void InitDefaultFlashTable<T>(T device, uint frameSize, byte maxVideoNumb, byte activeId, byte videoNumb, uint[] addresses) where T : ILcd
        {
            TgUsbHidDevice.FlashTable table = new TgUsbHidDevice.FlashTable();
            table.ActiveId = activeId;
            table.MaxVideoNumb = maxVideoNumb;
            table.VideoNumb = videoNumb;
            for (int i = 0; i < addresses.Length; i++)
            {
                uint size = i + 1 < addresses.Length ? addresses[i + 1] - addresses[i] : (i > 0 ? addresses[i] - addresses[i - 1] : 0);
                table.VideoList.Add(new TgUsbHidDevice.VideoParam(0, (ushort)(size / frameSize), addresses[i]));
            }
            device.DefaultFlashTable = table;
        }

        #region LCD commands of the LCD page
        private static TgUsbHidDevice Hid(ILcd device)
        {
            return (TgUsbHidDevice)((DeviceBase)device).HidDevice;
        }

        public static bool GetFlashAttribute(ILcd device, ref TgUsbHidDevice.FlashAttribute attribute)
        {
            return Hid(device).GetFlashAttribute(ref attribute);
        }

        public static bool GetFlashTableAccess(ILcd device, byte tableId, ref TgUsbHidDevice.FlashTable table, int addressUnit)
        {
            return Hid(device).GetFlashTable(tableId, ref table, addressUnit);
        }

        /// <summary> Writes the table with activeId as the slot the screen shows. </summary>
        public static bool SetFlashTableAccess(ILcd device, byte tableId, TgUsbHidDevice.FlashTable table, int activeId)
        {
            return Hid(device).SetFlashTable(tableId, table, (byte)activeId, device.FrameAddressUnit);
        }

        public static bool SetFlashMemoryAccess(ILcd device, bool open)
        {
            return Hid(device).SetFlashMemoryAccess(open);
        }

        public static bool EraseMemoryAccess(ILcd device, byte[] address)
        {
            return Hid(device).EraseMemory(address);
        }

        public static bool ProgramMemoryAccess(ILcd device, byte[] address, byte[] data)
        {
            return Hid(device).ProgramMemory(address, data);
        }

        public static bool GetVideoData(ILcd device, byte[] address, ref byte[] buf)
        {
            return Hid(device).ReadMemory(address, ref buf);
        }

        public static bool GetLcdBrightness(ILcd device, ref byte open, ref byte bright)
        {
            return Hid(device).GetLcdBrightness(ref open, ref bright);
        }

        public static bool SetLcdBrightness(ILcd device, byte open, byte bright)
        {
            return Hid(device).SetLcdBrightness(open, bright);
        }
        #endregion
    }
}
