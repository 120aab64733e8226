/*
 * Adds receiver bookkeeping to the English variant: two plain settable strings record the dongle
 * behind which it is reached, and a per-instance table replaces the inherited speed table.
 */
using System.Collections.Generic;

namespace BelteTor
{
    public class TM270V2ENLCDWL : TM270V2ENLCD, INearLink, IWireless
    {
        private string _dongleName;
        private string _donglePath;

        public TM270V2ENLCDWL() : base() { }

        public TM270V2ENLCDWL(object obj) : base(obj) { }

        public string DongleName
        {
            get { return _dongleName; }
            set { _dongleName = value; }
        }

        public string DonglePath
        {
            get { return _donglePath; }
            set { _donglePath = value; }
        }

        /// <summary>
        /// The keys are single bits, and each value halves as the key doubles from 0x02 to 0x10;
        /// 0x20 has no entry, so looking it up fails.
        /// </summary>
        private Dictionary<int, int> _dictHighSpeed = new Dictionary<int, int>()
        {
            { 0x02, 4000 },
            { 0x04, 2000 },
            { 0x08, 1000 },
            { 0x10, 500 },
            { 0x40, 125 }
        };
        public override Dictionary<int, int> DictHighSpeed
        {
            get { return _dictHighSpeed; }
        }
    }
}
