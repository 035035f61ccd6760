// Stand-in for the Heyzap ads SDK: interstitial, video and rewarded (incentivized) ads, shown as a printed line.
using System;
using System.Collections.Generic;

public static class HeyzapAds {
	public const int FLAG_DISABLE_AUTOMATIC_FETCHING = 1;

	public static void start (string publisherId, int options) {
	}

	internal static void ResetScene () {
		HZInterstitialAd.Reset();
		HZVideoAd.Reset();
		HZIncentivizedAd.Reset();
	}
}

// One kind of ad: its display listener and the tags fetched and not yet shown.
public class HZAd<T> {
	private static readonly HashSet<string> fetched = new HashSet<string>();
	private static Action<string, string> listener;

	public static void setDisplayListener (Action<string, string> displayListener) {
		listener = displayListener;
	}

	public static void fetch (string tag) {
		fetched.Add(tag);
	}

	protected static bool IsFetched (string tag) {
		return fetched.Contains(tag);
	}

	// The ad is seen at once: "show", (rewarded only) "incentivized_result_complete", then "hide".
	public static void show (string tag) {
		fetched.Remove(tag);
		// HZVideoAd: "video".
		string kind = typeof(T).Name;
		Console.WriteLine("ad shown: " + kind.Substring(2, kind.Length - 4).ToLower() + " " + tag);
		Report("show", tag);
		if (typeof(T) == typeof(HZIncentivizedAd)) {
			Report("incentivized_result_complete", tag);
		}
		Report("hide", tag);
	}

	private static void Report (string state, string tag) {
		if (listener != null) {
			listener(state, tag);
		}
	}

	internal static void Reset () {
		fetched.Clear();
		listener = null;
	}
}

public class HZInterstitialAd : HZAd<HZInterstitialAd> {}

public class HZVideoAd : HZAd<HZVideoAd> {}

public class HZIncentivizedAd : HZAd<HZIncentivizedAd> {
	public static bool isAvailable (string tag) {
		return IsFetched(tag);
	}
}
