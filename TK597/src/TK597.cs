namespace BelteTor
{
    /// <summary>
    /// The keyboard whose profile is TK597Profile. No file of this product gives its product id
    /// or tables; it creates its profiles from TK597Profile.
    /// </summary>
    public class TK597 : TgKeyboard
    {
        public override string ProductName { get { return "TK597"; } }

        public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {
            return new TK597Profile(id, profileId, name, isOnBoard);
        }

        public override ProfileBase CreateProfile(ProfileBase profile)
        {
            return new TK597Profile(profile);
        }
    }
}
