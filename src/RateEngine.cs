/*
 * Shows a rating dialog at most once every dayInterval days and remembers in PlayerPrefs whether
 * the player chose to rate. Start checks and wires the dialog buttons, then, if autoCheck is set,
 * runs checkShowTime against the last show time kept in PlayerPrefs. showRateDlg records each
 * showing, and the OK button opens googleUrl and sets is_rated. NativeReviewRequest.RequestReview
 * has an empty body.
 */
using UnityEngine;
using UnityEngine.UI;

public class NativeReviewRequest{
	public static void RequestReview()
	{

	}
}
public class RateEngine : MonoBehaviour {
	private const long sDayInMillySecond=24*60*60*1000L;//一天时间
	private const long sDebugValue=1000L;
	private const bool sIsDebug=false;
	public bool autoCheck=true;
	public GameObject rateDlg;
	public Button okBtn;
	public Button noBtn;
	public int dayInterval=3;//3天后弹出
	public string googleUrl;
	public string iTuneUrl;
	public string amazonUrl;

	public bool showAgainAfterReview;

	/// <summary>
	/// Starts at 0, so with no stored time the first check always shows the dialog.
	/// </summary>
	private long lastShowTime;

	// Use this for initialization
	void Start () {
		// CheckGameObject only logs, so a missing button still reaches AddListener below.
		CheckGameObject (rateDlg);
		CheckGameObject (okBtn);
		CheckGameObject (noBtn);
		okBtn.onClick.AddListener (OnOkBtnClick);
		noBtn.onClick.AddListener (OnNoBtnClick);
		if(autoCheck)
			checkShowTime ();
	}

	public void checkShowTime(){
		int isRated=PlayerPrefs.GetInt ("is_rated",0);
		if(isRated==1&&!showAgainAfterReview){//已经review过了，并且不能再显示的话，直接返回
			return;
		}

		long curTime=TimeHelper.getCurTimeInMillySecond ();
		getLastShowTime ();
		// With dayInterval 3 the limit is 3 × 86,400,000 = 259,200,000 ms; the int is widened to
		// long before multiplying.
		if((curTime-lastShowTime)>dayInterval*sDayInMillySecond){
			showRateDlg ();
		}
	}
	private void getLastShowTime(){
		string showTimeStr=PlayerPrefs.GetString ("last_show_time");
		// A missing or unparsable stored value leaves lastShowTime unchanged.
		if(string.IsNullOrEmpty(showTimeStr)){
			return;
		}
		try{
			lastShowTime=System.Convert.ToInt64(showTimeStr);
			Debug.Log("getLastShowTime:"+lastShowTime);
		}catch(System.Exception e){
			Debug.LogError(e.ToString ());
		}
	}
	private void setLastShowTime(){
		lastShowTime=TimeHelper.getCurTimeInMillySecond ();
		PlayerPrefs.SetString ("last_show_time", string.Empty+lastShowTime);
	}
	private void CheckGameObject(Object obj){
		if(obj==null){
			Debug.LogException (new UnityException ("checkGameObject error"));
		}
	}
	public void showRateDlg(){
		rateDlg.SetActive (true);
		setLastShowTime ();
	}

	private void dismissRateDlg(){
		rateDlg.SetActive (false);
	}
	void OnOkBtnClick(){
		Application.OpenURL (googleUrl);
		PlayerPrefs.SetInt ("is_rated",1);
		dismissRateDlg ();
	}
	void OnNoBtnClick(){
		dismissRateDlg ();
	}
}
