using System.Windows;
using BelteTor;
using Xunit;

namespace CaldeLor.Tests
{
    // Key labels as the keyboard pages build them from the key table and redraw them on change.
    public class LabelParamTests
    {
        private static KeyButtonParamBase Key(int keyId, bool isCustom)
        {
            return new KeyButtonParamBase(null) { KeyId = keyId, FunctionId = 1, Context = "ctx", IsCustom = isCustom };
        }

        [Fact]
        public void SetKeyLabelParam_PlacesTheLabelInsideTheKeyAndKeepsTheShape()
        {
            var plain = new KeyLabelParam { PathData = "M0,0" };
            plain.SetKeyLabelParam(5, Key(41, true), "Esc", null, 20, 3, new Rect(10, 20, 38, 40));
            Assert.Equal(new object[] { 5, 41, "Esc", "ctx", true, 20.0, null }, new object[] { plain.ID, plain.KeyId, plain.Content, plain.Context, plain.IsCustom, plain.WinLockImageSize, plain.PathData });
            Assert.Equal(new[] { 13.0, 23.0, 32.0, 34.0 }, new[] { plain.Left, plain.Top, plain.Width, plain.Height });

            var shaped = new KeyLabelParam();
            shaped.SetKeyLabelParam(6, Key(40, false), "Enter", null, 3, "M0,0 L10,0", new Rect(0, 0, 76, 40));
            Assert.Equal("M0,0 L10,0", shaped.PathData);
            Assert.Equal(new[] { 3.0, 3.0, 70.0, 34.0 }, new[] { shaped.Left, shaped.Top, shaped.Width, shaped.Height });
        }

        [Fact]
        public void Compare_SeesAChangedAssignmentButNotThePlace()
        {
            var shown = new KeyLabelParam();
            shown.SetKeyLabelParam(1, Key(4, false), "A", null);
            var moved = new KeyLabelParam { Left = 100 };
            moved.SetKeyLabelParam(1, Key(4, false), "A", null);
            Assert.True(shown.Compare(moved));

            var remapped = new KeyLabelParam();
            remapped.SetKeyLabelParam(1, Key(4, true), "B", null);
            Assert.False(shown.Compare(remapped));
            moved.Unstorable = true;
            Assert.False(shown.Compare(moved));
            Assert.False(shown.Compare(null));
        }
    }
}
