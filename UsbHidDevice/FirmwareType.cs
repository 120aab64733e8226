namespace BelteTor
{
    /// <summary>
    /// Firmware family of a device or profile; the *_UPGRADE values are the kinds of device the
    /// firmware page can update.
    /// </summary>
    public enum FirmwareType
    {
        CHIP_2,
        IC_IN_AND_EEPROM_HID,
        BLUETOOTH,
        FIRMWARE_TYPE2,
        Type2,
        LanberioNew,
        Mouse,
        Mp,
        QF,
        TM00A,
        TM230G,
        KEYBOARD_UPGRADE,
        POINTER_UPGRADE,
        DONGLE_UPGRADE,
        DONGLE_KEYBOARD_UPGRADE,
        OH_KEYBOARD_UPGRADE,
        RECEIVER_POINTER_UPGRADE,
        RECEIVER_KEYBOARD_UPGRADE
    }
}
