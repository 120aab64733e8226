/*
 * Each test opens a TgUsbHidDevice on handle 5, writes one sensor or energy setting, reads it back
 * and compares. The commands run inside Task.Run, so they execute on a pool thread and not on the
 * test thread. Freeing HidUsb in finally releases the transport even when an assertion fails,
 * which lets the next test call Open on the same handle.
 */
using System.Threading.Tasks;
using UsbHidDevice;
using Xunit;

namespace CaldeLor.Tests
{
    // The sensor and energy commands the DPI, sensor, energy and calibration pages end in, sent through
    // the Tg transport to the device stand-in (handle 5) and read back.
    public class SensorCommandTests
    {
        private static TgUsbHidDevice Open()
        {
            var device = new TgUsbHidDevice();
            // Handle 5 is shared by all three tests; the other Init arguments are passed as they
            // stand.
            device.Init(5, 64, 0, 30, 1, false);
            return device;
        }

        [Fact]
        public void SensorManualCalibration_TheMeasuredDataReadsBackBehindTheStep()
        {
            TgUsbHidDevice device = Open();
            try
            {
                byte[] data = new byte[4];
                // The write uses first argument 0x03 and the read uses 0x05, yet the read must
                // return the same four bytes that were written.
                Assert.True(Task.Run(() => device.SetSensorManualCalibration(0x03, new byte[] { 1, 7, 8, 9 })).Result);
                Assert.True(Task.Run(() => device.GetSensorManualCalibration(0x05, ref data)).Result);
                Assert.Equal(new byte[] { 1, 7, 8, 9 }, data);
            }
            finally { device.HidUsb.Free(); }
        }

        [Fact]
        public void SensorStatusFeature_SetThenRead_GivesTheValue()
        {
            TgUsbHidDevice device = Open();
            try
            {
                byte value = 0;
                // A read with the same first three arguments (1, 0, 0x05) must hand back the
                // written value 1 through the ref byte.
                Assert.True(Task.Run(() => device.SetSensorFeature(1, 0, 0x05, 1)).Result);
                Assert.True(Task.Run(() => device.GetSensorFeature(1, 0, 0x05, ref value)).Result);
                Assert.Equal(1, value);
            }
            finally { device.HidUsb.Free(); }
        }

        [Fact]
        public void TimeToSleep_SetThenRead_GivesTheSeconds()
        {
            TgUsbHidDevice device = Open();
            try
            {
                int time = 0;
                // 600 is larger than 255, so the round trip shows that the seconds are carried in
                // more than one byte.
                Assert.True(Task.Run(() => device.SetLedTimeToSleep(1, 600)).Result);
                Assert.True(Task.Run(() => device.GetLedTimeToSleep(1, ref time)).Result);
                Assert.Equal(600, time);
            }
            finally { device.HidUsb.Free(); }
        }
    }
}
