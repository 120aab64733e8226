using System;

namespace BelteTor
{
    /// <summary>
    /// Profile of TK51GU_NewIxrolin: the Hy travel keyboard defaults (one LED region, id 1).
    /// </summary>
    [Serializable]
    public class TK51GU_NewIxrolinProfile : HyKeyboardTravelProfile
    {
        public TK51GU_NewIxrolinProfile()
        {
            SetDefaultParam();
        }

        public TK51GU_NewIxrolinProfile(int id, byte profileId, string name, bool isOnBoard) : base(id, profileId, name, isOnBoard)
        {
            SetDefaultParam();
        }

        public TK51GU_NewIxrolinProfile(ProfileBase profile)
        {
            SetDefaultParam();
            Copy(profile);
        }
    }
}
