using System.Linq;
using System.Reflection;
using BelteTor;
using Xunit;

namespace CaldeLor.Tests
{
    // The default profile a Tg mouse builds from its assembly.
    public class TgMouseProfileTests
    {
        private static readonly Assembly TM238 = typeof(TM238Profile).Assembly;

        [Fact]
        public void LedDefaultProfile_AddsOneLedParameterPerRegion_AndAnAssemblyWithoutAProfileGivesTheBaseDefaults()
        {
            var profile = new TgLedDpiMouseProfile(TM238);
            Assert.Equal(15, profile.ButtonsParam.Count);
            Assert.Equal(10, profile.DpiParam.DpiValueList.Count);
            Assert.Equal(5, profile.LedParams.Single().ActiveEffect);

            var plain = new TgLedDpiMouseProfile(typeof(ToolLibrary.ObjectOperator).Assembly);
            Assert.Empty(plain.ButtonsParam);
            Assert.Equal(profile.DEFAULT_LED_REGION_ID, plain.LedParams.Select(p => p.RegionId).ToArray());
        }
    }
}
