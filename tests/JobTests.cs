/*
 * Drives each part of the game end to end through the host: most tests build a save with StartWith
 * (a fresh start, a quit, an edited save, a second start), then send text commands such as press,
 * wait, swipe and hold through Run, and check both Player.Instance and the labels and visibility
 * of scene nodes. The node paths below are shared by several tests, and later sibling panels are
 * reached by appending a number to a path. All tests share one process-wide player, so each start
 * clears it first, and a test that quits and starts again (Museum, SaveAndLoad) reads back what
 * the game itself saved.
 */
using System;
using System.IO;
using System.Linq;
using Classes;
using Constants;
using Enums;
using Godot;
using Host;
using Newtonsoft.Json;
using Utils;
using Xunit;

namespace Tests
{
    /// <summary>
    /// One test for each job of the game, driven as a player drives it.
    /// </summary>
    public class JobTests : GameTest
    {
        /// <summary>
        /// The message label of the one shared pop-up; tests compare its text with message keys
        /// such as CANT_BUY_KNIGHT.
        /// </summary>
        private const string PopUp = "Pop-Up/PopUp/WarningLabel";
        private const string StoragePanel = "StorageUI/MainPanel/";
        private const string Panels = StoragePanel + "VBoxPanel/ScrollContainer/KnightListContainer/KnightStoragePanel";
        /// <summary>
        /// The first upgrade panel, which the help key below shows to be the couch upgrade; panels
        /// 2, 13 and 14 are the same path with the number appended.
        /// </summary>
        private const string UpgradePanels = "UpgradeUI/MainPanel/ScrollView/UpgradeContainer/UpgradePanel";

        public JobTests(DataDir dataDir) : base(dataDir)
        {
        }

        [Fact]
        public void Boot()
        {
            // The edited money must reach both the player and the money label, which shows this
            // small amount as plain digits.
            StartWith(save => save["money"] = 42);

            Assert.IsType<GameManager>(game.Scene);
            Assert.Equal(42, Player.Instance.Money);
            Assert.Equal("42", Text("MoneyUI/MoneyCount"));
            Assert.True(Shown("Couch"));
        }

        [Fact]
        public void Couch()
        {
            StartFresh();
            Run("hold Couch/CouchButton 3.5");

            Assert.True(Player.Instance.Money > 0);
            // The label goes through BigNumbers.GetText, so the check compares formatted text
            // rather than the raw double.
            Assert.Equal(BigNumbers.GetText(Player.Instance.Money), Text("MoneyUI/MoneyCount"));
            Assert.Contains(Children<FloatingMoney>(game.Scene), floating => floating.GetNode<Label>("MoneyParent/MoneyLabel").Text.StartsWith("+ "));
            Assert.NotEmpty(Children<CoinScript>(Node<Node>("Couch")));
            // Three seconds later every coin and floating money label has removed itself, so both
            // are short-lived effects of the hold.
            Run("wait 3");
            Assert.Empty(Children<CoinScript>(Node<Node>("Couch")));
            Assert.Empty(Children<FloatingMoney>(game.Scene));
        }

        [Fact]
        public void Navigation()
        {
            StartFresh();
            Run("press DispenserButton", "press StorageButton");
            // Pressed with no wait, the storage button came during the dispenser slide; its
            // box-size label is still empty, so the storage panel was not filled.
            Assert.Equal("", Text(StoragePanel + "BoxSizeLabel"));
            Run("wait 1");
            Assert.False(Shown("Couch"));
            Assert.True(Shown("Dispenser"));

            // A scene button pressed during a slide is ignored, and the slide ends.
            Run("press MuseumButton", "press RitualButton", "wait 1");
            Assert.False(Shown("Dispenser"));
            Assert.True(Shown("Museum"));
            Run("press RitualButton", "wait 1");
            Assert.False(Shown("Museum"));
            Assert.True(Shown("Ritual"));
            // A -300 swipe from Ritual lands on Couch and the 300 swipe below goes back to Ritual,
            // so swiping joins the two in both directions.
            Run("swipe -300", "wait 1");
            Assert.True(Shown("Couch"));
            Assert.False(Shown("Ritual"));
            // The last asserts hold only if the short swipe of 40 leaves Ritual in place.
            Run("swipe 300", "wait 1", "swipe 40", "wait 1");
            Assert.True(Shown("Ritual"));
            Assert.False(Shown("Couch"));
        }

