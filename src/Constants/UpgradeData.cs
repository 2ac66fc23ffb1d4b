using Godot;
using System.Diagnostics.CodeAnalysis;

namespace Constants
{
    /// <summary>
    /// Data table about the game's upgrades
    /// </summary>
    public static class UpgradeData
    {
        /// <summary>
        /// Maximum storage size a player can store
        /// </summary>
        public const int maxStorageSize = 100;

        /// <summary>
        /// Gives the max upgrade level for the given upgradeType
        /// </summary>
        public static int GetMaxUpgradeLevel(Enums.UpgradeType upgradeType, int optionnalIndex = 0)
        {
            // The maximum level is the length of the matching price array, one price per
            // purchasable level. Each value table holds one more entry than that, with index 0
            // being the value before any purchase.
            switch (upgradeType)
            {
                // Ten prices against 11 piggyBankSizes, so levels run 0 to 10. Prices grow tenfold
                // from 100 to 1e11, which a double holds exactly.
                case Enums.UpgradeType.PIGGYBANK:
                    return piggyUpgradePrice.Length;
                // Ten prices. Couch resets any level outside coinDropProbabilities to 0, so
                // reaching level 10 needs that table to hold at least 11 entries.
                case Enums.UpgradeType.COUCH:
                    return couchUpgradePrice.Length;
                // Five prices against 6 dispenserSpeed values; level 5 gives a speed of 10.
                case Enums.UpgradeType.DISPENSER_SPEED:
                    return dispenserUpgradePrice.Length;
                // Five prices against 6 dispenserBuyNumber values; level 3 buys 25.
                case Enums.UpgradeType.DISPENSER_MULTI:
                    return dispenserMultiPrice.Length;
                // A single price, so the only levels are 0 and 1.
                case Enums.UpgradeType.DISPENSER_AUTO:
                    return dispenserAutoSellPrice.Length;
                // Five prices, each 100 times the one before, from 1e5 to 1e13.
                case Enums.UpgradeType.DISPENSER_COMBO:
                    return dispenserComboPrice.Length;
                // A single price, so the only levels are 0 and 1.
                case Enums.UpgradeType.DISPENSER_COMBO_PROPA:
                    return dispenserComboPropaPrice.Length;
                // Five prices against 6 museumSizes values. Here the level equals the museum size.
                case Enums.UpgradeType.MUSEUM:
                    return museumUpgradePrice.Length;
                // A single price; museumOptimize holds false at level 0 and true at level 1.
                case Enums.UpgradeType.MUSEUM_AUTO:
                    return museumAutoPrice.Length;
                // Ten prices against 11 ritualProbabilities, which rise by 5 per level from 5 to
                // 50, then jump to 60 at level 10.
                case Enums.UpgradeType.RITUAL_BOOST:
                    return ritualProbaUpgradePrice.Length;
                // Ten prices against 11 ritualDiscounts, falling from 1.0 at level 0 to 0.005 at
                // level 10.
                case Enums.UpgradeType.RITUAL_DISCOUNT:
                    return ritualDiscountUpgradePrice.Length;
                // Ten prices against 11 storageNumbers, from 1 to 12; the last step adds two
                // storages.
                case Enums.UpgradeType.STORAGE_NUMBER:
                    return storageUpgradePrice.Length;
                // Ten prices against 11 storageSizes, from 30 to 100; the last size equals
                // maxStorageSize.
                case Enums.UpgradeType.STORAGE_SIZE:
                    return storageSizeUpgradePrice.Length;
                // -1 lies below every valid level, since levels start at 0.
                default:
                    return -1;
            }
        }

        #region Price arrays

        /// <summary>
        /// Prices of the couch upgrades
        /// </summary>
        public static readonly double[] couchUpgradePrice = 
            new double[10]{ 20, 50, 100, 200, 500, 1000, 2000, 4000, 8000, 15000 };

        /// <summary>
        /// Prices of the storage upgrades
        /// </summary>
        public static readonly double[] storageUpgradePrice = 
            new double[10] { 100, 500, 1000, 5000, 10000, 50000, 100000, 500000, 1000000, 5000000 };

        /// <summary>
        /// Prices of storage size upgrades
        /// </summary>
        public static readonly double[] storageSizeUpgradePrice = 
            new double[10] { 10, 50, 100, 500, 1000, 5000, 10000, 50000, 100000, 500000 };

        /// <summary>
        /// Prices for museum upgrades
        /// </summary>
        public static readonly double[] museumUpgradePrice = 
            new double[5] { 10, 100, 500, 1000, 5000 };

