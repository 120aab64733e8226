/*
 * Checks the default button parameters that TM188Profile.GetDefaultKeyButtonParam returns against
 * fixed bytes, and checks TM252Profile's defaults against its own ButtonsParam and FnButtonsParam
 * lists. In both tests the second argument selects the layer: false for the normal layer and true
 * for the Fn layer.
 */
using BelteTor;
using Xunit;

namespace CaldeLor.Tests
{
    // TM188U, the one Qf mouse: the default key a function page puts back on a button.
    public class TM188UTests
    {
        [Fact]
        public void DefaultKeyButtonParam_FollowsTheButtonOrder_TheFnLayerChangesOnlyTheDpiKeys()
        {
            var profile = new TM188Profile();

            // Button 3 on the normal layer gives KeyId 5 and a five-byte Data, so both fields of
            // the same default are pinned.
            Assert.Equal(5, profile.GetDefaultKeyButtonParam(3, false).KeyId);
            Assert.Equal(new byte[] { 0x05, 0, 0, 0, 0 }, profile.GetDefaultKeyButtonParam(3, false).Data);
            // Button 6 differs between layers in both Data and FunctionId (0x05 on the Fn layer,
            // 0x04 without it), while button 8 has the same FunctionId on either layer.
            Assert.Equal(new byte[] { 0xFF, 0, 0x0A, 0, 0 }, profile.GetDefaultKeyButtonParam(6, true).Data);
            Assert.Equal(0x05, profile.GetDefaultKeyButtonParam(6, true).FunctionId);
            Assert.Equal(0x04, profile.GetDefaultKeyButtonParam(6, false).FunctionId);
            Assert.Equal(profile.GetDefaultKeyButtonParam(8, false).FunctionId, profile.GetDefaultKeyButtonParam(8, true).FunctionId);
            // Index 9 has no default, so the method returns null rather than throwing, and callers
            // have to check for it.
            Assert.Null(profile.GetDefaultKeyButtonParam(9, false));
        }

        [Fact]
        public void TM252DefaultKeyButtonParam_GivesEachLayerItsOwnDefault()
        {
            var profile = new TM252Profile();

            // Each default is compared with the profile's own list at the same index, so this test
            // follows whatever TM252Profile builds rather than fixed bytes.
            Assert.Equal(profile.ButtonsParam[6].FunctionId, profile.GetDefaultKeyButtonParam(6, false).FunctionId);
            Assert.Equal(profile.FnButtonsParam[6].FunctionId, profile.GetDefaultKeyButtonParam(6, true).FunctionId);
            Assert.Equal(profile.ButtonsParam[7].Data, profile.GetDefaultKeyButtonParam(7, false).Data);
            Assert.Equal(profile.ButtonsParam[8].Data, profile.GetDefaultKeyButtonParam(8, false).Data);
            Assert.Equal(profile.FnButtonsParam[7].Data, profile.GetDefaultKeyButtonParam(7, true).Data);
        }
    }
}
