/*
 * Shows one stored knight as an entry in a scrolling list. LoadKnight fills the part sprites, the
 * name labels, the rank tint, the luck text and the capsule and upgrade icons from a
 * Classes.Knight. Each frame, _Process hides the inner panel while the entry is outside the scroll
 * container's visible range. After a short delay it also scrolls a name that is too wide for its
 * box. ResetScroller restarts that delay whenever a knight is loaded or the panel becomes visible.
 * The see and place buttons pass the panel's index up to the parent KnightListParent.
 */
using Godot;
using System;

public class KnightStoragePanel : TextureRect
{
	TextureButton seeButton;
	TextureButton placeButton;
	TextureButton selectButton;
	TextureRect[] knightParts;
	TextureRect markIcon;
	TextureRect upgradeIcon, capsuleIcon;
	Label luckLabel, rarityLabel;
	/// <summary>
	/// Seconds the name stays still before it starts scrolling; currentWaitingTime counts up to it.
	/// </summary>
	float waitingTime = 0.5f;

	/// <summary>
	/// The panel's grandparent, which IsInView uses to find the visible vertical range.
	/// </summary>
	ScrollContainer scrollParent;
	ScrollContainer nameScroller;
	HBoxContainer nameContainerParent;
	HBoxContainer nameContainer;
	/// <summary>
	/// A duplicate of nameContainer added while scrolling and freed on the next LoadKnight.
	/// </summary>
	HBoxContainer nameContainerCopy;
	Label[] nameLabels;

	/// <summary>
	/// Ensures only one duplicate is made per loaded knight; nameScroll stops for good once the
	/// name is found to fit.
	/// </summary>
	bool nameCopied;
	bool nameScroll;
	/// <summary>
	/// Reads and writes the check button's pressed state directly, so selection lives on the
	/// button.
	/// </summary>
	public bool isSelected { get { return selectButton.Pressed; } set { selectButton.Pressed = value; } }

	TextureRect nameBorder, insidePanel;

	int index;

	public int Index { get{ return index;} set{index = value;}}

	float currentWaitingTime;

	/// <summary>
	/// Tracks whether insidePanel was turned off for being out of view, so Visible is only set when
	/// the state changes.
	/// </summary>
	bool hidden;

	public override void _Ready()
	{
		SetProcess(true);

		seeButton = GetNode<TextureButton>("KnightPanel/SeeButton");
		seeButton.Connect("pressed", this, "SeeKnight");

		placeButton = GetNode<TextureButton>("KnightPanel/PlaceButton");
		placeButton.Connect("pressed", this, "PlaceKnight");

		selectButton = GetNode<TextureButton>("KnightPanel/CheckKnightButton");

		nameScroller = GetNode<ScrollContainer>("KnightPanel/ScrollNameContainer");
		nameContainerParent = GetNode<HBoxContainer>("KnightPanel/ScrollNameContainer/DoubleNameContainer");
		nameContainer = GetNode<HBoxContainer>("KnightPanel/ScrollNameContainer/DoubleNameContainer/NameContainer");
		// Labels 0 to 2 take the name parts, 3 is the spacer before the duplicate, and 4 is only
		// recoloured here.
		nameLabels = new Label[5];
		nameLabels[0] = GetNode<Label>("KnightPanel/ScrollNameContainer/DoubleNameContainer/NameContainer/NameLabel");
		nameLabels[1] = GetNode<Label>("KnightPanel/ScrollNameContainer/DoubleNameContainer/NameContainer/TraitLabel");
        nameLabels[2] = GetNode<Label>("KnightPanel/ScrollNameContainer/DoubleNameContainer/NameContainer/TitleLabel");
        nameLabels[3] = GetNode<Label>("KnightPanel/ScrollNameContainer/DoubleNameContainer/NameContainer/PlaceHolder2");
		nameLabels[4] = GetNode<Label>("KnightPanel/ScrollNameContainer/DoubleNameContainer/NameContainer/TheLabel");
		nameBorder = GetNode<TextureRect>("KnightPanel/NameBorder");

		luckLabel = GetNode<Label>("KnightPanel/LuckLabel");
		rarityLabel = GetNode<Label>("KnightPanel/RarityLabel");

		// The array index matches the Enums.KnightPartEnum value cast in LoadKnight, 0 to 8.
		knightParts = new TextureRect[9];
		knightParts[0] = GetNode<TextureRect>("KnightPanel/KnightBody");
		knightParts[1] = GetNode<TextureRect>("KnightPanel/KnightBody/KnightFace");
		knightParts[2] = GetNode<TextureRect>("KnightPanel/KnightBody/KnightArmor");
		knightParts[3] = GetNode<TextureRect>("KnightPanel/KnightBody/KnightCape");
		knightParts[4] = GetNode<TextureRect>("KnightPanel/KnightBody/KnightHelmet");
		knightParts[5] = GetNode<TextureRect>("KnightPanel/KnightBody/KnightMHand");
		knightParts[6] = GetNode<TextureRect>("KnightPanel/KnightBody/KnightMEnchant");
		knightParts[7] = GetNode<TextureRect>("KnightPanel/KnightBody/KnightOHand");
		knightParts[8] = GetNode<TextureRect>("KnightPanel/KnightBody/KnightOEnchant");

		markIcon = GetNode<TextureRect>("KnightPanel/MarkIcon");
		upgradeIcon = GetNode<TextureRect>("KnightPanel/UpgradeIcon");
		capsuleIcon = GetNode<TextureRect>("KnightPanel/CapsuleIcon");

		// Restarts the name scroll each time the panel is shown again.
		this.Connect("visibility_changed", this, "OnVisible");

		insidePanel = GetNode<TextureRect>("KnightPanel");
		// Casts the grandparent, so the panel must sit in a container directly inside a
		// ScrollContainer or this cast throws.
		scrollParent = (ScrollContainer)GetParent().GetParent();

		SetDisplayMode();
	}

