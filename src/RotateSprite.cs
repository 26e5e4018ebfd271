using UnityEngine;

/// <summary>
/// Spins its transform about the local z axis while rotate is set.
/// </summary>
public class RotateSprite : MonoBehaviour
{
	public bool rotate = true;
	public float degreesPerSecond = -30f;

	void Update()
	{
		if (rotate)
		{
			transform.Rotate(0, 0, degreesPerSecond * Time.deltaTime);
		}
	}
}
