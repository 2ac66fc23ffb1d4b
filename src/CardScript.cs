/*
 * Fills a knight card control from a Classes.Knight and scrolls an overlong name. _Ready caches
 * every node reference and six panel textures, and it must run before UpdateCard uses them.
 * UpdateCard writes the rank colours, the nine part panels, four pair icons, the hand, capsule and
 * upgrade icons, the name labels and the luck text, then turns on processing. _Process waits a
 * short delay and, if the name row is wider than its scroller, duplicates the row once and scrolls
 * through it in a loop; otherwise it turns itself off. ShowCard and HideCard only play animations,
 * guarded by cardHidden.
 */
using Godot;

public class CardScript : Control
{
	Label luckValue;
	Label rankName;

	TextureRect cardBorder;
	TextureRect cardCenter;
	TextureRect[] rarityPartTextures;
	TextureRect[] panelPartTextures;
	TextureRect[] panelPairTextures;
	Label[] partNameLabels;
	TextureRect rightHandIcon;
	TextureRect capsuleIcon;
	TextureRect upgradeIcon;
	AnimationPlayer myAnimationPlayer;
	/// <summary>
	/// Starts true so the first ShowCard call plays "ShowCard"; the flag stops either animation
	/// from restarting when it is asked for twice in a row.
	/// </summary>
	bool cardHidden = true;

	ScrollContainer nameScroller;
	HBoxContainer nameContainerParent;
	HBoxContainer nameContainer;
	/// <summary>
	/// Second copy of the name row, created lazily by _Process so the scrolling text wraps with no
	/// gap; UpdateCard frees it before drawing the next knight.
	/// </summary>
	HBoxContainer nameContainerCopy;
	Label[] nameLabels;
	TextureRect nameBorder;
	Texture[] panelTextures;
	bool nameCopied = false;
	/// <summary>
	/// Delay in seconds after each ResetScroller before scrolling begins; currentWaitingTime counts
	/// up toward it.
	/// </summary>
	float waitingTime = 0.5f;
	float currentWaitingTime = 0.0f;

