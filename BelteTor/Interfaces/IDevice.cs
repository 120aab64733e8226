/*
 * Declares the capability interfaces a device class can implement, grouped roughly into pointer,
 * battery, wireless, display, sensor, travel and input features. Many are empty, so implementing
 * one only marks a device as having that feature; the others add the properties and commands
 * behind it. Most commands return a bool and hand their readings back through ref or out
 * parameters. A few build on another: IJmLcd on ILcd, ISensorCalibrateV2 on ISensorCalibrate,
 * IMechanicalShaftSOCD on ISOCD, and IKeyboard and IMouse on IInputDevice.
 */
using System.Collections.Generic;
using System.IO;
using UsbHidDevice;

namespace BelteTor
{
    /// <summary>
    /// The get calls take a profile id and fill their results through ref parameters. SetSensorDpi
    /// and SetReportrate default isCustom to true, but SetDpiActive has no default, so its callers
    /// must always pass it. The three sensor switches take a ProfileBase and a sensor id instead of
    /// a profile id.
    /// </summary>
    public interface IDpi
    {
        SensorParameter SensorParam { get; set; }
        Queue<bool> IsTemporaryDpi { get; set; }
        bool SetSensorDpi(byte profileId, byte activeStage, List<int> dpiLlist, int dpiCount, bool isCustom = true);
        bool GetSensorDpi(byte profileId, byte sensorId, ref byte activeStage, ref List<int> dpiList);
        bool SaveSensorDpiParam(byte activeStage, List<int> dpiList, int dpiCount);
        bool GetReportRate(byte profileId, ref byte speed, ref byte rate);
        bool SaveReportrateParam(byte usb_speed, byte rate);
        bool SetReportrate(byte profileId, byte usb_speed, byte rate, bool isCustom = true);
        bool SetSensorRippleControl(ProfileBase profile, byte sensorId, bool on);
        bool SetSensorMotionSync(ProfileBase profile, byte sensorId, bool on);
        bool SetSensorAngleSnapping(ProfileBase profile, byte sensorId, bool on);
        bool SetDpiActive(byte profileId, byte activeStage, bool isCustom);
    }

    public interface IBattery
    {
        byte BatteryLevel { get; set; }
        byte BatteryStatus { get; set; }
        /// <summary>
        /// At or below this level the battery counts as low.
        /// </summary>
        byte LowLevel { get; }
        double MinSleepTime { get; }
        double MaxSleepTime { get; }
        /// <summary>
        /// Fills level, status and two further bytes by ref, so the caller must initialise all four
        /// variables before the call, as ref requires.
        /// </summary>
        bool GetBattery(ref byte level, ref byte status, ref byte reserved1, ref byte reserved2);
    }

    public interface ITgKbdBattery { }

    public interface IWireless
    {
        string DongleName { get; set; }
        string DonglePath { get; set; }
    }

    public interface IDongle { }

    public interface INearLink { }

    public interface ICheckCRC { }

    public interface IGesture { }

    public interface IPerformaceInterface
    {
        byte PerformaceStatus { get; set; }
    }

    public interface ILcd
    {
        int PixWidth { get; }
        int PixHeight { get; }
        int FrameAddressUnit { get; }
        TgUsbHidDevice.FlashTable DefaultFlashTable { get; set; }
        List<Stream> GifOrginalStreams { get; set; }
    }

    /// <summary>
    /// Adds, on top of the ILcd pixel sizes, a start address for each stored image and a maximum
    /// image count.
    /// </summary>
    public interface IJmLcd : ILcd
    {
        List<uint> ImageAddressStartPoints { get; }
        int MaxImageCnt { get; }
    }

    public interface ISensor { }

    public interface ISensorCalibrate
    {
        int SensorCalibritionSelectedId { get; set; }
        int ParamLength { get; }
        List<CalibrationParam> CalibrationParams { get; set; }
        byte DistanceRange { get; }
        /// <summary> Where the calibration is saved (set by SensorCalibrateInterface) </summary>
        string SensorParameterPath { get; set; }
    }

    public interface ISensorCalibrateV2 : ISensorCalibrate
    {
        byte GlassFlag { get; set; }
    }

    public interface ILiftedJm { }

    public interface ILiftedThreeJm { }

