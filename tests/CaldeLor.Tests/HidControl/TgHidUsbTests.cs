/*
 * Drives TgHidUsb through SetCommand and SetCommandOnly against the native hidstub library, with a
 * separate handle for each test so that armed replies do not carry over. HidStub_Next sets how the
 * next reply on a handle behaves, and each test checks whether the command then succeeds or fails.
 * The constructor options busyGetCounts and setCounts set how many busy polls and resends are
 * allowed. IsCheckCRC turns on checking of each reply.
 */
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using HidControl;
using Xunit;

namespace CaldeLor.Tests
{
    // HidControl.TgHidUsb over ToolLibrary.UsbControl, against the device stand-in stubs/hid.c (one handle per test).
    public class TgHidUsbTests
    {
        [DllImport("hidstub")]
        private static extern void HidStub_Next(int handle, int busy, int status, int fault);

        /// <summary>
        /// Builds a 64-byte report with 1 at byte 2, the class at byte 3, the command at byte 4 and
        /// the payload at byte 7; byte 1 starts at 0 and is checked after a get.
        /// </summary>
        private static byte[] Report(byte cls, byte cmd, byte payload = 0)
        {
            var report = new byte[64];
            report[2] = 1;
            report[3] = cls;
            report[4] = cmd;
            report[7] = payload;
            return report;
        }

        // Off managed thread 1, where SetCommand would pump Windows Forms messages.
        private static bool Send(TgHidUsb usb, byte[] report) => Task.Run(() => usb.SetCommand(ref report)).Result;

        [Fact]
        public void Command_IsAnsweredAtOnce_AndAGetReturnsWhatASetOfTheClassStored()
        {
            var usb = new TgHidUsb(1, 64);
            try
            {
                // Set 0x03 of class 0x05 stores 2. The matching get is the same command with the
                // top bit set (0x83), and it returns 2 at both byte 1 and byte 7.
                Assert.True(Send(usb, Report(0x05, 0x03, 2)));
                var get = Report(0x05, 0x83);
                Assert.True(Send(usb, get));
                Assert.Equal(2, get[1]);
                Assert.Equal(2, get[7]);
            }
            finally { usb.Free(); }
        }

        [Fact]
        public void Busy_ForAFewPolls_ThenDone_ButBusyPastTheBudgetFails()
        {
            // With a budget of 5 busy polls, 3 busy replies still end in success, while 10 busy
            // replies exceed the budget and fail.
            var usb = new TgHidUsb(2, 64, busyGetCounts: 5);
            try
            {
                HidStub_Next(2, 3, 0, 0);
                Assert.True(Send(usb, Report(0x00, 0x80)));
                HidStub_Next(2, 10, 0, 0);
                Assert.False(Send(usb, Report(0x00, 0x80)));
            }
            finally { usb.Free(); }
        }

        [Fact]
        public void Fail_NotSupported_AndAWrongEcho_Fail_ButAFailedCommandIsResentUpToSetCounts()
        {
            var usb = new TgHidUsb(3, 64);
            var retried = new TgHidUsb(4, 64, setCounts: 2);
            try
            {
                // On handle 3 (default counts), status 3, status 5, and status 2 with fault 1 all
                // fail. On handle 4, with setCounts 2, status 3 and fault 8 both end in success,
                // because the command is resent.
                HidStub_Next(3, 0, 3, 0);
                Assert.False(Send(usb, Report(0x05, 0x83)));
                HidStub_Next(3, 0, 5, 0);
                Assert.False(Send(usb, Report(0x05, 0x83)));
                HidStub_Next(3, 0, 2, 1);
                Assert.False(Send(usb, Report(0x05, 0x83)));

                HidStub_Next(4, 0, 3, 0);
                Assert.True(Send(retried, Report(0x05, 0x83)));
                HidStub_Next(4, 0, 0, 8);
                Assert.True(Send(retried, Report(0x05, 0x83)));
            }
            finally { usb.Free(); retried.Free(); }
        }

        [Fact]
        public void CrcCheck_AcceptsGoodReplies_AndRejectsABadCrcOrSequence()
        {
            // With IsCheckCRC on, two plain replies pass, while fault 2 and fault 4 each fail the
            // command.
            var usb = new TgHidUsb(5, 64) { IsCheckCRC = true };
            try
            {
                Assert.True(Send(usb, Report(0x04, 0x84)));
                Assert.True(Send(usb, Report(0x04, 0x84)));
                HidStub_Next(5, 0, 0, 2);
                Assert.False(Send(usb, Report(0x04, 0x84)));
                HidStub_Next(5, 0, 0, 4);
                Assert.False(Send(usb, Report(0x04, 0x84)));
                // CommandNum is 4 after four sends, so the two failed commands count too.
                Assert.Equal(4, usb.CommandNum);
            }
            finally { usb.Free(); }
        }

        [Fact]
        public void SetCommandOnly_QueuesACopy_ThatReachesTheDevice()
        {
            var usb = new TgHidUsb(6, 64);
            try
            {
                var set = Report(0x03, 0x03, 7);
                // SetCommandOnly returns at once. Changing set[7] to 9 afterwards does not affect
                // the device, which still answers the later get with 7.
                Assert.True(usb.SetCommandOnly(set));
                set[7] = 9;
                var get = Report(0x03, 0x83);
                Assert.True(Send(usb, get));
                Assert.Equal(7, get[7]);
            }
            finally { usb.Free(); }
        }

        [Fact]
        public void NoDevice_RefusesCommands_AndAFailedSetFeatureFailsTheCommand()
        {
            // Handle 0 makes both SetCommand and SetCommandOnly return false. On handle 99 the
            // SetFeature call fails, so SetCommand returns false.
            var none = new TgHidUsb(0, 64);
            var unplugged = new TgHidUsb(99, 64);
            try
            {
                Assert.False(Send(none, Report(0x05, 0x83)));
                Assert.False(none.SetCommandOnly(Report(0x05, 0x03)));
                Assert.False(Send(unplugged, Report(0x05, 0x83)));
            }
            finally { none.Free(); unplugged.Free(); }
        }
    }
}
