using UnityEngine;

public class Pickup : MonoBehaviour {
	public PickupType type;
	public SpecialPickupType specialType;

	//use this to drop items if the pickup type is special
	public Item specialItemToThrow;

	//use these to lock item from spawning before conditions are met
	[Header("Conditions")]
	public int minGhostCount;
	/// <summary>
	/// Each threshold is compared with &lt;= against the current arena values; the default 0 never
	/// blocks.
	/// </summary>
	public int minArenaCash;
	public int minArenaLaps = -1;//-1 value disables this check
	public int minLevel;
	/// <summary>
	/// Indexed by the track index, so it needs one entry per track or spawning throws.
	/// </summary>
	public bool [] availableInArenas;

	public int value; //if def, gold value for money, travel ID for none
	
	public int[] dropOnKillChancePerLevel;

	//how much likelier is this to occur if it passes all the other checks?
	[Space(10f)]
	public int occurenceMultiplier = 1;

	//if this item is car whatever can hold (travel type)
	//it will be placed here without animation when it's spawned
	[Space(10f)]
	public GameObject carriedOnCarObject;

	public GameObject carriedButtonIndicator;
};
