/*
 * Wireless variant of TK53P that adds settable dongle name and path strings for IWireless. All
 * device handling is inherited unchanged, and the Interval override returns the same 50 as the
 * base.
 */
using System.Windows;
using System.Windows.Controls;

using UsbHidDevice;

namespace BelteTor
{
    public class TK53PWL : TK53P, IWireless
    {
        private string _dongleName;
        private string _donglePath;
        public TK53PWL() : base()
        {
        }

        public TK53PWL(object obj) : base(obj)
        {

        }

        public string DongleName
        {
            get { return _dongleName; }
            set{_dongleName = value;}
        }

        public string DonglePath
        {
            get { return _donglePath; }
            set{_donglePath = value;}
        }

        public override int Interval
        {
            get { return 50; }
        }

        
    }
}
