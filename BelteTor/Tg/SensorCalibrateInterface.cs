using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UsbHidDevice;

namespace BelteTor
{
    /// <summary>
    /// The sensor calibrations of an ISensorCalibrate mouse: the five built-in ones (ids 0 to 4)
    /// and the user's (from 5), kept in the file SensorParameterPath; the selected id is kept in
    /// the device's config.ini. The selected calibration is sent to the mouse with Sensor Manual
    /// Calibration.
    /// </summary>
    public static class SensorCalibrateInterface
    {
        /// <summary> Number of built-in calibrations </summary>
        private const int DEFAULT_COUNT = 5;

        /// <summary>
        /// Sensor Manual Calibration step that writes a calibration: [0] lifted distance,
        /// [1] landing distance, then the data. No file gives it (the dialog's steps are 0x02 to 0x05).
        /// </summary>
        private const byte STEP_WRITE = 0x01;

        public static bool SetSensorManualCalibration(ISensorCalibrate device, byte step, byte[] data)
        {
            TgUsbHidDevice hid = ((DeviceBase)device).HidDevice as TgUsbHidDevice;
            return hid != null && hid.SetSensorManualCalibration(step, data);
        }

        public static bool GetSensorManualCalibration(ISensorCalibrate device, byte step, ref byte[] data)
        {
            TgUsbHidDevice hid = ((DeviceBase)device).HidDevice as TgUsbHidDevice;
            return hid != null && hid.GetSensorManualCalibration(step, ref data);
        }

        /// <summary>
        /// Reads the stored calibrations and the selected id. With none stored, the five built-in
        /// ones (no file gives their data: it starts as zeros, distances 1).
        /// </summary>
        public static void GetSensorCalibrationParameterFromHarddisk(ISensorCalibrate device)
        {
            DeviceBase dev = (DeviceBase)device;
            if (string.IsNullOrEmpty(device.SensorParameterPath))
            {
                device.SensorParameterPath = Path.Combine(dev.profileDirectory, "SensorCalibration.dat");
            }
            List<CalibrationParam> list = null;
            if (File.Exists(device.SensorParameterPath))
            {
                using (FileStream stream = File.OpenRead(device.SensorParameterPath))
                {
                    list = new BinaryFormatter().Deserialize(stream) as List<CalibrationParam>;
                }
            }
            if (list == null)
            {
                list = new List<CalibrationParam>();
                for (int i = 0; i < DEFAULT_COUNT; i++)
                {
                    list.Add(new CalibrationParam(string.Empty, 1, 1, new byte[device.ParamLength], true));
                }
            }
            device.CalibrationParams = list;
            device.SensorCalibritionSelectedId = Convert.ToInt32(dev.Ini.GetValue("Sensor", "Calibration", "0"));
        }

        public static CalibrationParam GetCalibrationParam(ISensorCalibrate device, int id)
        {
            return device.CalibrationParams[id];
        }

        public static CalibrationParam GetCurrentCalibrationParam(ISensorCalibrate device)
        {
            return GetCalibrationParam(device, device.SensorCalibritionSelectedId);
        }

        /// <summary> Selects id, saves it and sends it to the mouse </summary>
        public static bool SensorCalibrationParamSelcetChange(ISensorCalibrate device, int id)
        {
            device.SensorCalibritionSelectedId = id;
            Save(device);
            return SendCalibration(device);
        }

        /// <summary> Inserts a new calibration at id and selects it </summary>
        public static bool AddSensorCalibrationParam(ISensorCalibrate device, int id, string name, byte liftedDistance, byte landingDistance, byte[] caliData)
        {
            device.CalibrationParams.Insert(id, new CalibrationParam(name, liftedDistance, landingDistance, caliData, false));
            return SensorCalibrationParamSelcetChange(device, id);
        }

        public static bool SensorCalibrationLandingDistanceChange(ISensorCalibrate device, byte distance)
        {
            GetCurrentCalibrationParam(device).LandingDistance = distance;
            Save(device);
            return SendCalibration(device);
        }

        public static bool SensorCalibrationLiftedDistanceChange(ISensorCalibrate device, byte distance)
        {
            GetCurrentCalibrationParam(device).LiftedDistance = distance;
            Save(device);
            return SendCalibration(device);
        }

        /// <summary> Changes the calibration data of id (also sent to the mouse when it is selected) </summary>
        public static bool SensorCalibrationParamDataChange(ISensorCalibrate device, int id, byte[] caliData)
        {
            GetCalibrationParam(device, id).CaliData = caliData;
            Save(device);
            return id != device.SensorCalibritionSelectedId || SendCalibration(device);
        }

        public static void SensorCalibrationParamNameChange(ISensorCalibrate device, int id, string name)
        {
            GetCalibrationParam(device, id).Name = name;
            Save(device);
        }

        public static void DeleteSensorCalibrationParam(ISensorCalibrate device, int id)
        {
            device.CalibrationParams.RemoveAt(id);
            Save(device);
        }

        private static void Save(ISensorCalibrate device)
        {
            DeviceBase dev = (DeviceBase)device;
            Directory.CreateDirectory(Path.GetDirectoryName(device.SensorParameterPath));
            using (FileStream stream = File.Create(device.SensorParameterPath))
            {
                new BinaryFormatter().Serialize(stream, device.CalibrationParams);
            }
            dev.Ini.SetValue("Sensor", "Calibration", device.SensorCalibritionSelectedId.ToString());
        }

        private static bool SendCalibration(ISensorCalibrate device)
        {
            CalibrationParam param = GetCurrentCalibrationParam(device);
            byte[] data = new byte[2 + param.CaliData.Length];
            data[0] = param.LiftedDistance;
            data[1] = param.LandingDistance;
            param.CaliData.CopyTo(data, 2);
            return SetSensorManualCalibration(device, STEP_WRITE, data);
        }
    }
}
