using System;
using Constants;
using Enums;
using Godot;
using Newtonsoft.Json;
using Structures;

namespace Classes
{
    /// <summary>
    /// One figurine: a part for each KnightPartEnum value before PART_COUNT, a capsule and a few
    /// flags. Only the drawn data is saved; UpdateData rebuilds luck, money and rank from it.
    /// </summary>
    public class Knight
    {
        /// <summary>
        /// Rarity stored for a part the knight does not have; it reads as rarity index -1.
        /// </summary>
        private const ushort ABSENT = (ushort)RarityEnum.NONE;

        private const int BONUS_COLOR = 4;
        private const int RARE_CAPSULE_COLOR = -1;

        // Chances out of 100
        private const int BONUS_COLOR_CHANCE = 5;
        private const int LEFT_HANDED_CHANCE = 10;

        /// <summary>
        /// Chance out of 100 that each part, in KnightPartEnum order, is present. The off enchant
        /// is only kept with an off hand.
        /// </summary>
        private static readonly int[] partChances =
            new int[] { 100, 100, 100, 50, 100, 100, 30, 50, 40, 100, 100, 100, 100 };

        /// <summary>
        /// Rising thresholds out of 10000 for each rarity: 60%, 25%, 10%, 4% and 1%.
        /// </summary>
        private static readonly int[] rarityOdds = new int[] { 6000, 8500, 9500, 9900, 10000 };

        /// <summary>
        /// Rising thresholds out of 10000 for each capsule type: 97%, 2.5%, 0.4%, 0.08%, 0.02%.
        /// </summary>
        private static readonly int[] capsuleOdds = new int[] { 9700, 9950, 9990, 9998, 10000 };

        /// <summary>
        /// Indexes a part has for each rarity. They match the real colours of the rows of
        /// ColorData.capeColors, where the cape's index picks its colour.
        /// </summary>
        private static readonly int[] indexCounts = new int[] { 6, 5, 5, 4, 3 };

        /// <summary>
        /// Luck factor of a part for each rarity; an absent part counts 1. Each step is more than
        /// SET_FACTOR squared, so raising a part still raises luck when it breaks two sets.
        /// </summary>
        private static readonly double[] rarityLuck = new double[] { 1.2, 3.5, 10, 30, 100 };

        /// <summary>
        /// Luck factor for each capsule type
        /// </summary>
        private static readonly double[] capsuleLuck = new double[] { 1, 10, 100, 1000, 10000 };

        private const double BASE_LUCK = 0.01;
        private const double SET_FACTOR = 1.5;
        private const double LEFT_HANDED_FACTOR = 2;
        // Luck a gold of sale value is worth
        private const double LUCK_PER_GOLD = 1000;
        // Ranks rise three times a power of ten from FIRST_RANK_LUCK, so rank 33 starts at 1e10.
        // No knight is below it: the lowest, all common, has about 0.12.
        private const double FIRST_RANK_LUCK = 0.1;
        private const double RANKS_PER_DECADE = 3;

        [JsonProperty] private KnightPart[] parts;
        [JsonProperty] private CapsuleTypes capsuleType;
        [JsonProperty] private int capsuleColorIndex;
        [JsonProperty] private bool leftHanded;
        [JsonProperty] private int rankBoost; // ranks added by RANK boosts
        [JsonProperty] private FilterMarkEnum mark;
        [JsonProperty] private bool upgraded;
        [JsonProperty] private bool sellMarked;
        [JsonIgnore] private bool selected;
        [JsonIgnore] private double luckValue; // calculated
        [JsonIgnore] private double moneyValue; // calculated
        [JsonIgnore] private KnightRankEnum rank; // calculated

        [JsonIgnore] public CapsuleTypes CapsuleType => capsuleType;
        [JsonIgnore] public int CapsuleColorIndex => capsuleColorIndex;
        [JsonIgnore] public bool LeftHanded => leftHanded;
        [JsonIgnore] public double LuckValue => luckValue;
        [JsonIgnore] public string LuckValueText => Utils.BigNumbers.GetText(luckValue);
        [JsonIgnore] public double MoneyValue => moneyValue;

        [JsonIgnore] public FilterMarkEnum Mark { get => mark; set => mark = value; }
        [JsonIgnore] public bool Selected { get => selected; set => selected = value; }
        [JsonIgnore] public bool SellMarked { get => sellMarked; set => sellMarked = value; }
        [JsonIgnore] public bool Upgraded { get => upgraded; set => upgraded = value; }

