/*
 * Window kinds for the interface, with NONE first so it is the default value.
 */
namespace Enums
{
    public enum UIWindowType
    {
        NONE,
        STORAGE,
        UPGRADE,
        KNIGHT_CARD,
        MULTIPLE_DRAW,
    }
}