	/// <summary>
	/// Any mode other than MUSEUM gives the basic layout with see and select.
	/// </summary>
	public void SetDisplayMode(Enums.StorageModeEnum newMode = Enums.StorageModeEnum.BASIC)
	{
		if(newMode == Enums.StorageModeEnum.MUSEUM)
		{
			seeButton.Visible = false;
			selectButton.Visible = false;
			placeButton.Visible = true;
		}
		else
		{
			seeButton.Visible = true;
			selectButton.Visible = true;
			placeButton.Visible = false;
		}
	}

	public void SetIndex(int id) { index = id; }

	public void SetMark(Texture markTexture) { markIcon.Texture = markTexture; }

	public void LoadKnight(Classes.Knight newKnight, Texture markTexture = null)
	{
		// The panel is reused, so the duplicate from the previous knight is removed; QueueFree
		// defers the removal to the end of the frame.
		if(nameContainerCopy != null && IsInstanceValid(nameContainerCopy))
			nameContainerCopy.QueueFree();

		nameCopied = false;
		// Clears the spacer so an unscrolled name has no trailing gap.
		nameLabels[3].Text = "";

		// The mark is set even when no knight is given.
		markIcon.Texture = markTexture;

		if(newKnight != null)
		{

			for(int i = 0; i < 9; i++)
			{
				// Visibility is reset first because a reused panel may have hidden this part for a
				// previous knight.
				knightParts[i].Visible = true;
				int rarityIndex = newKnight.GetPartRarityIndex((Enums.KnightPartEnum)i);
				// A negative rarity index means the knight lacks this part.
				if(rarityIndex < 0)
					knightParts[i].Visible = false;
				else
				{
					switch((Enums.KnightPartEnum)i)
					{
						case Enums.KnightPartEnum.MAIN_ENCHANT:
						case Enums.KnightPartEnum.OFF_ENCHANT:
							// Enchant parts take their tint from a separate table, indexed by the
							// same rarity index.
							knightParts[i].SelfModulate = Constants.ColorData.rarityEnchantColors[rarityIndex];
							break;
						default:
							knightParts[i].SelfModulate = Constants.ColorData.rarityColors[rarityIndex];
							break;
					}
					
				}

				// Flipping is applied to hidden parts too, so they are already correct if later
				// shown.
				if(newKnight.LeftHanded)
					knightParts[i].FlipH = true;
				else
					knightParts[i].FlipH = false;
			}
			
			Enums.RarityEnum nameRarity = Enums.RarityEnum.NONE;

			// Enum values 9 to 11 are the name parts, written to nameLabels 0 to 2. nameRarity
			// ends up holding the value for part 11 only, the last one read.
			for(int i = 9; i < 12; i++)
			{
				nameLabels[i - 9].Text = newKnight.GetNameString((Enums.KnightPartEnum)i);
				nameRarity = newKnight.GetPartRarity((Enums.KnightPartEnum)i);
				nameLabels[i - 9].SelfModulate = Constants.ColorData.textColors[newKnight.GetPartRarityIndex((Enums.KnightPartEnum)i)];
			}

			// A same-tier name gets label 4 coloured like the first name part and a border chosen
			// by part 11's rarity; otherwise label 4 is white and border entry 0 is used.
			if(newKnight.SameTierName)
			{
				nameLabels[4].SelfModulate = nameLabels[0].SelfModulate;
				nameBorder.Texture = GD.Load<Texture>(Constants.ResourcePaths.smallNameBorders[(int)nameRarity]);
			}
			else
			{
				nameLabels[4].SelfModulate = Colors.White;
				nameBorder.Texture = GD.Load<Texture>(Constants.ResourcePaths.smallNameBorders[0]);
			}

			// The rank picks a row of rankColors and column 0 tints both the panel and the rarity
			// label; for example, rank 2 gives the text SMALL_RANK_2.
			int rankIndex = (int)newKnight.GetRank();
			this.SelfModulate = Constants.ColorData.rankColors[rankIndex, 0];

			rarityLabel.Text = "SMALL_RANK_" + rankIndex;
			rarityLabel.AddColorOverride("font_color", this.SelfModulate);

			luckLabel.Text = newKnight.LuckValueText;
			if(newKnight.CapsuleType == Enums.CapsuleTypes.NORMAL)
				capsuleIcon.Visible = false;
			else
			{
				capsuleIcon.Visible = true;
				// CapsuleTypes NORMAL is handled above, so here the path list starts at the value
				// after NORMAL: a value of 1 reads entry 0.
				capsuleIcon.Texture = GD.Load<Texture>(Constants.ResourcePaths.capsuleIconPaths[((int)newKnight.CapsuleType) - 1]);
			}

			if(newKnight.Upgraded)
			{
				upgradeIcon.Visible = true;
				upgradeIcon.Texture = GD.Load<Texture>(Constants.ResourcePaths.knightUpgradeIconPath);

			}
			else
				upgradeIcon.Visible = false;

			nameScroll = true;
			ResetScroller();
		}
		else
		{
			// Only the whole panel is hidden; its labels and sprites keep the previous knight's
			// values.
			this.Visible = false;
		}
	}

