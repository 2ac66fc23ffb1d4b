/*
 * Knight ranks from WOOD up to TRUE_PERFECTONE, in ascending order.
 */
namespace Enums
{
    public enum KnightRankEnum
    {
        WOOD,
        TIN,
        COPPER,
        IRON,
        BRONZE,
        SILVER,
        GOLD,
        PLATINUM,
        MITHRIL,
        ORICHALCUM,
        OBSIDIAN,
        AMBER,
        PEARL,
        CORAL,
        JADE,
        AMETHIST,
        DIAMOND,
        RUBY,
        SAPPHIRE,
        EMERLAD,
        GARNET,
        PERIDOT,
        TANZANITE,
        AQUAMARINE,
        ALEXANDRITE,
        TOURMALINE,
        SUPERIST,
        GREATIRE,
        WONDERDOT,
        AWESOMITE,
        HYPERALD,
        MEGAMOND,
        PERFECTONE,
        TRUE_PERFECTONE,

        /// <summary>
        /// Equals 34, the number of ranks declared before it, so it can serve as a count or as an
        /// upper bound.
        /// </summary>
        MAX,
    }
}
