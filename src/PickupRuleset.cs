/*
 * Picks a pickup for a lap by weighted lottery over the rules whose startingLap has been reached,
 * adding each pickup multiplier times. Returns null if no rule qualifies.
 */
using UnityEngine;
using System.Collections.Generic;

public class PickupRuleset : MonoBehaviour {
	public PickupRule [] rules;
	
	public Pickup GetNewPickup(int lap)
	{
		List<Pickup> candidates = new List<Pickup>();
		
		for(int i=0; i<rules.Length; ++i)
		{
			if (lap >= rules[i].startingLap)
			{
				for(int j=0; j<rules[i].multiplier; ++j)
				{
					candidates.Add(rules[i].pickup);
				}
			}
		}
		if (candidates.Count == 0)
			return null;
		return candidates[Random.Range(0, candidates.Count)];
	}
}