	public override void _Ready()
	{
		// _Process stays off until UpdateCard has filled in a knight, so nothing scrolls on an
		// empty card.
		SetProcess(false);
		// Index roles as used in UpdateCard: 0 is the plain panel background, 1 to 3 are tier
		// backgrounds, and 4 and 5 are the pair icon textures for the unmatched and matched cases.
		panelTextures = new Texture[6];
		for(int i = 0; i < 6; i++)
		{
			panelTextures[i] = GD.Load<Texture>(Constants.ResourcePaths.cardPartPanels[i]);
		}
		nameScroller = GetNode<ScrollContainer>("CardFront/NamePlate/ScrollNameContainer");
		nameContainerParent = GetNode<HBoxContainer>("CardFront/NamePlate/ScrollNameContainer/DoubleNameContainer");
		nameContainer = GetNode<HBoxContainer>("CardFront/NamePlate/ScrollNameContainer/DoubleNameContainer/NameContainer");
		// Labels 0 to 2 take knight parts 9 to 11, label 3 is the spacer filled in only while a
		// name copy exists, and label 4 is recoloured by SameTierName.
		nameLabels = new Label[5];
		nameLabels[0] = GetNode<Label>("CardFront/NamePlate/ScrollNameContainer/DoubleNameContainer/NameContainer/NameLabel");
		nameLabels[1] = GetNode<Label>("CardFront/NamePlate/ScrollNameContainer/DoubleNameContainer/NameContainer/TraitLabel");
		nameLabels[2] = GetNode<Label>("CardFront/NamePlate/ScrollNameContainer/DoubleNameContainer/NameContainer/TitleLabel");
		nameLabels[3] = GetNode<Label>("CardFront/NamePlate/ScrollNameContainer/DoubleNameContainer/NameContainer/PlaceHolder2");
		nameLabels[4] = GetNode<Label>("CardFront/NamePlate/ScrollNameContainer/DoubleNameContainer/NameContainer/TheLabel");
		nameBorder = GetNode<TextureRect>("CardFront/NamePlate");

		rankName = GetNode<Label>("CardFront/RankLabel");

		luckValue = GetNode<Label>("CardFront/LuckContainer/LuckValue");

		cardBorder = GetNode<TextureRect>("CardBorder");
		cardCenter = GetNode<TextureRect>("CardFront");

		// This array, panelPartTextures and partNameLabels share one order, and UpdateCard casts
		// each index 0 to 8 to KnightPartEnum, so all three must stay aligned with that enum.
		rarityPartTextures = new TextureRect[9];
		rarityPartTextures[0] = GetNode<TextureRect>(
			"CardFront/PartsContainer/BodyPartPanel/IconRarityPanel/PartRarity");
		rarityPartTextures[1] = GetNode<TextureRect>(
			"CardFront/PartsContainer/FacePartPanel/IconRarityPanel/PartRarity");
		rarityPartTextures[2] = GetNode<TextureRect>(
			"CardFront/PartsContainer/ArmorPartPanel/IconRarityPanel/PartRarity");
		rarityPartTextures[3] = GetNode<TextureRect>(
			"CardFront/PartsContainer/CapePartPanel/IconRarityPanel/PartRarity");
		rarityPartTextures[4] = GetNode<TextureRect>(
			"CardFront/PartsContainer/HelmetPartPanel/IconRarityPanel/PartRarity");
		rarityPartTextures[5] = GetNode<TextureRect>(
			"CardFront/PartsContainer/MainHandPartPanel/IconRarityPanel/PartRarity");
		rarityPartTextures[6] = GetNode<TextureRect>(
			"CardFront/PartsContainer/MainEnchantPartPanel/IconRarityPanel/PartRarity");
		rarityPartTextures[7] = GetNode<TextureRect>(
			"CardFront/PartsContainer/OffHandPartPanel/IconRarityPanel/PartRarity");
		rarityPartTextures[8] = GetNode<TextureRect>(
			"CardFront/PartsContainer/OffEnchantPartPanel/IconRarityPanel/PartRarity");

		panelPartTextures = new TextureRect[9];
		panelPartTextures[0] = GetNode<TextureRect>("CardFront/PartsContainer/BodyPartPanel");
		panelPartTextures[1] = GetNode<TextureRect>("CardFront/PartsContainer/FacePartPanel");
		panelPartTextures[2] = GetNode<TextureRect>("CardFront/PartsContainer/ArmorPartPanel");
		panelPartTextures[3] = GetNode<TextureRect>("CardFront/PartsContainer/CapePartPanel");
		panelPartTextures[4] = GetNode<TextureRect>("CardFront/PartsContainer/HelmetPartPanel");
		panelPartTextures[5] = GetNode<TextureRect>("CardFront/PartsContainer/MainHandPartPanel");
		panelPartTextures[6] = GetNode<TextureRect>("CardFront/PartsContainer/MainEnchantPartPanel");
		panelPartTextures[7] = GetNode<TextureRect>("CardFront/PartsContainer/OffHandPartPanel");
		panelPartTextures[8] = GetNode<TextureRect>("CardFront/PartsContainer/OffEnchantPartPanel");

		// Entries 0 and 1 sit on the armor and helmet panels, and entries 2 and 3 sit on the two
		// enchant panels.
		panelPairTextures = new TextureRect[4];
		panelPairTextures[0] = GetNode<TextureRect>(
			"CardFront/PartsContainer/ArmorPartPanel/IconPartPanel");
		panelPairTextures[1] = GetNode<TextureRect>(
			"CardFront/PartsContainer/HelmetPartPanel/IconPartPanel");
		panelPairTextures[2] = GetNode<TextureRect>(
			"CardFront/PartsContainer/MainEnchantPartPanel/IconPartPanel");
		panelPairTextures[3] = GetNode<TextureRect>(
			"CardFront/PartsContainer/OffEnchantPartPanel/IconPartPanel");

		partNameLabels = new Label[9];
		partNameLabels[0] = GetNode<Label>(
			"CardFront/PartsContainer/BodyPartPanel/PartNameLabel");
		partNameLabels[1] = GetNode<Label>(
			"CardFront/PartsContainer/FacePartPanel/PartNameLabel");
		partNameLabels[2] = GetNode<Label>(
			"CardFront/PartsContainer/ArmorPartPanel/PartNameLabel");
		partNameLabels[3] = GetNode<Label>(
			"CardFront/PartsContainer/CapePartPanel/PartNameLabel");
		partNameLabels[4] = GetNode<Label>(
			"CardFront/PartsContainer/HelmetPartPanel/PartNameLabel");
		partNameLabels[5] = GetNode<Label>(
			"CardFront/PartsContainer/MainHandPartPanel/PartNameLabel");
		partNameLabels[6] = GetNode<Label>(
			"CardFront/PartsContainer/MainEnchantPartPanel/PartNameLabel");
		partNameLabels[7] = GetNode<Label>(
			"CardFront/PartsContainer/OffHandPartPanel/PartNameLabel");
		partNameLabels[8] = GetNode<Label>(
			"CardFront/PartsContainer/OffEnchantPartPanel/PartNameLabel");

		rightHandIcon = GetNode<TextureRect>(
			"CardFront/RightHandIcon");

		upgradeIcon = GetNode<TextureRect>(
			"CardFront/UpgradeIcon");
		capsuleIcon = GetNode<TextureRect>(
			"CardFront/CapsuleIcon");
		myAnimationPlayer = GetNode<AnimationPlayer>(
			"AnimationPlayer");

		// Every time the card becomes visible, OnVisible sends the name back to the start and
		// restarts the scroll delay.
		Connect("visibility_changed", this, "OnVisible");
	}

