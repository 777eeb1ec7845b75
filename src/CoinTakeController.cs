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
		transform.localScale = Vector2.zero;
		iTween.ScaleTo(gameObject, iTween.Hash(
			"x", 1, "y", 1, "z", 1,
			"easeType", "linear",
			"time", 0.1f
		));
		CoinController coinCounter = FindObjectOfType<CoinController>();
		// The coin holds its place for holdTime and then flies to the counter icon for flyTime. It is
		// destroyed when it arrives, after 1.4 s in all, and the counter's update is timed to
		// match.
		float holdTime = 0.7f;
		float flyTime = 0.7f;
		iTween.MoveTo(gameObject, iTween.Hash(
			"position", coinCounter.transform.GetComponentInChildren<Image>().transform.position,
			"easeType", "linear",
			"time", flyTime,
			"delay", holdTime
		));
		coinCounter.updateUI(holdTime + flyTime, 0.6f);
		Destroy(gameObject, holdTime + flyTime);
	}
}
