using System;

namespace BelteTor
{
    /// <summary>
    /// Profile of TK52L0078: the Hy travel keyboard defaults (one LED region, id 1).
    /// </summary>
    [Serializable]
    public class TK52L0078Profile : HyKeyboardTravelProfile
    {
        public TK52L0078Profile()
        {
            SetDefaultParam();
        }

        public TK52L0078Profile(int id, byte profileId, string name, bool isOnBoard) : base(id, profileId, name, isOnBoard)
        {
            SetDefaultParam();
        }

        public TK52L0078Profile(ProfileBase profile)
        {
            SetDefaultParam();
            Copy(profile);
        }
    }
}
