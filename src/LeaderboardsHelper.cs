/*
 * Authenticates the local user through Unity's Social API at start and reports end-of-run results
 * to leaderboards. Track boards are keyed by a 1-based track number; the others are global.
 * available turns true only after authentication succeeds. Failed reports are only logged.
 */
using UnityEngine;


using UnityEngine.SocialPlatforms;

public class LeaderboardsHelper : MonoBehaviour
{
	public static LeaderboardsHelper instance;

	public bool available = false;

	void Awake()
	{
		instance = this;
		available = false;
	}

	void Start()
	{
		Social.localUser.Authenticate(success => { if(success) playerAuthenticated(); });
	}

	void playerAuthenticated()
	{
		available = true;
		print("Game Center Authentication Succeeded");
	}

	static public void LogFinalResults()
	{
		// Track keys are 1-based: trackIndex 0 gives cops1, time1 and laps1.
		string key = (Game.instance.trackIndex + 1).ToString();
		LogResult("cops" + key, ScoreDisplay.cops);
		// Seconds are multiplied by 100 before reporting, so 83 seconds is sent as 8300.
		LogResult("time" + key, ScoreDisplay.seconds * 100);
		LogResult("laps" + key, ScoreDisplay.laps);
		LogResult("cash", Persistence.StashedCash);
		LogResult("totalTime", Persistence.TotalPlayTime);
		LogResult("totalKills", Persistence.TotalKillCount);
	}

	static public void LogResult(string leaderboardId, int value)
	{
		Social.ReportScore(value, leaderboardId, success => { if(!success) print("Score not reported to " + leaderboardId); });
	}

	public static void ShowTrackLeaderboards(int trackIndex)
	{
		string key = "laps" + (trackIndex+1).ToString();
		// Opens the all-time laps board for that track, using the same 1-based key as
		// LogFinalResults.
		UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform.ShowLeaderboardUI(key, TimeScope.AllTime);
	}
}
