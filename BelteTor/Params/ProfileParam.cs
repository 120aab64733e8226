using System;
using System.Collections.Generic;

namespace BelteTor
{
    /// <summary>
    /// The LED setting of one region in a profile. Colours are kept as R,G,B bytes.
    /// </summary>
    [Serializable]
    public class ProfileLedParam
    {
        public int ID { get; set; }

        public byte RegionId { get; set; }

        public byte ActiveEffect;

        public byte Flag;

        public byte Speed;

        public byte Brightness;

        public bool IsRandom { get; set; }

        public List<byte> ColorList { get; set; } = new List<byte>();

        /// <summary>
        /// Per-key colours of the custom effects, three bytes a key.
        /// </summary>
        public List<byte> CustomColorList { get; set; } = new List<byte>();

        /// <summary>
        /// Colour mode of the audio visualizer (index into ILedTg.AvsEffect).
        /// </summary>
        public byte AvsMode { get; set; }

        public bool IsAvsBgSynced { get; set; }

        public HyLedParam HyLed { get; set; } = new HyLedParam();

        /// <summary>
        /// Takes every setting of param; the lists are copied.
        /// </summary>
        public void Copy(ProfileLedParam param)
        {
            ID = param.ID;
            RegionId = param.RegionId;
            ActiveEffect = param.ActiveEffect;
            Flag = param.Flag;
            Speed = param.Speed;
            Brightness = param.Brightness;
            IsRandom = param.IsRandom;
            ColorList = new List<byte>(param.ColorList);
            CustomColorList = new List<byte>(param.CustomColorList);
            AvsMode = param.AvsMode;
            IsAvsBgSynced = param.IsAvsBgSynced;
            HyLed = param.HyLed.Clone();
        }
    }

    /// <summary>
    /// The extra LED bytes of the Hy keyboards.
    /// </summary>
    [Serializable]
    public class HyLedParam
    {
        public byte ControlByte { get; set; }

        public byte LedOn { get; set; }

        public byte SleepTime { get; set; }

        /// <summary>
        /// Palette, four bytes a colour.
        /// </summary>
        public byte[] Colors { get; set; } = new byte[0];

        public byte[] BackColor { get; set; } = new byte[4];

        public HyLedParam Clone()
        {
            HyLedParam param = (HyLedParam)MemberwiseClone();
            param.Colors = (byte[])Colors.Clone();
            param.BackColor = (byte[])BackColor.Clone();
            return param;
        }
    }

    /// <summary>
    /// DPI, report rate and sensor settings of a mouse profile. DpiValueList holds two values (X, Y)
    /// per level.
    /// </summary>
    [Serializable]
    public class ProfileDpiParam
    {
        public int LevelCount { get; set; }

        public byte ActiveStage { get; set; }

        /// <summary>
        /// USB speed of the report rate.
        /// </summary>
        public byte Speed { get; set; }

        public byte Rate { get; set; }

        public List<int> DpiValueList { get; set; } = new List<int>();

        public DpiLedParam DpiLed { get; set; } = new DpiLedParam();

        public SensorParameter SensorParam { get; set; } = new SensorParameter();
    }

    [Serializable]
    public class DpiLedParam
    {
        public byte Effect { get; set; }

        public byte Speed { get; set; }

        public byte Brightness { get; set; }
    }

    /// <summary>
    /// Sensor limits of a mouse (device side) and the sensor switches of a profile (DpiParam.SensorParam).
    /// </summary>
    [Serializable]
    public class SensorParameter
    {
        public byte Id { get; set; }

        public int MaxDpi { get; set; }

        public int MinDpi { get; set; }

        public int StepDpi { get; set; }

        /// <summary>
        /// X and Y DPI are set apart.
        /// </summary>
        public bool IsSeparetXY { get; set; }

        /// <summary>
        /// Fields, because the mice fill them by ref in GetSensorAttribute.
        /// </summary>
        public bool IsSupportLifted;

        public bool IsSupportSensorAdjust;

        public byte FnMode { get; set; }

        public byte LiftedDistance { get; set; }

        public bool IsLpMode { get; set; }

        public bool IsMotionSyncOn { get; set; }

        public bool IsRippleControlOn { get; set; }

        public bool IsAngleSnappingOn { get; set; }
    }

    /// <summary>
    /// List entry of a stored profile: its list number, device slot and name.
    /// </summary>
    [Serializable]
    public class ProfileInfomation
    {
        public ProfileInfomation(int id, byte profileId, string name)
        {
            ID = id;
            ProfileId = profileId;
            Name = name;
        }

        public int ID { get; set; }

        public byte ProfileId { get; set; }

        public string Name { get; set; }
    }
}