        [Fact]
        public void SingleDraw()
        {
            // One unit of money buys exactly one draw: the click on the dispenser leaves 0.
            StartWith(save => save["money"] = 1);
            Run("press DispenserButton", "wait 1", "click Dispenser/TouchArea");

            // The drawn knight is the first one in the current box.
            Knight knight = Player.Instance.CurrentBox.GetAt(0);
            Assert.Equal(0, Player.Instance.Money);
            // A normal capsule takes its colour from the knight's own colour index; any other type
            // indexes the rare table by its enum value minus one, so the type with value 1 uses
            // entry 0.
            Color capsule = knight.CapsuleType == CapsuleTypes.NORMAL ? ColorData.normalCapsuleColors[knight.CapsuleColorIndex] : ColorData.rareCapsuleColors[(int)knight.CapsuleType - 1];
            Assert.Equal(capsule, Node<Sprite>("Dispenser/Capsule/Top").SelfModulate);
            Run("wait 1");
            // A second later the capsule's knight plays its Grow animation and the card shows the
            // drawn knight's luck text.
            Assert.Equal("Grow", Node<AnimationPlayer>("Dispenser/Capsule/KnightParent/KnightScript/AnimationPlayer").CurrentAnimation);
            Assert.Equal(knight.LuckValueText, Text("CardControl/CardFront/LuckContainer/LuckValue"));

            // With the card closed and no money left, a second purchase must give the can't-buy
            // message.
            Run("click InputCatcher", "wait 1", "press Dispenser/DispenserButton");
            Assert.Equal("CANT_BUY_KNIGHT", Text(PopUp));
        }

        [Fact]
        public void MultiDraw()
        {
            StartWith(save =>
            {
                save["money"] = 10;
                // Multi level 1 offers x5 after x1, and combo level 1 lets a row of one colour
                // raise luck.
                save["dispenser"]["currentMultiLevel"] = 1;
                save["dispenser"]["comboLevel"] = 1;
            });
            // One press of the multi-buy button picks x5; the dispenser press then spends 5 of the
            // 10.
            Run("press DispenserButton", "wait 1", "press Dispenser/DispenserPanel/MultiBuyButton", "press Dispenser/DispenserButton");
            Assert.Equal(5, Player.Instance.Money);
            double[] luck = new double[5];
            for (int i = 0; i < 5; i++)
            {
                // One colour for the whole row: a combo.
                JsonConvert.PopulateObject("{'capsuleColorIndex': 2}", Player.Instance.GetPurchasedKnight(i));
                luck[i] = Player.Instance.GetPurchasedKnight(i).LuckValue;
            }

            // Five seconds cover the row's opening, during which the combo must raise each
            // knight's luck strictly.
            Run("wait 5");
            for (int i = 0; i < 5; i++)
            {
                Assert.True(Player.Instance.GetPurchasedKnight(i).LuckValue > luck[i]);
            }
            const string capsule = "CapsuleOpener/ScrollContainer/VBoxContainer/CapsuleScript";
            // Revealing and then pressing the first capsule's button opens the card of whichever
            // purchased knight that capsule holds, found through its KnightIndex.
            Run("press CapsuleOpener/RevealButton", "wait 1", "press " + capsule + "/Button");
            Knight shown = Player.Instance.GetPurchasedKnight(Node<CapsuleScript>(capsule).KnightIndex);
            Assert.Equal(shown.LuckValueText, Text("CardControl/CardFront/LuckContainer/LuckValue"));
            // The card button flips the sell mark, so the expected mark is the opposite of the
            // current one.
            bool sell = !shown.SellMarked;
            Run("press CardButton", "click InputCatcher");
            Assert.Equal(sell, shown.SellMarked);

            // Counted after the toggle, the unmarked knights are exactly those the final reveal
            // must put in the box.
            int kept = Enumerable.Range(0, 5).Count(i => !Player.Instance.GetPurchasedKnight(i).SellMarked);
            Run("press CapsuleOpener/RevealButton", "wait 1");
            Assert.Equal(kept, Player.Instance.CurrentBox.Count);
            Assert.False(Shown("CapsuleOpener"));
        }

