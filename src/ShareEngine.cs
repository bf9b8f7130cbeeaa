/*
 * Starts a screenshot share through the scene's GeneralSharing component, if one is present.
 */
using UnityEngine;

public class ShareEngine : MonoBehaviour {
	public void ShareScreenShot(){
		GeneralSharing generalSharing=GameObject.FindObjectOfType<GeneralSharing>();
		if(generalSharing!=null){
			generalSharing.OnAndroidMediaSharingClick ();
		}

	}
}