    #region Card Families
	public void ShowCard()
	{
		if(cardHidden)
		{
			cardHidden = false;
			myAnimationPlayer.Play("ShowCard");
		}
	}

	public void HideCard()
	{
		if(!cardHidden)
		{
			cardHidden = true;
			myAnimationPlayer.Play("HideCard");
		}
	}

    #endregion

    #region Card Edition
    public void UpdateCard(Classes.Knight newKnight)
	{
		// Ends up holding the rarity of the last name part read in the loop below (part 11), which
		// picks the name border.
		Enums.RarityEnum rarity = Enums.RarityEnum.NONE;

		// Stops scrolling and frees the previous duplicate, which would otherwise stay beside the
		// new name. QueueFree is deferred, and IsInstanceValid skips a copy that is already gone.
		SetProcess(false);
		if(nameContainerCopy != null && 
			Godot.Object.IsInstanceValid(nameContainerCopy))
		{
			nameContainerCopy.QueueFree();
		}
		nameCopied = false;
		// Clearing the spacer keeps the measured width of nameContainer down to the name itself
		// until _Process adds a copy.
		nameLabels[3].Text = ""; 

		// With a null knight the old contents stay on screen, and processing stays off after the
		// reset above.
		if (newKnight != null)
		{
			//Border & Rank
			int rankIndex = (int)newKnight.GetRank();
			// The second index of rankColors selects the shade: 2 for the border and the rank
			// text, 1 for the text outline, and 0 for the card centre.
			cardBorder.SelfModulate = Constants.ColorData.rankColors[rankIndex, 2];

			// Builds a key from the rank number, so rank 3 gives "SMALL_RANK_3".
			rankName.Text = "SMALL_RANK_" + rankIndex;
			rankName.AddColorOverride("font_color", cardBorder.SelfModulate);
			rankName.AddColorOverride(
				"font_outline_modulate", Constants.ColorData.rankColors[rankIndex, 1]);

			cardCenter.SelfModulate = Constants.ColorData.rankColors[rankIndex, 0];
            //BG Panels
            for (int i = 0; i < 9; i++)
            {
                // Every panel goes back to the plain texture and to white before the tier checks,
                // so highlights from an earlier knight never carry over.
                panelPartTextures[i].Texture = panelTextures[0];
                panelPartTextures[i].SelfModulate = Godot.Colors.White;

                // All Panels
                partNameLabels[i].Text = newKnight.GetNameString((Enums.KnightPartEnum)i);
                int rarityIndex =newKnight.GetPartRarityIndex((Enums.KnightPartEnum)i);
                // A negative rarity index means the part has no rarity, so the label uses text
                // colour 0 and letter texture 5 in place of an indexed lookup.
                if(rarityIndex<0)
                {
                    partNameLabels[i].SelfModulate =Constants.ColorData.textColors[0];
                    rarityPartTextures[i].Texture = GD.Load<Texture>(
                        Constants.ResourcePaths.lettersPath[5]);
                }
                else
                {
                    partNameLabels[i].SelfModulate =
                        Constants.ColorData.textColors[rarityIndex];
                    rarityPartTextures[i].Texture = GD.Load<Texture>(
                        Constants.ResourcePaths.lettersPath[rarityIndex]);
                }
            }
            // Armor & Body & Face
            if (newKnight.SameTierPhysical)
            {
                // The body and face panels take tier textures 3 and 1, each tinted with its own
                // label's rarity colour.
                panelPartTextures[0].Texture = panelTextures[3];
                panelPartTextures[1].Texture = panelTextures[1];
                panelPartTextures[0].SelfModulate = partNameLabels[0].SelfModulate;
                panelPartTextures[1].SelfModulate = partNameLabels[1].SelfModulate;
            }

            // Helmet & Main Hand & Off Hand & Cape & Main Enchant & Off Enchant
            if (newKnight.SameTierEquipments)
            {
                panelPartTextures[2].Texture = panelTextures[2];
                panelPartTextures[3].Texture = panelTextures[2];
                panelPartTextures[4].Texture = panelTextures[1];
                panelPartTextures[5].Texture = panelTextures[2];
                panelPartTextures[6].Texture = panelTextures[2];
                panelPartTextures[7].Texture = panelTextures[2];
                panelPartTextures[8].Texture = panelTextures[3];

                // Every equipment panel here is tinted with the helmet label's colour (index 4).
                panelPartTextures[2].SelfModulate = partNameLabels[4].SelfModulate;
                panelPartTextures[3].SelfModulate = partNameLabels[4].SelfModulate;
                panelPartTextures[4].SelfModulate = partNameLabels[4].SelfModulate;
                panelPartTextures[5].SelfModulate = partNameLabels[4].SelfModulate;
				panelPartTextures[6].SelfModulate = partNameLabels[4].SelfModulate;
                panelPartTextures[7].SelfModulate = partNameLabels[4].SelfModulate;
                panelPartTextures[8].SelfModulate = partNameLabels[4].SelfModulate;
            }

            //Armor Pair
            if(newKnight.SameSetArmor)
            {
                // Both branches set texture and tint, so the pair icons always reflect the current
                // knight: texture 5 in the helmet colour when SameSetArmor holds, and texture 4 in
                // white when it does not.
                panelPairTextures[0].Texture = panelTextures[5];
                panelPairTextures[1].Texture = panelTextures[5];

                panelPairTextures[0].SelfModulate = partNameLabels[4].SelfModulate;
                panelPairTextures[1].SelfModulate = partNameLabels[4].SelfModulate;
            }
			else
			{
                panelPairTextures[0].Texture = panelTextures[4];
                panelPairTextures[1].Texture = panelTextures[4];

                panelPairTextures[0].SelfModulate = Godot.Colors.White;
                panelPairTextures[1].SelfModulate = Godot.Colors.White;
            }
            // Enchants Pair
            if (newKnight.SameTierEnchants)
            {
                panelPairTextures[2].Texture = panelTextures[5];
                panelPairTextures[3].Texture = panelTextures[5];

                // The enchant pair follows the off-enchant label's colour (index 8).
                panelPairTextures[2].SelfModulate = partNameLabels[8].SelfModulate;
                panelPairTextures[3].SelfModulate = partNameLabels[8].SelfModulate;
            }
            else
            {
                panelPairTextures[2].Texture = panelTextures[4];
                panelPairTextures[3].Texture = panelTextures[4];

                panelPairTextures[2].SelfModulate = Godot.Colors.White;
                panelPairTextures[3].SelfModulate = Godot.Colors.White;
            }
            if(newKnight.LeftHanded)
			{
				rightHandIcon.Texture =
					GD.Load<Texture>(Constants.ResourcePaths.leftHandIconPath);
			}
			else
			{
				rightHandIcon.Texture = GD.Load<Texture>(
					Constants.ResourcePaths.rightHandIconPath);
			}
			if(newKnight.CapsuleType == Enums.CapsuleTypes.NORMAL)
			{
				capsuleIcon.Visible = false;
			}
			else
			{
				capsuleIcon.Visible = true;
				// The path index is the enum value minus one, so a CapsuleType with value 2 loads
				// capsuleIconPaths[1].
				capsuleIcon.Texture = GD.Load<Texture>(
					Constants.ResourcePaths.capsuleIconPaths[(int)newKnight.CapsuleType-1]);
			}
			if(newKnight.Upgraded)
			{
				upgradeIcon.Visible = true;
                upgradeIcon.Texture = GD.Load<Texture>(
                    Constants.ResourcePaths.knightUpgradeIconPath);
            }
			else
			{
				upgradeIcon.Visible = false;
            }
			//Name

			//Basic
			for(int i = 9; i < 12; i++)
			{
				nameLabels[i-9].Text = newKnight.GetNameString((Enums.KnightPartEnum)i);
                rarity = newKnight.GetPartRarity((Enums.KnightPartEnum)i);
                nameLabels[i-9].SelfModulate = Constants.ColorData.textColors[
					newKnight.GetPartRarityIndex((Enums.KnightPartEnum)i)];
			}

			// All same rarity
			if(newKnight.SameTierName)
			{	
				// Label 4 copies label 0's colour, and the border comes from the rarity of part
				// 11, the last one read in the loop.
				nameLabels[4].SelfModulate = nameLabels[0].SelfModulate;
				nameBorder.Texture = GD.Load<Texture>(
					Constants.ResourcePaths.nameBorders[(int)rarity]);
			}
			else
			{				
				nameBorder.Texture = GD.Load<Texture>(
						Constants.ResourcePaths.nameBorders[0]);
				nameLabels[4].SelfModulate = Godot.Colors.White;
			}

			luckValue.Text = newKnight.LuckValueText;
			// Processing turns on only after all content is set, and ResetScroller starts the new
			// name from the left, after the full delay.
			SetProcess(true);
			ResetScroller();
		}
	} 

