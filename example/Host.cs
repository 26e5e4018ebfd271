// The host's part, as Unity plays it for the game: it starts the engine stand-in on the scene
// that SceneBuilder makes, turns the console commands into pointer, key and time input, and
// prints the status line after each command.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Most commands find a target by name among Engine.Objects, set pointer, key or mouse state, step
/// Engine a frame or some seconds, then release the input and run 0.1 seconds more so the game can
/// react before the next status line.
/// </summary>
public static class Host
{
	/// <summary>
	/// Start must run before Execute, Show or Status: it builds the scene through
	/// SceneBuilder.Build and runs it for one second.
	/// </summary>
	public static void Start()
	{
		Engine.Start(SceneBuilder.Build);
		Engine.Run(1);
	}

	/// <summary>
	/// The invariant culture makes "0.5" one half whatever the machine's locale.
	/// </summary>
	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>Runs one command line; false for quit.</summary>
	public static bool Execute(string line)
	{
		// Repeated spaces give no empty tokens. A blank line does nothing and keeps the caller's
		// loop going.
		string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0) return true;
		// rest keeps names with spaces whole, so "tap Pay cash to continue" looks up "Pay cash to
		// continue".
		string rest = string.Join(" ", a.Skip(1));
		switch (a[0])
		{
		case "quit":
			// This is the only case that returns false, which ends the caller's loop.
			Engine.Quit();
			return false;
		case "wait":
			Engine.Run(F(a[1]));
			break;
		case "tap":
			Pointer(rest, 0.1f, true);
			break;
		case "hold":
			// The last token is the hold time and everything between is the name. For example,
			// "hold Rewind 2" holds Rewind for 2 seconds and sends no click, whereas tap holds 0.1
			// seconds and clicks.
			Pointer(string.Join(" ", a.Skip(1).Take(a.Length - 2)), F(a[a.Length - 1]), false);
			break;
		case "click":
			Click(rest);
			break;
		case "key":
			Key(a[1], a.Length > 2 ? F(a[2]) : 0.1f);
			break;
		case "drag":
			Drag(new Vector3(F(a[1]), F(a[2])), new Vector3(F(a[3]), F(a[4])), a.Length > 5 ? F(a[5]) : 0.3f);
			break;
		case "gui":
			// GUI.clicked is set before the frame, so that frame's OnGUI code sees the label.
			GUI.clicked = rest;
			Engine.Frame();
			Engine.Run(0.1f);
			break;
		case "show":
			Console.WriteLine(Show());
			break;
		default:
			Console.WriteLine("commands: tap NAME | hold NAME SECONDS | click NAME | key KEY [SECONDS] | drag X1 Y1 X2 Y2 [SECONDS] | gui LABEL | wait SECONDS | show | quit");
			break;
		}
		return true;
	}

	/// <summary>Active and not on a panel slid off the screen.</summary>
	static bool OnScreen(GameObject g)
	{
		// The object itself and each ancestor are checked, so an active button inside a panel
		// whose SlidingTransform has isItIn false counts as off screen.
		if (!g.activeInHierarchy) return false;
		for (Transform t = g.transform; t != null; t = t.parent)
		{
			SlidingTransform panel = t.GetComponent<SlidingTransform>();
			if (panel != null && !panel.isItIn) return false;
		}
		return true;
	}

	static GameObject Find(string name, Func<GameObject, bool> fits)
	{
		// Names can repeat; for example, two hold buttons are named "Action". The first object in
		// Engine.Objects order that is on screen and passes fits wins.
		return Engine.Objects.FirstOrDefault(g => g.name == name && OnScreen(g) && fits(g));
	}

	/// <summary>A tap or a hold on a UI element: pointer over it, down, wait, up, click.</summary>
	static void Pointer(string name, float seconds, bool click)
	{
		// A hold button made by SceneBuilder carries only an EventTrigger, which implements the
		// pointer handler interfaces, so it is found here. It has no Selectable, so the
		// interactable check below never refuses it.
		GameObject target = Find(name, g => g.GetComponent<IPointerDownHandler>() != null || g.GetComponent<IPointerClickHandler>() != null);
		Selectable s = target == null ? null : target.GetComponent<Selectable>();
		if (target == null || (s != null && !s.interactable))
		{
			Console.WriteLine("no active button or toggle named " + name);
			return;
		}
		EventSystem events = EventSystem.current;
		// pointerOverObject is set before the button goes down, so the target stays hovered for
		// the whole press.
		var data = new PointerEventData(events) { position = Input.mousePosition, pointerPress = target };
		events.pointerOverObject = target;
		Input.SetMouseButton(0, true);
		// One frame with the button down runs before OnPointerDown, and one with it up runs before
		// OnPointerUp, so per-frame code sees the mouse change in step with the handlers.
		Engine.Frame();
		foreach (IPointerDownHandler h in target.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
		Engine.Run(seconds);
		Input.SetMouseButton(0, false);
		Engine.Frame();
		foreach (IPointerUpHandler h in target.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
		// Click handlers follow the up handlers, as in a real press; a hold skips them.
		if (click)
			foreach (IPointerClickHandler h in target.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
		Engine.Frame();
		events.pointerOverObject = null;
		Engine.Run(0.1f);
	}

	/// <summary>A click on a world object: its OnMouseDown, OnMouseUpAsButton and OnMouseOver.</summary>
	static void Click(string name)
	{
		// Unlike Find, this lookup checks only the parent chain against sliding panels, not the
		// object itself, and it requires no component.
		GameObject target = Engine.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy && (g.transform.parent == null || OnScreen(g.transform.parent.gameObject)));
		if (target == null)
		{
			Console.WriteLine("no active object named " + name);
			return;
		}
		// mouseTarget stays set through the 0.1-second press and the frame after release, then is
		// cleared.
		Engine.mouseTarget = target;
		Input.SetMouseButton(0, true);
		Engine.Run(0.1f);
		Input.SetMouseButton(0, false);
		Engine.Frame();
		Engine.mouseTarget = null;
		Engine.Run(0.1f);
	}

	static void Key(string name, float seconds)
	{
		// Case is ignored, so "key leftarrow" parses. An unknown name prints every KeyCode name
		// instead.
		if (!Enum.TryParse(name, true, out KeyCode key))
		{
			Console.WriteLine("keys: " + string.Join(", ", Enum.GetNames(typeof(KeyCode))));
			return;
		}
		Input.SetKey(key, true);
		Engine.Run(seconds);
		Input.SetKey(key, false);
		Engine.Run(0.1f);
	}

	/// <summary>A mouse drag off the UI from one screen point to another.</summary>
	static void Drag(Vector3 from, Vector3 to, float seconds)
	{
		Input.mousePosition = from;
		Input.SetMouseButton(0, true);
		Engine.Frame();
		// There is one step per frame. For example, 0.3 seconds at a frameTime of 1/60 gives 18
		// frames, and since i runs up to frames, the last position is exactly the end point. Max
		// keeps one step when seconds is zero.
		int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / Engine.frameTime));
		for (int i = 1; i <= frames; i++)
		{
			Input.mousePosition = Vector3.Lerp(from, to, (float)i / frames);
			Engine.Frame();
		}
		Input.SetMouseButton(0, false);
		Engine.Run(0.1f);
	}

	/// <summary>The active texts, buttons and toggles, and the OnGUI buttons.</summary>
	public static string Show()
	{
		// Each component of every on-screen object yields at most one line, in object then
		// component order. Disabled or empty texts and other components give null and are dropped.
		var lines = Engine.Objects.Where(OnScreen).SelectMany(g => g.GetComponents<Component>()).Select(c =>
			c is Text t && t.enabled && t.text != "" ? "text " + t.name + ": " + t.text.Replace("\n", " / ")
			: c is TextMesh m && m.text != "" ? "label " + m.name + ": " + m.text.Replace("\n", " / ")
			: c is Toggle o ? "toggle " + o.name + (o.isOn ? " [on]" : " [off]") + (o.interactable ? "" : " (disabled)")
			: c is Button b ? "button " + b.name + (b.interactable ? "" : " (disabled)")
			: null).Where(s => s != null);
		Pickups pickups = Game.instance ? Game.instance.pickupManager : null;
		// The lane number comes from the pickup's local x: 7 gives lane 1, 7.5 gives 0.5 × 2 + 1 =
		// lane 2, and 8 gives lane 3.
		if (pickups && pickups.gameObject.activeInHierarchy && pickups.currentPickup)
			lines = lines.Append("pickup " + pickups.currentPickup.name + " at the start line, lane " + (Mathf.RoundToInt((pickups.currentPickup.transform.localPosition.x - 7) * 2) + 1));
		return string.Join("\n", lines.Concat(GUI.drawn.Select(d => "gui " + d.Replace("\n", " / "))));
	}

	/// <summary>State, cash, track, car, lane, laps, time, cops and the current objective.</summary>
	public static string Status()
	{
		Game game = Game.instance;
		if (game == null) return "[no scene]";
		MissionFlowObjective objective = MissionFlowManager.instance ? MissionFlowManager.instance.currentObjective : null;
		WheelCar car = WheelCarSelector.instance ? WheelCarSelector.instance.selectedCar : null;
		// Lane scales lanePhaseTarget to the lane count and makes it one-based; with 3 lanes, 0.5
		// gives round(0.5 × 2) + 1 = 2. Cops counts ghosts that exist, run and have not crashed.
		// Objective progress is currentProgress plus totalProgress.
		return string.Format(CultureInfo.InvariantCulture,
			"[{0}] cash {1} | track {2} | car {3} | lane {4} | laps {5} | time {6:0.0}s | cops {7} | objective {8}",
			GameState.GetCurrentState(), Persistence.StashedCash,
			game.trackIndex >= 0 ? game.tracks[game.trackIndex].trackID : "-",
			car ? car.actualCar.characterID : "-",
			Mathf.RoundToInt(game.car.lanePhaseTarget * (game.laneCount - 1)) + 1,
			game.laps, game.gameTime, game.ghosts.Count(g => g && g.running && !g.crashed),
			objective ? objective.text + " " + (objective.currentProgress + objective.totalProgress) + "/" + objective.requirement : "-");
	}
}
