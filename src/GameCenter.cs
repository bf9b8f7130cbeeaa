/*
 * Wraps Unity's Social API. Start asks the local user to authenticate unless an earlier success
 * already set the static flag. The report and show methods do nothing or only log until
 * authentication succeeds.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GameCenter : MonoBehaviour
{
		/// <summary>
		/// This nested delegate takes no type arguments, so Action&lt;bool&gt; below resolves to
		/// System.Action&lt;T&gt;.
		/// </summary>
		public delegate void Action();
		
		public static GameCenter Static;
		
		/// <summary>
		/// Starts as a no-op so it can be invoked without a null check.
		/// </summary>
		public static Action<bool> onAuthenticated = (a)=>{};

		/// <summary>
		/// Static, so it outlives one instance, and later instances skip Authenticate.
		/// </summary>
		private static bool isAuthent = false;
		
		void Start(){
				Static = this;

				Debug.Log (Social.localUser.authenticated);
				if(!isAuthent){
						Social.localUser.Authenticate (HandleAuthenticated);
				}
		}

		void Update(){
		}

		void HandleAuthenticated(bool success)
		{
				Debug.Log("*** HandleAuthenticated: success = " + success);
		
				// On failure the flag stays false and onAuthenticated is not called.
				if (success){
						isAuthent = true;
						onAuthenticated(success);
				}
		}
	
		public void ReportScore(string leaderboardId, long score)
		{ 
				if(isAuthent){
						Social.ReportScore (score, leaderboardId, HandleScoreReported);
				}
		}
	 
		public void HandleScoreReported(bool success)
		{
				Debug.Log("*** HandleScoreReported: success = " + success);
		}
	
		/// <summary>
		/// Social.ReportProgress treats progress as a percentage, with 100 meaning complete.
		/// </summary>
		public void GetAchievement(string achievementID,double progress)
		{
				if (isAuthent){
						Social.ReportProgress (achievementID, progress, HandleAchievementReported);
				}
		}

		public void HandleAchievementReported(bool success){
				Debug.Log("*** HandleScoreReported: success = " + success);
		}
	
		public void ShowLeaderboard()
		{
				if (isAuthent){
						Social.ShowLeaderboardUI ();
				} else {
						Debug.Log ("***** show leaderboard fail because is not authenticated");
				}
		}
	
		public void ShowAchievement()
		{
				if (isAuthent){
						Social.ShowAchievementsUI ();
				} else {
						Debug.Log ("***** show achievement fail because is not authenticated");
				}
		}
}
