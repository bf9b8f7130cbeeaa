/*
 * Click handlers that forward promo image and close clicks to PromoteEngine.
 */
using UnityEngine;

public class PromoteBtnCallBack : MonoBehaviour {
		public void OnPromoteImageClick(){
				PromoteEngine.sInstance.openAppStoreUrl ();
		}
	
		public void OnPromoteCloseClick(){
				PromoteEngine.sInstance.hidePromotePanel ();
		}
}
