/*
 * Runs a slot-machine bribe mini-game: its wheels spin faster over time, and once every wheel has
 * stopped on a winning sprite the machine resets and moves the game to car selection. Init
 * reshuffles the wheels and sets the per-push price from the player's level.
 */
using UnityEngine;

public class BribeMachine : MonoBehaviour
{
	public bool playing;
	public float speedMultiplier = 1f;
	public float initialSpeed;
	public float speedIncreaseRate;
	public float maxSpeed;
	public BribeWheel[] wheels;
	public int currentPrice = 50;
	public int[] pricesPerLvl;
	public TextMesh priceLabel;

	void Start ()
	{
		Init();
	}

	void Update ()
	{
		if(playing)
		{
			// Speed grows by speedIncreaseRate per second and is capped at maxSpeed.
			speedMultiplier = Mathf.Clamp(speedMultiplier + speedIncreaseRate * Time.deltaTime, 0, maxSpeed);
		}
		else
		{
			speedMultiplier = initialSpeed;
		}

		if(playing && WasWon())
		{
			Init();
			GameState.GoTo(GameStates.CarSelection);
			GUIController.instance.UpdateActionTypePanel(false);
			Game.instance.blitz.Flash();
			Game.instance.sound.menuWhoosh.Play();
			playing = false;
		}
	}

	public void Init()
	{
		playing = true;
		speedMultiplier = initialSpeed;
		foreach(var wheel in wheels)
		{
			wheel.ShuffleElements();
			wheel.running = true;
			wheel.wasWon = false;
		}

		// Levels past the end of pricesPerLvl reuse the last price.
		currentPrice = pricesPerLvl[Mathf.Clamp(Persistence.LVL, 0, pricesPerLvl.Length - 1)];
		priceLabel.text = "$" + currentPrice + " A PUSH";
	}

	public void StartAllWheels()
	{
		foreach(var wheel in wheels)
		{
			wheel.running = true;
		}
	}

	bool WasWon()
	{
		foreach(var wheel in wheels)
		{
			// Winning needs every wheel to be stopped and showing a winning sprite.
			if(wheel.running || !wheel.wasWon)
			{
				return false;
			}
		}
		return true;
	}
}
