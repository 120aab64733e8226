using System.Collections.Generic;
using BelteTor;
using Xunit;

namespace CaldeLor.Tests
{
    // Key and button assignments as the profiles keep, compare and copy them.
    public class KeyButtonParamTests
    {
        [Fact]
        public void Compare_NeedsTheSameKeyFunctionAndData_CompareFunctionIgnoresTheKey()
        {
            var a = new ProfileKeyButtonParam(3, 0x10, new byte[] { 1, 2, 0, 0, 0 });
            Assert.True(a.Compare(new ProfileKeyButtonParam(3, 0x10, new byte[] { 1, 2, 0, 0, 0 })));
            Assert.False(a.Compare(new ProfileKeyButtonParam(3, 0x11, new byte[] { 1, 2, 0, 0, 0 })));
            Assert.False(a.Compare(new ProfileKeyButtonParam(3, 0x10, new byte[] { 1, 3, 0, 0, 0 })));
            Assert.False(a.Compare(new ProfileKeyButtonParam(3, 0x10, new byte[] { 1, 2, 0, 0 })));
            Assert.False(a.Compare(null));

            var otherKey = new KeyButtonUnit(4, 0x10, new byte[] { 1, 2, 0, 0, 0 });
            Assert.False(a.Compare(otherKey));
            Assert.True(a.CompareFunction(otherKey));
        }

        [Fact]
        public void NewParam_OwnsItsData_SoEditingItLeavesTheKeyMapAlone()
        {
            byte[] mapData = { 0x01, 0, 0, 0, 0 };
            var map = new[] { new ProfileKeyButtonParam(1, 0x20, mapData) };
            var fromMap = new ProfileKeyButtonParam(map[0].KeyId, map[0].FunctionId, map[0].Data);
            var copy = new ProfileKeyButtonParam(map[0]);

            fromMap.Data[0] = 0x7F;
            copy.Data[0] = 0x6F;
            mapData[1] = 0x5F;
            Assert.Equal(new byte[] { 0x01, 0, 0, 0, 0 }, map[0].Data);
            Assert.True(map[0].Compare(new ProfileKeyButtonParam(1, 0x20, new byte[] { 0x01, 0, 0, 0, 0 })));
        }

        [Fact]
        public void CopyAndCopyParam_TakeTheValuesNotTheArray()
        {
            var source = new ProfileKeyButtonParam(7, 0x30, new byte[] { 9, 8, 7, 6, 5 }) { Name = "Macro 1", Context = "c:\\game.exe" };
            var target = new ProfileKeyButtonParam(2, 0, new byte[5]);
            target.Copy(source);
            Assert.True(target.Compare(source));
            Assert.Equal(new[] { "Macro 1", "c:\\game.exe" }, new[] { target.Name, target.Context });

            source.Data[0] = 0;
            Assert.Equal(9, target.Data[0]);

            byte[] data = { 4, 4, 4, 4, 4 };
            target.CopyParam(data);
            data[0] = 0;
            Assert.Equal(new byte[] { 4, 4, 4, 4, 4 }, target.Data);
        }

        [Fact]
        public void EditedKey_IsComparedWithTheDefaultAndGoesBackIntoTheProfileAsACopy()
        {
            var edited = new KeyButtonParamBase(null) { ID = 0, KeyId = 3, FunctionId = 0x10, Data = new byte[] { 1, 2, 0, 0, 0 }, Name = "A", Context = "x" };
            var defaultUnit = new KeyButtonUnit(3, 0x10, new byte[] { 1, 2, 0, 0, 0 });
            Assert.True(edited.Compare(defaultUnit));
            edited.Data[1] = 9;
            Assert.False(edited.Compare(defaultUnit));

            var other = new KeyButtonParamBase(null);
            other.Copy(edited);
            Assert.True(other.Compare(edited));
            other.KeyId = 4;
            Assert.False(other.Compare(edited));
            Assert.True(other.CompareFunction(edited));

            ProfileKeyButtonParam stored = edited.ToKeyButtonParam();
            edited.Data[0] = 7;
            Assert.Equal(new byte[] { 1, 9, 0, 0, 0 }, stored.Data);
            Assert.Equal(new[] { "A", "x" }, new[] { stored.Name, stored.Context });
        }
    }

    // The LED setting of a region as copied between profiles and synced devices.
    public class LedParamTests
    {
        [Fact]
        public void Copy_TakesEverySetting_AndLeavesTheSourceAlone()
        {
            var source = new ProfileLedParam
            {
                ID = 1, RegionId = 2, ActiveEffect = 3, Flag = 4, Speed = 5, Brightness = 6, IsRandom = true,
                AvsMode = 7, IsAvsBgSynced = true,
                ColorList = new List<byte> { 255, 0, 0 },
                CustomColorList = new List<byte> { 1, 2, 3 },
            };
            source.HyLed.ControlByte = 1;
            source.HyLed.Colors = new byte[] { 0, 0, 255, 255 };

            var copy = new ProfileLedParam();
            copy.Copy(source);
            Assert.Equal(new object[] { 1, (byte)2, (byte)3, (byte)4, (byte)5, (byte)6, true, (byte)7, true, (byte)1 },
                new object[] { copy.ID, copy.RegionId, copy.ActiveEffect, copy.Flag, copy.Speed, copy.Brightness, copy.IsRandom, copy.AvsMode, copy.IsAvsBgSynced, copy.HyLed.ControlByte });
            Assert.Equal(source.ColorList, copy.ColorList);
            Assert.Equal(source.CustomColorList, copy.CustomColorList);
            Assert.Equal(source.HyLed.Colors, copy.HyLed.Colors);

            copy.ColorList[0] = 0;
            copy.CustomColorList[0] = 0;
            copy.HyLed.Colors[2] = 0;
            copy.HyLed.ControlByte = 0;
            Assert.Equal(255, source.ColorList[0]);
            Assert.Equal(1, source.CustomColorList[0]);
            Assert.Equal(255, source.HyLed.Colors[2]);
            Assert.Equal(1, source.HyLed.ControlByte);
        }
    }
}
