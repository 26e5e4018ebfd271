/*
 * Stores the player's settings, progress, counters, and per-car, per-level and per-objective
 * values in Unity PlayerPrefs, each behind a static property or get/set pair with a fixed key.
 * Most setters call PlayerPrefs.Save at once; StashedCash, HighScore and ExtraXP only write the
 * value. Several members read or update live scene state through Game.instance and
 * WheelCarSelector.instance, so those objects must exist when the members are used. Dates are
 * saved as 14-digit invariant-culture strings through EncodeDateTime and DecodeDateTime, and the
 * player level is saved XOR-scrambled.
 */
using System;
using System.Globalization;
using UnityEngine;


public class Persistence : MonoBehaviour
{
	private Persistence instance;


	// Call Awake() essentially once per run.
	void Awake()
	{
		instance = this;

		// Unlock persistent unlockables.
		foreach (string persistentUnlockable in this.alwaysUnlocked)
		{
			// Logging is off here, so these startup unlocks send no analytics event. Repeating
			// them on every run only rewrites the same keys.
			UnlockThing(persistentUnlockable, 0, false, false);
		}
	}

	// Unlocks that will always be unlocked in all contexts.
	public string[] alwaysUnlocked;

	//Scrambler values should not alter
	private static int xorValueLVL = 13;
 
	// Gets and/or sets a scrambled integer to save *cheaters*
	private static int GetIntCrypted(string key, int defaultValue, int scrambler)
	{
		// For a missing key, PlayerPrefs returns defaultValue ^ scrambler, and the second XOR
		// turns that back into defaultValue. A stored v comes back as v because (v ^ s) ^ s == v.
		return PlayerPrefs.GetInt(key, defaultValue ^ scrambler) ^ scrambler;
	}

	private static void SetIntCrypted(string key, int value, int scrambler)
	{
		// Only the XORed value is written, so the key must be read back through GetIntCrypted with
		// the same scrambler.
		PlayerPrefs.SetInt(key, value ^ scrambler);
	}

	public static ControlTypes ControlType
	{
		// The stored integer is cast straight to the enum. A number that matches no named member
		// still comes back as that enum value and does not fail.
		get { return (ControlTypes)PlayerPrefs.GetInt("control type", 0); }
		set { PlayerPrefs.SetInt("control type", (int)value); PlayerPrefs.Save(); }
	}

	public static CarActionType ActionType
	{
		get { return (CarActionType)PlayerPrefs.GetInt("action type", 0); }
		set { PlayerPrefs.SetInt("action type", (int)value); PlayerPrefs.Save(); }
	}

	public static bool IsCameraFlipped
	{
		get { return PlayerPrefs.GetInt("flipped camera", 0) != 0; }
		set { PlayerPrefs.SetInt("flipped camera", (value) ? 1 : 0); PlayerPrefs.Save(); }
	}

	public static bool IsSoundOn
	{
		// Sound and music default to on (1) until a value is saved, while the flipped camera
		// defaults to off.
		get { return PlayerPrefs.GetInt("sound", 1) != 0; }
		set { PlayerPrefs.SetInt("sound", (value) ? 1 : 0); PlayerPrefs.Save(); }
	}

	public static bool IsMusicOn
	{
		get { return PlayerPrefs.GetInt("music", 1) != 0; }
		set { PlayerPrefs.SetInt("music", (value) ? 1 : 0); PlayerPrefs.Save(); }
	}

	public static int StashedCash
	{
		get
		{
			// This default applies only until the key is first written: 3000 in the free version,
			// 3000 + 5000 = 8000 otherwise.
			int result = 3000;
			// the full version gets an extra 5k; peace of mind for free so that the player feels good buying the full version
			if (!Game.IsFreeVersion())
			{
				result += 5000;
			}
			return PlayerPrefs.GetInt("nothing to see here move along", result);
		}
		set
		{
			PlayerPrefs.SetInt("nothing to see here move along", value);
			// Setting cash also moves Game.instance's lerped target, so Game.instance must exist.
			// This setter does not call PlayerPrefs.Save.
			Game.instance.lerpedCashTarget = value;
		}
	}

