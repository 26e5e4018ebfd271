using UnityEngine;
public class PoliceLights : MonoBehaviour
{
	public bool flipping;
	/// <summary>
	/// The leftover time carries over, so the average period stays at the interval even when frame
	/// times vary.
	/// </summary>
	public float flippingInterval = 100f; // Note: does not guarantee the interval itself, but instead checks if this amount of time has passed, and if so starts a new interval with possibly some left over time

	// This script flips the flipThis transform at regular intervals

	public bool flip;
	public Transform flipThis;

	public bool x;
	public bool y;
	public bool z;

	private float elapsed = 0.0f;

	void Update()
	{
		if(!flipping)
			return;

		elapsed += Time.deltaTime;
		if(elapsed > flippingInterval)
		{
			elapsed -= flippingInterval;
			// Scale is negated on each chosen axis. Two flips restore the original scale.
			flip = !flip;
			Vector3 scale = flipThis.localScale;
			if(x)
				scale.x *= -1;
			if(y)
				scale.y *= -1;
			if(z)
				scale.z *= -1;
			flipThis.localScale = scale;
		}
	}

}
