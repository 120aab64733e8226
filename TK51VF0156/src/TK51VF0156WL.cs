/*
 * Subclasses TK51VF0156 for wireless use: stores a settable dongle name and device path, and
 * reports that sleep time can be adjusted.
 */
namespace BelteTor
{
    public class TK51VF0156WL : TK51VF0156, IWireless
    {
        private string _dongleName;
        public string DongleName { get { return _dongleName; } set { _dongleName = value; } }

        private string _donglePath;//無線連接時，dongle的設備路徑
        public string DonglePath { get { return _donglePath; } set { _donglePath = value; } }

        public TK51VF0156WL()
        {
        }
        public TK51VF0156WL(object obj) : base(obj)
        {
            return;
        }

        /// <summary>
        /// Fixed at true here, whatever the base class returns.
        /// </summary>
        public override bool IsSuppportAdjustSleepTime => true;
    }
}
