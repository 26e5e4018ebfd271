// Stand-in for the Heyzap ads SDK (HeyzapAds, HZInterstitialAd, HZIncentivizedAd). No ad is
// downloaded: Fetch makes an ad available (a tag only labels the ad). Show on the next frames
// tells the display listener "show", "audio_starting", "audio_finished", the result (incentivized
// ads only: "incentivized_result_complete", the viewer watches to the end) and "hide"; the ad is
// then used up until fetched again. Showing with none available reports "failed". Interstitials
// are fetched by the SDK itself: at start and again after each one shown.
using System;
using UnityEngine;

namespace Heyzap
{
	public class HeyzapAds
	{
		public const int FLAG_NO_OPTIONS = 0;

		public static bool started { get; private set; }

		public static void Start(string publisherId, int options)
		{
			started = true;
			Debug.Log("HeyzapAds.Start");
			HZInterstitialAd.Fetch();
		}
	}

	public class HZShowOptions
	{
		public const string DEFAULT_TAG = "default";

		string tag = DEFAULT_TAG;
		public string Tag { get { return tag; } set { tag = string.IsNullOrEmpty(value) ? DEFAULT_TAG : value; } }
	}

	public class HZIncentivizedShowOptions : HZShowOptions
	{
		public string IncentivizedInfo { get; set; }
	}

	/// <summary>One ad kind's fetched ad and listener.</summary>
	class AdKind
	{
		readonly string kind;
		readonly bool incentivized;
		bool available;
		internal Action<string, string> listener;

		internal AdKind(string kind, bool incentivized) { this.kind = kind; this.incentivized = incentivized; }

		static string TagOf(string tag) { return string.IsNullOrEmpty(tag) ? HZShowOptions.DEFAULT_TAG : tag; }

		void Tell(string state, string tag)
		{
			if (listener != null)
				listener(state, tag);
		}

		internal bool IsAvailable(string tag) { return available; }

		internal void Fetch(string tag)
		{
			tag = TagOf(tag);
			available = true;
			Tell("available", tag);
		}

		internal void Show(string tag)
		{
			tag = TagOf(tag);
			if (!available)
			{
				Debug.Log(kind + ": no ad available (tag " + tag + ")");
				ServiceFrames.Later(1, () => Tell("failed", tag));
				return;
			}
			available = false;
			Debug.Log(kind + ": showing an ad (tag " + tag + ")");
			ServiceFrames.Later(1, () =>
			{
				Tell("show", tag);
				Tell("audio_starting", tag);
			});
			ServiceFrames.Later(2, () =>
			{
				Tell("audio_finished", tag);
				if (incentivized)
					Tell("incentivized_result_complete", tag);
				Tell("hide", tag);
				if (!incentivized)
					Fetch(null);
			});
		}
	}

	public class HZInterstitialAd
	{
		public delegate void AdDisplayListener(string state, string tag);

		static readonly AdKind ads = new AdKind("HZInterstitialAd", false);

		public static void SetDisplayListener(AdDisplayListener listener)
		{
			ads.listener = listener == null ? null : new Action<string, string>(listener);
		}

		public static bool IsAvailable() { return ads.IsAvailable(null); }
		public static bool IsAvailable(string tag) { return ads.IsAvailable(tag); }
		public static void Fetch() { ads.Fetch(null); }
		public static void Fetch(string tag) { ads.Fetch(tag); }
		public static void Show() { ads.Show(null); }
		public static void ShowWithOptions(HZShowOptions showOptions) { ads.Show(showOptions == null ? null : showOptions.Tag); }
	}

	public class HZIncentivizedAd
	{
		public delegate void AdDisplayListener(string state, string tag);

		static readonly AdKind ads = new AdKind("HZIncentivizedAd", true);

		public static void SetDisplayListener(AdDisplayListener listener)
		{
			ads.listener = listener == null ? null : new Action<string, string>(listener);
		}

		public static bool IsAvailable() { return ads.IsAvailable(null); }
		public static bool IsAvailable(string tag) { return ads.IsAvailable(tag); }
		public static void Fetch() { ads.Fetch(null); }
		public static void Fetch(string tag) { ads.Fetch(tag); }
		public static void Show() { ads.Show(null); }
		public static void ShowWithOptions(HZIncentivizedShowOptions showOptions) { ads.Show(showOptions == null ? null : showOptions.Tag); }
	}
}
