using UnityEngine;

/// <summary>
/// The time / laps / cops display. Each frame it takes the current run's figures from the game
/// (they stay as they were once the game is over) and shows them; UpdateTimerLabels shows the
/// track's best figures.
/// </summary>
public class ScoreDisplay : MonoBehaviour
{
	public static ScoreDisplay instance;
	public static int seconds;
	public static int cops;
	public static int laps;

	public TextMesh timeLabel;
	public TextMesh lapsLabel;
	public TextMesh copsLabel;
	[Space(10)]
	public TextMesh bestTimeLabel;
	public TextMesh bestLapsLabel;
	public TextMesh bestCopsLabel;

	void Awake()
	{
		instance = this;
		seconds = 0;
		cops = 0;
		laps = 0;
	}

	void Update()
	{
		SetTimerText(false);
	}

	public void SetTimerText(bool forceUpdate)
	{
		Game game = Game.instance;
		if (game && (forceUpdate || !game.gameOver))
		{
			seconds = Mathf.FloorToInt(game.gameTime);
			cops = game.ghosts != null ? game.ghosts.Count : 0;
			laps = game.laps;
		}

		if (timeLabel) timeLabel.text = Seconds2LCD(seconds);
		if (lapsLabel) lapsLabel.text = Int2LCD(laps, 2);
		if (copsLabel) copsLabel.text = Int2LCD(cops, 2);
	}

	public void UpdateTimerLabels(int cops, int seconds, int laps)
	{
		if (bestTimeLabel) bestTimeLabel.text = Seconds2LCD(seconds);
		if (bestLapsLabel) bestLapsLabel.text = Int2LCD(laps, 2);
		if (bestCopsLabel) bestCopsLabel.text = Int2LCD(cops, 2);
	}

	/// <summary>
	/// Minutes and seconds, e.g. 309 gives "05:09".
	/// </summary>
	static string Seconds2LCD(int totalSeconds)
	{
		return Int2LCD(totalSeconds / 60, 2) + ":" + Int2LCD(totalSeconds % 60, 2);
	}

	/// <summary>
	/// Zero-padded to at least the given digits, e.g. (7, 2) gives "07". Longer numbers are kept
	/// whole; a negative value gets its sign before the padding.
	/// </summary>
	public static string Int2LCD(int value, int digits)
	{
		string text = Mathf.Abs(value).ToString().PadLeft(digits, '0');
		return value < 0 ? "-" + text : text;
	}
}