	public static int HighScore
	{
		get { return PlayerPrefs.GetInt("high score", 0); }
		// Like ExtraXP below, this writes without PlayerPrefs.Save, so the value reaches disk only
		// when something else saves.
		set { PlayerPrefs.SetInt("high score", value); }
	}

	public static int ExtraXP
	{
		get { return PlayerPrefs.GetInt("extra xp", 0); }
		set { PlayerPrefs.SetInt("extra xp", value); }
	}

	public static int CurrentCarIndex
	{
		get
		{
			string name = PlayerPrefs.GetString("car name", string.Empty);
			// This is a linear search by characterID. An empty or unknown saved name falls through
			// to index 0.
			for (int i = 0; i < WheelCarSelector.instance.wheelCars.Length; i++)
			{
				if (name == WheelCarSelector.instance.wheelCars[i].actualCar.characterID)
				{
					return i;
				}
			}
			return 0;
		}
		set
		{
			// value must be a valid wheelCars index or the access throws. The car is stored by ID,
			// not index, so reordering the car list keeps the selection.
			PlayerPrefs.SetString("car name", WheelCarSelector.instance.wheelCars[value].actualCar.characterID);
			PlayerPrefs.Save();
		}
	}

	public static string CurrentCarID
	{
		get { return PlayerPrefs.GetString("car name", string.Empty); }
		set
		{
			PlayerPrefs.SetString("car name", value);
			PlayerPrefs.Save();
		}
	}

	public static int CurrentTrackIndex
	{
		// Reads the "track name" key the setter writes; with none saved, the car's stored track
		// index, else the car's own trackIndex.
		get
		{
			for (int i = 0; i < Game.instance.tracks.Length; i++)
				if (Game.instance.tracks[i].trackID == CurrentTrackID) return i;
			return Persistence.GetCarProperty(Persistence.CurrentCarID, "track index", WheelCarSelector.instance.wheelCars[Persistence.CurrentCarIndex].actualCar.trackIndex);
		}
		set
		{
			PlayerPrefs.SetString("track name", Game.instance.tracks[value].trackID);
			PlayerPrefs.Save();
		}
	}

	public static string CurrentTrackID
	{
		get { return PlayerPrefs.GetString("track name", string.Empty); }
	}

	public static int SessionCount
	{
		get { return PlayerPrefs.GetInt("session count", 0); }
		set
		{
			PlayerPrefs.SetInt("session count", value);
			PlayerPrefs.Save();
		}
	}

	public static int GameCount
	{
		get { return PlayerPrefs.GetInt("game count", 0); }
		set
		{
			PlayerPrefs.SetInt("game count", value);
			PlayerPrefs.Save();
		}
	}

	public static int GameEndCount
	{
		get { return PlayerPrefs.GetInt("game end count", 0); }
		set
		{
			PlayerPrefs.SetInt("game end count", value);
			PlayerPrefs.Save();
		}
	}

	public static int TotalKillCount
	{
		get { return PlayerPrefs.GetInt("total kill count", 0); }
		set
		{
			PlayerPrefs.SetInt("total kill count", value);
			PlayerPrefs.Save();
		}
	}

	public static int TotalPlayTime
	{
		get { return PlayerPrefs.GetInt("total play time", 0); }
		set
		{
			PlayerPrefs.SetInt("total play time", value);
			PlayerPrefs.Save();
		}
	}

	public static int LastInterstitialPlayTime
	{
		get { return PlayerPrefs.GetInt("interstitial play time", 0); }
		set
		{
			PlayerPrefs.SetInt("interstitial play time", value);
			PlayerPrefs.Save();
		}
	}

	public static bool IsThingUnlocked(string thing)
	{
		// Only the presence of the key matters. The stored 1 is never read, so any value counts as
		// unlocked.
		return PlayerPrefs.HasKey("unlocked " + thing);
	}

	public static bool UnlockThing(string thing, int price = 0, bool isTrack = false, bool log = true)
	{
		// The key is saved before the optional analytics call. The method returns true on every
		// path, so its result cannot tell a new unlock from a repeat.
		PlayerPrefs.SetInt("unlocked " + thing, 1);
		PlayerPrefs.Save();

		if(log) // log an analytics event when a character/track is unlocked
		{
			if (isTrack)
			{
				AnalyticsHelper._LogUnlockTrack(thing);
			}
			else
			{
				AnalyticsHelper._LogUnlockCar(thing,price);
			}
		}
		return true;
	}

