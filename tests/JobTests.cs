using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The stand-in holds one scene, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds the example's scene, runs frames and reads what the stand-ins print.
/// </summary>
public class JobTests : IDisposable
{
	/// <summary>
	/// Holds all console output of this test, including output from every Start when a test starts
	/// the scene several times.
	/// </summary>
	readonly StringWriter output = new StringWriter();
	/// <summary>
	/// Each test instance gets its own temporary folder, and Dispose deletes it with everything in
	/// it.
	/// </summary>
	readonly string dir = Directory.CreateTempSubdirectory().FullName;

	public JobTests()
	{
		// PlayerPrefs lives in a file next to the program, so without this a config or rating
		// saved by an earlier test would change this one.
		PlayerPrefs.DeleteAll();
		// Static fields outlive MonoBehaviour.Clear, so this one is set back to null by hand.
		PromoteEngine.sInstance = null;
		Console.SetOut(output);
	}

	public void Dispose() { Directory.Delete(dir, true); }

	string Out { get { return output.ToString(); } }

	// Writes a file into the test's folder and gives its file URL.
	string Serve(string name, string text) { return Serve(name, System.Text.Encoding.UTF8.GetBytes(text)); }

	string Serve(string name, byte[] bytes)
	{
		File.WriteAllBytes(Path.Combine(dir, name), bytes);
		return Url(name);
	}

	string Url(string name) { return new Uri(Path.Combine(dir, name)).AbsoluteUri; }

	// The header of a PNG of width w and height h: enough for its size.
	static byte[] Png(int w, int h) { return new byte[] { 0x89, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, (byte)w, 0, 0, 0, (byte)h }; }

	/// <summary>
	/// Builds a config document with the given version, the given game entries joined inside the
	/// array, and one fixed config entry.
	/// </summary>
	static string Config(int version, string games)
	{
		return "{\"version\":" + version + ",\"games\":[" + games + "],\"configs\":[{\"key\":\"InterAdSample\",\"value\":\"0.5\"}]}";
	}

	static string Game(string name, string picUrl, int weight)
	{
		return "{\"type\":0,\"name\":\"" + name + "\",\"pic_url\":\"" + picUrl + "\",\"store_url\":\"market://" + name + "\",\"weight\":" + weight + "}";
	}

	// Builds the example's scene afresh, sets it up as the Inspector would, and runs frames until idle.
	Scene Start(string configUrl = "", string promoteUrl = null, Action<Scene> setUp = null)
	{
		// Setup runs after the scene is built but before any frame, so Awake and Start already see
		// its changes, as with values set in the Inspector.
		MonoBehaviour.Clear();
		var scene = new Scene(configUrl, promoteUrl);
		setUp?.Invoke(scene);
		Scene.Run();
		return scene;
	}

	[Fact]
	public void StartSwitchesPromoteAndAddsEnginesByFlags()
	{
		// Both flags are turned off before the first frame, so Start sees them false.
		var scene = Start(setUp: s => s.engine.enablePromote = s.engine.enableChartBoost = false);
		Assert.False(scene.promote.enabled);
		Assert.Contains("Analytics session: app key example-app-key, channel GooglePlay", Out);
		Assert.NotNull(scene.engine.GetComponent<GameCenter>());
		Assert.Null(scene.engine.GetComponent<ChartboostEngine>());
		Assert.DoesNotContain("Exception", Out);
	}

	[Fact]
	public void EventsAndAdsGoThroughTheirServices()
	{
		var scene = Start();
		FEngine.postEvent("Level1");
		scene.engine.showChartboost();
		scene.engine.getReward();
		Assert.Contains("Analytics event: Level1", Out);
		Assert.Contains("Ad shown: interstitial", Out);
		Assert.Contains("Ad shown: rewarded video", Out);
	}

	[Fact]
	public void SocialButtonsOpenTheirUrls()
	{
		var scene = Start();
		scene.buttons.OnFacebookBtn();
		scene.buttons.OnTwitterBtn();
		scene.buttons.OnGoogleBtn();
		// The expected text joins lines with \n, which matches Console.WriteLine only where the
		// line end is \n, that is, outside Windows.
		Assert.Contains("OpenURL " + scene.engine.urlFb + "\nOpenURL " + scene.engine.urlTw + "\nOpenURL " + scene.engine.urlGp, Out);
	}

