/*
 * Queues HID feature-report commands for a device and sends them from a background worker thread,
 * one command at a time. Init starts the worker, which takes a package from the queue and writes
 * it with HidD_SetFeature. For a command that expects a reply, it then reads the same buffer back
 * with HidD_GetFeature until the status nibble in byte 1 shows success, failure or a spent time
 * budget. SetCommand blocks its caller until the worker marks the package, while SetCommandOnly
 * only enqueues a copy and returns. Optional checks stamp a command counter and a 4-bit CRC into
 * byte 6, and CommandInfo turns class and command bytes into log text.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;

using ToolLibrary;

namespace HidControl
{
    /// <summary>
    /// Base type whose only member is the logging helper shared by the device class.
    /// </summary>
    public class HidUsb
    {
        /// <summary>
        /// Joins all arguments with commas after a fixed prefix, adds a newline and sends the text
        /// to an attached debugger through Debugger.Log. With no arguments, values[0] throws
        /// IndexOutOfRangeException.
        /// </summary>
        protected static void DebugString(params string[] values)
        {
            string value = "[TgHidCotrol] " + values[0];

            for (int i = 1; i < values.Length; i++)
            {
                value += "," + values[i];
            }
            value += "\n";

            Debugger.Log(0, null, value);
        }
    }

    /// <summary>
    /// One instance drives one device handle. The queue, its lock and the _exit flag are shared
    /// between the calling threads and the worker thread started by Init.
    /// </summary>
    public class TgHidUsb : HidUsb
    {
        /// <summary>
        /// Stays -1 until Init stores a handle. The worker and both enqueue methods only act while
        /// it is above zero, so a parameterless instance rejects commands until Init runs.
        /// </summary>
        private int _devHandle = -1;
        /// <summary>
        /// Guards every Enqueue and Dequeue on _queueDataOut, because callers and the worker touch
        /// the queue from different threads.
        /// </summary>
        private object _lockOut = new object();
        private Queue<CommanPackage> _queueDataOut = new Queue<CommanPackage>();
        /// <summary>
        /// Set by Free. The worker loop and SetCommand's wait loops read it to stop.
        /// </summary>
        private bool _exit = false;

        /// <summary>
        /// Report length in bytes passed to the HID calls. Init_Old reads this field, while Init's
        /// worker uses the size argument it captured.
        /// </summary>
        private UInt32 _reportSize = 0;
        /// <summary>
        /// Upper bound on SetCommand's wait, compared with the elapsed value that
        /// TimerEx.GetTimeCost returns.
        /// </summary>
        private UInt32 _timeout = 0;

        /// <summary>
        /// When true, SetCommandLoop stamps CommandNum into each request and accepts a reply only
        /// if its CRC and echoed counter match.
        /// </summary>
        public bool IsCheckCRC = false;

        /// <summary>
        /// Report layout: byte 0 report ID, 1 status, 2 size, 3 class, 4 command ID, 5 profile, 6
        /// CRC, and the payload from byte 7 on.
        /// </summary>
        private const byte IDX_REPORT_ID = 0;
        private const byte IDX_HDR_STATUS = 1;
        private const byte IDX_HDR_SIZE = 2;
        private const byte IDX_HDR_CLASS = 3;
        private const byte IDX_HDR_ID = 4;
        private const byte IDX_HDR_PROFILE = 5;
        private const byte IDX_PAYLOAD_BASE = 7;
        /// <summary>
        /// Byte 6 holds the 4-bit CRC in its low nibble. When IsCheckCRC is set, its high nibble
        /// holds the low four bits of CommandNum.
        /// </summary>
        private const byte IDX_HDR_CRC = 6;

        /// <summary>
        /// Delay before each GetFeature poll, read each poll by Init_Old. Init's worker uses the
        /// delay it was given and ignores later changes here.
        /// </summary>
        public int DelayTime = 0;
        /// <summary>
        /// Counter stamped into the request when IsCheckCRC is set. Only its low nibble travels,
        /// and as a byte it wraps from 255 to 0.
        /// </summary>
        public byte CommandNum = 0;

        /// <summary>
        /// Leaves _devHandle at -1, so SetCommand and SetCommandOnly return false until Init is
        /// called.
        /// </summary>
        public TgHidUsb()
        {
        }

        /// <summary>
        /// Stores the settings and starts the worker at once through Init. The defaults are a wait
        /// budget of 500, no poll delay, a busy limit of 30 polls and one attempt.
        /// </summary>
        public TgHidUsb(int handle, UInt32 size, UInt32 timeout = 500, int delay = 0, int busyGetCounts = 30, int setCounts = 1)
        {
            Init(handle, size, timeout, delay, busyGetCounts, setCounts);
        }

        //package
        private class CommanPackage
        {
            /// <summary>
            /// Request bytes on the way in. GetFeature overwrites them with the device reply, so
            /// this is also where the response ends up.
            /// </summary>
            public byte[] Data;
            public bool IsOnlySet = false;
            /// <summary>
            /// Incomplete marks a package the worker has not finished. SetCommand spins until the
            /// worker replaces it with OK or Fail.
            /// </summary>
            public enum CommandResult : byte { Incomplete = 0xff, OK = 0x00, Fail = 0x01 };
            public CommandResult Result;
            public CommanPackage(byte[] data, CommandResult result, bool isOnlySet = false)
            {
                Data = data;
                IsOnlySet = isOnlySet;
                Result = result;
            }
        }

        /// <summary>
        /// Only sets the exit flag through Free. The worker stops at its next loop check, not
        /// during a command in progress.
        /// </summary>
        ~TgHidUsb()
        {
            Free();
        }

        /// <summary>
        /// CRC4的校验，从Class到Param的Crc计算，CRC4是四位的，如果返回的值在16进制显示时，是0x0B,那么Crc4就是B
        /// </summary>
        private static readonly byte[] Crc4Table = { 0x00, 0x03, 0x06, 0x05, 0x0C, 0x0F, 0x0A, 0x09, 0x0B, 0x08, 0x0D, 0x0E, 0x07, 0x04, 0x01, 0x02 };
        /// <summary>
        /// Table-driven 4-bit CRC over the first len bytes. Each byte is fed as two nibbles, high
        /// nibble first, so the result is always in 0..15 and an empty range gives 0. If len
        /// exceeds data.Length, the loop throws IndexOutOfRangeException.
        /// </summary>
        public static byte Crc4(byte[] data, int len)
        {
            byte crc = 0;

            for (int i = 0; i < len; i++)
            {
                byte value = data[i];
                // Shift binds tighter than XOR in C#, so this combines crc with the byte's high
                // nibble (value >> 4).
                int index = ((crc ^ value >> 4) & 0x0f);
                crc = (byte)(Crc4Table[index] & 0x0f);
                // The second lookup folds in the low nibble, using the crc that the high-nibble
                // step just produced.
                index = ((crc ^ value) & 0x0f);
                crc = (byte)(Crc4Table[index] & 0x0f);
            }

            return (byte)(crc & 0x0f);
        }

        /// <summary>
        /// Covers the whole array. A null array throws when Length is read.
        /// </summary>
        public static byte GetCrc4(byte[] data)
        {
            return (Crc4(data, data.Length));
        }

        /// <summary>
        /// CRC8的校验，从Class到Param的Crc计算，CRC8是八位的，如果返回的值在16进制显示时，是0x0B,那么Crc8就是0B
        /// </summary>
        public static byte GetCrc8(byte[] data, int len)
        {
            // Bitwise 8-bit CRC that takes each byte least significant bit first, starting from 0
            // with no final XOR. Worked through: the single byte 0x01 gives 0x8C, 0x46, 0x23,
            // 0x9D, 0xC2, 0x61, 0xBC, 0x5E, so it returns 0x5E, and an empty input returns 0.
            byte Crcbyte;
            Crcbyte = 0x00;
            int i = 0;

            byte Data;
            byte CrcTemp;
            int j;
            while (len-- > 0)
            {
                Data = data[i++];
                for (j = 8; j > 0; j--)
                {
                    // Compares the register's low bit with the next data bit. If they differ, the
                    // shifted register is XORed with 0x8C.
                    CrcTemp = (byte)((Crcbyte ^ Data) & 0x01);
                    Crcbyte >>= 1;
                    if (CrcTemp != 0)
                        Crcbyte ^= 0x8c;
                    Data >>= 1;
                }
            }
            return Crcbyte;
        }

        /// <summary>
        /// Compares a freshly computed CRC with the whole byte 6 of the report, computing with the
        /// table-driven GetCrc4 or GetCrc8. The report needs at least 7 bytes, or the zeroing of
        /// the CRC position throws.
        /// </summary>
        public bool CheckCRC(byte[] report, bool isCrc4 = true)
        {
            // The CRC covers byte 2 to the end (size, class, ID, profile, CRC, payload). For a
            // 64-byte report, buf has 62 bytes and report[6] lands at buf[4].
            byte[] buf = new byte[report.Length - 2];
            Array.Copy(report, 2, buf, 0, report.Length - 2);
            // The CRC byte is zeroed in the copy so that the stored checksum is not part of its
            // own input.
            buf[IDX_HDR_CRC - 2] = 0x00;

            byte Crcbyte = isCrc4 ? GetCrc4(buf) : GetCrc8(buf, report.Length - 2);
            return Crcbyte == report[IDX_HDR_CRC];
        }

        /// <summary>
        /// Builds the same byte 2..end copy with the CRC position zeroed as CheckCRC, but computes
        /// the 4-bit value with Crc4Itu.Calculate. This method is the one SetCommandLoop calls to
        /// check replies.
        /// </summary>
        public byte GetCRC(byte[] report, bool isCrc4 = true)
        {
            byte[] buf = new byte[report.Length - 2];
            Array.Copy(report, 2, buf, 0, report.Length - 2);
            buf[IDX_HDR_CRC - 2] = 0x00;

            return isCrc4 ? Crc4Itu.Calculate(buf) : GetCrc8(buf, report.Length - 2);
        }

        /// <summary>
        /// Outcome of one send attempt inside SetCommandLoop. Init maps only Successful to OK, and
        /// every other value, Incomplete included, to Fail.
        /// </summary>
        private enum COMMAND_RESULT : byte
        {
            Incomplete = 0xff,
            NewCommand = 0,
            Busy = 1,
            Successful = 2,
            Failure = 3,
            Timeout = 4,
            NotSupport = 5,
            Lingong = 6,
            CRCError = 7
        };
        /// <summary>
        /// Queue length that CheckCommandQueue still reports as acceptable.
        /// </summary>
        private const int _limitCount = 6;
        /// <summary>
        /// One send attempt: it writes the request, then polls until the device's status nibble
        /// settles it. A single time counter is shared by every status branch, so mixed statuses
        /// use up one common budget. Returns the last status seen; a failed SetFeature, or a
        /// GetFeature that fails on the first poll, leaves Incomplete.
        /// </summary>
        private COMMAND_RESULT SetCommandLoop(ref CommanPackage pkg, int handle, uint size, int delayTime, int busyGetCounts, int setCounts)
        {
            if (IsCheckCRC)
            {
                // Puts the low four bits of CommandNum into the high nibble of byte 6 and keeps
                // its low nibble. For example, CommandNum 0x13 with byte 6 at 0x05 gives 0x35.
                pkg.Data[IDX_HDR_CRC] = (byte)(((CommandNum & 0x0f) << 4) | (pkg.Data[IDX_HDR_CRC] & 0x0f));
            }

            COMMAND_RESULT result = COMMAND_RESULT.Incomplete;
            // The report starts at pkg.Data[0], so passing that element by reference hands the
            // whole buffer to the native call.
            bool flag = UsbControl.HidD_SetFeature(handle, ref pkg.Data[0], size);
            if (flag == true)
            {
                // Packages from SetCommandOnly count as done once the write succeeds. No status is
                // read back, and setCounts plays no part.
                if (pkg.IsOnlySet == true)
                {
                    pkg.Result = CommanPackage.CommandResult.OK;
                    result = COMMAND_RESULT.Successful;
                }
                else
                {
                    // The class and command ID are saved first because every GetFeature overwrites
                    // pkg.Data with the reply. Replies are matched against these copies.
                    int time = 0;
                    byte classId = pkg.Data[IDX_HDR_CLASS];
                    byte cmdId = pkg.Data[IDX_HDR_ID];

                    while (true)
                    {
                        // The poll delay runs before every read, including the first, so the
                        // device has delayTime to react after the write.
                        TimerEx.Sleep(delayTime);
                        flag = UsbControl.HidD_GetFeature(handle, ref pkg.Data[0], size);

                        // A failed read ends polling with the result of the previous poll, or with
                        // Incomplete on the first poll.
                        if (flag == false)
                        {
                            DebugString(string.Format("===> Get Feature Status Fail, Status=0x{0:X2}, Command Info: {1}", pkg.Data[IDX_HDR_STATUS], CommandInfo(pkg.Data[IDX_HDR_CLASS], cmdId)));
                            break;
                        }
                        else
                        {
                            //Status100: The Device has received the new command but not yet executed. 
                            //The status 0x00 will be overwritten only when the executation of the command is finished. 
                            if ((pkg.Data[IDX_HDR_STATUS] & 0x0f) == 0x00)
                            {
                                // The status stays 0 until the device starts the command. This
                                // branch adds 10 per poll without an extra sleep and gives up once
                                // time passes 100, on the 11th such poll if nothing else added
                                // time.
                                result = COMMAND_RESULT.NewCommand;
                                time = time + 10;
                                if (time > 100)
                                {
                                    DebugString(string.Format("#### Get Feature Status Fail, Status=0x{0:X2}, Command Info: {1}", pkg.Data[IDX_HDR_STATUS], CommandInfo(pkg.Data[IDX_HDR_CLASS], cmdId)));
                                    flag = false;
                                    break;
                                }
                                else
                                {
                                    DebugString(string.Format("#### Get Feature Status Fail, Status=0x{0:X2}, Command Info: {1}, retry...", pkg.Data[IDX_HDR_STATUS], CommandInfo(pkg.Data[IDX_HDR_CLASS], cmdId)));
                                }
                            }
                            //Status001: The Device is executing the command. 
                            //Only when the Device is executing the command can this status be set to Host who reads the 0x01 status from Device. 
                            else if ((pkg.Data[IDX_HDR_STATUS] & 0x0f) == 0x01)
                            {
                                // Device still executing: waits 10 more per poll and gives up once
                                // time exceeds busyGetCounts * 10. With the default 30, that is
                                // the 31st busy poll (time 310).
                                result = COMMAND_RESULT.Busy;
                                time = time + 10;

                                Thread.Sleep(10);
                                if (time > busyGetCounts * 10)
                                {
                                    DebugString(string.Format("^^^ Get Feature Status Fail, Status=0x{0:X2}, Command Info: {1}", pkg.Data[IDX_HDR_STATUS], CommandInfo(pkg.Data[IDX_HDR_CLASS], cmdId)));
                                    flag = false;
                                    break;
                                }
                            }
                            // Status011: The command has failed. It may be failed because run out of memory, etc.
                            // Status110: The command is blocked because of logic conflict, 
                            //            for example a Get command which needs to read from memory is blocked, if there is another program operation in progress. 
                            else if ((pkg.Data[IDX_HDR_STATUS] & 0x0f) == 0x03 || (pkg.Data[IDX_HDR_STATUS] & 0x0f) == 0x06)
                            {
                                // Status 3 or 6 ends the attempt at once as Failure, after a 20
                                // wait. Init's retry loop then decides whether to send again.
                                result = COMMAND_RESULT.Failure;
                                Thread.Sleep(20);
                                break;
                            }
                            //Status101: The command is not supported.
                            else if ((pkg.Data[IDX_HDR_STATUS] & 0x0f) == 0x05)
                            {
                                // Not supported: ends the attempt with no wait.
                                result = COMMAND_RESULT.NotSupport;
                                DebugString(string.Format("*** Get Feature Status Fail, Status=0x{0:X2}, Command Info: {1}", pkg.Data[IDX_HDR_STATUS], CommandInfo(pkg.Data[IDX_HDR_CLASS], cmdId)));
                                flag = false;
                                break;
                            }
                            //Status010: The original data can be read until the isp Host has read the original data or a new command is received. 
                            //The Host can send a new command while the Device is still transmitting the previous command response.
                            //In this case, the Device will update the response data if the new command was already received, 
                            //meanwhile the Host will always fetch the command response regardless of the delay of the Host. 
                            //The Device must support this mode because the Host can send new commands, particularly setting commands, at any time. (obsoleted in ISP version 1)
                            else if ((pkg.Data[IDX_HDR_STATUS] & 0x0f) == 0x02)
                            {
                                // Response ready: it counts only if the reply echoes the class and
                                // command ID that were sent, since the buffer may still hold an
                                // answer to an earlier command.
                                result = COMMAND_RESULT.Successful;
                                flag = pkg.Data[IDX_HDR_CLASS] == classId && pkg.Data[IDX_HDR_ID] == cmdId;

                                if (flag == true && IsCheckCRC == true)
                                {
                                    // With IsCheckCRC set, the low nibble of byte 6 must equal
                                    // GetCRC of the reply and the high nibble must echo the
                                    // counter that was sent. A mismatch ends the attempt as
                                    // CRCError at once.
                                    flag = GetCRC(pkg.Data) == ((pkg.Data[IDX_HDR_CRC]) & 0x0f)
                                    && (CommandNum & 0x0f) == ((pkg.Data[IDX_HDR_CRC] >> 4) & 0x0f);
                                    if (flag == false)
                                    {
                                        result = COMMAND_RESULT.CRCError;
                                        break;
                                    }
                                }
                                // Reaching here with a mismatched class or ID means the device is
                                // still showing an earlier response. It is re-polled every 10
                                // until time passes 50, and then the attempt ends as Failure.
                                result = flag == true ? COMMAND_RESULT.Successful : COMMAND_RESULT.Failure;

                                if (flag == true)
                                {
                                    break;
                                }
                                else
                                {
                                    time += 10;
                                    TimerEx.Sleep(10);
                                    if (time > 50)
                                    {
                                        DebugString(string.Format("#### Get Feature Status Fail, Status=0x{0:X2}, Command Info: {1}", pkg.Data[IDX_HDR_STATUS], CommandInfo(pkg.Data[IDX_HDR_CLASS], cmdId)));
                                        flag = false;
                                        break;
                                    }
                                    else
                                    {
                                        DebugString(string.Format("#### Get Feature Status Fail, Status=0x{0:X2}, Command Info: {1}, retry...", pkg.Data[IDX_HDR_STATUS], CommandInfo(pkg.Data[IDX_HDR_CLASS], cmdId)));
                                    }
                                }
                            }
                            //Status111: 
                            //(CRC Error) The CRC is incorrect, only when both ISP and Device implemented the CRC check feature then the CRC error follow this rule.
                            else if ((pkg.Data[IDX_HDR_STATUS] & 0x0f) == 0x07)
                            {
                                // The device reported a CRC error of its own, which ends the
                                // attempt at once.
                                result = COMMAND_RESULT.CRCError;
                                DebugString(string.Format("？？？？？ Get Feature Status Fail, Status={0}, Command Info: {1}", pkg.Data[IDX_HDR_STATUS], CommandInfo(pkg.Data[IDX_HDR_CLASS], cmdId)));
                                flag = false;
                                break;
                            }
                            //Status – Linong
                            else
                            {
                                // Any other status nibble (4 or 8..15) is treated as Lingong. It
                                // is re-polled with 20 added each time and gives up after time
                                // passes 100, keeping Lingong.
                                result = COMMAND_RESULT.Lingong;
                                DebugString(string.Format("@@@ Get Feature Status Fail, Status={0}, Command Info: {1}", pkg.Data[IDX_HDR_STATUS], CommandInfo(pkg.Data[IDX_HDR_CLASS], cmdId)));
                                time += 20;
                                Thread.Sleep(20);
                                if(time > 100)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    flag = false;
                }
            }
            else if (setCounts <= 1)
            {
                // A failed SetFeature marks the package Fail here only when no retries are
                // allowed. Otherwise Init's loop retries and sets the final Result.
                pkg.Result = CommanPackage.CommandResult.Fail;
            }

            if(IsCheckCRC)
            {
                // The counter advances after every attempt, retries included, so a resent request
                // carries a new number.
                CommandNum++;
            }
            // Returns the last status seen; Init maps only Successful to a package Result of OK.
            return result;
        }

        /// <summary>
        /// Stores the handle and settings, then starts the worker that drains the queue. Calling it
        /// again starts a second worker on the same queue. The lambda captures handle, size,
        /// delayTime, busyGetCounts and setCounts, so later changes to the fields do not reach this
        /// worker.
        /// </summary>
        public void Init(int handle, UInt32 size, UInt32 timeout, int delayTime, int busyGetCounts, int setCounts)
        {
            this._devHandle = handle;
            this._reportSize = size;
            this._timeout = timeout;
            this.DelayTime = delayTime;

            Thread t = new Thread(() =>
            {
                while (!_exit)
                {
                    // Without a handle above zero, the loop only sleeps; queued packages wait.
                    if (this._devHandle > 0)
                    {
                        // Dequeues under the lock but sends outside it, so callers can keep
                        // enqueuing during a slow exchange.
                        CommanPackage pkg = null;
                        lock (_lockOut)
                        {
                            if (this._queueDataOut.Count > 0)
                            {
                                pkg = this._queueDataOut.Dequeue();
                            }
                        }
                        if (pkg != null)
                        {
                            int loop = 0;

                            COMMAND_RESULT result = COMMAND_RESULT.NotSupport;

                            // back up
                            byte[] temp = new byte[pkg.Data.Length];
                            // GetFeature overwrites pkg.Data with the reply, so the request is
                            // backed up in temp.
                            Array.Copy(pkg.Data, temp, pkg.Data.Length);
                            do
                            {
                                // Restores the original request before each attempt so that a
                                // retry resends it and not the last reply. A do-while always makes
                                // one attempt, so setCounts of 0 or 1 both mean one send.
                                Array.Copy(temp, pkg.Data, pkg.Data.Length);
                                result = SetCommandLoop(ref pkg, handle, size, delayTime, busyGetCounts, setCounts);
                                loop++;

                            } while (result != COMMAND_RESULT.Successful && loop < setCounts);
                            
                            // Publishing Result releases the SetCommand caller waiting on this
                            // package. The caller's array already holds the last reply that was
                            // read.
                            pkg.Result = result == COMMAND_RESULT.Successful ? CommanPackage.CommandResult.OK : CommanPackage.CommandResult.Fail;

                            // An Incomplete result (the write failed, or the first read failed)
                            // ends the worker loop. Packages still queued then stay Incomplete,
                            // and their SetCommand callers wait until timeout.
                            if(result == COMMAND_RESULT.Incomplete)
                            {
                                break;
                            }
                        }
                    }
                    // A short sleep on each pass keeps the idle loop from spinning a core.
                    TimerEx.Sleep(2);
                }
            });

            // The thread holds this instance, so its finalizer cannot end it; as a background
            // thread it at least does not keep the process alive when Free is never called.
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// Older worker that performs the same set-then-poll exchange inline: no retries, no CRC or
        /// counter handling, and fixed limits instead of busyGetCounts. It reads _devHandle,
        /// _reportSize and DelayTime on each use instead of capturing them.
        /// </summary>
        public void Init_Old(int handle, UInt32 size, UInt32 timeout, int delayTime)
        {
            this._devHandle = handle;
            this._reportSize = size;
            this._timeout = timeout;
            this.DelayTime = delayTime;

            Thread t = new Thread(() =>
            {
                while (!_exit)
                {
                    if (this._devHandle > 0)
                    {
                        CommanPackage pkg = null;
                        lock (_lockOut)
                        {
                            if (this._queueDataOut.Count > 0)
                            {
                                pkg = this._queueDataOut.Dequeue();
                            }
                        }
                        if (pkg != null)
                        {
                            // Sends with the handle and size held in the fields at the moment of
                            // sending.
                            bool flag = UsbControl.HidD_SetFeature(_devHandle, ref pkg.Data[0], _reportSize);
                            if (flag == true)
                            {
                                if (pkg.IsOnlySet == true)
                                {
                                    pkg.Result = CommanPackage.CommandResult.OK;
                                }
                                else
                                {
                                    int time = 0;
                                    byte classId = pkg.Data[IDX_HDR_CLASS];
                                    byte cmdId = pkg.Data[IDX_HDR_ID];

                                    while (true)
                                    {
                                        // Unlike Init's worker, this reads the DelayTime field, so
                                        // changing it takes effect from the next poll.
                                        TimerEx.Sleep(DelayTime);
                                        flag = UsbControl.HidD_GetFeature(_devHandle, ref pkg.Data[0], _reportSize);

                                        if (flag == false)
                                        {
                                            DebugString(string.Format("===> Get Feature Status Fail, Status=0x{0:X2}, Command Info: {1}", pkg.Data[IDX_HDR_STATUS], CommandInfo(pkg.Data[IDX_HDR_CLASS], cmdId)));
                                            break;
                                        }
                                        else
                                        {
                                            //Status100: The Device has received the new command but not yet executed. 
                                            //The status 0x00 will be overwritten only when the executation of the command is finished. 
                                            if ((pkg.Data[IDX_HDR_STATUS] & 0x0f) == 0x00)
                                            {
                                                time = time + 10;
                                                TimerEx.Sleep(10);
                                                if (time > 100)
                                                {
                                                    DebugString(string.Format("#### Get Feature Status Fail, Status=0x{0:X2}, Command Info: {1}", pkg.Data[IDX_HDR_STATUS], CommandInfo(pkg.Data[IDX_HDR_CLASS], cmdId)));
                                                    flag = false;
                                                    break;
                                                }
                                                else
                                                {
                                                    DebugString(string.Format("#### Get Feature Status Fail, Status=0x{0:X2}, Command Info: {1}, retry...", pkg.Data[IDX_HDR_STATUS], CommandInfo(pkg.Data[IDX_HDR_CLASS], cmdId)));
                                                }
                                            }
                                            //Status001: The Device is executing the command. 
                                            //Only when the Device is executing the command can this status be set to Host who reads the 0x01 status from Device. 
                                            else if ((pkg.Data[IDX_HDR_STATUS] & 0x0f) == 0x01)
                                            {
                                                time = time + 10;

                                                Thread.Sleep(10);
                                                // Busy polls have a fixed budget: past 300, which is
                                                // the 31st busy poll if nothing else added time.
                                                if (time > 300)
                                                {
                                                    DebugString(string.Format("^^^ Get Feature Status Fail, Status=0x{0:X2}, Command Info: {1}", pkg.Data[IDX_HDR_STATUS], CommandInfo(pkg.Data[IDX_HDR_CLASS], cmdId)));
                                                    flag = false;
                                                    break;
                                                }
                                            }
                                            // Status011: The command has failed. It may be failed because run out of memory, etc.
                                            // Status110: The command is blocked because of logic conflict, for example a Get command which needs to read from memory is blocked, if there is another program operation in progress. 
                                            else if ((pkg.Data[IDX_HDR_STATUS] & 0x0f) == 0x03 || (pkg.Data[IDX_HDR_STATUS] & 0x0f) == 0x06)
                                            {
                                                // Here status 3 or 6 is retried: 20 is added per
                                                // poll, and the attempt gives up when time passes
                                                // 60, on the 4th such poll.
                                                Thread.Sleep(20);
                                                time = time + 20;
                                                if (time > 60)
                                                {
                                                    DebugString(string.Format("XXX Get Feature Status Finally Fail!!!, Status=0x{0:X2}, Command Info: {1}", pkg.Data[IDX_HDR_STATUS], CommandInfo(pkg.Data[IDX_HDR_CLASS], cmdId)));
                                                    flag = false;
                                                    break;
                                                }
                                                else
                                                {
                                                    DebugString(string.Format("XXX Get Feature Status Fail, Status=0x{0:X2}, Command Info: {1}, Retry...", pkg.Data[IDX_HDR_STATUS], CommandInfo(pkg.Data[IDX_HDR_CLASS], cmdId)));
                                                }
                                            }
                                            //Status101: The command is not supported.
                                            else if ((pkg.Data[IDX_HDR_STATUS] & 0x0f) == 0x05)
                                            {
                                                DebugString(string.Format("*** Get Feature Status Fail, Status=0x{0:X2}, Command Info: {1}", pkg.Data[IDX_HDR_STATUS], CommandInfo(pkg.Data[IDX_HDR_CLASS], cmdId)));
                                                flag = false;
                                                break;
                                            }
                                            //Status010: The original data can be read until the isp Host has read the original data or a new command is received. 
                                            //The Host can send a new command while the Device is still transmitting the previous command response.
                                            //In this case, the Device will update the response data if the new command was already received, meanwhile the Host will always fetch the command response regardless of the delay of the Host. 
                                            //The Device must support this mode because the Host can send new commands, particularly setting commands, at any time. (obsoleted in ISP version 1)
                                            else if ((pkg.Data[IDX_HDR_STATUS] & 0x0f) == 0x02)
                                            {
                                                // Accepts the reply only if it echoes the saved
                                                // class and command ID. A stale reply is re-polled
                                                // until time passes 100.
                                                flag = pkg.Data[IDX_HDR_CLASS] == classId && pkg.Data[IDX_HDR_ID] == cmdId;
                                                if (flag == true)
                                                {
                                                    break;
                                                }
                                                else
                                                {
                                                    time += 10;
                                                    TimerEx.Sleep(10);
                                                    if (time > 100)
                                                    {
                                                        DebugString(string.Format("#### Get Feature Status Fail, Status=0x{0:X2}, Command Info: {1}", pkg.Data[IDX_HDR_STATUS], CommandInfo(pkg.Data[IDX_HDR_CLASS], cmdId)));
                                                        flag = false;
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        DebugString(string.Format("#### Get Feature Status Fail, Status=0x{0:X2}, Command Info: {1}, retry...", pkg.Data[IDX_HDR_STATUS], CommandInfo(pkg.Data[IDX_HDR_CLASS], cmdId)));
                                                    }
                                                }
                                            }
                                            //Status - Linong
                                            else
                                            {
                                                DebugString(string.Format("@@@ Get Feature Status Fail, Status={0}, Command Info: {1}", pkg.Data[IDX_HDR_STATUS], CommandInfo(pkg.Data[IDX_HDR_CLASS], cmdId)));
                                                time += 20;
                                                Thread.Sleep(20);
                                                if(time > 100)
                                                {
                                                    flag = false;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }

                                // Only a matching ready reply leaves flag true. A failed read, a
                                // spent budget or a not-supported status all give Fail.
                                pkg.Result = flag == true ? CommanPackage.CommandResult.OK : CommanPackage.CommandResult.Fail;
                            }
                            else
                            {
                                // A failed write marks the package Fail, and the return then ends
                                // the worker thread. Later packages are never sent.
                                pkg.Result = CommanPackage.CommandResult.Fail;
                                return;
                            }
                        }
                    }
                    TimerEx.Sleep(2);
                }
            });

            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// Only sets the flag. Workers finish the package in hand before they see it, and
        /// SetCommand callers stop waiting on their next check.
        /// </summary>
        public void Free()
        {
            this._exit = true;
        }

        /// <summary>
        /// Enqueues a request that expects a reply, then waits until the worker sets Result, Free
        /// is called or _timeout elapses. It returns true only for OK, and false at once without
        /// enqueuing when there is no handle.
        /// </summary>
        public bool SetCommand(ref byte[] data)
        {
            bool result = false;
            long time_start;
            TimerEx.GetCurrentTime(out time_start);

            if (_devHandle > 0)
            {
                // Wraps the caller's own array without copying it. The device reply read by
                // GetFeature therefore lands in data, which is how the caller receives the
                // response.
                CommanPackage pkg = new CommanPackage(data, CommanPackage.CommandResult.Incomplete, false);
                lock (_lockOut)
                {
                    _queueDataOut.Enqueue(pkg);
                }

                int time = 0;
                // Managed thread ID 1 is taken as the UI thread. That branch pumps
                // Application.DoEvents while waiting so the window keeps handling messages.
                if (Thread.CurrentThread.ManagedThreadId == 1)
                {
                    // Busy-waits with no sleep. If the timeout elapses first, the package remains
                    // queued or in progress, and the worker may still write into data after this
                    // method returns.
                    while (pkg.Result == CommanPackage.CommandResult.Incomplete && _exit == false && time < (long)_timeout)
                    {
                        TimerEx.GetTimeCost(time_start, out time);
                        Application.DoEvents();
                    }
                }
                else
                {
                    while (pkg.Result == CommanPackage.CommandResult.Incomplete && _exit == false && time < (long)_timeout)
                    {
                        TimerEx.GetTimeCost(time_start, out time);
                    }
                }
                // Still Incomplete after a timeout or Free counts as failure, the same as Fail.
                result = (pkg.Result == CommanPackage.CommandResult.OK) ? true : false;
            }

            return result;
        }

        /// <summary>
        /// Fire-and-forget send: no reply is read, and true means only that the package was queued,
        /// not that the write succeeded.
        /// </summary>
        public bool SetCommandOnly(byte[] data)
        {
            bool result = false;
            if (_devHandle > 0)
            {
                // Copies the input so the caller can reuse its buffer at once, while the worker
                // sends the bytes as they were at enqueue time.
                byte[] temp = new byte[data.Length];
                Buffer.BlockCopy(data, 0, temp, 0, data.Length);

                CommanPackage pkg = new CommanPackage(temp, CommanPackage.CommandResult.Incomplete, true);
                lock (_lockOut)
                {
                    _queueDataOut.Enqueue(pkg);
                }
                result = true;
            }

            return result;
        }

        /// <summary>
        /// True while at most six packages are waiting. Callers can check it before enqueuing more,
        /// for example with SetCommandOnly.
        /// </summary>
        public bool CheckCommandQueue()
        {
            return _queueDataOut.Count <= _limitCount;
        }

        /// <summary>
        /// Builds log text for the debug messages. Bit 7 of the command ID means Get and is cleared
        /// before the lookup. For example, class 0x03 with command 0x83 gives "Action=Get,
        /// Class=Lighting, Command=LED Brightness".
        /// </summary>
        private string CommandInfo(byte classId, byte cmd)
        {
            string class_info = "Unknow";
            string cmd_info = "Unknow";
            string action = "";

            if ((cmd & 0x80) == 0x80)
            {
                action = "Get";
                cmd ^= 0x80;
            }
            else if ((cmd & 0x80) == 0x00)
            {
                action = "Set";
            }

            // Any class not listed below, and any unlisted command within a class, keeps the
            // "Unknow" text.
            if (classId == 0x00)
            {
                class_info = "Device Information";
                // Commands 0x09..0x0F of this class are matched but deliberately left as "Unknow".
                switch (cmd)
                {
                    case 0x09:
                    case 0x0a:
                    case 0x0b:
                    case 0x0c:
                    case 0x0d:
                    case 0x0e:
                    case 0x0f: break;

                    case 0x00: cmd_info = "Firmware Version"; break;
                    case 0x01: cmd_info = "HW version"; break;
                    case 0x02: cmd_info = "Serial Number"; break;
                    case 0x03: cmd_info = "Device Mode"; break;
                    case 0x04: cmd_info = "Device Polling Period"; break;
                    case 0x05: cmd_info = "Device Edition"; break;
                    case 0x06: cmd_info = "Device MID Code"; break;
                    case 0x07: cmd_info = "Device Name"; break;
                    case 0x08: cmd_info = "Device Reset"; break;

                    case 0x10: cmd_info = "Dock Firmware Version"; break;
                    case 0x11: cmd_info = "Dock Serial Number"; break;
                    case 0x12: cmd_info = "Dock Edition"; break;
                    case 0x13: cmd_info = "Dock MID Code"; break;

                    case 0x20: cmd_info = "Device wireless connection Status"; break;
                    case 0x21: cmd_info = "Device Wireless RSSI"; break;
                    case 0x22: cmd_info = "Device RF Protocol Version"; break;
                    case 0x23: cmd_info = "Device Wireless Pairing Operation"; break;
                }
            }
            else if (0x01 == classId)
            {
                class_info = "Key";
                switch (cmd)
                {
                    case 0x00: cmd_info = "Key ID List"; break;
                    case 0x01: cmd_info = "Key Attribute"; break;
                    case 0x02: cmd_info = "Key Debounce Time"; break;
                    case 0x03: cmd_info = "Key Assignment"; break;
                    case 0x04: cmd_info = "Key Analog Actuation Point"; break;
                    case 0x05: cmd_info = "Key Fn Lock"; break;
                    case 0x06: cmd_info = "Win Lock and Mac Status"; break;

                    case 0x08: cmd_info = "Key Multi Assignment"; break;
                }
            }
            else if (0x02 == classId)
            {
                class_info = "Button";
                switch (cmd)
                {
                    case 0x00: cmd_info = "Button ID List"; break;
                    case 0x01: cmd_info = "Button Attribute"; break;
                    case 0x02: cmd_info = "Button Debounce Time"; break;
                    case 0x03: cmd_info = "Button Assignment"; break;
                }
            }
            else if (0x03 == classId)
            {
                class_info = "Lighting";
                switch (cmd)
                {
                    case 0x00: cmd_info = "LED ID List"; break;
                    case 0x01: cmd_info = "LED Attribute"; break;
                    case 0x02: cmd_info = "LED Effect"; break;
                    case 0x03: cmd_info = "LED Brightness"; break;
                    case 0x04: cmd_info = "LED Frame"; break;

                    case 0x05: cmd_info = "LED Calibration Data"; break;
                    case 0x06: cmd_info = "LED Charging Effect Control"; break;
                }
            }
            else if (0x04 == classId)
            {
                class_info = "Sensor";
                switch (cmd)
                {
                    case 0x00: cmd_info = "Sensor Attribute"; break;
                    case 0x01: cmd_info = "Sensor Status"; break;
                    case 0x02: cmd_info = "Sensor Lifted LED indicator Control"; break;
                    case 0x03: cmd_info = "DPI Configure"; break;
                    case 0x04: cmd_info = "DPI Active"; break;

                    case 0x05: cmd_info = "Sensor FN Mode"; break;
                    case 0x06: cmd_info = "Sensor Lifted Setting"; break;
                    case 0x07: cmd_info = "Sensor Manual Calibration"; break;
                    case 0x08: cmd_info = "Sensor Lifted Setting V2"; break;
                    case 0x09: cmd_info = "DPI Temporary"; break;
                }
            }
            else if (0x05 == classId)
            {
                class_info = "Profile";
                switch (cmd)
                {
                    case 0x00: cmd_info = "Profile ID List"; break;
                    case 0x01: cmd_info = "Profile Create"; break;
                    case 0x02: cmd_info = "Profile Delete"; break;
                    case 0x03: cmd_info = "Profile Active"; break;
                    case 0x04: cmd_info = "Profile Name"; break;
                    case 0x05: cmd_info = "Profile Reset"; break;
                }
            }
            else if (0x06 == classId)
            {
                class_info = "Macro";
                switch (cmd)
                {
                    case 0x00: cmd_info = "Macro Storage Information"; break;
                    case 0x01: cmd_info = "Macro ID List"; break;
                    case 0x02: cmd_info = "Macro Create"; break;
                    case 0x03: cmd_info = "Macro Delete"; break;
                    case 0x04: cmd_info = "Macro Name"; break;
                    case 0x05: cmd_info = "Macro Memory"; break;
                    case 0x06: cmd_info = "Macro Minimum Delay"; break;
                }
            }
            else if (0x07 == classId)
            {
                class_info = "Power Management";
                switch (cmd)
                {
                    case 0x00: cmd_info = "Battery Status"; break;
                    case 0x01: cmd_info = "Time to Dim"; break;
                    case 0x02: cmd_info = "Time to Sleep"; break;
                    case 0x03: cmd_info = "Battery Low Level Indicator Controle"; break;
                    case 0x04: cmd_info = "Battery Mode Max LED Brightness"; break;
                }
            }
            else if (0x08 == classId)
            {
                class_info = "Audio";
                switch (cmd)
                {
                    case 0x00: cmd_info = "Audio Attribute"; break;
                    case 0x01: cmd_info = "Speaker Volume"; break;
                    case 0x02: cmd_info = "Speaker Mute Status"; break;
                    case 0x03: cmd_info = "Speaker EQ"; break;
                    case 0x04: cmd_info = "Mic Volume"; break;
                    case 0x05: cmd_info = "Mic Mute State"; break;
                    case 0x06: cmd_info = "Mic EQ"; break;
                    case 0x07: cmd_info = "Mic Boost Gain"; break;
                    case 0x08: cmd_info = "Playback"; break;
                }
            }
            else if (0x09 == classId)
            {
                class_info = "DFU";
                switch (cmd)
                {
                    case 0x00: cmd_info = "DFU Attribute"; break;
                    case 0x01: cmd_info = "DFU Prepare"; break;
                    case 0x02: cmd_info = "DFU File"; break;
                    case 0x03: cmd_info = "DFU CRC"; break;
                    case 0x04: cmd_info = "DFU Exit"; break;
                    case 0x05: cmd_info = "DFU Entry"; break;
                }
            }
            else if (0x0A == classId)
            {
                class_info = "Test";
                switch (cmd)
                {
                    case 0x00: cmd_info = "USB VID PID"; break;
                    case 0x01: cmd_info = "USB iManufacturer String"; break;
                    case 0x02: cmd_info = "USB iProduct String"; break;
                    case 0x03: cmd_info = "USB Reset"; break;
                    case 0x04: cmd_info = "USB Report"; break;
                    case 0x10: cmd_info = "Keyboard"; break;
                    case 0x20: cmd_info = "Mouse"; break;
                    case 0x30: cmd_info = "Test Signal Generator"; break;
                    case 0x31: cmd_info = "RF test"; break;
                    case 0x40: cmd_info = "Factory Default Settings"; break;
                    case 0x41: cmd_info = "Production Timestamp"; break;
                }
            }

            else if (0x0D == classId)
            {
                class_info = "Magnetic Axis";
                switch (cmd)
                {
                    case 0x00: cmd_info = "Key Function"; break;
                    case 0x01: cmd_info = "Normal Trigger"; break;
                    case 0x02: cmd_info = "Single Trigger"; break;
                    case 0x03: cmd_info = "Rapid Trigger"; break;
                    case 0x04: cmd_info = "MT Function"; break;
                    case 0x05: cmd_info = "TGL Function"; break;
                    case 0x06: cmd_info = "DKS Function"; break;
                    case 0x07: cmd_info = "Global Key Trigger Height"; break;
                    case 0x08: cmd_info = "ADC Test"; break;
                    case 0x09: cmd_info = "Travel Test"; break;
                    case 0x0A: cmd_info = "Travel Calibration"; break;
                    case 0x0B: cmd_info = "ST Function"; break;
                    case 0x0C: cmd_info = "Dead Zone Adjustment"; break;
                    case 0x0D: cmd_info = "Mixed Axis"; break;
                    case 0x0E: cmd_info = "RT Adaptive"; break;
                }
            }

            // Always returns all three fields, so an unrecognized pair still yields a usable line.
            return string.Format("Action={0}, Class={1}, Command={2}",
                                action, class_info, cmd_info);
        }

        /// <summary>
        /// CRC4-ITU 使用多项式：
        /// x^4 + x + 1
        /// 典型参数如下：
        ///      初值：0x00
        ///      无数据反转
        ///      无结果异或
        ///      无结果反转
        ///      ITU 标准中输出结果高低位需要做一个交换，但是应用上通常都忽略这一步，本库也没有实现此步骤
        /// ITU谱系： ITU-T（国际电信联盟电信标准化组）是联合国旗下主管制定信息通信技术（ICT） 标准的组织，前身是国际电报电话咨询委员会（CCITT），2009年共开发了超过3,200项建议和其他文件。
        /// </summary>
        public static class Crc4Itu
        {
            /// <summary>
            /// The 4-bit register sits in the high nibble of a byte. That lets each data byte be
            /// XORed in whole, and 0x30 is x + 1 moved up beside the implicit x^4 term. Worked
            /// through: the byte 0x01 becomes 0x80 after seven plain shifts; the eighth gives
            /// (0x100 ^ 0x30) truncated to 0x30, so it returns 3.
            /// </summary>
            public static byte Calculate(byte[] data, int len)
            {
                byte crc4 = 0;
                for (int i = 0; i < len; i++)
                {
                    crc4 ^= data[i];
                    for (int j = 0; j < 8; j++)
                    {
                        // When the top bit is set, a 1 is shifted out of the x^4 position, so the
                        // low terms of the polynomial are XORed back in.
                        if ((crc4 & 0x80) != 0)
                        {
                            crc4 = (byte)((crc4 << 1) ^ 0x30);
                        }
                        else
                        {
                            crc4 = (byte)(crc4 << 1);
                        }
                    }
                }
                // Moves the high-nibble register down, so the result is 0..15 as in Crc4. Empty
                // input returns 0.
                return (byte)((crc4 >> 4) & 0x0F);
            }

            /// <summary>
            /// Treats null like empty data and returns 0 instead of throwing. Otherwise it covers
            /// the whole array.
            /// </summary>
            public static byte Calculate(byte[] data)
            {
                if (data == null)
                {
                    return 0;
                }
                return Calculate(data, data.Length);
            }
        }
    }
}