    public interface IJmFPSEsport { }

    public interface IAngleSnapping { }

    public interface IRippleControl { }

    public interface IMutiAppShortCut { }

    public interface IJmKbdMulitiHighFunction
    {
        bool IsSupportAppLink { get; }
        bool IsSupportRandomDelay { get; }
    }

    #region travel

    public interface ITravel { }

    public interface ITravelAdvance { }

    public interface IHighPrecisionTravel { }

    public interface ITravelPreset { }

    public interface ITgTravel { }

    public interface ITgTravelV2 { }

    public interface ITgTravelV3 { }

    public interface ITravelCalibration
    {
        bool EntryTravelCalibrationMode();
        bool ExitTravelCalibrationMode();
    }

    public interface ISOCD
    {
        List<int> SettingSOCDNums { get; set; }
    }

    /// <summary>
    /// Adds no members of its own; it inherits SettingSOCDNums, so code written against ISOCD also
    /// accepts it.
    /// </summary>
    public interface IMechanicalShaftSOCD : ISOCD { }

    public interface IRTSOCDCoexist { }

    public interface ISOCDSingle
    {
        bool SocdStatus { get; set; }
        bool GetSOCDMode(ref bool open);
        bool SetSOCDMode(bool open);
    }

    public interface IMultiTrigger
    {
        List<double> TriggerTravel { get; set; }
    }

    public interface IMutiKeyAssign { }

    /// <summary>
    /// GetAxisType returns its answer through the ref types array, while SetAxisType takes a single
    /// type byte for the whole keys array.
    /// </summary>
    public interface IMultiAxisAdjust
    {
        byte[] SupportAxisTypes { get; }
        bool GetAxisType(byte[] keys, ref byte[] types);
        bool SetAxisType(byte[] keys, byte type);
    }

    public interface IRTAdaptive
    {
        bool GetRTAdapative(ref bool open);
        bool SetRTAdapative(bool open);
    }

    public interface IDeadZoneAdjust
    {
        double MinValue { get; }
        double MaxValue { get; }
        double CurrentValue { get; }
        byte GetDeadZoneValue();
        bool SetDeadZoneValue(byte value);
    }

    public interface ITravelAlexsa
    {
        /// <summary>
        /// Unlike the ref parameters used elsewhere here, out parameters must be assigned by an
        /// implementation on every return path, a failed read included.
        /// </summary>
        bool GetTravelMode(byte profileId, out byte mode);
        bool SetTravelMode(byte profileId, byte mode);
        bool ReadTravelData(out byte[] data);
        bool WriteTravelData(byte[] data);
    }

    #endregion

    #region input

    /// <summary>
    /// Key state of a keyboard or mouse as seen by the driver's input hook, indexed by matrix id.
    /// </summary>
    public interface IInputDevice
    {
        /// <summary>
        /// JmKeyboard indexes these arrays by a key's place in the selected profile's ButtonsParam
        /// and sizes them at 256. Its GetKeyIndex returns -1 when there is no profile or no
        /// matching key.
        /// </summary>
        bool[] IsPressed { get; }
        bool[] KeyFnState { get; }
        int GetKeyIndex(int code);
        string GetKeyString(int keyId);
        void GetFunctionParam();
        KeyButtonUnit GetKeyDefaultFunction(int keyId, int layer);
        void RefreshFunctionParam();
    }

    public interface IKeyboard : IInputDevice
    {
        bool[] KeyFirstDown { get; }
        bool IsWinLock { get; }
        bool IsMacMode { get; }
        /// <summary>
        /// JmKeyboard returns the key's place in KeyUnitArray and falls back to 0 when the table is
        /// null or lacks the key, so a missing key and the first key both give 0.
        /// </summary>
        int GetMatrixId(int keyId);
        List<LabelParamBase> KeyParamToKeyLabelParam(List<KeyButtonParamBase> keyParams);
    }

    public interface IMouse : IInputDevice
    {
        Dictionary<int, int> DictFullSpeed { get; }
        Dictionary<int, int> DictHighSpeed { get; }
        List<ButtonLabelParam> ButtonParamToButtonLabelParam(List<KeyButtonParamBase> buttonParams);
        void CheckButtonLabelParams();
    }

    #endregion
}
