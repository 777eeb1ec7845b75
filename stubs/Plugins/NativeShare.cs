// Stand-in for the native share plugin (NativeShare): prints what it is asked to share.
using UnityEngine;

public class NativeShare : MonoBehaviour
{
	public void ShareScreenshotWithText(string text)
	{
		Debug.Log("share: screenshot with \"" + text + "\"");
	}
}
