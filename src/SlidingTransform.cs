using UnityEngine;

/// <summary>
/// Eases its own local position each frame between where the scene placed it ("in", recorded on
/// Awake) and that place plus outOffset ("out"). In landscape, with lanscapeOverride set, the in
/// place is shifted by landscapeOffset.
/// </summary>
public class SlidingTransform : MonoBehaviour
{
	public bool isItIn;
	public bool lanscapeOverride;
	public Vector3 outOffset = new Vector3(0, -1000, 0);
	public Vector3 landscapeOffset;
	public float speed = 10f;

	Vector3 inPosition;

	void Awake()
	{
		inPosition = transform.localPosition;
		// Starts where it is told to be, so a panel that begins out doesn't slide out first.
		if (!isItIn)
		{
			transform.localPosition = inPosition + outOffset;
		}
	}

	void Update()
	{
		Vector3 target = inPosition;
		if (!isItIn)
		{
			target += outOffset;
		}
		else if (lanscapeOverride && Screen.width > Screen.height)
		{
			target += landscapeOffset;
		}
		// Eases a fixed share of the gap per second and snaps once it is closer than 0.01.
		Vector3 next = Vector3.Lerp(transform.localPosition, target, Mathf.Clamp01(speed * Time.deltaTime));
		if ((next - target).sqrMagnitude < 0.0001f)
		{
			next = target;
		}
		transform.localPosition = next;
	}
}
