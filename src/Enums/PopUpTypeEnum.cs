/*
 * Pop-up kinds, with NONE last for when no pop-up is shown.
 */
namespace Enums
{
    public enum PopUpTypeEnum
    {
        ERROR,
        CHOICE,
        FILTER,
        BOX_LIST,
        NONE,
    }
}
