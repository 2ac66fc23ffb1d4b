/*
 * Two storage modes: basic and museum.
 */
namespace Enums
{
    public enum StorageModeEnum
    {
        BASIC,
        MUSEUM,
    }
}
