/*
 * Checks the knight model on its own, without the host or a scene. Random knights from new
 * Knight(true) are drawn in bulk so that rarer shapes, such as a capeless knight, turn up, and
 * each test checks one rule of part rarities, texture paths, upgrades, boosts, rank or JSON
 * saving. Draw repeats random knights until one fits a test's needs and fails the test after 10000
 * misses.
 */
using System.Collections.Generic;
using Classes;
using Enums;
using Newtonsoft.Json;
using Xunit;

namespace Tests
{
    public class KnightTests
    {
        [Fact]
        public void AbsentPartsReadAsMissing()
        {
            // Counts capeless knights so the test can show the absent-part branch was exercised at
            // least once.
            int absentCapes = 0;
            for (int i = 0; i < 2000; i++)
            {
                Knight knight = new Knight(true);
                for (KnightPartEnum part = 0; part < KnightPartEnum.PART_COUNT; part++)
                {
                    // These four parts may be absent, with rarity index -1; every other part lies
                    // between 0 and MYTHICAL, and an index below 0 must read as RarityEnum.NONE.
                    bool optional = part == KnightPartEnum.CAPE || part == KnightPartEnum.MAIN_ENCHANT
                        || part == KnightPartEnum.OFF_HAND || part == KnightPartEnum.OFF_ENCHANT;
                    int rarity = knight.GetPartRarityIndex(part);
                    Assert.InRange(rarity, optional ? -1 : 0, (int)RarityEnum.MYTHICAL);
                    Assert.Equal(rarity < 0, knight.GetPartRarity(part) == RarityEnum.NONE);
                }

                bool noCape = knight.GetPartRarityIndex(KnightPartEnum.CAPE) < 0;
                bool noOffHand = knight.GetPartRarityIndex(KnightPartEnum.OFF_HAND) < 0;
                bool noOffEnchant = knight.GetPartRarityIndex(KnightPartEnum.OFF_ENCHANT) < 0;
                // An off-hand enchant may exist only together with an off hand.
                Assert.True(noOffEnchant || !noOffHand, "off enchant without an off hand");

                // The main hand is held in the right hand unless the knight is left-handed.
                KnightSpriteEnum mainHand = knight.LeftHanded ? KnightSpriteEnum.LEFT_HAND : KnightSpriteEnum.RIGHT_HAND;
                KnightSpriteEnum offHand = knight.LeftHanded ? KnightSpriteEnum.RIGHT_HAND : KnightSpriteEnum.LEFT_HAND;
                KnightSpriteEnum offEnchant = knight.LeftHanded ? KnightSpriteEnum.RIGHT_HAND_ENCHANT : KnightSpriteEnum.LEFT_HAND_ENCHANT;
                // The main hand is not optional, so its path must start with the main-hands
                // folder.
                Assert.StartsWith(Constants.ResourcePaths.knightMainHandsPath, knight.GetTexturePath(mainHand));
                // An absent part has an empty texture path, and the cape's colour layer is present
                // or absent with the cape.
                Assert.Equal(noCape, knight.GetTexturePath(KnightSpriteEnum.CAPE) == "");
                Assert.Equal(noCape, knight.GetTexturePath(KnightSpriteEnum.CAPE_COLOR) == "");
                Assert.Equal(noOffHand, knight.GetTexturePath(offHand) == "");
                Assert.Equal(noOffEnchant, knight.GetTexturePath(offEnchant) == "");
                if (noCape)
                    absentCapes++;
            }
            Assert.True(absentCapes > 0, "no knight without a cape");
        }

        [Fact]
        public void UpgradePartRarityRaisesThePartUpToTheTop()
        {
            // NORMAL is needed so that one shinyness step gives SILVER, no cape so that the cape
            // upgrade starts from absent, and a helmet below MYTHICAL so that one step can raise
            // it.
            Knight knight = Draw(k => k.CapsuleType == CapsuleTypes.NORMAL
                && k.GetPartRarityIndex(KnightPartEnum.CAPE) < 0
                && k.GetPartRarity(KnightPartEnum.HELMET) < RarityEnum.MYTHICAL);
            int helmet = knight.GetPartRarityIndex(KnightPartEnum.HELMET);
            double luck = knight.LuckValue;

            // One step raises the helmet index by exactly one and must raise luck.
            knight.UpgradePartRarity(KnightPartEnum.HELMET, 1);
            Assert.Equal(helmet + 1, knight.GetPartRarityIndex(KnightPartEnum.HELMET));
            Assert.True(knight.LuckValue > luck, "a rarer helmet lowered the luck");

            // From absent, index -1, one step gives index 0, which is COMMON, and the cape gets a
            // texture.
            knight.UpgradePartRarity(KnightPartEnum.CAPE, 1);
            Assert.Equal(RarityEnum.COMMON, knight.GetPartRarity(KnightPartEnum.CAPE));
            Assert.NotEqual("", knight.GetTexturePath(KnightSpriteEnum.CAPE));

            // A step of 10 stops at MYTHICAL instead of going past it.
            knight.UpgradePartRarity(KnightPartEnum.HELMET, 10);
            Assert.Equal(RarityEnum.MYTHICAL, knight.GetPartRarity(KnightPartEnum.HELMET));

            // Shinyness stands for the capsule: its index equals the capsule type's value, and
            // leaving NORMAL sets the colour index to -1, as a rare capsule takes its colour from
            // the rare table.
            knight.UpgradePartRarity(KnightPartEnum.SHINYNESS, 1);
            Assert.Equal(CapsuleTypes.SILVER, knight.CapsuleType);
            Assert.Equal((int)CapsuleTypes.SILVER, knight.GetPartRarityIndex(KnightPartEnum.SHINYNESS));
            Assert.Equal(-1, knight.CapsuleColorIndex);
            // A step of 10 lands on BLACK.
            knight.UpgradePartRarity(KnightPartEnum.SHINYNESS, 10);
            Assert.Equal(CapsuleTypes.BLACK, knight.CapsuleType);
        }

