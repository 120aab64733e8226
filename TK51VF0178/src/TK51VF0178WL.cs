/*
 * Extends the TK51VF0178 device with the wireless data required by IWireless, the dongle's name
 * and path, and reports that its sleep time can be adjusted.
 */
using static BelteTor.TK51VF0178;

namespace BelteTor
{
    public class TK51VF0178WL : TK51VF0178, IWireless
    {
        private string _dongleName;
        private string _donglePath;

        public TK51VF0178WL() : base() { }

        public TK51VF0178WL(object obj) : base(obj) { }

        /// <summary>
        /// Neither constructor assigns the dongle name or path, so both stay null until set.
        /// </summary>
        public string DongleName { get { return _dongleName; } set { _dongleName = value; } }

        public string DonglePath { get { return _donglePath; } set { _donglePath = value; } }

        /// <summary>
        /// 无线连接模式进入sleep时间是否可调
        /// </summary>
        public override bool IsSuppportAdjustSleepTime { get { return true; } }
    }
}
