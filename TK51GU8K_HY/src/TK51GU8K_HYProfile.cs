using System;

namespace BelteTor
{
    /// <summary>
    /// Profile of TK51GU8K_HY: the Hy travel keyboard defaults (one LED region, id 1).
    /// </summary>
    [Serializable]
    public class TK51GU8K_HYProfile : HyKeyboardTravelProfile
    {
        public TK51GU8K_HYProfile()
        {
            SetDefaultParam();
        }

        public TK51GU8K_HYProfile(int id, byte profileId, string name, bool isOnBoard) : base(id, profileId, name, isOnBoard)
        {
            SetDefaultParam();
        }

        public TK51GU8K_HYProfile(ProfileBase profile)
        {
            SetDefaultParam();
            Copy(profile);
        }
    }
}
