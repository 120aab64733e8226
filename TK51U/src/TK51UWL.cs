
/*
 * Adds storage for a wireless receiver's name and path to the wired keyboard model, reusing all of
 * its constructors, layout, LED data and profile handling.
 */
namespace BelteTor
{
    public class TK51UWL : TK51U, IWireless
    {
        public TK51UWL() : base() { }
        public TK51UWL(object obj) : base(obj) { }

        private string _dongleName;
        public string DongleName { get => _dongleName; set => _dongleName = value; }

        private string _donglePath;
        public string DonglePath { get => _donglePath; set => _donglePath = value; }
    }
}
