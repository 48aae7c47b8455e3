/*
 * Reports whether the game is running as an Android or iPhone player.
 */
using UnityEngine;

public class PlatformChecker : MonoBehaviour {
	
	public static bool isMobilePlatform(){
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer){
			return true;
		}
		return false;
	}
}
