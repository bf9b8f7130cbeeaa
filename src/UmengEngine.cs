using UnityEngine;

/// <summary>
/// Analytics: FEngine.init sets appId and channel, and Start opens the session with them.
/// </summary>
public class UmengEngine : MonoBehaviour {
	public string appId;
	public string channel;

	void Start () {
		Umeng.Analytics.Start (appId, channel);
	}

	public void Event(string ev){
		Umeng.Analytics.Event (ev);
	}
}
