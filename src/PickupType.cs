/// <summary>
/// Names the pickup categories, with None for a pickup of no category.
/// </summary>
public enum PickupType
{
	None,
	Money,
	Special,
	Travel,
	Collectable
}
