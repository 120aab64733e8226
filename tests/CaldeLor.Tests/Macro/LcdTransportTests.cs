/*
 * Programs a 52-byte packet into device memory and reads 48 bytes back. It then writes a flash
 * table with two video entries and reads it back. Both steps go through a TgUsbHidDevice on handle
 * 9, and Run executes each call on a pool thread and returns its result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UsbHidDevice;
using Xunit;

namespace CaldeLor.Tests
{
    // The LCD page's frames on their way to the screen (LcdInterface -> TgUsbHidDevice), against
    // the device stand-in stubs/hid.c (handle 9).
    public class LcdTransportTests
    {
        private static bool Run(Func<bool> command) => Task.Run(command).Result;

        [Fact]
        public void FramePacketProgrammed_ReadsBack_AndTheFlashTableKeepsItsSlots()
        {
            var tg = new TgUsbHidDevice();
            tg.Init(9, 64, 0, 30, 1, false);
            try
            {
                byte[] address = { 0x00, 0x10, 0x00, 0x00 };
                byte[] packet = Enumerable.Range(1, 52).Select(i => (byte)i).ToArray();
                byte[] read = new byte[48];
                Assert.True(Run(() => tg.ProgramMemory(address, packet)));
                Assert.True(Run(() => tg.ReadMemory(address, ref read)));
                // Only the first 48 of the 52 programmed bytes are compared, matching the size of
                // the read buffer.
                Assert.Equal(packet.Take(48), read);

                var table = new TgUsbHidDevice.FlashTable { MaxVideoNumb = 2, VideoNumb = 2,
                    VideoList = new List<TgUsbHidDevice.VideoParam> { new TgUsbHidDevice.VideoParam(3, 32, 0), new TgUsbHidDevice.VideoParam(1, 32, 0x100000) } };
                var back = new TgUsbHidDevice.FlashTable();
                // The table is written with first argument 1 at 0x8000. Reading it back from
                // 0x8000 gives ActiveId 1 and a VideoList equal to the one written, compared
                // element by element.
                Assert.True(Run(() => tg.SetFlashTable(1, table, 1, 0x8000)));
                Assert.True(Run(() => tg.GetFlashTable(1, ref back, 0x8000)));
                Assert.Equal(1, back.ActiveId);
                Assert.Equal(table.VideoList, back.VideoList);
            }
            finally { tg.HidUsb.Free(); }
        }
    }
}
