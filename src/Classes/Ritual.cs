/*
 * Runs a four-slot ritual. The knights in slots 0 to 2 are used up in an attempt to raise one part
 * rarity of the knight in slot 3. The boost and discount levels index arrays in
 * Constants.UpgradeData and are saved as JSON together with the slot dictionary. A caller fills
 * all four slots, reads GetUpgradeList, GetUpgradePrice and GetUpgradeProbability, then calls
 * UpgradePart. GetUpgradePrice and UpgradePart read the slots directly and throw if one is empty,
 * so RitualReady must hold first. After loading, UpdateData rebuilds missing state and resets
 * levels that are out of range.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Utils;

namespace Classes
{
    public class Ritual
    {
        [JsonProperty]
        private Dictionary<int, Knight> knights;
        [JsonProperty]
        private int currentBoostLevel;
        [JsonProperty]
        private int currentDiscountLevel;

        [JsonIgnore]
        private int maxProbaBoost;
        [JsonIgnore]
        private float discount;

        [JsonIgnore]
        public int CurrentBoostLevel
        {
            get { return currentBoostLevel; }
            // An index outside the array resets the level to 0 instead of clamping it, so with
            // four probabilities a value of 4 gives level 0, not 3.
            set
            {
                if (value < 0 || value >= Constants.UpgradeData.ritualProbabilities.Length)
                {
                    currentBoostLevel = 0;
                }
                else
                {
                    currentBoostLevel = value;
                }
            }
        }
        
        [JsonIgnore]
        public int CurrentDiscountLevel
        {
            get { return currentDiscountLevel; }
            // Follows the same reset-to-0 rule as the boost level, checked against the discount
            // array.
            set
            {
                if (value < 0 || value >= Constants.UpgradeData.ritualDiscounts.Length)
                {
                    currentDiscountLevel = 0;
                }
                else
                {
                    currentDiscountLevel = value;
                }
            }
        }

        [JsonIgnore]
        public double CurrentDiscount { get { return Constants.UpgradeData.ritualDiscounts[currentDiscountLevel]; } }

        [JsonIgnore]
        public bool RitualReady
        {
            get
            {
                if (knights.ContainsKey(0)
                    && knights.ContainsKey(1)
                    && knights.ContainsKey(2)
                    && knights.ContainsKey(3))
                {
                    return true;
                }
                return false;
            }
        }

        public Ritual(bool generate = false)
        {
            // Without generate, knights stays null until the JSON data or UpdateData supplies it.
            if (generate)
            {
                knights = new Dictionary<int, Knight>();
                CurrentBoostLevel = 0;
                CurrentDiscountLevel = 0;
            }
        }

        public void UpdateData()
        {
            if (knights == null)
            {
                knights = new Dictionary<int, Knight>();
            }
            else
            {
                foreach (KeyValuePair<int, Knight> knight in knights)
                {
                    knight.Value.UpdateData();
                }
            }

            // Assigning each level to itself runs the setters, so a loaded level outside its array
            // resets to 0.
            CurrentBoostLevel = CurrentBoostLevel;
            CurrentDiscountLevel = CurrentDiscountLevel;
        }

        public Knight GetKnight(int index)
        {
            // Returns null for an index outside 0 to 3 or for an empty slot.
            if (index >= 0 && index < 4 && knights.ContainsKey(index))
            {
                return knights[index];
            }
            return null;
        }

        /// <summary>
        /// Swaps the occupant of a slot and returns the previous one. A null newKnight only empties
        /// the slot, and an index outside 0 to 3 changes nothing and returns null.
        /// </summary>
        public Knight SetKnight(int index, Knight newKnight)
        {
            Knight previousKnight = null;
            if (index >= 0 && index < 4)
            {
                if (knights.ContainsKey(index))
                {
                    previousKnight = knights[index];
                    knights.Remove(index);
                }
                if (newKnight != null)
                {
                    knights.Add(index, newKnight);
                }
            }
            return previousKnight;
        }

        public void UpdateRitual(RitualManager ritualScene)
        {
            foreach (KeyValuePair<int, Knight> knight in knights)
            {
                ritualScene.SetKnight(knight.Value, knight.Key, true);
            }
        }

        public List<Enums.KnightPartEnum> GetUpgradeList()
        {
            List<Enums.KnightPartEnum> upgradeableList = new List<Enums.KnightPartEnum>();
            if (RitualReady)
            {
                // Covers every part below NAME, so NAME, TRAIT, TITLE and PEDESTAL are never
                // offered. SHINYNESS lies past PART_COUNT, so it is added separately.
                for (int part = 0; part < (int)Enums.KnightPartEnum.NAME; part++)
                {
                    AddPartToList(upgradeableList, (Enums.KnightPartEnum)part);
                }
                AddPartToList(upgradeableList, Enums.KnightPartEnum.SHINYNESS);
            }
            return upgradeableList;
        }
        
        public int GetUpgradeProbability(Enums.KnightPartEnum partType, int level)
        {
            // Allowed levels run from 0 up to the purchased boost level, inclusive; any other
            // level returns -1.
            if (level >= 0 &&level <= currentBoostLevel)
            {
                return Constants.UpgradeData.ritualProbabilities[level];
            }
            return -1;
        }

        public bool UpgradePart(Enums.KnightPartEnum partType, int level)
        {
            bool success = false;
            if (level >= 0 &&level <= currentBoostLevel)
            {
                int chanceOfUpgrade = GetUpgradeProbability(partType, level);
                // The roll must fall below the table value, so a higher table entry succeeds more
                // often.
                if (Randomizer.Range(99, 0) < chanceOfUpgrade)
                {
                    // The increment must be computed before slots 0 to 2 are removed below,
                    // because it reads their rarities.
                    knights[3].UpgradePartRarity(partType, GetUpgradeIncrease(partType));
                    knights[3].Upgraded = true;
                    success = true;
                }
                // will consume even on fail
                knights.Remove(0);
                knights.Remove(1);
                knights.Remove(2);
            }
            return success;
        }

        public double GetUpgradePrice(Enums.KnightPartEnum partType, int level)
        {
            if (IsPartUpgradable(partType)
                && level >= 0 && level <= currentBoostLevel)
            {
                // A 0 increase halves the factor, so CAPE gives 2 instead of 4. Parts not listed
                // in the switch keep 1 or 0.5.
                float typeFactor = 1f;
                if (GetUpgradeIncrease(partType) == 0)
                {
                    typeFactor = 0.5f;
                }
                switch (partType)
                {
                    case Enums.KnightPartEnum.CAPE:
                        typeFactor *= 4;
                        break;
                    case Enums.KnightPartEnum.MAIN_ENCHANT:
                    case Enums.KnightPartEnum.OFF_ENCHANT:
                        typeFactor *= 10;
                        break;
                    case Enums.KnightPartEnum.SHINYNESS:
                        typeFactor *= 100;
                        break;
                }

                // Worked example with sell factor and discount both 1: LuckValue 20000, CAPE at
                // factor 4 and level 1 give 2 × 0.04 × 2 × 1.1 = 0.176.
                return (
                    knights[3].LuckValue / 10000d)
                    * Constants.GameData.knightCapsuleSellFactor[(int)knights[3].CapsuleType]
                    * (typeFactor * 0.01f)
                    * (level + 1)
                    * System.Math.Pow(1.1, level)
                    * CurrentDiscount;
            }
            // Returns -1 when the part cannot be upgraded or the level is outside 0 to the boost
            // level.
            return -1;
        }

        private int GetUpgradeIncrease(Enums.KnightPartEnum partType)
        {
            // Returns 1 whenever the target differs from the group minimum. For example,
            // sacrifices at indices 1, 2 and 3 give a minimum of 1: a target at 0 gets 1, and a
            // target at 1 gets 0.
            int knightPart = knights[3].GetPartRarityIndex(partType);
            int groupMinRarity = GetMinimumRarity(partType);

            if (knightPart == groupMinRarity)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        private void AddPartToList(List<Enums.KnightPartEnum> list, Enums.KnightPartEnum part)
        {
            if (IsPartUpgradable(part))
            {
                list.Add(part);
            }
        }

        private int GetMinimumRarity(Enums.KnightPartEnum part)
        {
            // Starts from RarityEnum.MAX so that any real index lowers it. Reads only slots 0 to 2
            // and throws if one of them is empty.
            int groupMinRarity = (int)Enums.RarityEnum.MAX;
            int knightRarity = 0;
            for (int knight = 0; knight < 3; knight++)
            {
                knightRarity = knights[knight].GetPartRarityIndex(part);
                if (knightRarity < groupMinRarity)
                {
                    groupMinRarity = knightRarity;
                }
            }
            return groupMinRarity;
        }

        private bool IsPartUpgradable(Enums.KnightPartEnum part)
        {
            int groupMinRarity = GetMinimumRarity(part);
            int knightPart = knights[3].GetPartRarityIndex(part);

            // A target at -1 or COMMON needs an index strictly below every sacrifice. A higher
            // target may also equal the minimum, which GetUpgradeIncrease then treats as a 0
            // increase. Example: a COMMON target with a COMMON sacrifice fails, while an EPIC
            // target with an EPIC minimum passes.
            if (knightPart == -1
                || knightPart == (int)Enums.RarityEnum.COMMON)
            {
                if (knightPart < groupMinRarity)
                {
                    return true;
                }
            }
            else
            {
                if (knightPart <= groupMinRarity)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
