/// <summary>
/// Names the special pickups: a rocket, a landmine, a grenade and a bomb.
/// </summary>
public enum SpecialPickupType
{
	Rocket,
	Landmine,
	Grenade,
	Bomb
}
