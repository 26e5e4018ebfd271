/*
 * Drives the rotating car-selection wheel. Each frame during car selection it turns vertical drags
 * into a decaying swipe speed. It picks the selected car from an explicit target (instant or
 * animated) or from the car nearest the pivot angle, pulls the pivot toward that car once the
 * button is up, bumps the indicator arrow on changes, and sets each car's render layer and zoom.
 * The tap handlers spend cash, update state and then call UpdateSelectedCarButtonsAndLabels, which
 * reloads the selected car's wreck state and sets every button, badge and notice from it.
 */
using UnityEngine;

public class WheelCarSelector : MonoBehaviour {
	
	public static WheelCarSelector instance;
	
	public UnityEngine.UI.Button goButton;
	public UnityEngine.UI.Button buyButton;
	public UnityEngine.UI.Button rentButton;
	public UnityEngine.UI.Button fixButton;
	public UnityEngine.UI.Text buyPrice;
	public UnityEngine.UI.Text rentPrice;
	public UnityEngine.UI.Text fixPrice;
	public UnityEngine.UI.Text fixTime;
	public GameObject unlockNotice;
	public GameObject wastedNotice;
	public GameObject xpBadge;
	public UnityEngine.UI.Text xpBadgeLabel;
	
	public UnityEngine.UI.Button adForCashButton;
	
	public Transform pivot;
	public float pivotRotationSpeed = 360;
	/// <summary>
	/// Added to every car's angle, shifting which pivot rotation lines up with index 0.
	/// </summary>
	public float pivotOffset;
	public float pivotRotationTarget;
	
	public WheelCar[] wheelCars;
	
	public int selectedCarIndex;
	public WheelCar selectedCar;
	public WheelCar targetCar;
	/// <summary>
	/// An instant target is snapped to in one frame; targetCar instead lets the magnetic lerp in
	/// Update rotate the pivot there over several frames.
	/// </summary>
	public WheelCar targetCarInstant;
	
	/// <summary>
	/// -1 means no selection has been recorded yet, so the first selection plays no click sound.
	/// </summary>
	private int previousSelectedCarIndex = -1;
	
	public Transform wheelArrow;
	public float wheelArrowInitialAngle;
	public float wheelArrowAngleOffset;
	public float wheelArrowBumpDegrees;
	
	[Space(10)]
	public float swipeSpeed;
	public float swipeSpeedMultiplier;
	public float maximumSwipeSpeed;
	public float swipeFrictionCoefficient;
	/// <summary>
	/// Decay and magnetic values are per-frame fractions: speed lost per frame after release, speed
	/// multiplier each time the wheel passes a car, and share of the gap closed toward the selected
	/// car's angle.
	/// </summary>
	public float swipeSpeedDecayRate;
	public float swipeSpeedClickDecayRate;
	public float selectionMagneticFactor;
	
	private Vector3 previousMousePosition;
	
	[Space(10)]
	public float movementThresholdDegrees;
	private float amountOfMovementSinceMouseDown;
	public bool wasMovedSinceMouseDown;
	
	[HideInInspector]
	public bool shouldUpdateGoButton;
	
	
	
	void Awake () {
		instance = this;
		// Each index must equal its array position because angles, wrap distances and zoom are all
		// computed from it.
		for( int i = 0; i < wheelCars.Length; i ++ ) {
			wheelCars[i].index = i;
			wheelCars[i].actualCar.LoadTrackUnlockStatus();
		}
		
		// Stores the arrow's resting angle so bumps can be applied as an offset from it.
		wheelArrowInitialAngle = wheelArrow.localEulerAngles.z;
	}
	
