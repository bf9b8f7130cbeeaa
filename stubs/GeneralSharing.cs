// Stand-in for the Android share plug-in, which is not rebuilt: it prints that the screenshot was shared.
using System;
using UnityEngine;

public class GeneralSharing : MonoBehaviour
{
	public void OnAndroidMediaSharingClick() { Console.WriteLine("Screenshot shared"); }
}
