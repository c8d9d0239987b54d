/*
 * Two effect kinds: enumEffect_Partical is 0 and enumEffect_Combine follows as 1.
 */
namespace ZaldaDor.Framework
{
    public enum enumEffectType
    {
        enumEffect_Partical = 0,
        enumEffect_Combine,
    }
}
