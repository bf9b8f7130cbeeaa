// Stand-in for the Chartboost ad service, which is not rebuilt: it prints which ad was shown.
using System;

public static class Chartboost
{
	public static void ShowInterstitial() { Console.WriteLine("Ad shown: interstitial"); }
	public static void ShowRewardedVideo() { Console.WriteLine("Ad shown: rewarded video"); }
}
