/*
 * Runs the start menu: it shows ads, writes the stored best score into the SinglePlayer/Score
 * label, quits on Escape, and passes button presses on to scene loads, rating, more games and the
 * coin shop.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartSceneController : MonoBehaviour {

	// Use this for initialization
	void Start () {
		GlobalFunction.showAds (true);
		var scoreText = GameObject.Find ("SinglePlayer/Score");
		scoreText.GetComponent<Text> ().text = "BEST SCORE: " + GamePref.getScore().ToString();
	}
	
	// Update is called once per frame
	void Update () {
		// On Android the back button arrives as Escape, so it quits the app too.
		if(Input.GetKeyDown(KeyCode.Escape)){
			Application.Quit ();
		}
	}

	public void playButton(){
		SceneManager.playingScene ();
	}

	public void twoPlayerButton(){
		SceneManager.twoPlayer ();
	}

	public void rateButton(){
		GlobalFunction.rateButton ();
	}

	public void moreGameButton(){
		GlobalFunction.moreGameButton ();
	}

	public void shopCoinButton(){
		var coin = FindObjectOfType<CoinController> ();
		coin.showShopCoin ();
	}
}
