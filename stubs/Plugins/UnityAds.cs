// Stand-in for Unity Ads (UnityEngine.Advertisements): no video can be shown here, so Show answers Failed on a later frame.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		// The answer to the next Show only; set by a test's own call, reset to Failed once used.
		public static ShowResult nextResult = ShowResult.Failed;

		public static void Show(string placementId, ShowOptions options)
		{
			var answer = new GameObject("Advertisement").AddComponent<AdvertisementAnswer>();
			answer.placementId = placementId;
			answer.options = options;
			answer.result = nextResult;
			nextResult = ShowResult.Failed;
		}
	}

	// Delivers one Show's answer in its first Update, then goes away.
	internal class AdvertisementAnswer : MonoBehaviour
	{
		internal string placementId;
		internal ShowOptions options;
		internal ShowResult result;

		void Update()
		{
			Debug.Log("ads: " + placementId + " " + result);
			Destroy(gameObject);
			if (options != null && options.resultCallback != null) options.resultCallback(result);
		}
	}
}
