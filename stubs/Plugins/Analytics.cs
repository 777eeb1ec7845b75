// Stand-in for the Google Analytics V3 plugin (GoogleAnalyticsV3): prints what it is asked to log.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	public void LogScreen(string title)
	{
		Debug.Log("analytics: screen: " + title);
	}

	public void LogEvent(string category, string action, string label, long value)
	{
		Debug.Log("analytics: event: " + category + "/" + action + "/" + label + "/" + value);
	}
}
