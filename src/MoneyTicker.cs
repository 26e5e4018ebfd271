/*
 * Animates a floating cash-change label. Tick sets the text, the earn or spend color and a start
 * position. Update then fades the label in and out while sliding it: earnings rise from
 * bottomPosition to topPosition, and spending falls from top to bottom. The position is either the
 * default, the last pointer position or a given screen point converted to canvas units.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoneyTicker : MonoBehaviour
{
	Text label;
	RectTransform rectTransform;

	public Color earnColor;
	public Color spendColor;

	public float speed;
	public float topPosition;
	public float bottomPosition;

	float phase;
	bool earned;

	[Space(10)] public bool testTick;
	public int testTickSum;

	Vector3 initialPosition;
	Vector3 forcedPosition;

	void Awake()
	{
		label = GetComponent<Text>();
		rectTransform = GetComponent<RectTransform>();

		initialPosition = rectTransform.anchoredPosition3D;
		// The stored y is the midpoint of the path, so that forcedPosition can shift the whole
		// path in Update.
		initialPosition.y = (bottomPosition + topPosition) / 2;
	}
	
	void Update()
	{
		// phase counts down from 1 to 0 at speed per second, so with speed 2 the ticker lasts half
		// a second.
		phase = Mathf.MoveTowards(phase, 0, speed * Time.deltaTime);
		label.enabled = phase > 0;
		if(label.enabled)
		{
			Color color = earned ? earnColor : spendColor;
			// Alpha traced: phase 1 gives 0, phase 0.5 gives 1.5 and phase 0 gives 0, so the label
			// peaks in the middle of its run.
			color.a = Mathf.PingPong(phase, 0.5f)*2*1.5f;
			label.color = color;

			Vector3 position = rectTransform.anchoredPosition3D;
			position.x = forcedPosition.x;
			// In the default case forcedPosition.y equals initialPosition.y, so the two terms
			// cancel and the plain lerp remains. A forced position moves the path's midpoint to
			// the forced y.
			position.y = Mathf.Lerp(bottomPosition, topPosition, earned ? 1-phase : phase) - initialPosition.y + forcedPosition.y;
			rectTransform.anchoredPosition3D = position;
		}

		if(testTick)
		{
			testTick = false;
			Tick(testTickSum);
		}
	}

	public void Tick(int amount, bool atLastTapPosition = false, bool atScreenPosition = false, Vector3 screenPosition = default(Vector3))
	{
		bool shouldForcePosition = false;
		if(atLastTapPosition)
		{
			forcedPosition = Input.mousePosition;
			shouldForcePosition = true;
		}
		else if(atScreenPosition)
		{
			forcedPosition = screenPosition;
			shouldForcePosition = true;
		}
		else
		{
			forcedPosition = initialPosition;
		}
		if(shouldForcePosition)
		{
			// Screen pixels become canvas units, with y measured down from the top. On a 1080x1920
			// screen with a 540x960 canvas, a tap at (540, 960) becomes (270, -480).
			forcedPosition.x *= GUIController.instance.rectTransform.sizeDelta.x / Screen.width;
			forcedPosition.y = forcedPosition.y-Screen.height;
			forcedPosition.y *= GUIController.instance.rectTransform.sizeDelta.y / Screen.height;
		}

		phase = 1;
		earned = amount > 0;
		
		// Only positive amounts get a plus sign. Zero shows "0" in the spend color.
		label.text = (earned ? "+" : string.Empty) + amount;
	}
}
