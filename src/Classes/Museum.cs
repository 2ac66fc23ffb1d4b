/*
 * Museum keeps knights in numbered slots and fills a capped piggy bank with passive money earned
 * per elapsed minute. Newtonsoft.Json saves the key fields, while the JsonIgnore limits are
 * rebuilt from the UpgradeData tables by the level setters. After loading, UpdateData must run to
 * recompute those limits and credit the offline income. GetPiggyMoney settles pending income
 * before emptying the bank.
 */
using System.Collections.Generic;
using Constants;
using Godot;
using Newtonsoft.Json;

namespace Classes
{
    public class Museum
    {
        [JsonProperty] private Dictionary<int, Knight> knights; // key data
        [JsonIgnore] private int knightLimit; // calculated
        [JsonProperty] private int museumLevel; // key data
        [JsonProperty] private int optimzeLevel;
        [JsonProperty] private double piggyMoney;
        [JsonProperty] private int piggyLevel; // key data
        [JsonProperty] private System.DateTime lastMoneyRecover;
        [JsonIgnore] private double piggyBankLimit; // calculated

        [JsonIgnore] public int KnightLimit => knightLimit;
        [JsonIgnore] public double PiggyBankLimit => piggyBankLimit;
        [JsonIgnore] public double PiggyMoney => piggyMoney;

        // update museum size and limits
        [JsonIgnore]
        public int MuseumLevel
        {
            set
            {
                // Out-of-range levels fall back to 0 instead of throwing, so with three museum
                // sizes a saved level of 3 becomes level 0.
                if (value < 0 || value >= UpgradeData.museumSizes.Length)
                    museumLevel = 0;
                else
                    museumLevel = value;

                // knightLimit is set only here, so this setter must run before slot access works;
                // with the limit at 0, every GetKnight returns null.
                knightLimit = UpgradeData.museumSizes[museumLevel];
            }
            get => museumLevel;
        }

        // update piggy bank upgrade and limits
        [JsonIgnore]
        public int PiggyBankLevel
        {
            set
            {
                if (value < 0 || value >= UpgradeData.piggyBankSizes.Length)
                    piggyLevel = 0;
                else
                    piggyLevel = value;

                piggyBankLimit = UpgradeData.piggyBankSizes[piggyLevel];
            }
            get => piggyLevel;
        }

        [JsonIgnore]
        public int OptimizeLevel
        {
            set
            {
                if (value >= UpgradeData.museumOptimize.Length || value < 0)
                    optimzeLevel = 0;
                else
                    optimzeLevel = value;
            }
            get => optimzeLevel;
        }

        [JsonIgnore]
        public bool PiggyBankFull => PiggyMoney >= PiggyBankLimit;
        [JsonIgnore]
        public bool PiggyBankEmpty => PiggyMoney <= 0;

        [JsonIgnore]
        public bool CanOptimize
        {
            get
            {
                // Only level 1 and above enable optimizing, since level 0 is also the fallback for
                // invalid input.
                if(OptimizeLevel > 0)
                    return true;
                return false;
            }
        }

        public Museum(bool generate = false)
        {
            if (generate)
            {
                knights = new Dictionary<int, Knight>();
                // The properties are assigned instead of the fields so that their setters fill in
                // both limits.
                PiggyBankLevel = 0;
                MuseumLevel = 0;
                piggyMoney = 0;
            }
        }

        public void UpdateData()
        {
            if (knights == null)
            {
                knights = new Dictionary<int, Knight>();
            }
            else
                foreach (var knight in knights)
                {
                    knight.Value.UpdateData();
                }

            // Self-assignment runs the setters, which recompute the limit fields that JSON does
            // not store.
            PiggyBankLevel = PiggyBankLevel; // update data automaticly
            MuseumLevel = MuseumLevel; // update data automaticly
            // This has to follow the setters because the income loop compares against
            // piggyBankLimit.
            CalculatePassiveIncome();
        }

