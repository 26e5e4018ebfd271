/*
 * Checks progression rules that outlast a single run: mission progress across restarts,
 * interstitial pacing, gacha prize choice and where the rigged prize wheel stops. Attempt sets the
 * saved play times, calls AttemptInterstitial and reports whether the shown-ads counter rose.
 */
using UnityEngine;
using Xunit;

public class ProgressAndRewardsRuleTests
{
	[Fact]
	public void MissionFlow_ProgressIsRememberedAcrossRestartAndASolvedTrackAsksForMore()
	{
		using (var s = new Session())
		{
			// Two solves reach Bust a cop, and Restart keeps that progress.
			Assert.Contains("objective Bust a cop 0/1", s.Do("gui +SOLVE", "gui +SOLVE"));
			s.Restart();
			Assert.Contains("objective Bust a cop 0/1", s.Do());
			Assert.Contains("track city", s.Do("gui +SOLVE", "gui +SOLVE", "gui +SOLVE"));
			s.Restart();
			// After the three remaining solves and a restart, the session opens on city.
			Assert.Contains("[CarSelection] cash 3000 | track city", s.Do("wait 0.5"));
			Assert.Contains("objective Drive 2 laps 0/2", s.Do());
			// Going back to the already solved desert asks for 3 laps instead of 2.
			string desert = s.Do("tap Channel ident", "wait 0.5");
			Assert.Contains("track desert", desert);
			Assert.Contains("objective Drive 2 laps 0/3", desert);
		}
	}

	static bool Attempt(Session s, int last, int now, bool settle = true)
	{
		Persistence.LastInterstitialPlayTime = last;
		Persistence.TotalPlayTime = now;
		int shown = Persistence.InterstitialAdsWatchedTotal;
		Advertising.instance.AttemptInterstitial();
		// Without settle the check runs right after the call, before a 0.2 s wait.
		if (settle) s.Do("wait 0.2");
		return Persistence.InterstitialAdsWatchedTotal > shown;
	}

	[Fact]
	public void AttemptInterstitial_ShowsOnlyWhenPlayTimeCrossedIntoALaterGapAndAnAdIsAvailable()
	{
		using (var s = new Session())
		{
			// False pairs stay inside the span 0–59, 60–179, 180–299 or 420–539, and true pairs
			// cross 60, 180 or 300; a shown ad stores the current play time as the last one.
			Assert.False(Attempt(s, 0, 59));
			Assert.True(Attempt(s, 0, 60));
			Assert.Equal(60, Persistence.LastInterstitialPlayTime);
			Assert.False(Attempt(s, 60, 179));
			Assert.True(Attempt(s, 70, 200));
			Assert.False(Attempt(s, 180, 299));
			Assert.True(Attempt(s, 299, 300));
			Assert.False(Attempt(s, 430, 539));
			// Right after an unsettled showing, a crossing from 0 to 1000 shows nothing, since no
			// ad is available yet.
			Assert.True(Attempt(s, 200, 500, settle: false));
			Assert.False(Attempt(s, 0, 1000));
		}
	}

	[Fact]
	public void GachaPlant_ForcedItemsFirstUnlessInapplicableThenWeightedPoolWithoutTryAgainTwice()
	{
		using (var s = new Session(7))
		{
			GachaManager gacha = GachaManager.instance;
			GachaItem[] items = gacha.regularItems;
			GachaItem cash = items[0], testDrive = items[1], unlockCar = items[2], repairs = items[3], tryAgain = items[4];
			gacha.forcedFirstItems = new[] { unlockCar };
			gacha.Plant();
			Assert.Same(unlockCar, gacha.currentItem);

			// Once muscle is bought, a forced testDrive is passed over and the weighted draw gives
			// repairs.
			s.Do("click Car muscle", "wait 1", "tap Buy", "wait 1");
			foreach (GachaItem item in items) item.occurenceMultiplier = item == repairs ? 1 : 0;
			gacha.Plant();
			Assert.Same(repairs, gacha.currentItem);
			gacha.forcedFirstItems = new[] { testDrive };
			gacha.Plant();
			Assert.Same(repairs, gacha.currentItem);

			gacha.forcedFirstItems = new GachaItem[0];
			repairs.occurenceMultiplier = 0;
			tryAgain.occurenceMultiplier = 1;
			gacha.Plant();
			Assert.Same(tryAgain, gacha.currentItem);
			// Try again is not drawn twice in a row, so the second plant falls back to
			// defaultItem.
			gacha.Plant();
			Assert.Same(gacha.defaultItem, gacha.currentItem);

			cash.occurenceMultiplier = 3;
			repairs.occurenceMultiplier = 1;
			tryAgain.occurenceMultiplier = 0;
			int cashCount = 0;
			for (int i = 0; i < 400; i++)
			{
				gacha.Plant();
				Assert.True(gacha.currentItem == cash || gacha.currentItem == repairs);
				if (gacha.currentItem == cash) cashCount++;
			}
			// Weights of 3 to 1 over 400 plants expect about 300 cash results; 260 to 340 allows
			// for the random spread.
			Assert.InRange(cashCount, 260, 340);
		}
	}

	[Fact]
	public void RiggedWheel_StopsExactlyOnTheTargetOfEachSpinEvenAfterTryAgain()
	{
		using (var s = new Session())
		{
			GachaManager gacha = GachaManager.instance;
			// Forcing try again and then repairs means the first spin stops still in SpinTheWheel
			// and the second returns to car selection.
			gacha.forcedFirstItems = new[] { gacha.regularItems[4], gacha.regularItems[3] };
			s.Do("tap Watch ad to hurry", "wait 0.5", "tap Gacha", "click Prize wheel", "wait 2");
			Assert.False(gacha.wheel.finished);
			s.Do("wait 3");
			Assert.Equal(GameStates.SpinTheWheel, Session.State);
			// DeltaAngle compares angles modulo 360, so the reported euler value matches the
			// target whichever way it is wrapped.
			Assert.Equal(0f, Mathf.DeltaAngle(gacha.wheel.transform.localEulerAngles.z, -288f), 2);
			Assert.Contains("[CarSelection]", s.Do("click Prize wheel", "wait 5"));
			Assert.Equal(0f, Mathf.DeltaAngle(gacha.wheel.transform.localEulerAngles.z, -216f), 2);
			Assert.Equal(2, Persistence.GachaCount);
		}
	}
}
