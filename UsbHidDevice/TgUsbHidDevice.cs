using System;
using System.Collections.Generic;
using System.Linq;
using HidControl;
using static UsbHidDevice.HidCommandID;

namespace UsbHidDevice
{
    /// <summary>
    /// The Tg transport: each command is one feature report, sent through TgHidUsb, which waits
    /// for the device's reply in the same report.
    /// </summary>
    public class TgUsbHidDevice : UsbHidDeviceBase
    {
        private const byte IDX_REPORT_ID = 0;
        private const byte IDX_HDR_SIZE = 2;
        private const byte IDX_HDR_CLASS = 3;
        private const byte IDX_HDR_ID = 4;
        private const byte IDX_HDR_PROFILE = 5;
        private const byte IDX_HDR_CRC = 6;
        private const byte IDX_PAYLOAD_BASE = 7;

        public TgHidUsb HidUsb = new TgHidUsb();
        public byte ReportId = 0;

        /// <summary>
        /// LCD flash table: the active video slot and the slots the device holds.
        /// </summary>
        public class FlashTable
        {
            public byte ActiveId;
            public byte MaxVideoNumb;
            public byte VideoNumb;
            public List<VideoParam> VideoList = new List<VideoParam>();
        }

        /// <summary>
        /// One video slot: frames stored, frames it can hold, and its flash address.
        /// </summary>
        public struct VideoParam
        {
            public ushort Count;
            public ushort MaxCount;
            public uint Address;

            public VideoParam(ushort count, ushort maxCount, uint address)
            {
                Count = count;
                MaxCount = maxCount;
                Address = address;
            }
        }

        /// <summary>
        /// Starts the command worker on an opened handle. delayTime, busyGetCounts and setCounts
        /// are the device's CmdDelay, BusyGetCounts and SetCounts; isCheckCRC marks an ICheckCRC
        /// device.
        /// </summary>
        public void Init(int handle, uint size, int delayTime, int busyGetCounts, int setCounts, bool isCheckCRC)
        {
            this.Handle = handle;
            this.ReportSize = (UInt16)size;
            HidUsb.IsCheckCRC = isCheckCRC;
            HidUsb.Init(handle, size, 500, delayTime, busyGetCounts, setCounts);
        }

        public bool Open(string devicePath, int delayTime, int busyGetCounts, int setCounts, bool isCheckCRC)
        {
            bool ret = OpenDevice(devicePath);
            if (ret)
                Init(this.Handle, this.ReportSize, delayTime, busyGetCounts, setCounts, isCheckCRC);
            return ret;
        }

        public override void CloseDeviceHandle()
        {
            HidUsb.Free();
            base.CloseDeviceHandle();
        }

        /// <summary>
        /// Builds the report ([0] report ID, [2] payload size, [3] class, [4] command, [5] profile,
        /// [6] CRC, payload from [7]), sends it and waits for the reply. Returns the reply's
        /// payload, or null when the command fails.
        /// </summary>
        protected virtual byte[] Command(byte classId, byte cmdId, byte profileId, params byte[] payload)
        {
            byte[] report = new byte[ReportSize];
            report[IDX_REPORT_ID] = ReportId;
            report[IDX_HDR_SIZE] = (byte)payload.Length;
            report[IDX_HDR_CLASS] = classId;
            report[IDX_HDR_ID] = cmdId;
            report[IDX_HDR_PROFILE] = profileId;
            Array.Copy(payload, 0, report, IDX_PAYLOAD_BASE, payload.Length);
            // TgHidUsb adds the sequence nibble in the high half.
            if (HidUsb.IsCheckCRC)
                report[IDX_HDR_CRC] = HidUsb.GetCRC(report);

            if (!HidUsb.SetCommand(ref report))
                return null;

            byte[] reply = new byte[report.Length - IDX_PAYLOAD_BASE];
            Array.Copy(report, IDX_PAYLOAD_BASE, reply, 0, reply.Length);
            return reply;
        }

        /// <summary>
        /// Reply: [0] count, then the ids. At most size ids are copied.
        /// </summary>
        private uint GetIdList(byte classId, byte cmdId, ref byte[] buf, int size)
        {
            byte[] reply = Command(classId, (byte)(CMD_GET | cmdId), 0);
            if (reply == null)
                return 0;

            int count = Math.Min(Math.Min((int)reply[0], reply.Length - 1), Math.Min(size, buf.Length));
            Array.Copy(reply, 1, buf, 0, count);
            return (uint)count;
        }

        public override uint GetKeyIdList(ref byte[] buf, int size)
        {
            return GetIdList(CLASS_KEY, CMD_KEY_ID_LIST, ref buf, size);
        }

