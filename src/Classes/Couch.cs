/*
 * Tracks a saved couch level and turns it into random coin drops. Json.NET writes the private
 * field directly and bypasses the clamping setter, so UpdateData reruns that setter on the stored
 * value to reset an out-of-range level.
 */
namespace Classes
{
    using Godot;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    public class Couch
    {
        [JsonProperty]
        private int currentLevel;

        [JsonIgnore]
        public int CurrentLevel
        {
            get
            {
                return this.currentLevel;
            }
            set
            {
                // Any level outside the rows of coinDropProbabilities resets to 0 rather than
                // being clamped, so both -1 and Length become 0.
                if (value >= Constants.Probability.coinDropProbabilities.Length || value < 0)
                {
                    this.currentLevel = 0;
                }
                else
                {
                    this.currentLevel = value;
                }
            }
        }

        public Couch()
        {
            this.currentLevel = 0;
        }

        public void UpdateData()
        {
            CurrentLevel = this.currentLevel;
        }

        public List<int> DropCoin()
        {
            List<int> result = new List<int>();
            int chance = Constants.Probability.coinDropProbabilities[CurrentLevel];
            // Each pass subtracts a fresh random draw from chance and adds one coin while the
            // result stays non-negative, so a larger chance gives more coins on average and can
            // also give none.
            while ((chance -= Utils.Randomizer.Range(9999, 0)) >= 0)
            {
                int roll = Utils.Randomizer.Range(9999, 0);
                int i;
                // Scans columns from last to first and stops at the first threshold roll does not
                // exceed. Column 0 is the fallback, and the column index is the coin value.
                for (i = Constants.Probability.coinProbabilities.GetLength(1) - 1; i > 0 && roll > Constants.Probability.coinProbabilities[CurrentLevel, i]; --i) { }
                result.Add(i);
            }
            return result;
        }
    }
}