        /// <summary>
        /// Body and face share a rarity.
        /// </summary>
        [JsonIgnore]
        public bool SameTierPhysical => Rarity(KnightPartEnum.BODY) == Rarity(KnightPartEnum.FACE);

        /// <summary>
        /// Armor, cape, helmet, both hands and both enchants are present and of one rarity. The
        /// armor is always present, so matching it rules out absent parts.
        /// </summary>
        [JsonIgnore]
        public bool SameTierEquipments
        {
            get
            {
                for (int part = (int)KnightPartEnum.CAPE; part <= (int)KnightPartEnum.OFF_ENCHANT; part++)
                {
                    if (parts[part].rarity != Rarity(KnightPartEnum.ARMOR))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Armor and helmet come from one set: same index and rarity.
        /// </summary>
        [JsonIgnore]
        public bool SameSetArmor => Rarity(KnightPartEnum.ARMOR) == Rarity(KnightPartEnum.HELMET)
            && parts[(int)KnightPartEnum.ARMOR].index == parts[(int)KnightPartEnum.HELMET].index;

        /// <summary>
        /// Both enchants are present and of one rarity.
        /// </summary>
        [JsonIgnore]
        public bool SameTierEnchants => Rarity(KnightPartEnum.MAIN_ENCHANT) != ABSENT
            && Rarity(KnightPartEnum.MAIN_ENCHANT) == Rarity(KnightPartEnum.OFF_ENCHANT);

        /// <summary>
        /// Name, trait and title share a rarity.
        /// </summary>
        [JsonIgnore]
        public bool SameTierName => Rarity(KnightPartEnum.NAME) == Rarity(KnightPartEnum.TRAIT)
            && Rarity(KnightPartEnum.TRAIT) == Rarity(KnightPartEnum.TITLE);

        /// <summary>
        /// With generate, draws a random figurine; without it, the fields come from JSON and
        /// UpdateData must run next.
        /// </summary>
        public Knight(bool generate = false)
        {
            if (generate)
            {
                parts = new KnightPart[(int)KnightPartEnum.PART_COUNT];
                for (int part = 0; part < parts.Length; part++)
                {
                    if (partChances[part] < 100 && Utils.Randomizer.Range(99) >= partChances[part])
                    {
                        parts[part] = new KnightPart(0, ABSENT);
                    }
                    else
                    {
                        parts[part] = NewPart(Draw(rarityOdds));
                    }
                }
                // An off enchant only comes with an off hand.
                if (Rarity(KnightPartEnum.OFF_HAND) == ABSENT)
                {
                    parts[(int)KnightPartEnum.OFF_ENCHANT] = new KnightPart(0, ABSENT);
                }

                capsuleType = (CapsuleTypes)Draw(capsuleOdds);
                if (capsuleType != CapsuleTypes.NORMAL)
                {
                    capsuleColorIndex = RARE_CAPSULE_COLOR;
                }
                else if (Utils.Randomizer.Range(99) < BONUS_COLOR_CHANCE)
                {
                    capsuleColorIndex = BONUS_COLOR;
                }
                else
                {
                    capsuleColorIndex = Utils.Randomizer.Range(BONUS_COLOR - 1);
                }

                leftHanded = Utils.Randomizer.Range(99) < LEFT_HANDED_CHANCE;
                UpdateData();
            }
        }

        /// <summary>
        /// Rebuilds luck, money and rank: luck is the product of the part, capsule, set,
        /// handedness and rank boost factors.
        /// </summary>
        public void UpdateData()
        {
            double luck = BASE_LUCK * capsuleLuck[(int)capsuleType];
            for (int part = 0; part < parts.Length; part++)
            {
                if (parts[part].rarity != ABSENT)
                {
                    luck *= rarityLuck[parts[part].rarity];
                }
            }

            if (SameTierPhysical)
                luck *= SET_FACTOR;
            if (SameTierEquipments)
                luck *= SET_FACTOR;
            if (SameSetArmor)
                luck *= SET_FACTOR;
            if (SameTierEnchants)
                luck *= SET_FACTOR;
            if (SameTierName)
                luck *= SET_FACTOR;
            if (leftHanded)
                luck *= LEFT_HANDED_FACTOR;

            luckValue = luck * Math.Pow(10, rankBoost / RANKS_PER_DECADE);
            moneyValue = luckValue / LUCK_PER_GOLD * GameData.knightCapsuleSellFactor[(int)capsuleType];

            int newRank = (int)(Math.Log10(luckValue / FIRST_RANK_LUCK) * RANKS_PER_DECADE);
            rank = (KnightRankEnum)Math.Max(0, Math.Min(newRank, (int)KnightRankEnum.MAX - 1));
        }

        public KnightRankEnum GetRank()
        {
            return rank;
        }

        /// <summary>
        /// -1 for an absent part. SHINYNESS gives the capsule type's index.
        /// </summary>
        public int GetPartRarityIndex(KnightPartEnum part)
        {
            if (part == KnightPartEnum.SHINYNESS)
            {
                return (int)capsuleType;
            }
            if (Rarity(part) == ABSENT)
            {
                return -1;
            }
            return Rarity(part);
        }

        /// <summary>
        /// NONE for an absent part.
        /// </summary>
        public RarityEnum GetPartRarity(KnightPartEnum part)
        {
            int rarity = GetPartRarityIndex(part);
            if (rarity < 0)
            {
                return RarityEnum.NONE;
            }
            return (RarityEnum)rarity;
        }

        /// <summary>
        /// Highest rarity among the present parts.
        /// </summary>
        public RarityEnum GetMaxRarityPart()
        {
            int maxRarity = (int)RarityEnum.COMMON;
            for (int part = 0; part < parts.Length; part++)
            {
                if (parts[part].rarity != ABSENT && parts[part].rarity > maxRarity)
                {
                    maxRarity = parts[part].rarity;
                }
            }
            return (RarityEnum)maxRarity;
        }

        /// <summary>
        /// Translation key of a part, for example "HELMET_2_1" for an epic helmet of index 1; ""
        /// for an absent part.
        /// </summary>
        public string GetNameString(KnightPartEnum part)
        {
            if (Rarity(part) == ABSENT)
            {
                return "";
            }
            return part.ToString() + "_" + Rarity(part) + "_" + parts[(int)part].index;
        }

        /// <summary>
        /// Texture of a sprite layer; "" when the knight has no such part. The main hand is in the
        /// right hand unless the knight is left-handed.
        /// </summary>
        public string GetTexturePath(KnightSpriteEnum sprite)
        {
            switch (sprite)
            {
                case KnightSpriteEnum.BASE:
                    return PartPath(ResourcePaths.knightPedestalsPath, KnightPartEnum.PEDESTAL, ".png");
                case KnightSpriteEnum.BODY:
                    return PartPath(ResourcePaths.knightBodiesPath, KnightPartEnum.BODY, ".png");
                case KnightSpriteEnum.FACE:
                    return PartPath(ResourcePaths.knightFacesPath, KnightPartEnum.FACE, ".png");
                case KnightSpriteEnum.ARMOR:
                    return PartPath(ResourcePaths.knightArmorsPath, KnightPartEnum.ARMOR, ".png");
                case KnightSpriteEnum.CAPE:
                    return PartPath(ResourcePaths.knightCapesPath, KnightPartEnum.CAPE, ".png");
                case KnightSpriteEnum.CAPE_COLOR:
                    return PartPath(ResourcePaths.knightCapesPath, KnightPartEnum.CAPE, "_color.png");
                case KnightSpriteEnum.HELMET:
                    return PartPath(ResourcePaths.knightHelmetsPath, KnightPartEnum.HELMET, ".png");
                case KnightSpriteEnum.RIGHT_HAND:
                    return HandPath(!leftHanded, false);
                case KnightSpriteEnum.RIGHT_HAND_ENCHANT:
                    return HandPath(!leftHanded, true);
                case KnightSpriteEnum.LEFT_HAND:
                    return HandPath(leftHanded, false);
                case KnightSpriteEnum.LEFT_HAND_ENCHANT:
                    return HandPath(leftHanded, true);
                default:
                    return "";
            }
        }

        /// <summary>
        /// Tint of the cape colour and enchant layers; white for the others.
        /// </summary>
        public Color GetPartColor(KnightSpriteEnum sprite)
        {
            KnightPartEnum enchant;
            switch (sprite)
            {
                case KnightSpriteEnum.CAPE_COLOR:
                    KnightPart cape = parts[(int)KnightPartEnum.CAPE];
                    return ColorData.capeColors[cape.rarity, cape.index];
                case KnightSpriteEnum.RIGHT_HAND_ENCHANT:
                    enchant = leftHanded ? KnightPartEnum.OFF_ENCHANT : KnightPartEnum.MAIN_ENCHANT;
                    return ColorData.enchantColors[Rarity(enchant), 0];
                case KnightSpriteEnum.LEFT_HAND_ENCHANT:
                    enchant = leftHanded ? KnightPartEnum.MAIN_ENCHANT : KnightPartEnum.OFF_ENCHANT;
                    return ColorData.enchantColors[Rarity(enchant), 0];
                default:
                    return Colors.White;
            }
        }

        /// <summary>
        /// A RARITY_k boost raises the lowest present part one rarity, k + 1 times. A RANK_k boost
        /// adds 3 * (k + 1) ranks, multiplying luck by 10 to the power k + 1.
        /// </summary>
        public void Upgrade(CapsuleBoosts boost)
        {
            switch (boost)
            {
                case CapsuleBoosts.RARITY_0:
                    RaiseLowestParts(1);
                    break;
                case CapsuleBoosts.RARITY_1:
                    RaiseLowestParts(2);
                    break;
                case CapsuleBoosts.RARITY_2:
                    RaiseLowestParts(3);
                    break;
                case CapsuleBoosts.RARITY_3:
                    RaiseLowestParts(4);
                    break;
                case CapsuleBoosts.RANK_0:
                    rankBoost += 3;
                    break;
                case CapsuleBoosts.RANK_1:
                    rankBoost += 6;
                    break;
                case CapsuleBoosts.RANK_2:
                    rankBoost += 9;
                    break;
            }
            UpdateData();
        }

        /// <summary>
        /// Raises a part's rarity by increase, up to MYTHICAL, with a newly drawn index; an absent
        /// part comes in at COMMON. SHINYNESS raises the capsule type instead, up to BLACK.
        /// </summary>
        public void UpgradePartRarity(KnightPartEnum part, int increase)
        {
            if (part == KnightPartEnum.SHINYNESS)
            {
                capsuleType = (CapsuleTypes)Math.Min((int)capsuleType + increase, (int)CapsuleTypes.BLACK);
                if (capsuleType != CapsuleTypes.NORMAL)
                {
                    capsuleColorIndex = RARE_CAPSULE_COLOR;
                }
            }
            else
            {
                int rarity = GetPartRarityIndex(part) + increase;
                parts[(int)part] = NewPart(Math.Max((int)RarityEnum.COMMON, Math.Min(rarity, (int)RarityEnum.MYTHICAL)));
                // An off enchant only comes with an off hand.
                if (part == KnightPartEnum.OFF_ENCHANT && Rarity(KnightPartEnum.OFF_HAND) == ABSENT)
                {
                    parts[(int)KnightPartEnum.OFF_HAND] = NewPart((int)RarityEnum.COMMON);
                }
            }
            UpdateData();
        }

        private ushort Rarity(KnightPartEnum part)
        {
            return parts[(int)part].rarity;
        }

        /// <summary>
        /// Raises the lowest present part one rarity, count times. ABSENT sorts above every
        /// rarity, so absent parts are never picked.
        /// </summary>
        private void RaiseLowestParts(int count)
        {
            for (int i = 0; i < count; i++)
            {
                int lowest = 0;
                for (int part = 1; part < parts.Length; part++)
                {
                    if (parts[part].rarity < parts[lowest].rarity)
                    {
                        lowest = part;
                    }
                }
                UpgradePartRarity((KnightPartEnum)lowest, 1);
            }
        }

        private string PartPath(string folder, KnightPartEnum part, string suffix)
        {
            if (Rarity(part) == ABSENT)
            {
                return "";
            }
            return folder + Rarity(part) + "_" + parts[(int)part].index + suffix;
        }

        private string HandPath(bool mainHand, bool enchant)
        {
            if (mainHand)
            {
                if (enchant)
                    return PartPath(ResourcePaths.knightMainHandEnchantsPath, KnightPartEnum.MAIN_ENCHANT, ".png");
                return PartPath(ResourcePaths.knightMainHandsPath, KnightPartEnum.MAIN_HAND, ".png");
            }
            if (enchant)
                return PartPath(ResourcePaths.knightOffHandEnchantsPath, KnightPartEnum.OFF_ENCHANT, ".png");
            return PartPath(ResourcePaths.knightOffHandsPath, KnightPartEnum.OFF_HAND, ".png");
        }

        private static KnightPart NewPart(int rarity)
        {
            return new KnightPart((ushort)Utils.Randomizer.Range(indexCounts[rarity] - 1), (ushort)rarity);
        }

        /// <summary>
        /// Index of the first of the rising thresholds out of 10000 that a roll stays below.
        /// </summary>
        private static int Draw(int[] odds)
        {
            int roll = Utils.Randomizer.Range(9999);
            int index = 0;
            while (roll >= odds[index])
            {
                index++;
            }
            return index;
        }
    }
}
