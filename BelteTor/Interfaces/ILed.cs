using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BelteTor
{
    /// <summary>
    /// Frame callback of the software LED effects; SetVirtualLedEffectFrame(regionId, obj) has this shape.
    /// </summary>
    public delegate void VirtualLedEffectFrame(int regionId, object obj);

    /// <summary>
    /// A device with LED regions. The products implement it explicitly and forward to their family base.
    /// </summary>
    public interface ILed
    {
        VirtualLedEffectFrame VirtualLedEffectFrameFunc { get; set; }
        List<TgLedRegion> RegionList { get; set; }
        TgLedRegion MainRegion { get; }
        BitmapImage ImgMask { get; set; }
        BitmapImage ImgLedOff { get; set; }
        BitmapImage ImgSideMask { get; set; }
        BitmapImage ImgSideLedOff { get; set; }
        BitmapImage ImgReserved { get; set; }
        bool SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool setCmd = true);
        bool SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool isRandow, bool setCmd);
        bool SetLedEffectByProfile(int selectedId);
        bool SetLedBrigtness(byte profileId, byte ledId, byte level);
        /// <summary>
        /// Stores the brightness in the profile without sending it (the device already changed it).
        /// </summary>
        bool SaveBrightnessParam(byte profileId, byte regionId, byte level);
        int RegionIdToSelectedId(byte regionId);
        byte SelectedIdToRegionId(int selectedId);
    }

    /// <summary>
    /// LED devices whose effects the driver also draws in software (LedController frames, audio visualizer).
    /// </summary>
    public interface ILedTg : ILed
    {
        void SetAudiovisualizerParam(int profile_sel, int regionSelId, byte asvMode, bool avsSyncedBg);
        LedEffectIndex[] AvsEffect { get; }
        List<Color[]> RaindropColorTabel { get; }
        uint[] LightWaveArray { get; }
        uint[,] RainbowArray { get; }
        int MaxStarlitCount { get; }
        void InitLedDynamicParam();
        void SetVirtualLedEffectEventTriger(DeviceBase device);
        bool SetLedFrame(DeviceBase device, int regionSortId, int interval, object obj);
        bool TurnAllLedOff();
    }

    public interface ILedV2 { }

    public interface ICustomLed { }

    public interface ILightModeV2 { }

    public interface IDpiLed
    {
        LedEffectIndex[] DpiLedEffect { get; }
    }

    public interface ISupportLedDelayAdiust
    {
        /// <summary>
        /// LED frame interval in ms used by LedController instead of its default 40.
        /// </summary>
        int Interval { get; }
    }
}
