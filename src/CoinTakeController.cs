using UnityEngine;
using UnityEngine.UI;

public class CoinTakeController : MonoBehaviour {
	public int cost = 10;
	// Use this for initialization
	void Start () {
		transform.Find("number").GetComponent<Text>().text = cost.ToString();
		// Runs once on spawn. The coin is credited to the saved total and the round total before
		// any animation plays.
		GamePref.addCoin(cost);
		FindObjectOfType<PlayingSceneController>().collectedCoin += cost;
		transform.localScale = new Vector2(0, 0);
		iTween.ScaleTo(gameObject, iTween.Hash(
			"x", 1, "y", 1, "z", 1,
			"easeType", "linear",
			"time", 0.1f
		));
		CoinController cc = FindObjectOfType<CoinController>();
		// The coin holds its place for time1 and then flies to the counter icon for time2. It is
		// destroyed when it arrives, after 1.4 s in all, and the counter's update is timed to
		// match.
		float time1 = 0.7f;
		float time2 = 0.7f;
		iTween.MoveTo(gameObject, iTween.Hash(
			"position", cc.transform.GetComponentInChildren<Image>().transform.position,
			"easeType", "linear",
			"time", time2,
			"delay", time1
		));
		cc.updateUI(time1 + time2, 0.6f);
		Destroy(gameObject, time1 + time2);
	}
}
