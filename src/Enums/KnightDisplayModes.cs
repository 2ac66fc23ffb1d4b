/*
 * Contexts in which a knight can be displayed.
 */
namespace Enums
{
    public enum KnightDisplayModes
    {
        DISPENSER,
        STORAGE,
        CAPSULE,
        MUSEUM,
        RITUAL,
    }
}
