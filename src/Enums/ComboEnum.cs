/*
 * Line directions that a combo can take: rows, columns and both diagonals.
 */
namespace Enums
{
    public enum ComboEnum
    {
        HORIZONTAL,
        VERTICAL,
        LEFT_DIAGONAL,
        RIGHT_DIAGONAL,
    }
}
