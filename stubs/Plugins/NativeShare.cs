// Stand-in for the native share plugin (NativeShare): keeps and prints what it is asked to share.
using System;
using System.Collections.Generic;
using UnityEngine;

public class NativeShare : MonoBehaviour
{
	[NonSerialized] public List<string> shared = new List<string>();

	public void ShareScreenshotWithText(string text)
	{
		shared.Add(text);
		Debug.Log("share: screenshot with \"" + text + "\"");
	}
}
