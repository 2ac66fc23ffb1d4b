/*
 * Tests for the game rules. Most tests seed a save through the StartWith callback, which edits the
 * save JSON, then assert on the Player singleton. Museum, Ritual, StorageBox, Dispenser and Couch
 * are also built directly and tested without a save. Tests that depend on elapsed time call
 * game.Quit, rewrite a timestamp with WriteSave and call Start again, so the value is read on
 * load. The Draw helper presses the dispenser buttons, waits, and reads the capsule grid. It maps
 * each knight to its cell and marks a knight as upgraded when its luck rose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Classes;
using Constants;
using Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Utils;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules the jobs rest on, one group for each part.
    /// </summary>
    public class RuleTests : GameTest
    {
        public RuleTests(DataDir dataDir) : base(dataDir)
        {
        }

        /// <summary>
        /// This is a getter, so each use reads Player.Instance again; after Start relaunches the
        /// game, the asserts see the current instance and not one captured before the restart.
        /// </summary>
        private static Player Player => Player.Instance;

        [Fact]
        public void Player_BuyingAndStoringFillsTheBoxesInOrder()
        {
            // Box 0 starts with 29 knights and the player has 3 money, so buying 4 fails. Buying 3
            // takes all the money. One bought knight fills box 0 to 30 and two go to box 1, which
            // leaves box 1 with 28 free slots. So a request for 28 finds box 1 and a request for
            // 29 finds no box.
            StartWith(save =>
            {
                save["money"] = 3;
                save["storageLevel"] = 1;
                save["storageNumber"] = 2;
                save["boxes"][0]["knights"] = Knights(Enumerable.Range(0, 29).Select(i => Craft(0)).ToArray());
            });
            Assert.Equal(GameErrors.NO_MONEY, Player.CanBuyKnight(4));
            Assert.Equal(3, Player.BuyKnights(3).Count);
            Assert.Equal(0, Player.Money);
            Assert.Equal(0, Player.ManagePurchasedKnights());
            Assert.Equal(30, Player.CurrentBox.Count);
            Assert.Equal(new List<int> { 1 }, Player.GetBoxAvailable(28));
            Assert.Empty(Player.GetBoxAvailable(29));
            Assert.Equal(GameErrors.NO_MONEY, Player.CanBuyKnight());
            Assert.Null(Player.BuyKnight());

            // With money again, a single purchase costs 1 (100 becomes 99). It lands in box 1, so
            // box 0 stays at 30. A request for 29 fails for space, not money, because only 28
            // slots are free.
            Player.AddMoney(100);
            Assert.Equal(GameErrors.NO_SPACE, Player.CanBuyKnight(29));
            Assert.NotNull(Player.BuyKnight());
            Assert.Equal(99, Player.Money);
            Assert.Equal(30, Player.CurrentBox.Count);
        }

        [Fact]
        public void Player_AutoSellsAndSellsUnmarkedKnightsForWholeCents()
        {
            // The heart mark shields this knight from sale. Two unmarked knights of the same
            // crafts sit beside it, so the sale below can show the mark being honoured.
            Knight marked = Craft(1);
            marked.Mark = FilterMarkEnum.HEART;
            StartWith(save =>
            {
                save["dispenser"]["autoLevel"] = 1;
                save["dispenser"]["autoSellLevel"] = 100;
                save["boxes"][0]["knights"] = Knights(Craft(0), Craft(1), marked);
            });
            Knight silver = Craft(0);
            // Only capsuleType changes, and UpdateData runs before any value is read. The silver
            // capsule alone then makes a Craft(0) knight unsellable by the auto rule.
            JsonConvert.PopulateObject("{'capsuleType': 1}", silver);
            silver.UpdateData();
            Assert.True(Player.IsAutoSellable(Craft(0)));
            Assert.False(Player.IsAutoSellable(Craft(1)));
            Assert.False(Player.IsAutoSellable(silver));

            // Indices are given from highest to lowest. Index 2 is the marked knight, and it stays
            // in the box while the other two are sold.
            List<int> all = new List<int> { 2, 1, 0 };
            Assert.True(Player.CanSellKnights(all));
            // The expected price floors the sum to whole cents. For example, a sum of 1.2345 gives
            // floor(123.45) / 100 = 1.23.
            double price = Math.Floor((Craft(0).MoneyValue + Craft(1).MoneyValue) * 100) / 100;
            Assert.Equal(price, Player.GetKnightPrices(all));
            Assert.Equal(price, Player.SellKnights(all));
            Assert.Equal(price, Player.Money);
            Assert.Equal(FilterMarkEnum.HEART, Player.CurrentBox.GetAt(0).Mark);
            Assert.Equal(1, Player.CurrentBox.Count);
            Assert.False(Player.CanSellKnights(new List<int> { 0 }));

            // Knights worth less than a cent go for nothing.
            Player.CurrentBox.Add(Craft(0));
            // The box goes from 2 to 1, so the knight still leaves the box even though the sale
            // pays 0 and the money stays the same.
            Assert.Equal(0, Player.SellKnights(new List<int> { 1 }));
            Assert.Equal(price, Player.Money);
            Assert.Equal(1, Player.CurrentBox.Count);
        }

        [Fact]
        public void Player_TransfersOnlyWhatFitsAndBuysUpgradeLevels()
        {
            // Box 1 starts with 28 knights, so it has room for 2. The first transfer asks for 3
            // and moves none. The second asks for 2 and moves both, which leaves only Craft(1),
            // formerly at index 1, in box 0.
            StartWith(save =>
            {
                save["money"] = 1000;
                save["storageLevel"] = 1;
                save["storageNumber"] = 2;
                save["boxes"][0]["knights"] = Knights(Craft(0), Craft(1), Craft(2));
                // The second box is appended after the last element of the boxes array. Its name
                // is checked later through BoxName.
                save["boxes"].Last.AddAfterSelf(new JObject { ["name"] = "Box N.2", ["knights"] = Knights(Enumerable.Range(0, 28).Select(i => Craft(0)).ToArray()) });
            });
            Player.TransfertKnights(new List<int> { 0, 1, 2 }, 1);
            Assert.Equal(3, Player.CurrentBox.Count);
            Player.TransfertKnights(new List<int> { 0, 2 }, 1);
            Assert.Equal(1, Player.CurrentBox.Count);
            Assert.Equal(Craft(1).LuckValue, Player.CurrentBox.GetAt(0).LuckValue);
            Player.SwitchBox(false);
            Assert.Equal("Box N.2", Player.BoxName(Player.StorageIndex));
            Assert.Equal(30, Player.CurrentBox.Count);

            // BuyNextUpgrade returns the price of the level it targets. Storage number is priced
            // from index 1 because two boxes already exist. The new box is named Box N.3 at index
            // 2, and the storage-size upgrade passed index 2 applies to that box.
            Assert.Equal(UpgradeData.couchUpgradePrice[0], Player.BuyNextUpgrade(UpgradeType.COUCH));
            Assert.Equal(1, Player.GetCurrentUpgradeLevel(UpgradeType.COUCH));
            Assert.Equal(1000 - UpgradeData.couchUpgradePrice[0], Player.Money);
            Assert.Equal(UpgradeData.couchUpgradePrice[1], Player.GetNextUpgradePrice(UpgradeType.COUCH));
            Assert.Equal(UpgradeData.storageUpgradePrice[1], Player.BuyNextUpgrade(UpgradeType.STORAGE_NUMBER));
            Assert.Equal("Box N.3", Player.BoxName(2));
            Assert.Equal(UpgradeData.storageSizeUpgradePrice[0], Player.BuyNextUpgrade(UpgradeType.STORAGE_SIZE, 2));
            Player.SwitchBox(false);
            Assert.Equal(UpgradeData.storageSizes[1], Player.CurrentBox.MaxSize);
            // Index 3 names no box, so the price comes back as -1 and the upgrade is not unlocked.
            Assert.Equal(-1, Player.GetNextUpgradePrice(UpgradeType.STORAGE_SIZE, 3));
            Assert.False(Player.IsUnlockedUpgrade(UpgradeType.STORAGE_SIZE, 3));

            // Short of money, nothing is bought; at the top level there is no price.
            double money = Player.Money;
            // The return value is the price even when the purchase fails. Only the unchanged level
            // and money show that nothing was bought.
            Assert.Equal(UpgradeData.dispenserMultiPrice[0], Player.BuyNextUpgrade(UpgradeType.DISPENSER_MULTI));
            Assert.Equal(0, Player.GetCurrentUpgradeLevel(UpgradeType.DISPENSER_MULTI));
            Assert.Equal(money, Player.Money);
            Assert.False(Player.IsUnlockedUpgrade(UpgradeType.DISPENSER_COMBO));
            // The money added covers exactly the first museum level and the first auto level.
            // After the auto level is bought it has no next price and can't be bought again, and
            // CanOptimize becomes true.
            Player.AddMoney(UpgradeData.museumAutoPrice[0] + UpgradeData.museumUpgradePrice[0]);
            Player.BuyNextUpgrade(UpgradeType.MUSEUM);
            Player.BuyNextUpgrade(UpgradeType.MUSEUM_AUTO);
            Assert.Equal(-1, Player.GetNextUpgradePrice(UpgradeType.MUSEUM_AUTO));
            Assert.False(Player.CanBuyNextUpgrade(UpgradeType.MUSEUM_AUTO));
            Assert.True(Player.CanOptimize);
        }

        [Fact]
        public void Player_RefusesARitualWithoutKnightsPartOrMoney()
        {
            // Three Craft(3) knights and one Craft(0) knight fill the box, and the save holds no
            // money. Before any knight is placed, the ritual reports the missing knights and a
            // price of 0.
            StartWith(save => save["boxes"][0]["knights"] = Knights(Craft(3), Craft(3), Craft(3), Craft(0)));
            Assert.Equal(GameErrors.MISSING_KNIGHT, Player.StartRitual(KnightPartEnum.BODY, 0, out bool success, out double price));
            Assert.Equal(0, price);
            for (int slot = 0; slot < 4; slot++)
            {
                // Index 0 is taken each time. The asserts in this file show the box reindexing
                // after a removal (in the sale test the knight at index 2 ends up at index 0), so
                // the four slots receive all four knights in turn.
                Player.PlaceKnightInRitual(0, slot);
            }
            // NONE as the part is refused before money is checked. For BODY the price is still
            // reported, and the refusal leaves the sacrifices in their slots.
            Assert.Equal(GameErrors.NO_RITUAL, Player.StartRitual(KnightPartEnum.NONE, 0, out success, out price));
            Assert.Equal(GameErrors.NO_MONEY, Player.StartRitual(KnightPartEnum.BODY, 0, out success, out price));
            Assert.Equal(Player.GetRitualPrice(KnightPartEnum.BODY, 0), price);
            Assert.True(price > 0);
            Assert.NotNull(Player.GetKnightInRitual(0));
        }

        [Fact]
        public void Player_SendsRecoveredKnightsToABoxWithRoomOrKeepsThemInTheirSlot()
        {
            // Box 0 is full at 30 and box 1 holds 29, so only one knight can still be stored. The
            // museum and ritual each hold one knight in slot 0.
            StartWith(save =>
            {
                save["storageLevel"] = 1;
                save["storageNumber"] = 2;
                save["museum"]["museumLevel"] = 1;
                save["museum"]["knights"] = new JObject { ["0"] = JToken.FromObject(Craft(2)) };
                save["ritual"]["knights"] = new JObject { ["0"] = JToken.FromObject(Craft(3)) };
                save["boxes"][0]["knights"] = Knights(Enumerable.Range(0, 30).Select(i => Craft(0)).ToArray());
                save["boxes"].Last.AddAfterSelf(new JObject { ["name"] = "Box N.2", ["knights"] = Knights(Enumerable.Range(0, 29).Select(i => Craft(0)).ToArray()) });
            });
            // Index -1 empties the museum slot. The knight goes to the only box with room and ends
            // up at index 29 of box 1.
            Player.PlaceKnightInMuseum(-1, 0);
            Assert.Null(Player.GetKnightInMuseum(0));
            Player.SwitchBox(false);
            Assert.Equal(Craft(2).LuckValue, Player.CurrentBox.GetAt(29).LuckValue);

            // Every box is full now.
            Player.PlaceKnightInRitual(-1, 0);
            // With no room left anywhere, the ritual knight stays in slot 0 instead of being lost.
            Assert.Equal(Craft(3).LuckValue, Player.GetKnightInRitual(0).LuckValue);
        }

        [Fact]
        public void Player_LoadingASaveWithoutBoxesMakesThemAndStoresThePendingKnights()
        {
            // With boxes removed from the save, loading creates Box N.1 and stores the pending
            // purchased knight in it.
            StartWith(save =>
            {
                save.Remove("boxes");
                save["purchasedKnights"] = Knights(Craft(1));
            });
            Assert.Equal("Box N.1", Player.CurrentBox.Name);
            Assert.Equal(Craft(1).LuckValue, Player.CurrentBox.GetAt(0).LuckValue);
        }

        [Fact]
        public void Museum_EarnsWholeMinutesUpToThePiggyCapAndPlacesKnights()
        {
            // A new museum counts from its first knight, not from the start of time.
            Museum museum = new Museum(true);
            museum.MuseumLevel = 1;
            museum.SetKnight(0, Craft(0));
            Assert.Equal(0, museum.GetPiggyMoney());

            // The knight's rank selects the row of knightEarnings. Columns 0 and 1 are taken below
            // as the low and high bound of one minute's earnings.
            Knight knight = Craft(0);
            int rank = (int)knight.GetRank();
            StartWith(save =>
            {
                save["museum"]["museumLevel"] = 2;
                save["museum"]["piggyLevel"] = 10;
                save["museum"]["knights"] = new JObject { ["0"] = JToken.FromObject(knight) };
                // Fifty seconds is less than a whole minute, so the piggy bank is still empty on
                // load.
                save["museum"]["lastMoneyRecover"] = DateTime.Now.AddSeconds(-50);
            });
            Assert.True(Player.PiggyBankEmpty);
            game.Quit();
            // At 2.5 minutes only 2 whole minutes count. One knight therefore earns between 2 ×
            // the low rate and 2 × the high rate.
            WriteSave(save => save["museum"]["lastMoneyRecover"] = DateTime.Now.AddMinutes(-2.5));
            Start();
            Assert.InRange(Player.GetPiggyMoney(), 2 * GameData.knightEarnings[rank, 0], 2 * GameData.knightEarnings[rank, 1]);

            game.Quit();
            WriteSave(save =>
            {
                // Five hours at piggy level 0 earns more than the bank holds, so the money stops
                // at piggyBankSizes[0].
                save["museum"]["piggyLevel"] = 0;
                save["museum"]["lastMoneyRecover"] = DateTime.Now.AddHours(-5);
                save["boxes"][0]["knights"] = Knights(Craft(1), Craft(2));
            });
            Start();
            Assert.True(Player.PiggyBankFull);
            Assert.Equal(UpgradeData.piggyBankSizes[0], Player.GetPiggyMoney());

            // A placed knight sends the one it displaces back to storage.
            Knight placed = Player.PlaceKnightInMuseum(0, 0);
            Assert.Equal(placed, Player.GetKnightInMuseum(0));
            Assert.Equal(knight.LuckValue, Player.CurrentBox.GetAt(1).LuckValue);
            // Clearing the slot stores Craft(1) again, so the box holds three knights. Auto
            // placement then fills two slots and leaves one knight in the box.
            Player.PlaceKnightInMuseum(-1, 0);
            Assert.Null(Player.GetKnightInMuseum(0));

            // The auto placement puts the best earners on the pedestals.
            Player.AutoSetKnightInMuseum();
            Assert.Equal(Craft(2).LuckValue, Player.GetKnightInMuseum(0).LuckValue);
            Assert.Equal(Craft(1).LuckValue, Player.GetKnightInMuseum(1).LuckValue);
            Assert.Equal(1, Player.CurrentBox.Count);
            game.Quit();
        }

        [Fact]
        public void Ritual_OffersPartsUpToTheWeakestSacrificePricesThemAndConsumesTheSacrifices()
        {
            // A Craft(1) knight has its cape rarity set to NONE through JSON, then UpdateData
            // runs. Boost level 10 is set before the knights are placed.
            JObject withoutCape = JObject.FromObject(Craft(1));
            withoutCape["parts"][(int)KnightPartEnum.CAPE]["rarity"] = (int)RarityEnum.NONE;
            Knight target = withoutCape.ToObject<Knight>();
            target.UpdateData();
            Ritual ritual = new Ritual(true);
            ritual.CurrentBoostLevel = 10;
            ritual.SetKnight(0, Craft(2));
            ritual.SetKnight(1, Craft(1));
            ritual.SetKnight(2, Craft(3));
            // With only three of four slots filled, nothing can be upgraded yet.
            Assert.Empty(ritual.GetUpgradeList());
            ritual.SetKnight(3, target);

            // Parts at the weakest sacrifice's rarity, and the absent cape; not the capsule.
            List<KnightPartEnum> parts = ritual.GetUpgradeList();
            Assert.Equal(9, parts.Count);
            Assert.DoesNotContain(KnightPartEnum.SHINYNESS, parts);
            Assert.Equal(-1, ritual.GetUpgradePrice(KnightPartEnum.SHINYNESS, 0));
            // A part already at the weakest sacrifice's rarity costs half; a cape four times.
            double luck = target.LuckValue / 10000d * GameData.knightCapsuleSellFactor[0];
            Assert.Equal(luck * (0.5f * 0.01f) * 3 * Math.Pow(1.1, 2), ritual.GetUpgradePrice(KnightPartEnum.BODY, 2), 1e-9);
            Assert.Equal(luck * (4f * 0.01f), ritual.GetUpgradePrice(KnightPartEnum.CAPE, 0), 1e-9);
            Assert.Equal(UpgradeData.ritualProbabilities[10], ritual.GetUpgradeProbability(KnightPartEnum.BODY, 10));

            // The sacrifices go, whatever the roll; a success raises the part.
            bool success = ritual.UpgradePart(KnightPartEnum.CAPE, 10);
            Assert.Null(ritual.GetKnight(0));
            Assert.Null(ritual.GetKnight(2));
            Assert.Equal(success ? RarityEnum.COMMON : RarityEnum.NONE, target.GetPartRarity(KnightPartEnum.CAPE));
            Assert.Equal(success, target.Upgraded);
            Assert.False(ritual.RitualReady);
        }

        [Fact]
        public void StorageBox_RefusesKnightsWhenFullAndSortsByLuck()
        {
            StorageBox box = new StorageBox("Box");
            // A size level one past the end of the table falls back to the first size instead of
            // throwing.
            box.SizeLevel = UpgradeData.storageSizes.Length;
            Assert.Equal(UpgradeData.storageSizes[0], box.MaxSize);
            box.Add(Craft(1));
            box.Add(Craft(0));
            box.Add(Craft(2));
            // Sorting by rarity puts Craft(2), Craft(1), Craft(0) in that order when descending,
            // as their luck values show.
            box.Sort(KnightSortTypeEnum.RARITY_DESC);
            Assert.Equal(new[] { Craft(2).LuckValue, Craft(1).LuckValue, Craft(0).LuckValue }, new[] { box.GetAt(0).LuckValue, box.GetAt(1).LuckValue, box.GetAt(2).LuckValue });
            box.Sort(KnightSortTypeEnum.RARITY_ASC);
            Assert.Equal(Craft(0).LuckValue, box.GetAt(0).LuckValue);
            // The loop runs until RemainingSlots reaches 0, and every Add before that succeeds.
            // After that, Add refuses, and reading index Count or marking index -1 gives null or
            // false rather than throwing.
            while (box.RemainingSlots > 0)
            {
                Assert.True(box.Add(Craft(0)));
            }
            Assert.False(box.Add(Craft(0)));
            Assert.Equal(box.MaxSize, box.Count);
            Assert.Null(box.GetAt(box.Count));
            Assert.False(box.MarkAt(-1, FilterMarkEnum.STAR));
        }

        [Fact]
        public void DispenserAndCouch_LevelsStayInTheirTablesAndCycle()
        {
            Dispenser dispenser = new Dispenser();
            // A speed level past the table falls back to entry 0 for the speed, while level 3
            // reads entry 3.
            dispenser.CurrentSpeedLevel = UpgradeData.dispenserSpeed.Length;
            Assert.Equal(UpgradeData.dispenserSpeed[0], dispenser.CurrentSpeed);
            dispenser.CurrentSpeedLevel = 3;
            Assert.Equal(UpgradeData.dispenserSpeed[3], dispenser.CurrentSpeed);
            Assert.Equal(0, dispenser.NextAutoSell());
            dispenser.AutoLevel = 1;
            // With autoLevel 1, thirteen calls step the threshold by powers of ten from 1 up to
            // 1e11. The thirteenth call gives 0, so auto-sell turns off after the top step.
            List<double> autoSell = Enumerable.Range(0, 13).Select(i => dispenser.NextAutoSell()).ToList();
            Assert.Equal(new double[] { 1, 10, 100, 1e3, 1e4, 1e5, 1e6, 1e7, 1e8, 1e9, 1e10, 1e11, 0 }, autoSell);
            dispenser.CurrentMultiLevel = 2;
            Assert.Equal(UpgradeData.dispenserBuyNumber[2], dispenser.maxBuyNumber);
            Assert.Equal(new[] { 1, 2, 0 }, new[] { dispenser.NextMultiBuy(), dispenser.NextMultiBuy(), dispenser.NextMultiBuy() });

            // A level of -1 reads back as 0. The totals over 2000 drops each compare level 0 with
            // the top level, and every coin must be a valid index into coinValues.
            Couch couch = new Couch();
            couch.CurrentLevel = -1;
            Assert.Equal(0, couch.CurrentLevel);
            double low = Enumerable.Range(0, 2000).Sum(i => couch.DropCoin().Count);
            couch.CurrentLevel = UpgradeData.couchUpgradePrice.Length;
            List<int> coins = Enumerable.Range(0, 2000).SelectMany(i => couch.DropCoin()).ToList();
            Assert.True(coins.Count > 2 * low);
            Assert.All(coins, coin => Assert.InRange(coin, 0, GameData.coinValues.Length - 1));
        }

        [Fact]
        public void SaveManager_FallsBackToTheBackupsWhenTheSaveIsBroken()
        {
            // Loading once leaves knightBack2.json on disk. The main save is then corrupted, and
            // knightBack.json is written with money 8, which differs from knightBack2. Loading
            // returns 8, so knightBack.json is tried before knightBack2.json. Once it is deleted,
            // loading falls through to knightBack2.json and its 7.
            StartWith(save => save["money"] = 7);
            Assert.Equal(7, SaveManager.LoadData().Money);
            Assert.True(File.Exists(SaveFile("knightBack2.json")));
            File.WriteAllText(SaveFile(), "{ broken");
            JObject backup = JObject.Parse(File.ReadAllText(SaveFile("knightBack2.json")));
            backup["money"] = 8;
            File.WriteAllText(SaveFile("knightBack.json"), backup.ToString());
            Assert.Equal(8, SaveManager.LoadData().Money);
            File.Delete(SaveFile("knightBack.json"));
            Assert.Equal(7, SaveManager.LoadData().Money);
        }

        [Fact]
        public void BigNumbers_TruncatesToFourDigitsWithASuffix()
        {
            // Digits are cut, not rounded: 12.349 shows as 12.34 and 999.99 as 999.9. 1234567
            // becomes 1.234 with the M suffix, and the sign is kept for -1500. At 1e93 the text is
            // 1000 followed by the NV suffix.
            Assert.Equal("12.34", BigNumbers.GetText(12.349));
            Assert.Equal("999.9", BigNumbers.GetText(999.99));
            Assert.Equal("1.234M", BigNumbers.GetText(1234567));
            Assert.Equal("-1.5K", BigNumbers.GetText(-1500));
            Assert.Equal("1000NV", BigNumbers.GetText(1e93));
        }

        [Fact]
        public void CapsuleLaunch_FindsRowsColumnsAndDiagonalsWithWildcardsAndPropagates()
        {
            // Which knight lands in which cell follows the roll timing, the same in every draw.
            int[,] cells = Draw(null, false).Item1;

            // Column 0 and row 4 in colour 3, each with a wildcard; elsewhere no run.
            bool[,] upgraded = Draw((x, y) => x == 2 && y == 4 ? -1 : x == 0 && y == 2 ? 4 : x == 0 || y == 4 ? 3 : (x + 2 * y) % 4, false, cells).Item2;
            // The filler (x + 2y) % 4 gives side-by-side cells colours that differ by 1 and
            // stacked cells colours that differ by 2. In row 1, for example, cells 1 to 4 get 3,
            // 0, 1, 2, so no run forms outside column 0 and row 4.
            for (int x = 0; x < 5; x++)
            {
                for (int y = 0; y < 5; y++)
                {
                    Assert.Equal(x == 0 || y == 4, upgraded[x, y]);
                }
            }

            // A diagonal in colour 2 spreads to its neighbours in colour 2 or a wildcard.
            upgraded = Draw((x, y) => x == y ? 2 : x == 1 && y == 0 ? 4 : (x + 2 * y) % 4, true, cells).Item2;
            // Propagation here reaches only cells sharing a side. (0,1) has colour (0 + 2) % 4 = 2
            // and touches (0,0), so it is upgraded. (2,4) also has colour 2 but touches the
            // diagonal only at the corner of (3,3), so it stays off. (2,0) is reached through the
            // wildcard at (1,0).
            var expected = new[] { (0, 0), (1, 1), (2, 2), (3, 3), (4, 4), (0, 1), (4, 3), (1, 0), (2, 0) };
            for (int x = 0; x < 5; x++)
            {
                for (int y = 0; y < 5; y++)
                {
                    Assert.Equal(expected.Contains((x, y)), upgraded[x, y]);
                }
            }
        }

        /// <summary>
        /// Draws 25 capsules with the colours given by cell, and tells which knights a combo
        /// upgraded; without colours, tells which cell each knight landed in.
        /// </summary>
        private (int[,], bool[,]) Draw(Func<int, int, int> colour, bool propagate, int[,] cells = null)
        {
            // The save gives 25 money and level 3 for the multi-buy and current multi settings,
            // and one combo level. The two button presses must then leave 25 purchased knights,
            // which the later child count checks.
            StartWith(save =>
            {
                save["money"] = 25;
                save["dispenser"]["currentMultiLevel"] = 3;
                save["dispenser"]["multiBuyLevel"] = 3;
                save["dispenser"]["comboLevel"] = 1;
                save["dispenser"]["comboPropagation"] = propagate ? 1 : 0;
            });
            Run("press DispenserButton", "wait 1", "press Dispenser/DispenserButton");
            double[] luck = new double[25];
            for (int i = 0; i < 25; i++)
            {
                Knight knight = Player.GetPurchasedKnight(i);
                // When colours are given, cells must hold the landing map from an earlier
                // colourless draw. The map is indexed by knight, and it is used here to colour
                // each knight by the cell it will land in.
                if (colour != null)
                {
                    // The rare capsules' colour, -1, comes with a rare capsule.
                    int code = colour(cells[i, 0], cells[i, 1]);
                    JsonConvert.PopulateObject("{'capsuleColorIndex': " + code + ", 'capsuleType': " + (code < 0 ? 1 : 0) + "}", knight);
                    knight.UpdateData();
                }
                // Luck is recorded after the colour edit, so a later rise in luck comes from the
                // combo and not from the edit.
                luck[i] = knight.LuckValue;
            }
            Run("wait 12");

            // The two results use different indices. landed is indexed by knight and holds its x
            // and y, while upgraded is indexed by cell and tells whether that cell's knight gained
            // luck.
            int[,] landed = new int[25, 2];
            bool[,] upgraded = new bool[5, 5];
            Godot.Node capsules = Node<Godot.Node>("CapsuleOpener/ScrollContainer/VBoxContainer");
            Assert.Equal(25, capsules.GetChildCount());
            for (int i = 0; i < 25; i++)
            {
                CapsuleScript capsule = capsules.GetChild<CapsuleScript>(i);
                landed[capsule.KnightIndex, 0] = capsule.XCoord;
                landed[capsule.KnightIndex, 1] = capsule.YCoord;
                upgraded[capsule.XCoord, capsule.YCoord] = Player.GetPurchasedKnight(capsule.KnightIndex).LuckValue > luck[capsule.KnightIndex];
            }
            // After the 12-second wait all 25 capsules are in the container, and the reveal button
            // must be enabled.
            Assert.False(Node<Godot.TextureButton>("CapsuleOpener/RevealButton").Disabled);
            return (landed, upgraded);
        }
    }
}