        [Fact]
        public void DispenserPanel()
        {
            StartWith(save =>
            {
                save["money"] = 10;
                save["dispenser"]["currentMultiLevel"] = 2;
                // Multi level 2 cycles x1, x5 and x10, and auto level 1 unlocks the auto-sell
                // thresholds checked below.
                save["dispenser"]["autoLevel"] = 1;
            });
            const string multi = "Dispenser/DispenserPanel/MultiBuyButton";
            const string autoSell = "Dispenser/DispenserPanel/AutoSellButton";
            Run("press DispenserButton", "wait 1");
            Assert.Equal("x1", Text(multi + "/QuantityLabel"));
            // Run returns the output of its last line, so a trailing print reads the label after
            // the presses before it.
            Assert.Equal("x5", Run("press " + multi, "print " + multi + "/QuantityLabel"));
            Assert.Equal("x10", Run("press " + multi, "print " + multi + "/QuantityLabel"));
            Assert.Equal("x1", Run("press " + multi, "print " + multi + "/QuantityLabel"));
            Assert.Equal("OFF", Text(autoSell + "/LuckLabel"));
            Assert.Equal("1", Run("press " + autoSell, "print " + autoSell + "/LuckLabel"));
            // Two more presses move from 1 to 100, so one step lies between them; the threshold
            // stays at 100 for the purchase below.
            Assert.Equal("100", Run("press " + autoSell, "press " + autoSell, "print " + autoSell + "/LuckLabel"));

            // From x1, one press of the multi button selects x5 again, so the dispenser press buys
            // five knights.
            Run("press " + multi, "press Dispenser/DispenserButton");
            for (int i = 0; i < 5; i++)
            {
                Knight knight = Player.Instance.GetPurchasedKnight(i);
                // With the threshold at 100, a knight is marked for sale exactly when it comes in
                // a normal capsule with luck under 100; a knight in any other capsule is kept
                // whatever its luck.
                Assert.Equal(knight.CapsuleType == CapsuleTypes.NORMAL && knight.LuckValue < 100, knight.SellMarked);
            }
            int kept = Enumerable.Range(0, 5).Count(i => !Player.Instance.GetPurchasedKnight(i).SellMarked);
            // Two reveal presses end the opening, and only the unmarked knights reach the box.
            Run("wait 4", "press CapsuleOpener/RevealButton", "press CapsuleOpener/RevealButton");
            Assert.Equal(kept, Player.Instance.CurrentBox.Count);
        }

