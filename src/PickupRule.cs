/*
 * Inspector data pairing a pickup with a starting lap and a multiplier (default 1).
 */
using UnityEngine;

[System.Serializable]
public class PickupRule
{
	public int startingLap;
	public int multiplier = 1;
	public Pickup pickup;
}