    #endregion


    public void OnVisible()
	{
		if(Visible)
		{
			ResetScroller();
		}
	}

	/// <summary>
	/// Sets the scroll back to zero and restarts the delay; it does not turn processing on again.
	/// </summary>
	public void ResetScroller()
	{
		nameScroller.ScrollHorizontal = 0;
		currentWaitingTime = 0.0f;
	}

    
   
	public override void _Process(float delta)
	{
		// Counts frame time until the delay passes; at 60 frames per second, 0.5 seconds is about
		// 30 frames.
		if(currentWaitingTime < waitingTime)
		{
			currentWaitingTime += delta;
			return;
		}
		// The name scrolls only when its row is wider than the visible area; otherwise processing
		// turns off until the next UpdateCard.
		if(nameScroller.RectSize.x < nameContainer.RectSize.x)
		{
			if(!nameCopied)
			{
				// On the first overflowing frame, five spaces go into the spacer label, and the
				// row is duplicated (signals, groups and scripts) and added after the original, so
				// the copied text trails it after a gap.
				nameCopied = true;
				nameLabels[3].Text = "     ";
				nameContainerCopy = (HBoxContainer)nameContainer.Duplicate(
					(int)(Node.DuplicateFlags.Signals | Node.DuplicateFlags.Groups | Node.DuplicateFlags.Scripts));
				nameContainerParent.AddChild(nameContainerCopy);
			}
			// Scrolls 2 pixels per frame, so speed depends on frame rate. Once the scroll reaches
			// one row's width, the copy sits where the original began, so jumping back to 0 looks
			// continuous.
			nameScroller.ScrollHorizontal += 2;
			if(nameScroller.ScrollHorizontal >= nameContainer.RectSize.x)
			{
				nameScroller.ScrollHorizontal = 0;
			}
		}
		else
		{
			SetProcess(false);
		}
	}
}
