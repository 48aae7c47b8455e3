// Stand-in for the ad SDK and the Play Games plugin: no ad is ever open or shown, and the plugin's
// namespace is only imported.
using UnityEngine;

public static class HeyzapAds {
	/// <summary>No ad is open, so the back key is never taken.</summary>
	public static bool onBackPressed() { return false; }
}

public class HeyZapMediation {
	public static HeyZapMediation Instance = new HeyZapMediation();
	public int interstitialsAsked;

	public void showInterstitial() {
		interstitialsAsked++;
		Debug.Log("Interstitial asked for");
	}
}

namespace GooglePlayGames {
}