        public override uint GetLedIdList(ref byte[] buf, int size)
        {
            return GetIdList(CLASS_LED, CMD_LED_ID_LIST, ref buf, size);
        }

        /// <summary>
        /// Button ID List: the buttons of a mouse.
        /// </summary>
        public uint GetButtonIdList(ref byte[] buf, int size)
        {
            return GetIdList(CLASS_BUTTON, CMD_BUTTON_ID_LIST, ref buf, size);
        }

        /// <summary>
        /// Profile ID List: the profile slots on the device.
        /// </summary>
        public uint GetProfileIdList(ref byte[] buf, int size)
        {
            return GetIdList(CLASS_PROFILE, CMD_PROFILE_ID_LIST, ref buf, size);
        }

        /// <summary>
        /// Reply: [0] LED id, [1] type, [2] fps, [3] matrix X, [4] matrix Y, [5] effect count,
        /// then the effect ids.
        /// </summary>
        public override bool GetLedAttribute(byte ledId, out byte ledType, out byte fps, out byte matrixX, out byte matrixY, out List<byte> effectList)
        {
            ledType = fps = matrixX = matrixY = 0;
            effectList = new List<byte>();
            byte[] reply = Command(CLASS_LED, CMD_GET | CMD_LED_ATTRIBUTE, 0, ledId);
            if (reply != null)
            {
                ledType = reply[1];
                fps = reply[2];
                matrixX = reply[3];
                matrixY = reply[4];
                for (int i = 0; i < reply[5] && 6 + i < reply.Length; i++)
                    effectList.Add(reply[6 + i]);
            }
            return reply != null;
        }

        /// <summary>
        /// Sends a set whose payload is a single value.
        /// </summary>
        private bool SetValue(byte classId, byte cmdId, byte profileId, byte value)
        {
            return Command(classId, cmdId, profileId, value) != null;
        }

        /// <summary>
        /// Reads a get whose reply is a single value at payload [0].
        /// </summary>
        private bool GetValue(byte classId, byte cmdId, byte profileId, ref byte value)
        {
            byte[] reply = Command(classId, (byte)(CMD_GET | cmdId), profileId);
            if (reply != null)
                value = reply[0];
            return reply != null;
        }

        /// <summary>
        /// The device mode: what the device is busy with, e.g. the performance mode that turns the
        /// LED preview off.
        /// </summary>
        public override bool GetPerformaceStatus(ref byte status)
        {
            return GetValue(CLASS_DEVICE, CMD_DEVICE_MODE, 0, ref status);
        }

        /// <summary>
        /// Firmware Version. Reply: [0] major, [1] minor, [2] patch; no file gives this layout: it
        /// is the one the settings page shows (major &lt;&lt; 16 | minor &lt;&lt; 8 | patch).
        /// </summary>
        public bool GetFirmwareVersion(ref int version)
        {
            byte[] reply = Command(CLASS_DEVICE, CMD_GET | CMD_FIRMWARE_VERSION, 0);
            if (reply != null)
                version = reply[0] << 16 | reply[1] << 8 | reply[2];
            return reply != null;
        }

        /// <summary>
        /// Device wireless connection Status of a receiver. Reply: [0] status (1 connected, 2
        /// disconnected), [2..3] the product's PID, high byte first; no file gives this layout: it
        /// is the one of the receiver's connect notice from its status byte on.
        /// </summary>
        public bool GetWirelessConnectStatus(ref byte status, ref ushort pid)
        {
            byte[] reply = Command(CLASS_DEVICE, CMD_GET | CMD_WIRELESS_STATUS, 0);
            if (reply != null)
            {
                status = reply[0];
                pid = (ushort)(reply[2] << 8 | reply[3]);
            }
            return reply != null;
        }

        public override bool SetTravelCalibration(bool start)
        {
            return SetValue(CLASS_MAGNETIC_AXIS, CMD_TRAVEL_CALIBRATION, 0, (byte)(start ? 1 : 0));
        }

        public override bool GetRTAdaptive(ref byte value)
        {
            return GetValue(CLASS_MAGNETIC_AXIS, CMD_RT_ADAPTIVE, 0, ref value);
        }

        public override bool SetRTAdaptive(byte value)
        {
            return SetValue(CLASS_MAGNETIC_AXIS, CMD_RT_ADAPTIVE, 0, value);
        }

        /// <summary>
        /// Payload: [0] id, [1..2] value, little-endian.
        /// </summary>
        public override bool GetDeadZoneAdjustment(byte id, ref short value)
        {
            byte[] reply = Command(CLASS_MAGNETIC_AXIS, CMD_GET | CMD_DEAD_ZONE, 0, id);
            if (reply != null)
                value = BitConverter.ToInt16(reply, 1);
            return reply != null;
        }

