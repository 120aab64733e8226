/*
 * Holds the byte constants for the feature-report commands. Each class id is followed by the
 * command ids that belong to it. TgUsbHidDevice.Command writes the class into report byte 3 and
 * the command into byte 4, and JmUsbHidDevice sends them the same way behind its Cid and Mid
 * prefix. Command ids restart at 0x00 in each class, so a command id only has meaning paired with
 * its class.
 */
namespace UsbHidDevice
{
    /// <summary>
    /// Class and command ids of the feature-report commands, as HidControl.TgHidUsb names them.
    /// A get is the command id with bit 7 set.
    /// </summary>
    public static class HidCommandID
    {
        /// <summary>
        /// ORed into a command id to make the read form of that command, e.g. CMD_GET |
        /// CMD_DPI_ACTIVE = 0x80 | 0x04 = 0x84. Every id below is under 0x80, so the bit never
        /// clashes with a set id.
        /// </summary>
        public const byte CMD_GET = 0x80;

        public const byte CLASS_DEVICE = 0x00;
        /// <summary>
        /// The shown code only reads this one, as CMD_GET | 0x00 = 0x80.
        /// </summary>
        public const byte CMD_FIRMWARE_VERSION = 0x00;
        public const byte CMD_DEVICE_MODE = 0x03;
        public const byte CMD_DEVICE_POLLING = 0x04;
        public const byte CMD_WIRELESS_STATUS = 0x20;

        public const byte CLASS_KEY = 0x01;
        public const byte CMD_KEY_ID_LIST = 0x00;
        public const byte CMD_KEY_ASSIGNMENT = 0x03;
        public const byte CMD_KEY_FN_LOCK = 0x05;
        public const byte CMD_KEY_WIN_MAC = 0x06;
        public const byte CMD_KEY_SOCD = 0x07; // no name in TgHidUsb's table: the free id between 0x06 and 0x08

        public const byte CLASS_BUTTON = 0x02;
        public const byte CMD_BUTTON_ID_LIST = 0x00;
        public const byte CMD_BUTTON_ASSIGNMENT = 0x03;

        public const byte CLASS_LED = 0x03;
        public const byte CMD_LED_ID_LIST = 0x00;
        public const byte CMD_LED_ATTRIBUTE = 0x01;
        public const byte CMD_LED_EFFECT = 0x02;
        public const byte CMD_LED_BRIGHTNESS = 0x03;
        public const byte CMD_LED_FRAME = 0x04;

        public const byte CLASS_SENSOR = 0x04;
        public const byte CMD_SENSOR_STATUS = 0x01;
        public const byte CMD_DPI_CONFIGURE = 0x03;
        public const byte CMD_DPI_ACTIVE = 0x04;
        public const byte CMD_SENSOR_FN_MODE = 0x05;
        public const byte CMD_SENSOR_LIFTED_V2 = 0x08;
        public const byte CMD_SENSOR_MANUAL_CALIBRATION = 0x07;

        public const byte CLASS_PROFILE = 0x05;
        public const byte CMD_PROFILE_ID_LIST = 0x00;
        public const byte CMD_PROFILE_CREATE = 0x01;
        public const byte CMD_PROFILE_DELETE = 0x02;
        public const byte CMD_PROFILE_ACTIVE = 0x03;
        public const byte CMD_PROFILE_NAME = 0x04;
        public const byte CMD_PROFILE_RESET = 0x05;

        public const byte CLASS_POWER = 0x07;
        public const byte CMD_BATTERY_STATUS = 0x00;
        public const byte CMD_TIME_TO_SLEEP = 0x02;

        /// <summary>
        /// Key trigger and key advanced-function commands, each sent with this class in byte 3.
        /// </summary>
        public const byte CLASS_MAGNETIC_AXIS = 0x0D;
        public const byte CMD_KEY_FUNCTION = 0x00;
        public const byte CMD_NORMAL_TRIGGER = 0x01;
        public const byte CMD_SINGLE_TRIGGER = 0x02;
        public const byte CMD_RAPID_TRIGGER = 0x03;
        public const byte CMD_MT_FUNCTION = 0x04;
        public const byte CMD_TGL_FUNCTION = 0x05;
        public const byte CMD_DKS_FUNCTION = 0x06;
        public const byte CMD_GLOBAL_TRIGGER = 0x07;
        public const byte CMD_TRAVEL_CALIBRATION = 0x0A;
        public const byte CMD_ST_FUNCTION = 0x0B;
        public const byte CMD_DEAD_ZONE = 0x0C;
        /// <summary>
        /// Has the same value as CLASS_MAGNETIC_AXIS, but it goes in the command byte, so the two
        /// never collide.
        /// </summary>
        public const byte CMD_MIXED_AXIS = 0x0D;
        public const byte CMD_RT_ADAPTIVE = 0x0E;
    }
}
