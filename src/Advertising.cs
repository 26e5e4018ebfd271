/*
 * Runs the continue-after-game-over offers (a rewarded ad or a cash payment), the rewarded ads for
 * cash and for hurrying, and interstitials paced by total play time, all through the Heyzap SDK.
 * Start registers listeners that send rewarded-ad results to FinishWatchingIncentivizedAd. Each
 * Tap method records adType before showing an ad, so that result handler knows which reward to
 * grant. InitShouldAllowContinue must run when a run ends, because it sets the flags and countdown
 * that Update reads each frame to slide the two continue panels and shrink the countdown bar.
 */
using UnityEngine;

public class Advertising : MonoBehaviour
{
	public static Advertising instance;

	public float adToContinueTime = 10;
	public float adToContinueTimeRemaining;
	public float timeElapseMultiplier = 1f;
	public bool shouldAllowContinue;
	public float minCourseProgress = 2f;
	public bool canShowAd;
	public float maxAdsInARow = 1;
	public float maxAdContinuesInARow = 2;
	public float maxContinuesInARow = 3;
	public AdType adType;
	public int adsWatchedInARow, continuesInARow;

	//Interstitials.
	public bool usingInterstitials = false;
	public int showInterstitialAfterResetCount = 3;
	public AdType interstitialType;
	public int[] interstitialDelays;
	public int minLvlForAdvanceInterstitial = 2;
	
	void Awake ()
	{
		instance = this;
	}

	void Start ()
	{
		// Ads are only set up in the free version; the paid build skips every listener and fetch.
		if(Game.IsFreeVersion())
		{
			Heyzap.HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID",Heyzap.HeyzapAds.FLAG_NO_OPTIONS);
			Heyzap.HZInterstitialAd.AdDisplayListener listener = delegate(string adState, string adTag)
			{
				// Interstitial closing or failing hides the wait panel that ShowInterstitialAd
				// turned on, and audio is paused only while the ad itself plays sound.
				if (adState.Equals("show"))
				{
				}
				if (adState.Equals("hide"))
				{
					GUIController.instance.pleaseWaitPanel.SetActive(false);
				}
				if (adState.Equals("failed"))
				{
					GUIController.instance.pleaseWaitPanel.SetActive(false);
				}
				if (adState.Equals("available"))
				{
				}
				if (adState.Equals("fetch_failed"))
				{
				}
				if (adState.Equals("audio_starting"))
				{
					AudioListener.pause = true;
				}
				if (adState.Equals("audio_finished"))
				{
					AudioListener.pause = false;
				}
			};
			Heyzap.HZInterstitialAd.SetDisplayListener(listener);
			
			// Complete and incomplete results both go through FinishWatchingIncentivizedAd, so the
			// counters and the next fetch happen either way.
			Heyzap.HZIncentivizedAd.AdDisplayListener incentivizedListener = delegate(string adState, string adTag)
			{
				if (adState.Equals("incentivized_result_complete"))
				{
					FinishWatchingIncentivizedAd(true);
				}
				if (adState.Equals("incentivized_result_incomplete"))
				{
					FinishWatchingIncentivizedAd(false);
				}
				if (adState.Equals("available"))
				{
				}
			};
			Heyzap.HZIncentivizedAd.SetDisplayListener(incentivizedListener);
			FetchIncentivizedAd();
			
			if(usingInterstitials)
			{
				// Splits players into two groups by the parity of their analytics partition id,
				// each seeing a different interstitial type.
				interstitialType = AnalyticsHelper.instance.randomPartitionId % 2 == 0 ? AdType.BonusPotatoInterstitial : AdType.InterstitialAd;
			}
		}
	}

