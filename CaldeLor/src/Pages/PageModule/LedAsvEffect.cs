using BelteTor;

namespace CaldeLor.Pages.PageModule
{
    /// <summary>
    /// An audio visualizer colour mode as the region page lists it: its position, effect and text.
    /// </summary>
    public class LedAsvEffect
    {
        public LedAsvEffect(int index, LedEffectIndex effect, string name)
        {
            Index = index;
            Effect = effect;
            Name = name;
        }

        public int Index { get; set; }

        public LedEffectIndex Effect { get; set; }

        public string Name { get; set; }
    }
}
