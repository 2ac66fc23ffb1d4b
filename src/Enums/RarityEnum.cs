/*
 * Rarity levels. COMMON is zero, and MAX (5) is the starting minimum in Ritual.
 */
namespace Enums
{
    public enum RarityEnum
    {
        COMMON,
        UNCOMMON,
        EPIC,
        LEGENDARY,
        MYTHICAL,

        MAX,
        NONE
    }
}
