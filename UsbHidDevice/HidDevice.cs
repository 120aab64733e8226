/*
 * Declares an empty static class in the UsbHidDevice namespace.
 */
namespace UsbHidDevice
{
    public static class HidDevice
    {
    }
}