	// Use this for initialization
	void Start () {
		
	}
	// Update is called once per frame
	void Update () {
		
		
		// Outside car selection, or while direct taps are blocked, the wheel stops and the mouse
		// position stays current so the next drag does not start with a jump.
		if( GameState.GetCurrentState() != GameStates.CarSelection || ! GUIController.CanTapDirectly() ) {
			swipeSpeed = 0;
			previousMousePosition = Input.mousePosition;
			return;
		}
		
		if( Input.GetMouseButtonDown( 0 ) ) {
			amountOfMovementSinceMouseDown = 0;
			previousMousePosition = Input.mousePosition;
			swipeSpeed = 0;
		} else if( Input.GetMouseButton( 0 ) ) {
			// Target speed is the vertical mouse movement as a fraction of screen height times the
			// multiplier, smoothed by the friction lerp; a 54 px move on a 1080 px screen with
			// multiplier 100 targets 5 degrees per frame.
			swipeSpeed = Mathf.Lerp( swipeSpeed, ( Input.mousePosition.y - previousMousePosition.y ) / Screen.height * swipeSpeedMultiplier, swipeFrictionCoefficient );
			amountOfMovementSinceMouseDown += Mathf.Abs( swipeSpeed );
		} else {
			// After release the speed decays geometrically and is clamped to ±maximumSwipeSpeed;
			// speed while dragging is not clamped.
			swipeSpeed *= ( 1.0f - swipeSpeedDecayRate );
			swipeSpeed = Mathf.Clamp( swipeSpeed, -maximumSwipeSpeed, maximumSwipeSpeed );
		}
		
		previousMousePosition = Input.mousePosition;
		
		bool movement = false;
		
		// override the swiping speed using the more precise angle indicating methods
		if( targetCarInstant ) {
			selectedCar = targetCarInstant;
			selectedCarIndex = targetCarInstant.index;
			targetCarInstant = null;
			Vector3 finalAngle = pivot.localEulerAngles;
			finalAngle.y = AngleForCarAtIndex( selectedCarIndex );
			pivot.localEulerAngles = finalAngle;
			movement = true;
			UpdateSelectedCarButtonsAndLabels();
		} else if( targetCar ) {
			
			selectedCarIndex = targetCar.index;
			selectedCar = targetCar;
			
			selectedCarIndex = targetCar.index;
			
			if( selectedCarIndex == ClosestCarIndexforAngle( pivot.localEulerAngles.y ) ) {
				targetCar = null;
				UpdateSelectedCarButtonsAndLabels();
			}
			movement = true;
		} else {
			// Free spinning: the car angularly nearest to the pivot becomes the selection.
			selectedCarIndex = ClosestCarIndexforAngle( pivot.localEulerAngles.y );
			selectedCar = wheelCars[ selectedCarIndex ];
		}
		
		if( selectedCarIndex != previousSelectedCarIndex ) {
			if( previousSelectedCarIndex != -1 ) {
				// The click sound and extra damping apply only to changes caused by swiping, not
				// to ones driven by a target.
				if( ! targetCar && ! movement ) {
					Game.instance.sound.whoop.Play();
					swipeSpeed *= swipeSpeedClickDecayRate;
				}
			}
		}
		
		// The total only resets on a new press, so once exceeded this stays true until the next
		// press.
		wasMovedSinceMouseDown = amountOfMovementSinceMouseDown > movementThresholdDegrees;
		
		Vector3 angleTween = pivot.localEulerAngles;
		angleTween.y += swipeSpeed;
		// With the button up the angle is pulled a fixed fraction toward the selected car;
		// LerpAngle takes the shorter way around 360 degrees.
		if( ! Input.GetMouseButton( 0 ) ) {
			float targetAngle = AngleForCarAtIndex( selectedCarIndex );
			angleTween.y = Mathf.LerpAngle( angleTween.y, targetAngle, selectionMagneticFactor );
		}
		pivot.localEulerAngles = angleTween;
		
		// Must run before previousSelectedCarIndex is updated, since it compares the two.
		CarChangeUpdate();
		
		previousSelectedCarIndex = selectedCarIndex;
		
		for( int i = 0; i < wheelCars.Length; i ++ ) {
			
			// Blinks every 0.125 seconds, each car's phase shifted by 0.02 seconds per index.
			bool blink = ( Mathf.Repeat( Time.time + ( i * 0.02f ), 0.25f ) > 0.125f );
			
			WheelCar wheelCar = wheelCars[ i ];
			
			// Unselected, unplayable cars use layer 21, while selected or playable cars use 15. A
			// crashed car in its blink phase switches to 21 if selected, else 20.
			int layer = 21;
			if( i == selectedCarIndex )
				layer = 15;
			if( wheelCar.IsPlayable() )
				layer = 15;
			if( wheelCar.crashed && blink ) {
				layer = i == selectedCarIndex ? 21 : 20;
			}
			// childObjects is filled in WheelCar.Start from GetComponentsInChildren, which
			// includes the car's own transform.
			for( int t = 0; t < wheelCar.childObjects.Length; t ++ ) {
				wheelCar.childObjects[t].gameObject.layer = layer;
			}
			
			wheelCar.zoomTarget = CalculateCarZoom( i, selectedCarIndex );
		}
	}

