/*
 * Checks saves, outside services and extras: persistence and reset, analytics and store messages,
 * notifications, the debug panel, carousels, missions and scene effects. Each test drives a
 * Session and checks printed service lines or the state of named scene objects found through
 * Active. Screen size is changed and restored within a single test.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SavesServicesAndExtrasJobTests
{
	/// <summary>
	/// First throws if no active object has that name, so a missing or hidden object fails the test
	/// at lookup.
	/// </summary>
	static GameObject Active(string name)
	{
		return Engine.Objects.First(g => g.name == name && g.activeInHierarchy);
	}

	[Fact]
	public void Persistence_SavesSurviveRestartAndResetAllKeepsOnlySettings()
	{
		using (var s = new Session())
		{
			s.Do("click Car muscle", "wait 1", "tap Buy", "wait 1", "gui LVL++", "tap Settings", "tap Sound", "tap Controls", "tap Flip");
			s.Restart();
			string saved = s.Do("tap Settings", "show");
			Assert.Contains("cash 2500", saved);
			Assert.Equal(1, Persistence.LVL);
			Assert.Contains("toggle Sound [off]", saved);
			Assert.Contains("toggle Flip [on]", saved);
			Assert.Contains("Controls label: Button", saved);
			Assert.True(Persistence.IsThingUnlocked("muscle"));

			// Reset all restores cash to 3000, level 0 and locked cars, and resets Flip, while
			// Sound stays off and Controls stays on Button.
			string reset = s.Do("tap Reset all", "wait 1", "tap Settings", "show");
			Assert.Contains("RESET ALL", reset);
			Assert.Contains("[CarSelection] cash 3000", reset);
			Assert.Equal(0, Persistence.LVL);
			Assert.Contains("toggle Sound [off]", reset);
			Assert.Contains("toggle Flip [off]", reset);
			Assert.Contains("Controls label: Button", reset);
			Assert.False(Persistence.IsThingUnlocked("muscle"));
			// SessionCount reads 1 after the restart followed by Reset all.
			Assert.Equal(1, Persistence.SessionCount);
		}
	}

	[Fact]
	public void Analytics_FlurryAndLegacyEventsArePrinted()
	{
		using (var s = new Session())
		{
			Assert.Contains("Flurry startSession", s.Output);
			Assert.Contains("Flurry logEvent: Session_Start", s.Output);
			Assert.Contains("Analytics.CustomEvent: sessionStart", s.Output);
			string bought = s.Do("click Car muscle", "wait 1", "tap Buy", "wait 1");
			Assert.Contains("Flurry logEvent: Spend", bought);
			Assert.Contains("Analytics.CustomEvent: unlockCar {name=muscle", bought);
			Assert.Contains("Flurry logEvent: Play", s.Do("tap GO"));
		}
	}

	[Fact]
	public void InAppPurchase_UnpaidStoreKeepsCarsLockedSavedUnlockAllFreesThem()
	{
		using (var s = new Session())
		{
			Assert.Contains("UnityPurchasing: initialized with unlockall", s.Output);
			Assert.DoesNotContain("restoring", s.Output);
			Assert.Contains("button GO (disabled)", s.Do("click Car finisher", "wait 1", "show"));

			// Once unlockall is saved and the session restarted, PurchaseHelper reports all
			// unlocked and every car's GO is enabled.
			PlayerPrefs.SetInt("unlockall", 1);
			PlayerPrefs.Save();
			s.Restart();
			Assert.True(PurchaseHelper.instance.allUnlocked);
			foreach (string car in SceneBuilder.carIDs)
				Assert.DoesNotContain("button GO (disabled)", s.Do("click Car " + car, "wait 1", "show"));
		}
	}

	[Fact]
	public void LocalNotifications_ScheduledOnSecondGachaClaim()
	{
		using (var s = new Session(2))
		{
			string first = s.Do("tap Watch ad to hurry", "wait 1", "tap Gacha", "wait 1", "click Prize wheel", "wait 6");
			Assert.Contains("Flurry logEvent: Spin", first);
			Assert.DoesNotContain("ScheduleLocalNotification", first);
			// The first gacha claim schedules nothing; the second schedules a daily reminder and a
			// wheel-ready notice.
			string second = s.Do("tap Watch ad to hurry", "wait 1", "tap Gacha", "wait 1", "click Prize wheel", "wait 6");
			Assert.Contains("NotificationServices.ScheduleLocalNotification: \"Your cars miss you. Come back for a race!\"", second);
			Assert.Contains("every Day", second);
			Assert.Contains("NotificationServices.ScheduleLocalNotification: \"The prize wheel is ready to spin!\"", second);
		}
	}

	[Fact]
	public void DebugPanel_ButtonsChangeLevelCashObjectiveCarsAndClearAll()
	{
		using (var s = new Session())
		{
			s.Do("gui LVL++", "gui LVL++");
			Assert.Equal(2, Persistence.LVL);
			s.Do("gui LVL--");
			Assert.Equal(1, Persistence.LVL);
			// +$1000 shows as 4000, and one solve advances to the Earn $200 objective.
			Assert.Contains("cash 4000", s.Do("gui +$1000", "wait 2"));
			Assert.Contains("objective Earn $200", s.Do("gui +SOLVE", "wait 1"));
			s.Do("gui ALL CARS");
			Assert.All(SceneBuilder.carIDs, id => Assert.True(Persistence.IsThingUnlocked(id)));
			// CLEAR ALL restores cash 3000, level 0 and locked cars, and turns sound and music
			// off.
			string cleared = s.Do("gui CLEAR ALL");
			Assert.Contains("cash 3000", cleared);
			Assert.Equal(0, Persistence.LVL);
			Assert.False(Persistence.IsThingUnlocked("muscle"));
			Assert.False(Persistence.IsSoundOn);
			Assert.False(Persistence.IsMusicOn);
		}
	}

	[Fact]
	public void Carousels_BrowseByButtonsSwipeAndTapWithLockAndPrice()
	{
		using (var s = new Session())
		{
			CharacterCarousel cars = Session.Game.carCrousel, tracks = Session.Game.trackCarousel;
			Assert.Equal("0 $", cars.currentCharacterPrice.text);
			Assert.False(cars.lockedIndicator.activeSelf);
			Assert.DoesNotContain("Car carousel previous", s.Do("show"));

			s.Do("tap Car carousel next");
			Assert.Equal("500 $", cars.currentCharacterPrice.text);
			Assert.True(cars.lockedIndicator.activeSelf);
			Assert.Contains("button Car carousel previous", s.Do("show"));

			// A horizontal drag at height 30 moves the car carousel, and one at height 110 moves
			// the track carousel; each drag leaves the other carousel unchanged.
			s.Do("drag 600 30 510 30");
			Assert.Equal("rental", cars.currentCharacter.characterID);
			Assert.Equal("1000 $", cars.currentCharacterPrice.text);
			Assert.Equal("desert", tracks.currentCharacter.characterID);

			s.Do("click Car carousel starter");
			Assert.Equal("0 $", cars.currentCharacterPrice.text);
			Assert.False(cars.lockedIndicator.activeSelf);

			s.Do("drag 600 110 510 110");
			Assert.Equal("city", tracks.currentCharacter.characterID);
			Assert.Equal("500 $", tracks.currentCharacterPrice.text);
			Assert.True(tracks.lockedIndicator.activeSelf);
			Assert.Equal("starter", cars.currentCharacter.characterID);
		}
	}

	[Fact]
	public void Missions_CopHuntDrawsItsPickupsAndFinishesOnLapsAndKills()
	{
		using (var s = new Session(2))
		{
			Mission mission = Engine.Objects.First(g => g.name == "Cop hunt").GetComponent<Mission>();
			Pickups pickups = Session.Game.pickupManager;
			mission.Begin();
			// Once the mission has begun, a left move leads to a Money pickup worth 50 (3000 to
			// 3050); money keeps coming until the grenade, by which time at least two arena laps
			// have passed.
			s.Do("wait 0.2", "key LeftArrow");
			Assert.Equal("Money pickup", s.CatchPickup());
			Assert.Contains("cash 3050", s.Do());
			string caught;
			while ((caught = s.CatchPickup()) == "Money pickup") { }
			Assert.Equal("Grenade pickup", caught);
			Assert.True(Session.Game.arenaLaps >= 2);
			Assert.False(mission.completed);
			// Tapping Car sets off the grenade, and the mission completes only once both the kill
			// and the lap conditions are met.
			s.Do("tap Car");
			for (int i = 0; i < 100 && !mission.completed; i++) s.Do("wait 0.1");
			Assert.True(Session.Game.ghostsBusted >= mission.killCondition);
			Assert.True(Session.Game.arenaLaps >= mission.lapCondition);
			Assert.True(mission.completed);
		}
	}

	[Fact]
	public void SceneEffects_MenuSawSpritesGoButtonGyroTickerBlitzAndMute()
	{
		using (var s = new Session())
		{
			Game game = Session.Game;
			Transform saw = Active("Saw").transform;
			SpriteRenderer slot = Active("Bribe wheel 0").GetComponent<CycleSpriteColor>().sprite;
			Button go = Active("GO").GetComponent<Button>();
			Quaternion sawBefore = saw.localRotation;
			Color slotBefore = slot.color, goBefore = go.colors.normalColor;
			// Over 0.3 s the menu saw turns, the bribe slot colour cycles and the GO button colour
			// changes, while the camera stays pitched at 90 degrees.
			s.Do("wait 0.3");
			Assert.NotEqual(sawBefore, saw.localRotation);
			Assert.NotEqual(slotBefore, slot.color);
			Assert.NotEqual(goBefore, go.colors.normalColor);
			Assert.Equal(90f, game.cam.transform.localEulerAngles.x, 2);

			Text ticker = Active("Money ticker").GetComponent<Text>();
			// The money ticker shows the +1000 gain and hides again within 1.5 s.
			s.Do("gui +$1000");
			Assert.True(ticker.enabled);
			Assert.Equal("+1000", ticker.text);
			s.Do("wait 1.5");
			Assert.False(ticker.enabled);

			Light blitz = game.blitz.GetComponent<Light>();
			// Buying fires the blitz light, which fades to 0 within a second.
			s.Do("click Car muscle", "wait 1", "tap Buy");
			Assert.True(blitz.intensity > 0);
			s.Do("wait 1");
			Assert.Equal(0f, blitz.intensity);

			Assert.False(game.crashSound.mute);
			// Turning sound off mutes the crash sound.
			s.Do("tap Settings", "tap Sound", "wait 0.1");
			Assert.True(game.crashSound.mute);
		}
	}

	[Fact]
	public void SceneEffects_RaceLightsFollowerPaintMusicAndZoom()
	{
		using (var s = new Session(1))
		{
			Game game = Session.Game;
			LightFlicker flicker = Active("Flickering light").GetComponent<LightFlicker>();
			PaintJob paint = Engine.Objects.First(g => g.name == "Car model muscle").GetComponent<PaintJob>();
			s.Do("click Car muscle", "wait 1", "tap Buy", "wait 1");
			s.Race();
			s.Do("wait 4");
			Assert.NotEqual(Color.white, flicker.GetComponent<Light>().color);
			Assert.Equal("Flames", paint.paintTarget.sharedMaterials[0].name);
			Transform lights = Active("Police lights").transform;
			float flip = lights.localScale.x;
			s.Do("wait 0.3");
			// The police lights mirror by flipping the sign of their x scale within 0.3 s, and the
			// shadow sits at the car's position.
			Assert.Equal(-flip, lights.localScale.x);
			Assert.Equal(game.car.transform.position, Active("Car shadow").transform.position);
			Assert.Equal(1f, game.music.pitch);
			AudioHighPassFilter highpass = game.music.GetComponent<AudioHighPassFilter>();
			Assert.True(highpass.cutoffFrequency < 3000);

			s.Do("tap Pause", "wait 0.2");
			// While racing the music high-pass cutoff is under 3000, and pausing raises it to
			// 3000.
			Assert.Equal(3000f, highpass.cutoffFrequency);
			float height = game.cam.transform.localPosition.y;
			// Going from 1024×768 (aspect 1.333) to 1920×1080 (aspect 1.778) scales camera height
			// by 1.333 / 1.778 = 0.75.
			Screen.width = 1920;
			Screen.height = 1080;
			try
			{
				s.Do("wait 0.1");
				Assert.Equal(height * 0.75f, game.cam.transform.localPosition.y, 2);
			}
			finally
			{
				// Screen size is static, so finally puts back 1024×768 even if the assertion
				// fails.
				Screen.width = 1024;
				Screen.height = 768;
			}
		}
	}
}
