// Stand-in for the PlayHaven SDK: no content is ever available; its answers come between frames (PluginState.Frame).
using System;
using System.Collections.Generic;

public static class Playhaven {

	public static void init (string token, string secret, object options) {
	}

	public static void requestAppOpen () {
	}

	public static void getContentBadgeNumber (string placement) {
		PlayhavenManager.Queue(() => PlayhavenManager.BadgeCountRequestSucceeded(0));
	}

	public static void sendContentRequest (string placement) {
		PlayhavenManager.Queue(() => PlayhavenManager.ContentRequestFailed(placement, "no content"));
	}

	public static void sendContentRequest (string placement, bool showsOverlayImmediately, bool shouldAnimate, object options) {
		sendContentRequest(placement);
	}
}

public static class PlayhavenManager {
	private static readonly List<Action> pending = new List<Action>();

	public static event Action<int> badgeCountRequestSucceededEvent;
	public static event Action<string, string> contentRequestFailedEvent;
	// Never raised: a badge count never fails and no content is ever shown to be dismissed.
#pragma warning disable 414
	public static event Action<string> badgeCountRequestFailedEvent;
	public static event Action<string, string> contentDismissedEvent;
#pragma warning restore 414

	internal static void Queue (Action answer) {
		pending.Add(answer);
	}

	internal static void Deliver () {
		if (pending.Count == 0) {
			return;
		}
		Action[] answers = pending.ToArray();
		pending.Clear();
		foreach (Action answer in answers) {
			answer();
		}
	}

	internal static void BadgeCountRequestSucceeded (int badgeCount) {
		if (badgeCountRequestSucceededEvent != null) {
			badgeCountRequestSucceededEvent(badgeCount);
		}
	}

	internal static void ContentRequestFailed (string placement, string error) {
		if (contentRequestFailedEvent != null) {
			contentRequestFailedEvent(placement, error);
		}
	}

	// The old scene's handlers and answers go with it.
	internal static void ResetScene () {
		pending.Clear();
		badgeCountRequestSucceededEvent = null;
		badgeCountRequestFailedEvent = null;
		contentRequestFailedEvent = null;
		contentDismissedEvent = null;
	}
}