	void Update ()
	{
		GUIController gui = GUIController.instance;
		GameStates gameState = GameState.GetCurrentState();

		// Counts down toward zero and never below, scaled by timeElapseMultiplier.
		adToContinueTimeRemaining = Mathf.Max(0, adToContinueTimeRemaining - Time.deltaTime * timeElapseMultiplier);

		//Continue with watch ad button
		bool continuePanelsActive = gameState != GameStates.Play;
		if(gui.watchAdContinueSlidingTransform.gameObject.activeSelf != continuePanelsActive)
			gui.watchAdContinueSlidingTransform.gameObject.SetActive(continuePanelsActive);

		if(gui.payCashContinueSlidingTransform.gameObject.activeSelf != continuePanelsActive)
			gui.payCashContinueSlidingTransform.gameObject.SetActive(continuePanelsActive);

		bool wasSlidIn =  gui.watchAdContinueSlidingTransform.isItIn;
		// The ad-continue panel slides in only while the game is over, a continue is allowed, an
		// ad can be shown and the countdown has time left, so it slides out by itself when the
		// timer hits zero.
		gui.watchAdContinueSlidingTransform.isItIn = gameState == GameStates.GameOver && shouldAllowContinue && canShowAd && adToContinueTimeRemaining > 0;
		if(gui.watchAdContinueSlidingTransform.isItIn != wasSlidIn)
			Game.instance.sound.whoop.Play();

		Vector3 newScale = Vector3.one;
		// Bar width is the remaining fraction; for example, with adToContinueTime 10 and 4 seconds
		// left the bar is at 0.4 scale.
		newScale.x = adToContinueTimeRemaining / adToContinueTime;
		gui.timeRemainingBar.localScale = newScale;

		//Continue with cash
		wasSlidIn = gui.payCashContinueSlidingTransform.isItIn;
		gui.payCashContinueSlidingTransform.isItIn = gameState == GameStates.GameOver && shouldAllowContinue;
		// The cash label and button are refreshed when the panel first slides in, or when a
		// purchase has added cash, so affordability reflects the current stash.
		if(!wasSlidIn && gui.payCashContinueSlidingTransform.isItIn || PurchaseHelper.instance.newCashObtained)
		{
			InitCashContinue();
			PurchaseHelper.instance.newCashObtained = false;
		}
		if(gui.payCashContinueSlidingTransform.isItIn != wasSlidIn)
			Game.instance.sound.whoop.Play();
	}

	public void InitShouldAllowContinue()
	{
		var game = Game.instance;
		bool allow = true;

		// A continue needs more than minCourseProgress of course progress and fewer than
		// maxContinuesInARow continues; for example, progress 3 with 1 continue passes when the
		// limits are 2 and 3.
		allow &= game.car.courseProgress > minCourseProgress;
		allow &= continuesInARow < maxContinuesInARow;
		
		if(allow)
		{
			// The ad option additionally needs the free version, a loaded rewarded ad, and counts
			// under the separate ad limits; otherwise the countdown starts at 0 so the ad panel
			// stays hidden.
			canShowAd = Game.IsFreeVersion();
			canShowAd &= Heyzap.HZIncentivizedAd.IsAvailable();
			canShowAd &= adsWatchedInARow < maxAdsInARow;
			canShowAd &= continuesInARow < maxAdContinuesInARow;
			adToContinueTimeRemaining = canShowAd ? adToContinueTime : 0;
			InitCashContinue();
		}
		shouldAllowContinue = allow;
	}

	public void InitCashContinue()
	{
		var gui = GUIController.instance;
		int cost = GetContinueCashPrice();
		gui.payCashContinueText.text = GUIController.Convert01sToLetters("Pay " + cost + "$ to continue");
		// The button is only clickable when the stashed cash covers the price.
		gui.payCashContinueButton.interactable = cost <= Persistence.StashedCash;
	}

	public void TapWatchAdToContinue()
	{
		adType = AdType.ContinueAd;
		AnalyticsHelper.LogWatchRewardedAdStart(adType);
		Heyzap.HZIncentivizedShowOptions options = new Heyzap.HZIncentivizedShowOptions();
		options.Tag = adType.ToString();
		Heyzap.HZIncentivizedAd.ShowWithOptions(options);
		AudioListener.pause = true;
		GUIController.instance.pleaseWaitPanel.SetActive(true);
	}

	public void TapWatchAdForCash()
	{
		adType = AdType.CashAd;
		AnalyticsHelper.LogWatchRewardedAdStart(adType);
		Heyzap.HZIncentivizedShowOptions options = new Heyzap.HZIncentivizedShowOptions();
		options.Tag = adType.ToString();
		Heyzap.HZIncentivizedAd.ShowWithOptions(options);
		AudioListener.pause = true;
		GUIController.instance.pleaseWaitPanel.SetActive(true);
	}
	
	public void TapWatchAdToHurry()
	{
		adType = AdType.HurryAd;
		AnalyticsHelper.LogWatchRewardedAdStart(adType);
		Heyzap.HZIncentivizedShowOptions options = new Heyzap.HZIncentivizedShowOptions();
		options.Tag = adType.ToString();
		Heyzap.HZIncentivizedAd.ShowWithOptions(options);
		AudioListener.pause = true;
		GUIController.instance.pleaseWaitPanel.SetActive(true);
	}
	
	public void TapContinueForCash()
	{
		Game.instance.SpendCash(GetContinueCashPrice());
		AnalyticsHelper.LogSpendCash("Continue Playing","LVL" + Persistence.LVL + " continue",GetContinueCashPrice());
		Game.instance.blitz.Flash();
		Game.instance.sound.moneyPickup.Play();
		
		Game.instance.Revive();
		Game.instance.sound.click.Play();
	}