        public override bool SetDeadZoneAdjustment(byte id, short value)
        {
            return Command(CLASS_MAGNETIC_AXIS, CMD_DEAD_ZONE, 0, id, (byte)value, (byte)(value >> 8)) != null;
        }

        /// <summary>
        /// Payload: [0] key count, then a key id and its axis type for each key.
        /// </summary>
        private static byte[] KeyTypePairs(byte[] keys, byte type)
        {
            byte[] payload = new byte[1 + keys.Length * 2];
            payload[0] = (byte)keys.Length;
            for (int i = 0; i < keys.Length; i++)
            {
                payload[1 + i * 2] = keys[i];
                payload[2 + i * 2] = type;
            }
            return payload;
        }

        public override bool GetMixedAxis(byte[] keys, ref byte[] types)
        {
            byte[] reply = Command(CLASS_MAGNETIC_AXIS, CMD_GET | CMD_MIXED_AXIS, 0, KeyTypePairs(keys, 0));
            if (reply != null)
            {
                for (int i = 0; i < keys.Length && i < types.Length; i++)
                    types[i] = reply[2 + i * 2];
            }
            return reply != null;
        }

        public override bool SetMixedAxis(byte[] keys, byte type)
        {
            return Command(CLASS_MAGNETIC_AXIS, CMD_MIXED_AXIS, 0, KeyTypePairs(keys, type)) != null;
        }

        public override bool GetSOCDModeStatus(ref byte status)
        {
            return GetValue(CLASS_KEY, CMD_KEY_SOCD, 0, ref status);
        }

        public override bool SetSOCDModeStatus(byte status)
        {
            return SetValue(CLASS_KEY, CMD_KEY_SOCD, 0, status);
        }

        public override bool GetProfileActive(ref byte profileId)
        {
            return GetValue(CLASS_PROFILE, CMD_PROFILE_ACTIVE, 0, ref profileId);
        }

        public override bool SetProfileActive(byte profileId)
        {
            return SetValue(CLASS_PROFILE, CMD_PROFILE_ACTIVE, 0, profileId);
        }

        public override bool SetProfileCreat(byte profileId)
        {
            return Command(CLASS_PROFILE, CMD_PROFILE_CREATE, profileId) != null;
        }

        public override bool SetProfileDelete(byte profileId)
        {
            return Command(CLASS_PROFILE, CMD_PROFILE_DELETE, profileId) != null;
        }

        public override bool SetProfileReset(byte profileId)
        {
            return Command(CLASS_PROFILE, CMD_PROFILE_RESET, profileId) != null;
        }

        /// <summary>
        /// Reply: [0] name length in bytes, then the name. Returns the bytes copied, at most size.
        /// </summary>
        public override uint GetProfileName(byte profileId, ref byte[] name, byte size)
        {
            byte[] reply = Command(CLASS_PROFILE, CMD_GET | CMD_PROFILE_NAME, profileId);
            if (reply == null)
                return 0;

            int count = Math.Min(Math.Min((int)reply[0], reply.Length - 1), Math.Min(size, name.Length));
            Array.Copy(reply, 1, name, 0, count);
            return (uint)count;
        }

        /// <summary>
        /// Payload: [0] USB speed mode, [1] polling rate index.
        /// </summary>
        public override bool GetDevicePollingRate(byte profileId, ref byte speed, ref byte rate)
        {
            byte[] reply = Command(CLASS_DEVICE, CMD_GET | CMD_DEVICE_POLLING, profileId);
            if (reply != null)
            {
                speed = reply[0];
                rate = reply[1];
            }
            return reply != null;
        }

        public override bool SetDevicePollingRate(byte profileId, int speed, byte rate)
        {
            return Command(CLASS_DEVICE, CMD_DEVICE_POLLING, profileId, (byte)speed, rate) != null;
        }

        public override bool GetReportRate(byte profileId, ref byte speed, ref byte rate)
        {
            return GetDevicePollingRate(profileId, ref speed, ref rate);
        }

        /// <summary>
        /// Payload: [0] sensor id, [1..2] DPI X, [3..4] DPI Y, little-endian.
        /// </summary>
        public override bool SetSensorDpiActive(byte profileId, int sensorId, int dpiX, int dpiY)
        {
            return Command(CLASS_SENSOR, CMD_DPI_ACTIVE, profileId, (byte)sensorId,
                (byte)dpiX, (byte)(dpiX >> 8), (byte)dpiY, (byte)(dpiY >> 8)) != null;
        }

