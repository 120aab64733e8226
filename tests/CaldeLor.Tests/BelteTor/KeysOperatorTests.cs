/*
 * Feeds fixed inputs to KeysOperator's two conversions and checks the results.
 * VirtualKeyCorrection takes a virtual key, a scan code and raw-input flags, and returns the
 * corrected key along with an extended-key flag. ASCallToUsageId writes the HID usage id of a Keys
 * value through its ref argument.
 */
using System.Windows.Forms;
using BelteTor;
using Xunit;

namespace CaldeLor.Tests
{
    // KeysOperator: a raw keyboard report (scan code, flags) to the virtual key and HID usage
    // id that the input hook (MainWindow.SupportKeyboardProc) remaps.
    public class KeysOperatorTests
    {
        private static int Correct(int vk, ushort makeCode, ushort flags, out bool isExtended)
        {
            // VirtualKeyCorrection takes isExtended by ref, so it is cleared before every call;
            // the second argument is true in every case here.
            isExtended = false;
            return KeysOperator.VirtualKeyCorrection(vk, true, makeCode, ref isExtended, flags);
        }

        [Fact]
        public void ScanCode_GivesTheKeyItsFlagsMean()
        {
            // Scan 0x1D with flag 0x02 turns LControlKey into RControlKey and sets the flag. Scan
            // 0x47 with flags 0x00 turns Home into NumPad7 and clears it, while 0x02 keeps Home.
            Assert.Equal((int)Keys.RControlKey, Correct((int)Keys.LControlKey, 0x1D, 0x02, out bool ext));
            Assert.True(ext);
            Assert.Equal((int)Keys.NumPad7, Correct((int)Keys.Home, 0x47, 0x00, out ext));
            Assert.False(ext);
            Assert.Equal((int)Keys.Home, Correct((int)Keys.Home, 0x47, 0x02, out ext));
            Assert.Equal((int)Keys.A, Correct((int)Keys.A, 0x1E, 0x00, out ext));
            // vk 0 with scan 0x1D and flag 0x04 gives Pause. 255 comes back both for the LShift
            // scan 0x2A marked 0x02 and for scan 0x70 with vk 0.
            Assert.Equal((int)Keys.Pause, Correct(0, 0x1D, 0x04, out ext));
            Assert.Equal(255, Correct((int)Keys.LShiftKey, 0x2A, 0x02, out ext));
            Assert.Equal(255, Correct(0, 0x70, 0x00, out ext));
        }

        [Fact]
        public void VirtualKey_GivesItsHidUsage_NoneForAnUnknownKey()
        {
            // Starting at -1 shows that the LButton call really writes 0 rather than leaving the
            // value untouched.
            int usageId = -1;
            KeysOperator.ASCallToUsageId(Keys.A, ref usageId);
            Assert.Equal(0x04, usageId);
            // NumPad0 with the third argument false gives 0x62; the other calls leave that
            // argument at its default.
            KeysOperator.ASCallToUsageId(Keys.NumPad0, ref usageId, false);
            Assert.Equal(0x62, usageId);
            KeysOperator.ASCallToUsageId(Keys.RWin, ref usageId);
            Assert.Equal(0xE7, usageId);
            KeysOperator.ASCallToUsageId(Keys.LButton, ref usageId);
            Assert.Equal(0, usageId);
        }
    }
}
