/*
 * Tests save data, purchases and missions through a Session, which starts the game on its own
 * temporary preferences file and quits it on dispose. Tests read and write Persistence directly,
 * restart the session to see what persists, and search the console output the session collects.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class SavesServicesAndExtrasRuleTests
{
	[Fact]
	public void Persistence_LevelIsStoredScrambledAndUnlocksCountByKey()
	{
		using (var s = new Session())
		{
			Persistence.LVL = 2;
			Assert.Equal(2, Persistence.LVL);
			// The raw "player level" preference differs from 2, so the level is stored in a
			// changed form and decoded on read.
			Assert.NotEqual(2, PlayerPrefs.GetInt("player level"));

			Assert.False(Persistence.IsThingUnlocked("snow"));
			Assert.True(Persistence.UnlockThing("snow", 0, true));
			Assert.True(Persistence.IsThingUnlocked("snow"));
		}
	}

	[Fact]
	public void Persistence_CarAndTrackIndexFallBackForUnknownOrMissingNames()
	{
		using (var s = new Session())
		{
			Persistence.CurrentCarID = "scrapped";
			Assert.Equal(0, Persistence.CurrentCarIndex);

			Persistence.CurrentCarID = "muscle";
			Assert.Equal(1, Persistence.CurrentCarIndex);
			Persistence.CurrentTrackIndex = 1;
			Assert.Equal(1, Persistence.CurrentTrackIndex);

			// With "track name" gone the index falls back to 0 until the car's own "track index"
			// property supplies 2.
			PlayerPrefs.DeleteKey("track name");
			Assert.Equal(0, Persistence.CurrentTrackIndex);
			Persistence.SetCarProperty("muscle", "track index", 2);
			Assert.Equal(2, Persistence.CurrentTrackIndex);
		}
	}

	[Fact]
	public void PurchaseHelper_StaysLockedUnpaidAndUnlocksOnceWhenGranted()
	{
		using (var s = new Session())
		{
			try
			{
				s.Restart();
				Assert.False(PurchaseHelper.instance.allUnlocked);
				Assert.False(Persistence.IsAllUnlocked);

				UnityPurchasing.GrantForTest(PurchaseHelper.instance.unlockAllProductID);
				s.Restart();
				Assert.True(PurchaseHelper.instance.allUnlocked);
				Assert.True(Persistence.IsAllUnlocked);
				Assert.Contains("UnityPurchasing: restoring unlockall", s.Output);
				Assert.Contains("Analytics.CustomEvent: unlockAll", s.Output);

				// Only the output from this third start is checked: the restore runs again but the
				// analytics event is not sent twice.
				int mark = s.Output.Length;
				s.Restart();
				string again = s.Output.Substring(mark);
				Assert.Contains("UnityPurchasing: restoring unlockall", again);
				Assert.DoesNotContain("Analytics.CustomEvent: unlockAll", again);
				Assert.True(PurchaseHelper.instance.allUnlocked);
			}
			finally
			{
				// Revoking in finally keeps a failed assertion from leaving the grant in place for
				// later tests.
				UnityPurchasing.RevokeAllForTest();
			}
		}
	}

	[Fact]
	public void Mission_ItemConditionIsMetOnlyByConsumingThatPickup()
	{
		using (var s = new Session(2))
		{
			Mission mission = Engine.Objects.First(g => g.name == "Cop hunt").GetComponent<Mission>();
			// Lap and kill conditions are zeroed so that only the first pickup can complete the
			// mission.
			mission.lapCondition = 0;
			mission.killCondition = 0;
			mission.itemCondition = new[] { Session.Game.pickupManager.pickups[0] };
			mission.itemsObtained = new bool[1];
			mission.Begin();
			s.Do("wait 0.2", "key LeftArrow", "wait 0.5");
			Assert.False(mission.completed);
			Assert.Equal("Money pickup", s.CatchPickup());
			s.Do("wait 0.1");
			Assert.True(mission.completed);
		}
	}
}