        /// <summary>
        /// DPI Configure. Payload: [0] sensor id, [1] stage count, [2] active stage, then each
        /// stage's X and Y codes, little-endian.
        /// </summary>
        public bool SetSensorDpi(byte profileId, byte sensorId, byte activeStage, ushort[] codes)
        {
            byte[] payload = new byte[3 + codes.Length * 2];
            payload[0] = sensorId;
            payload[1] = (byte)(codes.Length / 2);
            payload[2] = activeStage;
            for (int i = 0; i < codes.Length; i++)
            {
                payload[3 + i * 2] = (byte)codes[i];
                payload[4 + i * 2] = (byte)(codes[i] >> 8);
            }
            return Command(CLASS_SENSOR, CMD_DPI_CONFIGURE, profileId, payload) != null;
        }

        /// <summary>
        /// Reply: laid out as SetSensorDpi's payload.
        /// </summary>
        public bool GetSensorDpi(byte profileId, byte sensorId, ref byte activeStage, ref ushort[] codes)
        {
            byte[] reply = Command(CLASS_SENSOR, CMD_GET | CMD_DPI_CONFIGURE, profileId, sensorId);
            if (reply == null)
                return false;

            int count = Math.Min(reply[1] * 2, (reply.Length - 3) / 2);
            activeStage = reply[2];
            codes = new ushort[count];
            for (int i = 0; i < count; i++)
                codes[i] = (ushort)(reply[3 + i * 2] | reply[4 + i * 2] << 8);
            return true;
        }

        /// <summary>
        /// Sensor Status. Payload: [0] sensor id, [1] feature, [2] value.
        /// </summary>
        public bool SetSensorFeature(byte profileId, byte sensorId, byte feature, byte value)
        {
            return Command(CLASS_SENSOR, CMD_SENSOR_STATUS, profileId, sensorId, feature, value) != null;
        }

        /// <summary>
        /// Battery Status. Reply: [0] level, [1] status, [2..3] reserved.
        /// </summary>
        public bool GetBattery(ref byte level, ref byte status, ref byte reserved1, ref byte reserved2)
        {
            byte[] reply = Command(CLASS_POWER, CMD_GET | CMD_BATTERY_STATUS, 0);
            if (reply == null)
                return false;

            level = reply[0];
            status = reply[1];
            reserved1 = reply[2];
            reserved2 = reply[3];
            return true;
        }

        /// <summary>
        /// LED Effect. Payload: [0] LED id, [1] effect, [2] flag, [3] speed, [4] colour byte count,
        /// then the colours.
        /// </summary>
        public bool SetLedEffect(byte profileId, byte ledId, byte effectId, byte flag, byte speed, List<byte> colorList)
        {
            byte[] payload = new byte[5 + colorList.Count];
            payload[0] = ledId;
            payload[1] = effectId;
            payload[2] = flag;
            payload[3] = speed;
            payload[4] = (byte)colorList.Count;
            colorList.CopyTo(payload, 5);
            return Command(CLASS_LED, CMD_LED_EFFECT, profileId, payload) != null;
        }

        /// <summary>
        /// Reply: laid out as SetLedEffect's payload.
        /// </summary>
        public bool GetLedEffect(byte profileId, byte ledId, ref byte effectId, ref byte flag, ref byte speed, ref List<byte> colorList)
        {
            byte[] reply = Command(CLASS_LED, CMD_GET | CMD_LED_EFFECT, profileId, ledId);
            if (reply == null)
                return false;

            effectId = reply[1];
            flag = reply[2];
            speed = reply[3];
            colorList = new List<byte>(reply.Skip(5).Take(Math.Min((int)reply[4], reply.Length - 5)));
            return true;
        }

        /// <summary>
        /// LED Brightness. Payload: [0] LED id, [1] level.
        /// </summary>
        public bool SetLedBrightness(byte profileId, byte ledId, byte level)
        {
            return Command(CLASS_LED, CMD_LED_BRIGHTNESS, profileId, ledId, level) != null;
        }

        /// <summary>
        /// Sensor FN Mode. Payload: [0] sensor id, [1] mode (laid out as Sensor Status).
        /// </summary>
        public bool SetSensorFnMode(byte sensorId, byte mode)
        {
            return Command(CLASS_SENSOR, CMD_SENSOR_FN_MODE, 0, sensorId, mode) != null;
        }

        /// <summary>
        /// Key Fn Lock: [0] the Fn key state, 0 releases it.
        /// </summary>
        public bool SetKeyFnStatus(byte status)
        {
            return SetValue(CLASS_KEY, CMD_KEY_FN_LOCK, 0, status);
        }

