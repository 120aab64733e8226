using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using BelteTor;
using Xunit;

namespace CaldeLor.Tests
{
    // A Hy product's profile (003 TK52L0145Profile on HyKeyboardTravelProfile): defaults, copy, and
    // the store through the product's own TgBinder.
    public class HyProfileTests
    {
        private static ProfileKeyButtonParam Key(System.Collections.Generic.List<ProfileKeyButtonParam> keys, int keyId)
        {
            return keys.Single(k => k.KeyId == keyId);
        }

        [Fact]
        public void Defaults_FillWindowsAndMacTables_AndOneLedRegion()
        {
            var p = new TK52L0145Profile(2, 2, "Profile 2", true);

            Assert.Equal(p.ButtonsParam.Count, p.MacButtonsParam.Count);
            Assert.Equal(p.FnButtonsParam.Count, p.MacFnButtonsParam.Count);
            // Esc is a plain key (KeyMain, HID usage 0x29) on both layouts; F1 is F1 on Windows and a
            // consumer key on the Mac layout.
            Assert.Equal(new byte[] { 0, 41, 0, 0, 0 }, Key(p.ButtonsParam, 1).Data);
            Assert.Equal((byte)HyKeyboardTravelProfile.KeyMacroType.KeyMain, Key(p.ButtonsParam, 2).FunctionId);
            Assert.Equal((byte)HyKeyboardTravelProfile.KeyMacroType.KeyAllSpecial, Key(p.MacButtonsParam, 2).FunctionId);
            Assert.Equal(new byte[] { 0, 112, 0, 0, 0 }, Key(p.MacButtonsParam, 2).Data);

            ProfileLedParam led = Assert.Single(p.LedParams);
            Assert.Equal(1, led.RegionId);
            Assert.Equal((byte)drDeviceKeyLedMode.KeyBlackWave, led.ActiveEffect);
            Assert.Equal(32, led.HyLed.Colors.Length);

            // Calling it again replaces the tables rather than adding to them.
            int count = p.ButtonsParam.Count;
            p.SetDefaultParam();
            Assert.Equal(count, p.ButtonsParam.Count);
        }

        [Fact]
        public void CopyConstructor_TakesTheSourcesKeysOnBothLayouts()
        {
            var source = new TK52L0145Profile(1, 1, "Game", true);
            Key(source.ButtonsParam, 1).Data = new byte[] { 0, 0x04, 0, 0, 0 };
            Key(source.MacFnButtonsParam, 18).Data = new byte[] { 0, 0x05, 0, 0, 0 };

            var copy = new TK52L0145Profile(source);

            Assert.Equal("Game", copy.Name);
            Assert.Equal(new byte[] { 0, 0x04, 0, 0, 0 }, Key(copy.ButtonsParam, 1).Data);
            Assert.Equal(new byte[] { 0, 0x05, 0, 0, 0 }, Key(copy.MacFnButtonsParam, 18).Data);
            Assert.True(copy.CompareProfileParam(source));
            Key(copy.MacFnButtonsParam, 18).Data[1] = 0x06;
            Assert.Equal(0x05, Key(source.MacFnButtonsParam, 18).Data[1]);
        }

        [Fact]
        public void Store_ReadsBackThroughTheProductsTgBinder()
        {
            var profile = new TK52L0145Profile(3, 3, "Stored", true);
            profile.LedParams[0].Brightness = 1;
            Key(profile.MacButtonsParam, 17).Data = new byte[] { 0, 0x35, 1, 0, 0 };

            var binder = (SerializationBinder)Activator.CreateInstance(typeof(TK52L0145Profile).Assembly.GetType("BelteTor.TgBinder"));
            object read;
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, profile);
                stream.Position = 0;
                read = new BinaryFormatter { Binder = binder }.Deserialize(stream);
            }

            var back = Assert.IsType<TK52L0145Profile>(read);
            Assert.Equal("Stored", back.Name);
            Assert.True(back.CompareProfileParam(profile));
            Assert.Equal(new byte[] { 0, 0x35, 1, 0, 0 }, Key(back.MacButtonsParam, 17).Data);
        }
    }
}
