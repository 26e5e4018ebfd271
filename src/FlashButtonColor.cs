/*
 * Pulses a button's normal color between its starting color and flashColor while the game is on
 * car selection and the button is interactable. Otherwise it leaves the last blended color in
 * place.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class FlashButtonColor : MonoBehaviour
{
	public Color flashColor = Color.white;
	public float speed = 1;
	public float amount = 1;
	Button button;
	Color initialColor;

	void Start()
	{
		button = GetComponent<Button>();
		initialColor = button.colors.normalColor;
	}
	
	void Update()
	{
		if(GameState.GetCurrentState() == GameStates.CarSelection && button.interactable)
		{
			ColorBlock colors = button.colors;
			// The sine is mapped from -1..1 to 0..1 and then scaled, so with amount 0.5 the blend
			// never passes halfway to flashColor.
			float phase = ((Mathf.Sin(Time.fixedTime * speed) + 1) * 0.5F) * amount;
			colors.normalColor = Color.Lerp(initialColor, flashColor, phase);
			button.colors = colors;
		}
	}
}
