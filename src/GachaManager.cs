/*
 * Runs a timed prize wheel. A countdown, restored across sessions from the saved time of the last
 * claim, gates a button; tapping it picks a prize, switches to the wheel state and aims the wheel
 * at that prize's slot. Update counts down, shows or hides the gacha controls, plays cues and
 * highlights gift labels each frame. When the wheel finishes, Update calls Consume, which awards
 * currentItem, saves the claim and restarts the wait. Plant must run before each spin, because
 * both the target angle and the award read currentItem.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class GachaManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake so other scripts can reach the single manager without a reference.
	/// </summary>
	public static GachaManager instance;
	public bool debug;
	public bool hurry;
	/// <summary>
	/// InitWait resets to this after every claim, not only the first, so each wait is 360 seconds.
	/// </summary>
	public float firstWaitDuration = 6f * 60f; // 6 minutes
	/// <summary>
	/// The gacha slider slides in only once fewer than this many seconds remain, here the last 60.
	/// </summary>
	public float displayWaitDuration = 1f * 60f; // 1 minutes
	public float displayWaitDurationWithAd;
	public GachaItem currentItem;
	/// <summary>
	/// Indexed by gachasClaimedTotal, so the claim at count N uses entry N when it is set and can
	/// be given.
	/// </summary>
	public GachaItem [] forcedFirstItems;
	/// <summary>
	/// The order here is the order of wheel slots, since TapGacha turns an item's index into the
	/// wheel angle.
	/// </summary>
	public GachaItem [] regularItems;
	public GachaItem defaultItem;
	private int gachasClaimedSession;
	public int gachasClaimedTotal;
	
	public float timeUntilReady;
	public bool isReady;
	public float hurryPricePerSecond = 1f;
	
	public SlidingTransform gachaSlider;
	public SlidingTransform watchAdOfferSlider;
	public Button gachaButton;
	public Button watchAdToHurryGacha;
	public Text gachaTimer;
	public GameObject gachaBall;
	public GameObject pulseLabel;
	
	[Space(10)]
	public RiggedWheel wheel;
	public SlidingTransform wheelPivotSlider;
	public RotateSprite wheelPivotRotator;
	public Text [] giftLabels;
	public Color onColor;
	public Color midColor;
	public Color offColor;
	private int previousHighlightIndex;
	bool wheelWasStarted;
	
	public bool hurriedByAd;
	public bool hurriedByLevelUp;
	
	void Awake ()
	{
		instance = this;
		gachasClaimedTotal = Persistence.GachaCount;
		
		// Work out whether it should be ready at load
		InitWait();
		// InitWait sets the full 360 seconds, and the time since the last claim is then taken off.
		// For example, 100 seconds elapsed leaves 260 and an hour leaves 0; a negative gap from a
		// clock set back is clamped to the full 360.
		float secondsSince = Convert.ToSingle(DateTime.Now.Subtract(Persistence.LastGachaDrop).TotalSeconds);
		timeUntilReady = Mathf.Clamp(timeUntilReady - secondsSince, 0, timeUntilReady);
	}
	
	int previousSeconds;
	string previousTimerString;
	void Update ()
	{
		GameStates state = GameState.GetCurrentState();
		bool onWheel = state == GameStates.SpinTheWheel;
		// Uses the remaining time from before this frame's decrement.
		bool slideIn = (state == GameStates.CarSelection || onWheel) && (timeUntilReady < displayWaitDuration);
		
		timeUntilReady = Mathf.Max(0, timeUntilReady - Time.deltaTime);
		// isReady flips once per wait, and the flash and pop play only if the slider is showing at
		// that moment.
		if (timeUntilReady == 0 && !isReady)
		{
			isReady = true;
			if (slideIn)
			{
				Game.instance.blitz.Flash();
				Game.instance.sound.bubblePop.Play();
			}
		}
		
		if (!gachaSlider.isItIn && slideIn)
		{
			Game.instance.sound.menuWhoosh.Play();
		}
		gachaSlider.lanscapeOverride = !onWheel; // force gacha button out of the way when we're spinning the wheel. on ipad on free roam.
		gachaSlider.isItIn = slideIn;
		
		if (state == GameStates.SpinTheWheel && Input.GetMouseButtonDown(0) && !wheelWasStarted)
		{
			Game.instance.sound.ratchet.Play();
		}
		
		// Each property is written only when it differs, rather than on every frame.
		if (gachaButton.interactable != isReady)
		{
			gachaButton.interactable = isReady;
		}
		if (gachaTimer.gameObject.activeSelf != (!isReady && slideIn))
		{
			gachaTimer.gameObject.SetActive((!isReady && slideIn));
		}
		if (watchAdToHurryGacha.gameObject.activeSelf != (!isReady && slideIn))
		{
			watchAdToHurryGacha.gameObject.SetActive((!isReady && slideIn));
		}
		if (watchAdToHurryGacha.interactable != Heyzap.HZIncentivizedAd.IsAvailable())
		{
			watchAdToHurryGacha.interactable = Heyzap.HZIncentivizedAd.IsAvailable();
		}
		
		if (gachaTimer.gameObject.activeSelf)
		{
			UpdateTimerString();
		}
		
		gachaBall.SetActive(slideIn && !isReady && !onWheel);
		pulseLabel.SetActive(slideIn && isReady && !onWheel);
		
		// Wheel
		wheel.interactable = onWheel;
		wheelPivotSlider.isItIn = onWheel;
		wheelPivotRotator.rotate = !onWheel;
		// Moves the scale a fraction 10 × deltaTime of the way each frame, easing toward 2.5 on
		// the wheel and 1 elsewhere.
		wheelPivotSlider.transform.localScale = Mathf.Lerp(wheelPivotSlider.transform.localScale.x, onWheel ? 2.5f : 1, 10 * Time.deltaTime) * Vector3.one;
		
		// Catches the frame on which the wheel starts, using the value saved from the previous
		// frame.
		if (!wheelWasStarted && wheel.started)
		{
			Game.instance.sound.bombThrow.Play();
		}
		wheelWasStarted = wheel.started;
		if (onWheel && wheel.started && wheel.finished)
		{
			// The state change comes before Consume so that a TryAgain, which calls TapGacha, no
			// longer finds the SpinTheWheel state and can start a new spin.
			GameState.GoTo(GameStates.CarSelection);
			Consume();
		}
		
		// Gift labels
		int currentHighlightIndex = Mathf.RoundToInt(giftLabels.Length * Mathf.Repeat(-wheel.transform.localEulerAngles.z, 360) / 360) % giftLabels.Length;
		if (currentHighlightIndex != previousHighlightIndex)
		{
			previousHighlightIndex = currentHighlightIndex;
			Game.instance.sound.click.Play();
		}
		for (int t = 0; t < giftLabels.Length; t++)
		{
			if (giftLabels[t].gameObject.activeSelf != onWheel)
			{
				giftLabels[t].gameObject.SetActive(onWheel);
			}
			if (onWheel)
			{
				// Before the spin every label is midColor; once it starts, only the label under
				// the pointer is lit.
				giftLabels[t].color = wheel.started ? (t == currentHighlightIndex ? onColor : offColor) : midColor;
			}
		}
		
		// A one-shot flag that can be set from the inspector; it is cleared before use so it fires
		// once.
		if (hurry)
		{
			hurry = false;
			Hurry();
		}
	}
	
	int GetHurryPrice()
	{
		// Rounds down; for example, 90.7 seconds at 1 per second costs 90.
		return Mathf.FloorToInt(timeUntilReady * hurryPricePerSecond);
	}
	
	/// <summary>
	/// Also clears the hurried flags, which Consume reports with each claim.
	/// </summary>
	public void InitWait ()
	{
		hurriedByAd = false;
		hurriedByLevelUp = false;
		isReady = false;
		timeUntilReady = firstWaitDuration;
	}
	
	public void Plant()
	{
		// The index check comes before the lookup, and an empty entry converts to false.
		bool useForcedItem = gachasClaimedTotal < forcedFirstItems.Length && forcedFirstItems[gachasClaimedTotal];
		if (useForcedItem)
		{
			currentItem = forcedFirstItems[gachasClaimedTotal];
			// A forced car prize that can't be given right now falls through to a random pick from
			// the pool.
			if (currentItem.type == GachaItemTypes.UnlockCar && !NewCarGiftAvailable())
			{
				useForcedItem = false;
			}
			else if (currentItem.type == GachaItemTypes.TestDrive && !TestDriveGiftAvailable())
			{
				useForcedItem = false;
			}
		}
		
		if (!useForcedItem)
		{
			// Build a list of the relative gift chances
			List<GachaItem> itemPool = new List<GachaItem>();
			foreach (GachaItem item in regularItems)
			{
				// Only one try again can happen consecutively
				if (!currentItem || currentItem.type != GachaItemTypes.TryAgain || item.type != GachaItemTypes.TryAgain)
				{
					// Each item is added occurenceMultiplier times, which makes it a weight:
					// multipliers 3 and 1 give odds of 75% and 25%, and 0 means the item is never
					// picked.
					for (int t = 0; t < item.occurenceMultiplier; t++)
					{
						itemPool.Add(item);
					}
				}
			}
			
			// Select an item at random
			if (itemPool.Count > 0)
			{
				currentItem = itemPool[UnityEngine.Random.Range(0, itemPool.Count)];
			}
			else
			{
				// Used only when every item was left out or had a weight of 0.
				currentItem = defaultItem;
			}
		}
	}
	
	public void Consume()
	{
		// Stays empty for cash, repairs and try again; only car prizes return a description.
		string desc = string.Empty;
		
		// Award the thing!
		switch (currentItem.type)
		{
			case GachaItemTypes.Cash:
				Game.instance.ReceiveCash(currentItem.value, false, false);
				break;
			case GachaItemTypes.TestDrive:
				desc = AwardTestDrive();
				break;
			case GachaItemTypes.UnlockCar:
				desc = AwardFreeUnlock();
				break;
			case GachaItemTypes.FullRepairs:
				AwardFullRepairs();
				break;
		}
		
		bool wasTryAgain = currentItem.type == GachaItemTypes.TryAgain;
		bool wasCash = currentItem.type == GachaItemTypes.Cash;
		
		gachasClaimedSession ++;
		gachasClaimedTotal ++;
		// Awake reads both values to restore the count and the remaining wait.
		Persistence.GachaCount = gachasClaimedTotal;
		Persistence.LastGachaDrop = DateTime.Now;
		
		if (desc != string.Empty)
		{
			desc = " - " + desc;
		}
		AnalyticsHelper.LogGachaSpin(currentItem.friendlyName, currentItem.friendlyName + desc, hurriedByAd, hurriedByLevelUp, gachasClaimedTotal);
		
		InitWait();
		// Notifications are scheduled only from the second claim onward.
		if (gachasClaimedTotal > 1)
		{
			Game.instance.ScheduleDailyLocalNotifications();
		}
		
		Game.instance.blitz.Flash();
		
		if (wasTryAgain)
		{
			// Clears the wait silently and spins again at once, so a try again costs no waiting.
			Hurry(false);
			TapGacha();
		}
		else if (wasCash)
		{
			Game.instance.sound.moneyPickup.Play();
		}
		else
		{
			Game.instance.sound.carUnlock.Play();
		}
	}
	
	public void Hurry(bool withFeedback = true)
	{
		timeUntilReady = 0;
		if (withFeedback)
		{
			Game.instance.blitz.Flash();
			Game.instance.sound.finishLevel.Play();
		}
	}
	
	/// <summary>
	/// Uses the same filter as AwardFreeUnlock and returns on the first match. With forGood false,
	/// XP is ignored, which is the test-drive case.
	/// </summary>
	bool NewCarGiftAvailable(bool forGood = true, int xpConcession = 0)
	{
		for (int t = 0; t < WheelCarSelector.instance.wheelCars.Length; t++)
		{
			WheelCar wheelCar = WheelCarSelector.instance.wheelCars[t];
			bool available = !wheelCar.unlocked &&
				!wheelCar.temporarilyUnlocked &&
				!wheelCar.rented &&
				!wheelCar.actualCar.rentalCar &&
				!wheelCar.crashed &&
				!wheelCar.actualCar.unlockedOnFinish;
			if (forGood)
			{
				// xpConcession lets a car that many XP above the player count here. AwardFreeUnlock
				// checks against the exact XP, so the default concedes none.
				available &= (wheelCar.actualCar.minXP <= Game.instance.xp + xpConcession);
			}
			if (available)
			{
				return true;
			}
		}
		return false;
	}
	bool TestDriveGiftAvailable()
	{
		return NewCarGiftAvailable(false);
	}
	/// <summary>
	/// Picks at random among eligible cars. A lasting unlock is saved and XP is updated; a test
	/// drive only marks the car as temporarily unlocked. Returns the car's characterID, or the text
	/// "null" when none qualify, which then appears in the analytics description.
	/// </summary>
	public string AwardFreeUnlock(bool forGood = true)
	{
		Game game = Game.instance;
		WheelCarSelector selector = WheelCarSelector.instance;
		// Build a list of the cars that haven't been unlocked yet and are <= game.xp
		List<WheelCar> availableToAward = new List<WheelCar>();
		foreach (WheelCar wheelCar in selector.wheelCars)
		{
			bool available = !wheelCar.unlocked &&
				!wheelCar.temporarilyUnlocked &&
				!wheelCar.rented &&
				!wheelCar.actualCar.rentalCar &&
				!wheelCar.crashed &&
				!wheelCar.actualCar.unlockedOnFinish;
			if (forGood)
			{
				available &= (wheelCar.actualCar.minXP <= game.xp);
			}
			if (available)
			{
				availableToAward.Add(wheelCar);
			}
		}
		
		
		if (availableToAward.Count > 0)
		{
			WheelCar wheelCarToAward = availableToAward[UnityEngine.Random.Range(0, availableToAward.Count)];
			if (forGood)
			{
				wheelCarToAward.unlocked = true;
				Persistence.UnlockThing(wheelCarToAward.actualCar.characterID, wheelCarToAward.actualCar.unlockPrice);
				game.UpdateXP();
			}
			else
			{
				wheelCarToAward.temporarilyUnlocked = true;
			}
			selector.targetCar = wheelCarToAward;
			selector.UpdateSelectedCarButtonsAndLabels();
			
			return wheelCarToAward.actualCar.characterID;
		}
		else
		{
			print("No car available to award!");
			return "null";
		}
	}
	
	public string AwardTestDrive()
	{
		return AwardFreeUnlock(false);
	}
	
	public void AwardFullRepairs()
	{
		WheelCarSelector selector = WheelCarSelector.instance;
		
		// Clears the wrecked flag in saved data for every car on the selector.
		foreach (WheelCar wheelCar in selector.wheelCars)
		{
			Persistence.SetCarIsWrecked(wheelCar.actualCar.characterID, false);
		}
		selector.UpdateSelectedCarButtonsAndLabels();
	}
	
	void UpdateTimerString()
	{
		// Rounds up, so 125.3 seconds shows as 2 minutes 6 seconds, and 0.2 shows 1 rather than 0.
		// The string is rebuilt only when the second changes.
		int currentSeconds = Mathf.CeilToInt(timeUntilReady);
		if (currentSeconds != previousSeconds)
		{
			previousSeconds = currentSeconds;
			int s = currentSeconds % 60;
			int m = currentSeconds / 60;
			previousTimerString = ScoreDisplay.Int2LCD(m, 2) + (((s % 2) == 0) ? ":" : ":") + ScoreDisplay.Int2LCD(s, 2);
			gachaTimer.text = previousTimerString;
		}
	}
	
	public void TapGacha()
	{
		// Taps during a spin are ignored, so the prize can't be redrawn mid-spin.
		if (GameState.GetCurrentState() != GameStates.SpinTheWheel)
		{
			Plant();
			GameState.GoTo(GameStates.SpinTheWheel);
			wheel.started = false;
			wheel.finished = false;
			
			// Look up the new target angle
			for (int t = 0; t < regularItems.Length; t++)
			{
				if (currentItem == regularItems[t])
				{
					// Slot t of N sits at -(t / N × 360); for example, t = 2 of 8 gives -90. An
					// item not in regularItems matches no slot and leaves angleTarget as it was.
					wheel.angleTarget = -(((float)t / regularItems.Length) * 360f);
				}
			}
			Game.instance.sound.menuWhoosh.Play();
		}
	}
}
