using UnityEngine;

/// <summary>
/// Interstitial and rewarded video ads.
/// </summary>
public class ChartboostEngine : MonoBehaviour {
	public void showInterstitial(){
		Chartboost.ShowInterstitial ();
	}

	public void showRewardVideo(){
		Chartboost.ShowRewardedVideo ();
	}
}