        [Fact]
        public void Storage()
        {
            // Every part at rarity 2, 0 and 1; the asserts below expect luck to follow that order,
            // so knights[1] is the weakest and knights[0] the strongest.
            Knight[] knights = { Craft(2), Craft(0), Craft(1) };
            StartWith(save =>
            {
                save["storageLevel"] = 1;
                // Two boxes at storage level 1, each holding up to 30 knights, as both size labels
                // show.
                save["storageNumber"] = 2;
                save["boxes"][0]["knights"] = Knights(knights);
            });
            Run("press StorageButton", "wait 1");
            Assert.Equal("Box N.1", Text(StoragePanel + "BoxNameLabel"));
            Assert.Equal("[3/30]", Text(StoragePanel + "BoxSizeLabel"));
            // The list starts with the least lucky knight first; one press of the luck filter puts
            // the luckiest first.
            Assert.Equal(knights[1].LuckValueText, Text(Panels + "/KnightPanel/LuckLabel"));
            Run("press " + StoragePanel + "LuckFilterButton");
            Assert.Equal(knights[0].LuckValueText, Text(Panels + "/KnightPanel/LuckLabel"));
            // One press of the rarity filter hides the third panel, and the fourth press in all
            // shows it again.
            Run("press " + StoragePanel + "RarityFilterButton");
            Assert.False(Shown(Panels + "3"));
            Run("press " + StoragePanel + "RarityFilterButton", "press " + StoragePanel + "RarityFilterButton", "press " + StoragePanel + "RarityFilterButton");
            Assert.True(Shown(Panels + "3"));

            // Mark the luckiest knight; selling all visible ones keeps it.
            Run("toggle " + Panels + "/KnightPanel/CheckKnightButton", "press " + StoragePanel + "FilterButton", "press Filter-Pop-Up/PopUp/StarButton");
            Assert.Equal(FilterMarkEnum.STAR, Player.Instance.CurrentBox.GetAt(0).Mark);
            // One press of the mark filter leaves only starred knights, hiding panel 2; seven more
            // presses, eight in all, show every knight again before the sale.
            Run("press " + StoragePanel + "MarkFilterButton");
            Assert.False(Shown(Panels + "2"));
            for (int i = 0; i < 7; i++)
            {
                Run("press " + StoragePanel + "MarkFilterButton");
            }
            Run("press " + StoragePanel + "SellButton");
            Assert.Equal("SELL_CONFIRM", Text(PopUp));
            Run("press Pop-Up/PopUp/YesButton");
            // The test expects a fresh save to hold no money, so the balance is the two sold
            // values added and cut down to hundredths: 0.123 + 0.456 = 0.579 gives 57.9, floored
            // to 57, then 0.57.
            Assert.Equal(Math.Floor((knights[1].MoneyValue + knights[2].MoneyValue) * 100) / 100, Player.Instance.Money);
            Assert.Equal("[1/30]", Text(StoragePanel + "BoxSizeLabel"));

            // The kept knight is selected and the switch button offers box 2 as the target; OK
            // moves it there.
            Run("toggle " + Panels + "/KnightPanel/CheckKnightButton", "press " + StoragePanel + "SwitchButton");
            Assert.Equal("Box N.2", Text("List-Pop-Up/PopUp/BoxLabel"));
            Run("press List-Pop-Up/PopUp/OKButton", "press " + StoragePanel + "NextButtonRight");
            Assert.Equal("Box N.2", Text(StoragePanel + "BoxNameLabel"));
            Assert.Equal("[1/30]", Text(StoragePanel + "BoxSizeLabel"));
            Run("press " + Panels + "/KnightPanel/SeeButton");
            Assert.Equal(knights[0].LuckValueText, Text("CardControl/CardFront/LuckContainer/LuckValue"));
            // Closing the card and swiping 300 pages the storage back to box 1.
            Run("click InputCatcher", "swipe 300");
            Assert.Equal("Box N.1", Text(StoragePanel + "BoxNameLabel"));
            Run("wait 1", "press " + StoragePanel + "CloseButton", "wait 1");
            Assert.False(Shown("StorageUI"));
        }

        [Fact]
        public void Upgrades()
        {
            StartWith(save =>
            {
                save["money"] = 30;
                save["storageLevel"] = 1;
                save["storageNumber"] = 2;
            });
            Run("press UpgradeButton", "wait 1");
            Assert.Equal("Lv. 0/10", Text(UpgradePanels + "/ProgressBar/ProgressLabel"));
            Assert.False(Shown(UpgradePanels + "3"));
            Assert.True(Shown(UpgradePanels + "14"));
            Assert.False(Shown(UpgradePanels + "15"));

            Run("press " + UpgradePanels + "/HelpButton");
            Assert.Equal("HELP_UPGRADE_COUCH", Text(PopUp));
            // An upgrade press asks for confirmation first; the Yes below completes it.
            Run("press " + UpgradePanels + "/UpgradeButton");
            Assert.Equal("UPGRADE_CONFIRM", Text(PopUp));
            Run("press Pop-Up/PopUp/YesButton");
            // 30 - 10: the first couch level costs 20 here, and the museum level bought next takes
            // the last 10.
            Assert.Equal(10, Player.Instance.Money);
            Assert.Equal("Lv. 1/10", Text(UpgradePanels + "/ProgressBar/ProgressLabel"));

            Assert.False(Node<Sprite>("Museum/Pedestal/Pedestal0").Visible);
            // Panel 2 is the museum upgrade: buying its first level reveals the first pedestal.
            Run("press " + UpgradePanels + "2/UpgradeButton", "press Pop-Up/PopUp/YesButton");
            Assert.Equal(0, Player.Instance.Money);
            Assert.True(Node<Sprite>("Museum/Pedestal/Pedestal0").Visible);
            // With no money left, the same couch panel reports that it cannot upgrade.
            Run("press " + UpgradePanels + "/UpgradeButton");
            Assert.Equal("CANT_UPGRADE", Text(PopUp));

            // A help press on another box while the purchase waits leaves the purchase as it was.
            Player.Instance.AddMoney(UpgradeData.storageSizeUpgradePrice[0]);
            Run("press " + UpgradePanels + "13/UpgradeButton", "press " + UpgradePanels + "14/HelpButton", "press Pop-Up/PopUp/YesButton");
            // The Yes confirms the purchase started on panel 13, while panel 14, whose help was
            // shown, stays at level 0.
            Assert.Equal("Lv. 1/10", Text(UpgradePanels + "13/ProgressBar/ProgressLabel"));
            Assert.Equal("Lv. 0/10", Text(UpgradePanels + "14/ProgressBar/ProgressLabel"));
        }

