/*
 * Sprite layers of a knight with BASE first; SPRITE_COUNT equals eleven.
 */
namespace Enums
{
    public enum KnightSpriteEnum
    {
        BASE,

        BODY,
        FACE,
        ARMOR,
        CAPE,
        CAPE_COLOR,
        HELMET,
        RIGHT_HAND,
        RIGHT_HAND_ENCHANT,
        LEFT_HAND,
        LEFT_HAND_ENCHANT,

        SPRITE_COUNT,
    }
}