	[Fact]
	public void ConfigPromotionShowsThePickedGamesIcon()
	{
		string config = Config(2, Game("a", Serve("icon.png", Png(3, 2)), 1));
		var scene = Start(Serve("config.json", config));
		Assert.Contains("PromoteIconPanel shown\nPromoteIconPanel shows a 3x2 image", Out);
		Assert.Equal(config, PlayerPrefs.GetString("config_text"));
		scene.promoteButtons.OnPromoteImageClick();
		Assert.Contains("OpenURL market://a", Out);
		scene.promote.hideIconPanel();
		Assert.EndsWith("PromoteIconPanel hidden\n", Out);
	}

	[Fact]
	public void WithNoUrlNorCacheTheBundledConfigIsRead()
	{
		Start();
		// With no URL and an empty cache, the output shows the bundled config being read at
		// version -1.
		Assert.Contains("loadLocalConfig version:-1\nonLoadIconConfig url:http", Out);
		// Nothing was cached, so GetInt returns its default of 0.
		Assert.Equal(0, PlayerPrefs.GetInt("config_version"));
	}

	[Theory]
	[InlineData(5, false)]
	[InlineData(6, true)]
	public void OnlyANewerConfigIsCached(int version, bool cached)
	{
		// Cached version is 5: a download of version 5 is not newer and leaves "old", while 6
		// replaces it.
		PlayerPrefs.SetInt("config_version", 5);
		PlayerPrefs.SetString("config_text", "old");
		string config = Config(version, Game("a", "file:///none.png", 1));
		Start(Serve("config.json", config));
		Assert.Equal(cached ? config : "old", PlayerPrefs.GetString("config_text"));
	}

	[Fact]
	public void AFailedDownloadFallsBackToTheCachedConfig()
	{
		PlayerPrefs.SetInt("config_version", 1);
		PlayerPrefs.SetString("config_text", Config(1, Game("cached", "file:///cached.png", 1)));
		// The file does not exist, so the download task fails and the cached config's picture URL
		// is used.
		Start(Url("missing.json"));
		Assert.Contains("onLoadIconConfig url:file:///cached.png", Out);
	}

	[Fact]
	public void AGameOfWeightZeroAfterOthersIsNeverPicked()
	{
		PlayerPrefs.SetInt("config_version", 1);
		PlayerPrefs.SetString("config_text", Config(1, Game("a", "file:///a.png", 1) + "," + Game("z", "file:///z.png", 0)));
		// The pick is random, so the scene is started 20 times against the same cached config. All
		// output is collected, and the weight-0 game must never appear.
		for (int i = 0; i < 20; i++)
		{
			Start();
		}
		Assert.Contains("url:file:///a.png", Out);
		Assert.DoesNotContain("url:file:///z.png", Out);
	}

	[Fact]
	public void ImagePromotionShowsTheServicesImageAndOpensItsStore()
	{
		// The service document is served at game/PlatBoy, under the promote URL passed below.
		Directory.CreateDirectory(Path.Combine(dir, "game"));
		string doc = "{\"name\":\"x\",\"pic_url\":\"" + Serve("image.png", Png(4, 5)) + "\",\"app_url\":\"market://image\"}";
		Serve("game/PlatBoy", doc);
		// Without ConfigEngine, whose game's store URL would race the service's app_url.
		var scene = Start("", Url("game/"), s => s.config.enabled = false);
		Assert.Equal(doc, PlayerPrefs.GetString("key_local_conf"));
		// Expected order: the image is set, then the panel is shown, then the PromoteShow event is
		// posted.
		Assert.Contains("PromoteImagePanel shows a 4x5 image\nPromoteImagePanel shown\nAnalytics event: PromoteShow", Out);
		scene.promoteButtons.OnPromoteImageClick();
		Assert.Contains("OpenURL market://image\nAnalytics event: PromoteOpen", Out);
		// A later start shows the cached picture, though the service no longer has it.
		File.Delete(Path.Combine(dir, "image.png"));
		Start("", Url("game/"), s => s.config.enabled = false);
		Assert.Contains("PromoteImagePanel shows a 4x5 image\nPromoteImagePanel shown\nAnalytics event: PromoteShow\nload local", Out);
	}

