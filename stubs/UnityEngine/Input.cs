// Stand-in for UnityEngine.Input: keys, mouse buttons and position set by the host frame by
// frame; no touches; a gyroscope that is not there.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Holds only these keys, numbered in order from 0; Unity's KeyCode has many more and other
	/// values (Space is 32 there), so casts from int differ.
	/// </summary>
	public enum KeyCode { None, Backspace, Return, Escape, Space, R, UpArrow, DownArrow, RightArrow, LeftArrow }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
		public float pressure;
		public int tapCount;
	}

	public class Gyroscope
	{
		public bool enabled;
		public float updateInterval;
		public Quaternion attitude = Quaternion.identity;
		public Vector3 rotationRate;
		public Vector3 gravity = new Vector3(0, -1, 0);
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), heldBefore = new HashSet<KeyCode>();
		static readonly bool[] buttons = new bool[3], buttonsBefore = new bool[3], buttonsNow = new bool[3];
		static readonly HashSet<KeyCode> keysNow = new HashSet<KeyCode>();
		/// <summary>
		/// A plain field the host sets; in Unity it is read-only and follows the pointer.
		/// </summary>
		public static Vector3 mousePosition;
		public static bool backButtonLeavesApp;
		public static DeviceOrientation deviceOrientation = DeviceOrientation.LandscapeLeft;
		public static readonly Gyroscope gyro = new Gyroscope();
		public static Touch[] touches { get { return new Touch[0]; } }
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { return touches[index]; }

		/// <summary>The host holds or releases a key; the change shows from the next frame.</summary>
		public static void SetKey(KeyCode key, bool down) { if (down) held.Add(key); else held.Remove(key); }
		/// <summary>The host presses or releases a mouse button; the change shows from the next frame.</summary>
		public static void SetMouseButton(int button, bool down) { buttons[button] = down; }

		internal static void Reset()
		{
			held.Clear(); heldBefore.Clear(); keysNow.Clear();
			for (int i = 0; i < 3; i++) buttons[i] = buttonsBefore[i] = buttonsNow[i] = false;
			mousePosition = Vector3.zero;
		}

		internal static void BeginFrame()
		{
			heldBefore.Clear();
			heldBefore.UnionWith(keysNow);
			keysNow.Clear();
			keysNow.UnionWith(held);
			for (int i = 0; i < 3; i++) { buttonsBefore[i] = buttonsNow[i]; buttonsNow[i] = buttons[i]; }
		}

		public static bool GetKey(KeyCode key) { return keysNow.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysNow.Contains(key) && !heldBefore.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !keysNow.Contains(key) && heldBefore.Contains(key); }
		public static bool GetMouseButton(int button) { return buttonsNow[button]; }
		public static bool GetMouseButtonDown(int button) { return buttonsNow[button] && !buttonsBefore[button]; }
		public static bool GetMouseButtonUp(int button) { return !buttonsNow[button] && buttonsBefore[button]; }
		public static bool anyKey { get { return keysNow.Count > 0 || buttonsNow[0] || buttonsNow[1] || buttonsNow[2]; } }
		public static bool anyKeyDown
		{
			get
			{
				foreach (KeyCode k in keysNow) if (!heldBefore.Contains(k)) return true;
				for (int i = 0; i < 3; i++) if (GetMouseButtonDown(i)) return true;
				return false;
			}
		}
	}
}