	public void CarChangeUpdate()
	{
		// A move to a lower index bumps the arrow positive; the two wrap cases between the first
		// and last index are flipped so crossing the seam keeps the direction of travel.
		if( selectedCarIndex != previousSelectedCarIndex ) {
			bool left = selectedCarIndex < previousSelectedCarIndex;
			if( selectedCarIndex == 0 && previousSelectedCarIndex == wheelCars.Length - 1 ) {
				// exception - wrapped right to left
				left = false;
			} else if( selectedCarIndex == wheelCars.Length - 1 && previousSelectedCarIndex == 0 ) {
				// exception - wrapped left to right
				left = true;
			}
			wheelArrowAngleOffset += wheelArrowBumpDegrees * ( left ? 1 : -1 );
		}
		// The offset loses 25% per frame, so a 20 degree bump drops to about 1.1 degrees after 10
		// frames.
		wheelArrowAngleOffset *= 0.75f;
		Vector3 arrowAngles = wheelArrow.localEulerAngles;
		arrowAngles.z = wheelArrowInitialAngle + wheelArrowAngleOffset;
		wheelArrow.localEulerAngles = arrowAngles;
	}

	public void TapBuy() {
		if( selectedCar ) {
			// Affordability is not rechecked here; the buy button's interactable flag comes from
			// IsBuyingAffordable. Ownership is saved together with the price.
			selectedCar.unlocked = true;
			if( ! Game.instance.debug ) {
				Game.instance.SpendCash( selectedCar.actualCar.unlockPrice );
			}
			
			AnalyticsHelper.LogSpendCash( "Buy Car", "Buy " + selectedCar.actualCar.characterID, selectedCar.actualCar.unlockPrice );
			
			AnalyticsHelper.LogUITap( "Buy Car" );
			
			Persistence.UnlockThing( selectedCar.actualCar.characterID, selectedCar.actualCar.unlockPrice );
			
			Game.instance.blitz.Flash();
			Game.instance.sound.carUnlock.Play();
			
			UpdateSelectedCarButtonsAndLabels();
			
			Game.instance.UpdateXP();
		}
	}
	
	public void TapRent() {
		if( selectedCar ) {
			// Rental is recorded only on the WheelCar field, with no Persistence call, and it also
			// clears any crash.
			selectedCar.rented = true;
			selectedCar.crashed = false;
			if( ! Game.instance.debug ) {
				Game.instance.SpendCash( selectedCar.actualCar.rentPrice );
			}
			
			AnalyticsHelper.LogSpendCash( "Rent Car", "Rent " + selectedCar.actualCar.characterID, selectedCar.actualCar.rentPrice );
			
			AnalyticsHelper.LogUITap( "Rent Car" );
			
			Game.instance.blitz.Flash();
			Game.instance.sound.carUnlock.Play();
			
			UpdateSelectedCarButtonsAndLabels();
			
			Game.instance.UpdateXP();
		}
	}
	
	public void TapFix() {
		if( selectedCar ) {
			// Clearing crashed first does not change the charge, because GetRemainingRepairPrice
			// reads timeUntilFixing, which stays as it was for both the spend and the log.
			selectedCar.crashed = false;
			Persistence.SetCarIsWrecked( selectedCar.actualCar.characterID, false );
			if( ! Game.instance.debug ) {
				Game.instance.SpendCash( selectedCar.GetRemainingRepairPrice() );
			}
			
			AnalyticsHelper.LogSpendCash( "Fix Car", "Fix " + selectedCar.actualCar.characterID, selectedCar.GetRemainingRepairPrice() );
			
			AnalyticsHelper.LogUITap( "Fix Car" );
			
			Game.instance.blitz.Flash();
			Game.instance.sound.carUnlock.Play();
			
			UpdateSelectedCarButtonsAndLabels();
		}
	}
	