	[Fact]
	public void AFailedPromoteFetchKeepsTheCachedConfigAndAFailedImageIsNotShown()
	{
		// The folder none/ does not exist, so the promote fetch fails and no image panel is shown.
		Start("", Url("none/"));
		Assert.DoesNotContain("PromoteImagePanel shown", Out);
		string doc = "{\"name\":\"x\",\"pic_url\":\"" + Url("image.png") + "\",\"app_url\":\"market://image\"}";
		// The cached document points at image.png, which does not exist yet.
		PlayerPrefs.SetString("key_local_conf", doc);
		Start("", Url("none/"), s => s.config.enabled = false);
		Assert.Equal(doc, PlayerPrefs.GetString("key_local_conf"));
		Assert.DoesNotContain("PromoteImagePanel shown", Out);
		// Once the image can be had, it is downloaded and shown.
		Serve("image.png", Png(4, 5));
		// The same cached document is used again, now that image.png exists.
		Start("", Url("none/"), s => s.config.enabled = false);
		Assert.Contains("PromoteImagePanel shows a 4x5 image", Out);
	}

	[Fact]
	public void PromoteButtonsOpenNothingBeforeAStoreUrlAndCloseThePanel()
	{
		// ConfigEngine is disabled, so no game's store URL is ever set and the click opens
		// nothing.
		var scene = Start(setUp: s => s.config.enabled = false);
		scene.promoteButtons.OnPromoteImageClick();
		scene.promoteButtons.OnPromoteCloseClick();
		Assert.DoesNotContain("OpenURL", Out);
		Assert.Contains("PromoteImagePanel hidden\nAnalytics event: PromoteClose", Out);
	}

	[Fact]
	public void RateDialogShowsAtStartAndItsButtonsWork()
	{
		// PlayerPrefs were just cleared, so nothing is rated or timed and the dialog appears on
		// the first frames.
		var scene = Start();
		Assert.Contains("RateDialog shown", Out);
		scene.rate.noBtn.onClick.Invoke();
		Assert.Contains("RateDialog hidden", Out);
		scene.rate.okBtn.onClick.Invoke();
		Assert.Contains("OpenURL " + scene.rate.googleUrl + "\nRateDialog hidden", Out);
		Assert.Equal(1, PlayerPrefs.GetInt("is_rated"));
	}

	/// <summary>
	/// These rows bracket 4320 minutes (72 hours): 4319 minutes since the last showing keeps the
	/// dialog hidden, and 4321 shows it. Rated with no time stored hides it unless
	/// showAgainAfterReview is set. A stored time that is not a number still shows it.
	/// </summary>
	[Theory]
	[InlineData("4319", 0, false, false)]
	[InlineData("4321", 0, false, true)]
	[InlineData("", 1, false, false)]
	[InlineData("", 1, true, true)]
	[InlineData("unreadable", 0, false, true)]
	public void RateDialogRules(string minutesAgo, int rated, bool showAgainAfterReview, bool shown)
	{
		if (minutesAgo != "")
			PlayerPrefs.SetString("last_show_time", int.TryParse(minutesAgo, out int m) ? (TimeHelper.getCurTimeInMillySecond() - m * 60000L).ToString() : minutesAgo);
		PlayerPrefs.SetInt("is_rated", rated);
		Start(setUp: s => s.rate.showAgainAfterReview = showAgainAfterReview);
		Assert.Equal(shown, Out.Contains("RateDialog shown"));
	}

	[Fact]
	public void GameCenterAuthenticatesReportsAndShows()
	{
		// The authentication flag is static: set it back as at a fresh start of the game.
		typeof(GameCenter).GetField("isAuthent", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		// The flag is set by the onAuthenticated callback, which reports whether sign-in
		// succeeded.
		bool authenticated = false;
		GameCenter.onAuthenticated = success => authenticated = success;
		Start();
		Assert.True(authenticated);
		GameCenter.Static.ReportScore("board", 42);
		GameCenter.Static.GetAchievement("first", 50);
		GameCenter.Static.ShowLeaderboard();
		GameCenter.Static.ShowAchievement();
		// string.Join formats each dictionary entry as a KeyValuePair, giving "[board, 42]", and
		// the double 50 prints as "50".
		Assert.Contains("Leaderboard: [board, 42]", Out);
		Assert.Contains("Achievements: [first, 50]", Out);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ShareGoesThroughTheSceneGeneralSharing(bool present)
	{
		var scene = Start();
		scene.sharing.activeSelf = present;
		scene.share.ShareScreenShot();
		Assert.Equal(present, Out.Contains("Screenshot shared"));
	}
}
