using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using BelteTor;
using Xunit;

namespace CaldeLor.Tests
{
    // The default profile a Tg mouse builds from its assembly, and its round trip through the
    // product's TgBinder (the way DeviceBase stores profiles).
    public class TgMouseProfileTests
    {
        private static readonly Assembly TM252 = typeof(TM252Profile).Assembly;
        private static readonly Assembly TM238 = typeof(TM238Profile).Assembly;

        [Fact]
        public void DefaultProfile_TakesTheDefaultsOfTheProductsOwnProfileClass()
        {
            var profile = new TgDpiMouseProfile(TM252);

            Assert.Equal(typeof(TgDpiMouseProfile), profile.GetType());
            Assert.Equal(11, profile.ButtonsParam.Count);
            Assert.Equal(11, profile.FnButtonsParam.Count);
            ProfileKeyButtonParam back = profile.FnButtonsParam.Single(b => b.KeyId == 10);
            Assert.Equal((byte)TgDpiMouseProfile.ButtonFunctype.BtnFnMouse, back.FunctionId);
            Assert.Equal(new byte[] { 0x01, 0, 0x10, 0, 0 }, back.Data);
            Assert.Equal(3, profile.DpiParam.LevelCount);
            Assert.Equal(2, profile.DpiParam.ActiveStage);
        }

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

        [Fact]
        public void Profile_SavedAndLoadedThroughTheProductsTgBinder_KeepsItsSettings()
        {
            var profile = new TgLedDpiMouseProfile(TM238) { Name = "Game", ProfileId = 2 };
            var binder = (SerializationBinder)System.Activator.CreateInstance(TM238.GetType("BelteTor.TgBinder"));

            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, profile);
            stream.Position = 0;
            var loaded = (ProfileBase)new BinaryFormatter { Binder = binder }.Deserialize(stream);

            Assert.IsType<TgLedDpiMouseProfile>(loaded);
            Assert.Equal("Game", loaded.Name);
            Assert.Equal(2, loaded.ProfileId);
            Assert.True(loaded.CompareKeyButtonParam(profile));
            Assert.Equal(profile.DpiParam.DpiValueList, loaded.DpiParam.DpiValueList);
        }
    }
}
