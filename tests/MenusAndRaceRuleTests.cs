/*
 * Drives single game rules directly on the live Game, Car, Item, WheelCarSelector and Persistence
 * objects of a Session. Each check then confirms the effect, either on fields or in the status
 * text. Races are started through Session.Race and advanced with wait commands so that lanes, laps
 * and ghost positions come from real play.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenusAndRaceRuleTests
{
	[Fact]
	public void Game_SwitchLane_ClampsToTheTrackAndIsSilentAtTheEdges()
	{
		using (var s = new Session())
		{
			s.Race();
			s.Do("wait 1.5");
			Game game = Session.Game;
			float screech = game.sound.screechAccumulator;
			// A request of -3 is clamped to target 0, and the screech still rises by 0.5, capped
			// at 1.
			game.SwitchLane(-3f);
			Assert.Equal(0f, game.car.lanePhaseTarget);
			Assert.Equal(Mathf.Clamp01(screech + 0.5f), game.sound.screechAccumulator);
			s.Do("wait 1");
			screech = game.sound.screechAccumulator;
			// Moving left while already at the edge leaves both target and screech untouched.
			game.SwitchLane(false);
			Assert.Equal(0f, game.car.lanePhaseTarget);
			Assert.Equal(screech, game.sound.screechAccumulator);
			game.SwitchLane(3f);
			Assert.Equal(1f, game.car.lanePhaseTarget);
			// Target 1 shows as lane 5 once the car has moved over; a right key there adds no
			// screech, so it stays at the 0 it has decayed to.
			Assert.Contains("lane 5", s.Do("wait 0.5"));
			s.Do("wait 1");
			Assert.Contains("lane 5", s.Do("key RightArrow"));
			Assert.Equal(0f, game.sound.screechAccumulator);
		}
	}

	[Fact]
	public void Game_QuantizeLanePhase_SnapsTheTargetToTheNearestLane()
	{
		using (var s = new Session())
		{
			s.Race();
			Game game = Session.Game;
			// 0.6 snaps down to 0.5 and 0.9 snaps up to 1; the unsnapped 0.6 is kept in
			// previousLanePhaseTarget.
			game.car.lanePhaseTarget = 0.6f;
			game.QuantizeLanePhase();
			Assert.Equal(0.5f, game.car.lanePhaseTarget);
			Assert.Equal(0.6f, game.car.previousLanePhaseTarget);
			game.car.lanePhaseTarget = 0.9f;
			game.QuantizeLanePhase();
			Assert.Equal(1f, game.car.lanePhaseTarget);
		}
	}

	[Fact]
	public void Game_LaneToSpeedMultiplier_InnerLaneIsFastest()
	{
		// The three asserted points lie on one line, running from 1.7 at phase 0 through 1.35 at
		// 0.5 down to 1 at phase 1.
		Assert.Equal(1.7f, Game.CalculateLaneToSpeedMultiplier(0f), 4);
		Assert.Equal(1.35f, Game.CalculateLaneToSpeedMultiplier(0.5f), 4);
		Assert.Equal(1f, Game.CalculateLaneToSpeedMultiplier(1f), 4);
	}

	[Fact]
	public void Game_UpdateSpeed_AddsSpeedAddOnEveryLapOnly()
	{
		using (var s = new Session())
		{
			s.Race();
			Car car = Session.Game.car;
			s.Do("wait 1");
			// During the first second no lap has ended, so speed is still speedInit; after n laps
			// it is speedInit + n × speedAdd.
			Assert.Equal(car.speedInit, car.speed);
			s.Do("wait 6");
			int laps = Session.Game.laps;
			Assert.True(laps >= 2);
			Assert.Equal(car.speedInit + laps * car.speedAdd, car.speed, 4);
		}
	}

	[Fact]
	public void Item_Consume_ExplodesCopsWithinSplashRadiusOnly()
	{
		using (var s = new Session())
		{
			s.Race();
			s.Do("wait 9");
			Game game = Session.Game;
			Ghost near = game.ghosts[0];
			// Distance above the splash radius counts as far and distance at or below it counts as
			// inside, so a ghost exactly on the radius is expected to explode.
			Ghost[] far = game.ghosts.Where(g => Vector3.Distance(g.transform.position, near.transform.position) > game.rocketSplashRadius).ToArray();
			Ghost[] inside = game.ghosts.Where(g => Vector3.Distance(g.transform.position, near.transform.position) <= game.rocketSplashRadius).ToArray();
			Assert.NotEmpty(far);
			Item grenade = game.pickupManager.pickups.First(p => p.specialItemToThrow).specialItemToThrow;
			Pickups.DropItem(grenade, near.transform);
			Item dropped = game.items.Last().GetComponent<Item>();
			// A dropped item is placed at ground height y = 0.
			Assert.Equal(0f, dropped.transform.position.y);
			int cash = Persistence.StashedCash;
			dropped.Consume(false);
			Assert.All(inside, g => Assert.DoesNotContain(g, game.ghosts));
			Assert.All(far, g => Assert.Contains(g, game.ghosts));
			// Each cop caught in the blast pays 50; with three inside, cash rises by 150, and the
			// item list is emptied.
			Assert.Equal(cash + 50 * inside.Length, Persistence.StashedCash);
			Assert.Empty(game.items);
		}
	}

	[Fact]
	public void WheelCarSelector_SelectBestCar_CurrentThenNearestUnlockedThenCheapestToBuy()
	{
		using (var s = new Session())
		{
			WheelCarSelector selector = WheelCarSelector.instance;
			WheelCar[] cars = selector.wheelCars;
			s.Do("click Car muscle", "wait 1");
			// With muscle selected but not owned, the first choice falls back to starter.
			selector.SelectBestCar(true);
			Assert.Contains("car starter", s.Do("wait 0.1"));

			s.Do("click Car muscle", "wait 1");
			// With the first car locked and the third and fourth unlocked, rental wins; with every
			// car locked, muscle is chosen as the cheapest to buy.
			cars[0].unlocked = false;
			cars[2].unlocked = true;
			cars[3].unlocked = true;
			selector.SelectBestCar(true);
			Assert.Contains("car rental", s.Do("wait 0.1"));

			foreach (WheelCar car in cars) car.unlocked = false;
			selector.SelectBestCar(true);
			Assert.Contains("car muscle", s.Do("wait 0.1"));
		}
	}

	[Fact]
	public void BuyAndRent_RefusedWhenUnaffordableOrXPTooLow()
	{
		using (var s = new Session())
		{
			Persistence.StashedCash = 400;
			// Restart reloads the lowered cash of 400, which is below muscle's price of 500.
			s.Restart();
			WheelCarSelector.instance.wheelCars[2].actualCar.minXP = 2;
			string muscle = s.Do("click Car muscle", "wait 1", "show");
			Assert.Contains("button Buy (disabled)", muscle);
			// A disabled button cannot be tapped, and the session reports that no active control
			// has that name.
			Assert.Contains("no active button or toggle named Buy", s.Do("tap Buy"));
			string rental = s.Do("click Car rental", "wait 1", "show");
			Assert.Contains("text XP needed: XP / 2", rental);
			Assert.Contains("button Rent (disabled)", rental);
			// Raising rental's minimum XP to 2 above the current 1 disables Rent, so the tap
			// leaves cash at 400.
			Assert.Contains("cash 400", s.Do("tap Rent"));
			Assert.Contains("button GO (disabled)", s.Do("show"));
		}
	}
}
