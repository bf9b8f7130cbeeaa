/*
 * Fetches a promotion config and shows either a promo image or a promo icon, caching downloaded
 * pictures in persistent storage. In image mode, Start runs LoadNetworkConfig, which stores the
 * downloaded JSON in PlayerPrefs and then hands off to LoadLocalConfig. LoadLocalConfig parses
 * pic_url and app_url and starts GetImage. GetImage shows a cached file through loadLocalImage
 * when one exists; otherwise it downloads, shows and saves the picture. In icon mode, Start only
 * finds and hides the icon panel, and the icon appears once onLoadIconConfig supplies the icon and
 * store URLs for GetIcon. UI buttons call hidePromotePanel, hideIconPanel and openAppStoreUrl.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.UI;
public class PromoteEngine : MonoBehaviour,Engine
{
	public enum PromoteMode{
		MODE_ICON,
		MODE_IMAGE
	}
	/// <summary>
	/// Written by GetIcon, loadLocalIcon, GetImage and loadLocalImage, so it holds only the most
	/// recently loaded picture.
	/// </summary>
	private Texture2D newTexture;
	private PromoteIconPanel mIconPanel;
	public string appName="PlatBoy";
	public string promoteServiceUrl="https://promote-service.example/promote/game/";
	private string mPicUrl=string.Empty;
	/// <summary>
	/// Set by both LoadLocalConfig and onLoadIconConfig, so whichever ran last decides what
	/// openAppStoreUrl opens.
	/// </summary>
	private string mAppUrl=string.Empty;

	/// <summary>
	/// Only onLoadIconConfig sets this, so GetIcon does nothing until that call arrives.
	/// </summary>
	private string mIconUrl=string.Empty;

	public Image mPicImage;
	public GameObject mImagePanel;

	public PromoteMode mMode;
	/// <summary>
	/// PlayerPrefs key holding the raw config JSON text between runs.
	/// </summary>
	private static string KEY_LOCAL_CONF="key_local_conf";
	public static PromoteEngine sInstance;
	// Set on Awake, before any Start, so ConfigEngine finds it whichever starts first, even when
	// FEngine switches it off.
	void Awake ()
	{
		sInstance=this;
	}
	// Use this for initialization
	void Start ()
	{
		if(mMode==PromoteMode.MODE_IMAGE){
			StartCoroutine (LoadNetworkConfig ());
		}else if(mMode==PromoteMode.MODE_ICON){
			// If the scene has no PromoteIconPanel, mIconPanel stays null and GetIcon later only
			// logs.
			mIconPanel=GameObject.FindObjectOfType<PromoteIconPanel>();
			if(mIconPanel){
				mIconPanel.hide();
			}
		}
				
	}
	private void LoadLocalConfig(){
		string jsonStr=PlayerPrefs.GetString(KEY_LOCAL_CONF);
		// PlayerPrefs.GetString returns an empty string for a missing key, so a first run whose
		// download failed ends in the else branch.
		if(jsonStr!=null&&!string.Empty.Equals(jsonStr)){
			LitJson.JsonData jsonConfig=LitJson.JsonMapper.ToObject(jsonStr);
			Debug.Log("name="+jsonConfig["name"]+" pic_url="+jsonConfig["pic_url"]+" app_url="+jsonConfig["app_url"]);
			// The string casts need pic_url and app_url to hold JSON strings.
			mPicUrl=(string)jsonConfig["pic_url"];
			mAppUrl=(string)jsonConfig["app_url"];
			if(mMode==PromoteMode.MODE_IMAGE){
				StartCoroutine (GetImage ());
			}else if(mMode==PromoteMode.MODE_ICON){
				StartCoroutine (GetIcon ());
			}
		}else{
		Debug.Log("local cofing is null");
		}
	}
	/**
	 * 从网络获取配置
	 */
	IEnumerator LoadNetworkConfig(){
		string url=promoteServiceUrl+appName;
		WWW w=new WWW(url);
		// Polls at each frame end until the request finishes.
		while(!w.isDone){
			yield return new WaitForEndOfFrame();
		}
		if(w.error!=null){
			Debug.LogError(w.error);
		}else{
			// The response is cached before parsing; on error the cached config is kept. Either
			// way LoadLocalConfig reads it back from PlayerPrefs.
			PlayerPrefs.SetString(KEY_LOCAL_CONF,w.text);
		}
		// Runs after both success and error, so a failed request still shows whatever config was
		// cached earlier.
		LoadLocalConfig();
 	}
	public void onLoadIconConfig(string icon_url,string store_url){
		Debug.Log("onLoadIconConfig url:"+icon_url);
		mIconUrl=icon_url;
		mAppUrl=store_url;
		StartCoroutine(GetIcon());
	}
	IEnumerator GetIcon(){
		
		// Without an icon URL there is nothing to fetch and the panel keeps its current state.
		if(string.IsNullOrEmpty(mIconUrl))
			yield break;
			WWW w = new WWW(mIconUrl);
			yield return w;
		if(w.error!=null){
			Debug.LogError(w.error);
			yield break;
		}
		newTexture = w.texture;
		// Encoded before display so the same PNG bytes can be written to disk below.
		byte[] pngData=newTexture.EncodeToPNG();
		if(mIconPanel!=null){
			mIconPanel.show();
			Image iconImg=mIconPanel.gameObject.GetComponentInChildren<Image>();
			if(iconImg)
				iconImg.sprite=Sprite.Create(newTexture, new Rect(0, 0, newTexture.width, newTexture.height), new Vector2(0.5f, 0.5f));
			else
				Debug.LogError("can't find iconImg");

			// Only IOException is caught, and a failed write leaves the icon that is already
			// shown.
			try{
				if(!Directory.Exists(GetFilePath ())) {
					Directory.CreateDirectory (GetFilePath ());
				}
				// The name comes from GetFileName, so loadLocalIcon rebuilds exactly this path
				// from the same mIconUrl.
				string savePath=GetFilePath()+GetFileName(mIconUrl);
				File.WriteAllBytes(savePath,pngData);
				Debug.Log("savePath:"+savePath);
			}catch (IOException e){
				Debug.LogError(e);
			}
		}else{
			Debug.Log("GetIcon icon panel is null");
		}
	}

	IEnumerator loadLocalIcon(){
		string iconPath="file://"+GetFilePath()+GetFileName(mIconUrl);
		Debug.Log("loadLocalImage:"+iconPath);
		WWW w = new WWW(iconPath);
		yield return w;
		if(w.isDone){
		newTexture = w.texture;
		if(mIconPanel!=null&&newTexture!=null){
			mIconPanel.show();
			Image iconImg=mIconPanel.gameObject.GetComponentInChildren<Image>();
			if(iconImg){
				iconImg.sprite=Sprite.Create(newTexture, new Rect(0, 0, newTexture.width, newTexture.height), new Vector2(0.5f, 0.5f));
				Umeng.Analytics.Event ("PromoteIconShow");
			}else
				Debug.LogError("can't find iconImg");
		}else{
			if(mIconPanel==null){
				Debug.Log("loadLocalIcon icon panel is null");
			}
			// With no texture, the panel is hidden rather than left showing an empty image.
			if(newTexture==null){
				Debug.Log("loadLocalIcon newTexture is null");
				if(mIconPanel!=null){
					mIconPanel.hide();
				}
			}
		}
		}
	}
	IEnumerator GetImage(){
		if(string.IsNullOrEmpty(mPicUrl))
			yield break;
		string imgPath=GetFilePath()+GetFileName(mPicUrl);
		// A cached file means no network request; after starting the local load this coroutine
		// yields once and ends.
		if(File.Exists(imgPath)){
			StartCoroutine(loadLocalImage());
			yield return -1;
		}else{
		WWW w = new WWW(mPicUrl);
		yield return w;
		if(w.error!=null){
			Debug.LogError(w.error);
			yield break;
		}
		newTexture = w.texture;
		byte[] pngData=newTexture.EncodeToPNG();

		// mPicImage and mImagePanel are used without null checks, so both must be assigned in the
		// inspector for image mode.
		mPicImage.sprite=Sprite.Create(newTexture, new Rect(0, 0, newTexture.width, newTexture.height), new Vector2(0.5f, 0.5f));
		mImagePanel.SetActive(true);
		Umeng.Analytics.Event ("PromoteShow");
		// The picture is already on screen, so a failed save only means the next run downloads it
		// again.
		try{
			if(!Directory.Exists(GetFilePath ())) {
				Directory.CreateDirectory (GetFilePath ());
			}
			string savePath=GetFilePath()+GetFileName(mPicUrl);
			File.WriteAllBytes(savePath,pngData);
			Debug.Log("savePath:"+savePath);
		}catch (IOException e){
			Debug.LogError(e);
		}
		}
	}
	//loadLocalImage
	IEnumerator loadLocalImage(){
		string imgPath="file://"+GetFilePath()+GetFileName(mPicUrl);
		Debug.Log("loadLocalImage:"+imgPath);
		WWW w = new WWW(imgPath);
		yield return w;
		if(w.isDone){
		newTexture = w.texture;
		mPicImage.sprite=Sprite.Create(newTexture, new Rect(0, 0, newTexture.width, newTexture.height), new Vector2(0.5f, 0.5f));
		mImagePanel.SetActive(true);
		Umeng.Analytics.Event ("PromoteShow");
			Debug.Log("load local");
		}
	}
	private string GetFilePath() {
		// Ends with a slash so a file name can be appended directly.
		return Application.persistentDataPath+"/";
	}
	private string GetFileName(string url) {
		// The file name is the URL's hash code as text; for example, a hash of -123 gives the file
		// name "-123".
		return url.GetHashCode()+string.Empty;
	}
	public void hidePromotePanel(){
		mImagePanel.SetActive(false);
		Umeng.Analytics.Event ("PromoteClose");
	}
	public void hideIconPanel(){
		if(mIconPanel){
			mIconPanel.hide();
		}
	}
	public void openAppStoreUrl(){
		// Nothing opens and no event is sent until a config or onLoadIconConfig has supplied the
		// app URL.
		if(!string.IsNullOrEmpty(mAppUrl)){
			Application.OpenURL(mAppUrl);
			Umeng.Analytics.Event ("PromoteOpen");
		}
	}

	#region Engine implementation
	/// <summary>
	/// Fixed tag that identifies this engine through the Engine interface.
	/// </summary>
	public string getTag ()
	{
		return "PromoteEngine";
	}
	#endregion
}
