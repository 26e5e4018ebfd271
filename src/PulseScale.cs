using UnityEngine;

/// <summary>
/// While pulse is set the scale swings round its initial scale; otherwise it eases back to it.
/// </summary>
public class PulseScale : MonoBehaviour
{
	public bool pulse;
	public float amount = 0.1f;
	public float pulsesPerSecond = 1.5f;

	Vector3 initialScale;
	float phase;

	void Awake()
	{
		initialScale = transform.localScale;
	}

	void Update()
	{
		if (pulse)
		{
			phase += Time.deltaTime * pulsesPerSecond;
			transform.localScale = initialScale * (1f + amount * Mathf.Sin(phase * 2f * Mathf.PI));
		}
		else
		{
			phase = 0;
			transform.localScale = Vector3.Lerp(transform.localScale, initialScale, Mathf.Clamp01(10f * Time.deltaTime));
		}
	}
}
