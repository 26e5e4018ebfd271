/*
 * One car slot on the selection wheel. Each frame it mirrors whether the selector has chosen it,
 * and on the first car-selection frame after becoming selected it loads that car's saved track and
 * refreshes the mission indicators. It eases its scale toward a zoom target set by the selector,
 * counts repair time down while crashed and clears the wreck when time runs out, and keeps the
 * repair price and time labels current only while selected. Its affordability and playability
 * checks feed the selector's buttons.
 */
using UnityEngine;

public class WheelCar : MonoBehaviour {
	
	private WheelCarSelector selector;
	
	public bool selected;
	public bool temporarilyUnlocked;
	
	private bool wasSelected;
	
	[Range(0,2)]
	public float zoom = 1;
	[Range(0,2)]
	public float zoomTarget = 1;
	
	public int index;
	private Vector3 initialScale;
	public CarVariation actualCar;
	
	public bool unlocked;
	public bool rented;
	public bool crashed;
	
	public bool fixable;
	public float timeUntilFixing;
	
	private string repairPriceString = string.Empty;
	private string repairTimeString = string.Empty;
	
	private int oldRepairPrice;
	private int oldRepairSeconds;
	
	public Transform[] childObjects;

	// Use this for initialization
	void Start () {
		selector = WheelCarSelector.instance;
		childObjects = GetComponentsInChildren<Transform>();
		
		initialScale = transform.localScale;
		
		actualCar.wheelCar = this;
		
		// Price strings are built once here so later label updates don't concatenate each frame.
		actualCar.unlockPriceString = "$" + actualCar.unlockPrice;
		actualCar.rentPriceString = "$" + actualCar.rentPrice;
		actualCar.repairPriceString = "$" + actualCar.repairPrice;
	}
	
	// Update is called once per frame
	void Update () {
		selected = ( selector.selectedCar == this );
		// wasSelected makes this block run once per selection rather than every frame it stays
		// selected.
		if( selected && GameState.GetCurrentState() == GameStates.CarSelection && ! wasSelected ) {
			int oldIndex = Game.instance.trackIndex;
			selector.UpdateSelectedCarButtonsAndLabels();
			// Passes the car's own trackIndex as the fallback value when reading its stored track.
			int newIndex = Persistence.GetCarProperty( actualCar.characterID, "track index", actualCar.trackIndex );
			TrackSelectionManager.instance.LoadTrack( newIndex, true );
			MissionFlowManager.instance.Init( newIndex, false );
			if( newIndex != oldIndex ) {
				// moved into a new level
				if( IsPlayable() ) {
					MissionFlowManager.instance.ForceEnterIndicators( true );
				} else {
					MissionFlowManager.instance.HideIndicators();
				}
				
				GUIController.instance.channelIdent.color = GUIController.instance.channelIdentTrackColors[ newIndex ];
				
				Game.instance.PickRandomLights();
			}
		} else {
			// The selector's refresh flag is cleared by whichever car runs this first, so one
			// request triggers one refresh.
			if( selector.shouldUpdateGoButton) {
				selector.shouldUpdateGoButton = false;
				selector.UpdateSelectedCarButtonsAndLabels();
			}
		}
		wasSelected = selected;
		
		// At 2 units per second, going from 0.9 to 1.1 takes 0.1 seconds.
		zoom = Mathf.MoveTowards( zoom, zoomTarget, Time.deltaTime * 2.0f );
		
		transform.localScale = zoom * initialScale;
		
		if( crashed ) {
			// The countdown is scaled by the global repair multiplier; once below zero the wreck
			// is cleared both in memory and in storage.
			timeUntilFixing -= Time.deltaTime * Car.GetRepairSpeedMultiplier();
			if( timeUntilFixing < 0 ) {
				crashed = false;
				Persistence.SetCarIsWrecked( actualCar.characterID, false );
				selector.UpdateSelectedCarButtonsAndLabels();
			} else {
				if( selected ) {
					UpdateRemainingRepairPriceString();
					UpdateRemainingRepairTimeString();
				}
			}
		}
	}
	
	public void Tap() {
		// A press that dragged past the selector's threshold does not count as a tap.
		if( selector.wasMovedSinceMouseDown ) {
			return;
		}
		if( ! GUIController.CanTapDirectly() ) return;
		if( selector.selectedCar == this ) {
			// This is the selected car
			if( selector.goButton.interactable ) {
				// This means that the car is currently playable
					selector.TapGO();
			}
		} else {
			// This is not the selected car
			int raw = Mathf.Abs( selector.selectedCar.index - index );
			// Distance around the wheel; with 8 cars, indices 0 and 7 give raw 7 and distance 1,
			// so they are adjacent. Taps on cars further away do nothing.
			int dist = Mathf.Min( raw, selector.wheelCars.Length - raw );
			if( dist == 1 ) {
				// This is an adjacent car
				// select it
				selector.SetTargetCar( this, false );
			}
		}
	}
	
	public bool IsPlayable() {
		// Rented rental cars and test-drive cars stay playable even when crashed; owned,
		// unlocked-on-finish and all-purchased cars also need to be intact.
		return ( unlocked && ! crashed ) ||
				temporarilyUnlocked ||
				( actualCar.rentalCar && rented ) ||
				( ( actualCar.unlockedOnFinish && Game.instance.allTracksUnlocked ) && ! crashed ) ||
				( PurchaseHelper.instance.allUnlocked && ! crashed );
	}
	
	public bool IsBuyingAffordable() {
		if( Game.instance.debug ) return true;
		// Debug mode skips the price, XP and crash checks.
		return actualCar.unlockPrice <= Persistence.StashedCash && actualCar.minXP <= Game.instance.xp && ! crashed;
	}
	
	public bool IsRentingAffordable() {
		if( Game.instance.debug ) return true;
		return actualCar.rentPrice <= Persistence.StashedCash && actualCar.minXP <= Game.instance.xp && ! crashed;
	}
	
	public bool IsFixingAffordable() {
		if( Game.instance.debug ) return true;
		return GetRemainingRepairPrice() <= Persistence.StashedCash;
	}
	
	public int GetRemainingRepairPrice() {
		// The price shrinks linearly with the time left: repairPrice 100, repairTime 60 and 15
		// seconds left give floor(0.25 × 100) = 25. The clamp keeps it between 0 and repairPrice.
		float proportion = Mathf.Clamp01( timeUntilFixing / actualCar.repairTime );
		return Mathf.FloorToInt( proportion * actualCar.repairPrice );
	}
	
	public bool UpdateRemainingRepairPriceString() {
		int p = GetRemainingRepairPrice();
		// Only rewrites the label and the fix button state when the whole-dollar price changes.
		if( p != oldRepairPrice ) {
			oldRepairPrice = p;
			repairPriceString = "$" + p;
			WheelCarSelector.instance.fixPrice.text = repairPriceString;
			selector.fixButton.interactable = IsFixingAffordable();
			return true;
		}
		return false;
	}
	
	private bool UpdateRemainingRepairTimeString() {
		int s = Mathf.FloorToInt( timeUntilFixing );
		if( s != oldRepairSeconds ) {
			oldRepairSeconds = s;
			// Minutes and zero-padded seconds, e.g. 125 seconds becomes 2:05.
			repairTimeString = string.Format( "{0:0}:{1:00}", s / 60, s % 60 );
			WheelCarSelector.instance.fixTime.text = repairTimeString;
			return true;
		}
		return false;
	}
}
