/*
 * Wireless variant of TM230G: it keeps all of TM230G's behaviour but reports JmDevType 0, as the
 * dongle does, and stores a dongle name and path for callers.
 */
namespace BelteTor
{
    public class TM230GWL : TM230G, IWireless
    {
        private string _dongleName;
        private string _donglePath;

        public TM230GWL() : base()
        {
        }

        public TM230GWL(object obj) : base(obj)
        {
        }

        public override byte JmDevType
        {
            get
            {
                return 0;
            }
        }

        public string DongleName { get => _dongleName; set => _dongleName = value; }
        public string DonglePath { get => _donglePath; set => _donglePath = value; }
    }
}
