// Stand-in for the AdMob Unity plugin (an ad service): no ads are fetched. Instantiate answers
// AdViewDidReceiveAd to the named GameObject; ShowAds/HideAds only keep the banner's visibility.
using UnityEngine;

public static class AdMob
{
	public enum AdvSize
	{
		BANNER,
		IAB_MRECT,
		IAB_BANNER,
		IAB_LEADERBOARD,
		SMART_BANNER
	}

	public enum Align
	{
		LEFT,
		CENTER,
		RIGHT,
		TOP,
		BOTTOM
	}

	public static bool visible;

	public static void Instantiate(string gameObjectName, string adUnitId, AdvSize size, Align horizontal, Align vertical, bool isTesting, string testDeviceId)
	{
		Debug.Log("[AdMob] Instantiate " + adUnitId + " " + size + " " + horizontal + "/" + vertical + " for " + gameObjectName);
		GameObject listener = GameObject.Find(gameObjectName);
		if(listener != null)
			listener.SendMessage("AdViewDidReceiveAd", "");
	}

	public static void ShowAds()
	{
		Debug.Log("[AdMob] ShowAds");
		visible = true;
	}

	public static void HideAds()
	{
		Debug.Log("[AdMob] HideAds");
		visible = false;
	}
}
