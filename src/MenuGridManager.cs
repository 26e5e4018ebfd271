/*
 * Start first clears every wheel car's selection, then walks the selector's cars to mark the one
 * at the stored current index as selected and flag each car whose character ID is stored as
 * unlocked. Each frame it shows or hides the buy label and pulses its scale while shown.
 */
using UnityEngine;

public class MenuGridManager : MonoBehaviour {
	
	public GUIController gui;
	public Transform buyLabel;
	public TextMesh buyLabelPriceText;
	public bool shouldShowBuyLabel;
	
	public float unselectedScale = 0.9f;
	public float selectedScale = 1.3f;
	
	public float zoomAnimationFactor;
	public float selectedScaleAnimationAmplitude = 0.1f;
	public float selectedScaleAnimationSpeed = 1.0f;
	
	public GameObject buyLabelPossible;
	public GameObject buyLabelImpossible;

	// Use this for initialization
	void Start () {
		gui = GUIController.instance;
		UnselectAllCars();
		int index = Persistence.CurrentCarIndex;
		WheelCar[] wheelCars = WheelCarSelector.instance.wheelCars;
		for( int i = 0; i < wheelCars.Length; i ++ ) {
			// Rewrites each car's index to its array position, the same value the selector's Awake
			// assigns.
			wheelCars[i].index = i;
			if( i == index ) wheelCars[ i ].selected = true;
			if( Persistence.IsThingUnlocked( wheelCars[i].actualCar.characterID ) ) wheelCars[i].unlocked = true;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Oscillates between 1 - amplitude and 1 + amplitude; with the defaults 0.1 and 1 it
		// swings from 0.9 to 1.1 over about 6.28 seconds.
		zoomAnimationFactor = 1 + ( selectedScaleAnimationAmplitude * Mathf.Sin( Time.time * selectedScaleAnimationSpeed ) );
		buyLabel.gameObject.SetActive( shouldShowBuyLabel );
		if( shouldShowBuyLabel ) {
			
			// Moves at most 8 scale units per second toward the pulse, so a freshly shown label
			// grows in from zero.
			buyLabel.localScale = Vector3.MoveTowards( buyLabel.localScale, Vector3.one * zoomAnimationFactor, 8 * Time.deltaTime );
		} else {
			// Zeroing the scale while hidden makes the next show animate from nothing.
			buyLabel.localScale = Vector3.zero;
		}
	}
	
	public void UnselectAllCars() {
		foreach( WheelCar wheelCar in WheelCarSelector.instance.wheelCars ) wheelCar.selected = false;
	}
}
