/*
 * Drives TgUsbHidDevice and JmUsbHidDevice commands against HID stub handles. Each test opens its
 * device with Open, sets values, reads them back through the matching get, and frees the handle in
 * finally. Every command goes through Run so it executes on a pool thread. DeviceData uses the
 * inherited Command call to seed data for later gets, and the last test opens a Jm device and a
 * plain Tg device on one handle to see the Jm framing from outside.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UsbHidDevice;
using Xunit;

namespace CaldeLor.Tests
{
    // The Tg and Jm transports over HidControl.TgHidUsb, against the device stand-in stubs/hid.c (handles 4, 6, 7, 10,
    // 14, one per test). Commands run off managed thread 1, where TgHidUsb pumps Windows Forms messages.
    public class UsbHidDeviceTgJmTests
    {
        /// <summary>
        /// Blocks on Task.Run so the command runs on a pool thread rather than the test thread, and
        /// an exception it throws comes back wrapped in AggregateException.
        /// </summary>
        private static bool Run(Func<bool> command) => Task.Run(command).Result;

        /// <summary>
        /// The method is generic so DeviceData and JmUsbHidDevice come back as their own types, and
        /// only the handle differs between tests.
        /// </summary>
        private static T Open<T>(T device, int handle) where T : TgUsbHidDevice
        {
            device.Init(handle, 64, 0, 30, 1, false);
            return device;
        }

        [Fact]
        public void TgCommands_SentAndReadBack_CarryTheirData()
        {
            var tg = Open(new TgUsbHidDevice(), 10);
            try
            {
                byte speed = 0, rate = 0;
                short deadZone = 0;
                var types = new byte[2];
                Assert.True(Run(() => tg.SetDevicePollingRate(1, 1, 3)));
                Assert.True(Run(() => tg.GetDevicePollingRate(1, ref speed, ref rate)));
                Assert.True(Run(() => tg.SetDeadZoneAdjustment(1, 300)));
                Assert.True(Run(() => tg.GetDeadZoneAdjustment(1, ref deadZone)));
                Assert.True(Run(() => tg.SetMixedAxis(new byte[] { 4, 5 }, 6)));
                Assert.True(Run(() => tg.GetMixedAxis(new byte[] { 4, 5 }, ref types)));
                // The polling rate reads back as the 1 and 3 that were set, and SetMixedAxis gives
                // keys 4 and 5 the one type 6, so both slots of types hold 6.
                Assert.Equal(new byte[] { 1, 3 }, new[] { speed, rate });
                Assert.Equal(300, deadZone);
                Assert.Equal(new byte[] { 6, 6 }, types);
            }
            finally { tg.HidUsb.Free(); }
        }

        [Fact]
        public void TgKeyBinding_KeyFunctionSetOnAKey_ReadsBackItsTriggerAndFunction()
        {
            // TgKeyboard.SetKeyMAFunction: a key without DKS/MT/TGL gets Key Function (trigger, function).
            var tg = Open(new TgUsbHidDevice(), 4);
            try
            {
                byte trigger = 0, function = 0;
                Assert.True(Run(() => tg.SetKeyFunction(1, HidCommandID.CMD_KEY_FUNCTION, 0x20, 2, 1)));
                Assert.True(Run(() => tg.GetKeyFunction(1, 0x20, ref trigger, ref function)));
                Assert.Equal(new byte[] { 2, 1 }, new[] { trigger, function });
            }
            finally { tg.HidUsb.Free(); }
        }

        [Fact]
        public void TgButtonAssignAndLedEffect_SetInOneLayer_ReadBack()
        {
            var tg = Open(new TgUsbHidDevice(), 6);
            try
            {
                byte function = 0, effect = 0, flag = 0, speed = 0;
                byte[] data = null;
                var colors = new List<byte>();
                Assert.True(Run(() => tg.SetButtonAssign(1, 8, 1, 0x13, new byte[] { 1, 2, 9 }, 2)));
                Assert.True(Run(() => tg.GetButtonAssign(1, 8, 1, ref function, ref data)));
                Assert.Equal(0x13, function);
                // The last argument of SetButtonAssign, 2, keeps only the first two data bytes, so
                // the 9 is not read back.
                Assert.Equal(new byte[] { 1, 2 }, data);
                Assert.True(Run(() => tg.SetLedEffect(1, 0, 4, 1, 3, new List<byte> { 255, 0, 128 })));
                Assert.True(Run(() => tg.GetLedEffect(1, 0, ref effect, ref flag, ref speed, ref colors)));
                Assert.Equal(new byte[] { 4, 1, 3 }, new[] { effect, flag, speed });
                Assert.Equal(new byte[] { 255, 0, 128 }, colors);
            }
            finally { tg.HidUsb.Free(); }
        }

        [Fact]
        public void TgKeyAssign_AKeyboardKeySet_ReadsBackApartFromTheMouseButtons()
        {
            // TgKeyboard.SetKeyButtonFunction / GetKeyFunctionParamList: a key goes in class Key, a button in class Button.
            var tg = Open(new TgUsbHidDevice(), 6);
            try
            {
                byte function = 0;
                byte[] data = null;
                // A key and button 8 are set with different data in the same layer, and the key
                // still reads back function 6 with its five bytes, so the two assignments are
                // stored apart.
                Assert.True(Run(() => tg.SetKeyAssign(1, 8, 0, 6, new byte[] { 0, 0x1E, 0, 0, 0 }, 5)));
                Assert.True(Run(() => tg.SetButtonAssign(1, 8, 0, 1, new byte[] { 2 }, 1)));
                Assert.True(Run(() => tg.GetKeyAssign(1, 8, 0, ref function, ref data)));
                Assert.Equal(6, function);
                Assert.Equal(new byte[] { 0, 0x1E, 0, 0, 0 }, data);
            }
            finally { tg.HidUsb.Free(); }
        }

        // Stores a report in the stand-in as the device's own data would be.
        private class DeviceData : TgUsbHidDevice
        {
            /// <summary>
            /// Store is true when Command returns any non-null reply, and the third argument is
            /// always 0.
            /// </summary>
            public bool Store(byte classId, byte cmdId, params byte[] payload) => Command(classId, cmdId, 0, payload) != null;
        }

        [Fact]
        public void TgProfileIdList_AndARapidTriggerOverSeveralReports_ReadBack()
        {
            var tg = Open(new DeviceData(), 10);
            try
            {
                var ids = new byte[2];
                ushort init = 0, press = 0, release = 0;
                // The seeded payload is the count 3 followed by ids 1, 2 and 3, but
                // GetProfileIdList fills only the two slots the array has and returns 2.
                Assert.True(Run(() => tg.Store(HidCommandID.CLASS_PROFILE, HidCommandID.CMD_PROFILE_ID_LIST, 3, 1, 2, 3)));
                Assert.True(Run(() => tg.GetProfileIdList(ref ids, ids.Length) == 2));
                Assert.Equal(new byte[] { 1, 2 }, ids);

                // 20 keys of 7 bytes each take three reports; the stand-in keeps the last one.
                byte[] keys = Enumerable.Range(1, 20).Select(k => (byte)k).ToArray();
                // Every key gets the same 10, 300 and 5, so the read matches whichever report the
                // device keeps.
                Assert.True(Run(() => tg.SetRapidTrigger(1, keys, 10, 300, 5)));
                Assert.True(Run(() => tg.GetRapidTrigger(1, 20, ref init, ref press, ref release)));
                Assert.Equal(new ushort[] { 10, 300, 5 }, new[] { init, press, release });
            }
            finally { tg.HidUsb.Free(); }
        }

        [Fact]
        public void TgDpiConfigure_WithoutCidAndMid_ReadsBackTheStagesAndTheActiveStage()
        {
            var tg = Open(new TgUsbHidDevice(), 7);
            try
            {
                byte active = 0;
                ushort[] read = null;
                // The array is compared whole, so the read has to return the same six values in
                // the same order, along with active stage 2.
                ushort[] dpis = { 400, 400, 1600, 1600, 26000, 26000 };
                Assert.True(Run(() => tg.SetSensorDpi(1, 0, 2, dpis)));
                Assert.True(Run(() => tg.GetSensorDpi(1, 0, ref active, ref read)));
                Assert.Equal(2, active);
                Assert.Equal(dpis, read);
            }
            finally { tg.HidUsb.Free(); }
        }

        [Fact]
        public void JmCommands_LeadWithCidAndMid_AndAButtonAssignmentReadsBack()
        {
            // Both devices open handle 14, so the plain Tg view reads what the Jm device wrote.
            // Cid 10 and Mid 37 are set before Init runs.
            var jm = Open(new JmUsbHidDevice { Cid = 10, Mid = 37 }, 14);
            var tgView = Open(new TgUsbHidDevice(), 14);
            try
            {
                byte[] data = null;
                byte first = 0;
                Assert.True(Run(() => jm.SetButtonAssign(1, 8, new byte[] { 0x13, 0x01, 0x02 })));
                Assert.True(Run(() => jm.GetButtonAssign(1, 8, out data)));
                Assert.Equal(new byte[] { 0x13, 0x01, 0x02 }, data);

                Assert.True(Run(() => jm.SetProfileActive(2)));
                // CheckActive is true only for profile 2, which was just made active, and false
                // for 1.
                Assert.True(Run(() => jm.CheckActive(2)));
                Assert.False(Run(() => jm.CheckActive(1)));
                // Read without the Jm framing, the payload starts with Cid.
                Assert.True(Run(() => tgView.GetProfileActive(ref first)));
                Assert.Equal(10, first);
            }
            finally { jm.HidUsb.Free(); tgView.HidUsb.Free(); }
        }
    }
}
