/*
 * Draws an on-screen debug panel with immediate-mode buttons. They change the saved level, wipe
 * all PlayerPrefs, add cash, solve the current objective and unlock every car from the car
 * selector. A label lists each track's solve count. Update also sets the target frame rate to
 * forceFrameRate every frame.
 */
using UnityEngine;

public class DebugHelper : MonoBehaviour {

	public int forceFrameRate = 20;
	
	void OnGUI() {

		float X = 0;
		float Y = 80;
		if (GUI.Button(new Rect(X, Y, 80, 40), "LVL--")) {
			Persistence.LVL--;
		}
		if (GUI.Button(new Rect(X + 80, Y, 80, 40), "LVL++")) {
			Persistence.LVL++;
		}
		if (GUI.Button(new Rect(X + 160, Y, 160, 40), "CLEAR ALL")) {
			PlayerPrefs.DeleteAll();
			// After the wipe, music and sound are explicitly written as off rather than left at
			// their defaults.
			Persistence.IsMusicOn = false;
			Persistence.IsSoundOn = false;
		}

		if (GUI.Button(new Rect(X, Y + 40, 80, 40), "+$1000")) {
			Game.instance.ReceiveCash(1000, false);
		}
		if (GUI.Button(new Rect(X + 80, Y + 40, 160, 40), "+SOLVE")) {
			MissionFlowManager.instance.currentObjective.Solve();
		}
		if (GUI.Button(new Rect(X + 240, Y + 40, 80, 40), "ALL CARS")) {
			for(int i=0; i<WheelCarSelector.instance.wheelCars.Length; i++)
			{
				Persistence.UnlockThing(WheelCarSelector.instance.wheelCars[i].actualCar.characterID);
			}
		}

		string text = string.Empty;
		for(int i=0; i<Game.instance.tracks.Length; ++i)
		{
			text += (i+1).ToString() + ": " + TrackSelectionManager.GetTrackSolveCount(i) + "\n";
		}
		// The label is drawn twice, first in black one pixel down and right, then in white, giving
		// a drop shadow.
		GUI.color = Color.black;
		GUI.Label(new Rect(X + 361, Y + 1, Screen.width, Screen.height), text);
		GUI.color = Color.white;
		GUI.Label(new Rect(X + 360, Y, Screen.width, Screen.height), text);
	}

	void Update()
	{
		Application.targetFrameRate = forceFrameRate;
	}
}
