/*
 * Wireless variant of TM228. It adds a settable dongle name and path, both null until assigned,
 * and otherwise constructs exactly like TM228.
 */
namespace BelteTor
{
    public class TM228WL : TM228, IWireless
    {
        private string _dongleName = null;
        private string _donglePath = null;

        public TM228WL() : base() { }
        public TM228WL(object obj) : base(obj) { }

        public string DongleName { get => _dongleName; set => _dongleName = value; }
        public string DonglePath { get => _donglePath; set => _donglePath = value; }
    }
}
