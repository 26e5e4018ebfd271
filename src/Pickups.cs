/*
 * Chooses which child pickup to show, places it on a lane, and applies its effect when the car
 * consumes it. SpawnNewPickup picks in priority order: forcedPickup first, then the current
 * mission's ruleset, then a weighted pool of pickups whose conditions the arena state meets.
 * SpawnRandomly first turns the whole holder toward a running ghost or a random heading.
 * Consumption records mission and track progress, pays cash, and keeps a special pickup in
 * lastPickedSpecial until EngageLastSpecial fires it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Pickups : MonoBehaviour
{
	public Game game;
	public Pickup[] pickups;
	public Pickup currentPickup;
	public static Ghost lastSpawner;
	public Pickup lastPickedSpecial;
	[System.NonSerialized]public int misses;
	public GameObject exit;
	public bool forceShowExit;
	public Pickup forcedPickup;
	bool wasComplete;
	List<Pickup> candidates;

	public float freeVersionCashMultiplier = 0.5f;

	public void Awake()
	{
		// The pool is reused and cleared on each spawn. A pickup can be added occurenceMultiplier
		// times.
		candidates = new List<Pickup>(400);
	}

	public void Init()
	{
		currentPickup = null;

		this.gameObject.SetActive(false);
		// Resetting this lets the boarding sound play again the next time a track completes.
		wasComplete = false;
	}

	void SetPickup (Pickup newPickup)
	{
		currentPickup = newPickup;
		misses = 0;
	}

	public void SpawnNewPickup(bool firstTime = false)
	{
		int ghosts = game.ghostsSpawned;
		int laps = game.arenaLaps;
		int cash = game.arenaEarnedAmount;

		currentPickup = null;

		if (this.forcedPickup != null)
		{
			SetPickup(forcedPickup);
		}
		else if (game.currentMission != null)
		{
			// If the ruleset returns null, currentPickup stays null. No child is activated below,
			// though the holder itself is still switched on.
			Pickup missionPickup = game.currentMission.ruleset.GetNewPickup(laps);
			if (missionPickup != null)
			{
				SetPickup(missionPickup);
			}
		}
		else
		{
			candidates.Clear();
			foreach (Pickup pickup in pickups)
			{
				bool pickupIsAllowed = (
					pickup.minGhostCount <= ghosts &&
					pickup.minArenaLaps <= laps &&
					pickup.minArenaCash <= cash &&
					pickup.minLevel <= game.lvl
					);

				//can't get out of the tutorial without that item
				if (pickup.type == PickupType.Collectable)
				{
					MissionFlowManager mn = MissionFlowManager.instance;
					// A collectable is allowed only while the current objective requires exactly
					// that pickup.
					bool connectedToObjective = (mn.currentObjective && mn.currentObjective.requiredPickup == pickup);
					pickupIsAllowed = pickupIsAllowed && connectedToObjective;
				}


				// This is indexed by the current track index, so every pickup needs an entry for
				// each track.
				pickupIsAllowed = pickupIsAllowed && pickup.availableInArenas[game.trackIndex];

				if (pickupIsAllowed)
				{
					for(int i=0; i<pickup.occurenceMultiplier; ++i)
					{
						candidates.Add(pickup);
					}
				}
			}
			if (candidates.Count > 0)
			{
				// Duplicates make the draw weighted: multiplier 3 against 1 wins 3 times in 4.
				SetPickup(candidates[UnityEngine.Random.Range(0, candidates.Count)]);
			}
		}

		//activate just the spawned one
		for (int i=0; i<pickups.Length; ++i)
		{
			pickups[i].gameObject.SetActive( pickups[i] == currentPickup );
			
			if (pickups[i] == currentPickup)
			{
				Vector3 localTargetPosition = Vector3.up * 3f;
				if(firstTime)
				{
					localTargetPosition.x = Game.GetLaneRadius(0.5f);
				}
				else
				{
					// Random.Range(1,4) yields 1 to 3, so the lane is 3, 4 or 0, giving fractions
					// 0.75, 1.0 or 0.0. The first spawn uses the middle fraction 0.5.
					int laneIndex = (2 + UnityEngine.Random.Range(1,4)) % 5;
					localTargetPosition.x = Game.GetLaneRadius(laneIndex/4.0f);
				}
				pickups[i].transform.localPosition = localTargetPosition;
			}
		}
		
		this.gameObject.SetActive(true);
	}

	public void ConsumeCurrentPickupDelayed()
	{
		ConsumeCurrentPickup();
	}

	public void ConsumeCurrentPickup()
	{
		this.gameObject.SetActive(false);
		game.blitz.Flash();

		// notify misison flow controller in order to update objective
		MissionFlowManager.instance.NotifyOfPickupConsumption(currentPickup);

		if(this.currentPickup != null)
		{
			Track currentTrack = game.tracks[game.trackIndex];
			Mission mission = game.currentMission;
			
			// Only the first unobtained matching slot is marked, so a mission listing one pickup
			// twice needs two pickups.
			for (int i=0; mission != null && i<mission.itemCondition.Length; ++i)
			{
				if (currentPickup == mission.itemCondition[i] && mission.itemsObtained[i] == false)
				{
					mission.itemsObtained[i] = true;
					break;
				}
			}
			
			if (currentPickup.type == PickupType.Travel)
			{
				for (int i=0; i<currentTrack.winConditions.Length; ++i)
				{
					if (currentPickup == currentTrack.winConditions[i] && currentTrack.itemWasObtained[i] == false)
					{
						currentTrack.itemWasObtained[i] = true;
						currentTrack.conditionMascots[i].SetActive(true);
						// The mascot starts where the pickup was. Track.Update then carries it in
						// an arc toward its stored target.
						currentTrack.itemPositionSources[i] = currentPickup.transform.position;
						currentTrack.conditionMascots[i].transform.position = currentTrack.itemPositionSources[i];
						currentTrack.conditionMascots[i].transform.rotation = currentPickup.transform.rotation;
						break;
					}
				}
				
				game.sound.weaponPickup.Play();
				game.sound.travelPickup.Play();
			}
			else if (currentPickup.type == PickupType.Special)
			{
				lastPickedSpecial = currentPickup;
				
				game.sound.moneyPickup.Play();
				game.sound.weaponPickup.Play();
			}
			else if (currentPickup.type == PickupType.Money)
			{
				float freeVersionMultiplier = Game.IsFreeVersion() ? freeVersionCashMultiplier : 1.0f;

				// Cash is rounded up. Value 25 with cashMultiplier 1.0 in the free version at 0.5
				// gives 12.5, paid as 13.
				game.ReceiveCash(Mathf.CeilToInt(currentPickup.value * currentTrack.cashMultiplier * freeVersionMultiplier), false, true, GUIController.CarScreenPosition());
				
				game.sound.moneyPickup.Play();
			}
			else if (currentPickup.type == PickupType.Collectable)
			{
				game.sound.weaponPickup.Play();
			}
			
			
			bool currentTrackIsComplete = game.tracks[game.trackIndex].IsComplete();
			this.exit.SetActive(forceShowExit || currentTrackIsComplete);

			// Comparing with wasComplete plays the boarding sound only on the pickup that
			// completes the track.
			if (currentTrackIsComplete && !wasComplete)
			{
				game.sound.boarding.Play();
			}
			wasComplete = currentTrackIsComplete;

			if (currentPickup != null)
			{
				Game.PlayPoofEffect(currentPickup.transform.position);
			}
		}
	}

	public bool EngageLastSpecial()
	{
		// This returns false only when nothing is held. A held type not listed in the switch stays
		// held and still returns true.
		if (!this.lastPickedSpecial)
			return false;

		GUIController.instance.ReleaseActionButton(true);

		switch (lastPickedSpecial.specialType)
		{
		case SpecialPickupType.Rocket:
			lastPickedSpecial = null;

			game.car.SwitchToSpecial();
			game.gameMode = Game.GameModes.RocketLauncher;
			
			game.specialModeRemaining = 1f;

			game.sound.rocketLaunch.Play();
			
			break;
		case SpecialPickupType.Grenade:
		case SpecialPickupType.Landmine:
		case SpecialPickupType.Bomb:

			game.sound.bombThrow.Play();
			
			// The item spawns at the car's carried-items pivot. A special with no
			// specialItemToThrow only plays the sound.
			if (lastPickedSpecial.specialItemToThrow)
			{
				DropItem(lastPickedSpecial.specialItemToThrow, game.car.carriedItemsPivot);
			}

			lastPickedSpecial = null;
			
			break;
		}
		
		return true;
	}

	public static void DropItem(Item item, Transform pivot)
	{
		GameObject itemObject = TrashMan.spawn(item.gameObject, pivot.position, pivot.rotation);
		Game.instance.items.Add(itemObject);

		// Rotate uses the item's local axes here, tipping it 90 degrees about its own right axis
		// after it takes the pivot's rotation.
		itemObject.transform.Rotate(Vector3.right, 90);

		itemObject.GetComponent<Item>().Init();
	}

	public void DestroyCurrentPickup()
	{
		this.gameObject.SetActive(false);
	}

	public PickupType GetCurrentPickupType()
	{
		if (currentPickup != null)
		{
			return currentPickup.type;
		}
		return PickupType.None;
	}

	public void SpawnRandomly()
	{
		List<Ghost> runningGhosts = new List<Ghost>();

		foreach (Ghost ghost in game.ghosts)
		{
			// Only ghosts that are running with a phase strictly between 0.1 and 0.9 qualify.
			if (ghost.running && ghost.previousPhase > 0.1f && ghost.previousPhase < 0.9f)
			{
				runningGhosts.Add(ghost);
			}
		}

		if (runningGhosts.Count > 0)
		{
			int randomIndex = UnityEngine.Random.Range(0, runningGhosts.Count);
			Ghost target = runningGhosts[randomIndex];
			
			this.transform.rotation = target.transform.rotation;
			
			lastSpawner = target;
			SpawnNewPickup();
		}
		else
		{
			// With no qualifying ghost, the holder turns to a random heading between 0 and 360
			// degrees.
			float angle = 360.0f * UnityEngine.Random.value;
			this.transform.eulerAngles = Vector3.up * angle;
			SpawnNewPickup();
		}
	}

	public bool IsPickupAvailable()
	{
		// This follows the holder's active state. SpawnNewPickup turns it on; consumption and
		// DestroyCurrentPickup turn it off.
		return this.gameObject.activeSelf;
	}
}
