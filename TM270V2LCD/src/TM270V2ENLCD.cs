/*
 * Defines the English-firmware keyboard variant, which hands the base class its own fixed ID pair
 * and shares the product name while reporting a distinct firmware name.
 */
namespace BelteTor
{
    public class TM270V2ENLCD : TM270V2LCD
    {
        public TM270V2ENLCD() : base(0x260D, 0x1151) { }

        public TM270V2ENLCD(object deviceObject) : base(0x260D, 0x1151, deviceObject) { }

        public override string ProductName
        {
            get
            {
                return "A980 PRO MAX";
            }
        }

        public override string FwProductName
        {
            get
            {
                return "A980 PRO MAX V2 EN";
            }
        }
    }
    
}
