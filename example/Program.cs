// The start: plays Unity's part. It builds one scene of the components, as the Inspector would set
// it, runs frames until no coroutine runs, then turns each typed line into a player's click.
// dotnet run --project example -- [config-url] [promote-url]
using System;
using UnityEngine;
using UnityEngine.UI;

// The first argument is the config URL, or "" when missing. The second is the promote URL, or
// null, which keeps PromoteEngine's default mode and service URL.
var scene = new Scene(args.Length > 0 ? args[0] : "", args.Length > 1 ? args[1] : null);
// Runs frames until the scene is idle, so each Awake, Start and download has finished before the
// first line is read.
Scene.Run();
string line;
// Reading stops at the end of input, or at a line that is "quit" once spaces are trimmed.
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
	string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
	try
	{
		// An empty line gives "", which falls to the default case and prints the word list.
		switch (w.Length > 0 ? w[0] : "")
		{
			case "facebook": scene.buttons.OnFacebookBtn(); break;
			case "twitter": scene.buttons.OnTwitterBtn(); break;
			case "google": scene.buttons.OnGoogleBtn(); break;
			case "promote": scene.promoteButtons.OnPromoteImageClick(); break;
			case "close": scene.promoteButtons.OnPromoteCloseClick(); break;
			case "hideicon": scene.promote.hideIconPanel(); break;
			case "rate": scene.rate.checkShowTime(); break;
			// Invokes whatever listeners are on the dialog's buttons, as a click would.
			case "ok": scene.rate.okBtn.onClick.Invoke(); break;
			case "no": scene.rate.noBtn.onClick.Invoke(); break;
			case "share": scene.share.ShareScreenShot(); break;
			case "ad": scene.engine.showChartboost(); break;
			case "reward": scene.engine.getReward(); break;
			// A missing word throws IndexOutOfRangeException, and a number that won't parse throws
			// FormatException. Both are caught and logged below, so the loop goes on.
			case "event": FEngine.postEvent(w[1]); break;
			case "score": GameCenter.Static.ReportScore(w[1], long.Parse(w[2])); break;
			case "achievement": GameCenter.Static.GetAchievement(w[1], double.Parse(w[2])); break;
			case "leaderboard": GameCenter.Static.ShowLeaderboard(); break;
			case "achievements": GameCenter.Static.ShowAchievement(); break;
			default: Console.WriteLine("Words: facebook twitter google promote close hideicon rate ok no share ad reward event NAME score BOARD N achievement ID PROGRESS leaderboard achievements quit"); break;
		}
	}
	catch (Exception e)
	{
		Debug.LogException(e);
	}
	// Runs frames after each word, so any coroutine or download the word started finishes before
	// the next line.
	Scene.Run();
}

/// <summary>
/// The scene: one GameObject with the hub's components, the panels, the rate dialog and a sharing plug-in.
/// </summary>
public class Scene
{
	public FEngine engine;
	public PromoteEngine promote;
	public ConfigEngine config;
	public RateEngine rate;
	public ShareEngine share;
	public ButtonCallback buttons;
	public PromoteBtnCallBack promoteButtons;
	/// <summary>
	/// Kept as a field so tests can toggle the plug-in's activeSelf.
	/// </summary>
	public GameObject sharing = new GameObject("GeneralSharing");

	public Scene(string configUrl, string promoteUrl)
	{
		sharing.AddComponent<GeneralSharing>();
		var iconPanel = new GameObject("PromoteIconPanel");
		iconPanel.AddComponent<PromoteIconPanel>();
		iconPanel.AddComponent<Image>();
		var imagePanel = new GameObject("PromoteImagePanel");
		// The image panel and the rate dialog start hidden; the icon panel starts shown.
		imagePanel.activeSelf = false;
		var rateDlg = new GameObject("RateDialog");
		rateDlg.activeSelf = false;

		var hub = new GameObject("FEngine");
		// RunFrame calls Awake, OnEnable and Start in the order components were added, so this
		// order of AddComponent calls is the order they start in.
		promote = hub.AddComponent<PromoteEngine>();
		promote.mPicImage = imagePanel.AddComponent<Image>();
		promote.mImagePanel = imagePanel;
		if (promoteUrl != null)
		{
			promote.mMode = PromoteEngine.PromoteMode.MODE_IMAGE;
			promote.promoteServiceUrl = promoteUrl;
		}
		engine = hub.AddComponent<FEngine>();
		engine.uAppIdAndroid = "example-app-key";
		engine.urlFb = "https://www.facebook.com/example";
		engine.urlTw = "https://twitter.com/example";
		engine.urlGp = "https://plus.google.com/example";
		// Both flags are on by default; a test's setup can turn them off before the first frame.
		engine.enablePromote = engine.enableChartBoost = true;
		config = hub.AddComponent<ConfigEngine>();
		config.json_gp_url = configUrl;
		rate = hub.AddComponent<RateEngine>();
		rate.rateDlg = rateDlg;
		rate.okBtn = new GameObject("OK").AddComponent<Button>();
		rate.noBtn = new GameObject("No").AddComponent<Button>();
		rate.googleUrl = "market://details?id=com.example.game";
		share = hub.AddComponent<ShareEngine>();
		buttons = hub.AddComponent<ButtonCallback>();
		promoteButtons = hub.AddComponent<PromoteBtnCallBack>();
	}

	/// <summary>
	/// Runs frames until no coroutine is running.
	/// </summary>
	public static void Run()
	{
		// RunFrame keeps returning true while a WWW download is pending, so this loop spins until
		// every coroutine ends.
		while (MonoBehaviour.RunFrame()) { }
	}
}
