/*
 * Capsule kinds; Ritual uses their integer value to index the sell factor table.
 */
namespace Enums
{
    public enum CapsuleTypes
    {
        NORMAL,
        SILVER,
        GOLD,
        RED,
        BLACK,
    }
}
