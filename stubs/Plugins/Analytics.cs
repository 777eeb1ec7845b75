// Stand-in for the Google Analytics V3 plugin (GoogleAnalyticsV3): keeps and prints what it is asked to log.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	[NonSerialized] public List<string> logged = new List<string>();

	public void LogScreen(string title)
	{
		Keep("screen: " + title);
	}

	public void LogEvent(string category, string action, string label, long value)
	{
		Keep("event: " + category + "/" + action + "/" + label + "/" + value);
	}

	void Keep(string entry)
	{
		logged.Add(entry);
		Debug.Log("analytics: " + entry);
	}
}
