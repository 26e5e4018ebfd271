/*
 * Builds analytics events for play, progress, purchases and ads, and sends them to Flurry through
 * the Prime31 plugin; a second group of underscore-prefixed methods sends raw values to Unity
 * Analytics instead. One scene instance sets the static instance and a stored random partition in
 * Awake, and Start opens a Flurry session on free variants. Each non-empty Log method without an
 * underscore reads state from Persistence, the static game field and other scene singletons, turns
 * most numbers into text bands with Range, and passes a string dictionary to FlurryLog or
 * FlurryLogEnd. Those two calls drop the event unless the variant is free. A timed event needs a
 * start call and an end call that use the same event name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using Prime31;

public class AnalyticsHelper : MonoBehaviour {
	/// <summary>
	/// Set in Awake. LogSessionStart, LogAdReport, FlurryLog, FlurryLogEnd and every
	/// underscore-prefixed method read fields through it, so those calls throw if no
	/// AnalyticsHelper has run Awake yet.
	/// </summary>
	public static AnalyticsHelper instance;
	/// <summary>
	/// When true, each sent Flurry call and most underscore-prefixed calls also print a line to the
	/// console.
	/// </summary>
	public bool verbose;
	/// <summary>
	/// Every underscore-prefixed method checks this first and returns before building any
	/// parameters when it is false.
	/// </summary>
	public bool sendLegacyEvents;

	/// <summary>
	/// Read for xp, gameTime, laps, ghosts and lvl by many methods here. Nothing in this class
	/// assigns it, so it must be set before those methods run.
	/// </summary>
	public static Game game;
	private static GUIController gui;

	/// <summary>
	/// Either 0 or 1. It is kept in PlayerPrefs and attached to the Session_Start and Ad_Report
	/// events.
	/// </summary>
	public int randomPartitionId;

	//===== UNITY METHODS =====

	void Awake () {
		instance = this;

		// Random.Range with int bounds excludes the upper bound, so the fallback is 0 or 1. The
		// fallback only applies when the key is missing, and writing the value back at once keeps
		// it fixed on later launches.
		randomPartitionId = PlayerPrefs.GetInt("random partition", UnityEngine.Random.Range(0,2));
		PlayerPrefs.SetInt("random partition", randomPartitionId);
	}
	
	void Start () {
		gui = GUIController.instance;

		if (ShouldUseFlurry() && (Game.instance.variant == GameVariant.iOSFree || Game.instance.variant == GameVariant.AndroidFree)) {
			FlurryAnalytics.startSession("YOUR_FLURRY_API_KEY", true);
		}
	}

	//======= GENERAL ======

	public static void LogSessionStart () {
		DateTime now = DateTime.Now;
		TimeSpan inBetween = now.Subtract(Persistence.LastSessionStart);
		// The cast truncates, so a 30.9-hour gap gives 30, which Range(30, 24, 24) turns into
		// "24-47". A gap under 24 hours is sent as the exact number.
		int hoursSinceLastPlaytime = (int) inBetween.TotalHours;

		string eventName = "Session_Start";
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("XP", game.xp + " points");
		// Counts under 10 are sent as they are. For 17, (17-10)/5 = 1, which gives "15-19".
		parameters.Add("Session_Count", Range(Persistence.SessionCount, 10, 5));
		parameters.Add("Game_Count", Range(Persistence.GameCount, 10, 10));
		parameters.Add("Hours_Since_Last_Session", Range(hoursSinceLastPlaytime, 24, 24));
		parameters.Add("Days_Since_First_Session", CountDaysSinceFirstSession().ToString());
		parameters.Add("Total_Play_Time", Range(Persistence.TotalPlayTime / 60f, 10, 5));
		// With rangeStart 0, only a negative value is sent as is. For 450, 450/200 = 2, which
		// gives "400-599".
		parameters.Add("CASH", Range(Persistence.StashedCash,0,200));
		parameters.Add("Unlocked_Cars", CountUnlockedCars().ToString());
		parameters.Add("Random Partition", instance.randomPartitionId.ToString());

		FlurryLog(eventName, parameters, false);

		// The timestamp is written after the event is logged. This event therefore reports the gap
		// since the previous session, and the next session measures from this one.
		Persistence.LastSessionStart = DateTime.Now;
	}

	public static void LogAdReport () {
		string eventName = "Ad_Report";
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("Continue_Ad_Count", Range(Persistence.ContinueAdsWatchedTotal,10,10));
		parameters.Add("Hurry_Ad_Count", Range(Persistence.HurryAdsWatchedTotal,10,10));
		parameters.Add("Cash_Ad_Count", Range(Persistence.CashAdsWatchedTotal, 10, 10));
		parameters.Add("Interstitial_Ad_Count", Range(Persistence.InterstitialAdsWatchedTotal, 10, 10));
		parameters.Add("XP", game.xp + " points");
		parameters.Add("Game_Count", Range(Persistence.GameCount, 10, 10));
		parameters.Add("Days_Since_First_Session", CountDaysSinceFirstSession().ToString());
		parameters.Add("Total_Play_Time", Range(Persistence.TotalPlayTime / 60f, 10, 5));
		parameters.Add("CASH", Range(Persistence.StashedCash,0,200));
		parameters.Add("Random Partition", instance.randomPartitionId.ToString());
		FlurryLog(eventName, parameters, false);
	}

	public static void LogUITap (string elementName) {
	}

	/// <summary>
	/// Opens a timed event named "Play". LogPlayEnd closes it by the same name and adds its own
	/// parameters.
	/// </summary>
	public static void LogPlayStart () {
		string eventName = "Play";
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("XP", game.xp + " points");
		parameters.Add("Days_Since_First_Session", CountDaysSinceFirstSession().ToString());
		parameters.Add("Game_Count", Range(Persistence.GameCount, 10, 10));
		// The track ID gets the current objective and a progress band appended by GetPlayType, or
		// nothing when there is no objective.
		parameters.Add("Track_Name", Persistence.CurrentTrackID + GetPlayType());
		parameters.Add("Car_Name", Persistence.CurrentCarID);
		// Time.time counts seconds since the app started, and it is grouped here into 30-second
		// bands.
		parameters.Add("Seconds_In_Session", Range(Time.time,0,30));
		FlurryLog(eventName, parameters, true);
	}

	public static void LogPlayEnd () {
		string eventName = "Play";
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("Continue_Count", Advertising.instance.continuesInARow.ToString());
		parameters.Add("Objectives_Achieved", Game.instance.objectivesAchievedInPlay.ToString());
		parameters.Add("Device_Orientation", Input.deviceOrientation.ToString());
		// Ends the timed "Play" event. If LogPlayStart has not opened it, Flurry has nothing to
		// close.
		FlurryLogEnd(eventName, parameters);
	}

	public static void LogGameEnd (int pregameCrashes, int exitCount, int continueCount, string progress, int lapCount) {
		string eventName = "Game End";
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("Pregame_Crashes", Range(pregameCrashes, 10, 10));
		// These counts are sent exactly, so continueCount 2 and exitCount 1 give "2xCONTINUE,
		// 1xEXIT".
		parameters.Add("Status", continueCount + "xCONTINUE, " + exitCount + "xEXIT");
		parameters.Add("Game_End_Count", Range(Persistence.GameEndCount, 20, 10));
		parameters.Add("Points", Range(CountPoints(),20,5));
		parameters.Add("CASH", Range(Persistence.StashedCash,0,200));
		parameters.Add("Days_Since_First_Session", CountDaysSinceFirstSession().ToString());
		parameters.Add("Seconds_In_Session", Range(Time.time,0,30));
		parameters.Add("Car_Name", Persistence.CurrentCarID);
		// The caller's progress text is appended to the track ID as it is.
		parameters.Add("Progress", Persistence.CurrentTrackID + progress);
		parameters.Add("Laps", lapCount.ToString());
		FlurryLog(eventName, parameters, false);
	}

	public static void LogAdvanceViaExit () {
		string eventName = "Advance via Exit";
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("To_Track", Persistence.CurrentTrackID);
		parameters.Add("With_Car", Persistence.CurrentCarID);
		parameters.Add("Unlocked_Cars", CountUnlockedCars().ToString());
		parameters.Add("Points", Range(CountPoints(),20,5));
		parameters.Add("Days_Since_First_Session", CountDaysSinceFirstSession().ToString());
		parameters.Add("Session_Count", Range(Persistence.SessionCount, 10, 5));
		parameters.Add("Game_End_Count", Range(Persistence.GameEndCount, 20, 10));
		parameters.Add("Seconds_In_Session", Range(Time.time,0,30));
		// gameTime is floored and grouped into 10-unit bands, so 47.8 gives "40-49".
		parameters.Add("Game_Time", Range(game.gameTime, 0, 10));
		FlurryLog(eventName, parameters, false);
	}

	public static void LogLevelUp (int level) {
		// Each level gets its own event name with no space, such as "LVL7".
		string eventName = "LVL" + level;
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("Session_Count", Range(Persistence.SessionCount, 10, 5));
		parameters.Add("Game_Count", Range(Persistence.GameCount, 10, 10));
		parameters.Add("Kill_Count", Range(Persistence.TotalKillCount, 5, 5));
		parameters.Add("Arena_Resets", Range(Game.instance.resetsInArena, 10, 10));
		parameters.Add("Mission_Crashes_So_Far", Game.instance.crashesInMission.ToString());
		parameters.Add("Arena_Play_Seconds", Range(Game.instance.playTimeInArena, 0, 15));
		parameters.Add("Earned_This_Level", Range(Persistence.CashEarnedAtThisLevel,0,200));
		parameters.Add("Spent_This_Level", Range(Persistence.CashSpentAtThisLevel,0,200));
		parameters.Add("CASH", Range(Persistence.StashedCash,0,200));
		parameters.Add("Unlocked_Cars", CountUnlockedCars().ToString());
		FlurryLog(eventName, parameters, false);

		// Both counters are cleared only after the event is sent, so the next level-up reports
		// cash earned and spent since this one.
		Persistence.CashEarnedAtThisLevel = 0;
		Persistence.CashSpentAtThisLevel = 0;
	}

	public static void LogSpendCash (string productType, string productName, int price) {
		string eventName = "Spend";
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("XP", game.xp + " points");
		parameters.Add("Days_Since_First_Session", CountDaysSinceFirstSession().ToString());
		parameters.Add("Session_Count", Range(Persistence.SessionCount, 10, 5));
		parameters.Add("Seconds_In_Session", Range(Time.time, 0, 30));
		parameters.Add("Total_Play_Time", Range(Persistence.TotalPlayTime / 60f, 10, 5));
		parameters.Add("Product_Name", productName);
		parameters.Add("Product_Type", productType);
		parameters.Add("Price_Paid", Range(price,0,200));
		parameters.Add("CASH",Range(Persistence.StashedCash,0,200));
		parameters.Add("Unlocked_Cars", CountUnlockedCars().ToString());
		FlurryLog(eventName, parameters, false);
	}

	public static void LogGachaSpin (string productTitle, string productDetail, bool earnedWithAd, bool earnedWithLevelUp, int count) {
		string eventName = "Spin";
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("Title", productTitle);
		parameters.Add("Details", productDetail);
		// An ad takes precedence over a level-up. When neither flag is set, the spin is reported
		// as "Waited".
		parameters.Add("Earned", (earnedWithAd ? "Saw Ad" : (earnedWithLevelUp ? "Level Up" : "Waited")));
		parameters.Add("Count", Range(count,20,5));
		parameters.Add("Points", Range(CountPoints(),20,5));
		parameters.Add("CASH", Range(Persistence.StashedCash,0,200));
		parameters.Add("Session_Count", Range(Persistence.SessionCount,10,5));
		parameters.Add("Days_Since_First_Session", CountDaysSinceFirstSession().ToString());
		parameters.Add("Seconds_In_Session", Range(Time.time,0,30));
		FlurryLog(eventName, parameters, false);
	}
	
	//======= IAP ======
	
	public static void LogIAPStart (string name) {
		// LogIAPEnd has to be given the same name so that endTimedEvent closes this timed event.
		string eventName = "Purchase " + name;
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("XP", game.xp + " points");
		parameters.Add("Session_Count", Range(Persistence.SessionCount, 10, 5));
		parameters.Add("Days_Since_First_Session", CountDaysSinceFirstSession().ToString());
		parameters.Add("Seconds_In_Session", Range(Time.time,0,30));
		parameters.Add("Total_Play_Time", Range(Persistence.TotalPlayTime / 60f, 10, 5));
		parameters.Add("Track_Name", Persistence.CurrentTrackID + GetPlayType());
		parameters.Add("CASH",Range(Persistence.StashedCash,0,200));
		parameters.Add("Unlocked_Cars", CountUnlockedCars().ToString());
		FlurryLog(eventName, parameters, true);
	}

	public static void LogIAPEnd (string name, bool complete) {
		string eventName = "Purchase " + name;
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("Complete", complete.ToString());
		FlurryLogEnd(eventName, parameters);
	}

	public static void LogIAPError (string name) {
		string eventName = "Purchase Error";
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("Product ID", name);
		FlurryLog(eventName, parameters, false);
	}

	//======= ADVERTISING ======

	public static void LogWatchRewardedAdStart (AdType adType) {
		// The event is named after the AdType value. LogWatchRewardedAdEnd uses the same name to
		// end it.
		string eventName = adType.ToString();
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("XP", game.xp + " points");
		parameters.Add("Track_Name", Persistence.CurrentTrackID + GetPlayType());
		parameters.Add("Session_Count", Range(Persistence.SessionCount, 10, 5));
		parameters.Add("Days_Since_First_Session", CountDaysSinceFirstSession().ToString());
		parameters.Add("Seconds_In_Session", Range(Time.time,0,30));
		parameters.Add("Total_Play_Time", Range(Persistence.TotalPlayTime / 60f, 10, 5));
		// The three rewarded-ad totals are added together before banding, so 4 + 3 + 5 = 12
		// becomes "10-19".
		parameters.Add("Rewarded_Ad_Count", Range(Persistence.ContinueAdsWatchedTotal + Persistence.HurryAdsWatchedTotal + Persistence.CashAdsWatchedTotal, 10, 10));
		parameters.Add("Interstitial_Ad_Count", Range(Persistence.InterstitialAdsWatchedTotal, 10, 10));
		parameters.Add("CASH", Range(Persistence.StashedCash,0,200));
		FlurryLog(eventName, parameters, true);
	}

	public static void LogWatchRewardedAdEnd (AdType adType, bool complete) {
		string eventName = adType.ToString();
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("Complete", complete.ToString());
		FlurryLogEnd(eventName, parameters);

		// A completed ad also sends a separate untimed event named "Complete_" plus the ad type,
		// with no parameters.
		if (complete) {
			FlurryLog("Complete_" + adType.ToString(), new Dictionary<string, string>(), false);
		}
	}

	public static void LogWatchInterstitialAd () {
		// The event is named after the interstitial type that Advertising currently holds, and it
		// is not timed.
		string eventName = Advertising.instance.interstitialType.ToString();
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("XP", game.xp + " points");
		parameters.Add("Track_Name", Persistence.CurrentTrackID + GetPlayType());
		parameters.Add("Session_Count", Range(Persistence.SessionCount, 10, 5));
		parameters.Add("Days_Since_First_Session", CountDaysSinceFirstSession().ToString());
		parameters.Add("Seconds_In_Session", Range(Time.time,0,30));
		parameters.Add("Total_Play_Time", Range(Persistence.TotalPlayTime / 60f, 10, 5));
		parameters.Add("Rewarded_Ad_Count", Range(Persistence.ContinueAdsWatchedTotal + Persistence.HurryAdsWatchedTotal + Persistence.CashAdsWatchedTotal, 10, 10));
		parameters.Add("Interstitial_Ad_Count", Range(Persistence.InterstitialAdsWatchedTotal, 10, 10));
		parameters.Add("CASH", Range(Persistence.StashedCash,0,200));
		FlurryLog(eventName, parameters, false);
	}

	//======= MISSION OVERVIEW ======

	public static void LogReset (bool willShowInterstitial) {
		string eventName = "Reset";
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("XP", game.xp + " points");
		parameters.Add("Track_Name", Persistence.CurrentTrackID + GetPlayType());
		parameters.Add("Seconds_In_Session", Range(Time.time,0,30));
		parameters.Add("Session_Count", Range(Persistence.SessionCount, 10, 5));
		parameters.Add("Arena_Resets", Range(Game.instance.resetsInArena, 10, 10));
		parameters.Add("Total_Play_Time", Range(Persistence.TotalPlayTime / 60f, 10, 5));
		parameters.Add("CASH", Range(Persistence.StashedCash,0,200));
		parameters.Add("Unlocked_Cars", CountUnlockedCars().ToString());
		parameters.Add("Arena_Play_Seconds", Range(Game.instance.playTimeInArena, 0, 15));
		parameters.Add("Showed_Interstitial", willShowInterstitial.ToString());
		FlurryLog(eventName, parameters, false);
	}

	//======= HELPERS ======

	public static bool ShouldUseFlurry () {
		// Only the free iOS and Android variants return true. On any other variant FlurryLog and
		// FlurryLogEnd send nothing.
		return Game.instance.variant == GameVariant.iOSFree || Game.instance.variant == GameVariant.AndroidFree;
	}

	public static string GetPlayType () {
		if (!MissionFlowManager.instance.currentObjective) {
			return string.Empty;
		} else {
			// The progress factor is scaled to a percentage and grouped into quarters. A factor of
			// 0.62 gives 62, then (62-0)/25 = 2, so the suffix is " - <objective text> 50-74%".
			float progressPercent = 100 * MissionFlowManager.instance.currentObjective.CalculateProgressFactor();
			return " - " + MissionFlowManager.instance.currentObjective.text + " "  + Range(progressPercent, 0, 25) + "%";
		}
	}

	public static void FlurryLog (string eventName, Dictionary<string, string> parameters, bool isTimed) {
		// This check comes before any read of instance, so on variants that are not free the call
		// returns even when no instance exists.
		if (!ShouldUseFlurry()) {
			return;
		}

		FlurryAnalytics.logEvent(eventName, parameters, isTimed);
		if (instance.verbose) {
			print ("FlurryLog( " + eventName + " )");
		}
	}

	public static void FlurryLogEnd (string eventName, Dictionary<string, string> parameters) {
		if (!ShouldUseFlurry ()) {
			return;
		}

		// Flurry matches the timed event by eventName. The parameters passed here are added when
		// the event ends.
		FlurryAnalytics.endTimedEvent (eventName, parameters);
		if (instance.verbose) {
			print ("FlurryLogEnd( " + eventName + " )");
		}
	}

	//======= USEFUL ======

	public static string Range (int inputValue, int rangeStart = 0, int rangeWidth = 10) {
		// Values below rangeStart, and any width under 2, come back as the exact number.
		if (inputValue < rangeStart || rangeWidth < 2) {
			return inputValue.ToString();
		}

		// The input is at least rangeStart here, so integer division rounds down. For Range(37,
		// 10, 10), (37-10)/10 = 2, which gives "30-39".
		int index = (inputValue - rangeStart) / rangeWidth;
		return (index * rangeWidth + rangeStart) + "-" + (index * rangeWidth + rangeWidth - 1 + rangeStart);
	}

	public static string Range (float inputValue, int rangeStart = 0, int rangeWidth = 10) {
		// The value is floored before banding, so 12.7 counts as 12 and -0.5 counts as -1. A value
		// below rangeStart is then returned as that integer.
		return Range(Mathf.FloorToInt(inputValue), rangeStart, rangeWidth);
	}

	public static int CountUnlockedCars () {
		// Reads the car list from the WheelCarSelector singleton, so it needs that object in the
		// scene.
		WheelCar[] wheelCars = WheelCarSelector.instance.wheelCars;
		int count = 0;
		for(int i=0;i<wheelCars.Length;i++) {
			if(wheelCars[i].unlocked) {
				count++;
			}
		}
		return count;
	}

	public static int CountPoints () {
		WheelCar[] wheelCars = WheelCarSelector.instance.wheelCars;
		int count = 0;
		for(int i=0;i<wheelCars.Length;i++) {
			if(wheelCars[i].unlocked) {
				int thisCount = 0;
				for(int j=0;j<wheelCars[i].actualCar.unlockedTracks.Length;j++) {
					if(wheelCars[i].actualCar.unlockedTracks[j]) {
						thisCount++;
					}
				}
				// Each unlocked car adds its number of unlocked tracks, with a minimum of 1. One
				// car with 3 tracks, one with 0 tracks and one locked car give 3 + 1 = 4.
				count += Mathf.Max(1, thisCount);
			}
		}
		return count;
	}

	public static int CountDaysSinceFirstSession () {
		TimeSpan inBetween = DateTime.Now.Subtract(Persistence.FirstSessionStart);
		// Truncated to whole days, so 1.9 days gives 1.
		return (int) inBetween.TotalDays;
	}

	//======= LEGACY ======

	public static void _LogLevelUp (int level) {
		// The underscore-prefixed methods send unbanded values, including numbers and booleans, as
		// objects to Unity Analytics CustomEvent rather than Flurry.
		if(!instance.sendLegacyEvents) {
			return;
		}
		// This name has a space, such as "LVL 7", unlike the Flurry level event.
		string eventName = "LVL " + level;
		Dictionary<string, object> eventParameter = new Dictionary<string, object>();
		
		eventParameter.Add("sessions", Persistence.SessionCount);
		eventParameter.Add("playCount", Persistence.GameCount);
		eventParameter.Add("car", Persistence.CurrentCarID);
		eventParameter.Add("lapCount", game.laps);
		eventParameter.Add("time", game.gameTime);
		// The ghost count is reported under the name copsRemaining.
		eventParameter.Add("copsRemaining", game.ghosts.Count);
		eventParameter.Add("stash", Persistence.StashedCash);
		eventParameter.Add("controls", Persistence.ControlType.ToString());
		Analytics.CustomEvent(eventName, eventParameter);

		if (instance.verbose) {
			print("Log Level Up to " + level);
		}
	}

	public static void _LogGameOver () {
		if(!instance.sendLegacyEvents) {
			return;
		}
		string eventName = "gameOver";
		Dictionary<string, object> eventParameter = new Dictionary<string, object>();
		
		eventParameter.Add("playCount", Persistence.GameCount);
		eventParameter.Add("car", Persistence.CurrentCarID);
		eventParameter.Add("track", Persistence.CurrentTrackID);
		eventParameter.Add("lapCount", game.laps);
		eventParameter.Add("time", game.gameTime);
		eventParameter.Add("copsRemaining", game.ghosts.Count);
		eventParameter.Add("stash", Persistence.StashedCash);
		eventParameter.Add("controls", Persistence.ControlType.ToString());
		eventParameter.Add("LVL", "LVL " + game.lvl);
		Analytics.CustomEvent(eventName, eventParameter);

		if (instance.verbose) {
			print("Log Game Over");
		}
	}

	public static void _LogUnlockCar (string thing, int price) {
		if (!instance.sendLegacyEvents) {
			return;
		}
		string eventName = "unlockCar";
			Dictionary<string, object> eventParameter = new Dictionary<string, object>();
			
		eventParameter.Add("name", thing);
		eventParameter.Add("price", price);
		eventParameter.Add("remainingStash", Persistence.StashedCash);
		Analytics.CustomEvent(eventName, eventParameter);

		if (instance.verbose) {
			print("Log Unlock Car");
		}
	}

	public static void _LogUnlockTrack (string thing) {
		if (!instance.sendLegacyEvents) {
			return;
		}
		string eventName = "unlockTrack";
		Dictionary<string, object> eventParameter = new Dictionary<string, object>();
		
		eventParameter.Add("name", thing);
		eventParameter.Add("sessionCount", Persistence.SessionCount);
		eventParameter.Add("playCount", Persistence.GameCount);
		eventParameter.Add("remainingStash", Persistence.StashedCash);
		Analytics.CustomEvent(eventName, eventParameter);
		
		if (instance.verbose) {
			print("Log Unlock Track");
		}
	}

	public static void _LogWatchAdToContinue (int adsInARow, int adsInTotal, bool completed) {
		if(!instance.sendLegacyEvents) {
			return;
		}
		string eventName = "watchAdToContinue";
		Dictionary<string, object> eventParameter = new Dictionary<string, object>();
		
		eventParameter.Add("playCount", Persistence.GameCount);
		eventParameter.Add("car", Persistence.CurrentCarID);
		eventParameter.Add("track", Persistence.CurrentTrackID);
		eventParameter.Add("lapCount", game.laps);
		eventParameter.Add("time", game.gameTime);
		eventParameter.Add("copsRemaining", game.ghosts.Count);
		eventParameter.Add("LVL", "LVL " + game.lvl);
		eventParameter.Add("adsInARow", adsInARow);
		eventParameter.Add("adsInTotal", adsInTotal);
		// The completed flag is turned into the text "complete" or "incomplete".
		eventParameter.Add("status", (completed ? "complete" : "incomplete"));
		Analytics.CustomEvent(eventName, eventParameter);

		if (instance.verbose) {
			print("Log Watch Ad To Continue");
		}
	}

	public static void _LogUnlockAll () {
		if(!instance.sendLegacyEvents) {
			return;
		}
		string eventName = "unlockAll";
		Dictionary<string, object> eventParameter = new Dictionary<string, object>();
		
		eventParameter.Add("LVL", "LVL " + game.lvl);
		eventParameter.Add("sessionCount", Persistence.SessionCount);
		eventParameter.Add("playCount", Persistence.GameCount);
		eventParameter.Add("remainingStash", Persistence.StashedCash);
		Analytics.CustomEvent(eventName, eventParameter);
	}

	public static void _LogSessionStart () {
		if(!instance.sendLegacyEvents) {
			return;
		}
		string eventName = "sessionStart";
			Dictionary<string, object> eventParameter = new Dictionary<string, object>();
			
			// The current track ID is sent under the key "arena".
			eventParameter.Add("arena", Persistence.CurrentTrackID);
			eventParameter.Add("car", Persistence.CurrentCarID);
			eventParameter.Add("sessions", Persistence.SessionCount);
			eventParameter.Add("controls", Persistence.ControlType.ToString());
			eventParameter.Add("sound", Persistence.IsSoundOn);
			eventParameter.Add("music", Persistence.IsMusicOn);
		Analytics.CustomEvent(eventName, eventParameter);

		if (instance.verbose) {
			print("Log Session Start");
		}
	}
}
