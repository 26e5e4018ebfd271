/*
 * Holds one car's shop prices, handling tuning and per-track unlock flags. The unlock flags are
 * packed into a single PlayerPrefs integer, one bit per track, stored under a key built from
 * characterID. SelectNextTrack moves to the next unlocked track and reloads the track, missions,
 * channel colour and lighting.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarVariation : MonoBehaviour {
	public string characterID;
	public string description;
	public int unlockPrice = 1000;
	public int rentPrice = 200;
	public int repairPrice = 100;
	[HideInInspector] public string unlockPriceString;
	[HideInInspector] public string rentPriceString;
	[HideInInspector] public string repairPriceString;

	[Range(0.0f, 2.0f)]
	public float speedMultiplier = 1.0f;
	[Range(-1.0f, 1.0f)]
	public float autoSpeedAmount = 0.1f;
	public CarActionType actionType = CarActionType.Turbo;
	public float actionConsumptionRate = 1.0f;
	public float actionReplenishRate = 1.0f;
	public float repairTime = 60.0f;
	public Transform itemHolder;
	public WheelCar wheelCar;
	public int trackIndex;
	public bool[] unlockedTracks;
	public int minXP;
	public bool rentalCar;
	public bool unlockedOnFinish;		// right now used for first car that can get through track
	public bool invincible;
	[Space(10)]
	[Range(0.0f, 1.0f)]
	public float actionTriggerThreshold;
	[Space(10)]
	public AudioClip hornClip;

	[Space(10)]
	public float dustEmissionMultiplier = 1.0f;

	public bool IsAnyTrackUnlocked() {
		for (int i = 0; i < unlockedTracks.Length; i++) {
			if (unlockedTracks [i]) {
				return true;
			}
		}
		return false;
	}

	public void LoadTrackUnlockStatus() {
		for (int i = 0; i < unlockedTracks.Length; i++) {
			unlockedTracks [i] = false;
		}
		// Bit i of the stored value unlocks track i, so 5 (binary 101) unlocks tracks 0 and 2; a
		// missing key reads as 0 and leaves all tracks locked, and bits past the array length are
		// ignored.
		int pref = PlayerPrefs.GetInt(characterID + " unlocks");
		for (int i = 0, n = pref; n > 0 && i < unlockedTracks.Length; n /= 2, i++) {
			unlockedTracks [i] = ((n % 2 == 0) ? false : true);
		}
	}

	public void SaveTrackUnlockStatus() {
		int sum = 0;
		// Walking from the last track down puts track 0 in the lowest bit, so [true, false, true]
		// is saved as 5.
		for (int i = unlockedTracks.Length - 1; i >= 0; i--) {
			sum *= 2;
			if (unlockedTracks [i]) {
				sum++;
			}
		}
		PlayerPrefs.SetInt(characterID + " unlocks", sum);
	}

	public void SelectNextTrack() {
		if (!IsAnyTrackUnlocked ()) {
			return;
		}
		// Starting at 1 skips the current track and wraps around, so from track 2 of 4 the order
		// is 3, 0, 1; if only the current track is unlocked, nothing changes.
		for (int i = 1; i < unlockedTracks.Length; i++) {
			int n = (Game.instance.trackIndex + i) % unlockedTracks.Length;
			if (unlockedTracks [n]) {
				// The first unlocked track found is saved for this car, loaded, and given fresh
				// missions, then the loop stops.
				Persistence.SetCarProperty (characterID, "track index", n);
				if (n < Game.instance.trackIndex) {
					Game.instance.sound.whoop.Play ();
				} else {
					Game.instance.sound.whoop.Play ();
				}
				TrackSelectionManager.instance.LoadTrack (n, true);
				MissionFlowManager.instance.Init(n, false);
				MissionFlowManager.instance.ForceEnterIndicators (true);
                GUIController.instance.channelIdent.color = GUIController.instance.channelIdentTrackColors[n];

				Game.instance.blitz.Flash ();
				Game.instance.PickRandomLights ();
				break;
			}
		}
	}
}
