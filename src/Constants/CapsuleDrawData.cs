using Godot;

namespace Constants
{
    public static class CapsuleDrawData
    {
        /// <summary>
        /// Returns true if the given color is a bonus color
        /// </summary>
        public static bool IsBonusColor(int color)
        {
            // Only 0 to 3 are plain colours; a value on either side of that range counts as a
            // bonus colour.
            if(color < 0 || color > 3)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns 1 if color is a green plus, 2 if it is a green minus and 0 otherwise
        /// </summary>
        public static int GetColorBonus(int color)
        {
            // Below-range values give 2 and above-range values give 1. In-range values give 0,
            // which agrees with IsBonusColor returning false.
            if(color < 0)
            {
                return 2;
            }
            else if(color > 3)
            {
                return 1;
            }
            return 0;
        }

        public static readonly Vector2 endPosition = new Vector2(940, 100);

        public static readonly Vector2 size = new Vector2(24, 24);

        public const float offset = 200;

        public const int columnNumber = 5;

        /// <summary>
        /// Each height is 200 times the row count at the same index: 1 row gives 200, 20 rows give
        /// 4000.
        /// </summary>
        public static readonly float[] panelHeight = new float[] { 200, 400, 1000, 2000, 4000 };

        /// <summary>
        /// With columnNumber at 5, these rows hold 5, 10, 25, 50 and 100 cells.
        /// </summary>
        public static readonly int[] rowNumbers = new int[] { 1, 2, 5, 10, 20 };
    }
}
