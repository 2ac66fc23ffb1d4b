/*
 * Describes a knight's look as value types: eight equipment slots, each a KnightPart pairing an
 * index with a rarity, plus a handedness flag. Both structs carry [Serializable] for serializers
 * that honour that attribute.
 */
using System;

namespace Structures
{
    [Serializable]
    public struct KnightStruct
    {
        public KnightPart helmet;
        public KnightPart armor;
        public KnightPart cape;
        public KnightPart mainHand;
        public KnightPart mainHandEnchant;
        public KnightPart offHand;
        public KnightPart offHandEnchant;
        public KnightPart pedestal;
        public bool leftHanded;

        /// <summary>
        /// Copies each argument into its same-named field; default(KnightStruct) instead leaves
        /// every part at index 0 and rarity 0, with leftHanded false.
        /// </summary>
        public KnightStruct(KnightPart helmet, KnightPart armor, KnightPart cape, KnightPart mainHand, KnightPart mainHandEnchant, KnightPart offHand, KnightPart offHandEnchant, KnightPart pedestal, bool leftHanded)
        {
            this.helmet = helmet;
            this.armor = armor;
            this.cape = cape;
            this.mainHand = mainHand;
            this.mainHandEnchant = mainHandEnchant;
            this.offHand = offHand;
            this.offHandEnchant = offHandEnchant;
            this.pedestal = pedestal;
            this.leftHanded = leftHanded;
        }
    }

    [Serializable]
    public struct KnightPart
    {
        /// <summary>
        /// ushort keeps index and rarity within 0 to 65535.
        /// </summary>
        public ushort index;
        public ushort rarity;

        public KnightPart(ushort index, ushort rarity)
        {
            this.index = index;
            this.rarity = rarity;
        }
    }
}
