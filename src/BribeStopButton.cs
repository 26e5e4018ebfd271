/*
 * Handles the stop button for one wheel. While the machine plays, a click the player can afford
 * stops the wheel if it currently shows a winning sprite, charging the price unless in debug mode.
 * Otherwise the click restarts every wheel at no charge. A click while idle restarts the machine.
 */
using UnityEngine;

public class BribeStopButton : MonoBehaviour
{
	MeshRenderer renderer;
	public Material onMaterial;
	public Material offMaterial;

	public BribeMachine machine;
	public BribeWheel wheel;

	SlidingTransform slider;

	void Start ()
	{
		renderer = GetComponent<MeshRenderer>();
		slider = GetComponent<SlidingTransform>();
	}

	void Update ()
	{
		// Lit while the wheel shows a winner; the button slides in once the wheel has stopped on
		// one.
		renderer.material = wheel.wasWon && machine.playing ? onMaterial : offMaterial;
		slider.isItIn = !wheel.running && wheel.wasWon;
	}

	void OnMouseDown ()
	{
		if(machine.playing)
		{
			if(wheel.running)
			{
				int price = machine.pricesPerLvl[Mathf.Clamp(Persistence.LVL, 0, machine.pricesPerLvl.Length - 1)];
				bool success = price <= Persistence.StashedCash;
				if(success)
				{
					if(wheel.wasWon)
					{
						wheel.running = false;
						if(!Game.instance.debug)
						{
							Game.instance.SpendCash(price);
						}
					}
					else
					{
						// Also restarts wheels that were already stopped on winners.
						machine.StartAllWheels();
					}
				}
			}
		}
		else
		{
			machine.Init();
		}
	}
}
