/*
 * Sets ST and then DKS data on key 0x20 of the device opened on handle 4, reads each back into a
 * buffer of its own size, and compares the bytes with what was sent.
 */
using System;
using System.Threading.Tasks;
using UsbHidDevice;
using Xunit;

namespace CaldeLor.Tests
{
    // A key's ST and DKS settings as TgKeyboard.SetKeyMAFunction sends them and GetKeyMAFunction reads them back
    // (against the device stand-in stubs/hid.c, handle 4).
    public class TgKeyTravelTests
    {
        /// <summary>
        /// Task.Run moves the command off the test thread, and .Result blocks until it ends, so any
        /// exception it throws comes back wrapped in AggregateException.
        /// </summary>
        private static bool Run(Func<bool> command) => Task.Run(command).Result;

        [Fact]
        public void StAndDksSetOnAKey_ReadBackTheirSettings()
        {
            var tg = new TgUsbHidDevice();
            tg.Init(4, 64, 0, 30, 1, false);
            try
            {
                // The buffer lengths, 2 for ST and 9 for DKS, match the number of payload bytes
                // each set sends, so a read that returns the sent bytes fills its buffer
                // completely.
                var st = new byte[2];
                var dks = new byte[9];
                Assert.True(Run(() => tg.SetKeyFunction(1, HidCommandID.CMD_ST_FUNCTION, 0x20, 2, 0x21)));
                Assert.True(Run(() => tg.GetKeyFunctionData(1, HidCommandID.CMD_ST_FUNCTION, 0x20, st)));
                Assert.Equal(new byte[] { 2, 0x21 }, st);
                Assert.True(Run(() => tg.SetKeyFunction(1, HidCommandID.CMD_DKS_FUNCTION, 0x20, 4, 5, 6, 7, 1, 2, 4, 8, 3)));
                Assert.True(Run(() => tg.GetKeyFunctionData(1, HidCommandID.CMD_DKS_FUNCTION, 0x20, dks)));
                Assert.Equal(new byte[] { 4, 5, 6, 7, 1, 2, 4, 8, 3 }, dks);
            }
            finally { tg.HidUsb.Free(); }
        }
    }
}
