
/*
 * Wireless variant of the mouse: it inherits every setting of the wired class, reports device type
 * 0x05 instead of 0x04, and stores the receiver's name and path for IWireless.
 */
namespace BelteTor
{
    /// <summary>
    /// 鼠标2.4G无线鼠标类
    /// </summary>
    public class TM00JWL : TM00J, IWireless
    {
        public TM00JWL() { }

        public TM00JWL(object obj) : base(obj)
        {

        }

        public override byte JmDevType
        {
            get { return 0x05; }
        }

        private string _dongleName;
        private string _donglePath;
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
    }
}
