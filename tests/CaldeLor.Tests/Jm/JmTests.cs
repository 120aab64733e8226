using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using BelteTor;
using UsbHidDevice;
using Xunit;

namespace CaldeLor.Tests
{
    // The Jm mice: the DPI stage table the DPI pages list and JmMouse converts with, DPI stages and the
    // report rate sent through the Jm transport to the device stand-in (handle 15) and read back.
    public class JmTests
    {
        [DllImport("hidstub")]
        private static extern void HidStub_Next(int handle, int busy, int status, int fault);

        [Fact]
        public void SensorDpiStageTable_RunsInStepsOf50_WithTheProductsBlockCodes_AndConvertsBothWays()
        {
            Dictionary<int, int> table = SensorDPIStage.GetSensorDPIStage(SensorIndex.PIXART_PAW3395, 30000);

            Assert.Equal(600, table.Count);
            // The codes 013 (TM275D) builds by hand: i, 0x4400 | i, 0x8800 | i.
            Assert.Equal(new[] { 50, 12800, 12850, 25600, 25650, 30000 },
                new[] { table[0x00], table[0xFF], table[0x4400], table[0x44FF], table[0x8800], table[0x8800 | 87] });
            Assert.Equal(0x4401, SensorDPIStage.DpiToCode(table, 12900));
            Assert.Equal(0x4401, SensorDPIStage.DpiToCode(table, 12910));
            Assert.Equal(0, SensorDPIStage.CodeToDpi(table, 0x1234));
        }

        [Fact]
        public void DpiStagesAndReportRate_SentThroughTheJmTransport_ReadBack_AndAFailedReadKeepsTheValues()
        {
            var jm = new JmUsbHidDevice { Cid = 0x0A, Mid = 0x0B };
            jm.Init(15, 64, 0, 30, 1, false);
            try
            {
                Dictionary<int, int> table = SensorDPIStage.GetSensorDPIStage(SensorIndex.Sensor1, 26000);
                int[] dpis = { 400, 400, 1600, 1600, 26000, 26000 };
                ushort[] codes = dpis.Select(d => (ushort)SensorDPIStage.DpiToCode(table, d)).ToArray();
                byte active = 0, speed = 0, rate = 0;
                ushort[] read = null;

                Assert.True(Task.Run(() => jm.SetSensorDpi(1, 0, 2, codes)).Result);
                Assert.True(Task.Run(() => jm.GetSensorDpi(1, 0, ref active, ref read)).Result);
                Assert.Equal(2, active);
                Assert.Equal(dpis, read.Select(c => SensorDPIStage.CodeToDpi(table, c)));

                Assert.True(Task.Run(() => jm.SetDevicePollingRate(1, 0, (byte)USB_SPEED.SPEED_8000)).Result);
                Assert.True(Task.Run(() => jm.GetReportRate(1, ref speed, ref rate)).Result);
                Assert.Equal(USB_SPEED.SPEED_8000, (USB_SPEED)rate);

                HidStub_Next(15, 0, 3, 0);
                active = 9;
                Assert.False(Task.Run(() => jm.GetSensorDpi(1, 0, ref active, ref read)).Result);
                Assert.Equal(9, active);
            }
            finally { jm.HidUsb.Free(); }
        }
    }
}
