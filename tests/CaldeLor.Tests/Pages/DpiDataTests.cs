using System.Collections.Generic;
using CaldeLor.Pages;
using Xunit;

namespace CaldeLor.Tests
{
    // The DPI stage values the DPI pages' sliders give: on the sensor's steps within its range,
    // and for the mice with a DPI table only the table's values.
    public class DpiDataTests
    {
        [Fact]
        public void StageValue_StaysOnTheStepsBetweenMinAndMax_AndTheWholeValueSetsXAndY()
        {
            var stage = new DpiData(1630, 800, 0, 100, 26000, 50, 800);
            Assert.Equal(1650, stage.X);
            Assert.Equal(800, stage.Y);

            stage.X = 20;
            Assert.Equal(100, stage.X);
            stage.Y = 30000;
            Assert.Equal(26000, stage.Y);

            stage.XY = 3210;
            Assert.Equal(3200, stage.X);
            Assert.Equal(3200, stage.Y);
        }

        [Fact]
        public void TableStage_SnapsToTheNearestDpiOfTheSensorTable()
        {
            var table = new List<int> { 400, 800, 1600, 3200 };
            var stage = new JmDpiData(1000, 2500, 1, 50, 26000, 50, 800, table);
            Assert.Equal(800, stage.X);
            Assert.Equal(3200, stage.Y);

            stage.XY = 20000;
            Assert.Equal(3200, stage.XY);
        }
    }
}