        [Fact]
        public void Museum()
        {
            StartWith(save =>
            {
                save["museum"]["museumLevel"] = 1;
                save["boxes"][0]["knights"] = Knights(Craft(1));
            });
            Run("press MuseumButton", "wait 1");
            Assert.True(Node<Sprite>("Museum/Pedestal/Pedestal0").Visible);
            Assert.False(Node<Sprite>("Museum/Pedestal/Pedestal1").Visible);
            // The pedestal button opens storage, and the place button on its first panel moves
            // that knight out of the box onto pedestal 0.
            Run("press Museum/Pedestal/KnightButton0", "wait 1", "press " + Panels + "/KnightPanel/PlaceButton", "wait 1");
            Assert.NotNull(Player.Instance.GetKnightInMuseum(0));
            Assert.Equal(0, Player.Instance.CurrentBox.Count);
            Assert.True(Node<Node2D>("Museum/Pedestal/Pedestal0/KnightPlace").Visible);
            // Pressing an occupied pedestal shows that knight's card together with its cancel
            // button.
            Run("press Museum/Pedestal/KnightButton0");
            Assert.True(Shown("CardButton"));
            Assert.True(Shown("CardCancelButton"));

            // Minutes later the piggy bank has filled; pressing it pays out.
            game.Quit();
            // WriteSave also sets LastSaveDate far back, and a lastMoneyRecover 3.5 minutes ago is
            // enough for the bank to hold its first size.
            WriteSave(save => save["museum"]["lastMoneyRecover"] = DateTime.Now.AddMinutes(-3.5));
            Start();
            Assert.False(Player.Instance.PiggyBankEmpty);
            Run("press MuseumButton", "wait 1", "press Museum/Pedestal/PiggyButton");
            // Money was 0, so the payout equals piggyBankSizes[0] exactly.
            Assert.Equal(UpgradeData.piggyBankSizes[0], Player.Instance.Money);
            Assert.True(Player.Instance.PiggyBankEmpty);
            // Cancelling on the card takes the knight off the pedestal and back into the box.
            Run("press Museum/Pedestal/KnightButton0", "press CardCancelButton");
            Assert.Null(Player.Instance.GetKnightInMuseum(0));
            Assert.Equal(1, Player.Instance.CurrentBox.Count);
            // The piggy-bank money pays for one draw, which adds a second knight to the box.
            Run("press DispenserButton", "wait 1", "press Dispenser/DispenserButton");
            Assert.Equal(2, Player.Instance.CurrentBox.Count);
        }

