using System;
using System.Collections.Generic;

namespace BelteTor
{
    /// <summary>
    /// The travel part of the Tg devices (magnetic-switch keyboards, ITgTravel, V2, V3): the
    /// travel ranges each product gives and the global trigger, which the travel pages read
    /// through TgDevice.
    /// </summary>
    public abstract partial class TgDevice
    {
        #region 行程
        /// <summary> 行程の範囲と現在値（ReadTravelInformationが設定） </summary>
        public TgTravelInformation TgTravelParam { get; set; } = new TgTravelInformation();

        /// <summary> 行程の範囲（ITgTravelの商品が実装） </summary>
        public virtual TgTravelInformation InitTgTravelInformation()
        {
            return new TgTravelInformation();
        }

        /// <summary> 行程の範囲（ITgTravelV2/V3の商品が実装） </summary>
        public virtual TgTravelInformation InitTgTravelInformationV2()
        {
            return new TgTravelInformation();
        }

        /// <summary> 行程ページのキーのラベル（行程を持つ商品が実装） </summary>
        public virtual List<KeyTravelLabelParam> KeyTravelToLabelParam(int pageIndex)
        {
            return new List<KeyTravelLabelParam>();
        }

        /// <summary>
        /// Takes the travel ranges of a magnetic-switch keyboard (ITgTravel from
        /// InitTgTravelInformation, V2 and V3 from InitTgTravelInformationV2), with the global
        /// trigger at its default. The device's own trigger height is not read: the transport has
        /// no Global Key Trigger Height command yet.
        /// </summary>
        public bool ReadTravelInformation()
        {
            TgTravelInformation info = (this is ITgTravelV2 || this is ITgTravelV3) ? InitTgTravelInformationV2() : InitTgTravelInformation();
            if (info.Single_Step > 0)
            {
                info.GlobalTravel = info.Short_GlobalTravel = (int)Math.Round(info.DefaultGlobalTravel / info.Single_Step);
            }
            TgTravelParam = info;
            return true;
        }
        #endregion
    }

    /// <summary>
    /// Travel ranges of a magnetic-switch keyboard in mm (min, max, step of the global, single-key
    /// and rapid-trigger settings), the defaults, and the global trigger in steps of Single_Step
    /// (GlobalTravel for ITgTravel, Short_GlobalTravel for V2 and V3), and the travel setting of
    /// each key.
    /// </summary>
    public class TgTravelInformation
    {
        public double Global_Min { get; set; }
        public double Global_Max { get; set; }
        public double Global_Step { get; set; }
        public double Single_Min { get; set; }
        public double Single_Max { get; set; }
        public double Single_Step { get; set; }
        public double RT_Min { get; set; }
        public double RT_Max { get; set; }
        public double RT_Step { get; set; }
        public double DefaultRtTravel_Pressed { get; set; }
        public double DefaultRtTravel_Release { get; set; }
        public double DefaultGlobalTravel { get; set; }
        public int GlobalTravel { get; set; }
        public int Short_GlobalTravel { get; set; }

        /// <summary> キーごとの行程設定 </summary>
        public List<TgTravelKeyParam> TgTravelKeyParams { get; set; } = new List<TgTravelKeyParam>();
    }
}
