using Godot;

namespace Constants
{
    /// <summary>
    /// Data table about coins, museum income, selling and the ritual scene
    /// </summary>
    public static class GameData
    {
        /// <summary>
        /// Worth of each coin kind dropped by the couch; kinds above 5 are items, not coins.
        /// </summary>
        public static readonly float[] coinValues =
            new float[8] { 0.1f, 0.2f, 0.5f, 1f, 2f, 5f, 10f, 50f };

        /// <summary>
        /// [rank, 2]: lowest and highest museum income a minute for each KnightRankEnum value
        /// before MAX.
        /// </summary>
        public static readonly int[,] knightEarnings = new int[34, 2] {
            { 1, 2 }, { 2, 4 }, { 3, 6 }, { 5, 10 }, { 7, 14 },
            { 10, 20 }, { 20, 40 }, { 30, 60 }, { 50, 100 }, { 70, 140 },
            { 100, 200 }, { 200, 400 }, { 300, 600 }, { 500, 1000 }, { 700, 1400 },
            { 1000, 2000 }, { 2000, 4000 }, { 3000, 6000 }, { 5000, 10000 }, { 7000, 14000 },
            { 10000, 20000 }, { 20000, 40000 }, { 30000, 60000 }, { 50000, 100000 }, { 70000, 140000 },
            { 100000, 200000 }, { 200000, 400000 }, { 300000, 600000 }, { 500000, 1000000 }, { 700000, 1400000 },
            { 1000000, 2000000 }, { 2000000, 4000000 }, { 3000000, 6000000 }, { 5000000, 10000000 }
        };

        /// <summary>
        /// Museum income factor for each CapsuleTypes value
        /// </summary>
        public static readonly float[] knightCapsuleMuseumFactor =
            new float[5] { 1f, 2f, 3f, 4f, 5f };

        /// <summary>
        /// Sale value factor for each CapsuleTypes value
        /// </summary>
        public static readonly float[] knightCapsuleSellFactor =
            new float[5] { 1f, 2f, 4f, 8f, 16f };

        /// <summary>
        /// Positions of the four figurines on the 1080 x 1920 ritual scene: slots 0 to 2 are the
        /// sacrifices around the circle, slot 3 the knight to upgrade in its middle.
        /// </summary>
        public static readonly Vector2[] ritualKnightPositions = new Vector2[4] {
            new Vector2(270, 1000),
            new Vector2(540, 760),
            new Vector2(810, 1000),
            new Vector2(540, 1100)
        };

        /// <summary>
        /// Tilt in degrees of the four ritual figurines, slot for slot with ritualKnightPositions.
        /// </summary>
        public static readonly float[] ritualKnightsRotations =
            new float[4] { -15f, 0f, 15f, 0f };
    }
}
