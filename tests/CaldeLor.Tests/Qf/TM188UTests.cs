using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;
using BelteTor;
using UsbHidDevice;
using Xunit;

namespace CaldeLor.Tests
{
    // TM188U (022), the one Qf mouse: its profile defaults, their round trip through the product's
    // TgBinder, and a button written to the device stand-in the way QfMouse sends it.
    public class TM188UTests
    {
        private static bool Run(System.Func<bool> command) => Task.Run(command).Result;

        [Fact]
        public void DefaultProfile_HoldsTheFactoryButtonsDpiStagesAndLed()
        {
            var profile = new TM188Profile();

            Assert.Equal(FirmwareType.QF, profile.FwType);
            Assert.Equal(new[] { 1, 2, 3, 5, 4, 10, 11, 8, 9 }, profile.ButtonsParam.Select(b => b.KeyId));
            Assert.Equal(profile.ButtonsParam.Select(b => b.KeyId), profile.FnButtonsParam.Select(b => b.KeyId));
            ProfileKeyButtonParam dpiUp = profile.FnButtonsParam[5];
            Assert.Equal(0x05, dpiUp.FunctionId);
            Assert.Equal(new byte[] { 0x01, 0, 0x0A, 0, 0 }, dpiUp.Data);
            Assert.Equal(0x04, profile.ButtonsParam[5].FunctionId);
            Assert.Equal(8, profile.KeyResponseTime);
            Assert.Equal(5, profile.DpiParam.LevelCount);
            Assert.Equal(3, profile.DpiParam.ActiveStage);
            Assert.Equal(new[] { 400, 400, 800, 800, 1600, 1600, 3200, 3200, 6400, 6400 }, profile.DpiParam.DpiValueList);
            Assert.True(profile.DpiParam.SensorParam.IsMotionSyncOn);
            ProfileLedParam led = profile.LedParams.Single();
            Assert.Equal(0x1D, led.ActiveEffect);
            Assert.Equal(0xFF, led.Brightness);
        }

        [Fact]
        public void DefaultKeyButtonParam_FollowsTheButtonOrder_TheFnLayerChangesOnlyTheDpiKeys()
        {
            var profile = new TM188Profile();

            Assert.Equal(5, profile.GetDefaultKeyButtonParam(3, false).KeyId);
            Assert.Equal(new byte[] { 0x05, 0, 0, 0, 0 }, profile.GetDefaultKeyButtonParam(3, false).Data);
            Assert.Equal(new byte[] { 0xFF, 0, 0x0A, 0, 0 }, profile.GetDefaultKeyButtonParam(6, true).Data);
            Assert.Equal(0x05, profile.GetDefaultKeyButtonParam(6, true).FunctionId);
            Assert.Equal(0x04, profile.GetDefaultKeyButtonParam(6, false).FunctionId);
            Assert.Equal(profile.GetDefaultKeyButtonParam(8, false).FunctionId, profile.GetDefaultKeyButtonParam(8, true).FunctionId);
            Assert.Null(profile.GetDefaultKeyButtonParam(9, false));
        }

        [Fact]
        public void Profile_SavedAndLoadedThroughTheProductsTgBinder_KeepsItsSettings()
        {
            var profile = new TM188Profile(2, 3, "Game", true);
            profile.DpiParam.ActiveStage = 1;
            profile.ButtonsParam[0] = new ProfileKeyButtonParam(1, 0x06, new byte[] { 0x02, 0x04, 0, 0, 0 });
            var binder = (SerializationBinder)System.Activator.CreateInstance(typeof(TM188Profile).Assembly.GetType("BelteTor.TgBinder"));

            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, profile);
            stream.Position = 0;
            var loaded = (ProfileBase)new BinaryFormatter { Binder = binder }.Deserialize(stream);

            Assert.IsType<TM188Profile>(loaded);
            Assert.Equal("Game", loaded.Name);
            Assert.Equal(3, loaded.ProfileId);
            Assert.Equal(1, loaded.DpiParam.ActiveStage);
            Assert.True(loaded.CompareKeyButtonParam(profile));
        }

        // Handle 9 of the stand-in. QfMouse writes a keyboard key as the record [5, 0, 0, 0] and its
        // key data, under the firmware's key id (TM188U folds key 9 onto 6).
        [Fact]
        public void QfButton_WrittenToTheDevice_ReadsBack()
        {
            var qf = new JmUsbHidDevice();
            qf.Init(9, 64, 0, 30, 1, false);
            try
            {
                byte[] record = null;
                Assert.True(Run(() => qf.SetButtonAssign(1, 6, new byte[] { 0x05, 0, 0, 0 })));
                Assert.True(Run(() => qf.SetKeyButtonData(1, 6, new byte[] { 0x04, 0x80, 0x02, 0, 0x81, 0x04, 0 })));
                Assert.True(Run(() => qf.GetButtonAssign(1, 6, out record)));
                Assert.Equal(new byte[] { 0x05, 0, 0, 0 }, record);
            }
            finally { qf.HidUsb.Free(); }
        }
    }
}
