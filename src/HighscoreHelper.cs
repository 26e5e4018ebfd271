/*
 * Keeps per-track best values for cops, seconds and laps in PlayerPrefs, under keys made of the
 * current track ID plus a suffix. SubmitLocalHighscores stores the current ScoreDisplay values
 * only where they beat the saved ones. DisplayLocalHighscores reads them back into the score
 * display. The test flags run each action once from the inspector.
 */
using UnityEngine;

public class HighscoreHelper : MonoBehaviour
{
	Game game;

	public static HighscoreHelper instance;

	public bool testSubmit;
	public bool testGet;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		game = Game.instance;
	}

	void Update()
	{
		if(testSubmit)
		{
			testSubmit = false;
			SubmitLocalHighscores();
		}
		if(testGet)
		{
			testGet = false;
			DisplayLocalHighscores();
		}
	}

	public void DisplayLocalHighscores()
	{
		string trackID = Persistence.CurrentTrackID;
		int cops = PlayerPrefs.GetInt(trackID + "_cops", 0);
		int seconds = PlayerPrefs.GetInt(trackID + "_seconds", 0);
		int laps = PlayerPrefs.GetInt(trackID + "_laps", 0);
		
		ScoreDisplay.instance.UpdateTimerLabels(cops, seconds, laps);
	}

	public void SubmitLocalHighscores()
	{
		string trackID = Persistence.CurrentTrackID;
		PostLocalHighscore(trackID + "_cops", ScoreDisplay.cops);
		PostLocalHighscore(trackID + "_seconds", ScoreDisplay.seconds);
		PostLocalHighscore(trackID + "_laps", ScoreDisplay.laps);
	}

	/// <summary>
	/// Only a strictly greater value is written and saved. A missing key reads as 0, so a value of
	/// 0 or below is never stored. Returns whether a write happened.
	/// </summary>
	public static bool PostLocalHighscore(string key, int value)
	{
		int prev = PlayerPrefs.GetInt(key, 0);
		if(value > prev)
		{
			PlayerPrefs.SetInt(key, value);
			PlayerPrefs.Save();
			return true;
		}
		return false;
	}
}