	public void TapUnlockTrackForCash()
	{
		Game.instance.SpendCash(GetTrackUnlockPrice());
		Persistence.LVL ++;
		AnalyticsHelper.LogSpendCash("Unlock Track","LVL" + Persistence.LVL + " unlock",GetTrackUnlockPrice());
		Game.instance.lvl = Persistence.LVL;
		GUIController.instance.UpdateActionTypePanel(true);
		TrackSelectionManager.instance.IncrementTrack(0, true);
		Game.instance.blitz.Flash();
		Game.instance.sound.click.Play();
		Game.instance.sound.finishLevel.Play();
	}

	public void FinishWatchingIncentivizedAd(bool complete)
	{
		AudioListener.pause = false;
		GUIController.instance.pleaseWaitPanel.SetActive(false);
		if(complete)
		{
			// A completed rewarded ad also counts as the last interstitial time, which delays the
			// next interstitial in AttemptInterstitial.
			Persistence.LastInterstitialPlayTime = Persistence.TotalPlayTime;
			if(adType == AdType.ContinueAd)
			{
				Game.instance.Revive();
				Game.instance.continueCount++;
			}
			else if(adType == AdType.HurryAd)
			{
				GachaManager.instance.Hurry(true);
				GachaManager.instance.hurriedByAd = true;
			}
			else if(adType == AdType.CashAd)
			{
				Game.instance.ReceiveCash(GetWatchAdCashReward());
			}
		}
		// Zeroing the countdown slides the ad-continue panel out whatever the result.
		adToContinueTimeRemaining = 0;
		adsWatchedInARow ++;
		if(adType == AdType.ContinueAd)
		{
			Persistence.ContinueAdsWatchedTotal ++;
		}
		else if(adType == AdType.HurryAd)
		{
			Persistence.HurryAdsWatchedTotal ++;
		}
		else if(adType == AdType.CashAd)
		{
			Persistence.CashAdsWatchedTotal ++;
		}
		AnalyticsHelper.LogWatchRewardedAdEnd(adType, complete);
		AnalyticsHelper._LogWatchAdToContinue(adsWatchedInARow, Persistence.ContinueAdsWatchedTotal, complete);
		// Requests the next rewarded ad so IsAvailable can be true again later.
		FetchIncentivizedAd();
	}
	
	public static void FetchIncentivizedAd()
	{
		if(!Game.IsFreeVersion()) return;
		Heyzap.HZIncentivizedAd.Fetch();
	}

	/// <summary>
	/// Treats interstitialDelays as consecutive gaps, with the last gap repeating forever, and
	/// shows an ad only when the current play time has entered a later gap than the last ad time.
	/// </summary>
	public void AttemptInterstitial()
	{
		var playTime = Persistence.TotalPlayTime;
		var lastPlayTime = Persistence.LastInterstitialPlayTime;
		print("Attempt Interstitial (@" + playTime + "s, last was @" + lastPlayTime + "s)");
		
		int indexForPlayTime = -1;
		int indexForLastPlayTime = -1;
		int currTimeAccumulator = 0;
		int i = 0;
		
		// For example, delays [60,120], last ad at 50s and play time 200s: the boundaries are 60,
		// 180, then 300 (the last gap reused), so the last ad is in slot 0 and now is slot 2. Slot
		// 2 is greater than 0, so an ad is shown if one is loaded.
		while(indexForPlayTime < 0 || indexForLastPlayTime < 0)
		{
			int realIndexClamped = Mathf.Clamp(i, 0, interstitialDelays.Length - 1);
			currTimeAccumulator += interstitialDelays[realIndexClamped];
			
			if(indexForPlayTime < 0 && playTime < currTimeAccumulator)
			{
				indexForPlayTime = i;
			}
			if(indexForLastPlayTime < 0 && lastPlayTime < currTimeAccumulator)
			{
				indexForLastPlayTime = i;
			}
			
			i ++;
		}
		print("(" + indexForLastPlayTime + "/" + indexForPlayTime + ")");
		if(indexForPlayTime > indexForLastPlayTime && Heyzap.HZInterstitialAd.IsAvailable())
		{
			// Recording the time before showing means the same slot cannot trigger a second
			// interstitial.
			Persistence.LastInterstitialPlayTime = playTime;
			ShowInterstitialAd();
		}
	}
	
	public static void ShowInterstitialAd()
	{
		if(!Game.IsFreeVersion()) return;
		print("Show Interstitial Ad");
		Persistence.InterstitialAdsWatchedTotal ++;
		AudioListener.pause = true;
		GUIController.instance.pleaseWaitPanel.SetActive(true);
		Heyzap.HZInterstitialAd.Show ();
		AnalyticsHelper.LogWatchInterstitialAd();
	}

	public static int GetContinueCashPrice()
	{
		return 500;
	}

	public static int GetWatchAdCashReward()
	{
		return 250;
	}
	
	public static int GetTrackUnlockPrice()
	{
		return 3600;
	}
}
