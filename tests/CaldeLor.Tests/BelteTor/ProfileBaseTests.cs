using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using BelteTor;
using Xunit;

namespace CaldeLor.Tests
{
    // Profiles as the products build, copy, compare and store them (ProfileBase, UBinder).
    public class ProfileBaseTests
    {
        // A product profile in the products' pattern: defaults first, then Copy.
        [Serializable]
        public class TestProfile : ProfileBase
        {
            public TestProfile() { SetDefaultParam(); }
            public TestProfile(int id, byte profileId, string name, bool isOnBoard) : base(id, profileId, name, isOnBoard) { SetDefaultParam(); }
            public TestProfile(ProfileBase profile) { SetDefaultParam(); Copy(profile); }

            public void SetDefaultParam()
            {
                ButtonsParam.Clear();
                ButtonsParam.Add(new ProfileKeyButtonParam(1, 6, new byte[] { 0, 0x04, 0, 0, 0 }));
                ButtonsParam.Add(new ProfileKeyButtonParam(2, 6, new byte[] { 0, 0x05, 0, 0, 0 }));
                FnButtonsParam.Clear();
                FnButtonsParam.Add(new ProfileKeyButtonParam(1, 8, new byte[] { 0, 0x70, 0, 0, 0 }));
                LedParams.Clear();
                LedParams.Add(new ProfileLedParam { RegionId = 1, ActiveEffect = 2, Brightness = 0xff, ColorList = new List<byte> { 0xff, 0, 0 } });
                DpiParam.LevelCount = 2;
                DpiParam.DpiValueList = new List<int> { 800, 800, 1600, 1600 };
                KeyResponseTime = 8;
            }
        }

