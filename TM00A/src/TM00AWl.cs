/*
 * Wireless variant of the TM00A device: it reports 0x00 as its device type byte, keeps a dongle
 * name and path in plain settable properties, and supplies a four-entry lookup table through
 * DictFullSpeed.
 */
using System.Collections.Generic;

namespace BelteTor
{
    public class TM00AWL : TM00A, IWireless
    {
        #region 属性

        public override byte JmDevType => 0x00;

        #endregion

        #region 构造

        public TM00AWL()
        {
        }

        public TM00AWL(object obj) : base(obj)
        {
        }

        #endregion

        #region 变量

        private string _dongleName;
        private string _donglePath;

        #endregion

        #region 属性

        /// <summary>
        /// Each key multiplied by its value gives 1000, e.g. 8 maps to 125 and 1 maps to 1000.
        /// DictFullSpeed returns this same instance on every call, so changes made through it
        /// persist for this device.
        /// </summary>
        private Dictionary<int, int> _dictFullSpeed = new Dictionary<int, int>
                                                        {
                                                            {8, 125},
                                                            {4, 250},
                                                            {2, 500},
                                                            {1, 1000},
                                                        };
        public override Dictionary<int, int> DictFullSpeed => _dictFullSpeed;

        public string DongleName
        {
            get => _dongleName;
            set => _dongleName = value;
        }
        public string DonglePath
        {
            get { return _donglePath; }
            set { _donglePath = value; }
        }
        #endregion
    }
}
