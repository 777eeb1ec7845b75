using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Advertisements;

public static class GlobalFunction {

	public static void showAds(bool show) {
		var ads = ShowAdmob.adsAdmob;
		if (ads == null)
			return;
		if (show)
			ads.showBanner ();
		else
			ads.hideBanner ();
	}

	public static void showInterstitialAds() {
		var ads = ShowAdmob.adsAdmob;
		if (ads != null)
			ads.ShowInterstitial ();
	}

	public static void rateButton() {
		Application.OpenURL ("market://details?id=" + Application.identifier);
	}

	public static void moreGameButton() {
		Application.OpenURL ("market://search?q=pub:" + Application.companyName);
	}

	// Invokes onPurchased only when the store answers paid.
	public static void purchase(int index, UnityEvent onPurchased) {
		Store.Purchase (index, paid => {
			if (paid)
				onPurchased.Invoke ();
		});
	}

	// The first event when the video was watched to the end, else the second.
	public static void saveMeRequest(UnityEvent rewardComplete, UnityEvent rewardCloseUnfinished) {
		var options = new ShowOptions ();
		options.resultCallback = result => {
			if (result == ShowResult.Finished)
				rewardComplete.Invoke ();
			else
				rewardCloseUnfinished.Invoke ();
		};
		Advertisement.Show ("rewardedVideo", options);
	}

	public static void onePlayerShareScore() {
		logShare ("one player");
	}

	public static void twoPlayerShareScore() {
		logShare ("two player");
	}

	static void logShare(string mode) {
		var analytics = Object.FindObjectOfType<GoogleAnalyticsV3> ();
		if (analytics != null)
			analytics.LogEvent ("share", mode, "share score", 1);
	}
}
