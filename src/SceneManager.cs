/// <summary>
/// Static wrappers that load the play, start and two-player scenes by name through Unity's scene
/// manager.
/// </summary>
public static class SceneManager {
	public static void playingScene(){
		UnityEngine.SceneManagement.SceneManager.LoadScene("PlayingScene");
	}

	public static void startMenu(){
		UnityEngine.SceneManagement.SceneManager.LoadScene("StartScene");
	}

	public static void twoPlayer(){
		UnityEngine.SceneManagement.SceneManager.LoadScene("TwoPlayer");
	}
}
