// Stand-in for UniRate (the "rate this app" prompt): there is never a network here.
using System;

public class UniRate {
	private static UniRate instance;

	public static UniRate Instance {
		get {
			if (instance == null) {
				instance = new UniRate();
			}
			return instance;
		}
	}

	public void RateIfNetworkAvailable () {
		Console.WriteLine("rate us: no network is available");
	}
}
