/*
 * Drives a keyboard over a Windows HID handle using 65-byte reports. Each command is a Package
 * (head 0x5C, payload length, command, checksum, payload) that ComboReportData flattens into a
 * report and CmdProcess exchanges under a mutex: one overlapped write, then up to three overlapped
 * reads of the reply. Most feature methods (layout, keys, dB, DKS, multi-tap, toggle, macro, LED,
 * orders) build their request in the shared _package field through InitCmd and read a zero in the
 * reply's first payload byte as success. The mutex is taken only inside CmdProcess, Write and
 * Read, after that package has been built. A bootloader section unlocks with a signature derived
 * from the serial number, erases, writes the image in frames spread over several reports, compares
 * CRCs and boots the application. OpenDevice must succeed first so that Handle refers to an open
 * device.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using UsbLibrary;
using System.Windows.Media;
using System.Threading;
using System.IO.Ports;

namespace UsbHidDevice
{
    public class HyUsbHidDevice : UsbHidDeviceBase
    {
        /// <summary>
        /// Byte positions inside a 65-byte report. Index 0 holds the report ID, so the header takes
        /// indexes 1 to 4 and the payload starts at 5.
        /// </summary>
        public const byte IDX_HEAD = 1;
        public const byte IDX_LENGTH = 2;
        public const byte IDX_COMMAND = 3;
        public const byte IDX_CHECK_SUM = 4;
        public const byte IDX_DATA = 5;

        volatile byte[] _pkt;
        public UInt16 Vid;
        public UInt16 Pid;
        public UInt16 Ver;
        public Int32 Port;
        public String ProductName;
        public String Manufacturer;
        public String SerialNumber;
        public Int32 ReportId;
        public String ParentPath;

        public UInt16 Usage;
        public UInt16 UsagePage;
        public List<string> Paths;
        public List<string> phNames;

        /// <summary>
        /// Passed to CreateFile in OpenDevice. Because the handle is opened for overlapped I/O,
        /// every transfer goes through the overlapped WriteFileAsync and ReadFileAsync.
        /// </summary>
        private const uint FILE_FLAG_OVERLAPPED = 0x40000000;

        // report
        public readonly static uint REPORT_SIZE = 65;
        /// <summary>
        /// 61 bytes. The payload area of a report runs from index 5 to 64, which is 60 bytes, so
        /// copies taken out of a report move DATA_SIZE - 1 bytes.
        /// </summary>
        public readonly static uint DATA_SIZE =  (REPORT_SIZE - 4);

        public volatile byte[] SetReportData;
        public volatile byte[] GetReportData;

        /// <summary>
        /// Request under construction for the feature methods. InitCmd replaces it with a new
        /// object on every call, so no field carries over from an earlier command.
        /// </summary>
        private Package _package = new Package();
        /// <summary>
        /// Held by CmdProcess, Write and Read, so one write/read exchange on the handle finishes
        /// before the next one starts.
        /// </summary>
        private Mutex _mutex = new Mutex();
        /// <summary>
        /// KB2_PORT_SIZE (256) is the buffer size for a firmware-write frame, and KB2_HEAD_SIZE (4)
        /// is the header inside it.
        /// </summary>
        private int KB2_HEAD_SIZE = 4;
        private int KB2_PORT_SIZE = 256;

        /// <summary>
        /// 256 - 4 = 252. This is the payload bound of a firmware frame; WriteFirmware derives its
        /// block size from it and kb2M_bl_write2 sizes its Data with it.
        /// </summary>
        private int KB2_DATA_SIZE
        {
            get { return KB2_PORT_SIZE - KB2_HEAD_SIZE; }
        }

        #region Hid class
        /// <summary>
        /// One command or reply in memory. Len counts payload bytes only, and CheckSum must be set
        /// from GetCheckSum once Len and Data are final.
        /// </summary>
        public class Package
        {
            public byte Head;
            public byte Len;
            public byte Cmd;
            public byte CheckSum;
            public byte[] Data;

            public Package(byte head, byte len, byte cmd, byte checkSum, byte[] data)
            {
                Head = head;
                Len = len;
                Cmd = cmd;
                CheckSum = checkSum;
                Data = data;
            }

            /// <summary>
            /// Parses a full 65-byte report. With any other length every field keeps its default
            /// and Data stays null. The 60 payload bytes go into a 61-byte Data, so its last byte
            /// stays zero.
            /// </summary>
            public Package(byte[] data)
            {
                if (data.Length == REPORT_SIZE)
                {
                    Head = data[IDX_HEAD];
                    Len = data[IDX_LENGTH];
                    Cmd = data[IDX_COMMAND];
                    CheckSum = data[IDX_CHECK_SUM];

                    this.Data = new byte[DATA_SIZE];
                    Buffer.BlockCopy(data, IDX_DATA, this.Data, 0, (int)DATA_SIZE - 1);
                }
            }

            /// <summary>
            /// Data stays null until InitCmd, kb2M_init or a caller assigns it.
            /// </summary>
            public Package()
            {

            }

            /// <summary>
            /// Resets the head, the command, a zeroed 61-byte Data and Len 0, and leaves CheckSum
            /// untouched. kb2M_bl_sign builds on this before appending its fields.
            /// </summary>
            public void InitCmd(CommandIndex CmdIndex)
            {
                this.Head = 0x5C;
                this.Cmd = (byte)CmdIndex;
                this.Data = new byte[DATA_SIZE];
                this.Len = 0; // 0 length packet.
            }

            /// <summary>
            /// Builds a new 65-byte report with byte 0 at zero (bootloader callers overwrite it
            /// with their report ID), then the header, then the first Len bytes of Data. Data must
            /// hold at least Len bytes and Len must be 60 or less, otherwise Array.Copy throws. For
            /// example, SetMtFunction with Len 5 fills indexes 5 to 9 and leaves the rest zero.
            /// </summary>
            public byte[] ComboReportData()
            {
                byte[] bytes = new byte[REPORT_SIZE];

                bytes[0] = 0;
                bytes[IDX_HEAD] = this.Head;
                bytes[IDX_LENGTH] = this.Len;
                bytes[IDX_COMMAND] = this.Cmd;
                bytes[IDX_CHECK_SUM] = this.CheckSum;
                Array.Copy(this.Data, 0, bytes, IDX_DATA, this.Len);

                return bytes;
            }

            /// <summary>
            /// Works like the parsing constructor but fills the existing Data, which must already
            /// hold at least 60 bytes. With a report of the wrong length it returns false and
            /// changes nothing.
            /// </summary>
            public Boolean ConvertFromData(byte[] data)
            {
                Boolean ret = false;

                if (data.Length == REPORT_SIZE)
                {
                    ret = true;
                    this.Head = data[IDX_HEAD];
                    this.Len = data[IDX_LENGTH];
                    this.Cmd = data[IDX_COMMAND];
                    this.CheckSum = data[IDX_CHECK_SUM];
                    Buffer.BlockCopy(data, IDX_DATA, this.Data, 0, (int)DATA_SIZE - 1);
                }

                return ret;
            }
        }

        /// <summary>
        /// An 8-bit sum, wrapping mod 256, of 0x35, the head, the length, the command and only the
        /// last payload byte. That byte counts only when Len is 1 to 60. Worked example for
        /// SetOrder: 0x35+0x5C+3+0x00+0xFF = 0x193, so the checksum is 0x93. Because the order ID
        /// is not the last byte, every order request gets 0x93.
        /// </summary>
        public byte GetCheckSum(Package package)
        {
            byte cs;
            byte cntData = package.Len;
            cs = 0x35;

            cs += package.Head;
            cs += package.Len;
            cs += package.Cmd;

            if (cntData > 0 && cntData < DATA_SIZE && package.Data != null)
                cs += package.Data[cntData - 1];

            return cs;
        }

        /// <summary>
        /// The same sum for a raw frame whose head sits at index 0 (no report ID), as built in
        /// _write_code. The "last payload byte" here is the last element of the array, and it is
        /// added only when the array is shorter than 256 bytes.
        /// </summary>
        public byte GetCheckSum(byte[] data)
        {
            byte cs = 0x35;

            cs += data[0];
            cs += data[1];
            cs += data[2];

            int cntData = data.Length;
            if (cntData > 0 && cntData < KB2_PORT_SIZE)
                cs += data[cntData - 1];

            return cs;
        }

        // Init package with basic data
        void InitCmd(CommandIndex CmdIndex)
        {
            // Starts from a fresh Package with head 0x5C, a zeroed 61-byte Data and Len 0. Most
            // callers then swap Data for an array of the exact payload size and set Len to its
            // length. ComboReportData copies Len bytes, so the two must agree.
            this._package = new Package();
            this._package.Head = (byte)KB2_PACK_HEAD;
            this._package.Cmd = (byte)CmdIndex;
            this._package.Data = new byte[DATA_SIZE];
            this._package.Len = 0; // 0 length packet.
        }
        #endregion

        #region Command parameter of bMotions
        /// <summary>
        /// Carries one exchange: a private copy of the report and the wait time. It runs the write
        /// and/or read on the owning device's handle and leaves the reply in Report and the outcome
        /// in Result.
        /// </summary>
        private class CommandParameter
        {
            /// <summary>
            /// The Win32 ERROR_IO_PENDING code. WriteFile and ReadFile report it when an overlapped
            /// transfer has started but not yet finished.
            /// </summary>
            public const Int32 ERROR_IO_PENDING = 997;
            private Int32 _waitTime;
            private HyUsbHidDevice _hyDevice;
            public Byte[] Report;
            public Boolean Result;

            /// <summary>
            /// ReadFileAsync returns OK, Timeout or Error, and callers compare the result against
            /// OK.
            /// </summary>
            public enum ReadWriteResult
            {
                Error = -1,
                OK = 0,
                Timeout = 1,
                DataError = 2,
            }

            /// <summary>
            /// The IntPtr overloads take no overlapped structure; the ref NativeOverlapped
            /// overloads below are the ones WriteFileAsync and ReadFileAsync call.
            /// </summary>
            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern Boolean WriteFile(Int32 hFile,
                byte[] lpBuffer,
                UInt32 nNumberOfBytesToRead,
                ref UInt32 lpNumberOfBytesRead,
                IntPtr lpOverlapped);

            [DllImport("kernel32.dll", SetLastError = true)]
            internal static extern Boolean WriteFile(Int32 hFile,
                byte[] lpBuffer,
                UInt32 nNumberOfBytesToRead,
                ref UInt32 lpNumberOfBytesRead,
                [In] ref NativeOverlapped lpOverlapped);


            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern Boolean ReadFile(Int32 hFile,
                byte[] lpBuffer,
                UInt32 nNumberOfBytesToRead,
                ref UInt32 lpNumberOfBytesRead,
                IntPtr lpOverlapped);

            [DllImport("kernel32.dll", SetLastError = true)]
            internal static extern Boolean ReadFile(Int32 hFile,
                byte[] lpBuffer,
                UInt32 nNumberOfBytesToRead,
                ref UInt32 lpNumberOfBytesRead,
                [In] ref NativeOverlapped lpOverlapped);

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern Boolean GetOverlappedResult(Int32 hFile,
                ref NativeOverlapped lpOverlapped,
                ref UInt32 lpNumberOfBytesTransferred,
                Boolean bWait);

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern Int32 WaitForSingleObject(Int32 hHandle, Int32 dwMilliseconds);

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern Boolean CancelIo(Int32 hFile);


            /// <summary>
            /// Called with bManualReset and bInitialState false, so the event resets itself after
            /// one wait and starts unsignalled.
            /// </summary>
            [DllImport("kernel32.dll")]
            internal static extern IntPtr CreateEvent(
                IntPtr securityAttributes,
                Int32 bManualReset,
                Int32 bInitialState,
                String lpName);

            [DllImport("kernel32.dll")]
            public static extern uint GetLastError();

            /// <summary>
            /// Copies the first size bytes of report. It throws if report is shorter than size.
            /// Cmd_Process and Cmd_Write send REPORT_SIZE bytes from this copy, so size must be 65
            /// for them.
            /// </summary>
            public CommandParameter(HyUsbHidDevice device, Byte[] report, UInt32 size, Int32 waitTime)
            {
                _hyDevice = device;
                _waitTime = waitTime;
                Report = new Byte[size];
                Buffer.BlockCopy(report, 0, Report, 0, (Int32)size);
            }

            /// <summary>
            /// Starts an overlapped write. When the write is pending, GetOverlappedResult with
            /// bWait true blocks until it ends, so the method returns only after the data has left.
            /// The return value is true when the write succeeded.
            /// </summary>
            public static bool WriteFileAsync(Int32 hFile,byte[] lpBuffer, UInt32 nNumberOfBytesToWrite, ref UInt32 lpNumberOfBytesWrite)
            {
                NativeOverlapped overLapped = new NativeOverlapped();
                overLapped.OffsetLow = 0;
                overLapped.OffsetHigh = 0;

                overLapped.EventHandle = CreateEvent(IntPtr.Zero, Convert.ToInt32(false), Convert.ToInt32(false), String.Empty);
                // The buffer stays pinned while a pending write may still read it.
                GCHandle pinned = GCHandle.Alloc(lpBuffer, GCHandleType.Pinned);

                Boolean ret = WriteFile(hFile, lpBuffer, nNumberOfBytesToWrite, ref lpNumberOfBytesWrite, ref overLapped);
                // An immediate failure with any other error code returns false without waiting.
                if (!ret && GetLastError() == ERROR_IO_PENDING)
                {
                    ret = GetOverlappedResult(hFile, ref overLapped, ref lpNumberOfBytesWrite, true);
                }
                pinned.Free();
                return ret;
            }

            /// <summary>
            /// The read waits up to 200 ms, then checks the result without blocking. A read still
            /// pending is cancelled and reported as Timeout. Any other immediate failure is Error.
            /// </summary>
            public static ReadWriteResult ReadFileAsync(Int32 hFile, byte[] lpBuffer, UInt32 nNumberOfBytesToRead, ref UInt32 lpNumberOfBytesRead)
            {
                NativeOverlapped overLapped = new NativeOverlapped();
                overLapped.OffsetLow = 0;
                overLapped.OffsetHigh = 0;
                overLapped.EventHandle = CreateEvent(IntPtr.Zero, Convert.ToInt32(false), Convert.ToInt32(false), String.Empty);
                // The buffer stays pinned while a pending read may still write into it.
                GCHandle pinned = GCHandle.Alloc(lpBuffer, GCHandleType.Pinned);

                ReadWriteResult ret = ReadWriteResult.Error;
                if (ReadFile(hFile, lpBuffer, nNumberOfBytesToRead, ref lpNumberOfBytesRead, ref overLapped))
                {
                    ret = ReadWriteResult.OK;
                }
                else if (GetLastError() == ERROR_IO_PENDING)
                {
                    // The wait result is ignored; the non-blocking GetOverlappedResult below
                    // decides whether the read finished within the 200 ms.
                    WaitForSingleObject(overLapped.EventHandle.ToInt32(), 200);
                    if (GetOverlappedResult(hFile, ref overLapped, ref lpNumberOfBytesRead, false))
                    {
                        ret = ReadWriteResult.OK;
                    }
                    else
                    {
                        // The read is cancelled and its end awaited, so that it no longer uses the
                        // buffer and the overlapped structure, and a retry's read gets the reply.
                        CancelIo(hFile);
                        GetOverlappedResult(hFile, ref overLapped, ref lpNumberOfBytesRead, true);
                        ret = ReadWriteResult.Timeout;
                    }
                }
                pinned.Free();
                return ret;
            }

            /// <summary>
            /// Writes Report. If that succeeds and _waitTime is positive, it sleeps _waitTime + 10
            /// ms, then tries to read a reply. retryCount is 1, 2, 3 on successive passes and the
            /// loop continues only while it is 2 or less, so there are at most three reads. The
            /// first OK read overwrites Report with the 65-byte reply. A failed write skips every
            /// read.
            /// </summary>
            public void Cmd_Process()
            {
                Byte[] reportMotionCmd = new Byte[Report.Length];
                Buffer.BlockCopy(Report, 0, reportMotionCmd, 0, Report.Length);

                UInt32 numOfBytes;
                Int32 retryCount = 0;
                Buffer.BlockCopy(reportMotionCmd, 0, Report, 0, Report.Length);

                numOfBytes = 0;

                // Always sends REPORT_SIZE bytes whatever the length of Report, so Report must
                // hold 65.
                Result = WriteFileAsync(_hyDevice.Handle, Report, REPORT_SIZE, ref numOfBytes);
                if (Result)
                {
                    if (_waitTime > 0)
                    {
                        Thread.Sleep(_waitTime + 10);
                    }
                    do
                    {
                        retryCount++;
                        Byte[] reportResult = new Byte[REPORT_SIZE];
                        ReadWriteResult retRead = ReadFileAsync(_hyDevice.Handle, reportResult, REPORT_SIZE, ref numOfBytes);

                        Result = (retRead == ReadWriteResult.OK);
                        if (Result)
                        {
                            // On a failed read Report keeps the request bytes. CmdProcess still
                            // copies it back, so callers must check the result before trusting the
                            // buffer.
                            Buffer.BlockCopy(reportResult, 0, Report, 0, (Int32)REPORT_SIZE);
                        }
                    }
                    while (retryCount <= 2 && !Result);
                }
            }
            /// <summary>
            /// Writes once and never reads. _write_code uses this to push one report of a frame at
            /// a time.
            /// </summary>
            public void Cmd_Write()
            {
                Byte[] reportMotionCmd = new Byte[Report.Length];
                Buffer.BlockCopy(Report, 0, reportMotionCmd, 0, Report.Length);
                Buffer.BlockCopy(reportMotionCmd, 0, Report, 0, Report.Length);
                UInt32 numOfBytes = 0;
                Result = WriteFileAsync(_hyDevice.Handle, Report, REPORT_SIZE, ref numOfBytes);
            }
            /// <summary>
            /// Makes a single read attempt with no retries. On failure Report keeps the caller's
            /// bytes.
            /// </summary>
            public void Cmd_Read()
            {
                Byte[] reportMotionCmd = new Byte[REPORT_SIZE];
                UInt32 numOfBytes = 0;
                ReadWriteResult retRead = ReadFileAsync(_hyDevice.Handle, reportMotionCmd, REPORT_SIZE, ref numOfBytes);

                Result = (retRead == ReadWriteResult.OK);
                if (Result)
                {
                    Buffer.BlockCopy(reportMotionCmd, 0, Report, 0, (Int32)REPORT_SIZE);
                }
            }
        }
        #endregion

        #region Hid Command Interface
        /// <summary>
        /// Under the mutex it runs Cmd_Process and copies size bytes back into the caller's array.
        /// On success report holds the device reply; otherwise it holds the request again. A
        /// waitTime of 0 means no sleep before the first read.
        /// </summary>
        public bool CmdProcess(ref Byte[] report, UInt32 size, Int32 waitTime = 0)
        {
            _mutex.WaitOne();

            CommandParameter cmdParam = new CommandParameter(this, report, size, waitTime);

            cmdParam.Cmd_Process();

            Buffer.BlockCopy(cmdParam.Report, 0, report, 0, (Int32)size);

            _mutex.ReleaseMutex();
            return cmdParam.Result;
        }
        /// <summary>
        /// Report is not passed by ref, but its contents are still overwritten with the same bytes
        /// that were sent.
        /// </summary>
        public bool Write(Byte[] report, UInt32 size, Int32 waitTime = 0)
        {
            _mutex.WaitOne();
            CommandParameter cmdParam = new CommandParameter(this, report, size, waitTime);

            cmdParam.Cmd_Write();
            Buffer.BlockCopy(cmdParam.Report, 0, report, 0, (Int32)size);
            _mutex.ReleaseMutex();
            return cmdParam.Result;
        }

        /// <summary>
        /// Copies the current contents of report into the exchange first, so a failed read leaves
        /// report unchanged.
        /// </summary>
        public bool Read(ref Byte[] report, UInt32 size, Int32 waitTime = 0)
        {
            _mutex.WaitOne();
            CommandParameter cmdParam = new CommandParameter(this, report, size, waitTime);

            cmdParam.Cmd_Read();
            Buffer.BlockCopy(cmdParam.Report, 0, report, 0, (Int32)size);
            _mutex.ReleaseMutex();
            return cmdParam.Result;
        }
        #endregion

        #region Command interface path define

        //****************************************************************
        // INFORMATION parameter
        //****************************************************************
        private const Int32 INFO_ID_LAYOUT = 1; // layout size
        /// <summary>
        /// These INFO_ID values are byte offsets into the 60-byte block that GetDeviceInformation
        /// returns. AnalyzeInformationData uses INFO_ID_RUN_MODE and INFO_ID_FW_VER.
        /// </summary>
        private const Int32 INFO_ID_FW_SIZE = 5; // FW size
        private const Int32 INFO_ID_RUN_MODE = 7; // Running Mode, Bootloader or Application
        private const Int32 INFO_ID_SN = 9; // serial number
        private const Int32 INFO_ID_FW_VER = 26; // firmware version string
        private const Int32 INFO_ID_TIME = 43; // time stamp

        /// <summary>
        /// Sends CMD_SYNC with a two-byte payload of 0xFF 0xFF. On success it returns the 60 bytes
        /// after the reply header (REPORT_SIZE - IDX_DATA). The report is built by hand here, so
        /// CheckSum reads it in report layout. Worked example: 0x35+0x5C+2+0x01+0xFF = 0x193,
        /// giving 0x93.
        /// </summary>
        public Boolean GetDeviceInformation(out Byte[] data)
        {
            Int32 BufferSize = (Int32)(REPORT_SIZE - IDX_DATA);
            data = new byte[BufferSize];
            Byte[] ReportData = new byte[REPORT_SIZE];

            ReportData[IDX_HEAD] = (byte)KB2_PACK_HEAD;
            ReportData[IDX_LENGTH] = (byte)2;
            ReportData[IDX_COMMAND] = (byte)CommandIndex.CMD_SYNC;
            ReportData[IDX_DATA] = 0xFF;
            ReportData[IDX_DATA + 1] = 0xFF;
            ReportData[IDX_CHECK_SUM] = CheckSum(ReportData);

            bool ret = CmdProcess(ref ReportData, REPORT_SIZE, 0);
            if (ret)
                Buffer.BlockCopy(ReportData, IDX_DATA, data, 0, BufferSize);

            return ret;
        }

        /// <summary>
        /// Takes apart the GetDeviceInformation block. bootId is bytes 1 to 4 little-endian. mode
        /// is byte 7. The serial number length is byte 8, and the serial follows from byte 9. The
        /// firmware-version length is byte 25, and the text starts at byte 26. fwVer stays {0,0,0}
        /// unless the text matches one of the two shapes below. Convert.ToByte throws on a part
        /// that is not a number of 0 to 255.
        /// </summary>
        public void AnalyzeInformationData(byte[] data, out uint bootId, out byte[] fwVer, out byte[] sn, out byte mode)
        {
            bootId = (UInt32)(data[1] | (data[2] << 8) | (data[3] << 16) | (data[4] << 24)); // address of fw
            mode = data[INFO_ID_RUN_MODE];

            Int32 len;
            len = data[INFO_ID_RUN_MODE + 1]; // length of serial number
            sn = new byte[len];
            Buffer.BlockCopy(data, INFO_ID_RUN_MODE + 2, sn, 0, len);

            fwVer = new byte[3];
            len = data[INFO_ID_FW_VER - 1]; // length of fw version
            String[] strArray = Encoding.ASCII.GetString(data, INFO_ID_FW_VER, len).Split('\0');

            // Example: "V1.2.3\0" splits on '\0' into two pieces. The first piece split on 'V'
            // gives "" and "1.2.3", which splits on '.' into 1, 2 and 3.
            if (strArray.Length == 2 || (strArray.Length == 3))
            {
                strArray = strArray[0].Split('V');
                if (strArray.Length == 2)
                {
                    strArray = strArray[1].Split('.');
                    if (strArray.Length == 3)
                    {
                        fwVer[0] = Convert.ToByte(strArray[0]);
                        fwVer[1] = Convert.ToByte(strArray[1]);
                        fwVer[2] = Convert.ToByte(strArray[2]);
                    }
                }
            }
            else if (strArray.Length == 5)
            {
                // With five '\0' pieces, the first piece must contain exactly two 'V' characters.
                // The text after the second 'V' is then parsed the same way; for example,
                // "aVbV4.5.6" yields 4, 5 and 6.
                strArray = strArray[0].Split('V');
                if (strArray.Length == 3)
                {
                    strArray = strArray[2].Split('.');
                    if (strArray.Length == 3)
                    {
                        fwVer[0] = Convert.ToByte(strArray[0]);
                        fwVer[1] = Convert.ToByte(strArray[1]);
                        fwVer[2] = Convert.ToByte(strArray[2]);
                    }
                }
            }
        }

        public void GetFwVersionFromInformationData(byte[] data, out byte[] fwVer)
        {
            fwVer = new byte[3];
        }

        //****************************************************************
        // Layout function
        //****************************************************************
        public bool SetLayout(byte layout1, byte row1, byte[] data1, byte layout2, byte row2, byte[] data2)
        {
            // Payload of 48 bytes: 1 (write) at 0, then layout1 and row1 at 1 and 2 with 21 row
            // bytes at 3 to 23, then layout2 and row2 at 24 and 25 with 21 bytes at 26 to 46, then
            // 0xFF at 47. data1 and data2 must each hold at least 21 bytes. Success requires a
            // zero status byte in the reply.
            InitCmd(CommandIndex.CMD_LAYOUT);
            this._package.Data = new byte[48];
            this._package.Data[0] = 1; // Write
            this._package.Data[1] = layout1;
            this._package.Data[2] = row1;
            Array.Copy(data1, 0, this._package.Data, 3, 21);
            this._package.Data[24] = layout2;
            this._package.Data[25] = row2;
            Array.Copy(data2, 0, this._package.Data, 26, 21);
            this._package.Data[47] = (Byte)0xFF;
            this._package.Len = 48;

            this._package.CheckSum = GetCheckSum(this._package);
            byte[] buffer = this._package.ComboReportData();

            bool ret = CmdProcess(ref buffer, REPORT_SIZE, 0);

            if (ret)
                ret = (buffer[IDX_DATA] == 0);

            return ret;
        }

        /// <summary>
        /// Same request as SetLayout with 0 (read) in the first byte. The caller's current row
        /// bytes travel in the request as well.
        /// </summary>
        public bool GetLayout(byte layout1, byte row1, ref byte[] data1, byte layout2, byte row2, ref byte[] data2)
        {
            InitCmd(CommandIndex.CMD_LAYOUT);
            this._package.Data = new byte[48];
            this._package.Data[0] = 0; // Read
            this._package.Data[1] = layout1;
            this._package.Data[2] = row1;
            Array.Copy(data1, 0, this._package.Data, 3, 21);
            this._package.Data[24] = layout2;
            this._package.Data[25] = row2;
            Array.Copy(data2, 0, this._package.Data, 26, 21);
            this._package.Data[47] = (Byte)0xFF;
            this._package.Len = 48;

            this._package.CheckSum = GetCheckSum(this._package);
            byte[] buffer = this._package.ComboReportData();

            bool ret = CmdProcess(ref buffer, REPORT_SIZE, 0);
            if (ret)
                ret = (buffer[IDX_DATA] == 0);
            // The reply holds the rows where the request put them, as GetSingleKey reads its keys.
            if (ret)
            {
                Array.Copy(buffer, IDX_DATA + 3, data1, 0, 21);
                Array.Copy(buffer, IDX_DATA + 26, data2, 0, 21);
            }

            return ret;
        }

        //****************************************************************
        // key function
        //****************************************************************
        public bool GetSingleKey(byte[] keys, byte[] layouts, ref short[] newKeys)
        {
            // Payload of 4 bytes per key (key, layout, 0xFF, 0xFF) after a 0 (read) byte, closed
            // by 0xFF, for 4n+2 bytes in all. ComboReportData copies at most 60, so n can be no
            // more than 14 (4*14+2 = 58); 15 keys would need 62 bytes and Array.Copy throws.
            // layouts and newKeys need at least keys.Length entries.
            InitCmd(CommandIndex.CMD_KEY);
            this._package.Data = new byte[(keys.Length) * 4 + 2];
            this._package.Data[0] = 0;

            int offset = 1;
            for (int i = 0; i < keys.Length; i++)
            {
                this._package.Data[offset] = keys[i];
                this._package.Data[offset + 1] = layouts[i];
                this._package.Data[offset + 2] = 0xFF;
                this._package.Data[offset + 3] = 0xFF;
                offset += 4;
            }
            this._package.Data[offset] = 0xFF;
            this._package.Len = (Byte)(this._package.Data.Length);

            this._package.CheckSum = GetCheckSum(this._package);
            byte[] buffer = this._package.ComboReportData();

            bool ret = CmdProcess(ref buffer, REPORT_SIZE, 0);
            if (ret)
            {
                if (buffer[IDX_DATA] == 0)
                {
                    for (int i = 0; i < keys.Length; i++)
                    {
                        byte[] key = new byte[2];
                        // Each reply entry mirrors the request: the code sits in the entry's last
                        // two bytes, at IDX_DATA+1+4i+2 and +3. BitConverter reads them in machine
                        // byte order, the same order SetSingleKey writes them with GetBytes.
                        key[0] = buffer[IDX_DATA + 1 + 4 * i + 2];
                        key[1] = buffer[IDX_DATA + 1 + 4 * i + 3];
                        newKeys[i] = BitConverter.ToInt16(key, 0);
                    }
                }
                else
                    ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Same 4-byte-per-key layout as GetSingleKey with 1 (write) first and each new code in the
        /// entry's last two bytes, so the same limit of 14 keys applies.
        /// </summary>
        public bool SetSingleKey(byte[] keys, byte[] layouts, short[] newKeys1)
        {
            InitCmd(CommandIndex.CMD_KEY);
            this._package.Data = new byte[(keys.Length) * 4 + 2];
            this._package.Data[0] = 1;

            int offset = 1;
            for (int i = 0; i < keys.Length; i++)
            {
                this._package.Data[offset] = keys[i];
                this._package.Data[offset + 1] = layouts[i];

                Byte[] newKey1 = BitConverter.GetBytes(newKeys1[i]);
                this._package.Data[offset + 2] = newKey1[0];
                this._package.Data[offset + 3] = newKey1[1];
                offset += 4;
            }
            this._package.Data[offset] = 0xFF;

            this._package.Len = (Byte)(this._package.Data.Length);

            this._package.CheckSum = GetCheckSum(this._package);
            byte[] buffer = this._package.ComboReportData();

            bool ret = CmdProcess(ref buffer, REPORT_SIZE, 0);
            if (ret)
                ret = (buffer[IDX_DATA] == 0);

            return ret;
        }

        public bool SetDbFunction(Int16 ticks, byte dBi, byte dt_dB, byte dt_RdB, byte db1, byte db2, byte db3)
        {
            InitCmd(CommandIndex.CMD_dB);
            this._package.Data = new byte[10];
            this._package.Data[0] = 1;
            // ticks goes out little-endian; for example, 0x1234 becomes 0x34 at index 1 and 0x12
            // at index 2.
            this._package.Data[1] = (Byte)(ticks & 0xFF);
            this._package.Data[2] = (Byte)((ticks >> 8) & 0xFF);
            this._package.Data[3] = dBi;
            this._package.Data[4] = dt_dB;
            this._package.Data[5] = dt_RdB;
            this._package.Data[6] = db1;
            this._package.Data[7] = db2;
            this._package.Data[8] = db3;
            this._package.Data[9] = 0xFF;
            this._package.Len = (Byte)(this._package.Data.Length);

            this._package.CheckSum = GetCheckSum(this._package);
            byte[] buffer = this._package.ComboReportData();

            bool ret = CmdProcess(ref buffer, REPORT_SIZE, 0);
            if (ret)
                ret = (buffer[IDX_DATA] == 0);

            return ret;
        }

        /// <summary>
        /// Sends CMD_dB with 0 (read) and the caller's values. The reply fields sit at the same
        /// offsets SetDbFunction writes to, and they are copied back into the ref parameters only
        /// when the status byte is zero.
        /// </summary>
        public bool GetDbFunction(ref Int16 ticks, ref byte dBi, ref byte dt_dB, ref byte dt_RdB, ref byte db1, ref byte db2, ref byte db3)
        {
            InitCmd(CommandIndex.CMD_dB);
            this._package.Data = new byte[10];
            this._package.Data[0] = 0;
            this._package.Data[1] = (Byte)((ticks & 0xFF00));
            this._package.Data[2] = (Byte)(ticks & 0x00000);
            this._package.Data[3] = dBi;
            this._package.Data[4] = dt_dB;
            this._package.Data[5] = dt_RdB;
            this._package.Data[6] = db1;
            this._package.Data[7] = db2;
            this._package.Data[8] = db3;
            this._package.Data[9] = 0xFF;
            this._package.Len = (Byte)(this._package.Data.Length);

            this._package.CheckSum = GetCheckSum(this._package);
            byte[] buffer = this._package.ComboReportData();

            bool ret = CmdProcess(ref buffer, REPORT_SIZE, 0);
            if (ret)
            {
                if (buffer[IDX_DATA] == 0)
                {
                    // The two lines rebuild ticks from high byte then low byte: reply bytes 0x34
                    // at +1 and 0x12 at +2 give 0x1234.
                    ticks = (Int16)buffer[IDX_DATA + 2];
                    ticks = (Int16)((ticks << 8) + buffer[IDX_DATA + 1]);
                    dBi = buffer[IDX_DATA + 3];
                    dt_dB = buffer[IDX_DATA + 4];
                    dt_RdB = buffer[IDX_DATA + 5];
                    db1 = buffer[IDX_DATA + 6];
                    db2 = buffer[IDX_DATA + 7];
                    db3 = buffer[IDX_DATA + 8];
                }
                else
                    ret = false;
            }

            return ret;
        }

        public bool GetTdksFunction(byte key, out byte[] paramData)
        {
            // 13 bytes: the DKS of PageKeyBindingHyOHID (keys in two-byte slots, conditions,
            // travel), whose first 9 bytes the Hy pages use.
            paramData = new byte[13];
            // Requests with a 10-byte payload holding 0 (read) and the key, followed by zeros. On
            // a non-zero status paramData stays all zero and the method returns false.
            InitCmd(CommandIndex.CMD_TDKS);
            this._package.Data = new byte[10];
            this._package.Data[0] = 0;
            this._package.Data[1] = key;
            this._package.Len = (Byte)(this._package.Data.Length);

            this._package.CheckSum = GetCheckSum(this._package);
            byte[] buffer = this._package.ComboReportData();

            bool ret = CmdProcess(ref buffer, REPORT_SIZE, 0);
            if (ret)
            {
                if (buffer[IDX_DATA] == 0)
                    Buffer.BlockCopy(buffer, IDX_DATA + 2, paramData, 0, paramData.Length);
                else
                    ret = false;
            }

            return ret;
        }

        /// <summary>
        /// paramData needs at least 9 bytes; indexing throws on fewer. Len is paramData.Length + 2
        /// and must stay within 60. With 13 bytes, Len is 15 and the Array.Copy below moves bytes 9
        /// to 12 to positions 11 to 14; with 9 bytes it copies nothing.
        /// </summary>
        public bool SetTdksFunction(byte key, byte[] paramData)
        {
            InitCmd(CommandIndex.CMD_TDKS);
            this._package.Data = new byte[2 + paramData.Length];
            this._package.Data[0] = 1;
            this._package.Data[1] = key;
            this._package.Data[2] = paramData[0];
            this._package.Data[3] = paramData[1];
            this._package.Data[4] = paramData[2];
            this._package.Data[5] = paramData[3];
            this._package.Data[6] = paramData[4];
            this._package.Data[7] = paramData[5];
            this._package.Data[8] = paramData[6];
            this._package.Data[9] = paramData[7];
            this._package.Data[10] = paramData[8];
            // The rest of a longer DKS (the 13 bytes of PageKeyBindingHyOHID).
            Array.Copy(paramData, 9, this._package.Data, 11, paramData.Length - 9);

            this._package.Len = (Byte)(this._package.Data.Length);

            this._package.CheckSum = GetCheckSum(this._package);
            byte[] buffer = this._package.ComboReportData();

            bool ret = CmdProcess(ref buffer, REPORT_SIZE, 0);
            if (ret)
            {
                if (buffer[IDX_DATA] == 0)
                    ret = true;
                else
                    ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Payload: 0 (read), key, then one zero byte. The 3-byte answer is taken from the reply at
        /// IDX_DATA+2, just after the status and key bytes.
        /// </summary>
        public bool GetMtFunction(byte key, out byte[] paramData)
        {
            paramData = new byte[3];

            InitCmd(CommandIndex.CMD_MT);
            this._package.Data = new byte[3];
            this._package.Data[0] = 0;
            this._package.Data[1] = key;
            this._package.Len = (Byte)(this._package.Data.Length);

            this._package.CheckSum = GetCheckSum(this._package);
            byte[] buffer = this._package.ComboReportData();

            bool ret = CmdProcess(ref buffer, REPORT_SIZE, 0);
            if (ret)
            {
                if (buffer[IDX_DATA] == 0)
                {
                    ret = true;
                    Buffer.BlockCopy(buffer, IDX_DATA + 2, paramData, 0, paramData.Length);
                }
                else
                    ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Payload: 1 (write), key, then the first three bytes of paramData, which must hold at
        /// least three.
        /// </summary>
        public bool SetMtFunction(byte key, byte[] paramData)
        {
            InitCmd(CommandIndex.CMD_MT);
            this._package.Data = new byte[5];
            this._package.Data[0] = 1;
            this._package.Data[1] = key;
            this._package.Data[2] = paramData[0];
            this._package.Data[3] = paramData[1];
            this._package.Data[4] = paramData[2];
            this._package.Len = (Byte)(this._package.Data.Length);

            this._package.CheckSum = GetCheckSum(this._package);
            byte[] buffer = this._package.ComboReportData();

            bool ret = CmdProcess(ref buffer, REPORT_SIZE, 0);
            if (ret)
                ret = (buffer[IDX_DATA] == 0);

            return ret;
        }

        /// <summary>
        /// Same pattern as GetMtFunction with a 2-byte answer at IDX_DATA+2.
        /// </summary>
        public bool GetTglFunction(byte key, out byte[] paramData)
        {
            paramData = new byte[2];
            InitCmd(CommandIndex.CMD_TGL);
            this._package.Data = new byte[2];
            this._package.Data[0] = 0;
            this._package.Data[1] = key;
            this._package.Len = (Byte)(this._package.Data.Length);

            this._package.CheckSum = GetCheckSum(this._package);
            byte[] buffer = this._package.ComboReportData();

            bool ret = CmdProcess(ref buffer, REPORT_SIZE, 0);
            if (ret)
            {
                if (buffer[IDX_DATA] == 0)
                {
                    ret = true;
                    Buffer.BlockCopy(buffer, IDX_DATA + 2, paramData, 0, paramData.Length);
                }
                else
                    ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Payload: 1 (write), key, then paramData[0] and paramData[1].
        /// </summary>
        public bool SetTglFunction(byte key, byte[] paramData)
        {
            InitCmd(CommandIndex.CMD_TGL);
            this._package.Data = new byte[4];
            this._package.Data[0] = 1;
            this._package.Data[1] = key;
            this._package.Data[2] = paramData[0];
            this._package.Data[3] = paramData[1];
            this._package.Len = (Byte)(this._package.Data.Length);

            this._package.CheckSum = GetCheckSum(this._package);
            byte[] buffer = this._package.ComboReportData();

            bool ret = CmdProcess(ref buffer, REPORT_SIZE, 0);
            if (ret)
                ret = (buffer[IDX_DATA] == 0);

            return ret;
        }

        /// <summary>
        /// A single-key CMD_KEY write: 1, key and two bytes from paramData, with no layout byte and
        /// no terminator.
        /// </summary>
        public bool SetKeyFunction(byte key, byte[] paramData)
        {
            InitCmd(CommandIndex.CMD_KEY);
            this._package.Data = new byte[4];
            this._package.Data[0] = 1;
            this._package.Data[1] = key;
            this._package.Data[2] = paramData[0];
            this._package.Data[3] = paramData[1];
            this._package.Len = (Byte)(this._package.Data.Length);

            this._package.CheckSum = GetCheckSum(this._package);
            byte[] buffer = this._package.ComboReportData();

            bool ret = CmdProcess(ref buffer, REPORT_SIZE, 0);
            if (ret)
                ret = (buffer[IDX_DATA] == 0);

            return ret;
        }
        //******************************************************************
        // Macro function
        //******************************************************************
        const int KB2_MACRO_SIZE = 4;

        /// <summary>
        /// Payload: 1 (write), address little-endian, entry count, then every byte of macroData
        /// whatever the count. Len is macroData.Length + 4 and must stay within 60, so macroData
        /// can hold at most 56 bytes, which is 14 entries of KB2_MACRO_SIZE.
        /// </summary>
        public bool WriteMarco(Int16 address, byte len, byte[] macroData)
        {
            InitCmd(CommandIndex.CMD_MACRO);
            this._package.Data = new byte[macroData.Length + 4];
            this._package.Data[0] = 1; // write

            this._package.Data[1] = (Byte)(address & 0xFF);
            this._package.Data[2] = (Byte)((address >> 8) & 0xFF);

            // Clamps the count to 14. For example, a len of 20 is sent as 14.
            len = (len > 14) ? (byte)14 : len;
            this._package.Data[3] = len; // size
            Array.Copy(macroData, 0, this._package.Data, 4, macroData.Length);

            this._package.Len = (Byte)(this._package.Data.Length);

            this._package.CheckSum = GetCheckSum(this._package);
            byte[] buffer = this._package.ComboReportData();

            bool ret = CmdProcess(ref buffer, REPORT_SIZE, 0);
            if (ret)
                ret = (buffer[IDX_DATA] == 0);

            return ret;
        }

        /// <summary>
        /// Asks for len entries at address, clamped to 14 as in WriteMarco. The reply repeats
        /// address (+1, +2) and count (+3) and carries count * 4 bytes from +4. A reply count above
        /// 14 would run the copy past the 65-byte report and throw.
        /// </summary>
        public bool ReadMarco(Int16 address, byte len, ref byte[] macroData)
        {

            InitCmd(CommandIndex.CMD_MACRO);
            this._package.Data = new byte[4];
            this._package.Data[0] = 0; // read

            this._package.Data[1] = (Byte)(address & 0xFF);
            this._package.Data[2] = (Byte)((address >> 8) & 0xFF);

            len = (len > 14) ? (byte)14 : len;
            this._package.Data[3] = len; // size

            this._package.Len = (Byte)(this._package.Data.Length);

            this._package.CheckSum = GetCheckSum(this._package);
            byte[] buffer = this._package.ComboReportData();

            bool ret = CmdProcess(ref buffer, REPORT_SIZE, 0);
            if (ret)
            {
                if (buffer[IDX_DATA] == 0)
                {
                    // address and len are value parameters, so the values read back here only size
                    // and fill macroData; the caller does not see them.
                    address = buffer[IDX_DATA + 2];
                    address = (byte)((address << 8) + buffer[IDX_DATA + 1]);
                    len = buffer[IDX_DATA + 3];
                    macroData = new byte[len * KB2_MACRO_SIZE];
                    Array.Copy(buffer, IDX_DATA + 4, macroData, 0, len * KB2_MACRO_SIZE);
                }
                else
                    ret = false;
            }

            return ret;
        }

        //******************************************************************
        internal bool SetOrder(OrderIndex orderId)
        {
            // Three-byte payload: the order ID, then 0xFF 0xFF. The checksum is 0x93 for every
            // order, as worked out at GetCheckSum. Success requires a zero status byte.
            InitCmd(CommandIndex.CMD_ORDER);
            this._package.Data = new byte[3];
            this._package.Data[0] = (Byte)((int)orderId);
            this._package.Data[1] = 0xFF;
            this._package.Data[2] = 0xFF;
            this._package.Len = 3;

            this._package.CheckSum = GetCheckSum(this._package);
            byte[] buffer = this._package.ComboReportData();

            bool ret = CmdProcess(ref buffer, REPORT_SIZE, 0);
            if (ret)
                ret = (buffer[IDX_DATA] == 0);

            return ret;
        }


        /// <summary>
        /// Same request as SetOrder. On success the whole 65-byte reply is copied into getData,
        /// which must therefore hold at least REPORT_SIZE bytes. The callers read the answer at
        /// IDX_DATA+2.
        /// </summary>
        private bool QueueOrder(OrderIndex orderId, ref byte[] getData)
        {
            InitCmd(CommandIndex.CMD_ORDER);
            this._package.Data = new byte[3];
            this._package.Data[0] = (Byte)((int)orderId);
            this._package.Data[1] = 0xFF;
            this._package.Data[2] = 0xFF;
            this._package.Len = 3;

            this._package.CheckSum = GetCheckSum(this._package);
            byte[] buffer = this._package.ComboReportData();

            bool ret = CmdProcess(ref buffer, REPORT_SIZE, 0);
            if (ret)
            {
                if (buffer[IDX_DATA] == 0)
                {
                    ret = true;
                    Array.Copy(buffer, getData, buffer.Length);
                }
                else
                    ret = false;
            }

            return ret;
        }
        //*******************************************************************
        // Easy travel mode
        //*******************************************************************
        public bool GetTravelMode(ref byte[] data)
        {
            // data must already hold at least 65 bytes, because QueueOrder copies the whole reply
            // into it.
            return QueueOrder(OrderIndex.KB2_ORDER_QUERY_ADJ, ref data);
        }
        //*******************************************************************
        // Clear macro
        //*******************************************************************
        public bool EraseMacroBuffer()
        {
            return SetOrder(OrderIndex.ORDER_ERASE_MARCO);
        }
        //******************************************************************
        // Write Setting to memory
        //******************************************************************
        public bool SaveMemorryConfig()
        {
            return SetOrder(OrderIndex.ORDER_SAVE_USER);
        }

        /// <summary>
        /// Driver mode (DeviceBase.SetDeviceMode). No file names the order for it: ORDER_VIEW_OPEN,
        /// the keyboard showing its state to the driver, is chosen.
        /// </summary>
        public bool SetDriverMode()
        {
            return SetOrder(OrderIndex.ORDER_VIEW_OPEN);
        }

        //*******************************************************************
        // Write Serial number
        //*******************************************************************
        public bool SetSN(byte[] sn)
        {
            return false; //Application mode is not allow to change SN
        }

        //*******************************************************************
        // Set/Get key assign & Misc
        //*******************************************************************
        public bool GetKeyAssign(byte profile_id, byte layout, byte key, ref short keyCode)
        {
            // Payload: 0 (read), key, layout and two zero bytes. keyCode is read little-endian
            // from reply bytes +3 and +4 whenever the exchange succeeded, even when a non-zero
            // status makes the method return false. For example, 0x04 0x00 gives 4.
            InitCmd(CommandIndex.CMD_KEY);
            this._package.Data = new byte[5];
            this._package.Data[0] = 0;
            this._package.Data[1] = key;
            this._package.Data[2] = layout;
            this._package.Len = (Byte)(this._package.Data.Length);

            this._package.CheckSum = GetCheckSum(this._package);
            byte[] buffer = this._package.ComboReportData();

            bool ret = CmdProcess(ref buffer, REPORT_SIZE, 0);
            if (ret)
            {
                ret = (buffer[IDX_DATA] == 0); //check result
                keyCode = (Int16)(buffer[IDX_DATA + 3] | ((buffer[IDX_DATA + 4] << 8)));
            }

            return ret;
        }

        /// <summary>
        /// Reads up to 14 keys in one request. Each 4-byte entry is key, layout and two zeros, and
        /// no 0xFF terminator is written, so the last payload byte is zero. Codes land in codeList
        /// starting at offset, with the same +3/+4 little-endian reading as GetKeyAssign.
        /// </summary>
        bool GetKeysAssignUnit(byte profile_id, byte layout, byte[] keys, ref short[] codeList, int offset)
        {
            InitCmd(CommandIndex.CMD_KEY);
            this._package.Data = new byte[(keys.Length) * 4 + 2];
            this._package.Data[0] = 0;

            for (int i = 0; i < keys.Length; i++)
            {
                this._package.Data[i * 4 + 1] = keys[i];
                this._package.Data[i * 4 + 2] = layout;
            }

            this._package.Len = (Byte)(this._package.Data.Length);

            this._package.CheckSum = GetCheckSum(this._package);
            byte[] buffer = this._package.ComboReportData();

            bool ret = CmdProcess(ref buffer, REPORT_SIZE, 0);
            if (ret)
            {
                ret = (buffer[IDX_DATA] == 0); //check result
                for (int i = 0; i < keys.Length; i++)
                {
                    codeList[offset + i] = (Int16)(buffer[IDX_DATA + 3 + i * 4] | ((buffer[IDX_DATA + 4 + i * 4] << 8)));
                }
            }

            return ret;
        }

        /// <summary>
        /// Splits keys into requests of at most 14 so each payload fits (4*14+2 = 58 of 60 bytes).
        /// For example, 30 keys go as 14, 14 and 2, stopping at the first failure. An empty array
        /// sends nothing and returns false.
        /// </summary>
        public bool GetKeysAssign(byte profileId, byte layout, byte[] keys, out short[] codeList)
        {
            bool ret = false;

            int len = keys.Length;
            codeList = new short[len];
            byte[] _keys;

            int offset = 0;
            int cnt = 0;

            while (offset < len)
            {
                cnt = (len - offset) >= 14 ? 14 : (len - offset);
                _keys = new byte[cnt];
                Buffer.BlockCopy(keys, offset, _keys, 0, cnt);
                ret = GetKeysAssignUnit(profileId, layout, _keys, ref codeList, offset);
                if (!ret)
                    break;

                offset += cnt;
            }

            return ret;
        }

        /// <summary>
        /// Payload: 1 (write), key, layout, then keyCode little-endian. For example, 0x0104 gives
        /// 0x04 then 0x01. No terminator is written.
        /// </summary>
        public bool SetKeyAssign(byte profile_id, byte key, byte layout, Int16 keyCode)
        {
            InitCmd(CommandIndex.CMD_KEY);
            this._package.Data = new byte[5];
            this._package.Data[0] = 1;
            this._package.Data[1] = key;
            this._package.Data[2] = layout;
            this._package.Data[3] = (Byte)(keyCode & 0xFF);
            this._package.Data[4] = (Byte)((keyCode >> 8) & 0xFF);
            this._package.Len = (Byte)(this._package.Data.Length);

            this._package.CheckSum = GetCheckSum(this._package);
            byte[] buffer = this._package.ComboReportData();

            bool ret = CmdProcess(ref buffer, REPORT_SIZE, 0);
            if (ret)
                ret = (buffer[IDX_DATA] == 0);

            return ret;
        }

        /// <summary>
        /// Copies all of paramData after 1 and key, so paramData can be at most 58 bytes for the
        /// request to fit.
        /// </summary>
        public bool SetKeyAssign(byte profile_id, byte key, byte[] paramData)
        {
            InitCmd(CommandIndex.CMD_KEY);
            this._package.Data = new byte[2 + paramData.Length];
            this._package.Data[0] = 1;
            this._package.Data[1] = key;

            for (int i = 0; i < paramData.Length; i++)
                this._package.Data[2 + i] = paramData[i];

            this._package.Len = (Byte)(this._package.Data.Length);

            this._package.CheckSum = GetCheckSum(this._package);
            byte[] buffer = this._package.ComboReportData();

            bool ret = CmdProcess(ref buffer, REPORT_SIZE, 0);
            if (ret)
                ret = (buffer[IDX_DATA] == 0);

            return ret;
        }

        public bool SetButtonAssign(byte profile_id, byte button_id, byte fn, byte func_id,
            byte[] buf, int buf_size)
        {
            return false;
        }

        //******************************************************************
        // LED functions without bMotion driver
        //******************************************************************
        public bool GetLedEffect(byte profileId, byte ledId, ref byte efxId,
            ref byte control, ref byte brightness, ref byte speed, ref byte sleepTime,
            ref byte[] backColor, ref byte[] colors)
        {

            // Sends CMD_PRGB with 0 (read) and 0xFF. Only the exchange result is checked, not the
            // status byte. The reply layout is: back color at report bytes 6 to 9, eight 4-byte
            // plane colors at 10 to 41, then control, brightness, effect, speed and sleep time at
            // 42 to 46. backColor needs 4 bytes and colors needs 32.
            InitCmd(CommandIndex.CMD_PRGB);
            this._package.Len = 2;
            this._package.Data = new byte[2];
            this._package.Data[0] = 0;
            this._package.Data[1] = 0xFF;

            this._package.CheckSum = GetCheckSum(this._package);
            byte[] buffer = this._package.ComboReportData();

            bool ret = CmdProcess(ref buffer, REPORT_SIZE, 0);
            if (ret)
            {
                // Back color
                int Idx = IDX_DATA + 1;
                backColor[0] = buffer[Idx];
                backColor[1] = buffer[Idx + 1];
                backColor[2] = buffer[Idx + 2];
                backColor[3] = buffer[Idx + 3];
                Idx += 4;

                // Plane colors
                for (int i = 0; i < 8; i++)
                {
                    colors[i * 4] = buffer[Idx];
                    colors[i * 4 + 1] = buffer[Idx + 1];
                    colors[i * 4 + 2] = buffer[Idx + 2];
                    colors[i * 4 + 3] = buffer[Idx + 3];
                    Idx += 4;
                }

                control = buffer[Idx++];
                brightness = buffer[Idx++];
                efxId = buffer[Idx++];
                speed = buffer[Idx++];
                sleepTime = buffer[Idx++];
            }

            return ret;
        }

        /// <summary>
        /// Unlike most setters this keeps InitCmd's 61-byte Data. It fills 1 (write), the back
        /// color at 1 to 4, plane colors at 5 to 36, the five settings at 37 to 41 and 0xFF at 42
        /// and 43, so Len becomes 44. It returns the exchange result without checking the status
        /// byte.
        /// </summary>
        public bool SetLedEffect(byte profileId, byte ledId, byte efxId,
            byte control, byte brightness, byte speed, byte sleepTime,
            byte[] backColor, byte[] colors)
        {
            InitCmd(CommandIndex.CMD_PRGB);
            this._package.Data[0] = 1;
            this._package.Data[1] = backColor[0];
            this._package.Data[2] = backColor[1];
            this._package.Data[3] = backColor[2];
            this._package.Data[4] = backColor[3];
            int Idx = 5;
            for (int i = 0; i < 8; i++)
            {
                this._package.Data[Idx] = colors[i * 4];
                this._package.Data[Idx + 1] = colors[i * 4 + 1];
                this._package.Data[Idx + 2] = colors[i * 4 + 2];
                this._package.Data[Idx + 3] = colors[i * 4 + 3];
                Idx += 4;
            }
            this._package.Data[Idx++] = control;
            this._package.Data[Idx++] = brightness;
            this._package.Data[Idx++] = efxId;
            this._package.Data[Idx++] = speed;
            this._package.Data[Idx++] = sleepTime;
            this._package.Data[Idx++] = 0xFF;
            this._package.Data[Idx++] = 0xFF;
            this._package.Len = (Byte)(Idx);

            this._package.CheckSum = GetCheckSum(this._package);
            byte[] buffer = this._package.ComboReportData();

            return CmdProcess(ref buffer, REPORT_SIZE, 0);
        }

        //******************************************************************
        // LED functions with bMotion driver
        //******************************************************************
        public bool SetKeyColor(byte profileId, byte ledId, byte[] key, Color[] color)
        {
            // One 4-byte entry per key (key, R, G, B) after 1 (write), closed by 0xFF. As in
            // GetSingleKey, at most 14 keys fit, and color needs at least key.Length entries.
            InitCmd(CommandIndex.CMD_KRGB);
            this._package.Data = new byte[(key.Length * 4) + 2];
            this._package.Data[0] = 1; // write
            for (int i = 0; i < key.Length; i++)
            {
                this._package.Data[i * 4 + 1] = key[i];
                this._package.Data[i * 4 + 2] = color[i].R;
                this._package.Data[i * 4 + 3] = color[i].G;
                this._package.Data[i * 4 + 4] = color[i].B;
            }
            this._package.Data[key.Length * 4 + 1] = 0xFF;
            this._package.Len = (byte)(this._package.Data.Length);

            this._package.CheckSum = GetCheckSum(this._package);
            byte[] buffer = this._package.ComboReportData();

            bool ret = CmdProcess(ref buffer, REPORT_SIZE, 0);
            if (ret)
                ret = (buffer[IDX_DATA] == 0);

            return ret;
        }

        /// <summary>
        /// Same layout as SetKeyColor with one color repeated for every key.
        /// </summary>
        public bool SetKeyOneColor(byte profileId, byte ledId, byte[] key, Color color)
        {
            InitCmd(CommandIndex.CMD_KRGB);
            this._package.Data = new byte[(key.Length * 4) +2];
            this._package.Data[0] = 1; // write
            for (int i = 0; i < key.Length; i++)
            {
                this._package.Data[i * 4 + 1] = key[i];
                this._package.Data[i * 4 + 2] = color.R;
                this._package.Data[i * 4 + 3] = color.G;
                this._package.Data[i * 4 + 4] = color.B;
            }
            this._package.Data[key.Length * 4 + 1] = 0xFF;
            this._package.Len = (byte)(this._package.Data.Length);

            this._package.CheckSum = GetCheckSum(this._package);
            byte[] buffer = this._package.ComboReportData();

            bool ret = CmdProcess(ref buffer, REPORT_SIZE, 0);
            if (ret)
                ret = (buffer[IDX_DATA] == 0);

            return ret;
        }

        /// <summary>
        /// Cuts key into chunks of at most 14 so each SetKeyOneColor payload fits. For example, 20
        /// keys go as 14 then 6. It stops at the first failure, and an empty array returns false.
        /// </summary>
        public bool SetAllKeysOneColor(byte profileId, byte ledId, byte[] key, Color color)
        {
            bool ret = false;

            int len = key.Length;
            byte[] _key;

            int offset = 0;
            int cnt = 0;

            while (offset < len)
            {
                cnt = (len - offset) >= 14 ? 14 : (len - offset);
                _key = new byte[cnt];
                Buffer.BlockCopy(key, offset, _key, 0, cnt);
                ret = SetKeyOneColor(profileId, ledId, _key, color);
                if (!ret)
                    break;

                offset += cnt;
            }

            return ret;
        }

        /// <summary>
        /// The request carries the caller's current colors in the same layout as SetKeyColor. Color
        /// is a struct, so assigning color[i].R changes the array element in place, and key and
        /// color are both refilled from the reply entries.
        /// </summary>
        public bool GetKeyRgb(ref byte[] key, ref Color[] color)
        {
            InitCmd(CommandIndex.CMD_KRGB);
            this._package.Data = new byte[(key.Length * 4) + 2];
            this._package.Data[0] = 0; // read
            for (int i = 0; i < key.Length; i++)
            {
                this._package.Data[i * 4 + 1] = key[i];
                this._package.Data[i * 4 + 2] = color[i].R;
                this._package.Data[i * 4 + 3] = color[i].G;
                this._package.Data[i * 4 + 4] = color[i].B;
            }
            this._package.Data[key.Length * 4 + 1] = 0xFF;
            this._package.Len = (byte)(this._package.Data.Length);

            this._package.CheckSum = GetCheckSum(this._package);
            byte[] buffer = this._package.ComboReportData();

            bool ret = CmdProcess(ref buffer, REPORT_SIZE, 0);
            if (ret)
            {
                if (buffer[IDX_DATA] == 0)
                {
                    int Idx = 6; // cmd result, key count, key code
                    for (int i = 0; i < key.Length; i++)
                    {
                        key[i] = buffer[i * 4 + Idx];
                        color[i].R = buffer[i * 4 + Idx + 1];
                        color[i].G = buffer[i * 4 + Idx + 2];
                        color[i].B = buffer[i * 4 + Idx + 3];
                    }
                }
                else
                    ret = false;
            }
            return ret;
        }


        //******************************************************************
        // Profile
        //******************************************************************
        public uint GetProfileIdList(ref byte[] buf, int size)
        {
            // Reports one profile with ID 1 whatever the device holds; size is not checked, so buf
            // needs at least one byte.
            buf[0] = 1;
            return 1; // count
        }

        /// <summary>
        /// Reports profile 1 without asking the device.
        /// </summary>
        public override bool GetProfileActive(ref byte profileId)
        {
            profileId = 1;
            return true;
        }

        // The command table has no command that selects a profile (README), so nothing is sent.
        public override bool SetProfileActive(byte profileId)
        {
            return true;
        }

        public override bool SetProfileReset(byte profileId)
        {
            // Sends the factory order whatever profileId is given.
            return SetOrder(OrderIndex.KB2_ORDER_FACTORY);
        }

        public bool GetWinMacStatus(ref byte status)
        {
            byte[] getData = new byte[REPORT_SIZE];
            // The status byte is read at IDX_DATA+2 of the full reply that QueueOrder copied.
            bool ret = QueueOrder(OrderIndex.KB2_ORDER_QUERY_MAC, ref getData);
            if (ret)
                status = getData[IDX_DATA + 2];
            return ret;
        }
        public bool GetWinLockStatus(ref byte status)
        {
            byte[] getData = new byte[REPORT_SIZE];
            bool ret = QueueOrder(OrderIndex.KB2_ORDER_QUERY_LWIN, ref getData);
            if (ret)
                status = getData[IDX_DATA + 2];

            return ret;
        }

        #endregion

        /// <summary>
        /// Handle -1 marks that no device is open, which CloseDeviceHandle checks. ReportSize 65 is
        /// what Reads passes to OpenDevice when it reopens the device.
        /// </summary>
        public HyUsbHidDevice()
    {
        this.Handle = -1;
        this.Manufacturer = "";
        this.ProductName = "";
        this.ReportSize = (UInt16)REPORT_SIZE;
        this.FilePath = "";

        this._pkt = new Byte[REPORT_SIZE];
        this.SetReportData = new byte[REPORT_SIZE];
        this.GetReportData = new byte[REPORT_SIZE];
    }

    public HyUsbHidDevice(HyUsbHidDevice hidDevice)
    {
        // Both objects end up holding the same native handle, so CloseDeviceHandle on either one
        // closes it for both. hidDevice.Paths and phNames must be non-null, because the List
        // constructor throws on null.
        this.Handle = hidDevice.Handle;
        this.Vid = hidDevice.Vid;
        this.Pid = hidDevice.Pid;
        this.Manufacturer = hidDevice.Manufacturer;
        this.ProductName = hidDevice.ProductName;
        this.Usage = hidDevice.Usage;
        this.UsagePage = hidDevice.UsagePage;
        this.Paths = new List<string>(hidDevice.Paths);
        this.phNames = new List<string>(hidDevice.phNames);
        this.ParentPath = hidDevice.ParentPath;
        this.ReportSize = (UInt16)REPORT_SIZE;
        this.FilePath = hidDevice.FilePath;
        this._pkt = new Byte[REPORT_SIZE];
        Buffer.BlockCopy(hidDevice._pkt, 0, this._pkt, 0, (Int32)REPORT_SIZE);
        this.SetReportData = new byte[REPORT_SIZE];
        this.GetReportData = new byte[REPORT_SIZE];
    }

    /// <summary>
    /// Gives the same sum as GetCheckSum(Package) but reads the fields from a report in which the
    /// head is at index 1. The last payload byte sits at IDX_DATA + length - 1 and counts for
    /// lengths 1 to 60, the same range GetCheckSum accepts.
    /// </summary>
    public byte CheckSum(byte[] data)
    {
        byte cs;
        byte cntData = data[IDX_LENGTH];
        cs = 0x35;

        cs += data[IDX_HEAD];
        cs += cntData;
        cs += data[IDX_COMMAND];

        if (cntData > 0 && cntData <= (REPORT_SIZE - IDX_DATA))
            cs += data[IDX_DATA + cntData - 1];

        return cs;
    }

    public bool OpenDevice(string devicePath, ushort nReportByteLength)
    {
        bool ret = false;
        // Opens the path for read and write (0xC0000000), shared for read and write (3), as an
        // existing device (3), in overlapped mode.
        IntPtr handle = Win32Usb.CreateFile(devicePath, 0xC0000000, 3, IntPtr.Zero, 3, (int)FILE_FLAG_OVERLAPPED, IntPtr.Zero);
        if (handle == IntPtr.Zero || handle == Win32Usb.INVILD_HANLE_VALUE)
            return false;

        IntPtr preparsedData;
        Win32Usb.HidCaps caps;
        // The device is kept only if its input report length equals nReportByteLength, 65 for the
        // callers here. Otherwise the handle is closed again and the method returns false.
        if (Win32Usb.HidD_GetPreparsedData(handle, out preparsedData)
            && Win32Usb.HidP_GetCaps(preparsedData, out caps) == Win32Usb.GetHidCode(0, 0)
            && nReportByteLength == caps.InputReportByteLength)
        {
            ret = true;
        }

        if (preparsedData != IntPtr.Zero)
            Win32Usb.HidD_FreePreparsedData(ref preparsedData);

        if (!ret)
        {
            Win32Usb.CloseHandle(handle);
        }
        else
        {
            this.Handle = (int)handle.ToInt64();
            // FilePath takes ParentPath, not devicePath, so a later reopen in Reads opens
            // ParentPath.
            this.FilePath = this.ParentPath;
        }

        return ret;
    }

    public enum LayoutIndex
    {
        LAYOUT_FN0 = 0,
        LAYOUT_FN1 = 1,
        LAYOUT_FN2 = 2,
        LAYOUT_FN3 = 3,
        LAYOUT_DB0 = 4,
        LAYOUT_DB1 = 5,
        LAYOUT_DB2 = 6,
        LAYOUT_DB3 = 7,
        LAYOUT_MODE = 8,
        LAYOUT_DKS1 = 9,
        LAYOUT_DKS2 = 10,
        LAYOUT_DKS3 = 11,
        LAYOUT_DKS4 = 12,
        LAYOUT_TRPS1 = 13,
        LAYOUT_TRPS2 = 14,
        LAYOUT_TRPS3 = 15,
        LAYOUT_TRPS4 = 16,
        LAYOUT_MACROA = 17,
        LAYOUT_MACROL = 18,
        LAYOUT_TIME = 19,
        LAYOUT_MAX = 20
    };

    public enum LayoutMode
    {
        LAYOUT_K104 = 0,
        LAYOUT_K84 = 1,
        LAYOUT_K87 = 2,
        LAYOUT_K99 = 3,
        LAYOUT_K81A = 4,
        LAYOUT_K81B = 5,
        LAYOUT_K68 = 6
    };

    /// <summary>
    /// Each value goes out as the first payload byte of a CMD_ORDER request through SetOrder or
    /// QueueOrder.
    /// </summary>
    internal enum OrderIndex
    {
        ORDER_SAVE_USER = 2,
        ORDER_RELOAD = 3,
        ORDER_CLEAR_CALIBRATE = 4,
        ORDER_DKS_OPEN = 5,
        ORDER_DKS_CLOSE = 6,
        ORDER_UNDIR = 7,
        ORDER_REMAP_OPEN = 8,
        ORDER_REMAP_CLOSE = 9,
        ORDER_RELATIVE_TRIGGER_OPEN = 10,
        ORDER_RELATIVE_TRIGGER_CLOSE = 11,
        ORDER_CALIBRATE_OPEN = 12,
        ORDER_CALIBRATE_CLOSE = 13,
        ORDER_VIEW_OPEN = 14,
        ORDER_VIEW_CLOSE = 15,
        ORDER_ERASE_MARCO = 16,
        KB2_ORDER_FACTORY = 17,

        KB2_ORDER_QUERY_LWIN = 32,
        KB2_ORDER_QUERY_WIN = 33,
        KB2_ORDER_QUERY_MAC = 34,
        KB2_ORDER_QUERY_BASE = 35,
        KB2_ORDER_QUERY_ADJ = 36,

        KB2_ORDER_SWITCH_WIN = 48,
        KB2_ORDER_SWITCH_MAC = 49,
        KB2_ORDER_SWITCH_BASE = 50,
        KB2_ORDER_SWITCH_ADJ = 51
    };

    enum ControlFlag
    {
        BITMAP_NONE = 0x00,
        BITMAP_RGB_ON = 0x01,
        BITMAP_REVERSE = 0x02,
        BITMAP_MAP_ON = 0x04,
        BITMAP_QUICK = 0x10
    };

    enum ControlFunction
    {
        GET_RGB_ON = 0x00,
        GET_REVERSE = 0x01,
        GET_MAP_ON = 0x02,
        GET_QUICK = 0x03,
        SET_RGB_ON = 0x04,
        SET_REVERSE = 0x05,
        SET_MAP_ON = 0x06,
        SET_QUICK = 0x07,
        CLR_RGB_ON = 0x08,
        CLR_REVERSE = 0x09,
        CLR_MAP_ON = 0x0A,
        CLR_QUICK = 0x0B
    }

    public enum KEYBOARD_TYPE
    {
        TYPE_MACHINE = 0x00,
        TYPE_OPTICAL = 0x01,
        TYPE_MAGNETIC = 0x02,
    };
    /// <summary>
    /// Each value goes into the command byte (IDX_COMMAND) of a request.
    /// </summary>
    public enum CommandIndex : byte
    {
        CMD_FAIL = 0xFF, // response fail

        CMD_ORDER = 0x00, // send order command 
        CMD_SYNC = 0x01, // read 64 byte information

        CMD_BL_SIGN = 0x08, // unlock bootloader
        CMD_BL_ERASE = 0x09, // erase FW flash
        CMD_BL_REBOOT = 0x0A, // reboot to APP
        CMD_BL_BOOT = 0x0B, // boot to bootloader
        CMD_BL_WRITE = 0x0C, // write code
        CMD_BL_READ = 0x0D, // read code
        CMD_BL_RCRC = 0x0E, // get FW flash CRC

        CMD_RRGB = 0x14, // read whole key RGB
        CMD_WRGB = 0x15, // write whole key RGB
        CMD_RLED = 0x16, // read LED
        CMD_WLED = 0x17, // write LED
        CMD_PRGB = 0x18, // write layer RGB and LED

        CMD_MACRO = 0x20, // macro funfion
        CMD_LAYOUT = 0x22, // write layout
        CMD_KEY = 0x23, // write key
        CMD_MT = 0x24, // write multi tap key
        CMD_TGL = 0x25, // write toggle key
        CMD_TDKS = 0x26, // write toggle DKS key
        CMD_DDKS = 0x27, // write DoubleShot DKS key
        CMD_END = 0x28, // write End of array
        CMD_dB = 0x29, // write dB
        CMD_KRGB = 0x2A, // write key rgb without bMotion driver
    };

    /// <summary>
    /// WriteFirmware calls this after each frame with address / fwSize * 100.
    /// </summary>
    public delegate void UpdateProgressChanged(double prog);

    /// <summary>
    /// KB2M firmware update base on OHID protocol
    /// </summary>

    private static uint OHID_TARGET_CRC = 0x80151274;
    /// <summary>
    /// CheckBootId and GetBootId look for these two 32-bit little-endian markers in an image, with
    /// the second one STRUCT_SIZE (0x4C, 76) bytes after the first.
    /// </summary>
    private static uint OHID_TARGET_SIGN = 0x13480151;
    private static uint STRUCT_SIZE = 0x4C;

    // package head value
    private uint KB2_PACK_HEAD
    {
        // The head byte every request carries. _kb2_decode rejects any reply with a different
        // head.
        get { return 0x5C; }
    }

    // unlock bootloader state value
    public enum bl_unlock
    {
        BL_UNLOCK_NONE = 0x00,
        BL_UNLOCK_SIGN = 0x02,
        BL_UNLOCK_ERASE = 0x03,
        BL_UNLOCK_REBOOT = 0x04,
        BL_UNLOCK_BOOT = 0x05,
        BL_UNLOCK_WRITE = 0x06,
        BL_UNLOCK_READ = 0x07,
    };

    // 128BIT unlock signature key value
    private readonly UInt32[] bl_signature_key = new uint[4]{
        0x00000000u, 0x00000000u, 0x00000000u, 0x00000000u
    };

    // 128BIT unlock signature key value
    private UInt32[] bl_signature_unlock = new uint[4]{
        0x00000000u, 0x00000000u, 0x00000000u, 0x00000000u
    };

    // 128BIT unlock signature params value
    private UInt32[] bl_signature_params = new uint[4]{
        0x00000000u, 0x00000000u, 0x00000000u, 0x00000000u
    };

    /// <summary>
    /// Prepares pack for the bootloader builders: a zeroed 61-byte Data, Len 0 and checksum 0.
    /// Fields are then appended with the kb2_add helpers.
    /// </summary>
    private void kb2M_init(ref Package pack, CommandIndex cmd)
    {
        pack.Data = new byte[DATA_SIZE];
        pack.Head = (byte)KB2_PACK_HEAD;
        pack.Len = 0; // 0 length packet.
        pack.Cmd = (byte)cmd;
        pack.CheckSum = 0;
    }

    /// <summary>
    /// Appends value little-endian and advances Len by 4. For example, 0x12345678 is written as 78
    /// 56 34 12. It returns -1 and writes nothing if the four bytes would go past 61.
    /// </summary>
    private int kb2_add_32b(ref Package pack, uint value)
    {
        if (pack.Len + 4 > DATA_SIZE)
            return -1;

        pack.Data[pack.Len++] = (byte)(value & 0xFF);
        pack.Data[pack.Len++] = (byte)((value >> 8) & 0xFF);
        pack.Data[pack.Len++] = (byte)((value >> 16) & 0xFF);
        pack.Data[pack.Len++] = (byte)((value >> 24) & 0xFF);

        return 4;
    }

    private int kb2_add_16b(ref Package pack, UInt16 value)
    {
        if (pack.Len + 2 > DATA_SIZE)
            return -1;

        pack.Data[pack.Len++] = (byte)(value & 0xFF);
        pack.Data[pack.Len++] = (byte)((value >> 8) & 0xFF);

        return 2;
    }

    /// <summary>
    /// Reads two payload bytes little-endian at pos. It returns 0 when pos+2 would pass 61, so a
    /// zero result can also mean out of range.
    /// </summary>
    private uint kb2_get_16b(Package pack, byte pos)
    {
        if (pos + 2 > DATA_SIZE)
            return 0;

        return ((uint)pack.Data[pos + 1] << 8) | (uint)pack.Data[pos];
    }

    /// <summary>
    /// Payload: address (4 bytes), size (4 bytes), 0xFF, 0xFF, for a Len of 10.
    /// </summary>
    private void kb2M_bl_crc(ref Package pack, uint address, uint rSize)
    {
        kb2M_init(ref pack, CommandIndex.CMD_BL_RCRC);
        kb2_add_32b(ref pack, address);
        kb2_add_32b(ref pack, rSize);
        pack.Data[pack.Len++] = 0xFF;
        pack.Data[pack.Len++] = 0xFF;
        // pack ok
        pack.CheckSum = GetCheckSum(pack);
    }

    /// <summary>
    /// Asks the device for the CRC of len bytes from address, tagging the report with reportId. The
    /// 16-bit value is read at reply payload index 9 once the status byte is zero. A failure also
    /// returns 0, so 0 cannot be told apart from a real CRC of 0.
    /// </summary>
    public uint get_crc(uint address, uint len, byte reportId, uint delay_ms)
    {
        Package pack = new Package();
        uint crc = 0;

        kb2M_bl_crc(ref pack, address, len);
        byte[] reportData = pack.ComboReportData();
        reportData[0] = reportId; // report ID
        if (CmdProcess(ref reportData, REPORT_SIZE, 0) && reportData[IDX_DATA] == 0)
        {
            pack = new Package(reportData);
            crc = kb2_get_16b(pack, 9);
        }

        return crc;
    }

    /// <summary>
    /// Reflected CRC-16 with polynomial 0x8408 (the bit-reversed CCITT 0x1021). It processes each
    /// byte least-significant bit first, with no final XOR. Passing an earlier result back as
    /// _wCRCin continues the CRC over the next block.
    /// </summary>
    public static UInt16 CRC16_CCITT_Iteration(ushort _wCRCin, byte[] data, ushort datalen)
    {
        byte i;
        ushort wCRCin = _wCRCin;

        int offset = 0;
        while (datalen-- > 0)
        {
            wCRCin ^= data[offset++];
            for (i = 0; i < 8; ++i)
            {
                if ((wCRCin & 1) != 0)
                    wCRCin = (ushort)((wCRCin >> 1) ^ 0x8408);
                else
                    wCRCin >>= 1;
            }
        }
        return wCRCin;
    }

    /// <summary>
    /// Scans offsets 90 up to data.Length - 161 for the CRC marker at i and the signature marker at
    /// i+76. At each match it reads the boot ID at i+4 and returns true if any matching boot ID
    /// equals id. Images of 250 bytes or fewer are not scanned and return false.
    /// </summary>
    public static bool CheckBootId(uint id, byte[] data)
    {
        uint crc, sign, vidpid, bootId;
        bool ret = false;

        for (int i = 90; i < (data.Length - (160)); i++)
        {
            crc = (uint)(data[i + 0] | (data[i + 1] << 8) | (data[i + 2] << 16) | (data[i + 3] << 24));
            sign = (uint)(data[i + STRUCT_SIZE + 0] | (data[i + STRUCT_SIZE + 1] << 8) | (data[i + STRUCT_SIZE + 2] << 16) | (data[i + STRUCT_SIZE + 3] << 24));
            if ((crc == OHID_TARGET_CRC) && (sign == OHID_TARGET_SIGN))
            {
                bootId = (uint)(data[i + 4] | (data[i + 4 + 1] << 8) | (data[i + 4 + 2] << 16) | (data[i + 4 + 3] << 24));

                if (id == bootId)
                {
                    ret = true;
                    vidpid = (uint)(data[i + 8 + 0] | (data[i + 8 + 1] << 8) | (data[i + 8 + 2] << 16) | (data[i + 8 + 3] << 24));
                }
            }
        }

        return ret;
    }


    /// <summary>
    /// Same scan as CheckBootId. The loop keeps going after a match, so the last match wins, and
    /// vidpid comes from i+76+4. With no match both outputs stay 0.
    /// </summary>
    public static bool GetBootId(out uint bootId, out uint vidpid, byte[] data)
    {
        uint crc, sign;
        bool ret = false;
        bootId = vidpid = 0;

        for (int i = 90; i < (data.Length - (160)); i++)
        {
            crc = (uint)(data[i + 0] | (data[i + 1] << 8) | (data[i + 2] << 16) | (data[i + 3] << 24));
            sign = (uint)(data[i + STRUCT_SIZE + 0] | (data[i + STRUCT_SIZE + 1] << 8) | (data[i + STRUCT_SIZE + 2] << 16) | (data[i + STRUCT_SIZE + 3] << 24));
            if ((crc == OHID_TARGET_CRC) && (sign == OHID_TARGET_SIGN))
            {
                bootId = (uint)(data[i + 4] | (data[i + 4 + 1] << 8) | (data[i + 4 + 2] << 16) | (data[i + 4 + 3] << 24));
                vidpid = (uint)(data[i + STRUCT_SIZE + 4] | (data[i + STRUCT_SIZE + 5] << 8) | (data[i + STRUCT_SIZE + 6] << 16) | (data[i + STRUCT_SIZE + 7] << 24));
                ret = true;
            }
        }

        return ret;
    }

    /// <summary>
    /// Fills the first bin_size bytes of bin with 0xFF, then copies rBlock bytes of fw from fw_pos,
    /// leaving 0xFF wherever fw has run out. bin must hold at least max(bin_size, rBlock) bytes.
    /// </summary>
    public static uint get_fw(byte[] fw, uint fw_pos, uint bin_size, byte[] bin, uint rBlock)
    {
        for (int i = 0; i < bin_size; i++)
        {
            bin[i] = 0xFF;
        }

        for (int i = 0; i < rBlock; i++)
        {
            bin[i] = 0xFF;
            if (fw_pos + i < fw.Length)
                bin[i] = (byte)(fw[fw_pos + i] & 0xFF);
        }

        return rBlock;
    }

    /// <summary>
    /// Rounds up to a multiple of 512: 1000 becomes 1024, while 1024 and 0 stay as they are.
    /// </summary>
    public static uint get_fw_size(byte[] data)
    {
        uint len = (uint)data.Length;

        if ((len % 512) != 0)
            len = (len - (len % 512) + 512);

        return len;
    }

    /// <summary>
    /// CRC of the image padded to a multiple of 512 with 0xFF, chained block by block from 0. For
    /// example, a 1000-byte image is run as bytes 0 to 511 and then 512 to 1023, where 1000 to 1023
    /// are 0xFF.
    /// </summary>
    public static UInt16 fw_crc16(byte[] fw)
    {
        byte[] data = new byte[512];
        UInt16 wCRCin = 0;
        uint fw_size;

        uint offset, block_size;

        fw_size = get_fw_size(fw);

        for (offset = 0; offset < fw_size; offset += 512)
        {
            block_size = fw_size - offset;

            if (block_size > 512)
                block_size = 512;

            get_fw(fw, offset, (uint)data.Length, data, block_size);

            wCRCin = CRC16_CCITT_Iteration(wCRCin, data, (ushort)block_size);
        }

        return wCRCin;
    }

    /// <summary>
    /// Payload: address (4), size (4), CRC16 (2), 0xFF, 0xFF, for a Len of 12.
    /// </summary>
    private void kb2M_bl_boot(ref Package pack, uint address, uint Size, UInt16 wCRCin)
    {
        kb2M_init(ref pack, CommandIndex.CMD_BL_BOOT);
        kb2_add_32b(ref pack, address);
        kb2_add_32b(ref pack, Size);
        kb2_add_16b(ref pack, wCRCin);
        pack.Data[pack.Len++] = 0xFF;
        pack.Data[pack.Len++] = 0xFF;
        // pack ok
        pack.CheckSum = GetCheckSum(pack);
    }

    /// <summary>
    /// Computes the image CRC locally, then unlocks for boot on report ID 0x04. Only if that
    /// succeeds does it send CMD_BL_BOOT with address 0, fw_size and the CRC. The result is the
    /// exchange outcome; the status byte is not checked. sn must hold at least 16 bytes.
    /// </summary>
    public bool JumpToApp(byte[] fw, uint fw_size, byte[] sn, int delay_ms)
    {
        UInt16 fw_crc16_val = fw_crc16(fw);
        uint fwCrcRet = get_crc(0, fw_size, 0x04, 1500);

        bool ret = false;
        Package pack = new Package();

        // UNLOCK bootloader 
        ret = BlUnlock(sn, bl_unlock.BL_UNLOCK_BOOT, 0x04);
        if (ret)
        {

            kb2M_bl_boot(ref pack, 0, fw_size, fw_crc16_val);
            // send out
            byte[] reportData = pack.ComboReportData();
            reportData[0] = 0x04; // report ID
            ret = CmdProcess(ref reportData, REPORT_SIZE, 0);
        }

        return ret;
    }

    public override void CloseDeviceHandle()
    {
        if (this.Handle != -1)
        {
            CloseHandle(this.Handle);
            this.Handle = -1;
        }

    }

    [DllImport("kernel32.dll")]
    public static extern int CloseHandle(Int32 hObject);


    /// <summary>
    /// Makes one read. On Timeout or Error it closes the handle and reopens FilePath. ret starts
    /// false and is set only by that reopen, so the result is true only when the read timed out and
    /// the reopen succeeded.
    /// </summary>
    public bool Reads()
    {
        bool ret = false;

        Byte[] reportGetData = new Byte[ReportSize];

        uint numOfBytesRead = 0;
        CommandParameter.ReadWriteResult RetRead = CommandParameter.ReadFileAsync(this.Handle, reportGetData, REPORT_SIZE, ref numOfBytesRead);
        if (RetRead == CommandParameter.ReadWriteResult.Timeout || RetRead == CommandParameter.ReadWriteResult.Error)
        {
            CloseDeviceHandle();
            ret = OpenDevice(FilePath, ReportSize);
        }

        if (ret == true)
            ret = (RetRead != CommandParameter.ReadWriteResult.Error);

        return ret;
    }

    #region KB2M commant set
    /// <summary>
    /// Payload: address (4), size (4), then a single 0xFF, for a Len of 9.
    /// </summary>
    private void kb2M_bl_erase(ref Package pack, uint address, uint eSize)
    {
        kb2M_init(ref pack, CommandIndex.CMD_BL_ERASE);
        kb2_add_32b(ref pack, address);
        kb2_add_32b(ref pack, eSize);
        pack.Data[pack.Len++] = 0xFF;
        // pack ok
        pack.CheckSum = GetCheckSum(pack);
    }

    /// <summary>
    /// Unlocks for erase, then erases fw_size bytes from address 0 using reportId. With report ID
    /// 0x04 it also calls Reads, ignoring its result; that call may close and reopen the handle.
    /// </summary>
    public bool BlErase(byte[] sn, uint fw_size, byte reportId, uint delay_ms)
    {
        bool ret = false;

        // UNLOCK bootloader 
        ret = BlUnlock(sn, bl_unlock.BL_UNLOCK_ERASE, reportId);
        if (ret)
        {
            Package pack = new Package();
            kb2M_bl_erase(ref pack, 0, fw_size);
            byte[] reportData = pack.ComboReportData();
            reportData[0] = reportId; // report ID
            ret = CmdProcess(ref reportData, REPORT_SIZE, 0);
            if (ret)
            {
                ret = (reportData[IDX_DATA] == 0); //check result
                if (reportId == 0x04)
                    Reads();
            }
        }
        return ret;
    }

    private void kb2M_None(ref Package pack, CommandIndex cmd)
    {
        kb2M_init(ref pack, cmd);
        pack.Data[pack.Len++] = 0xFF;
        pack.Data[pack.Len++] = 0xFF;
        // pack ok
        pack.CheckSum = GetCheckSum(pack);
    }

    /// <summary>
    /// Sends CMD_BL_REBOOT with a two-byte 0xFF payload and report ID 0, as ComboReportData leaves
    /// it, without unlocking first.
    /// </summary>
    public bool BlReboot()
    {
        bool ret = false;
        Package pack = new Package();
        kb2M_None(ref pack, CommandIndex.CMD_BL_REBOOT);
        byte[] reportData = pack.ComboReportData();

        ret = CmdProcess(ref reportData, REPORT_SIZE, 0);
        if (ret)
        {
            ret = (reportData[IDX_DATA] == 0); //check result
        }

        return ret;
    }

    /// <summary>
    /// Payload: address (4), size (2), then wSize code bytes. It fits the 61-byte Data only when
    /// wSize is 55 or less; past that the index throws.
    /// </summary>
    private void kb2M_bl_write(ref Package pack, uint address, UInt16 wSize, byte[] code)
    {
        kb2M_init(ref pack, CommandIndex.CMD_BL_WRITE);
        kb2_add_32b(ref pack, address);
        kb2_add_16b(ref pack, wSize);
        for (uint i = 0; i < wSize; i++)
            pack.Data[pack.Len++] = code[i];

        // pack ok
        pack.CheckSum = GetCheckSum(pack);
    }
    /// <summary>
    /// Same fields as kb2M_bl_write in a 252-byte Data, so code blocks of up to 246 bytes fit.
    /// </summary>
    private void kb2M_bl_write2(ref Package pack, uint address, UInt16 wSize, byte[] code)
    {
        pack = new Package();
        pack.Data = new byte[KB2_DATA_SIZE];
        pack.Head = (byte)KB2_PACK_HEAD;
        pack.Len = 0; // 0 length packet.
        pack.Cmd = (byte)CommandIndex.CMD_BL_WRITE;
        pack.CheckSum = 0;

        kb2_add_32b(ref pack, address);
        kb2_add_16b(ref pack, wSize);
        for (uint i = 0; i < wSize; i++)
            pack.Data[pack.Len++] = code[i];

        // pack ok
        pack.CheckSum = GetCheckSum(pack);
    }

    /// <summary>
    /// Instance twin of the static get_fw, with int sizes and bin passed by ref.
    /// </summary>
    private int get_fw(byte[] fw, int pos, int bin_size, ref byte[] bin, int rBlock)
    {
        for (int i = 0; i < bin_size; i++)
        {
            bin[i] = 0xFF;
        }

        for (int i = 0; i < rBlock; i++)
        {
            bin[i] = 0xFF;
            if (pos + i < fw.Length)
                bin[i] = (byte)(fw[pos + i] & 0xFF);
        }

        return rBlock;
    }

    /// <summary>
    /// Reads a length-prefixed field: a length byte at pos, then that many bytes. It returns -1 if
    /// the field would pass 61 bytes, cuts it to bsize, and otherwise returns the number of bytes
    /// copied into data.
    /// </summary>
    private int kb2_get_bin(ref Package pack, byte pos, byte[] data, uint bsize)
    {
        uint len;
        len = pack.Data[pos];

        if (pos + 1 + len > DATA_SIZE)
            return -1;

        if (len > bsize)
            len = bsize;

        return kb2_cpy(ref data, 0, pack.Data, pos + 1, (UInt16)(len));
    }


    /// <summary>
    /// Two-step unlock. First it sends a SIGN request seeded with the first 16 bytes of sn (which
    /// must hold at least 16). Then it takes the length-prefixed field at payload index 2 of the
    /// decoded reply as the seed for the requested unlock level. It returns whether that second
    /// request succeeds.
    /// </summary>
    public bool BlUnlock(byte[] sn, bl_unlock unlock, byte reportId = 0)
    {
        bool signed = false;
        Package pack = new Package();
        byte[] result = new byte[32];

        Buffer.BlockCopy(sn, 0, result, 0, 16);

        if (_bl_unlock(ref pack, result, bl_unlock.BL_UNLOCK_SIGN, reportId, false))
        {
            result = new byte[32];
            // pack now holds the decoded reply payload, because _bl_unlock passes it to
            // _kb2_decode.
            kb2_get_bin(ref pack, 2, result, (uint)result.Length);
            signed = _bl_unlock(ref pack, result, unlock, reportId, false);
            if (signed)
            {
                result = new byte[32];
                kb2_get_bin(ref pack, 2, result, (uint)result.Length);
            }
        }

        return signed;
    }

    public bool BlUnlockWrite(byte[] sn)
    {
        return BlUnlock(sn, bl_unlock.BL_UNLOCK_WRITE, 0x04);
    }

    private uint shift(uint x, int n)
    {
        return (x) << (n) | (x) >> (32 - (n));
    }
    /// <summary>
    /// Bitwise mixing functions with the shapes of MD5's F, G, H and I. _bl_signature uses them to
    /// mix the key words with the unlock words.
    /// </summary>
    private uint FF(uint x, uint y, uint z)
    {
        return (x & y) | (~x & z);
    }
    private uint GG(uint x, uint y, uint z)
    {
        return (x & z) | (y & ~z);
    }
    private uint HH(uint x, uint y, uint z)
    {
        return x ^ y ^ z;
    }
    private uint II(uint x, uint y, uint z)
    {
        return y ^ (x | ~z);
    }

    /// <summary>
    /// Sixteen rounds of the TEA round function, using the 0x9e3779b9 delta, on the word pair
    /// v[pos] and v[pos+1] under the four key words. Both words are written back, so calls at
    /// consecutive pos values overlap.
    /// </summary>
    private void signature_iteration(ref uint[] v, int pos, uint[] k)
    {
        uint v0 = v[0 + pos];
        uint v1 = v[1 + pos];
        uint k0, k1, k2, k3;
        uint sum = 0;

        uint n;
        k0 = k[0];
        k1 = k[1];
        k2 = k[2];
        k3 = k[3];
        for (n = 0; n < 16; n++)
        {
            sum += 0x9e3779b9;
            v0 += ((v1 << 4) + k0) ^ (v1 + sum) ^ ((v1 >> 5) + k1);
            v1 += ((v0 << 4) + k2) ^ (v0 + sum) ^ ((v0 >> 5) + k3);
        }
        v[0 + pos] = v0; v[1 + pos] = v1;
    }

    /// <summary>
    /// Stores data little-endian at pos to pos+3.
    /// </summary>
    private void convert_byte(ref byte[] datas, int pos, uint data)
    {
        datas[pos + 0] = (byte)(data & 0xFF);
        datas[pos + 1] = (byte)((data >> 8) & 0xFF);
        datas[pos + 2] = (byte)((data >> 16) & 0xFF);
        datas[pos + 3] = (byte)((data >> 24) & 0xFF);
    }

    /// <summary>
    /// Reads sn as four little-endian words and enciphers the overlapping pairs (0,1), (1,2) and
    /// (2,3) under bl_signature_key. It then derives a second key by mixing each key word with a
    /// state word and an unlock word through FF to II and adding the unlock level, so each level
    /// gives a different key. A second pass runs under that key, and 16 bytes are written into sin.
    /// </summary>
    public void _bl_signature(byte[] sn, ref byte[] sin, bl_unlock unlock)
    {
        uint[] v = new uint[5];
        uint[] dat = new uint[4];
        int i;
        for (i = 0; i < 4; i++)
        {
            dat[i] = this.bl_signature_key[i];
        }

        v[0] = (UInt32)((sn[3] << 24) | (sn[2] << 16) | (sn[1] << 8) | (sn[0]));
        v[1] = (UInt32)((sn[7] << 24) | (sn[6] << 16) | (sn[5] << 8) | (sn[4]));
        v[2] = (UInt32)((sn[11] << 24) | (sn[10] << 16) | (sn[9] << 8) | (sn[8]));
        v[3] = (UInt32)((sn[15] << 24) | (sn[14] << 16) | (sn[13] << 8) | (sn[12]));
        signature_iteration(ref v, 0, dat);
        signature_iteration(ref v, 1, dat);
        signature_iteration(ref v, 2, dat);
        // v[4] receives v[0] so that pair 3 works on the last word and the first one. The line
        // after the call writes the changed first word back into v[0].
        v[4] = v[0];
        signature_iteration(ref v, 3, dat);
        v[0] = v[4];


        dat[0] = FF(dat[0], v[0], bl_signature_unlock[0]) + (uint)unlock;
        dat[1] = GG(dat[1], v[1], bl_signature_unlock[1]) + (uint)unlock;
        dat[2] = HH(dat[2], v[2], bl_signature_unlock[2]) + (uint)unlock;
        dat[3] = II(dat[3], v[3], bl_signature_unlock[3]) + (uint)unlock;

        signature_iteration(ref v, 0, dat);
        signature_iteration(ref v, 1, dat);
        signature_iteration(ref v, 2, dat);
        v[4] = v[0];
        signature_iteration(ref v, 3, dat);
        v[0] = v[4];


        //for data output
        //word to byte
        convert_byte(ref sin, 0, v[0]);
        convert_byte(ref sin, 4, v[1]);
        convert_byte(ref sin, 8, v[2]);
        convert_byte(ref sin, 12, v[3]);
    }


    /// <summary>
    /// Signs sn for the unlock level and sends CMD_BL_SIGN with reportId. Success needs a zero
    /// status byte (or ignoreData) and a reply that _kb2_decode accepts with a payload of at least
    /// one byte, since its result must exceed 4. On success pack holds that reply.
    /// </summary>
    public bool _bl_unlock(ref Package pack, byte[] sn, bl_unlock unlock, byte reportId = 0, bool ignoreData = false)
    {
        byte[] val = new byte[32];
        _bl_signature(sn, ref val, unlock);

        kb2M_bl_sign(ref pack, unlock, val, sn);
        byte[] result = pack.ComboReportData();
        result[0] = reportId;
        bool ret = CmdProcess(ref result, REPORT_SIZE, 0);
        if (ret)
        {
            ret = ((result[IDX_DATA] == 0) || ignoreData);
            if (ret)
            {
                ret = (_kb2_decode(ref pack, result, REPORT_SIZE) > 4);
            }
        }

        return ret;
    }

    /// <summary>
    /// Checks a 65-byte reply: head 0x5C, Len below 61, Len + 4 below bSize and a matching
    /// checksum. The checks return -1 to -5 in that order. On success it copies Len + 4 payload
    /// bytes into pack.Data and returns that count. A bin of any other length leaves the head 0, so
    /// -2 comes back.
    /// </summary>
    private int _kb2_decode(ref Package pack, byte[] bin, uint bSize)
    {
        Package t = new Package(bin);

        if (bSize < 4)
            return -1;

        if (t.Head != KB2_PACK_HEAD)
            return -2;

        if (t.Len >= DATA_SIZE)
            return -3;

        if ((t.Len + 4) >= bSize)
            return -4;

        //check sum
        if (GetCheckSum(t) == t.CheckSum)
        {
            for (int i = 0; i < (t.Len + 4); i++)
                pack.Data[i] = t.Data[i];

            return (t.Len + 4);
        }
        else
        {
            return -5;
        }
    }

    private int kb2_cpy(ref byte[] _bin, int pos, byte[] _src, int posSrc, UInt16 len)
    {
        Buffer.BlockCopy(_src, posSrc, _bin, pos, len);
        return len;
    }

    /// <summary>
    /// Appends a length byte then blen bytes of bin, advancing Len by blen + 1. It returns -1 and
    /// writes nothing if that would pass 61.
    /// </summary>
    private int kb2_add_bin(ref Package pack, byte[] bin, byte blen)
    {
        if ((pack.Len + 1 + blen) > DATA_SIZE)
            return -1;

        pack.Data[pack.Len++] = blen;
        pack.Len += (byte)kb2_cpy(ref pack.Data, pack.Len, bin, 0, blen);
        return (blen + 1);
    }

    private void kb2M_bl_sign(ref Package pack, bl_unlock unlock, byte[] SIGN, byte[] Datas)
    {
        // This package data size is 37 bytes
        pack.InitCmd(CommandIndex.CMD_BL_SIGN);
        //------------------------------ 
        pack.Data[pack.Len++] = (byte)unlock;
        // Each field takes 17 bytes (a length of 16 plus the data); bin must hold at least 16
        // bytes.
        kb2_add_bin(ref pack, SIGN, 16);
        kb2_add_bin(ref pack, Datas, 16);
        pack.Data[pack.Len++] = 0xFF;
        pack.Data[pack.Len++] = 0xFF;
        // pack ok
        pack.CheckSum = GetCheckSum(pack);
    }

    /// <summary>
    /// Sends the image frame by frame from address 0 until address reaches fwSize. Address grows by
    /// a full block each time, so the final progress can pass 100: for 1000 bytes, frames start at
    /// 0, 244, 488, 732 and 976, and the last report is 122. An fwSize of 0 makes the first
    /// _write_code return 0, so the method returns false.
    /// </summary>
    public bool WriteFirmware(byte[] data, int fwSize, UpdateProgressChanged progressFunc, int timeout = 150000)
    {
        bool ret = false;
        int wblockSize;
        int address;

        // start to write file
        // calcuate per wblockSize by report's size
        wblockSize = KB2_DATA_SIZE - 4 - 2;
        // 252 - 4 - 2 = 246, cleared of its two low bits to 244. Each frame then stays within the
        // one-byte length field: 244 + 10 - 4 = 250.
        wblockSize &= 0x00FFFFFC;

        address = 0;
        while (true)
        {
            Package wPkt = new Package();
            // A return of zero or less (a failed write or read) ends the update with false. Blocks
            // already written stay in flash.
            if (_write_code(ref wPkt, data, fwSize, ref address, (ushort)wblockSize, 0) <= 0)
                return ret;

            if (progressFunc != null)
                progressFunc((double)address / (double)fwSize * 100.0);

            if (address >= fwSize)
                break;
        }
        ret = true;

        return ret;
    }

    /// <summary>
    /// Sends one frame of firmware from address. If address is already at or past fw_size it
    /// returns address and sends nothing. Otherwise it returns the next address, or -1 if a write
    /// or the reply read fails.
    /// </summary>
    public int _write_code(ref Package pack, byte[] fw, int fw_size, ref int address, int wblock_size, int delay_ms)
    {
        byte[] bin = new byte[KB2_PORT_SIZE];

        if (address >= fw_size)
            return address;

        // The frame carries the rest of the image, at most wblock_size bytes.
        int curr_w = fw_size - address;
        if (curr_w > wblock_size)
            curr_w = wblock_size;

        curr_w = get_fw(fw, address, bin.Length, ref bin, curr_w);
        // Ten header bytes: head, length, command, checksum, address (4 bytes), count (2 bytes).
        // For example, 244 code bytes give hSize 254 and a length byte of 250.
        int hSize = (curr_w + 10);
        byte[] dataBuff = new byte[hSize];

        dataBuff[0] = (byte)KB2_PACK_HEAD;
        dataBuff[1] = (byte)(hSize - 4);
        dataBuff[2] = (byte)CommandIndex.CMD_BL_WRITE;

        dataBuff[4] = (byte)(address & 0xFF);
        dataBuff[5] = (byte)((address >> 8) & 0xFF);
        dataBuff[6] = (byte)((address >> 16) & 0xFF);
        dataBuff[7] = (byte)((address >> 24) & 0xFF);
        dataBuff[8] = (byte)(curr_w & 0xFF);
        dataBuff[9] = (byte)((curr_w >> 8) & 0xFF);

        Buffer.BlockCopy(bin, 0, dataBuff, 10, curr_w);
        // GetCheckSum(byte[]) reads this raw frame, so the final byte it adds is the last code
        // byte, and hSize must stay below 256 for that byte to count.
        dataBuff[3] = GetCheckSum(dataBuff);

        // Splits the frame into 64-byte slices, each in its own report with ID 0x04, padded with
        // 0xFF. For example, 254 bytes go as 64, 64, 64 and 62, with two padding bytes in the last
        // report.
        for (int i = 0; i < hSize; i += 64)
        {
            byte[] buff = new byte[REPORT_SIZE];
            buff[0] = 0x04;
            int cnt = (hSize - i) > 64 ? 64 : (hSize - i);

            Buffer.BlockCopy(dataBuff, i, buff, 1, cnt);
            for (int j = cnt + 1; j < REPORT_SIZE; j++)
                buff[j] = 0xFF;

            if (!Write(buff, REPORT_SIZE, 0))
                return -1;
        }

        // The device sends one reply per frame, not per report. It is read once, and a failed read
        // aborts the update as a failed write does; the reply content is not inspected.
        byte[] bfail = new byte[REPORT_SIZE];
        if (false == Read(ref bfail, REPORT_SIZE, 0))
            return -1;

        // Advances by the full block size even when the last frame was shorter, so the final
        // address can go past fw_size, which ends the loop in WriteFirmware.
        address = address + wblock_size;
        return address;
    }
    #endregion
}
}