	public static bool StartNextSessionInMainMenu
	{
		// This defaults to true, so a fresh install starts the next session in the main menu until
		// the flag is cleared.
		get { return PlayerPrefs.GetInt("StartNextSessionInMainMenu", 1) != 0; }
		set { PlayerPrefs.SetInt("StartNextSessionInMainMenu", (value) ? 1 : 0); PlayerPrefs.Save(); }
	}

	public static int LVL
	{
		get { return GetIntCrypted("player level", 0, xorValueLVL); }
		set
		{
			// The level is also pushed into Game.instance, and allTracksUnlocked is recomputed.
			// With 5 tracks, level 5 or higher marks all tracks unlocked; level 4 does not.
			Game.instance.lvl = value;
			Game.instance.allTracksUnlocked = value >= Game.instance.tracks.Length;
			SetIntCrypted("player level", value, xorValueLVL);
			PlayerPrefs.Save();
		}
	}

	public static int BribesSoFar
	{
		get { return PlayerPrefs.GetInt("bribe count", 0); }
		set
		{
			PlayerPrefs.SetInt("bribe count", value);
			PlayerPrefs.Save();
		}
	}

	public static string EncodeDateTime(DateTime input)
	{
		// Invariant culture keeps the saved text the same on every device locale. DecodeDateTime
		// must parse with this same format.
		return input.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
	}

