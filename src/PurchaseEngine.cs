using UnityEngine;

/// <summary>
/// Holds consumable product ids set in the Inspector and does no purchasing.
/// </summary>
public class PurchaseEngine : MonoBehaviour {
	public string[] kConsumProductIds;
	// Use this for initialization
	void Start () {
	
	}
}