	public void OnVisible()
	{
		if(Visible)
		{
			ResetScroller();
		}
	}

	/// <summary>
	/// Leaves nameCopied as it is, so a duplicate made earlier is reused when scrolling resumes.
	/// </summary>
	public void ResetScroller()
	{
		nameScroller.ScrollHorizontal = 0;

		currentWaitingTime = 0;
	}

	public void SeeKnight()
	{
		// Assumes the direct parent is a KnightListParent.
		GetParent<KnightListParent>().SeeKnight(index);
	}

	public void PlaceKnight()
	{
		GetParent<KnightListParent>().PlaceKnight(index);		
	}

	public override void _Process(float delta)
	{
		if(Visible)
		{
			// Checked every frame, but the inner panel is only toggled when the in-view state
			// changes.
			if(!IsInView())
			{
				if(!hidden)
				{
					hidden = true;
					insidePanel.Visible = false;
				}
			}
			else
			{
				if(hidden)
				{
					hidden = false;
					insidePanel.Visible = true;
				}
			}

			// While hidden, neither the delay nor the scroll advances.
			if(nameScroll && !hidden)
			{
				if(currentWaitingTime < waitingTime)
				{
					currentWaitingTime += delta;
					
				}
				else
				{
					// If the name fits inside the scroller, scrolling is switched off until the
					// next LoadKnight.
					if(nameScroller.RectSize.x < nameContainer.RectSize.x)
					{
						if(!nameCopied)
						{
							nameCopied = true;
							nameLabels[3].Text = "     ";
							// One copy is appended after a spacer so the text appears to wrap
							// round.
							nameContainerCopy = (HBoxContainer)nameContainer.Duplicate((int)(Node.DuplicateFlags.Signals | Node.DuplicateFlags.Groups | Node.DuplicateFlags.Scripts));
							nameContainerParent.AddChild(nameContainerCopy);

						}

						// Moves one pixel per frame, so the speed depends on the frame rate.
						nameScroller.ScrollHorizontal += 1;
						// The duplicate starts where the original ends, so jumping back once the
						// offset reaches the original's width, say 300, shows the copy's start in
						// the same place.
						if(nameScroller.ScrollHorizontal >= nameContainer.RectSize.x)
						{
							nameScroller.ScrollHorizontal = 0;
						}
					}
					else
						nameScroll = false;
				}
			}
		}
	}

	private bool IsInView()
	{
		// With ScrollVertical 400 and height 600 the view spans 400 to 1000; a panel at y 950 is
		// in view, and one at y 1000 is not.
		float viewportBottom = scrollParent.ScrollVertical + scrollParent.RectSize.y;
		if(RectPosition.y + RectSize.y >= scrollParent.ScrollVertical && RectPosition.y < viewportBottom)
		{
			return true;
		}
		else
			return false;
	}
}