	public void TapGO() {
		if( selectedCar ) {
			// An interstitial is attempted only when interstitials are on, set to show before
			// play, and the mission flow's firstCrash flag is set.
			if( Advertising.instance.usingInterstitials && Advertising.instance.interstitialType == AdType.InterstitialBeforePlay && MissionFlowManager.instance.firstCrash ) {
				Advertising.instance.AttemptInterstitial();
			}
			// The car ID and model are stored before Restart so the new run uses this car.
			Persistence.CurrentCarID = selectedCar.actualCar.characterID;
			Game.instance.car.SwitchModel( selectedCar.index );
			if( selectedCar.temporarilyUnlocked ) {
				Game.instance.ScheduleDailyLocalNotifications();
			}
			
			Game.instance.Restart( true, true );
			Game.instance.sound.click.Play();
		
			AnalyticsHelper.LogUITap( "GO" );
		}
	}
	
	public void UpdateSelectedCarButtonsAndLabels() {
		if( selectedCar ) {
			selectedCar.crashed = Persistence.GetCarIsWrecked( selectedCar.actualCar.characterID );
			// Remaining repair time is derived from time since the wreck; repairTime 600, 200
			// seconds elapsed and multiplier 1.5 leave 600 - 300 = 300 seconds. A negative result
			// lets WheelCar.Update clear a crashed car on its next frame.
			selectedCar.timeUntilFixing = selectedCar.actualCar.repairTime - ( Persistence.GetTimeSinceCarWreck( selectedCar.actualCar.characterID ) * Car.GetRepairSpeedMultiplier() );
			
			// Buy shows only for locked, non-rental cars in car selection that are neither
			// test-drive nor unlocked-on-finish cars.
			bool showBuyButton = ( ! selectedCar.unlocked && ! selectedCar.actualCar.rentalCar );
			buyButton.gameObject.SetActive( GameState.GetCurrentState() == GameStates.CarSelection && showBuyButton && ( ! selectedCar.temporarilyUnlocked ) && ( ! selectedCar.actualCar.unlockedOnFinish ) );
			buyButton.interactable = selectedCar.IsBuyingAffordable();
			buyPrice.text = selectedCar.actualCar.unlockPriceString;
			
			// Rent shows only for intact rental cars that are not yet rented, owned or
			// test-driven.
			rentButton.gameObject.SetActive( ! selectedCar.crashed && GameState.GetCurrentState() == GameStates.CarSelection && ( selectedCar.actualCar.rentalCar && ! selectedCar.rented ) && ! selectedCar.unlocked && ! selectedCar.temporarilyUnlocked );
			rentButton.interactable = selectedCar.IsRentingAffordable();
			rentPrice.text = selectedCar.actualCar.rentPriceString;
			
			// Fix shows for fixable crashed cars the player has access to: owned, all purchased,
			// or unlocked by finishing every track.
			fixButton.gameObject.SetActive( selectedCar.crashed && ( selectedCar.unlocked || PurchaseHelper.instance.allUnlocked || ( selectedCar.actualCar.unlockedOnFinish && Game.instance.allTracksUnlocked ) ) && selectedCar.fixable && GameState.GetCurrentState() == GameStates.CarSelection );
			fixButton.interactable = selectedCar.IsFixingAffordable();
			// Also refreshes the fix price label, but only if the price changed since it was last
			// written.
			selectedCar.UpdateRemainingRepairPriceString();
			
			// The XP badge appears only when the requirement is unmet and the car is not playable
			// by other means.
			xpBadge.SetActive( selectedCar.actualCar.minXP > Game.instance.xp && ( ! selectedCar.IsPlayable() ) );
			if( xpBadge.activeSelf ) {
				xpBadgeLabel.text = "XP\n" + selectedCar.actualCar.minXP;
			}
			
			
			if( selectedCar.actualCar.unlockedOnFinish && ( ! Game.instance.allTracksUnlocked ) && ( ! PurchaseHelper.instance.allUnlocked ) ) {
				unlockNotice.SetActive( true );
			} else {
				unlockNotice.SetActive( false );
			}
			
			// Having everything purchased overrides the buy and rent visibility set above.
			if( PurchaseHelper.instance.allUnlocked ) {
				buyButton.gameObject.SetActive( false );
				rentButton.gameObject.SetActive( false );
			}
			
			wastedNotice.SetActive( false );
			
			goButton.interactable = selectedCar.IsPlayable();
			
			// The ad-for-cash offer needs a visible but unaffordable buy or rent button, XP not
			// being the blocker, and an incentivized ad reported available.
			bool couldComeClose = !xpBadge.activeSelf && ( ( buyButton.gameObject.activeSelf && ! buyButton.interactable ) || ( rentButton.gameObject.activeSelf && ! rentButton.interactable ) );
			
			
			adForCashButton.gameObject.SetActive( couldComeClose && Heyzap.HZIncentivizedAd.IsAvailable() );
			
			GUIController gui = GUIController.instance;
			
			gui.carDescriptionText.text = selectedCar.actualCar.description;
			// Test-drive text replaces the description, and the panel is hidden whenever the text
			// is empty.
			if( selectedCar.temporarilyUnlocked ) {
				gui.carDescriptionText.text = "Test\ndrive";
			}
			gui.carDescriptionText.transform.parent.gameObject.SetActive( gui.carDescriptionText.text != string.Empty );
			
			if( ! selectedCar.IsPlayable() ) {
				MissionFlowManager.instance.HideIndicators();
			}
		}
	}