	public static DateTime DecodeDateTime(string input)
	{
		// A missing key arrives as an empty string and becomes the current time. Any other text
		// not in the 14-digit format makes ParseExact throw FormatException.
		if (input.Equals(string.Empty))
		{
			return System.DateTime.Now;
		}
		return DateTime.ParseExact(input, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
	}

	public static bool IsOnFirstSession()
	{
		// This stays true until FirstSessionStart is set, because that setter is what writes this
		// key here.
		return PlayerPrefs.HasKey("first session date time") == false;
	}

	public static DateTime FirstSessionStart
	{
		get { return Persistence.DecodeDateTime(PlayerPrefs.GetString("first session date time", string.Empty)); }
		set
		{
			PlayerPrefs.SetString("first session date time", Persistence.EncodeDateTime(value));
			PlayerPrefs.Save();
		}
	}

	public static DateTime LastSessionStart
	{
		get { return Persistence.DecodeDateTime(PlayerPrefs.GetString("last session date time", string.Empty)); }
		set
		{
			PlayerPrefs.SetString("last session date time", Persistence.EncodeDateTime(value));
			PlayerPrefs.Save();
		}
	}

	public static DateTime LastGachaDrop
	{
		get
		{
			string encodedDateTimeString = PlayerPrefs.GetString("last gacha drop", string.Empty);
			if (encodedDateTimeString == string.Empty)
			{
				// On the first read with nothing saved, the current time is both saved and
				// returned, so later reads measure from that moment.
				LastGachaDrop = System.DateTime.Now;
				return System.DateTime.Now;
			}
			return Persistence.DecodeDateTime(PlayerPrefs.GetString("last gacha drop", string.Empty));
		}
		set
		{
			PlayerPrefs.SetString("last gacha drop", Persistence.EncodeDateTime(value));
			PlayerPrefs.Save();
		}
	}

	public static bool GetCarIsWrecked(string carId)
	{
		// When wrecking is disabled, every car reads as intact and SetCarIsWrecked writes nothing,
		// whatever flags are stored.
		if (Game.instance.CarsShouldGetWrecked() == false)
		{
			return false;
		}
		return PlayerPrefs.GetInt(carId + " wrecked", 0) != 0;
	}

	public static void SetCarIsWrecked(string carID, bool wrecked)
	{
		if (Game.instance.CarsShouldGetWrecked() == false)
		{
			return;
		}
		PlayerPrefs.SetInt(carID + " wrecked", (wrecked) ? 1 : 0);
		// The time is stamped only when a car becomes wrecked. Clearing the flag leaves the old
		// time in place.
		if (wrecked)
		{
			PlayerPrefs.SetString(carID + " wreck time", Persistence.EncodeDateTime(DateTime.Now));
		}
		PlayerPrefs.Save();
	}

	public static DateTime GetCarWreckTime(string carId)
	{
		return Persistence.DecodeDateTime(PlayerPrefs.GetString(carId + " wreck time", string.Empty));
	}

	public static float GetTimeSinceCarWreck(string carId)
	{
		DateTime wreckTime = Persistence.GetCarWreckTime(carId);
		// With no stored wreck time, DecodeDateTime returns Now, so the elapsed time is about 0
		// seconds. The double total is narrowed to float.
		TimeSpan elapsed = System.DateTime.Now.Subtract(wreckTime);
		double elapsedSeconds = elapsed.TotalSeconds;
		return System.Convert.ToSingle(elapsedSeconds);
	}

	public static int GetCarProperty(string carId, string propertyName, int defaultValue = 0)
	{
		// ID abc with property "track index" reads the key "car abc track index". The value
		// defaults to defaultValue when that key is absent.
		return PlayerPrefs.GetInt("car " + carId + " " + propertyName, defaultValue);
	}

	public static void SetCarProperty(string carId, string propertyName, int value)
	{
		PlayerPrefs.SetInt("car " + carId + " " + propertyName, value);
		PlayerPrefs.Save();
	}

	public static int GachaCount
	{
		get { return PlayerPrefs.GetInt("gacha count", 0); }
		set
		{
			PlayerPrefs.SetInt("gacha count", value);
			PlayerPrefs.Save();
		}
	}

	public static int GetLevelProperty(int level, string propertyName)
	{
		return PlayerPrefs.GetInt("level " + level + " " + propertyName, 0);
	}

	public static void SetLevelProperty(int level, string propertyName, int value)
	{
		PlayerPrefs.SetInt("level " + level + " " + propertyName, value);
		PlayerPrefs.Save();
	}

	public static int GetObjectiveSolveCount(string objectiveID, string arenaID)
	{
		// The underscores wrap both IDs: objective a in arena b uses "objective _a_ in arena _b_
		// solve count".
		return PlayerPrefs.GetInt("objective _" + objectiveID + "_ in arena _" + arenaID + "_ solve count", 0);
	}

	public static void SetObjectiveSolveCount(string objectiveID, string arenaID, int value)
	{
		PlayerPrefs.SetInt("objective _" + objectiveID + "_ in arena _" + arenaID + "_ solve count", value);
		PlayerPrefs.Save();
	}

	public static int ContinueAdsWatchedTotal
	{
		get { return PlayerPrefs.GetInt("continue ads", 0); }
		set
		{
			PlayerPrefs.SetInt("continue ads", value);
			PlayerPrefs.Save();
		}
	}

	public static int HurryAdsWatchedTotal
	{
		get { return PlayerPrefs.GetInt("hurry ads", 0); }
		set
		{
			PlayerPrefs.SetInt("hurry ads", value);
			PlayerPrefs.Save();
		}
	}

	public static int CashAdsWatchedTotal
	{
		get { return PlayerPrefs.GetInt("cash ads", 0); }
		set
		{
			PlayerPrefs.SetInt("cash ads", value);
			PlayerPrefs.Save();
		}
	}

	public static int InterstitialAdsWatchedTotal
	{
		get { return PlayerPrefs.GetInt("interstitial ads", 0); }
		set
		{
			PlayerPrefs.SetInt("interstitial ads", value);
			PlayerPrefs.Save();
		}
	}

	public static bool IsAllUnlocked
	{
		get { return PlayerPrefs.GetInt("unlockall", 0) != 0; }
		set { PlayerPrefs.SetInt("unlockall", (value) ? 1 : 0); PlayerPrefs.Save(); }
	}

	public static int CashEarnedAtThisLevel
	{
		get { return PlayerPrefs.GetInt("earned at level", 0); }
		// These per-level cash counters change only through their setters. Nothing here resets
		// them when LVL changes.
		set { PlayerPrefs.SetInt("earned at level", value); PlayerPrefs.Save(); }
	}

	public static int CashSpentAtThisLevel
	{
		get { return PlayerPrefs.GetInt("spent at level", 0); }
		set { PlayerPrefs.SetInt("spent at level", value); PlayerPrefs.Save(); }
	}
}
