/*
 * Flashes a Light to maxIntensity when Flash is called or trigger is set, then fades it linearly
 * to zero over decayTime seconds.
 */
using UnityEngine;

[RequireComponent (typeof (Light))]
public class Blitz : MonoBehaviour {
	public bool trigger;
	private new Light light;
	[Space(10)]
	public float maxIntensity = 8;
	public float decayTime = 0.5f;

	private void Start () {
		light = GetComponent<Light>();
	}

	private void Update () {
		// The fade runs before the trigger check, so the flash frame shows full intensity. With 8
		// and 0.5, intensity falls by 16 per second.
		light.intensity = Mathf.MoveTowards(light.intensity, 0, maxIntensity * Time.deltaTime / decayTime);
		if (trigger) {
			trigger = false;
			light.intensity = maxIntensity;
		}
	}

	public void Flash () {
		trigger = true;
	}
}
