// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): banner and interstitial objects; no ad ever loads here.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public enum AdPosition { Top }

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize();
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class BannerView
	{
		public event EventHandler<EventArgs> OnAdLoaded;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

		public void LoadAd(AdRequest request) { Debug.Log("ads: banner requested"); }
		public void Show() { Debug.Log("ads: banner show"); }
		public void Hide() { Debug.Log("ads: banner hide"); }
	}

	public class InterstitialAd
	{
		public event EventHandler<EventArgs> OnAdLoaded;

		public InterstitialAd(string adUnitId) { }

		public void LoadAd(AdRequest request) { Debug.Log("ads: interstitial requested"); }
		/// <summary>
		/// This always answers false, unlike the real SDK, where it turns true once an ad has
		/// loaded.
		/// </summary>
		public bool IsLoaded() { Debug.Log("ads: interstitial not loaded"); return false; }
		public void Show() { Debug.Log("ads: interstitial shown"); }
	}
}
