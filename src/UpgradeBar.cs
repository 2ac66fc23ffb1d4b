/*
 * Shows an upgrade's level on a progress bar. SetType sets the range and the overlay texture, and
 * SetLevel turns the level into a bar value and updates the text label. SetLevel reads MaxValue,
 * so SetType must have run first.
 */
using Godot;
using Enums;
using Constants;

public class UpgradeBar : TextureProgress
{
    private Label progressLabel;

    public override void _Ready()
    {
        progressLabel = GetNode<Label>("ProgressLabel");
    }

    public void SetType(int levelMax, int currentLevel)
    {
        MinValue = 0;
        MaxValue = levelMax;
        // Only 5-level and 10-level upgrades get a segmented overlay; every other maximum uses the
        // plain one.
        switch (levelMax)
        {
            case (5):
                TextureOver = ResourceLoader.Load<Texture>(ResourcePaths.progressBar5Level);
                break;
            case (10):
                TextureOver = ResourceLoader.Load<Texture>(ResourcePaths.progressBar10Level);
                break;
            default:
                TextureOver = ResourceLoader.Load<Texture>(ResourcePaths.progressBarNoLevel);
                break;
        }
        SetLevel(currentLevel);
    }

    public void SetLevel(int newLevel)
    {
        switch (MaxValue)
        {
            case (5):
                // For 5 and 10 levels, the bar value comes from a lookup table. A level outside
                // the table leaves Value unchanged, but the label still updates.
                if (newLevel >= 0 && newLevel < UpgradeData.level5Bar.Length)
                {
                    Value = UpgradeData.level5Bar[newLevel];
                }
                break;
            case (10):
                if (newLevel >= 0 && newLevel < UpgradeData.level10Bar.Length)
                {
                    Value = UpgradeData.level10Bar[newLevel];
                }
                break;
            default:
                Value = newLevel;
                break;
        }
        SetLabel(newLevel);
    }

    private void SetLabel(int currentLevel)
    {
        // At or above the maximum the label reads Lv. MAX; otherwise level 3 of 10 reads Lv. 3/10.
        if (currentLevel >= MaxValue)
        {
            progressLabel.Text = "Lv. MAX";
        }
        else
        {
            progressLabel.Text = "Lv. "+currentLevel+"/"+MaxValue;
        }
        
    }
}
