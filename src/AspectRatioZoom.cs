/*
 * Sets the camera's local height from the screen's height-to-width ratio, taking its starting
 * height as the value for a 4:3 landscape screen.
 */
using UnityEngine;

[RequireComponent (typeof (Camera))]
public class AspectRatioZoom : MonoBehaviour {
	private new Camera camera;
	private float initialDistance;
	public float multiplier = 1;
	public float secondMultiplier = 1;
	public float portraitMultiplier;
	
	void Start () {
		camera = GetComponent<Camera>();
		initialDistance = transform.localPosition.y;
	}

	void Update () {
		Vector3 lp = transform.localPosition;
		// The multiplication comes first, so the divisions are done in float. On a 1920×1080
		// screen, 0.5625/0.75 gives 75% of the starting height.
		lp.y = initialDistance * Screen.height/Screen.width / 0.75f * multiplier * secondMultiplier;
		if (Screen.height > Screen.width) {
			lp.y *= portraitMultiplier;
		}
		transform.localPosition = lp;
	}
}
