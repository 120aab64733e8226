using System;
using UsbHidDevice;

namespace BelteTor
{
    /// <summary>
    /// Common layer of the HyOHID keyboards: the HyOHID transport in HidDevice, the device mode
    /// and serial number read from the device information (QueryOHIDDeviceMode), and the key
    /// code of each key function (KeyDataToKeyCode, HID_* for the non-keyboard functions).
    /// Plain keys keep their HID usage (0x00-0xE7), media keys are 0x11xx and consumer keys 0xC0xx;
    /// the codes below sit in the ranges these leave free.
    /// </summary>
    public abstract class HyOHIDDeviceBase : HyDeviceBase
    {
        #region Constants
        /// <summary>
        /// The device's mode. A running keyboard is in one of the layout modes its notification
        /// reports (data[5] &amp; 0x0C: 0x00 Japan, 0x04 NinthSystemLayout, 0x08 MacSystemLayout);
        /// HyPhysicModeWorker, PageOHIDMode and PageLedHyOHID read them as 0, 1 and 2 (driver
        /// functions on, off, on). No file gives the numbers: the layout bits shifted down are
        /// chosen. Normal, Boot and Upgrade follow them, so a running keyboard is never Normal.
        /// </summary>
        public enum OHIDDeviceMode
        {
            Japan = 0,
            NinthSystemLayout = 1,
            MacSystemLayout = 2,
            Normal,
            Boot,
            Upgrade,
        }

        public const short HID_INVALID = 0x0000;

        public const short HID_MOUSE_BT_LEFT = 0x00F0;
        public const short HID_MOUSE_BT_RIGHT = 0x00F1;
        public const short HID_MOUSE_BT_MIDDLE = 0x00F2;
        public const short HID_MOUSE_BT_BACK = 0x00F3;
        public const short HID_MOUSE_BT_FORWARD = 0x00F4;
        public const short HID_MOUSE_BT_ZVL = 0x00F5;
        public const short HID_MOUSE_BT_ZVR = 0x00F6;
        public const short HID_MOUSE_BT_ZHL = 0x00F7;
        public const short HID_MOUSE_BT_ZHR = 0x00F8;

        public const short HID_FK_FN1 = 0x1001;
        public const short HID_FK_RGB = 0x1010;
        public const short HID_FK_RGB_SPEEDH = 0x1011;
        public const short HID_FK_RGB_SPEEDL = 0x1012;
        public const short HID_FK_RGB_LIGHT = 0x1013;
        public const short HID_FK_RGB_LIGHTH = 0x1014;
        public const short HID_FK_RGB_LIGHTL = 0x1015;
        public const short HID_FK_RGB_SIDE_LIGHTH = 0x1016;
        public const short HID_FK_RGB_SIDE_LIGHTL = 0x1017;
        public const short HID_FK_RGB_ALL_WRITE = 0x1018;
        public const short HID_FK_RGB_COLOR = 0x1019;
        public const short HID_FK_RGB_SIDE_COLOR = 0x101A;
        public const short HID_FK_RGB_STRIP_MODE = 0x101B;
        public const short HID_FK_MODE_USB = 0x1020;
        public const short HID_FK_MODE_PAIR_RF = 0x1021;
        public const short HID_FK_MODE_PAIR_BLE1 = 0x1022;
        public const short HID_FK_MODE_PAIR_BLE2 = 0x1023;
        public const short HID_FK_MODE_PAIR_BLE3 = 0x1024;
        public const short HID_FK_RATE_CHANGE = 0x1030;
        public const short HID_FK_PARAM_1 = 0x1031;
        public const short HID_FK_PARAM_2 = 0x1032;
        public const short HID_FK_PARAM_3 = 0x1033;
        public const short HID_FK_PARAM_4 = 0x1034;
        public const short HID_FK_RF_TEST = 0x1035;
        public const short HID_FK_QUICK_SCAN = 0x1036;
        #endregion

        #region Member variables
        private readonly HyOHIDUsbHidDevice _hidDevice;
        #endregion

        #region Constructors
        protected HyOHIDDeviceBase() : this(new HyOHIDUsbHidDevice(), null)
        {
        }

        protected HyOHIDDeviceBase(object deviceObject) : this(new HyOHIDUsbHidDevice(), deviceObject)
        {
        }