	public void OnEnable()
	{
	}
	public void OnDisable()
	{
	}



	public float AngleForCarAtIndex( int index ) {
		// Cars are evenly spaced at decreasing angles; with 8 cars and offset 0, index 2 sits at
		// -90 degrees.
		return -( index * 360f / wheelCars.Length ) + pivotOffset;
	}
	
	public int ClosestCarIndexforAngle( float angle ) {
		int currentFoundClosestCarIndex = -1;
		float angleDistanceAmount = 0;
		for( int i = 0; i < wheelCars.Length; i ++ ) {
			// Compares wrapped angular distance; ties keep the lower index, and -1 is returned
			// only for an empty array.
			float distance = Mathf.Abs( Mathf.DeltaAngle( angle, AngleForCarAtIndex( i ) ) );
			if( distance < angleDistanceAmount || currentFoundClosestCarIndex == -1 ) {
				angleDistanceAmount = distance;
				currentFoundClosestCarIndex = i;
			}
		}
		return currentFoundClosestCarIndex;
	}
	
	
	
	/// <summary>
	/// Steps apart on a ring of n; n = 8, a = 1, b = 7 gives min(6, 2) = 2.
	/// </summary>
	public static int WrappingDistance( int a, int b, int n ) {
		int r = Mathf.Abs( a - b );
		return Mathf.Min( r, n - r );
	}
	
	
	
