/*
 * Holds one inspector flag saying whether Facebook login is allowed.
 */
using UnityEngine;

public class FacebookEngine : MonoBehaviour {
	public bool LoginEnable = false;//是否允许Facebook登陆
}
