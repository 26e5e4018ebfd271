/*
 * Shows a short message that fades out while scaling from startScale toward endScale over duration
 * seconds. The static Print sets the text through instance and restarts phase at 1. Update counts
 * phase down and hides the label at 0. Start prints an empty message, which resets the label.
 */
using UnityEngine;
using UnityEngine.UI;

//this script is very similarly implemented as MoneyTicker

public class NotificationHelper : MonoBehaviour
{
	public static NotificationHelper instance;
	
	public bool test;
	public string testString;

	public Text label;

	[Space(10)] public float phase;
	[Space(10)] public Color color = Color.white;
	public float duration = 1;
	public float startScale = 0.5f;
	public float endScale = 2;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		Print(string.Empty);
	}

	void Update()
	{
		if(test)
		{
			test = false;
			Print(testString);
		}

		phase = Mathf.Clamp01(phase - Time.deltaTime/duration);
		label.gameObject.SetActive(phase > 0);
		
		if(label.gameObject.activeSelf)
		{
			// Alpha stays at full until phase drops below two thirds, then fades linearly to zero.
			color.a = Mathf.Clamp01(phase*1.5f);
			label.color = color;
			// The arguments are reversed against phase, so phase 1 gives startScale and the label
			// grows as phase falls.
			label.transform.localScale = Mathf.Lerp(endScale, startScale, phase) * Vector3.one;
		}
	}

	public static void Print(string message)
	{
		instance.label.text = message;
		instance.phase = 1f;
	}
}
