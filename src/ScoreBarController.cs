/// <summary>
/// A score display keeps its total only as the text of its child Value label, which initValue sets
/// and addScore adds to.
/// </summary>
public interface ScoreBarInterface{
	void addScore(int scoreValue, UnityEngine.Vector2 originPosition);
	void initValue(int newScore);
}

public class ScoreBarController : UnityEngine.MonoBehaviour, ScoreBarInterface {
	private UnityEngine.UI.Text scoreText;

	void Awake () {
		scoreText = transform.Find ("Value").GetComponent<UnityEngine.UI.Text> ();
	}

	public void initValue(int newScore){
		scoreText.text = newScore.ToString ();
	}

	public void addScore(int scoreValue, UnityEngine.Vector2 originPosition){
		// int.Parse throws if the label text is not an integer, so initValue should run before any
		// addScore.
		scoreText.text = (int.Parse(scoreText.text) + scoreValue).ToString ();
	}

}
