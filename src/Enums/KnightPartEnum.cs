/*
 * Knight parts. PART_COUNT sits before SHINYNESS and NONE, and Ritual loops only up to NAME.
 */
namespace Enums
{
    public enum KnightPartEnum
    {
        BODY,
        FACE,
        ARMOR,
        CAPE,
        HELMET,
        MAIN_HAND,
        MAIN_ENCHANT,
        OFF_HAND,
        OFF_ENCHANT,
        NAME,
        TRAIT,
        TITLE,
        PEDESTAL,
        PART_COUNT,

        SHINYNESS,
        NONE,
    }
}