        public void CalculatePassiveIncome()
        {
            // MinValue means no timestamp was recorded yet, so nothing is credited and only the
            // clock is started.
            if (lastMoneyRecover != System.DateTime.MinValue && knights.Count > 0)
            {
                var passiveTime = System.DateTime.Now - lastMoneyRecover;
                // Only whole minutes count, so 2.9 minutes gives two ticks; the leftover fraction
                // is dropped when the timestamp resets below. The loop stops once the bank is
                // full.
                var passiveMinutes = System.Math.Floor(passiveTime.TotalMinutes);
                while (passiveMinutes > 0 && piggyMoney < piggyBankLimit)
                {
                    GeneratePassiveMoney();
                    passiveMinutes -= 1;
                }
            }

            lastMoneyRecover = System.DateTime.Now;
        }

        public Knight GetKnight(int index)
        {
            Knight output = null;

            // A stored knight whose key is at or beyond knightLimit is unreachable here, so null
            // is returned for it.
            if (index >= 0 && index < knightLimit)
                if (knights.ContainsKey(index))
                    output = knights[index];


            return output;
        }

        /// <summary>
        /// Returns the knight that was displaced. A null newKnight just clears the slot, and an
        /// out-of-range index changes nothing and returns null.
        /// </summary>
        public Knight SetKnight(int index, Knight newKnight)
        {
            Knight output = null;

            if (index >= 0 && index < knightLimit)
            {
                if (knights.ContainsKey(index))
                {
                    output = knights[index];
                    // Removal comes before Add because Dictionary.Add throws on an existing key.
                    knights.Remove(index);
                }

                if (newKnight != null)
                {
                    knights.Add(index, newKnight);
                }
            }


            return output;
        }

        public double GetPiggyMoney()
        {
            CalculatePassiveIncome();
            var output = piggyMoney;
            // Income is settled first, then the bank is emptied and the clock restarted so the
            // same minutes are not paid twice.
            piggyMoney = 0;
            lastMoneyRecover = System.DateTime.Now;
            return output;
        }

        /// <summary>
        /// One minute's earnings: each knight rolls a value in its rank's earnings range, times its
        /// capsule factor, times 0.25 if upgraded. For example, a roll of 16 with factor 1.5,
        /// upgraded, gives 6. The total is then clamped to the limit.
        /// </summary>
        private void GeneratePassiveMoney()
        {
            int currentRank;
            float calculatedEarnings = 0;
            float reduction;
            foreach (var knight in knights)
            {
                currentRank = (int)knight.Value.GetRank();
                
                reduction = 1;
                if (knight.Value.Upgraded)
                    reduction = 0.25f;
                calculatedEarnings += Utils.Randomizer.Range(GameData.knightEarnings[currentRank, 0], GameData.knightEarnings[currentRank, 1]) * GameData.knightCapsuleMuseumFactor[(int)knight.Value.CapsuleType] * reduction ;
            }

            piggyMoney += calculatedEarnings;
            if (piggyMoney > piggyBankLimit)
                piggyMoney = piggyBankLimit;
        }

        /// <summary>
        /// Directly call museum script node and all the visuals/sounds needed.
        /// </summary>
        /// <param name="museumScene"></param>
        public void UpdateMuseum(MuseumScript museumScene)
        {
            foreach (var knight in knights)
            {
                // The dictionary key is passed as the slot index in the scene.
                museumScene.SetKnight(knight.Value, knight.Key);
            }
        }

        /// <summary>
        /// Calculates the average reward of a knight with the current bonus multiplier.
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public static double AverageReward(Knight target)
        {
            int rank = (int)target.GetRank();
            double output = 0;
            float reduction = 1;
            if (target.Upgraded)
                reduction = 0.25f;
            
            // Uses the midpoint of the rank's range instead of a random roll, so bounds of 10 and
            // 20 with factor 2 and no upgrade give 30.
            output += (GameData.knightEarnings[rank, 0] + GameData.knightEarnings[rank, 1]) / 2d * (GameData.knightCapsuleMuseumFactor[(int)target.CapsuleType] * reduction);

            return output;
        }
    }
}
