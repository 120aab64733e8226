using System.Threading.Tasks;
using UsbHidDevice;
using Xunit;

namespace CaldeLor.Tests
{
    // The response-time module's job on a Jm mouse (JmMouse.SetKeyResponseTime / GetKeyResponseTime):
    // Button Debounce Time sent through the Jm transport to the device stand-in (handle 11) reads back.
    public class JmResponseTimeTests
    {
        [Fact]
        public void ResponseTime_SentAsButtonDebounceTime_ReadsBack()
        {
            var jm = new JmUsbHidDevice { Cid = 10, Mid = 7 };
            jm.Init(11, 64, 0, 30, 1, false);
            try
            {
                byte time = 0;
                Assert.True(Task.Run(() => jm.SetResponseTime(1, 12)).Result);
                Assert.True(Task.Run(() => jm.GetResponseTime(1, ref time)).Result);
                Assert.Equal(12, time);
            }
            finally { jm.HidUsb.Free(); }
        }
    }
}
