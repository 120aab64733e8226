using System;
using System.Runtime.InteropServices;

namespace BelteTor
{
    /// <summary>
    /// A mouse stroke as the interception driver and the raw-input hook hand it on (24 bytes).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MOUSE_INPUT_DATA
    {
        public enum RI_MOUSE : ushort
        {
            LEFT_BUTTON_DOWN = 0x0001,
            LEFT_BUTTON_UP = 0x0002,
            RIGHT_BUTTON_DOWN = 0x0004,
            RIGHT_BUTTON_UP = 0x0008,
            MIDDLE_BUTTON_DOWN = 0x0010,
            MIDDLE_BUTTON_UP = 0x0020,
            BUTTON_4_DOWN = 0x0040,
            BUTTON_4_UP = 0x0080,
            BUTTON_5_DOWN = 0x0100,
            BUTTON_5_UP = 0x0200,
            WHEEL = 0x0400,
            HWHEEL = 0x0800,
        }

        public ushort UnitId;
        public ushort Flags;
        public ushort ButtonFlags;
        public ushort ButtonData;
        public uint RawButtons;
        public int LastX;
        public int LastY;
        public uint ExtraInformation;
    }

    /// <summary>
    /// A keyboard stroke as the interception driver hands it on (12 bytes).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct KEYBOARD_INPUT_DATA
    {
        public ushort UnitId;
        public ushort MakeCode;
        public ushort Flags;
        public ushort Reserved;
        public uint ExtraInformation;
    }

    /// <summary>
    /// Bits of KEYBOARD_INPUT_DATA.Flags as TgService passes them: FLAG_KEYDOWN clear is a press,
    /// set a release.
    /// </summary>
    public static class KeyBoardFlag
    {
        public const ushort FLAG_KEYDOWN = 0x01;

        /// <summary> A stroke the service passes on from its own driver (no file gives the bit: 0x80 chosen, above KEY_E0/E1) </summary>
        public const ushort FROM_COM_DRIVER = 0x80;
    }

    /// <summary>
    /// Up to 64 bytes of one HID input report.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct RawHidData
    {
        public uint count;
        public fixed byte data[64];
    }

    /// <summary>
    /// One WM_INPUT report, filled by DataSource.ParseRawInputHidData: the sending device's
    /// VID/PID, its index in the device list (-1 when unknown) and the report bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RIDevice
    {
        public int devId;
        public uint vid;
        public uint pid;
        public RawHidData HidData;
    }

    /// <summary>
    /// A stroke the TgService process sends with WM_COPYDATA (UM_DATA): tgId indexes the device list,
    /// type 0 is a mouse and 1 a keyboard stroke, stoke holds the MOUSE/KEYBOARD_INPUT_DATA.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct InterceptionData
    {
        public int tgId;
        public int type;
        public uint vid;
        public uint pid;
        public int keyParam;
        public fixed byte stoke[24];
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct COPYDATASTRUCT
    {
        public IntPtr dwData;
        public int cbData;
        public IntPtr lpData;
    }

    /// <summary>
    /// A remapped key's function, handed to DataSource and back to the program's callback: the key,
    /// its function and 5 parameter bytes, the text (UTF-16) of text/program functions, the press state
    /// in keyParam (0x0100 down) and the device.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct VirtualFunctionParam
    {
        public int keyId;
        public byte isFn;
        public byte functionId;
        public int devId;
        public fixed byte param[5];
        public fixed char context[260];
        public int keyParam;
        public uint Vid;
        public uint Pid;
    }
}
