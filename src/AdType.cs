/// <summary>
/// Names the ad placements, from continue and cash offers to interstitials.
/// </summary>
public enum AdType
{
	ContinueAd,
	CashAd,
	HurryAd,
	InterstitialAd,
	BonusPotatoInterstitial,
	InterstitialAfterPlay,
	InterstitialBeforePlay
}
