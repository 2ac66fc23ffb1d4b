namespace Constants
{
    /// <summary>
    /// Odds tables, all out of 10000: a roll of 0 to 9999 is checked against them.
    /// </summary>
    public static class Probability
    {
        /// <summary>
        /// Coin budget of one couch touch for each couch level, 0 to 10. Each draw takes 0 to 9999
        /// from it and drops a coin while it stays non-negative.
        /// </summary>
        public static readonly int[] coinDropProbabilities =
            new int[11] { 10000, 12000, 14000, 16000, 18000, 20000, 22000, 24000, 26000, 28000, 30000 };

        /// <summary>
        /// [couch level, coin kind]: a roll at or below the threshold gives at least that kind.
        /// Column 0 at 10000 is the fallback; higher levels give richer coins more often.
        /// </summary>
        public static readonly int[,] coinProbabilities = new int[11, 8] {
            { 10000, 4000, 2000,  800,  300,  100,  30,  10 },
            { 10000, 4500, 2300, 1000,  400,  150,  50,  15 },
            { 10000, 5000, 2600, 1200,  500,  200,  70,  20 },
            { 10000, 5500, 3000, 1400,  600,  250,  90,  30 },
            { 10000, 6000, 3400, 1700,  800,  300, 120,  40 },
            { 10000, 6500, 3800, 2000, 1000,  400, 150,  50 },
            { 10000, 7000, 4200, 2300, 1200,  500, 200,  70 },
            { 10000, 7500, 4600, 2600, 1400,  600, 250,  90 },
            { 10000, 8000, 5000, 3000, 1700,  800, 300, 120 },
            { 10000, 8500, 5500, 3500, 2000, 1000, 400, 150 },
            { 10000, 9000, 6000, 4000, 2500, 1200, 500, 200 }
        };

        /// <summary>
        /// [combo tier, boost]: one column for each CapsuleBoosts value before MAX. A roll at or
        /// below the threshold gives at least that boost. Tiers are the combo level less 1 plus
        /// the colour bonus, 0 to 6.
        /// </summary>
        public static readonly int[,] upgradesProbabilities = new int[7, 7] {
            { 10000, 2000,  500,  100,   20,    5,   1 },
            { 10000, 3000, 1000,  300,   80,   20,   5 },
            { 10000, 4000, 1500,  600,  200,   60,  15 },
            { 10000, 5000, 2500, 1000,  400,  150,  40 },
            { 10000, 6000, 3500, 1600,  700,  300, 100 },
            { 10000, 7000, 4500, 2500, 1200,  600, 250 },
            { 10000, 8000, 6000, 4000, 2000, 1000, 500 }
        };
    }
}
