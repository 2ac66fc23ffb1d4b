namespace Constants
{
    public static class ResourcePaths
    {
        /// <summary>
        /// Each knight directory ends in '/', so concatenating a file name gives a full path;
        /// without the slash the folder and file names would run together.
        /// </summary>
        public const string knightHelmetsPath = "res://Sprites/Knight/Helmets/";
        public const string knightArmorsPath = "res://Sprites/Knight/Armors/";
        /// <summary>
        /// The capes folder sits inside the armor folder, and the enchant folders likewise sit
        /// inside their hand folders.
        /// </summary>
        public const string knightCapesPath = "res://Sprites/Knight/Armors/Capes/";
        public const string knightBodiesPath = "res://Sprites/Knight/Bodies/";
        public const string knightFacesPath = "res://Sprites/Knight/Faces/";
        public const string knightMainHandsPath = "res://Sprites/Knight/MainHands/";
        public const string knightMainHandEnchantsPath = "res://Sprites/Knight/MainHands/Enchants/";
        public const string knightOffHandsPath = "res://Sprites/Knight/OffHands/";
        public const string knightOffHandEnchantsPath = "res://Sprites/Knight/OffHands/Enchants/";
        public const string knightPedestalsPath = "res://Sprites/Knight/Pedestals/";

        /// <summary>
        /// Top overlays for progress bars with ten, five or no level marks; UpgradeData.level10Bar
        /// and level5Bar hold the mark positions for the first two.
        /// </summary>
        public const string progressBar10Level = "res://Sprites/UI/Upgrade/ProgressBarTop10.png";
        public const string progressBar5Level = "res://Sprites/UI/Upgrade/ProgressBarTop5.png";
        public const string progressBarNoLevel = "res://Sprites/UI/Upgrade/ProgressBarTop.png";

        public const string normalPiggyPath = "res://Sprites/Museum/PiggyBank.png";
        public const string fullPiggyPath = "res://Sprites/Museum/FullPiggyBank.png";

        public const string rightHandIconPath = "res://Sprites/UI/Card/Icon_Right_Hand.png";
        public const string leftHandIconPath = "res://Sprites/UI/Card/Icon_Left_Hand.png";

        public const string knightUpgradeIconPath = "res://Sprites/UI/Card/upgraded_icon.png";

        /// <summary>
        /// Scene files (.tscn) to be instanced at runtime, as opposed to the .png textures above.
        /// </summary>
        public const string knightScene = "res://Nodes/Knight.tscn";
        public const string capsuleScene = "res://Nodes/Capsule.tscn";
        public const string coinScene = "res://Nodes/Coin.tscn";
        public const string floatingCoinScene = "res://Nodes/FloatingMoney.tscn";
        public const string knightCardScene = "res://Scenes/UI/UICard.tscn";
        public const string knightStoragePanelScene = "res://Scenes/UI/KnightStoragePanel.tscn";
        public const string upgradePanelScene = "res://Scenes/UI/UpgradePanel.tscn";

        public const string exchangeIcon = "res://Sprites/UI/exchange_icon.png";
        public const string sellIcon = "res://Sprites/UI/sell_icon.png";
        public const string unSellIcon = "res://Sprites/UI/unsell_icon.png";

        /// <summary>
        /// Eleven layer names; each hand is followed by its enchant layer, and ColorCape comes
        /// right after Cape.
        /// </summary>
        public static readonly string[] knightSprites = new string[]{ "Base", "Body", "Face", "Armor", "Cape", "ColorCape", "Helmet", "RightHand", "RightHandEnchant", "LeftHand", "LeftHandEnchant" };

        /// <summary>
        /// Seven boost sprites interleaving two series: rarity boosts 0 to 3 sit at indices 0, 1, 3
        /// and 5, and rank boosts 0 to 2 at indices 2, 4 and 6.
        /// </summary>
        public static readonly string[] upgradeSprites = new string[] { 
            "res://Sprites/Capsule/rarity_boost_0.png" ,
            "res://Sprites/Capsule/rarity_boost_1.png",
            "res://Sprites/Capsule/rank_boost_0.png",
            "res://Sprites/Capsule/rarity_boost_2.png",
            "res://Sprites/Capsule/rank_boost_1.png",
            "res://Sprites/Capsule/rarity_boost_3.png",
            "res://Sprites/Capsule/rank_boost_2.png"
        };

        /// <summary>
        /// Eleven rune sprites; rune_none comes last, at index 10, after the ten named runes.
        /// </summary>
        public static readonly string[] runeSprites = new string[] { 
            "res://Sprites/Ritual/rune_body.png",
            "res://Sprites/Ritual/rune_head.png",
            "res://Sprites/Ritual/rune_armor.png",
            "res://Sprites/Ritual/rune_cloak.png",
            "res://Sprites/Ritual/rune_helmet.png",
            "res://Sprites/Ritual/rune_main.png",
            "res://Sprites/Ritual/rune_enchant_1.png",
            "res://Sprites/Ritual/rune_shield.png",
            "res://Sprites/Ritual/rune_enchant_2.png",
            "res://Sprites/Ritual/rune_shiny.png",
            "res://Sprites/Ritual/rune_none.png"
        };

        /// <summary>
        /// Four emitter scenes, indexed 0 to 3.
        /// </summary>
        public static readonly string[] shinyEmiters = new string[]{
            "res://Nodes/ShinyEmiters/shiny1.tscn",
            "res://Nodes/ShinyEmiters/shiny2.tscn",
            "res://Nodes/ShinyEmiters/shiny3.tscn",
            "res://Nodes/ShinyEmiters/shiny4.tscn"
        };

        /// <summary>
        /// Thirteen icons, as many as the upgrade types for which GetMaxUpgradeLevel returns a
        /// level; the museum, dispenser and ritual entries repeat so that several upgrades share
        /// one image.
        /// </summary>
        public static readonly string[] upgradeIconsPath = new string[]{
            "res://Sprites/UI/Upgrade/Couch.png",
            "res://Sprites/UI/Upgrade/Museum.png",
            "res://Sprites/UI/Upgrade/Museum.png",
            "res://Sprites/UI/Upgrade/Piggy.png",
            "res://Sprites/UI/Upgrade/Dispenser.png",
            "res://Sprites/UI/Upgrade/Dispenser.png",
            "res://Sprites/UI/Upgrade/Dispenser.png",
            "res://Sprites/UI/Upgrade/Dispenser.png",
            "res://Sprites/UI/Upgrade/Dispenser.png",
            "res://Sprites/UI/Upgrade/Ritual.png",
            "res://Sprites/UI/Upgrade/Ritual.png",
            "res://Sprites/UI/Upgrade/Storage.png",
            "res://Sprites/UI/Upgrade/Storage_size.png"
        };

        /// <summary>
        /// Six letter sprites, indexed 0 to 5.
        /// </summary>
        public static readonly string[] lettersPath = new string[]{
            "res://Sprites/UI/Card/Letter_C.png",
            "res://Sprites/UI/Card/Letter_U.png",
            "res://Sprites/UI/Card/Letter_E.png",
            "res://Sprites/UI/Card/Letter_L.png",
            "res://Sprites/UI/Card/Letter_M.png",
            "res://Sprites/UI/Card/Letter_X.png"
        };

        /// <summary>
        /// Eight filter icons: index 0 is the no-filter icon, 1 to 6 are single shapes, and index 7
        /// is filter_icons.png.
        /// </summary>
        public static readonly string[] filterIcons = new string[]{
            "res://Sprites/UI/Storage/filter_icon_none.png",
            "res://Sprites/UI/Storage/filter_icon_star.png",
            "res://Sprites/UI/Storage/filter_icon_square.png",
            "res://Sprites/UI/Storage/filter_icon_heart.png",
            "res://Sprites/UI/Storage/filter_icon_cross.png",
            "res://Sprites/UI/Storage/filter_icon_circle.png",
            "res://Sprites/UI/Storage/filter_icon_octo.png",
            "res://Sprites/UI/Storage/filter_icons.png"
        };

        /// <summary>
        /// Five nameplates, the same count as rarityColors.
        /// </summary>
        public static readonly string[] nameBorders = new string[]{
            "res://Sprites/UI/Card/Nameplate_0.png",
            "res://Sprites/UI/Card/Nameplate_1.png",
            "res://Sprites/UI/Card/Nameplate_2.png",
            "res://Sprites/UI/Card/Nameplate_3.png",
            "res://Sprites/UI/Card/Nameplate_4.png"
        };

        /// <summary>
        /// Smaller storage-view nameplates, also five entries, kept parallel to nameBorders.
        /// </summary>
        public static readonly string[] smallNameBorders = new string[]{
            "res://Sprites/UI/Storage/name_plate_0.png",
            "res://Sprites/UI/Storage/name_plate_1.png",
            "res://Sprites/UI/Storage/name_plate_2.png",
            "res://Sprites/UI/Storage/name_plate_3.png",
            "res://Sprites/UI/Storage/name_plate_4.png"
        };

        /// <summary>
        /// Four capsule icons, the same count as ColorData.rareCapsuleColors.
        /// </summary>
        public static readonly string[] capsuleIconPaths = new string[]{ 
            "res://Sprites/UI/Card/SilverCapsule.png", 
            "res://Sprites/UI/Card/GoldCapsule.png", 
            "res://Sprites/UI/Card/RedCapsule.png", 
            "res://Sprites/UI/Card/BlackCapsule.png" 
        };

        /// <summary>
        /// Indices 0 to 3 are plates and 4 to 5 are icons.
        /// </summary>
        public static readonly string[] cardPartPanels = new string[] {
            "res://Sprites/UI/Card/PartPlate.png",              //Normal panel
            "res://Sprites/UI/Card/PartPlateUpBot.png",         //Up border - bot ext 
            "res://Sprites/UI/Card/PartPlateUpMid.png",         //Up border - mid ext
            "res://Sprites/UI/Card/PartPlateUpTop.png",         //Up border - top ext
            "res://Sprites/UI/Card/PartIconPanel.png",          //Normal icon
            "res://Sprites/UI/Card/PartIconPanelUp.png"         //Up icon
        };

        /// <summary>
        /// index 0 - index of the knight's data
        /// index 1 - rarity of the knight's data
        /// </summary>
        public const int KNIGHT_DATA_INDEX = 0;
        public const int KNIGHT_DATA_RARITY = 1;
    }
}
