/*
 * Covers how a run ends and what it pays out: continues, objectives, track unlocks, pause and
 * settings, gacha, the bribe machine, resets, ad rewards and highscores. Each test drives a
 * Session with commands and checks both the returned text and saved values in Persistence and
 * PlayerPrefs. WaitForGameOver advances play in half-second steps until the game reaches GameOver.
 * Label reads one named HUD label out of a screen dump.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class ProgressAndRewardsJobTests
{
	/// <summary>
	/// Allows at most 80 steps of 0.5 s, which is 40 s of play; if the game is already over, no
	/// step runs and the returned status is the initial "".
	/// </summary>
	internal static string WaitForGameOver(Session s)
	{
		string status = "";
		for (int i = 0; i < 80 && Session.State != GameStates.GameOver; i++) status = s.Do("wait 0.5");
		Assert.Equal(GameStates.GameOver, Session.State);
		return status;
	}

	static string Label(string screen, string name)
	{
		// The dot does not match a newline, so the capture runs to the end of that label's line;
		// for "label lapsLabel: 02" it returns "02".
		return Regex.Match(screen, "label " + name + ": (.*)").Groups[1].Value;
	}

	[Fact]
	public void GameOverAndContinue_PayCashAndWatchAdReviveTapLeavesSavingTotals()
	{
		using (var s = new Session())
		{
			s.Race();
			WaitForGameOver(s);
			string screen = s.Do("wait 1", "show");
			// After the crash an Explosion object is active and the top blind has closed past a
			// scale of 0.2.
			Assert.Contains(Engine.Objects, g => g.name.StartsWith("Explosion") && g.activeSelf);
			Assert.True(GameObject.Find("Top blind").transform.localScale.y > 0.2f);
			Assert.Contains("text Continue price: Pay 5OO$ to continue", screen);
			Assert.Contains("button Watch ad to continue", screen);

			int laps = Session.Game.laps;
			// The R key does not leave GameOver.
			Assert.Contains("[GameOver]", s.Do("key R"));
			// Paying the continue price takes 3000 to 2500, and play resumes with the same lap
			// count.
			Assert.Contains("[Play] cash 2500", s.Do("tap Pay cash to continue"));
			Assert.Contains("laps " + laps + " |", s.Do("wait 1"));
			Assert.False(GUIController.instance.payCashContinueSlidingTransform.gameObject.activeSelf);
			WaitForGameOver(s);
			// The ad continue costs no cash, so 2500 is still shown afterwards.
			string ad = s.Do("wait 0.5", "tap Watch ad to continue", "wait 0.5");
			Assert.Contains("HZIncentivizedAd: showing an ad (tag ContinueAd)", ad);
			Assert.Contains("[Play] cash 2500", ad);

			WaitForGameOver(s);
			string hud = s.Do("wait 1", "show");
			Assert.Contains("[CarSelection]", s.Do("tap Tap to continue"));
			// Three game overs end in only one GameEndCount, because the two continues did not end
			// the game; play time is saved as the whole seconds of gameTime.
			Assert.Equal(1, Persistence.GameEndCount);
			Assert.Equal(Mathf.FloorToInt(Session.Game.gameTime), Persistence.TotalPlayTime);
			Assert.Equal(int.Parse(Label(hud, "lapsLabel")), PlayerPrefs.GetInt("desert_laps"));
			Assert.Equal(2500, Persistence.StashedCash);
		}
	}

	[Fact]
	public void Objectives_SolvedInOrderLastOneUnlocksNextTrackAndLoopGivesXP()
	{
		using (var s = new Session())
		{
			string screen = s.Do("show");
			// Objectives go in order, each solved by "gui +SOLVE", and the first one, Drive 2
			// laps, is half done after 6 s of racing.
			Assert.Contains("text objectiveLabel: Drive 2 laps", screen);
			Assert.Contains("text progressLabel: 0 / 2", screen);
			s.Race();
			Assert.Contains("objective Drive 2 laps 1/2", s.Do("wait 6"));
			screen = s.Do("wait 2", "show");
			Assert.Contains("objective Earn $200 0/200", screen);
			Assert.Contains("text progressLabel: 0 / 200", screen);
			Assert.Contains("objective Bust a cop", s.Do("gui +SOLVE"));
			Assert.Contains("objective Collect a star", s.Do("gui +SOLVE"));
			Assert.Contains("objective Take the exit", s.Do("gui +SOLVE"));
			// Solving the last desert objective moves on to city, whose first objective starts
			// again at 0/2.
			Assert.Contains("[Play] cash 3000 | track city", s.Do("gui +SOLVE"));
			Assert.Contains("objective Drive 2 laps 0/2", s.Do());
			Assert.Equal(3, PlayerPrefs.GetInt("starter unlocks"));
			Assert.Equal(0, Persistence.ExtraXP);

			// Each further track needs five solves, so ten more go from city through snow and back
			// to desert.
			for (int i = 0; i < 5; i++) s.Do("gui +SOLVE");
			Assert.Contains("track snow", s.Do());
			for (int i = 0; i < 5; i++) s.Do("gui +SOLVE");
			Assert.Contains("track desert", s.Do());
			Assert.Equal(7, PlayerPrefs.GetInt("starter unlocks"));
			// Wrapping back around to desert grants one ExtraXP, and starter unlocks then total 7.
			Assert.Equal(1, Persistence.ExtraXP);
		}
	}

	[Fact]
	public void UnlockTrackForCash_SpendsCashLevelsUpAndEnablesPlay()
	{
		using (var s = new Session())
		{
			string menu = s.Do("tap Menu", "tap Next track", "show");
			Assert.Contains("[MainMenu] cash 3000 | track city", menu);
			Assert.Contains("button Play (disabled)", menu);
			Assert.Contains("button Unlock track (disabled)", menu);
			// With 3000 the unlock is disabled, and tapping it changes neither cash nor level.
			Assert.Contains("no active button or toggle named Unlock track", s.Do("tap Unlock track"));
			Assert.Contains("[MainMenu] cash 3000 | track city", s.Do("show"));
			Assert.Equal(0, Persistence.LVL);

			// Going to Prev and back to Next after +$1000 refreshes the menu, and the unlock
			// becomes enabled.
			Assert.Contains("button Unlock track\n", s.Do("gui +$1000", "tap Prev track", "tap Next track", "show"));
			menu = s.Do("tap Unlock track", "show");
			// Unlocking takes 4000 down to 400, a cost of 3600, and raises LVL from 0 to 1.
			Assert.Contains("[MainMenu] cash 400 | track city", menu);
			Assert.Equal(1, Persistence.LVL);
			Assert.DoesNotContain("button Unlock track", menu);
			Assert.DoesNotContain("button Play (disabled)", menu);
			Assert.Contains("[CarSelection] cash 400 | track city", s.Do("tap Play"));
		}
	}

	[Fact]
	public void PauseAndSettings_ResumeRewindFromUiAndSettingsSurviveRestart()
	{
		using (var s = new Session())
		{
			s.Race();
			Assert.Contains("[Pause]", s.Do("wait 4.5", "tap Pause"));
			Assert.Contains("[Play]", s.Do("tap Tap to continue"));
			s.Do("wait 1.1", "tap Pause");
			float progress = Session.Game.car.courseProgress;
			int laps = Session.Game.laps;
			// Holding Rewind on the pause screen moves courseProgress back by more than 0.2 while
			// the state stays Pause.
			string settings = s.Do("hold Rewind 1", "show");
			Assert.True(Session.Game.car.courseProgress < progress - 0.2f);
			Assert.Equal(GameStates.Pause, Session.State);
			Assert.Contains("toggle Sound [on]", settings);

			settings = s.Do("tap Sound", "tap Music", "tap Flip", "tap Controls", "show");
			Assert.Contains("text Controls label: Button", settings);
			Assert.Contains("laps " + laps + " |", s.Do("tap Tap to continue", "wait 0.2"));
			// Sound, Music, Flip and the controls label all read the same after Restart.
			s.Restart();
			settings = s.Do("tap Settings", "show");
			Assert.Contains("toggle Sound [off]", settings);
			Assert.Contains("toggle Music [off]", settings);
			Assert.Contains("toggle Flip [on]", settings);
			Assert.Contains("text Controls label: Button", settings);
		}
	}

	[Fact]
	public void Gacha_HurryByAdSpinTheWheelAndReceiveThePrize()
	{
		using (var s = new Session())
		{
			Assert.Contains("button Gacha (disabled)", s.Do("show"));
			// Watching the hurry ad enables Gacha, and one spin pays 250 (3000 to 3250) and counts
			// in GachaCount.
			string hurried = s.Do("tap Watch ad to hurry", "wait 0.5", "show");
			Assert.Contains("HZIncentivizedAd: showing an ad (tag HurryAd)", hurried);
			Assert.Contains("button Gacha\n", hurried);
			Assert.Contains("[SpinTheWheel]", s.Do("tap Gacha"));
			Assert.Contains("[CarSelection] cash 3250", s.Do("click Prize wheel", "wait 5"));
			Assert.Equal(1, Persistence.GachaCount);
			Assert.Contains("button Gacha (disabled)", s.Do("show"));
		}
	}

	[Fact]
	public void BribeMachine_StoppingOnWinningSpritesCostsThePriceAndWinningReturns()
	{
		using (var s = new Session(3))
		{
			// The bribe machine shows a price of 50 per push.
			Assert.Contains("label priceLabel: $50 A PUSH", s.Do("tap Bribe", "show"));
			Assert.Equal(GameStates.BribeTheGame, Session.State);
			int cash = Persistence.StashedCash, charges = 0;
			// Stops rotate over wheels 0, 1 and 2 for at most 300 clicks or until the machine
			// closes, and each click must cost either 0 or 50.
			for (int i = 0; i < 300 && Session.State == GameStates.BribeTheGame; i++)
			{
				s.Do("click Stop " + i % 3);
				Assert.Contains(cash - Persistence.StashedCash, new[] { 0, 50 });
				if (Persistence.StashedCash < cash) charges++;
				// On the first charged stop the wheel is briefly run with zero speed; its
				// currentIndex must not change, so the resting angle reads the same element it was
				// judged on.
				if (Persistence.StashedCash < cash && charges == 1)
				{
					// The stopped wheel settles where its own angle reads the element it judged.
					BribeWheel wheel = GUIController.instance.bribeMachine.wheels[i % 3];
					int judged = wheel.currentIndex;
					float speed = wheel.speed;
					s.Do("wait 1");
					wheel.speed = 0;
					wheel.running = true;
					s.Do("wait 0.02");
					Assert.Equal(judged, wheel.currentIndex);
					wheel.running = false;
					// The wheel's running flag and speed are restored so the loop continues from
					// the same wheel state.
					wheel.speed = speed;
				}
				cash = Persistence.StashedCash;
			}
			Assert.Equal(GameStates.CarSelection, Session.State);
			Assert.True(charges >= 3);
			// Ending back in car selection after at least three charges, cash equals 3000 less 50
			// for each charge.
			Assert.Equal(3000 - 50 * charges, Persistence.StashedCash);
		}
	}

	[Fact]
	public void Reset_PicksTheBestCarAndEveryThirdResetAboveLevelZeroShowsAnInterstitial()
	{
		using (var s = new Session())
		{
			Assert.Contains("car muscle", s.Do("click Car muscle", "wait 1"));
			// Reset replaces the unowned muscle with starter.
			Assert.Contains("car starter", s.Do("tap Reset", "wait 1"));
			// Resets 2 and 3 happen at level 0 and show no ad; after LVL++, resets 4 and 5 show
			// none, and reset 6 shows an interstitial.
			Assert.DoesNotContain("Show Interstitial Ad", s.Do("tap Reset", "tap Reset"));
			s.Do("gui LVL++");
			Assert.DoesNotContain("Show Interstitial Ad", s.Do("tap Reset", "tap Reset"));
			string sixth = s.Do("tap Reset");
			Assert.Contains("Show Interstitial Ad", sixth);
			Assert.Contains("HZInterstitialAd: showing an ad", sixth);
			Assert.Equal(1, Persistence.InterstitialAdsWatchedTotal);
		}
	}

	[Fact]
	public void Ads_WatchAdForCashFromTheStorePanelPaysAndCounts()
	{
		using (var s = new Session())
		{
			Assert.Contains("button Watch ad for cash", s.Do("tap Cash", "show"));
			// Each cash ad pays 250 and is counted, 3000 to 3250 to 3500.
			string watched = s.Do("tap Watch ad for cash", "wait 0.5");
			Assert.Contains("HZIncentivizedAd: showing an ad (tag CashAd)", watched);
			Assert.Contains("[CarSelection] cash 3250", watched);
			Assert.Equal(1, Persistence.CashAdsWatchedTotal);
			Assert.Contains("[CarSelection] cash 3500", s.Do("tap Watch ad for cash", "wait 0.5"));
		}
	}

	[Fact]
	public void Highscores_BestKeptShownReportedAndBoardShown()
	{
		using (var s = new Session())
		{
			s.Race();
			WaitForGameOver(s);
			string hud = s.Do("wait 1", "show");
			string laps = Label(hud, "lapsLabel"), time = Label(hud, "timeLabel"), cops = Label(hud, "copsLabel");
			// Continuing after the game over reports laps and cops to their leaderboards and saves
			// them as desert bests.
			string reported = s.Do("tap Tap to continue");
			Assert.Contains("Social.ReportScore: " + int.Parse(laps) + " to laps1", reported);
			Assert.Contains("Social.ReportScore: " + int.Parse(cops) + " to cops1", reported);
			Assert.Equal(int.Parse(laps), PlayerPrefs.GetInt("desert_laps"));
			Assert.Equal(int.Parse(cops), PlayerPrefs.GetInt("desert_cops"));

			// Leaving lane 3 and going back after 2.3 s ends the second run with fewer laps than
			// the first.
			s.Do("tap GO", "key LeftArrow", "wait 2.3", "key RightArrow");
			WaitForGameOver(s);
			Assert.True(Session.Game.laps < int.Parse(laps));
			s.Do("wait 1", "tap Tap to continue");
			// The best labels keep the first, better run's laps, time and cops.
			string screen = s.Do("tap Menu", "tap Play", "show");
			Assert.Equal(laps, Label(screen, "bestLapsLabel"));
			Assert.Equal(time, Label(screen, "bestTimeLabel"));
			Assert.Equal(cops, Label(screen, "bestCopsLabel"));

			string board = s.Do("tap Leaderboards");
			Assert.Contains("GameCenterPlatform.ShowLeaderboardUI(laps1, AllTime)", board);
			Assert.Contains("Leaderboard laps1: best", board);
		}
	}
}
