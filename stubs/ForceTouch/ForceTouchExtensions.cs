// Stand-in for a force-touch plugin's extension method Touch.GetForce() (not part of Unity).
using UnityEngine;

public static class ForceTouchExtensions
{
	/// <summary>The touch's force: its pressure.</summary>
	public static float GetForce(this Touch touch)
	{
		return touch.pressure;
	}
}