        /// <summary>
        /// Win Lock and Mac Status. Reply: [0] Win lock, [1] Mac mode (1 = on); no file gives this
        /// layout: the order is the one of the device's Win lock notice (data[2], data[3]).
        /// </summary>
        public bool GetWinMacStatus(ref byte winLock, ref byte macMode)
        {
            byte[] reply = Command(CLASS_KEY, CMD_GET | CMD_KEY_WIN_MAC, 0);
            if (reply != null)
            {
                winLock = reply[0];
                macMode = reply[1];
            }
            return reply != null;
        }

        /// <summary>
        /// LED Frame: the region's colours (R, G, B of each LED) in as many reports as they need.
        /// Payload: [0] LED id, [1..2] byte offset in the frame, little-endian, [3] byte count,
        /// then the colours. No file gives this layout.
        /// </summary>
        public bool SetLedFrame(byte ledId, byte[] colors)
        {
            int chunk = ReportSize - IDX_PAYLOAD_BASE - 4;
            for (int offset = 0; offset < colors.Length; offset += chunk)
            {
                int count = Math.Min(chunk, colors.Length - offset);
                byte[] payload = new byte[4 + count];
                payload[0] = ledId;
                payload[1] = (byte)offset;
                payload[2] = (byte)(offset >> 8);
                payload[3] = (byte)count;
                Array.Copy(colors, offset, payload, 4, count);
                if (Command(CLASS_LED, CMD_LED_FRAME, 0, payload) == null)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Global Key Trigger Height, in travel steps. Payload: [0..1] height, little-endian (a
        /// byte-wide height is the low byte). No file gives this layout.
        /// </summary>
        public bool GetGlobalTrigger(byte profileId, ref ushort height)
        {
            byte[] reply = Command(CLASS_MAGNETIC_AXIS, CMD_GET | CMD_GLOBAL_TRIGGER, profileId);
            if (reply != null)
                height = BitConverter.ToUInt16(reply, 0);
            return reply != null;
        }

        public bool SetGlobalTrigger(byte profileId, ushort height)
        {
            return Command(CLASS_MAGNETIC_AXIS, CMD_GLOBAL_TRIGGER, profileId, (byte)height, (byte)(height >> 8)) != null;
        }

        /// <summary>
        /// Sends a Magnetic Axis trigger to keys: [0] key count, then each key id followed by the
        /// values (travel steps, little-endian), as many keys a report as fit. No file gives this
        /// layout.
        /// </summary>
        private bool SetKeysTrigger(byte cmdId, byte profileId, byte[] keys, params ushort[] values)
        {
            int entry = 1 + values.Length * 2;
            int perReport = (ReportSize - IDX_PAYLOAD_BASE - 1) / entry;
            for (int first = 0; first < keys.Length; first += perReport)
            {
                int count = Math.Min(perReport, keys.Length - first);
                byte[] payload = new byte[1 + count * entry];
                payload[0] = (byte)count;
                for (int i = 0; i < count; i++)
                {
                    payload[1 + i * entry] = keys[first + i];
                    for (int v = 0; v < values.Length; v++)
                    {
                        payload[2 + i * entry + v * 2] = (byte)values[v];
                        payload[3 + i * entry + v * 2] = (byte)(values[v] >> 8);
                    }
                }
                if (Command(CLASS_MAGNETIC_AXIS, cmdId, profileId, payload) == null)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Reads one key's trigger values: the reply is laid out as SetKeysTrigger's payload for
        /// that key alone.
        /// </summary>
        private bool GetKeyTrigger(byte cmdId, byte profileId, byte keyId, ushort[] values)
        {
            byte[] reply = Command(CLASS_MAGNETIC_AXIS, (byte)(CMD_GET | cmdId), profileId, 1, keyId);
            if (reply == null)
                return false;

            for (int v = 0; v < values.Length; v++)
                values[v] = BitConverter.ToUInt16(reply, 2 + v * 2);
            return true;
        }

        /// <summary> Normal Trigger: the keys follow the global trigger height. </summary>
        public bool SetNormalTrigger(byte profileId, byte[] keys)
        {
            return SetKeysTrigger(CMD_NORMAL_TRIGGER, profileId, keys);
        }

        /// <summary> Single Trigger: the keys trigger at travel steps. </summary>
        public bool SetSingleTrigger(byte profileId, byte[] keys, ushort travel)
        {
            return SetKeysTrigger(CMD_SINGLE_TRIGGER, profileId, keys, travel);
        }

        public bool GetSingleTrigger(byte profileId, byte keyId, ref ushort travel)
        {
            ushort[] values = new ushort[1];
            bool ret = GetKeyTrigger(CMD_SINGLE_TRIGGER, profileId, keyId, values);
            if (ret)
                travel = values[0];
            return ret;
        }

        /// <summary> Rapid Trigger: initial trigger, press and release travel steps. </summary>
        public bool SetRapidTrigger(byte profileId, byte[] keys, ushort init, ushort press, ushort release)
        {
            return SetKeysTrigger(CMD_RAPID_TRIGGER, profileId, keys, init, press, release);
        }

        public bool GetRapidTrigger(byte profileId, byte keyId, ref ushort init, ref ushort press, ref ushort release)
        {
            ushort[] values = new ushort[3];
            bool ret = GetKeyTrigger(CMD_RAPID_TRIGGER, profileId, keyId, values);
            if (ret)
            {
                init = values[0];
                press = values[1];
                release = values[2];
            }
            return ret;
        }

        /// <summary>
        /// A key's advanced function (Key Function, MT, TGL, DKS or ST Function). Payload: [0] key
        /// id, then the function's data as the caller lays it out.
        /// </summary>
        public bool SetKeyFunction(byte profileId, byte cmdId, byte keyId, params byte[] data)
        {
            byte[] payload = new byte[1 + data.Length];
            payload[0] = keyId;
            data.CopyTo(payload, 1);
            return Command(CLASS_MAGNETIC_AXIS, cmdId, profileId, payload) != null;
        }

        /// <summary>
        /// Reads a key's advanced function (MT, TGL, DKS or ST Function). Request: [0] key id.
        /// Reply: laid out as SetKeyFunction's payload; data.Length bytes of it go into data.
        /// </summary>
        public bool GetKeyFunctionData(byte profileId, byte cmdId, byte keyId, byte[] data)
        {
            byte[] reply = Command(CLASS_MAGNETIC_AXIS, (byte)(CMD_GET | cmdId), profileId, keyId);
            if (reply != null)
                Array.Copy(reply, 1, data, 0, data.Length);
            return reply != null;
        }

        /// <summary>
        /// Key Function of one key. Reply: [0] key id, [1] trigger (the Magnetic Axis command the
        /// key follows: 0 global, 2 single, 3 rapid), [2] advanced function. No file gives this
        /// layout.
        /// </summary>
        public bool GetKeyFunction(byte profileId, byte keyId, ref byte trigger, ref byte function)
        {
            byte[] reply = Command(CLASS_MAGNETIC_AXIS, CMD_GET | CMD_KEY_FUNCTION, profileId, keyId);
            if (reply != null)
            {
                trigger = reply[1];
                function = reply[2];
            }
            return reply != null;
        }

        /// <summary>
        /// Payload: [0] button id, [1] layer (0 base, 1 Fn), [2] function id, [3] data size, then
        /// size bytes of data.
        /// </summary>
        public override bool SetButtonAssign(byte profileId, int keyId, int layer, byte functionId, byte[] data, int size)
        {
            return SetAssign(CLASS_BUTTON, CMD_BUTTON_ASSIGNMENT, profileId, keyId, layer, functionId, data, size);
        }

        /// <summary>
        /// Button Assignment of one button in one layer. Request: [0] button id, [1] layer. Reply:
        /// laid out as SetButtonAssign's payload ([2] function id, [3] data size, then the data);
        /// no file gives this layout.
        /// </summary>
        public bool GetButtonAssign(byte profileId, int keyId, int layer, ref byte functionId, ref byte[] data)
        {
            return GetAssign(CLASS_BUTTON, CMD_BUTTON_ASSIGNMENT, profileId, keyId, layer, ref functionId, ref data);
        }

        /// <summary>
        /// Key Assignment of a keyboard's key (the ids of Key ID List) in one layer. No file gives
        /// its payload (chosen): laid out as Button Assignment's, with the key id in [0].
        /// </summary>
        public bool SetKeyAssign(byte profileId, int keyId, int layer, byte functionId, byte[] data, int size)
        {
            return SetAssign(CLASS_KEY, CMD_KEY_ASSIGNMENT, profileId, keyId, layer, functionId, data, size);
        }

        /// <summary>
        /// Key Assignment read of one key in one layer, laid out as GetButtonAssign's.
        /// </summary>
        public bool GetKeyAssign(byte profileId, int keyId, int layer, ref byte functionId, ref byte[] data)
        {
            return GetAssign(CLASS_KEY, CMD_KEY_ASSIGNMENT, profileId, keyId, layer, ref functionId, ref data);
        }

        /// <summary>
        /// The assignment set of Button Assignment and Key Assignment: [0] id, [1] layer, [2]
        /// function id, [3] data size, then size bytes of data.
        /// </summary>
        private bool SetAssign(byte classId, byte cmdId, byte profileId, int keyId, int layer, byte functionId, byte[] data, int size)
        {
            byte[] payload = new byte[4 + size];
            payload[0] = (byte)keyId;
            payload[1] = (byte)layer;
            payload[2] = functionId;
            payload[3] = (byte)size;
            Array.Copy(data, 0, payload, 4, size);
            return Command(classId, cmdId, profileId, payload) != null;
        }

        /// <summary>
        /// The assignment read of Button Assignment and Key Assignment. Request: [0] id, [1] layer.
        /// Reply: laid out as SetAssign's payload.
        /// </summary>
        private bool GetAssign(byte classId, byte cmdId, byte profileId, int keyId, int layer, ref byte functionId, ref byte[] data)
        {
            byte[] reply = Command(classId, (byte)(CMD_GET | cmdId), profileId, (byte)keyId, (byte)layer);
            if (reply == null)
                return false;

            functionId = reply[2];
            data = reply.Skip(4).Take(Math.Min((int)reply[3], reply.Length - 4)).ToArray();
            return true;
        }

        #region Sensor Status read and Sensor Manual Calibration
        /// <summary>
        /// Sensor Status of one feature. Request: [0] sensor id, [1] feature. Reply: laid out as
        /// SetSensorFeature's payload ([2] value).
        /// </summary>
        public bool GetSensorFeature(byte profileId, byte sensorId, byte feature, ref byte value)
        {
            byte[] reply = Command(CLASS_SENSOR, CMD_GET | CMD_SENSOR_STATUS, profileId, sensorId, feature);
            if (reply != null)
                value = reply[2];
            return reply != null;
        }

        /// <summary>
        /// Sensor Manual Calibration (class 0x04, command 0x07). Payload: [0] step, then data.
        /// No file gives this layout.
        /// </summary>
        public bool SetSensorManualCalibration(byte step, byte[] data)
        {
            byte[] payload = new byte[1 + data.Length];
            payload[0] = step;
            data.CopyTo(payload, 1);
            return Command(CLASS_SENSOR, CMD_SENSOR_MANUAL_CALIBRATION, 0, payload) != null;
        }

        /// <summary>
        /// Request: [0] step. Reply: [0] step, then data.Length bytes into data.
        /// </summary>
        public bool GetSensorManualCalibration(byte step, ref byte[] data)
        {
            byte[] reply = Command(CLASS_SENSOR, CMD_GET | CMD_SENSOR_MANUAL_CALIBRATION, 0, step);
            if (reply != null)
                Array.Copy(reply, 1, data, 0, Math.Min(data.Length, reply.Length - 1));
            return reply != null;
        }
        #endregion

        #region Time to Sleep
        /// <summary>
        /// Power Management / Time to Sleep, in seconds. Payload: [0..1] the time, little-endian.
        /// </summary>
        public override bool SetLedTimeToSleep(byte profileId, int time)
        {
            return Command(CLASS_POWER, CMD_TIME_TO_SLEEP, profileId, (byte)time, (byte)(time >> 8)) != null;
        }

        /// <summary> Reply: laid out as SetLedTimeToSleep's payload. </summary>
        public override bool GetLedTimeToSleep(byte profileId, ref int time)
        {
            byte[] reply = Command(CLASS_POWER, CMD_GET | CMD_TIME_TO_SLEEP, profileId);
            if (reply != null)
                time = reply[0] | reply[1] << 8;
            return reply != null;
        }
        #endregion

        #region LCD
        // No file gives the LCD commands: they take the free class 0x0B of TgHidUsb's table.
        private const byte CLASS_LCD = 0x0B;
        private const byte CMD_LCD_FLASH_ATTRIBUTE = 0x00;
        private const byte CMD_LCD_FLASH_TABLE = 0x01;
        private const byte CMD_LCD_MEMORY_ACCESS = 0x02;
        private const byte CMD_LCD_MEMORY_ERASE = 0x03;
        private const byte CMD_LCD_MEMORY = 0x04;
        private const byte CMD_LCD_BRIGHTNESS = 0x05;

        /// <summary>
        /// The LCD flash: the size of one erase block in bytes.
        /// </summary>
        public class FlashAttribute
        {
            public int eraseSize;
        }

        /// <summary>
        /// Reply: [0..3] erase block size, big-endian.
        /// </summary>
        public bool GetFlashAttribute(ref FlashAttribute attribute)
        {
            byte[] reply = Command(CLASS_LCD, CMD_GET | CMD_LCD_FLASH_ATTRIBUTE, 0);
            if (reply == null)
                return false;
            attribute = new FlashAttribute { eraseSize = reply[0] << 24 | reply[1] << 16 | reply[2] << 8 | reply[3] };
            return attribute.eraseSize > 0;
        }

        /// <summary>
        /// Flash table. Payload: [0] table id, [1] active slot, [2] slots it may hold, [3] slots,
        /// then per slot 6 bytes, big-endian: frames stored, frames it holds, start address in
        /// units of addressUnit bytes.
        /// </summary>
        public bool SetFlashTable(byte tableId, FlashTable table, byte activeId, int addressUnit)
        {
            byte[] payload = new byte[4 + 6 * table.VideoList.Count];
            payload[0] = tableId;
            payload[1] = activeId;
            payload[2] = table.MaxVideoNumb;
            payload[3] = (byte)table.VideoList.Count;
            for (int i = 0; i < table.VideoList.Count; i++)
            {
                VideoParam video = table.VideoList[i];
                uint unit = video.Address / (uint)addressUnit;
                byte[] entry = { (byte)(video.Count >> 8), (byte)video.Count, (byte)(video.MaxCount >> 8), (byte)video.MaxCount, (byte)(unit >> 8), (byte)unit };
                Array.Copy(entry, 0, payload, 4 + 6 * i, 6);
            }
            return Command(CLASS_LCD, CMD_LCD_FLASH_TABLE, 0, payload) != null;
        }

        /// <summary>
        /// Reply: laid out as SetFlashTable's payload.
        /// </summary>
        public bool GetFlashTable(byte tableId, ref FlashTable table, int addressUnit)
        {
            byte[] reply = Command(CLASS_LCD, CMD_GET | CMD_LCD_FLASH_TABLE, 0, tableId);
            if (reply == null)
                return false;
            table.ActiveId = reply[1];
            table.MaxVideoNumb = reply[2];
            table.VideoNumb = reply[3];
            table.VideoList = new List<VideoParam>();
            for (int i = 0, j = 4; i < table.VideoNumb && j + 6 <= reply.Length; i++, j += 6)
            {
                table.VideoList.Add(new VideoParam((ushort)(reply[j] << 8 | reply[j + 1]), (ushort)(reply[j + 2] << 8 | reply[j + 3]),
                    (uint)(reply[j + 4] << 8 | reply[j + 5]) * (uint)addressUnit));
            }
            return true;
        }

        /// <summary>
        /// Payload: [0] 1 opens the flash for reading and writing, 0 closes it.
        /// </summary>
        public bool SetFlashMemoryAccess(bool open)
        {
            return Command(CLASS_LCD, CMD_LCD_MEMORY_ACCESS, 0, (byte)(open ? 1 : 0)) != null;
        }

        /// <summary>
        /// Erases the block at address (4 bytes, big-endian).
        /// </summary>
        public bool EraseMemory(byte[] address)
        {
            return Command(CLASS_LCD, CMD_LCD_MEMORY_ERASE, 0, address) != null;
        }

        /// <summary>
        /// Payload: [0..3] address, big-endian, [4] byte count, then the bytes.
        /// </summary>
        public bool ProgramMemory(byte[] address, byte[] data)
        {
            byte[] payload = new byte[5 + data.Length];
            Array.Copy(address, payload, 4);
            payload[4] = (byte)data.Length;
            Array.Copy(data, 0, payload, 5, data.Length);
            return Command(CLASS_LCD, CMD_LCD_MEMORY, 0, payload) != null;
        }

        /// <summary>
        /// Reads buf.Length bytes at address. Reply: laid out as ProgramMemory's payload.
        /// </summary>
        public bool ReadMemory(byte[] address, ref byte[] buf)
        {
            byte[] reply = Command(CLASS_LCD, CMD_GET | CMD_LCD_MEMORY, 0, address[0], address[1], address[2], address[3], (byte)buf.Length);
            if (reply == null || reply.Length < 5 + buf.Length)
                return false;
            Array.Copy(reply, 5, buf, 0, buf.Length);
            return true;
        }

        /// <summary>
        /// Payload: [0] 1 = screen on, [1] brightness.
        /// </summary>
        public bool SetLcdBrightness(byte open, byte bright)
        {
            return Command(CLASS_LCD, CMD_LCD_BRIGHTNESS, 0, open, bright) != null;
        }

        public bool GetLcdBrightness(ref byte open, ref byte bright)
        {
            byte[] reply = Command(CLASS_LCD, CMD_GET | CMD_LCD_BRIGHTNESS, 0);
            if (reply == null)
                return false;
            open = reply[0];
            bright = reply[1];
            return true;
        }
        #endregion
    }
}