        // The products' TgBinder: type names resolve in the product's own assembly only.
        public class TestBinder : UBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                return Assembly.GetExecutingAssembly().GetType(typeName);
            }
        }

        [Fact]
        public void NewProfile_HasItsIdentityAndTheProductDefaults()
        {
            var p = new TestProfile(3, 4, "Game", true);
            Assert.Equal(3, p.ID);
            Assert.Equal(4, p.ProfileId);
            Assert.Equal("Game", p.Name);
            Assert.True(p.IsOnBoard);
            Assert.Equal(2, p.ButtonsParam.Count);
            Assert.True(p.CompareProfileParam(new TestProfile()));
        }

        [Fact]
        public void Copy_TakesEverything_AndTheCopyIsIndependent()
        {
            var src = new TestProfile(1, 2, "A", true) { LinkPath = "game.exe", IsLink = true, IsMacMode = true };
            src.ButtonsParam[0].Data[1] = 0x2A;
            var copy = new TestProfile(src);
            Assert.Equal(new object[] { 1, (byte)2, "A", true, "game.exe", true }, new object[] { copy.ID, copy.ProfileId, copy.Name, copy.IsOnBoard, copy.LinkPath, copy.IsLink });
            Assert.True(copy.CompareProfileParam(src));

            copy.ButtonsParam[0].Data[1] = 0x2B;
            copy.LedParams[0].ColorList[0] = 0;
            copy.DpiParam.DpiValueList[0] = 400;
            Assert.Equal(0x2A, src.ButtonsParam[0].Data[1]);
            Assert.Equal(0xff, src.LedParams[0].ColorList[0]);
            Assert.Equal(800, src.DpiParam.DpiValueList[0]);
        }

        [Fact]
        public void CopyFunctionParam_KeepsTheIdentity()
        {
            var target = new TestProfile(5, 6, "Mine", false) { LinkPath = "a.exe" };
            var imported = new TestProfile(0, 1, "Imported", true);
            imported.FnButtonsParam[0].FunctionId = 7;
            target.CopyFunctionParam(imported);
            Assert.Equal(new object[] { 5, (byte)6, "Mine", false, "a.exe" }, new object[] { target.ID, target.ProfileId, target.Name, target.IsOnBoard, target.LinkPath });
            Assert.Equal(7, target.FnButtonsParam[0].FunctionId);
        }

        [Fact]
        public void Compare_KeyButtonsWithAndWithoutResponseTime()
        {
            var a = new TestProfile();
            var b = new TestProfile { KeyResponseTime = 1 };
            Assert.True(a.CompareKeyButtonParamWithoutResponseTime(b));
            Assert.False(a.CompareKeyButtonParam(b));

            b.KeyResponseTime = a.KeyResponseTime;
            b.FnButtonsParam[0].Data[1] = 0x71;
            Assert.False(a.CompareKeyButtonParamWithoutResponseTime(b));

            var shorter = new TestProfile();
            shorter.ButtonsParam.RemoveAt(1);
            Assert.False(a.CompareKeyButtonParam(shorter));
        }

        [Fact]
        public void CompareProfileParam_IgnoresTheNameButSeesLedAndDpi()
        {
            var a = new TestProfile(0, 1, "A", true);
            Assert.True(a.CompareProfileParam(new TestProfile(9, 2, "B", false)));

            var led = new TestProfile();
            led.LedParams[0].Speed = 3;
            Assert.False(a.CompareProfileParam(led));

            var dpi = new TestProfile();
            dpi.DpiParam.ActiveStage = 1;
            Assert.False(a.CompareProfileParam(dpi));
        }

        [Fact]
        public void GetDefaultKeyButtonParam_TakesTheLayersEntry_AsACopy()
        {
            var defaults = new TestProfile();
            var fn = defaults.GetDefaultKeyButtonParam(0, true);
            Assert.Equal(8, fn.FunctionId);
            var key = defaults.GetDefaultKeyButtonParam(1);
            Assert.Equal(2, key.KeyId);
            key.Data[1] = 0;
            Assert.Equal(0x05, defaults.ButtonsParam[1].Data[1]);
            Assert.Null(defaults.GetDefaultKeyButtonParam(1, true));
            Assert.Null(defaults.GetDefaultKeyButtonParam(-1));
        }

        [Fact]
        public void Standardization_GivesAPlainProfileWithTheSameParams()
        {
            var p = new TestProfile(2, 3, "X", true);
            ProfileBase plain = p.Standardization();
            Assert.Equal(typeof(ProfileBase), plain.GetType());
            Assert.Equal("X", plain.Name);
            Assert.True(plain.CompareProfileParam(p));

            // the profile export (PageProfileConfig) writes it as XML, and the import reads it back
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            ToolLibrary.XmlHelper.SaveObjectAsXml(plain, file);
            Assert.True(ToolLibrary.XmlHelper.DecodeXml<ProfileBase>(file).CompareProfileParam(p));
        }

        [Fact]
        public void SetIcon_EndsTheMenuHighlight_InTheThemesColours()
        {
            var p = new TestProfile { HoverColorString = "#FF0000", BorderColorString = "#FF0000" };
            var changed = new List<string>();
            p.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            p.SetIcon(UiLibrary.ThemeColorIndex.Dark);
            Assert.NotEqual("#FF0000", p.HoverColorString);
            Assert.NotEqual("#FF0000", p.BorderColorString);
            Assert.Contains("HoverColorString", changed);
            string dark = p.HoverColorString;
            p.SetIcon(UiLibrary.ThemeColorIndex.Light);
            Assert.NotEqual(dark, p.HoverColorString);
        }

        [Fact]
        public void ProfileFile_ReadsBackThroughTheProductBinder()
        {
            string file = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName, "0." + ProfileBase.FILE_EXT);
            var saved = new TestProfile(0, 1, "Stored", true);
            saved.ButtonsParam[1].FunctionId = 12;
            using (var s = File.Create(file))
            {
                new BinaryFormatter().Serialize(s, saved);
            }

            object read;
            using (var s = File.OpenRead(file))
            {
                read = new BinaryFormatter { Binder = new TestBinder() }.Deserialize(s);
            }
            var profile = Assert.IsType<TestProfile>(read);
            Assert.Equal("Stored", profile.Name);
            Assert.True(profile.CompareProfileParam(saved));
        }

        [Fact]
        public void UBinder_ResolvesFrameworkTypes_AndLeavesOthersToTheFormatter()
        {
            var binder = new UBinder();
            Assert.Equal(typeof(ProfileBase), binder.BindToType("BelteTor", "BelteTor.ProfileBase"));
            Assert.Null(binder.BindToType("Other", "Other.Type"));
        }
    }
}
