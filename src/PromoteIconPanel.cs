using UnityEngine;

/// <summary>
/// The panel of the promoted game's icon: PromoteEngine finds it, hides it and shows it.
/// </summary>
public class PromoteIconPanel : MonoBehaviour {
	public void show(){
		gameObject.SetActive (true);
	}

	public void hide(){
		gameObject.SetActive (false);
	}
}