        /// <summary>
        /// Prices for museum auto upgats
        /// </summary>
        public static readonly double[] museumAutoPrice = new double[] { 50000 };

        /// <summary>
        /// Prices for piggy bank upgrades
        /// </summary>
        public static readonly double[] piggyUpgradePrice =
            new double[10] { 100, 1000, 10000, 100000, 1000000, 10000000, 100000000, 1000000000, 10000000000, 100000000000 };

        /// <summary>
        /// Prices for dispenser speed upgrades
        /// </summary>
        public static readonly double[] dispenserUpgradePrice = 
            new double[5]{ 50, 100, 500, 1000, 5000 };
        
        /// <summary>
        /// Prices for dispenser multi buy upgrades
        /// </summary>
        public static readonly double[] dispenserMultiPrice = 
            new double[5] { 1000, 5000, 10000, 50000, 100000 };

        /// <summary>
        /// Prices for avutomatic selling upgrade
        /// </summary>
        public static readonly double[] dispenserAutoSellPrice = 
            new double[1]{ 10000 };

        /// <summary>
        /// Prices for combo upgrates
        /// </summary>
        public static readonly double[] dispenserComboPrice = 
            new double[5]{ 100000, 10000000, 1000000000, 100000000000, 10000000000000 };

        /// <summary>
        /// Prices for combo probability upgrades
        /// </summary>
        public static readonly double[] dispenserComboPropaPrice =
            new double[1]{ 1000000000 };

        /// <summary>
        /// Prices for ritual discount upgrades
        /// </summary>
        public static readonly double[] ritualDiscountUpgradePrice = 
            new double[10] { 1000, 10000, 100000, 1000000, 10000000, 1000000000, 10000000000, 100000000000, 1000000000000, 10000000000000 };

        /// <summary>
        /// Price for ritual probability upgrades
        /// </summary>
        public static readonly double[] ritualProbaUpgradePrice = 
            new double[10] { 1000, 10000, 100000, 1000000, 10000000, 1000000000, 10000000000, 100000000000, 1000000000000, 10000000000000 };

        #endregion

        #region Level values

        /// <summary>
        /// Lengths of each number in a progress bar with 5 levels
        /// </summary>
        public static readonly float[] level5Bar = new float[] { 0, 1.05f, 2f, 3f, 3.95f, 5f };

        /// <summary>
        /// Lengths of each number in a progress bar with 10 levels
        /// </summary>
        public static readonly float[] level10Bar = new float[] { 0, 1.15f, 2.1f, 3.05f, 4.05f, 5, 5.95f, 6.95f, 7.9f, 8.85f, 10 };

        /// <summary>
        /// Numbers of storages a player will unlock
        /// </summary>
        public static readonly int[] storageNumbers = 
            new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 12 };

        /// <summary>
        /// Sizes of storage a player will unlock
        /// </summary>
        public static readonly int[] storageSizes = 
            new int[] { 30, 35, 40, 45, 50, 55, 60, 70, 80, 90, 100 };

        /// <summary>
        /// Dispenser speeds for each upgrade
        /// </summary>
        public static readonly float[] dispenserSpeed = 
            new float[] { 1f, 2f, 3f, 5f, 7.5f, 10f };

        /// <summary>
        /// Number of knights to buy for each upgrade
        /// </summary>
        public static readonly int[] dispenserBuyNumber = 
            new int[] { 1, 5, 10, 25, 50, 100 };

        /// <summary>
        /// Size of the museum for each upgrades
        /// </summary>
        public static readonly int[] museumSizes = 
            new int[] { 0, 1, 2, 3, 4, 5 };

        /// <summary>
        /// Size of the piggy bank for each upgrades
        /// </summary>
        public static readonly double[] piggyBankSizes = 
            new double[] { 5, 10, 100, 1000, 10000, 100000, 1000000, 10000000, 100000000, 1000000000, 10000000000 };

        /// <summary>
        /// Is museum optimized
        /// </summary>
        public static readonly bool[] museumOptimize = new bool[] { false, true };

        /// <summary>
        /// Rituals probabilities for each upgrade
        /// </summary>
        public static readonly int[] ritualProbabilities = 
            new int[] { 5, 10, 15, 20, 25, 30, 35, 40, 45, 50, 60 };

        /// <summary>
        /// Ritual discoutns for each upgrade
        /// </summary>
        public static readonly double[] ritualDiscounts = 
            new double[] { 1.0, 0.75, 0.5, 0.25, 0.1, 0.075, 0.05, 0.025, 0.01, 0.0075, 0.005 };

        #endregion
    }
}
