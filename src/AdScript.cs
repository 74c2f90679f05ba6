using UnityEngine;
using Ads;

/// <summary>
/// Interstitial ads for players without pro. IABHandler holds it; GameDialog shows one when a
/// level ends, or asks for the next when none is ready.
/// </summary>
public class AdScript : MonoBehaviour {

	private InterstitialAd interstitial = new InterstitialAd();

	public bool isInterstitialLoaded()
	{
		return interstitial.IsLoaded;
	}

	public void ShowInterstitial()
	{
		interstitial.Show();
	}

	public void LoadInterstetial()
	{
		interstitial.Request();
	}
}
