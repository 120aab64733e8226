/*
 * Wireless variant of the mouse. It inherits all TM00P behaviour and reports JmDevType 5, the same
 * as TM00PDongle. DongleName and DonglePath are plain settable strings with no checks. It declares
 * its own report-rate table, separate from the private one in TM00P but holding the same seven
 * entries, and returns it from DictFullSpeed.
 */
using System;
using System.Collections.Generic;

namespace BelteTor
{
    public class TM00PWL : TM00P, IWireless
    {
        private Dictionary<Int32, Int32> _dictFullSpeed = new Dictionary<int, int>()
        {
            {(int)USB_SPEED.SPEED_125, 125},
            {(int)USB_SPEED.SPEED_250, 250},
            {(int)USB_SPEED.SPEED_500, 500},
            {(int)USB_SPEED.SPEED_1000, 1000},
            {(int)USB_SPEED.SPEED_2000, 2000},
            {(int)USB_SPEED.SPEED_4000, 4000},
            {(int)USB_SPEED.SPEED_8000, 8000}
        };

        private string _dongleName;
        private string _donglePath;

        public TM00PWL() : base()
        {
        }

        public TM00PWL(object obj) : base(obj)
        {
        }

        public override byte JmDevType
        {
            get
            {
                return 5;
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
            get { return _dictFullSpeed; }
        }
    }
}
