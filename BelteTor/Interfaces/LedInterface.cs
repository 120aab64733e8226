using System.Collections.Generic;
using System.Windows;

namespace BelteTor
{
    /// <summary> ソフトウェア効果の新しいフレームの通知（LED画面が描き直す） </summary>
    public delegate void SetVirtualLedEffectEvent(DeviceBase device);

    public static partial class LedInterface
    {
        /// <summary> 各デバイスのSetVirtualLedEffectEventTrigerが出す </summary>
        public static event SetVirtualLedEffectEvent SetVirtualLedEffect;

        /// <summary> LedControllerの作業スレッドから呼ばれるので、画面のスレッドで知らせる </summary>
        public static void OnSetVirtualLedEffect(DeviceBase device)
        {
            SetVirtualLedEffectEvent handler = SetVirtualLedEffect;
            if (handler != null && Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(handler, device);
            }
        }

        /// <summary> Hyのプロファイルの各LED領域の設定をデバイスから読む </summary>
        public static bool GetLedParam(HyDeviceBase device, byte profileId, ref List<ProfileLedParam> ledParams)
        {
            return device.ReadLedParams(profileId, ledParams);
        }
    }
}
