/*
 * Keeps one ad object alive across scenes. The first instance registers itself as the shared
 * instance, survives scene loads and starts the Facebook SDK, and any later copy destroys itself.
 * On Start it requests a top banner and an interstitial from Google Mobile Ads. The banner can
 * then be hidden or shown, and every ShowInterstitial call that gets past its throttle loads a
 * fresh interstitial.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;
using Facebook.Unity;

public class ShowAdmob : MonoBehaviour
{
	private BannerView admobBanner;
	private InterstitialAd interstitial;
	private static ShowAdmob _adsAdmob;
	private float lastShow;

	public static ShowAdmob adsAdmob
	{
		// Falls back to searching the scene when no instance has run Awake yet.
		get {
			if(_adsAdmob == null)
				_adsAdmob = FindObjectOfType<ShowAdmob>();
			
			return _adsAdmob;
		}
	}

	void Awake()
	{
		if(_adsAdmob)
		{
			Destroy(gameObject);
		}else{
			_adsAdmob = this;
			DontDestroyOnLoad(gameObject);
			// A negative start value lets the first ShowInterstitial call pass the one-second
			// throttle.
			lastShow = -1f;
			if (!FB.IsInitialized) {
				// Initialize the Facebook SDK
				FB.Init(OnInitComplete, OnHideUnity);
			} else {
				// Already initialized, signal an app activation App Event
				FB.ActivateApp();

			}
		}
	}

	private void OnInitComplete()
	{
	}

	private void OnHideUnity(bool isUnityShown)
	{
		Debug.Log("OnHideUnity");
	}


	public void SetAdmobGoogle()
	{
		RequestBanner();
		RequestInterstitial();
	}

	void Start()
	{
		SetAdmobGoogle();
	}
	void Update()
	{

	}

	private void RequestBanner()
	{
		string adUnitId = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(""));

		// Create a 320x50 banner at the top of the screen.
		admobBanner = new BannerView(adUnitId, AdSize.Banner, AdPosition.Top);
		// Register for ad events.
		admobBanner.OnAdLoaded += HandleAdLoaded;
		// Load a banner ad.
		AdRequest requestBanner = new AdRequest.Builder().Build();
		admobBanner.LoadAd(requestBanner);
	}

	public void RequestInterstitial()
	{
		string adUnitId = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(""));

		// Initialize an InterstitialAd.
		interstitial = new InterstitialAd(adUnitId);
		// Register for ad events.
		interstitial.OnAdLoaded += HandleInterstitialLoaded;
		// Load an interstitial ad.
		interstitial.LoadAd(createAdRequest());
	}


	private AdRequest createAdRequest(){
		AdRequest request = new AdRequest.Builder()
			.Build();
		return request;
	}

	public void hideBanner()
	{
		// The banner is created only in Start, so calls made before Start do nothing.
		if (admobBanner != null){
			admobBanner.Hide();
		}
	}

	public void showBanner()
	{
		if (admobBanner != null){
			admobBanner.Show();
		}
	}

	public void ShowInterstitial()
	{
		// A call within one second of the previous attempt is ignored; for example, with attempts
		// at 10.0 s and 10.6 s, only the first runs.
		if (lastShow > 0 && Time.time - lastShow < 1) {
			return;
		}
		lastShow = Time.time;
		if (interstitial.IsLoaded()) {
			interstitial.Show();
			// Requesting right after Show replaces the field with a new ad that is still loading,
			// so a quick second call may find nothing ready.
			RequestInterstitial();
		}
		else
		{
			print("Interstitial is not ready yet.");
			RequestInterstitial();
		}
	}

	public  void HandleAdLoaded(System.Object sender, EventArgs e) {
		print("HandleAdLoaded event received.");
	}

	public  void HandleInterstitialLoaded(System.Object sender, EventArgs e) {
		print("HandleInterstitialLoaded event received.");
	}
}
