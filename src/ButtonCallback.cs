/*
 * UI button handlers that open the Facebook, Twitter and Google links held on the FEngine
 * singleton; FEngine.Start must have run first.
 */
using UnityEngine;

public class ButtonCallback : MonoBehaviour
{
		public void OnFacebookBtn ()
		{
				Application.OpenURL(FEngine.sInstance.urlFb);
		}
	
		public void OnTwitterBtn ()
		{
				Application.OpenURL(FEngine.sInstance.urlTw);
		}
		
		public void OnGoogleBtn ()
		{
				Application.OpenURL(FEngine.sInstance.urlGp);
		}
}