        [Fact]
        public void BoostsRaiseLuckAndRank()
        {
            // Every boost below MAX is tried on 200 random knights.
            for (CapsuleBoosts boost = 0; boost < CapsuleBoosts.MAX; boost++)
            {
                bool rankBoost = boost == CapsuleBoosts.RANK_0 || boost == CapsuleBoosts.RANK_1 || boost == CapsuleBoosts.RANK_2;
                for (int i = 0; i < 200; i++)
                {
                    Knight knight = new Knight(true);
                    double luck = knight.LuckValue;
                    double money = knight.MoneyValue;
                    KnightRankEnum rank = knight.GetRank();

                    knight.Upgrade(boost);
                    // Each boost must strictly raise both luck and sale value and never lower the
                    // rank; a rank boost must also raise the rank unless the knight already holds
                    // TRUE_PERFECTONE.
                    Assert.True(knight.LuckValue > luck, boost + " did not raise the luck");
                    Assert.True(knight.MoneyValue > money, boost + " did not raise the sale value");
                    Assert.True(knight.GetRank() >= rank, boost + " lowered the rank");
                    if (rankBoost && rank < KnightRankEnum.TRUE_PERFECTONE)
                        Assert.True(knight.GetRank() > rank, boost + " did not raise the rank");
                }
            }
        }

        [Fact]
        public void RankFollowsLuck()
        {
            List<Knight> knights = new List<Knight>();
            // 5000 random knights sorted by ascending luck must have ranks that never fall from
            // one knight to the next.
            for (int i = 0; i < 5000; i++)
                knights.Add(new Knight(true));
            knights.Sort(new CompareKnightByLuckAsc());
            for (int i = 1; i < knights.Count; i++)
                Assert.True(knights[i].GetRank() >= knights[i - 1].GetRank(), "more luck, lower rank");

            // Rank boosts climb to the top rank and never past it.
            Knight knight = knights[0];
            // Twelve RANK_2 boosts on the least lucky knight must end at TRUE_PERFECTONE, with no
            // step reaching MAX.
            for (int i = 0; i < 12; i++)
            {
                knight.Upgrade(CapsuleBoosts.RANK_2);
                Assert.True(knight.GetRank() < KnightRankEnum.MAX);
            }
            Assert.Equal(KnightRankEnum.TRUE_PERFECTONE, knight.GetRank());
        }

        [Fact]
        public void JsonRoundTripKeepsTheKnight()
        {
            Knight knight = new Knight(true);
            knight.Upgrade(CapsuleBoosts.RANK_1);
            knight.UpgradePartRarity(KnightPartEnum.CAPE, 1);
            knight.Mark = FilterMarkEnum.HEART;
            knight.Upgraded = true;

            // The knight goes through Newtonsoft both ways; UpdateData runs on the loaded copy, as
            // GameTest.Craft does, before derived values such as luck, money and rank are
            // compared.
            Knight loaded = JsonConvert.DeserializeObject<Knight>(JsonConvert.SerializeObject(knight));
            loaded.UpdateData();

            Assert.Equal(knight.LuckValue, loaded.LuckValue);
            Assert.Equal(knight.MoneyValue, loaded.MoneyValue);
            Assert.Equal(knight.GetRank(), loaded.GetRank());
            Assert.Equal(knight.CapsuleType, loaded.CapsuleType);
            Assert.Equal(knight.CapsuleColorIndex, loaded.CapsuleColorIndex);
            Assert.Equal(knight.LeftHanded, loaded.LeftHanded);
            Assert.Equal(FilterMarkEnum.HEART, loaded.Mark);
            Assert.True(loaded.Upgraded);
            // Every part's name string must match, part by part.
            for (KnightPartEnum part = 0; part < KnightPartEnum.PART_COUNT; part++)
                Assert.Equal(knight.GetNameString(part), loaded.GetNameString(part));
        }

        // Draws random knights until one matches.
        private static Knight Draw(System.Func<Knight, bool> match)
        {
            // Up to 10000 random knights are tried; Assert.Fail throws, so the null return after
            // it is never reached.
            for (int i = 0; i < 10000; i++)
            {
                Knight knight = new Knight(true);
                if (match(knight))
                    return knight;
            }
            Assert.Fail("no matching knight in 10000 draws");
            return null;
        }
    }
}
