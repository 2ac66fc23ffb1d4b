/*
 * Error codes; NO_ERROR is zero and therefore the enum's default value.
 */
namespace Enums
{
    public enum GameErrors
    {
        NO_ERROR,
        NO_SPACE,
        NO_MONEY,
        MISSING_KNIGHT,
        NO_RITUAL,
    }
}
