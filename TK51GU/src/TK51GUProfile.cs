using System;

namespace BelteTor
{
    /// <summary>
    /// Profile of TK51GU: the Hy travel keyboard defaults (one LED region, id 1).
    /// </summary>
    [Serializable]
    public class TK51GUProfile : HyKeyboardTravelProfile
    {
        public TK51GUProfile()
        {
            SetDefaultParam();
        }

        public TK51GUProfile(int id, byte profileId, string name, bool isOnBoard) : base(id, profileId, name, isOnBoard)
        {
            SetDefaultParam();
        }

        public TK51GUProfile(ProfileBase profile)
        {
            SetDefaultParam();
            Copy(profile);
        }
    }
}