	/// <summary>
	/// Order of preference: the stored current car if owned and intact, then the selected car if
	/// owned and intact. Unless cashModeSuggestsPurchase is set, it next tries the owned intact car
	/// nearest the selection, then the owned crashed car with the cheapest affordable repair. After
	/// that comes the cheapest affordable locked car, and finally the selected car.
	/// </summary>
	private WheelCar GetBestCar( bool cashModeSuggestsPurchase = false ) {
		
		// Indexes the array directly with the stored index, so that index must be within range.
		WheelCar currentCar = wheelCars[ Persistence.CurrentCarIndex ];
		
		if( currentCar && currentCar.unlocked && ! currentCar.crashed ) return currentCar;
		
		if( selectedCar && selectedCar.unlocked && ! selectedCar.crashed ) return selectedCar;
		
		if( ! cashModeSuggestsPurchase ) {
			// undamaged, closest unlocked car
			WheelCar preferred = null;
			int preferredRawDistance = 0;
			foreach( WheelCar car in wheelCars )
			{
				if( car.unlocked && ! car.crashed )
				{
					int d = WrappingDistance( car.index, selectedCarIndex, wheelCars.Length );
					if( d < preferredRawDistance || ! preferred )
					{
						preferredRawDistance = d;
						preferred = car;
					}
				}
			}
			if( preferred ) return preferred;
			
			// damaged, cheapest affordable fix
			WheelCar cheaperToRepair = null;
			float repairPriceToBeat = 0;
			
			foreach( WheelCar car in wheelCars )
			{
				if( car.unlocked && car.crashed && car.IsFixingAffordable() ) {
					// The <= means equal repair prices go to the later car in the array, unlike
					// the strict < used for distance and purchase price.
					if( car.GetRemainingRepairPrice() <= repairPriceToBeat || ! cheaperToRepair ) {
						repairPriceToBeat = car.GetRemainingRepairPrice();
						cheaperToRepair = car;
					}
				}
			}
			if( cheaperToRepair ) return cheaperToRepair;
		}
		
		// cheapest purchasable car
		WheelCar cheaperToBuy = null;
		float priceToBeat = 0;
		
		foreach( WheelCar car in wheelCars ) {
			if( ! car.unlocked && car.IsBuyingAffordable() ) {
				if( car.actualCar.unlockPrice < priceToBeat || ! cheaperToBuy ) {
					priceToBeat = car.actualCar.unlockPrice;
					cheaperToBuy = car;
				}
			}
		}
		
		if( cheaperToBuy ) return cheaperToBuy;
		
		return selectedCar;
	}

	public void SelectBestCar( bool instant ) {
		if( instant ) {
			// Unlike SetTargetCar, choosing the best car plays no whoosh sound.
			targetCarInstant = GetBestCar();
		} else {
			targetCar = GetBestCar();
		}
	}
	
	public void SelectRandomAvailableCar( bool instant ) {
		System.Collections.Generic.List<WheelCar> options = new System.Collections.Generic.List<WheelCar>();
		foreach( WheelCar candidate in wheelCars ) {
			if( candidate.IsPlayable() ) {
				options.Add( candidate );
			}
		}
		if( options.Count > 0 ) {
			// Integer Random.Range excludes its upper bound, so any index from 0 to Count - 1 can
			// be picked.
			SetTargetCar( options[ UnityEngine.Random.Range( 0, options.Count ) ], instant );
		} else {
			// With no playable car the selection stays as it is and the wrong sound plays.
			Game.instance.sound.wrong.Play();
		}
	}
	
	public void SetTargetCar( WheelCar newTargetCar, bool instant ) {
		
		if( instant ) {
			targetCarInstant = newTargetCar;
		} else {
			targetCar = newTargetCar;
		}
		
		// The whoosh plays only when the target differs from the current selection.
		if( newTargetCar != selectedCar ) {
			Game.instance.sound.menuWhoosh.Play();
		}
	}
	
	public void FixAllCars() {
		foreach( WheelCar wheelCar in wheelCars ) {
			// Only the in-memory flag changes; the next UpdateSelectedCarButtonsAndLabels reloads
			// crashed for the selected car from Persistence.
			wheelCar.crashed = false;
		}
	}
	
	public void UnlockPurchasedCars() {
		foreach( WheelCar wheelCar in wheelCars ) {
			// Overwrites unlocked from storage, so any car whose ID is not stored becomes locked.
			wheelCar.unlocked = Persistence.IsThingUnlocked( wheelCar.actualCar.characterID );
		}
	}
	
	private float CalculateCarZoom( int carIndex, int selectedCarIndex ) {
		int max = wheelCars.Length;
		int raw = Mathf.Abs( carIndex - selectedCarIndex );
		int offsetFromSelectedCar = Mathf.Min( raw, max - raw );
		float warp = 1.0f;
		// With warp 1, only the selected car (offset 0) gets cutoff 1 and scale 1.1; every other
		// car gets 0 and 0.9.
		float cutoff = Mathf.Max( 0, warp - offsetFromSelectedCar ) / warp;
		return Mathf.Lerp( 0.9f, 1.1f, cutoff );
	}
}
