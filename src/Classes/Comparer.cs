/*
 * Two comparers order Knight objects by LuckValue for any sort that takes an IComparer: one puts
 * the highest luck first, the other the lowest. Knights with equal luck compare as 0.
 */
using System.Collections.Generic;

namespace Classes
{
    public class CompareKnightByLuckDesc : IComparer<Knight>
    {
        public int Compare(Knight knight1, Knight knight2)
        {
            // The same reference, or two nulls, compares as equal. After that, a null knight ranks
            // after every non-null knight, so nulls end up last in the descending order.
            if (knight1 == knight2)
            {
                return 0;
            }
            if (knight1 == null)
            {
                return 1;
            }
            if (knight2 == null)
            {
                return -1;
            }

            // Sorts by LuckValue in descending order
            if (knight1.LuckValue > knight2.LuckValue)
            {
                return -1;
            }
            else if (knight2.LuckValue > knight1.LuckValue)
            {
                return 1;
            }

            return 0;
        }
    }

    public class CompareKnightByLuckAsc : IComparer<Knight>
    {
        public int Compare(Knight knight1, Knight knight2)
        {
            if (knight1 == knight2)
            {
                return 0;
            }
            // Here a null ranks before every non-null knight, the reverse of the descending
            // comparer, so nulls sort first.
            if (knight1 == null)
            {
                return -1;
            }
            if (knight2 == null)
            {
                return 1;
            }

            // Sorts by LuckValue in ascending order
            if (knight1.LuckValue > knight2.LuckValue)
            {
                return 1;
            }
            else if (knight2.LuckValue > knight1.LuckValue)
            {
                return -1;
            }

            return 0;
        }
    }
}
