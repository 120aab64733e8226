using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using BelteTor;
using Xunit;

namespace CaldeLor.Tests
{
    // The default profiles of the Tg keyboards (a product's own profile class, and the default a
    // product builds from its assembly), and a profile's round trip through the product's TgBinder.
    public class TgKeyboardProfileTests
    {
        private static readonly Assembly TK51D = typeof(TK51DProfile).Assembly;
        private static readonly Assembly TK597 = typeof(TK597Profile).Assembly;

        [Fact]
        public void ProductProfile_FillsBothKeyLayersAndOneStaticRedLedPerRegion()
        {
            var profile = new TK51DProfile(3, 2, "Game", true);

            Assert.Equal(new object[] { 3, (byte)2, "Game", true }, new object[] { profile.ID, profile.ProfileId, profile.Name, profile.IsOnBoard });
            ProfileKeyButtonParam esc = profile.ButtonsParam.Single(b => b.KeyId == 17);
            Assert.Equal(6, esc.FunctionId);
            Assert.Equal(new byte[] { 0, 0x35, 0, 0, 0 }, esc.Data);
            Assert.Equal(30, profile.FnButtonsParam.Single(b => b.KeyId == 50).FunctionId);
            ProfileLedParam led = profile.LedParams.Single();
            Assert.Equal(new byte[] { 2, 0xff, profile.DEFAULT_LED_REGION_ID[0] }, new[] { led.ActiveEffect, led.Brightness, led.RegionId });
            Assert.Equal(new byte[] { 0xff, 0, 0 }, led.ColorList);
        }

        [Fact]
        public void CopiedProfile_KeepsTheSourcesSettingsOverTheDefaults()
        {
            var source = new TK51DProfile(1, 1, "A", true);
            source.ButtonsParam[0].Data = new byte[] { 0, 0x04, 0, 0, 0 };
            source.LedParams[0].Brightness = 10;

            var copy = new TK51DProfile(source);

            Assert.True(copy.CompareProfileParam(source));
            Assert.Equal(new TK51DProfile().ButtonsParam.Count, copy.ButtonsParam.Count);
        }

        [Fact]
        public void AssemblyDefault_TakesTheProductsOwnProfileClass_OrTheBaseDefaultsWithoutOne()
        {
            var profile = new TgLedKeyboardProfile(TK597);
            var own = new TK597Profile();

            Assert.Equal(typeof(TgLedKeyboardProfile), profile.GetType());
            Assert.True(profile.CompareProfileParam(own));
            Assert.Equal(own.ButtonsParam.Count, profile.FnButtonsParam.Count);

            var plain = new TgLedKeyboardProfile(typeof(ToolLibrary.ObjectOperator).Assembly);
            Assert.Empty(plain.ButtonsParam);
            Assert.Equal((byte)2, plain.LedParams.Single().ActiveEffect);
        }

        [Fact]
        public void Profile_SavedAndLoadedThroughTheProductsTgBinder_KeepsItsSettings()
        {
            var profile = new TK51DProfile(0, 1, "Work", true);
            profile.FnButtonsParam[0].FunctionId = 12;
            profile.LedParams[0].ColorList = new System.Collections.Generic.List<byte> { 1, 2, 3 };
            var binder = (SerializationBinder)System.Activator.CreateInstance(TK51D.GetType("BelteTor.TgBinder"));

            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, profile);
            stream.Position = 0;
            var loaded = (ProfileBase)new BinaryFormatter { Binder = binder }.Deserialize(stream);

            Assert.IsType<TK51DProfile>(loaded);
            Assert.Equal("Work", loaded.Name);
            Assert.True(loaded.CompareProfileParam(profile));
        }
    }
}
