/*
 * Sizes offered for a multiple capsule draw, from one up to one hundred.
 */
namespace Enums
{
    public enum CapsuleDrawSizes
    {
        DRAW_1,
        DRAW_5,
        DRAW_10,
        DRAW_25,
        DRAW_50,
        DRAW_100,
    }
}
