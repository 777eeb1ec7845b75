/*
 * Runs a two-player match. Awake marks play as active and logs the screen. Start sets both score
 * bars to zero and schedules the timed events. addScoreA and addScoreB update each side's total
 * and the highest score seen. gameOver clears the playing flag, fills in the game over menu and
 * picks the title, and after that every new score is ignored. The menu buttons show an
 * interstitial before they load the start scene or the two-player scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TwoPlayerController : MonoBehaviour {
	public Transform barrierPanel;
	private int scoreA;
	private int scoreB;
	private int bestScore;
	private ScoreBarInterface scoreBarA;
	private ScoreBarInterface scoreBarB;
	private GoogleAnalyticsV3 googleAnalytics;
	private int maxScore;
	private Transform gameOverMenu;

	void Awake(){
		Application.targetFrameRate = 60;
		bestScore = GamePref.getScore ();
		googleAnalytics = FindObjectOfType<GoogleAnalyticsV3> ();
		if (googleAnalytics != null) {
			googleAnalytics.LogScreen ("play two player");
		}
		PlayingSceneController.playing = true;
	}

	void Start(){
		scoreBarA = GameObject.Find ("ScoreA").GetComponent<ScoreBarInterface> ();
		scoreBarB = GameObject.Find ("ScoreB").GetComponent<ScoreBarInterface> ();
		scoreBarA.initValue (0);
		scoreBarB.initValue (0);
		// Invoke names must match the method names; the barrier appears at 60 s, the players start
		// moving at 90 s and the barrier rotates at 120 s.
		Invoke ("activeBarrier", 60);
		Invoke ("rotateBarrier", 60+60);
		Invoke ("playerMove", 60+30);
	}

	public void addScoreA(int score){
		// Only gameOver sets gameOverMenu, so a non-null value means the match has ended.
		if (gameOverMenu != null) {
			return;
		}
		scoreA += score;
		scoreBarA.addScore (score, Vector2.zero);
		updateMaxScore (scoreA);
	}

	public void addScoreB(int score){
		if (gameOverMenu != null) {
			return;
		}
		scoreB += score;
		scoreBarB.addScore (score, Vector2.zero);
		updateMaxScore (scoreB);
	}

	void updateMaxScore(int value){
		if (maxScore >= value)
			return;
		
		maxScore = value;
	}

	public void playerMove(){
		var respawn = FindObjectOfType<TwoPlayerAutomaticRespawn> ();
		respawn.setStickmanMove ();
	}

	public void activeBarrier(){
		barrierPanel.gameObject.SetActive (true);
	}

	public void rotateBarrier(){
		barrierPanel.GetComponent<Animator>().SetBool("Rotate", true);
	}

	public void toStartMenu(){
		GlobalFunction.showInterstitialAds ();
		SceneManager.startMenu ();
	}

	public void resetGame(){
		GlobalFunction.showInterstitialAds ();
		SceneManager.twoPlayer ();
	}

	public void gameOver(){
		PlayingSceneController.playing = false;
		gameOverMenu = GameObject.Find ("Canvas2/Content/GameOverMenu").transform;
		var title = gameOverMenu.Find ("Title").GetComponent<Text> ();
		var right = gameOverMenu.Find ("Param/RightPlayer");
		var left = gameOverMenu.Find ("Param/LeftPlayer");
		right.Find ("value").GetComponent<Text> ().text = scoreB.ToString ();
		left.Find ("value").GetComponent<Text> ().text = scoreA.ToString ();
		// Moving the right entry to the last sibling changes the order of the two entries when the
		// left player leads.
		if (scoreA > scoreB) {
			right.SetAsLastSibling ();
		}
		// For example, scoreA 3 and scoreB 5 show RIGHT PLAYER WIN, and equal scores show DRAW
		// MATCH.
		if(scoreA == scoreB){
			title.text = "DRAW MATCH";
		}else if(scoreA > scoreB){
			title.text = "LEFT PLAYER WIN";
		}else{
			title.text = "RIGHT PLAYER WIN";
		}
		gameOverMenu.gameObject.SetActive (true);
	}

	public void shareButton(){
		var share = FindObjectOfType<NativeShare> ();
		if (share != null) {
			share.ShareScreenshotWithText ("Stickman Archer Fight ! Good game for you...");
		}
		GlobalFunction.twoPlayerShareScore ();
	}
}
