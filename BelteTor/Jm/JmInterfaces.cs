namespace BelteTor
{
    /// <summary>
    /// DPI indicator LED of the Jm mice (IDpiLed): kept in the profile's DpiParam.DpiLed and sent
    /// to the LED JmDevice.DPI_LED_ID.
    /// </summary>
    public static class DpiLedInterface
    {
        public static bool SetDpiLedEffect(IDpiLed device, ProfileBase profile, byte effect, byte brightness, byte speed)
        {
            JmDevice jm = device as JmDevice;
            profile.DpiParam.DpiLed.Effect = effect;
            profile.DpiParam.DpiLed.Brightness = brightness;
            profile.DpiParam.DpiLed.Speed = speed;
            return jm != null && jm.SetDpiLedEffect(profile.ProfileId, effect, speed)
                && jm.HidDevice.SetLedBrightness(profile.ProfileId, JmDevice.DPI_LED_ID, brightness);
        }

        public static bool SetDpiLedSpeed(IDpiLed device, ProfileBase profile, byte speed)
        {
            return SetDpiLedEffect(device, profile, profile.DpiParam.DpiLed.Effect, profile.DpiParam.DpiLed.Brightness, speed);
        }

        public static bool SetDpiLedBrightness(IDpiLed device, ProfileBase profile, byte brightness)
        {
            return SetDpiLedEffect(device, profile, profile.DpiParam.DpiLed.Effect, brightness, profile.DpiParam.DpiLed.Speed);
        }
    }

    /// <summary> Lift-off distance (the ILiftedJm mice) </summary>
    public static class LiftedInterface
    {
        /// <summary> Sends the lift-off distance of the selected profile </summary>
        public static bool SetSensorLiftedSetting(ILiftedJm device, byte distance)
        {
            JmMouse mouse = device as JmMouse;
            return mouse != null && mouse.SetSensorLiftedDistance(mouse.CurrentProfile, distance);
        }
    }
}
