using UsbHidDevice;
using Xunit;

namespace CaldeLor.Tests
{
    // The HyOHID transport against the device stand-in stubs/hid.c (its kernel32 reports, handles 5 and 6).
    public class HyTransportTests
    {
        [Fact]
        public void Layout_WrittenRows_ReadBack()
        {
            // HyDeviceBase.ReadLayoutInfo / ReadLayout and GetTravelCalibrationData read the rows so.
            var hy = new HyOHIDUsbHidDevice { Handle = 5 };
            byte[] row0 = new byte[21], row1 = new byte[21], read0 = new byte[21], read1 = new byte[21];
            row0[3] = (byte)HyUsbHidDevice.LayoutIndex.LAYOUT_MODE;
            row1[20] = 3;
            byte mode = (byte)HyUsbHidDevice.LayoutIndex.LAYOUT_MODE;
            Assert.True(hy.SetLayout(mode, 0, row0, mode, 1, row1));
            Assert.True(hy.GetLayout(mode, 0, ref read0, mode, 1, ref read1));
            Assert.Equal(row0, read0);
            Assert.Equal(row1, read1);
        }

        [Fact]
        public void Dks_ThirteenBytesOfTheKeyBindingPage_ReadBack()
        {
            // PageKeyBindingHyOHID writes 13 bytes and reads the trigger conditions and travel at 8-12.
            var hy = new HyOHIDUsbHidDevice { Handle = 6 };
            byte[] dks = { 4, 0, 5, 0, 6, 0, 7, 0, 1, 2, 4, 8, 10 };
            byte[] read;
            Assert.True(hy.SetTdksFunction(30, dks));
            Assert.True(hy.GetTdksFunction(30, out read));
            Assert.Equal(dks, read);
        }

        [Fact]
        public void KeyAssign_ParameterBytes_ReadBack()
        {
            // The parameter array holds the layout and the key code after the key.
            var hy = new HyOHIDUsbHidDevice { Handle = 7 };
            short[] codes = new short[1];
            Assert.True(hy.SetKeyAssign(0, 30, new byte[] { 0, 0x34, 0x12 }));
            Assert.True(hy.GetSingleKey(new byte[] { 30 }, new byte[] { 0 }, ref codes));
            Assert.Equal(0x1234, codes[0]);
        }

        [Fact]
        public void Package_ConvertFromData_FullReport()
        {
            var package = new HyUsbHidDevice.Package { Data = new byte[HyUsbHidDevice.DATA_SIZE] };
            byte[] report = new byte[HyUsbHidDevice.REPORT_SIZE];
            report[HyUsbHidDevice.IDX_COMMAND] = 7;
            report[HyUsbHidDevice.IDX_DATA] = 9;
            Assert.True(package.ConvertFromData(report));
            Assert.Equal(7, package.Cmd);
            Assert.Equal(9, package.Data[0]);
        }
    }
}
