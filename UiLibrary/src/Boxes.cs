namespace UiLibrary
{
    /// <summary>
    /// The command parameters of the settings radios ({Binding Value, Source={x:Static Boxes.minBox}}):
    /// the name of the exit mode (ExitModeIndex) or theme (ThemeColorIndex) each radio picks.
    /// </summary>
    public static class Boxes
    {
        public static readonly Box minBox = new Box("Minimised");
        public static readonly Box exitBox = new Box("Exit");
        public static readonly Box darkBox = new Box("Dark");
        public static readonly Box lightBox = new Box("Light");

        public class Box
        {
            public Box(string value)
            {
                Value = value;
            }

            public string Value { get; }
        }
    }
}
