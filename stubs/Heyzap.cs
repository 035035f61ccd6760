// Stand-in for the Heyzap ads SDK: interstitial, video and rewarded (incentivized) ads, shown as a printed line.
using System;
using System.Collections.Generic;

public static class HeyzapAds {
	public const int FLAG_NO_OPTIONS = 0;
	public const int FLAG_DISABLE_AUTOMATIC_FETCHING = 1;

	public static void start (string publisherId, int options) {
	}

	internal static void ResetScene () {
		HZInterstitialAd.ads.Reset();
		HZVideoAd.ads.Reset();
		HZIncentivizedAd.ads.Reset();
	}
}

// One kind of ad: its display listener and the tags fetched and not yet shown.
internal class HZAdKind {
	private readonly string kind;
	private readonly HashSet<string> fetched = new HashSet<string>();
	internal Action<string, string> listener;

	internal HZAdKind (string kind) {
		this.kind = kind;
	}

	internal void Fetch (string tag) {
		fetched.Add(tag);
	}

	internal bool IsAvailable (string tag) {
		return fetched.Contains(tag);
	}

	// The ad is seen at once: "show", (rewarded only) "incentivized_result_complete", then "hide".
	internal void Show (string tag, bool rewarded) {
		fetched.Remove(tag);
		Console.WriteLine("ad shown: " + kind + " " + tag);
		Report("show", tag);
		if (rewarded) {
			Report("incentivized_result_complete", tag);
		}
		Report("hide", tag);
	}

	internal void Report (string state, string tag) {
		if (listener != null) {
			listener(state, tag);
		}
	}

	internal void Reset () {
		fetched.Clear();
		listener = null;
	}
}

public static class HZInterstitialAd {
	internal static readonly HZAdKind ads = new HZAdKind("interstitial");

	public static void setDisplayListener (Action<string, string> listener) {
		ads.listener = listener;
	}

	public static void fetch (string tag) {
		ads.Fetch(tag);
	}

	public static void show (string tag) {
		ads.Show(tag, false);
	}
}

public static class HZVideoAd {
	internal static readonly HZAdKind ads = new HZAdKind("video");

	public static void setDisplayListener (Action<string, string> listener) {
		ads.listener = listener;
	}

	public static void fetch (string tag) {
		ads.Fetch(tag);
	}

	public static void show (string tag) {
		ads.Show(tag, false);
	}
}

public static class HZIncentivizedAd {
	internal static readonly HZAdKind ads = new HZAdKind("incentivized");

	public static void setDisplayListener (Action<string, string> listener) {
		ads.listener = listener;
	}

	public static void fetch (string tag) {
		ads.Fetch(tag);
	}

	public static bool isAvailable (string tag) {
		return ads.IsAvailable(tag);
	}

	// Only a fetched ad is shown; otherwise the listener hears "failed".
	public static void show (string tag) {
		if (!ads.IsAvailable(tag)) {
			ads.Report("failed", tag);
			return;
		}
		ads.Show(tag, true);
	}
}
