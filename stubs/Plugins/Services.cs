// Stand-in for the ad and analytics services: each writes what it was asked to do.
using UnityEngine;

/// <summary>The ad service; it also receives the messages Manager sends to its AdMobAndroid object.</summary>
public class AdMobGUIManager : MonoBehaviour
{
	public void InitAdMobBanner() => Debug.Log("Ads: InitAdMobBanner");
	public void ShowAdMobBanner() => Debug.Log("Ads: ShowAdMobBanner");
	public void DestroyAdMobBanner() => Debug.Log("Ads: DestroyAdMobBanner");
	public void LoadIntestitialSR() => Debug.Log("Ads: LoadIntestitialSR");
	public void LoadIntestitialHR() => Debug.Log("Ads: LoadIntestitialHR");
	public void ShowInterstitial() => Debug.Log("Ads: ShowInterstitial");
}

public class Analytics : MonoBehaviour
{
	public void SendLevelHit(string id) => Debug.Log("Analytics hit: " + id);
}
