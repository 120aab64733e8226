/*
 * Reuses the whole TM278D model for its wireless connection. It changes the device type to 0, the
 * value TM278DDongle also reports, stores the receiver's name and path for IWireless, and keeps
 * its own report-rate table.
 */
using System.Collections.Generic;

namespace BelteTor
{
    public class TM278DWL : TM278D, IWireless
    {
        public TM278DWL()
        {
            
        }
        public TM278DWL(object obj) : base(obj)
        {
            
        }
        public override byte JmDevType { get { return 0; } }
        public string DongleName { get => _dongleName; set => _dongleName = value; }
        public string DonglePath { get => _donglePath;  set => _donglePath = value; }

        string _dongleName;
        string _donglePath;

        private Dictionary<int, int> _dictFullSpeed = new Dictionary<int, int>() { { 1, 1000 }, { 2, 500 }, { 4, 250 }, { 8, 125 } };
        public override Dictionary<int, int> DictFullSpeed { get { return _dictFullSpeed; } }
    }
}
