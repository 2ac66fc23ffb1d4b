/*
 * Ticket kinds. Shiny, best-of and rarity tickets come in four levels each, rank tickets in three,
 * and the ritual probability tickets in four.
 */
namespace Enums
{
    public enum TicketType
    {
        SHINY_UP_0,
        SHINY_UP_1,
        SHINY_UP_2,
        SHINY_UP_3,
        BEST_OF_0,
        BEST_OF_1,
        BEST_OF_2,
        BEST_OF_3,
        RARITY_UP_0,
        RARITY_UP_1,
        RARITY_UP_2,
        RARITY_UP_3,
        RANK_UP_0,
        RANK_UP_1,
        RANK_UP_2,
        RITUAL_FREE,
        RITUAL_PROBA_UP_0,
        RITUAL_PROBA_UP_1,
        RITUAL_PROBA_UP_2,
        RITUAL_PROBA_UP_3,
    }
}