        private HyOHIDDeviceBase(HyOHIDUsbHidDevice hidDevice, object deviceObject) : base(hidDevice, deviceObject)
        {
            _hidDevice = hidDevice;
        }
        #endregion

        #region Properties
        /// <summary> The HyOHID transport; the same object as DeviceBase.HidDevice </summary>
        public new HyOHIDUsbHidDevice HidDevice
        {
            get { return _hidDevice; }
        }

        /// <summary> Device mode (read by QueryOHIDDeviceMode) </summary>
        public OHIDDeviceMode DeviceMode { get; set; }

        /// <summary> Has a light-bar LED </summary>
        public virtual bool IsStripLed { get { return false; } }
        #endregion

        #region Light-bar LED effect (device notifications)
        /// <summary>
        /// A light bar's effect id as read from the device, as the profile's ActiveEffect holds it
        /// (no file gives another numbering for the bar; ReadLedParam keeps device ids).
        /// </summary>
        public static byte HyOHIDSideLedEffectConvertToHyLedEffectV2(byte sideEffect)
        {
            return sideEffect;
        }
        #endregion

        #region Key codes
        /// <summary>
        /// Maps a function id and its raw data to a key code. Unknown ids and unhandled sub-values
        /// give 0. HyDeviceBase.SendKey sends it for single keys and whole-profile writes;
        /// TK52L0078 keeps its own copy of the same mapping.
        /// </summary>
        protected override short KeyDataToKeyCode(byte functionId, byte[] data)
        {
            short Code = 0;
            switch (functionId)
            {
                case 1:
                    // Sub-values not listed leave 0.
                    switch (data[0])
                    {
                        case 0x01: Code = HID_MOUSE_BT_LEFT; break;
                        case 0x02: Code = HID_MOUSE_BT_RIGHT; break;
                        case 0x03: Code = HID_MOUSE_BT_MIDDLE; break;
                        case 0x05: Code = HID_MOUSE_BT_BACK; break;
                        case 0x04: Code = HID_MOUSE_BT_FORWARD; break;

                    }
                    break;
                case 6:
                    switch (data[0])
                    {
                        // 0 means a plain key whose code is in data[1]. Otherwise data[0] is a
                        // modifier bit mask, and only single bits map; a combination such as 0x03
                        // gives 0.
                        case 0: Code = (short)(data[1] & 0xFF); break;
                        case 0x01: Code = 0xE0; break; // Left Ctrl
                        case 0x02: Code = 0xE1; break; // Left Shift
                        case 0x04: Code = 0xE2; break; // Left Alt
                        case 0x08: Code = 0xE3; break; // Left GUI
                        case 0x10: Code = 0xE4; break; // Right Ctrl
                        case 0x20: Code = 0xE5; break; // Right Shift
                        case 0x40: Code = 0xE6; break; // Right Alt
                        case 0x80: Code = 0xE7; break; // Right GUI
                    }
                    break;
                case 7:
                    // data[1] fills both bytes and 0x1100 is ORed on top, e.g. data[1] = 0x05
                    // gives 0x0505 | 0x1100 = 0x1505.
                    Code = (short)((data[1]) | data[1] << 8 | 0x1100);
                    break;
                case 8:
                    // The high byte is data[0] with its top two bits forced on, e.g. data[0] =
                    // 0x01 and data[1] = 0x23 give 0xC123.
                    Code = (short)(data[1] | ((data[0]|0xC0) << 8));
                    break;
                case 30:
                    Code = HID_FK_RGB;
                    break;
                case 4:
                    // Only 0xFF selects ZVL; every other value selects ZVR.
                    if (data[0] == 0xFF)
                    {
                        Code = HID_MOUSE_BT_ZVL;
                    }
                    else
                    {
                        Code = HID_MOUSE_BT_ZVR;
                    }
                    break;
                case 34:
                    // Only 0xFF selects ZHL; every other value selects ZHR.
                    if (data[0] == 0xFF)
                    {
                        Code = HID_MOUSE_BT_ZHL;
                    }
                    else
                    {
                        Code = HID_MOUSE_BT_ZHR;
                    }
                    break;
                case 42:
                    // Only 0x01 selects USB; every other value selects RF pairing.
                    if (data[0] == 0x01)
                        Code = HID_FK_MODE_USB;
                    else
                        Code = HID_FK_MODE_PAIR_RF;
                    break;
                case 41:
                    // Values above 0x02 leave 0.
                    if (data[0] == 0x00)
                        Code = HID_FK_MODE_PAIR_BLE1;
                    else if (data[0] == 0x01)
                        Code = HID_FK_MODE_PAIR_BLE2;
                    else if (data[0] == 0x02)
                        Code = HID_FK_MODE_PAIR_BLE3;
                    break;
                case 0x30:
                    // This id reads data[1], not data[0].
                    if (data[1] == 1)
                        Code = HID_FK_RGB_SPEEDH;
                    else
                        Code = HID_FK_RGB_SPEEDL;
                    break;
                case 0x36:
                    // data[0] == 1 is the main region and anything else the side region. For the
                    // main region data[1] == 1 takes priority over the data[2] direction.
                    if (data[0] == 1)
                    {
                        if (data[1] == 1)
                            Code = HID_FK_RGB_LIGHT;   
                        else if (data[2] == 1)
                            Code = HID_FK_RGB_LIGHTH;//main region brightness up
                        else
                            Code = HID_FK_RGB_LIGHTL;//main region brightness down
                    }
                    else
                    {
                        if (data[2] == 0)//side region brightness up
                            Code = HID_FK_RGB_SIDE_LIGHTH;
                        else
                            Code = HID_FK_RGB_SIDE_LIGHTL;//side region brightness down

                    }

                    break;
                case 0x37:
                    // data[0] values other than 0 and 1 leave 0.
                    if (data[0] == 1)
                    {
                        if (data[1] == 255)
                            Code = HID_FK_RGB_ALL_WRITE;//all region all light
                        else
                            Code = HID_FK_RGB_COLOR;
                    }
                    else if (data[0] == 0)
                    {
                        Code = HID_FK_RGB_SIDE_COLOR;//side region
                    }
                    break;
                case 212:
                    Code = HID_FK_RATE_CHANGE;
                    break;
                case 215:
                    Code = HID_FK_RGB_STRIP_MODE;
                    break;
                case 216:
                    // Only 1 to 4 map; anything else leaves 0.
                    if (data[0] == 1)
                        Code = HID_FK_PARAM_1;
                    else if (data[0] == 2)
                        Code = HID_FK_PARAM_2;
                    else if (data[0] == 3)
                        Code = HID_FK_PARAM_3;
                    else if (data[0] == 4)
                        Code = HID_FK_PARAM_4;
                    break;
                case 217:
                    Code = HID_FK_RF_TEST;
                    break;
                case 219:
                    Code = HID_FK_QUICK_SCAN;
                    break;
                case 10:
                    // Only 0x40 maps to FN1; any other value leaves 0.
                    if (data[0] == 0x40)
                        Code = HID_FK_FN1;
                    break;
                case 0:
                    Code = HID_INVALID;
                    break;
            }

            return Code;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Reads the device information: run mode 0 is the application, in the layout mode last
        /// reported (DeviceMode; Japan before any), 1 the keyboard's boot loader (Boot), any other an
        /// upgrade through the receiver (Upgrade). Also takes the serial number and the firmware
        /// version (major &lt;&lt; 16 | minor &lt;&lt; 8 | patch). A failed read gives Boot.
        /// </summary>
        public OHIDDeviceMode QueryOHIDDeviceMode()
        {
            byte[] data;
            if (!_hidDevice.GetDeviceInformation(out data))
            {
                return OHIDDeviceMode.Boot;
            }
            uint bootId;
            byte[] fwVer, sn;
            byte mode;
            _hidDevice.AnalyzeInformationData(data, out bootId, out fwVer, out sn, out mode);
            SerialNumber = BitConverter.ToString(sn).Replace("-", string.Empty);
            FwVersion = (fwVer[0] << 16) | (fwVer[1] << 8) | fwVer[2];
            return mode == 0 ? (DeviceMode < OHIDDeviceMode.Normal ? DeviceMode : OHIDDeviceMode.Japan) : mode == 1 ? OHIDDeviceMode.Boot : OHIDDeviceMode.Upgrade;
        }

        /// <summary> Reads the device information and the LED regions; true when the application runs </summary>
        public override bool GetHardWare()
        {
            DeviceMode = QueryOHIDDeviceMode();
            return base.GetHardWare() && DeviceMode < OHIDDeviceMode.Normal;
        }
        #endregion
    }
}
