using System;

namespace Structures
{
    /// <summary>
    /// One figurine: a part for each of eight slots plus a handedness flag. Being a struct,
    /// assigning it copies every part rather than sharing them.
    /// </summary>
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

        public KnightStruct(KnightPart h, KnightPart a, KnightPart c, KnightPart mh, KnightPart mhe, KnightPart oh, KnightPart ohe, KnightPart p, bool lh)
        {
            this.helmet = h;
            this.armor = a;
            this.cape = c;
            this.mainHand = mh;
            this.mainHandEnchant = mhe;
            this.offHand = oh;
            this.offHandEnchant = ohe;
            this.pedestal = p;
            this.leftHanded = lh;
        }
    }

    /// <summary>
    /// A part is identified by an index and a rarity. Both are ushort, so neither can go negative
    /// and each tops out at 65535.
    /// </summary>
    [Serializable]
    public struct KnightPart
    {
        public ushort index;
        public ushort rarity;

        public KnightPart(ushort i, ushort r)
        {
            this.index = i;
            this.rarity = r;
        }
    }
}
