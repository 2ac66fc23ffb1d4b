/*
 * Marks that can be set on a stored knight; NONE is zero and MAX gives the count.
 */
namespace Enums
{
    public enum FilterMarkEnum
    {
        NONE,
        STAR,
        SQUARE,
        HEART,
        CROSS,
        CIRCLE,
        OCTO,

        MAX,
    }
}
