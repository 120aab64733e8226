namespace CaldeLor.Pages
{
    /// <summary>
    /// The NC550 Pro headset page; only its key ids are used here (MenuKeyboard: the next and
    /// previous keys take no turbo).
    /// </summary>
    public class PageHeadsetNC550Pro
    {
        public static class KeyIndex
        {
            // No file gives the headset's key ids: chosen, above the keyboards' key ids.
            public const int ButtonNext = 0xF0;
            public const int ButtonPrevious = 0xF1;
        }
    }
}
