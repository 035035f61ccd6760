// Stand-in for the Android Native / Google Play plug-in: singletons, sign-in, leaderboards, billing (answers unpaid), popups, analytics, notifications, mail.
using System;
using System.Collections.Generic;
using UnionAssets.FLE;

public abstract class SA_Singleton<T> : EventDispatcher where T : SA_Singleton<T>, new() {
	private static T _instance;

	public static T instance {
		get {
			if (_instance == null) {
				_instance = new T();
			}
			return _instance;
		}
	}
}

// Per-scene state of the plug-in stand-ins; EngineLoop.Reset calls ResetScene, EngineLoop.Frame calls Frame.
public static class PluginState {

	// A new start of the app: no popups, ads, notifications, sign-in or listeners of the old scene;
	// billing unpaid again. Google Play scores and achievements stay (they live on the server).
	public static void ResetScene () {
		AndroidPopup.ResetScene();
		AndroidNotificationManager.scheduled.Clear();
		GooglePlayConnection.state = GPConnectionState.STATE_DISCONNECTED;
		GooglePlayConnection.instance.ClearListeners();
		GooglePlayManager.instance.ClearListeners();
		// The billing listeners stay: the game adds them once per process (AppEventHandler.InitBilling).
		AndroidInAppPurchaseManager.instance.AnswerPaidForTests(false);
		HeyzapAds.ResetScene();
		PlayhavenManager.ResetScene();
		I2.Loc.LocalizationManager.ResetScene();
		UIButton.current = null;
	}

	// As on a fresh device: also forgets the Google Play scores and achievements.
	public static void ResetAll () {
		ResetScene();
		GooglePlayManager.instance.ClearAccount();
	}

	// Native callbacks arrive between frames (PlayHaven's answers).
	public static void Frame () {
		PlayhavenManager.Deliver();
	}
}

// Sign-in: succeeds at once as a local player.
public enum GPConnectionState { STATE_UNCONFIGURED, STATE_DISCONNECTED, STATE_CONNECTING, STATE_CONNECTED }

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection> {
	public static GPConnectionState state = GPConnectionState.STATE_DISCONNECTED;

	public void connect () {
		if (state == GPConnectionState.STATE_CONNECTED) {
			return;
		}
		state = GPConnectionState.STATE_CONNECTED;
		Console.WriteLine("google play: signed in as local player");
		dispatch("player_connected");
	}
}

public enum GPBoardTimeSpan { ALL_TIME, WEEK, TODAY }

public enum GPCollectionType { GLOBAL, FRIENDS }

public class GooglePlayResult {
	public bool isSuccess;

	public GooglePlayResult (bool isSuccess) {
		this.isSuccess = isSuccess;
	}
}

public class GPScore {
	public long score;
}

public class GPLeaderBoard {
	public string id;
	private readonly Dictionary<string, long> scores;

	internal GPLeaderBoard (string id, Dictionary<string, long> scores) {
		this.id = id;
		this.scores = scores;
	}

	// The best score submitted to this board, or null when none was.
	public GPScore GetCurrentPlayerScore (GPBoardTimeSpan timeSpan, GPCollectionType collection) {
		long score;
		if (!scores.TryGetValue(id, out score)) {
			return null;
		}
		return new GPScore { score = score };
	}
}

// Leaderboards and achievements, kept in memory.
public class GooglePlayManager : SA_Singleton<GooglePlayManager> {
	private readonly Dictionary<string, long> scores = new Dictionary<string, long>();
	private readonly HashSet<string> achievements = new HashSet<string>();

	public void SubmitScoreById (string leaderboardId, long score) {
		long best;
		if (!scores.TryGetValue(leaderboardId, out best) || score > best) {
			scores[leaderboardId] = score;
		}
		Console.WriteLine("score submitted: " + leaderboardId + " " + score);
	}

	public void UnlockAchievement (string achievementId) {
		if (achievements.Add(achievementId)) {
			Console.WriteLine("achievement unlocked: " + achievementId);
		}
	}

	public void ShowLeaderBoardById (string leaderboardId) {
		Console.WriteLine("leaderboard shown: " + leaderboardId);
	}

	public void LoadPlayerCenteredScores (string leaderboardId, GPBoardTimeSpan timeSpan, GPCollectionType collection, int maxResults) {
		dispatch("score_request_received", new GooglePlayResult(true));
	}

	public GPLeaderBoard GetLeaderBoard (string leaderboardId) {
		return new GPLeaderBoard(leaderboardId, scores);
	}

	internal void ClearAccount () {
		scores.Clear();
		achievements.Clear();
	}
}

// Nothing to hide: there is no system bar here.
public class ImmersiveMode : SA_Singleton<ImmersiveMode> {
	public void EnableImmersiveMode () {
	}
}

// Analytics: no network, so nothing is sent.
public class AndroidGoogleAnalytics : SA_Singleton<AndroidGoogleAnalytics> {
	public void StartTracking () {
	}

	public void EnableAdvertisingIdCollection (bool mode) {
	}

	public void SendView (string appScreen) {
	}

	public void SendEvent (string category, string action, string label) {
	}

	public void SendEvent (string category, string action, string label, long value) {
	}
}

// Local notifications: kept in scheduled ("<title> | <message> in <seconds> s").
public class AndroidNotificationManager : SA_Singleton<AndroidNotificationManager> {
	public static readonly List<string> scheduled = new List<string>();

