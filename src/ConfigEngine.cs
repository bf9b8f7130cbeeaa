/*
 * Loads a versioned JSON config and uses it to choose one promoted game. Start goes to the network
 * path when a URL is set and to the local path otherwise; a failed download also falls back to the
 * local path. Both paths pass through updateConfig, which keeps the config in mConfig and caches
 * newer versions in PlayerPrefs. Both then call handleConfig, which draws a weighted random game
 * and passes its picture and store URLs to PromoteEngine.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class ConfigEngine : MonoBehaviour
{
	public string json_ios_url;
	public string json_gp_url;
	private const string KEY_VERSION = "config_version";
	private const string KEY_TEXT = "config_text";
	private Config mConfig;

	void Start ()
	{
		string url = json_ios_url;
		// Only json_gp_url decides the path, and an empty or null value loads the local config.
		url = json_gp_url;
		if(string.IsNullOrEmpty(url)){
			 loadLocalConfig ();
		}else{
			StartCoroutine(loadNetworkConfig());
		}
	}

	/// <summary>
	/// mConfig is always replaced, but PlayerPrefs are rewritten only for a strictly newer version:
	/// with stored 3, an incoming 3 is not saved and an incoming 4 is.
	/// </summary>
	private void updateConfig(int old_version,string strText,Config config){
		mConfig = config;
		if (config.version > old_version ){
						PlayerPrefs.SetInt (KEY_VERSION, config.version);
						PlayerPrefs.SetString (KEY_TEXT, strText);
		}
	}
	
	private void loadLocalConfig ()
	{
		// A stored version of -1 means nothing is cached, so the bundled "local" text asset is
		// read. Its version is then saved if it is above -1.
		int cur_ver = PlayerPrefs.GetInt (KEY_VERSION, -1);
		string strText;
		if (cur_ver == -1) {
			TextAsset ta = Resources.Load ("local") as TextAsset;
			strText = ta.text;
		} else {
			strText = PlayerPrefs.GetString (KEY_TEXT);
		}
		Config config = JsonMapper.ToObject<Config> (strText);
		
		updateConfig(cur_ver ,strText,config);
		Debug.Log ("loadLocalConfig version:" + cur_ver);
		
		handleConfig ();
	}
	
	IEnumerator loadNetworkConfig ()
	{
		string json_url = json_ios_url;
		json_url = json_gp_url;
		WWW w = new WWW (json_url);
		// Polls once per frame until the download finishes.
		while (!w.isDone) {
			yield return new WaitForEndOfFrame ();
		}
		if (w.error != null) {
			Debug.LogError (w.error);
			loadLocalConfig ();
			yield break;
		}
		Config config = JsonMapper.ToObject<Config> (w.text);
		
		int version = PlayerPrefs.GetInt (KEY_VERSION, -1);
		updateConfig(version, w.text,config);
		Debug.Log("loadNetworkConfig version:" + config.version);

		handleConfig ();
	}
	
	private void handleConfig ()
	{
		parseConfigs ();
		
		// Weighted pick: with weights 2 and 3, rr is in 0..4; 0..1 picks the first and 2..4 the
		// second.
		int total_weight = 0;
		// If every weight is 0, cur_w stays 0 and rr is 0 from Range(0,0), so no game is sent to
		// PromoteEngine.
		foreach (Game g in mConfig.games) {
			total_weight += g.weight;
		}
		// The int overload of Random.Range excludes the max.
		int rr = UnityEngine.Random.Range(0 ,total_weight);
		int cur_w= 0;
		// The running total makes each game own a band of rr values as wide as its weight. A
		// zero-weight game owns no band and is never picked.
		foreach (Game g in mConfig.games) {
			cur_w += g.weight;
			if (rr < cur_w) {
				// Requires PromoteEngine.sInstance to be set.
				PromoteEngine.sInstance.onLoadIconConfig (g.pic_url,g.store_url);
				return;
			}
		}
		return;
	}

	/// <summary>
	/// Keys are compared exactly and case-sensitively, and unknown keys are ignored. AdmobWeight
	/// and VungleWeight both write showAdRate, so the later one in the array wins. A malformed
	/// value makes Parse throw.
	/// </summary>
	private void parseConfigs ()
	{
		int showAdRate = 1;
		foreach (CommonCfg cfg in mConfig.configs) {
			if ("InterAdSample".Equals (cfg.key)) {
				// The invariant culture makes "0.5" parse the same in every locale.
				float sample = float.Parse (cfg.value, System.Globalization.CultureInfo.InvariantCulture);
			} else if ("AdmobWeight".Equals (cfg.key)) {
				showAdRate = int.Parse (cfg.value);
			} else if ("VungleWeight".Equals (cfg.key)) {
				showAdRate = int.Parse (cfg.value);
			}
		}
	}

	/// <summary>
	/// LitJson fills these fields by matching JSON member names.
	/// </summary>
	public class Game
	{
		public int type;
		public string name,pic_url,store_url;
		public int weight;
		
		public string toString(){
			// Substring(0, 2) throws when either URL is shorter than two characters.
			return "type:" + type + " name:" + name + " pic:" + pic_url.Substring (0, 2) + " store:" + store_url.Substring (0, 2) 
				+ " weight:" + weight;
		}
	}

	public class CommonCfg
	{
		public string key ,value;
		public string toString(){
			return "key:" + key +" value:" + value ;
		}
	}
	
	/// <summary>
	/// Root shape of the config JSON.
	/// </summary>
	public class Config
	{
		public int version;
		public Game[] games;
		public CommonCfg[] configs;
	}
}
