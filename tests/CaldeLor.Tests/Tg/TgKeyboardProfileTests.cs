/*
 * Covers three ways a Tg keyboard profile is built or carried: from an assembly, through binary
 * serialization with a binder created by reflection, and through an XML export read back by a
 * product constructor. Each path ends in CompareProfileParam, so only the settings that method
 * compares are checked.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using BelteTor;
using Xunit;

namespace CaldeLor.Tests
{
    // The default a Tg keyboard builds from its assembly, a profile's round trip through the product's
    // TgBinder (the profile store), and the profile export and import of PageProfileConfig.
    public class TgKeyboardProfileTests
    {
        /// <summary>
        /// Each assembly is reached through a profile type it contains, because
        /// TgLedKeyboardProfile and the binder lookup take an assembly rather than a type.
        /// </summary>
        private static readonly Assembly TK51D = typeof(TK51DProfile).Assembly;
        private static readonly Assembly TK597 = typeof(TK597Profile).Assembly;

        [Fact]
        public void AssemblyDefault_TakesTheProductsOwnProfileClass_OrTheBaseDefaultsWithoutOne()
        {
            var profile = new TgLedKeyboardProfile(TK597);
            var own = new TK597Profile();

            // Built from the TK597 assembly, the object stays a TgLedKeyboardProfile, yet its
            // settings equal those of a new TK597Profile and its Fn layer has as many buttons as
            // that profile's normal layer.
            Assert.Equal(typeof(TgLedKeyboardProfile), profile.GetType());
            Assert.True(profile.CompareProfileParam(own));
            Assert.Equal(own.ButtonsParam.Count, profile.FnButtonsParam.Count);

            // The ObjectOperator assembly is used as one without a product profile class, so the
            // base defaults apply: no buttons and a single LED parameter with ActiveEffect 2.
            var plain = new TgLedKeyboardProfile(typeof(ToolLibrary.ObjectOperator).Assembly);
            Assert.Empty(plain.ButtonsParam);
            Assert.Equal((byte)2, plain.LedParams.Single().ActiveEffect);
        }

        [Fact]
        public void Profile_SavedAndLoadedThroughTheProductsTgBinder_KeepsItsSettings()
        {
            var profile = new TK51DProfile(0, 1, "Work", true);
            // Moving a Fn button and the LED colours away from their defaults lets the comparison
            // after loading detect lost settings.
            profile.FnButtonsParam[0].FunctionId = 12;
            profile.LedParams[0].ColorList = new System.Collections.Generic.List<byte> { 1, 2, 3 };
            // GetType returns null when the name is not found, and CreateInstance then throws
            // ArgumentNullException.
            var binder = (SerializationBinder)System.Activator.CreateInstance(TK51D.GetType("BelteTor.TgBinder"));

            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, profile);
            // The stream must be rewound to 0 first, or Deserialize would start reading at the end
            // of the written data.
            stream.Position = 0;
            var loaded = (ProfileBase)new BinaryFormatter { Binder = binder }.Deserialize(stream);

            Assert.IsType<TK51DProfile>(loaded);
            Assert.Equal("Work", loaded.Name);
            Assert.True(loaded.CompareProfileParam(profile));
        }

        [Fact]
        public void ExportedProfile_ImportsAsTheProductsProfileWithItsSettings()
        {
            var profile = new TK51DProfile(0, 1, "Work", true);
            profile.ButtonsParam[0].Data = new byte[] { 0, 0x04, 0, 0, 0 };
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");

            // The export writes the Standardization result typed as ProfileBase, and the import
            // passes the decoded ProfileBase to the TK51DProfile constructor.
            ToolLibrary.XmlHelper.SaveObjectAsXml<ProfileBase>(profile.Standardization(), file);
            var imported = new TK51DProfile(ToolLibrary.XmlHelper.DecodeXml<ProfileBase>(file));

            Assert.True(imported.CompareProfileParam(profile));
        }
    }
}
