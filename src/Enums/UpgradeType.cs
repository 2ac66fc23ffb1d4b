/*
 * Upgrade kinds grouped by area: couch, museum, piggybank, dispenser, ritual and storage. NONE
 * comes after the last group.
 */
namespace Enums
{
    public enum UpgradeType
    {
        COUCH,

        MUSEUM,
        MUSEUM_AUTO,

        PIGGYBANK,

        DISPENSER_SPEED,
        DISPENSER_MULTI,
        DISPENSER_AUTO,
        DISPENSER_COMBO,
        DISPENSER_COMBO_PROPA,

        RITUAL_BOOST,
        RITUAL_DISCOUNT,

        STORAGE_NUMBER,
        STORAGE_SIZE,

        NONE,
    }
}
