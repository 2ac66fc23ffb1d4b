/*
 * Passes see and place requests, with their index, to the StorageScript set through
 * SetStorageParent; until a parent is set, these calls do nothing.
 */
using Godot;

public class KnightListParent : Node
{
	StorageScript storageParent;

	public override void _Ready()
	{
	}
	#region Storage
	public void SetStorageParent(StorageScript newParent)
	{
		storageParent = newParent;
	}
	public void SeeKnight(int index)
	{
		if(storageParent != null)
		{
			storageParent.SeeKnight(index);
		}
	}
	public void PlaceKnight(int index)
	{
		if(storageParent != null)
		{
			storageParent.PlaceKnight(index);
		}
	}
	#endregion
}