	public int ScheduleLocalNotification (string title, string message, int seconds) {
		string notification = title + " | " + message + " in " + seconds + " s";
		scheduled.Add(notification);
		Console.WriteLine("notification scheduled: " + notification);
		return scheduled.Count;
	}

	public void CancelAllLocalNotifications () {
		scheduled.Clear();
	}
}

// Billing: no store is reachable, so every answer is unpaid (response 3, billing unavailable),
// unless a test calls AnswerPaidForTests(true).
public class GooglePurchaseTemplate {
	public string SKU;
}

public class GoogleProductTemplate {
	public string SKU;
	public string price;
}

public class BillingResult {
	public int response;
	public string message;
	public GooglePurchaseTemplate purchase;

	public BillingResult (int response, string message, GooglePurchaseTemplate purchase) {
		this.response = response;
		this.message = message;
		this.purchase = purchase;
	}

	public bool isSuccess {
		get { return response == 0; }
	}
}

public class AndroidInventory {
	internal readonly List<string> products = new List<string>();
	internal readonly HashSet<string> purchased = new HashSet<string>();
	internal bool loaded;

	public bool IsProductPurchased (string SKU) {
		return purchased.Contains(SKU);
	}

	public GoogleProductTemplate GetProductDetails (string SKU) {
		if (!loaded || !products.Contains(SKU)) {
			return null;
		}
		return new GoogleProductTemplate { SKU = SKU, price = "$0.99" };
	}
}

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager> {
	private readonly AndroidInventory store = new AndroidInventory();
	private bool paid;

	public AndroidInventory inventory {
		get { return store; }
	}

	public bool IsConnectd {
		get { return paid; }
	}

	public bool IsInventoryLoaded {
		get { return paid; }
	}

	public void addProduct (string SKU) {
		if (!store.products.Contains(SKU)) {
			store.products.Add(SKU);
		}
	}

	public void loadStore () {
		dispatch("on_billing_setup_finished", Answer(null));
	}

	public void retrieveProducDetails () {
		dispatch("on_retrieve_produc_finished", Answer(null));
	}

	public void purchase (string SKU) {
		if (paid) {
			store.purchased.Add(SKU);
		}
		dispatch("on_product_purchased", Answer(SKU));
	}

	public void consume (string SKU) {
		if (paid) {
			store.purchased.Remove(SKU);
		}
		dispatch("on_product_consumed", Answer(SKU));
	}

	// For tests only: paid, the store is reachable (connected, products with a price) and purchases and
	// consumptions succeed; unpaid (the default), everything fails with response 3.
	public void AnswerPaidForTests (bool paid) {
		this.paid = paid;
		store.loaded = paid;
		store.purchased.Clear();
	}

	private BillingResult Answer (string SKU) {
		GooglePurchaseTemplate purchase = SKU == null ? null : new GooglePurchaseTemplate { SKU = SKU };
		if (paid) {
			return new BillingResult(0, "OK", purchase);
		}
		return new BillingResult(3, "Billing service unavailable", purchase);
	}
}

// Native popups: they print when created and stay open until the start's answer command completes the newest.
public enum AndroidDialogResult { YES, NO, CLOSED }

public abstract class AndroidPopup {
	private static readonly List<AndroidPopup> open = new List<AndroidPopup>();

	public string title;
	public string message;

	// "yes"/"no" complete the newest open dialog, "ok" the newest open message; false when none matches.
	public static bool AnswerNewest (string answer) {
		answer = (answer ?? "").Trim().ToLowerInvariant();
		for (int i = open.Count - 1; i >= 0; i--) {
			AndroidPopup popup = open[i];
			if (popup.Accepts(answer)) {
				open.RemoveAt(i);
				popup.Complete(answer);
				return true;
			}
		}
		return false;
	}

	// Titles of the open popups, newest last.
	public static List<string> OpenTitles () {
		List<string> titles = new List<string>();
		foreach (AndroidPopup popup in open) {
			titles.Add(popup.title);
		}
		return titles;
	}

	internal static void ResetScene () {
		open.Clear();
	}

	protected void Open () {
		open.Add(this);
	}

	internal abstract bool Accepts (string answer);

	internal abstract void Complete (string answer);
}

public class AndroidDialog : AndroidPopup {
	public event Action<AndroidDialogResult> OnComplete;

	public static AndroidDialog Create (string title, string message, string yes, string no) {
		AndroidDialog dialog = new AndroidDialog { title = title, message = message };
		Console.WriteLine("dialog: " + title + " | " + message + " [" + yes + "/" + no + "]");
		dialog.Open();
		return dialog;
	}

	internal override bool Accepts (string answer) {
		return answer == "yes" || answer == "no";
	}

	internal override void Complete (string answer) {
		if (OnComplete != null) {
			OnComplete(answer == "yes" ? AndroidDialogResult.YES : AndroidDialogResult.NO);
		}
	}
}

public class AndroidMessage : AndroidPopup {
	public event Action OnComplete;

	public static AndroidMessage Create (string title, string message) {
		AndroidMessage popup = new AndroidMessage { title = title, message = message };
		Console.WriteLine("message: " + title + " | " + message);
		popup.Open();
		return popup;
	}

	internal override bool Accepts (string answer) {
		return answer == "ok";
	}

	internal override void Complete (string answer) {
		if (OnComplete != null) {
			OnComplete();
		}
	}
}

public static class AndroidSocialGate {

	public static void SendMail (string caption, string message, string subject, string recipients, object texture = null) {
		string text = !string.IsNullOrEmpty(message) ? subject + " | " + message : subject;
		Console.WriteLine("mail: to " + recipients + " | " + text);
	}
}
