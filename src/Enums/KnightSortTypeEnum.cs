/*
 * Sort orders for stored knights; StorageBox.Sort acts only on the rarity orders.
 */
namespace Enums
{
    public enum KnightSortTypeEnum
    {
        RARITY_ASC,
        RARITY_DESC,
        NAME_ASC,
        NAME_DESC,
    }
}
