/*
 * Extends TK51VLed and implements IWireless, adding two string properties for a dongle name and
 * path that are kept exactly as assigned.
 */
namespace BelteTor
{
    public class TK51VLedWL : TK51VLed, IWireless
    {
        private string dongleName;

        private string donglePath;

        public TK51VLedWL()
            : base()
        {
        }

        /// <summary>
        /// Passes obj directly to the base constructor and adds no handling of its own.
        /// </summary>
        public TK51VLedWL(object obj)
            : base(obj)
        {
        }

        /// <summary>
        /// Neither accessor validates, so null or empty values are stored and returned unchanged;
        /// DonglePath behaves the same way.
        /// </summary>
        public string DongleName
        {
            get
            {
                return dongleName;
            }
            set
            {
                dongleName = value;
            }
        }

        public string DonglePath
        {
            get
            {
                return donglePath;
            }
            set
            {
                donglePath = value;
            }
        }
    }
}