        [Fact]
        public void Ritual()
        {
            StartWith(save =>
            {
                save["money"] = 1000000;
                save["ritual"]["currentBoostLevel"] = 10;
                save["boxes"][0]["knights"] = Knights(Craft(3), Craft(0), Craft(3), Craft(3));
            });
            Run("press RitualButton", "wait 1", "press Ritual/DispenserPanel/SacrificeButton");
            // With no knights placed, the sacrifice is refused.
            Assert.Equal("CANT_DO_RITUAL", Text(PopUp));
            // The weakest knight, first in storage, goes to the upgraded slot 3.
            foreach (int slot in new[] { 3, 0, 1, 2 })
            {
                // Each slot button opens storage and places the knight on its first panel, so the
                // order of the slots decides which knight lands where.
                Run("press Ritual/KnightButton" + slot, "wait 1", "press " + Panels + "/KnightPanel/PlaceButton", "wait 1");
            }
            Knight target = Player.Instance.GetKnightInRitual(3);
            // Craft(0) parts read as COMMON, which confirms that slot 3 holds the rarity-0 knight.
            Assert.Equal(RarityEnum.COMMON, target.GetPartRarity(KnightPartEnum.BODY));
            Assert.Equal("60%", Text("Ritual/DispenserPanel/ProbabilityButton/ProbabilityLabel"));
            // After these presses the chance shows 5% and the rune sprite is the face part's, so
            // the ritual now aims at FACE.
            Run("press Ritual/DispenserPanel/ProbabilityButton", "press Ritual/DispenserPanel/PartTypeButton");
            Assert.Equal("5%", Text("Ritual/DispenserPanel/ProbabilityButton/ProbabilityLabel"));
            Assert.Equal(ResourcePaths.runeSprites[(int)KnightPartEnum.FACE], Node<Sprite>("Ritual/RuneSprite").Texture.ResourcePath);
            // The price label must show this price for the face part in BigNumbers' text form.
            double price = Player.Instance.GetRitualPrice(KnightPartEnum.FACE, 0);
            Assert.Equal(BigNumbers.GetText(price), Text("Ritual/DispenserPanel/PriceLabel"));

            // The sacrifice charges that price and empties slot 0.
            Run("press Ritual/DispenserPanel/SacrificeButton");
            Assert.Equal(1000000 - price, Player.Instance.Money);
            Assert.Null(Player.Instance.GetKnightInRitual(0));
            // The outcome is random; Upgraded on the target tells which animation and which face
            // rarity to expect, one step above COMMON on success.
            Assert.Equal(target.Upgraded ? "Fire" : "FireFail", Node<AnimationPlayer>("Ritual/AnimationPlayer").CurrentAnimation);
            Assert.Equal(target.Upgraded ? RarityEnum.UNCOMMON : RarityEnum.COMMON, target.GetPartRarity(KnightPartEnum.FACE));
            Assert.True(Node<KnightScript>("Ritual/Knight0").Visible);
            // The fire shows the target as it stands, here with its body raised.
            Assert.Same(target, Player.Instance.RitualKnight);
            // Raising the body by hand and calling RitualUpdate must refresh the Knight3 body
            // sprite to the new texture path, since the ritual display holds the same knight
            // object.
            target.UpgradePartRarity(KnightPartEnum.BODY, 1);
            Node<RitualManager>("Ritual").RitualUpdate();
            Assert.Equal(target.GetTexturePath(KnightSpriteEnum.BODY), Node<Sprite>("Ritual/Knight3/Body").Texture.ResourcePath);
            // A second later the fire ends: the sprite for slot 0 hides and the target at slot 3
            // stays shown.
            Run("wait 1");
            Assert.False(Node<KnightScript>("Ritual/Knight0").Visible);
            Assert.True(Node<KnightScript>("Ritual/Knight3").Visible);
        }

        [Fact]
        public void SaveAndLoad()
        {
            StartFresh();
            Run("hold Couch/CouchButton 2");
            double money = Player.Instance.Money;
            Run("wait 60");
            Game.WaitForSave();
            // The file must exist before Quit, so the game saves on its own during the minute of
            // play.
            Assert.True(File.Exists(SaveFile()));
            game.Quit();
            // The saved money equals the money after the hold, and a knightBack.json file is
            // written beside the main save.
            Assert.Equal(money, Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(SaveFile()))["money"].ToObject<double>());
            Assert.True(File.Exists(SaveFile("knightBack.json")));

            Start();
            Assert.Equal(money, Player.Instance.Money);
            // With the main save unreadable, the next start must still load the same money;
            // knightBack.json, checked above, is the other save file present.
            File.WriteAllText(SaveFile(), "{ broken");
            Start();
            Assert.Equal(money, Player.Instance.Money);
        }

        [Fact]
        public void LuckStatistics()
        {
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            // The statistics scene prints its results to the console; the output is captured, and
            // the finally block restores the real console even if the start throws.
            Console.SetOut(output);
            try
            {
                Start(Game.LuckStatisticsScene);
            }
            finally
            {
                Console.SetOut(console);
            }
            // Ten tier lines are expected, each with its value after '='; the last tier's average
            // must exceed the first's.
            string[] lines = output.ToString().Split('\n').Where(line => line.StartsWith("Average value for tier")).ToArray();
            Assert.Equal(10, lines.Length);
            Assert.True(double.Parse(lines[9].Split('=')[1]) > double.Parse(lines[0].Split('=')[1]));
        }

        /// <summary>
        /// Only direct children are searched, and a child of another type is dropped by the as-cast
        /// rather than failing.
        /// </summary>
        private static T[] Children<T>(Node parent) where T : class
        {
            return Enumerable.Range(0, parent.GetChildCount()).Select(i => parent.GetChild(i) as T).Where(child => child != null).ToArray();
        }
    }
}
