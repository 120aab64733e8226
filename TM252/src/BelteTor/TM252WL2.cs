/*
 * A wireless variant of TM252 that passes 9741 and 4241 to its base and creates TM252ProfileWL
 * profiles. It keeps the IWireless dongle name and path as plain stored strings.
 */
using LanberioUtils;


namespace BelteTor
{
    public class TM252WL2 : TM252, IWireless
    {
        public TM252WL2()
            : base(9741, 4241)
        {
        }

        public TM252WL2(object obj)
            : base(9741, 4241, obj)
        {
            // Only this constructor sets profileDefalut; the parameterless one leaves it as the
            // base sets it.
            profileDefalut = new TM252ProfileWL();
        }

        public override ProfileBase NewProfile(int _id, byte _profileId, string _name, bool _isOnBoard)
        {
            return new TM252ProfileWL(_id, _profileId, _name, _isOnBoard);
        }

        #region IWireless接口

        private string dongleName;
        private string donglePath;

        public string DongleName
        {
            get { return dongleName; }
            set { dongleName = value; }
        }
        public string DonglePath
        {
            get { return donglePath; }
            set { donglePath = value; }
        }

        #endregion



    }
}
