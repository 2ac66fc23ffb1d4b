/*
 * Keeps a named list of knights whose capacity comes from Constants.UpgradeData.storageSizes at
 * the current size level. Only the name, the list and the level are saved as JSON. maxSize is
 * recomputed by the SizeLevel setter, which both the constructor and UpdateData run, so a loaded
 * box must go through UpdateData before Add or RemainingSlots give meaningful results. Index-based
 * methods return null or false instead of throwing when the index is outside the list.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Classes
{
    public class StorageBox
    {
        [JsonProperty]
        private string name;
        [JsonProperty]
        private List<Knight> knights;
        [JsonProperty]
        private int sizeLevel;
        [JsonIgnore]
        private int maxSize;

        [JsonIgnore]
        public int SizeLevel
        {
            get { return sizeLevel; }
            set
            {
                // An out-of-range level resets to 0, and maxSize is refreshed from the resulting
                // level in every case.
                if (value < 0 || value >= Constants.UpgradeData.storageSizes.Length)
                {
                    sizeLevel = 0;
                }
                else
                {
                    sizeLevel = value;
                }
                maxSize = Constants.UpgradeData.storageSizes[sizeLevel];
            }
        }

        [JsonIgnore]
        public int Count { get { return knights.Count; } }
        [JsonIgnore]
        public int MaxSize { get { return maxSize; } }
        [JsonIgnore]
        public string Name { get { return name; } }
        [JsonIgnore]
        public int RemainingSlots { get { return maxSize - knights.Count; } }

        public StorageBox(string boxName)
        {
            name = boxName;
            knights = new List<Knight>();
            SizeLevel = 0;
        }

        public void UpdateData()
        {
            if (knights == null)
            {
                knights = new List<Knight>();
            }
            else
            {
                foreach (Knight knight in knights)
                {
                    knight.UpdateData();
                }
            }

            SizeLevel = sizeLevel;
        }

        public Knight GetAt(int index)
        {
            if (index < 0 || index >= Count)
            {
                return null;
            }
            return knights[index];
        }

        public bool Add(Knight newKnight)
        {
            // Refuses when the box is full or over capacity. Null and duplicate knights are not
            // checked.
            if (RemainingSlots > 0)
            {
                knights.Add(newKnight);
            }
            else
            {
                return false;
            }
            return true;
        }

        public bool RemoveAt(int index)
        {
            if (index < 0 || index >= Count)
            {
                return false;
            }
            knights.RemoveAt(index);
            return true;
        }

        public bool MarkAt(int index, Enums.FilterMarkEnum newMark)
        {
            if (index < 0 || index >= Count)
            {
                return false;
            }
            knights[index].Mark = newMark;
            return true;
        }

        public bool SelectAt(int index, bool select)
        {
            if (index < 0 || index >= Count)
            {
                return false;
            }
            knights[index].Selected = select;
            return true;
        }

        public void Sort(Enums.KnightSortTypeEnum sortType)
        {
            // Only the two rarity sort types reorder the list, using the luck comparers. NAME_ASC
            // and NAME_DESC leave it unchanged.
            switch (sortType)
            {
                case Enums.KnightSortTypeEnum.RARITY_ASC:
                    knights.Sort(new CompareKnightByLuckAsc());
                    break;
                case Enums.KnightSortTypeEnum.RARITY_DESC:
                    knights.Sort(new CompareKnightByLuckDesc());
                    break;
            }
        }
    }
}
