/*
 * Wireless variant of TM275D that keeps its behaviour but reports JmDevType 1, stores the dongle's
 * name and path for IWireless, and supplies its own report-rate table.
 */
using System.Collections.Generic;

namespace BelteTor
{
    public class TM275DWL : TM275D, IWireless
    {
        private string _dongleName;
        private string _donglePath;
        /// <summary>
        /// Keys 1, 2, 4 and 8 give 1000, 500, 250 and 125, and keys 16, 32 and 64 give 2000, 4000
        /// and 8000; for example, key 4 yields 250.
        /// </summary>
        private Dictionary<int, int> _dictFullSpeed = new Dictionary<int, int>()
        {
            { 64, 8000 },
            { 32, 4000 },
            { 16, 2000 },
            { 1, 1000 },
            { 2, 500 },
            { 4, 250 },
            { 8, 125 }
        };
        public TM275DWL() : base() { }
        public TM275DWL(object obj) : base(obj) { }

        public override byte JmDevType
        {
            get
            {
                return 1;
            }
        }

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
        public override Dictionary<int, int> DictFullSpeed
        {
            get
            {
                return _dictFullSpeed;
            }
        }

    }
}
