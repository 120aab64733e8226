using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using UsbHidDevice;
using Xunit;

namespace CaldeLor.Tests
{
    // Travel calibration of the Tg travel keyboards: PageCalibration calls the product's
    // EntryTravelCalibrationMode / ExitTravelCalibrationMode, which send
    // TgUsbHidDevice.SetTravelCalibration(true/false); the page shows its success notice only when
    // the exit is accepted. Device stand-in handle 8.
    public class TravelCalibrationTests
    {
        [DllImport("hidstub")]
        private static extern void HidStub_Next(int handle, int busy, int status, int fault);

        private static bool Run(Func<bool> command) => Task.Run(command).Result;

        [Fact]
        public void Calibration_StartAndStop_SendOneAndZero_AndARefusedExitReportsFalse()
        {
            var tg = new TgUsbHidDevice();
            tg.Init(8, 64, 0, 30, 1, false);
            try
            {
                // The stand-in answers a get of the magnetic-axis class with the payload of the
                // last set of that class, here the calibration flag.
                byte flag = 9;
                Assert.True(Run(() => tg.SetTravelCalibration(true)));
                Assert.True(Run(() => tg.GetRTAdaptive(ref flag)));
                Assert.Equal(1, flag);
                Assert.True(Run(() => tg.SetTravelCalibration(false)));
                Assert.True(Run(() => tg.GetRTAdaptive(ref flag)));
                Assert.Equal(0, flag);

                HidStub_Next(8, 0, 3, 0);
                Assert.False(Run(() => tg.SetTravelCalibration(false)));
            }
            finally { tg.HidUsb.Free(); }
        }
    }
}
