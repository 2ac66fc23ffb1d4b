/*
 * Defines the color tables read by display code, each parsed from hex strings by Godot's Color
 * constructor when the class is first used. The tables indexed by rarity hold five entries each.
 * readonly fixes only the array references, so writing an element changes it for every reader.
 */
using Godot;

namespace Constants
{
    public static class ColorData
    {
        /// <summary>
        /// Five rows of six cape colors, read as [row, column]. Rows after the first end with one
        /// repeated filler literal, so a column past a row's own colors returns that filler instead
        /// of throwing.
        /// </summary>
        public static readonly Color[,] capeColors = new Color[,] {
            { new Color("#ad8954"), new Color("#66593a"), new Color("#8c8c47"), new Color("#382107"), new Color("#686868"), new Color("#914F34") },
            { new Color("#8596ff"), new Color("#529f56"), new Color("#fcffa7"), new Color("#785c76"), new Color("#732013"), new Color("#000000") },
            { new Color("#ffa1f6"), new Color("#c40000"), new Color("#2239ff"), new Color("#199225"), new Color("#fcff06"), new Color("#000000") },
            { new Color("#9000ff"), new Color("#420000"), new Color("#ff5d00"), new Color("#21D9EA"), new Color("#000000"), new Color("#000000") },
            { new Color("#ffffff"), new Color("#0a0a0a"), new Color("#FFCB05"), new Color("#000000"), new Color("#000000"), new Color("#000000") }
        };

        /// <summary>
        /// A five-by-one two-dimensional array, so each entry is read as enchantColors[i, 0]; a
        /// second index other than 0 throws IndexOutOfRangeException.
        /// </summary>
        public static readonly Color[,] enchantColors = new Color[,] {
            { new Color("#ffffff") },
            { new Color("#21ff00") },
            { new Color("#004cff") },
            { new Color("#e500ff") },
            { new Color("#ffbf00") }
        };

        /// <summary>
        /// Five colors for rarity indices 0 to 4; an index of 5 or more throws.
        /// </summary>
        public static readonly Color[] rarityColors = new Color[]{
            new Color("#111111"),
            new Color("#216307"),
            new Color("#022377"),
            new Color("#ff9100"),
            new Color("#a000ff")
        };

        /// <summary>
        /// Matches rarityColors except at index 0, so code that switches between the two tables
        /// changes only the lowest entry.
        /// </summary>
        public static readonly Color[] rarityEnchantColors = new Color[]{
            new Color("#ffffff"),
            new Color("#216307"),
            new Color("#022377"),
            new Color("#ff9100"),
            new Color("#a000ff")
        };

        /// <summary>
        /// Thirty-four rows of three colors, read as [rank, column]. The last nine rows, indices 25
        /// to 33, are identical, so those ranks all share one color set; a rank of 34 or more
        /// throws.
        /// </summary>
        public static readonly Color[,] rankColors = new Color[,]{
            {new Color("#c87037"), new Color("#dea987"), new Color("#502d16") },
            {new Color("#808080"), new Color("#b2b2b2"), new Color("#333333") },
            {new Color("#ff5800"), new Color("#000000"), new Color("#662400") },
            {new Color("#57322c"), new Color("#d6b3ae"), new Color("#b4746a") },
            {new Color("#c87f37"), new Color("#000000"), new Color("#503316") },
            {new Color("#e5e5e5"), new Color("#666666"), new Color("#999999") },
            {new Color("#ffce00"), new Color("#594800"), new Color("#f4e1a4") },
            {new Color("#cceee4"), new Color("#2f8e72"), new Color("#5bc8a8") },
            {new Color("#b6cee4"), new Color("#294e70"), new Color("#4582ba") },
            {new Color("#87deaa"), new Color("#16502d"), new Color("#2ca05a") },
            {new Color("#4d4d4d"), new Color("#808080"), new Color("#000000") },
            {new Color("#ce6c00"), new Color("#090501"), new Color("#683b08") },
            {new Color("#f4eed7"), new Color("#a0882c"), new Color("#d3bb5f") },
            {new Color("#d42300"), new Color("#ffbca3"), new Color("#3d1100") },
            {new Color("#00a454"), new Color("#a3ffd2"), new Color("#3dffa0") },
            {new Color("#a65fd3"), new Color("#160b28"), new Color("#432178") },
            {new Color("#ebeff5"), new Color("#4b6996"), new Color("#85c2b1") },
            {new Color("#d50000"), new Color("#ffebef"), new Color("#ff8585") },
            {new Color("#181892"), new Color("#b4b4f3"), new Color("#5d5de4") },
            {new Color("#006218"), new Color("#99e5bc"), new Color("#47d187") },
            {new Color("#77122d"), new Color("#f099b0"), new Color("#e2416c") },
            {new Color("#aad400"), new Color("#f7ffd6"), new Color("#e3ff70") },
            {new Color("#98a5f0"), new Color("#122178"), new Color("#1e39d2") },
            {new Color("#7cd1de"), new Color("#12434a"), new Color("#278b9b") },
            {new Color("#2f305e"), new Color("#b4b5da"), new Color("#7072b8") },
            {new Color("#eeaad1"), new Color("#811854"), new Color("#d52a8c") },
            {new Color("#eeaad1"), new Color("#811854"), new Color("#d52a8c") },
            {new Color("#eeaad1"), new Color("#811854"), new Color("#d52a8c") },
            {new Color("#eeaad1"), new Color("#811854"), new Color("#d52a8c") },
            {new Color("#eeaad1"), new Color("#811854"), new Color("#d52a8c") },
            {new Color("#eeaad1"), new Color("#811854"), new Color("#d52a8c") },
            {new Color("#eeaad1"), new Color("#811854"), new Color("#d52a8c") },
            {new Color("#eeaad1"), new Color("#811854"), new Color("#d52a8c") },
            {new Color("#eeaad1"), new Color("#811854"), new Color("#d52a8c") }
        };

        /// <summary>
        /// Five text colors, the same length as rarityColors.
        /// </summary>
        public static readonly Color[] textColors = new Color[] {
            new Color("#ffffff"),
            new Color("#00ff1c"),
            new Color("#2d68ff"),
            new Color("#ffaf05"),
            new Color("#d35eff")
        };

        /// <summary>
        /// Five entries, one more than rareCapsuleColors.
        /// </summary>
        public static readonly Color[] normalCapsuleColors = new Color[]{
            new Color("#b92424"),
            new Color("#40be37"),
            new Color("#ffeb41"),
            new Color("#5d83f2"),
            new Color("#d63af2")
        };

        /// <summary>
        /// Four entries, the same count as capsuleIconPaths in ResourcePaths.
        /// </summary>
        public static readonly Color[] rareCapsuleColors = new Color[]{
            new Color("#e0e0e0"),
            new Color("#ffc200"),
            new Color("#650000"),
            new Color("#07000e")
        };
    }
}
