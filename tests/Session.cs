// A game session for the tests: the example's scene started as the host starts it, with
// PlayerPrefs in a temp file of its own, UnityEngine.Random seeded, and the console commands.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Session : IDisposable
{
	readonly string prefs = Path.Combine(Path.GetTempPath(), "race-test-" + Guid.NewGuid() + ".json");
	public string Output = "";

	public Session(int seed = 1)
	{
		Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", prefs);
		UnityEngine.Random.InitState(seed);
		Capture(Host.Start);
	}

	/// <summary>Runs console commands; returns what they printed, the last status line at the end.</summary>
	public string Do(params string[] commands)
	{
		return Capture(() => { foreach (string c in commands) Host.Execute(c); Console.WriteLine(Host.Status()); });
	}

	string Capture(Action action)
	{
		TextWriter console = Console.Out;
		var writer = new StringWriter();
		Console.SetOut(writer);
		try { action(); }
		finally { Console.SetOut(console); }
		Output += writer.ToString();
		return writer.ToString();
	}

	/// <summary>Quits and starts again on the same saved preferences.</summary>
	public void Restart()
	{
		Capture(() => { Host.Execute("quit"); Host.Start(); });
	}

	public static GameStates State { get { return GameState.GetCurrentState(); } }
	public static Game Game { get { return global::Game.instance; } }

	/// <summary>Drives with GO and a step to the left lane, past the cop that rises at the start.</summary>
	public void Race()
	{
		Do("tap GO", "key LeftArrow");
	}

	/// <summary>Waits for the next pickup, steers into its lane and drives through it.</summary>
	public string CatchPickup()
	{
		Pickups pickups = Game.pickupManager;
		for (int i = 0; i < 100 && !pickups.IsPickupAvailable(); i++) Do("wait 0.1");
		Assert.Equal(GameStates.Play, State);
		Pickup pickup = pickups.currentPickup;
		int lane = (int)Math.Round((pickup.transform.localPosition.x - 7) * 2) + 1;
		Do("wait 0.3");
		for (int i = 0; i < 5 && Lane() < lane; i++) Do("key RightArrow");
		for (int i = 0; i < 5 && Lane() > lane; i++) Do("key LeftArrow");
		for (int i = 0; i < 100 && pickups.IsPickupAvailable(); i++) Do("wait 0.1");
		return pickup.name;
	}

	public int Lane()
	{
		return Mathf.RoundToInt(Game.car.lanePhaseTarget * (Game.laneCount - 1)) + 1;
	}

	public void Dispose()
	{
		Capture(() => Host.Execute("quit"));
		File.Delete(prefs);
	}
}
