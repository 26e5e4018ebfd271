using UnityEngine;

/// <summary>
/// The gacha prize wheel. A tap while interactable starts it; it turns a few times, slowing down,
/// and stops exactly at angleTarget (degrees about z), then sets finished.
/// </summary>
public class RiggedWheel : MonoBehaviour
{
	public bool interactable;
	public bool started;
	public bool finished;
	public float angleTarget;
	[Space(10)]
	public int extraTurns = 3;
	public float spinDuration = 4f;

	bool wasInteractable;
	float startAngle;
	float spinDistance;
	float spinTime;

	void Update()
	{
		// A tap counts only once the wheel was already interactable on an earlier frame, so the
		// tap that opened the wheel doesn't spin it too.
		bool canTap = interactable && wasInteractable;
		wasInteractable = interactable;
		if (canTap && Input.GetMouseButtonDown(0))
		{
			Tap();
		}

		if (started && !finished)
		{
			spinTime += Time.deltaTime;
			float t = Mathf.Clamp01(spinTime / spinDuration);
			// Cubic ease-out: full speed at the start, zero at the end.
			float eased = 1f - (1f - t) * (1f - t) * (1f - t);
			SetAngle(startAngle - spinDistance * eased);
			if (t >= 1f)
			{
				SetAngle(angleTarget);
				finished = true;
			}
		}
	}

	void OnMouseDown()
	{
		if (interactable)
		{
			Tap();
		}
	}

	public void Tap()
	{
		if (started)
		{
			return;
		}
		started = true;
		finished = false;
		spinTime = 0;
		startAngle = transform.localEulerAngles.z;
		// Turns the negative way, the way the gift slots are laid out, landing on angleTarget.
		spinDistance = Mathf.Repeat(startAngle - angleTarget, 360f) + 360f * extraTurns;
	}

	void SetAngle(float angle)
	{
		Vector3 eulers = transform.localEulerAngles;
		eulers.z = angle;
		transform.localEulerAngles = eulers;
	}
}
