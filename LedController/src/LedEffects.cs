/*
 * Declares the LedEffects class, which has no members and no behaviour.
 */
namespace BelteTor
{
    public class LedEffects
    {
    }
}
