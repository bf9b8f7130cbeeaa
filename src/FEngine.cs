/*
 * Holds the app IDs, social links and feature flags set on the component. On Start it publishes
 * itself as sInstance and adds the Umeng, GameCenter and Chartboost components that the flags
 * enable. OnEnable runs before Start, so PromoteEngine is switched on or off before sInstance
 * exists.
 */
using UnityEngine;

public class FEngine : MonoBehaviour {
		public string uAppIdAndroid;
		public string uAppIdiOS;
		public string uChannel;

		public string urlFb;
		public string urlTw;
		public string urlGp;
		public bool enablePromote;
		public bool enableChartBoost;
		public bool enableGameCenter = true;
		public bool enableUmeng = true;
	
		private UmengEngine uEngine;
		private PromoteEngine pEngine;
	
		private ChartboostEngine cEngine;
	
		/// <summary>
		/// Null until Start runs.
		/// </summary>
		public static FEngine sInstance;
	
		void Start () {
				sInstance = this;
				init ();
		}

		void OnEnable(){
				preInit ();
		}

		void preInit(){
				// Expects a PromoteEngine on the same GameObject.
				pEngine = GetComponent<PromoteEngine>();
		
				pEngine.enabled = enablePromote;
		}
		
		public void init(){
				if(enableUmeng){
						uEngine = gameObject.AddComponent<UmengEngine>();
						if (!uEngine) {
								Debug.LogError ("can't find Umeng engine!");
						} else {
								uEngine.appId = uAppIdAndroid;
								uEngine.channel = "GooglePlay";
						}
				}
	
				if (enableGameCenter) {
						gameObject.AddComponent<GameCenter>();
				}
	
				if (enableChartBoost) {
						cEngine = gameObject.AddComponent<ChartboostEngine> ();
				}
		}
	
		public void showChartboost(){
				// Does nothing when Chartboost was not enabled.
				if (cEngine) {
						cEngine.showInterstitial ();
				}
		}
	
		public static void postEvent(string ev){
				// Works only after Start has run with enableUmeng set.
				sInstance.uEngine.Event (ev);
		}
	
		public void getReward(){
				cEngine.showRewardVideo ();
		}
}
