using System.Collections.Generic;
using BelteTor;
using Xunit;

namespace CaldeLor.Tests
{
    // The Jm mice: the DPI stage table the DPI pages list and JmMouse converts with.
    public class JmTests
    {
        [Fact]
        public void SensorDpiStageTable_RunsInStepsOf50_WithTheProductsBlockCodes_AndConvertsBothWays()
        {
            Dictionary<int, int> table = SensorDPIStage.GetSensorDPIStage(SensorIndex.PIXART_PAW3395, 30000);

            Assert.Equal(600, table.Count);
            // The codes TM275D builds by hand: i, 0x4400 | i, 0x8800 | i.
            Assert.Equal(new[] { 50, 12800, 12850, 25600, 25650, 30000 },
                new[] { table[0x00], table[0xFF], table[0x4400], table[0x44FF], table[0x8800], table[0x8800 | 87] });
            Assert.Equal(0x4401, SensorDPIStage.DpiToCode(table, 12900));
            Assert.Equal(0x4401, SensorDPIStage.DpiToCode(table, 12910));
            Assert.Equal(0, SensorDPIStage.CodeToDpi(table, 0x1234));
        }
    }
}
