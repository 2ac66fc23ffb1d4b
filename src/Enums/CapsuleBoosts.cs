/*
 * Capsule boost kinds, with rarity and rank entries interleaved; MAX gives their count.
 */
namespace Enums
{
    public enum CapsuleBoosts
    {
        RARITY_0,
        RARITY_1,
        RANK_0,
        RARITY_2,
        RANK_1,
        RARITY_3,
        RANK_2,

        MAX,
    }
}
