/*
 * Flickers a light by picking a random target between minIntensity and maxIntensity at random
 * intervals. It eases toward that target and blends the light's color between black and its
 * starting color. Only the color changes, not the light's intensity property.
 */
using UnityEngine;

[RequireComponent(typeof(Light))]
public class LightFlicker : MonoBehaviour
{
	Game game;
	Light light;
	Color initialColor;
	
	[Range(0,1)] public float minIntensity;
	[Range(0,1)] public float maxIntensity;
	float intensity;
	float intensityTarget;
	public float intensityDampen;
	
	public float minInterval;
	public float maxInterval;
	float nextFlickerTime;

	void Start() 
	{
		game = Game.instance;
		light = GetComponent<Light>();
		initialColor = light.color;
	}
	
	void Update() 
	{
		if(light == null) return;
		if(Time.time > nextFlickerTime)
		{
			intensityTarget = Random.Range(minIntensity, maxIntensity);
			nextFlickerTime = Time.time + Random.Range(minInterval, maxInterval);
		}
		// The target is the first Lerp argument, so a larger intensityDampen*deltaTime keeps more
		// of the current value. With 10 at 60 fps, about 17% is kept each frame.
		intensity = Mathf.Lerp(intensityTarget, intensity, intensityDampen * Time.deltaTime);
		if(intensity != intensityTarget)
		{
			light.color = Color.Lerp(Color.black, initialColor, intensity);
		}
	}
}
