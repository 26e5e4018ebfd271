/*
 * Plays scripted sessions through the menus, car wheel, shop and race, and checks what each
 * session prints back. Each test opens a disposable Session and feeds it commands such as tap,
 * click, drag, key, hold and wait through Do. It then asserts on the returned text, on its last
 * line via Status, or on live objects reached through Session.Game and Persistence. Lane pulls the
 * lane digit out of a status line so steering checks can compare lanes as numbers.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class MenusAndRaceJobTests
{
	/// <summary>
	/// TrimEnd drops the trailing newline first, so for "a\n[Play] cash 3000\n" the last element is
	/// "[Play] cash 3000" and not an empty string.
	/// </summary>
	static string Status(string output) { string[] lines = output.TrimEnd().Split('\n'); return lines[lines.Length - 1]; }

	/// <summary>
	/// Takes the single digit after "lane ", so "lane 3 | laps 0" gives 3.
	/// </summary>
	static int Lane(string status) { return int.Parse(Regex.Match(status, @"lane (\d)").Groups[1].Value); }

	[Fact]
	public void MainMenuAndTracks_BrowseLockedTrackAndPlayFourWays()
	{
		using (var s = new Session())
		{
			Assert.StartsWith("[MainMenu]", Status(s.Do("tap Menu")));
			Assert.Contains("track city", s.Do("tap Next track"));
			// City, one track to the right of the starting track, is still locked, so Unlock is
			// offered and Play is disabled.
			string locked = s.Do("show");
			Assert.Contains("button Unlock track", locked);
			Assert.Contains("button Play (disabled)", locked);
			// On the main menu, clicking Title or TV and holding Action all leave the menu open
			// with cash and track unchanged.
			Assert.StartsWith("[MainMenu]", Status(s.Do("click Title")));
			Assert.StartsWith("[MainMenu] cash 3000 | track desert", Status(s.Do("click TV")));
			Assert.StartsWith("[MainMenu] cash 3000 | track desert", Status(s.Do("tap Next track", "hold Action 0.1")));
			Assert.Contains("track desert", s.Do("tap Next track", "tap Prev track"));
			Assert.DoesNotContain("Unlock track", s.Do("show"));
			// A leftward drag moves to the next track and a rightward drag moves back, matching
			// the Next and Prev arrows.
			Assert.Contains("track city", s.Do("drag 800 400 300 400"));
			Assert.Contains("track desert", s.Do("drag 300 400 800 400"));
			Assert.Contains("track city", s.Do("click Next arrow"));
			Assert.Contains("track desert", s.Do("click Prev arrow"));
			// After Play, the same Title, TV and Action inputs following a Menu tap all end back
			// in car selection.
			Assert.StartsWith("[CarSelection]", Status(s.Do("tap Play")));
			Assert.StartsWith("[CarSelection]", Status(s.Do("tap Menu", "click Title")));
			Assert.StartsWith("[CarSelection]", Status(s.Do("tap Menu", "click TV")));
			Assert.StartsWith("[CarSelection] cash 3000 | track desert", Status(s.Do("tap Menu", "hold Action 0.1")));
		}
	}

	[Fact]
	public void CarWheel_SwipeAndTapSelectCarsAndLabelsFollow()
	{
		using (var s = new Session())
		{
			// An upward vertical drag on the wheel, followed by a wait for it to settle, lands on
			// muscle, which is not owned yet, so GO stays disabled.
			string muscle = s.Do("drag 500 500 500 300", "wait 2", "show");
			Assert.Contains("car muscle", muscle);
			Assert.Contains("text Car description: Fast and loud", muscle);
			Assert.Contains("text Buy price: $500", muscle);
			Assert.Contains("button GO (disabled)", muscle);
			string rental = s.Do("click Car rental", "wait 1", "show");
			Assert.Contains("car rental", rental);
			Assert.Contains("text Car description: Yours for one run", rental);
			Assert.Contains("text Rent price: $200", rental);
			Assert.DoesNotContain("button Buy", rental);
			string starter = s.Do("drag 500 300 500 500", "wait 2", "click Car starter", "wait 1", "show");
			Assert.Contains("car starter", starter);
			Assert.Contains("text Car description: Your first ride", starter);
			// The newline pins the end of the GO line, so "button GO (disabled)" would not match.
			Assert.Contains("button GO\n", starter);
		}
	}

	[Fact]
	public void BuyAndRent_SpendCashAndXPFollows()
	{
		using (var s = new Session())
		{
			// A fresh save starts at XP 1, and buying muscle for 500 takes cash from 3000 to 2500
			// and raises XP to 2.
			Assert.Contains("text XP: XP 1", s.Do("show"));
			string bought = s.Do("click Car muscle", "wait 1", "tap Buy", "wait 1", "show");
			Assert.Contains("cash 2500", bought);
			Assert.Contains("text XP: XP 2", bought);
			Assert.Contains("button GO\n", bought);
			Assert.DoesNotContain("button Buy", bought);
			Assert.Equal(1, UnityEngine.PlayerPrefs.GetInt("unlocked muscle"));
			// Renting costs 200 (2500 to 2300) and also enables GO, so the run then starts with
			// the rented car.
			string rented = s.Do("click Car rental", "wait 1", "tap Rent", "wait 1", "show");
			Assert.Contains("cash 2300", rented);
			Assert.Contains("button GO\n", rented);
			Assert.StartsWith("[Play] cash 2300 | track desert | car rental", Status(s.Do("tap GO")));
		}
	}

	[Fact]
	public void Race_RunUpStartLineLapsSpeedAndHud()
	{
		using (var s = new Session())
		{
			s.Race();
			float speed = Session.Game.car.speed;
			Assert.Contains("laps 0 | time 0.0s", s.Do());
			// The first 1.5 s include the run-up to the start line; by then one lap has been
			// counted and speed has risen above its starting value.
			string first = s.Do("wait 1.5");
			Assert.Contains("laps 1", first);
			float afterFirst = Session.Game.car.speed;
			Assert.True(afterFirst > speed);
			string hud = s.Do("wait 3.5", "show");
			Assert.Contains("laps 2", hud);
			Assert.True(Session.Game.car.speed > afterFirst);
			Assert.Contains("label lapsLabel: 02", hud);
			// The time label must begin "00:0" but not read "00:00", so the clock has moved off
			// its zero reading; the lap label is padded to two digits while the cops label is not.
			Assert.Contains("label timeLabel: 00:0", hud);
			Assert.DoesNotContain("label timeLabel: 00:00", hud);
			Assert.Contains("label copsLabel: 0", hud);
			Assert.DoesNotContain("label copsLabel: 00", hud);
		}
	}

	[Fact]
	public void Steering_KeysSwipesAndHalfScreenButtonsSaved()
	{
		using (var s = new Session())
		{
			s.Race();
			s.Do("wait 1.5");
			// The left arrow lands in lane 1 and adds more than half a unit of screech.
			Assert.Equal(1, Lane(s.Do("key LeftArrow")));
			Assert.True(Session.Game.sound.screechAccumulator > 0.5f);
			// A 40-pixel horizontal drag already counts as a swipe of one lane.
			Assert.Equal(2, Lane(s.Do("drag 400 400 440 400")));
			Assert.Equal(3, Lane(s.Do("key RightArrow")));
			Assert.Equal(2, Lane(s.Do("drag 600 400 560 400")));
			Assert.StartsWith("[Play]", Status(s.Do("tap Settings", "tap Controls", "tap Controls", "tap Settings")));
			Assert.Equal(3, Lane(s.Do("tap Right half")));
			Assert.Equal(2, Lane(s.Do("tap Left half")));
			// After Restart and a new race, a half-screen tap still steers, so the controls choice
			// survives restarting.
			s.Restart();
			s.Race();
			Assert.Equal(1, Lane(s.Do("tap Left half")));
		}
	}

	[Fact]
	public void CarAction_HoldDrainsMeterAndActionTypesToggle()
	{
		using (var s = new Session())
		{
			// At the starting level Jump is locked, while TimeToughen can be chosen and is stored
			// as Persistence.ActionType.
			Assert.Contains("toggle Jump [off] (disabled)", s.Do("show"));
			Assert.Contains("toggle TimeToughen [on]", s.Do("tap TimeToughen", "show"));
			Assert.Equal(CarActionType.TimeToughen, Persistence.ActionType);
			// Unlocking city for cash raises the level, which enables Jump, leaves Rewind locked
			// and reports Hover as the selected action.
			string levelUp = s.Do("gui +$1000", "tap Menu", "tap Next track", "tap Unlock track", "tap Play", "show");
			Assert.Contains("toggle Jump [off]\n", levelUp);
			Assert.Contains("toggle Hover [on]\n", levelUp);
			Assert.Contains("toggle Rewind [off] (disabled)", levelUp);
			Assert.Equal(CarActionType.Hover, Persistence.ActionType);
			s.Do("tap Turbo", "gui +$1000", "click Car muscle", "wait 1", "tap Buy");
			s.Race();
			s.Do("wait 1.5");
			Assert.Equal(1f, Session.Game.actionPhase);
			float time = Session.Game.gameTime;
			// A 2 s hold drains the meter below half while game time moves less than 1 s, so the
			// action slows game time.
			s.Do("hold Action 2");
			Assert.True(Session.Game.actionPhase < 0.5f);
			Assert.True(Session.Game.gameTime - time < 1f);
			// Once released, the meter refills to 1 within 1.5 s and Time.timeScale is back to 1;
			// the up arrow then triggers the same drain.
			s.Do("wait 1.5");
			Assert.Equal(1f, Session.Game.actionPhase);
			Assert.Equal(1f, UnityEngine.Time.timeScale);
			s.Do("key UpArrow 2");
			Assert.True(Session.Game.actionPhase < 0.5f);
		}
	}

	[Fact]
	public void Cops_CrashRestartsBeforeFirstLapEndsGameAfterAndCopsPileUp()
	{
		using (var s = new Session())
		{
			// Two seconds after GO the timer still reads zero in lane 3; moving to lane 2
			// completes the first lap within 1.3 s.
			Assert.Contains("lane 3 | laps 0 | time 0.0s", s.Do("tap GO", "wait 2"));
			Assert.Contains("lane 2 | laps 1", s.Do("key LeftArrow", "wait 1.3"));
			// Going back to lane 3 after the first lap ends the run in GameOver, and the lap count
			// is kept.
			string over = Status(s.Do("key RightArrow", "wait 4"));
			Assert.StartsWith("[GameOver]", over);
			Assert.Contains("laps 1", over);
			Assert.Contains("cops 0", s.Do("wait 3"));
			Assert.All(Session.Game.ghosts, g => Assert.True(g.crashed));
		}
	}

	[Fact]
	public void Pickups_MoneyRaisesCash()
	{
		using (var s = new Session(4))
		{
			s.Race();
			// cash is refreshed after each non-money catch, so it holds the stash just before the
			// money pickup, for example 3000 before and 3050 after.
			int cash = Persistence.StashedCash;
			while (s.CatchPickup() != "Money pickup") cash = Persistence.StashedCash;
			Assert.Equal(cash + 50, Persistence.StashedCash);
			Assert.Contains("cash " + (cash + 50), s.Do());
		}
	}

	[Fact]
	public void Pickups_TicketsOpenTheExit()
	{
		using (var s = new Session())
		{
			// forcedPickup decides what the next CatchPickup yields, so the two tickets can be
			// taken in a set order; only the second one activates the exit.
			Pickups pickups = Session.Game.pickupManager;
			s.Race();
			pickups.forcedPickup = pickups.pickups.First(p => p.name == "Ticket pickup 0");
			Assert.Equal("Ticket pickup 0", s.CatchPickup());
			Assert.False(pickups.exit.activeSelf);
			pickups.forcedPickup = pickups.pickups.First(p => p.name == "Ticket pickup 1");
			Assert.Equal("Ticket pickup 1", s.CatchPickup());
			Assert.True(pickups.exit.activeSelf);
		}
	}
}
